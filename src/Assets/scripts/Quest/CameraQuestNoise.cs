using UnityEngine;

/// <summary>
/// クエストのUIカメラにかけるノイズ
/// </summary>
public class CameraQuestNoise
{
	private const string PATH_NOISE = "Prefabs/Quest/QuestNoise";

	private GameObject m_noiseObj;

	/// <summary>
	/// camera の前にノイズを用意する（はじめは消しておく）
	/// </summary>
	public void createNoise(Camera camera)
	{
		if (camera == null || m_noiseObj != null) {
			return;
		}
		m_noiseObj = (GameObject)Object.Instantiate(Resources.Load(PATH_NOISE));
		m_noiseObj.transform.parent = camera.transform;
		m_noiseObj.transform.localPosition = Vector3.forward;
		m_noiseObj.SetActive(false);
	}

	/// <summary>
	/// ノイズを出し、毎フレームずらす
	/// </summary>
	public void UpdateNoise()
	{
		if (m_noiseObj == null) {
			return;
		}
		setNoiseEnable(true);
		m_noiseObj.transform.localPosition = new Vector3(Random.Range(-0.01f, 0.01f), Random.Range(-0.01f, 0.01f), 1f);
	}

	public void setNoiseEnable(bool isEnable)
	{
		if (m_noiseObj != null && m_noiseObj.activeSelf != isEnable) {
			m_noiseObj.SetActive(isEnable);
		}
	}

	public void cleanNoise()
	{
		if (m_noiseObj != null) {
			Object.Destroy(m_noiseObj);
			m_noiseObj = null;
		}
	}
}
