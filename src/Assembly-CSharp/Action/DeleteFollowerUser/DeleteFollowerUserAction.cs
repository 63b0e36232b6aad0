/*
 * Asks the server to remove a user from the caller's followers and passes the parsed reply to
 * NetworkRequestManager. When the response arrives, doAction runs errorHandling first.
 * errorHandling matches the secondary result against three failure codes, reports a match once
 * through the error delegate and clears it. A matched failure sets the manager's delete-follower
 * status to its system-error value. Any other reply sends the main result, the first user status
 * from parseJson and the optional follow/follower totals to recieveDeleteFollowerUser.
 */
using System.Collections;

public class DeleteFollowerUserAction : AbstractNetworkAction
{
	/*************************************************************
	 * ロジック実行結果
	 *************************************************************/
	/// <summary>フォロワー削除に失敗</summary>
	public const int RESULT2_ERROR_DELETE_SOMETING = -1;
	/// <summary>自分を削除しようとした</summary>
	public const int RESULT2_ERROR_DELETE_SELF = -4;
	/// <summary>削除しようとしたIDが間違っている</summary>
	public const int RESULT2_ERROR_DELETE_WRONG_ID = -5;

	/// <summary>
	/// Receives -1, -4 or -5 and is nulled after the call, so a second matching reply on the same
	/// instance reaches no callback.
	/// </summary>
	public NetworkRequestManager.DeleteFollowerUserErrorDelegate deleteFollowerUserErrorDelegate;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public DeleteFollowerUserAction()
	{
	}
	
	/**
	 * リクエスト実行
	 */
	public void request2Server()
	{
		// The endpoint is assigned before openConnection because the connection uses this url.
		this.url = HOST + "/friend/deletefollower";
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
			// When FriendTopData is missing, friendTopData stays null and is passed as null.
			if (jsonObject.HasField("FriendTopData"))
			{
				friendTopData = new FriendTotalNumData();
				friendTopData.json2Data(jsonObject.GetField("FriendTopData"));
			}
											
			NetworkRequestManager.GetInstance().recieveDeleteFollowerUser(
				resultu,
				(UserStatusData) UserStatusJsonList[0],
				friendTopData
			);
		}
		else
		{
			// Reached only for the three recognised secondary codes; no result data is delivered
			// in this case.
			NetworkRequestManager.requestDeleteFollowerUserStatus = NetworkRequestManager.NETWORKREQUESTSTATUS_SYSTEMERROR;
		}
	}

	/**
	 * エラー処理
	 */
	protected bool errorHandling(JSONObject jsonObject)
	{
		// Only the values -1, -4 and -5 count as errors here. A missing field or any other value
		// returns false and lets the success path run.
		if (jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int a = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			
			switch(a)
			{
			// フォロワー削除に失敗
			case RESULT2_ERROR_DELETE_SOMETING:
				if (this.deleteFollowerUserErrorDelegate != null)
				{
					this.deleteFollowerUserErrorDelegate(RESULT2_ERROR_DELETE_SOMETING);
					this.deleteFollowerUserErrorDelegate = null;
				}
				return true;
				
			// 自分を削除しようとした
			case RESULT2_ERROR_DELETE_SELF:
				if (this.deleteFollowerUserErrorDelegate != null)
				{
					this.deleteFollowerUserErrorDelegate(RESULT2_ERROR_DELETE_SELF);
					this.deleteFollowerUserErrorDelegate = null;
				}
				return true;

			// 削除しようとしたIDが間違っている
			case RESULT2_ERROR_DELETE_WRONG_ID:
				if (this.deleteFollowerUserErrorDelegate != null)
				{
					this.deleteFollowerUserErrorDelegate(RESULT2_ERROR_DELETE_WRONG_ID);
					this.deleteFollowerUserErrorDelegate = null;
				}
				return true;
			}
		}
		return false;
	}
	
}
