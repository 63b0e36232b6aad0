/// <summary>
/// Deposits cards into the card warehouse. A recognised secondary code or a negative primary result
/// sets the warehouse status to 2 and passes the code once to the error delegate. Success calls
/// recieveCardWarehouse with no data, and nothing beyond the result codes is read from the reply.
/// </summary>
public class CardWarehouseAction : AbstractNetworkAction
{
	/// <summary>
	/// Post field name for the warehouse number; not read in this class.
	/// </summary>
	public	const string POSTDATA_WAREHOUSENO = "warehouseNo";

	public	const	int	RESULT2_ERROR_WAREHOUSE_NOT_EXIST_USERCARDID	= -1;
	public	const	int	RESULT2_ERROR_WAREHOUSE_DECK_CONTAINED		= -2;
	public	const	int	RESULT2_ERROR_WAREHOUSE_OWNER_DIFFERENT		= -3;

	public	NetworkRequestManager.CardWarehouseErrorDelegate	cardWarehouseErrorDelegate;

	public CardWarehouseAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/cardwarehouse/deposit";

		openConnection ();
	}

    protected override void doAction(JSONObject jsonObject)
	{
		bool		errorOccurred = errorHandling (jsonObject);

		if (errorOccurred) {
			// エラーが発生していたら抜ける
			NetworkRequestManager.requestCardWarehouseStatus = 2;
		} else {
			// データを取得
			int			resultData = (int)jsonObject.GetField(RESULTDATA).n;
			// Negative primary results reuse the error delegate, which is cleared after one call.
			if(resultData<0){
				NetworkRequestManager.requestCardWarehouseStatus = 2;
				if(cardWarehouseErrorDelegate!=null)
				{
					cardWarehouseErrorDelegate(resultData);
					cardWarehouseErrorDelegate = null;
				}
				return;
			}//end if

			// ネットワーク通信管理に通知
			NetworkRequestManager.GetInstance().recieveCardWarehouse();
		}//end if
	}

	/// <summary>
	/// Recognises -1, -2 and -3, each reported once with a true return; any other value returns
	/// false, so doAction goes on to check RESULTDATA.
	/// </summary>
	protected bool errorHandling (JSONObject jsonObject)
	{
		if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
			// エラータグを保持
			int			result2 = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;

			switch (result2) {
			case RESULT2_ERROR_WAREHOUSE_NOT_EXIST_USERCARDID:
				if(cardWarehouseErrorDelegate!=null){
					cardWarehouseErrorDelegate(RESULT2_ERROR_WAREHOUSE_NOT_EXIST_USERCARDID);
					cardWarehouseErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_WAREHOUSE_DECK_CONTAINED:
				if(cardWarehouseErrorDelegate!=null)
				{
					cardWarehouseErrorDelegate(RESULT2_ERROR_WAREHOUSE_DECK_CONTAINED);
					cardWarehouseErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_WAREHOUSE_OWNER_DIFFERENT:
				if(cardWarehouseErrorDelegate!=null)
				{
					cardWarehouseErrorDelegate(RESULT2_ERROR_WAREHOUSE_OWNER_DIFFERENT);
					cardWarehouseErrorDelegate = null;
				}
				return true;
			}//end switch
		}//end if

		return false;
	}
}
