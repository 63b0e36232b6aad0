/*
 * Asks the server to stop following a user and passes the parsed reply to NetworkRequestManager.
 * The inherited connection flow calls doAction with the response JSON. doAction first runs
 * errorHandling, which looks for one of three known failure codes in the secondary result and
 * reports it through the error delegate. On a recognised failure, the manager's delete-follow
 * status is set to its system-error value. Otherwise the main result, the first parsed user status
 * and the optional follow/follower totals go to recieveDeleteFollowUser.
 */
using System.Collections;

public class DeleteFollowUserAction : AbstractNetworkAction
{
	/*************************************************************
	 * ロジック実行結果
	 *************************************************************/
	/// <summary>フォロー解除に失敗</summary>
	public const int RESULT2_ERROR_DELETE_SOMETING = -1;
	/// <summary>自分をフォロー解除しようとした</summary>
	public const int RESULT2_ERROR_DELETE_SELF = -4;
	/// <summary>フォロー解除しようとしたIDが間違っている</summary>
	public const int RESULT2_ERROR_DELETE_WRONG_ID = -5;

	/// <summary>
	/// Optional callback for the three secondary error codes. It is cleared after its first call,
	/// so it fires at most once for each time it is assigned.
	/// </summary>
	public NetworkRequestManager.DeleteFollowUserErrorDelegate deleteFollowUserErrorDelegate;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public DeleteFollowUserAction()
	{
	}
	
	/**
	 * リクエスト実行
	 */
	public void request2Server()
	{
		// The url must be set before openConnection, which sends the request to it.
		this.url = HOST + "/friend/deletefollow";
		this.openConnection();
	}

	/**
	 * アクション処理
	 */
	protected override void doAction (JSONObject jsonObject)
	{
		bool isErrorOccurred = errorHandling(jsonObject);
		if (!isErrorOccurred)
		{
			// リザルトの取得
			int resultu = (int) jsonObject.GetField(RESULTDATA).n;
			// ユーザーステータスの取得
			ArrayList UserStatusJsonList = JsonManager.parseJson("UserStatus", jsonObject);
			// フォローフォロワー数
			FriendTotalNumData friendTopData = null;
			// FriendTopData is optional; when it is absent, null goes to the manager.
			if (jsonObject.HasField("FriendTopData")) {
				friendTopData = new FriendTotalNumData();
				friendTopData.json2Data(jsonObject.GetField("FriendTopData"));
			}
											
			NetworkRequestManager.GetInstance().recieveDeleteFollowUser(
				resultu,
				(UserStatusData) UserStatusJsonList[0],
				friendTopData
			);
		}
		else
		{
			// Reached only when errorHandling returned true, after any delegate has already
			// received the specific code.
			NetworkRequestManager.requestDeleteFollowUserStatus = NetworkRequestManager.NETWORKREQUESTSTATUS_SYSTEMERROR;
		}
	}

	/**
	 * エラー処理
	 */
	protected bool errorHandling(JSONObject jsonObject)
	{
		// A missing secondary result, or any value other than -1, -4 or -5 (other negatives
		// included), returns false, so doAction goes on to read the main result.
		if (jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int a = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			
			switch(a)
			{
			// フォロー解除に失敗
			case RESULT2_ERROR_DELETE_SOMETING:
				if (this.deleteFollowUserErrorDelegate != null)
				{
					this.deleteFollowUserErrorDelegate(RESULT2_ERROR_DELETE_SOMETING);
					this.deleteFollowUserErrorDelegate = null;
				}
				return true;
				
			// 自分をフォロー解除しようとした
			case RESULT2_ERROR_DELETE_SELF:
				if (this.deleteFollowUserErrorDelegate != null)
				{
					this.deleteFollowUserErrorDelegate(RESULT2_ERROR_DELETE_SELF);
					this.deleteFollowUserErrorDelegate = null;
				}
				return true;

			// フォロー解除しようとしたIDが間違っている
			case RESULT2_ERROR_DELETE_WRONG_ID:
				if (this.deleteFollowUserErrorDelegate != null)
				{
					this.deleteFollowUserErrorDelegate(RESULT2_ERROR_DELETE_WRONG_ID);
					this.deleteFollowUserErrorDelegate = null;
				}
				return true;
			}
		}
		return false;
	}
	
}
