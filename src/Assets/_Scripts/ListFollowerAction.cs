/*
 * Reuses ListFollowingAction's request and parsing for the follower list, changing only the
 * request type, the response list key, the receiver and the error status flag.
 */
using UnityEngine;
using System.Collections;

public class ListFollowerAction : ListFollowingAction
{
	public ListFollowerAction()
	{
		GET_FRIEND_TYPE = 1;
		FRIEND_LIST = "Follower";
	}
	
	public override void recieveFriendList (int maxPage, System.Collections.ArrayList friendDataList, FriendTotalNumData friendTotalNumData)
	{
		NetworkRequestManager.GetInstance().recieveListFollower(maxPage , friendDataList, friendTotalNumData);
	}

	public override void onErrorStatus ()
	{
		NetworkRequestManager.requestListFollowerStatus = 2;
	}
}
