/*
 * Skill data pairing a SkillData with a list of int targets that starts empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Coop2PSkillEnemyStatusData : Coop2PSkillDataBase
{
    public SkillData skillData;
    public List<int> targets = new List<int>();
}
