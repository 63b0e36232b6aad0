// ジャンル取得確認
public class RaidGenreSelectModel : RaidModelBase
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidGenreSelectData data = new RaidGenreSelectData();


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        // A null argument starts a new empty object; a passed object has the genre field appended
        // to whatever it already holds.
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //ジャンルとして確定
        obj.AddField(PKT_K_GENRE_NO, data.genreNo);

        // Returns the final JSON text after the shared header fields are added.
        return base.Serialize(obj);
    }
}
