/// <summary>
/// Fetches follow and follower totals from friend/friendtop. Only a strictly positive result parses
/// FriendTopData, so a zero or negative result sends null to the manager.
/// </summary>
public class FriendTotalNumAction : AbstractNetworkAction
{
	public FriendTotalNumAction()
	{
	}
	
	public void request2Server()
	{
		this.url = HOST + "/friend/friendtop";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		FriendTotalNumData data = null;
		int resultu = (int) jsonObject.GetField(RESULTDATA).n;
		if(resultu > 0)
		{
			data = new FriendTotalNumData();
			data.json2Data(jsonObject.GetField("FriendTopData"));
		}
		NetworkRequestManager.GetInstance().recieverequestFollowerFollowingNum(resultu, data);
	}
}
