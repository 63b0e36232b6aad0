/*
 * Wraps one UserCardData, held as Original, so the card edit screens can show and pick cards,
 * whether owned cards, bulk-evolve materials or decomposition materials. The three constructors
 * fill Original and then call Initialize, which copies the normalized name, image names and skill
 * fields into cached properties once; most other properties read Original live each time. Favorite
 * state lives in PlayersStatus and textures in EditCardTextureManager, both keyed by this card's
 * ids, and per-deck order is kept locally in deckParam. IsEvolable marks material candidates as
 * selected while it checks them and then undoes those marks, so a call leaves selection state as
 * it found it.
 */
using System.Collections.Generic;
using System.Linq;
using EL;
using UnityEngine;

// カード編集画面で使うカードの情報
[System.Serializable]
public class EditCardInfo
{
    /// <summary>
    /// Set true only by the decomposition-material constructor; decompoBaseUserCardID is filled by
    /// that constructor alone.
    /// </summary>
    public bool isDecompoInfo;
    public long decompoBaseUserCardID;
    /// <summary>
    /// One slot per deck, indexed by deck number and sized from GameManager when the object is
    /// built; 0 means not in that deck, since IsInAnyDeck treats only values above 0 as membership.
    /// </summary>
    private int[] deckParam = new int[EL_Singleton<GameManager>.GetInstance().GetMaxDeckNum()];
    /// <summary>
    /// Cells that asked to be redrawn when the small texture is replaced; filled by
    /// EntryRefreshCharaOnUpdateSmallTex and read by OnRefreshChara.
    /// </summary>
    private List<InventoryCardCell> m_inventoryCells = new List<InventoryCardCell>();

    // カード編集画面で使うデータ
    public EditCardInfo(UserCardData originalData)
    {
        // Original must be set before Initialize, because Initialize reads Original and not its
        // own parameter.
        Original = originalData;
        Initialize(Original);
    }

    // 合成対象カード素材用コンストラクタ
    public EditCardInfo(BulkEvolveMaterialCardData data)
    {
        // Builds a minimal card from material data; every UserCardData field not assigned below
        // keeps the default that UserCardData gives it.
        Original = new UserCardData();
        Original.cardId = data.id;
        Original.smallImg = data.image;
        Original.rarity = data.rarity;
        Original.attr = data.attr;
        Original.SetSubAttribute(data.subAttr);
        Original.materiaCardHoldCount = data.count;
        Original.race = data.race;
        Original.middleImg = data.middleImg;
        Original.middleImg2 = data.middleImg2;
        // Marking it a material box card makes IsEvolable skip the max-level rule and count it
        // through selectCount instead of IsSelected.
        Original.isMaterialBoxCard = true;
        Initialize(Original);
    }

	// 分解マテリアル素材用コンストラクタ
	public EditCardInfo(DecompoMaterialCardData _data, long _decompoBaseUserCardID)
	{
		Original = new UserCardData();
		Original.name = _data.name;
		Original.cardId = _data.id;
		Original.smallImg = _data.image;
		Original.rarity = _data.rarity;
		Original.attr = _data.attr;
		Original.SetSubAttribute(_data.subAttr);
		Original.materiaCardHoldCount = _data.count;
		Original.race = _data.race;
		// Health and attack are set to zero on purpose, so decomposition materials show no stats.
		Original.health = 0;
		Original.attack = 0;

		isDecompoInfo = true;
		decompoBaseUserCardID = _decompoBaseUserCardID;

		Initialize(Original);
	}



    // カード編集画面で使うデータ（最初期化）
    public void Clear()
    {
        // Resets selection and favorite permission and drops registered cells; deck orders in
        // deckParam are kept.
        OnRemoved();
        m_inventoryCells.Clear();
    }

    public void OnRemoved()
    {
        // selectCount writes through to Original, so the reset is seen by anything else holding
        // the same UserCardData.
        IsSettableFavorite = true;
        IsSelected = false;
        selectCount = 0;
    }

    // 内部初期化用
    private void Initialize(UserCardData data)
    {
        // Reads Original, not data, so callers must assign Original first, as every constructor
        // does.
        normalName = Utils.TransrateNormalizeString(Original.name);
        imageNameBig = Original.getBigImageName();
        imageNameMiddle = Original.getMiddleImageName();
        imageNameMiddle2 = Original.getMiddleImage2Name();
        imageNameSmall = Original.getSmallImageName();

        if (Original.answerSkillData != null)
        {
            skillTypeAS = Original.answerSkillData.type;
            skillNameAS = Original.answerSkillData.name;
            skillTextAS = Original.answerSkillData.text;
        }
        else
        {
            // NONE marks "no answer skill"; name and text keep their earlier values, which are
            // unset on a fresh object.
            skillTypeAS = (int)OwnerData.TYPE.NONE;
        }

        SkillData[] advancedAnswerSkillList = Original.GetAdvancedAnswerSkillList();
        if (advancedAnswerSkillList != null)
        {
            // Only the first advanced answer skill is shown, and a non-null list must hold at
            // least one entry, since index 0 is read with no length check.
            skillTypeAdAS = advancedAnswerSkillList[0].type;
            skillNameAdAS = advancedAnswerSkillList[0].name;
            skillTextAdAS = advancedAnswerSkillList[0].text;
        }
        else
        {
            skillTypeAdAS = (int)OwnerData.TYPE.NONE;
        }
        if (Original.spSkillData != null)
        {
            skillTypeSP = Original.spSkillData.type;
            skillNameSP = Original.spSkillData.name;
            skillTextSP = Original.spSkillData.text;
            // Timing is stored as int so the screen can compare it without the skill data type.
            skillTimingSP = (int)Original.spSkillData.timing;
        }
        else
        {
            skillTypeSP = (int)OwnerData.TYPE.NONE;
        }

        if (Original.m_advancedSpSkillData != null)
        {
            skillTypeAdSP = Original.m_advancedSpSkillData.type;
            skillNameAdSP = Original.m_advancedSpSkillData.name;
            skillTextAdSP = Original.m_advancedSpSkillData.text;
            skillTimingAdSP = (int)Original.m_advancedSpSkillData.timing;
        }
        else
        {
            skillTypeAdSP = (int)OwnerData.TYPE.NONE;
        }

        // Enable flags are copied once; later changes on Original are not seen here until
        // Initialize runs again.
        skillEnableAdSP = Original.advancedSpecialSkillEnabled;
        skillEnableSP = Original.specialSkillEnabled;
        skillEnableAS = Original.answerSkillEnabled;
        skillEnableAdAS = Original.advancedAnswerSkilllEnabled;
		legendModeButtonEnabled = Original.isEnabledLegendModeButton;

        IsSettableFavorite = true;
        IsSelected = false;
        // A fresh card starts with no cells registered for small-texture refresh.
        m_inventoryCells.Clear();
    }

    /// <summary>
    /// Gives Original to code that expects its UserDeckData type, without copying.
    /// </summary>
    public UserDeckData AsDeckData
    {
        get
        {
            return Original;
        }
    }

    public UserCardData Original { get; private set; }

    /// <summary>
    /// Swaps Original without running Initialize, so the cached name, image names and skill fields
    /// keep the values taken from the earlier data, while the read-through properties switch at
    /// once.
    /// </summary>
    public void SetNewUserCardData(UserCardData userCardData)
    {
        Original = userCardData;
    }

    public string name
    {
        get
        {
            return Original.name;
        }
    }

    public string normalName { get; private set; }

    public long id
    {
        get
        {
            return Original.id;
        }
    }

    public int cardID
    {
        get
        {
            return Original.cardId;
        }
    }

    public int baseCharaId
    {
        get
        {
            return Original.baseCharaId;
        }
    }

    public int charaID
    {
        get
        {
            return Original.charaId;
        }
    }

    /// <summary>
    /// The card's attribute, exposed under the name type.
    /// </summary>
    public int type
    {
        get
        {
            return Original.attr;
        }
    }

    public int subAttr
    {
        get
        {
            return Original.GetSubAttribute();
        }
    }

    public int rarity
    {
        get
        {
            return Original.rarity;
        }
    }

    public int nowLv
    {
        get
        {
            return Original.level;
        }
    }

    public int maxLv
    {
        get
        {
            return Original.maxLv;
        }
    }

    public int maxReqExp
    {
        get
        {
            return Original.maxReqExp;
        }
    }

    public int nowHp
    {
        get
        {
            return Original.health;
        }
    }

    public int maxHp
    {
        get
        {
            return Original.maxHealth;
        }
    }

    public int attack
    {
        get
        {
            return Original.attack;
        }
    }

    public int cost
    {
        get
        {
            return Original.cost;
        }
    }

    public int price
    {
        get
        {
            return Original.price;
        }
    }

    /// <summary>
    /// Favorite is kept by PlayersStatus under the user card id, not on Original. Get gives 1 or 0;
    /// set does nothing while IsSettableFavorite is false, and any value above 0 marks the card
    /// while 0 or below clears it.
    /// </summary>
    public int favorite
    {
        get
        {
            return EL_Singleton<PlayersStatus>.GetInstance().chkFavoriteCard(id) ? 1 : 0;
        }
        set
        {
            if (IsSettableFavorite)
            {
                EL_Singleton<PlayersStatus>.GetInstance().setFavoriteCard(id, value > 0);
            }
        }
    }

    public int race
    {
        get
        {
            return Original.race;
        }
    }

    /// <summary>
    /// Reads the card's status field; the property name does not change what value is returned.
    /// </summary>
    public int isNew
    {
        get
        {
            return Original.status;
        }
    }

    public int resetType
    {
        get
        {
            return Original.resetType;
        }
    }

    public long acquiredUnixTime
    {
        get
        {
            return Original.acquiredUnixTime;
        }
    }

    public string imageNameBig { get; private set; }

    public string imageNameMiddle { get; private set; }

    public string imageNameMiddle2 { get; private set; }

    public string imageNameSmall { get; private set; }

    public int skillTypeSP { get; private set; }

    public int skillTypeAdSP { get; private set; }

    public int skillTypeAS { get; private set; }

    public int skillTypeAdAS { get; private set; }

    public string skillNameAdSP { get; private set; }

    public string skillNameSP { get; private set; }

    public string skillNameAS { get; private set; }

    public string skillNameAdAS { get; private set; }

    public string skillTextAdSP { get; private set; }

    public string skillTextSP { get; private set; }

    public string skillTextAS { get; private set; }

    public string skillTextAdAS { get; private set; }

    public int skillTimingAdSP { get; private set; }

    public int skillTimingSP { get; private set; }
    
    public bool skillEnableSP { get; private set; }

    public bool skillEnableAS { get; private set; }

    public bool skillEnableAdSP { get; private set; }

    public bool skillEnableAdAS { get; private set; }

    public bool legendModeButtonEnabled { get; private set; }

    public float compoCostRatio
    {
        get
        {
            return Original.compoCostRatio;
        }
    }

    public int finalCompoExp
    {
        get
        {
            return Original.final_compoExp;
        }
    }

    public int finalAttrCompoExp
    {
        get
        {
            return Original.final_attributeExp;
        }
    }

    public int evolNextID
    {
        get
        {
            return Original.nextEvoCardId;
        }
    }

    public int evolCardRandomGroupId
    {
        get
        {
            return Original.nextEvoCardRandomGroupId;
        }
    }

    public int evolMax
    {
        get
        {
            return Original.evoMax;
        }
    }

    public int evolNo
    {
        get
        {
            return Original.evoNow;
        }
    }

    public int evolMoney
    {
        get
        {
            return Original.nextEvoMoney;
        }
    }

    public int[] evolSozai
    {
        get
        {
            return Original.requiredCardIdArray;
        }
    }

    public string[] evolSozaiName
    {
        get
        {
            return Original.requiredCardNameArray;
        }
    }

    public int[] evolSozaiAttr
    {
        get
        {
            return Original.requiredCardAttrArray;
        }
    }

    public int[] evolSozaiSubAttr
    {
        get
        {
            return Original.requiredCardSubAttrArray;
        }
    }

    public int[] evolSozaiRarity
    {
        get
        {
            return Original.requiredCardRarelityArray;
        }
    }

    public bool canBulkEvolve
    {
        get
        {
            return Original.canBulkEvolve;
        }
    }

    public bool canBulkEvolveDecompo
    {
        get
        {
            return Original.canBulkEvolveDecompo;
        }
    }

    public string breedName
    {
        get
        {
            return Original.breedName;
        }
    }

    public int breedNum
    {
        get
        {
            return Original.breedNum;
        }
    }

    // 元カードデータから 突破確率
    public int awakeProb
    {
        get
        {
            return Original.awakeProb;
        }
    }

    public int awakeSkillLevel
    {
        get
        {
            return Original.awakeSkillLevel;
        }
    }

    public int healthAddition
    {
        get
        {
            return Original.healthAddition;
        }
    }
    public int attackAddition
    {
        get
        {
            return Original.attackAddition;
        }
    }

    public int costBonus
    {
        get
        {
            return Original.costBonus;
        }
    }

    public int advancedHealthAddition
    {
        get
        {
            return Original.advancedHealthAddition;
        }
    }

    public int advancedAttackAddition
    {
        get
        {
            return Original.advancedAttackAddition;
        }
    }

    public SkillData[] awakeSkills
    {
        get
        {
            return Original.AwakeSkills;
        }
    }

    public SkillData[] advancedAwakeSkills
    {
        get
        {
            return Original.GetAdvancedStatusSkills();
        }
    }

    public int exceedAwakeSkillSlotNum
    {
        get
        {
            return Original.exceedAwakeSkillSlotNum;
        }
    }


    public SkillData[] exceedAwakeSkills
    {
        get
        {
            return Original.exceedAwakeSkills;
        }
    }

    /// <summary>
    /// A card with no exceed slots gives the NONE value of EX_AWAKE_OPENED_NUM; with slots it gives
    /// the number of exceed skills held, or 0 if none. For example, 3 slots with 2 skills gives 2.
    /// </summary>
    public int exAwakeCount
    {
        get
        {
            if(exceedAwakeSkillSlotNum == 0)
            {
                return (int)EX_AWAKE_OPENED_NUM.NONE;
            }
            else
            {
                if(exceedAwakeSkills != null && exceedAwakeSkills.Length != 0)
                {
                    return exceedAwakeSkills.Length;
                }
                else
                {
                    return 0;
                }

            }
        }
    }

    // 加算ステータス（元カード特殊強化で +1 される）
    public int plusStatus
    {
        get
        {
            return Original.plusStatus;
        }
    }

    //  加算ステータス元カードの特殊強化ポイントが加算されたものだが、特定数値でストップし、限界突破実行で解除される 
    public int plusStatusLimit
    {
        get
        {
            return Original.plusStatusLimit;
        }
    }

    // 解除条件タイプ
    public int plusLmtType
    {
        get
        {
            return Original.plusLmtType;
        }
    }

    // 解除条件値
    public int plusLmtValue
    {
        get
        {
            return Original.plusLmtValue;
        }
    }

    public int evAwakeType
    {
        get
        {
            return Original.evAwakeType;
        }
    }

    // 進化限界突破で上昇した限界突破Lv - 1
    public int evAwakeProb
    {
        get
        {
            return Original.evAwakeProb;
        }
    }

    // マナプラス付与数上限値
    public int manaPlusLimit
    {
        get
        {
            return Original.manaPlusLimit;
        }
    }

    // マナプラス付与限界突破後、2度目のスロット拡張(マナプラスの限界突破) (限界突破で広がった分)
	public List<ManaPlusLimitData> manaPlusLimitDataList
    {
        get
        {
            return Original.manaPlusLimitDataList;
        }
    }

    // マナプラスの限界突破の情報
    public ManaPlusLimitTargetData manaPlusLimitTargetData
    {
        get
        {
            return Original.manaPlusLimitTargetData;
        }
    }

    // 素材箱のカードか否か
    public bool isMaterialBoxCard
    {
        get
        {
            return Original.isMaterialBoxCard;
        }
        set
        {
            Original.isMaterialBoxCard = value;
        }
    }

    // 素材箱素材の所持数、通常時
    public int materiaCardHoldCount
    {
        get
        {
            return Original.materiaCardHoldCount;
        }
        set
        {
            Original.materiaCardHoldCount = value;
        }
    }

    // 素材箱素材の所持数、強化／進化の際にプラス素材指定数値で使用
    public int selectCount
    {
        get
        {
            return Original.selectCount;
        }
        set
        {
            Original.selectCount = value;
        }
    }

    // 何個マナの進化素材用に素材箱が選択されているか
    public int manaElementSelectedCount
    {
        get
        {
            return Original.manaElementSelectedCount;
        }
        set
        {
            Original.manaElementSelectedCount = value;
        }
    }

    public bool isInfiniteEvoCard()
    {
        return Original.isInfiniteEvoCard;
    }

    public CardData.FlashIconType flashIconType
    {
        get
        {
            return Original.flashIconType;
        }
    }

    public bool isExAwakeCard
    {
        get
        {
            return Original.isExAwakeCard();
        }
    }

    /// <summary>
    /// The texture cache is keyed by cardID, so every EditCardInfo for the same card ID shares one
    /// texture per size.
    /// </summary>
    public Texture2D smallTex
    {
        get
        {
            return EL_Singleton<EditCardTextureManager>.GetInstance().Load(cardID, EditCardTextureManager.Size.SMALL);
        }
        set
        {
            // Only this setter redraws registered inventory cells; the middle texture setters just
            // register.
            EL_Singleton<EditCardTextureManager>.GetInstance().Register(cardID, value, EditCardTextureManager.Size.SMALL);
            OnRefreshChara();
        }
    }

    public Texture2D middleTex
    {
        get
        {
            return EL_Singleton<EditCardTextureManager>.GetInstance().Load(cardID, EditCardTextureManager.Size.MIDDLE);
        }
        set
        {
            EL_Singleton<EditCardTextureManager>.GetInstance().Register(cardID, value, EditCardTextureManager.Size.MIDDLE);
        }
    }

    public Texture2D middleTexWithFrame
    {
        get
        {
            return EL_Singleton<EditCardTextureManager>.GetInstance().Load(cardID, EditCardTextureManager.Size.MIDDLE_FRAME);
        }
        set
        {
            EL_Singleton<EditCardTextureManager>.GetInstance().Register(cardID, value, EditCardTextureManager.Size.MIDDLE_FRAME);
        }
    }

    public Texture2D middleTransTexWithFrame
    {
        get
        {
            return EL_Singleton<EditCardTextureManager>.GetInstance().Load(cardID, EditCardTextureManager.Size.MIDDLE_TRANS_FRAME);
        }
        set
        {
            EL_Singleton<EditCardTextureManager>.GetInstance().Register(cardID, value, EditCardTextureManager.Size.MIDDLE_TRANS_FRAME);
        }
    }

    /// <summary>
    /// deckNo must lie in 0 to max deck count minus one, or the array index throws.
    /// </summary>
    public void setDeckOrder(int deckNo, int deckOrder)
    {
        deckParam[deckNo] = deckOrder;
    }

    public int getDeckOrder(int deckNo)
    {
        return deckParam[deckNo];
    }

    public void resetDeckOrder()
    {
        // Replaces the array with a zeroed one sized by the current max deck count, so every deck
        // reads as not containing this card.
        deckParam = new int[EL_Singleton<GameManager>.GetInstance().GetMaxDeckNum()];
    }

    public int totalExp
    {
        get
        {
            return Original.experience;
        }
    }

    public int nextExp
    {
        get
        {
            return Original.nextExp;
        }
    }

    public int nowExp
    {
        get
        {
            return Original.nowLvExp;
        }
    }

    /// <summary>
    /// Exp still needed for the next level, for example nextExp 1500 and totalExp 1200 give 300.
    /// Only a level above maxLv returns 0; at exactly maxLv the subtraction still runs.
    /// </summary>
    public int getNextRestExp()
    {
        if (nowLv > maxLv)
        {
            return 0;
        }

        return nextExp - totalExp;
    }

    /// <summary>
    /// Total exp at the start of the current level: for example totalExp 1200 and nowLvExp 200 give
    /// 1000.
    /// </summary>
    public int getNextTotalExp()
    {
        if (nowLv > maxLv)
        {
            return 0;
        }

        return totalExp - nowExp;
    }

    /// <summary>
    /// Exp span of the current level, such as nextExp 1500 and nowLvExp 200 giving 1300; the result
    /// does not depend on no.
    /// </summary>
    public int getNextMaxExp(int no)
    {
        if (nowLv > maxLv)
        {
            return 0;
        }

        return nextExp - nowExp;
    }

    /// <summary>
    /// Returns on the first deck whose order is above 0; the deck count is read from GameManager on
    /// every pass.
    /// </summary>
    public bool IsInAnyDeck()
    {
        for (var i = 0; i < EL_Singleton<GameManager>.GetInstance().GetMaxDeckNum(); ++i)
        {
            if (getDeckOrder(i) > 0)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsFavorite()
    {
        return favorite > 0;
    }

    // お気に入り設定の可否
    public bool IsSettableFavorite { get; set; }

    // 選択状態
    public bool IsSelected { get; set; }

    public int DecomposeDestination1
    {
        get
        {
            return Original.decomposeDestination1;
        }
    }
    public int DecomposeDestination2
    {
        get
        {
            return Original.decomposeDestination2;
        }
    }
    public int DecomposeDestination3
    {
        get
        {
            return Original.decomposeDestination3;
        }
    }
    public int DecomposeMoney
    {
        get
        {
            return Original.decomposeMoney;
        }
    }
    public int DecomposeRandom
    {
        get
        {
            return Original.decomposeRandom;
        }
    }

    /// <summary>
    /// The random decomposition reward counts only while PlayersStatus enables its UI; &amp;&amp;
    /// binds tighter than ||, so that flag gates DecomposeRandom alone and not the three fixed
    /// destinations.
    /// </summary>
    public bool HasDecomposeDstItem()
    {
		bool enableRandomDecompoUI = EL_Singleton<PlayersStatus>.GetInstance().IsEnableDecompoRandomUI;
 
		if(DecomposeDestination1 > 0 ||
        DecomposeDestination2 > 0 ||
        DecomposeDestination3 > 0 ||
        enableRandomDecompoUI && DecomposeRandom > 0)
        {
            return true;
        }

        return false;
    }

    // 貴重かどうか
    public bool IsPrecious
    {
        get
        {
            return Original.IsPrecious;
        }
    }

    // EditCardInventoryManager からコールされる。
    public void EntryRefreshCharaOnUpdateSmallTex(InventoryCardCell cell)
    {
        // A cell registered twice is kept once, so one texture update redraws it once.
        if (m_inventoryCells.Contains(cell))
        {
            return;
        }
        m_inventoryCells.Add(cell);
    }
    /// <summary>
    /// Walks backwards so removing a null entry does not shift the entries still to visit; null
    /// cells are dropped and the rest are redrawn.
    /// </summary>
    private void OnRefreshChara()
    {
        for (int i = m_inventoryCells.Count - 1; i >= 0; --i)
        {
            InventoryCardCell cell = m_inventoryCells[i];
            if (cell == null)
            {
                m_inventoryCells.Remove(cell);
            }
            else
            {
                cell.RefreshChara();
            }
        }
    }

    public bool IsEvolable(bool ignoreScene = false) // ignoreScene: 最初にシーンが進化画面かどうか判定する処理を飛ばすか
    {
        // Outside the evolution category, or with no manager, the result is false unless
        // ignoreScene is true.
        EditCardManager editCardManager = EL_Singleton<EditCardManager>.GetInstance();
        if (editCardManager == null || editCardManager.CurrentCategory != EditCardManager.Category.EVOL)
        {
            if (!ignoreScene)
            {
                return false;
            }
        }

        bool useCurrentCardAsMaterial = false;
        bool enoughMaterial = false;
        // Counts non-zero ids in requiredCardIdArray; the loop below reads evolSozai from index 0
        // up to that count and skips any id of 0 or below.
        int numNecessaryMaterials = numNeedCardForEvolve;

        // 必要な進化素材数が1以上。存在チェックも含んでいるのでアドホック。
        if (numNecessaryMaterials > 0)
        {
            List<EditCardInfo> remainedChosenList = new List<EditCardInfo>();
            List<EditCardInfo> remainedChosenListMB = new List<EditCardInfo>();

            // this 自身も素材に含まれる場合が有ることへの対応
            bool prevSelected = IsSelected;
            // The card is marked selected during the search and restored from prevSelected
            // afterwards, so the check can treat the card as already in use.
            IsSelected = true;
            // 対象が素材の場合、本人分が含まれているかどうかを自分で計算する
            EditCardInfo thisAsMaterial = null;
            if (isMaterialBoxCard) 
            {
                // For a material box card, one unit of its own box entry is reserved by raising
                // selectCount, so the same box stock is not counted as both the target and a
                // material.
                thisAsMaterial = editCardManager.FindInfoByCardIDForEvol(cardID, id);
                if (thisAsMaterial != null) 
                {
                    useCurrentCardAsMaterial = true;
                    thisAsMaterial.selectCount++;
                }
            }
            int numWasted = 0;
            int numWastedMB = 0;
            for (int i = 0; i < numNecessaryMaterials; ++i)
            {
                // 進化素材の目的のカードIDを持っていて、
                // 進化素材の不足があるなら、進化できない。
                int materialCardId = evolSozai[i];
                if (materialCardId <= 0)
                {
                    continue;
                }
                
                // Each found candidate is marked before the next slot is searched, so later slots
                // with the same card ID are expected to find a different card or another box unit.
                EditCardInfo info = editCardManager.FindInfoByCardIDForEvol(materialCardId, id);
                if (info == null)
                {
                    continue;
                }

                // Cards in a deck or marked favorite are not used; a box entry with the same card
                // ID is tried in their place, and the slot is skipped if none exists.
                if (info.IsInAnyDeck() || info.favorite > 0)
                {
                    info = editCardManager.FindInfoByCardIDFromMaterialBox(materialCardId);
                    if (info == null)
                    {
                        continue;
                    }
                }

                // Normal cards are reserved through IsSelected; box cards through selectCount, so
                // one box entry can cover several slots that need the same card ID.
                info.IsSelected = true;
                if (!info.isMaterialBoxCard)
                {
                    remainedChosenList.Add(info);
                    ++numWasted;
                }
                else
                {
                    // 選択した素材箱のカード数を増やす。
                    info.selectCount++;
                    ++numWastedMB;
                    remainedChosenListMB.Add(info);
                }
            
            }

            // Enough only when every slot found a candidate: 3 needed with 2 normal cards and 1
            // box unit found gives 3 == 3 and true, while one missing slot gives false.
            enoughMaterial = numNecessaryMaterials == numWasted + numWastedMB;
            IsSelected = prevSelected;

            // Undoes every reservation made above so the check has no lasting effect; box entries
            // are deselected only once their count falls to 0 or below.
            foreach (EditCardInfo selectedInstance in remainedChosenList)
            {
                selectedInstance.IsSelected = false;
            }
            remainedChosenList.Clear();

            foreach (EditCardInfo selectedInstance in remainedChosenListMB)
            {
                selectedInstance.selectCount--;
                if (selectedInstance.selectCount <= 0)
                {
                    selectedInstance.IsSelected = false;
                }
            }
            remainedChosenListMB.Clear();

            // Gives back the one unit of the card's own box stock reserved before the loop.
            if (useCurrentCardAsMaterial && thisAsMaterial != null)
            {
                thisAsMaterial.selectCount--;
                thisAsMaterial = null;
                useCurrentCardAsMaterial = false;
            }
        }
        // 素材が足りていなければ進化できない
        if (!enoughMaterial)
        {
            return false;
        }
    
        // 次の進化先がなければ進化できない
        if (evolNextID == 0 && evolCardRandomGroupId == 0)
        {
            return false;
        }

        // 必要なお金が足りなければ進化できない
        int gold = EL_Singleton<PlayersStatus>.GetInstance().Money;
        // Compares against the player's current money, so the result can change between calls
        // without any change to the card.
        if (evolMoney > gold)
        {
            return false;
        }

        // Normal cards must sit exactly at max level; box materials skip this rule.
        if (!isMaterialBoxCard && maxLv != nowLv)
        {
            return false;
        }

        return true;
    }

    public bool IsInDeckForCardExchange()
    {
        return Original.isInDeck;
    }

    public int numNeedCardForEvolve
    {
        get
        {
            // Zero entries in the required id array are empty slots and are not counted.
            return Original.requiredCardIdArray.Where(id => id != 0).Count();
        }
    }     

    public bool IsMateiralBoxManaElement()
    {
        // True only for the box entry of the MANA_ELEMANT card, not for the same card held as a
        // normal card.
        return isMaterialBoxCard && cardID == (int)CARD_ID.MANA_ELEMANT;
    }

    // 素材箱のカードか否かに関わらず、マナプラス限界突破用の素材のカードか
    public bool IsBreakManaPlusLimitElement()
    {
        // Needs both the element race and target data for breaking the mana plus limit; either one
        // alone gives false.
        return (race == (int)CARD_IS_MATERIAL.ELEMENT) && manaPlusLimitTargetData != null;
    }

    // 素材箱のマナプラス限界突破用の素材のカードか
    public bool IsMaterialBoxBreakManaPlusLimitElement()
    {
        return isMaterialBoxCard && IsBreakManaPlusLimitElement();
    }

    public void ReleaseMiddleTextureCache()
    {
        // The release lock for this card ID is cleared first so the releases below take effect;
        // the small texture is kept.
        EL_Singleton<EditCardTextureManager>.GetInstance().ResetReleaseLockCardID(cardID);
        EL_Singleton<EditCardTextureManager>.GetInstance().Release(cardID, EditCardTextureManager.Size.MIDDLE);
        EL_Singleton<EditCardTextureManager>.GetInstance().Release(cardID, EditCardTextureManager.Size.MIDDLE_FRAME);
        EL_Singleton<EditCardTextureManager>.GetInstance().Release(cardID, EditCardTextureManager.Size.MIDDLE_TRANS_FRAME);
    }

    public bool IsAwakeEvol()
    {
        // Both normal-to-awake and awoke-to-awake evolution count as awake evolution; every other
        // type gives false.
        if(Original.awakeEvoType == CardData.AwakeEvoType.NormalToAwake || Original.awakeEvoType == CardData.AwakeEvoType.AwokeToAwake)
        {
            return true;
        }
        return false;
    }

    public bool HasExAwakeSupporter()
    {
        return Original.HasExAwakeSupporter();
    }
}
