using UnityEngine;

/// <summary>
/// Values are character codes, e.g. SPACE is 32, so they compare with chars after a cast.
/// </summary>
public enum TAGID
{
	YEN            = 92,    /// 円記号
	BREAKCR        = 13,    /// 改行
	BREAKLF        = 10,    /// 改行
	TAB            = 9,     /// タブ
	ENDCHAR        = 0x00,  /// 文字列終端
	SQUOTATION     = 39,    /// 単引用符「'」
	DQUOTATION     = 34,    /// 二重引用符「"」
	SPACE          = 32,    /// 空白
	SLASH          = 47,    /// スラッシュ「/」
	ASTERISK       = 42,    /// アスタリスク「*」
}
