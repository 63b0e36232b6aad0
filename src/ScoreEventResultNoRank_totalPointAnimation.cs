/*
 * Counts a running point total from CurrentPoint up to NextPoint. A gauge shows progress between
 * PointMin and PointMax, alongside the points still needed to reach PointMax. When IsComplete is
 * set, a full gauge and a completion icon are shown instead. The values should be assigned before
 * Initialize. Initialize waits for Start and draws the current total, and the single COUNTUP step
 * then tweens to NextPoint, calling OnComplete by name at the end. Each displayed value is also
 * written back into m_currentPoint, so after the count or a skip CurrentPoint equals NextPoint.
 */
using System.Collections;
using UnityEngine;

public class ScoreEventResultNoRankTotalPointAnimation : EventResultAnimationBase
{
    /// <summary>
    /// 总分数动画内容
    /// </summary>
	private enum Function
	{
		COUNTUP,

		MAX,
	}

	/// <summary>
	/// 各ランク以外ではPt総表示物
	/// </summary>
	[SerializeField]
	private exSpriteFont m_pointFont;
	[SerializeField]
	private exSpriteBorder m_gauge;
	[SerializeField]
	private exSprite m_completeIcon;
	[SerializeField]
	private exSpriteFont m_nextPointFont;
	[SerializeField]
	private GameObject m_nextPointRoot;

	/// <summary>
	/// 数值变动所用的系数
	/// </summary>
	[SerializeField]
	private float m_countUpTimeRate = 0.001f;

	/// <summary>
	/// 数值变动最大时间
	/// </summary>
	[SerializeField]
	private float m_countUpTimeMax = 1.0f;

	/// <summary>
	/// 当前Pt总和
	/// </summary>
	public int CurrentPoint
	{
		get
		{
			return m_currentPoint;
		}
		set
		{
			m_currentPoint = value;
		}
	}
	private int m_currentPoint;

	/// <summary>
	/// 记录
	/// </summary>
	public int NextPoint
	{
		get
		{
			return m_nextPoint;
		}
		set
		{
			m_nextPoint = value;
		}
	}
	private int m_nextPoint;

	/// <summary>
	/// 最低值
	/// </summary>
	public int PointMin
	{
		get
		{
			return m_pointMin;
		}
		set
		{
			m_pointMin = value;
		}
	}
	private int m_pointMin;

	/// <summary>
	/// 最大值
	/// </summary>
	public int PointMax
	{
		get
		{
			return m_pointMax;
		}
		set
		{
			// Values below 1 are raised to 1, e.g. 0 is stored as 1.
			m_pointMax = Mathf.Max(value, 1);
		}
	}
	private int m_pointMax = 1;

	/// <summary>
	/// 开始
	/// </summary>
	public bool IsStart { get; private set; }

	/// <summary>
	/// 初始化结束
	/// </summary>
	public bool IsInitialze { get; private set; }

	/// <summary>
	/// 完成处理中
	/// </summary>
	public bool IsComplete
	{
		get
		{
			return m_isComplete;
		}
		set
		{
			m_isComplete = value;
		}
	}
	private bool m_isComplete;

	/// <summary>
	/// 初始化
	/// </summary>
	private void Awake()
	{
		m_functions = new System.Action[]
		{
			OnPlayCountUpAnimation,
		};
	}

	/// <summary>
	/// 开始
	/// </summary>
	private IEnumerator Start()
	{
		IsStart = true;
		yield break;
	}

	/// <summary>
	/// 初始化
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		StartCoroutine(InitializeWork());
	}

	/// <summary>
	/// 初始化处理
	/// </summary>
	private IEnumerator InitializeWork()
	{
		while (!IsStart)
		{
			yield return null;
		}

		// 总数值
		OnUpdateCountUpAnimation(m_currentPoint);

		IsInitialze = true;
	}

	/// <summary>
	/// 跳过动画
	/// </summary>
	public override void Skip()
	{
		Function func = (Function)m_currentFunctionIndex;
		switch (func)
		{
			// Skipping stops the named count tween and shows NextPoint directly before base.Skip
			// advances.
			case Function.COUNTUP:
				{
					// 停止动画
					iTween.StopByName(gameObject, func.ToString());

					// 直接显示最终数值
					OnUpdateCountUpAnimation(m_nextPoint);
				}
				break;
		}

		base.Skip();
	}

	/// <summary>
	/// 总分数表示动画执行
	/// </summary>
	private void OnPlayCountUpAnimation()
	{
		StartCoroutine(OnStartCountUpAnimation());
	}

	/// <summary>
	/// 总分数的计数动画
	/// </summary>
	private IEnumerator OnStartCountUpAnimation()
	{
		while (!IsInitialze)
		{
			yield return null;
		}

		// Count time grows with the gain and is capped, e.g. going from 1200 to 1700 gives 500 ×
		// 0.001 = 0.5 s.
		float time = Mathf.Min((m_nextPoint - m_currentPoint) * m_countUpTimeRate, m_countUpTimeMax);
		Function funcId = (Function)m_currentFunctionIndex;
		iTween.ValueTo(gameObject,
			iTween.Hash(
				"name", funcId.ToString(),
				"from", m_currentPoint,
				"to", m_nextPoint,
				"time", time,
				"onupdatetarget", gameObject,
				"onupdate", "OnUpdateCountUpAnimationValue",
				"oncompletetarget", gameObject,
				"oncomplete", "OnComplete"
		));

	}

	/// <summary>
	/// 计数动画中调用(接收float值)
	/// </summary>
	private void OnUpdateCountUpAnimationValue(float value)
	{
		// Rounds iTween's float to the nearest whole point.
		OnUpdateCountUpAnimation(Mathf.RoundToInt(value));
	}

	/// <summary>
	/// 更新总分
	/// </summary>
	private void OnUpdateCountUpAnimation(int value)
	{
		// Pt数值
		m_currentPoint = value;
		// The format adds group separators, e.g. 12345 shows as "12,345" with the current
		// culture's separator.
		m_pointFont.text = string.Format("{0:#,0}", (m_currentPoint));
		m_pointFont.Commit();

		// 是否完成
		m_completeIcon.gameObject.SetActive(m_isComplete);

		// Gauge
		float scale = (float)(m_currentPoint - m_pointMin) / (float)(m_pointMax - m_pointMin);
		// The fill is the share of the range covered, e.g. with min 1000, max 2000 and current
		// 1500 the scale is 0.5 and 500 points remain.
		if (!m_isComplete)
		{
			m_gauge.scale = new Vector2(scale, 1);
			m_gauge.Commit();

			// 次のランクまでのPtを表示する
			m_nextPointRoot.gameObject.SetActive(true);
			m_nextPointFont.text = (m_pointMax - m_currentPoint).ToString();
			m_nextPointFont.Commit();
		}
		else
		{
			m_gauge.scale = new Vector2(1, 1);
			m_gauge.Commit();

			// 次のpointルートは非表示
			m_nextPointRoot.gameObject.SetActive(false);
		}
	}

}
