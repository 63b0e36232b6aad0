/*
 * Each LateUpdate, poses a Unity camera by combining a base position and rotation, the pose
 * sampled from CameraAnimationCtrl, a fixed offset and the shake from a child BattleCameraShaker.
 * Initialize must run before anything else: it stores the camera, initializes the animation
 * controller, creates the shaker once and clears the animation prefab. Most public methods pass
 * straight through to the animation controller. Flags choose whether the animated pose, the
 * transform write and the clip/FOV settings reach the camera. Nothing is applied until
 * SetEnable(true) is called.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

	[SerializeField] CameraAnimationCtrl		m_cameraAnimationCtrl;

	private Camera				m_ctrlCamera;
	private BattleCameraShaker	m_shaker;
	private Vector3				m_basePos;
	private Quaternion			m_baseRot;
	private Vector3				m_FixedOffset = Vector3.zero;
	/// <summary>
	/// Starts false, so LateUpdate leaves the camera alone until SetEnable(true).
	/// </summary>
	private bool				m_isEnable;
	private bool				m_isKeepBaseRot = true;
	private bool				m_isEnableAnimation = true;
	private bool				m_isUpdateCameraTransform = true;


	public void Initialize( Camera targetCamera )
	{		
		m_basePos = Vector3.zero;
		m_baseRot = Quaternion.identity;
		m_FixedOffset = Vector3.zero;

		m_ctrlCamera = targetCamera;
		m_cameraAnimationCtrl.Initialize( m_ctrlCamera );

		// The shaker is created only on the first call; later calls reuse it, while the base pose
		// and the offset are still reset.
		if( m_shaker == null )
		{
			GameObject obj = new GameObject("CameraShaker");
			m_shaker = obj.AddComponent<BattleCameraShaker>();
			m_shaker.Initialize();
			m_shaker.transform.parent = this.transform;
		}

		SetAnimationPrefab(null);
	}

	public void SetEnable( bool _isEnable )
	{
		// Only a false-to-true change stops the default animation and refreshes the controller's
		// camera data from the camera; calling SetEnable(true) again while already enabled does
		// neither.
		if( !m_isEnable )
		{
			if( _isEnable )
			{
				//デフォルトのアニメーションを中止
				m_cameraAnimationCtrl.StopAnimation();
				m_cameraAnimationCtrl.UpdateCameraData( m_ctrlCamera );
			}
		}

		m_isEnable = _isEnable;
	}


	public void RequestShake(float shakeRange, float shakeFrame, float beginExpandRate, float endExpandRate, int shakePointCount, float animSpeed, BattleCameraShaker.EASING easing)
    {
		if (m_shaker != null)
		{
			m_shaker.RequestShakeRandomBound(shakeRange, shakeFrame, beginExpandRate, endExpandRate, shakePointCount, animSpeed, easing);
		}
    }
	public void RequestShakeRotate(float rangeX, float rangeY, float shakeFrame, float beginExpandRate, float endExpandRate, int shakePointCount, BattleCameraShaker.EASING easing)
	{
		if (m_shaker != null)
		{
			m_shaker.RequestShakeRandomRotate(rangeX, rangeY, shakeFrame, beginExpandRate, endExpandRate, shakePointCount, easing);
		}
	}


	public class CAMERA_PLAY_PARAM
	{
		public CameraAnimationCtrl.BlendType blendType;
		public System.Action<bool> onComplete;
		public float easeTime;
		public bool isPlayImmediatelly;
	}
	
	public void Play(string motionName, CAMERA_PLAY_PARAM camParam)
	{
		Play( motionName, camParam.isPlayImmediatelly, camParam.blendType, camParam.easeTime, camParam.onComplete );
	}

	public void Play( BTLCAMERA_MOTIONID motionID, CAMERA_PLAY_PARAM camParam )
	{
		Play( motionID, camParam.isPlayImmediatelly, camParam.blendType, camParam.easeTime, camParam.onComplete );
	}

	public void Play(BTLCAMERA_MOTIONID motionId, bool _isImmediate, CameraAnimationCtrl.BlendType _blendType, float easeTime, System.Action<bool> _onComplete, System.Action _onCompleteEasing = null)
	{
		m_cameraAnimationCtrl.Play( motionId, _isImmediate, _blendType, easeTime, _onComplete, _onCompleteEasing );
	}

	/// <summary>
	/// If the name is null, empty or unknown, nothing plays and _onComplete is never invoked, so
	/// callers waiting on it get no signal.
	/// </summary>
	public void Play(string motionName, bool _isImmediate, CameraAnimationCtrl.BlendType _blendType, float easeTime, System.Action<bool> _onComplete)
	{
		if( HasAnimation(motionName) )
		{
			m_cameraAnimationCtrl.Play( motionName, _isImmediate, _blendType, easeTime, _onComplete );
		}
	}

	public void PlayLastFrame(int _index, System.Action<bool> _onComplete)
	{
		m_cameraAnimationCtrl.PlayAtFrame( _index, 1.0f, _onComplete );
	}
	
	public void PlayLastFrame(string _name, System.Action<bool> _onComplete)
	{
		m_cameraAnimationCtrl.PlayAtFrame( _name, 1.0f, _onComplete );
	}

	public void PlayOnce(float targetTime)
	{
		m_cameraAnimationCtrl.PlayOnce( targetTime );
	}
	
	
	public void PauseAnimation()
	{	
		m_cameraAnimationCtrl.Pause();
	}

	public void StopAnimation()
	{
		m_cameraAnimationCtrl.StopAnimation();
	}

	public void SetAnimationSpeed( float speed )
	{
		m_cameraAnimationCtrl.SetAnimationSpeed( speed );
	}

	public bool HasAnimation( string motionName )
	{
		if( string.IsNullOrEmpty(motionName) )
		{
			return false;
		}
		if( m_cameraAnimationCtrl == null )
		{
			return false;
		}
		return m_cameraAnimationCtrl.HasAnimation( motionName );
	}


	private void LateUpdate()
	{	
		if( m_isEnable == false ) return;

		CameraAnimationCtrl.CameraData animData = m_cameraAnimationCtrl.GetCameraData();
		
		//アニメーションが無効な場合、初期ポジションからアップデートしない
		if( m_isEnableAnimation == false )
		{
			// With animation disabled, a zero pose is used, so the camera sits at base position
			// plus fixed offset with base rotation only.
			animData = new CameraAnimationCtrl.CameraData();
			animData.pos = Vector3.zero;
			animData.rot = Quaternion.identity;
		}

		Vector3 animPos = animData.pos;
		// When the base rotation is not kept, the animated offset is turned into the base frame: a
		// base of 90° about Y turns anim pos (0,0,1) into (1,0,0).
		if( m_isKeepBaseRot == false )
		{
			animPos = m_baseRot * animData.pos;
		}

		Transform cameraTrans = m_ctrlCamera.transform;
		if(m_isUpdateCameraTransform)
		{
			cameraTrans.localPosition = m_basePos + animPos + m_FixedOffset;
			// Rotations are combined by adding Euler angles, e.g. base yaw 30° plus animated yaw
			// 15° gives 45°.
			cameraTrans.localRotation = Quaternion.Euler( m_baseRot.eulerAngles + animData.rot.eulerAngles );
		}

		// Shake is layered on top of whatever the transform holds at this point. When transform
		// updates are off, as after SetShakeOnly, the position is not rebuilt first, so each
		// frame's shake is added to the position left from the previous frame.
		if( m_shaker != null )
		{
			m_shaker.Run();
			
			Vector3 moveVel = m_shaker.MoveVelocity;
			Quaternion rotPos = m_shaker.RotatePosture;

			cameraTrans.localPosition += moveVel;
			cameraTrans.localRotation *= rotPos;
		}
		
		if(m_isEnableAnimation)
		{
			// Near, far and FOV are written only while animation is enabled; otherwise the camera
			// keeps its last values.
			m_ctrlCamera.nearClipPlane	= animData.near;
			m_ctrlCamera.farClipPlane	= animData.far;
			m_ctrlCamera.fieldOfView	= animData.fov + PhoneTypeAdjustManager.GetAdjustFov();	// 端末のアスペクト比が16:9以下の場合、FOVを強制的に広角にずらす
		}
	}


	/// <summary>
	/// Only this field changes; the animation controller keeps the camera it received in
	/// Initialize.
	/// </summary>
	public void SwitchCamera( Camera targetCamera )
	{
		m_ctrlCamera = targetCamera;
	}

	// カメラのTransformを更新する
	public void EnableUpdateCameraTransform( bool isEnable )
	{
		m_isUpdateCameraTransform = isEnable;
	}


	//外部から特定のモーションにクリップファイル名を登録。
	public void RegisterExternalAnimationName(BTLCAMERA_MOTIONID targetID, string exAnimName)
	{
		if( m_cameraAnimationCtrl != null )
		{
			m_cameraAnimationCtrl.RegisterExternalAnimationName( targetID, exAnimName );
		}
	}

	//現在登録されている外部アニメーションクリップ名一覧を取得。
	public string MakeExternalAnimationNameList()
	{
		if( m_cameraAnimationCtrl != null )
		{
			return m_cameraAnimationCtrl.MakeExternalAnimationNameList();
		}

		return string.Empty;
	}
	
	//外部アニメーションクリップ名一覧から、名前を登録しなおす。
	public void ApplyExternalAnimationNameList(string exAnimNameList)
	{
		if( m_cameraAnimationCtrl != null )
		{
			m_cameraAnimationCtrl.ApplyExternalAnimationNameList(exAnimNameList);
		}
	}

	
	//Animationによるカメラ処理無しで、ShakeのみでPositionを更新（ShakeもposがメインなのでShakeにも影響します）
	public void SetShakeOnly()
	{
		// Both flags are cleared together, so LateUpdate neither samples the animation nor
		// rebuilds the transform, and only the shaker moves the camera.
		m_isEnableAnimation = false;
		m_isUpdateCameraTransform = false;
	}
	
	//Animationによって、カメラ処理を再開
	public void ResetShakeOnly()
	{
		m_isEnableAnimation = true;
		m_isUpdateCameraTransform = true;
	}

	//カメラワークを加味しない始点を設定
	public void SetBasePosition( Vector3 _basePos )
	{
		m_basePos = _basePos;
	}

	//カメラワークを加味しない回転を設定
	public void SetBaseRotation( Quaternion _baseRot )
	{
		m_baseRot = _baseRot;
	}

	//アニメーション前の姿勢を保持するか
	public void SetKeepBaseRotation( bool _isKeep )
	{
		m_isKeepBaseRot = _isKeep;
	}

	//カメラ動作用のプレハブを変更
	public void SetAnimationPrefab( GameObject _prefab )
	{
		m_cameraAnimationCtrl.Setup( _prefab );
	}

	//アニメーションの有効性
	public void SetAnimationEnable( bool _isEnable )
	{
		m_isEnableAnimation = _isEnable;
	}

	// カメラアニメーションに固定オフセットを加える 戦闘シーンのカメラ引きリザルトボタン対応用
	public void SetFixedOffset(Vector3 offset)
	{
		// Added to the position after the base and animated parts; it only takes effect while
		// transform updates are enabled.
		m_FixedOffset = offset;
	}
}
