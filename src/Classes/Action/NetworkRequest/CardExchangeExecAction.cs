/*
 * Runs a card exchange draw and passes the raw result code, as changeNum, and the parsed UserCard
 * list to the request manager; the list is null when the reply has no UserCard field.
 */
using System.Collections.Generic;

public class CardExchangeExecAction : AbstractNetworkAction
{
	public const string POSTDATA_CARDIDLIST = "userCardIds";

	public CardExchangeExecAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/card-exchange/draw";
		
		openConnection ();
	}

    protected override void doAction(JSONObject jsonObject)
	{
		int changeNum = (int)jsonObject.GetField (RESULTDATA).n;

		List<UserCardData> userCardList = null;
		if (jsonObject.HasField ("UserCard")) {
			userCardList = JsonManager.parseCardExchangeUserCardList (jsonObject.GetField ("UserCard"));
		}
		// ネットワーク通信管理に通知
		NetworkRequestManager.GetInstance ().receiveCardExchangeExec (changeNum, userCardList);
	}
}
