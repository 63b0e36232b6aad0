/// <summary>
/// イベント交換所情報
/// </summary>
public class EventShopData : AbstractData
{
    /// <summary>
    /// iconImg is filled from this "bgImg" key, not from an icon key.
    /// </summary>
    private const string BG_IMG = "bgImg";
    private const string LOGO_IMG = "logoImg";
    private static readonly string HELP_BUTTON_IMG = "helpBtnImg";
    private const string POINT_INFO = "pointInfo";
    private const string CHARA_INFO = "charaInfo";
    private const string ABOUT_URL = "aboutUrl";
    private static readonly string STORE_TYPE = "storeType";
    private static readonly string TITLE_IMG = "titleImg";
    private static readonly string PURCHASED_ICON_ASSET_NAME = "releaseAstName";
    private static readonly string PURCHASED_ICON_ASSET_VERSION = "releaseAstVer";
    private static readonly string TRAIL_ASSET_NAME = "trailAstName";
    private static readonly string TRAIL_ASSET_VERSION = "trailAstVer";
    private static readonly string SCORE_UP_ASSET_NAME = "scoreUpAstName";
    private static readonly string SCORE_UP_ASSET_VERSION = "scoreUpAstVer";
    /// <summary>
    /// Integer flag keys like this one and "useGold" count as true only for the value 1.
    /// </summary>
    private const string IS_PAGING = "pv";
    private const string EVENT_ITEM_INFO = "eventItemInfo";
    private const string IS_USING_GOLD = "useGold";

    /// <summary>
    /// 背景画像パス
    /// </summary>
    public string iconImg = string.Empty;

    /// <summary>
    /// ロゴ画像パス
    /// </summary>
    public string logoImg = string.Empty;
    
    /// <summary>
    /// ヘルプボタン画像のパス
    /// </summary>
    public string helpButtonImg = string.Empty;

    /// <summary>
    /// 所持ポイントの情報
    /// </summary>
    public EventShopPointData eventShopPointData;

	/// <summary>
	/// 会話キャラクタの情報
	/// </summary>
	public EventShopCharaData eventShopCharaData;
  
	/// <summary>
    /// イベント交換所イベント専用アイテム
	/// </summary>
    public EventShopEventItemData eventDedicatedItemData;

    /// <summary>
    /// 詳しく見るURL
    /// </summary>
    public string aboutUrl = string.Empty;

    /// <summary>
    /// ページング表示させるならtrue
    /// </summary>
    public bool isPaging;

    /// <summary>
    /// ゴールドでの購入か否か
    /// </summary>
    public bool isUsingGold;

    /// <summary>
    /// イベント交換所の種類
    /// </summary>
    public int storeType;

    /// <summary>
    /// イベント交換所タイトルバーの画像のパス
    /// </summary>
    public string titleImg = string.Empty;

    /// <summary>
    /// イベント交換所で、後から交換したカードに付与するアイコンのアセット名
    /// </summary>
    public string purchasedIconAssetName = string.Empty;

    /// <summary>
    /// 既に所持しているイベント交換所でだけ交換できるカードの供与と所持しているメッセージのアセット名
    /// </summary>
    public string trailAssetName = string.Empty;

    /// <summary>
    /// カード獲得効果のテキストエリアのアセット名
    /// </summary>
    public string scoreUpAssetName = string.Empty;

    /// <summary>
    /// 後から交換したカードに付与するアイコンのアセットバージョン
    /// </summary>
    public int purchasedIconAssetVersion;
    
    /// <summary>
    /// 既に所持しているイベント交換所でだけ交換できるカードの供与と所持しているメッセージのアセットバージョン
    /// </summary>
    public int trailAssetVersion;

    /// <summary>
    /// カード獲得スコア付与効果のテキストエリアのアセットバージョン
    /// </summary>
    public int scoreUpAssetVersion;

    /// <summary>
    /// ガチャチケット
    /// </summary>
    public int buyGalleyTicketCount = 0;

    /// <summary>
    /// Fills the shop data from JSON in one pass. Plain strings go through
    /// convertJSONUnicode2UTF8WithoutEncoding with false, and each of the three nested objects is
    /// parsed by its own class only when its key exists.
    /// </summary>
    public override void json2Data(JSONObject jsonObj)
    {
        iconImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, BG_IMG), false);
        logoImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, LOGO_IMG), false);
        helpButtonImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, HELP_BUTTON_IMG), false);
        aboutUrl = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, ABOUT_URL), false);
        // isPaging and isUsingGold are assigned only when their keys exist, so a missing key keeps
        // the previous value (false on a new object). Only 1 gives true; a value of 2 gives false.
        if (jsonObj.HasField(IS_PAGING))
        {
            isPaging = jsonObj.GetInt(IS_PAGING, 0) == 1;
        }
        if (jsonObj.HasField(IS_USING_GOLD))
        {
            isUsingGold = jsonObj.GetInt(IS_USING_GOLD, 0) == 1;
        }

        // Nested objects are created only when their keys appear. eventShopPointData,
        // eventShopCharaData and eventDedicatedItemData may therefore stay null, and callers must
        // check them.
        if (jsonObj.HasField(POINT_INFO))
        {
            JSONObject json = jsonObj.GetField(POINT_INFO);
            eventShopPointData = new EventShopPointData();
            eventShopPointData.json2Data(json);
        }

        if (jsonObj.HasField(CHARA_INFO))
        {
            JSONObject json = jsonObj.GetField(CHARA_INFO);
            eventShopCharaData = new EventShopCharaData();
            eventShopCharaData.json2Data(json);
        }

        if (jsonObj.HasField(EVENT_ITEM_INFO))
        {
            JSONObject json = jsonObj.GetField(EVENT_ITEM_INFO);
            eventDedicatedItemData = new EventShopEventItemData();
            eventDedicatedItemData.json2Data(json);
        }

        // storeType defaults to 0, while the three asset versions below default to 1.
        storeType = jsonObj.GetInt(STORE_TYPE, 0);
        titleImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, TITLE_IMG), false);
        // Asset names are stored without a prefix; the WithPrefix methods add "uip_" when the name
        // is used.
        purchasedIconAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, PURCHASED_ICON_ASSET_NAME), false);
        purchasedIconAssetVersion = jsonObj.GetInt(PURCHASED_ICON_ASSET_VERSION, 1);
        trailAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, TRAIL_ASSET_NAME), false);
        trailAssetVersion = jsonObj.GetInt(TRAIL_ASSET_VERSION, 1);
        scoreUpAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, SCORE_UP_ASSET_NAME), false);
        scoreUpAssetVersion = jsonObj.GetInt(SCORE_UP_ASSET_VERSION, 1);
    }


    public override bool validateData()
    {
        return true;
    }

    /// <summary>
    /// 後から交換したカードに付与するアイコンのアセット名の頭にuip_をつけて返す
    /// </summary>
    public string GetPurchasedIconAssetNameWithPrefix()
    {
        // Prefixes the stored name without checking it, so an empty name yields just "uip_".
        return "uip_" + purchasedIconAssetName;
    }

    /// <summary>
    /// 既に所持しているイベント交換所でだけ交換できるカードの供与と所持しているメッセージのアセット名の頭にuip_をつけて返す
    /// </summary>
    public string GetTrailAssetNameWithPrefix()
    {
        // Applies the same unchecked "uip_" prefix to trailAssetName.
        return "uip_" + trailAssetName;
    }

    /// <summary>
    /// カード獲得スコア付与効果のテキストエリアのアセット名の頭にuip_をつけて返す
    /// </summary>
    public string GetScoreUpAssetNameWithPrefix()
    {
        // Applies the same unchecked "uip_" prefix to scoreUpAssetName.
        return "uip_" + scoreUpAssetName;
    }
}
