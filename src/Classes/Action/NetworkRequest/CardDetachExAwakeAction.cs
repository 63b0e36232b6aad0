/*
 * Requests removal of an extra-awakening slot from a card. After the shared secondary and primary
 * error checks, it parses the first UserCard entry as the updated card and the first
 * DetachedUserCard entry as the removed card. It reads addPlace with a default of 1 and passes all
 * three to receiveCardDetachExAwake.
 */
using System.Collections;

public class CardDetachExAwakeAction : AbstractNetworkAction
{
	public	const	int	RESULT2_ERROR_DETACH_NOT_EXIST_USERCARD_ID	= -1;
	public	const	int	RESULT2_ERROR_DETACH_OWNER_DEFFERENT		= -2;

	/// <summary>
	/// Field names for the awake skill id, slot index and count; this class does not read them
	/// itself.
	/// </summary>
	public const string	KEY_AWAKE_ID								= "awakeskillid";
	public const string	KEY_ATTACHED_INDEX							= "index";
	public const string KEY_ATTACHED_NUM							= "num";

	public	NetworkRequestManager.CardDetachExAwakeErrorDelegate	cardDetachExAwakeErrorDelegate;

	public CardDetachExAwakeAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/card/detach-awake-slot";

		openConnection ();
	}

    protected override void doAction(JSONObject jsonObject)
	{
		bool		errorOccurred = errorHandling (jsonObject);

		if (errorOccurred) {
			// エラーが発生していたら抜ける
			NetworkRequestManager.requestCardDetachExAwakeStatus = 2;
		} else {
			// データを取得
			int			resultData = (int)jsonObject.GetField(RESULTDATA).n;
			// Reached only when errorHandling returned false, so a negative result here is either
			// a code outside the two listed ones or a reply without a secondary field.
			if(resultData<0){
				NetworkRequestManager.requestCardDetachExAwakeStatus = 2;
				if(cardDetachExAwakeErrorDelegate!=null)
				{
					cardDetachExAwakeErrorDelegate(resultData);
					cardDetachExAwakeErrorDelegate = null;
				}
				return;
			}//end if

			// ユーザーカード
			ArrayList		userCardList	= jsonObject.GetField ("UserCard").list;

			// Only index 0 of each list is used; an empty list throws here.
			JSONObject					jsonObj = (JSONObject)userCardList [0];

			UserCardData				userCardData = new UserCardData ();
			userCardData.json2UserCard (jsonObj);

			// 配置したアビリティカード
			ArrayList	detachedCardList	= jsonObject.GetField ("DetachedUserCard").list;
			JSONObject								 detachJsonObj		= (JSONObject)detachedCardList [0];

			UserCardData				detachCardData = new UserCardData ();
			detachCardData.json2UserCard (detachJsonObj);

			// A missing addPlace leaves the value at 1.
			int addPlace = 1;
			if (jsonObject.HasField("addPlace")) {
				addPlace = jsonObject.GetInt ("addPlace", 0);
			}
			// ネットワーク通信管理に通知
			NetworkRequestManager.GetInstance().receiveCardDetachExAwake (userCardData, detachCardData, addPlace);
		}//end if
	}

	/// <summary>
	/// Recognises -1 and -2 only; on either, it reports the code, clears the delegate and returns
	/// true.
	/// </summary>
	protected bool errorHandling (JSONObject jsonObject)
	{
		if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
			// エラータグを保持
			int			result2 = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;

			switch (result2) {
			case RESULT2_ERROR_DETACH_NOT_EXIST_USERCARD_ID:
				if (cardDetachExAwakeErrorDelegate != null) {
					cardDetachExAwakeErrorDelegate (RESULT2_ERROR_DETACH_NOT_EXIST_USERCARD_ID);
					cardDetachExAwakeErrorDelegate = null;
				}
				return true;
			case RESULT2_ERROR_DETACH_OWNER_DEFFERENT:
				if (cardDetachExAwakeErrorDelegate != null) {
					cardDetachExAwakeErrorDelegate (RESULT2_ERROR_DETACH_OWNER_DEFFERENT);
					cardDetachExAwakeErrorDelegate = null;
				}
				return true;
			}//end switch
		}//end if

		return false;
	}
}
