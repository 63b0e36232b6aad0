using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ゲームマネージャ シーン遷移.
/// ChangeSceneで予約されたシーンへ、通信(SetNetworkRequest)とフェードアウトの完了を待って切り替えます.
/// </summary>
public partial class GameManager : EL_Singleton<GameManager>
{
	/// <summary>
	/// ゲームマネージャの状態.
	/// </summary>
	public enum State
	{
		IDLE,					// 待機中
		NETWORKREQUEST,			// 遷移先シーンの通信中
		CHANGE_SCENE,			// シーン切り替え
		PRELOAD_FOR_RESUME,		// レジューム前の読み込み中
	}

	/// <summary>
	/// シーン.
	/// </summary>
	public enum SceneState
	{
		NONE,
		TITLE_MAIN,
		PROLOGUE,
		WORLD,
		AREA,
		EVENT_QUEST_AREA,
		QUEST,
		QUEST_MAP,
		BATTLE,
		RESULT,
		RETRY_QUEST,
		CARD_MAIN,
		CARD_DECK,
		SHOP_MAIN,
		GACHA_MAIN,
		FRIEND_MAIN,
		GUILD_MAIN,
		PRESENT_MAIN,
		SERIAL_CODE,
		RAID_BATTLE,
		REBOOT_RAID_BATTLE,
		EVENT_VOTE,
		GOLD_DUNGEON,
		PRIZE_BOX,
		EVENT_PORTAL,
		TOWER_DUNGEON,
		TOWER_MAIN,
		TOURNAMENT,
		TORNAMENT_CHOOSE_ENE_PANEL,
		EVENT_AREA_EXPANSION_SCENE,
		EVENT_EXPANSION_SCENE,
		EVENT_IDOL_CATS2,
		GP_AWARDS,
		GALLERY,
		COLLECTION,
		TournamentQuestMap,
		TournamentQuizFailed,
		BattleLoad,
		SOFTWARE_RESET,
		FATAL,
		NUM
	}

	/// <summary>
	/// レイヤー.
	/// </summary>
	public enum Layer
	{
		Default	= 0,
		/// <summary>
		/// 8 is the first layer index Unity leaves for user layers, and the value must match the
		/// layer set up in the project.
		/// </summary>
		World	= 8,
	}

	// ゲームマネージャの状態
	public State CurrentState = State.IDLE;

	// シーン
	private SceneState currentScene = SceneState.NONE;
	private SceneState nextScene = SceneState.NONE;
	private SceneState prevScene = SceneState.NONE;

	// 初回のタイトル表示か
	public bool isFirstTitle = true;

	// GUIのルート
	public GameObject GuiManager;
	// GUIカメラ
	public Camera UICamera;
	// フィールドカメラ
	public Camera FieldCamera;

	// 各シーンのオブジェクト
	private GameObject titleMain;
	private GameObject prologue;
	private GameObject world;
	private GameObject area;
	private GameObject quest;
	private GameObject resultMain;
	private GameObject cardMain;
	private GameObject shopMain;
	private GameObject gachaMain;
	private GameObject friendMain;
	private GameObject guildMain;
	private GameObject presentMain;
	private GameObject serialCode;
	private GameObject prizeBoxMain;
	private GameObject topMenu;
	private GameObject bottomMenu;
	private GameObject m_voteMain;
	private GameObject m_voteResult;
	private GameObject m_goldDungeon;
	private GameObject m_eventPortal;
	private GameObject m_towerDungeon;
	private GameObject m_raidBattleMain;
	private GameObject m_NpcManageObj;
	private Component m_raidLoadingObj;
	private CameraAttachObjectController m_battleCamAttachObjCtrl;

	// 戦闘
	private GameObject m_battleField;
	private GameObject _battleUI;
	private BattleUI m_battleUI;

	/// <summary>
	/// 戦闘UIのオブジェクト.
	/// </summary>
	public GameObject battleUI
	{
		get { return _battleUI; }
	}

	public static GameManager Instance
	{
		get { return GetInstance(); }
	}

	public BattleUI GetBattleUI()
	{
		return m_battleUI;
	}

	public GameObject GetBattleField()
	{
		return m_battleField;
	}

	public SceneState GetCurrentScene()
	{
		return currentScene;
	}

	public SceneState GetNextScene()
	{
		return nextScene;
	}

	public SceneState GetPrevScene()
	{
		return prevScene;
	}

	public bool IsSoftwareReset()
	{
		return m_isSoftwareReset;
	}

	protected override void Awake()
	{
		base.Awake();
		// DontDestroyOnLoad keeps the manager and the scene objects it holds across Unity scene
		// loads.
		DontDestroyOnLoad(gameObject);
		EffectManager.CreateInstance();
	}

	void Start()
	{
		ChangeScene( SceneState.TITLE_MAIN );
	}

	void Update()
	{
		switch( CurrentState )
		{
		// The switch waits until the master fader has fully faded out and stopped moving. Until
		// then this state is checked again every frame.
		case State.CHANGE_SCENE:
			// フェードアウトが終わってから切り替えます
			if( EL_Singleton<FaderManager>.GetInstance().isFade( FaderManager.TYPE.MASTER ) && !EL_Singleton<FaderManager>.GetInstance().isFading( FaderManager.TYPE.MASTER ) )
			{
				// Going back to IDLE first stops the next Update from switching again while the
				// new scene is still waiting a frame to be invoked.
				CurrentState = State.IDLE;
				// DestroyScene reads nextScene to decide whether the quest object survives, so it
				// must run before currentScene is overwritten.
				DestroyScene( currentScene );
				currentScene = nextScene;
				// クエストのシーンに切り替わったら、クエストの開始と前のクエストの終了(開始時の保存でデータを消去済み)のフラグを戻します
				if( currentScene == SceneState.QUEST || currentScene == SceneState.RETRY_QUEST ) {
					isGotoInGame = false;
					isGotoOutGame = false;
				}
				// nextScene equals currentScene here. It is passed by value now, so a ChangeScene
				// before the next frame does not alter which scene is invoked.
				StartCoroutine( InvokeSceneNextFrame( nextScene ) );
			}
			break;
		}
	}

	// 破棄したシーンはフレームの終わりに消えるので、次のシーン(同じシーンでも)は次のフレームで呼び出します.
	private IEnumerator InvokeSceneNextFrame( SceneState scene )
	{
		yield return null;
		InvokeScene( scene );
	}

	/// <summary>
	/// 遷移先のシーンに必要な通信を行います.
	/// 通信が終わるとCurrentStateをCHANGE_SCENEにします.
	/// </summary>
	private void SetNetworkRequest()
	{
		// Every case must end by setting CurrentState to CHANGE_SCENE, directly or in its
		// callback; a case that never does leaves the transition waiting. Scenes with no case,
		// such as TITLE_MAIN, QUEST and BATTLE, switch without a request.
		switch( nextScene )
		{
		case SceneState.WORLD:
			NetworkRequestManager.GetInstance().requestAreaDataList( nextWorldId, AbstractNetworkAction.userId, DelegateAreaDataList, false );
			break;

		case SceneState.AREA:
		case SceneState.EVENT_QUEST_AREA:
		case SceneState.QUEST_MAP:
			// With no nextAreaData the previous currentAreaData is kept, so the stage list is
			// requested again for the area already loaded.
			if( nextAreaData != null ) {
				currentAreaData = nextAreaData;
			}
			RequestStageDataList();
			break;

		case SceneState.PROLOGUE:
			NetworkRequestManager.GetInstance().requestTutorialChoosingCardList( DelegateTutorialChoosingCardList );
			break;

		case SceneState.SERIAL_CODE:
			NetworkRequestManager.GetInstance().requestSendSerialList( DelegateSerialList );
			break;

		case SceneState.GACHA_MAIN:
			NetworkRequestManager.GetInstance().requestGachaListData( DelegateGachaDataList );
			break;

		case SceneState.PRESENT_MAIN:
			if( EL_Singleton<PlayersStatus>.GetInstance().IsNewPresentBox ) {
				EL_Singleton<PlayersStatus>.GetInstance().LoadPresentFilterSettings();
				requestNewPresentList( 1, () => { CurrentState = State.CHANGE_SCENE; } );
			} else {
				requestPresentList( 1, () => { CurrentState = State.CHANGE_SCENE; } );
			}
			break;

		case SceneState.FRIEND_MAIN:
			// フォロー・フォロワー数(フレンドメニューが表示します)
			NetworkRequestManager.GetInstance().requestFollowerFollowingNum( ( int result, FriendTotalNumData data ) => {
				SetFriendTotalNumData( data );
				OnChangeSceneRequestComplete( result );
			} );
			break;

		case SceneState.GUILD_MAIN:
			NetworkRequestManager.GetInstance().requestGuildInfo( EL_Singleton<PlayersStatus>.GetInstance().currentAreaId, DelegateGuildInfo );
			break;

		case SceneState.PRIZE_BOX:
			CheckDownloadPrizeBoxResource();
			break;

		case SceneState.GOLD_DUNGEON:
			{
				GoldDungeonAreaAction action = new GoldDungeonAreaAction();
				action.OnComplete += OnGoldDungeonAreaRequestComplete;
				action.Connect();
			}
			break;

		case SceneState.EVENT_PORTAL:
			{
				EventPortalAction action = new EventPortalAction();
				action.OnComplete += OnEventPortalAreaRequestComplete;
				action.Connect();
			}
			break;

		case SceneState.RAID_BATTLE:
		case SceneState.REBOOT_RAID_BATTLE:
			NetworkRequestManager.GetInstance().RequestRaidAreaData( OnRequestRaidAreaData, HasRematchRoomData, getIsFromeDeckScene() );
			break;

		case SceneState.RESULT:
			{
				// 戦闘ログを送り、報酬を受け取ってから結果画面へ
				PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
				QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
				onResultConnectionCompleteDelegate = ( int _result ) => { CurrentState = State.CHANGE_SCENE; };
				// サブミッション(クエスト達成条件)の判定に使う、このクエストの結果 (会話だけのクエストにはパーティーもバトルも無い)
				SubmissionResultData missionResultData = null;
				if( !IsEventTalkScript() ) {
					missionResultData = new SubmissionResultData();
					missionResultData.MakeResultData( GetCurrentQuestData() );
				}
				// The closures read questManager and playersStatus when they run, not when they
				// are built, so calling m_resultRequest again sends the values current at that
				// time.
				m_resultRequest = () => NetworkRequestManager.GetInstance().requestBattleLogSendResult( questManager.m_questResult == QuestManager.QuestResult.Win, playersStatus.quizLog,
					playersStatus.pvnSendLogCollect, playersStatus.pvnSendLogTime, currentHelperUserId, questManager.treasureArrayList, DelegateQuestResult, missionResultData );
				// Later assignments replace earlier ones. A tournament replaces the normal log and
				// a defender replaces both, so a defender in a tournament sends the raid result.
				if( IsTournament() ) {
					// PvN: the PvN's log, answered with the player's place and the players matched
					m_resultRequest = () => NetworkRequestManager.GetInstance().requestPvnLogSendResult( questManager.m_questResult == QuestManager.QuestResult.Win, playersStatus.quizLog,
						playersStatus.pvnSendLogCollect, playersStatus.pvnSendLogTime, questManager.treasureArrayList, DelegatePvnQuestResult, null );
				}
				if( IsDefender() ) {
					// 共闘は自分の与えたダメージと早押しのポイントを添えて送る
					RaidLogSendAction.PostData raidLog = new RaidLogSendAction.PostData { questFinished = questManager.m_questResult == QuestManager.QuestResult.Win, quizLogDataList = playersStatus.quizLog,
						quizResultListStr = playersStatus.pvnSendLogCollect, quizTimeListStr = playersStatus.pvnSendLogTime, helperUserId = currentHelperUserId, treasureResultDataList = questManager.treasureArrayList,
						fastCorrectPoint = EL_Singleton<RaidManager>.GetInstance().GetMyFastCorrectPoint() };
					// raidLog is built once here, so every call of m_resultRequest sends this same
					// PostData object.
					m_resultRequest = () => NetworkRequestManager.GetInstance().requestRaidResult( raidLog, DelegateRaidResult );
				}
				m_resultRequest();
			}
			break;

		case SceneState.GALLERY:
			{
				GalleryDataAction action = new GalleryDataAction();
				action.onComplete = OnChangeSceneRequestComplete;
				action.Connect();
			}
			break;

		case SceneState.EVENT_VOTE:
			NetworkRequestManager.GetInstance().RequestVoteInfo( AbstractNetworkAction.userId, DelegateVoteInfo );
			break;

		// the event dungeon whose banner changes to the scene is the one chosen in the event window
		case SceneState.EVENT_EXPANSION_SCENE:
			NetworkRequestManager.GetInstance().RequestEventExpansionSeceneData( GetEventQuestTopBannerEventDungeonIdChoice(), OnChangeSceneRequestComplete );
			break;

		case SceneState.EVENT_IDOL_CATS2:
			NetworkRequestManager.GetInstance().RequestIdolCats2Data( GetEventQuestTopBannerEventDungeonIdChoice(), OnChangeSceneRequestComplete );
			break;

		// the event area's facility (its button on the area, or its banner on the stage window) is the current area's
		case SceneState.EVENT_AREA_EXPANSION_SCENE:
			// currentAreaData must already be set, since this case reads its id with no null
			// check.
			NetworkRequestManager.GetInstance().RequestEventAreaExpansionSceneData( currentAreaData.id, OnChangeSceneRequestComplete );
			break;

		default:
			CurrentState = State.CHANGE_SCENE;
			break;
		}
	}

	// エリア一覧のリクエストが終了した時に呼び出されるデリゲート.
	private void DelegateAreaDataList( int result, NetworkRequestManager.ResponseAreaData data )
	{
		// A null areaDataList counts as a failure even with a non-negative result. No on the
		// dialog ends in FATAL, and any other answer repeats the request for the same nextWorldId.
		if( result < 0 || data.areaDataList == null ) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NetworkErrCallFunc.AREA_LIST,
				result,
				(int _result) => {
					if( _result == DialogManager.RESULT_NO ) {
						ChangeScene( SceneState.FATAL );
					} else {
						NetworkRequestManager.GetInstance().requestAreaDataList( nextWorldId, AbstractNetworkAction.userId, DelegateAreaDataList, false );
					}
				});
			return;
		}

		SetAreaDataList( data.areaDataList );
		SetEventQuestAreaList( data.eventQuestAreaList );
		SetWorldObjectBannerList( data.worldObjectBannerDataList );
		SetWorldWebViewIconDataList( data.worldWebViewIconDataList );
		SetWorldItemShopDataList( data.worldItemShopDataList );
		bannerDataList = data.bannerDataList;
		// dungeonDataList is replaced only when the response carries one; otherwise the previous
		// list stays. The fields below are overwritten even with null.
		if( data.dungeonDataList != null ) {
			dungeonDataList = new List<DungeonData>();
			foreach( DungeonData dungeon in data.dungeonDataList ) {
				dungeonDataList.Add( dungeon );
			}
		}
		m_pvnEvPresentPersonal = data.personalPresent;
		m_pvnEvPresentTotal = data.totalPresent;
		m_pvnEvTeamPresent = data.pvnEvTeamPresent;
		m_raidPresentTotal = data.raidReward;
		pvnEvPresent = data.pvnEventPresent;
		m_pvnEndingTalkData = data.pvnEventEndingTalk;
		m_goldDungeonAreaData = data.goldDungeonAreaData;
		m_worldRaidAreaData = data.raidAreaData;
		m_eventPortalAreaData = data.eventPortalAreaData;

		m_worldDownloadInfo.worldMap = data.worldImage;
		m_worldDownloadInfo.nextStory = data.nextStoryImage;
		m_worldDownloadInfo.worldAssetName = data.worldAssetName;
		m_worldDownloadInfo.worldAssetVersion = data.worldAssetVersion;
		m_worldBGMParam = data.wldSpecialBgm;
		m_firstWorldOpenEffect = data.firstWorldOpenEffect;
		m_firstWorldOpenEffectVersion = data.firstWorldOpenEffectVersion;
		m_worldContestId = data.worldContestId;
		m_worldContestButtonIconName = data.worldContestButtonIconName;
		m_needNotificationRaidMoveFlag = data.needNotificationRaidMoveFlag;
		m_isEnableCustomWorldViewPoint = data.isEnableWorldViewPoint;
		m_worldViewPointX = data.worldViewPointX;
		// currentWorldId changes only on success, so after a failed request it still names the
		// world loaded before.
		currentWorldId = nextWorldId;

		CurrentState = State.CHANGE_SCENE;
	}

	// 遷移先シーンのデータ取得が終了した時に呼び出されるデリゲート.
	private void OnChangeSceneRequestComplete( int result )
	{
		// Any negative result ends in FATAL once the dialog closes. Unlike the area and stage
		// lists, there is no retry.
		if( result < 0 ) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.POPUP_KIND.ONLY_CLOSE, result, (_result) => {
				ChangeScene( SceneState.FATAL );
			});
			return;
		}
		CurrentState = State.CHANGE_SCENE;
	}

	// 投票情報のリクエストが終了した時に呼び出されるデリゲート.
	private void DelegateVoteInfo( int result, VoteEvData data )
	{
		if( result < 0 ) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.POPUP_KIND.ONLY_CLOSE, result, (_result) => {
				ChangeScene( SceneState.FATAL );
			});
			return;
		}
		UpdateVoteEvData( data );
		CurrentState = State.CHANGE_SCENE;
	}

	// エリアのステージ一覧をリクエストします.
	private void RequestStageDataList()
	{
		NetworkRequestManager.GetInstance().requestStageDataList( currentAreaData.worldId, currentAreaData.id, AbstractNetworkAction.userId,
			DelegateStageDataList, DelegateCatMessageDataList, null, DelegateStageImage, DelegateKonyEventData, null, null, null, null, null );
	}

	// ステージ一覧のリクエストが終了した時に呼び出されるデリゲート.
	private void DelegateStageDataList( int result, ArrayList _stageDataList, int smCompArea, bool areaClearFlg, int areaClearMode )
	{
		if( result < 0 ) {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.NetworkErrCallFunc.AREA_LIST,
				result,
				(int _result) => {
					if( _result == DialogManager.RESULT_NO ) {
						ChangeScene( SceneState.FATAL );
					} else {
						// RequestStageDataList reads currentAreaData again, so the retry asks for
						// the same area.
						RequestStageDataList();
					}
				});
			return;
		}

		// ToArray with typeof(StageData) throws InvalidCastException if any element is not a
		// StageData.
		stageDataList = (StageData[])_stageDataList.ToArray( typeof(StageData) );
		m_AreaClearFlag = areaClearFlg;
		m_AreaClearMode = (DifficultyMode)areaClearMode;
		CurrentState = State.CHANGE_SCENE;
	}

	// ネコのメッセージ.
	private void DelegateCatMessageDataList( ArrayList catMessageDataList )
	{
		// This callback does not change CurrentState; only DelegateStageDataList moves the
		// transition on.
		catMessageData = (CatMessageData[])catMessageDataList.ToArray( typeof(CatMessageData) );
	}

	// ステージの画像(エラー時のみ呼ばれます).
	private void DelegateStageImage( int status )
	{
	}

	/// <summary>
	/// シーンを呼び出します.
	/// </summary>
	private void InvokeScene( SceneState scene )
	{
		// Scenes with no case here, such as NONE, TOWER_MAIN and TOURNAMENT, invoke nothing after
		// the switch.
		switch( scene )
		{
		case SceneState.TITLE_MAIN:			InvokeTitleMain();			break;
		case SceneState.PROLOGUE:			InvokePrologue();			break;
		case SceneState.WORLD:				InvokeWorld();				break;
		case SceneState.AREA:
		case SceneState.QUEST_MAP:			InvokeArea();				break;
		case SceneState.EVENT_QUEST_AREA:	InvokeEventQuestArea();		break;
		case SceneState.QUEST:
			// バトルからはクエストへ戻るだけ(クエストは続く)。新しいクエストはバトルのアセットをDLしてから
			if( prevScene != SceneState.BATTLE ) DownloadBattleAssets( () => InvokeQuest( false ) );
			break;
		case SceneState.BATTLE:				InvokeBattle( false );		break;
		case SceneState.RESULT:				InvokeResult();				break;
		case SceneState.RETRY_QUEST:		DownloadBattleAssets( () => InvokeQuest( false ) );		break;
		case SceneState.CARD_MAIN:			InvokeCardMain();			break;
		case SceneState.CARD_DECK:			InvokeCardDeck();			break;
		case SceneState.SHOP_MAIN:			InvokeShopMain();			break;
		case SceneState.GACHA_MAIN:			InvokeGachaMain();			break;
		case SceneState.FRIEND_MAIN:		InvokeFriendMain();			break;
		case SceneState.GUILD_MAIN:			InvokeGuildMain();			break;
		case SceneState.PRESENT_MAIN:		InvokePresentMain();		break;
		case SceneState.SERIAL_CODE:		InvokeSerialCode();			break;
		case SceneState.RAID_BATTLE:
		case SceneState.REBOOT_RAID_BATTLE:	InvokeRaidBattle();			break;
		case SceneState.EVENT_VOTE:			InvokeEventVoteMain();		break;
		case SceneState.GOLD_DUNGEON:		InvokeGoldDungeon();		break;
		case SceneState.PRIZE_BOX:			InvokePrizeBox();			break;
		case SceneState.EVENT_PORTAL:		InvokeEventPortal();		break;
		case SceneState.TOWER_DUNGEON:		InvokeTowerDungeon();		break;
		case SceneState.GALLERY:			GallerySceneManager.CreateInstance();			break;
		case SceneState.EVENT_IDOL_CATS2:	IdolCats2SceneManager.CreateInstance();			break;
		case SceneState.EVENT_AREA_EXPANSION_SCENE:
		case SceneState.EVENT_EXPANSION_SCENE:	EventExpansionSceneManager.CreateInstance();	break;
		case SceneState.SOFTWARE_RESET:		InvokeSoftWareReset();		break;
		case SceneState.FATAL:				InvokeFatal();				break;
		}
	}

	// クエストのバトルで使うアセット(パーティー、敵、イベントのUIなど)をDLしてからクエストを始めます.
	private void DownloadBattleAssets( System.Action onComplete )
	{
		// 会話だけのクエストにはバトルが無い
		if( IsEventTalkScript() ) {
			onComplete();
			return;
		}
		BattleBundleManager bundleManager = EL_Singleton<BattleBundleManager>.GetInstance();
		foreach( UserDeckData card in GetUserDeckDataList() ) {
			bundleManager.AddUserCard( card );
		}
		// GetCurrentQuestStepData must not return null. Steps without battleEnemyData add no
		// enemies.
		foreach( QuestStep step in GetCurrentQuestStepData().questStepList ) {
			if( step.battleEnemyData == null ) continue;
			foreach( EnemyData enemy in step.battleEnemyData.enemyDataList ) {
				bundleManager.AddEnemy( enemy );
			}
		}
		// onComplete runs whatever result the download reports, so a failed download still starts
		// the quest.
		bundleManager.StartDownload( ( int result ) => { onComplete(); } );
	}

	/// <summary>
	/// シーンを破棄します.
	/// </summary>
	private void DestroyScene( SceneState scene )
	{
		// Gallery, idol and expansion scenes are created through their own scene managers and have
		// no case here.
		switch( scene )
		{
		case SceneState.TITLE_MAIN:			DestroyTitleMain();			break;
		case SceneState.PROLOGUE:			DestroyPrologue();			break;
		case SceneState.WORLD:				DestroyWorld();				break;
		case SceneState.AREA:
		case SceneState.QUEST_MAP:
		case SceneState.EVENT_QUEST_AREA:	DestroyArea();				break;
		case SceneState.QUEST:
			// the PvN's result screen reads the quest's result when it closes: the PvN's quest goes with the result
			if( nextScene != SceneState.RESULT || !IsTournament() ) DestroyQuest();
			break;
		case SceneState.BATTLE:
			DestroyBattle();
			// The quest also stays when the battle returns to QUEST, which lets InvokeScene
			// continue it.
			if( nextScene != SceneState.QUEST && ( nextScene != SceneState.RESULT || !IsTournament() ) ) DestroyQuest();
			break;
		case SceneState.RESULT:
			DestroyResult();
			// The null check covers both paths: a quest already destroyed on the way to RESULT,
			// and a tournament quest kept for it.
			if( quest != null ) DestroyQuest();
			break;
		case SceneState.CARD_MAIN:
		case SceneState.CARD_DECK:			DestroyCardMain();			break;
		case SceneState.SHOP_MAIN:			DestroyShopMain();			break;
		case SceneState.GACHA_MAIN:			DestroyGachaMain();			break;
		case SceneState.FRIEND_MAIN:		DestroyFriendMain();		break;
		case SceneState.GUILD_MAIN:			DestroyGuildMain();			break;
		case SceneState.PRESENT_MAIN:		DestroyPresentMain();		break;
		case SceneState.SERIAL_CODE:		DestroySerialCode();		break;
		case SceneState.RAID_BATTLE:
		case SceneState.REBOOT_RAID_BATTLE:	DestroyRaidBattle();		break;
		case SceneState.EVENT_VOTE:
			DestroyVoteMain();
			DestroyVoteResult();
			break;
		case SceneState.GOLD_DUNGEON:		DestroyGoldDungeon();		break;
		case SceneState.PRIZE_BOX:			DestroyPrizeBox();			break;
		case SceneState.EVENT_PORTAL:		DestroyEventPortal();		break;
		case SceneState.TOWER_DUNGEON:		DestroyTowerDungeon();		break;
		}
	}

	/// <summary>
	/// レジューム先のシーンで使うBGMをダウンロードします.
	/// </summary>
	private void RequestDownloadBGM()
	{
		CurrentState = State.CHANGE_SCENE;
	}
}
