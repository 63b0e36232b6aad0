/*
 * Sends the request to enter a two-player room with a pass number and reports the outcome to
 * NetworkRequestManager. On a negative result code it also forwards a secondary code, 0 when the
 * reply lacks one, with no room data. On success the reply is parsed into Coop2PRoomData and the
 * secondary code is 0.
 */
using System.Collections;

public class Coop2PEnterRoomAction : AbstractNetworkAction
{
	private const string POSTDATA_COOP2P_PASS = "pass";

	public Coop2PEnterRoomAction()
	{
	}
	
	public void request2Server()
	{
		url = HOST + "/twomancellbattle/enterroom";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int statusCode = (int)jsonObject.GetField(RESULTDATA).n;
		if (statusCode < 0)
		{
			int subStatusCode = 0;
			if (jsonObject.HasField(SECONDARY_RESULTDATA))
			{
				subStatusCode = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			}
			NetworkRequestManager.GetInstance().ReceiveCoop2PEnterRoom(statusCode, subStatusCode, null);
			return;
		}
		
		// becauseパーサーは配列の1番目のデータをとっているので、自分でパースする
		Coop2PRoomData roomInfo = new Coop2PRoomData();
		roomInfo.json2Data(jsonObject);

		NetworkRequestManager.GetInstance().ReceiveCoop2PEnterRoom(statusCode, 0, roomInfo);
	}

	public ArrayList generatePostData(int pass)
	{
		ArrayList postData = new ArrayList();
		// The pass is zero-padded to five digits, so 42 is sent as "00042", while 123456 keeps all
		// six digits.
		postData.Add(new PostData(POSTDATA_COOP2P_PASS, pass.ToString("d5")));
		return postData;
	}
}
