using System;
using System.Collections.Generic;

//-------------------------------------------------------------------
// EX覚醒の援護キャラ(ExAwakeSupporter)のデータ.
// UserExAwakeInfo の各スキルが同じものを参照する.
//-------------------------------------------------------------------
[Serializable]
public class ExAwakeSupporterData : AbstractData
{
	private const string KEY_ID = "id";
	private const string KEY_NAME = "name";
	private const string KEY_SUMMON_CONDITION = "summonCondition";
	private const string KEY_EX_SKILL = "exSkill";
	private const string KEY_PANEL_ASSET_NAME = "panelAssetName";
	private const string KEY_PANEL_CHANGE_EFFECT_ASSET_NAME = "panelChangeEffectAssetName";
	private const string KEY_QUIZ_EFFECT_ASSET_NAME = "quizEffectAssetName";
	private const string KEY_IMAGE_ASSET_NAME = "imageAssetName";
	private const string KEY_CURRENT_SUCCESS_COUNT = "currentSuccessCount";
	private const string KEY_DEPEND_QUIZ_ID = "dependQuizId";

	private int m_id = 0;
	private string m_name = string.Empty;
	private string m_summonCondition = string.Empty;

	//!< 発動するスキルと発動条件.
	public ExAwakeSupporterSkillData exSkillData = null;

	//!< 条件を満たした回数(ゲージ).
	public XorInt currentSuccessCount = 0;

	//!< パネルを出した問題のID(-1: なし). 中断復帰でパネルを戻すのに使う.
	public int dependQuizId = -1;

	//!< アセット名.
	public string panelAssetName = string.Empty;
	public string panelChangeEffectAssetName = string.Empty;
	public string quizEffectAssetName = string.Empty;
	public string imageAssetName = string.Empty;

	public int Id {
		get { return m_id; }
		set { m_id = value; }
	}

	public string Name {
		get { return m_name; }
		set { m_name = value; }
	}

	//!< 召喚条件の説明.
	public string SummonCondition {
		get { return m_summonCondition; }
		set { m_summonCondition = value; }
	}

	//!< スキル発動に要る成功数.
	public int RequireSuccessCount {
		get { return exSkillData == null ? 0 : exSkillData.requireSuccessCount; }
	}

	public ExAwakeSupporterData() {}

	public override void json2Data(JSONObject jsonObject)
	{
		if (jsonObject == null) {
			return;
		}
		m_id = getJsonIntField(jsonObject, KEY_ID, 0);
		if (jsonObject.HasField(KEY_NAME)) {
			m_name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_NAME));
		}
		if (jsonObject.HasField(KEY_SUMMON_CONDITION)) {
			m_summonCondition = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_SUMMON_CONDITION), true);
		}
		if (jsonObject.HasField(KEY_PANEL_ASSET_NAME)) {
			panelAssetName = getJsonStrField(jsonObject, KEY_PANEL_ASSET_NAME);
		}
		if (jsonObject.HasField(KEY_PANEL_CHANGE_EFFECT_ASSET_NAME)) {
			panelChangeEffectAssetName = getJsonStrField(jsonObject, KEY_PANEL_CHANGE_EFFECT_ASSET_NAME);
		}
		if (jsonObject.HasField(KEY_QUIZ_EFFECT_ASSET_NAME)) {
			quizEffectAssetName = getJsonStrField(jsonObject, KEY_QUIZ_EFFECT_ASSET_NAME);
		}
		if (jsonObject.HasField(KEY_IMAGE_ASSET_NAME)) {
			imageAssetName = getJsonStrField(jsonObject, KEY_IMAGE_ASSET_NAME);
		}
		currentSuccessCount = getJsonIntField(jsonObject, KEY_CURRENT_SUCCESS_COUNT, 0);
		dependQuizId = getJsonIntField(jsonObject, KEY_DEPEND_QUIZ_ID, -1);

		exSkillData = null;
		if (jsonObject.HasField(KEY_EX_SKILL)) {
			exSkillData = new ExAwakeSupporterSkillData();
			exSkillData.json2Data(jsonObject.GetField(KEY_EX_SKILL));
		}
	}

	public override bool validateData()
	{
		return m_id > 0;
	}
}


//-------------------------------------------------------------------
// 援護キャラのスキル: 発動条件(conditionDataList)をすべて満たすと
// 成功数が1増え, requireSuccessCount に達すると actionSkillDataList の
// スキルを順に発動する.
//-------------------------------------------------------------------
[Serializable]
public class ExAwakeSupporterSkillData : AbstractData
{
	private const string KEY_REQUIRE_SUCCESS_COUNT = "requireSuccessCount";
	private const string KEY_CUT_IN_ASSET_NAME = "cutInAssetName";
	private const string KEY_ACTION_SKILL_ASSET_NAME = "actionSkillAssetName";
	private const string KEY_ACTION_SKILLS = "actionSkills";
	private const string KEY_CONDITIONS = "conditions";

	public int requireSuccessCount = 1;
	public string cutInAssetName = string.Empty;
	public string actionSkillAssetName = string.Empty;
	public List<SkillData> actionSkillDataList = new List<SkillData>();
	public List<ExAwakeSupporterConditionData> conditionDataList = new List<ExAwakeSupporterConditionData>();

	/// <summary>
	/// 種類の発動条件を探す.
	/// 1: 同色パネルの消去数, 3: カードのHP割合, 6: 受けたダメージの属性, 7: つながりの減少数.
	/// </summary>
	public ExAwakeSupporterConditionData GetCondationDataByType(int type)
	{
		if (conditionDataList == null) {
			return null;
		}
		for (int i = 0, max = conditionDataList.Count; i < max; i++) {
			var data = conditionDataList[i];
			if (data != null && data.type == type) {
				return data;
			}
		}
		return null;
	}

	public override void json2Data(JSONObject jsonObject)
	{
		if (jsonObject == null) {
			return;
		}
		requireSuccessCount = getJsonIntField(jsonObject, KEY_REQUIRE_SUCCESS_COUNT, 1);
		if (jsonObject.HasField(KEY_CUT_IN_ASSET_NAME)) {
			cutInAssetName = getJsonStrField(jsonObject, KEY_CUT_IN_ASSET_NAME);
		}
		if (jsonObject.HasField(KEY_ACTION_SKILL_ASSET_NAME)) {
			actionSkillAssetName = getJsonStrField(jsonObject, KEY_ACTION_SKILL_ASSET_NAME);
		}

		actionSkillDataList = new List<SkillData>();
		JSONObject skills = jsonObject.HasField(KEY_ACTION_SKILLS) ? jsonObject.GetField(KEY_ACTION_SKILLS) : null;
		if (skills != null && skills.list != null) {
			foreach (JSONObject skillJson in skills.list) {
				SkillData skill = new SkillData();
				skill.json2Skill(skillJson);
				actionSkillDataList.Add(skill);
			}
		}

		conditionDataList = new List<ExAwakeSupporterConditionData>();
		JSONObject conditions = jsonObject.HasField(KEY_CONDITIONS) ? jsonObject.GetField(KEY_CONDITIONS) : null;
		if (conditions != null && conditions.list != null) {
			foreach (JSONObject condJson in conditions.list) {
				var cond = new ExAwakeSupporterConditionData();
				cond.json2Data(condJson);
				conditionDataList.Add(cond);
			}
		}
	}

	public override bool validateData()
	{
		return actionSkillDataList != null;
	}
}


//-------------------------------------------------------------------
// 援護キャラのスキルの発動条件ひとつ.
//-------------------------------------------------------------------
[Serializable]
public class ExAwakeSupporterConditionData : AbstractData
{
	private const string KEY_TYPE = "type";
	private const string KEY_VALUES = "values";

	public int type = 0;
	public List<int> valueList = new List<int>();

	//!< このターンで条件を満たしたか.
	public bool isSuccessed = false;

	public int GetValueByIndex(int index)
	{
		if (valueList == null || index < 0 || index >= valueList.Count) {
			return 0;
		}
		return valueList[index];
	}

	public override void json2Data(JSONObject jsonObject)
	{
		if (jsonObject == null) {
			return;
		}
		type = getJsonIntField(jsonObject, KEY_TYPE, 0);
		valueList = new List<int>();
		JSONObject values = jsonObject.HasField(KEY_VALUES) ? jsonObject.GetField(KEY_VALUES) : null;
		if (values != null && values.list != null) {
			foreach (JSONObject v in values.list) {
				valueList.Add((int)v.n);
			}
		}
		isSuccessed = false;
	}

	public override bool validateData()
	{
		return type > 0;
	}
}
