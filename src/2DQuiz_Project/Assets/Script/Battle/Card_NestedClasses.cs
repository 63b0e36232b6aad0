/*
 * Holds the Card helpers that end or clear the absolute-guard visuals, plus the small types nested
 * in Card: buff records that build their own icon and effect objects, damage and reflection
 * parameter bags, enemy comparers, and several special-skill actions driven by their base classes'
 * summon, action and yield phases. Many paths share the single bundle resource list in
 * BattleSkillManager. Each caller clears that list and rebuilds it from one bundle before
 * searching it by object name, so the search only finds objects from the most recently built
 * bundle. The skill classes count down the inherited _counter each frame and report completion by
 * returning true from Action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Card : Character
{
	private bool IsAvailable()
	{
		// The guard effects count as usable only when the skill manager exists and the effect list
		// holds at least one object. A null list and an empty list are treated the same way.
		var battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
		if (battleSkillMgr == null)
		{
			return false;
		}

		// ClearAbsoluteGuardBuffEffect leaves an empty but non-null list, so after a clear this
		// check returns false.
		if (m_AbsoluteGuardEffectGameObject == null || m_AbsoluteGuardEffectGameObject.Count <= 0)
		{
			return false;
		}

		return true;
	}

	private void SetIconFrameGrayScale(bool isGrayscale)
	{
		if (m_CharaIcon == null)
		{
			return;
		}

		// The frame grayscale also depends on whether the card's parameters have a sub attribute.
		m_CharaIcon.SetFrameGrayScale(isGrayscale, param.HasSubAttribute);
	}

	public void PlayAbsoluteGuardEndEffect(bool isParamReset = true)
	{
		// Passing false makes the whole call do nothing: no visuals are reset and no sound plays.
		if (! isParamReset)
		{
			return;
		}

		if (! IsAvailable())
		{
			// Even when no effect objects exist, the character material's guard property is set
			// back to 0 and the card shader is looked up by name again. This puts the character
			// back to its normal look.
			CardChara.renderer.material.SetFloat(PROPERTY_ABSOLULTE_GUARD_SHADER, 0f);
			CardChara.renderer.material.shader = Shader.Find(CARD_CHARA_SHADER);
			return;
		}

		SetIconFrameGrayScale(false);

		// If the object in slot 3 is missing, every guard object is torn down instead. This branch
		// returns without touching the shader.
		if (m_AbsoluteGuardEffectGameObject[3] == null)
		{
			ClearAbsoluteGuardBuffEffect();
			return;
		}

		if (m_AbsoluteGuardEffectGameObject[1] != null)
		{
			m_AbsoluteGuardEffectGameObject[1].SetActive(false);
		}

		// Slot 1 is hidden and slot 3 is shown. The shader is reset here too, before the sound
		// plays and the waiting coroutine starts.
		m_AbsoluteGuardEffectGameObject[3].SetActive(true);
		CardChara.renderer.material.SetFloat(PROPERTY_ABSOLULTE_GUARD_SHADER, 0f);
		CardChara.renderer.material.shader = Shader.Find(CARD_CHARA_SHADER);

		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Composition, 4);
		StartCoroutine(WaitAbsoluteGuardEndEffect());
	}

	public void ClearAbsoluteGuardBuffEffect()
	{
		if (m_AbsoluteGuardEffectGameObject == null)
		{
			return;
		}

		// Every slot is unregistered from the card's face effects before it is destroyed. Null
		// slots are also passed to UnRegisterFaceEffect. Each slot is nulled, and then the list
		// itself is emptied.
		for (int loop = 0; loop < m_AbsoluteGuardEffectGameObject.Count; loop++)
		{
			UnRegisterFaceEffect(m_AbsoluteGuardEffectGameObject[loop]);
			if (m_AbsoluteGuardEffectGameObject[loop] != null)
			{
				GameObject.Destroy(m_AbsoluteGuardEffectGameObject[loop]);
			}
			m_AbsoluteGuardEffectGameObject[loop] = null;
		}

		m_AbsoluteGuardEffectGameObject.Clear();
	}

	public void MakeMoraleEnhanceResourceList()
	{
		var battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
		if (battleSkillMgr != null)
		{
			// The shared bundle list is cleared first, so whatever another skill loaded into it is
			// replaced by this one bundle.
			battleSkillMgr.ClearBundleResourceList();
			battleSkillMgr.MakeBundleResourceList("EF_MoraleEnhance_rp0shj25", false);
		}
	}

	/// <summary>
	/// Records a single simulated hit: the attribute used, the enemy hit, and whether it missed.
	/// </summary>
	private class SimulatedTargetData
	{
		public int attribute;
		public Enemy enemy;
		public bool isMiss;
	}

	public class Buff
	{
		public enum InitType
		{
			Default,
			SearchESResource,
			SearchSSResource,
			MakeESBundleResource,
		}

		public BuffType type;
		public int turn;
		public int attr;
		public int value;
		public int value2;
		public int value3;
		/// <summary>
		/// valueType starts at 1, not the enum or int default of 0.
		/// </summary>
		public int valueType = 1;
		public GameObject icon;
		public GameObject iconSupport; // 補助アルカナ用アイコン

		public GameObject effect;
		
		// for DeathSend 
		public GameObject turnFont;
		public exSpriteFont turnFontText;

		public bool isEndless;

		public bool isEnemyDeadRecover;
		/// <summary>
		/// -1 stands for "no index" until the field is assigned.
		/// </summary>
		public int enemyDeadRecoverIndex = -1;

		public long spSupportUserCardId = -1;

		/// <summary>
		/// 無限系バフのターン減少を飛ばす場合に使用
		/// </summary>
		private bool m_isTurnStartSkipJustOnce = false;
		/// <summary>
		/// Exposes the private skip-once flag. Nothing in this type sets or clears it except this
		/// property.
		/// </summary>
		public bool IsTurnStartSkipJustOnce
		{
			get{ return m_isTurnStartSkipJustOnce;}
			set{ m_isTurnStartSkipJustOnce = value;}
		}
		
		/////////////////////////////
		/// SpSupportの補助バフかどうか
		/////////////////////////////
		public bool IsSpSupportBuff()
		{
			// -1 is the sentinel for "not tied to an SP support card". Any other id, including 0,
			// makes this return true.
			return (spSupportUserCardId != -1);
		}
		
		/////////////////////////////
		/// SpSupportの親バフ(持続効果・SP)かどうか
		/////////////////////////////
		public bool IsParentBuff()
		{
			// Parent and child are exact complements of isSpSupportChild, and they do not depend
			// on spSupportUserCardId.
			return !isSpSupportChild;
		}
		
		/////////////////////////////
		/// SpSupportの補助バフ(SS)かどうか
		/////////////////////////////
		public bool IsChildBuff()
		{
			return isSpSupportChild;
		}

		////// 親バフも子バフと同様に、SpSupportで補助したカード分増えた分を消す用のフラグ
		public bool isSpSupportChild;

		////// ターンが減少しないフラグ
		public bool isNotCountByTurnStartFlag;
		// ターンが減少しないように設定する
		public void SetIsNotCountByTurnStartFlag(bool flag)
		{
			// IconInit sets this flag to true for the awake block, evasion, awake critical and
			// kill-boost buff types.
			isNotCountByTurnStartFlag = flag;
		}

		// 使用済のタイミングで呼ぶ バフがなくても　デバフがなくてもつけてよい
		public void ResetIsNotCountByTurnStartFlag()
		{
			isNotCountByTurnStartFlag = false;
		}

		////// バフ固有の動作用
		private BuffStateBase m_buffState = null;
		/// <summary>
		/// Read-only. The state is created only through CreateBuffState.
		/// </summary>
		public BuffStateBase buffState
		{
			get
			{
				return m_buffState;
			}
		}
		
		////// カードに対するバフを作成する
		////// バフの種類によってフラグ処理をここにおく
		////// 呼びうる場所はSetupBuffとそれをラップしたメソッドだけを想定
		#region バフ作成関連
		public void CreateIcon(InitType initType, GameObject parent, Vector3 localPos, Quaternion rotation, Vector3 scale, bool isOnCardFace, Card card, bool isResume, string[] assetPath = null)
		{
			// Nothing is created unless the buff is shown on the card face. An explicit assetPath
			// array overrides the per-type path table, which is indexed by the buff type's integer
			// value.
			if (! isOnCardFace)
			{
				return;
			}
			// アイコン生成とアイコン置き場の登録を行う
			var path = (assetPath == null) ? BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[(int)this.type].buffIconAssetPath : assetPath;
			// If instantiation fails, this.icon keeps any earlier object. IconInit then
			// re-positions and re-initializes that old icon.
			CreateBuffObjectByAssetPath(initType, ref this.icon, path);
			IconInit(ref this.icon, parent, localPos, rotation, scale, card, isResume);					
		}
		
		/// <summary>
		/// Unlike CreateIcon, there is no card-face check here, so an effect is built whenever an
		/// asset path resolves.
		/// </summary>
		public void CreateEffect(InitType initType, GameObject parent, Vector3 localPos, Quaternion rotation, Vector3 scale, GameObject attachObj, Card card, string[] assetPath = null)
		{
			var path = (assetPath == null) ? BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[(int)this.type].buffEffectAssetPath : assetPath;
			CreateBuffObjectByAssetPath(initType, ref this.effect, path);
			EffectInit(ref this.effect, parent, localPos, rotation, scale, attachObj, card);	
		}
		
		/// <summary>
		/// The new object is created before the old one is destroyed. A failed load therefore
		/// leaves go untouched rather than nulling it.
		/// </summary>
		public void CreateBuffObjectByAssetPath(InitType initType, ref GameObject go, string[] assetPath)
		{
			// 既に存在していたオブジェクトを消して新しいのを作る
			var newGameObject = InstantiateAsset(initType, assetPath);
			if (newGameObject == null)
			{
				return;
			}
			
			if (go != null)
			{
				GameObject.Destroy(go);
			}
			
			go = newGameObject;
		}
		
		/// <summary>
		/// This is a no-op when there is still no icon, so none of the per-type side effects below
		/// (sounds, card colors, turn font) happen without an icon.
		/// </summary>
		private void IconInit(ref GameObject icon, GameObject parent, Vector3 localPos, Quaternion rotation, Vector3 scale, Card card, bool isResume)
		{
			if (icon == null)
			{
				return;
			}
			
			// The sprite swap reads the icon field, which is the same object passed by reference
			// from CreateIcon.
			SetBuffIconSprite();
			icon.transform.parent        = parent.transform;
			icon.transform.localPosition = localPos;
			icon.transform.localRotation = rotation;
			icon.transform.localScale    = scale;
			
			// extra処理
			switch (type)
			{
				case BuffType.AwakeDamageBlock: // fall-through
				case BuffType.AwakeDamageBlockSuper:	// fall-through
				case BuffType.Evasion:	// fall-through
				case BuffType.AwakeCriticalUp:	// fall-through
				case BuffType.KillEnemyAttackBoost:
					SetIsNotCountByTurnStartFlag(true);
					break;
												
				case BuffType.Guard:
					icon.GetComponent<ShieldIcon>().SetAttribute("up_shield", this.attr);
					break;
					
				case BuffType.WeakenAttribute:
					icon.GetComponent<DownShieldIcon>().SetAttribute(this.attr);
					break;
					
				case BuffType.Stun:
					card.SetBuffEffect("eff_dmg_stopallskill_in", "eff_dmg_stopallskill_loop", this);
					card.SetCharaColor(card.STUN_COLOR);
					break;
					
				case BuffType.SkillStun:
				case BuffType.AnswerSkillStun:
					card.SetBuffEffect("eff_dmg_stopskill_in", "eff_dmg_stopskill_loop", this);
					break;
					
				case BuffType.GambleCritical:
					card.PlayGambleCriticalLoopEffect();
					break;
					
				case BuffType.MultipleQuiz:
					card.ApplyMultipleQuiz(this, isResume);
					break;
					
				case BuffType.SkillStock:
					card.PlayStockLoopAnimation();
					break;
					
				case BuffType.ActionReflection:
					// 何もしない
					break;
				
				case BuffType.PartyATFiled:
					// The sound is only started if it is not already playing. Several cards
					// receiving this buff at once therefore produce a single sound.
					if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.Atk_F_Sp_Small))
					{
						EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Atk_F_Sp_Small);
					}
					break;
					
				case BuffType.DeathSend:
					{
						// The turn counter font is loaded from Resources and parented under the
						// icon. It is red-tinted and shows the turn value as it is at creation,
						// and Commit applies the text.
						turnFont = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/IconTurnTextFont"));
						turnFont.transform.parent = icon.transform;
						turnFontText = turnFont.GetComponent<exSpriteFont>();
						turnFontText.transform.localPosition = new Vector3 (-1.054127f, -10.486f, -1);
						turnFontText.scale = new Vector2(0.5f, 0.5f);
						turnFontText.botColor = Color.red;
						turnFontText.text = turn.ToString();
						turnFontText.Commit();
					}
					break;
				
				default:
					break;
			}
		}
				
		// エフェクト生成に関わる情報の初期化
		private void EffectInit(ref GameObject effect, GameObject parent, Vector3 localPos, Quaternion rotation, Vector3 scale, GameObject attachObj, Card card)
		{
			// The effect is registered with the card first, which lets
			// ClearAbsoluteGuardBuffEffect-style teardown unregister it, and then it is activated
			// and parented.
			if (effect == null)
			{
				return;
			}

			card.RegisterFaceEffect(effect);
			effect.SetActive(true);
			effect.transform.parent        = parent.transform;
			effect.transform.localPosition = localPos;
			effect.transform.localRotation = rotation;
			effect.transform.localScale    = scale;
			
			if (attachObj != null)
			{
				Utils.AttachNotifyObject(effect, attachObj, false);
			}
		}

		// 使用用途: バフ・デバフ[戦闘画面]
		// バフ作成用のObject生成はここを使用する。複数があるので配列利用。
		private GameObject InstantiateAsset(InitType initType, string[] assetNames)
		{
			// Only the first entry is needed for every mode except MakeESBundleResource. A null or
			// empty array, or an empty first entry, yields null.
			if (assetNames == null || assetNames.Length <= 0)
			{
				return null;
			}

			var assetName = assetNames[0];
			if (string.IsNullOrEmpty(assetName))
			{
				return null;
			}
			
			var battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
			GameObject go = null;

			switch (initType)
			{
				case InitType.Default:
					// The 'as' cast returns null if the loaded asset is not a GameObject.
					go = GameObject.Instantiate(Resources.Load(assetName)) as GameObject;
					break;
					
				case InitType.SearchESResource:
					go = battleSkillMgr.SearchESResourceAndInstantiate(assetName);
					break;
					
				case InitType.SearchSSResource:
					go = battleSkillMgr.SearchSSResourceAndInstantiate(assetName);
					break;
					
				case InitType.MakeESBundleResource:
					// This mode needs a second entry. For example, with {bundle, obj} the shared
					// bundle list is cleared, rebuilt from bundle as an ES list, and then searched
					// for obj.
					if (assetNames.Length <= 1)
					{
						return null;
					}

					var objName = assetNames[1];
					if (string.IsNullOrEmpty(objName))
					{
						return null;
					}
					
					battleSkillMgr.ClearBundleResourceList();
					battleSkillMgr.MakeESBundleResourceList(assetName);
					go = battleSkillMgr.SearchAndInstantiate(objName);
					break;
			}

			return go;
		}
		
		/// <summary>
		/// A Resources path to the inverse-attribute buff icon prefab.
		/// </summary>
		public readonly static string ICON_PATH_INVERSE_ATTR = "Prefabs/Battle/Effect/BuffIcon/Icon_InverseAttr";
		
		// Enumを見てバフアイコンの画像を差し替える
		private void SetBuffIconSprite()
		{
			// The image path comes from the same per-type table as the prefab path. Icons without
			// an exSprite component keep their prefab image.
			if (icon == null)
			{
				return;
			}
			
			exSprite iconSprite = icon.GetComponent<exSprite>();
			if (iconSprite != null)
			{
				Utils.ReplaceSpriteByName(iconSprite, BuffIconCreateData.BUFF_ICON_CREATE_DATA_LIST[(int)type].buffIconImagePath, false, true);
			}
		}
		#endregion

		/// <summary>
		/// Only Fear, Zombi and SSSteal get a state object. Any other type leaves m_buffState as it
		/// was, including null.
		/// </summary>
		public void CreateBuffState(BuffType buffType, Card ownerCard)
		{
		    switch (buffType)
		    {
                case BuffType.Fear:
                    m_buffState = new BuffState_Fear(ownerCard, this);
                    break;
                case BuffType.Zombi:
                    m_buffState = new BuffState_Zombi(ownerCard, this);
                    break;
                case BuffType.SSSteal:
                    m_buffState = new BuffState_SSSteal(ownerCard, this);
                    break;
		    }
		}

		/// <summary>
		/// Both calls forward to the state object and do nothing when the buff type created no
		/// state.
		/// </summary>
		public void UpdateBuffState()
		{
            if (m_buffState != null)
            {
                m_buffState.UpdateBuffState();
            }
		}

		public void CleanUpBuffState()
		{
            if (m_buffState != null)
            {
                m_buffState.CleanUp();
            }
		}
	}


	/// <summary>
	/// Bundles one reflected attack: its target, damage, attribute, boost amounts, reflection type
	/// and ball object. buffType starts as Invalid until it is assigned.
	/// </summary>
	private class ReflectionAttackParams
	{
		public Enemy target;
		public int damage;
		public int attr;
		public float percentageUp;
		public int valueUp;
		public ReflectionType type;

		public GameObject reflectionBall;
		public BuffType buffType = BuffType.Invalid;
	}

	/// <summary>
	/// Carries only the buff type, which defaults to Invalid.
	/// </summary>
	private class EffectBeforeATKParams
	{
		public BuffType buffType = BuffType.Invalid;
	}

	public class DamageUpParam
	{
		public int    damageUpRate;
		public int    damageUpValue;
		
		public DamageUpParam()
		{
		}
		
		/// <summary>
		/// Serializes both fields under short keys. jsonToDamageUpParam reads those same keys back.
		/// </summary>
		public JSONObject damageUpParamToJson()
		{
			var r = new JSONObject(JSONObject.Type.OBJECT);
			
			r.AddField("duprate",      	this.damageUpRate);
			r.AddField("dupval",  		this.damageUpValue);
			
			return r;
		}
		
		/// <summary>
		/// A null object leaves both fields unchanged. A missing key sets its field to 0.
		/// </summary>
		public void jsonToDamageUpParam(JSONObject jsonObject)
		{
			if (jsonObject == null)
			{
				return;
			}
			
			damageUpRate = jsonObject.GetInt("duprate", 0);
			damageUpValue = jsonObject.GetInt("dupval", 0);
		}
	}
	
	/// <summary>
	/// Damage font and camera shake default to on, and an attacker attribute of -1 stands for no
	/// attribute being set.
	/// </summary>
	public class AddDamageParam
	{
		public int attackDamage;
		public bool isFixed;
		public Enemy attackerEnemy;
		public int attackEnemyId;
		public bool isSkill;
		public bool isAttack;
		public bool showDamageFont = true;
		public bool isCameraShake = true;
		public bool isSkillReduce;
		
		public int attackerAttr = -1;
	}

	/// <summary>
	/// 属性でソートする比較対象のクラス
	/// </summary>
	public class AttrComparer : IComparer<Enemy>
	{
		/// <summary>
		/// The attribute fixed at construction is passed on every comparison to
		/// EnemyManager.AttrCompare.
		/// </summary>
		private int target_attr;

		public AttrComparer(int attr)
		{
			target_attr = attr;
		}

		public int Compare(Enemy a, Enemy b)
		{
			return EnemyManager.AttrCompare(target_attr, a, b);
		}
	}

	/// <summary>
	/// ターンでソートする比較対象のクラス
	/// </summary>
	public class TurnComparer : IComparer<Enemy>
	{
		public TurnComparer()
		{
		}

		/// <summary>
		/// Sorts ascending by current turn through subtraction. For example, turns 2 and 5 give -3,
		/// so the enemy on turn 2 comes first.
		/// </summary>
		public int Compare(Enemy a, Enemy b)
		{
			return a.param.currentTurn - b.param.currentTurn;
		}
	}

	/// <summary>
	/// HPでソートする比較対象のクラス
	/// </summary>
	public class CurrentHPComparer : IComparer<Enemy>
	{
		public CurrentHPComparer()
		{
		}

		/// <summary>
		/// Sorts ascending by current HP the same way, so 300 versus 1200 gives -900 and the
		/// lower-HP enemy sorts first.
		/// </summary>
		public int Compare(Enemy a, Enemy b)
		{
			return a.param.currentHp - b.param.currentHp;
		}
	}

	/// <summary>
	/// Serializable so Unity can store and show its attribute, parameter type and parameter values.
	/// </summary>
	[Serializable]
	public class AsGuardData
	{
		public int attr;
		public int paramType;
		public int param;
	}

	/// <summary>
	/// Holds the in and loop effect paths together with their buff, ready to be passed along as one
	/// argument.
	/// </summary>
	private class BuffEffectArgs
	{
		public string inEffectPath;
		public string loopEffectPath;
		public Buff buff;
	}

	/// <summary>
	/// 金Fスキル(生贄)
	/// </summary>
	private class SpecialSkill_ReferAttrSpecialPanel : SpecialSkill_ChangeAttr
	{
		/// <summary>
		/// Emptying the callback name stops a ball-hit callback from being sent.
		/// </summary>
		public SpecialSkill_ReferAttrSpecialPanel(Card card) : base(card)
		{
			// ball hit callbackを投げない
			ballHitCallBack = string.Empty;
		}

		protected override void SetupAction()
		{
			base.SetupAction();
		}

		// アクションフェーズ
		protected override bool Action()
		{
			// The end handling runs on the frame the ball finishes. The base Action still runs
			// afterwards on that same frame.
			if (IsEndBall())
			{
				OnEndAction();
			}
			
			return base.Action();
		}

		// アクション終了処理
		private void OnEndAction()
		{
			// The panel rate is calculated from SSParam2 as the attribute and SSParam3 as its
			// setting, together with the skill type. It is only prepared when both the quiz
			// manager and the skill data exist.
			var quizManager = EL_Singleton<QuizManager>.GetInstance();
			var skillData = this._card.param.spSkillData;

			if ((quizManager != null) && (skillData != null))
			{
				var attr = this.SSParam2;
				var attrSetting = this.SSParam3;
				float rate = Utils.CalcSpecialSkillRateByAttrBit(attr, attrSetting, (SkillData.Type)skillData.type);
				
				quizManager.PrepareSpecialPanelProcess(rate);
			}
			
			// A card with an SS attribute changes panels locally. Otherwise the quiz manager is
			// asked to invoke the character's special panel.
			if(_card.HasSSAttribute() == true)
			{
				_card.LocalRequestPanelChange();
			}
			else
			if (quizManager != null)
			{
				quizManager.RequestInvokeCharSpecialPanel();
			}
		}
	}
	
	/// <summary>
	/// 金θスキル(静寂)
	/// </summary>
	public class SpecialSkill_Stock : SpecialSkill_Recover
	{
		/// <summary>
		/// Effect object names and timings used by this skill. OUT_DELAY_TIME and the default buff
		/// value are public so other code can read them.
		/// </summary>
		public const string      EFFECT_IN_NAME  = "2D_Face_In";
		public const string      EFFECT_LOOP_NAME = "2D_Face_Loop";
		public const string      EFFECT_OUT_NAME = "2D_Face_Out";
		public const string      EFFECT_SE_NAME  = "SE";
		                         
		public const float       OUT_DELAY_TIME  = 0.5f;

		private const float HEALLINE_WAIT_TIME = 0.7f;
		private const float EFFECT_IN_WAIT_TIME = 0.8f;
		
		public const int DEFAULT_BUFF_VALUE = 1;

		/// <summary>
		/// Set once OnApplyParams has run, so that repeated calls cannot stack the buff again.
		/// </summary>
		bool m_alreadyAction;

		SkillData m_skillData;

		/// <summary>
		/// The skill data is cached from the card's parameters once, at construction.
		/// </summary>
		public SpecialSkill_Stock(Card card) : base(card)
		{
			m_skillData = card.param.spSkillData;
		}

		/// <summary>
		/// After the base summon, the card's yield-action coroutine is started.
		/// </summary>
		protected override void SetupSummon()
		{
			base.SetupSummon();
			
			_card.OnYieldActionInCard();
		}

		/// <summary>
		/// Does not call base.SetupAction. The in-effect delay starts counting only after every
		/// heal line has finished, as Action shows.
		/// </summary>
		protected override void SetupAction()
		{
			// 回復色は共通処理に任せる
			SetupHealLine();
			
			// でかカード出現後、エフェクト発生
			_counter = EFFECT_IN_WAIT_TIME;
		}

		protected override bool Action()
		{
			// Until every heal line reports IsEnd, the phase returns false and the countdown does
			// not start.
			if (_heals != null)
			{
				foreach (var heal in _heals)
				{
					if (! heal.IsEnd)
					{
						return false;
					}
				}
			}
			
			// Once all heal lines are done they are cleaned up, destroyed and the list is nulled.
			// On later frames this block and the wait above are both skipped.
			if (_heals != null)
			{
				foreach (var heal in _heals)
				{
					heal.Cleanup();
					GameObject.Destroy(heal.gameObject);
				}

				_heals.Clear();
				_heals = null;
			}
			
			_counter -= Time.deltaTime;
			if (_counter >= 0)
			{
				return false;
			}
			
			OnAction();

			
			// After applying, the state is synced for defender or co-op 2P play, and true ends the
			// phase.
			if (EL_Singleton<GameManager>.GetInstance().IsDefender())
			{
				EL_Singleton<QuizManager>.GetInstance().SyncMyInfo(false);
			}
			else if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
			{
				EL_Singleton<QuizManager>.GetInstance().SyncMyInfo_Coop2P();
			}
			
			return true;
		}

		/// <summary>
		/// After a 0.7 s wait, each valid target plays the stock-in animation. The caster itself is
		/// skipped here. If the target mode is neither party nor single, no list is built and the
		/// coroutine ends.
		/// </summary>
		public override System.Collections.IEnumerator OnYieldAction()
		{
			yield return new WaitForSeconds(HEALLINE_WAIT_TIME);
			
			List<Card> cardList = null;
			
			if (m_skillData.target == (int)SkillData.Target.Party)
			{
				var deckManager = EL_Singleton<DeckManager>.GetInstance();
				cardList = deckManager.GetCardList();
			}
			else if (SkillData.IsTargetPartyMemberSingle(m_skillData.target))
			{
				if (EL_Singleton<QuizManager>.GetInstance() != null)
				{
					cardList = new List<Card>(1);
					cardList.Add(EL_Singleton<QuizManager>.I.GetSkillSingleTarget());
				}
			}

			if (cardList == null)
			{
				yield break;
			}
			
			int targetAttr = MakeAttributeBit();
			
			for (int loop=0; loop<cardList.Count; loop++)
			{
				// 自分自身は対象外
				if (_card == cardList[loop])
				{
					continue;
				}

				// 属性が一致しているか
				if (! ValidTarget(cardList[loop], targetAttr))
				{
					continue;
				}

				cardList[loop].PlayStockInAnimation();
			}
		}

		/// <summary>
		/// An SSParam of -1 is passed on as "use the default value". The caster is not excluded
		/// from the party loop here. The single target gets the buff without a ValidTarget check.
		/// </summary>
		protected override void OnApplyParams()
		{
			if (m_alreadyAction)
			{
				return;
			}

			int targetAttr = MakeAttributeBit();
			int type = m_skillData.paramType;
			int value = SSParam;
			//デフォルト値かどうかの判断に使用。
			bool isDefaultValue = (value == -1);

			if (m_skillData.target == (int)SkillData.Target.Party)
			{
				var deckManager = EL_Singleton<DeckManager>.GetInstance();
				var list = deckManager.GetCardList();
				int num = list.Count;

				for (int loop=0; loop<num; loop++)
				{
					if (! ValidTarget(list[loop], targetAttr))
					{
						continue;
					}

					list[loop].SetupBuff(Card.BuffType.SkillStock, DEFAULT_BUFF_VALUE, type, 31, value, 0, isDefaultValue, -1, true, false, 0, -1L, false, false, false);
				}
			}
			else if (SkillData.IsTargetPartyMemberSingle(m_skillData.target))
			{
				if (EL_Singleton<QuizManager>.GetInstance() != null)
				{
					Card card = EL_Singleton<QuizManager>.I.GetSkillSingleTarget();
					card.SetupBuff(Card.BuffType.SkillStock, DEFAULT_BUFF_VALUE, type, 31, value, 0, isDefaultValue, -1, true, false, 0, -1L, false, false, false);
				}
			}

			m_alreadyAction = true;
		}
		
		/// <summary>
		/// A card passes only if it is alive and its attribute bit is in the mask. For example,
		/// attribute 2 gives bit 4; mask 5 passes (4&amp;5=4) and mask 3 fails (4&amp;3=0). The
		/// default mask of 31 sets bits 0–4.
		/// </summary>
		private bool ValidTarget(Card card, int targetAttr=31)
		{
			// 対象が生存しているか
			if (card == null || card.param == null || card.param.currentHp <= 0)
			{
				return false;
			}

			// 属性が一致しているか
			if ((0 == ((1 << card.GetAttr()) & targetAttr)))
			{
				return false;
			}

			return true;
		}
	}
	/// <summary>
	/// An action-reflection special skill that plays its own summon effect and then applies the
	/// reflection buff to the caster.
	/// </summary>
	private class SpecialSkill_ActionReflection : SpecialSkill_Recover
	{
		///////////////////////////////////////////////////////////////////////
		/// 召喚演出の待ち時間 (秒)
		///////////////////////////////////////////////////////////////////////
		const float SUMMON_TIME = 1.7f;
		
		/// <summary>
		/// All behavior comes from the overridden phases below.
		/// </summary>
		public SpecialSkill_ActionReflection(Card card) : base(card)
		{
		}

		/// <summary>
		/// The path, relative to the summoned effect, of the card mesh whose texture is replaced.
		/// </summary>
		static readonly string EFFECT_CARD_OBJECT_NAME = "Root/GC_cardAnim/GC_cardMesh";
		
		/// <summary>
		/// The state is set to Summon directly instead of through the base method. The base summon
		/// is only a fallback.
		/// </summary>
		protected override void SetupSummon()
		{
			SetState(State.Summon);
			
			//------SE------
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ActionSkill);

			// Stays false if the skill manager is invalid or the "In" object is not in the freshly
			// built bundle list. In that case the base summon runs, with the same 1.7 s wait.
			bool isSearchSuccess = false;

			if (EL_Singleton<BattleSkillManager>.IsValid())
			{
				var battleSkillManager = EL_Singleton<BattleSkillManager>.GetInstance();
				battleSkillManager.ClearBundleResourceList();
				battleSkillManager.MakeBundleResourceList("EF_ActionReflection_rb85kysl", false);
	            
				//------VFX------
				var effectGameObject = battleSkillManager.SearchAndInstantiate("In");
				if (effectGameObject != null)
				{
					Utils.InitTransform(effectGameObject.transform);
					Utils.AttachNotifyObject(effectGameObject, battleSkillManager.gameObject, false);

					Texture2D tex = _card.param.bigTexture;
					// カード情報が取得出来ていれば、差し替える
					if(tex != null)
					{
						Transform objTransform = effectGameObject.transform.Find(EFFECT_CARD_OBJECT_NAME);
						if(objTransform != null)
						{
							MeshRenderer meshRenderer = objTransform.GetComponent<MeshRenderer>();
							if(meshRenderer != null && meshRenderer.materials != null && meshRenderer.materials.Length > 0)
							{
								// The card's big texture is written into the first material of the
								// mesh's own material array. In Unity this array holds that
								// renderer's own material instances.
								meshRenderer.materials[0].SetTexture("_MainTex", tex );
							}
						}
					}

					_counter = SUMMON_TIME;
					isSearchSuccess = true;
				}
			}
			
			if (! isSearchSuccess)
			{
				base.SetupSummon();
				
				_counter = SUMMON_TIME;
			}
		}
		
		// オーラ表示がダメージ警告と被るので。
		protected override void SetupHealLine()
		{
		}
		
		/// <summary>
		/// The turn count comes from SSParam and the value from SSParam2.
		/// </summary>
		protected override void OnApplyParams()
		{
			SkillData data = _card.param.spSkillData;
			int attr = MakeAttributeBit();
			
			int type = data.paramType;
			
			int turn   = SSParam;
			int value  = SSParam2;
			
			
			// Only the Own target is handled. Any other target mode applies nothing.
			SkillData.Target target = (SkillData.Target)data.target;
			
			switch (target)
			{
				// 自分
				case SkillData.Target.Own:
					_card.SetupBuff(Card.BuffType.ActionReflection, turn, type, attr, value, 0, false, -1, true, false, 0, -1L, false, true, false);
					break;
			}
		}
	}
	/// <summary>
	/// 金θスキル(狂乱)
	/// ステータス変動
	/// </summary>
	private class SpecialSkill_Berserk : SpecialSkill_Recover
	{
		// エフェクト上書き名
		private const	string	EFFECT_CARD_OBJECT_NAME_ADD	    = "EF_CH_Berserker_3D_Chara_Offset/EF_CH_Berserker_3D_Chara_beat/chara_add";
		/// <summary>
		/// Child paths inside the berserk effect whose renderers receive the card's big texture.
		/// </summary>
		private const	string	EFFECT_CARD_OBJECT_NAME_MOD	    = "EF_CH_Berserker_3D_Chara_Offset/EF_CH_Berserker_3D_Chara_beat/chara_mod";
		
		/// <summary>
		/// Guards OnApplyParams so the status change is applied at most once per instance.
		/// </summary>
		protected bool m_alreadyAction;

		protected SkillData m_skillData;

		/// <summary>
		/// The berserk effect resources are prepared at construction so OnYieldAction can find the
		/// effect later.
		/// </summary>
		public SpecialSkill_Berserk(Card card) : base(card)
		{
			m_skillData = card.param.spSkillData;
			_card.MakeBerserkEffectResourceList();
		}

		/// <summary>
		/// The base summon runs, then the yield coroutine starts, then a 1.3 s wait is set.
		/// </summary>
		protected override void SetupSummon()
		{
			base.SetupSummon();
			
			_card.OnYieldActionInCard();

			_counter = 1.3f;
		}

		/// <summary>
		/// The wait is always set to 0.5 s, but the heal line is only drawn when the target is
		/// someone other than the caster.
		/// </summary>
		protected override void SetupHealLine()
		{
			_counter = 0.5f;

			if (m_skillData.target != (int)SkillData.Target.Own)
			{
				base.SetupHealLine();
			}
		}
		
		/// <summary>
		/// The effect is parented under the big card texture and takes its world rotation. The card
		/// art is swapped in, and after 1.25 s the base OnAction runs, followed by a further 0.05
		/// s.
		/// </summary>
		public override System.Collections.IEnumerator OnYieldAction()
		{
			BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
			if (battleSkillMgr == null)
			{
				yield break;
			}
			
			// 絵柄オーバーライト対応のエフェクト差し替え
			GameObject ef = battleSkillMgr.SearchAndInstantiate("EF_CH_Berserker_3D_Chara");
			
			if (ef != null)
			{
				ef.transform.parent        = _card.CardCharaBigTex.transform;
				ef.transform.localPosition = new Vector3(0f, 0f, 0f);
				ef.transform.localScale    = Vector3.one;
				ef.transform.rotation      = _card.CardCharaBigTex.transform.rotation;

				Utils.AttachNotifyObject(ef, EL_Singleton<BattleSkillManager>.GetInstance().gameObject, false);

				var targetTexture = _card.param.bigTexture as Texture2D;
				if (targetTexture != null)
				{
					// 上書きしたい場所の画像差し替え
					SetCardTextureByObjectName(ef, EFFECT_CARD_OBJECT_NAME_ADD, targetTexture);
					SetCardTextureByObjectName(ef, EFFECT_CARD_OBJECT_NAME_MOD, targetTexture);
				}
			}
			yield return new WaitForSeconds(1.25f);
			
			//------VFX------
			base.OnAction();

			yield return new WaitForSeconds(0.05f);
		}

		/// <summary>
		/// Each SS parameter becomes a stat: attack, HP, critical and enemy turn, in that order.
		/// </summary>
		protected override void OnApplyParams()
		{
			if (m_alreadyAction)
			{
				return;
			}

			DeckManager deckManager  =  EL_Singleton<DeckManager>.GetInstance();
			int         targetAttr   =  MakeAttributeBit();
			int         type		 =  m_skillData.paramType;
			int         atk	         =  SSParam;
			int         hp           =  SSParam2;
			int         cri	         =  SSParam3;
			int		    enemyTurn    =  SSParam4;
			
			//S時ステータス補正
			SkillData upperSkillData = _card.CalcSpecialSkillParamUp(SkillData.Type.Berserk);
			
			// The upgrade values are added onto the base values. For example, attack 100 with an
			// upgrade param of 20 gives 120, and likewise for HP, critical and enemy turn.
			atk = atk + upperSkillData.param;
			hp  = hp + upperSkillData.param2;
			cri = cri + upperSkillData.param3;

			enemyTurn = enemyTurn + upperSkillData.param4;
			
			// 自分のみ
			if (m_skillData.target == (int)SkillData.Target.Own)
			{
				// The target mode picks the DeckManager call: the caster, the quiz manager's
				// single target, the caster's left and right neighbours, or the whole party
				// filtered by attribute.
				deckManager.SetupSpecialBerserk(_card, atk, type, targetAttr, enemyTurn, hp, cri);
			}
			else if (SkillData.IsTargetPartyMemberSingle(m_skillData.target) && EL_Singleton<QuizManager>.GetInstance() != null)
			{
				deckManager.SetupSpecialBerserk(EL_Singleton<QuizManager>.I.GetSkillSingleTarget(), atk, type, targetAttr, enemyTurn, hp, cri);
			}
			// 左右
			else if (SkillData.IsTargetPartyMemberLeftRight(m_skillData.target))
			{
				deckManager.SetupSpecialBerserkLeftRight(_card, targetAttr, atk, type, targetAttr, enemyTurn, hp, cri, false);
			}
			// 全員
			else if (m_skillData.target == (int)SkillData.Target.Party)
			{
				deckManager.SetupSpecialBerserk(targetAttr, atk, type, targetAttr, enemyTurn, hp, cri, false);
			}

			m_alreadyAction = true;
		}
		
		/// <summary>
		/// Does nothing silently if the path, renderer or materials are missing. Otherwise only the
		/// first material's _MainTex is replaced.
		/// </summary>
		private void SetCardTextureByObjectName(GameObject root, string objectName, Texture2D tex)
		{
			Transform objTransform = root.transform.Find(objectName);
			if (objTransform != null)
			{
				GameObject go = objTransform.gameObject;
				Renderer mr = go.GetComponent<Renderer>();
				if (mr != null && mr.materials != null && mr.materials.Length > 0)
				{
					mr.materials[0].SetTexture("_MainTex", tex);
				}
			}
		}
	}

	public partial class SpecialSkill_BurstAttack : SpecialSkill_Attack
	{
		/// <summary>
		/// Both managers are cached at construction. Later phases use the cached skill manager
		/// without checking it for null.
		/// </summary>
		private FieldBuffManager     m_fieldBuffManager;
		private BattleSkillManager   m_battleSkillManager;
		
		public SpecialSkill_BurstAttack(Card card) : base(card)
		{
			m_fieldBuffManager   = EL_Singleton<FieldBuffManager>.GetInstance();
			m_battleSkillManager = EL_Singleton<BattleSkillManager>.GetInstance();
			
			// The chain bundle is built here, so it has to still be the shared bundle list when
			// SetupAction searches it for "In".
			MakeBurstAttackEffectResourceList();
		}

		private void MakeBurstAttackEffectResourceList()
		{
			if (m_battleSkillManager == null)
			{
				return;
			}
			
			m_battleSkillManager.ClearBundleResourceList();
			m_battleSkillManager.MakeBundleResourceList("EF_CH_BurstAttack_Chain_msg582nq5p", false);
		}

		/// <summary>
		/// The big character is shown with "in2" and the summon wait starts. Any BurstAttack field
		/// buff already present is destroyed.
		/// </summary>
		protected override void SetupSummon()
		{
			_card.AppearCharaSSkill("in2");
			_card.OnYieldActionInCard();
			SetupCharaBigPos();
			
			SetState(State.Summon);
			_counter = (DEFAULT_RETURN_WAIT_TIME);
			
			if (EL_Singleton<FieldBuffManager>.IsValid())
			{
				if (EL_Singleton<FieldBuffManager>.GetInstance().IsExistsFieldBuff(FieldBuff.BuffType.BurstAttack) == true)
				{
					EL_Singleton<FieldBuffManager>.GetInstance().DestroyBuff(FieldBuff.BuffType.BurstAttack);
				}
			}
		}

		/// <summary>
		/// The effect is placed at the quiz manager's chain emit position only when that manager is
		/// valid.
		/// </summary>
		protected override void SetupAction()
		{
			var obj = m_battleSkillManager.SearchAndInstantiate("In");
			_counter = (0.6f);
			
			if (obj != null)
			{
				if (obj != null)
				{
					if (EL_Singleton<QuizManager>.IsValid())
					{
						obj.SetActive(true);
						obj.transform.position = EL_Singleton<QuizManager>.I.GetChainEffectEmitPosition();
					}
				}
				
				OneShotEffect ot = obj.GetComponent<OneShotEffect>();
				if (ot != null)
				{
					// The wait is whichever is longer: 0.6 s, or the effect's lifetime minus 0.6.
					// For example, 2.0 gives 1.4, and 1.0 gives 0.6.
					_counter = Mathf.Max(_counter, ot.destroy_time - 0.6f);
				}
			}
		}

		/// <summary>
		/// The action fires once the countdown reaches zero or below, and then returns true to end
		/// the phase.
		/// </summary>
		protected override bool Action()
		{
			_counter -= Time.deltaTime;
			if (_counter > 0)
			{
				return false;
			}
			
			OnAction();
			
			return true;
		}
	}
}
