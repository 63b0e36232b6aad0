/*
 * Fetches the reserve card list from /card/get-view-card-List. It parses the list with
 * JsonManager.parseReserveCardArray and passes it to NetworkRequestManager.receiveReserveCardList.
 */
using System.Collections;
using System.Collections.Generic;

public class ReserveCardListAction : AbstractNetworkAction
{
	public ReserveCardListAction()
	{
	}
	
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/card/get-view-card-List";
		
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		if(result < 0)
		{
			NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance();
			// A negative result still gives the receiver an empty ArrayList rather than null.
			networkRequestManager.receiveReserveCardList(result, new ArrayList());
			
			return;	
		}
		
		ArrayList tipsIntroData = JsonManager.parseReserveCardArray(jsonObject);
		
		NetworkRequestManager networkRequestManager1 = NetworkRequestManager.GetInstance();
		
		networkRequestManager1.receiveReserveCardList(result, tipsIntroData);
	}
}
