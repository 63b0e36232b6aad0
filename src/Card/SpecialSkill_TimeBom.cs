/*
 * Time-bomb skill built on the effective-attack skill, declaring only three zero-valued timing
 * constants.
 */
using UnityEngine;

public partial class Card : Character {

	/// <summary>
	/// スキル：タイムボム.
	/// </summary>
	private partial class SpecialSkill_TimeBom : SpecialSkill_EffectiveAttack {
		const float INVOKE_TIME_DW_EFFECT_ENEMY	= 0;
		const float INVOKE_TIME_DW_POSTACTION	= 0;
		const float INVOKE_TIME_CHARA_ALL_EFFECT= 0;

		/// <summary>
		/// Passes the card straight to the base skill with no extra setup.
		/// </summary>
		public SpecialSkill_TimeBom( Card card ) : base( card ) {
		}
	}
}
