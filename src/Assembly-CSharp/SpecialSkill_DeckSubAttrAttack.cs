/*
 * Runs a card special skill whose effects and damage scale with how many distinct main and sub
 * attributes the living deck cards hold. PreCalculate counts those attributes into a sorted,
 * cached list of values 0 to 4, then picks the damage tier, gathers targets, loads the effect
 * bundles and reads the timing values. CreateCommandList then schedules a pre-action at time 0, an
 * icon move and three end commands at maxTime. The pre-action switches to the effect camera,
 * spawns the charge, background and attribute icons, and starts a coroutine that plays the attack
 * once the charge animation ends, then pulls the end commands forward through SetCommandEnd.
 * Damage comes from an animation event or the last end command, and m_isDamaged makes it land
 * once; CommandEnd and OnSoftwareReset tear down what was spawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

/// <summary>
/// 속성 스페셜 스킬 구현
/// SPEC DECK_SUB_AND_MAIN_ATTR_ATTACK : 속성 통합 어택
/// </summary>
class SpecialSkill_DeckSubAttrAttack : Card.SpecialSKill_CmdBase
{
	#region Config
	//delayFrame/fps060
	public const float ENDACTION_DELAY	= 0.1f;
	/// <summary>
	/// ENDACTION_DELAY separates the camera restore from CommandEnd, and DAMAGE_DLAY separates
	/// CommandEnd from the final damage command when SetCommandEnd retimes them; at 60 fps, 0.1 s
	/// is 6 frames and 0.5 s is 30.
	/// </summary>
	public const float DAMAGE_DLAY		= 0.5f;

	/// <summary>
	/// Fallback invoke time for the three end commands; the tuning value maxTime replaces it when
	/// the root effect is found, and SetCommandEnd replaces it again once the attack animation
	/// finishes.
	/// </summary>
	public const float DEFAULT_MAX_TIME = 15f;

	/// <summary>
	/// IsFullMatchAttr reports the bonus case at or above this count; since only the values 0 to 4
	/// are counted, only exactly five distinct attributes reach it.
	/// </summary>
	public const int NUM_BONUS_ATTRIBUTE = 5;

	//EffectName
	private static readonly string EF_SS_DECKATTRATTACK_CAMERA_ROOT		= "DeckAttrAttack_cam";
	private static readonly string EF_SS_DECKATTRATTACK_LOC_PREFIX		= "Locator";
	private static readonly string EF_SS_DECKATTRATTACK_BG				= "Mesh";
	/// <summary>
	/// Names are built as prefix plus suffix, e.g. Attr + _Fire gives Attr_Fire; the icon, charge
	/// and attack sub-effect names reuse the same suffixes.
	/// </summary>
	private static readonly string EF_SS_DECKATTRATTACK_ATTR_PREFIX		= "Attr";
	private static readonly string EF_SS_DECKATTRATTACK_ATTR_FIRE		= "_Fire";
	private static readonly string EF_SS_DECKATTRATTACK_ATTR_WATER		= "_Water";
	private static readonly string EF_SS_DECKATTRATTACK_ATTR_THUNDER	= "_Thunder";
	private static readonly string EF_SS_DECKATTRATTACK_ATTR_LIGHT		= "_Light";
	private static readonly string EF_SS_DECKATTRATTACK_ATTR_DARK		= "_Dark";
	private static readonly string EF_SS_DECKATTRATTACK_CHARGE			= "Charge";
	private static readonly string EF_SS_DECKATTRATTACK_CHARGE_FULL		= "Charge_Full";
	/// <summary>
	/// ATK1 is spawned for the normal case and ATK2 for the full-match case; DAA_ATK is the child
	/// that holds both the attack Animation and the sub-effect locators.
	/// </summary>
	private static readonly string EF_SS_DECKATTRATTACK_ATK				= "ATK1";
	private static readonly string EF_SS_DECKATTRATTACK_ATK_BONUS		= "ATK2";
	private static readonly string EF_SS_DECKATTRATTACK_ATK_ANIM		= "DAA_ATK";
	private static readonly string EF_SS_DECKATTRATTACK_CHARA_PATH		= "chara_card";
	private static readonly string EF_SS_DECKATTRATTACK_ATTR_OUT		= "IconOut";
	//SubEffectPath
	private static readonly string EF_SS_DECKATTRATTACK_CARD_EFFECT_NAME	= "CardEffectRoot";
	private static readonly string EF_SS_DECKATTRATTACK_ATK_SUB_EFFECT		= "AtkSubEffect";
	private static readonly string EF_SS_DECKATTRATTACK_CHARGE_SUB_EFFECT	= "ChargeSubEffect";
	private static readonly string EF_SS_DECKATTRATTACK_ATTR_ICON			= "IconEffect";

	//ABPControl
	private static readonly string EF_SS_ABP_START_ICON_MOVE		= "startIconMove";
	/// <summary>
	/// Keys read through ABPController in PreCalculate, each paired with a default passed as the
	/// second GetFloat argument.
	/// </summary>
	private static readonly string EF_SS_ABP_ICON_MOVE_TIME			= "IconMoveTime";
	private static readonly string EF_SS_ABP_ICON_MOVE_DELAY		= "IconMoveDelay";
	private static readonly string EF_SS_ABP_ICON_FIRE_START_X		= "iconFireStart_X";
	private static readonly string EF_SS_ABP_ICON_FIRE_START_Y		= "iconFireStart_Y";
	private static readonly string EF_SS_ABP_ICON_FIRE_START_Z		= "iconFireStart_Z";
	private static readonly string EF_SS_ABP_ICON_WATER_START_X		= "iconWaterStart_X";
	private static readonly string EF_SS_ABP_ICON_WATER_START_Y		= "iconWaterStart_Y";
	private static readonly string EF_SS_ABP_ICON_WATER_START_Z		= "iconWaterStart_Z";
	private static readonly string EF_SS_ABP_ICON_THUNDER_START_X	= "iconThunderStart_X";
	private static readonly string EF_SS_ABP_ICON_THUNDER_START_Y	= "iconThunderStart_Y";
	private static readonly string EF_SS_ABP_ICON_THUNDER_START_Z	= "iconThunderStart_Z";
	private static readonly string EF_SS_ABP_ICON_LIGHT_START_X		= "iconLightStart_X";
	private static readonly string EF_SS_ABP_ICON_LIGHT_START_Y		= "iconLightStart_Y";
	private static readonly string EF_SS_ABP_ICON_LIGHT_START_Z		= "iconLightStart_Z";
	private static readonly string EF_SS_ABP_ICON_DARK_START_X		= "iconDarkStart_X";
	private static readonly string EF_SS_ABP_ICON_DARK_START_Y		= "iconDarkStart_Y";
	private static readonly string EF_SS_ABP_ICON_DARK_START_Z		= "iconDarkStart_Z";
	private static readonly string EF_SS_ABP_COMMAND_MAX_TIME		= "maxTime";
	#endregion Config
	#region Implementation
	/// <summary>
	/// Indexed by CAMERA_ANIM_TYPE, so START, ATK1 and ATK2 pick entries 0, 1 and 2; the order here
	/// must match that enum.
	/// </summary>
	private ReadOnlyCollection<string> CAMERA_ANIM_NAMELIST = Array.AsReadOnly(new string[]{
		"DSAA_In_cam",
		"DSAA_ATK1_cam",
		"DSAA_ATK2_cam",
	});
	/// <summary>
	/// For n attribute icons, GetLocatorTransformList uses the n-th table to choose the numbered
	/// locators; e.g. two icons go to Locator01 and Locator07. Each table's length equals its n.
	/// </summary>
	private int[] LOCATOR_NUM_LIST_01 = new int[]{ 1 };
	private int[] LOCATOR_NUM_LIST_02 = new int[]{ 1,7 };
	private int[] LOCATOR_NUM_LIST_03 = new int[]{ 1,3,4 };
	private int[] LOCATOR_NUM_LIST_04 = new int[]{ 1,6,7,8 };
	private int[] LOCATOR_NUM_LIST_05 = new int[]{ 1,2,3,4,5 };

	/// <summary>
	/// Tuning values filled in PreCalculate; the five positions are local positions under the
	/// background object, passed to CreateAttrIcon in the order fire, water, thunder, light, dark.
	/// </summary>
	private class WorkData
	{
		public float startIconMove			= 0.0f;
		public float iconMoveTime			= 0.0f;
		public float iconMoveDelay			= 0.0f;
		public float maxTime				= DEFAULT_MAX_TIME;
		public Vector3 iconFireStartPos		= Vector3.zero;
		public Vector3 iconWaterStartPos	= Vector3.zero;
		public Vector3 iconThunderStartPos	= Vector3.zero;
		public Vector3 iconLightStartPos	= Vector3.zero;
		public Vector3 iconDarkStartPos		= Vector3.zero;
	}

	/// <summary>
	/// Bundle templates looked up in PreCalculate; CommandEnd leaves these two alone, while
	/// OnSoftwareReset destroys them.
	/// </summary>
	private GameObject m_rootOtherEffectObject = null;
	private GameObject m_rootAttrEffectObject = null;
	/// <summary>
	/// m_camRootObj, m_chargeObj and m_bgRoot are instantiated in CommandPreAction and m_effectRoot
	/// in PreCalculate; CommandEnd and OnSoftwareReset destroy all four.
	/// </summary>
	private GameObject m_camRootObj;
	private GameObject m_chargeObj;
	private GameObject m_bgRoot;
	private GameObject m_effectRoot;
	private List<ParticleSystem> m_attrEffectList = new List<ParticleSystem>();

	/// <summary>
	/// Damage tier chosen by SetupDamageParam from the distinct attribute count; a count of 0
	/// leaves the previous value in place.
	/// </summary>
	private int m_damageParam = 0;
    /// <summary>
    /// Attribute of the casting card; it selects the attribute effect bundle and is the attribute
    /// passed with each damage hit.
    /// </summary>
    private int m_mainAttr = (int)Card.Attribute.NONE;
	/// <summary>
	/// Set after the first damage pass, so the animation event and the delayed end command cannot
	/// both apply damage.
	/// </summary>
	private bool m_isDamaged = false;
	/// <summary>
	/// Full-match result cached in PreCalculate; it selects the ATK2 effect, background State 2 and
	/// the ATK2 camera animation.
	/// </summary>
	private bool m_isFullMatch = false;
	private List<Card> m_cardList = new List<Card>();
	private List<Enemy> m_targetList = new List<Enemy>();

	/// <summary>
	/// Distinct main and sub attributes of living deck cards, sorted ascending. It is filled on the
	/// first non-empty count and reused afterwards, so deck changes during the skill do not alter
	/// it.
	/// </summary>
	private List<int> m_deckMainAndSubAttrList = new List<int>();
	/// <summary>
	/// Icons created in attribute order by CreateAttrIconOrder; they are paired index by index with
	/// the locator list.
	/// </summary>
	private List<GameObject> m_attrIconList = new List<GameObject>();
	/// <summary>
	/// Locator transforms cached by the first successful GetLocatorTransformList call; CommandEnd
	/// clears it.
	/// </summary>
	private List<Transform> m_cachedCardLocator = null;

	private WorkData m_workData = new WorkData();
	/// <summary>
	/// Kept so SetCommandEnd can move these three commands forward after the attack animation ends.
	/// </summary>
	private Card.SpecialSKill_CmdBase.SpCommand m_EndCommand_1;
	private Card.SpecialSKill_CmdBase.SpCommand m_EndCommand_2;
	private Card.SpecialSKill_CmdBase.SpCommand m_EndCommand_3;
	/// <summary>
	/// Added to the root effect object in PreCalculate and used there to read the tuning values
	/// into m_workData.
	/// </summary>
	private ABPController m_abpController;
	#endregion Implementation

	public SpecialSkill_DeckSubAttrAttack(Card card):base(card)
	{

	}

	/// <summary>
	/// Fixes the attribute set, bonus flag and damage tier, gathers targets, registers and looks up
	/// the effect bundles, and reads the timing values; CreateCommandList schedules its commands
	/// from m_workData, so their times come from here.
	/// </summary>
	protected override void PreCalculate(Card card)
	{
        m_mainAttr = card.param.attr;

		// This first count fills the cached attribute list, which SetupDamageParam and later
		// counts reuse.
		m_isFullMatch = IsFullMatchAttr();

		SetupDamageParam();

		m_isDamaged = false;

		// BattleSkillManager の取得
		BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();

		// スキルデータの取得
		SkillData skillData = _card.param.spSkillData;
		// An all-target skill hits every living enemy; otherwise only the card's final target is
		// used.
		bool isTargetAll = (skillData.target == (int)SkillData.Target.All);

		// 攻撃をする側が防衛ルームプレイヤ側だった場合
		if( GameManager.I.IsDefender() ||
			GameManager.I.IsSingle3dBattle() )
		{
			// クイズUIを消す
			QuizManager.I.SetEnemyUIActivateFlag(false);
		}

		//--------------------------------------------------
		// リソースの読み込み
		//--------------------------------------------------
		// 一連の初期化処理でやっていた、攻撃エフェクト出す
		// 前に前回やっていた処理をこちらへ移動(2016/09/08)
		// ボルトがリソース読む前に実行されると猫ボルトが消えるので。

		m_cardList = EL_Singleton<DeckManager>.I.GetCardList();

		if (isTargetAll)
		{
			Enemy[] enemys = EL_Singleton<EnemyManager>.I.GetAllEnemy();
			for (int i = 0; i < enemys.Length; i++)
			{
				// Null slots and dead enemies are skipped, so damage goes only to living targets.
				if (null != enemys[i] && !enemys[i].IsDead())
				{
					m_targetList.Add(enemys[i]);
				}
			}
		}
		else
		{
			m_targetList.Add(_card.GetFinalTarget(-1, null, null));
		}

		// Empty for attributes other than fire, water and thunder; in that case no attribute
		// bundle is registered below.
		string assetName = GetAssetBundleName(m_mainAttr);

		// リソースリストをクリアする
		battleSkillMgr.ClearBundleResourceList();
		
		if (!string.IsNullOrEmpty("EF_DeckSubAttrAttack_374i8bgr"))
		{
			// エフェクトファイル
			battleSkillMgr.MakeBundleResourceList("EF_DeckSubAttrAttack_374i8bgr");
		}
		// 周囲の黒いやつ
		if (!string.IsNullOrEmpty("EF_DeckSubAttrAttack_Other_1by1xpn6"))
		{
			// リソースファイル
			battleSkillMgr.MakeBundleResourceList("EF_DeckSubAttrAttack_Other_1by1xpn6");
		}
		if (!string.IsNullOrEmpty(assetName))
		{
			// リソースファイル
			battleSkillMgr.MakeBundleResourceList(assetName);
		}

		// エフェクト実体は取得しておき、使用時にインスタンス化する
		// すべて使うわけでもない物なので
		m_rootEffectObject			= battleSkillMgr.SearchBundleEffectObject("EF_DeckSubAttrAttack_374i8bgr");
		m_rootOtherEffectObject		= battleSkillMgr.SearchBundleEffectObject("EF_DeckSubAttrAttack_Other_1by1xpn6");
		m_rootAttrEffectObject		= battleSkillMgr.SearchBundleEffectObject(assetName);

		// ベースのエフェクトオブジェクトはここで作っておく
		// 途中で作成するカードのエフェクトオブジェクトの親にする
		m_effectRoot				= new GameObject(EF_SS_DECKATTRATTACK_CARD_EFFECT_NAME);
		m_effectRoot.transform.position	= Vector3.zero;

		// Audio components are added only when all three templates were found; a component that is
		// already present is reused without calling AdjustVolume again.
		if(m_rootEffectObject != null && m_rootAttrEffectObject != null && m_rootOtherEffectObject != null)
		{
			VoteResultEffAudioCtrl vrPlayerEffAudioCtrl = m_rootEffectObject.GetComponent<VoteResultEffAudioCtrl>();
			if( vrPlayerEffAudioCtrl == null )
			{
				vrPlayerEffAudioCtrl = m_rootEffectObject.AddComponent<VoteResultEffAudioCtrl>();
				vrPlayerEffAudioCtrl.AdjustVolume();
			}

			VoteResultEffAudioCtrl vrPlayerEffAudioCtrl2 = m_rootOtherEffectObject.GetComponent<VoteResultEffAudioCtrl>();
			if( vrPlayerEffAudioCtrl2 == null )
			{
				vrPlayerEffAudioCtrl2 = m_rootOtherEffectObject.AddComponent<VoteResultEffAudioCtrl>();
				vrPlayerEffAudioCtrl2.AdjustVolume();
			}

			VoteResultEffAudioCtrl vrPlayerEffAudioCtrl3 = m_rootAttrEffectObject.GetComponent<VoteResultEffAudioCtrl>();
			if( vrPlayerEffAudioCtrl3 == null )
			{
				vrPlayerEffAudioCtrl3 = m_rootAttrEffectObject.AddComponent<VoteResultEffAudioCtrl>();
				vrPlayerEffAudioCtrl3.AdjustVolume();
			}
		}

		// Without the root effect this block is skipped, and m_workData keeps its field
		// initialisers, with maxTime at DEFAULT_MAX_TIME.
		if (null != m_rootEffectObject)
		{
			m_abpController = m_rootEffectObject.AddComponent<ABPController>();
			m_abpController.Initialize();

			// The defaults start the icon move at 0.5 s, move for 1.0 s and stagger icons 0.1 s
			// apart; each start position defaults to (0, 1500, 0).
			m_workData.startIconMove	= m_abpController.GetFloat(EF_SS_ABP_START_ICON_MOVE,	0.5f);
			m_workData.iconMoveTime		= m_abpController.GetFloat(EF_SS_ABP_ICON_MOVE_TIME,	1.0f);
			m_workData.iconMoveDelay	= m_abpController.GetFloat(EF_SS_ABP_ICON_MOVE_DELAY,	0.1f);

			float posX = m_abpController.GetFloat(EF_SS_ABP_ICON_FIRE_START_X, 0f);
			float posY = m_abpController.GetFloat(EF_SS_ABP_ICON_FIRE_START_Y, 1500f);
			float posZ = m_abpController.GetFloat(EF_SS_ABP_ICON_FIRE_START_Z, 0f);
			m_workData.iconFireStartPos = new Vector3(posX, posY, posZ);

			posX = m_abpController.GetFloat(EF_SS_ABP_ICON_WATER_START_X, 0f);
			posY = m_abpController.GetFloat(EF_SS_ABP_ICON_WATER_START_Y, 1500f);
			posZ = m_abpController.GetFloat(EF_SS_ABP_ICON_WATER_START_Z, 0f);
			m_workData.iconWaterStartPos = new Vector3(posX, posY, posZ);

			posX = m_abpController.GetFloat(EF_SS_ABP_ICON_THUNDER_START_X, 0f);
			posY = m_abpController.GetFloat(EF_SS_ABP_ICON_THUNDER_START_Y, 1500f);
			posZ = m_abpController.GetFloat(EF_SS_ABP_ICON_THUNDER_START_Z, 0f);
			m_workData.iconThunderStartPos = new Vector3(posX, posY, posZ);

			posX = m_abpController.GetFloat(EF_SS_ABP_ICON_LIGHT_START_X, 0f);
			posY = m_abpController.GetFloat(EF_SS_ABP_ICON_LIGHT_START_Y, 1500f);
			posZ = m_abpController.GetFloat(EF_SS_ABP_ICON_LIGHT_START_Z, 0f);
			m_workData.iconLightStartPos = new Vector3(posX, posY, posZ);

			posX = m_abpController.GetFloat(EF_SS_ABP_ICON_DARK_START_X, 0f);
			posY = m_abpController.GetFloat(EF_SS_ABP_ICON_DARK_START_Y, 1500f);
			posZ = m_abpController.GetFloat(EF_SS_ABP_ICON_DARK_START_Z, 0f);
			m_workData.iconDarkStartPos = new Vector3(posX, posY, posZ);

			m_workData.maxTime			= m_abpController.GetFloat(EF_SS_ABP_COMMAND_MAX_TIME, DEFAULT_MAX_TIME);
		}
	}

	/// <summary>
	/// Schedules five commands: the pre-action at 0, the icon move at startIconMove clamped to
	/// maxTime, and three end commands at maxTime that stand until SetCommandEnd retimes them to
	/// follow the attack animation.
	/// </summary>
	protected override void CreateCommandList()
	{
		SpCommand cmd;

		cmd = new SpCommand()
		{
			invokeTime = 0.0f,
			funcAction = new SpSkillDelegateAction(CommandPreAction)
		};
		m_commandList.Add(cmd);

		// Mathf.Min keeps the icon move from landing after the end commands; with the defaults 0.5
		// and 15 it runs at 0.5 s.
		cmd = new SpCommand()
		{
			invokeTime = Mathf.Min(m_workData.startIconMove, m_workData.maxTime),
			funcAction = new SpSkillDelegateAction(CommandMoveAttrIconToLocator)
		};
		m_commandList.Add(cmd);

		// The first end command removes the effect camera and reactivates the battle camera before
		// the rest of the teardown in CommandEnd.
		cmd = new SpCommand()
		{
			invokeTime = m_workData.maxTime,
			funcAction = new SpSkillDelegateAction(() => {
				if(m_camRootObj != null)
				{
					UnityEngine.Object.Destroy(m_camRootObj);
					m_camRootObj = null;
				}
				//カメラ戻す
				EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.SetActive(true);
			})
		};
		m_commandList.Add(cmd);
		m_EndCommand_1 = cmd;

		cmd = new SpCommand()
		{
			invokeTime = m_workData.maxTime,
			funcAction = new SpSkillDelegateAction(CommandEnd)
		};
		m_commandList.Add(cmd);
		m_EndCommand_2 = cmd;

		//ダメージは攻撃エフェクトから出す

		cmd = new SpCommand()
		{
			invokeTime = m_workData.maxTime,
			funcAction = new SpSkillDelegateAction(() => {
				//攻撃エフェクト出す
				AddSSDamageEvent();

			})
		};
		// The last end command applies damage if no animation event has done so already, so the
		// hit still lands when the attack animation sends no AddSSDamage event.
		m_commandList.Add(cmd);
		m_EndCommand_3 = cmd;
	}

	/// <summary>
	/// Runs at time 0: it sets up the effect camera, hides the battle view, spawns the charge
	/// effect and attribute icons, then starts the coroutine that waits out the charge animation
	/// before the attack. Nothing happens without the root effect object.
	/// </summary>
	private void CommandPreAction()
	{
		if (null != m_rootEffectObject)
		{
			BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();

			// Cameraを、パーティクルの都合上、生成してから、カメラのパラメータを変える。

			m_camRootObj		= battleSkillMgr.SearchAndInstantiate(EF_SS_DECKATTRATTACK_CAMERA_ROOT);
			if (null != m_camRootObj)
			{
				SetupAEVListener(m_camRootObj);

				m_camRootObj.SetActive(true);
				ChangeCameraAnimation(CAMERA_ANIM_TYPE.START);

				// The effect camera replaces the deck's drawing camera and is registered for post
				// effects; CommandEnd calls ResetExternalCamera to undo the swap.
				Camera cam = m_camRootObj.GetComponentInChildren<Camera>();
				if(cam != null)
				{
					//デッキの描画カメラ置き換えする
					EL_Singleton<DeckManager>.I.SetExternalCamera(cam);

					//ポストエフェクトを掛けられるように登録
					EL_Singleton<PostEffectController>.I.Register(cam);
				Utils.DisableCullingMaskForSpecialSkillLayer(cam);
				}
				cam.depth = -1;
			}

			//デッキカード描画やUI的なことをやる
			StartEffectUI();

			//ロケータセット
			GetLocatorTransformList(m_attrIconList.Count);

			// The wait before the attack is the charge clip length, or 0 if no charge object or
			// clip is found, in which case the attack starts at once.
			float deltaTime = 0f;

			// Full-match decks use the Charge_Full variant; since the name also serves as the
			// animation path, GetAnimationTime reads the clip on the template root.
			string chargeAssetName = (!IsFullMatchAttr()) ? EF_SS_DECKATTRATTACK_CHARGE : EF_SS_DECKATTRATTACK_CHARGE_FULL;
			m_chargeObj			= battleSkillMgr.SearchAndInstantiate(chargeAssetName);
			if (null != m_chargeObj)
			{
				SetupAEVListener(m_chargeObj);

				deltaTime = GetAnimationTime(chargeAssetName, chargeAssetName);
				SetChargeSubEffect(m_chargeObj);
				// Puts the casting card's big texture on the card mesh inside the charge effect.
				Transform chardTr = m_chargeObj.transform.FindChild(EF_SS_DECKATTRATTACK_CHARA_PATH);
				if(chardTr != null) {
					MeshRenderer mRenderer = chardTr.gameObject.GetComponent<MeshRenderer>();
					if(mRenderer != null) {
						mRenderer.material.SetTexture("_MainTex", _card.param.bigTexture);
					}
				}
			}

			m_bgRoot = battleSkillMgr.SearchAndInstantiate(EF_SS_DECKATTRATTACK_BG);
			if (null != m_bgRoot)
			{
				SetupAEVListener(m_bgRoot);
				m_bgRoot.SetActive(true);

				// This order must match how CreateAttrIconOrder indexes the array by attribute
				// value.
				Vector3[] posList = { 
					m_workData.iconFireStartPos, 
					m_workData.iconWaterStartPos,
					m_workData.iconThunderStartPos,
					m_workData.iconLightStartPos,
					m_workData.iconDarkStartPos
				};
				CreateAttrIcon(posList, m_bgRoot.transform);
			}

			battleSkillMgr.StartCoroutine(StartAttackEffectAnimation(deltaTime));
		}
	}

	/// <summary>
	/// Hides the battle view: it disables the battle camera, moves the battle UI away over 0.5 s,
	/// scales the deck to CAMERA_ORTHO_SIZE over 0.5 s, hides card face effects and fades the
	/// background to black. CommandEnd reverses each of these.
	/// </summary>
	private void StartEffectUI()
	{
        //カメラ切ります
        {
            Camera mCamera = EL_Singleton<GameManager>.GetInstance().BattleCamera;
            mCamera.gameObject.SetActive(false);
		}

		//敵とか消す
		EscapeBattleUI(0.5f);

		//デッキ拡大式
		iTween.ScaleTo(EL_Singleton<DeckManager>.I.gameObject, iTween.Hash(
			  "scale", Vector3.one * CAMERA_ORTHO_SIZE
			, "time", 0.5f
			, "islocal", true
			, "easetype", iTween.EaseType.easeInQuad
			, "absoluteapply", true
		 ));

		SetActiveFaceEffect(false);
		ChangeBgColor(EL_Singleton<GameManager>.GetInstance().defaultMulBGColor, new Color(0, 0, 0), 0.18f, "RemoveBattleMap");
	}

	/// <summary>
	/// Tweens each icon to its locator in world space, delaying icon i by i * iconMoveDelay; e.g.
	/// with the defaults the third icon waits 0.2 s and then moves for 1.0 s.
	/// </summary>
	private void CommandMoveAttrIconToLocator()
	{
		List<Transform> trs = GetLocatorTransformList(m_attrIconList.Count);

		// A null or differently sized list means that no locator table fits the icon count or that
		// the locator root is missing; the icons then stay at their start positions.
		if(trs == null || trs.Count != m_attrIconList.Count) {
			return;
		}

		for (int i = 0; i < m_attrIconList.Count; ++i)
		{
			iTween.MoveTo(m_attrIconList[i], iTween.Hash(
				  "position", trs[i].position
				, "time", m_workData.iconMoveTime
				, "delay", i * m_workData.iconMoveDelay
				, "islocal", false
				, "easetype", iTween.EaseType.easeInOutQuad
				, "absoluteapply", true
			 ));
		}
	}

	/// <summary>
	/// After the charge wait it spawns the attack effect, switches the background and camera to the
	/// normal or full-match state and bursts the icons, then waits the attack clip length before
	/// retiming the end commands.
	/// </summary>
	private IEnumerator StartAttackEffectAnimation(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.I;

		float atkEffTime = 0f;
		string assetName = (!m_isFullMatch) ? EF_SS_DECKATTRATTACK_ATK : EF_SS_DECKATTRATTACK_ATK_BONUS;
		GameObject atkObj = battleSkillMgr.SearchAndInstantiate(assetName);
		if(atkObj != null)
		{
			atkEffTime = GetAnimationTime(assetName, EF_SS_DECKATTRATTACK_ATK_ANIM);
			//音設定
			SetupAEVListener(atkObj);
			atkObj.SetActive(true);
			SetAttackSubEffect(atkObj);
		}

		if (m_bgRoot != null)
		{
			Animator bgAnim = m_bgRoot.GetComponent<Animator>();
			if (bgAnim != null)
			{
				//5属性の場合は色変えたいので
				bgAnim.SetInteger("State", (!m_isFullMatch) ? 1 : 2);
			}
		}

		if(m_camRootObj != null)
		{
			if(m_isFullMatch) 
			{
				ChangeCameraAnimation(CAMERA_ANIM_TYPE.ATK2);
			}
			else 
			{
				ChangeCameraAnimation(CAMERA_ANIM_TYPE.ATK1);
			}
		}

		for (int i = 0; i < m_attrIconList.Count; ++i)
		{
			// Completing the tween first snaps the icon to its locator, so the out effect appears
			// at the end point even if the move was still running.
			iTween.Complete(m_attrIconList[i].gameObject);
			GameObject iconEff = battleSkillMgr.SearchAndInstantiate(EF_SS_DECKATTRATTACK_ATTR_OUT);
			if(iconEff != null) {
				iconEff.transform.position = m_attrIconList[i].transform.position;
			}
			// Icons are hidden, not destroyed; they are children of m_bgRoot and are removed with
			// it in CommandEnd.
			m_attrIconList[i].SetActive(false);
		}


		for (int i = 0; i < m_attrEffectList.Count; ++i)
		{
			m_attrEffectList[i].Clear();
			m_attrEffectList[i].Stop();
		}

		// If the attack clip length is 0, the end commands are retimed immediately.
		yield return new WaitForSeconds(atkEffTime);

		SetCommandEnd();
	}

	/// <summary>
	/// Moves the end commands up to the current action time; e.g. at m_actionTime 3.2 the camera
	/// restore runs at 3.2, CommandEnd at 3.3 and the damage command at 3.8. If the coroutine never
	/// gets here, they stay at maxTime.
	/// </summary>
	private void SetCommandEnd()
	{
		m_EndCommand_1.invokeTime = m_actionTime;
		m_EndCommand_2.invokeTime = m_EndCommand_1.invokeTime + ENDACTION_DELAY;
		m_EndCommand_3.invokeTime = m_EndCommand_2.invokeTime + DAMAGE_DLAY;
	}

	/// <summary>
	/// Restores the battle state: quiz UI, spawned effect objects, card face effects, battle
	/// camera, background colour, battle UI, deck scale, battle field and deck camera.
	/// </summary>
	private void CommandEnd()
	{
		// クイズUIを表示する
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if( gm.IsDefender() ||
			gm.IsSingle3dBattle() )
		{
			QuizManager.I.SetEnemyUIActivateFlag(true);
		}

		if(m_camRootObj != null)
		{
			UnityEngine.Object.Destroy(m_camRootObj);
			m_camRootObj = null;
		}

		if(m_bgRoot != null)
		{
			UnityEngine.Object.Destroy(m_bgRoot);
			m_bgRoot = null;
		}

		if (m_chargeObj != null)
		{
			UnityEngine.Object.Destroy(m_chargeObj);
			m_chargeObj = null;
		}

		if (m_effectRoot != null)
		{
			UnityEngine.Object.Destroy(m_effectRoot);
			m_effectRoot = null;
		}

		// Dropping the cache makes the next activation look up the locators again.
		if (m_cachedCardLocator != null)
		{
			m_cachedCardLocator = null;
		}

		SetActiveFaceEffect(true);


		//カメラ戻す
		EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject.SetActive(true);

		// Clearing the root reference lets this restore block run only once, and makes later
		// GetLocatorTransformList calls return null.
		if (m_rootEffectObject != null)
		{
			m_rootEffectObject		= null;

			ReturnBgColor(new Color(0, 0, 0), DEFAULT_RETURN_WAIT_TIME, DEFAULT_RETURN_WAIT_TIME);
			ReturnBattleUI(0.5f);

			//デッキのアイコン変更する処理止める
			iTween.Stop(EL_Singleton<DeckManager>.I.gameObject);
			//デッキのカード戻す
			EL_Singleton<DeckManager>.I.transform.localScale = Vector3.one;

		}

		//バトルフィールド戻す
		EL_Singleton<BattleField>.I.ShowBattleField();
		//デッキ用のカメラ解除
		EL_Singleton<DeckManager>.I.ResetExternalCamera();
	}

	/// <summary>
	/// 通常より追加ダメージが発生する(5種属性)であるか
	/// </summary>
	/// <returns>通常より追加ダメージがあるならtrue</returns>
	private bool IsFullMatchAttr()
	{
		// E.g. fire, water and thunder present gives 3 and false; all five values 0 to 4 gives 5
		// and true.
		int num = GetDeckMainAndSubAttrTypeCount();
		return (NUM_BONUS_ATTRIBUTE <= num);
	}

	/// <summary>
	/// デッキに入っている属性情報数を取得する
	/// </summary>
	/// <returns>属性情報数</returns>
	private int GetDeckMainAndSubAttrTypeCount()
	{
		// Once any attribute has been found the list is reused; an empty result is recomputed on
		// every call.
		if(m_deckMainAndSubAttrList.Count > 0)
		{
			return m_deckMainAndSubAttrList.Count;
		}

		DeckManager deckMgr = EL_Singleton<DeckManager>.GetInstance();
		List<Card> cardList = deckMgr.GetCardList();

		HashSet<int> attrList = new HashSet<int>();

		for(int i=0; i<cardList.Count; ++i)
		{
			// Dead cards do not count toward the attribute set.
			if(cardList[i].IsDead()) // 死んでいるなら
				continue;

			// 通常
			if( 0 <= cardList[i].param.BasisAttr && cardList[i].param.BasisAttr <= 4 )
			{
				// Only values 0 to 4 are taken, which keeps each entry usable as an index into the
				// five start positions; main or sub attributes outside that range are ignored.
				attrList.Add(cardList[i].param.BasisAttr);
			}
			// サブ
			if( 0 <= cardList[i].param.BasisSubAttr && cardList[i].param.BasisSubAttr <= 4 )
			{
				attrList.Add(cardList[i].param.BasisSubAttr);
			}
		}

		// The HashSet drops duplicates; e.g. main/sub pairs (0,2), (2,-1) and (4,0) give [0,2,4]
		// and a count of 3.
		m_deckMainAndSubAttrList = attrList.OrderBy(x => x).ToList();

		return m_deckMainAndSubAttrList.Count;
	}

	/// <summary>
	/// Plays the camera clip named at the enum's index in CAMERA_ANIM_NAMELIST; does nothing
	/// without the camera root or its Animation component.
	/// </summary>
	private void ChangeCameraAnimation(CAMERA_ANIM_TYPE type)
	{
		if (m_camRootObj != null)
		{
			Animation anim = m_camRootObj.GetComponent<Animation>();
			if (anim != null)
			{
				anim.Play(CAMERA_ANIM_NAMELIST[(int)type]);
			}
		}
	}

	/// <summary>
	/// Only fire, water and thunder map to an attribute bundle; any other attribute returns an
	/// empty string.
	/// </summary>
	private string GetAssetBundleName(int attr)
	{
		string retName = string.Empty;

		switch ((Card.Attribute)attr)
		{
			case Card.Attribute.FIRE:
				retName = "EF_DeckSubAttrAttack_Fire_9umyhuy0";
				break;

			case Card.Attribute.WATER:
				retName = "EF_DeckSubAttrAttack_Water_g11savnu";
				break;

			case Card.Attribute.THUNDER:
				retName = "EF_DeckSubAttrAttack_Thunder_naan02gs";
				break;
		}

		return retName;
	}

	/// <summary>
	/// Builds Attr_Fire, Attr_Water or Attr_Thunder for those three attributes and returns an empty
	/// string for any other.
	/// </summary>
	private string GetAttrEffectName(int attr)
	{
		string retName = string.Empty;

		switch((Card.Attribute)attr)
		{
			case Card.Attribute.FIRE:
				retName = EF_SS_DECKATTRATTACK_ATTR_PREFIX + EF_SS_DECKATTRATTACK_ATTR_FIRE;
				break;

			case Card.Attribute.WATER:
				retName = EF_SS_DECKATTRATTACK_ATTR_PREFIX + EF_SS_DECKATTRATTACK_ATTR_WATER;
				break;

			case Card.Attribute.THUNDER:
				retName = EF_SS_DECKATTRATTACK_ATTR_PREFIX + EF_SS_DECKATTRATTACK_ATTR_THUNDER;
				break;
		}

		return retName;
	}

	/// <summary>
	/// Returns the locators for numCard icons under the root effect's Locator child, each named
	/// Locator plus the table number in two digits, e.g. 3 gives Locator03. The first successful
	/// result is cached and returned on later calls whatever numCard they pass.
	/// </summary>
	private List<Transform> GetLocatorTransformList(int numCard)
	{
		if (m_rootEffectObject == null)
		{
			return null;
		}

		if (m_cachedCardLocator != null)
		{
			return m_cachedCardLocator;
		}

		int[] locatorNumList = null;
		switch (numCard)
		{
			case 1:		locatorNumList = LOCATOR_NUM_LIST_01;		break;
			case 2:		locatorNumList = LOCATOR_NUM_LIST_02;		break;
			case 3:		locatorNumList = LOCATOR_NUM_LIST_03;		break;
			case 4:		locatorNumList = LOCATOR_NUM_LIST_04;		break;
			case 5:		locatorNumList = LOCATOR_NUM_LIST_05;		break;
		}

		// Counts outside 1 to 5 have no table and return null without caching.
		if (locatorNumList == null)
		{
			return null;
		}

		List<Transform> retList = new List<Transform>(numCard);
		Transform locator = m_rootEffectObject.transform.FindChild(EF_SS_DECKATTRATTACK_LOC_PREFIX);

		if (locator == null)
		{
			return null;
		}

		for (int i = 0; i < numCard; ++i)
		{
			Transform trans = locator.FindChild(EF_SS_DECKATTRATTACK_LOC_PREFIX + locatorNumList[i].ToString("D2"));
			retList.Add(trans);
		}

		m_cachedCardLocator = retList;
		return retList;
	}

	/// <summary>
	/// Maps the distinct attribute count to a damage value: counts 1 to 4 use SSParam through
	/// SSParam4 and 5 uses SSParam7; a count of 0 matches no case.
	/// </summary>
	void SetupDamageParam()
	{
		int num = GetDeckMainAndSubAttrTypeCount();
		switch (num)
		{
			case 1:	m_damageParam  = SSParam; break;
			case 2:	m_damageParam  = SSParam2; break;
			case 3:	m_damageParam  = SSParam3; break;
			case 4:	m_damageParam  = SSParam4; break;
			case 5:	m_damageParam  = SSParam7; break;
		}

	}

	/// <summary>
	/// Applies one hit per gathered target with the caster's attribute, then sets the guard, so
	/// later calls from the animation event or the end command do nothing.
	/// </summary>
	private void AddSSDamageEvent()
	{
		if (m_isDamaged)
		{
			return;
		}

		int numTarget = m_targetList.Count;
		for(int i=0; i<numTarget; ++i)
		{
			AddSSDamage(m_targetList[i], m_mainAttr, false);
		}

		m_isDamaged = true;
	}

	/// <summary>
	/// Builds the damage for one target from the card's buff values, the attribute tier and, for
	/// percent skills, the card's final attack.
	/// </summary>
	private void AddSSDamage(Enemy target, int attr, bool isLast)
	{
		int attribBonus = 0;
		float atkMagBonus = 0;
		_card.GetAttackUpBuff(out atkMagBonus, out attribBonus);

		SkillData skillData = _card.param.spSkillData;

		// ダメージ設定
		SetupDamageParam();
		int damageParam = m_damageParam;

		int finalParam = 0;

		// Percent skills add the tier to the magnification as a fraction, e.g. damageParam 150
		// adds 1.5; other skills use the tier value directly as the damage base.
		if (skillData.paramType == SkillData.PARAM_PERCENT)
		{
			finalParam = _card.CalcFinalAdvAttack();

			//ここだけ*〜% られてたので、合わせて式変える
			atkMagBonus += (float)(damageParam / 100.0f);
		}
		else
		{
			finalParam = damageParam;
		}

		SkillData.ContructParam param = EL_Singleton<EnemyManager>.GetInstance().MakeSpSkillDamageParam(_card, target, attr, finalParam, atkMagBonus, attribBonus, damageParam, 0, (SkillData.Type)skillData.type, new Enemy.Damage.EffectType?(Enemy.Damage.EffectType.Invalid), false);
		param.isLast = isLast;
		target.AddSSDamage(param, true);
	}

	/// <summary>
	/// Handles animation event strings split on '-'. A first part starting with SPACTION runs
	/// SPACTION_TYPE n from the second part; any other string with at least three parts shakes the
	/// effect camera. Events are ignored once the camera root is gone.
	/// </summary>
	public override void EventFuncSpAction(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return;
		}

		if (m_camRootObj == null)
		{
			return;
		}

		//処理が来たら、
		//処理毎にパラメータ読んで色々やる
		string[] value2 = value.Split('-');

		if(value2[0].IndexOf("SPACTION") == 0)
		{
			// The part after the dash must parse as an integer; a number with no matching case is
			// ignored.
			int spActionType = int.Parse(value2[1]);
			switch((SPACTION_TYPE)spActionType)
			{ 
				case SPACTION_TYPE.DestroyChargeObj:
					if(m_chargeObj != null) {
						UnityEngine.Object.Destroy(m_chargeObj);
					}
					break;

				case SPACTION_TYPE.AddSSDamage:
					AddSSDamageEvent();
					break;

			}
		}
		else
		{
			if(value2.Length < 3) {
				return;
			}

			// Strength is given in hundredths and time in frames at 30 fps, e.g. parts 50 and 15
			// shake by 0.5 for 0.5 s.
			float strength	= (float.Parse(value2[1]) / 100);
			float time		= (float.Parse(value2[2]) * (1f / 30f));
			iTween.ShakePosition(m_camRootObj, iTween.Hash("x", strength, "y", strength, "islocal", true, "time", time));
		}
	}

	/// <summary>
	/// Unlike CommandEnd, this also destroys the three bundle templates, and it does not restore
	/// the camera, UI or deck scale here.
	/// </summary>
	public override void OnSoftwareReset()
	{
		if(m_rootEffectObject != null) {
			GameObject.Destroy(m_rootEffectObject);
			m_rootEffectObject = null;
		}

		if(m_rootOtherEffectObject != null) {
			GameObject.Destroy(m_rootOtherEffectObject);
			m_rootOtherEffectObject = null;
		}

		if(m_rootAttrEffectObject != null) {
			GameObject.Destroy(m_rootAttrEffectObject);
			m_rootAttrEffectObject = null;
		}

		if (m_camRootObj != null)
		{
			UnityEngine.Object.Destroy(m_camRootObj);
			m_camRootObj = null;
		}
		
		if (m_chargeObj != null)
		{
			UnityEngine.Object.Destroy(m_chargeObj);
			m_chargeObj = null;
		}

		if (m_bgRoot != null)
		{
			UnityEngine.Object.Destroy(m_bgRoot);
			m_bgRoot = null;
		}

		if (m_effectRoot != null)
		{
			UnityEngine.Object.Destroy(m_effectRoot);
			m_effectRoot = null;
		}

		SetActiveFaceEffect(false);

		base.OnSoftwareReset();
	}

	private void SetActiveFaceEffect(bool enable)
	{
		if (m_cardList == null)
		{
			return;
		}

		for (int i = 0; i < m_cardList.Count; ++i)
		{
			m_cardList[i].SetActiveFaceEffect(enable);
		}
	}

	/// <summary>
	/// Clones one sub-effect per deck attribute: the template child is chosen by attribute and
	/// placed at the local origin of the child of loc whose index equals the attribute value. At
	/// most min(attribute count, child count) entries are handled.
	/// </summary>
	private void SetLocatorSubEffectSameNumber(Transform loc, GameObject effRoot, string nameF, string nameW, string nameT, string nameD, string nameL)
	{
		if (loc == null || effRoot == null)
		{
			return;
		}

		int max = (m_deckMainAndSubAttrList.Count <= loc.childCount) ? m_deckMainAndSubAttrList.Count : loc.childCount;
		for (int i = 0; i < max; ++i)
		{
			Transform effectTr = null;

			switch (m_deckMainAndSubAttrList[i])
			{
				case (int)Card.Attribute.FIRE:		effectTr = effRoot.transform.FindChild(nameF);		break;
				case (int)Card.Attribute.WATER:		effectTr = effRoot.transform.FindChild(nameW);		break;	
				case (int)Card.Attribute.THUNDER:	effectTr = effRoot.transform.FindChild(nameT);		break;
				case (int)Card.Attribute.DARK:		effectTr = effRoot.transform.FindChild(nameD);		break;
				case (int)Card.Attribute.LIGHT:		effectTr = effRoot.transform.FindChild(nameL);		break;
			}

			if (effectTr != null)
			{
				GameObject effectObj = (GameObject)GameObject.Instantiate(effectTr.gameObject);
				effectObj.transform.parent = loc.GetChild(m_deckMainAndSubAttrList[i]);
				effectObj.transform.localPosition = Vector3.zero;
				effectObj.transform.localRotation = Quaternion.identity;
				effectObj.transform.localScale = Vector3.one;
			}
		}
	}

	/// <summary>
	/// Creates one icon per deck attribute under parent at posList[attribute value], in sorted
	/// attribute order; an attribute whose template child is missing gets no icon, so
	/// m_attrIconList can be shorter than the attribute list.
	/// </summary>
	private void CreateAttrIconOrder(Vector3[] posList, Transform parent, GameObject effRoot, string nameF, string nameW, string nameT, string nameD, string nameL)
	{
		if (posList == null || effRoot == null)
		{
			return;
		}

		// Clearing first keeps icons from an earlier call out of the locator pairing.
		m_attrIconList.Clear();

		int max = m_deckMainAndSubAttrList.Count;
		for (int i = 0; i < max; ++i)
		{
			Transform effectTr = null;

			switch (m_deckMainAndSubAttrList[i])
			{
				case (int)Card.Attribute.FIRE:		effectTr = effRoot.transform.FindChild(nameF);		break;
				case (int)Card.Attribute.WATER:		effectTr = effRoot.transform.FindChild(nameW);		break;	
				case (int)Card.Attribute.THUNDER:	effectTr = effRoot.transform.FindChild(nameT);		break;
				case (int)Card.Attribute.DARK:		effectTr = effRoot.transform.FindChild(nameD);		break;
				case (int)Card.Attribute.LIGHT:		effectTr = effRoot.transform.FindChild(nameL);		break;
			}

			if (effectTr != null)
			{
				GameObject effectObj = (GameObject)GameObject.Instantiate(effectTr.gameObject);
				effectObj.transform.parent = parent;
				effectObj.transform.localPosition = posList[m_deckMainAndSubAttrList[i]];
				effectObj.transform.localRotation = Quaternion.identity;
				effectObj.transform.localScale = Vector3.one;
				m_attrIconList.Add(effectObj);
			}
		}
	}

	/// <summary>
	/// Returns the Animation clip length on the template, taken from the root when both names match
	/// and from the named child otherwise, or 0 when any piece is missing.
	/// </summary>
	private float GetAnimationTime(string assetName, string animPath)
	{
		float time = 0f;
		GameObject go = EL_Singleton<BattleSkillManager>.I.SearchBundleResource(assetName);
		if(go != null)
		{
			Transform tr = (assetName != animPath) ? go.transform.FindChild(animPath) : go.transform;
			if(tr != null)
			{
				Animation anim = tr.GetComponent<Animation>();
				if(anim != null && anim.clip != null) {
					time = anim.clip.length;
				}
			}
		}

		return time;
	}

	/// <summary>
	/// Adds the per-attribute charge sub-effects, such as ChargeSubEffect_Fire, under the charge
	/// object's Locator children.
	/// </summary>
	private void SetChargeSubEffect(GameObject chargeObj)
	{
		string nameF = EF_SS_DECKATTRATTACK_CHARGE_SUB_EFFECT + EF_SS_DECKATTRATTACK_ATTR_FIRE;
		string nameW = EF_SS_DECKATTRATTACK_CHARGE_SUB_EFFECT + EF_SS_DECKATTRATTACK_ATTR_WATER;
		string nameT = EF_SS_DECKATTRATTACK_CHARGE_SUB_EFFECT + EF_SS_DECKATTRATTACK_ATTR_THUNDER;
		string nameD = EF_SS_DECKATTRATTACK_CHARGE_SUB_EFFECT + EF_SS_DECKATTRATTACK_ATTR_DARK;
		string nameL = EF_SS_DECKATTRATTACK_CHARGE_SUB_EFFECT + EF_SS_DECKATTRATTACK_ATTR_LIGHT;

		BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.I;
		
		Transform chargeObjLoc = chargeObj.transform.FindChild(EF_SS_DECKATTRATTACK_LOC_PREFIX);
		GameObject chargeSubAssetObj = battleSkillMgr.SearchBundleResource(EF_SS_DECKATTRATTACK_CHARGE_SUB_EFFECT);
		SetLocatorSubEffectSameNumber(chargeObjLoc, chargeSubAssetObj, nameF, nameW, nameT, nameD, nameL);
	}

	/// <summary>
	/// Same as SetChargeSubEffect, but for the attack: the locator sits under the DAA_ATK child,
	/// and nothing is added when that child is missing.
	/// </summary>
	private void SetAttackSubEffect(GameObject atkObj)
	{
		Transform atkTr = atkObj.transform.FindChild(EF_SS_DECKATTRATTACK_ATK_ANIM);
		if (atkTr == null)
		{
			return;
		}

		string nameF = EF_SS_DECKATTRATTACK_ATK_SUB_EFFECT + EF_SS_DECKATTRATTACK_ATTR_FIRE;
		string nameW = EF_SS_DECKATTRATTACK_ATK_SUB_EFFECT + EF_SS_DECKATTRATTACK_ATTR_WATER;
		string nameT = EF_SS_DECKATTRATTACK_ATK_SUB_EFFECT + EF_SS_DECKATTRATTACK_ATTR_THUNDER;
		string nameD = EF_SS_DECKATTRATTACK_ATK_SUB_EFFECT + EF_SS_DECKATTRATTACK_ATTR_DARK;
		string nameL = EF_SS_DECKATTRATTACK_ATK_SUB_EFFECT + EF_SS_DECKATTRATTACK_ATTR_LIGHT;

		BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.I;

		Transform atkObjLoc = atkTr.transform.FindChild(EF_SS_DECKATTRATTACK_LOC_PREFIX);
		GameObject atkSubAssetObj = battleSkillMgr.SearchBundleResource(EF_SS_DECKATTRATTACK_ATK_SUB_EFFECT);
		SetLocatorSubEffectSameNumber(atkObjLoc, atkSubAssetObj, nameF, nameW, nameT, nameD, nameL);
	}

	private void CreateAttrIcon(Vector3[] posList, Transform parent)
	{
		string nameF = EF_SS_DECKATTRATTACK_ATTR_ICON + EF_SS_DECKATTRATTACK_ATTR_FIRE;
		string nameW = EF_SS_DECKATTRATTACK_ATTR_ICON + EF_SS_DECKATTRATTACK_ATTR_WATER;
		string nameT = EF_SS_DECKATTRATTACK_ATTR_ICON + EF_SS_DECKATTRATTACK_ATTR_THUNDER;
		string nameD = EF_SS_DECKATTRATTACK_ATTR_ICON + EF_SS_DECKATTRATTACK_ATTR_DARK;
		string nameL = EF_SS_DECKATTRATTACK_ATTR_ICON + EF_SS_DECKATTRATTACK_ATTR_LIGHT;

		BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.I;
		GameObject attrObjAssetObj = battleSkillMgr.SearchBundleResource(EF_SS_DECKATTRATTACK_ATTR_ICON);
		CreateAttrIconOrder(posList, parent, attrObjAssetObj, nameF, nameW, nameT, nameD, nameL);
	}

	/// <summary>
	/// Values index CAMERA_ANIM_NAMELIST; MAX equals the number of entries and is not played
	/// anywhere in this class.
	/// </summary>
	private enum CAMERA_ANIM_TYPE
	{
		START = 0,
		ATK1,
		ATK2,
		MAX
	}

	//!< アニメーションイベント(SPACTION-番号)の処理.
	private enum SPACTION_TYPE
	{
		/// <summary>
		/// Numbers carried by SPACTION-n animation events: 0 destroys the charge object and 1
		/// applies damage.
		/// </summary>
		DestroyChargeObj = 0,
		AddSSDamage,
	}
}
