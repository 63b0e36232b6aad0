/*
 * @file  DefenceSendDamageData.cs
 * @brief 防衛戦ダメージ送信データクラス.
 */
public class DefenceSendDamageData : AbstractData{

	/// <summary>
	/// Ignores its input; the class has no fields to fill.
	/// </summary>
	public override void json2Data(JSONObject obj)
	{

	}

	public override bool validateData()
	{
		return true;
	}
}
