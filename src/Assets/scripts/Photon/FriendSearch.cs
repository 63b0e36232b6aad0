/*
 * Runs a friend-search screen that finds players by level, name or invite code, pages through the
 * results, and shows them in a spawned FriendSearchResult child. Every change of the state field
 * goes through SetState, which resets the enable flag of each button and decides which close
 * button is registered as the back button. Each search sets SEARCH and asks FriendManager to run
 * it with OnSearchComplete as the callback. That callback returns to MAIN and rebuilds the page
 * from FriendManager's stored FriendInfo. Name and invite-code entry open a panel plus a Keyboard
 * prefab, and the typed text is kept for the exec buttons. In the friend tutorial, Update waits
 * for fades and a short delay, then plays a talk story and moves the tutorial finger to the back
 * button.
 */
using UnityEngine;

public class FriendSearch : MonoBehaviour
{
	[SerializeField] private GameObject obj_text_field;
	[SerializeField] private GameObject obj_text_field_invite_code;
  public SysFontText text_field;
  public SysFontText text_field_invite_code;
	[SerializeField] private exSpriteFont text_not_found;
	[SerializeField] private GameObject obj_page;
	[SerializeField] private SysFontText text_page;
	[SerializeField] private GameObject obj_arrow_l;
	[SerializeField] private GameObject obj_arrow_r;
	/// <summary>
	/// The FriendSearchResult instance from the latest non-empty search. BuildPage destroys and
	/// recreates it, and it stays null when there are no results.
	/// </summary>
	private GameObject obj_result;
	[SerializeField] private exSprite obj_search_level_sprite;
	[SerializeField] private exSprite obj_search_name_sprite;
	[SerializeField] private exSprite obj_search_invite_code_sprite;
	[SerializeField] private EX2D_Button obj_search_level_button;
	[SerializeField] private EX2D_Button obj_search_name_button;
	[SerializeField] private EX2D_Button obj_search_name_text_field;
	[SerializeField] private EX2D_Button obj_search_name_close_button;
	[SerializeField] private EX2D_Button obj_search_name_exec_button;
	[SerializeField] private EX2D_Button obj_search_invite_code_button;
	[SerializeField] private EX2D_Button obj_search_invite_code_text_field;
	[SerializeField] private EX2D_Button obj_search_invite_code_close_button;
	[SerializeField] private EX2D_Button obj_search_invite_code_exec_button;
	[SerializeField] private EX2D_Button obj_arrow_l_button;
	[SerializeField] private EX2D_Button obj_arrow_r_button;
	[SerializeField] private GameObject obj_back_button;
	/// <summary>
	/// Tutorial pointer. Start places it on the level button, OnSearchComplete destroys it, and the
	/// tutorial talk callback recreates it on the back button.
	/// </summary>
	private GameObject finger = null;
	/// <summary>
	/// Exists only while a keyboard is open for text entry, and is destroyed in the keyboard's
	/// callback.
	/// </summary>
	private GameObject obj_keyboard = null;

	/** 
	 * 状態.
	 */
	public enum STATE
	{
		MAIN = 0,
		TEXT_FIELD,
		TEXT_FIELD_INPUT,
		TEXT_FIELD_INVITE_CODE,
		TEXT_FIELD_INPUT_INVITE_CODE,
		SEARCH,
		CHILD_EVENT,
		TUTORIAL,
		TUTORIAL_EXEC,
		EXIT,
	}

	/**
	 * 検索タイプ.
	 */
	public enum TYPE
	{
		LEVEL = 0,
		NAME,
		INVITE_CODE,
	}

	private STATE state = STATE.MAIN;
	/// <summary>
	/// Which search produced the current results. Paging uses it to repeat the same search, and
	/// OnSearchComplete uses it to highlight the matching button.
	/// </summary>
	private TYPE type = TYPE.LEVEL;
	private string search_name = string.Empty;
	private string search_invite_code = string.Empty;
	/// <summary>
	/// Seconds left before the tutorial talk starts. OnSearchComplete sets it to 0.75 and Update
	/// counts it down.
	/// </summary>
	private float talk_event_start_delay = 0f;

	/// <summary>
	/// Hides the input panels, the not-found text and the pager until a search runs. In FRIEND
	/// tutorial sub-step 1, it points the finger at the level button and greys out and disables
	/// name search, so the level search is the only path forward.
	/// </summary>
	private void Start()
	{
		// 名前検索入力フィールド表示切り替え.
		obj_text_field.SetActive( false );
		obj_text_field_invite_code.SetActive( false );

		// 見つからなかった.
		text_not_found.gameObject.SetActive( false );

		// ページ.
		obj_page.SetActive( false );

		// チュートリアルならば.
		if( EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 1 )
		{
			finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
			finger.transform.parent = obj_search_level_button.gameObject.transform;
			finger.transform.localPosition = new Vector3(0f, 0f, -350f);

			obj_search_name_button.GetComponent<exSprite>().color = Color.gray;
			obj_search_name_button.GetComponent<exSprite>().Commit();
			obj_search_name_button.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
	}

	private void Update()
	{
		switch( state )
		{
			// Only the TUTORIAL state does per-frame work. The countdown starts only once the
			// master fade has finished, so the 0.75 s delay is measured from when the screen is
			// visible.
			case STATE.TUTORIAL:
				if( EL_Singleton<FaderManager>.GetInstance().isFading( FaderManager.TYPE.MASTER ) ) break;
				talk_event_start_delay -= Time.deltaTime;
				if( talk_event_start_delay > 0f ) break;	// 台詞開始まで間を持たせる.
				// Moving to TUTORIAL_EXEC before spawning the TalkStory makes this branch run
				// once. Staying in TUTORIAL would spawn another TalkStory on the next frame.
				SetState( STATE.TUTORIAL_EXEC );

				GameObject obj = (GameObject)Instantiate( Resources.Load("Prefabs/TalkStory/TalkStory") );
				obj.transform.parent = transform;
				obj.transform.localPosition = new Vector3( 0f, 0f, -410f );
				
		       	// Voices for the current tutorial sub-step are downloaded first, and the talk
		       	// opens inside the download callback. When the talk ends, tutorial progress is
		       	// advanced by one sub-step. After that call completes, the finger is recreated on
		       	// the back button and MAIN re-enables the buttons.
		       	var bgmList = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList((Consts.TUTORIAL_ID)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub());
	        	EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(bgmList, SoundManager.VOICE_GROUP.Talk, (result) => {
				EL_Singleton<TalkStoryManager>.GetInstance().Open("friend_search", this.gameObject, () => {
					EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress( Consts.TUTORIAL_ID.FRIEND, EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub()+1, () => {
						Destroy( finger );
						finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
						finger.transform.parent = obj_back_button.transform;
						finger.transform.localPosition = new Vector3(0f, 0f, -280f);
						finger.GetComponent<Finger>().Setup( Finger.TYPE.UP, true );

						SetState( STATE.MAIN );
					});
				});

	        	});
			break;
		}
	}

	/**
	 * 画面構築.
	 */
	private void BuildPage()
	{
		// Rebuilds the visible page from FriendManager's current FriendInfo, so it must run after
		// a search has filled that info.
		FriendManager.FriendInfo info = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo();

		// An empty list shows the not-found text and hides the pager.
		text_not_found.gameObject.SetActive( info.data_list.Count <= 0 );
		obj_page.SetActive( info.data_list.Count > 0 );

		// ページ数表示.
		text_page.Text = info.page_now.ToString() + "/" + info.page_max.ToString();
		obj_arrow_l.SetActive( info.page_now > 1 );
		obj_arrow_r.SetActive( info.page_now < info.page_max );

		// The old result list is removed on every rebuild, including empty results, so a stale
		// list never stays on screen.
		Destroy( obj_result );
		obj_result = null;

		// 結果あり.
		if( info.data_list.Count > 0 )
		{
			obj_result = (GameObject)Instantiate( Resources.Load("Prefabs/Friend/FriendSearchResult") );
			obj_result.transform.parent = gameObject.transform;
			obj_result.transform.localPosition = Vector3.zero;
			obj_result.transform.localScale = Vector3.one;
			// Row tap events come back through ChildEvent, which locks or unlocks this screen.
			obj_result.GetComponent<FriendSearchResult>().Open( new FriendSearchResult.OnEvent( ChildEvent ) );
		}
	}

	/**
	 * 子イベント通知.
	 *	子のタップイベントによって押せなくする.
	 */
	private void ChildEvent( bool flag )
	{
		// true moves to CHILD_EVENT, which disables every button including the result rows. false
		// returns to MAIN and re-enables them.
		SetState( flag == false ? STATE.MAIN : STATE.CHILD_EVENT );
	}

	//--------------------------------------------------------------
	// 各ボタン.
	//--------------------------------------------------------------
	private void OnBackButton( EX2D_Button button )
	{
		// Ignored while a profile is open or FriendManager is not in NONE. EXIT is set before the
		// scene change so no further input is accepted.
		if( ProfileManager.isEnable() || EL_Singleton<FriendManager>.I.GetState() != FriendManager.STATE.NONE ) return;
		SetState( STATE.EXIT );
		EL_Singleton<FriendManager>.GetInstance().ChangeScene(FriendManager.SCENE.MENU, false);
	}

	private void OnPressedSearchByLevel( EX2D_Button button )
	{
		type = TYPE.LEVEL;
		SetState( STATE.SEARCH );
		// A level search always starts at page 1, using the player's level type.
		EL_Singleton<FriendManager>.GetInstance().SearchByLevel( 1, EL_Singleton<PlayersStatus>.GetInstance().GetLevelType(), OnSearchComplete );
	}

	private void OnPressedSearchByName( EX2D_Button button )
	{
		// TEXT_FIELD disables everything except this panel's field, close and exec buttons, and
		// registers the close button as the back button.
		SetState( STATE.TEXT_FIELD );
		obj_text_field.SetActive( true );
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( false, gameObject );
	}

	private void OnPressedSearchByInviteCode( EX2D_Button button )
	{
		SetState( STATE.TEXT_FIELD_INVITE_CODE );
		obj_text_field_invite_code.SetActive( true );
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( false, gameObject );
	}

	private void OnPressedSearchByNameExec( EX2D_Button button )
	{
		// An empty name plays the cancel sound and leaves the panel open and the state unchanged.
		if( search_name.Length <= 0 )
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Cancel );
			return;
		}
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Decide );

		type = TYPE.NAME;
		SetState( STATE.SEARCH );
		// SEARCH disables every button until OnSearchComplete. The panel is closed and swiping
		// restored right after the request is issued.
		EL_Singleton<FriendManager>.GetInstance().SearchByName( 1, search_name, OnSearchComplete );

		obj_text_field.SetActive( false );
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( true, gameObject );
	}

	private void OnPressedSearchByInviteCodeExec( EX2D_Button button )
	{
		if( search_invite_code.Length <= 0 )
		{
			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Cancel );
			return;
		}
		EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.Decide );

		type = TYPE.INVITE_CODE;
		SetState( STATE.SEARCH );
		// The invite-code search also starts at page 1.
		EL_Singleton<FriendManager>.GetInstance().SearchByInviteCode( 1, search_invite_code, OnSearchComplete );

		obj_text_field_invite_code.SetActive( false );
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( true, gameObject );
	}

	private void OnPressedSearchByNameClose( EX2D_Button button )
	{
		// Closing keeps search_name, so the typed text stays in place for the next search or
		// paging.
		SetState( STATE.MAIN );
		obj_text_field.SetActive( false );
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( true, gameObject );
	}

	private void OnPressedSearchByInviteCodeClose( EX2D_Button button )
	{
		SetState( STATE.MAIN );
		obj_text_field_invite_code.SetActive( false );
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( true, gameObject );
	}

	private void OnPressedArrowL( EX2D_Button button )
	{
		// Requests the page before the current FriendInfo page. LEVEL repeats the level search;
		// any other type repeats SearchByName with search_name.
		SetState( STATE.SEARCH );

		switch( type )
		{
			case TYPE.LEVEL:		EL_Singleton<FriendManager>.GetInstance().SearchByLevel( EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now - 1, EL_Singleton<PlayersStatus>.GetInstance().GetLevelType(), OnSearchComplete );	break;
			default:				EL_Singleton<FriendManager>.GetInstance().SearchByName( EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now - 1, search_name, OnSearchComplete );	break;
		}
	}

	private void OnPressedArrowR( EX2D_Button button )
	{
		// Requests the page after the current one. The search is chosen by type in the same way as
		// the left arrow.
		SetState( STATE.SEARCH );

		switch( type )
		{
			case TYPE.LEVEL:		EL_Singleton<FriendManager>.GetInstance().SearchByLevel( EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now + 1, EL_Singleton<PlayersStatus>.GetInstance().GetLevelType(), OnSearchComplete );	break;
			default:				EL_Singleton<FriendManager>.GetInstance().SearchByName( EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now + 1, search_name, OnSearchComplete );	break;
		}
	}

	/**
	 * ページ切り替えイベント.
	 */
  protected void OnPressedChange(EX2D_Button btn)
  {
    // Lets the player jump straight to a page. The lambda gets the chosen page number and repeats
    // the current search type at that page.
    BootPageChange(
      (_no) =>
      {
				SetState( STATE.SEARCH );

				switch( type )
				{
					case TYPE.LEVEL:		EL_Singleton<FriendManager>.GetInstance().SearchByLevel( _no, EL_Singleton<PlayersStatus>.GetInstance().GetLevelType(), OnSearchComplete );	break;
					default:				EL_Singleton<FriendManager>.GetInstance().SearchByName( _no, search_name, OnSearchComplete );	break;
				}
      }
    );
  }

	/**
	 * ページ切り替えダイアログ.
	 */
	private void BootPageChange( System.Action<int> _onOK )
	{
    // Opens the dialog with the current page, the range 1..page_max and auto-close. figureMax is
    // the digit count of page_max; for example, page_max 12 gives 2.
    PageChangeDialog pageprv = ((GameObject)Instantiate( Resources.Load("Prefabs/System/PageChangeDialog") )).GetComponent<PageChangeDialog>();
    pageprv.transform.parent = this.transform;
    pageprv.transform.localPosition = new Vector3(0,0,-430);
    pageprv.transform.localScale = Vector3.one;
    PageChangeDialog.InitData pageprvdata = new PageChangeDialog.InitData();
    pageprvdata.curPage = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now;
    pageprvdata.figureMax = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_max.ToString().Length;
		pageprvdata.pageMax = EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_max;
		pageprvdata.pageMin = 1;
		pageprvdata.isAutoClose = true;

		// Swiping is disabled while the dialog is open and re-enabled first thing in its callback.
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( false, gameObject );
    pageprv.Initialize( pageprvdata,
      ( PageChangeDialog.Result _result, int _num ) =>
      {
				EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( true, gameObject );
        // The search runs only for YES with a page different from the current one. Choosing the
        // current page just closes the dialog.
        if( _result == PageChangeDialog.Result.YES
        && _num != EL_Singleton<FriendManager>.GetInstance().GetFriendInfo().page_now
        && _onOK != null )
        {
          _onOK( _num );
          // Clearing _onOK means a repeated callback cannot start a second search.
          _onOK = null;
        }
      }
    );
	}

	private void OnSearchComplete( int result )
	{
		// Returns to MAIN before checking the result, so the screen is usable again even after a
		// failure. A negative result leaves the previous page and button sprites as they were.
		SetState( STATE.MAIN );

		if( result < 0 ) return;

		BuildPage();
		// The button matching type gets its "_f" sprite and the other two get "_n", marking which
		// search produced the list.
		obj_search_level_sprite.SetSprite( obj_search_level_sprite.atlas, type == TYPE.LEVEL ? obj_search_level_sprite.atlas.GetIndexByName("btn_osusume_f") : obj_search_level_sprite.atlas.GetIndexByName("btn_osusume_n"), false );
		obj_search_level_sprite.Commit();
		obj_search_name_sprite.SetSprite( obj_search_name_sprite.atlas, type == TYPE.NAME ? obj_search_name_sprite.atlas.GetIndexByName("btn_namesearch_f") : obj_search_name_sprite.atlas.GetIndexByName("btn_namesearch_n"), false );
		obj_search_name_sprite.Commit();
		obj_search_invite_code_sprite.SetSprite( obj_search_invite_code_sprite.atlas, type == TYPE.INVITE_CODE ? obj_search_invite_code_sprite.atlas.GetIndexByName("btn_idsearch_f") : obj_search_invite_code_sprite.atlas.GetIndexByName("btn_idsearch_n"), false );
		obj_search_invite_code_sprite.Commit();

		// チュートリアルならば.
		if( EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() == Consts.TUTORIAL_ID.FRIEND && EL_Singleton<PlayersStatus>.GetInstance().GetTutorialIdSub() == 1 )
		{
			talk_event_start_delay = 0.75f;
			SetState( STATE.TUTORIAL );
		}

		// The finger is removed after every completed search, tutorial or not.
		Destroy( finger );
		finger = null;
	}

	/// <summary>
	/// Every call rewrites the enable flag of every button, so callers never toggle buttons one by
	/// one. The close buttons are removed from the back-button stack in every state and pushed only
	/// in their own text-field state.
	/// </summary>
	private void SetState( STATE _state )
	{
		state = _state;
		switch( state )
		{
			// MAIN enables the three search-type buttons, the arrows, the back button and the
			// result rows, and disables the controls inside the input panels.
			case STATE.MAIN:
				obj_search_level_button.ButtonEnable = true;
				obj_search_name_button.ButtonEnable = true;
				obj_search_name_text_field.ButtonEnable = false;
				obj_search_name_close_button.ButtonEnable = false;
				EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton( obj_search_name_close_button );
				obj_search_name_exec_button.ButtonEnable = false;
				obj_search_invite_code_button.ButtonEnable = true;
				obj_search_invite_code_text_field.ButtonEnable = false;
				obj_search_invite_code_close_button.ButtonEnable = false;
				EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton( obj_search_invite_code_close_button );
				obj_search_invite_code_exec_button.ButtonEnable = false;
				obj_arrow_l_button.ButtonEnable = true;
				obj_arrow_r_button.ButtonEnable = true;
				obj_back_button.GetComponent<EX2D_Button>().ButtonEnable = true;
				if( obj_result != null ) obj_result.GetComponent<FriendSearchResult>().SetButtonEnable( true );
				break;

			// Both entry states first disable everything. The inner switch then re-enables only
			// the open panel's field, close and exec buttons.
			case STATE.TEXT_FIELD:
			case STATE.TEXT_FIELD_INVITE_CODE:
				obj_search_level_button.ButtonEnable = false;
				obj_search_name_button.ButtonEnable = false;
				obj_search_name_text_field.ButtonEnable = false;
				obj_search_name_close_button.ButtonEnable = false;
				EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton( obj_search_name_close_button );
				obj_search_name_exec_button.ButtonEnable = false;
				obj_search_invite_code_button.ButtonEnable = false;
				obj_search_invite_code_text_field.ButtonEnable = false;
				obj_search_invite_code_close_button.ButtonEnable = false;
				EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton( obj_search_invite_code_close_button );
				obj_search_invite_code_exec_button.ButtonEnable = false;
				switch( state )
				{
					case STATE.TEXT_FIELD_INVITE_CODE:
						obj_search_invite_code_text_field.ButtonEnable = true;
						obj_search_invite_code_close_button.ButtonEnable = true;
						EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton( obj_search_invite_code_close_button );
						obj_search_invite_code_exec_button.ButtonEnable = true;
						break;
					case STATE.TEXT_FIELD:
						obj_search_name_text_field.ButtonEnable = true;
						obj_search_name_close_button.ButtonEnable = true;
						EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton( obj_search_name_close_button );
						obj_search_name_exec_button.ButtonEnable = true;
						break;
				}
				obj_arrow_l_button.ButtonEnable = false;
				obj_arrow_r_button.ButtonEnable = false;
				obj_back_button.GetComponent<EX2D_Button>().ButtonEnable = false;
				if( obj_result != null ) obj_result.GetComponent<FriendSearchResult>().SetButtonEnable( false );
				break;

			// Keyboard entry, a pending search, a row event, the tutorial and exit all lock every
			// button.
			case STATE.TEXT_FIELD_INPUT:
			case STATE.TEXT_FIELD_INPUT_INVITE_CODE:
			case STATE.SEARCH:
			case STATE.CHILD_EVENT:
			case STATE.TUTORIAL:
			case STATE.TUTORIAL_EXEC:
			case STATE.EXIT:
				obj_search_level_button.ButtonEnable = false;
				obj_search_name_button.ButtonEnable = false;
				obj_search_name_text_field.ButtonEnable = false;
				obj_search_name_close_button.ButtonEnable = false;
				EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton( obj_search_name_close_button );
				obj_search_name_exec_button.ButtonEnable = false;
				obj_search_invite_code_button.ButtonEnable = false;
				obj_search_invite_code_text_field.ButtonEnable = false;
				obj_search_invite_code_close_button.ButtonEnable = false;
				EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton( obj_search_invite_code_close_button );
				obj_search_invite_code_exec_button.ButtonEnable = false;
				obj_arrow_l_button.ButtonEnable = false;
				obj_arrow_r_button.ButtonEnable = false;
				obj_back_button.GetComponent<EX2D_Button>().ButtonEnable = false;
				if( obj_result != null ) obj_result.GetComponent<FriendSearchResult>().SetButtonEnable( false );
				break;
		}
	}

	/// <summary>
	/// Parents a new keyboard to whichever panel is open. The state moves to the matching INPUT
	/// variant, which locks the panel's buttons while the keyboard is shown.
	/// </summary>
	private void OnPressedTextField( EX2D_Button button )
	{
		obj_keyboard = (GameObject)Instantiate( Resources.Load("Prefabs/System/Keyboard") );
		switch( state )
		{
			case STATE.TEXT_FIELD_INVITE_CODE:
				obj_keyboard.transform.parent = obj_text_field_invite_code.transform;
				SetState( STATE.TEXT_FIELD_INPUT_INVITE_CODE );
				break;
			case STATE.TEXT_FIELD:
				obj_keyboard.transform.parent = obj_text_field.transform;
				SetState( STATE.TEXT_FIELD_INPUT );
				break;
		}
		obj_keyboard.transform.localPosition = Vector3.zero;

		var openInfo = new Keyboard.OpenInfo();
		openInfo.default_text = search_name;
		// Typed text is limited to 10 characters.
		openInfo.text_length_max = 10;
		obj_keyboard.GetComponent<Keyboard>().Open( openInfo, ( Keyboard.RESULT result, string _text ) =>
		{
			// The state tells the callback which field receives the text. SetState returns to the
			// panel state, which re-enables its buttons.
			switch( state )
			{
				case STATE.TEXT_FIELD_INPUT:
					SetState( STATE.TEXT_FIELD );
					search_name = _text;
					text_field.Text = _text;
					break;
				case STATE.TEXT_FIELD_INPUT_INVITE_CODE:
					SetState( STATE.TEXT_FIELD_INVITE_CODE );
          search_invite_code = _text;
          text_field_invite_code.Text = _text;
					break;
			}
			// The keyboard is destroyed after each entry, and a new one is created on the next
			// tap.
			Destroy( obj_keyboard );
			obj_keyboard = null;
		}, null );
	}
}
