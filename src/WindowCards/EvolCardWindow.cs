/*
 * Runs a card-evolution screen: the player puts a base card into one cell, the scene downloads the
 * materials it needs into the material cells, and the window checks level, money, ex-awake slots
 * and material stock before a yes/no confirm sends the evolution request. Selection flags on card
 * infos act as shared state: placing a base marks it selected, and ClearMaterials and
 * ResetBaseCell release the materials and the base again. Touch is blocked while a download or
 * evolution request is pending and released by the matching callback. A separate bulk-evolve path
 * first fetches material data, then shows its own dialog before requesting.
 */
using System.Collections.Generic;
using UnityEngine;

public class EvolCardWindow : EditCardWindowBase
{
	[SerializeField]
	private EvolCardCell m_baseCell;

	[SerializeField]
	private EvolMaterialCell[] m_materialCells;

	[SerializeField]
	private EffectableLabel m_labelMoney;

	[SerializeField]
	private EffectableLabel m_labelMoneyRequire;

	[SerializeField]
	private MaterialFieldCover m_materialFieldCover;

	/// <summary>
	/// Holds the data from the last bulk-evolve material request. It is set to null before each
	/// request and set again only on success, so it stays null while a request is pending or after
	/// a failure.
	/// </summary>
	private CardBulkEvolveRequestMaterialData m_bulkEvolveMaterialData;

	/// <summary>
	/// Invoked by OnBack to leave the window; it is assigned only in Initialize, so Initialize has
	/// to run first.
	/// </summary>
	private System.Action m_onBack;

	public EvolCardCell BaseCell
	{
		get
		{
			return this.m_baseCell;
		}
	}

	public CardBulkEvolveRequestMaterialData bulkEvolveMaterialData
	{
		get
		{
			return this.m_bulkEvolveMaterialData;
		}
	}

	/// <summary>
	/// Registers this window with the base and material cells, empties them, and wires the
	/// bulk-evolve button on the common UI before the first Refresh.
	/// </summary>
	public void Initialize(System.Action onBack)
	{
		this.m_onBack = onBack;
		base.SetupCommonUI();
		this.m_commonUI.SetOnBulkEvolve(new System.Action(this.OnPressBulkEvolve));
		this.m_baseCell.Entry(this);
		this.m_baseCell.InitializeAsEmpty();
		EvolMaterialCell[] materialCells = this.m_materialCells;
		foreach (EvolMaterialCell evolMaterialCell in materialCells)
		{
			evolMaterialCell.Entry(this);
			evolMaterialCell.InitializeAsEmpty();
		}
		this.Refresh();
		// The tutorial talk is started with an empty completion callback, so nothing here waits on
		// it.
		EL_Singleton<EditCardTutorialManager>.GetInstance().TryTalkAboutEvol(delegate
		{
		});
		this.m_inventory.IsOpenMaterialBox(true);
	}

	/// <summary>
	/// Makes a card the new base. Old materials are cleared and the previous base is deselected,
	/// but the cells are filled only later by OnCompleteDownloadMaterial, and touch stays blocked
	/// until then. The method always returns true.
	/// </summary>
	public bool OnReceive(EditCardInfo info)
	{
		this.ClearMaterials();
		if (!this.m_baseCell.IsEmpty)
		{
			this.m_baseCell.CurrentInfo.IsSelected = false;
		}
		this.BlockTouch(true);
		info.IsSelected = true;
		EL_Singleton<EvolCardScene>.GetInstance().RequestMaterialCardInfoAndBaseMiddleImage(info, new System.Action<EditCardInfo, MaterialCardInfo[]>(this.OnCompleteDownloadMaterial));
		EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);
		// The infinite-evolution notice appears at once, while the material download is still
		// pending.
		if (info.isInfiniteEvoCard())
		{
			this.InfiniteEvoDialog();
		}
		return true;
	}

	/// <summary>
	/// Handles the finished material download. Infos go into cells by index, so infos beyond the
	/// cell count are dropped and cells beyond the info count are left empty by the earlier
	/// ClearMaterials. For example, 4 cells and 2 infos fill cells 0 and 1 only.
	/// </summary>
	private void OnCompleteDownloadMaterial(EditCardInfo baseInfo, MaterialCardInfo[] materialInfos)
	{
		if (!this.m_baseCell.IsEmpty)
		{
			this.m_baseCell.InitializeAsEmpty();
		}
		this.m_baseCell.Initialize(baseInfo);
		for (int i = 0; i < this.m_materialCells.Length; i++)
		{
			if (i >= materialInfos.Length)
			{
				continue;
			}
			this.m_materialCells[i].Initialize(materialInfos[i]);
		}
		this.Refresh();
		this.BlockTouch(false);
	}

	/// <summary>
	/// Only the base cell is handled here; any other cell passed in is ignored.
	/// </summary>
	public void OnRemove(EvolCardCell cell)
	{
		if (this.m_baseCell == cell)
		{
			this.ResetBaseCell();
			EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_REMOVE);
		}
	}

	/// <summary>
	/// Runs its checks in the same order as IsEvolable and shows one refusal dialog for the first
	/// check that fails. A card outside the material box is refused unless nowLv equals maxLv.
	/// </summary>
	protected override void OnSubmit()
	{
		if (this.BaseCell.IsEmpty)
		{
			return;
		}
		if (!this.BaseCell.CurrentInfo.isMaterialBoxCard && this.BaseCell.CurrentInfo.nowLv != this.BaseCell.CurrentInfo.maxLv)
		{
			this.RefuseDialog(EvolCardWindow.RefuseReason.NOT_MAX_LEVEL, new System.Action(this.OnRefuseEvol));
			return;
		}
		if (!EL_Singleton<EvolCardScene>.GetInstance().IsPayableEvolMoneyCost(this.BaseCell.CurrentInfo))
		{
			this.RefuseDialog(EvolCardWindow.RefuseReason.NO_MONEY, new System.Action(this.OnRefuseEvol));
			return;
		}
		if (this.IsMaterialCardHasExAwake())
		{
			this.RefuseDialog(EvolCardWindow.RefuseReason.MATERIAL_HAS_EXAWAKE, new System.Action(this.OnRefuseEvol));
			return;
		}
		if (!EL_Singleton<EvolCardScene>.GetInstance().HasAllMaterial(this.BaseCell.CurrentInfo))
		{
			this.RefuseDialog(EvolCardWindow.RefuseReason.NO_CARD, new System.Action(this.OnRefuseEvol));
			return;
		}
		// The confirm dialog uses the random-evolution body when evolCardRandomGroupId is above
		// zero. Only answer 1 sends the request, and touch then stays blocked until
		// OnStartAnimationEvol.
		this.ConfirmDialog(delegate(int r1)
		{
			if (r1 == 1)
			{
				this.BlockTouch(true);
				int irregularMaterialItemID = -1;
				EL_Singleton<EvolCardScene>.GetInstance().RequestEvol(this.BaseCell.CurrentInfo, irregularMaterialItemID, new System.Action(this.OnStartAnimationEvol), new System.Action(this.OnCompleteEvol));
			}
		}, this.BaseCell.CurrentInfo.evolCardRandomGroupId > 0);
	}

	/// <summary>
	/// GUI input is disabled until the response arrives. A result of zero or below is an error:
	/// answer 1 retries by calling this method again, and any other answer changes to the card main
	/// scene.
	/// </summary>
	private void OnPressBulkEvolve()
	{
		if (this.BaseCell.IsEmpty)
		{
			return;
		}
		this.m_bulkEvolveMaterialData = null;
		EL_Singleton<EX2D_GUIController>.I.enable = false;
		EL_Singleton<EditCardManager>.I.RequestBulkEvolveMaterial(this.BaseCell.CurrentInfo, delegate(int result, CardBulkEvolveRequestMaterialData data)
		{
			EL_Singleton<EX2D_GUIController>.I.enable = true;
			if (result <= 0)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int r)
				{
					if (r == 1)
					{
						this.OnPressBulkEvolve();
					}
					else
					{
						EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
					}
				}, 0);
			}
			else
			{
				this.CreateBulkEvolDialog(data);
			}
		});
	}

	/// <summary>
	/// Stores the data so the confirm callback and the bulkEvolveMaterialData property read the
	/// same object. Answer 1 requests the bulk evolve with the same start and complete callbacks as
	/// single evolution.
	/// </summary>
	private void CreateBulkEvolDialog(CardBulkEvolveRequestMaterialData data)
	{
		this.m_bulkEvolveMaterialData = data;
		EL_Singleton<EditCardManager>.I.CreateBulkEvolDialog(this.m_bulkEvolveMaterialData, EL_Singleton<EvolCardScene>.GetInstance().transform, delegate(int result2)
		{
			if (result2 == 1)
			{
				this.BlockTouch(true);
				EL_Singleton<EvolCardScene>.GetInstance().RequestBulkEvolve(this.BaseCell.CurrentInfo, this.m_bulkEvolveMaterialData, new System.Action(this.OnStartAnimationEvol), new System.Action(this.OnCompleteEvol));
			}
		});
	}

	private void OnRefuseEvol()
	{
	}

	/// <summary>
	/// Touch is released when the evolution animation starts, not when the evolution completes.
	/// </summary>
	private void OnStartAnimationEvol()
	{
		this.BlockTouch(false);
	}

	private void OnCompleteEvol()
	{
		this.ResetBaseCell();
	}

	/// <summary>
	/// Looks up the manager's record for the base card by id and cardID, first in the deck and then
	/// in the material box. That record becomes favourite-settable and deselected, and a
	/// material-box card also has its selectCount lowered by one. If neither lookup finds it, only
	/// the window is cleared.
	/// </summary>
	private void ResetBaseCell()
	{
		EditCardInfo editCardInfo = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfoByID(this.m_baseCell.CurrentInfo.id, this.m_baseCell.CurrentInfo.cardID);
		if (editCardInfo == null)
		{
			editCardInfo = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfoFromMaterialBox(this.m_baseCell.CurrentInfo.id, this.m_baseCell.CurrentInfo.cardID);
		}
		if (editCardInfo != null)
		{
			editCardInfo.IsSettableFavorite = true;
			editCardInfo.IsSelected = false;
			if (editCardInfo.isMaterialBoxCard)
			{
				editCardInfo.selectCount--;
			}
		}
		this.ClearMaterials();
		this.m_baseCell.InitializeAsEmpty();
		this.Refresh();
	}

	/// <summary>
	/// For each occupied cell holding a real card, OnRemoved is called on the cell's card info and
	/// on the record the manager returns for the same id and cardID. The scene's usable material
	/// list is then reset.
	/// </summary>
	private void ClearMaterials()
	{
		EvolMaterialCell[] materialCells = this.m_materialCells;
		foreach (EvolMaterialCell evolMaterialCell in materialCells)
		{
			if (evolMaterialCell.IsEmpty)
			{
				continue;
			}
			if (evolMaterialCell.MaterialInfo.RealCardInfo != null)
			{
				evolMaterialCell.MaterialInfo.RealCardInfo.OnRemoved();
				EditCardInfo editCardInfo = EL_Singleton<EditCardManager>.GetInstance().SearchCardInfoByID(evolMaterialCell.MaterialInfo.RealCardInfo.id, evolMaterialCell.MaterialInfo.RealCardInfo.cardID);
				if (editCardInfo != null)
				{
					editCardInfo.OnRemoved();
				}
			}
			evolMaterialCell.InitializeAsEmpty();
		}
		EL_Singleton<EvolCardScene>.GetInstance().RestUsableMaterialCardInfo();
	}

	/// <summary>
	/// Leaving is ignored while a network request is connecting. Otherwise the inventory page is
	/// reset before m_onBack runs.
	/// </summary>
	protected override void OnBack()
	{
		if (NetworkRequestManager.GetInstance().isConnecting())
		{
			return;
		}
		this.m_inventory.ResetCurrentPage();
		this.m_onBack();
	}

	/// <summary>
	/// Returns true in every case, so Refresh always passes false to ShowGuides.
	/// </summary>
	private bool IsNowTutorial()
	{
		return true;
	}

	public void Refresh()
	{
		// The cover is shown over the material field only while no base card is set.
		this.m_materialFieldCover.gameObject.SetActive(this.m_baseCell.IsEmpty);
		this.m_materialFieldCover.ShowGuides(!this.IsNowTutorial());
		EditCardCommonUI.SubmitType type = EditCardCommonUI.SubmitType.EVOL;
		base.RefreshSubmitBtn(type, this.IsEvolable(), WarehouseScene.Warehouse.DECK, this.BaseCell.CurrentInfo);
		this.m_inventory.Refresh(false);
		this.m_labelMoney.SetText(this.GetMoneyText(), EffectableLabel.Effect.NONE);
		EffectableLabel labelMoneyRequire = this.m_labelMoneyRequire;
		string text = this.GetMoneyRequireText();
		EffectableLabel.Effect effect;
		if (EL_Singleton<EvolCardScene>.GetInstance().IsPayableEvolMoneyCost(this.m_baseCell.CurrentInfo))
		{
			effect = EffectableLabel.Effect.NONE;
		}
		else
		{
			effect = EffectableLabel.Effect.NEGATIVE;
		}
		labelMoneyRequire.SetText(text, effect);
		// The submit button is enabled whatever IsEvolable returned, so pressing it with an unmet
		// condition reaches OnSubmit, which shows the matching refusal dialog.
		this.m_commonUI.SubmitButton.ButtonEnable = true;
	}

	/// <summary>
	/// Applies the same conditions as OnSubmit without any dialogs; Refresh passes the result to
	/// RefreshSubmitBtn.
	/// </summary>
	public bool IsEvolable()
	{
		if (this.BaseCell.IsEmpty)
		{
			return false;
		}
		if (!this.BaseCell.CurrentInfo.isMaterialBoxCard && this.BaseCell.CurrentInfo.nowLv < this.BaseCell.CurrentInfo.maxLv)
		{
			return false;
		}
		if (!EL_Singleton<EvolCardScene>.GetInstance().IsPayableEvolMoneyCost(this.BaseCell.CurrentInfo))
		{
			return false;
		}
		if (this.IsMaterialCardHasExAwake())
		{
			return false;
		}
		if (!EL_Singleton<EvolCardScene>.GetInstance().HasAllMaterial(this.BaseCell.CurrentInfo))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Compares only the instance id, so the base cell must hold a card info when this is called.
	/// </summary>
	public bool IsBaseCard(EditCardInfo cardInfo)
	{
		return this.m_baseCell.CurrentInfo.id == cardInfo.id;
	}

	private void ConfirmDialog(System.Action<int> onCloseComplete, bool isRandomEvol = false)
	{
		string @string = GameString.GetString("CARD_EVOL_DIALOG_TITLE");
		string text = string.Empty;
		if (isRandomEvol)
		{
			text = GameString.GetString("CARD_EVOL_DIALOG_BODY_RANDOM");
		}
		else
		{
			text = GameString.GetString("CARD_EVOL_DIALOG_BODY");
		}
		Utils.ShowSimpleYesNoDialogBasic(@string, text, onCloseComplete);
	}

	/// <summary>
	/// Instantiates the shared dialog prefab and configures it through DialogManager. onOK runs
	/// whichever way the dialog closes, and a reason with no case leaves the body text empty.
	/// </summary>
	private void RefuseDialog(EvolCardWindow.RefuseReason reason, System.Action onOK)
	{
		string text = string.Empty;
		switch (reason)
		{
		case EvolCardWindow.RefuseReason.NO_CARD:
			text = GameString.GetString("CARD_EVOL_DIALOG_WARNING_NOCARD");
			break;
		case EvolCardWindow.RefuseReason.NO_MONEY:
			text = GameString.GetString("CARD_EVOL_DIALOG_WARNING_NOMONEY");
			break;
		case EvolCardWindow.RefuseReason.NOT_MAX_LEVEL:
			text = GameString.GetString("CARD_EVOL_DIALOG_WARNING_MAXLV");
			break;
		case EvolCardWindow.RefuseReason.MATERIAL_HAS_EXAWAKE:
			text = GameString.GetString("CARD_EVOL_DIALOG_WARNING_MATERIAL_HAS_EXAWAKE");
			break;
		}
		string @string = GameString.GetString("CARD_EVOL_DIALOG_TITLE");
		GameObject original = Resources.Load<GameObject>("Prefabs/System/Dialog");
		UnityEngine.Object.Instantiate(original);
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, @string, text);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int r)
		{
			onOK();
		});
	}

	private string GetMoneyText()
	{
		// The "#,0" format groups thousands: 1234567 becomes "1,234,567" and 0 becomes "0".
		return EL_Singleton<PlayersStatus>.GetInstance().Money.ToString("#,0");
	}

	private string GetMoneyRequireText()
	{
		// Puts the localized total label before the formatted cost; a cost of 15000 appears as the
		// label followed by "15,000".
		return string.Format("{0}{1}", GameString.GetString("CARD_VALUE_TOTAL"), this.GetEvolCost().ToString("#,0"));
	}

	public int GetEvolCost()
	{
		// An empty base cell costs 0, so the required-cost label shows zero.
		if (this.m_baseCell.IsEmpty)
		{
			return 0;
		}
		return this.m_baseCell.CurrentInfo.evolMoney;
	}

	/// <summary>
	/// Reloads the materials for the current base and marks the base selected again. Refresh runs
	/// before the download finishes, so the cleared cells stay shown until the download callback
	/// refreshes again.
	/// </summary>
	public void changeCardBox()
	{
		this.ClearMaterials();
		EL_Singleton<EvolCardScene>.GetInstance().RequestMaterialCardInfoAndBaseMiddleImage(this.m_baseCell.CurrentInfo, new System.Action<EditCardInfo, MaterialCardInfo[]>(this.OnCompleteDownloadMaterial));
		this.m_baseCell.CurrentInfo.IsSelected = true;
		this.Refresh();
	}

	/// <summary>
	/// Collects the cardID of each material cell that holds a real card. Returns null rather than
	/// an empty array when there are none.
	/// </summary>
	public int[] GetNoReleaseCardIds()
	{
		List<int> list = new List<int>();
		EvolMaterialCell[] materialCells = this.m_materialCells;
		foreach (EvolMaterialCell evolMaterialCell in materialCells)
		{
			if (evolMaterialCell.IsEmpty)
			{
				continue;
			}
			if (evolMaterialCell.MaterialInfo.RealCardInfo != null)
			{
				list.Add(evolMaterialCell.MaterialInfo.RealCardInfo.cardID);
			}
		}
		if (list.Count > 0)
		{
			return list.ToArray();
		}
		return null;
	}

	/// <summary>
	/// Lists material-box cards among the materials, followed by the base if it is a material-box
	/// card. Returns an empty array, not null, when none match.
	/// </summary>
	public EditCardInfo[] GetSelectdMaterialBoxCardsInfo()
	{
		List<EditCardInfo> list = new List<EditCardInfo>();
		EvolMaterialCell[] materialCells = this.m_materialCells;
		foreach (EvolMaterialCell evolMaterialCell in materialCells)
		{
			if (!evolMaterialCell.IsEmpty)
			{
				if (evolMaterialCell.MaterialInfo.RealCardInfo != null && evolMaterialCell.MaterialInfo.RealCardInfo.isMaterialBoxCard)
				{
					list.Add(evolMaterialCell.MaterialInfo.RealCardInfo);
				}
			}
		}
		if (this.m_baseCell != null && !this.m_baseCell.IsEmpty && this.m_baseCell.CurrentInfo.isMaterialBoxCard)
		{
			list.Add(this.m_baseCell.CurrentInfo);
		}
		return list.ToArray();
	}

	/// <summary>
	/// Acts only when the info has the same id as the current base. It then re-initialises the base
	/// cell and marks the usable materials selected again.
	/// </summary>
	public void UpdateCurrentBaseCard(EditCardInfo info)
	{
		if (this.m_baseCell == null)
		{
			return;
		}
		if (this.m_baseCell.CurrentInfo == null)
		{
			return;
		}
		if (this.m_baseCell.CurrentInfo.id != info.id)
		{
			return;
		}
		this.m_baseCell.Initialize(info);
		this.UpdateMaterialCardSelected();
	}

	/// <summary>
	/// Looks up each non-null usable material in the deck or the material box, depending on the
	/// current box type, and marks the record found as selected and not favourite-settable. Returns
	/// early if either singleton is missing.
	/// </summary>
	private void UpdateMaterialCardSelected()
	{
		EditCardManager instance = EL_Singleton<EditCardManager>.GetInstance();
		if (instance == null)
		{
			return;
		}
		EvolCardScene instance2 = EL_Singleton<EvolCardScene>.GetInstance();
		if (instance2 == null)
		{
			return;
		}
		foreach (EditCardInfo editCardInfo in instance2.UsableMaterialCardInfos)
		{
			if (editCardInfo == null)
			{
				continue;
			}
			EditCardInfo editCardInfo2;
			if (instance.NowCardBoxType == EditCardInventory.CardBoxType.CardBoxTypeDECK)
			{
				editCardInfo2 = instance.SearchCardInfoByID(editCardInfo.id, editCardInfo.cardID);
			}
			else
			{
				editCardInfo2 = instance.SearchCardInfoFromMaterialBox(editCardInfo.id, editCardInfo.cardID);
			}
			if (editCardInfo2 != null)
			{
				editCardInfo2.IsSelected = true;
				editCardInfo2.IsSettableFavorite = false;
			}
		}
	}

	/// <summary>
	/// Returns true as soon as any occupied material cell's real card has an ex-awake slot, as
	/// judged by the base class. Returns false while the base cell is empty.
	/// </summary>
	private bool IsMaterialCardHasExAwake()
	{
		if (this.BaseCell.IsEmpty)
		{
			return false;
		}
		for (int i = 0; i < this.m_materialCells.Length; i++)
		{
			if (!this.m_materialCells[i].IsEmpty)
			{
				MaterialCardInfo materialInfo = this.m_materialCells[i].MaterialInfo;
				if (materialInfo != null && materialInfo.RealCardInfo != null)
				{
					EditCardInfo realCardInfo = materialInfo.RealCardInfo;
					if (base.HasExAwakeSlot(realCardInfo))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the same dialog prefab and auto-destroy setup as RefuseDialog but registers no close
	/// callback.
	/// </summary>
	private void InfiniteEvoDialog()
	{
		string @string = GameString.GetString("CARD_EVOL_DIALOG_WARNING_INFINITE_EVOL_TITLE");
		string string2 = GameString.GetString("CARD_EVOL_DIALOG_WARNING_INFINITE_EVOL_BODY");
		GameObject original = Resources.Load<GameObject>("Prefabs/System/Dialog");
		UnityEngine.Object.Instantiate(original);
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, @string, string2);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
	}

	/// <summary>
	/// Each value maps to one message key in RefuseDialog.
	/// </summary>
	private enum RefuseReason
	{
		NO_CARD,
		NO_MONEY,
		NOT_MAX_LEVEL,
		MATERIAL_HAS_EXAWAKE
	}
}
