using System.Collections.Generic;
#if !(NETFX_CORE || ENABLE_IL2CPP)

public class LSUserDeckData
{
	public int itemLength = 0;
	public bool hasHelper = false;
	public LSUserCardData[] userCardDataList = new LSUserCardData[6];
}

public class LSUserCardData
{
	public long id;
	public int attack;
	public int health;
	public int awakeSkillLevel;

	public int m_subAttr = -1;
	public int currentHp;

	public int currentSPTurn;
	public int specialSkillUsageCount;

	public bool isEnableHaste = false;
	public bool m_isAdvancedStatus = false;
	public int m_initHealth;		//HP(初期値)

	public int attr;
	public string smallImg;
	public string bigImg;
	public int breedNum;
	public string breedName;
	public int rarity;
	public bool isAdSSActive = false;
	public int cardId;					//カードID
	public string name;						//名称
	public int cost;						//コスト

	public LSCopyActionData[] lsCopyActionData;
	public LSSpSupportActionData lsSpSupportActionData;

	public LSSkillData answerSkillData;
	public LSSkillData[] ansSkillList;		//Ans効果リスト
	public LSSkillData m_baseSpSkillData;	//通常時SPスキル
	public LSSkillData m_advancedSpSkillData;	//オーバーリミット時SPスキル
	public LSSkillData[] advAnsSkillList;	//OverLimitAns効果リスト
	public LSSkillData[] advStatusSkillList;	//AdvancedStatus覚醒効果リスト
	public LSSkillData[] awakeSkillList;	//覚醒効果リスト
	public LSSkillData[] exceedAwakeSkillList;	//覚醒効果リスト
	public int exceedAwakeSkillSlotNum;			//覚醒効果スロット数
	public bool isAlreadyDownStatusByCostOver = false;
	public Dictionary<string, string> voice;

	public int resumeCounterDamage = 0;			//リジュームカウンター蓄積ダメージ

	public int chargeSkillId;
	public int chargeRarity = 0;
	public int chargeAttr = 0;
	public int chargeSubAttr;
	public bool isChargeComplete = false;
	public bool isChargeAdSSActiveFlag = false;
	public bool isChargeResumeDestroy = false;
	public Card.SpSkillParam chargeParam = default(Card.SpSkillParam);
	public bool isChargeOwner = false;

	public LSGrowAttackData growAttackData;
	public LSAwakeSkillBoostData[] awakeSkillBoostList;
	public LSAccumulationData accumulationData;
	public int originalSSTurnCount;		//元のSSチャージターン
}

public class LSCopyActionData
{
	public int spSkillID;
	public long userCardID;
	public int usageCount;
	public int spSkillType;
	public int useBattleRound;
	public int useBattleTurn;
}

public class LSSpSupportActionData
{
	public int skillTurn = 0;
}

public class LSGrowAttackData
{
	public int growCount;
}

public class LSAwakeSkillBoostData
{
	public int targetCount;
	public int chargeTurn;
	public bool isEndress;
	public bool isExecReq;
}

public class LSAccumulationData
{
	public int damageAccumulation;
	public int recoverAccumulation;
}

public class LSSkillData
{
	public int id;
	public string name;
	public int type;
	public int target;
	public int fire;
	public int water;
	public int thunder;
	public int dark;
	public int light;
	public int paramType;
	public int param;
	public int param2;
	public int param3;
	public int param4;
	public int param5;
	public int param6;
	public int param7;
	public int paramSub;
	public int paramSub2;
	public int paramSub3;
	public int paramSub4;
	public int paramSub5;
	public int paramSub6;
	public int paramExt;
	public int paramExt2;
	public int paramExt3;
	public int paramExt4;
	public int paramExt5;
	public int paramExt6;
	public int throughType;
	public int throughTypeSub;
	public int throughTypeExt;
	public int chargeTurn;
	public int chargeTurnSub;
	public int chargeTurnExt;
	public int chargeTarget;
	public int absorptionRatio;
	public int comboNum;
	public int timing;
	public int condition;
	public int conditionParam;
	public int conditionParam2;
	public int conditionParam3;
	public string text;
	public int cost;
	public bool m_isUniqueSkill = false;
	public string breedsText = string.Empty;
	public string targetSkillTypesText = string.Empty;
	public int astVerId;
	public int minVersion;
}
#endif
