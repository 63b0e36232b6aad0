using System;
using System.Collections;
using UnityEngine;

//-------------------------------------------------------------------
// カードの被ダメージ・回復・HPゲージ・ターンごとのHP増減
//-------------------------------------------------------------------
public partial class Card : Character
{
	#region 被ダメージ
	//!< ダメージを受ける.
	public void AddDamage(int enemyAttr, int enemyAttack, bool fixedDamage, bool showDamageFont, Enemy attackEnemy = null,
		bool isSkill = false, bool isAttack = false, bool isCameraShake = true, bool isGuardIgnore = false, bool isDamageAccumulation = true, bool isSkillReduce = false)
	{
		if (param == null || IsDead())
		{
			return;
		}
		EnemyData enemyParam = attackEnemy != null ? attackEnemy.param : null;
		AddDamageCore(enemyAttr, enemyAttack, fixedDamage, showDamageFont, attackEnemy, isSkill, isAttack, isCameraShake, enemyParam, isGuardIgnore, isDamageAccumulation, isSkillReduce);
	}

	//!< ダメージを受ける(敵スキルが名前付き引数で呼ぶ形).
	//!< hit: 通常攻撃か, plus: ダメージ表示, addGauge: ゲージを動かす, critical: カメラを揺らす, invokeBullet: スキルか,
	//!< isFixedDamage: 固定ダメージ, addMaterialValue: ダメージ累積値を増やす, invokeOnVision: ガード無視.
	public void AddDamage(int attr, int damage, bool hit, bool plus, Character attacker, bool addGauge, bool critical,
		bool invokeBullet, bool isFixedDamage, bool addMaterialValue, bool invokeOnVision)
	{
		AddDamage(attr, damage, isFixedDamage, plus, attacker as Enemy, invokeBullet, hit, critical, invokeOnVision, addMaterialValue, !addGauge);
	}

	public void AddDamage(AddDamageParam damageParam)
	{
		if (damageParam == null)
		{
			return;
		}
		AddDamage(damageParam.attackerAttr, damageParam.attackDamage, damageParam.isFixed, damageParam.showDamageFont, damageParam.attackerEnemy,
			damageParam.isSkill, damageParam.isAttack, damageParam.isCameraShake, false, true, damageParam.isSkillReduce);
	}

	//!< 敵味方全体攻撃のダメージ(生きているカード・死んでいるカードで値が違う).
	public void AddDamageByAttackAll(int attr, int alivePlayerDamage, int deadPlayerDamage, bool needDamageEffect, bool needDamageFont, bool isGuardIgnore)
	{
		int damage = IsDead() ? deadPlayerDamage : alivePlayerDamage;
		if (damage <= 0)
		{
			return;
		}
		AddDamage(attr, damage, true, needDamageFont, null, true, false, needDamageEffect, isGuardIgnore, true, false);
	}

	//!< 反撃のダメージ(ガード計算をしない).
	public void AddCounterDamage(int attr, int damage, bool showDamageFont)
	{
		m_isCounterDamage = true;
		AddDamage(attr, damage, false, showDamageFont, null, false, true, true, false, true, false);
		m_isCounterDamage = false;
	}

	//!< カードの上にダメージを表示する.
	public void ShowDamageOnCardBody(int damage)
	{
		GameObject font = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/DamageFont"));
		if (font == null)
		{
			return;
		}
		font.transform.parent = CardHPBG.transform;
		font.transform.localPosition = Vector3.forward * -14f;
		exSpriteFont spriteFont = font.GetComponent<exSpriteFont>();
		if (spriteFont != null)
		{
			spriteFont.text = "" + damage;
		}
	}

	//!< HPがダメージでいくつになるかの予測(協力プレイのシミュレーション).
	public int SimulateDamagedValue(int hp, int damage, bool isEnableReraise, out bool isReraise)
	{
		isReraise = false;
		int result = hp - Mathf.Max(damage, 0);
		if (result >= 1)
		{
			return result;
		}
		Buff reraiseBuff = GetBuff(BuffType.Reraise);
		if (isEnableReraise && reraiseBuff != null)
		{
			isReraise = true;
			return CalcReraiseHP(reraiseBuff);
		}
		if (0 < m_SimulatedGutsCount || HasAwakeSkill(SkillData.AwakeType.Guts))
		{
			m_SimulatedGutsCount = Mathf.Max(m_SimulatedGutsCount - 1, 0);
			return 1;
		}
		return 0;
	}

	public void ResetSimulatedGutsCount()
	{
		m_SimulatedGutsCount = 0;
		m_SimulatedReserveGutsCount = 0;
	}

	//!< ガッツ(覚醒スキル)で耐えるか.
	private bool IsSurviveWithGuts()
	{
		foreach (SkillData skill in SearchAwakeSkillAll(SkillData.AwakeType.Guts))
		{
			if (GetHP() * 100 >= GetMaxHP() * skill.param2 && Utils.Roulette(skill.param / 100f))
			{
				return true;
			}
		}
		return false;
	}
	#endregion

	#region 回復
	//!< HPを回復する. attrBit: 回復する属性.
	public void RecoverHp(int value, int attrBit, bool isSuperSkill, bool isShowEffect)
	{
		if (param == null || IsDead())
		{
			return;
		}
		if (attrBit != 0 && (attrBit & (1 << GetAttr())) == 0 && !(HasSubAttr() && (attrBit & (1 << GetSubAttr())) != 0))
		{
			return;
		}
		int recover = GetRecoverValueWithBuff(value, false);
		if (recover <= 0)
		{
			return;
		}

		float beforeRatio = Utils.CalcHpRatioForSpecialSkillWindow(this);
		int prevHp = GetHP();
		param.currentHp = (XorInt)Mathf.Min(prevHp + recover, GetMaxHP());
		float afterRatio = Utils.CalcHpRatioForSpecialSkillWindow(this);
		NotifyObserverHPRatioChanged(beforeRatio, afterRatio);

		// 回復テンションチャージ
		DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
		if (deckManager != null)
		{
			deckManager.AddRecoverAccumulatedValue(GetHP() - prevHp);
		}

		UpdateHpGage();
		if (isShowEffect)
		{
			AddRecoverFont(recover);
			PlayHealFlash();
		}
	}

	//!< 回復量にバフを反映する.
	public int GetRecoverValueWithBuff(int value, bool isSimulate)
	{
		if (IsZombie())
		{
			return 0;
		}
		return Mathf.Max(value, 0);
	}

	//!< 回復量の表示.
	public void AddRecoverFont(int value)
	{
		GameObject font = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/RecoverFont"));
		if (font == null)
		{
			return;
		}
		font.transform.parent = CardHPBG.transform;
		font.transform.localPosition = Vector3.forward * -14f;
		exSpriteFont spriteFont = font.GetComponent<exSpriteFont>();
		if (spriteFont != null)
		{
			spriteFont.text = "" + value;
		}
	}

	//!< 回復の光.
	public void PlayHealFlash()
	{
		if (healFlash == null)
		{
			return;
		}
		healFlash.SetActive(false);
		healFlash.SetActive(true);
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);
	}

	//!< 戦闘後に回復する覚醒スキルの計算.
	public void CalculateRecoverAwakeSkill(SkillData.AwakeType type, out int attr, out int value, out int valueType, out int isParty, out int groupId)
	{
		attr = 0;
		value = 0;
		valueType = 0;
		isParty = 0;
		groupId = 0;
		SkillData skill = SearchAwakeSkill(type);
		if (skill == null)
		{
			return;
		}
		attr = skill.MakeAttributeBit();
		value = skill.param;
		valueType = skill.paramType;
		isParty = skill.target == (int)SkillData.Target.Party ? 1 : 0;
		groupId = skill.param2;
	}

	//!< 演奏したカードは戦闘後にHPが回復する.
	public bool IsMusicRecoverHpAfterBattle()
	{
		return !IsDead() && IsLegendMode();
	}
	#endregion

	#region HPゲージ
	public void SetupHPGauge()
	{
		UpdateHpGage();
	}

	public void UpdateHpGage()
	{
		if (CardHP == null || param == null)
		{
			return;
		}
		float health = Mathf.Max((int)param.health, 1);
		CardHP.transform.localScale = new Vector3(Mathf.Clamp01((int)param.currentHp / health), 1f, 1f);
	}

	//!< HPの割合が変わったことを知らせる.
	public void NotifyObserverHPRatioChanged(float before, float current)
	{
		QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
		if (questManager == null)
		{
			return;
		}
		Hashtable ht = new Hashtable();
		ht[QuestEventControllerBase.KEY_HP_RATIO_BEFORE] = before;
		ht[QuestEventControllerBase.KEY_HP_RATIO_CURRENT] = current;
		questManager.NotifyObserver(new EventData(EventData.Pattern.CardHPRatioChanged, ht));
	}

	//!< ダメージを受けたことを知らせる.
	private void NotifyObserverDamaged(int damage, int attr)
	{
		QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
		if (questManager == null)
		{
			return;
		}
		Hashtable ht = new Hashtable();
		ht[QuestEventControllerBase.KEY_DAMAGE] = damage;
		ht[QuestEventControllerBase.KEY_ATTR] = attr;
		questManager.NotifyObserver(new EventData(EventData.Pattern.Damaged, ht));
	}
	#endregion

	#region ターンごとの増減
	//!< 毒のダメージ.
	public void PoisonDamage()
	{
		Buff buff = GetBuff(BuffType.Poison);
		if (buff == null || IsDead())
		{
			return;
		}
		AddDamage(-1, CalcBuffValue(buff), true, true, null, true, false, false, true, false, false);
	}

	//!< 狂戦士のHP減少.
	public void BerserkDamage()
	{
		Buff buff = GetBuff(BuffType.Berserk);
		if (buff == null || IsDead() || buff.value2 <= 0)
		{
			return;
		}
		int damage = buff.valueType == SkillData.PARAM_PERCENT ? (int)((int)param.health * (buff.value2 / 100f)) : buff.value2;
		// 狂戦士のHP減少では倒れない
		damage = Mathf.Min(damage, GetHP() - 1);
		if (damage > 0)
		{
			AddDamage(-1, damage, true, true, null, false, false, false, true, false, true);
		}
	}

	//!< リジェネレーションの回復.
	public void DoRegeneration()
	{
		Buff buff = GetBuff(BuffType.Regeneration);
		if (buff == null || IsDead())
		{
			return;
		}
		RecoverHp(CalcBuffValue(buff), 0, false, true);
	}

	//!< 死の宣告: 残りターンが尽きたら倒れる.
	public void DeathSend(Action onComplete)
	{
		Buff buff = GetBuff(BuffType.DeathSend);
		if (buff != null && !IsDead() && buff.turn <= 1)
		{
			DestroyBuffDirect(buff, true, false);
			AddDamage(-1, GetHP(), true, true, null, true, false, true, true, false, false);
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	//!< バフの値(割合なら最大HPに対して).
	private int CalcBuffValue(Buff buff)
	{
		if (buff.valueType == SkillData.PARAM_PERCENT)
		{
			return Mathf.Max((int)((int)param.health * (buff.value / 100f)), 1);
		}
		return buff.value;
	}
	#endregion
}
