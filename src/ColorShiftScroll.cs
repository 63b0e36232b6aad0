/*
 * Animates the _Hue, _Saturation and _Value floats of the attached renderer's material with iTween
 * value tweens. Play stops whatever is running, then starts a self-restarting hue tween and
 * looping ping-pong tweens for saturation and value, each only when its isUse flag is set. Each
 * tween is named after its settings class, so a channel can be restarted without touching the
 * others. Stop halts every iTween on the object and resets the hue offset.
 */
using UnityEngine;

/// <summary>
/// ColorShiftScroll.shader を使用し、各パラメータを
/// ActionScript の FilterMaker のように
/// iTween を使用して動かすためのクラス
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class ColorShiftScroll : MonoBehaviour
{
	/// 時間比率を無視するかどうか
	[SerializeField]
	bool m_ignoreTimeScale = false ;
	/// 再生中か
	bool m_isPlaying = false ;
	/// メッシュレンダラ
	MeshRenderer m_meshRenderer = null ;
	/// 色相（大雑把な色）
	[SerializeField]
	Hue			m_hue = new Hue() ;
	/// 彩度（色の激しさ）
	[SerializeField]
	Saturation	m_saturation = new Saturation() ;
	/// 値（色の明るさ）
	[SerializeField]
	Value		m_value = new Value() ;
	/// 自動再生かどうか
	[SerializeField]
	bool m_isAutoPlay = true ;
	
	
	/// <summary>基底クラス</summary>
	[System.Serializable]
	public abstract class Base
	{
		/// <summary>
		/// isUse decides whether Play starts a tween for this channel; time is that tween's
		/// duration in seconds.
		/// </summary>
		public bool isUse		= false ;
		public float time		= 1.0f ;
		public iTween.EaseType easeType  = iTween.EaseType.linear ;
	}
	/// <summary>ping-pong するもの用</summary>
	[System.Serializable]
	public abstract class PingPongBase : Base
	{
		/// <summary>
		/// Bounds of the shader value; the tween's 0 to 1 progress is lerped between them.
		/// </summary>
		public float min		= 0.0f ;
		public float max		= 1.0f ;
	}

	/// <summary>色相</summary>
	[System.Serializable]
	public class Hue : Base
	{
		public const float RANGE_MAX = 360.0f ;

		/// <summary>
		/// Runtime start offset of the current hue cycle; it is kept out of serialization and reset
		/// to 0 by Stop.
		/// </summary>
		[System.NonSerialized]
		public float value	= 0.0f ;
		/// <summary>
		/// Hue distance covered per cycle; with the default 360 the offset returns to 0 after every
		/// cycle.
		/// </summary>
		public float range	= RANGE_MAX ;
	}
	/// <summary>彩度</summary>
	[System.Serializable]
	public class Saturation : PingPongBase
	{
	}
	/// <summary>値</summary>
	[System.Serializable]
	public class Value : PingPongBase
	{
	}



	/// <summary>色相を取得</summary>
	/// <returns>色相</returns>
	public Hue GetHue()
	{
		// Returns the live settings object: range, min and max are read on every tween update,
		// while time and easeType take effect only when a tween restarts.
		return m_hue ;
	}
	/// <summary>彩度を取得</summary>
	/// <returns>彩度</returns>
	public Saturation GetSaturation()
	{
		return m_saturation ;
	}
	/// <summary>値を取得</summary>
	/// <returns>値</returns>
	public Value GetValue()
	{
		return m_value ;
	}

	//============================================================
	//
	//   プロパティ
	//
	//============================================================
	
	public bool InoreTimeScale
	{
		// Read only when a tween starts, so a change needs Play to take effect.
		get { return m_ignoreTimeScale ; }
		set { m_ignoreTimeScale = value ; }
	}
	public bool IsAutoPlay
	{
		get { return m_isAutoPlay ; }
		set { m_isAutoPlay = value ; }
	}
	public bool IsPlaying	{ get { return m_isPlaying ; } }
	
	//============================================================
	//
	//   Unity event
	//
	//============================================================

	/// 初期化
	void Start()
	{
		// Cached for the tween callbacks; they write through material, which in Unity gives this
		// renderer its own material instance.
		m_meshRenderer = GetComponent<MeshRenderer>() ;
		
		// フィルター初期化
		if( m_isAutoPlay )
		{
			Play() ;
		}
	}

	//===============================================
	// public function
	//===============================================

	/// <summary>
	/// 再生開始
	/// </summary>
	public void Play()
	{
		// Restarting stops every iTween on this object, which also resets the hue offset to 0.
		if( m_isPlaying )
		{
			Stop() ;
		}

		PlayHue() ;
		PlayPingPong( m_saturation, "_Saturation" ) ;
		PlayPingPong( m_value, "_Value" ) ;

		// Set even when no channel has isUse, so IsPlaying can be true while nothing animates.
		m_isPlaying = true;
	}

	/// <summary>
	/// 停止
	/// </summary>
	public void Stop()
	{
		iTween.Stop( gameObject ) ;
		m_isPlaying				= false ;
		m_hue.value				= 0.0f ;
	}

	//===============================================
	// private function
	//===============================================
	
	/// <summary>
	/// 色相再生
	/// m_hue.isUse が true の場合に再生されます
	/// </summary>
	private void PlayHue()
	{
		// Naming the tween after the class lets StopByName replace only the hue tween.
		string iTweenName = m_hue.GetType().Name ;
		iTween.StopByName( gameObject, iTweenName ) ;
		if( ! m_hue.isUse )
		{
			return ;
		}

		// 0 から 1 に変化する値を受け取り、material へ設定する
		iTween.ValueTo( gameObject, iTween.Hash(
				  "name",			iTweenName
				, "from",			0.0f
				, "to",				1.0f
				, "time", 			m_hue.time
				, "easetype", 		m_hue.easeType
				, "ignoretimescale"	,m_ignoreTimeScale
				, "onupdate",		(System.Action<float>)((val) => {
					// Each update offsets from the start of the cycle: offset 0, range 120 and
					// progress 0.5 give hue 60.
					float hue = m_hue.value + (m_hue.range * val) ;		// 値を進行させる
					m_meshRenderer.material.SetFloat( "_Hue", hue ) ;	// 適用
				})
				, "oncomplete",		(System.Action)(() =>				// 1sを刻んで次を徐々にずらしてあげる
				{
					// On completion the offset advances by range modulo 360 and a new tween
					// starts, so with range 120 the cycles start at 0, 120, 240 and then 0 again.
					m_hue.value = (m_hue.value + m_hue.range) % Hue.RANGE_MAX ;
					PlayHue() ;
				})
			));
	}

	/// <summary>
	/// 各パラメータ(ping-pong)を再生する
	/// </summary>
	/// <param name="pingPong">ping-pong な値を持つクラス(Saturation, Value)</param>
	/// <param name="propertyName">shader のプロパティ名</param>
	private void PlayPingPong( PingPongBase pingPong, string propertyName )
	{
		// Saturation and Value have different type names, so their tweens can be stopped
		// independently.
		System.Type baseType = pingPong.GetType() ;
		string iTweenName = baseType.Name ;
		
		iTween.StopByName( gameObject, iTweenName ) ;

		if( ! pingPong.isUse )
		{
			return ;
		}

		// iTween に登録する
		iTween.ValueTo( gameObject, iTween.Hash(
				  "name",				iTweenName
				, "from",				0.0f
				, "to",					1.0f
				, "time",				pingPong.time
				, "easetype",			pingPong.easeType
				, "looptype",			iTween.LoopType.pingPong
				, "ignoretimescale"		, m_ignoreTimeScale
				, "onupdate",			(System.Action<float>)((val) => {
					// pingPong and propertyName are captured by the closure; the progress runs 0
					// to 1 and back, so the value swings between min and max.
					float value = Mathf.Lerp( pingPong.min, pingPong.max, val ) ;
					m_meshRenderer.material.SetFloat( propertyName, value ) ;
				})
			));
	}
}
