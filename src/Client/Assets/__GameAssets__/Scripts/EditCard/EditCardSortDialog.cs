/*
 * Runs the card-edit sort and filter dialog. Initialize reads the sort type and ascending flag
 * from EditCardManager and the filter settings from PlayersStatus, then highlights the matching
 * buttons. Pressing a sort-type button only records a pending type and moves the highlight.
 * onButtonClose is what actually sorts, runs the completion callback and destroys the dialog. The
 * attribute, race and final-evolution toggles write straight to PlayersStatus. The breed,
 * ex-awake, sub-attribute and skill filters open child dialogs on first use and reuse them after
 * that, and those children call back through this class's public methods.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EditCardSortDialog : MonoBehaviour {
	/// <summary>
	/// Local z given to every child filter dialog and skill list this class creates, all of which
	/// sit under this dialog's parent.
	/// </summary>
	const float BREED_FILTER_DIALOG_Z = -400f;

	[SerializeField] GameObject m_sortNew;
	[SerializeField] GameObject m_sortAtk;
	[SerializeField] GameObject m_sortElem;
	[SerializeField] GameObject m_sortCost;
	[SerializeField] GameObject m_sortHp;
	[SerializeField] GameObject m_sortLv;
	[SerializeField] GameObject m_sortFav;
	[SerializeField] GameObject m_sortRace;
	[SerializeField] GameObject m_sortRarity;
	[SerializeField] GameObject m_sortAscendig;
	[SerializeField] GameObject m_sortDescending;

	[SerializeField] GameObject m_sortAttrFire;
	[SerializeField] GameObject m_sortAttrWater;
	[SerializeField] GameObject m_sortAttrThunder;
	[SerializeField] GameObject m_sortKindRace;
	[SerializeField] GameObject m_sortKindFinalEvolution;
	[SerializeField] GameObject m_sortKindBreed;
	[SerializeField] GameObject m_sortKindExAwake;
	[SerializeField] GameObject m_sortKindSubAttr;
	[SerializeField] GameObject m_sortKindSkill;

	[SerializeField] EX2D_Button m_dialogClose;
	[SerializeField] GameObject m_sortBtn;

	/// <summary>
	/// The sort-type button currently drawn as selected. It is compared by reference so that
	/// re-selecting the same button does nothing.
	/// </summary>
	GameObject m_curObj;
	/// <summary>
	/// Run after a sort is applied, by both onButtonClose and Execute. It may be null.
	/// </summary>
	Action m_onCompleteSort;
	/// <summary>
	/// The child dialogs below are null until first opened, are kept for reuse after that, and are
	/// destroyed in onButtonClose.
	/// </summary>
	GameObject m_breedFilterObj;
	GameObject m_exAwakeFilterObj;
	GameObject m_subAttrFilterObj;
	GameObject m_skillsFilterTypeObj;
	GameObject m_skillsFilterList;
	/// <summary>
	/// Pending sort type chosen in this dialog. EditCardManager only sorts by it when onButtonClose
	/// runs.
	/// </summary>
	EditCardManager.SortType m_nowSortType;

	//----------------------------------------
	// 初期化
	//----------------------------------------
	public void Initialize( Action onCompleteSort ) {
		m_onCompleteSort = onCompleteSort;

		EditCardManager.SortType type = EL_Singleton<EditCardManager>.GetInstance().GetSortType();
		this.m_nowSortType = type;
		// Must run before any sort button is pressed, because UpdateSpriteSortTypeButton and
		// Execute un-highlight m_curObj.
		m_curObj = GetSortButton( type );
		SetButtonSprite( m_curObj, true );

		bool asc = EL_Singleton<EditCardManager>.GetInstance().GetSortAscending();
		SetButtonSprite( m_sortAscendig, asc );
		SetButtonSprite( m_sortDescending, !asc );

		RefreshAttrButton();
		RefreshKindButton();
	}

	private void RefreshAttrButton(){
		// Utils.AttrToFlags splits the stored mode into three flags. Note that its out order is
		// fire, thunder, water, while the buttons are listed fire, water, thunder.
		int filterMode = EL_Singleton<PlayersStatus>.GetInstance().GetCardFilterMode();
		bool fire;
		bool thunder;
		bool water;
		Utils.AttrToFlags( filterMode, out fire, out thunder, out water );

		SetButtonSprite( m_sortAttrFire, fire );
		SetButtonSprite( m_sortAttrWater, water );
		SetButtonSprite( m_sortAttrThunder, thunder );
	}
	private void RefreshKindButton(){
		// Race and final-evolution modes act as 0/1 flags, and a button is highlighted only when
		// the value is exactly 1.
		int raceId = EL_Singleton<PlayersStatus>.GetInstance().GetCardKindRaceFilterMode();
		SetButtonSprite( m_sortKindRace, ( raceId == 1 ) );

		int feId = EL_Singleton<PlayersStatus>.GetInstance().GetCardKindFinalEvolutionFilterMode();
		SetButtonSprite( m_sortKindFinalEvolution, ( feId == 1 ) );

		List<int> breeds = EL_Singleton<PlayersStatus>.GetInstance().GetCardBreedFilterMode();
		// An empty breed list means no breed filter, which is drawn with the ok sprite. Any entry
		// switches the button to the ng sprite.
		SetBreedButtonSprite( breeds.Count == 0 );

		// A skill filter status of 0 hides the skill filter button entirely. Otherwise the button
		// is shown and its sprite is refreshed.
		if(EL_Singleton<PlayersStatus>.GetInstance().getCardSkillFilterStatus() == 0) {
			m_sortBtn.SetActive(false);
		}
		else {
			EditCardManager ecm = EL_Singleton<EditCardManager>.GetInstance();
			if(ecm != null) {
				m_sortBtn.SetActive(true);
				SetSkillButtonSprite();
			}
		}

		List<int> exAwakeCount = EL_Singleton<PlayersStatus>.GetInstance().GetCardExAwakeCountFilterMode();
		SetExAwakeButtonSprite( exAwakeCount.Count == 0 );

		List<int> janAttrs = EL_Singleton<PlayersStatus>.GetInstance().GetCardSubAttrFilterMode();
		// This reads the encoding that EditCardSubAttrFilter writes on close. An empty list means
		// every sub-attribute is shown. A list containing -1 means none is selected. Anything else
		// is a partial selection.
		if( janAttrs.Count == 0 ){
			SetSubAttrButtonSprite( (int)EditCardSubAttrFilter.SUB_ATTR_ON_OFF_STATE.ALL_ON );
		} else if( janAttrs.Contains( -1 ) ){
			SetSubAttrButtonSprite( (int)EditCardSubAttrFilter.SUB_ATTR_ON_OFF_STATE.ALL_OFF );
		} else {
			SetSubAttrButtonSprite( (int)EditCardSubAttrFilter.SUB_ATTR_ON_OFF_STATE.PARTIALLY_ON );
		}
	}

	//----------------------------------------
	// ボタンのイベント
	//----------------------------------------
	void onButtonClose() {
		// The sort is applied only here, using the pending m_nowSortType. The completion callback
		// then lets the caller refresh.
		EL_Singleton<EditCardManager>.GetInstance().Sort( this.m_nowSortType );

		if( m_onCompleteSort != null ) {
			m_onCompleteSort();
		}

		// Child dialogs are parented to this dialog's parent rather than to this object.
		// Destroying this gameObject alone would therefore leave them alive, so each is destroyed
		// explicitly first.
		if (m_breedFilterObj != null) {
			Destroy (m_breedFilterObj);
		}

		if (m_exAwakeFilterObj != null) {
			Destroy (m_exAwakeFilterObj);
		}

		if (m_subAttrFilterObj != null) {
			Destroy (m_subAttrFilterObj);
		}

		if (m_skillsFilterTypeObj != null){
			Destroy(m_skillsFilterTypeObj);
		}

		if (m_skillsFilterList != null){
			Destroy(m_skillsFilterList);
		}

		Destroy( this.gameObject );
	}

	private void OnPressSortType( EditCardManager.SortType sortType ) {

		// MAX is rejected because GetSortButton has no button for it. Re-pressing the current type
		// returns before any sound or redraw.
		if(sortType == EditCardManager.SortType.MAX) {
			return;
		}
			
		if( this.m_nowSortType == sortType) {
			return;
		}

		this.m_nowSortType = sortType;

		// ボタンの書き換え
		this.UpdateSpriteSortTypeButton( sortType );
	}

	// ソートタイプ：新規取得順を優先ソートに
	// 補足：新規取得
	void onSortNew() {
		this.OnPressSortType( EditCardManager.SortType.NONE );
	}

	// ソートタイプ：攻撃力を優先ソート
	void onSortAttack() {
		this.OnPressSortType( EditCardManager.SortType.ATK );
	}

	// ソートタイプ：属性を優先ソート
	void onSortElement() {
		this.OnPressSortType( EditCardManager.SortType.ATTR );
	}

	// ソートタイプ：コストを優先ソート
	void onSortCost() {
		this.OnPressSortType( EditCardManager.SortType.COST );
	}

	// ソートタイプ：HPを優先ソート
	void onSortHp() {
		this.OnPressSortType( EditCardManager.SortType.HP );
	}

	// ソートタイプ：レベルを優先ソート
	void onSortLevel() {
		this.OnPressSortType( EditCardManager.SortType.LV );
	}

	// ソートタイプ：お気に入りを優先ソート
	void onSortFavorite() {
		this.OnPressSortType( EditCardManager.SortType.FAVORITE );
	}

	// ソートタイプ：種族を優先ソート
	void onSortRace() {
		this.OnPressSortType( EditCardManager.SortType.RACE );
	}

	// ソートタイプ：レアリティを優先ソート
	void onSortRarity() {
		this.OnPressSortType( EditCardManager.SortType.RARITY );
	}

	// 昇順
	void onSortAscending() {
		// The ascending flag is written to the manager immediately, unlike the sort type, which
		// waits for close. The two direction buttons are always drawn as opposites.
		EL_Singleton<EditCardManager>.GetInstance().SetSortAscending( true );
		SetButtonSprite( m_sortAscendig, true );
		SetButtonSprite( m_sortDescending, false );
	}

	// 降順
	void onSortDescending() {
		EL_Singleton<EditCardManager>.GetInstance().SetSortAscending( false );
		SetButtonSprite( m_sortAscendig, false );
		SetButtonSprite( m_sortDescending, true );
	}

	// 炎有効
	void OnSortAttrFire() {
		OnSortAttr( 0 );
	}

	// 地有効
	void OnSortAttrWater() {
		OnSortAttr( 1 );
	}

	// 雷有効
	void OnSortAttrThunder() {
		OnSortAttr( 2 );
	}

	// 属性有効切替
	void OnSortAttr( int toggleAttr ){
		// Toggles one of the three attribute flags: 0 is fire, 1 is water, 2 is thunder. The
		// switch cases appear out of order but map to the same flags as the three callers.
		int filterMode = EL_Singleton<PlayersStatus>.GetInstance().GetCardFilterMode();
		bool fire;
		bool thunder;
		bool water;
		Utils.AttrToFlags( filterMode, out fire, out thunder, out water );

		switch( toggleAttr ){
			case 0:	fire = !fire; break;
			case 2:	thunder = !thunder; break;
			case 1:	water = !water; break;
		}

		// Re-encodes the flags. A result of -1 or -99999 is refused with a warning, and the stored
		// mode and buttons are left unchanged.
		int newFilterMode = Utils.ToAttr( fire, thunder, water );
		if( newFilterMode == -1 || newFilterMode == -99999 ){
			SortAttrWarningDialog();
		} else {
			EL_Singleton<PlayersStatus>.GetInstance().SetCardFilterMode( newFilterMode );
			RefreshAttrButton();
		}
	}

	void SortAttrWarningDialog(){
		string wTitle = GameString.GetString( "CARD_SOTR_ATTR_DIALOG_WARNING_TITLE" );
		string wMessage = GameString.GetString( "CARD_SOTR_ATTR_DIALOG_WARNING_DESCRIPTION" );

		// The generic dialog prefab is instantiated first and then configured through the
		// DialogManager singleton. It is set to auto-destroy, and its close delegate does nothing.
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.Type.OK, wTitle, wMessage );
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
			(int obj) => { return; }
		);
	}

	// 種族フィルタリング
	void OnSortKindRace() {
		int raceId = EL_Singleton<PlayersStatus>.GetInstance().GetCardKindRaceFilterMode();
		// XOR with 1 flips 0 and 1. For example, 0 becomes 1 and the button is highlighted, while
		// 1 becomes 0 and the highlight clears. A value such as 2 would become 3 and stay
		// unhighlighted.
		raceId ^= 1;
		EL_Singleton<PlayersStatus>.GetInstance().SetCardKindRaceFilterMode( raceId );
		SetButtonSprite( m_sortKindRace, ( raceId == 1 ) );
	}

	// 最終進化フィルタリング
	void OnSortKindFinalEvolution() {
		int feId = EL_Singleton<PlayersStatus>.GetInstance().GetCardKindFinalEvolutionFilterMode();
		feId ^= 1;
		EL_Singleton<PlayersStatus>.GetInstance().SetCardKindFinalEvolutionFilterMode( feId );
		SetButtonSprite( m_sortKindFinalEvolution, ( feId == 1 ) );
	}

	// エターナルフォースフィルタリング
	void OnSortKindAwake() {
		// On first open the prefab is created, its transform is reset, it is attached beside this
		// dialog, and it is given this dialog as its parent for callbacks. Later opens reuse the
		// object with ReOpenInit and reactivate it, since the child hides itself on close.
		if (m_exAwakeFilterObj == null) {
			m_exAwakeFilterObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/EditCard/Common/EditCardExAwakeFilter"));
			Utils.InitTransform( m_exAwakeFilterObj.transform );
			m_exAwakeFilterObj.transform.parent = transform.parent;
			m_exAwakeFilterObj.transform.localPosition = new Vector3( 0f, 0f, BREED_FILTER_DIALOG_Z );
			m_exAwakeFilterObj.GetComponent<EditCardExAwakeFilter>().Initialize( this );
		}
		else {
			m_exAwakeFilterObj.GetComponent<EditCardExAwakeFilter>().ReOpenInit();
			m_exAwakeFilterObj.SetActive(true);
		}
	}

	// ブリードフィルタリング
	void OnSortKindBreed() {
		// Same create-once-then-reuse pattern as the ex-awake filter, for the breed filter dialog.
		if (m_breedFilterObj == null) {
			m_breedFilterObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/EditCard/Common/EditCardBreedFilterDialog"));
			Utils.InitTransform(m_breedFilterObj.transform);
			m_breedFilterObj.transform.parent = transform.parent;
			m_breedFilterObj.transform.localPosition = new Vector3(0f, 0f, BREED_FILTER_DIALOG_Z);
			m_breedFilterObj.GetComponent<EditCardBreedFilterDialog>().Initialize(this);
		}
		else {
			m_breedFilterObj.GetComponent<EditCardBreedFilterDialog>().ReOpenInit();
			m_breedFilterObj.SetActive(true);
		}
	}

	// 副属性フィルタリング
	void OnSortKindSubAttr() {
		// Same create-once-then-reuse pattern for the sub-attribute filter. EditCardSubAttrFilter
		// only deactivates itself on close, which is why SetActive(true) is needed on reopen.
		if (m_subAttrFilterObj == null) {
			m_subAttrFilterObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/EditCard/Common/EditCardSubAttrFilter"));
			Utils.InitTransform(m_subAttrFilterObj.transform);
			m_subAttrFilterObj.transform.parent = transform.parent;
			m_subAttrFilterObj.transform.localPosition = new Vector3(0f, 0f, BREED_FILTER_DIALOG_Z);
			m_subAttrFilterObj.GetComponent<EditCardSubAttrFilter>().Initialize(this);
		}
		else {
			m_subAttrFilterObj.GetComponent<EditCardSubAttrFilter>().ReOpenInit();
			m_subAttrFilterObj.SetActive(true);
		}
	}

	/// <summary>
	/// Only moves the highlight; it does not sort. All sort buttons and the close button are locked
	/// while the sprites are swapped.
	/// </summary>
	private void UpdateSpriteSortTypeButton( EditCardManager.SortType sortType ) {
		GameObject comp = GetSortButton( sortType );

		if( comp == m_curObj ){
			return;
		}

		LockButton(true);

		EL_Singleton<EditCardManager>.GetInstance().PlaySound( EditCardManager.SE.SORT );

		SetButtonSprite( m_curObj, false );
		m_curObj = comp;
		SetButtonSprite( m_curObj, true );

		LockButton(false);
	}

	/// <summary>
	/// Unlike OnPressSortType, this sorts at once and fires the completion callback. Passing force
	/// makes it repeat the sort even when the current button is pressed again.
	/// </summary>
	public void Execute( EditCardManager.SortType type, bool force = false ) {
		GameObject comp = GetSortButton( type );
		if( !force && comp == m_curObj ){
			return;
		}

		LockButton(true);

		EL_Singleton<EditCardManager>.GetInstance().PlaySound( EditCardManager.SE.SORT );
		EL_Singleton<EditCardManager>.GetInstance().Sort( type );

		if( m_onCompleteSort != null ) {
			m_onCompleteSort();
		}

		SetButtonSprite( m_curObj, false );
		m_curObj = comp;
		SetButtonSprite( m_curObj, true );

		LockButton(false);
	}

	/// <summary>
	/// Selected sort buttons use the ok sprite at height 56, and unselected ones use the sort
	/// sprite at height 48.
	/// </summary>
	private void SetButtonSprite( GameObject obj, bool isEnable){
		exSprite comp = (exSprite)obj.GetComponent(typeof(exSprite));
		if( isEnable ){
			comp.SetSprite( comp.atlas, comp.atlas.GetIndexByName( "4_btn_card_ok" ), false );
			comp.height = 56;
		}else{
			comp.SetSprite( comp.atlas, comp.atlas.GetIndexByName( "2_btn_sort" ), false );
			comp.height = 48;
		}
	}

	/// <summary>
	/// Used for the breed button, with the ok sprite when no breed filter is set and the ng sprite
	/// otherwise. It is public so callers outside this class can refresh it.
	/// </summary>
	public void SetBreedButtonSprite( bool isEnable ) {
		exSprite comp = (exSprite)m_sortKindBreed.GetComponent(typeof(exSprite));
		if( isEnable ){
			comp.SetSprite( comp.atlas, comp.atlas.GetIndexByName( "4_btn_card_ok" ), false );
			comp.height = 56;
		}else{
			comp.SetSprite( comp.atlas, comp.atlas.GetIndexByName( "4_btn_card_ng" ), false );
			comp.height = 48;
		}
	}

	public void SetExAwakeButtonSprite( bool isEnable ) {
		exSprite comp = (exSprite)m_sortKindExAwake.GetComponent(typeof(exSprite));
		if( isEnable ){
			comp.SetSprite( comp.atlas, comp.atlas.GetIndexByName( "4_btn_card_ok" ), false );
			comp.height = 56;
		}else{
			comp.SetSprite( comp.atlas, comp.atlas.GetIndexByName( "4_btn_card_ng" ), false );
			comp.height = 48;
		}
	}

	/// <summary>
	/// Three looks for the sub-attribute button: all on uses the ok sprite at 56, all off uses the
	/// plain sort sprite at 48, and partial uses the ng sprite at 48. EditCardSubAttrFilter calls
	/// this on close.
	/// </summary>
	public void SetSubAttrButtonSprite( int subAttrOnOffState ){
		exSprite comp = (exSprite)m_sortKindSubAttr.GetComponent( typeof( exSprite ) );

		if( subAttrOnOffState == (int)EditCardSubAttrFilter.SUB_ATTR_ON_OFF_STATE.ALL_ON ){
			Utils.ReplaceSpriteByName( comp, "4_btn_card_ok", false, true );
			comp.height = 56;
		}else if( subAttrOnOffState == (int)EditCardSubAttrFilter.SUB_ATTR_ON_OFF_STATE.ALL_OFF ){
			Utils.ReplaceSpriteByName( comp, "2_btn_sort", false, true );
			comp.height = 48;
		}else{
			Utils.ReplaceSpriteByName( comp, "4_btn_card_ng", false, true );
			comp.height = 48;
		}
	}

	/// <summary>
	/// Any type not listed, including MAX, falls back to the new-acquisition button.
	/// </summary>
	GameObject GetSortButton( EditCardManager.SortType type ) {
		switch( type ) {
		case EditCardManager.SortType.NONE:		return m_sortNew;
		case EditCardManager.SortType.ATK:		return m_sortAtk;
		case EditCardManager.SortType.ATTR:		return m_sortElem;
		case EditCardManager.SortType.COST:		return m_sortCost;
		case EditCardManager.SortType.HP:		return m_sortHp;
		case EditCardManager.SortType.LV:		return m_sortLv;
		case EditCardManager.SortType.FAVORITE:	return m_sortFav;
		case EditCardManager.SortType.RACE:		return m_sortRace;
		case EditCardManager.SortType.RARITY:	return m_sortRarity;
		}
		return m_sortNew;
	}

	public void LockButton( bool isEnable ){
		// Casts 0 through 8 to SortType to reach the nine sort buttons. A value outside the listed
		// cases resolves to m_sortNew. Passing true disables the buttons, including the close
		// button.
		for( int i = 0; i < 9; i++ ){
			EX2D_Button button = (EX2D_Button)GetSortButton( (EditCardManager.SortType )i ).GetComponent(typeof(EX2D_Button));
			button.ButtonEnable = !isEnable;
		}
		m_dialogClose.ButtonEnable = !isEnable;
	}

	// エディットカードスキルフィルタリング
	void OnSortKindSkill() {
		// When reopening, only ReOpenInit is called. Unlike the other child dialogs,
		// SetActive(true) is not called here.
		if (m_skillsFilterTypeObj != null) {
			m_skillsFilterTypeObj.GetComponent<EditCardSkillFilterDialog>().ReOpenInit();
			return;
		}

		m_skillsFilterTypeObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/EditCard/Common/EditCardSkillFilterDialog"));
		Utils.InitTransform(m_skillsFilterTypeObj.transform);
		m_skillsFilterTypeObj.transform.parent = transform.parent;
		m_skillsFilterTypeObj.transform.localPosition = new Vector3(0f, 0f, BREED_FILTER_DIALOG_Z);
		m_skillsFilterTypeObj.GetComponent<EditCardSkillFilterDialog>().Initialize(this);
	}

	public void OnEditCardSkillFilterDialogClosed(List<int> seletedASList, List<int> seletedSSList){
		// If either list is empty, a warning is shown and nothing is saved. The skill dialog is
		// then left untouched.
		if (seletedASList.Count <= 0 || seletedSSList.Count <= 0){
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo( DialogManager.Type.OK,
				GameString.GetString("CARD_SORT_SKILL_FILTER_WARNING_TITLE"), GameString.GetString("CARD_SORT_SKILL_FILTER_WARNING_TEXT"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
				(int obj) => { return; }
			);
			return;
		}

		List<int> as_list = new List<int>();
		List<int> ss_list = new List<int>();
		// A list of exactly 6 entries is saved as an empty list. For example, six AS ids are saved
		// as [], while three are saved as given.
		if (seletedASList.Count != 6) {
			as_list = seletedASList;
		}
		if (seletedSSList.Count != 6) {
			ss_list = seletedSSList;
		}
		EL_Singleton<EditCardManager>.GetInstance().SaveSeletedInfo(as_list, ss_list);

		SetSkillButtonSprite();

		if (m_skillsFilterTypeObj != null){
			EditCardSkillFilterDialog efd = m_skillsFilterTypeObj.GetComponent<EditCardSkillFilterDialog>();
			if (efd != null){
				efd.DisableDialog(false);
			}
		}
	}

	// 追加情報欄実装で削除してしまったので、再実装するまではダミーで数字埋め
	public List<string> createDummyData(string skillname){
		// Returns a new list with skillname repeated three times, so "X" gives ["X", "X", "X"].
		List<string> ret = new List<string>();
		for (int i =0;i<3;i++){
			ret.Add(skillname);
		}
		return ret;
	}

	public void OpenDetailSkillList(EditCardManager.SkillFilterKind skillKind){
		// An existing skill list is reused after DisableDialog(true). Otherwise a new list is
		// created and initialized from the AS and SS lists saved in EditCardManager, which is
		// skipped if the manager is null.
		if (m_skillsFilterList != null){
			EditCardSkillFilterList efl = m_skillsFilterList.GetComponent<EditCardSkillFilterList>();
			if (efl != null){
				efl.DisableDialog(true);
			}
		}else{
			m_skillsFilterList = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/EditCard/Common/EditCardSkillFilterList"));
			Utils.InitTransform(m_skillsFilterList.transform);
			m_skillsFilterList.transform.parent = transform.parent;
			m_skillsFilterList.transform.localPosition = new Vector3(0f, 0f, BREED_FILTER_DIALOG_Z);
			
			EditCardManager ecm = EL_Singleton<EditCardManager>.GetInstance();
			
			if(ecm != null) {
				// ASリストとSSリストは保存してある情報を基にする
				m_skillsFilterList.GetComponent<EditCardSkillFilterList>().Initialize(this, ecm.GetASList(), ecm.GetSSList());
			}
		}

		// DisableDialog(false) is called on the skill type dialog before the list's first view is
		// set for skillKind.
		if (m_skillsFilterTypeObj != null){
			EditCardSkillFilterDialog efd = m_skillsFilterTypeObj.GetComponent<EditCardSkillFilterDialog>();
			if (efd != null){
				efd.DisableDialog(false);
			}
		}

		m_skillsFilterList.GetComponent<EditCardSkillFilterList>().SetFirstView(skillKind);
	}

	public void ClosedSkillList(){
		// Calls DisableDialog(false) on the skill list, then re-runs ReOpenInit on the skill type
		// dialog if it exists.
		if (m_skillsFilterList != null){
			EditCardSkillFilterList efl = m_skillsFilterList.GetComponent<EditCardSkillFilterList>();
			if (efl != null){
				efl.DisableDialog(false);
			}
		}
		if (m_skillsFilterTypeObj != null){
			m_skillsFilterTypeObj.GetComponent<EditCardSkillFilterDialog>().ReOpenInit();
		}
	}

	private void SetSkillButtonSprite(){
		// Returns quietly if the button has no exSprite. Both the ok and ng looks use height 56
		// here, unlike the other filter buttons.
		exSprite comp = (exSprite)m_sortKindSkill.GetComponent(typeof(exSprite));
		if (comp == null){
			return;
		}

		if (EL_Singleton<EditCardManager>.GetInstance().GetIsAllSelected()){
			comp.SetSprite( comp.atlas, comp.atlas.GetIndexByName( "4_btn_card_ok" ), false );
			comp.height = 56;
		}else{
			comp.SetSprite( comp.atlas, comp.atlas.GetIndexByName( "4_btn_card_ng" ), false );
			comp.height = 56;
		}
	}
}
