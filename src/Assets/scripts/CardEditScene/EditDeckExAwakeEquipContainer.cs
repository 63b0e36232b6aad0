/*
 * Drives one deck's screen for attaching and detaching exceed-awake skills on the deck's cards and
 * for paying the gold this costs. Drops and removals from the inventory mark the container edited
 * and refresh the cells, the cost label and the required-gold label. RefreshSubmitButtonAndIsEdit
 * clears the edit flag again when no cell has anything left to send. Submitting runs a gold check,
 * a cost-over dialog and then a server request; on success the returned cards replace local data,
 * the multi-deck data is reloaded, cell icons are rebuilt and the pending callbacks in
 * m_onCompleteSubmitDelegate and m_onMoneyLimitCloseCompleteDelegate run once and are cleared.
 * While the screen is shown, an iTween loop alternates the cost label and the required-gold label
 * by fading their fonts.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class EditDeckExAwakeEquipContainer : EditDeckContainer
{
    /// <summary>
    /// Name given to each tween in the alternating label loop; the tweens are created on this
    /// gameObject, so ResetCostAndMonayAnimation stops them with iTween.Stop on it.
    /// </summary>
    private const string REQUIRE_TWEEN = "RequireTween";
    [SerializeField]
    private EffectableLabel m_labelRequireMoney;
    [SerializeField]
    private exSpriteFont m_labelRequireMoneyFont;
    [SerializeField]
    private exSpriteFont m_labelRequireMoneyNumFont;
    [SerializeField]
    private exSpriteFont m_costFont;
    /// <summary>
    /// Guards OpenExAwakeDetachDialog against opening a second time; cleared by the dialog's first
    /// close callback.
    /// </summary>
    bool m_openExAwakeInfoDialog = false;
    /// <summary>
    /// True from sending the equip request until RequestMultiDeckDataCallBack runs; IsConnecting
    /// reports it.
    /// </summary>
    bool m_isConnecting = false;
    /// <summary>
    /// Reused between openings while set; the dialog's second callback sets it to null so the next
    /// opening instantiates the prefab again.
    /// </summary>
    CardExAwakeUnEquipDialog m_exAwakeInfoDialog;
    readonly string DIALOG_PREFAB_NAME = "Prefabs/EditCard/Deck/DeckExAwakeSupporterEquip/ExAwakeUnEquipDialog";
    /// <summary>
    /// Set by BackWithUpdateDeck to the scene exit; invoked once and cleared when a submit ends, so
    /// the exit happens only after the save flow finishes.
    /// </summary>
    private System.Action m_onCompleteSubmitDelegate = null;
    /// <summary>
    /// Set by CanSubmitCheckOnSubmit; each end of the submit flow that reaches it invokes it once
    /// and sets it back to null so a later flow does not fire it again.
    /// </summary>
    private System.Action m_onMoneyLimitCloseCompleteDelegate = null;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="deckNo">デッキ番号</param>
    /// <param name="window">デッキ編集ウィンドウ</param>
    /// <param name="cellInfos">セルのリスト</param>
    public override void Initialize(int deckNo, EditDeckWindow window, System.Action<EditDeckContainerBase> onComplete, List<EditCardInfo> cellInfos = null)
    {
        // Stops any tween loop left from a previous deck and shows the cost label at full alpha
        // before the base builds the cells; the wrapped callback restarts the loop only after the
        // caller's own callback has run.
        ResetCostAndMonayAnimation();
        base.Initialize(deckNo, window, (container) => {
            onComplete(container);
            PlayCostAndMonayAnim();
        }, cellInfos);
    }

    #region デッキの特殊能力合成の追加データ管理
    public override bool IsEdit()
    {
        // Set by drops, removals and a closed cost-over dialog; cleared by CommitExAwakeEquip, by
        // OnCompleteNonRequestExAwakeEquip and by RefreshSubmitButtonAndIsEdit when nothing is
        // left to send.
        return m_isEdit;
    }

    //SubmitしたときにDeck画面に戻るが、デッキにデーターを変更するかをcallする
    //変更データがない場合はそのまま戻る
    public override void OnSubmit()
    {
        //ビルドされているのに編集がされていなければ特殊能力合成画面に戻る
        if (!IsEdit())
        {
            // Nothing to save: only the money-limit callback is fired here, so a
            // CanSubmitCheckOnSubmit caller continues at once without a request.
            if (m_onMoneyLimitCloseCompleteDelegate != null)
            {
                m_onMoneyLimitCloseCompleteDelegate();
                m_onMoneyLimitCloseCompleteDelegate = null;
            }
            return;
        }

        // Gold is checked before any dialog: when CalcCost exceeds the player's money the request
        // is not sent and the shortage dialog is shown instead.
        if (CanEquip())
        {
            CommitExAwakeEquip();
        }
        else
        {
            ShowRequireMoneyLimitDialog();
        }
    }

    public override void CanSubmitCheckOnSubmit(System.Action onCloseComplete)
    {
        // Stored before OnSubmit so whichever path ends the submit (unedited, shortage dialog,
        // cost-over dialog or finished reload) can call it.
        m_onMoneyLimitCloseCompleteDelegate = onCloseComplete;
        OnSubmit();
    }

    /// <summary>
    /// 不正なデッキ編集に伴うエラーハンドリング
    /// </summary>
    private void OnExAwakeEquipError(int result, int resultu)
    {
        // An OK answer leaves for the FATAL scene; any other answer resends through
        // RequestCommitExAwakeEquip, which rebuilds the request from the current cells without
        // repeating the gold or cost-over checks.
        DialogManager dialogManager = DialogManager.GetInstance();

        //カードデッキ編集エラー表示
        dialogManager.InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result,
                (r) =>
        {
                if (r == (int)DialogManager.RESPONSE.OK)
            {
                    //シーンをFATALにしてタイトル画面に戻って直させます
                    GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
            }
            else
            {
                    RequestCommitExAwakeEquip();
            }
        }, resultu);
    }

    private void ShowCostoverStatusDownDialog(Action onCallBack)
    {
        // Three outcomes: over the limit with the status-down option disabled shows the plain
        // cost-over dialog and drops onCallBack, ending in OnCloseCostoverDialog instead; over the
        // limit with it enabled runs onCallBack after that dialog closes, whatever button was
        // pressed; not over the limit runs onCallBack at once.
        if (IsOverCostLimit())
        {
            if (!PlayersStatus.GetInstance().GetIsEnableCostOverStatusDown())
            {
                m_editDeckWindowScript.ShowCostoverDialog((int result) => { OnCloseCostoverDialog(); });
            }
            else
            {
                m_editDeckWindowScript.ShowCostoverStatusDownDialog((int result) =>
                    {
                       onCallBack();
                    });
            }
        }
        else
        {
            onCallBack();
        }
    }


    private void OnCloseCostoverDialog()
    {
        //保存されていないので編集済みに戻す
        m_isEdit = true;
        // Because the request was never sent, the submit button is redrawn, touch is unblocked and
        // both pending callbacks are fired once so the caller is not left waiting.
        m_editDeckWindowScript.RefreshInventoryAndSubmitBtn();
        m_editDeckWindowScript.BlockTouch(false);
        if (m_onCompleteSubmitDelegate != null)
        {
            m_onCompleteSubmitDelegate();
            m_onCompleteSubmitDelegate = null;
        }

        if (m_onMoneyLimitCloseCompleteDelegate != null)
        {
            m_onMoneyLimitCloseCompleteDelegate();
            m_onMoneyLimitCloseCompleteDelegate = null;
        }
    }

    private void CommitExAwakeEquip()
    {
        // Returns without side effects when nothing is edited or the deck has no leader, so the
        // pending callbacks stay set.
        if (!IsEdit() || !HasLeader())
        {
            return;
        }

        //Submitを一度コールしたら編集済みは無し
        m_isEdit = false;

        // The flag is cleared before the cost-over dialog, so the submit button is redrawn with it
        // cleared and a second OnSubmit while the dialog is open takes the unedited path.
        m_editDeckWindowScript.RefreshInventoryAndSubmitBtn();

        //コストオーバーペナルティ
        ShowCostoverStatusDownDialog(RequestCommitExAwakeEquip);
    }

    private void RequestCommitExAwakeEquip()
    {
        RequestData requestData;
        // False means no cell has a detach or material-box entry; the edit is then closed locally
        // without contacting the server.
        if (!GetRequestDataAndCheckCreate(out requestData))
        {
            OnCompleteNonRequestExAwakeEquip();
            return;
        }
        //通信中
        m_isConnecting = true;
        // The result is handled in OnCompleteRequestExAwakeEquip; m_isConnecting stays true until
        // the multi-deck reload finishes.
        NetworkRequestManager.GetInstance().RequestEditDeckExAwakeEquip(requestData, OnCompleteRequestExAwakeEquip);
    }

    private void OnCompleteRequestExAwakeEquip(int result, int resultu, ArrayList userCardDataList, int totalMoney)
    {
        // A negative result or a missing card list goes to the error dialog, which may resend the
        // request.
        if (result < 0 || userCardDataList == null)
        {
            OnExAwakeEquipError(result, resultu);
            return;
        }


        List<int> backgroundCardIdList = new List<int>();
        // Collected from the cards currently in the cells before the returned cards replace local
        // data, then passed to the small-image request.
        backgroundCardIdList = GetNoReleaseCardIdList();

        EditCardManager editCardManager = EditCardManager.GetInstance();
        int userCardDataListCount = userCardDataList.Count;
        // Each returned card replaces both its deck entry and its selected-card entry in
        // EditCardManager, so later refreshes read the server's state.
        for (int i = 0; i < userCardDataListCount; i++)
        {
            UserCardData ucd = (UserCardData)userCardDataList[i];
            editCardManager.ReplaceUserDeckData(ucd);
            editCardManager.ReplaceSelectedCardInfo(ucd);
        }

        editCardManager.RequestImageSmallNearCurrentInventoryPage(()=>{}, true, backgroundCardIdList.ToArray());

        // The server's total replaces the local money, so CanEquip and the required-gold label use
        // the amount after payment.
        PlayersStatus.GetInstance().Money = totalMoney;


        // Touch stays blocked until RefreshMaterialBox ends; the cached multi-deck data is cleared
        // before it is requested again.
        m_editDeckWindowScript.BlockTouch(true);
        //マルチデータのロードを開始
        GameManager.GetInstance().SetUserMultiDeckData(null);
        GameManager.I.RequestMultiDeckData(RequestMultiDeckDataCallBack);

        // Cells are refreshed now with the replaced data, before the multi-deck reload returns.
        Refresh();
    }

    private void RequestMultiDeckDataCallBack()
    {
        //通信を終了する
        m_isConnecting = false;


        // The coroutine is started by its name string, so RefreshMaterialBox must keep that exact
        // name.
        m_editDeckWindowScript.RefreshCardBox(false, true, true);
        StartCoroutine("RefreshMaterialBox");
    }

    private IEnumerator RefreshMaterialBox()
    {
        // Waits frame by frame while the window reports an inventory change, so icons are built on
        // the settled state.
        while (m_editDeckWindowScript.IsInventoryChanging)
        {
            yield return null;
        }

        // Only filled cells get icons; the cast expects every cell of this container to be an
        // EditDeckExAwakeEquipCell.
        int cellCount = m_cells.Count;
        for (int i = 0; i < cellCount; i++)
        {
            EditDeckCellBase cell = m_cells[i];
            if (cell != null && !cell.IsEmpty)
            {
                ((EditDeckExAwakeEquipCell)cell).CreateExAwakeEquipIcon();
            }
        }
        //画面のブロックを解除します
        m_editDeckWindowScript.BlockTouch(false);


        // End of a successful submit: both pending callbacks run once, the submit callback first,
        // then the money-limit one.
        if (m_onCompleteSubmitDelegate != null)
        {
            m_onCompleteSubmitDelegate();
            m_onCompleteSubmitDelegate = null;
        }

        if (m_onMoneyLimitCloseCompleteDelegate != null)
        {
            m_onMoneyLimitCloseCompleteDelegate();
            m_onMoneyLimitCloseCompleteDelegate = null;
        }
    }

    private void OnCompleteNonRequestExAwakeEquip()
    {
        // Nothing was sent, so the container returns to the unedited state and only the submit
        // callback is fired here.
        m_isEdit = false;

        m_editDeckWindowScript.RefreshInventoryAndSubmitBtn();
        if (m_onCompleteSubmitDelegate != null)
        {
            m_onCompleteSubmitDelegate();
            m_onCompleteSubmitDelegate = null;
        }
    }

    public bool GetRequestDataAndCheckCreate(out RequestData requestData)
    {
        // Builds the request from each cell that holds a card and returns whether any of them has
        // something to change.
        bool outFlag = false;
        requestData = new RequestData();

        // The request counts decks from one: No 0 is sent as deckNum 1.
        requestData.deckNum = No + 1;

        int cellsCount = m_cells.Count;

        for (int i = 0; i < cellsCount; i++)
        {
            EquipInfo eInfo = new EquipInfo();
            EditDeckExAwakeEquipCell currentCell = (EditDeckExAwakeEquipCell)m_cells[i];

            // Empty slots carry no CurrentInfo and add no entry.
            if (currentCell.CurrentInfo == null)
                continue;

            eInfo.baseUserCardId = currentCell.CurrentInfo.id;

            // Number of skills attached before this edit, 0 when the card has no exceedAwakeSkills
            // array; two attached skills give 2.
            if (currentCell.CurrentInfo.exceedAwakeSkills == null)
                eInfo.beforeEquippedCount = 0;
            else
                eInfo.beforeEquippedCount = currentCell.CurrentInfo.exceedAwakeSkills.Length;



            List<SkillData> backgroundskillDeleteList;
            // The out lists are required by the cell methods but are not read here.
            eInfo.detachList = currentCell.GetDetachData(out backgroundskillDeleteList);

            List<EditCardInfo> backgroundEquipBoxInfoList;
            eInfo.materialBoxDataList = currentCell.GetMaterialBoxData(out backgroundEquipBoxInfoList);
            eInfo.afterEquippedAwakeSkillIdlist = currentCell.GetAfterEquippedAwakeSkillIdlist();
            // Every card-holding cell is added, changed or not; only the flag below decides
            // whether the request is worth sending.
            requestData.equipInfoList.Add(eInfo);
            // One detach or one material-box entry in any cell is enough to return true; when
            // every cell has both lists empty or null the result is false and nothing is sent.
            if ((eInfo.detachList != null && eInfo.detachList.Count > 0) || (eInfo.materialBoxDataList != null && eInfo.materialBoxDataList.Count > 0))
            {
                outFlag = true;
            }

        }
        return outFlag;
    }
    #endregion
    #region　バックボタン

    public override void OnBack()
    {
        // Unsaved edits ask first; with none the scene exits directly.
        if (IsEdit())
        {
            BackAfterConfirmChangedDialog(BackWithUpdateDeck);
        }
        else
        {
            m_editDeckWindowScript.SceneExitAction();
        }
    }

    /// <summary>
    /// カードデッキ編集終了してもいいかを確認
    /// </summary>
    private void BackAfterConfirmChangedDialog(System.Action<bool> confirmUpdateDeckCallback)
    {
        //カードデッキ編集終了
        string title = GameString.GetString("CARD_DECKBACK_DIALOG_TITLE"),
               body = GameString.GetString("CARD_DECKBACK_DIALOG_BODY");

        // The dialog prefab is instantiated first, then configured through the DialogManager
        // singleton; auto-destroy removes it after closing.
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
        DialogManager.GetInstance().SetDialogInfo(DialogManager.BUTTON_TYPE.YES_NO, title, body);
        DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result) =>
                {
                    // Only YES counts as true; any other result discards the edits.
                    confirmUpdateDeckCallback(result == (int)DialogManager.RESPONSE.YES);
                });
        DialogManager.GetInstance().SetAutoDestroy(true);
    }

    /// <summary>
    /// デッキ編集を反映して戻るか破棄して戻るか
    /// </summary>
    private void BackWithUpdateDeck(bool yes)
    {
        // Yes saves first: the exit is stored as the submit callback and runs once the submit flow
        // ends, including when it ends at the shortage or cost-over dialog; no exits without
        // saving.
        System.Action completeBackAction = m_editDeckWindowScript.SceneExitAction;

        if (yes)
        {
            m_onCompleteSubmitDelegate = completeBackAction;
            OnSubmit();
        }
        else
        {
            completeBackAction();
        }
    }
    #endregion
    public override void OnRemove(EditDeckCellBase cell, EditCardInfo info = null)
    {
        // Removals are ignored while the deck is sliding.
        if (m_editDeckWindowScript.IsDeckSliding) return;

        RemoveMaterialCard(info);

        //編集されたフラグ
        m_isEdit = true;

        // Re-initializes each filled cell with the removed card's info and the new deck-wide
        // skills and breeds.
        RefreshDeck(new CardRefreshContext(CardRefreshContext.ContextScene.REMOVE_CARD), info);

        //リーダーが空になったとき, もしくはSubmitボタンが押された時にSubmitボタンを動作させる
        m_editDeckWindowScript.RefreshInventoryAndSubmitBtn();

        //これで選択状態を戻す
        m_editDeckWindowScript.InitializeSearchInventoryCell(info);

        // Required gold is recomputed after the removal so the label shows the new total.
        SetRequireMoneyText();

        //SE再生
        EditCardManager.GetInstance().PlaySound(EditCardManager.SE.CARD_REMOVE);

        // May set the flag back to false: removing the only pending change, such as the single
        // material just added, leaves nothing to send and the container returns to unedited.
        RefreshSubmitButtonAndIsEdit();
    }

    public void RemoveAwakeWihtoutRefreshDeck(EditCardInfo info)
    {
        // Only the data and the flag change; the caller must refresh cells and labels itself.
        RemoveMaterialCard(info);

        //編集されたフラグ
        m_isEdit = true;
    }

    public override bool OnReceive(EditDeckCellBase cell, EditCardInfo info)
    {
        if (m_editDeckWindowScript.IsDeckSliding) return false;

        // Replacing an occupied cell deselects the card it held.
        if (!cell.IsEmpty)
        {
            cell.CurrentInfo.IsSelected = false;
        }

        // Material-box cards can be dropped repeatedly, so each drop raises selectCount by one;
        // starting from 0, three drops of the same card give 3.
        if (info.isMaterialBoxCard)
        {
            info.selectCount++;
        }

        info.IsSelected = true;
        // Touch is blocked only for the refresh below and released right after it.
        m_editDeckWindowScript.BlockTouch(true);
        //編集されたフラグ
        m_isEdit = true;
        RefreshDeck(new CardRefreshContext(CardRefreshContext.ContextScene.INSERT_OR_REPLACE_CARD), info);

        //リーダーが空になったとき, もしくはSubmitボタンが押された時にSubmitボタンを動作させる
        m_editDeckWindowScript.RefreshInventoryAndSubmitBtn();
        m_editDeckWindowScript.BlockTouch(false);

        SetRequireMoneyText();

        //SE再生
        EditCardManager.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);

        // Runs last so a drop that leaves no detach or material entry does not keep the edited
        // state.
        RefreshSubmitButtonAndIsEdit();

        // True tells the caller the drop was accepted; false is returned only while sliding.
        return true;
    }

    public override List<int> GetNoReleaseCardIdList()
    {
        // Card IDs of the filled cells in cell order; a card in two cells appears twice and an
        // all-empty deck gives an empty list.
        List<int> cardIdList = new List<int>();
        int cellCount = m_cells.Count;
        for (int i = 0; i < cellCount; i++)
        {
            EditDeckCellBase cell = m_cells[i];
            if (cell != null && !cell.IsEmpty)
            {
                cardIdList.Add(cell.CurrentInfo.cardID);
            }
        }
        return cardIdList;
    }

    private void RefreshCostLabel(bool isOverCostLimit)
    {

        if (m_costLabel != null)
        {
            // The label may be hidden by the alternating animation; it is activated only for
            // SetText and then given back its previous active state, so the loop's visibility is
            // kept.
            bool orignalIsActive = m_costLabel.gameObject.activeSelf;
            m_costLabel.gameObject.SetActive(true);
            m_costLabel.SetText(GetCostText(), (isOverCostLimit) ? EffectableLabel.Effect.OVER : EffectableLabel.Effect.NONE);
            m_costLabel.gameObject.SetActive(orignalIsActive);
        }

    }

    private void RefreshDeck(CardRefreshContext context, EditCardInfo exAwakeInfo)
    {
        // A null context gets a default one so the deck-wide fields below can be filled in.
        if (context == null)
        {
            context = new CardRefreshContext();
        }

        // Skills, breeds and the over-limit state are computed once for the whole deck and shared
        // by each cell's Initialize.
        bool isOverCostLimit = IsOverCostLimit();

        context.DeckAwakeSkills = GetDeckAwakeSkillsAndNowExAwakeSkills();
        context.DeckBreedArrays = GetDeckBreedsArray();
        context.isOverCostLimit = isOverCostLimit;

        int cellsCount = m_cells.Count;
        for (int i = 0; i < cellsCount; i++)
        {
            EditDeckCellBase cell = m_cells[i];
            if (cell.IsEmpty)
                continue;
            // With no info passed, no cell is re-initialized; only the name and cost labels below
            // are updated.
            if (exAwakeInfo == null)
                continue;
            cell.Initialize(exAwakeInfo, context);
        }
        //デッキネームの表示のみ変更する
        m_deckNoLabel.SetText(m_deckName);

        RefreshCostLabelText(isOverCostLimit);
    }

    public void Refresh()
    {
        // Same deck-wide context as RefreshDeck, but each filled cell refreshes itself from its
        // own data instead of being re-initialized with one card.
        CardRefreshContext context = new CardRefreshContext();

        bool isOverCostLimit = IsOverCostLimit();

        context.DeckAwakeSkills = GetDeckAwakeSkillsAndNowExAwakeSkills();
        context.DeckBreedArrays = GetDeckBreedsArray();
        context.isOverCostLimit = isOverCostLimit;

        int cellsCount = m_cells.Count;
        for (int i = 0; i < cellsCount; i++)
        {
            EditDeckCellBase cell = m_cells[i];
            if (cell.IsEmpty)
                continue;
            ((EditDeckExAwakeEquipCell)cell).Refresh(context);
        }
        //デッキネームの表示のみ変更する
        m_deckNoLabel.SetText(m_deckName);

        RefreshCostLabelText(isOverCostLimit);
        // Also updates the required gold, which depends on the cells' current detach and material
        // data.
        SetRequireMoneyText();
    }

    public override void RefreshContainer(CardRefreshContext context)
    {
        // The passed context is not read; only the labels are updated and an open detach dialog is
        // closed.
        bool isOverCostLimit = IsOverCostLimit();


        //デッキネームの表示のみ変更する
        m_deckNoLabel.SetText(m_deckName);

        RefreshCostLabel(isOverCostLimit);
        ForceDialogClose();
    }

    /// <summary>
    /// デッキの覚醒スキルと現在の特殊覚醒スキルをまとめて返す
    /// </summary>
    SkillData[] GetDeckAwakeSkillsAndNowExAwakeSkills()
    {
        List<SkillData> deckSkilldata = new List<SkillData>();

        // A container without cells yields an empty array.
        if (m_cells == null)
        {
            return deckSkilldata.ToArray();
        }

        int cellsCount = m_cells.Count;

        for (int i = 0; i < cellsCount; i++)
        {
            // Skips null, empty or info-less cells.
            if (m_cells[i] == null || m_cells[i].IsEmpty || m_cells[i].CurrentInfo == null)
            {
                continue;
            }

            // For each filled cell its valid awake skills come first, then its current
            // exceed-awake skills; two cells with 2 and 1 awake skills and 1 and 0 exceed skills
            // give 2+1+1+0 = 4 entries.
            deckSkilldata.AddRange(Utils.GetValidAwakeSkillsOnly(m_cells[i].CurrentInfo));
            deckSkilldata.AddRange(((EditDeckExAwakeEquipCell)m_cells[i]).GetNowExAwakeSkills());
        }

        return deckSkilldata.ToArray();
    }

    private int CalcCost()
    {
        // Sums per cell; an empty deck costs 0, which IsPayableCostMoney accepts.
        int totalCost = 0;
        int cellCount = m_cells.Count;
        for (int i = 0; i < cellCount; i++)
        {
            EditDeckExAwakeEquipCell cell = (EditDeckExAwakeEquipCell)m_cells[i];
            if (cell == null || cell.IsEmpty)
            {
                continue;
            }
            List<SkillData> skillDeleteList;
            // These calls are made only for their out lists: the skills being detached and the
            // material-box cards being added.
            cell.GetDetachData(out skillDeleteList);
            List<EditCardInfo> equipBoxCardInfoList;
            cell.GetMaterialBoxData(out equipBoxCardInfoList);
            int requireMoney = cell.GetRequireMoneyTotalCardCost(skillDeleteList);
            int nowLv = cell.CurrentInfo.nowLv;
            float compoCostRatio = cell.CurrentInfo.compoCostRatio;
            int equipBoxCardInfoListCount = equipBoxCardInfoList.Count;

            // Each card's price comes from Utils.MixCardCalcRequireMoney, fed with the cell's cost
            // for the detached skills, the card's current level, its compoCostRatio and the number
            // of material-box cards it takes.
            totalCost += Utils.MixCardCalcRequireMoney(requireMoney, nowLv, compoCostRatio, equipBoxCardInfoListCount);
        }
        return totalCost;
    }

    public bool IsPayableCostMoney(int totalCost)
    {
        // Exactly enough is payable: cost 500 with 500 money is true, 501 is false.
        return totalCost <= PlayersStatus.GetInstance().Money;
    }

    public bool CanEquip()
    {
        // Recomputes the whole cost on each call.
        return IsPayableCostMoney(CalcCost());
    }
    #region 足りないコストログの表示
    private void ResetCostAndMonayAnimation()
    {
        // Shows the cost label, hides the required-gold label, makes the cost font opaque and
        // stops the tweens on this gameObject, leaving a still state for the next deck.
        SetActiveCardCountAndWargindText(true);
        OnUpdateCostFontValue(1f);
        iTween.Stop(this.gameObject);
    }

    private void RefreshLabelForCostAndMonayText()
    {
        // Both fonts start transparent so each phase can fade in from zero.
        OnUpdateCostFontValue(0f);
        OnUpdateRequireMoneyFontValue(0f);
    }
    public void SetRequireMoneyText()
    {
        // The text is the same total CanEquip checks; an unpayable total is drawn with the ALERT
        // effect.
        string text = CalcCost().ToString();
        EffectableLabel.Effect effect = EffectableLabel.Effect.NONE;
        if (!CanEquip())
        {
            effect = EffectableLabel.Effect.ALERT;
        }
        // Activated just for SetText and then restored, as in RefreshCostLabel, so the label the
        // animation is showing stays the same.
        bool orignalIsActive = m_labelRequireMoney.gameObject.activeSelf;
        m_labelRequireMoney.gameObject.SetActive(true);
        m_labelRequireMoney.SetText(text, effect);
        m_labelRequireMoney.gameObject.SetActive(orignalIsActive);
    }

    private void PlayCostAndMonayAnim()
    {
        // Sets the caption, fills in the number, then starts the loop with the required-gold
        // phase.
        m_labelRequireMoneyFont.text = GameString.GetString("EX_AWAKE_EQUIP_GOLD_TEXT");

        SetRequireMoneyText();
        RefreshLabelForCostAndMonayText();
        StartRequireMoneyValue();
    }

    private void SetActiveCardCountAndWargindText(bool isActive)
    {
        // True shows the cost label and hides the required gold; false does the reverse.
        m_costLabel.gameObject.SetActive(isActive);
        m_labelRequireMoney.gameObject.SetActive(!isActive);
    }

    private void StartRequireMoneyValue()
    {
        RefreshLabelForCostAndMonayText();
        SetActiveCardCountAndWargindText(false);
        // First quarter of a four-second loop: the required-gold fonts fade from 0 to 1 over one
        // second; iTween calls the update and completion methods by name, so those method names
        // must stay as written.
        iTween.ValueTo(gameObject, iTween.Hash(
            "name", REQUIRE_TWEEN,
            "from", (float)0,
            "to", (float)1,
            "time", (float)1,
            "onupdate", "OnUpdateRequireMoneyFontValue",
            "onupdatetarget", this.gameObject,
            "oncomplete", "OnCompleteRequireMoneyValue",
            "oncompletetarget", this.gameObject,
            "easetype", iTween.EaseType.easeOutExpo
            ));
    }


    private void OnCompleteRequireMoneyValue()
    {
        // Second quarter: the same fonts fade back to 0 over one second, then StartCostValue
        // switches labels.
        iTween.ValueTo(gameObject, iTween.Hash(
                "name", REQUIRE_TWEEN,
                "from", (float)1,
                "to", (float)0,
                "time", (float)1,
                "onupdate", "OnUpdateRequireMoneyFontValue",
                "onupdatetarget", this.gameObject,
                "oncomplete", "StartCostValue",
                "oncompletetarget", this.gameObject,
                "easetype", iTween.EaseType.easeInExpo
            ));
    }

    private void StartCostValue()
    {
        // Third quarter: switches to the cost label and fades its font in over one second.
        RefreshLabelForCostAndMonayText();
        SetActiveCardCountAndWargindText(true);
        iTween.ValueTo(gameObject, iTween.Hash(
            "name", REQUIRE_TWEEN,
            "from", (float)0,
            "to", (float)1,
            "time", (float)1,
            "onupdate", "OnUpdateCostFontValue",
            "onupdatetarget", this.gameObject,
            "oncomplete", "OnCompleteCostValue",
            "oncompletetarget", this.gameObject,
            "easetype", iTween.EaseType.easeOutExpo
            ));
    }

    private void OnCompleteCostValue()
    {
        // Last quarter: the cost font fades out and StartRequireMoneyValue starts the next round;
        // the loop runs until iTween.Stop is called on this gameObject.
        iTween.ValueTo(gameObject, iTween.Hash(
                "name", REQUIRE_TWEEN,
                "from", (float)1,
                "to", (float)0,
                "time", (float)1,
                "onupdate", "OnUpdateCostFontValue",
                "onupdatetarget", this.gameObject,
                "oncomplete", "StartRequireMoneyValue",
                "oncompletetarget", this.gameObject,
                "easetype", iTween.EaseType.easeInExpo
            ));
    }

    private void OnUpdateRequireMoneyFontValue(float val)
    {
        // Only alpha changes: the top color is copied with the new alpha to both top and bottom,
        // so the two ends match, and Commit applies it.
        Color col = m_labelRequireMoneyFont.topColor;
        col.a = val;
        m_labelRequireMoneyFont.topColor = col;
        m_labelRequireMoneyFont.botColor = col;
        m_labelRequireMoneyFont.Commit();

        col = m_labelRequireMoneyNumFont.topColor;
        col.a = val;
        m_labelRequireMoneyNumFont.topColor = col;
        m_labelRequireMoneyNumFont.botColor = col;
        m_labelRequireMoneyNumFont.Commit();
    }
    private void OnUpdateCostFontValue(float val)
    {
        // Same alpha update for the cost font alone.
        Color col = m_costFont.topColor;
        col.a = val;
        m_costFont.topColor = col;
        m_costFont.botColor = col;
        m_costFont.Commit();
    }

    #endregion

    //コストが足りない時のダイアログ
    public void ShowRequireMoneyLimitDialog()
    {
        // Touch stays blocked from here until the cost-over check after the dialog finishes; the
        // request is not sent on this path.
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
        string title = GameString.GetString("EX_AWAKE_EQUIP_GOLD_DIALOG_TITLE"),
               body = GameString.GetString("EX_AWAKE_EQUIP_GOLD_DIALOG");

        DialogManager.GetInstance().SetDialogInfo(DialogManager.BUTTON_TYPE.OK, title, body);
        DialogManager.GetInstance().SetAutoDestroy(true);
        m_editDeckWindowScript.BlockTouch(true);
        DialogManager.GetInstance().SetOnCloseCompleteDelegate((int obj) => {
            // After OK the cost-over check still runs; if it ends in the plain cost-over dialog,
            // OnCloseCostoverDialog unblocks touch and fires the callbacks instead of this lambda.
            ShowCostoverStatusDownDialog(() => {
                m_editDeckWindowScript.BlockTouch(false);
                if (m_onCompleteSubmitDelegate != null)
                {
                    m_onCompleteSubmitDelegate();
                    m_onCompleteSubmitDelegate = null;
                }

                if (m_onMoneyLimitCloseCompleteDelegate != null)
                {
                    m_onMoneyLimitCloseCompleteDelegate();
                    m_onMoneyLimitCloseCompleteDelegate = null;
                }
            });
        });
    }
    public void OpenExAwakeDetachDialog(EditCardInfo info, EditCardInfo[] skillCards, EditDeckExAwakeEquipCell cell)
    {
        // A second call while the dialog is open is ignored.
        if (m_openExAwakeInfoDialog)
        {
            return;
        }
        m_openExAwakeInfoDialog = true;
        // The held instance is reused; only when none is held is the prefab loaded and
        // instantiated.
        m_exAwakeInfoDialog = m_exAwakeInfoDialog ?? ((GameObject)Instantiate(Resources.Load(DIALOG_PREFAB_NAME))).GetComponent<CardExAwakeUnEquipDialog>();
        // Given the deck window's transform and an offset of (0, 0, -450).
        m_exAwakeInfoDialog.Initalize(m_editDeckWindowScript.transform, new Vector3(0, 0, -450f));

        CardExAwakeUnEquipDialog.UnEquipDialogDrawData drawData = new CardExAwakeUnEquipDialog.UnEquipDialogDrawData();
        drawData.exceedAwakeSkillSlotNum = info.exceedAwakeSkillSlotNum;
        drawData.skillCards = skillCards;

        // The first callback re-allows opening; the second drops the reference so the next opening
        // builds a new dialog.
        m_exAwakeInfoDialog.Open(drawData, cell, () =>
        {
            m_openExAwakeInfoDialog = false;
        }
        , () =>
        {
            m_exAwakeInfoDialog = null;
        }
        );
    }


    public override void SetNonEquipExAwakeCardCover(EditCardInfo info)
    {
        int cellsCount = m_cells.Count;
        for (int i = 0; i < cellsCount; i++)
        {
            // Covers each cell that cannot take info, including empty ones, since
            // CanSetTargetExAwakeCard returns false for them.
            if (!CanSetTargetExAwakeCard((EditDeckExAwakeEquipCell)m_cells[i], info))
            {
                ((EditDeckExAwakeEquipCell)m_cells[i]).SetActiveCover(true);
            }
        }
    }

    public bool CanSetTargetExAwakeCard(EditDeckExAwakeEquipCell targetCell, EditCardInfo matInfo)
    {
        if (targetCell == null || targetCell.IsEmpty)
        {
            return false;
        }
        List<SkillData> candidateExAwakeSkillList = GetCandidateAwakes(targetCell);
        // The window decides from the cell, the material and the cell's current exceed-awake
        // skills, with false as the last argument.
        if (m_editDeckWindowScript.CanMixTargetExAwakeCard(targetCell, matInfo, candidateExAwakeSkillList, false))
        {
            return true;
        }
        return false;
    }

    List<SkillData> GetCandidateAwakes(EditDeckExAwakeEquipCell cell)
    {
        List<SkillData> candidateExAwakeSkillList = new List<SkillData>();
        // Only the cell's current exceed-awake skills are candidates; its normal awake skills are
        // not included.
        candidateExAwakeSkillList.AddRange(cell.GetNowExAwakeSkills());
        return candidateExAwakeSkillList;
    }

    public override void SetNonEquipExAwakeCardCoverOff(EditCardInfo info)
    {
        // The info argument is not read; every cell's cover is turned off.
        int cellsCount = m_cells.Count;
        for (int i = 0; i < cellsCount; i++)
        {
            ((EditDeckExAwakeEquipCell)m_cells[i]).SetActiveCover(false);
        }
    }

    public override void ForceDialogClose()
    {
        // Does nothing when no dialog is held.
        if (m_exAwakeInfoDialog != null)
        {
            m_exAwakeInfoDialog.ForceClose();
        }
    }

    /// <summary>
    /// 詰め合わせ素材にエントリーした素材枚数をすべて０に戻す
    /// </summary>
    public void ResetInfosSelectCount()
    {
        // Each cell resets its own material selections.
        int cellsCount = m_cells.Count;
        for (int i = 0; i < cellsCount; i++)
        {
            EditDeckExAwakeEquipCell targetCell = (EditDeckExAwakeEquipCell)m_cells[i];
            targetCell.ResetInfosSelectCount();
        }
    }


    private void ResetInfosSelectCount(List<EditCardInfo> editCardInfos)
    {
        // Zeroes the count and clears selection on every listed card; an empty list does nothing.
        int editCardInfosCount = editCardInfos.Count;
        EditCardInfo currnetEditCardInfo;
        for (int i = 0; i < editCardInfosCount; i++)
        {
            currnetEditCardInfo = editCardInfos[i];
            currnetEditCardInfo.selectCount = 0;
            currnetEditCardInfo.IsSelected = false;
        }
    }

    public override EditCardInfo[] GetSelectdMaterialBoxCardsInfo()
    {
        List<EditCardInfo> removeAwakeCardInfo;
        List<EditCardInfo> addAwakeCardInfo;
        // Both lists come from the cells' rollback data.
        GetRemovedAndAddedAwakeCardInfo(out removeAwakeCardInfo, out addAwakeCardInfo);
        ResetInfosSelectCount(removeAwakeCardInfo);
        ResetInfosSelectCount(addAwakeCardInfo);

        // Runs after both resets, so the decrement is the last change to the removed cards'
        // counts; only the added cards are returned.
        SubtractSelectCount(ref removeAwakeCardInfo);
        return addAwakeCardInfo.ToArray();
    }

    /// <summary>
    /// 外された覚醒カードごとに、インベントリ上の同じカードの選択数をデクリメントし選択状態を解除します。
    /// インベントリに見つからない場合は外されたカード自体を対象にします。
    /// </summary>
    /// <param name="removedAwakeCardInfo"></param>
    private void SubtractSelectCount(ref List<EditCardInfo> removedAwakeCardInfo)
    {
        if (removedAwakeCardInfo == null)
        {
            return;
        }
        int removedAwakeCardInfoCount = removedAwakeCardInfo.Count;
        for (int i = 0; i < removedAwakeCardInfoCount; i++)
        {
            EditCardInfo removedAwakeCard = removedAwakeCardInfo[i];
            if (removedAwakeCard != null)
            {
                EditCardInfo subtractTargetCardInfo = EditCardManager.GetInstance().SearchCardInfoByID(0, removedAwakeCard.cardID);
                if (subtractTargetCardInfo == null)
                {
                    subtractTargetCardInfo = removedAwakeCard;
                }
                // Every removed entry lowers the count by one, so a card listed twice is lowered
                // by two.
                subtractTargetCardInfo.selectCount--;
                subtractTargetCardInfo.IsSelected = false;
            }
        }
    }

    private void GetRemovedAndAddedAwakeCardInfo(out List<EditCardInfo> removedAwakeCardInfo, out List<EditCardInfo> addedAwakeCardInfo)
    {
        // Both lists are created fresh, so callers get empty lists rather than null when no cell
        // has rollback data.
        addedAwakeCardInfo = new List<EditCardInfo>();
        removedAwakeCardInfo = new List<EditCardInfo>();
        foreach (EditDeckCellBase cell in m_cells)
        {
            if (cell.IsEmpty)
            {
                continue;
            }

            if (cell.CurrentInfo == null)
            {
                continue;
            }


            // Cells without rollback lists, or with empty ones, add nothing.
            List<EditCardInfo> rollBackAddedAwakeCardList = ((EditDeckExAwakeEquipCell)cell).GetRollBackAddedAwakeCardList();
            if (rollBackAddedAwakeCardList != null && rollBackAddedAwakeCardList.Count > 0)
            {
                addedAwakeCardInfo.AddRange(rollBackAddedAwakeCardList);
            }

            List<EditCardInfo> rollBackRemovedAwakeCardList = ((EditDeckExAwakeEquipCell)cell).GetRollBackRemovedAwakeCardList();
            if (rollBackRemovedAwakeCardList != null && rollBackRemovedAwakeCardList.Count > 0)
            {
                removedAwakeCardInfo.AddRange(rollBackRemovedAwakeCardList);
            }

        }

    }

    public override void Rollback(System.Action<EditDeckContainerBase> onComplete = null)
    {
        List<EditCardInfo> removeAwakeCardInfo;
        List<EditCardInfo> addAwakeCardInfo;
        // Selection counts of the added and removed awake cards are zeroed before the base
        // rollback runs.
        GetRemovedAndAddedAwakeCardInfo(out removeAwakeCardInfo, out addAwakeCardInfo);

        ResetInfosSelectCount(removeAwakeCardInfo);
        ResetInfosSelectCount(addAwakeCardInfo);

        base.Rollback(onComplete);
    }

    public override bool IsConnecting()
    {
        // True from sending the equip request until the multi-deck reload callback.
        return m_isConnecting;
    }

    public void DetachExAwakeInfo(EditCardInfo cellCurrentInfo, int exAwakeCardId)
    {
        // Nothing is done when EditCardManager is not valid.
        if (!EditCardManager.IsValid())
        {
            return;
        }
        // Index of exAwakeCardId among the card's attached exceed-awake skills; a negative index
        // means it is not attached and nothing is removed.
        int hasAwakeIndex = EditCardManager.GetInstance().GetCheckHasAwakeIndex(exAwakeCardId, cellCurrentInfo.exceedAwakeSkills);

        if (hasAwakeIndex < 0)
        {
            return;
        }

        int cellsCount = m_cells.Count;
        for (int i = 0; i < cellsCount; i++)
        {
            // Cells are matched by reference to the same EditCardInfo, and only the first match is
            // changed.
            if (m_cells[i].CurrentInfo == cellCurrentInfo)
            {
                EditDeckExAwakeEquipCell targetCell = ((EditDeckExAwakeEquipCell)m_cells[i]);
                targetCell.RemoveExAwakeByIndex(hasAwakeIndex);
                targetCell.ExAwakeBallDoLeftJustifiy();
                return;
            }
        }
    }

    public EditCardInfo[] GetEditedExceedAwakeSkillEquipCardInfo(EditCardInfo[] infos, int skillCardId)
    {
        // One entry per filled cell whose own lookup returns non-null; an empty array when no cell
        // matches.
        List<EditCardInfo> resultEditCardInfo = new List<EditCardInfo>();
        int cellCount = m_cells.Count;
        for (int i = 0; i < cellCount; i++)
        {
            EditDeckExAwakeEquipCell cell = ((EditDeckExAwakeEquipCell)m_cells[i]);
            if (cell.IsEmpty)
            {
                continue;
            }
            EditCardInfo candidate = cell.GetEditedExceedAwakeSkillEquipCardInfo(infos, skillCardId);
            if (candidate != null)
            {
                resultEditCardInfo.Add(candidate);
            }
        }
        return resultEditCardInfo.ToArray();
    }

    public void RefreshSubmitButtonAndIsEdit()
    {
        RequestData rd;
        // Clears the edit flag only when nothing is left to send; it never sets it, so an edit
        // with pending changes keeps its current flag.
        if (!GetRequestDataAndCheckCreate(out rd))
        {
            m_isEdit = false;
            m_editDeckWindowScript.RefreshInventoryAndSubmitBtn();
            SetRequireMoneyText();
        }
    }

    /// <summary>
    /// Payload built by GetRequestDataAndCheckCreate; deckNum is one-based and the list starts
    /// empty.
    /// </summary>
    public class RequestData
    {
        public int deckNum;
        public List<EquipInfo> equipInfoList = new List<EquipInfo>();
    }

    /// <summary>
    /// One entry per card-holding cell; the lists start empty and are then replaced by the cell
    /// methods' results.
    /// </summary>
    public class EquipInfo
    {
        public long baseUserCardId;
        /// <summary>
        /// Count of skills attached before the edit, 0 when there were none.
        /// </summary>
        public int beforeEquippedCount;
        public List<DetachData> detachList = new List<DetachData>();
        public List<MaterialBoxData> materialBoxDataList = new List<MaterialBoxData>();
        public List<int> afterEquippedAwakeSkillIdlist = new List<int>();
    }

    /// <summary>
    /// One skill to take off: its skill ID and the slot index it occupied.
    /// </summary>
    public class DetachData
    {
        public int awakeSkillId;
        public int awakeSlotIndex;
    }

    public class MaterialBoxData
    {
        public int materialBoxCardId;
        public int materialBoxCardCount;
        public int materialBoxCardHoldCount;
    }
}
