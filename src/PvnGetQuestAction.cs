/*
 * Fetches the current PvN quest set. On a negative result, the secondary result code replaces the
 * primary one when present, and the receiver gets null quests and empty strings. Otherwise the
 * reply yields an optional QuestList and four optional texts. Each text is converted from JSON
 * unicode escapes, and the rule text also has its line breaks localized.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PvnGetQuestAction : AbstractNetworkAction
{
    public const int RESULT_U_NO_EVENT = -1;
    public const int RESULT_U_NO_EVENT_QUEST = -2; // イベント指定クエストなし　非コンプリート
    public const int RESULT_U_REQUIRE_APP_UPDATE = -3;

    public const string QUEST = "Quest";
    public const string QUEST_LIST = "QuestList"; // クエスト一覧

    public const string RANKUP_COMMENT = "rankUpComment";
    public const string BANNER_IMG = "bannerImg";
    public const string BONUS_TAG_IMG = "bonusTagImg";
    public const string RULE_TEXT = "ruleText";

    public PvnGetQuestAction()
        : base()
    { }

    //サーバリクエスト
    public virtual void request2Server()
    {
        url = HOST + "/pvn/getquest";

        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int result = (int)jsonObject.GetField(RESULTDATA).n;

        // On error the secondary code takes precedence, so the value delivered can come from
        // either field.
        if (result < 0)
        {
            if (jsonObject.HasField(SECONDARY_RESULTDATA))
            {
                int secondary = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
                NetworkRequestManager.GetInstance().recievePvnGetQuest(secondary, null, string.Empty, string.Empty, string.Empty, string.Empty);
            }
            else
            {
                NetworkRequestManager.GetInstance().recievePvnGetQuest(result, null, string.Empty, string.Empty, string.Empty, string.Empty);
            }
            return;
        }

        // Stays null when QuestList is absent, which receivers can tell apart from an empty array,
        // since that gives an empty list.
        List<QuestDataForPvn> questDataList = null;
        if (jsonObject.HasField(QUEST_LIST))
        {
            questDataList = new List<QuestDataForPvn>();
            ArrayList list = jsonObject.GetField(QUEST_LIST).list;
            // Entries keep the order of the server array.
            for (int i = 0; i < list.Count; ++i)
            {
                QuestDataForPvn questData = new QuestDataForPvn();
                questData.json2Data((JSONObject)list[i]);
                questDataList.Add(questData);
            }
        }

        //ランクアップコメント
        string rankUpComment = string.Empty;
        if (jsonObject.HasField(RANKUP_COMMENT))
        {
            rankUpComment = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetField(RANKUP_COMMENT).str, false);
        }
        //バナー画像
        string bannerImgPath = string.Empty;
        if (jsonObject.HasField(BANNER_IMG))
        {
            bannerImgPath = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetField(BANNER_IMG).str, false);
        }
        //ボーナスタグ画像
        string bonusTagImgPath = string.Empty;
        if (jsonObject.HasField(BONUS_TAG_IMG))
        {
            bonusTagImgPath = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetField(BONUS_TAG_IMG).str, false);
        }
        //ルールテキスト
        string ruleText = string.Empty;
        if (jsonObject.HasField(RULE_TEXT))
        {
            ruleText = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetField(RULE_TEXT).str, false);
            // Only the rule text has its return codes turned into local line breaks; the other
            // three strings keep theirs as sent.
            ruleText = Utils.ReplaceReturnCodeToLocal(ruleText);
        }

        // The arguments follow the order in which the fields are read above. The error path fills
        // the same slots with null and empty strings.
        NetworkRequestManager.GetInstance().recievePvnGetQuest(
            result, questDataList, rankUpComment, bannerImgPath, bonusTagImgPath, ruleText);
    }
}
