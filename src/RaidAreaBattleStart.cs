/*
 * Starts a raid battle. On entry it resets the cheat pattern and cheat logs, frees small deck
 * textures, and turns on loading and the in-game flag. It then clears buff data and saves
 * multi-deck data on a background thread. Update waits for that thread, then runs once: it creates
 * the member watcher, stops loading, saves all player status, starts the quest BGM and changes the
 * scene to QUEST. After that, GetNextState returns null, which ends the state machine.
 */
using UnityEngine;
using System;
using System.Threading;


/// <summary>
/// 戦闘開始を行うステート
/// </summary>
public class RaidAreaBattleStart : AreaState
{
    /// <summary>
    /// True while the background save thread runs; Update does nothing until the thread sets it
    /// back to false.
    /// </summary>
    private bool m_SaveThreadWork;
    /// <summary>
    /// Set once the one-time start work in Update is done, so that work is not repeated and
    /// GetNextState returns null.
    /// </summary>
    private bool m_BattleStarted;

    /// <summary>
    /// 開始
    /// </summary>
    /// <param name="manager"></param>
    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);

        GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
        gameMgr.cheatPattern = GameManager.CheatPattern.None;

        if(EL_Singleton<CheatManager>.GetInstance() != null)
        {
            EL_Singleton<CheatManager>.GetInstance().SendLogListClear(); 
        }

        // クエスト画面で使うため小さい画像を使わない
        EL_Singleton<GameManager>.GetInstance().ReleaseUserDeckSmallTextureExceptLeaderCard();

        gameMgr.SetLoading(true);
        gameMgr.SetGotoInGame(true);

        Thread thread = new Thread(() =>
        {
            // バトル前処理（先にPlayerStatusを確定させて4択などを書き換えてから保存する）
            EL_Singleton<PlayersStatus>.GetInstance().ClearBuffData();

            EL_Singleton<PlayersStatus>.GetInstance().SaveMultiDeckData();

            m_SaveThreadWork = false;
        });

        // Set before Start so this assignment cannot overwrite the thread's own reset to false.
        m_SaveThreadWork = true;
        thread.Start();
    }

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="deltaTime"></param>
    public override void Update(float deltaTime)
    {
        if(m_SaveThreadWork){
            return;
        }

        if(m_BattleStarted)
        {
            return;
        }

        // 討伐メンバー監視オブジェクトをWorkManager以下に作成
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidMemberWatcher"));
        go.transform.parent = EL_Singleton<WorkManager>.GetInstance().transform;

        // ローディング更新
        EL_Singleton<GameManager>.GetInstance().SetLoading(false);

        // BGMの強制開放
        SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
        soundMgr.ForceReleaseBgmHolderList();

        // the room's data for a reconnect is saved while the area (and its RaidAreaDataHolder) still stands
        EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);

        QuestData data = EL_Singleton<RaidAreaDataHolder>.I.GetSelectQuestData();
        // With a field intro BGM, the intro id, the main bgmId and the intro length are passed to
        // PlayBGMwithIntro; otherwise bgmId alone is played.
        if(data.HasFieldIntroBGM)
        {
            EL_Singleton<SoundManager>.GetInstance().PlayBGMwithIntro((SoundManager.BGM)data.IntroFieldBgmId, (SoundManager.BGM)data.bgmId, data.IntroFieldBgmLength);
        }
        else
        {
            soundMgr.PlayBgm((SoundManager.BGM)data.bgmId);
        }

        m_BattleStarted = true;
        m_Manager.GameManagerChangeScene(GameManager.SceneState.QUEST);
    }

    /// <summary>
    /// 次のステートを取得する
    /// </summary>
    /// <returns></returns>
    public override Type GetNextState()
    {
        if(m_BattleStarted)
        {
            // Null tells AreaStateMachine to drop its current state and stop running.
            return null;
        }

        return this.GetType();
    }
}
