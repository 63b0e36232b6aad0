/*
 * Field buff skill values: the skill, four attack-related integers and a user card ID.
 */
using System;

[Serializable]
public class Coop2PSkillFieldBuffData : Coop2PSkillDataBase
{
    public SkillData skillData;
    public int FLDAttackValue = 0;
    public int FLDAttackUpValue;
    public int FLDAttackAwakeUpRate;
    public int FLDAttackAwakeUpValue;
	
	public long userCardID;			//ID

}
