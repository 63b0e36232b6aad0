/*
 * Builds a card icon with a parameter label for the extra-awake equip screen.
 * InitializeByEquipCell creates the icon and label from Resources on the first call and reuses
 * them afterwards. Each call refreshes both from one EditCardInfo. Attack, HP and cost are
 * adjusted for the given awake skills, and deck bonuses are added when enabled.
 */
using UnityEngine;

/// <summary>
/// ex達醒カードアイコンのSetクラス（カードアイコン）
/// </summary>
public class EditCardIconSetSmallWithParamAndAwake : EditCardIconSetLarge
{
    /// <summary>
    /// ex達醒付随ラベル：パラメータ付きカードラベルクラス
    /// </summary>
    private CardIconAppendWithParamAndAwake m_cardIconWithParam;

    private readonly string ICON_PREFAB_NAME = "Prefabs/Card/Common/CardIcon";     //カードアイコンのプレハブ元実体場所
    private readonly string LABEL_PREFAB_NAME = "Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/CardIconWithParamAndAwakeLabel";        //カードアイコン付与のラベル用：パラメータ付き

    /// <summary>
    /// カードラベルアクセサ
    /// </summary>
    public CardIconAppendWithParamAndAwake CardIconWithParam { get { return m_cardIconWithParam; } }

    /// <summary>
    /// ex達醒装備で呼ばれる
    /// 強化合成時から借りて来たやつ
    /// </summary>
    /// <param name="info">カード情報</param>
    /// <param name="context">カード画面共通文脈</param>
    /// <param name="exAwakes">覚醒スキルリスト</param>
    public void InitializeByEquipCell(EditCardInfo info, CardRefreshContext context, SkillData[] exAwakes)
    {
        // Created only once, so later calls only refresh its contents. The icon and label both sit
        // at y 60 with 1.25 scale, and the label is at z -1.
        if (this.m_CharaIcon == null)
        {
            this.m_CharaIcon = ((GameObject)(Instantiate(Resources.Load(ICON_PREFAB_NAME)))).GetComponent<CardIconBase>();
            this.m_CharaIcon.transform.parent = this.transform;
            this.m_CharaIcon.transform.localPosition = new Vector3(0, 60, 0);
            this.m_CharaIcon.transform.localScale = new Vector3(1.25f, 1.25f, 1.0f);
        }
        var bufInfo = new SetupInfo(info);
        this.m_CharaIcon.SetupCardIconParam(bufInfo, info.smallTex, null);

        // 表示をカード表示に指定してセットアップ
        if (this.m_cardIconWithParam == null)
        {
            this.m_cardIconWithParam = ((GameObject)Instantiate(Resources.Load(LABEL_PREFAB_NAME))).GetComponent<CardIconAppendWithParamAndAwake>();
            this.m_cardIconWithParam.transform.parent = this.transform;
            this.m_cardIconWithParam.transform.localPosition = new Vector3(0, 60, -1.0f);
            this.m_cardIconWithParam.transform.localScale = new Vector3(1.25f, 1.25f, 1.0f);
        }
        // ラベル表示内容の設定
        var cardParams = new CardIconAppend.OptionParam();
        cardParams.isRarityIconEnabled = true;
        // Each stamp flag tests a different race value, so at most one of these five stamps is on.
        cardParams.isAwakeStampEnabled = (info.race == 2);
        cardParams.isEvolStampEnabled = (info.race == 1);
        cardParams.isExpStampEnabled = (info.race == 3);
        cardParams.isExAwakeStampEnabled = (info.race == 4);
        cardParams.isManaStampEnabled = (info.race == 5);
        cardParams.isExAwakeSupporter = info.HasExAwakeSupporter();
        cardParams.isManaPlusEnabled = true;
        cardParams.manaPlus = info.plusStatus;
        cardParams.manaPlusLimit = info.manaPlusLimit;
        cardParams.isParamLabelEnabled = true;
        cardParams.valueHp = info.nowHp;
        cardParams.valueAtk = info.attack;
        // valueCost is replaced below by the skill-adjusted cost, while baseCost keeps the raw
        // card cost.
        cardParams.valueCost = info.cost; // カードコスト（指定可能）
        cardParams.baseCost = info.cost; // 基本コスト（独自）
        int plusAttack;
        int plusHp;
        // Awake skill bonuses are added on top of the card's HP and attack; for example, attack
        // 100 with plusAttack 20 shows 120.
        AwakeSkillUtils.CalcInclusiveNonEquipAwakeSkillParam(info, exAwakes, out plusAttack, out plusHp);
        cardParams.valueAtk += plusAttack;
        cardParams.valueHp += plusHp;
        cardParams.valueCost = AwakeSkillUtils.CalcInclusiveNonEquipAwakeSkillCost(info, exAwakes); // 条件付き覚醒スキル考慮済コスト（独自）
        // 素材カードのステータス開示
        if (info.isMaterialBoxCard)
        {
            // Material box cards show their original max HP and attack, replacing the
            // skill-adjusted values above.
            cardParams.valueHp = info.Original.maxHealth;
            cardParams.valueAtk = info.Original.maxAttack;
        }
        // デッキ文脈が渡されたとき、デッキバフ計算を実行
        if (EL_Singleton<PlayersStatus>.GetInstance().IsDeckPlusStatusEnabled() && context != null && context.DeckAwakeSkills != null)
        {
            // Reached only when player status allows deck bonuses and a context with deck awake
            // skills is given; otherwise these fields keep their defaults.
            int deckBonusHp;
            int deckBonusAtk;
            GetDeckPlusStatus(info, context, out deckBonusHp, out deckBonusAtk);
            cardParams.deckAwakeSkillHpAddition = deckBonusHp;
            cardParams.deckAwakeSkillAtkAddition = deckBonusAtk;
            cardParams.context = context;
        }

        // 超覚醒パラメータ
        if (info.exceedAwakeSkills != null)
        {
            // A null skill array leaves the flag at its default; a non-empty array sets both the
            // flag and the count.
            cardParams.isExAwakeEquiped = info.exceedAwakeSkills.Length > 0;
            if (cardParams.isExAwakeEquiped)
            {
                cardParams.exAwakeEquipedNum = info.exceedAwakeSkills.Length;
            }
        }

        // 優先スタック算出ステップを実行していない場合は、スキップするように
        cardParams.isCompletePriorCalc = false;

        // 決定
        this.m_cardIconWithParam.SetupOption(cardParams, info.rarity, info.type);
        // The extra-awake equip display is turned off after the label is set up.
        this.m_cardIconWithParam.SetExAwakeEquipActive(false);
    }
}
