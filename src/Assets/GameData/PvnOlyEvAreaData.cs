/*
 * Describes one area of the event map parsed from JSON: id, name, rule fields, map coordinates and
 * icon, plus a nested PersonalScore and up to three Reward entries. json2Data fills the scalar
 * fields first, then hands the "psnlInfo" object to the existing personal instance and builds one
 * Reward per "reward" array element. PersonalScore and Reward read only their own keys, and both
 * always validate true, as does the area.
 */
using System;
using System.Collections;

[Serializable]
public class PvnOlyEvAreaData : AbstractData
{
	/// <summary>エリアID</summary>
	public int id = 0;
	/// <summary>エリア名</summary>
	public string name = string.Empty;
	/// <summary>評価式</summary>
	public int rule = 0;
	/// <summary>評価値</summary>
	public int ruleValue = 0;
	/// <summary>評価式名</summary>
	public string ruleName = string.Empty;
	/// <summary>個人情報</summary>
	public PersonalScore personal = new PersonalScore();
	/// <summary>報酬情報</summary>
	public Reward[] rewards = new Reward[3];
	/// <summary>X座標</summary>
	public int x = 0;
	/// <summary>Y座標</summary>
	public int y = 0;
	public string iconImage;
    
	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id");
		name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		rule = getJsonIntField(jsonObject, "rule");
		// The short keys "rValue" and "rName" feed ruleValue and ruleName.
		ruleValue = getJsonIntField(jsonObject, "rValue");
		ruleName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "rName"));

		x = getJsonIntField(jsonObject, "x");
		y = getJsonIntField(jsonObject, "y");
		iconImage = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "iconImg"));

		// personal is created when the field is initialized, so if "psnlInfo" is absent it keeps
		// its default values or those from an earlier parse.
		if (jsonObject.HasField("psnlInfo"))
			personal.json2Data(jsonObject.GetField("psnlInfo"));
        
		if (jsonObject.HasField("reward")) {
			ArrayList datas = jsonObject.GetField("reward").list;
			// Element i of "reward" fills slot i of the three-slot rewards array, so the JSON
			// order decides the slot; slots without an element stay null or keep a Reward from an
			// earlier parse.
			for (int i = 0; i < datas.Count; i++) {
				JSONObject o = (JSONObject)datas[i];
				Reward r = new Reward();
				r.json2Data(o);
				// Reward.validateData always returns true, so every parsed element is stored.
				if (r.validateData()) {
					this.rewards[ i ] = r;	
				}
			}
		}
	}
    
	public void printData()
	{
	}
    
	public override bool validateData()
	{
		return true;
	}
    
	[Serializable]
	public class PersonalScore : AbstractData
	{
		/// <summary>順位</summary>
		public int order;
		/// <summary>累積スコア</summary>
		public int point;

		public override void json2Data(JSONObject jsonObject)
		{
			order = getJsonIntField(jsonObject, "order");
			point = getJsonIntField(jsonObject, "pt");
		}

		public override bool validateData()
		{
			return true;
		}
	}

	[Serializable]
	public class Reward : AbstractData
	{
		public int rank;
		public int eventPoint;

		public override void json2Data(JSONObject jsonObject)
		{
			rank = getJsonIntField(jsonObject, "rank");
			eventPoint = getJsonIntField(jsonObject, "evntPt");
		}

		public override bool validateData()
		{
			return true;
		}
	}
}
