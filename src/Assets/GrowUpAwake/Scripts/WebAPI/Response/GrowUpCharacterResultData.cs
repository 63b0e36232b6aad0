/*
 * Holds the parsed result of a character growth request: growth data, a dialog title and message,
 * and a completion flag. json2Data fills each field from its own JSON key and passes both texts
 * through the shared conversion helpers. validateData accepts every result.
 */
using UnityEngine;

public class GrowUpCharacterResultData : AbstractData
{
	public static readonly string KEY_GROWTH_DATA	= "growth";
	public static readonly string KEY_DIALOG_TITLE	= "cfmDlgTitle";
	public static readonly string KEY_DIALOG_TEXT	= "dlgMsg";
	public static readonly string KEY_COMPLETE_FLAG	= "isComp";

	public AwakeGrowUpSceneCharacterData.GrowthData	growthData	= new AwakeGrowUpSceneCharacterData.GrowthData();
	public string	dialogTitle;
	public string	dialogText;
		
	public int		isComplete;

	public override void json2Data( JSONObject jsonObj )
	{
		growthData.json2Data( jsonObj.GetField( KEY_GROWTH_DATA ) );

		dialogTitle	= AbstractData.convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObj, KEY_DIALOG_TITLE ), false );
		dialogText	= Utils.ReplaceReturnCodeToLocal( AbstractData.convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObj, KEY_DIALOG_TEXT ), false ) );

		// A fallback of 0 is passed for the completion flag.
		isComplete	= jsonObj.GetInt( KEY_COMPLETE_FLAG, 0 );
	}

	public override bool validateData()
	{
		return true;
	}
}
