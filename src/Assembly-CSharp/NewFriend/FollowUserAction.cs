/*
 * Sends a follow request to friend/setfollow and reports the outcome to NetworkRequestManager.
 * doAction first runs errorHandling, which treats any negative secondary result as an error. That
 * code is passed once to the error delegate, and the manager's add-follow status is set to system
 * error. Otherwise a negative main result is forwarded with null data. A non-negative one is
 * forwarded with the first parsed user status, the optional follow/follower totals and the friend
 * option entries that pass validation.
 */
using System.Collections;

public class FollowUserAction : AbstractNetworkAction
{
	/*************************************************************
	 * ロジック実行結果
	 *************************************************************/
	/// <summary>フォロー上限を超えた</summary>
	public const int RESULT2_ERROR_SET_FOLLOW_FULL = -1;
	/// <summary>フォロワー上限を超えた</summary>
	public const int RESULT2_ERROR_SET_FOLLOWER_FULL = -2;
	/// <summary>すでにフォローしているユーザーだった</summary>
	public const int RESULT2_ERROR_SET_ALREADY_FOLLOWING = -3;
	/// <summary>自分をフォローしようとした</summary>
	public const int RESULT2_ERROR_TRIED_TO_FOLLOW_SELF = -4;
	/// <summary>フォローしようとしたIDが間違っている</summary>
	public const int RESULT2_ERROR_SET_WRONG_ID = -5;

	/// <summary>
	/// Called with the secondary code and then cleared, so it fires at most once for each time it
	/// is assigned.
	/// </summary>
	public NetworkRequestManager.AddFollowUserErrorDelegate addFollowUserErrorDelegate;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public FollowUserAction()
	{
	}
	
	/**
	 * リクエスト実行
	 */
	public void request2Server()
	{
		this.url = HOST + "/friend/setfollow";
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
			int resultu = (int) jsonObject.GetField(RESULTDATA).n;
			if (resultu < 0)
			{
				// This path reports through recieveFollowUser with null data and does not set
				// requestAddFollowUserStatus here.
				NetworkRequestManager.GetInstance().recieveFollowUser(resultu, null, null, null);
			}
			else
			{
				ArrayList UserStatusJsonList = JsonManager.parseJson("UserStatus", jsonObject);		// ユーザーステータスの取得
				FriendTotalNumData friendTopData = null;
				if (jsonObject.HasField("FriendTopData")) {
					friendTopData = new FriendTotalNumData();
					friendTopData.json2Data(jsonObject.GetField("FriendTopData"));
				}

				// Always a list: it is empty when FriendOptionData is missing or when every entry
				// fails validateData.
				ArrayList friendOptionDatas = new ArrayList();
				if(jsonObject.HasField("FriendOptionData"))
				{
					ArrayList rawData = jsonObject.GetField("FriendOptionData").list;
					for(int i=0; i < rawData.Count; i++)
					{
						JSONObject friendOptionJson = (JSONObject) rawData[i];
						FriendFollowStatusData data = new FriendFollowStatusData();
						data.json2Data(friendOptionJson);
						data.printData();
						if(data.validateData())
						{
							friendOptionDatas.Add(data);
						}
					}
				}
															
				NetworkRequestManager.GetInstance().recieveFollowUser(
					resultu,
					(UserStatusData) UserStatusJsonList[0],
					friendTopData,
					friendOptionDatas
				);


			}
		}
		else
		{
			NetworkRequestManager.requestAddFollowUserStatus = NetworkRequestManager.NETWORKREQUESTSTATUS_SYSTEMERROR;
		}
	}

	/**
	 * エラー処理
	 */
	protected bool errorHandling(JSONObject jsonObject)
	{
		if (jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int a = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;

			// Any negative secondary result counts as an error, for example -3 for an
			// already-followed user. A zero or positive value, or no field at all, lets doAction
			// continue.
			if (a < 0)
			{
				if (this.addFollowUserErrorDelegate != null)
				{
					this.addFollowUserErrorDelegate(a);
					this.addFollowUserErrorDelegate = null;
				}
				return true;
			}
		}
		return false;
	}
	
}
