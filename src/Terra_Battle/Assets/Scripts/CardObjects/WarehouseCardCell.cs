/*
 * Implements a WarehouseWindow slot cell that shows a card icon, forwards drops to the window's
 * OnReceive, opens the status view on release, and removes the card when it is dragged away. When
 * the window shifts cells, SetReceivableIconTrans swaps the info without an icon, IconTranslate
 * animates a temporary icon toward the target, and OnFinishTranslate runs the window's callback.
 */
using System;
using UnityEngine;

public class WarehouseCardCell : CardCellBase
{
	private EditCardIconSet m_icon;
	private GameObject m_ghost;
	private WarehouseWindow m_window;

	private Action m_onFinishTranslateIcon;
	private GameObject m_transObj;

	/// <summary>
	/// A press that moves down from its start by more than this amount forces a drag.
	/// </summary>
	private readonly float FORCE_DRAG_UNDER_Y = -30f;

	public int Index{ get; set; }

	public void Entry(WarehouseWindow window)
	{
		m_window = window;
	}

	public void Refresh()
	{
		if (m_ghost != null)
		{
			Destroy(m_ghost);
			m_ghost = null;
		}
		if (CurrentInfo == null)
		{
			InitializeAsEmpty();
		}
		else
		{
			Initialize(CurrentInfo);
		}
	}

	public void Initialize(EditCardInfo info)
	{
		CurrentInfo = info;

		if (m_icon == null)
		{
			m_icon = CreateIconSetS(new Vector3(0, 0, -1), 1f);
			m_icon.transform.parent = this.transform;
			m_icon.transform.localScale = Vector3.one;
		}

		m_icon.InitializeAsSimple(CurrentInfo);
		m_icon.gameObject.SetActive(true);
	}

	public void InitializeAsEmpty()
	{
		CurrentInfo = null;

		if (m_icon != null)
		{
			Destroy(m_icon.gameObject);
			m_icon = null;
		}
	}

	protected override void OnPressRelease(Vector3 pos)
	{
		if (CurrentInfo == null)
		{
			return;
		}

		EL_Singleton<EditCardManager>.GetInstance().RequestStatusViewImageAndShow(CurrentInfo, m_window.Refresh, EditCardManager.CardViewType.SELL);
	}

	protected override void OnPressing(Vector3 pos)
	{
		if (IsInDragArea(pos))
		{
			ForceDrag(pos);
		}
	}

	private bool IsInDragArea(Vector3 pos)
	{
		// Example: a press that started at y 100 and is now at y 65 gives -35, which is below -30,
		// so a drag is forced.
		if ((pos - m_startPos).y < FORCE_DRAG_UNDER_Y)
		{
			return true;
		}
		return false;
	}

	protected override void OnDragRelese(Vector3 pos)
	{
		if (m_ghost != null)
		{
			Destroy(m_ghost);
			m_ghost = null;
		}

		EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();

		// Dropping back onto this cell restores the hidden icon; dropping anywhere else removes
		// the card through the window.
		GameObject target = TryRaycast(pos);
		//一回ドラッグした後は常に自分が先に当たる
		if (target == this.gameObject )
		{
			if (m_icon != null)
			{
				m_icon.gameObject.SetActive(true);
			}
		}
		else
		{
			m_window.OnRemove(this);
		}
	}

	protected override bool OnTryDragStart(Vector3 pos)
	{
		if (CurrentInfo == null)
		{
			return false;
		}

		m_window.OnDrag(this);
		CreateGhost();

		if (m_icon != null)
		{
			m_icon.gameObject.SetActive(false);
		}
		return true;
	}

	private void CreateGhost()
	{
		if (m_ghost != null)
		{
			Destroy(m_ghost);
			m_ghost = null;
		}

		//ghost用
		var iconSet = CreateIconSetS(new Vector3(0, 0, -40), CardCellBase.DRAGGING_ICON_SCALE);

		iconSet.InitializeAsSimple(CurrentInfo);
		iconSet.ShowSwipeGuide(true); // Drag前にはemergencyは見せない
		iconSet.transform.parent = this.transform;
		m_ghost = iconSet.gameObject;

		EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();
	}

	public override bool TryReceive(EditCardInfo info)
	{
		return m_window.OnReceive(this, info);
	}

	public void StopTranslation()
	{
		OnFinishTranslate();
	}

	public void SetReceivableIconTrans(EditCardInfo info)
	{
		// Leaves the cell without an icon until Refresh or Initialize draws one again.
		CurrentInfo = info;
		if (m_icon != null)
		{
			Destroy(m_icon.gameObject);
			m_icon = null;
		}
	}

	public void IconTranslate(Transform to, Action onFinish)
	{
		m_onFinishTranslateIcon = onFinish;

		// Depth changes with Index, e.g. index 2 gives z -190, so icons moving from different
		// cells get distinct depths.
		var iconSet = CreateIconSetS(new Vector3(0f, 0f, -200 + Index*5), 1f);
		iconSet.InitializeAsSimple(CurrentInfo);
		iconSet.transform.parent = this.transform;

		m_transObj = iconSet.gameObject;

		// iTween calls OnFinishTranslate by name on this object when the move ends, so renaming
		// that method breaks completion.
		iTween.MoveTo(
			m_transObj,
			iTween.Hash(
				"x", to.position.x,
				"y", to.position.y,
				"time", CardCellBase.TRANSLATE_ANIMATION_TIME,
				"oncomplete", "OnFinishTranslate",
				"oncompletetarget", this.gameObject)
			);
	}

	/// <summary>
	/// StopTranslation also calls this directly to end a move early: it destroys the moving icon
	/// and runs the stored callback.
	/// </summary>
	private void OnFinishTranslate()
	{
		if (m_transObj != null)
		{
			Destroy(m_transObj);
		}
		if (m_onFinishTranslateIcon != null)
		{
			m_onFinishTranslateIcon();
		}
	}
}
