/*
 * Holds one reserve card's id, name, image asset names and two tap-voice asset names. They are
 * filled either from a JSON object by json2Data or from an existing CardData by creatyDummyData.
 * Loaded textures are kept in iconTexture and bigTexture, and ReleaseAllTexture destroys them.
 * IsHaveVoice reports whether either voice slot holds a name.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReserveCardData : AbstractData
{
	public const string CARD_DATA_ARRAY = "cardDataArray";
	public const string CARD_ID = "ag";
	public const string RESERVECARD_NAME = "b";
	public const string RESERVECARD_SMALLIMG = "ab";
	public const string RESERVECARD_BIGIMG = "ae";
	public const string TAPVOICEASSET_1 = "tapVoiceAsset";
	public const string TAPVOICEASSET_2 = "tapVoiceAsset_2";

    public int cardID = 0;
	public Texture2D iconTexture;
	public Texture2D bigTexture;
	public string name = string.Empty;
	public string reserveCardDataSmallImg = string.Empty;
	public string reserveCardDataBigImg = string.Empty;
	/// <summary>
	/// Keyed by the two TAPVOICEASSET constants. json2Data always writes both keys, while
	/// creatyDummyData writes them only when the card has voice data, so the dictionary can stay
	/// empty.
	/// </summary>
	public Dictionary<string, string> voice = new Dictionary<string, string>();

	public override void json2Data(JSONObject jsonObj)
	{
		cardID = getJsonIntField(jsonObj, "ag", 0);
		name = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, "b"));
		reserveCardDataSmallImg = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, "ab"));
		reserveCardDataBigImg = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, "ae"));
		string voice_o2 = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, "tapVoiceAsset"));
		voice["tapVoiceAsset"] = voice_o2;
		string voice_p2 = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, "tapVoiceAsset_2"));
		voice["tapVoiceAsset_2"] = voice_p2;
    }
	public bool IsHaveVoice()
	{
		// An empty dictionary means neither source filled it, and checking this first keeps the
		// indexer below from throwing KeyNotFoundException.
		if (voice.Count <= 0)
		{
			return false;
		}
		if (string.IsNullOrEmpty(voice[TAPVOICEASSET_1]) && string.IsNullOrEmpty(voice[TAPVOICEASSET_2]))
		{
			return false;
		}
		return true;
	}
    public override bool validateData()
	{
        return true;
    }
    
    public void ReleaseAllTexture()
    {
		Utils.DestroyTexture(ref iconTexture);
		Utils.DestroyTexture(ref bigTexture);
    }

	public void creatyDummyData(CardData cardData)
	{
		cardID = cardData.cardId;
		reserveCardDataSmallImg = cardData.smallImg;
		reserveCardDataBigImg = cardData.bigImg;
		name = cardData.name;
		if (cardData.voice != null)
		{
			voice["tapVoiceAsset"] = cardData.voice["o"];
			voice["tapVoiceAsset_2"] = cardData.voice["p"];
		}
	}
}
