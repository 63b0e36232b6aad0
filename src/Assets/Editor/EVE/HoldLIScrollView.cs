/*
 * Shows LCL entries in a vertical scrolling list drawn by a second camera whose viewport covers
 * only the band between two pivots. Initialize sets scroll limits from the entry count, fits that
 * camera to the UI camera, then creates one entry per data item. Touches are raycast onto layer 25
 * to press buttons, and swipes feed vertical movement to the swipe controller, which Update
 * advances each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class HoldLIScrollView : MonoBehaviour
{
    public const int SCROLLBAR_ENABLE_COUNT = 2;
    public const float DEFAULT_SCROLLCAMERA_DEPTH = 1f;
    public const float ITEM_HEIGHT = 237;

    [SerializeField] private Transform m_pivotTop;
    [SerializeField] private Transform m_pivotBottom;
    [SerializeField] private Camera m_scrollCamera;
    [SerializeField] private TouchCollision m_touchCollision;
    [SerializeField] private Transform m_swipeRoot;

    private SwipeListController m_swipeListCtr;
    private List<LCLItem> m_LCLItems = new List<LCLItem>();

    void Start()
    {
        m_touchCollision.Initialize(gameObject, "OnTouch", "OnSwipe", 0f);
    }

    /// <summary>
    /// Does nothing until Initialize has created the swipe controller.
    /// </summary>
    void Update()
    {
        if (m_swipeListCtr != null)
        {
            m_swipeListCtr.Update();
        }
    }

    public void Initialize(List<EVELCLItemData> EVELCLItemDatalist)
    {
        // スクロール範囲の設定
        int slotcnt = EVELCLItemDatalist.Count - SCROLLBAR_ENABLE_COUNT;
        const float scroll_min_pos = 20f;
        // Up to two entries fit without scrolling; for example five entries give 3 * 237 - 20 =
        // 691, while two or fewer give 0.
        float scroll_max_pos = slotcnt <= 0 ? 0 : (slotcnt * ITEM_HEIGHT - 20f);
        m_swipeListCtr = new SwipeListController(m_swipeRoot.gameObject, scroll_min_pos, scroll_max_pos);

        // カメラskビューポートの設定（UIを基準にビューポートを上部カットした状態にしたい）
        Camera uiCamera = EL_Singleton<GameManager>.GetInstance().UICamera;
        // Both pivots are converted to UI viewport coordinates so the scroll camera's rect can
        // start at the bottom pivot and span up to the top pivot.
        Vector3 sclPos = uiCamera.WorldToViewportPoint(m_pivotTop.position);
        Vector3 ctlPos = uiCamera.WorldToViewportPoint(m_pivotBottom.position);
        float sucO = ctlPos.y;
        float SPO = sclPos.y - sucO;
        Rect rect = new Rect(0f, sucO, 1f, SPO);
        m_scrollCamera.rect = rect;
        // The orthographic size is scaled by the same viewport fraction, so one world unit covers
        // the same screen height as in the UI camera.
        m_scrollCamera.orthographicSize = uiCamera.orthographicSize * SPO;

        for (int i = 0; i < EVELCLItemDatalist.Count; i++)
        {
            GameObject item = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Event/EVE/LCLItem"));
            item.transform.parent = m_swipeRoot.transform;
            item.transform.localScale = Vector3.one;
            // Entries are spaced by ITEM_HEIGHT, starting at y = 118.5; for example the second
            // entry sits at -118.5.
            item.transform.localPosition = new Vector3(0f, 118.5f + i * -237f, -1f);
            LCLItem LCLitem = item.GetComponent<LCLItem>();
            LCLitem.Initialize(EVELCLItemDatalist[i]);
            m_LCLItems.Add(LCLitem);
        }
    }

    private void OnTouch(TouchCollision.TouchParam param)
    {
        Ray ray = new Ray(param.pos, Vector3.forward);
        RaycastHit hitInfo;

        // The ray starts at the touch position and points along +z, reaching up to 1000 units and
        // hitting only colliders on layer 25.
        if (Physics.Raycast(ray, out hitInfo, 1000f, 1 << 25))
        {
            GameObject go = hitInfo.collider.gameObject;
            if (go != null)
            {
                EX2D_Button btn = go.GetComponent<EX2D_Button>();
                if (btn != null)
                {
                    btn.OnPressed(hitInfo.point);
                    btn.InvokeCallBack();
                }
            }
        }
    }

    private void OnSwipe(TouchCollision.MoveParam param)
    {
        var ctr = m_swipeListCtr;
        // Only the vertical part of the swipe is used, and it is dropped when Initialize has not
        // yet run.
        if (ctr != null) ctr.AddMoveSpeed(param.curMove.y);
    }
}
