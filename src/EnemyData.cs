/*
 * Represents one enemy in battle. It holds master stats, current HP and turn counter, skills, an
 * AI definition, and optional raid, revival, endless-battle and multi-coop data. json2Card fills
 * all of this from one JSON object. It can switch some shared key names to short forms, randomises
 * the starting turn counter, and assembles the EnemyAIData from several separate AI fields through
 * that class's Attach methods. SetEnemyData and CopyEnemyData copy another enemy: the AI is
 * deep-copied, while most other reference fields are shared. The damage methods at the end track
 * per-turn and total damage in musouEnemyData, and each one becomes a no-op or returns a default
 * when that object is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
public class EnemyData : CardData
{
	/// <summary>
	/// These keys are public, static and writable, so changeVariableNameForEnemyData can rewrite
	/// some of them. A rewritten value stays in effect for every later parse in the process.
	/// </summary>
	public static string LEVEL         = "level";
	public static string HP            = "hp";
	public static string ATTACK        = "attack";
	public static string TURN          = "turn";
	public static string TARGET        = "target";
	public static string CURRENT_HP    = "currentHp";
	public static string CURRENT_TURN  = "currentTurn";
	public static string STATUS        = "status";
	public static string SKILL         = "enemySkill";
	public static string SKILLS		   = "enemySkills";
	public static string AI            = "enemyAI";
	/// <summary>
	/// Each of these keys holds its own AI object. json2Card takes only the "gambits" array from
	/// it.
	/// </summary>
	public static string ANGRY_AI      = "angAi";
	public static string COUNTER_AI    = "cntrAi";
	public static string IMMIDIATE_ANGRY_AI = "angAftAi";
	public static string ANGRY_CONDITION_PARAM = "angCnd";
	public static string DEATH_AFTER_AI = "dthAftAi";
	public static string ENEMY_STATE	= "emySt";
	public static string PREEMPTIVE_ATTACK = "preemptiveAttack";

	// 機能追加(敵が常時装備)←【配置データ(enemy)への追加】＝エリアのキャラマスター
	//項目;意味;属性;型;対応する圧縮キー
	//存在しない場合はフィールドを見ない
	//"preemptiveAttack";"先制攻撃を行う";敵;bool
	private readonly string RAID_ATK_TIME  = "atkTiming";
	private readonly string RAID_ENEMY_TYPE  = "cprType";
	private readonly string RAID_MODEL_NAME = "cprModel";
	private readonly string RAID_ANIM_DIR_NAME = "cprAnm";
	private readonly string RAID_TEX_NAME = "cprTex";
	private readonly string RAID_TEX_NAME_LIST = "cprTexList";
	private readonly string RAID_PENALTY = "cprMsPn";
	private readonly string RAID_TO_FAINT_COUNT = "cprToFntCnt";
	private readonly string RAID_FAINT_TIME = "cprFntTm";
	private readonly string RAID_FAINT_DAMAGE = "cprFntDmg";

	private readonly string REVIVAL_ENEMY_ID = "revId";
	private readonly string REVIVAL_TYPE = "revTy";
	
	/// <summary>
	/// These flags are read as ints, and only the value 1 counts as true. None of them sets the
	/// counter multi-action flag.
	/// </summary>
	private readonly string MULT_AI_FLAG = "mltAiFlg";
	private readonly string MULT_ANGRY_AI_FLAG = "mltAngAiFlg";
	private readonly string MULT_IMMIDIATE_ANGRY_AI_FLAG = "mltAngAftAiFlg";
	private readonly string MULTI_DEATH_AFTER_AI_FLAG = "mltDthAftAiFlg";

	
	private readonly string FEATURE_TYPE = "bufR";
	private readonly string DROP_EXPLAIN = "dropEx";
	private readonly string ENDLESS_BATTLE_ORB = "edlsOrbNum";
	public static string IS_STRONG = "isStrong";

	private static readonly string KEY_PVNMUSOU_ENEMY = "enemyCorps";
	private static readonly string KEY_PVNMUSOU_3D_AVATAR_ASSET_NAME = "avatarAssetName";
	private static readonly string KEY_PVNMUSOU_3D_AVATAR_ASSET_VER = "avatarAssetVer";
	private static readonly string KEY_PVNMUSOU_BASE_HP = "hitPerDamage";

	/// <summary>
	/// Used as enemyHpBase when a multi-coop entry has no "hitPerDamage" key.
	/// </summary>
	public const int DEFAULT_HP_BASE = 1000 ;

	/// <summary>
	/// Prefix for GetGUID. A missing player status produces "ENEMY-NULL-" plus the id instead.
	/// </summary>
	private const string GUID_PREFIX = "ENEMY-" ;		// ユーザーID＋ENEMY_ID = GUID

	/// <summary>
	/// These are the values expected in target.
	/// </summary>
	public const int TARGET_SINGLE = 2;
	public const int TARGET_ALL = 3;
	public const int TARGET_AI_SELECTED = 4;

	public void SetupBySaveJson() { }

	public int id ;
	public int level ;
	public int hp;
	public int attack;
	public int turn;
	public int target;
	public int initAttr; //初期属性
	/// <summary>
	/// The base for UpdateMaxHp, so bonuses are always applied to the loaded value and never to an
	/// already boosted hp.
	/// </summary>
	public int initMaxHp;//初期hp
	public int currentHp;
	public int currentTurn;
	public int additionalTurn;//targetTurnの加算分
	public Enemy.Status status;
	public bool preemptiveAttack;
	public bool isStrong;										// Wiki表記 | 強敵の有無
	public ExtraAuraType extraAuraType;

	public List<EnemySkillData> skill;	// 単数が基本、dataクラスは複数管理に
	public EnemyAIData ai ;
	public EnemyStateData enemyStateData;

	public bool isProcessAttack ;

	//レイドボス情報
	public int raidAtkSec;
	public string raidModelName;
	public string raidAnimDirName;
	public int raidEnemyType = 0;
	public int raidPenalty = 0;
	public int raidToFaintCount = 0;
	public int raidFaintTime = 0;
	public float raidFaintDamage = 0;
	public List<string> raidModelTexList = new List<string>();
	public Texture2D[] m_raidModelTexList = null;//生成時にraidModelTexList分のTextureを格納しキャッシュしておく(次回利用時の生成負荷低減のため)

	public int revivalEnemyId = 0;//蘇生対象の敵ID
	public int revivalType = 0;

	public int featureType  = 0;//敵エネミーの状態(0:通常 1:霧(自身の情報が見えない))
	public int endlessBattleOrb  = 0;//エンドレスバトル奥の宝箱フラグ
	public string dropExplain = null;//エンドレスバトル奥の宝箱の説明文

	// PvNメンバーデータ
	public PvnMusouEnemyData musouEnemyData = null;
	public int barrierValue = 0;
	public int estimateBarrierValue = 0;
	public int absoluteLayerBlockValue = 0;//0超えていれば絶対防御
	public int estimateAbsoluteLayerBlockValue = 0;
	public bool isEscaped = false;

	//設置タワーの防御力上昇アタックカウント
	public int increaseGuardAttackCount = 0;
	public int simulateIncreaseGuardAttackCount = 0;

	//ロックかかってるか
	public int lockHpPersent = 0;

	/// <summary>
	/// The stored numbers skip 2–5, so values must match these exactly. json2Card assigns only
	/// Normal, and only for strong enemies.
	/// </summary>
	public enum ExtraAuraType{
		None = 0,			// 何もなし
		Normal = 1,			// 通常
		OverKill = 6,		// オーバーキルボーナス
		KillReward = 7,		// 撃破報酬
		CanHaganPanic = 8,  //徊眼に対するパニック 名称は暫定。主に闇属性の攻撃力上昇に使ってるため、そこら辺の方がいいかも
	}

	public bool isForceNormalAttack;

	public EnemyData()
	{
	}

	/// <summary>
	/// The short-key switch must run before ID is read, or the wrong key would be looked up.
	/// json2CardData then fills the base-class fields, including attr, which is captured below.
	/// </summary>
	public void json2Card(JSONObject jsonObject) {
		if(isShortJsonVersion()) { changeVariableNameForEnemyData(); }
		id = getJsonIntField( jsonObject, ID, 0 );
		json2CardData( jsonObject );

		level = getJsonIntField( jsonObject, LEVEL, 0 );
		hp = getJsonIntField( jsonObject, HP, 0 );
		attack = getJsonIntField( jsonObject, ATTACK, 0 );
		turn = getJsonIntField( jsonObject, TURN, 0 );
		target = getJsonIntField( jsonObject, TARGET, 0 );

		// These snapshots feed UpdateMaxHp and let later code compare the current state against
		// the loaded values.
		initAttr = attr;
		initMaxHp = hp;

		//体力はnullの可能性があるので存在フィールドをチェック
		if( jsonObject.HasField( CURRENT_HP ) ) {
			currentHp = getJsonIntField( jsonObject, CURRENT_HP, 0 );
		} else {
			currentHp = hp;
		}
		
		//ターンはnullの可能性があるので存在フィールドをチェック
		if( jsonObject.HasField( CURRENT_TURN ) ) {
			currentTurn = getJsonIntField( jsonObject, CURRENT_TURN, 0 );
		} else if( EL_Singleton<GameManager>.GetInstance().IsDefender()
		          || EL_Singleton<GameManager>.GetInstance().IsCoop2P() ){
			//防衛戦エネミーはすべて1ターンに
			currentTurn = turn;
		}else{
			// Random.Range(-1,2) on ints yields -1, 0 or 1. With turn = 3 the start is 2, 3 or 4.
			currentTurn = turn + UnityEngine.Random.Range(-1,2); //[-1 - 1]
		}
		// Prevents a counter of zero or below. For example, turn = 1 with a roll of -1 gives 0,
		// which is raised to 1.
		currentTurn = Mathf.Max(1,currentTurn);

		status = Enemy.Status.None;
		if( jsonObject.HasField( STATUS ) ) {
			status = (Enemy.Status)getJsonIntField( jsonObject, STATUS, 0 );
		}

		// The multi-skill list takes precedence over the single-skill field. With neither present,
		// skill stays null, not empty.
		skill = null;
		if (jsonObject.HasField (SKILLS)) {
			skill = new List<EnemySkillData>();
			JSONObject skillObj = jsonObject.GetField(SKILLS);
			foreach(JSONObject obj in skillObj.list) {
				EnemySkillData enemySkill = new EnemySkillData();
				enemySkill.json2Skill( obj );
				skill.Add( enemySkill );
			}
		}else if( jsonObject.HasField( SKILL ) ) {
			skill = new List<EnemySkillData>();
			EnemySkillData enemySkill = new EnemySkillData();
			enemySkill.json2Skill( jsonObject.GetField( SKILL ) );
			skill.Add( enemySkill );
		}

		// Sub-AIs are merged only when the main AI exists. The first-angry AI is read only inside
		// the angry branch, so it is ignored without ANGRY_AI.
		if( jsonObject.HasField( AI ) ) {
			ai = new EnemyAIData();
			ai.json2EnemyAIData( jsonObject.GetField( AI ) );

			// 怒り状態AI
			if(jsonObject.HasField( ANGRY_AI ))
			{
				EnemyAIData angryData = new EnemyAIData();
				angryData.json2EnemyAIData(jsonObject.GetField( ANGRY_AI ));
				// Only the angry object's gambits are used. The angry trigger values come from the
				// main AI's own fields, or from ANGRY_CONDITION_PARAM, which overrides them.
				ai.AttachAngryGambitData(angryData.gambits);

				// パラメータ
				if(jsonObject.HasField(ANGRY_CONDITION_PARAM)){
					JSONObject paramJson = jsonObject.GetField( ANGRY_CONDITION_PARAM );
					if(paramJson != null){
						ai.AttachAngryParam(paramJson);
					}
				}

				if(jsonObject.HasField(IMMIDIATE_ANGRY_AI)){
					EnemyAIData firstAngryData = new EnemyAIData();
					firstAngryData.json2EnemyAIData(jsonObject.GetField(IMMIDIATE_ANGRY_AI));
					ai.AttachImmidiateAngryGambitData(firstAngryData.gambits);
				}
			}

			if(jsonObject.HasField( COUNTER_AI )){
				// カウンター状態AI
				EnemyAIData counterData = new EnemyAIData();
				counterData.json2EnemyAIData(jsonObject.GetField( COUNTER_AI ));
				ai.AttachCounterGambitData(counterData.gambits);
			}

			// 死に際AI
			if(jsonObject.HasField(DEATH_AFTER_AI)){
				EnemyAIData deathAfterAI = new EnemyAIData();
				deathAfterAI.json2EnemyAIData(jsonObject.GetField(DEATH_AFTER_AI));
				ai.AttachDeathAfterGambitData(deathAfterAI.gambits);
			}

			// 複数行動するか
			ai.isMultiActionGambit = (jsonObject.GetInt(MULT_AI_FLAG, 0)==1);//通常
			ai.isMultiActionAngryGambit = (jsonObject.GetInt(MULT_ANGRY_AI_FLAG, 0)==1);//怒り状態
			ai.isMultiActionFirstAngryGambit = (jsonObject.GetInt(MULT_IMMIDIATE_ANGRY_AI_FLAG, 0)==1);//怒りになる最初の行動
			ai.isMultiActionDeathAfterGambit = (jsonObject.GetInt(MULTI_DEATH_AFTER_AI_FLAG, 0)==1);//死に際
		}

		if(jsonObject.HasField(ENEMY_STATE)){
			enemyStateData = new EnemyStateData();
			enemyStateData.Json2Data(jsonObject.GetField(ENEMY_STATE));
		}

		// A missing key gives false, so stale values from an earlier parse into the same object do
		// not persist.
		if (jsonObject.HasField (PREEMPTIVE_ATTACK)) {
			preemptiveAttack = jsonObject.GetBool(PREEMPTIVE_ATTACK, false);
		} else {
			preemptiveAttack = false;
		}

		// A strong enemy gets the Normal aura. Otherwise extraAuraType keeps its current value
		// (None on a new object).
		isStrong = jsonObject.GetBool(IS_STRONG, false);
		if(isStrong){
			extraAuraType = ExtraAuraType.Normal;
		}
		
		//レイド情報の生成
		if(jsonObject.HasField(RAID_ATK_TIME)){raidAtkSec = getJsonIntField (jsonObject, RAID_ATK_TIME, 0);}
		// Names are converted with convertJSONUnicode2UTF8WithoutEncoding. Absent keys leave the
		// earlier value, or null.
		if(jsonObject.HasField(RAID_MODEL_NAME)){raidModelName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, RAID_MODEL_NAME));}
		if(jsonObject.HasField(RAID_ANIM_DIR_NAME)){raidAnimDirName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, RAID_ANIM_DIR_NAME));}

		//リストで来た場合はリストとして保存
		if (jsonObject.HasField (RAID_TEX_NAME_LIST)) {
			// The list form wins over the single texture field. Empty names are skipped and ".png"
			// is appended. Entries are added to the existing list, which is not cleared first.
			ArrayList list = jsonObject.GetField (RAID_TEX_NAME_LIST).list;
			if (list != null) {
				foreach (JSONObject json in list) {
					string texName = convertJSONUnicode2UTF8WithoutEncoding (json.str);
					if (!string.IsNullOrEmpty (texName)) {
						raidModelTexList.Add (texName + ".png");
					}
				}
			}
		} 
		//シングルフィールドで取得できた場合はリストで格納
		else if (jsonObject.HasField (RAID_TEX_NAME)) {
			string texName = convertJSONUnicode2UTF8WithoutEncoding (getJsonStrField (jsonObject, RAID_TEX_NAME));
			if (!string.IsNullOrEmpty (texName)) {
				raidModelTexList.Add (texName + ".png");
			}
		}
		

		// Each field changes only when its key is present, so absent keys keep the initializer
		// default (0).
		if(jsonObject.HasField(RAID_ENEMY_TYPE)){raidEnemyType = getJsonIntField (jsonObject, RAID_ENEMY_TYPE, 0);}//レイドボスのモンスター属性
		if(jsonObject.HasField(RAID_PENALTY)){raidPenalty = getJsonIntField (jsonObject, RAID_PENALTY, 0);}
		if(jsonObject.HasField(RAID_TO_FAINT_COUNT)){raidToFaintCount = getJsonIntField (jsonObject, RAID_TO_FAINT_COUNT, 0);}
		if(jsonObject.HasField(RAID_FAINT_TIME)){raidFaintTime = getJsonIntField (jsonObject, RAID_FAINT_TIME, 0);}
		if(jsonObject.HasField(RAID_FAINT_DAMAGE)){raidFaintDamage = getJsonFloatField (jsonObject, RAID_FAINT_DAMAGE, 0);}
		if(jsonObject.HasField(REVIVAL_ENEMY_ID)){revivalEnemyId = getJsonIntField (jsonObject, REVIVAL_ENEMY_ID, 0);}
		if(jsonObject.HasField(REVIVAL_TYPE)){revivalType = getJsonIntField (jsonObject, REVIVAL_TYPE, 0);}
		if(jsonObject.HasField(FEATURE_TYPE)){featureType = getJsonIntField (jsonObject, FEATURE_TYPE, 0); }

		if(jsonObject.HasField(ENDLESS_BATTLE_ORB)){endlessBattleOrb = getJsonIntField (jsonObject, ENDLESS_BATTLE_ORB, 0);}

				
		if(jsonObject.HasField(DROP_EXPLAIN)){dropExplain = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, DROP_EXPLAIN));}

		// Reset first so that reusing an object for an enemy without multi-coop data does not keep
		// the old entry.
		musouEnemyData = null;
		if (jsonObject.HasField (KEY_PVNMUSOU_ENEMY)) {
			// マルチコラボイベント専用、ほとんどの敵は持っていない
			ParsePvnMusouInfo(jsonObject.GetField(KEY_PVNMUSOU_ENEMY));
		}
	}

	/// <summary>
	/// Builds fresh multi-coop data. A missing avatar name gives an empty string with version 1,
	/// and every damage and count counter starts at 0.
	/// </summary>
	private void ParsePvnMusouInfo(JSONObject jsonObject){

		musouEnemyData = new PvnMusouEnemyData();

		string avatarAssetName = convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_PVNMUSOU_3D_AVATAR_ASSET_NAME, string.Empty));
		int avatarAssetVer = jsonObject.GetInt(KEY_PVNMUSOU_3D_AVATAR_ASSET_VER, 1);
		musouEnemyData.avatar = new AssetFileData( avatarAssetName, avatarAssetVer );
		musouEnemyData.enemyHpBase = jsonObject.GetInt( KEY_PVNMUSOU_BASE_HP, DEFAULT_HP_BASE );

		musouEnemyData.totalDamage = 0;
		musouEnemyData.prevTurnTotalDamage = 0;
		musouEnemyData.currentTurnTotalAttackDamage = 0;
		musouEnemyData.currentTurnTotalSkillDamage = 0;
		musouEnemyData.pvnMusouRenderCount = 0;
		musouEnemyData.pvnMusouBlowAwayCount = 0;
	}

	public void printEnemyData() {

	}

	/// <summary>
	/// The check is id &gt; 0, so an entry whose ID was missing (read as 0) fails.
	/// </summary>
	public override bool validateData() {
		if(id > 0){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rewrites the static keys ID (shared with every CardData), LEVEL and ATTACK. The other keys,
	/// such as HP, keep their long names.
	/// </summary>
	private void changeVariableNameForEnemyData()
	{
		CardData.ID		= "a";
		LEVEL			= "ah";
		ATTACK			= "aj";
	}

	/// <summary>
	/// Most fields are copied as-is. The skill list, state data, texture names and cache, and
	/// musouEnemyData are shared by reference. barrierValue, the absolute-layer values, isEscaped
	/// and the guard attack counts are not copied.
	/// </summary>
	public void SetEnemyData( EnemyData data ) {
		this.id = data.id;
		this.level = data.level;
		this.hp = data.hp;
		this.attack = data.attack;
		this.turn = data.turn;
		this.target = data.target;
		this.initAttr = data.initAttr;
		this.initMaxHp = data.initMaxHp;
		this.currentHp = data.currentHp;
		this.currentTurn = data.currentTurn;
		this.additionalTurn = data.additionalTurn;
		this.status = data.status;
		this.skill = data.skill;
		this.ai = data.ai;
		this.enemyStateData = data.enemyStateData;
		this.preemptiveAttack = data.preemptiveAttack;
		this.isStrong = data.isStrong;			
		this.extraAuraType = data.extraAuraType;
		this.raidAtkSec = data.raidAtkSec;
		this.raidModelName = data.raidModelName;
		this.raidAnimDirName = data.raidAnimDirName;
		this.raidModelTexList = data.raidModelTexList;
		this.raidEnemyType = data.raidEnemyType;
		this.raidPenalty = data.raidPenalty;
		this.raidToFaintCount = data.raidToFaintCount;
		this.raidFaintTime = data.raidFaintTime;
		this.raidFaintDamage = data.raidFaintDamage;
		this.m_raidModelTexList = data.m_raidModelTexList;
		// Replaces the reference assigned above with a deep copy, so AI mode changes on the copy
		// do not affect the source.
		this.ai = EnemyAIData.CopyEnemyAIData(data.ai);	
		this.revivalEnemyId = data.revivalEnemyId;
		this.revivalType = data.revivalType;
		this.featureType = data.featureType;
		this.endlessBattleOrb = data.endlessBattleOrb;
		this.dropExplain = data.dropExplain;
		this.isProcessAttack = data.isProcessAttack;

		SetCardData(data);

		//マルチコープ専用データ
		musouEnemyData = data.musouEnemyData;
		lockHpPersent = data.lockHpPersent;
		isForceNormalAttack = data.isForceNormalAttack;
	}

	//マスターから取得した情報を必要なものだけセットする
	public void SetEnemyReference( EnemyData data ) 
	{
		// Takes only these master references. Stats, HP and turns stay as they are.
		this.skill = data.skill;
		this.enemyStateData = data.enemyStateData;
		this.m_raidModelTexList = data.m_raidModelTexList;
	}

	//セーブデータの並び変え用
	public static EnemyData CopyEnemyData( EnemyData data ) {
		// The result is a new object filled by SetEnemyData. It shares the references listed
		// there.
		EnemyData newData = new EnemyData();
		newData.SetEnemyData(data);
		return newData;
	}

	/// <summary>
	/// The user ID is combined with the enemy ID so that the same enemy ID stays distinct per
	/// player. Example: user 42 and id 7 give "ENEMY-42-7".
	/// </summary>
	public string GetGUID()
	{
		// PCのセーブデータを正しく読み込むにはプレイヤーIDと敵IDを組み合わせて返す必要がある｡
		if ( EL_Singleton<PlayersStatus>.IsValid() )  
			return GUID_PREFIX + EL_Singleton<PlayersStatus>.I.UserId.ToString() + "-" + id.ToString() ;
		else
			return "ENEMY-NULL-" + id.ToString() ;
	}

	/// <summary>
	/// Example: initMaxHp 1000, addMaxHpValue 200, recoverValue 50 and currentHp 1180 give hp 1200.
	/// currentHp becomes 1230 and is clamped to 1200. A negative recoverValue is ignored, and
	/// currentHp has no lower bound.
	/// </summary>
	public void UpdateMaxHp(int addMaxHpValue, int recoverValue = 0)
	{
		hp = initMaxHp + addMaxHpValue;
		if (recoverValue > 0) {
			currentHp += recoverValue;
		}
		if (currentHp > hp) {
			currentHp = hp;
		}
	}

	/// <summary>
	/// Each accessor returns a neutral default (empty name, version 1, or 0) when there is no
	/// multi-coop data.
	/// </summary>
	public string GetAvatarName{
		get{ return ( musouEnemyData == null ) ? string.Empty : musouEnemyData.avatar.FileName;}
	}
	public int GetAvatarVersion{
		get{ return ( musouEnemyData == null ) ? 1 : musouEnemyData.avatar.VersionId;}
	}
	public int GetEnemyBaseHP{
		get{ return ( musouEnemyData == null ) ? 0 : musouEnemyData.enemyHpBase;}
	}
	public int GetTotalDamage{
		get{ return ( musouEnemyData == null ) ? 0 : musouEnemyData.totalDamage;}
	}
	public int GetPrevTotalDamage{
		get{ return ( musouEnemyData == null ) ? 0 : musouEnemyData.prevTurnTotalDamage;}
	}
	public int GetCurrentTotalDamage{
		// The sum of this turn's attack and skill damage, whether or not the skill part has been
		// added to the total yet.
		get{ return GetCurrrentAttackTotalDamage + GetCurrrentSkillTotalDamage; }
	}
	public int GetCurrrentAttackTotalDamage{
		get{ return ( musouEnemyData == null ) ? 0 : musouEnemyData.currentTurnTotalAttackDamage;}
	}
	public int GetCurrrentSkillTotalDamage{
		get{ return ( musouEnemyData == null ) ? 0 : musouEnemyData.currentTurnTotalSkillDamage;}
	}
	public int GetRenderCount{
		get{ return ( musouEnemyData == null ) ? 0 : musouEnemyData.pvnMusouRenderCount;}
	}
	public int GetBlowAwayCount{
		get{ return ( musouEnemyData == null ) ? 0 : musouEnemyData.pvnMusouBlowAwayCount;}
	}

	/// <summary>
	/// Saves the total as the previous-turn value before zeroing the per-turn counters, so that
	/// GetPrevTotalDamage can report the value at the start of the turn.
	/// </summary>
	public void ResetCurrentDamage()
	{
		if ( musouEnemyData == null )
			return ;

		// 戦闘開始時のダメージ確定値をコピーし、TotalDamage を不確定状態(戦闘中)に戻す
		musouEnemyData.prevTurnTotalDamage = GetTotalDamage;
		musouEnemyData.currentTurnTotalAttackDamage = 0;
		musouEnemyData.currentTurnTotalSkillDamage = 0;
	}
	/// <summary>
	/// Attack damage goes into the running total right away.
	/// </summary>
	public void AddCurrentTurnTotalAttackDamage( int _val )
	{
		if ( musouEnemyData == null )
			return ;

		musouEnemyData.currentTurnTotalAttackDamage += _val;
		AddTotalDamage( _val );
	}			
	/// <summary>
	/// Skill damage is kept apart and reaches the total only through
	/// AddCurrentSkillDamageToTotalDamage.
	/// </summary>
	public void AddCurrentTurnTotalSkillDamage( int _val )
	{
		if ( musouEnemyData == null )
			return ;

		musouEnemyData.currentTurnTotalSkillDamage += _val;
	}
	/// <summary>
	/// Adds this turn's whole skill sum. It must run once before ResetCurrentDamage: for example,
	/// 300 skill damage added twice raises the total by 600, and skipping the call leaves those 300
	/// out.
	/// </summary>
	public void AddCurrentSkillDamageToTotalDamage()
	{
		AddTotalDamage( GetCurrrentSkillTotalDamage );
	}
	private void AddTotalDamage( int _val )
	{
		if ( musouEnemyData == null )
			return ;

		musouEnemyData.totalDamage += _val;
	}
	/// <summary>
	/// Both setters overwrite the count directly and do nothing without multi-coop data.
	/// </summary>
	public void SetRenderCount( int _val )
	{
		if ( musouEnemyData == null )
			return ;

		musouEnemyData.pvnMusouRenderCount = _val;
	}
	public void SetBlowAwayCount( int _val )
	{
		if ( musouEnemyData == null )
			return ;

		musouEnemyData.pvnMusouBlowAwayCount = _val;
	}
}
