/*
 * Prepares a raid battle through a chain of network callbacks: check-register, user status,
 * multi-deck data and the dungeon texture list. Next come big and small deck images for the deck
 * plus any helper, and finally each enemy's raid model textures. Enter queues the enemy data from
 * the current raid quest step, and the textures are downloaded one enemy at a time. A migrating
 * present status sends the game to the FATAL scene, and a failed check-register offers a retry.
 * When the enemy queue is empty, the next state is RaidAreaSetBattleData.
 */
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// 討伐エリア checkRegisterを行う状態
/// </summary>
public class RaidAreaCheckRegister : AreaState
{
    private Type m_NextState;
    /// <summary>
    /// Filled once in Enter; each enemy stays at the head until its textures are downloaded, and
    /// only then is dequeued.
    /// </summary>
    private Queue<EnemyData> m_EnemyDataQueue = new Queue<EnemyData>();


    public override void Enter(RaidAreaManager manager)
    {
        base.Enter(manager);
        QuestStepData stepData = EL_Singleton<GameManager>.I.GetCurrentQuestStepData();
        QuestStep step = stepData.GetRaidQuestStep();
        for(int i = 0; i < step.battleEnemyData.enemyDataList.Count; ++i){
            m_EnemyDataQueue.Enqueue((EnemyData)step.battleEnemyData.enemyDataList[i]);
        }
        RequestCheckRegister();
    }

    public override Type GetNextState()
    {
        if(m_NextState != null){
            return m_NextState;
        }

        return this.GetType();
    }

    private void GoNextState()
    {
        m_NextState = typeof(RaidAreaSetBattleData);
    }

    private void FatalError()
    {
        m_Manager.GameManagerChangeScene(GameManager.SceneState.FATAL);
    }

    private void RequestCheckRegister()
    {
        NetworkRequestManager.GetInstance().checkRegister(OnChecRegisterCompleted);
    }

    private void OnChecRegisterCompleted(int _status, int _userId, AdvancedUserData _advancedUserData, int _resultu, NewPresentStatusData presentStatusData)
    {
        // Checked before the status, so a migrating account goes to FATAL even when the status is
        // not an error.
        if(presentStatusData != null && presentStatusData.IsMigratingStatus())
        {
            FatalError();
            return;
        }
        if (_status < 0)
        {
            // Yes repeats the whole check-register request; No goes to the FATAL scene.
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, _status, result =>
            {
                if (result == DialogManager.RESULT_NO)
                {
                    FatalError();
                }
                else
                {
                    RequestCheckRegister();
                }
            });
            return;
        }

        // 進化のセットアップ
        EL_Singleton<PlayersStatus>.GetInstance().SetAdvancedUserInfo(_advancedUserData);

        EL_Singleton<PlayersStatus>.GetInstance().NetworkRequest_UserStatusData(OnRaidRequestMultiDeckComplete);
    }

    private void OnRaidRequestMultiDeckComplete(int _result)
    {
        EL_Singleton<GameManager>. I.RequestMultiDeckData(OnRequestMultiDeckDataComplete);
    }

    private void OnRequestMultiDeckDataComplete( )
    {
        QuestData questData = EL_Singleton<GameManager>.I.GetCurrentQuestData();
        NetworkRequestManager.GetInstance().requestDungeonTextureList(questData, OnDungeonTextureListComplete);
    }

    private void OnDungeonTextureListComplete(int ret)
    {
        ArrayList requestList = new ArrayList();
        // デッキ
        ArrayList data = EL_Singleton<GameManager>.I.GetUserDeckDataList();
        for (int i = 0; i < data.Count; i++)
        {
            requestList.Add(data[i]);
        }
        // フレンド
        if (EL_Singleton<GameManager>.I.currentHelper != null)
        {
            requestList.Add(EL_Singleton<GameManager>.I.currentHelper);
        }

        // The lambda captures requestList so the same list is passed on to the small image
        // request.
        NetworkRequestManager.GetInstance().requestUserDeckImageBig(requestList, (result) => { OnUserDeckImageBigCompleted(result, requestList); });
    }

    private void OnUserDeckImageBigCompleted(int ret, ArrayList requestList)
    {
        // テクスチャの取得
        NetworkRequestManager.GetInstance().requestUserDeckImageSmall(requestList, OnUserDeckImageSmallCompleted);
    }

    // 小さいテクスチャ取得完了処理
    private void OnUserDeckImageSmallCompleted(int ret)
    {
        // Re-entered after each enemy. For example, if enemy A has two textures and enemy B has
        // none, A is downloaded and dequeued, B is dequeued without a request, and the empty queue
        // then moves on to RaidAreaSetBattleData.
        if(m_EnemyDataQueue.Count <= 0){
            GoNextState();
            return;
        }

        var enemyData = m_EnemyDataQueue.Peek();

        if(enemyData.raidModelTexList.Count > 0){    
            NetworkRequestManager.GetInstance().requestImagesByPath(enemyData.raidModelTexList, OnEnemyModelTextureDownloadComplete);
        }else{
            m_EnemyDataQueue.Dequeue();
            OnUserDeckImageSmallCompleted(0);
        }
    }

    /// <summary>
    /// 各敵のテクスチャダウンロード完了
    /// </summary>
    /// <param name="ret"></param>
    /// <param name="texList"></param>
    private void OnEnemyModelTextureDownloadComplete(int ret, UnityEngine.Texture2D[] texList)
    {
        // Dequeuing here rather than at Peek keeps the enemy matched with its download until the
        // callback arrives.
        EnemyData enemyData = m_EnemyDataQueue.Dequeue();
        enemyData.m_raidModelTexList = texList;
        OnUserDeckImageSmallCompleted(0);
    }

}
