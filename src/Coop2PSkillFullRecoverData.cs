/*
 * Full-recovery skill settings: recovery type, attribute and amount, a status bit field, a
 * resurrect value and an attribute flag, with FLAG_HEAL_ALL_ATTR defined as 1.
 */
using System;


/// <summary>
/// 100%HP.
/// </summary>
[Serializable]
public class Coop2PSkillFullRecoverData : Coop2PSkillDataBase
{
    public const int FLAG_HEAL_ALL_ATTR = 1;
    public RaidSkillData.SkillType recoverParamType;
    public int recoverAttr;
    public int recoverParam;
    public int statusBitFlag;
    public int resurrectParam;
	public int recoverAttrFlag;
}
