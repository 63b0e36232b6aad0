/*
 * Builds a data request whose rt query value lists, as the digits 1 to 9, the sections the posted
 * JSON asks for, and on response hands each section to its own parser. A section is parsed when
 * the response carries its field or rt holds its digit, so request2Server must run before the
 * response arrives to set rt. Each parser turns its part of the JSON into data objects, keeps
 * lists in the public fields, and passes results to the NetworkRequestManager, BattleDataManager
 * or GameManager singletons. The stage section also drives the event-area parsers, which update
 * event data already held by the current area.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataRequestAction : AbstractNetworkAction
{
	/// <summary>
	/// Keys looked up in the response JSON by the stage, event and area parsers.
	/// </summary>
	private const string DIE_EVENT_DATA = "dieInfo";
	private const string EVENT_DATA = "evInfo";
	private const string WORLD_EFFECT_DATA = "wef";
	private const string WORLD_BGM = "wrldBgm";
	private const string WORLD_BGM_INTRO = "wrldBgmIntr";
	/// <summary>
	/// This key and the next are looked up inside the wrldBgmIntr object, not at the top level of
	/// the response.
	/// </summary>
	private const string WORLD_BGM_INTRO_ID = "id";
	private const string WORLD_BGM_INTRO_LENGTH = "lngth";
	private const string AREA_OVERRIDE_INFO = "areaInfo";


	//フィールド
	//追加データ
	public ArrayList battleEnemyDataList;
	/// <summary>
	/// Like battleEnemyDataList above, each list field holds the last parse of its section and is
	/// replaced, not appended to, by each response that includes that section.
	/// </summary>
	public ArrayList battleQuizDataList;
	/// <summary>
	/// Both the UserDeck parser and the UserDecks parser write this field. When one response has
	/// both sections, doAction runs section 9 after section 3, so the UserDecks list is the one
	/// left here.
	/// </summary>
	public ArrayList userDeckDataList;
	public ArrayList worldDataList;
	public ArrayList areaDataList;
	public ArrayList eventQuestAreaList;
	public ArrayList stageDataList;
	public ArrayList catMessageDataList;
	public ArrayList userStatusDataList;
	//MWWORLD - BANNER
	public List<BannerData> bannerDataList;
	//MWAREAICONBANNER
	public List<WorldObjectBannerData> areaIconBannerDataList;
	//MWWEBVIEWICON
	public List<WorldWebViewIconData> webViewIconDataList;
	public List<WorldItemShopData> itemShopDataList;

	/// <summary>
	/// Passed to the enemy image request when the BattleEnemies section is parsed, so it has to be
	/// set before the response arrives.
	/// </summary>
	public NetworkRequestManager.ImageRequestDelegate imageRequestDelegate;

	//任意フィールド
	private string rt;


	//設定値
	public static readonly string DATA_RESPONSE = "/dataresponse?rt=";

	//リクエストキー(値はリクエストタイプの番号)
	public enum RequestKey
	{
		/// <summary>
		/// Matches the digit detectRequestType appends for a UserStatus field, so rt contains 8 for
		/// such a request.
		/// </summary>
		UserStatus = 8,
	}

	//会話ResultJSONデータ
	public static readonly string PVN_ENDING_TALK_DATA = "pvnEvntOlyClsTks";
	/// <summary>
	/// Key of the optional object that the area parser deserializes into GoldDungeonAreaData.
	/// </summary>
	private readonly string GOLD_DUNGEON_AREA_DATA = "gldD";
 /// <summary>
 /// Key of the optional object that the area parser deserializes into EventPortalAreaData.
 /// </summary>
 private readonly string EVENT_PORTAL_AREA_DATA = "evPtl";
    public DataRequestAction()
    {
	}


	/// <summary>
	/// Keys of the optional world presentation values in the area response. A missing string key
	/// leaves an empty string and a missing version key leaves 1.
	/// </summary>
	private static readonly string WORLD_MAP_IMAGE = "wrldImg";
	private static readonly string NEXT_STORY_IMAGE = "tbnImg";
	private static readonly string WORLD_ASSET_NAME = "wrldAst";
	private static readonly string WORLD_ASSET_VERSION = "wrldAstVer";
	private static readonly string WORLD_OPEN_EFFECT_NAME = "wldOpnEfct";
	private static readonly string WORLD_OPEN_EFFECT_VERSION = "wldOpnEfctVer";
	/// <summary>
	/// contestId and the icon name feed the contest button, and the icon name is turned into a path
	/// before it is handed on.
	/// </summary>
	protected static readonly string KEY_CHANGE_SCENE_BUTTON_TYPE = "contestId";
	protected static readonly string KEY_CHANGE_SCENE_BUTTON_ICON_NAME = "wrldCntstBtnImg";
	/// <summary>
	/// The presence of this key alone enables the start viewpoint, even when the value read is 0.
	/// </summary>
	private static readonly string WORLD_VIEWPOINT = "fstVwPosX";
	/// <summary>
	/// Read only when the key is present and a GameManager exists. The version defaults to 1.
	/// </summary>
	private static readonly string BEGINNER_MISSION_ICON_ASSET = "bgnMsnIcnAst";
	private static readonly string BEGINNER_MISSION_ICON_ASSET_VER = "bgnMsnIcnAstVer";
	/// <summary>
	/// Key of the optional raid object. When it is present, the area parser builds a RaidAreaData
	/// from it.
	/// </summary>
	private readonly string RAID_AREA_DATA = "cpRd";
	/// <summary>
	/// Counts as true only when its integer value equals exactly 1, so a missing key or a value of
	/// 2 both give false.
	/// </summary>
	private readonly string NEED_NOTIFICATION_RAID_MOVE = "cpRdArMv";

	/**
	 * サーバーへのリクエスト要求
	 */
	public void request2Server()
	{
		//リクエストタイプ
		rt = detectRequestType();

		//URL
		url = HOST + DATA_RESPONSE + rt;

		//データ取得開始
		openConnection();
	}


	//ネットワーク通信終了後　データを受け取るメソッド
	protected override void doAction(JSONObject jsonObject)
	{
		// Negative result codes pass through unchanged and anything else becomes 1. The code is
		// handed to the parsers, and they still run on an error response.
		int result = isResultOK(jsonObject);
		// Each section runs when the response has its field or rt has its digit. For example, a
		// post with World and Area gives rt 45, so sections 4 and 5 run even if the response omits
		// those fields. Each digit is a single character, so one section's test never matches
		// another section's digit.
		if (jsonObject.HasField("BattleEnemies") || rt.Contains("1")) retrieveBattleEnemyDataList(result, jsonObject, imageRequestDelegate);
		if (jsonObject.HasField("Quiz") || rt.Contains("2")) retrieveBattleQuizDataList(result, jsonObject);
		if (jsonObject.HasField("UserDeck") || rt.Contains("3")) retrieveUserDeckDataList(result, jsonObject);
		if (jsonObject.HasField("World") || rt.Contains("4")) retrieveWorldDataList(result, jsonObject);
		if (jsonObject.HasField("Area") || rt.Contains("5")) retrieveAreaDataList(result, jsonObject);
		// The stage section also runs the die, Kony and event parsers, in this order, and each of
		// them gets the whole response.
		if (jsonObject.HasField("Stage") || rt.Contains("6"))
		{
			retrieveStageDataList(result, jsonObject);
			retrieveDieEventData(result, jsonObject);
			retrieveKonyEventData(result, jsonObject);
			retrieveEventData(result, jsonObject);
		}
		if (jsonObject.HasField("CatMsgs") || rt.Contains("7")) retrieveCatMessageDataList(result, jsonObject);
		if (jsonObject.HasField("UserStatus") || rt.Contains("8")) retrieveUserStatusDataList(result, jsonObject);
        // Runs after section 3, so userDeckDataList ends up holding the UserDecks list when both
        // sections are present.
        if (jsonObject.HasField("UserDecks") || rt.Contains("9")) retrieveMultiDeckDataList(result, jsonObject);
	}

	//リクエストタイプを取得するメソッド
	private string detectRequestType()
	{
		// Digits are appended in the fixed order 1 to 9 whatever the field order in the posted
		// JSON. The string stays empty when none of these fields are posted.
		string temp = string.Empty;
		if (postingJson.HasField("BattleEnemies")) temp += "1";
		if (postingJson.HasField("Quiz")) temp += "2";
		if (postingJson.HasField("UserDeck")) temp += "3";
		if (postingJson.HasField("World")) temp += "4";
		if (postingJson.HasField("Area")) temp += "5";
		if (postingJson.HasField("Stage")) temp += "6";
		if (postingJson.HasField("CatMsgs")) temp += "7";
		if (postingJson.HasField("UserStatus")) temp += "8";
        if (postingJson.HasField("UserDecks")) temp += "9";
		return temp;
	}




	//レスポンスデータをデータにバインドして、レスポンスを受け取るメソッド
	/*
	    ・敵情報
	   */
	public void retrieveBattleEnemyDataList(int result, JSONObject jsonObject, NetworkRequestManager.ImageRequestDelegate imageRequestDelegate)
	{

		//BattleEnemyData一覧の取得
		//JSONを、BattleEnemyDataに変換して格納する
		battleEnemyDataList = JsonManager.parseJson("BattleEnemies", jsonObject);

		//最初に、敵画像一覧を取得
		NetworkRequestManager.GetInstance().requestEnemyImage(battleEnemyDataList, imageRequestDelegate);
	}
	/*
	    ・戦闘クイズ一覧
	   */
	public void retrieveBattleQuizDataList(int result, JSONObject jsonObject)
	{

		// Quiz data goes to BattleDataManager rather than to NetworkRequestManager, and the result
		// code is not used.
		battleQuizDataList = JsonManager.parseJson("Quiz", jsonObject);
		BattleDataManager dataManager = BattleDataManager.GetInstance();
		dataManager.setBattleQuizData(battleQuizDataList);
	}

	/*
	    ・デッキ
	   */
	public void retrieveUserDeckDataList(int result, JSONObject jsonObject)
	{

		//userDeckDataの取得
		//JSONを、UserDeckDataに変換して格納する
		userDeckDataList = JsonManager.parseJson("UserDeck", jsonObject);


		// The result code travels with the list, so the receiver can tell an error response from a
		// good one.
		NetworkRequestManager.GetInstance().recieveUserDeckData(result, userDeckDataList);
	}

	/*
	      ・ワールド情報
	    */
	public void retrieveWorldDataList(int result, JSONObject jsonObject)
	{

		//worldDataの取得
		//JSONを、WorldDataに変換して格納する
		worldDataList = JsonManager.parseJson("World", jsonObject);

		// The world list is forwarded whole, together with the result code.
		NetworkRequestManager.GetInstance().recieveWorldData(result, worldDataList);
	}


	/*
	      ・エリア情報
	    */
	public void retrieveAreaDataList(int result, JSONObject jsonObject)
	{

		//areaDataListの取得
		//JSONを、AreaDataに変換して格納する
		areaDataList = JsonManager.parseJson("Area", jsonObject);
		//クエストエリア情報
		eventQuestAreaList = JsonManager.parseJson("eventQuestArea", jsonObject);
		//ダンジョンエリア情報
		ArrayList dungeonDataList = JsonManager.parseJson("dungeon", jsonObject);
		// The generic parses return typed lists, while the parses above return ArrayLists.
		// dungeonDataList is only local and reaches the receiver inside the response object.
		bannerDataList = JsonManager.parseJson<BannerData>("banner", jsonObject);
		areaIconBannerDataList = JsonManager.parseJson<WorldObjectBannerData>("wAreaBnr", jsonObject);
		webViewIconDataList = JsonManager.parseJson<WorldWebViewIconData>("btns", jsonObject);
		itemShopDataList = JsonManager.parseJson<WorldItemShopData>("wPtStrs", jsonObject);

		//PVN報酬情報
		PvnEventPresent pvnEventPresent = null;
		// Each optional reward object stays null when its key is absent. The personal reward list
		// below is empty instead of null.
		if (jsonObject.HasField("pvnEveReward"))
		{
			pvnEventPresent = new PvnEventPresent();
			pvnEventPresent.json2Data(jsonObject.GetField("pvnEveReward"));
		}

		//PVN個人報酬情報
		List<PvnEventPresentPersonalData> presentPersonalList = new List<PvnEventPresentPersonalData>();
		if (jsonObject.HasField("pvnEvntPsnlRwd"))
		{
			JSONObject presentPersonalObj = jsonObject.GetField("pvnEvntPsnlRwd");
			// Every element of the pvnEvntPsnlRwd list becomes one entry, in list order.
			foreach (JSONObject presentPersonalDataObj in presentPersonalObj.list)
			{
				PvnEventPresentPersonalData presentPersonalData = new PvnEventPresentPersonalData();
				presentPersonalData.json2Data(presentPersonalDataObj);
				presentPersonalList.Add(presentPersonalData);
			}
		}

		//PVN累計報酬情報
		PvnEventPresentTotalData presentTotalData = null;
		if (jsonObject.HasField("pvnEvntTtlRwd"))
		{
			presentTotalData = new PvnEventPresentTotalData();
			presentTotalData.json2Data(jsonObject.GetField("pvnEvntTtlRwd"));
		}

        //チーム累計報酬情報
        PvnEventPresentTotalData presentTeamTotalData = null;
        // Team rewards reuse PvnEventPresentTotalData, the same type as the cumulative rewards
        // above.
        if (jsonObject.HasField("pvnEvntTmRwd"))
        {
            presentTeamTotalData = new PvnEventPresentTotalData();
			presentTeamTotalData.json2Data(jsonObject.GetField("pvnEvntTmRwd"));
        }

        RaidPresentTotalData raidPresentTotalData = null;
        if (jsonObject.HasField("coopRaidTtlRwd"))
        {
            raidPresentTotalData = new RaidPresentTotalData();
            raidPresentTotalData.json2Data(jsonObject.GetField("coopRaidTtlRwd"));
        }
        
		//特権ダンジョンの開放用データ
		EventDungeonOpenData eventDungeonOpenData = null;
		if (jsonObject.HasField("dialog"))
		{
			eventDungeonOpenData = new EventDungeonOpenData();
			eventDungeonOpenData.json2Data(jsonObject.GetField("dialog"));
		}

		//レイド演出データ
		RaidAreaData raidAreaData = null;
		if(jsonObject.HasField(RAID_AREA_DATA)){
			raidAreaData = new RaidAreaData();
			raidAreaData.Deserialize(jsonObject.GetField(RAID_AREA_DATA));
		}
		bool needNotificationRaidMove = jsonObject.GetInt(NEED_NOTIFICATION_RAID_MOVE, 0) == 1;
        
		//ゴールドダンジョンエリアの開放用データ
		GoldDungeonAreaData goldDungeonAreaData = null;
		if (jsonObject.HasField(GOLD_DUNGEON_AREA_DATA))
		{
			goldDungeonAreaData = new GoldDungeonAreaData();
			goldDungeonAreaData.Deserialize(jsonObject.GetField(GOLD_DUNGEON_AREA_DATA));
		}

		//持続イベントエリアの開放用データ
		EventPortalAreaData eventPortalAreaData = null;
		if (jsonObject.HasField(EVENT_PORTAL_AREA_DATA))
		{
			eventPortalAreaData = new EventPortalAreaData();
			eventPortalAreaData.Deserialize(jsonObject.GetField(EVENT_PORTAL_AREA_DATA));
		}

        //PvN終了時の会話データ
        PvnEventEndingTalk pvnEventEndingTalk = null;
        if (jsonObject.HasField(PVN_ENDING_TALK_DATA))
        {
            pvnEventEndingTalk = new PvnEventEndingTalk();
            pvnEventEndingTalk.json2Data(jsonObject.GetField(PVN_ENDING_TALK_DATA));
        }

		//ゴールドダンジョン、PvPの新着フラグチェック
		CheckEventDungeonNewFlag(jsonObject);
		// Both checks rewrite GameManager flags on every area response and set them to false when
		// their keys are missing. The stage parser runs the same two checks.
		CheckMissionNewFlag(jsonObject);

		//ワールド演出
		string worldImage = string.Empty;
		if (jsonObject.HasField(WORLD_MAP_IMAGE))
		{
			// A missing key leaves an empty string. A present string passes through the JSON
			// unicode conversion first.
			worldImage = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(WORLD_MAP_IMAGE, string.Empty));
		}
		string nextStoryImage = string.Empty;
		if (jsonObject.HasField(NEXT_STORY_IMAGE))
		{
			nextStoryImage = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(NEXT_STORY_IMAGE, string.Empty));
		}
		string worldAssetName = string.Empty;
		if (jsonObject.HasField(WORLD_ASSET_NAME))
		{
			worldAssetName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(WORLD_ASSET_NAME, string.Empty));
		}
		// The version is 1 both when the key is absent and when GetInt falls back to its default.
		int worldAssetVersion = 1;
		if (jsonObject.HasField(WORLD_ASSET_VERSION))
		{
			worldAssetVersion = jsonObject.GetInt(WORLD_ASSET_VERSION, 1);
		}
		string firstWorldOpenEffect = string.Empty;
		if (jsonObject.HasField(WORLD_OPEN_EFFECT_NAME))
		{
			firstWorldOpenEffect = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(WORLD_OPEN_EFFECT_NAME, string.Empty));
		}
		int firstWorldOpenEffectVersion = 1;
		if (jsonObject.HasField(WORLD_OPEN_EFFECT_VERSION))
		{
			firstWorldOpenEffectVersion = jsonObject.GetInt(WORLD_OPEN_EFFECT_VERSION, 1);
		}

		// Effects are queued in the order of the wef list, so the receiver dequeues them first to
		// last. An empty queue, not null, means there are no effects.
		Queue<WorldEffectData> worldEffectDataQueue = new Queue<WorldEffectData>();
		if (jsonObject.HasField(WORLD_EFFECT_DATA))
		{
			JSONObject field = jsonObject.GetField(WORLD_EFFECT_DATA);
			foreach (JSONObject obj in field.list)
			{
				var worldEffectData = new WorldEffectData();
				worldEffectData.json2Data(obj);
				worldEffectDataQueue.Enqueue(worldEffectData);
			}
		}

		// Stays null unless wrldBgm exists. When it does, bgmId defaults to 1, and the intro keeps
		// id -1 and length 0 unless wrldBgmIntr is present.
		SoundManager.BgmParam wldSpecialBgm = null;
		if (jsonObject.HasField(WORLD_BGM))
		{
			int bgmId = 1;
			bgmId = jsonObject.GetInt(WORLD_BGM, 1);

			int introBgmId = -1;
			float introSecLength = 0;
			JSONObject wrldBgmIntrObj;
			if (jsonObject.HasField(WORLD_BGM_INTRO))
			{
				wrldBgmIntrObj = jsonObject.GetField(WORLD_BGM_INTRO);
				introBgmId = wrldBgmIntrObj.GetInt(WORLD_BGM_INTRO_ID, -1);
				introSecLength = wrldBgmIntrObj.GetFloat(WORLD_BGM_INTRO_LENGTH, 0);
			}

			wldSpecialBgm = new SoundManager.BgmParam() { bgmId = bgmId, introBgmId = introBgmId, introSecLength = introSecLength };
		}

		// Unlike most values here, these go straight to GameManager instead of into the response
		// object, and only when the key exists.
		if (jsonObject.HasField(BEGINNER_MISSION_ICON_ASSET))
		{
			GameManager gameManager = GameManager.GetInstance();
			if (gameManager != null)
			{
				string beginnerMissionIconAssetName = jsonObject.GetString(BEGINNER_MISSION_ICON_ASSET, string.Empty);
				int beginnerMissionIconAssetVer = jsonObject.GetInt(BEGINNER_MISSION_ICON_ASSET_VER, 1);
				gameManager.SetBeginnerMissionIconAssetName(beginnerMissionIconAssetName);
				gameManager.SetBeginnerMissionIconAssetVer(beginnerMissionIconAssetVer);
			}
		}

		int worldContestId = jsonObject.GetInt(KEY_CHANGE_SCENE_BUTTON_TYPE, 0);
		string worldContestButtonIconName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_CHANGE_SCENE_BUTTON_ICON_NAME, string.Empty));
		// For example, the icon name abc gives contest/icon/abc.png. The
		// worldContestButtonIconName field receives this path, not the bare name.
		string worldContestButtonIconPath = string.Format("{0}icon/{1}.png", "contest/", worldContestButtonIconName);

		//ワールド表示開始位置
		bool isEnableWorldViewPoint = false;
		float worldViewPointX = 0f;
		// The flag records whether the key existed, so the receiver can tell a viewpoint of 0 from
		// no viewpoint at all.
		if (jsonObject.HasField(WORLD_VIEWPOINT))
		{
			isEnableWorldViewPoint = true;
			worldViewPointX = jsonObject.GetFloat(WORLD_VIEWPOINT, 0f);
		}

		// All parsed parts travel together with the result code in one ResponseAreaData, in a
		// single call.
		NetworkRequestManager.GetInstance().recieveAreaDataList
		(result,
			new NetworkRequestManager.ResponseAreaData
			{
				areaDataList = areaDataList,
				eventQuestAreaList = eventQuestAreaList,
				dungeonDataList = dungeonDataList,
				bannerDataList = bannerDataList,
				worldObjectBannerDataList = areaIconBannerDataList,
				worldWebViewIconDataList = webViewIconDataList,
				worldItemShopDataList = itemShopDataList,
				pvnEventPresent = pvnEventPresent,
				personalPresent = presentPersonalList,
				totalPresent = presentTotalData,
				raidReward = raidPresentTotalData,
				eventDungeonOpenData = eventDungeonOpenData,
				raidAreaData = raidAreaData,
				pvnEventEndingTalk = pvnEventEndingTalk,
				pvnEvTeamPresent = presentTeamTotalData,
				worldImage = worldImage,
				nextStoryImage = nextStoryImage,
				worldAssetName = worldAssetName,
				worldAssetVersion = worldAssetVersion,
				firstWorldOpenEffect = firstWorldOpenEffect,
				firstWorldOpenEffectVersion = firstWorldOpenEffectVersion,
				goldDungeonAreaData = goldDungeonAreaData,
				eventPortalAreaData = eventPortalAreaData,
				worldEffectDataQueue = worldEffectDataQueue,
				wldSpecialBgm = wldSpecialBgm,
				worldContestId = worldContestId,
				worldContestButtonIconName = worldContestButtonIconPath,
				needNotificationRaidMoveFlag = needNotificationRaidMove,
				isEnableWorldViewPoint = isEnableWorldViewPoint,
				worldViewPointX = worldViewPointX
			}
		);
	}


	/*
	      ・ステージ情報
	    */
	public void retrieveStageDataList(int result, JSONObject jsonObject)
	{

		//ステージフラグだけ、サーバーから取得して変更しておく
		CheckEventDungeonNewFlag(jsonObject);
		CheckMissionNewFlag(jsonObject);
		// This check runs only for stage responses. It sets the flag to false when mateInfo is
		// missing or its cntMenuViewFlg is not 1.
		CheckShowMaterialHasNum(jsonObject);

		//stageDataListの取得
		//JSONを、stageDataListに変換して格納する
		stageDataList = JsonManager.parseJson("Stage", jsonObject);
		//エリア内の全体攻略率
		int areaTotalCompletionRatio = jsonObject.GetInt("smAreaComp", 0);

		//エリアクリアイベント
		bool areaClear = jsonObject.GetInt("areaClearFlg", 0) == 1;
		// An area clear counts only when areaClearFlg is exactly 1. The mode defaults to 0.
		int areaClearMode = jsonObject.GetInt("areaClearMode", 0);

        //エリアデータの更新
		if (jsonObject.HasField(AREA_OVERRIDE_INFO))
		{
            // The override is applied in place to the area data GameManager holds, before the
            // stage list is forwarded. It is skipped when there is no current area.
            AreaData currentAreaData = GameManager.I.GetCurrentAreaData();
            if (currentAreaData != null)
            {
				currentAreaData.json2DataOverride(jsonObject.GetField(AREA_OVERRIDE_INFO));
			}
		}

		// The completion ratio is 0 when smAreaComp is missing.
		NetworkRequestManager.GetInstance().recieveStageDataList(result, stageDataList, areaTotalCompletionRatio, areaClear, areaClearMode);
	}

	/*
	      ・キャットメッセージ
	    */
	public void retrieveCatMessageDataList(int result, JSONObject jsonObject)
	{
		catMessageDataList = JsonManager.parseJson("CatMsgs", jsonObject);

		// Cat messages are forwarded without the result code.
		NetworkRequestManager.GetInstance().recieveCatMessageDataList(catMessageDataList);
	}

	/**
	 * ・死亡イベント情報
	 */
	public void retrieveDieEventData(int result, JSONObject jsonObject)
	{
		DieEventAreaData dieEventAreaData = null;

		// When dieInfo is absent, the receiver is still called, with null.
		if (jsonObject.HasField(DIE_EVENT_DATA))
		{
			JSONObject obj = jsonObject.GetField(DIE_EVENT_DATA);
			if (obj != null)
			{
				dieEventAreaData = new DieEventAreaData();
				dieEventAreaData.json2Data(obj);
			}
		}
		NetworkRequestManager.GetInstance().receiveDieEventInfoData(dieEventAreaData);
	}

	/**
	 * ・コニーイベント情報
	 */
	public void retrieveKonyEventData(int result, JSONObject jsonObject)
	{
		KonyEventAreaData konyEventAreaData = null;

		// A new object is built from whatever JSON is passed in. That is the whole response when
		// called from doAction, or the evInfo object when retrieveEventData picks the Kony case,
		// so a Kony stage response reaches this method once with each.
		konyEventAreaData = new KonyEventAreaData();
		konyEventAreaData.json2Data(jsonObject);
		// The result code is not forwarded, and GameManager.I supplies the delegate that goes to
		// the receiver.
		NetworkRequestManager.GetInstance().recieveKonyEventInfoData(konyEventAreaData, GameManager.I.DelegateKonyEventData);
	}

	public void retrieveEventData(int result, JSONObject jsonObject)
	{
		// Nothing happens unless evInfo exists and holds evArType.
		if (jsonObject.HasField(EVENT_DATA))
		{
			JSONObject objEvent = jsonObject.GetField(EVENT_DATA);
			if (objEvent.HasField("evArType"))
			{
				int evArType = objEvent.GetInt("evArType", 0);
				// The integer is cast to the enum, and a value that matches no case falls to
				// default and is ignored. SACRED_WORLD and QUIZ_POINT share one parser.
				switch ((Consts.EVENT_AREA_TYPE)evArType)
				{
					case Consts.EVENT_AREA_TYPE.KONY:
						retrieveKonyEventData(result, objEvent);
						break;
					case Consts.EVENT_AREA_TYPE.EVE:
						retrieveEveEventData(result, objEvent);
						break;
					case Consts.EVENT_AREA_TYPE.SACRED_WORLD:
					case Consts.EVENT_AREA_TYPE.QUIZ_POINT:
						retrieveSacredWorldEventData(result, objEvent);
						break;
					case Consts.EVENT_AREA_TYPE.UHG:
						retrieveUHGEventData(result, objEvent);
						break;
					case Consts.EVENT_AREA_TYPE.ESTERELLA:
						retrieveEsterellaEventData(result, objEvent);
						break;
					case Consts.EVENT_AREA_TYPE.MARELESS_REVERIE:
						retrieveMarelessReverieEventData(result, objEvent);
						break;
					default:
						// 何もしない
						break;
				}
			}
		}
	}

	/*
	      ・現在いるエリアのイベント情報
	    */
	public void retrieveEveEventData(int result, JSONObject jsonObject)
	{
		// Only event data already held by the current area is updated, in place. With no current
		// area or no eveEventData, nothing is parsed or forwarded.
		EVEEventAreaData eveEventData = GameManager.GetInstance().GetCurrentAreaData() == null ? null : GameManager.GetInstance().GetCurrentAreaData().eveEventData;

		if(eveEventData != null)
        {
			eveEventData.json2Data(jsonObject);
			NetworkRequestManager.GetInstance().recieveEVEEventInfoData(eveEventData);
        }
	}

	public void retrieveSacredWorldEventData(int result, JSONObject jsonObject)
	{
		// Same in-place update as the EVE parser, applied to the sacred world data. It also serves
		// the QUIZ_POINT type.
		SacredWorldEventAreaData sacredWorldEventData = GameManager.GetInstance().GetCurrentAreaData() == null ? null : GameManager.GetInstance().GetCurrentAreaData().sacredWorldEventData;

		if (sacredWorldEventData != null)
		{
			sacredWorldEventData.json2Data(jsonObject);
			NetworkRequestManager.GetInstance().recieveSacredWorldEventInfoData(sacredWorldEventData);
		}
	}

	public void retrieveUHGEventData(int result, JSONObject jsonObject)
	{
		// Same in-place update for the current area's UHG data. The later Esterella and
		// MarelessReverie parsers follow the same pattern.
		UHGEventAreaData uhgEventData = GameManager.GetInstance().GetCurrentAreaData() == null ? null : GameManager.GetInstance().GetCurrentAreaData().uhgEventData;

		if (uhgEventData != null)
		{
			uhgEventData.json2Data(jsonObject);
			NetworkRequestManager.GetInstance().recieveUHGEventInfoData(uhgEventData);
		}
	}

	public void retrieveEsterellaEventData(int result, JSONObject jsonObject)
	{
		EsterellaEventAreaData esterellaEventData = GameManager.GetInstance().GetCurrentAreaData() == null ? null : GameManager.GetInstance().GetCurrentAreaData().esterellaEventData;

		if (esterellaEventData != null)
		{
			esterellaEventData.json2Data(jsonObject);
			NetworkRequestManager.GetInstance().recieveEsterellaEventInfoData(esterellaEventData);
		}
	}

	public void retrieveMarelessReverieEventData(int result, JSONObject jsonObject)
	{
		MarelessReverieEventAreaData marelessReverieEventData = GameManager.GetInstance().GetCurrentAreaData() == null ? null : GameManager.GetInstance().GetCurrentAreaData().marelessReverieEventData;

		if (marelessReverieEventData != null)
		{
			marelessReverieEventData.json2Data(jsonObject);
			NetworkRequestManager.GetInstance().recieveMarelessReverieEventInfoData(marelessReverieEventData);
		}
	}

	/*
	      ・ユーザーステータス
	    */
	public void retrieveUserStatusDataList(int result, JSONObject jsonObject)
	{
		userStatusDataList = JsonManager.parseJson("UserStatus", jsonObject);
		// Only the first element is used, cast to UserStatusData. A null or empty list forwards
		// null, so the receiver is called with the result code either way.
		if (userStatusDataList != null && userStatusDataList.Count > 0)
		{
			NetworkRequestManager.GetInstance().recieveUserStatus(result, (UserStatusData)userStatusDataList[0]);
		}
		else
		{
			NetworkRequestManager.GetInstance().recieveUserStatus(result, null);
		}
	}

	/*
	      ・マルチデッキ
	    */
	public void retrieveMultiDeckDataList(int result, JSONObject jsonObject)
	{

		//userDeckDataの取得
		//JSONを、UserDeckDataに変換して格納する
		userDeckDataList = JsonManager.parseJson("UserDecks", jsonObject);


		// The multi-deck list goes through its own receiver, separate from the single-deck one.
		NetworkRequestManager.GetInstance().recieveUserMultiDeckData(result, userDeckDataList);
	}

	/*
	      ・ダンジョン、PvPなどの新着フラグをチェックして登録
	    */
	private void CheckEventDungeonNewFlag(JSONObject jsonObject)
	{
		GameManager gameManager = GameManager.GetInstance();
		if (gameManager == null)
		{
			return;
		}

		// Defaults to false, so a response without DungeonNew clears the flag instead of keeping
		// the old value.
		bool eventDungeonFlag = false;
		if (jsonObject.HasField("DungeonNew"))
		{
			eventDungeonFlag = jsonObject.GetInt("DungeonNew", 0) == 1;
		}
        gameManager.SetEventDungeonDisplayNew(eventDungeonFlag);
	}

	/*
	      ・ミッションの新着、クリアフラグをチェックして登録
	    */
	private void CheckMissionNewFlag(JSONObject jsonObject)
	{
		GameManager gameManager = GameManager.GetInstance();
		if (gameManager == null)
		{
			return;
		}

		// Without a mission object, all three values reset: both flags become false and the count
		// becomes 0.
		bool missionNewFlag = false;
		bool missionClearFlat = false;
		int beginnersRewardCount = 0;
		if (jsonObject.HasField("mission"))
		{
			JSONObject missionObj = jsonObject.GetField("mission");
			missionNewFlag = missionObj.GetInt("newIconFlg", 0) == 1;
			missionClearFlat = missionObj.GetInt("clearStatusFlg", 0) == 1;
			beginnersRewardCount = missionObj.GetInt("beginnersRewardCnt", 0);
		}

		gameManager.SetMissionDisplayNew(missionNewFlag);
		gameManager.SetMissionDisplayClear(missionClearFlat);
		gameManager.SetBeginnerMissionClearCount(beginnersRewardCount);
	}

	/*
	      ・素材の所持数表示フラグをチェックして登録
	    */
	private void CheckShowMaterialHasNum(JSONObject jsonObject)
	{
		GameManager gameManager = GameManager.GetInstance();
		if (gameManager == null)
		{
			return;
		}

		bool showMaterialHasNumFlg = false;
		if (jsonObject.HasField("mateInfo"))
		{
			JSONObject materialInfoObj = jsonObject.GetField("mateInfo");
			if (materialInfoObj != null)
			{
				// The flag is true only when cntMenuViewFlg equals 1.
				showMaterialHasNumFlg = materialInfoObj.GetInt("cntMenuViewFlg", 0) == 1;
			}
		}

		gameManager.SetShowMaterialHasNum(showMaterialHasNumFlg);
	}

	/// <summary>
	/// Returns the RESULTDATA value only when it is negative, and 1 for zero, positive or missing
	/// values. For example, -2 stays -2 and 0 becomes 1.
	/// </summary>
	private int isResultOK(JSONObject jsonObject)
	{
		if (jsonObject.HasField(RESULTDATA))
		{
			int result = (int)jsonObject.GetField(RESULTDATA).n;
			if (result < 0)
			{
				return result;
			}
		}
		return 1;
	}

	/// <summary>
	/// Holds only isFirst, read from the opAnm key and false when that key is missing. validateData
	/// returns true for any content.
	/// </summary>
	public class RaidAreaData : AbstractData
 {
        public bool isFirst = false;
        private readonly string IS_FIRST = "opAnm";
		public RaidAreaData()
		{
        }

        public void Deserialize(JSONObject obj)
        {
			isFirst = getJsonBoolField(obj, IS_FIRST, false);
		}

		public override bool validateData()
		{
			return true;
		}
	}

    /// <summary>
    /// Deserialize fills this from the gldD object. Missing integers become 0, and the talk strings
    /// pass through the unicode conversion. validateData returns true for any content.
    /// </summary>
    public class GoldDungeonAreaData : AbstractData
    {
		public bool opAnm;
		public string ic;
		public int icv;
		public string icAst;
		public int icAstV;
		public int x;
		public int y;
		public string talkText;
		public string talkImg;
		public string talkSound;
		public string talkSE;
		public int talkUiType;

		public GoldDungeonAreaData() 
		{
        }

		public void Deserialize(JSONObject obj)
        {
			opAnm = getJsonBoolField(obj, "opAnm", false);
			ic = getJsonStrField(obj, "ic");
			icv = getJsonIntField(obj, "icv", 0);
			icAst = getJsonStrField(obj, "icAst");
			icAstV = getJsonIntField(obj, "icAstV", 0);
			x = getJsonIntField(obj, "x", 0);
			y = getJsonIntField(obj, "y", 0);
			talkText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, "talkText"));
			talkImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, "talkImg"));
			talkSound = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, "talkSound"));
			talkSE = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, "talkSE"));
			talkUiType = getJsonIntField(obj, "talkUiType", 0);
        }

		public override bool validateData()
		{
			return true;
		}
    }

	/// <summary>
	/// Like GoldDungeonAreaData without the icAst fields, plus type and id read from an optional k
	/// sub-object. Without k, type and id keep their default of 0.
	/// </summary>
	public class EventPortalAreaData : AbstractData
    {
		public bool opAnm;
		public string ic;
		public int icv;
		public int x;
		public int y;
		public string talkText;
		public string talkImg;
		public string talkSound;
		public string talkSE;
		public int talkUiType;
		public int type;
		public int id;

		public EventPortalAreaData() { }
		public void Deserialize(JSONObject obj)
        {
			opAnm = getJsonBoolField(obj, "opAnm", false);
			ic = getJsonStrField(obj, "ic");
			icv = getJsonIntField(obj, "icv", 0);
			x = getJsonIntField(obj, "x", 0);
			y = getJsonIntField(obj, "y", 0);
			talkText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, "talkText"));
			talkImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, "talkImg"));
			talkSound = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, "talkSound"));
			talkSE = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj, "talkSE"));
			talkUiType = getJsonIntField(obj, "talkUiType", 0);

			JSONObject kObj = obj.GetField("k");
            if (kObj != null)
            {
				type = getJsonIntField(kObj, "type", 0);
				id = getJsonIntField(kObj, "id", 0);
			}
        }

		public override bool validateData()
		{
			return true;
		}
	}
}
