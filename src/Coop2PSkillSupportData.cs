/*
 * Skill data type that carries only a SkillData.
 */
using System;

[Serializable]
public class Coop2PSkillSupportData : Coop2PSkillDataBase
{
    public SkillData skillData;
}
