/*
 * Requests the event dungeon list for the event id in evid, copies the response's event sections
 * into GameManager and EventPortalManager, and hands the valid quests to
 * NetworkRequestManager.recieveListEventDungeon. request2Server builds the URL, and doAction
 * parses the response it gets back. A negative result goes straight to the callback with a null
 * quest list and changes no GameManager state. Most optional sections follow one pattern: a
 * present field is parsed into a new object and stored, and an absent one stores null, so data
 * from an earlier event does not linger.
 */
using System.Collections;

public class ListEventDungeonAction : AbstractNetworkAction
{
	#region Constants
	/// <summary>
	/// クエスト情報.
	/// </summary>
	public const string QUEST = "Quest";
	/// <summary>
	/// 特別シーン情報.
	/// </summary>
	public const string RESULT_AREA_INFO = "rsltAreaInfo";
	/// <summary>
	/// アクションスコア・イベント情報.
	/// </summary>
	public const string ACT_SCORE_EVENT_TOP = "qstActScrEventTop";
	/// <summary>
	/// スペシャルサポート設定艦情報.
	/// </summary>
	public const string DIETRICH_BATTLESHIP_INFO = "spSupInfo";
	/// <summary>
	/// スペシャルTIPS.
	/// </summary>
	public const string SPECIAL_TIPS_INFO = "evTip";

	/// <summary>
	/// Private key for the big banner image path; it is read only when an EventPortalManager
	/// instance exists.
	/// </summary>
	private const string BIG_BANNER_IMAGE = "bigBannerImg";

	/// <summary>
	/// スペシャルサポートイベント情報.
	/// </summary>
	public const string QUEST_EVENT_TOP = "qstSupEventTop";
	/// <summary>
	/// 図鑑クエストイベント情報.
	/// </summary>
	public const string PICT_BOOK_QUEST_EVENT_INFO = "qstPictBookEvent";
	/// <summary>
	/// 宝探しイベント情報.
	/// </summary>
	public const string COLLECT_TREASURE_EVENT_TOP = "qstCollectTreasureEventTop";
	/// <summary>
	/// レイドイベント情報.
	/// </summary>
	public const string MASSIVE_RAID_EVENT_TOP = "qstRaidEventTop";
	/// <summary>
	/// レイドイベント情報.
	/// </summary>
	public const string MASSIVE_RAID_EVENT_INFO = "eachOneBattleRaidEventInfo";
	/// <summary>
	/// 上部バナー情報.
	/// </summary>
	public const string EVENT_BANNER_ASSET_NAME = "topBannerAsset";
	/// <summary>
	/// 上部バナー情報.
	/// </summary>
	public const string EVENT_BANNER_ASSET_VER = "topBannerAssetVer";
	/// <summary>
	/// イベント拡張ページ情報.
	/// </summary>
	public const string EVENT_EXTENTION_TOP = "qstExtensionEventTop";
	/// <summary>
	/// エースを倒した情報.
	/// </summary>
	public const string EVENT_ACE_KILL_INFO = "rEnemyInfo";
	
	/// <summary>
	/// クエスト選択 2人協力フラグのキー.
	/// </summary>
	public const string COOP2P_FLAG = "twMnClRq";
	
	/// <summary>
	/// ダンジョン選択時にリトライからの遷移フラグ.
	/// </summary>
	public const string RETRY_FLAG = "fromRetry";

	#endregion Constants

	/// <summary>
	/// イベントID
	/// </summary>
	public int evid;

	/// <summary>
	/// The event id is appended as is, e.g. evid 5 gives "/dungeon/list?evid=5".
	/// "&amp;reqhelplist=1" is added only when GameManager's helper version is null or empty.
	/// </summary>
	public virtual void request2Server()
	{
		url = HOST + "/dungeon/list?evid=" + evid;

		// ヘルパーリストが存在していない場合には取得する.
		if(string.IsNullOrEmpty(EL_Singleton<GameManager>.GetInstance().GetHelperVersion()))
		{
			url += "&reqhelplist=1";
		}

		openConnection();
	}

	/// <summary>
	/// レスポンスに対する振る舞い.
	/// </summary>
	/// <param name="jsonObject">レスポンスの情報</param>
	protected override void doAction(JSONObject jsonObject)
	{
		int resultData = (int)jsonObject.GetField(RESULTDATA).n;
		if(resultData < 0)
		{
			NetworkRequestManager.GetInstance().recieveListEventDungeon(resultData, null);
			return;
		}

		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		
		ArrayList helpInfos = JsonManager.parseJson("helpinfo", jsonObject);
		// helpinfo is expected as [version string, HelperData[]]. With fewer than two entries the
		// stored helpers stay as they were; otherwise they are deleted before the new version and
		// list are set, so version and list match.
		if(helpInfos != null && helpInfos.Count >= 2)
		{
			string helpVersion = (string)helpInfos[0];
			HelperData[] helpDatas = (HelperData[])helpInfos[1];
			
			gm.DeleteHelpers();
			gm.SetHelperVersion(helpVersion);
			gm.SetHelpers(helpDatas);
		}

		// クエストデータ取得.
		ArrayList questlist = new ArrayList();
		// The Quest field is read without a HasField check, so the response must contain it as an
		// array.
		ArrayList quests = jsonObject.GetField(QUEST).list;
		
		for( int i = 0; i < quests.Count; i++ )
		{
			QuestDataForEventDungeon data = new QuestDataForEventDungeon();
			data.json2Data((JSONObject)quests[i]);
			
			// Quests that fail validateData are dropped, so the list passed on can be shorter than
			// the response array.
			if(data.validateData()) 
			{
				data.printQuest();
				questlist.Add(data);
			}
		}

		AreaData openData = null;
		if (jsonObject.HasField (RESULT_AREA_INFO)) {
			JSONObject jsonData = jsonObject.GetField (RESULT_AREA_INFO);
			// If the field exists but its first element is null, nothing is stored and the
			// previous area data stays in GameManager.
			if(jsonData[0]!=null){
				openData = new AreaData ();
				openData.json2Data(jsonData[0]);
				gm.setOpenAfterClearAreaData(openData);
			}
		} else {
			gm.setOpenAfterClearAreaData(null);
		}

		ActScoreEventTop actScoreEventTop = null;
		if (jsonObject.HasField (ACT_SCORE_EVENT_TOP)) {
			actScoreEventTop = new ActScoreEventTop ();
			actScoreEventTop.json2Data	(jsonObject.GetField(ACT_SCORE_EVENT_TOP));
			gm.setActScoreEventTop		(actScoreEventTop);
		} else {
			gm.setActScoreEventTop		(null);
		}

		BattleShipData dietrichBattleShipData = null;
		if (jsonObject.HasField (DIETRICH_BATTLESHIP_INFO)) {
			ArrayList dieBatleShipInfo = jsonObject.GetField(DIETRICH_BATTLESHIP_INFO).list;
			// Every element overwrites the stored ship, so the last one in the array wins; an
			// empty array stores nothing and keeps the previous value.
			foreach (JSONObject dieBatleShip in dieBatleShipInfo) {
				dietrichBattleShipData = new BattleShipData ();
				dietrichBattleShipData.json2Data (dieBatleShip);
				gm.setBattleShipData (dietrichBattleShipData);
			}
		} else {
			gm.setBattleShipData (dietrichBattleShipData);
		}

		AceKillCountData eneAceKillData = null;
		// Cleared first so it stays null unless rEnemyInfo sits inside qstActScrEventTop; a
		// top-level rEnemyInfo is not read.
		gm.setAceKillCountData (eneAceKillData);

		if (jsonObject.HasField (ACT_SCORE_EVENT_TOP)) {
			JSONObject jsonData = jsonObject.GetField (ACT_SCORE_EVENT_TOP);
			if (jsonData.HasField (EVENT_ACE_KILL_INFO)) {
				eneAceKillData = new AceKillCountData ();
				eneAceKillData.json2Data (jsonData.GetField (EVENT_ACE_KILL_INFO));
				gm.setAceKillCountData (eneAceKillData);
			}
		}
		
		EventRuleBannerData eventRuleBannerData = null;
		// イベント基本情報取得.
		if( jsonObject.HasField( QUEST_EVENT_TOP ) )
		{
			eventRuleBannerData = new EventRuleBannerData();
			eventRuleBannerData.json2Data(jsonObject.GetField(QUEST_EVENT_TOP));
			gm.setEventRuleBannerData(eventRuleBannerData);
		}
		else
		{
			gm.setEventRuleBannerData(null);
		}

		int dungeonPlayType = 0;
		// A missing evntDngnPlayType gives 0. The integer is cast straight to the enum, so the
		// server's numbers must match its values.
		dungeonPlayType = jsonObject.GetInt("evntDngnPlayType", 0);
		gm.eventDungeonPlayType = (GameManager.EVENT_DUNGEON_PLAY_TYPE)dungeonPlayType;
		
		EventPictBookData eventPictBookData = null;
		// 図鑑クエストイベント基本情報取得.
		if( jsonObject.HasField( PICT_BOOK_QUEST_EVENT_INFO ) )
		{
			eventPictBookData = new EventPictBookData();
			eventPictBookData.json2Data(jsonObject.GetField(PICT_BOOK_QUEST_EVENT_INFO));
			gm.setEventPictBookData(eventPictBookData);
		}
		else
		{
			gm.setEventPictBookData(null);
		}

		CollectTreasureEventTop collectTreasureEventTop;

		if (jsonObject.HasField (COLLECT_TREASURE_EVENT_TOP))
		{
			collectTreasureEventTop = new CollectTreasureEventTop ();
			collectTreasureEventTop.json2Data(jsonObject.GetField(COLLECT_TREASURE_EVENT_TOP));
			gm.SetCollectTreasureEventTop (collectTreasureEventTop);
		}
		else
		{
			gm.SetCollectTreasureEventTop (null);
		}

		// レイドイベント情報取得
		MassiveRaidEventTopData massiveRaidEventTop = null;
		
		if (jsonObject.HasField (MASSIVE_RAID_EVENT_TOP))
		{
			massiveRaidEventTop = new MassiveRaidEventTopData();
			massiveRaidEventTop.json2Data(jsonObject.GetField(MASSIVE_RAID_EVENT_TOP));
			gm.SetMassiveRaidEventTopData (massiveRaidEventTop);
		}
		else
		{
			 gm.SetMassiveRaidEventTopData (null);
		}

		// レイドイベント情報取得
		MassiveRaidEventInfoData massiveRaidEventInfo = null;

		if (jsonObject.HasField (MASSIVE_RAID_EVENT_INFO))
		{
			massiveRaidEventInfo = new MassiveRaidEventInfoData();
			massiveRaidEventInfo.json2Data(jsonObject.GetField(MASSIVE_RAID_EVENT_INFO));
			gm.SetMassiveRaidEventInfoData (massiveRaidEventInfo);
		}
		else
		{
			gm.SetMassiveRaidEventInfoData (massiveRaidEventInfo);
		}

		EventExtentionTopData eventExtentionTopData = null;
		
		if (jsonObject.HasField (EVENT_EXTENTION_TOP))
		{
			eventExtentionTopData = new EventExtentionTopData();
			eventExtentionTopData.json2Data(jsonObject.GetField(EVENT_EXTENTION_TOP));
			gm.SetEventExtentionTopData (eventExtentionTopData);
		}
		else
		{
			gm.SetEventExtentionTopData (null);
		}

		// A missing banner asset name gives an empty string, and a missing version gives 0.
		gm.eventBannerAssetName = jsonObject.GetString( EVENT_BANNER_ASSET_NAME , string.Empty );
		gm.eventBannerAssetVer = jsonObject.GetInt( EVENT_BANNER_ASSET_VER , 0 );


		TipsData specialTipsData = null;
		// Cleared up front, which has the same effect as the else branches used for the other
		// sections.
		gm.setSpecialTipsData( null );                                   
		if( jsonObject.HasField( SPECIAL_TIPS_INFO ) )
		{
			specialTipsData = new TipsData();
			specialTipsData.json2Data(jsonObject.GetField(SPECIAL_TIPS_INFO));
			gm.setSpecialTipsData(specialTipsData);
		}

		EventPortalManager tEP_MANAGER = EL_Singleton<EventPortalManager>.GetInstance();
		if(tEP_MANAGER != null)
		{
			// Reset first so a missing or empty bigBannerImg leaves no old banner. A non-empty
			// value is turned into a full path by PathManager with the EVENT_BIGBANNER header.
			tEP_MANAGER.bannerPath = string.Empty;
		
			if( jsonObject.HasField( BIG_BANNER_IMAGE ) )
			{
				string imgPath = jsonObject.GetString( BIG_BANNER_IMAGE , string.Empty );
	
				if(!string.IsNullOrEmpty( imgPath ) )
				{
					imgPath = EL_Singleton<PathManager>.GetInstance().GetImagePath(imgPath , PathManager.ImageHeader.EVENT_BIGBANNER);
			                                                               
					tEP_MANAGER.bannerPath = imgPath;
				}
			}
		}
		
		// Success path: the server's result code and the filtered QuestDataForEventDungeon list.
		NetworkRequestManager.GetInstance().recieveListEventDungeon(resultData, questlist);
	}
}
