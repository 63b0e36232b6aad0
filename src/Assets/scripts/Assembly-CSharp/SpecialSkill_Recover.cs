/*
 * Base flow for healing skills. SetupAction draws a line from above the caster to each eligible
 * party member. Action polls until every line has ended, then destroys the lines, applies the
 * effect through OnAction and OnApplyParams, and syncs state in defender or co-op 2P games.
 * Subclasses override SetupHealLine, OnAction or OnApplyParams. They can use IsFinishBallEffect
 * and DeleteBallEffect for the same wait-and-cleanup steps. _heals is set to null after cleanup,
 * and null counts as finished.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialSkill_Recover : SpecialSkill_Base
{
	/// <summary>
	/// Lines still in flight. Null after cleanup.
	/// </summary>
	protected List<Ball> _heals = new List<Ball>();

	public SpecialSkill_Recover(Card card) : base(card)
	{
	}

	protected virtual void SetupHealLine()
	{
		// Attribute bitmask: a card qualifies when bit (1 << its attribute) is set. For example,
		// mask 5 (binary 101) admits attributes 0 and 2.
		int num = MakeAttributeBit();
		List<Card> list;
		// Picks the candidates: the single target chosen through QuizManager, the caster's left
		// and right neighbours, or otherwise the whole deck.
		if (SkillData.IsTargetPartyMemberSingle(_card.param.spSkillData.target) && EL_Singleton<QuizManager>.GetInstance() != null)
		{
			list = new List<Card>();
			list.Add(EL_Singleton<QuizManager>.I.GetSkillSingleTarget());
		}
		else if (SkillData.IsTargetPartyMemberLeftRight(_card.param.spSkillData.target))
		{
			list = EL_Singleton<DeckManager>.GetInstance().GetCardListLeftRight(_card);
		}
		else
		{
			list = EL_Singleton<DeckManager>.GetInstance().GetCardList();
		}
		foreach (Card item in list)
		{
			// Skips null cards, the caster itself, cards without params, cards at zero HP, and
			// cards whose attribute is not in the mask.
			if (!(item == null))
			{
				if (item == _card)
				{
					continue;
				}
				if (item.param == null)
				{
					continue;
				}
				if (item.param.currentHp <= 0)
				{
					continue;
				}
				if ((1 << item.GetAttr() & num) == 0)
				{
					continue;
				}
				_heals.Add(CreateHealLine(item, num));
			}
		}
	}

	/// <summary>
	/// The line starts addPosY units above the caster's card object (200 by default) and ends at
	/// the target. It is 100 wide at the start, tapering to 50, and fades from white to
	/// kColorList[color_attr].
	/// </summary>
	protected Ball CreateHealLine(Card target, int color_attr, float addPosY = 200f)
	{
		Ball ball = (Ball)UnityEngine.Object.Instantiate(_card.ball);
		Vector3[] value = new Vector3[2]
		{
			_card.cardObject.transform.position + new Vector3(0f, addPosY, 0f),
			target.transform.position
		};
		ball.Setup(4, value, DEFAULT_RETURN_WAIT_TIME);
		ball.ball.transform.localScale = Vector3.zero;
		ball.line.transform.parent = _card.transform;
		ball.line.gameObject.SetActive(true);
		ball.line.SetColors(new Color(1f, 1f, 1f, 1f), SpecialSkill_Base.kColorList[color_attr]);
		ball.line.SetWidth(100f, 50f);
		return ball;
	}

	protected override void SetupAction()
	{
		SetupHealLine();
	}

	protected override bool Action()
	{
		// Stays true only if every line has ended. With no lines, the skill finishes on the first
		// call.
		bool result = true;
		if (_heals != null)
		{
			using (List<Ball>.Enumerator enumerator = _heals.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Ball current = enumerator.Current;
					if (!current.IsEnd)
					{
						result = false;
						break;
					}
				}
			}
		}
		if (result)
		{
			if (_heals != null)
			{
				using (List<Ball>.Enumerator enumerator2 = _heals.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						Ball current2 = enumerator2.Current;
						current2.Cleanup();
						UnityEngine.Object.Destroy(current2.gameObject);
					}
				}
				_heals.Clear();
				// Nulling the list makes later checks treat the lines as already finished.
				_heals = null;
			}
			OnAction();
			if (EL_Singleton<GameManager>.GetInstance().IsDefender())
			{
				EL_Singleton<QuizManager>.GetInstance().SyncMyInfo(false);
			}
			else if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
			{
				EL_Singleton<QuizManager>.GetInstance().SyncMyInfo_Coop2P();
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Resets the temporary params only when the card reports a copy-action skill and the skill
	/// target is nonzero.
	/// </summary>
	protected void EndAction()
	{
		if (_card.IsCopyActionSkill())
		{
			UserDeckData param = _card.param;
			if (param.spSkillData.target != 0)
			{
				param.ResetTemporaryParam();
			}
		}
	}

	protected virtual void OnAction()
	{
		EndAction();
		OnApplyParams();
	}

	/// <summary>
	/// Amount is SSParam plus the bonus from CalcSpecialSkillParamUp; for example, 300 + 50 heals
	/// 350. A total of zero or below returns early, so neither the heal nor the flash happens.
	/// </summary>
	protected virtual void OnApplyParams()
	{
		int num = SSParam;
		SkillData skillData = _card.CalcSpecialSkillParamUp(SkillData.Type.Recover);
		num += skillData.param;
		if (num <= 0)
		{
			return;
		}
		// A single-target skill heals only the QuizManager-selected card. Every other target type
		// heals the party filtered by the attribute mask.
		if (SkillData.IsTargetPartyMemberSingle(_card.param.spSkillData.target) && EL_Singleton<QuizManager>.GetInstance() != null)
		{
			EL_Singleton<DeckManager>.I.Recover(EL_Singleton<QuizManager>.I.GetSkillSingleTarget(), _card.param.spSkillData.paramType, num, MakeAttributeBit(), true);
		}
		else
		{
			EL_Singleton<DeckManager>.GetInstance().RecoverParty(_card.param.spSkillData.paramType, num, MakeAttributeBit(), true);
		}
		if (_card.healFlash != null)
		{
			_card.healFlash.transform.parent = _card.CardCharaBig.gameObject.transform;
			_card.healFlash.SetActive(true);
		}
	}

	protected void DeleteBallEffect()
	{
		if (_heals == null)
		{
			return;
		}
		using (List<Ball>.Enumerator enumerator = _heals.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Ball current = enumerator.Current;
				current.Cleanup();
				UnityEngine.Object.Destroy(current.gameObject);
			}
		}
		_heals.Clear();
		_heals = null;
	}

	protected bool IsFinishBallEffect()
	{
		if (_heals == null)
		{
			return true;
		}
		using (List<Ball>.Enumerator enumerator = _heals.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Ball current = enumerator.Current;
				if (!current.IsEnd)
				{
					return false;
				}
			}
		}
		return true;
	}

	protected override void PostActionProcess()
	{
		base.PostActionProcess();
	}
}
