/*
 * Decides what a quiz battle does once the enemy side is beaten, runs the per-frame answer timer
 * and its gauge, and prepares the next turn. FinishBattle checks, in a fixed order, for follow-up
 * phases such as awake skills on kill, revival enemies, endless battles, dropped treasure,
 * post-battle recovery and co-op sync. The first one that applies sets the next State and returns;
 * only when none applies does it reach Win, the victory animation and the jingle. All of these
 * methods share the `state`, `state_backup` and `effectTime` fields, which they change through
 * SetState. timeControl counts `m_time` down and, on time-out, slides the answer UI away and
 * routes the result through the wrong-answer or raid reactions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// クイズの遷移処理
/// </summary>
public partial class QuizManager : EL_Singleton<QuizManager>
{
	/// <summary>
	/// Each early `return` below leaves the battle in another State. Put a new follow-up phase in
	/// the right place in this order, because every branch above it takes priority over it.
	/// </summary>
	private void FinishBattle()
	{
		// Observers get the kill order container before anything else changes, even on paths that
		// return early.
		QuestManager quest = EL_Singleton<QuestManager>.GetInstance();
		if (quest != null)
		{
			quest.NotifyObserver(new EventData(EventData.Pattern.FinishBattle, quest.KillOrderContainer));
		}

		// Event mode skips the victory animation, the field effect and both fanfares further down,
		// and uses a fixed 1 second effectTime.
		bool isEvent = false;
		if (EL_Singleton<NpcManager>.GetInstance() != null)
		{
			if (EL_Singleton<NpcManager>.GetInstance().IsEventMode())
			{
				isEvent = true;
			}
		}

		//加護勲章サポーター
		if (IsExAwakeSupporterQuiz())
		{
			ResetBGColorAndBGMForExAwakeSupporterQuiz(true);       //通常のBGMと背景カラーに戻す
		}
		if (EL_Singleton<DeckManager>.IsValid())
		{
			var exawsupporter = EL_Singleton<DeckManager>.GetInstance().GetExAwakeSupporter();
			if (exawsupporter != null) exawsupporter.ResetDependQuizId();

			//FreezingAnswer中のきるならFreezingAnswerを終了
			if (IsFreezingAnswerTime)
			{
				PlayDisableCountStopAnimation(null, false);
			}
		}

		CheckAtkUpFinishMoraleEnhanceBuff();

		// An awake skill that acts on the kill takes priority over revival, treasure and Win.
		// Nothing after this point runs on that path.
		if (IsNeedExecuteActionAwakeSkillOnKillEnemy())
		{
			ExecuteActionAwakeSkillOnKillEnemy();
			return;
		}
		var isRevivalExist = EL_Singleton<EnemyManager>.GetInstance().IsRevivalExist();
		var isDistinguishedPVN = EL_Singleton<GameManager>.GetInstance().IsDistinguishedPVN();
		// While revival enemies remain (except in distinguished PVN), the battle goes to
		// RevivalInit instead of Win. A pending treasure drop is opened first, through
		// EnemyTreasure.
		if (isRevivalExist && !isDistinguishedPVN)
		{
			if (EL_Singleton<EnemyManager>.GetInstance().isDropped)
			{
				EL_Singleton<EnemyManager>.GetInstance().OpenTreasureBox();
				SetState(State.EnemyTreasure);
				effectTime = 2.6f;
				return;
			}
			// リザレクションに入る前にDeckをひっこめる & ジャンルパネルをしまう
			// Diveのﾃﾞｯｷは撤収直後にゲームオーバーになるため除外
			if (state != State.TurnEnd)
			{
				// The flag and the UI retraction apply only when the kill happens outside TurnEnd.
				// At TurnEnd the deck and panels are left as they are.
				m_isRevivalEnemyKilledBySpSkill = true;
				var targetUIPanel = GetTargetUIPanel();
				if (targetUIPanel.activeSelf)
				{
					targetUIPanel.SetActive(false);
				}
				if (state == State.GenreSelect)
				{
					// ジャンル選択画面の場合はジャンルパネルも撤収
					CheckAtkUpFinishMoraleEnhanceBuff();
					DisappearGenrePanel();
				}
				// Cards are set idle before the deck and panels are hidden, so no card is left
				// active behind the hidden UI.
				EL_Singleton<DeckManager>.GetInstance().SetAllIdle();
				HideAnswerdQuestionAndDeckAndPanel();
			}
			SetState(State.RevivalInit);
			return;
		}

		// This is reached only when no revival phase follows, so the current revival enemies of
		// this battle are cleared.
		RevivalEnemyData revivalEnemyData = EL_Singleton<GameManager>.GetInstance().GetRevivalEnemyData();
		if (revivalEnemyData != null)
		{
			revivalEnemyData.ResetCurrentRevivalEnemies();
		}

		EndlessBattleData endlessBattleData = EL_Singleton<GameManager>.GetInstance().GetEndlessBattleData();
		// An unfinished endless battle moves to its next index and restarts through
		// EndlessBattleInit. It uses the same UI retraction as the revival branch, and it also
		// flags the cut-in effect to be delayed.
		if (endlessBattleData != null && !endlessBattleData.IsBattleFinish())
		{
			if (state != State.TurnEnd)
			{
				m_isRevivalEnemyKilledBySpSkill = true;
				var targetUIPanel = GetTargetUIPanel();
				if (targetUIPanel.activeSelf)
				{
					targetUIPanel.SetActive(false);
				}
				if (state == State.GenreSelect)
				{
					// ジャンル選択画面の場合はジャンルパネルも撤収
					DisappearGenrePanel();
				}
				EL_Singleton<DeckManager>.GetInstance().SetAllIdle();
				HideAnswerdQuestionAndDeckAndPanel();
			}
			m_isDelayCutInEffect = true;
			endlessBattleData.UpdateIndex();
			SetState(State.EndlessBattleInit);
			return;
		}

		//ジャンルパネルのボタンを無効化
		for (var i = 0; i < m_genrePanelObj.Length; ++i)
		{
			SetEnableGenrePanelButton(i, false);
		}

		// A treasure drop here covers battles without revival. The Win state is put off until
		// EnemyTreasure has run, with a 2.6 second effect time.
		if (EL_Singleton<EnemyManager>.GetInstance().isDropped)
		{
			EL_Singleton<EnemyManager>.GetInstance().OpenTreasureBox();
			SetState(State.EnemyTreasure);
			effectTime = 2.6f;
			return;
		}

		// Card resets and post-battle HP recovery are skipped in defender and single 3D battles.
		if (!gameMan.IsDefender() && !gameMan.IsSingle3dBattle())
		{
			DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();

			//ポーズ状態のカードを解除
			List<Card> cardList = deckMgr.GetCardListAll();
			for (int i = 0; i < cardList.Count; i++)
			{
				Card card = cardList[i];
				card.ResetSkipTurnCountBuffType();
			}

			//戦術で回復
			if (state != State.AwakeSkillRecoverHp && !isDoneAwakeSkillRecoverHp)
			{
				Card recoverHpCard = deckMgr.SearchCardByAwakeSkillType(SkillData.AwakeType.RecoverHpAfterBattle);
				Card recoverHpByGourpCard = deckMgr.SearchCardByAwakeSkillType(SkillData.AwakeType.RecoverHpAfterBattleByGroup);
				Card recoverHpByLegendMusicCard = deckMgr.SearchCardByAwakeSkillType(SkillData.AwakeType.LegendMusicRecoverHpAfterBattle);

				if (recoverHpCard != null ||
					recoverHpByGourpCard != null ||
					(recoverHpByLegendMusicCard != null && recoverHpByLegendMusicCard.IsMusicRecoverHpAfterBattle()))
				{
					// Stores the current state before the switch to AwakeSkillRecoverHp, so that
					// the state it came from is still known.
					state_backup = state;
					deckMgr.RecoverHpByAwakeSkill();
					isDoneAwakeSkillRecoverHp = true;
					SetState(State.AwakeSkillRecoverHp);
					return;
				}
			}
		}

		if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
		{
			// If the finish-battle sync has not been reached yet, this side announces it and waits
			// in Coop2PFinishWait. It continues to Win only once the check returns true.
			if (!EL_Singleton<Coop2PManager>.GetInstance().CheckWithSendNoticeCurrentSync(Coop2PManager.State.SyncFinishBattle))
			{
				EL_Singleton<Coop2PManager>.GetInstance().SetStateWithSendMember(Coop2PManager.State.SyncFinishBattle);
				SetupBattleFinishUserInfo_Coop2P();
				SetState(State.Coop2PFinishWait);
				return;
			}
		}

		//反撃無敵勝利でログ送信
		if (state == State.TurnStart && m_isReflectioned)
		{
			if (m_ReflectionType == ReflectionType.Preemptive)
			{
				UpdatePvnLog(true);
			}
		}

		//スペシャルスキル勝利でログ送信
		if (state == State.GenreSelect || state == State.Quiz || state == State.SpecialSkill)
		{
			CheckAtkUpFinishMoraleEnhanceBuff();
			EL_Singleton<QuestManager>.I.UpdateKillType(QuestManager.KillType.SpSkill);
			UpdatePvnLog(true);
		}
		//反撃無敵勝利でログ送信
		else if (!isAnswered && !m_isReflectioned)
		{
			CheckAtkUpFinishMoraleEnhanceBuff();
			EL_Singleton<QuestManager>.I.UpdateKillType(QuestManager.KillType.SpSkill);
			UpdatePvnLog(true);
		}

		// 勝利後処理
		if (EL_Singleton<GameManager>.GetInstance().IsTournament())
		{
			// Tournament battles close their quiz windows. HIGH_QUIZ uses EventPvnBattleManager,
			// and every other mode uses PvnBattleManager. Each manager may be absent.
			GameManager.PVN_EX_MODE mode = EL_Singleton<GameManager>.GetInstance().GetPvnExMode();
			switch (mode)
			{
				case GameManager.PVN_EX_MODE.HIGH_QUIZ:
					// 激難クイズ処理
					if (EL_Singleton<EventPvnBattleManager>.GetInstance() != null) {
						EL_Singleton<EventPvnBattleManager>.GetInstance().MoveInAnswerAll();
						EL_Singleton<EventPvnBattleManager>.GetInstance().FinishQuiz();
						EL_Singleton<EventPvnBattleManager>.GetInstance().CloseClearWindow();
						EL_Singleton<EventPvnBattleManager>.GetInstance().DestroyFlactalWindow();
					}
					break;
				default:
					if (EL_Singleton<PvnBattleManager>.GetInstance() != null) {
						EL_Singleton<PvnBattleManager>.GetInstance().MoveInAnswerAll();
						EL_Singleton<PvnBattleManager>.GetInstance().FinishQuiz();
						EL_Singleton<PvnBattleManager>.GetInstance().CloseClearWindow();
						EL_Singleton<PvnBattleManager>.GetInstance().DestroyFlactalWindow();
					}
					break;
			}
		}


		// Win is set before the animation, so PlayVictoryAnimation's effectTime applies to the Win
		// state.
		SetState(State.Win);

		if (!isEvent)
		{
			PlayVictoryAnimation();
			ShowFieldWinEffect();
		}
		else
		{
			effectTime = 1f;
		}

		//エリアマップの退場待ちアニメを再生
		GameObject questMapManager = GameObject.Find("QuestMapManager");
		if (questMapManager != null)
		{
			QuestMapManager questMapManagerCS = questMapManager.GetComponent<QuestMapManager>();
			if (questMapManagerCS != null)
			{
				questMapManagerCS.PlayBattleOutAnimation();
			}
		}

		EL_Singleton<DeckManager>.GetInstance().DestroyASLabelAnimation();
		EL_Singleton<DeckManager>.GetInstance().ClearParameter();

		//FG3で死んだカードを元に戻す
		EL_Singleton<DeckManager>.GetInstance().ForceEnemyDeadRecover();

		// fadeSkip starts as true and becomes false in a tournament, when the quest has
		// fieldSkipFlag, or when the field BGM matches the current BGM. It is passed to
		// PlayJingle.
		bool fadeSkip = true;
		if (EL_Singleton<GameManager>.GetInstance().IsTournament())
		{
			fadeSkip = false;
		}
		QuestData qtd = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
		if (qtd.fieldSkipFlag)
		{
			fadeSkip = false;
		}
		if (qtd.IsFieldBgmSameToCurrentBGM())
		{
			fadeSkip = false;
		}

		bool isBoss = EL_Singleton<QuestManager>.GetInstance().IsBossBattle();
		// These flags turn jingles off: true means the normal or the boss fanfare is suppressed.
		bool isNormalSE = EL_Singleton<GameManager>.GetInstance().GetTriumphNormalSEOff();
		bool isBossSE = EL_Singleton<GameManager>.GetInstance().GetTriumphBossSEOff();
		if (!isEvent)
		{
			if (!isBoss && !isNormalSE)//ノーマルのファンファーレ
			{
				if (!gameMan.IsSingle3dBattle())
				{
					// An escaped massive-raid boss can swap in its own jingle, but only when
					// escapeVictoryJingleId > 0. For example, an ID of 0 leaves id at -1, so the
					// quest's triumph jingle is used.
					int id = -1;

					if (gameMan.IsMassiveRaid())
					{
						var boss = EL_Singleton<EnemyManager>.I.GetMassiveRaidBoss();
						if (boss != null)
						{
							if (boss.IsEscaped())
							{
								var raidData = gameMan.GetMassiveRaidData();
								if (raidData.escapeVictoryJingleId > 0)
								{
									id = raidData.escapeVictoryJingleId;
								}
							}
						}
					}

					if (id < 0)
					{
						var questData = EL_Singleton<GameManager>.I.GetCurrentQuestData();
						// In this branch isBoss is false, so this picks triumphJingleId. A
						// negative id then plays no jingle.
						id = !isBoss ? questData.triumphJingleId : questData.triumphBossJingleId;
					}

					if (id >= 0)
					{
						EL_Singleton<SoundManager>.GetInstance().PlayJingle(id, fadeSkip);
					}
				}
				// The battle-end voice plays even in single 3D battles, where the jingle is
				// skipped.
				PlayBattleEndVoice();
			}
			else if (isBoss && !isBossSE)//ボスのファンファーレ
			{
				if (!gameMan.IsSingle3dBattle())
				{
					int id = -1;

					if (gameMan.IsMassiveRaid())
					{
						var boss = EL_Singleton<EnemyManager>.I.GetMassiveRaidBoss();
						if (boss != null)
						{
							if (boss.IsEscaped())
							{
								var raidData = gameMan.GetMassiveRaidData();
								if (raidData.escapeVictoryJingleId > 0)
								{
									id = raidData.escapeVictoryJingleId;
								}
							}
						}
					}

					if (id < 0)
					{
						var questData = EL_Singleton<GameManager>.I.GetCurrentQuestData();
						// Here isBoss is true, so the boss branch falls back to
						// triumphBossJingleId.
						id = !isBoss ? questData.triumphJingleId : questData.triumphBossJingleId;
					}

					if (id >= 0)
					{
						EL_Singleton<SoundManager>.GetInstance().PlayJingle(id, fadeSkip);
					}
				}
				PlayBattleEndVoice();
			}
		}

		// エネミー最大数を更新
		EL_Singleton<EnemyManager>.GetInstance().FinishBattle();

		// クイズオーバーオプションを起動するかどうか
		QuizOverrideOption options = gameMan.GetQuizOverrideOption();
		// With `immortal == 2`, the override option's generate count goes back to 0 and its
		// interval to startInterval for the next battle.
		if (options != null &&
			options.immortal == 2)
		{
			options.generateCount = 0;
			options.interval = options.startInterval;
		}
	}

	/// <summary>
	/// Chooses the victory animation in this order: the escaped massive-raid boss's asset ("msr_"
	/// prefix), then the quest's asset ("nvg_" prefix), then the built-in Victory object.
	/// effectTime follows the chosen clip's length.
	/// </summary>
	private void PlayVictoryAnimation()
	{
		if (gameMan.IsSingle3dBattle())
		{
			return;
		}
		Animation victoryAsset = null;
		if (gameMan.IsMassiveRaid())
		{
			var boss = EL_Singleton<EnemyManager>.I.GetMassiveRaidBoss();
			if (boss != null)
			{
				if (boss.IsEscaped())
				{
					MassiveRaidData raidData = gameMan.GetMassiveRaidData();
					if (!string.IsNullOrEmpty(raidData.escapeVictoryAssetName))
					{
						victoryAsset = CreateVictoryAsset(raidData.escapeVictoryAssetName, "msr_");
					}
				}
			}
		}
		if (victoryAsset == null)
		{
			QuestData questData = gameMan.GetCurrentQuestData();
			if (!string.IsNullOrEmpty(questData.victoryAssetName))
			{
				victoryAsset = CreateVictoryAsset(questData.victoryAssetName, "nvg_");
			}
		}
		// A custom asset counts only if it has a clip. For example, a 3.2 second clip sets
		// effectTime to 3.2. Without a clip, the built-in Victory animation plays with a fixed 2
		// seconds.
		if (victoryAsset != null && victoryAsset.clip != null)
		{
			effectTime = victoryAsset.clip.length;

		}
		else
		{
			Utils.DeactivateChildren(Victory, true);
			victoryAsset = Victory.animation;
			effectTime = 2;
		}
		victoryAsset.Play();
	}

	/// <summary>
	/// Instantiates prefix + assetName from the resource holder and places it beside Victory.
	/// Returns the first Animation in its hierarchy, or null when nothing was found.
	/// </summary>
	private Animation CreateVictoryAsset(string assetName, string prefix)
	{
		var asset = EL_Singleton<BattleBundleManager>.I.SearchAndInstantiateFromResourceHolder(prefix + assetName);
		if (asset != null)
		{
			var victoryTransform = Victory.transform;
			var assetTransform = asset.transform;
			// The authored local transform is saved first because assigning `parent` directly
			// keeps the world position and changes the local values. Restoring them puts the asset
			// at its prefab offsets under the new parent.
			var pos = assetTransform.localPosition;
			var rot = assetTransform.localRotation;
			var scale = assetTransform.localScale;
			assetTransform.parent = victoryTransform.parent;
			assetTransform.localPosition = pos;
			assetTransform.localRotation = rot;
			assetTransform.localScale = scale;
			return asset.GetComponentInChildren<Animation>();
		}
		return null;
	}

	/// <summary>
	/// Raid variant of the finish step. It disables the panels, sends the log and clears deck
	/// state, but changes state only when treasure dropped; otherwise the state stays unchanged
	/// here.
	/// </summary>
	private void FinishRaidBattle()
	{
		//ジャンルパネルのボタンを無効化
		for (var i = 0; i < m_genrePanelObj.Length; ++i)
		{
			SetEnableGenrePanelButton(i, false);
		}
		//スペシャルスキル勝利でログ送信
		if (state == State.GenreSelect || state == State.Quiz || state == State.SpecialSkill)
		{
			UpdatePvnLog(true);
		}
		//反撃無敵勝利でログ送信
		else if (!isAnswered)
		{
			UpdatePvnLog(true);
		}

		EL_Singleton<DeckManager>.GetInstance().DestroyASLabelAnimation();
		EL_Singleton<DeckManager>.GetInstance().ClearParameter();

		//FG3で死んだカードを元に戻す
		EL_Singleton<DeckManager>.GetInstance().ForceEnemyDeadRecover();

		if (EL_Singleton<EnemyManager>.GetInstance().isDropped)
		{
			EL_Singleton<EnemyManager>.GetInstance().OpenTreasureBox();
			SetState(State.EnemyTreasure);
			effectTime = 2.6f;
			return;
		}
	}

	/// <summary>
	/// A treasure drop again delays Win. Otherwise Win uses the built-in Victory animation with a
	/// fixed 2 seconds and the BattleWin jingle, played without fade skip.
	/// </summary>
	private void WinRaidBattle()
	{
		// ビルドアップアイテムドロップ
		if (EL_Singleton<EnemyManager>.GetInstance().isDropped)
		{
			EL_Singleton<EnemyManager>.GetInstance().OpenTreasureBox();
			SetState(State.EnemyTreasure);
			effectTime = 2.6f;
			return;
		}

		SetState(State.Win);
		effectTime = 2;

		Utils.DeactivateChildren(Victory, true);
		Victory.animation.Play();

		EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.BattleWin, false);

		// エネミー最大数を更新
		EL_Singleton<EnemyManager>.GetInstance().FinishBattle();
	}

	/// <summary>
	/// Selects the battle BGM again. PVN uses the boss track on the final quest step and the battle
	/// track otherwise, with intro versions where the quest defines them. Later branches also fall
	/// back to default BGMs when questData is null.
	/// </summary>
	protected void ReplayBattleBGM()
	{
		SoundManager sndMan = EL_Singleton<SoundManager>.GetInstance();
		QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();

		// A Unity object is true in a condition only while it exists, so this branch runs when
		// either PVN manager is present.
		if (EL_Singleton<PvnBattleManager>.GetInstance() || EL_Singleton<EventPvnBattleManager>.GetInstance())
		{
			QuestManager questMgr = EL_Singleton<QuestManager>.GetInstance();

			if (questMgr != null)
			{
				if (questMgr.IsFinalQuestStep())
				{
					if (questData.HasBossIntroBGM)
					{
						sndMan.PlayBGMwithIntro((SoundManager.BGM)questData.IntroBossBgmId, (SoundManager.BGM)questData.bossBgmId, questData.IntroBossBgmLength, 0f, 1.0f);
					}
					else
					{
						sndMan.PlayBgm((SoundManager.BGM)questData.bossBgmId);
					}
				}
				else
				{
					if (questData.HasBattleIntroBGM)
					{
						sndMan.PlayBGMwithIntro((SoundManager.BGM)questData.IntroBattleBgmId, (SoundManager.BGM)questData.btlBgmId, questData.IntroBattleBgmLength, 0f, 1.0f);
					}
					else
					{
						sndMan.PlayBgm((SoundManager.BGM)questData.btlBgmId);
					}
				}
			}
			else
			{
				sndMan.PlayBgm((SoundManager.BGM)questData.btlBgmId);
			}
		}
		else if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
		{
			int bgmId = questData.bgmId;
			// A set exBgmId (not -1) is kept only if it is the track playing now. For example,
			// bgmId 10 and exBgmId 12 with 12 last played plays 12; with 10 last played it plays
			// 10.
			if (questData.exBgmId != -1)
			{
				int idx = sndMan.GetLastPlayBgmIndex();
				if (idx == questData.exBgmId)
				{
					bgmId = idx;
				}
			}
			EL_Singleton<SoundManager>.GetInstance().PlayBgm((SoundManager.BGM)bgmId);
		}
		else if (EL_Singleton<QuestManager>.GetInstance().state == QuestManager.State.Boss)
		{
			if (questData != null && questData.HasBossIntroBGM)
			{
				sndMan.PlayBGMwithIntro((SoundManager.BGM)questData.IntroBossBgmId, (SoundManager.BGM)questData.bossBgmId, questData.IntroBossBgmLength, 0f, 1.0f);
			}
			else
			{
				sndMan.PlayBgm((SoundManager.BGM)(questData == null ? (int)SoundManager.BGM.BossM : questData.bossBgmId));
			}
		}
		else
		{
			if (questData != null && questData.HasBattleIntroBGM)
			{
				sndMan.PlayBGMwithIntro((SoundManager.BGM)questData.IntroBattleBgmId, (SoundManager.BGM)questData.btlBgmId, questData.IntroBattleBgmLength, 0f, 1.0f);
			}
			else
			{
				sndMan.PlayBgm((SoundManager.BGM)(questData == null ? (int)SoundManager.BGM.Battle : questData.btlBgmId));
			}
		}
		// The volume is reset after every branch, so a BGM started while faded comes back at
		// normal volume.
		EL_Singleton<SoundManager>.I.ResetCurrentBGMVolume();
	}

	/// <summary>
	/// Returns false, pausing the timer, only during RaidMemberSkillWait or Coop2PMemberSkillWait
	/// while the active special skill is one of the six listed time-related types.
	/// </summary>
	bool isActiveTimeControl()
	{
		if (state != State.RaidMemberSkillWait && state != State.Coop2PMemberSkillWait)
		{
			return true;
		}
		if (sSkillCard == null)
		{
			return true;
		}
		if (sSkillCard.param.spSkillData.type == (int)CostData.CostInfo.SkillData.Type.Time
			|| sSkillCard.param.spSkillData.type == (int)CostData.CostInfo.SkillData.Type.EnemyHpDownAndTime
			|| sSkillCard.param.spSkillData.type == (int)CostData.CostInfo.SkillData.Type.TimeMinusExpCylinderArrow
			|| sSkillCard.param.spSkillData.type == (int)CostData.CostInfo.SkillData.Type.KillSLvMax
			|| sSkillCard.param.spSkillData.type == (int)CostData.CostInfo.SkillData.Type.SLvMaxByMagia
			|| sSkillCard.param.spSkillData.type == (int)CostData.CostInfo.SkillData.Type.LimitBreakWilMemoryNumByMyGroup)
		{
			return false;
		}
		return true;
	}

	public void timeControl(QuizData quizData)
	{
		if (!isActiveTimeControl()) { return; }

		// Unscaled delta keeps the countdown independent of Time.timeScale. While answer time is
		// frozen, m_time stays the same, but the time-out check below still runs.
		float diff = Time.unscaledDeltaTime;
		float oldTime = m_time;

		// クイズ時間がストップしていない場合
		if (!IsFreezingAnswerTime) {
			m_time -= diff;			
		}

		if (GetQuizRestTime() < 0f)
		{
			QuestManager quest = EL_Singleton<QuestManager>.GetInstance();
			if (quest != null)
			{
				// On time-out, observers get -oldTime, the time that was left before this frame,
				// instead of the whole frame delta.
				quest.NotifyObserver(new EventData(EventData.Pattern.UpdateTime, -oldTime));
			}

			// The timer is clamped to zero so that the display shows 0 and does not go negative.
			m_time = 0f;
			GetTargetQuizTimeFont().Text = GetQuizRestTime().ToString("f2");

			// Defender and co-op battles hand the time-out to RaidTimeOver and skip all of the UI
			// movement below.
			if (EL_Singleton<GameManager>.GetInstance().IsDefender() || EL_Singleton<GameManager>.GetInstance().IsCoop2P())
			{
				RaidTimeOver();
				return;
			}
			if (quest != null) { quest.NotifyObserver(new EventData(EventData.Pattern.FinishAnswerBeforeCalaBuff, null)); }
			// A valid rewind awake holds back the OnAnswered and FinishAnswer notifications, so
			// observers do not see this time-out as a finished answer.
			var isValidRewind = false;
			if (EL_Singleton<DeckManager>.IsValid() && !EL_Singleton<DeckManager>.I.IsGameOver())
			{
				isValidRewind = EL_Singleton<DeckManager>.I.CheckValidRewindQuizAwake();
			}

			if (quest != null && !isValidRewind) { quest.NotifyObserver(new EventData(EventData.Pattern.OnAnswered, null));
				quest.NotifyObserver(new EventData(EventData.Pattern.FinishAnswer, null));
			}

			// These are quiz type IDs compared with GetCurrentQuizType to choose how the answer
			// window and panel slide away.
			const int TargetQuizTypeScale = 8;
			const int TargetQuizTypeQuick = 6;
			const int TargetQuizTypeBoss = 9;
			const int TargetQuizTypeAllInSurvival = 12;
			const int TargetQuizTypeAttribute = 17;
			bool isScale = GetCurrentQuizType() == TargetQuizTypeScale;
			bool isQuick = GetCurrentQuizType() == TargetQuizTypeQuick;
			bool isBoss = GetCurrentQuizType() == TargetQuizTypeBoss;
			bool isAllInSurvival = GetCurrentQuizType() == TargetQuizTypeAllInSurvival;
			bool isAttribute = GetCurrentQuizType() == TargetQuizTypeAttribute;
			float targetDelay = isScale ? 1.5f : 0.0f;
			float targetTime = isScale ? PANEL_SELECT_ACT_INTERVAL : 0.5f;
			// Default timings are a 0.5 second move with no delay to y -450. The scale type uses a
			// 1.5 second delay, PANEL_SELECT_ACT_INTERVAL, and -510 (the sum of the terms). Quick,
			// boss, survival and attribute types use -560.
			float targetOffset = isScale ? -320 - 108 - 25 - 25 - 32 : -450;

			// 天秤とクイック、ボス戦、生き残り、属性は特殊なのでわけておく
			if (isQuick || isBoss || isAllInSurvival || isAttribute) {
				targetDelay = 1.5f;
				targetTime = PANEL_SELECT_ACT_INTERVAL;
				targetOffset = -560;
			}
			bool isExceptTile = isScale || isQuick || isBoss || isAllInSurvival || isAttribute;

			// 特例処理
			bool isSpeciarPhase = !isValidRewind ? false : isExceptTile;

			if (!isSpeciarPhase)
			{
				iTween.MoveTo(AnswerWindow, iTween.Hash("isLocal", true, "y", targetOffset,
					"time", targetTime, "delay", targetDelay,
					"easetype", iTween.EaseType.easeInOutQuart, "absoluteapply", true));

				GameObject targetPanel = GetTargetUIPanel();
				iTween.MoveTo(targetPanel, iTween.Hash("isLocal", true, "y", -190,
					"time", targetTime, "delay", targetDelay,
					"easetype", iTween.EaseType.easeInOutQuart, "absoluteapply", true));
			}

			// The deck hides only for ordinary quiz types. The special types keep it visible.
			if (!isExceptTile)
			{
				EL_Singleton<DeckManager>.GetInstance().HideMove(DeckManager.DeckHideType.TimeOver, 0f, 0.5f, iTween.EaseType.easeInOutQuart);
			}
			// isTimeOver is set before OnTimeUp and the answer reactions, so both can see it.
			isTimeOver = true;

			m_question.OnTimeUp();

			if (gameMan != null && gameMan.IsSingleRaid())
			{
				// Single raid reports a wrong answer through its own reaction. Otherwise a
				// multiple quiz goes to its controller, and any other quiz goes through
				// AnswerIncorrect.
				OnSingleRaidFinishAnswerReaction(quizData, false);
			}
			else
			{
				if (m_IsMultipleQuiz && m_quizController != null)
				{
					m_quizController.OnQuickFinishAnswerReaction(quizData, false);
				}
				else
				{
					AnswerIncorrect(quizData, 120f, 0f);
				}

				//FreezingAnswer中のきるならFreezingAnswerを終了
				if (IsFreezingAnswerTime)
				{
					PlayDisableCountStopAnimation(null, false);
				}
			}
		}
		else
		{
			QuestManager quest = EL_Singleton<QuestManager>.GetInstance();
			if (quest != null)
			{
				// This still sends -diff while time is frozen, because diff is measured whatever
				// the freeze state is.
				quest.NotifyObserver(new EventData(EventData.Pattern.UpdateTime, -diff));
			}

			UpdateTimerGauge();
		}

		return;
	}

	/// <summary>
	/// Counts the time-out and selects the incorrect ID, so a raid time-out follows the
	/// wrong-answer route.
	/// </summary>
	void RaidTimeOver()
	{
		QuestManager quest = EL_Singleton<QuestManager>.GetInstance();
		if (quest != null)
		{
			quest.totalQuizTimeupNum++;
		}

		m_question.SelectIncorrectID();
	}

	private void StartCaveatTimebar()
	{
		GetTargetTimeBarHiLight().SetActive(true);
		var hilightSprite = GetTargetTimeBarHiLight().GetComponent<exSprite>();
		hilightSprite.SetSprite(hilightSprite.atlas, hilightSprite.atlas.GetIndexByName("quiz_time4"), false);
		hilightSprite.Commit();
		// ColorFrom fades the highlight in from fully transparent. For example, a limit of 3 with
		// an extension of 0.5 fades over 2.5 seconds.
		iTween.ColorFrom(GetTargetTimeBarHiLight(),
			iTween.Hash("color", new Color(1f, 1f, 1f, 0f),
						"time", m_invokeASLimitTime - m_extendASInvokeTime,
						"easetype", iTween.EaseType.easeInOutQuart, "absoluteapply", true));
	}

	private void ResetCaveatTimeBar()
	{
		// Safe to call when no highlight exists. It restores white, hides the object and stops its
		// running tween.
		GameObject hilightObj = GetTargetTimeBarHiLight();
		if (hilightObj != null)
		{
			hilightObj.GetComponent<exSprite>().color = Color.white;
			hilightObj.SetActive(false);
			iTween.Stop(hilightObj);
		}
	}

	void UpdateTimerGauge()
	{
		float fixSize = 16f;

		// The caution look switches on once, when the rest time first drops below
		// m_invokeASLimitTime. Setting timeState to Good stops it from starting again every frame.
		if (GetQuizRestTime() < m_invokeASLimitTime && timeState != TimeState.Good)
		{
			// TD対応： RWアニメを強制終了させる
			GetTargetQuizTimeGauge().StopAnswerSkillSeparatorEffect();

			timeState = TimeState.Good;
			var targetTimeBar = GetTargetTimeBar().GetComponent<exSprite>();
			targetTimeBar.SetSprite(targetTimeBar.atlas, targetTimeBar.atlas.GetIndexByName("quiz_time3"), false);
			targetTimeBar.Commit();
			StartCaveatTimebar();
		}

		GetTargetQuizTimeFont().Text = GetQuizRestTime().ToString("f2");

		// Bar X scale is rest / DefaultQuizTime × 300/16. For example, 5 s left of 10 gives 9.375.
		// Exalted-supporter quizzes use 284/16 instead, which is 17.75 at full time.
		Vector3 scale = new Vector3(GetQuizRestTime() / DefaultQuizTime * (300f / fixSize), 1f, 1f);
		if (IsExAwakeSupporterQuiz())
		{
			scale = new Vector3(GetQuizRestTime() / DefaultQuizTime * (284f / fixSize), 1f, 1f);
		}
		GetTargetTimeBar().transform.localScale = scale;
		GetTargetTimeBarHiLight().transform.localScale = scale;
	}

	private void DelegatePvnBattleLogSent(RewardData _data, UserStatusData _usd, PvnUserResultData _purd, ArrayList _list)
	{
	}

	private void DelegateBattleLogSent(RewardData questRewardData, RewardData stageRewardData, RewardData areaRewardData, RewardData treasureRewardData, UserStatusData userStatuasData)
	{
	}
	private void SetupTurnStart(bool _isResume = false)
	{
		// Starts a turn. It resets the legend-mode state, brings the answer window back, resets
		// the camera, removes the previous question and hides the locked panels. It then chooses
		// TurnStart or a higher-priority enemy state.
		m_legendModeState = 0;
		if (pos_AnswerWindow.y != transform.localPosition.y)
		{
			iTween.MoveTo(AnswerWindow, iTween.Hash("y", pos_AnswerWindow.y, "time", 0.5f, 
									 "isLocal", true,"easetype", 
									 iTween.EaseType.easeInOutQuart, 
									 "absoluteapply", true));
			// The counter matches the 0.5 second move time, or is 0 when no move is needed.
			_counter = 0.5f;
		}
		else
		{
			_counter = 0f;
		}

		if (gameMan.IsDefender() || gameMan.IsSingle3dBattle())
		{
			PlayCameraToDefaultRaid();
		}
		else if (IsPlayMassiveRaidHelperAttack)
		{
			//カメラ移動入り：攻撃 → ステートリバートターン の時にカメラ移動が入るので、ここのカメラアニメをいれない
			m_isPlayMassiveRaidHelperAttack = false;
		}
		else
		{
			PlayCameraToDefault();
		}
		EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.GenreSelect, 0f);

		if (m_question != null)
		{
			Destroy(m_question.gameObject);
			m_question = null;
		}
		Panel.gameObject.SetActive(false);//ロックされたジャンルパネル(バージョン3.2.15までのリフレクションのやつ)
		if (Panel_ExAwSpt != null)
		{
			Panel_ExAwSpt.SetActive(false);//ロックされたジャンルパネル(バージョン3.3.0以降の加護勲章サポーターのやつ)
		}
		//加護勲章サポーター発動条件リセット
		ExAwakeSupporter exWpt = EL_Singleton<DeckManager>.GetInstance().GetExAwakeSupporter();
		if (exWpt != null)
		{
			exWpt.ResetAllConditionSuccessFlag();
		}

		// TurnStart is set first and may be replaced below, in priority order: a panicking enemy,
		// then a preemptive attack, then angry mode.
		SetState(State.TurnStart);
		m_isRaidStateChange = false;

		EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();

		// パニックアタック演出中
		if (enemyMgr.GetNotYetActionPanicEnemy() != null)
		{
			SetState(State.EnemyPanic);
			m_IsEnemySetupTurn = true;
		}
		// 先制攻撃
		else if (enemyMgr.IsPreemptiveAttack())
		{
			SetState(State.PrePreemptiveAttack);
			effectTime = 0f;
		}
		else if (enemyMgr.CheckAngryModeTiming())
		{
			enemyMgr.SetupAngryMode();
			// Angry mode records TurnStart as the state it came from.
			state_backup = State.TurnStart;
			SetState(State.Angry);
		}
	}

	private void ShowPreemptiveAttackNotification()
	{
		// Spawns the preemptive-attack window at y 2200, fills in the localized text and destroys
		// the text object after 1.5 seconds.
		GameObject prefab = Instantiate(
						Resources.Load("Prefabs/Battle/Effect/PreemptiveAttackWindow"))
						as GameObject;
		prefab.transform.position = new Vector3(0, 2200, 0);
		var text = prefab.GetComponentInChildren<SysFontText>();
		text.Text = GameString.GetString("ENEMY_PREEMPTIVE_ATTACK");
		Destroy(text.gameObject, 1.5f);
	}

	private Camera PlayCameraToDefault()
	{
		GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
		EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();
		Camera battleCamera = gameMgr.BattleCamera;

		float endPosZ = 0;
		// The end Z depends on whether an extension enemy is present. Position and rotation both
		// tween back to the origin over 0.5 seconds.
		endPosZ = !enemyMgr.IsExtensionEnemy() ? ENCOUNT_CAMERA_END_POS_Z : ENCOUNT_CAMERA_END_POS_Z_EX;
		iTween.MoveTo(battleCamera.gameObject, iTween.Hash(
			"x", 0,
			"y", 0,
			"z", endPosZ,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeInOutQuart,
			"absoluteapply", true));
		iTween.RotateTo(battleCamera.gameObject, iTween.Hash(
			"x", 0f,
			"y", 0f,
			"z", 0f,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeInOutQuart,
			"absoluteapply", true));
		return battleCamera;
	}

	private void PlayCameraToDefaultRaid()
	{
		// The raid camera blends to its default motion over PANEL_SELECT_ACT_INTERVAL.
		m_raidCameraController.Play(BTLCAMERA_MOTIONID.Default, true, CameraAnimationCtrl.BlendType.EasingStart, PANEL_SELECT_ACT_INTERVAL, null);
	}

	/// <summary>
	/// 反撃エントリー
	/// </summary>
	/// <param name="notUpdateBuff">状態異常の計算や表示をしない</param>
	public void SetupPreGenreEntry(bool notUpdateBuff = false)
	{
		// With the trigger set, genre entry waits for a chain of callbacks: battle-start awake,
		// then PreFirstGenreEntryWait, then legend mode, then SetupGenreEntry. Without the trigger
		// it starts right away.
		if (IsPreGenreEntryTrigger)
		{
			DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
			SetState(State.PreFirstGenreEntry);
			deckMgr.SetupBattleStartAwake(() =>
			{
				SetState(State.PreFirstGenreEntryWait);
				deckMgr.SetupLegendMode(() => { SetupGenreEntry(notUpdateBuff); });
			});
		}
		else
		{
			SetupGenreEntry(notUpdateBuff);
		}
		// m_preGenreEntryTrigger is set on both paths, immediately, before any callback has fired.
		m_preGenreEntryTrigger = true;

		// Linking-panel setup runs at once and does not wait for the callback chain above.
		if (IsLinkingPanelMode())
		{
			SetupLinkingPanelMode();
		}
	}

	Vector3 GetGenrePanelOffset()
	{
		// The offset is always zero, so panels go exactly to GENRE_START_POS_ARRAY.
		return Vector3.zero;
	}

	public void SetGenrePanelInitPos()
	{
		Vector3 offset = GetGenrePanelOffset();
		// Assumes at least four panels. Each panel's tweens, child tweens included, are stopped
		// first so that a running move cannot overwrite the new position.
		for (int i = 0; i < 4; ++i)
		{
			GameObject panel = m_genrePanelObj[i];
			iTween.Stop(panel.gameObject, true);
			panel.transform.position = GENRE_START_POS_ARRAY[i] + offset;
		}
	}
	public void AnswerWindowEscape()
	{
		// A relative move of 800 units down, which adds up if called more than once.
		AnswerWindow.transform.localPosition += new Vector3(0f, -800f, 0f);
	}
}
