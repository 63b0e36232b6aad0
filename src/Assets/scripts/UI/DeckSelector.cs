/*
 * Shows one user deck at a time in two holders, lets the player move between decks by swipe or
 * jump button, and opens a card status view when a card icon is tapped. InitDeck must run first:
 * it loads the main deck, records the limiter and cost-over results, slides the holder in, and
 * ends in OnInitDeckComplete, which invokes the caller's callback and builds the voice-setting and
 * easy-quiz icons. Each deck change loads the current deck into mainHolder and the target into
 * subHolder, slides both 600 units, and commits currentDeckNo from a callback 0.5 s later. While
 * the status view is open, the GUI camera is the overlay camera, and a dialog counter switches it
 * back and forth around dialogs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;

public class DeckSelector : MonoBehaviour {
	private const float SWIPE_LENGTH = 40f;

	/// <summary>
	/// ToLeft slides the current deck toward negative x while the new one enters from +600; ToRight
	/// is the mirror image.
	/// </summary>
	private enum Direction {
		ToLeft,
		ToRight,
	}

	/// <summary>
	/// mainHolder shows the deck being left or closed, and subHolder receives the incoming deck
	/// during a slide.
	/// </summary>
	[SerializeField] private DeckHolder mainHolder;
	[SerializeField] private DeckHolder subHolder;
	[SerializeField] private GameObject arrowL;
	[SerializeField] private GameObject arrowR;
	[SerializeField] private GameObject text;
	[SerializeField] private GameObject costOverAlert;
	/// <summary>
	/// When false, InitDeck skips the slide-in and calls OnInitDeckComplete at once.
	/// </summary>
	[SerializeField] private bool initTransition = true;
	[SerializeField] private EX2D_Button m_yesButton = null;
	/// <summary>
	/// If left unset, InitDeck falls back to the GUI controller's camera; OpenUserCardStatus gives
	/// up when this is null.
	/// </summary>
	[SerializeField] private Camera HelperListOverLayCamera = null; // カードステータス表示用フロントレンズ
	[SerializeField] private Transform deckRootTransform = null;
	[SerializeField] private GameObject deckCollision = null;

	/// <summary>
	/// Changed only in a slide's completion callback, so during a move it still names the deck
	/// being left.
	/// </summary>
	public int currentDeckNo{get;private set;}
	public bool isMoving{get{return isDeckMoving;}}
	/// <summary>
	/// Checked only by the swipe handlers; InitDeck resets it to false.
	/// </summary>
	public bool lockDeck = false;
	private bool isDeckMoving = false;
	/// <summary>
	/// Result of the limiter for the deck checked last; _ChangeDeck updates it before the slide, so
	/// during a move it describes the target deck.
	/// </summary>
	private bool m_isValidDeck = true;
	private System.Action<bool> m_onLegendActive = null;

	// カードステータス表示系
	public delegate bool IsEnableToViewCardStatus();
	public delegate void OnUserCardPressedDelegate( UserDeckData _deckData );
	private cardStatusView m_cardStatausView = null;
	/// <summary>
	/// Set as soon as the image request starts, so IsOpenCardStatusView is already true before the
	/// view object exists and a second tap is rejected.
	/// </summary>
	private bool m_isOpenCardStatusView = false;
	private bool m_ForceNotToOpenStatusView = false;
	private System.Action m_Callback_BeforeViewCardStatus = null;
	private System.Action m_Callback_AfterFinishViewCardStatus = null;
	private IsEnableToViewCardStatus m_IsEnableToViewCardStatus = null;
	/// <summary>
	/// Number of dialogs open over the status view; the overlay camera is restored only when it
	/// drops back to zero.
	/// </summary>
	private int dialogReferCount = 0; //ダイアログ参照カウント

	private IDeckLimiter m_deckLimiter = null; //デッキ制約制御

	#region ShowDeckList Delegate
	public delegate void ShowDeckList( int deckNo );
	private ShowDeckList showDeckListDelegate = null;
	public void setShowDeckListDelegate( ShowDeckList delegateFunc ) {
		this.showDeckListDelegate = delegateFunc;
	}
	//! 演出でサブフロントホリゾントに移ったときのコールバック
	public void SetOnLegendActiveCallback( System.Action<bool> _callback ) { this.m_onLegendActive = _callback; }
	#endregion

	public bool IsOpenCardStatusView {
		get {
			return m_cardStatausView != null || m_isOpenCardStatusView;
		}
	}

	public void SetForceNotToOpenStatusView( bool _flag ) {
		m_ForceNotToOpenStatusView = _flag;
	}

	public bool IsForceNotToOpenStatusView() {
		return m_ForceNotToOpenStatusView;
	}

	#region InitDeck
	private bool m_isDeckCostOver = false;
	private GameObject m_battleVoiceSettingObj = null;
	private BattleVoiceSetting m_battleVoiceSetting = null;
	private QuizEasyModeIcon m_quizEasyModeIcon = null;
	private bool m_isEnabledQuizEasyMode = false;
	/// <summary>
	/// offsetY moves deckRootTransform vertically; questData only feeds the easy-quiz flag, and
	/// deckLimiter stays in use for every later deck change.
	/// </summary>
	public void InitDeck( Action callback, QuestData questData = null,IDeckLimiter deckLimiter = null, float offsetY = 0f ) {
		lockDeck = false;
		currentDeckNo = EL_Singleton<GameManager>.GetInstance().GetMainDeckNo();
		SetMainDeck( currentDeckNo );
		initDeckCallback = callback;
		// With no questData the easy-mode flag keeps its previous value, false on the first call.
		if( questData != null ) {
			m_isEnabledQuizEasyMode = questData.isEnabledQuizEasyMode;
		}
		m_deckLimiter = deckLimiter; //デッキ制約を保存
		// Both checks run before any animation, so the yes button colour and the cost flag are
		// ready when OnInitDeckComplete shows the alert.
		CheckValidDeckLimit( currentDeckNo );
		CheckCostOver( currentDeckNo );
		if( deckRootTransform != null ) {
			deckRootTransform.localPosition = new Vector3( 0.0f, offsetY, 0.0f );
		}
		if( initTransition ) {
			// Returning from the deck scene places the holder at the centre with no slide and
			// completes immediately.
			if( EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene() ) {
				mainHolder.gameObject.transform.localPosition = new Vector3(0,0,0);

				// 防衛戦で敵前衛からフロント表示の場合はレイアウトを調整
				if( EL_Singleton<GameManager>.GetInstance().IsDefender() )
				{
					this.text.transform.localPosition = new Vector3(0,-100,-1);
				}
				else{
					Vector3 textPos = this.text.transform.localPosition;
					this.text.transform.localPosition = new Vector3(0,textPos.y, textPos.z);
				}

				OnInitDeckComplete();
			}
			else{
				// Both holders start 600 units to the right, and mainHolder tweens to x = 0 in 0.2
				// s; OnInitDeckComplete runs from the tween's oncomplete.
				subHolder.transform.localPosition = new Vector3(600,0,0);
				mainHolder.transform.localPosition = new Vector3(600,0,0);
				if (!EL_Singleton<GameManager>.GetInstance().IsCoop2P()) {
					iTween.MoveTo(mainHolder.gameObject, iTween.Hash(
						"x",0,
						"time",0.2f,
						"easetype",iTween.EaseType.linear,
						"oncomplete","OnInitDeckComplete",
						"oncompletetarget", gameObject));
				} else {
					// In Coop2P the tween moves in local coordinates; the other branch uses
					// iTween's default world coordinates.
					iTween.MoveTo(mainHolder.gameObject, iTween.Hash(
						"x",0,
						"islocal",true,
						"time",0.2f,
						"easetype",iTween.EaseType.linear,
						"oncomplete","OnInitDeckComplete",
						"oncompletetarget", gameObject));
				}

				// 防衛戦で敵前衛からフロント表示の場合はレイアウトを調整
				if( EL_Singleton<GameManager>.GetInstance().IsDefender() )
				{
					// For a defender the text is first put at x = 600, y = -100; otherwise it
					// keeps its position and only x is tweened to 0.
					this.text.transform.localPosition = new Vector3(600,-100,-1);
				}
				iTween.MoveTo(this.text,iTween.Hash(
					"x",0,
					"time",0.2f,
					"easetype",iTween.EaseType.linear));
			}
		}
		else{
			OnInitDeckComplete();
		}

		// If the deck scene left a selection (above -1) that differs from the main deck, slide to
		// it after init; the coroutine resets the selection to -1.
		if( EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene() &&
			(EL_Singleton<GameManager>.GetInstance().getNowSelectedDeckNo() > -1) &&
			(EL_Singleton<GameManager>.GetInstance().getNowSelectedDeckNo() != this.currentDeckNo) ) {
			StartCoroutine( this.slideToNowSelectedDeck() );
		}

		// フロントレンズの未指定時、ゲームカメラを設定
		if( HelperListOverLayCamera == null ) {
			HelperListOverLayCamera = EL_Singleton< EX2D_GUIController >.GetInstance().GUICamera;
		}
	}

	/// <summary>
	/// Must be set by InitDeck before OnInitDeckComplete runs, since that method invokes it without
	/// a null check.
	/// </summary>
	private Action initDeckCallback = null;

	#region public method "OnInitDeckComplete"
	/// <summary>
	/// Runs from the intro tween or directly from InitDeck. For a defender only the cost alert is
	/// updated; otherwise the voice-setting object is created once and reused on later calls.
	/// </summary>
	public void OnInitDeckComplete() {
		initDeckCallback();

		if (EL_Singleton<GameManager>.GetInstance().IsDefender()) {
			// 防衛戦では非表示
			SwitchCostOverAlertActive(IsDeckCostOver());
			return;
		}

		//防衛戦以外では声設定音表示
		// 表示生成
		if (m_battleVoiceSettingObj == null) {
			// Loaded from Resources only on the first call; later calls just reactivate the
			// existing object.
			m_battleVoiceSettingObj = GameObject.Instantiate(Resources.Load(PATH_PREFAB_BATTLEVOICE)) as GameObject;
		} else {
			m_battleVoiceSettingObj.SetActive(true);
		}
		Utils.InitTransform(m_battleVoiceSettingObj.transform);
		m_battleVoiceSettingObj.transform.parent = transform;
		// Vertical offset from this object to mainHolder, reused as local y so the voice setting
		// sits level with the holder.
		var pos = mainHolder.transform.position - this.transform.position;
		m_battleVoiceSettingObj.transform.localPosition = new Vector3(0.0f, pos.y, 0.0f);
		// 設定声設定
		if (m_battleVoiceSetting == null) {
			m_battleVoiceSetting = m_battleVoiceSettingObj.GetComponent<BattleVoiceSetting>();
			// Without a BattleVoiceSetting component the object is destroyed and the method
			// returns, skipping the easy-quiz icon and the cost-over alert.
			if (m_battleVoiceSetting == null) {
				GameObject.Destroy(m_battleVoiceSettingObj);
				return;
			}
		}
		m_battleVoiceSetting.Init(this);
		// 声確認ボタン表示切替
		SwitchVoiceButtonActive(true);

		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		// The easy-quiz icon is handled only for normal or event quests outside the guild main
		// scene.
		if (gameManager.IsNormalQuest() || gameManager.IsEventQuest()) {
			if (gameManager.GetCurrentScene() != GameManager.SceneState.GUILD_MAIN) {
				int mode = EL_Singleton<PlayersStatus>.I.GetConfigStatus_EasyQuiz();
				// The icon is created only when the easy-quiz config value equals 2, and only
				// once.
				bool isEnableEasy = mode == 2;
				if (isEnableEasy && m_quizEasyModeIcon == null) {
					GameObject easyObj = GameObject.Instantiate(Resources.Load("Prefabs/Stage/QuizEasyModeIcon")) as GameObject;
					m_quizEasyModeIcon = easyObj.GetComponent<QuizEasyModeIcon>();
					Transform easyTransform = m_quizEasyModeIcon.transform;
					Vector3 vec = easyTransform.localPosition;
					// The prefab's local position is saved before InitTransform and restored after
					// reparenting, so its offset holds under the voice-setting object.
					Utils.InitTransform(easyTransform);
					easyTransform.parent = m_battleVoiceSettingObj.transform;
					easyTransform.localPosition = vec;
				}

				// Shows the quest's flag from InitDeck, not the config value; an icon that already
				// exists is refreshed even if the config no longer equals 2.
				if (m_quizEasyModeIcon != null) {
					m_quizEasyModeIcon.Setup(m_isEnabledQuizEasyMode);
				}
			}
		}

		SwitchCostOverAlertActive(IsDeckCostOver());
	}
	#endregion
	#endregion

	#region Change and Tap

	/// <summary>
	/// Moves to the previous deck, wrapping at the start. The voice setting and cost alert are
	/// hidden during the slide and restored by the completion callback.
	/// </summary>
	private void OnLHit() {
		if( isDeckMoving || lockDeck ) {
			return;
		}
		// 声設定非表示
		this.SwitchVoiceButtonActive(false);

		// コスト超過表示非表示
		this.SwitchCostOverAlertActive(false);

		// Set before the slide so swipes during the 0.5 s wait are ignored.
		this.isDeckMoving = true;
		int maxDeckNum = EL_Singleton<GameManager>.GetInstance().GetMaxDeckNum();
		int nextDeckNo = this.currentDeckNo - 1;
		// Wraps to the last deck: with 5 decks, deck 0 goes to 4.
		nextDeckNo = nextDeckNo>=0?nextDeckNo:maxDeckNum-1;

		this.ChangeDeck( currentDeckNo, nextDeckNo, Direction.ToRight, () => {
			this.currentDeckNo = nextDeckNo;
			this.isDeckMoving = false;
			// 声設定表示
			this.SwitchVoiceButtonActive(true);
			// コスト超過表示判定、更新
			this.SwitchCostOverAlertActive(IsDeckCostOver());
		});
	}

	/// <summary>
	/// Moves to the next deck; with 5 decks, (4 + 1) % 5 wraps deck 4 to 0.
	/// </summary>
	private void OnRHit() {
		if( isDeckMoving || lockDeck ) {
			return;
		}
		// 声設定非表示
		this.SwitchVoiceButtonActive(false);

		// コスト超過表示非表示
		this.SwitchCostOverAlertActive(false);

		this.isDeckMoving = true;
		int maxDeckNum = EL_Singleton<GameManager>.GetInstance().GetMaxDeckNum();
		int nextDeckNo = (this.currentDeckNo + 1) % maxDeckNum;

		this.ChangeDeck( currentDeckNo, nextDeckNo, Direction.ToLeft, () => {
			this.currentDeckNo = nextDeckNo;
			this.isDeckMoving = false;
			// 声設定表示
			this.SwitchVoiceButtonActive(true);
			// コスト超過表示判定、更新
			this.SwitchCostOverAlertActive(IsDeckCostOver());
		});
	}

	private void SetMainDeck( int deckNo ) {
		SetDeck( deckNo, mainHolder );
	}

	private void SetSubDeck( int deckNo ) {
		SetDeck( deckNo, subHolder );
	}

	/// <summary>
	/// Builds one OptionParam per card, in deck order, so the list lines up with the cards, then
	/// registers OnCardTapAction for taps. In Coop2P the manager's deck number is set here too, so
	/// during a slide it already holds the target deck.
	/// </summary>
	private void SetDeck( int deckNo, DeckHolder holder ) {
		UserDeckData[] userDeckData = EL_Singleton<GameManager>.GetInstance().GetUserDeck(deckNo);
		System.Collections.Generic.List<CardIconAppend.OptionParam> optionParams = new System.Collections.Generic.List<CardIconAppend.OptionParam>();
		foreach(UserDeckData ud in userDeckData){
			var param = new CardIconAppend.OptionParam();
			if( ud.exceedAwakeSkills != null ) {
				// With 3 exceed-awake skills the flag is true and the count is 3; an empty array
				// leaves the flag false and the count at its default.
				param.isExAwakeEquiped = ud.exceedAwakeSkills.Length > 0;
				if( param.isExAwakeEquiped ) {
					param.exAwakeEquipedNum = ud.exceedAwakeSkills.Length;
				}
			}
			param.isAwoke = ud.IsAwokeChara();
			optionParams.Add(param);
		}
		holder.SetupCards(userDeckData.ToList(), null, optionParams ); // 変身済みかわからないので第二引数はnull
		holder.SetCardDataAndDelegator(userDeckData, OnCardTapAction );
		holder.SetDeckNoText( deckNo );
		if (EL_Singleton<GameManager>.GetInstance().IsCoop2P()) {
			EL_Singleton<Coop2PManager>.GetInstance().CurrentDeckNo = deckNo;
		}
	}

	private void ChangeDeck( int fromNo, int toNo, Direction direction, System.Action callback ) {
		StartCoroutine(_ChangeDeck(fromNo,toNo,direction,callback));
	}

	/// <summary>
	/// Reloads both holders on every change because after the previous slide the visible deck sits
	/// in subHolder. The limiter, cost and change callbacks all run for the target deck before
	/// anything moves.
	/// </summary>
	IEnumerator _ChangeDeck( int fromNo, int toNo, Direction direction, System.Action callback ) {
		SetMainDeck(fromNo);
		SetSubDeck(toNo);

		CheckValidDeckLimit( toNo ); //デッキ制約を変更時の動作
		CheckCostOver( toNo );

		// Both change callbacks fire when the slide starts, while currentDeckNo still names the
		// old deck.
		if( m_changeDeckCallback != null ) {
			m_changeDeckCallback();
		}
		if( m_changeDeckCallbackWithNextDeckNo != null ) {
			m_changeDeckCallbackWithNextDeckNo( toNo );
		}

		// ToLeft: main goes from 0 to -600 and sub enters from +600 to 0, both in 0.2 s.
		if( direction == Direction.ToLeft ) {
			mainHolder.transform.localPosition = new Vector3(0,0,0);
			iTween.MoveTo(mainHolder.gameObject,iTween.Hash(
				"x",-600,
				"time",0.2f,
				"easetype",iTween.EaseType.linear));
			subHolder.transform.localPosition = new Vector3(600,0,0);
			iTween.MoveTo(subHolder.gameObject,iTween.Hash(
				"x",0,
				"time",0.2f,
				"easetype",iTween.EaseType.linear));
		}
		else{
			mainHolder.transform.localPosition = new Vector3(0,0,0);
			iTween.MoveTo(mainHolder.gameObject,iTween.Hash(
				"x",600,
				"time",0.2f,
				"easetype",iTween.EaseType.linear));
			subHolder.transform.localPosition = new Vector3(-600,0,0);
			iTween.MoveTo(subHolder.gameObject,iTween.Hash(
				"x",0,
				"time",0.2f,
				"easetype",iTween.EaseType.linear));
		}

		// The 0.5 s wait outlasts the 0.2 s tweens, so the callback sees both holders at rest.
		yield return new WaitForSeconds(0.5f);

		callback();
	}
	#endregion

	#region close anim
	private Action closeAnimationCallback = null;

	/// <summary>
	/// Reloads the current deck into mainHolder, which may be off screen after a slide, centres it,
	/// then slides it and the text out to x = 600; the callback runs when the holder's tween
	/// completes.
	/// </summary>
	public void CloseAnimation(Action callback) {
		SetMainDeck( currentDeckNo );
		// 声設定非表示
		this.SwitchVoiceButtonActive(false);
		// subHolder is parked off screen so only mainHolder is visible while sliding out.
		subHolder.transform.localPosition = new Vector3(600,0,0);
		mainHolder.transform.localPosition = new Vector3(0,0,0);

		closeAnimationCallback = callback;

		iTween.MoveTo(mainHolder.gameObject,iTween.Hash(
			"x",600,
			"time",0.2f,
			"easetype",iTween.EaseType.linear,
			"oncomplete","OnCloseAnimationComplete",
			"oncompletetarget", gameObject));

		// 防衛戦で敵前衛からフロント表示の場合はレイアウトを調整
		if( EL_Singleton<GameManager>.GetInstance().IsDefender() )
		{
			this.text.transform.localPosition = new Vector3(0,-100,-1);
		}
		iTween.MoveTo(this.text,iTween.Hash(
			"x",600,
			"time",0.2f,
			"easetype",iTween.EaseType.linear));
	}

	private void OnCloseAnimationComplete() {
		closeAnimationCallback();
	}
	#endregion

	private void SetArrow( int deckNo ) {
		bool isShowL = deckNo > 0;
		this.arrowL.renderer.enabled = isShowL;
		int maxDeckNum = EL_Singleton<GameManager>.GetInstance().GetMaxDeckNum();
		bool isShowR = deckNo < maxDeckNum - 1;
		this.arrowR.renderer.enabled = isShowR;
	}

	/// <summary>
	/// Shows the left arrow only above deck 0 and the right arrow only below the last deck; with 5
	/// decks, deck 4 shows only the left arrow. Only the renderers are toggled.
	/// </summary>
	public void SetArrow() {
		int deckNo = this.currentDeckNo;
		bool isShowL = deckNo > 0;
		this.arrowL.renderer.enabled = isShowL;
		int maxDeckNum = EL_Singleton<GameManager>.GetInstance().GetMaxDeckNum();
		bool isShowR = deckNo < maxDeckNum - 1;
		this.arrowR.renderer.enabled = isShowR;
	}

	/// <summary>
	/// Without FlagCheckAction a card tap does nothing, while the list button still works.
	/// </summary>
	public void SetCardTapCallBacks( System.Action BeforeViewCardStatus, System.Action AfterFinishViewCardStatus, IsEnableToViewCardStatus FlagCheckAction)
	{
		this.m_Callback_BeforeViewCardStatus = BeforeViewCardStatus;
		this.m_Callback_AfterFinishViewCardStatus = AfterFinishViewCardStatus;
		this.m_IsEnableToViewCardStatus = FlagCheckAction;
	}

	/// <summary>
	/// Only the sign of the total horizontal movement counts: a rightward swipe shows the previous
	/// deck, a leftward one the next, and zero does nothing.
	/// </summary>
	public void OnSwipe( TouchCollision.MoveParam param ) {
		if( param.totalMove.x > 0.0f ) {
			OnLHit();
		}
		else
		if( param.totalMove.x < 0.0f ) {
			OnRHit();
		}
	}

	/// <summary>
	/// Casts a ray forward from the tap point up to 1000 units and invokes the button on every hit
	/// whose name contains "Icon_" or "deckNoArea", so overlapping matches each fire.
	/// </summary>
	public void OnCardTap( TouchCollision.TouchParam param ) {
		Ray ray = new Ray(param.pos,Vector3.forward);
		var result = Physics.RaycastAll(ray, 1000);
		GameObject hitObj;
		foreach(var r in result){
			hitObj = r.collider.gameObject;
			if( hitObj.name.Contains("Icon_") || hitObj.name.Contains("deckNoArea") ) {
				hitObj.GetComponent<EX2D_Button>().InvokeCallBack();
			}
		}
	}

	/// <summary>
	/// Sums card costs and compares them to UserCostMax with a strict greater-than: 10 + 20 + 30 =
	/// 60 against a maximum of 60 is not over. A null deck leaves the previous flag unchanged.
	/// </summary>
	private void CheckCostOver( int deckNo ) {
		UserDeckData[] ud = EL_Singleton<GameManager>.GetInstance().GetUserDeck(deckNo);
		if (ud == null) {
			return;
		}
		int cost = 0;
		for (int i = 0, max = ud.Length; i < max; ++i) {
			cost += ud[i].cost;
		}
		int maxCost = EL_Singleton<PlayersStatus>.I.UserCostMax;

		m_isDeckCostOver = cost > maxCost;
	}

	/// <summary>
	/// When the cost-over status-down setting is disabled, the alert is forced hidden whatever
	/// isEnable says; otherwise SetActive is called only when the state actually changes.
	/// </summary>
	private void SwitchCostOverAlertActive(bool isEnable) {
		if( this.costOverAlert == null ) {
			return;
		}

		if (!EL_Singleton<PlayersStatus>.I.GetIsEnableCostOverStatusDown()) {
			if (this.costOverAlert.activeInHierarchy) {
				this.costOverAlert.SetActive(false);
			}
			return;
		}

		if( (isEnable != this.costOverAlert.activeInHierarchy) ) {
			this.costOverAlert.SetActive(isEnable);
		}
	}

#region 制約付きデッキの処理
	//制約の有無チェックと、チェック結果により演出などを制御する
	private void CheckValidDeckLimit( int deckNo ){
		// Only the button colour and the flag change here: white for a valid deck, grey for an
		// invalid one.
		if (CheckDeckLimit( deckNo ))
		{
			m_isValidDeck = true;
			this.ChangeYesButtonColor ( UnityEngine.Color.white );
		}
		else
		{
			m_isValidDeck = false;
			this.ChangeYesButtonColor ( UnityEngine.Color.gray );
		}
	}

	//制約のチェック、制御クラスにより自身がinterfaceの実装が違う
	//制約がない場合:デッキ構成の制限なしでtrueを返す
	//制約がある場合:チェックした結果を返す
	private bool CheckDeckLimit( int deckNo ){
		// 制約のチェック
		if( m_deckLimiter == null ){
			// With no limiter every deck counts as valid.
			return true;
		}
		return m_deckLimiter.CheckDeckLimit(deckNo);
	}

	//制約チェック結果によるボタンの色処理
	private void ChangeYesButtonColor ( UnityEngine.Color _col ){
		if ( m_yesButton != null ){
			m_yesButton.GetComponent<exSprite>().color = _col ;
		}
	}

	//制約チェックの結果を返す
	public bool IsValidDeck(){
		// Reflects the deck checked last, which during a slide is the target deck.
		return m_isValidDeck;
	}

#endregion
#region Callback
	private System.Action m_changeDeckCallback = null;
	public void SetChangeDeckCallback( System.Action callback ) { this.m_changeDeckCallback = callback; }
	private System.Action<int> m_changeDeckCallbackWithNextDeckNo = null;
	public void SetChangeDeckCallbackWithNextDeckNo( System.Action<int> callback ) { this.m_changeDeckCallbackWithNextDeckNo = callback; }
#endregion Callback

#region タップから呼び出されるメソッド達

	/// <summary>
	/// Gates run in order: null data, a pending network request, the enable check, the force flag,
	/// an already open view. The before-callback runs once the enable check passes, even if a later
	/// gate returns.
	/// </summary>
	private void OnCardTapAction( UserDeckData _deckData ) {
		UserDeckData userDeckData = _deckData;
		if( userDeckData == null ) {
			return;
		}
		if( NetworkRequestManager.GetInstance().isConnecting() ) {
			return;
		}
		if( m_IsEnableToViewCardStatus != null && m_IsEnableToViewCardStatus() ) {
			if( m_Callback_BeforeViewCardStatus != null ) {
				m_Callback_BeforeViewCardStatus();
			}
		}
		else {
			return;
		}

		// ビュー表示フラグがISだったら
		if( IsForceNotToOpenStatusView() ) {
			return;
		}
		if( IsOpenCardStatusView ) {
			return;
		}
		// Disables the holder buttons and sets the force flag until OpenUserCardStatus re-enables
		// them.
		EnableDeckEditViewButtons(false);
		//ビュー表示のリクエスト実施
		RequestOpenHelperCardStatus( userDeckData );
	}

	private void RequestOpenHelperCardStatus( UserDeckData deckData ) {
		m_isOpenCardStatusView = true;
		// 表示用画像のリクエスト、カードステータス表示へ渡す
		System.Collections.Generic.List<string> pathList = new System.Collections.Generic.List<string>();
		// Rarity SS and above use the extra middle-image path.
		if (deckData.rarity >= (int)Consts.RARITY.SS) {
			pathList.Add(Cards.GetExtraImagePath(deckData.middleImg));
		} else {
			pathList.Add(Cards.GetImagePath(deckData.middleImg));
		}
		pathList.Add(Cards.GetBigImagePath((Consts.RARITY)deckData.rarity, deckData.bigImg));
		NetworkRequestManager.GetInstance().requestImagesByPath(pathList.ToArray(),
			(int result, Texture2D[] textureArray) => {
				// Two or more textures are used as middle and big images; otherwise 1x1 blank
				// textures stand in.
				if( textureArray.Length >= 2 ) {
					OpenUserCardStatus( deckData, textureArray[0], textureArray[1], textureArray );
				}
		else {
					OpenUserCardStatus( deckData, new Texture2D(1,1), new Texture2D(1,1) );
				}
			}, 0, false );
	}

	private void OpenUserCardStatus( UserDeckData deckData, Texture2D midTexture, Texture2D bigTexture, Texture2D[] texArray = null ) {
		// はける前に呼ばれた時の対策
		try {
			if( gameObject == null ||
				HelperListOverLayCamera == null ) {
				EnableDeckEditViewButtons(true);
				return;
			}
		}
		catch( MissingReferenceException ) {
			EnableDeckEditViewButtons(true);
			return;
		}

		// カードステータス用セットアップ情報作成
		var info = new SetupInfo( deckData );
		info.SetImages( texArray, deckData.rarity );
		info.SetMiddleCardImage( midTexture );
		info.SetBigCardImage( bigTexture );
		// The big texture also serves as the high-resolution big image.
		info.SetBigHighCardImage( bigTexture );

		// カードステータス生成、表示
		var cardStatausViewObj = GameObject.Instantiate( Resources.Load("Prefabs/Card/cardstatusview") ) as GameObject;
		// Parented here first, moved in front of the overlay camera, then moved up to this
		// object's parent with unit scale.
		cardStatausViewObj.transform.parent = gameObject.transform;
		//強化したい時はここを少し前に出したり、 TouchCollider2D の TouchLayer 動的に変更と TouchCollider2D をUpdateしてみて
		cardStatausViewObj.transform.position = this.HelperListOverLayCamera.transform.position - new Vector3(0f, 0f, -500.0f); //別カメラ時にレイヤーを前に出す
		cardStatausViewObj.transform.parent = gameObject.transform.parent;
		cardStatausViewObj.transform.localScale = Vector3.one;
		m_cardStatausView = cardStatausViewObj.GetComponent<cardStatusView>();
		if( m_cardStatausView != null ) {
			m_cardStatausView.Setup( info, this.OnCardStatusViewCloseComplete
				, cardStatusView.TYPE.FOLLOWER_DETAIL
				, null	// 必殺技表示一時ストップ
				, true // 解放ボタン表示
				, false // 行動ゲージ、奥義ゲージ、自動化ラジオボタンの表示フラグ
			);
			m_cardStatausView.OnLegendActive += this.OnTapLegendButton;
			// The overlay camera drives the GUI while the view is open; the dialog events switch
			// it back for dialogs.
			EL_Singleton< EX2D_GUIController >.GetInstance().SetGUICamera( HelperListOverLayCamera );
			EL_Singleton< DialogManager >.GetInstance().OnOpenDialogEvent += this.OnOpenDialog;
			EL_Singleton< DialogManager >.GetInstance().OnCloseDialogEvent += this.OnCloseDialog;

			// Awake and ex-awake info dialogs use the same counter as DialogManager dialogs.
			m_cardStatausView.SetAwakeInfoDialogDelegate(
				() => {
					this.OnOpenDialog();
				}
				,() => {
					this.OnCloseDialog();
				}
			);
			m_cardStatausView.SetExAwakeInfoDialogDelegate(
				() => {
					this.OnOpenDialog();
				}
				,() => {
					this.OnCloseDialog();
				}
			);
		}
		// Runs whether or not the view component was found.
		EnableDeckEditViewButtons(true);
	}

	/// <summary>
	/// Undoes what OpenUserCardStatus set up: restores the GUI camera, unsubscribes dialog events,
	/// runs the after-callback, and clears both open markers so a new tap can open a view.
	/// </summary>
	private void OnCardStatusViewCloseComplete( int result ) {
		EL_Singleton< EX2D_GUIController >.GetInstance().ResetGUICamera();
		EL_Singleton< DialogManager >.GetInstance().OnOpenDialogEvent -= this.OnOpenDialog;
		EL_Singleton< DialogManager >.GetInstance().OnCloseDialogEvent -= this.OnCloseDialog;

		if( m_Callback_AfterFinishViewCardStatus != null ) {
			m_Callback_AfterFinishViewCardStatus();
		}
		if( m_cardStatausView != null ) {
			m_cardStatausView.OnLegendActive -= this.OnTapLegendButton;
			m_cardStatausView = null;
		}
		m_isOpenCardStatusView = false;
	}

	private void OnOpenDialog() {
		EL_Singleton< EX2D_GUIController >.GetInstance().ResetGUICamera();
		// Each open resets the camera and counts one more dialog.
		dialogReferCount++;
	}

	private void OnCloseDialog() {
		dialogReferCount--;
		// With two dialogs open, the first close leaves 1 and changes nothing; the second reaches
		// 0 and restores the overlay camera. The clamp keeps extra closes from going negative.
		if( dialogReferCount <= 0 ) {
			dialogReferCount = 0;
			EL_Singleton< EX2D_GUIController >.GetInstance().SetGUICamera( HelperListOverLayCamera );
		}
	}
#endregion


#region ゲーム中で使用
	public void onClickShowListBtn() {
		// Blocked only when an enable check exists and returns false, unlike card taps, which need
		// the check present.
		if( m_IsEnableToViewCardStatus != null && !m_IsEnableToViewCardStatus() ) {
			return;
		}
		if( showDeckListDelegate != null ) {	
			if ( !m_ForceNotToOpenStatusView ){		
				showDeckListDelegate( currentDeckNo );
			}
		}
	}

	/// <summary>
	/// The target comes from ButtonID and the slide is always ToRight. isDeckMoving and lockDeck
	/// are not consulted before moving.
	/// </summary>
	public void onClickJumpBtn( EX2D_Button btn ) {
		this.isDeckMoving = true;
		int deckNo = btn.ButtonID;
		if( deckNo == currentDeckNo ) {
			this.isDeckMoving = false;
			return;
		}
		// 声設定非表示
		this.SwitchVoiceButtonActive(false);
		Direction direction = Direction.ToRight;
		this.ChangeDeck( currentDeckNo, deckNo, direction, () => {
			currentDeckNo = deckNo;
			// 声設定表示
			this.SwitchVoiceButtonActive(true);
			isDeckMoving = false;
			// コスト超過表示判定、更新
			this.SwitchCostOverAlertActive(IsDeckCostOver());
		});
	}

	#region 付け替え遷移
	/// <summary>
	/// Waits 0.3 s, longer than the 0.2 s intro tween, then slides from the main deck to the
	/// selected one.
	/// </summary>
	IEnumerator slideToNowSelectedDeck() {
		// 声設定非表示
		this.SwitchVoiceButtonActive(false);
		yield return new WaitForSeconds(0.3f);
		int deckNo = EL_Singleton<GameManager>.GetInstance().getNowSelectedDeckNo();
		Direction direction = Direction.ToRight;
		this.ChangeDeck( currentDeckNo, deckNo, direction, () => {
			currentDeckNo = deckNo;
			// 声設定表示
			this.SwitchVoiceButtonActive(true);
			isDeckMoving = false;
			// コスト超過表示判定、更新
			this.SwitchCostOverAlertActive(IsDeckCostOver());
		});
		// Cleared right after the slide starts, so a later InitDeck does not repeat the jump.
		EL_Singleton<GameManager>.GetInstance().setNowSelectedDeckNo( -1 );
	}
	#endregion
#endregion


	public Camera GetHelperListOverLayCamera() { return this.HelperListOverLayCamera; }
	public void SetHelperListOverLayCamera( Camera helperListOverLayCamera ) { this.HelperListOverLayCamera = helperListOverLayCamera; }

	#region 声設定調整用プレハブ
	public bool IsDeckCostOver() { return m_isDeckCostOver; }

	// 声設定調整用プレハブパス
	const string PATH_PREFAB_BATTLEVOICE = "Prefabs/Stage/BattleVoiceSetting";

	/// <summary>
	/// Showing the setting refreshes its voice info so it matches the deck that has just become
	/// current.
	/// </summary>
	private void SwitchVoiceButtonActive( bool active ) {
		if( m_battleVoiceSettingObj != null ) {
			m_battleVoiceSettingObj.SetActive( active );
			if( active && m_battleVoiceSetting != null ) {
				m_battleVoiceSetting.RefreshVoiceInfo();
			}
		}
	}

	public void EnableVoiceButton(bool isEnable) {
		if( m_battleVoiceSetting != null ) {
			m_battleVoiceSetting.EnableSettingButton( isEnable );
		}
	}
#endregion

	/// <summary>
	/// Disabling the holder buttons also sets the force flag, which blocks card taps and the list
	/// button.
	/// </summary>
	private void EnableDeckEditViewButtons(bool isEnable) {
		EnableDeckHolderButton(isEnable);
		SetForceNotToOpenStatusView(!isEnable);
	}

	private void EnableDeckHolderButton(bool isEnable) {
		if( isEnable ) {
			mainHolder.SetDeckEditButtonEnabled();
			subHolder.SetDeckEditButtonEnabled();
		}
		else {
			mainHolder.SetDeckEditButtonDisabled();
			subHolder.SetDeckEditButtonDisabled();
		}
	}

	public GameObject GetDeckCollisiion() { return deckCollision; }

	#region public method "OnTapLegendButton"
	//! 演出でサブフロントホリゾントに移ったときのコールバック
	protected virtual void OnTapLegendButton( bool _isLegend ) {
		bool isActive = !_isLegend;

		// 声設定
		if( m_battleVoiceSettingObj != null ) {
			m_battleVoiceSettingObj.SetActive(isActive);
		}
		// Holder
		this.mainHolder.gameObject.SetActive(isActive);
		this.subHolder.gameObject.SetActive(isActive);
		// 矢印
		arrowL.SetActive(isActive);
		arrowR.SetActive(isActive);
		// テキスト
		text.SetActive(isActive);

		if( m_onLegendActive != null ) { m_onLegendActive( _isLegend ); }
	}
	#endregion
}
