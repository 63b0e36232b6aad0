/*
 * Shared base for the buff detail line builders. Each subclass takes one Data bundle, draws its
 * lines through Data.owner and returns the updated row count. GetBaseIcon supplies the icon to
 * draw from: it reuses buff.icon, or creates a temporary one from BuffIconCreateData and tells the
 * caller to destroy it afterwards. CreateValueArray, ConvertValueCount and CreateDefaultText turn
 * a ValueType list into format arguments and a fallback format string with the same number of
 * placeholders.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// バフ詳細テキスト生成クラスの基底クラス
/// </summary>
public abstract class BuffDetailFactoryBase {

	protected Data m_data;
	public BuffDetailFactoryBase ( Data data) {
		m_data = data;
	}
	/// <summary>
	/// バフのテキスト（等級）とアイコンを描画する
	/// テキストバインディングコンポーネントまで作る
	/// </summary>
	public abstract int CreateBuffIconAndText();

	/// <summary>
	/// 初期のアイコンを取得
	/// falseだったら他所で生成しているので削除禁止
	/// trueだったら削除してよし
	/// </summary>
	protected bool GetBaseIcon( ref GameObject baseIcon ) {
		// Returns true only when the icon was created here; an existing buff.icon belongs to the
		// buff and must not be destroyed by the caller.
		bool hasIcon = false;
		// バフ時の詳細アイコンを取得
		baseIcon = m_data.buff.icon;
		if ( baseIcon == null ) {
			// アイコンを生成
			var iconData = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ ( int )m_data.buff.type ];
			m_data.buff.CreateBuffObjectByAssetPath( iconData.iconInitType, ref baseIcon, iconData.buffIconAssetPath );

			// When the first detailIcons entry is present and non-empty, it replaces the new
			// icon's sprite; otherwise the asset's own sprite is kept.
			string[] matrices = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ ( int )m_data.buff.type ].detailIcons;
			if ( matrices != null && matrices.Length > 0 ) {
				string targetMatrix = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ ( int )m_data.buff.type ].detailIcons[ 0 ];
				if ( !string.IsNullOrEmpty( targetMatrix ) ) {
					SetIconSprite( ref baseIcon, targetMatrix );
				}
			}
			hasIcon = true;
		}
		return hasIcon;
	}

	/// <summary>
	/// スプライトをセット
	/// </summary>
	protected void SetIconSprite( ref GameObject icon, string imagePath ) {
		if ( icon == null ) { return; }
		var iconSprite = icon.GetComponent< exSprite >();
		if ( iconSprite != null ) {
			Utils.ReplaceSpriteByName( iconSprite, imagePath );
		}
	}

	/// <summary>
	/// 値を格納するobjec[]作成
	/// </summary>
	/// <param name="valueTypes">値の種類</param>
	protected object[] CreateValueArray( ValueType[] valueTypes ) {
		// Null yields an empty array, which matches ConvertValueCount returning 0 for null.
		if( valueTypes == null ) { return new object[0]; }

		List< object > valueArray = new List<object>();
		for ( int i = 0, listCount = valueTypes.Length; i < listCount; i++ ) {
			switch( valueTypes[ i ] ) {
			case ValueType.Value: 		valueArray.Add( m_data.buff.value ); 	break;
			case ValueType.Value2: 		valueArray.Add( m_data.buff.value2 );	break;
			case ValueType.Value3: 		valueArray.Add( m_data.buff.value3 );	break;
			case ValueType.Turn: 		valueArray.Add( m_data.buff.turn ); 	break;
			// Any other value adds an empty string, so the array length still equals
			// valueTypes.Length and lines up with the fallback placeholders.
			default:					valueArray.Add( string.Empty );			break;
			}
		}
		return valueArray.ToArray();
	}

	/// <summary>
	/// 値の数を取得
	/// </summary>
	/// <param name="valueTypes">値の種類</param>
	protected int ConvertValueCount( ValueType[] valueTypes ) {
		if( valueTypes == null ) { return 0; }
		return valueTypes.Length;
	}

	/// <summary>
	/// Builds a fallback format with one placeholder per value: 3 gives "{0}、{1}、{2}", and 0 gives
	/// an empty string.
	/// </summary>
	protected string CreateDefaultText( int valueCount ) {
		StringBuilder defaultBuiler = new StringBuilder();
		for ( int i = 0; i < valueCount; i++ ) {
			if ( i != 0 ) {
				defaultBuiler.Append("、");
			}
			defaultBuiler.Append( "{" + i + "}" );
		}
		return defaultBuiler.ToString();
	}

	// データ格納用に作りました
	public class Data {
		public Card.Buff buff;
		public Object textObj;
		/// <summary>
		/// Row index where the next detail line is drawn; factories return the updated value.
		/// </summary>
		public int count;
		public DetialBuffDialog owner;
		public bool isAll;
		public int windowLimitNum;
		/// <summary>
		/// Index into the buff type's detailMainTexts and textValueTypes lists.
		/// </summary>
		public int textAndValueDataIndex;
	}

	/// <summary>
	/// Inside this class and its subclasses, ValueType resolves to this nested enum rather than
	/// System.ValueType.
	/// </summary>
	public enum ValueType {
		Value,
		Value2,
		Value3,
		Turn,
	}
}
