/*
 * Status recovery skill data: parameter type, attribute, amount and a status bit field.
 */
using System;

[Serializable]
public class Coop2PSkillRecoverStatusData : Coop2PSkillDataBase
{
    public RaidSkillData.SkillType recoverParamType;
    public int recoverAttr;
    public int recoverParam;
    public int statusBitFlag;
}
