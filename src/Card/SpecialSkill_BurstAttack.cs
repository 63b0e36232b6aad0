/*
 * Burst-attack special skill logic: OnAction sums the skill's parameters with the card's param-up
 * bonus, picks one attribute, reads the card's attack-up buff and final attack, and stores
 * everything in one field buff. It then lets each living enemy react through CheckSkillCounter.
 * CalcDamageValue later turns that buff's values into damage that grows with the chain count, and
 * GetAssetBundleName maps the same attribute index to its effect bundle.
 */
using UnityEngine;

public partial class Card
{
	public partial class SpecialSkill_BurstAttack : SpecialSkill_Attack
	{
		private void OnAction()
		{
			if ((Object)m_fieldBuffManager == (Object)null)
			{
				return;
			}
			SkillData skillData = _card.CalcSpecialSkillParamUp(SkillData.Type.BurstAttack);
			int param1 = SSParam + skillData.param;
			int param2 = SSParam2 + skillData.param2;
			int param3 = SSParam3 + skillData.param3;
			int param4 = SSParam4 + skillData.param4;
			SkillData spSkillData = _card.param.spSkillData;
			// The flags are checked in fire, water, thunder, light, dark order, and the first one
			// equal to 1 wins, so -1 means none was set. Light maps to 4 and dark to 3, matching
			// GetAssetBundleName.
			int attr = -1;
			if (spSkillData.fire == 1)
			{
				attr = 0;
			}
			else if (spSkillData.water == 1)
			{
				attr = 1;
			}
			else if (spSkillData.thunder == 1)
			{
				attr = 2;
			}
			else if (spSkillData.light == 1)
			{
				attr = 4;
			}
			else if (spSkillData.dark == 1)
			{
				attr = 3;
			}
			int advAttackUpBuff = 0;
			int count = 0;
			float ratio = 0f;
			_card.GetAttackUpBuff(out ratio, out advAttackUpBuff);
			// The ratio becomes a floored percentage; for example, 0.255 becomes 25.
			count = Mathf.FloorToInt(ratio * 100f);
			int parameter = _card.CalcFinalAdvAttack();
			m_fieldBuffManager.SetBurstAttackFieldBuff(parameter, param1, param2, param3, param4, count, advAttackUpBuff, spSkillData.paramType, attr);
			Enemy[] allEnemy = EL_Singleton<EnemyManager>.I.GetAllEnemy();
			for (int i = 0; i < allEnemy.Length; i++)
			{
				if ((Object)allEnemy[i] != (Object)null && !allEnemy[i].IsDead())
				{
					allEnemy[i].CheckSkillCounter(_card, SkillData.Type.BurstAttack);
				}
			}
		}

		public static int CalcDamageValue(FieldBuff buff, int chain)
		{
			float parameter = buff.value1;
			float baseRate = buff.value2;
			float chainRate = buff.value3;
			float chainDivisor = buff.value4;
			float exponent = (float)buff.value5 / 100f;
			float bonusRatio = (float)buff.value6 / 100f;
			// Example: value2 100, value3 50, value4 10, value5 50 and chain 40 give (40/10)^0.5 =
			// 2, so rate = floor(100 + 100) = 200. With value6 20 the multiplier is 2.2, and a
			// value1 of 1000 yields 2200.
			int rate = Mathf.FloorToInt(baseRate + chainRate * Mathf.Pow((float)chain / chainDivisor, exponent));
			float multiplier = (float)rate / 100f + bonusRatio;
			int damage = 0;
			return damage + Mathf.FloorToInt(parameter * multiplier);
		}

		public static string GetAssetBundleName(int attr)
		{
			// Any attribute outside 0–4, including -1, returns an empty string.
			string result = string.Empty;
			switch (attr)
			{
			case 0:
				result = "EF_CH_BurstAttack_Fire_jrkz767jpl";
				break;
			case 1:
				result = "EF_CH_BurstAttack_Water_hzlmqdyero";
				break;
			case 2:
				result = "EF_CH_BurstAttack_Thunder_nyo8egd82q";
				break;
			case 4:
				result = "EF_CH_BurstAttack_Light_n2cqd9d1yu";
				break;
			case 3:
				result = "EF_CH_BurstAttack_Dark_nlozd6vywd";
				break;
			}
			return result;
		}
	}
}
