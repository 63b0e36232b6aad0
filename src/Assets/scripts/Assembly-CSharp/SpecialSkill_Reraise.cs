/*
 * Reraise and the revive turn count are applied to the caster, a single chosen party member, or
 * every party member matching the skill's attributes.
 */
using UnityEngine;

internal class SpecialSkill_Reraise : SpecialSkill_Recover
{
	private int m_reraiseHpValue;

	private int m_reraiseTurn = 1;

	private SkillData m_awakeAddSkill;

	public SpecialSkill_Reraise(Card card) : base(card)
	{
		m_awakeAddSkill = _card.CalcSpecialSkillParamUp(SkillData.Type.Reraise);
		if (_card.param.spSkillData.paramType == SkillData.PARAM_PERCENT)
		{
			// Percent values are clamped to 0–100, so an SSParam of 80 plus an awake bonus of 30
			// yields 100. Flat values only have a floor of 0.
			m_reraiseHpValue = Mathf.Clamp(SSParam + m_awakeAddSkill.param, 0, 100);
		}
		else
		{
			m_reraiseHpValue = Mathf.Max(SSParam + m_awakeAddSkill.param, 0);
		}
		// The turn count is never below 1, so a total of 0 still grants one turn.
		m_reraiseTurn = Mathf.Max(SSParam2 + m_awakeAddSkill.param2, 1);
	}

	protected override void SetupHealLine()
	{
		SkillData spSkillData = _card.param.spSkillData;
		// Target 0 means the caster itself, so only the caster's own effect plays and no heal
		// lines are drawn.
		if (spSkillData.target == 0)
		{
			_card.ReraiseEffectOnCardChara();
		}
		else
		{
			base.SetupHealLine();
		}
	}

	protected override void OnAction()
	{
		EndAction();
		DeckManager instance = EL_Singleton<DeckManager>.GetInstance();
		SkillData spSkillData = _card.param.spSkillData;
		if (spSkillData.target == 0)
		{
			instance.SetupSpecialReraise(_card, m_reraiseHpValue, spSkillData.paramType, spSkillData.MakeAttributeBit(), m_reraiseTurn);
		}
		else if (SkillData.IsTargetPartyMemberSingle(spSkillData.target) && EL_Singleton<QuizManager>.GetInstance() != null)
		{
			instance.SetupSpecialReraise(EL_Singleton<QuizManager>.I.GetSkillSingleTarget(), m_reraiseHpValue, spSkillData.paramType, spSkillData.MakeAttributeBit(), m_reraiseTurn);
		}
		else
		{
			instance.SetupSpecialReraiseParty(spSkillData.MakeAttributeBit(), m_reraiseHpValue, spSkillData.paramType, m_reraiseTurn);
		}
	}
}
