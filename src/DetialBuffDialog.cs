using UnityEngine;
using System.Linq;

/// <summary>
/// バフ詳細欄.
/// カード・敵にかかっているバフを1行ずつ(アイコンと説明文)並べる.
/// 説明文はバフの種類ごとの BuffDetailFactory が作り、CreateBuffText / CreateBuffIcon で行に置く.
/// </summary>
public class DetialBuffDialog : MonoBehaviour
{
	// 説明文1行のプレハブ
	private const string TEXT_PREFAB_PATH = "Prefabs/Battle/DetialBuffText";
	// 1行の高さ
	private const float LINE_HEIGHT = 25f;
	// アイコンと説明文の横位置
	private const float ICON_POS_X = -190f;
	private const float TEXT_POS_X = -170f;
	// 詳細窓を開く前の欄に並べる行数
	private const int WINDOW_LIMIT_NUM = 2;

	/// <summary>
	/// カードのバフを並べる.
	/// </summary>
	/// <param name="dialog">ダイアログ</param>
	/// <param name="card">カード</param>
	/// <param name="count">表示する行数</param>
	/// <param name="isLimit">詳細窓を開く前の欄なら true (行数を WINDOW_LIMIT_NUM までにする)</param>
	public void SetupDetialStatus( GameObject dialog, Card card, int count, bool isLimit )
	{
		Object textObj = Resources.Load( TEXT_PREFAB_PATH );
		// With isLimit, at most WINDOW_LIMIT_NUM rows are shown; a count of 5 gives 2. Otherwise
		// count is used as is.
		int lineMax = isLimit ? Mathf.Min( count, WINDOW_LIMIT_NUM ) : count;
		int lineCount = 0;
		bool isPowerUpShown = false;

		foreach( Card.Buff buff in card.buffs )
		{
			// A factory may place several rows at once, so this check only stops later buffs.
			if( lineCount >= lineMax )
			{
				break;
			}
			switch( buff.type )
			{
			// These types never get a row here. Dialog.GetShowDetialStatusCount sizes the frame
			// from its own row count.
			case Card.BuffType.Charge:
			case Card.BuffType.Confuse:
			case Card.BuffType.SpSupport:
			case Card.BuffType.Stun:
			case Card.BuffType.SkillStun:
			case Card.BuffType.InverseAttr:
				continue;
			case Card.BuffType.PowerUp:
				// パワーアップは1行にまとめる
				if( isPowerUpShown )
				{
					continue;
				}
				// The first PowerUp falls through to get one row; later ones are skipped.
				isPowerUpShown = true;
				break;
			}

			// The table is indexed by (int)buff.type, so it needs an entry for every BuffType
			// value.
			BuffIconCreateData.Data iconData = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[ ( int )buff.type ];
			// A child buff is hidden when the card also has a parent sp-support buff of the same
			// type.
			if( iconData.isHideBuffDetail ||
				( buff.IsChildBuff() && card.buffs.Any( b => b.IsSpSupportBuff() && b.IsParentBuff() && b.type == buff.type ) ) )
			{
				continue;
			}

			if( iconData.buffDetailFactory != null )
			{
				BuffDetailFactoryBase.Data data = new BuffDetailFactoryBase.Data();
				data.buff = buff;
				data.textObj = textObj;
				data.count = lineCount;
				data.owner = this;
				data.isAll = !isLimit;
				data.windowLimitNum = WINDOW_LIMIT_NUM;
				// The factory returns the next free row index, so one buff can use several rows.
				lineCount = iconData.buffDetailFactory( data ).CreateBuffIconAndText();
			}
			else
			{
				// 汎用のバフ(状態異常・攻撃力アップ/ダウン・再生など)は残りターンと効果量
				CreateBuffText( textObj, lineCount, string.Format( GameString.GetString( "SKILL_DETIAL_TURN_VALUE" ), buff.turn, buff.value ) );
				// The row is used even when the buff has no icon.
				if( buff.icon != null )
				{
					CreateBuffIcon( buff.icon, lineCount, false );
				}
				lineCount++;
			}
		}
	}

	/// <summary>
	/// 敵のバフを並べる(バフのアイコン1つにつき1行).
	/// </summary>
	public void SetupEnemyDetial( Enemy enemy )
	{
		// Each icon sprite, inactive ones included, gets its own row with the same text. A buff
		// with no icon gets no row. Endless buffs show the endless string instead of turns and
		// value.
		Object textObj = Resources.Load( TEXT_PREFAB_PATH );
		int lineCount = 0;
		foreach( Enemy.Buff buff in enemy.buffs )
		{
			if( buff.icon == null )
			{
				continue;
			}
			string text = buff.isEndless ? GameString.GetString( "SKILL_DETIAL_VALUE_INFINIT_TURN" ) : string.Format( GameString.GetString( "SKILL_DETIAL_TURN_VALUE" ), buff.turn, buff.value );
			foreach( exSprite sprite in buff.icon.GetComponentsInChildren<exSprite>( true ) )
			{
				CreateBuffText( textObj, lineCount, text );
				CreateBuffIcon( sprite.gameObject, lineCount, false );
				lineCount++;
			}
		}
	}

	/// <summary>
	/// 説明文を index 行目に置く.
	/// </summary>
	public GameObject CreateBuffText( Object textObj, int index, string message )
	{
		GameObject textInstance = (GameObject)Instantiate( textObj );
		// The parent is set first, so the local position and scale below are relative to this
		// object.
		textInstance.transform.parent = this.transform;
		// Rows step down by LINE_HEIGHT, so row 3 sits at y -75.
		textInstance.transform.localPosition = new Vector3( TEXT_POS_X, -LINE_HEIGHT * index, -1f );
		textInstance.transform.localScale = Vector3.one;
		textInstance.GetComponent<SysFontText>().Text = message;
		return textInstance;
	}

	/// <summary>
	/// アイコンを複製して index 行目に置く.
	/// </summary>
	/// <param name="isKeepPosition">アイコンの元の位置のまま置くなら true</param>
	public GameObject CreateBuffIcon( GameObject baseIcon, int index, bool isKeepPosition )
	{
		GameObject iconInstance = (GameObject)Instantiate( baseIcon );
		// Activated because the source may be an inactive sprite found with includeInactive.
		iconInstance.SetActive( true );
		iconInstance.transform.parent = this.transform;
		// With isKeepPosition, the copy keeps the world position it was created at.
		if( !isKeepPosition )
		{
			iconInstance.transform.localPosition = new Vector3( ICON_POS_X, -LINE_HEIGHT * index, -1f );
		}
		iconInstance.transform.localScale = Vector3.one;
		return iconInstance;
	}
}
