/*
 * Extends quest parsing for event dungeons. After the base fields are read, it adds a win count, a
 * converted subtitle and a required rating, and each defaults to 0 or empty when missing.
 */
using UnityEngine;

public class QuestDataForEventDungeon : QuestData
{

	private const string KEY_PVN_WIN = "pvnWin";

	public string subTitle;
	public int pvnWin;

	public override void json2Data(JSONObject jsonObject)
	{
		base.json2Data(jsonObject);

		this.pvnWin = base.getJsonIntField(jsonObject, QuestDataForEventDungeon.KEY_PVN_WIN, 0);
		this.subTitle				= AbstractData.convertJSONUnicode2UTF8WithoutEncoding(base.getJsonStrField(jsonObject, "subTitle"), false);
		this.requiredRating			= base.getJsonIntField(jsonObject, "requiredRating", 0);
	}

	/// <summary>
	/// QuestIdの値をセットする。
	/// </summary>
	/// <param name="jsonObject"></param>
	public override void setId(JSONObject jsonObject)
	{
		// This does not call the base version, so only qdi sets id4StepGen here, and it defaults
		// to 0.
		this.id4StepGen = base.getJsonIntField(jsonObject, "qdi", 0);
	}
	
	public override void printQuest ()
	{
		base.printQuest ();
	}

}
