/*
 * Drives a vertically swiped list of raid boss entries that is drawn by its own camera. Initialize
 * works out the scroll range from the item count and builds a SwipeListController, which Update
 * then steps every frame. Swipe moves reported by TouchCollision add speed to that controller.
 * AdjustCamera fits the scroll camera's viewport between two pivot transforms as the UI camera
 * sees them. Taps are raycast into the scene and trigger any EX2D_Button they hit. Until
 * Initialize runs, swipes do nothing.
 */
using UnityEngine;

public class RaidBossScrollView : MonoBehaviour
{
    public const float SCROLLBAR_ENABLE_COUNT = 8;
    public const float ITEM_HEIGHT = 85.0f;

    [SerializeField]
    private Transform   m_pivotTop = null;

    [SerializeField]
    private Transform   m_pivotBottom = null;

    [SerializeField]
    private TouchCollision  m_touchCollision = null;

    [SerializeField]
    private Transform   m_swipeRoot = null;


    private Camera          m_ScrollViewCamera = null;
    private SwipeListController m_swipeListCtr = null;
    private Camera          m_baseCamera = null;
    private Vector3         m_cameraBasePos = Vector3.zero;

    private void Start()
    {
        // The handlers are passed by name, so these strings must keep matching OnTouch and OnSwipe
        // below.
        m_touchCollision.Initialize(this.gameObject, "OnTouch", "OnSwipe", 0.0f);
    }

    private void Update()
    {
        // This stays null until Initialize has run.
        if (m_swipeListCtr != null)
        {
            m_swipeListCtr.Update();
        }
    }

    public void Initialize(int bossItemCount, Camera scrollViewCamera)
    {
        // The first 8 items need no scrolling. Every two extra items add one ITEM_HEIGHT, rounded
        // up: 13 items gives 13-8=5, ceil(2.5)=3, and 3*85=255. With 8 or fewer items the range is
        // 0.
        float scrollEndY = (float)bossItemCount - SCROLLBAR_ENABLE_COUNT;
        float scrollStartY = 0.0f;
        if (scrollEndY > 0)
        {
            scrollEndY = Mathf.Ceil(scrollEndY / 2.0f) * ITEM_HEIGHT;
        }
        else
        {
            scrollEndY = 0.0f;
        }

        m_swipeListCtr = new SwipeListController(m_swipeRoot.gameObject, scrollStartY, scrollEndY);

        m_ScrollViewCamera = scrollViewCamera;
        AdjustCamera();
    }

    public void AdjustCamera()
    {
        if (m_ScrollViewCamera != null)
        {
            Camera mainCamera = EL_Singleton<GameManager>.GetInstance().UICamera;
            // The pivots become UI-camera viewport fractions (0..1), so the scroll camera only
            // draws the band between them.
            Vector3 topPos = mainCamera.WorldToViewportPoint(m_pivotTop.position);
            Vector3 bottomPos = mainCamera.WorldToViewportPoint(m_pivotBottom.position);

            float viewportY = bottomPos.y;  
            float viewportH = topPos.y - viewportY;               
            Rect viewportRect = new Rect(0.0f, viewportY, 1.0f, viewportH);

            m_ScrollViewCamera.rect = viewportRect;
            // Scaling the orthographic size by the band's height fraction keeps world units per
            // pixel equal to the UI camera's, so items are not stretched.
            m_ScrollViewCamera.orthographicSize = mainCamera.orthographicSize * viewportH;

            // The base position is captured once per camera, so repeated AdjustCamera calls don't
            // stack the -120 offset.
            if (m_baseCamera != m_ScrollViewCamera)
            {
                m_baseCamera = m_ScrollViewCamera;
                m_cameraBasePos = m_ScrollViewCamera.transform.localPosition;
            }
            Vector3 cameraPos = m_cameraBasePos;
            cameraPos.y = cameraPos.y - 120;
            m_ScrollViewCamera.transform.localPosition = cameraPos;
        }
    }

    private void OnTouch(TouchCollision.TouchParam param)
    {
        // The ray runs along +Z from the touch position and is limited to 1000 units and the given
        // layer mask.
        Ray ray = new Ray(param.pos, Vector3.forward);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 1000.0f, 33554432))
        {
            GameObject hitObj = hit.collider.gameObject;
            if (hitObj != null)
            {
                EX2D_Button exBt = hitObj.GetComponent<EX2D_Button>();
                if (exBt != null)
                {
                    exBt.OnPressed(hit.point);
                    exBt.InvokeCallBack();
                }
            }
        }
    }

    private void OnSwipe(TouchCollision.MoveParam param)
    {
        SwipeListController swipeCtr = m_swipeListCtr;
        if (swipeCtr != null)
        {
            // Only the vertical part of the move feeds the list.
            swipeCtr.AddMoveSpeed(param.curMove.y);
        }
    }
}
