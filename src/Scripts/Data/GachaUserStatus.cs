/**
 *  Ptを所持しているユーザプロパティ
 **/
public class GachaUserStatus : AbstractData
{
    public int point;
    public string evGachaMultiInfoId = string.Empty;

    /// <summary>
    /// Reads the current point total from "crntPt", with 0 passed as the default, along with the
    /// evGachaMultiInfoId string that GachaData and GachaEventData also carry.
    /// </summary>
    public void json2Gacha(JSONObject jsonObject)
    {
        evGachaMultiInfoId = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "evGachaMultiInfoId"));
        point = getJsonIntField(jsonObject, "crntPt", 0);
    }

    public override bool validateData()
    {
        return true;
    }
}
