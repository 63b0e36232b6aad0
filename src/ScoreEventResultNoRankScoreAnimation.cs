/*
 * Animates the score from one run in two steps. MOVE slides a root from a marker position to the
 * root's own placed position. COUNTUP then counts a number up from 0 to Point. Start reads both
 * positions once and hides the marker. Initialize waits for that, puts the root back at the marker
 * position and shows 0. Each tween is named after its step and calls OnComplete by name when done.
 * This lets Skip stop the right tween, jump to its end state and then call base.Skip.
 */
using System.Collections;
using UnityEngine;

public class ScoreEventResultNoRankScoreAnimation : EventResultAnimationBase
{
    /// <summary>
    /// 本次成绩动画内容
    /// </summary>
	private enum Function
	{
		MOVE,
		COUNTUP,

		MAX,
	}

	/// <summary>
	/// 移动的根节点与起始位置
	/// </summary>
	[SerializeField]
	private Transform m_moveRoot;
	[SerializeField]
	private Transform m_moveStartPos;
	private Vector3 m_startPos;
	private Vector3 m_endPos;

	/// <summary>
	/// 本次分数
	/// </summary>
	[SerializeField]
	private exSpriteFont m_pointFont;
	public int Point
	{
		get
		{
			return m_point;
		}
		set
		{
			m_point = value;
		}
	}
	private int m_point;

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
	/// 开始
	/// </summary>
	public bool IsStart { get; private set; }

	/// <summary>
	/// 初始化结束
	/// </summary>
	public bool IsInitialze { get; private set; }

	/// <summary>
	/// 初始化
	/// </summary>
	private void Awake()
	{
		// Entries must be in the same order as the Function enum, which Skip and the tween names
		// rely on.
		m_functions = new System.Action[]
		{
			OnPlayMoveAnimation,
			OnPlayCountUpAnimation,
		};

	}

	/// <summary>
	/// 开始
	/// </summary>
	private IEnumerator Start()
	{
		// The marker only supplies the start point; the root's placed position becomes the end
		// point, read before anything moves it.
		m_startPos = m_moveStartPos.localPosition;
		m_moveStartPos.gameObject.SetActive(false);
		m_endPos = m_moveRoot.localPosition;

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

		// 移动到起始位置
		m_moveRoot.localPosition = m_startPos;

		// 分数归零
		OnUpdateCountUpAnimation(0);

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
			// The tween name equals the step name used when it was started, so only this step's
			// tween is stopped.
			case Function.MOVE:
				{
					// 停止动画
					iTween.StopByName(gameObject, func.ToString());

					// 强制移动到最终位置
					m_moveRoot.localPosition = m_endPos;
				}
				break;

			case Function.COUNTUP:
				{
					// 停止动画
					iTween.StopByName(gameObject, func.ToString());

					// 修改pt最后的数值
					OnUpdateCountUpAnimation(m_point);
				}
				break;
		}

		base.Skip();
	}


	/// <summary>
	/// 播放本次成绩显示动画
	/// </summary>
	private void OnPlayMoveAnimation()
	{
		StartCoroutine(OnStartMoveAnimation());
	}

	/// <summary>
	/// 本次成绩的移动动画
	/// </summary>
	private IEnumerator OnStartMoveAnimation()
	{
		while (!IsInitialze)
		{
			yield return null;
		}

		Function funcId = (Function)m_currentFunctionIndex;
		// Waits 0.2 s, then slides for 0.5 s in local space, and OnComplete on this object
		// advances to the next step.
		iTween.MoveTo(m_moveRoot.gameObject,
			iTween.Hash(
				"name", funcId.ToString(),
				"position", m_endPos,
				"time", 0.5f,
				"delay", 0.2,
				"islocal", true,
				"oncompletetarget", gameObject,
				"oncomplete", "OnComplete"
		));

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.UI_Move);
	}

	/// <summary>
	/// 执行本次分数计数动画
	/// </summary>
	private void OnPlayCountUpAnimation()
	{
		// Count time grows with the score but is capped, e.g. 500 × 0.001 = 0.5 s, while 3000
		// gives 3 s, which is capped to 1.0 s.
		float time = Mathf.Min(m_point * m_countUpTimeRate, m_countUpTimeMax);
		Function funcId = (Function)m_currentFunctionIndex;
		iTween.ValueTo(gameObject,
			iTween.Hash(
				"name", funcId.ToString(),
				"from", 0,
				"to", m_point,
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
		// iTween reports floats, so the shown value is rounded, e.g. 249.6 shows as 250.
		OnUpdateCountUpAnimation(Mathf.RoundToInt(value));
	}

	/// <summary>
	/// 更新分数显示
	/// </summary>
	private void OnUpdateCountUpAnimation(int value)
	{
		m_pointFont.text = value.ToString();
		m_pointFont.Commit();
	}
}
