/*
 * Runs a world UI icon for beginner missions that shows a clear-count badge and reports presses.
 * SetClearBadge builds the badge child on the first positive count and then rewrites its number. A
 * press plays the decide sound, hides the badge one second later and calls the stored action at
 * once.
 */
using System;
using UnityEngine;

public class BeginnerMissionIcon : WorldUIIconMoveTargetBase
{
	private static readonly Vector3 CLEAR_BADGE_POS = new Vector3(30f, 27f, -2f);
	private static readonly Vector3 CLEAR_BADGE_SCALE = new Vector3(0.8f, 0.8f, 1f);
	private static readonly string KEY_BADGE_NUMBER = "Number";
	private static readonly int MAX_BADGE_NUMBER = 99;
	private GameObject m_clearBadge;
	private Action m_onPressed;

	public void SetOnPressed(Action onPressed)
	{
		m_onPressed = onPressed;
	}

	private void OnPressed(EX2D_Button button)
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide, -1);
		StartCoroutine(Utils.WaitForRealSeconds(1f, delegate
		{
			SetClearBadgeSetActive(false);
		}));
		if (m_onPressed != null)
		{
			m_onPressed();
		}
	}

	private void SetClearBadgeSetActive(bool display)
	{
		if (m_clearBadge != null)
		{
			m_clearBadge.SetActive(display);
		}
	}

	public void SetClearBadge(int clearCount)
	{
		// Zero or a negative count hides an existing badge without creating one.
		if (clearCount <= 0)
		{
			SetClearBadgeSetActive(false);
		}
		else
		{
			if (m_clearBadge == null)
			{
				// The badge is created hidden and is only shown once its number text has been set
				// below.
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Badge"));
				gameObject.transform.parent = base.transform;
				gameObject.transform.localPosition = CLEAR_BADGE_POS;
				gameObject.transform.localScale = CLEAR_BADGE_SCALE;
				gameObject.transform.localRotation = Quaternion.identity;
				m_clearBadge = gameObject;
				SetClearBadgeSetActive(false);
			}
			Transform transform = m_clearBadge.transform.FindChild(KEY_BADGE_NUMBER);
			if (transform != null)
			{
				exSpriteFont component = transform.GetComponent<exSpriteFont>();
				if (component != null)
				{
					// Counts above 99 are capped, e.g. 150 shows "99+" while 42 shows "42".
					component.text = ((clearCount <= MAX_BADGE_NUMBER) ? clearCount.ToString() : (MAX_BADGE_NUMBER + "+"));
					component.Commit();
					SetClearBadgeSetActive(true);
				}
			}
		}
	}

	protected override void RegisterObject()
	{
	}

	protected override void UnregisterObject()
	{
	}
}
