/*
 * Runs the event-dungeon deck selection window from opening to quest start. Open places the level
 * button, registers the back button and deck-list callbacks, and downloads a banner when a path
 * exists; OnCompleteSetup then scales the window in, and that tween's completion shows and
 * initializes the deck selector, which reaches the PREPARATION state with Yes and No enabled. Yes
 * runs QuestConfirm's checks and then the dungeon-step request: on success the response is copied
 * into PlayersStatus and GameManager before the quest scene loads, and failures or cancels return
 * to PREPARATION through OnQuestConfirmComplete. Back or No closes the window and reports to the
 * delegate stored by Open.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// イベントダンジョンのデッキ編成画面
/// </summary>
public class EventPortalDeckChoice : MonoBehaviour
{
	/// <summary>
	/// Called from OnCompleteCloseWindow with m_pressedYes. Open resets that field to false.
	/// </summary>
	public delegate void OnCloseCompleteDelegate( bool pressedYES );

	[SerializeField]
	private SysFontText m_titleText;

	[SerializeField]
	private GameObject obj_title;

	[SerializeField]
	private GameObject obj_window;

	[SerializeField]
	private EX2D_Button ButtonYes;

	[SerializeField]
	private EX2D_Button ButtonNo;

	[SerializeField]
	private EX2D_Button ButtonBack;
	
	[SerializeField]
	private DeckSelector m_deckSelector = null;

	[SerializeField]
	private SysFontText m_explainText;

	[SerializeField]
	private GameObject m_explainNpc;

	[SerializeField]
	private GameObject m_eventIcon;	// イベントアイコン.

	[SerializeField]
	private Renderer m_bannerRendere;	// バナー表示.
	/// <summary>
	/// Holds the downloaded banner texture so that OnDestroy can release it.
	/// </summary>
	private Texture2D m_bannerTexture;

	[SerializeField]
	private GameObject	m_animationGuardCollider;

	[SerializeField]
	private DeckListManager m_deckListManager;			// デッキリストマネージャ

	[SerializeField]
	private HelperListManager m_helperList;
	[SerializeField]
	private TouchCollision m_helperTouchCollision;
	[SerializeField]
	private GameObject m_helperTitleObject;
	[SerializeField]
	private exSpriteFont m_helperTitle;

	[SerializeField]
	private TouchCollision helperDetailTouchCollision;

	[SerializeField]
	private GameObject m_confirmButtonYes;
	[SerializeField]
	private GameObject m_confirmButtonNo;
	[SerializeField]
	private GameObject m_bgRootObject;
	[SerializeField]
	private GameObject m_cover;

	private OnCloseCompleteDelegate onCloseCompleteDelegate;

	/// <summary>
	/// ChangeState maps each state to button enablement: SELECT_HELPER enables only Back,
	/// PREPARATION enables Yes, No and Back, and every other state disables all three.
	/// </summary>
	private enum STATE
	{
		OPEN = 0,
		SELECT_HELPER,
		PREPARATION,
		CONFIRM,
		BEFORE_CONFIRM,
		CLOSE,
	}

	/// <summary>
	/// Card-tap callbacks clear and reset this flag. They read it back through
	/// IsEnableToViewCharaStatus, which is passed to them as a delegate.
	/// </summary>
	private bool m_IsEnableToViewCharaStatus = true;	// キャラ詳細を表示できるかどうか.

	private System.Collections.ArrayList m_LevelList;
	private TouchCollision m_levelCol;
	/// <summary>
	/// Set by Open and copied into the retry data when the quest starts.
	/// </summary>
	private int m_currentQuestIndex;

	// 画面の状態
	private STATE currentState = STATE.OPEN;
	private EventPortalUI m_eventPortalUI;		// イベントポータルUI

	/// <summary>
	/// アニメーション中かどうか
	/// </summary>
	public bool IsAnimation
	{
		get
		{
			return m_IsAnimation;
		}
	}

	/// <summary>
	/// キャラステータスを表示できないフラグを立てる
	/// </summary>
	public void SetViewCharaStatusFlag()
	{
		this.m_IsEnableToViewCharaStatus = false;
	}

	/// <summary>
	/// キャラステータスを表示できないフラグをリセット
	/// </summary>
	public void ResetViewCharaStatusFlag()
	{
		this.m_IsEnableToViewCharaStatus = true;
	}

	/// <summary>
	/// キャラステータスを表示できるかどうかの確認
	/// </summary>
	/// <returns><c>true</c>, if enable to view char status was ised, <c>false</c> otherwise.</returns>
	public bool IsEnableToViewCharaStatus()
	{
		return this.m_IsEnableToViewCharaStatus;
	}

	/// <summary>
	/// 選択したデッキ番号を取得
	/// </summary>
	/// <returns>The de. </returns>
	public int GetDeckNO()
	{
		// Reads whatever deck the selector currently shows, so the value can change until the deck
		// is locked.
		return m_deckSelector.currentDeckNo;
	}

	/// <summary>
	/// 選択したヘルパーのユーザーIDを取得
	/// </summary>
	/// <returns>The select helper user identifier.</returns>
	public int GetSelectHelperUserId()
	{
		return m_selectedHelperUserId;
	}

	private QuestDataForEventDungeon m_questData;
	private GameObject m_levelObject;
	/// <summary>
	/// Generated once per QuestConfirm. Every retried step request in that confirm flow reuses it,
	/// including the one made after a stamina heal.
	/// </summary>
	private string m_token;
	private bool m_IsAnimation;
	private bool m_pressedYes;

	// ヘルパー
	private bool m_isHelperSelected = false; // ヘルパー選択を一度でも確定したかどうか
	private int m_selectedHelperUserId = 0;

	// デッキ
	public void SetOnLegendActiveCallback( Action<bool> _callback )
	{
		m_onLegendActive = _callback;
	}

	/// <summary>
	/// Registers the legend callback in Awake so that it is in place before Open runs.
	/// </summary>
	private void Awake()
	{
		if( m_deckSelector != null )
		{
			m_deckSelector.SetOnLegendActiveCallback( OnTapLegendButton );
		}
	}

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="handle">Handle.</param>
	/// <param name="data">Data.</param>
	public void Open( OnCloseCompleteDelegate handle, QuestDataForEventDungeon data, int questIndex, EventPortalUI raidPortal = null )
	{
		// Stores the portal UI, quest data and index, then builds the window in its closed pose.
		// OnCompleteSetup animates it open.
		m_eventPortalUI = raidPortal;

		m_questData = data;
		m_currentQuestIndex = questIndex;

		// レベルボタン生成.
		GameObject prefab = (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Event/HightQuiz/UI/EventPortalLevelButton" ) );
		m_levelObject = prefab;
		prefab.transform.parent = obj_window.transform;
		prefab.transform.localPosition = new Vector3( -600f, 111f, -50f );
		prefab.transform.localScale = Vector3.one;
		prefab.transform.localRotation = Quaternion.identity;

		var levelButton = prefab.GetComponent<EventPortalLevelButton>();
		// Quests with event text move the button up from y 111 to y 121.
		if( !string.IsNullOrEmpty( m_questData.eventStr ) )
		{
			// イベント文言があれば位置を少しあげる.
			prefab.transform.localPosition = new Vector3( -600f, 121f, -50f );
		}

		levelButton.SetData( m_questData, null, 0 );
		// Passing true includes inactive children, so every part of the button is moved to the
		// QuizUI layer.
		Transform[] list = levelButton.GetComponentsInChildren<Transform>( true );
		if( list != null )
		{
			var newLayer = LayerMask.NameToLayer( "QuizUI" );
			foreach( var c in list )
			{
				c.gameObject.layer = newLayer;
			}
		}

		this.onCloseCompleteDelegate = handle;
		this.m_pressedYes = false;

		m_eventIcon.SetActive( true );
		this.m_titleText.Text = GameString.GetString( "EVENT_QUEST_TITLE" );

		// Back starts at x -400, and OnCompleteSetup tweens it to x -181.
		ButtonBack.gameObject.transform.localPosition = new Vector3( -400f, 226f, -5f ) ;
		EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton( ButtonBack );

		// デッキを非表示にしておく.
		this.m_deckSelector.gameObject.SetActive( false );

		this.m_IsAnimation = false;
		// The title at scale zero and the window at y scale zero are the start values for the grow
		// tweens in OnCompleteSetup.
		base.gameObject.transform.localScale = Vector3.one;
		this.obj_title.transform.localScale = Vector3.zero;
		this.obj_window.transform.localScale = new Vector3( 1f, 0f, 1f );

		// リストが開いているかどうかの保持を設定
		this.m_deckSelector.setShowDeckListDelegate( this.showDeckList );
		// リストマネージャのセットアップ
		this.m_deckListManager.setIsSingleButton( true );
		// The list manager's change, show and hide callbacks route back into this class, and
		// PreparationToHelperSelect registers them again.
		this.m_deckListManager.setOnClickDeckChangeBtn( this.onClickDeckChangeBtn );
		this.m_deckListManager.setShowDeckListDelegate( this.showDeckListDelegate );
		this.m_deckListManager.setHideDeckListDelegate( this.hideDeckListDelegate );
		this.m_deckSelector.gameObject.SetActive( false );

		// With no banner path the setup continues at once with result 1 and a null array, which
		// skips the texture step.
		string bannerPath = EL_Singleton<EventPortalManager>.GetInstance().bannerPath;
		if( !string.IsNullOrEmpty( bannerPath ) )
		{
			List<string> bannerPathList = new List<string>();
			bannerPathList.Add( bannerPath );
			NetworkRequestManager.GetInstance().requestImagesByPath( bannerPathList, this.OnCompleteSetup, 0, false );
		}
		else
		{
			this.OnCompleteSetup( 1, null );
		}
	}

	private void OnCompleteSetup( int result, Texture2D[] texArray )
	{
		// The banner is applied only when the result is positive and a first texture exists. The
		// title and window tweens run in either case.
		if( result > 0 && texArray != null && texArray[0] != null )
		{
			m_bannerRendere.material.mainTexture = texArray[0];
			m_bannerTexture = texArray[0];
		}

		// スケーリングアニメーション開始.
		iTween.ScaleTo( this.obj_title, iTween.Hash( "scale", Vector3.one, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad ) );
		// iTween calls OnSelectHelperComplete by name on this object when the window finishes
		// growing, so that method name must stay in step with this string.
		iTween.ScaleTo( this.obj_window, iTween.Hash( "scale", Vector3.one, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnSelectHelperComplete", "oncompletetarget", base.gameObject ) );
		iTween.MoveTo( ButtonBack.gameObject, iTween.Hash( "x", -181f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeInOutQuad ) );
	}

	/// <summary>
	/// Enters SELECT_HELPER, fills the helper list with unexpired helpers, wires the touch
	/// collisions and opens the list over 0.3 seconds.
	/// </summary>
	private void OpenHelperList()
	{
		ChangeState( STATE.SELECT_HELPER );
		m_isHelperSelected = false;

		m_helperList.Initialize();
		m_helperList.Setup();	// 事前にセットアップを済ませておく
		m_helperList.transform.localScale = Vector3.one;

		HelperData[] helperListData = EL_Singleton<GameManager>.GetInstance().GetHelpersWithoutExpired();
		// The selection handler closes the list on the chosen helper and then calls
		// OnHelperCloseComplete.
		m_helperList.SetHelperListData( helperListData, delegate(HelperData helperData)
		{
			// このヘルパーを選択した
			if( !m_isHelperSelected )
			{
				// 代わりのバックボタン操作を一時的にやりすごす
				ButtonBack.ButtonEnable = false;

				// タップを確定時にボタン操作できないように
				m_isHelperSelected = true;
				// This id is sent with every dungeon-step request and used by
				// PreparationToHelperSelect to reposition the list.
				m_selectedHelperUserId = helperData.status.userId;

				// リストを閉じる
				m_helperList.CloseList( 0.3f, helperData.status.userId, -190f );

				// 画面を閉じ終わったらやるべきことをやる
				OnHelperCloseComplete();
			}
		} );

		// カードタップ時のコールバック登録
		m_helperList.SetCardTapCallBacks( () => 
		{
			// キャラ詳細を表示するフラグを折る
			this.SetViewCharaStatusFlag();
		},
		() => 
		{
			// キャラ詳細を表示するフラグをリセットする
			this.ResetViewCharaStatusFlag();
		},
		this.IsEnableToViewCharaStatus );

		// ヘルパースクロール用タッチコリジョン
		m_helperTouchCollision.gameObject.SetActive( true );
		// The collision forwards touch and swipe events to the helper list by method name.
		m_helperTouchCollision.Initialize( m_helperList.gameObject, "OnTouch", "OnSwipe", 16f );

		if(helperDetailTouchCollision != null)
		{
			helperDetailTouchCollision.gameObject.SetActive( false );
			// The detail collision forwards only card taps. It stays inactive until the helper
			// list is closed.
			helperDetailTouchCollision.Initialize(m_helperList.gameObject, "OnCardTap", string.Empty, 16f);
		}
		
		// タイトル文
		m_helperTitleObject.SetActive( true );
		m_helperTitle.text = GameString.GetString( "HELPER_SELECT_TITLE" );
		m_helperTitle.Commit();

		m_helperList.OpenList( 0.3f );
	}

	/// <summary>
	/// ヘルパーを閉じた
	/// </summary>
	private void OnHelperCloseComplete()
	{
		// Hides the helper title, turns on card-detail taps, and regrows the window so that the
		// same OnSelectHelperComplete path runs.
		m_helperTitleObject.SetActive( false );
		if(helperDetailTouchCollision != null) { helperDetailTouchCollision.gameObject.SetActive( true ); }

		// ヘルパーを閉じ終わったらデッキ表示へ
		iTween.ScaleTo( this.obj_window, iTween.Hash( "y", 1f, "time", 0.3f, "easetype", iTween.EaseType.easeInOutQuad, "oncomplete", "OnSelectHelperComplete", "oncompletetarget", base.gameObject ) );
	}

	private void OnSelectHelperComplete()
	{
		// Yes and No start with x scale 0, and OnOpenDeckComplete grows them back.
		this.ButtonYes.gameObject.transform.localScale = new Vector3( 0, 1, 1 );
		this.ButtonNo.gameObject.transform.localScale = new Vector3( 0, 1, 1 );
		
		// デッキを表示しておく.
		this.m_deckSelector.gameObject.SetActive( true );
		// The DeckCollision child is turned off while the deck initializes and turned back on in
		// OnOpenDeckComplete.
		GameObject jumpButton = this.m_deckSelector.gameObject.transform.FindChild("DeckCollision").gameObject;
		if(jumpButton)
		{
			jumpButton.SetActive(false);
		}
		this.m_deckSelector.gameObject.SetActive( true );

		// デッキを初期化しておく.
		this.m_deckSelector.InitDeck ( delegate(){
			// Runs when InitDeck finishes and moves the screen to PREPARATION.
			OnOpenDeckComplete();
		}, this.m_questData, this.m_questData.getDeckLimiter(), 0f);
		
		MoveLevelObject( false );

		// カードタップ時のコールバック登録
		this.m_deckSelector.SetCardTapCallBacks ( () => {
			this.SetViewCharaStatusFlag();
		}, () => {
			this.ResetViewCharaStatusFlag();
		}, this.IsEnableToViewCharaStatus);
		
		// OnOpenDeckComplete reads this flag to choose between instant and tweened Yes/No buttons.
		EL_Singleton<GameManager>.GetInstance().setIsFromeDeckScene( false );
	}

	/// <summary>
	/// true sends the level button back to x -600; false brings it to x 0.
	/// </summary>
	private void MoveLevelObject( bool isEscape )
	{
		if( this.m_levelObject != null )
		{
			iTween.MoveTo( this.m_levelObject, iTween.Hash( "x", isEscape ? -600f : 0f, "time", 0.2f, "islocal", true ) );
		}
	}

	private void OnOpenDeckComplete()
	{
		// Enters PREPARATION, which enables Yes, No and Back, and turns off helper-list scrolling.
		ChangeState( STATE.PREPARATION );
		m_helperTouchCollision.gameObject.SetActive( false );

		// When coming back from the deck scene, the buttons snap to full scale instead of growing
		// over 0.1 seconds.
		if (EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene())
		{
			this.ButtonYes.gameObject.transform.localScale = Vector3.one;
			this.ButtonNo.gameObject.transform.localScale = Vector3.one;
		}
		else
		{
			iTween.ScaleTo( this.ButtonYes.gameObject, iTween.Hash( "x", 1, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear ) );
			iTween.ScaleTo( this.ButtonNo.gameObject, iTween.Hash( "x", 1, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear ) );
		}
		
		GameObject jumpButton = this.m_deckSelector.gameObject.transform.FindChild("DeckCollision").gameObject ;
		if(jumpButton)
		{
			jumpButton.SetActive(true);
		}
	}

	/// <summary>
	/// Reverses the preparation step. It closes and hides the deck selector, disables and shrinks
	/// Yes/No, shows the helper list again at the chosen helper, and re-registers the list
	/// callbacks.
	/// </summary>
	private void PreparationToHelperSelect()
	{
		ButtonBack.ButtonEnable = false;
		m_deckSelector.CloseAnimation( delegate() {
			m_deckSelector.gameObject.SetActive( false );
		} );
		this.ButtonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
		this.ButtonNo.GetComponent<EX2D_Button>().ButtonEnable = false;
		iTween.ScaleTo( this.ButtonYes.gameObject, iTween.Hash( "x", 0f, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear ) );
		iTween.ScaleTo( this.ButtonNo.gameObject, iTween.Hash( "x", 0f, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.linear ) );

		// カードタップ時のコールバック登録
		m_helperList.SetCardTapCallBacks( () => 
		{
			// キャラ詳細を表示するフラグを折る
			this.SetViewCharaStatusFlag();
		},
		() => 
		{
			// キャラ詳細を表示するフラグをリセットする
			this.ResetViewCharaStatusFlag();
		},
		this.IsEnableToViewCharaStatus
		);

		m_isHelperSelected = false;
		m_helperTitleObject.SetActive( true );

		// ヘルパースクロール用タッチコリジョン
		m_helperTouchCollision.gameObject.SetActive( true );

		// Scrolls the list back to the helper picked before, using the stored user id.
		m_helperList.Reposition( 0.2f, m_selectedHelperUserId );
		if( helperDetailTouchCollision != null ) { helperDetailTouchCollision.gameObject.SetActive( false ); }

		ChangeState( STATE.SELECT_HELPER );

		m_helperTouchCollision.gameObject.SetActive( true );

		ResetViewCharaStatusFlag();		// 必ず閉じる

		// リストが開いているかどうかの保持を設定
		this.m_deckSelector.setShowDeckListDelegate( this.showDeckList );
		// リストマネージャのセットアップ
		this.m_deckListManager.setIsSingleButton( true );
		this.m_deckListManager.setOnClickDeckChangeBtn( this.onClickDeckChangeBtn );
		this.m_deckListManager.setShowDeckListDelegate( this.showDeckListDelegate );
		this.m_deckListManager.setHideDeckListDelegate( this.hideDeckListDelegate );
		m_deckSelector.SetForceNotToOpenStatusView( false );
	}

	// ステートの切り替え
	private void ChangeState( STATE state )
	{
		// Sets button enablement for the new state, then records the state that OnBackButton
		// switches on.
		switch( state )
		{
		case STATE.SELECT_HELPER:
			this.ButtonYes.ButtonEnable = false;
			this.ButtonNo.ButtonEnable = false;
			this.ButtonBack.ButtonEnable = true;
			break;
		case STATE.PREPARATION:
			this.ButtonYes.ButtonEnable = true;
			this.ButtonNo.ButtonEnable = true;
			this.ButtonBack.ButtonEnable = true;
			break;

		default:
			this.ButtonYes.ButtonEnable = false;
			this.ButtonNo.ButtonEnable = false;
			this.ButtonBack.ButtonEnable = false;
			break;
		}
		currentState = state;
	}

	/// <summary>
	/// Ignored while animating, while a card status view is open, while the deck is moving, or
	/// while the jump list is shown. Otherwise it locks the deck and closes the window from
	/// SELECT_HELPER or PREPARATION.
	/// </summary>
	private void OnBackButton( EX2D_Button button )
	{
		if (m_IsAnimation)
		{
			return;
		}
		if (m_deckSelector != null)
		{
			if (m_deckSelector.IsOpenCardStatusView || m_deckSelector.isMoving ||this.m_isShowingDeckJumpList)
			{
				return;
			}
			m_deckSelector.SetForceNotToOpenStatusView( true );
			m_deckSelector.lockDeck = true;
		}

		switch( currentState )
		{
		case STATE.SELECT_HELPER:
			CloseWindow();
			break;

		case STATE.PREPARATION:
			CloseWindow();
			break;
		}
	}

	/// <summary>
	/// Uses the same guards as Back, then locks the deck and enters CONFIRM, which disables all
	/// three buttons, before running QuestConfirm.
	/// </summary>
	private void OnPressedYes( EX2D_Button button )
	{
		// デッキ情報表示中なら操作禁止、デッキ変更をやめることを避けるため
		if (this.m_deckSelector.IsOpenCardStatusView || this.m_deckSelector.isMoving || this.m_isShowingDeckJumpList)
		{
			return;
		}
		m_deckSelector.SetForceNotToOpenStatusView( true );
		ChangeState( STATE.CONFIRM );
		m_deckSelector.lockDeck = true;

		{
			QuestConfirm();
		}
	}

	/// <summary>
	/// No behaves exactly like Back.
	/// </summary>
	private void OnPressedNo( EX2D_Button button )
	{
		OnBackButton( button );
	}

	/// <summary>
	/// Shows the helper list again and then continues with the quest checks.
	/// </summary>
	private void OnCompleteMovieAnim()
	{
		m_helperList.gameObject.SetActive( true );
		QuestConfirm();
	}

	//カードの上限をチェックしてデッキクエストを開始する
	private void OnCardLimitConfirmComplete( int result )
	{
		// Only result 0 returns the screen to PREPARATION here.
		if( result == 0 )
		{
			OnQuestConfirmComplete();
		}
	}

	/// <summary>
	/// クエストダンジョンに入る準備.
	/// </summary>
	public void QuestConfirm()
	{
		// Checks run in order, card limit first, then stamina cap, then device check, then cost
		// over, and the first match opens its dialog instead of the request. Example: with the
		// card limit exceeded, the stamina check is never reached.
		m_token = Utils.GenerateQuestToken();

		PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
		// A result other than NONE shows an error dialog whose close changes the scene to FATAL.
		Game.Error.Code injusticeError = Game.Device.Injustice.Check();

		// 持てるカードの上限なら確認ダイアログを表示する
		if ( status.IsOverCardLimit )
		{
			// The card-limit dialog reports back to OnCardLimitConfirmComplete.
			Utils.OpenCardLimitErrorDialog( OnCardLimitConfirmComplete );
		}
		// 必要な行動値が体上限を超えていたらダイアログを出す
		else if ( m_questData.requiredAction > status.MaxStamina )
		{
			// 行動値不足ダイアログ
			Utils.OpenRankErrorDialog( OnQuestConfirmComplete );
		}
		// チートツールが入っているので表示させない
		else if( injusticeError != Game.Error.Code.NONE)
		{
			// チートだった時の処理
			EL_Singleton<DialogManager>.GetInstance().InvokeCommonErrorDialog(
				DialogManager.ButtonLayout.CLOSE, ( int )injusticeError, delegate( int ret )
				{
					// とりあえず終了
					EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
				} );
		}
		else if( this.m_deckSelector.IsDeckCostOver() && !String.IsNullOrEmpty( this.m_questData.confirmCostOverQuestEntryText ) )
		{
			// When the deck cost is over and the quest has confirmation text, accepting sends the
			// request and declining returns to preparation.
			Utils.ConfirmCostOverQuestEntry( this.m_questData.confirmCostOverQuestEntryText, this.transform, this.RequestEventDungeonStep, this.OnQuestConfirmComplete );
		}
		else
		{
			RequestEventDungeonStep();
		}
		return;
	}

	private void RequestEventDungeonStep()
	{
		// The first request passes "1" as the helper version and explicit trailing arguments.
		// Retries pass GetHelperVersion() and the default trailing arguments.
		NetworkRequestManager.GetInstance().requestEventDungeonStep( this.m_questData, m_deckSelector.currentDeckNo, "1", m_selectedHelperUserId, m_token, OnQuestStepDataComplete, false, 0, 0, 1, string.Empty, -1 );
	}


	/// <summary>
	/// クエスト開始リクエストの結果を受け取る
	/// </summary>
	private void OnQuestStepDataComplete( int resultu, QuestStepResultData resultData )
	{
		// -1 means not enough stamina: the stamina dialog offers a crystal heal.
		if( resultu == -1 )
		{
			// 行動値不足ダイアログ
			Utils.OpenStaminaErrorDialog( OnStaminaDialogComplete );
		}
		else if( resultu == -2 )
		{
			// コスト合計値が基準値を超えている
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Cancel );

			// 閉じるのはダメなので、ステータス画面へ戻る
			GameObject dialog = ( GameObject )GameObject.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			// The dialog prefab instantiated above is configured through the DialogManager
			// singleton, and it destroys itself when closed.
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.ButtonLayout.RETRY_CLOSE, null, GameString.GetString( "STAGE_ERROR_DECK_COST" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (int result) =>
			{
				// Result 1 leaves for the card main scene; any other result returns to
				// preparation.
				if(result == 1) 
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.CARD_MAIN );
				}
				else
				{
					OnQuestConfirmComplete();
				}
			} );
		}
		else if( resultu < 0 || resultData == null)
		{
			// Any other negative code or a missing payload shows a network error. Result 0 returns
			// to preparation; otherwise the same request is sent again with the same token.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog (DialogManager.ButtonLayout.RETRY_CLOSE, resultu, ( int _result ) => {
				if (_result == 0) {
					OnQuestConfirmComplete ();
				} else {
					NetworkRequestManager.GetInstance ().requestEventDungeonStep ( m_questData, m_deckSelector.currentDeckNo, EL_Singleton<GameManager> .GetInstance ().GetHelperVersion (), m_selectedHelperUserId, m_token, OnQuestStepDataComplete );
				}
			}, 0 );
		}
		else
		{
			// プレイヤー情報を上書き保存
			PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
			// On success the player status is overwritten and per-quest logs and tokens are reset
			// before the quest data is stored.
			status.SetUserStatusData( resultData.userStatusData, true );
			status.SetupLastExpData();
			status.saversIndex = -1;
			status.quizLog.Clear();		// 前回の記録が残ってしまうので消す
			status.ResetPvnMySaveData();	// PVNマイデータリセット
			status.ResetContinueToken();	// コンティニュートークンはリセット
			status.OnStartQuest();			// クエスト開始時にミッションを更新する

			// 次のシーンで使うデータを保持
			GameManager game = EL_Singleton<GameManager>.GetInstance();
			game.SetCurrentQuestData( m_questData );
			game.SetMainDeckNo( m_deckSelector.currentDeckNo );
			game.SetCurrentQuestStepData( resultData.questStepData );
			// ヘルパーのキャラクターIDをセット
			QuestData questData = game.GetCurrentQuestData();
			// The supporter list is filled from the step data just stored, so it must follow
			// SetCurrentQuestStepData.
			if( questData != null ){ questData.ConvertSupporterListFromQuestStepData( game.GetCurrentQuestStepData() ); }

		    game.SetUserDeckDataList( resultData.userDeckDataList );
			game.CostOverDeckStatusDownType	= resultData.costOverDeckStatusDownType;

		    game.SetCurrentQuizDataList( resultData.quizDataList );

			game.SetCurrentSSQuizInfosList( resultData.ssQuizInfosList );		// 超絶クイズ用データ
			
			// リンキングパネル.
			game.SetLinkingPanelFinalAttackRatioList( resultData.singleRaidAttackFinalRatio );
			game.SetSingleRaidPercentageAttackBase( resultData.singleRaidPercentageAttackBase );
			
			// 期間限定クイズ用.
			game.SetQuizOverrideInfoList( resultData.quizOverrideInfoList );
			
			// 光キャラSpパネル用.
			game.SetWholeSingleQteList( resultData.wholeSingleQteList );

			// テクニカルドリフト用.
			game.SetQuizOverrideOption(resultData.quizOverrideOption);

			game.SetMassiveRaidData( resultData.massiveRaidData );		// レイドデータ

			// retry設定
			QuestRetryData retryData = new QuestRetryData();
			// The retry data takes the dungeon id from the portal manager's current UI, not from
			// the m_eventPortalUI field set by Open.
			EventPortalManager portalManager = EL_Singleton<EventPortalManager>.GetInstance();
			var portalUI = portalManager.GetPortalUI();
			retryData.dungeonId = portalUI.GetCurrentInfo().eventDuneonId;
			retryData.questIndex = m_currentQuestIndex;
			retryData.questType = 2;
			retryData.exMode = 1;
			retryData.stageName = m_questData.subTitle;
			// The helper id and status are recorded as 0 here even when a helper was chosen.
			retryData.helperId = 0;
			retryData.helperStatus = 0;
			retryData.canAgain = resultData.againFlag ;
			retryData.parcialLimitType = resultData.retryParcialLimitType;
			game.SetCurrentQuestRetryData( retryData );

			// exパネルデータ.
			game.SetExGenrePanelData( resultData.exGenrePaneldata );

			// カードIDグループデータ
			game.SetCardIdGroupData( resultData.cardIdGroupData );

			// ヘルパー関連のデータをまとめて削除する
			game.currentHelper = null;
			game.currentHelperJSONObject = null;
			game.currentHelpUserStatusData = null;
			game.currentHelpUserStatusJSONObject = null;
			// Clears the helper fields and defender damage left from earlier play before the quest
			// starts.
			game.defenderTotalDamageNum = 0;

			// クイズジャンル割合変更パネル用.
			game.SetSpecialPanelData( resultData.spPanelData );

			// 低確率ジャンル出現.
			game.SetNewQuizPanelData( resultData.nQPanelData );
			game.SetDifficultyPanelData( resultData.dPanelData );
			game.SetQuizGenrePanelData( resultData.gPanelData );

			// スキル式クイズ符号パネルデータ
			game.SetCharSpecialPanelDataList( resultData.charSpPanelDataList );
			// スキル式クイズ敵パネルデータ
			game.SetEnemySpPanelDataList( resultData.enemySpPanelDataList );
			// スキル式クイズサポートキャラSPパネルデータ
			game.SetCharSpSupportDataList(resultData.spSupportDataList);

			// 復活パネルデータ.
			game.SetRevivalEffectData( resultData.revivalEffectData );

			// 敵復活リスト.
			game.SetRevivalEnemyData( resultData.revivalEnemyData );

			//リポップ敵リスト
			game.SetRepopEnemyData( resultData.repopEnemyData );

			// エンドレスデータ.
			game.SetEndlessBattleData( resultData.endlessBattleData );

			// 願い事のカケラデータ.
			game.SetCollectPieceOfWishQuestData( resultData.collectPieceOfWishQuestData );

			// インゲームルールデータ.
			game.SetIngameRuleData( resultData.ingameRuleData );

			// タワーダンジョンデータ
			game.SetTowerDungeonFloorData( resultData.towerDungeonFloorData );

			// 循環クエストのデータ.
			game.SetCollectVariousPieceQuestData( resultData.collectVariousPieceQuestData );
			
			// マルチ回答クイズ
			game.SetCurrentMultiAnswerQuizDataList( resultData.multiAnswerQuizDataList );

			// クエストモード
			game.SetQuestMode( GameManager.QUEST_MODE.PVN ); // ← イベントダンジョンはPVNモードでハイクイズでクエストを開始する
			// Event dungeons run as PVN with the HIGH_QUIZ extra mode and no quest extra mode.
			game.SetQuestExMode( GameManager.QUEST_EX_MODE.NONE ); 
			game.SetPvnExMode( GameManager.PVN_EX_MODE.HIGH_QUIZ ); 
			game.cheatPattern = GameManager.CheatPattern.None;

			// 準備中ダンジョン.
			game.SetEventPortalPvnData( resultData.eventPortalPvnData );

			// スマホ投稿フラグ.
			game.SubmissionPostFlag = resultData.smPostFlag;

			// 演出エフェクト
			game.SetCutInEffectData(resultData.cutInEffectData);

			status.questPrepaidData = resultData.questPrepaidData;

			// 属性開放
			game.SetUserExAwakeInfo(resultData.userExAwakeInfo);
			
			// BOSS3Dバトルデータ
			game.SetSingle3dBattleData(resultData.single3dBattleData);

			// 討伐前会話データ.
			game.SetTalkInBattleData(resultData.talkInBattleData);

			// BOSS戦前会話の再生をONに.
			game.IsPlayAfterBossStartTalk = true;

			// 協力クイズのデータと追加報酬をリセットする
			DataUtils.ResetCoopQuizDataListAndAdditionalReward();

			// The cheat manager's log is cleared only when its singleton exists.
			if( EL_Singleton<CheatManager>.GetInstance() != null )
			{
				EL_Singleton<CheatManager>.GetInstance().SendLogListClear();
			}

			// pvpランキングはすでにクリアされているかもしれないので、アップデートする
			game.SetPvnLastRank( null );

			// クエスト前にバッファをクリアしているのでここでいちどクリアしておく
			status.ClearBuffData();

			// ゲーム画面開始時にマルチボスデッキを保存しておく
			status.SaveMultiDeckData();

			// ステータス保存
			status.SaveAllPlayerStatus( false );

		    // シーン切り替え(エフェクト継続)
			EL_Singleton<EventPortalManager>.GetInstance().ChangeSceneToQuest();
		}

		// The success path ends by changing the scene through EventPortalManager with effects
		// kept.
		return;
	}

	/// <summary>
	/// デッキ確認する前に戻す
	/// </summary>
	public void OnQuestConfirmComplete()
	{
		// Shared return path for every cancel or failure. It unlocks the deck, returns to
		// PREPARATION, and allows the status view again.
		m_deckSelector.lockDeck = false;

		ChangeState( STATE.PREPARATION );

		ResetViewCharaStatusFlag();		// 必ず閉じる
		m_deckSelector.SetForceNotToOpenStatusView( false );
	}

	// スタミナ確認ダイアログから帰ってくる
	private void OnStaminaDialogComplete( int result )
	{
		// Result 1 spends crystals on a stamina heal; any other result returns to preparation.
		if( result == 1 )
		{
			// クリスタルを消費して体力を回復する
			NetworkRequestManager.GetInstance().requestUsingCrystal( UsingCrystalAction.ACTION_HEAL, OnUsingCrystalComplete );
		}
		else
		{
			OnQuestConfirmComplete();
		}
	}

	/// <summary>
	/// 画面を閉じる
	/// </summary>
	private void CloseWindow()
	{
		// Shrinks the window's y scale to zero, then calls OnCompleteCloseWindow by name.
		iTween.ScaleTo( this.obj_window, iTween.Hash( "y", 0f, "time", 0.3f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", "OnCompleteCloseWindow", "oncompletetarget", this.gameObject ) );
	}

	private void OnCompleteCloseWindow()
	{
		// Unity defers Destroy to the end of the frame, so the delegate call below still runs. The
		// delegate is cleared so it fires at most once.
		GameObject.Destroy( base.gameObject );
		if( this.onCloseCompleteDelegate != null )
		{
			this.onCloseCompleteDelegate( this.m_pressedYes );
			this.onCloseCompleteDelegate = null;
		}
	}

	/// <summary>
	/// クリスタルを消費して体力を全回復
	/// </summary>
	private void OnUsingCrystalComplete( int result, UserStatusData userStatusData )
	{
		// クリスタルが足りない
		if( result == -1 )
		{
			// -1 means not enough crystals: the dialog's close goes to OnShopDialogComplete.
			GameObject dialog = ( GameObject )GameObject.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.ButtonLayout.RETRY_CLOSE, null, GameString.GetString( "STAGE_NO_CRYSTAL" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( this.OnShopDialogComplete );
		}
		else if( result < 0 )
		{
			// Other failures offer a retry of the heal; result 0 returns to preparation.
			EL_Singleton<DialogManager>.GetInstance ().InvokeNetworkErrorDialog (DialogManager.ButtonLayout.RETRY_CLOSE, result, ( int _result ) =>
			{
				if( _result == 0 )
				{
					OnQuestConfirmComplete();
				}else{
					NetworkRequestManager.GetInstance().requestUsingCrystal( UsingCrystalAction.ACTION_HEAL, OnUsingCrystalComplete );
				}
			}, 0 );
		}
		else
		{
			// 回復
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData( userStatusData, true );

			// After a heal, closing the notice resends the step request with the stored token and
			// helper.
			GameObject dialog = ( GameObject )GameObject.Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.ButtonLayout.CLOSE, null, GameString.GetString( "STAGE_HEAL_MP" ) );
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy( true );
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (int _result) => 
			{
				NetworkRequestManager.GetInstance().requestEventDungeonStep( m_questData, m_deckSelector.currentDeckNo, EL_Singleton<GameManager> .GetInstance().GetHelperVersion(), m_selectedHelperUserId, m_token, OnQuestStepDataComplete );
			} );
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Recovery );
		}
	}

	private void OnShopDialogComplete( int result )
	{
		// Result 1 hides the window and opens the shop, which shows the window again when it
		// closes.
		if( result == 1 )
		{
			// ショップを開く
			OnShopOpen();
			Utils.OpenShop( new Vector3( 0f, 0f, -470f ), () =>
			{
				OnShopClosed();
			} );
		}

		// Runs whether or not the shop opened, so the screen is already back in PREPARATION when
		// the shop closes.
		OnQuestConfirmComplete();	// クリスタル購入タブで閉じられる可能性あるのでとりあえず戻す
	}

	/// <summary>
	/// 購入画面を開いた
	/// </summary>
	private void OnShopOpen()
	{
		// The shop is shown without closing this screen, so only the window is hidden.
		obj_window.SetActive( false );
	}

	/// <summary>
	/// 購入画面を閉じた
	/// </summary>
	private void OnShopClosed()
	{
		obj_window.SetActive( true );
	}

	public void showDeckList( int deckNo )
	{
		// Records the event portal as the previous scene before showing the list.
		EL_Singleton<GameManager>.GetInstance ().setPreviousScene (GameManager.PreviousScene.PreviousSceneEventPortal);
		this.toggleDeckList( true, deckNo );
	}

	public void hideDeckList()
	{
		this.toggleDeckList( false );
	}

	private void toggleDeckList( bool isDisplay, int deckNo = 0 )
	{
		// Does nothing when no list manager is assigned.
		if(this.m_deckListManager == null )
		{
			return;
		}
		
		if( isDisplay )
		{
			// デッキリストの表示
			this.m_deckListManager.showDeckList( deckNo );
		}
		else 
		{
			// デッキリストを非表示
			this.m_deckListManager.NonDisplayDeckList();
		}
	}

	/**
	 * 切替ボタンを押したときにコールされます
	 */
	public void onClickDeckChangeBtn(EX2D_Button btn)
	{
		// Forwards the list's change button to the deck selector's jump handling.
		this.m_deckSelector.onClickJumpBtn(btn);
	}

	// リストの表示完了時に呼ばれます
	public void showDeckListDelegate()
	{
		// While this flag is set, Back and Yes are ignored. The helper list and level button are
		// hidden so that they do not overlap the list.
		this.m_isShowingDeckJumpList = true;
		// ヘルパーリストが開いていたら隠す
		if ( this.m_helperList != null )
		{
			this.m_helperList.EnableDisplay(false);
		}
		// クエストリストが開いていたら隠す
		if ( this.m_levelObject != null )
		{
			this.m_levelObject.SetActive(false);
		}
	}

	// リストを非表示にしたときに呼ばれます
	public void hideDeckListDelegate()
	{
		// ヘルパーリストが開けるようにする
		if ( this.m_helperList != null )
		{
			this.m_helperList.EnableDisplay(true);
		}
		// クエストリストが開けるようにする
		if ( this.m_levelObject != null )
		{
			this.m_levelObject.SetActive(true);
		}
		// Cleared after the hidden views come back, so Back and Yes work again.
		this.m_isShowingDeckJumpList = false;
	}

	void OnDestroy()
	{
		// Releases the banner texture downloaded in OnCompleteSetup. It is null when no banner was
		// loaded.
		Utils.DestroyTexture( m_bannerTexture );
	}

	// デッキ
	private Action<bool> m_onLegendActive;
	/// <summary>
	/// Set and cleared only by the list show and hide callbacks.
	/// </summary>
	private bool m_isShowingDeckJumpList = false;

	protected virtual void OnTapLegendButton( bool _isLegend )
	{
		// Legend mode hides the title, Back, background, cover and level button, and leaving it
		// shows them again. The flag is then passed on to any registered listener.
		var flag = ! _isLegend;
		obj_title.SetActive( flag );
		ButtonBack.gameObject.SetActive( flag );
		m_bgRootObject.SetActive( flag );
		m_cover.SetActive( flag );

		if( m_levelObject != null )
		{
			m_levelObject.SetActive( flag );
		}

		if( m_onLegendActive != null )
		{
			m_onLegendActive( _isLegend );
		}
	}
}
