/*
 * Shows a paged list of reward entries, switching between two lists (achieved and
 * not-yet-achieved), with slide animations between pages and a card detail view when a card entry
 * is tapped. A subclass supplies the row prefab; initialize builds the rows, fills page 0 with
 * caller-supplied icons and optionally plays an opening scale animation. Each page change first
 * downloads that page's icons through NetworkRequestManager, and the completion callback then runs
 * the slide-out, refill and slide-in steps. m_isButtonLock is set by each input handler and
 * cleared only when the animation, load, dialog or status view finishes, so only one operation
 * runs at a time.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class AbstractRewardWindow : MonoBehaviour {
	
	/// <summary>
	/// Both eases are handed to iTween; disappearPage reads the appear ease and appearPage reads
	/// the disappear ease.
	/// </summary>
	[SerializeField] private iTween.EaseType			m_pageAppearEase		  = iTween.EaseType.linear;
	[SerializeField] private iTween.EaseType			m_pageDisappearEase		  = iTween.EaseType.linear;
	private const int LIST_NUM = 5;
	private const float LIST_MOVE_TIME = 0.2f;
	/// <summary>
	/// Local x the list slides to when leaving the screen; the opposite side is where the new page
	/// enters from.
	/// </summary>
	private const float LIST_OUT_RIGHT = 800.0f;
	private const float LIST_OUT_LEFT = -800.0f;
	[SerializeField]
	private GameObject			    m_scaleObject = null;
	[SerializeField]
	protected GameObject			m_listCtrl = null;
	[SerializeField]
	protected GameObject			m_checkButton = null;
	[SerializeField]
	private SysFontText			 	m_pageText = null;
	[SerializeField]
	private exSpriteFont 			m_getCountText = null;
	[SerializeField]
	private exSpriteFont 			m_notFoundText = null;
	[SerializeField]
	private GameObject              m_pageArrowRight = null;
	[SerializeField]
	private GameObject              m_pageArrowEnd = null;
	[SerializeField]
	private GameObject              m_pageArrowLeft = null;
	[SerializeField]
	private GameObject              m_pageArrowTop = null;
	[SerializeField]
	protected GameObject m_incompButton = null;
	[SerializeField]
	protected GameObject m_compButton = null;
	
	/// <summary>
	/// One row object per slot on a page, reused for every page; slot i is positioned at y = -i *
	/// ListItemSpace.
	/// </summary>
	protected List<AbstractRewardListItem> m_rewardList = new List<AbstractRewardListItem>();
	
	protected List<RewardData> 		m_rewardCompData   = null;
	protected List<RewardData>		m_rewardIncompData = null;
	
	protected System.Action 	    m_loadTexAction    = null;
	
	/// <summary>
	/// One reward entry. Its icon comes from the first of m_cardData, m_rewardImage or shoutImage
	/// that is set; with none of them the row is shown without an icon.
	/// </summary>
	public class RewardData
	{
		public bool  m_isAchieve;
		public int   m_rewardNum;
		public string m_rewardMainText;
		public string m_rewardSubText;
		public string m_rewardImage;
		
		public CardData m_cardData;
		public Consts.PRESENT_TYPE m_type;

        public string shoutName;
        public string shoutImage;
        public string rewardName;

		public bool HasImage() {
			return !string.IsNullOrEmpty( m_rewardImage );
		}

		public bool HasShoutImage() {
			return !string.IsNullOrEmpty( shoutImage );
		}
	};
	
	private GameObject m_statusObj = null;
	private cardStatusView m_statusView = null;
	
	protected bool m_isButtonLock = false;
	private int    m_curPage     = 0;
	protected int    m_nextPage    = 0;
	protected int    m_maxPage     = 0;
	/// <summary>
	/// Large card textures for the status view, filled by loadCardImageComplete and released to
	/// null once the view is built.
	/// </summary>
	private Texture2D[]	  m_statusTex    = null;
	private CardData	  m_statusCardData  = null;
	/// <summary>
	/// m_prevTex holds the icon set replaced by the latest load and is destroyed at the start of
	/// the next load, so the icons on screen stay alive while new ones download.
	/// </summary>
	private Texture2D[]   m_prevTex      = null;
	protected Texture2D[] m_curTex      = null;
	
	private System.Action<bool> m_iconListDisp    = null;
	private System.Action       m_onClose         = null;
	protected bool              m_isSwipeConfigPush = false;
	
	private List<string> m_texturePath = new List<string>();
	
	protected virtual float ListItemSpace { get { return 90f; } }
	protected virtual int ListNumPerPage { get { return LIST_NUM; } }
	
	
	protected bool m_isDrawIncomplete = true;
	
	protected virtual string GetCompDataEmptyMessage() { return GameString.GetString( "COLLECT_REWARD_COMPLETE_NONE" ); }
	protected virtual string GetIncompDataEmptyMessage() { return GameString.GetString( "COLLECT_REWARD_INCOMPLETE_NONE" ); }

	private void Start(){
	}

	/// <summary>
	/// Pops the swipe configuration only if this window pushed it and OnButtonClose has not already
	/// popped it, keeping push and pop paired.
	/// </summary>
	protected virtual void OnDestroy(){
		if( m_isSwipeConfigPush ){
			EL_Singleton<EX2D_SwipeController>.GetInstance().PopConfig();
			m_isSwipeConfigPush = false;
		}
	}
	
	/// <summary>
	/// Must run before any paging: it stores both lists, builds the rows and shows page 0 of the
	/// incomplete list. _iconTexList must hold one texture per entry with an icon on that first
	/// page, in list order, as setRewardList indexes it that way.
	/// </summary>
	public void initialize( int correctTotalNum, Texture2D[] _iconTexList, List<RewardData> _compData, List<RewardData> _incompData , bool withScaleAnim = true ){
		
		if( !m_isSwipeConfigPush ){
			EL_Singleton<EX2D_SwipeController>.GetInstance().PushConfig();
			m_isSwipeConfigPush = true;
		}
		
		m_rewardCompData   = _compData;
		m_rewardIncompData = _incompData;
		
		
		m_isDrawIncomplete = true;
		
		if( m_getCountText != null ){			
			m_getCountText.text = correctTotalNum.ToString();
		}
		
		
		CreateRewardListItem();
		
		m_curTex = _iconTexList;
		
		setTopPage();
		
		if( withScaleAnim ){
			InitScaleAnim();
		}else{
			onAppearComplete();
		}
	}

	public void SetOnClose( System.Action onClose ){
		m_onClose = onClose;
	}
	
	private void onAppearComplete(){
		if( m_iconListDisp != null ){
			m_iconListDisp.Invoke(false);
		}
	}
	
	public void setIconDispDelegate( System.Action<bool> _delegate ){
		m_iconListDisp = _delegate;
	}
	
	/// <summary>
	/// Completion step for both initialize and changePage: resets to page 0, refills the rows,
	/// shows the empty-list message when the active list has no entries, and unlocks input.
	/// </summary>
	protected void setTopPage(){
		m_curPage = 0;
		setPageText();
		setRewardList(0);
		
		if( m_isDrawIncomplete ){
			if( m_rewardIncompData.Count <= 0 ){
				m_notFoundText.gameObject.SetActive(true);
				m_notFoundText.text = GetIncompDataEmptyMessage();
				m_notFoundText.Commit();
			}else{
				m_notFoundText.gameObject.SetActive(false);
			}
		}else{
			if( m_rewardCompData.Count <= 0 ){
				m_notFoundText.gameObject.SetActive(true);
				m_notFoundText.text = GetCompDataEmptyMessage();
				m_notFoundText.Commit();
			}else{
				m_notFoundText.gameObject.SetActive(false);
			}
		}
		
		
		m_isButtonLock = false;
	}
	
	/// <summary>
	/// Page arrows appear only where a move is possible; e.g. on page 1 of 3 only the right and end
	/// arrows show.
	/// </summary>
	private void setPageText(){
		SetMaxPage();
		
		m_pageText.Text = string.Format("{0}/{1}", m_curPage+1, m_maxPage);
		
		m_pageArrowRight.SetActive( m_curPage+1 < m_maxPage );
		m_pageArrowLeft.SetActive ( m_curPage > 0 );
		m_pageArrowEnd.SetActive( m_curPage+1 < m_maxPage );
		m_pageArrowTop.SetActive( m_curPage > 0 );
	}
	/// <summary>
	/// Integer division rounds down, so 12 entries at 5 per page give 11/5+1 = 3 pages, and an
	/// empty list gives (-1)/5+1 = 1, keeping "1/1" on screen.
	/// </summary>
	public virtual void SetMaxPage()
	{		
		List<RewardData> currList = (m_isDrawIncomplete == false ) ? m_rewardCompData : m_rewardIncompData;
		m_maxPage = ( currList.Count - 1 ) / ListNumPerPage + 1;
	}
	
	/// <summary>
	/// Swipe is disabled here and re-enabled in appearPageComplete; the slide only starts after the
	/// new page's icons arrive.
	/// </summary>
	private void pageMove(int curPage, int nextPage){			
		
		m_nextPage = nextPage;
		
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( false, gameObject );
		
		loadRewardIcon( m_nextPage, pageMoveAction );
		
		
	}
	public virtual void pageMoveAction()
	{
		disappearPage( "disappearPageComplete" );
	}
	
	/// <summary>
	/// oncomplete is a method name that iTween calls on gameObject, so renaming the completion
	/// methods breaks the chain silently. Moving to a lower or equal page slides the list right,
	/// otherwise left.
	/// </summary>
	private void disappearPage(string complete){
		
		iTween.MoveTo(m_listCtrl, iTween.Hash("x", (m_curPage >= m_nextPage) ? LIST_OUT_RIGHT : LIST_OUT_LEFT, 
		                                                                                                       "islocal", true, 
		                                                                                                       "time", LIST_MOVE_TIME,
		                                                                                                       "oncomplete", complete, "oncompletetarget", gameObject,
		                                                                                                       "easeType", m_pageAppearEase ));
		
	}
	
	private void appearPage(string complete){
		iTween.MoveTo(m_listCtrl, iTween.Hash("x", 0.0f, "islocal", true, 
		                                      "time", LIST_MOVE_TIME,
		                                      "oncomplete", complete, "oncompletetarget", gameObject,
		                                      "easeType", m_pageDisappearEase ));
	}
	/// <summary>
	/// Fills the rows while they are off screen, then jumps the list to the opposite edge so the
	/// new page enters from the side the old one did not leave by.
	/// </summary>
	protected void disappearPageComplete(){
		setRewardList( m_nextPage );
		m_listCtrl.transform.localPosition = new Vector3((m_curPage >= m_nextPage) ? LIST_OUT_LEFT : LIST_OUT_RIGHT, m_listCtrl.transform.localPosition.y, m_listCtrl.transform.localPosition.z);
		
		appearPage("appearPageComplete");
	}
	
	/// <summary>
	/// The page counter is not reset until setTopPage runs after the icon load, so the old list
	/// stays visible during the download.
	/// </summary>
	protected void changePage( bool isIncomplete ){
		
		m_isDrawIncomplete = isIncomplete;

		m_nextPage = 0;
		
		loadRewardIcon( m_nextPage, setTopPage );
	}
	
	/// <summary>
	/// m_curPage changes only here, after the slide finishes, so disappearPage and
	/// disappearPageComplete still see the old page when picking directions.
	/// </summary>
	protected void appearPageComplete(){
		m_curPage = m_nextPage;
		setPageText();
		
		m_isButtonLock = false;
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( true, gameObject );
	}
	
	/// <summary>
	/// TexIndexCount advances only for entries that have an icon, matching the order loadRewardIcon
	/// requested them; e.g. if only rows 0 and 2 have icons, row 2 gets m_curTex[1].
	/// </summary>
	public virtual void setRewardList( int pageNo ){
		
		List<RewardData>  currList = (m_isDrawIncomplete == false ) ? m_rewardCompData : m_rewardIncompData;
		int listCount = 0;
		int TexIndexCount = 0;
		
		int offset =pageNo * ListNumPerPage;
		for( int i=0; i<ListNumPerPage; i++ ){
			if( offset + i < currList.Count ){
				
				RewardData rdata = currList[offset + i]; 
				
				if( rdata.m_cardData != null || rdata.HasImage() || rdata.HasShoutImage() ){
					m_rewardList[i].gameObject.SetActive( true );
					m_rewardList[i].SetData( rdata, m_curTex[TexIndexCount] );
					TexIndexCount++;
				}else{
					m_rewardList[i].gameObject.SetActive( true );
					m_rewardList[i].SetData( rdata, null );
				}
				listCount++;
			}else{
				m_rewardList[i].gameObject.SetActive( false );
			}
		}
		
		SetSwipeController(listCount);
	}

	/// <summary>
	/// The swipe range grows only when a page holds more rows than ListNum fit: e.g. 7 rows,
	/// ListNum 5, spacing 90 gives a maximum y of 2*90+120 = 300. Otherwise minimum and maximum are
	/// both ListPositionY.
	/// </summary>
	protected void SetSwipeController(int itemCount)
	{
		EX2D_SwipeController.SwipeInfo info = new EX2D_SwipeController.SwipeInfo();
		info.target = m_listCtrl;
		info.pos_min = new Vector2(0, ListPositionY);
		info.pos_max = new Vector2(0, Math.Max(ListPositionY, (itemCount - ListNum) * ListItemSpace + ListPositionY));
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo( info );
		m_listCtrl.transform.localPosition = new Vector3(0, ListPositionY, 0);
	}


	// カードリストデータのロード
	public virtual void loadRewardIcon(int pageNo, System.Action _act){
		
		// Builds the request paths with the same priority and skip rules as setRewardList, so the
		// returned texture array lines up with the rows that show icons.
		List<RewardData>  currList = (m_isDrawIncomplete == false ) ? m_rewardCompData : m_rewardIncompData;
		
		int offset = pageNo * ListNumPerPage;
		List<string> reqPath = new List<string>();
		m_loadTexAction = _act;
		for( int i=0; i<ListNumPerPage; i++ ){
			if( offset + i >= currList.Count )		break;
			
			if( currList[offset + i].m_cardData != null ){
				reqPath.Add( Utils.GetCardIconPath(currList[offset + i].m_cardData.smallImg) );
			}else if( currList[offset + i].HasImage() ){
				reqPath.Add( Utils.GetMissionRewardIconPath(currList[offset + i].m_rewardImage) );
			}else if( currList[offset + i].HasShoutImage() ){
				reqPath.Add( Utils.GetStampShoutImagePath(currList[offset + i].shoutImage) );
			}
		}
		
		releaseOldTexture ();
		
		if( reqPath.Count > 0 )
		{
			// When the page has no icons the completion runs at once with a null array, so
			// m_curTex becomes null and no row reads it.
			NetworkRequestManager.GetInstance().requestImagesByPath(reqPath, loadRewardIconComplete, 0, false);
		}else{
			loadRewardIconComplete( 0, null );
		}
	}

	/// <summary>
	/// Frees only the textures held in m_prevTex, then asks the atlas manager and Unity to unload
	/// assets no longer referenced.
	/// </summary>
	protected void releaseOldTexture()
	{
		if( m_prevTex != null ){
			Utils.DestroyTexture(ref m_prevTex);
			AtlasBundleManager bundleManager = EL_Singleton<AtlasBundleManager> .GetInstance();
			if (bundleManager != null)
				bundleManager.DestroyAtlasTextureHavingNoReferenceCount();
			Resources.UnloadUnusedAssets();
		}
	}
	
	/// <summary>
	/// On failure m_loadTexAction is kept, so a retry reloads m_nextPage and then runs the same
	/// continuation. On success the action is cleared before a later load can set it again.
	/// </summary>
	protected void loadRewardIconComplete(int result, Texture2D[] texList){
		if( result < 0 )
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NetworkErrorDialogTimeoutType.DIALOG_ONLY_CANCEL, result, (int _result)=>{
				if( _result == DialogManager.NetworkErrorDialogResult.RETRY )
				{
					loadRewardIcon( m_nextPage, m_loadTexAction);
				}else{
					m_isButtonLock = false;
				}
			});
			return;
		}
		
		m_prevTex = m_curTex;
		m_curTex = texList;
		
		if( m_loadTexAction != null ){
			m_loadTexAction();
			m_loadTexAction = null;
		}
	}
	
	/// <summary>
	/// Moves the check mark next to the chosen tab button before loading that list's first page.
	/// </summary>
	public virtual void OnChangeCompList( EX2D_Button button ){
		if(m_isButtonLock){ return; }
		m_isButtonLock = true;
		
		m_checkButton.transform.localPosition = new Vector3(m_compButton.transform.localPosition.x - 70, m_checkButton.transform.localPosition.y, m_checkButton.transform.localPosition.z);
		
		changePage(false);
	}
	
	public virtual void OnChangeIncompList( EX2D_Button button ){
		if(m_isButtonLock){ return; }
		m_isButtonLock = true;
		
		m_checkButton.transform.localPosition = new Vector3(m_incompButton.transform.localPosition.x - 70, m_checkButton.transform.localPosition.y, m_checkButton.transform.localPosition.z);
		
		changePage(true);
	}
	
	public virtual void OnNextPage( EX2D_Button button ){
		if(m_isButtonLock){ return; }
		if( m_curPage >= m_maxPage ){ return; }
		m_isButtonLock = true;
		pageMove( m_curPage, m_curPage+1 );
	}
	
	public virtual void OnPrevPage( EX2D_Button button ){
		if(m_isButtonLock){ return; }
		if( m_curPage <= 0 ){ return; }
		m_isButtonLock = true;
		pageMove( m_curPage, m_curPage-1 );
	}
	
	public virtual void OnEndPage( EX2D_Button button ){
		if(m_isButtonLock){ return; }
		if( m_curPage >= m_maxPage ){ return; }
		m_isButtonLock = true;
		pageMove( m_curPage, m_maxPage-1 );
	}
	
	public virtual void OnTopPage( EX2D_Button button ){
		if(m_isButtonLock){ return; }
		if( m_curPage <= 0 ){ return; }
		m_isButtonLock = true;
		pageMove( m_curPage, 0 );
	}
	
	protected void OnPressedRewardCard( CardData data ){
		if(m_isButtonLock){ return; }
		m_isButtonLock = true;
		
		m_statusCardData  = data;
		
		// Cards at rarity 9 or above take their middle image from the extra image path; the second
		// texture is always the big image, giving a two-texture array for the status view.
		if( data.rarity >= 9 ){
			m_texturePath.Add( Cards.GetExtraImagePath( data.middleImg ) );
		}else{
			m_texturePath.Add( Utils.GetBigCardImagePath(data.middleImg) );
		}
		
		m_texturePath.Add( Cards.GetBigImagePath((Consts.RARITY)data.rarity, data.bigImg) );		
		
		loadCardImage();
	}
	
	/// <summary>
	/// Runs after the card textures arrive. The view is parented to this window in front of the
	/// list, and its legend event is unsubscribed again in OnCardStatusViewCloseComplete.
	/// </summary>
	public virtual void bootCardStatusView(){

		CardData currData = m_statusCardData;

		SetupInfo setupInfo = new SetupInfo( currData );
		setupInfo.SetLvAsOne();
		setupInfo.SetImages( m_statusTex, currData.rarity );

		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( false, gameObject );
		
		m_statusObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
		m_statusObj.transform.parent = gameObject.transform;
		m_statusObj.transform.localPosition = new Vector3(0, 0, -80f);
		m_statusObj.transform.localScale = Vector3.one;
		m_statusView = m_statusObj.GetComponent<cardStatusView>();
		if( m_statusView != null ) {
			m_statusView.Setup( setupInfo ,new cardStatusView.OnCloseCompleteDelegate(OnCardStatusViewCloseComplete), cardStatusView.TYPE.PICTBOOK, null);
			m_statusView.OnLegendActive += OnTapLegendButton;
		}
		
		// Clearing the path list here stops the next card tap from appending to the previous
		// card's paths.
		m_statusTex      = null;
		m_texturePath.Clear ();
	}
	
	private void loadCardImage(){
		NetworkRequestManager.GetInstance().requestImagesByPath(m_texturePath.ToArray(), loadCardImageComplete, 0, false);
	}
	
	/// <summary>
	/// Retry resends the same m_texturePath; cancel clears it and unlocks input so another card can
	/// be chosen.
	/// </summary>
	private void loadCardImageComplete(int result, Texture2D[] texList){
		if( result < 0 )
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.NetworkErrorDialogTimeoutType.DIALOG_ONLY_CANCEL, result, (int _result)=>{
				if( _result == DialogManager.NetworkErrorDialogResult.RETRY )
				{
					loadCardImage();
				}else{
					m_texturePath.Clear();
					m_isButtonLock = false;
				}
			});
			return;
		}
		
		m_statusTex      = texList;
		
		bootCardStatusView();
	}
	
	/// <summary>
	/// Destroys the status view and restores list input that bootCardStatusView disabled.
	/// </summary>
	public virtual void OnCardStatusViewCloseComplete( int result ){
		Destroy(m_statusObj);
		if( m_statusView != null ){
			m_statusView.OnLegendActive -= OnTapLegendButton;
			m_statusView = null;
		}
		
		m_isButtonLock = false;
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( true, gameObject );
	}
	
	/// <summary>
	/// Ignored while any network request is running. The lock is left set and both callbacks are
	/// cleared after one call, so a second close does nothing.
	/// </summary>
	private void OnButtonClose(EX2D_Button button){
		if( NetworkRequestManager.GetInstance().isConnecting() ) return;
		if(m_isButtonLock){ return; }
		if( m_isSwipeConfigPush ){
			EL_Singleton<EX2D_SwipeController>.GetInstance().PopConfig();
			m_isSwipeConfigPush = false;
		}
		m_isButtonLock = true;
		if( m_iconListDisp != null ){
			// m_isButtonLock is true at this point, so the icon-list callback receives true here,
			// while onAppearComplete passes false.
			m_iconListDisp.Invoke( m_isButtonLock );
			m_iconListDisp = null ;
		}
		if( m_onClose != null ){
			m_onClose.Invoke();
			m_onClose = null;
		}
	}
	
	public virtual void OnPressedPageChangeDialog(EX2D_Button button){
		BootPageChangeDialog();
	}
	
	/// <summary>
	/// The dialog works in 1-based page numbers; figureMax is the digit count of the last page,
	/// e.g. 12 pages gives 2.
	/// </summary>
	public virtual void BootPageChangeDialog(){
		PageChangeDialog changeDialog = ((GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/System/PageChangeDialog" ) )).GetComponent<PageChangeDialog>();
		changeDialog.transform.parent = transform;
		changeDialog.transform.localPosition = new Vector3(0, 0, -100);
		changeDialog.transform.localScale = Vector3.one;
		
		PageChangeDialog.InitData data = new PageChangeDialog.InitData();
		data.curPage     = m_curPage+1;
		data.figureMax   = m_maxPage.ToString().Length;
		data.pageMax     = m_maxPage;
		data.pageMin     = 1;
		data.isAutoClose = true;
		
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( false, gameObject );
		
		changeDialog.Initialize(data, delegate(PageChangeDialog.Result _result, int _num) {
			// The entered number is converted to 0-based and clamped, e.g. 15 with 12 pages
			// becomes page 11; picking the current page moves nothing.
			int page = Mathf.Clamp(_num - 1, 0, m_maxPage - 1);
			
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( true, gameObject );
			
			if(_result == PageChangeDialog.Result.CLOSE && page != m_curPage) {
				pageMove(m_curPage, page);
			}
		});
	}

	protected abstract GameObject InstantiateRewardListItem();

	/// <summary>
	/// Creates rows only for slots not yet filled, so calling initialize again reuses the existing
	/// rows; each row reports taps to OnPressedRewardCard.
	/// </summary>
	private void CreateRewardListItem()
	{
		for( int i=0; i<ListNumPerPage; ++i )
		{
			if( i < m_rewardList.Count && m_rewardList[i] != null ) continue;
			
			var item = this.InstantiateRewardListItem();
			
			var tf = item.transform;
			tf.parent = m_listCtrl.transform;
			tf.localPosition = new Vector3( 0.0f, i * -ListItemSpace, -10f );
			tf.localScale = Vector3.one;
			
			var obj = item.GetComponent<AbstractRewardListItem>();
			obj.setPressedAction( OnPressedRewardCard );
			
			m_rewardList.Add( obj );
		}
	}
	
	/// <summary>
	/// Grows the panel's y scale from 0 to 1 over LIST_MOVE_TIME, then calls onAppearComplete by
	/// name on this object.
	/// </summary>
	private void InitScaleAnim(){
		
		if( m_scaleObject == null ){ return; }
		
		m_scaleObject.transform.localScale = new Vector3(1,0,1);
		
		iTween.ScaleTo(m_scaleObject, iTween.Hash("y", 1.0f,
		                                          "islocal", true, 
		                                          "time", LIST_MOVE_TIME,
		                                          "oncomplete", "onAppearComplete", "oncompletetarget", gameObject,
		                                          "easeType", iTween.EaseType.linear ));
		
	}
	
	
	private const float MISSION_CHECKMARK_POS_X_OFFSET = 46f;

	/// <summary>
	/// Places the check mark a fixed distance left of whichever tab button matches the shown list.
	/// </summary>
	protected void SetMissionCheckMarkIconPos(bool isCompList){
		if( m_checkButton == null ){ return; }
		
		float posX;
		
		if( isCompList ){
			posX = m_compButton.transform.localPosition.x;
		}else{
			posX = m_incompButton.transform.localPosition.x;
		}
		
		m_checkButton.transform.localPosition = new Vector3( posX - MISSION_CHECKMARK_POS_X_OFFSET, m_checkButton.transform.localPosition.y , m_checkButton.transform.localPosition.z );
	}

	protected virtual float ListPositionY { get { return 120; } }	
	protected virtual int ListNum { get { return LIST_NUM; } }

	/// <summary>
	/// Passes the legend toggle to each of the three managers that currently has an instance.
	/// </summary>
	protected virtual void OnTapLegendButton(bool _isLegend)
	{
		if( EL_Singleton<AreaManager>.GetInstance() != null ) EL_Singleton<AreaManager>.I.OnTapLegendButton( _isLegend );
		if( EL_Singleton<WorldManager>.GetInstance() != null ) EL_Singleton<WorldManager>.I.OnTapLegendButton( _isLegend );
		if( EL_Singleton<EventPortalManager>.GetInstance() != null ) EL_Singleton<EventPortalManager>.I.OnTapLegendButton( _isLegend );
	}
}
