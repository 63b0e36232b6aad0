/*
 * Makes a second camera render only a rectangle of the screen at the main UI camera's scale. The
 * rectangle is marked by two child transforms. Setup projects both markers through the UI camera
 * and converts them to a normalised viewport rect. It then scales this camera's orthographic size
 * by the rect's height and by m_orthographicSizeRate. Width and Height measure the same rectangle
 * from the markers' local positions.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UIViewport : MonoBehaviour {

	[SerializeField]
	Transform m_topLeft;

	[SerializeField]
	Transform m_bottomRight;

	Transform m_cashTransform;

	[SerializeField]
	float m_orthographicSizeRate = 1;

	void Awake() {
		m_cashTransform = transform;
	}

	/// <summary>
	/// トップレフトの参照
	/// </summary>
	public Transform TopLeft {
		get { return m_topLeft; }
	}

	/// <summary>
	/// ボトムライトの参照
	/// </summary>
	public Transform BottomRight {
		get { return m_bottomRight; }
	}

	/// <summary>
	/// viewportの幅を取得
	/// </summary>
	public float Width {
		get {
			if(m_topLeft == null || m_bottomRight == null) {
				return 0;
			}
			// The result is made positive only when the right marker has a negative x.
			float len = m_bottomRight.localPosition.x - m_topLeft.localPosition.x;
			if(m_bottomRight.localPosition.x < 0){
				len = Mathf.Abs(len);
            }
            return len;
		}
	}

	/// <summary>
	/// viewportの高さを取得
	/// </summary>
	public float Height {
		get {
			if(m_topLeft == null || m_bottomRight == null) {
				return 0;
			}
			float len = m_topLeft.localPosition.y -
				                             m_bottomRight.localPosition.y;
			// The result is made positive only when the top marker has a negative y.
			if(m_topLeft.localPosition.y < 0){
				len = Mathf.Abs(len);
			}
			return len;
		}
	}

	/// <summary>
	/// 自身のトランスフォーム参照
	/// </summary>
	public Transform CashTransform {
		get { return m_cashTransform; }
	}

	/// <summary>
	/// カメラの表示サイズの倍率
	/// </summary>
	public float OrthographicSizeRate{
		get { return m_orthographicSizeRate; }
		set { m_orthographicSizeRate = value; }
	}

	public void Setup(Camera uiMainCamera) {
		if(m_topLeft != null && m_bottomRight != null) {
			Vector3 topLeft = uiMainCamera.WorldToScreenPoint(m_topLeft.position);
			Vector3 bottomRight = uiMainCamera.WorldToScreenPoint(m_bottomRight.position);
			// Screen y grows upwards, so the bottom-right marker supplies the rect's lower edge.
			// Example: on a 960-high screen, markers at y 720 and 240 give y 0.25 and a height of
			// 0.5.
			Rect rect = new Rect(topLeft.x / Screen.width,
			                     bottomRight.y / Screen.height,
			                     (bottomRight.x - topLeft.x) / Screen.width,
			                     (topLeft.y - bottomRight.y) / Screen.height);
			camera.rect = rect;
			float srceenHeight = uiMainCamera.orthographicSize * rect.height;
			// Example: a UI size of 480 and a height of 0.5 give 240, then times the rate.
			camera.orthographicSize = srceenHeight * m_orthographicSizeRate;
		}
	}
}
