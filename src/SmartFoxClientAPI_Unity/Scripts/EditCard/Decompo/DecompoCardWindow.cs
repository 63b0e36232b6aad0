/*
 * Shows the decompose window: one base cell holds the chosen card and a fixed list of cells shows
 * what it breaks into. Dropping a card (OnReceive) blocks touch and asks DecompoCardScene for
 * destinations. OnCompleteDecompoDst then fills the base cell, the destination cells and the
 * random cells, and unblocks touch. Submitting checks CanDecompo, asks for confirmation and
 * decomposes through the scene. Completion empties every cell and opens a dialog with the returned
 * cards and the stored web URL and title.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class DecompoCardWindow : EditCardWindowBase
{
	/*=========================================================================*/
	/* システムメソッド
	/*=========================================================================*/
	#region
	[SerializeField] private DecompoCardCell m_baseCell = null;
	/// <summary>
	/// The cell count caps how many destinations show; extra entries are dropped by
	/// InitializeDecompoCell.
	/// </summary>
	[SerializeField] private List<DecompoEquipCardCell> m_cells = null;

	[SerializeField] private EffectableLabel m_moneyLabel = null;
	[SerializeField] private EffectableLabel m_decompoMoneyLabel = null;

	/// <summary>
	/// Shown only while the base cell is empty.
	/// </summary>
	[SerializeField] private MaterialFieldCover m_materialFieldCover = null;
	#endregion

    private Action m_onBack;

    /// <summary>
    /// Set by the scene after a decompose, passed to the completion dialog, then cleared.
    /// </summary>
    private string m_webViewUrl = string.Empty;
    private string m_webViewTitle = string.Empty;

	/*=========================================================================*/
	/* パブリックメソッド
	/*=========================================================================*/
	#region
	public void Initialize(Action onBack)
	{
        // Stored and run by OnBack; the scene passes its Exit here.
        m_onBack = onBack;

		SetupCommonUI();

		// Each cell is registered with this window before being emptied, and Refresh runs last so
		// the first labels and buttons match the empty cells.
		m_baseCell.Entry(this);
		m_baseCell.InitializeAsEmpty();

		for(int i = 0;i < m_cells.Count;++i)
		{
			DecompoEquipCardCell cell = m_cells[i];

			cell.Entry(this);
			cell.InitializeAsEmpty();
		}

		Refresh();
	}

	public void Refresh()
	{
		// The cover is active exactly when the base cell is empty.
		m_materialFieldCover.gameObject.SetActive(m_baseCell.IsEmpty);

		// The submit state comes from CanDecompo: a base card, at least one destination and enough
		// money.
		RefreshSubmitBtn(EditCardCommonUI.SubmitType.DECOMPO, CanDecompo(), WarehouseScene.Warehouse.DECK, null);

		m_inventory.Refresh(false);

		// 持ち金
		m_moneyLabel.SetText(GetMoneyText(), EffectableLabel.Effect.NONE);

		// 素材にチェックしているカードの合計分解金額
		m_decompoMoneyLabel.SetText(GetDecompoTotalMoneyText(), 
                                    DecompoCardScene.GetInstance().IsPayableDecompoMoneyCost(m_baseCell.CurrentInfo) ?
                                    EffectableLabel.Effect.NONE : EffectableLabel.Effect.FLASH2);

		// This sets ButtonEnable true whatever CanDecompo returned; OnSubmit checks CanDecompo
		// again before acting.
		m_commonUI.SubmitButton.ButtonEnable = true;
	}

    /// <summary>
    /// Resets only the cells that hold something; empty ones are left untouched.
    /// </summary>
    public void ClearDecomposedItems()
    {
        foreach(DecompoEquipCardCell cell in m_cells)
        {
            if(cell.IsEmpty)
            {
                continue;
            }
            cell.InitializeAsEmpty();
        }
    }

    /// <summary>
    /// Collects the cardID of each filled destination cell. Returns null, not an empty array, when
    /// none are filled; for example cells holding card 12 and card 40 give [12, 40].
    /// </summary>
    public int[] GetNoReleaseCardIds()
    {
        // 素材カードリストのcardIdがデッキ内だったらダメなので

        List<int> noReleaseCardIds = new List<int>();

        foreach (DecompoEquipCardCell cell in m_cells)
        {
            if (cell.IsEmpty)
            {
                continue;
            }
            if (cell.CurrentInfo != null)
            {
                noReleaseCardIds.Add(cell.CurrentInfo.cardID);
            }
        }
        if(noReleaseCardIds.Count > 0){
            return noReleaseCardIds.ToArray();
        }

        return null;
    }

	private void StopTranslation()
	{
		foreach(DecompoEquipCardCell cell in m_cells)
		{
			cell.StopTranslation();
		}
	}
	#endregion

	/*=========================================================================*/
	/* プライベートメソッド
	/*=========================================================================*/
	#region
	private bool CanDecompo()
	{
		// All three checks must pass: base card set, at least one destination cell filled, and the
		// cost affordable.
		if(m_baseCell.IsEmpty)
		{
			return false;
		}

		if(m_cells.All(c => c.IsEmpty))
		{
			return false;
		}

		bool payableDecompoMoneyCost = DecompoCardScene.GetInstance().IsPayableDecompoMoneyCost(m_baseCell.CurrentInfo);
		if(!payableDecompoMoneyCost)
		{
			return false;
		}

		return true;
	}

	private string GetMoneyText()
	{
		// "#,0" adds group separators, for example 1234567 becomes "1,234,567" with the current
		// culture's separator.
		return PlayersStatus.GetInstance().Money.ToString("#,0");
	}

	private string GetDecompoTotalMoneyText()
	{
		return string.Format("{0}{1}", GameString.GetString("CARD_VALUE_TOTAL"), GetDecomposeMoney().ToString("#,0"));
	}

	/// <summary>
	/// Only the base card's DecomposeMoney counts toward the total; an empty base cell gives 0.
	/// </summary>
	private int GetDecomposeMoney()
	{
        if(m_baseCell.IsEmpty)
        {
            return 0;
        }
        return m_baseCell.CurrentInfo.DecomposeMoney;
	}

	/// <summary>
	/// Rejects cards with no decompose destination or with an ex-awake slot, showing a dialog and
	/// returning false. Otherwise it releases any previous base card, marks the new one selected
	/// and requests its destinations.
	/// </summary>
	public bool OnReceive(EditCardInfo info)
	{
		if(!info.HasDecomposeDstItem()){
			ShowCantDecomposeCardErrorDialog();

			return false;
		}

        if (HasExAwakeSlot(info))
        {
            ShowErrorDialog_ExAwakeAttachedToCard();
            return false;
        }

        // 分解先のカードが変更された場合は、過去の分解カードをクリアする
        ClearDecomposedItems();

        if(!m_baseCell.IsEmpty)
        {
            // The previously placed card is released: deselected and made favoritable again.
            m_baseCell.CurrentInfo.IsSelected = false;
            m_baseCell.CurrentInfo.IsSettableFavorite = true;
        }

        // Touch stays blocked until OnCompleteDecompoDst fills the cells and unblocks it.
        BlockTouch(true);

		info.IsSelected = true;
        info.IsSettableFavorite = false;

		DecompoCardScene.GetInstance().RequestDecomposeDestination(info, OnCompleteDecompoDst);
		
		EditCardManager.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);

		// True means the card was accepted; the base cell is filled later, when the destinations
		// arrive.
		return true;
	}

	/// <summary>
	/// Releases the card's selection flags before emptying the cell, because CurrentInfo is read
	/// first.
	/// </summary>
	public void OnRemove(DecompoCardCell cell)
	{
		cell.CurrentInfo.IsSelected = false;
		cell.CurrentInfo.IsSettableFavorite = true;
		cell.InitializeAsEmpty();

        // 分解先のカードを取り消したので、過去の分解カードをクリアする
        ClearDecomposedItems();

        Refresh();
		
		EditCardManager.GetInstance().PlaySound(EditCardManager.SE.CARD_REMOVE);
	}

	protected override void OnSubmit()
	{
		if(!CanDecompo())
		{
			return;
		}

        // The decompose is sent only when the confirm dialog closes with RESULT_OK.
        ConfirmDialog(( result ) =>
        {
            if ( result == DialogManager.RESULT_OK ) 
            {
                BlockTouch(true);

                RequestDecompo(m_baseCell.CurrentInfo);
            }
        });
    }

	protected override void OnBack()
	{
        m_onBack.Invoke();
	}

    private void RequestDecompo(EditCardInfo baseInfo)
    {
        BlockTouch(true);

        // OnCompleteDecompo runs only after the scene has refreshed player status.
        DecompoCardScene.GetInstance().RequestDecompo(baseInfo, OnCompleteDecompo);
    }
    
	/// <summary>
	/// Empties every cell before Refresh, so the submit state and labels show no base card.
	/// </summary>
	private void OnCompleteDecompo(List<UserDeckData> decomposedUserDeckData)
	{
		m_baseCell.InitializeAsEmpty();

        foreach(DecompoEquipCardCell cell in m_cells)
        {
            cell.InitializeAsEmpty();
        }

		SoundManager.I.PlaySE(SoundManager.SE.Recovery);
		Refresh ();

		// コンプリートダイアログ表示
		ShowCompleteDecompoDialog(decomposedUserDeckData);
	}

    /// <summary>
    /// Any current base card is emptied and replaced. createIdx carries over from the destination
    /// cards to the random ones.
    /// </summary>
    private void OnCompleteDecompoDst(EditCardInfo baseInfo,
                                     EditCardInfo[] equipCardInfos, EditCardInfo[] randomCardInfos)
    {
        if(!m_baseCell.IsEmpty)
        {
            m_baseCell.InitializeAsEmpty();
        }

        m_baseCell.Initialize(baseInfo);

        // Example: 4 cells, 3 destinations and 2 randoms fill cells 0 to 2 with destinations and
        // cell 3 with one random; the second random is dropped.
        int createIdx = 0;
        InitializeDecompoCell(equipCardInfos, ref createIdx);
        InitializeDecompoCell(randomCardInfos, ref createIdx, true);

        Refresh();
        BlockTouch(false);
    }

    /// <summary>
    /// Null entries are skipped without using a cell; the loop stops once createIdx reaches the
    /// cell count.
    /// </summary>
    private void InitializeDecompoCell(EditCardInfo[] cardInfos, ref int createIdx, bool isRandom = false)
    {
        if (cardInfos == null || cardInfos.Length <= 0)
        {
            return;
        }

        int cellMax = m_cells.Count;
        for (int i = 0, max = cardInfos.Length; i < max; ++i)
        {
            if(cardInfos[i] == null)
            {
                continue;
            }

            if(createIdx >= cellMax)
            {
                break;
            }
            m_cells[createIdx].Initialize(cardInfos[i], isRandom);
            ++createIdx;
        }
    }

    private void ConfirmDialog(Action<int> onCloseComplete)
    {
        string titleText = GameString.GetString("CARD_DECOMPO_DIALOG_TITLE");
        string bodyText = GameString.GetString("CARD_DECOMPO_DIALOG_CONFIRM_BODY");

        // The dialog prefab must exist before DialogManager.GetInstance is used to configure it.
        GameObject.Instantiate(Resources.Load("Prefabs/System/Dialog"));
        DialogManager instance = DialogManager.GetInstance();

        instance.SetDialogInfo(DialogManager.TYPE_YESNO, titleText, bodyText);
            instance.SetAutoDestroy(true);
        instance.SetOnCloseCompleteDelegate(onCloseComplete);
    }

	private void ShowCantDecomposeCardErrorDialog()
	{
		string titleText = GameString.GetString("CARD_DECOMPO_DIALOG_TITLE");
		string bodyText = GameString.GetString("CARD_DECOMPO_DIALOG_NO_DECOMPOSED_BODY");

		ShowDialog(titleText, bodyText);
	}

    private void ShowErrorDialog_ExAwakeAttachedToCard()
    {
        string titleText = GameString.GetString("CARD_DECOMPO_DIALOG_TITLE");
        string bodyText = GameString.GetString("CARD_SELL_ERROR_EX_AWAKE_SET_TO_SLOT");

        ShowDialog(titleText, bodyText);
    }

	/// <summary>
	/// Touch is unblocked first. If the dialog prefab or its component fails to load, the web URL
	/// and title are kept.
	/// </summary>
	private void ShowCompleteDecompoDialog(List<UserDeckData> decomposedUserDeckDataList)
	{
        BlockTouch(false);
		string titleText = GameString.GetString("CARD_DECOMPO_DIALOG_TITLE");
		string bodyText = GameString.GetString("CARD_DECOMPO");

        GameObject obj = Instantiate(Resources.Load("Prefabs/EditCard/Decompo/DecompoCompleteDialog")) as GameObject;
        if(obj != null)
        {
		    DecompoCompleteDialog completeDialog = obj.GetComponent<DecompoCompleteDialog>();

            if(completeDialog != null)
            {
                completeDialog.SetUserDeckData(decomposedUserDeckDataList);
		        completeDialog.Initialize(titleText, bodyText, m_webViewUrl, m_webViewTitle);
                // Cleared once handed to the dialog so the next decompose shows only the URL and
                // title set for it.
                ClearWebViewInfo();
            }
        }
	}

    /// <summary>
    /// Refreshes the base cell only when it holds a card with the same id; the destination cells
    /// are not changed.
    /// </summary>
    public void UpdateCellsInfo(EditCardInfo cardInfo)
    {
        if (!m_baseCell.IsEmpty && m_baseCell.CurrentInfo.id == cardInfo.id)
        {
            m_baseCell.Initialize(cardInfo);
        }
    }

    public void SetWebUrlAndTitle(string url, string title)
    {
        m_webViewUrl = url;
        m_webViewTitle = title;
    }

    public void ClearWebViewInfo()
    {
        m_webViewUrl = string.Empty;
        m_webViewTitle = string.Empty;
    }
	#endregion
}
