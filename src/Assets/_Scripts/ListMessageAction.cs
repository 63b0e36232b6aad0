/*
 * Fetches one page of friend messages and passes them, with the page count, to recieveListMessage.
 */
using UnityEngine;
using System.Collections;

public class ListMessageAction : AbstractNetworkAction
{
	#region Constants
	public const string POSTDATA_PAGENO = "pageNo";
	public const string POSTDATA_NUMPERPAGE = "numPerPage";
	public const int DATA_PER_PAGE = 10;
	#endregion Constants

	public void request2Server()
	{
		url = DataRequestAction.HOST + "/Userboard/getusermessagefromfriend";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int resultData = (int)jsonObject.GetField(RESULTDATA).n;
		
		if(resultData < 0)
		{
			NetworkRequestManager.GetInstance().recieveListMessage(resultData , new ArrayList(), 0);
			return;
		}
		// A negative secondary code is reported in place of the primary one, with an empty list
		// and a max page of 0; a secondary code of zero or more is ignored.
		if(jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int resultData2 = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			if(resultData2 < 0)
			{
				NetworkRequestManager.GetInstance().recieveListMessage(resultData2 , new ArrayList(), 0);
				return;
			}
		}

		ArrayList messages = new ArrayList();

		ArrayList userMessages = jsonObject.GetField("UserMessage").list;
		
		for(int i = 0; i < userMessages.Count; i++)
		{
			FriendMessageData friendMessageData = new FriendMessageData();
			friendMessageData.json2Data((JSONObject)userMessages[i]);
			messages.Add(friendMessageData);
		}
		
		// The response's pageMax field becomes the maxPage argument.
		int maxPage = (int)jsonObject.GetField("pageMax").n;
		
		NetworkRequestManager.GetInstance().recieveListMessage(resultData , messages, maxPage);
	}

}
