using System.Collections.Generic;

//---------------------------------------
// クエストステップ保存用 (LSQuestStepDataManager)
//---------------------------------------
public class LSQuestStepData
{
	public int itemLength;
	public List<LSQuestStepDataItem> dataItemList;
	public List<LSSingleQTEData> singleQteList;
	public List<LSNpcData> npcDataList;
	public LSQuestStepEventInfo eventInfo;
}

public class LSQuestStepDataItem
{
	public int type;
	public int val;
	public int enemyNum;
	public int dropEnemyId;
	public int boxType;
	public int dropType;
	public int dropVal;
	public List<LSEnemyData> enemyList;
	public List<LSEnemyData> enemyBaseList;
	public List<int> repopEnemyIdList;
	public List<LSDivisionData> divisionList;
	public int divisionDeathNum;
	public bool hasTresureQuiz;
	public int dropBoxType;
	public LSTreasureQuizData treasureQuizData;			// 旧形式(1問のみ)
	public List<LSTreasureQuizData> treasureQuizDataList;
}

public class LSDivisionData
{
	public int divisionIndex;
	public LSEnemyData enemyData;
}

public class LSTreasureQuizData
{
	public int id;
	public int type;
	public int state;
	public int genreId;
	public int genre;
	public int difficulty;
	public int answerRatio;
	public float timelimit;
	public int attr;
	public bool isBoostAttr;
	public int spPanelType;				// 旧形式
	public int spPanelRatioType;		// 旧形式
	public int spPanelRatioValue;		// 旧形式
	public List<int> spPanelTypes;
	public Dictionary<int, int> spPanelRatioTypeDic;
	public Dictionary<int, int> spPanelRatioValueDic;
	public string text;
	public string[] answer = new string[6];
	public string blankPictureImageName;
	public int blankPictureMin;
	public int blankPictureMax;
}

public class LSEnemyData
{
	public int id;
	public string name;
	public int hp;
	public int currentHp;
	public int turn;
	public int currentTurn;
	public int attr;
	public int initAttr;
	public int rarity;
	public int attack;
	public string middleImg;
	public int breedNum;
	public string breedName;
	public bool isStrong;
	public int extraAuraType;
	public int target;
	public int status;
	public int additionalTurn;
	public int initMaxHp;
	public bool isProcessAttack;
	public bool isForceNormalAttack;
	public int lockHpPersent;
	public int skillNum;
	public List<LSEnemySkillData> skill;
	public LSEnemyAIData ai;
	public List<LSEnemyStateData> stateList;
	public bool preemptiveAttack;
	public int revivalId;
	public int revivalType;
	public int featureType;
	public int endlessBattleOrb;
	public string dropExplain;
	public Dictionary<string, string> voice;
	public int barrierValue;
	public int absoluteLayerBlockValue;
	public bool isEscaped;
	public int increaseGuardAttackCount;
	public int raidAtkSec;
	public int raidEnemyType;
	public int raidPenalty;
	public int raidToFaintCount;
	public int raidFaintTime;
	public float raidFaintDamage;
	public string raidModelName;
	public string raidAnimDirName;
	public List<string> raidModelTexList;
	public LSEnemyPvnMusouData musouEnemyData;
}

public class LSEnemySkillData
{
	public int id;
	public string name;
	public int type;
	public int target;
	public int targetNum;
	public int fire;
	public int water;
	public int thunder;
	public int dark;
	public int light;
	public int paramType;
	public int param1;
	public int param2;
	public int param3;
	public int param4;
	public string description;
	public int astVerId;
	public int voiceType;
	public bool isFinishedSkillApply;
}

public class LSEnemyAIData
{
	public int id;
	public string comment;
	public LSEnemyGambit[] gambits;
	public bool hasAngryGambits;
	public LSEnemyGambit[] angryGambits;
	public int toAngryType;
	public int toAngryValue;
	public int angryAttr;
	public int angryNumFirstTurn;
	public int angryNumTurn;
	public bool isAngryMode;
	public bool isFirstAngryAttacking;
	public bool hasCounterGambits;
	public LSEnemyGambit[] counterGambits;
	public bool hasFirstAngryGambits;
	public LSEnemyGambit[] firstAngryGambits;
	public bool hasDeathAfterGambits;
	public LSEnemyGambit[] deathAfterGambits;
	public bool isDeathAfterActionMode;
	public bool isFinishedDeathAfterAction;
	public List<LSEnemyGambit[]> stateGambits;
	public bool isMultiActionGambit;
	public bool isMultiActionAngryGambit;
	public bool isMultiActionCounterGambit;
	public bool isMultiActionFirstAngryGambit;
	public bool isMultiActionDeathAfterGambit;
}

public class LSEnemyGambit
{
	public int target;
	public int condition;
	public int action;
	public int actionInterval;
	public int actionCount;
	public int preActionCount;
	public int value;
	public int targetNum;
	public int skillNo;
	public string prioritySpSkillType;
	public bool isPreemptiveAttacking;
}

public class LSEnemyStateData
{
	public int id;
	public int priority;
	public int turn;
	public bool isRevertFromStun;
	public string name;
	public bool isShowTurn;
	public LSEnemyConditionData condData;
	public LSEnemyActionData actData;
	public List<LSEnemyBuffData> buffData;
}

public class LSEnemyConditionData
{
	public int type;
	public int val;
	public int op;
	public int maxCnt;
}

public class LSEnemyActionData
{
	public int inAnimation;
	public int loopAnimation;
	public int outAnimation;
	public int cameraType;
	public int effectType;
}

public class LSEnemyBuffData
{
	public int type;
	public int val;
	public int effect;
}

public class LSEnemyPvnMusouData
{
	public AssetFileData avatar;
	public int enemyHpBase;
	public int totalDamage;
	public int prevTurnTotalDamage;
	public int currentTurnTotalAttackDamage;
	public int currentTurnTotalSkillDamage;
	public int pvnMusouRenderCount;
	public int pvnMusouBlowAwayCount;
}

public class LSNpcData
{
	public int turn;
	public int atk;
	public int revivalNum;
	public int loopTurn;
	public int assetVer;
	public float cutinTime;
	public string assetName;
	public bool skipTurn;
	public int cutinIndex;
	public int timing;
	public int bfrHpLockPercent;
	public int aftrHpLockPercent;
	public int actionOrder;
	public int enemyID;
	public int enemySkillID;
	public int dramaType;
	public int attr;
	public int subAttr;
	public bool isForceNormalAttack;
	public bool isInAction;
	public LSSkillData skillData;
	public LSTalkData[] talkDatas;
}

public class LSTalkData
{
	public int index;
	public string talkText;
	public string talkImg;
	public string talkSE;
	public string talkSound;
	public int uiType;
}

public class LSQuestStepEventInfo
{
	public int eveId;
	public int currentUiType;
	public int eventAreaType;
	public int eventDungeonPlayType;
	public string battleUIAssetName;
	public int battleUIAssetVer;
	public int itemType;
	public string rulePageUrl;
	public CollectTreasureUseSkillData collectTreasureUseSkillData;
	public SynchroRateDate synchroRateData;
	public TurnStartActionData turnStartData;
	public string cutInAssetName;
	public int cutInAssetVer;
	public string eventData;
}

public class LSSingleQTEData
{
	public int qteNo;
	public int flagType;
	public int value;
	public int enemyId;
	public int priority;
	public int attack;
	public string effectAsset;
	public string uiAsset;
	public int assetVer;
	public int counterDamage;
	public int counterDamageMax;
	public int damageAttr;
	public LSQuizDataItem quizItem;
	public List<LSQuizDataItem> quizItemList;
	public LSSingleQTEGaugeData gaugeParam;
	public List<LSSingleQTEDataOtherAssets> otherAssetNames;
	public List<LSSingleQTEDataOtherAssets> voiceAssetNames;
	public List<LSSkillData> counterSkillList;
}

public class LSSingleQTEGaugeData
{
	public float initialVelocity;
	public float acceleration;
	public float maxVelocity;
	public float addValue;
	public float subValue;
}

public class LSSingleQTEDataOtherAssets
{
	public string key;
	public string assetName;
}
