/*
 * Percentage attack: power is the skill parameter plus the card's bonus, handed to EnemyManager,
 * followed by a one-second countdown.
 */
using UnityEngine;

class SpecialSkill_PercentageAttack : SpecialSkill_Attack
{
	public SpecialSkill_PercentageAttack(Card card) : base(card)
	{

	}

	protected override void SetupAction()
	{
		Enemy targetEnemy = null;

		_card.targetCount = 1;
		// Only target One picks a single enemy; any other target passes null.
		if (_card.param.spSkillData.target == (int)SkillData.Target.One)
		{
			targetEnemy = _card.GetFinalTarget();
		}

		int power = SSParam;
		SkillData param = _card.CalcSpecialSkillParamUp(SkillData.Type.PercentageAttack);
		power += param.param;

		var em = EL_Singleton<EnemyManager>.GetInstance();
		em.SetupSpecialSkillPercentageAttack(_card, targetEnemy, _card.CalcFinalAdvAttack(), power, SSParam2);

		var soundManager = EL_Singleton<SoundManager>.GetInstance();
		soundManager.PlaySE(SoundManager.SE.SpecialSkill_PercentAttack);

		_counter = 1.0f;
	}

}
