/*
 * Skill type and asset version for one card skill.
 */
using System;

[Serializable]
public class Coop2PUserCardSkillInfoDta
{
	public int skillType;
	public int assetVer;
}
