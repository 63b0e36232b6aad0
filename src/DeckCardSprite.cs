/*
 * Builds one deck card slot. It lazily creates a CardIcon prefab under this object and fills it
 * either from raw values or from a UserDeckData. It can add a CardIconAppend overlay and one
 * replaceable cover object. It also stores the deck data and callback so a tap passes that data
 * back. The icon and overlay are created once and reused by later calls. SetCard(info, del) only
 * builds an OptionParam and delegates to the three-argument overload.
 */
using UnityEngine;
using System;

public class DeckCardSprite : MonoBehaviour
{
    /// <summary>
    /// Both cover prefabs share this local z of -1.2. The overlay in the three-argument SetCard
    /// sits at z -1 (Vector3.back).
    /// </summary>
    protected const float Z_VALUE_OF_COVER = -1.2f;
    /// <summary>
    /// Only the before-evolution cover uses this y offset, which places it 42.4 units below the
    /// card's origin.
    /// </summary>
    private const float Y_VALUE_OF_TEXT_SPRITE = -42.4f;

    /// <summary>
    /// The first SetCard or SetCardIcon call creates this icon, and every later call reconfigures
    /// the same instance.
    /// </summary>
    private CardIconBase m_CharaIcon;
    /// <summary>
    /// Only the SetCard overloads create this overlay. SetCardIcon leaves it as it is.
    /// </summary>
    private CardIconAppend m_CharaIconAppend;

    /// <summary>
    /// Raw-value path: it sets no delegate and no cover, and the overlay only shows the awake
    /// effect.
    /// </summary>
    public void SetCard(Texture2D texture, int attr, int subAttr, int rarity, bool isAwake = false, CardData.FlashIconType flashIconType = CardData.FlashIconType.None)
    {
        if (m_CharaIcon == null)
        {
            m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
            m_CharaIcon.transform.parent = transform;
            m_CharaIcon.transform.localPosition = Vector3.zero;
            m_CharaIcon.transform.localScale = Vector3.one;
        }

        // Only element, sub-element and rarity are filled. Other SetupInfo fields keep their
        // defaults.
        SetupInfo info = new SetupInfo();
        info.elem = attr;
        info.subElem = subAttr;
        info.rarity = rarity;
        m_CharaIcon.SetupCardIconParam(info, texture, null);

        // Only the Present type adds a marker, drawn at z -1.5.
        if (flashIconType == CardData.FlashIconType.Present)
        {
            m_CharaIcon.SetPresentIcon();
            m_CharaIcon.SetPresentIconZOrder(-1.5f);
        }

        // When isAwake is false, an existing overlay is hidden rather than destroyed, so a later
        // awake call just reactivates it and resets its effect.
        if (isAwake)
        {
            if (m_CharaIconAppend == null)
            {
                m_CharaIconAppend = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
                m_CharaIconAppend.transform.parent = transform;
                m_CharaIconAppend.transform.localPosition = Vector3.zero;
                m_CharaIconAppend.transform.localScale = Vector3.one;
                // isAwake is necessarily true inside this branch.
                m_CharaIconAppend.ShowAwakeEvoEffectOnly(isAwake);
            }
            else
            {
                m_CharaIconAppend.gameObject.SetActive(true);
                m_CharaIconAppend.ResetAwokeEffect();
            }
        }
        else
        {
            if(m_CharaIconAppend != null)
            {
                m_CharaIconAppend.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// SetDelegatorParam sets this and OnButtonTapped reads it.
    /// </summary>
    private UserDeckData m_DeckData;

    /// <summary>
    /// Icon-only variant: no overlay, no cover and no evolution handling, but taps are still wired.
    /// </summary>
    public void SetCardIcon(UserDeckData info, DeckSelector.OnUserCardPressedDelegate del)
    {
        if (m_CharaIcon == null)
        {
            m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
            m_CharaIcon.transform.parent = transform;
            m_CharaIcon.transform.localPosition = Vector3.zero;
            m_CharaIcon.transform.localScale = Vector3.one;
        }

        SetupInfo info2 = new SetupInfo(info);
        m_CharaIcon.SetupCardIconParam(info2, info.smallTexture, null);

        if (info.flashIconType == CardData.FlashIconType.Present)
        {
            m_CharaIcon.SetPresentIcon();
            m_CharaIcon.SetPresentIconZOrder(-1.5f);
        }

        SetDelegatorParam(info, del);
    }
    
    /// <summary>
    /// Each race value from 1 to 5 turns on exactly one stamp. For example, race 2 enables only the
    /// awake stamp, and any other race enables none.
    /// </summary>
    public void SetCard(UserDeckData info, DeckSelector.OnUserCardPressedDelegate del)
    {
        CardIconAppend.OptionParam param = new CardIconAppend.OptionParam();
        param.isRarityIconEnabled = true;

        {
            param.isAwakeStampEnabled = info.race == 2;
            param.isEvolStampEnabled = info.race == 1;
            param.isExpStampEnabled = info.race == 3;
            param.isExAwakeStampEnabled = info.race == 4;
            param.isManaStampEnabled = info.race == 5;
        }

        param.isManaPlusEnabled = true;
        param.manaPlus = info.plusStatus;
        param.manaPlusLimit = info.manaPlusLimit;
        // A null array leaves the ex-awake fields at their defaults. An empty array gives
        // isExAwakeEquiped false. With three skills the result is true and 3.
        if (info.exceedAwakeSkills != null)
        {
            param.isExAwakeEquiped = info.exceedAwakeSkills.Length > 0;

            if (param.isExAwakeEquiped)
            {
                param.exAwakeEquipedNum = info.exceedAwakeSkills.Length;
            }
        }

        this.SetCard(info, del, param);
    }

    public void SetCard(UserDeckData info, DeckSelector.OnUserCardPressedDelegate del, CardIconAppend.OptionParam param)
    {
        if (m_CharaIcon == null)
        {
            m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
            m_CharaIcon.transform.parent = transform;
            m_CharaIcon.transform.localPosition = Vector3.zero;
            m_CharaIcon.transform.localScale = Vector3.one;
        }

        SetupInfo info2 = new SetupInfo(info);
        m_CharaIcon.SetupCardIconParam(info2, info.smallTexture, null);

        if (info.flashIconType == CardData.FlashIconType.Present)
        {
            m_CharaIcon.SetPresentIcon();
            m_CharaIcon.SetPresentIconZOrder(-1.5f);
        }

        if (m_CharaIconAppend == null)
        {
            m_CharaIconAppend = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
            m_CharaIconAppend.transform.parent = transform;
            // The overlay is pushed to z -1 here, while the raw-value overload leaves it at zero.
            m_CharaIconAppend.transform.localPosition = Vector3.back;
            m_CharaIconAppend.transform.localScale = Vector3.one;
        }

        // An evoHaveType of -1, or any value outside 0 to 2, leaves the current cover untouched. 0
        // shows the cost-over cover, 1 removes the cover, and 2 shows the before-evolution cover.
        if (info.evoHaveType != -1)
        {
            if (info.evoHaveType == 0)
            {
                SetCover();
            }
            else if (info.evoHaveType == 1)
            {
                ClearCover();
            }
            else if (info.evoHaveType == 2)
            {
                SetBeforEvolHaveCover();
            }
        }

        m_CharaIconAppend.SetupOption(param,info.rarity,info.attr);

        SetDelegatorParam(info, del);
    }

    /// <summary>
    /// DeckHolder also calls this alone to rebind taps without redrawing the card.
    /// </summary>
    public void SetDelegatorParam(UserDeckData _deckData, DeckSelector.OnUserCardPressedDelegate _del)
    {
        _pressedDelegate = _del;
        m_DeckData = _deckData;
    }
    private DeckSelector.OnUserCardPressedDelegate _pressedDelegate;

    /// <summary>
    /// Does nothing until both data and callback are set. Otherwise it passes the stored data to
    /// the callback.
    /// </summary>
    public void OnButtonTapped()
    {
        if (m_DeckData == null || _pressedDelegate == null)
        {
            return;
        }

        _pressedDelegate(m_DeckData);
    }
    private GameObject m_cover;
	 
    public void SetCover()
    {
       // Clearing first keeps at most one cover attached.
       ClearCover();
       m_cover = (GameObject)Instantiate(Resources.Load("Prefabs/Card/_Parts/CardList_Cover_CostOver"));
        m_cover.transform.parent = base.gameObject.transform;
        m_cover.transform.localPosition = new Vector3(0f, 0f, Z_VALUE_OF_COVER);
        m_cover.transform.localScale = Vector3.one;
    }

    public void ClearCover()
    {
       
       if(m_cover!=null)
       { 
            // Destroy takes effect at frame end, but the reference is cleared immediately so later
            // calls see no cover.
            UnityEngine.Object.Destroy(m_cover);
            m_cover = null;
       }
    }

    /// <summary>
    /// Adds the _ImageTrans07 component when the prefab lacks it, then calls play on it.
    /// </summary>
    public void SetBeforEvolHaveCover()
    {
        ClearCover();
        m_cover = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/_Parts/CardList_Cover_BeforEvolHave")));
        m_cover.transform.parent = base.gameObject.transform;
        m_cover.transform.localPosition = new Vector3(0f, Y_VALUE_OF_TEXT_SPRITE, Z_VALUE_OF_COVER);
        m_cover.transform.localScale = Vector3.one;
        _ImageTrans07 trans = m_cover.GetComponent<_ImageTrans07>();
        if(trans == null)
        {
            trans = m_cover.AddComponent<_ImageTrans07>();
        }
        trans.play();
    }

    /// <summary>
    /// Before the icon has been created, this call is silently ignored.
    /// </summary>
    public void SetIconColor(Color color)
    {
        if (m_CharaIcon == null)
        {
            return;
        }
        m_CharaIcon.SetColor(color);
    }
}
