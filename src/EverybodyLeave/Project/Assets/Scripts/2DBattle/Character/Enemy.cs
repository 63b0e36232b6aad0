/*
 * Holds the shared constants, serialized display objects and per-enemy battle state of an enemy
 * character. It also provides helpers that choose between two parallel sets of HP-background,
 * HP-gauge, turn-count and dead-recover sprites, depending on whether EnemyManager reports the
 * extension-reinforcement layout. Setters write both sets; getters and the activation methods
 * decide which set is visible. Raid battles drive a stun gauge: AddStunValue fills it, AddStunTime
 * counts stunned turns until the stun-end animation plays, and OnFinishStunEndAnimation resets the
 * gauge and damage rate. Force-kill and die requests clear manual targeting by enemy id and move
 * the enemy into a raid finish state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// 敵キャラクタの基準クラス.
public partial class Enemy : Character
{
	public const string LABEL_INVOKE_COUNTER_ATTACK   = "ENEMY_SKILL_AttackCountering";
	public const string LABEL_INVOKE_COUNTER_SKILL    = "ENEMY_SKILL_SkillCountering";
	public const string LABEL_INVOKE_COUNTER_ATTACK_MULTI = "ENEMY_SKILL_AttackCounteringMulti";

	private const string OVERKILL_LABEL_TARGET = "OVERKILL_LABEL_TARGET";
	private const string KILLREWARD_LABEL_TARGET = "KILLREWARD_LABEL_TARGET";
		
	public const int SKILLVOICE_SPEAK_RATIO = 30;
	public const int SKILLVOICE_SPEAK_MIN_PERIOD = 3;

	private static readonly string EVENT_HAGAN4_HAGAN_PANIC_LABEL_TARGET = "EVENT_HAGAN4_HAGAN_PANIC_LABEL_TARGET";

	protected const float EFFECT_POS_Z = -3f;

	protected readonly Vector3 HP_DEFAULT_SCALE = new Vector3(0.0135f, 0.0135f, 1.0f);
	
	private readonly Vector3 BUFF_ICON_POS = new Vector3(0.75f, 1.1f, -0.2f);
	private readonly Vector3 BUFF_TURN_FONT_POS = new Vector3(-1f, -12f, -0.1f);
	private readonly Vector2 BUFF_TURN_FONT_SCALE = new Vector2(0.5f, 0.5f);

	private readonly Vector3 ESCAPE_BUFF_TURN_FONT_POS = new Vector3(4.5f, -13.5f, -0.1f);
	private readonly Vector3 ESCAPE_COUNTDOWN_TURN_FONT_POS = new Vector3(0.82f, 0.9f, -0.25f);
	private readonly Vector3 ESCAPE_COUNTDOWN_TURN_FONT_SCALE = new Vector3(0.02f, 0.02f, 1f);

	private readonly Vector3 PREDATION_BUFF_ICON_POS = new Vector3(0.75f, 1.2f, -0.2f);
	private readonly Vector3 PREDATION_BUFF_FONT_POS = new Vector3(0f, -11f, -0.1f);
	private readonly Vector2 PREDATION_BUFF_FONT_SCALE = new Vector2(0.4f, 0.5f);

	/// <summary>
	/// Normal-attack sound table with five rows. Each row holds three variants in size order: index
	/// 0 is the small sound, 1 the middle or plain one, and 2 the big one.
	/// </summary>
	private static SoundManager.SE[,] kNomalAttackSEArray = {
		{SoundManager.SE.Atk_F_Small, SoundManager.SE.Atk_F, SoundManager.SE.Atk_F_Big},
		{SoundManager.SE.Atk_W_Small, SoundManager.SE.Atk_W, SoundManager.SE.Atk_W_Big},
		{SoundManager.SE.Atk_T_Small, SoundManager.SE.Atk_T, SoundManager.SE.Atk_T_Big},
		{SoundManager.SE.Atk_D_Small, SoundManager.SE.Atk_D_Middle, SoundManager.SE.Atk_D_Big},
		{SoundManager.SE.Atk_L_Small, SoundManager.SE.Atk_L_Middle, SoundManager.SE.Atk_L_Big},
	};
	
	public GameObject EnemyCard;
	public GameObject BuffIconRoot;
	//敵キャラクタの画像をレジェンドレジェンド専用のテクスチャに変える為の親
	public GameObject LegendEnemyCard;

	// シェーダ切り替え用
	private Shader m_defaultShader = null;
	private Material m_currentMaterial;
	private Transform m_changeAttrIconTrans;
	public Material CurrentMaterial { get { return m_currentMaterial; } }
	public Transform ChangeAttrIconTrans { get { return m_changeAttrIconTrans; } }
	//モデル用
	public GameObject EnemyCverBase;

	// HP表示用
	[SerializeField]
	protected GameObject HpBG;
	[SerializeField]
	protected GameObject HpGauge;
	public GameObject SubHpGauge;
	
	private static readonly string[] HP_GAUGE_SPRITE_NAMES = new string[]
	{
		"enemy_hpgauge_r",
		"enemy_hpgauge_or",
		"enemy_hpgauge_y",
		"enemy_hpgauge",
	};

	/// <summary>
	/// Passing true returns the background that should be visible for the current layout, and
	/// passing false returns the other one. In the extension layout, true gives m_fiveEnemyHpBg and
	/// false gives HpBG. Outside it the mapping is reversed. SetHpBGActive relies on this pairing
	/// to show one background and hide the other.
	/// </summary>
	public GameObject GetHpBGObject(bool isActiveObj = true)
	{
		GameObject object_obj = null;
		if (EnemyManager.I.IsExtensionEnemy())
		{
			object_obj = (isActiveObj == true) ? m_fiveEnemyHpBg : HpBG;
		}
		else
		{
			object_obj = (isActiveObj == true) ? HpBG : m_fiveEnemyHpBg;
		}

		return object_obj;
	}
	/// <summary>
	/// This setter and the three after it write the same value to both backgrounds. Whichever one
	/// GetHpBGObject later makes visible is therefore already configured, even if the layout
	/// changes between calls.
	/// </summary>
	private void SetHpBGRenderCamera(Camera camera)
	{
		m_fiveEnemyHpBg.GetComponent<exSpriteBorder>().renderCamera = camera;
		HpBG.GetComponent<exSprite>().renderCamera = camera;
	}
	private void SetHpBGPosition(Vector3 pos)
	{
		m_fiveEnemyHpBg.transform.localPosition = pos;
		HpBG.transform.localPosition = pos;
	}
	private void SetHpBGScale(Vector3 scale)
	{
		m_fiveEnemyHpBg.transform.localScale = scale;
		HpBG.transform.localScale = scale;
	}
	private void SetHpBGRotation(Quaternion rotate)
	{
		m_fiveEnemyHpBg.transform.rotation = rotate;
		HpBG.transform.rotation = rotate;
	}
	public void SetHpBGActive(bool flag)
	{
		// Showing is skipped entirely in defender and single 3D battles, so neither background
		// changes state there. Hiding has no such condition and turns off both backgrounds.
		if (flag == true)
		{
			//防衛戦とシングル３D通常ステージ時は追加体力無し
			if (GameManager.I.IsDefender() == false &&
				GameManager.I.IsSingle3dBattle() == false)
			{
				GetHpBGObject(true).SetActive(flag);
				GetHpBGObject(false).SetActive(!flag);
			}
		}
		else
		{
			m_fiveEnemyHpBg.SetActive(flag);
			HpBG.SetActive(flag);
		}
	}
	private void SetHpGaugeShader(Shader shader)
	{
		// The sub gauge gets the shader too, although only the main gauge is swapped per layout by
		// GetHpGaugeObject.
		SubHpGauge.gameObject.renderer.material.shader = shader;
		HpGauge.gameObject.renderer.material.shader    = shader;
		m_fiveEnemyHpGauge.gameObject.renderer.material.shader = shader;
	}
	/// <summary>
	/// Only the main gauge has a five-enemy counterpart. SubHpGauge is returned by neither branch.
	/// </summary>
	private GameObject GetHpGaugeObject()
	{
		GameObject object_obj = null;
		if (EnemyManager.I.IsExtensionEnemy())
		{
			object_obj = m_fiveEnemyHpGauge;
		}
		else
		{
			object_obj = HpGauge;
		}

		return object_obj;
	}
	[SerializeField]
	exSprite m_deadRecoverBuffIcon;
	/// <summary>
	/// In the extension layout the icon is picked by the enemy's slot index. For example, index 2
	/// is below TOP_ENEMY_IDX (3) and gets the bottom icon, while index 3 gets the top one. In
	/// every other layout the single m_deadRecoverBuffIcon is used.
	/// </summary>
	private exSprite GetDeadRecoverBuffIcon()
	{
		//拡張増援の時
		if (EnemyManager.I.IsExtensionEnemy())
		{
			//増援で右か左かを判断する
			int enemyIndex = EnemyManager.I.FindEnemyIndex(this);
			if (enemyIndex < TOP_ENEMY_IDX)
			{
				//下側な場合
				return m_fiveEnemyDeadRecoverBuffIconBottom;
			}
			else
			{
				//上側な場合
				return m_fiveEnemyDeadRecoverBuffIconTop;
			}
		}
		return m_deadRecoverBuffIcon;
	}
	/// <summary>
	/// Enables at most one of the three dead-recover icons. The icon chosen by the same slot rule
	/// as GetDeadRecoverBuffIcon receives isEnabled, and the other two are forced off. A stale icon
	/// from an earlier layout therefore cannot stay visible.
	/// </summary>
	public void SetActiveDeadRecoverBuffIcon(bool isEnabled)
	{
		//拡張増援の時
		if (EnemyManager.I.IsExtensionEnemy())
		{
			m_deadRecoverBuffIcon.gameObject.SetActive(false);
			//増援で右か左かを判断する
			int enemyIndex = EnemyManager.I.FindEnemyIndex(this);
			if (enemyIndex < TOP_ENEMY_IDX)
			{
				m_fiveEnemyDeadRecoverBuffIconTop.gameObject.SetActive(false);
				//下側な場合
				m_fiveEnemyDeadRecoverBuffIconBottom.gameObject.SetActive(isEnabled);
			}
			else
			{
				//上側な場合
				m_fiveEnemyDeadRecoverBuffIconTop.gameObject.SetActive(isEnabled);
				m_fiveEnemyDeadRecoverBuffIconBottom.gameObject.SetActive(false);
			}
		}
		//ボス敵から増援最大数2体までの時
		else
		{
			m_deadRecoverBuffIcon.gameObject.SetActive(isEnabled);
			m_fiveEnemyDeadRecoverBuffIconTop.gameObject.SetActive(false);
			m_fiveEnemyDeadRecoverBuffIconBottom.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Uses the first detail-icon name of the buff type's create data, indexed by the enum's
	/// integer value. Nothing is replaced when the icon is null, the path list is null or empty, or
	/// the first name is empty. The sprite then keeps whatever it showed before.
	/// </summary>
	public void SetSpriteDeadRecoverBuffIcon(Card.BuffType type)
	{
		exSprite recoverBuffIcon = GetDeadRecoverBuffIcon();
		//アイコン
		if (recoverBuffIcon != null)
		{
			string[] paths = BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[(int)type].detailIcons;
			if (paths != null &&
				paths.Length > 0)
			{
				string spriteName = paths[0];
				if (string.IsNullOrEmpty(spriteName) == false)
				{
					Utils.ReplaceSpriteByName(recoverBuffIcon, spriteName, false, true);
				}
			}
		}
	}

	protected GameObject mahoujinEffect;
	protected GameObject cardAttackEffect;
	protected GameObject cardAttackEffectExt;
	protected GameObject damageFont;
	protected GameObject angryEffect;
	
	protected const float FLOATING_RAND_MAX_TIME = 2f;
	protected const float FLOATING_DELTA_MOVE = 0.002f;
	
	// Label用
	[SerializeField]
	protected Texture2D DefaultTexture; //<! Label用
	
	//パニック攻撃
	private const float PANIC_ATTACK_EFFECT_ANIMATION_TIME = 0.8f;
	private const float PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MIN = 0.9f;
	private const float PANNIC_ATTACK_DAMAGE_RANDOM_RATE_MAX = 1.1f;

	public const float DEFAULT_CAMSHAKE_RANGE = 0.3f;
	protected bool m_IsAlreadyChangedCards;
	protected List<GameObject> m_divCoverList = new List<GameObject>();
	protected bool m_isDeadByDeathWarrant = false;

    List<Buff> m_skipProcessBuffList = new List<Buff>();
	
	bool m_isEscapeFirstUpdateTurn = false;

	bool m_isDeadByPredation = false;
	protected const int kSpecialSkillEffect_S_to_M_BorderValue = 50;
	protected const int kSpecialSkillEffect_M_to_L_BorderValue = 100;
	
	//黄金テクスチャ用
	protected const float LOOP_ABSOLUTE_DEFENSE_TIME = 5.0f;
	protected const string PROPERTY_ABSOLUTE_DEFENSE = "_PositionY";
	private const string ABSOLUTE_DEFENSE_SHADER_PATH = "Custom/CardCharaAbsoluteDefense";
	private const string ABSOLUTE_GOLD_DEFENSE_SHADER_PATH = "Custom/CardCharaMutilColorWithAnimation";

	bool m_isAlreadySetupDeathAI = false;
	public bool IsAlreadySetupDeathAI {
		set {
			m_isAlreadySetupDeathAI = value;
		}
		get {
			return m_isAlreadySetupDeathAI;
		}
	}
	
	public const int POWERUP_ENDLESS_TURN = -1;

	private const float TIME_TIMEBOM_EXECUTE_DAMAGE = 2.0f;
	private const float TIME_TIMEBOM_EXECUTE_MOVE = 0.8f;

	/// <summary>
	/// Slot threshold for the extension layout: indices below 3 count as the bottom side, and 3 or
	/// higher as the top side.
	/// </summary>
	private const int TOP_ENEMY_IDX = 3;
	private const int ENEMY_IDX_MAX = 4;

	private const float WAIT_ESCAPE_ACT_EFFECT = 1.0f;
	private const float WAIT_ESCAPE_ICON_EFFECT = 1.0f;
	private const float WAIT_DISPLAY_SKILL_ESCAPE_TELOP = 0.5f;

	private const float TARGET_BUFF_POS_Z = -25.0f;
	
	private EndlessBattleOrb m_OrbUI = null;

	private GameObject m_enemyModel;
	private List<Buff> m_lateBuffList = new List<Buff>();
	private List<SkillArgs> m_enemySkillTurnEndActionList = new List<SkillArgs>();
	public List<SkillArgs> enemySkillTurnEndActionList {
		get { return m_enemySkillTurnEndActionList; }
	}

	private System.Action<List<RaidDamageInfo>> m_ssDamageAction = null;
	private List<RaidDamageInfo> m_ssDamagedList = new List<RaidDamageInfo>();

	private bool m_isRaidEnemyDie = false;
	private System.Action<Enemy> m_raidEnemyEnd = null;
	private System.Action m_raidEnemyDieAIComplete = null;

	private bool m_isRaidEnemyDeadAction = false;
	private System.Action m_raidEnemyDeadActionEnd = null;

	private const float SHORT_DIALOG_DESTROY_TIME = 1f;
	private const float LONG_DIALOG_DESTROY_TIME = 1.5f;
		
	private int m_stunValue = 0;
	/// <summary>
	/// Gauge ceiling. AddStunValue clamps to it and GetStunRatio divides by it, so it has to stay
	/// above zero.
	/// </summary>
	private int m_maxStunValue = 9999999;
	private float m_stunningTime = 0;
	private int m_stunMagnification = 1;
	private Card m_counterTarget = null;
	/// <summary>
	/// Number of stunned turns that AddStunTime allows before ending the stun. It starts at 30
	/// because it is initialized from SKILLVOICE_SPEAK_RATIO.
	/// </summary>
	private int m_stunSpan = Enemy.SKILLVOICE_SPEAK_RATIO;
	private float m_stunDamageRate = 1.0f;
	private float m_damageRate = 1.0f;
	private bool m_isStun = false;
	private bool m_isReadyToStun = false;

	private string m_analyzeEnemyCounterText = string.Empty;

	//拡張増援用エネミーのスプライトUI
	[SerializeField]
	private GameObject m_fiveEnemyHpBg;
	[SerializeField]
	private GameObject m_fiveEnemyHpGauge;
	[SerializeField]
	private exSpriteFont m_fiveEnemyFontTurn;
	[SerializeField]
	private GameObject m_fiveEnemyTurnBG;

	//デッドリカバリー
	//上側
	[SerializeField]
	private exSprite m_fiveEnemyDeadRecoverBuffIconTop;
	//下側
	[SerializeField]
	private exSprite m_fiveEnemyDeadRecoverBuffIconBottom;

	[SerializeField]
	private exSpriteFont fontTurn;
	
	public List<Buff> buffs = new List<Buff>();
	private bool m_isNotCountDeathWarrantByTurnFirst = false;

	protected float iconTimer = 0;
	protected int iconIndex = -1;
	protected List<Buff> iconUpdateBuffList = new List<Buff>();
	public EnemyAI ai = null;
	protected List<EnemyAction> _actionList = new List<EnemyAction>();
	protected EnemyAction _currentAction = null;
	EnemyState m_enemyStateCtrl = null;
	Enemy.StateData m_enemyStateData = new StateData();
	protected List<Damage> _damageList = new List<Damage>();
	protected int _leastDamageAttr = -1;
	protected AttackType _attackType = AttackType.NORMAL;
	protected List<Card> counteredCard = new List<Card>();
	protected List<CounterAttackParams> counterTargets = new List<CounterAttackParams>();

	GameObject recover = null;
	List<GameObject> recoverFonts = new List<GameObject>();

	int m_counterCount = 0;
	bool m_waitingCounterMirror = false;
	
	GameObject m_effStateObj;
	bool m_isAttackEnd = false;
	
	bool m_IsAlwaysSSCounting = false;

	int m_preAbsoluteLayerBlockValue = 0;
	private Coroutine m_absoluteLayerBlockCoroutine = null;

	protected int aiAttackValue = 0;
	public EnemyData param;
	private int m_turnStartHP = 0; // ターン始まりのHP. ターン中のダメージを算出するためのデータ
	private int m_turnDamage = 0; // ターン中に受けたダメージ
	private List<int> m_turnUsedSkillList = new List<int>(); // ターン中に使用したスキルのリスト.
	/// <summary>
	/// Same turn data as the list above, but held as a set, so repeated uses of one skill collapse
	/// to a single entry.
	/// </summary>
	private HashSet<int> m_turnUsedSkillListOneShot = new HashSet<int>(); // ターン中に使用したスキルのリスト.
	private bool m_isAlreadyShowStrongLabel = false;
	private bool m_isAlreadyShowExtraLabel = false;

	public int m_tempValue;
	private float _counter = 0;
	public string textureName;

	[SerializeField]
	protected State state = State.Idle;
	
	protected float m_loopAbsoluteDefenseEffectTimer = 0;
	protected bool m_isAbsoluteDefense = false;	// 絶対防御時はtrue
	protected GameObject m_effectAbsoluteDefense = null;
	protected GameObject m_effectDischarge = null;
	protected GameObject m_effectAccumulateDamageBlock = null;
	protected GameObject m_effectBarrierHpGauge = null;
	protected GameObject m_effectAccumulateDamageBlockForAll = null;
	protected GameObject m_effectAbsoluteLayerBlock = null;
	protected GameObject m_effectAbsoluteLayerBlockText = null;
	private GameObject m_loopProvocationEffect = null;
	
	protected float m_floatingStartTime = -1f;

	private bool m_isDeleteChargeUp;
	
	private Vector3 defaultPos = Vector3.zero;
	protected bool isSS = false;
	
	private EffectController entryParticle = null;

	public int contractDamage = 0;
    public bool isSameAttackOk = true;

	protected CardVoiceController m_voiceController;
	protected bool m_isNeedDamageVoice = true;
	protected int m_skillNonSpeakCounter = 1;
	protected bool isDamageFontRight = false;
	private bool m_isSSNonAttrAttack = false;
	private bool m_isSetupAction = false;
	
	private bool m_isFinishShowMultiAttackCounterLabel = false;

	private System.Action m_onCompleteAttackEffectDelegate = null;
	
	/// <summary>
	/// ターゲットの場所初期化.
	/// </summary>
	private float[] targetCardX = { -0.8f, -0.4f, 0f, 0.4f, 0.8f };
	private GameObject[] targetCard = new GameObject[5];
	private int[] targetCardIndex ={ -1, -1, -1, -1, -1 };
	protected GameObject targetEffect = null;
	protected TargetColored targetColored = null;
	
	private float TIME_DEATHWARRANT_COUNT_DOWN = 0.2f;
	private float TIME_DEATHWARRANT_COMP_COUNT = 0.4f;
	private float TIME_DEATHWARRANT_MERGIN = 0.4f;
	private float TIME_DEATHWARRANT_COUNTING_COLOR_TO = 1.1f;
	private float TIME_DEATHWARRANT_COUNTING_COLOR_FROM = 1.0f;
	private float TIME_DEATHWARRANT_EXECUTE_COLOR_TO = 0.75f;
	private float TIME_DEATHWARRANT_EXECUTE_EFFECT = 2.75f;
	
	private EnSkillAEVListener m_animEventListener = null;
	private List<EnemyPassiveSkillBase> m_passiveSkillList = new List<EnemyPassiveSkillBase>();

	// 怒涛のガード
	private GameObject m_increaseGuardGaugeObj = null;
	private List<GameObject> m_increaseGuardLoopEffectList = new List<GameObject>();
	//ゲージのフラグ
	private bool m_isResetGauge = false;

	//体力上昇ループエフェクト用
	private GameObject m_effectLoopHpUp = null;
	//攻撃力上昇中ループエフェクト
	private GameObject m_effectLoopAtkUp = null;

	private List<EnemyAction> m_predationActionList = new List<EnemyAction>();
	private List<GambitData.Target> m_predationGambitTargetList = new List<GambitData.Target>();

	private IEnumerator m_resurrectionCorutine;

	/// <summary>
	/// Lazily recreates the list if it is null, then adds the buff found for the type only once.
	/// Repeated calls for the same type leave the list unchanged.
	/// </summary>
	public void AddSkipProcessBuffList(BuffType bufftype)
	{
		if (m_skipProcessBuffList == null)
		{
			m_skipProcessBuffList = new List<Buff>();
		}
		Buff buff = GetBuff(bufftype);
		if (m_skipProcessBuffList.Contains(buff))
		{
			return;
		}
		m_skipProcessBuffList.Add(buff);
	}
	public bool GetIsEscapeFirstUpdateTurn()
	{
		return m_isEscapeFirstUpdateTurn;
	}
	public bool IsDeadByPredation()
	{
		return m_isDeadByPredation;
	}

	/// <summary>
	/// Proxy to param. It reads false while param is unset, and writes are dropped in that case.
	/// </summary>
	public bool IsForceNormalAttack {
		get { return (param != null) ? param.isForceNormalAttack : false; }
		set {
			if (param == null) {
				return;
			}
			param.isForceNormalAttack = value;
		}
	}
	// 拡張増援の条件
	// 一定量削ったら次の増援に移る
	public int LockHpPersent {
		get { return (param != null) ? param.lockHpPersent : 0; }
		set {
			if (param == null) {
				return;
			}
			param.lockHpPersent = value;
		}
	}

	public bool DidRaidDeadProduct { get; set; }

	/// <summary>
	/// A true flag sets RaidFinish and deactivates both this object and the raid controller's
	/// object. IsRaidEnemyDeadFinished then reports the enemy as finished. A false flag only clears
	/// the property and shows nothing again.
	/// </summary>
	public void UpdateDidRaidDeadProduct(bool isFlag)
	{
		DidRaidDeadProduct = isFlag;
		if (isFlag)
		{
			SetState(State.RaidFinish);
			if (gameObject.activeSelf)
			{
				gameObject.SetActive(false);
			}
			if (RaidEnemyCtrl.gameObject.activeSelf)
			{
				RaidEnemyCtrl.gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// NPC variant. It keeps the object visible but disables every BoxCollider beneath it,
	/// including those on inactive children because of the true argument, so the enemy can no
	/// longer be touched.
	/// </summary>
	public void UpdateDidRaidDeadProductForNpc(bool isFlag)
	{
		DidRaidDeadProduct = isFlag;
		if (isFlag)
		{
			SetState(State.RaidNpcFinish);
			BoxCollider[] colliders = gameObject.GetComponentsInChildren<BoxCollider>(true);
			if (colliders != null)
			{
				for (int i = 0, count = colliders.Length; i < count; i++)
				{
					colliders[i].enabled = false;
				}
			}
		}
	}
	/// <summary>
	/// Zeroes HP, removes buffs and drops any manual targeting of this enemy's id before hiding it.
	/// When QuizManager is valid, the raid UI is refreshed afterwards so it reflects the
	/// now-inactive enemy. Without param, only the hide-and-refresh part runs.
	/// </summary>
	public void RaidForceKill()
	{
		if (param != null)
		{
			param.currentHp = 0;
			DestroyBuffs();
			DeckManager deckManager = DeckManager.GetInstance();
			if (deckManager != null)
			{
				deckManager.RemoveManualTargetByEnemyID(param.id);
			}
		}
		UpdateDidRaidDeadProduct(true);
		if (QuizManager.IsValid())
		{
			RaidBattleUIBase raidUI = QuizManager.I.GetRaidBattleUI();
			if (raidUI != null)
			{
				raidUI.RefreshActiveEnemyUI();
			}
		}
	}
	public void RaidForceKillForNpc()
	{
		if (param != null)
		{
			param.currentHp = 0;
			DestroyBuffs();
			DeckManager deckManager = DeckManager.GetInstance();
			if (deckManager != null)
			{
				deckManager.RemoveManualTargetByEnemyID(param.id);
			}
		}
		UpdateDidRaidDeadProductForNpc(true);
	}

	public RaidEnemy RaidEnemyCtrl { get; private set; }

	/// <summary>
	/// Resurrection counts as complete as soon as the enemy is out of the Skill state, whatever
	/// state it is in instead.
	/// </summary>
	public bool IsRaidEnemyResurrectionComplete()
	{
		if (GetState() == State.Skill)
		{
			return false;
		}
		return true;
	}
	public void ResetEnemyStatus(Status targetStatus)
	{
		// Clears only the bits in targetStatus. For example, a status holding A and B with
		// targetStatus B keeps A.
		param.status &= ~targetStatus;
	}
	public void SetSSDamageAction(System.Action<List<RaidDamageInfo>> _act)
	{
		m_ssDamageAction = _act;
	}
	/// <summary>
	/// Drops manual targeting immediately, but only stores the two callbacks and raises
	/// m_isRaidEnemyDie. Neither callback is invoked here.
	/// </summary>
	public void RequestRaidEnemyDie(System.Action aiComplete, System.Action<Enemy> _delegate)
	{
		DeckManager deckManager = DeckManager.GetInstance();
		if (deckManager != null && param != null)
		{
			deckManager.RemoveManualTargetByEnemyID(param.id);
		}
		m_raidEnemyEnd = _delegate;
		m_raidEnemyDieAIComplete = aiComplete;
		m_isRaidEnemyDie = true;
	}
	public void RequestRaidEnemyDeadAction(System.Action _delegate)
	{
		m_raidEnemyDeadActionEnd = _delegate;
		m_isRaidEnemyDeadAction = true;
	}
	public bool IsRaidEnemyDead()
	{
		// Dead either by state or by HP at or below zero, so a negative HP value also counts.
		return GetState() == State.RaidStateTop || param.currentHp <= 0;
	}
	/// <summary>
	/// Any of the two raid end states, or an inactive object, counts as finished. The inactive case
	/// covers enemies hidden by UpdateDidRaidDeadProduct.
	/// </summary>
	public bool IsRaidEnemyDeadFinished()
	{
		if (GetState() == State.RaidDead)
		{
			return true;
		}
		if (GetState() == State.RaidFinish)
		{
			return true;
		}
		if (gameObject.activeSelf == false)
		{
			return true;
		}
		return false;
	}

	public float StunTurn {
		get { return m_stunningTime; }
		set { m_stunningTime = value; }
	}
	public int StunMagnification {
		get { return m_stunMagnification; }
		set { m_stunMagnification = value; }
	}
	public Card AiCounterTarget {
		get { return m_counterTarget; }
	}
	public string AnalyzeEnemyCounterText {
		get { return m_analyzeEnemyCounterText; }
	}

	public bool IsCoop2PDieWait()
	{
		return state == State.Coop2PDeadWait;
	}
	public float GetStunRatio()
	{
		// Gauge fill clamped to 0..1. For example, 4999999 of 9999999 gives about 0.5.
		float ratio = (float)m_stunValue / (float)m_maxStunValue;
		if (ratio < 0f)
		{
			ratio = 0f;
		}
		else if (ratio > 1f)
		{
			ratio = 1f;
		}
		return ratio;
	}
	/// <summary>
	/// The added amount is scaled by m_stunMagnification first. For example, val 100 with
	/// magnification 2 adds 200. The total is then clamped to 0..max. Reaching exactly the max
	/// while not already stunned or armed sets m_isReadyToStun. Because IsRaidEnemyStun includes
	/// that flag, a full gauge arms the stun only once.
	/// </summary>
	public float AddStunValue(int val)
	{
		m_stunValue += val * m_stunMagnification;
		if (m_stunValue < 0)
		{
			m_stunValue = 0;
		}
		else if (m_stunValue > m_maxStunValue)
		{
			m_stunValue = m_maxStunValue;
		}
		if (m_stunValue == m_maxStunValue && IsRaidEnemyStun() == false)
		{
			m_isReadyToStun = true;
		}
		return GetStunRatio();
	}
	/// <summary>
	/// Reconciles the stun flags after the gauge value was overwritten, for example through
	/// UpdateStun. A stunned enemy whose gauge is no longer full is disarmed and starts the
	/// stun-end animation. A full gauge on a non-stunned enemy arms the stun.
	/// </summary>
	public void UpdateStunStateAfterSyncEnemy()
	{
		bool isStunMax = m_stunValue >= m_maxStunValue;
		if (isStunMax == false && IsRaidEnemyStun())
		{
			m_isReadyToStun = false;
			RaidEnemyCtrl.PlayStunEndAnimation(OnFinishStunEndAnimation);
			return;
		}
		if (isStunMax && IsRaidEnemyStun() == false)
		{
			m_isReadyToStun = true;
		}
	}
	/// <summary>
	/// Counts one stunned turn per call. Starting from 0, the 31st call makes 31 greater than the
	/// default span of 30. The state then switches to RaidStunFinish before the end animation
	/// starts, and later calls stop counting once OnFinishStunEndAnimation has cleared the stun
	/// flags.
	/// </summary>
	public void AddStunTime()
	{
		if (IsRaidEnemyStun())
		{
			m_stunningTime++;
			if (m_stunningTime > m_stunSpan)
			{
				SetState(State.RaidStunFinish);
				RaidEnemyCtrl.PlayStunEndAnimation(OnFinishStunEndAnimation);
			}
		}
	}
	/// <summary>
	/// Runs as the stun-end animation callback. It returns the enemy to Idle, empties the gauge and
	/// turn count, reports the finish for this enemy index, clears both stun flags and resets the
	/// damage rate to 1. If the current state data is marked isRevertFromStun, the stored
	/// damageRate is reapplied as a percentage (150 becomes 1.5) and the stored AI number is
	/// restored. Each value is reapplied only when it is not negative.
	/// </summary>
	private void OnFinishStunEndAnimation()
	{
		SetState(State.Idle);
		m_stunValue = 0;
		m_stunningTime = 0f;
		QuizManager.GetInstance().RaidEnemyStunFinish(RaidEnemyCtrl.enemyIndex);
		m_isStun = false;
		m_isReadyToStun = false;
		ChangeDamageRate(1f);
		if (m_enemyStateCtrl != null &&
			m_enemyStateCtrl.GetCurStateData() != null &&
			m_enemyStateCtrl.GetCurStateData().isRevertFromStun)
		{
			if (m_enemyStateData.damageRate >= 0)
			{
				ChangeDamageRate(m_enemyStateData.damageRate / 100f);
			}
			if (m_enemyStateData.aiNo >= 0 && ai != null)
			{
				ai.stateAINo = m_enemyStateData.aiNo;
			}
		}
	}
	public int GetMaxStun()
	{
		return m_maxStunValue;
	}
	public int GetStun()
	{
		return m_stunValue;
	}
	public void UpdateStun(int val)
	{
		m_stunValue = val;
	}
	public bool IsRaidEnemyReadyToStun()
	{
		return m_isReadyToStun;
	}
	public bool IsRaidEnemyStun()
	{
		// Unlike IsRaidEnemyStunning, this also counts an armed but not yet started stun. That
		// keeps AddStunValue from arming it twice.
		return GetState() == State.RaidStunWait || GetState() == State.RaidStun || m_isStun || m_isReadyToStun;
	}
	public bool IsRaidEnemyStunning()
	{
		return GetState() == State.RaidStunWait || GetState() == State.RaidStun || m_isStun;
	}
	public float GetDamageRate()
	{
		return m_damageRate;
	}
	/// <summary>
	/// Idle and None allow a target change in every mode. The two raid stun states allow it only in
	/// defender battles, and every other state refuses.
	/// </summary>
	public static bool CanChangeTargetState(State state)
	{
		if (state == State.Idle)
		{
			return true;
		}
		if (state == State.None)
		{
			return true;
		}
		if (GameManager.I.IsDefender() == false)
		{
			return false;
		}
		if (state == State.RaidStunWait)
		{
			return true;
		}
		if (state == State.RaidStun)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the turn font for the current layout. The font setters below write both fonts, so
	/// the hidden one stays in step with the visible one.
	/// </summary>
	public GameObject GetFontTurnObject()
	{
		GameObject object_obj = null;
		if (EnemyManager.I.IsExtensionEnemy())
		{
			object_obj = m_fiveEnemyFontTurn.gameObject;
		}
		else
		{
			object_obj = fontTurn.gameObject;
		}
		return object_obj;
	}
	private void SetFontTurnShader(Shader shader)
	{
		m_fiveEnemyFontTurn.gameObject.renderer.material.shader = shader;
		fontTurn.gameObject.renderer.material.shader = shader;
	}
	private void SetFontTurnText(string text)
	{
		m_fiveEnemyFontTurn.text = text;
		fontTurn.text = text;
	}
	private void SetFontTurnScale(Vector3 scale)
	{
		m_fiveEnemyFontTurn.transform.localScale = scale;
		fontTurn.transform.localScale = scale;
	}
	private void SetFontTurnTopColor(Color color)
	{
		m_fiveEnemyFontTurn.topColor = color;
		fontTurn.topColor = color;
	}
	private void SetFontTurnBotColor(Color color)
	{
		m_fiveEnemyFontTurn.botColor = color;
		fontTurn.botColor = color;
	}
}
