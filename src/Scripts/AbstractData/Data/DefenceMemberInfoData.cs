/**
 * @file  DefenceMemberInfoData.cs
 * @brief 防衛戦のクエスト画面上部情報のデータ.
 */
public class DefenceMemberInfoData : AbstractData
{
	public string date;
	public string teamName;
	public int teamNo;

	public DefenceMemberInfoData()
	{
	}

	/// <summary>
	/// Fills date from "day" and teamName from "tName", both unescaped, and teamNo from "tNo",
	/// which falls back to 0 when absent.
	/// </summary>
	public void Json2Data( JSONObject jsonObject )
	{
		date = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "day"), false);
		teamName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "tName"), false);
		teamNo = getJsonIntField(jsonObject, "tNo", 0);
		
	}

	public void PrintData()
	{
	}

	public override bool validateData()
	{
		return true;
	}
}
