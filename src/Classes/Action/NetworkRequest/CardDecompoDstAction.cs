/*
 * Asks the server what a card would decompose into. It forwards the CardDecompoDst list and the
 * random decompose count to the request manager, with the same two-stage error handling as the
 * decompose action.
 */
using System.Collections;

public class CardDecompoDstAction : AbstractNetworkAction
{
	public	const	int	RESULT2_ERROR_DECOMPO_NOT_EXIST_USERCARD_ID	= -1;
	/// <summary>
	/// Here -2 means owner different, whereas in CardDecompoAction -2 is the deck-contained code,
	/// so each action's codes must be read on their own terms.
	/// </summary>
	public	const	int	RESULT2_ERROR_DECOMPO_OWNER_DIFFERENT		= -2;

    public NetworkRequestManager.CardDecompoDstErrorDelegate cardDecompoDstErrorDelegate;

	public CardDecompoDstAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/card/decompo-info";

		openConnection ();
	}

    protected override void doAction(JSONObject jsonObject)
	{
		bool		errorOccurred = errorHandling (jsonObject);

		if (errorOccurred) {
			// エラーが発生していたら抜ける
			NetworkRequestManager.requestCardDecompoDstStatus = 2;
		} else {
			// データを取得
			int			resultData = (int)jsonObject.GetField(RESULTDATA).n;
			// Negative primary results go to the same delegate as secondary codes, so the receiver
			// gets a single error code either way.
			if(resultData<0){
				NetworkRequestManager.requestCardDecompoDstStatus = 2;
				if(cardDecompoDstErrorDelegate!=null)
				{
					cardDecompoDstErrorDelegate(resultData);
					cardDecompoDstErrorDelegate = null;
				}
				return;
			}//end if

			// 分解情報
			ArrayList		compoDataArray = jsonObject.GetField ("CardDecompoDst").list;

			// ランダム分解数
			int				randomCompoCardNum = jsonObject.GetInt ("randomDecompoCardNum", 0);

			// ネットワーク通信管理に通知
			NetworkRequestManager.GetInstance().receiveCardDecompoDst (compoDataArray, randomCompoCardNum);
		}//end if
	}

	/// <summary>
	/// Returns true after reporting either of the two listed codes; the delegate is cleared so it
	/// fires once.
	/// </summary>
	protected bool errorHandling (JSONObject jsonObject)
	{
		if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
			// エラータグを保持
			int			result2 = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;

			switch (result2) {
			case RESULT2_ERROR_DECOMPO_NOT_EXIST_USERCARD_ID:
				if(cardDecompoDstErrorDelegate!=null){
					cardDecompoDstErrorDelegate(RESULT2_ERROR_DECOMPO_NOT_EXIST_USERCARD_ID);
					cardDecompoDstErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_DECOMPO_OWNER_DIFFERENT:
				if(cardDecompoDstErrorDelegate!=null)
				{
					cardDecompoDstErrorDelegate(RESULT2_ERROR_DECOMPO_OWNER_DIFFERENT);
					cardDecompoDstErrorDelegate = null;
				}
				return true;
			}//end switch
		}//end if

		return false;
	}
}
