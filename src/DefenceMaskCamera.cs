using UnityEngine;

public class DefenceMaskCamera : MonoBehaviour {

	public Camera		m_camera;
	public Vector2		m_rectPos = Vector2.zero;
	public Vector2		m_rectSize = new Vector2(200, 200);

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Reapplied every frame so changes to the rect fields take effect at once.
		m_camera.pixelRect = new Rect (m_rectPos.x, m_rectPos.y, m_rectSize.x, m_rectSize.y);
	}
}
