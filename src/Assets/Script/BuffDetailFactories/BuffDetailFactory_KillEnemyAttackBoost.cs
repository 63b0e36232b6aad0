/*
 * Draws one detail line for the attack boost gained on enemy kills. It formats buff.turn and
 * buff.value into the text at textAndValueDataIndex, or into a two-placeholder fallback. Unlike
 * the AS damage and multi-value factories, it advances m_data.count itself and returns it.
 */
using UnityEngine;

/// <summary>
/// 敵撃破時攻撃力上昇　詳細テキスト生成クラス
/// </summary>
public class BuffDetailFactory_KillEnemyAttackBoost : BuffDetailFactoryBase {

	private const int ENEMYKILLATTACKBOOST_VALUE_COUNT = 2;

	public BuffDetailFactory_KillEnemyAttackBoost ( Data data) : base ( data ) { }

	public override int CreateBuffIconAndText() {
		// A null Data returns 0, since there is no count to return.
		if ( m_data == null ) {
			return 0;
		}

		if ( m_data.buff == null || m_data.owner == null) {
			return m_data.count;
		}

		UnityEngine.GameObject baseIcon = null;
		bool hasIcon = GetBaseIcon( ref baseIcon );

		int buffType = ( int )m_data.buff.type;
		int textValueTypesIndex = m_data.textAndValueDataIndex;

		string defaultText = CreateDefaultText( ENEMYKILLATTACKBOOST_VALUE_COUNT );

		string key = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ buffType ].detailMainTexts[ textValueTypesIndex ];

		// The arguments are passed raw, with turn as {0} and value as {1} and no conversion.
		string message = string.Format( GameString.GetString( key ) ?? defaultText ,m_data.buff.turn, m_data.buff.value );

		m_data.owner.CreateBuffText( m_data.textObj, m_data.count, message );

		m_data.owner.CreateBuffIcon( baseIcon, m_data.count, false );

		// 初期アイコンを削除
		if( hasIcon && baseIcon != null ) {
			// Only the temporary icon from GetBaseIcon is released, and only after CreateBuffIcon
			// has used it.
			Utils.SafeDestroy( ref baseIcon );
		}

		m_data.count++;

		return m_data.count;
	}
}
