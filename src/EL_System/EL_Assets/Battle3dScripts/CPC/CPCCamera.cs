/*
 * Sets up and drives the camera rig spawned for skill selection. Initialize finds three child
 * cameras by name: the two 3DUI cameras render only their own layer and clear depth only, just
 * below and at the dialog UI camera's depth, and the default camera copies the battle camera's
 * culling mask, depth and clear flags. PlayAnimation turns a card's supporter id, or no card, into
 * an Animator state name.
 */
using UnityEngine;

/// <summary>
/// 誰づすの戦闘カメラ
/// </summary>
public class CPCCamera : MonoBehaviour 
{
	// カメラアニメーション定義
	public enum Anim
	{
		/// <summary>
		/// The values 1 to 3 are matched against supporter ids by a direct cast, and each name is
		/// used as the Animator state name, so renaming a member breaks its animation.
		/// </summary>
		Card01 = 1,
		Card02 = 2,
		Card03 = 3,
		Return = 4,
	}



	// 演出カメラ
	private Camera m_camera3DUI;

	// 戦闘カメラ
	private Camera m_cameraDefault;

	// カットイン
	private Camera m_camera3DUI_2;

	private Animator m_animator;

	private Transform m_cachedTransform;
	public Transform CachedTransform{ get{ return m_cachedTransform; } }

	/// <summary>
	/// 3DUIカメラ
	/// </summary>
	public Camera Camera3DUI{ get { return m_camera3DUI; } }

	/// <summary>
	/// 戦闘カメラ
	/// </summary>
	public Camera CameraDefault{ get { return m_cameraDefault; } }

	/// <summary>
	/// カットイン用の3DUIカメラ
	/// </summary>
	public Camera Camera3DUI_2{ get { return m_camera3DUI_2; } }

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
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		m_cachedTransform = transform;
		Transform tr = Utils.TransformFind( m_cachedTransform, "Camera_3DUI" );
		if( tr != null )
		{
			m_camera3DUI = tr.GetComponent< Camera >();
			if( m_camera3DUI != null )
			{
				m_camera3DUI.cullingMask = LayerMask.GetMask( new string[]{ "3DUI" } );
				// One below the dialog camera's depth, so this layer is drawn before the dialog,
				// while the cut-in camera renders at the dialog's depth.
				m_camera3DUI.depth = EL_Singleton<GameManager>.I.UICameraDialog.depth - 1;
				m_camera3DUI.clearFlags = CameraClearFlags.Depth;
			}
		}

		tr = Utils.TransformFind( m_cachedTransform, "Camera_Default" );
		if( tr != null )
		{
			m_cameraDefault = tr.GetComponent< Camera >();
			if( m_cameraDefault != null )
			{
				Camera cameraMain = EL_Singleton<GameManager>.I.BattleCamera;
				m_cameraDefault.cullingMask = cameraMain.cullingMask;
				m_cameraDefault.depth = cameraMain.depth;
				m_cameraDefault.clearFlags = cameraMain.clearFlags;
			}
		}

		tr = Utils.TransformFind( m_cachedTransform, "Camera_3DUI_2" );
		if( tr != null )
		{
			m_camera3DUI_2 = tr.GetComponent< Camera >();
			if( m_camera3DUI_2 != null )
			{
				m_camera3DUI_2.cullingMask = LayerMask.GetMask( new string[]{ "3DUI_2" } );
				m_camera3DUI_2.depth = EL_Singleton<GameManager>.I.UICameraDialog.depth;
				m_camera3DUI_2.clearFlags = CameraClearFlags.Depth;
			}

		}

		// The first Animator in the rig, which PlayAnimation drives.
		m_animator = GetComponentInChildren< Animator >();
	}
	
	/// <summary>
	/// アニメーション再生
	/// </summary>
	/// <param name="card">対象カード。nullなら戻る</param>
	/// <param name="onComplete">アニメが終了したら実行</param>
	public void PlayAnimation( CPCCard card, System.Action onComplete = null )
	{		
		// 帰る
		Anim anim = Anim.Return;

		if( card != null )
		{
			// An id outside 1 to 4 casts to an undefined enum value, whose ToString is just the
			// number, for example "7".
			anim = (Anim)card.Supporter.id;
		}
		
		Utils.PlayAnimator( m_animator, anim.ToString(), onComplete, 0 );
	}
}
