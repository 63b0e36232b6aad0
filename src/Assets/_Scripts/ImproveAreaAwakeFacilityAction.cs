/*
 * Sends the area awake facility improvement request, then passes the server's result code and the
 * parsed ImproveAreaAwakeFacilityResultData to NetworkRequestManager.
 */
using UnityEngine;

public class ImproveAreaAwakeFacilityAction : AbstractNetworkAction
{
	#region Constants
	/// <summary>
	/// エリアID
	/// </summary>
	public const string POST_DATA_AREA_ID = "areaId";
	
	/// <summary>
	/// 施設ID
	/// </summary>
	public const string POST_DATA_FACILITY_ID = "a";
	
	/// <summary>
	/// 改善目標施設レベル
	/// </summary>
	public const string POST_DATA_TARGET_FACILITY_LEVEL = "b";
	
	/// <summary>
	/// 現在の貢献ポイント
	/// </summary>
	public const string POST_DATA_CURRENT_FACILITY_POINT = "c";
	#endregion Constants
	
	/// <summary>
	/// 地城改善施設のリソース返品に関するデータを取得する.
	/// </summary>
	public void request2Server()
	{
		url = HOST + "/area-event/set-area-event-data";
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
			// A negative result code passes null in place of a result object, so the receiver has
			// to handle null.
			NetworkRequestManager.GetInstance().retrieveImproveAreaAwakeFacilityData(resultData , null);
			return;
		}
		
		ImproveAreaAwakeFacilityResultData result = new ImproveAreaAwakeFacilityResultData();
		// The result is parsed from the whole response object, not from one named field.
		result.json2Data(jsonObject);
		
		NetworkRequestManager.GetInstance().retrieveImproveAreaAwakeFacilityData(resultData , result);
	}
}
