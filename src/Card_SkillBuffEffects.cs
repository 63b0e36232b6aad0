/*
 * Runs a card's skill and buff visuals and a few gamble-critical and skill-type rules. Awake-skill
 * calls go to m_actionAwakeSkillController and do nothing when it is absent. Most effect methods
 * use the shared BattleSkillManager the same way: clear its bundle resource list, load one bundle
 * name, then SearchAndInstantiate named objects and parent them to CardBody or another card
 * transform. Looping effects are kept in fields and registered with RegisterFaceEffect, and a
 * matching remove or clear method unregisters and destroys them. The damage-accumulated value
 * lives in param and is clamped to a limit read from the special-skill data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//-------------------------------------------------------------------
// カードのキャラクター
//-------------------------------------------------------------------
public partial class Card : Character
{
	public void SetActiveAwakeSkillExecutorList(List<ActionAwakeSkill> actionAwakeSkillList)
	{
		if (m_actionAwakeSkillController == null)
			return;

		m_actionAwakeSkillController.InitializeActionAwakeSkill( actionAwakeSkillList );
	}

	/// <summary>
	/// Calls the controller's no-argument overload, so the reset comes from the controller and not
	/// from a caller-supplied list.
	/// </summary>
	public void InitializeActionAwakeSkill()
	{
		if (m_actionAwakeSkillController == null)
			return;

		m_actionAwakeSkillController.InitializeActionAwakeSkill ();
	}

	/// <summary>
	/// Returns null when the card has no controller, so callers must null-check the result;
	/// intValues is passed through unchanged, null included.
	/// </summary>
	public ActionAwakeSkill CreateActionAwakeSkill(SkillData.AwakeCategory category, int index, Dictionary<string, int> intValues = null)
	{
		if (m_actionAwakeSkillController == null)
			return null;

		return m_actionAwakeSkillController.CreateActionAwakeSkill( category, index, intValues );
	}

	/// <summary>
	/// Returns a null Coroutine rather than throwing when there is no controller.
	/// </summary>
	public Coroutine ExecuteActionAwakeSkillOnKillEnemy()
	{
		if (m_actionAwakeSkillController == null)
			return null;

		return m_actionAwakeSkillController.ExecuteOnKillEnemy();
	}

	/// <summary>
	/// Returns false without a controller, which matches ExecuteActionAwakeSkillOnKillEnemy doing
	/// nothing in that case.
	/// </summary>
	public bool IsNeedExecuteActionAwakeSkillOnKillOnEnemy()
	{
		if (m_actionAwakeSkillController == null)
			return false;

		return m_actionAwakeSkillController.IsNeedExecuteOnKillEnemy();
	}

	/// <summary>
	/// Replaces the manager's shared list with the stock bundle, and each stock effect method calls
	/// this right before its SearchAndInstantiate lookups.
	/// </summary>
	public void MakeStockEffectResourceList()
	{
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager != null)
		{
			skillManager.ClearBundleResourceList();
			skillManager.MakeBundleResourceList("EF_CH_Stock_2ef5pg3wp3");
		}
	}

	/// <summary>
	/// One-shot effect that is not kept in a field, so nothing here removes it later.
	/// </summary>
	public void PlayStockInAnimation()
	{

		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager == null)
			return;

		MakeStockEffectResourceList();

		GameObject effectObject = skillManager.SearchAndInstantiate("2D_Face_In");
		if (effectObject != null)
		{
			Transform effectTransform = effectObject.transform;
			// Parenting and then resetting the local transform puts the effect at CardBody's
			// origin at unit scale and with no rotation of its own.
			effectTransform.parent = CardBody.transform;
			effectTransform.localPosition = Vector3.zero;
			effectTransform.localScale = Vector3.one;
			effectTransform.localRotation = Quaternion.identity;

			// The sound comes from a named child of the effect, and it plays only when that child
			// exists and the SoundManager singleton is valid.
			Transform soundObjectTrans = effectTransform.FindChild(SOUND_OBJECT_NAME);
			if (soundObjectTrans != null && EL_Singleton<SoundManager>.IsValid())
			{
				EL_Singleton<SoundManager>.I.PlaySEByAwake(soundObjectTrans.gameObject);
			}
			Utils.AttachNotifyObject(effectObject, skillManager.gameObject);
		}
	}

	public void PlayStockLoopAnimation()
	{
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager == null)
			return;

		MakeStockEffectResourceList();

		// Removing the old loop first keeps at most one stock loop per card, and it also
		// unregisters the old loop before it is destroyed.
		if (m_stockSkillLoopObject != null)
		{
			RemoveStockLoopAnimation();
		}

		m_stockSkillLoopObject = skillManager.SearchAndInstantiate("2D_Face_Loop");
		if (m_stockSkillLoopObject != null)
		{
			Transform effectTransform = m_stockSkillLoopObject.transform;
			effectTransform.parent = CardBody.transform;
			effectTransform.localPosition = Vector3.zero;
			effectTransform.localScale = Vector3.one;
			effectTransform.localRotation = Quaternion.identity;

			Utils.AttachNotifyObject(m_stockSkillLoopObject, skillManager.gameObject);

			// Registered so the face-effect bookkeeping knows about it; RemoveStockLoopAnimation
			// is the matching unregister.
			RegisterFaceEffect(m_stockSkillLoopObject);
		}
	}

	public void PlayStockOutAnimation()
	{
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager == null)
			return;

		MakeStockEffectResourceList();

		// The loop is removed before the out effect spawns, so the two never show at the same
		// time.
		RemoveStockLoopAnimation();

		GameObject effectObject = skillManager.SearchAndInstantiate("2D_Face_Out");
		if (effectObject != null)
		{
			Transform effectTransform = effectObject.transform;
			effectTransform.parent = CardBody.transform;
			effectTransform.localPosition = Vector3.zero;
			effectTransform.localScale = Vector3.one;
			effectTransform.localRotation = Quaternion.identity;

			Transform soundObjectTrans = effectTransform.FindChild(SOUND_OBJECT_NAME);
			if (soundObjectTrans != null && EL_Singleton<SoundManager>.IsValid())
			{
				EL_Singleton<SoundManager>.I.PlaySEByAwake(soundObjectTrans.gameObject);
			}
			Utils.AttachNotifyObject(effectObject, skillManager.gameObject);
		}
	}

	/// <summary>
	/// The coroutine runs on this card, so it stops if the card's behaviour is disabled or
	/// destroyed before the delay ends.
	/// </summary>
	public void PlayStockOutAnimation( float delay )
	{
		StartCoroutine(_PlayStockOutAnimation( delay ));
	}

	private IEnumerator _PlayStockOutAnimation( float delay )
	{
		float time = 0.0f;
		// Adds frame time until the delay is reached. For example, 0.5 s at 60 fps is about 30
		// frames. A delay of zero or less skips the loop, and the out animation starts inside
		// StartCoroutine without waiting a frame.
		while( time < delay )
		{
			time += Time.deltaTime;
			yield return null;
		}
		PlayStockOutAnimation();
	}

	/// <summary>
	/// Clearing the field after destroying makes repeat calls no-ops.
	/// </summary>
	private void RemoveStockLoopAnimation()
	{
		if (m_stockSkillLoopObject != null)
		{
			UnRegisterFaceEffect(m_stockSkillLoopObject);
			Destroy(m_stockSkillLoopObject);
			m_stockSkillLoopObject = null;
		}
	}

	/// <summary>
	/// Builds three objects from the reflection bundle. The "Loop" object is shown at once at z -3
	/// and registered. "act" and "Out" are instantiated but deactivated so later calls can use
	/// them.
	/// </summary>
	void CreateActionReflectionBuffEffect()
	{
		if( EL_Singleton<BattleSkillManager>.IsValid() == false )
		{
			return;
		}

		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		skillManager.ClearBundleResourceList();
		skillManager.MakeBundleResourceList( "EF_ActionReflection_rb85kysl" );
		{
			m_actionReflectionMainEffect = skillManager.SearchAndInstantiate("Loop");
			if( m_actionReflectionMainEffect != null )
			{
				Transform effectTransform = m_actionReflectionMainEffect.transform;
				effectTransform.parent = CardBody.transform;
				effectTransform.localPosition = new Vector3( 0, 0, -3 );
				effectTransform.localRotation = Quaternion.identity;
				effectTransform.localScale = Vector3.one;
				Utils.AttachNotifyObject(m_actionReflectionMainEffect, skillManager.gameObject);
				RegisterFaceEffect(m_actionReflectionMainEffect);
			}
		}

		// Kept inactive as a template that PlayActionReflectionActEffect clones.
		m_actionReflectionActffectBase = skillManager.SearchAndInstantiate("act");
		if( m_actionReflectionActffectBase != null )
		{
			Utils.AttachNotifyObject(m_actionReflectionActffectBase, BattleSkillManager.I.gameObject );
			m_actionReflectionActffectBase.SetActive( false );
		}

		// Stays hidden until DestroyActionReflectionBuffEffect activates and places it.
		m_actionReflectionOutEffect = skillManager.SearchAndInstantiate("Out");
		if( m_actionReflectionOutEffect != null )
		{
			Utils.AttachNotifyObject(m_actionReflectionOutEffect, skillManager.gameObject);
			m_actionReflectionOutEffect.SetActive( false );
		}
	}

	/// <summary>
	/// Tears down the loop, the act template and any act clone. It then shows the stored Out effect
	/// at the same z -3 offset the loop used.
	/// </summary>
	void DestroyActionReflectionBuffEffect()
	{
		UnRegisterFaceEffect( m_actionReflectionMainEffect );
		Utils.SafeDestroy( ref m_actionReflectionMainEffect );
		Utils.SafeDestroy( ref m_actionReflectionActffectBase );
		Utils.SafeDestroy( ref m_actionReflectionActffectObj );

		if( m_actionReflectionOutEffect != null )
		{
			m_actionReflectionOutEffect.SetActive( true );
			Transform effectTransform = m_actionReflectionOutEffect.transform;
			effectTransform.parent = CardBody.transform;
			effectTransform.localPosition = new Vector3( 0, 0, -3 );
			effectTransform.localRotation = Quaternion.identity;
			effectTransform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Does nothing when CreateActionReflectionBuffEffect has not produced a template.
	/// </summary>
	void PlayActionReflectionActEffect()
	{
		if( m_actionReflectionActffectBase == null )
		{
			return;
		}

		// Destroying the previous clone first keeps at most one act effect alive.
		Utils.SafeDestroy( ref m_actionReflectionActffectObj );
		m_actionReflectionActffectObj = (GameObject)GameObject.Instantiate(m_actionReflectionActffectBase);

		// Instantiate copies the template's inactive state, so the clone must be activated
		// explicitly.
		m_actionReflectionActffectObj.SetActive( true );
		Transform effectTransform2 = m_actionReflectionActffectObj.transform;
		effectTransform2.parent = CardBody.transform;
		effectTransform2.localPosition = new Vector3( 0, 0, -3 );
		effectTransform2.localRotation = Quaternion.identity;
		effectTransform2.localScale = Vector3.one;
	}

	void StopActionReflectionActEffect()
	{
		Utils.SafeDestroy( ref m_actionReflectionActffectObj );
	}

	/// <summary>
	/// Rebuilds the reflection bundle list because other effect methods clear the shared list.
	/// </summary>
	void CreateActionReflectionHitEffect( Enemy enemy )
	{
		if( EL_Singleton<BattleSkillManager>.IsValid() )
		{
			BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
			skillManager.ClearBundleResourceList();
			skillManager.MakeBundleResourceList( "EF_ActionReflection_rb85kysl" );
			GameObject effectObject = skillManager.SearchAndInstantiate("Hit");
			if( effectObject != null )
			{
				Transform effectTransform = effectObject.transform;
				// Parents the hit effect to the enemy and lets Utils.InitTransform set it up
				// there. Unparenting then keeps its world placement, so it does not follow the
				// enemy or get destroyed with it.
				effectTransform.parent = enemy.transform;
				Utils.InitTransform( effectTransform );
				effectTransform.parent = null;
			}
		}
	}

	void MakeBerserkEffectResourceList()
	{
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager != null)
		{
			skillManager.ClearBundleResourceList();
			skillManager.MakeBundleResourceList("EF_CH_Berserker_ival8mb386");
		}
	}

	//クリティカル時のオーバーレイ演出
	void PlayBerserkCriticalEffect()
	{
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager == null)
			return;

		MakeBerserkEffectResourceList();

		// Overlay on CardCharaBigTex with its rotation. OverrideLayer with the "MyChara" mask is
		// applied recursively to the effect's children.
		GameObject effectObject = skillManager.SearchAndInstantiate("EF_CH_Berserker_2D_Face_Smash");
		if (effectObject != null)
		{
			//レイヤーの上書き
			effectObject.transform.parent = CardCharaBigTex.transform;
			effectObject.transform.localPosition = new Vector3(0, 0, 0);
			effectObject.transform.localScale = Vector3.one;
			effectObject.transform.rotation = CardCharaBigTex.transform.rotation;
			
			Utils.AttachNotifyObject(effectObject, BattleSkillManager.GetInstance().gameObject);

			OverrideLayer overrideLayer = effectObject.AddComponent<OverrideLayer>();
			overrideLayer.Layer = LayerMask.GetMask(new string[] { "MyChara" });
			overrideLayer.IsRecursive = true;		
		}
	}

	//neoオノの発動演出
	void PlayBerserkInvokeEffect()
	{
		// No resource list is built here, so the name is looked up in whatever list the manager
		// holds at the time of the call.
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager == null)
			return;

		GameObject effectObject = skillManager.SearchAndInstantiate("EF_CH_Berserker_2D_Face");
		if (effectObject != null)
		{
			effectObject.transform.parent = CardBody.transform;
			// The y offset EFFECT_ROOT_POS is the same anchor the berserk loop uses.
			effectObject.transform.localPosition = new Vector3(0, EFFECT_ROOT_POS, 0);
			effectObject.transform.localScale = Vector3.one;
			effectObject.transform.rotation = base.transform.rotation;

			Utils.AttachNotifyObject(effectObject, BattleSkillManager.GetInstance().gameObject);
		}
	}
	
	//neoオノのバフ演出貼りなおし
	void ResetBerserkBuffEffect()
	{
		// Like PlayBerserkInvokeEffect, this depends on the manager's current list. The old loop
		// is cleared first, so only one berserk loop exists per card.
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager == null)
			return;

		ClearBerserkBuffEffect();

		berserkEffect = skillManager.SearchAndInstantiate("EF_CH_Berserker_2D_Face_Loop");
		if (berserkEffect != null)
		{
			RegisterFaceEffect(berserkEffect);
			berserkEffect.transform.parent = CardBody.transform;
			berserkEffect.transform.localPosition = new Vector3(0, EFFECT_ROOT_POS, 0);
			berserkEffect.transform.localRotation = Quaternion.identity;
			berserkEffect.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Unregisters before destroying, mirroring the register done in ResetBerserkBuffEffect.
	/// </summary>
	public void ClearBerserkBuffEffect()
	{
		if (berserkEffect != null)
		{
			UnRegisterFaceEffect(berserkEffect);
			Destroy(berserkEffect);
			berserkEffect = null;
		}
	}

	public void OnYieldActionInCard()
	{
		// Runs the special skill's OnYieldAction coroutine on this card, so its lifetime follows
		// this card.
		StartCoroutine(_specialSkill.OnYieldAction());
	}
	/// <summary>
	/// Timed sequence of about 4.6 s: a Recovery SE, 4.1 s, the delay-haste face effect, 0.5 s,
	/// SetSpecialSkillEffect, then the haste damage effect. Both prefabs are loaded from Resources
	/// and parented at CardBody's origin.
	/// </summary>
	public IEnumerator PlaySSChargeAndDelay()
	{
		SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
		soundManager.PlaySE(SoundManager.SE.Recovery);
		yield return new WaitForSeconds(4.1f);
		GameObject o1 = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/Effect/EF_DelayHaste_2D_Face"));
		o1.transform.parent = CardBody.transform;
		o1.transform.localPosition = Vector3.zero;
		o1.transform.localScale = Vector3.one;
		yield return new WaitForSeconds(0.5f);
		SetSpecialSkillEffect();
		GameObject o2 = (GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Battle/Effect/eff_dmg_haste"));
		o2.transform.parent = CardBody.transform;
		o2.transform.localPosition = Vector3.zero;
		o2.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Returns ChargeAndDelay when enemies are slowed and at least one card in the deck has its
	/// skill neither active nor charged. Self is skipped unless isIncludeSelf is set. It returns
	/// Slowly when enemies are slowed and no such card exists, and Haste whenever they are not
	/// slowed. For example, with slowing on and one other card idle and uncharged, the result is
	/// ChargeAndDelay.
	/// </summary>
	private SkillData.Type JudgeChargeAndDelay(bool isIncludeSelf)
	{
		EnemyManager enemyManager = EL_Singleton<EnemyManager>.GetInstance();
		bool slowly = enemyManager.IsValidSlowly();

		bool charged = false;
		List<Card> cardList = EL_Singleton<DeckManager>.GetInstance().GetCardList();
		foreach(Card card in cardList)
		{
			if(!isIncludeSelf && card == this)
			{
				continue;
			}
			// The bool | operator evaluates both calls, with no short-circuit.
			if (card.param.rarity == 11) charged |= !(card.IsAdsSkillActive() | card.param.isSkillCharged); //交換用レアリティだった場合：交換スキルが起動済みもしくは充填済み(!の演算順序:|）
			else charged |= !(card.IsSSkillActive() | card.param.isSkillCharged); //スキルが起動済みもしくは充填済み
			// One matching card settles the result, so the scan stops early.
			if(charged)
			{
				break;
			}
		}

		if(slowly)
		{
			if(charged)
			{
				return SkillData.Type.ChargeAndDelay;
			}
		}

		if(slowly)
		{
			return SkillData.Type.Slowly;
		}
		else
		{
			return SkillData.Type.Haste;
		}
	}

	/* ダメージ蓄積 */

	public int GetDamageAccumulatedValue()
	{
		// A card with no param reads as zero accumulation.
		if (param == null)
		{
			return 0;
		}

		return param.damageAccumulatedValue;
	}

	/// <summary>
	/// The limit is param3 of the special skill only when that skill is DamageAccumulationAttack
	/// and not a copied action skill. Otherwise the limit is 0, which turns accumulation off.
	/// </summary>
	public int GetMaxDamageAccumulatedValue()
	{
		SkillData skillData = GetSpSkillData();
		if (skillData == null || skillData.type != (int)SkillData.Type.DamageAccumulationAttack || IsCopyActionSkill())
		{
			return 0;
		}

		return skillData.param3;
	}

	public bool IsFullDamageAccumulatedValue()
	{
		int value = GetDamageAccumulatedValue();
		int maxValue = GetMaxDamageAccumulatedValue();

		// Needs a positive limit. For example, value 500 with max 500 is full, while any value
		// with max 0 is not.
		return (maxValue > 0 && value >= maxValue);
	}

	public void SetDamageAccumulatedValue(int value)
	{
		if (param == null)
		{
			return;
		}

		SkillData skillData = GetSpSkillData();
		// When the skill does not qualify, the stored value is zeroed instead of set.
		if (skillData == null || skillData.type != (int)SkillData.Type.DamageAccumulationAttack || IsCopyActionSkill())
		{
			ResetDamageAccumulatedValue();
			return;
		}

		// While alive, the value is clamped to 0..max. A dead card's value is stored as given, and
		// no effect plays.
		if (!IsDead())
		{
			int currentValue = GetDamageAccumulatedValue();
			int maxValue = GetMaxDamageAccumulatedValue();
			value = (int)Mathf.Clamp(value, 0f, maxValue);

			// The effect fires only when the value crosses the limit. For example, with max 500,
			// going from 450 to 530 stores 500 and plays it; a later add stays at 500 and does not
			// play it again.
			if (currentValue < maxValue && value >= maxValue)
			{
				CreateDamageAccumulatedEffect();
			}
		}

		param.damageAccumulatedValue = value;
	}

	/// <summary>
	/// Negative values subtract; SetDamageAccumulatedValue applies every limit and side effect.
	/// </summary>
	public void AddDamageAccumulatedValue(int value)
	{
		int currentValue = GetDamageAccumulatedValue();
		int afterValue = currentValue + value;
		SetDamageAccumulatedValue(afterValue);
	}

	public void ResetDamageAccumulatedValue()
	{
		if (param != null)
		{
			param.damageAccumulatedValue = 0;
		}
	}

	/// <summary>
	/// Plays the one-shot "in" effect at the moment the limit is reached, then the stored loop
	/// after 0.3 s. The "in" object is not stored, so DestroyDamageAccumulatedEffect cannot remove
	/// it.
	/// </summary>
	void CreateDamageAccumulatedEffect()
	{
		if (IsDead())
		{
			return;
		}

		//最大値に到達した瞬間の演出作成
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if(skillManager == null)
		{
			return;
		}

		skillManager.ClearBundleResourceList();
		skillManager.MakeBundleResourceList("EF_DamageAccumulationAttackGauge_l081o0ho");

		// Removes any existing loop so the in effect never overlaps an old loop.
		DestroyDamageAccumulatedEffect();

		GameObject effect = skillManager.SearchAndInstantiate("in");
		if (effect != null)
		{
			Transform selfTransform = effect.transform;
			selfTransform.parent = CardBody.transform;
			selfTransform.localPosition = Vector3.zero;

			//サウンドオブジェクト見つけたらプレイ
			Transform soundObjectTrans = selfTransform.FindChild(SOUND_OBJECT_NAME);
			if (soundObjectTrans != null && EL_Singleton<SoundManager>.IsValid())
			{
				EL_Singleton<SoundManager>.I.PlaySEByAwake(soundObjectTrans.gameObject);
			}

		}


		//ちょっと待ってからループのみを作成する
		StartCoroutine(
			Utils.DelayMethod(0.3f, () =>
			{
				CreateDamageAccumulatedLoopEffect();
			})
		);
	}

	void CreateDamageAccumulatedLoopEffect()
	{
		//最大値に到達してからバフが切れるまでのループ演出作成
		if (IsDead())
		{
			return;
		}

		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager == null)
		{
			return;
		}

		// Rebuilt because other effect methods may have cleared the shared list during the delay.
		skillManager.ClearBundleResourceList();
		skillManager.MakeBundleResourceList("EF_DamageAccumulationAttackGauge_l081o0ho");

		// Destroys any previous loop so only one is held in m_damageAccumulatedEffect.
		DestroyDamageAccumulatedEffect();

		m_damageAccumulatedEffect = skillManager.SearchAndInstantiate("loop");
		if (m_damageAccumulatedEffect != null)
		{
			Transform selfTransform = m_damageAccumulatedEffect.transform;
			selfTransform.parent = CardBody.transform;
			selfTransform.localPosition = Vector3.zero;
		}
	}

	public void DestroyDamageAccumulatedEffect()
	{
		Utils.SafeDestroy(ref m_damageAccumulatedEffect);
	}

	/// <summary>
	/// No-op unless the active special skill is a SpecialSkill_DeathWarrant.
	/// </summary>
	void OverrideDeathWarrantEffectForEnemyPanic()
	{
		//「怨討命刃」の死亡演出の作成を防ぐ
		if (ActiveSpecialSkill == null)
			return;

		SpecialSkill_DeathWarrant deathWarrant = ActiveSpecialSkill as SpecialSkill_DeathWarrant;
		if (deathWarrant == null)
			return;

		deathWarrant.SetEnableCreateCharaAllInOffset(false);
	}

	/// <summary>
	/// Cleared by ClearGambleCriticalTarget. Outside coop-2P and defender modes, IsMissAttack
	/// treats a non-null target as a hit.
	/// </summary>
	public Enemy TargetEnemyByGambleCritical
	{
		get;
		set;
	}

	/// <summary>
	/// Set only by LotteryEnebleGambleAttack on a failed roll and reset by
	/// ClearGambleCriticalTarget.
	/// </summary>
	public bool IsGambleMissAttack
	{
		get
		{
			return m_isGambleMissAttack;
		}
	}

	/// <summary>
	/// False for an index at or beyond EnemyNum, when this card is dead, or when the enemy is dying
	/// or cannot take damage.
	/// </summary>
	private bool CanAttackOKEnemy(Enemy[] enemys, int idx)
	{
		EnemyManager em = EnemyManager.GetInstance();

		if (idx >= em.EnemyNum)
			return false;

		if (IsDead())
			return false;

		if (enemys[idx].IsDeathContruct())
			return false;

		if (!enemys[idx].IsValidDamage())
			return false;

		return true;
	}

	/// <summary>
	/// Clears the previous target and miss flag, then counts living enemies that are not dying. It
	/// fails without a miss flag when there are no enemies or this card is dead. The attack is
	/// certain with 5 living enemies, an all-target attack, or a positive all-barrier estimate.
	/// Otherwise it rolls a chance from the GambleCritical buff.
	/// </summary>
	private bool LotteryEnebleGambleAttack()
	{
		ClearGambleCriticalTarget();

		EnemyManager em = EL_Singleton<EnemyManager>.GetInstance();

		//生きてる敵数を事前チェック
		Enemy[] e = em.GetAllEnemy();

		if (e == null || e.Length <= 0)
		{
			return false;
		}

		List<Enemy> l = new List<Enemy>();
		for (int i = 0; i < e.Length; i++)
		{
			Enemy kill_enemy = e[i];
			if (kill_enemy == null)
			{
				continue;
			}
			if (kill_enemy.IsDead() || kill_enemy.IsDeathContruct())
			{
				continue;
			}
			l.Add(kill_enemy);
		}

		//敵が1体もいなかったらパス
		if (em.EnemyNum <= 0)
		{
			return false;
		}

		//自分の生存チェック
		if (IsDead())
		{
			return false;
		}

		//敵が5体いたら確定、もしくは敵全バフなら確定
		if (l.Count == 5 || _attackType == AttackType.All || em.estimateAllBarrierValue > 0)
		{
			return true;
		}

		// The buff's value applies to one living enemy and value2 to two. Three or four enemies,
		// or no buff, keep 100. For example, value 60 with one enemy gives a 0.6 roll.
		int percentage = 100;
		Buff buff = GetBuff(BuffType.GambleCritical);
		if (buff != null)
		{
			if (l.Count == 1)
			{
				percentage = buff.value;
			}
			else if (l.Count == 2)
			{
				percentage = buff.value2;
			}
		}

		//ルーレット
		bool enableAttack = RouletteGambleAttack(percentage);

		//ミスなら
		if (enableAttack == false)
		{
			// Only a failed roll sets the miss flag; the early false returns leave it cleared.
			m_isGambleMissAttack = true;
		}

		return enableAttack;
	}

	private bool RouletteGambleAttack(int dexterity)
	{
		// Turns a percentage into a 0 to 1 chance, so 60 becomes 0.6.
		var percentage = dexterity / 100f;

		return Utils.Roulette(percentage);
	}

	public void ClearGambleCriticalTarget()
	{
		TargetEnemyByGambleCritical = null;

		m_isGambleMissAttack = false;
	}

	/// <summary>
	/// Looks up em.ENEMY_POS[setNum][idx], where setNum picks the row and idx the entry. One enemy
	/// gives row 2, entry 0 or 2 with even odds. Two enemies give row 2, entry 1, or row 1 with the
	/// index of an enemy that cannot be attacked. Three or more give row EnemyNum-1 and a random
	/// unattackable index, or 0 when all can be attacked.
	/// </summary>
	public Vector3 GetGambleAttackDirectionPos()
	{
		//被弾させたくない敵位置を取得

		//出現位置を決定
		int idx = 0;
		int setNum = 2;

		EnemyManager em = EnemyManager.GetInstance();

		//敵1体
		if (em.EnemyNum == 1)
		{
			int per = 50;
			idx = (Utils.Roulette(per / 100f)) ? 0 : 2;
		}
		//敵2体
		else if (em.EnemyNum == 2)
		{
			idx = 1;

			if (CanAttackOKEnemy(em.enemys, 0) == false)
			{
				idx = 0;
				setNum = 1;
			}
			else if (CanAttackOKEnemy(em.enemys, 1) == false)
			{
				idx = 1;
				setNum = 1;
			}
		}
		//敵3体以上
		else if (em.EnemyNum >= 3)
		{
			setNum = em.EnemyNum - 1;

			var numList = new List<int>();
			for (int i = 0; i < em.EnemyNum; i++)
			{
				if (CanAttackOKEnemy(em.enemys, i) == false)
				{
					numList.Add(i);
				}
			}

			if (numList.Count > 0)
			{
				// The integer Random.Range excludes its upper bound, so every listed index can be
				// chosen.
				idx = numList[UnityEngine.Random.Range(0, numList.Count)];
			}
		}

		return em.ENEMY_POS[setNum][idx];
	}

	/// <summary>
	/// Never a miss with a provoking enemy or an all-target attack. In coop-2P or defender mode it
	/// is a miss only when the miss flag is set. Otherwise it is a miss unless a gamble target has
	/// been set.
	/// </summary>
	private bool IsMissAttack()
	{
		EnemyManager em = EL_Singleton<EnemyManager>.GetInstance();
		if (em.IsExistProvocationEnemy())
			return false;

		if (_attackType == AttackType.All)
		{
			return false;
		}

		//オンライン判定
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		if (gm.IsCoop2P() || gm.IsDefender())
		{
			//ミスしていなければ必ずクリティカル
			if (IsGambleMissAttack == false)
			{
				return false;
			}
		}
		else
		{
			//ターゲットが決まっていればクリティカル
			if (TargetEnemyByGambleCritical != null)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// エフェクト作成
	/// </summary>
	public void MakeGambleCriticalEffectResourceList()
	{
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager != null)
		{
			skillManager.ClearBundleResourceList();
			skillManager.MakeBundleResourceList("EF_GambleCritical_qtf6thq7");
		}
	}

	/// <summary>
	/// Same overlay layout as the berserk critical effect, but built from the gamble-critical
	/// bundle.
	/// </summary>
	private void PlayGambleCriticalEffect()
	{
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager == null)
			return;

		MakeGambleCriticalEffectResourceList();

		GameObject effectObject = skillManager.SearchAndInstantiate("Critical");
		if (effectObject != null)
		{
			//レイヤーの上書き
			effectObject.transform.parent = CardCharaBigTex.transform;
			effectObject.transform.localPosition = Vector3.zero;
			effectObject.transform.localScale = Vector3.one;
			effectObject.transform.rotation = CardCharaBigTex.transform.rotation;

			Utils.AttachNotifyObject(effectObject, skillManager.gameObject);

			OverrideLayer overrideLayer = effectObject.AddComponent<OverrideLayer>();
			overrideLayer.Layer = LayerMask.GetMask(new string[] { "MyChara" });
			overrideLayer.IsRecursive = true;
		}
	}

	public void PlayGambleCriticalLoopEffect()
	{
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager == null)
			return;

		MakeGambleCriticalEffectResourceList();

		// Clearing first keeps one registered loop per card.
		ClearGambleCriticalLoopEffect();

		m_gambleCriticalLoopEffect = skillManager.SearchAndInstantiate("Loop");
		if (m_gambleCriticalLoopEffect != null)
		{
			RegisterFaceEffect(m_gambleCriticalLoopEffect);
			m_gambleCriticalLoopEffect.transform.parent = CardBody.transform;
			m_gambleCriticalLoopEffect.transform.localPosition = new Vector3(0, EFFECT_ROOT_POS, 0);
			m_gambleCriticalLoopEffect.transform.localRotation = Quaternion.identity;
			m_gambleCriticalLoopEffect.transform.localScale = Vector3.one;

			Utils.AttachNotifyObject(m_gambleCriticalLoopEffect, skillManager.gameObject);
		}
	}

	public void ClearGambleCriticalLoopEffect()
	{
		if (m_gambleCriticalLoopEffect != null)
		{
			UnRegisterFaceEffect(m_gambleCriticalLoopEffect);
			Destroy(m_gambleCriticalLoopEffect);
			m_gambleCriticalLoopEffect = null;
		}
	}

	public void PlayGambleCriticalOutEffect()
	{
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager == null)
			return;

		MakeGambleCriticalEffectResourceList();

		GameObject effectObject = skillManager.SearchAndInstantiate("Out");
		if (effectObject != null)
		{
			effectObject.transform.parent = CardBody.transform;
			// Unlike the loop, this effect uses EFFECT_ROOT_POS for both y and z and takes this
			// object's world rotation.
			effectObject.transform.localPosition = new Vector3(0, EFFECT_ROOT_POS, EFFECT_ROOT_POS);
			effectObject.transform.localScale = Vector3.one;
			effectObject.transform.rotation = base.transform.rotation;

			Utils.AttachNotifyObject(effectObject, skillManager.gameObject);
		}

		// The loop is removed after the out effect spawns.
		ClearGambleCriticalLoopEffect();
	}

	public void MakeMultipleQuizEffectResourceList()
	{
		BattleSkillManager skillManager = EL_Singleton<BattleSkillManager>.GetInstance();
		if (skillManager != null)
		{
			skillManager.ClearBundleResourceList();
			skillManager.MakeBundleResourceList("EF_MultipleQuiz_tw0ta5z7");
		}
	}

	/// <summary>
	/// Timed power-up sequence. The "support" in-effect is placed on cardObject, and the 0.33 s
	/// wait happens only if it spawned. A negative hpParam plays HP effects before the ATK banner,
	/// a positive one plays them 1 s after it, and zero plays none. For example, atk 10 and hp -5
	/// give: in, 0.33 s, card effect, 0.2 s, HP effect, 1.5 s, then ATK UP.
	/// </summary>
	public IEnumerator InvokeSetPowerUpEffectOnChara(int atkParam, int hpParam)
	{
		BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
		if (battleSkillMgr == null)
			yield break;

		// 「サポート」In表示
		{
			GameObject ef = battleSkillMgr.SearchSSResourceAndInstantiate("EF_PowerUp_2D_Face_In_ttk0j7q2pe");
			if (ef != null)
			{
				ef.transform.parent = cardObject.transform;
				ef.transform.localPosition = new Vector3(0, 0, -26);
				ef.transform.localScale = Vector3.one;
				ef.transform.rotation = base.transform.rotation;

				yield return new WaitForSeconds(0.33f);
			}
		}

		if (hpParam < 0)
		{
			InvokeSetHpUpDownEffectOnCard(hpParam);
			yield return new WaitForSeconds(0.2f);
			InvokeSetHpUpDownEffectOnHP(hpParam);
			yield return new WaitForSeconds(1.5f);
		}

		// 「ATK(DEF)UP」Out表示
		{
			GameObject ef = null;
			// An atkParam of zero shows no banner and plays no sound.
			if (atkParam > 0)
			{
				ef = battleSkillMgr.SearchSSResourceAndInstantiate("EF_PowerUp_2D_Face_ATKUP_8b2m8urdow");
				// オノインバーサータへの対策
				if (ef != null && !EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.SpecialSkill))
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.SpecialSkill);
			}
			else if (atkParam < 0)
			{
				ef = battleSkillMgr.SearchSSResourceAndInstantiate("EF_PowerUp_2D_Face_ATKDown_8ynm78trp4");
				// オノインバーサータへの対策
				if (ef != null && !EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(SoundManager.SE.ActionSkill))
					EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ActionSkill);
			}

			if (ef != null)
			{
				ef.transform.parent = CardHPBG.transform;
				// cardよりは小さいDepthに
				ef.transform.localPosition = new Vector3(0, 13.0f+26.2f, 10);
				ef.transform.localScale = Vector3.one;
				ef.transform.rotation = base.transform.rotation;
			}
		}

		if (hpParam > 0)
		{
			yield return new WaitForSeconds(1.0f);
			InvokeSetHpUpDownEffectOnCard(hpParam);
			yield return new WaitForSeconds(0.2f);
			InvokeSetHpUpDownEffectOnHP(hpParam);
		}
	}
}
