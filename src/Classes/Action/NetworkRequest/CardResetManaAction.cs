/*
 * Asks the server to reset a card's mana, then hands the result code and the returned card to the
 * network request manager.
 */
using System.Collections;

public class CardResetManaAction : AbstractNetworkAction
{
	public CardResetManaAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/card/mana-reset";

		openConnection ();
	}

    protected override void doAction(JSONObject jsonObject)
	{
		// データを取得
		int			resultData = (int)jsonObject.GetField(RESULTDATA).n;
		// A negative result code means failure, so the manager gets a null card and no card is
		// parsed.
		if(resultData<0)
		{
			NetworkRequestManager.GetInstance().receiveCardResetMana(resultData, null);
			return;
		}//end if

		// カードの取得
		UserCardData		card = new UserCardData ();
		ArrayList			userCardList = jsonObject.GetField("UserCard").list;
		// Only the first UserCard entry is read; with no entries the manager still gets an empty
		// card.
		if (null != userCardList && 0 < userCardList.Count) {
			JSONObject		jsonObj = (JSONObject )userCardList[0];
			card.json2UserCard (jsonObj);
		}//end if

		// ネットワーク通信管理に通知
		NetworkRequestManager.GetInstance().receiveCardResetMana (resultData, card);
	}
}
