/// <summary>
/// Requests the card exchange listing. Only a result of exactly 1 counts as success and is parsed
/// into CardExchangeListData; every other code is forwarded with null data.
/// </summary>
public class CardExchangeListAction : AbstractNetworkAction
{
	public CardExchangeListAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/card-exchange";
		
		openConnection ();
	}
	
    protected override void doAction(JSONObject jsonObject)
	{
		int resultCode = (int)jsonObject.GetField(RESULTDATA).n;
		if (resultCode != 1) { // 1以外エラー
			NetworkRequestManager.GetInstance().receiveCardExchangeList (resultCode, null);
			return;
		}
		//成功
		var data = new CardExchangeListData ();
		data.json2Data (jsonObject);
		NetworkRequestManager.GetInstance().receiveCardExchangeList (resultCode, data);

	}
}
