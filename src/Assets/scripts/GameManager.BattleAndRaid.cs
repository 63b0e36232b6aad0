using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using ex2D;
using env2d = ex2D.Environment;

#if !(UNITY_EDITOR)
#endif
#if (UNITY_EDITOR)
#endif

/// <summary>
/// ゲームマネージャ.
/// </summary>
public partial class GameManager : EL_Singleton<GameManager> {
    //--------------------------------------------------------------
    // session 招待関係
    //--------------------------------------------------------------
    #region session_invitation

    public void InvokeBattle(bool is_resume)
    {
        currentScene = SceneState.BATTLE;

        m_battleField = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/BattleField"));
        _battleUI = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/BattleUI"));
        m_battleUI = _battleUI.GetComponent<BattleUI>();

        m_battleField.transform.parent = transform;
        m_battleField.transform.localPosition = Vector3.zero;
        m_battleField.transform.localScale = Vector3.one;
        m_battleField.transform.localRotation = Quaternion.identity;

        _battleUI.transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().BattleUiAnchor.transform;
        _battleUI.transform.localPosition = Vector3.zero;
        _battleUI.transform.localScale = Vector3.one;
        _battleUI.transform.localRotation = Quaternion.identity;


        // マルチクエスト
        QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();

        if(questManager != null) {
            questManager.ChangeEventControllersSetActive(true);
            if(questManager.IsEventType(QuestData.AdditionalEventType.CollectTreasureUseSkill)) {
                questManager.ChangeEventControllerViewMode(QuestData.AdditionalEventType.CollectTreasureUseSkill, QuestEventControllerBase.VIEW_MODE.BATTLE);
            }

            if(questManager.IsEventType(QuestData.AdditionalEventType.TurnStartAction)) {
                QuestData questData = GetCurrentQuestData();

                if(is_resume) {
                    questManager.ChangeEventControllersSetActive(is_resume);
                }
                else {
                    questManager.ChangeEventControllersSetActive(questData.isAlreadyPlayedTurnStartEffect);
                }
            }
        }

        if(EL_Singleton<NpcManager>.GetInstance() != null) {
            EL_Singleton<NpcManager>.GetInstance().Setup();
            if(is_resume) {
                EL_Singleton<PlayersStatus>.GetInstance().LoadNpcData();
                EL_Singleton<NpcManager>.GetInstance().ResumeProcess();
            }
            else {
                EL_Singleton<NpcManager>.GetInstance().SetupCurrentNpcData(false, false);
            }
        }

        if(IsDefender()) {
            // バトル中にホーム画面へ戻るボタンを有効にする為StatusWatcher
            GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidStatusWatcher"));
            obj.transform.parent = EL_Singleton<WorkManager>.GetInstance().transform;
        }

        //----------------------------
        // デスカウンターはリロードしない。
        if(!is_resume && (null != m_revivalEffectData)) {
            m_revivalEffectData.m_playCount = 0;
        }
        //----------------------------

        // クエスト関連
        StokLeaderSmallTexture();
        QuestManager questMane = EL_Singleton<QuestManager>.GetInstance();
        bool isEvent = false;
        if(questMane != null) {
            isEvent = questMane.isEventBossState();
            questMane.SetActive_FieldModel(false);
        }
        ArrayList crntUsrDckLst = (isEvent == false) ? userDeckDataList : eventUserDeckDataList;
        EL_Singleton<DeckManager>.GetInstance().Init(crntUsrDckLst);
        if(isEvent == false) {
            EL_Singleton<DeckManager>.GetInstance().SetSaverCard(currentHelper);
            EL_Singleton<DeckManager>.GetInstance().ApplyPlayerStatus();
        }

        // サポーター
        bool hasSupportData = currentQuestData.supporterList != null && currentQuestData.supporterList.Count > 0;
        bool hasUnSupportData = currentQuestData.unSupporterList != null && currentQuestData.unSupporterList.Count > 0;

        bool hasModelChangeData = (currentQuestStepData.eventInfo != null && currentQuestStepData.eventInfo.tnStActData != null) && currentQuestStepData.eventInfo.tnStActData.ChangeCardPaths.Count > 0;

        if(hasSupportData) {
            var supporterResourceManager = EL_Singleton<SupporterResourceManager>.GetInstance();
            foreach(SupporterData supporterData in currentQuestData.supporterList) {
                if(supporterData.hasBattleAction())
                    EL_Singleton<DeckManager>.GetInstance().AddSupporter(supporterData, supporterResourceManager.GetBattleActionResHolder(supporterData.battleAction.assetName), is_resume);
            }
        }

        // 非サポーター
        EnemyManager _enemyManager = EL_Singleton<EnemyManager>.GetInstance();
        if(hasUnSupportData) {
            var unSupporterResourceManager = EL_Singleton<UnSupporterResourceManager>.GetInstance();
            foreach(UnSupporterData unSupporterData in currentQuestData.unSupporterList) {
                if(unSupporterData.hasBattleAction())
                    _enemyManager.AddUnSupporter(unSupporterData, unSupporterResourceManager.GetBattleActionResHolder(unSupporterData.battleAction.assetName), is_resume);
            }
        }

        // Initialize AwakeSkill(儲めるけど発動しないではじめに設定しておく)
        bool isFirstBattle = EL_Singleton<QuestManager>.IsValid() && EL_Singleton<QuestManager>.I.IsFirstBattle();
        bool isInitializeAwakeSkillByFirstBattle = isFirstBattle && is_resume == false;
        if(isInitializeAwakeSkillByFirstBattle) {
            if(EL_Singleton<DeckManager>.IsValid()) {
                EL_Singleton<DeckManager>.GetInstance().InitializeAwakeSkillList();
            }
        }
        else {
            EL_Singleton<PlayersStatus>.GetInstance().LoadActionAwakeSkillData();
        }
        // Initialize ExAwakeSkill(アシストキャラ用、初回バトルかリジュームでキャラが変わるため最初に設定しておく)
        if(GetUserExAwakeInfo() != null) {
            var exAwakeInfo = GetUserExAwakeInfo();
            var exAwakeSkillList = exAwakeInfo.userExAwakeSkillList;
            if(exAwakeSkillList != null) {
                // 全てのExAwakeSkillの中のExAwakeSupporterは同一データを参照している。
                ExAwakeSupporterData exAwakeSupporter = null;
                for(int i = 0, e = exAwakeSkillList.Count; i < e; ++i) {
                    var userExAwakeSkillData = exAwakeSkillList[i];
                    if(userExAwakeSkillData == null) { continue; }
                    if(userExAwakeSkillData.exAwakeSupporter == null) { continue; }
                    exAwakeSupporter = userExAwakeSkillData.exAwakeSupporter;
                    break;
                }

                if(exAwakeSupporter != null) {
                    EL_Singleton<DeckManager>.GetInstance().SetExAwakeSupporter(exAwakeSupporter, is_resume);
                }
            }
        }

        if(IsDefender() == true && EL_Singleton<QuizManager>.GetInstance() != null) {
            EL_Singleton<QuizManager>.GetInstance().SetRaidPowerUpAtkMaxValue(m_RaidStepData.powUpAtk);
            EL_Singleton<QuizManager>.GetInstance().SetRaidPowerUpHpMaxValue(m_RaidStepData.powUpHp);
        }

        if(m_battleUI != null) {
            m_battleUI.PrepareChainEntitiesPosition();
        }

        EL_Singleton<PlayersStatus>.GetInstance().LoadBattleBuffData(is_resume);
        EL_Singleton<DeckManager>.I.RepaintCardFrameByInverseAttr();

        // ターンスタートアクションのモデル変身判定
        QuestStepEventInfo eventInfo = currentQuestStepData.eventInfo;
        if(eventInfo != null) {
            TurnStartActionData tnStActData = eventInfo.tnStActData;

            // このターンに変身したか判定
            if(hasModelChangeData) {
                // 変身しているなら、リージュムありの場合はここで実施する。
                if(is_resume && tnStActData.isAct) {
                    EL_Singleton<DeckManager>.GetInstance().ResumeChangeCardImg(currentQuestStepData.eventInfo.tnStActData.ChangeCardImg, currentQuestStepData.eventInfo.tnStActData);
                }
            }

            // リジューム無しでターンスタートエフェクトが発生しているかどうか
            if(tnStActData != null) {
                if(is_resume && tnStActData.isAct == false) {
                    EL_Singleton<DeckManager>.GetInstance().PlayTurnStartAction();
                }
            }

            // 以下は変身したかどうかの判定
            if(tnStActData != null && is_resume == false && tnStActData.isAct && tnStActData.isChangeResume) {
                tnStActData.isChangeResume = false;
                EL_Singleton<DeckManager>.GetInstance().ResumeChangeCardImg(currentQuestStepData.eventInfo.tnStActData.ChangeCardImg, currentQuestStepData.eventInfo.tnStActData);
            }
        }

        if(is_resume) {
            EL_Singleton<PlayersStatus>.GetInstance().LoadAnswerSkillData();
        }

        // 追加の所持Skillによる、頭緑時HP増加値の事前計算
        EL_Singleton<DeckManager>.GetInstance().PreCalcAdvHpUp();

        // 最初の戦闘ならホーム上の所持Skillによるコンボ追加
        if(is_resume == false) {
            if(questManager != null) {
                bool isFirstBattlePvN = EL_Singleton<QuestManager>.I.IsFirstBattle();
                if(isFirstBattlePvN == true) {
                    int advComboNum = EL_Singleton<DeckManager>.GetInstance().GetAwakeSkillChainBoostValue();
                    if(0 < advComboNum) {
                        questManager.SetComboNum(advComboNum, false);
                    }
                }
            }
        }

        _enemyManager.Init(); //データを渡す前に呪い値リセットとか基本ステータスみたいなの作っときます

        ArrayList retArrayList = _enemyManager.SetupEnemyList(currentEnemyDataList, is_resume);

        // クイズ関連
        EL_Singleton<QuizManager>.GetInstance().Init();
        if(this.currentQuestData.d_Weather == QuestData.Weather.Fireworks ||
           this.currentQuestData.d_Weather == QuestData.Weather.Ghost ||
           this.currentQuestData.d_Weather == QuestData.Weather.Bubble) {
            EL_Singleton<QuestManager>.GetInstance().SetActiveWeatherEffect(false);
        }

        EL_Singleton<BattleField>.GetInstance().SetupModel(currentQuestData);

        EL_Singleton<GameManager>.GetInstance().addBGColor = EL_Singleton<GameManager>.GetInstance().defaultAddBGColor;
        EL_Singleton<GameManager>.GetInstance().mulBGColor = EL_Singleton<GameManager>.GetInstance().defaultMulBGColor;

        // ** RAID **
        if(IsDefender() == true) {
            EL_Singleton<QuizManager>.GetInstance().InitAvatarMembers();

            // レイドデータをセット
            EL_Singleton<QuizManager>.GetInstance().InitRaidData(m_RaidStepData);

            QuestStep stepData = currentQuestStepData.GetRaidQuestStep();

            // レイドボスを作る
            _enemyManager.SetupRaidEnemyModel(stepData.battleEnemyData.enemyDataList, m_raidAnimEvData);
            _enemyManager.SetupRaidEnemyFromABP();
        }
        else if(IsSingle3dBattle()) {
            EL_Singleton<QuizManager>.GetInstance().InitSingleRaidData(m_singleRaidPercentageAttackBase);

            QuestStep stepData = currentQuestStepData.GetRaidQuestStep();

            // レイドボスを作る
            _enemyManager.SetupRaidEnemyModel(stepData.battleEnemyData.enemyDataList, m_raidAnimEvData);
            _enemyManager.SetupRaidEnemyFromABP();
        }
        else if(m_singleQuestPercentageAttackBase > 0) {
            // シングルクエスト
            EL_Singleton<QuizManager>.GetInstance().SetPercentageAttackBaseVal(m_singleQuestPercentageAttackBase);
        }

        // 途中参戦には渡さない
        if(IsDefender() && is_resume != false) {
            // ホスト側からデータがくるまで渡さない
        }
        else {
            QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();

            quizManager.SetQuizDataList(currentQuizDataList, is_resume, true);
            quizManager.SetMultiAnswerQuizDataList(currentMultiAnswerQuizDataList);

            quizManager.SetSSQuizInfosList(m_currentSSQuizInfosList);
            quizManager.ShuffleSSQuizStack();

            if(is_resume) {
                quizManager.LoadGoodGenreQuizData();

                string jsonStr = Game.SaveData.GetString("SINGLE_COLOR_STACK", string.Empty);
                JSONObject sngQuizClrStckObj = new JSONObject(jsonStr);
                quizManager.LoadSingleColorStackFromJson(sngQuizClrStckObj);

                List<int> idList = EL_Singleton<PlayersStatus>.GetInstance().GetQuizInfosStackIDList();
                for(int i = 0; i < idList.Count; i++) {
                    if(i < quizManager.quizInfoList.Length) {
                        quizManager.quizInfoList[i].stackId = idList[i];
                    }
                }

                // BossQuizPattern
                List<PanelController.MultipleQuizStickInfo> quizIDList = EL_Singleton<PlayersStatus>.GetInstance().LoadMultipleQuizStickInfoList();
                quizManager.FromResume(quizIDList);
            }
        }

        // 敵パラメーターセット
        _enemyManager.InitEnemyDataList(is_resume, retArrayList);

        EL_Singleton<PlayersStatus>.I.LoadBattleEnemyBuffData(is_resume);
        _enemyManager.ApplyBuffParam(is_resume);

        _enemyManager.SetupRaidEnemyFromABPAfterEnemyDataInit();

        // 敵討伐数キュー復元
        if(is_resume && m_killRewardData != null) {
            if(m_killRewardData.killEnemyQueue != null) {
                foreach(var enemyId in m_killRewardData.killEnemyQueue) {
                    EL_Singleton<QuizManager>.GetInstance().EnqueueKillEnemy(enemyId);
                }
            }
        }

        if(is_resume) {
            _enemyManager.SetupTreasureFromResumeLoadData();

            if(IsDefender()) {
                // レイドなので、ロードデータをセット
                _enemyManager.LoadRaidEnemyData(EL_Singleton<RaidManager>.GetInstance().ReconnectData);
            }
            else if(IsSingle3dBattle()) {
                EL_Singleton<QuizManager>.GetInstance().ResumeSingleRaid();
            }
            else {
                // リジュームならここでクイズまで開始して自動で答える
                _enemyManager.ResumeStrong();
            }
        }

        // デスアビリティの連続数初期化
        if(is_resume == false) {
            EL_Singleton<DeckManager>.I.InitDeathAwake();
        }
        else {
            EL_Singleton<PlayersStatus>.I.LoadDeathAwakeDataList();
        }

        // 2P co-op: the battle starts once the members have its data (its enemies' are set above)
        if(IsCoop2P()) {
            EL_Singleton<QuizManager>.GetInstance().Coop2PInitialize();
        }

        // ドロップアイテムの生成
        if(GetQuestMode() == QUEST_MODE.PVN) {
            EL_Singleton<QuestManager>.GetInstance().InstantiateDropItemMain();
        }

        // レイドボスの初期化
        if(IsDefender() || IsSingle3dBattle()) {
            if(is_resume == false) {
                for(int i = 0; i < _enemyManager.enemys.Length; ++i) {
                    var enemy = _enemyManager.enemys[i];
                    if(enemy.RaidEnemyCtrl != null) {
                        enemy.RaidEnemyCtrl.InitializePartsData();
                        enemy.SetActiveRaidBoss(false);
                    }
                }
            }
        }

        if(currentQuestData.fieldSkipFlag) {
            questManager.SetDropUIVisible(true);
            questManager.CheckSkipMode();
            if(questManager != null) {
                if(questManager.IsEventType(QuestData.AdditionalEventType.CollectTreasureUseSkill)) {
                    questManager.SetActiveEventController(QuestData.AdditionalEventType.CollectTreasureUseSkill, true);
                }
            }
        }

        // 3Dレイドボスのバトルは3Dボスのバトルセットアップでレイド(Defender)用アセットをロードしているため、
        // メモリ圧迫を避ける為に一度ロードしたリソースを解放しておく
        if(IsDefender() || IsSingle3dBattle()) {
            ReleaseRaidAssetAllForBattle(true);

            var atlasMgr = EL_Singleton<AtlasBundleManager>.GetInstance();
            if(atlasMgr != null) {
                atlasMgr.DestroyAtlasTextureHavingNoReferenceCount();
            }

            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        // ** レアリティ演出 **
        CreateBuffEffectByRelationalBetweenCardAndEnemy();
    }

    public void InvokeRaidBattle()
    {
        SetQuestMode(QUEST_MODE.DEFENDER);
        RaidAreaManager.InitializeRaidBattle(m_raidBattleUserStatudData, this.RaidAreaData, m_RaidAreaAsset, m_RaidAreaAssetGD);
        InvokeBottomMenu(BottomMenuManager.ID.RAID, false);
    }

    private void OnRequestRaidAreaData(int result, UserStatusData userStatusData, RaidAreaData raidAreaData)
    {
        if(result == 1) {
            // userStatusの保存だけ必要（他のメモリには保存しない）
            EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
            m_raidBattleUserStatudData = userStatusData;

            // レイドバトルデータを取得
            this.RaidAreaData = raidAreaData;
            m_raidSkillCommonAssetVerId = raidAreaData.skillAssetBundleVersion;

            RequestRaidAreaIconTexture();
        }
        else {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.POPUP_KIND.CLOSE_AND_RETRY, result, (_result) => {
                if(_result == DialogManager.SELECT_RESULT_NO) {
                    ChangeScene(SceneState.FATAL);
                }
                else {
                    NetworkRequestManager.GetInstance().RequestRaidAreaData(OnRequestRaidAreaData, HasRematchRoomData, getIsFromeDeckScene());
                }
            });
        }
    }

    private void RequestRaidAreaIconTexture()
    {
        // 画像リクエスト
        var reqImgPath = new List<string>();

        // ホーム画面用
        if(!string.IsNullOrEmpty(this.RaidAreaData.homeIconName)) {
            reqImgPath.Add(Utils.GetRaidAreaIconImagePath(this.RaidAreaData.homeIconName));
        }

        foreach(var bossGroup in this.RaidAreaData.bossGroupList) {
            // バトル画面用
            if(!string.IsNullOrEmpty(bossGroup.iconName)) {
                reqImgPath.Add(Utils.GetRaidAreaIconImagePath(bossGroup.iconName));
            }
        }

        NetworkRequestManager.GetInstance().requestImagesByPath(reqImgPath, OnCompleteRaidAreaIconTexture, 0, false);
    }

    private void OnCompleteRaidAreaIconTexture(int result, Texture2D[] texList)
    {
        if(result < 0) {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.POPUP_KIND.CLOSE_AND_RETRY, result, (ret) => {
                if(ret == DialogManager.SELECT_RESULT_YES) {
                    RequestRaidAreaIconTexture();
                }
                else {
                    ChangeScene(SceneState.FATAL);
                }
            });
            return;
        }

        RaidAreaIconTex = texList;

        // 常設
        string fileName = this.RaidAreaData.areaAssetName;
        string assetBundleName = "abg_" + fileName;
        LoadCommand command = new LoadCommand(assetBundleName, this.RaidAreaData.areaAssetVer, "");

        List<LoadCommand> arrCommand = new List<LoadCommand>();
        arrCommand.Add(command);

        // イベント
        if(this.RaidAreaData.eventInfo != null && !string.IsNullOrEmpty(this.RaidAreaData.eventInfo.areaGDAssetName)) {
            fileName = RaidAreaData.eventInfo.areaGDAssetName;
            assetBundleName = "abg_" + fileName;
            LoadCommand commandGD = new LoadCommand(assetBundleName, this.RaidAreaData.eventInfo.areaGDAssetVer, "");
            arrCommand.Add(commandGD);
        }

        ResourceManager resourceMane = EL_Singleton<ResourceManager>.GetInstance();
        resourceMane.Load(arrCommand, OnRaidAreaBundleLoadCompleted, null, null);
    }

    private void OnRaidAreaBundleLoadCompleted(Dictionary<string, ResourceHolder> loadedResourceList)
    {
        if(!CheckAsset(loadedResourceList, RaidAreaData.areaAssetName, ref m_RaidAreaAsset)) {
            // 常設のエラー
            ChangeScene(SceneState.FATAL);
            return;
        }

        if(this.RaidAreaData.eventInfo != null && !string.IsNullOrEmpty(this.RaidAreaData.eventInfo.areaGDAssetName) &&
           !CheckAsset(loadedResourceList, this.RaidAreaData.eventInfo.areaGDAssetName, ref m_RaidAreaAssetGD)) {
            // イベントのエラー
            ChangeScene(SceneState.FATAL);
            return;
        }

        // 常設アセットが存在しないなら失敗
        if(m_RaidAreaAsset == null) {
            ChangeScene(SceneState.FATAL);
            return;
        }

        // つぎはフィルター用のバナー
        RequestRaidAreaFilterBossBannerTexture();
    }

    private bool CheckAsset(Dictionary<string, ResourceHolder> loadedResourceList, string fileName, ref GameObject targetObj)
    {
        string assetBundleName = "abg_" + fileName;
        if(!ResourceManager.IsValidAssetBundle(loadedResourceList, assetBundleName)) {
            return false;
        }

        targetObj = loadedResourceList[assetBundleName].Resource as GameObject;
        loadedResourceList[assetBundleName].Dispose();

        return true;
    }

    private void RequestRaidAreaFilterBossBannerTexture()
    {
        // 画像リクエスト
        var reqImgPath = new List<string>();

        if(RaidAreaData.bossGroupList == null) {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.POPUP_KIND.ONLY_CLOSE, -50002, (_result) => {
                ChangeScene(SceneState.FATAL);
            });
            return;
        }

        foreach(RaidAreaData.BossGroup group in this.RaidAreaData.bossGroupList) {
            if(!string.IsNullOrEmpty(group.bossBannerImg)) {
                reqImgPath.Add(Utils.GetRaidAreaFilterBossBannerImagePath(group.bossBannerImg));
            }
        }

        if(reqImgPath.Count > 0) {
            NetworkRequestManager.GetInstance().requestImagesByPath(reqImgPath, OnCompleteRaidAreaFilterBossBannerTexture, 0, false);
        }
        else {
            CurrentState = State.CHANGE_SCENE;
        }
    }

    private void OnCompleteRaidAreaFilterBossBannerTexture(int result, Texture2D[] texList)
    {
        if(result < 0) {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.POPUP_KIND.CLOSE_AND_RETRY, result, (ret) => {
                if(ret == DialogManager.SELECT_RESULT_YES) {
                    RequestRaidAreaFilterBossBannerTexture();
                }
                else {
                    ChangeScene(SceneState.FATAL);
                }
            });
            return;
        }

        RaidBossBannerTex = texList;

        if(RaidAreaData.eventInfo != null) {
            // つぎはNPC情報
            RequestRaidNPCTexture();
        }
        else {
            CurrentState = State.CHANGE_SCENE;
        }
    }

    private void RequestRaidNPCTexture()
    {
        // 画像リクエスト
        var reqImgPath = new List<string>();

        if(RaidAreaData.eventInfo != null) {
            if(!string.IsNullOrEmpty(RaidAreaData.eventInfo.areaCharaImg)) {
                reqImgPath.Add(Utils.GetRaidAreaCharaImagePath(RaidAreaData.eventInfo.areaCharaImg));
            }

            if(!string.IsNullOrEmpty(RaidAreaData.eventInfo.smallCharaImg)) {
                reqImgPath.Add(Utils.GetRaidAreaCharaImagePath(RaidAreaData.eventInfo.smallCharaImg));
            }
        }

        if(reqImgPath.Count > 1) {
            NetworkRequestManager.GetInstance().requestImagesByPath(reqImgPath, OnCompleteRaidNPCTexture, 0, false);
        }
        else if(RaidAreaData.eventInfo != null) {
            RequestRaidEventTexture();
        }
        else {
            CurrentState = State.CHANGE_SCENE;
        }
    }

    private void OnCompleteRaidNPCTexture(int result, Texture2D[] texList)
    {
        if(result < 0) {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.POPUP_KIND.CLOSE_AND_RETRY, result, (ret) => {
                if(ret == DialogManager.SELECT_RESULT_YES) {
                    RequestRaidNPCTexture();
                }
                else {
                    ChangeScene(SceneState.FATAL);
                }
            });
            return;
        }

        RaidNPCTex = texList;

        if(RaidAreaData.eventInfo != null) {
            // 次はイベント情報（イベント情報があった場合）
            RequestRaidEventTexture();
        }
        else {
            CurrentState = State.CHANGE_SCENE;
        }
    }

    private void RequestRaidEventTexture()
    {
        // 画像リクエスト
        var reqImgPath = new List<string>();

        // ホーム画面用
        if(!string.IsNullOrEmpty(RaidAreaData.eventInfo.bannerImageName)) {
            reqImgPath.Add(Utils.GetRaidAreaBannerImagePath(RaidAreaData.eventInfo.bannerImageName));
        }
        // ティッカー用
        if(!string.IsNullOrEmpty(RaidAreaData.eventInfo.tickerImg)) {
            reqImgPath.Add(Utils.GetRaidAreaTickerImagePath(RaidAreaData.eventInfo.tickerImg));
        }

        if(reqImgPath.Count > 1) {
            NetworkRequestManager.GetInstance().requestImagesByPath(reqImgPath, OnCompleteRaidEventTexture, 0, false);
        }
        else {
            CurrentState = State.CHANGE_SCENE;
        }
    }

    private void OnCompleteRaidEventTexture(int result, Texture2D[] texList)
    {
        if(result < 0) {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.POPUP_KIND.CLOSE_AND_RETRY, result, (ret) => {
                if(ret == DialogManager.SELECT_RESULT_YES) {
                    RequestRaidEventTexture();
                }
                else {
                    ChangeScene(SceneState.FATAL);
                }
            });
            return;
        }

        if(texList.Length > 1) {
            RaidBannerTex = texList[0];
            RaidTickerTex = texList[1];
        }

        // 次はNPC Voice
        if(RaidAreaData.eventInfo.voiceDict != null) {
            CharaTapVoiceUtils.StartDownloadVoice(RaidAreaData.eventInfo.voiceDict, OnCompleteRaidEventNPCVoice);
        }
        else {
            CurrentState = State.CHANGE_SCENE;
        }
    }

    private void OnCompleteRaidEventNPCVoice(int result)
    {
        if(result < 0) {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.POPUP_KIND.CLOSE_AND_RETRY, result, (ret) => {
                if(ret == DialogManager.SELECT_RESULT_YES) {
                    CharaTapVoiceUtils.StartDownloadVoice(RaidAreaData.eventInfo.voiceDict, OnCompleteRaidEventNPCVoice);
                }
                else {
                    ChangeScene(SceneState.FATAL);
                }
            });
            return;
        }

        // SPなし
        if(RaidAreaData.eventInfo.lzData != null && !string.IsNullOrEmpty(RaidAreaData.eventInfo.lzData.eventButtonImg)) {
            RequestRaidSpEventTexture();
        }
        else {
            CurrentState = State.CHANGE_SCENE;
        }
    }

    private void RequestRaidSpEventTexture()
    {
        // 画像リクエスト
        var reqImgPath = new List<string>();

        // SP用
        if(!string.IsNullOrEmpty(RaidAreaData.eventInfo.lzData.eventButtonImg)) {
            reqImgPath.Add(Utils.GetRaidAreaSpEventBtnImagePath(RaidAreaData.eventInfo.lzData.eventButtonImg));
        }

        if(reqImgPath.Count > 0) {
            NetworkRequestManager.GetInstance().requestImagesByPath(reqImgPath, OnCompleteRaidSpEventTexture, 0, false);
        }
        else {
            CurrentState = State.CHANGE_SCENE;
        }
    }

    private void OnCompleteRaidSpEventTexture(int result, Texture2D[] texList)
    {
        if(result < 0) {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.POPUP_KIND.CLOSE_AND_RETRY, result, (ret) => {
                if(ret == DialogManager.SELECT_RESULT_YES) {
                    RequestRaidSpEventTexture();
                }
                else {
                    ChangeScene(SceneState.FATAL);
                }
            });
            return;
        }

        if(texList.Length > 0) {
            RaidSpEventButtonTex = texList[0];
        }

        CurrentState = State.CHANGE_SCENE;
    }

    public void DestroyRaidBattle()
    {
        GameObject obj = EL_Singleton<EX2D_GUIController>.I.gameObject.FindChildWithAll("RaidAreaManager", true);
        Destroy(obj);
        obj = null;

        if(m_raidBattleMain != null) {
            Destroy(m_raidBattleMain);
        }

        m_raidBattleMain = null;

        if(nextScene != SceneState.RAID_BATTLE && nextScene != SceneState.REBOOT_RAID_BATTLE) {
            CharaTapVoiceUtils.ReleaseVoice();
            m_RaidAreaAsset = null;
            m_RaidAreaAssetGD = null;
            m_raidAreaData = null;
        }
    }


    public void InvokeEventPortal()
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Portal/EventPortalManager"));

        obj.transform.parent = GuiManager.transform;
        obj.transform.localPosition = Vector3.zero;

        InvokeTopMenu(true);
        InvokeBottomMenu(BottomMenuManager.ID.QUEST, false);

        m_eventPortal = obj;
        EL_Singleton<EventPortalManager>.GetInstance().Init(GetEventPortalData());
    }
    private void OnEventPortalAreaRequestComplete(int result)
    {
        if(IsNeedAreaEventGoToWorld(result)) {
            ChangeScene(SceneState.WORLD);
        }
        else if(result < 0) {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.POPUP_KIND.CLOSE_AND_RETRY, result, (_result) => {
                // NetworkError Result
                if(_result == DialogManager.SELECT_RESULT_NO) {
                    ChangeScene(SceneState.FATAL);
                }
                else {
                    EventPortalAction eventPortalAction = new EventPortalAction();
                    eventPortalAction.OnComplete += OnEventPortalAreaRequestComplete;
                    eventPortalAction.Connect();
                }
            });
        }
        else {
            CurrentState = State.CHANGE_SCENE;
        }
    }

    public void InvokeTowerDungeon()
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/TowerDungeon/TowerDungeonManager"));

        obj.transform.parent = GuiManager.transform;
        obj.transform.localPosition = Vector3.zero;

        m_towerDungeon = obj;

        DestroyTopMenu();
        DestroyBottomMenu();

        DungeonData dungeonData = GameManager.GetInstance().GetCurrentTowerDungeonData();
        int dungeonId = dungeonData.id;
        string dungeonTitle = dungeonData.title;


        EL_Singleton<TowerDungeonManager>.GetInstance().Init(dungeonId, dungeonTitle);
    }
    #endregion
    //--------------------------------------------------------------
    // session 招待関係
    //--------------------------------------------------------------

    //--------------------------------------------------------------
    // 直接的なゲーム処理
    //--------------------------------------------------------------
    #region GameKicker

    public void delegateFunc( ArrayList arrayList ) { }

    public void delegateFunc( int status ) { }

    public void delegateFunc( int status, ArrayList arrayList ) { }

    public void delegateFunc( int sales, int totalMoney ) { }

    public void delegateFunc( int totalMoney, ComposedCardData composedCardData ) { }

    /// <summary>
    /// 世界
    /// </summary>
    public void InvokeWorld()
    {
        // 初期化
        SetQuestMode(QUEST_MODE.NORMAL);
        SetQuestExMode(QUEST_EX_MODE.NONE);
        SetPvnExMode(PVN_EX_MODE.NONE);

        // シーン切り替え遷移中に暗くなるのを修正
        RenderSettings.ambientLight = Color.white;

        // 世界シーンへ
        currentScene = SceneState.WORLD;
        EL_Singleton<PlayersStatus>.GetInstance().SetWorldId(currentWorldId);

        world = (GameObject)Instantiate(Resources.Load("Prefabs/World/World"));
        world.transform.parent = GuiManager.transform;
        world.transform.localPosition = Vector3.zero;
        world.transform.localScale = Vector3.one;
        world.transform.localRotation = Quaternion.identity;

        // ワールドマネージャー初期化
        EL_Singleton<WorldManager>.GetInstance().Init(areaDataList, worldObjectBannerDataList, worldWebViewIconDataList, worldItemShopDataList);

        // PvNで取得した相手のIconTextureを削除
        ReleasePvnMatchUserTexture();
    }

    #endregion
}
