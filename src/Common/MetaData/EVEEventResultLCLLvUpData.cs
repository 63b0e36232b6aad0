/*
 * Parses server JSON into data objects for an event level-up result and its reward items, a
 * card-skill filter entry, and an endless battle's setup, then tracks that battle's progress.
 * EndlessBattleData.json2Data loads waves, enemy groups, kill voices, cut-in timings and
 * difficulty add-times. During the battle, UpdateIndex moves the shared lastWaveIndex,
 * lastBattleEnemyIndex and isBossBattle state forward, and GetNextEnemyDataList reads that state
 * to build the next enemy list. UpdateIndex reads killCount and currentLoopWaveKillCount. Only
 * IncrementLoopKillCount in this class raises the second, and nothing here raises killCount. The
 * TIME type ends when the remaining time runs out; the ORBS type ends when the orbs run out.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds one level-up result: the points needed for the next level, the level, the rewards granted
/// and an opening message.
/// </summary>
public class EVEEventResultLCLLvUpData : AbstractData
{
    public const string NEXT_LV_POINT = "nxtLvExp";
    public const string MESSAGE = "openMsg";
    public const string REWARD_INFO = "rewardInfo";
    public const string LEVEL = "level";

    public int nextLvPoint;
    public string message = string.Empty;
    public List<EVEEventResultGetItemData> getItemDataList = new List<EVEEventResultGetItemData>();
    public int level;
    
    public EVEEventResultLCLLvUpData()
    {

    }

    public override void json2Data(JSONObject jsonObj)
    {
        // Two different helpers are used for the int fields, and both give 0 when the key is
        // absent.
        nextLvPoint = getJsonIntField(jsonObj, NEXT_LV_POINT, 0);
        level = jsonObj.GetInt(LEVEL, 0);

        // Rewards are appended to getItemDataList, not swapped in for it, so parsing twice into
        // one instance keeps the earlier entries.
        if (jsonObj.HasField(REWARD_INFO))
        {
            ArrayList items = jsonObj.GetField(REWARD_INFO).list;
            for (int i = 0; i < items.Count; ++i)
            {
                EVEEventResultGetItemData item = new EVEEventResultGetItemData();
                item.json2Data((JSONObject)items[i]);
                getItemDataList.Add(item);
            }
        }

        // The message is converted from escaped Unicode first. Return codes are replaced only when
        // the result is non-empty.
        this.message = convertJSONUnicode2UTF8(getJsonStrField(jsonObj, MESSAGE));
        if (!string.IsNullOrEmpty(this.message))
            this.message = Utils.ReplaceReturnCodeToLocal(this.message);

    }

    public override bool validateData()
    {
        return true;
    }

}

/// <summary>
/// One reward entry: its present type, its amount, a next-point value and, for card rewards, the
/// card itself.
/// </summary>
public class EVEEventResultGetItemData : AbstractData
{
    public const string TYPE = "tp";
    public const string COUNT = "val";
    public const string NEXT_POINT = "nxtPt";

    public int type;
    public int itemCount;
    public int nextPoint;
    public CardData cardData;

    public EVEEventResultGetItemData()
    {

    }

    public override void json2Data(JSONObject jsonObj)
    {
        nextPoint = getJsonIntField(jsonObj, NEXT_POINT, 0);
        type = getJsonIntField(jsonObj, TYPE, 0);
        itemCount = getJsonIntField(jsonObj, COUNT, 0);

        // cardData is built only for CARD rewards that also carry a "card" field. In every other
        // case it stays null, so callers must check for null before using it.
        if (type == (int)Consts.PRESENT_TYPE.CARD)
        {
            if (jsonObj.HasField("card"))
            {
                cardData = new CardData();
                cardData.json2CardData(jsonObj.GetField("card"), false);
            }
        }
    }

    public override bool validateData()
    {
        return true;
    }

    /// <summary>
    /// Fills test values. An even i gives MONEY with 1000 + i*1000 (i = 2 gives 3000). An odd i
    /// gives a single card set from the first card of user deck 0.
    /// </summary>
    public void createDummyData(int i)
    {
        if (i % 2 == 0)
        {
            type = (int)Consts.PRESENT_TYPE.MONEY;
            itemCount = 1000 + i * 1000;
        }
        else
        {
            type = (int)Consts.PRESENT_TYPE.CARD;
            itemCount = 1;
            cardData = new CardData();
            cardData.SetCardData(EL_Singleton<GameManager>.GetInstance().GetUserDeck(0)[0]);
        }

    }

}

/// <summary>
/// One selectable skill filter entry. SetFilterData does not touch isSeleted, so it keeps whatever
/// value it already had.
/// </summary>
public class EditCardSkillFilterData : AbstractData {

	public SkillData.SkillType skillType;
	public int skillCategory;
	public string skillName = string.Empty;
	public bool isSeleted;

	public EditCardSkillFilterData()
	{

	}

	public void SetFilterData(SkillData.SkillType _skillType, int _skillCategory, string _skillName)
	{
		skillType = _skillType;
		skillCategory = _skillCategory;
		skillName = _skillName;
	}

	public override bool validateData()
	{
		return true;
	}

}

/// <summary>
/// Endless battle setup plus mutable progress state. The TIME type uses the remaining time and the
/// ORBS type uses the remaining orbs; both decide when the battle ends and how enemies are chosen.
/// </summary>
public class EndlessBattleData : AbstractData
{
    public enum ENDLESS_BATTLE_TYPE
    {
        TIME = 1,
        ORBS = 2,
    };

    private const string UI_ASSET_NAME = "uiAstName";
    private const string UI_ASSET_VERSIOIN = "uiAstVer";
    private const string INIT_TIME = "initTime";
    private const string INCORRECT_MINUS_TIME = "missStep";
    private const string WAVE_LIST = "waves";

    private const string DIFFICULT_ADDTIMES = "addscs";

    private const string EFFECT_ASSET_NAME = "effAstName";
    private const string EFFECT_ASSET_VERSION = "effAstVer";
    private const string KILL_VOICES = "kllVoices";

    private const string CUTIN_ASSET_NAME = "ctinAstName";
    private const string CUTIN_ASSET_VERSION = "ctinAstVer";
    private const string CUTIN_TIMING_LIST = "ctinTiming";

    private const string KEY_ENDLESS_BATTLE_TYPE = "type";

    private const string INIT_ORBS = "initOrb";

    public int battleUIAssetVer;
    public string battleUIAssetName = string.Empty;
    /// <summary>
    /// These defaults hold only until json2Data runs. json2Data overwrites both with 0.0 when their
    /// keys are missing.
    /// </summary>
    public float initRemainTime = 30.0f;
    public float incorrectMinusTime = 2.0f;
    /// <summary>
    /// Index into waveList of the current wave. GetNextEnemyDataList and IncrementLoopKillCount do
    /// nothing when it is negative.
    /// </summary>
    public int lastWaveIndex;
    public int lastBattleEnemyIndex;
    public float currentRemainTime;
    public int killCount;
    public List<WaveInfo> waveList = new List<WaveInfo>();
    public List<VoiceInfo> killVoiceList = new List<VoiceInfo>();
    /// <summary>
    /// Keyed by the strings "1" to "4" only, as filled in json2Data.
    /// </summary>
    public Dictionary<string, int> difficultAddTimeDict = new Dictionary<string, int>();

    public int effectAssetVer;
    public string effectAssetName = string.Empty;

    public string cutinAssetName = string.Empty;
    public int cutinAssetVer;
    public List<int> cutinTimingList = new List<int>();

    public List<EnemyData> lastBattleEnemyList = new List<EnemyData>();

    /// <summary>
    /// Stays TIME unless the JSON has a "type" field.
    /// </summary>
    public int endlessBattleType = (int)ENDLESS_BATTLE_TYPE.TIME;

    public int currentOrbs = 0;
    public int initRemainOrbs = 0;
    public bool isBossBattle = false;

    /// <summary>
    /// Kills inside a looping wave. UpdateIndex resets it to 0 when it switches the battle to the
    /// boss group.
    /// </summary>
    public int currentLoopWaveKillCount = 0;

    public EndlessBattleData() { }

    public override bool validateData()
    {
        return true;
    }

    public override void json2Data(JSONObject jsonObj)
    {
        battleUIAssetName = jsonObj.GetString(UI_ASSET_NAME, string.Empty);
        battleUIAssetVer = jsonObj.GetInt(UI_ASSET_VERSIOIN, 0);
        initRemainTime = jsonObj.GetFloat(INIT_TIME, 0.0f);
        // The countdown starts from the loaded initial time. Orbs are set the same way at the end
        // of this method.
        currentRemainTime = initRemainTime;
        incorrectMinusTime = jsonObj.GetFloat(INCORRECT_MINUS_TIME, 0.0f);

        if (jsonObj.HasField(WAVE_LIST))
        {
            JSONObject json = jsonObj.GetField(WAVE_LIST);
            // GetJsonListCount returns 0 when the field has no list, so a non-array value adds no
            // waves.
            for (int i = 0; i < GetJsonListCount(json); i++)
            {
                WaveInfo info = new WaveInfo();
                info.json2Data(json[i]);
                waveList.Add(info);
            }
        }

        effectAssetName = jsonObj.GetString(EFFECT_ASSET_NAME, string.Empty);
        effectAssetVer = jsonObj.GetInt(EFFECT_ASSET_VERSION, 0);

        cutinAssetName = jsonObj.GetString(CUTIN_ASSET_NAME, string.Empty);
        cutinAssetVer = jsonObj.GetInt(CUTIN_ASSET_VERSION, 0);
        if (jsonObj.HasField(CUTIN_TIMING_LIST))
        {
            JSONObject json = jsonObj.GetField(CUTIN_TIMING_LIST);
            for (int i = 0; i < GetJsonListCount(json); i++)
            {
                JSONObject element = (JSONObject)json.list[i];
                // The numeric value is truncated to an int, so 2.9 becomes 2.
                cutinTimingList.Add((int)element.n);
            }
        }

        if (jsonObj.HasField(KILL_VOICES))
        {
            JSONObject json = jsonObj.GetField(KILL_VOICES);
            for (int i = 0; i < GetJsonListCount(json); i++)
            {
                VoiceInfo info = new VoiceInfo();
                info.json2Data(json[i]);
                killVoiceList.Add(info);
            }
        }

        if(jsonObj.HasField(DIFFICULT_ADDTIMES))
        {
            JSONObject json = jsonObj.GetField(DIFFICULT_ADDTIMES);
            // Only the keys "1" through "4" are read; other keys are ignored. Entries are added to
            // whatever the dictionary already holds.
            for (int i = 1; i <= 4; i++)
            {
                if(json.HasField(i.ToString()))
                {
                    difficultAddTimeDict.Add(i.ToString(), json.GetInt(i.ToString(), 0));
                }
            }
        }

        if (jsonObj.HasField(KEY_ENDLESS_BATTLE_TYPE))
        {
            // The fallback of 1 equals ENDLESS_BATTLE_TYPE.TIME.
            endlessBattleType = jsonObj.GetInt(KEY_ENDLESS_BATTLE_TYPE, 1);
        }

        initRemainOrbs = jsonObj.GetInt(INIT_ORBS, 0);
        currentOrbs = initRemainOrbs;
    }

    /// <summary>
    /// Weighted pick over voiceRate. randInt runs from 0 to 99. The method returns the first voice
    /// whose running rate sum is at least randInt. With rates 30 and 70, a roll of 30 gives the
    /// first voice and 31 gives the second. If the rates sum below the roll, a voice is chosen
    /// uniformly instead. A roll of 0 picks the first voice even when its rate is 0. Returns null
    /// when there are no voices.
    /// </summary>
    public VoiceInfo GetVoiceInfoForRandom()
    {
        if (killVoiceList.Count < 1)
        {
            return null;
        }

        int randInt = UnityEngine.Random.Range(0, 100);

        int i = 0;
        int sumSwitchValue = 0;
        for (i = 0; i < killVoiceList.Count; i++)
        {
            sumSwitchValue += killVoiceList[i].voiceRate;
            if (randInt <= sumSwitchValue)
            {
                return killVoiceList[i];
            }
        }
        return killVoiceList[UnityEngine.Random.Range(0, killVoiceList.Count)];
    }

    /// <summary>
    /// Returns 0 for a field whose list is null, which keeps the parsing loops safe on non-array
    /// values.
    /// </summary>
    private int GetJsonListCount(JSONObject json)
    {
        if (json.list == null)
        {
            return 0;
        }
        return json.list.Count;
    }

    /// <summary>
    /// One kill voice asset. voiceRate is its weight in GetVoiceInfoForRandom.
    /// </summary>
    public class VoiceInfo : AbstractData
    {
        private const string ASSET_NAME = "astName";
        private const string ASSET_VERSIOIN = "astVer";
        private const string RATE = "rate";

        public string voiceAssetName = string.Empty;
        public int voiceAssetVersion;
        public int voiceRate;
        
        public VoiceInfo() {}

        public override bool validateData()
        {
            return true;
        }

        public override void json2Data(JSONObject jsonObj)
        {
            voiceAssetName = jsonObj.GetString(ASSET_NAME, string.Empty);
            voiceAssetVersion = jsonObj.GetInt(ASSET_VERSIOIN, 0);
            voiceRate = jsonObj.GetInt(RATE, 0);
        }

    }

    /// <summary>
    /// One wave: the kill threshold at which it starts, its normal enemy groups, its loop settings
    /// and an optional boss group.
    /// </summary>
    public class WaveInfo : AbstractData
    {
        private const string WAVE_ID = "id";
        private const string WAVE_ENEMY_KILL_COUNT = "KillCnt";
        private const string ENEMY_GROUP_LIST = "enmGrLst";
        private const string KEY_IS_LOOP_FLAG = "isLoop";
        private const string KEY_LOOP_KILL_COUNT = "loopCnt";
        private const string KEY_BOSS_ENEMY_GROUP = "bossEnmGr";

        public int waveId;
        public string waveAsset = string.Empty;
        public int waveEnemyKillCnt;
        public List<BattleEnemyData> battleEnemyDataList = new List<BattleEnemyData>();
        public bool isLoop = false;
        public int loopKillCnt;
        public BattleEnemyData bossEnemyGroup;

        public WaveInfo() { }

        /// <summary>
        /// Static, so every WaveInfo shares this counter. Only SetDummyData uses it.
        /// </summary>
        static int dcount = 1;

        public override bool validateData()
        {
           return true;
        }

        public override void json2Data(JSONObject jsonObj)
        {
            waveId = jsonObj.GetInt(WAVE_ID, 0);
            waveEnemyKillCnt = jsonObj.GetInt(WAVE_ENEMY_KILL_COUNT, 0);
            
            if (jsonObj.HasField(ENEMY_GROUP_LIST))
            {
                JSONObject json = jsonObj.GetField(ENEMY_GROUP_LIST);
                // Each element is itself an array of enemy JSON objects. Each array becomes one
                // BattleEnemyData group.
                ArrayList groupList = json.list;

                for (int i = 0; i < GetJsonListCount(json); i++)
                {
                    JSONObject enemyGroupJson = (JSONObject)groupList[i];
                    ArrayList enemyJsonList = enemyGroupJson.list;
                    ArrayList enemyDataList = new ArrayList();
                    for(int j = 0; j < GetJsonListCount(enemyGroupJson); j++)
                    {
                        JSONObject enemyJson = (JSONObject)enemyJsonList[j];
                        EnemyData enemy = new EnemyData();
                        enemy.json2Card(enemyJson);
                        enemyDataList.Add(enemy);
                    }
                    BattleEnemyData newGroup = new BattleEnemyData();
                    newGroup.enemyDataList = enemyDataList;
                    // enemyDataList is assigned before CreateEnemyBaseDic is called on the group.
                    newGroup.CreateEnemyBaseDic();
                    battleEnemyDataList.Add(newGroup);
                }
            }

            // isLoop is true only when the value is exactly 1; any other number means false.
            isLoop = jsonObj.GetInt(KEY_IS_LOOP_FLAG, 0) == 1 ? true : false;
            loopKillCnt = jsonObj.GetInt(KEY_LOOP_KILL_COUNT, 0);
            // The boss group is parsed last. A null group, an empty list or any null element
            // returns early and leaves bossEnemyGroup null, and enemies already read are dropped.
            if(jsonObj.HasField(KEY_BOSS_ENEMY_GROUP))
            {
                JSONObject enemyGroupJson = jsonObj.GetField(KEY_BOSS_ENEMY_GROUP);
                if (enemyGroupJson == null)
                {
                    return;
                }

                ArrayList enemyJsonList = enemyGroupJson.list;
                if (enemyJsonList == null || enemyJsonList.Count <= 0)
                {
                    return;
                }

                ArrayList enemyDataList = new ArrayList();
                for (int j = 0; j < enemyJsonList.Count; j++)
                {
                    JSONObject enemyJson = (JSONObject)enemyJsonList[j];
                    if (enemyJson == null)
                    {
                        return;
                    }
                    EnemyData enemy = new EnemyData();
                    enemy.json2Card(enemyJson);
                    enemyDataList.Add(enemy);
                }
                BattleEnemyData newGroup = new BattleEnemyData();
                newGroup.enemyDataList = enemyDataList;
                newGroup.CreateEnemyBaseDic();
                bossEnemyGroup = newGroup;
            }
        }

        private int GetJsonListCount(JSONObject json)
        {
            if (json.list == null)
            {
                return 0;
            }
            return json.list.Count;
        }

        /// <summary>
        /// The shared counter gives the first call id 1 with threshold 10, the second id 2 with
        /// threshold 20, and so on.
        /// </summary>
        public void SetDummyData()
        {
            this.waveId = dcount;
            this.waveAsset = string.Empty;
            this.waveEnemyKillCnt = 10 * dcount;
            dcount++;
        }
    }

    /// <summary>
    /// Returns an empty list when there are no waves or an index is negative. TIME picks groups in
    /// order from lastBattleEnemyIndex. ORBS picks the boss group when isBossBattle is set, and
    /// otherwise a random normal group. The result is kept in lastBattleEnemyList, which
    /// ReleaseAllTexture also releases.
    /// </summary>
    public List<EnemyData> GetNextEnemyDataList()
    {
        if (this.waveList == null || this.waveList.Count < 1 || lastWaveIndex < 0 || lastBattleEnemyIndex < 0)
        {
            return new List<EnemyData>();
        }

        if (IsTimeType())
        {
            lastBattleEnemyList = GetNormalEnemyDataList();
        }
        else
        {
            if (isBossBattle)
            {
                if(waveList[lastWaveIndex].bossEnemyGroup != null)
                {
                    lastBattleEnemyList = CreateEnemyDataLisyByBattleEnemyData(waveList[lastWaveIndex].bossEnemyGroup);
                }
                else
                {
                    // A boss was flagged but the wave has none, so the flag is cleared and a
                    // normal group is fought instead.
                    isBossBattle = false;
                    lastBattleEnemyList = GetNormalEnemyDataList(true);
                }
            }
            else
            {
                lastBattleEnemyList = GetNormalEnemyDataList(true);
            }
        }

        return lastBattleEnemyList;
    }

    /// <summary>
    /// Needs at least one group in the current wave. The sequential index wraps with the modulo, so
    /// index 5 with 3 groups selects group 2.
    /// </summary>
    private List<EnemyData> GetNormalEnemyDataList(bool isRandom = false)
    {
        if(this.waveList[lastWaveIndex].battleEnemyDataList == null)
        {
            return new List<EnemyData>();
        }

        List<BattleEnemyData> enemyList = this.waveList[lastWaveIndex].battleEnemyDataList;
        int index = 0;
        if (isRandom)
        {
            index = UnityEngine.Random.Range(0, enemyList.Count);
        }
        else
        {
            index = lastBattleEnemyIndex % enemyList.Count;
        }

        BattleEnemyData battleEnemyData = enemyList[index];

        return CreateEnemyDataLisyByBattleEnemyData(battleEnemyData);
    }

    /// <summary>
    /// Builds a new list that holds EnemyData.CopyEnemyData of each enemy in the group.
    /// </summary>
    private List<EnemyData> CreateEnemyDataLisyByBattleEnemyData(BattleEnemyData battleEnemyData)
    {
        List<EnemyData> retList = new List<EnemyData>();
        for (int i = 0; i < battleEnemyData.enemyDataList.Count; i++)
        {
            retList.Add(EnemyData.CopyEnemyData((EnemyData)battleEnemyData.enemyDataList[i]));
        }
        return retList;
    }

    /// <summary>
    /// Moves progress forward after a battle. TIME and non-loop ORBS waves recompute the wave from
    /// killCount: a new wave resets the enemy index, and the same wave moves to the next group. In
    /// ORBS, entering a wave that has a boss group flags a boss battle. After a boss, the enemy
    /// index resets and the boss flag clears.
    /// </summary>
    public void UpdateIndex()
    {
        if (this.waveList == null || this.waveList.Count < 1)
        {
            return;
        }


        if (IsTimeType())
        {
            int currentWaveIndex = GetCurrentWaveIndex();

            if (this.lastWaveIndex != currentWaveIndex)
            {
                lastWaveIndex = currentWaveIndex;
                lastBattleEnemyIndex = 0;
            }
            else
            {
                lastBattleEnemyIndex++;
            }

        }
        else
        {
            if (isBossBattle)
            {
                lastBattleEnemyIndex = 0;
                isBossBattle = false;
            }
            else
            {
                // A looping wave never moves on to a later wave here. Instead it alternates
                // between normal groups and its boss once loopKillCnt kills have been counted.
                if (waveList[lastWaveIndex].isLoop)
                {
                    if (currentLoopWaveKillCount >= waveList[lastWaveIndex].loopKillCnt)
                    {
                        isBossBattle = true;
                        lastBattleEnemyIndex = 0;
                        currentLoopWaveKillCount = 0;
                    }
                    else
                    {
                        lastBattleEnemyIndex++;
                    }
                }
                else
                {
                    int currentWaveIndex = GetCurrentWaveIndex();

                    if (this.lastWaveIndex != currentWaveIndex)
                    {
                        lastWaveIndex = currentWaveIndex;
                        lastBattleEnemyIndex = 0;

                        if (waveList[lastWaveIndex].bossEnemyGroup != null)
                        {
                            isBossBattle = true;
                        }
                    }
                    else
                    {
                        lastBattleEnemyIndex++;
                    }
                }
            }

        }

    }

    /// <summary>
    /// Finds the first wave whose threshold is above killCount and steps back one. With thresholds
    /// 0, 10, 20, killCount 15 stops at 2 and returns 1, and killCount 25 runs off the end and
    /// returns 2. If even the first threshold is above killCount, it returns 0.
    /// </summary>
    private int GetCurrentWaveIndex()
    {
        int result = 0;

        for (result = 0; result < this.waveList.Count; result++)
        {
            WaveInfo info = this.waveList[result];
            if (info.waveEnemyKillCnt > killCount)
            {
                break;
            }
        }
        if (result > 0)
        {
            result--; 
        }
        return result;
    }

    /// <summary>
    /// Flattens every wave's normal and boss enemies into one ArrayList. It adds the stored
    /// EnemyData objects themselves, not copies.
    /// </summary>
    public ArrayList GetAllEnemyDataList()
    {
        ArrayList retList = new ArrayList();
        for (int i = 0; i < waveList.Count; i++)
        {
            List<BattleEnemyData> battleEnemyDataList = waveList[i].battleEnemyDataList;
            for (int j = 0; j < battleEnemyDataList.Count; j++)
            {
                ArrayList enemyDataList = battleEnemyDataList[j].enemyDataList;
                for (int k = 0; k < enemyDataList.Count; k++)
                {
                    retList.Add(enemyDataList[k]);
                }
            }

            if (waveList[i].bossEnemyGroup != null)
            {
                ArrayList bossEnemyDataList = waveList[i].bossEnemyGroup.enemyDataList;
                for (int k = 0; k < bossEnemyDataList.Count; k++)
                {
                    retList.Add(bossEnemyDataList[k]);
                }
            }
        }
        return retList;
    }

    /// <summary>
    /// Releases textures on every wave's groups and boss group, then on the enemies last handed out
    /// by GetNextEnemyDataList.
    /// </summary>
    public void ReleaseAllTexture()
    {
        if (this.waveList != null && this.waveList.Count > 0)
        {
            for (int i = 0; i < this.waveList.Count; i++)
            {
                List<BattleEnemyData> list = this.waveList[i].battleEnemyDataList;
                if (list == null || list.Count <= 0)
                {
                    // A wave with no normal groups also skips its boss group here.
                    continue;
                }

                for (int j = 0; j < list.Count; j++)
                {
                    BattleEnemyData battleEnemyData = list[j];
                    battleEnemyData.ReleaseAllTexture();
                }

                if(waveList[i].bossEnemyGroup != null)
                {
                    waveList[i].bossEnemyGroup.ReleaseAllTexture();
                }
            }
        }

        if (this.lastBattleEnemyList != null && this.lastBattleEnemyList.Count > 0)
        {
            for (int k = 0; k < this.lastBattleEnemyList.Count; k++)
            {
                EnemyData enemyData = this.lastBattleEnemyList[k];
                if (enemyData != null)
                {
                    enemyData.ReleaseAllTexture();
                }
            }
         }
    }

    public bool IsTimeType()
    {
        if (endlessBattleType == (int)ENDLESS_BATTLE_TYPE.TIME)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// TIME ends when the remaining time reaches 0 or below. ORBS ends when currentOrbs reaches 0
    /// or below.
    /// </summary>
    public bool IsBattleFinish()
    {
        if (IsTimeType())
        {
            return currentRemainTime <= 0;
        }
        else
        {
            return currentOrbs <= 0;
        }
    }

    /// <summary>
    /// Counts a kill toward the boss trigger only while the current index is valid and its wave
    /// loops. In every other case it does nothing.
    /// </summary>
    public void IncrementLoopKillCount()
    {
        if (lastWaveIndex < 0)
        {
            return;
        }
        if (waveList == null || waveList.Count <= lastWaveIndex)
        {
            return;
        }
        if (waveList[lastWaveIndex].isLoop)
        {
            currentLoopWaveKillCount++;
        }
    }
}
