/*
 * Holds the data for one play of the prize box draw, filled from a server JSON response by
 * json2Data. The boxInfo object supplies the box settings, point balance, cost and asset names,
 * with an optional nested bgm and intro block. The itemInfo array fills itemInfoList and
 * openUserCard fills openUserCardList. CalcPullNumber and IsEmptyBox both count the isOpened flags
 * in itemInfoList, so they reflect the response only after json2Data has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 1プレイ分のくじ引きに必要なデータ
public class PrizeBoxData : AbstractData
{
	/// <summary>
	/// Caps the draw count CalcPullNumber returns, however many unopened items remain.
	/// </summary>
	public const int MAX_PRIZE_BOX_COUNT = 10;

	public int boxId = 0;
	public string timeId = string.Empty;
	public string titleImg = string.Empty;
	public int cost = 0;
	public int point = 0;
	public string pointName = string.Empty;
	public string pointUnit = string.Empty;
	public string token = string.Empty;
	public string ruleTitle = string.Empty;
	public string ruleUrl = string.Empty;
	public int cardSpace = 0;
	public bool isLast = false;
	public int bgAssetVersion = 0;
	public string bgAssetName = string.Empty;
	public int efBgAssetVersion = 0;
	public string efBgAssetName = string.Empty;
	public int efDoorAssetVersion = 0;
	public string efDoorAssetName = string.Empty;
	public int efLightAssetVersion = 0;
	public string efLightAssetName = string.Empty;
	public int efNormalLightAssetVersion = 0;
	public string efNormalLightAssetName = string.Empty;
	public int bgmId = 0;
	public int introId = 0;
	public float introLength = 0;

	/// <summary>
	/// These keys are read inside boxInfo; BGM_INTRO_ID reuses "id" but is read from the nested
	/// intro object, so it does not clash with BOX_ID.
	/// </summary>
	private readonly string BOX_INFO_KEY = "boxInfo";
	private readonly string BOX_ID = "id";
	private readonly string TITLE_IMG = "headerImg";
	private readonly string COST = "cost";
	private readonly string POINT = "pt";
	private readonly string TOKEN = "tok";
	private readonly string POINT_NAME = "ptName";
	private readonly string POINT_UNIT = "ptUnit";
	private readonly string RULE_TITLE = "ruleTitle";
	private readonly string RULE_URL = "ruleUrl";
	private readonly string CARD_SPACE = "cardSpc";
	private readonly string LAST_PLAY = "isLast";
	private readonly string ASSET_BG = "bgAst";
	private readonly string ASSET_BG_VERSION = "bgAstVer";
	private readonly string ASSET_EFFECT_BG = "efBgAst";
	private readonly string ASSET_EFFECT_BG_VERSION = "efBgAstVer";
	private readonly string ASSET_EFFECT_DOOR = "efDrAst";
	private readonly string ASSET_EFFECT_DOOR_VERSION = "efDrAstVer";
	private readonly string ASSET_EFFECT_LIGHT = "efLgtAst";
	private readonly string ASSET_EFFECT_LIGHT_VERSION = "efLgtAstVer";
	private readonly string ASSET_EFFECT_NORMAL_LIGHT = "efNrLgtAst";
	private readonly string ASSET_EFFECT_NORMAL_LIGHT_VERSION = "efNrLgtAstVer";
	private readonly string BGM = "bgm";
	private readonly string BGM_ID = "bgmId";
	private readonly string BGM_INTRO = "intr";
	private readonly string BGM_INTRO_ID = "id";
	private readonly string BGM_INTRO_LENGTH = "lngth";

	/// <summary>
	/// Keys read from each element of the itemInfo array.
	/// </summary>
	private readonly string ITEM_INFO = "itemInfo";
	private readonly string CARD = "card";
	private readonly string OPENED = "opened";
	private readonly string EFFECT_TYPE = "efType";
	private readonly string DETAIL_URL = "url";

	// 実際に表示するアイテム一覧
	public List<ItemInfo> itemInfoList = new List<ItemInfo>();

	// ガチャで獲得したユーザーカード
	private readonly string OPEN_USER_CARD = "openUserCard";
	/// <summary>
	/// One GachaUserCardData per openUserCard element, each parsed by json2GachaUserCardData.
	/// </summary>
	public List<GachaUserCardData> openUserCardList = new List<GachaUserCardData>();

	/// <summary>
	/// Both lists are appended to, not cleared, so parsing a second response into the same instance
	/// adds to the earlier entries; without boxInfo every box field keeps its default.
	/// </summary>
	public override void json2Data( JSONObject jsonObject )
	{
		if( jsonObject.HasField( BOX_INFO_KEY ) )
		{
			JSONObject boxInfoJsonObj = jsonObject.GetField( BOX_INFO_KEY );
			boxId = getJsonIntField( boxInfoJsonObj, BOX_ID, 0 );
			titleImg = getJsonStrField( boxInfoJsonObj, TITLE_IMG );
			cost = getJsonIntField( boxInfoJsonObj, COST, 0 );
			point = getJsonIntField( boxInfoJsonObj, POINT, 0 );
			pointName = convertJSONUnicode2UTF8( getJsonStrField(boxInfoJsonObj, POINT_NAME ) );
			pointUnit = convertJSONUnicode2UTF8( getJsonStrField(boxInfoJsonObj, POINT_UNIT ) );
			token = getJsonStrField( boxInfoJsonObj, TOKEN );
			ruleTitle = convertJSONUnicode2UTF8( getJsonStrField(boxInfoJsonObj, RULE_TITLE ) );
			ruleUrl = convertJSONUnicode2UTF8( getJsonStrField(boxInfoJsonObj, RULE_URL ) );
			cardSpace = getJsonIntField(boxInfoJsonObj, CARD_SPACE, 0);
			bgAssetName = getJsonStrField( boxInfoJsonObj, ASSET_BG );
			bgAssetVersion = getJsonIntField( boxInfoJsonObj, ASSET_BG_VERSION, 0 );
			efBgAssetName = getJsonStrField( boxInfoJsonObj, ASSET_EFFECT_BG );
			efBgAssetVersion = getJsonIntField( boxInfoJsonObj, ASSET_EFFECT_BG_VERSION, 0 );
			efDoorAssetName = getJsonStrField( boxInfoJsonObj, ASSET_EFFECT_DOOR );
			efDoorAssetVersion = getJsonIntField( boxInfoJsonObj, ASSET_EFFECT_DOOR_VERSION, 0 );
			efLightAssetName = getJsonStrField( boxInfoJsonObj, ASSET_EFFECT_LIGHT );
			efLightAssetVersion = getJsonIntField( boxInfoJsonObj, ASSET_EFFECT_LIGHT_VERSION, 0 );
			efNormalLightAssetName = getJsonStrField( boxInfoJsonObj, ASSET_EFFECT_NORMAL_LIGHT );
			efNormalLightAssetVersion = getJsonIntField( boxInfoJsonObj, ASSET_EFFECT_NORMAL_LIGHT_VERSION, 0 );
			// Only 1 gives true; any other value, or a missing key read as 0, gives false.
			isLast = getJsonIntField( boxInfoJsonObj, LAST_PLAY, 0 ) == 1 ? true : false;

			// bgmId, introId and introLength stay 0 when bgm or its intro block is absent.
			if ( boxInfoJsonObj.HasField( BGM ) )
			{
				JSONObject bgmJsonObj = boxInfoJsonObj.GetField( BGM );
				bgmId = getJsonIntField( bgmJsonObj, BGM_ID, 0 );
				if ( bgmJsonObj.HasField( BGM_INTRO ) )
				{
					JSONObject introJsonObj = bgmJsonObj.GetField( BGM_INTRO );
					introId = getJsonIntField( introJsonObj, BGM_INTRO_ID, 0 );
					introLength = getJsonFloatField( introJsonObj, BGM_INTRO_LENGTH, 0 );
				}
			}
		}

		// 結果を読み込み
		if ( jsonObject.HasField( ITEM_INFO ) )
		{
			ArrayList ja = jsonObject.GetField( ITEM_INFO ).list;
			foreach( JSONObject jsonObj in ja )
			{
				ItemInfo itemInfo = new ItemInfo();

				// Each field is set only when its key is present, so a missing efType keeps
				// ItemInfo's default of 1 rather than the 0 fallback passed to getJsonIntField.
				if ( jsonObj.HasField( CARD ) )
				{
					CardData cardData = new CardData();
					cardData.json2CardDataWithId( jsonObj.GetField( CARD ) );
					itemInfo.cardData = cardData;
				}
				if ( jsonObj.HasField( OPENED ) )
				{
					itemInfo.isOpened = getJsonIntField(jsonObj, OPENED, 0) == 1 ? true : false ;
				}

				if (jsonObj.HasField(EFFECT_TYPE))
				{
					itemInfo.effectType = getJsonIntField(jsonObj, EFFECT_TYPE, 0);
				}
				
				if ( jsonObj.HasField( DETAIL_URL ) )
				{
					itemInfo.detailUrl = getJsonStrField( jsonObj, DETAIL_URL );
				}

				// Every element adds an entry, even one without a card, so the list matches the
				// array length.
				itemInfoList.Add(itemInfo);
			}
		}

		if ( jsonObject.HasField( OPEN_USER_CARD ) )
		{
			ArrayList ja = jsonObject.GetField( OPEN_USER_CARD ).list;
			foreach( JSONObject jsonObj in ja )
			{
				GachaUserCardData gachaUserCardData = new GachaUserCardData();
				gachaUserCardData.json2GachaUserCardData( jsonObj );
				gachaUserCardData.printCardData();
				openUserCardList.Add(gachaUserCardData);
			}
		}
	}

	// 必要なデータが入ってるかチェック
	public override bool validateData()
	{
		// Returns true only when boxId is nonzero and timeId is non-empty; json2Data never assigns
		// timeId, so it must be set on the instance before this passes.
		if( boxId == 0 || string.IsNullOrEmpty( timeId ) )
		{
			return false;
		}
		return true;
	}

	// 現在のポイントからくじ引きを何回できるかを計算
	public int CalcPullNumber()
	{
		// openedCount counts items whose isOpened is false, and the result is the smallest of that
		// count, MAX_PRIZE_BOX_COUNT and point / cost, which is integer division. Example: 15
		// unopened items, 250 points, cost 100 give min(min(15, 10), 2) = 2.
		int openedCount = 0;
		for ( int i = 0; i < itemInfoList.Count; i++ )
		{
			if ( !itemInfoList[ i ].isOpened )
			{
				++openedCount;
			}
		}

		// 開けてないアイテム個数/くじを開けた回数/所持ポイントで足りるくじ回数で一番少ない回数が残回数
		return Mathf.Min( Mathf.Min( openedCount, MAX_PRIZE_BOX_COUNT ), Mathf.FloorToInt( point / cost ) );
	}

	// このくじの中身が空か
	public bool IsEmptyBox()
	{
		// True when no item is unopened, which includes an empty itemInfoList.
		int max = 0;
		for( int i = 0; i < itemInfoList.Count; i++ )
		{
			if ( !itemInfoList[ i ].isOpened )
			{
				++max;
			}
		}

		return ( max == 0 );
	}

	// くじで取れるアイテム情報
	public class ItemInfo
	{
		/// <summary>
		/// cardData stays null when the element has no card key.
		/// </summary>
		public CardData cardData = null;
		public bool isOpened = false;
		public int effectType = 1;
		public string detailUrl = string.Empty;
	}
}
