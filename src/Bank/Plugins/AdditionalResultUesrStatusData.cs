/// <summary>
/// バトル結果に付く、ユーザーの追加状態 (battleLogSend の "BattleResult")
/// </summary>
public class AdditionalResultUesrStatusData : AbstractData
{
	public int clearDeckPostStatus;			// クリアデッキの投稿 (1:投稿できる)
	public int clearDeckTagInfo;
	public bool reinforcementRequestFlag;	// 援軍の依頼

	public override void json2Data(JSONObject jsonObject)
	{
		clearDeckPostStatus = getJsonIntField(jsonObject, "clrDckPstSt", 0);
		clearDeckTagInfo = getJsonIntField(jsonObject, "clrDckTag", 0);
		reinforcementRequestFlag = getJsonBoolField(jsonObject, "reinforceReq", false);
	}

	public override bool validateData()
	{
		return true;
	}
}
