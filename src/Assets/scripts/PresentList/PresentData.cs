using UnityEngine;

/// <summary>
/// プレゼント1件 (presentList の "PresentList")
/// </summary>
public class PresentData : AbstractData
{
	/// <summary>
	/// プレゼントのシャウト(スタンプ)
	/// </summary>
	public class ShoutData
	{
		public int id;
		public string name = string.Empty;
		public string image = string.Empty;
	}

	public long id;
	public int type;							// Consts.PRESENT_TYPE
	public string typeValue = string.Empty;		// 数 (種類によっては文字)
	public string text = string.Empty;			// メッセージ
	public CardData card;
	public ShoutData shout;

	public override void json2Data(JSONObject jsonObject)
	{
		json2Present(jsonObject);
	}

	public void json2Present(JSONObject jsonObject)
	{
		id = getJsonLongField(jsonObject, "id", 0);
		type = getJsonIntField(jsonObject, "type", 0);
		// typeValue が数値で上がってくることもある
		typeValue = getJsonStrField(jsonObject, "typeValue");
		text = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "text"), true);

		card = null;
		if (jsonObject.HasField("card"))
		{
			card = new CardData();
			card.json2CardData(jsonObject.GetField("card"));
			card.plusStatus = getJsonIntField(jsonObject, "plus", 0);
		}

		shout = null;
		if (jsonObject.HasField("shout"))
		{
			JSONObject shoutJson = jsonObject.GetField("shout");
			shout = new ShoutData();
			shout.id = getJsonIntField(shoutJson, "id", 0);
			shout.name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(shoutJson, "name"));
			shout.image = getJsonStrField(shoutJson, "image");
		}
	}

	public void printPresent()
	{
		Debug.Log("PresentData id:" + id + " type:" + type + " typeValue:" + typeValue);
	}

	public override bool validateData()
	{
		if (type == (int)Consts.PRESENT_TYPE.CARD)
		{
			return card != null;
		}
		if (type == (int)Consts.PRESENT_TYPE.STAMP)
		{
			return shout != null;
		}
		return type != (int)Consts.PRESENT_TYPE.NONE;
	}
}
