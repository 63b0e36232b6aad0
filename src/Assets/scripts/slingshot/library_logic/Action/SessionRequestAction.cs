/// <summary>
/// Points the action at /user/request and opens the connection; no data is taken from the reply.
/// </summary>
public class SessionRequestAction : AbstractNetworkAction
{
	public SessionRequestAction()
	{
	}

	public void Request2Server(){
		url = AbstractNetworkAction.HOST + "/user/request";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
	}
}
