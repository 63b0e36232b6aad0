public partial class Card
{
	private partial class SpecialSkill_ChainSlash : SpecialSkill_EffectiveAttack
	{
		/// <summary>
		/// Sorted invoke times: 0.7, 1.1, 1.2, 4.1, 5, 5.2, 5.6, 6.5. Each damage time trails its
		/// slash by 0.1 or 0.2.
		/// </summary>
		public const float INVOKE_TIME_CHAIN_PREPARE = 0.7f;

		public const float INVOKE_TIME_EFFECT_ENEMYALL = 5.6f;

		public const float INVOKE_TIME_EFFECT_FIRST_SLASH = 1.1f;

		public const float INVOKE_TIME_EFFECT_FIRST_DMG = 1.2f;

		public const float INVOKE_TIME_EFFECT_FINISH_SLASH = 5f;

		public const float INVOKE_TIME_EFFECT_FINISH_DMG = 5.2f;

		public const float INVOKE_TIME_EFFECT_PREPARE_FINISH = 4.1f;

		public const float INVOKE_TIME_CHAIN_RETURN = 6.5f;

		public const int SLASH_COUNT_MIN = 3;

		public const int SLASH_COUNT_FIRST_AND_FINISH = 2;

		public const int SLASH_COUNT_FIRST_AND_FINISH_SUB = 3;

		private const float TIME_SLASH = 1.9f;

		private bool m_isSubForTarget;

		/// <summary>
		/// Both start at -1, the same no-attribute value that BurstAttack's OnAction uses.
		/// </summary>
		private int m_mainAttr = -1;

		private int m_subAttr = -1;

		public SpecialSkill_ChainSlash(Card card)
			: base(card)
		{
		}
	}
}
