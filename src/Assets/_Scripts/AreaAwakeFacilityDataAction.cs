using UnityEngine;

public class AreaAwakeFacilityDataAction : AbstractNetworkAction
{
	/// <summary>
	/// 地域覚醒施設のデータを取得する.
	/// </summary>
	public void request2Server()
	{
		url = HOST + "/area-event/get-area-event-data";
		openConnection();
	}

	/// <summary>
	/// レスポンスに対する振る舞い.
	/// </summary>
	/// <param name="jsonObject">レスポンスの情報</param>
	protected override void doAction(JSONObject jsonObject)
	{
		int resultData = (int)jsonObject.GetField(RESULTDATA).n;

		if(resultData < 0)
		{
			NetworkRequestManager.GetInstance().retrieveAreaAwakeFacilityData(resultData , null);
			return;
		}

		AreaAwakeFacilityEventData result = new AreaAwakeFacilityEventData();
		result.json2Data(jsonObject);

		NetworkRequestManager.GetInstance().retrieveAreaAwakeFacilityData(resultData , result);
	}
}
