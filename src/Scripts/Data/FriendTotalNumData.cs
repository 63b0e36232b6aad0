/**
 *   フレンドNum情報
 **/
public class FriendTotalNumData : AbstractData
{
    public int followNum;
    public int followMaxNum;
    public int followerNum;
    public int followerMaxNum;
    public bool messagePossibility;
    // フレンド申請ボタン押下許可対象か
    public bool enbleFollowFriendBtn;
    /// <summary>
    /// Reads the follow and follower counts and their limits, with 0 passed as the default for
    /// each, then reads two flags.
    /// </summary>
    public override void json2Data(JSONObject jsonObject)
    {
        followNum = getJsonIntField(jsonObject, "followNum", 0);
        followMaxNum = getJsonIntField(jsonObject, "followMaxNum", 0);
        followerNum = getJsonIntField(jsonObject, "followerNum", 0);
        followerMaxNum = getJsonIntField(jsonObject, "followerMaxNum", 0);
        messagePossibility = getJsonBoolField(jsonObject, "messagePossibility", false);
        // JSONのBoolをキャストしStringではなくIntに入る為、Bool判定をここで行う
        enbleFollowFriendBtn = getJsonIntField(jsonObject, "followFriendBtn", 0) == 1;
    }

    public void printData()
    {
    }

    public override bool validateData()
    {
        return true;
    }
}
