/*
 * Plays a raid battle effect built from particles and child Animation components, and tears it
 * down through a frame-driven state machine inherited from CustomBehaviour. Awake builds the
 * particle controller and caches the animations. RequestDelete and RequestDeleteByTimer pick a
 * Function, and Update runs the matching routine each frame until it destroys the object.
 * m_isDeleted is set only by SelfDestract and turns later delete requests into no-ops.
 * SetPlayBackSpeed scales animations, particles and the delete countdown together.
 */
using UnityEngine;

public class RaidEffectObject : CustomBehaviour
{
	public enum Function
	{
		None,
		Delete,
		DeleteByTimer,
	}
	
	private RaidParticleController m_particleController;
	private Animation[] m_animationList;
	private GameObject m_parentObject;
	private bool m_isDeleted;

	[SerializeField]
	private bool m_isLoop = false;
	[SerializeField]
	private bool m_isLoopEternally = false;
	/// <summary>
	/// Multiplier on the delete countdown; SetPlayBackSpeed sets it to the same speed it gives
	/// animations and particles.
	/// </summary>
	private float m_deltaRate = 1.0f;

	[SerializeField]
	private float m_deleteTimer = 0.1f;
	[SerializeField]
	private string m_stringParameter = string.Empty;
	[SerializeField]
	private string m_category = string.Empty;
	[SerializeField]
	private string m_name = string.Empty;

	protected override void Awake()
	{
		base.Awake();
		
		// パーティクル初期化.
		m_particleController = new RaidParticleController();
		m_particleController.Initialize(gameObject);

		// アニメーションをセット.
		m_animationList = gameObject.GetComponentsInChildren<Animation>();
	}

	/// <summary>
	/// Without isImmediately, destruction waits until the particles and animations finish (see
	/// Func_Delete).
	/// </summary>
	public void RequestDelete(bool isImmediately = false)
	{
		if (m_isDeleted)
		{
			return ;
		}
		if (isImmediately)
		{
			SelfDestract();
			return ;
		}
		this.RequestFunction((int)Function.Delete);
	}

	public void RequestDeleteByTimer(float timer, GameObject parentObject)
	{
		if (m_isDeleted)
		{
			return ;
		}
		m_deleteTimer = timer;
		m_parentObject = parentObject;
		this.RequestFunction((int)Function.DeleteByTimer);
	}

	void Update()
	{
		Function CurrentFunction = (Function)GameFunction;
		switch(CurrentFunction)
		{
		case Function.Delete:
			Func_Delete();
			break;
		case Function.DeleteByTimer:
			Func_DeleteByTimer();
			break;
		}
	}

	/// <summary>
	/// Case 1 stops any emission, sets each animation's wrap mode to Default, then calls
	/// ForwardState. Case 2 polls every frame and destroys the object only once no particle is
	/// alive and no animation is playing.
	/// </summary>
	void Func_Delete()
	{
		switch(GameState)
		{
		case 1:
			if (m_particleController.IsEmitting())
			{
				// 発光を止める.
				m_particleController.Stop(false);
			}
			SetAnimationWrapMode(WrapMode.Default);
			ForwardState();
			break;
		case 2:
			if (m_particleController.IsAlive())
			{
				break;
			}
			if (IsPlayingAnimation())
			{
				break;
			}
			SelfDestract();
			FinishFunction();
			break;
		}
	}

	void Func_DeleteByTimer()
	{
		switch(GameState)
		{
		case 1:
			// Counts down in scaled time: with a timer of 1.0 and m_deltaRate 2, it reaches zero
			// after about 0.5 seconds.
			m_deleteTimer -= m_deltaRate * Time.deltaTime;
			if (m_deleteTimer > 0.0f)
			{
				break;
			}
			if (m_parentObject != null)
			{
				// DontRequireReceiver means a parent with no OnDeleteOneShotEffect handler raises
				// no error.
				m_parentObject.SendMessage(
					"OnDeleteOneShotEffect",
					this,
					SendMessageOptions.DontRequireReceiver);
			}
			SelfDestract();
			FinishFunction();
			break;
		}
	}

	void SelfDestract()
	{
		m_isDeleted = true;
		// Unity destroys the object at the end of the frame, so the FinishFunction call after this
		// still runs.
		GameObject.Destroy(this.gameObject);
	}

	void SetAnimationWrapMode(WrapMode wrapMode)
	{
		if (!HasAnimation)
		{
			return ;
		}
		
		foreach(var Animation in m_animationList)
		{
			if (Animation != null)
			{
				Animation.wrapMode = wrapMode;
			}
		}
	}

	bool IsPlayingAnimation()
	{
		if (!HasAnimation)
		{
			return false;
		}
		
		foreach(var Animation in m_animationList)
		{
			if (Animation.isPlaying)
			{
				return true;
			}
		}
		return false;
	}
	
	bool HasAnimation
	{
		get
		{
			return m_animationList != null && m_animationList.Length > 0;
		}
	}
	
	// 再生速度の変更.
	public void SetPlayBackSpeed(float speed)
	{
		m_deltaRate = speed;
		
		// アニメーション.
		if (m_animationList != null)
		{
			foreach(var Animation in m_animationList)
			{
				if (Animation == null)
				{
					continue;
				}
				// Enumerating an Animation yields an AnimationState for each clip, so every clip
				// gets the new speed.
				foreach(AnimationState anim in Animation)
				{
					if (anim == null)
						continue;

					anim.speed = speed;
				}
			}
		}
		
		// パーティクル.
		if (m_particleController != null)
		{
			m_particleController.SetPlaybackSpeed(speed);
		}
	}
	
	// 文字列パラメータ.
	public void SetStringParameter(string stringParam)
	{
		m_stringParameter = stringParam;
	}
	
	public string GetStringParameter()
	{
		return m_stringParameter;
	}
	
	public void SetCategory(string category)
	{
		m_category = category;
	}
	
	public string GetCategory()
	{
		return m_category;
	}

	public void SetName(string name)
	{
		m_name = name;
	}

	public string GetName()
	{
		return m_name;
	}

	public void SetLoopFlag(bool isLoop)
	{
		m_isLoop = isLoop;
	}

	public bool IsLoop()
	{
		return m_isLoop;
	}

	public void SetLoopEternally(bool isLoop)
	{
		m_isLoopEternally = isLoop;
	}

	public bool IsLoopEternally()
	{
		return m_isLoopEternally;
	}
}
