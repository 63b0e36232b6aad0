/*
 * Holds one skill entry read from JSON: json2Data copies the id, the name and detail text, the
 * turn count, the opening level and the open flag into public fields, and validateData accepts any
 * result.
 */
using UnityEngine;

public class EVELCLItemSkillData : AbstractData {

	public const string EVELCLITEM_SKILL_ID		  = "skillId";
	public const string EVELCLITEM_SKILL_NAME 		= "skillName";
	public const string EVELCLITEM_SKILL_DIRECTIONS = "skillDetail";
	public const string EVELCLITEM_SKILL_TURN		= "skillTurn";
	public const string EVELCLITEM_SKILL_IS_OPEN	= "skillIsOpen";
	public const string EVELCLITEM_SKILL_OPEN_LV	= "skillOpenLv";

	public int skillId;
	public string eveSkillName = string.Empty;
	public string eveSkillDirctions = string.Empty;
	public int eveSkilllv;
	public int eveSkillTurn;
	public int eveSkillOpenLv;
	public bool eveSkillIsOpen;

	public EVELCLItemSkillData()
	{

	}

	/// <summary>
	/// The defaults passed here are 0 for numbers and false for the open flag. Both text fields go
	/// through convertJSONUnicode2UTF8 before they are stored.
	/// </summary>
	public override void json2Data(JSONObject jsonObj)
	{
		this.skillId = getJsonIntField(jsonObj, EVELCLITEM_SKILL_ID, 0);
		this.eveSkillName = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EVELCLITEM_SKILL_NAME));
		this.eveSkillDirctions = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, EVELCLITEM_SKILL_DIRECTIONS));
		this.eveSkillTurn = getJsonIntField(jsonObj, EVELCLITEM_SKILL_TURN, 0);
		this.eveSkillOpenLv  = getJsonIntField(jsonObj, EVELCLITEM_SKILL_OPEN_LV, 0);
		this.eveSkillIsOpen = getJsonBoolField(jsonObj, EVELCLITEM_SKILL_IS_OPEN, false);

	}

	public override bool validateData()
	{
		return true;
	}
	
}
