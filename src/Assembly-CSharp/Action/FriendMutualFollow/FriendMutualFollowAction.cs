/*
 * Calls friend/set-friend-follow and forwards the main and secondary result codes to
 * NetworkRequestManager. Each code defaults to 0 when the reply lacks it.
 */
using UnityEngine;

public class FriendMutualFollowAction : AbstractNetworkAction
{
	//	相互でフォローしなおした時にサーバーへ返すリザルト
	public const int RESULTU_NOT_AGAIN_REQUEST = -8;
	
	public FriendMutualFollowAction()
	{
	}

	public void request2Server()
	{
		this.url = HOST + "/friend/set-friend-follow";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int resultu 		= jsonObject.GetInt( RESULTDATA, 0 );
		int secondResultu	= jsonObject.GetInt( SECONDARY_RESULTDATA, 0 );

		NetworkRequestManager.GetInstance().recieveFriendMutualFollow( resultu, secondResultu );
	}
}
