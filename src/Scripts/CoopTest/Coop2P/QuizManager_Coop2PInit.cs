/*
 * Sets up and synchronises the two-player co-op battle for QuizManager. Coop2PInitialize pulls the
 * socket, member list, turn list and UI from Coop2PManager, creates the battle queue, skill
 * manager and attack-effect controller, and resets the shared answer and attack state. On a new
 * game the host prepares the quizzes and sends battle sync data and every quiz to each member,
 * then enters Coop2PInitDataSync; on resume it finishes the data sync and waits for members to be
 * ready. Data that arrives is applied through SetupSyncQuizData and SetupSyncBattleData, or
 * SetReconnectSyncData_Coop2P after a reconnect, which map the current quiz slots onto quizStack
 * indices.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public partial class QuizManager : EL_Singleton<QuizManager>
{
	//2pcoop
	private int		m_raidAddQuizNum	= 0;
	/// <summary>
	/// Total quiz count taken from host sync data or reconnect data; it stays -1 until one of those
	/// has been applied.
	/// </summary>
	public int		QuizNum	= -1;

	public void SetCoop2PResumeState(State next)
	{
		m_coop2PResumeState = next;
	}

	/// <summary>
	/// Returns the list itself, not a copy, so changes a caller makes show up in this manager's
	/// list.
	/// </summary>
	public List<int> GetSkillAnswerEffectList()
	{
		return m_skillAnswerEffectedList;
	}

	/// <summary>
	/// Creates the co-op helpers first and resets the shared state after them, so both the new-game
	/// path and the resume path start from cleared answer data, attack data and genre selection.
	/// </summary>
	public void Coop2PInitialize()
	{
		EnemyManager enemyMng = EnemyManager.GetInstance();

		m_coop2PWebSocket   = Coop2PManager.GetInstance().GetWebSocket();
		m_memberDataList = Coop2PManager.GetInstance().MemberDataList;

		//バトルキュー
		m_coop2PQue		   = (Instantiate(Resources.Load<GameObject>("Prefabs/Coop2P/Battle/Coop2PBattleQue")) as GameObject).GetComponent<Coop2PBattleQueue>();
		// Parenting under QuizManager ties the queue's lifetime to this object, because Unity
		// destroys children along with their parent.
		m_coop2PQue.transform.parent = transform;
		m_coop2PQue.Initialize();

		//メンバースキルマネージャー
		GameObject memberSkillManagerObj = new GameObject("MemberSkillManager");
		memberSkillManagerObj.transform.parent = transform;
		m_coop2PSkillManager = memberSkillManagerObj.AddComponent<Coop2PSkillManager>();
		m_coop2PSkillManager.Initialize();

		//攻撃エフェクトコントロール
		GameObject atkCtrlObj = Instantiate(Resources.Load<GameObject>("Prefabs/Coop2P/Battle/Coop2PMemberAtkEffectCtrl")) as GameObject;
		// The effect controller goes under DeckManager with zero local offset and unit scale, so
		// it takes the deck's position and scale exactly.
		atkCtrlObj.transform.parent = DeckManager.GetInstance().transform;
		atkCtrlObj.transform.localPosition = Vector3.zero;
		atkCtrlObj.transform.localScale = Vector3.one;
		m_coop2PAtkEffectCtrl = atkCtrlObj.GetComponent<Coop2PMemberAtkEffectCtrl>();

		//リストビュー
		m_coop2PTurnList = Coop2PManager.GetInstance().GetCoop2PTurnList();
		m_coop2PTurnList.SetupMode(Coop2PTurnList.Mode.Battle);

		//UIビュー
		m_coop2PUI = Coop2PManager.GetInstance().GetCoop2PUI();
		m_coop2PUI.EnableEmoWindow(true);

		// Clears buffered answers so none left from an earlier battle are processed in this one.
		Coop2PManager.GetInstance().answerBufferList.Clear();

		// Makes one empty cursor list for each key from 0 to 7.
		for(int j = 0; j < 8; j++)
		{
			m_raidAnswerCursorList.Add(j,new List<RaidMemberCursor>());
		}
		for (int i = 0; i < singleColorStack.Length; i++)
		{
			singleColorStack[i] = new SingleColor();
		}

		SetupSpSkillDamageCallback_Coop2P();

		// Reflection damage that the enemy deals here is sent to the other players through the
		// socket and not handled only on this side.
		enemyMng.SetReflectionDamageAction_Coop2P((List<Coop2PAttackData> damages) =>
		{
			m_coop2PWebSocket.SendReflectionAttack(damages);
		});

		Coop2PManager.GetInstance().ResetAnswerData();
		Coop2PManager.GetInstance().ResetAttackData();
		Coop2PManager.GetInstance().SelectedGenreNo = -1;
		// Cleared so the waits for all attack and all buff results start over in this battle.
		Coop2PManager.I.IsRecvAllAttackFinished = false;
		Coop2PManager.I.IsRecvAllBuffsFinished = false;

		if (!Coop2PManager.GetInstance().IsResume)
		{
			if (Coop2PManager.GetInstance().IsHost())
			{
				//新規遊戯
				SetQuizDataList(GameManager.GetInstance().GetCurrentQuizDataList(), Coop2PManager.GetInstance().IsResume, true);

				// Passing false makes SendSyncBattleData rebuild the single-colour stack and
				// recompute each quiz's attributes before anything is sent.
				SendSyncBattleData(false);
				Coop2PManager.GetInstance().SetStateWithSendMember(Coop2PManager.State.SyncBattleData);	//クイズデータの連続切り替わり防止
			}

			foreach (Coop2PMemberData member in Coop2PManager.GetInstance().MemberDataList)
			{
				// Logged-out members are skipped, so they keep their previous turn-end flag and
				// answer data.
				if (member.syncData.isLogOut) continue;

				member.syncData.isTurnEnd = false;
				member.answerData = new Coop2PAnswerData();
			}

			SetState(State.Coop2PInitDataSync);
		}
		else
		{
			// In single play there is no partner to sync with, so a resume only moves to the
			// member-ready wait.
			if (!Coop2PManager.GetInstance().IsSinglePlay)
			{
				FinishDataSync_Coop2P();
			}

			SetState(State.Coop2PWaitMemberReady);
		}
	}

	/// <summary>
	/// Works in place on each QuizData: it sets the attribute and boost colour, then the
	/// special-panel lists and ratio maps, then the supporter id. The special-panel call takes no
	/// quiz argument, so its results are drawn again for each quiz.
	/// </summary>
	private void SetupQuizDataList(System.Collections.ArrayList quizList)
	{
		foreach (QuizData qData in quizList)
		{
			bool isBoost;
			int boostedColor;

			qData.attr		  = GetQuizAttribute(qData, out isBoost, out boostedColor);
			qData.isBoostAttr = isBoost;
			qData.boostedColor= boostedColor;

			List<int> spPanelTypes;
			Dictionary<int, int> spPanelRatioTypeDic, spPanelRatioValueDic;
			ApplySpecialPanelParameter(out spPanelTypes, out spPanelRatioTypeDic, out spPanelRatioValueDic);
			qData.spPanelTypes			= spPanelTypes;
			qData.spPanelRatioTypeDic	= spPanelRatioTypeDic;
			qData.spPanelRatioValueDic	= spPanelRatioValueDic;

			int supporterId;
			ApplySupporterPanelParameter(qData, out supporterId);
			qData.supporterId = supporterId;
		}
	}

	/// <summary>
	/// With isAdditional false the stack and quiz parameters are reset first. The same sync object
	/// is stored locally and sent to every member. The quiz coroutine's body has no yield before
	/// its end, so StartCoroutine runs it fully before this method returns.
	/// </summary>
	private void SendSyncBattleData(bool isAdditional)
	{
		if (!isAdditional)
		{
			InitSingleColorStack();
			SetupQuizDataList(quizStack);			
		}

		Coop2PBattleSyncData syncData = CreateCoop2PBattleSyncData();
		
		//自分のデータを更新（受け取り時プレイヤー情報秘匿の為）
		Coop2PManager.GetInstance().syncBattleData = syncData;

		foreach (Coop2PMemberData memberData in Coop2PManager.GetInstance().MemberDataList)
		{
			m_coop2PWebSocket.SendBattleSyncData(memberData.memberID, syncData);
		}

		StartCoroutine(SendSyncQuizDataRoutine(isAdditional));
	}

	private IEnumerator SendSyncQuizDataRoutine(bool isAdditional)
	{
		List<Coop2PSyncQuizData>	syncQuizList = Coop2PManager.GetInstance().syncQuizList;

		syncQuizList.Clear();

		System.Collections.ArrayList quizDatas = null;

		// quizStack is used when it exists; otherwise the current list from GameManager is used.
		if (quizStack != null)
		{
			quizDatas = quizStack;
		}
		else
		{
			quizDatas = GameManager.GetInstance().GetCurrentQuizDataList();
		}
        // Only a full sync adopts the list as quizStack and shuffles it. An additional sync sends
        // the existing data without reordering it.
        if (!isAdditional)
        {
            quizStack = quizDatas;
            ShuffleQuizStack();
        }

		foreach (QuizData qData in quizDatas)
		{
			Coop2PSyncQuizData syncQuizData = new Coop2PSyncQuizData();
			syncQuizData.Setup(qData);
			// Choice quizzes shuffle four slots. Other types shuffle across the quiz's whole
			// answer array.
			if (qData.type == (int)QuizData.Type.Choice)
			{
				syncQuizData.ShuffleData(4);
			}
			else
			{
				syncQuizData.ShuffleData(qData.answer.Length);
			}
			syncQuizList.Add(syncQuizData);

			m_coop2PWebSocket.SendQuizData(syncQuizData);
		}

		//問題データを更新
		GameManager.GetInstance().SetCurrentQuizDataList(ConvertCoop2PSyncQuizDataToQuizData(syncQuizList));
		//セーブ
		PlayersStatus.GetInstance().SaveAllPlayerStatus(false);

		// Ends the coroutine at once; every quiz has already been sent in the loop.
		yield break;
	}

	/// <summary>
	/// Receiving side of the quiz sync. syncQuizList is cleared after it is applied, so the same
	/// quizzes are not applied twice.
	/// </summary>
	private void SetupSyncQuizData(bool is_init_quizState)
	{
		System.Collections.ArrayList syncData = ConvertCoop2PSyncQuizDataToQuizData(Coop2PManager.GetInstance().syncQuizList);
		SetQuizDataList(syncData, Coop2PManager.GetInstance().IsResume, is_init_quizState);

		InitQuizDataList(syncData, false, false, is_init_quizState);

		Coop2PManager.GetInstance().syncQuizList.Clear();

		//問題データを更新
		GameManager.GetInstance().SetCurrentQuizDataList(syncData);
		//セーブ
		PlayersStatus.GetInstance().SaveAllPlayerStatus(false);
	}

	/// <summary>
	/// Copies field by field into new QuizData objects. The answer loop runs over qData.answer's
	/// length, so each incoming answer array must be at least that long.
	/// </summary>
	private System.Collections.ArrayList ConvertCoop2PSyncQuizDataToQuizData(List<Coop2PSyncQuizData> quizList)
	{
		System.Collections.ArrayList quizDatas = new System.Collections.ArrayList();
		foreach (Coop2PSyncQuizData incomeQuizdata in quizList)
		{
			QuizData qData = new QuizData();
			qData.id = incomeQuizdata.quizID;
			qData.text = incomeQuizdata.quizText;
			qData.SetGenre(incomeQuizdata.genre, incomeQuizdata.subGenre);
			qData.difficulty = incomeQuizdata.difficult;
			for (int i = 0; i < qData.answer.Length; ++i)
			{
				qData.answer[i] = incomeQuizdata.answer[i];
			}

			qData.type = incomeQuizdata.type;
			qData.answerRatio = incomeQuizdata.answerRatio;
			qData.attr = incomeQuizdata.attr;
			qData.isBoostAttr = incomeQuizdata.isBoost;
			qData.boostedColor = incomeQuizdata.boostedColor;
			qData.correctNo = incomeQuizdata.correctNo;
			qData.state = (QuizData.State)incomeQuizdata.state;
			qData.limitASTime = incomeQuizdata.limitASTime;

			qData.spPanelTypes			= incomeQuizdata.spPanelTypes;
			qData.spPanelRatioTypeDic	= incomeQuizdata.spRatioTypeDic;
			qData.spPanelRatioValueDic	= incomeQuizdata.spRatioValueDic;

			quizDatas.Add(qData);
		}
		return quizDatas;
	}

	/// <summary>
	/// Applies the host's battle sync data: the quiz counts, the turn number as genre selector, the
	/// current quiz slots, the enemy panels and the single-colour stack.
	/// </summary>
	private void SetupSyncBattleData()
	{
		Coop2PBattleSyncData syncData = Coop2PManager.GetInstance().syncBattleData;

		m_raidAddQuizNum = syncData.AddQuizNum;
		QuizNum = syncData.TotalQuizNum;


		Coop2PManager.GetInstance().GenreSelector = syncData.CurTurnNo;

		//問題と当人同期


		int curQuizCount = Math.Min(syncData.CurQuizID.Length, ((ICollection)quizInfoList).Count);
		// Only the shorter of the two lengths is mapped. For example, 3 ids and 4 slots update
		// slots 0 to 2 and leave slot 3 unchanged.
		for (int i = 0; i < curQuizCount; i++)
		{
			quizInfoList[i].stackId = syncData.CurQuizID[i];
			// An index outside quizStack clears the slot. For example, id 10 against an 8-quiz
			// stack, or id -1, gives stackId -1 and null data.
			if (quizInfoList[i].stackId >= 0 && quizStack != null && quizInfoList[i].stackId < quizStack.Count)
			{
				QuizData setDatum = (QuizData)quizStack[quizInfoList[i].stackId];
				quizInfoList[i].data = setDatum;
				SetupGenrePanel(i, quizInfoList[i].data);
			}
			else
			{
				quizInfoList[i].stackId = -1;
				quizInfoList[i].data = null;
			}
		}

		//エネミーパネルデータ同期(2Pはホストからの同期データ見る)
		if (syncData.EnemyPanelDataList != null && syncData.EnemyPanelDataList.Count > 0)
		{
			// Enemy panel data is replaced only when the host sent a non-empty list; otherwise the
			// current data is kept.
			GameManager.GetInstance().SetEnemySpPanelDataList(syncData.EnemyPanelDataList.ToArray());
		}

		//単色スタック同期
		LoadSingleColorStackFromJson(syncData.SingleColorStack);

		// Clears only the local reference; Coop2PManager still holds syncBattleData.
		syncData = null;
	}

	/// <summary>
	/// Rebuilds the quiz list from a reconnect snapshot with the same field mapping as
	/// ConvertCoop2PSyncQuizDataToQuizData. It calls SetQuizDataList with initialisation on, but
	/// not InitQuizDataList, and then remaps the current slots.
	/// </summary>
	public void SetReconnectSyncData_Coop2P(Coop2PReconnectSyncData synData)
	{
		m_raidAddQuizNum	= synData.m_addQuizNum;
		QuizNum		= synData.m_totalQuizNum;

		Coop2PManager.GetInstance().GenreSelector = synData.m_curTurnNo;

		//問題と当人同期
		System.Collections.ArrayList syncData = new System.Collections.ArrayList();

		foreach (Coop2PSyncQuizData incomeQuizdata in synData.m_quizList)
		{
			QuizData qData = new QuizData();
			qData.id = incomeQuizdata.quizID;
			qData.text = incomeQuizdata.quizText;
			qData.SetGenre(incomeQuizdata.genre, incomeQuizdata.subGenre);
			qData.difficulty = incomeQuizdata.difficult;
			for (int i = 0; i < qData.answer.Length; ++i)
			{
				qData.answer[i] = incomeQuizdata.answer[i];
			}

			qData.type = incomeQuizdata.type;
			qData.answerRatio = incomeQuizdata.answerRatio;
			qData.attr = incomeQuizdata.attr;
			qData.isBoostAttr = incomeQuizdata.isBoost;
			qData.boostedColor = incomeQuizdata.boostedColor;
			qData.correctNo = incomeQuizdata.correctNo;
			qData.state = (QuizData.State)incomeQuizdata.state;
			qData.limitASTime = incomeQuizdata.limitASTime;

			qData.spPanelTypes			= incomeQuizdata.spPanelTypes;
			qData.spPanelRatioTypeDic	= incomeQuizdata.spRatioTypeDic;
			qData.spPanelRatioValueDic	= incomeQuizdata.spRatioValueDic;

			syncData.Add(qData);
		}
		SetQuizDataList(syncData, Coop2PManager.GetInstance().IsResume, true);

		int curQuizCount = Math.Min(synData.m_curQuizID.Length, ((ICollection)quizInfoList).Count);
		// Same clamping and out-of-range handling as in SetupSyncBattleData.
		for (int i = 0; i < curQuizCount; i++)
		{
			quizInfoList[i].stackId = synData.m_curQuizID[i];
			if (quizInfoList[i].stackId >= 0 && quizStack != null && quizInfoList[i].stackId < quizStack.Count)
			{
				QuizData setDatum = (QuizData)quizStack[quizInfoList[i].stackId];
				quizInfoList[i].data = setDatum;
				SetupGenrePanel(i, quizInfoList[i].data);
			}
			else
			{
				quizInfoList[i].stackId = -1;
				quizInfoList[i].data = null;
			}
		}
	}

	/// <summary>
	/// If the current genre selector has no data, moves to the next one before announcing the
	/// SyncBattleData state. Then it clears the simulator's damage stack and saves.
	/// </summary>
	private void FinishDataSync_Coop2P()
	{
		if (GetGenreSelecterData_Coop2P(Coop2PManager.GetInstance().GenreSelector) == null)
		{
			NextGenreSelecter_Coop2P();
		}

		Coop2PManager.GetInstance().SetStateWithSendMember(Coop2PManager.State.SyncBattleData);

		m_simulator.ResetDamageStack();

		PlayersStatus.GetInstance().SaveAllPlayerStatus(false);
	}
}
