/*
 * Support attack skill data: the skill and its per-enemy damage list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Coop2PSkillSupportAttackData : Coop2PSkillDataBase
{
	public SkillData skillData;
    public List<Coop2PDamageSimulator.Damage> damages;
}
