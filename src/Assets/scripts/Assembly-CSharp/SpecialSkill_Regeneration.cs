/*
 * Regeneration skill. A self-targeted skill (target 0) shows an effect on the caster and waits 2 s
 * of frame time. Other targets use the heal-line flow. OnAction sets up regeneration without
 * calling the base heal, then plays the recovery sound.
 */
using UnityEngine;

internal class SpecialSkill_Regeneration : SpecialSkill_Recover
{
	private float time;

	public SpecialSkill_Regeneration(Card card) : base(card)
	{
	}

	protected override void SetupHealLine()
	{
		if (_card.param.spSkillData.target == 0)
		{
			_card.RegenerationEffectOnCardChara();
		}
		else
		{
			base.SetupHealLine();
		}
	}

	protected override bool Action()
	{
		if (_card.param.spSkillData.target != 0)
		{
			return base.Action();
		}
		time += Time.deltaTime;
		if (time >= 2f)
		{
			OnAction();
			return true;
		}
		return false;
	}

	protected override void OnAction()
	{
		EndAction();
		DeckManager instance = EL_Singleton<DeckManager>.GetInstance();
		// Regenerates the caster alone when targeting self. Otherwise it regenerates the cards
		// selected by the attribute mask.
		if (_card.param.spSkillData.target == 0)
		{
			instance.SetupSpecialRegeneration(_card, SSParam, _card.param.spSkillData.paramType, SSParam2);
		}
		else
		{
			instance.SetupSpecialRegeneration(MakeAttributeBit(), SSParam, _card.param.spSkillData.paramType, SSParam2);
		}
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);
	}
}
