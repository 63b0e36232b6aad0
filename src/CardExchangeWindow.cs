/*
 * Keeps a fixed list of exchange cells that the player fills with cards to offer for exchange.
 * OnReceive puts an incoming card in the first free cell once its image has loaded and marks it
 * selected. For the first card only, it also saves the inventory page and filters the inventory
 * for that card. OnRemove undoes both, restoring the unfiltered inventory and the saved page when
 * the last card leaves. Refresh redraws the submit and target buttons from how many cells are
 * filled. An optional lock collider blocks receive, remove, submit, back and target actions while
 * it is active, and every Refresh clears it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CardExchangeWindow : EditCardWindowBase {
	private const string TARGET_BUTTON_NAME_ON = "btn_itiran_bg";
	private const string TARGET_BUTTON_NAME_OFF = "btn_itiran_off_bg";

	/// <summary>
	/// Given by the caller of Initialize: onBack runs when the window is left, and helpUrl is
	/// appended to the network host to open the help page.
	/// </summary>
	public class SetupData {
		public Action onBack;
        public bool isShowHelpButton;
        public string helpUrl;
	}
	private SetupData m_setupData;

	[SerializeField]
	private List<CardExchangeCell> m_cells;

	[SerializeField]
	private GameObject m_helpButton;

	[SerializeField]
	private EX2D_Button m_exchangeTargetButton;
	[SerializeField]
	private GameObject m_targetEnableCardObj;
	[SerializeField]
	private GameObject m_targetDisableCardObj;

    [SerializeField]
    private GameObject m_lockColliderObj;

	private bool m_backupInventrySortButtonActive;
	private int m_backupPageNum = 0;

	/// <summary>
	/// Saves the inventory sort button state so OnBack can restore it, then hides that button while
	/// the window is open. Cells get their index in list order.
	/// </summary>
	public void Initialize(SetupData setupData) {
		m_setupData = setupData;

		SetupCommonUI();

		if(m_inventory != null) {
			m_backupInventrySortButtonActive = m_inventory.GetSortButtonActive();
			m_inventory.SetSortButtonActive(false);
		}

		for(int i = 0, j = m_cells.Count; i < j; ++i) {
			m_cells[i].Entry(this);
			m_cells[i].InitializeAsEmpty();
			m_cells[i].Index = i;
		}

        if (m_setupData.isShowHelpButton) {
            m_helpButton.SetActive(true);
        }
        else {
            m_helpButton.SetActive(false);
        }

        if (m_lockColliderObj != null) {
            m_lockColliderObj.SetActive(false);
        }

		Refresh();
	}

    public void Lock() {
        if (m_lockColliderObj != null) {
            m_lockColliderObj.SetActive(true);
        }
    }

    public void Unlock() {
        if (m_lockColliderObj != null) {
            m_lockColliderObj.SetActive(false);

        }
    }

    /// <summary>
    /// With no lock collider assigned, the window is never locked.
    /// </summary>
    public bool Islock() {
        bool isLock = false;
        if (m_lockColliderObj != null) {
            isLock = m_lockColliderObj.activeSelf;
        }

        return isLock;
    }

	/// <summary>
	/// Example with three cells and one filled: CanExchange is false, so the disabled card object
	/// shows. IsEmpty is also false, so the target button gets the ON sprite.
	/// </summary>
	public void Refresh() {
		bool canExchange = CanExchange();

		RefreshSubmitBtn(EditCardCommonUI.SubmitType.EXCHANGE, canExchange);
		m_inventory.Refresh(false);

        m_commonUI.SubmitButton.ButtonEnable = true;

        Unlock();

		m_targetEnableCardObj.SetActive(canExchange);
		m_targetDisableCardObj.SetActive(!canExchange);
		string targetButtonTexName = TARGET_BUTTON_NAME_OFF;
		if(!IsEmpty()) {
			targetButtonTexName = TARGET_BUTTON_NAME_ON; 
		}

		exSprite targetButtonSprite = m_exchangeTargetButton.GetComponent<exSprite>();
		if(targetButtonSprite != null) {
			SetSprite(targetButtonSprite, targetButtonTexName);
		}
	}

	private void SetSprite(exSprite sprite, string texName) {
		sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(texName), false);
		sprite.Commit();
	}

	/// <summary>
	/// The checks run in this order: lock, free cell, ex awake slot, favorite. A true result means
	/// the request was accepted, and the cell is filled later in the image callback.
	/// </summary>
	public bool OnReceive(EditCardInfo info) {
        if (Islock()) {
            return false;
        }

		CardExchangeCell cell = FindEmpty();
        if(cell == null) {
			return false;
		}

        if(this.HasExAwakeSlot(info)) {
            this.ShowErrorDialog_HasSetExAwakeSlot();
            return false;
        }

        if (info.IsFavorite()) {
            this.ShowErrorDialog_HasSetFavarite();
            return false;
        }

		EL_Singleton<EditCardManager>.GetInstance().RequestImageMiddle(new EditCardInfo[] {info}, () => {
			// Read before cell.Initialize, so true means this card is the first one placed.
			bool isPlaceholder = IsEmpty();
			cell.Initialize(info);
            info.IsSelected = true;
            info.IsSettableFavorite = false;

			if(isPlaceholder) {
				// Saved so OnRemove can go back to this page once the last card is removed.
				m_backupPageNum = m_inventory.Page;
				EL_Singleton<EditCardManager>.GetInstance().CardExchangeFilter(info);
				m_inventory.SetFirstPage(true, true);
				PlayTargetButtonAnimation();
			}

			Refresh();

			EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);
		});

		return true;
	}

	public CardExchangeCell FindEmpty() {
		for(int i = 0, j = m_cells.Count; i < j; ++i) {
			if(m_cells[i].IsEmpty) {
				return m_cells[i];
			}
		}
		return null;
	}

	public bool IsEmpty() {
		for(int i = 0, j = m_cells.Count; i < j; ++i) {
			if(!m_cells[i].IsEmpty) {
				return false;
			}
		}
		return true;
	}

	public void OnRemove(CardExchangeCell cell) {
        if (Islock()) {
            return;
        }

		EditCardManager manager = EL_Singleton<EditCardManager>.I;
		// 変化前のページでRemoveに備えて取得しておく
		InventoryCardCell inventoryCell = m_inventory.SearchCell(cell.CurrentInfo);
        // Both the card in the cell and the manager's copy with the same id are unmarked, so
        // inventory and manager agree the card is free again.
        cell.CurrentInfo.IsSelected = false;
        cell.CurrentInfo.IsSettableFavorite = true;
		EditCardInfo publicCardStatus = manager.SearchCardInfoByID(cell.CurrentInfo.id);
		publicCardStatus.IsSelected = false;
        publicCardStatus.IsSettableFavorite = true;

        if (inventoryCell != null) {
			inventoryCell.Initialize(cell.CurrentInfo, false);
		}

		cell.InitializeAsEmpty();
		bool IsPlaceholder = IsEmpty();
		if(IsPlaceholder) {
			manager.ResetCardExchangeFilter();
			m_inventory.JumpToPage(m_backupPageNum, true, false);
			// Cards still in cells are passed as ids that must not be released while images near
			// the restored page reload.
			var noReleaseCardIds = manager.GetNoReleaseCardIds();
			manager.RequestImageSmallNearCurrentInventoryPage(() => {}, true, noReleaseCardIds);
		}

		Refresh();

		manager.PlaySound(EditCardManager.SE.CARD_REMOVE);
	}

	/// <summary>
	/// True only when every cell is filled; a list with no cells also gives true.
	/// </summary>
	private bool CanExchange() {
		bool bCanExchange = true;
		for(int i = 0, j = m_cells.Count; i < j; ++i) {
			if(m_cells[i].IsEmpty) {
				bCanExchange = false;
				break;
			}
		}
		return bCanExchange;
	}

	/// <summary>
	/// Collects cardID, not id, from each filled cell.
	/// </summary>
	public int[] GetNoReleaseCardIds() {
			List<int> cardIds = new List<int>();
		for(int i=0, j = m_cells.Count; i < j; ++i) {
            if (m_cells[i] != null && !m_cells[i].IsEmpty) {
                cardIds.Add(m_cells[i].CurrentInfo.cardID);
			}
		}

		return cardIds.ToArray();
	}

	/// <summary>
	/// Submit and the target button both send the filled cards to RequestExchangeDialog. Submit
	/// passes true and needs every cell filled; the target button passes false and needs at least
	/// one.
	/// </summary>
	protected override void OnSubmit() {
		if(!CanExchange()) {
			return;
		}

        if (Islock()) {
            return;
        }

		EditCardInfo[] infos = m_cells.Where(c => !c.IsEmpty).Select(c => c.CurrentInfo).ToArray();
		EL_Singleton<CardExchangeScene>.GetInstance().RequestExchangeDialog(infos, true);
	}

    /// <summary>
    /// Matches on id, so every cell holding that card is refreshed with the new info.
    /// </summary>
    public void UpdateCellsInfo(EditCardInfo cardInfo) {
        for (int i = 0; i < m_cells.Count; i++) {
            CardExchangeCell targetCell = m_cells[i];
            if (targetCell.CurrentInfo != null && targetCell.CurrentInfo.id == cardInfo.id) {
                targetCell.Initialize(cardInfo);
            }
        }
    }

    private void ShowErrorDialog_HasSetExAwakeSlot() {
		string title = GameString.GetString("CARD_EXCHANGE_TITLE");
		string description = GameString.GetString("CARD_EXCHANGE_ERROR_EX_AWAKE_SET_TO_SLOT");
		ShowDialog(title, description);
	}

    private void ShowErrorDialog_HasSetFavarite() {
		string title = GameString.GetString("CARD_EXCHANGE_TITLE");
		string description = GameString.GetString("CARD_EXCHANGE_ERROR_SET_FAVORITE");
		ShowDialog(title, description);
	}

	/// <summary>
	/// Does nothing while a network request is in progress or the window is locked.
	/// </summary>
	protected override void OnBack() {
        if (NetworkRequestManager.GetInstance().isConnecting()) {
            return;
        }

        if (Islock()) {
            return;
        }

		m_inventory.ResetCurrentPage();
		m_inventory.SetSortButtonActive(m_backupInventrySortButtonActive);
		m_setupData.onBack();
	}

	private void OnPressedHelpButton(EX2D_Button button) {
		if (NetworkRequestManager.GetInstance().isConnecting()) {
			return;
		}

		GameObject notification = GameObject.Instantiate(Resources.Load("Prefabs/System/Notification")) as GameObject;
		EL_Singleton<NotificationManager>.GetInstance().Open((AbstractNetworkAction.HOST + m_setupData.helpUrl), string.Empty);
	}

	private void OnPressedTargetButton(EX2D_Button button) {
		if (NetworkRequestManager.GetInstance().isConnecting()) {
			return;
		}

        if (Islock()) {
            return;
        }

		if(IsEmpty()) {
			return;
		}

		EditCardInfo[] infos = m_cells.Where(c => !c.IsEmpty).Select(c => c.CurrentInfo).ToArray();
		EL_Singleton<CardExchangeScene>.GetInstance().RequestExchangeDialog(infos, false);
	}

	public List<EditCardInfo> GetSettingCardInfoList() {
		List<EditCardInfo> list = new List<EditCardInfo>();
		for(int i=0, j = m_cells.Count; i < j; ++i) {
			if(m_cells[i] != null && !m_cells[i].IsEmpty) {
				list.Add(m_cells[i].CurrentInfo);
			}
		}

		return list;
	}

	/// <summary>
	/// Stopping existing tweens first keeps repeated calls from stacking. The button grows to 1.3
	/// over 0.2 seconds, then the completion callback, sent to this window's object, shrinks it
	/// back to 1.0 over another 0.2 seconds.
	/// </summary>
	private void PlayTargetButtonAnimation() {
		if(m_exchangeTargetButton == null) {
			return;
		}

		iTween.Stop(m_exchangeTargetButton.gameObject);

		iTween.ScaleTo(
			m_exchangeTargetButton.gameObject,
			iTween.Hash(
				"x", 1.3f, "y", 1.3f, "islocal", true,
				"time", 0.2f,
				"easetype", iTween.EaseType.easeInOutQuad,
				"oncomplete", "OnCompletePlayTargetButtonAnimation",
				"oncompletetarget", base.gameObject));
	}

	private void OnCompletePlayTargetButtonAnimation() {
		if(m_exchangeTargetButton == null) {
			return;
		}

		iTween.ScaleTo(
			m_exchangeTargetButton.gameObject,
			iTween.Hash(
				"x", 1.0f, "y", 1.0f, "islocal", true,
				"time", 0.2f,
				"easetype", iTween.EaseType.easeInOutQuad));
	}
}
