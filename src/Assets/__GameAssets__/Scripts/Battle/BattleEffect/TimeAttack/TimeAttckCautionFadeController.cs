using UnityEngine;

/// <summary>
/// タイムアタックの残り時間わずかの警告 (Prefabs/Battle/TimeAttackCautionFade, exSprite つき).
/// 画面の赤いフェードを点滅させる.
/// </summary>
public class TimeAttckCautionFadeController : MonoBehaviour
{
	//!< 点滅の片道の時間.
	private const float FADE_TIME = 0.5f;
	//!< 最も濃いときのアルファ.
	private const float MAX_ALPHA = 0.5f;

	[SerializeField]
	private exSprite m_fadeSprite = null;

	private bool m_isPlaying = false;

	private void Awake()
	{
		if (m_fadeSprite == null) {
			m_fadeSprite = GetComponent<exSprite>();
		}
		OnUpdateAlpha(0.0f);
	}

	//!< 点滅を始める(再生中ならそのまま).
	public void StartFadeAnimation()
	{
		if (m_isPlaying) {
			return;
		}
		m_isPlaying = true;
		gameObject.SetActive(true);
		iTween.ValueTo(gameObject, iTween.Hash("name", "CautionFade", "from", 0.0f, "to", MAX_ALPHA, "time", FADE_TIME,
		                                       "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutQuad,
		                                       "onupdate", "OnUpdateAlpha", "onupdatetarget", gameObject));
	}

	//!< 点滅を止めて消す.
	public void StopFadeAnimation()
	{
		if (!m_isPlaying) {
			return;
		}
		m_isPlaying = false;
		iTween.StopByName(gameObject, "CautionFade");
		OnUpdateAlpha(0.0f);
	}

	private void OnUpdateAlpha(float alpha)
	{
		if (m_fadeSprite == null) {
			return;
		}
		Color c = m_fadeSprite.color;
		c.a = alpha;
		m_fadeSprite.color = c;
		m_fadeSprite.Commit();
	}
}
