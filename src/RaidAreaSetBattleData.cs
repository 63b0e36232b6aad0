using System;

/// <summary>
/// ルームのメンバーでバトルを始める準備
/// </summary>
public class RaidAreaSetBattleData : AreaState
{
    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);

        // プレイヤー番号を決めて、スピードモードをルームの設定に合わせる
        RaidManager raidManager = EL_Singleton<RaidManager>.I;
        // Runs once on entry. The turn order must be fixed before battle data is loaded.
        raidManager.BakeTurnNumber();
        raidManager.UpdateSpeedMode();
    }

    /// <summary>
    /// 次のステートを取得する
    /// </summary>
    /// <returns></returns>
    public override Type GetNextState()
    {
        // Always moves on to loading battle data at the next check.
        return typeof(RaidAreaLoadBattleData);
    }
}
