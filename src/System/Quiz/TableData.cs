/// <summary>
/// マスターテーブルの定義値.
/// </summary>
public class TableData
{
	//!< パネルの属性(ビット). special は上書きパネル用の3色.
	public enum EnumAttribute
	{
		fire	= Consts.CARD_ATTR_BIT_F,
		water	= Consts.CARD_ATTR_BIT_W,
		leaf	= Consts.CARD_ATTR_BIT_T,
		special	= Consts.CARD_ATTR_BIT_F | Consts.CARD_ATTR_BIT_W | Consts.CARD_ATTR_BIT_T,
	}
}
