/*
 * Runs a card's special skill as a recover-style skill that opens with an intro effect. Summon
 * setup plays a sound, starts the card's yielded action and sets a 1.7 second counter.
 * OnYieldAction shows the effect dressed in the card's large texture, then runs the inherited
 * action. Heal lines go to each card in m_availabilityCardsList, but only when the skill's target
 * is 1.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public partial class Card
{
	public partial class SpecialSkill_GambleCritical : SpecialSkill_Recover
	{
		private const string EFFECT_CARD_OBJECT_NAME = "Root/GC_cardAnim/GC_cardMesh";

		private const string EFFECT_CARD_OBJECT_NAME_ADD = "Root/cardAdd";

		private const string EFFECT_CARD_OBJECT_NAME_ADD2 = "Root/cardAdd2";

		private const float WAIT_EFFECT_TIME = 1.25f;

		private bool m_alreadyAction;

		private SkillData m_skillData;

		private List<Card> m_availabilityCardsList = new List<Card>();

		public SpecialSkill_GambleCritical(Card card)
			: base(card)
		{
			m_skillData = card.param.spSkillData;
			GetAvailabilityCards();
		}

		protected override void SetupSummon()
		{
			SetState(State.Summon);
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ActionSkill, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			_card.OnYieldActionInCard();
			_counter = 1.7f;
		}

		protected override void SetupHealLine()
		{
			int attributeBit = MakeAttributeBit();
			// Any other target value, or a null or empty list, leaves _heals untouched, so no heal
			// lines are drawn.
			if (m_skillData.target == 1 && m_availabilityCardsList != null && m_availabilityCardsList.Count > 0)
			{
				foreach (Card availabilityCards in m_availabilityCardsList)
				{
					_heals.Add(CreateHealLine(availabilityCards, attributeBit, 200f));
				}
			}
		}

		public override IEnumerator OnYieldAction()
		{
			BattleSkillManager battleSkillMgr = EL_Singleton<BattleSkillManager>.GetInstance();
			// Without the manager the coroutine ends here and the base action never runs.
			if (battleSkillMgr == null)
			{
				yield break;
			}
			_card.MakeGambleCriticalEffectResourceList();
			GameObject effect = battleSkillMgr.SearchAndInstantiate("In");
			if (effect != null)
			{
				// Resets the local transform so the effect sits at its parent's origin, unscaled
				// and unrotated.
				effect.transform.localPosition = Vector3.zero;
				effect.transform.localScale = Vector3.one;
				effect.transform.localRotation = Quaternion.identity;
				Utils.AttachNotifyObject(effect, EL_Singleton<BattleSkillManager>.GetInstance().gameObject, false);
				Texture2D targetTexture = _card.param.bigTexture;
				// Without a big texture the effect still plays with whatever card textures it
				// already had.
				if (targetTexture != null)
				{
					SetCardTextureByObjectName(effect, "Root/GC_cardAnim/GC_cardMesh", targetTexture);
					SetCardTextureByObjectName(effect, "Root/cardAdd", targetTexture);
					SetCardTextureByObjectName(effect, "Root/cardAdd2", targetTexture);
				}
			}
			// The wait lets the intro effect play out before the inherited action starts.
			yield return new WaitForSeconds(1.25f);
			base.OnAction();
			yield return new WaitForSeconds(0.05f);
		}
	}
}
