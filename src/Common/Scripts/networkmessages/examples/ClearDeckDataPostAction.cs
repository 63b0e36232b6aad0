/*
 * Builds and sends clear-deck data to /clear-deck/post. CreatePostData only builds and returns a
 * JSONObject and does not attach it to this request. doAction reports the result code to the
 * manager the same way whether or not it is negative.
 */
using UnityEngine;

/// <summary>
/// クリアデッキのデータを送信する
/// </summary>
public class ClearDeckDataPostAction : AbstractNetworkAction
{
    public void request2Server()
    {
        url = HOST + "/clear-deck/post";
        openConnection();
    }

    public JSONObject CreatePostData(NetworkRequestManager.ClearDeckPostData data)
    {
        GameManager gameInstance = EL_Singleton<GameManager>.GetInstance();

        JSONObject sendData = new JSONObject();
        sendData.AddField(CLEAR_DECK_QUEST_ID, data.questId);
        // Deck numbers go out one-based: deck index 0 is sent as 1.
        sendData.AddField("deck", data.deckNo + 1);
        // The comment is URL-escaped before being added to the JSON.
        sendData.AddField(CLEAR_DECK_COMMENT, WWW.EscapeURL(data.comment));

        // Mission sections are added only when a GameManager instance exists, and each only when
        // its JSON is non-null.
        if (gameInstance != null)
        {
            if (gameInstance.subMissionStatusJson != null)
                sendData.AddField("SubMission", gameInstance.subMissionStatusJson);
            if (gameInstance.subMissionJson != null)
                sendData.AddField("SubmissionResult", gameInstance.subMissionJson);
            if (gameInstance.missionStatusJson != null)
                sendData.AddField("MissionStatusResult", gameInstance.missionStatusJson);
        }

        return sendData;
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int resultNum = (int)jsonObject.GetField(RESULTDATA).n;
        if (resultNum < 0)
        {
            NetworkRequestManager.GetInstance().recieveClearDeckPostData(resultNum);
            return;
        }
        NetworkRequestManager.GetInstance().recieveClearDeckPostData(resultNum);
    }
}
