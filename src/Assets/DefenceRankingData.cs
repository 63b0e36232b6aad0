/*
 * Holds one row of the individual defence-battle ranking, filled from one JSON object by
 * Json2Data. Every field starts at 0 or string.Empty, so a row that is never parsed is still safe
 * to display. Each text value is Unicode-converted before it is stored. validateData returns true
 * for any state.
 */
using UnityEngine;

public class DefenceRankingData : AbstractData
{
    public int order = 0;                               //順位
    public int userId = 0;                              //ユーザーID
    public string name = string.Empty;                  //名前
    public int eventPoint = 0;                          //累計獲得ポイント
    public int lv = 0;                                  //現在のエビフライゲージレベル
    public string comment = string.Empty;               //一言メッセージ
    public string leaderCardImg = string.Empty;         //リーダーキャラ画像
    public int leaderCardAttr = 0;                      //リーダーキャラ属性
    public int teamNo = 0;                              //グループID
    public string teamName = string.Empty;              //所属ギルド名

    public void Json2Data(JSONObject jsonObject)
    {
        // The rank comes from the short key "order", the same key the team and own-rank objects
        // use.
        this.order = getJsonIntField(jsonObject, "order");
        this.userId = getJsonIntField(jsonObject, "userId");
        this.name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
        this.eventPoint = getJsonIntField(jsonObject, "eventPoint");
        // The gauge level is read from the short key "lv", which differs from the "level" key the
        // member data reads.
        this.lv = getJsonIntField(jsonObject, "lv");
        this.comment = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "appealComment"));
        this.leaderCardImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "leaderCardImg"));
        this.leaderCardAttr = getJsonIntField(jsonObject, "leaderCardAttr");
        // The team is identified by the short keys "tNo" and "tName", which the team ranking and
        // own-rank objects also use.
        this.teamNo = getJsonIntField(jsonObject, "tNo");
        this.teamName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "tName"));
    }

    public void PrintData()
    {
        
    }

    public override bool validateData()
    {
        return true;
    }
}
