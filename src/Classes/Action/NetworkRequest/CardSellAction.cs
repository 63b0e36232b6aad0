/*
 * Sells cards and reports the proceeds. After the shared secondary and primary error checks, it
 * reads sales and money from the first CardSell entry and passes them to recieveCardSell. On
 * error, it sets the sell status to 2 and fires the error delegate once.
 */
using System.Collections;

public class CardSellAction : AbstractNetworkAction
{
	public	const	int	RESULT2_ERROR_SELL_NOT_EXIST_USERCARDID		= -1;
	public  const	int	RESULT2_ERROR_SELL_DECK_CONTAINED			= -2;
	public  const	int	RESULT2_ERROR_SELL_OWNER_DIFFERENT			= -3;

	public	NetworkRequestManager.CardSellErrorDelegate	cardSellErrorDelegate;

	public CardSellAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/card/sell";

		openConnection ();
	}

    protected override void doAction(JSONObject jsonObject)
	{
		bool		errorOccurred = errorHandling (jsonObject);

		if (errorOccurred) {
			// エラーが発生していたら抜ける
			NetworkRequestManager.requestCardSellStatus = 2;
		} else {
			// データを取得
			int			resultData = (int)jsonObject.GetField(RESULTDATA).n;
			// A negative primary result goes to the same delegate, so callers see a single error
			// channel.
			if(resultData<0){
				NetworkRequestManager.requestCardSellStatus = 2;
				if(cardSellErrorDelegate!=null)
				{
					cardSellErrorDelegate(resultData);
					cardSellErrorDelegate = null;
				}
				return;
			}//end if

			// 売却額
			ArrayList		cardSellList = jsonObject.GetField ("CardSell").list;

			// Only the first CardSell entry is read, and an empty list throws at this index.
			JSONObject		cardSell = (JSONObject )cardSellList [0];

			int				sales	=( int )cardSell.GetField ("sales").n;
			int				money	=( int )cardSell.GetField ("money").n;

			// ネットワーク通信管理に通知
			NetworkRequestManager.GetInstance().recieveCardSell (sales, money);
		}//end if
	}

	/// <summary>
	/// Handles -1, -2 and -3: each is reported to the delegate, which is then cleared, and true is
	/// returned; other values return false.
	/// </summary>
	protected bool errorHandling (JSONObject jsonObject)
	{
		if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
			// エラータグを保持
			int			result2 = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;

			switch (result2) {
			case RESULT2_ERROR_SELL_NOT_EXIST_USERCARDID:
				if(cardSellErrorDelegate!=null)
				{
					cardSellErrorDelegate(RESULT2_ERROR_SELL_NOT_EXIST_USERCARDID);
					cardSellErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_SELL_DECK_CONTAINED:
				if(cardSellErrorDelegate!=null)
				{
					cardSellErrorDelegate(RESULT2_ERROR_SELL_DECK_CONTAINED);
					cardSellErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_SELL_OWNER_DIFFERENT:
				if(cardSellErrorDelegate!=null)
				{
					cardSellErrorDelegate(RESULT2_ERROR_SELL_OWNER_DIFFERENT);
					cardSellErrorDelegate = null;
				}
				return true;
			}//end switch
		}//end if

		return false;
	}
}
