/*
 * Plays queued bundle placement effects one after another. Each effect is taken from the manager's
 * queue and handed to the RaidArea UI. Its completion callback either plays the next queued effect
 * or ends the state. The state then moves to the nextState of the last effect played.
 */
using System;

using UnityEngine;


/// <summary>
/// バンドル配置エフェクト用ステート
/// </summary>
public class RaidAreaBundleEffect : AreaState
{
    private bool m_isEnd;
    /// <summary>
    /// The most recently dequeued command; its nextState is where the state goes once all effects
    /// finish.
    /// </summary>
    private RaidAreaManager.BundleEffectQueue m_currentQueue;

    /// <summary>
    /// 開始
    /// </summary>
    /// <param name="manager"></param>
    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);

        Play();
    }

    /// <summary>
    /// 次のステートを取得する
    /// </summary>
    /// <returns></returns>
    public override Type GetNextState()
    {
        if(m_isEnd) {
            return m_currentQueue.nextState;
        }
        return this.GetType();
    }

    /// <summary>
    /// エフェクトのPlay
    /// </summary>
    private void Play()
    {
        m_isEnd = false;

        m_currentQueue = m_Manager.DequeueBundleEffectCommand();

        var raidArea = RaidAreaUIController.I.GetUI<RaidArea>();
        if(raidArea != null) {
            raidArea.StartBundleEffect(m_currentQueue, OnCompleted);
        }

    }

    /// <summary>
    /// Play完了処理
    /// </summary>
    private void OnCompleted()
    {
        if(m_Manager.HasBundleEffectCommnad()) {
            Play();
        }else {
            m_isEnd = true;
        }
    }
}
