using UnityEngine;
using System;

/// <summary>
/// イベントリザルト演出の基底クラス.
/// m_functions に並べた演出を順に再生し、各演出の完了で OnComplete を呼ぶ(iTween の oncomplete からも呼ばれる).
/// </summary>
public abstract class EventResultAnimationBase : MonoBehaviour, IEventResultAnimation
{
    /// <summary>
    /// 順に再生する演出
    /// </summary>
    protected Action[] m_functions = new Action[0];

    /// <summary>
    /// 再生中の演出
    /// </summary>
    protected int m_currentFunctionIndex = 0;

    /// <summary>
    /// 全演出の完了コールバック
    /// </summary>
    private Action m_onComplete = null;

    /// <summary>
    /// 全演出が終わったか
    /// </summary>
    public bool IsEnd { get; private set; }

    /// <summary>
    /// 初期化
    /// </summary>
    public virtual void Initialize()
    {
        m_currentFunctionIndex = 0;
        m_onComplete = null;
        IsEnd = false;
    }

    /// <summary>
    /// 演出の再生
    /// </summary>
    public void Play(Action onComplete)
    {
        m_onComplete = onComplete;
        m_currentFunctionIndex = 0;
        PlayCurrentFunction();
    }

    /// <summary>
    /// スキップ. 派生クラスで再生中の演出を最終状態にしてから呼ぶ. 演出は即終了する
    /// </summary>
    public virtual void Skip()
    {
        m_currentFunctionIndex = m_functions.Length;
        End();
    }

    /// <summary>
    /// 1つの演出の完了. 次の演出へ
    /// </summary>
    protected virtual void OnComplete()
    {
        if (IsEnd)
        {
            return;
        }
        m_currentFunctionIndex++;
        PlayCurrentFunction();
    }

    private void PlayCurrentFunction()
    {
        if (m_currentFunctionIndex >= m_functions.Length)
        {
            End();
            return;
        }
        m_functions[m_currentFunctionIndex]();
    }

    private void End()
    {
        if (IsEnd)
        {
            return;
        }
        IsEnd = true;
        Action onComplete = m_onComplete;
        m_onComplete = null;
        if (onComplete != null)
        {
            onComplete();
        }
    }
}
