/*
 * Turns the card's special skill parameters, plus any awakening bonus, into a guard value and turn
 * count when the skill is built, then hands them to the deck manager as a buff when the skill
 * fires.
 */
using UnityEngine;

/// <summary>
/// 特殊スキル：状態異常耐性
/// </summary>
class SpecialSkill_Guard : SpecialSkill_Recover
{
	private int m_guardValue;
	private SkillData m_awakeAddSkill;
	private int m_guardTurn = 1;
	
	public SpecialSkill_Guard(Card card) : base(card)
	{
		this.m_awakeAddSkill = this._card.CalcSpecialSkillParamUp(SkillData.Type.Guard);
		if (this._card.param.spSkillData.paramType == SkillData.PARAM_PERCENT)
		{
			// Percent-type values are clamped to 0–100, e.g. 90 + 20 gives 100.
			this.m_guardValue = Mathf.Clamp(this.SSParam + this.m_awakeAddSkill.param, 0, 100);
		}
		else
		{
			this.m_guardValue = Mathf.Max(this.SSParam + this.m_awakeAddSkill.param, 0);
		}
		// At least one turn.
		this.m_guardTurn = Mathf.Max(this.SSParam3 + this.m_awakeAddSkill.param3, 1);
	}
	
	
	protected override void OnAction()
	{
		this.EndAction();
		
		//状態異常の汎用バフ
		SkillData spSkillData = this._card.param.spSkillData;
		// The attribute bit comes from the skill data on each action, while value and turns are
		// fixed at construction.
		EL_Singleton<DeckManager>.GetInstance().SetupSpecialGuard(spSkillData.MakeAttributeBit(), this.m_guardValue, spSkillData.paramType, this.SSParam2, this.m_guardTurn);
	}
}
