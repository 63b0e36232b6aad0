/*
 * Puts one frame texture on both side renderers, hiding them when the texture is null.
 */
using UnityEngine;

public class DieEventAreaFrame : MonoBehaviour {

	public enum State {
		None,
	}

	[SerializeField]
	private GameObject m_moveRoot;
	[SerializeField]
	private Renderer m_leftRenderer;
	[SerializeField]
	private Renderer m_rightRenderer;
	
	public void Initialize() {
	}

	public void SetInfo(DieEventTeamData data, Texture2D frameTex) {
		// Null data leaves both renderers unchanged.
		if (data == null) {
			return;
		}

		if (m_leftRenderer != null) {
			m_leftRenderer.material.mainTexture = frameTex;
			m_leftRenderer.gameObject.SetActive(frameTex != null);
		}
		if (m_rightRenderer != null) {
			m_rightRenderer.material.mainTexture = frameTex;
			m_rightRenderer.gameObject.SetActive(frameTex != null);
		}
	}

	private void OnDestroy() {
	}
}
