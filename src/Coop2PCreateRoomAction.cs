/*
 * Builds the two-player create-room request, which posts a quest number and a deck number, and
 * passes the reply to NetworkRequestManager. A negative result code arrives there with no room
 * data, and any other code arrives with the whole reply parsed into Coop2PRoomData.
 */
using System.Collections;

public class Coop2PCreateRoomAction : AbstractNetworkAction
{
	private const string POSTDATA_COOP2P_QUESTID = "qdi";
	private const string POSTDATA_COOP2P_DECKID = "deck";

	public Coop2PCreateRoomAction()
	{
	}

	public void request2Server()
	{
		url = HOST + "/twomancellbattle/createroom";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		// Only codes below zero count as failure, so zero and any positive code reach the success
		// path.
		int statusCode = (int)jsonObject.GetField(RESULTDATA).n;
		if (statusCode < 0)
		{
			NetworkRequestManager.GetInstance().ReceiveCoop2PCreateRoom(statusCode, null);
			return;
		}
		
		// becauseパーサーは配列の1番目のデータをとっているので、自分でパースする
		Coop2PRoomData roomInfo = new Coop2PRoomData();
		roomInfo.json2Data(jsonObject);

		NetworkRequestManager.GetInstance().ReceiveCoop2PCreateRoom(statusCode, roomInfo);
	}

	public ArrayList generatePostData(
		int qdi,
		int deck)
	{
		ArrayList postData = new ArrayList();
		postData.Add(new PostData(POSTDATA_COOP2P_QUESTID, qdi));
		postData.Add(new PostData(POSTDATA_COOP2P_DECKID, deck));
		return postData;
	}
}
