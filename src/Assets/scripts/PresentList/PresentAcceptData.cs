/// <summary>
/// プレゼント受け取りの結果1件 (presentAccept の "PresentAccept")
/// </summary>
public class PresentAcceptData : AbstractData
{
	public long id;
	public int status;			// 1:受け取り成功 それ以外はエラー

	public void json2PresentAccept(JSONObject jsonObject)
	{
		id = getJsonLongField(jsonObject, "id", 0);
		status = getJsonIntField(jsonObject, "status", 0);
	}

	public override bool validateData()
	{
		return id > 0;
	}
}
