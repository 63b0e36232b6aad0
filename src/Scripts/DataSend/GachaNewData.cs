/// <summary>
/// 新しいガチャの演出用データ (gachaList の "newGacha")
/// </summary>
public class GachaNewData : AbstractData
{
	public string gachaBGAssetName = string.Empty;	// 背景のアセット
	public int gachaBGAssetVer;

	public void json2Gacha(JSONObject jsonObject)
	{
		gachaBGAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bgAstName"));
		gachaBGAssetVer = getJsonIntField(jsonObject, "bgAstVer", 0);
	}

	public override bool validateData()
	{
		return !string.IsNullOrEmpty(gachaBGAssetName);
	}
}
