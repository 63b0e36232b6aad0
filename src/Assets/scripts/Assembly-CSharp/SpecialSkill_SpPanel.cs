/*
 * Attribute-change skill that uses its own ball-hit callback name and otherwise defers to the
 * base.
 */
using UnityEngine;

internal class SpecialSkill_SpPanel : SpecialSkill_ChangeAttr
{
	public SpecialSkill_SpPanel(Card card) : base(card)
	{
		ballHitCallBack = "OnSpecialSkillBallHitSpPanel";
	}

	protected override void SetupAction()
	{
		base.SetupAction();
	}

	protected override bool Action()
	{
		return base.Action();
	}
}
