/*
 * Attribute-change skill that only swaps the ball-hit callback name.
 */
using UnityEngine;

internal class SpecialSkill_Shuffle : SpecialSkill_ChangeAttr
{
	public SpecialSkill_Shuffle(Card card) : base(card)
	{
		ballHitCallBack = "OnSpecialSkilBallHitShuffle";
	}
}
