/*
 * Requests one page of a friend list and turns each entry into a FriendData for
 * NetworkRequestManager. Subclasses set GET_FRIEND_TYPE and FRIEND_LIST in their constructor and
 * override recieveFriendList and onErrorStatus, so the same parsing serves several kinds of list.
 * On a server error or the no-friends secondary code, onErrorStatus runs and the optional error
 * delegate is called once with the code, in place of the list receiver.
 */
using System.Collections;
using UnityEngine;

public class ListFollowingAction : AbstractNetworkAction
{
	#region Constants
	/// <summary>
	/// 返却値２のエラー（アプリフレンドがいない時）
	/// </summary>
	public const int RESULT2_ERROR_LIST_NO_FRIENDS = -1;
	
	/// <summary>
	/// Sent as numPerPage; for example, with the default type 0, pageNo 2 requests
	/// /friend/friendlist?type=0&amp;pageNo=2&amp;numPerPage=10.
	/// </summary>
	public const int DATA_PER_PAGE = 10;
	#endregion Constants
	
	public int GET_FRIEND_TYPE;
	
	public int pageNo;

	public string FRIEND_LIST = "Following";
	
	public string MAXPAGE = "maxPage";
	
	public NetworkRequestManager.ListFriendErrorDelegate listFriendErrorDelegate;

	public void request2Server()
	{
		url = DataRequestAction.HOST + "/friend/friendlist?type=" + GET_FRIEND_TYPE + "&pageNo=" + pageNo + "&numPerPage=" + DATA_PER_PAGE ;
		openConnection();
	}
	
	/// <summary>
	/// レスポンスに対する振る舞い.
	/// </summary>
	/// <param name="jsonObject">レスポンスの情報</param>
	protected override void doAction(JSONObject jsonObject)
	{
		// Only RESULT_SERVERERROR is handled here; other result codes go on to the secondary-code
		// check.
		if(jsonObject.HasField(RESULTDATA))
		{
			int crResultData = (int)jsonObject.GetField(RESULTDATA).n;
			if(crResultData == RESULT_SERVERERROR)
			{
				onErrorStatus();
				if(listFriendErrorDelegate != null)
				{
					listFriendErrorDelegate(crResultData);
					// The delegate is cleared after one call, so a later error on the same action
					// does not call it again.
					listFriendErrorDelegate = null;
				}
				return;
			}
		}
		
		bool isError = errorHandling(jsonObject);
		
		if(!isError)
		{
			ArrayList friends = new ArrayList();
			
			ArrayList friendList = jsonObject.GetField(FRIEND_LIST).list;
		
			for(int i = 0; i < friendList.Count; i++)
			{
				JSONObject obj = (JSONObject)friendList[i];
				FriendData friendData = new FriendData();
				friendData.json2Data(obj);
				friends.Add(friendData);
			}
			
			int maxPage = (int)jsonObject.GetField(MAXPAGE).n;

			// ftnData stays null when FriendTopData is absent.
			FriendTotalNumData ftnData = null;
			if(jsonObject.HasField("FriendTopData")){
				ftnData = new FriendTotalNumData ();
				ftnData.json2Data(jsonObject.GetField("FriendTopData"));
			}

			recieveFriendList(maxPage , friends, ftnData);
		}
		else
		{
			onErrorStatus();
		}
	}
	
	public virtual void recieveFriendList (int maxPage, System.Collections.ArrayList friendDataList, FriendTotalNumData friendTotalNumData)
	{
		NetworkRequestManager.GetInstance().recieveListFollowing(maxPage , friendDataList, friendTotalNumData);
	}
	
	public virtual void onErrorStatus ()
	{
		// Writes status 2 to a static field on NetworkRequestManager, which all instances share.
		NetworkRequestManager.requestListFollowingStatus = 2;
	}
	
	/// <summary>
	/// 異常系処理.
	/// </summary>
	protected bool errorHandling(JSONObject jsonObject)
	{
		// Only secondary code -1 counts as an error. Any other secondary value, or no secondary
		// code at all, lets the list be parsed.
		if(jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int resultData2 = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			switch(resultData2)
			{
			case RESULT2_ERROR_LIST_NO_FRIENDS:
			{
				if(listFriendErrorDelegate != null)
				{
					listFriendErrorDelegate(RESULT2_ERROR_LIST_NO_FRIENDS);
					listFriendErrorDelegate = null;
				}
				return true;
			}
			}
		}
		return false;
	}
}
