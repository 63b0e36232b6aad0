public partial class QuestManager : EL_Singleton<QuestManager> {
	/// <summary>
	/// Each event type is tested on its own, so more than one controller can be toggled in one
	/// call. ScoreAttack and ScoreAttackNoRank share the score-attack controller, and Estrella2,
	/// DefenseLineBattle and CollectVariousPiece go through the generic SetActiveEventController
	/// keyed by their type.
	/// </summary>
	public void ChangeEventControllersSetActive(bool active) {
		if (IsEventType(QuestData.AdditionalEventType.TimeAttack)) {
			SetActiveTAController(active);
		}
		if (IsEventType(QuestData.AdditionalEventType.OverKill)) {
			SetActiveOverKillController(active);
		}
		if (IsEventType(QuestData.AdditionalEventType.ScoreAttack) || IsEventType(QuestData.AdditionalEventType.ScoreAttackNoRank)) {
			SetActiveScoreAttackController(active);
		}
		if (IsEventType(QuestData.AdditionalEventType.KillReward)) {
			SetActiveKillRewardController(active);
		}
		if (IsEventType(QuestData.AdditionalEventType.CollectCoinsScore)) {
			SetActiveCollectCoinsScoreController(active);
		}
		if (IsEventType(QuestData.AdditionalEventType.NewSuzaku)) {
			SetActivSynchroPanelController(active);
		}
		if (IsEventType(QuestData.AdditionalEventType.EndlessBattle)) {
			SetActiveEndlessBattleController(active);
		}
		if (IsEventType(QuestData.AdditionalEventType.Estrella2)) {
			SetActiveEventController(QuestData.AdditionalEventType.Estrella2, active);
		}
		if (IsEventType(QuestData.AdditionalEventType.EndlessBattleWithOrb)) {
			SetActiveEndlessBattleWithOrbController(active);
		}
		if (IsEventType(QuestData.AdditionalEventType.TurnStartAction)) {
			SetActiveTurnStartController(active);
		}
		if (IsEventType(QuestData.AdditionalEventType.IdolCats2)) {
			SetActiveIngameRuleController(active);
		}
		if (IsEventType(QuestData.AdditionalEventType.TowerDungeon)) {
			SetActiveTowerDungeonFloorController(active);
		}
		if (IsEventType(QuestData.AdditionalEventType.DefenseLineBattle)) {
			SetActiveEventController(QuestData.AdditionalEventType.DefenseLineBattle, active);
		}
		if (IsEventType(QuestData.AdditionalEventType.CollectVariousPiece)) {
			SetActiveEventController(QuestData.AdditionalEventType.CollectVariousPiece, active);
		}
		// The ex-awake supporter object is toggled whenever an event observer exists, whatever the
		// event type.
		if (m_questEventObserver != null) {
			UnityEngine.GameObject exAwakeSupporterController = m_questEventObserver.GetExAwakeSupporterControllerObject();
			exAwakeSupporterController.SetActive(active);
		}
	}

	/// <summary>
	/// On resume, the PvN rule is reloaded into PlayersStatus before the battle manager is built.
	/// The HIGH_QUIZ mode picks the event manager, and every other mode gets the standard one.
	/// </summary>
	public void Instantiate_PvnBattleManager(bool is_resume) {
		if (is_resume && EL_Singleton<PlayersStatus>.IsValid()) {
			EL_Singleton<PlayersStatus>.I.LoadPvnRule();
		}
		GameManager.PVN_EX_MODE exMode = EL_Singleton<GameManager>.GetInstance().GetPvnExMode();
		if (exMode == GameManager.PVN_EX_MODE.HIGH_QUIZ) {
			InstantiateEventPvnBattleManager(is_resume);
		} else {
			InstantiatePvnBattleManager(is_resume);
		}
	}

	private void InstantiatePvnBattleManager(bool is_resume) {
		// The created prefab is kept in pvn, parented to this object's parent, and shifted 1000
		// units along x from that parent's origin.
		pvn = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(PATH_PVN_BATTLE_MANAGER));
		pvn.transform.parent = transform.parent;
		pvn.transform.localPosition = new UnityEngine.Vector3(1000f, 0f, 0f);
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		// Init runs before SetPlayerData, which receives the matched users, their textures and the
		// resume flag from GameManager.
		EL_Singleton<PvnBattleManager>.GetInstance().Init();
		EL_Singleton<PvnBattleManager>.GetInstance().SetPlayerData(gameManager.GetPvnMatchUserDataList(), gameManager.GetPvnMatchUserTexture(), is_resume);
	}

	private void InstantiateEventPvnBattleManager(bool is_resume) {
		// The event variant follows the same steps as InstantiatePvnBattleManager, but its player
		// data comes from the event portal data instead of the match user lists.
		pvn = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/HighQuiz/EventPvnBattleManager"));
		pvn.transform.parent = transform.parent;
		pvn.transform.localPosition = new UnityEngine.Vector3(1000f, 0f, 0f);
		EL_Singleton<EventPvnBattleManager>.GetInstance().Init();
		EventPortalPvnData portalData = EL_Singleton<GameManager>.GetInstance().GetEventPortalPvnData();
		EL_Singleton<EventPvnBattleManager>.GetInstance().SetEventPlayerData(portalData, is_resume);
	}

	private void Instantiate_DefenderBattleManager(bool is_resume) {
	}

	public int GetDropEnemyId() {
		// With no current step there is nothing to drop, so 0 is returned; GetDropTreasureBoxType
		// below does the same.
		if (currentQuestStep == null) {
			return 0;
		}
		return currentQuestStep.dropEnemyId;
	}

	public int GetDropTreasureBoxType() {
		if (currentQuestStep == null) {
			return 0;
		}
		return currentQuestStep.boxType;
	}

	/// <summary>
	/// This sets the encounter interval and progress pace for the quest kind, builds the map,
	/// weather, navigator and logo, then prepares per-quest extras. Tournament without a resource
	/// holder, defender and single 3D battles leave early.
	/// </summary>
	public void SetQuestData(bool is_resume, ResourceHolder resourceHolder) {
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		QuestData questData = gameManager.GetCurrentQuestData();
		m_questData = questData;

		if (gameManager.IsEventTalkScript()) {
			progressPace = 0.125f;
			// the talk-only quest's talks, fetched by their ids, played where the quest plays its own (start, clear)
			foreach (TalkScriptData talkScript in gameManager.GetTalkScriptList()) {
				// Every talk type is checked, so one script fills every slot whose talkId matches
				// its id.
				for (int i = 0; i < (int)QuestData.TalkType.Max; i++) {
					QuestData.TalkData talkData = questData.GetTalkData((QuestData.TalkType)i);
					if (talkData.talkId == talkScript.id) {
						talkData.talkText = talkScript.talkText;
						talkData.talkImg = talkScript.imgList;
						talkData.talkSound = talkScript.soundList;
						talkData.talkSE = talkScript.seList;
						talkData.uiType = talkScript.uiType;
					}
				}
			}
		} else if (gameManager.IsTalkQuest()) {
			// Worked example: step 4 gives an interval of 100/4 = 25, and the pace is progressTime
			// divided by 25.
			m_EncountInterval = (int)(100f / questData.step);
			progressPace = questData.progressTime / m_EncountInterval;
		} else {
			QuestStepData stepData = gameManager.GetCurrentQuestStepData();
			// The step count is one less than the entries in the step list; 5 entries give step 4.
			questData.step = stepData.questStepList.Count - 1;
			m_EncountInterval = (int)(100f / questData.step);
			progressPace = questData.progressTime / m_EncountInterval;
			// A single step marks the quest as boss-battle only.
			if (questData.step == 1) {
				m_IsBossBattleOnlyQuest = true;
			}
			if (questData.step > 0) {
				// The pace was already computed from the 100-based interval and is not recomputed
				// here. With step 4 the pace uses 25, while the interval becomes 95/4 = 23 by
				// integer division. TowerDungeon keeps 25.
				m_EncountInterval = 95 / questData.step;
				if (IsEventType(QuestData.AdditionalEventType.TowerDungeon)) {
					m_EncountInterval = (int)(100f / questData.step);
				}
			} else {
				// With no steps, both interval and pace are based on 95.
				m_EncountInterval = 95;
				progressPace = questData.progressTime / m_EncountInterval;
			}
		}

		// Step and encounter counters are reset here, before the early return below, so they are
		// set for every quest kind.
		currentStep = 0;
		SetEncountNum(0);
		gameManager.defaultAddBGColor = UnityEngine.Color.black;
		gameManager.defaultMulBGColor = UnityEngine.Color.white;

		// Returning here skips map, weather, navigator, logo, quiz object, kill-order container,
		// time-scale reset and skip-mode check. Only the camera settings are applied.
		if ((gameManager.IsTournament() && resourceHolder == null) || gameManager.IsDefender() || gameManager.IsSingle3dBattle()) {
			SetupSpCameraSettings(false);
			return;
		}

		// Weather effects are created further down only if this flag is still true by then.
		m_isWeatherEffect = true;
		if (resourceHolder != null) {
			InitializeMapFromAssetBundle(resourceHolder, questData);
		} else {
			InitializeMapFromResources(questData);
		}
		SetFieldModelLayer();
		SetupSpCameraSettings(false);

		questTitle.Text = questData.title;
		stageTitle.Text = questData.stageTitle;

		// m_isActiveNavigator keeps repeated calls from creating a second navigator. On resume the
		// saved message is restored after the first update.
		if (!m_isActiveNavigator && !questData.fieldSkipFlag) {
			m_navigator = CreateNavigator();
			UpdateNekoMessage();
			if (is_resume) {
				ResumeNekoMessage();
			}
			m_isActiveNavigator = true;
		}

		// The clear logo is built up front and hidden at once, ready for later use.
		CreateLogoClear();
		DeactivateLogoClear();
		// The working colors are reset to the black add and white multiply defaults set above.
		gameManager.addBGColor = gameManager.defaultAddBGColor;
		gameManager.mulBGColor = gameManager.defaultMulBGColor;

		int timeZone = (int)questData.d_TimeZone;
		int weather = (int)questData.d_Weather;
		// The bounds 6 and 16 match the table's dimensions, so out-of-range values create no
		// effect instead of indexing past the table.
		if (m_isWeatherEffect && timeZone < 6 && weather < 16) {
			// Rows are time zones, columns are weather kinds; later time zones have no sunlight.
			System.Action[,] weatherEffectTable = new System.Action[,] {
				{ CreateSunLight, CreateSunLight, null, CreateRain, CreateThunder, CreateSnow, null, CreateSandStorm, CreateSnowSmall, CreateSnowStorm, CreateSparks, CreateZeroWorld, CreateWind, CreateFireworks, CreateGhost, CreateBubble },
				{ CreateSunLight, CreateSunLight, null, CreateRain, CreateThunder, CreateSnow, null, CreateSandStorm, CreateSnowSmall, CreateSnowStorm, CreateSparks, CreateZeroWorld, CreateWind, CreateFireworks, CreateGhost, CreateBubble },
				{ CreateSunLight, CreateSunLight, null, CreateRain, CreateThunder, CreateSnow, null, CreateSandStorm, CreateSnowSmall, CreateSnowStorm, CreateSparks, CreateZeroWorld, CreateWind, CreateFireworks, CreateGhost, CreateBubble },
				{ null, null, null, CreateRain, CreateThunder, CreateSnow, null, CreateSandStorm, CreateSnowSmall, CreateSnowStorm, CreateSparks, CreateZeroWorld, CreateWind, CreateFireworks, CreateGhost, CreateBubble },
				{ null, null, null, CreateRain, CreateThunder, CreateSnow, null, null, CreateSnowSmall, CreateSnowStorm, CreateSparks, CreateZeroWorld, CreateWind, CreateFireworks, CreateGhost, CreateBubble },
				{ null, null, null, CreateRain, CreateThunder, CreateSnow, null, null, CreateSnowSmall, CreateSnowStorm, CreateSparks, CreateZeroWorld, CreateWind, CreateFireworks, CreateGhost, CreateBubble }
			};
			// For example, time zone 0 with weather 3 calls CreateRain. Time zone 3 with weather 0
			// hits a null entry, and nothing is created.
			System.Action createWeatherEffect = weatherEffectTable[timeZone, weather];
			if (createWeatherEffect != null) {
				createWeatherEffect();
				// The created effect is moved to z = 10 unless the weather is 0 or Fine.
				if (weatherEffect != null && questData.d_Weather != 0 && questData.d_Weather != QuestData.Weather.Fine) {
					weatherEffect.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 10f);
				}
			}
		}

		QuestStepData questStepData = gameManager.GetCurrentQuestStepData();
		if (questStepData != null && questStepData.questStepList != null) {
			// Only the first step whose first treasure quiz has type 5 matters. One
			// ChangeCharaQuiz object is created, initialized, hidden and the scan stops.
			foreach (object item in questStepData.questStepList) {
				// The step list holds plain objects, so each is cast; empty or null quiz lists are
				// passed over.
				QuestStep step = (QuestStep)item;
				if (step == null || step.treasureQuizDataList == null || step.treasureQuizDataList.Count == 0) {
					continue;
				}
				if (step.treasureQuizDataList[0].type != 5) {
					continue;
				}
				changeCharQuizObject = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Quest/ChangeCharaQuiz/ChangeCharaQuiz"));
				changeCharQuizObject.transform.parent = transform;
				changeCharQuizObject.transform.localPosition = UnityEngine.Vector3.zero;
				changeCharQuizObject.GetComponent<ChangeCharaQuizManager>().FirstInit();
				changeCharQuizObject.SetActive(false);
				break;
			}
		}

		// Model type 42 switches the walk time rate to SKY_TIME_RATE; other types keep the current
		// rate.
		if (questData.d_modelType == 42) {
			walkTimeRate = SKY_TIME_RATE;
		}
		// The kill-order container is sized from the total battle round count.
		m_smKillOrderContainer = new SmKillOrderContainer(GetTotalBattleRound());
		if (!is_resume) {
			// The time-scale change count is cleared only on a fresh start, so a resumed quest
			// keeps its count.
			TimeScaleController.I.ClearChangeCount();
		}
		if (!questData.fieldSkipFlag) {
			CheckSkipMode();
		}
	}

	/// <summary>
	/// The battle and boss BGM are always assigned. Intro BGM and lengths are set only when the
	/// quest has them; otherwise those fields keep their earlier values.
	/// </summary>
	private void InitializeMapFromAssetBundle(ResourceHolder resourceHolder, QuestData questData) {
		m_battleBGM = (SoundManager.BGM)questData.btlBgmId;
		if (questData.HasBattleIntroBGM) {
			m_battleIntroBGM = (SoundManager.BGM)questData.IntroBattleBgmId;
			m_battleIntroBGMLength = questData.IntroBattleBgmLength;
		}
		m_bossBGM = (SoundManager.BGM)questData.bossBgmId;
		if (questData.HasBossIntroBGM) {
			m_bossIntroBGM = (SoundManager.BGM)questData.IntroBossBgmId;
			m_bossIntroBGMLength = questData.IntroBossBgmLength;
		}

		UnityEngine.Object mapSource = resourceHolder.Resource;
		UnityEngine.GameObject mapObject = UnityEngine.Object.Instantiate(mapSource) as UnityEngine.GameObject;
		mapObject.name = "QuestMapManager";
		// The QuestMapManager component is added at runtime to the instantiated map. It is
		// attached, put in field mode and given its render texture before the map type is read.
		QuestMapManager mapManager = mapObject.AddComponent<QuestMapManager>();
		mapManager.Attach(questData, null, null, null);
		mapManager.RequestFieldMode();
		mapManager.SetupRenderTexture();
		mapObject.AddComponent<VoteResultEffAudioCtrl>();
		m_mapType = mapManager.GetMapTypeFromObjectName();

		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		// In a tournament or a field-skip quest the field map is deactivated, but the manager is
		// still stored below for later use.
		if ((gameManager != null && gameManager.IsTournament()) || questData.fieldSkipFlag) {
			mapManager.DeactivateFieldMap();
		}
		m_mapManager = mapManager;
	}
}
