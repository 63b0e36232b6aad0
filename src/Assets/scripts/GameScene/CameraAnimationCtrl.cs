/*
 * Drives a camera from an animated helper object and exposes the result as one shared CameraData.
 * Setup instantiates a prefab under this object. Each LateUpdate reads that object's local
 * position and rotation as the camera pose, and its local scale x, y and z as near plane, far
 * plane and field of view. Play either starts a clip at once or, while a clip is playing or
 * easing, queues it; Update starts the next queued clip once the Animation stops. The easing modes
 * blend from the previous camera data to the clip pose, using an iTween value that runs from 0 to
 * 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraAnimationCtrl : MonoBehaviour
{
	public const string LEGACY_CAMERA_NAME_POSTFIX = "_Camera";
	
	/// <summary>
	/// Immediate replaces the current clip and clears the queue; Stack waits behind a clip that is
	/// playing or easing, and plays at once when the controller is idle.
	/// </summary>
	public enum PlayType
	{
		Immediate,
		Stack,
	}
	
	/// <summary>
	/// Immediate snaps to the clip pose; Easing blends from the last camera data while the clip
	/// runs; EasingStart blends the same way but starts the clip at speed 0, and UpdateEasingCamera
	/// restores speed 1 after the blend only for clips started from the queue.
	/// </summary>
	public enum BlendType
	{
		Immediate,
		Easing,
		EasingStart,
	}
	
	//カメラ像を扱うクラス
	public class CameraData
	{
		public Vector3	pos;
		public Quaternion	rot;
		public float		near;
		public float		far;
		public float		fov;
	}
	
	/// <summary>
	/// One reserved Play request; UpdateCamera consumes these first-in first-out.
	/// </summary>
	private class StackData
	{
		public string		clipName;
		public BlendType	blendType;
		public float			easeTime;
		public Action<bool>	onComplete;
	}
	
	[SerializeField] GameObject					m_animPrefab;
	
	private GameObject					m_animationObj;
	
	private CameraData					m_cameraData = new CameraData();
	
	//カメラブレンド用
	private CameraData					m_easeStartData = new CameraData();
	
	private bool						m_isEasing;
	/// <summary>
	/// Blend weight, 0 at the ease-start snapshot and 1 at the clip pose, fed by iTween through
	/// UpdateEasingValue.
	/// </summary>
	private float						m_easeRate = 1.0f;
	
	/// <summary>
	/// Callback of the current clip: called with true when the clip ends on its own in
	/// UpdateCamera, and with false when StopAnimation or PlayAnimation interrupts it.
	/// </summary>
	private Action<bool>				m_onComplete;
	private Action						m_onCompleteEasing;

	private List<StackData>				m_resvAnimList = new List<StackData>();
	/// <summary>
	/// Set only when a queued EasingStart clip starts, so UpdateEasingCamera knows which frozen
	/// clip to restart once the blend reaches 1.
	/// </summary>
	private StackData					m_tempAnimData;
	
	private string						m_nowAnimName;	//外部からもアニメーションを止めたいのでアニメーションクリップ名を保持しておく

	
	/// <summary>
	/// Returns the same instance every time, and LateUpdate overwrites its fields each frame, so a
	/// held reference always shows the latest values.
	/// </summary>
	public CameraData GetCameraData()
	{
		return m_cameraData;
	}

	/// レガシーデータ(ネーム付けルールが異なる)か
	private bool IsLegacyData {
		get
		{
			return m_animationObj != null && m_animationObj.name.Contains(LEGACY_CAMERA_NAME_POSTFIX);
		}
	}

	/*
	 *
	 *	データ操作
	 * 
	 */
	
	//カメラ情報の初期化
	public void Initialize( Camera _baseCamera )
	{
		// Seeds the shared data from a real camera, so the first easing blend starts from that
		// camera's view; LateUpdate overwrites these values each frame once Setup has created the
		// animation object.
		m_cameraData.pos	= _baseCamera.transform.localPosition;
		m_cameraData.rot	= _baseCamera.transform.localRotation;
		m_cameraData.near	= _baseCamera.nearClipPlane;
		m_cameraData.far	= _baseCamera.farClipPlane;
		m_cameraData.fov	= _baseCamera.fieldOfView;
	}
	
	//カメラ情報の更新
	public void UpdateCameraData( Camera _targetCamera )
	{
		//カメラ情報の更新
		m_cameraData.pos	= _targetCamera.transform.localPosition;
		m_cameraData.rot	= _targetCamera.transform.localRotation;
		m_cameraData.near	= _targetCamera.nearClipPlane;
		m_cameraData.far	= _targetCamera.farClipPlane;
		m_cameraData.fov	= _targetCamera.fieldOfView;
	}
	
	//アニメーションプレハブの生成
	public void Setup( GameObject _prefab )
	{
		// A null argument falls back to the serialized prefab.
		if( _prefab == null && m_animPrefab != null )
		{
			_prefab = m_animPrefab;
		}

		if( m_animationObj != null )
		{
			// Only one animated object feeds the camera, so any earlier instance is destroyed
			// first.
			Destroy (m_animationObj);
		}
		
		if( _prefab != null )
		{
			m_animationObj = Instantiate( _prefab ) as GameObject;
			
			m_animationObj.transform.localPosition = Vector3.zero;
			// Scale encodes lens values (x near, y far, z fov), so until a clip moves it, the
			// camera reads near 0.2, far 230 and fov 60.
			m_animationObj.transform.localScale = new Vector3( 0.2f, 230.0f, 60.0f );
			m_animationObj.transform.parent = this.transform;
			
			// Play, PlayAtFrame and the external-name methods rely on this component to turn
			// motion IDs and indexes into clip names.
			if( m_animationObj.GetComponent<CameraAnimationBase>() == null )
			{
				m_animationObj.AddComponent<CameraAnimationBase>();
			}
		}
	}
	
	/*
	 *
	 *	再生
	 *
	 */
	void Update()
	{
		if( m_animationObj == null )
		{
			return;
		}
		
		// While easing, only the end of the blend is checked, so the completion callback and the
		// queue wait until the blend has finished.
		if( m_isEasing )
		{
			UpdateEasingCamera();
		}
		else
		{
			UpdateCamera();
		}
	}

	// カメラ全体の挙動をLateUpdateで作るのでシンクを取るために
	void LateUpdate()
	{
		if( m_animationObj == null )
		{
			return;
		}
		
		Transform animTrans = m_animationObj.transform;
		Vector3 aPos = animTrans.localPosition;
		Quaternion aRot = Quaternion.Euler( animTrans.localRotation.eulerAngles );
		// レガシーカメラは未使用物のため逆ハも無理が出る回転を反転させ対処
		if( IsLegacyData )
		{
			aRot = aRot * Quaternion.AngleAxis(-180, Vector3.up);
		}
		
		if( m_isEasing )
		{
			// Example: at m_easeRate 0.25 the position lies a quarter of the way from the snapshot
			// to the clip pose, and a fov of 60 blending toward a clip fov of 40 gives 60 + 0.25 ×
			// (40 − 60) = 55.
			m_cameraData.pos	= Vector3.Lerp(m_easeStartData.pos, aPos, m_easeRate);
			m_cameraData.rot	= Quaternion.Slerp(m_easeStartData.rot, aRot, m_easeRate);
			m_cameraData.near	= Mathf.Lerp(m_easeStartData.near, animTrans.localScale.x, m_easeRate);
			m_cameraData.far	= Mathf.Lerp(m_easeStartData.far, animTrans.localScale.y, m_easeRate);
			m_cameraData.fov	= Mathf.Lerp(m_easeStartData.fov, animTrans.localScale.z, m_easeRate);
		}
		else
		{
			m_cameraData.pos	= aPos;
			m_cameraData.rot	= aRot;
			m_cameraData.near	= animTrans.localScale.x;
			m_cameraData.far	= animTrans.localScale.y;
			m_cameraData.fov	= animTrans.localScale.z;
		}
	}

	//ブレンド補間終了
	private void UpdateEasingCamera()
	{
		if( m_easeRate >= 1.0f )
		{
			m_isEasing = false;

			if(m_tempAnimData != null)
			{
				// Lets the queued EasingStart clip, held at speed 0 during the blend, play
				// normally from here on.
				m_animationObj.animation[ m_tempAnimData.clipName ].speed = 1.0f;
				m_tempAnimData = null;
			}
		}
	}

	//シーケンスにそって、カメラを動作させる。
	private void UpdateCamera()
	{
		// Fires the finished clip's callback once and clears it; this runs before dequeuing,
		// because PlayAnimation replaces m_onComplete and would otherwise drop it.
		if( m_animationObj.animation.isPlaying == false &&
			m_onComplete != null )
		{
			m_onComplete( true );
			m_onComplete = null;
		}

		if( m_animationObj.animation.isPlaying == false
			&& m_resvAnimList.Count > 0 )
		{
			StackData animData = m_resvAnimList[0];
			// Queued clips start at time 0 and carry no easing-completion callback.
			PlayAnimation( animData.clipName, animData.blendType, animData.easeTime, 0.0f, animData.onComplete );
			
			if(animData.blendType == BlendType.EasingStart)
			{
				m_tempAnimData = new StackData();
				m_tempAnimData.clipName = animData.clipName;
				m_tempAnimData.blendType = animData.blendType;
			}
			
			m_resvAnimList.RemoveAt(0);
		}
	}


	/*
	 *	KEYはBTLCAMERA_MOTIONIDを参照
	 */
	public void Play( BTLCAMERA_MOTIONID motionID, bool _isImmediate, BlendType _blendType, float _easeTime, Action<bool> _onComplete, Action _onCompleteEasing = null )
	{
		// Needs Setup to have created the animation object; if it lacks CameraAnimationBase, the
		// callback fires at once with true so callers are not left waiting.
		CameraAnimationBase	ctrl = m_animationObj.GetComponent<CameraAnimationBase>();

		if( ctrl != null )
		{
			string animName = ctrl.SearchClipNameByMotionID(motionID);
			Play( animName, _isImmediate, _blendType, _easeTime, _onComplete, _onCompleteEasing );
		}
		else
		{
			if( _onComplete != null )
			{
				_onComplete( true );
			}
		}
	}

	public void Play( string _clipName, bool _isImmediate, BlendType _blendType, float _easeTime, Action<bool> _onComplete, Action _onCompleteEasing = null )
	{
		PlayType type = _isImmediate ? PlayType.Immediate : PlayType.Stack;

		if( type == PlayType.Stack
			&& ( m_animationObj.animation.isPlaying || m_isEasing )
			)
		{
			StackData data = new StackData();
			data.clipName = _clipName;
			data.blendType = _blendType;
			data.easeTime = _easeTime;
			data.onComplete = _onComplete;
			
			m_resvAnimList.Add( data );
		}
		else
		{
			// An immediate start discards every reserved clip.
			m_resvAnimList.Clear();
			PlayAnimation( _clipName, _blendType, _easeTime, 0.0f, _onComplete, _onCompleteEasing );
		}
	}

	/// <summary>
	/// Maps a clip index to a name through CameraAnimationBase; without that component nothing
	/// plays and no callback fires.
	/// </summary>
	public void PlayAtFrame( int _clipNo, float _startTime, Action<bool> _onComplete )
	{
		CameraAnimationBase	ctrl = m_animationObj.GetComponent<CameraAnimationBase>();
		if( ctrl != null )
		{
			PlayAtFrame( ctrl.GetNameByIndex(_clipNo), _startTime, _onComplete );
		}
	}

	public void PlayAtFrame( string _clipName, float _startTime, Action<bool> _onComplete )
	{
		m_resvAnimList.Clear();
		// _startTime is a fraction of the clip length, not seconds; see PlayAnimation.
		PlayAnimation( _clipName, BlendType.Immediate, 0.0f, _startTime, _onComplete );
	}

	/// <summary>
	/// Freezes the current clip at targetTime seconds, set directly rather than scaled by the clip
	/// length as PlayAtFrame does.
	/// </summary>
	public void PlayOnce(float targetTime)
	{
		AnimationState animationState = GetAnimationState(m_nowAnimName);
		if (animationState != null)
		{
			animationState.speed = 0f;
			animationState.time = targetTime;
		}
	}
	
	public void Pause()
	{
		AnimationState animationState = GetAnimationState(m_nowAnimName);
		if( animationState != null )
		{
			animationState.speed = 0;
		}
	}
	
	
	/// <summary>
	/// The queue is left as it is, so if clips are reserved, the next Update starts the first of
	/// them.
	/// </summary>
	public void StopAnimation()
	{
		if( m_animationObj == null)
		{
			return;
		}
		
		if( m_animationObj.animation.isPlaying )
		{
			if( m_onComplete != null )
			{
				m_onComplete( false );
			}
			
			m_animationObj.animation.Stop();
			m_onComplete = null;
		}
	}
	
	public void Rewind()
	{
		m_animationObj.animation.Rewind();
	}

	public void SetAnimationSpeed( float speed )
	{
		AnimationState animationState = GetAnimationState(m_nowAnimName);
		if( animationState != null )
		{
			animationState.speed = speed;
		}
	}
	
	public bool HasAnimation( string motionName )
	{
		if(m_animationObj == null)
		{
			return false;
		}

		Animation animation = m_animationObj.animation;
		
		if(animation == null)
		{
			return false;
		}
		
		// Linear search over the Animation's states by name.
		foreach (AnimationState animState in animation)
		{
			if(animState.name == motionName)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/*
	 *
	 *	ここ以下にvoidを作成しない
	 *
	 */
	 
	//BLENDTYPE == NORMAL
	private void PlayAnimation( string _clipName, BlendType _blendType, float easingTime, float _startTime, Action<bool> _onComplete, Action _onCompleteEasing = null )
	{
		//アニメ中だったら中断
		if( m_animationObj.animation.isPlaying )
		{
			// The interrupted clip reports false before its callback is replaced below.
			if( m_onComplete != null )
			{
				m_onComplete( false );
			}

			m_animationObj.animation.Stop();
		}
		
		m_animationObj.animation.Play( _clipName );
		m_onComplete = _onComplete;
		m_onCompleteEasing = _onCompleteEasing;
		m_nowAnimName = _clipName;

		// Snapshots the current camera data as the blend origin; the iTween tween on this object
		// calls UpdateEasingValue at each step and OnCompleteEasingValue at the end.
		if( _blendType == BlendType.Easing || _blendType == BlendType.EasingStart )
		{
			m_isEasing = true;
			m_easeRate = 0.0f;

			m_easeStartData.pos		= m_cameraData.pos;
			m_easeStartData.rot		= m_cameraData.rot;
			m_easeStartData.near	= m_cameraData.near;
			m_easeStartData.far		= m_cameraData.far;
			m_easeStartData.fov		= m_cameraData.fov;
			
			iTween.ValueTo( this.gameObject, iTween.Hash( "from", 0.0f, "to", 1.0f, "time", easingTime, "onupdate", "UpdateEasingValue", "oncomplete", "OnCompleteEasingValue", "oncompletetarget", this.gameObject ) );
		}
		
		if( _blendType == BlendType.EasingStart )
		{
			m_animationObj.animation[ _clipName ].speed = 0.0f;
		}
		else
		{
			m_animationObj.animation[ _clipName ].speed = 1.0f;
		}
		
		// _startTime is clamped to 1 and scaled by the clip length: 0.5 on a 4 s clip starts at 2
		// s, and 1.5 becomes 1, starting at 4 s; 0 or less keeps the time Play set.
		if( _startTime > 0.0f )
		{
			if( _startTime > 1.0f )
			{
				_startTime = 1.0f;
			}
			
			m_animationObj.animation[ _clipName ].time = m_animationObj.animation[ _clipName ].clip.length * _startTime;
		}
	}


	/// <summary>
	/// Returns null when there is no animation object or Animation, or when no clip has been played
	/// yet.
	/// </summary>
	private AnimationState GetAnimationState( string targetName )
	{
		if( m_animationObj == null)
		{
			return null;
		}
		
		Animation animation = m_animationObj.animation;
	
		if(animation == null)
		{
			return null;
		}
		
		if(string.IsNullOrEmpty( m_nowAnimName ) )
		{
			return null;
		}
		
		return animation[ targetName ];
	}

	
	private void UpdateEasingValue( float _value )
	{
		m_easeRate = _value;
	}
	
	/// <summary>
	/// Runs the easing callback of the clip that started the tween, then clears it so it fires at
	/// most once.
	/// </summary>
	private void OnCompleteEasingValue()
	{
		if( m_onCompleteEasing != null )
		{
			m_onCompleteEasing();
			m_onCompleteEasing = null;
		}
	}
	
	//===================================== 外部アニメーション関連 =====================================
	//プログラム的に名前解決できない用場合のAnimationにプライベートアクセス可能にしておく。
	
	//外部から特定のモーションにクリップファイル名を登録。
	public void RegisterExternalAnimationName(BTLCAMERA_MOTIONID targetID, string exAnimName)
	{
		// Delegates to CameraAnimationBase; of the three external-name methods, only this one
		// checks for a missing animation object.
		if( m_animationObj == null)
		{
			return;
		}
		
		CameraAnimationBase	ctrl = m_animationObj.GetComponent<CameraAnimationBase>();
		
		if(ctrl == null )
		{
			return;
		}
		
		ctrl.RegisterExternalAnimationName(targetID, exAnimName);
	}

	//現在登録されている外部アニメーションクリップ名一覧を取得。
	public string MakeExternalAnimationNameList()
	{
		CameraAnimationBase	ctrl = m_animationObj.GetComponent<CameraAnimationBase>();
		
		if( ctrl != null )
		{
			return ctrl.MakeExternalAnimationNameList();
		}
		
		return string.Empty;
	}
	
	//外部アニメーションクリップ名一覧から、名前を登録しなおす。
	public void ApplyExternalAnimationNameList(string exAnimNameList)
	{
		CameraAnimationBase	ctrl = m_animationObj.GetComponent<CameraAnimationBase>();
		
		if( ctrl != null )
		{
			ctrl.ApplyExternalAnimationNameList(exAnimNameList);
		}
	}
}
