using UnityEngine;

/// <summary>
/// マップの点の歪み: ポストエフェクトの歪みの強さを時間をかけて上げる.
/// </summary>
public class PointDistortionEffect : MonoBehaviour
{
	public Material material;

	private float m_gradientTime;
	private float m_time;

	//!< gradientTime 秒かけて歪みを強くする.
	public void StartEffect(float gradientTime)
	{
		m_gradientTime = gradientTime;
		m_time = 0f;
		SetPower(gradientTime > 0f ? 0f : 1f);
	}

	void Update()
	{
		if (m_time >= m_gradientTime)
		{
			return;
		}
		m_time += Time.deltaTime;
		SetPower(Mathf.Clamp01(m_time / m_gradientTime));
	}

	private void SetPower(float power)
	{
		if (material != null)
		{
			material.SetFloat("_Power", power);
		}
	}
}
