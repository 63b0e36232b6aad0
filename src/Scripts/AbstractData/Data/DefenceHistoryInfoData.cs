/**
 * @file  DefenceHistoryInfoData.cs
 * @brief 防衛戦リザルトのデータ.
 */
public class DefenceHistoryInfoData : AbstractData
{
	public int entryCount = 0;

	public DefenceHistoryInfoData()
	{
	}

	/// <summary>
	/// Reads nothing from the JSON, so entryCount stays 0 unless it is assigned elsewhere.
	/// </summary>
	public void Json2Data( JSONObject jsonObject )
	{
	}

	public void PrintData()
	{
	}

	public override bool validateData()
	{
		return true;
	}
}
