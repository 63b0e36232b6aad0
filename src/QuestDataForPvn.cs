/*
 * Holds quest data for PvN mode. The constructor marks the quest as PvN. json2Data reads the base
 * quest fields first, then the PvN event id, the rank, two converted comment strings, an optional
 * RGB notice colour and an optional reward list.
 */
using System;
using System.Collections;

[Serializable]
public class QuestDataForPvn : QuestData
{
    public int pvnEventQuestId;
    public int pvnRank;
    public String rankUpComment;
    public String noticeComment;
    /// <summary>
    /// Indexes 0, 1 and 2 hold red, green and blue. The array stays all zeros when the JSON has no
    /// noticeColor, and any missing component is 0.
    /// </summary>
    public int[] noticeColor = new int[3];
    public ArrayList pvnRewardList;

    public QuestDataForPvn()
    {
        this.isPvnMode = true;
    }

    /// <summary>
    /// Jsons to data.
    /// </summary>
    /// <param name='jsonObject'>
    /// Json object.
    /// </param>
    public override void json2Data(JSONObject jsonObject)
    {
        base.json2Data(jsonObject);

        this.pvnEventQuestId 	   = base.getJsonIntField(jsonObject, "qpei", 0);
        this.pvnRank               = base.getJsonIntField(jsonObject, "pvnRank", 0);
        this.rankUpComment         = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "rankUpComment"), false);
        this.noticeComment         = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "noticeComment"), false);

        if (jsonObject.HasField("noticeColor"))
        {
            JSONObject noticeColorObj = jsonObject.GetField("noticeColor");
            this.noticeColor[0] = base.getJsonIntField(noticeColorObj, "r", 0);
            this.noticeColor[1] = base.getJsonIntField(noticeColorObj, "g", 0);
            this.noticeColor[2] = base.getJsonIntField(noticeColorObj, "b", 0);
        }

        // pvnRewardList stays null when PvnReward is absent. Otherwise only rewards that pass
        // validateData are kept, so three entries with one invalid give a two-item list.
        if (jsonObject.HasField("PvnReward"))
        {
            ArrayList jsonObjectArray = jsonObject.GetField("PvnReward").list;
            this.pvnRewardList = new ArrayList();
            for (int i = 0; i < jsonObjectArray.Count; i++)
            {
                PvnRewardData data = new PvnRewardData();
                data.jsonToReward((JSONObject)jsonObjectArray[i]);
                if (data.validateData())
                {
                    this.pvnRewardList.Add(data);
                }
            }
        }
    }
}
