/*
 * Reuses the change-attribute skill, changing only the ball-hit callback name.
 */
using UnityEngine;

/// <summary>
/// 属性シャッフルスキル
/// </summary>
class SpecialSkill_AttrShuffle : SpecialSkill_ChangeAttr {

	public SpecialSkill_AttrShuffle(Card card) : base(card) {
		// Assigned after the base constructor runs, so it replaces any base value.
		ballHitCallBack = "OnSpecialSkilBallHitAttrShuffle";
	}
}
