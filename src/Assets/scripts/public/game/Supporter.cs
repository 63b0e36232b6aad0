/*
 * Models a battle helper that fires a skill action, and drives the per-event skill button and
 * gauge for that skill. Setup stores the SupporterData, creates the event UI and then attaches a
 * UI controller chosen by event type. CanBattleAction, CanBattleActionEnemyKill and
 * LotteryBattleActionPanel decide whether the action may fire. StartBattleAction then adds an
 * action component chosen by skill type, hands it parameters built from the deck and enemies, and
 * on completion destroys it and returns to Idle. The data object holds all shared counters (SP
 * turns, quiz turns, use limits, use state), and most members dereference it, so Setup must run
 * first. HAGAN_PANIC events count uses per quiz and a Wait/Used state driven by
 * NotifyQuizStateChange, while other events fill an SP turn gauge.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The Character overrides below report fixed values: never dead, attribute -1, and HP equal to max
/// HP at 10000.
/// </summary>
public class Supporter : Character
{
	//################################################################
	// const.
	//################################################################

	//!< ゲージの基準となる値.
	private const int NUM_GAUGE_BAR = 24;

	// 初期位置.
	private static readonly Vector3 SUPPORTER_DEFAULT_UI_POS = new Vector3( -50f, 350f, -100f );

	//################################################################
	// parameter.
	//################################################################

	// データ.
	private SupporterData m_data;

	//!< 状態.
	private State m_state;

	//!< バンドル.
	private GameObject m_bundleRoot;
	/// <summary>
	/// Replaced by _InstantiateBundle on each call that loads a bundle, then passed to the action's
	/// Setup; the ChainSlash branch of CPCStartAction reads its transform.
	/// </summary>
	private SupporterBundleController m_bundleCtrl;

	//!< 戦闘時アクション.
	private SupporterActionBase m_battleAction;

	//!< リソースホルダ.
	private ResourceHolder m_bundleHolder;

	//!< イベントUI.
	private GameObject m_supporterUI;

	//!< ButtonStartingBase.
	private ButtonStartingBase m_buttonStartingBase;

	//!< SupporterUIBase.
	private SupporterUIBase m_supporterUIBase;

	//!< クエストの状態.
	private QuizManager.State m_quizeState;

	//この助っ人の攻撃対象となる敵.
	private Enemy[] m_selectedEnemies;

	//################################################################
	// public.
	//################################################################

	//!< データ.
	public SupporterData Data {
		get {
			return m_data;
		}
	}

	/// <summary>
	/// Returns whichever controller SetupEventUI attached. It is null when no event UI was created
	/// or the type was not SpSkill, so UIOnly supporters get a UI object but no controller.
	/// </summary>
	public UnityEngine.MonoBehaviour GetSupporterUI()
	{
		if( m_buttonStartingBase != null )
		{
			return m_buttonStartingBase;
		}
		if( m_supporterUIBase != null )
		{
			return m_supporterUIBase;
		}
		return null;
	}

	/// <summary>
	/// 助っ人のIDをゲットします.
	/// </summary>
	public int ID {
		get {
			return m_data == null ? 0 : m_data.id;
		}
	}

	public bool IsIdle {
		get {
			return m_state == State.Idle;
		}
	}

	public bool HasBattleAction {
		get {
			return m_data != null && m_data.hasBattleAction();
		}
	}

	/// <summary>
	/// Checks only m_data, so battleAction and its condition must exist whenever data is set.
	/// </summary>
	public int Percentage {
		get {
			return m_data == null ? 0 : m_data.battleAction.condition.percent;
		}
	}

	//!< SPスキルが使えるターンによるパラメータ.
	public XorInt CurrentSpTurn {
		// No null check on m_data, so this needs Setup to have run; IsSpSkillActive,
		// AddSpSkillTurn and the gauge drawing all read this one stored value.
		get {
			return m_data.currentSpTurn;
		}
		private set {
			m_data.currentSpTurn = value;
		}
	}

	//!< クイズターン数.
	public int CurrentQuizTurn {
		get {
			return m_data == null ? 0 : m_data.currentQuizTurn;
		}
		// A write before Setup is dropped without effect.
		set {
			if ( m_data != null )
			{
				m_data.currentQuizTurn = value;
			}
		}
	}

	//!< 実時間で状態を使用するかのスイッチ.
	public bool IsRuntimeSupporterSkill {
		get {
			return m_data != null && m_data.isRuntimeSupporterSkill;
		}
		set {
			if( m_data != null )
			{
				m_data.isRuntimeSupporterSkill = value;
			}
		}
	}

	/// <summary>
	/// この助っ人の攻撃対象となる敵.
	/// </summary>
	public Enemy[] SelectedEnemies {
		get {
			return m_selectedEnemies;
		}
	}

	/// <summary>
	/// この助っ人の攻撃対象となる敵をセットする.
	/// </summary>
	/// <param name="selectedEnemies"></param>
	public void SetSelectedEnemies ( Enemy[] selectedEnemies )
	{
		// When non-null, _CreateBattleParam uses this array as given, dead enemies included,
		// instead of collecting living ones; passing null restores the default.
		m_selectedEnemies = selectedEnemies;
	}

	/// <summary>
	/// 助っ人データをセットアップします.
	/// </summary>
	/// <param name="data"></param>
	public void Setup( SupporterData data, ResourceHolder bundleHolder, bool isResume )
	{
		// With null data nothing is stored and no UI is built, and m_state keeps its default Idle.
		if( data == null )
		{
			return;
		}
		m_data = data;
		m_bundleHolder = bundleHolder;
		// A resumed quest keeps the first-turn flag saved in the data; a fresh start requests it,
		// though SetFirstTurnUpdateFlag leaves it alone during the quest's first battle.
		if( isResume == false )
		{
			SetFirstTurnUpdateFlag( true );
		}
		// The order matters: InstantiateEventUI creates m_supporterUI, which SetupEventUI needs
		// before it can attach a controller.
		InstantiateEventUI( data.supporterType );
		SetupEventUI( data.supporterType );
		_ChangeState( State.Idle );
	}

	/// <summary>
	/// 戦闘時アクションを起こせますか？
	/// (クイズの種類が一致しているか)
	/// </summary>
	/// <param name="quiz">問題.</param>
	public bool CanBattleAction( QuizData quiz )
	{
		//	芸をしていたら通らない.
		if( IsIdle == false )
		{
			return false;
		}

		// データが正しくなければ通らない.
		if( m_data == null )
		{
			return false;
		}

		// The genre gate follows. For example, quizTypes {2, 5} rejects a quiz of type 3, while
		// any list containing -1 passes every type.
		SupportActionCondition condition = m_data.battleAction.condition;
		if( condition == null )
		{
			return false;
		}

		// 現状の問題ジャンルが有効でなければ通らない.
		if( !condition.quizTypes.Contains( -1 ) /* 全クイズ対象 */ && !condition.quizTypes.Contains( quiz.type ) )
		{
			return false;
		}

		// ボスかどうか.
		int questState = EL_Singleton<QuestManager>.GetInstance().state;
		// With isBossOnly set, the action passes only while QuestManager reports the boss or
		// boss-encounter state.
		if( condition.isBossOnly && questState != QuestManager.STATE_BOSS && questState != QuestManager.STATE_BOSS_ENCOUNT )
		{
			return false;
		}

		//	条件に当てはまらなかったらはじく.

		return true;
	}

	/// <summary>
	/// 指定されたIDで動作条件が発生し得るか判定.
	/// </summary>
	/// <param name="enemyId"></param>
	/// <returns></returns>
	public bool CanBattleActionEnemyKill ( int enemyId )
	{
		//	芸をしていたら通らない.
		if( IsIdle == false )
		{
			return false;
		}

		// データが正しくなければ通らない.
		if( m_data == null )
		{
			return false;
		}

		// Unlike CanBattleAction, quiz genre and boss phase play no part here; only the Idle state
		// and whether enemyId appears in triggerEnemies decide.
		SupportActionCondition condition = m_data.battleAction.condition;
		if( condition == null )
		{
			return false;
		}

		//	指定された敵IDが撃破対象に含まれているかで判定.
		if ( false == condition.triggerEnemies.Contains(enemyId) )
		{
			return false;
		}

		//	条件に当てはまらなかったらはじく.

		return true;
	}

	/// <summary>
	/// 助っ人種類の取得
	/// </summary>
	/// <returns></returns>
	public SupporterType GetSupporterType()
	{
		// Invalid before Setup, so comparisons against SpSkill or KillRewardSpSkill are false
		// until data exists.
		if(m_data == null)
		{
			return SupporterType.Invalid;
		}
		else
		{
			return m_data.supporterType;
		}
	}

	/// <summary>
	/// 戦闘時アクションを起こせますか？
	/// (パネルの抽選を行い結果によって発動する)
	/// </summary>
	/// <param name="quiz">問題.</param>
	public bool LotteryBattleActionPanel( QuizData quiz, float addRatio = 0 )
	{
		// The lottery runs only after every CanBattleAction gate passes. For example, percent 30
		// with addRatio 0.1 sends 0.4 to Utils.Roulette.
		if( CanBattleAction( quiz ) == false )
		{
			return false;
		}

		// 0 - 100のパーセント値を比率に変換.
		float ratio = ( m_data.battleAction.condition.percent / 100.0f );
		ratio += addRatio;
		return Utils.Roulette( ratio );
	}

	/// <summary>
	/// 戦闘時アクションのスタート
	/// </summary>
	/// <param name="delay"></param>
	public void StartBattleAction( float delay )
	{
		// These early returns leave the state Idle and attach no component.
		if(m_data == null || m_data.hasBattleAction() == false){
			return;
		}

		if(m_data.battleAction.skillData == null){
			return;
		}

		// バンドルをインスタンス化する.
		if( m_bundleHolder != null )
		{
			// With no holder or no resource, m_bundleRoot and m_bundleCtrl are not reassigned
			// here.
			m_bundleRoot = _InstantiateBundle( m_bundleHolder.Resource );
		}

		QuestStepEventInfo eventInfo = GameManager.GetInstance().GetCurrentQuestEventInfo();
		// CPC events pick their action in CPCStartAction. Skill types outside its three cases
		// return there without assigning m_battleAction.
		if( eventInfo != null && eventInfo.eventDungeonPlayType == Consts.EVENT_DUNGEON_PLAY_TYPE.CPC )
		{
			CPCStartAction();
		}else
		{
			//	使用スキル毎のアクション.
			switch( (SkillData.Type)m_data.battleAction.skillData.type ){
				// Each case adds a new action component of the matching class to this GameObject.
				// The completion callback below destroys it again.
				case SkillData.Type.SupporterNonAttrAttack:				m_battleAction = gameObject.AddComponent<SupporterBattleActionEffectNonAttrAttack>();			break;
				case SkillData.Type.SupporterMeteor:					m_battleAction = gameObject.AddComponent<SupporterBattleActionEffectMeteor>();					break;
				case SkillData.Type.SupporterBreakAttack:				m_battleAction = gameObject.AddComponent<SupporterBattleActionEffectBreakAttack>();				break;
				case SkillData.Type.SupporterAddEnemyHaganPanic:		m_battleAction = gameObject.AddComponent<SupporterBattleActionAddEnemyHaganPanic>();			break;

				//	パネル抽選が無い芸.
				case SkillData.Type.PartyATFiled:						m_battleAction = gameObject.AddComponent<SupporterBattleActionPartyATField>();			break;
				case SkillData.Type.SpecialPanel:						m_battleAction = gameObject.AddComponent<SupporterBattleActionSpecialPanel>();			break;

				case SkillData.Type.Attack:								m_battleAction = gameObject.AddComponent<SupporterBattleActionAttack>();				break;
				case SkillData.Type.PercentageAttack:					m_battleAction = gameObject.AddComponent<SupporterBattleActionPercentageAttack>();		break;
				case SkillData.Type.Resurrection:						m_battleAction = gameObject.AddComponent<SupporterBattleActionResurrection>();			break;
				case SkillData.Type.Haste:								m_battleAction = gameObject.AddComponent<SupporterBattleActionHaste>();					break;
				case SkillData.Type.Guard:								m_battleAction = gameObject.AddComponent<SupporterBattleActionGuard>();					break;
				case SkillData.Type.Recover:							m_battleAction = gameObject.AddComponent<SupporterBattleActionRecover>();				break;
				case SkillData.Type.RecoverStatus:						m_battleAction = gameObject.AddComponent<SupporterBattleActionRecoverStatus>();			break;
				case SkillData.Type.StatusGuard:						m_battleAction = gameObject.AddComponent<SupporterBattleActionStatusGuard>();			break;
				case SkillData.Type.PowerUp:							m_battleAction = gameObject.AddComponent<SupporterBattleActionPowerUp>();				break;
				case SkillData.Type.AttackBoost:						m_battleAction = gameObject.AddComponent<SupporterBattleActionAttackBoost>();			break;
				case SkillData.Type.FullRecover:						m_battleAction = gameObject.AddComponent<SupporterBattleActionFullRecover>();			break;
				case SkillData.Type.SupporterNonAttrChainSlash:			m_battleAction = gameObject.AddComponent<SupporterBattleActionNoELChainSlash>();		break;
				case SkillData.Type.Stock:								m_battleAction = gameObject.AddComponent<SupporterBattleActionStock>();					break;
				case SkillData.Type.Berserk:							m_battleAction = gameObject.AddComponent<SupporterBattleActionBerserk>();				break;

				// Skill types not listed fall back to a plain attack action.
				default:												m_battleAction = gameObject.AddComponent<SupporterBattleActionAttack>();				break;
			}
		}

		// SPスキルのスキル発動可能ターンと現在のターンを初期化.
		ResetSpSkillTurn();
		// Limited-use events spend one use and mark the skill Used when it launches, before the
		// action itself runs.
		if ( eventInfo != null && IsEventLimitedSupporterSkill() == true )
		{
			PostActionLimitedSpSkill();
		}
		IsRuntimeSupporterSkill = false;

		// スキルを実行します.
		if( m_battleAction != null )
		{
			// The action receives m_bundleCtrl, which is null if no bundle was ever instantiated,
			// and a parameter set snapshotted from the current cards and enemies.
			m_battleAction.Setup( m_bundleCtrl, _CreateBattleParam() );

			QuestManager qm = QuestManager.GetInstance();
			if(qm!=null)
			{
				// Observers hear of the supporter use before the action starts.
				qm.NotifyObserver(new EventData(EventData.Pattern.UseSuppoter, null));

			}

			// This callback runs when the action ends. It returns quiz flow after SP skills, tears
			// down CPC presentation, destroys the component and goes back to Idle.
			m_battleAction.Action( delay, () =>
			{
				// SPスキル後に自分に戻す.
				if( GetSupporterType() == SupporterType.SpSkill ||
				    GetSupporterType() == SupporterType.KillRewardSpSkill )
				{
					// Control is handed back only if the quiz is still in its SpecialSkill state.
					if ( QuizManager.GetInstance().GetState() == QuizManager.State.SpecialSkill )
					{
				
						// GATLIN ends through FinishSupporterAction and restarts the quiz-turn
						// countdown, then redraws it. Other events finish the special skill and
						// redraw the gauge with the start button off.
						if(GameManager.GetInstance().GetEventDungeonPlayType() == Consts.EVENT_DUNGEON_PLAY_TYPE.GATLIN)
						{
							QuizManager.GetInstance().FinishSupporterAction(Consts.EVENT_DUNGEON_PLAY_TYPE.GATLIN);

							IsRuntimeSupporterSkill = false;
							ResetCurrentQuizTurn();
							UpdateRemainTurnUI();
						}
						else
						{
							QuizManager.GetInstance().FinishSSkill( false, (SkillData.Type)GetSpSkillData().type, false/*ゲージ突撃しない*/,false/*ゲージ突撃しない*/, false );
							SetTurnAndGauge();
							DeactiveButtonStarting();
						}
					}
				}
				if( eventInfo != null )
				{
					if( eventInfo.eventDungeonPlayType == Consts.EVENT_DUNGEON_PLAY_TYPE.CPC)
					{
						CPCEndAction();
					}
				}


				// Unity defers Destroy to the end of the frame. The Idle state set next lets
				// CanBattleAction pass again.
				Destroy( m_battleAction );
				_ChangeState( State.Idle );
			} );

			// Action state blocks CanBattleAction and CanBattleActionEnemyKill until the
			// completion callback sets Idle.
			_ChangeState( State.Action );
		}
	}

	/// <summary>
	/// Picks a CPC-specific action class. Any other skill type returns before the cut-in and camera
	/// switch, leaving m_battleAction as it was.
	/// </summary>
	private void CPCStartAction()
	{
		switch ((SkillData.Type)m_data.battleAction.skillData.type){
			case SkillData.Type.Regeneration:	m_battleAction = gameObject.AddComponent<SupporterBattleSPActionRegenerationCPC>();	break;
			case SkillData.Type.Slowly:		m_battleAction = gameObject.AddComponent<SupporterBattleSPActionSlowlyCPC>();		break;
			case SkillData.Type.ChainSlash:
				m_battleAction = gameObject.AddComponent<SupporterBattleSPActionChainSlashCPC>();
				// ChainSlash hands the Animator found under the bundle's "World" child to the
				// bundle controller; without that child no animator is set.
				Transform worldRoot = m_bundleCtrl.transform.FindChild("World");
				if( worldRoot != null )
				{
					Animator anim = worldRoot.GetComponentInChildren<Animator>();
					m_bundleCtrl.SetAnimator(anim);
				}
				break;
			default: return;
		}

		// The cast expects the deck's supporter UI to be the ButtonStartingCPC that SetupEventUI
		// attaches for SpSkill supporters in CPC events.
		ButtonStartingCPC supporterUI = DeckManager.I.GetSupporterUI() as ButtonStartingCPC;
		supporterUI.PlayEventCutInEffectList();

		Camera mainCamera = GameManager.I.BattleCamera;
		// The battle camera is hidden. The CPC UI's skill camera becomes the deck's external
		// camera and post-effect target, and CPCEndAction undoes both.
		mainCamera.gameObject.SetActive(false);
		Camera skillCamera = supporterUI.SkillCamera.CameraDefault;
		DeckManager.GetInstance().SetExternalCamera(skillCamera);
		PostEffectController.GetInstance().Register(skillCamera);

		List<Supporter> supporterList = DeckManager.I.GetSupporterList();
		// Every other supporter in the deck list has its SP turns zeroed. This supporter's own
		// count is zeroed later in StartBattleAction.
		for( int i = 0, num = supporterList.Count; i < num; ++i )
		{
			if( supporterList[i] != this )
			{
				supporterList[i].ResetSpSkillTurn();
			}
		}
	}

	/// <summary>
	/// Reverses CPCStartAction: spawned card objects are destroyed, the battle camera is shown
	/// again, the skill camera object is destroyed and the external camera is cleared.
	/// </summary>
	private void CPCEndAction()
	{
		ButtonStartingCPC supporterUI = DeckManager.I.GetSupporterUI() as ButtonStartingCPC;
		for( int i = 0, num = supporterUI.CardList.Count; i < num; ++i )
		{
			CPCCard card = supporterUI.CardList[i];
			if( card != null && card.gameObject != null )
			{
				Destroy( card.gameObject );
			}
		}

		GameManager.I.BattleCamera.gameObject.SetActive(true);
		if( supporterUI.SkillCamera != null )
		{
			Destroy( supporterUI.SkillCamera.gameObject );
		}
		DeckManager.GetInstance().ResetExternalCamera();
		List<Supporter> supporterList = DeckManager.I.GetSupporterList();
		// Assumes the deck list has at least one entry. If this supporter is not first, the first
		// one's gauge is redrawn and its button disabled.
		if( supporterList[0] != this)
		{
			supporterList[0].SetTurnAndGauge();
			supporterList[0].DeactiveButtonStarting();
		}
	}


	/// <summary>
	/// クエスト中のアクションをスタートする
	/// </summary>
	public void StartQuestAction()
	{
		
	}

	/// <summary>
	/// イベントUIのセットアップ
	/// </summary>
	/// <param name="supporterType"></param>
	public void SetupEventUI( SupporterType supporterType )
	{
		// Nothing is attached without an instantiated UI, a GameManager or a current event. Only
		// the SpSkill type gets a controller below.
		if( m_supporterUI == null )
		{
			return;
		}

		GameManager gm = GameManager.GetInstance();
		if( gm == null )
		{
			return;
		}
		QuestStepEventInfo eventInfo = gm.GetCurrentQuestEventInfo();
		if( eventInfo == null )
		{
			return;
		}

		var eventType = eventInfo.eventDungeonPlayType;

		switch( supporterType )
		{
		case SupporterType.SpSkill:
			// The controller class follows the event type. Only GATLIN gets the plain
			// SupporterUIBase, and the rest get a ButtonStartingBase subclass.
			switch( eventType )
			{
			// カットインを行わないイベント用のExecutor作成
			case Consts.EVENT_DUNGEON_PLAY_TYPE.DIETRICH2:
			case Consts.EVENT_DUNGEON_PLAY_TYPE.CORRECT_QUIZ_FOR_USE_SKILL:
				m_buttonStartingBase = m_supporterUI.AddComponent<ButtonStartingDie>();
				break;
			// クイズを行わないイベント用Executor作成
			case Consts.EVENT_DUNGEON_PLAY_TYPE.GATLIN:
				m_supporterUIBase = m_supporterUI.AddComponent<SupporterUIBase>();
				break;
			case Consts.EVENT_DUNGEON_PLAY_TYPE.CPC:
				m_buttonStartingBase = m_supporterUI.AddComponent<ButtonStartingCPC>();
				break;
			// クイズ毎にスキル使用回数
			case Consts.EVENT_DUNGEON_PLAY_TYPE.HAGAN_PANIC:
				m_buttonStartingBase = m_supporterUI.AddComponent<ButtonStartingHagan4>();
				break;
			default:
				m_buttonStartingBase = m_supporterUI.AddComponent<ButtonStartingEve>();
				break;
			}

			var spSkillData = GetSpSkillData();
			if( spSkillData != null )
			{
				switch( eventType )
				{
				// スキルゲージを使用するイベント用
				case Consts.EVENT_DUNGEON_PLAY_TYPE.CPC:
					{
						// Shows the turns still needed and fills the gauge by ratio. For example,
						// timing 8 with 6 stored turns shows 2 and a fill of 0.75.
						m_buttonStartingBase.SetDisplayTurn( spSkillData.timing - CurrentSpTurn );

						var supporter = m_buttonStartingBase as ButtonStartingCPC;
						supporter.SetGauge( CurrentSpTurn / (float)spSkillData.timing );
					}
					break;
				// クイズ毎に設定回数使えるイベント用
				case Consts.EVENT_DUNGEON_PLAY_TYPE.HAGAN_PANIC:
					{
						var supporter = m_buttonStartingBase as ButtonStartingHagan4;
						// HAGAN_PANIC shows the remaining use count and enables the button as
						// IsSpSkillActive decides.
						supporter.SetDisplaySkillLimit( m_data.currentSkillLimit );
						m_buttonStartingBase.ActiveStartingButton( IsSpSkillActive() );
					}
					break;
				// 残りターンのみ表示
				case Consts.EVENT_DUNGEON_PLAY_TYPE.GATLIN:
					// GATLIN shows remaining quiz turns instead of SP turns.
					m_supporterUIBase.SetDisplayTurn( GetRemainTurn() );
					break;

				// 通常はターン制バーゲージ
				default:
					m_buttonStartingBase.SetDisplayTurn( spSkillData.timing - CurrentSpTurn );
					// The mask offset is the filled share of NUM_GAUGE_BAR steps. For example,
					// timing 8 with 3 stored turns gives 24 * 3 / 8 = 9.
					m_buttonStartingBase.SetGaugeMaskPositionX( Mathf.FloorToInt( NUM_GAUGE_BAR * CurrentSpTurn / spSkillData.timing ) );
					m_buttonStartingBase.ActiveStartingButton( IsSpSkillActive() );
					break;
				}
			}
			break;
		}
	}

	/// <summary>
	/// 残りターンのUIを更新する.
	/// </summary>
	public void UpdateRemainTurnUI()
	{
		// m_supporterUIBase is set only for GATLIN, so for other events this does nothing.
		if( m_supporterUIBase == null )
		{
			return;
		}

		int remainTurn = GetRemainTurn();
		m_supporterUIBase.SetDisplayTurn( remainTurn );
		m_supporterUIBase.PlayTurnUIScaleUpAnim();
	}

	/// <summary>
	/// アクション発動までの残りターン数を取得する.
	/// </summary>
	/// <returns></returns>
	public int GetRemainTurn()
	{
		// For example, actionInterval 5 with 3 quiz turns counted gives 2, and 5 or more counted
		// turns clamp to 0 instead of going negative.
		int remainTurn = m_data.battleAction.actionInterval - CurrentQuizTurn;
		if( remainTurn <= 0 )
		{
			return 0;
		}
		return remainTurn;
	}

	/// <summary>
	/// クイズターン数のリセット.
	/// </summary>
	public void ResetCurrentQuizTurn()
	{
		CurrentQuizTurn = 0;
	}

	/// <summary>
	/// 助っ人のターンを更新する必要があるか.
	/// </summary>
	/// <returns></returns>
	public bool NeedUpdateCurrentTurn()
	{
		// Turns advance when enemies remain and either the recorded battle turn differs from
		// QuestManager's, or it is battle turn 0 with the first-turn flag set. Once
		// AdjustButtleTurnCount copies the current turn, this is false for that turn except in
		// that turn-0 case.
		QuestManager qm = QuestManager.GetInstance();
		if( qm == null || m_data == null )
		{
			return false;
		}

		// 敵がいなかったら助っ人のターンカウントは更新しない.
		var em = EnemyManager.GetInstance();
		if( em.IsEnemyEmpty() == true )
		{
			return false;
		}

		if( IsMatchBattleCount() == false )
		{
			return true;
		}

		return ( qm.currentBattleTurn == 0 ) && m_data.isFirstTurnUpdate;
	}

	/// <summary>
	/// ターン中最初の戦闘かどうか.
	/// </summary>
	/// <param name="flag"></param>
	public void SetFirstTurnUpdateFlag( bool flag )
	{
		QuestManager qm = QuestManager.GetInstance();
		if( qm == null )
		{
			return;
		}

		// 初回ターンを更新するかどうか.
		if( m_data != null )
		{
			// During the quest's first battle the stored flag stays as it was, whatever value is
			// passed.
			bool isFirstBattle = qm.IsFirstBattle();
            if(isFirstBattle){
                return;
            }
            m_data.isFirstTurnUpdate = flag;
		}
	}

	/// <summary>
	/// 戦闘回数を調整する.
	/// </summary>
	public void AdjustButtleTurnCount()
	{
		if( m_data == null )
		{
			return;
		}
		// Records the current battle turn so that IsMatchBattleCount matches it.
		m_data.battleTurnCount = QuestManager.GetInstance().currentBattleTurn;
	}

	/// <summary>
	/// 戦闘回数が一致するか.
	/// </summary>
	/// <returns></returns>
	private bool IsMatchBattleCount()
	{
		// Dereferences m_data, so callers check it first as NeedUpdateCurrentTurn does.
		return ( QuestManager.GetInstance().currentBattleTurn == m_data.battleTurnCount );
	}

	//################################################################
	// unity functions.
	//################################################################

	void Awake()
	{
	}

	void Start()
	{
	}

	void Update()
	{
		switch(m_state){
			case State.Idle:
				break;

			case State.Action:
				break;

			default:
				break;
		}
	}

	//################################################################
	// private functions.
	//################################################################

	/// <summary>
	/// ステートを変更します.
	/// </summary>
	/// <param name="s">ステート.</param>
	private void _ChangeState( State s ){
		m_state = s;
	}

	/// <summary>
	/// バンドルをこのオブジェクトの子供にする.
	/// </summary>
	/// <param name="bundle">Bundle.</param>
	private GameObject _InstantiateBundle( UnityEngine.Object bundle )
	{
		if( bundle == null )
		{
			return null;
		}

		// The instance is parented to this supporter at the local origin with unit scale.
		GameObject bundleObject = (GameObject)Instantiate( bundle );
		Transform t = bundleObject.transform;
		t.parent = gameObject.transform;
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;

		// A new controller is added on every call and replaces the previous m_bundleCtrl.
		m_bundleCtrl = bundleObject.AddComponent<SupporterBundleController>();
		if( m_data.battleAction != null && string.IsNullOrEmpty( m_data.battleAction.assetNameAdditional ) == false )
		{
			m_bundleCtrl.SetAdditionalAssetName( m_data.battleAction.assetNameAdditional );
		}

		if( m_data != null )
		{
			// Only KillRewardSpSkill bundles get the position-zero flag.
			if( m_data.supporterType == SupporterType.KillRewardSpSkill )
			{
				m_bundleCtrl.SetPositionZeroFlag( true );
			}
		}

		return bundleObject;
	}

	/// <summary>
	/// 戦闘時アクションのパラメータを作成します.
	/// </summary>
	/// <returns>The parameter.</returns>
	private SupporterActionParam _CreateBattleParam(){

		SupporterActionParam p = new SupporterActionParam();
		// Clear resets the parameter before it is filled. Attack skills then take their value from
		// the leader card's attack, cast to int.
		p.Clear();

		// 一旦渡す種類だけ入れます。
		p.skillData = m_data.battleAction.skillData;

		//スキルデータが攻撃なら、
		if(p.skillData.type==(int)SkillData.Type.Attack)
		{
			//リーダーカードから取得.
			p.value = (int)DeckManager.GetInstance().GetLeaderCard().param.attack;
		}
		else if( p.skillData.type == ((int)SkillData.Type.CollectTreasureUseSkill) )
		{
			// CollectTreasureUseSkill takes the event's current parameter, but only in a
			// COLLECT_TREASURE_USE_SKILL step; otherwise value keeps what Clear set.
			var questStepData = GameManager.GetInstance().GetCurrentQuestStepData();
			if( questStepData != null && questStepData.eventInfo != null && questStepData.eventInfo.eventDungeonPlayType == Consts.EVENT_DUNGEON_PLAY_TYPE.COLLECT_TREASURE_USE_SKILL)
			{
				var ctusData = questStepData.eventInfo.ctusData;
				if ( ctusData != null)
				{
					p.value = ctusData.currentParam;
				}
			}
		}

		// 攻撃可能なカード（生きているカード）.
		var validCardList = new List<Card>();
		// Dead cards are dropped unless the skill is Recover, so only a Recover skill sees dead
		// cards.
		var cardList = DeckManager.GetInstance().GetCardList();
		foreach( Card card in cardList )
		{
			// 死亡してる && 回復スキルじゃない時はスキップ.
			if( card.IsDead() && p.skillData != null && p.skillData.type != ((int)SkillData.Type.Recover )) {
				continue;
			}
			validCardList.Add( card );
		}

		// 攻撃可能なカードリスト.
		p.targetCardList = validCardList.ToArray();

		// 攻撃対象の敵リスト.
		if( SelectedEnemies != null )
		{
			p.targetEnemyList = SelectedEnemies;
		}
		else
		{
			// 通常の場合は生きてる敵が対象.
			var validEnemyList = new List<Enemy>();
			// Without a preset selection, every enemy alive at launch becomes a target, as a
			// snapshot array.
			var enemies = EnemyManager.GetInstance().GetAllEnemy();
			foreach ( var enemy in enemies ) 
			{
				if( enemy.IsDead() ){
					continue;
				}
				validEnemyList.Add( enemy );
			}
			p.targetEnemyList = validEnemyList.ToArray();
		}

		return p;
	}

	//################################################################
	// Character implements.
	//################################################################

	/// <summary>
	/// サポーターキャラクターが死んでるかどうか
	/// </summary>
	public override bool IsDead(){
		return false;
	}

	/// <summary>
	/// サポーターキャラクターの属性のＩＤ
	/// </summary>
	public override int GetAttr(){
		return -1;
	}

	/// <summary>
	/// サポーターのＨＰ
	/// </summary>
	public override int GetHP(){
		// そんなに大きくなくていいのだ.
		return 10000;
	}

	/// <summary>
	/// サポーターの最大ＨＰ
	/// </summary>
	public override int GetMaxHP(){
		// Matches GetHP, so HP over max HP is always 1.
		return 10000;
	}

	/// <summary>
	/// スキルデータの取得.
	/// </summary>
	/// <returns>The spskill.</returns>
	public override SkillData GetSpSkillData()
	{
		// Null if any link from data to skill is missing. IsSpSkillActive, AddSpSkillTurn,
		// SetTurnAndGauge and SetupEventUI use this as their guard.
		if( m_data == null )
		{
			return null;
		}

		if( m_data.battleAction == null )
		{
			return null;
		}
		if( m_data.battleAction.skillData == null )
		{
			return null;
		}

		return m_data.battleAction.skillData;
	}

	/// <summary>
	/// dispelスキルの判定
	/// </summary>
	public override bool checkDispel(int dispelStatusBitFlag){
		return false;
	}

	/// <summary>
	/// SPスキルが発動できる状態にあるか.
	/// </summary>
	/// <returns>The spskill.</returns>
	public bool IsSpSkillActive()
	{
		// イベント取得.
		QuestStepEventInfo eventInfo = GameManager.I.GetCurrentQuestEventInfo();
		//エラーチェック
		if( eventInfo == null )
		{
			// Outside any event the SP skill is never active.
			return false;
		}

		var skillData = GetSpSkillData();
		if( skillData == null )
		{
			return false;
		}

		var curState = QuizManager.GetInstance().GetState();

		// HAGAN_PANIC needs a remaining use, the GenreSelect quiz state and the Wait use state.
		// Other events need stored turns to reach timing, so timing 5 with 4 turns is still false.
		if( IsEventLimitedSupporterSkill() == true )
		{
			// 回数が使えるイベントでの判定.
			if( m_data.currentSkillLimit == 0 || curState != QuizManager.State.GenreSelect )
			{
				return false;
			}
			//スキル使用可能状態か.
			if(m_data.canUseSkillState != (int)UseSkillState.Wait)
			{
				return false;
			}
		}
		else
		{
			// ターンが使えるイベントの判定.
			if( CurrentSpTurn < skillData.timing )
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// SPスキルゲージを指定量増やす
	/// </summary>
	/// <param name="addTurn">増やすターン数.</param>
	public void AddSpSkillTurn(int addTurn)
	{
		// For example, timing 6 with 4 stored turns and addTurn 5 gives 9, which is clipped to 6.
		// A gauge already at timing ignores further adds.
		SkillData skillData = GetSpSkillData();
		if( skillData==null )
		{
			return;
		}

		//	既に発動できる位溜まっていれば、何もしない.
		if( CurrentSpTurn >= skillData.timing )
		{
			return;
		}

		//	外部から指定された量を加算.
		CurrentSpTurn += addTurn;

		//	加算した結果、発動できる時間を越えていたら、クリップ.
		if( CurrentSpTurn  > skillData.timing )
		{
			CurrentSpTurn = skillData.timing;
		}
	}

	/// <summary>
	/// スキル使用可能回数を減らす
	/// </summary>
	/// <param name="subLimit"></param>
	private void SubSpSkillLimit ( int subLimit )
	{
		if ( m_data == null )
		{
			return;
		}
		// For example, a limit of 2 minus 1 leaves 1 and redraws the HAGAN use count.
		if ( m_data.currentSkillLimit <= 0 )
		{
			return;
		}

		m_data.currentSkillLimit -= subLimit;

		//	UI更新.
		UpdateDisplaySpSkillLimit(m_data.currentSkillLimit);
	}

	/// <summary>
	/// スキル使用後のアクション.
	/// </summary>
	private void PostActionLimitedSpSkill()
	{
		// スキル使用回数を消費.
		SubSpSkillLimit( 1 );

		// スキル使用済みに変更.
		SetUseSkillState( (int)UseSkillState.Used );
	}

	/// <summary>
	/// 助っ人ターンがあるイベントかどうかを判定する.
	/// </summary>
	/// <returns></returns>
	private bool IsEventLimitedSupporterSkill()
	{
		// HAGAN_PANIC is the only event treated as use-limited. Most limit and use-state methods
		// here branch on this test.
		QuestStepEventInfo eventInfo = GameManager.I.GetCurrentQuestEventInfo();
		if( eventInfo == null )
		{
			return false;
		}

		// ハガンイベントかどうかの判定.
		if( eventInfo.eventDungeonPlayType == Consts.EVENT_DUNGEON_PLAY_TYPE.HAGAN_PANIC )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 助っ人ターンを利用可能にするかどうか
	/// </summary>
	/// <returns></returns>
	private bool IsEventEnableSupporterSkillOnlyGenreSelect()
	{
		QuestStepEventInfo eventInfo = GameManager.I.GetCurrentQuestEventInfo();
		if( eventInfo == null )
		{
			return false;
		}

		// ハガンイベントかどうかの判定.
		if( eventInfo.eventDungeonPlayType == Consts.EVENT_DUNGEON_PLAY_TYPE.HAGAN_PANIC )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 助っ人ターンの使用状態
	/// </summary>
	/// <param name="skillState"></param>
	public void SetUseSkillState ( int skillState )
	{
		// Without a controller, the state is not written to m_data either, so
		// CheckSupporterSkillButton and IsSpSkillActive keep reading the earlier value.
		if( m_buttonStartingBase == null )
		{
			return;
		}
		if( IsEventLimitedSupporterSkill() == true )
		{
			// The cast expects the ButtonStartingHagan4 that SetupEventUI attaches for SpSkill
			// supporters in HAGAN_PANIC.
			var supporter = m_buttonStartingBase as ButtonStartingHagan4;
			m_data.canUseSkillState = skillState;
			supporter.SetUseSkillState( skillState );
		}
	}

	/// <summary>
	/// 助っ人ターンのUI描画を更新.
	/// </summary>
	/// <param name="skillLimit"></param>
	private void UpdateDisplaySpSkillLimit( int skillLimit )
	{
		if( m_buttonStartingBase == null )
		{
			return;
		}

		if( IsEventLimitedSupporterSkill() == true )
		{
			var supporter = m_buttonStartingBase as ButtonStartingHagan4;
			supporter.SetDisplaySkillLimit( m_data.currentSkillLimit );
		}
	}

	/// <summary>
	/// 助っ人ターンのスキル回数のリセット.
	/// </summary>
	public void ResetSpSkillLimit()
	{
		// Reads m_data unchecked, so it requires Setup. It refills uses to the maximum, redraws
		// the count and returns to Wait.
		m_data.currentSkillLimit = m_data.maxSkillLimit;

		UpdateDisplaySpSkillLimit( m_data.currentSkillLimit );

		// スキル使用可状態にする.
		SetUseSkillState( (int)UseSkillState.Wait );
	}

	/// <summary>
	/// クイズの状態変化に合わせて助っ人スキルボタンを更新する.
	/// </summary>
	/// <param name="quizState"></param>
	public void NotifyQuizStateChange( QuizManager.State quizState )
	{
		QuestStepEventInfo eventInfo = GameManager.I.GetCurrentQuestEventInfo();
		if( eventInfo == null )
		{
			return;
		}

		// ハガンイベントかどうかの判定.
		if( eventInfo.eventDungeonPlayType != Consts.EVENT_DUNGEON_PLAY_TYPE.HAGAN_PANIC )
		{
			return;
		}

		// Supporters without the HAGAN controller are skipped. For the rest, the quiz state is
		// stored and forwarded before the button is updated.
		var supporter = m_buttonStartingBase as ButtonStartingHagan4;
		if( supporter == null )
		{
			return;
		}

		m_quizeState = quizState;
		supporter.SetSupporterQuizState( m_quizeState );

		switch( quizState )
		{
		// 何もしない状態(助っ人スキルボタンを無効化)
		case QuizManager.State.Quiz:
		case QuizManager.State.Encount:
		case QuizManager.State.GenreMove:
			supporter.UpdateSupporterSkillButton( false );
			break;

		// 助っ人ターンの受付状態.
		case QuizManager.State.TurnStart:
		case QuizManager.State.GenreSelect:
			// TurnStartでフラグリセットが間に合わないため、GenreSelect中もチェックを行う.
			if( CheckSupporterSkillButton( UseSkillState.Used ) )
			{
				supporter.UpdateSupporterSkillButton( false );
			}
			else
			{
				// 0 is UseSkillState.Wait, so this reopens the skill for the current turn.
				SetUseSkillState( 0 );
				supporter.UpdateSupporterSkillButton( true );
			}
			break;

		// それ以外では何もしない.
		case QuizManager.State.Pre:
		case QuizManager.State.GenreEntry:
			break;

		// Used is cleared here, so the next TurnStart or GenreSelect enables the button again.
		case QuizManager.State.Defense:
		case QuizManager.State.Win:
		case QuizManager.State.TurnEnd:
		case QuizManager.State.EnemyPanic:
			SetUseSkillState( (int)UseSkillState.Wait );		// 助っ人スキルの発動可能状態に戻す.
			break;
		}
	}

	/// <summary>
	/// 助っ人スキルの使用状態が指定の状態かどうか.
	/// </summary>
	/// <param name="skillState"></param>
	public bool CheckSupporterSkillButton ( UseSkillState skillState )
	{
		bool result = false;
		// Outside HAGAN_PANIC this is false whatever state is stored.
		if ( IsEventLimitedSupporterSkill() == true && m_data.canUseSkillState == (int)skillState )
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// 助っ人スキル使用回数のリセット.
	/// </summary>
	public void ResetSupporterSkill()
	{
		if( IsEventLimitedSupporterSkill() == true )
		{
			ResetSpSkillLimit();
		}
	}

	/// <summary>
	/// 助っ人ターンのリセット.
	/// </summary>
	public void ResetSpSkillTurn()
	{
		// Only the stored count changes; SetTurnAndGauge redraws the UI.
		CurrentSpTurn = 0;
	}

	/// <summary>
	/// 助っ人ターンUIを有効にする.
	/// </summary>
	public void ActivateButtonStarting()
	{
		if( m_buttonStartingBase == null )
		{
			return;
		}

		// ボタンを有効化する
		m_buttonStartingBase.ActiveStartingButton( true );
	}


	/// <summary>
	/// 助っ人ターンUIを無効にする.
	/// </summary>
	public void DeactiveButtonStarting()
	{
		if( m_buttonStartingBase == null )
		{
			return;
		}

		// ボタンを無効化する
		m_buttonStartingBase.ActiveStartingButton( false );
	}

	/// <summary>
	/// 助っ人ゲージの描画内容を更新.
	/// </summary>
	public void SetTurnAndGauge()
	{
		if( m_buttonStartingBase == null )
		{
			return;
		}
		SkillData spSkillData = GetSpSkillData();
		if( spSkillData == null )
		{
			return;
		}
		// The turn text updates whenever a skill exists. Then CPC gets a ratio gauge, HAGAN_PANIC
		// no gauge, and other events the NUM_GAUGE_BAR mask, using the same arithmetic as
		// SetupEventUI.
		m_buttonStartingBase.SetDisplayTurn( spSkillData.timing - CurrentSpTurn );

		QuestStepEventInfo eventInfo = GameManager.I.GetCurrentQuestEventInfo();
		if( eventInfo == null )
		{
			return;
		}
		if( eventInfo.eventDungeonPlayType == Consts.EVENT_DUNGEON_PLAY_TYPE.CPC )
		{
			// ゲージ表示
			var supporter = m_buttonStartingBase as ButtonStartingCPC;
			supporter.SetGauge( CurrentSpTurn / (float)spSkillData.timing );
		}
		else if( !IsEventLimitedSupporterSkill() )
		{
			m_buttonStartingBase.SetGaugeMaskPositionX( Mathf.FloorToInt( NUM_GAUGE_BAR * CurrentSpTurn / spSkillData.timing ) );
		}
	}

	/// <summary>
	/// Instantiates the event UI.
	/// </summary>
	/// <param name="supporterType">Supporter type.</param>
	public void InstantiateEventUI( SupporterType supporterType )
	{
		// Only SpSkill and UIOnly build event UI; Panel and the other types get none.
		switch( supporterType )
		{
		case SupporterType.SpSkill:
		case SupporterType.UIOnly:
			InstantiateEventSPSkillUI();
			break;
		}
	}

	/// <summary>
	/// イベントスキルUIのインスタンス化.
	/// </summary>
	private void InstantiateEventSPSkillUI()
	{
		GameManager gm = GameManager.GetInstance();
		if( gm == null )
		{
			return;
		}

		AreaData targetAreaData = gm.GetCurrentAreaData();
		if( targetAreaData == null )
		{
			return;
		}

		BattleBundleManager bm = BattleBundleManager.GetInstance();
		if( bm == null )
		{
			return;
		}

		QuestStepData questStepData = gm.GetCurrentQuestStepData();
		if( questStepData == null )
		{
			return;
		}

		var deckManager = DeckManager.I;
		var supporterList = deckManager.GetSupporterList();
		// If the deck already lists any supporter, no UI is created, m_supporterUI stays null and
		// SetupEventUI attaches nothing.
		if( supporterList.Count > 0 )
		{
			return;
		}

		// スキルUI作成.
		var eventType = questStepData.eventInfo != null ? questStepData.eventInfo.eventDungeonPlayType : Consts.EVENT_DUNGEON_PLAY_TYPE.NONE;

		// These five event types build the UI from the event's battleUIAssetName and pass the type
		// for positioning.
		switch( eventType )
		{
		case Consts.EVENT_DUNGEON_PLAY_TYPE.DIETRICH2:
		case Consts.EVENT_DUNGEON_PLAY_TYPE.GATLIN:
		case Consts.EVENT_DUNGEON_PLAY_TYPE.CORRECT_QUIZ_FOR_USE_SKILL:
		case Consts.EVENT_DUNGEON_PLAY_TYPE.CPC:
		case Consts.EVENT_DUNGEON_PLAY_TYPE.HAGAN_PANIC:
			var eventInfo = questStepData.eventInfo;
			if ( eventInfo == null) {
				break;
			}
			var supporterUIAssetName = eventInfo.battleUIAssetName;
			CreateSupporterUI( supporterUIAssetName, eventType );
			break;
		}

		// An EVE area also builds UI from the EVE quest's asset name. If an event UI was built
		// above too, m_supporterUI refers to this newer one.
		var targetAreaType = ( Consts.EVENT_AREA_TYPE )targetAreaData.eventAreaType;
		switch( targetAreaType )
		{
		case Consts.EVENT_AREA_TYPE.EVE:
			var eveQuestData = gm.GetEVEEventQuestData();
			if( eveQuestData == null )
			{
				break;
			}
			var uiAssetName = eveQuestData.uiAssetName;

			CreateSupporterUI( uiAssetName );
			break;
		}
	}

	/// <summary>
	/// 助っ人UIを生成してバトルUIの下に配置する.
	/// </summary>
	/// <param name="assetName"></param>
	private void CreateSupporterUI( string assetName, Consts.EVENT_DUNGEON_PLAY_TYPE eventType = Consts.EVENT_DUNGEON_PLAY_TYPE.NONE )
	{
		// The resource is looked up by the "uip_" prefix and asset name. A missing resource leaves
		// m_supporterUI unchanged.
		Object bundleObj = BattleBundleManager.I.GetEventUIResource( "uip_", assetName );
		if( bundleObj == null )
		{
			return;
		}

		m_supporterUI = (GameObject)Instantiate( bundleObj );
		var rootTransform = m_supporterUI.transform;

		// A new root under the battle UI carries the position: GATLIN uses its own placement,
		// others adjust SUPPORTER_DEFAULT_UI_POS for the device, and then the battle UI anchor
		// offset is subtracted.
		var uiRoot = new GameObject( "UIPRoot" );
		uiRoot.transform.parent = GameManager.GetInstance().battleUI.transform;
		switch( eventType )
		{
		case Consts.EVENT_DUNGEON_PLAY_TYPE.GATLIN:
			uiRoot.transform.localPosition = PhoneTypeAdjustManager.GetInstance().GetUIPPositionForGatlin();
			break;
		default:
			uiRoot.transform.localPosition = PhoneTypeAdjustManager.GetInstance().GetUIPPosition( SUPPORTER_DEFAULT_UI_POS );
			break;
		}
		uiRoot.transform.localPosition -= PhoneTypeAdjustManager.GetInstance().GetBattleUiAnchorPos();

		// The UI is reparented under the root, its transform is reset, and it is then placed by
		// the asset bundle's own parameters.
		rootTransform.parent = uiRoot.transform;
		Utils.InitTransform( rootTransform );

		Utils.SetUIPPositionByAssetBundleParam( ref m_supporterUI );
	}

	/// <summary>
	/// アクション発動条件となる敵のIDリストを取得する
	/// </summary>
	/// <returns></returns>
	public int[] GetTriggerEnemies()
	{
	    // Null when data, action or condition is missing.
	    if( Data == null || Data.battleAction == null || Data.battleAction.condition == null )
	    {
	        return null;
	    }
		return Data.battleAction.condition.triggerEnemies;
	}

	/// <summary>
	/// Implicit values count up from Invalid = -1, so None is 0 and KillRewardSpSkill is 4.
	/// </summary>
	public enum SupporterType : int
	{
		Invalid = -1,	// 不正.
		None,			//未定義の状態.
		Panel,			//戦闘時パネルによる発動
		SpSkill,		//Spスキル(ゲージを貯めて発動可能になる)
		UIOnly,			//UIPrefabを使用するが, スキルの使用は出来ないタイプ.
		KillRewardSpSkill,	//Spスキル(撃破報酬がスキル特定)
	};

	/// <summary>
	/// Idle is the default value, so a supporter counts as Idle before Setup.
	/// </summary>
	private enum State
	{
		Idle,
		Action,
	};

	// スキル使用側でのスキル使用判定.
	public enum UseSkillState
	{
		/// <summary>
		/// Compared as ints with m_data.canUseSkillState. Wait is 0, the literal
		/// NotifyQuizStateChange passes.
		/// </summary>
		NotUse = -1,	// スキル使用不可.
		Wait,			// スキル使用可能.
		Used,			// スキル使用済み.
	};
}
