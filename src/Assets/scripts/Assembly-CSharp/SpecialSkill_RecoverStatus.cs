/*
 * Recovery variant that cures statuses. It runs the base heal flow, then passes a status bit flag
 * to DeckManager, shows the status flash, and records the real time. After that, Action waits 1.25
 * s of unscaled time, plays the OtherSkill sound and finishes.
 */
using UnityEngine;

internal class SpecialSkill_RecoverStatus : SpecialSkill_Recover
{
	public const float PLAY_SE016_DELTA_TIME = 1.25f;

	/// <summary>
	/// Zero until OnAction runs. Action uses it to tell whether the base heal flow is still in
	/// progress.
	/// </summary>
	private float m_fTimeSinceCalledOnAction;

	public int RecoverStatusBitFlag
	{
		get
		{
			// Returns 0 for this one combination of version and flag value. Otherwise SSParam2 is
			// passed through unchanged.
			if (_card.param.spSkillData.minVersion == 162 && SSParam2 == 15)
			{
				return 0;
			}
			return SSParam2;
		}
	}

	public bool IsNeedRecoverHp
	{
		get
		{
			return SSParam > 0;
		}
	}

	public SpecialSkill_RecoverStatus(Card card) : base(card)
	{
	}

	protected override void SetupAction()
	{
		base.SetupAction();
	}

	protected override bool Action()
	{
		bool result = false;
		// Before OnAction, base.Action is polled and its result ignored. Once its OnAction stamps
		// the time, later calls take the timed branch. For example, a stamp at 10.0 finishes on
		// the first call after 11.25.
		if (m_fTimeSinceCalledOnAction <= 0f)
		{
			base.Action();
		}
		else
		{
			float num = Time.realtimeSinceStartup - m_fTimeSinceCalledOnAction;
			if (num > 1.25f)
			{
				SoundManager instance = EL_Singleton<SoundManager>.GetInstance();
				// Only plays the sound if it is not already playing.
				if (!instance.IsPlayingSE(SoundManager.SE.OtherSkill))
				{
					instance.PlaySE(SoundManager.SE.OtherSkill);
				}
				result = true;
			}
		}
		return result;
	}

	protected override void OnAction()
	{
		base.OnAction();
		int recoverStatusBitFlag = RecoverStatusBitFlag;
		if (recoverStatusBitFlag >= 0)
		{
			DeckManager instance = EL_Singleton<DeckManager>.GetInstance();
			instance.SetupSpecialRecoverStatus(recoverStatusBitFlag);
		}
		GameObject recoverStatusFlash = _card.recoverStatusFlash;
		if (recoverStatusFlash != null)
		{
			recoverStatusFlash.transform.parent = _card.CardCharaBig.gameObject.transform;
			recoverStatusFlash.SetActive(true);
		}
		m_fTimeSinceCalledOnAction = Time.realtimeSinceStartup;
	}
}
