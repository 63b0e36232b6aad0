/*
 * Fetches the list of area event info. A negative result is forwarded with null data. Otherwise
 * the whole reply is parsed into EVEListData and forwarded with the result.
 */
using UnityEngine;

/// <summary>
/// EVE対象エリア情報のリスト取得リクエスト
/// </summary>
public class EVEGetListInfoAction : AbstractNetworkAction
{
	public EVEGetListInfoAction ()
	{
	}

	public void Request2Server()
	{
		this.url = HOST + "/area-event/get-area-event-info";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		//resultUでチェック
		int resultu = (int)jsonObject.GetField(RESULTDATA).n;
		
		//失敗はresultへ
		if(resultu < 0)	
		{
			NetworkRequestManager.GetInstance().ReceiveEVEInfoList(resultu, null);
			return;
		}

		EVEListData data = new EVEListData();
		data.json2Data(jsonObject);
		NetworkRequestManager.GetInstance().ReceiveEVEInfoList(resultu, data);
	}
}
