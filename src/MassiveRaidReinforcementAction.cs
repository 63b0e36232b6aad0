/*
 * Asks the server to open a raid room and reports only the result code to NetworkRequestManager.
 * Success and failure both call the same receiver with that code.
 */
using UnityEngine;

public class MassiveRaidReinforcementAction : AbstractNetworkAction
{
	public virtual void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/eachonebattle/open-room";

		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		if (result < 0) 
		{
			NetworkRequestManager.GetInstance().recieveMassiveRaidReinforcement(result);
			return;
		}

		NetworkRequestManager.GetInstance().recieveMassiveRaidReinforcement(result);
	}
}
