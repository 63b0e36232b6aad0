using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using UnityEngine;


/*
 * デッキ編集処理まとめクラス.
 * 基本的には全セルにアクセスする必要が生じた際に、こちらのメソッドを利用して行う.
 */
public class EditDeckWindow : EditCardWindowBase
{
	/// <summary>
	/// Horizontal spacing between the two deck containers; containers are placed at 0 and this
	/// value, and LoadWithSlide offsets by it in either direction.
	/// </summary>
	private const float CONTAINER_MARGIN = 600f;
	/// <summary>
	/// Only two containers ever exist: the one on screen and the one that slides in next, which
	/// LoadWithSlide picks as whichever of index 0 and 1 is not current.
	/// </summary>
	private const int DECK_CONTAINER_MAX = 2;//前後の2デッキ.当面は変更の見込みなし.

	/// <summary>
	/// Prefab used by CreateDeckContainer when a normal container is built with
	/// DropBoxPosDataType.DeckExAwakeEquip; the next path is used for DeckExAwakeSupporterEquip.
	/// </summary>
	private readonly string EX_AWAKE_EQUIP_PREFAB_NAME = "Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/EditDeckExAwakeEquipContainer";
	private readonly string EX_AWAKE_SUPPORTER_EQUIP_PREFAB_NAME = "Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/EditDeckExAwakeSupporterEquipContainer";
	private readonly string DIRECT_EXAWAKE_DESCRIPTION_DIALOG_PREFAB_NAME = "Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/DirectExAwakeDescriptionDialog";
	/// <summary>
	/// Local position given to the recommend deck dialog after it is parented to this window in
	/// OpenRecommendDeckDialog.
	/// </summary>
	private readonly UnityEngine.Vector3 RECOMMEND_DECK_DIALOG_POSITION = new UnityEngine.Vector3(0f, 0f, -361f);

	/*
	 * DropBoxPosData
	 * DropBox点更新処理の際に更新するデータ.
	 */
	private class DropBoxPosData
	{
		/// <summary>
		/// CreateDeckContainer writes dropBoxPosY into the drop box root's local Y and arrowPosY
		/// into both arrow buttons' local Y.
		/// </summary>
		public readonly float dropBoxPosY;
		public readonly float arrowPosY;

		public DropBoxPosData(float _dropBoxPosY, float _arrowPosY) {
			dropBoxPosY = _dropBoxPosY;
			arrowPosY = _arrowPosY;
		}
	}

	/*
	 * DropBoxPosDataType
	 * Default:デフォルトのデックエディット
	 * ShowCleardeck:クリアデックの表示モード
	 * DeckExAwakeEquip:絆覚醒デック装備モード
	 * DeckExAwakeSupporterEquip:デックに装備されている絆覚醒クリスタル
	 */
	public enum DropBoxPosDataType
	{
		/// <summary>
		/// The integer value of each member indexes m_dropBoxPosDatas, so members and table rows
		/// must stay in the same order; for example ShowCleardeck (1) selects the row 215 and -61.
		/// </summary>
		Default = 0,
		ShowCleardeck,
		DeckExAwakeEquip,
		DeckExAwakeSupporterEquip,
	}

	// DropBox の座標補正値、それぞれ Default / ShowCleardeck / DeckExAwakeEquip / DeckExAwakeSupporterEquip
	private readonly ReadOnlyCollection<DropBoxPosData> m_dropBoxPosDatas =
		Array.AsReadOnly(new DropBoxPosData[]{
			new DropBoxPosData(274f, -3f),
			new DropBoxPosData(215f, -61f),
			new DropBoxPosData(274f, -3f),
			new DropBoxPosData(265f, -3f)
		});

	[SerializeField]
	private GameObject m_dropBoxDeckRoot;

	/// <summary>
	/// Rebuilt by CreateDeckContainer with DECK_CONTAINER_MAX entries; null until the first call,
	/// which GetNoReleaseCardIds checks for.
	/// </summary>
	private EditDeckContainerBase[] m_deckContainers;

	[SerializeField]
	private GameObject m_deckContainerList;

	// 現在表示デッキオブジェクト
	private EditDeckContainerBase m_currentDeckContainer;

	//矢印ボタン.
	[SerializeField]
	private EX2D_Button m_btnToRightDeck;
	[SerializeField]
	private EX2D_Button m_btnToLeftDeck;

	[SerializeField]
	private GameObject m_deckNameEditor;
	[SerializeField]
	private GameObject m_TextField;

	[SerializeField]
	private GameObject m_closeButtonInList;
	[SerializeField]
	private GameObject m_closeButtonInEdit;

	private SysFontText m_deckNameItemText;

	[SerializeField]
	private GameObject m_clearDeckButton;

	/// <summary>
	/// Set during a slide and cleared by OnCompleteDeckSlide, but the favourite toggle and
	/// CreateCardAwakeEquip also set it as a busy lock, and DeckSlideTo and OnPressFavoriteDeck
	/// refuse to run while it is true.
	/// </summary>
	private bool m_isDeckSliding;
	/// <summary>
	/// True while the favourite clear deck view or the card awakening equip mode is shown;
	/// RefreshClearDeckButton hides the clear deck button when it is set.
	/// </summary>
	public bool IsSmallMode;
	/// <summary>
	/// Created on the first successful favourite request and then only hidden and reshown.
	/// </summary>
	private EditDeckFavoriteWindow m_favWindow;

	[SerializeField]
	private EditDeckExAwakeEquipTabs m_editDeckExAwakeEquipTabs;

	/// <summary>
	/// 絆覚醒の詳細ダイアログの連打処理用のフラグ
	/// Openした時に true に Closeした時にfalseに！
	/// </summary>
	private bool m_openExAwakeDescriptionDialog;
	private DirectExAwakeDescriptionDialog m_DirectExAwakeDescriptionDialog;
	/// <summary>
	/// Pending callback for the awakening description dialog; RunChangeOrCloseAction invokes it
	/// once and clears it, so it fires on close or when another card replaces it.
	/// </summary>
	private Action m_onChangeOrCloseAction;
	private Action m_onBack;

	/// <summary>
	/// Exposes the slide or busy lock so other objects can ignore input while it is set.
	/// </summary>
	public bool IsDeckSliding { get { return m_isDeckSliding; } }
	private int DeckMax {
		get {
			// Number of decks the player can cycle through; arrow navigation wraps within 0 to
			// this value minus one.
			return EL_Singleton<EditCardManager>.GetInstance().MAX_DECK_LIMIT;
		}
	}

	public int getNowSelectedDeckNo()
	{
		// Returns the deck number of the container currently on screen, which Initialize sets to
		// container 0.
		return m_currentDeckContainer.No;
	}

	[SerializeField]
	private GameObject m_itemRoot;

	private TouchCollision m_touchCollision;
	private EditDeckListManager m_editDeckListManager;
	/// <summary>
	/// Text returned by the keyboard; empty means nothing was typed, and DecideEdit then leaves the
	/// deck name as it was.
	/// </summary>
	private string text_input = string.Empty;
	/// <summary>
	/// Non-null only while the keyboard prefab is open; CancelEdit and DecideEdit do nothing while
	/// it exists.
	/// </summary>
	private GameObject obj_keyboard;

	[SerializeField]
	private SysFontText text_field;

	public bool IsUseExAwakeSupporter {
		get {
			// False when the tabs object is not assigned, so callers do not need their own null
			// check.
			return m_editDeckExAwakeEquipTabs != null && m_editDeckExAwakeEquipTabs.IsUseExAwakeSupporter;
		}
	}

	public bool IsExAwakeEquipMode {
		get {
			return m_editDeckExAwakeEquipTabs != null && m_editDeckExAwakeEquipTabs.IsExAwakeEquipMode;
		}
	}

	public bool IsInventoryChanging {
		get {
			return m_inventory.isChanging;
		}
	}

	public Action SceneExitAction {
		get {
			return m_onBack;
		}
	}

	/*
	 * Initialize:初期化.
	 */
	public void Initialize(EditDeckScene scene , Action onBack , int mainDeckNo)
	{
		// Order matters: the common UI is registered, both containers are created, then container
		// 0 loads the main deck, and its completion callback focuses it and refreshes the window
		// and inventory.
		m_onBack = onBack;
		//登録.
		SetupCommonUI();

		//生成.
		CreateDeckContainer();

		PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();

		//メインデッキから初期化.
		m_currentDeckContainer = m_deckContainers[0];
		// Loading is asynchronous; Focus and Refresh run only once the container reports its load
		// is done.
		m_currentDeckContainer.Initialize(mainDeckNo , this , (EditDeckContainerBase container)=>{
			container.Focus(true);
			Refresh (new CardRefreshContext (CardRefreshContext.ContextScene.DISPLAY_DECK));
		});
		// The simple tutorial dialog replaces the deck talk guide; in the talk guide, the finger
		// points at the back button once the talk finishes.
		if (playersStatus.IsSimpleCardTutorial)
		{
			//ガイド.
			EL_Singleton<EditCardTutorialManager>.GetInstance().TrySimpleDeckTutorialDialog();
		}
		else
		{
			//ガイド.
			EL_Singleton<EditCardTutorialManager>.GetInstance().TryTalkAboutDeck( ()=>{
				EL_Singleton<EditCardTutorialManager>.GetInstance().FingerPoint(m_commonUI.BackButton.transform, new UnityEngine.Vector3(0f, 0f, -30f));
			});
		}

		RefreshClearDeckButton();

		bool isEnableExAwakeSupportderUI = EL_Singleton<PlayersStatus>.GetInstance().IsEnableExAwakeSupporterUI;
		bool isEnableExAwakeEquipUI = EL_Singleton<PlayersStatus>.GetInstance().IsEnableExAwakeEquipUI;
		// The awakening tabs read both UI enable flags from PlayersStatus and get this window as
		// their owner.
		m_editDeckExAwakeEquipTabs.Initialize(isEnableExAwakeSupportderUI, isEnableExAwakeEquipUI, this);
	}

	/*
	 * RefreshClearDeckButton:
	 * クリアデックボタンの表示処理
	 * スモールモードではないバージョンはボタンの表示判定がいるため、
	 * Templateの表示判定を利用する.
	 */
	private void RefreshClearDeckButton()
	{
		// The button shows only when both clear deck statuses equal 1 and the window is not in
		// small mode; otherwise it is hidden.
		bool showFlag = true;

		PlayersStatus ps = EL_Singleton<PlayersStatus>.GetInstance();
		if (ps.clearDeckStatus == 1 && ps.clearDeckFavoriteStatus == 1) {
			if (IsSmallMode) {
				showFlag = false;
			}
			m_clearDeckButton.SetActive(showFlag);
		} else {
			m_clearDeckButton.SetActive(false);
		}
	}

	//デッキ切り替え処理.
	private void DeckSlideTo(int deckNo , bool immediate = false , bool force = false )
	{
		// Guards run in this order: a loading container, a slide in progress, the awakening equip
		// container waiting on a small image request, unsaved edits, and cost overrun; any of them
		// ends the call without switching.
		if (m_currentDeckContainer.IsLoad ) {
			return;
		}

		//スライド中かどうかの判定.
		if (m_isDeckSliding) {
			return;
		}

		// In the awakening equip mode, switching waits until the manager's small image request
		// finishes.
		if (m_currentDeckContainer is EditDeckExAwakeEquipContainer 
			&& EL_Singleton<EditCardManager>.GetInstance().GetIsRequestSmallImage()) {
			return;
		}

		//変更されていたらサブウィンドウを開く.
		if ( m_currentDeckContainer.IsEdit() && !force ) {
			//変更警告ダイアログ. Yes で確定、No で戻る.
			ShowDeckChangeWarningDialog ((bool yes) => {
				// Only a yes answer continues; a no answer leaves the edited deck and its current
				// number untouched.
				if (yes) {
					m_currentDeckContainer.SetIsEdit (false); //変更処理解除.
					m_currentDeckContainer.Focus (false);//解除して
					m_currentDeckContainer.Rollback ((EditDeckContainerBase ret) => {
						//今のデッキを戻してから
						m_currentDeckContainer.Focus (true);
						// After the rollback the call repeats itself with force set, so the
						// unsaved edit check is skipped and the remaining guards still apply.
						Refresh (new CardRefreshContext (CardRefreshContext.ContextScene.DISPLAY_DECK));
						//指定番号のデックに切り替える
						DeckSlideTo (deckNo, immediate, true);
					});
				}
			});
			return;
		}

		//コストオーバーチェック
		if (IsOverCostLimit () && !EL_Singleton<PlayersStatus>.I.GetIsEnableCostOverStatusDown()) {
			//コストオーバーだと変えられないよとダイアログ.
			ShowDeckChangeCostOverDialog ();
			// Switching is refused while the current deck's total cost exceeds UserCostMax, unless
			// cost-over status down is enabled for the player.
			return ;
		}

		//もう出している.
		if (m_currentDeckContainer.No == deckNo)
			return;

		//Submitボタンの状態更新.
		RefreshSubmitBtn(EditCardCommonUI.SubmitType.DECK, false, WarehouseScene.Warehouse.DECK);
		// The submit button is turned off before the switch because the newly shown deck starts
		// unedited.
		RefreshClearDeckButton();

		//指定の位置に同期して移動できるようになるまで移動完了.
		if (immediate ) {

			//解除してから.
			m_currentDeckContainer.Focus(false );

			//挿げ替えて.
			m_currentDeckContainer.Initialize(deckNo , this , (EditDeckContainerBase container)=>{
				// The immediate path reloads the same container with the new deck number, with no
				// slide and no change of container.
				container.Focus(true);
				Refresh (new CardRefreshContext (CardRefreshContext.ContextScene.DISPLAY_DECK));
			});


		} else {
			//徐々に移動.
			StartCoroutine( LoadWithSlide(deckNo) );
		}

	}

	IEnumerator LoadWithSlide(int deckNo ) {
		//スライド中である.
		m_isDeckSliding = true;

		//絶対値で移動数を算出.
		int subNo = m_currentDeckContainer.No - deckNo;
		// The sign of subNo picks the slide direction, and a difference over half the deck count
		// is treated as a wrap; with a limit of 10, going from 9 to 0 gives 9, which is over 5, so
		// it becomes -9 and the new deck enters from the right like a normal step forward.
		if (Mathf.Abs (subNo) > DeckMax / 2) {
			subNo *= -1;
		}

		//最大移動時に押署能力がずれるのを防ぐ.
		float offsetX = (subNo >= 0 ? CONTAINER_MARGIN : -CONTAINER_MARGIN);

		// Dialogs owned by the outgoing container are closed before it leaves the screen.
		if (m_currentDeckContainer != null) {
			m_currentDeckContainer.ForceDialogClose ();
		}

		//現在と違うインスタンスを取得して.
		EditDeckContainerBase nextCurrent = (m_currentDeckContainer != m_deckContainers [0] ? m_deckContainers [0] : m_deckContainers [1]);

		//移動.
		iTween.Stop (m_deckContainerList);
		// The list is shifted by -offsetX and the old container by +offsetX, so the old deck stays
		// in place on screen while the new one sits one margin away; tweening the list back to x 0
		// then slides the new deck in, e.g. offsetX -600 puts the list at 600 and the new deck
		// enters from the right.
		m_deckContainerList .transform.localPosition = new UnityEngine.Vector3 (-offsetX, 0f, 0f);
		m_currentDeckContainer .transform.localPosition = new UnityEngine.Vector3 (offsetX  , 0f, 0f);
		nextCurrent.transform.localPosition = new UnityEngine.Vector3 (0f , 0f, 0f);
		m_currentDeckContainer.Focus (false );
		// The other container becomes current before it loads, so Refresh and later calls already
		// act on the incoming deck.
		m_currentDeckContainer = nextCurrent;

		//次のデッキの初期化開始.
		m_currentDeckContainer.Initialize(deckNo , this , (EditDeckContainerBase container)=>{
			container.Focus(true);
			Refresh (new CardRefreshContext (CardRefreshContext.ContextScene.DISPLAY_DECK));
		});

		//初期化が途中の場合次を続行しない.
		while (m_currentDeckContainer.IsLoad ) {
			// The tween starts only after loading finishes, so the deck never slides in
			// half-built; OnCompleteDeckSlide then clears the slide flag.
			yield return null;
		}

		//次のデッキへアニメーション.
		iTween.MoveTo (m_deckContainerList , iTween.Hash (
			"delay" , 0.01f,
			"time" , 0.5f,
			"x"    , 0,
			"islocal" , true,
			"oncompletetarget",gameObject,
			"oncomplete"      ,"OnCompleteDeckSlide"
		));


	}

	/*
	 * OnCompleteDeckSlide:
	 * デッキスライドの完了通知.
	 */
	void OnCompleteDeckSlide()
	{
		// Called by name through iTween's oncomplete message when the list reaches x 0.
		m_isDeckSliding = false;
	}

	/*
	 * OnButtonRight:
	 * 右ボタンを押します.
	 */
	public void OnButtonRight()
	{
		//次のデッキ番号を取得.
		int deckNo = m_currentDeckContainer.No + 1;
		// Wraps past the last deck back to deck 0.
		if (deckNo > DeckMax - 1) {
			deckNo = 0;
		}

		//デッキ移動.
		DeckSlideTo(deckNo, false, false);
	}

	/*
	 * OnButtonLeft:
	 * 左ボタンを押します.
	 */
	public void OnButtonLeft()
	{
		//次のデッキ番号を取得.
		int deckNo = m_currentDeckContainer.No - 1;
		// Wraps before deck 0 to the last deck, DeckMax minus one.
		if (deckNo < 0) {
			deckNo = DeckMax - 1;
		}

		//デッキ移動.
		DeckSlideTo(deckNo, false, false);
	}

	/*
	 * ActivateCellsIcon:
	 * 現在のセルのIconの有効状態を切り替える.
	 */
	public void ActivateCellsIcon(bool active)
	{
		// Does nothing before a container exists; otherwise applies the flag to every cell of the
		// current deck only.
		if (m_currentDeckContainer == null) {
			return;
		}

		List<EditDeckCellBase> cells = m_currentDeckContainer.m_cells;
		int cellCount = cells.Count;

		for (int i = 0; i < cellCount; i++) {
			cells[i].SetIconActive(active);
		}
	}

	/*
	 * Refresh:
	 * Containerの表示の再表示.
	 * Refresh→Inventoryの押下表示処理も実行する.
	 */
	public void Refresh(CardRefreshContext context = null)
	{
		//表示のリフレッシュ.
		m_currentDeckContainer.RefreshContainer(context);

		//Refresh→Inventoryの押下表示.
		RefreshInventoryAndSubmitBtn();

	}

	/// <summary>
	/// 表示専用でインベントリ側の判定も行う
	/// </summary>
	public void RefreshInventoryAndSubmitBtn()
	{
		// Holds true when the deck is within UserCostMax or when cost-over status down is enabled;
		// it is one of the three conditions that enable submit.
		bool isOverCost = !IsOverCostLimit () || EL_Singleton<PlayersStatus>.I.GetIsEnableCostOverStatusDown ();

		// Submit is enabled only when the deck is edited, has a leader and passes the cost check
		// above.
		RefreshSubmitBtn(EditCardCommonUI.SubmitType.DECK, m_currentDeckContainer.IsEdit() && m_currentDeckContainer.HasLeader() && isOverCost, WarehouseScene.Warehouse.DECK);

		//インベントリのリフレッシュ.
		m_inventory.Refresh(false);
	}




	//外部からSubmitToServer
	protected override void OnSubmit()
	{
		// Submission is handed to the current container, which owns the deck data being saved.
		if (m_currentDeckContainer != null)
		{
			m_currentDeckContainer.OnSubmit();
		}
	}

	private bool IsOverCostLimit() {
		if (m_currentDeckContainer == null) {
			return false;
		}
		// Compares the current deck's total cost with the player's UserCostMax; strictly greater
		// counts as over, so a total equal to the maximum is allowed.
		return m_currentDeckContainer.TotalCost () > EL_Singleton<PlayersStatus>.GetInstance().UserCostMax;
	}

	public void ShowCostoverDialog (System.Action<int> onClose) {
		string title = GameString.GetString ("CARD_DECKBACK_DIALOG_TITLE");
		string body = GameString.GetString ("CARD_DECK_DIALOG_WARNING_COSTOVER");

		// Builds a shared OK dialog; the caller's onClose receives the dialog's close result, and
		// the dialog destroys itself when closed.
		UnityEngine.Object.Instantiate(UnityEngine.Resources.Load ("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, body);
		EL_Singleton<DialogManager>.GetInstance ().SetAutoDestroy ();
		EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate (onClose);
	}

	public void ShowCostoverStatusDownDialog (System.Action<int> onClose) {
		string title = GameString.GetString ("CARD_DECKBACK_DIALOG_TITLE");
		string body = GameString.GetString ("CARD_DECK_DIALOG_WARNING_COSTOVER_STATUS_DOWN");

		// Same dialog flow as ShowCostoverDialog, with the status down warning text.
		UnityEngine.Object.Instantiate(UnityEngine.Resources.Load ("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, body);
		EL_Singleton<DialogManager>.GetInstance ().SetAutoDestroy ();
		EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate (onClose);

	}

	/*
	 * ShowDeckChangeWarningDialog:
	 * デッキ変更確認のダイアログを表示する.
	 */
	private void ShowDeckChangeWarningDialog(Action<bool> allowChangeDeckCallback) {
		string title = GameString.GetString ("CARD_DECK_CHANGE_WARNING_DIALOG_TITLE");
		string body = GameString.GetString ("CARD_DECK_CHANGE_WARNING_DIALOG_BODY");

		UnityEngine.Object.Instantiate(UnityEngine.Resources.Load ("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, title, body);
		EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate( (int result)=> {
			// A close result of 1 is treated as yes; every other result is reported as no.
			if( result == 1 ) {
				allowChangeDeckCallback( true );
			}else{
				allowChangeDeckCallback( false );
			}
		});
		EL_Singleton<DialogManager>.GetInstance ().SetAutoDestroy ();

	}

	/*
	 * ShowDeckChangeCostOverDialog:
	 * デック変更に対してのコストオーバー警告ダイアログを表示する.
	 */
	private void ShowDeckChangeCostOverDialog() {
		string title = GameString.GetString ("CARD_DECK_CHANGE_COST_OVER_TITLE");
		string body = GameString.GetString ("CARD_DECK_CHANGE_COST_OVER_BODY");

		UnityEngine.Object.Instantiate(UnityEngine.Resources.Load ("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, body);
		// The close delegate is empty, so this dialog only informs and changes no state.
		EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate ((int result) => {
		});
		EL_Singleton<DialogManager>.GetInstance ().SetAutoDestroy ();

	}

	/*
	 * OnBack:バックボタン.
	 */
	protected override void OnBack()
	{
		// Back is ignored while a network request is running, so the container cannot leave
		// mid-request.
		if( NetworkRequestManager.GetInstance().isConnecting() ){
			return ;
		}

		if (m_currentDeckContainer != null)
		{
			// The inventory page is reset before the container handles back, so the inventory
			// reopens on its first page.
			m_inventory.ResetCurrentPage();
			m_currentDeckContainer.OnBack();
		}
	}

	/*
	 * IsSettableAsNew:
	 * 指定Costのカードが、新規配置可能かの判断.
	 */
	public bool IsSettableAsNew( int cost ) {
		// With no container every card counts as placeable; otherwise the new total must stay
		// within UserCostMax, e.g. total 80 plus cost 25 against a maximum of 100 gives 105, so
		// the card is refused.
		if (m_currentDeckContainer == null) {
			return true;
		}
		return m_currentDeckContainer.TotalCost () + cost <= EL_Singleton<PlayersStatus>.GetInstance().UserCostMax;
	}

	public void ShowNameEditor(int btnNo)
	{
		// The name list opens only when the deck has a leader and is not already open.
		if (!m_currentDeckContainer.HasLeader())
			return;

		if (m_deckNameEditor.activeSelf)
			return ;

		m_deckNameEditor.SetActive (true);
		EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton(m_closeButtonInList.GetComponent<EX2D_Button>());
		// The touch collision and list manager are created on first use and kept for later
		// openings; the list manager is parented under the collision object, so the collision must
		// exist first.
		if( m_touchCollision == null ){
			m_touchCollision = UnityEngine.GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/EditCard/Deck/EditSliderCollision") as UnityEngine.GameObject).GetComponent<TouchCollision>();
			m_touchCollision.transform.parent = m_itemRoot.transform;
			m_touchCollision.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -1f);
		}
		if( m_editDeckListManager == null ){
			m_editDeckListManager = UnityEngine.GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/EditCard/Deck/EditDeckListManager") as UnityEngine.GameObject).GetComponent<EditDeckListManager>();
			m_editDeckListManager.transform.SetParent(m_touchCollision.transform, false);
			m_editDeckListManager.Initialize();
		}

		m_editDeckListManager.Setup();
		m_editDeckListManager.SetDeckNameData( DeckMax ,this, (EditDeckContainer)m_currentDeckContainer);
		// Buttons beyond the visible count scroll the list forward; the first hidden button
		// (overButtonNum 0) scrolls to 40, and each further button adds one item height.
		int overButtonNum = (btnNo - EditDeckListManager.VISIBLE_ITEM_MAX_NUM);
		if (overButtonNum >= 0) {
			float forcedPosition = overButtonNum * EditDeckListManager.LIST_ITEM_HEIGHT + 40f;
			m_editDeckListManager.ForcedScroll(forcedPosition);
		}
		// Touch and swipe messages on the collision are forwarded by name to the list manager.
		m_touchCollision.Initialize( m_editDeckListManager.gameObject, "OnTouch", "OnSwipe", 16f );

		iTween.Stop(m_closeButtonInList );
		m_editDeckListManager.OpenList(0.3f);
	}

	public void HideNameEditor()
	{
		m_deckNameEditor.SetActive (false);
		EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton(m_closeButtonInList.GetComponent<EX2D_Button>());
	}

	public void EditDeckName(EX2D_Button btn , SysFontText text)
	{
		// The name list is closed and the text field opened, with back buttons swapped so the
		// hardware back closes the text field instead of the list.
		m_deckNameEditor.SetActive (false);
		EL_Singleton<EX2D_GUIController>.GetInstance ().RemoveBackButton (m_closeButtonInList.GetComponent<EX2D_Button> ());

		m_TextField.SetActive (true);
		EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton(m_closeButtonInEdit.GetComponent<EX2D_Button>());

		text_input = string.Empty;
		iTween.Stop (m_closeButtonInEdit);

		// The deck is switched first so that the name being edited belongs to the chosen deck.
		DeckSlideTo( btn.ButtonID , false , false );

		// When DeckSlideTo did not switch to the requested deck, for example because one of its
		// guards returned, the text field is closed and editing is abandoned.
		if (m_currentDeckContainer.No != btn.ButtonID) {
			m_TextField.SetActive (false);
			EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton(m_closeButtonInEdit.GetComponent<EX2D_Button>());
			return;
		}

		// The list entry's text is kept so DecideEdit can update it after the keyboard closes.
		m_deckNameItemText = text;
		text_field.Text = m_currentDeckContainer.DeckName;
		OnPressedTextField (btn);
	}

	public void CancelEdit()
	{
		// While the keyboard object exists the call does nothing; otherwise it returns to the name
		// list and swaps the back buttons back.
		if (this.obj_keyboard != null)
			return ;

		m_deckNameEditor.SetActive (true);
		EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton(m_closeButtonInList.GetComponent<EX2D_Button>());

		m_TextField.SetActive (false);
		EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton(m_closeButtonInEdit.GetComponent<EX2D_Button>());

		UnityEngine.Object.Destroy (this.obj_keyboard);
		this.obj_keyboard = null;
	}

	public void DecideEdit()
	{
		// Ignored while the keyboard is still open, so typed text is applied only after the
		// keyboard callback has stored it.
		if (this.obj_keyboard != null)
			return ;

		m_deckNameEditor.SetActive (true);
		EL_Singleton<EX2D_GUIController>.GetInstance().PushBackButton(m_closeButtonInList.GetComponent<EX2D_Button>());

		m_TextField.SetActive (false);
		EL_Singleton<EX2D_GUIController>.GetInstance().RemoveBackButton(m_closeButtonInEdit.GetComponent<EX2D_Button>());

		// Empty input leaves the deck name and the list text unchanged.
		if (text_input != string.Empty)
		{
			m_deckNameItemText.Text = text_input;

			m_currentDeckContainer.DeckName = text_input ;
		}
	}

	public void DeckChange(EX2D_Button btn ) {
		//デッキ移動.
		DeckSlideTo (btn.ButtonID , false, false);
		// The list is closed whether or not the switch was accepted by DeckSlideTo's guards.
		m_deckNameEditor.SetActive (false);
		EL_Singleton<EX2D_GUIController>.GetInstance ().RemoveBackButton (m_closeButtonInList.GetComponent<EX2D_Button> ());
	}

	private void OnPressedTextField ( EX2D_Button btn )
	{
		// The keyboard is parented under the text field, so it is hidden along with it.
		this.obj_keyboard = GameObject.Instantiate (Resources.Load ("Prefabs/System/Keyboard") as GameObject) as GameObject;
		this.obj_keyboard.transform.parent = m_TextField.transform;
		this.obj_keyboard.transform.localPosition = Vector3.zero;

		// Names are limited to 12 characters, and the keyboard starts from the typed text if any,
		// otherwise from the current deck name.
		int _text_length_max = 12;

		Keyboard.OpenInfo info = new Keyboard.OpenInfo () ;
		if (text_input == string.Empty) {
			info.default_text = m_currentDeckContainer.DeckName;
		} else {
			info.default_text = text_input ;
		}
		info.text_length_max = _text_length_max ;
		info.multiline = true ;

		// The text is stored whatever result the keyboard reports, and the keyboard object is
		// destroyed so CancelEdit and DecideEdit stop being blocked.
		this.obj_keyboard.GetComponent<Keyboard> ().Open (info, (Keyboard.RESULT result, string _text) => {
			this.text_input = _text;
			this.text_field.Text = _text;

			GameObject.Destroy (this.obj_keyboard);
			this.obj_keyboard = null;

		} , null );
	}

	/*
	 * UpdateCurrentDeckcontainer
	 * 現在表示しているデックの更新を行います。カードを直接売却した場合とかに使ってます.
	 */
	public void UpdateCurrentDeckcontainer(EditCardInfo info)
	{
		// Every cell holding a card with the same id is re-initialized with the new info; empty
		// cells are skipped.
		int max = m_currentDeckContainer.m_cells.Count;
		for (int i = 0; i < max; i++) {

			EditCardInfo tmp = m_currentDeckContainer.m_cells[i].CurrentInfo;

			if (tmp == null) {
				continue ;
			}

			if ( tmp.id == info.id)
				m_currentDeckContainer.m_cells[i].Initialize( info );
		}
	}

	/// <summary>
	/// 絆覚醒カードの個別装備を解除した際の
	/// Focus呼び出しとRefreshだけを呼び出す
	/// </summary>
	/// <param name="info">Info.</param>
	public void ReFocusByDetachExAwake(EditCardInfo info) {
		// Only refocuses and refreshes; the passed info is not read.
		m_currentDeckContainer.Focus(true);
		Refresh (new CardRefreshContext (CardRefreshContext.ContextScene.DISPLAY_DECK));
	}

	/*
	 * GetCurrentDeckContainerCards:
	 * 現在のデックコンテナのメンバーを取得する.
	 */
	public EditCardInfo[] GetCurrentDeckContainerCards()
	{
		// Empty cells are skipped, so the array holds only the cards placed in the current deck,
		// in cell order.
		int max = m_currentDeckContainer.m_cells.Count;
		List <EditCardInfo> cards = new List<EditCardInfo>();
		for (int i = 0; i < max; i++) {
			EditCardInfo temp = m_currentDeckContainer.m_cells [i].CurrentInfo;
			if (temp == null) {
				continue;
			}
			cards.Add(m_currentDeckContainer.m_cells [i].CurrentInfo);
		}
		return cards.ToArray();
	}

	/// <summary>
	/// Create the deck container.
	/// DeckContainerが必要な越前の生成処理をここでまとめて記述する
	/// </summary>
	private void CreateDeckContainer(bool isNormal = true, DropBoxPosDataType posType = DropBoxPosDataType.Default){
		// Existing containers are cleaned up and destroyed before new ones are built, so only one
		// pair exists at a time.
		if (m_deckContainers != null && m_deckContainers.Length > 0) {
			foreach (EditDeckContainerBase container in m_deckContainers) {
				container.CleanUp();
				Destroy(container.gameObject);
			}
		}

		// A small container takes precedence over posType; the awakening prefabs are used only for
		// normal containers with the matching position type.
		String path = "Prefabs/EditCard/Deck/EditDeckContainer";
		if (!isNormal) {
			path = "Prefabs/EditCard/Deck/EditDeckSmallContainer";
		} else if (posType == DropBoxPosDataType.DeckExAwakeEquip) {
			path = EX_AWAKE_EQUIP_PREFAB_NAME;
		} else if (posType == DropBoxPosDataType.DeckExAwakeSupporterEquip) {
			path = EX_AWAKE_SUPPORTER_EQUIP_PREFAB_NAME;
		}

		// The new containers are laid out one margin apart inside the list, at 0 and
		// CONTAINER_MARGIN.
		m_deckContainers = new EditDeckContainerBase[DECK_CONTAINER_MAX];
		for (int i = 0 ; i < DECK_CONTAINER_MAX ; i++) {
			
			GameObject container = Instantiate (Resources.Load (path ) ) as GameObject;
			container.transform.parent = m_deckContainerList.transform;
			// The container list's own position is not reset here; LoadWithSlide sets it before
			// each slide.
			container.transform.localPosition = new UnityEngine.Vector3 (i * CONTAINER_MARGIN , 0f, 0f);

			EditDeckContainerBase cell = container.GetComponent<EditDeckContainerBase> ();
			m_deckContainers[i] = cell;
		}

		//ドラッグドロップのヘルパーオブジェクト.
		Vector3 dropBoxPos = m_dropBoxDeckRoot.transform.localPosition;
		// The drop box and arrows take the row of m_dropBoxPosDatas selected by posType's integer
		// value.
		dropBoxPos.y = m_dropBoxPosDatas[(int)posType].dropBoxPosY;
		m_dropBoxDeckRoot.transform.localPosition = dropBoxPos;

		//左右のボタンの位置も調整
		Vector3 leftBtnPos = m_btnToLeftDeck.transform.localPosition;
		Vector3 rightBtnPos = m_btnToRightDeck.transform.localPosition;
		leftBtnPos.y = m_dropBoxPosDatas[(int)posType].arrowPosY;
		rightBtnPos.y = m_dropBoxPosDatas[(int)posType].arrowPosY;
		m_btnToLeftDeck.transform.localPosition = leftBtnPos;
		m_btnToRightDeck.transform.localPosition = rightBtnPos;

		//セルごとに準備メソッドを実行しておく
		foreach (EditDeckContainerBase container in m_deckContainers) {
			// Each cell is registered with this window and its container before any deck is loaded
			// into it.
			foreach (EditDeckCellBase cell in container.m_cells) {
				cell.Entry( this , container );
			}
		}

	}

	/// <summary>
	/// Raises the press favorite deck event.
	/// </summary>
	private void OnPressFavoriteDeck(){

		// The flag acts as a busy lock for the whole toggle: it is cleared at the end of the
		// small-to-normal path, or later by the favourite window callback or the not-available
		// dialog.
		if (m_isDeckSliding) {
			return ;
		}
		if( EL_Singleton<EditCardManager>.GetInstance().GetIsRequestSmallImage() ){
			return ;
		}

		PlayersStatus ps = EL_Singleton<PlayersStatus>.GetInstance();
		// The favourite view is available only when neither clear deck status is 0.
		if (ps.clearDeckStatus == 0 || ps.clearDeckFavoriteStatus == 0) {
			return;
		}


		m_isDeckSliding = true;
		// In small mode the press returns to the normal editor: containers are rebuilt, the
		// favourite window is hidden and the current deck's cards are carried over through
		// SetupCurrentDeckContainer's buffer.
		if (IsSmallMode) {
			IsSmallMode = false;

			CreateDeckContainer();

			RefreshClearDeckButton();

			if (m_favWindow != null) {
				m_favWindow.gameObject.SetActive(false);
				SetDrawAwakeCrystalEquipTabs(true);
			}

			SetupCurrentDeckContainer(null);

			m_isDeckSliding = false;

			m_commonUI.gameObject.SetActive(true);

		} else {
			// Outside small mode the favourite data is requested first;
			// OnCompleteRecieveFavoriteClearDeckData switches the view when it arrives.
			NetworkRequestManager.GetInstance().requestFavoriteClearDeckData(AbstractNetworkAction.userId, OnCompleteRecieveFavoriteClearDeckData);
		}
	}

	/// <summary>
	/// Raises the recieve favorite clear deck data event.
	/// </summary>
	/// <param name="result">Result.</param>
	/// <param name="data">Data.</param>
	private void OnCompleteRecieveFavoriteClearDeckData(int result, FavoriteClearDeckData data) {
		// A negative result is a network error; retry repeats the same request with this method as
		// callback, and quit moves to the fatal scene.
		if (result < 0) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog((int)DialogManager.NetworErrorDialogType.RETRY, result, (int _result) => {
				if (_result == (int)DialogManager.NetworkErrorResult.QUIT) {
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				} else {
					//リトライ
					NetworkRequestManager.GetInstance().requestFavoriteClearDeckData(AbstractNetworkAction.userId, OnCompleteRecieveFavoriteClearDeckData);
				}
			}, 0);
		}
		else if( data.validateData() ){
			//表示処理を行う
			IsSmallMode = true;
			// Valid data switches to small mode: the common UI is hidden and small containers are
			// built with the ShowCleardeck layout before the deck is reloaded.
			m_commonUI.gameObject.SetActive(false);
			CreateDeckContainer(false, EditDeckWindow.DropBoxPosDataType.ShowCleardeck);
			RefreshClearDeckButton();

			// The favourite window is created only after the current deck has finished loading
			// into the new container.
			SetupCurrentDeckContainer(()=>{
				CreateFavoriteWndow(data);
			});
		}else{
			//表示できませんダイアログ
			ShowFavroiteClearDeckDialog(data);
		}
	}

	private void CreateFavoriteWndow(FavoriteClearDeckData data){

		// On first creation the window is kept inactive until its Initialize callback shows it and
		// clears the busy flag; on reuse it is shown right away.
		if (m_favWindow == null) {
			GameObject obj = Instantiate (Resources.Load ("Prefabs/EditCard/Deck/EditDeckFavoriteWindow")) as GameObject;
			Transform tr = obj.transform;
			tr.parent = gameObject.transform;
			tr.localPosition = new UnityEngine.Vector3 (0f,  344f, 0f);
			m_favWindow = obj.GetComponent<EditDeckFavoriteWindow> ();
			obj.SetActive(false);
		} else {
			m_favWindow.gameObject.SetActive(true);
			m_isDeckSliding = false;
		}
		// The window gets SearchAndAutoSet for placing a favourite deck and OnPressFavoriteDeck
		// for leaving the view.
		m_favWindow.Initialize(data, ()=>{
			m_favWindow.gameObject.SetActive(true);
			m_isDeckSliding = false;
		}, SearchAndAutoSet, OnPressFavoriteDeck);
		SetDrawAwakeCrystalEquipTabs(false);
	}

	private void SearchAndAutoSet(int[] cardIdArray){

		// The deck is marked edited before the auto set so the player must submit or discard the
		// placed cards.
		int deckNum = m_currentDeckContainer.No;

		m_currentDeckContainer.Focus(false);
		m_currentDeckContainer.SetIsEdit(true);

		EditCardInfo[] buffer = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfosForAutoSet(cardIdArray);


		InitializeByAutoSet(deckNum, buffer);
	}

	private void InitializeByAutoSet(int deckNum, EditCardInfo[] buffer) {
		// The auto-set buffer is reset in the completion callback, after the container has
		// consumed it.
		m_currentDeckContainer.InitializeByAutoSet(deckNum, this, (EditDeckContainerBase container) => {
			(container as EditDeckContainer).ResetAutoSetInfoBuffer();
			container.Focus(true);
			Refresh (new CardRefreshContext (CardRefreshContext.ContextScene.DISPLAY_DECK));
		}, buffer);
	}

	private void SetupCurrentDeckContainer(Action onComp, bool isBuffer = true) {
		// The deck number is read from the outgoing container so the new pair reloads the same
		// deck.
		int deckNum = m_currentDeckContainer.No;
		List <EditCardInfo> buffer = null;
		// With buffering, every non-null cell's current info (which may itself be null for an
		// empty slot) is copied so the new container starts from the unsaved contents.
		if (isBuffer) {
			buffer = new List <EditCardInfo>();

			m_currentDeckContainer.Focus(true);

			List<EditDeckCellBase> cells = m_currentDeckContainer.m_cells;
			int count = cells.Count;
			for (int i = 0; i <count; i++) {
				EditDeckCellBase cell = cells[i];
				if (cell == null) {
					continue;
				}
				buffer.Add(cell.CurrentInfo);
			}
		}

		// Container 0 always becomes current after a rebuild; onComp runs after focus and refresh.
		m_currentDeckContainer = m_deckContainers[0];
		m_currentDeckContainer.Initialize(deckNum, this , (EditDeckContainerBase container)=>{
			container.Focus(true);
			Refresh (new CardRefreshContext (CardRefreshContext.ContextScene.DISPLAY_DECK));
			if (onComp != null) {
				onComp();
			}
		}, buffer);
	}

	/// <summary>
	/// Shows the favroite clear deck dialog.
	/// </summary>
	private void ShowFavroiteClearDeckDialog(ClearDeckData data) {

		// Used when the favourite data fails validation; a non-empty notification URL appends the
		// help line to the body.
		string title = GameString.GetString ("CLEAR_DECK_COMMON");
		string body = GameString.GetString ("CLEAR_DECK_NOT_HAVE_FAVORITE");
		string notificationTitle = string.Empty;
		string notificationUrl = string.Empty;
		if (data != null) {
			notificationTitle = data.notificationTitle;
			notificationUrl = data.notificationUrl;
			if (!string.IsNullOrEmpty(notificationUrl)) {
				StringBuilder sb = new StringBuilder(body);
				sb.Append("\n");
				sb.Append(GameString.GetString ("CLEAR_DECK_LOOK_HELP"));
				body = sb.ToString();
			}
		}
		// Closing the dialog releases the busy lock taken by OnPressFavoriteDeck.
		Utils.ShowSimpleDialogWithNotification(title, body, notificationTitle, notificationUrl, ()=> {
			m_isDeckSliding = false;
		});
	}

	/// <summary>
	/// クリスタルの内蔵ボタンを描画するかどうか
	/// </summary>
	/// <param name="isDraw">If set to <c>true</c> is draw.</param>
	private void SetDrawAwakeCrystalEquipTabs(bool isDraw) {
		m_editDeckExAwakeEquipTabs.gameObject.SetActive(isDraw);
	}

	public void CreateDeckMemberSelect(Action onComplet) {
		// Returns to the default layout without carrying over buffered cells, then restores the
		// clear deck button and the arrows once loading is done.
		IsSmallMode = false;
		CreateDeckContainer(true, EditDeckWindow.DropBoxPosDataType.Default);

		SetupCurrentDeckContainer(()=> {
			if (onComplet != null) {
				onComplet();
			}

			RefreshClearDeckButton();
			SetActiveDeckChangeArrow(true);
		}, false);
	}
		
	public void CreateCardAwakeEquip(Action onComplet) {
		// The busy lock blocks deck switching until the awakening equip container has loaded; the
		// clear deck button is hidden directly.
		m_isDeckSliding = true;
		IsSmallMode = true;
		CreateDeckContainer(true, EditDeckWindow.DropBoxPosDataType.DeckExAwakeEquip);

		SetupCurrentDeckContainer(()=> {
			if (onComplet != null) {
				onComplet();
			}
			
			m_isDeckSliding = false;
			SetActiveDeckChangeArrow(true);
		}, false);
		// クリアデックボタンの非表示
		m_clearDeckButton.SetActive(false);
	}

	public void CreateDeckAwakeCrystalEquip(Action onComplet) {
		// The supporter equip mode hides the arrows, so the deck cannot be switched in this mode.
		CreateDeckContainer(true, EditDeckWindow.DropBoxPosDataType.DeckExAwakeSupporterEquip);

		SetupCurrentDeckContainer(onComplet, false);
		// クリアデックボタンの非表示
		m_clearDeckButton.SetActive(false);
		SetActiveDeckChangeArrow(false);
	}

	private void SetActiveDeckChangeArrow(bool flag) {
		m_btnToRightDeck.gameObject.SetActive(flag);
		m_btnToLeftDeck.gameObject.SetActive(flag);
	}

	public void ChangeCardBox(EditCardInventory.CardBoxType targetCardBoxType){

		// Deck type opens the deck box; material type is ignored while the inventory is changing
		// or tapping is not allowed.
		switch (targetCardBoxType) {
		case EditCardInventory.CardBoxType.CardBoxTypeDECK :
			m_inventory.OnPresseDeck(null);
			break ;

		case EditCardInventory.CardBoxType.CardBoxTypeMATERIAL :
			{
				if( IsInventoryChanging ){
					return ;
				}
				if (!EL_Singleton<EditCardManager>.GetInstance().isAllowTap()) {
					return ;
				}

				// The exchange list is requested only when switching into the material box from
				// another box.
				bool isExchangeList = (m_inventory.m_NowCardBoxType != EditCardInventory.CardBoxType.CardBoxTypeMATERIAL) ? true : false;
				m_inventory.ChangeMaterialBox(isExchangeList);
			}
			break ;
		}
	}

	/// <summary>
	/// マテリアルボックスの選択チェックを許可しないカードのID配列を取得する.
	/// </summary>
	/// <returns>絶対解除不可のカードID配列</returns>
	public int[] GetNoReleaseCardIds() {

		// Can be called before Initialize has created the containers, in which case it returns
		// null.
		if (m_deckContainers == null) {
			//初期化前も処理をしてくるのでハンドリングしておく
			return null;
		}
		List<int> noReleaseCardIds = new List<int>();
		for (int i = 0, max = m_deckContainers.Length; i < max; i++) {
			// IDs from both containers are combined, including the off-screen one, and containers
			// with no list are skipped.
			if (m_deckContainers[i].GetNoReleaseCardIdList() == null) {
				continue;
			}

			noReleaseCardIds.AddRange(m_deckContainers[i].GetNoReleaseCardIdList());
		}
		return noReleaseCardIds.ToArray();
	}

	//外部からその場でのセルの初期化をするが保存はしない
	public void InitializeSearchInventoryCell(EditCardInfo info)
	{
		// Only the matching visible inventory cell is redrawn; nothing is saved.
		if (info == null) {
			return ;
		}
		InventoryCardCell cell = m_inventory.SearchCell (info);
		if(cell != null)
			cell.Initialize (info , false);
	}

	public void SetInventoryLocalPosY(float posY)
	{
		// Keeps X and Z and replaces only the inventory's local Y.
		Vector3 temp = m_inventory.transform.localPosition;
		m_inventory.transform.localPosition = new Vector3(temp.x, posY, temp.z);
	}

	public void TabSwitchConfirmChanged(System.Action onTabSwitchCallback) {
		// With unsaved edits the player must confirm; yes submits through the container, then
		// waits for all network traffic before switching tabs, and no cancels the switch.
		if (m_currentDeckContainer.IsEdit()) {
			TabSwitchConfirmChangedDialog ((bool yes) => {
				if (yes) {
					m_currentDeckContainer.CanSubmitCheckOnSubmit(() => {
						StartCoroutine(WaitForConnecting(onTabSwitchCallback));
					});
				}
			});
		} else {
			onTabSwitchCallback();
		}
	}

	private IEnumerator WaitForConnecting(Action callback) {
		// Waits until both the global request manager and the container report no connection in
		// progress.
		while (NetworkRequestManager.GetInstance().isConnecting ( ) || m_currentDeckContainer.IsConnecting()) {
			yield return null ;
		}

		if (callback != null) {
			callback ();
		}
	}

	/*
		 * TabSwitchConfirmChangedDialog:
		 * デッキ変更確認のダイアログを表示する.
		 */
	private void TabSwitchConfirmChangedDialog (Action<bool> onCallback) {
		string title = GameString.GetString ("CARD_DECKBACK_DIALOG_TITLE");
		string body = GameString.GetString ("CARD_DECKBACK_DIALOG_BODY");

		UnityEngine.Object.Instantiate(UnityEngine.Resources.Load ("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, title, body);
		EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate( (int result) => {
			// A close result of 1 means yes; any other result is reported as no.
			if( result == 1 ) {
				onCallback( true );
			} else {
				onCallback( false );
			}
		} );
		EL_Singleton<DialogManager>.GetInstance ().SetAutoDestroy ();

	}

	public void ShowDirectExAwakeDescriptionDialog(EditCardInfo info, Action onChangeOrCloseAction, bool isUnder = false) {
		// Cards with no info or no awakening skills open nothing.
		if (info == null) {
			return;
		}
		SetupInfo spuInfo = new SetupInfo(info);
		// 覚醒スキルがない場合
		if (spuInfo.awakeSkills == null) {
			return;
		}

		GameObject icon = null;
		// Tapping the card icon requests the status view image and refreshes this window when it
		// is shown.
		Action showCardCallback = () => {
			EL_Singleton<EditCardManager>.GetInstance().RequestStatusViewImageAndShow(info, () => { Refresh(); } , EditCardManager.CardViewType.DECK);
		};
		int mCount = info.materiaCardHoldCount;
		int sCount = info.selectCount;
		int index = m_currentDeckContainer.No;

		// Any pending callback from a previous card runs before the new one is stored.
		RunChangeOrCloseAction();

		m_onChangeOrCloseAction = onChangeOrCloseAction;

		// If the dialog is already open, tapping the same card closes it and runs the new callback
		// at once; a different card reuses the dialog with new data.
		if (m_openExAwakeDescriptionDialog && m_DirectExAwakeDescriptionDialog != null) {
			if (m_DirectExAwakeDescriptionDialog.CheckSameInfoClose (spuInfo)) {
				RunChangeOrCloseAction();
				return;
			}

			icon = m_currentDeckContainer.CreateSimpleIconSetS (info);
			m_DirectExAwakeDescriptionDialog.Setup (spuInfo, icon, mCount, sCount, index ,this);
			m_DirectExAwakeDescriptionDialog.SetOnCardIconPressAction (showCardCallback);

		} else {
			m_openExAwakeDescriptionDialog = true;

			// A new dialog is created only when none is open, and it is parented to this window.
			m_DirectExAwakeDescriptionDialog = (Instantiate (Resources.Load (DIRECT_EXAWAKE_DESCRIPTION_DIALOG_PREFAB_NAME)) as GameObject).GetComponent<DirectExAwakeDescriptionDialog> ();
			m_DirectExAwakeDescriptionDialog.transform.parent = transform;

			icon = m_currentDeckContainer.CreateSimpleIconSetS (info);
			m_DirectExAwakeDescriptionDialog.Setup (spuInfo, icon, mCount, sCount, index, this);
			m_DirectExAwakeDescriptionDialog.SetOnCardIconPressAction (showCardCallback);

			// Closing clears the open flag, so the next call creates a new dialog, and runs the
			// pending callback.
			m_DirectExAwakeDescriptionDialog.SetOnCloseCompleteAction (() => {
				m_openExAwakeDescriptionDialog = false;
				RunChangeOrCloseAction();
			});

			// Unequipping forces a network refresh of the card box and marks the inventory as
			// changing.
			m_DirectExAwakeDescriptionDialog.SetOnUnEquipCardPressAction(() => {
				RefreshCardBox (false, true, true);
			});
			if (isUnder) {
				m_DirectExAwakeDescriptionDialog.SetUnderPos();
			}
			m_DirectExAwakeDescriptionDialog.Open ();
		}
	}

	private void RunChangeOrCloseAction() {
		// Runs the stored callback at most once, then clears it.
		if (m_onChangeOrCloseAction != null) {
			m_onChangeOrCloseAction();
		}
		m_onChangeOrCloseAction = null;
	}

	public void CloseDirectExAwakeDescriptionDialog() {
		// The pending callback runs before the dialog is forced closed.
		RunChangeOrCloseAction();

		if (m_DirectExAwakeDescriptionDialog != null) {
			m_DirectExAwakeDescriptionDialog.ForceClose ();
		}
	}

	public void SetNonEquipExAwakeCardCover(EditCardInfo info) {
		m_currentDeckContainer.SetNonEquipExAwakeCardCover(info);
	}

	public void SetNonEquipExAwakeCardCoverOff(EditCardInfo info) {
		m_currentDeckContainer.SetNonEquipExAwakeCardCoverOff(info);
	}

	public EditCardInfo[] GetSelectdMaterialBoxCardsInfo() {
		return m_currentDeckContainer.GetSelectdMaterialBoxCardsInfo();
	}

	public void RefreshCardBox(bool isExchangeList, bool isForceNetworkRequest, bool isChanging) {
		// The changing flag is set before the refresh so IsInventoryChanging reports true while
		// the box reloads.
		m_inventory.isChanging = isChanging;
		m_inventory.RefreshCardBox(isExchangeList, isForceNetworkRequest);
	}

	/// <summary>
	/// 絆覚醒アーティクル情報の解除
	/// </summary>
	/// <param name="cellCurrentInfo">Cell current info.</param>
	/// <param name="exAwakeCardId">Ex awake card identifier.</param>
	public void DetachExAwakeInfo(EditCardInfo cellCurrentInfo, int exAwakeCardId) {
		// Only the awakening equip container supports detaching; in other modes the call does
		// nothing.
		if (m_currentDeckContainer is EditDeckExAwakeEquipContainer) {
			EditDeckExAwakeEquipContainer container = (EditDeckExAwakeEquipContainer)m_currentDeckContainer;
			container.DetachExAwakeInfo(cellCurrentInfo, exAwakeCardId);
		}
	}

	/// <summary>
	/// 絆覚醒スキル編集モード時の保存ボタンを無効にして
	/// EditDeckContainerの編集中フラグをOffにする。
	/// </summary>
	public void RefreshSubmitButtonAndIsEdit() {
		if (m_currentDeckContainer is EditDeckExAwakeEquipContainer) {
			EditDeckExAwakeEquipContainer container = (EditDeckExAwakeEquipContainer)m_currentDeckContainer;
			container.RefreshSubmitButtonAndIsEdit();
		}
	}

	/// <summary>
	/// 絆覚醒スキル編集モード時の反映済みスキルの反映を行う
	/// </summary>
	/// <returns>The edited exceed awake skill equip card info.</returns>
	/// <param name="infos">Infos.</param>
	/// <param name="skillCardId">Skill card identifier.</param>
	public EditCardInfo[] GetEditedExceedAwakeSkillEquipCardInfo(EditCardInfo[] infos, int skillCardId) {
		// Outside the awakening equip mode an empty array is returned, never null.
		if (m_currentDeckContainer is EditDeckExAwakeEquipContainer) {
			return((EditDeckExAwakeEquipContainer)m_currentDeckContainer).GetEditedExceedAwakeSkillEquipCardInfo(infos, skillCardId);
		}

		return new EditCardInfo[0];
	}

	/// <summary>
	/// レコメンデッキダイアログの表示を行う
	/// </summary>
	public void OpenRecommendDeckDialog() {
		// The dialog reports the chosen cards to OnCompleteRecommendDeck.
		GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/EditCard/Common/EditCardRecommendDeckDialog"));
		dialog.transform.parent = this.transform;
		dialog.transform.localPosition = RECOMMEND_DECK_DIALOG_POSITION;
		dialog.transform.localScale = UnityEngine.Vector3.one;

		dialog.GetComponent<EditCardRecommendDeckDialog>().Initialize(OnCompleteRecommendDeck);
	}

	private void OnCompleteRecommendDeck(EditCardInfo[] cards) {
		// An empty selection changes nothing; otherwise the cards are auto-set into the current
		// deck, which is marked edited.
		if (cards.Length == 0) {
			return;
		}
		m_currentDeckContainer.Focus(false);
		m_currentDeckContainer.SetIsEdit(true);

		InitializeByAutoSet(m_currentDeckContainer.No, cards);
	}

	/// <summary>
	/// レコメンデッキアイコンの有効化/無効化
	/// </summary>
	/// <param name="isActive">現在ガイドが有効か</param>
	public void SetActiveRecommendDeckButton(bool isActive) {
		// Only the normal deck container has this button; other container types are left alone.
		var container = m_currentDeckContainer as EditDeckContainer;
		if (container != null) {
			container.SetActiveRecommendDeckButton(isActive);
		}
	}
}
