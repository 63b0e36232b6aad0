/*
 * Finds a locator pair and a sub-camera among this object's children, fits that camera's viewport
 * to the screen area between the locators, and cycles a row of display objects through that view.
 * Parse must run first, because it fills the locator, camera and display-object fields that every
 * other method reads. InitializeAutoScroll lays the objects out and starts a looping slide
 * coroutine. SwipeScroll interrupts that loop with a single slide and then restarts it. Only one
 * coroutine is tracked in m_currentCoroutine, and m_canScroll lets swipes through only while the
 * auto loop is waiting between slides.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AwardUISubCamera : MonoBehaviour {
    #region templates関連
    /// <summary>
    /// Times are in seconds; ART_IMAGE_WIDTH is the local-position distance each object travels in
    /// one slide.
    /// </summary>
    private const float WAIT_TIME = 3f, SCROLL_TIME = 0.3f, CHANGE_WAIT_TIME = 0.1f, ART_IMAGE_WIDTH = 410f;
    /// <summary>
    /// Child names are matched with Contains, so a substring is enough, and a later matching
    /// sibling overwrites an earlier one.
    /// </summary>
    private readonly string LOCATOR_ROOT = "LOCATOR", LOCATOR_LEFT_BOT = "LB", LOCATOR_RIGHT_TOP = "RT",
                            OTHERS = "OTHER_DISPLAY", CAMERA = "Camera", DIPLAY_OBJECT_ROOT = "OBJECT";
    private Camera m_cam;

    public Transform LocatorParent { get { return m_locatorParent; } }
    private Transform m_locatorParent;
    private GameObject m_locator_lb, m_locator_rt, m_displayObjectRoot;
    /// <summary> スロットコンテンツの画像 </summary>
    private List<GameObject> m_displayObjects = new List<GameObject>();
    public List<GameObject> DisplayObjects { get { return m_displayObjects; } }
    /// <summary>
    /// m_currentViewIndex is the object currently shown at the zero position; m_currentActiveCount
    /// is how many objects take part in the rotation.
    /// </summary>
    private int m_currentViewIndex = 0, m_currentActiveCount = 1;
    Coroutine m_currentCoroutine;

    /// <summary>
    /// テンプレート解析
    /// </summary>
    public bool Parse() {
        // Returns false only when there are no children at all; if children exist but none match,
        // it still returns true with the fields left null, and the later steps quietly skip.
        if(transform.childCount < 1) {
            return false;
        }
        GameObject other = null;
        foreach(Transform tr in this.transform){
            if(tr.name.Contains(LOCATOR_ROOT)) {
                m_locatorParent = tr;
            } else if(tr.name.Contains(OTHERS)) {
                other = tr.gameObject; 
            }
        }
        ParseLocator();
        ParseOthers(other);
        InitializeCameraSettings();
        return true;
    }

    private bool m_canScroll = false;

    private void ParseLocator() {
        if(LocatorParent == null) {
            return;
        }
        foreach(Transform tr in LocatorParent) {
            if(tr.name.Contains(LOCATOR_LEFT_BOT)) {
                m_locator_lb = tr.gameObject;
            } else if(tr.name.Contains(LOCATOR_RIGHT_TOP)) {
                m_locator_rt = tr.gameObject;
            }
        }
    }
    /// <summary>
    /// Each call appends children to m_displayObjects, so running Parse twice lists the same
    /// objects twice.
    /// </summary>
    private void ParseOthers(GameObject _root) {
        if(_root == null) {
            return;
        }
        foreach(Transform tr in _root.transform) {
            if(tr.name.Contains(CAMERA)) {
                m_cam = tr.gameObject.GetComponent<Camera>();
            } else if(tr.name.Contains(DIPLAY_OBJECT_ROOT)) {
                m_displayObjectRoot = tr.gameObject;
            }
        }
        // テクスチャ部分を取得
        if(m_displayObjectRoot != null) {
            foreach(Transform tr in m_displayObjectRoot.transform) {
                m_displayObjects.Add(tr.gameObject);
            }
        }
    }

    /// <summary>
    /// The locator corners are converted into the UI camera's 0–1 viewport space, so the sub-camera
    /// draws exactly into that rectangle. The orthographic size is scaled by the same height
    /// fraction to keep world units per pixel equal. For example, lb.y 0.2 and rt.y 0.7 give a
    /// height of 0.5, so a UI size of 5 becomes 2.5.
    /// </summary>
    private void InitializeCameraSettings() {
        if(m_locator_lb == null || m_locator_rt == null || m_cam == null) {
            return;
        }
        Camera UICamera = GameManager.GetInstance().UICamera;

        Vector3 rt = UICamera.WorldToViewportPoint(m_locator_rt.transform.position);
        Vector3 lb = UICamera.WorldToViewportPoint(m_locator_lb.transform.position);
        float height = rt.y - lb.y;
        float width = rt.x - lb.x;
        m_cam.rect = new Rect(lb.x, lb.y, width, height);
        m_cam.orthographicSize = UICamera.orthographicSize * height;
    }

    public void InitializeAutoScroll(int activeCount) {
        m_currentActiveCount = activeCount;
        m_currentViewIndex = 0;
        if(DisplayObjects != null) {
            for(int i=0;i<DisplayObjects.Count;i++) {
                // Objects at an index at or beyond activeCount are hidden. Each object is then
                // placed ART_IMAGE_WIDTH further right, so index 2 sits at x = 820.
                if(activeCount <= i) {
                    DisplayObjects[i].SetActive(false);
                } else {
                    DisplayObjects[i].SetActive(true);
                }
                DisplayObjects[i].transform.localPosition = Vector3.right * (ART_IMAGE_WIDTH * i);
            }
        }

        if(m_currentCoroutine != null) {
            StopCoroutine(m_currentCoroutine);
        }
        // With one active object no coroutine starts, so that object stays still and swipes do
        // nothing.
        if(m_currentActiveCount > 1) {
            IEnumerator autoScroll = AutoScrollArtImage();
            m_currentCoroutine = StartCoroutine(autoScroll);
        }
    }

    public void SwipeScroll(bool isSwipeReverse, Vector3 _velocity) {
        if(!m_canScroll) {
            return;
        }
        if(m_currentCoroutine != null) {
            StopCoroutine(m_currentCoroutine);
        }
        if(m_currentActiveCount > 1) {
            IEnumerator autoScroll = SwipeScrollArtImage(isSwipeReverse, _velocity);
            m_currentCoroutine = StartCoroutine(autoScroll);
        }
    }

    public void DisableCamera() {
        SwitchCameraEnable(false);
    }

    public void EnableCamera() {
        SwitchCameraEnable(true);
    }

    private void SwitchCameraEnable(bool _enable) {
        if(m_cam == null) {
            return;
        }
        m_cam.enabled = _enable;
    }

    /// <summary>
    /// Each cycle waits three seconds with swipes allowed, slides the current object left by a full
    /// width, pauses, then brings the next object in from the right. Slides use unscaled time, but
    /// the waits use scaled time. The index wraps, so with a count of 3 it goes 2 to 0.
    /// </summary>
    private IEnumerator AutoScrollArtImage() {
        while(true) {
            m_canScroll = true;
            // 自動演出3秒
            yield return new WaitForSeconds(WAIT_TIME);
            m_canScroll = false;
            // 自動スクロール
            Transform tr = m_displayObjects[m_currentViewIndex].transform;
            for(float t = 0 ; t < SCROLL_TIME ; t += Time.unscaledDeltaTime) {
                tr.localPosition = Vector3.left * (ART_IMAGE_WIDTH * t / SCROLL_TIME);
                yield return null;
            }
            // The frame loop stops just short of SCROLL_TIME, so the end position is set exactly
            // here.
            tr.localPosition = Vector3.left * ART_IMAGE_WIDTH;
            yield return new WaitForSeconds(CHANGE_WAIT_TIME);
            m_currentViewIndex = (m_currentViewIndex + 1) % m_currentActiveCount;
            tr = m_displayObjects[m_currentViewIndex].transform;
            tr.localPosition = Vector3.right * ART_IMAGE_WIDTH;
            for(float t = 0 ; t < SCROLL_TIME ; t += Time.unscaledDeltaTime) {
                tr.localPosition = Vector3.right * (ART_IMAGE_WIDTH * (1f - t / SCROLL_TIME));
                yield return null;
            }
            tr.localPosition = Vector3.zero;
        }
    }

    private IEnumerator SwipeScrollArtImage(bool isSwipeReverse, Vector3 _velocity) {
        m_canScroll = false;
        Vector3 slideDirection = isSwipeReverse ? Vector3.right : Vector3.left;
        // The slide takes half the time needed to cross the width at the swipe's x speed, capped
        // at SCROLL_TIME. A speed of 2050 gives 0.1 s; a speed of zero divides to Infinity and
        // falls to the cap.
        float scrollTime = Mathf.Abs(ART_IMAGE_WIDTH / _velocity.x) / 2f;
        scrollTime = (scrollTime > SCROLL_TIME) ? SCROLL_TIME : scrollTime;
        // もとの画像をスワイプ方向へ
        Transform tr = m_displayObjects[m_currentViewIndex].transform;
        for(float t = 0 ; t < scrollTime ; t += Time.unscaledDeltaTime) {
            tr.localPosition = slideDirection * (ART_IMAGE_WIDTH * t / scrollTime);
            yield return null;
        }
        tr.localPosition = slideDirection * ART_IMAGE_WIDTH;
        yield return new WaitForSeconds(CHANGE_WAIT_TIME);
        // C# % keeps the sign, so stepping back from 0 gives -1, which the next check turns into
        // the last index (2 when the count is 3).
        m_currentViewIndex = isSwipeReverse ? (m_currentViewIndex - 1) % m_currentActiveCount : (m_currentViewIndex + 1) % m_currentActiveCount;
        if(m_currentViewIndex < 0) {
            m_currentViewIndex = m_currentActiveCount - 1;
        }
        tr = m_displayObjects[m_currentViewIndex].transform;
        for(float t = 0 ; t < scrollTime ; t += Time.unscaledDeltaTime) {
            // The incoming object starts one width on the side opposite the slide direction and
            // moves to zero.
            tr.localPosition = slideDirection * (ART_IMAGE_WIDTH * (t / scrollTime - 1f));
            yield return null;
        }
        tr.localPosition = Vector3.zero;
        // 自動演出のコルチーンを始まらせる
        m_canScroll = true;
        if(m_currentCoroutine != null) {
            StopCoroutine(m_currentCoroutine);
        }
        // Restarting the auto loop begins a fresh three-second wait after each swipe.
        if(m_currentActiveCount > 1) {
            IEnumerator newIenumerator = AutoScrollArtImage();
            m_currentCoroutine = StartCoroutine(newIenumerator);
        }
    }

    /// <summary>
    /// Returns the locator rectangle's size in the parent's local units, each local position
    /// multiplied by that locator's own scale. Both locators must already have been found by Parse.
    /// </summary>
    public Vector2 GetScreenSize() {
        Vector3 rtScale = m_locator_rt.transform.localScale;
        Vector3 rtLocalPos = m_locator_rt.transform.localPosition;
        Vector3 lbScale = m_locator_lb.transform.localScale;
        Vector3 lbLocalPos = m_locator_lb.transform.localPosition;
        return new Vector2(rtLocalPos.x * rtScale.x - lbLocalPos.x * lbScale.x
                , rtLocalPos.y * rtScale.y - lbLocalPos.y * lbScale.y);
    }
    #endregion
}
