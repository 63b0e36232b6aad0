/*
 * Reads the data for the treasure-collecting event's top screen: the banner image path, starting
 * event point, help link and title, and a design type cast from an int. json2Data also expands the
 * banner name into a full asset path. It copies the point value into the PlayersStatus singleton,
 * so parsing changes shared player state.
 */
using UnityEngine;


public class CollectTreasureEventTop : AbstractData
{
	public const string TOP_BANNER_IMG 	= "backBannerImg";	// トップのバナー画像
	public const string CURRENT_VALUE 	= "crrntValue";		// 開始時点でのイベントポイント
	public const string RULE_URL		= "ruleUrl";		// ヘルプ用URL
	public const string RULE_TITLE		= "ruleTitle";		// ヘルプ用タイトル
	public const string DESIGN_TYPE		= "designType";		// クエストデザインタイプ
	
	public string topBannerImgPath 	= string.Empty;		// バナーの画像パス
	public Texture2D topBannerTexture = null;			// バナーのイメージ
	
	public int currentValue 				= 0;		// 初期化時点でのイベントポイント
	public string ruleUrl = string.Empty;				// ヘルプ用URL
	public string ruleTitle	= string.Empty;				// ヘルプ用タイトル
	
	public ActScoreEventTop.DESIGN_TYPE designType;		// クエストデザインタイプ
	
    // コンストラクタ
    public CollectTreasureEventTop()
    {
    }
	
    public override void json2Data(JSONObject jsonObj)
    {
		topBannerImgPath 	= convertJSONUnicode2UTF8( getJsonStrField(jsonObj, TOP_BANNER_IMG) );
		currentValue 		= jsonObj.GetInt(CURRENT_VALUE, 0);
		ruleUrl				= convertJSONUnicode2UTF8( getJsonStrField(jsonObj, RULE_URL) );
		ruleTitle			= convertJSONUnicode2UTF8( getJsonStrField(jsonObj, RULE_TITLE) );
		designType			= (ActScoreEventTop.DESIGN_TYPE)jsonObj.GetInt(DESIGN_TYPE, 0);
		
		// 画像のパスを追加
		completeImagePath();
		
		// 現在のイベントポイントを入れ替える
		EL_Singleton<PlayersStatus>.I.currentEventPoint = currentValue;
    }
	
	public override bool validateData()
    {
		return true;
	}
	
	// 画像のパスを調べる
	private void completeImagePath()
	{
		// For example, "spring" becomes "event/questListTop/spring.png". json2Data reassigns the
		// raw name just before this, so the prefix is never applied twice.
		topBannerImgPath = "event/questListTop/" + topBannerImgPath + ".png";
	}
	
	// テクスチャの破棄
	public virtual void Release()
	{
		Utils.DestroyTexture( ref topBannerTexture );
		topBannerTexture = null;
	}
}
