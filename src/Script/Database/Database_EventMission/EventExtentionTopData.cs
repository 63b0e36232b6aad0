/*
 * Reads a rule link, a rule title and three condition-image names from JSON, and turns those names
 * into UI asset paths on request. The three image names come from a nested "deckConditionImg"
 * object. The Get*ImagePath methods only format the stored names, so they return meaningful paths
 * only after json2Data has run.
 */
using UnityEngine;

public class EventExtentionTopData : AbstractData
{
	// 区分タイプ
	public enum SubType
	{
		COLLECTION = 0,
	}

	public const string KEY_RULE_URL = "ruleUrl";
	public const string KEY_RULE_TITLE = "ruleTitle";
	public const string KEY_CONDITION_IMG = "deckConditionImg";
	public const string KEY_CONDITION_IMG_FRAME = "frame";
	public const string KEY_CONDITION_IMG_OK_ICON = "okIcon";
	public const string KEY_CONDITION_IMG_NG_ICON = "ngIcon";

	/// <summary>
	/// {0} takes a bare file name; for example "ok" gives "event/questListTop/ok.png". An empty
	/// name still gives "event/questListTop/.png".
	/// </summary>
	public const string FORMAT_PATH_UI = "event/questListTop/{0}.png";

	public int subType;
	public string ruleUrl = string.Empty;
	public string ruleTitle = string.Empty;
	public string frameImagePath = string.Empty;
	public string okIconImagePath = string.Empty;
	public string ngIconImagePath = string.Empty;

	public override void json2Data( JSONObject jsonObj )
	{
		ruleUrl = convertJSONUnicode2UTF8( getJsonStrField( jsonObj, KEY_RULE_URL ) );
		ruleTitle = convertJSONUnicode2UTF8( getJsonStrField( jsonObj, KEY_RULE_TITLE ) );

		JSONObject conditionImgJsonObj = jsonObj.GetField( KEY_CONDITION_IMG );
		// When the nested object is absent, the three image names keep their current values, which
		// start as string.Empty.
		if ( conditionImgJsonObj != null )
		{
			frameImagePath = conditionImgJsonObj.GetString( KEY_CONDITION_IMG_FRAME, string.Empty );
			okIconImagePath = conditionImgJsonObj.GetString( KEY_CONDITION_IMG_OK_ICON, string.Empty );
			ngIconImagePath = conditionImgJsonObj.GetString( KEY_CONDITION_IMG_NG_ICON, string.Empty );
		}
	}

	public void DebugDump()
	{
	}

	public string GetFrameImagePath()
	{
		return string.Format( FORMAT_PATH_UI, frameImagePath );
	}

	public string GetOKIconImagePath()
	{
		return string.Format( FORMAT_PATH_UI, okIconImagePath );
	}

	public string GetNGIconImagePath()
	{
		return string.Format( FORMAT_PATH_UI, ngIconImagePath );
	}

	public override bool validateData()
	{
		return true;
	}

	public virtual void Release()
	{
	}
}
