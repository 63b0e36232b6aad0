/*
 * Parses one team's display data from a server JSON object: numeric id, state and rank, text and
 * image names, a choice asset name and version, and two flags. Text fields go through the Unicode
 * conversion helper. The leader message also goes through Utils.ReplaceReturnCodeToLocal.
 * DieEventHQData builds one instance per entry of its team list by calling json2Data on each.
 */
using System.Collections.Generic;

public class DieEventTeamData : AbstractData
{
	/// <summary>
	/// Values for the int state field; compare by casting, e.g. state 2 equals (int)STATE.CLEAR.
	/// </summary>
	public enum STATE
	{
		LOCK = 0,
		OPEN = 1,
		CLEAR = 2,
		CLEAR_LOCK = 3,
	}

	public int      id;
	/// <summary>
	/// Kept as a raw int rather than STATE, so a server value outside 0–3 is stored unchanged.
	/// </summary>
	public int      state;
	public int      rank;
	public string   name              = string.Empty;
	public string   leaderMsg         = string.Empty;
	public string   leaderImg         = string.Empty;
    public string   leaderPortraitImg = string.Empty;
    public string   leaderLandscapeImg = string.Empty;
    public string   leaderIconImg     = string.Empty;
	public string   choiceAssetName   = string.Empty;
	public int      choiceAssetVer    = 1;
	public string   emblemImg         = string.Empty;
    public string   emblemLargeImg    = string.Empty;
	public string   bannerImg         = string.Empty;
	public string   areaBgImg         = string.Empty;
	public bool     isBoss;
    public bool     isAnim;
	/// <summary>
	/// ボイスデータ
	/// <para>key: 呼び出す為名前/value: ファイル名</para>
	/// </summary>
	public Dictionary<string, string> voiceDict = new Dictionary<string, string>();

    public override void json2Data(JSONObject jsonObj)
	{
		// A null object leaves every field at its initial value, which is what a null entry in the
		// parent's team list produces.
		if (jsonObj == null)
        {
			return;
		}
		
		this.id               = getJsonIntField(jsonObj, "id");
		this.state            = getJsonIntField(jsonObj, "state");
		this.rank             = getJsonIntField(jsonObj, "rank");
		this.name             = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "name"));
		this.leaderMsg        = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "leaderMsg"));
		// The line-break replacement runs only on non-empty text, so an empty or null message is
		// kept as it came from the conversion.
		if (string.IsNullOrEmpty(this.leaderMsg) == false)
		{
			this.leaderMsg    = Utils.ReplaceReturnCodeToLocal(this.leaderMsg);
		}
		this.leaderImg        = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "leaderImg"));
        // The _P and _L keys fill separate portrait and landscape image names alongside the plain
        // leaderImg.
        this.leaderPortraitImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "leaderImg_P"));
        this.leaderLandscapeImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "leaderImg_L"));
        this.leaderIconImg    = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "leaderIconImg"));
        this.choiceAssetName  = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "choiceAssetName"));
        this.choiceAssetVer   = getJsonIntField(jsonObj, "choiceAssetVersion");
        this.emblemImg        = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "embImg"));
        this.emblemLargeImg   = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "embImg_L"));
        this.bannerImg        = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "bannerImg"));
        this.areaBgImg        = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, "areaBgImg"));
        // Both flags come from the boolean getter rather than from an int compared with zero, as
        // showMoveBtn is in DieEventHQData.
        this.isBoss           = getJsonBoolField(jsonObj, "isBoss");
        this.isAnim           = getJsonBoolField(jsonObj, "isAnim");
	}

    public override bool validateData()
    {
        return true;
    }

	public void print()
	{
	}
}
