/*
 * Shows a login-bonus count of up to three digits, with each digit drawn as a sprite frame, and
 * then pops the panel open horizontally. Open hides all digit sprites and enables only the one,
 * two or three it needs. It places those sprites and the title for that width and sets each frame
 * from its decimal digit.
 */
using UnityEngine;

public class LoginBonusUI : MonoBehaviour
{
	[SerializeField]
	private exSpriteAnimation animation_count_1 = null;

	[SerializeField]
	private exSpriteAnimation animation_count_01 = null;

	[SerializeField]
	private exSpriteAnimation animation_count_10 = null;

	[SerializeField]
	private exSpriteAnimation animation_count_100 = null;

	[SerializeField]
	private GameObject m_loginBonusTittle = null;

	public void Open(int count)
	{
		// Values above 999 show as 999, and negative values show as 0.
		count = Mathf.Clamp(count, 0, 999);
		animation_count_1.gameObject.SetActive(false);
		animation_count_01.gameObject.SetActive(false);
		animation_count_10.gameObject.SetActive(false);
		animation_count_100.gameObject.SetActive(false);
		// A single digit uses its own sprite, animation_count_1, and not the ones sprite used for
		// longer counts.
		if (count < 10)
		{
			animation_count_1.gameObject.transform.localPosition = new Vector3(-44.4f, 15f, -1f);
			m_loginBonusTittle.transform.localPosition = new Vector3(24f, 13f, -1f);
			animation_count_1.gameObject.SetActive(true);
			animation_count_1.SetFrame("dailyBonusCount", count);
		}
		else if (count < 100)
		{
			animation_count_01.gameObject.SetActive(true);
			animation_count_10.gameObject.SetActive(true);
			animation_count_01.gameObject.transform.localPosition = new Vector3(-25.8f, 15f, -1f);
			animation_count_10.gameObject.transform.localPosition = new Vector3(-71.1f, 15f, -1f);
			m_loginBonusTittle.transform.localPosition = new Vector3(44f, 13f, -1f);
			// For 47, the ones frame is 7 and the tens frame is 4; the title moves right to make
			// room for the second digit.
			animation_count_01.SetFrame("dailyBonusCount", count % 10);
			animation_count_10.SetFrame("dailyBonusCount", count / 10);
		}
		else
		{
			animation_count_01.gameObject.SetActive(true);
			animation_count_10.gameObject.SetActive(true);
			animation_count_100.gameObject.SetActive(true);
			animation_count_01.gameObject.transform.localPosition = new Vector3(-5f, 15f, -1f);
			animation_count_10.gameObject.transform.localPosition = new Vector3(-49f, 15f, -1f);
			animation_count_100.gameObject.transform.localPosition = new Vector3(-93.1f, 15f, -1f);
			m_loginBonusTittle.transform.localPosition = new Vector3(63.7f, 13f, -1f);
			animation_count_01.SetFrame("dailyBonusCount", count % 10);
			// For 254, ones is 4, tens is 254 % 100 / 10 = 5, and hundreds is 2.
			animation_count_10.SetFrame("dailyBonusCount", count % 100 / 10);
			animation_count_100.SetFrame("dailyBonusCount", count / 100);
		}
		// Starts at zero width and scales x back to 1 over 0.25 seconds.
		base.transform.localScale = new Vector3(0f, 1f, 1f);
		iTween.ScaleTo(base.gameObject, iTween.Hash("x", 1, "islocal", true, "time", 0.25f));
	}
}
