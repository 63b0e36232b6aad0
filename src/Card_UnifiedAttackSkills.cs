/*
 * Sets up, plays and tears down the unified attack special skill, which fires a main-attribute
 * blast and then a sub-attribute blast. Each blast's damage is scaled by how many deck cards share
 * its attribute. PreCalculate works out attributes, damage and cue times, builds the effect
 * objects and post effects. CreateCommandList then turns those times into timed callbacks: start,
 * hide the HP bar, show it again, first explosion, second explosion, camera return and end.
 * Targeting falls back through a chain of Check filters that share the main/sub flag in
 * m_isSubForTarget. The file also holds a MsgPack-serialisable skill parameter bag, the
 * weaken-attack attribute effect picker and the absolute-guard recover skill hooks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MadLevelManager;

public partial class Card : Character {
	private partial class SpecialSkill_WeakenAttack : SpecialSKill_CmdBase {
		/// <summary>
		/// Instantiates the effect that matches an attribute bit mask and returns null when no bit
		/// from 1 to 16 is set. When several bits are set, the lowest one decides, so a mask of 6
		/// (bits 2 and 4) gets the Water effect.
		/// </summary>
		private GameObject GenerateWeakenAttrEffect(int attrBit) {
			GameObject instanceObj = null;

			// A mask of exactly 31 has all five low bits set and gets its own effect, looked up by
			// the name-only search rather than the ES resource search used for single attributes.
			if(attrBit == 31) {
				instanceObj = EL_Singleton<BattleSkillManager>.I.SearchAndInstantiate("EF_CH_WeakenAttack_Enemy_Last");
			} else {
				// Bits are tested from lowest to highest in an else-if chain, so only one effect
				// is ever created.
				if((attrBit&1) > 0) {
					instanceObj = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_EN_WeakenAttr_Fire_woapymhn");
				}
				else if((attrBit&2) > 0) {
					instanceObj = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_EN_WeakenAttr_Water_9xfodjk4");
				}
				else if((attrBit&4) > 0) {
					instanceObj = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_EN_WeakenAttr_Thunder_h5trbvjc");
				}
				else if((attrBit&8) > 0) {
					instanceObj = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_EN_WeakenAttr_Dark_vwmpx8ga");
				}
				else if((attrBit&16) > 0) {
					instanceObj = EL_Singleton<BattleSkillManager>.I.SearchESResourceAndInstantiate("EF_EN_WeakenAttr_Light_d9dsx73i");
				}
			}

			// Stays null for a mask such as 0 or 32 that sets none of the tested bits, so callers
			// must handle a null result.
			return instanceObj;
		}
	}

	/** 特殊スキルパラメーター格納クラス */
	public class SpSkillParam
	{
		/** 特殊スキルタイプ */
		public Card.ParamCategory paramCategory;

		/** 特殊スキルパラメーター */
		public int param;
		/// <summary>
		/// Extra slots follow the same untyped int convention as param; their meaning depends on
		/// paramCategory.
		/// </summary>
		public int param2;
		public int param3;
		public int param4;
		public int param5;
		public int param6;
		public int param7;

		/** 召喚スキルのパラメーター */
		public int throughType;
		/// <summary>
		/// Paired with throughType as parameters for summon-type skills.
		/// </summary>
		public int chargeTurn;

		/** パラメーターパック化 */
		static public string Pack( SpSkillParam p ){
			// Packs every public field with MsgPack and returns it in string form, so Unpack must
			// be given a string produced this way.
			var packer = new MsgPack.ObjectPacker();
			return packer.PackAndStringizing(p);
		}

		/** パラメーターアンパック化 */
		static public SpSkillParam Unpack( string pack ){
			// Reverses Pack: the string is turned back into bytes by the same packer type and then
			// unpacked into a new SpSkillParam.
			var packer = new MsgPack.ObjectPacker();
			byte[] bytes = packer.GetBytes( pack );
			return packer.Unpack<SpSkillParam>( bytes );
		}
	}

	/// <summary>
	/// Runs the two-shot unified attack as timed commands: PreCalculate must fill the attribute,
	/// damage and timing fields before CreateCommandList reads the times, and CommandEnd or
	/// OnSoftwareReset destroys the instances.
	/// </summary>
	public class SpecialSkill_UnifiedAttack : SpecialSKill_CmdBase {
		//------------------------------------------------------------------------
		// 定義
		//------------------------------------------------------------------------
		private readonly int MAX_MATCH_COUNT = 5;
		/// <summary>
		/// Effects switch to the High variants only when the match count reaches this value, which
		/// equals the MAX_MATCH_COUNT clamp, so only a full five-card match gets them.
		/// </summary>
		private readonly int HIGH_MODE_COUNT = 5;
		/// <summary>
		/// Indexed by the clamped match count 0 to 5: for example, three matching cards give 0.20,
		/// while five give the full 1.00, a jump from the 0.25 at four.
		/// </summary>
		private readonly float[] UNIFIEDATTACK_DAMAGE_RATIO = 
			new float[] { 0.05f, 0.10f, 0.15f, 0.20f, 0.25f, 1.00f };
		//演出実行開始
		private readonly float INVOKE_TIME_START;
		//ＨＰバー表示OFF
		private readonly float DEFAUTL_HP_INACTIVE = 0.10f;
		//ＨＰバー表示ON
		private readonly float DEFAUTL_HP_ACTIVE = 2.00f;
		//爆発１発目
		private readonly float DEFAULT_EXP1 = 2.10f;
		//爆発２発目
		private readonly float DEFAULT_EXP2 = 2.60f;
		//カメラ戻し
		private readonly float DEFAULT_CAM_RETURN = 5.00f;
		//再生終了
		private readonly float DEFAULT_FIN = 5.50f;

		//------------------------------------------------------------------------
		// 静的データ
		//------------------------------------------------------------------------
		private static readonly string EF_SS_UNIFIEDATTACK_COMMON_ROOT = "Root";
		/// <summary>
		/// Child paths searched under the instantiated action root: the card image, the locator
		/// tree, the blur locator tree and the left and right shot and explosion points.
		/// </summary>
		private static readonly string PATH_UNIFIEDATTACK_COMMON_BLUR_LOCATOR = "BlurLocator";
		private static readonly string PATH_UNIFIEDATTACK_COMMON_CARD = "Card";
		private static readonly string PATH_UNIFIEDATTACK_COMMON_LOCATOR = "Locator";
		private static readonly string PATH_UNIFIEDATTACK_COMMON_Shot_L = "Shot_L";
		private static readonly string PATH_UNIFIEDATTACK_COMMON_Shot_R = "Shot_R";
		private static readonly string PATH_UNIFIEDATTACK_COMMON_Exp_L = "EXP_L";
		private static readonly string PATH_UNIFIEDATTACK_COMMON_Exp_R = "EXP_R";
		
		/// <summary>
		/// Blur locators are looked up as this prefix plus the locator name given in an
		/// SPACTION-BLUR event.
		/// </summary>
		private static readonly string EF_SS_UNIFIEDATTACK_LOCATOR_BLUR_PREFIX = "locator_blur_";
		/// <summary>
		/// State and mode parts are joined as State_Mode, for example CHG_High, to name a child
		/// inside the attribute effect bundle.
		/// </summary>
		private static readonly string EF_SS_UNIFIEDATTACK_STATE_CHARGE = "CHG";
		private static readonly string EF_SS_UNIFIEDATTACK_STATE_SHOT = "Shot";
		private static readonly string EF_SS_UNIFIEDATTACK_STATE_EXPLOSION = "EXP";
		private static readonly string EF_SS_UNIFIEDATTACK_MODE_LOW = "Low";
		private static readonly string EF_SS_UNIFIEDATTACK_MODE_HIGH = "High";

		/// <summary>
		/// Keys read from the ABPController on the action object; each one overrides the matching
		/// DEFAULT time when present.
		/// </summary>
		private static readonly string INVOKE_TIME_HPINACTIVE = "HP_INACT";
		private static readonly string INVOKE_TIME_HPACTIVE = "HP_ACT";
		private static readonly string INVOKE_TIME_EXP1 = "EXP1";
		private static readonly string INVOKE_TIME_EXP2 = "EXP2";
		private static readonly string INVOKE_TIME_CAM_RETURN = "CAM_RETURN";
		private static readonly string INVOKE_TIME_FIN = "FIN";

		/// <summary>
		/// Full-strength attack values before the match ratio: the main value comes from SSParam,
		/// the sub value from SSParam3, and each adds the awakening bonus.
		/// </summary>
		private int m_mainMaxAtkParam;
		private int m_subMaxAtkParam;
		/// <summary>
		/// Awakening bonus skill data; its param and param3 are added to the main and sub maximum
		/// attack.
		/// </summary>
		private SkillData m_awakeAddSkill;

		/// <summary>
		/// Number of deck cards with the attribute, clamped to 5; it picks both the damage ratio
		/// and the High/Low effect mode.
		/// </summary>
		private int m_mainMatchCount;
		private int m_mainAtkParam;
		private int m_subMatchCount;
		private int m_subAtkParam;

		/// <summary>
		/// Attribute indices; -1 until PreCalculate resolves them.
		/// </summary>
		private int m_mainAttr = -1;
		private int m_subAttr = -1;

		/// <summary>
		/// Bundle names chosen per attribute; they prefix the child paths used to instantiate
		/// charge, shot and explosion effects.
		/// </summary>
		private string m_mainAssetName = string.Empty;
		private string m_subAssetName = string.Empty;

		/// <summary>
		/// Camera found inside the action effect; it replaces the battle camera while the cut-in
		/// plays and is also the gate for SP action events.
		/// </summary>
		private Camera m_exCamera;
		/// <summary>
		/// Instance of the common Root animation; its children hold the camera, card texture and
		/// locators, and destroying it ends the cut-in.
		/// </summary>
		private GameObject m_actObj;

		/// <summary>
		/// Per-attribute effect instances, created hidden and shown only once parented to a locator
		/// in CommandStart.
		/// </summary>
		private GameObject m_mainAttrChargeObj;
		private GameObject m_mainAttrShotObj;
		private GameObject m_mainAttrExplosionObj;
		private GameObject m_subAttrChargeObj;
		private GameObject m_subAttrShotObj;
		private GameObject m_subAttrExplosionObj;

		private Transform m_locatorRoot;
		private Transform m_blurLocatorRoot;

		/// <summary>
		/// Cue times in seconds; they start from the DEFAULT constants and may be overridden by the
		/// action object's ABPController values.
		/// </summary>
		private float m_hpInactiveTime;
		private float m_hpActiveTime;
		private float m_expTime1;
		private float m_expTime2;
		private float m_camReturnTime;
		private float m_endTime;
		/// <summary>
		/// Shared with the Check filter chain, whose delegates take only the list, to tell them
		/// whether to score affinity with the main or the sub attribute.
		/// </summary>
		private bool m_isSubForTarget;
		/// <summary>
		/// Set only when CommandStart actually swapped cameras and hid the field; CameraReturn and
		/// CommandEnd restore the screen only if it is true.
		/// </summary>
		private bool m_isSceenChange;
		//------------------------------------------------------------------------
		// クラス
		//------------------------------------------------------------------------
		public SpecialSkill_UnifiedAttack( Card card ) : base(card) { }
		//------------------------------------------------------------------------
		protected override void PreCalculate(Card card){
			// The main attribute comes from the skill data's attribute bits, while the sub
			// attribute comes from the bit value stored in SSParam2.
			SkillData spSkillData = card.param.spSkillData;
			
			m_awakeAddSkill = _card.CalcSpecialSkillParamUp(SkillData.Type.UnifiedAttack);
			
			m_mainAttr = Utils.GetAttrIndexByAttrBit(spSkillData.MakeAttributeBit());
			m_subAttr = Utils.GetAttrIndexByAttrBit(SSParam2);

			m_mainMaxAtkParam = SSParam + m_awakeAddSkill.param;
			m_subMaxAtkParam = SSParam3 + m_awakeAddSkill.param3;

			// Both match counts must be set before InstantiateSkillEffect, because it picks High
			// or Low variants from them.
			m_mainMatchCount = Mathf.Min(EL_Singleton<DeckManager>.GetInstance().GetContainsAttrCount(m_mainAttr), MAX_MATCH_COUNT);
			
			// Example: SSParam 1000 plus an awakening bonus of 200 gives 1200; with three matching
			// cards that is 1200 × 0.20 = 240, and FloorToInt drops any fraction.
			m_mainAtkParam = Mathf.FloorToInt(m_mainMaxAtkParam * UNIFIEDATTACK_DAMAGE_RATIO[m_mainMatchCount]);
			
			m_subMatchCount = Mathf.Min(EL_Singleton<DeckManager>.GetInstance().GetContainsAttrCount(m_subAttr), MAX_MATCH_COUNT);
			
			m_subAtkParam = Mathf.FloorToInt(m_subMaxAtkParam * UNIFIEDATTACK_DAMAGE_RATIO[m_subMatchCount]);
			
			// スキルエフェクト生成
			InstantiateSkillEffect();
			
			// Defaults apply when the action object is missing or lacks the keys; the clip length,
			// when one exists, replaces only the end time.
			m_hpInactiveTime = DEFAUTL_HP_INACTIVE;
			m_hpActiveTime = DEFAUTL_HP_ACTIVE;
			m_expTime1 = DEFAULT_EXP1;
			m_expTime2 = DEFAULT_EXP2;
			m_camReturnTime = DEFAULT_CAM_RETURN;
			m_endTime = DEFAULT_FIN;
			if(m_actObj != null) {
				Animation anim = m_actObj.GetComponent<Animation>();
				if(anim != null && anim.clip != null) {
					m_endTime = anim.clip.length;
				}
				// The controller is added and initialised here so its named float values can be
				// read; each GetFloat call falls back to the value already held.
				ABPController command = m_actObj.AddComponent<ABPController>();
				command.Initialize();
				m_hpInactiveTime = command.GetFloat(INVOKE_TIME_HPINACTIVE, m_hpInactiveTime);
				m_hpActiveTime = command.GetFloat(INVOKE_TIME_HPACTIVE, m_hpActiveTime);
				m_expTime1 = command.GetFloat(INVOKE_TIME_EXP1, m_expTime1);
				m_expTime2 = command.GetFloat(INVOKE_TIME_EXP2, m_expTime2);
				m_camReturnTime = command.GetFloat(INVOKE_TIME_CAM_RETURN, m_camReturnTime);
				m_endTime = command.GetFloat(INVOKE_TIME_FIN, m_endTime);
				// Keeps the end cue no earlier than the camera return. For example, a 4.0 s clip
				// with CAM_RETURN at 5.0 ends at 5.0, so the camera is restored before objects are
				// destroyed.
				if(m_endTime < m_camReturnTime) {
					m_endTime = m_camReturnTime;
				}
			}
			//ＰＯＳＴＥＦＦＥＣＴ有効化
			if(m_rootEffectObject != null) {
				/* ポストエフェクト設定. */
				 PostEffectSetting[] settings = m_rootEffectObject.GetComponentsInChildren<PostEffectSetting>(true);
				// Only the first PostEffectSetting found under the root effect is applied,
				// including settings on inactive children.
				if(settings!=null && settings.Length>0) {
					PostEffectSetting setting = settings[0];
					for(int index=0; index<setting.Datas.Length; ++index) {
						PostEffectSetting.Data data = setting.Datas[index];
						/* カスタム機能適応の場合、マテリアルを作り直す. */
						Material mat = null;
						if(data.material!=null) {
							// The material is cloned so the mask vector is written to this skill's
							// copy instead of the shared asset.
							mat = (Material)GameObject.Instantiate(data.material);
							Vector4 mask = PostEffectController.GetMaterialMaskVector(data.maskType);
							if(mat.HasProperty("_Mask")==true) {
								//マスク対応シェーダだったらマスク反映.　
								mat.SetVector("_Mask", mask);
							}
						}
						// An entry without a material is still created, with a null material, and
						// registered with its enabled flag.
						PostEffectBase efc = PostEffectController.CreateEffect(data.type, mat);
						efc.Enabled = data.enabled;
						EL_Singleton<PostEffectController>.I.AddPostEffect(efc);
					}
				}
			}
		}
		//------------------------------------------------------------------------
		private void InstantiateSkillEffect() {
			// Clears any earlier bundle request list, then registers the common animation and both
			// attribute bundles before searching them.
			BattleSkillManager manager = EL_Singleton<BattleSkillManager>.GetInstance();
			
			manager.ClearBundleResourceList();
			{
				// Asset names depend on m_mainAttr and m_subAttr, so PreCalculate must set those
				// before calling here.
				m_mainAssetName = GetAssetBundleNameByAttr(m_mainAttr);
				m_subAssetName = GetAssetBundleNameByAttr(m_subAttr);
				
				// 基本アニメーション
				if(!string.IsNullOrEmpty("EF_UnifiedAttack_569pqj8l")) {
					manager.MakeBundleResourceList("EF_UnifiedAttack_569pqj8l", false);
				}
				
				// 属性エフェクト
				if(!string.IsNullOrEmpty(m_mainAssetName)) {
					manager.MakeBundleResourceList(m_mainAssetName, true);
				}
				if(!string.IsNullOrEmpty(m_subAssetName)) {
					manager.MakeBundleResourceList(m_subAssetName, true);
				}
			}
			
			// The root found here is only looked up, not instantiated; the visible copy is the
			// Root child instantiated into m_actObj.
			m_rootEffectObject = manager.SearchBundleEffectObject("EF_UnifiedAttack_569pqj8l");
			
			// アクションエフェクト取り出し
			if(m_rootEffectObject != null) {
				// アクションエフェクト生成
				m_actObj = manager.SearchAndInstantiate(EF_SS_UNIFIEDATTACK_COMMON_ROOT);
				
				if(m_actObj != null) {
					//効果音再生用
					SetupAEVListener(m_actObj);
					
					// Kept hidden until CommandStart; it is attached to the card so it is
					// registered before it is ever shown.
					m_actObj.SetActive(false);
					// 作成したオブジェクトが勝手に消えないよう登録を行ってから表示を行う
					Utils.AttachNotifyObject(m_actObj, _card.gameObject, false);

					// Either locator may be missing; SetObjectToLocator and the blur handler then
					// quietly skip their work.
					m_locatorRoot = m_actObj.transform.Find(PATH_UNIFIEDATTACK_COMMON_LOCATOR);

					m_blurLocatorRoot = m_actObj.transform.Find(PATH_UNIFIEDATTACK_COMMON_BLUR_LOCATOR);
				}
			}
			
			// 属性使用エフェクト取り出し
			string modeHighLow = m_mainMatchCount >= HIGH_MODE_COUNT ? EF_SS_UNIFIEDATTACK_MODE_HIGH : EF_SS_UNIFIEDATTACK_MODE_LOW;
			// Child names become, for example, CHG_Low or EXP_High, and the search path is the
			// bundle name, a slash and this name.
			string chargeModeStr = EF_SS_UNIFIEDATTACK_STATE_CHARGE + "_" + modeHighLow;
			string shotModeStr = EF_SS_UNIFIEDATTACK_STATE_SHOT + "_" + modeHighLow;
			string explosionModeStr = EF_SS_UNIFIEDATTACK_STATE_EXPLOSION + "_" + modeHighLow;
			GameObject mainModelRoot = manager.SearchBundleEffectObject(m_mainAssetName);
			if(mainModelRoot != null) {
				// Each instance gets a sound-event listener and is disabled; a missing child
				// simply leaves its field null.
				m_mainAttrChargeObj = manager.SearchAndInstantiate(m_mainAssetName + "/" + chargeModeStr);
				if(m_mainAttrChargeObj != null) {
					//効果音再生用
					SetupAEVListener(m_mainAttrChargeObj);
					m_mainAttrChargeObj.SetActive(false);
				}
				
				m_mainAttrShotObj = manager.SearchAndInstantiate(m_mainAssetName + "/" + shotModeStr);
				if(m_mainAttrShotObj != null) {
					//効果音再生用
					SetupAEVListener(m_mainAttrShotObj);
					m_mainAttrShotObj.SetActive(false);
				}
				
				m_mainAttrExplosionObj = manager.SearchAndInstantiate(m_mainAssetName + "/" + explosionModeStr);
				if(m_mainAttrExplosionObj != null) {
					//効果音再生用
					SetupAEVListener(m_mainAttrExplosionObj);
					m_mainAttrExplosionObj.SetActive(false);
				}
			}
			
			// The sub attribute picks its mode from its own match count, so one side can be High
			// while the other is Low.
			modeHighLow = m_subMatchCount >= HIGH_MODE_COUNT ? EF_SS_UNIFIEDATTACK_MODE_HIGH : EF_SS_UNIFIEDATTACK_MODE_LOW;
			chargeModeStr = EF_SS_UNIFIEDATTACK_STATE_CHARGE + "_" + modeHighLow;
			shotModeStr = EF_SS_UNIFIEDATTACK_STATE_SHOT + "_" + modeHighLow;
			explosionModeStr = EF_SS_UNIFIEDATTACK_STATE_EXPLOSION + "_" + modeHighLow;
			GameObject subModelRoot = manager.SearchBundleEffectObject(m_subAssetName);
			if(subModelRoot != null) {
				m_subAttrChargeObj = manager.SearchAndInstantiate(m_subAssetName + "/" + chargeModeStr);
				if(m_subAttrChargeObj != null) {
					//効果音再生用
					SetupAEVListener(m_subAttrChargeObj);
					m_subAttrChargeObj.SetActive(false);
				}
				
				m_subAttrShotObj = manager.SearchAndInstantiate(m_subAssetName + "/" + shotModeStr);
				if(m_subAttrShotObj != null) {
					//効果音再生用
					SetupAEVListener(m_subAttrShotObj);
					m_subAttrShotObj.SetActive(false);
				}
				
				m_subAttrExplosionObj = manager.SearchAndInstantiate(m_subAssetName + "/" + explosionModeStr);
				if(m_subAttrExplosionObj != null) {
					//効果音再生用
					SetupAEVListener(m_subAttrExplosionObj);
					m_subAttrExplosionObj.SetActive(false);
				}
			}
		}
		//------------------------------------------------------------------------
		protected override void CreateCommandList(){
			// Commands are added in cue order; all times come from PreCalculate, so that must have
			// run first.
			SpCommand command;
			
			//０秒で開始
			command = new SpCommand();
			command.invokeTime = INVOKE_TIME_START;
			command.funcAction = CommandStart;
			m_commandList.Add( command );
			/*ＨＰバー表示ＯＦＦ*/
			command = new SpCommand();
			command.invokeTime = m_hpInactiveTime;
			command.funcAction = InActiveHPBar;
			m_commandList.Add( command );
			/*ＨＰバー表示ＯＮ*/
			command = new SpCommand();
			command.invokeTime = m_hpActiveTime;
			command.funcAction = ActiveHPBar;
			m_commandList.Add( command );
			/*爆発１発目*/
			command = new SpCommand();
			command.invokeTime = m_expTime1;
			command.funcAction = ExplosionMain;
			m_commandList.Add( command );
			/*爆発２発目*/
			command = new SpCommand();
			command.invokeTime = m_expTime2;
			command.funcAction = ExplosionSub;
			m_commandList.Add( command );
			/*カメラ戻し*/
			command = new SpCommand();
			command.invokeTime = m_camReturnTime;
			command.funcAction = CameraReturn;
			m_commandList.Add( command );
			/*再生終了*/
			command = new SpCommand();
			command.invokeTime = m_endTime;
			command.funcAction = CommandEnd;
			m_commandList.Add( command );
		}
		//------------------------------------------------------------------------
		private void CommandStart() {
			// Without the action object the screen is left as it is and m_isSceenChange stays
			// false, so the later cues do no screen restoration.
			if(m_actObj == null) {
				return;
			}
			GameManager gm = EL_Singleton<GameManager>.GetInstance();
					
			m_actObj.SetActive(true);

			// The camera inside the effect is handed to the deck and post-effect systems, and the
			// special-skill layer is removed from its culling mask.
			m_exCamera = m_actObj.GetComponentInChildren<Camera>();
			if(m_exCamera != null) {
				EL_Singleton<DeckManager>.GetInstance().SetExternalCamera(m_exCamera);
				EL_Singleton<PostEffectController>.GetInstance().Register(m_exCamera);
				
				Utils.DisableCullingMaskForSpecialSkillLayer(m_exCamera);
			}
			
			// Charge and shot effects share one locator per side (main on the left, sub on the
			// right); explosions go to separate EXP points.
			SetObjectToLocator(m_mainAttrChargeObj, PATH_UNIFIEDATTACK_COMMON_Shot_L);
			SetObjectToLocator(m_mainAttrShotObj, PATH_UNIFIEDATTACK_COMMON_Shot_L);
			SetObjectToLocator(m_subAttrChargeObj, PATH_UNIFIEDATTACK_COMMON_Shot_R);
			SetObjectToLocator(m_subAttrShotObj, PATH_UNIFIEDATTACK_COMMON_Shot_R);
			SetObjectToLocator(m_mainAttrExplosionObj, PATH_UNIFIEDATTACK_COMMON_Exp_L);
			SetObjectToLocator(m_subAttrExplosionObj, PATH_UNIFIEDATTACK_COMMON_Exp_R);

			// Puts the card's large texture on the Card child's main material slot.
			Utils.SetTexture(m_actObj, PATH_UNIFIEDATTACK_COMMON_CARD , _card.param.bigTexture, "_MainTex");

			EL_Singleton<BattleSkillManager>.GetInstance().HideChainIcon();
			EL_Singleton<FieldBuffManager>.GetInstance().SetActiveBuffAll(false);
			EL_Singleton<BattleField>.GetInstance().HideBattleField();
			
			//カメラ切り替え
			gm.BattleCamera.gameObject.SetActive(false);

			EscapeBattleUI(0.5f);

			// Fades the background to black over 0.18 s; CameraReturn fades it back with the same
			// duration.
			ChangeBgColor(EL_Singleton<GameManager>.GetInstance().defaultMulBGColor, new Color(0F, 0F, 0F), 0.18f, "dummy");
			m_isSceenChange = true;
		}
		//------------------------------------------------------------------------
		private void SetObjectToLocator(GameObject obj, string locatorName) {
			// Leaves the object hidden when the locator tree, the object or the locator name is
			// missing, since activation happens only at the end.
			if(m_locatorRoot == null || obj == null || string.IsNullOrEmpty(locatorName) == true) {
				return;
			}
			
			Transform targetLocator = m_locatorRoot.Find(locatorName);
			
			if(targetLocator == null) {
				return;
			}

			// Local scale, position and rotation are reset after reparenting so the effect sits
			// exactly on the locator.
			obj.transform.parent = targetLocator;

			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;

			obj.SetActive(true);
		}
		//------------------------------------------------------------------------
		private void InActiveHPBar(){
			GameManager gm = EL_Singleton<GameManager>.GetInstance();
			// In defender or single 3D battles the quiz manager's enemy UI is hidden and stays
			// hidden until CommandEnd; in other modes the enemy manager's UI is hidden.
			if(gm.IsDefender() || gm.IsSingle3dBattle()) {
				EL_Singleton<QuizManager>.GetInstance().SetEnemyUIActivateFlag(false);
			} else {
				EL_Singleton<EnemyManager>.GetInstance().SetEnemyUIActivateFlag(false);
			}
		}
		//------------------------------------------------------------------------
		private void ActiveHPBar() {
			GameManager gm = EL_Singleton<GameManager>.GetInstance();
			// Only the non-quiz enemy UI comes back at this cue; the quiz UI is restored in
			// CommandEnd.
			if(!gm.IsDefender() && !gm.IsSingle3dBattle()) {
				EL_Singleton<EnemyManager>.GetInstance().SetEnemyUIActivateFlag(true);
			}
		}
		//------------------------------------------------------------------------
		private void ExplosionMain() {
			// Hits every living enemy for an all-target skill, or else one enemy picked by
			// GetAttackFinalTarget; a dead pick gets no damage.
			if(IsTargetAll() == true) {
				Enemy[] enemys = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
				for(int i = 0, count = enemys.Length; i < count; i++) {
					if(enemys[i] != null && !enemys[i].IsDead()) {
						// The main blast passes isLast false; the sub blast at EXP2 is the one
						// marked last.
						AddSSDamage(enemys[i], m_mainAttr, m_mainAtkParam, false);
					}
				}
			} else {
				Enemy target = GetAttackFinalTarget(false);
				if(target!=null && target.IsDead()) {
					target = null;
				}
				if(target != null) {
					AddSSDamage(target, m_mainAttr, m_mainAtkParam, false);
				}
			}
		}
		//------------------------------------------------------------------------
		private void ExplosionSub() {
			// Same as ExplosionMain but uses the sub attribute and damage and asks targeting for
			// the sub target.
			if(IsTargetAll() == true) {
				Enemy[] enemys = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
				for(int i = 0, count = enemys.Length; i < count; i++) {
					if(enemys[i] != null && !enemys[i].IsDead()) {
						AddSSDamage(enemys[i], m_subAttr, m_subAtkParam, true);
					}
				}
			} else {
				Enemy target = GetAttackFinalTarget(true);
				if(target!=null && target.IsDead()) {
					target = null;
				}
				if(target != null) {
					AddSSDamage(target, m_subAttr, m_subAtkParam, true);
				}
			}
		}
		//------------------------------------------------------------------------
		private bool IsTargetAll(){
			// All-target is read from the skill data's target field, not from the attack
			// parameters.
			return _card.param.spSkillData.target == (int)(SkillData.Target.All);
		}
		//------------------------------------------------------------------------
		private void AddSSDamage(Enemy target, int attr, int attack, bool isLast) {
			// Filled by GetAttackUpBuff with the card's own damage-up values, without debuffs.
			int bluntAttack;
			float paramUp;

			//自分のダメージアップ取得（弱体は含まない）
			_card.GetAttackUpBuff(out paramUp, out bluntAttack);

			int attr_attack = 0;

			// Percent type: the card's final attack becomes the base and the skill value is added
			// to the multiplier, so 240 adds 2.40; flat type uses the value as the attack itself.
			if(_card.param.spSkillData.paramType == SkillData.PARAM_PERCENT) {
				attr_attack = _card.CalcFinalAdvAttack();
				paramUp += attack * 0.01f;
			} else {
				attr_attack = attack;
			}
			
			// The actual damage, including attribute handling, is computed by EnemyManager from
			// these inputs and then applied to the target.
			SkillData.ContructParam ssParam = EL_Singleton<EnemyManager>.GetInstance().MakeSpSkillDamageParam(_card, target, attr, attr_attack, paramUp, bluntAttack, 0, 0, SkillData.Type.UnifiedAttack, Enemy.Damage.EffectType.Invalid, isLast);
			target.AddSSDamage(ssParam, true);			
		}
		//------------------------------------------------------------------------
		private void CameraReturn() {
			// Restores the battle camera, field and background only if CommandStart changed them.
			if(m_isSceenChange == false) {
				return;
			}
			
			GameManager gm = EL_Singleton<GameManager>.GetInstance();
			gm.BattleCamera.gameObject.SetActive(true);

			EL_Singleton<BattleField>.GetInstance().ShowBattleField();

			ReturnBgColor(new Color(0F, 0F, 0F), 0f, 0.18f);

		}
		//------------------------------------------------------------------------
		private void CommandEnd() {
			// If the screen was never switched, only the effect objects are destroyed.
			if(m_isSceenChange == false) {
				ResetObject();
				return;
			}
			
			GameManager gm = EL_Singleton<GameManager>.GetInstance();
			if(gm.IsDefender() || gm.IsSingle3dBattle()) {
				EL_Singleton<QuizManager>.GetInstance().SetEnemyUIActivateFlag(true);
			}
			EL_Singleton<FieldBuffManager>.GetInstance().SetActiveBuffAll(true);
			EL_Singleton<DeckManager>.GetInstance().ResetExternalCamera();
			// The chain icon hidden at start returns only while a combo is running.
			if(EL_Singleton<QuestManager>.GetInstance().comboNum > 0){
				EL_Singleton<BattleSkillManager>.GetInstance().ShowChainIcon();
			}
			ReturnBattleUI(0.5f);
			ResetObject();
		}
		//------------------------------------------------------------------------
		private void ResetObject() {
			// The root effect reference is only dropped; the instantiated action and attribute
			// objects are destroyed.
			if(m_rootEffectObject != null) {
				m_rootEffectObject = null;
			}
			
			Utils.SafeDestroy(ref m_actObj);

			Utils.SafeDestroy(ref m_mainAttrChargeObj);
			Utils.SafeDestroy(ref m_mainAttrShotObj);
			Utils.SafeDestroy(ref m_mainAttrExplosionObj);
			Utils.SafeDestroy(ref m_subAttrChargeObj);
			Utils.SafeDestroy(ref m_subAttrShotObj);
			Utils.SafeDestroy(ref m_subAttrExplosionObj);
		}
		//------------------------------------------------------------------------
		private string GetAssetBundleNameByAttr(int attr) {
			string assetName = string.Empty;

			// Indices 0 to 4 map to five bundles; any other value, including -1, falls back to the
			// Water bundle.
			switch(attr) {
				case 0:
					assetName = "EF_UnifiedAttack_Fire_bxpjz0ne";
					break;
				case 1:
					assetName = "EF_UnifiedAttack_Water_q6l06835";
					break;
				case 2:
					assetName = "EF_UnifiedAttack_Thunder_0716utaa";
					break;
				case 3:
					assetName = "EF_UnifiedAttack_Dark_ffda8a0q";
					break;
				case 4:
					assetName = "EF_UnifiedAttack_Light_va208861";
					break;
				default:
					assetName = "EF_UnifiedAttack_Water_q6l06835";
					break;
			}

			return assetName;
		}
		//------------------------------------------------------------------------
		public override void EventFuncSpAction(string value) {
			// Events are ignored until CommandStart has found the effect camera.
			if(string.IsNullOrEmpty(value) == true) {
				return;
			}
			
			if(m_exCamera == null) {
				return;
			}
			
			//"SPACTION-BLUR-A-0.5-0-0-10-255"
			string[] valueKind = value.Split(new char[] { '-' });
			if(valueKind == null || valueKind.Length < 1) {
				return;
			}
			
			if(valueKind[0].IndexOf("SPACTION") == 0) {
				if(valueKind.Length > 1) {
					string paramWork1 = valueKind[1];

					if(paramWork1.IndexOf("BLUR") == 0) {
						EventFuncPlayBlurEffect(value);
					}
				}
			}
		}
		//------------------------------------------------------------------------
		private void EventFuncPlayBlurEffect(string scriptText) {
			// Needs at least eight tokens. With the example SPACTION-BLUR-A-0.5-0-0-10-255, the
			// locator is A, speed 0.5, column 0, row 0, remove frames 10 and life frames 255.
			string[] valueKind = scriptText.Split(new char[] { '-' });
			if(valueKind.Length < 8) {
				return;
			}
			
			if(m_blurLocatorRoot == null) {
				return;
			}
			
			string locatorName = valueKind[2];					//locator名
			// Parsing uses the default parse rules with no checks, so a malformed number throws
			// here.
			float speed = float.Parse(valueKind[3]);			//[秒]ブラー1枚あたりの生存時間
			int column = int.Parse(valueKind[4]);				//テクスチャの列数
			int row = int.Parse(valueKind[5]);					//テクスチャの行数
			int removeFrame = int.Parse(valueKind[6]);			//アニメーション中に消えていくフレーム数
			int lifeFrame = int.Parse(valueKind[7]);			//生存フレーム数

			// An unknown locator name falls back to the card's own transform as the blur origin.
			Transform baseLocator = m_blurLocatorRoot.Find(EF_SS_UNIFIEDATTACK_LOCATOR_BLUR_PREFIX + locatorName);
			if(baseLocator == null) {
				baseLocator = _card.gameObject.transform;
			}
			
			BlurEffectData data = new BlurEffectData( baseLocator, speed, column, row, removeFrame, lifeFrame );
			GameObject blurObj = new GameObject("BlurEffect");
			// The blur object is parented under the action object, which ResetObject destroys.
			blurObj.transform.parent = m_actObj.transform;
			QuizBlurEffect blurEffect = blurObj.AddComponent<QuizBlurEffect>();
			blurEffect.StartEffect(data);
		}
		//------------------------------------------------------------------------
		private Enemy GetAttackFinalTarget(bool isSubAttr) {
			// Starts from the manual target; isTarget is true when the card is not targeting,
			// which forces the automatic search below.
			Enemy ret = _card.ManualTarget;
			bool isTarget = !_card.isTargeting;

			// A copy-action skill switches to the manual sub target only for the sub blast, and
			// only if one is set.
			if(_card.param != null && _card.param.IsCopyActionSkill()) {
				if(isSubAttr && _card.ManualSubTarget != null) {
					ret = _card.ManualSubTarget;
				}
			} else {
				//同属性をサポートしている場合は、補助属性に優先的に合わせに行く
				int attr = isSubAttr == false ? m_mainAttr : m_subAttr;
				// When this blast's attribute equals the card's sub attribute, the sub target and
				// its targeting flag are used instead.
				if(attr != -1 && attr == _card.GetSubAttr()) {
					ret = _card.ManualSubTarget;
					isTarget = !_card.isSubTargeting;
				}
			}
			
			//補助属性でも選択されている場合は、優先的に合わせに行く
			//もしどちらも選択されてなかったら、ランダムで二人目の敵を選ぶ
			if(ret == null || ret.IsDeathContruct() || !ret.IsValidDamage() || isTarget) {
				// The automatic search runs when there is no usable manual target: none,
				// dying-construct, not damageable, or not targeting.
				ret = null;
				
				Enemy[] enemys = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();
				
				// Stored in a field because the Check delegates receive only the list.
				m_isSubForTarget = isSubAttr;
				
				List<Enemy> attackEnemys = new List<Enemy>(enemys);
				
				//生きてる敵を残す
				Check check = GetAttackAliveList;
				// Each filter narrows the list and returns the next filter, or null to stop:
				// alive, then advantage, then neutral, then the card's minimum-turn filter.
				while(check != null) {
					check = check(ref attackEnemys);
				}
				
				if(attackEnemys.Count > 0) {
					//返り値を返して終了
					if(attackEnemys.Count > 1) {
						// Several enemies left after filtering: one is picked at random.
						return attackEnemys[UnityEngine.Random.Range(0, attackEnemys.Count)];
					} else {
						return attackEnemys[0];
					}
				} else {
					//ランダムで拾ってくる事は早々ないと思いたい

					if(ret == null) {
						//選ぶ物がなければ、ランダムで
						return EL_Singleton<EnemyManager>.GetInstance().GetRandomEnemy();
					}
				}
			}

			// Reached when the manual target is kept, or when filtering leaves no enemies and ret
			// stays null.
			return ret;
		}
		//------------------------------------------------------------------------
		private Check GetAttackAliveList(ref List<Enemy> enemys) {
			// Keeps enemies that are non-null, alive and damageable; exactly one stops the chain,
			// while any other count, even zero, goes on to the affinity filter.
			List<Enemy> tmpEnemy = new List<Enemy>();
			
			for(int i = enemys.Count, p = 0; p < i; p++) {
				var e = enemys[p];
				if(e == null)					continue;
				if(e.IsDead())					continue;
				if(!e.IsValidDamage())			continue;
				
				tmpEnemy.Add(e);
			}

			if(tmpEnemy.Count == 1) {	//生きてる敵は一人だったので
				enemys = tmpEnemy;
				return null;
			} else {
				enemys = tmpEnemy;
				return GetAttackGoodAISHOUList;
			}
		}
		//------------------------------------------------------------------------
		private Check GetAttackGoodAISHOUList(ref List<Enemy> enemys) {
			//上記までの処理で生き残った敵のうち、有利相性の者に絞る

			//相性の良い敵がいたかどうか
			int attr = m_isSubForTarget == false ? m_mainAttr : m_subAttr;
			// Keeps enemies whose affinity value against this blast's attribute is 1.5, skipping
			// enemies with no attribute.
			List<Enemy> tmpEnemy = new List<Enemy>();
			for(int i = enemys.Count, p = 0; p < i; p++) {
				var e = enemys[p];
				if(e == null)					continue;
				if(e.IsDead())					continue;
				if(e.param.attr == -1)	continue;
				if(Consts.AISHOU[attr, e.param.attr] == 1.5f) {
					tmpEnemy.Add(e);
				}
			}

			// With no advantage matches, the list is passed on unchanged to the neutral filter.
			if(tmpEnemy.Count == 0) {
				return GetAttackNormalAISHOUList;//相性の良い敵がいなかったので、同相性に絞る
			} else if(tmpEnemy.Count == 1) {
				enemys = tmpEnemy;
				return null;
			} else {
				enemys = tmpEnemy;
				return _card.GetMinTurnList;
			}
		}
		//------------------------------------------------------------------------
		private Check GetAttackNormalAISHOUList(ref List<Enemy> enemys) {
			// Keeps enemies with no attribute or an affinity of exactly 1.0.
			int attr = m_isSubForTarget == false ? m_mainAttr : m_subAttr;
			List<Enemy> tmpEnemy = new List<Enemy>();
			for(int i = enemys.Count, p = 0; p < i; p++) {
				var e = enemys[p];
				if(e == null)					continue;
				if(e.IsDead())					continue;
				if(e.param.attr == -1 || Consts.AISHOU[attr, e.param.attr] == 1.0f) {
					tmpEnemy.Add(e);
				}
			}
			// An empty result leaves the list unchanged; one enemy stops the chain; otherwise the
			// minimum-turn filter runs next.
			if(tmpEnemy.Count == 1) {
				enemys = tmpEnemy;
				return null;
			} else if(tmpEnemy.Count > 1) {//別に0にはならないと思うけど…
				enemys = tmpEnemy;
			}
			return _card.GetMinTurnList;
		}
		//------------------------------------------------------------------------
		public override void OnSoftwareReset() {
			// Destroys the effect instances before the base reset runs.
			ResetObject();
			base.OnSoftwareReset();
		}
	}

	
	private partial class SpeciaSkill_AbsoluteGuard : SpecialSkill_Recover {
		/// <summary>
		/// Seconds this skill always asks to wait on return, because CheckNeedReturnWait always
		/// returns true.
		/// </summary>
		private const float RETURN_WAIT_TIME = 1.2f;
		private List<Card> m_availabilityCardsList = new List<Card>();
		
		//カード情報を取り出す
		private SkillData m_skillData;
		
		/// <summary>
		/// Caches the skill data and collects the cards that can be activated when the skill is
		/// built, not when it is used.
		/// </summary>
		public SpeciaSkill_AbsoluteGuard( Card card ) : base(card) {
			m_skillData = card.param.spSkillData;
			GetAvailabilityCards();//一応これは有効化可能な友情Ｐカードを最初に取ってきて登録しておく
		}
		
		protected override bool CheckNeedReturnWait() {
			return true;
		}
		
		public override float GetReturnWaitTime() {
			return RETURN_WAIT_TIME;
		}

		/// <summary>
		/// Empty on purpose for this skill, so the base Recover parameter step does nothing here.
		/// </summary>
		protected override void OnApplyParams() {}
		
		/// <summary>
		/// The base return handling runs first, then the invoke effect plays.
		/// </summary>
		protected override void OnReturn() {
			base.OnReturn();
			
			//発動エフェクト！
			PlayInvokeEffect();
		}
	}
}
