/*
 * Plays a staged highlight on a start button. After the given delay it shows the start effect,
 * then plays a sound and a flash, then shows the active effect with a looping punch scale, and
 * finally tints the button. StopEffect hides both effects and undoes the scale.
 */
using UnityEngine;
using System.Collections;

public class ButtonStartingDie : ButtonStartingBase
{
	protected override void StopEffect()
	{
		m_buttonStartEffect.SetActive(false);
		m_buttonActiveEffect.SetActive(false);

		// The looping punch tween is stopped before the saved scale is restored, so the button
		// cannot be left at a mid-punch size.
		iTween.Stop(m_buttonStarting.gameObject, "punch");

		m_buttonStarting.transform.localScale = m_defaultButtonStartingScale;
	}

	protected override IEnumerator _ActiveEffect(float waitTime)
	{
		// Steps run at waitTime, then +0.25 s, +0.85 s and +1.25 s; e.g. waitTime 1 puts the color
		// change at 2.25 s.
		yield return new WaitForSeconds(waitTime);

		// スタートボタンのエフェクト表示
		if (!m_buttonStartEffect.activeInHierarchy)
		{
			m_buttonStartEffect.SetActive(true);
		}

		yield return new WaitForSeconds(0.25f);

		// SE再生
		SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
		if(soundManager != null) soundManager.PlaySE(SoundManager.SE.SpecialSkill);

		// フラッシュ開始
		StartFlash(1.0f);

		yield return new WaitForSeconds(0.6f);

		// アクティブエフェクト表示
		if (!m_buttonActiveEffect.activeInHierarchy)
		{
			m_buttonActiveEffect.SetActive(true);

			// ボタンパンチスケールアニメ
			iTween.PunchScale(m_buttonStarting.gameObject, iTween.Hash(
				"x", 0.18f,
				"y", 0.18f,
				"time", 1.6f,
				"looptype", iTween.LoopType.loop
			));
		}

		yield return new WaitForSeconds(0.4f);

		// ボタンの色変更
		m_buttonStartingSprite.renderer.material.SetColor("_MulColor", COLOR_BUTTON_ACTIVE);
	}
}
