/*
 * Holds one grab bag gacha entry parsed from server JSON: its crystal cost, button and dialog
 * image paths, an optional first-play asset with its follow-up dialog, a token and a shop item.
 * json2Data reads every field from the keys below, decodes the text and turns bare image names
 * into full paths. The Is… methods and validateData answer from those fields, so they depend on
 * json2Data having run. validateData needs both a valid shop item and a non-empty token.
 */
using UnityEngine;

public class GrabBagGachaData : AbstractData
{

    #region 変数
    /// <summary>
    /// Button images are expanded with this pattern, so a name "bag01" becomes
    /// "gacha/button/bag01.png"; the dialog image uses the title pattern below instead.
    /// </summary>
    private const string GACHA_IMG_PREFIX = "gacha/button/{0}.png";
	private const string GACHA_TITLE_IMG_PREFIX = "gacha/title/{0}.png";

	private const string KEY_GACHA_COST_CRYSTAL    = "costCrystal";
	private const string KEY_GACHA_EXE_BUTTON_IMG  = "exeBtnImg";
	private const string KEY_GACHA_EXE_COVER_IMG   = "exeBtnCoverImg";
	private const string KEY_FIRST_LOAD_ASSET_ID   = "cpFirstLoadAstId";
	private const string KEY_FIRST_LOAD_ASSET_NAME = "cpFirstLoadAst";
	private const string KEY_FIRST_LOAD_ASSET_VER  = "cpFirstLoadAstVer";
	private const string KEY_FIRST_LOAD_DIALOG_MSG = "dBody";
	private const string KEY_FIRST_LOAD_DIALOG_TITLE = "dTitle";
	private const string KEY_TOKEN			       = "evTok";
	private const string KEY_SHOPITEM		       = "shpItem";
	private const string KEY_GACHA_DIALOG_IMG      = "dTitleLogo";

	public int costCrystal;
	public string gachaButtonImageName;
	public string gachaButtonCoverImageName;
	
	public int firstPlayAssetId;
	public string firstPlayAssetName;
	public int firstPlayAssetVer;
	
	public string afterAssetDialogMsg;
	public string afterAssetDialogTitle;

	public string token;
	public PurchaseItemData purchaseItemData;
	public string gachaDialogImg;
    #endregion

    #region パブリックメソッド

    public override void json2Data(JSONObject jsonObject) {

		this.costCrystal = jsonObject.GetInt(KEY_GACHA_COST_CRYSTAL, 0);
		this.gachaButtonImageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_GACHA_EXE_BUTTON_IMG), false);
		// The prefix is added after decoding, so the stored value is either a full path or stays
		// null or empty when the decoded name is.
		completeImagePrefix(ref this.gachaButtonImageName);
		this.gachaButtonCoverImageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_GACHA_EXE_COVER_IMG), false);
		completeImagePrefix(ref this.gachaButtonCoverImageName);
		
		this.gachaDialogImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_GACHA_DIALOG_IMG), false);
		completeTitleImagePrefix(ref this.gachaDialogImg);

		this.firstPlayAssetId = jsonObject.GetInt(KEY_FIRST_LOAD_ASSET_ID, 0);
		this.firstPlayAssetName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_FIRST_LOAD_ASSET_NAME), false);
		this.firstPlayAssetVer = jsonObject.GetInt(KEY_FIRST_LOAD_ASSET_VER, 0);
		this.afterAssetDialogMsg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_FIRST_LOAD_DIALOG_MSG), false);
		
		// Return codes are only replaced in a non-empty message, and IsExistDialogMsg treats an
		// empty one as no dialog.
		if(!string.IsNullOrEmpty(this.afterAssetDialogMsg))
			this.afterAssetDialogMsg = Utils.ReplaceReturnCodeToLocal(this.afterAssetDialogMsg);

		this.afterAssetDialogTitle = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_FIRST_LOAD_DIALOG_TITLE), false);	
		if(!string.IsNullOrEmpty(this.afterAssetDialogTitle))
			this.afterAssetDialogTitle = Utils.ReplaceReturnCodeToLocal(this.afterAssetDialogTitle);

		this.token = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_TOKEN), false);

		// Without the shop item key, purchaseItemData stays null, and then IsPurchased and
		// validateData both return false.
		if( jsonObject.HasField(KEY_SHOPITEM) )
		{
			JSONObject shopObj = jsonObject.GetField(KEY_SHOPITEM);
			this.purchaseItemData = new PurchaseItemData();
			this.purchaseItemData.json2Data(shopObj);
		}
	}

	/// <summary>
	/// Counts as purchased only when the shop item passes validateDataAllowFree and its
	/// tax-inclusive price is exactly 0; any other price gives false.
	/// </summary>
	public bool IsPurchased()
	{
		if( this.purchaseItemData == null || !this.purchaseItemData.validateDataAllowFree() )
			return false;

		if( this.purchaseItemData.priceIncludeTax == 0 )
		{
			return true;
		}
			
		return false;
	}

	public override bool validateData() {
		if( this.purchaseItemData == null || !this.purchaseItemData.validateDataAllowFree() )
			return false;

		if( string.IsNullOrEmpty(this.token) )
			return false;

		return true;
	}
	
	private void completeImagePrefix(ref string targetString)
	{
		if(string.IsNullOrEmpty(targetString))
			return;
		
		targetString = string.Format(GACHA_IMG_PREFIX, targetString);
	}

	private void completeTitleImagePrefix(ref string targetString)
	{
		if(string.IsNullOrEmpty(targetString))
			return;
		
		targetString = string.Format(GACHA_TITLE_IMG_PREFIX, targetString);
	}
	
	/// <summary>
	/// The first-play asset exists only when the name is non-empty and both id and version are at
	/// least 1; for example, id 3 with version 0 gives false.
	/// </summary>
	public bool IsExistAsset()
	{
		if(string.IsNullOrEmpty(this.firstPlayAssetName))
			return false;
		if(this.firstPlayAssetId < 1)
			return false;
		if(this.firstPlayAssetVer < 1 )
			return false;
		
		return true;
	}
	
	public bool IsExistDialogMsg()
	{
		if(string.IsNullOrEmpty(this.afterAssetDialogMsg))
			return false;
		
		return true;
	}

	/// <summary>
	/// Forcing the price to 0 makes IsPurchased depend only on validateDataAllowFree.
	/// </summary>
	public void MakeDummyData()
	{
		this.purchaseItemData.priceIncludeTax = 0;
	}
    #endregion
}
