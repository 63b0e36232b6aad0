/*
 * Fetches the evolution map from clear-deck/evo-map and forwards it to the manager. The data
 * object is created before the result check, so a negative result still delivers a non-null
 * EvolMapData that was never filled.
 */
using UnityEngine;

/// <summary>
/// EvolMapDataAction.
/// </summary>
public class EvolMapDataAction : AbstractNetworkAction
{
	public EvolMapDataAction ()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/clear-deck/evo-map";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		EvolMapData data = new EvolMapData();
		
		//resultUの取得
		int resultu = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(resultu < 0)
		{
			NetworkRequestManager.GetInstance().recieveEvolMapData(resultu, data);
			return;
		}
			
		data.json2Data(jsonObject);
		NetworkRequestManager.GetInstance().recieveEvolMapData(resultu, data);
	}
}
