using System.Collections.Generic;

/// <summary>
/// 追加Tipsの取得
/// </summary>
public class AdditionalTipsAction : AbstractNetworkAction
{
	public List<TipsData> additionalTipsList;

	public void request2Server()
	{
		url = HOST + "/tips/list";
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if (result < 0 || !jsonObject.HasField("Tips"))
		{
			return;
		}

		additionalTipsList = new List<TipsData>();
		foreach (JSONObject json in jsonObject.GetField("Tips").list)
		{
			TipsData data = new TipsData();
			data.json2Data(json);
			additionalTipsList.Add(data);
		}
	}
}
