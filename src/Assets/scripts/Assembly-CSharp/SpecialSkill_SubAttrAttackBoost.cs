/// <summary>
/// Sub-attribute attack boost. Self-targeted skills play the attack-up effect on the caster; other
/// targets draw the inherited heal lines. Action then runs Func_Basis through m_func and m_state.
/// OnAction adds the param and param3 bonuses from CalcSpecialSkillParamUp to SSParam and SSParam3.
/// It sends these, SSParam2, SSParam4 and the attribute mask (passed twice) to DeckManager for the
/// caster, the single chosen target, or the party. The local sSParam2 holds SSParam3 and sSParam3
/// holds SSParam2.
/// </summary>
internal class SpecialSkill_SubAttrAttackBoost : SpecialSkill_AttackBoost
{
	public SpecialSkill_SubAttrAttackBoost(Card card) : base(card)
	{
	}

	protected override void SetupHealLine()
	{
		SkillData spSkillData = _card.param.spSkillData;
		if (spSkillData.target == 0)
		{
			_card.AttackUpEffectOnCardChara();
		}
		else
		{
			base.SetupHealLine();
		}
		m_func = Function.Basis;
		m_state = 1;
	}

	protected override bool Action()
	{
		switch (m_func)
		{
		case Function.Basis:
			return Func_Basis();
		}
		return false;
	}

	protected override void OnAction()
	{
		EndAction();
		DeckManager instance = EL_Singleton<DeckManager>.GetInstance();
		QuizManager instance2 = EL_Singleton<QuizManager>.GetInstance();
		SkillData spSkillData = _card.param.spSkillData;
		int attr_bit = MakeAttributeBit();
		int paramType = spSkillData.paramType;
		int sSParam = SSParam;
		int sSParam2 = SSParam3;
		int sSParam3 = SSParam2;
		int sSParam4 = SSParam4;
		SkillData skillData = _card.CalcSpecialSkillParamUp(SkillData.Type.SubAttrAttackBoost);
		sSParam += skillData.param;
		sSParam2 += skillData.param3;
		if (spSkillData.target == 0)
		{
			instance.SetupSpecialSubAttrAttackBoost(_card, attr_bit, sSParam3, sSParam, sSParam4, paramType, attr_bit, sSParam2);
		}
		else if (SkillData.IsTargetPartyMemberSingle(spSkillData.target) && instance2 != null)
		{
			instance.SetupSpecialSubAttrAttackBoost(instance2.GetSkillSingleTarget(), attr_bit, sSParam3, sSParam, sSParam4, paramType, attr_bit, sSParam2);
		}
		else
		{
			instance.SetupSpecialSubAttrAttackBoost(attr_bit, sSParam3, sSParam, sSParam4, paramType, attr_bit, sSParam2);
		}
	}
}
