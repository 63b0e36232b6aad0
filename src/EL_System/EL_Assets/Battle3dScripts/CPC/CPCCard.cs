/*
 * Controls one supporter card in skill selection. Initialize stores the supporter and slot
 * position, moves the card to the 3DUI layer, and caches its Animation, collider and an optional
 * child particle. PlayAnimation plays clips by index, with Close done as a rotation and In also
 * tweening to the origin. PlayScale and MovePosition use named tweens, so a new call replaces a
 * running one. SetUnscaleMode switches the animation and particle between scaled and unscaled
 * time.
 */
using UnityEngine;

/// <summary>
/// 誰づすのカード制御
/// </summary>
public class CPCCard : MonoBehaviour 
{
	// カード表現定義
	public enum Anim
	{
		/// <summary>
		/// Each value is an index into ANIMATION_NAMES, so the order of the two must match; Max has
		/// no clip.
		/// </summary>
		In = 0,				// 中央へ
		Loop,				// 選択者表示
		Select,				// 確定
		Open,				// ひらく
		Close,				// とじる
		Max,				// 未指定
	}



	private const string LAYER_NAME = "3DUI";

	private const string PARTICLE_OBJECT_NAME = "particle01";

	private static readonly string[] ANIMATION_NAMES =
	{
		"SPT0110_CPC_Card_In",
		"SPT0110_CPC_Card_Loop",
		"SPT0110_CPC_Card_Select",
		"SPT0110_CPC_Card_Open",
		"SPT0110_CPC_Card_Close",
	};
	
	/// <summary>
	/// Close turns the card 90 degrees about y instead of playing a clip.
	/// </summary>
	private static readonly Vector3 CLOSE_ROTATE_ANGLE = new Vector3( 0f, 90f, 0f );

	private const float IN_MOVE_TIME = 0.35f;



	private Transform m_cachedTransform;
	public Transform CachedTransform{ get{ return m_cachedTransform; } }

	
	// アニメーション
	private Animation m_animation;
	
	// 開始座標
	private Vector3 m_initPos;

	// 選択用のコライダー
	private BoxCollider m_collider;

	// パーティクル
	private ParticleSystemUnscaledTimeScale m_particleUnscale;

	// アニメーション
	private AnimationUnscaledTimeScale m_animationUnscale;


	// サポーター情報
	private SupporterData m_supporterData;
	public SupporterData Supporter{ get{ return m_supporterData; } }


	/// <summary>
	/// アニメーションの親情報
	///  カードアニメーションの制御に使用
	/// </summary>
	public Transform AnimationTransform{ get{ return m_animation.transform; } }


	/// <summary>
	/// 当たり判定用のボックスコライダー
	/// </summary>
	public BoxCollider Collider{ get { return m_collider; } }

	/// <summary>
	/// 有効無効の設定
	/// </summary>
	public bool IsActive
	{
		get
		{
			return gameObject.activeSelf;
		}
		set
		{
			gameObject.SetActive( value );
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="initPos">初期位置</param>
	/// <param name="supporterData">サポータ情報</param>
	public void Initialize( Vector3 initPos, SupporterData supporterData )
	{
		m_supporterData = supporterData;
		m_initPos = initPos;

		// コンポーネントを取得、設定
		m_cachedTransform = transform;
		// Expects an Animation somewhere under the card; AnimationTransform and PlayAnimation
		// dereference it without a check.
		m_animation = GetComponentInChildren< Animation >();
		Utils.SetLayerChildren( gameObject, LAYER_NAME );
		m_collider = GetComponentInChildren< BoxCollider >();

		// パーティクルを取得、設定
		Transform tr = m_animation.transform.FindChild( PARTICLE_OBJECT_NAME );
		if( tr != null )
		{
			if( tr.GetComponent< ParticleSystem >() != null )
			{
				// The unscaled-time helper is added only when the named child actually has a
				// ParticleSystem.
				m_particleUnscale = tr.gameObject.AddComponent< ParticleSystemUnscaledTimeScale >();
			}
		}
	}
	
	/// <summary>
	/// アニメーション再生
	/// </summary>
	/// <param name="animId">アニメ</param>
	/// <param name="isCrossFade">Crossfadeを使用するかのフラグ</param>
	/// <param name="onComplete">アニメが終了したら実行</param>
	public void PlayAnimation( Anim animId, bool isCrossFade, System.Action onComplete = null )
	{
		// 閉じる場合は回転のみ処理する
		if( animId == Anim.Close )
		{
			// The Close path drops unscaled mode, stops the clip and rotates over 0.2 seconds;
			// onComplete is never invoked here.
			if( m_animationUnscale != null )
			{
				Destroy( m_animationUnscale );
				m_animationUnscale = null;
			}

			m_animation.Stop();
			iTween.RotateAdd( m_animation.gameObject, CLOSE_ROTATE_ANGLE, 0.2f );
		}
		else
		{		
			Utils.PlayAnimation( m_animation, ANIMATION_NAMES, (int)animId, isCrossFade, 0f, onComplete );
			if( animId == Anim.In )
			{
				// Without islocal, In moves the card to the world origin over 0.35 seconds,
				// regardless of its slot position.
				iTween.MoveTo( gameObject, iTween.Hash(
					"position", Vector3.zero,
					"time", IN_MOVE_TIME,
					"easetype", iTween.EaseType.easeOutQuad,
					"absoluteapply", true
				) );
			}
		}
	}

	/// <summary>
	/// ポジションをリセット
	/// </summary>
	public void ResetPosition()
	{
		m_cachedTransform.localPosition = m_initPos;
	}
	
	/// <summary>
	/// サイズ変更
	/// </summary>
	/// <param name="scale">長さ</param>
	/// <param name="time">かかる時間</param>
	public void PlayScale( float scale, float time )
	{
		Vector3 vScale = new Vector3( scale, scale, scale );
		// Zero or negative time applies the scale at once; otherwise any running "Scale" tween is
		// stopped first so the new one takes over.
		if( time <= 0f )
		{
			m_cachedTransform.localScale = vScale;
		}
		else
		{
			// 阻止
			iTween.StopByName( gameObject, "Scale" );
			
			iTween.ScaleTo( gameObject, iTween.Hash(
				"name", "Scale",
				"scale", vScale,
				"time", time,
				"easetype", iTween.EaseType.easeOutQuad,
				"ignoretimescale", true,
				"absoluteapply", true
			) );
		}
	}

	/// <summary>
	/// 位置を変更
	/// </summary>
	/// <param name="pos">位置</param>
	/// <param name="time">かかる時間</param>
	public void MovePosition( Vector3 pos, float time )
	{
		// Only a negative time sets the position at once; a time of 0 still goes through the
		// tween, unlike PlayScale.
		if( time < 0f )
		{
			m_cachedTransform.localPosition = pos;
		}
		else
		{
			// 阻止
			iTween.StopByName( gameObject, "Pos" );
			
			iTween.MoveTo( gameObject, iTween.Hash(
				"name", "Pos",
				"position", pos,
				"islocal", true,
				"time", time,
				"ignoretimescale", true,
				"easetype", iTween.EaseType.easeOutQuad,
				"absoluteapply", true
			) );
		}
	}

	/// <summary>
	/// 時間非依存モードに変更
	/// </summary>
	/// <param name="isEnable">有効ならtrue</param>
	public void SetUnscaleMode( bool isEnable )
	{
		if( isEnable == true )
		{
			// Also checks the Animation object itself, so a second unscaled component is never
			// added.
			if( m_animationUnscale == null && m_animation.GetComponent< AnimationUnscaledTimeScale >() == null )
			{
				m_animationUnscale = m_animation.gameObject.AddComponent< AnimationUnscaledTimeScale >();
			}
		}
		else
		{
			if( m_animationUnscale != null )
			{
				// Speed is reset before the component is destroyed, so the clip returns to normal
				// speed.
				m_animationUnscale.ResetSpeed();
				Destroy( m_animationUnscale );
				m_animationUnscale = null;
			}
		}

		// The particle follows the same mode when the card has one.
		if( m_particleUnscale != null )
		{
			m_particleUnscale.IsUnscaledTime = isEnable;
		}
	}
}
