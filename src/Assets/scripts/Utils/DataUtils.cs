/*
 * Loads a quest step result for an event quest into the PlayersStatus and GameManager singletons,
 * so that both hold the new quest's state before play begins. SetupDataForEventQuest first resets
 * per-quest player state. It then copies each result field into GameManager, picks the quest mode,
 * and fills or clears the helper fields for that mode. The quest data is stored last. It ends by
 * calling ResetCoopQuizDataListAndAdditionalReward, which clears the co-op quiz lists and raid
 * extra rewards unless GameManager reports a defender.
 */
using System.Collections.Generic;

/// <summary>
/// データ関連
/// </summary>
public static class DataUtils
{
    /// <summary>
    /// _stageName becomes the quest's stageTitle. _overrideMode replaces EVENT only when the quest
    /// is not a single raid. Both data objects are dereferenced throughout, so neither may be null.
    /// </summary>
    public static void SetupDataForEventQuest(
        QuestStepResultData _resultData,
        QuestData _questData,
        string _stageName,
        GameManager.QUEST_MODE _overrideMode = GameManager.QUEST_MODE.EVENT
        )
    {
        var status = PlayersStatus.GetInstance();
        {
            // ユーザーステータス
            status.SetUserStatusData(_resultData.userStatusData, true);
            status.SetupLastExpData();
            // Player-side fields are reset before GameManager is touched: no saver slot is chosen
            // (-1), the follow flags are stored as 1 or 0, and the quiz log is emptied.
            status.saversIndex = -1;
            status.isSaverFollow = _resultData.isHelperFollow ? 1 : 0;
            status.isSaverFollower = _resultData.isHelperFollower ? 1 : 0;
            status.quizLog.Clear();
            status.ResetPvnMySaveData();
            status.ResetContinueToken();
            status.OnStartQuest();
            // ゲーム設定
            GameManager gameManager = GameManager.GetInstance();
            gameManager.ResetQuestIntermediateData();
            gameManager.SetCurrentQuestStepData(_resultData.questStepData);
            gameManager.CostOverDeckStatusDownType = _resultData.costOverDeckStatusDownType;
            _questData.ConvertSupporterListFromQuestStepData(_resultData.questStepData);
            gameManager.SetUserDeckDataList(_resultData.userDeckDataList);
            gameManager.SetCurrentQuizDataList(_resultData.quizDataList);
            gameManager.SetCurrentSSQuizInfosList(_resultData.ssQuizInfosList);
            gameManager.SetLinkingPanelFinalAttackRatioList(_resultData.singleRaidAttackFinalRatio);
            gameManager.SetSingleRaidPercentageAttackBase(_resultData.singleRaidPercentageAttackBase);
            gameManager.SetSingleQuestPercentageAttackBase(_resultData.ssPercentAtkBase);
            gameManager.SetQuizOverrideInfoList(_resultData.quizOverrideInfoList);
            gameManager.SetWholeSingleQteList(_resultData.wholeSingleQteList);
            gameManager.SetQuizOverrideOption(_resultData.quizOverrideOption);
            gameManager.SetMassiveRaidData(_resultData.massiveRaidData);
            gameManager.SetSpecialPanelData(_resultData.spPanelData);
            gameManager.SetNewQuizPanelData(_resultData.nQPanelData);
            gameManager.SetDifficultyPanelData(_resultData.dPanelData);
            gameManager.SetQuizGenrePanelData(_resultData.gPanelData);
            gameManager.SetCharSpecialPanelDataList(_resultData.charSpPanelDataList);
            gameManager.SetEnemySpPanelDataList(_resultData.enemySpPanelDataList);
            gameManager.SetCharSpSupportDataList(_resultData.spSupportDataList);
            // The mode is first forced to EVENT with both ex modes at NONE, then refined.
            // singleRaidFlag wins over _overrideMode, and _overrideMode applies only when it
            // differs from EVENT. Example: singleRaidFlag true with any override still gives
            // SINGLE_RAID.
            gameManager.SetQuestMode(GameManager.QUEST_MODE.EVENT);
            gameManager.SetQuestExMode(GameManager.QUEST_EX_MODE.NONE);
            gameManager.SetPvnExMode(GameManager.PVN_EX_MODE.NONE);
            if (_questData.singleRaidFlag)
            {
                gameManager.SetQuestMode(GameManager.QUEST_MODE.SINGLE_RAID);
            }
            else if (_overrideMode != GameManager.QUEST_MODE.EVENT)
            {
                gameManager.SetQuestMode(_overrideMode);
            }

            // This must follow the mode selection above, because the helper check reads the mode
            // just set. When a helper is needed, helperLeaderCard and helpUserStatusData must be
            // non-null, since their JSON objects are read. Otherwise all four helper fields are
            // nulled, so no helper carries over.
            if (gameManager.IsNeedHelperQuestMode())
            {
                gameManager.currentHelper = _resultData.helperLeaderCard;
                gameManager.currentHelperJSONObject = _resultData.helperLeaderCard.LastUserDeckJSONObject;
                gameManager.currentHelpUserStatusData = _resultData.helpUserStatusData;
                gameManager.currentHelpUserStatusJSONObject = _resultData.helpUserStatusData.LastUserStatusJSONObject;
            }
            else
            {
                gameManager.currentHelper = null;
                gameManager.currentHelperJSONObject = null;
                gameManager.currentHelpUserStatusData = null;
                gameManager.currentHelpUserStatusJSONObject = null;
            }

            gameManager.SetRevivalEffectData(_resultData.revivalEffectData);
            gameManager.SetRevivalEnemyData(_resultData.revivalEnemyData);
            gameManager.SetRepopEnemyData(_resultData.repopEnemyData);
            gameManager.SetCurrentMultiAnswerQuizDataList(_resultData.multiAnswerQuizDataList);
            gameManager.SetExGenrePanelData(_resultData.exGenrePaneldata);
            gameManager.SetCardIdGroupData(_resultData.cardIdGroupData);
            gameManager.SetTimeAttackData(_resultData.timeAttackData);
            gameManager.SetOverKillQuestData(_resultData.overKillData);
            gameManager.SetScoreAttackData(_resultData.scoreAttackData);
            gameManager.SetCollectCoinsScoreData(_resultData.collectCoinsScoreData);
            gameManager.SetEndlessBattleData(_resultData.endlessBattleData);
            gameManager.SetCollectPieceOfWishQuestData(_resultData.collectPieceOfWishQuestData);
            gameManager.SetIngameRuleData(_resultData.ingameRuleData);
            gameManager.SetTowerDungeonFloorData(_resultData.towerDungeonFloorData);
            gameManager.SetCollectVariousPieceQuestData(_resultData.collectVariousPieceQuestData);
            // Kill reward targets are built from the quest only when it has a supporter kill
            // reward; otherwise no kill reward data is set here.
            if (_questData.hasSupporterKillReward())
            {
                KillRewardQuestData killRewardData = new KillRewardQuestData();
                killRewardData.CreateAndSetKillRewardTargetArray(_questData);
                gameManager.SetKillRewardQuestData(killRewardData);
            }

            status.SetStageId(998);
            gameManager.cheatPattern = GameManager.CheatPattern.None;
            // A CheatManager instance may be absent, so its send log is cleared only when one
            // exists.
            if (CheatManager.GetInstance() != null)
            {
                CheatManager.GetInstance().SendLogListClear();
            }

            gameManager.defenderTotalDamageNum = 0;

            List<TreasureBoxData> treasureBoxList = new List<TreasureBoxData>();
            // Entries are cast one by one into a new typed list. The source list must be non-null,
            // and an element that is not a TreasureBoxData throws InvalidCastException.
            for (int i = 0; i < _resultData.treasureBoxList.Count; i++)
            {
                treasureBoxList.Add((TreasureBoxData)_resultData.treasureBoxList[i]);
            }

            gameManager.TreasureBoxDataList = treasureBoxList;
            gameManager.SetTriumphNormalSEOff(_resultData.triumphNormalSEOff);
            gameManager.SetTriumphBossSEOff(_resultData.triumphBossSEOff);

            // クリア時演出
            QuestStepDialogData data = new QuestStepDialogData();
            // Only the clear message is filled; every other field of the new dialog data keeps its
            // default.
            data.clearDialogMessage = _resultData.clearDialogMsg;
            gameManager.CurrentQuestStepDialogData = data;
            // サブミッションイベント情報
            gameManager.SubmissionPostFlag = _resultData.smPostFlag;
            // カットイン演出データ
            gameManager.SetCutInEffectData(_resultData.cutInEffectData);

            status.questPrepaidData = _resultData.questPrepaidData;

            gameManager.SetUserExAwakeInfo(_resultData.userExAwakeInfo);

            gameManager.SetSingle3dBattleData(_resultData.single3dBattleData);
            gameManager.SetTalkInBattleData(_resultData.talkInBattleData);
            gameManager.IsPlayAfterBossStartTalk = true;

            _questData.stageTitle = _stageName;
            // A null asset list in the result leaves the quest's existing nvgAssetList in place.
            if (_resultData.nvgAssetList != null)
            {
                _questData.nvgAssetList = _resultData.nvgAssetList;
            }

            // The quest is stored after stageTitle and nvgAssetList are assigned, so it carries
            // both when handed to GameManager.
            gameManager.SetCurrentQuestData(_questData);

            ResetCoopQuizDataListAndAdditionalReward();
            gameManager.ReleaseUserDeckSmallTextureExceptLeaderCard();
        }
    }



    //! @brief 共闘マルチプレイ情報を初期化
    public static void ResetCoopQuizDataListAndAdditionalReward()
    {
        // Returns quietly when no GameManager is valid, so callers need no check of their own.
        if (!GameManager.IsValid())
        {
            return;
        }

        GameManager gameManager = GameManager.I;
        // In the defender state the co-op quiz lists and raid additional reward cards are kept.
        // Any other state has all six set to null.
        if (!gameManager.IsDefender())
        {
            gameManager.SetCoopQuizDataList(null);
            gameManager.SetCoopMultiQuizDataList(null);
            gameManager.SetCoopYesNoQuizDataList(null);
            gameManager.SetCoopBrainQuizDataList(null);
            gameManager.SetCoopSpotPictureQuizDataList(null);
            gameManager.SetRaidAdditionalRewardCardList(null);
        }
    }
}
