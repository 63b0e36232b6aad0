/*
 * A button for one character in a trace-character quiz that tells a tap from a drag. A press
 * starts the CheckDrag coroutine: holding longer than TIME_TO_DRAG without leaving the button, or
 * moving more than 30 units on either axis, asks the press handler whether a drag may begin. While
 * dragging, moves go to the drag handler and the release goes to the release handler; otherwise
 * the release counts as a tap. Init must run before any input, because it sets the handlers these
 * paths call, and Reset and OnTraceChara switch the selected border and marker.
 */
using System.Collections;
using UnityEngine;

public class TraceCharaButton : MonoBehaviour
{
    [SerializeField]
    SysFontText m_Text;
    [SerializeField]
    private EX2D_Button m_button;
    [SerializeField]
    private exSpriteBorder m_buttonBorder;
    [SerializeField]
    private exSprite m_buttonBorderFix;
    [SerializeField]
    private GameObject m_marker;

    /// <summary>
    /// Seconds of unscaled time a press must be held before it turns into a drag.
    /// </summary>
    private const float TIME_TO_DRAG = 0.4f;
    /// <summary>
    /// Distance from the press point on either axis that starts a drag at once.
    /// </summary>
    private const float FORCE_DRAG_RANGE_X = 30f;
    private const float FORCE_DRAG_RANGE_Y = 30f;

    private bool IsDragging { get; set;}
    private bool m_isPress = false;
    private bool m_didOut = false;
    private Vector3 m_startPos = Vector3.zero;
    private Vector3 m_currentPos = Vector3.zero;
    private Coroutine m_checkDragCoroutine = null;
    private bool isCorrectChara = false;
    public bool IsCorrectChara
    {
        get { return isCorrectChara; }
    }

    private bool isSelected = false;
    public bool IsSelected
    {
        get { return isSelected; }
    }

    private int id;
    public int Id { 
        get { return id;}
    }

    private int stringIndex;
    public int StringIndex { 
        get { return stringIndex; }
    }

    //parameter
    Quiz.TraceChara.OnCharaTraceStart OnPressHandler;
    Quiz.TraceChara.OnCharaTrace OnDragHandler;
    Quiz.TraceChara.OnCharaTap OnTapHandler;
    Quiz.TraceChara.OnCharaRelease OnReleaseHandler;

    public void Init(
        char ch, bool isCorrect, int i, int strIdx, 
        Quiz.TraceChara.OnCharaTraceStart pressHandler, 
        Quiz.TraceChara.OnCharaTrace dragHandler, 
        Quiz.TraceChara.OnCharaTap tapHandler, 
        Quiz.TraceChara.OnCharaRelease releaseHandler)
    {
        // Holds a single character, which GetText reads back as the first character.
        m_Text.Text = ch + "";

        isCorrectChara = isCorrect;
        id = i;
        stringIndex = strIdx;
        isSelected = false;

        m_buttonBorder.gameObject.SetActive(true);
        // Only the correct answer's first character (string index 0) shows the marker and fixed
        // border from the start.
        if (isCorrectChara && stringIndex == 0)
        {
            m_marker.SetActive(true);
            m_buttonBorderFix.gameObject.SetActive(true);
        }
        else
        {
            m_marker.SetActive(false);
            m_buttonBorderFix.gameObject.SetActive(false);
        }

        // EventHandler
        OnPressHandler = pressHandler;
        OnDragHandler = dragHandler;
        OnReleaseHandler = releaseHandler;
        OnTapHandler = tapHandler;
    }

    public char GetText()
    {
        return m_Text.Text[0];
    }

    public void Restart()
    {
        EnableTap();
    }

    /// <summary>
    /// Ignored once selected, so a button is marked at most once until Reset.
    /// </summary>
    public void OnTraceChara(bool playScaleAnime = true)
    {
        if (isSelected)
        {
            return;
        }

        m_buttonBorderFix.gameObject.SetActive(true);
        isSelected = true;

        if (playScaleAnime)
        {
            // Grows to 1.1 over 0.1 s, then ScaleFix receives this object and shrinks it to 0.9
            // over another 0.1 s.
            iTween.ScaleTo(gameObject, iTween.Hash(
                "x", 1.1F,
                "y", 1.1F,
                "time", 0.1F,
                "oncomplete", "ScaleFix",
                "oncompleteparams", gameObject,
                "oncompletetarget", gameObject,
                "easetype", iTween.EaseType.linear));
        }
    }

    void ScaleFix(GameObject target)
    {
        iTween.ScaleTo(target, iTween.Hash(
            "x", 0.9F,
            "y", 0.9F,
            "time", 0.1F,            
            "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Returns to the state Init leaves, including the marker on the first correct character, and
    /// re-enables tapping.
    /// </summary>
    public void Reset()
    {
        isSelected = false;

        EnableTap();

        m_buttonBorder.gameObject.SetActive(true);
        if (isCorrectChara && stringIndex == 0)
        {
            m_marker.SetActive(true);
            m_buttonBorderFix.gameObject.SetActive(true);
        }
        else
        {
            m_marker.SetActive(false);
            m_buttonBorderFix.gameObject.SetActive(false);
        }
    }

    public void EnableTap()
    {
        m_button.ButtonEnable = true;
    }

    public void DisableTap()
    {
        m_button.ButtonEnable = false;
    }

    public void DisableMarker()
    {
        m_marker.SetActive(false);
    }

    #region Handler

    /// <summary>
    /// Each press clears the drag flags and restarts the hold timer; m_isPress lets OnRelease
    /// ignore a release that had no press.
    /// </summary>
    private void OnPress(Vector3 pos)
    {
        IsDragging = false;
        m_didOut = false;
        m_isPress = true;
        m_startPos = pos;
        m_currentPos = pos;

        m_checkDragCoroutine = StartCoroutine(CheckDrag());
    }

    private void DragStart(Vector3 pos)
    {
        // IsDragging takes the press handler's answer; if it is false, later moves keep testing
        // the force-drag area and the release counts as a tap.
        IsDragging = OnTryDragStart();
    }

    private bool OnTryDragStart()
    {
        // ドラッグ開始できたか
        return OnPressHandler(this);
    }

    private IEnumerator CheckDrag()
    {
        float t = 0;

        while (true)
        {
            // Yielding first lets at least one frame pass, and unscaled time keeps the timer
            // running when Time.timeScale is zero.
            yield return null;

            t += Time.unscaledDeltaTime;
            if (t > TIME_TO_DRAG) break;

            // Leaving the button before the hold time ends the timer without a drag, though
            // OnPressing can still force one from later moves.
            if (m_didOut) yield break;
        }

        DragStart(m_startPos);
    }

    private void OnMove(Vector3 pos)
    {
        m_currentPos = pos;

        if (IsDragging)
        {
            OnDragHandler(pos);
        }
        else
        {
            OnPressing(pos);
        }
    }

    private void OnPressing(Vector3 pos)
    {
        if (IsInDragArea(pos))
        {
            ForceDrag(pos);
        }
    }

    bool IsInDragArea(Vector3 pos)
    {
        Vector3 diff = pos - m_startPos;
        // Either axis past 30 counts, so a move of (31, 0) forces a drag while (20, 25) does not.
        if (Mathf.Abs(diff.y) > FORCE_DRAG_RANGE_Y ||
            Mathf.Abs(diff.x) > FORCE_DRAG_RANGE_X)
        {
            return true;
        }

        return false;
    }    

    /// <summary>
    /// 即座にドラッグを開始する
    /// </summary>
    void ForceDrag(Vector3 dragStartPos)
    {
        // Stopping the hold timer keeps DragStart from running again when it expires; if the
        // handler refused, IsDragging stays false and each far move asks again.
        if (IsDragging) return;

        if (m_checkDragCoroutine != null)
        {
            StopCoroutine(m_checkDragCoroutine);
        }

        DragStart(dragStartPos);
    }

    private void OnOut(Vector3 pos)
    {
        if (!m_didOut)
        {
            m_didOut = true;
        }
    }

    private void OnRelease(Vector3 pos)
    {
        if (!m_isPress)
        {
            return;
        }

        // Stops a pending hold timer so no drag can start after the finger is lifted.
        if (m_checkDragCoroutine != null)
        {
            StopCoroutine(m_checkDragCoroutine);
        }

        //タップ判定
        if (IsDragging)
        {
            OnReleaseHandler(pos);
        }
        else
        {
            OnTapHandler(this);
        }

        m_isPress = false;
    }
    #endregion

    /// <summary>
    /// A pause during a press simulates a release at the last known position; without a press,
    /// OnRelease returns at once.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            OnRelease(m_currentPos);
        }
    }
}
