/*
 * Keeps a coin score for a special quest and shows it on a sprite-font counter. Initialize must
 * run first: it restores or resets the score and the per-enemy hit counts from the shared
 * CollectCoinsScoreData, then builds the UI and a sibling popup controller. Each hit on a listed
 * enemy that is still alive raises that enemy's hit count, picks a coin tier from the count, plays
 * the matching coin effect and adds that tier's points. Each kill of a listed enemy adds its kill
 * bonus. Every change is written back to the data object so a resumed battle can continue from it,
 * and the counter animates from the old total to the new one.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectCoinsScoreController : QuestEventControllerBase
{
	/// <summary>
	/// Running total, clamped to 0 to 9999999 after every change and copied into the data's
	/// CurrentScore.
	/// </summary>
	private int m_collectCoinsScore;
	private CollectCoinsScoreData m_collectCoinsScoreData;
	/// <summary>
	/// Per-enemy hit counts and point tables keyed by enemy id, built in Initialize.
	/// </summary>
	private Dictionary<int, EnemyAttackInfo> m_attackInfoDict;
	/// <summary>
	/// Only enemies whose id is in this list earn coins; Initialize replaces it with the data's
	/// list.
	/// </summary>
	private List<int> m_targetEnemyIdList = new List<int>();
	private GameObject m_uiObject;
	private ScoreAttackNoRankUIParser m_uiAssetParser;
	private CollectCoinScoreUIController m_uiCtrl;

	
	/// <summary>
	/// Each tier's numeric value is also its index into an enemy's acquirePointValueList, so the
	/// order must match that list.
	/// </summary>
	public enum AcquirePointType
	{
		SMALL,   
		MIDDLE,  
		LARGE,   
		BONUS,   
	};


	public class EnemyAttackInfo
	{
		public int enemyId;
		public int killBonus;
		public int currentAttackCount;
		public List<int> bonusChangeMaxValueList = new List<int>();
		public List<int> acquirePointValueList = new List<int>();
	}

	public void Initialize( CollectCoinsScoreData data, bool isResume )
	{
		m_collectCoinsScoreData	= data;
		
		// A resumed battle continues from the saved score; a fresh one starts from the quest's
		// initial score.
		m_collectCoinsScore = !isResume ? data.InitScore : data.CurrentScore;
		m_collectCoinsScore = Mathf.Clamp( m_collectCoinsScore, 0, 9999999 );
		
		m_attackInfoDict = new Dictionary<int, EnemyAttackInfo>();
		
		List<CollectCoinsScoreData.EnemyAttackInfo> infoList = m_collectCoinsScoreData.EnemyAttackInfoList;
		foreach( CollectCoinsScoreData.EnemyAttackInfo tmpInfo in infoList ) {
			
			EnemyAttackInfo info = new EnemyAttackInfo();
			
			info.enemyId	= tmpInfo.enemyId;
			info.killBonus	= tmpInfo.killBonus;
			// The lists are assigned by reference, so the local info and the data entry share the
			// same list objects.
			info.bonusChangeMaxValueList	= tmpInfo.BonusChangeMaxValueList;
			info.acquirePointValueList		= tmpInfo.AcquirePointValueList;
			info.currentAttackCount			= !isResume ? 0 : tmpInfo.CurrentAttackCount;
			
			// Writing the count back means a fresh start also clears any stale count left in the
			// data.
			tmpInfo.CurrentAttackCount = info.currentAttackCount;
			
			// Dictionary.Add throws on a repeated id, so each enemyId may appear only once in the
			// data list.
			m_attackInfoDict.Add( info.enemyId, info );
		}
		
		m_targetEnemyIdList = m_collectCoinsScoreData.GetEnemyIdList();
		
		BattleBundleManager manager = EL_Singleton<BattleBundleManager>.GetInstance();
		
		Object uiObj = manager.GetEventUIResource( "uip_", data.assetName );
		if( uiObj != null ) {
			
			// Parented under this object, so the UI instance is destroyed together with it.
			m_uiObject = Instantiate( uiObj ) as GameObject;
			m_uiObject.transform.parent = base.gameObject.transform;
			Utils.InitTransform( m_uiObject.transform );
			
			m_uiAssetParser = m_uiObject.AddComponent<ScoreAttackNoRankUIParser>();
			m_uiAssetParser.Parse();

			// Right-anchoring keeps the last digit fixed while the number grows to the left.
			m_uiAssetParser.ScoreFont.anchor = exPlane.Anchor.MidRight;
		}
		
		// Add UIController
		GameObject obj = new GameObject();
		// The popup controller sits beside this object rather than under it, which is why
		// OnDestroy removes it explicitly.
		obj.transform.parent = base.transform.parent;
		
		m_uiCtrl = obj.AddComponent<CollectCoinScoreUIController>();

		// Without a score queue locator the popup controller is not initialised, and later popup
		// requests are guarded by the same check.
		if( m_uiAssetParser != null &&
		   	m_uiAssetParser.ScoreQueueLocator != null ) {
			
			m_uiCtrl.Initialize( m_uiAssetParser.ScoreQueueLocator );
		}
		
		m_collectCoinsScoreData.CurrentScore = m_collectCoinsScore;
		SetText( m_collectCoinsScore );
	}
	
	/// <summary>
	/// Removes the sibling popup object created in Initialize; m_uiCtrl is only set there.
	/// </summary>
	void OnDestroy()
	{
		Destroy( m_uiCtrl.gameObject );
	}
	
	/// <summary>
	/// Writes the number without animation and does nothing when the UI asset or its font is
	/// missing.
	/// </summary>
	public void SetText( int score )
	{
		if( m_uiAssetParser == null ) {
			return;
		}

		
		exSpriteFont font = m_uiAssetParser.ScoreFont;
		if( font == null ) {
			return;
		}

		font.text = score.ToString();
		font.Commit();
	}
	
	
	protected override void OnEnemyReceivedDamage( EventData data )
	{
		if( data.obj is Enemy ) {
			Enemy	enemy = (Enemy)data.obj;

			if( enemy.param == null ) { 
				return;
			}
			
			int		enemyId = enemy.param.id;
			
			if( !IsScorePointTargetEnemy( enemyId ) ) {
				return;
			}
			
			// Hits that land when HP is already zero or below are ignored; kills are scored
			// separately in OnKillEnemy.
			if( enemy.param.currentHp <= 0 ) {
				return;
			}
			
			if( m_attackInfoDict == null ) {
				return;
			}
			
			EnemyAttackInfo info = m_attackInfoDict[enemyId];
			if( info == null ) {
				return;
			}
			
			// The count is raised before the tier is chosen, so the first hit is counted as 1.
			info.currentAttackCount++;
			
			SavaAttackCount( info );
			
			AcquirePointType	type = GetAcquirePointType( info );
			
			// The coin effect plays even when the chosen tier is worth zero points.
			CreateGoldCoinsActEffect( enemy, type );
			
			int acquirePoint = GetScorePoint( info, type );

			if( acquirePoint > 0 ) {
				int beforeScore = m_collectCoinsScore;
				
				m_collectCoinsScore += acquirePoint;
				m_collectCoinsScore = Mathf.Clamp( m_collectCoinsScore, 0, 9999999 );
				
				m_collectCoinsScoreData.CurrentScore = m_collectCoinsScore;
				
				ChangeScoreFontText( beforeScore, m_collectCoinsScore );
				
				if( m_uiAssetParser != null &&
					m_uiAssetParser.ScoreQueueLocator != null ) {
					
					m_uiCtrl.CreateAddNewScoreFont( acquirePoint, m_uiAssetParser.ScoreQueueLocator );
				}
			}
		}
	}
	
	/// <summary>
	/// Looks up the tier's points using the enum value as the list index. With {10, 30, 100},
	/// MIDDLE gives 30 and BONUS (index 3) gives 0, because any list too short for the index yields
	/// 0.
	/// </summary>
	private int GetScorePoint( EnemyAttackInfo info, AcquirePointType pointType ) 
	{
		int	acquirePoint = 0;
		
		int index = (int)pointType;
		if( info.acquirePointValueList.Count > index ) {
			acquirePoint = info.acquirePointValueList[index];
		}
		
		return acquirePoint;
	}

	/// <summary>
	/// Returns the first tier whose limit is at least the hit count, and falls back to LARGE once
	/// the count passes every limit. With limits {3, 8}, hits 1 to 3 give SMALL, hits 4 to 8 give
	/// MIDDLE and hit 9 onward gives LARGE.
	/// </summary>
	private AcquirePointType GetAcquirePointType( EnemyAttackInfo info )
	{
		AcquirePointType	type = AcquirePointType.LARGE;

		int	attackCount = info.currentAttackCount;
		
		List<int> valueList = info.bonusChangeMaxValueList;
		for( int i = 0; i < valueList.Count; i++ ) {
			int value = valueList[i];
			
			if( value >= attackCount ) {
				type = (AcquirePointType)i;

				break;
			}
		}
	
		return type;
	}
	
	private void CreateGoldCoinsActEffect( Enemy enemy, AcquirePointType effectType )
	{
		enemy.CreateGoldCoinsActEffect( effectType );
	}
	
	/// <summary>
	/// Copies the hit count into the first data entry with the same enemy id, so a resumed battle
	/// starts from it.
	/// </summary>
	private void SavaAttackCount( EnemyAttackInfo info )
	{
		List<CollectCoinsScoreData.EnemyAttackInfo> infoList = m_collectCoinsScoreData.EnemyAttackInfoList;
		foreach( CollectCoinsScoreData.EnemyAttackInfo tmpInfo in infoList ) {
			
			if( tmpInfo.enemyId == info.enemyId ) {
				
				// セーブ用設定
				tmpInfo.CurrentAttackCount = info.currentAttackCount;
				
				break;
			}
		}
	}
	
	
	protected override void OnKillEnemy( EventData data )
	{
		if( data.obj is Enemy ) {
			Enemy	enemy = (Enemy)data.obj;
			
			if( enemy.param == null ) {
				return;
			}
			
			int		enemyId = enemy.param.id;
			
			if( !IsScorePointTargetEnemy( enemyId ) ) {
				return;
			}
			
			// The bonus effect plays for every listed enemy that is killed, even when its bonus is
			// zero.
			CreateGoldCoinsActEffect( enemy, AcquirePointType.BONUS );
			
			// The bonus is read from the data object by id, not from the local info's killBonus.
			int	killBonus = m_collectCoinsScoreData.GetEnemyKillBonusScore( enemyId );
			if( killBonus > 0 ) {
				int beforeScore = m_collectCoinsScore;
				
				m_collectCoinsScore += killBonus;
				m_collectCoinsScore = Mathf.Clamp( m_collectCoinsScore, 0, 9999999 );
				
				m_collectCoinsScoreData.CurrentScore = m_collectCoinsScore;
				
				ChangeScoreFontText( beforeScore, m_collectCoinsScore );
				
				if( m_uiAssetParser != null &&
					m_uiAssetParser.ScoreQueueLocator != null ) {

					m_uiCtrl.CreateAddNewScoreFont( killBonus, m_uiAssetParser.ScoreQueueLocator );
				}
			}
		}
	}
	
	private bool IsScorePointTargetEnemy( int EnemyId )
	{
		bool isTarget = false;

		for( int i = 0; i < m_targetEnemyIdList.Count; i++ ) {
			int id = m_targetEnemyIdList[i];

			if( id == EnemyId ) {
				isTarget = true;
				break;
			}
		}

		return isTarget;
	}
	
	/// <summary>
	/// Stops any count-up already running on the font, then tweens the shown number from
	/// beforeScore to score over 0.3 s, calling UpdateScoreUp on each step and CompleteScoreUp at
	/// the end. Because a restarted tween starts at the previous stored total, a quick second hit
	/// can make the displayed number jump.
	/// </summary>
	private void ChangeScoreFontText( int beforeScore, int score )
	{
		if( m_uiAssetParser == null ) {
			return;
		}
		
		exSpriteFont font = m_uiAssetParser.ScoreFont;
		if( font == null ) {
			return;
		}
		
		iTween.Stop( font.gameObject );
		iTween.ValueTo( font.gameObject, iTween.Hash( "from", beforeScore,
													  "to", score,
													  "time", 0.3f,
													  "onupdate", "UpdateScoreUp",
													  "onupdatetarget", base.gameObject,
													  "oncomplete", "CompleteScoreUp",
													  "oncompletetarget", base.gameObject,
													  "easetype", iTween.EaseType.linear,
													  "absolutecomplete", true ) );
	}
	
	private void UpdateScoreUp( int param )
	{
		m_uiAssetParser.ScoreFont.text = param.ToString();
		m_uiAssetParser.ScoreFont.Commit();
	}	
	
	/// <summary>
	/// Ends on the stored total, so the counter shows the exact score whatever value the tween last
	/// reported.
	/// </summary>
	private void CompleteScoreUp()
	{
		m_collectCoinsScore = Mathf.Clamp( m_collectCoinsScore, 0, 9999999 );
			
		m_uiAssetParser.ScoreFont.text = m_collectCoinsScore.ToString();
		m_uiAssetParser.ScoreFont.Commit();
	}
}
