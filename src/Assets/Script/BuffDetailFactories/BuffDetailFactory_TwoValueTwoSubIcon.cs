/*
 * Draws a buff detail line showing either two values, each with its own sub icon, or one value
 * with one sub icon, optionally followed by a sub-text line. In detailMainTexts, index 0 holds the
 * two-value format, 1 the single-value format and 2 the optional sub text. detailSubIcons gives
 * one sprite per value. detailSubIconsPos gives local positions: 0 and 1 for two values, 2 for
 * one. GetAdditionalDetailLineCount lets callers reserve the extra row in advance.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 詳細テキスト生成クラス
/// 値と値に応じたアイコン2つを描画する
/// </summary>
public class BuffDetailFactory_TwoValueTwoSubIcon : BuffDetailFactoryBase {

	public const int SUB_TEXT_INDEX = 2;

	private readonly int DOUBLE_TEXT_INDEX = 0;
	private readonly int SINGLE_TEXT_INDEX = 1;

	private readonly int SINGLE_POS_INDEX = 2;

	public BuffDetailFactory_TwoValueTwoSubIcon( Data data) : base (data) { }

	/// <summary>
	/// 2つ同時描画、1つ描画のどちらか
	/// 2つの場合は値の大きい方を先に表示
	/// </summary>
	/// <returns></returns>
	public override int CreateBuffIconAndText() {
		// 詳細画面の項目がなければ抜ける
		if ( m_data == null || m_data.buff == null || m_data.owner == null) {
			return m_data.count;
		}

		int count = m_data.count;

		// バフ時の詳細アイコンを取得
		UnityEngine.GameObject baseIcon = null;
		bool hasIcon = GetBaseIcon( ref baseIcon );

		// The main icon is placed on the row before any text. baseIcon is also passed to every sub
		// icon's CreateBuffIcon call, so it is destroyed only at the end.
		m_data.owner.CreateBuffIcon( baseIcon, m_data.count, false );

		Card.Buff buff = m_data.buff;

		// 複数の値の表示と、単体の値の表示の切り替え。
		// どちらかが0以下なら単体の値として描画
		if ( buff.value <= 0 || buff.value2 <= 0 ) {
			// Example: value 0 and value2 30 show 30 with sub icon 1. When both are 0 or less,
			// value2 is shown.
			int subTextIndex = 0;
			int targetValue = buff.value;
			if ( targetValue <= 0 ) {
				subTextIndex = 1;
				targetValue = buff.value2;
			}
			DrawSingleValueAndIcon( baseIcon, targetValue, subTextIndex, count );
		}
		// 両方の値が0より大きい場合、つまり複数値表示をする場合
		else {
			DrawDoubleValueAndIcon( baseIcon,buff.value, buff.value2, count );
		}
		count++;

		// Unless isAll is set, the sub text is skipped once the row count reaches windowLimitNum.
		// For example, limit 3 with m_data.count 1 gives count 2, so the sub text goes on row 2
		// and 3 is returned.
		bool isWindowOver = ! m_data.isAll && !( count < m_data.windowLimitNum );

		// subTextがあればラスト1文で描画
		if ( HasSubText() && !isWindowOver ) {
			DrawSubText( count );
			count++;
		}
		
		// 初期アイコンを削除
		if( baseIcon != null ){
			if( hasIcon ) {
				Object.Destroy( baseIcon );
			}
		}

		return count;
	}

	/// <summary>
	/// True when the buff type has at least three detailMainTexts entries.
	/// </summary>
	private bool HasSubText() {
		int mainTextNum = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ ( int )m_data.buff.type ].detailMainTexts.Length;
		return ( mainTextNum > SUB_TEXT_INDEX );
	}

	private void DrawSubText( int count ) {
		string textKey = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ ( int )m_data.buff.type ].detailMainTexts[ SUB_TEXT_INDEX ];
		string text = GameString.GetString( textKey ) ?? string.Empty;
		CreateTextInstance( text, count );
	}

	private void DrawDoubleValueAndIcon(
		UnityEngine.GameObject baseIcon,
		int value1,
		int value2,
		int count ) {

		int[] values = new int[] { value1, value2 };
		int[] textOrderIndexer = new int[]{ 0, 1 };
		// The larger value is shown first. For example, value1 10 and value2 25 give order {1, 0}
		// and text "25、10", with sub icon 1 at position 0 and sub icon 0 at position 1. Equal
		// values keep their order.
		if ( value2 > value1 ) {
			textOrderIndexer = textOrderIndexer.Reverse().ToArray();
		}

		string key = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ ( int )m_data.buff.type ].detailMainTexts[ DOUBLE_TEXT_INDEX ];
		string text = string.Format( GameString.GetString( key ) ?? "{0}、{1}", values[textOrderIndexer[0]], values[textOrderIndexer[1]] );
		var textObj = CreateTextInstance( text, count );

		for ( int i = 0, length = textOrderIndexer.Length; i < length; i++ ) {
			// i is the slot position, while textOrderIndexer[i] picks the value's sprite, so each
			// icon stays with its value.
			CreateSubIcon( baseIcon, textObj, textOrderIndexer[i], i );
		}
	}

	private void DrawSingleValueAndIcon(
		UnityEngine.GameObject baseIcon,
		int value,
		int index,
		int count
	) {

		string key = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ ( int )m_data.buff.type ].detailMainTexts[ SINGLE_TEXT_INDEX ];
		string text = string.Format( GameString.GetString( key ) ?? "{0}", value );
		var textObj = CreateTextInstance( text, count );

		CreateSubIcon( baseIcon, textObj, index, SINGLE_POS_INDEX );
	}

	/// <summary>
	/// テキストを描画してやる
	/// 戻りはテキストのインスタンス
	/// </summary>
	private UnityEngine.GameObject CreateTextInstance( string text, int count ) {
		var textInstance = m_data.owner.CreateBuffText( m_data.textObj, count, text );
		textInstance.GetComponent< SysFontText >().UpdateText();
		return textInstance;
	}

	private void CreateSubIcon(
		UnityEngine.GameObject baseIcon,
		UnityEngine.GameObject textInstance,
		int index,
		int posIndex )
	{
		// Without a base icon no sub icons are drawn, but the text still is.
		if ( baseIcon == null ) { return; }
		var subIconInstance = m_data.owner.CreateBuffIcon( baseIcon, m_data.count, false );
		Utils.ReplaceSpriteByName( subIconInstance.GetComponent< exSprite >(),
		                          BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ ( int )m_data.buff.type ].detailSubIcons[ index ] );

		// Parenting the icon to the text makes detailSubIconsPos relative to that text line.
		subIconInstance.transform.parent = textInstance.transform;
		subIconInstance.transform.localPosition = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ ( int )m_data.buff.type ].detailSubIconsPos[ posIndex ];
	}

	/// <summary>
	/// 追加で描画がいくつ増えそうか
	/// </summary>
	public static int GetAdditionalDetailLineCount( Card targetCard, Card.BuffType buffType ) {
		// Uses the same test as HasSubText but ignores the window limit, so it can report 1 even
		// when the sub text is later skipped.
		int mainTextNum = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ ( int )buffType ].detailMainTexts.Length;
		if ( mainTextNum > SUB_TEXT_INDEX ) {
			return 1;
		}
		else {
			return 0;
		}
	}
}
