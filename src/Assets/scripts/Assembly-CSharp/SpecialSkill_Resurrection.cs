/*
 * Revives dead party cards whose attribute is in the skill's mask. When SSParam2 is positive,
 * living cards also receive an effect line.
 */
using System.Collections.Generic;

internal class SpecialSkill_Resurrection : SpecialSkill_Recover
{
	public SpecialSkill_Resurrection(Card card) : base(card)
	{
	}

	protected override void SetupHealLine()
	{
		int num = MakeAttributeBit();
		List<Card> cardList = EL_Singleton<DeckManager>.GetInstance().GetCardList();
		int sSParam = SSParam2;
		// With a positive SSParam2, every living card gets a line coloured by index 31. This loop
		// does not skip the caster.
		if (sSParam > 0)
		{
			int num2 = 31;
			using (List<Card>.Enumerator enumerator = cardList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Card current = enumerator.Current;
					if (current.param == null)
					{
						continue;
					}
					if (current.param.currentHp <= 0)
					{
						continue;
					}
					_heals.Add(CreateHealLine(current, num2));
				}
			}
		}
		using (List<Card>.Enumerator enumerator2 = cardList.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				Card current2 = enumerator2.Current;
				if (current2 == _card)
				{
					continue;
				}
				if (current2.param == null)
				{
					continue;
				}
				// Only cards at 0 HP or below, other than the caster, that match the mask are
				// resurrection targets.
				if (current2.param.currentHp > 0)
				{
					continue;
				}
				if ((1 << current2.param.attr & num) == 0)
				{
					continue;
				}
				_heals.Add(CreateHealLine(current2, num));
			}
		}
	}

	protected override void OnAction()
	{
		EndAction();
		SkillData spSkillData = _card.param.spSkillData;
		int sSParam = SSParam;
		int sSParam2 = SSParam2;
		int attr_bit = MakeAttributeBit();
		DeckManager instance = EL_Singleton<DeckManager>.GetInstance();
		// Both parameters and the caster go to DeckManager, which performs the revive and any HP
		// recovery.
		instance.ResurrectionWithRecoverHp(attr_bit, spSkillData.paramType, sSParam, sSParam2, _card);
	}
}
