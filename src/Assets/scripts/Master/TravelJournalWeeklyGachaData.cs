/*
 * Reads the weekly gacha block of a travel journal period, setting each field only when its key is
 * present, and accepts the block only when it names a gacha id and a time id.
 */
using UnityEngine;

public class TravelJournalWeeklyGachaData : AbstractData {
	public int gachaId;
	public string timeId = string.Empty;
	public string token = string.Empty;
	public bool isFinished;
	public string titleImg = string.Empty;

	private readonly string GAHA_ID = "gachaId";
	private readonly string TIME_ID = "timeId";
	private readonly string TOKEN = "evTok";
	private readonly string IS_FINISHED = "isFinished";
	private readonly string TITLE_IMG = "ribbonImg";

	public override void json2Data(JSONObject jsonObj) {
		if (jsonObj.HasField(GAHA_ID)) {
			gachaId = getJsonIntField(jsonObj, GAHA_ID, 0);
		}
		if (jsonObj.HasField(TIME_ID)) {
			timeId = TravelJournalWeeklyGachaData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, TIME_ID));
		}
		if (jsonObj.HasField(TOKEN)) {
			token = TravelJournalWeeklyGachaData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, TOKEN));
		}
		if (jsonObj.HasField(IS_FINISHED)) {
			isFinished = getJsonBoolField(jsonObj, IS_FINISHED, false);
		}
		if (jsonObj.HasField(TITLE_IMG)) {
			titleImg = TravelJournalWeeklyGachaData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, TITLE_IMG));
		}
	}
	public override bool validateData () {
		// For example, gachaId 12 with an empty timeId gives false; token, isFinished and titleImg
		// are not checked.
		if (gachaId == 0 || string.IsNullOrEmpty(timeId)) {
			return false;
		}
		return true;
	}
}
