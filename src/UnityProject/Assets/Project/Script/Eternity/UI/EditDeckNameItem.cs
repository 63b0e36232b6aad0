/*
 * One row of the deck list, showing the deck's number, saved name and cost-over alert, plus a card
 * icon once its small texture has loaded. Each button's ButtonID is set to the deck index, so the
 * name-edit and deck-change presses forwarded to EditDeckWindow identify the deck.
 */
using UnityEngine;
using System.Collections;

public class EditDeckNameItem : MonoBehaviour
{
	[SerializeField]
	private SysFontText m_deckName;

	[SerializeField]
	private EX2D_Button m_deckNameButton;

	[SerializeField]
	private EX2D_Button m_editButton;

    [SerializeField]
    private EX2D_Button m_jumpButton;
    
    [SerializeField]
    private SysFontText m_numberText;

    [SerializeField]
    private GameObject m_costOverAlert;

    private string m_deckKey;
    private EditDeckWindow m_editDeckWindow;

    readonly string ICON_SET_S = "Prefabs/EditCard/Common/EditCardIconSet";

    /// <summary>
    /// deckNo is zero-based, and the shown number adds one: deckNo 2 displays "3".
    /// </summary>
    public void Initialize(int deckNo, EditDeckWindow editDeckWindow, EditCardInfo cardInfo, bool isCostOver = false)
    {
        m_editDeckWindow = editDeckWindow;
        m_deckNameButton.ButtonID = deckNo;
        m_editButton.ButtonID = deckNo;
        m_jumpButton.ButtonID = deckNo;
        m_numberText.Text = (deckNo+1).ToString();
        
        // The alert is touched only when its state differs from isCostOver. It shows isCostOver
        // only if cost-over status down is enabled, and is hidden otherwise.
        if(m_costOverAlert != null && m_costOverAlert.activeInHierarchy != isCostOver)
        {
            if (PlayersStatus.I.GetIsEnableCostOverStatusDown() == true)
			{
				m_costOverAlert.SetActive(isCostOver);
			}
			else
			{
                m_costOverAlert.SetActive(false);
            }
        }
        
        // The name persists in PlayerPrefs under "Deck" plus the index. The first time, a default
        // of the localized CARD_DECK_NAME plus the one-based number is saved and read back.
        m_deckKey = "Deck" + deckNo;
        if (PlayerPrefs.HasKey(m_deckKey))
        {
            m_deckName.Text = PlayerPrefs.GetString(m_deckKey);
        }
        else
        {
            PlayerPrefs.SetString(m_deckKey, GameString.GetString("CARD_DECK_NAME") + (deckNo + 1));
            m_deckName.Text = PlayerPrefs.GetString(m_deckKey);
        }

        StartCoroutine(WaitIconTexture(cardInfo));
    }

    /// <summary>
    /// Checks every 0.1 seconds until the card's small texture is set, then builds the icon at a
    /// fixed offset.
    /// </summary>
    private IEnumerator WaitIconTexture(EditCardInfo cardInfo)
    {
        while (cardInfo.smallTex == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        EditCardIconSet editCardIconSet = CreateIconSetS(new Vector3(-130.0f, 63.0f, -10.0f), 1.0f);
        editCardIconSet.Initialize(cardInfo);
        editCardIconSet.ShowCaraIcon();
    }

    /// <summary>
    /// Instantiates the icon-set prefab as a child of this row; scale applies to x and y only, and
    /// z stays at 1.
    /// </summary>
    protected EditCardIconSet CreateIconSetS(Vector3 positionOffset, float scaleRate = 1.0f)
    {
        GameObject templateIconObj = Instantiate(Resources.Load(ICON_SET_S)) as GameObject;
        templateIconObj.transform.parent = this.transform;
        templateIconObj.transform.localPosition = positionOffset;
        templateIconObj.transform.localScale = new Vector3(scaleRate, scaleRate, 1.0f);
        return templateIconObj.GetComponent<EditCardIconSet>();
    }

    /// <summary>
    /// The button passed on carries the deck index set in Initialize, alongside this row's name
    /// text.
    /// </summary>
    public void EditDeckName(EX2D_Button btn)
    {
        m_editDeckWindow.EditDeckName(btn, m_deckName);
    }
    
    public void DeckChange(EX2D_Button btn)
    {
        m_editDeckWindow.DeckChange(btn);
	}
}
