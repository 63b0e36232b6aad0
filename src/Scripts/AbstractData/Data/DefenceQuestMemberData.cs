/*
 * Holds one defence-battle player's card id, image name and attribute parsed from JSON; Json2Data
 * does not fill the image texture, which starts null.
 */
using UnityEngine;

/**
 * 防衛戦のプレイヤー情報.
 */
public class DefenceQuestMemberData : AbstractData
{
	public Texture2D image = null;		// 上画面に表示するアイコンのテクスチャ
	public int cardID;
	public string imageName;
	public int cardAttr;

	public DefenceQuestMemberData()
	{
	}

	public void Json2Data( JSONObject jsonObject )
	{
		cardID = getJsonIntField(jsonObject, "cardId", 0);
		imageName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "img"), false);
		cardAttr = getJsonIntField(jsonObject, "attr", 0);
	}

	public void PrintData()
	{
	}

	public override bool validateData()
	{
		return true;
	}
}
