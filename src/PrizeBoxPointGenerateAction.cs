/*
 * Calls the area-event endpoint that gathers spontaneous event points. The result code then goes
 * to NetworkRequestManager.ReceiveGeneratePrizeBoxPoint, along with PrizeBoxPointGenerateData
 * parsed from the whole reply, or with null when the code is negative.
 */
using UnityEngine;

public class GeneratePrizeBoxPointAction : AbstractNetworkAction
{
	public GeneratePrizeBoxPointAction() : base()
	{
			
	}
	
	public void Request2Server()
	{
		url = HOST + "/area-event/gather-spontaneous-event-pt";
		
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if(result < 0)
		{
			NetworkRequestManager.GetInstance().ReceiveGeneratePrizeBoxPoint(result, null);
			return;
		}
		
		PrizeBoxPointGenerateData pbpgd = new PrizeBoxPointGenerateData();
		pbpgd.json2Data(jsonObject);
		
		NetworkRequestManager.GetInstance().ReceiveGeneratePrizeBoxPoint(result, pbpgd);
	}
}
