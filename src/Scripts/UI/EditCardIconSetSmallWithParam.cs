/*
 * Builds a small card icon showing a card's stats. The first call instantiates two prefabs as
 * children of this object: a character icon and a parameter label overlay. Later calls reuse both
 * and only refresh their contents. Each call fills the character icon from the card info, then
 * builds an option set and hands it to the overlay. The options cover race stamps, mana plus, HP,
 * attack, cost, deck bonuses and the exceed awake count.
 */
using UnityEngine;

public class EditCardIconSetSmallWithParam : EditCardIconSetLarge
{
    private CardIconAppendWithParam m_cardIconWithParam;

    override public void Initialize(EditCardInfo info, CardRefreshContext context = null)
    {
        if (m_CharaIcon == null)
        {
            // The icon is created only while the field is null, so repeated Initialize calls do
            // not add more children.
            m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
            m_CharaIcon.transform.parent = this.transform;
            m_CharaIcon.transform.localPosition = new Vector3(0, 5.6f, 0);
            m_CharaIcon.transform.localScale = new Vector3(1.25f, 1.25f, 1f);
        }

        SetupInfo setupInfo = new SetupInfo(info);
        m_CharaIcon.SetupCardIconParam(setupInfo, info.smallTex);

        if (m_cardIconWithParam == null)
        {
            m_cardIconWithParam = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconWithParamLabel"))).GetComponent<CardIconAppendWithParam>();
            m_cardIconWithParam.transform.parent = this.transform;
            // Same position and scale as the character icon but offset by -1 on z, so the label
            // overlay sits at a different depth over the icon.
            m_cardIconWithParam.transform.localPosition = new Vector3(0, 5.6f, -1);
            m_cardIconWithParam.transform.localScale = new Vector3(1.25f, 1.25f, 1f);
        }

        CardIconAppend.OptionParam optionParam = new CardIconAppend.OptionParam();
        optionParam.isRarityIconEnabled = true;
        // Each stamp flag is true only when the card's race equals that stamp's own race constant.
        optionParam.isAwakeStampEnabled = info.race == (int)Consts.CARD_RACE.AWAKE;
        optionParam.isEvolStampEnabled = info.race == (int)Consts.CARD_RACE.EVOL;
        optionParam.isExpStampEnabled = info.race == (int)Consts.CARD_RACE.EXP;
        optionParam.isExAwakeStampEnabled = info.race == (int)Consts.CARD_RACE.EXAWAKE;
        optionParam.isManaStampEnabled = info.race == (int)Consts.CARD_RACE.BREAKMANAPLUSLIMIT;

        optionParam.isExAwakeSupporter = info.HasExAwakeSupporter();

        optionParam.isManaPlusEnabled = true;
        optionParam.manaPlus = info.plusStatus;
        optionParam.manaPlusLimit = info.manaPlusLimit;
        optionParam.isParamLabelEnabled = true;
        optionParam.valueHp = info.nowHp;
        optionParam.valueAtk = info.attack;
        optionParam.valueCost = info.cost;
        // Material box cards show the original card's max HP and attack instead of the current
        // values.
        if (info.isMaterialBoxCard)
        {
            optionParam.valueHp = info.Original.maxHealth;
            optionParam.valueAtk = info.Original.maxAttack;
        }

        // Deck bonuses need the player setting, a context and its DeckAwakeSkills; otherwise the
        // additions and context keep their OptionParam defaults.
        if (EL_Singleton<PlayersStatus>.GetInstance().IsDeckPlusStatusEnabled() && context != null && context.DeckAwakeSkills != null)
        {
            int hpAdd = 0, atkAdd = 0;
            GetDeckPlusStatus(info, context, out hpAdd, out atkAdd);
            optionParam.deckAwakeSkillHpAddition = hpAdd;
            optionParam.deckAwakeSkillAtkAddition = atkAdd;
            optionParam.context = context;
        }

        // A null array leaves the equipped flag and count at their defaults; for example, three
        // skills set the flag true and the count to 3.
        if(info.exceedAwakeSkills != null)
        {
            optionParam.isExAwakeEquiped = info.exceedAwakeSkills.Length > 0;
            if(optionParam.isExAwakeEquiped)
            {
                optionParam.exAwakeEquipedNum = info.exceedAwakeSkills.Length;
            }
        }

        m_cardIconWithParam.SetupOption(optionParam, info.rarity, info.type);
    }
}
