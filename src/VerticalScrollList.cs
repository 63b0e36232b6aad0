/*
 * Scrolls a vertical list of UIScrollListItems that is seen through a separate camera carrying a
 * UIViewport. Awake registers OnTouch/OnSwipe with TouchCollision, and Start optionally calls
 * Initialize. Initialize fits the viewport camera, centres the viewport between its markers and
 * then calls Reflesh. Reflesh lines this object up with the viewport's top edge and, when the
 * lowest item reaches below the viewport, creates a SwipeListController limited to the overflow.
 * Update advances that controller and passes its progress to the scrollbar. Call Reflesh again
 * whenever the items change.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class VerticalScrollList : MonoBehaviour {

	[SerializeField]
	bool m_isStartInitialize = true;

	[SerializeField]
	Camera m_scrollCamera;

	[SerializeField]
	TouchCollision m_touchCollision;

	[SerializeField]
	ScrollBarCtrl m_scrollBar;

	[SerializeField]
	Transform m_swipeRoot;

	SwipeListController m_swipeListCtr;

	protected Transform m_cashTransform;

	UIViewport m_viewport;

	protected float m_maxSwipeLength;

	bool m_enabelTouchCollision = true;

	/// <summary>
	/// Subclasses can override this to change the value given to TouchCollision.Initialize in
	/// Awake.
	/// </summary>
	public virtual float DEFAULT_THRESHOLD {
		get { return 16f; }
	}

	public Camera ScrollCamera {
		get { return m_scrollCamera; }
	}

	public Transform swipeRoot {
		get { return m_swipeRoot; }
	}


	public Transform CashedTransform {
		get { return m_cashTransform; }
	}
	
	public UIViewport Viewport {
		get { return m_viewport; }
	}

	public float maxSwipeLength{
		get {return m_maxSwipeLength; }
	}

	public bool enabelTouchCollision{
		get { return m_enabelTouchCollision; }
		set { m_enabelTouchCollision = value; }
	}


	public bool IsActiveScrollBar{
		get { return m_scrollBar != null && m_scrollBar.gameObject.activeSelf; }
	}

    protected virtual void Awake() {
		m_cashTransform = transform;

		m_touchCollision.Initialize(gameObject, "OnTouch", "OnSwipe", DEFAULT_THRESHOLD);
    }

    protected virtual IEnumerator Start() {

		if(m_isStartInitialize){
			Initialize();
		}
		yield break;
    }

	protected virtual void Update() {
		//カメラをスクロールする
		if(m_swipeListCtr != null){
			m_swipeListCtr.Update();

			if(m_scrollBar != null){
				m_scrollBar.SetKnob(m_swipeListCtr.GetSwipeRange());
			}
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Initialize() {
		m_viewport = m_scrollCamera.GetComponent<UIViewport>();
		m_viewport.Setup(EL_Singleton<GameManager>.GetInstance().UICamera);
		Vector3 viewportPosition = m_viewport.CashTransform.localPosition;
		// This places the viewport at the midpoint of its markers while keeping its z. Example:
		// markers at (-200,300) and (200,-300) give (0,0).
		viewportPosition = m_viewport.TopLeft.localPosition +
			(m_viewport.BottomRight.localPosition - m_viewport.TopLeft.localPosition) * 0.5f;
		viewportPosition.z = m_viewport.CashTransform.localPosition.z;
		m_viewport.CashTransform.localPosition = viewportPosition;
		Reflesh();
	}

	/// <summary>
	/// リストの構成が変わった場合はこの関数を使用し更新
	/// </summary>
	public void Reflesh() {
		Reflesh(new List<UIScrollListItem>(m_swipeRoot.GetComponentsInChildren<UIScrollListItem>()));
	}

	/// <summary>
	/// リストの構成が変わった場合はこの関数を使用し更新
	/// </summary>
	/// <param name="itemList">ソートしてある配列</param>
	public void Reflesh(List<UIScrollListItem> itemList) {
		Vector3 viewportPosition = m_viewport.CashTransform.localPosition;
		if(itemList.Count > 0){
			// Sorting by bottom-edge world y in descending order puts the topmost item at index 0
			// and the lowest last. The caller's list is reordered in place.
			itemList.Sort(
				delegate(UIScrollListItem x, UIScrollListItem y) {
				if(x.BottomRightPosition.y > y.BottomRightPosition.y) {
					return -1;
				} else if(x.BottomRightPosition.y < y.BottomRightPosition.y) {
					return 1;
				}
				return 0;
			}
			);
			viewportPosition.y -= itemList[0].Offset.y;
		}
		// Half the viewport height moves the origin from the viewport centre up to its top edge,
		// adjusted by the first item's Offset.y.
		viewportPosition.y += m_viewport.Height * 0.5f;

		viewportPosition.z = m_cashTransform.localPosition.z;
		m_cashTransform.localPosition = viewportPosition;

		// スクロールバーに値を渡す
		if(m_scrollBar != null) {
			m_scrollBar.Initialize(-1);

			bool isActive = false;

			// スワイプのリミットを解除
			m_swipeListCtr = null;

			if(itemList.Count > 0) {
				Vector3 lastItemListBottom = m_scrollCamera.WorldToScreenPoint(m_viewport.BottomRight.position);
				UIScrollListItem item = itemList[itemList.Count - 1];
				Vector3 nextItemListBottom = m_scrollCamera.WorldToScreenPoint(item.BottomRightPosition);

				// This is compared in the scroll camera's screen space: the list overflows when
				// its last item's bottom lies below the viewport's bottom marker.
				isActive = lastItemListBottom.y > nextItemListBottom.y;
				if(isActive) {
					float maxSwipeLength = itemList[0].TopLeftPosition.y - (item.BottomRightPosition.y);
					// Example: items spanning 700 units in a 500-high viewport give a scroll limit
					// of 200.
					float length = maxSwipeLength - m_viewport.Height;
					m_swipeListCtr = new SwipeListController(m_swipeRoot.gameObject, 0.0f, length);
					
					m_maxSwipeLength = length;
				}
			}

			m_scrollBar.gameObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// スクロールする場合はfalse代入後かならずこの関数を呼び更新
	/// </summary>
	public void ResetScroll() {
		// Nothing is reset while the scrollbar is hidden.
		if(IsActiveScrollBar) {
			m_scrollBar.SetKnob(0);
			if(m_swipeListCtr != null){
				m_swipeListCtr.Reset();
			}
		}
	}

	void OnTouch(TouchCollision.TouchParam param) {
		if(!m_enabelTouchCollision){
			return;
		}

		if(m_viewport == null || m_viewport.CashTransform == null){
			return;
		}

		Vector3 pos = param.pos;
		pos.z = m_viewport.CashTransform.position.z;
		// The ray goes straight along +z from the touch position at the viewport's depth. It is
		// filtered by the scroll camera's culling mask, so only objects in that list can be hit.
		Ray ray = new Ray(pos, Vector3.forward);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 1000.0f, m_scrollCamera.cullingMask)) {
			GameObject obj = hit.collider.gameObject;
			if(obj != null) {
				EX2D_Button button = obj.GetComponent<EX2D_Button>();
				if(button != null) {
					button.OnPressed(hit.point);
					button.InvokeCallBack();
				}
			}
		}
	}

	void OnSwipe(TouchCollision.MoveParam param) {
		if(!m_enabelTouchCollision){
			return;
		}

		if(m_swipeListCtr != null){
			// Each swipe event passes its vertical move to the controller; with no controller (the
			// list fits), swipes are ignored.
			m_swipeListCtr.AddMoveSpeed(param.curMove.y);
		}
	}
	
	/// <summary>
	/// カメラのsetDepthのラッパー
	/// </summary>
	public void SetScrollCameraDepth(float depth) {
		m_scrollCamera.depth = depth;
	}

	/// <summary>
	/// カメラを有効・無効にする
	/// </summary>
	public void EnableScrollCamera(bool isActive) {
		m_scrollCamera.gameObject.SetActive(isActive);
	}
}
