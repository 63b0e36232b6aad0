/*
 * Holds one card a player owns. It extends CardData with level, experience, stat bonuses and
 * battle state such as current HP, the special-skill turn counter and usage counts. json2UserDeck
 * fills the fields from a JSONObject and UserDeckDataToJson writes them back; both switch the
 * shared static key names to short forms when isShortJsonVersion is true. PrepareMakeJsonData
 * applies pending damage, recovery and chain values to the live state and records how much it
 * applied, so RestorePostActionValue can take those amounts back out. Copied special-skill uses
 * are kept in a list that converts to and from JSON or LSCopyActionData arrays, and the HP helpers
 * compute and clamp max and current HP.
 */
using System.Linq;
using System.Collections.Generic;
using MsgPack;

public class UserDeckData : CardData
{
	/// <summary>
	/// json2UserDeck reads this from the CardData.ID field as a string and converts it to long.
	/// validateData treats 0 or less as invalid, and GetGUID joins it with userId.
	/// </summary>
	public long	id;
	public int userId;
	public int level;
	public int experience;
	/// <summary>
	/// attack and health are XorInt values cast to and from int at each use. health is the current
	/// max HP: DecrementHpMax lowers it, ResetHpMax restores it from m_initHealth, and AdjustHp
	/// keeps it at 1 or more.
	/// </summary>
	public XorInt attack;
	public XorInt health;
	public int attackAddition;
	public int healthAddition;
	public int costBonus;
	public int advancedAttackAddition;
	public int advancedHealthAddition;
	public int advancedCostBonus;
	public int status;
	public string acquiredAt;
	public string updatedAt;
	public int deckOrder;
	public int nextExp;
	public int maxLv;
	public int nowLvExp;
	public int awakeSkillLevel;
	
	/// <summary>
	/// Snapshot of currentHp taken by BackupCurrentHp and read back through BackupHp; nothing else
	/// in this class changes it.
	/// </summary>
	private int m_backupHp;
	/// <summary>
	/// Extra HP staged by SetTempAdditionalHp, which FinalAdjustHp adds to currentHp once.
	/// </summary>
	private int m_tempAdditionalHp;
	
	/// <summary>
	/// Defaults to health when the JSON has no currentHp field; IsDead treats 0 or below as dead.
	/// </summary>
	public XorInt currentHp;
	
	/// <summary>
	/// IsSSkillActive compares currentSPTurn against spSkillData.timing.
	/// </summary>
	public XorInt currentSPTurn;
	public XorInt specialSkillUsageCount;

	public float compoExpRatio;		// 合成：経験値ボーナスとして適用されるカードの経験値倍率

	public int final_compoExp;
	public int final_attributeExp;
	public int final_sellMoney;
	
	public long acquiredUnixTime;

	/// <summary>
	/// Pending amounts that PrepareMakeJsonData applies to currentHp and the quest chain count; it
	/// zeroes each one it applies.
	/// </summary>
	public int preDamageValue;
	public int postActionDamageValue;
	public int postActionRecoverValue;
	public int postActionAddChainValue;

	public bool		isSkillCharged;
	public bool		isAlreadyDownStatusByCostOver;

	/// <summary>
	/// Only FinalAdjustHp sets this, after it has added TempAdditionalHp; it stops that bonus from
	/// being added twice.
	/// </summary>
	public bool m_isAdvancedStatus;
	
	/// <summary>
	/// Read from INIT_HPMAX, with health as the fallback when the field is missing or 0 or below.
	/// ResetHpMax copies it back into health, and CalcDeckHpMaxForCheatCheck uses it as the base
	/// max HP.
	/// </summary>
	public XorInt m_initHealth;		// 初期体力バックアップ

	/// <summary>
	/// When ParsePolicy.isBackupJsonObj is set, json2UserDeck keeps the same JSONObject reference
	/// it parsed here; otherwise it sets this to null.
	/// </summary>
	public JSONObject LastUserDeckJSONObject;

	//JSONキー名
	static public string USERID 				= "userId" ;
	static public string LEVEL 					= "level" ;
	static public string EXPERIENCE 			= "experience" ;
	static public string ATTACK 				= "attack" ;
	static public string HEALTH			 		= "health" ;
    static public string STATUS 				= "status" ;
	static public string DECKORDER 				= "deckOrder" ;
	static public string NEXTEXP 				= "nextExp" ;
	static public string MAXLEVEL 				= "maxLv" ;
	static public string NOWLEVELEXP			= "nowLvExp" ;
	static public string CONPOEXPRATIO	 		= "compoExpRatio" ;
	static public string FINALCOMPOEXP	 		= "final_compoExp" ;
	static public string FINALATTREXP 			= "final_attributeExp" ;
	static public string AWAKESKILLLEVEL		= "awakeSkillLevel" ;
	static public string ATTACKADDITION			= "attackAddition" ;
	static public string HEALTHADDITION			= "healthAddition" ;
	static public string COSTBONUS 				= "costBonus" ;
	static public string ADVANCED_ATTACKADDITION= "advAttackAddition" ;
	static public string ADVANCED_HEALTHADDITION= "advHealthAddition" ;
	static public string ADVANCED_COSTBONUS 	= "advancedCostBonus" ;
	static public string ACQUIRED_DATE 			= "acqrAt" ;
	
	//スペシャルスキル効果回数ログ追加パラメータ
	static public string COPYACT_EXIST_COPYACT_LIST = "isExistCa";
	static public string COPYACT_INFO = "caInfo";
	static public string COPYACT_USERCARDID = "caUID";
	static public string COPYACT_SPSKILLID = "caSSID";
	static public string COPYACT_USAGECOUNT = "caCnt";
    static public string COPYACT_SPSKILLTYPE = "caSSType";
    static public string COPYACT_USEBATTLEROUND = "caRound";
	static public string COPYACT_USEBATTLETURN = "caTurn";
	//成長型攻撃用パラメータ
	static public string GROWATK_GROWCOUNT	= "gaCnt";	// 成長値カウント.
	static public string DAMAGE_ACCUMULATED_VALUE = "daVal";		// 与ダメージ累積値.
	static public string RECOVER_ACCUMULATED_VALUE = "raVal";		// 回復累積値.
	static public string ORIGINAL_SSTURN_COUNT = "orSSTurn";		// 初期SSターン数.
	
	/// <summary>
	/// Each entry is identified by skill ID, user card ID, round and turn. SaveCopyActionInfo adds
	/// or increments entries, and the JSON and LS readers replace the whole list.
	/// </summary>
	private List<CopyActInfo> m_copyActInfoList = new List<CopyActInfo>();	//スペシャルスキル効果回数送信用変数

	// スペシャルスキル自動実行の情報
	private SpSupportActInfo m_spSupportActInfo = new SpSupportActInfo();

	public int growAttackCount;
	public int damageAccumulatedValue;
	public int recoverAccumulatedValue;
	public int originalSSTurnCount;		// 初期SSターン数.

	/// <summary>
	/// The amounts PrepareMakeJsonData actually applied, kept so RestorePostActionValue can reverse
	/// them; both methods zero them when done.
	/// </summary>
	private int m_restoreDamageValue;
	private int m_restorePostActionDamageValue;
	private int m_restorePostActionRecoverValue;
	private int m_restorePostActionAddChainValue;


	// 進化可能フラグ
	public int evoHaveType = (int)EVO_HAVE_TYPE.INVALID;
	public enum EVO_HAVE_TYPE
	{
		INVALID = -1,
	    NONE = 0,
	    HAVE = 1,
	    BEFORE_HAVE = 2
	}
	private static string KEY_EVO_HAVE_TYPE   = "evoHave";


	/**
	 * コピーしたスペシャルスキルの種別
	 */
	public enum COPY_ACTION_TYPE
	{
		SKILL_TYPE_FRIEND = 0,		// フレンド
		SKILL_TYPE_SUPPORT,			// サポート
	}

	/// <summary>
	/// One record of copied special-skill use. usageCount starts at 0 and SaveCopyActionInfo
	/// increments it right after adding the record, so a new record holds 1.
	/// </summary>
	public class CopyActInfo{
		public int usageCount;		//スペシャルスキル効果回数
		public int spSkillID;		//スペシャルスキルID
		public long userCardID;	//効果を所有しているユーザパーティカード
		public int useBattleRound;	//バトルカウント
		public int useBattleTurn;		//スペシャルスキル使用ターン
		public int spSkillType = (int)COPY_ACTION_TYPE.SKILL_TYPE_FRIEND;		//スペシャルスキル種別（フレンドとサポートで区別する）
	}

	public class SpSupportActInfo{
		public int skillTurnMax;	// サポート発動間隔
	}

	/// <summary>
	/// Controls json2UserDeck: isMinifySkill is passed to json2CardData, isBackupJsonObj keeps the
	/// parsed object in LastUserDeckJSONObject, and isParseCopyAct reads the copied-skill list.
	/// DEFAULT sets the last two, while a default-constructed struct has all three false.
	/// </summary>
	public struct ParsePolicy
	{
		public bool isMinifySkill;
		public bool isBackupJsonObj;
		public bool isParseCopyAct;

		public ParsePolicy(bool _isMinifySkill, bool _isBackupJsonObj, bool _isParseCopyAct)
		{
			isMinifySkill = _isMinifySkill;
			isBackupJsonObj = _isBackupJsonObj;
			isParseCopyAct = _isParseCopyAct;
		}

		public static readonly ParsePolicy DEFAULT = new ParsePolicy(false, true, true);

		public override string ToString()
		{
			return string.Format("mini skill -> {0}, backup json -> {1}, copy act -> {2}", isMinifySkill, isBackupJsonObj, isParseCopyAct);
		}
	}


	/// <summary>
	/// Applies pending values and records what was really applied. Damage stops at 0 HP: currentHp
	/// 30 with preDamageValue 50 goes to -20, overDamage is -20, currentHp becomes 0 and 30 is
	/// recorded. Recovery stops at health: with health 100, currentHp 90 and recovery 20, 10 is
	/// excess, currentHp becomes 100 and 10 is recorded.
	/// </summary>
	public void PrepareMakeJsonData()
    {
		// Cleared first, so only amounts applied by this call can be restored later.
		m_restoreDamageValue = 0;
		m_restorePostActionDamageValue = 0;
		m_restorePostActionRecoverValue = 0;
		m_restorePostActionAddChainValue = 0;
		

        if (preDamageValue > 0)
        {
            currentHp = (XorInt)((int)currentHp - preDamageValue);
            int overDamage = 0;
            if ((int)currentHp < 0)
            {
                overDamage = (int)currentHp;
                currentHp = (XorInt)0;
            }
            m_restoreDamageValue = preDamageValue + overDamage;
            preDamageValue = 0;
        }

        if (postActionDamageValue > 0)
        {
            currentHp = (XorInt)((int)currentHp - postActionDamageValue);
            int overDamage = 0;
            if ((int)currentHp < 0)
            {
                overDamage = (int)currentHp;
                currentHp = (XorInt)0;
            }
            m_restorePostActionDamageValue = postActionDamageValue + overDamage;
            postActionDamageValue = 0;
        }

        // Recovery is skipped when the damage above left the card at 0 HP. postActionRecoverValue
        // then stays pending and nothing is recorded for it.
        if (postActionRecoverValue > 0 && (int)currentHp > 0)
        {
            currentHp = (XorInt)((int)currentHp + postActionRecoverValue);
            int overRecover = 0;
            if ((int)currentHp > (int)health)
            {
                overRecover = (int)currentHp - (int)health;
                currentHp = health;
            }
            m_restorePostActionRecoverValue = postActionRecoverValue - overRecover;
            postActionRecoverValue = 0;
        }

		if (postActionAddChainValue > 0)
		{
			// Without a QuestManager the chain amount is recorded instead. RestorePostActionValue
			// subtracts it only if a QuestManager exists by then, and clears the record either
			// way.
			QuestManager qm = EL_Singleton<QuestManager>.GetInstance();

			if (qm != null) {
				// ゲーム進行中ならチェイン加算
				qm.AddComboNum (postActionAddChainValue, false);

				// チェインは戻さないのでここでは  0 に
				m_restorePostActionAddChainValue = 0;
			} else {
				// ゲーム中以外なら値を保持して次に使われるときに適応
				m_restorePostActionAddChainValue = postActionAddChainValue;
			}
			postActionAddChainValue = 0;
		}
	}


/// リザルト時の戻し処理
	public void RestorePostActionValue()
	{
        // Reverses PrepareMakeJsonData from the recorded amounts: damage is added back and capped
        // at health, and recovery is taken away and floored at 0. The records already leave out
        // clamped excess, so a card that took 50 damage at 30 HP records 30 and comes back to 30.
        if (m_restoreDamageValue > 0)
        {
            currentHp = (XorInt)((int)currentHp + m_restoreDamageValue);
            if ((int)currentHp > (int)health)
            {
                currentHp = health;
            }
        }

        if (m_restorePostActionDamageValue > 0)
        {
            currentHp = (XorInt)((int)currentHp + m_restorePostActionDamageValue);
            if ((int)currentHp > (int)health)
            {
                currentHp = health;
            }
        }
		
		if (m_restorePostActionRecoverValue > 0)
		{
            currentHp = (XorInt)((int)currentHp - m_restorePostActionRecoverValue);
            if ((int)currentHp < 0)
			{
				currentHp = (XorInt)0;
			}
		}
		
		// Only set when PrepareMakeJsonData found no QuestManager; with no QuestManager now, the
		// amount is dropped by the clearing below.
		if (m_restorePostActionAddChainValue > 0) {
			QuestManager qm = EL_Singleton<QuestManager>.GetInstance();
			
			if (qm != null) {
				// チェイン値を戻す
				qm.SubComboNum (m_restorePostActionAddChainValue, false);				
			}
		}

		// 現在のバッファ消去
		m_restoreDamageValue = 0;
		m_restorePostActionDamageValue = 0;
		m_restorePostActionRecoverValue = 0;
		m_restorePostActionAddChainValue = 0;
	}

	//	戦闘終了後に値を破棄（0に戻す）するというものを追加
	public void ResetPostActionValue()
	{
		// Drops pending values without applying them. Unlike RestorePostActionValue, it leaves
		// currentHp, preDamageValue and the recorded amounts alone.
		postActionDamageValue = 0;
		postActionRecoverValue = 0;
		postActionAddChainValue = 0;
	}

	//json2UserDeck / UserDeckDataToJson からこの関数を呼び出す
	void changeVariableNameForUserDeck()
	{	// カード共通部分
		// Overwrites the shared static key names with short ones, so json2UserDeck and
		// UserDeckDataToJson call it before any key lookup. Keys not reassigned here, such as the
		// plain addition, cost bonus, awake skill level and copied-skill keys, keep their long
		// names.
		CardData.ID 						= "a";
		// ユーザーデッキ用カード部分
		UserDeckData.USERID 				= "userId" ;
		UserDeckData.LEVEL 					= "ah" ;
		UserDeckData.EXPERIENCE 			= "ai" ;
		UserDeckData.ATTACK 				= "aj" ;
		UserDeckData.HEALTH			 		= "ak" ;
		UserDeckData.STATUS 				= "al" ;
		UserDeckData.DECKORDER 				= "at" ;
		UserDeckData.NEXTEXP 				= "aq" ;
		UserDeckData.MAXLEVEL 				= "ar" ;
		UserDeckData.NOWLEVELEXP			= "as" ;
		// 合成を含めカード単位の固有情報
		UserDeckData.CONPOEXPRATIO	 		= "an" ;
		UserDeckData.FINALCOMPOEXP	 		= "ao" ;
		UserDeckData.FINALATTREXP 			= "ap" ;
		UserDeckData.ACQUIRED_DATE 			= "r" ;
		UserDeckData.ADVANCED_ATTACKADDITION= "bd" ;
		UserDeckData.ADVANCED_HEALTHADDITION= "bb" ;
		UserDeckData.ADVANCED_COSTBONUS 	= "bc" ;
	}

	
	/// <summary>
	/// Returns null rather than an empty array when no copied skill is recorded, and
	/// UserDeckDataToJson then omits the field. The card ID is written as a string, which
	/// JsonToCopyActionInfoList reads back with long.Parse.
	/// </summary>
	public JSONObject CopyActionInfoListToJson() {
		int count = m_copyActInfoList.Count;
		if(count > 0){
			//配列作成
			JSONObject info = new JSONObject(JSONObject.Type.ARRAY);
			for(int i=0; i<count; i++){
				CopyActInfo copyInfo = m_copyActInfoList[i];
				//追加情報のオブジェクト作成
				JSONObject tmp = new JSONObject(JSONObject.Type.OBJECT);
				//各種パラメータ挿入
				tmp.AddField(COPYACT_SPSKILLID, copyInfo.spSkillID);
				tmp.AddField(COPYACT_USERCARDID, copyInfo.userCardID.ToString());
				tmp.AddField(COPYACT_USAGECOUNT, copyInfo.usageCount);
				tmp.AddField(COPYACT_SPSKILLTYPE, copyInfo.spSkillType);
				tmp.AddField(COPYACT_USEBATTLEROUND, copyInfo.useBattleRound);
				tmp.AddField(COPYACT_USEBATTLETURN, copyInfo.useBattleTurn);
				info.Add(tmp);	// 追加情報の配列に追加
			}
			return info;
		}
		return null;
	}
	
	/// <summary>
	/// Same conversion into LSCopyActionData objects, also returning null for an empty list;
	/// LSToCopyActionInfoList turns that null back into an empty list.
	/// </summary>
	public LSCopyActionData[] CopyActionInfoListToLSData() {
		int count = m_copyActInfoList.Count;
		if(count > 0){
			LSCopyActionData[] info = new LSCopyActionData[count];
			for(int i=0; i<count; i++){
				CopyActInfo copyInfo = m_copyActInfoList[i];
				
				//追加情報のオブジェクト作成
				info[i] = new LSCopyActionData();
				
				//各種パラメータ挿入
				info[i].spSkillID = copyInfo.spSkillID;
				info[i].userCardID = copyInfo.userCardID;
				info[i].usageCount = copyInfo.usageCount;
				info[i].spSkillType = copyInfo.spSkillType;
                info[i].useBattleRound = copyInfo.useBattleRound;
                info[i].useBattleTurn = copyInfo.useBattleTurn;
			}
			return info;
		}
		return null;
	}

	/// <summary>
	/// Replaces the list with the entries of a JSON array; a null object, or one without a list,
	/// leaves it empty. Missing integer fields default to 0, so spSkillType falls back to
	/// SKILL_TYPE_FRIEND.
	/// </summary>
	public void JsonToCopyActionInfoList(JSONObject jsonObject) {

		m_copyActInfoList = new List<CopyActInfo>();
		m_copyActInfoList.Clear();
		if(jsonObject != null) {
			var list = jsonObject.list;
			if (!object.ReferenceEquals((object) list, (object) null)){
				var count = list.Count;
				for (var index = 0; index < count; index += 1) {
					CopyActInfo copyInfo = new CopyActInfo();
					JSONObject info = (JSONObject)list[index];
					//受け取った配列に格納されている情報の取り出し
					copyInfo.spSkillID = info.GetInt(COPYACT_SPSKILLID, 0);
					copyInfo.userCardID = long.Parse(info.GetString(COPYACT_USERCARDID, string.Empty));
					copyInfo.usageCount = info.GetInt(COPYACT_USAGECOUNT, 0);
					copyInfo.spSkillType = info.GetInt(COPYACT_SPSKILLTYPE, 0);
					copyInfo.useBattleRound = info.GetInt(COPYACT_USEBATTLEROUND, 0);
					copyInfo.useBattleTurn = info.GetInt(COPYACT_USEBATTLETURN, 0);
					m_copyActInfoList.Add(copyInfo);
				}
			}
		}
	}
	
	public void LSToCopyActionInfoList(LSCopyActionData[] data) {

		m_copyActInfoList = new List<CopyActInfo>();

		// Null or empty input leaves the fresh list empty.
		if (data == null || data.Length == 0)
		{
			return;
		}

		int count = data.Length;
		for(int i=0; i<count; i++){
			CopyActInfo copyInfo = new CopyActInfo();
			LSCopyActionData info = data[i];
			//受け取った配列に格納されている情報の取り出し
			copyInfo.spSkillID = info.spSkillID;
			copyInfo.userCardID = info.userCardID;
			copyInfo.usageCount = info.usageCount;
			copyInfo.spSkillType = info.spSkillType;
			copyInfo.useBattleRound = info.useBattleRound;
			copyInfo.useBattleTurn = info.useBattleTurn;
			m_copyActInfoList.Add(copyInfo);
		}
	}
	
	//コピースキル情報リストの初期化
	public void ResetCopyActionCountList(){
		m_copyActInfoList.Clear();
	}

	//コピースキルを使用した際の情報をセットするメソッド
	//同じスペシャルスキルによるキャラ、同じスキルの場合はカウントをインクリメント
	//リストに存在しない場合は新規で生成
	public void SaveCopyActionInfo(int targetSpSkillID, long targetUserCardID, int targetSpSkillType, int round, int turn){
		// A match needs the same skill ID, card ID, round and turn; spSkillType is not compared
		// and keeps the value from the first record. The same skill from the same card used in
		// round 1 turn 3 and round 1 turn 4 gives two records, each with usageCount 1.
		CopyActInfo targetInfo = null;
		foreach(CopyActInfo copyInfo in m_copyActInfoList){
			if(copyInfo.spSkillID == targetSpSkillID &&
			   copyInfo.userCardID == targetUserCardID &&
			   copyInfo.useBattleRound == round &&
			   copyInfo.useBattleTurn == turn){

				targetInfo = copyInfo;
				break;
			}
		}
		if(targetInfo == null) {
			//同じものないものは新規作成
			targetInfo = new CopyActInfo();
			targetInfo.spSkillID = targetSpSkillID;
			targetInfo.userCardID = targetUserCardID;
			targetInfo.spSkillType = targetSpSkillType;
            targetInfo.useBattleRound = round;
            targetInfo.useBattleTurn = turn;
			m_copyActInfoList.Add(targetInfo);
		}
		targetInfo.usageCount++;
	}
	
	//指定したスペシャルのスキルの使用回数のカウントを取得する
	//リストにない場合は 0 を返す
	public int SearchCopyActionCount(int targetSpSkillID, long targetUserCardID){
		// Matches only skill ID and card ID. With records for several rounds or turns, this
		// returns the first record's count in insertion order, not a total.
		if(m_copyActInfoList.Count <= 0) {
			return 0;	// リストにまだ一つも追加されていないのでまだ使われていない
		}

		//リストのデータから指定のデータを検索
		foreach(CopyActInfo copyInfo in m_copyActInfoList){
			if(copyInfo.spSkillID == targetSpSkillID &&
			   copyInfo.userCardID == targetUserCardID){
				return copyInfo.usageCount;
			}
		}
		return 0;	// 指定のスペシャルスキルコピーキャラの発動回数はないので 0 を返す
	}


	//同じラウンド・ターンに同じ種別のスキルがコピー使用済みかを調べる
	public bool IsCopySameSkillTypeAtTheSameTurn(int targetSpSkillType, int useSkillRound, int useSkillTurn){
		// True when any record has this type, round and turn, whatever its skill or card.
		if(m_copyActInfoList.Count <= 0) {
			return false;	// リストにまだ一つも追加されていないのでまだ使われていない
		}
		
		//リストのデータから指定のデータを検索
		foreach(CopyActInfo copyInfo in m_copyActInfoList){
			if(copyInfo.spSkillType == targetSpSkillType &&
			   copyInfo.useBattleRound == useSkillRound &&
			   copyInfo.useBattleTurn == useSkillTurn){
				return true;
			}
		}
		return false;
	}


	public LSSpSupportActionData SpSupportActionInfoToLSData()
	{
		// Copies skillTurnMax into a new LSSpSupportActionData as skillTurn;
		// LSToSpSupportActionInfo does the reverse.
		LSSpSupportActionData info = new LSSpSupportActionData();
		
		//追加情報のオブジェクト作成
		info = new LSSpSupportActionData();
		
		//各種パラメータ挿入
		info.skillTurn = m_spSupportActInfo.skillTurnMax;
		
		return info;
	}
	
	public void LSToSpSupportActionInfo(LSSpSupportActionData data)
	{
		// Replaces the held instance, so an instance obtained earlier from GetSpSupportActionInfo
		// no longer receives updates.
		m_spSupportActInfo = new SpSupportActInfo();
		
		m_spSupportActInfo.skillTurnMax = data.skillTurn;
	}
	
	public void ResetSpSupportActionInfo()
	{
		m_spSupportActInfo = new SpSupportActInfo();
	}
	
	public void SetupSpSupportActionInfo(int skillTurnMax)
	{
		// Writes into the current instance, which callers holding the result of
		// GetSpSupportActionInfo also see.
		m_spSupportActInfo.skillTurnMax = skillTurnMax;
	}


	public SpSupportActInfo GetSpSupportActionInfo()
	{
		return m_spSupportActInfo;
	}


	
	public void json2UserDeck( JSONObject jsonObject )
	{
		// ParsePolicy.DEFAULT means no skill minifying, the JSONObject is kept, and the
		// copied-skill list is read.
		json2UserDeck(jsonObject, ParsePolicy.DEFAULT);
	}



	public void json2UserDeck( JSONObject jsonObject, ParsePolicy policy )
	{
		// Must run before the key lookups below, because it changes the static key names they use.
		if( isShortJsonVersion() )
		{
			changeVariableNameForUserDeck();
		}


		//ジェソンオブジェクトの退避用エリアが空じゃないなら解放
		if(policy.isBackupJsonObj) {
			if(LastUserDeckJSONObject != null) {
				LastUserDeckJSONObject = null;
			}
			LastUserDeckJSONObject = jsonObject;
		} else {
			LastUserDeckJSONObject = null;
		}

		// id keeps its previous value when this field is absent.
		if ( jsonObject.HasField(CardData.ID) )
		{
			id =  System.Convert.ToInt64(getJsonStrField(jsonObject, CardData.ID)) ;		
		}
		// Missing integer fields default to 0. health is read before currentHp and INIT_HPMAX
		// because both fall back to it.
		userId      	= getJsonIntField( jsonObject, UserDeckData.USERID, 0 );
		level      		= getJsonIntField( jsonObject, UserDeckData.LEVEL, 0 );
		experience      = getJsonIntField( jsonObject, UserDeckData.EXPERIENCE, 0 );
		attack      	= (XorInt)getJsonIntField( jsonObject, UserDeckData.ATTACK, 0 );
		health      	= (XorInt)getJsonIntField( jsonObject, UserDeckData.HEALTH, 0 );
		status      	= getJsonIntField( jsonObject, UserDeckData.STATUS, 0 );
		deckOrder      	= getJsonIntField( jsonObject, UserDeckData.DECKORDER, 0 );
		nextExp      	= getJsonIntField( jsonObject, UserDeckData.NEXTEXP, 0 );
		maxLv      		= getJsonIntField( jsonObject, UserDeckData.MAXLEVEL, 0 );
		nowLvExp      	= getJsonIntField( jsonObject, UserDeckData.NOWLEVELEXP, 0 );
		awakeSkillLevel	= getJsonIntField( jsonObject, UserDeckData.AWAKESKILLLEVEL, 0 );

		if ( jsonObject.HasField(CardData.COMPOCOSTRATIO) )
		{
			compoCostRatio  =  (float)System.Convert.ToDouble(getJsonStrField(jsonObject, CardData.COMPOCOSTRATIO)) ;	
		}

		if ( jsonObject.HasField(UserDeckData.CONPOEXPRATIO) )
		{
			compoExpRatio   =  (float)System.Convert.ToDouble(getJsonStrField(jsonObject, UserDeckData.CONPOEXPRATIO)) ;	
		}
		
		// Fills the inherited CardData fields from the same object, passing the isMinifySkill
		// option.
		json2CardData( jsonObject, policy.isMinifySkill );
		
		// A missing field gives full HP, equal to the health value just read.
		currentHp 			= (XorInt)	getJsonIntField( jsonObject, "currentHp", 	(int)health );
		
		currentSPTurn		=  (XorInt)	getJsonIntField( jsonObject,"currentSPTurn", 0 );
		
		specialSkillUsageCount =  (XorInt)getJsonIntField(jsonObject, "specialSkillUsageCount", 0);
		
		attackAddition 		= getJsonIntField( jsonObject, UserDeckData.ATTACKADDITION, 0 );
		healthAddition 		= getJsonIntField( jsonObject, UserDeckData.HEALTHADDITION, 0 );
		costBonus 	= getJsonIntField( jsonObject, UserDeckData.COSTBONUS, 0 );
		advancedAttackAddition 	= getJsonIntField( jsonObject, UserDeckData.ADVANCED_ATTACKADDITION, 0 );
		advancedHealthAddition 	= getJsonIntField( jsonObject, UserDeckData.ADVANCED_HEALTHADDITION,0 );
		advancedCostBonus	 	= getJsonIntField( jsonObject, UserDeckData.ADVANCED_COSTBONUS,		0 );  
		
		final_compoExp		= getJsonIntField( jsonObject, UserDeckData.FINALCOMPOEXP,	0 );
		final_attributeExp	= getJsonIntField( jsonObject, UserDeckData.FINALATTREXP,	0 );	
		final_sellMoney	= getJsonIntField( jsonObject, "final_sellMoney",	0 );	
		
		// These are reset on every parse rather than read from the JSON.
		isSkillCharged		= false;
		
		preDamageValue		= 0;
		
		acquiredUnixTime	= getJsonLongField( jsonObject, UserDeckData.ACQUIRED_DATE,	0 );
		// When INIT_HPMAX is missing, 0 or negative, health is used: health 1200 with no field
		// gives 1200.
		m_initHealth = (XorInt)getJsonIntField(jsonObject, "INIT_HPMAX", (int)health);
		if ((int)m_initHealth <= 0)
		{
			m_initHealth = health;
		}
		
		// The copied-skill list is replaced only when the COPYACT_INFO field is present; otherwise
		// the existing list stays.
		if(policy.isParseCopyAct) {
			// スペシャルスキルのコピースキル追加情報
			JSONObject tmpObj = jsonObject.GetField(COPYACT_INFO);
			if(tmpObj != null){
				JsonToCopyActionInfoList(tmpObj);
			}
		}

		cardId		= jsonObject.GetInt(CardData.CARDID, 0);
		growAttackCount = jsonObject.GetInt(GROWATK_GROWCOUNT, 0);
		damageAccumulatedValue  = jsonObject.GetInt(DAMAGE_ACCUMULATED_VALUE, 0);
		recoverAccumulatedValue = jsonObject.GetInt(RECOVER_ACCUMULATED_VALUE, 0);
		originalSSTurnCount		= jsonObject.GetInt(ORIGINAL_SSTURN_COUNT, 0);
		evoHaveType = jsonObject.GetInt(KEY_EVO_HAVE_TYPE, (int)EVO_HAVE_TYPE.INVALID);
		// Merges ChargeBoostTo awake skills into m_AwakeSkillBoostList, keyed by targetCount =
		// param - 1. Two such skills with param 3 and param2 values 2 and 1 give one entry with
		// targetCount 2 and chargeTurn 3, and isEndress is true if any has param3 1. The list is
		// not cleared here, so entries already in it are merged into.
		foreach (var awakeSkill in Utils.GetValidAwakeSkills(this))
		{
			if (awakeSkill.type != (int)SkillData.AwakeType.ChargeBoostTo)
			{
				continue;
			}
			var dataArr = this.m_AwakeSkillBoostList.Where(o => o.targetCount == awakeSkill.param - 1).ToArray();
			if (dataArr.Length <= 0)
			{
				var newData = new AwakeSkillBoostData();
				newData.targetCount = awakeSkill.param - 1;
				newData.chargeTurn = awakeSkill.param2;
				newData.isEndress = awakeSkill.param3 == 1;
				this.m_AwakeSkillBoostList.Add(newData);
			}
			else
			{
				dataArr[0].chargeTurn += awakeSkill.param2;
				dataArr[0].isEndress |= awakeSkill.param3 == 1;
			}
		}
	}

	public JSONObject UserDeckDataToJson()
	{
		// Switches to short keys before writing, so the output uses the names json2UserDeck reads.
		if( isShortJsonVersion() )
		{
			changeVariableNameForUserDeck();
		}

		// Builds on the CardData JSON; id is written as a string, matching the string
		// json2UserDeck reads.
		JSONObject obj = CardDataToJson();
		obj.AddField( CardData.ID, id.ToString() );
		obj.AddField( UserDeckData.USERID, userId );
		obj.AddField( UserDeckData.LEVEL, level);
		obj.AddField( UserDeckData.EXPERIENCE, experience );
		obj.AddField( UserDeckData.ATTACK, (int)attack);
		obj.AddField( UserDeckData.HEALTH, (int)health );
		obj.AddField( UserDeckData.ATTACKADDITION, attackAddition );
		obj.AddField( UserDeckData.HEALTHADDITION, healthAddition );
		obj.AddField( UserDeckData.COSTBONUS, costBonus );
		obj.AddField( UserDeckData.ADVANCED_ATTACKADDITION, advancedAttackAddition );
		obj.AddField( UserDeckData.ADVANCED_HEALTHADDITION, advancedHealthAddition );		
		obj.AddField( UserDeckData.ADVANCED_COSTBONUS, advancedCostBonus );
		
		obj.AddField( UserDeckData.STATUS,  	status );
		obj.AddField( UserDeckData.DECKORDER,   deckOrder );
		obj.AddField( UserDeckData.NEXTEXP,  	nextExp );
		obj.AddField( UserDeckData.MAXLEVEL,    maxLv );
		obj.AddField( UserDeckData.NOWLEVELEXP, nowLvExp );
		obj.AddField( UserDeckData.AWAKESKILLLEVEL, awakeSkillLevel );
		obj.AddField( CardData.COMPOCOSTRATIO, compoCostRatio );
		obj.AddField( UserDeckData.CONPOEXPRATIO, compoExpRatio );
		
		// These fields use fixed keys that the short-key switch does not touch.
		obj.AddField( "currentHp", (int)currentHp );
		
		obj.AddField( "currentSPTurn", (int)currentSPTurn );
        obj.AddField("specialSkillUsageCount", (int)specialSkillUsageCount);
		
		obj.AddField( UserDeckData.FINALCOMPOEXP, final_compoExp );
		obj.AddField( UserDeckData.FINALATTREXP, final_attributeExp );
		obj.AddField( "final_sellMoney", final_sellMoney );
		
		obj.AddField( UserDeckData.ACQUIRED_DATE, (float)acquiredUnixTime );
		
		// スペシャルスキルのコピースキル追加情報
		JSONObject infoObj = CopyActionInfoListToJson();
		if(infoObj != null){
			obj.AddField(COPYACT_INFO, infoObj);
		}


		obj.AddField(GROWATK_GROWCOUNT, growAttackCount);
		obj.AddField(DAMAGE_ACCUMULATED_VALUE, damageAccumulatedValue);
		obj.AddField(RECOVER_ACCUMULATED_VALUE, recoverAccumulatedValue);
		obj.AddField(ORIGINAL_SSTURN_COUNT, originalSSTurnCount);
		return( obj );
	}



	public void printData()
	{
		printCardData();
	}



	public override bool validateData()
	{
		// Only id is checked: 0 or negative is invalid, and 1 or more passes.
		if( id <= 0 ) return( false );
		
		return( true );
	}


    public bool IsAdvancedStatus { get { return m_isAdvancedStatus; } }

	public List<AwakeSkillBoostData> AwakeSkillBoostList { get { return m_AwakeSkillBoostList; } }

	/// <summary>
	/// One charge-boost entry built in json2UserDeck: targetCount is the ChargeBoostTo param minus
	/// 1, and chargeTurn is the summed param2 values. Pack turns an array into a MsgPack string,
	/// and Unpack reads that string back into an array.
	/// </summary>
	public class AwakeSkillBoostData
	{
		public int targetCount = 0;
		public int chargeTurn = 0;
		public bool isEndress = false;
		public bool isExecReq = false;

		public static string Pack(AwakeSkillBoostData[] datas)
		{
			var packer = new MsgPack.ObjectPacker();
			return packer.PackAndStringizing(datas);
		}

		public static AwakeSkillBoostData[] Unpack(string data)
		{
			var packer = new MsgPack.ObjectPacker();
			return packer.Unpack<AwakeSkillBoostData[]>(packer.GetBytes(data));
		}
	}

	public void SetAwakeSkillBoostList(AwakeSkillBoostData[] data)
	{
		// Replaces the contents with the given objects themselves; these are reference types, so
		// later changes through the caller's array elements show here.
		this.m_AwakeSkillBoostList.Clear();
		this.m_AwakeSkillBoostList.AddRange(data);
	}

	private List<AwakeSkillBoostData> m_AwakeSkillBoostList = new List<AwakeSkillBoostData>();

	public void ClearLastUserDeckJSONObject()
	{
		this.LastUserDeckJSONObject = null;
	}

    public int CalcSpSkillTurnForCheatCheck()
    {
        // Prefers the advanced special skill's timing, then the base one, and returns 0 when the
        // card has neither.
        if (m_advancedSpSkillData != null)
        {
            return (int)m_advancedSpSkillData.timing;
        }

        if (m_baseSpSkillData != null)
        {
            return (int)m_baseSpSkillData.timing;
        }

        return 0;
    }


    public bool IsDead()
    {
        return (int)currentHp <= 0 ;
    }
    
    public bool IsSSkillActive()
    {
        // A dead card, or one without a special skill, is never active; otherwise it is ready once
        // currentSPTurn reaches timing, for example 5 of 5.
        if (spSkillData == null || IsDead()) return false;
        
        if  ((int)currentSPTurn < (int)spSkillData.timing) return false;

        return true;
    }

    public bool IsAdsSkillActive()
    {
        if (spSkillData == null || IsDead()) return false;
        // Requires the inherited IsAdSSActiveFlag in addition to being alive with a special skill.
        if (IsAdSSActiveFlag == false) return false;

        return true;
    }

    public int CalcDeckHpMaxForCheatCheck(List<UserDeckData> cheatCheckDeckList)
    {
        // Rebuilds the expected max HP. It starts from m_initHealth, adds awake-skill bonuses from
        // the other deck cards and from this card, then adds each listed card's special-skill HP
        // bonus, this card included.
        int awakeAdd = 0;
        int spSkillAdd = 0;

        int initHpMax = PlayersStatus.GetDecryptionInt((int)m_initHealth);

        // Other cards' PartyHealthUp counts when this card's attr bit is in the skill's attribute
        // bits, BreedHealthUp when the skill covers this card's breedNum, and SubAttrHealthUp as
        // AwakeSkillUtils computes it. The continue statements inside the switch move on to the
        // next skill.
        foreach (var d in cheatCheckDeckList)
        {
            if (d == this)
            { // 自分との比較はスキップ
                continue;
            }

            // 覚醒スキル
            var skills = d.GetAdvancedStatusSkills();
            if (skills == null) continue;

            foreach (var sk in skills)
            {
                var type = (SkillData.AwakeType)sk.type;
                switch (type)
                {
                    case SkillData.AwakeType.PartyHealthUp:
                        {
                            int atributeBit = sk.MakeAttributeBit();
                            // Example: attr 2 tests bit value 4; an attribute mask of 5 has that
                            // bit, so the bonus counts.
                            if ((((1 << attr) & atributeBit) == 0))
                            {
                                continue;
                            }
                            awakeAdd += CalcHpValue(sk.param, sk.paramType, initHpMax);
                        }
                        break;

                    case SkillData.AwakeType.BreedHealthUp:
                        {
                            if (sk.CheckBreedContain(breedNum) == false)
                            {
                                continue;
                            }
                            awakeAdd += CalcHpValue(sk.param, sk.paramType, initHpMax);
                        }
                        break;

                    case SkillData.AwakeType.SubAttrHealthUp:
                        {
                            int addHp = AwakeSkillUtils.GetHealthUpValue(sk, this, initHpMax);
                            awakeAdd += addHp;
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        // 自分の覚醒スキルは個別処理
        {
            // HealthUp is counted only from this card's own skills; the other three types are
            // counted here as for other cards.
            var skills = GetAdvancedStatusSkills();
            if (skills != null)
            {
                foreach (var sk in skills)
                {
                    var type = (SkillData.AwakeType)sk.type;
                    switch (type)
                    {
                        case SkillData.AwakeType.HealthUp:
                            awakeAdd += CalcHpValue(sk.param, sk.paramType, initHpMax);
                            break;

                        case SkillData.AwakeType.PartyHealthUp:
                            {
                                int atributeBit = sk.MakeAttributeBit();
                                if ((((1 << attr) & atributeBit) == 0))
                                {
                                    continue;
                                }
                                awakeAdd += CalcHpValue(sk.param, sk.paramType, initHpMax);
                            }
                            break;

                        case SkillData.AwakeType.BreedHealthUp:
                            {
                                if (sk.CheckBreedContain(breedNum) == false)
                                {
                                    continue;
                                }
                                awakeAdd += CalcHpValue(sk.param, sk.paramType, initHpMax);
                            }
                            break;

                        case SkillData.AwakeType.SubAttrHealthUp:
                            {
                                int addHp = AwakeSkillUtils.GetHealthUpValue(sk, this, initHpMax);
                                awakeAdd += addHp;
                            }
                            break;

                        default:
                            break;
                    }
                }
            }
        }

        // スペシャルスキル
        foreach (var d in cheatCheckDeckList)
        {
            // For each card, the base and advanced special-skill HP bonuses each count only when
            // their attribute bits include this card's attr.
            SkillData baseSK = d.m_baseSpSkillData;
            SkillData adSK = d.m_advancedSpSkillData;
            int baseAdd = 0;
            int adSsAdd = 0;

            if (baseSK != null && SkillData.IsSkillOperateHp(baseSK))
            {   // 加算するSSか？
                int atributeBit = baseSK.MakeAttributeBit();
                if ((((1 << attr) & atributeBit) > 0))
                { // 対象属性内か
                    baseAdd = SkillData.CalcSkillHpParam(baseSK);
                }
            }
            if (adSK != null && SkillData.IsSkillOperateHp(adSK))
            {   // 加算するSSか？
                int atributeBit = adSK.MakeAttributeBit();
                if ((((1 << attr) & atributeBit) > 0))
                { // 対象属性内か
                    adSsAdd = SkillData.CalcSkillHpParam(adSK);
                }
            }

            // Only the larger bonus is added: base 300 and advanced 500 add 500, equal values take
            // the base one, and no match adds 0.
            spSkillAdd += (adSsAdd <= baseAdd) ? baseAdd : adSsAdd;
        }

        return initHpMax + awakeAdd + spSkillAdd;
    }
    private int CalcHpValue(int value, int paramType, int initHpMax)
    {
        // A ratio parameter is a percentage of initHpMax, truncated: 10 with initHpMax 1500 gives
        // 150. Any other paramType returns value as a fixed amount.
        int addHp = value; // 数値割合か固定値

        if (paramType == (int)SkillData.ParamType.PARAM_TYPE_RATIO)
        { // 割合
            addHp = (int)(((float)initHpMax) * (float)value / 100.0f);
        }

        return addHp;
    }

    public void DecrementHpMax(int decValue)
    {
        // A decValue of 0 or less leaves health unchanged, but AdjustHp still clamps.
        if (decValue > 0)
        {
            health = (XorInt)((int)health - decValue);
        }
        AdjustHp();
    }

    public void AdjustHp()
    {   
        // Keeps health at 1 or more and currentHp no higher than health; currentHp is never raised
        // here and may stay at 0.
        if ((int)health <= 0)
        { // HP見た目MAX
            health = (XorInt)1;
        }
        if ((int)currentHp > (int)health)
        { // HP見た目MAXにあわせる
            currentHp = health;
        }
    }

    public void ResetHpMax()
    {
        // When m_initHealth is null, health keeps its current value.
        if (m_initHealth != null)
        { // 初期値に戻す
            health = m_initHealth;
        }

        AdjustHp();
    }

    public void BackupCurrentHp()
    {
        m_backupHp = (int)currentHp;
    }

    public int BackupHp
    {
        get
        {
            return m_backupHp;
        }
    }

    public void SetTempAdditionalHp(int addHp)
    {
        m_tempAdditionalHp = addHp;
    }

    public int TempAdditionalHp
    {
        get
        {
            return m_tempAdditionalHp;
        }
    }

    public void FinalAdjustHp()
    {
        // Adds the staged bonus only on the first call while the AD flag is set;
        // m_isAdvancedStatus then blocks repeats and the staged value is zeroed. AdjustHp then
        // caps the result: currentHp 900 plus 300 with health 1000 ends at 1000.
        if (IsAdSSActiveFlag)
        {   // AD発動中
            if (m_isAdvancedStatus == false)
            {
                currentHp = (XorInt)((int)currentHp + TempAdditionalHp);
                ResetAdSSInvokeEffectFlag();
                m_isAdvancedStatus = true;
                SetTempAdditionalHp(0);
            }
        }
        AdjustHp();
    }

    public string GetGUID()
    {
        // Joins userId and id with a hyphen, so 12 and 345 give 12-345.
        return userId + "-" + id;
    }
}
