/// <summary>
/// Fetches follow data and forwards it with the result. The data is parsed only when the result is
/// strictly positive, so a result of 0 or less delivers null.
/// </summary>
public class FriendFollowDataAction : AbstractNetworkAction
{
	public FriendFollowDataAction()
	{
	}
	
	public void request2Server()
	{
		this.url = HOST + "/friend/follow-friend";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		FriendFollowData data = null;
		int resultu = (int) jsonObject.GetField(RESULTDATA).n;
		if(resultu > 0)
		{
			data = new FriendFollowData();
			data.json2Data(jsonObject);
		}
		NetworkRequestManager.GetInstance().recieveFriendFollowData(resultu, data);
	}
}
