using System.Collections.Generic;
#if !(NETFX_CORE || ENABLE_IL2CPP)

//---------------------------------------
// デッキ保存用 (LSDefines) とゲームのデータの変換
//---------------------------------------
public static class LSUserDeckDataManager
{
	public static LSSkillData ConvertSkillDataToLS(SkillData skill)
	{
		if (skill == null)
		{
			return null;
		}

		LSSkillData ls = new LSSkillData();
		ls.id = skill.id;
		ls.name = skill.name;
		ls.type = skill.type;
		ls.target = skill.target;
		ls.fire = skill.fire;
		ls.water = skill.water;
		ls.thunder = skill.thunder;
		ls.dark = skill.dark;
		ls.light = skill.light;
		ls.paramType = skill.paramType;
		ls.param = skill.param;
		ls.param2 = skill.param2;
		ls.param3 = skill.param3;
		ls.param4 = skill.param4;
		ls.param5 = skill.param5;
		ls.param6 = skill.param6;
		ls.param7 = skill.param7;
		ls.paramSub = skill.paramSub;
		ls.paramSub2 = skill.paramSub2;
		ls.paramSub3 = skill.paramSub3;
		ls.paramSub4 = skill.paramSub4;
		ls.paramSub5 = skill.paramSub5;
		ls.paramSub6 = skill.paramSub6;
		ls.paramExt = skill.paramExt;
		ls.paramExt2 = skill.paramExt2;
		ls.paramExt3 = skill.paramExt3;
		ls.paramExt4 = skill.paramExt4;
		ls.paramExt5 = skill.paramExt5;
		ls.paramExt6 = skill.paramExt6;
		ls.throughType = skill.throughType;
		ls.throughTypeSub = skill.throughTypeSub;
		ls.throughTypeExt = skill.throughTypeExt;
		ls.chargeTurn = skill.chargeTurn;
		ls.chargeTurnSub = skill.chargeTurnSub;
		ls.chargeTurnExt = skill.chargeTurnExt;
		ls.chargeTarget = skill.chargeTarget;
		ls.absorptionRatio = skill.absorptionRatio;
		ls.comboNum = skill.comboNum;
		ls.timing = skill.timing;
		ls.condition = skill.condition;
		ls.conditionParam = skill.conditionParam;
		ls.conditionParam2 = skill.conditionParam2;
		ls.conditionParam3 = skill.conditionParam3;
		ls.text = skill.text;
		ls.cost = skill.cost;
		ls.m_isUniqueSkill = skill.m_isUniqueSkill;
		ls.astVerId = skill.astVerId;
		ls.minVersion = skill.minVersion;
		ls.breedsText = skill.breedsText;
		ls.targetSkillTypesText = skill.targetSkillTypesText;
		return ls;
	}

	public static SkillData ConvertLSSkillDataToSkillData(LSSkillData ls)
	{
		if (ls == null)
		{
			return null;
		}

		SkillData skill = new SkillData();
		skill.id = ls.id;
		skill.name = ls.name;
		skill.type = ls.type;
		skill.target = ls.target;
		skill.fire = ls.fire;
		skill.water = ls.water;
		skill.thunder = ls.thunder;
		skill.dark = ls.dark;
		skill.light = ls.light;
		skill.paramType = ls.paramType;
		skill.param = ls.param;
		skill.param2 = ls.param2;
		skill.param3 = ls.param3;
		skill.param4 = ls.param4;
		skill.param5 = ls.param5;
		skill.param6 = ls.param6;
		skill.param7 = ls.param7;
		skill.paramSub = ls.paramSub;
		skill.paramSub2 = ls.paramSub2;
		skill.paramSub3 = ls.paramSub3;
		skill.paramSub4 = ls.paramSub4;
		skill.paramSub5 = ls.paramSub5;
		skill.paramSub6 = ls.paramSub6;
		skill.paramExt = ls.paramExt;
		skill.paramExt2 = ls.paramExt2;
		skill.paramExt3 = ls.paramExt3;
		skill.paramExt4 = ls.paramExt4;
		skill.paramExt5 = ls.paramExt5;
		skill.paramExt6 = ls.paramExt6;
		skill.throughType = ls.throughType;
		skill.throughTypeSub = ls.throughTypeSub;
		skill.throughTypeExt = ls.throughTypeExt;
		skill.chargeTurn = ls.chargeTurn;
		skill.chargeTurnSub = ls.chargeTurnSub;
		skill.chargeTurnExt = ls.chargeTurnExt;
		skill.chargeTarget = ls.chargeTarget;
		skill.absorptionRatio = ls.absorptionRatio;
		skill.comboNum = ls.comboNum;
		skill.timing = ls.timing;
		skill.condition = ls.condition;
		skill.conditionParam = ls.conditionParam;
		skill.conditionParam2 = ls.conditionParam2;
		skill.conditionParam3 = ls.conditionParam3;
		skill.text = ls.text;
		skill.cost = ls.cost;
		skill.m_isUniqueSkill = ls.m_isUniqueSkill;
		skill.astVerId = ls.astVerId;
		skill.minVersion = ls.minVersion;
		skill.MakeBreedList(ls.breedsText);
		skill.MakeTargetSkillTypeArray(ls.targetSkillTypesText);
		return skill;
	}
}
#endif
