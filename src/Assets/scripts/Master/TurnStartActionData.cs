/*
 * Parses turn-start data: panel and deck effect asset names with their versions, a damage ratio, a
 * flag from "toL", buff entries and replacement card image paths. When the card list is present,
 * parsing immediately starts an image request for every path, and the textures land in
 * ChangeCardImg through OnImagesByPathComplete. Buffs and card paths are appended to the lists
 * created at field initialization.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class of turn start action data.
/// ターン開始アクションデータ.
/// </summary>
public class TurnStartActionData : AbstractData
{
	#region Inner Class

	/// <summary>
	/// Change card info.
	/// </summary>
	public class ChangeCardInfo : AbstractData
	{
		/// <summary>
		/// Paths are read as raw strings under the short keys below and resolved later through
		/// Cards.GetImagePath.
		/// </summary>
		public string smallImgPath = string.Empty;
		public string bigImgPath = string.Empty;

		public static string SMALLIMG = "ab";
		public static string BIGIMG = "ae";

		/// <summary>
		/// Chack valid.
		/// </summary>
		/// <returns></returns>
		public override bool validateData()
		{
			return true;	// no chack.
		}

		/// <summary>
		/// Analyzing json sentence.
		/// </summary>
		/// <param name="jsonObj"></param>
		public override void json2Data(JSONObject jsonObj)
		{
			smallImgPath = jsonObj.GetString(SMALLIMG, string.Empty);
			bigImgPath = jsonObj.GetString(BIGIMG, string.Empty);
		}
	};

	/// <summary>
	/// Slot offsets within each card's pair of URLs; MAX is the pair size, 2.
	/// </summary>
	private enum CardImgSize
	{
		SMALL,
		BIG,
		MAX,
	}

	#endregion

	#region FieldKey

	private const string DECK_EFFECT_ASSET_NAME = "deckEfctAstName";
	private const string DECK_EFFECT_ASSET_VERSION = "deckEfctAstVer";
	private const string PANEL_EFFECT_ASSET_NAME = "pnlEfctAstName";
	private const string PANEL_EFFECT_ASSET_VERSION = "pnlEfctAstVer";
	private const string CHANGE_CARDS_LIST = "changeImg";
	private const string AS_DAMAGERATE = "asAtkRatio";		// 自動攻撃おすすめの比率.
	private const string TO_L = "toL";
	private const string BUFFS = "buff";

	#endregion

	public int panelEffectAssetVar;
	public int cardEffectAssetVar;
	public int asDamageRate;
	public bool ssFull;
	/// <summary>
	/// Set only by the image request callback, so it stays null until that callback runs.
	/// </summary>
	public Texture2D[] ChangeCardImg;

	public List<BuffInfo> buffs = new List<BuffInfo>();

	public bool isChangeResume = false;
	public bool isAct = false;

	public string panelEffectAssetName = string.Empty;
	public string cardEffectAssetName = string.Empty;
	public List<ChangeCardInfo> ChangeCardPaths = new List<ChangeCardInfo>();

	public Dictionary<long, int> ChangeCardImgDic = new Dictionary<long, int>();

	/// <summary>
	/// Constructor.
	/// </summary>
	public TurnStartActionData()
	{
	}

	/// <summary>
	/// Chack valid.
	/// </summary>
	/// <returns></returns>
	public override bool validateData()
	{
		return true;	// no chack.
	}

	/// <summary>
	/// Gets the change card image.
	/// </summary>
	public void GetChangeCardImgs()
	{
		var count = ChangeCardPaths.Count;
		// URLs are interleaved per card: slot i*2 holds the small image and slot i*2+1 the big
		// one. For 3 cards the array has 6 entries, and card 1's big image sits at index 3.
		var urls = new string[count * (int)CardImgSize.MAX];

		for (var i = 0; i < count; ++i)
		{
			urls[i * (int)CardImgSize.MAX + (int)CardImgSize.SMALL] = Cards.GetImagePath (ChangeCardPaths[i].smallImgPath);
			urls[i * (int)CardImgSize.MAX + (int)CardImgSize.BIG] = Cards.GetImagePath (ChangeCardPaths[i].bigImgPath);
		}

		
		// Results arrive only through OnImagesByPathComplete, which stores the whole texture array
		// as received.
		NetworkRequestManager.GetInstance().requestImagesByPath(urls, OnImagesByPathComplete);
	}
	
	/// <summary>
	/// Raises the images by path complete event.
	/// </summary>
	/// <param name="result">Result Value</param>
	/// <param name="textureArray">Target maneege asset type</param>
	private void OnImagesByPathComplete(int result, Texture2D[] textureArray) {
		if (0 > result)
		{
		}
		ChangeCardImg = textureArray;
	}

	/// <summary>
	/// Analyzing json sentence.
	/// </summary>
	/// <param name="jsonObj"></param>
	public override void json2Data(JSONObject jsonObj)
	{
		// Each version is read only when its asset name key exists, so a version sent without a
		// name is ignored and the field keeps its current value.
		if (jsonObj.HasField(TurnStartActionData.PANEL_EFFECT_ASSET_NAME))
		{
			panelEffectAssetName = jsonObj.GetString(TurnStartActionData.PANEL_EFFECT_ASSET_NAME, string.Empty);
			panelEffectAssetVar = jsonObj.GetInt(TurnStartActionData.PANEL_EFFECT_ASSET_VERSION, 0);
		}
		if (jsonObj.HasField(TurnStartActionData.DECK_EFFECT_ASSET_NAME))
		{
			cardEffectAssetName = jsonObj.GetString(TurnStartActionData.DECK_EFFECT_ASSET_NAME, string.Empty);
			cardEffectAssetVar = jsonObj.GetInt(TurnStartActionData.DECK_EFFECT_ASSET_VERSION, 0);
		}
		if (jsonObj.HasField(AS_DAMAGERATE))
		{
			asDamageRate = jsonObj.GetInt(AS_DAMAGERATE, 0);
		}
		if (jsonObj.HasField(TurnStartActionData.TO_L))
		{
			// Only the value 1 sets ssFull; any other number sets it false, and a missing key
			// leaves it unchanged.
			ssFull = (jsonObj.GetInt(TurnStartActionData.TO_L, 0) == 1) ? true : false;
		}
		if (jsonObj.HasField(TurnStartActionData.BUFFS))
		{
			var buff = jsonObj.GetField(TurnStartActionData.BUFFS);
			// GetJsonListCount returns 0 when the field's list is null, so the loop is skipped
			// instead of throwing.
			var count = GetJsonListCount(buff);
			for (var i = 0; i < count; ++i)
			{
				var buffInfo = new BuffInfo();
				buffInfo.json2Data(buff[i]);
				buffs.Add(buffInfo);
			}
		}

		if (jsonObj.HasField(TurnStartActionData.CHANGE_CARDS_LIST))
		{
			var changeCardsInfo = jsonObj.GetField(TurnStartActionData.CHANGE_CARDS_LIST);
			var count = GetJsonListCount(changeCardsInfo);
			for (var i = 0; i < count; ++i)
			{
				var cardInfo = new ChangeCardInfo();
				cardInfo.json2Data(changeCardsInfo[i]);
				ChangeCardPaths.Add(cardInfo);
			}
			// The request starts as soon as the paths are in, even for an empty list, which then
			// requests zero URLs.
			GetChangeCardImgs ();
		}
	}

	/// <summary>
	/// Gets the json list count.
	/// </summary>
	/// <returns>The json list count.</returns>
	/// <param name="json">Json.</param>
	private int GetJsonListCount(JSONObject json)
	{
		var list = json.list;

		return (null != list)? list.Count : 0;
	}
}
