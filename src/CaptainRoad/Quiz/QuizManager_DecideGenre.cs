/*
 * Handles a player's choice of a genre panel and what follows from it, and also opens the
 * special-skill confirmation dialog and reacts to a wrong answer. A press first passes a long
 * chain of input guards. The button name then becomes a panel index, and DecideGenre marks that
 * quiz as selected, takes it off the quiz stack, advances the quiz and panel controllers, resets
 * the answer visuals and notifies QuestManager. The panel's move tween ends in OnGenreMoved, which
 * shrinks the panel; OnGenreMoved2 then returns the state to Init. A wrong answer either starts
 * the rewind flow or plays the miss effects, halves the chain unless it is protected, and writes
 * the logs.
 */
using UnityEngine;
using System.Collections.Generic;
public partial class QuizManager : EL_Singleton<QuizManager>
{
	/// <summary>
	/// Returns the attribute of the quiz shown on panel index, or -1 when that slot or its data is
	/// null; callers must pass an index that exists in quizInfoList.
	/// </summary>
	public int GetGenreAttr(int index)
	{
		if (quizInfoList[index] == null) {
			return -1;
		}
		if (quizInfoList[index].data == null) {
			return -1;
		}
		
		return quizInfoList[index].data.attr;
	}
	
	/// <summary>
	/// ジャンルパネルの押されたときの処理
	/// </summary>
	/// <param description="button">EX key_button.</param>
	private void OnGenrePressed(EX2D_Button button)
	{
		// The press is ignored unless the state is GenreSelect, no saver is arriving, no enemy
		// attack is running or resuming, and every deck card is idle.
		if (state != State.GenreSelect ||
		    EL_Singleton<DeckManager>.GetInstance().IsSaverArrive() ||
		    EL_Singleton<EnemyManager>.GetInstance().IsAttacking() ||
                EL_Singleton<EnemyManager>.GetInstance().IsResumeAttacking() ||
		    !EL_Singleton<DeckManager>.GetInstance().IsAllIdle())
		{
			return ;
		}

        //強制待機発動中は押せない
        if (EL_Singleton<EnemyPassiveManager>.I.PassiveFlag)
        {
            return;
        }


        //反射が適用されていると一切押せない。
        if(EL_Singleton<DeckManager>.GetInstance().HasReflection())
        {
           return ;
        }

		//3Dチュートリアルは怒りモードに遷移した際、OIが消える。
		//当たり判定がなくなるため、tap時checkにかかりスタンバトルが止まるのを回避する。
		if( !EL_Singleton<EnemyManager>.GetInstance().IsFinishAngryProcess()) {
			return;
		}

		//怒りモード遷移した且つ甘え攻撃の時に押せなくする
		if ( EL_Singleton<EnemyManager>.GetInstance().IsDeathAfterAttacking() ) {
			return;
		}

		
		//スタンバトルでは敵非待機(アニメ再生中)のみ、レイドバトルでは全て待機(ガードアニメ待機を含む) 又は Skipスキル実行中か演出実行中のみ押下可能
		if ( !EL_Singleton<EnemyManager>.GetInstance().IsIdleOrDisableAll() && !gameMan.IsDefender() && !gameMan.IsSingle3dBattle() ) {
			return;
		}

		//レイドバトルの防衛では現在のハンター選択権の取得が必要。
		if ( EL_Singleton<GameManager>.GetInstance().IsDefender() && !CheckSelectorMyself() )
		{
			return;
		}

		//協力プレイ時に選択権が無いので処理させない
		if ( EL_Singleton<GameManager>.GetInstance().IsCoop2P() && !CheckSelectorMyself_Coop2P() )
		{
			return;
		}

		//チュートリアル対策
		if( gameMan.IsSingle3dBattle() && !EnableGenrePress() )
		{
			return;
		}
		
		// index starts at 0, so a button named anything other than Genre1 to Genre4 selects the
		// first panel; for example, "Genre3" gives 2.
		int index = 0;
		switch(button.name)
		{
			case "Genre1":
			{
				index = 0;
				break;
			}
			case "Genre2":
			{
				index = 1;
				break;
			}
			case "Genre3":
			{
				index = 2;
				break;
			}
			case "Genre4":
			{
				index = 3;
				break;
			}
		}

		DecideGenre(index);
	}

	/// <summary>
	/// Returns true when the caller must stop: the enemy is finished, all raid enemies are dead, or
	/// the co-op enemy is dead. Otherwise it broadcasts the choice when this player is the
	/// selector, closes the emote or com UI, and returns false. The multiple-quiz stick refresh
	/// runs first, even on an early return.
	/// </summary>
	private bool DecideGenrePreCommonExec(int index)
	{
		//多色クイズの場合予想として処理させない
		m_panelController.RefreshMultipleQuizStickInfo();
		
		if( EL_Singleton<EnemyManager>.GetInstance().IsFinish() )
		{
			return true;
		}
		
		if ( gameMan.IsDefender() ) {
			if ( EL_Singleton<EnemyManager>.I.IsRaidEnemyAllDeath() ) {
				return true;
			}
			
			if ( CheckSelectorMyself() ) {
				// Only the selector sends the index over the socket; other players go on locally
				// without sending anything.
				m_webSocket.SendGenreSelect(index);
			}
			
			((RaidBattleUI)m_raidUI).ForceCloseEmo();
		}
		else if( gameMan.IsCoop2P() )
		{
			if ( EL_Singleton<EnemyManager>.GetInstance().IsDead() )
			{
				return true;
			}
			
			if ( CheckSelectorMyself_Coop2P() )
			{
				m_coop2PWebSocket.SendGenreSelect(index);
			}
			
			m_coop2PUI.GetCoop2PComCtrl().ForceClose();
		}
		
		return false;
	}
	
	/// <summary>
	/// Sets currentQuiz to the chosen panel's data and drops it from quizStack, and in co-op also
	/// from Coop2PManager's stack. This must run before the quest notifications and OnGenreMoved,
	/// which read currentQuiz.
	/// </summary>
	private void DecideGenreRemoveQuizStack(int index)
	{
		currentQuiz = quizInfoList[index].data;

		quizStack.Remove(currentQuiz);
		
		if( gameMan.IsCoop2P() )
		{
			EL_Singleton<Coop2PManager>.GetInstance().RemoveQuizStack( currentQuiz );
		}
	}
	
	/// <summary>
	/// Only in tournaments: closes the clear window, using EventPvnBattleManager in HIGH_QUIZ mode
	/// and PvnBattleManager in every other mode. Each call is skipped when that manager has no
	/// instance.
	/// </summary>
	private void DecideGenreTournamentExec()
	{
		if (EL_Singleton<GameManager>.GetInstance().IsTournament()) 
		{
			GameManager.PVN_EX_MODE mode = EL_Singleton<GameManager>.GetInstance().GetPvnExMode();
			switch (mode)
			{
				case GameManager.PVN_EX_MODE.HIGH_QUIZ:
				{
					if (EventPvnBattleManager.GetInstance() != null)
					{
						EL_Singleton<EventPvnBattleManager>.GetInstance().CloseClearWindow();
					}
				} break;
				default:
				{
					if (PvnBattleManager.GetInstance() != null)
					{
						EL_Singleton<PvnBattleManager>.GetInstance().CloseClearWindow();
					}
				} break;
			}
		}
	}

	public void PanelBomberClearStickInfoAndEffect()
	{
		// Stick info is cleared only after PanelBomberGenrePanelRemove has set m_afterPanelBomber.
		if (m_afterPanelBomber) {
			m_panelController.ClearCurrentStickInfoAndEffect();
		}
	}
	
	public void RemoveSpecialPanelEffect()
	{
		// quizInfoList is indexed with the same i as m_genrePanel, so it needs at least as many
		// entries; panels whose slot has no data are skipped.
		for(int i = 0; i < m_genrePanel.Length; i++) {
			if( quizInfoList[i].data != null ) {
				m_genrePanel[i].RequestStopSpecialPanelEffect();
			}
		}
	}
	
	/// <summary>
	/// A reduced form of DecideGenre for the panel bomber. It does not switch to GenreMove and does
	/// not increment QuizNum, it passes true to the quiz controller, and it clears isNew only on
	/// the target panel. Raid defense and co-op do nothing here.
	/// </summary>
	public void PanelBomberGenrePanelRemove(int index)
	{
		m_afterPanelBomber = true;
		if (gameMan.IsSingleRaid()) 
		{
			SingleRaidPanelBomberGenrePanelRemove(index);
		}
		else if ( gameMan.IsDefender() || gameMan.IsCoop2P() ) 
		{
			//予想のみとなり実行れない場合は何もしない。
		}
		else
		{
			quizInfoList[index].isNew = false;
			if ( DecideGenrePreCommonExec(index) ) { return; }

			quizInfoList[index].data.state = QuizData.State.Selected;
			DecideGenreRemoveQuizStack(index);
			m_quizController.DecideGenreProgress(index, true);
			
			// A single quiz plays the sweep effect on the panel; a multiple quiz instead records
			// the index as the first selected panel, together with its stick group.
			if (!m_IsMultipleQuiz)
			{
				PlaySphereFlash(index);
			}
			else
			{
				m_selectPanelIndexList[0] = index;
				m_selectStickGroup = GetStickGroup(index);
			}
			
			Utils.DeactivateChildren(Collect, false);
			Utils.DeactivateChildren(InCollect, false);
			DecideGenreTournamentExec();
			RemoveSpecialPanelEffect();
		}
	}

	/// <summary>
	/// ジャンルを決定する
	/// </summary>
	/// <param description="index">Index.</param>
	public void DecideGenre(int index)
	{
		// Single raid has its own path; every other mode runs the common checks and then the full
		// selection sequence below.
		if (gameMan.IsSingleRaid()) 
		{
			SingleRaidDecideGenre(index);
		}
		else
		{
			// isNew is cleared on every panel before the common checks, so it stays cleared even
			// when those checks end the call.
			foreach( QuizInfo info in quizInfoList )
			{
				info.isNew = false;
			}
			
			if ( DecideGenrePreCommonExec(index) ) { return; }
			
			// The state moves to GenreMove before the quiz is marked Selected and removed from the
			// stack.
			SetState(State.GenreMove);
			quizInfoList[index].data.state = QuizData.State.Selected;
			DecideGenreRemoveQuizStack(index);
			// QuizNum counts decided genres and is incremented only on this path, not by the panel
			// bomber.
			++QuizNum;
			
			m_quizController.DecideGenreProgress(index, false);
			m_panelController.DecideGenreProgress(index);
			
			Utils.DeactivateChildren(Collect, false);
			Utils.DeactivateChildren(InCollect, false);
			
			for(int i = 0; i < AnswerMessage.Length; ++i)
			{
				Utils.DeactivateChildren(AnswerMessage[i], false);
			}
			
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Power);
			
			// For an ex-awake-supporter quiz, the pressed panel's OnPress child is shown and, when
			// AnswerWindow exists, reparented under it. Every step is null-checked and
			// bounds-checked against m_bundlePanel.
			if(IsExAwakeSupporterQuiz() && (m_bundlePanel != null) && (m_bundlePanel.Length > index) && (m_bundlePanel[index] != null))
			{
				Transform onPress = m_bundlePanel[index].transform.Find("OnPress");
				
				if(onPress != null)
				{
					onPress.gameObject.SetActive(true);
					
					if(AnswerWindow != null)
					{
						onPress.parent = AnswerWindow.transform;
					}
				}
			}
			
			if(AnswerWindow_ExAwSpt != null)
			{
				if(IsExAwakeSupporterQuiz())
				{
					AnswerWindow_ExAwSpt.gameObject.SetActive(true);
					// The window starts fully transparent and fades in from 0 to 1 over
					// PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION through
					// OnUpdateAnswerWindowExAwSptColorTween. iTween.Stop cancels any earlier tween
					// on the same object first.
					AnswerWindow_ExAwSpt.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
					AnswerWindow_ExAwSpt.Commit();
					iTween.Stop(AnswerWindow_ExAwSpt.gameObject);
					iTween.ValueTo(AnswerWindow_ExAwSpt.gameObject, iTween.Hash("from", 0.0f,
																				"to", 1.0f,
																				"time", PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION,
																				"onupdate", "OnUpdateAnswerWindowExAwSptColorTween",
																				"onupdatetarget", this.gameObject,
																				"absoluteapply", true));
				}
				else
				{
					AnswerWindow_ExAwSpt.gameObject.SetActive(false);
				}
			}
	
			DecideGenreTournamentExec();
			EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();
			EL_Singleton<EnemyManager>.GetInstance().DeleteTargetEffect();
			
			// The SelectGenrePanel notification carries the currentQuiz set just above; the
			// quiz-submission and PvN log backups are taken afterwards.
			QuestManager qm = EL_Singleton<QuestManager>.GetInstance();
			if (qm != null) {
				qm.NotifyObserver(new EventData(EventData.Pattern.SelectGenrePanel, currentQuiz));
			}
			
			if (qm != null) {
				qm.MakeBackupQuizSubmissionData();
			}
			
			if (PlayersStatus.IsValid()) {
				PlayersStatus.I.MakeBackupUserPvnLogData();
			}
		}
	}
	
	/// <summary>
	/// attr is read as bit flags: 1, 2, 4, 8 and 16 give the suffix letters R, B, Y, D and L, and
	/// combinations add them in that order. For example, 5 = 1|4 gives MagicColorRY. Any value not
	/// listed, such as 0 or 11, falls back to MagicColorR.
	/// </summary>
	private string GetMagicCircleAnimName(int attr)
	{
		switch(attr)
		{
		case 1:
			return "MagicColorR";
		case 2:
			return "MagicColorB";
		case 4:
			return "MagicColorY";
		case 8:
			return "MagicColorD";
		case 16:
			return "MagicColorL";
		case 3:
			return "MagicColorRB";
		case 5:
			return "MagicColorRY";
		case 9:
			return "MagicColorRD";
		case 17:
			return "MagicColorRL";
		case 6:
			return "MagicColorBY";
		case 10:
			return "MagicColorBD";
		case 18:
			return "MagicColorBL";
		case 12:
			return "MagicColorYD";
		case 20:
			return "MagicColorYL";
		case 7:
			return "MagicColorRBY";
		case 15:
			return "MagicColorRBYD";
		case 31:
			return "MagicColorRBYDL";
		default:
			return "MagicColorR";
		}
	}
	
	/// <summary>
	/// Loads and instantiates the sweep prefab on every call, then parents it to the panel at a
	/// fixed local offset.
	/// </summary>
	private void PlaySphereFlash(int index)
	{
		GameObject flash = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/PanelSweep"));
		flash.transform.parent = m_genrePanelObj[index].gameObject.transform;
		flash.transform.localPosition = new Vector3(-52.75f, 0, -10);
	}
	
	/// <summary>
	/// The tween callback registers the genre line at the panel position shifted 60 units left and
	/// sends SelectGenrePanelMoved. It then scales the panel to zero over 0.5 s, and OnGenreMoved2
	/// runs when that finishes.
	/// </summary>
	void OnGenreMoved(GameObject obj)
	{
		if (currentQuiz != null)
		{	
			// ジャンルラインの登録
			EL_Singleton<DeckManager>.GetInstance().SetGenreLine(currentQuiz.attr, obj.transform.position + new Vector3(-60, 0, 0));
		}
		
		QuestManager qm = EL_Singleton<QuestManager>.GetInstance ();
		if (qm != null) {
			qm.NotifyObserver (new EventData (EventData.Pattern.SelectGenrePanelMoved, currentQuiz));
		}
		
		iTween.ScaleTo(obj.gameObject , iTween.Hash
		               (
		               	"islocal"			, true,
		               	"scale"				, Vector3.zero,
		               	"time"				, 0.5f,
		               	"oncomplete"		, "OnGenreMoved2",
		               	"oncompletetarget"	, this.gameObject,
		               	"easetype"			, iTween.EaseType.easeInOutQuart,
						"absoluteapply"		, true,
						"absolutecomplete"	, true
		   		));
	}
	
	public void OnGenreMoved2()
	{
		// A GameOver reached during the shrink tween is kept; any other state returns to Init.
		if( this.state != State.GameOver )
		{
			SetState(State.Init);
		}
	}
	
	/// <summary>
	/// Typewriter update: the tween value is truncated and capped at the text length so that
	/// Substring stays in range; for example, 7.8 shows the first 7 characters.
	/// </summary>
	void OnUpdate (float val) {
		cnt = (int)val ;
		cnt = Mathf.Min(cnt,QuestionText.Length);
		this.GetTargetQuizSysFont().Text = QuestionText.Substring(0 , cnt);
	}

	/// <summary>
	/// スペシャル技使用確認ダイアログを開く
	/// </summary>
	/// <param name="_card">対象カード</param>
	/// <param name="rarity">レアリティ</param>
	/// <param name="playSE">決定SEを鳴らすかどうか</param>
	public void OpenSpecialSkillDialog(Card _card, int rarity, bool playSE)
	{
		// A dead enemy closes any special-skill dialog and opens nothing.
		if (EL_Singleton<EnemyManager>.I.IsDead())
		{
			SSDialogClose();
			return;
		}

		// コピー元のスキル
		SkillData copyInvokerSkill = null;
		// For a copy-action card, a positive last-executed skill id means the card's own skill is
		// kept as copyInvokerSkill and the card's skill is switched to the last executed one. An
		// id of 0 or less shows an OK dialog saying there is nothing to copy yet.
		if (_card.IsCopyActionSkill())
		{
			_card.param.ResetTemporarySpSkillData();
			PlayersStatus ps = EL_Singleton<PlayersStatus>.GetInstance();
			int lastSkillId = ps.GetLastExecSpSkillID();
			long lastUserCardId = ps.GetLastExecSpSkillUserCardID();
			if (lastSkillId > 0)
			{
				copyInvokerSkill = _card.GetSpSkillData();
				EL_Singleton<DeckManager>.GetInstance().SwitchSpSkillData(_card, lastSkillId, lastUserCardId);
			}
			else
			{
				// コピーできるスキルがまだ無い
				state_backup = state;
				SetState(State.SpecialSkillDialog);
				GameObject copyDialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
				copyDialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
				copyDialog.transform.localPosition = DialogPosition;
				DialogManager dmgr = EL_Singleton<DialogManager>.GetInstance();
				dmgr.SetOnCloseCompleteDelegate(new System.Action<int>(DelegateClosedSSkillInfoDialog));
				dmgr.SetAutoDestroy(true);
				dmgr.SetDialogInfo(DialogManager.TYPE_OK, _card.GetSpSkillData().name, GameString.GetString("SPECIAL_SKILL_DISABLE_COPYACTION"), _card.param.IsAdSSActiveFlag, true, _card, m_showCardHp);
				return;
			}
		}

		SkillData spSkill = _card.GetSpSkillData();
		// A skill with chargeTurn above 0 counts as a charge skill: it skips the turn restriction
		// and is treated as available.
		bool isChargeSkill = 0 < spSkill.chargeTurn;

		// 自分の選択ターンではない
		if ((EL_Singleton<GameManager>.GetInstance().IsDefender() && !CheckSelectorMyself())
			|| (EL_Singleton<GameManager>.GetInstance().IsCoop2P() && !CheckSelectorMyself_Coop2P()))
		{
			if (!isChargeSkill)
			{
				if (!SkillData.CanUseRaidOtherPlayerTurn(spSkill))
				{
					state_backup = state;
					SetState(State.SpecialSkillDialog);
					GameObject waitDialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
					waitDialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
					waitDialog.transform.localPosition = DialogPosition;
					EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(new System.Action<int>(DelegateClosedSSkillInfoDialog));
					EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, spSkill.name, spSkill.text + "\n" + GameString.GetString("RAID_BATTLE_SS_WAIT_MY_TURN"), _card.param != null && _card.param.IsAdSSActiveFlag, true, _card, m_showCardHp);
					_card.param.ResetTemporarySpSkillData();
					return;
				}

				if (EL_Singleton<GameManager>.GetInstance().IsDefender())
				{
					m_raidBattleTurnList.ShowWaitDialog(false);
				}
			}
		}

		sSkillCard = _card;
		state_backup = state;
		SetState(State.SpecialSkillDialog);
		GameObject skillDialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		skillDialog.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		skillDialog.transform.localPosition = DialogPosition;
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(new System.Action<int>(DelegateClosedSSkillDialog));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);

		isSpSkillAvailable = false;
		bool isSpSkillAnswerDisable = false;
		SkillData.Type skillType = sSkillCard.GetSpecialSkillType();
		SkillData spSkillData = sSkillCard.param.spSkillData;
		// Availability is computed in two stages, first from the backed-up state and skill type,
		// then from IsSpSkillAvailable for non-charge skills, and each stage is given the previous
		// result.
		isSpSkillAvailable = IsSpSkillAvailableByStateBackupAndSkillType(spSkillData, skillType, isSpSkillAvailable);

		// An answer-type skill opened during State.Quiz is marked unusable when
		// IsValidSpecialSkillAnswer fails; only the not-available dialog uses this flag.
		if (state_backup == State.Quiz && skillType == SkillData.Type.Answer && !IsValidSpecialSkillAnswer())
		{
			isSpSkillAnswerDisable = true;
		}

		if (isChargeSkill)
		{
			isSpSkillAvailable = true;
		}
		else
		{
			isSpSkillAvailable = IsSpSkillAvailable(sSkillCard, spSkillData, skillType, isSpSkillAvailable);
		}

		bool isOpened = false;
		if (isSpSkillAvailable)
		{
			string skillName = spSkillData.name;
			string skillText = spSkillData.text;
			if (copyInvokerSkill != null)
			{
				skillName = copyInvokerSkill.name;
			}

			// 上位スペシャル技発動までの残り回答数
			int restAnswerNum = 0;
			// Rarity 11 cards have an advanced skill. restAnswerNum is its timing minus
			// currentSPTurn; for example, a timing of 5 at turn 3 leaves 2 answers, which fill the
			// SPECIAL_SKILL_DISABLE_ANSWER_NUM text.
			if (rarity == 11)
			{
				restAnswerNum = (int)sSkillCard.param.m_advancedSpSkillData.timing - (int)sSkillCard.param.currentSPTurn;
			}

			string message = skillText + "\n" + GameString.GetString("SPECIAL_SKILL_USE");
			// Rarity below 11 uses the basic dialog. Rarity 11 with answers still remaining adds
			// the advanced skill text and count, unless the skill was copied. Every other case
			// uses the same call as the copied case.
			if (rarity < 11)
			{
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, skillName, message, false, true, _card, m_showCardHp);
			}
			else if (rarity == 11 && restAnswerNum > 0)
			{
				if (copyInvokerSkill != null)
				{
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, skillName, message, true, true, _card, m_showCardHp);
				}
				else
				{
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, skillName, message, sSkillCard.param.m_advancedSpSkillData.text + "\n" + string.Format(GameString.GetString("SPECIAL_SKILL_DISABLE_ANSWER_NUM"), restAnswerNum), 1, _card, m_showCardHp);
				}
			}
			else
			{
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, skillName, message, true, true, _card, m_showCardHp);
			}
			isOpened = true;
		}
		else
		{
			isOpened = OpenSkillNotActiveDialog(_card, copyInvokerSkill, skillType, rarity, spSkillData, isSpSkillAnswerDisable);
		}

		// The Decide sound plays only if a dialog was actually set and the caller asked for it.
		if (isOpened && playSE)
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
		}
	}

	/// <summary>
	/// スペシャル技が使用できない場合のダイアログを設定する
	/// </summary>
	/// <returns>ダイアログを設定したかどうか</returns>
	private bool OpenSkillNotActiveDialog(Card _card, SkillData copyInvokerSkill, SkillData.Type skill_type, int rarity, SkillData spSkillData, bool isSpSkillAnswerDisable)
	{
		// Maps the skill type to a reason text and returns true when a dialog is set. Types not
		// listed set nothing and return false. A blocked answer skill sets its own dialog and
		// leaves reason empty, so the shared dialog block below is skipped.
		bool isOpened = false;
		string reason = string.Empty;

		switch (skill_type)
		{
		case SkillData.Type.ChangeAttribute:
		case SkillData.Type.ShufflePanel:
		case SkillData.Type.UnifiedSpecialPanel:
		case SkillData.Type.SingleAttrSpecialPanel:
		case SkillData.Type.MultiAttrSpecialPanel:
		case SkillData.Type.SpecialPanel:
		case SkillData.Type.AttrShufflePanel:
		case SkillData.Type.MultipleQuiz:
		case SkillData.Type.PanelBomber:
			reason = GameString.GetString("SPECIAL_SKILL_DISABLE_GENRE");
			isOpened = true;
			break;
		case SkillData.Type.Answer:
			if (isSpSkillAnswerDisable)
			{
				// クイズ形式ごとの使用不可メッセージ
				int quizType = GetCurrentQuizType();
				string message = GameString.GetString("SPECIAL_SKILL_DISABLE_QUIZ_ANSWER");
				// Quiz types 5 and 17 replace the default answer-disabled message with their own
				// texts.
				switch (quizType)
				{
				case 5:
					message = GameString.GetString("SPECIAL_SKILL_DISABLE");
					break;
				case 17:
					message = GameString.GetString("SPECIAL_SKILL_DISABLE_QUIZ_ANSWER_UNSUPPORTED");
					break;
				}
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, sSkillCard.param.spSkillData.name, message, false, true, _card, m_showCardHp);
			}
			else
			{
				reason = GameString.GetString("SPECIAL_SKILL_DISABLE_QUIZ");
			}
			isOpened = true;
			break;
		case SkillData.Type.Slowly:
			if (EL_Singleton<EnemyManager>.GetInstance().IsValidSlowly())
			{
				reason = GameString.GetString("SPECIAL_SKILL_DISABLE_SLOWLY_TARGET_ONE");
			}
			else
			{
				reason = GameString.GetString("SPECIAL_SKILL_DISABLE_SLOWLY");
			}
			isOpened = true;
			break;
		case SkillData.Type.Resurrection:
			reason = GameString.GetString("SPECIAL_SKILL_DISABLE_RESURRECTION");
			isOpened = true;
			break;
		case SkillData.Type.SingleAttrBerserk:
		case SkillData.Type.Haste:
		case SkillData.Type.Reraise:
		case SkillData.Type.Berserk:
		case SkillData.Type.SingleAttrPowerUp:
			reason = GameString.GetString("SPECIAL_SKILL_DISABLE_RERAISE");
			isOpened = true;
			break;
		case SkillData.Type.Dispel:
			// The outcome of the dispel availability check, called with true, decides which of the
			// two messages is shown.
			if (IsSpSkillAvailableByStateBackupAndSkillTypeDispel(spSkillData, true))
			{
				reason = GameString.GetString("SPECIAL_SKILL_DISABLE_DISPEL");
			}
			else
			{
				reason = GameString.GetString("SPECIAL_SKILL_DISPEL_SUPPRESS");
			}
			isOpened = true;
			break;
		case SkillData.Type.BreakAttack:
			reason = GameString.GetString("SPECIAL_SKILL_DISPEL_SUPPRESS");
			isOpened = true;
			break;
		case SkillData.Type.ChargeAndDelay:
			reason = GameString.GetString("SPECIAL_SKILL_DISABLE_CHARGEANDDELAY");
			isOpened = true;
			break;
		case SkillData.Type.DeathWarrant:
			if (EL_Singleton<EnemyManager>.GetInstance().IsValidDeathWarrant(spSkillData))
			{
				reason = GameString.GetString("SPECIAL_SKILL_DISABLE_SLOWLY_TARGET_ONE");
			}
			else
			{
				reason = GameString.GetString("SPECIAL_SKILL_DISABLE_SLOWLY");
			}
			isOpened = true;
			break;
		case SkillData.Type.TimeBom:
			if (EL_Singleton<EnemyManager>.GetInstance().IsValidTimeBom(spSkillData))
			{
				reason = GameString.GetString("SPECIAL_SKILL_DISABLE_SLOWLY_TARGET_ONE");
			}
			else
			{
				reason = GameString.GetString("SPECIAL_SKILL_DISABLE_SLOWLY");
			}
			isOpened = true;
			break;
		}

		if (!string.IsNullOrEmpty(reason))
		{
			// 上位スペシャル技発動までの残り回答数
			int restAnswerNum = 0;
			if (rarity == 11)
			{
				restAnswerNum = (int)sSkillCard.param.m_advancedSpSkillData.timing - (int)sSkillCard.param.currentSPTurn;
			}
			// Once the charge is complete and the charged advanced flag is active, the remaining
			// count is forced to 0, so the last dialog variant is used.
			if (sSkillCard.param.isChargeComplete && sSkillCard.param.isChargeAdSSActiveFlag)
			{
				restAnswerNum = 0;
			}

			string message = spSkillData.text + "\n" + reason;
			if (rarity < 11)
			{
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, sSkillCard.param.spSkillData.name, message, false, true, _card, m_showCardHp);
			}
			else if (rarity == 11 && restAnswerNum > 0)
			{
				if (copyInvokerSkill != null)
				{
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, copyInvokerSkill.name, message, true, true, _card, m_showCardHp);
				}
				else
				{
					EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, sSkillCard.param.spSkillData.name, message, sSkillCard.param.m_advancedSpSkillData.text + "\n" + string.Format(GameString.GetString("SPECIAL_SKILL_DISABLE_ANSWER_NUM"), restAnswerNum), 0, _card, m_showCardHp);
				}
			}
			else
			{
				EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, sSkillCard.param.spSkillData.name, message, true, true, _card, m_showCardHp);
			}
		}

		return isOpened;
	}
	
	/// <summary>
	/// StateをIncorrectに変える
	/// コンポーネントを外したりしていい感じにしたいけどとりあえず関数にまとめただけにする
	/// </summary>
	/// <param name="quizData">書き込むQuizData</param>
	/// <param name="collect_y">コレクト画像の表示位置のy座標</param>
	/// <param name="maru_delay">丸画像の表示遅延</param>
	private void AnswerIncorrect(QuizData quizData, float collect_y, float maru_delay)
	{
		// Single raid has its own incorrect-answer handling.
		if (this.gameMan != null && gameMan.IsSingleRaid())
		{
			SingleRaidAnswerIncorrect(quizData, collect_y, maru_delay);
		}
		else
		{
			// 振り直し効果が存在し、発動すべき状況の場合、通常の不正解時演出とは別の演出を再生状態に移行する
			bool checkRewindQuizAwake = false;
			// The rewind effect is checked only while the deck is not in game over; when it
			// applies, it replaces all the usual miss handling.
			if (DeckManager.IsValid() && !DeckManager.I.IsGameOver())
			{
				checkRewindQuizAwake = DeckManager.I.CheckValidRewindQuizAwake();
			}

			if (checkRewindQuizAwake)
			{
				AnswerIncorrectRewindQuiz(quizData, collect_y, maru_delay);
				return;
			}
			
			// In tournaments, the miss is recorded together with the quiz's remaining time on the
			// manager for the current PvN mode.
			if( GameManager.GetInstance().IsTournament()) 
			{
				var mode = EL_Singleton<GameManager>.GetInstance().GetPvnExMode();
				switch (mode)
				{
				case GameManager.PVN_EX_MODE.HIGH_QUIZ:
					
					if (EventPvnBattleManager.GetInstance() != null)
					{
						EventPvnBattleManager.GetInstance().SetCollect(false, this.GetQuizRestTime());
					}
					break;
				default:
					
					if (PvnBattleManager.GetInstance() != null) 
					{
						PvnBattleManager.GetInstance().SetCollect(false, this.GetQuizRestTime());
					}
					break;
				}
			}
	
			this.SetState(State.Incorrect);

			bool isDefender = EL_Singleton<GameManager>.GetInstance().IsDefender();
	
			DialogManager dmgr = DialogManager.GetInstance();
			// Any open dialog is force-closed; in raid defense, the retire flag is also reset if
			// the retire dialog was showing.
			if( dmgr != null && dmgr.GetDialog() != null )
			{
				dmgr.GetDialog().ForceClose();
				if (isDefender && ((RaidBattleUI)m_raidUI).IsShowRetireDialog)
				{
					((RaidBattleUI)m_raidUI).ResetRetireFlag();
				}
			}
			
			ForceCloseCurrentOpeningDialog();
			EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();
		
			Enemy[] allEnemy = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
			foreach(Enemy enemy in allEnemy)
			{
				enemy.DeleteTargetEffect();
			}
			
			this.effectTime = Time.time;
			
			if (IsExAwakeSupporterQuiz())
			{
				ResetExAwakeSupporterQuizEffect(false);
			}
			
			// In a multiple quiz, the method returns here: no miss animation, no chain change and
			// no logs.
			if (m_IsMultipleQuiz)
			{
				return;
			}

			// The miss animation and NG sound are skipped while waiting for resurrection in a
			// raid.
			if (!IsRaidResurrectionWait())
			{
				Utils.DeactivateChildren(InCollect, true);
				InCollect.animation.Play();
			
				// 不正解SE再生
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG);
			}
			
			// comboNum is read before any change, so the incorrect voice receives the chain count
			// from before the miss.
			int comboNum = EL_Singleton<QuestManager>.GetInstance().comboNum;
			{
				FieldBuffManager fbMan = EL_Singleton<FieldBuffManager>.GetInstance();
				QuestManager qMan = EL_Singleton<QuestManager>.GetInstance();
				
				bool canPreventChainDecrease = fbMan.IsExistsFieldBuff( FieldBuff.BuffType.ChainProtection ); // 連鎖列減少防止
				bool canPreventChainDecreaseFieldAwake = fbMan.IsExistsFieldBuff( FieldBuff.BuffType.AwakeChainProtection ); // 属性覚醒、連鎖保護
				// Plain chain protection always protects the chain. Awake protection protects it
				// only when the chain is above 0, and it uses up one of its counts.
				if ( canPreventChainDecrease || (canPreventChainDecreaseFieldAwake && qMan.comboNum > 0) )
				{
					GameObject go = fbMan.PlaySpSkillEffect( "EF_ChainProtection_Guard_iwn355sgif" );
					if ( go != null ){
						go.transform.position = EL_Singleton<QuizManager>.I.GetChainEffectEmitPosition();
					}
					
					if ( canPreventChainDecreaseFieldAwake ){
						// 保護が残っていれば減らす
						fbMan.ReduceAwakeChainProtectionCount( go );
					}
				}
				else if (!IsResurrectionWaitAtRaidOrCoop2P())
				{
					// Otherwise the chain is halved by integer division, for example 7 to 3 and 1
					// to 0. This is skipped while waiting for resurrection in raid or co-op.
					int newComboNum = qMan.comboNum / 2;
					EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().RequestChainCountDown(qMan.comboNum, newComboNum);
					qMan.SetComboNum(newComboNum, true);
				}
				
				// negativeComboNum goes up on every miss that gets this far, whether or not the
				// chain was protected.
				qMan.negativeComboNum++;
				
				this.PlayIncorrectVoice(comboNum, EL_Singleton<QuestManager>.GetInstance().negativeComboNum);
				
                // Quiz and PvN logs are written only outside game over; a co-op game over still
                // counts the battle turn and the answer.
                if (!EL_Singleton<DeckManager>.GetInstance().IsGameOver())
                {
                    this.UpdateQuizLog(quizData, false, true);
                    this.UpdatePvnLog(false, GetQuizAnswerTime(), true);
                }
                else if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
                {
                    PlayersStatus.GetInstance().IncrementCurrentBattleTurn();
                    PlayersStatus.GetInstance().IncrementTotalAnswerCnt();
                }
			}
		}
	}
	
	/// <summary>
	/// Miss handling for the rewind effect. It leaves the chain count, negativeComboNum and the
	/// tournament miss record unchanged, and ends by rewinding the quiz and building the rewind
	/// action list.
	/// </summary>
	private void AnswerIncorrectRewindQuiz(QuizData quizData, float collect_y, float maru_delay)
	{
		this.SetState(State.RewindQuizAnswerIncorrect);

		// 連鎖列が減らない等の特殊演出等はないので、デッキカード等の演出のための処理のみしておく。
		this.effectTime = Time.time;
		
		DialogManager dmgr = DialogManager.GetInstance();
		if (dmgr != null && dmgr.GetDialog() != null)
		{
			dmgr.GetDialog().ForceClose();
		}
		
		ForceCloseCurrentOpeningDialog();
		EL_Singleton<DeckManager>.GetInstance().ForceReversePosition();
		
		Enemy[] allEnemy = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
		foreach (Enemy enemy in allEnemy)
		{
			enemy.DeleteTargetEffect();
		}
		
		this.effectTime = Time.time;
		
		if (IsExAwakeSupporterQuiz())
		{
			ResetExAwakeSupporterQuizEffect(false);
		}
		
		if (m_IsMultipleQuiz)
		{
			return;
		}

		if (!IsRaidResurrectionWait())
		{
			Utils.DeactivateChildren(InCollect, true);
			InCollect.animation.Play();
			
			// 不正解SE再生
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG);
		}
		
		{
			int comboNum = EL_Singleton<QuestManager>.GetInstance().comboNum;
			
			PlayIncorrectVoice(comboNum, EL_Singleton<QuestManager>.GetInstance().negativeComboNum);
            
			if (!EL_Singleton<DeckManager>.GetInstance().IsGameOver())
			{
				this.UpdateQuizLog(quizData, false, true);
				this.UpdatePvnLog(false, GetQuizAnswerTime(), true);
			}
			else if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
			{
				PlayersStatus.GetInstance().IncrementCurrentBattleTurn();
				PlayersStatus.GetInstance().IncrementTotalAnswerCnt();
			}
			
			// RewindQuiz runs before SetupRewindQuizActionList.
			this.RewindQuiz();
			this.SetupRewindQuizActionList();
		}
	}
}
