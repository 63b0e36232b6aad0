/*
 * Builds a large card icon under this object from a large character icon and a large overlay, each
 * created on demand. Initialize shows full stats (HP, attack, cost, mana plus) plus
 * deck-awake-skill bonuses. InitializeHideStatus removes the overlay entirely.
 * InitializeHideStatusWithRarity rebuilds the overlay with only stamps and rarity, and its
 * parameter field hidden. m_CharaIcon is created only once, so whichever initializer runs first
 * decides its prefab and position for the life of this object.
 */
using UnityEngine;

public class EditCardIconSetLarge : CardIconSetBase
{
    protected CardIconBase m_CharaIcon;
    private CardIconAppendLarge m_CharaIconAppend;

    private GameObject m_labelObj;
    private GameObject m_cover;

    /// <summary>
    /// Rarity position used when the parameter field is hidden.
    /// </summary>
    private readonly Vector3 RARITY_NO_PARAM_POS = new Vector3(49.3f, -105.9f, 0);

    override public void Initialize(EditCardInfo info, CardRefreshContext context = null)
    {
        if (m_CharaIcon == null)
        {
            m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconLarge"))).GetComponent<CardIconLarge>();
            m_CharaIcon.transform.parent = this.transform;
            m_CharaIcon.transform.localPosition = new Vector3(0, 11, 0);
            m_CharaIcon.transform.localScale = Vector3.one;

        }

        SetupInfo setupInfo = new SetupInfo(info);
        m_CharaIcon.SetupCardIconParam(setupInfo, info.middleTex);

        if (m_CharaIconAppend == null)
        {
            m_CharaIconAppend = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppendLarge"))).GetComponent<CardIconAppendLarge>();
            m_CharaIconAppend.transform.parent = this.transform;
            m_CharaIconAppend.transform.localPosition = new Vector3(0, 1, -1);
            m_CharaIconAppend.transform.localScale = Vector3.one;
        }

        CardIconAppendLarge.OptionParam optionParam = new CardIconAppendLarge.OptionParam();
        optionParam.isRarityIconEnabled = true;
        optionParam.isAwakeStampEnabled = info.race == (int)Consts.CARD_RACE.AWAKE;
        optionParam.isEvolStampEnabled = info.race == (int)Consts.CARD_RACE.EVOL;
        optionParam.isExpStampEnabled = info.race == (int)Consts.CARD_RACE.EXP;
        optionParam.isExAwakeStampEnabled = info.race == (int)Consts.CARD_RACE.EXAWAKE;
        optionParam.isManaStampEnabled = info.race == (int)Consts.CARD_RACE.BREAKMANAPLUSLIMIT;

        optionParam.isManaPlusEnabled = true;
        optionParam.manaPlus = info.plusStatus;
        optionParam.manaPlusLimit = info.manaPlusLimit;
        optionParam.isParamLabelEnabled = true;
        optionParam.valueHp = info.nowHp;
        optionParam.valueAtk = info.attack;
        optionParam.valueCost = info.cost;
        optionParam.isReset = (info.resetType != 0);
        optionParam.isExAwakeSupporter = info.HasExAwakeSupporter();

        // Material-box cards show the original card's maximum HP and attack instead of current
        // values.
        if (info.isMaterialBoxCard)
        {
            optionParam.valueHp = info.Original.maxHealth;
            optionParam.valueAtk = info.Original.maxAttack;
        }

        // Deck bonuses are filled through GetDeckPlusStatus only when PlayersStatus enables them
        // and the context carries deck awake skills; otherwise the bonus fields keep their
        // defaults and no context is passed.
        if (EL_Singleton<PlayersStatus>.GetInstance().IsDeckPlusStatusEnabled() && context != null && context.DeckAwakeSkills != null)
        {
            int hpAdd = 0, atkAdd = 0;
            GetDeckPlusStatus(info, context, out hpAdd, out atkAdd);
            optionParam.deckAwakeSkillHpAddition = hpAdd;
            optionParam.deckAwakeSkillAtkAddition = atkAdd;
            optionParam.context = context;
        }

        if(info.exceedAwakeSkills != null)
        {
            optionParam.isExAwakeEquiped = info.exceedAwakeSkills.Length > 0;
            if(optionParam.isExAwakeEquiped)
            {
                optionParam.exAwakeEquipedNum = info.exceedAwakeSkills.Length;
            }
        }
        optionParam.isAwoke = info.Original.IsAwokeChara();

        // The overlay is reused here, so its parameter field is switched on explicitly every time.
        m_CharaIconAppend.SetActiveParamField(true);
        m_CharaIconAppend.SetupOption(optionParam, setupInfo.rarity, setupInfo.elem);
        if (info.flashIconType == CardData.FlashIconType.Present) {
            m_CharaIconAppend.SetPresentIcon();
        }
    }

    public void InitializeHideStatus(EditCardInfo info)
    {
        if (m_CharaIcon == null)
        {
            m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconLarge"))).GetComponent<CardIconLarge>();
            m_CharaIcon.transform.parent = this.transform;
            m_CharaIcon.transform.localPosition = new Vector3(0, 0, 0);
        }

        SetupInfo setupInfo = new SetupInfo(info);
        m_CharaIcon.SetupCardIconParam(setupInfo, info.middleTex);

        // The overlay is destroyed, and a later Initialize creates a new one from the prefab.
        if (m_CharaIconAppend != null)
        {
            Destroy(m_CharaIconAppend.gameObject);
            m_CharaIconAppend = null;
        }
        if (info.flashIconType == CardData.FlashIconType.Present) {
            m_CharaIcon.SetPresentIcon();
        }
    }

    public void InitializeHideStatusWithRarity(EditCardInfo info)
    {
        //just 1st time create large icon....
        if (m_CharaIcon == null)
        {
            m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconLargeForSelectEvol"))).GetComponent<CardIconLarge>();
            m_CharaIcon.transform.parent = this.transform;
            m_CharaIcon.transform.localPosition = Vector3.zero;
            m_CharaIcon.transform.localScale = Vector3.one;
        }

        SetupInfo setupInfo = new SetupInfo(info);
        m_CharaIcon.SetupCardIconParam(setupInfo, info.middleTex);

        // The overlay is always destroyed and rebuilt, so it starts from a fresh prefab before its
        // parameter field is hidden and its rarity is moved.
        if (m_CharaIconAppend != null)
        {
            Destroy(m_CharaIconAppend.gameObject);
            m_CharaIconAppend = null;
        }

        if (m_CharaIconAppend == null)
        {
            m_CharaIconAppend = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppendLarge"))).GetComponent<CardIconAppendLarge>();
            m_CharaIconAppend.transform.parent = this.transform;
            m_CharaIconAppend.transform.localPosition = new Vector3(0, 1, -1);
            m_CharaIconAppend.transform.localScale = Vector3.one;
        }

        CardIconAppendLarge.OptionParam optionParam = new CardIconAppendLarge.OptionParam();
        optionParam.isRarityIconEnabled = true;
        optionParam.isAwakeStampEnabled = info.race == (int)Consts.CARD_RACE.AWAKE;
        optionParam.isEvolStampEnabled = info.race == (int)Consts.CARD_RACE.EVOL;
        optionParam.isExpStampEnabled = info.race == (int)Consts.CARD_RACE.EXP;
        optionParam.isExAwakeStampEnabled = info.race == (int)Consts.CARD_RACE.EXAWAKE;
        optionParam.isManaStampEnabled = info.race == (int)Consts.CARD_RACE.BREAKMANAPLUSLIMIT;

        optionParam.isManaPlusEnabled = false;
        optionParam.isParamLabelEnabled = false;
        optionParam.isReset = (info.resetType != 0);
        optionParam.isExAwakeSupporter = info.HasExAwakeSupporter();

        m_CharaIconAppend.SetupOption(optionParam, setupInfo.rarity, setupInfo.elem);
        m_CharaIconAppend.SetActiveParamField(false);
        m_CharaIconAppend.ChnageRarityPosition(RARITY_NO_PARAM_POS);
    }

    /// <summary>
    /// Needs m_CharaIcon, which exists only after one of the initializers has run.
    /// </summary>
    public void SetCharaIconColor(Color color)
    {
        m_CharaIcon.SetCharaColor(color);
    }

    /// <summary>
    /// Scales only the character icon and leaves the overlay unchanged; like SetCharaIconColor, it
    /// needs an initializer to have run first.
    /// </summary>
    public void SetCharaIconLocalScale(Vector3 scale)
    {
        m_CharaIcon.transform.localScale = scale;
    }
}
