using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ワールドマップのメニュー (Prefabs/World/WorldMenu).
/// WorldManager から渡された背景・エリア・バナー・WebViewアイコン・アイテムショップ・ビギナーズミッションを並べ、
/// エリアを押すとエリアへ、アイコンを押すとそれぞれの画面を開きます.
/// </summary>
public class WorldMenu : MonoBehaviour {

	/// <summary>
	/// メニューの状態
	/// </summary>
	public enum STATE {
		INIT,	// 配置中
		MAIN,	// 操作可能
		SWIPE,	// 他の画面から戻ってスワイプを再開する
		EXIT,	// 他のシーンへ移動中
	}

	private const string WORLD_AREA_PREFAB = "Prefabs/World/WorldArea";
	private const string EVENT_QUEST_AREA_PREFAB = "Prefabs/World/WorldEventQuestArea";
	private const string EVENT_PORTAL_PREFAB = "Prefabs/World/WorldEventPortal";
	private const string GOLD_DUNGEON_AREA_PREFAB = "Prefabs/World/WorldGoldDungeonArea";
	private const string ITEM_SHOP_ICON_PREFAB = "Prefabs/World/WorldItemShopIcon";
	private const string WEBVIEW_ICON_PREFAB = "Prefabs/World/WorldWebViewIcon";
	private const string MISSION_ICON_PREFAB = "Prefabs/Mission/MissionIcon";
	private const string MISSION_MANAGER_PREFAB = "Prefabs/Mission/MissionManager";
	private const string BEGINNER_MISSION_PREFAB = "Prefabs/Mission/BeginnerMission";
	private const string LOGIN_QUIZ_PREFAB = "Prefabs/LoginQuiz/LoginQuizManager";

	// ワールドマップのルート(スワイプで動かす)
	[SerializeField] private GameObject m_bg = null;
	// ワールドマップの背景
	[SerializeField] private GameObject m_worldMap = null;
	// スワイプの範囲
	[SerializeField] private EX2D_SwipeController.SwipeInfo.TYPE m_swipeType = EX2D_SwipeController.SwipeInfo.TYPE.Y;
	/// <summary>
	/// Also the clamp range for the starting position in SetupSwipe, where only the axis chosen by
	/// m_swipeType is used.
	/// </summary>
	[SerializeField] private Vector2 m_swipeMin = Vector2.zero;
	[SerializeField] private Vector2 m_swipeMax = Vector2.zero;
	// ワールドバナーのアイコン
	[SerializeField] private GameObject m_worldBannerIcon = null;
	// ログインクイズのボタン
	[SerializeField] private EX2D_Button m_loginQuizButton = null;
	// アイコンの置き場所
	[SerializeField] private Transform m_iconRoot = null;
	/// <summary>
	/// The icon positions are local to m_iconRoot.
	/// </summary>
	[SerializeField] private Vector3 m_missionIconPos = new Vector3(250.0f, 300.0f, -20.0f);
	[SerializeField] private Vector3 m_beginnerMissionIconPos = new Vector3(250.0f, 180.0f, -20.0f);
	[SerializeField] private Vector3 m_webViewIconPos = new Vector3(-250.0f, 300.0f, -20.0f);
	/// <summary>
	/// Added once per web view icon index: with the defaults the third icon (i = 2) sits at (-250,
	/// 80, -20).
	/// </summary>
	[SerializeField] private Vector3 m_webViewIconSpace = new Vector3(0.0f, -110.0f, 0.0f);

	/// <summary>
	/// Stays INIT until Start has placed everything, and IsTouchEnable accepts taps only in MAIN.
	/// </summary>
	private STATE m_state = STATE.INIT;
	/// <summary>
	/// Starts false and Start applies it, so nothing on the map can be pressed or swiped until
	/// IsMenuEnable is set to true.
	/// </summary>
	private bool m_isMenuEnable = false;
	/// <summary>
	/// A local switch on top of the player's quiz flags, toggled by DisableLoginQuizButton and
	/// EnableLoginQuizButton.
	/// </summary>
	private bool m_isLoginQuizEnable = true;

	/// <summary>
	/// -1 means there is no area to scroll to, and SetupSwipe ignores any index outside the area
	/// context list.
	/// </summary>
	private int m_eventWorldAreaIndex = -1;
	private Texture2D m_worldMapTex = null;
	private WorldManager.WorldObjectBGContext m_worldMapContext = null;
	private List<WorldManager.WorldObjectBannerContext> m_objBannerContextList = null;
	private List<WorldManager.WorldObjectAreaContext> m_objAreaContextList = null;
	private List<WorldWebViewIconData> m_webViewIconList = null;
	private List<WorldItemShopData> m_itemShopList = null;
	private ResourceHolder m_beginnerMissionIconHolder = null;

	/// <summary>
	/// RefreshButtonEnable walks these three lists, and they are filled only during Start.
	/// </summary>
	private List<IWorldArea> m_worldAreaList = new List<IWorldArea>();
	private List<WorldEventQuestArea> m_eventQuestAreaList = new List<WorldEventQuestArea>();
	private List<EX2D_Button> m_iconButtonList = new List<EX2D_Button>();

	#region WorldManager からの設定
	/// <summary>
	/// These setters only store values, which are read once in Start, so they must be called before
	/// the menu's first frame to take effect.
	/// </summary>
	public void SetEventWorldAreaIndex( int index ) {
		m_eventWorldAreaIndex = index;
	}

	public void SetWorldMapTexture( Texture2D tex ) {
		m_worldMapTex = tex;
	}

	public void SetWorldMapContext( WorldManager.WorldObjectBGContext context ) {
		m_worldMapContext = context;
	}

	public void SetObjectBannerContext( List<WorldManager.WorldObjectBannerContext> contextList ) {
		m_objBannerContextList = contextList;
	}

	public void SetObjectAreaContext( List<WorldManager.WorldObjectAreaContext> contextList ) {
		m_objAreaContextList = contextList;
	}

	public void SetWebViewIconList( List<WorldWebViewIconData> list ) {
		m_webViewIconList = list;
	}

	public void SetItemShopList( List<WorldItemShopData> list ) {
		m_itemShopList = list;
	}

	public void SetBeginnerMissionIconHolder( ResourceHolder holder ) {
		m_beginnerMissionIconHolder = holder;
	}
	#endregion

	/// <summary>
	/// メニューを操作できるか. 操作できない間はエリア・アイコンを押せず、スワイプもできません.
	/// </summary>
	public bool IsMenuEnable {
		get { return m_isMenuEnable; }
		// Setting the property re-applies the value to every listed button, the login quiz button
		// and the swipe, even when the value is unchanged.
		set {
			m_isMenuEnable = value;
			RefreshButtonEnable();
		}
	}

	public STATE GetCurrentState() {
		return m_state;
	}

	/// <summary>
	/// SWIPE is transient: it re-enables the swipe and lands in MAIN at once, so GetCurrentState
	/// never reports SWIPE.
	/// </summary>
	public void ChangeState( STATE state ) {
		m_state = state;
		switch( state ) {
		case STATE.SWIPE:
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( true, gameObject );
			m_state = STATE.MAIN;
			break;
		case STATE.EXIT:
			// Turning the menu off on EXIT keeps a second area or icon from being pressed while
			// the scene changes.
			IsMenuEnable = false;
			break;
		}
	}

	void Start() {
		EL_Singleton<GameManager>.GetInstance().PlayWorldBgm();

		// The order matters: the areas and icons must exist before RefreshButtonEnable applies the
		// initial state to them, and VerifyLoginQuiz has to run before the first
		// RefreshLoginQuizButton.
		SetupWorldMap();
		SetupArea();
		SetupEventQuestArea();
		SetupGoldDungeonArea();
		SetupBanner();
		SetupWebViewIcon();
		SetupItemShopIcon();
		SetupMissionIcon();
		SetupBeginnerMissionIcon();
		VerifyLoginQuiz();
		RefreshLoginQuizButton();
		SetupSwipe();
		RefreshButtonEnable();

		// MAIN is set last, so no tap is accepted while placement is still running.
		m_state = STATE.MAIN;
	}

	void OnDestroy() {
		// The swipe controller is re-enabled so it is not left disabled for whatever screen comes
		// next, and the IsValid check covers the singleton already being gone.
		if( EL_Singleton<EX2D_SwipeController>.IsValid() ) {
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( true, gameObject );
		}
	}

	#region 配置
	private void SetupWorldMap() {
		// An asset bundle background replaces the built-in map: the built-in one is hidden and its
		// local position is copied, and the early return skips the texture path.
		if( m_worldMapContext != null && m_worldMapContext.resHolder != null && m_worldMapContext.resHolder.Resource != null ) {
			// アセットバンドルの背景
			m_worldMap.SetActive( false );
			GameObject worldMapObj = (GameObject)Instantiate( m_worldMapContext.resHolder.Resource );
			worldMapObj.transform.parent = m_bg.transform;
			worldMapObj.transform.localPosition = m_worldMap.transform.localPosition;
			return;
		}

		Renderer mapRenderer = m_worldMap.GetComponent<Renderer>();
		if( m_worldMapTex != null && mapRenderer != null && mapRenderer.material != null ) {
			mapRenderer.material.mainTexture = m_worldMapTex;
		}
	}

	private void SetupArea() {
		if( m_objAreaContextList == null ) {
			return;
		}

		for( int i = 0; i < m_objAreaContextList.Count; i++ ) {
			WorldManager.WorldObjectAreaContext context = m_objAreaContextList[ i ];
			GameObject areaObject;
			IWorldArea worldArea;
			// An area without a loaded bundle resource uses the default prefab with WorldArea,
			// while a bundle area gets WorldAreaController added to it.
			if( context.resHolder == null || context.resHolder.Resource == null ) {
				areaObject = (GameObject)Instantiate( Resources.Load( WORLD_AREA_PREFAB ) );
				worldArea = areaObject.GetComponent<WorldArea>();
			} else {
				areaObject = (GameObject)Instantiate( context.resHolder.Resource );
				worldArea = areaObject.AddComponent<WorldAreaController>();	// 吹き出し表示制御クラス
			}
			areaObject.transform.parent = m_bg.transform;
			// i is the position in the context list, the same index that m_eventWorldAreaIndex
			// refers to.
			worldArea.Setup( i, context.data, OnPressedArea );
			worldArea.SetLayer( (int)GameManager.Layer.World );
			m_worldAreaList.Add( worldArea );
		}
	}

	// the event areas and the event portal (the area list's eventQuestArea and evPtl)
	private void SetupEventQuestArea() {
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		System.Collections.ArrayList eventAreaList = gm.GetEventQuestAreaList();
		// A null list means there are no event areas, and i is the position in GameManager's list.
		for( int i = 0; eventAreaList != null && i < eventAreaList.Count; i++ ) {
			WorldEventQuestArea eventArea = InstantiateOnMap( EVENT_QUEST_AREA_PREFAB ).GetComponent<WorldEventQuestArea>();
			eventArea.SetInfo( i, (AreaData)eventAreaList[ i ], OnPressedEventQuestArea );
			m_eventQuestAreaList.Add( eventArea );
		}

		DataRequestAction.EventPortalAreaData portalData = gm.GetEventPortalAreaData();
		if( portalData != null ) {
			// The portal goes into the same list as the event areas, so its button follows
			// IsMenuEnable too.
			WorldEventQuestArea portal = InstantiateOnMap( EVENT_PORTAL_PREFAB ).GetComponent<WorldEventQuestArea>();
			portal.SetInfo( portalData, OnPressedEventPortal );
			m_eventQuestAreaList.Add( portal );
		}
	}

	// the gold dungeon (gldD); its first opening is shown by WorldEvent's performance instead
	private void SetupGoldDungeonArea() {
		DataRequestAction.GoldDungeonAreaData data = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonAreaData();
		if( data == null || data.opAnm ) {
			return;
		}
		GameObject areaObject = InstantiateOnMap( GOLD_DUNGEON_AREA_PREFAB );
		WorldGoldDungeonArea goldDungeonArea = areaObject.GetComponent<WorldGoldDungeonArea>();
		goldDungeonArea.Initialize( data );
		goldDungeonArea.SetLayer( (int)GameManager.Layer.World );
		goldDungeonArea.OnPress += OnPressedGoldDungeon;
		// Only the first EX2D_Button among the area's children follows IsMenuEnable.
		m_iconButtonList.Add( areaObject.GetComponentInChildren<EX2D_Button>() );
	}

	private GameObject InstantiateOnMap( string prefab ) {
		GameObject obj = (GameObject)Instantiate( Resources.Load( prefab ) );
		obj.transform.parent = m_bg.transform;
		return obj;
	}

	private void SetupBanner() {
		if( m_objBannerContextList == null ) {
			return;
		}

		foreach( WorldManager.WorldObjectBannerContext context in m_objBannerContextList ) {
			// A banner without a loaded resource is skipped; there is no default prefab for
			// banners.
			if( context.resHolder == null || context.resHolder.Resource == null ) {
				continue;
			}
			GameObject bannerObject = (GameObject)Instantiate( context.resHolder.Resource );
			bannerObject.transform.parent = m_bg.transform;
			WorldObjectBannerController banner = bannerObject.GetComponent<WorldObjectBannerController>();
			// The prefab's own controller is reused when it has one, and one is added only when it
			// does not.
			if( banner == null ) {
				banner = bannerObject.AddComponent<WorldObjectBannerController>();
			}
			banner.Setup( context.data );
		}
	}

	private void SetupWebViewIcon() {
		if( m_webViewIconList == null ) {
			return;
		}

		for( int i = 0; i < m_webViewIconList.Count; i++ ) {
			// data is a local of each iteration, so every callback below captures its own icon
			// data and not the last one.
			WorldWebViewIconData data = m_webViewIconList[ i ];
			GameObject iconObject = (GameObject)Instantiate( Resources.Load( WEBVIEW_ICON_PREFAB ) );
			iconObject.transform.parent = m_iconRoot;
			iconObject.transform.localPosition = m_webViewIconPos + m_webViewIconSpace * i;
			iconObject.transform.localScale = Vector3.one;

			SimpleColliderController button = iconObject.GetComponent<SimpleColliderController>();
			button.Initialize( null, () => OnPressedWebViewIcon( data ) );
			// The icon stays hidden until its image arrives, and a failed or empty response leaves
			// it hidden.
			button.SetInvisible();
			m_iconButtonList.Add( button );

			NetworkRequestManager.GetInstance().requestImagesByPath( new string[] { data.img }, ( int result, Texture2D[] textureArray ) => {
				// The null check uses Unity's destroyed-object comparison, since the menu and icon
				// may be gone before the response comes back.
				if( iconObject == null || result < 0 || textureArray == null || textureArray.Length < 1 ) {
					return;
				}
				Renderer iconRenderer = iconObject.GetComponentInChildren<Renderer>();
				if( iconRenderer != null ) {
					iconRenderer.material.mainTexture = textureArray[ 0 ];
				}
				button.SetVisible();
			} );
		}
	}

	private void SetupItemShopIcon() {
		if( m_itemShopList == null ) {
			return;
		}

		foreach( WorldItemShopData data in m_itemShopList ) {
			GameObject iconObject = (GameObject)Instantiate( Resources.Load( ITEM_SHOP_ICON_PREFAB ) );
			WorldItemShopIconController icon = iconObject.GetComponent<WorldItemShopIconController>();
			// Each item shop icon parents itself to the map and gets callbacks that switch the
			// whole menu off and back on.
			icon.InitializeForItemShopIcon( data, m_bg.transform, () => { IsMenuEnable = false; }, () => { IsMenuEnable = true; } );
		}
	}

	private void SetupMissionIcon() {
		if( !EL_Singleton<PlayersStatus>.GetInstance().IsEnableMission() ) {
			return;
		}

		GameObject iconObject = (GameObject)Instantiate( Resources.Load( MISSION_ICON_PREFAB ) );
		iconObject.transform.parent = m_iconRoot;
		iconObject.transform.localPosition = m_missionIconPos;
		iconObject.transform.localScale = Vector3.one;
		MissionIcon missionIcon = iconObject.GetComponent<MissionIcon>();
		missionIcon.UpdateAppealState();
		missionIcon.SetAreaFlag( false );
		missionIcon.SetOnPressed( OnPressedMissionIcon );
		// its button takes taps only while the menu does
		m_iconButtonList.Add( iconObject.GetComponentInChildren<EX2D_Button>() );
	}

	private void SetupBeginnerMissionIcon() {
		if( !EL_Singleton<PlayersStatus>.GetInstance().GetIsEnableBeginnerMission()
		 || m_beginnerMissionIconHolder == null || m_beginnerMissionIconHolder.Resource == null ) {
			return;
		}

		GameObject iconObject = (GameObject)Instantiate( m_beginnerMissionIconHolder.Resource );
		iconObject.transform.parent = m_iconRoot;
		iconObject.transform.localPosition = m_beginnerMissionIconPos;
		iconObject.transform.localScale = Vector3.one;
		BeginnerMissionIcon icon = iconObject.GetComponent<BeginnerMissionIcon>();
		if( icon == null ) {
			icon = iconObject.AddComponent<BeginnerMissionIcon>();
		}
		icon.SetOnPressed( OnPressedBeginnerMissionIcon );
		icon.SetClearBadge( EL_Singleton<GameManager>.GetInstance().GetBeginnerMissionClearCount() );
	}

	private void SetupSwipe() {
		EX2D_SwipeController.SwipeInfo info = new EX2D_SwipeController.SwipeInfo();
		info.target = m_bg;
		info.type = m_swipeType;
		info.pos_min = m_swipeMin;
		// The swipe range and the swipe limits are given the same values.
		info.pos_max = m_swipeMax;
		info.pos_min_limit = m_swipeMin;
		info.pos_max_limit = m_swipeMax;
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo( info );

		// イベント対象のエリア(エリア解放演出の後など)が見える位置から始めます
		if( m_objAreaContextList != null && 0 <= m_eventWorldAreaIndex && m_eventWorldAreaIndex < m_objAreaContextList.Count ) {
			AreaData areaData = m_objAreaContextList[ m_eventWorldAreaIndex ].data;
			Vector3 pos = m_bg.transform.localPosition;
			if( m_swipeType == EX2D_SwipeController.SwipeInfo.TYPE.X ) {
				// The map root is moved by minus the area's coordinate so that area comes into
				// view: for an area at y = 500 with a range of -1200..0, pos.y becomes -500, and
				// for an area at y = -100 it is clamped to 0.
				pos.x = Mathf.Clamp( -areaData.x, m_swipeMin.x, m_swipeMax.x );
			} else {
				pos.y = Mathf.Clamp( -areaData.y, m_swipeMin.y, m_swipeMax.y );
			}
			m_bg.transform.localPosition = pos;
		}
	}

	/// <summary>
	/// エリアの演出(WorldEvent)の後、ワールドマップがそのエリアを映す位置(カメラのローカル座標).
	/// メニューはマップを縦にスワイプして、エリアが見える位置から始めます.
	/// </summary>
	public static Vector3 GetWorldEventPosition( int areaIndex ) {
		// The camera moves by +y here, the opposite sign of SetupSwipe, which moves the map by -y:
		// camera y 0 with area y 640 gives 640, and an index out of range returns the camera
		// position unchanged.
		Vector3 pos = EL_Singleton<GameManager>.GetInstance().UICamera.transform.localPosition;
		System.Collections.ArrayList areaList = EL_Singleton<GameManager>.GetInstance().GetAreaDataList();
		if( areaList != null && 0 <= areaIndex && areaIndex < areaList.Count ) {
			pos.y += ((AreaData)areaList[ areaIndex ]).y;
		}
		return pos;
	}

	private void RefreshButtonEnable() {
		foreach( IWorldArea area in m_worldAreaList ) {
			area.SetButtonEnable( m_isMenuEnable );
		}
		foreach( WorldEventQuestArea area in m_eventQuestAreaList ) {
			area.SetButtonEnable( m_isMenuEnable );
		}
		foreach( EX2D_Button button in m_iconButtonList ) {
			button.ButtonEnable = m_isMenuEnable;
		}
		// The login quiz button and the swipe follow the same flag, and the IsValid check lets
		// this run during teardown.
		RefreshLoginQuizButton();

		if( EL_Singleton<EX2D_SwipeController>.IsValid() ) {
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable( m_isMenuEnable, gameObject );
		}
	}

	// whether the server holds a login quiz today (the quiz manager verifies it without opening it): its button shows then
	private void VerifyLoginQuiz() {
		if( m_loginQuizButton == null || !EL_Singleton<PlayersStatus>.GetInstance().IsActiveLoginQuiz ) {
			return;
		}
		GameObject quizObj = (GameObject)Instantiate( Resources.Load( LOGIN_QUIZ_PREFAB ) );
		// Parented to the menu, so the verifying quiz manager is destroyed together with it.
		quizObj.transform.parent = transform;
		quizObj.GetComponent<LoginQuizManager>().Setup( null, RefreshLoginQuizButton, true );
	}

	private void RefreshLoginQuizButton() {
		if( m_loginQuizButton == null ) {
			return;
		}
		PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
		// All three conditions must hold for the button to show; its ButtonEnable still follows
		// the menu while it is hidden.
		m_loginQuizButton.gameObject.SetActive( m_isLoginQuizEnable && status.IsActiveLoginQuiz && status.IsHoldLoginQuiz );
		m_loginQuizButton.ButtonEnable = m_isMenuEnable;
	}
	#endregion

	#region 表示の切り替え
	public void DisableWorldBannerIcon() {
		if( m_worldBannerIcon != null ) {
			m_worldBannerIcon.SetActive( false );
		}
	}

	public void EnableWorldBannerIcon() {
		if( m_worldBannerIcon != null ) {
			m_worldBannerIcon.SetActive( true );
		}
	}

	public void DisableLoginQuizButton() {
		m_isLoginQuizEnable = false;
		RefreshLoginQuizButton();
	}

	public void EnableLoginQuizButton() {
		m_isLoginQuizEnable = true;
		RefreshLoginQuizButton();
	}

	/// <summary>
	/// ワールド表示後に開くミッション(旅の手帳からガチャへ移動して戻ってきた時)を開きます.
	/// </summary>
	public void OpenPendingMission() {
		OpenMission();
	}
	#endregion

	#region 入力
	private bool IsTouchEnable() {
		// isMoved rejects the release that ends a swipe, so scrolling the map never counts as a
		// press.
		return m_state == STATE.MAIN && m_isMenuEnable && !EL_Singleton<EX2D_SwipeController>.GetInstance().isMoved();
	}

	// エリア
	private void OnPressedArea( AreaData areaData, int areaIndex ) {
		if( !IsTouchEnable() ) {
			return;
		}
		// EXIT is set before leaving, so any further taps are rejected while the area loads.
		ChangeState( STATE.EXIT );
		EL_Singleton<WorldManager>.GetInstance().InvokeArea( areaData );
	}

	// event area
	private void OnPressedEventQuestArea( AreaData areaData ) {
		if( !IsTouchEnable() ) {
			return;
		}
		ChangeState( STATE.EXIT );
		// The next area data must be set before ChangeScene.
		EL_Singleton<GameManager>.GetInstance().SetNextAreaData( areaData );
		EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.EVENT_QUEST_AREA );
	}

	// event portal
	private void OnPressedEventPortal() {
		if( !IsTouchEnable() ) {
			return;
		}
		ChangeState( STATE.EXIT );
		EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.EVENT_PORTAL );
	}

	// gold dungeon
	private void OnPressedGoldDungeon() {
		if( !IsTouchEnable() ) {
			return;
		}
		ChangeState( STATE.EXIT );
		EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.GOLD_DUNGEON );
	}

	// WebViewアイコン
	private void OnPressedWebViewIcon( WorldWebViewIconData data ) {
		if( !IsTouchEnable() ) {
			return;
		}
		IsMenuEnable = false;
		Utils.ShowWebView( AbstractNetworkAction.HOST + data.url, string.Empty, ( string result, bool isChangeScene ) => {
			// When the web view changed the scene, the menu stays disabled, and this != null skips
			// re-enabling a menu that was destroyed meanwhile.
			if( this != null && !isChangeScene ) {
				IsMenuEnable = true;
			}
		} );
	}

	// ミッション
	private void OnPressedMissionIcon() {
		if( !IsTouchEnable() ) {
			return;
		}
		OpenMission();
	}

	/// <summary>
	/// It does not go through IsTouchEnable, so OpenPendingMission opens it whatever the menu's
	/// state is.
	/// </summary>
	private void OpenMission() {
		IsMenuEnable = false;
		EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu( () => {
			// The mission screen is created only after the fade-out completes, and it is parented
			// to the GUI controller rather than the map.
			GameObject missionObj = (GameObject)Instantiate( Resources.Load( MISSION_MANAGER_PREFAB ) );
			missionObj.transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().gameObject.transform;
			missionObj.transform.localPosition = new Vector3( 0, 0, -450 );
			EL_Singleton<MissionManager>.GetInstance().Show( () => {
				// If the menu was destroyed while the mission screen was open, the fade-in and the
				// re-enable are skipped.
				if( this == null ) {
					return;
				}
				EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu( null );
				IsMenuEnable = true;
			}, TravelJournalData.MissionEntryScene.WORLD );
		} );
	}

	// ビギナーズミッション
	private void OnPressedBeginnerMissionIcon() {
		if( !IsTouchEnable() ) {
			return;
		}
		IsMenuEnable = false;
		// The beginner mission screen receives its own object, and the callback re-enables the
		// menu only if the menu still exists.
		GameObject missionObj = (GameObject)Instantiate( Resources.Load( BEGINNER_MISSION_PREFAB ) );
		missionObj.transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().gameObject.transform;
		missionObj.transform.localPosition = new Vector3( 0, 0, -450 );
		missionObj.GetComponent<BeginnerMissionController>().Initialize( () => {
			if( this != null ) {
				IsMenuEnable = true;
			}
		}, missionObj );
	}

	// ログインクイズ
	private void OnPressedLoginQuiz( EX2D_Button button ) {
		if( !IsTouchEnable() ) {
			return;
		}
		GameObject quizObj = (GameObject)Instantiate( Resources.Load( LOGIN_QUIZ_PREFAB ) );
		quizObj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		quizObj.transform.localPosition = new Vector3( 0, 0, -450 );
		// The menu is switched off through the quiz's first callback rather than here, and is
		// switched back on through the second one.
		quizObj.GetComponent<LoginQuizManager>().Setup( () => { IsMenuEnable = false; }, () => {
			if( this != null ) {
				IsMenuEnable = true;
			}
		} );
	}
	#endregion
}
