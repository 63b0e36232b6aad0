/*
 * Requests the present list and forwards the parsed Present entries, the total count and the page
 * count to NetworkRequestManager. A negative result code sends zeros and a null list instead. A
 * missing pagemax or total field defaults to 0.
 */
using System.Collections;
using UnityEngine;

public class PresentListAction : AbstractNetworkAction
{
	public PresentListAction () : base()
	{

	}

	//サーバリクエスト
	public void request2Server()
	{			
		url = HOST + "/present/list";
		
		openConnection();
	}
		
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(result < 0 )
		{
			NetworkRequestManager.GetInstance().recievePresentDataList(result, 0,0, null);
			return ;
		}
		
		ArrayList presentDataList = JsonManager.parseJson("Present", jsonObject);
		
		// ページ数
		int pageMaxNum = 0;
		if( jsonObject.HasField("pagemax")
		 )
		{
			pageMaxNum = (int)jsonObject.GetField("pagemax").n;	
		}
		
		// 総数
		int totalNum = 0;
		if( jsonObject.HasField("total")
		 )
		{
			totalNum = (int)jsonObject.GetField("total").n;	
		}
		
		// The total goes before the page count in this call, the reverse of the order in which
		// they are read above.
		NetworkRequestManager.GetInstance().recievePresentDataList(result, totalNum, pageMaxNum, presentDataList);
	}
}
