/*
 * Shows one evolution material card, or an empty slot, and shows an evolution hint dialog when the
 * card is released. Cards dropped on the cell are passed to the window given to Entry. The icon
 * set is built on first use and reused, and covers are recomputed after each content change. A
 * hint comes from the manager's cache when present; otherwise a network request fetches it, and
 * the reply is shown and then cached. A static flag shared by all cells stops a second hint dialog
 * from opening while one is open.
 */
using System.Collections;
using UnityEngine;

public class EvolMaterialCell : CardCellBase
{
	/// <summary>
	/// Shared across every cell; set when a dialog opens and cleared when it finishes closing or
	/// when the hint request fails.
	/// </summary>
	private static bool m_EvolHintDialogOpened;

	private EditCardIconSet m_iconSet;

	private EvolCardWindow m_window;

	public MaterialCardInfo MaterialInfo { get; private set; }

	public bool IsEmpty
	{
		get
		{
			return this.MaterialInfo == null;
		}
	}

	/// <summary>
	/// Must run before any drop reaches TryReceive, which calls into m_window.
	/// </summary>
	public void Entry(EvolCardWindow window)
	{
		this.m_window = window;
	}

	public void Initialize(MaterialCardInfo info)
	{
		this.MaterialInfo = info;
		// Created only once, so repeated Initialize calls reuse the same child object.
		if (this.m_iconSet == null)
		{
			this.m_iconSet = base.CreateIconSetS(new Vector3(0f, 0f, -1f), 1f);
			this.m_iconSet.transform.parent = base.transform;
			this.m_iconSet.transform.localScale = Vector3.one;
		}
		this.m_iconSet.InitializeAsMaterial(this.MaterialInfo);
		this.m_iconSet.gameObject.SetActive(true);
		this.RefreshCover();
	}

	public void InitializeAsEmpty()
	{
		this.MaterialInfo = null;
		// An emptied cell keeps its icon set hidden, so a later Initialize can show it again.
		if (this.m_iconSet != null)
		{
			this.m_iconSet.gameObject.SetActive(false);
		}
		this.RefreshCover();
	}

	private void RefreshCover()
	{
		if (this.m_iconSet == null)
		{
			return;
		}
		// Cleared before the null check, so an emptied cell loses its old cover.
		this.m_iconSet.ClearCover();
		if (this.MaterialInfo == null)
		{
			return;
		}
		// Checked in priority order, one cover at most: an unowned card gets the none cover even
		// if it is in the deck or a favourite; for an owned card, the deck cover beats the
		// favourite cover; an owned card that is neither gets no cover.
		if (!this.MaterialInfo.Have)
		{
			this.m_iconSet.SetCover(EditCardIconSet.CoverType.CardList_Cover_EvolNone);
		}
		else if (this.MaterialInfo.IsInDeck)
		{
			this.m_iconSet.SetCover(EditCardIconSet.CoverType.CardList_CoverDeck);
		}
		else if (this.MaterialInfo.IsFavorite)
		{
			this.m_iconSet.SetCover(EditCardIconSet.CoverType.CardList_CoverDisable);
		}
	}

	public override bool TryReceive(EditCardInfo info)
	{
		return this.m_window.OnReceive(info);
	}

	protected override void OnPressRelease(Vector3 pos)
	{
		if (this.MaterialInfo == null)
		{
			return;
		}
		if (!EL_Singleton<PlayersStatus>.GetInstance().IsCardEvolHintEnabled())
		{
			return;
		}
		this.DisplayEvolveHint(this.MaterialInfo, EditCardManager.CardViewType.EVOL, null);
	}

	private void DisplayEvolveHint(MaterialCardInfo materialInfo, EditCardManager.CardViewType type, System.Action onClose = null)
	{
		if (materialInfo == null)
		{
			return;
		}
		EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.OK);
		EditCardManager instance = EL_Singleton<EditCardManager>.GetInstance();
		if (instance != null)
		{
			string evolveHintFromCache = instance.GetEvolveHintFromCache(materialInfo.ID);
			// A cached hint opens the dialog at once and skips the network request.
			if (evolveHintFromCache != null)
			{
				base.StartCoroutine(this.OpenCardEvolveHintDialog(evolveHintFromCache));
				return;
			}
		}
		NetworkRequestManager.GetInstance().RequestCardEvolveHint(materialInfo.ID, new CardEvolveHintAction.CardEvolveHintDelegate(this.OnReceiveCardEvolveHint), new CardEvolveHintAction.CardEvolveHintErrorDelegate(this.OnReceiveCardEvolveHintError));
	}

	private void OnReceiveCardEvolveHint(int targetCardId, string evolveHint)
	{
		base.StartCoroutine(this.OpenCardEvolveHintDialog(evolveHint));
		EditCardManager instance = EL_Singleton<EditCardManager>.GetInstance();
		if (instance != null)
		{
			// Keyed by the ID from the reply, so later presses on that card are served from the
			// cache.
			instance.PutEvolveHintIntoCache(targetCardId, evolveHint);
		}
	}

	private IEnumerator OpenCardEvolveHintDialog(string evolveHint)
	{
		// Leaves without opening while another cell's dialog is still open.
		if (EvolMaterialCell.m_EvolHintDialogOpened)
		{
			yield break;
		}
		EvolMaterialCell.m_EvolHintDialogOpened = true;
		GameObject dialogObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/EditCard/Evol/CardEvolHintDialog")) as GameObject;
		dialogObj.GetComponent<CardEvolHintDialog>().SetOnCloseCompleteDelegate(delegate
		{
			EvolMaterialCell.m_EvolHintDialogOpened = false;
		});
		dialogObj.GetComponent<CardEvolHintDialog>().Open(this.m_iconSet, GameString.GetString("CARD_EVOL_HINT_TITLE"), evolveHint);
		yield break;
	}

	private void OnReceiveCardEvolveHintError(int result)
	{
		EvolMaterialCell.m_EvolHintDialogOpened = false;
		DialogManager instance = EL_Singleton<DialogManager>.GetInstance();
		int type = 1;
		int result2 = result;
		instance.InvokeNetworkErrorDialog(type, result2, delegate(int r)
		{
		}, 0);
	}
}
