/*
 * Requests the gacha list and turns the response into many typed objects, which go to
 * NetworkRequestManager.recieveGachaListData in a single call. A negative result short-circuits
 * with placeholder arguments. Otherwise each optional section is parsed only when its key is
 * present. Missing sections leave empty lists, empty strings, nulls or defaults, so the receiver
 * must handle every one of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaListAction : AbstractNetworkAction {

	/// <summary>
	/// Response keys for the optional sections read in doAction; each is checked with HasField
	/// before use.
	/// </summary>
	private const string GACHAINFO = "GachaInfo";
	private const string GACHAADSCARD = "AdsCard";
	private const string GACHA_EVENT_INFO = "EventGachaInfo";
	private const string GACHA_EVENT_CARD_LIST = "AdsEventCard";
	private const string GACHA_EVENT_MULTI_INFO = "EventGachaMultiInfo";
	private const string GACHA_USER_STATUS = "uStGacha";
	private const string GACHA_PROB_INFO = "GachaProbInfo";
	private const string GACHA_EXPLAIN_DATA = "explain";
	private const string GACHA_TAB_INFO = "TabInfo";

	private const string NEW_GACHA_DATA = "tabGachaData";
	private const string TUTORIAL_TEN_SHOT = "tutoGachaId";
	const string TAG_GACHA_IDX = "tabGachaVwIdx";

	/// <summary>
	/// ガチャリスト 取得
	/// </summary>
	public void request2Server() {
		// URL結合
		url = HOST + "/gacha/list";

		openConnection();
	}

	protected override void doAction(JSONObject jsonObject) {
		// 成功の場合
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if(result < 0) {
			// On failure, gacha, ads, banner and event lists are empty ArrayLists, but
			// userStatusList and tab info are null. Content is null rather than empty, and the tab
			// is MATE rather than the success default EVENT.
			NetworkRequestManager.GetInstance().recieveGachaListData(result, false, new ArrayList(), null, null, new ArrayList(), null, new ArrayList(), new ArrayList(), null, null, null, null, null, 0, GachaMenuNew.GACHATAB.MATE);
			return;
		}

		// Read without a HasField check, unlike the sections below.
		bool free = jsonObject.GetField("free").b;

		// ガチャ 取得
		ArrayList gacha = JsonManager.parseJson("Gacha", jsonObject);
		ArrayList banner = new ArrayList();
		// Each banner entry is parsed on its own into a GachaBannerData; if the key is absent the
		// banner list stays empty.
		if (jsonObject.HasField("Banner")) {
			ArrayList jBanner = jsonObject.GetField("Banner").list;
			for (int i = 0; i < jBanner.Count; i++) {
				GachaBannerData GBData = new GachaBannerData();
				GBData.json2Data((JSONObject)jBanner[i]);
				banner.Add(GBData);
			}
		}

		// ユーザ状態 取得
		UserStatusData usData = new UserStatusData();
		usData.json2User(jsonObject.GetField("UserStatus"));

		// ガチャ内容 取得
		string gachaContent = string.Empty;
		if(jsonObject.HasField(GACHAINFO)) {
			// When GachaInfo is absent, gachaContent stays an empty string, not null.
			gachaContent = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetField(GACHAINFO).str, false);
		}

		// ガチャ広告カード情報
		ArrayList gachaAds = new ArrayList();
		if(jsonObject.HasField(GACHAADSCARD)) {
			ArrayList gachaAdsList = jsonObject.GetField(GACHAADSCARD).list;
			for(int i = 0; i < gachaAdsList.Count; i ++) {
				CardData adsData = new CardData();
				adsData.json2CardDataWithId((JSONObject) gachaAdsList[i]);
				// Ad cards that fail validateData are dropped without notice, so three entries
				// with one invalid yield a list of two.
				if(adsData.validateData()) {
					gachaAds.Add(adsData);
				}
			}
		}

		// ガチャ情報  取得
		GachaEventData gachaEvent = null;
		// Stays null when the key is missing; the multi-event list below is the separate array
		// form.
		if(jsonObject.HasField(GACHA_EVENT_INFO)) {
			gachaEvent = new GachaEventData();
			gachaEvent.json2Gacha(jsonObject.GetField(GACHA_EVENT_INFO));
		}

		// ガチャイベント情報  取得
		ArrayList eventGachaDataList = new ArrayList();
		if(jsonObject.HasField(GACHA_EVENT_MULTI_INFO)) {
			ArrayList multiEventGachaList = jsonObject.GetField(GACHA_EVENT_MULTI_INFO).list;
			for(int i = 0, length = multiEventGachaList.Count; i < length; i++) {
				GachaEventData eventGachaData = new GachaEventData();
				eventGachaData.json2Gacha((JSONObject)multiEventGachaList[i]);
				eventGachaDataList.Add(eventGachaData);
			}
		}

		// ガチャユーザ状態  取得
		ArrayList userStatusList = new ArrayList();
		if(jsonObject.HasField(GACHA_USER_STATUS)) {
			// Same pattern as the event list, producing GachaUserStatus entries; absent means an
			// empty list, not null.
			ArrayList multiEventGachaList = jsonObject.GetField(GACHA_USER_STATUS).list;
			for(int i = 0, length = multiEventGachaList.Count; i < length; i++) {
				GachaUserStatus userStData = new GachaUserStatus();
				userStData.json2Gacha((JSONObject)multiEventGachaList[i]);
				userStatusList.Add(userStData);
			}
		}

		//ガチャ確率情報  取得
		GachaProbInfo gachaProbInfo = null;
		// Probability and explanation data are single objects and stay null when their keys are
		// missing.
		if(jsonObject.HasField(GACHA_PROB_INFO)) {
			gachaProbInfo = new GachaProbInfo();
			gachaProbInfo.json2Data(jsonObject.GetField(GACHA_PROB_INFO));
		}
		GachaExplainData gachaExplainData = null;
		if(jsonObject.HasField(GACHA_EXPLAIN_DATA)) {
			gachaExplainData = new GachaExplainData();
			gachaExplainData.json2Data(jsonObject.GetField(GACHA_EXPLAIN_DATA));
		}

		//ガチャタブ情報  取得
		List<GachaTabInfoData> gachaTabInfoData = new List<GachaTabInfoData>();
		// Tab info uses a typed List rather than an ArrayList; absent key gives an empty list on
		// success.
		if(jsonObject.HasField(GACHA_TAB_INFO)) {
			ArrayList gachaTabInfoList = jsonObject.GetField(GACHA_TAB_INFO).list;
			for(int i = 0, length = gachaTabInfoList.Count; i < length; i++) {
				GachaTabInfoData userStData = new GachaTabInfoData();
				userStData.json2Data((JSONObject)gachaTabInfoList[i]);
				gachaTabInfoData.Add(userStData);
			}
		}

		// Null unless tabGachaData is present.
		GachaNewData gachaNewData = null;
		if (jsonObject.HasField(NEW_GACHA_DATA))
		{
			gachaNewData = new GachaNewData();
			JSONObject gachaNewDataJson = jsonObject.GetField(NEW_GACHA_DATA);
			gachaNewData.json2Gacha(gachaNewDataJson);
		}

		int tutorialTenShot = 0;
		if (jsonObject.HasField(TUTORIAL_TEN_SHOT))
		{
			// Zero when the key is absent, or when GetInt falls back to its default of 0.
			tutorialTenShot = jsonObject.GetInt(TUTORIAL_TEN_SHOT, 0);
		}
		
		// EVENT is the default only when the tab index key is missing.
		GachaMenuNew.GACHATAB gachaTab = GachaMenuNew.GACHATAB.EVENT;
		if(jsonObject.HasField(TAG_GACHA_IDX))
		{
			// The integer is cast straight to the enum, so a stored 0 selects the member whose
			// value is 0, and a value with no member still casts.
			gachaTab = (GachaMenuNew.GACHATAB)jsonObject.GetInt(TAG_GACHA_IDX, 0);
		}
		// Argument order must match recieveGachaListData exactly, since several adjacent
		// parameters share the ArrayList type.
		NetworkRequestManager.GetInstance().recieveGachaListData(result, free, gacha, usData, gachaContent, gachaAds, gachaEvent, banner, eventGachaDataList, userStatusList, gachaProbInfo, gachaExplainData, gachaNewData, gachaTabInfoData, tutorialTenShot, gachaTab);
	}

}
