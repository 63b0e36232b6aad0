/*
 * Asks the server to reset the prize box and reports to ReceiveResetPrizeBox: null data for a
 * negative result code, otherwise the reply parsed into PrizeBoxData.
 */
using UnityEngine;

public class ResetPrizeBoxAction : AbstractNetworkAction
{
	public ResetPrizeBoxAction() : base()
	{
			
	}
	
	public void Request2Server()
	{
		url = HOST + "/prize-box/reset";
		
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if(result < 0)
		{
			NetworkRequestManager.GetInstance().ReceiveResetPrizeBox(result, null);
			return;
		}
		
		PrizeBoxData pbd = new PrizeBoxData();
		pbd.json2Data(jsonObject);
		
		NetworkRequestManager.GetInstance().ReceiveResetPrizeBox(result, pbd);
	}
}
