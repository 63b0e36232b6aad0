/*
 * Parses one event dungeon's listing entry from a server JSON object: id, title and text, banner
 * names, a time range, talk settings, a header message with an RGB color, several type numbers and
 * a view state. Core fields are read unconditionally. Talk UI type, sound, SE, event type, area id
 * and twMnClDng are overwritten only when their keys exist, so absent keys keep earlier values.
 * validateData accepts the entry only when id is positive.
 */
using UnityEngine;

public class DungeonData : AbstractData
{
    /// <summary>
    /// By implicit numbering, NONE is 0, ENABLE 1 and ONLY_TWO_MAN_CELL 2.
    /// </summary>
    public enum TWO_MAN_CELL_DUNGEON_TYPE
    {
        NONE,
        ENABLE,
        ONLY_TWO_MAN_CELL,
    }

    /// <summary>
    /// UNDEFINED is -1, then NEW 0, PROGRESS 1, CLEAR 2 and COMPLETE 3 by implicit numbering.
    /// </summary>
    public enum VIEW_STATE
    {
        UNDEFINED = -1,
        NEW,
        PROGRESS,
        CLEAR,
        COMPLETE,
    }

    public const string EVENTDUNGEONIMAGE_PATH = "eventdungeon";
    public int id;
	public string title;
	public string text;
	// サーバから取得する時点では表示非表示の判定がついているものしか帰ってこないので特に使用しない
	public int dayType;
	public long startDate;
	public long endDate;
	public string bannerImg;
	public Texture2D bannerTexture;
	public string bigBannerImg;
	public Texture2D bigBannerTexture;
	public string limitTimeInfo;
	public string talkText;
	public string talkImg;
	public int talkScriptId;
	public int uiType;
	public int state; // 今の時点では使われていない
	public string talkSound;
	public string talkSE;
	public bool needUpdate;
	public string headerMessage;
	public int headerMessageColor_r;
	public int headerMessageColor_g;
	public int headerMessageColor_b;
	public int eventType;
	/// <summary>エリア型イベント時のAreaID</summary>
	public int eventAreaId;
	public int twMnClDng;
	public bool qtMemChk;
	/// <summary>
	/// Starts at -1, the VIEW_STATE.UNDEFINED value, and json2Data passes the same -1 to the getter
	/// for this key.
	/// </summary>
	public int viewState = -1;

    /// <summary>
    /// jsonObject must be non-null, since HasField and GetField are called on it directly.
    /// </summary>
    public override void json2Data(JSONObject jsonObject)
    {
        this.id				= getJsonIntField(jsonObject, "id");
        this.title			= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "title"));
        this.text			= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "text"));
        this.bannerImg		= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bannerImg"));
		this.bigBannerImg	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bigBannerImg"));
		this.limitTimeInfo	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "limitTimeInfo"));
		// talkImg is read only inside the talkText branch. An image key without talkText is
		// ignored, and talkImg keeps its previous value.
		if (jsonObject.HasField("talkText") == true)
		{
			this.talkText	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkText"));
			if (jsonObject.HasField("talkImg") == true)
			{
				this.talkImg	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkImg"));
			}
		}
		this.needUpdate		= getJsonBoolField(jsonObject, "needupd");
		this.headerMessage	= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "hmsg"));
		// The three color parts change only when hmsgc is present; otherwise they keep earlier
		// values, 0 on a fresh instance.
		JSONObject colorObj = jsonObject.GetField("hmsgc");
		if (colorObj != null)
		{
			this.headerMessageColor_r = getJsonIntField(colorObj, "r");
			this.headerMessageColor_g = getJsonIntField(colorObj, "g");
			this.headerMessageColor_b = getJsonIntField(colorObj, "b");
		}
		this.dayType		= getJsonIntField(jsonObject, "dayType");
		this.startDate		= getJsonLongField(jsonObject, "startDate");
		this.endDate 		= getJsonLongField(jsonObject, "endDate");
		this.talkScriptId	= getJsonIntField(jsonObject, "talkScriptId");
		this.state			= getJsonIntField(jsonObject, "state");
		this.viewState 		= getJsonIntField(jsonObject, "viewState", -1);

		if (jsonObject.HasField("talkUiType"))
		{
			this.uiType			= getJsonIntField(jsonObject, "talkUiType");
		}
		if (jsonObject.HasField("talkSound"))
		{
			this.talkSound		= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkSound"));
		}
		if (jsonObject.HasField("talkSE"))
		{
			this.talkSE			= convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "talkSE"));
		}
		if (jsonObject.HasField("eventType"))
		{
			this.eventType			= getJsonIntField(jsonObject, "eventType");
		}
		if (jsonObject.HasField("eventAreaId"))
		{
			this.eventAreaId = getJsonIntField(jsonObject, "eventAreaId");
		}
		if (jsonObject.HasField("twMnClDng"))
		{
			// Read with JSONObject.GetInt directly instead of the getJsonIntField helper used
			// elsewhere.
			this.twMnClDng = jsonObject.GetInt("twMnClDng");
		}
		// Only exactly 1 counts as true; 0, 2 or any other value gives false.
		this.qtMemChk = (jsonObject.GetInt("QtMemChk") == 1);
    }

	//--------------------------------------------------
	// デバッグ用
	//--------------------------------------------------
	public void printData()
    {
	}

    public override bool validateData()
    {
        // An id of 0 or below fails validation.
        if(id > 0)
        {
            return true;
        }
        return false;
    }
}
