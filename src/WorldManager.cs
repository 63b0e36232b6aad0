/*
 * Runs the world-map screen as a frame-driven state machine stepped by Update. Init copies area,
 * banner, web-view and item-shop data into per-object context lists and queues newly opened areas
 * for an unlock show. Update then loads the map background, as an asset bundle or a downloaded or
 * built-in texture, followed by the banner, area-icon and beginner-mission bundles.
 * UpdateStateEndDownloadBundle picks one show: first-world opening, coming soon, new area, raid
 * icon or first gold area. Each show ends in MAIN_BEGIN, which builds the WorldMenu and hands it
 * the shared textures and contexts; MAIN then enables it once that menu reports its MAIN state.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// ワールド情報管理
/// </summary>
public class WorldManager : EL_Singleton<WorldManager> {
	/// <summary>
	/// ワールドバナー情報
	/// </summary>
	public class WorldObjectBannerContext {
		/// <summary>
		/// ワールドバナー情報
		/// </summary>
		public WorldObjectBannerData data;
		/// <summary>
		/// アセットバンドルリソース保持
		/// </summary>
		public ResourceHolder resHolder = null;
	}

	/// <summary>
	/// ワールドマップエリア情報
	/// </summary>
	public class WorldObjectAreaContext {
		/// <summary>
		/// ワールドマップエリア情報
		/// </summary>
		public AreaData data;
		/// <summary>
		/// アセットバンドルリソース保持
		/// </summary>
		public ResourceHolder resHolder = null;
	}

	/// <summary>
	/// ワールド背景情報
	/// </summary>
	public class WorldObjectBGContext {
		/// <summary>
		/// ワールド背景情報
		/// </summary>
		public GameManager.WorldDownloadInfo data;
		/// <summary>
		/// アセットバンドルリソース保持
		/// </summary>
		public ResourceHolder resHolder = null;
	}

	#region member variables
	/// <summary>
	/// ワールドマップテクスチャファイルのパス
	/// </summary>
	private readonly string WORLDMAP_TEX_PATH = "Textures/World/worldmap_default";

	/// <summary>
	/// ワールド管理の状態
	/// </summary>
	public enum STATE {
		/// <summary>
		/// 初期化
		/// </summary>
		INIT,
		#region 通常ワールドダウンロード関連
		/// <summary>
		/// 通常ワールド:背景ダウンロード待ち
		/// </summary>
		WAIT_DOWNLOAD_BG,
		/// <summary>
		/// 通常ワールド:背景ダウンロード完了
		/// </summary>
		END_DOWNLOAD_BG,
		/// <summary>
		/// 通常ワールド:バンドルダウンロード待ち
		/// </summary>
		WAIT_DOWNLOAD_BUNDLE,
		/// <summary>
		/// 通常マップ:バンドルダウンロード完了
		/// </summary>
		END_DOWNLOAD_BUNDLE,
		#endregion
		#region 通常マップ演出
		/// <summary>
		/// 通常ワールドメイン:開始
		/// </summary>
		MAIN_BEGIN,
		/// <summary>
		/// 通常ワールドメイン:処理中
		/// </summary>
		MAIN,
		/// <summary>
		/// PvNエンディング演出
		/// </summary>
		PVN_ENDING_TALK,
		/// <summary>
		/// エリア解放演出:開始
		/// </summary>
		NEW_AREA_EVENT_BEGIN,
		/// <summary>
		/// エリア解放演出:処理中
		/// </summary>
		NEW_AREA_EVENT_EXEC,
		/// <summary>
		/// COMING SOON演出：リソースロード
		/// </summary>
		COMING_SOON,
		/// <summary>
		/// Idle state while the coming-soon image request runs; its callback moves on to
		/// COMING_SOON_EXEC or to the gold-area or main state.
		/// </summary>
		COMING_SOON_WAIT_DL,
		/// <summary>
		/// COMING SOON：処理中
		/// </summary>
		COMING_SOON_EXEC,
		/// <summary>
		/// レイドイベント演出:開始
		/// </summary>
		NEW_ICON_EVENT_BEGIN,
		/// <summary>
		/// レイドイベント演出:処理中
		/// </summary>
		NEW_ICON_EVENT_EXEC,
		/// <summary>
		/// 初ゴルドエリア演出：リソースロード
		/// </summary>
		NEW_GOLD_DUNGEON_EVENT_LOAD,

		//ゴルドエリア解放時の画像ダウンロード完了待ち
		NEW_GOLD_DUNGEON_EVENT_LOAD_WAIT,

		/// <summary>
		/// 初ゴルドエリア演出:開始
		/// </summary>
		NEW_GOLD_DUNGEON_EVENT_BEGIN,
		/// <summary>
		/// 初ゴルドエリア演出:処理中
		/// </summary>
		NEW_GOLD_DUNGEON_EVENT_EXEC,

		#endregion
		#region WorldBegin
		/// <summary>
		/// First world演出(リソースロード)
		/// </summary>
		OPEN_WORLD,
		/// <summary>
		/// First world演出(リソースロード完了待ち)
		/// </summary>
		OPEN_WORLD_WAIT_DL,
		/// <summary>
		/// First world演出:開始
		/// </summary>
		OPEN_WORLD_BEGIN,
		/// <summary>
		/// First world演出:処理中
		/// </summary>
		OPEN_WORLD_EXECUTE,
		#endregion
	}
	/// <summary>
	/// 現在のワールド管理の状態
	/// </summary>
	private STATE m_State = STATE.INIT;
	/// <summary>
	/// ワールド状態の取得
	/// </summary>
	public STATE State {
		get {
			return m_State;
		}
	}
    
	// エリアデータ
	private System.Collections.ArrayList m_areaDataList = null;
    
	//イベント対象エリア情報
	private System.Collections.ArrayList m_event_area_data_list = new System.Collections.ArrayList();

	//シーンのインスタンス
	private GameObject m_scene_object = null;
	//シーンのインスタンス取得用のプロパティ
	public GameObject SceneObject{ get; private set; }

	//現在のイベント対象エリア(エリア解放演出などに使用)
	private int m_worldEventAreaIndex;
	//ComingSoon対象画像名
	private string m_ComingSoonTextureName = string.Empty;

	//ペアリング後会話イベント
	private PvnEventEndingTalk m_endingTalk;

	//ワールドマップテクスチャ(アセット内)
	private Texture2D m_assetWorldMapTex = null;
	//ワールドマップテクスチャ(ダウンロード)
	private Texture2D m_downloadedWorldMapTex = null;
	//ワールドマップテクスチャ(アセットバンドル)
	private WorldObjectBGContext m_downloadedWorldMapContext = null;

	//ダウンロードリソース
	private Dictionary<string, ResourceHolder> m_assetResHolder = null;

	//WebViewアイコン情報
	private System.Collections.Generic.List<WorldWebViewIconData> m_webViewIconList = null;

	//ItemShopアイコン情報
	private System.Collections.Generic.List<WorldItemShopData> m_itemShopDataList = null;

	//バナーフラグ
	private bool m_isBanner = true;
   
	//ミッションを開くか
	private bool m_needOpenMission = false;

	//初ゴールドエリア画像
	private Texture2D m_goldDungeonAreaTex = null;

	/// <summary>
	/// Flag is reset to true by both Init and MAIN_BEGIN, so a false value set from outside lasts
	/// only until the next of those.
	/// </summary>
	public bool BannerEnable
	{
		get
		{
			return m_isBanner;
		}
		set
		{
			m_isBanner = value;
		}
	}

	//ワールドマップの配色物保持リスト
	private System.Collections.Generic.List<WorldObjectBannerContext> m_objBannerContextList = new System.Collections.Generic.List<WorldObjectBannerContext>( 4 );

	//ワールドマップのエリア配置物の保持リスト
	private System.Collections.Generic.List<WorldObjectAreaContext> m_objAreaContextList = new System.Collections.Generic.List<WorldObjectAreaContext>();

	//移動アイコン制御クラス
	private readonly string WORLD_UIMOVE_CTRL = "Prefabs/World/WorldUIIconMoveController";

	/// <summary>
	/// Created in Initialize; RegisterMoveIcon and UnregisterMoveIcon return false while it is
	/// null.
	/// </summary>
	private WorldUIIconMoveController m_moveCtrl = null;
	/// <summary>
	/// Set once the raid unlock dialog is closed and read at the next MAIN_BEGIN, which flashes the
	/// bottom-menu raid button once and clears the flag.
	/// </summary>
	private bool m_isRaidButtonFlash = false;

	/// <summary>
	/// First worldのワールド開閉ハンドル
	/// </summary>
	ResourceHolder m_firstWorldEffectHolder = null;
	/// <summary>
	/// ビギナーズミッションのアイコンのハンドル
	/// </summary>
	ResourceHolder m_beginnerMissionIconHolder = null;
	#endregion
	#region member functions

	/// <summary>
	/// ワールド管理初期化処理
	/// </summary>
	protected override void Initialize() {
		// Instantiates the icon-move controller prefab from Resources as a child of this manager
		// and resets its local transform so it sits at the manager's origin.
		GameObject obj = (GameObject)Instantiate( Resources.Load( WORLD_UIMOVE_CTRL ) );
		Transform objTransform = obj.transform;
		objTransform.parent = this.transform;
		Utils.InitTransform( objTransform );
		m_moveCtrl = obj.GetComponent<WorldUIIconMoveController>();
	}

	/// <summary>
	/// ワールド管理初期化
	/// </summary>
	public void Init( System.Collections.ArrayList _areaData, System.Collections.Generic.List<WorldObjectBannerData> _objBannerDataList, System.Collections.Generic.List<WorldWebViewIconData> _webViewIconDataList, System.Collections.Generic.List<WorldItemShopData> _itemShopDataList ) {
		// Resets the state machine so the next Update starts the download sequence from scratch.
		m_State = STATE.INIT;
		m_isBanner = true;
		// クリアしたステージは無くなったのでステージを初期遷移
		EL_Singleton<PlayersStatus>.GetInstance().SetStageId( -1 );

		// When a NotificationAreaLinkManager instance exists, the screen goes straight to the main
		// menu and none of the data below is stored, so no download or unlock show is prepared.
		if( EL_Singleton<NotificationAreaLinkManager>.GetInstance() != null ){
			m_State = STATE.MAIN_BEGIN;
			return;
		}
		// ペアリング終了後会話イベント
		m_endingTalk = EL_Singleton<GameManager>.GetInstance().GetPvnEndingTalkData();

		// Remembered so MAIN can open the pending mission once, after the world menu is shown and
		// enabled.
		m_needOpenMission = EL_Singleton<GameManager>.GetInstance().GetIsJumpFromJournalGacha();

		// エリア情報初期化
		m_areaDataList = _areaData ?? new System.Collections.ArrayList();
		// The null-coalesce above means the list is never null here; an empty list returns early,
		// so banner, background, web-view and item-shop data are then left unset.
		if( m_areaDataList == null || m_areaDataList.Count <= 0 ) {
			return;
		}

		for( int i = 0; i < m_areaDataList.Count; i++ ) {
			AreaData data = (AreaData)m_areaDataList[i];
			//初ゴールドエリアは除外する
			if( data.state == (int)Consts.PROGRESS.NEW && data.id != Consts.getAreaID(Consts.AREA_INDEX.Torricca) ) {
				// NEW WORLD AREAイベント用のデータを作る
				WorldEvent.EventData area_data = new WorldEvent.EventData();
				area_data.state = (Consts.PROGRESS)data.state;
				area_data.area_index = i;
				area_data.area_id = data.id;
				m_event_area_data_list.Add( area_data );
			}

			// Any area at NEW or further unlocks its achievement on every Init, not only the first
			// time it opens.
			if(data.state >= (int)Consts.PROGRESS.NEW) {
				EL_Singleton<AchievementManager>.GetInstance().UnlockAreaAchievement(data.id);
			}

			// Every area gets a context, whatever its state; its resource holder is filled later
			// by the bundle load callback.
			WorldObjectAreaContext objContext = new WorldObjectAreaContext();
			objContext.data = data;
			m_objAreaContextList.Add( objContext );
		}

		// A null or empty banner list simply leaves the banner contexts untouched.
		if( _objBannerDataList != null && _objBannerDataList.Count > 0 ) {
			for( int i = 0; i < _objBannerDataList.Count; i++ ) {
				WorldObjectBannerContext objContext = new WorldObjectBannerContext();
				objContext.data = _objBannerDataList[i];
				m_objBannerContextList.Add( objContext );
			}
		}

		// A non-empty bundle name is what later makes UpdateStateInit try the asset-bundle
		// background before the plain texture.
		string assetName = EL_Singleton<GameManager>.GetInstance().GetWorldDownloadInfo().worldAssetName;
		if( !string.IsNullOrEmpty( assetName ) ){
			m_downloadedWorldMapContext = new WorldObjectBGContext();
			m_downloadedWorldMapContext.data = EL_Singleton<GameManager>.GetInstance().GetWorldDownloadInfo();
		}

		m_webViewIconList = _webViewIconDataList;
		m_itemShopDataList = _itemShopDataList;
	}

	/// <summary>
	/// 毎フレーム処理
	/// </summary>
	void Update() {
		// Waiting states do nothing here; async callbacks move the state forward, and the show
		// states wait for completion delegates set when their scene objects were built.
		switch( m_State ) {
		case STATE.INIT:
			UpdateStateInit();
			break;
		case STATE.WAIT_DOWNLOAD_BG:
			// 背景ダウンロード待ち
			break;
		case STATE.END_DOWNLOAD_BG:
			// 背景ダウンロード完了
			UpdateStateEndDownloadTex();
			break;
		case STATE.WAIT_DOWNLOAD_BUNDLE:
			// バンドルダウンロード待ち
			break;
		case STATE.END_DOWNLOAD_BUNDLE:
			// バンドルダウンロード完了
			UpdateStateEndDownloadBundle();
			break;
		// Switches to MAIN first so the menu is built exactly once per entry into MAIN_BEGIN.
		case STATE.MAIN_BEGIN: {
				// メインスタート
				m_State = STATE.MAIN;

				//GameManager経由でTopMenuを表示。リザルトから戻ってきたときにTopMenuが表示されないことになるので何回やっても表示は安全
				EL_Singleton<GameManager>.GetInstance().InvokeTopMenu( true );
				// QUEST is passed to InvokeBottomMenu together with false.
				EL_Singleton<GameManager>.GetInstance().InvokeBottomMenu( BottomMenuManager.ID.QUEST, false );

				// ボトムメニューマップボタンをフラッシュさせるフラグを戻す
				if( m_isRaidButtonFlash ) {
					EL_Singleton<BottomMenuManager>.I.RaidButtonFlash( true );
					m_isRaidButtonFlash = false;
				}

				// Any previous scene object (event view or menu) is replaced, since every show
				// returns here.
				m_isBanner = true;
				// 一応、何か入っていたら破棄しておく
				Destroy( m_scene_object );
				// シーンオブジェクトの作成
				m_scene_object = (GameObject)Instantiate( Resources.Load( "Prefabs/World/WorldMenu" ) );
				m_scene_object.transform.parent = this.gameObject.transform;
				m_scene_object.transform.localPosition = UnityEngine.Vector3.zero;

				WorldMenu worldMenu = m_scene_object.GetComponent<WorldMenu>();
				if( worldMenu != null ) {
					worldMenu.SetEventWorldAreaIndex( m_worldEventAreaIndex );
					// The downloaded map texture wins; the built-in Resources texture is used only
					// when no download succeeded.
					worldMenu.SetWorldMapTexture( m_downloadedWorldMapTex ?? m_assetWorldMapTex );
					worldMenu.SetObjectBannerContext( m_objBannerContextList );
					worldMenu.SetObjectAreaContext( m_objAreaContextList );
					worldMenu.SetWebViewIconList( m_webViewIconList );
					worldMenu.SetItemShopList( m_itemShopDataList );
					worldMenu.SetWorldMapContext( m_downloadedWorldMapContext );
					worldMenu.SetBeginnerMissionIconHolder( m_beginnerMissionIconHolder );
					// Input stays disabled until MAIN sees the menu in its own MAIN state and no
					// ending talk is pending.
					worldMenu.IsMenuEnable = false;
				}
			}
			break;
		case STATE.MAIN: {
				// Polls each frame; nothing happens until the WorldMenu reports its MAIN state.
				WorldMenu worldMenu = m_scene_object.GetComponent<WorldMenu>();
				if(worldMenu != null && worldMenu.GetCurrentState() != WorldMenu.STATE.MAIN) {
					break;
				}

				// A pending post-pairing talk takes priority; PVN_ENDING_TALK idles until the
				// coroutine sets MAIN again with the talk cleared.
				if( m_endingTalk != null ) {
					// 通常会話
					m_State = STATE.PVN_ENDING_TALK;
					StartCoroutine( StartPvnEndingTalk() );
					break;
				}

				if( m_scene_object != null ) {
					WorldMenu menu = m_scene_object.GetComponent<WorldMenu>();
					if( menu != null ) {
						// Set every frame while in MAIN; the mission flag is cleared before
						// opening so the mission opens only once.
						menu.IsMenuEnable = true;
						//ワールド表示後に行うミッションがあったら開く
						if( m_needOpenMission ) {
							m_needOpenMission = false;
							menu.OpenPendingMission();
						}
					}
				}
			}
			break;
		case STATE.PVN_ENDING_TALK:
			break;
		// Waits for the master fade to finish so the unlock show is not built mid-fade.
		case STATE.NEW_AREA_EVENT_BEGIN:
			// エリア解放演出開始
			if( EL_Singleton<FaderManager>.GetInstance().isFading( FaderManager.TYPE.MASTER ) ) {
				break;
			}
			m_State = STATE.NEW_AREA_EVENT_EXEC;
			// 一応、何か入っていたら破棄しておく
			Destroy( m_scene_object );
			// シーンオブジェクトの作成
			m_scene_object = (GameObject)Instantiate( Resources.Load( "Prefabs/World/WorldEvent" ) );
			m_scene_object.transform.parent = this.gameObject.transform;
			m_scene_object.transform.localPosition = UnityEngine.Vector3.zero;
			WorldEvent worldEvent = m_scene_object.GetComponent<WorldEvent>();
			if( worldEvent != null ) {
				// The completed area index is kept for the next MAIN_BEGIN, which passes it to
				// WorldMenu.SetEventWorldAreaIndex; a pending gold-area show runs before the main
				// menu.
				worldEvent.SetCompleteDelegate( (int area_index) => {
					m_worldEventAreaIndex = area_index;
					if( !CheckNewGoldDungeonAreaEvent() ) {
						m_State = STATE.MAIN_BEGIN;
					} else {
						m_State = STATE.NEW_GOLD_DUNGEON_EVENT_LOAD;
					}
				});
				// All NEW areas collected by Init are handed over together as one list.
				worldEvent.SetEventDataList( m_event_area_data_list );
				worldEvent.SetWorldMapTexture( m_downloadedWorldMapTex ?? m_assetWorldMapTex );
				worldEvent.SetObjectAreaContext( m_objAreaContextList );
				worldEvent.SetWorldMapContext( m_downloadedWorldMapContext );
			}
			break;
		// Same fade wait as the area show, but uses the area-less event prefab for the raid
		// unlock.
		case STATE.NEW_ICON_EVENT_BEGIN:
			// イベントレイド解放演出開始
			if( EL_Singleton<FaderManager>.GetInstance().isFading( FaderManager.TYPE.MASTER ) ) {
				break;
			}
			m_State = STATE.NEW_ICON_EVENT_EXEC;
			// 一応、何か入っていたら破棄しておく
			Destroy( m_scene_object );
			// シーンオブジェクトの作成
			m_scene_object = (GameObject)Instantiate( Resources.Load( "Prefabs/World/WorldEventNoArea" ) );
			m_scene_object.transform.parent = this.gameObject.transform;
			m_scene_object.transform.localPosition = UnityEngine.Vector3.zero;
			WorldEventNoArea eventNoArea = m_scene_object.GetComponent<WorldEventNoArea>();
			if( eventNoArea != null ) {
				// Null is passed as the first argument; completion goes to CompleteNewIconEvent,
				// which shows a dialog before moving on.
				eventNoArea.Initialize( null, () => {
					CompleteNewIconEvent();
				});
				eventNoArea.SetWorldMapTexture( m_downloadedWorldMapTex ?? m_assetWorldMapTex );
				eventNoArea.SetObjectAreaContext( m_objAreaContextList );
				eventNoArea.SetWorldMapContext( m_downloadedWorldMapContext );
			}
			break;
		case STATE.NEW_GOLD_DUNGEON_EVENT_LOAD: {
				//画像DL
				m_State = STATE.NEW_GOLD_DUNGEON_EVENT_LOAD_WAIT;
				DataRequestAction.GoldDungeonAreaData ggdData = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonAreaData();
				// One icon path is built from the gold-area data's ic value plus ".png", so
				// textureArray[0] is that icon on success.
				List<string> requestIconImages = new List<string>() { VoteUtils.GetEventQuestAreaIconPath( ggdData.ic + ".png" ) };
				NetworkRequestManager.GetInstance().requestImagesByPath( requestIconImages, ( result, textureArray ) => {
					// A result of zero or less skips the gold-area show; the built-in map texture
					// is reloaded so the menu still has a background.
					if( result <= 0 ) {
						//ワールドマップがDLされていない場合はエリア下のマップがないので
                        //デフォルトのものを設定しておく
                        m_assetWorldMapTex = Resources.Load<Texture2D>(WORLDMAP_TEX_PATH);
						m_State = STATE.MAIN_BEGIN;
					} else {
						m_goldDungeonAreaTex = textureArray[ 0 ];
						m_State = STATE.NEW_GOLD_DUNGEON_EVENT_BEGIN;
					}
				}, 0 );
				break;
			}
		case STATE.NEW_GOLD_DUNGEON_EVENT_LOAD_WAIT:
			break;
		// Reuses the WorldEvent prefab in gold-dungeon mode with the downloaded icon instead of
		// the queued area list.
		case STATE.NEW_GOLD_DUNGEON_EVENT_BEGIN:
			//初ゴルドエリア解放演出
			if( EL_Singleton<FaderManager>.GetInstance().isFading( FaderManager.TYPE.MASTER ) ) {
				break;
			}
			m_State = STATE.NEW_GOLD_DUNGEON_EVENT_EXEC;
			// 一応、何か入っていたら破棄しておく
			Destroy( m_scene_object );
			// シーンオブジェクトの作成
			m_scene_object = (GameObject)Instantiate( Resources.Load( "Prefabs/World/WorldEvent" ) );
			m_scene_object.transform.parent = this.gameObject.transform;
			m_scene_object.transform.localPosition = UnityEngine.Vector3.zero;
			WorldEvent worldEvent2 = m_scene_object.GetComponent<WorldEvent>();
			if( worldEvent2 != null ) {

				DataRequestAction.GoldDungeonAreaData ggdData = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonAreaData();
				worldEvent2.SetWorldMapTexture( m_downloadedWorldMapTex ?? m_assetWorldMapTex );
				worldEvent2.SetWorldMapContext( m_downloadedWorldMapContext );
				worldEvent2.SetObjectAreaContext( m_objAreaContextList );
				worldEvent2.IsGoldDungeon = true;
				worldEvent2.GoldDungeonIcon = m_goldDungeonAreaTex;
				worldEvent2.GoldDungeonData = ggdData;
				// Clearing opAnm makes CheckNewGoldDungeonAreaEvent return false afterwards for
				// this data, so the show does not repeat when other paths check it again.
				worldEvent2.SetCompleteDelegate( (int area_index) => {
					ggdData.opAnm = false;
					m_State = STATE.MAIN_BEGIN;
				} );
			}
			break;
		// The first-world effect is requested as one bundle by name and version; the state moves
		// to the wait state before the async load begins.
		case STATE.OPEN_WORLD: {
				// First world開放演出リソースロード
				GameManager gm = EL_Singleton<GameManager>.GetInstance();
				List<LoadCommand> loadTextureCmds = new List<LoadCommand>();
				loadTextureCmds.Add( new LoadCommand( Utils.MakeEffectActString( gm.FirstWorldOpenEffect ), gm.FirstWorldOpenEffectVersion ) );
				m_State = STATE.OPEN_WORLD_WAIT_DL;
				//ownerは設定しないことにした
				EL_Singleton<ResourceManager>.I.Load( loadTextureCmds, ( resHolder ) => {
					// If the effect bundle is not in the result, the opening show is skipped and
					// the flow goes to the area, raid or main state, in that order; gold-area data
					// is not checked on this path.
					if( !resHolder.TryGetValue( Utils.MakeEffectActString( gm.FirstWorldOpenEffect ), out m_firstWorldEffectHolder ) ) {
						if( CheckNewAreaEvent() ) {
							m_State = STATE.NEW_AREA_EVENT_BEGIN;
						} else if( CheckNewRaidAreaEvent() ) {
							m_State = STATE.NEW_ICON_EVENT_BEGIN;
						} else {
							m_State = STATE.MAIN_BEGIN;
						}
						// Fades in here because UpdateStateEndDownloadBundle leaves the fade to
						// this state.
						EL_Singleton<FaderManager>.GetInstance().FadeIn_Master( null );
						return;
					}
					m_State = STATE.OPEN_WORLD_BEGIN;
					EL_Singleton<SoundManager>.GetInstance().StopBGM();
					EL_Singleton<FaderManager>.GetInstance().FadeIn_Master( null );
				}, null );
			}
			break;
		case STATE.OPEN_WORLD_BEGIN:
			//First world開放演出開始
			EL_Singleton<GameManager>.GetInstance().DestroyTopMenu();
			EL_Singleton<GameManager>.GetInstance().DestroyBottomMenu();

			m_scene_object = (GameObject)Instantiate( Resources.Load( "Prefabs/World/NewWorldController" ) );
			m_scene_object.transform.parent = this.gameObject.transform;
			m_scene_object.transform.localPosition = UnityEngine.Vector3.zero;
			NewWorldController controller = m_scene_object.GetComponent<NewWorldController>();
			if( controller != null ) {
				controller.SetFirstWorldEffectHolder( m_firstWorldEffectHolder );
				controller.SetWorldMapTexture( m_downloadedWorldMapTex ?? m_assetWorldMapTex );
				controller.SetObjectAreaContext( m_objAreaContextList );
				controller.SetWorldMapContext( m_downloadedWorldMapContext );
				controller.SetOnFinishDelegate( () => {
					EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.NewArea );
					// After the opening show ends, a notice dialog appears, and only closing it
					// picks the next state.
					Utils.ShowSimpleOkDialog(GameString.GetString("NOTICE_VISIT_NEWWORLD"), delegate {
						// Marking world 2 as visited makes CheckFirstWorld return false later, so
						// the opening plays once per player.
						if( EL_Singleton<GameManager>.GetInstance().GetCurrentWorldId() == 2 ) {
							EL_Singleton<PlayersStatus>.GetInstance().SetHasVisitedWorld2( 1 );
						}
						if( CheckNewAreaEvent() ) {
							m_State = STATE.NEW_AREA_EVENT_BEGIN;
						} else if( CheckNewRaidAreaEvent() ) {
							m_State = STATE.NEW_ICON_EVENT_BEGIN;
						} else {
							m_State = STATE.MAIN_BEGIN;
						}
					});
				} );
				// Set after the finish delegate is attached; the delegate later overwrites this
				// state when the show ends.
				m_State = STATE.OPEN_WORLD_EXECUTE;
			} else {
				// エラー
				m_State = STATE.MAIN_BEGIN;
			}
			break;
		case STATE.COMING_SOON:
			{
				// COMING SOONリソースロード
				m_State = STATE.COMING_SOON_WAIT_DL;
				// The coming-soon image path comes from the next-story name that CheckComingSoon
				// stored.
				NetworkRequestManager.GetInstance().requestImagesByPath( new string[] { MakeNextStoryImagePath( m_ComingSoonTextureName ) }, ( result, textures ) => {
					// Only a negative result counts as failure here, unlike the gold-area request,
					// which also treats zero as failure.
					if( result < 0 ) {
						EL_Singleton<FaderManager>.GetInstance().FadeIn_Master( null );
						if( !CheckNewGoldDungeonAreaEvent() ) {
							m_State = STATE.MAIN_BEGIN;
						} else {
							m_State = STATE.NEW_GOLD_DUNGEON_EVENT_LOAD;
						}
					} else {
						m_State = STATE.COMING_SOON_EXEC;
						EL_Singleton<SoundManager>.GetInstance().StopBGM();

						// COMING SOON表示
						EL_Singleton<FaderManager>.GetInstance().FadeIn_Master( null );
						GameObject comingSoonObj = Instantiate( Resources.Load( "Prefabs/System/ComingSoon" ) ) as GameObject;
						// The coming-soon view is parented to the GUI manager, not to this
						// manager, so replacing m_scene_object does not remove it.
						comingSoonObj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
						Texture2D nextstory = textures[ 0 ];
						comingSoonObj.GetComponent<ComingSoon>().Open( nextstory, () => {
							EL_Singleton<FaderManager>.GetInstance().FadeIn_Master( null );

							// The downloaded next-story texture is destroyed when the view closes,
							// before the state returns to MAIN_BEGIN.
							Utils.DestroyTexture( ref nextstory );
							m_State = STATE.MAIN_BEGIN;
						} );
					}
				}, 0 );
			}
			break;
		case STATE.COMING_SOON_WAIT_DL:
			break;
		}
	}

	void OnDestroy() {
		// The built-in map texture came from Resources.Load, so it is released with UnloadAsset
		// instead of being destroyed like downloaded textures.
		if( m_assetWorldMapTex != null ) {
			Resources.UnloadAsset( m_assetWorldMapTex );
			m_assetWorldMapTex = null;
		}
		if( m_downloadedWorldMapTex != null ) {
			Utils.DestroyTexture( ref m_downloadedWorldMapTex );
		}
		Utils.DestroyTexture( ref m_goldDungeonAreaTex );
		// Bundle holders are disposed only when the ResourceManager reports the stored dictionary
		// as a valid loaded list.
		if( ResourceManager.IsValidLoadedList( m_assetResHolder ) ){
			ResourceManager.DisposeResourceHolder( ref m_assetResHolder );
		}
	}

	/// <summary>
	/// STATE.INITでの処理
	/// </summary>
	private void UpdateStateInit() {
		// Moves to the wait state first; the background loaders' callbacks, or the synchronous
		// built-in fallback, set END_DOWNLOAD_BG.
		m_State = STATE.WAIT_DOWNLOAD_BG;
		//サーバーから背景情報が取得できた場合
		if( m_downloadedWorldMapContext != null && m_downloadedWorldMapContext.data != null &&
			!string.IsNullOrEmpty( m_downloadedWorldMapContext.data.worldAssetName ) ) {
			DownLoadBGBundle();
		} else {
			DownLoadBGTexture();
		}
	}
	
	/// <summary>
	/// 背景用アセットバンドルダウンロード
	/// </summary>
	private void DownLoadBGBundle() {
		List<LoadCommand> loadCommands = new List<LoadCommand>();

		// The bundle key is built by MakeWorldBGString; the same key is used to look up the holder
		// in the callback.
		loadCommands.Add( new LoadCommand( Utils.MakeWorldBGString( m_downloadedWorldMapContext.data.worldAssetName ), m_downloadedWorldMapContext.data.worldAssetVersion ) );

		EL_Singleton<ResourceManager>.I.Load( loadCommands, ( resHolder ) => {
			// The holder is written straight into the background context; when the bundle is
			// missing from the result, the plain texture path is tried instead.
			if( !resHolder.TryGetValue( Utils.MakeWorldBGString( m_downloadedWorldMapContext.data.worldAssetName ), out m_downloadedWorldMapContext.resHolder ) ) {
				DownLoadBGTexture();
			} else {
				m_State = STATE.END_DOWNLOAD_BG;
			}
		} );
	}

	/// <summary>
	/// 背景用テクスチャダウンロード
	/// </summary>
	private void DownLoadBGTexture() {
		//ゲームマネージャーから返ってきたファイル名をDLにして返す
		var gm = EL_Singleton<GameManager>.GetInstance();
		// An empty map name means no downloadable texture; only world 1 has a built-in fallback.
		var worldMapName = EL_Singleton<GameManager>.GetInstance().GetWorldDownloadInfo().worldMap;
		if( string.IsNullOrEmpty( worldMapName ) ) {
			//ワールドマップファイル名の取得に失敗した場合
			if( gm.GetCurrentWorldId() != 1 ) {
				//ワールドマップが読み込めない場合、諦める
				gm.SetCurrentWorldId(1);
				gm.SetNextWorldId(1);
				gm.ChangeScene( GameManager.SceneState.FATAL );
				return;
			}
			//1ワールドに関しては、アセットのものを利用する
			m_assetWorldMapTex = Resources.Load<Texture2D>(WORLDMAP_TEX_PATH);
			m_State = STATE.END_DOWNLOAD_BG;
		}
		else {
			// For example a map name of "w2" is requested as "world/w2.png".
			List<string> requestWorldMapImages = new List<string>() { MakeWorldMapImagePath( worldMapName ) };
			NetworkRequestManager.GetInstance().requestImagesByPath( requestWorldMapImages, ( result, textureArray ) => {
				// Failure covers a negative result, an unexpected texture count or a null texture;
				// world 1 then falls back to the built-in texture, others go to FATAL.
				if( result < 0 || textureArray.Length != 1 || textureArray[ 0 ] == null ) {
					//ワールドマップがDLされていない場合はエリア下のマップがないので
					if( gm.GetCurrentWorldId() != 1 ) {
						//ワールドマップが読み込めない場合、諦める
						gm.SetCurrentWorldId(1);
						gm.SetNextWorldId(1);
						gm.ChangeScene(GameManager.SceneState.FATAL);
						return;
					}
					m_assetWorldMapTex = Resources.Load<Texture2D>(WORLDMAP_TEX_PATH);
				} else {
					m_downloadedWorldMapTex = textureArray[ 0 ];
				}

				m_State = STATE.END_DOWNLOAD_BG;
			}, 0 );
		}
	}

	/// <summary>
	/// テクスチャダウンロード完了時の処理
	/// </summary>
	private void UpdateStateEndDownloadTex() {
		// バンドルダウンロード開始
		List<LoadCommand> loadCommands = new List<LoadCommand>();

		// The set is shared by the banner and area-icon passes and cleared between them, so each
		// pass adds one load per entry that the set treats as distinct.
		HashSet<AssetFileData> bundleFileList = new HashSet<AssetFileData>();
		int c = m_objBannerContextList.Count;
		for( int i = 0; i < c; ++i ) {
			WorldObjectBannerContext objContext = m_objBannerContextList[ i ];

			// Banners with no data or no asset name get no load command and keep a null holder.
			if( objContext.data == null || string.IsNullOrEmpty( objContext.data.assetName ) ) {
				continue;
			}

			bundleFileList.Add( new AssetFileData( objContext.data.assetName, objContext.data.assetVer ) );
		}
		foreach( AssetFileData assetData in bundleFileList ) {
			// Banner bundles are keyed by MakeUIPartsString and area icons by
			// MakeWorldAreaIconString; the callback looks them up with the same builders.
			loadCommands.Add( new LoadCommand( Utils.MakeUIPartsString( assetData.FileName ), assetData.VersionId ) );
		}

		bundleFileList.Clear();
		c = m_objAreaContextList.Count;
		for( int i = 0; i < c; ++i ) {
			WorldObjectAreaContext objContext = m_objAreaContextList[ i ];

			if( objContext.data == null || string.IsNullOrEmpty( objContext.data.iconAssetName ) ) {
				continue;
			}

			bundleFileList.Add( new AssetFileData( objContext.data.iconAssetName, objContext.data.iconAssetVer ) );
		}
		foreach( AssetFileData assetData in bundleFileList ) {
			loadCommands.Add( new LoadCommand( Utils.MakeWorldAreaIconString( assetData.FileName ), assetData.VersionId ) );
		}

		// ビギナーズミッションのアイコンを取得
		string beginnerMissionIconAssetName = string.Empty;
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if( gm != null ) {
			beginnerMissionIconAssetName = gm.GetBeginnerMissionIconAssetName();
			if( !string.IsNullOrEmpty( beginnerMissionIconAssetName ) ) {
				// The beginner-mission icon is queued whenever GameManager gives a name, even if
				// the player's mission is off; that setting is checked only in the callback.
				loadCommands.Add( new LoadCommand( Utils.MakeUIPartsString( beginnerMissionIconAssetName ), gm.GetBeginnerMissionIconAssetVer() ) );
			}
		}
		//-------------

		if( loadCommands.Count <= 0 ) {
			// With nothing to load, the bundle step is skipped and the next frame goes straight to
			// choosing a show.
			m_State = STATE.END_DOWNLOAD_BUNDLE;
		} else {
			m_State = STATE.WAIT_DOWNLOAD_BUNDLE;
			//ownerは設定しないことにした
			EL_Singleton<ResourceManager>.I.Load( loadCommands, ( resHolder ) => {
				// The whole dictionary is kept so OnDestroy can dispose every loaded bundle.
				m_assetResHolder = resHolder;
				c = m_objBannerContextList.Count;
				for( int i = 0; i < c; ++i ) {
					WorldObjectBannerContext objContext = m_objBannerContextList[ i ];
					// Lookup results are not checked; a context whose bundle is absent gets a null
					// holder from TryGetValue.
					if( !resHolder.TryGetValue( Utils.MakeUIPartsString( objContext.data.assetName ), out objContext.resHolder ) ) {
					}
				}
				c = m_objAreaContextList.Count;
				for( int i = 0; i < c; ++i ) {
					WorldObjectAreaContext objContext = m_objAreaContextList[ i ];
					if( !resHolder.TryGetValue( Utils.MakeWorldAreaIconString( objContext.data.iconAssetName ), out objContext.resHolder ) ) {
					}
				}

				//ビギナーズミッションのアイコンリソースのロード
				bool isEnableBMission = EL_Singleton<PlayersStatus>.GetInstance().GetIsEnableBeginnerMission();
				// The icon holder is stored only when the player's beginner mission is on, so
				// WorldMenu receives null otherwise.
				if( isEnableBMission ) {
					if( !string.IsNullOrEmpty( beginnerMissionIconAssetName ) ) {
						if( !resHolder.TryGetValue( Utils.MakeUIPartsString( beginnerMissionIconAssetName ), out m_beginnerMissionIconHolder ) ) {
						}
					}
				}
				//-------------------------

				m_State = STATE.END_DOWNLOAD_BUNDLE;
			}, null );
		}
	}

	/// <summary>
	/// バンドルダウンロード完了時の処理
	/// </summary>
	private void UpdateStateEndDownloadBundle() {
		// Set false for the first-world and coming-soon paths because their load callbacks fade in
		// themselves.
		bool fadinMaster = true;

		// Checked in priority order, and only the first match runs: notification link, first-world
		// opening, coming soon, new area, raid icon, gold area, plain main.
		if( EL_Singleton<NotificationAreaLinkManager>.GetInstance() != null ) {
			m_State = STATE.MAIN_BEGIN;
		} else if( CheckFirstWorld() ) {
			fadinMaster = false;
			m_State = STATE.OPEN_WORLD;
		} else if( CheckComingSoon() ) {
			fadinMaster = false;
			m_State = STATE.COMING_SOON;
		} else if( CheckNewAreaEvent() ) {
			m_State = STATE.NEW_AREA_EVENT_BEGIN;
		} else if( CheckNewRaidAreaEvent() ) {
			m_State = STATE.NEW_ICON_EVENT_BEGIN;
		} else if( CheckNewGoldDungeonAreaEvent() ) {
			m_State = STATE.NEW_GOLD_DUNGEON_EVENT_LOAD;
        } else {
			// フェードイン
			m_State = STATE.MAIN_BEGIN;
		}

		//FirstWorldの場合フェードは別で行う
		if(fadinMaster) {
			EL_Singleton<FaderManager>.GetInstance().FadeIn_Master( null );
		}
	}

	/// <summary>
	/// ファースト開放演出をチェック
	/// </summary>
	/// <returns></returns>
	private bool CheckFirstWorld() {
		var pl = EL_Singleton<PlayersStatus>.GetInstance();
		
		var gm = EL_Singleton<GameManager>.GetInstance();
		// The opening needs an effect name and a version of at least 1, and applies only in world
		// 2 before the player has visited it.
		if(string.IsNullOrEmpty(gm.FirstWorldOpenEffect) || 
			gm.FirstWorldOpenEffectVersion < 1) {
			return false;
		}

		if(EL_Singleton<GameManager>.GetInstance().GetCurrentWorldId() == 2 &&
			pl.GetHasVisitedWorld2()==0) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// COMING SOON演出の確認
	/// </summary>
	private bool CheckComingSoon() {
		// Only the last area can set checkViewed, so in practice the loop looks at the last entry,
		// which must be at least NEW with no following area past LOCKED.
		for( int i = 0; i < m_areaDataList.Count; i++ ) {

			AreaData areaData = m_areaDataList[ i ] as AreaData;
			// The last entry has no next area, so its next state is treated as 0.
			AreaData nextAreaData = ( i + 1 >= m_areaDataList.Count ? null : m_areaDataList[ i + 1 ] as AreaData );

			Consts.PROGRESS currState = (Consts.PROGRESS)( areaData == null ? 0 : areaData.state );
			Consts.PROGRESS nextState = (Consts.PROGRESS)( nextAreaData == null ? 0 : nextAreaData.state );

			if( currState < Consts.PROGRESS.NEW || nextState > Consts.PROGRESS.LOCKED ) {
				continue;
			}

			// 表示済みのデータを取得
			int viewedAreaIndex = EL_Singleton<PlayersStatus>.GetInstance().m_ComingSoonViewed;
			int viewedWorldId = EL_Singleton<PlayersStatus>.GetInstance().m_ComingSoonViewedWroldId;

			// Coming Soonを表示するか
			bool checkViewed = false;
			// For example with three areas, i is 2: world 2 over a viewed world 1 shows it; the
			// same world with viewed index 1 shows it, but viewed index 2 does not.
			if( i == m_areaDataList.Count - 1 ) {
				if( areaData.worldId > viewedWorldId ) {
					checkViewed = true;
				} else if( areaData.worldId == viewedWorldId && i > viewedAreaIndex ) {
					checkViewed = true;
				}
			}

			if( !checkViewed ) {
				continue;
			}

			// Coming Soonを表示する情報を保持しておく
			EL_Singleton<PlayersStatus>.GetInstance().m_ComingSoonViewed = i;
			EL_Singleton<PlayersStatus>.GetInstance().m_ComingSoonViewedWroldId = areaData.worldId;
			m_ComingSoonTextureName = EL_Singleton<GameManager>.GetInstance().GetWorldDownloadInfo().nextStory;
			break;
		}

		// The result depends only on whether a texture name is stored; an empty next-story name
		// gives false even after the markers above were updated.
		return !string.IsNullOrEmpty( m_ComingSoonTextureName );
	}

	/// <summary>
	/// 新エリア解放演出の確認
	/// </summary>
	private bool CheckNewAreaEvent() {
		// エリアの解放情報は、チュートリアルとクエスト選択の処理で変更している
		return m_event_area_data_list.Count > 0;
    }

	/// <summary>
	/// 新エリア解放演出の確認(新レイドエリアの存在確認だけ)
	/// </summary>
	private bool CheckNewRaidAreaEvent() {
		// True only when raid data exists and is flagged as first-time.
		return EL_Singleton<GameManager>.GetInstance().GetRaidAreaData() != null && EL_Singleton<GameManager>.GetInstance().GetRaidAreaData().isFirst;
	}

	/// <summary>
	/// 初ゴルドエリア解放演出をチェック
	/// </summary>
	/// <returns></returns>
	private bool CheckNewGoldDungeonAreaEvent() {
		//初ゴルドエリア解放演出を行うがどうか
		var ggdData = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonAreaData();
		// Driven by the server's opAnm flag, which the gold-area show clears when it finishes.
		return ( ggdData != null && ggdData.opAnm ); //サーバーから返される情報に従う
	}

	/// <summary>
	/// ペアリング後会話イベント処理
	/// </summary>
	private IEnumerator StartPvnEndingTalk() {
		// Banner and login-quiz buttons are hidden while the talk plays and shown again
		// afterwards.
		WorldMenu worldMenu = m_scene_object.GetComponent<WorldMenu>();
		if( worldMenu != null ) {
			worldMenu.DisableWorldBannerIcon();
			worldMenu.DisableLoginQuizButton();
		}

		if( m_endingTalk != null ) {
			// Runs PlayTalkStory with the first image, sound, sound-effect and script set of the
			// ending talk, waiting until it finishes.
			yield return StartCoroutine( PlayTalkStory( this.gameObject, m_endingTalk.images_1, m_endingTalk.sounds_1, m_endingTalk.ses_1, m_endingTalk.script_1 ) );
		}
		m_endingTalk = null;

		if( worldMenu != null ) {
			worldMenu.EnableWorldBannerIcon();
			worldMenu.EnableLoginQuizButton();
		}
		// Clearing m_endingTalk first keeps MAIN from starting the talk again on the next frame.
		m_State = STATE.MAIN;
		yield break;
	}

	/// <summary>
	/// 会話イベント
	/// </summary>
	public IEnumerator PlayTalkStory( GameObject owner, string images, string sounds, string ses, string script ) {
		// An empty script skips the talk entirely, including the downloads and BGM restore.
		if( string.IsNullOrEmpty( script ) ) {
			yield break;
		}

		// The BGM index is recorded before the talk so it can be restored if the talk changes the
		// music.
		int lastBgmIndex = EL_Singleton<SoundManager>.GetInstance().LastBgmIndex;

		// 以下、ダウンロード&会話制御
		bool isEnd = false;
		TalkStoryUtil.DownloadImages( images, ( Texture2D[] textures ) => {
			isEnd = true;
		} );
		// Each wait yields one frame at a time until its callback sets isEnd; images, sounds and
		// the talk run strictly in that order.
		while( !isEnd ) {
			yield return 0;
		}

		isEnd = false;
		TalkStoryUtil.DownloadSounds( sounds, ses, () => {
			isEnd = true;
		} );
		while( !isEnd ) {
			yield return 0;
		}
		

		// When no talk object is created, the talk is skipped but the BGM check below still runs.
		GameObject talkObj = TalkStoryUtil.GenTalkObject( owner );
		if( talkObj != null ) {
			isEnd = false;
			TalkStoryUtil.StartTalk( owner, script, () => {
				isEnd = true;
			} );

			while( !isEnd ) {
				yield return 0;
			}
		}
		//直前に流れていたBGMを再生する
		if( EL_Singleton<SoundManager>.GetInstance().LastBgmIndex != lastBgmIndex ) {
			EL_Singleton<SoundManager>.GetInstance().PlayBgm( (SoundManager.BGM)lastBgmIndex );
		}
		yield break;
	}

	/// <summary>
	/// ワールドマップ画像パスの作成
	/// </summary>
	private string MakeWorldMapImagePath( string filename ) {
		// For example "w2" becomes "world/w2.png".
		return "world/" + filename + ".png";
	}

	/// <summary>
	/// ComingSoon画像パスの作成
	/// </summary>
	private string MakeNextStoryImagePath( string filename ) {
		// For example "s3" becomes "area/s3.png".
		return "area/" + filename + ".png";
	}

	/// <summary>
	/// 新エリア演出（イベントレイド）完了時の処理完了
	/// </summary>
	private void CompleteNewIconEvent() {
		// The state changes only after the player closes the dialog; until then the icon show's
		// exec state stays idle.
		Utils.ShowSimpleOkDialog(GameString.GetString("WORLD_EVENT_RAID_TITLE"), GameString.GetString("WORLD_EVENT_RAID_OPEN"), delegate {
			// レイド開放通知なうなので、マップボタンを点滅させてみる
			m_isRaidButtonFlash = true;

			if( !CheckNewGoldDungeonAreaEvent() ) {
				//特別クエストイベントの場合、通知の演出の後にメインを呼び出すようにする
				m_State = STATE.MAIN_BEGIN;
			} else {
				m_State = STATE.NEW_GOLD_DUNGEON_EVENT_LOAD;
			}
		});
	}

	/// <summary>
	/// エリアクエスト開始
	/// </summary>
	/// <param name="_area_data">エリア情報</param>
	public void InvokeArea( AreaData _area_data ) {
		// エリアクエスト開始
		EL_Singleton<GameManager>.GetInstance().SetNextAreaData( _area_data );
		// The area data is set before the scene change is requested.
		EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.AREA );

	}

	/// <summary>
	/// レジェンドボタンを押した場合の通知
	/// </summary>
	/// <param name="_isLegend"></param>
	public virtual void OnTapLegendButton( bool _isLegend ) {
		// A legend tap deactivates this manager's GameObject, which also stops Update and so
		// pauses the state machine until it is reactivated.
		bool is_active = !_isLegend;
		gameObject.SetActive( is_active );
	}

	/// <summary>
	/// 移動系アイコンの移動処理を登録
	/// </summary>
	public bool RegisterMoveIcon(Transform t) {
		// Returns false without a controller; otherwise the controller's result is passed through.
		if(m_moveCtrl == null) {
			return false;
		}
		return m_moveCtrl.RegisterTarget(t);
	}

	/// <summary>
	/// 移動系アイコンの移動処理を解除
	/// </summary>
	public bool UnregisterMoveIcon(Transform t) {
		// Same guard as RegisterMoveIcon; the controller decides whether the transform was
		// registered.
		if(m_moveCtrl == null) {
			return false;
		}
		return m_moveCtrl.UnregisterTarget(t);
	}

#endregion
}
