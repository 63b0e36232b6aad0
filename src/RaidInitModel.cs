/// <summary>
/// Serializes the initial room state: each entry of data.genreSelectList serializes itself and is
/// collected in list order under PKT_K_USER_LIST, then the base class appends the header and
/// returns the text.
/// </summary>
public class RaidInitModel : RaidModelBase
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidInitData data = new RaidInitData();


    //----------------------------------
    // Functions
    //----------------------------------

    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //ジャンル取得確認
        JSONObject genreSelectObj = new JSONObject(JSONObject.Type.OBJECT);
        foreach (var genreSelectData in data.genreSelectList)
        {
            genreSelectObj.Add(genreSelectData.Serialize());
        }
        obj.AddField(PKT_K_USER_LIST, genreSelectObj);

        return base.Serialize(obj);
    }
}
