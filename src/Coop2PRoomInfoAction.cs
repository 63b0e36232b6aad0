/*
 * Requests the state of a two-player room, identified by a room ID and a number posted under edn.
 * It hands NetworkRequestManager the result code with either a parsed Coop2PRoomInfoData or, for a
 * negative code, null.
 */
using System.Collections;

public class Coop2PRoomInfoAction : AbstractNetworkAction
{
	private const string POSTDATA_COOP2P_ROOMID = "ri";
	private const string POSTDATA_COOP2P_DBID = "edn";
	
	public Coop2PRoomInfoAction()
	{
	}
	
	public void request2Server()
	{
		url = HOST + "/twomancellbattle/roominfo";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int statusCode = (int)jsonObject.GetField(RESULTDATA).n;
		if (statusCode < 0)
		{
			NetworkRequestManager.GetInstance().ReceiveCoop2PRoomInfo(statusCode, null);
			return;
		}
		
		// Unlike the create and enter actions, the reply here is read into Coop2PRoomInfoData, not
		// Coop2PRoomData.
		Coop2PRoomInfoData roomInfo = new Coop2PRoomInfoData();
		roomInfo.json2Data(jsonObject);

		NetworkRequestManager.GetInstance().ReceiveCoop2PRoomInfo(statusCode, roomInfo);
	}

	public ArrayList generatePostData(int roomID, int dbID)
	{
		ArrayList postData = new ArrayList();
		postData.Add(new PostData(POSTDATA_COOP2P_ROOMID, roomID));
		postData.Add(new PostData(POSTDATA_COOP2P_DBID, dbID));
		return postData;
	}
}
