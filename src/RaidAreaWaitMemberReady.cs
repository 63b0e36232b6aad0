using System;

/// <summary>
/// リーダー：ルームを締め切ったことをメンバーに知らせて、全員の準備完了を待つ
/// </summary>
public class RaidAreaWaitMemberReady : AreaState
{
    // 準備完了を待つ時間（過ぎたら準備できていないメンバーを外す）
    private const float WAIT_TIMEOUT = 15.0f;

    /// <summary>
    /// Counts down from WAIT_TIMEOUT and is never reset, so it keeps going below zero.
    /// </summary>
    private float m_Timer;

    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);

        RaidManager raidManager = EL_Singleton<RaidManager>.I;
        // The handler is set before SendRoomReady so that replies arriving right after the send
        // are recorded.
        raidManager.GetWebSocket().OnMemberReady = (RaidWebSocket.CommonData commonData) =>
        {
            raidManager.SetReadyToBattleFlag(commonData.fromID);
        };

        RaidRoomInfoData info = new RaidRoomInfoData();
        info.memberList = EL_Singleton<RaidAreaDataHolder>.I.MemberList;
        raidManager.GetWebSocket().SendRoomReady(info);
        m_Timer = WAIT_TIMEOUT;
    }

    public override void Update(float deltaTime)
    {
        m_Timer -= deltaTime;
        // After the timeout, not-ready members are removed on every frame until everyone left is
        // ready.
        if (m_Timer <= 0.0f && !EL_Singleton<RaidManager>.I.isAllReadyToBattle())
        {
            EL_Singleton<RaidManager>.I.KillMemberNotReadyToBattle();
        }
    }

    /// <summary>
    /// 次のステートを取得する
    /// </summary>
    /// <returns></returns>
    public override Type GetNextState()
    {
        if (EL_Singleton<RaidManager>.I.isAllReadyToBattle())
        {
            return typeof(RaidAreaSetBattleData);
        }

        return this.GetType();
    }

    /// <summary>
    /// The select list is sent on leaving, which is what RaidAreaWaitLeaderReady waits for on the
    /// members' side.
    /// </summary>
    public override void Exit()
    {
        RaidWebSocket webSocket = EL_Singleton<RaidManager>.I.GetWebSocket();
        if (webSocket != null)
        {
            // The socket may already be gone, so clearing the handler is skipped in that case.
            webSocket.OnMemberReady = null;
        }

        // ジャンル選択の順番をメンバーに送る
        EL_Singleton<RaidManager>.I.SendQuizSelectList();
    }
}
