/*
 * Extends UserDeckData with card-list, card-exchange and material-box parsing entry points, plus a
 * method that fills this card from another UserDeckData. The exchange path runs the card-list
 * parse first and then reads the exchange fields. The material-box path runs the full
 * json2UserDeck parse and then marks the card as boxed. No method here sets selectCount or
 * manaElementSelectedCount.
 */
using UnityEngine;

public class UserCardData : UserDeckData {
	public bool isMaterialBoxCard = false;
	public int materiaCardHoldCount = 0;
	public int selectCount = 0;
	public int manaElementSelectedCount = 0;
	/// <summary>
	/// Key for the number of copies held in the material box, read into materiaCardHoldCount.
	/// </summary>
	public static string MATERIALBOXCARDCOUNT = "cardCount";

    public UserCardData() {}
	
	public static readonly string SIMILARITY_ID = "exCardId";
	public int similarityId = -1;
	
	public static readonly string IN_DECK = "inDeck";
	public bool isInDeck = false;

	/// <summary>
	/// Uses json2UserDeck's default parse, without the reduced policy used for card lists.
	/// </summary>
	public void json2UserCard(JSONObject jsonObject) {
		json2UserDeck(jsonObject);
	}
	
	public void json2UserCardForCardList(JSONObject jsonObject) {
		// Card-list policy: asks json2UserDeck to minify skills and to skip both the JSON backup
		// and the copy-action parse.
		UserDeckData.ParsePolicy policy = new UserDeckData.ParsePolicy();
		policy.isMinifySkill = true;
		policy.isBackupJsonObj = false;
		policy.isParseCopyAct = false;

		json2UserDeck(jsonObject, policy);
	}

	public void json2UserCardFromCardExchange(JSONObject jsonObject) {
		json2UserCardForCardList(jsonObject);
		// similarityId falls back to -1, and isInDeck is true only for the exact value 1.
		similarityId = jsonObject.GetInt(SIMILARITY_ID, -1);
		isInDeck = jsonObject.GetInt(IN_DECK, 0) == 1 ? true : false;
	}

	public void json2UserCardFromMaterialBox(JSONObject jsonObject) {
		// Full parse, unlike the card-list path; isMaterialBoxCard is set only here and is never
		// cleared in this class.
		json2UserDeck(jsonObject);
		isMaterialBoxCard = true;
		materiaCardHoldCount = getJsonIntField(jsonObject, MATERIALBOXCARDCOUNT, 0);
	}

	//********************
	//拡張パラメータ用
	//********************

    public void setDataWithUserDeckData(UserDeckData userDeckData) {
		// Assigns fields one by one from the source card, passing the skill lists, sub-attribute
		// and advanced status skills through their setters. Fields declared in UserCardData
		// itself, such as isMaterialBoxCard, similarityId and isInDeck, are not touched and keep
		// this object's values.
		bigImg = userDeckData.getBigImageName();	// 大画面
		middleImg = userDeckData.getMiddleImageName();	// 中画面
		middleImg2 = userDeckData.getMiddleImage2Name();	// 中2画面
		smallImg = userDeckData.getSmallImageName();	// 小画面

		SetAnswerSkillList(userDeckData.GetAnswerSkillList());	// 回答スキル
		spSkillData = userDeckData.spSkillData;								// SPスキル
        m_advancedSpSkillData = userDeckData.m_advancedSpSkillData;
        advancedSpecialSkillEnabled = userDeckData.advancedSpecialSkillEnabled;//強化SPスキル有効無効フラグ
		specialSkillEnabled = userDeckData.specialSkillEnabled;					// SPスキル有効無効フラグ
		answerSkillEnabled = userDeckData.answerSkillEnabled;					// 回答スキル有効無効フラグ
		advancedAnswerSkilllEnabled = userDeckData.advancedAnswerSkilllEnabled;	// 強化回答スキル有効無効フラグ
		isEnabledLegendModeButton = userDeckData.isEnabledLegendModeButton;		//レジェンドボタン有効有効フラグ
		name = userDeckData.name;												// カード名
		id = userDeckData.id;													// ユーザカードID
		cardId = userDeckData.cardId;											// カードID
		baseCharaId = userDeckData.baseCharaId;									// ベースキャラID
		charaId = userDeckData.charaId;											// キャラID
		attr = userDeckData.attr;												// リーダーカード属性
		rarity = userDeckData.rarity;											// レアリティ
		level = userDeckData.level;												// レベル
		maxLv = userDeckData.maxLv;												// 最大レベル
		maxReqExp = userDeckData.maxReqExp;										// 同タイミングのレベルの経験値
		health = userDeckData.health;											// 体力
		maxHealth = userDeckData.maxHealth;										// 最大体力
		attack = userDeckData.attack;											// 攻撃力
		cost = userDeckData.cost;												// コスト
		price = userDeckData.price;												// 価格
		status = userDeckData.status;											// ステータス
		acquiredUnixTime = userDeckData.acquiredUnixTime;						// 獲得日(UNIX TIME)
		compoCostRatio = userDeckData.compoCostRatio;							// 配合コスト比
		final_compoExp = userDeckData.final_compoExp;							// 配合経験値
		final_attributeExp = userDeckData.final_attributeExp;					// 属性経験値
		nextEvoCardId = userDeckData.nextEvoCardId;								// 次の進化カード群ID
        // The random evolution group id is carried over together with nextEvoCardId.
        nextEvoCardRandomGroupId = userDeckData.nextEvoCardRandomGroupId;
		evoMax = userDeckData.evoMax;											// 進化カードの進化回数MAX
		evoNow = userDeckData.evoNow;											// 現在の進化回数
		nextEvoMoney = userDeckData.nextEvoMoney;								// 進化にかかる金額
		requiredCardIdArray = userDeckData.requiredCardIdArray;					// 進化に必要なカードIDの配列
		requiredCardNameArray = userDeckData.requiredCardNameArray;				// 進化に必要なカード名前の配列
		requiredCardAttrArray = userDeckData.requiredCardAttrArray;				// 進化に必要な属性の配列
		requiredCardSubAttrArray = userDeckData.requiredCardSubAttrArray;		// 進化に必要な副属性の配列
		requiredCardRarelityArray = userDeckData.requiredCardRarelityArray;		// 進化に必要なレアリティの配列
		breedName = userDeckData.breedName;										// 種族
		breedNum = userDeckData.breedNum;										// 種族ID
		awakeProb = userDeckData.awakeProb;										// 確率
		awakeSkillLevel = userDeckData.awakeSkillLevel;							// 覚醒スキルレベル
		healthAddition = userDeckData.healthAddition;							// 体力加算分
		attackAddition = userDeckData.attackAddition;							// 攻撃力加算分
		costBonus = userDeckData.costBonus;										// コスト削減分
		advancedHealthAddition = userDeckData.advancedHealthAddition;			// 強化体力加算分
		advancedAttackAddition = userDeckData.advancedAttackAddition;			// 強化攻撃力加算分
		AwakeSkills = userDeckData.AwakeSkills;									// 通常覚醒スキル
		exceedAwakeSkillSlotNum = userDeckData.exceedAwakeSkillSlotNum;			// 超覚醒スキル数
		exceedAwakeSkills = userDeckData.exceedAwakeSkills;						// 超覚醒スキル
		plusStatus = userDeckData.plusStatus;									// +ステータス
		plusStatusLimit = userDeckData.plusStatusLimit;							// +ステータス上限
		plusLmtType = userDeckData.plusLmtType;									// +ステータス上限の条件種別
		plusLmtValue = userDeckData.plusLmtValue;								// +ステータス上限の条件値
		evAwakeType = userDeckData.evAwakeType;									// +ステータス覚醒種別
		evAwakeProb = userDeckData.evAwakeProb;									// +ステータス覚醒率
		experience = userDeckData.experience;									// 経験値
		nextExp = userDeckData.nextExp;											// 次のレベルアップまでの経験値
		nowLvExp = userDeckData.nowLvExp;										// 現在レベルの経験値
		awakeEvoType = userDeckData.awakeEvoType;								// 限界突破親判定　1：親
		flashIconType = userDeckData.flashIconType;								// フラッシュアイコンタイプ　0：なし　1:閃き　2:簡易閃き
        // Mana plus limit state is carried over as the flag plus its list and its target data.
        manaPlusLimit = userDeckData.manaPlusLimit;                             //マナプラス強化か否か
        manaPlusLimitDataList = userDeckData.manaPlusLimitDataList;                     //マナプラス強化時の受付リスト
        manaPlusLimitTargetData = userDeckData.manaPlusLimitTargetData;                 //マナプラス強化対象カードデータ

		// These three setters run after all the direct assignments, so any work they do sees the
		// fields above already filled.
		SetAdvancedAnswerSkillList(userDeckData.GetAdvancedAnswerSkillList());	// 強化回答スキル
        SetSubAttribute(userDeckData.GetSubAttribute());
        SetAdvancedStatusSkills(userDeckData.GetAdvancedStatusSkills());
    }
}
