/*
 * Writes the running battle to Game.SaveData as flat keys so that it can be restored later, clears
 * those keys when a battle ends, and reads part of them back. SaveBattleData collects state from
 * the scene singletons: deck, quiz, NPC, quest, field buff, enemy and battle field. Each group is
 * written only when its manager exists, and otherwise gets defaults or keeps its old value.
 * LoadBattleData restores the manager states and the mode-specific data, and LoadNpcData fills in
 * the NPC counters on its own. ClearBattleData and the Clear* helpers reset the same keys to zero,
 * empty or -1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using M4u;

/// <summary>
/// ** 選択しているカードキャラを保存し画面間のデータ受け渡しを行うクラス *
/// </summary>
public partial class PlayersStatus : EL_Singleton<PlayersStatus> {
	/// <summary>
	/// 戦闘関連のデータを保存する
	/// </summary>
	private void SaveBattleData(bool isPause = false)
	{
		// Quest data is saved before the QuizManager check below, so it is saved even when this
		// runs outside a battle and the rest of the method is skipped.
		SaveQuestData();

		//決定した問題を保存
		if(EL_Singleton<QuizManager>.GetInstance() == null)
		{
			//戦闘（バトルシーン含む）の外部でここが実行される場合は、処理を飛ばす
			return;
		}

		Game.SaveData.SetInt("SAVERS_INDEX", saversIndex);

		SaveDeckData();
		Game.SaveData.SetInt(PlayersStatus.BATTLE_QUIZ_NUM, EL_Singleton<QuizManager>.GetInstance().QuizNum);

		Game.SaveData.SetInt("DONE_AWAKESKILL_RECOVERHP", EL_Singleton<QuizManager>.GetInstance().isDoneAwakeSkillRecoverHp ? 1 : 0);


		// When no DeckManager exists, these deck, buff, answer-skill and kill-count keys are not
		// touched and keep whatever the last save wrote.
		if(EL_Singleton<DeckManager>.GetInstance() != null)
		{
			Game.SaveData.SetInt("DECKMANAGER_STATE", (int)EL_Singleton<DeckManager>.GetInstance().GetState());
			Game.SaveData.SetString(PlayersStatus.BUFF_DATA_LS, LSBuffDataManager.MakeSaveString(EL_Singleton<DeckManager>.GetInstance().GetCardListAll()));
			Game.SaveData.SetString(PlayersStatus.ANSWER_SKILL_DATA_LS, LSAnswerSkillDataManager.MakeSaveString(EL_Singleton<DeckManager>.GetInstance().GetCardList()));
			Game.SaveData.SetInt("CURRENT_ENEMY_KILL_COUNT", EL_Singleton<DeckManager>.GetInstance().GetEnemyKillCount());
			SaveDeathAwakeDataList();
			Game.SaveData.SetString(PlayersStatus.ACTION_AWAKE_SKILL_DATA_LS, LSActionAwakeSkillDataManager.MakeSaveString(EL_Singleton<DeckManager>.GetInstance().GetCardListAll()));
		}

		if(EL_Singleton<FieldBuffManager>.GetInstance() != null)
		{
			Game.SaveData.SetString(PlayersStatus.FIELD_BUFF_DATA_LS, LSFieldBuffManager.MakeSaveString(EL_Singleton<FieldBuffManager>.GetInstance().FieldBuffList));
		}

		QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
		// The early return above already requires a QuizManager, so in practice this block runs
		// whenever the method gets this far.
		if(quizManager != null)
		{
			// The two values are copied into this object's own fields as well as into the save, so
			// the in-memory copy matches what was written.
			extendASInvokeTime = quizManager.GetExtendASInvokeTime();
			extendASInvokeNumTurn = quizManager.GetExtendASInvokeNumTurn();
			
			// AS発動時間拡張状態保存
			Game.SaveData.SetFloat("EXTEND_AS_INVOKE_TIME", extendASInvokeTime);
			Game.SaveData.SetInt("EXTEND_AS_INVOKE_NUM_TURN", extendASInvokeNumTurn);

			Game.SaveData.SetInt("LAST_EXEC_SPSKILL_TYPE", m_lastExecSpSkillType);
			Game.SaveData.SetInt("LAST_EXEC_SPSKILLID" , m_lastExecSpSkillID);
			Game.SaveData.SetInt("LAST_EXEC_SPSKILL_RARITY", m_lastExecSpSkillRarity);
			Game.SaveData.SetInt("LAST_EXEC_SPSKILL_MAIN_ATTR", m_lastExecSpSkillMainAttr);
			Game.SaveData.SetInt("LAST_EXEC_SPSKILL_SUB_ATTR", m_lastExecSpSkillSubAttr);
			// The user card ID is stored in string form, and ClearBattleData resets it to an empty
			// string.
			Game.SaveData.SetString("LAST_EXEC_SPSKILL_USERCARDID", m_lastExecSpSkillUserCardID.ToString());

			QuizManager.State currentState = quizManager.GetState();
			Game.SaveData.SetInt("QUIZMANAGER_STATE", (int)currentState);

			// ★ Saveのタイミングとゲーム内でのバックアップ用ステートIDでなんかズレがあるらしいので＝＝は諦めてハックで対応？
			QuizManager.State currentBackupState = quizManager.GetBackupState();
			QuizManager.State savedBackupState = (QuizManager.State)Game.SaveData.GetInt("QUIZMANAGER_BACKUP_STATE", 0);
			// In one case the previously saved backup state is kept instead of the current one:
			// the current state is Passive, the current backup is TurnStart and the saved backup
			// is TurnEnd. In every other case the current backup state overwrites the key.
			if((currentState == QuizManager.State.Passive) && (currentBackupState == QuizManager.State.TurnStart) && (savedBackupState == QuizManager.State.TurnEnd))
			{
				Game.SaveData.SetInt("QUIZMANAGER_BACKUP_STATE", (int)savedBackupState);
			}
			else
			{
				Game.SaveData.SetInt("QUIZMANAGER_BACKUP_STATE", (int)currentBackupState);
			}

			Game.SaveData.SetInt("QUIZMANAGER_ISCORRECT", (quizManager.IsCorrectQuestion) ? 1 : 0);
			Game.SaveData.SetInt("QUIZMANAGER_ISUNSETTLED", (quizManager.IsUnsettledQuestion) ? 1 : 0);

			// クイズに関するデータ
			Game.SaveData.SetFloat("QUIZ_SAVE_TIME", quizManager.GetQuizAnswerTime());
			Game.SaveData.SetInt("QUIS_ISANSWERD", quizManager.isAnswered ? 1 : 0);

			NpcManager npcManager = EL_Singleton<NpcManager>.GetInstance();
			// When no NpcManager exists, both NPC counters are saved as 0; LoadNpcData reads them
			// back.
			Game.SaveData.SetInt("QUIZ_NPC_CURRENT_TURN", (npcManager == null)? 0 : npcManager.CurrentActionCount);
			Game.SaveData.SetInt("QUIZ_NPC_FINISH_COUNT", (npcManager == null)? 0 : npcManager.FinishActionCount);
			
			QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
			// Each quest statistic below is written as 0 (or 0f, or an empty string) when
			// QuestManager is absent, so a battle without one resets these keys instead of leaving
			// old values.
			Game.SaveData.SetInt("CURRENT_BATTLE_TURN", (questManager == null)? 0 : questManager.currentBattleTurn);
			Game.SaveData.SetInt("TOTAL_CORRECT_CNT", (questManager == null)? 0 : questManager.totalCorrectCnt);
			Game.SaveData.SetInt("TOTAL_ANSWER_CNT", (questManager == null)? 0 : questManager.totalAnswerCnt);
			Game.SaveData.SetInt("TOTAL_MULTIPLE_STICK", (questManager == null)? 0 : questManager.totalMultipleStick);
			Game.SaveData.SetInt("TOTAL_CLEAR_TURN_CNT", (questManager == null)? 0 : questManager.totalClearTurn);
			Game.SaveData.SetInt("TOTAL_DEAD_CNT", (questManager == null)? 0 : questManager.totalDeadCnt);
			Game.SaveData.SetInt("CONTINUE_CNT", (questManager == null)? 0 : questManager.continueCnt);
			
			Game.SaveData.SetInt("SM_COMBO_NUM", (questManager == null)? 0 : questManager.smComboNum);
			Game.SaveData.SetInt("SM_COMBO_NUM_MAX", (questManager == null)? 0 : questManager.smComboNumMax);
			Game.SaveData.SetFloat("SM_SUM_ANSWER_TIME", (questManager == null)? 0f : questManager.GetSmSumAnswerTime());
			Game.SaveData.SetInt("SM_TOTAL_EXCELLENT_CNT", (questManager == null)? 0 : questManager.GetSmTotalExcellentCnt());
				
			Game.SaveData.SetInt("SM_KILL_TYPE", (questManager == null)? 0 : (int)questManager.GetSmKillType());
			Game.SaveData.SetInt("SM_GUTS_COUNT",(questManager == null)? 0 : questManager.GetSmGutsCount() );
			Game.SaveData.SetInt("SM_BOSS_ANGRY_COUNT", (questManager == null)? 0 : questManager.GetSmBossAngryCount());
			Game.SaveData.SetString("SM_KILL_ORDER_STR", (questManager == null)? string.Empty : questManager.GetSmKillOrderStr());


			Game.SaveData.SetInt("RAID_T_RESURREC_CNT", (questManager == null)? 0 : questManager.totalRaidResurrectionCount);
			Game.SaveData.SetInt("T_QUIZ_TIMEUP_CNT", (questManager == null)? 0 : questManager.totalQuizTimeupNum);
			Game.SaveData.SetInt(KEY_SM_COUNTUP_QUIZ_DARK_COUNT, (questManager == null)? 0 : questManager.CountUpDarkCount);
			Game.SaveData.SetInt(KEY_SM_COUNTUP_QUIZ_LIGHT_COUNT, (questManager == null)? 0 : questManager.CountUpLightCount);
			Game.SaveData.SetInt("TOTAL_ENEMY_KILL_COUNT", (questManager == null) ? 0 : questManager.GetTotalEnemyKillCount());
			Game.SaveData.SetInt("QUEST_WIN_COUNT", (questManager == null) ? 0 : questManager.GetQuestWinCount());
			SaveExQuizComboCount();
			Game.SaveData.SetString(KEY_SM_PARAM_DATA, LSSubMissionParamDataManager.MakeSaveString((questManager == null) ? null : questManager.SubMissionParams));

			// Both helpers read QuestManager without a null check, so they may only be called from
			// inside this guard.
			if(questManager != null)
			{
				SaveGenreCorrectList();
				SaveTypeCorrectList();
			}

			//------------------
			//GoodGenre
			//-------------------
			System.Collections.ArrayList goodGenreQuizData = quizManager.GetGoodGenreQuizData();
			// A missing good-genre list is stored as an empty string. Otherwise each QuizData is
			// turned into its own JSON object and the whole list is saved as one JSON array.
			if(goodGenreQuizData != null)
			{
				JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
				foreach(QuizData data in goodGenreQuizData)
				{
					JSONObject jsonChild = data.QuizDataToJson();
					json.Add(jsonChild);
				}
				Game.SaveData.SetString(PlayersStatus.GOOD_GENRE_QUIZ_DATA, json.print());
			}
			else
			{
				Game.SaveData.SetString(PlayersStatus.GOOD_GENRE_QUIZ_DATA, string.Empty);
			}

			#region シングルカラー / マルチクイズ用
			//----------------------
			//SingleColor(クイズ状態保存)
			//----------------------
			{
				var qteData= quizManager.GetCurrentSingleQteData();
				// A QTE number of 0 or less, or no QTE data at all, deletes the key instead of
				// writing it, so a later read finds no number.
				if(qteData != null && qteData.qteNo > 0)
					Game.SaveData.SetInt(PlayersStatus.CRRENT_SINGLE_QTE_NO_LS, qteData.qteNo);
				else
					Game.SaveData.DeleteKey(PlayersStatus.CRRENT_SINGLE_QTE_NO_LS);

				JSONObject colorJson = quizManager.SingleColorStackToJson();
				Game.SaveData.SetString(PlayersStatus.SINGLE_COLOR_STACK, colorJson.print());
				
				// Indexes 0 to 3 are read directly, so quizInfoList must hold at least four
				// entries here or the indexer throws. ClearBattleData resets all four keys to -1.
				Game.SaveData.SetInt(PlayersStatus.QUIZINFOS_STACKID_1_LS, quizManager.quizInfoList[0].stackId);
				Game.SaveData.SetInt(PlayersStatus.QUIZINFOS_STACKID_2_LS, quizManager.quizInfoList[1].stackId);
				Game.SaveData.SetInt(PlayersStatus.QUIZINFOS_STACKID_3_LS, quizManager.quizInfoList[2].stackId);
				Game.SaveData.SetInt(PlayersStatus.QUIZINFOS_STACKID_4_LS, quizManager.quizInfoList[3].stackId);

				//----------------------
				//CoopOverrideQuiz用
				//----------------------
				SaveCoopOverrideQuizPanelInfo();

				//----------------------
				//逃げたモンスター情報
				//----------------------
				SaveEscapedEnemyIdList();


				//----------------------
				//MultipleStick
				//----------------------
				List<PanelController.MultipleQuizStickInfo> stickInfoList = quizManager.GetMultipleQuizStickInfoList();
				// A null or empty stick list is saved as an empty string, the same value
				// ClearBattleData writes.
				if(stickInfoList != null && stickInfoList.Count > 0)
				{
					var jdata = LSMulipleQuizStickInfoListDataManager.MakeSaveString(stickInfoList);
					Game.SaveData.SetString(MULIPLE_QUIZ_STICK_INFO, jdata);
				}
				else
				{
					Game.SaveData.SetString(MULIPLE_QUIZ_STICK_INFO, string.Empty);
				}
			}
			#endregion

		}

		EnemyManager enemyManager = EL_Singleton<EnemyManager>.GetInstance();
		// Without an EnemyManager, the else branch writes neutral values instead: 0 for the counts
		// and the treasure state, and -1 for the dropped-enemy index.
		if(enemyManager != null)
		{
			Game.SaveData.SetInt("TREASURE_STATE", (int)enemyManager.treasureState);
			Game.SaveData.SetInt("TREASURE_DROPPED_ENEMY_INDEX", enemyManager.treasureDroppedEnemyIndex);
			Game.SaveData.SetString(PlayersStatus.ENEMY_BUFF_DATA_LS, LSBasisEnemyBuffDataManager.MakeSaveString(enemyManager.enemys));

			Game.SaveData.SetInt("ENEMY_ALL_BARRIER_VALUE", enemyManager.AllBarrierValue);

			Game.SaveData.SetInt("ENEMY_RESURRECTION_COUNT", enemyManager.ResurrectionCount);
			
			// 分裂数がローカル保持なので
			if(EL_Singleton<EnemyPassiveManager>.IsValid())
				Game.SaveData.SetInt("ENEMY_DIVISION_COUNT", EL_Singleton<EnemyPassiveManager>.I.DivisionCount);
			
			// 捕食数回復
			for(int i = 0; i < enemyManager.EnemyNum; ++i)
			{
				Enemy enemy = enemyManager.enemys[i];

				List<EnemyAction> actionList = enemy.PredationActionList;
				List<GambitData.Target> targetList = enemy.PredationGambitTargetList;
				// Both lists must be non-empty and the same length. If they are not, nothing is
				// written for this index, and any older value stays until ClearEnemyBuffData
				// resets indexes 0 to 4.
				if(actionList != null && actionList.Count > 0 && targetList != null && targetList.Count > 0 && actionList.Count == targetList.Count)
				{
					Game.SaveData.SetString("ENEMY_PREADITION_ACT_" + i, LSEnemyActionManager.Serialize(actionList, targetList));
				}

				// Each enemy writes its own passive-skill state, whether or not its predation data
				// was saved.
				enemy.SavePassiveSkill();
			}

			// GameManager is used here without a null check, unlike the other managers in this
			// method.
			if(EL_Singleton<GameManager>.GetInstance().IsSingle3dBattle())
			{
				Game.SaveData.SetString(PlayersStatus.SINGLERAID_ENEMY_DATA_LS, LSSingleRaidEnemyDataManager.MakeSaveString(EL_Singleton<EnemyManager>.GetInstance().GetRaidEnemys()));
			}

		}
		else
		{
			Game.SaveData.SetInt("TREASURE_STATE", 0);
			
			Game.SaveData.SetInt("ENEMY_ALL_BARRIER_VALUE", 0);
			Game.SaveData.SetInt("TREASURE_DROPPED_ENEMY_INDEX", -1);
			Game.SaveData.SetInt("ENEMY_RESURRECTION_COUNT", 0);
			
			Game.SaveData.SetInt("ENEMY_DIVISION_COUNT", 0);
		}

		if(EL_Singleton<BattleField>.IsValid())
		{
			RaidMapManager rmm = EL_Singleton<BattleField>.GetInstance().RaidMapManager;
			// The raid map index is saved only when the battle field exists, the game is in
			// single-raid mode and a RaidMapManager is present.
			if(EL_Singleton<GameManager>.GetInstance().IsSingleRaid() && rmm != null)
			{
				Game.SaveData.SetInt(PlayersStatus.SINGLERAID_MAP_INDEX_LS, rmm.CurrentIndex);
			}
		}
	}
	
	/// <summary>
	/// 戦闘データを削除する
	/// ゲームクリア、ゲームオーバーで使用。
	/// </summary>
	public void ClearBattleData()
	{
		// IDは残す！
		ClearQuestData();

		//Saversは再読み込みしないとだめ。
		Game.SaveData.SetInt("SAVERS_INDEX", 0);

		// Every key that SaveBattleData writes is reset here to 0, 0f or an empty string, except
		// the markers listed below that use -1.
		ClearDeckData();

		// The quiz count goes back to 0 along with the rest of the battle counters.
		Game.SaveData.SetInt(PlayersStatus.BATTLE_QUIZ_NUM, 0);

		// ポーションによる回復効果を残さないために、シーン遷移後の起動時に
		// このフラグ＝＝falseの状態で最初の起動時の回復処理を行う
		Game.SaveData.SetInt("DONE_AWAKESKILL_RECOVERHP", 0);
		
		Game.SaveData.SetInt("CURRENT_ENEMY_KILL_COUNT", 0);
		
		// Writing 0 makes the next LoadBattleData restore DeckManager state 0, the same value
		// GetInt returns when the key is missing.
		Game.SaveData.SetInt("DECKMANAGER_STATE", 0);

		ClearBuffData();
		ClearAnswerSkillData();
		Game.SaveData.SetString(ACTION_AWAKE_SKILL_DATA_LS, string.Empty);

		Game.SaveData.SetString(FIELD_BUFF_DATA_LS, string.Empty);

		Game.SaveData.SetFloat("EXTEND_AS_INVOKE_TIME", 0);
		Game.SaveData.SetInt("EXTEND_AS_INVOKE_NUM_TURN", 0);

		Game.SaveData.SetInt("LAST_EXEC_SPSKILLID" , 0);
		Game.SaveData.SetInt("LAST_EXEC_SPSKILL_RARITY", 0);
		Game.SaveData.SetInt("LAST_EXEC_SPSKILL_MAIN_ATTR", 0);
		Game.SaveData.SetInt("LAST_EXEC_SPSKILL_SUB_ATTR", 0);
		Game.SaveData.SetString("LAST_EXEC_SPSKILL_USERCARDID", string.Empty);

		// Both quiz states go back to 0, which LoadBattleData casts back to QuizManager.State
		// value 0.
		Game.SaveData.SetInt("QUIZMANAGER_STATE", 0);
		Game.SaveData.SetInt("QUIZMANAGER_BACKUP_STATE", 0);

		Game.SaveData.SetInt("QUIZMANAGER_ISCORRECT", 0);
		Game.SaveData.SetInt("QUIZMANAGER_ISUNSETTLED", 0);

		Game.SaveData.SetFloat("QUIZ_SAVE_TIME", 0);
		Game.SaveData.SetInt("QUIS_ISANSWERD", 0);

		Game.SaveData.SetInt("QUIZ_NPC_CURRENT_TURN", 0);
		Game.SaveData.SetInt("QUIZ_NPC_FINISH_COUNT", 0);
		
		Game.SaveData.SetInt("CURRENT_BATTLE_TURN", 0);
		Game.SaveData.SetInt("TOTAL_CORRECT_CNT", 0);
		Game.SaveData.SetInt("TOTAL_ANSWER_CNT", 0);
		Game.SaveData.SetInt("TOTAL_MULTIPLE_STICK", 0);
		Game.SaveData.SetInt("TOTAL_CLEAR_TURN_CNT", 0);
		Game.SaveData.SetInt("TOTAL_DEAD_CNT", 0);
		Game.SaveData.SetInt("CONTINUE_CNT", 0);

		Game.SaveData.SetInt("SM_COMBO_NUM", 0);
		Game.SaveData.SetInt("SM_COMBO_NUM_MAX", 0);
		Game.SaveData.SetFloat("SM_SUM_ANSWER_TIME", 0);
		Game.SaveData.SetInt("SM_TOTAL_EXCELLENT_CNT", 0);

		Game.SaveData.SetInt("SM_KILL_TYPE", 0);
		Game.SaveData.SetInt("SM_GUTS_COUNT",0 );
		Game.SaveData.SetInt("SM_BOSS_ANGRY_COUNT", 0);
		Game.SaveData.SetString("SM_KILL_ORDER_STR", string.Empty);

		Game.SaveData.SetString(KEY_SM_EX_QUIZ_COMBO_COUNT, string.Empty);

		Game.SaveData.SetInt("RAID_T_RESURREC_CNT", 0);
		Game.SaveData.SetInt("T_QUIZ_TIMEUP_CNT", 0);
		Game.SaveData.SetString(KEY_SM_PARAM_DATA, string.Empty);

		Game.SaveData.SetString(PlayersStatus.SINGLE_COLOR_STACK, string.Empty);

		Game.SaveData.SetString(PlayersStatus.MULIPLE_QUIZ_STICK_INFO, string.Empty);

		Game.SaveData.SetInt(KEY_SM_COUNTUP_QUIZ_DARK_COUNT, 0);
		Game.SaveData.SetInt(KEY_SM_COUNTUP_QUIZ_LIGHT_COUNT, 0);

		Game.SaveData.SetInt("TREASURE_STATE", 0);

		Game.SaveData.SetInt("ENEMY_ALL_BARRIER_VALUE", 0);
		// -1 means "no enemy dropped treasure", the same value SaveBattleData writes when there is
		// no EnemyManager.
		Game.SaveData.SetInt("TREASURE_DROPPED_ENEMY_INDEX", -1);

		// -1 marks each of the four quiz info slots as having no stack ID; SaveBattleData writes
		// real IDs in their place.
		Game.SaveData.SetInt(PlayersStatus.QUIZINFOS_STACKID_1_LS, -1);
		Game.SaveData.SetInt(PlayersStatus.QUIZINFOS_STACKID_2_LS, -1);
		Game.SaveData.SetInt(PlayersStatus.QUIZINFOS_STACKID_3_LS, -1);
		Game.SaveData.SetInt(PlayersStatus.QUIZINFOS_STACKID_4_LS, -1);

		Game.SaveData.SetString(PlayersStatus.ESCAPED_ENEMY_ID_LIST, string.Empty);

		// Five EPS_ slots, 0 to 4, are cleared; the loop bound is fixed and does not depend on the
		// number of enemies.
		for(int i = 0; i < 5; ++i)
		{
			Game.SaveData.SetString("EPS_" + i, string.Empty);
		}

		Game.SaveData.SetString(PlayersStatus.DEATH_AWAKE_DATAKEYLIST_LS, string.Empty);
		Game.SaveData.SetString(PlayersStatus.DEATH_AWAKE_DATAVALUELIST_LS, string.Empty);
		
		Game.SaveData.SetInt("ENEMY_DIVISION_COUNT", 0);
		Game.SaveData.SetInt("ENEMY_RESURRECTION_COUNT", 0);
		
		// Clearing map objects is delegated to LSCPCMapObjectManager and is the last step of the
		// reset.
		LSCPCMapObjectManager.Clear();
	}

	//-------------------------------------------------------------
	// GenreCorrectList
	//-------------------------------------------------------------

	private void SaveGenreCorrectList()
	{
		QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
		Dictionary<int, int> genreCorrectList = questManager.genreCorrectList;
		if(genreCorrectList != null)
		{
			// The count goes under the base key, and each pair under an indexed key. For example,
			// {3:5, 7:2} writes NUM=2, then ID0=3 and NUM0=5, then ID1=7 and NUM1=2. Pair order
			// follows the dictionary's enumeration order.
			Game.SaveData.SetInt("MISSION_GENRE_CORRECT_NUM", genreCorrectList.Count);
			int i = 0;
			foreach(int key in genreCorrectList.Keys)
			{
				int value = genreCorrectList[key];
				Game.SaveData.SetInt("MISSION_GENRE_ID" + i, key);
				Game.SaveData.SetInt("MISSION_GENRE_CORRECT_NUM" + i, value);
				++i;
			}
		}
		else
		{
			Game.SaveData.SetInt("MISSION_GENRE_CORRECT_NUM", 0);
		}
	}
	/// <summary>
	/// Only the count is reset. Old indexed keys stay in storage, but LoadGenreCorrectList never
	/// reads past the count, so they are ignored.
	/// </summary>
	private void ClearGenreCorrectList()
	{
		Game.SaveData.SetInt("MISSION_GENRE_CORRECT_NUM", 0);
	}
	/// <summary>
	/// Always returns a dictionary, empty when the count key is missing or the count is 0 or less.
	/// </summary>
	public Dictionary<int, int> LoadGenreCorrectList()
	{
		Dictionary<int, int> ret = new Dictionary<int, int>();

		if(Game.SaveData.HasKey("MISSION_GENRE_CORRECT_NUM"))
		{
			int num = Game.SaveData.GetInt("MISSION_GENRE_CORRECT_NUM", 0);
			if(num > 0)
			{
				for(int i = 0; i < num; ++i)
				{
					// A missing ID key defaults to -1 and that entry is skipped. A repeated ID
					// keeps the first count read and ignores the later one.
					int genre_id = Game.SaveData.GetInt("MISSION_GENRE_ID" + i, -1);
					int count = Game.SaveData.GetInt("MISSION_GENRE_CORRECT_NUM" + i, 0);

					if(genre_id >= 0)
					{
						if(ret.ContainsKey(genre_id) == false)
							ret.Add(genre_id, count);
					}
				}

			}
		}

		return ret;
	}
	//-------------------------------------------------------------
	// TypeCorrectList
	//-------------------------------------------------------------
	
	private void SaveTypeCorrectList()
	{
		// Same layout as the genre list, but under the MISSION_TYPE_* key constants and fed from
		// quizTypeCorrectList. QuestManager must be non-null here as well.
		QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
		Dictionary<int, int> genreCorrectList = questManager.quizTypeCorrectList;
		if(genreCorrectList != null)
		{
			Game.SaveData.SetInt(MISSION_TYPE_CORRECT_NUM_KEY, genreCorrectList.Count);
			int i = 0;
			foreach(int key in genreCorrectList.Keys)
			{
				int value = genreCorrectList[key];
				Game.SaveData.SetInt(MISSION_TYPE_ID_KEY + i, key);
				Game.SaveData.SetInt(MISSION_TYPE_CORRECT_NUM_KEY + i, value);
				++i;
			}
		}
		else
		{
			// A null dictionary is saved as a count of 0, which is all that ClearTypeCorrectList
			// writes.
			ClearTypeCorrectList();
		}
	}
	private void ClearTypeCorrectList()
	{
		Game.SaveData.SetInt(MISSION_TYPE_CORRECT_NUM_KEY, 0);
	}
	public Dictionary<int, int> LoadTypeCorrectList()
	{
		Dictionary<int, int> ret = new Dictionary<int, int>();
		
		// Reads back only the first num pairs. IDs below 0 and repeated IDs are dropped, the same
		// way as in LoadGenreCorrectList.
		if(Game.SaveData.HasKey(MISSION_TYPE_CORRECT_NUM_KEY))
		{
			int num = Game.SaveData.GetInt(MISSION_TYPE_CORRECT_NUM_KEY, 0);
			if(num > 0)
			{
				for(int i = 0; i < num; ++i)
				{
					int genre_id = Game.SaveData.GetInt(MISSION_TYPE_ID_KEY + i, -1);
					int count = Game.SaveData.GetInt(MISSION_TYPE_CORRECT_NUM_KEY + i, 0);
					
					if(genre_id >= 0)
					{
						if(ret.ContainsKey(genre_id) == false)
							ret.Add(genre_id, count);
					}
				}
				
			}
		}
		
		return ret;
	}

	/// <summary>
	/// 戦闘データを取得する
	/// </summary>
	/// <returns>sucsses</returns>
	public bool LoadBattleData()
	{
		// If the quest data cannot be loaded, the method returns false before any battle state is
		// touched.
		if(LoadQuestData() == false)
		{
			return false;
		}
		// Any exception thrown during the restore turns into a false result. Steps that finished
		// before the exception stay applied, so a false result can mean a partly restored state.
		try
		{
			if(EL_Singleton<DeckManager>.GetInstance() != null)
			{
				EL_Singleton<DeckManager>.GetInstance().LoadState((DeckManager.State)Game.SaveData.GetInt("DECKMANAGER_STATE", 0));
			}
			if(EL_Singleton<QuizManager>.GetInstance() != null)
			{
				// The current quiz state and the backup quiz state are restored together in one
				// call; missing keys restore state 0.
				EL_Singleton<QuizManager>.GetInstance().LoadState(((QuizManager.State)Game.SaveData.GetInt("QUIZMANAGER_STATE", 0)), ((QuizManager.State)Game.SaveData.GetInt("QUIZMANAGER_BACKUP_STATE", 0)));
			}

			int questMode = Game.SaveData.GetInt(PlayersStatus.QUEST_MODE);
			if(questMode == (int)GameManager.QUEST_MODE.SP_PVN || questMode == (int)GameManager.QUEST_MODE.SP_PVN_EX)
			{
				GameManager.PVN_EX_MODE exMode =  EL_Singleton<GameManager>.GetInstance().GetPvnExMode();
			
				switch(exMode)
				{
				case GameManager.PVN_EX_MODE.HIGH_QUIZ:
					// The event portal area is restored only when both keys exist. Each key is
					// deleted right after it is read, so a second load does not restore it again.
					if(Game.SaveData.HasKey(PlayersStatus.EVENT_PORTAL_AREA_ID) && Game.SaveData.HasKey(PlayersStatus.EVENT_PORTAL_AREA_TYPE))
					{
						// 高難易度では選択データを復元
						DataRequestAction.EventPortalAreaData data = new DataRequestAction.EventPortalAreaData();
						data.id = Game.SaveData.GetInt(PlayersStatus.EVENT_PORTAL_AREA_ID);
						Game.SaveData.DeleteKey(PlayersStatus.EVENT_PORTAL_AREA_ID);
						data.type = Game.SaveData.GetInt(PlayersStatus.EVENT_PORTAL_AREA_TYPE);
						Game.SaveData.DeleteKey(PlayersStatus.EVENT_PORTAL_AREA_TYPE);
						EL_Singleton<GameManager>.GetInstance().SetEventPortalAreaData(data);
					}
					// 味方データがあるなら
					LoadHelperData();
					break;

				default:
					// キャラクターデータを復元
					if(Game.SaveData.HasKey(PlayersStatus.PVN_DATA_LS))
					{
						// When the LS key exists, the match user list is parsed from it and the
						// older PVN_DATA key is deleted. From then on only the LS form is read,
						// and the JSON branch below is used only when the LS key is missing.
						EL_Singleton<GameManager>.GetInstance().SetPvnMatchUserDataList(LSPVNDataManager.Parse(Game.SaveData.GetString(PlayersStatus.PVN_DATA_LS, string.Empty)));
						Game.SaveData.DeleteKey(PlayersStatus.PVN_DATA);
					}
					else if(Game.SaveData.HasKey(PlayersStatus.PVN_DATA))
					{
						EL_Singleton<GameManager>.GetInstance().SetPvnData_JSON(new JSONObject(Game.SaveData.GetString(PlayersStatus.PVN_DATA, string.Empty)));
					}
					break;
				}
			}
			
			// The correct and unsettled flags are stored as 1 or 0, so any other stored value
			// reads back as false.
			this.m_isCorrectQuestion = Game.SaveData.GetInt("QUIZMANAGER_ISCORRECT", 0) == 1;
			this.m_isUnsettledQuestion = Game.SaveData.GetInt("QUIZMANAGER_ISUNSETTLED", 0) == 1;

			pvnBattleCnt = Game.SaveData.GetInt(KEY_PVN_BATTLE_NUM, 0);
			pvnMaxBattleCnt =  Game.SaveData.GetInt(KEY_PVN_MAX_BATTLE_NUM, 0);
			pvnMyTotalTurn = Game.SaveData.GetInt("PVN_MY_TURN", 0);
			pvnMyTotalTime = Game.SaveData.GetFloat("PVN_MY_TIME", 0f);
			// A best time of -1f is the default when no best time has been stored, as opposed to
			// 0f for the total time.
			pvnMyBestTime = Game.SaveData.GetFloat("PVN_MY_BEST_TIME", -1f);
			pvnSendLogTime = Game.SaveData.GetString("PVN_LOG_TIME", string.Empty);
			pvnSendLogCollect = Game.SaveData.GetString("PVN_LOG_COLLECT", string.Empty);
			pvnMyTotalCardDeadCnt = Game.SaveData.GetInt("PVN_MY_TOTAL_CARD_DEAD_CNT", 0);
			LoadPvnRule();

			if(EL_Singleton<QuizManager>.GetInstance() != null)
			{
				// The answered flag is restored last, and only when a QuizManager exists.
				EL_Singleton<QuizManager>.GetInstance().isAnswered = Game.SaveData.GetInt("QUIS_ISANSWERD", 0) == 1 ;
			}

		}
		catch(Exception)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// 戦闘中のNPCデータを読み込む
	/// </summary>
	public void LoadNpcData()
	{
		// Kept apart from LoadBattleData and needs an NpcManager to exist already; otherwise
		// nothing is loaded.
		NpcManager npcManager = EL_Singleton<NpcManager>.GetInstance();
		if(npcManager != null)
		{
			npcManager.CurrentActionCount = Game.SaveData.GetInt("QUIZ_NPC_CURRENT_TURN", 0);
			npcManager.FinishActionCount = Game.SaveData.GetInt("QUIZ_NPC_FINISH_COUNT", 0);
		}
	}

	public void ClearBuffData()
	{
		Game.SaveData.SetString(PlayersStatus.BUFF_DATA_LS, string.Empty);

		// For every Card.BuffType value, five slots are reset. Keys are "CARD" plus the
		// upper-cased enum name plus the slot number plus a suffix; for a member named Atk, slot 2
		// gives CARDATK2TURN. TURN is reset to -1, and the value, type, attribute and endless keys
		// to 0.
		Card.BuffType[] typeArray = (Card.BuffType[])System.Enum.GetValues(typeof(Card.BuffType));
		foreach(Card.BuffType type in typeArray)
		{
			string keybase = "CARD" + type.ToString().ToUpper();
			for(int i = 0; i < 5; ++i)
			{
				Game.SaveData.SetInt(keybase + i.ToString() + "TURN", -1);
				Game.SaveData.SetFloat(keybase + i.ToString() + "VALUE", 0f);
				Game.SaveData.SetFloat(keybase + i.ToString() + "VALUE2", 0f);
				Game.SaveData.SetInt(keybase + i.ToString() + "VALUETYPE", 0);
				Game.SaveData.SetInt(keybase + i.ToString() + "ATTR", 0);
				Game.SaveData.SetInt(keybase + i.ToString() + "IS_ENDLESS", 0);
			}
		}

		ClearEnemyBuffData();

		Game.SaveData.SetString(PlayersStatus.FIELD_BUFF_DATA_LS, string.Empty);
	}

	/// <summary>
	/// Uses the same key scheme as the card buffs, but with an "ENEMY" prefix and three slots per
	/// Enemy.BuffType. Here VALUE2 is written with SetInt rather than SetFloat, and a SKILLID key
	/// is added.
	/// </summary>
	public void ClearEnemyBuffData()
	{
		Game.SaveData.SetString(PlayersStatus.ENEMY_BUFF_DATA_LS, string.Empty);

		Enemy.BuffType[] typeArray = (Enemy.BuffType[])System.Enum.GetValues(typeof(Enemy.BuffType));
		foreach(Enemy.BuffType type in typeArray)
		{
			string keybase = "ENEMY" + type.ToString().ToUpper();
			for(int i = 0; i < 3; ++i)
			{
				Game.SaveData.SetInt(keybase + i.ToString() + "TURN", -1);
				Game.SaveData.SetFloat(keybase + i.ToString() + "VALUE", 0f);
				Game.SaveData.SetInt(keybase + i.ToString() + "VALUE2", 0);
				Game.SaveData.SetInt(keybase + i.ToString() + "VALUETYPE", 0);
				Game.SaveData.SetInt(keybase + i.ToString() + "ATTR", 0);
				Game.SaveData.SetInt(keybase + i.ToString() + "SKILLID", 0);
			}
		}
		// Predation keys 0 to 4 are emptied here because SaveBattleData only overwrites the
		// indexes whose enemies have predation data.
		for(int i = 0; i < 5; ++i)
		{
			string key = "ENEMY_PREADITION_ACT_" + i;
			Game.SaveData.SetString(key, string.Empty);
		}
	}

	/// <summary>
	/// Only the single serialized answer-skill string is cleared; there are no per-slot keys to
	/// reset.
	/// </summary>
	public void ClearAnswerSkillData()
	{
		Game.SaveData.SetString(PlayersStatus.ANSWER_SKILL_DATA_LS, string.Empty);
	}
}
