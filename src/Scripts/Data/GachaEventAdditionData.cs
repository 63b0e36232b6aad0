using System.Collections.Generic;

/// <summary>
/// イベントガチャの追加情報 (BGM、背景、カードごとの演出)
/// </summary>
public class GachaEventAdditionData : AbstractData
{
	public int bgmID;
	public int introBgmID;
	public float introBgmLength;
	public string titleBG = string.Empty;
	public List<GachaCardAdditionData> cardAdditionDataList = new List<GachaCardAdditionData>();

	public override void json2Data(JSONObject jsonObject)
	{
		bgmID = getJsonIntField(jsonObject, "bgmId", 0);
		introBgmID = getJsonIntField(jsonObject, "introBgmId", -1);
		introBgmLength = getJsonFloatField(jsonObject, "introBgmLen", 0f);
		titleBG = getJsonStrField(jsonObject, "titleBg");
		cardAdditionDataList = getJsonListField<GachaCardAdditionData>(jsonObject, "cards");
	}

	public GachaCardAdditionData GetEventGachaCardAdditionDataByID(int cardId)
	{
		return cardAdditionDataList.Find(data => data.cardId == cardId);
	}

	public override bool validateData()
	{
		return true;
	}
}

/// <summary>
/// ガチャのカードごとの演出 (キャラ画像とボイス)
/// </summary>
public class GachaCardAdditionData : AbstractData
{
	public int cardId;
	public string charaImg = string.Empty;
	public List<string> voiceList = new List<string>();

	public override void json2Data(JSONObject jsonObject)
	{
		cardId = getJsonIntField(jsonObject, "cardId", 0);
		charaImg = getJsonStrField(jsonObject, "charaImg");
		voiceList = new List<string>();
		if (jsonObject.HasField("voices"))
		{
			voiceList.AddRange(jsonObject.GetStringArray("voices", true));
		}
	}

	public override bool validateData()
	{
		return cardId > 0;
	}
}
