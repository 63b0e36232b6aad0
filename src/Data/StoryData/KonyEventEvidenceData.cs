/*
 * Holds one testimony, evidence or condition entry: card id, display texts, a collect flag and
 * card display attributes. The constructor and json2Data agree on the defaults, and json2Data
 * overwrites every field from the given object, returning early on null so the defaults remain.
 */
using UnityEngine;
using System.Text;

public class KonyEventEvidenceData : AbstractData
{
	/// <summary>
	/// フィールド値の取得.
	/// </summary>
	public int cardId = -1;    // カードID
	public string cardTitle = string.Empty;       // タイトル
	public string detailText = string.Empty;  // 詳細情報
	public string howToGetText = string.Empty;    // 入手方法
	public bool isCollect = false;              // コレクト情報登録フラグ

	public string cardName = string.Empty;    // カード名
	public string smallImg = string.Empty;  // 簡易画像
	public int mainAttr = -1;   // カードのメインの属性
	public int subAttr = -1;    // カードのサブの属性
	public int rarity = 1;  // カードのレアリティ

	public static string KEY_CARD_ID = "cardId";
	public static string KEY_TITLE_TEXT = "title";
	public static string KEY_DETAIL_TEXT = "txt";
	public static string KEY_HOWTOGET_TEXT = "getTxt";
	public static string KEY_IS_COLLECT = "cllct";
	public static string KEY_CARD_NAME = "cardName"; 				//カード名
	public static string KEY_SMALL_IMG = "smallImg"; 				//簡易画像
	public static string KEY_CARD_MAIN_ATTR = "a";	 				// カードのメインの属性
	public static string KEY_CARD_SUB_ATTR = "bd";	 				// カードのサブの属性
	public static string KEY_CARD_RARITY = "c";	 					// カードのレアリティ

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public KonyEventEvidenceData()
	{
		// Resets the same defaults as the field initializers: -1 for the id and attributes, rarity
		// 1 and empty strings.
		cardId = -1;
		cardTitle = string.Empty;
		detailText = string.Empty;
		howToGetText = string.Empty;
		isCollect = false;

		cardName = string.Empty;
		smallImg = "";
		mainAttr = -1;
		subAttr = -1;
		rarity = 1;
	}

	/// <summary>
	/// JSONからデータを生成.
	/// </summary>
	public override void json2Data(JSONObject jsonObj)
	{
		// A null element leaves the constructor defaults in place rather than throwing.
		if(jsonObj == null) {
			return;
		}

		cardId = getJsonIntField(jsonObj, KEY_CARD_ID);
		cardTitle = convertJSONUnicode2UTF8WithoutEncoding(jsonObj.GetString(KEY_TITLE_TEXT, string.Empty));
		detailText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_DETAIL_TEXT));
		howToGetText = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, KEY_HOWTOGET_TEXT));
		isCollect = getJsonBoolField(jsonObj, KEY_IS_COLLECT);

		// Card name and small image use convertJSONUnicode2UTF8, not the WithoutEncoding variant
		// used for the texts above.
		cardName = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, KEY_CARD_NAME));
		smallImg = (convertJSONUnicode2UTF8(getJsonStrField(jsonObj, KEY_SMALL_IMG)));
		// Missing attribute keys yield -1 and a missing rarity yields 1, matching the constructor
		// defaults.
		mainAttr = jsonObj.GetInt(KEY_CARD_MAIN_ATTR, -1);
		subAttr = jsonObj.GetInt(KEY_CARD_SUB_ATTR, -1);
		rarity = jsonObj.GetInt(KEY_CARD_RARITY, 1);
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
