/*
 * Controls which buttons a card status screen shows and which of them answer the back button:
 * close, decide, cancel, select, an optional switch button and a favorite toggle. SetUp routes the
 * back button to cancel in tutorials and to close otherwise. AllButtonSetActiveByType shows the
 * subset that fits a view type, and AllButtonSetActive shows or hides every button at once. The
 * favorite toggle changes its picture by loading an on or off sprite from its own atlas. Only the
 * switch button is null-checked; every other serialized reference is used directly, so each one
 * must be assigned in the inspector.
 */
using UnityEngine;

public class ButtonUIManager : MonoBehaviour
{
    #region var

    [SerializeField] protected GameObject m_Button_close;
    [SerializeField] protected GameObject m_Button_decide;
    [SerializeField] protected GameObject m_Button_cancel;
    [SerializeField] protected GameObject m_Button_select;
    [SerializeField] protected GameObject m_Button_SwitchSS;
    [SerializeField] protected EX2D_Button m_buttonFavorite;

    #endregion

    #region func
    void Start()
    {
    }

    /// <summary>
    /// In a tutorial the close button's EX2D_Button is turned off and back is linked to cancel;
    /// every other type, including the default NORMAL, turns off cancel and links back to close.
    /// This method only ever turns components off and never turns them back on.
    /// </summary>
    public void SetUp( cardStatusView.TYPE _type = cardStatusView.TYPE.NORMAL )
    {
        if (_type == cardStatusView.TYPE.TUTORIAL)
        {
            m_Button_close.GetComponent<EX2D_Button>().enabled = false;
            m_Button_close.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
            m_Button_cancel.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
        }
        else
        {
            m_Button_cancel.GetComponent<EX2D_Button>().enabled = false;
            m_Button_cancel.GetComponent<EX2D_Button>().IsLinkedInBackButton = false;
            m_Button_close.GetComponent<EX2D_Button>().IsLinkedInBackButton = true;
        }
    }

    public void AllButtonDisabled()
    {
        AllButtonSetActive(false);
    }

    public void AllButtonEnabled()
    {
        AllButtonSetActive(true);
    }

    /// <summary>
    /// Covers every button, including the optional switch button and the favorite toggle. It goes
    /// through SetActiveFavoriteButton, so the favorite visibility follows the same flag.
    /// </summary>
    protected void AllButtonSetActive(bool flag)
    {
        m_Button_cancel.SetActive(flag);
        m_Button_close.SetActive(flag);
        m_Button_decide.SetActive(flag);
        m_Button_cancel.SetActive(flag);
        m_Button_select.SetActive(flag);
        if (m_Button_SwitchSS != null)
        {
            m_Button_SwitchSS.gameObject.SetActive(flag);
        }
        SetActiveFavoriteButton(flag);
    }

    /// <summary>
    /// 引数に応じたボタンを設定する
    /// </summary>
    public void AllButtonSetActiveByType(cardStatusView.TYPE _type)
    {
        // The close button shows for every listed type except TUTORIAL, which uses decide and
        // cancel instead. For example, HELPER_SELECT shows close, select and the switch button,
        // and hides decide, cancel and favorite; NORMAL shows close, favorite and the switch
        // button.
        m_Button_close.SetActive(
            _type == cardStatusView.TYPE.NORMAL ||
			_type == cardStatusView.TYPE.PICTBOOK ||
			_type == cardStatusView.TYPE.GACHA_RESULT ||
			_type == cardStatusView.TYPE.HELPER_SELECT ||
            _type == cardStatusView.TYPE.GACHA_PREVIEW ||
			_type == cardStatusView.TYPE.FOLLOWER_DETAIL ||
			_type == cardStatusView.TYPE.EVENTREWARD);

		m_Button_select.SetActive(
            _type == cardStatusView.TYPE.HELPER_SELECT);

        m_Button_decide.SetActive(
            _type == cardStatusView.TYPE.TUTORIAL);

        m_Button_cancel.SetActive(
            _type == cardStatusView.TYPE.TUTORIAL);

		m_buttonFavorite.gameObject.SetActive(
			_type == cardStatusView.TYPE.NORMAL);
		
		if (m_Button_SwitchSS != null)
        {
            m_Button_SwitchSS.SetActive(
                _type == cardStatusView.TYPE.NORMAL ||
				_type == cardStatusView.TYPE.PICTBOOK ||
				_type == cardStatusView.TYPE.GACHA_RESULT ||
				_type == cardStatusView.TYPE.HELPER_SELECT ||
				_type == cardStatusView.TYPE.GACHA_PREVIEW ||
				_type == cardStatusView.TYPE.FOLLOWER_DETAIL ||
				_type == cardStatusView.TYPE.EVENTREWARD);
        }
    }

    /// <summary>
    /// Turns off input without hiding the switch button: both the EX2D_Button component and the
    /// BoxCollider are toggled, so it neither reacts nor receives hits. Either component may be
    /// absent.
    /// </summary>
    public void SetColliderActiveSwichButton(bool flag)
    {
        if (m_Button_SwitchSS != null)
        {
            var ex2d = m_Button_SwitchSS.GetComponent<EX2D_Button>();
            if (ex2d != null)
            {
                ex2d.enabled = flag;
            }

            var col = m_Button_SwitchSS.GetComponent<BoxCollider>();
            if (col != null)
            {
                col.enabled = flag;
            }
        }
    }

    /// <summary>
    /// お気に入り登録ボタンの表示非表示を行う。
    /// </summary>
    public void SetActiveFavoriteButton(bool flag)
    {
        m_buttonFavorite.gameObject.SetActive(flag);
    }

    /// <summary>
    /// お気に入りボタンの表示を行う。
    /// </summary>
    public void setFavoriteButton(bool isEnable)
    {
        // The sprite is looked up by name in the atlas the favorite button already uses, so both
        // names must exist in that atlas.
        exSprite exSprite = (exSprite)m_buttonFavorite.gameObject.GetComponent(typeof(exSprite));
        if (isEnable == true)
        {
            exSprite.SetSprite(exSprite.atlas, exSprite.atlas.GetIndexByName("card_detail_evolution_favbtn_on"), true);
        }
        else
        {
            exSprite.SetSprite(exSprite.atlas, exSprite.atlas.GetIndexByName("card_detail_evolution_favbtn_off"), true);
        }

    }

    public void CenteringCloseButton()
    {
        // Moves the button to x 0 in its parent's space and keeps its y and z.
        this.m_Button_close.transform.localPosition = new Vector3(0, this.m_Button_close.transform.localPosition.y, this.m_Button_close.transform.localPosition.z);
    }


    #endregion


}
