/// <summary>
/// Asks the server to create a card warehouse and passes only the numeric result code on to the
/// network request manager.
/// </summary>
public class CardWarehouseAddAction : AbstractNetworkAction
{
	public	const string POSTDATA_WAREHOUSENO = "warehouseNo";

	public CardWarehouseAddAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/cardwarehouse/createwarehouse";

		openConnection ();
	}

    protected override void doAction(JSONObject jsonObject)
	{
		// データを取得
		int			resultData = (int)jsonObject.GetField(RESULTDATA).n;

		// ネットワーク通信管理に通知
		NetworkRequestManager.GetInstance().receiveAddWarehouse (resultData);
	}
}
