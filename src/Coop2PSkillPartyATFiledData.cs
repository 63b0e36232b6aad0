/*
 * Skill data type that carries only a SkillData and has no logic.
 */
using System;

[Serializable]
public class Coop2PSkillPartyATFiledData : Coop2PSkillDataBase
{
    public SkillData skillData;
}
