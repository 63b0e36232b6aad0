/*
 * Drives a fixed row of DeckCardSprite slots assigned in the inspector. Every setup method walks
 * all slots, activates and fills the slots that have data, and hides the rest. It also shows the
 * deck name, cached in PlayerPrefs, and a one-based deck number. It controls the edit button's
 * visibility and whether the deck-number area is pressable. SetCardDataAndDelegator relies on the
 * active states left by an earlier setup call, so it must run after one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DeckHolder : MonoBehaviour
{
    private const int HELPER_CARD_INDEX = 5;

    [SerializeField] private DeckCardSprite[] cards;
    [SerializeField] private SysFontText deckNoText;
    [SerializeField] private SysFontText m_deckNo;

    [SerializeField] private GameObject m_editBtn;
    [SerializeField] private GameObject m_deckNoArea;

    /// <summary>
    /// Start only ever hides the edit button: it is hidden when deck jumping is not allowed or the
    /// tutorial is at or before FIRSTHELPERSELECT. Nothing here shows it again.
    /// </summary>
    void Start()
    {
        if (m_editBtn != null)
        {
            if (!EL_Singleton<PlayersStatus>.GetInstance().getIsAllowDeckJump())
            {
                m_editBtn.SetActive(false);
            }

            Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
            if (tutorialId <= Consts.TUTORIAL_ID.FIRSTHELPERSELECT)
            {
                m_editBtn.SetActive(false);
            }
        }

        if (deckNoText != null)
        {
            deckNoText.FontSize = 15;
            deckNoText.transform.localPosition = new Vector3(-6f, -1f, -1f);
        }
    }
    
    /// <summary>
    /// The arrays are parallel and indexed by slot. Slot i is shown only when both textures and
    /// attrs have an element i, and each of the other arrays then needs an element i too.
    /// </summary>
    public void SetIcons(Texture2D[] textures, int[] attrs, int[] subAttrs, int[] raritys, bool[] isAwake, CardData.FlashIconType[] flashIconType)
    {
        for (int i = 0; i < cards.Length; i++)
        {
            if (textures.Length > i && attrs.Length > i)
            {
                //카드
                cards[i].gameObject.SetActive(true);
                cards[i].SetCard(textures[i], attrs[i], subAttrs[i], raritys[i], isAwake[i], flashIconType[i]);
            }
            else
            {
                cards[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Deck names persist under the key "Deck" + deckNo. On first use, deckNo 0 stores the default
    /// name plus 1 under "Deck0", then reads it back.
    /// </summary>
    public void SetDeckNoText(int deckNo)
    {
		if(deckNoText != null)
		{
            string key = "Deck" + deckNo;
            if (PlayerPrefs.HasKey(key))
                deckNoText.Text = PlayerPrefs.GetString(key);
            else
            {
                PlayerPrefs.SetString(key, GameString.GetString("CARD_DECK_NAME") + (deckNo + 1));
                deckNoText.Text = PlayerPrefs.GetString(key);
            }
		}
		if( m_deckNo != null )
		{
			m_deckNo.Text = (deckNo+1) + "";
		}
    }

    /// <summary>
    /// deckData is indexed by slot, so it needs an entry for every active slot. Hidden slots are
    /// skipped and keep their old bindings.
    /// </summary>
    public void SetCardDataAndDelegator(UserDeckData[] deckData, DeckSelector.OnUserCardPressedDelegate _del)
    {
        for (int i = 0; i < cards.Length; i++)
        {
            //카드가 활성화가 되지 않은 경우엔 델리게이터를 설정하지 않는다
            if (!cards[i].gameObject.activeSelf)
            {
                continue;
            }

            cards[i].SetDelegatorParam(deckData[i], _del);
        }
    }

    /// <summary>
    /// With 6 slots and 4 entries, slots 0 to 3 are filled and 4 to 5 are hidden. A null entry
    /// hides its slot. More entries than slots, or an option list whose count differs, makes the
    /// call return without changes.
    /// </summary>
    public void SetupCards(List<UserDeckData> cardDataList, DeckSelector.OnUserCardPressedDelegate del = null,
        List<CardIconAppend.OptionParam> optionParamList = null)
    {
        if (cards == null || cards.Length < cardDataList.Count)
        {
            return;
        }

        if (optionParamList != null && cardDataList.Count != optionParamList.Count)
        {
            return;
        }

        for (int i = 0; i < cards.Length; ++i)
        {
            if ((cardDataList.Count > i) && (cardDataList[i] != null))
            {
                cards[i].gameObject.SetActive(true);
                // The earlier count check means a non-null option list covers every entry, so this
                // branch applies to every shown slot.
                if (optionParamList != null && optionParamList.Count > i)
                {
                    cards[i].SetCard(cardDataList[i], del, optionParamList[i]);
                }
                else
                {
                    cards[i].SetCard(cardDataList[i], del);
                }
            }
            else
            {
                cards[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same slot walk as SetupCards, but each shown slot gets only its icon and tap binding.
    /// </summary>
    public void SetupCardsOnlyIcon(List<UserDeckData> cardDataList, DeckSelector.OnUserCardPressedDelegate del = null)
    {
        if (cards == null || cards.Length < cardDataList.Count)
        {
            return;
        }
        
        for (int i = 0; i < cards.Length; ++i)
        {
            if ((cardDataList.Count > i) && (cardDataList[i] != null))
            {
                cards[i].gameObject.SetActive(true);
                cards[i].SetCardIcon(cardDataList[i], del);
            }
            else
            {
                cards[i].gameObject.SetActive(false);
            }
        }
    }

    public void SetDeckEditButtonDisabled()
    {
        SetDeckEditButtonState(false);
    }

    public void SetDeckEditButtonEnabled()
    {
        SetDeckEditButtonState(true);
    }

    /// <summary>
    /// Toggles the EX2D_Button on the deck-number area, not m_editBtn. It does nothing when the
    /// area or the button is missing.
    /// </summary>
    private void SetDeckEditButtonState(bool enabled)
    {
        if (m_deckNoArea != null)
        {
            EX2D_Button ex2dBtn = m_deckNoArea.GetComponent<EX2D_Button>();
            if (ex2dBtn != null)
            {
                ex2dBtn.ButtonEnable = enabled;
            }
        }
    }
}
