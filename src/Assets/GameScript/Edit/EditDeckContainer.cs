/*
 * Manages one numbered deck row on the deck-edit screen. It fills the cells from the first
 * available source: an auto-set array, a passed-in list, or the card manager's stored deck. When
 * the current small or middle texture mode is missing images, it loads them first. It keeps the
 * cost display and the recommend button in step, and it handles card placement, removal and drag
 * reordering. On submit it checks for a leader and the cost limit before sending. Initialize or
 * InitializeByAutoSet must run first, because they set No, the PlayerPrefs key and the window
 * reference that most other members read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

public class EditDeckContainer : EditDeckContainerBase
{
    /// <summary>
    /// Local x position for each cell index, used only to slide overlay icons in OnDragOverCell;
    /// every lookup is bounds-checked, so cell indices past 4 simply get no slide.
    /// </summary>
    private readonly float[] EDIT_DECK_CELLS_POS_X = new float[5] { -178f, -70f, 15f, 99f, 183f };

    /// <summary>
    /// Cell 0 is the leader slot: HasLeader and SetActiveRecommendDeckButton test index 0 directly.
    /// </summary>
    private const int LEADER_CELL_INDEX = 0;

    [SerializeField]
    protected SysFontLabel m_deckNoLabel;

    [SerializeField]
    protected EffectableLabel m_costLabel;

    [SerializeField]
    private EffectableLabel m_addCostLabel;

    [SerializeField]
    private exSpriteBorder m_costBg;

    [SerializeField]
    private SysFontText m_deckNo;

    [SerializeField]
    private EX2D_Button m_showEditDeckButton;

    [SerializeField]
    private GameObject m_recommendButton;

    /// <summary>
    /// List passed to Initialize; it is the second source GetDeckInfos tries.
    /// </summary>
    private List<EditCardInfo> m_prevCellInfoBuffer;

    /// <summary>
    /// Array passed to InitializeByAutoSet; it is the first source GetDeckInfos tries, until
    /// ResetAutoSetInfoBuffer clears it.
    /// </summary>
    private EditCardInfo[] m_autoSetInfoBuffer;

    /// <summary>
    /// PlayerPrefs key for the deck name, e.g. "Deck0" for deck number 0, which is shown to the
    /// player as 1.
    /// </summary>
    private string m_deckKey;

    /// <summary>
    /// Set only when this container swapped the manager's box from the material type, so
    /// ResetTemporaryExchangeCardList swaps it back exactly once.
    /// </summary>
    private bool m_isTemporaryExchangeCardAndMaterialBoxCard;

    /// <summary>
    /// One-shot callback stored by CanSubmitCheckOnSubmit and run only after a commit succeeds.
    /// </summary>
    private Action m_onCompleteSubmitDelegate;

    /// <summary>
    /// Cost-field layout applied by SetupCostFieldForClearDeck when IsClearDeckOpen is true.
    /// </summary>
    private readonly float OPEN_CLEARDECK_COST_BG_WIDTH = 87f;

    private readonly Vector3 OPEN_CLEARDECK_COST_BG_POSITION = new Vector3(124.5f, 89f, 0f);

    private readonly Vector3 OPEN_CLEARDECK_COST_LABEL_POSITION = new Vector3(148.4f, 91.6f, -1f);

    private readonly Vector3 OPEN_CLEARDECK_COST_ADD_LABEL_POSITION = new Vector3(124.8f, 74.6f, -1f);

    /// <summary>
    /// The setter writes the name to PlayerPrefs at once and relabels, so m_deckKey must already be
    /// set.
    /// </summary>
    public override string DeckName
    {
        get
        {
            return m_deckName;
        }
        set
        {
            m_deckName = value;
            PlayerPrefs.SetString(m_deckKey, m_deckName);
            m_deckNoLabel.SetText(m_deckName);
        }
    }

    public override void Initialize(int deckNo, EditDeckWindow window, Action<EditDeckContainerBase> onComplete, List<EditCardInfo> cellInfos = null)
    {
        No = deckNo;
        // No is zero-based; the visible number and the default name both use No + 1.
        m_deckKey = "Deck" + No;
        m_deckNo.Text = (deckNo + 1).ToString();
        m_showEditDeckButton.ButtonID = deckNo;
        // A null or empty list makes GetDeckInfos fall through to the stored deck.
        m_prevCellInfoBuffer = cellInfos;
        if (PlayerPrefs.HasKey(m_deckKey))
        {
            m_deckName = PlayerPrefs.GetString(m_deckKey);
        }
        else
        {
            // Default name for a deck that has none yet: the localized CARD_DECK_NAME text
            // followed by the number, e.g. deck 2 gets the text plus "3". It is written first and
            // then read back, so the field matches what is stored.
            PlayerPrefs.SetString(m_deckKey, GameString.GetString("CARD_DECK_NAME") + (No + 1));
            m_deckName = PlayerPrefs.GetString(m_deckKey);
        }
        m_deckNoLabel.SetText(m_deckName);
        // Must be set before Rollback, because NeedTextureLoad and IsClearDeckOpen read
        // IsSmallMode from this window.
        m_editDeckWindowScript = window;
        // Keeps the recommend button hidden until RefreshContainer asks for it.
        SetActiveRecommendDeckButton(false);
        Rollback(onComplete);
        SetupCostFieldForClearDeck();
    }

    /// <summary>
    /// Same setup as Initialize, but it fills the auto-set buffer, which outranks the list buffer,
    /// and it leaves the recommend button as it is.
    /// </summary>
    public override void InitializeByAutoSet(int deckNo, EditDeckWindow script, Action<EditDeckContainerBase> onComplete, EditCardInfo[] autoSetCellInfos = null)
    {
        No = deckNo;
        m_deckKey = "Deck" + No;
        m_deckNo.Text = (deckNo + 1).ToString();
        m_showEditDeckButton.ButtonID = deckNo;
        m_autoSetInfoBuffer = autoSetCellInfos;
        if (PlayerPrefs.HasKey(m_deckKey))
        {
            m_deckName = PlayerPrefs.GetString(m_deckKey);
        }
        else
        {
            PlayerPrefs.SetString(m_deckKey, GameString.GetString("CARD_DECK_NAME") + (No + 1));
            m_deckName = PlayerPrefs.GetString(m_deckKey);
        }
        m_deckNoLabel.SetText(m_deckName);
        m_editDeckWindowScript = script;
        Rollback(onComplete);
        SetupCostFieldForClearDeck();
    }

    /// <summary>
    /// After this, GetDeckInfos falls back to the list buffer or the stored deck.
    /// </summary>
    public void ResetAutoSetInfoBuffer()
    {
        m_autoSetInfoBuffer = null;
    }

    /// <summary>
    /// SequenceEqual compares element by element, in order, with the default equality of
    /// EditCardInfo, so the same cards in a different order count as a change.
    /// </summary>
    public bool IsChanged()
    {
        EditCardInfo[] infos = GetInfos();
        return !m_infoBuff.SequenceEqual(infos);
    }

    /// <summary>
    /// Returns true at the first non-null info that lacks the texture for the current mode (small
    /// or middle). Null entries and an empty deck give false.
    /// </summary>
    private bool NeedTextureLoad()
    {
        EditCardInfo[] deckInfos = GetDeckInfos();
        EditCardInfo[] array = deckInfos;
        foreach (EditCardInfo editCardInfo in array)
        {
            if (editCardInfo != null)
            {
                if (m_editDeckWindowScript.IsSmallMode)
                {
                    if (editCardInfo.smallTex == null)
                    {
                        return true;
                    }
                }
                else if (editCardInfo.middleTex == null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Restores the cells from GetDeckInfos. While a texture load is still pending (m_isLoad), the
    /// call is ignored and its onComplete never runs. The material box is swapped away first and
    /// swapped back at the end of RollbackProcess, so both the direct path and the load path
    /// restore it.
    /// </summary>
    public override void Rollback(Action<EditDeckContainerBase> onComplete = null)
    {
        if (!m_isLoad)
        {
            TemporaryCancellMaterialBoxCardList();
            if (!NeedTextureLoad())
            {
                RollbackProcess(onComplete);
            }
            else
            {
                RollbackProcessWithLoad(onComplete);
            }
        }
    }

    /// <summary>
    /// Fills cell i with info i and empties any cell past the end. For example, 5 cells and 3 infos
    /// leave cells 3 and 4 empty. It also unhides every cell, undoing the hiding done by
    /// RollbackProcessWithLoad.
    /// </summary>
    private void RollbackProcess(Action<EditDeckContainerBase> onComplete)
    {
        EditCardInfo[] deckInfos = GetDeckInfos();
        for (int i = 0; i < m_cells.Count; i++)
        {
            m_cells[i].SetForceHide(false);
            if (i >= deckInfos.Length)
            {
                m_cells[i].Initialize(null, null);
            }
            else
            {
                m_cells[i].Initialize(deckInfos[i], null);
            }
        }
        ResetTemporaryExchangeCardList();
        if (onComplete != null)
        {
            onComplete(this);
        }
    }

    /// <summary>
    /// Hides the cells and presets their infos, then requests images for the non-null infos in the
    /// current mode. The completion callback clears m_isLoad and runs RollbackProcess, which
    /// unhides the cells and calls onComplete.
    /// </summary>
    private void RollbackProcessWithLoad(Action<EditDeckContainerBase> onComplete)
    {
        EditCardInfo[] deckInfos = GetDeckInfos();
        int i;
        for (i = 0; i < m_cells.Count; i++)
        {
            m_cells[i].SetForceHide(true);
            if (i >= deckInfos.Length)
            {
                m_cells[i].PresetInfo(null);
            }
            else
            {
                m_cells[i].PresetInfo(deckInfos[i]);
            }
        }
        List<EditCardInfo> list = new List<EditCardInfo>();
        for (int j = 0; j < deckInfos.Length; j++)
        {
            if (deckInfos[j] != null)
            {
                list.Add(deckInfos[j]);
            }
        }
        // Set before the request, so a Rollback arriving while images load is ignored.
        m_isLoad = true;
        if (m_editDeckWindowScript.IsSmallMode)
        {
            EL_Singleton<EditCardManager>.GetInstance().RequestImageSmall(list.ToArray(), delegate
            {
                m_isLoad = false;
                RollbackProcess(onComplete);
            });
        }
        else
        {
            EL_Singleton<EditCardManager>.GetInstance().RequestImageMiddle(list.ToArray(), delegate
            {
                m_isLoad = false;
                RollbackProcess(onComplete);
            });
        }
    }

    /// <summary>
    /// Rebuilds every filled cell with one shared context. It carries the over-cost flag and the
    /// deck-wide awake skills and breeds. It then updates the recommend button, the name label and
    /// the cost label. A null context becomes a default one.
    /// </summary>
    public override void RefreshContainer(CardRefreshContext context = null)
    {
        if (context == null)
        {
            context = new CardRefreshContext();
        }
        // Evaluated once and reused for both the context and the cost label, so the cells and the
        // label agree.
        bool flag = IsOverCostLimit();
        SetUpContext(context);
        context.isOverCostLimit = flag;
        for (int i = 0; i < m_cells.Count; i++)
        {
            EditDeckCellBase editDeckCellBase = m_cells[i];
            if (!editDeckCellBase.IsEmpty)
            {
                editDeckCellBase.Initialize(editDeckCellBase.CurrentInfo, context);
            }
        }
        SetActiveRecommendDeckButton(true);
        m_deckNoLabel.SetText(m_deckName);
        RefreshCostLabel(flag);
    }

    /// <summary>
    /// Collects the valid awake and ex-awake skills of every filled cell whose info has
    /// awakeSkills. A null cell list gives an empty array.
    /// </summary>
    private SkillData[] GetDeckAwakeSkills()
    {
        if (m_cells == null)
        {
            return new SkillData[0];
        }
        List<SkillData> list = new List<SkillData>();
        foreach (EditDeckCellBase cell in m_cells)
        {
            if (cell == null || cell.IsEmpty || cell.CurrentInfo == null || cell.CurrentInfo.awakeSkills == null)
            {
                continue;
            }
            list.AddRange(Utils.GetValidAwakeAndExAwakeSkills(cell.CurrentInfo));
        }
        return list.ToArray();
    }

    /// <summary>
    /// Marks the info of every filled cell as selected. Each element of m_cells is cast to
    /// EditDeckCell, so an element of another cell type would throw InvalidCastException.
    /// </summary>
    public void ReFocusByDetachExAwake()
    {
        EditDeckCell editDeckCell;
        foreach (EditDeckCell cell in m_cells)
        {
            editDeckCell = cell;
            if (!editDeckCell.IsEmpty)
            {
                editDeckCell.CurrentInfo.IsSelected = true;
            }
        }
    }

    /// <summary>
    /// Infos of the filled cells in cell order; gaps are dropped.
    /// </summary>
    public EditCardInfo[] GetInfosNotEmpty()
    {
        return (from c in m_cells
                where !c.IsEmpty
                select c.CurrentInfo).ToArray();
    }

    private EditDeckCellBase[] FindCellsNotEmpty()
    {
        return (from c in m_cells
                where !c.IsEmpty
                select c).ToArray();
    }

    /// <summary>
    /// Sums the plain cost of each filled cell, except ex-awake equip cells. Those are costed by
    /// AwakeSkillUtils from their current ex-awake skills. Example: two plain cells costing 10 and
    /// 12 give 22.
    /// </summary>
    public override int TotalCost()
    {
        int num = 0;
        EditDeckCellBase[] array = FindCellsNotEmpty();
        foreach (EditDeckCellBase editDeckCellBase in array)
        {
            if (editDeckCellBase is EditDeckExAwakeEquipCell)
            {
                EditDeckExAwakeEquipCell editDeckExAwakeEquipCell = (EditDeckExAwakeEquipCell)(object)editDeckCellBase;
                if (editDeckExAwakeEquipCell != null)
                {
                    num += AwakeSkillUtils.CalcInclusiveNonEquipAwakeSkillCost(editDeckExAwakeEquipCell.CurrentInfo, editDeckExAwakeEquipCell.GetNowExAwakeSkills().ToArray());
                }
            }
            else
            {
                num += editDeckCellBase.CurrentInfo.cost;
            }
        }
        return num;
    }

    /// <summary>
    /// One breed number per filled cell, in cell order, with duplicates kept.
    /// </summary>
    protected int[] GetDeckBreedsArray()
    {
        EditDeckCellBase[] array = FindCellsNotEmpty();
        int num = array.Length;
        List<int> list = new List<int>();
        for (int i = 0; i < num; i++)
        {
            list.Add(array[i].CurrentInfo.breedNum);
        }
        return list.ToArray();
    }

    /// <summary>
    /// Fills the deck-wide data that each cell reads from the context.
    /// </summary>
    private void SetUpContext(CardRefreshContext context)
    {
        context.DeckAwakeSkills = GetDeckAwakeSkills();
        context.DeckBreedArrays = GetDeckBreedsArray();
    }

    /// <summary>
    /// Packs the cards to the front. For example, [A, empty, B, empty, C] becomes [A, B, C, empty,
    /// empty]. The infos are captured before the cells are cleared, so nothing is lost.
    /// </summary>
    public void DoLeftJustifiy()
    {
        EditCardInfo[] array = (from c in FindCellsNotEmpty()
                                select c.CurrentInfo).ToArray();
        foreach (EditDeckCellBase cell in m_cells)
        {
            cell.Initialize(null, null);
        }
        int num = 0;
        EditCardInfo[] array2 = array;
        foreach (EditCardInfo editCardInfo in array2)
        {
            m_cells[num].Initialize(editCardInfo, null);
            num++;
        }
        Record();
    }

    public override bool HasLeader()
    {
        return !m_cells[0].IsEmpty;
    }

    /// <summary>
    /// Strictly greater, so a total exactly equal to UserCostMax is allowed: 50 of 50 gives false.
    /// </summary>
    public bool IsOverCostLimit()
    {
        return TotalCost() > EL_Singleton<PlayersStatus>.GetInstance().UserCostMax;
    }

    /// <summary>
    /// Example: No 0 gives the localized PVN_DECK text followed by "1".
    /// </summary>
    public string GetDeckNoText()
    {
        return string.Format("{0}{1}", GameString.GetString("PVN_DECK"), No + 1);
    }

    /// <summary>
    /// Example: the localized CARD_COST text, then "35 / 50" for a total of 35 and a max of 50.
    /// </summary>
    public string GetCostText()
    {
        return string.Format("{0}{1} / {2}", GameString.GetString("CARD_COST"), TotalCost(), EL_Singleton<PlayersStatus>.GetInstance().UserCostMax);
    }

    /// <summary>
    /// Runs only from the two initializers. When clear deck is open, it moves and widens the cost
    /// fields into the open layout. Otherwise it hides the separate add-cost label. Each field is
    /// null-checked.
    /// </summary>
    private void SetupCostFieldForClearDeck()
    {
        if (IsClearDeckOpen())
        {
            if (m_costBg != null)
            {
                m_costBg.transform.localPosition = OPEN_CLEARDECK_COST_BG_POSITION;
                m_costBg.width = OPEN_CLEARDECK_COST_BG_WIDTH;
            }
            if (m_costLabel != null)
            {
                m_costLabel.transform.localPosition = OPEN_CLEARDECK_COST_LABEL_POSITION;
            }
            if (m_addCostLabel != null)
            {
                m_addCostLabel.transform.localPosition = OPEN_CLEARDECK_COST_ADD_LABEL_POSITION;
            }
        }
        else if (m_addCostLabel != null)
        {
            m_addCostLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// In the clear-deck layout, the cost label shows only the caption and the add-cost label shows
    /// "total/max". Otherwise one combined text is used. Both turn red when over the limit.
    /// </summary>
    private void RefreshCostLabel(bool isOverCostLimit)
    {
        if (IsClearDeckOpen())
        {
            if (m_costLabel != null)
            {
                m_costLabel.SetText(GameString.GetString("CARD_COST"), (!isOverCostLimit) ? EffectableLabel.Effect.NORMAL : EffectableLabel.Effect.RED);
            }
            if (m_addCostLabel != null)
            {
                m_addCostLabel.SetText(string.Format("{0}/{1}", TotalCost(), EL_Singleton<PlayersStatus>.GetInstance().UserCostMax), (!isOverCostLimit) ? EffectableLabel.Effect.NORMAL : EffectableLabel.Effect.RED);
            }
        }
        else
        {
            RefreshCostLabelText(isOverCostLimit);
        }
    }

    public void RefreshCostLabelText(bool isOverCostLimit)
    {
        if (m_costLabel != null)
        {
            m_costLabel.SetText(GetCostText(), (!isOverCostLimit) ? EffectableLabel.Effect.NORMAL : EffectableLabel.Effect.RED);
        }
    }

    /// <summary>
    /// Priority: auto-set array, then previous list, then the card manager's stored deck for this
    /// No. A zero-length buffer counts as absent. A new array is returned, so callers cannot change
    /// the buffers' length or order.
    /// </summary>
    private EditCardInfo[] GetDeckInfos()
    {
        if (m_autoSetInfoBuffer != null && m_autoSetInfoBuffer.Length > 0)
        {
            return m_autoSetInfoBuffer.ToArray();
        }
        if (m_prevCellInfoBuffer != null && m_prevCellInfoBuffer.Count > 0)
        {
            return m_prevCellInfoBuffer.ToArray();
        }
        return EL_Singleton<EditCardManager>.GetInstance().SearchDeckCardInfos(No, false);
    }

    public void OnPressedDeckName(EX2D_Button btn)
    {
        // The editor opens only when the window exists, no deck slide or inventory change is
        // running, the manager allows taps and nothing is being viewed. ButtonID holds the deck
        // number set by the initializers.
        if (!(m_editDeckWindowScript == null) && !m_editDeckWindowScript.IsDeckSliding && !m_editDeckWindowScript.IsInventoryChanging && EL_Singleton<EditCardManager>.GetInstance().isAllowTap() && !EL_Singleton<EditCardManager>.GetInstance().IsViewing)
        {
            m_editDeckWindowScript.ShowNameEditor(btn.ButtonID);
            ForceDialogClose();
        }
    }

    /// <summary>
    /// Closed in small mode. Otherwise it is open only when both clearDeckStatus and
    /// clearDeckFavoriteStatus are non-zero.
    /// </summary>
    private bool IsClearDeckOpen()
    {
        if (m_editDeckWindowScript.IsSmallMode)
        {
            return false;
        }
        PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
        if (instance.clearDeckStatus == 0 || instance.clearDeckFavoriteStatus == 0)
        {
            return false;
        }
        return true;
    }

    public void OnPressedRecommend()
    {
        // Ignored while the card manager is viewing.
        if (!EL_Singleton<EditCardManager>.I.IsViewing)
        {
            m_editDeckWindowScript.OpenRecommendDeckDialog();
        }
    }

    /// <summary>
    /// The button shows only when it is asked for, recommend decks are enabled, and no cell other
    /// than the leader holds a card. Example: only cell 0 filled shows it; a card in cell 2 hides
    /// it.
    /// </summary>
    public void SetActiveRecommendDeckButton(bool isActive)
    {
        if (m_recommendButton == null)
        {
            return;
        }
        if (!isActive || !EL_Singleton<PlayersStatus>.GetInstance().IsEnableRecommendDeck)
        {
            m_recommendButton.SetActive(false);
            return;
        }
        int i = 0;
        for (int count = m_cells.Count; i < count; i++)
        {
            if (i != 0 && !m_cells[i].IsEmpty)
            {
                isActive = false;
                break;
            }
        }
        m_recommendButton.SetActive(isActive);
    }

    private void TemporaryCancellMaterialBoxCardList()
    {
        // Cleared first, so a stale true can never cause an extra swap back.
        m_isTemporaryExchangeCardAndMaterialBoxCard = false;
        EditCardManager instance = EL_Singleton<EditCardManager>.GetInstance();
        if (instance.NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeMATERIAL)
        {
            instance.ExchangeCardAndMaterialBoxCard();
            m_isTemporaryExchangeCardAndMaterialBoxCard = true;
        }
    }

    /// <summary>
    /// Swaps back only when TemporaryCancellMaterialBoxCardList did the swap, keeping the two calls
    /// paired.
    /// </summary>
    private void ResetTemporaryExchangeCardList()
    {
        if (m_isTemporaryExchangeCardAndMaterialBoxCard)
        {
            EL_Singleton<EditCardManager>.GetInstance().ExchangeCardAndMaterialBoxCard();
            m_isTemporaryExchangeCardAndMaterialBoxCard = false;
        }
    }

    /// <summary>
    /// True for a detected content difference, or when a remove, receive or insert set m_isEdit.
    /// </summary>
    public override bool IsEdit()
    {
        return IsChanged() || m_isEdit;
    }

    public override void OnSubmit()
    {
        // No failure callback is passed, so a refused commit does nothing further here.
        CommitDeck(OnCompleteRequestUpdateDeck);
    }

    public override void CanSubmitCheckOnSubmit(Action onCloseComplete)
    {
        // If the commit is refused, the stored delegate stays and runs after a later successful
        // commit.
        m_onCompleteSubmitDelegate = onCloseComplete;
        OnSubmit();
    }

    /// <summary>
    /// Checks in order: unchanged, then no leader, then over cost, each leading to onFailed. Over
    /// cost shows one of two dialogs depending on GetIsEnableCostOverStatusDown. The cost-over
    /// dialog fails whatever its result; the status-down dialog commits anyway when closed. Only a
    /// deck that passes all checks is sent directly.
    /// </summary>
    private void CommitDeck(Action onSuccess, Action onFailed = null)
    {
        if (!IsEdit())
        {
            if (onFailed != null)
            {
                onFailed();
            }
        }
        else if (!HasLeader())
        {
            if (onFailed != null)
            {
                onFailed();
            }
        }
        else if (IsOverCostLimit())
        {
            if (!EL_Singleton<PlayersStatus>.I.GetIsEnableCostOverStatusDown())
            {
                // The dialog result is not examined; any close counts as failure.
                m_editDeckWindowScript.ShowCostoverDialog(delegate (int result)
                {
                    if (onFailed != null)
                    {
                        onFailed();
                    }
                });
            }
            else
            {
                m_editDeckWindowScript.ShowCostoverStatusDownDialog(delegate
                {
                    RequestCommitDeck(onSuccess);
                });
            }
        }
        else
        {
            RequestCommitDeck(onSuccess);
        }
    }

    protected void RequestCommitDeck(Action onSuccess = null, bool isNeedResetSpeakCard = true)
    {
        // Touch stays blocked until the update callback runs.
        m_editDeckWindowScript.BlockTouch(true);
        // Only filled cells are sent, in cell order, so gaps are removed from the saved deck.
        EditCardInfo[] cardInfos = (from c in FindCellsNotEmpty()
                                    select c.CurrentInfo).ToArray();
        EditDeckScene editDeckScene = EL_Singleton<EditDeckScene>.GetInstance();
        if (editDeckScene != null)
        {
            editDeckScene.RequestUpdateDeck(No, cardInfos, delegate
            {
                // onSuccess runs before touch is unblocked and before the speak card index for
                // this deck is reset to 0.
                if (onSuccess != null)
                {
                    onSuccess();
                }
                m_editDeckWindowScript.BlockTouch(false);
                if (isNeedResetSpeakCard)
                {
                    EL_Singleton<PlayersStatus>.GetInstance().SetSpeakCardIndex(0, No);
                }
            });
        }
    }

    /// <summary>
    /// Clears the edit flag and packs the cells to match the saved deck, which has no gaps. It then
    /// refreshes with the COMMIT context and runs the stored submit callback once.
    /// </summary>
    private void OnCompleteRequestUpdateDeck()
    {
        m_isEdit = false;
        DoLeftJustifiy();
        RefreshContainer(new CardRefreshContext(CardRefreshContext.ContextScene.COMMIT));
        m_editDeckWindowScript.RefreshInventoryAndSubmitBtn();
        if (m_onCompleteSubmitDelegate != null)
        {
            m_onCompleteSubmitDelegate();
            m_onCompleteSubmitDelegate = null;
        }
    }

    public override void OnBack()
    {
        // Unsaved changes trigger a confirmation dialog; otherwise the scene exits directly.
        if (IsEdit())
        {
            BackAfterConfirmChangedDialog(BackWithUpdateDeck);
        }
        else
        {
            m_editDeckWindowScript.SceneExitAction();
        }
    }

    private void BackAfterConfirmChangedDialog(Action<bool> confirmUpdateDeckCallback)
    {
        string @string = GameString.GetString("CARD_DECKBACK_DIALOG_TITLE");
        string string2 = GameString.GetString("CARD_DECKBACK_DIALOG_BODY");
        // The dialog prefab is instantiated from Resources before DialogManager is configured and
        // set to auto-destroy.
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, @string, string2);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate (int result)
        {
            // Only result 1 counts as yes; any other result means no.
            confirmUpdateDeckCallback(result == 1);
        });
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
    }

    private void BackWithUpdateDeck(bool yes)
    {
        Action sceneExitAction = m_editDeckWindowScript.SceneExitAction;
        if (yes)
        {
            // The exit action is both the success and the failure callback, so the scene exits
            // whether or not the commit is accepted.
            CommitDeck(sceneExitAction, sceneExitAction);
        }
        else
        {
            sceneExitAction();
        }
    }

    /// <summary>
    /// Ignored while a deck slide runs; otherwise the cell must hold a card. The card returns to
    /// the inventory, the cell empties, the deck refreshes and is marked edited.
    /// </summary>
    public override void OnRemove(EditDeckCellBase cell, EditCardInfo info = null)
    {
        if (!m_editDeckWindowScript.IsDeckSliding)
        {
            int[] cardIDs = GetCardIDs();
            // The middle texture is released only if this card ID occurs at most once in the deck.
            // Example: IDs [5, 5, 7], removing a 5 counts 2, so the texture is kept for the other
            // cell.
            bool flag = cardIDs.Where((int i) => i == cell.CurrentInfo.cardID).ToArray().Length <= 1;
            if (flag)
            {
                cell.CurrentInfo.ReleaseMiddleTextureCache();
            }
            cell.CurrentInfo.IsSelected = false;
            m_editDeckWindowScript.InitializeSearchInventoryCell(cell.CurrentInfo);
            cell.Initialize(null, null);
            RefreshContainer(new CardRefreshContext(CardRefreshContext.ContextScene.REMOVE_CARD));
            m_editDeckWindowScript.RefreshInventoryAndSubmitBtn();
            m_isEdit = true;
            EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_REMOVE);
        }
    }

    /// <summary>
    /// Returns false during a slide. Otherwise selection flags change at once, m_isEdit is set and
    /// true is returned, even though the cell is only filled after the middle texture loads.
    /// </summary>
    public override bool OnReceive(EditDeckCellBase cell, EditCardInfo info)
    {
        if (m_editDeckWindowScript.IsDeckSliding)
        {
            return false;
        }
        if (!cell.IsEmpty)
        {
            cell.CurrentInfo.IsSelected = false;
        }
        info.IsSelected = true;
        m_editDeckWindowScript.BlockTouch(true);
        EL_Singleton<EditCardManager>.GetInstance().RequestImageMiddle(new EditCardInfo[1] { info }, delegate
        {
            // Tested when loading completes; any previous card goes back to the inventory before
            // the new one is placed.
            if (!cell.IsEmpty)
            {
                m_editDeckWindowScript.InitializeSearchInventoryCell(cell.CurrentInfo);
                cell.Initialize(null, null);
            }
            cell.Initialize(info, null);
            RefreshContainer(new CardRefreshContext(CardRefreshContext.ContextScene.INSERT_OR_REPLACE_CARD));
            m_editDeckWindowScript.RefreshInventoryAndSubmitBtn();
            m_editDeckWindowScript.BlockTouch(false);
            EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);
        });
        m_isEdit = true;
        return true;
    }

    public void DeactivateOverlayIconInCells()
    {
        // Every element is cast to EditDeckCell, which throws for any other cell type.
        List<EditDeckCell> list = m_cells.Cast<EditDeckCell>().ToList();
        int num = list.Count;
        for (int i = 0; i < num; i++)
        {
            list[i].SetOverlayIconActive(false);
        }
    }

    /// <summary>
    /// Previews inserting the dragged card at the receiver without changing any data. Each cell
    /// from dragger toward receiver shows an overlay of its neighbour one step closer to the
    /// receiver. Example: dragger 1, receiver 3: cell 1 previews card 2 and cell 2 previews card 3.
    /// The method returns early if any given cell is not in the deck.
    /// </summary>
    public void OnDragOverCell(EditDeckCell dragger, EditDeckCell receiver, EditDeckCell beforeReceiver)
    {
        if (m_editDeckWindowScript.IsDeckSliding || dragger == null || receiver == null || (dragger.IsEmpty && receiver.IsEmpty))
        {
            return;
        }
        DeactivateOverlayIconInCells();
        List<EditDeckCell> list = m_cells.Cast<EditDeckCell>().ToList();
        int count = m_cells.Count;
        int num = -1;
        int num2 = -1;
        int num3 = -1;
        for (int i = 0; i < count; i++)
        {
            if (dragger == list[i])
            {
                num = i;
            }
            if (receiver == list[i])
            {
                num2 = i;
            }
            if (beforeReceiver == list[i])
            {
                num3 = i;
            }
            list[i].SetIconActive(true);
        }
        if (num < 0 || num2 < 0 || (beforeReceiver != null && num3 < 0))
        {
            return;
        }
        int num4 = num2 - num;
        // Direction of the shift: +1 toward higher indices, -1 otherwise; when dragger and
        // receiver coincide the loops do not run.
        int num5 = ((num4 <= 0) ? (-1) : 1);
        for (int j = num; j != num2; j += num5)
        {
            list[j].SetIconActive(false);
            CardRefreshContext cardRefreshContext = new CardRefreshContext(CardRefreshContext.ContextScene.NOT_SPECIFIED);
            cardRefreshContext.isOverCostLimit = IsOverCostLimit();
            SetUpContext(cardRefreshContext);
            list[j].InitOverlayIcon(list[j + num5].CurrentInfo, cardRefreshContext);
            list[j].SetOverlayIconActive(true);
        }
        // beforeReceiver is the previous drop target; its overlay slides from the receiver's x to
        // its own.
        if (beforeReceiver != null)
        {
            beforeReceiver.SetIconActive(false);
            // A previous target past the new receiver in the drag direction is no longer shifted,
            // so it shows its own card again. Example: dragger 0, previous target 3, new receiver
            // 2: the step is +1 and 3 > 2, so cell 3 is reset.
            if (((num5 > 0 || num4 == 0) && num3 > num2) || ((num5 < 0 || num4 == 0) && num3 < num2))
            {
                CardRefreshContext cardRefreshContext2 = new CardRefreshContext(CardRefreshContext.ContextScene.NOT_SPECIFIED);
                cardRefreshContext2.isOverCostLimit = IsOverCostLimit();
                SetUpContext(cardRefreshContext2);
                list[num3].InitOverlayIcon(list[num3].CurrentInfo, cardRefreshContext2);
            }
            if (num2 < EDIT_DECK_CELLS_POS_X.Length && num3 < EDIT_DECK_CELLS_POS_X.Length)
            {
                beforeReceiver.SlideMoveOverlayIcon(EDIT_DECK_CELLS_POS_X[num2], EDIT_DECK_CELLS_POS_X[num3]);
            }
        }
        else
        {
            // With no previous target, each shifted cell's overlay slides in from its neighbour's
            // x to its own.
            for (int k = num; k != num2; k += num5)
            {
                list[k].SetIconActive(false);
                if (k < EDIT_DECK_CELLS_POS_X.Length && k + num5 < EDIT_DECK_CELLS_POS_X.Length)
                {
                    list[k].SlideMoveOverlayIcon(EDIT_DECK_CELLS_POS_X[k + num5], EDIT_DECK_CELLS_POS_X[k]);
                }
            }
        }
        if (num2 < EDIT_DECK_CELLS_POS_X.Length)
        {
            // The receiver's overlay is stopped at its own position and its real icon hidden,
            // leaving it to show the preview.
            receiver.StopSlideMoveOverlayIcon(EDIT_DECK_CELLS_POS_X[num2]);
        }
        receiver.SetIconActive(false);
    }

    /// <summary>
    /// Moves cell1's card to cell2's slot by swapping adjacent cells step by step, shifting the
    /// cards in between one place back. Example: [A, B, C, D], cell1 index 0, cell2 index 2 gives
    /// [B, C, A, D]. Because of the else-if, passing the same cell twice leaves num2 at -1, so
    /// nothing changes.
    /// </summary>
    public void InsertCellToOther(EditDeckCell cell1, EditDeckCell cell2)
    {
        if (m_editDeckWindowScript.IsDeckSliding || cell1 == null || cell2 == null || (cell1.IsEmpty && cell2.IsEmpty))
        {
            return;
        }
        DeactivateOverlayIconInCells();
        int count = m_cells.Count;
        int num = -1;
        int num2 = -1;
        for (int i = 0; i < count; i++)
        {
            if (cell1 == m_cells[i])
            {
                num = i;
            }
            else if (cell2 == m_cells[i])
            {
                num2 = i;
            }
            m_cells[i].SetIconActive(true);
        }
        if (num >= 0 && num2 >= 0)
        {
            int num3 = num2 - num;
            int num4 = ((num3 <= 0) ? (-1) : 1);
            for (int j = num; j != num2; j += num4)
            {
                // Each swap blocks touch; the single unblock after the loop releases it.
                ExchangeOrder(m_cells[j], m_cells[j + num4]);
            }
            RefreshContainer(new CardRefreshContext(CardRefreshContext.ContextScene.NOT_SPECIFIED));
            m_editDeckWindowScript.RefreshInventoryAndSubmitBtn();
            m_editDeckWindowScript.BlockTouch(false);
            EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);
            SetIsEdit(true);
        }
    }

    /// <summary>
    /// Swaps the two cells' infos after blocking touch; the caller must unblock. A pair of empty
    /// cells is skipped.
    /// </summary>
    private void ExchangeOrder(EditDeckCellBase cell1, EditDeckCellBase cell2)
    {
        if (m_editDeckWindowScript.IsDeckSliding || cell1 == null || cell2 == null || (cell1.IsEmpty && cell2.IsEmpty))
        {
            return;
        }
        m_editDeckWindowScript.BlockTouch(true);
        EditCardInfo currentInfo = cell1.CurrentInfo;
        cell1.Initialize(cell2.CurrentInfo, null);
        cell2.Initialize(currentInfo, null);
    }

    /// <summary>
    /// No material-box selection here; callers always receive null.
    /// </summary>
    public override EditCardInfo[] GetSelectdMaterialBoxCardsInfo()
    {
        return null;
    }
}
