using UnityEngine;

/// <summary>
/// 捕食攻撃(スペシャルスキル)のカード側の表示.
/// </summary>
public static class Card_SpSkillPredationAttack
{
	/// <summary>
	/// スキルダイアログのゲージ: 捕食攻撃が撃てるまでのスキルのたまり具合.
	/// </summary>
	public static void SetSkillDialogGauge( SpecialSkillGauge gauge, SysFontText parentText, Card card, bool enable, bool isMultiColumn, bool isReferSS2 )
	{
		SkillData skillData = ( isReferSS2 && card.param.m_advancedSpSkillData != null ) ? card.param.m_advancedSpSkillData : card.param.spSkillData;
		int nowValue = card.param.currentSPTurn;
		int maxValue = nowValue + card.GetNeedTurnForMaxSSTurn();
		gauge.SetGauge( parentText, maxValue, nowValue, enable, skillData.MakeAttributeBit(), isMultiColumn );
	}
}
