/*
 * Drives a raid shout panel that slides a main window of emotion buttons, or an optional stamp
 * window, in and out from a toggle button. Init fills the buttons from RaidShoutData.ShoutText
 * starting at a base shout type and sets up the tabs. InitializeStampController can then add the
 * stamp window. Open and Close tween the pieces with iTween and keep m_isLock set until a
 * coroutine, run on unscaled time, clears it, so input is ignored while the panel moves. Each
 * tapped emotion id is kept in a recent-tap log of at most 12 entries, which the history tab uses
 * to fill the buttons in newest-first order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidEmoCtrl : MonoBehaviour
{
	public const int MAX_COUNT_BUTTON_TAP_LOG = 12;  //一度に表示されるボタンの数
										 //タップ履歴ソートする際に使う変数//
	private class ButtonTapCounter
	{
		/// <summary>
		/// Used only by GetSortedHistory to count how many times one shout id appears in the tap
		/// log.
		/// </summary>
		int m_ButtonId;         //ボタンのid
		int m_Count;            //タップ回数

		/// <summary>
		/// With no id the counter holds -1, which is also the value the history arrays use for an
		/// empty slot.
		/// </summary>
		public ButtonTapCounter()
		{
			m_ButtonId = -1;
			m_Count = 0;
		}

		public ButtonTapCounter(int _id)
		{
			m_ButtonId = _id;
			m_Count = 0;
		}
		public void SetButtonId(int _id)
		{
			m_ButtonId = _id;
		}
		public int GetButtonId()
		{
			return m_ButtonId;
		}
		public int GetCount()
		{
			return m_Count;
		}
		public void CountIncr()
		{
			m_Count+=1;
		}
	};
	////////////////////////////////
	/// <summary>
	/// 表示するウィンドウの種類
	/// </summary>
	public enum WINDOW_TYPE
	{
		MAIN,
		STAMP,
	}
	/// <summary>
	/// Local Y of the main window when closed (0) and when open (300), used by CloseMainWindow and
	/// OpenMainWindow.
	/// </summary>
	private const float BG_BASE_POS_Y = 0f;
	private const float BG_DISP_POS_Y = 300f;

	[SerializeField] private GameObject m_mainWindow = null;
	[SerializeField] private GameObject m_subBG = null;
	[SerializeField] private GameObject m_subBGBar = null;

	[SerializeField] private GameObject m_MainBG = null;
	[SerializeField] private GameObject m_MainBar = null;
	[SerializeField] private GameObject m_titleText = null;

	[SerializeField] private GameObject m_btn = null;
	[SerializeField] private exSprite m_btnMark = null;

	[SerializeField] private GameObject m_switchBtn = null;
	[SerializeField] private exSprite m_switchBtnMark = null;

	[SerializeField] private GameObject m_TabRoot = null;
	[SerializeField] private GameObject m_roomTabRoot = null;
	[SerializeField] private GameObject m_battleTabRoot = null;
	[SerializeField] private GameObject m_resultTabRoot = null;

	[SerializeField]
	private List<GameObject> m_tabList = new List<GameObject>();
	[SerializeField]
	private List<GameObject> m_BattleTabList = new List<GameObject>();
	[SerializeField]
	private List<GameObject> m_ResultTabList = new List<GameObject>();

	[SerializeField] private RaidEmo[] m_emoButtonList = null;

	/// <summary>
	/// Index into the active tab list and its matching tab type array. Index 1 is the tab shown
	/// first, and Init and a forced battle open return to it.
	/// </summary>
	private int m_currentTabNo = 1;
	private RaidShoutData.Type m_shoutType;

	/// <summary>
	/// Each entry is the base shout type a tab loads into the buttons. OnPressedTab treats the
	/// value 84 as the history tab and fills the buttons from the tap log instead of ShoutText.
	/// </summary>
	private int[] m_roomTabType = new int[] { 60 };
	private int[] m_battleTabType = new int[] { 84, 12, 24, 36 };
	private int[] m_resultTabType = new int[] { 72 };

	private readonly Vector3 BATTLE_MAIN_BAR_POS = new Vector3( 0, -415, -45 ) ;
	private readonly Vector3 ROOM_MAIN_BAR_POS = new Vector3( 0, -400, -45 ) ;
	private readonly Vector3 BATTLE_TAB_ROOT_POS = new Vector3( 0, -15, 0 ) ;
	private readonly Vector3 ROOM_TAB_ROOT_POS = Vector3.zero ;

	/// <summary>
	/// m_isLock is true while an open or close animation runs. m_isDisp only changes once that
	/// animation completes, so it still holds the old state during the tween.
	/// </summary>
	private bool m_isLock;
	private bool m_isDisp;

	/// <summary>
	/// Shout ids in tap order, oldest first. Each id appears at most once after AppendTapLog, and
	/// the list is capped at MAX_COUNT_BUTTON_TAP_LOG.
	/// </summary>
	private List<int> m_ButtonTapLog;		//タップ履歴ボタンを押した際の履歴ログ

	private System.Action<int> m_emoAction;
	private System.Action<int> m_changeEmoTypeAction; //MainとStampの切り替えの際にRaidUIのonEmoを走らせる

	/// <summary>
	/// Maps a button GameObject name ("Button1", "Button2", ...) to the shout id it currently
	/// sends. It is rebuilt whenever the button contents change.
	/// </summary>
	private Dictionary<string, int> m_emoList;

	/// <summary>
	/// Set only in OnCloseComplete, so HasOpened turns true after the first full close, not after
	/// the first open.
	/// </summary>
	private bool m_hasOpened = false;

	/// <summary>
	/// While true, taps are not added to the log, so using the history tab does not reorder the
	/// history itself.
	/// </summary>
	private bool m_IsOpenHistoryTab = false;

	//スタンプ専用
	private ShoutController m_shoutController;
	/// <summary>
	/// Receives the stamp id and type from ShoutController. It is set only when the controller is
	/// first created.
	/// </summary>
	private System.Action<int, int> m_stampCallback;
	private WINDOW_TYPE windowType;

	protected int GetButtonCount()
	{
		return m_emoButtonList.Length;
	}

	///<summary>現在ウィンドウタイプ(参照のみ)</summary>
	public WINDOW_TYPE WindowType { get{ return windowType;} }

	/// <summary>
	/// 初期化する
	/// </summary>
	/// <param name="_act">押した時に実行する処理</param>
	/// <param name="_changeEmoAct">ウィンドウタイプ切り替え時に実行する処理</param>
	/// <param name="_baseType">基準となるシャウトの種類</param>
	/// <param name="initType">最初に表示するウィンドウタイプ</param>
	/// <param name="btnX">表示切り替えボタンのX座標</param>
	public void Init( System.Action<int> _act, System.Action<int> _changeEmoAct, RaidShoutData.Type _baseType, WINDOW_TYPE initType, float btnX = 160f )
	{
		// Stores the callbacks, places the toggle buttons, fills the emotion buttons and tabs for
		// _baseType, and then snaps to initType without opening it.
		m_emoAction = _act;
		m_changeEmoTypeAction = _changeEmoAct;

		// ボタン左寄せ
		m_btn.transform.localPosition = new Vector3( btnX, m_btn.transform.localPosition.y, m_btn.transform.localPosition.z );
		
		//ボタンが2個の時
		m_switchBtn.SetActive( false );
		// The switch button starts hidden and greyed out. Only InitializeStampController enables
		// it, once a stamp controller exists.
		SetAvailableSwitchButton( false );
		m_switchBtn.transform.localPosition = new Vector3( btnX - 110F, m_switchBtn.transform.localPosition.y, m_switchBtn.transform.localPosition.z );

		m_shoutType = _baseType;
		m_currentTabNo = 1;

		// Loads the saved log from PlayersStatus, or an empty list when there is no PlayersStatus
		// instance.
		m_ButtonTapLog = LoadTapLog();
		
		// 感情ボタンの内容を入れ替え
		m_emoList = new Dictionary<string, int>();
		// Button i shows shout (int)_baseType + i. For example, with base 12 and five buttons, ids
		// 12 to 16 are used, and any whose text is empty is hidden and left out of m_emoList.
		for( int i = 0; i < m_emoButtonList.Length; ++i ) {
			if( string.IsNullOrEmpty( RaidShoutData.ShoutText[(int)_baseType+i] )) {
				m_emoButtonList[i].gameObject.SetActive(false);
			}
			else {
				m_emoButtonList[i].Initialize( _baseType+i );
				m_emoList.Add("Button"+(i+1),(int)_baseType+i);
			}
		}

		int activeNum = 0;	//アクティブなタブがいくつあるか
		List<GameObject> targetTabList = null;	//targetTabNumに対応するリスト

		// A tab strip is set up only when the chosen type array has more than one entry. With the
		// one-entry room and result arrays, only the battle case gets tabs, and the other cases
		// keep the title sprite.
		switch ( _baseType )
		{
		case RaidShoutData.Type.ROOM_SHOUT_TOP:
			if(m_roomTabType.Length > 1)
			{
				m_titleText.GetComponent<exSprite>().enabled = false;
				m_roomTabRoot.SetActive(true);
				m_battleTabRoot.SetActive(false);
				m_resultTabRoot.SetActive(false);
				targetTabList = m_tabList;
				activeNum = m_roomTabType.Length;
			}
			break;
		//どっちのシャウトになるかはここで判断
		case RaidShoutData.Type.BATTLE_SHOUT_TOP:
			if(m_battleTabType.Length > 1)
			{
				m_titleText.GetComponent<exSprite>().enabled = false;
				m_roomTabRoot.SetActive(false);
				m_battleTabRoot.SetActive(true);
				m_resultTabRoot.SetActive(false);
				targetTabList = m_BattleTabList;
				activeNum = m_battleTabType.Length;
			}
			break;
		case RaidShoutData.Type.RESULT_SHOUT_TOP:
			if(m_resultTabType.Length > 1)
			{
				m_titleText.GetComponent<exSprite>().enabled = false;
				m_roomTabRoot.SetActive(false);
				m_battleTabRoot.SetActive(false);
				m_resultTabRoot.SetActive(true);
				targetTabList = m_ResultTabList;
				activeNum = m_resultTabType.Length;
			}
			break;
		default:
			targetTabList = null;
			activeNum = 0;
			break;
		}
		// A null list or activeNum of 0 makes SetTabPosition return without changes.
		SetTabPosition(targetTabList, activeNum);

		//シャウト画面の背景色の設定
		if(m_MainBG != null && m_subBG != null)
		{
			m_MainBG.renderer.material.color = new Color(0f, 0f, 0f, 0.86f);
			m_subBG.renderer.material.color = new Color(0f, 0f, 0f, 0.1f);
		}
		m_IsOpenHistoryTab = false;

		// isOpen false means the other window is snapped closed and the target window is not
		// animated open. This still sets the switch sprite and calls m_changeEmoTypeAction.
		ChangeEmoWindow(initType, false);
	}

	/// <summary>
	/// スタンプウィンドウを初期化する
	/// </summary>
	/// <param name="stampCallback">スタンプを押した時に実行する処理</param>
	/// <param name="shoutNewData">スタンプシャウトのデータ</param>
	public void InitializeStampController( System.Action<int, int> stampCallback, RaidShoutNewLocalData shoutNewData )
	{
		// Without stamp shouts enabled, the switch button is hidden and no controller is built.
		if( !EL_Singleton<PlayersStatus>.GetInstance().isEnableStampShout() ) {
			m_switchBtn.SetActive( false );
			return;
		}
		if ( shoutNewData == null ) { return; }

		// 有効な要素があるか
		bool hasElement = false;
		for ( int i = 0; i < shoutNewData.shoutElementList.Count; ++i ) {
			if ( shoutNewData.shoutElementList[i] != null ) {
				hasElement = true;
				break;
			}
		}
		if ( !hasElement ) { return; }

		// The controller is built once. A later call with a controller already present changes
		// nothing, including the callback.
		if ( m_shoutController == null ) {
			m_stampCallback = stampCallback;
			GameObject controllerObj = (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/RaidBattle/ShoutNew/ShoutController" ) );
			m_shoutController = controllerObj.GetComponent<ShoutController>();
			m_shoutController.transform.parent = transform;
			m_shoutController.transform.localScale = Vector3.one;
			m_shoutController.transform.localPosition = Vector3.zero;
			m_shoutController.Setup( shoutNewData, OnStampEmo );
			// The switch button becomes usable only here. Open re-checks m_shoutController to keep
			// it enabled.
			SetAvailableSwitchButton( true );
		}
	}


	/// <summary>
	/// メインシャウトのタブを並び替えるメソッド
	/// </summary>
	/// <param name="tabList">targetTabNumに対応するリスト</param>
	/// <param name="activeNum">アクティブなタブがいくつあるか</param>
	private void SetTabPosition(List<GameObject> tabList, int activeNum)
	{
		// Returns early for a null list or fewer than one active tab, so the null check below is
		// always already met.
		if (tabList == null || activeNum < 1) return;
        const float moveX = 50f;
		// Shifts all tabs right by 50 for each unused slot. For example, 5 tab objects with 4
		// active give diffX = 100 - 50 = 50. The loop then hides index 4, since 4 < 5.
		float diffX = (tabList.Count - activeNum) * moveX;
		if (tabList != null && activeNum > 1)
		{
			for ( int i = 0; i < tabList.Count; i++ )
			{
                const float SIDE_POS_Z = 10.0f, SIDE_SCALE = 0.9f;
                const float CENTER_POS_Z = 0.0f;
                Transform trans = tabList[i].transform;
                // The current tab is drawn at z 0 and full size. The others sit at z 10 and 0.9
                // scale.
                bool isCenterTab = ( i == m_currentTabNo );
                trans.localPosition += Vector3.right * diffX;
                trans.localPosition = new Vector3 (
                    trans.localPosition.x, trans.localPosition.y,
                    isCenterTab ? CENTER_POS_Z : SIDE_POS_Z);
                trans.localScale = isCenterTab ? Vector3.one : Vector3.one * SIDE_SCALE;

				if ( activeNum < i+1 )
				{
					tabList[i].SetActive(false);
				}
			}
		}
	}

    /// <summary>
    /// シャウトボタンリストを入れ替える
    /// </summary>
    private void ResetButtonList( int type )
    {
        // Shows button i with shout type + i and hides buttons whose text is empty, the same way
        // Init does, but re-activates buttons that were hidden earlier.
        if ( m_emoList == null ) {
            m_emoList = new Dictionary<string, int>();
        }
        else {
            m_emoList.Clear();
        }
        for ( int i = 0; i < m_emoButtonList.Length; ++i ) {
            if ( string.IsNullOrEmpty( RaidShoutData.ShoutText[type+i] )) {
                m_emoButtonList[i].gameObject.SetActive(false);
                continue;
            }            
            m_emoButtonList[i].gameObject.SetActive(true);
            m_emoButtonList[i].Initialize( (RaidShoutData.Type)type+i );
            m_emoList.Add("Button"+(i+1),type+i);
        }
    }

	/// <summary>
	/// シャウトボタンリストを入れ替える
	/// </summary>
	private void SetSortedHistoryButtonList( int[] _types )
	{
		if ( m_emoList == null ) {
			m_emoList = new Dictionary<string, int>();
		}
		else {
			m_emoList.Clear();
		}
		for ( int i = 0; i < m_emoButtonList.Length; ++i ) {
			// -1 marks a slot the history cannot fill. That button is hidden and gets no m_emoList
			// entry.
			if ( _types[i] == -1 || string.IsNullOrEmpty(RaidShoutData.ShoutText[_types[i]] )) {
				m_emoButtonList[i].gameObject.SetActive(false);
				continue;
			}            
			m_emoButtonList[i].gameObject.SetActive(true);
			m_emoButtonList[i].Initialize( (RaidShoutData.Type)_types[i] );
			m_emoList.Add("Button"+(i+1),_types[i]);
		}
	}

	/// <summary>
	/// Does nothing if already displayed. The sound plays only when not locked. isForce is passed
	/// to OpenMainWindow so a battle panel resets to its first tab.
	/// </summary>
	private void Open( bool isForce = false )
	{
		if (!m_isDisp) {
			if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Set) && !m_isLock) {
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Set);
			}
			// ボタンマークを▼に設定
			m_btnMark.SetSprite(m_btnMark.atlas, m_btnMark.atlas.GetIndexByName("txt_shout_close"));

			// ボタンの位置を移動する
			iTween.MoveTo(m_btn, iTween.Hash(
				"y", -30f, "time", 0.2f, "islocal", true, "ignoretimescale", true,
				"absoluteapply", true, "absolutecomplete", true
			));

			// The switch button is shown whenever stamp shouts are enabled, but it is only
			// clickable when a stamp controller exists.
			if( EL_Singleton<PlayersStatus>.GetInstance().isEnableStampShout() ) {

				// ボタンを有効化
				m_switchBtn.SetActive( true );

				// ボタンの位置を移動する
				iTween.MoveTo( m_switchBtn, iTween.Hash(
					"y", -30f, "time", 0.2f, "islocal", true, "ignoretimescale", true,
					"absoluteapply", true, "absolutecomplete", true
				) );

				// ボタンを有効化
				SetAvailableSwitchButton( m_shoutController != null );
			}

			// 背景枠などを開く
			switch ( windowType ) {
				case WINDOW_TYPE.MAIN : OpenMainWindow( 0.3f, isForce ); break;
				case WINDOW_TYPE.STAMP: OpenStampWindow( 0.2f ); break;
			}

			// 開き終わったときに呼ぶ処理
			DelayCompleteInvoke( 0.3f, OnOpenComplete );
			// Setting the lock after the sound check means the check sees the state from before
			// this call.
			m_isLock = true;
		}
	}

	/// <summary>
	/// Mirror of Open. The switch button is snapped down to -380 and hidden instead of tweened.
	/// </summary>
	private void Close()
	{
		if (m_isDisp) {
			if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Set) && !m_isLock) {
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Set);
			}
			m_btnMark.SetSprite(m_btnMark.atlas, m_btnMark.atlas.GetIndexByName("txt_shout_open"));

			// ボタンの位置を移動する
			iTween.MoveTo(m_btn, iTween.Hash(
				"y", -380f, "time", 0.2f, "islocal", true, "ignoretimescale", true,
				"absoluteapply", true, "absolutecomplete", true
			));
			
			if( EL_Singleton<PlayersStatus>.GetInstance().isEnableStampShout() ) {
				m_switchBtn.transform.localPosition = new Vector3(
					m_switchBtn.transform.localPosition.x, -380f, m_switchBtn.transform.localPosition.z
				);
				m_switchBtn.SetActive( false );
			}

			switch ( windowType ) {
				case WINDOW_TYPE.MAIN : CloseMainWindow( 0.3f ); break;
				case WINDOW_TYPE.STAMP: CloseStampWindow( 0.2f ); break;
			}
			// The lock stays on for 0.3 s of unscaled time until OnCloseComplete clears it and
			// marks the panel hidden.
			m_isLock = true;
			DelayCompleteInvoke( 0.3f, OnCloseComplete );
		}
	}

	private void OnOpenComplete()
	{
		m_isLock = false;
		m_isDisp = true;
	}

	private void OnCloseComplete()
	{
		m_isLock = false;
		m_isDisp = false;
		m_hasOpened = true;
	}

	public void ForceOpen()
	{
		// Skips the lock check that OnButtonPressed applies. isForce resets the battle tabs when
		// the window opens.
		Open( true );
	}
	
	public void ForceClose()
	{
		Close();
	}

	/// <summary>
	/// メインウィンドウを開く
	/// </summary>
	private void OpenMainWindow( float time = 0.3f, bool isForced = false )
	{
		// The main window moves 0.1 s faster than the scale tweens. With time 0 from
		// ChangeEmoWindow, 0 - 0.1 is below zero, so SetPositionY snaps instead of tweening.
		SetPositionY( m_mainWindow, BG_DISP_POS_Y, time - 0.1f );
		SetScaleY( m_MainBG, 500f, time );
		SetScaleY( m_titleText, 1f, time );

		SetPositionY( m_subBG, -380f, time );
		SetScaleY( m_subBG, 65f, time );
		SetPositionY( m_subBGBar, -348f, time );

		switch ( m_shoutType )
		{
			case RaidShoutData.Type.ROOM_SHOUT_TOP:
				SetPositionY( m_roomTabRoot, -374f, time );
				// The result type reuses the room layout for the bar and tab root.
				DispRoomShoutWindow();
				break;
			case RaidShoutData.Type.BATTLE_SHOUT_TOP:
				SetPositionY( m_battleTabRoot, -374f, time );
				DispBattleShoutWindow( isForced );
				break;
			case RaidShoutData.Type.RESULT_SHOUT_TOP:
				SetPositionY( m_resultTabRoot, -374f, time );
				DispRoomShoutWindow();
				break;
		}
	}

	private void DispBattleShoutWindow( bool isForced )
	{
		m_MainBar.transform.localPosition = BATTLE_MAIN_BAR_POS ;
		m_TabRoot.transform.localPosition = BATTLE_TAB_ROOT_POS ;
		// A forced open returns to tab 1, reloads its shout set and leaves history mode. Tab 1 is
		// placed in front at z 0, and the rest go to z 10 at 0.9 scale.
		if ( isForced == true )
		{
            ResetButtonList( m_battleTabType[1] );
            m_IsOpenHistoryTab = false;

			// もともと一番左にあったタブをもどす
			m_currentTabNo = 1;
            for ( int i = 0; i < m_BattleTabList.Count; i ++ ) {
                Transform trans = m_BattleTabList[i].transform;
                trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, i == 1 ? 0.0f : 10.0f);
                trans.localScale = i == m_currentTabNo ? Vector3.one : Vector3.one * 0.9f;
            }
		}
	}
	private void DispRoomShoutWindow()
	{
		m_MainBar.transform.localPosition = ROOM_MAIN_BAR_POS;
		m_TabRoot.transform.localPosition = ROOM_TAB_ROOT_POS;
	}

	/// <summary>
	/// メインウィンドウを閉じる
	/// </summary>
	private void CloseMainWindow( float time = 0.3f )
	{
		// The sub background, bar and tab roots close 0.1 s ahead of the main scale tweens.
		SetPositionY( m_mainWindow, BG_BASE_POS_Y, time - 0.1f );
		SetScaleY( m_MainBG, 350f, time );
		SetScaleY( m_titleText, 0f, time );

		SetPositionY( m_subBG, -400f, time - 0.1f );
		SetScaleY( m_subBG, 1f, time - 0.1f );
		SetPositionY( m_subBGBar, -400f, time - 0.1f );

		switch ( m_shoutType )
		{
			case RaidShoutData.Type.ROOM_SHOUT_TOP:
				SetPositionY( m_roomTabRoot, -430, time - 0.1f );
				iTween.MoveTo( m_roomTabRoot, iTween.Hash(
					"y", -430f, "time", time - 0.1f, "islocal", true, "ignoretimescale", true,
					"absoluteapply", true, "absolutecomplete", true
				));
				break;
			case RaidShoutData.Type.BATTLE_SHOUT_TOP:
				SetPositionY( m_battleTabRoot, -430, time - 0.1f );
				break;
			case RaidShoutData.Type.RESULT_SHOUT_TOP:
				SetPositionY( m_resultTabRoot, -430, time - 0.1f );
				break;
		}
	}

	/// <summary>
	/// スタンプウィンドウを開く
	/// </summary>
	private void OpenStampWindow( float time = 0.2f )
	{
		// Without a controller, the stamp window calls do nothing, so switching to STAMP only
		// hides the main window.
		if ( m_shoutController != null ) {
			SetPositionY( m_shoutController.gameObject, 352f, time );
		}
	}

	/// <summary>
	/// スタンプウィンドウを閉じる
	/// </summary>
	private void CloseStampWindow( float time = 0.2f )
	{
		if ( m_shoutController != null ) {
			SetPositionY( m_shoutController.gameObject, 0f, time );
		}
	}

	/// <summary>
	/// 表示切り替えボタン
	/// </summary>
	private void OnButtonPressed( EX2D_Button _btn )
	{
		// Taps are ignored during an open or close animation. Otherwise the button toggles based
		// on m_isDisp.
		if ( m_isLock ) { return; }

		// 表示非表示で開くか閉じるか
		if ( ! m_isDisp ) { Open(); }
		else { Close(); }
	}

	// ボタンスプライト切り替えボタン
	private void OnSwitchButtonPressed( EX2D_Button _btn )
	{
		// Ignored while animating or when no stamp controller exists. The swap happens with isOpen
		// true, so the new window appears at once without tweens.
		if ( m_isLock || m_shoutController == null ) { return; }
		if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Set) && !m_isLock) {
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Set);
		}

		switch ( windowType ) {
			case WINDOW_TYPE.MAIN:  ChangeEmoWindow( WINDOW_TYPE.STAMP, true ); break;
			case WINDOW_TYPE.STAMP: ChangeEmoWindow( WINDOW_TYPE.MAIN, true ); break;
		}
	}

	// 感情表示種類の切り替えを行う
	private void ChangeEmoWindow( WINDOW_TYPE targetType, bool isOpen )
	{
		// Both branches hide the other window instantly with time 0 before the new one is shown.
		// The sprite set on the switch button shows the window it would switch to next.
		switch ( targetType ) {

			// スタンプ感情に切り替え
			case WINDOW_TYPE.STAMP : 
				CloseMainWindow( 0f );
				if ( isOpen ) { OpenStampWindow( 0f ); }

				windowType = WINDOW_TYPE.STAMP;
				m_switchBtnMark.SetSprite( m_switchBtnMark.atlas, m_switchBtnMark.atlas.GetIndexByName("txt_shout_message_btn"));
				break;

			// デフォルト感情に切り替え
			case WINDOW_TYPE.MAIN:
				CloseStampWindow( 0f );
				if ( isOpen ) { OpenMainWindow( 0f ); }

				windowType = WINDOW_TYPE.MAIN;
				m_switchBtnMark.SetSprite( m_switchBtnMark.atlas, m_switchBtnMark.atlas.GetIndexByName("txt_shout_stamp_btn"));
				break;

			// Any value outside the enum falls back to MAIN.
			default :
				ChangeEmoWindow( WINDOW_TYPE.MAIN, isOpen );
				break;
		}

		// Receives the new window type as its enum integer value, MAIN 0 or STAMP 1.
		if(m_changeEmoTypeAction != null)
		{
			m_changeEmoTypeAction((int)windowType);
		}
	}

	/// <summary>
	/// 感情ボタンが押された際の処理
	/// </summary>
	private void OnEmo(EX2D_Button btn)
	{
		string name = btn.gameObject.name;
		// The pressed button's GameObject name must match a key such as "Button3". Hidden or
		// unknown buttons do nothing and leave the panel open.
		if(m_emoList.ContainsKey(name))
		{
			int id = m_emoList[name];

			if(m_emoAction != null)
			{
				m_emoAction(id);
				// The tap is logged only when an action is set, and AppendTapLog skips it while
				// the history tab is open.
				AppendTapLog( id );
			}
            // Every recognized tap closes the panel, even when no action is set.
            ForceClose();
		}

	}

	private void OnStampEmo( int id, int type )
	{
		// Called by ShoutController when a stamp is chosen. It closes the panel just as an emotion
		// tap does.
		if ( m_stampCallback != null ) { m_stampCallback( id, type ); }
        ForceClose();
	}

	/// <summary>
	/// タブが押された際の処理
	/// </summary>
	private void OnPressedTab(EX2D_Button btn)
	{

		// ButtonID is used as the index into both the tab list and the tab type array. Tapping the
		// current tab changes nothing.
		if(btn.ButtonID == m_currentTabNo) return;


		int [] target = null;
		List<GameObject> targetTabList = null;
		switch ( m_shoutType )
		{
			case RaidShoutData.Type.ROOM_SHOUT_TOP:
				target = m_roomTabType;
				targetTabList = m_tabList;
				break;
			case RaidShoutData.Type.BATTLE_SHOUT_TOP:
				target = m_battleTabType;
				targetTabList = m_BattleTabList;
				break;
			case RaidShoutData.Type.RESULT_SHOUT_TOP:
				target = m_resultTabType;
				targetTabList = m_ResultTabList;
				break;
		}

		// Other shout types leave target null, and the tap is ignored.
		if (target != null && btn.ButtonID <= target.Length)
		{
            for ( int i = 0; i < targetTabList.Count; i++ )
			{
                Transform trans = targetTabList[i].transform;
				if ( i != btn.ButtonID )
				{
                    trans.localPosition = new Vector3(targetTabList[i].transform.localPosition.x, targetTabList[i].transform.localPosition.y, 10.0f);
                    trans.localScale = Vector3.one * 0.9f;
				}
				else
				{
                    trans.localPosition = new Vector3(targetTabList[i].transform.localPosition.x, targetTabList[i].transform.localPosition.y, 0.0f);
                    trans.localScale = Vector3.one;
				}
			}
			m_currentTabNo = btn.ButtonID;
				
			//履歴タブ
			if(target[btn.ButtonID] == 84)
			{
				m_IsOpenHistoryTab = true;
				SetSortedHistoryButtonList ( LatestTappedHistory() );
			}
			else 
			{
				m_IsOpenHistoryTab = false;
				ResetButtonList( target[btn.ButtonID] );
			}

		}

	}


	public bool HasOpened()
	{	
		// True once the panel has finished closing at least once.
		return m_hasOpened;
	}

	private void SetPositionY( GameObject target, float positionY, float time )
	{
		// A time of zero or less sets the position at once, and a positive time starts a local,
		// timescale-independent iTween move.
		if ( time <= 0 )
		{	
			Vector3 pos = target.transform.localPosition;
			pos.y = positionY;
			target.transform.localPosition = pos;
		}
		else
		{
			iTween.MoveTo( target, iTween.Hash(
				"y", positionY, "time", time, "islocal", true, "ignoretimescale", true,
				"absoluteapply", true, "absolutecomplete", true
			));
		}
	}

	private void SetScaleY( GameObject target, float scaleY, float time )
	{
		// Same rule as SetPositionY, applied to local Y scale.
		if ( time <= 0 )
		{	
			Vector3 scale = target.transform.localScale;
			scale.y = scaleY;
			target.transform.localScale = scale;
		}
		else
		{
			iTween.ScaleTo( target, iTween.Hash(
				"y", scaleY, "time", time, "islocal", true, "ignoretimescale", true,
				"absoluteapply", true, "absolutecomplete", true
			));
		}
	}

	//invoke代替
	private IEnumerator delayAction = null;
	/// <summary>
	/// A null callback starts nothing. The enumerator is stored so OnEnable can start it again if
	/// the object was disabled mid-wait.
	/// </summary>
	private void DelayCompleteInvoke( float delay, System.Action onEnd )
	{
		if ( onEnd == null ) { return; }
		delayAction = _DelayCompleteInvoke( delay, onEnd );
		StartCoroutine( delayAction );
	}

	private IEnumerator _DelayCompleteInvoke( float delay, System.Action onEnd )
	{
		if ( onEnd == null ) { yield break; }
		float time = 0f;
		// Counts unscaled time, so the wait runs even when Time.timeScale is zero, in step with
		// the iTween calls that ignore timescale.
		while ( time < delay ) {
			time += Time.unscaledDeltaTime;
			yield return null;
		}
		onEnd();

		delayAction = null;
	}

	private void OnEnable()
	{
		//Open中にシーン遷移すると裏で動き続ける ただし、遷移後画面はタッチできないので問題なし
		if ( delayAction != null ) {
			StartCoroutine( delayAction );
		}
	}

	private void SetAvailableSwitchButton( bool available )
	{
		// Enables or disables the switch button's input and shows it white when usable or grey
		// when not.
		if( available ) {
			m_switchBtn.GetComponent<EX2D_Button>().ButtonEnable = true;
			m_switchBtn.GetComponent<exSprite>().color = Color.white;
			m_switchBtnMark.color = Color.white;
		} else {
			m_switchBtn.GetComponent<EX2D_Button>().ButtonEnable = false;
			m_switchBtn.GetComponent<exSprite>().color = Color.gray;
			m_switchBtnMark.color = Color.gray;
		}
	}


	////////////////////////////////////////////////
	///ここからボタン履歴
	////////////////////////////////////////////////
	/// <summary>
	/// 履歴を返すメソッド
	/// </summary>
	public List<int> GetTapLog()
	{
		return m_ButtonTapLog;
	}
	private List<int> LoadTapLog()
	{
		PlayersStatus _status = EL_Singleton<PlayersStatus>.GetInstance();
        // Without a PlayersStatus instance, the log starts empty.
        return _status != null ? _status.LoadRaidShoutLog() : new List<int>();
	}
	/// <summary>
	/// ログに記録する。
	/// </summary>
	/// <param name="_id">ボタンid</param>
	private void AppendTapLog (int _id)
	{
		//ボタン履歴タブで押されたシャウトは履歴に記録しない
		if(m_IsOpenHistoryTab) return;

		// The log is loaded on demand in case Init has not filled it yet.
		if ( m_ButtonTapLog == null )
			m_ButtonTapLog = LoadTapLog();

		// Any earlier copy of the id is removed before it is added at the end. For example,
		// [3,5,7] with a tap on 5 becomes [3,7,5].
		List<int> tempTapLog = new List<int>();
		for ( int i = 0; i < m_ButtonTapLog.Count; ++i ) {
			if ( m_ButtonTapLog[i] == _id )
				tempTapLog.Add( i );
		}

		for ( int i = 0; i < tempTapLog.Count; ++i )
			m_ButtonTapLog.RemoveAt( tempTapLog[i] );

		m_ButtonTapLog.Add( _id );

		// A 13th distinct id drops the oldest entry at index 0, keeping the count at 12.
		if ( m_ButtonTapLog.Count > MAX_COUNT_BUTTON_TAP_LOG )
			m_ButtonTapLog.RemoveAt( 0 );
	}
	/// <summary>
	/// タップ履歴を元にボタンの配置順を決める
	/// </summary>
	/// <returns>ボタン配置に使う、idの集合を配列で返す</returns>
	private int[] GetSortedHistory ()
	{
		// Counts how often each id appears and sorts the ids by that count, highest first. For
		// example, [3,5,3] gives 3 then 5, and the rest of the array is -1.
		List<ButtonTapCounter> _tempHistory = new List<ButtonTapCounter>();
		//初期化していない、テンプレ用のローカルHistoryリストを作る
		//テンプレ用リストにカウント情報が無ければ新規作成	
		for (int i = 0; i < m_ButtonTapLog.Count; i++) {
			ButtonTapCounter temp = DoesTargetIdExist(_tempHistory,m_ButtonTapLog[i]);
			
			if(temp == null)
			{
				temp = new ButtonTapCounter (m_ButtonTapLog[i]);
				temp.CountIncr();
				_tempHistory.Add (temp);
			}
			else temp.CountIncr();
			//インクリメント
		}
		//降順ソート 組み込みのソートは破壊的なので良しなに使ってください
		if(_tempHistory.Count > 1)
		{
			// List.Sort is not stable, so ids with equal counts may come out in any order.
			_tempHistory.Sort (
				delegate (ButtonTapCounter _a, ButtonTapCounter _b) {
					return _b.GetCount () - _a.GetCount ();
				}
				);
		}
		// The array has one slot per button, so only the first GetButtonCount ids are kept.
		int[] _resultType = new int[GetButtonCount()];
		for ( int i = 0 ; i < GetButtonCount () ; i++ ) {
			//実際に空いている配置と履歴が指定する配置が不一致の時
			//-1を使う
			if ( _tempHistory.Count < (i + 1) ) {
				_resultType [i] = -1;
			}
			else {
				_resultType[i] = _tempHistory[i].GetButtonId();
			}
		}
        return _resultType;
	}


	/// <summary>
	/// 直近のカウント情報を取るメッソド
	/// </summary>
	private int[] LatestTappedHistory()
	{
		//重複要素を消して、整形したlocalTapLog
		List<int> _tempLatest = new List<int>();
		//for文を回し後ろから探し、要素が新規であればリストに、重複であればスルー
		for(int i = m_ButtonTapLog.Count - 1; i >= 0; i--)
		{	
			// Walks from newest to oldest and keeps the first copy of each id. For example,
			// [3,5,3,7] gives [7,3,5], followed by -1 up to the button count.
			if(!_tempLatest.Contains(m_ButtonTapLog[i]))
			{
				_tempLatest.Add(m_ButtonTapLog[i]);
			}
		}
		int skillButtonCnt = GetButtonCount();
		int[] _resultType = new int[skillButtonCnt];
		for ( int i = 0 ; i < skillButtonCnt ; i++ ) {
			//実際に空いている配置と履歴が指定する配置が不一致の時
			//-1を使う
			if ( _tempLatest.Count < (i + 1) ) {
				_resultType [i] = -1;
			}
			else {
				_resultType[i] = _tempLatest[i];
			}
		}
		return _resultType;
	}

	/// <summary>
	/// Linear search that returns the counter for the id, or null when the list is empty or has no
	/// match.
	/// </summary>
	private ButtonTapCounter DoesTargetIdExist(List<ButtonTapCounter> _list,int _targetId)
	{
		if(_list.Count < 1) return null;
		for(int i = 0; i < _list.Count; i++)
		{
			if(_list[i].GetButtonId() == _targetId) 
			{
				return _list[i];
			}
		}
		return null;
	}
}
