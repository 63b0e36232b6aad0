/*
 * Finds, once at Awake, the Animation clips whose names end in the OUT and IN suffixes, then
 * plays, measures or queries them by Type. Each public call goes through IsValidAnim, so with no
 * Animation or no matching clip, Play does nothing, GetLength returns 0 and IsPlaying returns
 * false.
 */
using UnityEngine;

/// 仕様
/// カメラアタッチオブジェクトのアニメーション制御インターフェースを提供します
/// アルゴリズム：
/// Awake時に、アニメーションが所持するクリップのうち、規定の名称を持つクリップを検索し、保持します
/// 以降のアクションは、保持したクリップを対象に、アニメーションの再生を行います
public class CameraAttachObjectAnimationCtrl : MonoBehaviour
{
	// このモノビヘイビアが操作するアニメーションの種類
	public enum Type
	{
		OUT,
		IN,
		
		/// <summary>
		/// MAX_COUNT only sizes the name arrays and bounds valid indexes; it is not a playable
		/// type.
		/// </summary>
		MAX_COUNT
	}
	
	private Animation	m_anim;
	
	// フルクリップ名を一時的に格納する配列
	private string[] m_fullAnimNames = new string[(int)Type.MAX_COUNT];
	
	/// <summary>
	/// 初期化処理
	/// 規定の名称で終わるクリップ名を保持する
	/// </summary>
	void Awake () {
		string[] sufAnimNames = new string[(int)Type.MAX_COUNT] { "_CAM_ATTACH_OBJ_Out", "_CAM_ATTACH_OBJ_In" };
		
		m_anim = GetComponent<Animation>();
		if( m_anim != null )
		{
			foreach(AnimationState state in m_anim)
			{
				// If several clips end with the same suffix, the last one enumerated wins.
				if( state.name.EndsWith(sufAnimNames[(int)Type.OUT]) ) m_fullAnimNames[(int)Type.OUT] = state.name;
				if( state.name.EndsWith(sufAnimNames[(int)Type.IN]) ) m_fullAnimNames[(int)Type.IN] = state.name;
			}
		}
	}
	
	/// <summary>
	/// アニメーション処理
	/// </summary>
	/// <param name="animType">再生するアニメーションの種類</param>
	public void Play(Type animType)
	{
		if(IsValidAnim(animType))
		{
			int typeNo = (int)animType;
			// StopAll stops every other clip, so IN and OUT never run together.
			m_anim.Play(m_fullAnimNames[typeNo], PlayMode.StopAll);
		}
	}
	
	/// <summary>
	/// 指定のアニメーションのクリップの秒数を取得する
	/// </summary>
	/// <returns>アニメーションの秒数</returns>
	/// <param name="animType">アニメーションの種類</param>
	public float GetLength(Type animType)
	{
		if(IsValidAnim(animType))
		{
			int typeNo = (int)animType;
			AnimationClip clip = m_anim.GetClip(m_fullAnimNames[typeNo]);
			if( clip != null ) return clip.length;
		}
		
		return 0;
	}
	
	/// <summary>
	/// 指定のアニメーションが再生中かを取得　
	/// </summary>
	/// <returns>再生判定</returns>
	/// <param name="animType">判定する種類</param>
	public bool IsPlaying( Type animType )
	{
		if(IsValidAnim(animType))
		{
			int typeNo = (int)animType;
			return m_anim.IsPlaying(m_fullAnimNames[typeNo]);
		}
		
		return false;
	}
	
	/// <summary>
	/// 渡された引数で有効なアニメーションを操作可能か
	/// </summary>
	/// <returns>true:操作可</returns>
	/// <param name="animType">チェックするアニメタイプ</param>
	private bool IsValidAnim(Type animType)
	{
		int typeNo = (int)animType;

		if( m_anim == null ) return false;
		// Rejects casts outside the enum range and types whose clip was not found at Awake.
		if( typeNo < 0 || (int)Type.MAX_COUNT <= typeNo ) return false;
		if( string.IsNullOrEmpty(m_fullAnimNames[typeNo]) ) return false;
		
		return true;
	}
}
