/*
 * Holds the fixed invoke times for the effective-attack special skill's steps, plus a constructor
 * that passes the card to the base class and then to Initialize.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Card
{
	private partial class SpecialSkill_EffectiveAttack : SpecialSkill_Base
	{
		public const float INVOKE_TIME_PREACTION        = 0.0f;
		public const float INVOKE_TIME_CAMERA           = 0.0f;
		public const float INVOKE_TIME_EFFECT_WORLD     = 0.0f;
		public const float INVOKE_TIME_APPEAR_CHARA	    = 0.6f;
		/// <summary>
		/// The enemy-wide effect and enemy damage share 5.0, so both fire together; the postaction
		/// at 7.0 is later than every other step.
		/// </summary>
		public const float INVOKE_TIME_EFFECT_ENEMYALL  = 5.0f;
		public const float INVOKE_TIME_EFFECT_SIGHT     = 0.0f;
		public const float INVOKE_TIME_EFFECT_BEAM      = 2.0f;
		public const float INVOKE_TIME_ENEMY_HITEFFECT  = 3.0f;
		public const float INVOKE_TIME_ENEMY_DAMAGE     = 5.0f;
		public const float INVOKE_TIME_POSTACTION       = 7.0f;

		/**
		 * このタイミングは固定.
		 */
		private float m_actionTime = 0;

		/**
		 * コマンドリスト.
		 */
		protected List<SpCommand> m_commandList = new List<SpCommand>();

		public SpecialSkill_EffectiveAttack(Card card) : base(card)
		{
			this.Initialize(card);
		}
	}
}
