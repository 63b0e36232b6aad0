/*
 * Drives one raid enemy's 3D body on top of RaidBaseCharacter. It builds the model and animation
 * objects from preloaded resources and plays attack, skill, stun, anger, death, summon and
 * quiz-event motions through coroutines. It also runs a small stack-based bytecode interpreter
 * loaded from an AI script JSON. The parent Enemy supplies HP, state, buffs and attack setup, and
 * receives the damage and state changes this class decides. ExecAI fetches CodeInfo entries into a
 * 1024-slot stack and a 1024-slot memory, and each CALL_SYSTEMLIB instruction becomes a coroutine
 * that acts on the battle, UI, sound or quiz prefabs. Init or InitForRepop must run before
 * animation or script calls, and script calls store the quiz parameters that the RequestAction
 * methods read later.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class RaidEnemy : RaidBaseCharacter
{
    /// <summary>
    /// Child transform names that OnReceiveCachedTransformNode looks for; a match becomes the
    /// anchor for the status UI or for the target effect, and when no match is seen the getters
    /// fall back to the enemy's own position.
    /// </summary>
    public const string LOCATOR_ENEMY_STATUS_UI = "locator_enemy_ui";
    public const string LOCATOR_TARGET_EFFECT = "locator_target_effect";

    /// <summary>
    /// The summon attack installs this clip name as m_attackAnimationName and clones the base
    /// effect stored under SUMMON_EFFECT_NAME, so both must exist in the model's data for
    /// ENEMY_SUMMON_ATTACK to run.
    /// </summary>
    public const string SUMMON_ATTACK_ANIM_NAME = "DFAnim_SummonAttack";
    public const string SUMMON_ATTACK_EFFECT_NAME = "SUMMON_EFFECT";

    public const string SYSTEM_EFFECT_PREFIX = "SysEffect_";
    /// <summary>
    /// The skill counter names are formatted into unique-effect strings: the start and end effects
    /// play once, and the loop effect stays until DeleteSkillCounterLoop removes it by this same
    /// name.
    /// </summary>
    public const string SYSTEM_EFFECT_SKILLCOUNTER_START = "SysEffect_SkillCounterStart";
    public const string SYSTEM_EFFECT_SKILLCOUNTER_LOOP = "SysEffect_SkillCounterLoop";
    public const string SYSTEM_EFFECT_SKILLCOUNTER_END = "SysEffect_SkillCounterEnd";
    /// <summary>
    /// Key into m_baseEffectList; InvokeCounterChanceUIEffect does nothing when the key is absent.
    /// </summary>
    public const string SYSTEM_EFFECT_COUNTER_CHANCE = "SysEffect_CounterChance_0";
    
    /// <summary>
    /// The last '/'-separated part of a material's shader name must begin with this text before a
    /// script material call may change that material.
    /// </summary>
    private const string UBER_SHADER_NAME = "RaidEnemy";
    /// <summary>
    /// Sentinel that means no script-given start frame; _PlayAttackEffect only replaces the
    /// event-info wait time when m_attackStartFrame differs from it.
    /// </summary>
    public const float INVALID_SINGLEATTACK_FRAME = -1f;
    /// <summary>
    /// Starting value for m_attackTurn; ResetParameter replaces it with the parent's attack turn at
    /// the start of every ExecAI run.
    /// </summary>
    public const int DEFAULT_SETUP_TURN = 2;

    /// <summary>
    /// Size of both interpreter arrays. STACK_MAX is also the base register's start value, so
    /// base-relative addresses are formed from 1024 plus the instruction's data.
    /// </summary>
    public const int STACK_MAX = 1024;
    public const int MEMORY_MAX = 1024;

#region Enum

    /// <summary>
    /// Chooses between the Attack and AttackAll animations and between the single and all-attack
    /// wait times read from RaidEnemyEventInfo.
    /// </summary>
    public enum AttackType
    {
        Single = 0,
        All
    }

    /// <summary>
    /// Stored as an int in m_npcSupporterType; NOT_ATTACK_TARGET also lets ENEMY_PLAY_MOTION_OTHER
    /// drive an enemy that is already dead.
    /// </summary>
    public enum NpcSupporterType
    {
        NONE = 0,               
        NOT_ATTACK_TARGET,      
    }

#endregion
#region Variable

    /// <summary>
    /// Set together with m_repopedEnemyID only at the end of a fully successful InitForRepop.
    /// </summary>
    private bool m_isRepop = false;
    private int m_repopedEnemyID = -1;
    private Enemy m_parentEnemy = null;
    /// <summary>
    /// One-shot callbacks: each is invoked at most once and nulled right after, so a later run
    /// never repeats an old callback.
    /// </summary>
    private System.Action m_attackDamageTimingCallback = null;
    private System.Action m_skillAction = null;
    private System.Action m_skillEnd = null;

    private GameObject m_stunEffectObj = null;
    private GameObject m_stunAuraDownEffectObj = null;
    private GameObject m_angryEffectObj = null;

    /// <summary>
    /// True from PlayStunAnimation until CheckStunIn has switched to the StunLoop clip.
    /// </summary>
    private bool m_isStunIn = false;
    private bool m_hasToPlayDamageSE = true;

    /// <summary>
    /// Stays null until InitializePartsData finds parts; IsExistPartsObject treats null and empty
    /// alike.
    /// </summary>
    private List<RaidEnemyPartsObject> m_partsObjectList = null;
    private RaidEnemyEventInfo m_eventCtrl = null;
    private Transform m_locatorEnemyStatusUI = null;
    private Transform m_locatorEnemyTargetEffect = null;
    /// <summary>
    /// Special-attack motion names written by the quiz setup system calls or the QTE_OTHER setters;
    /// each has a camera counterpart with the m_cam prefix that is only played when a RequestAction
    /// call has isMain true.
    /// </summary>
    private string m_spAtkStartMotionName = string.Empty;
    private string m_spAtkCorrectMotionName = string.Empty;
    private string m_spAtkIncorrectMotionName = string.Empty;
    private string m_spAtkQuizLoopMotion = string.Empty;
    private string m_camSpAtkStartMotionName = string.Empty;
    private string m_camSpAtkCorrectMotionName = string.Empty;
    private string m_camSpAtkIncorrectMotionName = string.Empty;
    private string m_camSpAtkQuizLoopMotion = string.Empty;
    /// <summary>
    /// Yes/no quiz idle loops; motionIndex 1 picks Sub, 2 picks Ext, anything else or an empty
    /// Sub/Ext name picks Def.
    /// </summary>
    private string m_spAttackIdleDefLoopMotionName = string.Empty;
    private string m_spAttackIdleSubLoopMotionName = string.Empty;
    private string m_spAttackIdleExtLoopMotionName = string.Empty;
    private string m_camSpAttackIdleDefLoopMotionName = string.Empty;
    private string m_camSpAttackIdleSubLoopMotionName = string.Empty;
    private string m_camSpAttackIdleExtLoopMotionName = string.Empty;
    private string m_spAttackDefCorrectMotionName = string.Empty;
    private string m_spAttackSubCorrectMotionName = string.Empty;
    private string m_spAttackExtCorrectMotionName = string.Empty;
    private string m_camSpAttackDefCorrectMotionName = string.Empty;
    private string m_camSpAttackSubCorrectMotionName = string.Empty;
    private string m_camSpAttackExtCorrectMotionName = string.Empty;
    /// <summary>
    /// Yes/no correct-answer damage per variant: Def uses small, Sub uses middle, Ext uses big; a
    /// value of zero skips the damage coroutine.
    /// </summary>
    private int m_spAttackYesNoSmallDamage = 0;
    private int m_spAttackYesNoMiddleDamage = 0;
    private int m_spAttackYesNoBigDamage = 0;
    /// <summary>
    /// Brain quiz damage is this value times the combo count passed to
    /// RequestActionSpAtkBrainCorrect.
    /// </summary>
    private int m_spAttackBrainDamagePerCombo = 0;
    /// <summary>
    /// Set by QUIZ_BRAINANSWER_IS_HKT when the popped value is 1; IsHktBrainAnswerQTE clears it on
    /// read.
    /// </summary>
    private bool m_quizBrainAnswerIsHkt = false;
    /// <summary>
    /// Delays in 1/BATTLE_TARGET_FPS frames before the yes/no and brain damage is applied, matched
    /// to the same Def/Sub/Ext choice as the motion.
    /// </summary>
    private float m_spAtkEnemyAttackSmallDamageFrame = 0;
    private float m_spAtkEnemyAttackMiddleDamageFrame = 0;
    private float m_spAtkEnemyAttackBigDamageFrame = 0;
    private int m_npcSupporterType = (int)NpcSupporterType.NONE;
    /// <summary>
    /// Damage to the enemy on a correct answer and the frame delay before it lands; a value of zero
    /// or less skips the damage.
    /// </summary>
    private float m_spAtkPlayerAttackDamageFrame = 0;
    private int m_spAtkPlayerAttackDamageValue = 0;
    /// <summary>
    /// When true, the next incorrect-answer attack hits one random alive card with fixed damage
    /// that ignores guard; both damage coroutines reset it.
    /// </summary>
    private bool m_isSpAtkRandomDamage = false;
    /// <summary>
    /// Damage to the party on an incorrect answer and its frame delay.
    /// </summary>
    private float m_spAtkEnemyAttackDamageFrame = 0;
    private int m_spAtkEnemyAttackDamageValue = 0;
    /// <summary>
    /// Kept so RequestStopSpAtkMemoryLoop can stop the watcher started by the last
    /// RequestActionSpAtkMemoryLoop.
    /// </summary>
    private Coroutine m_spAtkMemoryLoopWatchingCoroutine = null;
    /// <summary>
    /// QTE presentation options set by QUIZ_CHGCHARA_SETUP_EFFECT and QUIZ_ENABLEQTEAFTIDLE, handed
    /// to every quiz prefab's RequestMain.
    /// </summary>
    private bool m_isChangeBgmPitch = true;
    private bool m_isValidPostEffect = false;
    private bool m_isInitialized = false;

    /// <summary>
    /// Memory quiz data, built up by QUIZ_MEMORY_ADD, QUIZ_MEMORY_LOOP_MOTION_ADD and
    /// QUIZ_MEMORY_CORRECT_CONNECT_LOOP_MOTION and released to null after QUIZ_MEMORY_START
    /// finishes.
    /// </summary>
    private List<RaidQuizQTEMemory.MemoryQuizData> m_memoryQuizDataList = null;
    private List<string> m_memoryEnemyLoopAnimList = null;
    private List<string> m_memoryCameraLoopAnimList = null;
    private List<MemoryCorrectConnectionData> m_memoryCorrectConnectinDataList = null;
    private string m_memoryIncorrectMotionName = string.Empty;
    private string m_memoryIncorrectCameraMotionName = string.Empty;
    /// <summary>
    /// Created by EFFECT_SET_DEATH_ANIMATION_RATE; the death coroutine reads it each frame and
    /// nulls it afterwards.
    /// </summary>
    private AnimationRateEffect animRateEffect;
    /// <summary>
    /// Index into GameManager's model, animation and AI script lists and into the raid map's enemy
    /// roots; it also identifies this enemy to the QTE_OTHER calls.
    /// </summary>
    public int enemyIndex = 0;

    private RaidExceptionViewer m_exceptViewer = null;
    /// <summary>
    /// Parsed AI script; null means IsExistAIScript stays false and every Exec entry point finishes
    /// at once.
    /// </summary>
    private AIScriptData m_aiScriptData = null;
    /// <summary>
    /// Seed for the RANDOM call and the spot-picture choice; it is reseeded into UnityEngine.Random
    /// before each draw and then advanced, so equal seeds give equal draws.
    /// </summary>
    private int m_randomSeed = 0;
    /// <summary>
    /// Target of the first CALL in the current run; IsSkillCounterAttack compares it with the
    /// script's skill counter address.
    /// </summary>
    private int m_currentEntryPoint = 0;
    private bool m_isExistAIScript = false;
    /// <summary>
    /// Interpreter registers: the program counter indexes CodeInfoList, the stack pointer indexes
    /// the top used slot of m_stack, and the base register offsets addresses whose flag bit 0 is
    /// set.
    /// </summary>
    private int m_topMemoryAddress = 0;
    private int m_startLocalMemory = 0;
    private int m_baseRegister = 0;
    private int m_programCounter = 0;
    private int m_stackPointer = 0;
    /// <summary>
    /// Push pre-increments, so slot 0 is never written and a stack pointer of 0 means the stack is
    /// empty.
    /// </summary>
    private int[] m_stack = new int[STACK_MAX];
    /// <summary>
    /// Script memory; its first NumGlobalVariable slots are the globals that
    /// ListupCurrentGlobalVariable and OverwriteGlobalVariableInMemory copy.
    /// </summary>
    private int[] m_memoryList = new int[MEMORY_MAX];
    /// <summary>
    /// Decoded fields of the instruction being executed, filled in ExecAI before dispatch and read
    /// by the Func_ handlers.
    /// </summary>
    private OPERATEID m_operate;
    private int m_opData = 0;
    private int m_address = 0;
    /// <summary>
    /// Set by the STOP instruction; ExecAI checks it before fetching each instruction.
    /// </summary>
    private bool m_isExitFlag = false;
    /// <summary>
    /// Next index into the shared change-chara and multi-answer quiz lists; each finished quiz
    /// moves it forward by one.
    /// </summary>
    private int m_quizChangeCharaIndex = 0;
    private int m_quizMultiAnswerIndex = 0;
    private bool m_isEnableAfterQteIdleMotion = true;
    /// <summary>
    /// Copied from ExecAI's argument; the quiz start calls return ERROR or skip when it is true.
    /// </summary>
    private bool m_isResumed = false;

    /// <summary>
    /// One correct-answer branch of the memory quiz: the clip and camera to play, the damage frame,
    /// and which loop index follows; isPlayed marks branches already used in the current cycle.
    /// </summary>
    public class MemoryCorrectConnectionData
    {
        public int loopIndex;
        public string correctMotionName;
        public string correctCameraName;
        public int effectDamageFrame;
        public int nextLoopIndex;
        public bool isPlayed;
    }

    /// <summary>
    /// Record for an object that DecidePosition and DecidePosture keep glued to a named child of
    /// this enemy.
    /// </summary>
    public class RaidEnemyAttachedObject
    {
        public string attachTargetName;
        public GameObject attachTargetObject;
        public GameObject attachedObject;
    }

    private List<RaidEnemyAttachedObject> m_attachedObjList = null;

    // OtherEnemyFlagを書き戻す先のEnemyIDリスト
    private List<int> m_repopEnemyIDList = new List<int>();
    /// <summary>
    /// Filled by AddPredationEnemyID; the AI script queries it with
    /// ENEMY_CHECK_CONTAINS_PREDATION_ENEMYID and empties it with
    /// ENEMY_CLEAR_PREDATION_ENEMYID_LIST.
    /// </summary>
    private List<int> m_predationEnemyIDList = new List<int>();

    /// <summary>RepopEnemyのIDリスト</summary>
    public List<int> RepopEnemyIDList { get { return m_repopEnemyIDList; } }

    // RaidEnemyのOtherEnemyFlagを書き戻す先のEnemyIDを登録する
    public void AddRepopEnemyID(int enemyID)
    {
        // Recreates the list if it was nulled; duplicate IDs are kept, so one ID can appear more
        // than once.
        if (m_repopEnemyIDList == null)
        {
            m_repopEnemyIDList = new List<int>();
        }
        m_repopEnemyIDList.Add(enemyID);
    }

    // RaidEnemyのOtherEnemyFlagを書き戻す先のEnemyID情報をクリアする
    public void ClearRepopEnemyID()
    {
        // A null list is left null rather than recreated.
        if (m_repopEnemyIDList == null)
        {
            return;
        }
        m_repopEnemyIDList.Clear();
    }

    /// <summary>捕食予定ID一覧</summary>
    public List<int> PredationEnemyIDList { get { return m_predationEnemyIDList; } }

    // RaidEnemyの捕食予定EnemyIDを登録する
    public void AddPredationEnemyID(int enemyID)
    {
        // Recreates the list if it was nulled; duplicates are kept, which does not affect the
        // Contains check made by the script.
        if (m_predationEnemyIDList == null)
        {
            m_predationEnemyIDList = new List<int>();
        }
        m_predationEnemyIDList.Add(enemyID);
    }

    // RaidEnemyの捕食予定EnemyID情報をクリアする
    public void ClearPredationEnemyID()
    {
        if (m_predationEnemyIDList == null)
        {
            return;
        }
        m_predationEnemyIDList.Clear();
    }

    /// <summary>OtherEnemyFlagによって再生成される場合はtrue</summary>
    public bool IsRepop
    {
        get { return m_isRepop; }
    }

    /// <summary>
    /// -1 until InitForRepop completes; then the EnemyData id used to find the repop assets.
    /// </summary>
    public int RepopedEnemyID
    {
        get { return m_repopedEnemyID; }
    }
  
    /// <summary>
    /// Script overrides for the next attack or skill; null or empty means the default clip, camera
    /// and timing. ResetParameter clears them at the start of every ExecAI run.
    /// </summary>
    private string m_attackAnimationName = null;
    private string m_cameraAnimationName = null;
    private float m_attackStartFrame = INVALID_SINGLEATTACK_FRAME;
    /// <summary>
    /// Holds gaps between hits rather than absolute frames; see PrepareMultiAttackStartFrameList.
    /// </summary>
    private List<int> m_multiAttackStartFrameList = new List<int>();
    private int m_attackTurn = DEFAULT_SETUP_TURN;
    #endregion

    #region StaticMethod

    /// <summary>
    /// The RaidEnemyEventInfo that Init added to the model clone; null before a model exists.
    /// </summary>
    public RaidEnemyEventInfo GetEventData()
    {
        if (m_model != null)
        {
            return m_model.GetComponent<RaidEnemyEventInfo>();
        }
        return null;
    }

#endregion

    public int GetNpcSupporterType()
    {
        return m_npcSupporterType;
    }

    public void SetNpcSupporterType(int type)
    {
        m_npcSupporterType = type;
    }

    public bool IsNpcSupporterNonAttackTarget()
    {
        // Only the exact NOT_ATTACK_TARGET value counts; any other stored int, including unknown
        // ones, returns false.
        return m_npcSupporterType == (int)NpcSupporterType.NOT_ATTACK_TARGET;
    }

    public bool IsInitialized
    {
        get
        {
            return m_isInitialized;
        }
    }

    public bool HasSpAtlQuizLoopMotion()
    {
        // Both the enemy clip and the camera clip must be set for the quiz loop motion to count as
        // present.
        return !string.IsNullOrEmpty(m_spAtkQuizLoopMotion) &&
           !string.IsNullOrEmpty(m_camSpAtkQuizLoopMotion);
    }

    public bool IsHktBrainAnswerQTE()
    {
        // Read-and-clear: the first call after the flag was set returns true and every later call
        // returns false until a script sets it again.
        bool ret = m_quizBrainAnswerIsHkt;
        m_quizBrainAnswerIsHkt = false;
        return ret;
    }

    /// <summary>
    /// Called by QTE_OTHER_ENEMY_SET_START on the enemy whose enemyIndex matches.
    /// </summary>
    public void SetSpAttackStartParam(string motionName)
    {
        m_spAtkStartMotionName = motionName;
    }

    /// <summary>
    /// The frame is in 1/BATTLE_TARGET_FPS units; a value of zero or less skips damage in
    /// RequestActionSpAtkCorrect.
    /// </summary>
    public void SetSpAttackCorrectParam(string motionName, float damageFrame, int damageValue)
    {
        m_spAtkCorrectMotionName = motionName;
        m_spAtkPlayerAttackDamageFrame = damageFrame;
        m_spAtkPlayerAttackDamageValue = damageValue;
    }

    public void SetSpAttackIncorrectParam(string motionName, float damageFrame, int damageValue)
    {
        m_spAtkIncorrectMotionName = motionName;
        m_spAtkEnemyAttackDamageFrame = damageFrame;
        m_spAtkEnemyAttackDamageValue = damageValue;
    }
    
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Drops the attached-object records; the attached objects themselves are not destroyed
        // here.
        if (m_attachedObjList != null)
        {
            m_attachedObjList.Clear();
            m_attachedObjList = null;
        }
    }
    
    /// <summary> 敵キャラクター情報の初期化 </summary>
    public void Init(Enemy _enemy, EnemyData _emData, RaidAnimEventData _evData, int enemyIndex)
    {
        // Init order matters: the model clone and its event info come first, then base.Initialize
        // builds the character, then the colliders and AI script use the initialised m_model.
        this.enemyIndex = enemyIndex;
        m_parentEnemy = _enemy;

        // The raid camera controller is handed to the base class for camera motions.
        CameraController cameraController = EL_Singleton<QuizManager>.GetInstance().GetRaidCameraController();
        ResourceHolder resourceHolder = null;
        GameObject modelMesh = null;

        // Model and animation prefabs are looked up by enemyIndex in GameManager's preloaded
        // holder lists.
        resourceHolder = EL_Singleton<GameManager>.GetInstance().ResourceHolderEnemyModelList[enemyIndex];
        if (resourceHolder != null)
        {
            modelMesh = (GameObject)GameObject.Instantiate(resourceHolder.Resource);
        }


        // RaidEnemyEventInfo is added before base.Initialize so the model arrives with its event
        // data already set for this enemy's attribute.
        m_eventCtrl = modelMesh.AddComponent<RaidEnemyEventInfo>();
        if (m_eventCtrl != null)
        {
            m_eventCtrl.Initialize(_enemy, _emData.attr, _evData);
        }

        GameObject animMesh = null;
        resourceHolder = EL_Singleton<GameManager>.GetInstance().ResourceHolderEnemyAnimationList[enemyIndex];
        if (resourceHolder != null)
        {
            if (animMesh == null)
            {
                animMesh = (GameObject)GameObject.Instantiate(resourceHolder.Resource);
            }
        }

        Transform parentTrans = _enemy.transform.parent;
        // The enemy's parent transform becomes the root for the body.
        base.Initialize(parentTrans, modelMesh, animMesh, _emData.m_raidModelTexList, _emData.attr, cameraController);

        //各パーツにEnemy情報を代入する
        RaidEnemyCollider[] modelColliders = m_model.GetComponentsInChildren<RaidEnemyCollider>(true);
        // Each collider learns its owning Enemy, so hits on any part of the model are routed to
        // the same Enemy.
        if (modelColliders != null)
        {
            for (int i = 0; i < modelColliders.Length; ++i)
            {
                modelColliders[i].Initialize(_enemy);
            }
        }

        // Loads the AI script for this enemyIndex; with no script resource the enemy runs without
        // AI.
        InitializeAIScript();

        // 初期化中に描画させたくないので初期化完了までは非アクティブにしておく
        gameObject.SetActive(false);

        // The attached list is reused if present, so a second Init starts with no attachments.
        if (m_attachedObjList != null)
        {
            m_attachedObjList.Clear();
        }
        else
        {
            m_attachedObjList = new List<RaidEnemyAttachedObject>();
        }
        m_isInitialized = true;
    }

    public void InitForRepop(Enemy _enemy, EnemyData _emData, RaidAnimEventData _evData, int enemyIndex)
    {
        // Cleared first so any early return below leaves IsInitialized false and IsRepop
        // unchanged.
        m_isInitialized = false;
        this.enemyIndex = enemyIndex;

        m_parentEnemy = _enemy;

        CameraController cameraController = EL_Singleton<QuizManager>.GetInstance().GetRaidCameraController();
        ResourceHolder resourceHolder = null;
        GameObject modelMesh = null;

        // Repop assets are found through the quest's repop list by matching dependEnemyId against
        // this EnemyData id; the loop does not break, so the last matching entry's holders are the
        // ones used.
        int dependModelID = _emData.id;
        QuestData currentGameQuest = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();

        ResourceHolder animResourceHolder = null;
        ResourceHolder modelResourceHolder = null;
        ResourceHolder aiResourceHolder = null;

        for (int i = 0; i < currentGameQuest.raidRepopEnemyAssetBundleDataList.Count; ++i)
        {
            if (currentGameQuest.raidRepopEnemyAssetBundleDataList[i].dependEnemyId == dependModelID)
            {
                // Each asset name is prefixed with its kind before the lookup, so the three
                // dictionaries can be searched by their own keys.
                string animKey = "rea_" + currentGameQuest.raidRepopEnemyAssetBundleDataList[i].enemyAnimAssetName;
                string modelKey = "rem_" + currentGameQuest.raidRepopEnemyAssetBundleDataList[i].enemyModelAssetName;
                string aiKey = "rai_" + currentGameQuest.raidRepopEnemyAssetBundleDataList[i].aiScriptAssetName;

                EL_Singleton<GameManager>.GetInstance().ResourceHolderRepopEnemyAnimationDict.TryGetValue(animKey, out animResourceHolder);
                EL_Singleton<GameManager>.GetInstance().ResourceHolderRepopEnemyModelDict.TryGetValue(modelKey, out modelResourceHolder);
                EL_Singleton<GameManager>.GetInstance().ResourceHolderRepopAIScriptDict.TryGetValue(aiKey, out aiResourceHolder);
            }
        }

        // A missing model, animation or AI script ends the repop setup early with IsInitialized
        // still false.
        if (modelResourceHolder != null)
        {
            modelMesh = (GameObject)GameObject.Instantiate(modelResourceHolder.Resource);
        }
        else
        {
            return;
        }


        m_eventCtrl = modelMesh.AddComponent<RaidEnemyEventInfo>();
        if (m_eventCtrl != null)
        {
            m_eventCtrl.Initialize(_enemy, _emData.attr, _evData);
        }

        GameObject animMesh = null;
        if (animResourceHolder != null)
        {
            animMesh = (GameObject)GameObject.Instantiate(animResourceHolder.Resource);
        }
        else
        {
            return;
        }

        Transform parentTrans = _enemy.transform.parent;
        base.Initialize(parentTrans, modelMesh, animMesh, _emData.m_raidModelTexList, _emData.attr, cameraController);

        //各パーツにEnemy情報を代入する
        RaidEnemyCollider[] modelColliders = m_model.GetComponentsInChildren<RaidEnemyCollider>(true);
        if (modelColliders != null)
        {
            for (int i = 0; i < modelColliders.Length; ++i)
            {
                modelColliders[i].Initialize(_enemy);
            }
        }
        // The repop enemy's AI comes from its own repop JSON instead of the per-index AI list used
        // by Init.
        if (aiResourceHolder != null)
        {
            TextAsset textAsset = aiResourceHolder.Resource as TextAsset;
            JSONObject jsonData = new JSONObject(textAsset.text);
            InitializeAIScriptByJson(jsonData);
        }
        else
        {
            return;
        }

        // 初期化中に描画させたくないので初期化完了までは非アクティブにしておく
        gameObject.SetActive(false);

        if (m_attachedObjList != null)
        {
            m_attachedObjList.Clear();
        }
        else
        {
            m_attachedObjList = new List<RaidEnemyAttachedObject>();
        }
        m_isInitialized = true;

        // Marked as a repop only after every resource was found and initialised.
        m_isRepop = true;
        m_repopedEnemyID = _emData.id;
    }

    /// <summary>親TransformをRootとして設定する</summary>
    public void SetRootTransform(Transform parentTrans)
    {
        // Public entry to the transform reset with an explicit parent.
        SetupFirstTransform(parentTrans);
    }

    public void ReSetupTransform()
    {
        // Re-applies the spawn pose under the current parent, for example after the battle map
        // changed.
        Transform parentTrans = this.transform.parent;
        SetupFirstTransform(parentTrans);
    }
    
    /// <summary> localPositionを初期化する </summary>
    protected override void SetupFirstTransform(Transform parentTrans)
    {
        // Only the parent is set when no BattleField exists; the pose is left untouched in that
        // case.
        transform.parent = parentTrans;

        BattleField battleField = EL_Singleton<BattleField>.GetInstance();
        if (battleField != null)
        {
            // 生成ポイントにTransform情報を代入する
            Transform enemyRoot = battleField.CurrentRaidMap.GetEnemyRoot(enemyIndex);

            Transform rctrans = this.transform;
            if (enemyRoot != null)
            {
                // Local pose is zeroed first and world pose copied second, so the body matches the
                // map's enemy root exactly whatever the parent's transform is.
                rctrans.localPosition = Vector3.zero;
                rctrans.localRotation = Quaternion.identity;

                rctrans.position = enemyRoot.position;
                rctrans.rotation = enemyRoot.rotation;
            }
            else
            {
                // Without a root for this index, the base class's INITIAL_POSITION is used
                // relative to the parent.
                rctrans.localPosition = INITIAL_POSITION;
                rctrans.localRotation = Quaternion.identity;
            }
            // Scale is reset in both cases.
            rctrans.localScale = Vector3.one;
        }

    }

	#region StaticVariable

    /// <summary>
    /// Shared by all RaidEnemy instances and built on first use; it maps each locator name to the
    /// branch that stores it.
    /// </summary>
    private static Dictionary<string, int> m_LocatorIDList = null;

    #endregion

    protected override void OnReceiveCachedTransformNode(Transform targetTrans)
    {
        // Called for each cached node; names not in the map are ignored, and a later node with the
        // same name replaces the earlier one.
        if (targetTrans == null)
        {
            return;
        }

        string targetName = targetTrans.name;

        if (targetName != null)
        {
            if (m_LocatorIDList == null)
            {
                m_LocatorIDList = new Dictionary<string, int>(2) 
                { 
                    { LOCATOR_ENEMY_STATUS_UI, 0 },
                    { LOCATOR_TARGET_EFFECT, 1 }
                };
            }

            int id = 0;
            if (m_LocatorIDList.TryGetValue(targetName, out id) == true)
            {              
                switch (id)
                {
                    case 0:
                        m_locatorEnemyStatusUI = targetTrans;
                        break;
                    case 1:
                        m_locatorEnemyTargetEffect = targetTrans;
                        break;
                }
            }
        }
    }

    protected override void CreateCircleShadow()
    {
        base.CreateCircleShadow();
    }

    /// <summary>複数回攻撃している場合はtrue</summary>
    public bool IsPlayingMultiAttackAnimation()
    {
        // A script-set attack clip is checked by name; otherwise the default MultiAttack clip.
        if (!string.IsNullOrEmpty(m_attackAnimationName))
        {
            return IsPlayingAnimation(m_attackAnimationName);
        }
        else
        {
            return IsPlaying(AnimationType.MultiAttack);
        }
    }

    //===========================================================================
    // ステータス表示のワールド座標を取得します
    public Vector3 GetEnemyStatusDisplayPosition()
    {
        // Falls back to this body's own position when the model had no status UI locator.
        if (m_locatorEnemyStatusUI == null)
        {
            return this.transform.position;
        }
        else
        {
            return m_locatorEnemyStatusUI.position;
        }
    }

    //===========================================================================
    // ターゲットエフェクトのワールド座標を取得します
    public Vector3 GetEnemyTargetEffectWorldPosition()
    {
        if (m_locatorEnemyTargetEffect == null)
        {
            // Falls back to the parent Enemy's position when the model had no target effect
            // locator.
            return m_parentEnemy.transform.position;
        }
        else
        {
            return m_locatorEnemyTargetEffect.position;
        }
    }

    //===========================================================================
    //! アニメーションを実行し、指定位置で処理を実行します
    public void PlaySkillAnimation(int _skillType, System.Action _act, System.Action _end)
    {
        // Callbacks are replaced before the coroutine restarts, so a second call drops the first
        // call's pending action and end callback.
        m_skillAction = _act;
        m_skillEnd = _end;
        
        bool canPlayCamera = true;
        // A stunned enemy plays neither the camera motion here nor the clip in the coroutine, but
        // the callbacks still fire.
        if (m_parentEnemy.IsRaidEnemyStun())
        {
            canPlayCamera = false;
        }

        if (canPlayCamera)
        {
            // Camera choice: a script-given camera clip wins, then the multi-attack basis camera,
            // then the normal attack camera.
            if (!string.IsNullOrEmpty(m_cameraAnimationName))
            {
                EL_Singleton<QuizManager>.GetInstance().PlayCameraMotionByName(m_cameraAnimationName);
            }
            else if (_skillType == (int)SkillKind.MULTIATTCK)
            {
                EL_Singleton<QuizManager>.GetInstance().PlayBasisRaidEnemyMultiAttackCamera();
            }
            else
            {
                EL_Singleton<QuizManager>.GetInstance().PlayBasisRaidEnemyAttackCamera();
            }
        }

        // Stopping by name means only one _PlaySkillAnimation runs per enemy.
        StopCoroutine("_PlaySkillAnimation");
        StartCoroutine("_PlaySkillAnimation", _skillType);
    }

    /// <summary>
    /// Picks the multi-attack or skill clip, lets a script clip override it, fires the action after
    /// a fixed delay, then waits for the clip before the end callback.
    /// </summary>
    private IEnumerator _PlaySkillAnimation(int _skillType)
    {
        string animName;
        if (_skillType == (int)SkillKind.MULTIATTCK)
        {
            animName = GetAnimationName(AnimationType.MultiAttack);
        }
        else
        {
            animName = GetAnimationName(AnimationType.Skill);
        }

        if (!string.IsNullOrEmpty(m_attackAnimationName))
        {
            animName = m_attackAnimationName;
        }

        bool canPlayAnimation = true;
        if (m_parentEnemy.IsRaidEnemyStun())
        {
            canPlayAnimation = false;
        }

        if (canPlayAnimation)
        {
            CrossFade(animName, DEFAULT_BLEND_TIME);
        }

        // 全体攻撃は従来どおり1秒で判定
        if (_skillType != (int)SkillKind.MULTIATTCK && _skillType!=(int)SkillKind.CHANGE_STANDBY)
        {
            yield return new WaitForSeconds(1.0f);
        }

        if (m_skillAction != null)
        {
            m_skillAction();
            m_skillAction = null;
        }

        // When stun skipped the clip, this loop normally ends at once unless a clip of that name
        // is still playing.
        while (IsPlayingAnimation(animName))
        {
            yield return new WaitForEndOfFrame();
        }

        if (m_skillEnd != null)
        {
            m_skillEnd();
            m_skillEnd = null;
        }
    }

    //===========================================================================
    //! アニメーションを実行し、指定位置で処理を実行します
    public void PlayTurnEndResurrection(Enemy[] targets, System.Action _end)
    {
        // Revives the given enemies and plays this enemy's own resurrection clip with the revive
        // camera.
        StartCoroutine(_PlayTurnEndResurrection(targets, _end));
    }

    private IEnumerator _PlayTurnEndResurrection(Enemy[] targets, System.Action skillEnd)
    {
        QuizManager quizmMgr = EL_Singleton<QuizManager>.GetInstance();

        foreach (Enemy e in targets)
        {
            // Each revived enemy's body is reactivated before its clip plays, since death may have
            // hidden it.
            e.RaidEnemyCtrl.gameObject.SetActive(true);
            e.RaidEnemyCtrl.PlayAnimation(AnimationType.Resurrection);
            e.RefreshAttackTurnSpr();
        }
        CrossFade(AnimationType.Resurrection, DEFAULT_BLEND_TIME);
        quizmMgr.PlayCameraMotionByMotionID(BTLCAMERA_MOTIONID.Revive, null);

        // Only this enemy's clip is waited on; the revived enemies' clips may still be playing
        // when the callback runs.
        while (IsPlaying(AnimationType.Resurrection))
        {
            yield return new WaitForEndOfFrame();
        }

        if (skillEnd != null)
        {
            skillEnd();
            skillEnd = null;
        }
    }

    //===========================================================================
    //! 攻撃モーションを再生する
    public void PlayAttackAnimation(AttackType attackType, Character targetCard, System.Action damageTiming)
    {
        // Convenience overload without a target object.
        PlayAttackAnimation(null, attackType, targetCard, damageTiming);
    }

    //===========================================================================
    //! 攻撃モーションを再生する
    public void PlayAttackAnimation(GameObject target, AttackType attackType, Character targetCard, System.Action damageTiming)
    {
        // Replaces any earlier damage callback that has not fired yet.
        m_attackDamageTimingCallback = damageTiming;

        AnimationType animType = AnimationType.Attack;

        if (attackType == AttackType.Single)
        {
            animType = AnimationType.Attack;
        }
        else
        {
            animType = AnimationType.AttackAll;
        }

        // The target object is passed on but not used by the coroutine.
        PlayAttackEffect(target, attackType, animType);
    }

    private void PlayAttackEffect(GameObject target, AttackType _atkType, AnimationType _animType)
    {
        StartCoroutine(_PlayAttackEffect(_atkType, _animType));
    }

    public string NowAttackAnimationName
    {
        get
        {
            return m_nowAttackAnimationName;
        }
    }
    /// <summary>
    /// Last attack clip name chosen by _PlayAttackEffect, exposed through NowAttackAnimationName.
    /// </summary>
    private string m_nowAttackAnimationName = string.Empty;

    /// <summary>
    /// Plays the attack clip, starts the camera, waits until the damage moment, fires the damage
    /// callback once, then waits until no clip is playing.
    /// </summary>
    private IEnumerator _PlayAttackEffect(AttackType _atkType, AnimationType _animType)
    {
        var attackAnimationName = GetAnimationName(_animType);
        if (!string.IsNullOrEmpty(m_attackAnimationName))
        {
            attackAnimationName = m_attackAnimationName;
        }

        m_nowAttackAnimationName = attackAnimationName;
        CrossFade(attackAnimationName, DEFAULT_BLEND_TIME);

        bool isExistCameraMotion = !string.IsNullOrEmpty(m_cameraAnimationName);

        // The wait comes from RaidEnemyEventInfo unless a script start frame is set; that frame is
        // read at 30 per second, so frame 45 gives 45 / 30 = 1.5 s.
        float waitTime = 0;
        if (_atkType == AttackType.Single)
        {
            waitTime = m_model.GetComponent<RaidEnemyEventInfo>().GetSingleAttackWait();

            // Single attacks fall back to the basis camera only when no script camera clip was
            // given; all-attacks get no fallback camera here.
            if (!isExistCameraMotion)
            {
                EL_Singleton<QuizManager>.GetInstance().PlayBasisRaidEnemyAttackCamera();
            }
        }
        else
        {
            waitTime = m_model.GetComponent<RaidEnemyEventInfo>().GetAllAttackWait();
        }

        // A script camera clip is played for both attack types.
        if (isExistCameraMotion)
        {
            EL_Singleton<QuizManager>.GetInstance().PlayRaidEnemyAttackCamera(m_cameraAnimationName);
        }

        if (m_attackStartFrame != INVALID_SINGLEATTACK_FRAME)
        {
            waitTime = m_attackStartFrame / 30f;
        }

        yield return new WaitForSeconds(waitTime);

        if (m_attackDamageTimingCallback != null)
        {
            m_attackDamageTimingCallback();
            m_attackDamageTimingCallback = null;
        }

        // Waits for every clip to stop, not only the attack clip.
        while (IsPlaying())
        {
			yield return new WaitForEndOfFrame ();
        }
    }

    //===========================================================================
    //! 死亡モーションを再生する
    public void PlayDeathAnimation(Enemy enemy, System.Action finishCallback, bool needDilay)
    {
        // The attribute-change effect is removed before the death sequence starts.
        enemy.DestroyRaidChangeStateEffect();
        StartCoroutine(_PlayDeathAnimation(enemy, finishCallback, needDilay));
    }

    /// <summary>
    /// Plays the death clip, lets the rate effect slow the raid while it plays, optionally plays
    /// the explosion and fade, decides treasure, waits, then calls finishCallback.
    /// </summary>
    private IEnumerator _PlayDeathAnimation(Enemy enemy, System.Action finishCallback, bool needDilay)
    {
        EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();

        bool canInvokeDeathEffect = false;
        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        // Only quests whose raidEffectVersion is 195 or lower get the explosion and the shader
        // fade.
        if (questData.raidEffectVersion <= 195)
        {
            canInvokeDeathEffect = true;
        }

        DeleteAngryEffect();

        PlayAnimation(AnimationType.Death);

        // The rate effect is sized to the death clip's length so its curve spans the whole clip.
        if (animRateEffect != null)
            animRateEffect.Initialize(m_animation[GetAnimationName(AnimationType.Death)].length);
        

        // Stun markers are destroyed here, not merely hidden.
        if (m_stunEffectObj != null)
        {
            UnityEngine.Object.Destroy(m_stunEffectObj);
            m_stunEffectObj = null;
        }

        if (m_stunAuraDownEffectObj != null)
        {
            UnityEngine.Object.Destroy(m_stunAuraDownEffectObj);
            m_stunAuraDownEffectObj = null;
        }

        AnimationState animState = m_animation[GetAnimationName(AnimationType.Death)];
        // With a DeathLoop clip the wait runs to 99% of the death clip; without one it stops at
        // REDUCE_SPEED_RATE_H, and in both cases it also stops when the clip stops playing.
        if (HasAnimation(AnimationType.DeathLoop))
        {
            //死亡アニメーション
            while (animState.normalizedTime < 0.99f &&
                   IsPlaying(AnimationType.Death))
            {
                if (animRateEffect != null)
                {
                    // The curve's value for the clip's progress sets the raid-wide animation rate
                    // every frame.
                    float rate = animRateEffect.GetAnimationRate(animState.normalizedTime);
                    enemyMgr.SetRaidAnimationRate(rate);
                }
                yield return null;
            }
        }
        else
        {
            while (animState.normalizedTime < REDUCE_SPEED_RATE_H &&
                   IsPlaying(AnimationType.Death))
            {
                if (animRateEffect != null)
                {
                    float rate = animRateEffect.GetAnimationRate(animState.normalizedTime);
                    enemyMgr.SetRaidAnimationRate(rate);
                }
                yield return null;
            }
        }

        if (animRateEffect != null)
        {
            // The raid rate returns to normal speed and the effect is consumed, so a later death
            // without a new script call runs at normal speed.
            enemyMgr.SetRaidAnimationRate(1.0f);
            animRateEffect = null;
        }

        if (canInvokeDeathEffect)
        {
            // 爆発エフェクト発生
            InvokeDeathEffect(new Vector3(0f, -1.8f, 0f));
        }

        // トレジャー 生成を考慮
        bool isDrop = false;
        // Counts enemies that are not both dead and finished with their death product; treasure is
        // attached only when that count is exactly 1, for example three enemies with two fully
        // finished deaths.
        int aliveCount = 0;
        Enemy[] es = EL_Singleton<EnemyManager>.I.GetAllEnemy();
        foreach (Enemy e in es)
        {
            if (e.IsRaidEnemyDead() && e.DidRaidDeadProduct)
            {
                continue;
            }
            aliveCount += 1;
        }
        if (aliveCount == 1)
        {
            EL_Singleton<EnemyManager>.GetInstance().AttachTreasure(enemy);
            isDrop = EL_Singleton<EnemyManager>.GetInstance().isDropped;
        }
        // needDilay adds 0.45 s for the treasure particles and then 2 s more; a drop without
        // needDilay waits only the 2 s.
        if (needDilay)
        {
            // トレジャーパーティクル用にディレイを挟む
            yield return new WaitForSeconds(0.45f);
        }

        if (canInvokeDeathEffect)
        {
            SetupRaidDeathShaderEffect();
        }

        // ドロップ演出があるならここでまつ
        if (needDilay || isDrop)
        {
            yield return new WaitForSeconds(2.0f);
        }

        // Called on every path through the coroutine; a null callback throws here.
        finishCallback.Invoke();
    }

    /// <summary>
    /// Spawns the explosion prefab under this body at the given local offset.
    /// </summary>
    private void InvokeDeathEffect(Vector3 emittPos)
    {
        var effect = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_death"));
        GameObject deathEffectObj = (GameObject)effect;
        deathEffectObj.transform.parent = this.transform;
        Utils.InitTransform(deathEffectObj.transform);
        deathEffectObj.transform.localPosition = emittPos;
    }

    /// <summary>
    /// Swaps every material to Custom/RaidDeath at transparent black and tweens its _Color to
    /// opaque white over 1 s, while the shadow goes the other way from opaque black to transparent
    /// white.
    /// </summary>
    private void SetupRaidDeathShaderEffect()
    {
        float duration = 1.0f;

        var obj = m_skinMeshRendererList;
        if (obj != null)
        {
            for (int i = 0; i < obj.Length; ++i)
            {
                // Renderer.materials returns per-renderer material instances, so other enemies
                // sharing the asset are not affected.
                foreach (Material mat in obj[i].materials)
                {
                    mat.shader = Shader.Find("Custom/RaidDeath");
                    mat.color = new Color(0f, 0f, 0f, 0.0f);

                }

                iTween.ColorTo(obj[i].gameObject,
                               iTween.Hash("color",
                                           new Color(1f, 1f, 1f, 1f),
                                           "time",
                                           duration,
                                           "namedcolorvalue",
                                           "_Color"));
            }

            if (m_shadowObj!=null)
            {
                m_shadowObj.renderer.material.shader = Shader.Find("Custom/RaidDeath");
                m_shadowObj.renderer.material.color = new Color(0f, 0f, 0f, 1f);
                iTween.ColorTo(m_shadowObj,
                               iTween.Hash("color",
                                           new Color(1f, 1f, 1f, 0f),
                                           "time",
                                           duration,
                                           "namedcolorvalue",
                                           "_Color"));
            }
        }
    }

    private Material GetSharedMaterial(string name)
    {
        // Renderers are checked in order and the first whose shared material name matches after
        // removing "(Instance)" wins; null if none match.
        SkinnedMeshRenderer[] renderers = m_skinMeshRendererList;
        foreach (SkinnedMeshRenderer renderer in renderers)
        {
            // Changes made through the returned shared material affect every renderer that uses
            // it.
            string materialName = renderer.sharedMaterial.name;
            materialName = materialName.Replace("(Instance)", string.Empty);
            if (materialName == name)
            {
                return renderer.sharedMaterial;
            }
        }
        return null;
    }

    private void UpdateMaterialFloat(Material material, string name, float targetValue, float duration)
    {
        // Materials without the property are skipped with no coroutine started.
        if (!material.HasProperty(name))
        {
            return;
        }

        StartCoroutine(_UpdateMaterialFloat(material, name, targetValue, duration));
    }

    /// <summary>
    /// Lerps from the current value to the target over duration seconds of frame time, then writes
    /// the exact target; with duration 1.5 the value is halfway after 0.75 s.
    /// </summary>
    private IEnumerator _UpdateMaterialFloat(Material material, string name, float targetValue, float duration)
    {
        float startVale = material.GetFloat(name);
        float timer = 0;
        while (timer <= duration)
        {
            float t = timer / duration;
            float value = Mathf.Lerp(startVale, targetValue, t);
            material.SetFloat(name, value);
            timer += Time.deltaTime;
            yield return null;
        }
        material.SetFloat(name, targetValue);
    }

    private void UpdateMaterialColor(Material material, string name, Color targetColor, float duration)
    {
        if (!material.HasProperty(name))
        {
            return;
        }

        StartCoroutine(_UpdateMaterialColor(material, name, targetColor, duration));
    }

    /// <summary>
    /// Same timing as _UpdateMaterialFloat, applied to a colour property.
    /// </summary>
    private IEnumerator _UpdateMaterialColor(Material material, string name, Color targetColor, float duration)
    {
        Color startColor = material.GetColor(name);
        float timer = 0;
        while (timer <= duration)
        {
            float t = timer / duration;
            Color c = Color.Lerp(startColor, targetColor, t);
            material.SetColor(name, c);
            timer += Time.deltaTime;
            yield return null;
        }
        material.SetColor(name, targetColor);
    }

    /// <summary>
    /// Plays the roar at 5% of the death clip and the death sound at 53%, reading the clip's
    /// progress every frame.
    /// </summary>
    private IEnumerator _PlayDeathSound()
    {
        AnimationState animState = m_animation[GetAnimationName(AnimationType.Death)];

        while (animState.normalizedTime < 0.05f)
        {
            yield return null;
        }
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidRoarDie);

        while (animState.normalizedTime < 0.53f)
        {
            yield return null;
        }
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidDie);
    }

    //===========================================================================
    //! スタン演出アニメーションを再生
    public void PlayStunAnimation()
    {
        // The StunIn clip and its watcher start before any effect check, so they run even when the
        // stun effects are suppressed.
        PlayAnimation(AnimationType.StunIn);
        m_isStunIn = true;
        StartCoroutine("CheckStunIn");

        bool isExistAuraDown = false;

        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        // The aura-down effect exists only for raidEffectVersion 171 or lower.
        if (questData.raidEffectVersion <= 171)
        {
            isExistAuraDown = true;
        }

        // m_isNotShowStunEffect hides any existing stun effects and ends the method before new
        // ones are made.
        if (m_isNotShowStunEffect)
        {
            if (m_stunEffectObj != null)
            {
                m_stunEffectObj.SetActive(false);
            }
            if (m_stunAuraDownEffectObj != null)
            {
                m_stunAuraDownEffectObj.SetActive(false);
            }
            return;
        }

        // Quests 10066 and 10067 get no stun marker; the aura-down check below still runs for
        // them.
        if (questData.id != 10066 &&
            questData.id != 10067)
        {
            // スタン演出の判定
            if (m_stunEffectObj != null)
            {
                m_stunEffectObj.SetActive(true);
            }
            else
            {
                var stunEffect = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_status_stun"));
                m_stunEffectObj = (GameObject)stunEffect;
                Transform effTrans = m_stunEffectObj.transform;

                // The marker sits on the status locator when there is one, otherwise at a fixed
                // offset above this body.
                if (m_locatorStatus != null)
                {
                    effTrans.parent = m_locatorStatus;
                    effTrans.localPosition = Vector3.zero;
                }
                else
                {
                    effTrans.parent = transform;
                    effTrans.localPosition = new Vector3(-1f, 5f, 0f);
                }


                effTrans.localRotation = Quaternion.identity;
                effTrans.localScale = Vector3.one;
            }
        }

        //Auraダウンエフェクトが存在するバージョンならば。。。
        if (isExistAuraDown)
        {
            // スタン演出の "Aura" ダウンの判定
            if (m_stunAuraDownEffectObj != null)
            {
                m_stunAuraDownEffectObj.SetActive(true);
            }
            else
            {
                var auraDownEffect = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_aura_down"));
                m_stunAuraDownEffectObj = (GameObject)auraDownEffect;
                Transform effTrans = m_stunAuraDownEffectObj.transform;
                effTrans.parent = transform;
                effTrans.localPosition = new Vector3(0f, 9.85f, 0f);
                effTrans.localRotation = Quaternion.Euler(90f, 0f, 0f);
                effTrans.localScale = Vector3.one;
            }
        }
    }


    /// <summary>
    /// Shows the attack-chance text after 2 s when the StunIn clip is at least 2 s long, otherwise
    /// at once, then switches to StunLoop when StunIn ends.
    /// </summary>
    private IEnumerator CheckStunIn()
    {
        AnimationState animClip = m_animation[GetAnimationName(AnimationType.StunIn)];
        if (animClip != null && animClip.length >= 2f)
        {
            yield return new WaitForSeconds(2f);
        }

        EL_Singleton<QuizManager>.GetInstance().ShowAttackChanceTextAnimation();
        
        while (IsPlaying(AnimationType.StunIn))
        {
            yield return null;
        }
        // The member skill dialog is closed as the loop clip takes over.
        EL_Singleton<QuizManager>.GetInstance().CloseRaidMemberSkillDialog();
        CrossFade(AnimationType.StunLoop, DEFAULT_BLEND_TIME);

        m_isStunIn = false;
    }

    public bool IsStunIn()
    {
        return m_isStunIn;
    }

    //===========================================================================
    //! スタン終了演出アニメーションを再生
    public void PlayStunEndAnimation(System.Action onFinishStunEndAnimation)
    {
        // The stun markers are hidden right away while the StunOut clip is still playing.
        CrossFade(AnimationType.StunOut, DEFAULT_BLEND_TIME);
        StartCoroutine(CheckStunOut(onFinishStunEndAnimation));

        if (m_stunEffectObj != null)
        {
            m_stunEffectObj.SetActive(false);
        }

        if (m_stunAuraDownEffectObj != null)
        {
            m_stunAuraDownEffectObj.SetActive(false);
        }
    }

    /// <summary>
    /// Returns to Idle only after StunOut stops, then calls the optional callback.
    /// </summary>
    private IEnumerator CheckStunOut(System.Action onFinishStunEndAnimation)
    {
        while (IsPlaying(AnimationType.StunOut))
        {
            yield return new WaitForEndOfFrame();
        }

        CrossFade(AnimationType.Idle, DEFAULT_BLEND_TIME);

        if (onFinishStunEndAnimation != null)
        {
            onFinishStunEndAnimation();
        }
    }

    public bool IsPlayingStunEndAnimation()
    {
        return IsPlaying(AnimationType.StunOut);
    }

    //===========================================================================
    //! 怒りエフェクト処理を追加する
    public void AddAngryEffect(bool isAnim = true)
    {
        // Started by name, so the coroutine receives a single boxed argument.
        StartCoroutine("ShowAngryEffect", isAnim);
    }

    /// <summary>
    /// Optionally plays the Angry clip, waits 0.8 s, starts a red tint ping-pong and the aura
    /// burst, then returns to Idle when the clip ends.
    /// </summary>
    private IEnumerator ShowAngryEffect(bool isAnim)
    {
        if (isAnim)
        {
            PlayAnimation(AnimationType.Angry);
        }
        yield return new WaitForSeconds(0.8f);

        GameObject renderObj = m_model.GetComponent<RaidEnemyEventInfo>().GetRenderer();
        if (renderObj != null)
        {
            // The ping-pong tween on _Color runs until DeleteAngryEffect stops it.
            iTween.ColorTo(renderObj,
                           iTween.Hash("color",
                                       new Color(1f, 0.5f, 0.5f),
                                       "namedcolorvalue",
                                       "_Color",
                                       "time",
                                       1.0f,
                                       "easetype",
                                       iTween.EaseType.easeInOutSine,
                                       "looptype",
                                       iTween.LoopType.pingPong,
                                       "includechildren",
                                       false)
                           );
        }

        CreateAngryEffect();

        if (isAnim)
        {
            while (IsPlaying(AnimationType.Angry))
            {
                yield return null;
            }
            CrossFade(AnimationType.Idle, DEFAULT_BLEND_TIME);
        }
    }

    /// <summary>
    /// This aura clone is not stored; it is destroyed 2.6 s after creation.
    /// </summary>
    private void CreateAngryEffect()
    {
        var effect = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/Effect/enemy/eff_enemy_aura_angry"));
        Transform effTrans = effect.transform;
        effTrans.parent = m_model.transform;
        Utils.InitTransform(effTrans);
        effTrans.localPosition = new Vector3(0f, -1.5f, 0f);
        effTrans.localScale = new Vector3(2f, 2f, 1f);
        UnityEngine.Object.Destroy(effect, 2.6f);

        // The angry sound is skipped while Atk_F_Big is playing.
        if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Atk_F_Big))
        {
            // サウンドは従来どおり
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_F_Sp_Big);
        }
    }

    /// <summary>
    /// Stops the tint tween, resets _Color to white and destroys the aura made by ShowAngryAura.
    /// </summary>
    private void DeleteAngryEffect()
    {
        GameObject renderObj = m_model.GetComponent<RaidEnemyEventInfo>().GetRenderer();
        if (renderObj != null)
        {
            iTween.Stop(renderObj);
            renderObj.renderer.material.SetColor("_Color", Color.white);
        }

        if (m_angryEffectObj != null)
        {
            // The field keeps its reference after Destroy.
            UnityEngine.Object.Destroy(m_angryEffectObj);
        }
    }

    #region 属性変更

    /// <summary>属性変更</summary>
    public override void ChangeAttr(int _attr)
    {
        base.ChangeAttr(_attr);

        // The event info is told the new attribute after the base class has applied it.
        if (m_eventCtrl != null)
        {
            m_eventCtrl.ChangeAttr(m_attr);
        }
    }

    /// <summary>属性変更エフェクト</summary>
    public void ShowChangeAttrEffect()
    {
        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        // Quests above raidEffectVersion 185 get no aura from this method.
        if (questData.raidEffectVersion > 185)
        {
            return;
        }

        string effectName = "Prefabs/Battle/RaidBattle/eff_enemy_wave_aura_";

        // Attribute 0 picks fire, 1 water, 2 thunder; any other value also picks fire.
        switch (m_attr)
        {
            case 0:
                effectName += "fire";
                break;
			case 2:
                effectName += "thunder";
                break;
			case 1:
                effectName += "water";
                break;
            default:
                effectName += "fire";
                break;
        }

        var effect = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(effectName));
        GameObject effectObj = (GameObject)effect;
        effectObj.transform.parent = m_model.transform;
        Utils.InitTransform(effectObj.transform);
        effectObj.transform.localPosition = new Vector3(0f, 1.0f, 0f);
        effectObj.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
    }

    /// <summary>怒り状態エフェクト</summary>
    public void ShowAngryAura()
    {
        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        if (questData.raidEffectVersion > 185)
        {
            return;
        }

        string effectName = "Prefabs/Battle/RaidBattle/eff_enemy_aura_angry_";

        switch (m_attr)
        {
            case 0:
                effectName += "fire";
                break;
			case 2:
                effectName += "thunder";
                break;
			case 1:
                effectName += "water";
                break;
            default:
                effectName += "fire";
                break;
        }

        var effect = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(effectName));
        // Stored so DeleteAngryEffect can remove this aura when the enemy dies.
        m_angryEffectObj = (GameObject)effect;
        m_angryEffectObj.transform.parent = this.transform;
        Utils.InitTransform(m_angryEffectObj.transform);
    }

    #endregion

    public void PlayBuffEffect(Enemy.BuffType type)
    {
        UnityEngine.Object eff = null;
        // Only poison has an effect; every other buff type returns without spawning anything.
        switch (type)
        {
            case Enemy.BuffType.Poison:
                eff = UnityEngine.Resources.Load("Prefabs/Battle/RaidBattle/eff_enemy_poison3D");
                break;
            default:
                return;
        }

        if (eff == null)
        {
            return;
        }

        GameObject obj = (GameObject)GameObject.Instantiate(eff);
        if (obj == null) 
        { 
            return;
        }
        // Placed at the status locator.
        obj.transform.parent = m_locatorStatus;
        Utils.InitTransform(obj.transform);
    }


    public bool HasToPlayDamageSE()
    {
        return m_hasToPlayDamageSE;
    }

    #region PartsData

    /// <summary>
    /// Creates a parts object for each quest part whose locator and mesh exist in the model; parts
    /// missing either one are skipped without notice.
    /// </summary>
    public void InitializePartsData()
    {
        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();

        if (questData == null)
        {
            return;
        }

        if (questData.HasPartsData == false)
        {
            return;
        }

        m_partsObjectList = new List<RaidEnemyPartsObject>();

        foreach (RaidEnemyPartsData partsData in questData.raidPartsDataList)
        {
            // Part 12 looks for locator PT_0012 and renderer Mesh_PT_0012.
            string locator = string.Format("PT_{0:D4}", partsData.partsID);
            Transform locatorTransform = SearchTransformByName(locator);

            if (locatorTransform == null)
            {
                continue;
            }

            string renderer = "Mesh_" + locator;
            SkinnedMeshRenderer skinMeshRenderer = SearchSkinnedMeshRenderer(renderer);

            if (skinMeshRenderer == null)
            {
                continue;
            }

            // The parts component goes on the locator itself and shares the parent Enemy.
            RaidEnemyPartsObject partsObject = locatorTransform.gameObject.AddComponent<RaidEnemyPartsObject>();
            partsObject.Initialize(m_parentEnemy, partsData, skinMeshRenderer);

            m_partsObjectList.Add(partsObject);
        }
    }

    public void DeleteTargetEffect()
    {
        if (IsExistPartsObject == false)
        {
            return;
        }

        // Removes the target marker from every part.
        foreach(RaidEnemyPartsObject partsObject in m_partsObjectList)
        {
            partsObject.DeleteTargetEffect();
        }
    }

    #endregion 

    #region TargetList

    /// <summary>
    /// The parent Enemy is always the first entry and the parts follow in creation order.
    /// </summary>
    public Enemy[] MakeTargetList()
    {
        List<Enemy> targetList = new List<Enemy>();

        targetList.Add(m_parentEnemy);

        if (IsExistPartsObject == true)
        {
            foreach (RaidEnemyPartsObject partsObject in m_partsObjectList)
            {
                targetList.Add(partsObject);
            }
        }

        return targetList.ToArray();
    }

    /// <summary>
    /// Linear search; the first part with a matching ID is returned.
    /// </summary>
    public RaidEnemyPartsObject SearchPartsObjectByID(int partsID)
    {
        if (IsExistPartsObject == false)
        {
            return null;
        }

        foreach (RaidEnemyPartsObject partsObject in m_partsObjectList)
        {
            if (partsObject.PartsID == partsID)
            {
                return partsObject;
            }
        }

        return null;
    }

    #endregion

    #region Reconnect

    /// <summary>
    /// Reapplies HP and buffs to the parts from a reconnect JSON array.
    /// </summary>
    public void RestorePartsObjectStatus(JSONObject partsDataJson)
    {
        if (IsExistPartsObject == false)
        {
            return;
        }

        if (partsDataJson == null)
        {
            return;
        }

        ArrayList jsonDataList = partsDataJson.list;
        if (jsonDataList == null)
        {
            return;
        }

        List<RaidReconnectSyncData.RaidSyncEnemyPartsData> dataList = new List<RaidReconnectSyncData.RaidSyncEnemyPartsData>();
        foreach (JSONObject dataJson in jsonDataList)
        {
            // Null entries are dropped before counting, so they shift the later entries'
            // positions.
            if (dataJson == null)
            {
                continue;
            }

            RaidReconnectSyncData.RaidSyncEnemyPartsData data = new RaidReconnectSyncData.RaidSyncEnemyPartsData();
            data.Deserialize(dataJson);
            dataList.Add(data);
        }

        int count = dataList.Count;

		// When the counts differ nothing is restored at all.
		if ( count != m_partsObjectList.Count )
		{
			return;
		}

        // Entries are matched to parts by position, so the server list must follow the same order
        // as m_partsObjectList.
        for (int i = 0; i < count; ++i)
        {
            RaidReconnectSyncData.RaidSyncEnemyPartsData partsData = dataList[i];
            RaidEnemyPartsObject partsObject = m_partsObjectList[i];

            if (partsObject != null)
            {
                partsObject.SetHP(partsData.hp);
                partsObject.RestoreBuffs(partsData.buffList);
            }
        }
    }

    #endregion

    #region isExistPartsObject

    public List<RaidEnemyPartsObject> PartsObjectList
    {
        get { return m_partsObjectList; }
    }

    public bool IsExistPartsObject
    {
        get { return m_partsObjectList != null && m_partsObjectList.Count > 0; }
    }

    #endregion

    #region SkillCounterSystemEffect

    /// <summary>
    /// Shows the skill-counter start burst and its loop; if the loop already exists nothing is
    /// added, so counters never stack.
    /// </summary>
    public void OnHitSpSkillForSkillCounter()
    {
        GameObject loopEffect = SearchLoopEffect(SYSTEM_EFFECT_SKILLCOUNTER_LOOP, false);
        if (loopEffect != null)
        {
            // スキルカウンターが重複する事は無い
            return;
        }

        // Uses the system effect anchor when present, else the raid skill anchor.
        Transform baseTransform = GetSystemEffectTrans();
        if (baseTransform == null)
        {
            baseTransform = GetRaidSkillTrans();
        }
        // Fields are UEFF, effect name and locator name, then the same link, loop, fixed zero and
        // loop-externally fields that _CreateUniqueEffectFromAI writes; the loop effect sets link
        // and loop-externally to 1.
        string text = string.Format("{0}-{1}-{2}-0-0-0-0", "UEFF", SYSTEM_EFFECT_SKILLCOUNTER_START, baseTransform.name);
        EventFuncUniqueEffect(text);

        text = string.Format("{0}-{1}-{2}-1-0-0-1", "UEFF", SYSTEM_EFFECT_SKILLCOUNTER_LOOP, baseTransform.name);
        EventFuncUniqueEffect(text);
    }

    public void OnInvokeSkillCounter()
    {
        // The loop is removed before the end burst plays.
        DeleteSkillCounterLoop();

        Transform baseTransform = GetSystemEffectTrans();
        if (baseTransform == null)
        {
            baseTransform = GetRaidSkillTrans();
        }
        string text = string.Format("{0}-{1}-{2}-0-0-0-0", "UEFF", SYSTEM_EFFECT_SKILLCOUNTER_END, baseTransform.name);
        EventFuncUniqueEffect(text);
    }

    public void DeleteSkillCounterLoop()
    {
        DeleteLoopEffect(SYSTEM_EFFECT_SKILLCOUNTER_LOOP, false, false);
    }

    #endregion SkillCounterSystemEffect

    #region AttachedObject Update

    /// <summary>
    /// Each update, every attached object is moved to its target's world position; entries with a
    /// destroyed target or object are skipped.
    /// </summary>
    protected override void DecidePosition()
    {
        if (m_attachedObjList != null)
        {
            for (int i = 0; i < m_attachedObjList.Count; ++i)
            {
                RaidEnemyAttachedObject attachedObjData = m_attachedObjList[i];
                GameObject target = attachedObjData.attachTargetObject;
                GameObject obj = attachedObjData.attachedObject;
                if (target != null && obj != null)
                {
                    obj.transform.position = target.transform.position;
                }
            }
        }
    }

    /// <summary>
    /// Same pass for rotation.
    /// </summary>
    protected override void DecidePosture()
    {
        if (m_attachedObjList != null)
        {
            for (int i = 0; i < m_attachedObjList.Count; ++i)
            {
                RaidEnemyAttachedObject attachedObjData = m_attachedObjList[i];
                GameObject target = attachedObjData.attachTargetObject;
                GameObject obj = attachedObjData.attachedObject;
                if (target != null && obj != null)
                {
                    obj.transform.rotation = target.transform.rotation;
                }
            }
        }
    }

    /// <summary>
    /// The target is searched by name in this enemy's hierarchy; a null object or an unknown name
    /// adds nothing.
    /// </summary>
    public void AddAttachedObject(string targetName, GameObject attachedObj)
    {
        if (m_attachedObjList == null)
        {
            m_attachedObjList = new List<RaidEnemyAttachedObject>();
        }
        if (attachedObj != null)
        {
            GameObject targetObj = GameObjectExtension.FindChildWithAll(base.gameObject, targetName, true);
            if (targetObj != null)
            {
                RaidEnemyAttachedObject data = new RaidEnemyAttachedObject();
                data.attachTargetName = targetName;
                data.attachTargetObject = targetObj;
                data.attachedObject = attachedObj;
                m_attachedObjList.Add(data);
            }
        }
    }

    /// <summary>
    /// Removes only the first record holding this object.
    /// </summary>
    public void RemoveAttachedObject(GameObject attachedObj)
    {
        if (m_attachedObjList == null || m_attachedObjList.Count == 0)
        {
            return;
        }
        if (attachedObj != null)
        {
            for (int i = 0; i < m_attachedObjList.Count; ++i)
            {
                RaidEnemyAttachedObject data = m_attachedObjList[i];
                if (data.attachedObject.Equals(attachedObj))
                {
                    m_attachedObjList.Remove(data);
                    break;
                }
            }
        }
    }

    #endregion AttachedObject Update

    #region AIScriptSystemLib

    public void ChangeMotionFromAI(float delay, string idleMotionName, string targetMotionName, string cameraMotionName)
    {
        StartCoroutine(_ChangeMotionFromAI(delay, idleMotionName, targetMotionName, cameraMotionName));
    }
    /// <summary>
    /// After the delay it optionally sets a new idle clip, plays the target clip and camera, waits
    /// for the clip, then returns to the given idle clip or the default Idle.
    /// </summary>
    private IEnumerator _ChangeMotionFromAI(float delay, string idleMotionName, string targetMotionName, string cameraMotionName)
    {
        yield return new WaitForSeconds(delay);

        if (string.IsNullOrEmpty(idleMotionName) == false)
        {
            SetIdleAnimationName(idleMotionName);
        }

        if (string.IsNullOrEmpty(targetMotionName) == false)
        {
            PlayAnimation(targetMotionName);
        }

        QuizManager quizMan = EL_Singleton<QuizManager>.GetInstance();

        if (quizMan != null && string.IsNullOrEmpty(cameraMotionName) == false)
        {
            quizMan.PlayCameraMotionByName(cameraMotionName);
        }

        if (string.IsNullOrEmpty(targetMotionName) == false)
        {
            while (IsPlayingAnimation(targetMotionName))
            {
                yield return null;
            }
        }

        if (string.IsNullOrEmpty(idleMotionName) == false)
        {
            PlayAnimation(idleMotionName);
        }
        else
        {
            CrossFade(AnimationType.Idle, DEFAULT_BLEND_TIME);
        }
    }

    public void CreateUniqueEffectFromAI(float delay, string effectName, string locatorName, int linkFlag, int loopFlag, int loopExternallyFlag)
    {
        StartCoroutine(_CreateUniqueEffectFromAI(delay, effectName, locatorName, linkFlag, loopFlag, loopExternallyFlag));
    }

    /// <summary>
    /// Builds the same text format used by the skill counter effects and hands it to the base
    /// effect parser after the delay.
    /// </summary>
    private IEnumerator _CreateUniqueEffectFromAI(float delay, string effectName, string locatorName, int linkFlag, int loopFlag, int loopExternallyFlag)
    {
        yield return new WaitForSeconds(delay);

        string effectText = string.Format("{0}-{1}-{2}-{3}-{4}-0-{5}", "UEFF", effectName, locatorName, linkFlag, loopFlag, loopExternallyFlag);
        EventFuncUniqueEffect(effectText);
    }

    public void AddDamageSelfFromAI(float delay, int damageVal, int attr)
    {
        StartCoroutine(_AddDamageSelfFromAI(delay, damageVal, attr));
    }
    /// <summary>
    /// Deals damage to the parent Enemy with no source card, flagged as buff damage, and marks its
    /// display effect invalid.
    /// </summary>
    private IEnumerator _AddDamageSelfFromAI(float delay, int damageVal, int attr)
    {
        yield return new WaitForSeconds(delay);
        if (m_parentEnemy != null)
        {
            Enemy.AddDamageParam param = new Enemy.AddDamageParam();
            param.card = null;
            param.damageVal = damageVal;
            param.damageAttr = attr;
            param.attackType = Card.AttackType.Single;
            param.isSkill = false;
            param.isBuffDamage = true;
            Enemy.Damage damage = m_parentEnemy.AddDamage(param);
            damage.effectType = Enemy.Damage.EffectType.Invalid;
        }
    }

    #endregion AIScriptSystemLib

    #region SpAttackUI

    #region カウンター発動時UIエフェクトの呼び出し

    /// <summary>
    /// Clones the counter-chance effect under the 2D GUI root, not under the enemy.
    /// </summary>
    public void InvokeCounterChanceUIEffect()
    {
        if (!m_baseEffectList.ContainsKey(SYSTEM_EFFECT_COUNTER_CHANCE))
        {
            return;
        }

        GameObject effectParent = m_baseEffectList[SYSTEM_EFFECT_COUNTER_CHANCE];
        GameObject effect = (GameObject)UnityEngine.GameObject.Instantiate(effectParent);
        if (effect == null)
        {
            return;
        }

        Transform trans = effect.transform;
        trans.parent = EL_Singleton<EX2D_GUIController>.GetInstance().transform;
        trans.localScale = Vector3.one;
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
    }

    #endregion

    /// <summary>
    /// isMain false plays only the enemy clip, so secondary enemies do not take the camera.
    /// </summary>
    public void RequestActionSpAtkStart(bool isMain = true)
    {
        if (isMain)
        {
            PlayCameraAnimation(m_camSpAtkStartMotionName, true, CameraAnimationCtrl.BlendType.Immediate, 0f);
        }

        PlayAnimation(m_spAtkStartMotionName);
    }

    public void RequestActionSpAtkLoopAnim(bool isMain = true)
    {
        if (isMain)
        {
            PlayCameraAnimation(m_camSpAtkQuizLoopMotion, true, CameraAnimationCtrl.BlendType.Immediate, 0f);
        }

        PlayAnimation(m_spAtkQuizLoopMotion);
    }

    /// <summary>
    /// With no correct clip set, neither the motion nor the damage happens.
    /// </summary>
    public void RequestActionSpAtkCorrect(bool isMain = true)
    {
        if (string.IsNullOrEmpty(m_spAtkCorrectMotionName))
        {
            return;
        }
        if (isMain)
        {
            PlayCameraAnimation(m_camSpAtkCorrectMotionName, true, CameraAnimationCtrl.BlendType.Immediate, 0f);
        }

        PlayAnimation(m_spAtkCorrectMotionName);

        if (m_spAtkPlayerAttackDamageValue > 0)
        {
            StartCoroutine(SpAtkCorrectDamageProc());
        }
    }

    /// <summary>
    /// Waits damageFrame / BATTLE_TARGET_FPS seconds, applies the correct-answer damage, and clears
    /// the random-target flag.
    /// </summary>
    private IEnumerator SpAtkCorrectDamageProc()
    {
        if (m_spAtkPlayerAttackDamageFrame > 0f)
        {
            yield return new WaitForSeconds(m_spAtkPlayerAttackDamageFrame / RaidBattleConstants.BATTLE_TARGET_FPS);
        }
        m_parentEnemy.AddSpAtkCorrectDamage(m_spAtkPlayerAttackDamageValue);
        m_isSpAtkRandomDamage = false;
    }

    public void RequestActionSpAtkIncorrect(bool isMain = true)
    {
        if (isMain)
        {
            PlayCameraAnimation(m_camSpAtkIncorrectMotionName, true, CameraAnimationCtrl.BlendType.Immediate, 0f);
        }

        PlayAnimation(m_spAtkIncorrectMotionName);

        // The incorrect-answer attack targets every alive card unless the random flag narrows it
        // to one.
        if (m_spAtkEnemyAttackDamageValue > 0)
        {
            List<Card> targetList = null;
            DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();

            if (deckMgr != null)
            {
                targetList = deckMgr.GetAliveCards();
            }

            if (m_isSpAtkRandomDamage && targetList != null && targetList.Count > 0)
            {
                // The single target is drawn with UnityEngine.Random in whatever state it is in,
                // not reseeded from m_randomSeed.
                int index = UnityEngine.Random.Range(0, targetList.Count);
                Card temp = targetList[index];
                targetList.Clear();
                targetList.Add(temp);
            }

            if (targetList != null && targetList.Count > 0)
            {
                StartCoroutine(SpAtkIncorrectDamageProc(targetList));
            }
        }
    }

    /// <summary>
    /// After the frame delay, hands the targets and damage to the parent's special attack.
    /// </summary>
    private IEnumerator SpAtkIncorrectDamageProc(List<Card> targetList)
    {
        bool isRandomTarget = true;

        if (m_spAtkEnemyAttackDamageFrame > 0f)
        {
            yield return new WaitForSeconds(m_spAtkEnemyAttackDamageFrame / RaidBattleConstants.BATTLE_TARGET_FPS);
        }

        // Both flags are true exactly when the random single-target mode is on.
        bool isFixedDamage = m_isSpAtkRandomDamage == isRandomTarget;
        bool isIgnoreGuard = m_isSpAtkRandomDamage == isRandomTarget;
        m_parentEnemy.SetupSpecialAttack(targetList, m_spAtkEnemyAttackDamageValue, isFixedDamage, isIgnoreGuard);

        m_isSpAtkRandomDamage = false;
    }

    public bool IsPlayingSpAtkStartAnimation()
    {
        return IsPlayingAnimation(m_spAtkStartMotionName);
    }

    public bool IsPlayingSpAtQuizLoopkAnimation()
    {
        return IsPlayingAnimation(m_spAtkQuizLoopMotion);
    }

    /// <summary>
    /// True while either post-answer clip plays.
    /// </summary>
    public bool IsPlayingPostSpAtkEnemyMotion()
    {
        if (IsPlayingAnimation(m_spAtkCorrectMotionName))
        {
            return true;
        }
        if (IsPlayingAnimation(m_spAtkIncorrectMotionName))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The same Sub/Ext/Def choice is made separately for the camera and the enemy clip, each
    /// falling back to Def when its own Sub or Ext name is empty.
    /// </summary>
    public void RequestActionChangeSpAttackLoopYesNoMotion(int motionIndex, bool isMain = true)
    {
        // カメラ
        if (isMain)
        {
            // モーション指定がデフォであればこのタイミングでリセットされる
            string camMotionName = string.Empty;

            // モーションが指定されている場合はアイドルモーションを切り替え
            if (motionIndex == 1 && !string.IsNullOrEmpty(m_camSpAttackIdleSubLoopMotionName))
            {
                camMotionName = m_camSpAttackIdleSubLoopMotionName;
            }
            else if (motionIndex == 2 && !string.IsNullOrEmpty(m_camSpAttackIdleExtLoopMotionName))
            {
                camMotionName = m_camSpAttackIdleExtLoopMotionName;
            }
            else
            {
                camMotionName = m_camSpAttackIdleDefLoopMotionName;
            }
            PlayCameraAnimation(camMotionName, true, CameraAnimationCtrl.BlendType.Immediate, 0f);
        }

        // モーション指定がデフォであればこのタイミングでリセットされる
        string motionName = string.Empty;

        // モーションが指定されている場合はアイドルモーションを切り替え
        if (motionIndex == 1 && !string.IsNullOrEmpty(m_spAttackIdleSubLoopMotionName))
        {
            motionName = m_spAttackIdleSubLoopMotionName;
        }
        else if (motionIndex == 2 && !string.IsNullOrEmpty(m_spAttackIdleExtLoopMotionName))
        {
            motionName = m_spAttackIdleExtLoopMotionName;
        }
        else
        {
            motionName = m_spAttackIdleDefLoopMotionName;
        }
        PlayAnimation(motionName);
    }

    /// <summary>
    /// Picks the correct clip and the matching damage and frame; motionIndex 2 with an Ext clip set
    /// uses the big damage and big frame.
    /// </summary>
    public void RequestActionSpAtkYesNoCorrect(int motionIndex, bool isMain = true)
    {
        // カメラ
        if (isMain)
        {
            // モーション指定がデフォであればこのタイミングでリセットされる
            string camMotionName = string.Empty;

            // モーションが指定されている場合はアイドルモーションを切り替え
            if (motionIndex == 1 && !string.IsNullOrEmpty(m_camSpAttackSubCorrectMotionName))
            {
                camMotionName = m_camSpAttackSubCorrectMotionName;
            }
            else if (motionIndex == 2 && !string.IsNullOrEmpty(m_camSpAttackExtCorrectMotionName))
            {
                camMotionName = m_camSpAttackExtCorrectMotionName;
            }
            else
            {
                camMotionName = m_camSpAttackDefCorrectMotionName;
            }
            PlayCameraAnimation(camMotionName, true, CameraAnimationCtrl.BlendType.Immediate, 0f);
        }


        int damageVal = 0;
        float damageFrame = 0;

        // モーション指定がデフォであればこのタイミングでリセットされる
        string motionName = string.Empty;

        // モーションが指定されている場合はアイドルモーションを切り替え
        if (motionIndex == 1  && !string.IsNullOrEmpty(m_spAttackSubCorrectMotionName))
        {
            motionName = m_spAttackSubCorrectMotionName;
            damageVal = m_spAttackYesNoMiddleDamage;
            damageFrame = m_spAtkEnemyAttackMiddleDamageFrame;
        }
        else if (motionIndex == 2  && !string.IsNullOrEmpty(m_spAttackExtCorrectMotionName))
        {
            motionName = m_spAttackExtCorrectMotionName;
            damageVal = m_spAttackYesNoBigDamage;
            damageFrame = m_spAtkEnemyAttackBigDamageFrame;
        }
        else
        {
            motionName = m_spAttackDefCorrectMotionName;
            damageVal = m_spAttackYesNoSmallDamage;
            damageFrame = m_spAtkEnemyAttackSmallDamageFrame;
        }
        PlayAnimation(motionName);

        // No damage coroutine when the selected damage is zero.
        if (damageVal > 0)
        {
            StartCoroutine(SpAtkYesNoCorrectDamageProc(damageVal, damageFrame));
        }
    }

    /// <summary>
    /// Camera and clip follow the yes/no rule, but damage scales with combos: 7 combos at 100 per
    /// combo gives 700.
    /// </summary>
    public void RequestActionSpAtkBrainCorrect(int motionIndex, int totalComboNum, bool isMain = true)
    {
        // カメラ
        if (isMain)
        {
            // モーション指定がデフォであればこのタイミングでリセットされる
            string camMotionName = string.Empty;

            // モーションが指定されている場合はアイドルモーションを切り替え
            if (motionIndex == 1 && !string.IsNullOrEmpty(m_camSpAttackSubCorrectMotionName))
            {
                camMotionName = m_camSpAttackSubCorrectMotionName;
            }
            else if (motionIndex == 2 && !string.IsNullOrEmpty(m_camSpAttackExtCorrectMotionName))
            {
                camMotionName = m_camSpAttackExtCorrectMotionName;
            }
            else
            {
                camMotionName = m_camSpAttackDefCorrectMotionName;
            }
            PlayCameraAnimation(camMotionName, true, CameraAnimationCtrl.BlendType.Immediate, 0f);
        }

        int damageVal = totalComboNum * m_spAttackBrainDamagePerCombo;
        float damageFrame = 0;

        // モーション指定がデフォであればこのタイミングでリセットされる
        string motionName = string.Empty;

        // モーションが指定されている場合はアイドルモーションを切り替え
        if (motionIndex == 1 && !string.IsNullOrEmpty(m_spAttackSubCorrectMotionName))
        {
            motionName = m_spAttackSubCorrectMotionName;
            damageFrame = m_spAtkEnemyAttackMiddleDamageFrame;
        }
        else if (motionIndex == 2 && !string.IsNullOrEmpty(m_spAttackExtCorrectMotionName))
        {
            motionName = m_spAttackExtCorrectMotionName;
            damageFrame = m_spAtkEnemyAttackBigDamageFrame;
        }
        else
        {
            motionName = m_spAttackDefCorrectMotionName;
            damageFrame = m_spAtkEnemyAttackSmallDamageFrame;
        }
        PlayAnimation(motionName);

        if (damageVal > 0)
        {
            StartCoroutine(SpAtkYesNoCorrectDamageProc(damageVal, damageFrame));
        }
    }

    /// <summary>
    /// Plays the loop clip for this index and watches for its end; when that clip is already the
    /// current animation nothing restarts.
    /// </summary>
    public void RequestActionSpAtkMemoryLoop(int currentPlayLoopIndex, System.Action onEnd)
    {
        string motionName = m_memoryEnemyLoopAnimList[currentPlayLoopIndex];
        string cameraName = m_memoryCameraLoopAnimList[currentPlayLoopIndex];
        if (m_nowAnimationName == motionName)
        {
            return;
        }
        PlayAnimation(motionName);
        PlayCameraAnimation(cameraName, true, CameraAnimationCtrl.BlendType.Immediate, 0f);
        m_spAtkMemoryLoopWatchingCoroutine = StartCoroutine(_WatchingEndOfAnimation (motionName, onEnd));
    }

    public void RequestStopSpAtkMemoryLoop()
    {
        // Stops the watcher from the last loop request so its onEnd is not called.
        StopCoroutine(m_spAtkMemoryLoopWatchingCoroutine);
    }

    /// <summary>
    /// Picks a random correct-answer branch not yet played, plays it, shows dummy damage after its
    /// frame, and returns that delay in seconds.
    /// </summary>
    public float RequestActionSpAtkAnswerCorrect(int effectDamageValue, System.Action onEnd, out int nextLoopIndex)
    {
        nextLoopIndex = 0;
        List<int> matchList = new List<int>(m_memoryCorrectConnectinDataList.Count);
        int i = 0;
        for (i = 0; i < m_memoryCorrectConnectinDataList.Count; ++i)
        {
            if (m_memoryCorrectConnectinDataList[i].isPlayed == false)
            {
                matchList.Add(i);
            }
        }
        // When every branch has been played, all are marked unplayed and the call repeats; the
        // repeat sets nextLoopIndex, while this outer call returns 0.
        if (matchList.Count == 0)
        {
            for (i = 0; i < m_memoryCorrectConnectinDataList.Count; ++i)
            {
                m_memoryCorrectConnectinDataList[i].isPlayed = false;
            }
            RequestActionSpAtkAnswerCorrect(effectDamageValue, onEnd, out nextLoopIndex);
            return 0;
        }
        // The draw uses UnityEngine.Random in its current state.
        MemoryCorrectConnectionData matchData = m_memoryCorrectConnectinDataList[matchList[UnityEngine.Random.Range(0, matchList.Count)]];
        nextLoopIndex = matchData.nextLoopIndex;
        matchData.isPlayed = true;

        PlayAnimation(matchData.correctMotionName);
        PlayCameraAnimation(matchData.correctCameraName, true, CameraAnimationCtrl.BlendType.Immediate, 0f);
        StartCoroutine(_WatchingEndOfAnimation(matchData.correctMotionName, onEnd));
		StartCoroutine(SpAtkPlayDummyDamage(effectDamageValue, matchData.effectDamageFrame));
        return matchData.effectDamageFrame / RaidBattleConstants.BATTLE_TARGET_FPS;
    }

	/// <summary>
	/// Shows damage numbers only; the enemy's HP is not changed here.
	/// </summary>
	private IEnumerator SpAtkPlayDummyDamage(int damageVal, float damageFrame)
    {
        if (damageFrame > 0f)
        {
            yield return new WaitForSeconds(damageFrame / RaidBattleConstants.BATTLE_TARGET_FPS);
        }
        m_parentEnemy.CreateDummyDamageFont(damageVal);
    }

    public void RequestActionSpAtkInCorrect(System.Action onEnd)
    {
        PlayAnimation(m_memoryIncorrectMotionName);
        PlayCameraAnimation(m_memoryIncorrectCameraMotionName, true, CameraAnimationCtrl.BlendType.Immediate, 0f);
        StartCoroutine(_WatchingEndOfAnimation(m_memoryIncorrectMotionName, onEnd));
    }

    /// <summary>
    /// One frame is skipped first so a clip started just before has registered as playing.
    /// </summary>
    private IEnumerator _WatchingEndOfAnimation(string motionName, System.Action onEnd)
    {
        yield return new WaitForEndOfFrame();
        while (true)
        {
            if (IsPlayingAnimation(motionName))
            {
                yield return null;
            }
            else
            {
                break;
            }
        }
        if (onEnd != null)
        {
            onEnd();
        }
    }

    //===========================================
    // YesNoキャラアクション系
    //============================================
    public bool IsPlayingSpAtkStartYesNoEnemyMotion()
    {
        if (IsPlayingAnimation(m_spAtkStartMotionName))
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// True while any of the three yes/no correct clips plays.
    /// </summary>
    public bool IsPlayingPostSpAtkYesNoEnemyMotion()
    {
        if (IsPlayingAnimation(m_spAttackDefCorrectMotionName) ||
            IsPlayingAnimation(m_spAttackSubCorrectMotionName) ||
            IsPlayingAnimation(m_spAttackExtCorrectMotionName))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Applies the yes/no or brain damage after the frame delay.
    /// </summary>
    private IEnumerator SpAtkYesNoCorrectDamageProc(int damageVal, float damageFrame)
    {
        if (damageFrame > 0f)
        {
            yield return new WaitForSeconds(damageFrame / RaidBattleConstants.BATTLE_TARGET_FPS);
        }
        m_parentEnemy.AddSpAtkCorrectDamage(damageVal);
    }

    public bool isHideAnswerWindowResultMotion
    {
        // Set by the QUIZ_HIDE_ANSWERWINDOW_RESULTMOTION call.
        get { return m_isHideAnswerWindowResultMotion; }
        set { m_isHideAnswerWindowResultMotion = value; }
    }
    private bool m_isHideAnswerWindowResultMotion = false;

    public bool isHideDeckAfterQte
    {
        // Set by the QUIZ_HIDE_DECK_AFTER_QTE call.
        get { return m_isHideDeckAfterQte; }
        set { m_isHideDeckAfterQte = value; }
    }
    private bool m_isHideDeckAfterQte = false;

    #endregion

    #region AIScript

    public bool IsExecEnemyDead
    {
        // True only while ExecEnemyDead's script is running.
        get;
        private set;
    }

    public bool IsExecEnemyDeadAction
    {
        // True only while ExecEnemyDeadAction's script is running.
        get;
        private set;
    }

    public bool HasAlwaysSkillCounter
    {
        get
        {
            if (m_aiScriptData == null)
            {
                return false;
            }

            // An address of zero or less means the script has no such section.
            if (m_aiScriptData.BaseAddrAlwaysSkillCounter <= 0)
            {
                return false;
            }

            return true;
        }
    }

    public bool HasDeadAction
    {
        get
        {
            if (m_aiScriptData == null)
            {
                return false;
            }

            if (m_aiScriptData.BaseAddrEnemyDeadAction <= 0)
            {
                return false;
            }

            return true;
        }
    }

    private void InitializeAIScript()
    {
        JSONObject aiScriptJson = null;
        // Loads nothing when GameManager is missing or has no AI entry for this index; the enemy
        // then has no AI.
        if (aiScriptJson == null && EL_Singleton<GameManager>.IsValid() && EL_Singleton<GameManager>.GetInstance().ResourceHolderAIScriptList.Count > enemyIndex)
        {
            ResourceHolder resourceHolder = EL_Singleton<GameManager>.GetInstance().ResourceHolderAIScriptList[enemyIndex];
            if (resourceHolder != null)
            {
                TextAsset textAsset = resourceHolder.Resource as TextAsset;
                aiScriptJson = new JSONObject(textAsset.text);
            }
        }
        InitializeAIScriptByJson(aiScriptJson);
    }

    /// <summary>
    /// Jsonファイルの読み込み、初期化処理
    /// </summary>
    private void InitializeAIScriptByJson(JSONObject aiScriptJson)
    {
        // A null JSON leaves the enemy without AI.
        if (aiScriptJson == null)
        {
            return;
        }

        m_aiScriptData = new AIScriptData();
        m_aiScriptData.json2Data(aiScriptJson);

        // Solo battles take the seed from EnemyManager and multiplayer uses the room ID;
        // ResetParameter replaces it with EnemyManager's seed at the start of each ExecAI run.
        if (EL_Singleton<GameManager>.I.IsSingle3dBattle())
        {
            // シングル3d、すなわちソロ討伐戦の乱数は敵個人単位で読みこむ。
            m_randomSeed = EL_Singleton<EnemyManager>.I.GetRandomSeed();
        }
        else
        {
            RaidWebSocket webSocket = EL_Singleton<RaidManager>.GetInstance().GetWebSocket();
            m_randomSeed = webSocket.GetRoomID(); // 制御を全ユーザとシンクロさせるため乱数を部屋で固定。                                              
        }

        m_isExistAIScript = true;
    }

    /// <summary>
    /// AIスクリプトを実行する
    /// </summary>
    /// <param name="onFinishAI">AIスクリプト終了時に実行する関数を指定する</param>
    public IEnumerator ExecAttackCounterAI(Action onFinishAI)
    {
        // A null callback ends the coroutine without running anything.
        if (onFinishAI == null)
        {
            yield break;
        }

        // Missing script or section: the callback fires at once, so callers can wait on the
        // coroutine whatever the script contains.
        if (!IsExistAIScript)
        {
            onFinishAI();
            yield break;
        }

        int addrCounter = m_aiScriptData.BaseAddrCounter;
        if (addrCounter <= 0)
        {
            onFinishAI();
            yield break;
        }

        // Runs the counter section to the end, then calls the finish callback.
        yield return StartCoroutine(ExecAI(false, addrCounter));

        onFinishAI();
    }

    /// <summary>
    /// AIスクリプトを実行する
    /// </summary>
    /// <param name="onFinishAI">AIスクリプト終了時に実行する関数を指定する</param>
    public IEnumerator ExecAlwaysSkillCounterAI(Action onFinishAI)
    {
        if (onFinishAI == null)
        {
            yield break;
        }

        if (!IsExistAIScript)
        {
            onFinishAI();
            yield break;
        }

        int addrAlwaysSkillCounter = m_aiScriptData.BaseAddrAlwaysSkillCounter;
        if (addrAlwaysSkillCounter <= 0)
        {
            onFinishAI();
            yield break;
        }

        // Same pattern for the always-on skill counter section.
        yield return StartCoroutine(ExecAI(false, addrAlwaysSkillCounter));

        onFinishAI();
    }

    /// <summary>
    /// AIスクリプトを実行する
    /// </summary>
    /// <param name="onFinishAI">AIスクリプト終了時に実行する関数を指定する</param>
    public IEnumerator ExecSkillCounterAI(Action onFinishAI)
    {
        if (onFinishAI == null)
        {
            yield break;
        }

        if (!IsExistAIScript)
        {
            onFinishAI();
            yield break;
        }

        int addrSkillCounter = m_aiScriptData.BaseAddrSkillCounter;
        if (addrSkillCounter <= 0)
        {
            onFinishAI();
            yield break;
        }

        // The skill counter section; IsSkillCounterAttack turns true while it runs because
        // m_currentEntryPoint matches.
        yield return StartCoroutine(ExecAI(false, addrSkillCounter));

        onFinishAI();
    }

    /// <summary>
    /// 敵の死亡直後に行われるスクリプトを実行する。
    /// </summary>
    /// <param name="onFinishAI">AIスクリプト終了時に実行する関数を指定する</param>
    public IEnumerator ExecEnemyDead(Action onFinishAI)
    {
        if (onFinishAI == null)
        {
            yield break;
        }

        if (!IsExistAIScript)
        {
            onFinishAI();
            yield break;
        }

        int addr = m_aiScriptData.BaseAddrEnemyDead;
        if (addr <= 0)
        {
            onFinishAI();
            yield break;
        }

        // The flag brackets the nested run so other code can tell it is inside the dead script.
        IsExecEnemyDead = true;
        yield return StartCoroutine(ExecAI(false, addr));
        IsExecEnemyDead = false;

        onFinishAI();
    }

    /// <summary>
    /// 敵の死亡アニメーション直前に行われるスクリプトを実行する
    /// </summary>
    /// <param name="onFinishAI">AIスクリプト終了時に実行する関数を指定する</param>
    public IEnumerator ExecEnemyDeadAction(Action onFinishAI)
    {
        if (onFinishAI == null)
        {
            yield break;
        }

        if (!IsExistAIScript)
        {
            onFinishAI();
            yield break;
        }

        int addr = m_aiScriptData.BaseAddrEnemyDeadAction;
        if (addr <= 0)
        {
            onFinishAI();
            yield break;
        }

        // Same bracket for the pre-death action script.
        IsExecEnemyDeadAction = true;
        yield return StartCoroutine(ExecAI(false, addr));
        IsExecEnemyDeadAction = false;

        onFinishAI();
    }

    /// <summary>
    /// AIスクリプトを実行する
    /// </summary>
    /// <param name="isResumed">途中再開時はtrue</param>
    public IEnumerator ExecAI(bool isResumed, int entryPoint = 0)
    {
        if (!IsExistAIScript)
        {
            yield break;
        }

        var scriptData = m_aiScriptData;

        CodeInfo topInfo = scriptData.CodeInfoList[0];
        if (topInfo.operate == OPERATEID.CALL)
        {
            if (entryPoint > 0)
            {
                topInfo.data = entryPoint;
            }
            else
            {
                if (scriptData.BaseAddrMain > 0)
                {
                    topInfo.data = scriptData.BaseAddrMain;
                }
            }
        }


        // The chosen target is recorded so section checks like IsSkillCounterAttack can see which
        // section runs.
        m_currentEntryPoint = topInfo.data;
        m_startLocalMemory = GetMemoryAddress(0);

        // Every run starts with an empty stack and the base register at STACK_MAX; memory is not
        // cleared, so globals persist between runs.
        ResetProgramCounter();
        m_stackPointer = 0;
        m_baseRegister = STACK_MAX;

        m_isExitFlag = false;
        m_isResumed = isResumed;

        int numCode = scriptData.NumCode;

        // Clears attack overrides and reloads the attack turn and random seed.
        ResetParameter();

        bool isDeactivateSlow = false;
        // Read before the script runs, so turn changes made by the script do not change what
        // OnPostRaidAIScriptAction receives.
        if (m_parentEnemy.GetAttackTurn() <= 0)
        {
            isDeactivateSlow = true;
        }

        while (true)
        {
            // The run ends on STOP or when the counter passes the last instruction.
            if (IsEnableExitFlag())
            {
                break;
            }

            if (m_programCounter >= numCode)
            {
                break;
            }

            CodeInfo codeInfo = scriptData.CodeInfoList[m_programCounter];

            SetOperate(codeInfo.operate);
            SetOpData(codeInfo.data);
            // Flag bit 0 clear gives an absolute address of data; set gives m_baseRegister plus
            // data, for example 1024 + (-3) = 1021.
            SetAddress((codeInfo.flag & 0x01) == 0 ? m_opData : m_baseRegister + m_opData);
            // The counter moves past this instruction before dispatch, so CALL pushes the address
            // of the next instruction and jumps overwrite it.
            ForwardProgramCounter();

            switch (GetOperate())
            {
                case OPERATEID.NOP: Func_Forward(); break;
                case OPERATEID.CALL: Func_Call(); break;
                case OPERATEID.RETURN: Func_Return(); break;
                case OPERATEID.LOAD_VAR: Func_LoadValue(); break;
                case OPERATEID.LOAD_ADR: Func_LoadAddress(); break;
                case OPERATEID.LOAD_IMM: Func_LoadImmediately(); break;
                case OPERATEID.CMP_LESS: Func_Less(); break;
                case OPERATEID.CMP_LESS_EQUAL: Func_LessEqual(); break;
                case OPERATEID.CMP_GREATER: Func_Greater(); break;
                case OPERATEID.CMP_GREATER_EQUAL: Func_GreaterEqual(); break;
                case OPERATEID.CMP_EQUAL: Func_Equal(); break;
                case OPERATEID.CMP_NOT_EQUAL: Func_NotEqual(); break;
                case OPERATEID.CMP_AND: Func_AndAnd(); break;
                case OPERATEID.CMP_OR: Func_OrOr(); break;
                case OPERATEID.CALL_ADD: Func_Add(); break;
                case OPERATEID.CALL_SUB: Func_Sub(); break;
                case OPERATEID.CALL_MUL: Func_Mul(); break;
                case OPERATEID.CALL_DIV: Func_Div(); break;
                case OPERATEID.CALL_MOD: Func_Mod(); break;
                case OPERATEID.CALL_INC: Func_Increment(); break;
                case OPERATEID.CALL_DEC: Func_Decrement(); break;
                case OPERATEID.CALL_NEG: Func_Neg(); break;
                case OPERATEID.CALL_NOT: Func_Not(); break;
                case OPERATEID.ADD_BASEREG: Func_AddBaseRegister(); break;
                case OPERATEID.JMP: Func_Jump(); break;
                case OPERATEID.JMP_TRUE: Func_JumpTrue(); break;
                case OPERATEID.JMP_FALSE: Func_JumpFalse(); break;
                case OPERATEID.DELETE_STACK: Func_DeleteStack(); break;
                case OPERATEID.EQCMP: Func_SwitchCompare(); break;
                case OPERATEID.STORE: Func_Store(); break;
                case OPERATEID.ASSIGN: Func_Assign(); break;
                case OPERATEID.ASSIGN_PUSH: Func_AssignPush(); break;
                case OPERATEID.VALUE: Func_Value(); break;
                case OPERATEID.STOP: Func_Stop(); break;
                // Library calls run as nested coroutines, so waits inside them pause the whole
                // script.
                case OPERATEID.CALL_SYSTEMLIB: yield return StartCoroutine(Func_CallSystemLibrary()); break;
            }
        }

        RaidManager raidMan = EL_Singleton<RaidManager>.GetInstance();
        if (raidMan != null)
        {
            // Attack-finish sync data is cleared after every script run.
            raidMan.ResetAttackFinishSyncList();
        }

        // FinPostRaidAIScriptAction
        if (m_parentEnemy != null)
        {
            m_parentEnemy.OnPostRaidAIScriptAction(isDeactivateSlow);
        }
    }

    /// <summary>
    /// Copies the first NumGlobalVariable memory slots; null when there is no script or no globals.
    /// </summary>
    public int[] ListupCurrentGlobalVariable()
    {
        AIScriptData scriptData = m_aiScriptData;
        if (scriptData == null)
        {
            return null;
        }
        int globalAreaNum = scriptData.NumGlobalVariable;
        if (globalAreaNum <= 0)
        {
            return null;
        }
        List<int> gValList = new List<int>();
        for (int i = 0; i < globalAreaNum; i++)
        {
            gValList.Add(m_memoryList[i]);
        }

        if (gValList.Count <= 0)
        {
            return null;
        }
        return gValList.ToArray();
    }

    public void OverwriteGlobalVariableInMemory(int[] globalValArray)
    {
        if (globalValArray == null)
        {
            return;
        }

        // At most 16 values are written; longer arrays are cut off.
        int num = globalValArray.Length;
        if (num > 16)
        {
            num = 16;
        }

        for (int i = 0; i < num; i++)
        {
            m_memoryList[i] = globalValArray[i];
        }
    }
    #region Reconnet
    /// <summary>
    /// Sets and plays the idle clip restored after a reconnect; an empty name keeps the current
    /// idle.
    /// </summary>
    public void RestoreIdleAnimation(string idleAnimationName)
    {
        if (string.IsNullOrEmpty(idleAnimationName))
        {
            return;
        }

        SetIdleAnimationName(idleAnimationName);
        PlayAnimation(RaidBaseCharacter.AnimationType.Idle);
    }
    #endregion

    #region QuizChangeChara

    public int QuizChanageCharaIndex
    {
        get { return m_quizChangeCharaIndex; }
        set { m_quizChangeCharaIndex = value; }
    }

    public void IncrementQuizChangeCharaIndex()
    {
        m_quizChangeCharaIndex += 1;
    }

    #endregion

    #region QuizMultiAnswer

    public int QuizMultiAnswerIndex
    {
        get { return m_quizMultiAnswerIndex; }
        set { m_quizMultiAnswerIndex = value; }
    }

    public void IncrementQuizMultiAnswerIndex()
    {
        m_quizMultiAnswerIndex += 1;
    }

    #endregion

    /// <summary>
    /// Returns the value stored in the slot.
    /// </summary>
    private int GetMemoryAddress(int address)
    {
        return m_memoryList[address];
    }


    /// <summary>
    /// Strings in the script are referenced by their index in the script's string table.
    /// </summary>
    public string GetConstString(int address)
    {
        return m_aiScriptData.StringList[address];
    }

    /// <summary>
    /// Pre-increment: the first value lands in slot 1.
    /// </summary>
    private void Push(int value)
    {
        m_stackPointer++;
        m_stack[m_stackPointer] = value;
    }

    private int Pop()
    {
        // Reads the top value, then lowers the pointer.
        return m_stack[m_stackPointer--];
    }

    private void StoreValueInMemory(int address, int value)
    {
        m_memoryList[address] = value;
    }

    private void ResetProgramCounter()
    {
        m_programCounter = 0;
    }

    private void ForwardProgramCounter()
    {
        m_programCounter++;
    }

    private int GetStackPointer()
    {
        return m_stackPointer;
    }

    private void SetProgramCounter(int counter)
    {
        m_programCounter = counter;
    }

    private int GetProgramCounter()
    {
        return m_programCounter;
    }

    private void SetOperate(OPERATEID operate)
    {
        m_operate = operate;
    }

    private OPERATEID GetOperate()
    {
        return m_operate;
    }

    private void SetOpData(int data)
    {
        m_opData = data;
    }

    private int GetOpData()
    {
        return m_opData;
    }

    private void SetAddress(int address)
    {
        m_address = address;
    }

    private int GetAddress()
    {
        return m_address;
    }

    private void EnableExitFlag(bool isEnable)
    {
        m_isExitFlag = isEnable;
    }

    private bool IsEnableExitFlag()
    {
        return m_isExitFlag;
    }

    public bool IsExistAIScript
    {
        get { return m_isExistAIScript; }
    }

    private void Func_Forward()
    {
        // The loop has already advanced the counter, so this advances it a second time and the
        // following instruction is skipped.
        ForwardProgramCounter();
    }

    private void Func_Call()
    {
        // Saves the already-advanced counter as the return address.
        Push(m_programCounter);
        SetProgramCounter(m_opData);
    }

    private void Func_Return()
    {
        // Returns to the address saved by the matching CALL.
        int returnAddress = Pop();
        SetProgramCounter(returnAddress);
    }

    private void Func_LoadValue()
    {
        // Pushes the value at the decoded address.
        int value = GetMemoryAddress(m_address);
        Push(value);
    }

    private void Func_LoadAddress()
    {
        // Pushes the decoded address itself, for later ASSIGN, INC or VALUE.
        Push(m_address);
    }

    private void Func_LoadImmediately()
    {
        // Pushes the instruction's data as a constant.
        Push(m_opData);
    }

    private void Func_Less()
    {
        // Binary operators pop the right operand first: pushing 3 then 5 and running LESS gives 3
        // < 5, pushing 1.
        int rightVal = Pop();
        int leftVal = Pop();
        Push(leftVal < rightVal ? 1 : 0);
    }

    private void Func_LessEqual()
    {
        int rightVal = Pop();
        int leftVal = Pop();
        Push(leftVal <= rightVal ? 1 : 0);
    }

    private void Func_Greater()
    {
        int rightVal = Pop();
        int leftVal = Pop();
        Push(leftVal > rightVal ? 1 : 0);
    }

    private void Func_GreaterEqual()
    {
        int rightVal = Pop();
        int leftVal = Pop();
        Push(leftVal >= rightVal ? 1 : 0);
    }

    private void Func_Equal()
    {
        int rightVal = Pop();
        int leftVal = Pop();
        Push(leftVal == rightVal ? 1 : 0);
    }

    private void Func_NotEqual()
    {
        int rightVal = Pop();
        int leftVal = Pop();
        Push(leftVal != rightVal ? 1 : 0);
    }

    private void Func_AndAnd()
    {
        // Only exactly 1 counts as true: 2 and 1 give 0.
        int rightVal = Pop();
        int leftVal = Pop();
        Push((leftVal == 1 && rightVal == 1) ? 1 : 0);
    }

    private void Func_OrOr()
    {
        // Only exactly 1 counts as true, so 2 or 0 gives 0.
        int rightVal = Pop();
        int leftVal = Pop();
        Push((leftVal == 1 || rightVal == 1) ? 1 : 0);
    }

    private void Func_Add()
    {
        int rightVal = Pop();
        int leftVal = Pop();
        Push(leftVal + rightVal);
    }

    private void Func_Sub()
    {
        int rightVal = Pop();
        int leftVal = Pop();
        Push(leftVal - rightVal);
    }

    private void Func_Mul()
    {
        int rightVal = Pop();
        int leftVal = Pop();
        Push(leftVal * rightVal);
    }

    private void Func_Div()
    {
        int rightVal = Pop();
        int leftVal = Pop();
        // Integer division truncating toward zero: -7 / 2 gives -3; a zero right operand throws
        // DivideByZeroException.
        Push(leftVal / rightVal);
    }

    private void Func_Mod()
    {
        int rightVal = Pop();
        int leftVal = Pop();
        // The result's sign follows the left operand: -7 % 3 gives -1.
        Push(leftVal % rightVal);
    }

    private void Func_Increment()
    {
        // Pops an address, increments memory there, and pushes the new value.
        int address = Pop();
        int value = GetMemoryAddress(address);
        value++;
        StoreValueInMemory(address, value);
        Push(value);
    }

    private void Func_Decrement()
    {
        // Pops an address, decrements memory there, and pushes the new value.
        int address = Pop();
        int value = GetMemoryAddress(address);
        value--;
        StoreValueInMemory(address, value);
        Push(value);
    }

    private void Func_Neg()
    {
        int value = Pop();
        Push(-value);
    }

    private void Func_Not()
    {
        // Any nonzero value counts as true here, unlike AND, OR and the conditional jumps.
        int value = Pop();
        Push((value != 0) ? 0 : 1);
    }

    private void Func_AddBaseRegister()
    {
        // Adds data to the base register, moving the window that base-relative addresses use.
        m_baseRegister += m_opData;
    }

    private void Func_Jump()
    {
        SetProgramCounter(m_opData);
    }

    private void Func_JumpTrue()
    {
        // Always pops; jumps only on exactly 1.
        int value = Pop();
        if (value == 1)
        {
            SetProgramCounter(m_opData);
        }
    }

    private void Func_JumpFalse()
    {
        // Always pops; jumps only on exactly 0, so values other than 0 and 1 fall through both
        // jump kinds.
        int value = Pop();
        if (value == 0)
        {
            SetProgramCounter(m_opData);

        }
    }

    private void Func_DeleteStack()
    {
        Pop();
    }

    private void Func_SwitchCompare()
    {
        // A switch-case test without popping: with 4 on top, data 4 replaces the 4 with 1; data 3
        // pushes 0 and leaves the 4 underneath for the next case.
        if (m_opData == m_stack[m_stackPointer])
        {
            m_stack[m_stackPointer] = 1;
        }
        else
        {
            Push(0);
        }
    }

    private void Func_Store()
    {
        // Stores the popped value at the instruction's decoded address.
        int value = Pop();
        StoreValueInMemory(m_address, value);
    }

    private void Func_Assign()
    {
        // Pops the value, then the address pushed before it.
        int value = Pop();
        int address = Pop();
        StoreValueInMemory(address, value);
    }

    private void Func_AssignPush()
    {
        // Like ASSIGN but leaves the value on the stack for chained use.
        int value = Pop();
        int address = Pop();
        StoreValueInMemory(address, value);
        Push(value);
    }

    private void Func_Value()
    {
        // Pops an address and pushes the value found there.
        int address = Pop();
        int value = GetMemoryAddress(address);
        Push(value);
    }

    private void Func_Stop()
    {
        // Discards one leftover value, if any, before ending the run.
        if (m_stackPointer > 0)
        {
            Pop();
        }
        EnableExitFlag(true);
    }

    /// <summary>
    /// Runs the library function named by the instruction's data; arguments come off the stack in
    /// reverse push order, so the argument the script pushed last is popped first.
    /// </summary>
    private IEnumerator Func_CallSystemLibrary()
    {
        bool isResumed = IsResumed();
        SYSFUNCID libID = (SYSFUNCID)m_opData;
        switch (libID)
        {
            case SYSFUNCID.ENEMY_GET_HP:
                // Query calls push their answer for the script to test.
                int hp = m_parentEnemy.GetHP();
                Push(hp);
                break;
            case SYSFUNCID.ENEMY_GET_TURN:
                int turn = m_parentEnemy.GetAttackTurn();
                Push(turn);
                break;
            case SYSFUNCID.ENEMY_STUN_STATE:
                Push(m_parentEnemy.IsRaidEnemyStun() ? 1 : 0);
                break;
            case SYSFUNCID.ENEMY_ANGRY_STATE:
                Push(m_parentEnemy.IsAngryMode() ? 1 : 0);
                break;
            case SYSFUNCID.ENEMY_PLAY_MOTION:
                {
                    // Pops camera, idle and main clip names, plays the main clip and camera, waits
                    // for the clip, then goes to the given idle or the default Idle.
                    string cameraAnimationName = GetConstString(Pop());
                    string idleAnimationName = GetConstString(Pop());
                    string animationName = GetConstString(Pop());

                    if (string.IsNullOrEmpty(idleAnimationName) == false)
                    {
                        SetIdleAnimationName(idleAnimationName);
                    }

                    if (string.IsNullOrEmpty(animationName) == false)
                    {
                        PlayAnimation(animationName);
                    }

                    QuizManager quizMan = EL_Singleton<QuizManager>.GetInstance();
                    if (quizMan != null && string.IsNullOrEmpty(cameraAnimationName) == false)
                    {
                        quizMan.PlayCameraMotionByName(cameraAnimationName);
                    }

                    if (string.IsNullOrEmpty(animationName) == false)
                    {
                        while (IsPlayingAnimation(animationName))
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }

                    if (string.IsNullOrEmpty(idleAnimationName) == false)
                    {
                        PlayAnimation(idleAnimationName);
                        CrossFade(idleAnimationName, DEFAULT_BLEND_TIME);
                    }
                    else
                    {
                        CrossFade(AnimationType.Idle, DEFAULT_BLEND_TIME);
                    }
                }
                break;
            case SYSFUNCID.ENEMY_PLAY_MOTION_OTHER:
                {
                    string cameraAnimationName = GetConstString(Pop());
                    string idleAnimationName = GetConstString(Pop());
                    string animationName = GetConstString(Pop());
                    // The delay arrives in frames and is converted to seconds.
                    float motionDelay = (float)Pop() / RaidBattleConstants.BATTLE_TARGET_FPS;
                    int otherEnemyIndex = Pop();

                    Enemy[] enemyList = EL_Singleton<EnemyManager>.I.GetRaidEnemys();
                    // Out-of-range indexes are ignored; the target must be alive unless it is an
                    // NPC supporter that cannot be attacked.
                    if (enemyList != null && otherEnemyIndex >= 0 && otherEnemyIndex < enemyList.Length)
                    {
                        if (enemyList[otherEnemyIndex].IsDead() == false || 
                            enemyList[otherEnemyIndex].RaidEnemyCtrl.IsNpcSupporterNonAttackTarget()== true)
                        {
                            enemyList[otherEnemyIndex].RaidEnemyCtrl.ChangeMotionFromAI(motionDelay, idleAnimationName, animationName, cameraAnimationName);
                        }
                    }
                }
                break;

            case SYSFUNCID.ENEMY_SET_REPOP_ID:
                //リソースの事前ダウンロードをして再生成を行う時はEnemyIDの指定も必要になる。（各リソースは対象EnemyIDと紐づく事になるため）
                int enemyIDToSaveForRepop = Pop();
                m_parentEnemy.RaidEnemyCtrl.AddRepopEnemyID(enemyIDToSaveForRepop);
                break;

            case SYSFUNCID.ENEMY_CHECK_CONTAINS_PREDATION_ENEMYID:
                int predationEnemyID = Pop();
                List<int> predationEnemyIDList = m_parentEnemy.RaidEnemyCtrl.PredationEnemyIDList;
                // Pushes 1 when the ID is in this enemy's predation list, else 0.
                Push(predationEnemyIDList.Contains(predationEnemyID) ? 1 : 0);
                break;

            case SYSFUNCID.ENEMY_CLEAR_PREDATION_ENEMYID_LIST:
                m_parentEnemy.RaidEnemyCtrl.ClearPredationEnemyID();
                break;

            case SYSFUNCID.ENEMY_SET_SELF_BUFF:
                // Ten values come off the stack; the buff type was pushed first and comes off
                // last.
                int selfBuffValue6 = Pop();
                int selfBuffValue5 = Pop();
                int selfBuffValue4 = Pop();
                int selfBuffValue3 = Pop();
                int selfBuffValue2 = Pop();
                int selfBuffTurn = Pop();
                int selfBuffAttr = Pop();
                int selfBuffValueType = Pop();
                int selfBuffValue = Pop();
                Enemy.BuffType selfBuffType = (Enemy.BuffType)Pop();
                m_parentEnemy.SetupBuff(selfBuffType, selfBuffValue, selfBuffValueType, selfBuffAttr, selfBuffTurn, 0,
                                        selfBuffValue2, selfBuffValue3, selfBuffValue4, selfBuffValue5, selfBuffValue6, -1, false);
                // The follow-up effect runs to completion before the script continues.
                yield return StartCoroutine(PostActionSelfBuff(selfBuffType, selfBuffValue, selfBuffValueType, selfBuffAttr, selfBuffTurn,
                                                               selfBuffValue2, selfBuffValue3, selfBuffValue4, selfBuffValue5, selfBuffValue6));
                break;

            case SYSFUNCID.ENEMY_REMOVE_SELF_BUFF:
                Enemy.BuffType removeBuffType = (Enemy.BuffType)Pop();
                m_parentEnemy.DestroyBuffs(removeBuffType);
                break;

            case SYSFUNCID.ENEMY_CHECK_SELF_BUFF:
                Enemy.BuffType checkBuffType = (Enemy.BuffType)Pop();
                Enemy.Buff checkBuff = m_parentEnemy.GetBuff(checkBuffType);
                // Pushes 1 when the parent has a buff of that type, else 0.
                if (checkBuff != null)
                {
                    Push(1);
                }
                else
                {
                    Push(0);
                }
                break;

            case SYSFUNCID.ENEMY_ATTACK:
                // The popped start frame overrides the event-info wait in _PlayAttackEffect.
                SetAttackStartFrame(Pop());

                int attackNum = Pop();
                GambitData.Conditions condition1 = (GambitData.Conditions)Pop();
                GambitData.Target target1 = (GambitData.Target)Pop();
                string prioritySkillType1 = GetConstString(Pop());
                m_cameraAnimationName = GetConstString(Pop());
                m_attackAnimationName = GetConstString(Pop());

                // When the party is already beaten, this library call ends with nothing attacked
                // and the script continues at its next instruction.
                if (EL_Singleton<DeckManager>.I.IsGameOver())
                {
                    yield break;
                }

                // Targets are chosen by the gambit with the popped condition, count and skill
                // priority.
                Character[] targetList1 = MakeTargetListByCondition(target1, condition1, attackNum, prioritySkillType1);

                m_parentEnemy.SetupAttack(isResumed, targetList1, Enemy.AttackTargetOption.Single, 0);
	            ResetIdleAnimationName();

                // The script waits until the attack has fully resolved and the parent is Idle
                // again, plus 0.2 s.
                while (m_parentEnemy.GetState() != Enemy.State.Idle)
                {
			        yield return new WaitForEndOfFrame ();
                }
                yield return new WaitForSeconds(0.2f);

                break;
            case SYSFUNCID.ENEMY_ATTACK_ALL:
                SetAttackStartFrame(Pop());
                m_cameraAnimationName = GetConstString(Pop());
                m_attackAnimationName = GetConstString(Pop());

                if (EL_Singleton<DeckManager>.I.IsGameOver())
                {
                    yield break;
                }
	            // The all-attack passes no target list.
	            m_parentEnemy.SetupAttack(isResumed, null, Enemy.AttackTargetOption.All, 0);
	            ResetIdleAnimationName();

                while (m_parentEnemy.GetState() != Enemy.State.Idle)
                {
			        yield return new WaitForEndOfFrame ();
                }
                yield return new WaitForSeconds(0.2f);

                break;
            case SYSFUNCID.ENEMY_SKILL:
            // Both cases share the code; only the NO_RETURN variant passes false for the third
            // argument and skips the final 0.2 s wait.
            case SYSFUNCID.ENEMY_SKILL_NO_RETURN_IDlE_MOTION:
                int skillOption1 = Pop();
                GambitData.Conditions condition2 = (GambitData.Conditions)Pop();
                GambitData.Target target2 = (GambitData.Target)Pop();
                m_cameraAnimationName = GetConstString(Pop());
                m_attackAnimationName = GetConstString(Pop());

                // Clears multi-hit frames so an earlier multi attack does not leave hit timings
                // behind.
                m_multiAttackStartFrameList.Clear();
                Character[] targetList2 = MakeTargetListByCondition(target2, condition2, 0, string.Empty);

                // The skill setup runs inside the callback the parent invokes, and the idle name
                // resets only then.
                m_parentEnemy.SetupRaidSkill(skillOption1, delegate()
                {
                    m_parentEnemy.SetupSkill(targetList2, Enemy.SkillTargetOption.SkillOnly, skillOption1);
                    ResetIdleAnimationName();
                }, !(m_opData == (int)SYSFUNCID.ENEMY_SKILL_NO_RETURN_IDlE_MOTION));

                while (m_parentEnemy.GetState() != Enemy.State.Idle)
                {
			        yield return new WaitForEndOfFrame ();
                }

                // Also waits for the script's own skill clip, which may outlast the Idle state.
                if (!string.IsNullOrEmpty(m_attackAnimationName))
                {
                    while (IsPlayingAnimation(m_attackAnimationName))
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }

                if (m_opData != (int)SYSFUNCID.ENEMY_SKILL_NO_RETURN_IDlE_MOTION)
                {
                    yield return new WaitForSeconds(0.2f);
                }
                break;
            case SYSFUNCID.ENEMY_ATTACK_MULTI:
                // Hit frames arrive as one comma-separated string; see
                // PrepareMultiAttackStartFrameList.
                string attackStartFrameText2 = GetConstString(Pop());
                int skillOption2 = Pop();
                GambitData.Conditions condition3 = (GambitData.Conditions)Pop();
                GambitData.Target target3 = (GambitData.Target)Pop();
                m_cameraAnimationName = GetConstString(Pop());
                m_attackAnimationName = GetConstString(Pop());

                Character[] targetList3 = MakeTargetListByCondition(target3, condition3, 0, string.Empty);
                PrepareMultiAttackStartFrameList(attackStartFrameText2);
                m_parentEnemy.SetupRaidSkill(skillOption2, delegate()
                {
                    m_parentEnemy.SetupSkill(targetList3, Enemy.SkillTargetOption.SkillOnly, skillOption2);
                    ResetIdleAnimationName();
                }, true);

                while (m_parentEnemy.GetState() != Enemy.State.Idle)
                {
			        yield return new WaitForEndOfFrame ();
                }
                yield return new WaitForSeconds(0.2f);
                break;
            case SYSFUNCID.ENEMY_CHANGE_ATTR:
                // Zero or less changes the attribute with no delay; a positive frame count becomes
                // seconds.
                float delay = Pop();
                int attr = Pop();
                float delayTime = 0f;
                if (delay > 0)
                {
                    delayTime = delay / RaidBattleConstants.BATTLE_TARGET_FPS;
                }
                m_parentEnemy.ForceChangeAttr(attr, delayTime);
                break;
            // Accepted with no action.
            case SYSFUNCID.ENEMY_ANGRY:

                break;
            case SYSFUNCID.ENEMY_SET_TURN:
                int turnOption = Pop();
                // Only the local m_attackTurn changes; the parent's turn is untouched.
                SetAttackTurn(turnOption);
                break;

            case SYSFUNCID.ENEMY_GET_MAXHP:
                int maxHP = m_parentEnemy.GetMaxHP();
                Push(maxHP);
                break;
            case SYSFUNCID.ENEMY_CHECK_BUFF:
                Enemy.BuffType targetBuffType = (Enemy.BuffType)Pop();
                int buffRet = 0;
                Enemy.Buff targetBuff = m_parentEnemy.GetBuff(targetBuffType);
                if (targetBuff != null)
                {
                    buffRet = 1;
                }
                Push(buffRet);
                break;
            case SYSFUNCID.ENEMY_SET_ATK:
                int atkVal = Pop();
                // Negative attack values are clamped to 0.
                if (atkVal < 0)
                {
                    atkVal = 0;
                }
                m_parentEnemy.param.attack = atkVal;
                break;
            case SYSFUNCID.ENEMY_GET_ATK:
                int getAtkVal = m_parentEnemy.param.attack;
                Push(getAtkVal);
                break;
            case SYSFUNCID.ENEMY_SET_STUNVALUE:
                int stunVal = Pop();
                m_parentEnemy.AddStunValue(stunVal);
                break;
            case SYSFUNCID.ENEMY_GET_STUNVALUE:
                int getStunVal = m_parentEnemy.GetStun();
                Push(getStunVal);
                break;
            case SYSFUNCID.ENEMY_GET_ATTR:
                int getEnemyAttrVal = m_parentEnemy.GetAttr();
                Push(getEnemyAttrVal);
                break;
            case SYSFUNCID.ENEMY_SUMMON_ATTACK:
                // The parent enters the Skill state before the summon motion starts.
                m_parentEnemy.SetState(Enemy.State.Skill);

                string startFrame = GetConstString(Pop());

                SkillKind spSkillType = (SkillKind)Pop();
                GambitData.Conditions conditions4 = (GambitData.Conditions)Pop();
                GambitData.Target target4 = (GambitData.Target)Pop();
                string cameraMotion = GetConstString(Pop());
                string motionName = GetConstString(Pop());

                PlayAnimation(motionName);

                QuizManager summonQuizMan = EL_Singleton<QuizManager>.GetInstance();
                if (summonQuizMan != null && string.IsNullOrEmpty(cameraMotion) == false)
                {
                    summonQuizMan.PlayCameraMotionByName(cameraMotion);
                }

                AnimationState animState = m_animation[motionName];
                // The wait ends at 90% of the summon clip's progress, before the clip finishes.
                while (animState.normalizedTime < 0.9f)
                {
                    yield return new WaitForEndOfFrame();
                }

                summonQuizMan.SetEnemyUIActivateFlag(false);

                bool isComplete = false;

                FaderManager fadeMan = EL_Singleton<FaderManager>.GetInstance();

                // Fades out to white over 0.3 s and waits for the fade callback before hiding the
                // field and the members.
                fadeMan.FadeOut(FaderManager.TYPE.MASKING_MENU, 0.3f, Color.white, delegate ()
                {
                    isComplete = true;
                });

                while (isComplete == false)
                {
                    yield return new WaitForEndOfFrame();
                }
                isComplete = false;

                BattleField battleField = EL_Singleton<BattleField>.GetInstance();
                battleField.HideBattleField();
                summonQuizMan.HideMemberAll();

                // The sub battle camera is turned off for the summon scene and turned back on
                // afterwards.
                Camera subBattleCamera = EL_Singleton<GameManager>.GetInstance().BattleCamera.transform.FindChild("SubBattleCamera").GetComponent<Camera>();
                if (subBattleCamera != null)
                {
                    subBattleCamera.gameObject.SetActive(false);
                }

                GameObject summonAttackEffectObject = m_baseEffectList[SUMMON_ATTACK_EFFECT_NAME];
                GameObject summonEffectObject = (GameObject)Instantiate(summonAttackEffectObject);

                CameraController cameraController = summonQuizMan.GetRaidCameraController();
                // When the summon effect has a camera, rendering switches to it and the normal
                // camera's transform updates are frozen.
                Camera summonCamera = summonEffectObject.GetComponentInChildren<Camera>();
                if (summonCamera != null)
                {
                    cameraController.SwitchCamera(summonCamera);
                    cameraController.EnableUpdateCameraTransform(false);
                }

                // The 0.2 s fade-in is not waited on; the skill setup starts while it runs.
                fadeMan.FadeIn(FaderManager.TYPE.MASKING_MENU, 0.2f, Color.white, delegate ()
                {
                    isComplete = true;
                });

                // The summon clip name replaces the attack clip for the skill that follows.
                m_attackAnimationName = SUMMON_ATTACK_ANIM_NAME;
                Character[] targetList4 = MakeTargetListByCondition(target4, conditions4, 0, string.Empty);

                PrepareMultiAttackStartFrameList(startFrame);

                m_parentEnemy.SetupRaidSkill((int)spSkillType, delegate()
                {
                    m_parentEnemy.SetupSkill(targetList4, Enemy.SkillTargetOption.SkillOnly, (int)spSkillType);
                    ResetIdleAnimationName();
                }, true);

                while (m_parentEnemy.GetState() != Enemy.State.Idle)
                {
			        yield return new WaitForEndOfFrame ();
                }
 
                isComplete = false;
                // After the skill, fades out over 0.4 s and waits, then restores the field, the
                // battle camera, the members and the sub camera behind the white screen.
                fadeMan.FadeOut(FaderManager.TYPE.MASKING_MENU, 0.4f, Color.white, delegate ()
                {
                    isComplete = true;
                });

                while (isComplete == false)
                {
                    yield return new WaitForEndOfFrame();
                }
                isComplete = false;

                battleField.ShowBattleField();
                cameraController.SwitchCamera(EL_Singleton<GameManager>.GetInstance().BattleCamera);
                cameraController.EnableUpdateCameraTransform(true);


                if (summonEffectObject != null)
                {
                    Destroy(summonEffectObject);
                }

                summonQuizMan.ShowMemberAll();
                if (subBattleCamera != null)
                {
                    subBattleCamera.gameObject.SetActive(true);
                }

                // The last fade-in is not waited on; only the 0.2 s pause follows.
                fadeMan.FadeIn(FaderManager.TYPE.MASKING_MENU, 0.4f, Color.white, delegate ()
                {
                    isComplete = true;
                });

                summonQuizMan.SetEnemyUIActivateFlag(true);

                yield return new WaitForSeconds(0.2f);
                break;
            case SYSFUNCID.ENEMY_GET_PARTS_HP:
                int partsID = Pop();
                // Part IDs of zero or less and unknown IDs push 0 HP.
                if (partsID <= 0)
                {
                    Push(0);
                    break;
                }
                RaidEnemyPartsObject partsObject = SearchPartsObjectByID(partsID);
                if (partsObject == null)
                {
                    Push(0);
                    break;
                }
                Push(((Enemy)partsObject).GetHP());
                break;
            case SYSFUNCID.ENEMY_SET_MOTION_NAME:
                string targetMotionName = GetConstString(Pop());
                RaidBaseCharacter.AnimationType targetType = (RaidBaseCharacter.AnimationType)Pop();
                // An empty name or a clip missing from the model leaves the clip mapping
                // unchanged.
                if (string.IsNullOrEmpty(targetMotionName))
                {
                    break;
                }
                if (HasAnimation(targetMotionName) == false)
                {
                    break;
                }
                RegisterExternalAnimationName(targetType, targetMotionName);
                break;

            case SYSFUNCID.ENEMY_SET_MATPRO_COLOR:
                {
                    // Colour arrives as 0-255 per channel and the time in hundredths of a second:
                    // 128 becomes about 0.5 and 150 becomes 1.5 s.
                    float rf = Pop() / 255f;
                    float gf = Pop() / 255f;
                    float bf = Pop() / 255f;
                    float time = Pop() / 100f;
                    string materialName = GetConstString(Pop());

                    if (string.IsNullOrEmpty(materialName))
                    {
                        break;
                    }
                    Material material = GetSharedMaterial(materialName);

                    if (material == null)
                    {
                        break;
                    }

                    string[] splitString = material.shader.name.Split('/');
                    string checkString = splitString[splitString.GetUpperBound(0)];

                    // A shader named "Custom/RaidEnemyFoo" passes because its last part starts
                    // with RaidEnemy; "Custom/Other" is left alone.
                    if (checkString.IndexOf(UBER_SHADER_NAME) != 0)
                    {
                        // ウバーではないのでシェーダーをいじらせない
                        break;
                    }

                    // The first value popped fills the blue channel and the third fills red.
                    UpdateMaterialColor(material, "_SubColor", new Color(bf, gf, rf, 1.0f), time);
                    break;
                }

            case SYSFUNCID.ENEMY_SET_MATPRO_ADDCOLOR:
                {

                    float rf = Pop() / 255f;
                    float gf = Pop() / 255f;
                    float bf = Pop() / 255f;
                    float time = Pop() / 100f;
                    string materialName = GetConstString(Pop());

                    if (string.IsNullOrEmpty(materialName))
                    {
                        break;
                    }
                    Material material = GetSharedMaterial(materialName);
                    if (material == null)
                    {
                        break;
                    }

                    string[] splitString = material.shader.name.Split('/');
                    string checkString = splitString[splitString.GetUpperBound(0)];

                    if (checkString.IndexOf(UBER_SHADER_NAME) != 0)
                    {
                        // ウバーではないのでシェーダーをいじらせない
                        break;
                    }

                    UpdateMaterialColor(material, "_AddColor", new Color(bf, gf, rf), time);
                    break;
                }

            case SYSFUNCID.ENEMY_SET_MATPRO_MULCOLOR:
                {
                    float rf = Pop() / 255f;
                    float gf = Pop() / 255f;
                    float bf = Pop() / 255f;
                    float time = Pop() / 100f;
                    string materialName = GetConstString(Pop());

                    if (string.IsNullOrEmpty(materialName))
                    {
                        break;
                    }
                    Material material = GetSharedMaterial(materialName);
                    if (material == null)
                    {
                        break;
                    }

                    string[] splitString = material.shader.name.Split('/');
                    string checkString = splitString[splitString.GetUpperBound(0)];

                    if (checkString.IndexOf(UBER_SHADER_NAME) != 0)
                    {
                        // ウバーではないのでシェーダーをいじらせない
                        break;
                    }

                    UpdateMaterialColor(material, "_MulColor", new Color(bf, gf, rf), time);
                    break;
                }

            case SYSFUNCID.ENEMY_SET_MATPRO_MATCAP:
                {

                    // Matcap power arrives in hundredths: 50 becomes 0.5.
                    float matCapPower = Pop() / 100f;
                    float time = Pop() / 100f;
                    string materialName = GetConstString(Pop());

                    if (string.IsNullOrEmpty(materialName))
                    {
                        break;
                    }
                    Material material = GetSharedMaterial(materialName);
                    if (material == null)
                    {
                        break;
                    }

                    string[] splitString = material.shader.name.Split('/');
                    string checkString = splitString[splitString.GetUpperBound(0)];

                    if (checkString.IndexOf(UBER_SHADER_NAME) != 0)
                    {
                        // ウバーではないのでシェーダーをいじらせない
                        break;
                    }

                    UpdateMaterialFloat(material, "_MatCapPower", matCapPower, time);
                    break;
                }

            case SYSFUNCID.ENEMY_SET_MATPRO_FASTRIM:
                {
                    float rf = Pop() / 255f;
                    float gf = Pop() / 255f;
                    float bf = Pop() / 255f;
                    float time = Pop() / 100f;
                    string materialName = GetConstString(Pop());

                    if (string.IsNullOrEmpty(materialName))
                    {
                        break;
                    }
                    Material material = GetSharedMaterial(materialName);
                    if (material == null)
                    {
                        break;
                    }

                    string[] splitString = material.shader.name.Split('/');
                    string checkString = splitString[splitString.GetUpperBound(0)];

                    if (checkString.IndexOf(UBER_SHADER_NAME) != 0)
                    {
                        // ウバーではないのでシェーダーをいじらせない
                        break;
                    }

                    UpdateMaterialColor(material, "_RimColor", new Color(bf, gf, rf), time);
                    break;
                }

            case SYSFUNCID.ENEMY_SET_MATPRO_FLASH:
                {

                    // The flash speed also arrives in hundredths and tweens over the same time as
                    // the flash colour.
                    float rate = Pop() / 100f;
                    float r = Pop() / 255f;
                    float g = Pop() / 255f;
                    float b = Pop() / 255f;
                    float time = Pop() / 100f;
                    string materialName = GetConstString(Pop());

                    if (string.IsNullOrEmpty(materialName))
                    {
                        break;
                    }
                    Material material = GetSharedMaterial(materialName);
                    if (material == null)
                    {
                        break;
                    }

                    string[] splitString = material.shader.name.Split('/');
                    string checkString = splitString[splitString.GetUpperBound(0)];

                    if (checkString.IndexOf(UBER_SHADER_NAME) != 0)
                    {
                        // ウバーではないのでシェーダーをいじらせない
                        break;
                    }

                    UpdateMaterialColor(material, "_FlashColor", new Color(b, g, r, 1.0f), time);
                    UpdateMaterialFloat(material, "_FlashSpeed", rate, time);
                    break;
                }

            case SYSFUNCID.ENEMY_OTHERENEMYSTUNSTATUS:
                int stunEnemyIndex = Pop();
                Enemy[] enemies = EL_Singleton<EnemyManager>.I.GetRaidEnemys();

                // An index at or past the list end pushes -1; otherwise 1 for stunned and 0 for
                // not.
                if (enemies.Length <= stunEnemyIndex)
                {
                    Push(-1);
                    break;
                }

                Push(enemies[stunEnemyIndex].IsRaidEnemyStun() ? 1 : 0);
                break;

            case SYSFUNCID.ENEMY_GET_OTHERENEMY_DEADSTATE:
                int enemyDeadStatusIndex = Pop();
                Enemy[] enemyListforDeadStateCheck = EL_Singleton<EnemyManager>.I.GetRaidEnemys();

                // -1 for an index out of range, else 1 when that enemy's death has finished.
                if (enemyListforDeadStateCheck.Length <= enemyDeadStatusIndex)
                {
                    Push(-1);
                    break;
                }

                Push(enemyListforDeadStateCheck[enemyDeadStatusIndex].IsRaidEnemyDeadFinished() ? 1 : 0);
                break;

            case SYSFUNCID.ENEMY_GET_OTHERENEMY_HP:
                int enemyIndex2 = Pop();
                Enemy[] enemies2 = EL_Singleton<EnemyManager>.I.GetRaidEnemys();

                // An index out of range pushes 0 HP.
                if (enemies2.Length <= enemyIndex2)
                {
                    Push(0);
                    break;
                }

                int enemyHP = enemies2[enemyIndex2].GetHP();
                Push(enemyHP);
                break;


            case SYSFUNCID.ENEMY_GET_OTHERENEMY_GLOBALPARAM:
                int globalparamIndex = Pop();
                int targetEnemyIndex = Pop();
                Enemy[] enemies3 = EL_Singleton<EnemyManager>.I.GetRaidEnemys();

                // -1 when the enemy index or the global slot is out of range, or when that enemy
                // has no globals.
                if (enemies3.Length <= targetEnemyIndex)
                {
                    Push(-1);
                    break;
                }

                int[] currentGValArray = enemies3[targetEnemyIndex].RaidEnemyCtrl.ListupCurrentGlobalVariable();

                if (currentGValArray == null || currentGValArray.Length <= globalparamIndex)
                {
                    Push(-1);
                    break;
                }
                Push(currentGValArray[globalparamIndex]);
                break;

            case SYSFUNCID.ENEMY_GET_PREEMPTIVE_ATTACK_FLAG:
                int preemptiveAttackInt = m_parentEnemy.GetEnemyPreemptiveAttackFlag();
                Push(preemptiveAttackInt);
                break;

            case SYSFUNCID.ENEMY_DEACTIVATE_OTHERENEMY:
                float destroyDelay = Pop() / RaidBattleConstants.BATTLE_TARGET_FPS;
                int enemyDestroyIndex = Pop();
                Enemy[] enemyToDestroy = EL_Singleton<EnemyManager>.I.GetRaidEnemys();
                // Invalid indexes are ignored; a valid one is force-killed after the frame delay
                // converted to seconds.
                if (enemyDestroyIndex < 0 || enemyToDestroy.Length <= enemyDestroyIndex)
                {
                    break;
                }
                StartCoroutine(Utils.WaitForSecondsCallback(destroyDelay, delegate()
                {
                    enemyToDestroy[enemyDestroyIndex].RaidForceKill();
                }));
                break;

            case SYSFUNCID.ENEMY_ATTACH_ENEMY_OBJECT:
                // Pops the child name, the other enemy's index and this enemy's locator; an empty
                // child name attaches that enemy's whole body.
                string attachedObjName = GetConstString(Pop());
                int attachEnemyIndex = Pop();
                string targetLocatorName = GetConstString(Pop());

                Enemy[] enemiesForAttachment = EL_Singleton<EnemyManager>.I.GetRaidEnemys();
                if (attachEnemyIndex < 0 || enemiesForAttachment.Length <= attachEnemyIndex)
                {
                    break;
                }
                Enemy enemy = enemiesForAttachment[attachEnemyIndex];
                if (enemy.RaidEnemyCtrl == null)
                {
                    break;
                }
                GameObject attachmentTarget = enemy.RaidEnemyCtrl.gameObject;
                if (string.IsNullOrEmpty(attachedObjName) == false)
                {
                    attachmentTarget = GameObjectExtension.FindChildWithAll(attachmentTarget, attachedObjName, true);
                }
                if (attachmentTarget == null)
                {
                    break;
                }
                // The found object then follows this enemy's locator every update.
                AddAttachedObject(targetLocatorName, attachmentTarget);
                break;

            case SYSFUNCID.ENEMY_SET_STUNMAGNIFICATION:
                int stunMagnification = Pop();
                m_parentEnemy.StunMagnification = stunMagnification;
                break;

            case SYSFUNCID.ENEMY_SET_ANSWER_DAMAGE_LOCATOR_SPECIFIC_QUIZ:
                string damageLocatorName = GetConstString(Pop());
                int quizType = Pop();
                // An empty locator name restores the default damage-ball target.
                if (string.IsNullOrEmpty(damageLocatorName))
                {
                    m_parentEnemy.RaidEnemyCtrl.ResetDamageBallTargetPositionSpecificQuizType();
                    break;
                }
                m_parentEnemy.RaidEnemyCtrl.SetDamageBallTargetPositionSpecificQuizType(quizType, damageLocatorName);
                break;


            case SYSFUNCID.ENEMY_ADD_DAMAGE_SELF:
                int eneAttr = Pop();
                int delayFrames = Pop();
                int baseDamages = Pop();
                if (m_parentEnemy != null && m_parentEnemy.RaidEnemyCtrl != null)
                {
                    // Frames become seconds before the delayed self-damage coroutine starts.
                    float delaySec = delayFrames / RaidBattleConstants.BATTLE_TARGET_FPS;
                    m_parentEnemy.RaidEnemyCtrl.AddDamageSelfFromAI(delaySec, baseDamages, eneAttr);
                }
                break;
                
            #region SystemUIRelated

            case SYSFUNCID.UI_SHOW_TOPINFO:
                float destroyTime1 = Pop();
                string skillName1 = GetConstString(Pop());

                if (string.IsNullOrEmpty(skillName1))
                {
                    break;
                }

                GameObject skillEffect1 = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/RaidBattle/RaidSkillName"));
                RaidSkillName skillName4 = skillEffect1.GetComponent<RaidSkillName>();
                skillName4.transform.parent = EL_Singleton<QuizManager>.GetInstance().GetRaidUIRoot();
                skillName4.transform.localPosition = new Vector3(0f, 258f, 0f);
                skillName4.SetText(skillName1);

                // Shown for 1 s unless a positive frame count is given, which becomes seconds.
                float destroyTimeSec = 1f;
                if (destroyTime1 > 0)
                {
                    destroyTimeSec = destroyTime1 / RaidBattleConstants.BATTLE_TARGET_FPS;
                }
                Destroy(skillEffect1, destroyTimeSec);
                break;
            case SYSFUNCID.UI_SHOW_NPCWINDOW:
                float offsetHeight = Pop();
                float offsetWidth = Pop();
                float delayTime1 = Pop();
                float waitTime1 = Pop();
                int fontSize = Pop();
                string skillName = GetConstString(Pop());

               
                if (string.IsNullOrEmpty(skillName))
                {
                    break;
                }


                // The window is parented to the raid UI root and animated with frame delays
                // converted to seconds.
                GameObject chatOb = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/RaidBattle/RaidBattleNpcWindow"));

                RaidBattleNpcWindow barNpc = chatOb.GetComponent<RaidBattleNpcWindow>();
                barNpc.transform.parent = EL_Singleton<QuizManager>.GetInstance().GetRaidUIRoot();

                RaidBattleNpcWindow.SetupParam param = new RaidBattleNpcWindow.SetupParam();
                
                param.delayTime = delayTime1 / RaidBattleConstants.BATTLE_TARGET_FPS;
                param.waitTime = waitTime1 / RaidBattleConstants.BATTLE_TARGET_FPS;
                param.text = skillName;

                // コンポーネントのOffsetは要素を上に上げた場合マイナス値により座標が下がる
                param.offsetX = offsetWidth;
                param.offsetY = offsetHeight;

                param.fontSize = fontSize;

                barNpc.StartAnimation(param);

                break;

            case SYSFUNCID.UI_SHOW_CHANGEABLE_NPCWINDOW:
               {
                    // 告知ウインドウ(キャラを別のものに差し替え可能)
                    float view_offsetHeight = Pop();
                    float view_offsetWidth = Pop();
                    float view_delayTime = Pop();
                    float view_waitTime = Pop();
                    int view_fontSize = Pop();
                    string view_prefabName = GetConstString(Pop());
                    string view_text = GetConstString(Pop());

                    if (string.IsNullOrEmpty(view_text))
                    {
                        break;
                    }

                    GameObject view_object = null;
                    RaidBattleNpcWindow view_window = null;

                    bool hasPrefabAsset = false;
                    // A named prefab from the extra assets gets a window component added and set
                    // up; otherwise the standard window is used with its character hidden.
                    if (string.IsNullOrEmpty(view_prefabName)==false 
                        && EL_Singleton<GameManager>.GetInstance().ResourceHolderExtraAssetDict != null)
                    {
                        ResourceHolder resourceHolder = null;
                        EL_Singleton<GameManager>.GetInstance().ResourceHolderExtraAssetDict.TryGetValue(view_prefabName, out resourceHolder);
                        if (resourceHolder != null)
                        {
                            view_object = (GameObject)GameObject.Instantiate(resourceHolder.Resource);
                            if (view_object != null)
                            {
                                view_window = view_object.AddComponent<RaidBattleNpcWindow>();
                                view_window.Setup();
                                hasPrefabAsset = true;
                            }
                        }
                    }

                    if (hasPrefabAsset==false)
                    {
                        view_object = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/RaidBattle/RaidBattleNpcWindow"));
                        view_window = view_object.GetComponent<RaidBattleNpcWindow>();
                        view_window.SetActiveChara(false);
                    }

                    if (view_window != null)
                    {
                        view_window.transform.parent = EL_Singleton<QuizManager>.GetInstance().GetRaidUIRoot();

                        RaidBattleNpcWindow.SetupParam view_param = new RaidBattleNpcWindow.SetupParam();

                        view_param.delayTime = view_delayTime / RaidBattleConstants.BATTLE_TARGET_FPS;
                        view_param.waitTime = view_waitTime / RaidBattleConstants.BATTLE_TARGET_FPS;
                        view_param.text = view_text;

                        // コンポーネントのOffsetは要素を上に上げた場合マイナス値により座標が下がる
                        view_param.offsetX = view_offsetWidth;
                        view_param.offsetY = view_offsetHeight;

                        view_param.fontSize = view_fontSize;

                        view_window.StartAnimation(view_param);
                    }
                    break;
                }

            #endregion

            #region BattleField

            case SYSFUNCID.BTF_CHANGE:
                int battleFieldIndex = Pop();
                BattleField changeBattleField = EL_Singleton<BattleField>.GetInstance();
                if (changeBattleField == null)
                {
                    break;
                }
                if (changeBattleField.RaidMapManager == null)
                {
                    break;
                }
                // Indexes the map manager rejects are ignored.
                if (changeBattleField.RaidMapManager.IsValidIndex(battleFieldIndex) == false)
                {
                    break;
                }
                changeBattleField.ChangeRaidBattleField(battleFieldIndex);
                break;

            case SYSFUNCID.BTF_GET_CURRENT_BATTLEMAP:
                // Pushes -1 when no battle field or map manager exists.
                int currentMapIndex = -1;
                BattleField currentBattleField = EL_Singleton<BattleField>.GetInstance();
                if (currentBattleField != null && currentBattleField.RaidMapManager != null)
                {
                    currentMapIndex = currentBattleField.RaidMapManager.CurrentIndex;
                }
                Push(currentMapIndex);
                break;

            #endregion

            #region Effect

            case SYSFUNCID.EFFECT_ANGRY:
                CreateAngryEffect();
                break;
            case SYSFUNCID.EFFECT_DELETE:
                string loopEffectName = GetConstString(Pop());
                // Removes a looping effect by the name taken from the string table.
                DeleteLoopEffect(loopEffectName, false);
                break;
            case SYSFUNCID.EFFECT_SET_DEATH_ANIMATION_RATE:
                float rateParam5 = Pop();
                float rateParam4 = Pop();
                float rateParam3 = Pop();
                float rateParam2 = Pop();
                // The first value arrives in hundredths and the other four are passed unscaled;
                // the death coroutine uses the result.
                float rateParam1 = Pop() / 100f;
                animRateEffect = new AnimationRateEffect(rateParam1, rateParam2, rateParam3, rateParam4, rateParam5);
                break;
            case SYSFUNCID.EFFECT_CREATE_UNIQUE_EFFECT:
                int loopExternallyFlag = Pop();
                int effLoopFlag = Pop();
                int linkFlag = Pop();
                float delayTimeSec = (float)Pop() / RaidBattleConstants.BATTLE_TARGET_FPS;
                string uniqueLocatorName = GetConstString(Pop());
                string uniqueParamName = GetConstString(Pop());
                // An empty effect or locator name skips the effect.
                if (string.IsNullOrEmpty(uniqueParamName) || string.IsNullOrEmpty(uniqueLocatorName))
                {
                    break;
                }
                CreateUniqueEffectFromAI(delayTimeSec, uniqueParamName, uniqueLocatorName, linkFlag, effLoopFlag, loopExternallyFlag);
                break;
            #endregion

            #region Player

            case SYSFUNCID.PLAYER_CHECK_USED_SPSKILL:
                int skillId = Pop();
                List<int> usedSkillIds = m_parentEnemy.GetTurnUsedSkill();
                Push(usedSkillIds.Contains(skillId) ? 1 : 0);
                break;
            case SYSFUNCID.PLAYER_CHECK_USED_SPSKILL_ONESHOT:
                int skillId2 = Pop();
                HashSet<int> usedSkillIdsOneShot = m_parentEnemy.GetTurnUsedSkillOneShot();

                // チェック後削除
                
                bool chkRes = usedSkillIdsOneShot.Contains(skillId2);
                Push(chkRes ? 1 : 0);
                if (chkRes)
                {
                    usedSkillIdsOneShot.Remove(skillId2);
                }

                break;
            case SYSFUNCID.PLAYER_CHECK_CHARGE_SKILL:
                int typeOfSp = Pop();
                // Pushes the lowest remaining turn among alive cards charging a skill of this
                // type, or -1 when none is found.
                int turnValue = int.MaxValue;

                List<Card> aliveCards = EL_Singleton<DeckManager>.I.GetAliveCards();

                for (int i = 0; i < aliveCards.Count; i++)
                {
                    Card card = aliveCards[i];

                    if (card == null)
                    {
                        continue;
                    }

                    Card.Buff buff = card.GetBuff(Card.BuffType.Charge);
                    if (buff == null)
                    {
                        continue;
                    }

                    SkillData skillData = EL_Singleton<DeckManager>.GetInstance().SearchSkillData(null, card.param.chargeSkillId, -1L);
                    if (skillData == null)
                    {
                        continue;
                    }

                    if (skillData.type != typeOfSp)
                    {
                        continue;
                    }
                    turnValue = Mathf.Min(turnValue, buff.turn);

                }
                if (turnValue == int.MaxValue)
                {
                    turnValue = -1;
                }
                Push(turnValue);
                break;

            case SYSFUNCID.PLAYER_CHECK_ALIVE:
                // 1 while the party is alive, 0 after game over.
                Push(EL_Singleton<DeckManager>.GetInstance().IsGameOver() ? 0 : 1);
                break;

            case SYSFUNCID.PLAYER_CHECK_LAST_SELECT_QUIZ_GENRE:
                Push(EL_Singleton<QuizManager>.GetInstance().GetLastSelectedQuizGenre());
                break;

            case SYSFUNCID.PLAYER_CHECK_LAST_CORRECT_MEMBER_NUM:
                Push(EL_Singleton<QuizManager>.GetInstance().GetLastCorrectMemberNum());
                break;

            case SYSFUNCID.PLAYER_CHECK_MEMBER_NUM_LOWER_HP_RATIO:
                // Counts synced members, excluding logged-out ones, whose HP ratio in percent is
                // under the given value: with 50, a member at 0.4 counts because 40 < 50.
                int hpRatio = Pop();
                int calcRatio = 0;
                if (EL_Singleton<RaidManager>.IsValid())
                {
                    List<RaidMemberAttackFinishData> attackedMemberDataList = EL_Singleton<RaidManager>.I.AttackFinishSyncList;
                    int attackedListCount = attackedMemberDataList.Count;
                    for (int i = 0; i < attackedListCount; i++)
                    {
                        RaidMemberAttackFinishData afData = attackedMemberDataList[i];
                        if (afData == null)
                        {
                            continue;
                        }
                        RaidManager.RaidMemberCtrlData memCtrlData = EL_Singleton<RaidManager>.I.SearchMemberDataByID(afData.FromID);
                        if (memCtrlData == null)
                        {
                            continue;
                        }
                        if (memCtrlData.isLogout == true)
                        {
                            continue;
                        }
                        float allHpRatio = afData.allHpRatio;
                        if ((allHpRatio * 100f) < hpRatio)
                        {
                            calcRatio += 1;
                        }
                    }
                }
                Push(calcRatio);
                break;
            case SYSFUNCID.PLAYER_CHECK_CARD_NUM_DEAD:
                // Adds up dead cards reported by members who are neither logged out nor fully
                // dead.
                int calcDeadMemNum = 0;
                if (EL_Singleton<RaidManager>.IsValid())
                {
                    List<RaidMemberAttackFinishData> attackedMemberDataList = EL_Singleton<RaidManager>.I.AttackFinishSyncList;
                    int attackedListCount = attackedMemberDataList.Count;
                    for (int i = 0; i < attackedListCount; i++)
                    {
                        RaidMemberAttackFinishData afData = attackedMemberDataList[i];
                        if (afData == null)
                        {
                            continue;
                        }
                        RaidManager.RaidMemberCtrlData memCtrlData = EL_Singleton<RaidManager>.I.SearchMemberDataByID(afData.FromID);
                        if (memCtrlData == null)
                        {
                            continue;
                        }
                        if (memCtrlData.isLogout == true)
                        {
                            continue;
                        }
                        if (memCtrlData.isDied == true)
                        {
                            continue;
                        }
                        int deadCardNumOnly = afData.deadCardNum;
                        calcDeadMemNum += deadCardNumOnly;
                    }
                }
                Push(calcDeadMemNum);
                break;

            #endregion

            case SYSFUNCID.GLOBAL_WAIT:
                int playerWaitFrame = Pop();
                // Waits the given frames converted to seconds, pausing the whole script.
                float playerWaitSec = playerWaitFrame / RaidBattleConstants.BATTLE_TARGET_FPS;
                yield return new WaitForSeconds(playerWaitSec);
                break;

            case SYSFUNCID.CAMERA_SET_MOTION_NAME:
                string playerCameraMotionName = GetConstString(Pop());
                BTLCAMERA_MOTIONID playerCameraMotionID = (BTLCAMERA_MOTIONID)Pop();
                if (string.IsNullOrEmpty(playerCameraMotionName))
                {
                    break;
                }
                // Empty names and IDs outside None..Max leave the camera mapping unchanged.
                if (playerCameraMotionID == BTLCAMERA_MOTIONID.None ||
                    playerCameraMotionID >= BTLCAMERA_MOTIONID.Max)
                {
                    break;
                }
                CameraController playerCamera = EL_Singleton<QuizManager>.I.GetRaidCameraController();
                playerCamera.RegisterExternalAnimationName(playerCameraMotionID, playerCameraMotionName);

                break;

            #region Sound

            case SYSFUNCID.BGM_PLAY:
                int bgmId = Pop();
                SoundManager soundMan = EL_Singleton<SoundManager>.GetInstance();
                if (soundMan != null)
                {
                    soundMan.PlayBgm((SoundManager.BGM)bgmId);
                }
                break;
            case SYSFUNCID.BGM_STOP:
                int bgmDelayFrames = Pop();
                SoundManager soundMan1 = EL_Singleton<SoundManager>.GetInstance();
                if (soundMan1 == null)
                {
                    break;
                }
                float currentBGMVolume = soundMan1.GetBGMVolume();
                // Zero or less stops at once; otherwise the volume is tweened to zero over the
                // delay, the music stops, and after one frame-length the old volume is restored so
                // later music plays at the previous level.
                if (bgmDelayFrames <= 0)
                {
                    soundMan1.StopBGM();
                }
                else
                {
                    float delaySec = bgmDelayFrames / RaidBattleConstants.BATTLE_TARGET_FPS;
                    iTween.ValueTo(this.gameObject, iTween.Hash("from", currentBGMVolume, "to", 0.0f, "time", delaySec,
                                                                 "onupdatetarget", this.gameObject, "onupdate", "OnUpdateBgmVolume"));
                    yield return new WaitForSeconds(delaySec);
                    soundMan1.StopBGM();
                    yield return new WaitForSeconds(1f / RaidBattleConstants.BATTLE_TARGET_FPS);
                    soundMan1.SetBGMVolumeDirect(currentBGMVolume);
                }
                break;
            case SYSFUNCID.BGM_PLAY_WITH_INTRO:
                // The intro seek arrives in milliseconds: 1500 becomes 1.5 s.
                float seek = Pop() / 1000f;
                int loopBgmEnumInt = Pop();
                int introBgmEnumInt = Pop();
                SoundManager soundMan2 = EL_Singleton<SoundManager>.GetInstance();
                if (soundMan2 != null)
                {
                    soundMan2.PlayBGMwithIntro((SoundManager.BGM)introBgmEnumInt,
                                               (SoundManager.BGM)loopBgmEnumInt,
                                               seek, 0f, 1f, null, 0);
                }
                break;
            case SYSFUNCID.BGM_PLAY_SE:
                int loopFlag = Pop();
                int seIntervalSec = Pop();
                SoundManager.SE soundSE = (SoundManager.SE)Pop();

                bool isPlaySe = true;
                // With loopFlag 1 the sound is skipped while it is already playing; a negative
                // interval plays it plainly.
                if (loopFlag == 1 && EL_Singleton<SoundManager>.I.IsPlayingSE(soundSE))
                {
                    isPlaySe = false;
                }

                if (isPlaySe)
                {
                    if (seIntervalSec < 0)
                    {
                        EL_Singleton<SoundManager>.GetInstance().PlaySE(soundSE);
                    }
                    else
                    {
                        EL_Singleton<SoundManager>.GetInstance().PlaySE(soundSE, seIntervalSec);
                    }
                }
                break;

            #endregion

            #region QTE_ChangeChara

            case SYSFUNCID.QUIZ_CHGCHARA_SET_PARAM_CORRECT:
                // The change-chara correct and incorrect parameters are written here and read by
                // the RequestAction methods during the QTE.
                m_camSpAtkCorrectMotionName = GetConstString(Pop());
                m_spAtkCorrectMotionName = GetConstString(Pop());
                m_spAtkPlayerAttackDamageFrame = Pop();
                m_spAtkPlayerAttackDamageValue = Pop();
                break;

            case SYSFUNCID.QUIZ_CHGCHARA_SET_PARAM_INCORRECT:
                m_camSpAtkIncorrectMotionName = GetConstString(Pop());
                m_spAtkIncorrectMotionName = GetConstString(Pop());
                m_spAtkEnemyAttackDamageFrame = Pop();
                m_spAtkEnemyAttackDamageValue = Pop();
                break;

            case SYSFUNCID.QUIZ_CHGCHARA_SET_PARAM_INCORRECT_SINGLETARGET:
                m_spAtkEnemyAttackDamageValue = Pop();
                // The next incorrect answer will hit one random card with fixed damage that
                // ignores guard.
                m_isSpAtkRandomDamage = true;
                break;

            case SYSFUNCID.QUIZ_BRAINANSWER_IS_HKT:
                m_quizBrainAnswerIsHkt = (Pop() == 1) ? true : false;
                break;

            case SYSFUNCID.QUIZ_SET_QTEANSWER_LOOP_ANIMTION:
                m_camSpAtkQuizLoopMotion = GetConstString(Pop());
                m_spAtkQuizLoopMotion = GetConstString(Pop());
                break;

            case SYSFUNCID.QUIZ_CHGCHARA_START:
                m_camSpAtkStartMotionName = GetConstString(Pop());
                m_spAtkStartMotionName = GetConstString(Pop());

                int correctNum = Pop();
                // Percent to ratio: 150 becomes 1.5; the delay is frames converted to seconds.
                float playerAllDamageRatio = Pop() * 0.01f;
                float delaySecondsForChangeChara = Pop() / RaidBattleConstants.BATTLE_TARGET_FPS;

                ArrayList coopChgCharaList = EL_Singleton<GameManager>.I.GetCoopQuizDataList();
                // ERROR is pushed without starting the quiz when the list is missing or empty,
                // when the index is past its end, or on a resumed run.
                if (coopChgCharaList == null || coopChgCharaList.Count <= 0)
                {
                    Push((int)RaidQuizChangeChara.RESULT.ERROR);
                    break;
                }

                if (m_quizChangeCharaIndex >= coopChgCharaList.Count)
                {
                    // 参照先が不正
                    Push((int)RaidQuizChangeChara.RESULT.ERROR);
                    break;
                }

                // 最後の判定
                if (isResumed)
                {
                    Push((int)RaidQuizChangeChara.RESULT.ERROR);
                    break;
                }

                m_parentEnemy.SetState(Enemy.State.Skill);

                EnemyManager enemyMgr1 = EL_Singleton<EnemyManager>.GetInstance();

                // この処理中にQTEが走る可能性が存在しており、何も特別な操作を行っていなかったためQTE中にEmoが出る現象が起こるバグに対応
                if (enemyMgr1.IsPreemptiveAttack())
                {
                    RaidBattleUI ui = (RaidBattleUI) EL_Singleton<QuizManager>.I .GetRaidBattleUI();
                    if (ui != null)
                    {
                        ui.ForceCloseEmo();
                    }
                }

                var changeCharaObj = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/RaidBattle/Quiz/RaidQuizChangeChara"));
                RaidQuizChangeChara changeChara = changeCharaObj.GetComponent<RaidQuizChangeChara>();
                // The quiz prefab runs on its own; the script waits for it, advances the shared
                // quiz index, destroys it, and pushes its result.
                changeChara.RequestMain(m_parentEnemy, enemyMgr1.GetraidEnemyIgnoreIndex(enemyIndex), delaySecondsForChangeChara, playerAllDamageRatio, correctNum, m_quizChangeCharaIndex,m_isChangeBgmPitch,m_isValidPostEffect,m_isEnableAfterQteIdleMotion);

                while (changeChara.IsRequestEnd == false)
                {
                    yield return new WaitForEndOfFrame();
                }

                RaidQuizChangeChara.RESULT resultChgChara = changeChara.GetQuizResult();
                IncrementQuizChangeCharaIndex();

                UnityEngine.Object.Destroy(changeCharaObj);

                m_parentEnemy.SetState(Enemy.State.Idle);
                Push((int)resultChgChara);
                break;

            case SYSFUNCID.QUIZ_CHGCHARA_NUM_QUESTION:
                ArrayList remainQuizList = EL_Singleton<GameManager>.I.GetCoopQuizDataList();
                if (remainQuizList == null)
                {
                    Push(0);
                    break;
                }
                // Remaining questions are the list count minus those used, never below 0.
                int remainQuizNum = remainQuizList.Count - m_quizChangeCharaIndex;
                if (remainQuizNum < 0)
                {
                    remainQuizNum = 0;
                }
                Push(remainQuizNum);
                break;


            #endregion

            #region QTE_MultiAnswer

            // Same flow as the change-chara quiz, using the multi-answer list and index.
            case SYSFUNCID.QUIZ_MULTIANSWER_START:
                m_camSpAtkStartMotionName = GetConstString(Pop());
                m_spAtkStartMotionName = GetConstString(Pop());
                
                int correctNumQuestion = Pop();
                float playerAllDamageRatioMulti = Pop() * 0.01f;
                float delaySecondsForMulti = Pop() / RaidBattleConstants.BATTLE_TARGET_FPS;

                ArrayList coopMultiAnsList = EL_Singleton<GameManager>.I.GetCoopMultiQuizDataList();
                if (coopMultiAnsList == null || coopMultiAnsList.Count <= 0)
                {
                    Push((int)RaidQuizMultiAnswer.RESULT.ERROR);
                    break;
                }

                if (m_quizMultiAnswerIndex >= coopMultiAnsList.Count)
                {
                    // 参照先が不正
                    Push((int)RaidQuizMultiAnswer.RESULT.ERROR);
                    break;
                }

                // 最後の判定。
                if (isResumed)
                {
                    Push((int)RaidQuizMultiAnswer.RESULT.ERROR);
                    break;
                }

                m_parentEnemy.SetState(Enemy.State.Skill);
                
                EnemyManager enemyMgr2 = EL_Singleton<EnemyManager>.GetInstance();
                // この処理中にQTEが走る可能性が存在しており、何も特別な操作を行っていなかったためQTE中にEmoが出る現象が起こるバグに対応
                if (enemyMgr2.IsPreemptiveAttack())
                {
                    RaidBattleUI ui = (RaidBattleUI) EL_Singleton<QuizManager>.I.GetRaidBattleUI();
                    if (ui != null)
                    {
                        ui.ForceCloseEmo();
                    }
                }

                var multiChangeCharaObj = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/RaidBattle/Quiz/RaidQuizMultiAnswer"));
                RaidQuizMultiAnswer multiChangeChara = multiChangeCharaObj.GetComponent<RaidQuizMultiAnswer>();
                multiChangeChara.RequestMain(m_parentEnemy, enemyMgr2.GetraidEnemyIgnoreIndex(enemyIndex),
                                   delaySecondsForMulti, playerAllDamageRatioMulti,
                                   correctNumQuestion, m_quizMultiAnswerIndex, m_isChangeBgmPitch, m_isValidPostEffect, m_isEnableAfterQteIdleMotion);

                while (multiChangeChara.IsRequestEnd == false)
                {
                    yield return new WaitForEndOfFrame();
                }

                RaidQuizMultiAnswer.RESULT resultMultiAns = multiChangeChara.GetQuizResult();
                IncrementQuizMultiAnswerIndex();

                UnityEngine.Object.Destroy(multiChangeCharaObj);

                m_parentEnemy.SetState(Enemy.State.Idle);
                Push((int)resultMultiAns);
                break;

            #endregion
                
            #region QTE_Other

            case SYSFUNCID.QTE_OTHER_ENEMY_SET_START:
                string otherEStartMotion = GetConstString(Pop());
                int otherEIndex = Pop();
                Enemy[] ens = EL_Singleton<EnemyManager>.GetInstance().GetRaidEnemys();
                // The parameters go to the living enemy whose enemyIndex matches; dead enemies are
                // skipped.
                foreach (Enemy e in ens)
                {
                    if (e.IsRaidEnemyDead())
                    {
                        continue;
                    }
                    RaidEnemy re = e.RaidEnemyCtrl;
                    if (re != null)
                    {
                        if (re.enemyIndex == otherEIndex)
                        {
                            re.SetSpAttackStartParam(otherEStartMotion);
                        }
                    }
                }
                break;
            case SYSFUNCID.QTE_OTHER_ENEMY_SET_PARAM_CORRECT:
                string caMotion = GetConstString(Pop());
                float cdFrame = Pop();
                int cDamage = Pop();
                int caEIndex = Pop();
                Enemy[] ecors = EL_Singleton<EnemyManager>.GetInstance().GetRaidEnemys();
                foreach (Enemy e in ecors)
                {
                    if (e.IsRaidEnemyDead())
                    {
                        continue;
                    }
                    RaidEnemy re = e.RaidEnemyCtrl;
                    if (re != null)
                    {
                        if (re.enemyIndex == caEIndex)
                        {
                            re.SetSpAttackCorrectParam(caMotion, cdFrame, cDamage);
                        }
                    }
                }
                break;
            case SYSFUNCID.QTE_OTHER_ENEMY_SET_PARAM_INCORRECT:
                string iaMotion = GetConstString(Pop());
                float idFrame = Pop();
                int iDamage = Pop();
                int iaEIndex = Pop();
                Enemy[] eincors = EL_Singleton<EnemyManager>.GetInstance().GetRaidEnemys();
                foreach (Enemy e in eincors)
                {
                    if (e.IsRaidEnemyDead())
                    {
                        continue;
                    }
                    RaidEnemy re = e.RaidEnemyCtrl;
                    if (re != null)
                    {
                        if (re.enemyIndex == iaEIndex)
                        {
                            re.SetSpAttackIncorrectParam(iaMotion, idFrame, iDamage);
                        }
                    }
                }
                break;

            #endregion


            #region QTE_Brain

            // Six tuning values are popped and passed on in a different order; unlike the other
            // quiz starts, this call pushes no result on any path.
            case SYSFUNCID.QUIZ_BRAINANSWER_START:
                m_camSpAtkStartMotionName = GetConstString(Pop());
                m_spAtkStartMotionName = GetConstString(Pop());
                m_spAttackBrainDamagePerCombo = Pop();
                int brainParamA = Pop();
                int brainParamB = Pop();
                int brainParamC = Pop();
                int brainParamD = Pop();
                int brainParamE = Pop();
                int brainParamF = Pop();
                float playerAllDamageRatioForBrain = Pop() * 0.01f;
                float delaySecondsForBrain = Pop() / RaidBattleConstants.BATTLE_TARGET_FPS;

                ArrayList coopBrainQuizList = EL_Singleton<GameManager>.I.GetCoopBrainQuizDataList();
                // No quiz data or a resumed run ends the call with nothing pushed and the enemy
                // state unchanged.
                if (coopBrainQuizList == null || coopBrainQuizList.Count <= 0)
                {
                    break;
                }

                // いざというとき用の保険
                if (isResumed)
                {
                    break;
                }

                m_parentEnemy.SetState(Enemy.State.Skill);

                EnemyManager enemyMgr3 = EL_Singleton<EnemyManager>.GetInstance();

                // この処理中にQTEが走る可能性が存在しており、何も特別な操作を行っていなかったためQTE中にEmoが出る現象が起こるバグに対応
                if (enemyMgr3.IsPreemptiveAttack())
                {
                    RaidBattleUI ui = (RaidBattleUI) EL_Singleton<QuizManager>.I.GetRaidBattleUI();
                    if (ui != null)
                    {
                        ui.ForceCloseEmo();
                    }
                }

                GameObject quizBrainQTEObject = (GameObject)Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/RaidBattle/Quiz/RaidQuizQTEBrain"));
                RaidQuizQTEBrain quizBrainQTE = quizBrainQTEObject.GetComponent<RaidQuizQTEBrain>();
                quizBrainQTE.RequestMain(m_parentEnemy, enemyMgr3.GetraidEnemyIgnoreIndex(enemyIndex),
                                   delaySecondsForBrain, playerAllDamageRatioForBrain, brainParamF, brainParamE,
                                   m_isChangeBgmPitch, m_isValidPostEffect, m_isEnableAfterQteIdleMotion,
                                   brainParamB, brainParamA, brainParamD, brainParamC);

                while (quizBrainQTE.IsRequestEnd == false)
                {
                    yield return new WaitForEndOfFrame();
                }

                Destroy(quizBrainQTEObject);

                m_parentEnemy.SetState(Enemy.State.Idle);

                break;

            #endregion

            #region QTE_YesNo

            // Same shape as the brain start; the yes/no prefab gets 0 for one of its parameters,
            // and no result is pushed.
            case SYSFUNCID.QUIZ_YESNOANSWER_START:
                m_camSpAtkStartMotionName = GetConstString(Pop());
                m_spAtkStartMotionName = GetConstString(Pop());
                int yesNoParamA = Pop();
                int yesNoParamB = Pop();
                int yesNoParamC = Pop();
                int yesNoParamD = Pop();
                int yesNoParamE = Pop();
                float playerAllDamageRatioForYesNo = Pop() * 0.01f;
                float delaySecondsForYesNo = Pop() / RaidBattleConstants.BATTLE_TARGET_FPS;

                ArrayList yesNoQuizList = EL_Singleton<GameManager>.I.GetCoopYesNoQuizDataList();
                if (yesNoQuizList == null || yesNoQuizList.Count <= 0)
                {
                    break;
                }

                // いざというとき用の保険
                if (isResumed)
                {
                    break;
                }

                m_parentEnemy.SetState(Enemy.State.Skill);

                EnemyManager enemyMgr4 = EL_Singleton<EnemyManager>.GetInstance();

                // この処理中にQTEが走る可能性が存在しており、何も特別な操作を行っていなかったためQTE中にEmoが出る現象が起こるバグに対応
                if (enemyMgr4.IsPreemptiveAttack())
                {
                    RaidBattleUI ui = (RaidBattleUI) EL_Singleton<QuizManager>.I.GetRaidBattleUI();
                    if (ui != null)
                    {
                        ui.ForceCloseEmo();
                    }
                }

                GameObject quizYesNoQTEObject = (GameObject)Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/RaidBattle/Quiz/RaidQuizQTEYesNo"));
                RaidQuizQTEYesNo quizYesNoQTE = quizYesNoQTEObject.GetComponent<RaidQuizQTEYesNo>();
                quizYesNoQTE.RequestMain(m_parentEnemy, enemyMgr4.GetraidEnemyIgnoreIndex(enemyIndex),
                                   delaySecondsForYesNo, playerAllDamageRatioForYesNo, yesNoParamE, 
                                   0,
                                   m_isChangeBgmPitch, m_isValidPostEffect, m_isEnableAfterQteIdleMotion,
                                   yesNoParamB, yesNoParamA, yesNoParamD, yesNoParamC);

                while (quizYesNoQTE.IsRequestEnd == false)
                {
                    yield return new WaitForEndOfFrame();
                }

                Destroy(quizYesNoQTEObject);

                m_parentEnemy.SetState(Enemy.State.Idle);
                break;

            case SYSFUNCID.QUIZ_YESNOANSWER_SETUP:
                // Enemy clip names come off first, then the camera names, in Ext, Sub, Def order.
                m_spAttackIdleExtLoopMotionName = GetConstString(Pop());
                m_spAttackIdleSubLoopMotionName = GetConstString(Pop());
                m_spAttackIdleDefLoopMotionName = GetConstString(Pop());
                m_camSpAttackIdleExtLoopMotionName = GetConstString(Pop());
                m_camSpAttackIdleSubLoopMotionName = GetConstString(Pop());
                m_camSpAttackIdleDefLoopMotionName = GetConstString(Pop());
                break;

            case SYSFUNCID.QUIZ_YESNOANSWER_CORRECT_SETUP:
                m_spAttackExtCorrectMotionName = GetConstString(Pop());
                m_spAttackSubCorrectMotionName = GetConstString(Pop());
                m_spAttackDefCorrectMotionName = GetConstString(Pop());
                m_camSpAttackExtCorrectMotionName = GetConstString(Pop());
                m_camSpAttackSubCorrectMotionName = GetConstString(Pop());
                m_camSpAttackDefCorrectMotionName = GetConstString(Pop());

                // Damage values come off before the frame delays, each in big, middle, small
                // order.
                m_spAttackYesNoBigDamage = Pop();
                m_spAttackYesNoMiddleDamage = Pop();
                m_spAttackYesNoSmallDamage = Pop();

                m_spAtkEnemyAttackBigDamageFrame = Pop();
                m_spAtkEnemyAttackMiddleDamageFrame = Pop();
                m_spAtkEnemyAttackSmallDamageFrame = Pop();
                break;

            #endregion
                
            #region QTE_Memory

            case SYSFUNCID.QUIZ_MEMORY_START:
                m_memoryIncorrectCameraMotionName = GetConstString(Pop());
                m_memoryIncorrectMotionName = GetConstString(Pop());
                m_camSpAtkStartMotionName = GetConstString(Pop());
                m_spAtkStartMotionName = GetConstString(Pop());

                int memoryQuestionTime = Pop();
                int memoryDamageRatio = Pop();
                int memoryDelay = Pop();

                m_parentEnemy.SetState(Enemy.State.Skill);

                // Without data added by QUIZ_MEMORY_ADD the quiz is not started; the state returns
                // to Idle and ERROR is pushed.
                if (m_memoryQuizDataList == null)
                {
                    m_parentEnemy.SetState(Enemy.State.Idle);
                    Push((int)RaidQuizQTEMemory.RESULT.ERROR);
                    break;
                }

                EnemyManager enemyMgr = EL_Singleton<EnemyManager>.GetInstance();

                // この処理中にQTEが走る可能性が存在しており、何も特別な操作を行っていなかったためQTE中にEmoが出る現象が起こるバグに対応
                if (enemyMgr.IsPreemptiveAttack())
                {
                    RaidBattleUI ui = (RaidBattleUI) EL_Singleton<QuizManager>.I.GetRaidBattleUI();
                    if (ui != null)
                    {
                        ui.ForceCloseEmo();
                    }
                }

                GameObject quizMemoryObject = (GameObject)Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/RaidBattle/Quiz/RaidQuizQTEMemory"));
                RaidQuizQTEMemory quizMemory = quizMemoryObject.GetComponent<RaidQuizQTEMemory>();
                // Delay and question time are passed as the raw popped values.
                quizMemory.RequestMain(m_parentEnemy, 
					 enemyMgr.GetraidEnemyIgnoreIndex(enemyIndex),
                     memoryDelay, memoryQuestionTime, m_memoryQuizDataList,
					 m_isChangeBgmPitch, m_isValidPostEffect, m_isEnableAfterQteIdleMotion, memoryDamageRatio);

                while (quizMemory.IsRequestEnd == false)
                {
                    yield return new WaitForEndOfFrame();
                }

                RaidQuizQTEBase.RESULT memoryResult = quizMemory.GetQuizResult();

                Destroy(quizMemoryObject);

                // All memory quiz lists are released after the quiz, so the script must add its
                // data again before the next memory quiz.
                m_memoryQuizDataList.Clear();
                m_memoryQuizDataList = null;
                m_memoryCorrectConnectinDataList.Clear();
                m_memoryCorrectConnectinDataList = null;
                m_memoryEnemyLoopAnimList.Clear();
                m_memoryEnemyLoopAnimList = null;
                m_memoryCameraLoopAnimList.Clear();
                m_memoryCameraLoopAnimList = null;

                m_parentEnemy.SetState(Enemy.State.Idle);
                Push((int)memoryResult);
                break;

            case SYSFUNCID.QUIZ_MEMORY_ADD:
                string memQ = GetConstString(Pop());
                int memV = Pop();
                int memInc = Pop();
                int memCor = Pop();
                int memid = Pop();
                int memcod = Pop();
                int memlen = Pop();
                int memans = Pop();
                var quizData = new RaidQuizQTEMemory.MemoryQuizData();
                // Interval and display times arrive in milliseconds: 800 becomes 0.8 s.
                quizData.intervalTime = (float)memid / 1000f;
                quizData.displayTime = (float)memcod / 1000f;
                quizData.length = memlen;
                quizData.quizTime = memans;
                quizData.incorrectPoint = memInc;
                quizData.correctPoint = memCor;
                quizData.quizText = memQ;
                quizData.effectDamageValue = memV;
                if (m_memoryQuizDataList == null)
                {
                    m_memoryQuizDataList = new List<RaidQuizQTEMemory.MemoryQuizData>();
                }
                m_memoryQuizDataList.Add(quizData);
                break;

            case SYSFUNCID.QUIZ_MEMORY_LOOP_MOTION_ADD:
                // Camera and enemy loop names are appended to separate lists only when non-empty,
                // so the two lists can differ in length.
                string memEcammoi = GetConstString(Pop());
                if (string.IsNullOrEmpty(memEcammoi) == false)
                {
                    if (m_memoryCameraLoopAnimList  == null)
                    {
                        m_memoryCameraLoopAnimList = new List<string>(4);
                    }
                    m_memoryCameraLoopAnimList.Add(memEcammoi);
                }
                string memEmotion = GetConstString(Pop());
                if (string.IsNullOrEmpty(memEmotion) == false)
                {
                    if (m_memoryEnemyLoopAnimList == null)
                    {
                        m_memoryEnemyLoopAnimList = new List<string>(4);
                    }
                    m_memoryEnemyLoopAnimList.Add(memEmotion);
                }
                break;

            case SYSFUNCID.QUIZ_MEMORY_CORRECT_CONNECT_LOOP_MOTION:
                int curConnect = Pop();
                int damageFrame = Pop();
                string memCamera = GetConstString(Pop());
                string memMotion = GetConstString(Pop());
                int memBasisLoopMotionNum = Pop();
                // Branches without a clip name are dropped.
                if (string.IsNullOrEmpty(memMotion) == false)
                {
                    if (m_memoryCorrectConnectinDataList == null)
                    {
                        m_memoryCorrectConnectinDataList = new List<MemoryCorrectConnectionData>(4);
                    }
                    MemoryCorrectConnectionData data = new MemoryCorrectConnectionData();
                    data.loopIndex = memBasisLoopMotionNum;
                    data.nextLoopIndex = curConnect;
                    data.correctMotionName = memMotion;
                    data.correctCameraName = memCamera;
                    data.effectDamageFrame = damageFrame;
                    m_memoryCorrectConnectinDataList.Add(data);
                }
                break;

            #endregion

            #region Quiz

            case SYSFUNCID.QUIZ_HIDE_ANSWERWINDOW_RESULTMOTION:
                // Flags arrive as 1 for true and any other value for false.
                m_isHideAnswerWindowResultMotion = (Pop() == 1) ? true : false;
                break;

            case SYSFUNCID.QUIZ_HIDE_DECK_AFTER_QTE:
                m_isHideDeckAfterQte = (Pop() == 1) ? true : false;
                break;

            case SYSFUNCID.QUIZ_OVERRIDE_SPOT_PICTURE_PANEL:
                int memoryRaidEffVersion = Pop();
                int startQuizAnswerIndex = Pop();
                if (EL_Singleton<QuizManager>.IsValid() == false)
                {
                    break;
                }
                QuizManager spotQuizMan = EL_Singleton<QuizManager>.I;

                ArrayList spotPictureList = EL_Singleton<GameManager>.I.GetCoopSpotPictureQuizDataList();
                if (spotPictureList == null || spotPictureList.Count == 0)
                {
                    break;
                }

                int spotPictureQuizCount = spotPictureList.Count;

                Dictionary<int, List<int>> usedQuizInfo = spotQuizMan.GetUsedOverrideSpotPictureQuizAnswerIndexList();
                List<int> idxList = new List<int>();

                // Candidates are quizzes with no used-answer record; with no used map or all
                // quizzes used, every quiz becomes a candidate.
                for (int i = 0; i < spotPictureQuizCount; ++i)
                {
                    if (usedQuizInfo != null && !usedQuizInfo.ContainsKey(i))
                    {
                        idxList.Add(i);
                    }
                }

                // もし使用済み問題が全ての状態だったら
                if (idxList.Count == 0)
                {
                    // idx再作成、全問題から抽選し直す。
                    for (int i = 0; i < spotPictureQuizCount; ++i)
                    {
                        idxList.Add(i);
                    }
                }

                // 決定
                UnityEngine.Random.seed = m_randomSeed;
                int quizIndex = UnityEngine.Random.Range(0, idxList.Count);
                m_randomSeed += 1;

                int selectedIndex = idxList[quizIndex];
                QuizData selectedQuiz = (QuizData)spotPictureList[selectedIndex];

                // Only non-empty answer slots are counted, so the answer index stays within filled
                // answers.
                int answerCountOfQuiz = 0;
                int answerLength = selectedQuiz.answer.Length;
                for (int i = 0; i < answerLength; ++i)
                {
                    if (string.IsNullOrEmpty(selectedQuiz.answer[i]))
                    {
                        continue;
                    }
                    answerCountOfQuiz += 1;
                }

                List<int> ansIndexList = new List<int>();
                List<int> targetAnsIndex = null;

                if (usedQuizInfo != null && usedQuizInfo.ContainsKey(selectedIndex))
                {
                    targetAnsIndex = usedQuizInfo[selectedIndex];
                }

                // Answers already used for the chosen quiz are excluded; if none remain, or the
                // quiz has no record, all counted answers are candidates again.
                if (targetAnsIndex != null)
                {
                    for (int i = 0; i < answerCountOfQuiz; ++i)
                    {
                        if (!targetAnsIndex.Contains(i))
                        {
                            ansIndexList.Add(i);
                        }
                    }
                }

                // もし使用済み問題が全ての状態だったら
                if (ansIndexList.Count == 0)
                {
                    // idx再作成、全問題から抽選し直す。
                    for (int i = 0; i < answerCountOfQuiz; ++i)
                    {
                        ansIndexList.Add(i);
                    }
                }

                // 決定
                int ansIndex = UnityEngine.Random.Range(0, ansIndexList.Count);

                spotQuizMan.SetNextQuizCoopOverrideInfo((int)QUIZ_GENRE.COOP_SPOT_PICTURE, selectedIndex, ansIndexList[ansIndex], startQuizAnswerIndex, memoryRaidEffVersion);

                // 他のキャラのAIに使わせた時にインデックスがシンクロするように使用する乱数を増やす
                m_randomSeed += 1;

                break;

            case SYSFUNCID.QUIZ_CHGCHARA_SETUP_EFFECT:
                // The effect flag is popped before the pitch flag, so the script pushes pitch
                // first.
                m_isValidPostEffect = (Pop() == 1) ? true : false;
                m_isChangeBgmPitch =  (Pop() == 1) ? true : false;
                break;

            case SYSFUNCID.QUIZ_ENABLEQTEAFTIDLE:
                m_isEnableAfterQteIdleMotion = (Pop() == 1) ? true : false;
                break;

            #endregion Quiz

            #region OneQuestOneResult

            case SYSFUNCID.CHANGE_GAME_OVER:
                QuizManager quizManagerCGO = EL_Singleton<QuizManager>.GetInstance();
                if ( quizManagerCGO != null )
                {
                    // The quiz manager ends the raid as game over.
                    quizManagerCGO.ChangeGameOverForceAtRaid();
                }
          
                break;

            #endregion OneQuestOneResult

            #region SupportPlayer

            #region Recover
            case SYSFUNCID.SUPPORT_PLAYER_RECOVER:
                // サポートプレイヤー
                int supportPlayerRecoverDelay = Pop();
                int supportPlayerRecoverHpRate = Pop();
                // The support actions are skipped after game over; otherwise they wait the frame
                // delay, then heal, revive, revive with guard, or add combo chain.
                if (EL_Singleton<DeckManager>.IsValid() && EL_Singleton<DeckManager>.I.IsGameOver())
                {
                    break;
                }
                yield return new WaitForSeconds(supportPlayerRecoverDelay / RaidBattleConstants.BATTLE_TARGET_FPS);
                if (EL_Singleton<DeckManager>.IsValid())
                {
                    // Fixed type value passed to the deck.
                    int supportRecoverType = 31;
                    EL_Singleton<DeckManager>.I.RecoverParty(1, supportPlayerRecoverHpRate/*回復値*/ , supportRecoverType, true);
                }
                break;
            #endregion

            #region Resserect
            case SYSFUNCID.SUPPORT_PLAYER_RESURRECTION:
                // サポートプレイヤー
                int supportMemberResurrectionDelay = Pop();
                int supportTargetCount = Pop();
                int supportResserectHpRate = Pop();
                if (EL_Singleton<DeckManager>.IsValid() && EL_Singleton<DeckManager>.I.IsGameOver())
                {
                    break;
                }
                yield return new WaitForSeconds(supportMemberResurrectionDelay / RaidBattleConstants.BATTLE_TARGET_FPS);
                if (EL_Singleton<DeckManager>.IsValid())
                {
                    int supportMemResurrectionTiming = 31;
                    EL_Singleton<DeckManager>.GetInstance().ResurrectionWithRecoverHp(
                         supportMemResurrectionTiming,
                         1,
                         supportResserectHpRate,
                         supportTargetCount,
                         null
                    );
                }
                break;
            #endregion

            #region Resserect + Guard
            case SYSFUNCID.SUPPORT_PLAYER_RESURRECTION_GUARD:
                // サポートプレイヤー
                int supportMemRevDelay = Pop();
                int supportMemRevType = Pop();
                int supportMemRevGuardColor = Pop();
                int supportMemRevGuardAlpha = Pop();
                int supportMemRevGuardTargetCount = Pop();
                int supportMemRevHpRate = Pop();
                if (EL_Singleton<DeckManager>.IsValid() && EL_Singleton<DeckManager>.I.IsGameOver())
                {
                    break;
                }
                yield return new WaitForSeconds(supportMemRevDelay / RaidBattleConstants.BATTLE_TARGET_FPS);
                if (EL_Singleton<DeckManager>.IsValid())
                {
                    int supportMemRevDirectType = 31;
                    EL_Singleton<DeckManager>.GetInstance().ResurrectionAndGuardWithRecoverHp(
                         supportMemRevDirectType,
                         1,
                         supportMemRevHpRate,
                         supportMemRevGuardTargetCount,
                         supportMemRevGuardAlpha,
                         supportMemRevGuardColor,
                         supportMemRevType
                    );
                }
                break;
            #endregion

            
            #region Combo
            case SYSFUNCID.SUPPORT_PLAYER_ADD_CHAIN:
                // サポートプレイヤー
                int supportRevMultiDelay = Pop();
                int supportRevMultiComboNum = Pop();                                
                if (EL_Singleton<DeckManager>.IsValid() && EL_Singleton<DeckManager>.I.IsGameOver())
                {
                    break;
                }
                yield return new WaitForSeconds(supportRevMultiDelay / RaidBattleConstants.BATTLE_TARGET_FPS);
                BattleUI btui = EL_Singleton<GameManager>.I.GetBattleUI();
                if (btui != null)
                {
                    btui.RequestEffectAddChain(supportRevMultiComboNum);
                }
                break;
            #endregion

            #endregion

            #region System

            case SYSFUNCID.LOGS:
                // The argument is discarded.
                Pop();
                break;

            case SYSFUNCID.RANDOM:
                int randomMax = Pop();
                // Random.Range with ints excludes the maximum: min 0 and max 3 give 0, 1 or 2.
                // Reseeding then advancing m_randomSeed gives a fixed sequence of draws for a
                // given starting seed.
                int randomMin = Pop();
                UnityEngine.Random.seed = m_randomSeed;
                m_randomSeed += 1;
                int randomValue = UnityEngine.Random.Range(randomMin, randomMax);
                Push(randomValue);
                break;

            case SYSFUNCID.MENU_SHOW_TEXT:
                string wordText = GetConstString(Pop());
                if (string.IsNullOrEmpty(wordText))
                {
                    break;
                }
                // The word window is shown under the GUI root for 1 s while the script waits, then
                // destroyed.
                GameObject wordWindowObj = (GameObject)GameObject.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/RaidBattle/RaidCharaWordWindow"));
                RaidCharaWordWindow wordWindow = wordWindowObj.GetComponent<RaidCharaWordWindow>();
                wordWindow.Initialize(wordText);
                EX2D_GUIController guiController = EL_Singleton<EX2D_GUIController>.GetInstance();
                Transform guiTrans = guiController.transform;
                Transform wordTrans = wordWindowObj.transform;
                wordTrans.parent = guiTrans;
                wordTrans.localScale = Vector3.one;
                wordTrans.localPosition = Vector3.zero;
                yield return new WaitForSeconds(1f);
                UnityEngine.Object.Destroy(wordWindowObj);
                break;

            #endregion

            default:
                break;
        }
    }

    /// <summary>
    /// Called by name from the iTween ValueTo in the BGM_STOP fade with each intermediate volume.
    /// </summary>
    private void OnUpdateBgmVolume(float value)
    {
        SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
        if(soundManager!=null) {
            soundManager.SetBGMVolumeDirect(value);
        }
    }

    /// <summary>
    /// Turns absolute hit frames into gaps: "10,25,40" gives 10, 15, 15. Empty items are skipped
    /// and a non-number throws in int.Parse.
    /// </summary>
    private void PrepareMultiAttackStartFrameList(string attackStartFrameText)
    {
        m_multiAttackStartFrameList.Clear();
        if (!string.IsNullOrEmpty(attackStartFrameText))
        {
            List<int> temp = new List<int>();
            string[] startFrames = attackStartFrameText.Split(',');
            foreach (string frame in startFrames)
            {
                if (!string.IsNullOrEmpty(frame))
                {
                    temp.Add(int.Parse(frame));
                }
            }

            m_multiAttackStartFrameList.AddRange(temp);

            // temp keeps the absolute values, so each gap is taken from the original previous
            // frame rather than an already-converted one.
            for (int i = 1; i < m_multiAttackStartFrameList.Count; ++i)
            {
                m_multiAttackStartFrameList[i] -= temp[i - 1];
            }
        }
    }

    /// <summary>
    /// Runs one gambit for the parent enemy and returns its picked characters, or null when nothing
    /// was picked.
    /// </summary>
    private Character[] MakeTargetListByCondition(GambitData.Target target, GambitData.Conditions condition, int numTarget, string prioritySkillTypeList)
    {
        GambitData data = new GambitData();
        data.target = target;
        data.condition = condition;
        data.targetNum = numTarget;
        data.prioritySpSkillType = prioritySkillTypeList;
        data.action = GambitData.Actions.Max;

        // The count-limited action is used only with a positive count and an HP max/min condition;
        // all other cases keep the Max action.
        if (numTarget > 0)
        {
            if (condition == GambitData.Conditions.HP_Max_Value ||
                condition == GambitData.Conditions.HP_Min_Value)
            {
                data.action = GambitData.Actions.AttackNumTarget;
            }
        }

        EnemyAI.Gambit gambit = new EnemyAI.Gambit(data);
        EnemyAI.Gambit.Result result = gambit.Exec(m_parentEnemy, null, false);

        Character[] targetList = null;

        if (result != null)
        {
            List<Character> pickupCharacterList = result.pickupCharacterList;
            if (pickupCharacterList != null && pickupCharacterList.Count > 0)
            {
                targetList = pickupCharacterList.ToArray();
            }
        }

        return targetList;
    }

    /// <summary>
    /// フレームの値は1/30秒換算であることに注意すること
    /// </summary>
    private void ResetParameter()
    {
        // Every run starts from default attack clip, camera and timing, and reloads the turn and
        // the seed from the parent and EnemyManager.
        m_attackStartFrame = INVALID_SINGLEATTACK_FRAME;
        m_multiAttackStartFrameList.Clear();
        m_attackAnimationName = null;
        m_cameraAnimationName = null;
        m_attackTurn = m_parentEnemy.GetAttackTurn();
        m_randomSeed = EL_Singleton<EnemyManager>.GetInstance().GetRandomSeed();
    }

    public bool IsResumed()
    {
        return m_isResumed;
    }

    private void SetAttackAnimationName(string name)
    {
        m_attackAnimationName = name;
    }

    private void SetCameraAnimationName(string name)
    {
        m_cameraAnimationName = name;
    }

    private void SetAttackStartFrame(float attackStartFrame)
    {
        m_attackStartFrame = attackStartFrame;
    }

    public float GetAttackStartFrame()
    {
        return m_attackStartFrame;
    }

    private void SetMultiAttackStartFrameList(List<int> list)
    {
        m_multiAttackStartFrameList = list;
    }

    public List<int> GetMultiAttackStartFrameList()
    {
        return m_multiAttackStartFrameList;
    }

    private void SetAttackTurn(int turn)
    {
        m_attackTurn = turn;
    }

    public int GetAttackTurn()
    {
        return m_attackTurn;
    }

    private int AIScriptVersion
    {
        get
        {
            // Version 1 when no script is loaded.
            return (m_aiScriptData == null) ? 1 : m_aiScriptData.VersionID;
        }
    }

    protected override void ResetIdleAnimationName()
    {
        // During a skill counter on a stunned enemy the idle clip name is kept, so the stun loop
        // is not replaced by the default idle.
        if (IsSkillCounterAttackWithStun() == true)
        {
            return;
        }

        base.ResetIdleAnimationName();
    }

    public bool IsSkillCounterAttack()
    {
        if (m_aiScriptData == null)
        {
            return false;
        }

        int addrSkillCounter = m_aiScriptData.BaseAddrSkillCounter;
        if (addrSkillCounter <= 0)
        {
            return false;
        }

        // True only while the current run entered at the skill counter address.
        return addrSkillCounter == m_currentEntryPoint;
    }

    public bool IsSkillCounterAttackWithStun()
    {
        return IsSkillCounterAttack() && m_parentEnemy.IsRaidEnemyStun();
    }

    /// <summary>
    /// Spawns a visual for some self buffs after SetupBuff; PowerUp also updates the parent's
    /// power-up data.
    /// </summary>
    private IEnumerator PostActionSelfBuff(Enemy.BuffType buffType ,int value,int valueType,int attr,int turn,
                                                int value2,int value3,int value4,int value5,int value6)
    {
        Dictionary<string , ResourceHolder > extraAssetDict =  EL_Singleton<GameManager>.GetInstance().ResourceHolderExtraAssetDict ;
        switch (buffType)
        {
            case Enemy.BuffType.AttrWeaken:
                if (extraAssetDict != null)
                {
                    ResourceHolder resource = null;
                    // Missing extra assets skip the visual without error.
                    extraAssetDict.TryGetValue("EF_RaidEnemy_AttrWeaken_Self_lgzvllhd", out resource);
                    if (resource != null)
                    {
                        GameObject weakenEffect = (GameObject)GameObject.Instantiate(resource.Resource);
                        if (weakenEffect != null)
                        {
                            Vector3 target = m_parentEnemy.transform.position;
                            // The effect is shifted toward the centre by a tenth of the enemy's x:
                            // at x = 20 the offset is -2, giving x = 18.
                            float offset = -(m_parentEnemy.transform.position.x / 10f);
                            weakenEffect.transform.position = new Vector3(target.x + offset, target.y, target.z);
                            Utils.AttachNotifyObject(weakenEffect, m_parentEnemy.gameObject, false);
                        }
                    }
                }
                break;

            case Enemy.BuffType.PowerUp:
                if (extraAssetDict != null)
                {
                    ResourceHolder resource = null;
                    extraAssetDict.TryGetValue("EF_RaidEnemy_PowerUp_3D_etgyfops", out resource);
                    if (resource != null)
                    {
                        GameObject effectPowerUp = (GameObject)GameObject.Instantiate(resource.Resource);
                        if (effectPowerUp != null)
                        {
                            Transform trs = effectPowerUp.transform;

                            // The power-up effect is parented to the enemy and held for 1 s before
                            // the stats update.
                            trs.parent = m_parentEnemy.transform;
                            trs.localPosition = Vector3.zero;
                            Utils.AttachNotifyObject(effectPowerUp, m_parentEnemy.gameObject, false);

                            yield return new WaitForSeconds( 1f );
                        }
                    }
                }
                // The power-up value and buff parameters are applied even when no effect asset was
                // found.
                m_parentEnemy.UpdatePowerUpSkill(value);
                m_parentEnemy.ApplyBuffParam(false);
                break;
        }
    }
   
    #endregion AIScript
}
