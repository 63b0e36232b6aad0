/*
 * Shows the required-point label of a grow-up button and the frame that goes with its status.
 * Awake looks up four children by name: the point text and the ACTIVE, DISABLE and COMPLETE_TEXT
 * objects. SetStatus then shows the subset that fits the status, and SetPoint writes the number.
 * The two setters are independent, so the point can be updated while its text is hidden.
 */
using UnityEngine;

/// <summary>
/// ボタンが持つ必要ポイントを指定できるオブジェクト
/// </summary>
public class GrowUpAvatarButtonPointInfo : MonoBehaviour
{
    static private readonly string NAME_POINT_TEXT = "POINT_TEXT";
    static private readonly string NAME_ACTIVE_BOX = "ACTIVE";
    static private readonly string NAME_DISABLE_BOX = "DISABLE";

    static private readonly string NAME_COMPLETE_OBJ = "COMPLETE_TEXT";

    //child object
    private SysFontText m_point;
    private GameObject m_active;
    private GameObject m_disable;
    private GameObject m_complete;

    //----------------------------------------------------------
    // unity function
    //----------------------------------------------------------
    void Awake()
    {
        RegisterObject();
    }

    //----------------------------------------------------------
    // my function
    //----------------------------------------------------------
    private void RegisterObject()
    {
        // Each lookup runs only while its field is null, so a second call keeps what was found
        // before.
        if (m_point == null)
        {
            m_point = GrowUpAvatarSceneViewer.SafeFindChildWithAllAndGetComponent<SysFontText>(gameObject, NAME_POINT_TEXT);
        }

        if (m_active == null)
        {
            m_active = gameObject.FindChildWithAll(NAME_ACTIVE_BOX);
        }
        if (m_disable == null)
        {
            m_disable = gameObject.FindChildWithAll(NAME_DISABLE_BOX);
        }
        if (m_complete == null)
        {
            m_complete = gameObject.FindChildWithAll(NAME_COMPLETE_OBJ);
        }
    }

    /// <summary>
    /// ステータスを指定する
    /// </summary>
    /// <param name="status"></param>
    public void SetStatus(AvatarData.GrowthData.Status status)
    {
        //オブジェクトが無いものは除外
        if (m_point == null
            || m_active == null
            || m_disable == null
            || m_complete == null)
        {
            // If any of the four children is missing, the whole call is skipped and the display
            // stays as it was.
            return;
        }

        //全てのオブジェクトをいったん非アクティブにする
        m_point.gameObject.SetActive(false);
        m_active.gameObject.SetActive(false);
        m_disable.gameObject.SetActive(false);
        m_complete.gameObject.SetActive(false);

        // Everything was hidden above, so each case only turns on what it needs: ACTIVE shows the
        // point with the active frame, LOCK shows the point with the disabled frame, COMPLETE
        // shows only the complete text, and any other value leaves all four hidden.
        switch (status)
        {
            case AvatarData.GrowthData.Status.ACTIVE:
                m_point.gameObject.SetActive(true);
                m_active.gameObject.SetActive(true);
                break;
            case AvatarData.GrowthData.Status.LOCK:
                m_point.gameObject.SetActive(true);
                m_disable.gameObject.SetActive(true);
                break;
            case AvatarData.GrowthData.Status.COMPLETE:
                m_complete.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// ポイントを数値で設定する
    /// </summary>
    /// <param name="value"></param>
    public void SetPoint(int value)
    {
        if (m_point == null)
        {
            return;
        }

        // Formats with a group separator and no decimals, then appends Pt; under a culture that
        // groups with commas, 1500 gives "1,500Pt" and 0 gives "0Pt".
        m_point.Text = string.Format("{0:#,0}Pt", value);
    }
}
