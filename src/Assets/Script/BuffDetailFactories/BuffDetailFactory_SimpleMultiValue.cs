/*
 * Draws one detail line whose values come from the textValueTypes entry at textAndValueDataIndex.
 * That same ValueType list drives both the format arguments and the fallback text, so their counts
 * match. Returns m_data.count plus one without writing it back.
 */
using UnityEngine;
/// <summary>
/// 複数の値を埋め込む詳細テキスト生成クラス
/// </summary>
public class BuffDetailFactory_SimpleMultiValue : BuffDetailFactoryBase {

	public BuffDetailFactory_SimpleMultiValue ( Data data ) : base ( data ) { }

	public override int CreateBuffIconAndText() {
		if ( m_data == null || m_data.buff == null || m_data.owner == null) {
			return m_data.count;
		}

		// バフ時の詳細アイコンを取得
		UnityEngine.GameObject baseIcon = null;
		bool hasIcon = GetBaseIcon( ref baseIcon );
		int count = m_data.count;
		int buffType = (int)m_data.buff.type;
		int textValueTypesIndex = m_data.textAndValueDataIndex;

		// For example, valueTypes {Turn, Value} with turn 3 and value 20 gives values {3, 20},
		// fallback "{0}、{1}" and message "3、20".
		ValueType[] valueTypes = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ buffType ].textValueTypes[ textValueTypesIndex ];
		// デフォルトのメッセージをここで作成
		string defaultText = CreateDefaultText( ConvertValueCount( valueTypes ) );

		// 値の配列作成
		object[] values = CreateValueArray( valueTypes );

		// メッセージの作成
		string key = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ buffType ].detailMainTexts[ textValueTypesIndex ];
		// The localized string must not use a placeholder index at or above values.Length, or
		// string.Format throws FormatException.
		string message = string.Format( GameString.GetString( key ) ?? defaultText , values );

		m_data.owner.CreateBuffText( m_data.textObj, count, message );

		m_data.owner.CreateBuffIcon( baseIcon, m_data.count, false );

		// 初期アイコンを削除
		if( hasIcon && baseIcon != null ) {
			Object.Destroy( baseIcon );
		}

		count++;

		return count;
	}
}
