using System.Collections;
using UnityEngine;

/// <summary>
/// ログインボーナスの板の演出 (LoginManager に置かれる).
/// 今日のスタンプの順番を受け取り、昨日までのスタンプを出してから、フラッシュ・板の登場のアニメーションを再生し、
/// 終わりごとに LoginBonusManager の段階を進めます(最後に今日のスタンプを押します).
/// </summary>
public class LoginAnimationController : MonoBehaviour
{
	[SerializeField] private Animation m_animation = null;
	[SerializeField] private string m_flashAnimName = "flash";
	[SerializeField] private string m_itaInAnimName = "ita_in";
	// 日ごとのスタンプ (1日目から)
	[SerializeField] private GameObject[] m_stamps = null;

	private int m_stampOrder = 0;

	public void Initialize(int stampOrder)
	{
		m_stampOrder = stampOrder;
		for (int i = 0; i < m_stamps.Length; i++)
		{
			m_stamps[i].SetActive(i < stampOrder - 1);
		}
		StartCoroutine(PlayLoginAnimation());
	}

	private IEnumerator PlayLoginAnimation()
	{
		yield return StartCoroutine(PlayAnimation(m_flashAnimName));
		EL_Singleton<LoginBonusManager>.GetInstance().PhaseChange(LoginBonusManager.PHASE_ITA_IN);

		yield return StartCoroutine(PlayAnimation(m_itaInAnimName));

		// 今日のスタンプ
		if (0 < m_stampOrder && m_stampOrder <= m_stamps.Length)
		{
			m_stamps[m_stampOrder - 1].SetActive(true);
		}
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
		EL_Singleton<LoginBonusManager>.GetInstance().PhaseChange(LoginBonusManager.PHASE_STAMP_IN);
	}

	private IEnumerator PlayAnimation(string animName)
	{
		if (m_animation == null || m_animation[animName] == null)
		{
			yield break;
		}
		m_animation.Play(animName);
		yield return new WaitForSeconds(m_animation[animName].length);
	}
}
