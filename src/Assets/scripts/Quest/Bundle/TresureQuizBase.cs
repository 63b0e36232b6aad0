/*
 * Base class for treasure quiz screens that handles the in-quiz menu and quitting the quest.
 * OnMenuPressed only acts in STATE_QUIZ: it switches to STATE_MENU and spawns a menu prefab as a
 * child. RetireQuest chooses a result-sending request by quest mode, passing false and the
 * player's quiz log. The reply comes back to DelegateRetire or DelegatePvnRetire, which change
 * scene on success. On a negative result an error dialog opens; Yes resends the request chosen
 * again from the current quest mode, and No goes to the fatal scene.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 宝箱クイズの基底クラス
/// </summary>
public abstract class TresureQuizBase : MonoBehaviour
{
		/// <summary>
		/// In the code here, only STATE_QUIZ is read and only STATE_MENU is written.
		/// </summary>
		public const int STATE_INIT		= 0;
		public const int STATE_INVOKE	= 1;
		public const int STATE_QUIZ		= 2;
		public const int STATE_PRE		= 3;
		public const int STATE_COLLECT	= 4;
		public const int STATE_INCOLLECT	= 5;
		public const int STATE_OUT		= 6;
		public const int STATE_FINISH	= 7;
		public const int STATE_MENU		= 8;   // メニュー
		public const int STATE_RETIRE	= 9;   // リタイア
		public const int STATE_MOVING	= 10;

		public bool isCollect;
		public int state			= STATE_INIT;
		/// <summary>
		/// Holds the state that STATE_MENU replaced; since the menu opens only from STATE_QUIZ,
		/// that is its value whenever it is set here.
		/// </summary>
		internal int state_bk		= 0;
		internal GameObject m_QuestMenu;

		enum CONNECT_MODE{
			NONE = -1,
			QUIZ = 0,
			RETIRE = 1,
		}

		/// <summary>
		/// Read by the error dialog's close handler to decide what to resend; RetireQuest is the
		/// only place here that sets it.
		/// </summary>
		private CONNECT_MODE connectMode;

		public abstract void Init();
		public abstract void SetQuizData(List<QuizData> quizDataList);

		public void OnMenuPressed() {
				// Because the state becomes STATE_MENU, a second press cannot open another menu on
				// top.
				if (state != STATE_QUIZ) return; // 戦闘クイズ中のみ有効

				state_bk = state;
				state = STATE_MENU;

				QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
				// The full quest menu needs the menu-plus flag, existing quest data and a non-PvN
				// quest; otherwise, including when there is no quest data, the retire menu is
				// used.
				if ((EL_Singleton<PlayersStatus>.GetInstance().IsQuestMenuPlusEnabled()) && (questData != null) && !questData.isPvnMode)
					m_QuestMenu = Instantiate(Resources.Load("Prefabs/System/QuestMenu")) as GameObject;
		else
					m_QuestMenu = Instantiate(Resources.Load("Prefabs/System/RetireMenu")) as GameObject;

				m_QuestMenu.transform.parent = this.transform;
				// Parented to the quiz and set at z -200 relative to it.
				m_QuestMenu.transform.localPosition = new Vector3(0, 0, -200);
				(m_QuestMenu.GetComponent(typeof(IQuestMenu)) as IQuestMenu).Init();
		}



		// クエスト放棄
		public void RetireQuest() {
				// Set before sending so that a retry from the error dialog knows to repeat the
				// retire request.
				connectMode = CONNECT_MODE.RETIRE;

				// Both PvN modes use the PvN endpoint with its own callback; event and single-raid
				// quests send a battle log for defense-line events and an event dungeon log
				// otherwise; co-op sends an event dungeon log with a final argument of 1; every
				// other mode sends a battle log.
				switch (EL_Singleton<GameManager>.GetInstance().GetQuestMode()) {
		case GameManager.QUEST_MODE.PVN:
		case GameManager.QUEST_MODE.DISTINGUISHED_PVN:
			NetworkRequestManager.GetInstance().requestPvnLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, new System.Collections.ArrayList(0), DelegatePvnRetire, null);
						break;
		case GameManager.QUEST_MODE.EVENT:
		case GameManager.QUEST_MODE.SINGLE_RAID:
			{
				QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
				//ディフェンスライン
				if ( questManager != null && questManager.IsEventType(QuestData.AdditionalEventType.DefenseLineBattle)){
					NetworkRequestManager.GetInstance().requestBattleLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new System.Collections.ArrayList(), DelegateRetire);
				}else{
					NetworkRequestManager.GetInstance().requestEventDungeonLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new System.Collections.ArrayList(), DelegateRetire, null, null, 0 );
				}
			}
						break;
		case GameManager.QUEST_MODE.COOP_2P:
			{
				NetworkRequestManager.GetInstance().requestEventDungeonLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new System.Collections.ArrayList(), DelegateRetire, null, null, 1);
			}
						break;
		default:
			NetworkRequestManager.GetInstance().requestBattleLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new System.Collections.ArrayList(), DelegateRetire);
						break;
				}
		}

		/// <summary>
		/// Any negative result is treated as a network error and leaves the scene unchanged.
		/// </summary>
		private void DelegateRetire(int result, RewardData _qReward, RewardData _sReward, RewardData _aReward, RewardData _tReward, RewardAdData adData, UserStatusData _user, System.Collections.ArrayList levelDataList, SubmissionReceiveData smRecvData = null, EvDungeonPointData evDungeonPointData = null, ActScoreQuestData actScroreQuestData = null, EventResultData evaEventResultData = null,EventPictBookResultData eventPictBookResultData = null,AdditionalResultUesrStatusData addResultUserStatusData = null, int overwriteLimitType = -1)
		{
				if(result < 0){
						OpenNetworkErrorDialog(result);
						return;
				}

				// 終了フラグを立てる
				EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);
				// Tournament quests return to the tower screen and all others to the guild screen.
				EL_Singleton<GameManager>.GetInstance().ChangeScene( EL_Singleton<GameManager>.GetInstance().IsTournament() ? GameManager.SceneState.TOWER_MAIN : GameManager.SceneState.GUILD_MAIN );
		}

		/// <summary>
		/// Unlike DelegateRetire, PvN retire does not set the out-game flag and always returns to
		/// the guild screen.
		/// </summary>
		private void DelegatePvnRetire(int result, RewardData _data, UserStatusData _usd, PvnUserResultData _purd, System.Collections.ArrayList _list, System.Collections.ArrayList levelDataList, PvnEvResultData evResultData)
		{
				if(result < 0){
						OpenNetworkErrorDialog(result);
						return;
				}

				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
		}
		private void OpenNetworkErrorDialog( int result ){
				DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();
				// Closing the dialog reports the pressed button to
				// DelegateCloseNetworkErrorDialog.
				dialogManager.InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, DelegateCloseNetworkErrorDialog);
		}
		private void DelegateCloseNetworkErrorDialog(int _result){
				// Yes repeats the same mode switch as RetireQuest, so the two must be kept in step
				// when a mode is added.
				if(_result == DialogManager.RESULT_YES){
						switch(connectMode){
						// In QUIZ mode nothing is resent, and the dialog simply closes.
						case CONNECT_MODE.QUIZ:
								break;
						case CONNECT_MODE.RETIRE:
								switch (EL_Singleton<GameManager>.GetInstance().GetQuestMode()) {
						case GameManager.QUEST_MODE.PVN:
						case GameManager.QUEST_MODE.DISTINGUISHED_PVN:
							NetworkRequestManager.GetInstance().requestPvnLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, new System.Collections.ArrayList(0), DelegatePvnRetire, null);
												break;
						case GameManager.QUEST_MODE.EVENT:
						case GameManager.QUEST_MODE.SINGLE_RAID:
							{
								QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
								//ディフェンスライン
								if ( questManager != null && questManager.IsEventType(QuestData.AdditionalEventType.DefenseLineBattle)){
									NetworkRequestManager.GetInstance().requestBattleLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new System.Collections.ArrayList(), DelegateRetire);
								}else{
									NetworkRequestManager.GetInstance().requestEventDungeonLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new System.Collections.ArrayList(), DelegateRetire, null, null, 0 );
								}
							}
							break;
						case GameManager.QUEST_MODE.COOP_2P:
							{
								NetworkRequestManager.GetInstance().requestEventDungeonLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new System.Collections.ArrayList(), DelegateRetire, null, null, 1);
							}
							break;
						default:
								NetworkRequestManager.GetInstance().requestBattleLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new System.Collections.ArrayList(), DelegateRetire);
												break;
								}
								break;
						}
				}else if(_result == DialogManager.RESULT_NO){
						// No abandons the quest to the fatal scene; any other result does nothing.
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
		}
}
