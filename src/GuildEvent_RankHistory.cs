/*
 * Shows a paged list of past event rankings, up to ten rows per page, with an error message, page
 * arrows and a back button. initialize builds the rows and starts a chain of callbacks: the
 * history page request, then banner images, then team logos, each completion calling the next
 * until the DelegateLoadComplete given to requestLoad runs. That callback either starts the first
 * display or slides the old rows out and the new ones in. m_state gates new loads, and
 * m_touchBlock together with the swipe controller keeps input off until each slide has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildEventRankHistory : MonoBehaviour
{
	/// <summary>
	/// Chooses where OnPressedBack leads; it is set once by initialize.
	/// </summary>
	public enum BackButtonType
	{
		MAIN_MENU,
		RANKING,
		PVN_OLY_RANKING,
		PVN_MUSOU_RANKING_PAGE,
	}
	
	public delegate void DelegateLoadComplete( bool isSuccess );
	private delegate void DelegateLoadHistoryComplete();
	private delegate void DelegateLoadImageComplete();
	private delegate void DelegateObjectMoveComplete();
	private delegate void ReqMoveObj( GameObject obj,bool lr,bool isDelegate );
	
	[SerializeField]
	private EX2D_Button		m_backButton;
	[SerializeField]
	private EX2D_Button		m_arrowRButton;
	[SerializeField]
	private EX2D_Button		m_arrowLButton;
	[SerializeField]
	private SysFontText		m_pageText;
	[SerializeField]
	private GameObject		m_transCtrl;
	[SerializeField]
	private exSpriteFont	m_errorText;
	
	/// <summary>
	/// Row views are reused for every page; row i always shows m_historyData[i] with
	/// m_bannerImages[i].
	/// </summary>
	private GuildEventRankHistoryObj[]	m_historyObj = new GuildEventRankHistoryObj[OBJ_MAX];
	/// <summary>
	/// Caller's completion for the whole chain of history, banners and logos; it is also called
	/// with false when the user declines a retry after a network error.
	/// </summary>
	private DelegateLoadComplete		m_delegateLoadComplete = null;
	private DelegateLoadImageComplete	m_delegateLoadImageComplete = null;
	private DelegateLoadHistoryComplete m_delegateLoadHistoryComplete = null;
	private DelegateObjectMoveComplete	m_delegateObjMoveComplete = null;
	private Action						m_delegateLoadTeamImageComplete = null;
	private State						m_state = State.INIT;
	private BackButtonType				m_backButtonType = BackButtonType.MAIN_MENU;
	/// <summary>
	/// True while a load or slide is running; the button handlers ignore presses while it is set.
	/// </summary>
	private bool						m_touchBlock = false;
	private int							m_loadPage;
	private int							m_loadNum;
	private float						m_baseSwipePosY;
	private int							m_maxPage;
	private int							m_curPage;
	/// <summary>
	/// Page step and slide direction are kept from pageMove until the old rows have left, since
	/// m_curPage only changes in pageDisappearComplete.
	/// </summary>
	private int							m_addPage;
	private bool						m_moveRight;
	private string[]					m_bannerPath;
	private Texture2D[]					m_bannerImages;
	private List<PvnEventHistoryData>	m_historyData;
	/// <summary>
	/// Row count of the page shown before the latest load, so that exactly those rows are slid out.
	/// </summary>
	private int							m_prevCount;
	// team logoの読み込み後、Assetに残っていても、次の履歴を読み込んだタイミングで削除します
	private List<string>				m_teamLogoPathList = new List<string>();
	/// <summary>
	/// Team logo textures keyed by olyInfo.teamLogoImg, shared by every row with the same key; they
	/// are destroyed in OnDestroy or when a page has no history.
	/// </summary>
	private Dictionary<string, Texture2D>	m_teamLogoDict = new Dictionary<string, Texture2D>();

	/// <summary>
	/// Rows per page and per request; also the divisor for m_maxPage.
	/// </summary>
	static readonly int OBJ_MAX = 10;
	static readonly float	OBJ_BASE_Y = 200.0f;
	/// <summary>
	/// Vertical spacing between rows, also used for the scroll height in setupHistoryData.
	/// </summary>
	static readonly float	OBJ_OFFSET_Y = 144.0f;
	static readonly float	OBJ_MOVE_TIME = 0.2f;

	/// <summary>
	/// The message text is set while the object is active, then hidden until delegateLoadHistory
	/// shows it for a disabled history.
	/// </summary>
	private void Awake()
	{
		this.m_errorText.gameObject.SetActive( true );
		this.m_errorText.text = GameString.GetString( "PVN_EV_RANKING_DOWN_MESSAGE" );
		this.m_errorText.gameObject.SetActive( false );
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Textures held by this screen are released with it.
	/// </summary>
	void OnDestroy()
	{
		// banner image
		Utils.DestroyTexture( ref this.m_bannerImages );
		// teamlogo image
		foreach( KeyValuePair<string, Texture2D> item in this.m_teamLogoDict ) {
			GameObject.Destroy(item.Value);
		}
		this.m_teamLogoDict.Clear();
	}
	
	public bool isLoading()
	{
		return ( this.m_state == State.LOAD );
	}
	
	public bool isError()
	{
		return ( this.m_state == State.ERROR );
	}
	
	/// <summary>
	/// Must run before any load: it records the scroll container's rest height and creates the
	/// OBJ_MAX rows under it. Row i sits OBJ_OFFSET_Y below row i-1 and is raised by OBJ_BASE_Y, so
	/// row 2 ends up 200-288 = -88 from the prefab's own y. setPosLR(true) parks each row 1000
	/// units to the right until it slides in, and touch stays blocked until the first slide-in
	/// finishes.
	/// </summary>
	public void initialize( BackButtonType backButtonType )
	{
		this.m_backButtonType = backButtonType;
		this.m_state = State.INIT;
		this.m_curPage = 1;
		this.m_baseSwipePosY = this.m_transCtrl.transform.localPosition.y;
		
		this.setPageButton( false );
		this.m_touchBlock = true;
		// Create Ojbect
		for( int countObj=0;countObj<OBJ_MAX;++countObj ) {
			GameObject tmpObj = (GameObject) GameObject.Instantiate( Resources.Load("Prefabs/Guild/GuildEventHistoryObj") );
			this.m_historyObj[ countObj ] = (GuildEventRankHistoryObj) tmpObj.GetComponent( typeof(GuildEventRankHistoryObj) );
			Vector3 tmpPos = this.m_historyObj[ countObj ].transform.localPosition;
			tmpObj.transform.parent = this.m_transCtrl.gameObject.transform;
			this.m_historyObj[ countObj ].transform.localPosition = new Vector3( tmpPos.x,tmpPos.y-OBJ_OFFSET_Y*countObj+OBJ_BASE_Y,tmpPos.z );
			this.m_historyObj[ countObj ].setPosLR( true );
		}
		this.requestLoad( 1,delegateLocalRequestPage );
	}
	
	/// <summary>
	/// Ignored while a load is in flight; loadPage also refuses unless the state is MAIN or INIT,
	/// so a call during LOAD_END stores the delegate but starts nothing.
	/// </summary>
	public void requestLoad( int pageNo,DelegateLoadComplete _delegate )
	{
		if( this.m_state == State.LOAD ) {
			return;
		}
		this.m_delegateLoadComplete = _delegate;
		this.loadPage( pageNo,OBJ_MAX,loadPageComplete );
	}
	
	/// <summary>
	/// Runs once the first page is loaded: it fills the rows and slides them in from the right,
	/// then delegateMoveAllObject frees input.
	/// </summary>
	public void sceneStart()
	{
		this.m_state = State.MAIN;
		this.setupHistoryData();
		this.reqMoveObjAll( true,reqAppearObj,this.m_historyData.Count,delegateMoveAllObject );
	}
	
	/// <summary>
	/// The target page is loaded first, so the old rows stay on screen during the request and only
	/// leave after it succeeds.
	/// </summary>
	private void pageMove( int addPage )
	{
		this.m_moveRight = ( addPage >= 0 );
		this.m_addPage = addPage;
		this.requestLoad( m_curPage+addPage,reqPageMove );
	}
	
	private void reqPageMove( bool isSuccess )
	{
		if( !isSuccess ) {
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			return;
		}
		// Rows leave on the side opposite the arrow: for the right arrow m_moveRight is true, so
		// lr is false, the rows go left and the new page then enters from the right.
		this.reqMoveObjAll( !this.m_moveRight,reqDisappearObj,this.m_prevCount,pageDisappearComplete );
	}
	
	/// <summary>
	/// The page number advances only here, after the old rows have left, so setupHistoryData shows
	/// the new counter together with the new rows.
	/// </summary>
	private void pageDisappearComplete()
	{
		this.m_state = State.MAIN;
		this.m_curPage += this.m_addPage;
		this.setupHistoryData();
		this.reqMoveObjAll( this.m_moveRight,reqAppearObj,this.m_historyData.Count,pageAppearComplete );
	}
	
	private void pageAppearComplete()
	{
		this.m_touchBlock = false;
		EX2D_SwipeController.GetInstance().SetEnable( true,this.gameObject );
	}
	
	/// <summary>
	/// Binds the loaded data to the rows and resets the scroll range. Rows beyond the data count
	/// are hidden, and filled rows are moved 1000 units to the right, ready for reqAppearObj, which
	/// sets its own start side anyway.
	/// </summary>
	private void setupHistoryData()
	{
		for( int countObj=0;countObj<OBJ_MAX;++countObj ) {
			if( countObj < m_historyData.Count ) {
				PvnEventHistoryData data = this.m_historyData[countObj];
				m_historyObj[ countObj ].gameObject.SetActive( true );
				Texture2D teamLogoImg = null;
				// Only entries with olyInfo can have a logo; a key missing from the dictionary
				// leaves the row's logo hidden.
				if (data.olyInfo != null && m_teamLogoDict.ContainsKey(data.olyInfo.teamLogoImg)) {
					teamLogoImg = m_teamLogoDict[data.olyInfo.teamLogoImg];
				}
				// The banner index matches the row index because banners were requested in
				// m_historyData order.
				m_historyObj[ countObj ].setData( m_bannerImages[ countObj ],data, teamLogoImg);
				m_historyObj[ countObj ].transform.localPosition = new Vector3( transform.position.x+1000.0f,m_historyObj[ countObj ].transform.localPosition.y,m_historyObj[ countObj ].transform.localPosition.z );
			}
			else {
				m_historyObj[ countObj ].gameObject.SetActive( false );
				m_historyObj[ countObj ].setPosLR( true );
			}
		}
		this.m_arrowLButton.gameObject.SetActive( this.m_curPage > 1 );
		this.m_arrowLButton.ButtonEnable = this.m_curPage > 1;
		this.m_arrowRButton.gameObject.SetActive( this.m_curPage < this.m_maxPage );
		this.m_arrowRButton.ButtonEnable = this.m_curPage < this.m_maxPage;
		this.m_pageText.Text = this.m_curPage+"/"+this.m_maxPage;
		// Scrolls back to the top before the range is measured.
		this.m_transCtrl.transform.localPosition = new Vector3( this.m_transCtrl.transform.localPosition.x,this.m_baseSwipePosY,this.m_transCtrl.transform.localPosition.z );
		float swipeY = this.m_transCtrl.transform.localPosition.y;
		// Five rows fit without scrolling. For 10 rows the range is 144*5+160 = 880, for 5 rows it
		// is 160, and for 3 rows it is -288, which the Max below clamps so that pos_max equals
		// swipeY and nothing scrolls.
		float swipeHeight = OBJ_OFFSET_Y*(this.m_historyData.Count-5)+(this.m_historyData.Count >= 5 ? 160.0f : 0.0f );
		EX2D_SwipeController.SwipeInfo swipeInfo = new EX2D_SwipeController.SwipeInfo();
		swipeInfo.target = this.m_transCtrl;
		swipeInfo.pos_min = new Vector2( 0.0f, swipeY );
		swipeInfo.pos_max = new Vector2( 0.0f, Mathf.Max(swipeY,swipeY + swipeHeight));
		EX2D_SwipeController.GetInstance().SetSwipeInfo( swipeInfo );
		EX2D_SwipeController.GetInstance().SetEnable( true,this.gameObject );
	}
	
	/// <summary>
	/// Slides the first count rows one by one and calls _delegate once at the end. With no data or
	/// a count of 0 it calls _delegate at once, so the chain still continues.
	/// </summary>
	private void reqMoveObjAll( bool lr,ReqMoveObj _action,int count,DelegateObjectMoveComplete _delegate = null )
	{
		this.m_delegateObjMoveComplete = _delegate;
		
		if( this.m_historyData.Count <= 0 ||
			count <= 0 ) {
			this.objectMoveComplete();
			return;
		}
		SeqMoveParam seqMoveParam = new SeqMoveParam();
		
		seqMoveParam.lr = lr;
		seqMoveParam.action = _action;
		seqMoveParam.time = 0.02f;
		seqMoveParam.count = count;
		this.StartCoroutine( "seqMoveObject",seqMoveParam );
	}
	
	/// <summary>
	/// Each row starts 0.02 s after the previous one and every tween lasts OBJ_MOVE_TIME, so the
	/// last row finishes last and only its tween carries the completion callback.
	/// </summary>
	private IEnumerator seqMoveObject( SeqMoveParam param )
	{
		for( int countObj=0;countObj<param.count;++countObj ) {
			param.action( this.m_historyObj[ countObj ].gameObject,param.lr,(countObj==param.count-1? true : false ) );
			yield return new WaitForSeconds( param.time );
		}
	}
	
	/// <summary>
	/// Convert.ToInt32(fromRight)*2-1 gives +1 or -1, so the row starts 1000 units right or left of
	/// this object's x and moves to local x 0 in OBJ_MOVE_TIME.
	/// </summary>
	private void reqAppearObj( GameObject obj,bool fromRight,bool isDelegate )
	{
		obj.transform.localPosition = new Vector3( transform.position.x + ( Convert.ToInt32(fromRight)*2 - 1 ) * 1000.0f,obj.transform.localPosition.y,obj.transform.localPosition.z );
		if( isDelegate ) {
			// iTween calls objectMoveComplete by name on this GameObject when the tween ends.
			iTween.MoveTo( obj,iTween.Hash( "x",0.0f,"islocal",true,"time",OBJ_MOVE_TIME,"oncomplete","objectMoveComplete","oncompletetarget",this.gameObject,"easeType",iTween.EaseType.linear ) );
		}
		else {
			iTween.MoveTo( obj,iTween.Hash( "x",0.0f,"islocal",true,"time",OBJ_MOVE_TIME,"easeType",iTween.EaseType.linear ) );
		}
	}
	
	/// <summary>
	/// Mirror of reqAppearObj: it moves the row from where it is to 1000 units right (toRight) or
	/// left of this object's x.
	/// </summary>
	private void reqDisappearObj( GameObject obj,bool toRight,bool isDelegate )
	{
		if( isDelegate ) {
			iTween.MoveTo( obj,iTween.Hash( "x",transform.position.x + ( Convert.ToInt32(toRight)*2 - 1 ) * 1000.0f,"islocal",true,"time",OBJ_MOVE_TIME,"oncomplete","objectMoveComplete","oncompletetarget",this.gameObject,"easeType",iTween.EaseType.linear ) );
		}
		else {
			iTween.MoveTo( obj,iTween.Hash( "x",transform.position.x + ( Convert.ToInt32(toRight)*2 - 1 ) * 1000.0f,"islocal",true,"time",OBJ_MOVE_TIME,"easeType",iTween.EaseType.linear ) );
		}
	}

	/// <summary>
	/// Single completion point for both slide directions; the delegate stored by the latest
	/// reqMoveObjAll decides what happens next.
	/// </summary>
	private void objectMoveComplete()
	{
		if( this.m_delegateObjMoveComplete != null ) {
			this.m_delegateObjMoveComplete();
		}
	}
	
	private void setPageButton( bool isEnable )
	{
		this.m_arrowRButton.gameObject.SetActive( isEnable );
		this.m_arrowRButton.ButtonEnable = isEnable;
		this.m_arrowLButton.gameObject.SetActive( isEnable );
		this.m_arrowLButton.ButtonEnable = isEnable;
	}
	
	/// <summary>
	/// Keeps the old page's size in m_prevCount before replacing the list, then drops entries whose
	/// rank is 0; input ranks 3, 0, 7 give a page of two rows.
	/// </summary>
	private void createHistoryList( List<PvnEventHistoryData> historyList )
	{
		this.m_prevCount = ( this.m_historyData == null? 0 : this.m_historyData.Count );
		this.m_historyData = new List<PvnEventHistoryData>();
		
		for( int countHistory=0;countHistory<historyList.Count;++countHistory ) {
			if( historyList[ countHistory ].rank == 0 ) {
				continue;
			}
			this.m_historyData.Add( historyList[ countHistory ] );
		}
	}
	
	/// <summary>
	/// Touch stays blocked after the press because the screen is being left. RANKING first loads
	/// daily ranking page 1 and its images before switching scenes.
	/// </summary>
	private void OnPressedBack( EX2D_Button button )
	{
		if( this.m_touchBlock ) {
			return;
		}
		this.m_touchBlock = true;
		EX2D_SwipeController.GetInstance().SetEnable( false,this.gameObject );
		switch (m_backButtonType) {
		case BackButtonType.MAIN_MENU:
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
			break;
		case BackButtonType.RANKING:
			GuildManager.GetInstance().loadRankingData( GuildManager.RankingType.DAILY, 1, delegateLoadRankingDataComplete);
			break;
		case BackButtonType.PVN_OLY_RANKING:
			GuildManager.GetInstance().ChangeScene(GuildManager.SCENE.PVN_OLY_RULE_RANKING, false);
			break;
		case BackButtonType.PVN_MUSOU_RANKING_PAGE:
			GuildManager.GetInstance().ChangeScene(GuildManager.SCENE.PVN_MUSOU_RANKING_PAGE, false);
			break;
		}
	}

	/// <summary>
	/// Input is freed again only by pageAppearComplete, after the new page has slid in.
	/// </summary>
	private void OnPressedArrowR( EX2D_Button button )
	{
		if( this.m_touchBlock ) {
			return;
		}
		this.m_touchBlock = true;
		EX2D_SwipeController.GetInstance().SetEnable( false,this.gameObject );
		this.pageMove( 1 );
	}
	
	private void OnPressedArrowL( EX2D_Button button )
	{
		if( this.m_touchBlock ) {
			return;
		}
		this.m_touchBlock = true;
		EX2D_SwipeController.GetInstance().SetEnable( false,this.gameObject );
		this.pageMove( -1 );
	}
	
	/// <summary>
	/// m_loadPage and m_loadNum are stored so that loadPageExec can resend the same request on a
	/// retry.
	/// </summary>
	private void loadPage( int pageNo,int num = 10,DelegateLoadHistoryComplete _delegate = null )
	{
		if( ( this.m_state != State.MAIN && this.m_state != State.INIT ) ) {
			return;
		}
		
		this.m_state = State.LOAD;
		this.m_loadPage = pageNo;
		this.m_loadNum = num;
		this.m_delegateLoadHistoryComplete = _delegate;
		this.loadPageExec();
	}
	
	private void loadPageExec()
	{
		NetworkRequestManager.GetInstance().requestPvnEventHistory( this.m_loadPage,this.m_loadNum,delegateLoadHistory );
	}
	
	/// <summary>
	/// With no history there are no banners; the chain still continues through _delegate, or goes
	/// straight to the load completion if no delegate was given.
	/// </summary>
	private void loadBannerImage( List<PvnEventHistoryData> history,DelegateLoadImageComplete _delegate )
	{
		this.m_delegateLoadImageComplete = _delegate;
		if( history == null || history.Count <= 0 ) {
			//画像無しの時はスキップする
			this.m_bannerImages = null;
			if( this.m_delegateLoadImageComplete != null ) {
				this.m_delegateLoadImageComplete();
			}
			else if( this.m_delegateLoadComplete != null ) {
				this.m_delegateLoadComplete( true );
			}
			return;
		}
		this.m_bannerPath = new string[ history.Count ];
		for( int countBanner=0;countBanner<history.Count;++countBanner ) {
			// Paths are built in history order as /pvn/banner/ plus bannerImg plus .png.
			this.m_bannerPath[ countBanner ] = "/pvn/banner/"+history[ countBanner ].bannerImg+".png";
		}
		this.loadBannerImageExec();
	}
	
	private void loadBannerImageExec()
	{
		NetworkRequestManager.GetInstance().requestImagesByPath( this.m_bannerPath,delegateLoadBanner,0, false );
	}

	/// <summary>
	/// Collects the distinct logo keys of entries with olyInfo, each mapped to null until loaded,
	/// and queues their paths in the same order. With no history it destroys the old logos; with
	/// history but no logos it completes without a request. Each ending runs _delegate and then
	/// m_delegateLoadComplete(true).
	/// </summary>
	private void loadTeamLogoImage( List<PvnEventHistoryData> history, Action _delegate )
	{
		this.m_delegateLoadTeamImageComplete = _delegate;
		if( history == null || history.Count <= 0 ) {
			//画像無しの時はスキップする
			foreach( KeyValuePair<string, Texture2D> item in this.m_teamLogoDict ) {
				GameObject.Destroy(item.Value);
			}
			this.m_teamLogoDict.Clear();
			if( this.m_delegateLoadTeamImageComplete != null ) {
				this.m_delegateLoadTeamImageComplete();
			}
			if( this.m_delegateLoadComplete != null ) {
				this.m_delegateLoadComplete( true );
			}
			return;
		}
		// 鍵のみ設定してnullを設定
		this.m_teamLogoDict.Clear();
		this.m_teamLogoPathList.Clear();
		for( int i=0;i<history.Count;++i ) {
			if (history[i].olyInfo == null) continue;
			string key = history[i].olyInfo.teamLogoImg;
			if (this.m_teamLogoDict.ContainsKey(key)) continue;
			this.m_teamLogoDict.Add( key, null );
			this.m_teamLogoPathList.Add(PvnOlyUtils.GetTeamLogoPath(key));
		}
		if (this.m_teamLogoDict.Count > 0) {
			this.loadTeamLogoImageExec();
		} else {
			// 読み込むものがなければ
			if( this.m_delegateLoadTeamImageComplete != null ) {
				this.m_delegateLoadTeamImageComplete();
			}
			if( this.m_delegateLoadComplete != null ) {
				this.m_delegateLoadComplete( true );
			}
			return;
		}
	}

	private void loadTeamLogoImageExec()
	{
		NetworkRequestManager.GetInstance().requestImagesByPath( this.m_teamLogoPathList.ToArray(), delegateLoadTeamLogo,0, false );
	}

	/// <summary>
	/// On a negative status the dialog decides: result 0 sets ERROR and reports failure, and any
	/// other result resends the same request.
	/// </summary>
	private void delegateLoadHistory( int status,bool isEnable,int totalRecords, List<PvnEventHistoryData> historyList )
	{
		if( status < 0 ) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.TimeoutDialogType.BUTTON2_DIALOG,
				status,
				( int result ) => {
					if( result == 0 ) {
						this.m_state = State.ERROR;
						if( this.m_delegateLoadComplete != null ) {
							this.m_delegateLoadComplete( false );
						}
					}
					else {
						loadPageExec();
					}
				},0);

			return;
		}
		// A disabled history counts as empty: one page, no rows and the error text shown.
		if( !isEnable ) {
			totalRecords = 0;
			historyList = null;
		}
		if( totalRecords > 0 ) {
			// Ceiling division: 23 records give 23/10 + 1 = 3 pages, while 20 give exactly 2.
			this.m_maxPage = ( totalRecords/OBJ_MAX + ( totalRecords%OBJ_MAX <= 0 ? 0 : 1 ) );
		}
		else {
			this.m_maxPage = 1;
		}
		this.m_errorText.gameObject.SetActive( !isEnable );
		if( historyList == null ) {
			this.m_historyData = new List<PvnEventHistoryData>();
		}
		else {
			this.createHistoryList( historyList );
		}
		if( this.m_delegateLoadHistoryComplete != null ) {
			this.m_delegateLoadHistoryComplete();
		}
	}

	/// <summary>
	/// Uses the same retry dialog as the history load; on success the array is kept for
	/// setupHistoryData and the logo step follows.
	/// </summary>
	private void delegateLoadBanner( int result,Texture2D[] textureArray )
	{
		if( result < 0 ) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.TimeoutDialogType.BUTTON2_DIALOG,
				result,
				( int _result ) => {
					if( _result == 0 ) {
						this.m_state = State.ERROR;
						if( this.m_delegateLoadComplete != null ) {
							this.m_delegateLoadComplete( false );
						}
					}
					else {
						loadBannerImageExec();
					}
				},0);

			return;
		}
		this.m_bannerImages = textureArray;
		if( this.m_delegateLoadImageComplete != null ) {
			this.m_delegateLoadImageComplete();
		}
	}

	private void delegateLoadTeamLogo( int result,Texture2D[] textureArray )
	{
		if( result < 0 ) {
			DialogManager.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.TimeoutDialogType.BUTTON2_DIALOG,
				result,
				( int _result ) => {
					if( _result == 0 ) {
						this.m_state = State.ERROR;
						if( this.m_delegateLoadComplete != null ) {
							this.m_delegateLoadComplete( false );
						}
					}
					else {
						loadTeamLogoImageExec();
					}
				},0);
	
			return;
		}

		// 正しくdictにセットする
		string[] keyCopy = new string[this.m_teamLogoDict.Keys.Count];
		this.m_teamLogoDict.Keys.CopyTo(keyCopy, 0);
		for( int i=0;i<this.m_teamLogoDict.Count;++i ) {
			this.m_teamLogoDict[keyCopy[i]] = textureArray[i];
		}
		if( this.m_delegateLoadTeamImageComplete != null ) {
			this.m_delegateLoadTeamImageComplete();
		}
		if( this.m_delegateLoadComplete != null ) {
			this.m_delegateLoadComplete( true );
		}
	}

	/// <summary>
	/// Completion for the first load started by initialize; a failed load sends the game to the
	/// fatal scene.
	/// </summary>
	private void delegateLocalRequestPage( bool isSuccess )
	{
		if( !isSuccess ) {
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
			return;
		}
		this.sceneStart();
	}

	private void delegateMoveAllObject()
	{
		this.m_touchBlock = false;
	}

	private void loadPageComplete()
	{
		this.loadBannerImage( this.m_historyData,loadBannerComplete );
	}
	
	private void loadBannerComplete()
	{
		this.loadTeamLogoImage( this.m_historyData,loadImageComplete );
	}

	/// <summary>
	/// LOAD_END lets isLoading report false before sceneStart or pageDisappearComplete sets MAIN.
	/// </summary>
	private void loadImageComplete()
	{
		this.m_state = State.LOAD_END;
	}

	private void delegateLoadRankingDataComplete()
	{
		GuildManager.GetInstance().loadRankingImg(delegateLoadRankingImageComplete);
	}

	private void delegateLoadRankingImageComplete()
	{
		GuildManager.GetInstance().ChangeScene( GuildManager.SCENE.EVENT_RANKING, false );
	}
	
	/// <summary>
	/// INIT and MAIN allow a new load, LOAD blocks requestLoad, and ERROR follows a declined retry
	/// and is reported by isError.
	/// </summary>
	private enum State
	{
		INIT,
		LOAD,
		LOAD_END,
		MAIN,
		ERROR,
	}
	
	/// <summary>
	/// Arguments for one seqMoveObject run: direction, per-row action, stagger delay and row count.
	/// </summary>
	private struct SeqMoveParam
	{
		public bool				lr;
		public ReqMoveObj		action;
		public float			time;
		public int				count;
	}
}
