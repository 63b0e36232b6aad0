/*
 * Draws one detail line for the AS damage boost. The turn count and a multiplier derived from
 * buff.value are formatted into the text at textAndValueDataIndex, or into a two-placeholder
 * fallback when that string is missing. The line goes on row m_data.count, and the returned count
 * is one higher. m_data.count itself is left unchanged, so callers must use the return value.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ASダメージ強化詳細テキスト生成クラス
/// </summary>
public class BuffDetailFactory_ASDamageEnhance : BuffDetailFactoryBase {

	private const int ASDAMAGEENHANCE_VALUE_COUNT = 2;

	public BuffDetailFactory_ASDamageEnhance ( Data data ) : base ( data ) { }

	public override int CreateBuffIconAndText() {

		if ( m_data == null || m_data.buff == null || m_data.owner == null) {
			return m_data.count;
		}


		// バフ時の詳細アイコンを取得
		UnityEngine.GameObject baseIcon = null;
		bool hasIcon = GetBaseIcon( ref baseIcon );

		// 描画対象
		int count = m_data.count;
		int buffType = (int)m_data.buff.type;
		int textValueTypesIndex = m_data.textAndValueDataIndex;

		string defaultText = CreateDefaultText( ASDAMAGEENHANCE_VALUE_COUNT );

		// 値の配列作成
		object[] valueArray = CreateASDamageEnhanceValueArray();

		// 詳細メッセージ作成
		string key = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ buffType ].detailMainTexts[ textValueTypesIndex ];
		string message = string.Format( GameString.GetString( key ) ?? defaultText ,valueArray );

		// テキスト描画
		m_data.owner.CreateBuffText( m_data.textObj, count, message );
		// アイコン描画
		m_data.owner.CreateBuffIcon( baseIcon, m_data.count, false );

		// 初期アイコンを削除
		if( hasIcon && baseIcon != null ) {
			// Runs only after CreateBuffIcon has used the icon, and only when GetBaseIcon created
			// it.
			UnityEngine.Object.Destroy( baseIcon );
		}
		
		count++;

		return count;

	}

	/// <summary>
	/// 値を格納するobjec[]作成
	/// </summary>
	private object[] CreateASDamageEnhanceValueArray( ) {

		List< object > valueArray = new List<object>();

		valueArray.Add( m_data.buff.turn );
		// A value of 0 keeps 0 and shows "0.00". Any other value is treated as a percentage added
		// to 1: value 25 gives 1.25, shown as "1.25".
		float attackDamageBonus = 0.0f;
		if( m_data.buff.value != 0 ) {
			attackDamageBonus = 1.0f + ( m_data.buff.value / 100.0f );
		}
		valueArray.Add( attackDamageBonus.ToString("F2") );

		return valueArray.ToArray();

	}
}
