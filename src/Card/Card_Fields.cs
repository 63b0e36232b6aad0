using System;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// カードの定数・演出オブジェクト・攻撃用の変数
//-------------------------------------------------------------------
public partial class Card : Character
{
	#region 定数
	//!< カード上の演出の奥行き.
	public const float EFFECT_ROOT_POS = -10f;
	//!< 対象へ向かうバフ演出の奥行き.
	public const float TARGET_BUFF_POS_Z = -10f;
	//!< 攻撃選択時にカードを持ち上げる量(攻撃線の太さと同じ).
	public const float LINE_WIDTH = 40f;
	//!< 攻撃線の球の大きさ.
	public const float LINE_SCALE_RATE = 16f;
	//!< 召喚位置の補正.
	public const float CARD_ACTION_ADD_POS_CORRECT = 10f;
	//!< グレースケール演出の時間(被ダメージのカメラ揺れの最小幅).
	public const float GRAYSCALE_ANIMETION_TIME = 0.8f;
	//!< SE指定の接頭辞(SE用の子オブジェクト名).
	public const string SOUND_OBJECT_NAME = "SE";
	//!< キャラ画像の通常シェーダー.
	public const string CARD_CHARA_SHADER = "Unlit/Transparent Colored";
	//!< 絶対ガード演出のシェーダーのプロパティ.
	public const string PROPERTY_ABSOLULTE_GUARD_SHADER = "_GrayScale";

	//!< 攻撃線の色(属性別).
	public static readonly Color LINECOLOR_F_BEGIN = new Color(1f, 0.3f, 0.1f, 0.9f);
	public static readonly Color LINECOLOR_F_END   = new Color(1f, 0.6f, 0.2f, 0.4f);
	public static readonly Color LINECOLOR_W_BEGIN = new Color(0.1f, 0.4f, 1f, 0.9f);
	public static readonly Color LINECOLOR_W_END   = new Color(0.3f, 0.7f, 1f, 0.4f);
	public static readonly Color LINECOLOR_T_BEGIN = new Color(0.1f, 0.9f, 0.2f, 0.9f);
	public static readonly Color LINECOLOR_T_END   = new Color(0.5f, 1f, 0.5f, 0.4f);
	public static readonly Color LINECOLOR_D_BEGIN = new Color(0.6f, 0.1f, 0.9f, 0.9f);
	public static readonly Color LINECOLOR_D_END   = new Color(0.8f, 0.5f, 1f, 0.4f);
	public static readonly Color LINECOLOR_L_BEGIN = new Color(1f, 1f, 0.3f, 0.9f);
	public static readonly Color LINECOLOR_L_END   = new Color(1f, 1f, 0.7f, 0.4f);

	//!< マナプラス上限の文字色.
	public static readonly Color MANA_PLUS_LIMIT_VALE = new Color(1f, 0.85f, 0.2f, 1f);

	//!< 単属性強化: 一致したカード枚数ごとの効果倍率.
	public static readonly List<float> SINGLEATTRPOWERUP_EFFECT_VALUE_RATIO = new List<float> { 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f };

	//!< カットイン差し替え時の大きさ.
	private static readonly Vector3 CHANGE_CARD_LOCAL = new Vector3(1f, 1f, 1f);

	public readonly Vector3 BUFF_EFFECT_POS_VECTOR3 = new Vector3(0f, 0f, EFFECT_ROOT_POS);
	public readonly Color STUN_COLOR = new Color(0.5f, 0.5f, 0.5f, 1f);
	private readonly Color DEAD_COLOR = new Color(0.3f, 0.3f, 0.3f, 1f);
	#endregion

	//!< 跳ね返しの種類.
	private enum ReflectionType
	{
		Attack,
		ActionReflection,
	}

	//!< 攻撃対象選択の連鎖.
	public delegate Check Check(ref List<Enemy> enemys);

	#region カードの表示オブジェクト
	public GameObject cardObject;
	public GameObject CardBody;
	public GameObject CardChara;
	public GameObject CardCharaBig;
	public GameObject CardCharaBigTex;
	public GameObject CardHP;
	public GameObject CardHPBG;
	public Ball ball;
	[SerializeField]
	private CardIconBase m_CharaIcon;
	[SerializeField]
	private SpPanelBall m_spPanelBall;
	private CardVoiceController m_voiceCtrl;
	#endregion

	#region 演出オブジェクト
	private GameObject mahoujinEffect;
	private GameObject apearEffect;
	private GameObject m_particleEffect;
	[NonSerialized]
	public GameObject specialSkillValidEffect;
	[NonSerialized]
	public GameObject advancedSpecialSkillValidEffect;
	private GameObject atkEffect;
	private GameObject hpEffect;
	private GameObject berserkEffect;
	public GameObject healFlash;
	public GameObject recoverStatusFlash;
	private GameObject damageFont;
	private GameObject as_invoke;
	private GameObject as_attack;
	private List<GameObject> m_AbsoluteGuardEffectGameObject = new List<GameObject>();
	private GameObject m_actionReflectionActffectBase;
	private GameObject m_actionReflectionActffectObj;
	private GameObject m_actionReflectionMainEffect;
	private GameObject m_actionReflectionOutEffect;
	private GameObject m_confuseActEffect;
	private GameObject m_damageAccumulatedEffect;
	private GameObject m_recoverAccumulatedEffect;
	private GameObject m_effectSpSupportFaceLoopMain;
	private GameObject m_effectSpSupportFaceLoopOther;
	private GameObject m_gambleCriticalLoopEffect;
	private GameObject m_legendFader;
	private GameObject m_reflectionReceivingEffect;
	private GameObject m_ssStealDropEffectObj;
	private GameObject m_ssStealReturnEffectObj;
	private GameObject m_stockSkillLoopObject;
	private GameObject[] m_ASLabelObjList = new GameObject[4];
	//!< 顔アイコンの上に重ねる演出.
	private List<GameObject> m_faceEffectList = new List<GameObject>();
	#endregion

	#region 攻撃
	//!< 演出の待ち時間.
	public float timeSpawn;
	//!< 攻撃の乱数の種.
	public int attackSeed;
	public int spAtkSeed;
	//!< 攻撃力(主属性・副属性).
	public int baseAttack;
	public int subBaseAttack;
	//!< 攻撃対象数(ダメージの分割数).
	public int targetCount = 1;
	public float attackUpPercentageAS;
	public int attackUpValueAS;
	public float attackUpPercentageSS;
	public int attackUpValueSS;
	//!< ガード削減.
	public int reduceGuardParam;
	public int reduceGuardParamType;
	//!< 攻撃対象.
	[NonSerialized]
	public Enemy target;
	private List<Enemy> targets = new List<Enemy>();
	private AttackType _attackType = AttackType.Single;
	private SkillData.TargetDamping _attackTargetDamping = SkillData.TargetDamping.TargetCount;
	private int _attackNum = 1;
	private int _currentAttackNum;
	private int _currentAttackAttr = -1;
	private bool _isValidAnswerSkill;
	private bool m_isCriticalHit;
	private Vector3 _apperPos = Vector3.zero;
	private bool _isApperPos;
	private Ball m_attackBall;
	private List<Ball> m_attackBallList = new List<Ball>();
	private bool m_isMainAttrAttack;
	private bool m_isSubAttrAttack;
	private SelectPanelType m_selectPanelType = SelectPanelType.Main;
	private bool m_isGambleMissAttack;
	private bool m_isConfuseInvoked;
	private List<int> m_preCalcDamageList = new List<int>();
	private List<int> m_preCalcDamageEnemyIdList = new List<int>();
	private List<SimulatedTargetData> simulatedTargetList = new List<SimulatedTargetData>();
	private int m_damageSimulateAttr = -1;
	#endregion

	#region 手動ターゲット
	[NonSerialized]
	public Enemy manualTarget;
	[NonSerialized]
	public Enemy manualSubTarget;
	public bool isTargeting;
	public bool isSubTargeting;
	#endregion

	#region 解答スキル
	private List<SkillData> m_execAnswerSkillList = new List<SkillData>();
	private int m_execAnswerSkillIndex;
	private int[][] m_addASParamValues = new int[4][];
	private int m_answerSkillHpReduceValue;
	#endregion

	#region 被ダメージ
	public bool isDamageShakeEnable = true;
	private bool m_isCounterDamage;
	private bool m_isEvasionActive;
	private bool m_isNeedDamageVoice = true;
	private int m_SimulatedGutsCount;
	private int m_SimulatedReserveGutsCount;
	private int m_awakeSkillHpReduceValue;
	public List<AsGuardData> guardDataList = new List<AsGuardData>();
	public List<AsGuardData> resumeGuardDataList = new List<AsGuardData>();
	private List<ReflectionAttackParams> m_reflectionTargets = new List<ReflectionAttackParams>();
	private List<EffectBeforeATKParams> m_effectBeforeATKParamList = new List<EffectBeforeATKParams>();
	//!< 呪いを弾いたか.
	public bool RejectCurseFlag;
	#endregion

	#region スペシャルスキル
	private SpecialSkill_Base _specialSkill;
	public bool isChangeCardTexture;
	private bool m_isPlayChargeComplete;
	private bool m_isSpPanelBoosted;
	private int m_killCountBySS;
	private int m_lastKillCountBySS;
	private int m_ssStealEnemyIndex = -1;
	private ActionAwakeSkillController m_actionAwakeSkillController;
	private BuffType m_skipTurnCountBuffType = BuffType.Invalid;
	private bool m_isInvokeResetInverseAttrEffect;
	private int m_allAwakeDamageUpRate;
	private int m_allAwakeDamageUpValue;
	private Action<RaidDamageInfo> m_damageAction;
	#endregion

	#region 位置
	private Vector3 m_defaultPos;
	private bool isMoveStart;
	private bool isTrg;
	#endregion

	//!< 実行中のスペシャルスキル.
	public SpecialSkill_Base ActiveSpecialSkill
	{
		get { return _specialSkill; }
	}

	//!< 実行中の解答スキル.
	public SkillData ActiveAnswerSkillData
	{
		get { return m_execAnswerSkillList[m_execAnswerSkillIndex]; }
	}

	public int ASParam  { get { return ActiveAnswerSkillData.param  + GetAdditionalASParam(0); } }
	public int ASParam2 { get { return ActiveAnswerSkillData.param2 + GetAdditionalASParam(1); } }
	public int ASParam3 { get { return ActiveAnswerSkillData.param3 + GetAdditionalASParam(2); } }
	public int ASParam4 { get { return ActiveAnswerSkillData.param4 + GetAdditionalASParam(3); } }
	public int ASParam5 { get { return ActiveAnswerSkillData.param5 + GetAdditionalASParam(4); } }

	private int GetAdditionalASParam(int index)
	{
		if (m_execAnswerSkillIndex >= m_addASParamValues.Length)
		{
			return 0;
		}
		int[] values = m_addASParamValues[m_execAnswerSkillIndex];
		if (values == null || index >= values.Length)
		{
			return 0;
		}
		return values[index];
	}

	//!< 解答スキルが有効か.
	public bool IsValidAnswerSkill
	{
		get { return _isValidAnswerSkill; }
	}

	//!< 会心の一撃か.
	public bool IsCriticalHit
	{
		get { return m_isCriticalHit; }
	}

	//!< 回避が発動したか.
	public bool IsEvasionActive
	{
		get { return m_isEvasionActive; }
	}

	public bool IsEnableDamageSimulateAttr
	{
		get { return m_damageSimulateAttr >= 0; }
	}

	//!< ゲージ充填の演出を再生済みか.
	public bool IsPlayChargeComplete
	{
		get { return m_isPlayChargeComplete; }
		set { m_isPlayChargeComplete = value; }
	}

	//!< 属性反転の解除演出が必要か.
	public bool IsEffectRequiredFlag_ResetInverseAttr
	{
		get { return m_isInvokeResetInverseAttrEffect; }
	}

	public Enemy ManualTarget
	{
		get { return manualTarget; }
	}

	public Enemy ManualSubTarget
	{
		get { return manualSubTarget; }
	}

	public bool IsTargeting
	{
		get { return isTargeting; }
	}
}
