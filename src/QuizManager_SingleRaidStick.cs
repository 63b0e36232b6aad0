/*
 * Runs the per-frame state handlers of QuizManager for single raid battles and, in the stick-panel
 * variant, links adjacent genre panels that share an attribute into groups with looping effects.
 * Each UpdateState_SingleRaid_* method runs while its state is current and moves on through
 * SetState, and several of them check game over, battle finish and raid enemy death in that order.
 * CalcStick tests every ordered pair of panels with EnableStick and files both panels into
 * m_singleRaidStickInfoList through EntryStickInfoList. The ActQuizStick coroutine then builds
 * effects for groups flagged new and sets m_isActQuizStickEnd through OnSticked. The handlers
 * share _counter, effectTime, the stick trigger flags and the effect info lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions; // 正規表現ネームスペース関連
using System.Linq;

public partial class QuizManager : EL_Singleton<QuizManager> {

	/// <summary>
	/// Early exits for a skipped user turn or a pending passive come before the per-turn flag
	/// resets, so those resets are skipped on such turns. After the resets, the end-of-battle
	/// checks run, and only when none of them fires does the countdown to genre setup proceed.
	/// </summary>
	void UpdateState_SingleRaid_TurnStart(SINGLE_3D_BATTLE_TYPE single3dBattleType) {

		//主人公(味方)が混乱中の時選択不能になる
		UpdateBuffFearState();
		
		//今自分が操る仲間チームが混乱の場合に自動サイコロが開始するかどうかを判定する
		//もし混乱状態なら自動サイコロが始まる。その間のリソース消費モードや詳細画面からの戦闘終了コマンド使用不能になる
		NpcManager npcManager = EL_Singleton<NpcManager>.GetInstance();
		// With no NpcManager present, the normal turn flow continues.
		if(npcManager != null) {
			if(npcManager.IsSkipUserTurn()) {
				SetState(State.GenreSelect);
				return;
			}
		}

		DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
		
		if ( deckManager.HasReflection() ) {
			SetupReflectionState(state, ReflectionType.Default);
		}

		//[UPATE]2013-12-17 攻撃した事で主人公のPASSIVE発動する可能性もあるので解析
		if ( EL_Singleton<EnemyPassiveManager>.GetInstance().PassiveFlag ) {
			//攻防モードへ戻す
			state_backup = State.Defense;
			// state_backup records Defense as the state to return to once the passive state is
			// done.
			SetState(State.Passive);
			return;
		}

		// サバイバルフラグを初期化
		m_didSSFindAnswerOnThisTurn = false;
		
		// 要求済フラグ
		m_isAlreadySentSessionRequest = false;
		
		// スキルブーストフラグ
		m_isSkillBoost = false;

		// ワンターンで回答する数をゼロリセット
		m_currentQuizNum = 0;

		// The same array drives both the timer display loop and the indexed angry-mode loop below,
		// so both cover indexes 0 to enemies.Length - 1.
		Enemy[] enemies = EL_Singleton<EnemyManager>.I.GetRaidEnemys();

		foreach ( Enemy raidEnemy in enemies ) {
			m_raidUI.SetAttackTimer(raidEnemy.RaidEnemyCtrl.enemyIndex, raidEnemy.param.currentTurn);
		}
		
		//[update]159 - Touch時間バフのカードがあるとき常駐エフェクトOn
		EL_Singleton<EnemyManager>.GetInstance().SetActiveTimeBomBuff(true);
		
		//[UPDATE]161 - 敵UIを表示
		m_raidUI.SetActiveEnemyUI(true);

		// ターン毎に行う最初のCardのモーション演出
		// 最初でなければ何もしない
		if(single3dBattleType == SINGLE_3D_BATTLE_TYPE.DEFENSE_LINE_BATTLE && IsFirstTurn()) {
			// The layer HP animation runs only on the first turn of a defense line battle.
			SetupRaidEnemyLayerHpAnimation();
		}

		m_raidInitFlag = true;

		for ( int enemyIndex = 0; enemyIndex < enemies.Length; enemyIndex++ ) {
			RaidCheckAngryModeTiming(enemyIndex, false);
		}

		// Game over takes priority over finish, and finish over a single raid enemy death.
		// m_raidGameOverRetState records which state to resume after game over.
		if ( deckManager.IsGameOver() ) {
			m_raidGameOverRetState = State.TurnStart;
			ChangeGameOver(false);
		}
		else if ( EL_Singleton<EnemyManager>.GetInstance().IsFinish() ) {
			FinishBattle();
		}
		else if ( EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne() ) {
			SetState(State.RaidEnemyDie);
		}
		else {
			if ( EL_Singleton<EnemyManager>.I.IsRaidEnemyAllDeath() ) {
				FinishRaidBattle();
				SetState(State.Win);
			}
			// The entry setup waits until _counter falls to zero or below. For example, with 0.5 s
			// left at 60 fps, the setup is reached after about 30 frames.
			_counter -= Time.deltaTime;
			if (_counter <= 0.0f) {
				// This is the turn number shown on screen: QuizNum 0 displays as 1.
				m_viewTurnIndex = QuizNum + 1;
				if ( single3dBattleType == SINGLE_3D_BATTLE_TYPE.STICK_PANEL ) {
					// -1 means no stick group is selected, so there is nothing to clear.
					if ( m_selectStickGroup != -1 ) {
						DestroyPanelEffect(m_selectStickGroup, false);
						ClearStickInfoList(m_selectStickGroup);
					}
					InitAnswerTimeList();
				}

				SetupPreGenreEntry(false);

				if ( single3dBattleType == SINGLE_3D_BATTLE_TYPE.STICK_PANEL ) {
					UpdatePanelEffectDirection();
				}

				if ( ! gameMan.IsDefenseLineBattle() ) {
					// The cast throws InvalidCastException if m_raidUI is not a
					// SingleRaidBattleUI.
					SingleRaidBattleUI ui = (SingleRaidBattleUI)m_raidUI;
					ui.ResetUI();
				}
			}
		}
	}

	/// <summary>
	/// Time control is paused while the menu is open, so time only advances here when the menu was
	/// opened from Quiz. Retiring moves to GameOverWait. Cancelling restores the saved state and
	/// destroys the menu object, and clearing the field afterwards keeps later frames from touching
	/// the destroyed menu.
	/// </summary>
	void UpdateState_SingleRaid_Menu() {
		if(state_backup == State.Quiz) {
			timeControl(GetSingleRaidCurrentQuizData());	// メニューを開いてる間はタイムコントロールを止めてるので戻るときは含める
		}
		
		IQuestMenu questMenu = m_QuestMenu.GetComponent(typeof(IQuestMenu)) as IQuestMenu;
		
		if(questMenu.CheckRetired() == true) {
			SetState(State.GameOverWait);
			RetireQuest();
		} else if(questMenu.CheckCancelRetired() == true) {
			RecoverBackupState();
			Destroy(m_QuestMenu);
			m_QuestMenu = null;
		}
	}

	/// <summary>
	/// While a freeze of answer time is active, the quiz yields to the count-stop animation. The
	/// lambda reads this.prevState only when the animation completes.
	/// </summary>
	void UpdateState_SingleRaid_Quiz() {
		
		if(FreezableAnswerTime() == true) //フリーズ回答時間が有効ならば
		{
			SetState(State.CountStopAnimation);
			PlayEableCountStopAnimation(()=>{SetState(this.prevState);});
			return;
		}
		
		// The quiz timer stops advancing once the deck reports game over.
		if(EL_Singleton<DeckManager>.GetInstance().IsGameOver() == false) {
			timeControl( GetSingleRaidCurrentQuizData() );
		}
		
		if(this.m_question != null)
		{
			Quiz.CorrectState qcs = this.m_question.GetCorrectState();
			// This runs on every frame for as long as the question holds an answer.
			if((qcs != Quiz.CorrectState.NotAnswered))
			{
				//乱数で攻撃パラメーターを確定させる
				CalculateRandomAttackParamOnce(qcs);
			}
		}
		
		EnemyManager enemyMgr 		= EL_Singleton<EnemyManager>.GetInstance();
		DeckManager deckMgr 		= EL_Singleton<DeckManager>.GetInstance();
		
		if (deckMgr.IsGameOver()) {

			// Game over is entered when no GameOverManager exists, or when one exists but is not
			// yet initialized. An initialized manager means game over is already under way, so it
			// is not started again.
			bool condition = false;

			if(EL_Singleton<GameOverManager>.GetInstance() != null) {
				// バトルを破棄せず、StateがQuizに遷移している場合、GameOverManager生成時にRenameFlipDeckをコールしなくなった。
				if(EL_Singleton<GameOverManager>.GetInstance().isInitialized == false) {
					condition = true;
				}
			} else {
				condition = true;
			}

			if ( condition ) {
				ChangeGameOver(false);
				return;
			}
		}
		if ( enemyMgr.IsFinish() ) {
			FinishBattle();
			return;
		}
		else if ( EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne() ) {
			SetState(State.RaidEnemyDie);
			return;
		} else {
			//ここに来た場合は終了してるので次の状態へ
			if(this.m_question != null) {
				
				// 現在の解答状態を取得
				Quiz.CorrectState state = this.m_question.GetCorrectState();
				
				//回答したら
				if((state != Quiz.CorrectState.NotAnswered))
				{
					// On a correct answer, the base attack of every card in the deck is
					// recalculated before the next question or the finish reaction.
					if(state == Quiz.CorrectState.Correct) {
						List<Card> list = EL_Singleton<DeckManager>.GetInstance().GetCardList();
						foreach(Card c in list) {
							c.CalcBaseAttack();		// 正解の場合にカードの攻撃力を再計算する
						}
					}
					
					ClearNextQuestionInfo();
					
					// If another quiz exists and time has not run out, the question continues. If
					// this was the last quiz, the finish reaction plays instead. On a time-over,
					// neither branch runs here.
					if(ExistsSingleRaidNextQuizData() == true && isTimeOver == false) { //次のクイズが存在するなら
						SingleRaidContinueQuestion( GetSingleRaidCurrentQuizData(), this.m_question.GetCorrectState() == Quiz.CorrectState.Correct );
					} else if(isTimeOver == false) {
						OnSingleRaidFinishAnswerReaction( GetSingleRaidCurrentQuizData(), this.m_question.GetCorrectState() == Quiz.CorrectState.Correct);
						if(IsFreezingAnswerTime == true) {
							PlayDisableCountStopAnimation(null);
						}
						
					}
				}
				
			}
		}

		// The tap check is reached only when none of the end-of-battle branches returned.
		EnemyTapCheck(false);
	}
	
	void UpdateState_SingleRaid_Correct() {
		
		this.isAnswered = true;
		
		// effectTime is 0 before the effect starts and after this block has run, which stops the
		// block from repeating.
		if(effectTime == 0) { 
			return; 
		}
		
		
		DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
		
	
		if(m_isSkillBoost == true) {
			// The wait is the base delay plus m_multiSpPanelDelay. For example, without a boost
			// and with a 0.5 s panel delay, the block waits 2.0 s after effectTime, and it also
			// waits until the answer skill effect has finished.
			m_effectDelay = SKILL_BOOST_EFFECT_DELAY + m_multiSpPanelDelay;
		} else {
			m_effectDelay = 1.5f + m_multiSpPanelDelay;
		}

		// 正解時の演出時間は1.5で基本的に実装されてるがシングルレイドとレイドは専用の技エフェクトがあり
		// その終了を待つように修正。
		if(Time.time - effectTime > m_effectDelay && deckManager.CheckFinishAnswerSkillEffect()) {
			
			if(m_isSkillBoost == true) {
				deckManager.SetupLegendMode(null);
				m_isSkillBoost = false;
			}
			
			//[Historia2014]-active-01 フィーナのスキル発動の確認
			if ( deckManager.IsEnableEffectInvokeLegendMode() && ! deckManager.IsFinishEffectInvokeLegendMode() ) {
				// While the legend mode effect is enabled but not finished, this returns with
				// effectTime unchanged, so the check repeats on the next frame.
				deckManager.CalcBaseAttack();
				return;
			} else {
				deckManager.SetSpPanelBoosted( false );
				
				//アンサースキルで変化した可変属性を反映させる
				ApplyChainChangeByAnswerSkill();
				
				//ダメージ、バリア、絶対レイヤーはアンサースキルでステータスが変更される可能性がある
				EL_Singleton<EnemyManager>.GetInstance().AdjustEstimateBarrierValue();
				EL_Singleton<EnemyManager>.GetInstance().AdjustEstimateAbsoluteLayerBlockValue();
				
				// The state switches to AnswerSkill first. The deck hide, the collection count and
				// the special skill effect then follow in the same frame.
				SetState(State.AnswerSkill);
				//スペシャルスキル表示係数の考慮
				bool b = GetCurrentQuizType( ) == (int)QuizData.Ecategory.Gacha;
				DeckManager.DeckHideType hideType = (b)?
						DeckManager.DeckHideType.GachaCorrect:
						DeckManager.DeckHideType.Correct;
				
				deckManager.HideMove(hideType,0f,0.5f );
				deckManager.AddCollect(GetCorretQuizDataList(true).Count);   //答え収集数
				deckManager.SetSpecialSkillEffect();
				isCorrect = true;
				// Resetting effectTime makes the guard at the top return on later frames.
				effectTime = 0;

				// On the last question the windows stay where they are. Otherwise the answer
				// window moves to local y -450 and the UI panel to -192 over 0.5 s.
				// UpdateState_SingleRaid_SingleRaidNextQuiz moves both back.
				if(m_isCorrectLastQuestion == false) {
					iTween.MoveTo(AnswerWindow, iTween.Hash("isLocal",true, "y", -450.0f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart, "absoluteapply", true));
					
					GameObject uiPanel = GetTargetUIPanel();
					iTween.MoveTo(uiPanel, iTween.Hash("isLocal",true, "y", -192.0f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart, "absoluteapply", true));
				}
			}
		}
	}
	

	/// <summary>
	/// The incorrect path waits a fixed 1.5 s after effectTime and also waits for the enemy angry
	/// effect to end.
	/// </summary>
	void UpdateState_SingleRaid_Incorrect() {
		this.isAnswered = true;
		
		if(effectTime == 0) { 
			return; 
		}
		
		DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
		EnemyManager enemyManager = EL_Singleton<EnemyManager>.GetInstance();
		//アニメーションが終わるまで規定時間以上あるから時間で解析してOK
		if(Time.time - effectTime > 1.5f && enemyManager.IsFinishAngryEffect()) {
			effectTime = 0;
			isCorrect = false;
			
			SetState(State.AnswerSkill);
			//スペシャルスキル表示係数の考慮
			bool b = GetCurrentQuizType( ) == (int)QuizData.Ecategory.Gacha;
			// A gacha quiz uses GachaCorrect. A time-over uses GachaMistake so the answer stays
			// visible. Any other wrong answer uses Mistake.
			DeckManager.DeckHideType hideType = (b)? 
					DeckManager.DeckHideType.GachaCorrect :
					(isTimeOver == false) ? 
					DeckManager.DeckHideType.Mistake : DeckManager.DeckHideType.GachaMistake;	// タイムアウトは味方が動かないので答えを表示したままにしておく
			
			deckManager.HideMove(hideType,0f,0.5f );
		}
	}

	void UpdateState_SingleRaid_GenreSelect(SINGLE_3D_BATTLE_TYPE single3dBattleType) {
		// After a panel bomber, the stick data and the genre entry are rebuilt before the checks
		// below.
		if ( m_afterPanelBomber ) {
			if ( single3dBattleType == SINGLE_3D_BATTLE_TYPE.STICK_PANEL ) {
				ClearCurrentStickInfoAndEffect(false);
				InitAnswerTimeList();
			}

			SetupPreGenreEntry(true);

			if ( single3dBattleType == SINGLE_3D_BATTLE_TYPE.STICK_PANEL ) {
				UpdatePanelEffectDirection();
			}
		}

		//all check (end the select)
		foreach (GameObject o  in m_genrePanelObj) {
			// The handler returns while any genre panel button is disabled, so everything below
			// waits until all buttons are enabled.
			if ( ! o.GetComponent<EX2D_Button>().ButtonEnable ) {
				// ボタンが存在=表示中のままか、操作受付中であれば何もしない
				return;
			}
		}
		
		if ( single3dBattleType == SINGLE_3D_BATTLE_TYPE.STICK_PANEL ) {
			// This starts on every frame that gets this far, but ActQuizStick returns at once when
			// m_actQuizStickTrigger is already set.
			StartCoroutine(ActQuizStick());
		}
		
		NpcManager npcManager 	 = EL_Singleton<NpcManager>.GetInstance();
		DeckManager deckMgr      = EL_Singleton<DeckManager>.GetInstance();
		EnemyManager enemyMgr 	 = EL_Singleton<EnemyManager>.GetInstance();
		
		if(npcManager != null) {
			// When an NPC action is due, NpcSkill becomes both the current state and the backup
			// state, and the NPC routine runs as a coroutine. If the user's turn is skipped, the
			// genre selector is hidden.
			if(npcManager.IsNeedNpcAction(State.GenreSelect)) {	//クイズ前に行う画面があるかどうかを取得
				state_backup = State.NpcSkill;
				SetState(State.NpcSkill);	//スキル発動についてはリアルタイムでデータが入る防御システムはクイズステートで実行
				StartCoroutine(EL_Singleton<NpcManager>.GetInstance().NpcSkillRoutine());	//リアルタイムで値に反映される受動パッシブは終了後にコルーチンで停止する
				if(npcManager.IsSkipUserTurn()) {	//NPC支配ターンスキップ可能判定
					m_genreSelect.SetActive(false);
				}
				return;
			}
		}
		
		// Selection waits while enemies are attacking or resuming an attack.
		if ( enemyMgr.IsResumeAttacking() ) {
			return;
		}
		
		if (enemyMgr.IsAttacking()) {
			return;
		}
		
		QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
		if( questManager != null && questManager.IsReserveMapAngryEffect ) {
			questManager.EmitReservedMapAngryEffect();
		}
		
		
		if ( deckMgr.HasReflection() ) {
			SetupReflectionState(state, ReflectionType.Default);
		}

		// This is the same game-over gate as in the quiz handler, but it resumes at GenreSelect.
		if ( EL_Singleton<DeckManager>.GetInstance().IsGameOver() ) {

			bool condition = false;

			if(EL_Singleton<GameOverManager>.GetInstance() != null) {
				// バトルを破棄せず、StateがQuizに遷移している場合、GameOverManager生成時にRenameFlipDeckをコールしなくなった。
				if(EL_Singleton<GameOverManager>.GetInstance().isInitialized == false) {
					condition = true;
				}
			} else {
				condition = true;
			}

			if ( condition ) {
				m_raidGameOverRetState = State.GenreSelect;
				ChangeGameOver(false);
				return;
			}
		}

		if ( single3dBattleType == SINGLE_3D_BATTLE_TYPE.DEFENSE_LINE_BATTLE ) {

			DefenseLineBattleController defLine = EL_Singleton<QuizManager>.I.GetDefenseLineBattleController();

			// A defense line that reaches full progress ends the game and resumes at TurnStart.
			if ( defLine != null && defLine.IsMaxProgress() ) {
				m_raidGameOverRetState = State.TurnStart;
				ChangeGameOver(false);
				return;
			}
		}

		// When the saver is present, the finish and death checks below are skipped.
		if ( EL_Singleton<DeckManager>.GetInstance().IsSaverArrive() ) {
			// サバイバルの場合はゲームオーバ判定をしてもらう必要は無い.
			return;
		}
		
		if ( EL_Singleton<EnemyManager>.GetInstance().IsFinish() ) {
			FinishBattle();
			return;
		}
		
		if ( EL_Singleton<EnemyManager>.I.IsRaidEnemyDeadAnyOne() ) {
			SetState(State.RaidEnemyDie);
			return;
		}
		
		// The GenreEntry event is sent only while the enemy is not dead.
		if ( ! enemyMgr.IsDead() ) {
			//撃破出来ていない時に表示
			QuestManager questMgr = EL_Singleton<QuestManager>.GetInstance();
			if(questMgr != null) {
				questMgr.NotifyObserver(new EventData(EventData.Pattern.GenreEntry, null));
			}
		}
		
		// Tapping enemies is allowed only when there is no NotificationManager or when its
		// notification is not open.
		if ( ! EL_Singleton<NotificationManager>.GetInstance() || ! EL_Singleton<NotificationManager>.GetInstance().IsOpened() ) {
			EnemyTapCheck(true);
		}
	}

	void UpdateState_SingleRaid_GenreEntry(SINGLE_3D_BATTLE_TYPE single3dBattleType) { 

		DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();

		if ( deckMgr.HasReflection() ) {
			SetupReflectionState(state, ReflectionType.Default);
		}
		
		
		// b stays true only when no genre button is enabled, which also holds for an empty panel
		// array.
		bool b = true;
		foreach (GameObject o  in m_genrePanelObj) {
			if (o.GetComponent<EX2D_Button>().ButtonEnable)
			{
				b = false;
				break;
			}
		}
		
		if ( b || m_afterPanelBomber) {
			m_afterPanelBomber = false;
			// This clears the panel controller's stick state, which is separate from the stick
			// lists in this class.
			m_panelController.ClearCurrentStickInfoAndEffect();
			if ( single3dBattleType == SINGLE_3D_BATTLE_TYPE.STICK_PANEL ) {
				// Clearing both flags lets the next ActQuizStick call play the effects again
				// instead of returning at once. The stick groups are then recomputed with only
				// panels flagged new marked as new.
				m_actQuizStickTrigger = false;
				m_isActQuizStickEnd = false;
				UpdateStickInfoList(false);
			}
			
			AppearCamAttachObj(false);

			// ゲームオーバー時に大胆不敵の一手スキルの判定が利くのを防ぐために、
			// ゲームオーバー時のみ、他のステートを割り込ませて、ビクトリー、ゲームオーバーを出せるように構造を変えた
			EL_Singleton<DeckManager>.GetInstance().SetEnableAllCardButton(true);
			SetState( State.GenreSelect );
		}
	}

	void UpdateState_SingleRaid_SpecialSkillDialog() {
		// 反射発動時に一旦クイズに戻すため、ここで、Quiz中のDialog表示なら、共通処理を通して、クイズ文字列を更新するようにする
		ResetReflectionInfo();
		// A dialog shown over a quiz keeps the quiz timer running, and the dialog is destroyed
		// once the remaining time reaches zero.
		if(state_backup == State.Quiz) {
			
			timeControl( GetSingleRaidCurrentQuizData() );

			if(GetQuizRestTime() <= 0) {
				DialogManager.GetInstance().Destroy();
			}
		}
		// クイズからDialog表示中に、残りの回答時間が過ぎるのを防ぐため、終了する
	}

	void UpdateState_SingleRaid_SingleRaidNextQuiz() {
		// This is the first of two phases timed by _counter. It tears down the question, moves the
		// windows back and sets a 0.5 s wait before SingleRaidNextQuizWait builds the next
		// question.
		if(_counter <= 0.0f)
		{
			if(this.m_question != null) { 
				Destroy(m_question.gameObject);
				m_question = null;
			}
			
			// The question text tween is stopped first so it cannot rewrite the text after it is
			// cleared.
			iTween.StopByName(this.gameObject, m_questionTextItweenName);
			
			SetQuestionText(String.Empty);

			// 問題文を隠す
			EL_Singleton<DeckManager>.GetInstance().ShowMove(DeckManager.DeckHideType.QuestionStart,0f,0.5f );
			iTween.MoveTo(AnswerWindow,iTween.Hash("y", pos_AnswerWindow.y, "time", 0.5f,"isLocal",true, "easetype", iTween.EaseType.easeInOutQuart, "absoluteapply", true));
			
			GameObject uiPanel = GetTargetUIPanel();
			iTween.MoveTo(uiPanel, iTween.Hash("isLocal",true, "y", 0f, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart, "absoluteapply", true));
			
			_counter = 0.5f;
			
			SetState(State.SingleRaidNextQuizWait);
		}
		else
		{
			_counter -= Time.deltaTime;
		}
	}

	void UpdateState_SingleRaid_SingleRaidNextQuizWait() {
		
		// The per-turn count (reset at TurnStart) and QuizNum both rise before SetupQuestion, so
		// GetSingleRaidCurrentQuizData returns the next quiz.
		if(_counter <= 0.0f)
		{
			effectTime = 0;
			isCorrect = false;
			isTimeOver = false;

			m_currentQuizNum++;

			// カウント増やす
			QuizNum++;
			
			// 次のクイズを生成
			SetupQuestion(GetSingleRaidCurrentQuizData(), GetCurrentQuizType());
			
			// 次のクイズ時間計測を再開させる
			GetTargetQuizTimeGauge().RequestBlink();
			
			m_question.EnterAnswers();
			
			SetupNextQuestionInfo();
			
			//RestTimeの文字を消す
			GetTargetQuizSysFont().Text = string.Empty;
			// The pre-question wait is 1.0 s, or 1.5 s while any panel effects exist.
			pretime = 1.0f;

			if ( m_panelEffectObjList.Count > 0 ) {
				pretime = 1.5f;
			}
			
			SetState(State.Pre);
		}
		else
		{
			_counter -= Time.deltaTime;
		}
		
	}

	void ClearCurrentStickInfoAndEffect(bool isPlayOut) {
		// Only the fixed group indexes 0 and 1 are cleared here.
		DestroyPanelEffect(0, isPlayOut);
		DestroyPanelEffect(1, isPlayOut);
		ClearStickInfoList(0);
		ClearStickInfoList(1);
	}

	/**
	 * JG3用のエフェクトオブジェクト削除
	 */
	public void ReleaseSingleRaidBattleData() {
		// The original effect object is destroyed first. The total quiz number text is detached
		// from its parent before it is destroyed.
		if ( m_singleRaidPanelEffectOriginal != null ) {
			// 最初にエフェクトの元輝線オブジェクトを削除する
			GameObject.Destroy(m_singleRaidPanelEffectOriginal);
			m_singleRaidPanelEffectOriginal = null;
		}
		
		if ( m_totalQuizNumText != null ) {
			
			//親参照を外しておきます
			m_totalQuizNumText.transform.parent = null;
			
			GameObject.Destroy(m_totalQuizNumText.gameObject);
			m_totalQuizNumText = null;
		}

		ClearCurrentStickInfoAndEffect(false);
	}

	private void EnemySkillPanelChangeForStickPanel() {
		
		// Outside single raid this does nothing. Inside single raid, stick effects are cleared
		// with play-out.
		if(!gameMan.IsSingleRaid()) {
			return;		// このモードでのサブメニューは無いので終了
		}
		
		ClearCurrentStickInfoAndEffect(true);
	}

	private void SetupStickPanelFromChangeQuizAttr() {
		
		if(!gameMan.IsSingleRaid()) {
			return;		// これが呼ばれることは無いかも
		}
		
		// After an attribute change, the flags are reset, the effects are cleared with play-out,
		// and every group is rebuilt as new so the coroutine plays the full effect again.
		m_actQuizStickTrigger = false;
		m_isActQuizStickEnd = false;

		ClearCurrentStickInfoAndEffect(true);
		UpdateStickInfoList(true);
		StartCoroutine(ActQuizStick());
	}

	private IEnumerator ActQuizStick() {

		// A second start after the first returns at once, marking the stick step as ended.
		if ( m_actQuizStickTrigger ) {
			OnSticked();
			yield break;
		}

		m_actQuizStickTrigger = true;

		SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();

		// [MEMO] スキルブーストが含まれているかどうかを判定
		bool panelBoostDelayTrigger = false;

		// For each group flagged new, the coroutine optionally waits 0.5 s once for a panel boost,
		// plays sounds, replaces the group's effects and then pauses 0.6 s. For example, two new
		// groups with a boost take at least 1.7 s before OnSticked runs.
		if ( m_singleRaidStickInfoList != null && m_singleRaidStickInfoList.Count > 0 ) {
			
			for ( int ii = 0; ii < m_singleRaidStickInfoList.Count; ii++ ) {
				
				StickInfo info = m_singleRaidStickInfoList[ii];
				
				if ( info.isNew ) {
					
					if ( info.panelIndexList.Count > 0 ) {
						
						// [MEMO] スキルブーストとシナジーが同時に効いて、スキルブーストの演出が出る場合には、少し待機するように
						if ( panelBoostDelayTrigger == false && SingleRaidExistPanelBoost() ) {
							panelBoostDelayTrigger = true;
							yield return new WaitForSeconds(0.5f);
						}
						
						soundMgr.PlaySE(SoundManager.SE.Gacha10Len_Thunder);
						soundMgr.PlayDelayedSE(PANEL_SELECT_ACT_INTERVAL, SoundManager.SE.Gacha10Len_Thunder);
						soundMgr.PlayDelayedSE(PANEL_SELECT_ACT_INTERVAL, SoundManager.SE.Composition, 4);
					}
					
					// The group index ii is also the effect slot, so the old effects of this group
					// are removed before the new ones are built.
					DestroyPanelEffect(ii, true);
					
					for ( int jj = 0; jj < info.panelIndexList.Count; jj++ ) {
						
						int panelIndex = info.panelIndexList[jj];
						GameObject parentObj = GetPanelObject(panelIndex);
						
						if ( parentObj != null ) {
							
							int groupNo = ii;

							// パネルからの属性ビーム光エフェクトを生成
							string inName = GetSingleRaidPanelEffectInName(info.attr);
							string attrLoopName = GetSingleRaidPanelEffectAttrLoopName(info.attr);

							// The flame loop name depends on the group index, while the in and
							// loop names depend on the attribute.
							string flameLoopName = GetSingleRaidPanelEffectFlameLoopName(groupNo);
							
							CreateSingleRaidStickPanelEffectParts(inName, parentObj.transform);
							GameObject loopObj = CreateSingleRaidStickPanelEffectParts(attrLoopName, parentObj.transform);
							
							// The loop objects are stored with their panel index so
							// UpdatePanelEffectDirection can later turn the flame loops.
							if ( loopObj != null ) {
								var eff_info = new EffectInfo();

								eff_info.panelIndex = panelIndex;
								eff_info.obj = loopObj;
								m_singleRaidEffInfoLoopAttrList.Add(eff_info);
							}

							loopObj = CreateSingleRaidStickPanelEffectParts(flameLoopName, parentObj.transform);

							if ( loopObj != null ) {
								var eff_info = new EffectInfo();
								eff_info.panelIndex = panelIndex;
								eff_info.obj = loopObj;
								m_singleRaidEffInfoLoopFlameList.Add(eff_info);

								int direction = GetStickPanelDirection(panelIndex);
								SetupPanelEffectDirection(loopObj, direction);
							}
						}
					}

					// A group flagged new but with no panels still waits 0.6 s.
					yield return new WaitForSeconds(0.6f);
				}
			}
		}

		OnSticked();
	}

	/// <summary>
	/// This reapplies the current stick direction to every stored flame loop and skips null
	/// entries.
	/// </summary>
	private void UpdatePanelEffectDirection() {
		if ( m_singleRaidEffInfoLoopFlameList != null ) {
			for ( int ii = 0; ii < m_singleRaidEffInfoLoopFlameList.Count; ii++ ) {
				EffectInfo info = m_singleRaidEffInfoLoopFlameList[ii];
				if ( info != null ) {
					int direction = GetStickPanelDirection(info.panelIndex);
					SetupPanelEffectDirection(info.obj, direction);
				}
			}
		}
	}

	private void OnSticked() {
		m_isActQuizStickEnd = true;
	}

	/// <summary>
	/// This creates STICK_MAX groups, each with attr -1 to mark a free slot, an empty panel list
	/// and isNew set to true.
	/// </summary>
	private void InitializeStickInfoList() {

		if ( m_singleRaidStickInfoList != null ) {
			m_singleRaidStickInfoList.Clear();
		} else {
			m_singleRaidStickInfoList = new List<StickInfo>();
		}

		for ( int ii = 0; ii < STICK_MAX; ii++ ) {
			StickInfo info = new StickInfo();
			info.isNew = true;
			info.attr = -1;
			info.panelIndexList = new List<int>();
			m_singleRaidStickInfoList.Add(info);
		}
	}

	private void ClearStickInfoList(int groupIndex) {
		if ( m_singleRaidStickInfoList != null ) {
			
			// An out-of-range group index is ignored. Clearing resets only attr and the panel
			// list, and leaves isNew unchanged.
			if ( groupIndex < 0 || groupIndex >= m_singleRaidStickInfoList.Count ) {
				return;
			}
			
			m_singleRaidStickInfoList[groupIndex].attr = -1;
			if ( m_singleRaidStickInfoList[groupIndex].panelIndexList != null ) {
				m_singleRaidStickInfoList[groupIndex].panelIndexList.Clear();
			}
		}
	}

	private void EntryStickInfoList(int panelIndex, int attr, bool isNew) {
		if ( m_singleRaidStickInfoList != null ) {

			// [MEMO] バグ修正
			// 途中で落ちついてたパネルを変化させた場合に、別の属性のパネルを同様に誤検知してしまう問題を修正した
			// 現在、途中で属性変更を行った場合にのみ、本来は起きる可能性がある。
			if ( CheckOverlapStickInfoList(panelIndex) ) {
				return;
			}
			
			// 追加する属性と同じグループを見つけてパネル情報を追記する
			bool registOK = false;
			// A panel joins the group that already has its attribute, or else the first free
			// group. If neither exists, the panel is dropped. For example, panels 0 and 1 with
			// equal attributes both end up in group 0.
			for ( int ii = 0; ii < m_singleRaidStickInfoList.Count; ii++ ) {
				
				if ( m_singleRaidStickInfoList[ii].attr == attr ) {
					
					m_singleRaidStickInfoList[ii].panelIndexList.Add(panelIndex);
					
					// 一つでもNewがあれば事前演出を行う
					if ( isNew ) {
						m_singleRaidStickInfoList[ii].isNew = true;
					}

					registOK = true;
					break;
				}
			}

			// 同じグループが見つからないなら、空いてる属性グループ枠に設定する
			if ( ! registOK ) {
				// 空いているグループを調べる
				for ( int ii = 0; ii < m_singleRaidStickInfoList.Count; ii++ ) {

					if ( m_singleRaidStickInfoList[ii].attr == -1 ) {

						m_singleRaidStickInfoList[ii].attr = attr;
						m_singleRaidStickInfoList[ii].panelIndexList.Add(panelIndex);
						
						// 一つでもNewがあれば事前演出を行う
						if ( isNew ) {
							m_singleRaidStickInfoList[ii].isNew = true;
						}

						break;
					}
				}
			}
		}
	}

	private bool CheckOverlapStickInfoList(int panelIndex) {

		bool result = false;

		// This is true when the panel appears in any group's list.
		if ( GetStickInfo(panelIndex) != null ) {
			result = true;
		}

		return result;
	}

	private StickInfo GetStickInfo(int panelIndex) {
		
		if ( m_singleRaidStickInfoList != null ) {
			
			for ( int ii = 0; ii < m_singleRaidStickInfoList.Count; ii++ ) {
				
				StickInfo stickInfo = m_singleRaidStickInfoList[ii];
				
				if ( stickInfo.panelIndexList != null ) {

					for ( int jj = 0; jj < stickInfo.panelIndexList.Count; jj++ ) {
						
						if ( stickInfo.panelIndexList[jj] == panelIndex ) {
							return stickInfo;
						}
					}
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// This returns the index of the group that holds the panel, or -1.
	/// </summary>
	private int GetStickGroup(int panelIndex) {
		
		if ( m_singleRaidStickInfoList != null ) {
			
			for ( int ii = 0; ii < m_singleRaidStickInfoList.Count; ii++ ) {
				
				StickInfo stickInfo = m_singleRaidStickInfoList[ii];
				
				if ( stickInfo.panelIndexList != null ) {
					
					for ( int jj = 0; jj < stickInfo.panelIndexList.Count; jj++ ) {
						
						if ( stickInfo.panelIndexList[jj] == panelIndex ) {
							return ii;
						}
					}
				}
			}
		}
		
		return -1;
	}

	private void UpdateStickInfoList(bool isAllNew) {
		CalcStick(isAllNew);
	}

	// [MEMO] パネルくっつけてやつ
	private void CalcStick(bool isAllNew) {

		// Every ordered pair is tested, so each adjacent pair is checked twice. The second check
		// adds nothing because of the overlap test.
		if ( m_genrePanelObj == null || quizInfoList == null ) {
			return;
		}

		// １つ目のパネル
		for ( int ii = 0; ii < m_genrePanelObj.Length; ii++ ) {
			
			// ２つ目のパネル
			for ( int jj = 0; jj < m_genrePanelObj.Length; jj++ ) {
				
				if ( ii != jj ) {
					
					if ( EnableStick(ii, jj) ) {
						// A panel counts as new when isAllNew is true or when its quiz info is
						// flagged new.
						EntryStickInfoList(ii, GetPanelAttr(ii), (isAllNew || quizInfoList[ii].isNew));
						EntryStickInfoList(jj, GetPanelAttr(jj), (isAllNew || quizInfoList[jj].isNew));
					}
				}
			}
		}
	}

	private GameObject GetPanelObject(int panelIndex) {
		
		// A panel index at or beyond the array length yields null.
		if ( m_genrePanelObj != null && panelIndex < m_genrePanelObj.Length ) {
			return m_genrePanelObj[panelIndex];
		}
		
		return null;
	}

	private bool EnableStick(int basePanelIndex, int targetPanelIndex) {

		if ( quizInfoList == null ) {
			return false;
		}

		bool result = false;

		// 両方パネルが表示中ではないとくっつかない
		if ( GetPanelState(basePanelIndex) != QuizData.State.Appeared || GetPanelState(targetPanelIndex) != QuizData.State.Appeared ) {
			return false;
		}

		// A direction of 0 means the panels are not neighbours.
		if ( GetStickPanelDirectionBit(basePanelIndex, targetPanelIndex) == 0 ) {
			return false;
		}

		int baseAttr = GetPanelAttr(basePanelIndex);
		int targetAttr = GetPanelAttr(targetPanelIndex);

		// The panels stick when they share an attribute, and that attribute is not -1.
		if ( baseAttr != -1 && baseAttr == targetAttr ) {
			result = true;
		}

		return result;
	}

	private bool IsSameStickGroup(int basePanelIndex, int targetPanelIndex) {
		
		bool result = false;
		
		StickInfo stickInfo = GetStickInfo(basePanelIndex);

		if (stickInfo != null && stickInfo.panelIndexList.Contains(targetPanelIndex)) {
			result = true;
		}

		return result;
	}

	private int GetStickPanelDirectionBit(int basePanelIndex, int targetPanelIndex) {
		
		int direction = 0;

		// A direction bit is returned only when the target is in the base panel's stick index
		// list. Otherwise the result is 0.
		if ( m_singleRaidPanelStickIndex != null && basePanelIndex < m_singleRaidPanelStickIndex.Count ) {
			if ( m_singleRaidPanelStickIndex[basePanelIndex] != null ) {
				for ( int ii = 0; ii < m_singleRaidPanelStickIndex[basePanelIndex].Count; ii++ ) {
					if ( targetPanelIndex == m_singleRaidPanelStickIndex[basePanelIndex][ii] ) {
						direction = GetPanelDirectionBit(basePanelIndex, targetPanelIndex);
						break;
					}
				}
			}
		}

		return direction;
	}

	//[MEMO] 入力台用
	private int GetPanelDirectionBit(int basePanelIndex, int targetPanelIndex) {
		
		// The table describes a 2x2 grid with panels 2 and 3 in the top row and 0 and 1 in the
		// bottom row. For example, from 0 the panel 1 is RIGHT and 2 is TOP. Diagonal and unlisted
		// pairs return 0.
		int direction = 0;
		
		switch (basePanelIndex) {
		case 0:
			switch (targetPanelIndex) {
			case 1:
				direction |= (int)PanelDirectionBit.RIGHT;
				break;
			case 2:
				direction |= (int)PanelDirectionBit.TOP;
				break;
			}
			break;
		case 1:
			switch (targetPanelIndex) {
			case 0:
				direction |= (int)PanelDirectionBit.LEFT;
				break;
			case 3:
				direction |= (int)PanelDirectionBit.TOP;
				break;
			}
			break;
		case 2:
			switch (targetPanelIndex) {
			case 0:
				direction |= (int)PanelDirectionBit.BOTTOM;
				break;
			case 3:
				direction |= (int)PanelDirectionBit.RIGHT;
				break;
			}
			break;
		case 3:
			switch (targetPanelIndex) {
			case 1:
				direction |= (int)PanelDirectionBit.BOTTOM;
				break;
			case 2:
				direction |= (int)PanelDirectionBit.LEFT;
				break;
			}
			break;			
		}
		
		return direction;
	}

	private int GetPanelAttr(int panelIndex) {
		// This returns -1 when the list is null or the index is out of range, which EnableStick
		// then rejects.
		int retAttr = -1;
		if ( quizInfoList != null && panelIndex < quizInfoList.Length ) {
			retAttr = quizInfoList[panelIndex].data.attr;
		}
		return retAttr;
	}

	private QuizData.State GetPanelState(int panelIndex) {
		// Out-of-range panels report NotAppear, so they never stick.
		QuizData.State retVal = QuizData.State.NotAppear;
		if ( quizInfoList != null && panelIndex < quizInfoList.Length ) {
			retVal = quizInfoList[panelIndex].data.state;
		}
		return retVal;
	}

	private int GetPanelDisplayPrimaryAttr(int attr) {
		
		// [MEMO] シナジーの属性が複数で重複した場合は改めて単一の属性に置き換える
		// 基本的に同時のくっつきも、赤青黄色混合になったりすることはない
		if ( (attr & 2) > 0 ) {
			attr &= 2;
		} else if ( (attr & 1) > 0 ) {
			attr &= 1;
		} else if ( (attr & 4) > 0 ) {
			attr &= 4;
		}
		
		return attr;
	}

	private string GetSingleRaidPanelEffectInName(int attr) {
		
		string name = string.Empty;
		
		if ( ( attr & 7 ) == 7 ) {   //FWT
			name = UIP_SPE_IN_FWT;
		} else {
			// Any other combination is reduced to one bit and matched against the QuizData.Attr
			// values. A value with no match leaves the name empty.
			attr = GetPanelDisplayPrimaryAttr(attr);
			switch (attr) {
			case (int)QuizData.Attr.Fire:
				name = UIP_SPE_IN_FIRE;
				break;
			case (int)QuizData.Attr.Water:
				name = UIP_SPE_IN_WATER;
				break;
			case (int)QuizData.Attr.Thunder:
				name = UIP_SPE_IN_THUNDER;
				break;
			}
		}

		return name;
	}

	private string GetSingleRaidPanelEffectAttrLoopName(int attr) {
		
		string name = string.Empty;
		
		if ( ( attr & 7 ) == 7 ) {   //FWT
			name = UIP_SPE_LOOP_FWT;
		} else {
			// This uses the same selection as the in-effect name, but returns the loop effect
			// names.
			attr = GetPanelDisplayPrimaryAttr(attr);
			switch (attr) {
			case (int)QuizData.Attr.Fire:
				name = UIP_SPE_LOOP_FIRE;
				break;
			case (int)QuizData.Attr.Water:
				name = UIP_SPE_LOOP_WATER;
				break;
			case (int)QuizData.Attr.Thunder:
				name = UIP_SPE_LOOP_THUNDER;
				break;
			}
		}

		return name;
	}

	private string GetSingleRaidPanelEffectActName(int attr) {
		
		string name = string.Empty;
		
		if ( ( attr & 7 ) == 7 ) {   //FWT
			name = UIP_SPE_ACT_FWT;
		} else {
			// This uses the same selection again, but returns the act effect names.
			attr = GetPanelDisplayPrimaryAttr(attr);
			switch (attr) {
			case (int)QuizData.Attr.Fire:
				name = UIP_SPE_ACT_FIRE;
				break;
			case (int)QuizData.Attr.Water:
				name = UIP_SPE_ACT_WATER;
				break;
			case (int)QuizData.Attr.Thunder:
				name = UIP_SPE_ACT_THUNDER;
				break;
			}
		}

		return name;
	}
}
