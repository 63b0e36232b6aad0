/*
 * Collects a reward's exp, money, crystal, friend points, cards, clear count and dialog text from
 * JSON. Scalar fields are set only when their key is present, so absent keys leave the previous
 * values.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class RewardData : AbstractData
{
	public int exp;

	public int money;

	public int crystal;

	public bool isExistClearPresent;

	public int clearNum;

	public string dialogMessage = string.Empty;

	public int friendPoint;

	public ArrayList cardDataList = new ArrayList();

	public ArrayList treasureList = new ArrayList();

	public RewardData()
	{
	}

	public virtual void jsonToReward(JSONObject jsonObject)
	{
		if (jsonObject.HasField("exp"))
		{
			this.exp = base.getJsonIntField(jsonObject, "exp", 0);
		}
		if (jsonObject.HasField("money"))
		{
			this.money = base.getJsonIntField(jsonObject, "money", 0);
		}
		if (jsonObject.HasField("crystal"))
		{
			this.crystal = base.getJsonIntField(jsonObject, "crystal", 0);
		}
		if (jsonObject.HasField("friendPoint"))
		{
			this.friendPoint = getJsonIntField(jsonObject, "friendPoint", 0);
		}
		if (jsonObject.HasField("card"))
		{
			ArrayList list = jsonObject.GetField("card").list;
			for (int i = 0; i < list.Count; i++)
			{
				CardData cardData = new CardData();
				JSONObject jSONObject = (JSONObject)list[i];
				// Entries that print as null are skipped, and cards failing validateData are
				// dropped.
				if (!(jSONObject.print() == "null"))
				{
					cardData.json2CardDataWithId(jSONObject);
					if (cardData.validateData())
					{
						this.cardDataList.Add(cardData);
						// treasureList gets one false per kept card, so both lists stay
						// index-aligned.
						this.treasureList.Add(false);
					}
				}
			}
		}
		if (jsonObject.HasField("cleartotal"))
		{
			this.clearNum = base.getJsonIntField(jsonObject, "cleartotal", 0);
		}
		if (jsonObject.HasField("clearPresent"))
		{
			this.isExistClearPresent = base.getJsonBoolField(jsonObject, "clearPresent", false);
		}
		// The key is read as spelled here, dialogMassage. ReplaceReturnCodeToLocal is applied only
		// when the converted text is not empty.
		this.dialogMessage = AbstractData.convertJSONUnicode2UTF8(base.getJsonStrField(jsonObject, "dialogMassage"));
		if (!string.IsNullOrEmpty(this.dialogMessage))
		{
			this.dialogMessage = Utils.ReplaceReturnCodeToLocal(this.dialogMessage);
		}
	}

	public override bool validateData()
	{
		return true;
	}

	public virtual void printReward()
	{
	}
}
