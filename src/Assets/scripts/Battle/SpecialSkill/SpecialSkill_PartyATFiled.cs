/*
 * Party attack field skill: target 0 plays the effect on, and sets up the field for, only its own
 * card. Other targets use the base heal lines and pass the skill's attribute mask.
 */
using UnityEngine;

class SpecialSkill_PartyATFiled : SpecialSkill_Recover
{
	public SpecialSkill_PartyATFiled(Card card) : base(card)
	{

	}

	protected override void SetupHealLine()
	{
		SkillData data = _card.param.spSkillData;
		if (0 == data.target)
		{
			_card.PartyATFiledEffect(SSParam);
		}
		else
		{
			base.SetupHealLine();
		}
	}

	protected override void OnAction()
	{
		EndAction();

		SkillData param = _card.CalcSpecialSkillParamUp(SkillData.Type.PartyATFiled);
		// Effect and seal rates add the card's bonus and clamp at 0, e.g. 30 + (-40) gives 0; the
		// debuff ratio gets no bonus.
		int effectRate = Mathf.Max(SSParam + param.param, 0);
		int debuffRatio = SSParam2;
		int gheelSealRatio = Mathf.Max(SSParam3 + param.param3, 0);
		if (_card.param.spSkillData.target == 0)
		{
			EL_Singleton<DeckManager>.GetInstance().SetupSpecialPartyATFiled(_card, effectRate, _card.param.spSkillData.paramType, debuffRatio, gheelSealRatio);
		}
		else
		{
			EL_Singleton<DeckManager>.GetInstance().SetupSpecialPartyATFiled(MakeAttributeBit(), effectRate, _card.param.spSkillData.paramType, debuffRatio, gheelSealRatio);
		}
	}
}
