/*
 * Runs the in-quest retire menu as two dialogs. Init shows a status dialog with answer stats,
 * sub-missions and, for some quest types in battle, a header, and registers DelegateCloseDialog
 * for its close. Choosing 1 there sets a 0.1-second timer, after which Update spawns a yes/no
 * retire confirmation with the same close handler. A 1 on that second dialog either requests the
 * tower result or marks the game to leave with RESULT_YES, while a 0 on either dialog sets
 * RESULT_NO. Callers poll CheckResult, CheckRetired and CheckCancelRetired.
 */
using UnityEngine;
using System;

public class QuestMenu : MonoBehaviour, IQuestMenu
{
	public int CheckResult()
	{
		return result;
	}
	
	public bool CheckRetired()
	{
		// True only after the second confirmation ended in leaving; the tower result branch does
		// not change result.
		return result == RESULT_YES ? true : false;
	}

	public bool CheckCancelRetired()
	{
		return result == RESULT_NO ? true : false;
	}
	
	/// <summary>
	/// Values stored in result; NO and YES match the 0 and 1 that DelegateCloseDialog receives.
	/// </summary>
	public const int RESULT_NONE = -1;
	public const int RESULT_NO = 0;
	public const int RESULT_YES = 1;
	
	private const int STATE_ONCE = 0;
	/// <summary>
	/// After spawning the second dialog, Update sets state to STATE_TWICE + 1 (2), which matches
	/// neither constant and stops further spawns.
	/// </summary>
	private const int STATE_TWICE = 1;
	
	private int result = RESULT_NONE;
	private int state = STATE_ONCE;
	
	/// <summary>
	/// Countdown in seconds before the second dialog appears; -1 means it is not running.
	/// </summary>
	private float timeSpawn;

	public void Init()
	{
		GameObject dialog;
		QuestData quest_data = GameManager.GetInstance().GetCurrentQuestData();
		
		{
			dialog = Instantiate( Resources.Load("Prefabs/System/QuestDialog") ) as GameObject;
			QuestDialog dlg = dialog.GetComponent<QuestDialog>();


			SetQuestCurrentStates(dlg);
			dlg.SetCurrentStatesDisplayed(true);

			if (quest_data != null && quest_data.isExistSubMission) {
				dlg.SetSubMissionDisplayed(true);

				SubMissionData[] submission_list = quest_data.subMissionDataList;
				if (submission_list != null) {
					// Reads exactly the first three entries, so the list must hold at least three
					// whenever sub-missions exist.
					for (int i=0; i < 3; i++) {
						string submission_text = "・" + Utils.IgnoreNewLineSymbol(submission_list[i].conditionText);
						dlg.SetSubMissionText(i, submission_text);
					}
				}

			} else {
				dlg.SetSubMissionDisplayed(false);
			}

			// Set while the dialog has no parent, so this is a world position; assigning the
			// parent afterwards keeps it.
			dialog.transform.localPosition = new Vector3( 0.0f, 0.0f, -510.0f );
			dialog.transform.parent  = GameManager.GetInstance().GuiManager.transform;
			
			if( ( GameManager.GetInstance().IsNormalQuest() ||
			GameManager.GetInstance().IsEventQuest() ||
			GameManager.GetInstance().IsCoop2P() ) &&
			GameManager.GetInstance().GetCurrentScene() == GameManager.SceneState.BATTLE )
			{
				// Progress is 0 when no QuestManager instance exists.
				dlg.SetProgress(QuestManager.GetInstance() == null ? 0 : QuestManager.GetInstance().progress.value);
				dlg.SetStageTitle((quest_data == null) ? string.Empty : quest_data.stageTitle);
				dlg.SetQuestTitle((quest_data == null) ? string.Empty : quest_data.title);
				dlg.SetHeaderDisplayed(true);
				DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_QUEST, string.Empty, string.Empty );
			}
			else
			{
				dlg.SetHeaderDisplayed(false);
				DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_QUEST, string.Empty, string.Empty );
			}

			DialogManager.GetInstance().SetAutoDestroy(true);
			DialogManager.GetInstance().SetOnCloseCompleteDelegate(new System.Action<int>(DelegateCloseDialog));
		}
		state = STATE_ONCE;
		timeSpawn = -1.0f;

		//	選択音
		SoundManager.GetInstance().PlaySE( SoundManager.SE.Decide,-1,false,false,false, OneShotSE.SE_TYPE.NORMAL );
		// Reset last, so polling callers see no decision until a dialog closes.
		result = RESULT_NONE;

	}
	
	private void Update()
	{
		if (state == STATE_TWICE)
		{
			timeSpawn -= Time.deltaTime;
			if (timeSpawn < 0.0f)
			{
				GameObject dialog = Instantiate( Resources.Load("Prefabs/System/Dialog") ) as GameObject;
				
				dialog.transform.localPosition = new Vector3( 0.0f, 0.0f, -510.0f );
				dialog.transform.parent  = GameManager.GetInstance().GuiManager.transform;
				// Tower dungeon quests get their own retire message.
				if (QuestManager.GetInstance().IsEventType(QuestData.AdditionalEventType.TowerDungeon))
				{
					DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, GameString.GetString("RETIRE_MENU_HEAD"), GameString.GetString("EVENT_TOWERDUNGEON_RETIRE_STR"));
				}
				else
				{
					DialogManager.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, GameString.GetString("RETIRE_MENU_HEAD"), GameString.GetString("RETIRE_MENU_STR2"));
				}
				
				DialogManager.GetInstance().SetAutoDestroy(true);
				DialogManager.GetInstance().SetOnCloseCompleteDelegate(new System.Action<int>(DelegateCloseDialog));
				state = STATE_TWICE + 1;
			}
		}
	}
	
	private void SetQuestCurrentStates(QuestDialog dlg)
	{
		QuestManager quest = QuestManager.GetInstance();
		GameManager game = GameManager.GetInstance();
		PlayersStatus status = PlayersStatus.GetInstance();

		dlg.SetCurrentStateTitle(QuestDialog.CurrentState.Num,	GameString.GetString("QUEST_STATUS_ANSWER_NUM"));
		if(game.IsTournament()) {
			dlg.SetCurrentStateValue(QuestDialog.CurrentState.Num,
				quest.totalCorrectCnt
					+ GameString.GetString("QUEST_STATUS_UNIT_QUES_NUM")
					+ "(" + GameString.GetString("QUEST_STATUS_UNIT_TOTAL")
					+ status.pvnMyTotalTurn.ToString() + GameString.GetString("QUEST_STATUS_UNIT_QUES_NUM") + ")");
		} else {
			dlg.SetCurrentStateValue(QuestDialog.CurrentState.Num,
				quest.totalCorrectCnt
					+ GameString.GetString("QUEST_STATUS_UNIT_QUES_NUM")
					+ "(" + GameString.GetString("QUEST_STATUS_UNIT_TOTAL")
					+ quest.totalAnswerCnt + GameString.GetString("QUEST_STATUS_UNIT_QUES_NUM") + ")");
		}

		dlg.SetCurrentStateTitle(QuestDialog.CurrentState.Combo,	GameString.GetString("QUEST_STATUS_SEQ_ANSWER"));
		dlg.SetCurrentStateValue(QuestDialog.CurrentState.Combo,	quest.smComboNumMax.ToString() + GameString.GetString("QUEST_STATUS_UNIT_QUES_NUM"));
		

		dlg.SetCurrentStateTitle(QuestDialog.CurrentState.Speed,	GameString.GetString("QUEST_STATUS_AVG_ANSWER_TIME"));

		float avg_answer_time;
		if(game.IsTournament()) {
			// Zero turns or zero time show 0 instead of dividing.
			if(status.pvnMyTotalTurn == 0 || status.pvnMyTotalTime == 0.0f) {
				avg_answer_time = 0.0f;
			} else {
				avg_answer_time = status.pvnMyTotalTime / status.pvnMyTotalTurn;
			}
		} else {
			// Rounded up to two decimals: a 12.345-second sum over 4 correct answers gives
			// 3.08625, and ceil(308.625) = 309 is shown as 3.09.
			avg_answer_time = quest.totalCorrectNum != 0 ? 
				Mathf.Ceil(quest.GetSmSumAnswerTime() / quest.totalCorrectNum * 100.0f) / 100.0f
				: 0.0f;
		}
		dlg.SetCurrentStateValue(QuestDialog.CurrentState.Speed, avg_answer_time.ToString("f2") + GameString.GetString("QUEST_STATUS_UNIT_SEC"));

		dlg.SetCurrentStateTitle(QuestDialog.CurrentState.Perfect, GameString.GetString("QUEST_STATUS_EXCELLENT_NUM"));
		dlg.SetCurrentStateValue(QuestDialog.CurrentState.Perfect, quest.GetSmTotalExcellentCnt() + GameString.GetString("QUEST_STATUS_UNIT_TURN"));
	}
	
	private void DelegateCloseDialog(int _result)
	{
		// Any other value is ignored and leaves result unchanged.
		if (_result == 1)
		{
			if (state == STATE_ONCE)
			{
				//	もう一度表示
				state = STATE_TWICE;
				timeSpawn = 0.1f;
			}
			else
			{
				QuestManager quest = QuestManager.GetInstance();
				// A tower dungeon result goes through RequestWinResult instead of leaving, and
				// result is not set in that branch.
				if( quest.IsCheckTowerDungeonResult() )
				{
					//	塔結果受信処理
					quest.RequestWinResult();
				}
				else
				{
					PlayersStatus.GetInstance().SetDisableResume();
					GameManager.GetInstance().SetGotoOutGame(true);
					result = RESULT_YES;
				}
			}
		}
		else
		if (_result == 0)
		{
			result = RESULT_NO;
		}
	}
}
