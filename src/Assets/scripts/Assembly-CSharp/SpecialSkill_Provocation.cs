/*
 * Gives the casting card the Provoking buff and plays a timed sequence around it: attention
 * effects on each living enemy, a flash on the caster, five sound cues, and lines drawn from every
 * living enemy to the caster. SetupAction clears and sets the buff and starts the enemy effects.
 * Action is called repeatedly, advancing its clock by the frame time. It returns true half a
 * second after every line has ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class SpecialSkill_Provocation : SpecialSkill_Attack
{
	/// <summary>
	/// Seconds since Action first ran. The flash, the sound cues and the line creation all key off
	/// this clock.
	/// </summary>
	private float t;

	/// <summary>
	/// Counts time only once all lines are gone. Action finishes when this passes 0.5 s.
	/// </summary>
	private float t2;
	/// <summary>
	/// Sound cues played so far, from 0 up to 5.
	/// </summary>
	private int fireworkCount;

	private bool effectShown;

	/// <summary>
	/// Stays null until t passes 0.75, so its null state is also the one-shot guard for creating
	/// lines. Lines are removed from it as they end.
	/// </summary>
	private List<Ball> lines;

	public SpecialSkill_Provocation(Card card) :base(card)
	{
	}

	protected override void SetupAction()
	{
		// Every deck card's Provoking buff is destroyed before this card's is set, so after the
		// call this skill's Provoking is on the caster alone.
		List<Card> cardList = EL_Singleton<DeckManager>.GetInstance().GetCardList();
		foreach (Card item in cardList)
		{
			item.DestroyBuff(Card.BuffType.Provoking);
		}
		_card.SetupBuff(Card.BuffType.Provoking, SSParam2, _card.param.spSkillData.paramType, SSParam3, SSParam);
		foreach (Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys)
		{
			if (enemy.GetHP() > 0)
			{
				// One routine runs per enemy with HP above zero, hosted on the QuizManager
				// instance.
				EL_Singleton<QuizManager>.GetInstance().StartCoroutine(AtentionEffectRoutine(enemy.EnemyCard.transform));
			}
		}
	}

	/// <summary>
	/// Attaches the effect to the enemy card slightly in front of it and waits one frame at a time
	/// while its Animation plays, then destroys it. Without an Animation the routine stops at once.
	/// </summary>
	private IEnumerator AtentionEffectRoutine(Transform parent)
	{
		GameObject effect = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_atntion"));
		effect.transform.parent = parent;
		effect.transform.localPosition = new Vector3(0f, 0f, -0.5f);
		effect.transform.localScale = Vector3.one;
		effect.transform.localRotation = Quaternion.identity;
		Animation anim = effect.GetComponentInChildren<Animation>();
		if (anim == null)
		{
			yield break;
		}
		while (anim.isPlaying)
		{
			yield return 0;
		}
		// The effect can be gone by now, for example if its parent was destroyed. Unity's
		// overloaded null check covers that case.
		if (effect != null)
		{
			UnityEngine.Object.Destroy(effect);
		}
	}

	protected override bool Action()
	{
		if (t > 0.5f && !effectShown)
		{
			GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Battle/Effect/eff_dmg_atntion"));
			gameObject.transform.parent = _card.CardCharaBig.transform;
			gameObject.transform.localPosition = new Vector3(0f, 0.5f, -0.1f);
			gameObject.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);
			gameObject.transform.localRotation = Quaternion.identity;
			effectShown = true;
		}
		// Cue n plays once t exceeds 0.2 × n, and at most one cue plays per call. That gives cues
		// just after t = 0, 0.2, 0.4, 0.6 and 0.8; the fifth (count 4) is the Shield sound.
		float num = 0.2f * (float)fireworkCount;
		if (t > num && fireworkCount < 5)
		{
			if (fireworkCount >= 4)
			{
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Shield);
			}
			else
			{
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Firework);
			}
			fireworkCount++;
		}
		if (t > 0.75f && lines == null)
		{
			lines = new List<Ball>();
			foreach (Enemy enemy in EL_Singleton<EnemyManager>.GetInstance().enemys)
			{
				if (enemy.GetHP() <= 0)
				{
					continue;
				}
				Ball ball = (Ball)UnityEngine.Object.Instantiate(_card.ball);
				Vector3[] value = new Vector3[2]
				{
					enemy.EnemyCard.transform.position,
					_card.CardCharaBig.transform.position
				};
				ball.Setup(4, value, DEFAULT_RETURN_WAIT_TIME);
				// The ball itself is scaled to nothing, so only the line is visible.
				ball.ball.transform.localScale = Vector3.zero;
				ball.line.transform.parent = _card.CardCharaBig.transform;
				ball.line.gameObject.SetActive(true);
				ball.line.SetColors(Color.white, Color.red);
				ball.line.SetWidth(0.2f, 0.2f);
				lines.Add(ball);
			}
		}
		if (lines != null)
		{
			int j = 0;
			// The index only advances when nothing was removed, because Remove shifts the next
			// item into slot j.
			while (j < lines.Count)
			{
				Ball ball2 = lines[j];
				if (ball2.IsEnd)
				{
					lines.Remove(ball2);
					UnityEngine.Object.Destroy(ball2);
				}
				else
				{
					j++;
				}
			}
		}
		t += Time.deltaTime;
		// Keeps waiting until the lines exist and have all ended. If no enemy is alive, the list
		// is empty right after t passes 0.75, and only the 0.5 s tail remains.
		if (lines == null || lines.Count > 0)
		{
			return false;
		}
		if (t2 > 0.5f)
		{
			return true;
		}
		t2 += Time.deltaTime;
		return false;
	}
}
