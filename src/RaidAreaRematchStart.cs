using System;

/// <summary>
/// 再挑戦：前のバトルと同じボスのクエストを選んだ状態にする
/// </summary>
public class RaidAreaRematchStart : AreaState
{
    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);

        RaidAreaDataHolder holder = EL_Singleton<RaidAreaDataHolder>.I;
        int questId = EL_Singleton<GameManager>.GetInstance().GetRematchQuestID();
        // The state always moves on to RaidAreaLoadQuestData. The boss is taken from the rematch
        // quest ID, and the stored boss info is cleared.
        holder.IsRematch = true;
        holder.SelectBossId = holder.GetBossIdFromQuestId(questId);
        holder.SetRaidBossInfo(null);
    }

    /// <summary>
    /// 次のステートを取得する
    /// </summary>
    /// <returns></returns>
    public override Type GetNextState()
    {
        return typeof(RaidAreaLoadQuestData);
    }
}
