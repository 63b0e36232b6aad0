/*
 * Sends a card evolution request. It forwards money, the addPlace flag, the first CardEvolve entry
 * as the evolved card, and the material card list to recieveCardEvolve. A recognised secondary
 * code or a negative primary result instead sets the evolve status to 2 and fires the error
 * delegate once.
 */
using System.Collections;

public class CardEvolveAction : AbstractNetworkAction
{
	public	const	int	RESULT2_ERROR_EVO_NOT_EXIST_USERCARDID		= -1;
	public  const	int	RESULT2_ERROR_EVO_DECK_CONTAINED			= -2;
	public  const	int	RESULT2_ERROR_EVO_OWNER_DIFFERENT			= -3;
	public	const	int	RESULT2_ERROR_EVO_LACK_MONEY				= -4;
	/// <summary>
	/// Codes -5 and -6 are not matched in errorHandling, so as secondary codes they fall through to
	/// the RESULTDATA check.
	/// </summary>
	public	const	int	RESULT2_ERROR_EVO_BASECARD_LV_NOT_MAX		= -5;
	public	const	int	RESULT2_ERROR_EVO_SOZAICARD_NOT_ENOUGH		= -6;

	public	NetworkRequestManager.CardEvolveErrorDelegate	cardEvolveErrorDelegate;

	public CardEvolveAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/card/evolution";

		openConnection ();
	}

    protected override void doAction(JSONObject jsonObject)
	{
		bool		errorOccurred = errorHandling (jsonObject);

		if (errorOccurred) {
			// エラーが発生していたら抜ける
			NetworkRequestManager.requestCardEvolveStatus = 2;
		} else {
			// データを取得
			int			resultData = (int)jsonObject.GetField(RESULTDATA).n;
			// A negative primary result is forwarded unchanged to the same delegate that receives
			// secondary codes.
			if(resultData<0){
				NetworkRequestManager.requestCardEvolveStatus = 2;
				if(cardEvolveErrorDelegate!=null)
				{
					cardEvolveErrorDelegate(resultData);
					cardEvolveErrorDelegate = null;
				}
				return;
			}//end if

			// お金
			int			money = (int)jsonObject.GetField("money").n;

			// 告知情報へ遷移するかどうか
			int			addPlace = 1;
			// addPlace stays 1 when the key is absent.
			if (jsonObject.HasField ("addPlace")) {
				addPlace = jsonObject.GetInt ("addPlace", 0);
			}//end if

			// 素材利用情報
			ArrayList		ownerCardList = jsonObject.GetField ("CardEvolve").list;

			// Only the first CardEvolve entry is parsed; an empty list throws at this index.
			JSONObject	ownerCard = (JSONObject)ownerCardList[0];

			ComposedCardData	composedCard = new ComposedCardData ();
			composedCard.json2UserDeck (ownerCard);

			// 素材カード一覧の取得
			ArrayList	userCardArray = JsonManager.parseJson ("UserCard", jsonObject);

			// ネットワーク通信管理に通知
			NetworkRequestManager.GetInstance().recieveCardEvolve (money, composedCard, userCardArray, addPlace);
		}//end if
	}

	/// <summary>
	/// Returns true for -1 to -4 after passing the code to the delegate and clearing it; any other
	/// secondary value returns false.
	/// </summary>
	protected bool errorHandling (JSONObject jsonObject)
	{
		if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
			// エラータグを保持
			int			result2 = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;

			switch (result2) {
			case RESULT2_ERROR_EVO_NOT_EXIST_USERCARDID:
				if(cardEvolveErrorDelegate!=null)
				{
					cardEvolveErrorDelegate(RESULT2_ERROR_EVO_NOT_EXIST_USERCARDID);
					cardEvolveErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_EVO_DECK_CONTAINED:
				if(cardEvolveErrorDelegate!=null)
				{
					cardEvolveErrorDelegate(RESULT2_ERROR_EVO_DECK_CONTAINED);
					cardEvolveErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_EVO_OWNER_DIFFERENT:
				if(cardEvolveErrorDelegate!=null)
				{
					cardEvolveErrorDelegate(RESULT2_ERROR_EVO_OWNER_DIFFERENT);
					cardEvolveErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_EVO_LACK_MONEY:
				if(cardEvolveErrorDelegate!=null)
				{
					cardEvolveErrorDelegate(RESULT2_ERROR_EVO_LACK_MONEY);
					cardEvolveErrorDelegate = null;
				}
				return true;
			}//end switch
		}//end if

		return false;
	}
}
