using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// タイムボム: 敵についた爆弾のカウントダウン表示（起動演出の後、残りターンの割合まで針を進めてループする）
/// </summary>
public class BattleEffect_SS_TimeBom_Loop : MonoBehaviour
{
	private const float INDICATOR_TIME = 0.5f;	// 針を動かす時間
	private const string INDICATOR_NAME = "indicator";

	public int PointNo;				// 敵についている位置の番号
	public Vector3 PointPosition;	// その位置

	private float m_indicatorPct = 1f;
	private GameObject m_inEffect;

	/// <summary>
	/// 残りの割合 pct まで表示を進め、終わったら onEnd
	/// </summary>
	public void Play(float pct, Action onEnd)
	{
		StartCoroutine(CoPlay(pct, onEnd));
	}

	private IEnumerator CoPlay(float pct, Action onEnd)
	{
		float from = m_indicatorPct;
		float time = 0f;
		while (time < INDICATOR_TIME)
		{
			time += Time.deltaTime;
			Refresh(Mathf.Lerp(from, pct, Mathf.Clamp01(time / INDICATOR_TIME)));
			yield return null;
		}
		Refresh(pct);
		if (onEnd != null)
		{
			onEnd();
		}
	}

	/// <summary>
	/// 残りの割合の表示をすぐに変える
	/// </summary>
	public void Refresh(float pct)
	{
		m_indicatorPct = pct;
		Transform indicator = transform.Find(INDICATOR_NAME);
		if (indicator != null)
		{
			indicator.localRotation = Quaternion.Euler(0f, 0f, 360f * (1f - pct));
		}
	}

	/// <summary>
	/// 敵に出した起動演出を持っておき、爆弾と一緒に消す
	/// </summary>
	public void SetInEffect(GameObject effect)
	{
		m_inEffect = effect;
	}

	void OnDestroy()
	{
		if (m_inEffect != null)
		{
			Destroy(m_inEffect);
			m_inEffect = null;
		}
	}
}
