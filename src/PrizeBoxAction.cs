/*
 * Fetches the current prize box state and passes it on: a negative result code reaches
 * ReceivePrizeBox with null, and any other code arrives with the reply parsed into PrizeBoxData.
 */
using UnityEngine;

public class PrizeBoxAction : AbstractNetworkAction
{
	public PrizeBoxAction() : base()
	{
			
	}
	
	public void Request2Server()
	{
		url = HOST + "/prize-box";
		
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if(result < 0)
		{
			NetworkRequestManager.GetInstance().ReceivePrizeBox(result, null);
			return;
		}
		
		PrizeBoxData pbd = new PrizeBoxData();
		pbd.json2Data(jsonObject);
		
		NetworkRequestManager.GetInstance().ReceivePrizeBox(result, pbd);
	}
}
