/*
 * Holds every value a card status view displays: levels, exp, stats, cost, attributes, rarity,
 * evolution, status limit data, skill names and texts, awake skills, textures, voice and display
 * flags, and next/prev navigation callbacks. The parameterless constructor fills placeholders:
 * [DefaultText] strings, -1 for levels and exp, and 1 for stats and cost. The CardData constructor
 * chains to it and copies the master data. CheckAS, CheckSS, CheckAS2 and CheckSS2 resolve each
 * skill, and when a skill is missing they use a localized "none" label with empty detail text. All
 * fields are public and mutable, and SetupInfo overwrites them after construction.
 */
using System;
using UnityEngine;

public class SetupInfoBase
{
    public int      lv_now;
    public int      lv_max;
    public int      exp_now;
    /// <summary>
    /// As set through SetExpInfo, this is the exp still needed, not the target value.
    /// </summary>
    public int      exp_next;
    public int      exp_req_max;
    public int      hp;
    public int      atk;
    public int      cost;
    public int      hpAddition;
    public int      atkAddition;
    /// <summary>
    /// Added on top of hp by LegendModeHpMax; advancedAtkAddition does the same for atk in
    /// LegendModeAtk.
    /// </summary>
    public int      advancedHpAddition;
    public int      advancedAtkAddition;
    public int      costBoost;
    public int      race;
    public int      rarity;
    public int      cardNo;
    public int      evolNum;
    public int      evolMax;
    public int      elem;
    public int      subElem;
    public string   name;
    /// <summary>
    /// Set when BasisRarity is 9 or more.
    /// </summary>
    public bool     isExtra;
    public string   breedName;
    //ステータス上限解放
    public int      plusStatus;
    public int      plusStatusLimit;
    public int      plusLmtType;
    public int      plusLmtValue;
    public int      manaPlusLimit;
    public bool     isMaterialBoxCard; // 素材BOXのカードか
    public bool     isSelected;         // 選択中か
    /// <summary>
    /// Null by default; isNext and isPrev are separate flags, also false by default.
    /// </summary>
    public Action   onNext;
    public Action   onPrev;
    public bool     isNext;
    public bool     isPrev;

    // 覚醒カード用ステータス
    public int awakeSkillLevel;
    public SkillData[] awakeSkills;         // 通常覚醒用以外は含まない
    public SkillData[] advancedAwakeSkills;
    public SkillData[] exceedAwakeSkills;   // 通常覚醒用
    public int exceedAwakeSkillSlotNum;     // 通常覚醒用スロット数

    // ツールチップで利用するスキル文言
    public string   skill_1;
    public string   skill_2;
    public string   skill_1_detail;
    public string   skill_2_detail;

    public string   AdvancedAnswerSkillName;
    public string   AdvancedAnswerSkillDetail;
    public string   AdvancedSkillName;
    public string   AdvancedSkillDetail;

    public bool     is_skill_1_enable_version   = true;
    public bool     is_skill_2_enable_version   = true;
    public bool     is_AdvancedSkill_enable_version = true;
    public bool     is_AdvancedAnswerSkill_enable_version = true;
    public bool     isLegendModeButtonEnabled;

    /// <summary>
    /// Defaults to 1, becomes 0 when there is no special skill, and otherwise holds the skill's
    /// timing cast to int. adSpSkill_timing follows the same rule.
    /// </summary>
    public int      skill_2_timing;
    public int      adSpSkill_timing;
    public string   extensionEffectName;
    public int      extensionEffectVersion;

    /// <summary>
    /// Filled through the SetupInfo image setters and released by DestroyImages.
    /// </summary>
    public Texture2D    bigImageHigh;
    public Texture2D    card;
    public Texture2D    bigImage;
    public string       m_characterVoiceName;
    public UserDeckData m_userDeckData;
    public bool         m_isShowVoiceButton;
    public int          m_collectionId;
    public string       m_firstAppearEventName;
    public string       m_description;                      //　説明(ステータスビューでは未使用)
    public bool         m_isShowDetailButton;
    public bool         IsShowChangeView;
    public bool         IsAwokeChara;

    public int resetType;

    /// <summary>
    /// フィールドの初期化
    /// </summary>
    public SetupInfoBase ()
    {
        // A value of -1 marks a level or exp that was never filled; stats and cost start at 1.
        lv_now                      = -1;
        lv_max                      = -1;
        exp_now                     = -1;
        exp_next                    = -1;
        exp_req_max                 = 1;
        hp                          = 1;
        atk                         = 1;
        cost                        = 1;
        isExtra                     = false;
        breedName                   = "[DefaultText]Breed Name";
        plusStatus                  = 0;
        plusStatusLimit             = 0;
        plusLmtType                 = 0;
        plusLmtValue                = 0;
        manaPlusLimit               = 0;
        isMaterialBoxCard           = false;
        isSelected                  = false;
        onNext                      = null;
        onPrev                      = null;
        isNext                      = false;
        isPrev                      = false;
        hpAddition                  = 0;
        atkAddition                 = 0;
        advancedHpAddition          = 0;
        advancedAtkAddition         = 0;
        costBoost                   = 0;
        awakeSkillLevel             = 0;
        awakeSkills                 = null;
        advancedAwakeSkills         = null;
        exceedAwakeSkills           = null;
        exceedAwakeSkillSlotNum     = 0;
        race                        = 0;
        rarity                      = 1;
        cardNo                      = 0;
        evolNum                     = 0;
        evolMax                     = 1;
        elem                        = 0;
        subElem                     = 0;
        name                        = "[DefaultText]name";
        skill_1                     = "[DefaultText]defalt AS";
        skill_1_detail              = "[DefaultText] detail AS";
        is_skill_1_enable_version   = true;
        AdvancedAnswerSkillName     = "[Default Text]default AS2";
        AdvancedAnswerSkillDetail   = "[Default Text]detail AS2 ";
        is_AdvancedAnswerSkill_enable_version = true;
        skill_2                     = "[DefaultText]defalt AS";
        skill_2_detail              = "[DefaultText] detail AS";
        skill_2_timing              = 1;
        is_skill_2_enable_version   = true;
        AdvancedSkillName           = "[DefaultText]defalt AS";
        AdvancedSkillDetail         = "[DefaultText] detail AS";
        adSpSkill_timing            = 1;
        is_AdvancedSkill_enable_version = true;
        isLegendModeButtonEnabled   = false;
        card                        = null;
        bigImage                    = null;
        bigImageHigh                = null;
        IsShowChangeView            = false;
        IsAwokeChara                = false;
    }
    
    /// <summary>
    /// this() runs first, so every field not copied here keeps its placeholder; for example, lv_now
    /// and the exp values stay -1.
    /// </summary>
    public SetupInfoBase (CardData cardData) : this()
    {
        hp                          = cardData.minHealth;
        atk                         = cardData.minAttack;
        cost                        = cardData.cost;
        elem                        = cardData.BasisAttr;
        subElem                     = cardData.BasisSubAttr;
        evolNum                     = cardData.evoNow;
        evolMax                     = cardData.evoMax;
        name                        = cardData.name;
        breedName                   = cardData.breedName;
        rarity                      = cardData.BasisRarity;
        // Rarity 9 gives true and rarity 8 gives false.
        isExtra                     = cardData.BasisRarity >= 9;
        plusStatus                  = cardData.plusStatus;
        plusStatusLimit             = cardData.plusStatusLimit;
        plusLmtType                 = cardData.plusLmtType;
        plusLmtValue                = cardData.plusLmtValue;
        manaPlusLimit               = cardData.manaPlusLimit;
        awakeSkills                 = cardData.AwakeSkills;
        advancedAwakeSkills         = cardData.GetAdvancedStatusSkills();
        advancedHpAddition          = cardData.advancedHealthAddition;
        advancedAtkAddition         = cardData.advancedAttackAddition;
        exceedAwakeSkills           = cardData.exceedAwakeSkills;
        exceedAwakeSkillSlotNum     = cardData.exceedAwakeSkillSlotNum;

        // The skill texts are filled first, then the enable flags are copied from their own
        // CardData fields; a skill can have text while its flag is false.
        CheckAS(cardData.answerSkillData);
        CheckSS(cardData.spSkillData);

        CheckAS2(cardData.GetAdvancedAnswerSkillList());
        CheckSS2(cardData.m_advancedSpSkillData);

        is_skill_1_enable_version   = cardData.answerSkillEnabled;
        is_skill_2_enable_version   = cardData.specialSkillEnabled;
        is_AdvancedAnswerSkill_enable_version = cardData.advancedAnswerSkilllEnabled;
        is_AdvancedSkill_enable_version = cardData.advancedSpecialSkillEnabled;

        extensionEffectName         = cardData.extensionEffectName;
        extensionEffectVersion      = cardData.extensionEffectVersion;

        isLegendModeButtonEnabled   = cardData.isEnabledLegendModeButton;
        m_characterVoiceName        = cardData.characterVoiceName;              //キャラボイス再生名

        m_isShowVoiceButton         = cardData.isShowVoiceButton;               //ボイスボタン再生非表示フラグ
        m_collectionId              = cardData.collectionId;
        m_firstAppearEventName      = cardData.firstAppearEventName;
        m_description               = cardData.text;                            //　説明(ステータスビューでは未使用)
        m_isShowDetailButton        = cardData.isShowDetailButton;
        IsShowChangeView            = cardData.IsShowChangeView;
        IsAwokeChara                = cardData.IsAwokeChara();
    }

    /// <summary>
    /// 限界解放モード時のHP
    /// </summary>
    public int LegendModeHpMax
    {
        get
        {
            // For example, hp 1000 with advancedHpAddition 200 gives 1200.
            return hp + advancedHpAddition;
        }
    }

    /// <summary>
    /// 限界解放モード時のATK
    /// </summary>
    public int LegendModeAtk
    {
        get
        {
            return atk + advancedAtkAddition;
        }
    }

    /// <summary>
    /// AS
    /// </summary>
    protected void CheckAS(SkillData answerSkillData)
    {
        // With a skill, its name and text are copied; with null, the GACHA_SKILL_NONE string is
        // used and the detail is empty.
        if (answerSkillData != null)
        {
            skill_1 = answerSkillData.name;
            skill_1_detail = answerSkillData.text;
        }
        else
        {
            skill_1 = GameString.GetString("GACHA_SKILL_NONE");
            skill_1_detail = String.Empty;
        }
    }

    /// <summary>
    /// AS2
    /// </summary>
    protected void CheckAS2(SkillData[] advASData)
    {
        // Only the first entry of the advanced answer skill list is shown; a null array gives the
        // "none" label.
        if (advASData != null)
        {
            AdvancedAnswerSkillName = advASData[0].name;
            AdvancedAnswerSkillDetail = advASData[0].text;
        }
        else
        {
            AdvancedAnswerSkillName = GameString.GetString("GACHA_SKILL_NONE");
            AdvancedAnswerSkillDetail = String.Empty;
        }
    }

    /// <summary>
    /// SS
    /// </summary>
    protected void CheckSS(SkillData specialSkillData)
    {
        if (specialSkillData != null)
        {
            skill_2 = specialSkillData.name;
            skill_2_detail = specialSkillData.text;
            // The timing is stored as an int. A missing skill sets 0, which differs from the
            // constructor default of 1.
            skill_2_timing = (int)specialSkillData.timing;
        }
        else
        {
            skill_2 = GameString.GetString("GACHA_SKILL_NONE");
            skill_2_detail = String.Empty;
            skill_2_timing = 0;
        }
    }

     /// <summary>
     /// SS2
     /// </summary>
    protected void CheckSS2(SkillData advancedSpecialSkillData)
    {
        if (advancedSpecialSkillData != null)
        {
            AdvancedSkillName = advancedSpecialSkillData.name;
            AdvancedSkillDetail = advancedSpecialSkillData.text;
            adSpSkill_timing = (int)advancedSpecialSkillData.timing;
        }
        else
        {
            AdvancedSkillName = GameString.GetString("GACHA_SKILL_NONE");
            AdvancedSkillDetail = String.Empty;
            adSpSkill_timing = 0;
        }
    }
}
