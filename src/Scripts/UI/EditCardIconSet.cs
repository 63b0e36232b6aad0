/*
 * Builds a small card icon under this object from two prefab children that are created on first
 * use: a character icon and an overlay that shows stamps, rarity, mana-plus values, a label and a
 * material-box count. It can also add one optional cover prefab. Initialize, InitializeAsSimple,
 * InitializeAsMaterial and InitializeAsCharaOnry each fill an option set from card data and pass
 * it to the overlay's SetupOption. They reuse children made by any earlier call, so calling them
 * again only refreshes what is shown. When an EditCardManager instance exists, its current
 * category and sort type change the counts and the label text. SetCover and ClearCover keep track
 * of the one current cover in m_cover.
 */
using UnityEngine;
using System;

public class EditCardIconSet : CardIconSetBase
{
    /// <summary>
    /// SetCover uses each member's name as a prefab name under Prefabs/Card/_Parts, so renaming a
    /// member needs a prefab with the matching name.
    /// </summary>
    public enum CoverType
    {
        CardList_CoverSelecting,
        CardList_CoverSelected,
        CardList_CoverDisable,
        CardList_CoverDeck,
        CardList_CoverDeck2,
        CardList_CoverMixBase,
        CardList_CoverMixSozai,
        CardList_Cover_EvolNone,
        CardList_Cover_NoEvol,
        CardList_Cover_CostOver,
    }

    /// <summary>
    /// The cover sits further along negative Z than the overlay (-1) and the character icon (0).
    /// </summary>
    protected const float Z_VALUE_OF_COVER = -1.2f;
    private CardIconBase m_CharaIcon;
    private CardIconAppend m_CharaIconAppend;

    /// <summary>
    /// Holds the current cover instance, or null when there is none; IsCovered reports exactly
    /// this.
    /// </summary>
    private GameObject m_cover;

    public Boolean IsCovered()
    {
        return m_cover != null;
    }

    public void RefreshChara(Texture2D smallTex)
    {
        m_CharaIcon.RefreshChara(smallTex);
    }

    override public void Initialize(EditCardInfo info, CardRefreshContext context = null)
    {
        // The character icon is created once and kept, so later calls to any initializer reuse it
        // and its position.
        if(m_CharaIcon == null)
        {
            m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
            m_CharaIcon.transform.parent = this.transform;
            m_CharaIcon.transform.localPosition = new Vector3(0, 9, 0);
        }

        SetupInfo setupInfo = new SetupInfo(info);
        m_CharaIcon.SetupCardIconParam(setupInfo, info.smallTex);

        if (m_CharaIconAppend == null)
        {
            m_CharaIconAppend = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
            m_CharaIconAppend.transform.parent = this.transform;
            m_CharaIconAppend.transform.localPosition = new Vector3(0, 9, -1);
        }

        CardIconAppend.OptionParam optionParam = new CardIconAppend.OptionParam();
        optionParam.isRarityIconEnabled = true;
        // Each race stamp compares info.race to a single race constant.
        optionParam.isAwakeStampEnabled = info.race == (int)Consts.CARD_RACE.AWAKE;

        optionParam.isEvolStampEnabled = info.race == (int)Consts.CARD_RACE.EVOL;

        optionParam.isExpStampEnabled = info.race == (int)Consts.CARD_RACE.EXP;

        optionParam.isExAwakeStampEnabled = info.race == (int)Consts.CARD_RACE.EXAWAKE;
        optionParam.isManaStampEnabled = info.race == (int)Consts.CARD_RACE.BREAKMANAPLUSLIMIT;

        optionParam.isFavoriteStampEnabled = (info.favorite > 0) ? true : false;
        optionParam.isEnableEvol = info.IsEvolable();
        // The new stamp shows only when isNew is 0 and the card is not a material-box card.
        optionParam.isNewIconStampEnabled = (info.isNew == 0 && !info.isMaterialBoxCard) ? true : false;
        
        // The infinite-evolution icon can appear only while the manager exists and is in the EVOL
        // category, and never for material-box cards; with no manager it stays off.
        bool is_enable_infinite = false;

        if (EL_Singleton<EditCardManager>.GetInstance() != null)
        {
            if (EL_Singleton<EditCardManager>.GetInstance().CurrentCategory == EditCardManager.Category.EVOL)
            {
                is_enable_infinite = (info.isInfiniteEvoCard() && !info.isMaterialBoxCard);
            }
        }
        optionParam.isInfiniteEvoIconEnabled = is_enable_infinite;

        optionParam.isManaPlusEnabled = true;
        optionParam.manaPlus = info.plusStatus;
        optionParam.manaPlusLimit = info.manaPlusLimit;

        optionParam.isParamLabelEnabled = true;
        // The label text follows the manager's sort type; see GetSortText.
        optionParam.text = GetSortText(info);

        optionParam.isMaterialBoxEnable = info.isMaterialBoxCard;
        // Shows the remaining count: for example, 5 held with 2 selected shows 3.
        optionParam.materialBoxCount = info.materiaCardHoldCount - info.selectCount;
        optionParam.isAwoke = info.Original.IsAwokeChara();

        optionParam.isReset = (info.resetType != 0);
        optionParam.isExAwakeSupporter = info.HasExAwakeSupporter();

        // The category and material-box overrides below apply only when a manager instance exists.
        if (EL_Singleton<EditCardManager>.GetInstance() != null)
        {
            if (EL_Singleton<EditCardManager>.GetInstance().CurrentCategory == EditCardManager.Category.EVOL)
            {
                // In EVOL the selection is not subtracted: 5 held with 2 selected shows 5.
                optionParam.materialBoxCount = info.materiaCardHoldCount;
            }

            if (info.IsMateiralBoxManaElement())
            {
                // For a mana-element material-box card, the mana-plus slot shows the remaining
                // count instead of plusStatus.
                optionParam.manaPlus = info.materiaCardHoldCount - info.selectCount;
            }

            if (info.IsMaterialBoxBreakManaPlusLimitElement())
            {
                // For a break-limit element, mana plus is cleared and the limit slot carries the
                // remaining count; if both element checks pass, this one runs last and its values
                // win.
                optionParam.manaPlus = 0;
                optionParam.manaPlusLimit = info.materiaCardHoldCount - info.selectCount;
            }
        }

        // When the skill array is null or empty, isExAwakeEquiped and exAwakeEquipedNum keep the
        // values of a fresh OptionParam.
        if (info.exceedAwakeSkills != null)
        {
            optionParam.isExAwakeEquiped = info.exceedAwakeSkills.Length > 0;
            if (optionParam.isExAwakeEquiped)
            {
                optionParam.exAwakeEquipedNum = info.exceedAwakeSkills.Length;
            }
        }

        m_CharaIconAppend.SetupOption(optionParam, info.rarity, info.type);
        // The label is enabled in this method, so SetPresentIcon receives true here.
        if (info.flashIconType == CardData.FlashIconType.Present) {
            m_CharaIconAppend.SetPresentIcon(optionParam.isParamLabelEnabled);
        }
        // Finishes any iTween running on this object after setup; InitializeAsSimple and
        // InitializeAsMaterial do this before setup instead.
        iTween.Complete(gameObject);
    }

    /// <summary>
    /// A reduced version of Initialize: no label, no new stamp and no infinite icon, and the
    /// material-box count appears only for decomposition info.
    /// </summary>
    public void InitializeAsSimple(EditCardInfo info)
    {
        iTween.Complete(gameObject);

        if (m_CharaIcon == null)
        {
            m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
            m_CharaIcon.transform.parent = this.transform;
            m_CharaIcon.transform.localPosition = new Vector3(0, 9, 0);
        }

        SetupInfo setupInfo = new SetupInfo(info);
        m_CharaIcon.SetupCardIconParam(setupInfo, info.smallTex);

        if (m_CharaIconAppend == null)
        {
            m_CharaIconAppend = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
            m_CharaIconAppend.transform.parent = this.transform;
            m_CharaIconAppend.transform.localPosition = new Vector3(0, 9, -1);
        }

        CardIconAppend.OptionParam optionParam = new CardIconAppend.OptionParam();
        optionParam.isRarityIconEnabled = true;
        optionParam.isAwakeStampEnabled = info.race == (int)Consts.CARD_RACE.AWAKE;
        optionParam.isEvolStampEnabled = info.race == (int)Consts.CARD_RACE.EVOL;
        optionParam.isExpStampEnabled = info.race == (int)Consts.CARD_RACE.EXP;
        optionParam.isExAwakeStampEnabled = info.race == (int)Consts.CARD_RACE.EXAWAKE;
        optionParam.isManaStampEnabled = info.race == (int)Consts.CARD_RACE.BREAKMANAPLUSLIMIT;
        optionParam.isFavoriteStampEnabled = (info.favorite > 0) ? true : false;
        optionParam.isEnableEvol = info.IsEvolable();
        optionParam.isNewIconStampEnabled = false;
        optionParam.isInfiniteEvoIconEnabled = false;
        optionParam.isReset = (info.resetType != 0);
        optionParam.isExAwakeSupporter = info.HasExAwakeSupporter();
        optionParam.isAwoke = info.Original.IsAwokeChara();
        optionParam.isManaPlusEnabled = true;
        optionParam.manaPlus = info.plusStatus;
        optionParam.manaPlusLimit = info.manaPlusLimit;

        if (EL_Singleton<EditCardManager>.GetInstance() != null)
        {
            // In the MIX category the mana slots show the selected count rather than the remaining
            // one.
            if (EL_Singleton<EditCardManager>.GetInstance().CurrentCategory == EditCardManager.Category.MIX)
            {
                if (info.IsMateiralBoxManaElement())
                {
                    optionParam.manaPlus = info.selectCount;
                }

                if (info.IsMaterialBoxBreakManaPlusLimitElement())
                {
                    optionParam.manaPlus = 0;
                    optionParam.manaPlusLimit = info.selectCount;
                }
            }
        }
        // With the label off, SetPresentIcon below receives false.
        optionParam.isParamLabelEnabled = false;
        if (info.isDecompoInfo)
        {
            optionParam.isMaterialBoxEnable = true;
        }
        else
        {
            optionParam.isMaterialBoxEnable = false;
        }
        // Uses the full held count with no selection subtracted.
        optionParam.materialBoxCount = info.materiaCardHoldCount;

        if(info.exceedAwakeSkills != null)
        {
            optionParam.isExAwakeEquiped = info.exceedAwakeSkills.Length > 0;
            if(optionParam.isExAwakeEquiped)
            {
                optionParam.exAwakeEquipedNum = info.exceedAwakeSkills.Length;
            }
        }

        m_CharaIconAppend.SetupOption(optionParam, info.rarity, info.type);
        if (info.flashIconType == CardData.FlashIconType.Present) {
            m_CharaIconAppend.SetPresentIcon(optionParam.isParamLabelEnabled);
        }
    }

    /// <summary>
    /// Sets up the icon from a MaterialCardInfo. SetupInfo is filled field by field (rarity,
    /// element, sub-element) instead of being built from an EditCardInfo.
    /// </summary>
    public void InitializeAsMaterial(MaterialCardInfo info)
    {
        iTween.Complete(gameObject);

        if (m_CharaIcon == null)
        {
            m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
            m_CharaIcon.transform.parent = this.transform;
            m_CharaIcon.transform.localPosition = new Vector3(0, 9, 0);
        }

        SetupInfo setupInfo = new SetupInfo();
        setupInfo.rarity = info.Rarity;
        setupInfo.elem = info.Attr;
        //サブ属性チェック
        setupInfo.subElem = info.SubAttr;
        m_CharaIcon.SetupCardIconParam(setupInfo, info.SmallTex);

        if (m_CharaIconAppend == null)
        {
            m_CharaIconAppend = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
            m_CharaIconAppend.transform.parent = this.transform;
            m_CharaIconAppend.transform.localPosition = new Vector3(0, 9, -1);
        }

        CardIconAppend.OptionParam optionParam = new CardIconAppend.OptionParam();
        optionParam.isRarityIconEnabled = true;
        optionParam.isShiftZ_Pos = true;
        // The evolution stamp is always on for material cards, whatever their race.
        optionParam.isEvolStampEnabled = true;
        optionParam.isFavoriteStampEnabled = info.IsFavorite;
        optionParam.isNewIconStampEnabled = false;
        optionParam.isInfiniteEvoIconEnabled = false;
        optionParam.isAwoke = false;
        optionParam.isManaPlusEnabled = true;
        optionParam.manaPlus = info.plusStatus;
        optionParam.manaPlusLimit = info.manaPlusLimit;
        optionParam.isParamLabelEnabled = info.Have;
        // The count label is capped: 7 shows "7", and 12 shows "9+".
        optionParam.text = (info.HasCount <= 9) ? info.HasCount.ToString() : "9+";
        optionParam.isMaterialBoxEnable = false;
        optionParam.isReset = (setupInfo.resetType != 0);
        optionParam.isExAwakeSupporter = setupInfo.m_userDeckData != null ?  setupInfo.m_userDeckData.HasExAwakeSupporter() : false;
        m_CharaIconAppend.SetupOption(optionParam, info.Rarity, info.Attr);
    }

    /// <summary>
    /// Runs InitializeAsSimple, then reduces the character icon to its image and deactivates the
    /// overlay; none of the initializers in this class reactivates it.
    /// </summary>
    public void InitializeAsCharaOnry(EditCardInfo info)
    {
        InitializeAsSimple(info);

        if (m_CharaIcon != null)
        {
            m_CharaIcon.SetCharaImageOnly();
        }

        if (m_CharaIconAppend != null)
        {
            m_CharaIconAppend.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The ATK, HP and COST sort types show that stat; any other sort type, or no manager, shows
    /// the level text.
    /// </summary>
    private string GetSortText(EditCardInfo info)
    {
        if (EL_Singleton<EditCardManager>.GetInstance()==null)
        {
            return CreateLvStr(info.nowLv, info.maxLv);
        }

        EditCardManager.SortType type = EL_Singleton<EditCardManager>.GetInstance().GetSortType();
        if (type == EditCardManager.SortType.ATK)
        {
            return info.attack.ToString();
        }
        else if (type == EditCardManager.SortType.HP)
        {
            return Utils.AdjustZeroAndLessToOne(info.nowHp).ToString();
        }
        else if (type == EditCardManager.SortType.COST)
        {
            return info.cost.ToString();
        }

        return CreateLvStr(info.nowLv, info.maxLv);
    }
    
    /// <summary>
    /// At or above the maximum, returns the max-level string; otherwise returns the CARD_LV string
    /// followed by the number, so level 12 of 50 gives that string plus "12".
    /// </summary>
    private string CreateLvStr(int level, int maxLevel)
    {
        if (level >= maxLevel)
        {
            return string.Empty + GameString.GetString("CARD_PARAM_MAXLV");
        }
        return GameString.GetString("CARD_LV")+level;
    }


    /// <summary>
    /// Removes any existing cover first, so only one cover is tracked, then loads the prefab named
    /// after the enum member and places it at y 10 and Z_VALUE_OF_COVER with unit scale.
    /// </summary>
    public void SetCover(CoverType type)
    {
        ClearCover();
        m_cover = (GameObject)(Instantiate(Resources.Load("Prefabs/Card/_Parts/" + type.ToString())));
        m_cover.transform.parent = this.gameObject.transform;
        m_cover.transform.localPosition = new Vector3(0, 10, Z_VALUE_OF_COVER);
        m_cover.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Can be called when there is no cover. m_cover is set to null at once, because Unity's
    /// Destroy takes effect later in the frame, so IsCovered returns false right away.
    /// </summary>
    public void ClearCover()
    {
        if (m_cover != null)
        {
            Destroy(m_cover);
            m_cover = null;
        }
    }

    /// <summary>
    /// Restores unit scale on both children; m_CharaIcon is used without a null check, so an
    /// initializer must have run first.
    /// </summary>
    public void ShowCaraIcon()
    {
        m_CharaIcon.transform.localScale = Vector3.one;
        if (m_CharaIconAppend != null)
        {
            m_CharaIconAppend.transform.localScale = Vector3.one;
        }
    }
}
