using System;

/// <summary>
/// 討伐エリアのトップ（ボスのアイコンかルーム参加のアイコンを選ぶのを待つ）
/// </summary>
public class RaidAreaStart : AreaState
{
    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);

        // 選択中のクエストを解除
        RaidAreaDataHolder holder = EL_Singleton<RaidAreaDataHolder>.I;
        // Runs on every return to the top, so nothing selected earlier leaks into the next
        // selection.
        holder.ResetQuestCacheData();
        holder.SelectBossId = 0;
        // Joining a room is signalled by something setting this to false, so true is the idle
        // default.
        holder.IsRoomMaker = true;
        holder.IsRematch = false;
        holder.RoomListData = null;
        holder.InputPassCode = string.Empty;

        // The RaidArea UI may not be registered yet, in which case setup is skipped.
        RaidArea raidArea = EL_Singleton<RaidAreaUIController>.I.GetUI<RaidArea>();
        if (raidArea != null)
        {
            raidArea.SetupRaidArea();
        }
    }

    /// <summary>
    /// 次のステートを取得する
    /// </summary>
    /// <returns></returns>
    public override Type GetNextState()
    {
        RaidAreaDataHolder holder = EL_Singleton<RaidAreaDataHolder>.I;

        // 配置エフェクトの再生
        if (m_Manager.HasBundleEffectCommnad())
        {
            // Pending bundle effects take priority over any boss or room selection.
            return typeof(RaidAreaBundleEffect);
        }
        // ボスを選んだ
        if (holder.SelectBossId > 0)
        {
            return typeof(RaidAreaSelectLevel);
        }
        // ルームに参加する
        if (!holder.IsRoomMaker)
        {
            return typeof(RaidAreaSelectRoom);
        }

        return this.GetType();
    }
}
