/*
 * Holds prize-draw point figures and display names read from JSON for the point detail screen. The
 * field initializers apply only until json2Data overwrites every field.
 */
using UnityEngine;

// くじ引きポイント詳細画面にて表示するデータ
public class PrizeBoxPointGenerateData : AbstractData
{
	public int point = 0;
	public int currentPoint = 0;			// 交換所持ポイント数
	public float recoveryTime = float.MaxValue;
	public string pointName = string.Empty;
	public string pointUnitName = string.Empty;
	public string prizeBoxTitle = string.Empty;

	public override void json2Data(JSONObject jsonObj)
	{
		point = getJsonIntField( jsonObj, "pt", 0 );
		// The field starts at float.MaxValue, but json2Data replaces it with the parsed value or
		// the 0f fallback, so after parsing a missing key reads as 0.
		recoveryTime = getJsonFloatField( jsonObj, "recoveryTime", 0f );
		currentPoint = getJsonIntField( jsonObj, "currentPt", 0 );
		pointName = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, "ptName"));
		pointUnitName = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, "ptUnit"));
		prizeBoxTitle = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, "pbName"));
	}

	public override bool validateData()
	{
		return true;
	}
}
