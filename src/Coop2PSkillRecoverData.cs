/*
 * Skill data with one recovery attribute and one recovery amount.
 */
using System;

[Serializable]
public class Coop2PSkillRecoverData : Coop2PSkillDataBase
{
    public int recoverAttr;
    public int recoverParam;
}
