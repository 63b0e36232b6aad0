/// <summary>
/// Asks the server for the materials used in bulk evolution and passes the outcome to the request
/// manager. A negative result code goes with null data; otherwise the response is first parsed into
/// a data object.
/// </summary>
public class CardBulkEvolveRequestMaterialAction : AbstractNetworkAction
{
	public CardBulkEvolveRequestMaterialAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/card/list-bulk-evolve-materials";

		openConnection ();
	}

	protected override void doAction (JSONObject jsonObject)
	{
		NetworkRequestManager manager = NetworkRequestManager.GetInstance ();

		int resultData = (int)jsonObject.GetField (RESULTDATA).n;
		if (resultData < 0) {
			manager.recieveCardBulkEvolveMaterial (resultData, null);
		} else {
			CardBulkEvolveRequestMaterialData data = new CardBulkEvolveRequestMaterialData ();
			data.json2Data (jsonObject);
			manager.recieveCardBulkEvolveMaterial (resultData, data);
		}
	}
}
