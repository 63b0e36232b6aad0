//-------------------------------------------------------------------
// カードの属性の定義(Consts.ATTR_INDEX_* / Consts.CARD_ATTR_BIT_* と同じ値)
//-------------------------------------------------------------------
public class CardParameter
{
	//!< 属性(添字).
	public static class Attr
	{
		public const int FIRE    = Consts.ATTR_INDEX_F;
		public const int WATER   = Consts.ATTR_INDEX_W;
		public const int THUNDER = Consts.ATTR_INDEX_T;
		public const int DARK    = Consts.ATTR_INDEX_D;
		public const int LIGHT   = Consts.ATTR_INDEX_L;
	}

	//!< 属性(添字).
	public enum ATTRIBUTE
	{
		FIRE  = Consts.ATTR_INDEX_F,
		WATER = Consts.ATTR_INDEX_W,
		EARTH = Consts.ATTR_INDEX_T,
		DARK  = Consts.ATTR_INDEX_D,
		LIGHT = Consts.ATTR_INDEX_L,
	}

	//!< 属性(ビット).
	public enum AttributeBit
	{
		None  = Consts.CARD_ATTR_BIT_NONE,
		Fire  = Consts.CARD_ATTR_BIT_F,
		Water = Consts.CARD_ATTR_BIT_W,
		Tree  = Consts.CARD_ATTR_BIT_T,
		Dark  = Consts.CARD_ATTR_BIT_D,
		Light = Consts.CARD_ATTR_BIT_L,
	}

	//!< 属性(ビット).
	public enum Attribute
	{
		None    = Consts.CARD_ATTR_BIT_NONE,
		Fire    = Consts.CARD_ATTR_BIT_F,
		Water   = Consts.CARD_ATTR_BIT_W,
		Thunder = Consts.CARD_ATTR_BIT_T,
		Dark    = Consts.CARD_ATTR_BIT_D,
		Light   = Consts.CARD_ATTR_BIT_L,
	}
}
