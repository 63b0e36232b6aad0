//-------------------------------------------------------------------
// カードの状態・バフ・攻撃の種類
//-------------------------------------------------------------------
public partial class Card : Character
{
	public enum State
	{
		None,
		Idle = None,	// 待機(デッキで休んでいる状態は None とも読まれる: DeckManager.IsAttackFinished)
		Active,
		Line,
		Lines,
		GenreLine,
		Mahoujin,
		Summon,
		Attack,
		AnswerSkill,
		SpecialSkill,
		Return,
		Damage,
		Resurrection,
		DEAD,
	}

	//!< バフの種類(BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST の添字).
	public enum BuffType
	{
		Invalid = 0,
		DeathSend = 1,
		AttackBoost = 2,
		Provoking = 3,
		Poison = 4,
		PartyATFiled = 5,
		Reraise = 6,
		Regeneration = 7,
		AttackReflection = 8,
		Berserk = 9,
		MoraleEnhance = 10,
		SkillReflection = 11,
		PowerUp = 12,
		AwakeDamageBlock = 13,
		SpSupport = 14,
		Guard = 15,
		AwakeDamageBlockSuper = 16,
		GambleCritical = 17,
		Zombi = 18,
		SkillStock = 19,
		Evasion = 20,
		ASDamageEnhance = 21,
		CountStop = 22,
		Stun = 23,
		SkillStun = 24,
		AnswerSkillStun = 25,
		InverseAttr = 26,
		Curse = 27,
		Confuse = 28,
		WeakenAttribute = 29,
		StatusGuard = 30,
		MultipleQuiz = 31,
		Charge = 32,
		Fear = 33,
		FearSkillStun = 34,
		FearAnswerSkillStun = 35,
		ActionReflection = 36,
		SSSteal = 37,
		AbsoluteGuard = 38,
		AwakeCriticalUp = 39,
		KillEnemyAttackBoost = 40,
		Quick = 41,
	}

	//!< バフのターンを数えるタイミング.
	public enum BuffTurnCount
	{
		TurnStart,
		TurnEnd,
		SkillSkip,
	}

	public enum AttackType
	{
		Single,
		All,
		Rush,
		AttributeCritical,
		AttributeCriticalRush,
		BreedCritical,
		Confuse,
		Reflection,
		STANDARD = Single,
		ALL = All,
	}

	//!< スキル発動後の追加効果(SkillData.param5).
	public enum PostActionType
	{
		Invalid = -1,
		None = 0,
		HpReducePartyValue,
		HpReducePartyPercentage,
		HpRecoverPartyValue,
		HpRecoverPartyPercentage,
		AddChain,
		HpReduceOwnValue,
		HpReduceOwnPercentage,
		HpRecoverOwnValue,
		HpRecoverOwnPercentage,
	}

	//!< SkillData.target と同じ並び.
	public enum TARGET
	{
		OWN,
		PARTY,
		SINGLE,
		ALL,
	}

	public enum Attribute
	{
		NONE = -1,
		FIRE = 0,
		WATER,
		THUNDER,
		DARK,
		LIGHT,
		Fire = FIRE,
		Water = WATER,
		Thunder = THUNDER,
	}

	//!< 呪い中の能力アップで守られる側.
	public enum GuardPowerUpBuffType
	{
		NONE,
		GUARD_ONLY_HP,
		GUARD_ONLY_ATK,
	}

	//!< 攻撃に使ったパネル(主属性・副属性).
	public enum SelectPanelType
	{
		Main,
		Sub,
		MainAndSub,
	}
}
