/*
 * Shows a looping carousel of VoteEntryInfo objects inside a holder, keeping only the current
 * entry and its two wrap-around neighbours active. Initialize must run first: it stores the list,
 * records the holder's start position and picks a random starting entry. Swipes slide the holder
 * 600 units with iTween. OnCompleteMove then snaps the holder back and re-lays the entries around
 * the new index. A shared m_isMoving flag makes touches and swipes wait while a slide or the entry
 * animation is playing.
 */
using System.Collections.Generic;
using UnityEngine;

public class VoteEntryInfoSelector : MonoBehaviour
{
    [SerializeField] private GameObject m_arrowR;
    [SerializeField] private GameObject m_arrowL;
    [SerializeField] private GameObject m_mainHolder;

    private List<VoteEntryInfo> m_voteEntryInfoList;
    /// <summary>
    /// Captured in Initialize so that OnCompleteMove can snap the holder back after each 600-unit
    /// slide.
    /// </summary>
    private Vector3 m_rootPosition;

    private int m_itemMax;
    private int m_nowIndex;

    /// <summary>
    /// Set by a slide or by RequestEntryAnimation, and cleared by their completion callbacks.
    /// </summary>
    private bool m_isMoving;

    public Transform MainHolderTrans
    {
        get
        {
            return m_mainHolder.transform;
        }
    }

    public bool IsMoving
    {
        get
        {
            return m_isMoving;
        }
    }

    public void Initialize(List<VoteEntryInfo> voteEntryInfoList)
    {
        this.m_voteEntryInfoList = voteEntryInfoList;
        m_itemMax = m_voteEntryInfoList.Count;
        m_nowIndex = 0;
        m_rootPosition = MainHolderTrans.localPosition;
        foreach(VoteEntryInfo entryInfo in voteEntryInfoList)
        {
            entryInfo.gameObject.SetActive(false);
        }

        // The int overload of Random.Range excludes its upper bound, so with 4 entries the start
        // index is 0 to 3.
        m_nowIndex = Random.Range(0, m_itemMax);
        m_nowIndex = Mathf.Clamp(m_nowIndex, 0, m_itemMax - 1);
        UpdateItems();
    }

    public void RequestEntryAnimation(float delay)
    {
        // The flag stays true until StartCharaIn calls back, which blocks swipes and taps during
        // the entry animation.
        this.m_isMoving = true;
        VoteEntryInfo current = m_voteEntryInfoList[m_nowIndex];
        current.StartCharaIn(0.2f, delay, () => { this.m_isMoving = false;});
    }

    private void OnTouch(TouchCollision.TouchParam param)
    {
        if (IsMoving) { return; }
        // Casts from the touch position along +Z for 1000 units and fires the button callback on
        // every hit whose object name contains "IconRoot".
        Ray ray = new Ray(param.pos, Vector3.forward);
        RaycastHit[] hitList = Physics.RaycastAll(ray, 1000f);
        
        foreach (RaycastHit hit in hitList)
        {
            GameObject go = hit.collider.gameObject;
            if (go.name.Contains("IconRoot"))
            {
                EX2D_Button button = go.GetComponent<EX2D_Button>();
                button.InvokeCallBack();
            }
        }
    }

    private void OnSwipe(TouchCollision.MoveParam param)
    {
        // A positive total X runs OnLHit and a negative one runs OnRHit; zero movement does
        // nothing.
        if(param.totalMove.x > 0)
        {
            OnLHit();
        }
        else if (param.totalMove.x < 0)
        {
            OnRHit();
        }
    }

    private void OnLHit()
    {
        if (IsMoving) { return; }
        // The neighbours must already sit at ±600, so sliding the holder +600 brings the previous
        // entry to the centre.
        UpdateItems();
        iTween.MoveAdd(
            m_mainHolder.gameObject,
            iTween.Hash (
                "x", 600f,
                "time", 0.3f,
                "easetype", iTween.EaseType.linear,
                "oncompletetarget", this.gameObject,
                "oncomplete", "OnCompleteMove"));
        m_isMoving = true;
        // The index goes negative here when it was 0; UpdateItems in OnCompleteMove wraps it, for
        // example -1 becomes 2 with 3 entries.
        m_nowIndex--;
    }

    private void OnRHit()
    {
        if (IsMoving) { return; }
        UpdateItems();
        iTween.MoveAdd(
            m_mainHolder.gameObject,
            iTween.Hash (
                "x", -600f,
                "time", 0.3f,
                "easetype", iTween.EaseType.linear,
                "oncompletetarget", this.gameObject,
                "oncomplete", "OnCompleteMove"));
        m_isMoving = true;
        m_nowIndex++;
    }

    private void OnCompleteMove()
    {
        // Resetting the holder together with the new index keeps the new current entry at x 0, so
        // the snap back is not visible.
        MainHolderTrans.localPosition = m_rootPosition;
        UpdateItems();
        m_isMoving = false;
    }

    private void UpdateItems()
    {
        foreach(VoteEntryInfo item in m_voteEntryInfoList)
        {
            item.gameObject.SetActive(false);
        }

        // Wraps the index and its neighbours around the list. With 3 entries and index 2, prev is
        // 1 and next is 0.
        if (m_nowIndex < 0) { m_nowIndex = m_itemMax - 1; }
        if (m_nowIndex >= m_itemMax) { m_nowIndex = 0; }
        int prevIndex = m_nowIndex - 1;
        if( prevIndex < 0) { prevIndex = m_itemMax - 1;}
        int nextIndex = m_nowIndex + 1;
        if(nextIndex >= m_itemMax) { nextIndex = 0; }

        VoteEntryInfo entryInfo = m_voteEntryInfoList[prevIndex];
        Vector3 pos = entryInfo.transform.localPosition;
        pos.x = -600f;
        entryInfo.transform.localPosition = pos;
        entryInfo.gameObject.SetActive(true);

        entryInfo = m_voteEntryInfoList[m_nowIndex];
        pos = entryInfo.transform.localPosition;
        pos.x = 0f;
        entryInfo.transform.localPosition = pos;
        entryInfo.gameObject.SetActive(true);

        entryInfo = m_voteEntryInfoList[nextIndex];
        pos = entryInfo.transform.localPosition;
        pos.x = 600f;
        entryInfo.transform.localPosition = pos;
        entryInfo.gameObject.SetActive(true);
    }

    public void PlayFirstViewVoice()
    {
        // 最初にバナーが流れるので、ボイスはバナー側に任せる。
    }
}
