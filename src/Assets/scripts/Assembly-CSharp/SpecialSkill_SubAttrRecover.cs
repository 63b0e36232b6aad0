/// <summary>
/// Sub-attribute recovery. It adds the CalcSpecialSkillParamUp bonuses to SSParam and SSParam3 and
/// heals the whole party through SubAttrPartyRecover with SSParam2 and the attribute mask. Unlike
/// the base, it does not skip amounts of zero or less.
/// </summary>
public class SpecialSkill_SubAttrRecover : SpecialSkill_Recover
{
	public SpecialSkill_SubAttrRecover(Card card) : base(card)
	{
	}

	protected override void OnApplyParams()
	{
		int num = SSParam;
		int sSParam = SSParam2;
		int num2 = SSParam3;
		SkillData skillData = _card.CalcSpecialSkillParamUp(SkillData.Type.SubAttrRecover);
		num += skillData.param;
		num2 += skillData.param3;
		EL_Singleton<DeckManager>.GetInstance().SubAttrPartyRecover(_card.param.spSkillData.paramType, num, num2, MakeAttributeBit(), sSParam, true);
		if (_card.healFlash != null)
		{
			_card.healFlash.transform.parent = _card.CardCharaBig.gameObject.transform;
			_card.healFlash.SetActive(true);
		}
	}
}
