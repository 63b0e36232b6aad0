/// <summary>
/// Posts client save log data and reports the result with the returned logId, which is 0 when
/// missing, or with -1 when the result is negative.
/// </summary>
public class UploadDataAction : AbstractNetworkAction
{
	public UploadDataAction ()
	{
	}
	
	public void request2Server ()
	{
		url = HOST + "/clientsavelog/post";
		
		openConnection ();
	}
	
	protected override void doAction (JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField (RESULTDATA).n;
		
		if (result < 0) {
			NetworkRequestManager.GetInstance ().ReceiveUploadData (result, -1);
			return;
		}
		
		int logId = jsonObject.GetInt ("logId", 0);
		
		NetworkRequestManager.GetInstance ().ReceiveUploadData (result, logId);
		
	}
}
