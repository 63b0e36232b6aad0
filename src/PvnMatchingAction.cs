/*
 * Requests PvN matching and hands the opponents, the player's status, an optional quest and an
 * optional best score to recievePvnMatchUser. A negative result code sends null data with an empty
 * opponent list. On success matchUsers and userStatus are read unconditionally, while
 * rankUpComment, Quest and bestScore fall back to empty or null when absent.
 */
using System.Collections;
using UnityEngine;

public class PvnMatchingAction : AbstractNetworkAction
{
    public const string MATCHUSERS = "matchUsers";
    public const string USERSTATUS = "userStatus";
    public const string RANKUP_COMMENT = "rankUpComment";
    public const string QUEST = "Quest";
    public const string BEST_SCORE = "bestScore";

    public PvnMatchingAction()
        : base()
    { }

    //サーバリクエスト
    public virtual void request2Server()
    {
        url = HOST + "/pvn/getmatching";

        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        if (result < 0)
        {
            // Errors pass an empty opponent list rather than null, so receivers can iterate it
            // without a check.
            NetworkRequestManager.GetInstance().recievePvnMatchUser(result, null, new ArrayList(), null, null, null);
            return;
        }

        //ランクアップコメント
        string rankUpComment = string.Empty;
        if (jsonObject.HasField(RANKUP_COMMENT))
        {
            // Unicode escapes in the comment are converted the same way as in the quest fetch.
            rankUpComment = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetField(RANKUP_COMMENT).str, false);
        }
        // 対戦相手リスト
        ArrayList pvnMatchUserList = new ArrayList();
        ArrayList matchArr = jsonObject.GetField(MATCHUSERS).list;
        for (int i = 0; i < matchArr.Count; ++i)
        {
            JSONObject subData = (JSONObject)matchArr[i];
            PvnMatchUserData matchUserData = new PvnMatchUserData();
            matchUserData.json2Data(subData);
            matchUserData.printStageData();
            // Opponents keep the order of the server array.
            pvnMatchUserList.Add(matchUserData);
        }

        // ユーザー情報解析
        UserStatusData userData = new UserStatusData();
        JSONObject userStatus = jsonObject.GetField(USERSTATUS);
        // Status is parsed without the user ID check the battle log actions apply.
        userData.json2User(userStatus);

        // クエストデータ解析
        QuestDataForPvn questData = null;
        if (jsonObject.HasField(QUEST))
        {
            questData = new QuestDataForPvn();
            questData.json2Data(jsonObject.GetField(QUEST));
        }

        // ベストスコアデータ解析
        PvnBestScoreData pvnBestScore = null;
        if (jsonObject.HasField(BEST_SCORE))
        {
            pvnBestScore = new PvnBestScoreData();
            pvnBestScore.json2Data(jsonObject.GetField(BEST_SCORE));
        }

        // Quest and best score stay null when their keys are missing.
        NetworkRequestManager.GetInstance().recievePvnMatchUser(result, rankUpComment, pvnMatchUserList, userData, questData, pvnBestScore);
    }
}
