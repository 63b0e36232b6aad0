/// <summary>
/// ガチャの説明(やこうかく)
/// KL-862やこうかくFIX対応
/// </summary>
public class GachaExplainData : AbstractData 
{
	private const string KEY_MAIN_TEXT = "text";
	private const string KEY_PROB_LINK = "probLink";

	public string mainText = string.Empty;
	public GachaProbInfo probInfo;
	
	/// <summary>
	/// Null input returns early and keeps the previous values. Otherwise mainText and probInfo are
	/// reset first, so keys missing from a later parse clear them instead of leaving stale content.
	/// </summary>
	public override void json2Data(JSONObject jsonObject)
	{
		if(jsonObject == null){return;}
		mainText = string.Empty;
		if(jsonObject.HasField(KEY_MAIN_TEXT))
		{
			mainText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_MAIN_TEXT));
			// 改行コードをローカルに変換
			mainText = Utils.ReplaceReturnCodeToLocal(mainText);
		}
		probInfo = null;
		if(jsonObject.HasField(KEY_PROB_LINK))
		{
			JSONObject probLink = jsonObject.GetField(KEY_PROB_LINK);
			if(probLink != null)
			{
				probInfo = new GachaProbInfo();
				probInfo.json2Data(probLink);
			}
		}
	}
	
	public override bool validateData()
	{
		// Valid only with non-empty main text. A missing probLink does not affect validity.
		return !string.IsNullOrEmpty(mainText);
	}
}
