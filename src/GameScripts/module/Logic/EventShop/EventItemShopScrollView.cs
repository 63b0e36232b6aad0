/*
 * A vertically swiped shop item list: Initialize sizes the swipe range from the item count, builds
 * the swipe controller and fits a separate camera to the screen strip between the top and bottom
 * pivots. Each frame Update advances that controller and mirrors its range onto the scrollbar
 * knob. TouchCollision, set up in Start, routes taps to buttons hit by a raycast and vertical
 * drags to the controller, both ignored while touch is disabled. Swiping and scrollbar updates do
 * nothing until Initialize has created the controller.
 */
using UnityEngine;

public class EventItemShopScrollView : MonoBehaviour
{
	public const float SCROLLBAR_ENABLE_COUNT = 4.0f;
	public const float ITEM_HEIGHT = 105f;
	
	[SerializeField]
	private Transform m_pivotTop = null;
	[SerializeField]
	private Transform m_pivotBottom = null;
	[SerializeField]
	private TouchCollision m_touchCollision = null;
	[SerializeField]
	private Transform m_swipeRoot = null;
	[SerializeField]
	private ScrollBarCtrl m_scrollBar = null;
	
	private Camera m_ScrollViewCamera = null;
	private SwipeListController m_swipeListCtr = null;
	private bool m_IsTouchEnable = true;
	private bool m_IsFirst = true;	// ViewPortが決まって座標が正しくなるのが１フレーム目のUpdateなのでStartで使用しても座標が狂っている

	
	void Start()
	{
		// The private handlers OnTouch and OnSwipe are handed over by name as strings, not as
		// delegates.
		m_touchCollision.Initialize( gameObject, "OnTouch", "OnSwipe", 0.0f );
	}
	
	void Update()
	{
		if ( m_swipeListCtr != null )
		{
			m_swipeListCtr.Update();

			if ( m_scrollBar != null )
			{
				// The knob is updated every frame, so it also tracks any motion the controller
				// applies after a swipe.
				m_scrollBar.SetKnob( m_swipeListCtr.GetSwipeRange() );
			}
		}
	}
	
	public void Initialize( int itemCount, Camera scrollViewCamera )
	{
		// The scrollbar is shown only above four items: with 4 items it stays hidden, and with 5
		// it is shown.
		bool isScrollEnable = itemCount > SCROLLBAR_ENABLE_COUNT;
		m_scrollBar.Initialize( -1.0f );
		m_scrollBar.gameObject.SetActive( isScrollEnable );
		
		float scrollMax = itemCount - SCROLLBAR_ENABLE_COUNT;	// ４つ以上でスクロールバー表示  表示限界が４以下は表示限界まで飛ぶ（メインロビーパーソナルショップと同じ）
		float scrollMin = 0f;
		// With 6 items scrollMax is 2, so the list can travel 2 × 105 = 210 units; with 3 items
		// scrollMax is -1 and is clamped to 0, so the list cannot scroll.
		float topMaxPos = scrollMax > 0 ? scrollMax * ITEM_HEIGHT : 0;
		m_swipeListCtr = new SwipeListController( m_swipeRoot.gameObject, scrollMin, topMaxPos );	// 開始位置は0固定
		
		m_ScrollViewCamera = scrollViewCamera;
		AdjustCamera();
	}
	
	public void AdjustCamera()
	{
		if ( m_ScrollViewCamera != null )
		{
			Camera uiCamera = EL_Singleton<GameManager>.GetInstance().UICamera;
			
			//まずはスクロールビュー部分の上下端のワールド座標をビューポート座標に変換
			Vector3 viewportPosTop = uiCamera.WorldToViewportPoint(m_pivotTop.position);
			Vector3 viewportPosBottom= uiCamera.WorldToViewportPoint(m_pivotBottom.position);
			
			//下端の座標が画面下部からどれくらいの割合の位置にあるかを求める
			float viewportY = viewportPosBottom.y;
			
			//スクロールビューの縦領域の長さが画面の高さに対してどのくらいかをビューポート座標の計算で求める
			float height = viewportPosTop.y - viewportY;
			
			//スクロールビュー用カメラに上のビューポートを合わせる
			Rect viewport = new Rect(0, viewportY, 1f, height);
			// The viewport spans the full screen width and starts at the bottom pivot's height.
			m_ScrollViewCamera.rect = viewport;
			
			//最後にカメラのOrthographicSizeを求める。
			m_ScrollViewCamera.orthographicSize = (uiCamera.orthographicSize * viewport.height);	// UI_XSは1/3（75）なのに対し、UI_XLは6（960）固定なので60への丸め込みは考慮しなくていい
			
			// The 110-unit downward shift is applied only on the first call, so calling
			// AdjustCamera again refits the viewport without moving the camera further.
			if(m_IsFirst)
			{
				m_IsFirst = false;
				Vector3 position = m_ScrollViewCamera.transform.localPosition;
				position.y = position.y - 110f;
				m_ScrollViewCamera.transform.localPosition = position;
			}
		}
	}
	
	public void SetTouchEnable( bool isEnable )
	{
		m_IsTouchEnable = isEnable;
	}
	
	private void OnTouch(TouchCollision.TouchParam param) 
	{
		if ( m_IsTouchEnable == false )
		{
			return;
		}
		
		Ray ray = new Ray(param.pos, Vector3.forward);
		RaycastHit hitInfo;
		// The ray starts at the touch position and runs 1000 units along +Z, hitting only
		// colliders on layer 25.
		if (Physics.Raycast(ray, out hitInfo, 1000, 1 << 25))	// Purchaseボタンはレイヤーをずらしてるらしい
		{
			GameObject hitObj = hitInfo.collider.gameObject;
			if (hitObj != null)
			{
				var button = hitObj.GetComponent<EX2D_Button>();
				if (button != null)
				{
					// ボタンは押下＆判定
					button.OnPressed(hitInfo.point);
					// The button is pressed and its callback fired directly from here, at the
					// ray's hit point.
					button.InvokeCallBack();
				}
			}
		}
	}
	
	private void OnSwipe(TouchCollision.MoveParam param) 
	{
		if ( m_IsTouchEnable == false )
		{
			return;
		}
		
		SwipeListController openController = m_swipeListCtr;
		if (openController != null)
		{
			// Only the vertical part of the drag reaches the list; horizontal movement is dropped.
			openController.AddMoveSpeed(param.curMove.y);
		}
	}
}
