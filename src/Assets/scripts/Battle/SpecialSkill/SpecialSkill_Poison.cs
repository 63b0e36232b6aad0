/*
 * Poison skill whose Action is called repeatedly, adding Time.deltaTime to t. The first call plays
 * the poison visual and sound on living targets, and once t passes 1.5 seconds it applies the buff
 * and returns true.
 */
using System.Collections.Generic;
using UnityEngine;

class SpecialSkill_Poison : SpecialSkill_Attack
{
	float t;

	public SpecialSkill_Poison(Card card) : base(card)
	{
	}

	protected override void SetupAction()
	{
	}

	protected override bool Action()
	{
		if (t == 0)
		{
			List<Enemy> targetEnemyList = CreateEnemyStatusTargetList();
			foreach(Enemy e in targetEnemyList)
			{
				if (e.GetHP() > 0)
				{
					e.SetupPoisonEffect();
				}
			}

			var soundManager = EL_Singleton<SoundManager>.GetInstance();
			soundManager.PlaySE(SoundManager.SE.Poison);
		}
		if (t > 1.5f)
		{
			// Targets are rebuilt and HP rechecked, so an enemy defeated during the wait gets no
			// buff; the rate is SSParam plus the card's bonus, e.g. 20 + 5 = 25.
			List<Enemy> targetEnemyList = CreateEnemyStatusTargetList();

			foreach (Enemy e in targetEnemyList)
			{
				if (e.GetHP() > 0)
				{
					int effectRate = SSParam;
					SkillData param = _card.CalcSpecialSkillParamUp(SkillData.Type.Poison);
					effectRate += param.param;
					SkillData skill_param = _card.param.spSkillData;
					int hpReducePercent = SSParam3 + param.param3;
					e.SetupBuff(Enemy.BuffType.Poison, effectRate, skill_param.paramType, Consts.CARD_ATTR_BIT_FWTDL, hpReducePercent);
					e.CheckSkillCounter(_card, SkillData.Type.Poison);
				}
			}

			return true;
		}
		t += Time.deltaTime;

		return false;
	}
}
