using System.Collections.Generic;

/// <summary>
/// EX覚醒の情報 (クエストステップの "UserExtAwake")
/// </summary>
public class UserExAwakeInfo : AbstractData
{
	/// <summary>
	/// EX覚醒のスキル1つ
	/// </summary>
	public class UserExAwakeSkill
	{
		public int id;
		public SkillData awakeSkill;
		//!< 援護キャラ(全てのスキルが同じものを参照する)
		public ExAwakeSupporterData exAwakeSupporter;
	}

	public List<UserExAwakeSkill> userExAwakeSkillList = new List<UserExAwakeSkill>();

	public override void json2Data(JSONObject jsonObject)
	{
		userExAwakeSkillList = new List<UserExAwakeSkill>();
		if (jsonObject == null || !jsonObject.HasField("skills"))
		{
			return;
		}
		ExAwakeSupporterData exAwakeSupporter = null;
		if (jsonObject.HasField("exAwakeSupporter"))
		{
			exAwakeSupporter = new ExAwakeSupporterData();
			exAwakeSupporter.json2Data(jsonObject.GetField("exAwakeSupporter"));
		}
		foreach (JSONObject skillJson in jsonObject.GetField("skills").list)
		{
			UserExAwakeSkill skill = new UserExAwakeSkill();
			skill.id = getJsonIntField(skillJson, "id", 0);
			skill.awakeSkill = new SkillData();
			skill.awakeSkill.json2Skill(skillJson);
			skill.exAwakeSupporter = exAwakeSupporter;
			userExAwakeSkillList.Add(skill);
		}
	}

	public override bool validateData()
	{
		return true;
	}
}
