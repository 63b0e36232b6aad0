using System.Collections;
using UnityEngine;

/// <summary>
/// タイムボム: 爆発の演出
/// </summary>
public class BattleEffect_SS_TimeBom_Burst : MonoBehaviour
{
	private const string PATH_BURST = "Prefabs/Battle/Effect/SpecialSkill/EF_CH_TimeBom_Burst";
	private const float BURST_TIME = 1.0f;

	private GameObject m_burst;

	/// <summary>
	/// 爆発の演出を爆弾の位置に出す
	/// </summary>
	public void Play()
	{
		m_burst = (GameObject)Instantiate(Resources.Load(PATH_BURST));
		m_burst.transform.parent = transform.parent;
		m_burst.transform.position = transform.position;
	}

	/// <summary>
	/// 爆発の演出が終わるのを待って消す
	/// </summary>
	public IEnumerator OnCoEnd()
	{
		yield return new WaitForSeconds(BURST_TIME);
		if (m_burst != null)
		{
			Destroy(m_burst);
			m_burst = null;
		}
	}
}
