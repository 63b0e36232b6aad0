/*
 * Non-attribute variant of the attack skill: it registers its own legend effect type and loads a
 * different magic circle prefab from Resources, and leaves the attack itself to the base class.
 */
using UnityEngine;

public class SpecialSkill_NonAttrAttack : SpecialSkill_Attack
{
	protected class AttackEffectLegend_NonAttr : SpecialSkill_Attack.AttackEffectLegend
	{
		public override void CreateEffect()
		{
			string str = "Prefabs/Battle/Effect/LGND_SS2_BomOne_NoEL2";
			GameObject gameObject = (GameObject)GameObject.Instantiate(Resources.Load(str));
			// Setting the parent first and then resetting local scale and position places the
			// burst at the target enemy's origin.
			gameObject.transform.parent = this.m_targetEnemy.transform;
			gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
	}

	protected override SkillData.Type SkillType
	{
		get 
		{
			return SkillData.Type.NonAttrAttack;
		}
	}

	public SpecialSkill_NonAttrAttack(Card card) : base(card)
	{
	}

	protected override void PrepareAttackEffectLegend()
	{
		this.PrepareAttackEffectLegend<SpecialSkill_NonAttrAttack.AttackEffectLegend_NonAttr>();
	}

	protected override void CreateMahoujinEffect()
	{
		_card.MahoujinEffect = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/MahoujinNoEL"));
	}
}
