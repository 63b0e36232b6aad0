/*
 * Turns one JSON object into the public fields of an event top screen and then rewrites the image
 * names it read into relative PNG paths under event folders. json2Data reads every key first,
 * applies a fallback for nextPoint that only the reward-image design type uses, and calls
 * completeImagePath last so the path rewrite sees the final strings. The four texture fields are
 * not set while parsing, and Release destroys whatever they hold and sets them to null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActScoreEventTop : AbstractData
{

	public const string TOP_BANNER_IMG = "backBannerImg";
	public const string CLASS_ICON = "classIcn";
	public const string CURRENT_POINT = "crrntPt";
	public const string CURRENT_SUB_POINT = "crrntSubPt";
	public const string NEXT_PT = "nextClassPt";
	public const string RULE_URL = "ruleUrl";
	public const string RULE_TITLE = "ruleTitle";
	public const string DESIGN_TYPE_KEY = "designType";
	public const string SHOPID = "pStoreId";
	public const string SHOP_BUTTON_IMG = "pStoreIcn";
	public const string ITEM_NAME = "itemName";
	public const string ITEM_TYPE = "itemType";
	public const string GALLERY_BUTTON_IMG = "glyIcn";
	public const string TICKET_COUNT = "ticket";

	private static readonly string KEY_REWARD_ITEM = "psnlRwd";
	private static readonly string KEY_REWARD_NEXT_POINT = "nextPt";
	private static readonly string KEY_CURRENT_FLOOR = "crrntFlr";
	private static readonly string KEY_EFFECT_ASSET = "effAstName";
	private static readonly string KEY_EFFECT_ASSET_VER = "effAstVer";
	private static readonly string KEY_AVATAR_DATA_LIST = "avatar";
	private static readonly string KEY_EXIST_ITEM_STATUS = "extItemStatus";
    private static readonly string KEY_IS_OPEN_REWARD_INFO = "isOpen";

	public int currentPoint = 0;
	public int currentSubPoint = 0;
	public int nextPoint = 0;
	public int designType = 0;
	public string topBannerImgPath = string.Empty;
	public string classIconImgPath = string.Empty;
	public string ruleUrl = string.Empty;
	public string ruleTitle = string.Empty;
	public int shopID = 0;
	public string shopButtonImgPath = string.Empty;
	public string itemName = string.Empty;
	public int itemType = -1;
	public UnityEngine.Texture2D topBannerTexture = null;
	public UnityEngine.Texture2D classIconTexture = null;
	public UnityEngine.Texture2D itemShopButtonTexture = null;
	public string galleryButtonImageName = null;
	public UnityEngine.Texture2D galleryButtonImageTexture = null;
	public int ticketCount;
	public DefenceDamageRankingData.RewardData rewardData = null; // パーソナルアイテム報酬
	public int nextRewardPoint = 0;
	public TowerDungeonData towerdungeonData = new TowerDungeonData(); // 降臨カマクラ
	public string effectAssetName = string.Empty; // エフェクトアセットファイル名
	public int effectAssetVer = 0; // エフェクトアセットファイルバージョン
	public List<AvatarData> avatarDataList = null; // アバターデータ

	public string existItemStatus = string.Empty;	// 入手可能なアイテムのステータス
	public bool isOpenRewardInfo = false;	// 報酬ポップアップを開く
	
	/// <summary>
	/// The integer values match the designType field, which stays an int and is compared against
	/// these members through an int cast.
	/// </summary>
	public enum DESIGN_TYPE{
		DESIGN_TYPE_NORMAL 			= 0,
		DESIGN_TYPE_I 				= 1,
		DESIGN_TYPE_SHOP 			= 2,
		DESIGN_TYPE_TANABATA 		= 3,
		DESIGN_TYPE_GALLERY 		= 4,
		DESIGN_TYPE_IDOLCATS2 		= 5,
		DESIGN_TYPE_TOWERDUNGEON 	= 6,
		DESIGN_TYPE_REWARD_IMAGE 	= 7,	// 報酬画像タイプ
		DESIGN_TYPE_RELOADED2		= 8,	// リロード2タイプ
		DESIGN_TYPE_CPC				= 9,	// CPC広告タイプ
        DESIGN_TYPE_ESTRELLA3       = 10,   // イベントデザインタイプ
	};

	/// <summary>
	/// Each field is overwritten from the JSON on every call, so parsing into an existing instance
	/// replaces its earlier values rather than merging with them.
	/// </summary>
	public override void json2Data( JSONObject jsonObj )
	{
		topBannerImgPath  = convertJSONUnicode2UTF8( getJsonStrField( jsonObj, TOP_BANNER_IMG ));
		classIconImgPath  = convertJSONUnicode2UTF8( getJsonStrField( jsonObj, CLASS_ICON ));
		currentPoint = getJsonIntField( jsonObj, CURRENT_POINT, 0 );
		currentSubPoint = getJsonIntField( jsonObj, CURRENT_SUB_POINT, 0 );
		nextPoint = getJsonIntField( jsonObj, NEXT_PT, 0 );	// リロードイベント玉溜まり状況表示用
		ruleUrl = convertJSONUnicode2UTF8( getJsonStrField( jsonObj, RULE_URL ));
		ruleTitle = convertJSONUnicode2UTF8( getJsonStrField( jsonObj, RULE_TITLE ));
		designType = getJsonIntField( jsonObj, DESIGN_TYPE_KEY, 0 );
		shopButtonImgPath = convertJSONUnicode2UTF8( getJsonStrField( jsonObj, SHOP_BUTTON_IMG ));
		shopID = getJsonIntField( jsonObj, SHOPID, 0 );
		itemName = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, ITEM_NAME));
		// A missing key leaves itemType at -1 rather than 0, so that case stays distinct from a
		// real type of 0.
		itemType = getJsonIntField(jsonObj, ITEM_TYPE, -1);
		galleryButtonImageName = convertJSONUnicode2UTF8( getJsonStrField(jsonObj, GALLERY_BUTTON_IMG));
		// Unlike the other integer fields, a missing ticket key yields -1 rather than 0.
		ticketCount = jsonObj.GetInt(TICKET_COUNT, -1);
		
		rewardData = jsonObj.GetData<DefenceDamageRankingData.RewardData>(KEY_REWARD_ITEM);
		nextRewardPoint = jsonObj.GetInt(KEY_REWARD_NEXT_POINT, 0);
		// This replaces the instance created by the field initializer with whatever GetData
		// returns for this key.
		towerdungeonData = jsonObj.GetData<TowerDungeonData>(KEY_CURRENT_FLOOR);
		effectAssetName = jsonObj.GetString(KEY_EFFECT_ASSET, string.Empty);
		effectAssetVer = jsonObj.GetInt(KEY_EFFECT_ASSET_VER, 0);
		// Only design type 7 uses the reward next-point as a fallback, and only when NEXT_PT is
		// absent and the reward key is present; for example, JSON with nextPt 500 and no
		// nextClassPt sets both nextPoint and nextRewardPoint to 500.
		if( designType == ((int)DESIGN_TYPE.DESIGN_TYPE_REWARD_IMAGE) ){
			if(!jsonObj.HasField(NEXT_PT) && jsonObj.HasField(KEY_REWARD_NEXT_POINT)){
				nextPoint = getJsonIntField( jsonObj, KEY_REWARD_NEXT_POINT, 0 );
			}
		}
		avatarDataList = AvatarData.jsonList2AvatarList(jsonObj, KEY_AVATAR_DATA_LIST);

		existItemStatus = jsonObj.GetString(KEY_EXIST_ITEM_STATUS, string.Empty);
        // Only a value of exactly 1 counts as open, so 0, 2 or a missing key all give false.
        isOpenRewardInfo = jsonObj.GetInt(KEY_IS_OPEN_REWARD_INFO, 0) == 1;

		// This must stay after every string path is read, because it rewrites those fields in
		// place.
		completeImagePath();
	}
	
	public void DebugDump()
	{
	}
	
	/// <summary>
	/// Always reports the parsed data as valid and does not inspect any field.
	/// </summary>
	public override bool validateData() 
	{
		return true;
	}

	private void completeImagePath()
	{
		// The banner is prefixed even when its name is empty, so "abc" becomes
		// "event/questListTop/abc.png".
		topBannerImgPath = string.Format("event/questListTop/{0}.png", topBannerImgPath);
		// The other three names are prefixed only when they are non-empty, so an image that is
		// absent does not get a path.
		if (!string.IsNullOrEmpty(classIconImgPath))
		{
			classIconImgPath = string.Format("event/class/{0}.png", classIconImgPath);
		}

		if( ! System.String.IsNullOrEmpty( shopButtonImgPath ))
		{
			shopButtonImgPath = string.Format("event/questListTop/{0}.png", shopButtonImgPath);
		}

		if(!string.IsNullOrEmpty(galleryButtonImageName)){
			galleryButtonImageName = string.Format("event/questListTop/{0}.png", galleryButtonImageName);
		}
	}	


	/// <summary>
	/// Each texture is passed by ref to Utils.DestroyTexture, and the explicit null assignment
	/// afterwards guarantees the field is cleared whatever that helper does.
	/// </summary>
	public virtual void Release()
	{
		Utils.DestroyTexture(ref topBannerTexture);
		topBannerTexture = null;
		Utils.DestroyTexture(ref classIconTexture);
		classIconTexture = null;
		Utils.DestroyTexture(ref itemShopButtonTexture);
		itemShopButtonTexture = null;
		Utils.DestroyTexture (ref galleryButtonImageTexture);
		galleryButtonImageTexture = null;
	}
}
