/// <summary>
/// Parses one condition card's id, name, how-to-get text, owned flag, two attribute numbers, rarity
/// and small image name from a server JSON object. A non-empty image name is turned into an icon
/// path through Utils.GetCardIconPath. EVEEventStageData builds one instance per entry of its cnd
/// list.
/// </summary>
public class EVEEventConditionCardData : AbstractData
{
    public static string KEY_CARD_ID = "cardId"; // int 53011 // 用途は不明
    public static string KEY_CARD_NAME = "cardName"; // str バーヴ アンラ・マンユ
    public static string KEY_HOWTOGET_TEXT = "getTxt"; // str 物語上では星6達成ボーナスとして入手可能
    public static string KEY_IS_COLLECT = "cllct"; // bool false // 当該カードを所持しているかどうか。台詞が変わったりするのでカード自体の所有かどうか
    public static string KEY_CARD_MAIN_ATTR = "a"; // int 2 // 使用予定はない
    public static string KEY_CARD_SUB_ATTR = "bd"; // int -1 // 使用予定はない
    public static string KEY_CARD_RARITY = "c"; // int 6 // リソース名の生成に必要
    public static string KEY_SMALL_IMG = "smallImg"; // str CARD_SM_30111 // リソース名の生成にしようする。ダウンロードの際は更にCustomSetting(_assetName, Constant.ImageType.SERVANT_CARD, ～～～）の変換が必要

    public int cardId;
    public string cardName = string.Empty;
    public string howToGetText = string.Empty;
    public bool isCollect = false;
    public int mainAttr = -1;
    public int subAttr = -1;
    public int rarity = 1;
    public string smallImg = string.Empty;

    public override void json2Data(JSONObject jsonObj)
    {
        // A null object leaves every field at its initializer, e.g. mainAttr and subAttr at -1 and
        // rarity at 1.
        if (jsonObj == null)
        {
            return;
        }

        this.cardId = getJsonIntField(jsonObj, KEY_CARD_ID);
        this.howToGetText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_HOWTOGET_TEXT));
        this.isCollect = getJsonBoolField(jsonObj, KEY_IS_COLLECT);
        this.cardName = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, KEY_CARD_NAME));
        this.smallImg = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, KEY_SMALL_IMG));
        // GetInt receives the same values as the field initializers, -1, -1 and 1, as its second
        // argument.
        this.mainAttr = jsonObj.GetInt(KEY_CARD_MAIN_ATTR, -1);
        this.subAttr = jsonObj.GetInt(KEY_CARD_SUB_ATTR, -1);
        this.rarity = jsonObj.GetInt(KEY_CARD_RARITY, 1);

        // The icon path conversion is skipped for an empty or null name, so such a smallImg is
        // kept as read.
        if(string.IsNullOrEmpty(smallImg) == false)
        {
            smallImg = Utils.GetCardIconPath(smallImg);
        }
    }

    public override bool validateData()
    {
        return true;
    }
}
