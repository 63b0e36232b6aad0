/*
 * Computes stat bonuses and cost changes from awake skills stored in SkillData. These cover
 * per-card attack and HP bonuses gated by main-attribute and sub-attribute bitmasks, party-wide
 * and breed-based bonuses, a lookup keyed by breed count, charge-shorten eligibility, and
 * equip-time cost and stat deltas. Most value methods come in pairs. One returns the raw
 * parameter, or 0 when the skill type or target does not match. Its overload returns 0 unchanged,
 * or, when paramType is PARAM_PERCENT, scales a caller-supplied base value by the parameter and
 * truncates to int. The class holds no state, and the edit-time helpers add the candidate skills'
 * effects while subtracting those of the card's current exceedAwakeSkills.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// アウェイクスキルに関する計算をするユーティリティクラス
/// </summary>
public class AwakeSkillUtils
{
	/// <summary>
	/// 攻撃力アップのパラメータを取得する
	/// </summary>
	/// <returns>The attack parameter.</returns>
	/// <param name="skill">Skill.</param>
	/// <param name="target">Target.</param>
	public static float GetAttackUpParam(SkillData skill, UserDeckData target)
	{
		float returnParam = 0f;
		// skill.type is cast to AwakeType, and any type not listed below leaves the result at 0.
		switch((SkillData.AwakeType)skill.type)
		{
			//特定属性の攻撃力アップ
			case SkillData.AwakeType.SubAttrAttackUp:
				if(IsTargetAttribute(skill, target.attr))
				{
					// With the main attribute matched, param2 is the bonus. A matching
					// sub-attribute bit in param replaces it with param3 rather than adding to it.
					// E.g. sub attribute 2 gives mask 1<<2 = 4, and with param 6 the AND is 4, so
					// param3 is used.
					returnParam = skill.param2;
					
					//特定のサブ属性を持っていたら攻撃力アップ
					if (target.HasSubAttribute && ((1 << target.GetSubAttribute()) & skill.param) != 0)
					{
						returnParam = skill.param3;
					}
				}
				break;

			//特定サブ属性を持ってたら攻撃力アップ
			case SkillData.AwakeType.SubAttrAttackUp2:
				// Only the sub-attribute bitmask in param is tested here, and the main attribute
				// is ignored.
				if (target.HasSubAttribute && ((1 << target.GetSubAttribute()) & skill.param) != 0)
				{
					returnParam = skill.param2;
				}
				break;

			//特定サブ属性を持っていたらHP、攻撃力アップ
			case SkillData.AwakeType.SubAttrHpAtkUp2:
				// For SubAttrHpAtkUp2 the attack bonus is param3, while GetHealthUpParam reads
				// param2 for the same type, so one skill feeds both stats.
				if (target.HasSubAttribute && ((1 << target.GetSubAttribute()) & skill.param) != 0)
				{
					returnParam = skill.param3;
				}
				break;
		}

		return returnParam;
	}

	/// <summary>
	/// HPアップのパラメータを取得する
	/// </summary>
	/// <returns>The health parameter.</returns>
	/// <param name="skill">Skill.</param>
	/// <param name="target">Target.</param>
	public static float GetHealthUpParam(SkillData skill, UserDeckData target)
	{
		float returnParam = 0f;
		switch((SkillData.AwakeType)skill.type)
		{
			//特定属性のHPアップ
			case SkillData.AwakeType.SubAttrHealthUp:
				// Same shape as the attack case: param2 on a main-attribute match, replaced by
				// param3 when the sub-attribute bit is also set.
				if(IsTargetAttribute(skill, target.attr))
				{
					returnParam = skill.param2;
					
					//特定のサブ属性を持っていたらHPアップ
					if (target.HasSubAttribute && ((1 << target.GetSubAttribute()) & skill.param) != 0)
					{
						returnParam = skill.param3;
					}
				}
				break;
			
			//ダメージ増加＆HP減少
			case SkillData.AwakeType.DamageUpAndHpDown:
				// Returned with no attribute check; CalcAwakeSkillParam reads param2 of this same
				// type as an HP decrease.
				returnParam = skill.param2;
				break;

			//特定サブ属性を持ってたらHPアップ
			case SkillData.AwakeType.SubAttrHealthUp2:
				if (target.HasSubAttribute && ((1 << target.GetSubAttribute()) & skill.param) != 0)
				{
					returnParam = skill.param2;
				}
				break;
				
			//特定サブ属性を持っていたらHP、攻撃力アップ
			case SkillData.AwakeType.SubAttrHpAtkUp2:
				if (target.HasSubAttribute && ((1 << target.GetSubAttribute()) & skill.param) != 0)
				{
					returnParam = skill.param2;
				}
				break;
		}

		return returnParam;
	}

	/// <summary>
	/// 攻撃力アップの値を計算する
	/// </summary>
	/// <returns>The attack up value.</returns>
	public static int GetAttackUpValue(SkillData skill, UserDeckData target, int baseValue)
	{
		float attackParam = GetAttackUpParam(skill, target);

		// Without PARAM_PERCENT the parameter is a flat amount and baseValue is not used.
		float value = attackParam;

		//パーセント値の場合
		if(skill.paramType == SkillData.PARAM_PERCENT)
		{
			// E.g. baseValue 1500 with param 12 gives 1500 * 0.12 = 180.
			value = baseValue * (attackParam / 100f);
		}

		// The int cast truncates toward zero, so 1234 at 5% = 61.7 becomes 61.
		return (int)value;
	}
	
	/// <summary>
	/// HPアップの値を計算する
	/// </summary>
	/// <returns>The health up value.</returns>
	public static int GetHealthUpValue(SkillData skill, UserDeckData target, int baseValue)
	{
		// Same flow as GetAttackUpValue but with the HP parameter, so the same flat/percent rule
		// and truncation apply.
		float healthParam = GetHealthUpParam(skill, target);

		float value = healthParam;
		
		//パーセント値の場合
		if(skill.paramType == SkillData.PARAM_PERCENT)
		{
			value = baseValue * (healthParam / 100f);
		}
		
		return (int)value;
	}

	/// <summary>
	/// ターゲットの属性とスキルの属性が合致してるかどうか
	/// </summary>
	/// <returns><c>true</c>, if target attribute was ised, <c>false</c> otherwise.</returns>
	/// <param name="skill">Skill.</param>
	/// <param name="targetAttr">Target attribute.</param>
	public static bool IsTargetAttribute(SkillData skill, int targetAttr)
	{
		//ターゲット属性のビットフラグを作っておく
		int attrBit = skill.MakeAttributeBit();

		//ターゲットの属性とスキルがマッチしてたらアプ
		if((1 << targetAttr & attrBit) == 0)
		{
			// The test reads as (1 << targetAttr) & attrBit, since << binds tighter than &. A
			// target whose attribute bit is absent from MakeAttributeBit() does not match.
			return false;
		}

		return true;
	}

	/// <summary>
	/// ターゲットの種族とスキルの種族が合致しているかどうか
	/// </summary>
	private static bool IsTargetBreed(SkillData skill, int targetBreed)
	{
		// A null skill or a null breed list counts as no match instead of throwing.
		if (skill == null || skill.breeds == null)
		{
			return false;
		}
		
		if (!skill.breeds.Contains(targetBreed))
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// パーティ全体の攻撃力アップ値を求める。(スキルの属性が全体、もしくはEXアウェイクの属性)
	/// </summary>
	/// <param name="skill"></param>
	/// <param name="targetAttr"></param>
	/// <returns></returns>
	public static int GetPartyAttackUpValue(SkillData skill, int targetAttr)
	{
		// Only these two types are treated as party attack modifiers, and both return param
		// unchanged once the attribute matches.
		if (skill.type != (int)SkillData.AwakeType.QuizDifficultyAndPartyAtkDown && skill.type != (int)SkillData.AwakeType.PartyAttackUp)
		{
			return 0;
		}
		
		if(!IsTargetAttribute(skill, targetAttr))
		{
			return 0;
		}
		return skill.param;
	}
	
	/// <summary>
	/// パーティ全体の攻撃力アップ値を求める。
	/// 値は％値で返す。
	/// (スキルの属性が全体、もしくはEXアウェイクの属性)
	/// </summary>
	/// <param name="skill"></param>
	/// <param name="targetAttr"></param>
	/// <param name="originalValue">% </param>
	/// <returns></returns>
	public static int GetPartyAttackUpValue(SkillData skill, int targetAttr, int originalValue)
	{
		int retValue = GetPartyAttackUpValue(skill, targetAttr);
		
		// A raw 0 means no match or a zero parameter and returns before any scaling.
		if(retValue == 0)
		{
			return 0;
		}
		
		if(skill.paramType == SkillData.PARAM_PERCENT)
		{
			// E.g. retValue 20 with originalValue 3000 gives 0.2 * 3000 = 600, truncated to int.
			return (int)(((float)retValue/100f) * (float)originalValue);
		}
		
		return retValue;
	}
	
	/// <summary>
	/// パーティ全体のHPアップ値を求める。(スキルの属性が全体、もしくはEXアウェイクの属性)
	/// </summary>
	/// <param name="skill"></param>
	/// <param name="targetAttr"></param>
	/// <returns></returns>
	public static int GetPartyHealthUpValue(SkillData skill, int targetAttr)
	{
		// Only PartyHealthUp counts, and it returns param once the attribute matches.
		if (skill.type != (int)SkillData.AwakeType.PartyHealthUp)
		{
			return 0;
		}
		
		if(!IsTargetAttribute(skill, targetAttr))
		{
			return 0;
		}
		return skill.param;
	}
	
	/// <summary>
	/// パーティ全体のHPアップ値を求める。
	/// 値は％値で返す。
	/// (スキルの属性が全体、もしくはEXアウェイクの属性)
	/// </summary>
	/// <param name="skill"></param>
	/// <param name="targetAttr"></param>
	/// <param name="originalValue">% </param>
	/// <returns></returns>
	public static int GetPartyHealthUpValue(SkillData skill, int targetAttr, int originalValue)
	{
		// Same zero short-circuit and percent scaling as the party attack overload.
		int retValue = GetPartyHealthUpValue(skill, targetAttr);
		
		if(retValue == 0)
		{
			return 0;
		}
		
		if(skill.paramType == SkillData.PARAM_PERCENT)
		{
			return (int)(((float)retValue/100f) * (float)originalValue);
		}
		
		return retValue;
	}

	/// <summary>
	/// 種族単体指定の攻撃アップ
	/// </summary>
	/// <param name="skill"></param>
	/// <param name="targetBreed"></param>
	/// <returns></returns>
	public static int GetBreedAttackUpValue(SkillData skill, int targetBreed)
	{
		// BreedHpAtkUp stores its attack value in param2, while BreedAttackUp uses param.
		if (skill.type != (int)SkillData.AwakeType.BreedAttackUp && skill.type != (int)SkillData.AwakeType.BreedHpAtkUp)
		{
			return 0;
		}
		
		if (!IsTargetBreed(skill, targetBreed))
		{
			return 0;
		}

		if (skill.type == (int)SkillData.AwakeType.BreedAttackUp)
		{
			return skill.param;
		}

		// Reached only for BreedHpAtkUp.
		return skill.param2;
	}
	
	/// <summary>
	/// 種族単体指定の攻撃アップ値を求める。
	/// パーセント値の場合は元の値から算出する。
	/// </summary>
	/// <param name="skill"></param>
	/// <param name="targetBreed"></param>
	/// <param name="originalValue">% </param>
	/// <returns></returns>
	public static int GetBreedAttackUpValue(SkillData skill, int targetBreed, int originalValue)
	{
		int retValue = GetBreedAttackUpValue(skill, targetBreed);
		
		if(retValue == 0)
		{
			return 0;
		}
		
		if(skill.paramType == SkillData.PARAM_PERCENT)
		{
			return (int)(((float)retValue/100f) * (float)originalValue);
		}
		
		return retValue;
	}
	
	/// <summary>
	/// 種族単体指定のHP時アップ
	/// </summary>
	/// <param name="skill"></param>
	/// <param name="targetBreed"></param>
	/// <returns></returns>
	public static int GetBreedHealthUpValue(SkillData skill, int targetBreed)
	{
		// For BreedHpAtkUp the HP value is param, the counterpart of the param2 attack value read
		// by GetBreedAttackUpValue.
		if (skill.type != (int)SkillData.AwakeType.BreedHealthUp && skill.type != (int)SkillData.AwakeType.BreedHpAtkUp)
		{
			return 0;
		}
		
		if (!IsTargetBreed(skill, targetBreed))
		{
			return 0;
		}
		
		return skill.param;
	}
	
	/// <summary>
	/// 種族単体指定のHPアップ値を求める。
	/// パーセント値の場合は元の値から算出する。
	/// </summary>
	/// <param name="skill"></param>
	/// <param name="targetBreed"></param>
	/// <param name="originalValue">% </param>
	/// <returns></returns>
	public static int GetBreedHealthUpValue(SkillData skill, int targetBreed, int originalValue)
	{
		// Same zero short-circuit and percent scaling as the breed attack overload.
		int retValue = GetBreedHealthUpValue(skill, targetBreed);
		
		if(retValue == 0)
		{
			return 0;
		}
		
		if(skill.paramType == SkillData.PARAM_PERCENT)
		{
			return (int)(((float)retValue/100f) * (float)originalValue);
		}
		
		return retValue;
	}

	/// <summary>
	/// 1種族の枚数によって効果が変わるEXアウェイクスキルの効果上昇値を求める
	/// </summary>
	/// <param name="skill"></param>
	/// <param name="targetBreed"></param>
	/// <param name="targetbreedcount"></param>
	/// <returns></returns>
	public static int GetSingleBreedPowerUpValue(SkillData skill, int targetBreed, int targetbreedcount)
	{
		if (skill.type != (int)SkillData.AwakeType.SingleBreedPowerUp)
		{
			return 0;
		}
		
		if (!IsTargetBreed(skill, targetBreed))
		{
			return 0;
		}
		
		// A count of 1 to 5 selects param through param5, so three cards of the breed give param3.
		// A count of 0, a negative count or a count above 5 falls through to 0.
		int paramNo = targetbreedcount;
		
		switch (paramNo)
		{
		case 1:
			return skill.param;
		case 2:
			return skill.param2;
		case 3:
			return skill.param3;
		case 4:
			return skill.param4;
		case 5:
			return skill.param5;
		}
		
		return 0;
	}
	
	/// <summary>
	/// 1種族の枚数によって効果が変わるEXアウェイクスキルの効果上昇値を求める
	/// </summary>
	/// <param name="skill"></param>
	/// <param name="targetBreed"></param>
	/// <param name="originalValue">% </param>
	/// <param name="targetbreedcount"></param>
	/// <returns></returns>
	public static int GetSingleBreedPowerUpValue(SkillData skill, int targetBreed, int originalValue, int targetbreedcount)
	{
		// targetbreedcount is last in this overload but in the middle of the three-argument one,
		// so argument order must be kept straight by callers.
		int retValue = GetSingleBreedPowerUpValue(skill, targetBreed, targetbreedcount);
		
		if(retValue == 0)
		{
			return 0;
		}
		
		if(skill.paramType == SkillData.PARAM_PERCENT)
		{
			// Percent scaling is applied after the tier is chosen, e.g. tier value 15 on
			// originalValue 2000 gives 300.
			return (int)(((float)retValue/100f) * (float)originalValue);
		}
		
		return retValue;
	}

	/// <summary>
	/// ターゲットスキルに対して、有効なチャージ短縮
	/// </summary>
	/// <param name="targetSkill"></param>
	/// <param name="awake"></param>
	/// <returns></returns>
	public static bool IsEffectiveChargeShortenAwake(SkillData targetSkill, SkillData awake, bool isUiMode, out CTurnShortError error)
	{
		// The error defaults to Other, which also covers a wrong awake type and a target skill
		// type the awake does not list. Only the later checks set a specific code.
		error = CTurnShortError.Other;
		
		if (awake.type != (int)SkillData.AwakeType.SSTurnShorten)
		{
			return false;
		}
		
		if (!awake.ContainsSkillType(targetSkill.type))
		{
			return false;
		}
		
		if (!SkillData.IsChargeSkill(targetSkill))
		{
			error = CTurnShortError.NotChargeSkill;
			return false;
		}
		
		int chargeTarget = targetSkill.chargeTarget;

		// In UI mode the check uses uiChargeTarget instead of chargeTarget.
		if (isUiMode)
		{
			chargeTarget = targetSkill.uiChargeTarget;
		}

		// awake.param2 must equal the charge target exactly, or the result is TargetNotEqual.
		if (awake.param2 != chargeTarget)
		{
			error = CTurnShortError.TargetNotEqual;
			return false;
		}

		error = CTurnShortError.None;
		return true;
	}

	/// <summary>
	/// Reason reported by IsEffectiveChargeShortenAwake, where None is set only on success.
	/// </summary>
	public enum CTurnShortError
	{
		None,
		NotChargeSkill,
		TargetNotEqual,
		Other,
	}

	/// <summary>
	/// 装備前のカードに装着したスキル分でのコストを算出
	/// </summary>
	/// <param name="info"></param>
	/// <param name="exAwakes"></param>
	/// <returns></returns>
	public static int CalcInclusiveNonEquipAwakeSkillCost(EditCardInfo info, SkillData[] exAwakes)
	{
		// The candidate skills' net cost is added and the card's current exceedAwakeSkills' net
		// cost removed, so a swap is priced as a replacement. E.g. cost 20, new net 5 and current
		// net 3 give 22. A negative result is clamped to 0.
		int cost = info.cost;
		cost += CalcCostAwakeSkill(exAwakes);
		cost -= CalcCostAwakeSkill(info.exceedAwakeSkills);
		
		cost = Mathf.Max(0, cost);
		return cost;
	}

	/// <summary>
	/// 引数のスキルからコストを算出
	/// </summary>
	/// <param name="awakeSkills"></param>
	/// <returns></returns>
	private static int CalcCostAwakeSkill(SkillData[] awakeSkills)
	{
		int cost = 0;
		// A null or empty array costs 0, and null entries are skipped below.
		if (awakeSkills == null || awakeSkills.Length <= 0)
		{
			return cost;
		}
		
		for (int i = 0, iLength = awakeSkills.Length; i < iLength; ++i)
		{
			SkillData temp = awakeSkills[i];
			if (temp == null)
			{
				continue;
			}
			
			// Each skill adds its own cost, and cost reducers then also subtract param, so a
			// cost-2 CostReduce with param 5 contributes -3.
			cost += temp.cost;
			
			switch ((SkillData.AwakeType)temp.type)
			{
			case SkillData.AwakeType.CostReduce:
			case SkillData.AwakeType.HpDownCostReduce:
				cost -= temp.param;
				break;
			}
		}
		
		return cost;
	}

	/// <summary>
	/// 装備前のカードに装着したスキルのパラメータを算出
	/// </summary>
	/// <param name="info"></param>
	/// <param name="exAwakes"></param>
	/// <returns></returns>
	public static void CalcInclusiveNonEquipAwakeSkillParam(EditCardInfo info, SkillData[] exAwakes, out int attackUpNum, out int healthUpNum)
	{
		// The outputs start at 0, so they are deltas against the card's current state, not totals.
		attackUpNum = 0;
		healthUpNum = 0;
		
		if (exAwakes != null)
		{
			CalcAwakeSkillParam(exAwakes, ref attackUpNum, ref healthUpNum);
		}

		if (info.exceedAwakeSkills != null)
		{
			// isReverse subtracts the effects of the skills currently equipped on the card.
			CalcAwakeSkillParam(info.exceedAwakeSkills, ref attackUpNum, ref healthUpNum, true);
		}
	}

	/// <summary>
	/// 引数のスキルから効果を算出
	/// </summary>
	/// <param name="awakeSkills"></param>
	/// <returns></returns>
	private static void CalcAwakeSkillParam(SkillData[] exAwakes, ref int attackUpNum, ref int healthUpNum, bool isReverse = false)
	{
		if (exAwakes == null || exAwakes.Length <= 0)
		{
			return;
		}
		
		for (int i = 0, iLength = exAwakes.Length; i < iLength; ++i)
		{
			int atk = 0;
			int hp = 0;
			SkillData temp = exAwakes[i];
			
			if (temp == null)
			{
				continue;
			}

			//チャージ短縮/抜剣タイプ時間短縮対象時は無視
			if (temp.target != 0)
			{
				continue;
			}
			
			switch ((SkillData.AwakeType)temp.type)
			{
			case SkillData.AwakeType.AttackUp:
				atk = temp.param;
				break;
				
			case SkillData.AwakeType.HealthUp:
				hp = temp.param;
				break;
				
			case SkillData.AwakeType.HealthDown:
				hp = -temp.param;
				break;

			case SkillData.AwakeType.AtkDownDropUp:
				atk = -temp.param;
				break;
				
			// Both types keep the HP loss in param2, while HpDownCostReduce's param is the cost
			// reduction read by CalcCostAwakeSkill.
			case SkillData.AwakeType.DamageUpAndHpDown:
			case SkillData.AwakeType.HpDownCostReduce:
				hp = -temp.param2;
				break;
				
			default:
				// continue skips the accumulation below for types that change neither stat.
				continue;
			}

			// With reversed signs, removing an equipped HealthDown of 100 raises healthUpNum by
			// 100.
			if (isReverse)
			{
				attackUpNum -= atk;
				healthUpNum -= hp;
			}
			else
			{
				attackUpNum += atk;
				healthUpNum += hp;
			}
		}
	}

	/// <summary>
	/// EXアウェイクが装備された時のコスト変化値を算出
	/// </summary>
	/// <param name="exAwake"></param>
	/// <returns></returns>
	public static int GetExAwakeEquipAddCost(SkillData exAwake)
	{
		if (exAwake == null)
		{
			return 0;
		}
		
		int cost = 0;
		
		// Cost reducers give -param without adding their own cost, unlike CalcCostAwakeSkill,
		// which counts cost minus param. Every other type gives its cost.
		switch ((SkillData.AwakeType)exAwake.type)
		{
			
		case SkillData.AwakeType.CostReduce:
		case SkillData.AwakeType.HpDownCostReduce:
			cost = -exAwake.param;
			break;
			
		default:
			cost = exAwake.cost;
			break;
		}
		
		return cost;
	}
}
