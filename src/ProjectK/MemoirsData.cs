/*
 * Reads one memoir entry from JSON. json2Data fills the id, a converted title, the talk type and
 * the view status. Only when an imgRpInfo object is present does it also set the button image
 * string and the title-visibility flag. validateData accepts only a positive id.
 */
using UnityEngine;

public partial class MemoirsData : AbstractData
{
	public int id;
	public string title;
	public int talkType;
	public int viewStatus;
    public bool isShowTitleText;
    public string eventQuestButtonAll = string.Empty;

	public MemoirsData () {
	}
	
	public override void json2Data (JSONObject jsonObject) {
		title = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "title"), false);
		talkType = getJsonIntField(jsonObject, "talkType", 0);
		id = getJsonIntField(jsonObject, "id", 0);
		viewStatus = getJsonIntField(jsonObject, "viewStatus", 0);

        if (jsonObject.HasField("imgRpInfo")) {
            JSONObject imgRpInfoObj = jsonObject.GetField("imgRpInfo");
            this.eventQuestButtonAll = AbstractData.convertJSONUnicode2UTF8(imgRpInfoObj.GetString("allImg", string.Empty));
            // Any showTitle value above zero turns the flag on, and a missing key reads as 0.
            this.isShowTitleText = imgRpInfoObj.GetInt("showTitle", 0) > 0;
        }
	}
	
	public void printData () {
	}
    
	public override bool validateData () {
		if (id > 0) {
			return true;
		}
		return false;
	}
	
}
