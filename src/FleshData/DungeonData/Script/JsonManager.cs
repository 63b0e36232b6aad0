/*
 * Turns a server JSON response, already parsed into a JSONObject tree, into the game's data
 * objects. Callers pass the root object and a field name to parseJson. It checks that the field
 * exists through ChackFieldContains, then its switch picks a parser that walks the field's list
 * and fills one data object per element through that type's json2... method. Most parsers return
 * an untyped ArrayList, and several pack mixed items into it, such as a leading int or string
 * followed by arrays, so callers must know each layout by position. The class keeps no state:
 * every member is a constant or a static method.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

// This script is to manage json file(read from WEBAPI)
public class JsonManager
{
    // ***** User Search ***** //
	public const string ENEMYDATA = "Enemies";
    // ***** User Search ***** //

    // ***** Battle ***** //
    public const string BATTLEENEMYDATA = "BattleEnemies";
    public const string BOSSBATTLEENEMYDATA = "BossBattleEnemies";
    public const string QUIZDATA = "Quiz";
    // ***** Battle ***** //

    // Common
    public const string USERDECKDATA = "UserDeck";
    public const string QUESTDATA = "Quest";
    public const string WORLDDATA = "World";
    public const string AREADATA = "Area";
	public const string EVENTQUESTAREA = "eventQuestArea";
    public const string STAGEDATA = "Stage";

    // CatMsg
    public const string CATMESSAGEDATA = "CatMsgs";

    // Gacha
    public const string GACHADATA = "Gacha";
    public const string GACHAUSERCARDDATA = "GachaUserCard";

    // Present
    public const string PRESENTDATA = "Present";
    /// <summary>
    /// The present-accept list is read from the key "State", not from a key that mentions presents.
    /// </summary>
    public const string PRESENTACCEPTDATA = "State";

    // QuestStep
    public const string QUESTSTEPDATA = "QuestStep";

    // CardSell
    public const string CARDSELLDATA = "CardSell";
    public const string CARDCOMPODATA = "CardCompo";
    public const string CARDEVOLVEDATA = "CardEvolve";

    // Decompo
    public const string CARDDECOMPODATA = "CardDecompo";
    public const string CARDDECOMPODSTDATA = "CardDecompoDst";
    public const string DETACHEDUSERCARDDATA = "DetachedUserCard";

    // User
    public const string USERCARDDATA = "UserCard";
    public const string USERSTATUSDATA = "UserStatus";

    // Multi User Decklist
    public const string USERMULTIDECKDATA = "UserDecks";
	/// <summary>
	/// The value under this key sits in the root object beside the UserDecks array, not inside it,
	/// which is why parseJson reads it separately and passes it to parseUserMultiDeckArray.
	/// </summary>
	public const string USERMAINDACKDATA = "mainDeckNo";

    // Dungeon
    public const string DUNGEONDATA = "dungeon";

	// Banner
	public const string BANNERDATA = "banner";
	/// <summary>
	/// parseJson has no case for these banner keys, so it returns null for them when they are
	/// present and an empty list when they are absent.
	/// </summary>
	public const string WORLD_AREAICON_BANNER = "wAreaBnr";
	public const string WORLD_WEBVIEW_ICON = "btns"; 
	public const string WORLD_ITEM_SHOP = "wPtStrs";

	//HelperInfo
	public const string HELPERINFODATA = "helpinfo";

    // Raid NaviDeck
    public const string RAIDNAVIDECK = "card";

    // QuestToken
    public const string QUESTTOKEN = "questToken";

    // SubmissionArea
    public const string SUBMISSION_AREACOMP = "smAreaComp";
    public const string AREA_CLEAR_FLG = "areaClearFlg";
    public const string AREA_CLEAR_MODE = "areaClearMode";
    public const string EVENT_DUNGEON_NEW_DISPLAY = "DungeonNew";

    // Mission
    public const string MISSION_SUMMARY = "mission";
    public const string MISSION_NEW_DISPLAY = "newIconFlg";
    public const string MISSION_CLEAR_DISPLAY = "clearStatusFlg";
    public const string BEGINNER_MISSION_CLEAR_COUNT = "beginnersRewardCnt";

    /// <summary>
    /// This key has the same value "card" as RAIDNAVIDECK: through parseJson the field becomes
    /// UserDeckData items, while parseMaterialBoxCardArray reads the same key as material-box
    /// UserCardData.
    /// </summary>
    public const string MATERIAL_BOX_CARD = "card";
    public const string MATERIAL_BOX_AWAKESELL_REWARD = "extAwakeSellReward";

    public const string MATERIAL_LIST_DATA = "cardDataMap";

    public const string TREASUREBOXDATA = "TreasureBox";
    public const string SSQUIZINFOS = "SSQuizInfos";  //ダンジョン内でのクイズデータ

    /// <summary>
    /// parseReserveCardArray reads both keys from the root object; when CHOICE_CARD_ID is missing,
    /// the cardDataArray is not parsed at all.
    /// </summary>
    public const string RESERVE_CARD = "cardDataArray";
    public const string CHOICE_CARD_ID = "choiceCardId";

    // Parse the json to JSONObject class then convert the Jsonobject to data which will be used
    private static bool ChackFieldContains(string fieldName, JSONObject rootJsonObject)
	{
		// Shared guard: it returns true only when the root exists and GetField finds the named
		// field, so the GetField calls that follow a true result do not return null.
		if (rootJsonObject == null) {
			return false;
		}

        if (rootJsonObject.GetField(fieldName) == null)
		{
			return false;
		}
		else
		{
			return true;
		}
	}
    
	// Parse the json paragraph of certain label to some data 
	public static ArrayList parseJson(string fieldName, JSONObject rootJsonObject)
    {
		// A missing field gives an empty ArrayList, but a present field whose name has no case
		// below falls through to return null, so callers see different results for "absent" and
		// "not handled".
		if (ChackFieldContains(fieldName, rootJsonObject) == false) {
			return new ArrayList();
		}
	
		switch (fieldName)
		{
		    // Each case reads the subtree again through its constant and hands it to the matching
		    // parser; the element type of the returned ArrayList depends on which case runs.
		    case ENEMYDATA:
			    return parseEnemyArray(rootJsonObject.GetField(ENEMYDATA));
            case BATTLEENEMYDATA:
                return parseBattleEnemyArray(rootJsonObject.GetField(BATTLEENEMYDATA));
            case BOSSBATTLEENEMYDATA:
                return parseBossBattleEnemyArray(rootJsonObject.GetField(BOSSBATTLEENEMYDATA));
            case QUIZDATA:
                return parseBattleQuizArray(rootJsonObject.GetField(QUIZDATA));
            case USERDECKDATA:
				return parseUserDeckArray(rootJsonObject.GetField(USERDECKDATA));
            case QUESTDATA:
                return parseQuestArray(rootJsonObject.GetField(QUESTDATA));
            case WORLDDATA:
                return parseWorldArray(rootJsonObject.GetField(WORLDDATA));
            case AREADATA:
                return parseAreaArray(rootJsonObject.GetField(AREADATA));
			// Event-quest areas go through the same parser as the regular Area list, so they also
			// come back as AreaData.
			case EVENTQUESTAREA:
				return parseAreaArray(rootJsonObject.GetField(EVENTQUESTAREA));
            case STAGEDATA:
                return parseStageArray(rootJsonObject.GetField(STAGEDATA));
            case CATMESSAGEDATA:
                return parseCatMessageArray(rootJsonObject.GetField(CATMESSAGEDATA));
            case GACHADATA:
                return parseGachaArray(rootJsonObject.GetField(GACHADATA));
            case GACHAUSERCARDDATA:
                return parseGachaUserCardArray(rootJsonObject.GetField(GACHAUSERCARDDATA));
            case PRESENTDATA:
                return parsePresentListArray(rootJsonObject.GetField(PRESENTDATA));
            case PRESENTACCEPTDATA:
                return parsePresentAcceptArray(rootJsonObject.GetField(PRESENTACCEPTDATA));
            case QUESTSTEPDATA:
                return parseQuestStepArray(rootJsonObject.GetField(QUESTSTEPDATA));
            case USERCARDDATA:
                return parseUserCardArray(rootJsonObject.GetField(USERCARDDATA));
            case USERSTATUSDATA:
                return parseUserStatus(rootJsonObject.GetField(USERSTATUSDATA));
            case DUNGEONDATA:
                return parseDungeonArray(rootJsonObject.GetField(DUNGEONDATA));
            case USERMULTIDECKDATA:
                // The main deck number defaults to 0 when its key is absent, and it is passed in
                // so that it ends up at index 0 of the result.
                return parseUserMultiDeckArray(rootJsonObject.GetField(USERMULTIDECKDATA), rootJsonObject.GetInt(USERMAINDACKDATA, 0));
            case HELPERINFODATA:
                return parseHelperInfoArray(rootJsonObject.GetField(HELPERINFODATA));
            case RAIDNAVIDECK:
                // The raid navi deck under "card" uses the UserDeck parser, so it yields
                // UserDeckData items just like USERDECKDATA.
                return parseUserDeckArray(rootJsonObject.GetField (RAIDNAVIDECK));
            case TREASUREBOXDATA:
                // TreasureBox goes through the generic parseArrayList, which returns null, not an
                // empty list, when the array holds no elements.
                return parseArrayList<TreasureBoxData>(rootJsonObject.GetField(TREASUREBOXDATA));
            case SSQUIZINFOS:
                return parseSSQuizInfosArray(rootJsonObject.GetField(SSQUIZINFOS));
            default:
                break;
        }
		
		// No label found, return null
		return null;
	}

	/// <summary>
	/// Typed variant for AbstractData types. It returns null when the field is missing, and,
	/// through parseArray, also when the field is an empty array. parseJson instead returns an
	/// empty ArrayList for a missing field.
	/// </summary>
	public static List<T> parseJson<T>(string fieldName, JSONObject rootJsonObject) where T : AbstractData, new()
	{
		if (ChackFieldContains(fieldName, rootJsonObject) == false) {
			return null;
		}

		return parseArray<T>(rootJsonObject.GetField(fieldName));
	}
    
    /// <summary>
    /// Return the enemy data List from given JsonObject
    /// </summary>
    private static ArrayList parseEnemyArray(JSONObject enemyArrayJsonObject)
    {
		// One EnemyData is made per element through json2Card, and the cast requires every element
		// to be a JSONObject. Both battle parsers reuse this method.
		ArrayList tmpEnemyDataList = new ArrayList();
        ArrayList jsonEnemyDataList = enemyArrayJsonObject.list;
        for (int enemyIndex = 0; enemyIndex < jsonEnemyDataList.Count; enemyIndex++)
        {
            EnemyData tmpEnemyData = new EnemyData();
            tmpEnemyData.json2Card((JSONObject)jsonEnemyDataList[enemyIndex]);
            tmpEnemyDataList.Add(tmpEnemyData);
        }
        return tmpEnemyDataList;
    }

    /// <summary>
    /// Return the battle enemy data list from given JsonObject
    /// </summary>
    private static ArrayList parseBattleEnemyArray(JSONObject battleEnemyDataListJsonObject)
    {
		ArrayList tmpBattleEnemyDataList = new ArrayList();
        // Each element of BattleEnemies is itself an enemy array, so it is parsed by
        // parseEnemyArray into one BattleEnemyData; an input of [[a,b],[c]] gives two
        // BattleEnemyData, holding two EnemyData and one EnemyData.
        ArrayList jsonBattleEnemyDataList = battleEnemyDataListJsonObject.list;
        for (int enemyIndex = 0; enemyIndex < jsonBattleEnemyDataList.Count; enemyIndex++)
        {
            BattleEnemyData tmpBattleEnemyData = new BattleEnemyData();
            tmpBattleEnemyData.enemyDataList = parseEnemyArray((JSONObject)jsonBattleEnemyDataList[enemyIndex]);
            tmpBattleEnemyDataList.Add(tmpBattleEnemyData);
        }
        return tmpBattleEnemyDataList;
    }

    /// <summary>
    /// Return the boss battle enemy data from given json
    /// </summary>
    private static ArrayList parseBossBattleEnemyArray(JSONObject battleEnemyDataListJsonObject)
    {
		// Boss data is one flat enemy array, so the whole array becomes a single BattleEnemyData;
		// the result always holds exactly one item, even when the array is empty.
		ArrayList tmpBossBattleEnemyDataList = new ArrayList();
        BattleEnemyData tmpBossBattleEnemyData = new BattleEnemyData();
        tmpBossBattleEnemyData.enemyDataList = parseEnemyArray(battleEnemyDataListJsonObject);
        tmpBossBattleEnemyDataList.Add(tmpBossBattleEnemyData);
        return tmpBossBattleEnemyDataList;
    }
    
    /// <summary>
    /// Return the battle quiz data list from given json
    /// </summary>
    private static ArrayList parseBattleQuizArray(JSONObject battleQuizDataListJsonObject)
    {
		// One QuizData is made per element through json2Quiz; parseSSQuizInfosArray builds the
		// same type from the SSQuizInfos field.
		ArrayList tmpBattleQuizDataList = new ArrayList();
        ArrayList jsonBattleQuizDataList = battleQuizDataListJsonObject.list;
        for (int quizIndex = 0; quizIndex < jsonBattleQuizDataList.Count; quizIndex++)
        {
            JSONObject tmpJsonQuizData = (JSONObject)jsonBattleQuizDataList[quizIndex];
            QuizData tmpQuizData = new QuizData();
            tmpQuizData.json2Quiz(tmpJsonQuizData);
            tmpBattleQuizDataList.Add(tmpQuizData);
        }
        return tmpBattleQuizDataList;
    }

    /// <summary>
    /// Return the UserDeckData from given json
    /// </summary>
    private static ArrayList parseUserDeckArray(JSONObject userDeckDataListJsonObject)
    {
		// One UserDeckData is made per element through json2UserDeck; parseHelperInfoArray and
		// parseUserMultiDeckArray fill UserDeckData the same way.
		ArrayList tmpUserDeckCardDataList = new ArrayList();
        ArrayList jsonUserDeckCardDataList = userDeckDataListJsonObject.list;
        for (int userDeckCardIndex = 0; userDeckCardIndex < jsonUserDeckCardDataList.Count; userDeckCardIndex++)
        {
            JSONObject tmpJsonUserDeckCardData = (JSONObject)jsonUserDeckCardDataList[userDeckCardIndex];
            UserDeckData tmpUserDeckCardData = new UserDeckData();
            tmpUserDeckCardData.json2UserDeck(tmpJsonUserDeckCardData);
            tmpUserDeckCardDataList.Add(tmpUserDeckCardData);
        }
        return tmpUserDeckCardDataList;
    }

    /// <summary>
    /// Return the QuestData from given json
    /// </summary>
    private static ArrayList parseQuestArray(JSONObject questDataListJsonObject)
    {
		ArrayList tmpQuestDataList = new ArrayList();
        ArrayList jsonQuestDataList = questDataListJsonObject.list;
        for (int questIndex = 0; questIndex < jsonQuestDataList.Count; questIndex++)
        {
            JSONObject tmpJsonQuestData = (JSONObject)jsonQuestDataList[questIndex];
            QuestData tmpQuestData = new QuestData();
            tmpQuestData.json2Data(tmpJsonQuestData);
			
			// Quests that fail validateData are dropped, so the result can be shorter than the
			// JSON list, and indexes into the two lists need not match.
			if(tmpQuestData.validateData())
			{
				tmpQuestDataList.Add(tmpQuestData);
			}
        }
        return tmpQuestDataList;
    }

    /// <summary>
    /// Return the WorldData from given json
    /// </summary>
    private static ArrayList parseWorldArray(JSONObject worldDataListJsonObject)
    {
		// Unlike quests, worlds are not validated: every element becomes a WorldData.
		ArrayList tmpWorldDataList = new ArrayList();
        ArrayList jsonWorldDataList = worldDataListJsonObject.list;
        for (int worldIndex = 0; worldIndex < jsonWorldDataList.Count; worldIndex++)
        {
            JSONObject tmpJsonWorldData = (JSONObject)jsonWorldDataList[worldIndex];
            WorldData tmpWorldData = new WorldData();
            tmpWorldData.json2Data(tmpJsonWorldData);
            tmpWorldDataList.Add(tmpWorldData);
        }
        return tmpWorldDataList;
    }

    /// <summary>
    /// Return the AreaData from given json
    /// </summary>
    private static ArrayList parseAreaArray(JSONObject areaDataListJsonObject)
    {
		// This parser serves both the Area and the eventQuestArea fields, and it keeps every
		// element without validation.
		ArrayList tmpAreaDataList = new ArrayList();
        ArrayList jsonAreaDataList = areaDataListJsonObject.list;
        for (int areaIndex = 0; areaIndex < jsonAreaDataList.Count; areaIndex++)
        {
            JSONObject tmpJsonAreaData = (JSONObject)jsonAreaDataList[areaIndex];
            AreaData tmpAreaData = new AreaData();
            tmpAreaData.json2Data(tmpJsonAreaData);
            tmpAreaDataList.Add(tmpAreaData);
        }
        return tmpAreaDataList;
    }

    /// <summary>
    /// Return the StageData from given json
    /// </summary>
    private static ArrayList parseStageArray(JSONObject stageDataListJsonObject)
    {
		// Every element becomes a StageData through json2Data, in JSON order.
		ArrayList tmpStageDataList = new ArrayList();
        ArrayList jsonStageDataList = stageDataListJsonObject.list;
        for (int stageIndex = 0; stageIndex < jsonStageDataList.Count; stageIndex++)
        {
            JSONObject tmpJsonStageData = (JSONObject)jsonStageDataList[stageIndex];
            StageData tmpStageData = new StageData();
            tmpStageData.json2Data(tmpJsonStageData);
            tmpStageDataList.Add(tmpStageData);
        }
        return tmpStageDataList;
    }

    /// <summary>
    /// Return the CatMassageData from given json
    /// </summary>
    private static ArrayList parseCatMessageArray(JSONObject catMessageDataListJsonObject)
    {
		// Cat messages are parsed as one object: the whole field goes into a single
		// CatMessageData, so the list always holds exactly one item.
		ArrayList tmpCatMassageDataList = new ArrayList();
        CatMessageData tmpCatMassageData = new CatMessageData();
        tmpCatMassageData.json2Data(catMessageDataListJsonObject);
        tmpCatMassageDataList.Add(tmpCatMassageData);

        return tmpCatMassageDataList;
    }
    
    private static ArrayList parseGachaArray(JSONObject gachaDataListJsonObject)
    {
		// One GachaData is made per element through json2Gacha, keeping JSON order.
		ArrayList tmpGachaDataList = new ArrayList();
        ArrayList jsonGachaDataList = gachaDataListJsonObject.list;
        for (int i = 0; i < jsonGachaDataList.Count; i++)
        {
            JSONObject tmpJsonGachaData = (JSONObject)jsonGachaDataList[i];
            GachaData tmpGachaData = new GachaData();
            tmpGachaData.json2Gacha(tmpJsonGachaData);
            tmpGachaDataList.Add(tmpGachaData);
        }
        return tmpGachaDataList;
    }

    private static ArrayList parseGachaUserCardArray(JSONObject gachaUserCardDataListJsonObject)
    {
		// One GachaUserCardData is made per element, and printCardData is called on each one
		// before it is added.
		ArrayList tmpGachaUserCardDataList = new ArrayList();
        ArrayList jsonGachaUserCardDataList = gachaUserCardDataListJsonObject.list;
        for (int i = 0; i < jsonGachaUserCardDataList.Count; i++)
        {
            GachaUserCardData tmpGachaUserCardData = new GachaUserCardData();
            tmpGachaUserCardData.json2GachaUserCardData((JSONObject)jsonGachaUserCardDataList[i]);
            tmpGachaUserCardData.printCardData();
            tmpGachaUserCardDataList.Add(tmpGachaUserCardData);
        }
        return tmpGachaUserCardDataList;
    }

    private static ArrayList parsePresentListArray(JSONObject presentDataListJsonObject)
    {
		// printPresent runs on every present, but only presents that pass validateData are added
		// to the result.
		ArrayList tmpPresentDataList = new ArrayList();
        ArrayList jsonPresentDataList = presentDataListJsonObject.list;
        for (int i = 0; i < jsonPresentDataList.Count; i++)
        {
            PresentData tmpPresentData = new PresentData();
            tmpPresentData.json2Present((JSONObject)jsonPresentDataList[i]);
            tmpPresentData.printPresent();

			if(tmpPresentData.validateData())
			{
				tmpPresentDataList.Add(tmpPresentData);
			}
        }
        return tmpPresentDataList;
    }

    private static ArrayList parsePresentAcceptArray(JSONObject presentAcceptListJsonObject)
    {
		// One PresentAcceptData is made per element of the "State" list.
		ArrayList tmpPresentAcceptDataList = new ArrayList();
        ArrayList jsonPresentAcceptDataList = presentAcceptListJsonObject.list;
        for (int i = 0; i < jsonPresentAcceptDataList.Count; i++)
        {
            PresentAcceptData tmpPresentData = new PresentAcceptData();
            tmpPresentData.json2PresentAccept((JSONObject)jsonPresentAcceptDataList[i]);
            tmpPresentAcceptDataList.Add(tmpPresentData);
        }
        return tmpPresentAcceptDataList;
    }

    private static ArrayList parseQuestStepArray(JSONObject questStepJsonObject)
    {
        ArrayList jsonQuestStepDataList = questStepJsonObject.list;
		ArrayList tmpQuestStepDataList = new ArrayList();

        for (int i = 0; i < jsonQuestStepDataList.Count; i++)
        {
            QuestStepData tmpQuestStepData = new QuestStepData();
            tmpQuestStepData.json2Step(questStepJsonObject);

			// Steps that fail validateData are not added, so the result may hold fewer items than
			// the JSON list has elements.
			if(tmpQuestStepData.validateData())
			{
				tmpQuestStepDataList.Add(tmpQuestStepData);
			}
        }
        return tmpQuestStepDataList;
    }

    private static ArrayList parseUserCardArray(JSONObject userCardListJsonObject)
    {
		ArrayList tmpUserList = new ArrayList();
        ArrayList jsonUserList = userCardListJsonObject.list;
        for (int i = 0; i < jsonUserList.Count; i++)
        {
            UserCardData tmpUserData = new UserCardData();
            // Elements are read through the JSONObject indexer rather than from jsonUserList, and
            // each becomes a UserCardData through json2UserCardForCardList.
            tmpUserData.json2UserCardForCardList(userCardListJsonObject[i]);
            tmpUserList.Add(tmpUserData);
        }
        return tmpUserList;
    }
    /// <summary>
    /// This method parses the same way as parseUserCardArray but returns a typed
    /// List&lt;UserCardData&gt;. It takes the card list itself rather than a root object and makes
    /// no existence check, so the caller must pass a non-null object.
    /// </summary>
    public static List<UserCardData> parseUserCardList(JSONObject userCardListJsonObject)
    {
        List<UserCardData> tmpUserList = new List<UserCardData>();
        ArrayList jsonUserList = userCardListJsonObject.list;
        for (int i = 0; i < jsonUserList.Count; i++)
        {
            UserCardData tmpUserData = new UserCardData();
            tmpUserData.json2UserCardForCardList(userCardListJsonObject[i]);
            tmpUserList.Add(tmpUserData);
        }
        return tmpUserList;
    }
    /// <summary>
    /// Card-exchange variant: elements without the UserDeckData.USERID field are skipped, so the
    /// result can be shorter than the input. The remaining elements go through
    /// json2UserCardFromCardExchange.
    /// </summary>
    public static List<UserCardData> parseCardExchangeUserCardList(JSONObject userCardListJsonObject)
    {
        List<UserCardData> tmpUserList = new List<UserCardData>();
        ArrayList jsonUserList = userCardListJsonObject.list;
        for (int i = 0; i < jsonUserList.Count; i++)
        {
            if (userCardListJsonObject[i].HasField(UserDeckData.USERID))
            {
                UserCardData tmpUserData = new UserCardData();
                tmpUserData.json2UserCardFromCardExchange(userCardListJsonObject[i]);
                tmpUserList.Add(tmpUserData);
            }
        }
        return tmpUserList;
    }
    /// <summary>
    /// Return the UserCardData of the material box cards from given json
    /// </summary>
    public static ArrayList parseMaterialBoxCardArray(JSONObject rootJsonObject)
    {
        // If the root has no "card" key, an empty list is returned rather than null.
        if (ChackFieldContains(MATERIAL_BOX_CARD, rootJsonObject) == false)
        {
            return new ArrayList();
        }
        JSONObject MATERIAL_BOX_CARDJsonObject = rootJsonObject.GetField(MATERIAL_BOX_CARD);
        ArrayList tmpUserDeckCardDataList = new ArrayList();
        ArrayList jsonUserDeckCardDataList = MATERIAL_BOX_CARDJsonObject.list;

        // Only the first element is checked for UserCardData.MATERIALBOXCARDCOUNT. If it lacks
        // that field, the whole list is treated as not being material-box data and an empty list
        // is returned, whatever the later elements hold.
        if (jsonUserDeckCardDataList.Count == 0 || MATERIAL_BOX_CARDJsonObject[0].GetField(UserCardData.MATERIALBOXCARDCOUNT) == null)
        {
            return tmpUserDeckCardDataList;
        }
        for (int userDeckCardIndex = 0; userDeckCardIndex < jsonUserDeckCardDataList.Count; userDeckCardIndex++)
        {
            UserCardData tmpUserDeckCardData = new UserCardData();
            tmpUserDeckCardData.json2UserCardFromMaterialBox(MATERIAL_BOX_CARDJsonObject[userDeckCardIndex]);
            tmpUserDeckCardDataList.Add(tmpUserDeckCardData);
        }
        return tmpUserDeckCardDataList;
    }
    
    public static SellRewardData parseAwakeSellRewardDataDict(JSONObject rootJsonObject)
    {
        // This method returns null when extAwakeSellReward is missing; otherwise the whole object
        // is filled into one SellRewardData.
        if (ChackFieldContains(MATERIAL_BOX_AWAKESELL_REWARD, rootJsonObject) == false)
        {
            return null;
        }
        JSONObject MATERIAL_BOX_AWAKESELL_REWARDJsonObject = rootJsonObject.GetField(MATERIAL_BOX_AWAKESELL_REWARD);
        SellRewardData tmpSellRewardData = new SellRewardData();
        tmpSellRewardData.json2Data(MATERIAL_BOX_AWAKESELL_REWARDJsonObject);
        return tmpSellRewardData;
    }

    public static Dictionary<int, MaterialListData> parseMaterialListDataDict(JSONObject rootJsonObject)
    {
        // The dictionary is created before any check, so every early exit returns an empty
        // dictionary, never null.
        Dictionary<int, MaterialListData> tmpMaterialListDataDict = new Dictionary<int, MaterialListData>();

        if (ChackFieldContains(MATERIAL_LIST_DATA, rootJsonObject) == false)
        {
            return tmpMaterialListDataDict;
        }
        JSONObject MATERIAL_LIST_DATAJsonObject = rootJsonObject.GetField(MATERIAL_LIST_DATA);
        // cardDataMap is a JSON object keyed by material id, so its keys are walked here rather
        // than its list.
        ArrayList key_list = MATERIAL_LIST_DATAJsonObject.keys;
        if (key_list == null || key_list.Count <= 0) {
            return tmpMaterialListDataDict;
        }
        for (int i = 0; i < key_list.Count; i++)
        {
            int tmpMaterialId = 0;
            // Keys that are not integers are skipped. The lookup then uses the parsed int turned
            // back into a string: key "12" becomes 12 and then "12", which finds its entry, while
            // a key such as "012" looks up "12" and is skipped when no such key exists.
            bool success = int.TryParse(key_list[i].ToString(), out tmpMaterialId);
            if (!success)
            {
                continue;
            }
            JSONObject tmpMaterialListJsonObject = MATERIAL_LIST_DATAJsonObject.GetField(tmpMaterialId.ToString());
            if (tmpMaterialListJsonObject != null)
            {
                MaterialListData tmpMaterialListData = new MaterialListData();
                tmpMaterialListData.json2Data(tmpMaterialListJsonObject);
                tmpMaterialListDataDict.Add(tmpMaterialId, tmpMaterialListData);
            }
        }
        return tmpMaterialListDataDict;
    }

    /// <summary>
    /// 予備カードのデータ（次回はこのカードに確定して覚醒用素材かHP買取で使用するかを選ぶことになる）
    /// </summary>
    public static ArrayList parseReserveCardArray(JSONObject rootJsonObject)
    {
        // The result is positional. It is empty when cardDataArray or choiceCardId is missing,
        // [choiceCardId] when the array is empty, and [choiceCardId, ArrayList of ReserveCardData]
        // otherwise; for example, choice 5 with two cards gives [5, [r1, r2]].
        if (ChackFieldContains(RESERVE_CARD, rootJsonObject) == false)
        {
            return new ArrayList();
        }
        JSONObject RESERVE_CARDJsonObject = rootJsonObject.GetField(RESERVE_CARD);

        ArrayList tmpReserveCardDataList = new ArrayList();
        int choiceCardId;

        if (rootJsonObject.HasField(CHOICE_CARD_ID))
        {
            // HasField has already confirmed the key, and GetInt falls back to 0 if the value
            // cannot be read as an int.
            choiceCardId = rootJsonObject.GetInt(CHOICE_CARD_ID, 0);  //現在の予備指定カードID
            tmpReserveCardDataList.Add(choiceCardId);
        }
        else
        {
            return tmpReserveCardDataList;
        }
      
        ArrayList jsonReserveCardDataList = RESERVE_CARDJsonObject.list;
        if (jsonReserveCardDataList.Count <= 0)
        {
            // cardDataArray:[]だった場合(not null)
            return tmpReserveCardDataList;
        }
        // The reserve cards are gathered into their own list and added as a single element, so
        // callers read index 1 as an ArrayList instead of finding the cards spread from index 1
        // onward.
        ArrayList reserveCardDataList = new ArrayList();
        for (int i = 0; i < jsonReserveCardDataList.Count; i++)
        {
            ReserveCardData tmpReserveCardData = new ReserveCardData();
            tmpReserveCardData.json2Data(RESERVE_CARDJsonObject[i]);
            reserveCardDataList.Add(tmpReserveCardData);
        }
        tmpReserveCardDataList.Add(reserveCardDataList);

        return tmpReserveCardDataList;
    }

    public static ArrayList parseUserStatus(JSONObject userStatusJsonObject)
    {
        ArrayList tmpUserStatusDataList = new ArrayList();
        ArrayList jsonUserStatusDataList = userStatusJsonObject.list;

        // The status can arrive either as a one-element array or as the status object itself. With
        // exactly one list element, that element is parsed; otherwise the whole object is handed
        // to json2User. In both cases the result holds exactly one UserStatusData.
        if (jsonUserStatusDataList.Count == 1)
        {
            UserStatusData tmpUserStatusData = new UserStatusData();
            tmpUserStatusData.json2User((JSONObject)jsonUserStatusDataList[0]);
            tmpUserStatusDataList.Add(tmpUserStatusData);
        }
        else
        {
            UserStatusData tmpUserStatusData = new UserStatusData();
            tmpUserStatusData.json2User(userStatusJsonObject);
            tmpUserStatusDataList.Add(tmpUserStatusData);
        }
        return tmpUserStatusDataList;
    }

    /// <summary>
    /// Return the DungeonData from given json
    /// </summary>
    public static ArrayList parseDungeonArray(JSONObject dungeonJsonObject)
    {
        ArrayList tmpDungeonDataList = new ArrayList();
        // This method is public and does no null check, so direct callers must pass an existing
        // dungeon object. Each element becomes one DungeonData.
        ArrayList jsondungeonDataList = dungeonJsonObject.list;
        for (int i = 0; i < jsondungeonDataList.Count; i++)
        {
            DungeonData tmpUserDeckCardData = new DungeonData();
            tmpUserDeckCardData.json2Data((JSONObject)jsondungeonDataList[i]);
            tmpDungeonDataList.Add(tmpUserDeckCardData);
        }
        return tmpDungeonDataList;
    }

    private static ArrayList parseUserMultiDeckArray(JSONObject userDeckDataListJsonObject, int mainDeckNo)
    {
        ArrayList tmpUserMultiDeckCardDataList = new ArrayList();

        // Index 0 is mainDeckNo, and each later index is a UserDeckData[] for one deck in JSON
        // order, so deck n sits at index n+1; main deck 2 with three decks gives [2, d0[], d1[],
        // d2[]].
        tmpUserMultiDeckCardDataList.Add(mainDeckNo);

        ArrayList jsonUserDeckCardDataList = userDeckDataListJsonObject.list;
        for (int userDeckCardIndex = 0; userDeckCardIndex < jsonUserDeckCardDataList.Count; userDeckCardIndex++)
        {
            JSONObject tmpJsonUserDeckCardData = (JSONObject)jsonUserDeckCardDataList[userDeckCardIndex];

            // Each deck element is itself an array of card objects, and foreach casts each card to
            // JSONObject.
            ArrayList jsonUserDeckCardList = tmpJsonUserDeckCardData.list;
            List<UserDeckData> tmpUserDeckCardDataList = new List<UserDeckData>();
            foreach (JSONObject tmpUserDeckCardDataJson in jsonUserDeckCardList)
            {
                UserDeckData tmpUserDeckCardData = new UserDeckData();
                tmpUserDeckCardData.json2UserDeck(tmpUserDeckCardDataJson);
                tmpUserDeckCardDataList.Add(tmpUserDeckCardData);
            }

            tmpUserMultiDeckCardDataList.Add(tmpUserDeckCardDataList.ToArray());
        }
        return tmpUserMultiDeckCardDataList;
    }
	
	private static ArrayList parseHelperInfoArray(JSONObject helperInfoJsonObject) {
		ArrayList dataContainer = new ArrayList();
		
		// Index 0 of the result is the "ver" string, which is empty when absent, and index 1 is a
		// HelperData[].
		string version = helperInfoJsonObject.GetString("ver", string.Empty);
		dataContainer.Add(version);
		
		JSONObject list = helperInfoJsonObject.GetField("list");
		// "list" is used without a null check, so the helpinfo object must contain it.
		ArrayList array = list.list;
		
		List<HelperData> helperList = new List<HelperData>();
		for(int i = 0; i < array.Count; i++) {
			JSONObject helperJsonObject = (JSONObject)array[i];
			
			//レベルデータ切り出し
			JSONObject status = helperJsonObject.GetField("status");
			FriendData friendData = new FriendData();
			friendData.json2Data(status);
			
			//リーダーカードデータ切り出し
			JSONObject card = helperJsonObject.GetField("card");
			UserDeckData leaderCard = new UserDeckData();
			leaderCard.json2UserDeck(card);
			
			//データコンテナに格納
			HelperData helper = new HelperData();
			helper.status 		= friendData;
			helper.leaderCard 	= leaderCard ;
			// expireTime is -1 when the helper has no "endDate".
			helper.expireTime	= helperJsonObject.GetInt("endDate", -1);
			
			helperList.Add(helper);
		}

		dataContainer.Add(helperList.ToArray());
		return dataContainer;
	}

    /// <summary>
    /// return sskuiz data(dataList)
    /// </summary>
    private static ArrayList parseSSQuizInfosArray(JSONObject ssQuizDataListJsonObject)
    {
        ArrayList tmpSSQuizDataList = new ArrayList();
        // Through parseJson this field is already known to exist, so the null check only matters
        // for a null argument.
        if (ssQuizDataListJsonObject != null)
        {
            ArrayList jsonSSQuizDataList = ssQuizDataListJsonObject.list;
            for (int quizIndex = 0; quizIndex < jsonSSQuizDataList.Count; quizIndex++)
            {
                JSONObject tmpJsonQuizData = (JSONObject)jsonSSQuizDataList[quizIndex];
                QuizData tmpQuizData = new QuizData();
                tmpQuizData.json2Quiz(tmpJsonQuizData);
                tmpSSQuizDataList.Add(tmpQuizData);
            }
        }
        return tmpSSQuizDataList;
    }

	/// <summary>
	/// This method returns null, not an empty list, for a null object, a null list or an empty
	/// array, so callers must null-check the result. Otherwise it makes one T per element through
	/// json2Data.
	/// </summary>
	public static List<T> parseArray<T>(JSONObject jsonObject) where T : AbstractData, new()
	{
		if (jsonObject == null) {
			return null;
		}
		ArrayList jsonDataList = jsonObject.list;
		List<T> result = new List<T>();
		
		if (jsonDataList == null) {
			return null;
		}
		
		if (jsonDataList.Count == 0) {
			return null;
		}
		
		for (int i = 0; i < jsonDataList.Count; i++) {
			T parsed = new T();
			parsed.json2Data((JSONObject)jsonDataList[i]);
			result.Add(parsed);
		}
		
		return result;
	}

    /// <summary>
    /// This is the ArrayList counterpart of parseArray&lt;T&gt; and likewise returns null for a
    /// null list or an empty array. It reads jsonObject.list without checking jsonObject itself, so
    /// it depends on its caller passing an existing object; parseJson's guard does this for
    /// TreasureBox.
    /// </summary>
    public static ArrayList parseArrayList<T>(JSONObject jsonObject) where T : AbstractData, new()
    {
        ArrayList jsonDataList = jsonObject.list;
        ArrayList result = new ArrayList();

        if (jsonDataList == null)
        {
            return null;
        }

        if (jsonDataList.Count == 0)
        {
            return null;
        }

        for (int i = 0; i < jsonDataList.Count; i++)
        {
            T parsed = new T();
            parsed.json2Data((JSONObject)jsonDataList[i]);
            result.Add(parsed);
        }

        return result;
    }
}
