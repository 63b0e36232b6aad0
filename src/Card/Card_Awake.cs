using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// カードの覚醒スキル(通常・アドバンス・イクシード)の参照と、その効果
//-------------------------------------------------------------------
public partial class Card : Character
{
	//!< レジェンドモードで発動するバフの覚醒スキル.
	private static readonly SkillData.AwakeType[] LEGEND_BUFF_AWAKE_TYPES = new SkillData.AwakeType[]
	{
		SkillData.AwakeType.LegendAttackUpRecover,
		SkillData.AwakeType.LegendDamageBlock,
		SkillData.AwakeType.LegendHpReduseAttackUp,
		SkillData.AwakeType.LegendDelay,
		SkillData.AwakeType.LegendDragonMode,
		SkillData.AwakeType.LegendAtkUpRecoverDamageBlock,
		SkillData.AwakeType.LegendAtkUpPassiveDmgUpDmgBlck,
		SkillData.AwakeType.LegendDeathWarrant,
		SkillData.AwakeType.LegendSpiritRefuge,
		SkillData.AwakeType.GateDefenders,
	};

	//!< 戦闘開始時に発動する覚醒スキル.
	private static readonly SkillData.AwakeType[] BATTLE_START_AWAKE_TYPES = new SkillData.AwakeType[]
	{
		SkillData.AwakeType.LegendStart,
		SkillData.AwakeType.QuestStartDragonEffect,
		SkillData.AwakeType.LegendCriticalUp,
	};

	//!< 死亡時に発動する覚醒スキル.
	private static readonly SkillData.AwakeType[] DEATH_AWAKE_TYPES = new SkillData.AwakeType[]
	{
		SkillData.AwakeType.LegendSpiritRefuge,
	};

	//!< 有効な覚醒スキル(覚醒レベルまでの通常覚醒とイクシード).
	private List<SkillData> GetValidAwakeSkills()
	{
		if (param == null)
		{
			return new List<SkillData>();
		}
		return Utils.GetValidAwakeSkillList(param);
	}

	//!< 有効な覚醒スキルとアドバンス覚醒スキル.
	private List<SkillData> GetValidAwakeSkillsWithAdv()
	{
		// Advanced awake skills go after the normal and exceed ones, so searches that stop at the
		// first match prefer a non-advanced skill.
		List<SkillData> result = GetValidAwakeSkills();
		if (param != null)
		{
			SkillData[] advSkills = Utils.GetAdvancedAwakeSkills(param);
			if (advSkills != null)
			{
				result.AddRange(advSkills);
			}
		}
		return result;
	}

	public bool HasAwakeSkill(SkillData.AwakeType type)
	{
		return SearchAwakeSkill(type) != null;
	}

	public bool HasAwakeSkillWithAdvAwakeSkill(SkillData.AwakeType type)
	{
		return SearchAwakeSkillWithAdvAwakeSkill(type).Count > 0;
	}

	public SkillData SearchAwakeSkill(SkillData.AwakeType type)
	{
		foreach (SkillData skill in GetValidAwakeSkills())
		{
			if (skill != null && skill.type == (int)type)
			{
				return skill;
			}
		}
		return null;
	}

	//!< 種類と位置で覚醒スキルを探す.
	public SkillData SearchAwakeSkill(SkillData.AwakeCategory category, int index)
	{
		if (param == null || index < 0)
		{
			return null;
		}
		SkillData[] skills = null;
		switch (category)
		{
			case SkillData.AwakeCategory.Default:
				skills = param.AwakeSkills;
				// Normal awake slots count only below the awake level. For example, level 3 allows
				// indices 0 to 2, and index 3 returns null even if the array is longer.
				if (skills != null && index >= param.awakeSkillLevel)
				{
					return null;
				}
				break;
			case SkillData.AwakeCategory.Advanced:
				skills = param.GetAdvancedStatusSkills();
				break;
			case SkillData.AwakeCategory.Exceed:
				skills = param.exceedAwakeSkills;
				break;
		}
		if (skills == null || index >= skills.Length)
		{
			return null;
		}
		return skills[index];
	}

	public List<SkillData> SearchAwakeSkillAll(SkillData.AwakeType type)
	{
		return GetValidAwakeSkills().FindAll(skill => skill != null && skill.type == (int)type);
	}

	public List<SkillData> SearchAwakeSkillWithAdvAwakeSkill(SkillData.AwakeType type)
	{
		return GetValidAwakeSkillsWithAdv().FindAll(skill => skill != null && skill.type == (int)type);
	}

	private List<SkillData> SearchAwakeSkillsByTypes(List<SkillData> skills, SkillData.AwakeType[] types)
	{
		// The stored int type is cast to the enum and matched against the list. Null entries are
		// skipped.
		return skills.FindAll(skill => skill != null && System.Array.IndexOf(types, (SkillData.AwakeType)skill.type) >= 0);
	}

	public List<SkillData> GetLegendBuffAwakeSkills()
	{
		// Legend buffs come only from the advanced status skills, never from normal or exceed
		// awake skills.
		if (param == null || param.GetAdvancedStatusSkills() == null)
		{
			return new List<SkillData>();
		}
		return SearchAwakeSkillsByTypes(new List<SkillData>(param.GetAdvancedStatusSkills()), LEGEND_BUFF_AWAKE_TYPES);
	}

	public List<SkillData> GetBattleStartAwakeSkills()
	{
		return SearchAwakeSkillsByTypes(GetValidAwakeSkillsWithAdv(), BATTLE_START_AWAKE_TYPES);
	}

	public List<SkillData> GetDeathAwakeSkills()
	{
		return SearchAwakeSkillsByTypes(GetValidAwakeSkillsWithAdv(), DEATH_AWAKE_TYPES);
	}

	public List<ActionAwakeSkill> GetActionAwakeSkillList()
	{
		if (m_actionAwakeSkillController == null)
		{
			return null;
		}
		return m_actionAwakeSkillController.GetActionAwakeSkillList();
	}

	//!< 連鎖ブースト(覚醒スキル)の値.
	public int GetAwakeSkillChainBoostValue()
	{
		// A dead card contributes no chain boost even if it holds the skill.
		if (IsDead())
		{
			return 0;
		}
		int value = 0;
		foreach (SkillData skill in SearchAwakeSkillWithAdvAwakeSkill(SkillData.AwakeType.ChainBoost))
		{
			value += skill.param;
		}
		return value;
	}

	//!< ダメージアップ＆HP減少(覚醒スキル)で毎ターン減るHP.
	public int GetAwakeSkillHpReduceValue()
	{
		// The value is computed once and cached while it is above zero. A dead card returns
		// whatever is cached, possibly 0. A total of 0 is recomputed on every call.
		// ResetAwakeSkillHpReduceValue clears the cache.
		if (m_awakeSkillHpReduceValue > 0 || IsDead())
		{
			return m_awakeSkillHpReduceValue;
		}
		foreach (SkillData skill in SearchAwakeSkillWithAdvAwakeSkill(SkillData.AwakeType.DamageUpAndHpDown))
		{
			// For a percent skill the value comes from max health and is truncated. For example,
			// health 1000 with param2 15 gives 150.
			m_awakeSkillHpReduceValue += skill.paramType == SkillData.PARAM_PERCENT ? (int)((int)param.health * (skill.param2 / 100f)) : skill.param2;
		}
		return m_awakeSkillHpReduceValue;
	}

	public void ResetAwakeSkillHpReduceValue()
	{
		m_awakeSkillHpReduceValue = 0;
	}

	//!< スキル封じを弾く覚醒スキルを持っているか.
	public bool CheckHasGuardDischargeAwake()
	{
		return HasAwakeSkillWithAdvAwakeSkill(SkillData.AwakeType.GuardSkillDischarge);
	}

	//!< 状態異常ガード(覚醒スキル)で弾く確率.
	private float GetAwakeSkillStatuGuardRatio(int badStatusBits)
	{
		float ratio = 0f;
		foreach (SkillData skill in SearchAwakeSkillWithAdvAwakeSkill(SkillData.AwakeType.StatusGuard))
		{
			// A param2 of 0 guards every bad status. Otherwise it is a bit mask that must overlap
			// the incoming status bits.
			if (skill.param2 == 0 || (skill.param2 & badStatusBits) != 0)
			{
				ratio += skill.param / 100f;
			}
		}
		// Ratios from several skills add up and are capped at 1. For example, 60 and 50 give 1.0,
		// not 1.1.
		return Mathf.Clamp01(ratio);
	}

	//!< ガード(覚醒スキル)の軽減.
	private void GetAwakeSkillGuardInfo(int enemyAttr, ref float guardRatio, ref int guardValue)
	{
		// Only non-advanced Guard skills are counted here. Advanced Guard skills are added by
		// CalcAdvGuardUp.
		foreach (SkillData skill in SearchAwakeSkillAll(SkillData.AwakeType.Guard))
		{
			AddDamageCore_Guard(ref guardRatio, ref guardValue, enemyAttr, skill.MakeAttributeBit(), skill.paramType, skill.param);
		}
	}

	//!< 種族ガード(覚醒スキル)の軽減.
	private void GetAwakeSkillBreedGuardInfo(int breedNum, out float guardRatio, out int guardValue)
	{
		guardRatio = 0f;
		guardValue = 0;
		foreach (SkillData skill in SearchAwakeSkillAll(SkillData.AwakeType.BreedGuard))
		{
			if (!skill.CheckBreedContain(breedNum))
			{
				continue;
			}
			if (skill.paramType == SkillData.PARAM_VALUE)
			{
				guardValue += skill.param;
			}
			else
			{
				guardRatio += skill.param / 100f;
			}
		}
	}

	//!< レジェンド中のアドバンス覚醒によるガードアップ.
	private void CalcAdvGuardUp(int enemyAttr, ref int guardValue, ref float guardRatio)
	{
		foreach (Card card in EL_Singleton<DeckManager>.GetInstance().MakeActiveAdvCardList())
		{
			foreach (SkillData skill in card.param.GetAdvancedStatusSkills())
			{
				// A card's own advanced Guard always applies to itself. Another active card's
				// Guard applies only when it targets the party.
				if (skill.type == (int)SkillData.AwakeType.Guard && (card == this || skill.target == (int)SkillData.Target.Party))
				{
					AddDamageCore_Guard(ref guardRatio, ref guardValue, enemyAttr, skill.MakeAttributeBit(), skill.paramType, skill.param);
				}
			}
		}
	}

	//!< レジェンド中のアドバンス覚醒による種族ガードアップ.
	private void CalcAdvBreedGuardUp(int breedNum, out int guardValue, out float guardRatio)
	{
		guardValue = 0;
		guardRatio = 0f;
		foreach (Card card in EL_Singleton<DeckManager>.GetInstance().MakeActiveAdvCardList())
		{
			foreach (SkillData skill in card.param.GetAdvancedStatusSkills())
			{
				if (skill.type != (int)SkillData.AwakeType.BreedGuard || !skill.CheckBreedContain(breedNum))
				{
					continue;
				}
				if (skill.paramType == SkillData.PARAM_VALUE)
				{
					guardValue += skill.param;
				}
				else
				{
					guardRatio += skill.param / 100f;
				}
			}
		}
	}

	#region アドバンス(レジェンド)状態
	//!< アドバンス状態にする/やめる.
	public void ActivateAdvancedStatus(bool isActive)
	{
		if (param == null)
		{
			return;
		}
		param.m_isAdvancedStatus = isActive;
	}

	public void ResetAdvancedStatus()
	{
		ActivateAdvancedStatus(false);
	}

	//!< アドバンス覚醒が有効か.
	public bool CheckEnableAdvancedStatus()
	{
		if (param == null || IsDead())
		{
			return false;
		}
		// Either flag enables the advanced state, but only for a card that has advanced status
		// skills.
		return (param.IsAdSSActiveFlag || param.IsAdvancedStatus) && param.GetAdvancedStatusSkills() != null;
	}

	//!< パネルの効果でレジェンドになっているか.
	public bool IsLegendBySpPanel()
	{
		return m_isSpPanelBoosted && param != null && param.GetAdvancedStatusSkills() != null && !IsDead();
	}

	//!< 蘇生したカードのアドバンス覚醒によるHPアップを受ける.
	public void ApplyAdvHpUp(Card risedCard)
	{
		// The revived card itself is excluded. risedCard is used only for this guard.
		if (IsDead() || risedCard == null || risedCard == this)
		{
			return;
		}
		// The ratio is taken before and after the reset so observers receive both values.
		float beforeRatio = Utils.CalcHpRatioForSpecialSkillWindow(this);
		ResetCardHealth();
		param.AdjustHp();
		UpdateHpGage();
		NotifyObserverHPRatioChanged(beforeRatio, Utils.CalcHpRatioForSpecialSkillWindow(this));
	}
	#endregion
}
