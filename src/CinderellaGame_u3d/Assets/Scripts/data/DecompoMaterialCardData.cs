/*
 * Extends material card data with a name and race read from the card's short JSON keys after the
 * base fields are parsed.
 */
using UnityEngine;

//--------------------------------------
// サポートアイテム分解用カードデータ
//--------------------------------------
public class DecompoMaterialCardData : MaterialCardData
{
	public int race;
	public string name;

	public override void json2Data(JSONObject jsonObject)
	{
		base.json2Data(jsonObject);

		if (jsonObject == null) return;

		name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, CardData.SHORT_KEY_NAME), false);
		race = jsonObject.GetInt(CardData.SHORT_KEY_RACE, 0);
	}
}
