/*
 * Skill data with an array of indexes to remove and one attribute value.
 */
using System;


[Serializable]
public class Coop2PSkillAnswerData : Coop2PSkillDataBase
{

	public int[] removeIndexes;
    public int attr;
}
