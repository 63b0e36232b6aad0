/*
 * Display info for one card: name, attributes, rarity, icon type and two skill slots that start
 * null.
 */
using System;

[Serializable]
public class Coop2PUserCardInfoData
{
	public string cardName;
	public int cardAttr;
	public int cardSubAttr;
	public int cardRare;
	public int flashIconType;
	public Coop2PUserCardSkillInfoDta[] cardSkills = new Coop2PUserCardSkillInfoDta[2];
}
