/*
 * Shows the Analyze3 window next to an enemy on the enemy selection screen. Initialize stores the
 * enemy, analyze state and animation flag, computes a fixed offset from the enemy's layout slot,
 * sets the skill ball and text, then places the window. The text is the enemy's next attack when
 * next-action analysis is allowed, else a string looked up by key, and it is cut and line-broken
 * to fit. With animation on, Update places the window again every frame.
 */
using UnityEngine;

/// <summary>
/// 闇鍋4 - パニックガチャファイン
/// 「禍 - 汝の観測者」を使用した時の敵選択画面で使用される解析3の表記クラス
/// </summary>
public class SelectEnemiesViewAnalyze3InfoWindow : MonoBehaviour
{



	// Public Members

	// Inspector -

	// 背景
	[SerializeField] exSpriteBorder m_backGround;

	// 解析3を示すスキルボール
	[SerializeField] CardAwakeBall	m_cardAwakeBall;

	// 敵の攻撃内容を示すテキスト
	[SerializeField] SysFontText	m_sysFontText;

	// Private Members
	const int LOWER_ENEMY_INDEX_MAX_NUM = 2;

	/// <summary>
	/// FormatText example: a 20-character text keeps its first 15 characters plus "..." and gets a
	/// line break after character 8; a 10-character text only gets the break; 8 characters or fewer
	/// stay unchanged.
	/// </summary>
	const int							NUM_MAX_TEXT_LENGTH			= 8;		// 改行するまでの文字列数
	const int							NUM_PRETERMIT_TEXT_LENGTH	= 15;		// 省略する文字列数
	static readonly string				PRETERMIT_TEXT_SYMBOL		= "...";	// 省略時に使用する記号
	static readonly string				DISABLE_ANALYZE3_SHOW_TEXT	= "DISABLE_ANALYZE3_SHOW_TEXT"; // 解析不可時表示文言

	/// <summary>
	/// The three-enemy layout always uses the lower offset; the extended layout picks upper or
	/// lower by the enemy's index.
	/// </summary>
	static readonly Vector3				OFFSET_LOWER_SIDE_THREE		= new Vector3( 0, -155, 0 );
	static readonly Vector3				OFFSET_UPPER_SIDE_FIVE		= new Vector3( 0, +160, 0 );
	static readonly Vector3				OFFSET_LOWER_SIDE_FIVE		= new Vector3( 0, -135, 0 );

	Enemy								m_targetEnemy				= null;
	bool								m_isAnimate					= false;
	Vector3								m_offset					= Vector3.zero;
	/// <summary>
	/// Replaced by the caller's state in Initialize.
	/// </summary>
	DeckManager.DeckAnalyzeState		m_deckAnalyzeState			= new DeckManager.DeckAnalyzeState();



	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize( Enemy enemy, DeckManager.DeckAnalyzeState deckAnalyzeState, bool isAnimate = false )
	{
		// A null enemy leaves all earlier state and the display untouched.
		if( enemy == null )
		{
			return;
		}
		
		m_targetEnemy = enemy;
		m_isAnimate = isAnimate;
		m_deckAnalyzeState = deckAnalyzeState;
		// The offset is computed once here, not every frame.
		m_offset = GetOffset( m_targetEnemy );

		UpdateAwakeBall();
		UpdateText();

		UpdatePosition( );
	}
	
	/// <summary>
	/// オフセットの取得
	/// </summary>
	private static Vector3 GetOffset( Enemy enemy )
	{
		if( enemy == null )
		{
			return OFFSET_LOWER_SIDE_THREE;
		}
		
		EnemyManager enemyManager = EL_Singleton<EnemyManager>.GetInstance();
		if( enemyManager == null )
		{
			return OFFSET_LOWER_SIDE_THREE;
		}
		
		// Only the extended layout splits enemies into upper and lower groups.
		if( enemyManager.IsExtensionEnemy() )
		{
			if( IsLowerEnemy( enemy, enemyManager.enemys ) )
			{
				return OFFSET_LOWER_SIDE_FIVE;
			}
			
			return OFFSET_UPPER_SIDE_FIVE;
		}
		
		return OFFSET_LOWER_SIDE_THREE;
	}
	

	/// <summary>
	/// 解析3を示すスキルボールの更新
	/// </summary>
	private void UpdateAwakeBall()
	{
		if( m_cardAwakeBall == null )
		{
			return;
		}
		
		m_cardAwakeBall.SetBall( SkillData.AwakeType.Analyze3, true );
	}

	/// <summary>
	/// テキストの更新
	/// </summary>
	private void UpdateText()
	{
		if( m_targetEnemy == null || m_sysFontText == null )
		{
			return;
		}
		
		string textContent;
		// Without next-action analysis, the attack text is never shown.
		if( m_deckAnalyzeState.analyzeNextAction )
		{
			textContent = m_targetEnemy.GetNextAttack();
		}
		else
		{
			textContent = GameString.GetString( DISABLE_ANALYZE3_SHOW_TEXT );
		}
		
		m_sysFontText.Text = FormatText( textContent );
	}
	
	/// <summary>
	/// テキストのフォーマッティング
	/// </summary>
	private static string FormatText( string text )
	{
		if( string.IsNullOrEmpty( text ) )
		{
			return string.Empty;
		}
		
		string formatText = text;
		int    textLength = text.Length;
		
		// Both checks use the original length, and the break is inserted after truncation, so a
		// long text is cut first and then broken after character 8.
		if( textLength > NUM_PRETERMIT_TEXT_LENGTH )
		{
			formatText = formatText.Substring( 0, NUM_PRETERMIT_TEXT_LENGTH ) + PRETERMIT_TEXT_SYMBOL;
		}
		
		if( textLength > NUM_MAX_TEXT_LENGTH )
		{
			formatText = formatText.Insert( NUM_MAX_TEXT_LENGTH, "\n" );
		}
		
		return formatText;
	}

	/// <summary>
	/// 拡張エネミーかつ下側グループかどうかの取得
	/// </summary>
	private static bool IsLowerEnemy( Enemy enemy, Enemy[] enemies )
	{
		if( enemy == null || enemies == null )
		{
			return true;
		}

		// An enemy missing from the array keeps index 0 and counts as lower; if it appears more
		// than once, the last index wins. Indices 0 to 2 are lower and 3 up are upper.
		int enemyIndex = 0;
		for( int i=0, length = enemies.Length; i<length; i++ )
		{
			if( enemy != enemies[ i ] )
			{
				continue;
			}
			
			enemyIndex = i;
		}
		
		// 0～2 が下側.
		return enemyIndex <= LOWER_ENEMY_INDEX_MAX_NUM;
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		Animate();
	}

	/// <summary>
	/// アニメーション処理
	/// </summary>
	private void Animate()
	{		
		// Without animation, the window is placed only once, in Initialize.
		if( !m_isAnimate )
		{
			return;
		}
		
		// enemyの位置が移動する関係でantiAliasingの位置が遅れてしまう為
		// 毎フレーム位置を更新する
		UpdatePosition();
	}

	/// <summary>
	/// 配置位置の更新
	/// </summary>
	private void UpdatePosition()
	{
		if( m_targetEnemy == null )
		{
			return;
		}
		
		// The enemy's world position is converted from the battle camera to UI camera space before
		// the offset is added.
		Vector3 enemyPos = Utils.BattleCameraPos2UICameraPos( m_targetEnemy.gameObject.transform.position );
		transform.position = enemyPos + m_offset;
	}
}
