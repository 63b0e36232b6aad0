/*
 * Reads the in-game rule screen's UI asset name and version, rule page URL and title from server
 * JSON.
 */
using System;

public class IngameRuleData : AbstractData
{
	#region defines
	private const string ASSET_NAME = "uiAstName";
	private const string ASSET_VER  = "uiAstVer";
	private const string RULE_URL   = "ruleUrl";
	private const string RULE_TITLE = "ruleTitle";
	#endregion

	#region Member Variables
	public string assetName = string.Empty;
	public int    astVer    = 1;
	public string rulePage  = string.Empty;
	public string ruletitle = string.Empty;
	#endregion

	#region Methods
	public override void json2Data(JSONObject jsonObj)
	{
		this.assetName = jsonObj.GetString(ASSET_NAME, string.Empty);
		// The field starts at 1, but a missing version key sets it to 0 once json2Data runs.
		this.astVer    = jsonObj.GetInt(ASSET_VER, 0);
		this.rulePage  = jsonObj.GetString(RULE_URL, string.Empty);
		// Each "@@" marker is replaced by a newline before Unicode decoding, so "A@@B" becomes two
		// lines.
		this.ruletitle = convertJSONUnicode2UTF8(jsonObj.GetString(RULE_TITLE, string.Empty).Replace("@@", "\n"));
	}

	public override bool validateData()
	{
		return true;
	}
	#endregion
}
