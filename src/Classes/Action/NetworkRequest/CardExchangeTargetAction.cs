/*
 * Fetches the cards offered for exchange and forwards the result code, group name and card list to
 * the request manager. Missing fields leave the group name empty and the list null, and the result
 * code is passed on without a sign check.
 */
using System.Collections.Generic;

public class CardExchangeTargetAction : AbstractNetworkAction
{
	public const string POSTDATA_EXCHANGE_USERCARDID = "userCardId";
	public const string GROUP_NAME_KEY = "grName";
	public const string CARD_DATALIST_KEY = "list";

	public CardExchangeTargetAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/card-exchange/items";
		
		openConnection ();
	}
	
    protected override void doAction(JSONObject jsonObject)
	{
		int resultCode = (int)jsonObject.GetField (RESULTDATA).n;

		List<UserCardData> userCardList = null;
		string groupName = string.Empty;
		if (jsonObject.HasField (CARD_DATALIST_KEY)) {
			userCardList = JsonManager.parseUserCardList (jsonObject.GetField (CARD_DATALIST_KEY));
		}
		if (jsonObject.HasField (GROUP_NAME_KEY)) {
			groupName = AbstractData.convertJSONUnicode2UTF8WithoutEncoding (jsonObject.GetString (GROUP_NAME_KEY, string.Empty), false);
		}
		// ネットワーク通信管理に通知
		NetworkRequestManager.GetInstance().receiveCardExchangeTarget (resultCode, groupName, userCardList);
	}
}
