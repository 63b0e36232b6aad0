/*
 * Requests one page of friends that messages can be sent to and passes the parsed list to
 * NetworkRequestManager. request2Server builds a GET query from pageNo and the fixed page size of
 * 10. doAction turns the JSON reply into FriendData objects and reports them with the server's
 * page count.
 */
using System.Collections;

public class ListMessageSendFriendAction : AbstractNetworkAction
{
    public const int DATA_PER_PAGE = 10;
    public int pageNo;

    public void request2Server()
    {
        url = AbstractNetworkAction.HOST + "/Userboard/getusermessagelist?"
            + "pageNo=" + pageNo + "&"
            + "numPerPage=" + DATA_PER_PAGE;

        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        // A negative primary or secondary result reports that code with an empty list and a page
        // count of 0, so a failure gives the caller an empty list rather than null.
        if (result < 0)
        {
            NetworkRequestManager.GetInstance().recieveListMessageSendFriend(result, new ArrayList(), 0);
            return;
        }

        if (jsonObject.HasField(SECONDARY_RESULTDATA))
        {
            int secondResult = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
            
            if (secondResult < 0)
            {
                NetworkRequestManager.GetInstance().recieveListMessageSendFriend(secondResult, new ArrayList(), 0);
                return;
            }
        }

        ArrayList friendDataList = new ArrayList();

        ArrayList friendDataJsonList = jsonObject.GetField("UserMessageTargetList").list;
        for (int i = 0; i < friendDataJsonList.Count; i++)
        {
            FriendData friendData = new FriendData();
            friendData.json2Data((JSONObject)friendDataJsonList[i]);
            friendDataList.Add(friendData);
        }

        int pageMax = (int)jsonObject.GetField("pageMax").n;

        NetworkRequestManager.GetInstance().recieveListMessageSendFriend(result, friendDataList, pageMax);
    }
}
