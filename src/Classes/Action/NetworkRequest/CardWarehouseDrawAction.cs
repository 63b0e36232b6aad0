/// <summary>
/// Takes cards back out of the card warehouse, sharing its code values and field name with the
/// deposit action. A recognised secondary code or a negative primary result sets the draw status to
/// 2 and passes the code once to the error delegate. Success calls recieveCardWarehouseDraw with no
/// data.
/// </summary>
public class CardWarehouseDrawAction : AbstractNetworkAction
{
	public	const string POSTDATA_WAREHOUSENO = "warehouseNo";

	public	const	int	RESULT2_ERROR_WAREHOUSE_NOT_EXIST_USERCARDID	= -1;
	public	const	int	RESULT2_ERROR_WAREHOUSE_DECK_CONTAINED		= -2;
	public	const	int	RESULT2_ERROR_WAREHOUSE_OWNER_DIFFERENT		= -3;

	public	NetworkRequestManager.CardWarehouseDrawErrorDelegate	cardWarehouseDrawErrorDelegate;

	public CardWarehouseDrawAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/cardwarehouse/draw";

		openConnection ();
	}

    protected override void doAction(JSONObject jsonObject)
	{
		// Secondary codes are checked first, so a known one stops processing even if RESULTDATA is
		// non-negative.
		bool		errorOccurred = errorHandling (jsonObject);

		if (errorOccurred) {
			// エラーが発生していたら抜ける
			NetworkRequestManager.requestCardWarehouseDrawStatus = 2;
		} else {
			// データを取得
			int			resultData = (int)jsonObject.GetField(RESULTDATA).n;
			// A negative primary code not caught above is reported through the same delegate.
			if(resultData<0){
				NetworkRequestManager.requestCardWarehouseDrawStatus = 2;
				if(cardWarehouseDrawErrorDelegate!=null)
				{
					cardWarehouseDrawErrorDelegate(resultData);
					cardWarehouseDrawErrorDelegate = null;
				}
				return;
			}//end if

			// ネットワーク通信管理に通知
			NetworkRequestManager.GetInstance().recieveCardWarehouseDraw();
		}//end if
	}

	/// <summary>
	/// Matches -1, -2 and -3 only; on a match, the delegate is called and cleared and true is
	/// returned.
	/// </summary>
	protected bool errorHandling (JSONObject jsonObject)
	{
		if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
			// エラータグを保持
			int			result2 = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;

			switch (result2) {
			case RESULT2_ERROR_WAREHOUSE_NOT_EXIST_USERCARDID:
				if(cardWarehouseDrawErrorDelegate!=null){
					cardWarehouseDrawErrorDelegate(RESULT2_ERROR_WAREHOUSE_NOT_EXIST_USERCARDID);
					cardWarehouseDrawErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_WAREHOUSE_DECK_CONTAINED:
				if(cardWarehouseDrawErrorDelegate!=null)
				{
					cardWarehouseDrawErrorDelegate(RESULT2_ERROR_WAREHOUSE_DECK_CONTAINED);
					cardWarehouseDrawErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_WAREHOUSE_OWNER_DIFFERENT:
				if(cardWarehouseDrawErrorDelegate!=null)
				{
					cardWarehouseDrawErrorDelegate(RESULT2_ERROR_WAREHOUSE_OWNER_DIFFERENT);
					cardWarehouseDrawErrorDelegate = null;
				}
				return true;
			}//end switch
		}//end if

		return false;
	}
}
