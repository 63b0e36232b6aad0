using System;

/// <summary>
/// メンバー：準備完了を送ったので、リーダーからジャンル選択の順番が届くのを待つ
/// </summary>
public class RaidAreaWaitLeaderReady : AreaState
{
    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);
    }

    /// <summary>
    /// 次のステートを取得する
    /// </summary>
    /// <returns></returns>
    public override Type GetNextState()
    {
        // No timeout here. The member waits until the leader's select list has arrived.
        if (EL_Singleton<RaidManager>.I.IsInitSelectList())
        {
            return typeof(RaidAreaSetBattleData);
        }

        return this.GetType();
    }
}
