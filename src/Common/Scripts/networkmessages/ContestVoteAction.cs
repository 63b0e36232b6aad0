/*
 * Sends a vote to /contest/vote and always answers NetworkRequestManager.VoteSendResponce with a
 * VoteResponseData: an empty new instance on a negative result, otherwise one filled from the
 * reply.
 */
using UnityEngine;

public class ContestVoteAction: AbstractNetworkAction
{
	public static string CHARA_ID = "charaId";
    public static string RANKING_ID = "rankingId";
    public static string USE_POINT = "usePoint";

    /// <summary>
    /// These negative codes are not handled in this class; doAction forwards any negative result
    /// unchanged.
    /// </summary>
    public const int ERROR_TERM_EXPIRED = -2;
    public const int ERROR_INSUFFICIENT_POINT = -3;
    public const int ERROR_NO_VOTE = -4;
    
    /// <summary>
    /// リクエストを送信
    /// </summary>
    public void Request2Server()
    {
        url = HOST + "/contest/vote";
        openConnection();
    }
    
    protected override void doAction(JSONObject jsonObject)
    {
        // Created before the result check so the failure path still hands over a non-null object.
        VoteResponseData voteResponce = new VoteResponseData();
        int resultNum = (int)jsonObject.GetField(RESULTDATA).n;
        
        if(resultNum < 0)
        {
            NetworkRequestManager.GetInstance().VoteSendResponce(resultNum, voteResponce);
            return;
        }
        voteResponce.json2Data(jsonObject);
        NetworkRequestManager.GetInstance().VoteSendResponce(resultNum, voteResponce);
    }
}
