using UnityEngine;

/// <summary>
/// 画面効果用のカメラと、それを映すスクリーンの組
/// </summary>
public class ScreenCameraSetController : MonoBehaviour
{
	private Camera m_camera;
	private GameObject m_screen;

	/// <summary>
	/// スクリーンを表示するか
	/// </summary>
	public bool isScreenActive
	{
		get { return m_screen != null && m_screen.activeSelf; }
		set
		{
			if (m_screen != null)
			{
				m_screen.SetActive(value);
			}
		}
	}

	public void Initialize(bool activeScreen, bool activeCamera, float cameraDepth)
	{
		m_camera = GetComponentInChildren<Camera>(true);
		if (m_camera != null)
		{
			m_camera.depth = cameraDepth;
			m_camera.enabled = activeCamera;
		}
		Transform screen = transform.Find("Screen");
		m_screen = (screen != null) ? screen.gameObject : null;
		isScreenActive = activeScreen;
	}
}
