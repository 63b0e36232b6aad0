/*
 * Submits a serial code and reports a single result code to recieveInputSerial.
 */
using UnityEngine;

public class InputSerialAction : AbstractNetworkAction
{
	#region Constants
	public const string POSTDATA_ID = "id";
	public const string POSTDATA_CODE = "code";
	#endregion Constants

	/// <summary>
	/// シリアルを入力に関するデータを取得する.
	/// </summary>
	public void request2Server()
	{
		url = DataRequestAction.HOST + "/serial/input";
		openConnection();
	}	

	/// <summary>
	/// レスポンスに対する振る舞い.
	/// </summary>
	/// <param name="jsonObject">レスポンスの情報</param>
	protected override void doAction(JSONObject jsonObject)
	{
		// When a secondary result code is present it takes precedence, and the primary result code
		// is not read at all.
		if(jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int resultData2 = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			NetworkRequestManager.GetInstance().recieveInputSerial(resultData2);
			return;
		}
		
		int resultData = (int)jsonObject.GetField(RESULTDATA).n;
		NetworkRequestManager.GetInstance().recieveInputSerial(resultData);
	}
}
