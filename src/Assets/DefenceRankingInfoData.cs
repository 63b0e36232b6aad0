/*
 * Builds the ranking screen header from one response: the event's id, title and entry count, an
 * end-state flag, and the player's own rank block. It overrides the base json2Data, so a call
 * through an AbstractData reference runs this code. Both nested sections are optional and are
 * parsed independently. validateData returns true for any state.
 */
using UnityEngine;

public class DefenceRankingInfoData : AbstractData
{
    public int id = 0;              //イベントID
    public string title = string.Empty;    //表示名
    public int entryCount = 0;        //参加ユーザー数
    public int comSt = 0;             //イベントが終了したかどうか
    public int ownRank = 0;           //自分の順位
    public string ownName = string.Empty;  //自分自身のユーザーの名前
    public int ownPoint = 0;          //自分のイベントポイント
    public string ownLeaderImg = string.Empty;       //自分のリーダーキャラ画像
    public int ownLeaderAttr = 0;     //自分のリーダーキャラ属性
    public int ownLeaderRarity = 0;   //自分のリーダーキャラレアリティ
    public int ownTeamNo = 0;         //自分のギルドID
    public string ownTeamName = string.Empty;    //自分のギルド名

    public override void json2Data(JSONObject jsonObject)
    {
        // comSt is read from the top level before either section, so it is set even when both
        // nested objects are missing.
        this.comSt = this.getJsonIntField(jsonObject, "comSt");

        // If "eventInfo" is absent, id, title and entryCount keep their earlier values, which are
        // 0 and string.Empty on a fresh instance.
        if (jsonObject.HasField("eventInfo"))
        {
            JSONObject obj = jsonObject.GetField("eventInfo");
            this.id = this.getJsonIntField(obj, "id");
            this.title = convertJSONUnicode2UTF8WithoutEncoding(this.getJsonStrField(obj, "title"));
            this.entryCount = this.getJsonIntField(obj, "entryUsers");
        }

        // The own-rank object uses the same keys as a ranking row, plus "leaderCardRarity", which
        // only this block reads.
        if (jsonObject.HasField("userRank"))
        {
            JSONObject obj = jsonObject.GetField("userRank");
            this.ownRank = this.getJsonIntField(obj, "order");
            this.ownName = convertJSONUnicode2UTF8WithoutEncoding(this.getJsonStrField(obj, "name"));
            this.ownPoint = this.getJsonIntField(obj, "eventPoint");
            this.ownLeaderImg = convertJSONUnicode2UTF8WithoutEncoding(this.getJsonStrField(obj, "leaderCardImg"));
            this.ownLeaderAttr = this.getJsonIntField(obj, "leaderCardAttr");
            this.ownLeaderRarity = this.getJsonIntField(obj, "leaderCardRarity");
            this.ownTeamNo = this.getJsonIntField(obj, "tNo");
            this.ownTeamName = convertJSONUnicode2UTF8WithoutEncoding(this.getJsonStrField(obj, "tName"));
        }
    }

    public void PrintData()
    {
        
    }

    public override bool validateData()
    {
        return true;
    }
}
