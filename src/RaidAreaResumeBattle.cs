using System;
using UnityEngine;

/// <summary>
/// 再接続のデータがそろったので、中断していたバトルに戻る
/// </summary>
public class RaidAreaResumeBattle : AreaState
{
    private bool m_BattleResumed;

    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);

        RaidAreaDataHolder holder = EL_Singleton<RaidAreaDataHolder>.I;
        // IsRestart is cleared as soon as the resume starts.
        holder.IsRestart = false;

        EL_Singleton<RaidManager>.I.IsSinglePlay = holder.RaidSaveData.isSinglePlay;

        // 討伐メンバー監視オブジェクトをWorkManager以下に作成
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidMemberWatcher"));
        go.transform.parent = EL_Singleton<WorkManager>.GetInstance().transform;

        // Set before the scene change, so GetNextState returns null from then on.
        m_BattleResumed = true;
        m_Manager.GameManagerChangeScene(GameManager.SceneState.QUEST);
    }

    /// <summary>
    /// 次のステートを取得する
    /// </summary>
    /// <returns></returns>
    public override Type GetNextState()
    {
        if (m_BattleResumed)
        {
            return null;
        }

        return this.GetType();
    }
}
