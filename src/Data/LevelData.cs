/*
 * Holds one row of level data parsed from JSON. json2Data copies the level, the experience and the
 * three add-prefixed values field by field through the base helpers; validateData accepts every
 * instance and printData does nothing.
 */
using UnityEngine;

/// <summary>
/// レベルデータ
/// </summary>
public class LevelData:AbstractData{

	public int 	lv;
	public int 	exp;

	public int 	addBaseAction;
	public int 	addDeckCostMax;
	public int 	addFollowMax;

	public LevelData(){

	}

	public override void json2Data (JSONObject jsonObject)
	{
		lv 				= getJsonIntField(jsonObject,"lv");
		exp 			= getJsonIntField(jsonObject,"exp");

		addBaseAction 	= getJsonIntField(jsonObject,"addBaseAction");
		addDeckCostMax	= getJsonIntField(jsonObject,"addDeckCostMax");
		addFollowMax	= getJsonIntField(jsonObject,"addFollowMax");
	}

	public void printData(){
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
