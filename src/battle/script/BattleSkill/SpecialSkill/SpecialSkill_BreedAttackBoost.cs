/*
 * Applies a breed-targeted attack boost on top of the attack-boost skill: SetupHealLine picks the
 * opening visual, Action steps through Func_Basis, and OnAction passes the final values to
 * DeckManager. A skill target of 0 aims at the caster, a single-party-member target aims at the
 * quiz manager's chosen card, and any other target uses the whole-party overload.
 */
using UnityEngine;

/// <summary>
/// 特殊スキル：攻撃力強化
/// </summary>
class SpecialSkill_BreedAttackBoost : SpecialSkill_AttackBoost
{
	public SpecialSkill_BreedAttackBoost(Card card) : base(card){}
	
	
	/// <summary>
	/// Target 0 plays the attack-up effect on the caster's own character instead of the inherited
	/// heal lines; either way the step is reset to Basis and state 1, so Action begins with
	/// Func_Basis.
	/// </summary>
	protected override void SetupHealLine()
	{
		SkillData spSkillData = this._card.param.spSkillData;
		if (spSkillData.target == 0)
		{
			this._card.AttackUpEffectOnCardChara();
		}
		else
		{
			base.SetupHealLine();
		}
		this.m_func = Function.Basis;
		this.m_state = 1;
	}
	
	protected override bool Action()
	{
	    // Only Function.Basis is handled, so any other step value returns false and the skill
	    // keeps waiting.
	    switch (this.m_func)
		{
	    case Function.Basis:
	        return this.Func_Basis();
	    }
		return false;
	}
	
	protected override void OnAction()
	{
		this.EndAction();
		DeckManager instance = EL_Singleton<DeckManager>.GetInstance();
		QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
		SkillData spSkillData = this._card.param.spSkillData;
		
		int setAttr = this.MakeAttributeBit();
		int spAttackBoostType = spSkillData.paramType;
		int spEnemyDamagePercent = this.SSParam;
		int spEnemyDamagePercentCriticalQuizChallenge = this.SSParam3;
		
		int spRecastTurn = this.SSParam2;
		int[] enemyBreeds = spSkillData.breeds;
		
		// Awakening bonuses are added before dispatch: SSParam 20 with an awake param of 5 sends
		// 25, and param3 is added to the critical quiz-challenge percent the same way.
		SkillData awakeAddSkill = this._card.CalcSpecialSkillParamUp(SkillData.Type.BreedAttackBoost);
		spEnemyDamagePercent += awakeAddSkill.param;
		spEnemyDamagePercentCriticalQuizChallenge += awakeAddSkill.param3;
		
		if (spSkillData.target == 0)
		{
			instance.SetupSpecialBreedAttackBoost(this._card, setAttr, enemyBreeds, spEnemyDamagePercent, spRecastTurn, spAttackBoostType, setAttr, spEnemyDamagePercentCriticalQuizChallenge);
		}
		else if (SkillData.IsTargetPartyMemberSingle(spSkillData.target) && quizManager != null)
		{
			instance.SetupSpecialBreedAttackBoost(quizManager.GetSkillSingleTarget(), setAttr, enemyBreeds, spEnemyDamagePercent, spRecastTurn, spAttackBoostType, setAttr, spEnemyDamagePercentCriticalQuizChallenge);
		}
		else
		{
			instance.SetupSpecialBreedAttackBoost(setAttr, enemyBreeds, spEnemyDamagePercent, spRecastTurn, spAttackBoostType, setAttr, spEnemyDamagePercentCriticalQuizChallenge);
		}
	}
}
