/*
 * Drives a character-switch button whose object already carries an EX2D_Button. Awake points that
 * button back at OnPushedCallBack and finds three state children: ACTIVE, DISABLE and SELECTED.
 * SetName stores the avatar id, and a press hands that id to the delegate registered with
 * SetOnPushedDelegate. SetStatus shows exactly one state child, while SetActive only switches
 * whether the button takes presses and leaves the visuals alone.
 */
using UnityEngine;

/// <summary>
/// キャラクターを変更するボタン
/// </summary>
public class GrowUpAvatarChangeCharaButton : MonoBehaviour
{
    //enum
    /// <summary>
    /// ボタンのステータス
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// DISABLE is terminal: once SetStatus has stored it, later SetStatus calls are ignored.
        /// </summary>
        DISABLE = -1,
        ACTIVE = 1,
        SELECTED = 2,
    }

    //const
    static private readonly string NAME_CALL_BACK_METHOD = "OnPushedCallBack";

    static private readonly string NAME_ACTIVE_OBJ = "ACTIVE";
    static private readonly string NAME_DISABLE_OBJ = "DISABLE";
    static private readonly string NAME_SELECTED_OBJ = "SELECTED";

    //data
    private AvatarData.AvatarId m_name;

    //ref
    private EX2D_Button m_button;

    //child object
    private GameObject m_active;
    private GameObject m_disable;
    private GameObject m_selected;

    //member
    private Status m_status = Status.ACTIVE;

    //callback
    private OnPushedDelegate m_onPushedDelegate;

    /// <summary>
    /// 名前を設定する
    /// </summary>
    /// <param name="name"></param>
    public void SetName(AvatarData.AvatarId name)
    {
        m_name = name;
    }

    //----------------------------------------------------------
    // unity function
    //----------------------------------------------------------
    void Awake()
    {
        RegisterObject();
    }


    private void RegisterObject()
    {
        if (m_button == null)
        {
            // The EX2D_Button must already be on this object; it is reused rather than added, and
            // rewired to call OnPushedCallBack by name.
            m_button = gameObject.GetComponent<EX2D_Button>();
            m_button.CallBackClass = gameObject;
            m_button.MethodToInvoke = NAME_CALL_BACK_METHOD;
        }

        if (m_active == null)
        {
            m_active = gameObject.FindChildWithAll(NAME_ACTIVE_OBJ);
        }
        if (m_disable == null)
        {
            m_disable = gameObject.FindChildWithAll(NAME_DISABLE_OBJ);
        }
        if (m_selected == null)
        {
            m_selected = gameObject.FindChildWithAll(NAME_SELECTED_OBJ);
        }
    }

    /// <summary>
    /// ステータスを設定する
    /// </summary>
    /// <param name="status"></param>
    public void SetStatus(Status status)
    {
        // The guard tests the stored status, not the argument: SetStatus(SELECTED) then
        // SetStatus(DISABLE) shows the disabled child, and a following SetStatus(ACTIVE) changes
        // nothing.
        if (m_status == Status.DISABLE)
        {
            return;
        }

        // All three are hidden first so exactly one is visible after the switch; there is no null
        // check, so Awake must have found all three children.
        m_active.SetActive(false);
        m_disable.SetActive(false);
        m_selected.SetActive(false);

        switch (status)
        {
            case Status.ACTIVE:
                m_active.SetActive(true);
                break;
            case Status.DISABLE:
                m_disable.SetActive(true);
                break;
            case Status.SELECTED:
                m_selected.SetActive(true);
                break;
        }

        // Stored last, so a DISABLE argument is still drawn before the guard starts blocking.
        m_status = status;
    }

    /// <summary>
    /// ボタンのアクティブ状態を設定する
    /// </summary>
    /// <param name="isActive"></param>
    public void SetActive(bool isActive)
    {
        // Only input is switched here; the visible state child stays whatever SetStatus chose.
        m_button.ButtonEnable = isActive;
    }

    /// <summary>
    /// ボタンが押された時のdelegateを登録する
    /// </summary>
    /// <param name="dlgt"></param>
    public void SetOnPushedDelegate(OnPushedDelegate dlgt)
    {
        m_onPushedDelegate = dlgt;
    }

    public void OnPushedCallBack()
    {
        if (m_onPushedDelegate == null)
        {
            return;
        }

        // Passes the id given to SetName; before SetName it is the default value of AvatarId.
        m_onPushedDelegate(m_name);
    }

    //----------------------------------------------------------
    // delegate
    //----------------------------------------------------------
    public delegate void OnPushedDelegate(AvatarData.AvatarId name);
}
