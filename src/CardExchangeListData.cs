/*
 * Holds the card-exchange screen settings read from one JSON object: the required count, help URL,
 * effect asset name and version, and a user card list parsed by JsonManager. A null object leaves
 * every default in place, and validateData accepts any state.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * カード交換所リストデータクラス
 */
public class CardExchangeListData : AbstractData
{
	// 定数
	public const string KEY_REQUIRED = "required";		// 交換に必要なレアメダル数
	public const string KEY_HELPURL = "helpUrl";		// ヘルプURL
	public const string KEY_EXCHANGE_EFFECT = "rstAsset";		// 交換演出アセット
	public const string KEY_EXCHANGE_EFFECT_VERSION = "rstAssetVer";		// 交換演出アセットバージョン
	
	// メンバ変数
	public int requiredNum = 0;
	public string helpUrl = string.Empty;
	public string exchangeEffectAsset = string.Empty;
	public int exchangeEffectAssetVer = 0;
	public List<UserCardData> usercardDataList = new List<UserCardData>();
	
	// コンストラクタ
	public CardExchangeListData()
	{
	}
	
	// JSONからデータを読み込む
	public override void json2Data(JSONObject jsonObject)
	{
		if(jsonObject == null) return;
		
		// パース作業開始
		requiredNum 	= jsonObject.GetInt(KEY_REQUIRED, 0);
		helpUrl 		= jsonObject.GetString(KEY_HELPURL, string.Empty);
		exchangeEffectAsset= jsonObject.GetString(KEY_EXCHANGE_EFFECT, string.Empty);
		exchangeEffectAssetVer = jsonObject.GetInt(KEY_EXCHANGE_EFFECT_VERSION, 0);

		// When "UserCard" is absent, the list keeps its previous value, which starts as an empty
		// list rather than null.
		if (jsonObject.HasField("UserCard") == true) {
			usercardDataList = JsonManager.parseCardExchangeUserCardList(jsonObject.GetField("UserCard"));
		}
	}
	
	public override bool validateData()
	{
		return true;
	}
}
