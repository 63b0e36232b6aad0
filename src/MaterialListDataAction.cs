/*
 * Requests the per-area material card counts and reports them to NetworkRequestManager as a
 * dictionary keyed by int. Parsing on success is done by JsonManager.parseMaterialListDataDict. A
 * negative result sends an empty dictionary instead of null.
 */
using System.Collections.Generic;

public class MaterialListDataAction : AbstractNetworkAction
{
	public void request2Server() 
	{

		url = AbstractNetworkAction.HOST + "/area-event/get-material-area-card-count";

		openConnection();
	}

	protected override void doAction (JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if (result < 0) {
			NetworkRequestManager.GetInstance().recieveMaterialListData(result, new Dictionary<int, MaterialListData> ());
		} else {
			Dictionary<int, MaterialListData> targetMaterialListDataDict = JsonManager.parseMaterialListDataDict(jsonObject);

			NetworkRequestManager.GetInstance().recieveMaterialListData(result, targetMaterialListDataDict);
		}
	}
}
