/*
 * Plays a two-part stun text effect with iTween. The attack text appears first and the chance text
 * 0.2 s later, each with a shrinking blur, a spin and a bouncing scale-up. When the chance blur
 * finishes, a hide step waits 1.5 s, squashes both texts flat and deactivates the object.
 * ShowTextAnimation first resets scales, rotations and blur colours through init, so the effect
 * can be replayed.
 */
using UnityEngine;
using System.Collections;

public class RaidStunTextAnim : MonoBehaviour {
	[SerializeField]
	GameObject m_attackText;
	[SerializeField]
	GameObject m_attackTextBlur;
	[SerializeField]
	GameObject m_chanceText;
	[SerializeField]
	GameObject m_chanceTextBlur;

	[SerializeField]
	GameObject m_attackSpin;
	[SerializeField]
	GameObject m_chanceSpin;
	[SerializeField]
	GameObject m_attackBlurScale;
	[SerializeField]
	GameObject m_chanceBlurScale;

	/// <summary>
	/// Texts start almost invisible at 0.01 scale and blurs start at 10x, so the tweens grow the
	/// text and shrink the blur.
	/// </summary>
	private void init(){
		m_attackTextBlur.SetActive(true);
		m_chanceText.SetActive(false);
		m_chanceTextBlur.SetActive(false);
		m_attackText.transform.localScale = new Vector3 (0.01f,0.01f,1);
		m_attackBlurScale.transform.localScale = new Vector3 (10,10,1);
		m_chanceText.transform.localScale = new Vector3 (0.01f,0.01f,1);
		m_chanceBlurScale.transform.localScale = new Vector3 (10,10,1);
		m_attackSpin.transform.localRotation = Quaternion.identity;
		m_chanceSpin.transform.localRotation = Quaternion.identity;

		// Resets both the material colour and the exSprite colour to opaque white, undoing the
		// fade to transparent from the previous run.
		m_attackTextBlur.renderer.material.color = Color.white;
		m_attackTextBlur.GetComponent<exSprite> ().color = Color.white;
		m_attackTextBlur.GetComponent<exSprite> ().Commit ();
		m_chanceTextBlur.renderer.material.color = Color.white;
		m_chanceTextBlur.GetComponent<exSprite> ().color = Color.white;
		m_chanceTextBlur.GetComponent<exSprite> ().Commit ();
	}

	public void ShowTextAnimation(){
		init ();
		gameObject.SetActive(true);
		StartCoroutine ("TextAnimation");
	}

	IEnumerator TextAnimation(){
		// The blur shrinks over 0.4 s while the text waits 0.3 s before bouncing up; when the blur
		// ends, OnCompleteAttackAnimation is called on this object.
		iTween.ScaleTo (m_attackBlurScale, iTween.Hash ("x", 1f, "y", 1f, "time", 0.4f, "oncomplete", "OnCompleteAttackAnimation", "oncompletetarget", this.gameObject));
		iTween.ScaleTo (m_attackText, iTween.Hash ("x", 1.2f, "y", 1.2f, "delay", 0.3f, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
		// Adds 1090 degrees of rotation about z over 0.4 s.
		iTween.RotateAdd (m_attackSpin, iTween.Hash ("z", 1090f, "time", 0.4f));
		yield return new WaitForSeconds(0.2f);
		// The chance parts are hidden by init and shown only now.
		m_chanceText.SetActive(true);
		m_chanceTextBlur.SetActive(true);
		iTween.ScaleTo (m_chanceBlurScale, iTween.Hash ("x", 1f, "y", 1f, "time", 0.4f, "oncomplete", "OnCompleteBlurAnimation", "oncompletetarget", this.gameObject));
		iTween.ScaleTo (m_chanceText, iTween.Hash ("x", 1.2f, "y", 1.2f, "delay", 0.3f, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
		iTween.RotateAdd (m_chanceSpin, iTween.Hash ("z", 1090f, "time", 0.4f));
	}

	void OnCompleteAttackAnimation(){
		iTween.ScaleTo (m_attackBlurScale, iTween.Hash ("x", 2f, "y", 2f,"time", 0.2f));
		// Fades the blur to transparent over 0.2 s while it expands to 2x.
		iTween.ColorTo (m_attackTextBlur, iTween.Hash ("color", new Color (1, 1, 1, 0), "time", 0.2f));
	}

	void OnCompleteBlurAnimation(){
		iTween.ScaleTo (m_chanceBlurScale, iTween.Hash ("x", 2f, "y", 2f,"time", 0.2f));
		iTween.ColorTo (m_chanceTextBlur, iTween.Hash ("color", new Color (1, 1, 1, 0), "time", 0.2f));
		// Only the chance blur's completion starts the hide step; it ends at about 0.6 s, after
		// the attack blur.
		StartCoroutine ("HideTextAnimation");
	}

	IEnumerator HideTextAnimation(){
		yield return new WaitForSeconds(1.5f);
		// Squashes the text to zero height while stretching it to twice its width.
		iTween.ScaleTo (m_attackText, iTween.Hash ("x", 2f, "y",0f, "time", 0.2f,"easetype",iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteHideAnimation", "oncompletetarget", this.gameObject));
		// The chance text starts 0.1 s after the attack text, and deactivation is tied only to the
		// attack text's tween.
		iTween.ScaleTo (m_chanceText, iTween.Hash ("x", 2f, "y",0f,"delay", 0.1f, "time", 0.2f,"easetype",iTween.EaseType.easeOutQuad));
	}

	void OnCompleteHideAnimation()
	{
		gameObject.SetActive(false);
	}
}
