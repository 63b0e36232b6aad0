// 2014-07-18
// クイズ開始通知
// 生成して渡されたデータのシリアライズ

public class RaidQuizStartModel : RaidModelBase
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidQuizStartData data = new RaidQuizStartData();


    //----------------------------------
    // Functions
    //----------------------------------

    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        // クイズ番号
        obj.AddField(PKT_K_RAID_QUIZ_NO, data.raidQuizID);
        // 対象メンバー
        JSONObject memberList = new JSONObject();
        // Each target member id is appended in the order of data.memberList.
        foreach (int ids in data.memberList)
		{
			memberList.AddField(ids);
		}
		obj.AddField(PKT_K_RAID_QUIZ_MEMBER_LIST, memberList);

        // The quiz number uses PKT_K_RAID_QUIZ_NO, the same key RaidInitSyncModel and
        // RaidQuizAnswerModel use; the base call then adds the header and returns the text.
        return base.Serialize(obj);
    }
}
