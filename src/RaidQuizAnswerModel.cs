// クイズ正解割合情報
public class RaidQuizAnswerModel : RaidModelBase
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidQuizAnswerData data = new RaidQuizAnswerData();


    //----------------------------------
    // Functions
    //----------------------------------

    public override string Serialize(JSONObject obj)
    {
        // A null argument starts a fresh object, so the packet holds only the quiz number and
        // correct count plus the header.
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //クイズ正解割合情報
        obj.AddField(PKT_K_RAID_QUIZ_NO, data.no);		 //どのクイズか
        obj.AddField(PKT_K_RAID_QUIZ_COLLECT_NUM, data.collectNum);		//正解数

        // The base call adds the shared header and returns the JSON text.
        return base.Serialize(obj);
    }
}
