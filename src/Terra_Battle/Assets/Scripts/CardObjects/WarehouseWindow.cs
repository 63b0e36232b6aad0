using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

// 倉庫画面: 手持ち(DECK)から選んだカードを倉庫へ、倉庫(WAREHOUSE)から選んだカードを手持ちへ移す
public class WarehouseWindow : EditCardWindowBase
{
	[SerializeField]
	private List<WarehouseCardCell> m_cells;

	[SerializeField]
	private EffectableLabel m_warehouseCountLabel;	// 倉庫のカード数

	private Action m_onBack;

	private WarehouseScene Scene { get { return EL_Singleton<WarehouseScene>.GetInstance(); } }

	public void Initialize(Action onBack)
	{
		m_onBack = onBack;
		SetupCommonUI();

		int index = 0;
		foreach (var cell in m_cells)
		{
			cell.Entry(this);
			cell.InitializeAsEmpty();
			cell.Index = index;
			index++;
		}

		m_inventory.SetOnPushSortButton(() => StopTranslation());

		Refresh();
	}

	public void OnDrag(WarehouseCardCell cell)
	{
		StopTranslation();
	}

	public void StopTranslation()
	{
		foreach (var cell in m_cells)
		{
			cell.StopTranslation();
		}
	}

	public bool OnReceive(WarehouseCardCell cell, EditCardInfo info)
	{
		StopTranslation();

		WarehouseCardCell empty = m_cells.FirstOrDefault(c => c.IsEmpty);
		if (empty == null || info.isMaterialBoxCard)
		{
			return false;
		}

		empty.Initialize(info);
		info.IsSelected = true;
		info.IsSettableFavorite = false;

		Refresh();
		EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_SET);
		return true;
	}

	public void OnRemove(WarehouseCardCell cell)
	{
		StopTranslation();
		DoLeftJustifiy(cell);
		Refresh();
		EL_Singleton<EditCardManager>.GetInstance().PlaySound(EditCardManager.SE.CARD_REMOVE);
	}

	private void DoLeftJustifiy(WarehouseCardCell cell)
	{
		InventoryCardCell invCell = m_inventory.SearchCell(cell.CurrentInfo);

		cell.CurrentInfo.IsSelected = false;
		cell.CurrentInfo.IsSettableFavorite = true;
		if (invCell != null)
		{
			invCell.Initialize(cell.CurrentInfo, false);
			cell.IconTranslate(invCell.transform, () => {});
		}
		cell.InitializeAsEmpty();

		int curIdx = m_cells.IndexOf(cell);
		for (int i = curIdx; i + 1 < m_cells.Count && !m_cells[i + 1].IsEmpty; i++)
		{
			var current = m_cells[i];
			var next = m_cells[i + 1];
			current.SetReceivableIconTrans(next.CurrentInfo);
			next.IconTranslate(current.transform, () => current.Refresh());
			next.InitializeAsEmpty();
		}
	}

	public void Refresh()
	{
		RefreshSubmitBtn(EditCardCommonUI.SubmitType.WAREHOUSE, m_cells.Any(c => !c.IsEmpty), Scene.GetState());
		m_inventory.Refresh();

		int warehouseNo = EL_Singleton<EditCardManager>.GetInstance().SelectedWarehouseNo;
		PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
		m_warehouseCountLabel.SetText(string.Format("{0}/{1}", playersStatus.GetWarehouseNowCard(warehouseNo), playersStatus.GetWarehouseMaxCard(warehouseNo)));
	}

	// 手持ち／倉庫の表示が切り替わったので選択を外す
	public void ChangeCell()
	{
		foreach (var cell in m_cells)
		{
			if (!cell.IsEmpty)
			{
				cell.CurrentInfo.IsSelected = false;
				cell.CurrentInfo.IsSettableFavorite = true;
			}
			cell.InitializeAsEmpty();
		}
		m_inventory.ClampPage();
		Refresh();
	}

	// 手持ちの表示に戻った
	public void Back()
	{
		m_inventory.SetFirstPage(true, true);
		Refresh();
	}

	// 手持ち／倉庫の表示の切り替えボタン
	private void OnPressChangeButton(EX2D_Button button)
	{
		if (NetworkRequestManager.GetInstance().isConnecting())
		{
			return;
		}
		StopTranslation();
		Scene.OnPresse();
		EditCardManager manager = EL_Singleton<EditCardManager>.GetInstance();
		manager.RequestWarehouseCardInfo(manager.SelectedWarehouseNo, true, true, () => {
			ChangeCell();
			m_inventory.SetFirstPage(true, true);
		});
	}

	protected override void OnSubmit()
	{
		StopTranslation();
		EditCardInfo[] infos = GetNowSelectedCards();
		if (infos.Length == 0)
		{
			return;
		}

		int warehouseNo = EL_Singleton<EditCardManager>.GetInstance().SelectedWarehouseNo;
		Action onComplete = () => {
			foreach (var cell in m_cells)
			{
				cell.InitializeAsEmpty();
			}
			Refresh();
		};
		if (Scene.GetState() == WarehouseScene.Warehouse.DECK)
		{
			Scene.RequestWarehouse(infos, warehouseNo, onComplete);
		}
		else
		{
			Scene.RequestWarehouseDraw(infos, warehouseNo, onComplete);
		}
	}

	protected override void OnBack()
	{
		if (NetworkRequestManager.GetInstance().isConnecting())
		{
			return;
		}

		StopTranslation();
		if (Scene.GetState() == WarehouseScene.Warehouse.WAREHOUSE)
		{
			// 倉庫を見ていたら手持ちに戻してから出る
			Scene.SetReturnDeck();
			return;
		}
		m_inventory.ResetCurrentPage();
		m_onBack();
	}

	public EditCardInfo[] GetNowSelectedCards()
	{
		return m_cells.Where(c => !c.IsEmpty).Select(c => c.CurrentInfo).ToArray();
	}

	public void UpdateCurrentWarehouseCells(EditCardInfo info)
	{
		foreach (var cell in m_cells)
		{
			if (!cell.IsEmpty && cell.CurrentInfo.id == info.id)
			{
				cell.Initialize(info);
			}
		}
	}

	public int[] GetNoReleaseCardIds()
	{
		return m_cells.Where(c => !c.IsEmpty).Select(c => c.CurrentInfo.cardID).ToArray();
	}
}
