/*
 * Sends a card decompose request and forwards the result. Errors are handled as in the other card
 * actions: a known secondary code or a negative result sets the decompose status to 2 and fires
 * the error delegate once. On success, the money total, the optional addPlace flag, the optional
 * web view URL and title, and the CardDecompo list go to receiveCardDecompo.
 */
using System.Collections;

public class CardDecompoAction : AbstractNetworkAction
{
	public	const	int	RESULT2_ERROR_DECOMPO_NOT_EXIST_USERCARD_ID	= -1;
	public	const	int	RESULT2_ERROR_DECOMPO_DECK_CONTAINED		= -2;
	public	const	int	RESULT2_ERROR_DECOMPO_OWNER_DIFFERENT		= -3;

    private const string KEY_TOTAL_MONEY = "money";

	public	NetworkRequestManager.CardDecompoErrorDelegate	cardDecompoErrorDelegate;

	public CardDecompoAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/card/decompo";

		openConnection ();
	}

    protected override void doAction(JSONObject jsonObject)
	{
		bool		errorOccurred = errorHandling (jsonObject);

		if (errorOccurred) {
			// エラーが発生していたら抜ける
			NetworkRequestManager.requestCardDecompoStatus = 2;
		} else {
			// データを取得
			int			resultData = (int)jsonObject.GetField(RESULTDATA).n;
			if(resultData<0){
				NetworkRequestManager.requestCardDecompoStatus = 2;
				if(cardDecompoErrorDelegate!=null)
				{
					cardDecompoErrorDelegate(resultData);
					cardDecompoErrorDelegate = null;
				}
				return;
			}//end if

			// お金
            int			money = (int)jsonObject.GetField(KEY_TOTAL_MONEY).n;

			// 告知情報へ遷移するかどうか
			int			addPlace = 1;
			// Without an addPlace key the value stays 1.
			if (jsonObject.HasField ("addPlace")) {
				addPlace = jsonObject.GetInt ("addPlace", 0);
			}//end if

			// 告知画面のURL
			string		url = string.Empty;
			string		infoTitle = string.Empty;
			// The local url above hides the inherited url field, so the request URL is untouched.
			// Both strings stay empty when there is no webView block, and they have their JSON
			// Unicode escapes converted when there is one.
			if (jsonObject.HasField ("webView")) {
				JSONObject		webView = jsonObject.GetField ("webView");

				url = AbstractData.convertJSONUnicode2UTF8 (webView.GetString ("url", string.Empty));
				infoTitle = AbstractData.convertJSONUnicode2UTF8 (webView.GetString ("title", string.Empty));
			}//end if

			// 分解結果
			ArrayList		compoDataArray = jsonObject.GetField ("CardDecompo").list;

			// ネットワーク通信管理に通知
			NetworkRequestManager.GetInstance().receiveCardDecompo (resultData, money, compoDataArray, addPlace, url, infoTitle);
		}//end if
	}

	/// <summary>
	/// Only the three listed codes count as errors; other secondary values fall through to the
	/// RESULTDATA check.
	/// </summary>
	protected bool errorHandling (JSONObject jsonObject)
	{
		if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
			// エラータグを保持
			int			result2 = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;

			switch (result2) {
			case RESULT2_ERROR_DECOMPO_NOT_EXIST_USERCARD_ID:
				if(cardDecompoErrorDelegate!=null){
					cardDecompoErrorDelegate(RESULT2_ERROR_DECOMPO_NOT_EXIST_USERCARD_ID);
					cardDecompoErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_DECOMPO_DECK_CONTAINED:
				if(cardDecompoErrorDelegate!=null){
					cardDecompoErrorDelegate(RESULT2_ERROR_DECOMPO_DECK_CONTAINED);
					cardDecompoErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_DECOMPO_OWNER_DIFFERENT:
				if(cardDecompoErrorDelegate!=null)
				{
					cardDecompoErrorDelegate(RESULT2_ERROR_DECOMPO_OWNER_DIFFERENT);
					cardDecompoErrorDelegate = null;
				}
				return true;
			}//end switch
		}//end if

		return false;
	}
}
