/*
 * Describes a list item's rectangle as an offset from its transform to the top-left corner, plus a
 * size that extends right and down (y is negative). Layout code and VerticalScrollList read the
 * item's corners through these properties.
 */
using UnityEngine;

public class UIScrollListItem : MonoBehaviour {

	[SerializeField]
	Vector2 m_offset;

	[SerializeField]
	Vector2 m_size;

	Transform m_cashTransform;

	void Awake() {
		// The corner properties read this cached transform, so they need Awake to have run.
		m_cashTransform = transform;
	}

	public Vector2 Offset {
		get { return m_offset; }
		set { m_offset = value; }
	}

	public Vector2 Size {
		get { return m_size; }
		set { m_size = value; }
	}

	public Vector3 TopLeftPosition {
		get {
			Vector3 pos = m_cashTransform.position;
			pos.x += m_offset.x;
			pos.y += m_offset.y;
			return pos;
		}
	}

	public Vector3 BottomRightPosition {
		get {
			Vector3 pos = m_cashTransform.position;
			pos.x += m_offset.x + m_size.x;
			// Example: a position of (0,0), a zero offset and a size of (200,80) give a
			// bottom-right corner of (200,-80).
			pos.y += m_offset.y - m_size.y;
			return pos;
		}
	}
	public Vector3 BottomRightLocalPosition {
		get {
			Vector3 pos = m_cashTransform.localPosition;
			pos.x += m_offset.x + m_size.x;
			pos.y += m_offset.y - m_size.y;
			return pos;
		}
	}

	public Transform CashTransform {
		get { return m_cashTransform; }
	}
}
