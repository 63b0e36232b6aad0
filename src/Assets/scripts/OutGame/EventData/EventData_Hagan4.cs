/*
 * Turns event JSON into panic skill templates, a skill use limit and three effect asset
 * name/version pairs, then serves battle code through static helpers that read this same instance
 * back from the current quest step's event info. A panic action is built by casting an enemy
 * action to a skill action, mapping its enemy skill type to a panic skill type, finding the first
 * stored template of that type and adjusting a clone from the enemy's skill parameters.
 * GetBattleAssets lists the three effect names for bundle loading, and the three effect getters
 * later fetch the loaded objects by the same names. Selectable enemies are the living enemies
 * whose IDs appear in a supporter's trigger list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// [Event] 闇鍋4 - パニックガチャファイン
/// バトル個別で持つモックデータ
/// </summary>
public class EventData_Hagan4 : AbstractData
{
	// Public Members

	// 武器切り替え.
	public SkillData[] enemyPanicSkillDatas;

	// 敵パニックエフェクト
	public string enemyPanicAttackEffectName;
	public int enemyPanicAttackEffectAssetVersion;

	// 敵選択画面背景エフェクト
	public string enemySelectViewBGEffectName;
	public int enemySelectViewBGEffectVersion;

	// 操作可能敵エフェクト
	public string selectableEnemyEffectName;
	public int selectableEnemyEffectVersion;

	/// <summary>
	/// Set only by json2Data and read through GetSkillLimit; stays 0 when no supporter entry
	/// carries the limit key.
	/// </summary>
	private int m_UseSkillLimit;

	// JSONキー
	static readonly string KEY_ENEMY_PANIC_SKILL_DATA_LIST					= "emyPncSklLst";
	static readonly string KEY_SKILL_LIMIT_COUNT							= "useLmtCnt";
	static readonly string KEY_ENEMY_PANIC_ATTACK_EFFECT_ASSET_NAME			= "emyPncEffAstName";
	static readonly string KEY_ENEMY_PANIC_ATTACK_EFFECT_ASSET_VERSION		= "emyPncEffAstVer";
	static readonly string KEY_SELECT_ENEMIES_VIEW_BACKGROUND_EFFECT_ASSET_NAME		= "selectEmyBGEffAstName";
	static readonly string KEY_SELECT_ENEMIES_VIEW_BACKGROUND_EFFECT_ASSET_VERSION	= "selectEmyBGEffAstVer";
	static readonly string KEY_SELECTABLE_ENEMY_EFFECT_ASSET_NAME			= "selectableEmyEffAstName";
	static readonly string KEY_SELECTABLE_ENEMY_EFFECT_ASSET_VERSION		= "selectableEmyEffAstVer";



	/// <summary>
	/// JSONパース関数
	/// </summary>
	public override void json2Data( JSONObject jsonObj )
	{
		// Null when the list key is absent, which GetHaganPanicSkillData treats as having no
		// templates.
		enemyPanicSkillDatas = GetEnemyPanicSkillDataArray( jsonObj );
		m_UseSkillLimit = GetUsageSkillLimitCount( jsonObj );
		enemyPanicAttackEffectName = getJsonStrField( jsonObj, KEY_ENEMY_PANIC_ATTACK_EFFECT_ASSET_NAME );
		enemyPanicAttackEffectAssetVersion = getJsonIntField( jsonObj, KEY_ENEMY_PANIC_ATTACK_EFFECT_ASSET_VERSION );
		enemySelectViewBGEffectName = getJsonStrField( jsonObj, KEY_SELECT_ENEMIES_VIEW_BACKGROUND_EFFECT_ASSET_NAME );
		enemySelectViewBGEffectVersion = getJsonIntField( jsonObj, KEY_SELECT_ENEMIES_VIEW_BACKGROUND_EFFECT_ASSET_VERSION );
		selectableEnemyEffectName = getJsonStrField( jsonObj, KEY_SELECTABLE_ENEMY_EFFECT_ASSET_NAME );
		selectableEnemyEffectVersion = getJsonIntField( jsonObj, KEY_SELECTABLE_ENEMY_EFFECT_ASSET_VERSION );
	}
	
	/// <summary>
	/// Builds one SkillData per JSON list entry, in list order, through json2Skill; each entry is
	/// cast to JSONObject.
	/// </summary>
	private static SkillData[] GetEnemyPanicSkillDataArray( JSONObject jsonObj )
	{
		if( !jsonObj.HasField( KEY_ENEMY_PANIC_SKILL_DATA_LIST ) )
		{
			return null;
		}
		
		ArrayList jsonList = jsonObj.GetField( KEY_ENEMY_PANIC_SKILL_DATA_LIST ).list;
		SkillData[] skillDataArray = new SkillData[ jsonList.Count ];
		
		// The array is sized from the list count, so both bounds are equal and every slot gets
		// filled.
		for( int i = 0, length = jsonList.Count, dataNum = skillDataArray.Length; i < length && i < dataNum; i++ )
		{
			SkillData skillData = new SkillData();
			skillData.json2Skill( (JSONObject)jsonList[i] );
			skillDataArray[ i ] = skillData;
		}
		
		return skillDataArray;
	}
	
	/// <summary>
	/// 武器切り替えスキルを使用できる回数を返す
	/// </summary>
	private static int GetUsageSkillLimitCount( JSONObject jsonObj )
	{
		/* ここではこのフィールドからしか取得しなそうなのでgetJsonIntField()は使わず細かく指定した */
		if( !jsonObj.HasField( "supporters" ) ) {
			return 0;
		}
	
		// Reads the top-level "supporters" array directly; a missing key or a null list gives 0.
		ArrayList jsonList = jsonObj.GetField( "supporters" ).list;
		if( jsonList == null )
		{
			return 0;
		}
		
		int jsonCount = jsonList.Count;
		
		
		// Returns the limit from the first supporter entry that has it, so entries [{},
		// {useLmtCnt:3}, {useLmtCnt:5}] give 3 and later entries are ignored.
		for( int i=0, length = jsonList.Count; (i<length) && (i<jsonCount); i++ )
		{
			if( !( (JSONObject) jsonList[i] ).HasField( KEY_SKILL_LIMIT_COUNT ) )
			{
				continue;
			}
			
			return ((JSONObject) jsonList[i] ).GetInt( KEY_SKILL_LIMIT_COUNT );
		}
		
		return 0;
	}

/// <summary>
/// データチェック
/// </summary>
public override bool validateData()
{
	// No checks are made; parsed data is always accepted.
	return true;
}

/// <summary>
/// 武器切り替えスキルを使用できる回数を返す
/// </summary>
public int GetSkillLimit()
{
	return m_UseSkillLimit;
}

/// <summary>
/// パニック状態となった敵の行動を返す
/// </summary>
public static SkillData GetHaganPanicAction( Enemy enemy, EnemyAction enemyAction )
{
	// Only skill actions can become panic actions; any other action returns null.
	EnemyAction_Skill enemySkillAction = enemyAction as EnemyAction_Skill;
	if( enemySkillAction == null )
	{
		return null;
	}
	EnemySkillData enemySkillData = enemySkillAction.GetEnemySkillData();
	if( enemySkillData == null )
	{
		return null;
	}
	// An enemy skill type with no mapping becomes None, which only finds a template if one is
	// stored with that type.
	SkillData.Type haganSkillType = EnemySkillType2HaganPanicSkillType( (EnemySkillData.Type)enemySkillData.type );
	SkillData haganSkillData = GetHaganPanicSkillData( haganSkillType );
	
	return ProcessHaganPanicSkillData( enemy, haganSkillData, enemySkillData );
}

/// <summary>
/// Three enemy skill types have panic counterparts; every other type maps to None.
/// </summary>
private static SkillData.Type EnemySkillType2HaganPanicSkillType( EnemySkillData.Type type )
{
	switch( type )
	{
		case EnemySkillData.Type.DeathSend:	return SkillData.Type.DeathWarrant;
		case EnemySkillData.Type.Curse:		return SkillData.Type.BreakAttack;
		case EnemySkillData.Type.DamageBlock:	return SkillData.Type.PartyATFiled;
	}
	return SkillData.Type.None;
}

// EventInfoの取得
private static EventData_Hagan4 GetEventData()
{
	// The runtime helpers depend on this lookup, so they return null when there is no current
	// quest step or its event data is missing.
	QuestStepData questStepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();
	if( questStepData == null || questStepData.eventInfo == null || questStepData.eventInfo.eventData == null )
	{
		return null;
	}
	
	// The as cast yields null when the step carries another event's data.
	return questStepData.eventInfo.eventData as EventData_Hagan4;
}

private static SkillData GetHaganPanicSkillData( SkillData.Type skillDataType )
{
	EventData_Hagan4 eventData = GetEventData();
	if( eventData == null || eventData.enemyPanicSkillDatas == null )
	{
		return null;
	}
	
	// The first non-null template of the requested type wins; later templates of the same type are
	// ignored.
	foreach( SkillData skillData in eventData.enemyPanicSkillDatas )
	{
		if( skillData == null )
		{
			continue;
		}
		
		if( skillData.type != (int)skillDataType )
		{
			continue;
		}
		
		return skillData;
	}
	
	return null;
}

private static SkillData ProcessHaganPanicSkillData( Enemy enemy, SkillData skillDataSource, EnemySkillData enemySkillData )
{
	if( skillDataSource == null || enemySkillData == null )
	{
		return null;
	}
	
	// Adjustments below are made on the object returned by Clone, not on the stored template
	// reference.
	SkillData haganPanicAction = skillDataSource.Clone();
	
	switch( (SkillData.Type)(haganPanicAction.type) )
	{
		// オーバーキル
		case SkillData.Type.DeathWarrant:
			// Types other than the three cases return the clone without changes.
			haganPanicAction.param = enemySkillData.param3; // param3が攻撃力倍率
			break;
		
		// 武器破壊
		case SkillData.Type.BreakAttack:
			// The flags depend only on the enemy's attribute value, not on the enemy skill's
			// parameters.
			SetBreakAttackSkillAttr( ref haganPanicAction, enemy.GetAttr() );
			break;
		
		// 攻撃掻き消し
		case SkillData.Type.PartyATFiled:
			// param1 is divided by 100 and rounded up: 250 gives 2.5 and then 3, 200 gives 2, 0
			// gives 0.
			haganPanicAction.param = Mathf.CeilToInt( enemySkillData.param1 / 100f );
			haganPanicAction.param3 = enemySkillData.param3;
			break;
	}
	
	return haganPanicAction;
}

/// <summary>
/// 武器破壊の属性付与設定
/// </summary>
private static void SetBreakAttackSkillAttr( ref SkillData skillData, int attr )
{
	// All five flags are cleared first, so exactly one ends up set.
	skillData.fire = 0;
	skillData.water = 0;
	skillData.thunder = 0;
	skillData.dark = 0;
	skillData.light = 0;
		
	// Attribute 1 sets water, 2 sets thunder, and any other value, light and dark included, falls
	// through to fire.
	switch( attr )
	{
		case 1:		skillData.water = 1;	break;	// 水
		case 2:		skillData.thunder = 1;	break;	// 雷
		default:	skillData.fire = 1;		break;	// 炎
	}
}

/// <summary>
/// 戦闘アセット1
/// </summary>
public static List<BattleBundleManager.BattleAssetFileData> GetBattleAssets( AbstractData eventData )
{
	// The list is never null: null or foreign event data yields an empty list.
	List<BattleBundleManager.BattleAssetFileData> assetList = new List<BattleBundleManager.BattleAssetFileData>();
	
	if( eventData == null )
	{
		return assetList;
	}

	EventData_Hagan4 data = eventData as EventData_Hagan4;
	
	if( data == null )
	{
		return assetList;
	}

	// Entries are added in this order, each skipped when its name is empty, and all three use the
	// EFFECT_ACT type.
	CreateAndAddBattleAssetFileData( ref assetList,
		data.enemyPanicAttackEffectName,
		data.enemyPanicAttackEffectAssetVersion,
		BattleBundleManager.BattleAssetFileData.BattleAssetType.EFFECT_ACT
	);

	CreateAndAddBattleAssetFileData( ref assetList,
		data.enemySelectViewBGEffectName,
		data.enemySelectViewBGEffectVersion,
		BattleBundleManager.BattleAssetFileData.BattleAssetType.EFFECT_ACT
	);

	CreateAndAddBattleAssetFileData( ref assetList,
		data.selectableEnemyEffectName,
		data.selectableEnemyEffectVersion,
		BattleBundleManager.BattleAssetFileData.BattleAssetType.EFFECT_ACT
	);
	
	return assetList;
}

/// <summary>
/// BattleAssetFileDataを作成し、リストに追加する
/// </summary>
private static void CreateAndAddBattleAssetFileData( ref List<BattleBundleManager.BattleAssetFileData> fileList, string assetName, int assetVer, BattleBundleManager.BattleAssetFileData.BattleAssetType type = BattleBundleManager.BattleAssetFileData.BattleAssetType.EFFECT_ACT )
{
	if(	fileList == null )
	{
		return;
	}
	
	// Only the name is checked; an empty name adds nothing, and the version is passed through as
	// given.
	if( string.IsNullOrEmpty( assetName ) )
	{
		return;
	}
	
	BattleBundleManager.BattleAssetFileData file = new BattleBundleManager.BattleAssetFileData( assetName, assetVer, type );
	
	fileList.Add( file );
}

/// <summary>
/// 禍 - 汝の観測者
/// 強制敵個人パニックエフェクトの読み込み済みGameObjectを取得する
/// </summary>
public static GameObject GetEnemyPanicAttackEffect()
{
	EventData_Hagan4 eventData = GetEventData();
	if( eventData == null )
	{
		return null;
	}
	
	// Looks up the same name that GetBattleAssets queued, so the asset is found only after that
	// list was loaded.
	return GetBattleBundle( eventData.enemyPanicAttackEffectName, "eact_" );
}

/// <summary>
/// 禍 - 汝の観測者
/// 敵選択背景エフェクトの読み込み済みGameObjectを取得する
/// </summary>
public static GameObject GetSelectEnemiesViewBGEffect()
{
	EventData_Hagan4 eventData = GetEventData();
	if( eventData == null )
	{
		return null;
	}
	
	return GetBattleBundle( eventData.enemySelectViewBGEffectName, "eact_" );
}

/// <summary>
/// 禍 - 汝の観測者
/// 選択敵エフェクトの読み込み済みGameObjectを取得する
/// </summary>
public static GameObject GetSelectableEnemyEffect()
{
	EventData_Hagan4 eventData = GetEventData();
	if( eventData == null )
	{
		return null;
	}
	
	return GetBattleBundle( eventData.selectableEnemyEffectName, "eact_" );
}

/// <summary>
/// Returns null when the manager is missing, the name is empty, or the resource is not a
/// GameObject.
/// </summary>
private static GameObject GetBattleBundle( string assetName, string prefix )
{
	BattleBundleManager bundleManager = EL_Singleton<BattleBundleManager>.GetInstance();
	if( bundleManager == null )
	{
		return null;
	}
	
	if( string.IsNullOrEmpty( assetName ) )
	{
		return null;
	}
	
	UnityEngine.Object asset = bundleManager.GetEventUIResource( prefix, assetName );
	

	if( asset == null || !( asset is GameObject ) )
	{
		return null;
	}
	
	return (GameObject)asset;
}

/// <summary>
/// 禍 - 汝の観測者
/// 操作可能リストに登録されたenemyを返す
/// </summary>
public static List<Enemy> GetSelectableEnemyList( Supporter supporter )
{
	List<Enemy> selectableEnemyList = new List<Enemy>();

	// A supporter with no trigger list gets an empty list, never null.
	int[] triggerEnemies = supporter.GetTriggerEnemies();
	if( triggerEnemies == null )
	{
		return selectableEnemyList;
	}
	
	// The result keeps the order in which GetAllEnemy returns the enemies.
	Enemy[] enemyArray =  EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
	foreach( Enemy enemy in enemyArray )
	{
		if( !IsSelectableEnemy( enemy, triggerEnemies ) )
		{
			continue;
		}
		
		selectableEnemyList.Add( enemy );
	}
	
	return selectableEnemyList;
}

/// <summary>
/// 選択できる敵かどうかを評価する
/// </summary>
private static bool IsSelectableEnemy( Enemy enemy, int[] selectableEnemyIds )
{
	// A dead enemy is excluded even when its ID is listed.
	if( enemy == null || enemy.IsDead() || selectableEnemyIds == null )
	{
		return false;
	}
	
	for( int i=0, length = selectableEnemyIds.Length; i<length; i++ )
	{
		if( enemy.GetEnemyID() != selectableEnemyIds[i] )
		{
			continue;
		}
		
		// HIT
		return true;
	}
	
	return false;
}

};
