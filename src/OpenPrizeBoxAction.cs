/*
 * Asks the server to open the prize box and reports the outcome to NetworkRequestManager: a
 * negative result code passes on with null data, and any other code passes on with the whole reply
 * parsed into PrizeBoxData.
 */
using UnityEngine;

public class OpenPrizeBoxAction : AbstractNetworkAction
{
	public OpenPrizeBoxAction() : base()
	{
			
	}
	
	public void Request2Server()
	{
		url = HOST + "/prize-box/open";
		
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if(result < 0)
		{
			NetworkRequestManager.GetInstance().ReceiveOpenPrizeBox(result, null);
			return;
		}
		
		PrizeBoxData pbd = new PrizeBoxData();
		pbd.json2Data(jsonObject);
		
		NetworkRequestManager.GetInstance().ReceiveOpenPrizeBox(result, pbd);
	}
}
