/*
 * Drives the slide-up shout panel for two-player co-op. A toggle button opens and closes a main
 * window of text shout buttons, and an optional switch button swaps that window for a stamp panel
 * built from a ShoutController prefab. Init must run first: it fills the buttons from
 * Coop2PShoutData.ShoutText, starting at a base type, and picks the room, battle or result layout.
 * Open and Close start iTween moves and set m_isLock. A delayed coroutine later clears the lock
 * and flips m_isDisp, so toggles and switches are ignored while an animation runs. Taps on text
 * buttons go to the Init callback and into a capped recent-tap log, and a history tab reads that
 * log back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Coop2PEmoCtrl : MonoBehaviour {
	/// <summary>
	/// Cap on the tap log. Once an append pushes the list past 12 entries, AppendTapLog drops the
	/// oldest one.
	/// </summary>
	public const int MAX_COUNT_BUTTON_TAP_LOG = 12;

	/// <summary>
	/// Local y of m_mainWindow when closed (BG_BASE_POS_Y) and when open (BG_DISP_POS_Y), used by
	/// CloseMainWindow and OpenMainWindow.
	/// </summary>
	private const float BG_BASE_POS_Y = 0.0f;
	private const float BG_DISP_POS_Y = 300.0f;

	/// <summary>
	/// Main bar and tab root positions for the battle layout and for the room/result layout. They
	/// are applied each time the main window opens.
	/// </summary>
	private readonly Vector3 BATTLE_MAIN_BAR_POS	= new Vector3( 0.0f, -415.0f, -45.0f );
	private readonly Vector3 ROOM_MAIN_BAR_POS		= new Vector3( 0.0f, -400.0f, -45.0f );
	private readonly Vector3 BATTLE_TAB_ROOT_POS	= new Vector3( 0.0f,  -15.0f, 0.0f );
	private readonly Vector3 ROOM_TAB_ROOT_POS		= Vector3.zero;

	[SerializeField] GameObject	m_mainWindow;
	[SerializeField] GameObject	m_subBG;
	[SerializeField] GameObject	m_subBGBar;
	[SerializeField] GameObject	m_MainBG;
	[SerializeField] GameObject	m_MainBar;
	[SerializeField] GameObject	m_titleText;
	[SerializeField] GameObject	m_btn;
	[SerializeField] exSprite	m_btnMark;
	[SerializeField] GameObject m_switchBtn;
	[SerializeField] exSprite	m_switchBtnMark;
	[SerializeField] GameObject	m_TabRoot;
	[SerializeField] GameObject	m_roomTabRoot;
	[SerializeField] GameObject	m_battleTabRoot;
	[SerializeField] GameObject	m_resultTabRoot;
	/// <summary>
	/// One text shout button per slot. Slot ii normally shows shout type base+ii, and its
	/// GameObject name must equal the "Button"+(ii+1) key in m_emoList, or OnEmo ignores its taps.
	/// </summary>
	[SerializeField] Coop2PEmo[] m_emoButtonList;
	[SerializeField] List<GameObject> m_tabList = new List<GameObject>();
	[SerializeField] List<GameObject> m_BattleTabList = new List<GameObject>();
	[SerializeField] List<GameObject> m_ResultTabList = new List<GameObject>();
	/// <summary>
	/// Tab tables, one per layout. Each entry is a base index into Coop2PShoutData.ShoutText for
	/// one tab, and a tab's ButtonID indexes into the table.
	/// </summary>
	int[] m_roomTabType = new int[] {
		60
	};
	/// <summary>
	/// OnPressedTab treats the entry 84 in this table as the history tab and fills its buttons from
	/// the tap log instead of from ShoutText offsets.
	/// </summary>
	int[] m_battleTabType = new int[] {
		84,
		12,
		24,
		36
	};
	int[] m_resultTabType = new int[] {
		72
	};

	/// <summary>
	/// Base type given to Init. It selects the tab table, tab list and layout that the open, close
	/// and tab methods use.
	/// </summary>
	Coop2PShoutData.Type	m_shoutType;
	int						m_currentTabNo;
	/// <summary>
	/// m_isLock stays true from the start of an open or close until its delayed completion callback
	/// runs. m_isDisp only changes in those callbacks.
	/// </summary>
	bool					m_isLock;
	bool					m_isDisp;
	/// <summary>
	/// Recent taps, oldest first, with no duplicate ids; AppendTapLog keeps it that way.
	/// </summary>
	private List<int>		m_ButtonTapLog		= null;

	Action<int>				m_emoAction = null;
	/// <summary>
	/// Maps a button GameObject name ("Button1", "Button2", …) to the shout type index that button
	/// currently sends.
	/// </summary>
	Dictionary<string,int>	m_emoList;

	/// <summary>
	/// m_hasOpened is set only by OnCloseComplete, so it turns true after the panel has finished
	/// closing once. While m_IsOpenHistoryTab is true, taps are not logged.
	/// </summary>
	private bool	m_hasOpened			= false;
	private bool	m_IsOpenHistoryTab	= false;

	/// <summary>
	/// Created at most once by InitializeStampController. While it is null the switch button stays
	/// greyed and OnSwitchButtonPressed does nothing.
	/// </summary>
	private ShoutController		m_shoutController	= null;
	private Action<int, int>	m_stampCallback		= null;
	private WINDOW_TYPE			windowType			= WINDOW_TYPE.MAIN;

	protected int GetButtonCount() { return m_emoButtonList.Length; }

	/// <summary>
	/// The toggle button is moved to x = btnX and the switch button to 110 to its left; with the
	/// default 190 the switch button sits at x 80. The switch button starts hidden and disabled.
	/// </summary>
	public void Init( Action<int> _act, Coop2PShoutData.Type _baseType, float btnX = 190.0f ) {
		m_emoAction = _act;
		// 位置調整
		m_btn.transform.localPosition = new Vector3( btnX, m_btn.transform.localPosition.y, m_btn.transform.localPosition.z );
		// スタンプボタンの位置調整と非表示設定
		m_switchBtn.SetActive( false );
		SetAvailableSwitchButton( false );
		m_switchBtn.transform.localPosition = new Vector3( btnX - 110.0f, m_switchBtn.transform.localPosition.y, m_switchBtn.transform.localPosition.z );
		m_switchBtnMark.SetSprite( m_switchBtnMark.atlas, m_switchBtnMark.atlas.GetIndexByName( "txt_shout_stamp_btn" ), false );

		// Only when the previously stored type was the room layout and the new one differs: the
		// battle tabs are reset so tab 1 sits in front at full scale, and the buttons are refilled
		// from _baseType. This happens before m_shoutType is overwritten below.
		if ( m_shoutType == Coop2PShoutData.Type.ROOM_SHOUT_TOP && _baseType != Coop2PShoutData.Type.ROOM_SHOUT_TOP ) {
			m_currentTabNo = 1;
			for ( int ii = 0; ii < m_BattleTabList.Count; ii++ ) {
				Transform obj = m_BattleTabList[ii].transform;
				obj.localPosition = new Vector3( obj.localPosition.x, obj.localPosition.y, ( ii == 1 ) ? 0 : 10.0f );
				obj.localScale = ( ii != m_currentTabNo ) ? Vector3.one * 0.9f : Vector3.one;
			}

			ResetButtonList( (int)_baseType );
		}

		// 初期化
		m_shoutType    = _baseType;
		// Tab 1 starts selected. OnPressedTab ignores presses on the tab that is already current.
		m_currentTabNo = 1;

		// 自ユーザーの直近ボタンタップログの読み込み
		m_ButtonTapLog = LoadTapLog();

		// 読み込み、生成
		m_emoList = new Dictionary<string, int>();
		// Slots whose text entry is null or empty are hidden and get no m_emoList key, and the
		// other buttons keep their own slot numbers. For example, if slot 3 is empty, the keys are
		// Button1, Button2, Button4 and so on.
		for ( int ii = 0 ; ii < m_emoButtonList.Length ; ii++ ) {
			if ( string.IsNullOrEmpty( Coop2PShoutData.ShoutText[(int)_baseType+ii] ) ) {
				m_emoButtonList[ii].gameObject.SetActive( false );
				continue;
			}
			m_emoButtonList[ii].Initialize( (Coop2PShoutData.Type)((int)_baseType+ii) );
			m_emoList.Add( "Button" + (ii+1), (int)_baseType+ii );
		}

		int size = 0;
		List<GameObject> tabList = null;
		m_roomTabRoot.SetActive( false );
		m_battleTabRoot.SetActive( false );
		m_resultTabRoot.SetActive( false );

		// A tab row is shown only when its table has more than one entry. The room and result
		// tables hold one entry each, so those layouts keep the title sprite and pass a null list
		// and size 0, which SetTabPosition ignores.
		switch ( _baseType ) {
		case Coop2PShoutData.Type.ROOM_SHOUT_TOP :
			if ( m_roomTabType.Length > 1 ) {
				m_titleText.GetComponent<exSprite>().enabled = false;
				m_roomTabRoot.SetActive( true );
				tabList = m_tabList;
				size = m_roomTabType.Length;
			}
			break;
		case Coop2PShoutData.Type.BTL_TAB_01 :
			if ( m_battleTabType.Length > 1 ) {
				m_titleText.GetComponent<exSprite>().enabled = false;
				m_battleTabRoot.SetActive( true );
				tabList = m_BattleTabList;
				size = m_battleTabType.Length;
			}
			break;
		case Coop2PShoutData.Type.RESULT_SHOUT_TOP :
			if ( m_resultTabType.Length > 1 ) {
				m_titleText.GetComponent<exSprite>().enabled = false;
				m_resultTabRoot.SetActive( true );
				tabList = m_ResultTabList;
				size = m_resultTabType.Length;
			}
			break;
		default :
			tabList = null;
			size = 0;
			break;
		}

		SetTabPosition( tabList, size );

		// The main backdrop is made nearly opaque black and the sub backdrop faint black.
		if ( m_MainBG != null && m_subBG != null )
		{
			m_MainBG.renderer.material.color = new Color( 0, 0, 0, 0.86f );
			m_subBG.renderer.material.color  = new Color( 0, 0, 0, 0.1f );
		}

		// Every Init returns to the main window with the history tab marked closed.
		m_IsOpenHistoryTab = false;
		windowType = WINDOW_TYPE.MAIN;
	}

	/// <summary>
	/// Returns without change when stamp shouts are off for the player or every shoutElementList
	/// entry is null. Otherwise it builds the controller the first time only, and later calls leave
	/// the existing one in place.
	/// </summary>
	public void InitializeStampController( Action<int, int> stampCallback, RaidShoutNewLocalData shoutNewLocalData ) {
		if ( !PlayersStatus.GetInstance().isEnableStampShout() ) {
			return;
		}

		// スタンプデータがなかったら何もしない
		bool anyData = false;
		for ( int ii = 0; ii < shoutNewLocalData.shoutElementList.Count; ii++ ) {
			if ( shoutNewLocalData.shoutElementList[ii] != null ) {
				anyData = true;
				break;
			}
		}
		if ( !anyData ) {
			return;
		}

		if ( m_shoutController == null && shoutNewLocalData != null ) {
			m_stampCallback = stampCallback;

			// 生成
			m_shoutController = ( (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Battle/RaidBattle/ShoutNew/ShoutController" ) ) ).GetComponent<ShoutController>();
			// The controller is parented here at unit scale and local origin, so OpenStampWindow
			// and CloseStampWindow can slide it by local y between 352 and 0. Stamp picks come
			// back through OnStampEmo.
			m_shoutController.transform.parent = transform;
			m_shoutController.transform.localScale = Vector3.one;
			m_shoutController.transform.localPosition = Vector3.zero;

			// 初期化
			m_shoutController.Setup( shoutNewLocalData, OnStampEmo );

			// スイッチをアクティブに
			SetAvailableSwitchButton( true );
		}
	}

	/// <summary>
	/// Shifts every tab right by 50 units for each tab beyond activeNum and hides the extra ones.
	/// For example, 5 tabs with activeNum 4 shift by 50 and hide the fifth. With 1 or fewer active,
	/// nothing moves.
	/// </summary>
	private void SetTabPosition( List<GameObject> tabList, int activeNum ) {
		if ( tabList == null || activeNum < 1 ) {
			return;
		}

		float offsetX = ( tabList.Count - activeNum ) * 50.0f;

		// 場所の変更
		if ( tabList != null && activeNum > 1 ) {
			for ( int ii = 0; ii < tabList.Count; ii++ ) {
				Transform trans = tabList[ii].transform;

				trans.localPosition = trans.localPosition + Vector3.right * offsetX;

				// Hides the tabs whose 1-based position exceeds activeNum.
				if ( activeNum < ii + 1 ) {
					tabList[ii].SetActive( false );
					continue;
				}
			}
		}
	}

	/// <summary>
	/// Refills the slots from consecutive ShoutText entries starting at type. Unlike Init, it
	/// reactivates slots that have text, because a previous tab may have hidden them.
	/// </summary>
	private void ResetButtonList( int type) {
		if ( m_emoList == null ) {
			m_emoList = new Dictionary<string, int>();
		}
		else {
			m_emoList.Clear();
		}

		for ( int ii = 0; ii < m_emoButtonList.Length; ii++ ) {
			if ( string.IsNullOrEmpty( Coop2PShoutData.ShoutText[type+ii] ) ) {
				m_emoButtonList[ii].gameObject.SetActive( false );
				continue;
			}
			m_emoButtonList[ii].gameObject.SetActive( true );
			m_emoButtonList[ii].Initialize( (Coop2PShoutData.Type)( type + ii ) );
			m_emoList.Add( "Button" + ( ii + 1 ), type + ii);
		}
	}

	/// <summary>
	/// _types needs at least one entry per button. Slot ii sends _types[ii] instead of base+ii, and
	/// a -1 entry hides the slot.
	/// </summary>
	private void SetSortedHistoryButtonList( int[] _types ) {
		if ( m_emoList == null ) {
			m_emoList = new Dictionary<string, int>();
		}
		else {
			m_emoList.Clear();
		}

		for ( int ii = 0; ii < m_emoButtonList.Length; ii++ ) {
			if ( _types[ii] == -1 || string.IsNullOrEmpty( Coop2PShoutData.ShoutText[_types[ii]] ) ) {
				m_emoButtonList[ii].gameObject.SetActive( false );
				continue;
			}
			m_emoButtonList[ii].gameObject.SetActive( true );
			m_emoButtonList[ii].Initialize( (Coop2PShoutData.Type)( _types[ii] ) );
			m_emoList.Add( "Button" + ( ii + 1 ), _types[ii] );
		}
	}

	/// <summary>
	/// Only a closed panel opens. isForce reaches DispBattleShoutWindow only when the main window,
	/// not the stamp window, is the active mode.
	/// </summary>
	void Open( bool isForce = false ) {
		// 閉じているときだけ呼び出しを受け付ける
		if ( !m_isDisp ) {
			// ボタンマーク変更
			m_btnMark.SetSprite( m_btnMark.atlas, m_btnMark.atlas.GetIndexByName( "txt_shout_close" ), false );
			// The toggle button slides up to y -30 over 0.2 s; Close slides it back to -380.
			iTween.MoveTo( m_btn, iTween.Hash( "y", -30.0f, "time", 0.2f, "islocal", true ) );

			// スタンプがあるならスイッチボタンも表示する
			if ( PlayersStatus.GetInstance().isEnableStampShout() ) {
				m_switchBtn.SetActive( true );
				iTween.MoveTo( m_switchBtn, iTween.Hash( "y", -30.0f, "time", 0.2f, "islocal", true ) );
				// Stamp-enabled players see the switch button even before a controller exists, but
				// it stays greyed until one is created.
				SetAvailableSwitchButton( m_shoutController != null );
			}

			// 開く
			switch ( windowType ) {
				case WINDOW_TYPE.MAIN : OpenMainWindow( 0.3f, isForce ); break;
				case WINDOW_TYPE.STAMP: OpenStampWindow( 0.2f ); break;
			}

			// The sound effect plays only if it is not already playing and no animation is
			// running. The lock then holds until OnOpenComplete fires 0.3 s later.
			if ( !SoundManager.GetInstance().IsPlayingSE( SoundManager.SE.Set ) && !m_isLock ) {
				SoundManager.GetInstance().PlaySE( SoundManager.SE.Set );
			}
			m_isLock = true;

			// 0.3 s matches the longest tween started by OpenMainWindow with its default time.
			DelayCompleteInvoke( 0.3f, OnOpenComplete );
		}
	}

	void Close() {
		// 開いているときだけ呼び出しを受け付ける
		if ( m_isDisp ) {
			// ボタンマーク変更
			m_btnMark.SetSprite( m_btnMark.atlas, m_btnMark.atlas.GetIndexByName( "txt_shout_open" ), false );
			iTween.MoveTo( m_btn, iTween.Hash( "y", -380.0f, "time", 0.2f, "islocal", true ) );

			// スイッチボタン非表示
			if ( PlayersStatus.GetInstance().isEnableStampShout() ) {
				// The switch button snaps straight to -380, since it is deactivated on the next
				// line and a tween would not be seen.
				m_switchBtn.transform.localPosition = new Vector3( m_switchBtn.transform.localPosition.x, -380.0f, m_switchBtn.transform.localPosition.z );
				m_switchBtn.SetActive( false );
			}

			// 閉じる
			switch ( windowType ) {
				case WINDOW_TYPE.MAIN : CloseMainWindow(); break;
				case WINDOW_TYPE.STAMP: CloseStampWindow(); break;
			}

			if ( !SoundManager.GetInstance().IsPlayingSE( SoundManager.SE.Set ) && !m_isLock ) {
				SoundManager.GetInstance().PlaySE( SoundManager.SE.Set );
			}
			m_isLock = true;

			// m_isDisp stays true until this callback runs, so a second Close during the slide
			// does nothing.
			DelayCompleteInvoke( 0.3f, OnCloseComplete );
		}
	}

	/// <summary>
	/// Ends an open: unlocks input and marks the panel displayed.
	/// </summary>
	private void OnOpenComplete() {
		m_isLock = false;
		m_isDisp = true;
	}

	private void OnCloseComplete() {
		m_isLock = false;
		m_isDisp = false;
		
		m_hasOpened = true;
	}

	// 開いていない場合はtrueで強制的に開く
	public void ForceOpen() {
		Open( true );
	}

	// 開いている場合は閉じる
	public void ForceClose() {
		Close();
	}

	/// <summary>
	/// The window rises over time - 0.1 while the backdrop grows to 500 and the title scales to 1.
	/// Passing time 0 makes every step snap, because time - 0.1 is negative and
	/// SetPositionY/SetScaleY jump when time &lt;= 0.
	/// </summary>
	private void OpenMainWindow( float time = 0.3f, bool isForced = false ) {
		SetPositionY( m_mainWindow, BG_DISP_POS_Y, time - 0.1f );
		SetScaleY( m_MainBG, 500.0f, time );
		SetScaleY( m_titleText, 1.0f, time );

		SetPositionY( m_subBG, -380.0f, time );
		SetScaleY( m_subBG, 65.0f, time );
		SetPositionY( m_subBGBar, -348.0f, time );

		// The result layout reuses the room positions for the main bar and tab root.
		switch ( m_shoutType ) {
			case Coop2PShoutData.Type.ROOM_SHOUT_TOP :
				SetPositionY( m_roomTabRoot, -374.0f, time );
				DispRoomShoutWindow();
				break;
			case Coop2PShoutData.Type.BTL_TAB_01 :
				SetPositionY( m_battleTabRoot, -374.0f, time );
				DispBattleShoutWindow( isForced );
				break;
			case Coop2PShoutData.Type.RESULT_SHOUT_TOP :
				SetPositionY( m_resultTabRoot, -374.0f, time );
				DispRoomShoutWindow();
				break;
		}
	}

	/// <summary>
	/// Mirrors OpenMainWindow: the window drops back to BG_BASE_POS_Y, the backdrop shrinks to 350
	/// and the title to scale 0. The tab root of the current layout moves down to -430.
	/// </summary>
	private void CloseMainWindow( float time = 0.3f ) {
		SetPositionY( m_mainWindow, BG_BASE_POS_Y, time - 0.1f );
		SetScaleY( m_MainBG, 350.0f, time );
		SetScaleY( m_titleText, 0.0f, time );

		SetPositionY( m_subBG, -400.0f, time - 0.1f );
		SetScaleY( m_subBG, 1.0f, time - 0.1f );
		SetPositionY( m_subBGBar, -400.0f, time - 0.1f );

		switch ( m_shoutType ) {
			case Coop2PShoutData.Type.ROOM_SHOUT_TOP :
				SetPositionY( m_roomTabRoot, -430.0f, time - 0.1f );
				iTween.MoveTo( m_roomTabRoot, iTween.Hash( "y", -430.0f, "time", time - 0.1f, "islocal", true ) );
				break;
			case Coop2PShoutData.Type.BTL_TAB_01 :
				SetPositionY( m_battleTabRoot, -430.0f, time - 0.1f );
				break;
			case Coop2PShoutData.Type.RESULT_SHOUT_TOP :
				SetPositionY( m_resultTabRoot, -430.0f, time - 0.1f );
				break;
		}
	}

	/// <summary>
	/// Applies the battle bar and tab positions. When forced, it jumps back to tab 1 and the
	/// buttons of m_battleTabType[1], whatever tab was selected before.
	/// </summary>
	private void DispBattleShoutWindow( bool isForced ) {
		m_MainBar.transform.localPosition = BATTLE_MAIN_BAR_POS;
		m_TabRoot.transform.localPosition = BATTLE_TAB_ROOT_POS;

		if ( isForced ) {
			ResetButtonList( m_battleTabType[1] );
			m_currentTabNo = 1;
			for ( int ii = 0; ii < m_BattleTabList.Count; ii++ ) {
				Transform obj = m_BattleTabList[ii].transform;
				obj.localPosition = new Vector3( obj.localPosition.x, obj.localPosition.y, ( ii == 1 ) ? 0 : 10.0f );
				obj.localScale = ( ii != m_currentTabNo ) ? Vector3.one * 0.9f : Vector3.one;
			}
		}
	}

	private void DispRoomShoutWindow() {
		m_MainBar.transform.localPosition = ROOM_MAIN_BAR_POS;
		m_TabRoot.transform.localPosition = ROOM_TAB_ROOT_POS;
	}

	// スタンプを開く
	private void OpenStampWindow( float time = 0.2f ) {
		if ( m_shoutController != null ) {
			SetPositionY( m_shoutController.gameObject, 352.0f, time );
		}
	}

	// スタンプを閉じる
	private void CloseStampWindow( float time = 0.2f ) {
		if ( m_shoutController != null ) {
			SetPositionY( m_shoutController.gameObject, 0.0f, time );
		}
	}

	/// <summary>
	/// Toggle button handler; taps during an open or close animation are dropped.
	/// </summary>
	void OnButtonPressed( EX2D_Button _btn ) {
		if ( m_isLock ) {
			return;
		}
		if ( !m_isDisp ) {
			Open();
		} else {
			Close();
		}
	}

	/// <summary>
	/// Swaps between the main and stamp windows instantly with time 0, so no lock is taken. The
	/// switch label changes to show the mode the next press will bring.
	/// </summary>
	void OnSwitchButtonPressed( EX2D_Button _btn ) {
		if ( m_isLock || m_shoutController == null ) {
			return;
		}
		if ( !SoundManager.GetInstance().IsPlayingSE( SoundManager.SE.Set ) && !m_isLock ) {
			SoundManager.GetInstance().PlaySE( SoundManager.SE.Set );
		}

		switch ( windowType ) {
			case WINDOW_TYPE.MAIN :
				// メインを閉じてスタンプを開く
				CloseMainWindow( 0.0f );
				OpenStampWindow( 0.0f );
				windowType = WINDOW_TYPE.STAMP;
				m_switchBtnMark.SetSprite( m_switchBtnMark.atlas, m_switchBtnMark.atlas.GetIndexByName( "txt_shout_message_btn" ), false );
				break;
			case WINDOW_TYPE.STAMP :
				// スタンプを閉じてメインを開く
				OpenMainWindow( 0.0f, false );
				CloseStampWindow( 0.0f );
				windowType = WINDOW_TYPE.MAIN;
				m_switchBtnMark.SetSprite( m_switchBtnMark.atlas, m_switchBtnMark.atlas.GetIndexByName( "txt_shout_stamp_btn" ), false );
				break;
		}
	}

	/// <summary>
	/// Finds the shout type by the pressed button's GameObject name and ignores names not in
	/// m_emoList. The tap is logged only when a callback exists, and the panel then closes.
	/// </summary>
	void OnEmo( EX2D_Button btn) {
		string n = btn.gameObject.name;
		if ( m_emoList.ContainsKey( n ) ) {
			int tmp = m_emoList[n];
			if ( m_emoAction != null ) {
				m_emoAction( tmp );
				AppendTapLog( tmp );
			}
			ForceClose();
		}
	}

	/// <summary>
	/// Forwards a stamp pick from ShoutController to the stamp callback, then closes the panel.
	/// </summary>
	void OnStampEmo( int id, int type ) {
		if ( m_stampCallback != null ) {
			m_stampCallback( id, type );
		}
		ForceClose();
	}

	/// <summary>
	/// A tab's ButtonID is used both as its index in the tab list and as its index into the
	/// layout's tab table.
	/// </summary>
	void OnPressedTab( EX2D_Button btn ) {
		if ( btn.ButtonID == m_currentTabNo ) {
			return;
		}

		int[] types = null;
		List<GameObject> tabList = null;
		switch ( m_shoutType ) {
		case Coop2PShoutData.Type.ROOM_SHOUT_TOP :
			types   = m_roomTabType;
			tabList = m_tabList;
			break;
		case Coop2PShoutData.Type.BTL_TAB_01 :
			types   = m_battleTabType;
			tabList = m_BattleTabList;
			break;
		case Coop2PShoutData.Type.RESULT_SHOUT_TOP :
			types   = m_resultTabType;
			tabList = m_ResultTabList;
			break;
		}

		// The chosen tab is drawn in front (z 0) at full scale, and the others are pushed back to
		// z 10 at 0.9 scale.
		if ( types != null && btn.ButtonID <= types.Length ) {
			for ( int ii = 0; ii < tabList.Count; ii++ ) {
				Transform obj = tabList[ii].transform;
				if ( ii != btn.ButtonID ) {
					obj.localPosition = new Vector3( tabList[ii].transform.localPosition.x, tabList[ii].transform.localPosition.y, 10.0f );
					obj.localScale = Vector3.one * 0.9f;
				}
				else {
					obj.localPosition = new Vector3( tabList[ii].transform.localPosition.x, tabList[ii].transform.localPosition.y, 0 );
					obj.localScale = Vector3.one;
				}
			}

			m_currentTabNo = btn.ButtonID;

			// The history tab fills its buttons from LatestTappedHistory and sets
			// m_IsOpenHistoryTab, so picks made from it do not reorder the log.
			if ( types[btn.ButtonID] == 84 ) {
				m_IsOpenHistoryTab = true;
				SetSortedHistoryButtonList( LatestTappedHistory() );
			}
			else {
				m_IsOpenHistoryTab = false;
				ResetButtonList( types[btn.ButtonID] );
			}
		}
	}

	public bool HasOpened()
	{
		return m_hasOpened;
	}

	/// <summary>
	/// With time &lt;= 0 it sets local y at once; otherwise it tweens in local space. SetScaleY
	/// follows the same rule for scale.
	/// </summary>
	private void SetPositionY( GameObject target, float positionY, float time ) {
		if ( time <= 0.0f ) {
			Vector3 tmp = target.transform.localPosition;
			tmp.y = positionY;
			target.transform.localPosition = tmp;
		}
		else {
			iTween.MoveTo( target, iTween.Hash( "y", positionY, "time", time, "islocal", true ) );
		}
	}
	private void SetScaleY( GameObject target, float scaleY, float time ) {
		if ( time <= 0.0f ) {
			Vector3 tmp = target.transform.localScale;
			tmp.y = scaleY;
			target.transform.localScale = tmp;
		}
		else {
			iTween.ScaleTo( target, iTween.Hash( "y", scaleY, "time", time, "islocal", true ) );
		}
	}

	/// <summary>
	/// Holds the running wait. Unity stops coroutines when the object is disabled, and OnEnable
	/// restarts this same iterator, which continues from where it paused, so the lock is still
	/// released.
	/// </summary>
	IEnumerator delayAction = null;
	private void DelayCompleteInvoke( float delay, Action onEnd ) {
		if ( onEnd == null ) {
			return;
		}

		delayAction = _DelayCompleteInvoke( delay, onEnd );
		StartCoroutine( delayAction );
	}

	private IEnumerator _DelayCompleteInvoke(float delay, Action onEnd)
	{
		if ( onEnd == null ) {
			yield break;
		}

		float time = 0.0f;
		// Accumulates scaled frame time, so the callback is late when timeScale is below 1 and
		// never comes while it is 0.
		while ( time < delay ) {
			time += Time.deltaTime;
			yield return null;
		}

		onEnd();
		delayAction = null;
	}

	private void OnEnable() {
		if ( delayAction != null ) {
			StartCoroutine( delayAction );
		}
	}

	/// <summary>
	/// Enables the switch button and tints it white, or disables it and greys both the button
	/// sprite and its mark.
	/// </summary>
	private void SetAvailableSwitchButton( bool available ) {
		if ( available ) {
			m_switchBtn.GetComponent<EX2D_Button>().ButtonEnable = true;
			m_switchBtn.GetComponent<exSprite>().color = Color.white;
			m_switchBtnMark.color = Color.white;
		}
		else {
			m_switchBtn.GetComponent<EX2D_Button>().ButtonEnable = false;
			m_switchBtn.GetComponent<exSprite>().color = Color.gray;
			m_switchBtnMark.color = Color.gray;
		}
	}

	private enum WINDOW_TYPE {
		MAIN,
		STAMP
	}
	#region UIボタンタップログ
	public List<int> GetTapLog() {	return m_ButtonTapLog; }

	private List<int> LoadTapLog() { return new List<int>(); }

	/// <summary>
	/// Skipped while the history tab is open. Otherwise any earlier copy of the id is removed and
	/// the id is appended as newest. For example, [3,5,7] plus 5 gives [3,7,5], and a 13th distinct
	/// id drops the oldest entry.
	/// </summary>
	private void AppendTapLog( int _id ) {
		if ( m_IsOpenHistoryTab ) {	return; }

		if ( m_ButtonTapLog == null ) {
			m_ButtonTapLog = LoadTapLog();
		}

		List<int> indexList = new List<int>();

		// ボタンログのリングバッファー内で指定されたボタンIDと同じボタンIDを探す
		for ( int ii = 0; ii < m_ButtonTapLog.Count; ii++ ) {
			if ( m_ButtonTapLog[ii] == _id ) {
				indexList.Add( ii );
			}
		}

		// ボタンログのリングバッファー内に指定されたボタンIDがが見つかった場合、消去
		for ( int ii = 0; ii < indexList.Count; ii++ ) {
			// Each id is in the log at most once, since every append removes earlier copies first,
			// so removing by the stored index is done at most once.
			m_ButtonTapLog.RemoveAt( indexList[ii] );
		}

		// ボタンログのリングバッファー内に指定されたボタンIDを追加
		m_ButtonTapLog.Add( _id );
		if ( m_ButtonTapLog.Count > MAX_COUNT_BUTTON_TAP_LOG ) {
			m_ButtonTapLog.RemoveAt( 0 );
		}
	}

	/// <summary>
	/// Counts taps per id, sorts by count descending and returns one id per button slot, padding
	/// with -1. List.Sort is not stable, so ids with equal counts can come out in any order.
	/// </summary>
	private int[] GetSortedHistory() {
		// ボタンID毎のボタンタップカウントリスト作成
		List<ButtonTapCounter> list = new List<ButtonTapCounter>();

		for ( int ii = 0; ii < m_ButtonTapLog.Count; ii++ ) {
			ButtonTapCounter counter = DoesTargetIdExist( list, m_ButtonTapLog[ii] );
			if ( counter == null ) {
				// 該当しない場合は追加
				counter = new ButtonTapCounter( m_ButtonTapLog[ii] );
				counter.CountIncr();
				list.Add( counter );
			} else {
				// 該当するIDがあればカウンタを増やす
				counter.CountIncr();
			}
		}

		// ボタン毎のカウンタを取得したので降順に並び変える
		if ( list.Count > 1 ) {
			list.Sort( ( ButtonTapCounter a,ButtonTapCounter b ) => { return b.GetCount() - a.GetCount(); } );
		}

		// 表示優先順位として出力する
		int[] hArr = new int[GetButtonCount()];
		for ( int ii = 0; ii < GetButtonCount(); ii++ ) {
			if ( list.Count < ii + 1 ) {
				hArr[ii] = -1;
				continue;
			}
			hArr[ii] = list[ii].GetButtonId();
		}

		// 頻繁に押下される順にソートされたボタンIDリストが返却される
		return hArr;
	}

	/// <summary>
	/// Walks the log from newest to oldest and keeps the first occurrence of each id, then pads to
	/// the button count with -1. For example, the log [3,7,5] with 5 buttons gives [5,7,3,-1,-1].
	/// </summary>
	private int[] LatestTappedHistory() {
		List<int> list = new List<int>();

		// 重複なし
		for ( int ii = m_ButtonTapLog.Count - 1; 0 <= ii; ii-- ) {
			if ( !list.Contains( m_ButtonTapLog[ii] ) ) {
				list.Add( m_ButtonTapLog[ii] );
			}
		}

		int count = GetButtonCount();
		int[] hArr = new int[count];
		for ( int ii = 0; ii < count; ii++ ) {
			if ( list.Count < ii + 1 ) {
				hArr[ii] = -1;
				continue;
			}
			hArr[ii] = list[ii];
		}

		return hArr;
	}

	/// <summary>
	/// Linear search by id; returns null when the id is not in the list.
	/// </summary>
	private ButtonTapCounter DoesTargetIdExist( List<ButtonTapCounter> _list, int _targetId ) {
		if ( _list.Count < 1 ) { return null; }
		for ( int ii = 0; ii < _list.Count; ii++ ) {
			if ( _list[ii].GetButtonId() == _targetId ) {
				return _list[ii];
			}
		}
		return null;
	}

	/// <summary>エモボタンの無効化</summary>
	/// <param name='isEnable'>無効化するかどうか(trueで有効、falseで無効化)</param>
	public void EnableEmoWindow( bool isEnable ) {
		EX2D_Button l_Button = m_btn.GetComponent<EX2D_Button>();
		// Does nothing when the button already has the requested state. The true argument below
		// includes inactive children, so hidden sprites are tinted too.
		if ( l_Button.ButtonEnable == isEnable ) {
			return;
		} else {
			if ( l_Button ) {
				l_Button.ButtonEnable = isEnable;
				
				exSprite[] l_SpriteArray = m_btn.GetComponentsInChildren<exSprite>( true );
				
				foreach( var exSpriteElem in l_SpriteArray ) {
					if ( exSpriteElem != null ) {
						if ( !isEnable ) {
							exSpriteElem.color = Color.gray;
						} else {
							exSpriteElem.color = Color.white;	
						}
						
						exSpriteElem.Commit();
					}
				}
			}
		}
	}

	/// <summary>
	/// Pairs a tapped id with its tap count for GetSortedHistory; the count starts at 0 and only
	/// grows through CountIncr.
	/// </summary>
	private class ButtonTapCounter {
		private int m_ButtonId;
		private int m_Count;

		public ButtonTapCounter() {
			m_ButtonId = -1;
			m_Count    =  0;
		}

		public ButtonTapCounter( int _id ) {
			m_ButtonId = _id;
			m_Count    =  0;
		}

		public void SetButtonId( int _id ) { m_ButtonId = _id; }
		public int	GetButtonId() { return m_ButtonId; }

		public int	GetCount() { return m_Count; }
		public void CountIncr() { m_Count++; }
	}
	#endregion
}
