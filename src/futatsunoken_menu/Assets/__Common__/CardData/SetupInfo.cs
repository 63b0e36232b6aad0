/*
 * Builds the data a card status view displays from one of several sources: master card data,
 * material data, an owned deck card, a card being edited or a picture book entry. Each constructor
 * copies what its source offers on top of the base defaults. SetImages, CheckHighDefMode and the
 * setters fill the three card textures, and DestroyImages releases them. m_userDeckData is filled
 * whenever voice playback or awake skill lookups need an owned-card record.
 */
using UnityEngine;

public class SetupInfo : SetupInfoBase
{
    public SetupInfo ()
    {
    }
    
    public SetupInfo (CardData cardData) : base(cardData)
    {
        // Creates a minimal UserDeckData that holds only the voice and card id, with userId 0, so
        // m_userDeckData is never null for this card.
        UserDeckData userDeckData = new UserDeckData();
        userDeckData.voice      = cardData.voice;
        userDeckData.cardId     = cardData.cardId;
        userDeckData.userId     = 0;
        m_userDeckData      = userDeckData;
    }
    
    /// <summary>
    /// Every field the material data does not supply comes from a newly constructed CardData; only
    /// rarity and the two attributes come from matData.
    /// </summary>
    public SetupInfo (MaterialCardData matData) : base(new CardData())
    {
        rarity                  = matData.rarity;
        elem                    = matData.attr;
        subElem                 = matData.subAttr;
    }
    
    public SetupInfo (UserDeckData userCardData)
        : base(userCardData)
    {
        lv_now                  = userCardData.level;
        lv_max                  = userCardData.maxLv;
        hp                      = (int)userCardData.health;
        atk                     = (int)userCardData.attack;
        exp_req_max             = userCardData.maxReqExp;
        awakeSkillLevel         = userCardData.awakeSkillLevel;
        hpAddition              = userCardData.healthAddition;
        atkAddition             = userCardData.attackAddition;
        costBoost               = userCardData.costBonus;

        // 所有カード覚醒スキル取得等で使用
        m_userDeckData = userCardData;
    }
    
    /// <summary>
    /// Runs the UserDeckData constructor on info.Original first, then replaces exp_req_max, hp and
    /// elem with the edited values and adds the other edit-time fields.
    /// </summary>
    public SetupInfo (EditCardInfo info)
        : this((UserDeckData)info.Original)
    {
        //  変更情報の追加
        exp_now                 = info.totalExp;
        exp_req_max             = info.maxReqExp;
        exp_next                = info.getNextRestExp();
        hp                      = info.nowHp;
        elem                    = info.type;
        evolNum                 = info.evolNo;
        evolMax                 = info.evolMax;
        plusStatus              = info.plusStatus;
        manaPlusLimit           = info.manaPlusLimit;
        race                    = info.race;
        isMaterialBoxCard       = info.isMaterialBoxCard;
        isSelected              = info.IsSelected;
    }
    
    public SetupInfo (PictBookCardData pbCardData, bool isPlayVoice = false) : base(pbCardData)
    {
        // A maxLevel of 0 falls back to rarity × 10; for example, rarity 5 gives lv_max 50.
        lv_max                  = pbCardData.maxLevel == 0 ? pbCardData.rarity * 10 : pbCardData.maxLevel;
        
        if( isPlayVoice )
        {
            UserDeckData userDeckData = new UserDeckData();
            userDeckData.voice      = pbCardData.voice;
            userDeckData.cardId     = pbCardData.cardId;
            userDeckData.userId     = 0;
            m_userDeckData      = userDeckData;
        }
    }

    public void SetLvAsOne()
    {
        lv_now = 1;
    }

    public void SetMaxParam (CardData card)
    {
        hp = card.maxHealth;
        atk = card.maxAttack;
    }

    public void SetCardNo (int index)
    {
        cardNo = index;
    }

    /// <summary>
    /// exp_next holds the exp still needed, not the threshold: now 120 and next 200 give exp_next
    /// 80.
    /// </summary>
    public void SetExpInfo (int now, int next)
    {
        exp_now = now;
        exp_next = next - now;
    }

    public void SetImages (Texture2D[] texArray, int rarity)
    {
        if (texArray == null || texArray.Length < 1)
        {
            return;
        }
        // Switches on the last index. Length 1 sets the middle image. Length 2 sets middle and
        // big, and rarity 11 or more also reuses the big image as the high image. Length 3 picks
        // the high image through CheckHighDefMode. Longer arrays match no case and set nothing.
        int length = texArray.Length - 1;
        int num = length;
        switch (num)
        {
        case 0:
            SetMiddleCardImage(texArray[0]);
            break;

        case 1:
            SetMiddleCardImage(texArray[0]);
            SetBigCardImage(texArray[1]);
            if (rarity >= 11)
            {
                SetBigHighCardImage(texArray[1]);
            }
            break;
        case 2:
            CheckHighDefMode(texArray[1], texArray[2]);
            SetMiddleCardImage(texArray[0]);
            SetBigCardImage(texArray[1]);
            break;
        }
    }

    public void DestroyImages ()
    {
        Utils.DestroyTexture(ref bigImageHigh);
        Utils.DestroyTexture(ref card);
        Utils.DestroyTexture(ref bigImage);
    }

    /// <summary>
    /// A null texture is ignored, so the image already stored stays. SetBigCardImage and
    /// SetBigHighCardImage follow the same rule.
    /// </summary>
    public void SetMiddleCardImage (Texture2D tex)
    {
        if (tex == null)
        {
            return;
        }
        card = tex;
    }

    public void SetBigCardImage (Texture2D tex)
    {
        if (tex == null)
        {
            return;
        }
        bigImage = tex;
    }

    public void SetBigHighCardImage (Texture2D tex)
    {
        if (tex == null)
        {
            return;
        }
        bigImageHigh = tex;
    }

    /// <summary>
    /// With no high-quality image, the big image serves as the high image. Otherwise the
    /// high-quality image is used only when the PlayersStatus singleton exists and its high-quality
    /// texture mode is on.
    /// </summary>
    public void CheckHighDefMode (Texture2D bigImg, Texture2D HighImg = null)
    {
        if (HighImg == null)
        {
            SetBigHighCardImage(bigImg);
            return;
        }
        PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
        if (playersStatus != null && playersStatus.IsHighQualityTextureMode)
        {
            SetBigHighCardImage(HighImg);
        }
        else
        {
            SetBigHighCardImage(bigImg);
        }
    }
}
