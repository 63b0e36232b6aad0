/*
 * Handles the end of a quiz quest and the input and queues around it. Retiring clears every buff,
 * records RETIRE in connectMode and sends a result request chosen by quest mode. DelegateRetire
 * then leaves the battle, or opens an error dialog. That dialog's close handler reads connectMode
 * again to resend the matching request, so connectMode must be set before any request that can
 * fail. EnemyTapCheck keeps its tap fields from one frame to the next. It tells single taps from
 * double taps and opens an enemy info dialog; that dialog saves the current state in state_backup
 * and its close handler restores it. The raid helpers drain command queues and put back the
 * entries that are not ready yet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class QuizManager : EL_Singleton<QuizManager>
{
	/// <summary>
	/// Switches to the Resurrection state, revives the deck, resets skill use counts, sets a
	/// one-second effectTime and saves player status. Provocation target lines are rebuilt only
	/// when a provocation enemy is present. The awake-skill count for id 82 is reset to 0 only when
	/// current quest data exists.
	/// </summary>
	public void SetResurrectionAll()
	{
		SetState(State.Resurrection);
		EL_Singleton<DeckManager>.GetInstance().SetResurrectionAll();
		EL_Singleton<DeckManager>.GetInstance().ResetSkillUsageCountAll();
		effectTime = 1f;
		EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
		EnemyManager instance = EL_Singleton<EnemyManager>.GetInstance();
		if (instance.IsExistProvocationEnemy())
		{
			EL_Singleton<DeckManager>.GetInstance().CreateProvocationTargetLines();
		}
		QuestData currentQuestData = EL_Singleton<GameManager>.I.GetCurrentQuestData();
		if (currentQuestData != null)
		{
			currentQuestData.SetCountUseAwakeSkill(82, 0);
		}
	}

	/// <summary>
	/// Buffs on the deck, the enemies and the field, along with the stored enemy buff data, are
	/// cleared before the request is sent. connectMode is set to RETIRE first so that a failed
	/// request, once retried from the error dialog, resends a retire result and not a quiz request.
	/// </summary>
	public void RetireQuest()
	{
		NetworkRequestManager instance = NetworkRequestManager.GetInstance();
		PlayersStatus instance2 = EL_Singleton<PlayersStatus>.GetInstance();
		EL_Singleton<DeckManager>.GetInstance().DestroyBuffAll();
		EL_Singleton<EnemyManager>.GetInstance().DestroyBuffAll();
		if (m_fieldBuffMgr != null)
		{
			m_fieldBuffMgr.DestroyBuffAll(false, false);
		}
		instance2.ClearEnemyBuffData();
		connectMode = CONNECT_MODE.RETIRE;
		// PVN modes send the event-dungeon log only in HIGH_QUIZ. Other PVN modes go through
		// QuestManager.RequestLoseResult, which does not set isLastQuestRetired here. EVENT and
		// SINGLE_RAID pick the battle log only for DefenseLineBattle. Every remaining mode sends
		// the battle log.
		switch (EL_Singleton<GameManager>.GetInstance().GetQuestMode())
		{
		case GameManager.QUEST_MODE.PVN:
		case GameManager.QUEST_MODE.DISTINGUISHED_PVN:
		{
			switch (EL_Singleton<GameManager>.GetInstance().GetPvnExMode())
			{
			case GameManager.PVN_EX_MODE.HIGH_QUIZ:
				instance.requestEventDungeonLogSendResult(false, instance2.quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
				instance2.isLastQuestRetired = true;
				break;
			default:
				EL_Singleton<QuestManager>.GetInstance().RequestLoseResult(QuestManager.LoseType.Retire);
				break;
			}
			break;
		}
		case GameManager.QUEST_MODE.EVENT:
		case GameManager.QUEST_MODE.SINGLE_RAID:
			if (IsEventType(QuestData.AdditionalEventType.DefenseLineBattle))
			{
				instance.requestBattleLogSendResult(false, instance2.quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
				instance2.isLastQuestRetired = true;
			}
			else
			{
				instance.requestEventDungeonLogSendResult(false, instance2.quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
				instance2.isLastQuestRetired = true;
			}
			break;
		case GameManager.QUEST_MODE.COOP_2P:
			// COOP_2P uses the same event-dungeon request as the other branches but passes a
			// trailing 1 after the two null arguments.
			instance.requestEventDungeonLogSendResult(false, instance2.quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire, null, null, 1);
			instance2.isLastQuestRetired = true;
			break;
		default:
			instance.requestBattleLogSendResult(false, instance2.quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
			instance2.isLastQuestRetired = true;
			break;
		}
	}

	/// <summary>
	/// Only result is read; the reward and status arguments are ignored. A negative result opens
	/// the OK error dialog. Otherwise the game is flagged to go out-game and the destination is
	/// chosen: defender battles finalize the raid, load RAID_BATTLE and release all works;
	/// tournaments load EVENT_PORTAL for HIGH_QUIZ and GUILD_MAIN otherwise; all other cases return
	/// to the area scene.
	/// </summary>
	private void DelegateRetire(int result, RewardData _qReward, RewardData _sReward, RewardData _aReward, RewardData _tReward, RewardAdData _adData, UserStatusData _user, ArrayList levelDataList, SubmissionReceiveData smRecvData = null, EvDungeonPointData evDungeonPointData = null, ActScoreQuestData actScoreQuestData = null, EventResultData eveEventResultData = null, EventPictBookResultData eventPictBookResultData = null, AdditionalResultUesrStatusData addResultUserStatusData = null, int overwriteLimitType = -1)
	{
		if (result < 0)
		{
			OpenNetworkErrorDialog(result);
		}
		else
		{
			EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);
			if (EL_Singleton<GameManager>.GetInstance().IsDefender())
			{
				FinalizeRaidBattle();
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.RAID_BATTLE);
				EL_Singleton<WorkManager>.GetInstance().ReleaseAllWorks();
			}
			else if (EL_Singleton<GameManager>.GetInstance().IsTournament())
			{
				switch (EL_Singleton<GameManager>.GetInstance().GetPvnExMode())
				{
				case GameManager.PVN_EX_MODE.HIGH_QUIZ:
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.EVENT_PORTAL);
					break;
				default:
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
					break;
				}
			}
			else
			{
				EL_Singleton<GameManager>.GetInstance().ChangeAreaScene(true);
			}
		}
	}

	/// <summary>
	/// In defender and single 3D battles the dialog just created is moved to DialogPosition. It is
	/// read back through GetDialog, so this must run after InvokeNetworkErrorDialog.
	/// </summary>
	private void OpenNetworkErrorDialog(int result)
	{
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, DelegateCloseNetworkErrorDialog);
		if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
		{
			EL_Singleton<DialogManager>.GetInstance().GetDialog().gameObject.transform.localPosition = DialogPosition;
		}
	}

	/// <summary>
	/// Same as OpenNetworkErrorDialog but with a YES/NO dialog, so the close handler can receive
	/// either the retry value 1 or the give-up value 0.
	/// </summary>
	private void OpenNetworkErrorDialogYesNo(int result)
	{
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, DelegateCloseNetworkErrorDialog);
		if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
		{
			EL_Singleton<DialogManager>.GetInstance().GetDialog().gameObject.transform.localPosition = DialogPosition;
		}
	}

	/// <summary>
	/// A result of 1 resends the request recorded in connectMode, and its reply returns to the same
	/// delegate, so failures can loop through the dialog. A result of 0 goes to the FATAL scene.
	/// Other values do nothing. The retire branch repeats the request choice made in RetireQuest
	/// but does not set isLastQuestRetired again.
	/// </summary>
	private void DelegateCloseNetworkErrorDialog(int _result)
	{
		if (_result == 1)
		{
			NetworkRequestManager instance = NetworkRequestManager.GetInstance();
			PlayersStatus instance2 = EL_Singleton<PlayersStatus>.GetInstance();
			// gameMan is refreshed here before the current quest id is read for the resend.
			gameMan = EL_Singleton<GameManager>.GetInstance();
			int id = gameMan.GetCurrentQuestData().id;
			ArrayList quizLog = instance2.quizLog;
			switch (connectMode)
			{
			case CONNECT_MODE.QUIZ:
				instance.requestAdditionalQuiz(id, quizLog, DelegateAdditionalQuiz);
				break;
			case CONNECT_MODE.MULTIANSWERQUIZ:
				instance.requestAdditionalMultiAnswerQuiz(id, quizLog, DelegateAdditionalMultiAnswerQuiz);
				break;
			case CONNECT_MODE.RETIRE:
				switch (EL_Singleton<GameManager>.GetInstance().GetQuestMode())
				{
				case GameManager.QUEST_MODE.PVN:
				case GameManager.QUEST_MODE.DISTINGUISHED_PVN:
				{
					switch (EL_Singleton<GameManager>.GetInstance().GetPvnExMode())
					{
					case GameManager.PVN_EX_MODE.HIGH_QUIZ:
						instance.requestEventDungeonLogSendResult(false, instance2.quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
						break;
					default:
						EL_Singleton<QuestManager>.GetInstance().RequestLoseResult(QuestManager.LoseType.Retire);
						break;
					}
					break;
				}
				case GameManager.QUEST_MODE.EVENT:
				case GameManager.QUEST_MODE.SINGLE_RAID:
					if (IsEventType(QuestData.AdditionalEventType.DefenseLineBattle))
					{
						instance.requestBattleLogSendResult(false, instance2.quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
					}
					else
					{
						instance.requestEventDungeonLogSendResult(false, instance2.quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
					}
					break;
				case GameManager.QUEST_MODE.COOP_2P:
					instance.requestEventDungeonLogSendResult(false, instance2.quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire, null, null, 1);
					break;
				default:
					instance.requestBattleLogSendResult(false, instance2.quizLog, string.Empty, string.Empty, 0, new ArrayList(0), DelegateRetire);
					break;
				}
				break;
			}
		}
		else if (_result == 0)
		{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
		}
	}

	/// <summary>
	/// Returns 0 when no question is loaded.
	/// </summary>
	public int GetActiveAnswersNum()
	{
		if (m_question != null)
		{
			return m_question.GetActiveAnswersNum();
		}
		return 0;
	}

	/// <summary>
	/// Spot-picture questions never allow a special-skill answer. Other questions allow it only
	/// while more answers are active than are correct: 4 active and 1 correct gives true, while 1
	/// active and 1 correct gives false.
	/// </summary>
	public bool IsValidSpecialSkillAnswer()
	{
		if (m_question != null)
		{
			bool num = m_question.GetType() == typeof(Quiz.SpotPicture);
			if (num)
			{
				return false;
			}
			return m_question.GetActiveAnswersNum() > m_question.GetCorrectAnswersNum();
		}
		return false;
	}

	/// <summary>
	/// The reply closure captures callback. On an error a YES/NO dialog either goes to FATAL (0) or
	/// calls this method again with the same callback, so callback runs only once a request
	/// succeeds.
	/// </summary>
	public void RequestGoodGenreQuizData(Action callback)
	{
		NetworkRequestManager.GoodGenreQuizDelegate cb = delegate(int _result, ArrayList _list)
		{
			GameManager gameMan = EL_Singleton<GameManager>.I;
			if (_result < 0)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, _result, delegate(int __result)
				{
					if (__result == 0)
					{
						gameMan.ChangeScene(GameManager.SceneState.FATAL);
					}
					else
					{
						RequestGoodGenreQuizData(callback);
					}
				});
				if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
				{
					EL_Singleton<DialogManager>.GetInstance().GetDialog().gameObject.transform.localPosition = DialogPosition;
				}
			}
			else
			{
				// Each quiz has "@@" replaced by a line break and is marked NotAppear. Outside
				// defender and single 3D battles its attr is set to -1.
				foreach (QuizData item in _list)
				{
					item.text = item.text.Replace("@@", "\n");
					item.state = QuizData.State.NotAppear;
					if (!gameMan.IsDefender() && !gameMan.IsSingle3dBattle())
					{
						item.attr = -1;
					}
				}
				// The stack is replaced, not merged. The quiz log is cleared only after a success,
				// because it was sent with the request and a retry must send it again.
				goodGenreQuizStack = _list;
				EL_Singleton<PlayersStatus>.GetInstance().quizLog.Clear();
				callback();
			}
		};
		// Sends the current quest id and the current quiz log. The reply is handled by cb above.
		NetworkRequestManager.GetInstance().requestGoodGenreQuiz(EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().id, EL_Singleton<PlayersStatus>.GetInstance().quizLog, cb);
	}

	/// <summary>
	/// Instantiates the flash prefab under AnswerWindow at z -100 with unit scale. After 0.6667
	/// seconds OnGoodGenreFlashed resets the quiz slots and removes the flash.
	/// </summary>
	public void ApplyGoodGenreQuiz()
	{
		goodGenreFlashObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/SS_GoodGenreFlash"));
		goodGenreFlashObject.transform.parent = AnswerWindow.transform;
		goodGenreFlashObject.transform.localPosition = new Vector3(0f, 0f, -100f);
		goodGenreFlashObject.transform.localScale = Vector3.one;
		StartCoroutine(Utils.WaitForSecondsCallback(0.6667f, OnGoodGenreFlashed));
	}

	/// <summary>
	/// Every quiz slot is emptied (data null, stackId -1). Every quiz in both stacks is then marked
	/// NotAppear before SetupPreGenreEntry(false) runs again, so the reset is complete before the
	/// next genre selection.
	/// </summary>
	private void OnGoodGenreFlashed()
	{
		int i;
		for (i = 0; i < quizInfoList.Length; i++)
		{
			quizInfoList[i].data = null;
			quizInfoList[i].stackId = -1;
		}
		ArrayList quizData = GetQuizData();
		foreach (QuizData item in quizData)
		{
			item.state = QuizData.State.NotAppear;
		}
		SetupPreGenreEntry(false);
		UnityEngine.Object.Destroy(goodGenreFlashObject);
	}

	/// <summary>
	/// Builds a new list with the good-genre quizzes first, then quizStack. Only the list is new;
	/// the QuizData items are the same objects, so changing their state changes both stacks.
	/// </summary>
	private ArrayList GetQuizData()
	{
		ArrayList arrayList = new ArrayList();
		if (goodGenreQuizStack != null)
		{
			arrayList.AddRange(goodGenreQuizStack);
		}
		arrayList.AddRange(quizStack);
		return arrayList;
	}

	/// <summary>
	/// Reads the saved JSON array. A missing or empty value leaves goodGenreQuizStack unchanged.
	/// Otherwise each element is turned into a QuizData through JsonToQuizData.
	/// </summary>
	public void LoadGoodGenreQuizData()
	{
		string @string = Game.SaveData.GetString("GOOD_GENRE_QUIZ_DATA", string.Empty);
		if (!string.IsNullOrEmpty(@string))
		{
			JSONObject jSONObject = new JSONObject(@string);
			if (jSONObject != null)
			{
				ArrayList arrayList = new ArrayList();
				foreach (JSONObject item in jSONObject.list)
				{
					QuizData quizData = new QuizData();
					quizData.JsonToQuizData(item);
					arrayList.Add(quizData);
				}
				goodGenreQuizStack = arrayList;
			}
		}
	}

	/// <summary>
	/// Writes index plus two parallel arrays, stack for attr and boostStack for isBoost. Null slots
	/// are skipped in both arrays together, so their positions stay aligned.
	/// </summary>
	public JSONObject SingleColorStackToJson()
	{
		JSONObject jSONObject = new JSONObject(JSONObject.Type.OBJECT);
		jSONObject.AddField("index", singleColorStackIndex);
		JSONObject jSONObject2 = new JSONObject(JSONObject.Type.ARRAY);
		JSONObject jSONObject3 = new JSONObject(JSONObject.Type.ARRAY);
		SingleColor[] array = singleColorStack;
		foreach (SingleColor singleColor in array)
		{
			if (singleColor != null)
			{
				jSONObject2.AddField(singleColor.attr);
				jSONObject3.AddField(singleColor.isBoost);
			}
		}
		jSONObject.AddField("stack", jSONObject2);
		jSONObject.AddField("boostStack", jSONObject3);
		return jSONObject;
	}

	/// <summary>
	/// Defender battles return without touching the stack. Null or JSON-null input falls back to
	/// InitSingleColorStack, and so does an index that does not point inside stack. For example,
	/// index 2 with two entries resets.
	/// </summary>
	public void LoadSingleColorStackFromJson(JSONObject json)
	{
		if (EL_Singleton<GameManager>.GetInstance().IsDefender())
		{
			return;
		}
		if (json == null || json.type == JSONObject.Type.NULL)
		{
			InitSingleColorStack();
			return;
		}
		JSONObject field = json.GetField("stack");
		singleColorStackIndex = json.GetInt("index", 0);
		if (field.list.Count <= singleColorStackIndex)
		{
			InitSingleColorStack();
			return;
		}
		JSONObject field2 = json.GetField("boostStack");
		singleColorStack = new SingleColor[field.list.Count];
		int i;
		// Each attr must be 1, 2 or 4. boostStack is optional, so a missing or shorter array
		// leaves isBoost false. For example, stack [1,4] with boostStack [true] gives the second
		// entry isBoost false.
		for (i = 0; i < singleColorStack.Length; i++)
		{
			JSONObject jSONObject = (JSONObject)field.list[i];
			SingleColor singleColor = new SingleColor();
			singleColor.attr = (int)jSONObject.n;
			singleColor.isBoost = false;
			if (singleColor.attr != 1 && singleColor.attr != 2 && singleColor.attr != 4)
			{
				// On an invalid attr the stack is handed over to InitSingleColorStack and the loop
				// stops filling.
				InitSingleColorStack();
				break;
			}
			if (field2 != null && field2.list != null && i < field2.list.Count)
			{
				JSONObject jSONObject2 = (JSONObject)field2.list[i];
				singleColor.isBoost = jSONObject2.b;
			}
			singleColorStack[i] = singleColor;
		}
	}

	/// <summary>
	/// Must run every frame, since the press, the release and the delayed decision arrive on
	/// different frames. Without a main camera nothing happens, including a pending decision.
	/// </summary>
	private void EnemyTapCheck(bool allowEnemyInfo = true)
	{
		if (Camera.main == null)
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			// A release counts only if the matching press also hit an enemy, so a drag that starts
			// off an enemy is ignored.
			enemyPushed = false;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			Enemy rayCastHitEnemy = GetRayCastHitEnemy(ray, out hit);
			if (rayCastHitEnemy != null)
			{
				enemyPushed = true;
			}
		}
		if (Input.GetMouseButtonUp(0) && enemyPushed)
		{
			Ray ray2 = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			Enemy rayCastHitEnemy2 = GetRayCastHitEnemy(ray2, out hit);
			if (rayCastHitEnemy2 != null)
			{
				enemyTapped = true;
				// A release on a different enemy restarts the count. A later tap 4 seconds or more
				// after the first also restarts it at 1.
				if (tappedEnemy == null || tappedEnemy != rayCastHitEnemy2)
				{
					enemyTapCount = 0;
				}
				tappedEnemy = rayCastHitEnemy2;
				enemyTapCount++;
				if (enemyTapCount == 1)
				{
					firstEnemyTapTime = Time.unscaledTime;
				}
				else if (Time.unscaledTime - firstEnemyTapTime >= 4f)
				{
					enemyTapCount = 1;
					firstEnemyTapTime = Time.unscaledTime;
				}
			}
		}
		// The decision waits 0.4 unscaled seconds after the first tap, so the time scale has no
		// effect. Taps at 10.0 and 10.2 give a count of 2 when checked at 10.4, which retargets. A
		// single tap at 10.0 opens the info dialog at 10.4.
		if (enemyTapped && Time.unscaledTime - firstEnemyTapTime >= 0.4f)
		{
			if (tappedEnemy != null)
			{
				if (state == State.SelectEnemiesView)
				{
					OnEnemyTappedInSelectEnemiesView(tappedEnemy);
				}
				else if (enemyTapCount >= 2)
				{
					// Every card's main and sub target is set to the tapped enemy. The target
					// lines are rebuilt to show this and removed again after 0.5 seconds. If the
					// enemy's state does not allow a target change, the info dialog is shown
					// instead when allowed.
					if (Enemy.CanChangeTargetState(tappedEnemy.GetState()))
					{
						List<Card> cardList = EL_Singleton<DeckManager>.GetInstance().GetCardList();
						foreach (Card item in cardList)
						{
							item.SetManualTarget(tappedEnemy, true);
							item.SetManualSubTarget(tappedEnemy, true);
						}
						EL_Singleton<DeckManager>.GetInstance().DestroyTargetLines();
						EL_Singleton<DeckManager>.GetInstance().CreateTargetLines(null);
						float time = 0.5f;
						StartCoroutine(Utils.WaitForSecondsCallback(time, delegate
						{
							EL_Singleton<DeckManager>.GetInstance().DestroyTargetLines();
						}));
					}
					else if (allowEnemyInfo)
					{
						OpenEnemyInfoDialog(tappedEnemy);
					}
				}
				else if (allowEnemyInfo)
				{
					OpenEnemyInfoDialog(tappedEnemy);
				}
			}
			// All tap fields are reset once a decision has been made, whatever branch ran.
			tappedEnemy = null;
			enemyTapped = false;
			enemyTapCount = 0;
			firstEnemyTapTime = 0f;
		}
	}

	/// <summary>
	/// Only the first collider on the ray is checked. In defender and single 3D battles a
	/// RaidEnemyCollider on that object maps to its Enemy. Returns null when nothing is hit or the
	/// hit object is not an enemy.
	/// </summary>
	private Enemy GetRayCastHitEnemy(Ray ray, out RaycastHit hit)
	{
		if (Physics.Raycast(ray, out hit))
		{
			Enemy enemy = hit.transform.GetComponent<Enemy>();
			if (enemy == null && (gameMan.IsDefender() || gameMan.IsSingle3dBattle()))
			{
				RaidEnemyCollider raidEnemyCollider = hit.transform.GetComponent<RaidEnemyCollider>();
				if (raidEnemyCollider != null)
				{
					enemy = raidEnemyCollider.Enemy;
				}
			}
			return enemy;
		}
		return null;
	}

	private void PartyMemberTapCheck()
	{
		if (!EL_Singleton<GameManager>.GetInstance().IsDefender())
		{
		}
	}

	public void OpenEnemyInfoDialog(Enemy enemy)
	{
		CreateEnemyInfoDialog(enemy);
	}

	/// <summary>
	/// Returns with nothing opened when enemy or its param is null. The current state is saved in
	/// state_backup before the switch, so DelegateClosedEnemyInfoDialog can restore it through
	/// RecoverBackupState.
	/// </summary>
	private void CreateEnemyInfoDialog(Enemy enemy)
	{
		if (enemy == null || enemy.param == null)
		{
			return;
		}
		state_backup = state;
		SetState(State.EnemyInfoDialog);
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog/EnemyDialog"));
		gameObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		gameObject.transform.localPosition = DialogPosition;
		// The close delegate and auto-destroy are registered on DialogManager before SetDialogInfo
		// fills in the text from the breed name and the attribute text.
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(DelegateClosedEnemyInfoDialog);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		string text = Utils.AttributeToText(enemy.param.attr);
		string text2 = string.Format(GameString.GetString("ENEMY_INFO_FORMAT"), enemy.param.breedName, text);
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, text2, enemy, m_deckAnalyzeState);
		// In 2P co-op the emote window is closed and disabled while the dialog is open; the close
		// handler enables it again.
		if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
		{
			Coop2PUI coop2PUI = EL_Singleton<Coop2PManager>.GetInstance().GetCoop2PUI();
			coop2PUI.ForceCloseEmo();
			coop2PUI.EnableEmoWindow(false);
		}
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
	}

	/// <summary>
	/// Same null checks and state backup as CreateEnemyInfoDialog. The close delegate wraps the
	/// caller's delegate so the backed-up state is restored before the caller sees the result.
	/// </summary>
	private void CreateEnemyInfoDialogForSelectedEnemy(Enemy enemy, Action<int> onCloseDialogDelegate)
	{
		if (enemy == null || enemy.param == null)
		{
			return;
		}
		DialogInfo dialogInfo = new DialogInfo(2, "心眼・絶を持つ精霊がいると確認可能", enemy, m_deckAnalyzeState);
		dialogInfo.Pattern = DialogInfo.DialogPattern.SELECT_ENEMY_VIEW;
		dialogInfo.TextBottom = "この敵の覇眼を暴走させますか？";
		Action<int> onCloseDelegate = delegate(int _result)
		{
			RecoverBackupState();
			if (onCloseDialogDelegate != null)
			{
				onCloseDialogDelegate(_result);
			}
		};
		// The state is saved and switched before the dialog is instantiated. On a null dialog the
		// method returns without opening anything or playing the sound.
		state_backup = state;
		SetState(State.EnemyInfoDialog);
		ConfirmSelectEnemyDialog confirmSelectEnemyDialog = ConfirmSelectEnemyDialog.InstantiateAndInitialize(DialogPosition, onCloseDelegate, dialogInfo);
		if (confirmSelectEnemyDialog == null)
		{
			return;
		}
		confirmSelectEnemyDialog.Open();
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
	}

	private void DelegateClosedEnemyInfoDialog(int _result)
	{
		RecoverBackupState();
		if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
		{
			Coop2PUI coop2PUI = EL_Singleton<Coop2PManager>.GetInstance().GetCoop2PUI();
			coop2PUI.EnableEmoWindow(true);
		}
	}

	/// <summary>
	/// Only the SOCCER field model spawns a win effect: confetti under the battle camera at (0,
	/// 1.75, 2). Other models show nothing.
	/// </summary>
	private void ShowFieldWinEffect()
	{
		QuestData currentQuestData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
		switch ((QuestData.FIELD_MODEL)currentQuestData.b_modelType)
		{
		case QuestData.FIELD_MODEL.SOCCER:
			winEffect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Effect/eff_fld_confetti"));
			winEffect.transform.parent = EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.transform;
			Utils.InitTransform(winEffect.transform);
			winEffect.transform.localPosition = new Vector3(0f, 1.75f, 2f);
			break;
		}
	}

	/// <summary>
	/// Dequeues at most one party attack per call; an empty queue does nothing.
	/// </summary>
	private void RaidBattlePartyAttack()
	{
		RaidBattleQueue.CommandDataAttack commandDataAttack = (RaidBattleQueue.CommandDataAttack)m_raidQue.DequePartyAttackData();
		if (commandDataAttack != null)
		{
			RequestMemberAttack(commandDataAttack);
		}
	}

	/// <summary>
	/// The attack is dropped when no party manager exists.
	/// </summary>
	private void RequestMemberAttack(RaidBattleQueue.CommandDataAttack atkData)
	{
		if (m_partyManager != null)
		{
			m_partyManager.SetAttack(atkData.memberID, atkData);
		}
	}

	/// <summary>
	/// A die command is held back while its member still has an entry in the party attack list;
	/// other members are marked dead in both the party and the turn list. Held entries are put back
	/// only after the loop, because re-queuing inside it would make the dequeue loop return them
	/// forever.
	/// </summary>
	private void RaidBattlePartyDie()
	{
		Queue<RaidBattleQueue.CommandData> queue = new Queue<RaidBattleQueue.CommandData>();
		RaidBattleQueue.CommandData[] partyAttackList = m_raidQue.GetPartyAttackList();
		RaidBattleQueue.CommandData commandDataLogout = null;
		while ((commandDataLogout = m_raidQue.DequePartyDieData()) != null)
		{
			bool flag = false;
			for (int i = 0; i < partyAttackList.Length; i++)
			{
				if (commandDataLogout.memberID == partyAttackList[i].memberID)
				{
					flag = true;
					break;
				}
			}
			if (flag)
			{
				queue.Enqueue(commandDataLogout);
				continue;
			}
			m_partyManager.SetDie(commandDataLogout.memberID);
			m_raidBattleTurnList.SetDie(commandDataLogout.memberID);
		}
		foreach (RaidBattleQueue.CommandData item in queue)
		{
			m_raidQue.EnquePartyDie(item);
		}
	}

	/// <summary>
	/// Drains the async queue. Continue, Login and Reconnect commands are kept. A Logout is kept
	/// while CheckAttackLatency reports true for its member; otherwise the member is logged out.
	/// Any other command type is dropped. Kept commands are re-queued after the loop for the same
	/// reason as in RaidBattlePartyDie.
	/// </summary>
	public void CheckLogoutStatusForCoopQuiz()
	{
		Queue<RaidBattleQueue.CommandData> queue = new Queue<RaidBattleQueue.CommandData>();
		RaidBattleQueue.CommandData commandData = null;
		while ((commandData = m_raidQue.DequeAsyncData()) != null)
		{
			bool flag = true;
			switch ((RaidBattleQueue.CommandType)commandData.type)
			{
			case RaidBattleQueue.CommandType.Continue:
			case RaidBattleQueue.CommandType.Login:
			case RaidBattleQueue.CommandType.Reconnect:
				flag = false;
				break;
			case RaidBattleQueue.CommandType.Logout:
				if (CheckAttackLatency(commandData.memberID))
				{
					flag = false;
				}
				else
				{
					LogoutMember(commandData.memberID);
				}
				// For each Logout, the first reconnect entry for the member is removed whether or
				// not the logout ran now. Breaking right after Remove stops the enumeration before
				// the changed collection is enumerated again.
				foreach (RaidBattleQueue.CommandDataLogin reconnect in m_reconnectList)
				{
					if (reconnect.memberID == commandData.memberID)
					{
						m_reconnectList.Remove(reconnect);
						break;
					}
				}
				break;
			}
			if (!flag)
			{
				queue.Enqueue(commandData);
			}
		}
		foreach (RaidBattleQueue.CommandData item in queue)
		{
			m_raidQue.EnqueAsync(item);
		}
	}
}
