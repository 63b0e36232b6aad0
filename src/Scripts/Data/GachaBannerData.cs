/**
 *   ガシャ情報
 **/
public class GachaBannerData : AbstractData
{
    public int gachaid;
    // ガチャバナーイメージ画像URL
    public string img;

    public override void json2Data(JSONObject jsonObject)
    {
        // The key is the lowercase "gachaid", with 0 passed as the default. validateData accepts
        // any content, including an id of 0.
        gachaid = getJsonIntField(jsonObject, "gachaid", 0);
        img = getJsonStrField(jsonObject, "img");
    }

    public void printData()
    {
    }

    public override bool validateData()
    {
        return true;
    }
}
