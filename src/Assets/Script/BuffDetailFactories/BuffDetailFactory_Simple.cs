/*
 * Draws one fixed detail line: the buff type's first detailMainTexts entry, unformatted, plus the
 * buff icon. It then advances m_data.count and returns it.
 */
using UnityEngine;

/// <summary>
/// 固定文言のみの詳細テキスト生成クラス
/// </summary>
public class BuffDetailFactory_Simple : BuffDetailFactoryBase {

	public BuffDetailFactory_Simple ( Data data) : base ( data ) { }

	public override int CreateBuffIconAndText() {
		if ( m_data == null || m_data.buff == null || m_data.owner == null) {
			return m_data.count;
		}

		// バフ時の詳細アイコンを取得
		UnityEngine.GameObject baseIcon = null;
		bool hasIcon = GetBaseIcon( ref baseIcon );

		// メッセージの作成
		string key				= BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ ( int )m_data.buff.type ].detailMainTexts[ 0 ];
		// A missing string draws an empty line; no placeholders are filled.
		string message			= GameString.GetString( key ) ?? string.Empty;

		m_data.owner.CreateBuffText( m_data.textObj, m_data.count, message );

		m_data.owner.CreateBuffIcon( baseIcon, m_data.count, false );

		// 初期アイコンを削除
		if( hasIcon && baseIcon != null ) {
			Object.Destroy( baseIcon);
		}
		// Advancing the shared count makes the next factory draw on the following row.
		m_data.count++;

		return m_data.count;
	}
}
