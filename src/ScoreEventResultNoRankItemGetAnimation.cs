/*
 * Wraps one NoRankItem as a single-step result animation whose only step shows the item's rewards.
 * Initialize waits until Start has run. It then hides the backdrop and the item and rewinds the
 * item to its first entry. The show step waits for that and turns on the backdrop and the item. It
 * plays every entry and passes OnComplete as the item's end callback, and with no item assigned
 * the step finishes at once. OnComplete hides the backdrop before handing completion to the base
 * class.
 */
using System.Collections;
using UnityEngine;

public class ScoreEventResultNoRankItemGetAnimation : EventResultAnimationBase
{
    /// <summary>
    /// 显示动画内容
    /// </summary>
    private enum Function
    {
        ShowDialog,

        MAX,
    }


    /// <summary>
    /// 黑色背景
    /// </summary>
    [SerializeField]
    private GameObject m_blackBackground;

	/// <summary>
	/// 项目
	/// </summary>
	public ScoreEventResultNoRankItem Item
	{
		get
		{
			return m_item;
		}
		set
		{
			m_item = value;
		}
	}
	private ScoreEventResultNoRankItem m_item;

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
        // The array order must match the Function enum, because Skip casts m_currentFunctionIndex
        // to Function.
        m_functions = new System.Action[]
        {
            OnPlayShowDialog,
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
        // Waiting for Start keeps setup from running before the object has had its Start call.
        while (!IsStart)
        {
            yield return null;
        }

		// 背景关闭
		m_blackBackground.SetActive(false);	

		// 关闭物件
		if (m_item != null)
		{
			m_item.Reset();
			m_item.gameObject.SetActive(false);
		}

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
            case Function.ShowDialog:
                {
					// Only the current entry is skipped; the item then goes on to its next entry.
					// Base completion arrives through OnComplete once the last entry ends.
					m_item.Skip();
                }
                break;
            default:
                break;
        }
    }

	/// <summary>
	/// 显示
	/// </summary>
	private void OnPlayShowDialog()
	{
		StartCoroutine(OnStartCountUpAnimation());
	}

	/// <summary>
	/// 显示奖励动画
	/// </summary>
	private IEnumerator OnStartCountUpAnimation()
	{
		// The step may be triggered before InitializeWork has finished, so it waits here.
		while (!IsInitialze)
		{
			yield return null;
		}

		// 是否有道具
		if (m_item != null)
		{
			// 开启背景
			m_blackBackground.SetActive(true);

			m_item.gameObject.SetActive(true);
			m_item.Play(OnComplete);
		}
		else
		{
			// Without an item there is nothing to show, so the step completes immediately.
			OnComplete();
		}
	}


	/// <summary>
	/// 所有动画完成的回调
	/// </summary>
	protected override void OnComplete()
	{
		// 关闭背景
		m_blackBackground.SetActive(false);
		

		base.OnComplete();
	}

}
