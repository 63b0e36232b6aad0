/*
 * Drives a character voting window whose character buttons are paged and filtered by attribute
 * bits, by an event and by a search string. Initialize binds the window parts and registers every
 * button with the shared button list. Each press disables all buttons first and re-enables them
 * once its work finishes. A filter change rebuilds FilteredCharaList and the page count through
 * UpdateCurrentFilteredCharaList. Showing a page closes the character buttons, slices one page
 * from the filtered list into CurrentViewCharaList, downloads thumbnails and scales the buttons
 * back in, freeing images that are no longer shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AwardVoteCharaWindowControllerBase : AbstractAwardWindowController
{
	protected CharacterVoteWindowBase WindowBase
	{
		get { return m_windowBase; }
	}

	private CharacterVoteWindowBase m_windowBase;

	protected AwardUIButton StatusButton {
		get { return m_statusButton; }
	}

	protected AwardUIButton FirstButton {
		get { return m_firstButton; }
	}

	protected AwardUIButton PrevButton {
		get { return m_prevButton; }
	}

	protected AwardUIButton PageJumpButton {
		get { return m_pageJumpButton; }
	}

	protected AwardUIButton NextButton {
		get { return m_nextButton; }
	}

	protected AwardUIButton LastButton {
		get { return m_lastButton; }
	}

	protected AwardUIButton FilterButton_Fire {
		get { return m_filterButton_Fire; }
	}

	protected AwardUIButton FilterButton_Water {
		get { return m_filterButton_Water; }
	}

	protected AwardUIButton FilterButton_Thunder {
		get { return m_filterButton_Thunder; }
	}

	protected AwardUIButton FilterButton_Event {
		get { return m_filterButton_Event; }
	}

	protected AwardUIButton FilterButton_String {
		get { return m_filterButton_String; }
	}

	protected List<AwardUIButton> CharaButtonList {
		get { return m_charaButtonList; }
	}

	/// <summary>
	/// Button IDs run 100–107 for navigation and status and 200–204 for filters, while character
	/// buttons use their list index, so one handler can tell them apart by number.
	/// </summary>
	private AwardUIButton m_statusButton;		// 現在の情報
	private AwardUIButton m_firstButton;		// ページ送りボタン(先頭)
	private AwardUIButton m_prevButton;			// ページ送りボタン(前へ)
	private AwardUIButton m_pageJumpButton;		// ページ送りボタン(ジャンプ)
	private AwardUIButton m_nextButton;			// ページ送りボタン(次へ)
	private AwardUIButton m_lastButton;			// ページ送りボタン(末尾)
	private AwardUIButton m_filterButton_Fire;	// フィルターボタン(炎)
	private AwardUIButton m_filterButton_Water;	// フィルターボタン(水)
	private AwardUIButton m_filterButton_Thunder;	// フィルターボタン(電)
	private AwardUIButton m_filterButton_Event;	// フィルターボタン(イベント)
	private AwardUIButton m_filterButton_String;	// フィルターボタン(文字列検索)
	/// <summary>
	/// True while the search keyboard is open; UpdateSearchForm shows the text field instead of the
	/// placeholder for as long as it stays true.
	/// </summary>
	private bool m_isTyping = false;							// 入力中か
	private List<AwardUIButton> m_charaButtonList = new List<AwardUIButton>();	// キャラボタンのリスト

	protected Type m_nextAreaState;										// 次の戦場ステート
	/// <summary>
	/// Page numbers are 1-based; both this and m_currentPage become 0 when the filtered list is
	/// empty, giving a "0/0" page display.
	/// </summary>
	protected int m_maxPage = 1;											// 表示できるページの最大数
	protected int m_currentPage;											// 現在のページ

	/// <summary>
	/// -1 means no character is enlarged; Initialize resets it to this value.
	/// </summary>
	protected int m_currentSelectIndex = -1;							// 現在の拡大表示キャラ

	protected int FilterAttrBit {
		get { return m_attrBit; }
	}

	protected int FilterEventId {
		get { return m_filterEventId; }
	}

	protected string FilterString {
		get { return m_filterString; }
	}

	/// <summary>
	/// Holds attribute bits 1, 2 and 4 for the fire, water and thunder filter buttons, so the
	/// initial 7 has all three switched on.
	/// </summary>
	private int m_attrBit = 7;
	private int m_filterEventId = DEFAULT_EVENT_FILTER_ID;
	private string m_filterString = string.Empty;

	protected List<AwardVoteCharaData> FilteredCharaList {
		get { return m_filteredCharaList; }
	}
	
	protected List<AwardVoteCharaData> m_filteredCharaList = new List<AwardVoteCharaData>();

	protected List<AwardVoteCharaData> CurrentViewCharaList {
		get { return m_currentViewCharaList; }
	}

	protected List<AwardVoteCharaData> m_currentViewCharaList = new List<AwardVoteCharaData>();

	protected List<CardIconBase> CharaIconList { get { return m_charaIconList; } }

	protected ScrollViewDialog m_eventFilterDialog = null;

	protected List<CardIconBase> m_charaIconList = new List<CardIconBase>();

	/// <summary>
	/// Row 0 of the event filter list clears the event filter and sets it back to -1; rows 1 and up
	/// use their row number as the filter ID.
	/// </summary>
	private const int EVENT_ID_RESET = 0;
	private const int DEFAULT_EVENT_FILTER_ID = -1;

	/// <summary>
	/// 初期化
	/// </summary>
	public bool Initialize(CharacterVoteWindowBase _window)
	{
		// With no resource manager the window cannot fill itself, so the bottom menu is re-enabled
		// and false is returned before any button is made.
		var resourceManager = EL_Singleton<AwardResourceDataManager>.GetInstance();
		if(resourceManager == null) {
			EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
			return false;
		}

		// 共通部品の取得
		m_windowBase = _window;

		// 全ボタンをクリア
		AllUIButtons.Clear();
		// Clearing both lists first keeps buttons from an earlier Initialize from building up,
		// because RegisterBasicButtons only appends to them.
		CharaButtonList.Clear();

		// 各ボタン(AwardUIButton)を作成
		RegisterBasicButtons();

		// 変数初期化
		m_maxPage = 0;
		m_currentSelectIndex = -1;
		// m_windowBase must be set before this point, because RegisterBasicButtons and the two
		// update calls read the window parts through it.
		UpdateTicketCount();
		UpdateSearchForm();

		EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();

		return true;
	}

	private void RegisterBasicButtons()
	{
		//-- 現在の情報
		m_statusButton = WindowBase.CurrentStatusButtonObject.AddComponent<AwardUIButton>();
		// Every button gets an AwardUIButton added to its window object and is stored in
		// AllUIButtons, so that SetAllButtonDisable and SetAllButtonEnable reach it.
		m_statusButton.Initialize(null, null, OnPressedCurrentInfoButton, 107, false);
		AllUIButtons.Add(m_statusButton);

		//-- 戻る
		m_backButton = WindowBase.BackButtonObj.AddComponent<AwardUIButton>();
		m_backButton.InitializeAsBackButton(OnPressedBackButton, 100);
		AllUIButtons.Add(m_backButton);

		//-- 先頭
		m_firstButton = WindowBase.FirstButtonObject.AddComponent<AwardUIButton>();
		m_firstButton.Initialize(null, null, OnPressedButton, 101, false);
		AllUIButtons.Add(m_firstButton);

		//-- 戻る
		m_prevButton = WindowBase.PrevButtonObject.AddComponent<AwardUIButton>();
		m_prevButton.Initialize(null, null, OnPressedButton, 102, false);
		AllUIButtons.Add(m_prevButton);

		//-- ジャンプ
		m_pageJumpButton = WindowBase.PageJumpButtonObject.AddComponent<AwardUIButton>();
		m_pageJumpButton.Initialize(null, null, OnPressedButton, 103, false);
		AllUIButtons.Add(m_pageJumpButton);

		//-- 進む
		m_nextButton = WindowBase.NextButtonObject.AddComponent<AwardUIButton>();
		m_nextButton.Initialize(null, null, OnPressedButton, 104, false);
		AllUIButtons.Add(m_nextButton);

		//-- 最終
		m_lastButton = WindowBase.LastButtonObject.AddComponent<AwardUIButton>();
		m_lastButton.Initialize(null, null, OnPressedButton, 105, false);
		AllUIButtons.Add(m_lastButton);

		//-- フィルター( 炎 )
		m_filterButton_Fire = WindowBase.FilterButtonFire.RootObject.AddComponent<AwardUIButton>();
		m_filterButton_Fire.Initialize(null, null, OnPressedFilterButton, 200, false);
		AllUIButtons.Add(m_filterButton_Fire);

		//-- フィルター( 水 )
		m_filterButton_Water = WindowBase.FilterButtonWater.RootObject.AddComponent<AwardUIButton>();
		m_filterButton_Water.Initialize(null, null, OnPressedFilterButton, 201, false);
		AllUIButtons.Add(m_filterButton_Water);

		//-- フィルター( 電 )
		m_filterButton_Thunder = WindowBase.FilterButtonThunder.RootObject.AddComponent<AwardUIButton>();
		m_filterButton_Thunder.Initialize(null, null, OnPressedFilterButton, 202, false);
		AllUIButtons.Add(m_filterButton_Thunder);

		//-- フィルター( イベント )
		if(WindowBase.FilterButtonEvent != null) {
			// The event and search filter buttons are optional window parts; when one is null its
			// field stays unset and its ID is never raised.
			m_filterButton_Event = WindowBase.FilterButtonEvent.AddComponent<AwardUIButton>();
			m_filterButton_Event.Initialize(null, null, OnPressedFilterButton, 203, false);
			AllUIButtons.Add(m_filterButton_Event);
		}

		//-- フィルター( 文字列検索 )
		if(WindowBase.FilterButtonString != null) {
			m_filterButton_String = WindowBase.FilterButtonString.AddComponent<AwardUIButton>();
			m_filterButton_String.Initialize(null, null, OnPressedFilterButton, 204, false);
			AllUIButtons.Add(m_filterButton_String);
		}

		//-- キャラクターボタン
		{
			int max = WindowBase.CharaButtonObject.Count;
			for(int i = 0; i < max; i++) {
				// The ID passed for each character button is its index i, which lines up with
				// CharaButtonObject, CharaIconList and CurrentViewCharaList on the same page.
				AwardUIButton awardUIButton = WindowBase.CharaButtonObject[i].RootObject.AddComponent<AwardUIButton>();
				awardUIButton.Initialize(null, null, OnPressedCharaButton, i, false);
				m_charaButtonList.Add(awardUIButton);

				AllUIButtons.Add(awardUIButton);
			}
		}
	}

	/// <summary>
	/// ボタンが押下された時に呼ばれます
	/// </summary>
	/// <param name="_id">ボタンID</param>
	public override void OnPressedButton(int _id)
	{
		// 他のボタンを全て無効化
		SetAllButtonDisable();

		// All buttons are disabled before this check, so any other ID routed here leaves them
		// disabled.
		if(_id == 101 || _id == 102 || _id == 103 || _id == 104 || _id == 105) {
			OnPressedArrowButton(_id);
		}
	}

	private void OnPressedArrowButton(int _id)
	{
		//-- ジャンプ
		if(_id == 103) {
			// The jump button opens a page picker from 1 to m_maxPage; the page only changes when
			// a different number is confirmed, and any other result re-enables the buttons inside
			// BootChangePage.
			BootChangePage(m_currentPage, 1, m_maxPage
				, (int jumpPage) =>
			{
				m_currentPage = jumpPage;
				UpdateCharaPage(m_currentPage);
			}
			);

			return;
		}


		int nextPage = m_currentPage;

		switch(_id) {
			case 101:
				//-- 先頭
				nextPage = 1;
				break;
			case 102:
				//-- 戻る
				nextPage = Mathf.Clamp(m_currentPage - 1, 1, m_maxPage);
				break;
			case 104:
				//-- 進む
				nextPage = Mathf.Clamp(m_currentPage + 1, 1, m_maxPage);
				break;
			case 105:
				//-- 最終
				nextPage = m_maxPage;
				break;
		}

		// OnPressedButton disabled every button already, so an unchanged page has to turn them
		// back on here.
		if(nextPage == m_currentPage) {
			// ページが変わらなければ復帰する
			SetAllButtonEnable();
			return;
		}

		m_currentPage = nextPage;
		UpdateCharaPage(m_currentPage);
	}

	/// <summary>
	/// Opens the page-number dialog under this window at z -400, with the bottom menu and swipe
	/// input blocked until it closes.
	/// </summary>
	protected void BootChangePage(int now, int min, int max, Action<int> _onOK)
	{
		// 画面を暗転させるダイアログ
		PageChangeDialog changeDialog
			= ((GameObject)Instantiate(Resources.Load("Prefabs/System/PageChangeDialog"))).GetComponent<PageChangeDialog>();
		changeDialog.transform.parent = transform;
		changeDialog.transform.localPosition = new Vector3(0, 0, -400);
		changeDialog.transform.localScale = Vector3.one;

		PageChangeDialog.InitData data = new PageChangeDialog.InitData();
		data.curPage = now;
		// The digit count of max sets how many figures the dialog offers, e.g. max 12 gives 2.
		data.figureMax = max.ToString().Length;
		data.pageMax = max;
		data.pageMin = min;
		data.isAutoClose = true;

		EL_Singleton<BottomMenuManager>.I.SetAllButtonDisable();

		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);

		changeDialog.Initialize(
			data
			, (PageChangeDialog.Result _result, int _num) =>
			{
				EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);

				// _onOK runs only for an OK with a new page and is then cleared so it can fire
				// once; cancelling or confirming the same page re-enables the buttons.
				if(_result == PageChangeDialog.Result.Ok && _num != now) {
					// OK
					if(_onOK != null) {
						_onOK(_num);
						_onOK = null;
					}
				}
				else {
					SetAllButtonEnable();
				}

				EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
			}
		);
	}

	public override void OnPressedBackButton(int _id)
	{
		if(_id != 100) return;

		SetAllButtonDisable();
		// Save data is written before the close animation starts; after the 0.5 s close, the
		// controller unregisters, pops the award state and destroys its object.
		UpdateSaveData();

		OnClose(() =>
		{
			EL_Singleton<AwardUIManager>.I.UnRegisterController<AwardVoteCharaWindowControllerBase>();
			EL_Singleton<AwardManager>.I.PopState();

			Destroy(gameObject);
		});
	}

	public override void OnPressedCurrentInfoButton(int _id)
	{
		if(_id != 107) return;

		EL_Singleton<BottomMenuManager>.I.SetAllButtonDisable();
		SetAllButtonDisable();
		UpdateSaveData();

		// The title texture is passed to the UI manager before the info dialog exists; that dialog
		// is built on a new child object and registered before Initialize receives MyRankingId.
		EL_Singleton<AwardUIManager>.I.SetContestTitleImage(m_windowBase.TitleTexture);
		// ウインドを生成する
		GameObject dialogWindowOrigin = new GameObject();
		dialogWindowOrigin.name = "AwardCurrentInfoDialogWindowController";
		dialogWindowOrigin.transform.parent = transform;
		dialogWindowOrigin.transform.localPosition = Vector3.zero;
		AwardCurrentInfoDialogWindowController controller = dialogWindowOrigin.AddComponent<AwardCurrentInfoDialogWindowController>();

		// 情報ダイアログの登録
		EL_Singleton<AwardUIManager>.I.RegisterWindowController(controller);

		controller.Initialize(MyRankingId);
	}

	/// <summary>
	/// キャラクターボタンが押下されました
	/// </summary>
	public virtual void OnPressedCharaButton(int _id)
	{
		// 他のボタンを全て無効化
		SetAllButtonDisable();

		// All buttons stay disabled after this; nothing in this class re-enables them after a
		// character press.
		UpdateSaveData();
	}

	/// <summary>
	/// フィルターボタンが押された時
	/// </summary>
	public virtual void OnPressedFilterButton(int _id)
	{
		SetAllButtonDisable();


		// フィルターボタンに対応する属性
		int attrBit = 0;
		switch(_id) {
			case 200:
				attrBit = 1;
				break;
			case 201:
				attrBit = 2;
				break;
			case 202:
				attrBit = 4;
				break;
			default:
				attrBit = 0;
				break;
		}

		// 属性指定時
		if(attrBit != 0) {
			// 現在のフィルターがそれだけ → 警告ダイアログ
			if((FilterAttrBit ^ attrBit) == 0) {
				DialogManager manager = EL_Singleton<DialogManager>.GetInstance();
				Instantiate(Resources.Load("Prefabs/System/Dialog"));
				string description = GameString.GetString("CARD_SOTR_ATTR_DIALOG_WARNING_DESCRIPTION");
				manager.SetDialogInfo(DialogManager.DialogType.OK, null, description);
				manager.SetAutoDestroy(true);
				manager.SetOnCloseCompleteDelegate((int result) => {
					SetAllButtonEnable();
				});

				return;
			}
		}

		switch(_id) {
			case 200:
				// The test is true when the bit is off at present, so the button shows ON for the
				// state the XOR further down will set: mask 7 with fire pressed gives 1&7 == 1, so
				// the button goes OFF and the mask becomes 6.
				m_windowBase.FilterButtonFire.SwitchOnOff((attrBit & FilterAttrBit) != attrBit);// true の時 ON (白マーク)

				break;
			case 201:
				m_windowBase.FilterButtonWater.SwitchOnOff((attrBit & FilterAttrBit) != attrBit);	// true の時 ON (白マーク)

				break;
			case 202:
				m_windowBase.FilterButtonThunder.SwitchOnOff((attrBit & FilterAttrBit) != attrBit);	// true の時 ON (白マーク)

				break;
			//-- イベントフィルター
			case 203:
				// 存在している場合はそれを破棄
				if(m_eventFilterDialog != null) {
					// Any earlier event dialog is destroyed so that only one is held in
					// m_eventFilterDialog.
					Destroy(m_eventFilterDialog.gameObject);
					m_eventFilterDialog = null;
				}
					
				m_eventFilterDialog = ((GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog/ScrollViewDialog")))
					.GetComponent<ScrollViewDialog>();
				// The dialog is placed at z -400 under this window, and its close callback
				// re-enables the buttons whichever row is picked.
				if(m_eventFilterDialog != null) {
					// 位置をWindowController基準に補正
					Transform _ptr = m_eventFilterDialog.transform;
					_ptr.parent = transform;
					Vector3 localpos = _ptr.localPosition;
					localpos.z = -400;
					_ptr.localPosition = localpos;

					// 選択用の親オブジェクトを生成する
					GameObject swipeRootObject = CreateEventFilterSwipeRoot();

					// ダイアログ解放時のイベントを追加
					m_eventFilterDialog.Initialize(
							GameString.GetString("AWARD_MESSAGE_EVENT_LIST_TITLE")
							, GameString.GetString("AWARD_MESSAGE_EVENT_LIST_HEADER")
							, swipeRootObject
							, null
							, () => { SetAllButtonEnable(); }
							, true
						);

					// オープンアニメーションが行われ始める
					m_eventFilterDialog.Open();
				}

				return;
			//-- 文字列検索
			case 204:
				// 存在している場合はそれを破棄
				if(m_eventFilterDialog != null) {
					Destroy(m_eventFilterDialog.gameObject);
					m_eventFilterDialog = null;
				}

				// 入力しているときはキャンセル
				if(!string.IsNullOrEmpty(m_filterString)) {
					// While a search string is set, the search button clears it and refreshes the
					// list instead of opening the keyboard.
					ResetSearchForm();
					return;
				}

				// 入力中の場合はキャンセル
				if(m_isTyping) return;

				GameObject prefabObj = Instantiate(Resources.Load("Prefabs/System/Keyboard")) as GameObject;
				prefabObj.transform.parent = transform;
				prefabObj.transform.localPosition = Vector3.zero;

				var v = new Keyboard.OpenInfo();
				v.default_text = FilterString;
				v.text_length_max = 30;
				v.placeholder_text = GameString.GetString("CARD_SEARCH_PLACE_HOLDER");
				v.outsideClose = true;

				var k = prefabObj.GetComponent<Keyboard>();

				// The string is captured before the keyboard opens so that a non-SUCCESS result
				// puts back the earlier filter.
				var lastfilterString = m_filterString;	// 文字列検索のキャンセルの時に戻す

				// キーボードを起動する
				k.Open(v, 
					(result, input) =>
					{
						if(result == Keyboard.RESULT.SUCCESS) {
							m_filterString = input;
						}
						else {
							m_filterString = lastfilterString;	// キャンセル時は戻す
						}

						UpdateCharaListForStringSearch();

						UpdateSearchForm();
					},
					(input) => 
					{
						// The second keyboard callback reloads the list only when the input
						// differs, and always clears the typing flag.
						if(m_filterString != input) {
							m_filterString = input;
							UpdateCharaListForStringSearch();
						}

						// 入力中から入力中じゃなくなる
						m_isTyping = false;
						
						UpdateSearchForm();
					}
					);
				// The flag is set after Open so that UpdateSearchForm, called next, shows the text
				// field during input.
				m_isTyping = true;

				UpdateSearchForm();

				return;
			default:
				break;
		}

		if(attrBit > 0) {
			// Only attribute presses get this far with a nonzero bit, so XOR switches that one
			// attribute and UpdateCharaList reloads with the new mask.
			m_attrBit ^= attrBit;
		}
		UpdateCharaList();
	}

	private void ResetSearchForm()
	{
		// Clearing the string and reloading the whole list shows every character that the
		// attribute and event filters allow.
		m_filterString = string.Empty;
		UpdateSearchForm();

		UpdateCharaList();
	}

	protected void UpdateSearchForm()
	{
		// Windows without a search field skip the update; a set string or an open keyboard shows
		// the text field, otherwise the placeholder appears.
		if(m_windowBase.SearchText == null || m_windowBase.SearchPlaceHolder == null) return;

		if(m_isTyping || !string.IsNullOrEmpty(m_filterString)) {
			m_windowBase.SearchText.gameObject.SetActive(true);
			m_windowBase.SearchPlaceHolder.SetActive(false);
			SetTextToForm(m_filterString);
		}
		else {
			m_windowBase.SearchText.gameObject.SetActive(false);
			m_windowBase.SearchPlaceHolder.SetActive(true);
		}
	}

	private void SetTextToForm(string text)
	{
		var form = m_windowBase.SearchText;
		if(form == null) return;

		string disp = !string.IsNullOrEmpty(text) ? text : string.Empty;

		// The width limit is lifted so the full text can be measured, then one character at a time
		// is cut with ".." added until the text fits, and the old limit is set back.
		int maxpixel = form.MaxWidthPixels;
		form.MaxWidthPixels = System.Int32.MaxValue;
		form.Text = disp;
		form.UpdateText();
		while(form.TextWidthPixels > maxpixel) {
			disp = disp.Substring(0, disp.Length - 1);
			form.Text = disp + "..";
			form.UpdateText();
		}

		form.MaxWidthPixels = maxpixel;
	}
		
	private GameObject CreateEventFilterSwipeRoot()
	{
		// Builds one list row per event plus row 0 for "none", each a copy of
		// FilterDialogItemOrigin spaced 50 units apart downward.
		GameObject _root = new GameObject("EventFilterSwipeRoot");

		string[] eventNameArray = EL_Singleton<AwardResourceDataManager>.I.EventNameArray;
		int length = (eventNameArray != null) ? eventNameArray.Length : 0;
		GameObject originObject = m_windowBase.FilterDialogItemOrigin;
		if(originObject == null) return null;

		float yDiff = 0f;

		int index = 0;
		for(int i = 0; i < length + 1; i++) {
			// index = i - 1 maps row i to event i - 1, so row 0 reads no event; event names that
			// are empty are skipped but keep their row number.
			index = i - 1;

			// With no event name array every pass continues, so the returned root holds no rows.
			if(eventNameArray == null) continue;
			if(0 <= index && string.IsNullOrEmpty(eventNameArray[index])) continue;

			GameObject itemObject = (GameObject)Instantiate(originObject);
			if(itemObject != null) {
				Transform ptr = itemObject.transform;
				ptr.parent = _root.transform;
				ptr.localPosition = new Vector3(0, yDiff, -1);
				//X軸のサイズが544-(68*2)=408 48 24
				yDiff -= 50.0f;
				itemObject.SetActive(true);

				Utils.SetLayerChildren(itemObject, "CustomUI");

				// The copy of FilterDialogItemSelect marks the row whose number equals the active
				// event filter; the default -1 marks no row.
				if(m_filterEventId == i) {
					GameObject selectObject = m_windowBase.FilterDialogItemSelect;
					if(selectObject != null) {
						GameObject hanaoObject = (GameObject)Instantiate(selectObject);
						hanaoObject.transform.parent = ptr;
						hanaoObject.transform.localPosition = new Vector3(0, 0, -1);
						hanaoObject.SetActive(true);

						Utils.SetLayerChildren(hanaoObject, "CustomUI");
					}
				}
					
				EX2D_Button button = itemObject.GetComponent<EX2D_Button>();
				if(button == null) {
					button = itemObject.AddComponent<EX2D_Button>();
				}
				button.CallBackClass = this.gameObject;
				button.ButtonID = i;
				// The button calls this controller's OnPressedEventFilterDialogItem by name with
				// ButtonID set to the row number, so renaming that method breaks the rows.
				button.MethodToInvoke = "OnPressedEventFilterDialogItem";
				button.UseClickSound = true;
				button.ClickSoundIndex = SoundManager.SE.Decide;
				button.ButtonScaleAction = true;
				button.ButtonFlashAction = false;

				UIScrollListItem _si = itemObject.AddComponent<UIScrollListItem>();
				if(_si != null) {
					// Row 0 is taller, so its scroll item gets a larger hit area than the event
					// rows.
					if(i == EVENT_ID_RESET) {
						// 最初は大きいので大きめにとる
						_si.Size = new Vector2(408f, 60.0f);
						_si.Offset = new Vector2(-204f, 35.0f);
					}
					else {
						_si.Size = new Vector2(408f, 45.0f);
						_si.Offset = new Vector2(-204f, 22.0f);
					}
				}
				SysFontText _text = itemObject.GetComponentInChildren<SysFontText>();
				if(_text != null) {
					_text.Text = (i == EVENT_ID_RESET) ? GameString.GetString("CARD_NONE") : eventNameArray[index];
					_text.UpdateText();
				}
			}
		}

		return _root;
	}

	private void OnPressedEventFilterDialogItem(EX2D_Button button)
	{
		// Row 0 sets the filter back to -1, which is no event; any other row uses its number as
		// the event ID, and both cases close the dialog and reload the list.
		if(button.ButtonID == EVENT_ID_RESET) {	// 表示全部
			m_filterEventId = DEFAULT_EVENT_FILTER_ID;

			// ダイアログの破棄
			if(m_eventFilterDialog != null) {
				m_eventFilterDialog.Close();
				m_eventFilterDialog = null;
			}

			UpdateCharaList();
		}
		else if(button.ButtonID >= 0) {	// as int
			m_filterEventId = button.ButtonID;

			// ダイアログの破棄
			if(m_eventFilterDialog != null) {
				m_eventFilterDialog.Close();
				m_eventFilterDialog = null;
			}

			UpdateCharaList();
		}
		else {
			SetAllButtonEnable();
		}

	}

	/// <summary>
	/// ウインドウオープンアニメーションを行います
	/// </summary>
	public override void OnOpen(Action _callback)
	{
		SetAllButtonDisable();

		// The iTween completion always gets a delegate, so OnOpenComplete can invoke it before it
		// re-enables the buttons.
		if(_callback == null) _callback = () => { };

		// A time of 0 sets y scale to 1 at once, and iTween then calls OnOpenComplete on this
		// object by name with the callback.
		iTween.ScaleTo(gameObject, iTween.Hash(
			"y", 1
			, "time", 0f
			, "oncomplete", "OnOpenComplete"
			, "oncompletetarget", gameObject
			, "oncompleteparams", _callback
			, "absoluteapply", true
			, "absolutecomplete", true
			));
	}

	protected override void OnOpenComplete(Action _callback)
	{
		if(_callback != null) _callback();

		SetAllButtonEnable();
	}

	protected override void OnClose(Action _onCloseCompleteAct)
	{
		if(_onCloseCompleteAct == null) _onCloseCompleteAct = () => { };

		// Scales y to 0 over 0.5 s, then OnCloseComplete frees images and voices before it runs
		// the caller's action.
		iTween.ScaleTo(gameObject, iTween.Hash(
			"y", 0
			, "time", 0.5f
			, "oncomplete", "OnCloseComplete"
			, "oncompletetarget", gameObject
			, "oncompleteparams", _onCloseCompleteAct
			, "absoluteapply", true
			, "absolutecomplete", true
			));
	}

	protected override void OnCloseComplete(Action _onCloseCompleteAct)
	{
		DisposeEventResources();
		if(_onCloseCompleteAct != null) _onCloseCompleteAct();
	}

	protected void DisposeEventResources()
	{
		// 残っている画像を破棄
		DisposeCurrentCharaImage(FilteredCharaList);

		// ボイス関連
		EL_Singleton<SoundManager>.GetInstance().ReleaseVoiceHolderByGroup(SoundManager.VOICE_GROUP.UI);
	}

	/// <summary>
	/// Frees thumbnails in _list whose raw path is not in _ignoreList; matching is done on
	/// CharaThumbnailPath, while the image path made by Cards.GetImagePath is what gets disposed.
	/// </summary>
	protected void DisposeCurrentCharaImage(List<AwardVoteCharaData> _list, List<AwardVoteCharaData> _ignoreList = null)
	{
		if(_list == null || _list.Count < 1) return;

		HashSet<string> ignoreSet;

		if(_ignoreList != null) {
			ignoreSet = new HashSet<string>(_ignoreList.ConvertAll(data => data.CharaThumbnailPath));
		}
		else {
			ignoreSet = new HashSet<string>();
		}

		List<string> path_list = new List<string>();

		for(int i = 0, limit = _list.Count; i < limit; ++i) {
			string chara_path = _list[i].CharaThumbnailPath;
			if(string.IsNullOrEmpty(chara_path) || ignoreSet.Contains(chara_path)) continue;

			path_list.Add(Cards.GetImagePath(_list[i].CharaThumbnailPath));
		}

		if(path_list.Count > 0) {
			EL_Singleton<AwardResourceDataManager>.I.DisposeImageResources(path_list.ToArray());
		}
	}

	/// <summary>
	/// サムネイル画像の取得リクエストを行います
	/// </summary>
	public void DownloadRequestThumbnailImages(Action _callback)
	{
		// With nothing to fetch the callback runs at once, so callers always go on even for an
		// empty page.
		if(CurrentViewCharaList == null || CurrentViewCharaList.Count < 1) {
			if(_callback != null) _callback();
			return;
		}

		List<string> path_list = new List<string>();

		for(int i = 0, limit = CurrentViewCharaList.Count; i < limit; ++i) {
			if(string.IsNullOrEmpty(CurrentViewCharaList[i].CharaThumbnailPath)) continue;

			path_list.Add(Cards.GetImagePath(CurrentViewCharaList[i].CharaThumbnailPath));
		}

		if(path_list.Count > 0) {
			EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_ImageResoureces(path_list, _callback);
		}
		else if(_callback != null) {
			_callback();
		}
	}
		
	/// <summary>
	/// 強制的にフィルター情報を更新します
	/// </summary>
	protected void ForceUpdateFilterInfo(int _attrBit, int _eventFilterId, string _searchStr = "")
	{
		// Sets the three filters and the attribute buttons directly without reloading the list; a
		// button is ON when its bit is set, e.g. mask 5 turns fire and thunder on and water off.
		m_attrBit = _attrBit;
		m_filterEventId = _eventFilterId;
		m_filterString = _searchStr;

		int attrBit_Fire = 1;
		int attrBit_Water = 2;
		int attrBit_Thunder = 4;

		m_windowBase.FilterButtonFire.SwitchOnOff((attrBit_Fire & FilterAttrBit) != 0);	// true の時 ON (白マーク)
		m_windowBase.FilterButtonWater.SwitchOnOff((attrBit_Water & FilterAttrBit) != 0);	// true の時 ON (白マーク)
		m_windowBase.FilterButtonThunder.SwitchOnOff((attrBit_Thunder & FilterAttrBit) != 0);	// true の時 ON (白マーク)
	}

	/// <summary>
	/// キャラクターリストを更新します
	/// </summary>
	protected virtual void UpdateCharaList()
	{
		// Closes the character buttons first, then rebuilds the filtered list, shows
		// m_currentPage, re-enables the buttons and saves.
		Action callback = () =>
		{
			UpdateCurrentFilteredCharaList();
			ShowCurrentList(m_currentPage, () =>
			{
				SetAllButtonEnable();
				UpdateSaveData();
			});
		};

		ResetCharaButtonInfo(callback);
	}

	private void UpdateCharaListForStringSearch()
	{
		// A copy of the shown page is kept so that, after the refilter, only images no longer on
		// screen are freed.
		List<AwardVoteCharaData> beforeList = new List<AwardVoteCharaData>(CurrentViewCharaList);

		UpdateCurrentFilteredCharaList();

		CurrentViewCharaList.Clear();
		// This slices the page with the same arithmetic as ShowCurrentList but refreshes the
		// buttons in place without the close animation, so the list updates while the user types.
		if(m_maxPage > 0 && m_currentPage > 0) {
			int start = (m_currentPage - 1) * CharaButtonList.Count;
			int max = Mathf.Min(CharaButtonList.Count, FilteredCharaList.Count - start);
			for(int i = 0; i < max; i++) {
				CurrentViewCharaList.Add(FilteredCharaList[start + i]);
			}
		}

		int showing_count = CurrentViewCharaList.Count;

		for(int i = 0, limit = m_windowBase.CharaButtonObject.Count; i < limit; ++i) {
			var button = m_windowBase.CharaButtonObject[i];
			if(i >= CharaIconList.Count) continue;

			var icon = CharaIconList[i];

			if(i < showing_count) {
				var data = CurrentViewCharaList[i];
				Texture2D tmp = EL_Singleton<AwardResourceDataManager>.I.GetTexture(Cards.GetImagePath(data.CharaThumbnailPath));
				var setup_info = new SetupInfo
				{
					rarity = Consts.RARITY_C
					, elem = data.MainAttrIndex
					, subElem = -1
				};
				icon.SetupCardIconParam(setup_info, tmp, null);

				button.CharaNameText.Text = data.CharaName;
			}
			else {
				// Slots past the end of the page are hidden by setting y scale to 0 and cleared of
				// icon and name.
				var tmp_scale = button.RootObject.transform.localScale;
				tmp_scale.y = 0;
				button.RootObject.transform.localScale = tmp_scale;

				var setup_info = new SetupInfo
				{
					rarity = Consts.RARITY_C
					, elem = -1
					, subElem = -1
				};
				icon.SetupCardIconParam(setup_info, null, null);
				button.CharaNameText.Text = string.Empty;
			}
		}

		DisposeCurrentCharaImage(beforeList, CurrentViewCharaList);
		DownloadRequestThumbnailImages(() =>
			{
				// Passing false sets y scale to 1 straight away for each slot whose texture has
				// loaded, with no scale tween.
				OnCompleteDonwloadThumbnail(false);
				SetAllButtonEnable();
				UpdateSaveData();
			}
		);
	}

	/// <summary>
	/// 表示ページを切り替えます
	/// </summary>
	protected virtual void UpdateCharaPage(int nextPage)
	{
		// Unlike UpdateCharaList this keeps the filtered list; it expects m_currentPage to be set
		// to the new page before the call.
		Action callback = () =>
		{
			ShowCurrentList(nextPage, () =>
			{
				SetAllButtonEnable();
				UpdateSaveData();
			});
		};

		ResetCharaButtonInfo(callback);
	}

	/// <summary>
	/// フィルター条件に合致するキャラリストに刷新します
	/// </summary>
	protected virtual void UpdateCurrentFilteredCharaList()
	{
		FilteredCharaList.Clear();

		int attr = FilterAttrBit;
		int eventFilter = FilterEventId;
		// The search string is normalized before it is matched, and the resource manager applies
		// all three filters for MyRankingId.
		string searchTitle = Utils.TransrateNormalizeString(FilterString);

		m_filteredCharaList = EL_Singleton<AwardResourceDataManager>.I.GetAttrFilteredCharaList(MyRankingId, attr, eventFilter, searchTitle);

		// Page count is the ceiling of characters over button slots: 25 characters on 12 buttons
		// gives 3 pages.
		m_maxPage = Mathf.CeilToInt((float)FilteredCharaList.Count / (float)CharaButtonList.Count);

		// The current page is clamped into 1..m_maxPage, or set to 0 when the list is empty, so a
		// filter that shrinks the list moves a page 3 of 3 to the new last page.
		if(m_maxPage < 1) {
			m_currentPage = 0;
			m_maxPage = 0;
		}
		else if(m_currentPage < 1) {
			m_currentPage = 1;
		}
		else if(m_currentPage > m_maxPage) {
			m_currentPage = m_maxPage;
		}

		UpdatePageNumber();
	}

	/// <summary>
	/// 表示ページのキャラリストを表示します
	/// </summary>
	protected virtual void ShowCurrentList(int pageNum, Action _callback)
	{
		// フィルター適用後のキャラリストが存在しなければ終了
		if(FilteredCharaList.Count < 1) {
			// An empty filtered list runs the callback at once without clearing or redrawing the
			// page.
			if(_callback != null) _callback();
			return;
		}

		// 現在表示対象のキャラクター情報を刷新
		CurrentViewCharaList.Clear();

		if(m_maxPage > 0 && m_currentPage > 0) {
			// Slicing uses m_currentPage, not pageNum; for page 3 with 12 slots and 25 characters,
			// start is 24 and only 1 character is shown.
			int start = (m_currentPage - 1) * CharaButtonList.Count;
			int max = Mathf.Min(CharaButtonList.Count, FilteredCharaList.Count - start);
			for(int i = 0; i < max; i++) {
				CurrentViewCharaList.Add(FilteredCharaList[start + i]);
			}
		}

		DownloadRequestThumbnailImages(() =>
		{
			OnCompleteDonwloadThumbnail();
			if(_callback != null) _callback();
		}
		);

		// ページ送りの情報を更新する
		UpdatePageNumber();
	}

	/// <summary>
	/// サムネイル画像の取得成功時の処理を行います
	/// </summary>
	private void OnCompleteDonwloadThumbnail(bool isAnimationEnable = true)
	{
		if(CharaIconList == null || CurrentViewCharaList == null) return;

		for(int i = 0, limit = CurrentViewCharaList.Count; i < limit; ++i) {
			// Position i links CurrentViewCharaList[i] to icon i and button i, and a button is
			// shown again only when its texture has loaded.
			if(CharaIconList.Count <= i) continue;

			SetupInfo setupInfo = new SetupInfo
			{
				rarity = Consts.RARITY_C
				, elem = CurrentViewCharaList[i].MainAttrIndex
				, subElem = -1
			};

			Texture2D tmp = EL_Singleton<AwardResourceDataManager>.I.GetTexture(Cards.GetImagePath(CurrentViewCharaList[i].CharaThumbnailPath));
			if(tmp != null) {
				// ID基準で画像を設定
				CharacterVoteWindowBase.CharaButton charaButton = m_windowBase.CharaButtonObject[i];

				// 画像の設定と、ボタンを表示する
				CharaIconList[i].SetupCardIconParam(setupInfo, tmp);
				charaButton.CharaNameText.Text = CurrentViewCharaList[i].CharaName;

				if(isAnimationEnable) {
					iTween.ScaleTo(charaButton.RootObject, iTween.Hash(
							"y", 1
							, "time", 0.1f
						));
				}
				else {
					var tmp_scale = charaButton.RootObject.transform.localScale;
					tmp_scale.y = 1;
					charaButton.RootObject.transform.localScale = tmp_scale;
				}
			}
		}
	}

	/// <summary>
	/// 選出ボタンを閉じます
	/// </summary>
	protected void ResetCharaButtonInfo(Action _callback)
	{
		// The wrapper frees the current page's images and then runs the caller's step, so the next
		// page loads only after the buttons have closed.
		Action callback = () =>
		{
			OnCloseCharaButtonComplete();
			_callback();
		};

		if(m_windowBase == null || m_windowBase.CharaButtonObject == null) {
			callback();
			return;
		}

		for(int i = 0; i < m_windowBase.CharaButtonObject.Count; ++i) {
			CharacterVoteWindowBase.CharaButton charaButton = m_windowBase.CharaButtonObject[i];

			// どんなUI構成になるか分からないので、null回避
			if(charaButton == null) {
				// When the last slot is null there is no tween to carry the completion, so a 0.1 s
				// timer runs the wrapper instead.
				if(i + 1 == m_windowBase.CharaButtonObject.Count) {
					Utils.WaitForSecondsCallback(0.1f, callback);
				}

				continue;
			}

			// Every button scales to y 0 over the same 0.1 s, so only the last button's tween
			// carries the completion that starts the next step.
			if(i + 1 == m_windowBase.CharaButtonObject.Count) {
				iTween.ScaleTo(charaButton.RootObject, iTween.Hash(
						"y", 0
						, "time", 0.1f
						, "oncomplete", "OnCloseCharaButtonComplete"
						, "oncompletetarget", gameObject
						, "oncompleteparams", callback
						, "absoluteapply", true
						, "absolutecomplete", true
						));
			}
			else {
				iTween.ScaleTo(charaButton.RootObject, iTween.Hash(
						"y", 0
						, "time", 0.1f
					));
			}

			charaButton.CharaNameText.Text = string.Empty;
		}
	}

	private void OnCloseCharaButtonComplete(Action callback = null)
	{
		// 前回の画像を破棄する(表示しなかったもの)
		DisposeCurrentCharaImage(CurrentViewCharaList);

		if(callback != null) callback();
	}
		
		
	/// <summary>
	/// ページ数表示の更新を行います
	/// </summary>
	private void UpdatePageNumber()
	{
		// Shows "current/max", e.g. "2/3", or "0/0" when no character matches.
		m_windowBase.PageJumpText.text = string.Format("{0}/{1}", m_currentPage, m_maxPage);
		m_windowBase.PageJumpText.Commit();
	}

	protected override void UpdateSaveData()
	{
	}

	/// <summary>
	/// ノイエルチケット数を更新します
	/// </summary>
	protected void UpdateTicketCount()
	{
		if(m_windowBase == null || m_windowBase.TicketCounter == null) return;

		int ticketCount = EL_Singleton<AwardResourceDataManager>.I.GetTicketCount();
		// The count is zero-padded to five digits, e.g. 42 shows as "00042".
		m_windowBase.TicketCounter.text = string.Format("{0:D5}", ticketCount);
		m_windowBase.TicketCounter.Commit();
	}

	public override void SetAllCameraEnable() { }
	public override void SetAllCameraDisable() { }
}
