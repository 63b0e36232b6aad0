using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// クエストの進行からバトル・宝箱・クリア・リザルトへのつなぎ
public partial class QuestManager : EL_Singleton<QuestManager>
{
	// 他バージョンでのステート名
	public static class State
	{
		public const int FIELD = STATE_PROGRESS;
		public const int QUEST = STATE_PROGRESS;
		public const int BATTLE = STATE_ENCOUNT;
		public const int BOSS = STATE_BOSS;
		public const int Boss = STATE_BOSS;
		public const int BOSS_BATTLE = STATE_BOSS;
		public const int Event = STATE_EVENT_BOSS_BATTLE;
		public const int MAIN_STORY_17002 = STATE_EVENT_BOSS_BATTLE;
	}

	public static class STATE
	{
		public const int RACE = STATE_EVENT_BOSS_BATTLE;
	}

	public static class EXEC_STATE
	{
		public const int CALL_COMMAND = STATE_BOSS;
	}

	public static QuestManager Instance { get { return GetInstance(); } }

	private const float STAGE_CLEAR_WAIT_TIME = 3f;

	public List<int> deathEnemyIdList = new List<int>();

	private bool m_isSkipMode;

	private PostEffectVortexEffect m_vortexEffect;

	void Update()
	{
		if (EL_Singleton<GameManager>.GetInstance().IsTournament())
		{
			updatePvn();
		}
		else
		{
			DefaultQuestUpdate();
		}
	}

	#region バトル
	/// <summary>
	/// 現在のステップの敵とバトルを開始する
	/// </summary>
	public void SetBattle()
	{
		if (state != STATE_BOSS)
		{
			state = STATE_ENCOUNT;
			EL_Singleton<SoundManager>.GetInstance().PlayBgmWithParam(GetBattleBgm(), null);
		}
		AttachEnemyDataList(currentQuestStep.battleEnemyData.enemyDataList);
		HideNavigator();

		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(() =>
		{
			gameManager.InvokeBattle(false);
			StartCoroutine(WaitBattleEnd());
			EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
		});
	}

	// バトルが終わったらフィールドに戻る
	private IEnumerator WaitBattleEnd()
	{
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		while (gameManager.GetCurrentScene() == GameManager.SceneState.BATTLE)
		{
			yield return null;
		}
		SetActive_FieldModel(true);
		if (HasMapManager)
		{
			m_mapManager.RequestFieldMode();
		}
		ShowNavigator();
		SetState(STATE_PROGRESS);
		if ((int)progress < STATE_DEBUG_BOSS)
		{
			playCurrentBGM();
		}
	}

	/// <summary>
	/// バトルで使う敵データをセットする
	/// </summary>
	private void AttachEnemyDataList(ArrayList enemyDataList)
	{
		EL_Singleton<GameManager>.GetInstance().SetCurrentEnemyDataList(enemyDataList);
	}

	/// <summary>
	/// このクエストで何戦目か (1～)
	/// </summary>
	public int GetBattleRound()
	{
		if (currentQuestStep == null)
		{
			return 0;
		}
		return CountBattleRound(currentQuestStep);
	}

	/// <summary>
	/// このクエストのバトル数 (ボス戦を含む)
	/// </summary>
	public int GetTotalBattleRound()
	{
		return CountBattleRound(null);
	}

	// 最初のステップから lastStep まで(null なら最後まで)のバトル数 (最後のステップはボス戦)
	private int CountBattleRound(QuestStep lastStep)
	{
		QuestStepData stepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
		if (stepData == null || stepData.questStepList == null)
		{
			return 0;
		}
		int round = 0;
		for (int i = 0; i < stepData.questStepList.Count; i++)
		{
			QuestStep step = (QuestStep)stepData.questStepList[i];
			if (step.type == (int)QuestStep.ENCOUNT_EVENT_TYPE.BATTLE || i == stepData.questStepList.Count - 1)
			{
				round++;
			}
			if (step == lastStep)
			{
				break;
			}
		}
		return round;
	}

	public bool IsBossBattle()
	{
		return state == STATE_BOSS || state == STATE_EVENT_BOSS_BATTLE;
	}

	public bool isEventBossState()
	{
		return STATE_EVENT_BOSS_BEFORE <= state && state <= STATE_EVENT_BOSS_AFTER;
	}

	public void UpdateKillType(QuestManager.KillType killType)
	{
		SetSmKilltype(killType);
	}

	/// <summary>
	/// バトル用のマップに切り替える
	/// </summary>
	public GameObject PrepareBattleMap(int battleNum = -1)
	{
		if (!HasMapManager)
		{
			return null;
		}
		if (battleNum < 0)
		{
			return m_mapManager.RequestBattleMode();
		}
		return m_mapManager.RequestBattleModeAtPvn(battleNum);
	}

	public void SetActive_FieldModel(bool isActive)
	{
		for (int i = 0; i < m_fieldModel.Length; i++)
		{
			if (m_fieldModel[i] != null)
			{
				m_fieldModel[i].SetActive(isActive);
			}
		}
		if (m_fieldBg != null)
		{
			m_fieldBg.SetActive(isActive);
		}
		if (m_fieldSubBg != null)
		{
			m_fieldSubBg.SetActive(isActive);
		}
		if (m_middleGround != null)
		{
			m_middleGround.SetActive(isActive);
		}
	}

	public void SetActiveWeatherEffect(bool isActive)
	{
		if (weatherEffect != null)
		{
			weatherEffect.SetActive(isActive);
		}
	}

	/// <summary>
	/// 敵の怒りのエフェクトをマップに出す予約をする
	/// </summary>
	public void ReserveMapAngryEffect(int enemyId, bool isResume, bool isBoss)
	{
		m_MAEReserveDataList.Add(new MapAngryEffectReserveData(enemyId, isResume, isBoss));
	}

	/// <summary>
	/// 予約しておいた敵の怒りのエフェクトをマップに出す
	/// </summary>
	public void EmitReservedMapAngryEffect()
	{
		if (HasMapManager)
		{
			foreach (MapAngryEffectReserveData data in m_MAEReserveDataList)
			{
				if (data.isBoss)
				{
					m_mapManager.CheckBossAngryBattleFieldEffect();
				}
				m_mapManager.CheckAngryEffect(data.enemyId, data.isResume);
			}
		}
		m_MAEReserveDataList.Clear();
	}
	#endregion

	#region 宝箱
	/// <summary>
	/// 宝箱の演出を開始する
	/// </summary>
	public void SetTresure()
	{
		if (tresureBoxMan == null)
		{
			tresureBoxMan = gameObject.AddComponent<TreasureBoxManager>();
		}
		tresureBoxMan.SetupManager();
		state = STATE_TRESURE;
	}

	public void DestroyTreasureBox()
	{
		if (tresureBoxMan != null)
		{
			tresureBoxMan.DestroyTreasureBox();
		}
	}

	public Transform GetTreasureBoxTransform()
	{
		if (!HasMapManager)
		{
			return null;
		}
		return m_mapManager.GetTreasureBoxLocaterTransform();
	}

	public bool IsRotatingTreasureCamera()
	{
		return tresureBoxMan != null && tresureBoxMan.IsRotatingTreasureCamera;
	}

	public void InstantiateDropItemMain()
	{
		if (drop != null)
		{
			return;
		}
		drop = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/DropItemMain"));
		drop.transform.parent = this.transform;
		drop.transform.localPosition = Vector3.zero;
	}

	public void SetDropUIVisible(bool isVisible)
	{
		if (drop != null)
		{
			drop.SetActive(isVisible);
		}
	}
	#endregion

	#region クリア・リザルト
	public bool IsStageClear()
	{
		return (int)progress >= 100;
	}

	/// <summary>
	/// クリア演出を開始し、しばらくしてリザルトへ
	/// </summary>
	public void SetupStageClear()
	{
		state = STATE_RESULT;
		timeSpawn = STAGE_CLEAR_WAIT_TIME;
		SetResultType(QuestResult.Win);
		HideNavigator();
		if (logoClear != null)
		{
			logoClear.SetActive(true);
		}
		EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.QuestClear);
	}

	/// <summary>
	/// クリア後の会話があれば、それを終えてからリザルトへ
	/// </summary>
	public void SetStageClearTalk(QuestData quest)
	{
		QuestData.TalkData talkData = quest.GetTalkData(QuestData.TalkType.FinishQuest);
		if (QuestData.TalkData.IsNullOrEmpty(talkData))
		{
			return;
		}
		state = STATE_SUSPEND;
		SwitchTalkUI(false);
		NotifyMapManagerPlayingTalkStory(true);
		var sound = new TalkScriptSoundParam(-1, -1, 0f, talkData.talkSound, talkData.talkSE);
		StartCoroutine(ShowStoryPrologueSync(talkData.uiType, talkData.talkText, talkData.talkId, talkData.talkImg,
			() =>
			{
				NotifyMapManagerPlayingTalkStory(false);
				SwitchTalkUI(true);
				state = STATE_RESULT;
			},
			sound));
	}

	/// <summary>
	/// ステートを変えてクエストの結果を送る
	/// </summary>
	public void RequestResultWithChangeState(int nextState)
	{
		SetState(nextState);
		if (m_questResult == QuestResult.Win)
		{
			RequestWinResult();
		}
		else
		{
			RequestLoseResult(m_loseType);
		}
	}

	public void RequestWinResult()
	{
		SetResultType(QuestResult.Win);
		EL_Singleton<GameManager>.GetInstance().RequestQuestResult();
	}

	public void RequestLoseResult(QuestManager.LoseType loseType)
	{
		SetResultType(QuestResult.Lose, loseType);
		EL_Singleton<GameManager>.GetInstance().RequestQuestResult();
	}

	// クエスト放棄
	public void RetireQuest()
	{
		connectMode = CONNECT_MODE.RETIRE;
		SetResultType(QuestResult.Lose, LoseType.Retire);
		NetworkRequestManager.GetInstance().requestBattleLogSendResult(false, EL_Singleton<PlayersStatus>.GetInstance().quizLog, string.Empty, string.Empty, 0, new ArrayList(), DelegateRetire);
	}

	private void DelegateRetire(int result, RewardData _qReward, RewardData _sReward, RewardData _aReward, RewardData _tReward, RewardAdData adData, UserStatusData _user, ArrayList levelDataList, SubmissionReceiveData smRecvData = null, EvDungeonPointData evDungeonPointData = null, ActScoreQuestData actScroreQuestData = null, EventResultData evaEventResultData = null, EventPictBookResultData eventPictBookResultData = null, AdditionalResultUesrStatusData addResultUserStatusData = null, int overwriteLimitType = -1)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE.QUEST_RESULT, result, (int _result) =>
			{
				if (_result == DialogManager.RESULT_YES)
				{
					RetireQuest();
				}
				else
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
			});
			return;
		}
		connectMode = CONNECT_MODE.NONE;
		// the retry's retire (RetryDialog): the retried quest is on its way, its data kept
		if (EL_Singleton<GameManager>.GetInstance().isRetry)
		{
			EL_Singleton<GameManager>.GetInstance().isRetry = false;
			return;
		}
		EL_Singleton<GameManager>.GetInstance().SetGotoOutGame(true);
		EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.AREA);
	}

	public void OnMenuPressed(GameObject obj)
	{
		if (state != STATE_PROGRESS && state != STATE_COOP2P_WAIT)
		{
			return;
		}
		state_bk = state;
		state = STATE_MENU;
		iTween.Pause(this.gameObject, false);

		QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
		if (EL_Singleton<PlayersStatus>.GetInstance().IsQuestMenuPlusEnabled() && questData != null && !questData.isPvnMode)
		{
			m_QuestMenuObj = Instantiate(Resources.Load("Prefabs/System/QuestMenu")) as GameObject;
		}
		else
		{
			m_QuestMenuObj = Instantiate(Resources.Load("Prefabs/System/RetireMenu")) as GameObject;
		}
		m_QuestMenuObj.transform.parent = this.transform;
		m_QuestMenuObj.transform.localPosition = new Vector3(0, 0, -200);
		m_QuestMenu = m_QuestMenuObj.GetComponent(typeof(IQuestMenu)) as IQuestMenu;
		m_QuestMenu.Init();
	}

	private void CreateLogoClear()
	{
		if (bundleLogoClear == null)
		{
			return;
		}
		if (logoClear != null)
		{
			Destroy(logoClear);
		}
		logoClear = (GameObject)Instantiate(bundleLogoClear);
		logoClear.transform.parent = this.transform;
		logoClear.transform.localPosition = Vector3.zero;
	}

	private void DeactivateLogoClear()
	{
		if (logoClear != null)
		{
			logoClear.SetActive(false);
		}
	}
	#endregion

	#region フィールド
	public void CheckSkipMode()
	{
		m_isSkipMode = EL_Singleton<PlayersStatus>.GetInstance().IsEnabledNewSkipMode;
		m_backupSclollSpeedRate = m_isSkipMode ? SKIP_TIME_MAX_RATIO : SKIP_TIME_MIN_RATIO;
		ChangeSpeed(true);
	}

	public bool IsSkipMode()
	{
		return m_isSkipMode;
	}

	public void HideNavigator()
	{
		if (m_navigator != null && m_navigator.obj != null)
		{
			m_navigator.obj.SetActive(false);
		}
	}

	public void ShowNavigator()
	{
		if (m_navigator != null && m_navigator.obj != null)
		{
			m_navigator.obj.SetActive(true);
		}
	}

	private void SwitchTalkUI(bool isActive)
	{
		if (m_questData != null && m_questData.fieldSkipFlag)
		{
			return;
		}
		info.SetActive(isActive);
		obj_bottom_bar.SetActive(isActive);
		obj_menu.SetActive(isActive);
	}

	private void NotifyMapManagerPlayingTalkStory(bool isPlaying)
	{
		if (HasMapManager)
		{
			m_mapManager.NotifyMePlayingTalk(isPlaying);
		}
	}

	/// <summary>
	/// 会話を再生し、終わったら onEnd を呼ぶ
	/// </summary>
	private IEnumerator ShowStoryPrologueSync(int uiType, string talkText, int talkId, string talkImg, Action onEnd, TalkScriptSoundParam sound)
	{
		bool isEnd = false;
		TalkStoryManager.CreateAndOpen(this.gameObject, () => { isEnd = true; }, talkImg, sound.bgmStrings, sound.seStrings, talkText, true, talkId);
		while (!isEnd)
		{
			yield return null;
		}
		if (onEnd != null)
		{
			onEnd();
		}
	}

	private void playCurrentBGM()
	{
		playFieldBgm();
	}

	private void PlayBGM_PVN()
	{
		QuestStepData stepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
		bool isLast = currentStep >= stepData.questStepList.Count - 1;
		EL_Singleton<SoundManager>.GetInstance().PlayBgmWithParam(isLast ? GetBossBgm() : GetBattleBgm(), null);
	}

	private void StartPvnTalkStory(QuestData.TalkType type)
	{
		SetState(STATE_PVN_TALK);
		TalkStoryManager.CreateAndOpen(this.gameObject, SetupPvnResult, type);
	}

	private void SetupPvnResult()
	{
		bool isEntry = state == STATE_PVN_EVENT_ENTRY || state == STATE_PVN_TALK;
		SetState(STATE_SUSPEND);
		QuestStepData stepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
		bool isFinal = currentStep >= stepData.questStepList.Count;
		// ハイクイズは自前の画面 (開始時は参加メンバー、バトルの間は中間順位、最後は最終順位)
		bool isHighQuiz = EL_Singleton<GameManager>.GetInstance().GetPvnExMode() == GameManager.PVN_EX_MODE.HIGH_QUIZ;
		pvnResult = (GameObject)Instantiate(Resources.Load(isHighQuiz ? "Prefabs/Battle/HighQuiz/HighQuizPvnResult" : "Prefabs/Battle/PvnResult"));
		pvnResult.transform.parent = this.transform;
		pvnResult.transform.localPosition = Vector3.zero;
		Action onClose = () =>
		{
			Destroy(pvnResult);
			pvnResult = null;
			SetState(isFinal ? STATE_PVN_RESULT : STATE_INIT);
		};
		if (isHighQuiz)
		{
			pvnResult.GetComponent<HighQuizPvnResult>().Open(isEntry ? HighQuizPvnResult.TYPE.ENTRY : (isFinal ? HighQuizPvnResult.TYPE.FINAL : HighQuizPvnResult.TYPE.INTERRIM), onClose.Invoke);
		}
		else
		{
			pvnResult.GetComponent<PvnResult>().Open(isFinal ? PvnResult.TYPE.FINAL : PvnResult.TYPE.INTERRIM, onClose.Invoke);
		}
	}

	/// <summary>
	/// 渦のエフェクトを time 秒かける
	/// </summary>
	public void SetVortex(float time)
	{
		if (!EL_Singleton<PostEffectController>.IsValid())
		{
			return;
		}
		DestroyScreenEffect();
		m_vortexEffect = new PostEffectVortexEffect();
		EL_Singleton<PostEffectController>.I.AddPostEffect(m_vortexEffect);
		StartCoroutine(WaitTimeSpawn(time, DestroyScreenEffect));
	}

	private void DestroyScreenEffect()
	{
		if (m_vortexEffect == null)
		{
			return;
		}
		if (EL_Singleton<PostEffectController>.IsValid())
		{
			EL_Singleton<PostEffectController>.I.RemovePostEffect(m_vortexEffect);
		}
		m_vortexEffect = null;
	}
	#endregion
}
