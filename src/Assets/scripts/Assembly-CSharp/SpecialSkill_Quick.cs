/*
 * Draws a line effect from the casting card to every other living deck card whose attribute
 * matches the skill's attribute mask, then waits for all of them to finish. SetupAction builds the
 * balls into m_balls, and Action is polled until every ball reports IsEnd. The balls are then
 * destroyed and m_balls is set to null. After that, OnAction hands the skill parameter and mask to
 * DeckManager. Subclasses can override SetupBallLine or OnAction to change who is targeted or what
 * is applied.
 */
using System.Collections.Generic;
using UnityEngine;

internal class SpecialSkill_Quick : SpecialSkill_Base
{
	protected List<Ball> m_balls = new List<Ball>();

	public SpecialSkill_Quick(Card card) :base(card)
	{
	}

	protected virtual void SetupBallLine()
	{
		int num = MakeAttributeBit();
		List<Card> cardList = EL_Singleton<DeckManager>.GetInstance().GetCardList();
		foreach (Card item in cardList)
		{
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
				// The attribute index is turned into one bit and tested against the mask. For
				// example, attr 2 gives 4, and with num = 5 the result 4 & 5 = 4 is non-zero, so
				// the card gets a line.
				if ((1 << item.param.attr & num) == 0)
				{
					continue;
				}
				m_balls.Add(CreateBallLine(item, num));
			}
		}
	}

	protected Ball CreateBallLine(Card target, int color_attr)
	{
		Ball ball = (Ball)UnityEngine.Object.Instantiate(_card.ball);
		// The line starts 200 units above the caster's card object and ends at the target's
		// position.
		Vector3[] value = new Vector3[2]
		{
			_card.cardObject.transform.position + new Vector3(0f, 200f, 0f),
			target.transform.position
		};
		ball.Setup(4, value, DEFAULT_RETURN_WAIT_TIME);
		// The ball itself is scaled to zero so that only its line is visible.
		ball.ball.transform.localScale = Vector3.zero;
		ball.line.transform.parent = _card.transform;
		ball.line.gameObject.SetActive(true);
		// The line fades from opaque white to the kColorList entry at color_attr, which is the
		// full mask passed in by SetupBallLine.
		ball.line.SetColors(new Color(1f, 1f, 1f, 1f), SpecialSkill_Base.kColorList[color_attr]);
		ball.line.SetWidth(100f, 50f);
		return ball;
	}

	protected override void SetupAction()
	{
		SetupBallLine();
	}

	/// <summary>
	/// Returns false while any ball is still running. When the list is empty, result stays true, so
	/// cleanup and OnAction run on the first call.
	/// </summary>
	protected override bool Action()
	{
		bool result = true;
		if (m_balls != null)
		{
			using (List<Ball>.Enumerator enumerator = m_balls.GetEnumerator())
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
			if (m_balls != null)
			{
				using (List<Ball>.Enumerator enumerator2 = m_balls.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						Ball current2 = enumerator2.Current;
						current2.Cleanup();
						UnityEngine.Object.Destroy(current2.gameObject);
					}
				}
				m_balls.Clear();
				// Setting m_balls to null makes later calls return true without running OnAction
				// again.
				m_balls = null;
				OnAction();
			}
			return true;
		}
		return false;
	}

	protected virtual void OnAction()
	{
		EL_Singleton<DeckManager>.GetInstance().SetupSpecialQuick(SSParam, MakeAttributeBit());
	}
}
