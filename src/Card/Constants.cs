//-------------------------------------------------------------------
// 状態異常の種類(ビット)
//-------------------------------------------------------------------
public partial class Constants
{
	public enum BadStatus
	{
		WEAKEN = 1 << 0,
		STUN = 1 << 1,
		SKILL_STUN = 1 << 2,
		POISON = 1 << 3,
		DEATH_SEND = 1 << 4,
		ANSWER_SKILL_STUN = 1 << 5,
		CURSE = 1 << 6,
		ZOMBI = 1 << 7,
		CONFUSE = 1 << 8,
		INVERSE_ATTR = 1 << 9,
		FEAR = 1 << 10,
		FEAR_SKILL_STUN = 1 << 11,
		FEAR_ANSWER_SKILL_STUN = 1 << 12,
	}
}
