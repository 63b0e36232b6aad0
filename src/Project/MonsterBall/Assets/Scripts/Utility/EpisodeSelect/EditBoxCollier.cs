/*
 * Keeps a BoxCollider's center and size fitted to its RectTransform's sizeDelta and pivot. In the
 * editor it refits every frame, while in play mode it fits once in Awake and then disables itself.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(RectTransform))]
public class EditBoxCollier : MonoBehaviour
{
	private RectTransform m_cashTransform = null;
	private BoxCollider m_collider = null;

	void Awake(){
		Initialize ();
		Edit ();

		if (Application.isPlaying) {
			enabled = false;
		}
	}

	void Initialize ()
	{
		m_cashTransform = GetComponent<RectTransform> ();
		m_collider = GetComponent<BoxCollider> ();
	}

	void Update () {
		if (Application.isPlaying) {
			return;
		}

		// If a reference is missing, it is fetched again and fitting waits for the next frame.
		if (m_collider == null || m_cashTransform == null) {
			Initialize();
			return;
		}
		Edit ();
	}

	void Edit ()
	{
		Vector2 anchorMin = m_cashTransform.anchorMin;
		Vector2 anchorMax = m_cashTransform.anchorMax;
		Vector2 sizeDelta = m_cashTransform.sizeDelta;
		Vector3 pivot = m_cashTransform.pivot;
		// The pivot becomes an offset in local units; for example, sizeDelta (200,100) with pivot
		// (0.5,0.5) gives (100,50), so the center is (0,0), while pivot (0,0) gives a center of
		// (100,50).
		pivot = new Vector2 (sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
		Vector2 min = new Vector2 (sizeDelta.x * anchorMin.x - pivot.x, sizeDelta.y * anchorMin.y - pivot.y);
		Vector2 max = new Vector2 (sizeDelta.x * anchorMax.x - pivot.x, sizeDelta.y * anchorMax.y - pivot.y);
		
		Vector2 detCenter = sizeDelta * 0.5f;
		
		// The z values of center and size are kept, so only x and y follow the RectTransform.
		m_collider.center = new Vector3 (detCenter.x - pivot.x, detCenter.y - pivot.y, m_collider.center.z);
		m_collider.size = new Vector3 (sizeDelta.x, sizeDelta.y, m_collider.size.z);
	}
}
