/*
 * A cell in the evolve window showing one card's large icon. Releasing a press opens the card's
 * status view, and the window refreshes when that view closes. Pulling down far enough forces a
 * drag with a ghost icon. Dropping anywhere other than this cell asks the window to remove the
 * card.
 */
using UnityEngine;

public class EvolCardCell : CardCellBase 
{
	/// <summary>
	/// A forced drag needs more than 30 units of downward movement and less than 30 of sideways
	/// movement. From (0,0), a move to (10,-40) starts one, but a move to (40,-40) does not.
	/// </summary>
	private readonly float FORCE_DRAG_RANGE_X = 30.0f;
	private readonly float FORCE_DRAG_UNDER_Y = -30.0f;

	private EditCardIconSetLarge m_icon;

	private GameObject m_ghost;

	private EvolCardWindow m_window;

	public void Entry(EvolCardWindow window)
	{
		m_window = window;
	}

	public void Initialize(EditCardInfo info)
	{
		CurrentInfo = info;

		// The large icon is created once and reused, until InitializeAsEmpty destroys it.
		if (m_icon == null)
		{
			m_icon = this.CreateIconSetL(new Vector3(0,0,-1.0f));
			m_icon.transform.parent = transform;
			m_icon.transform.localScale = Vector3.one;
		}

		m_icon.Initialize(CurrentInfo, null);
		m_icon.gameObject.SetActive(true);
	}

	public void InitializeAsEmpty()
	{
		CurrentInfo = null;

		if (m_icon != null)
		{
			Object.Destroy(m_icon.gameObject);
			m_icon = null;
		}
	}

	protected override void OnPressing(Vector3 pos)
	{
		if (IsInDragArea(pos))
		{
			ForceDrag(pos);
		}
	}

	protected override void OnPressRelease(Vector3 pos)
	{
		if (CurrentInfo == null)
		{
			return;
		}

		if (m_window == null)
		{
			return;
		}
		
		// The combined delegate runs the window's Refresh first and then onCloseStatusView.
		System.Action action = new System.Action(m_window.Refresh);
		action += onCloseStatusView;

		EditCardManager.GetInstance().RequestStatusViewImageAndShow(CurrentInfo, action, EditCardManager.CardViewType.EVOL);
	}

	// ステータスビュー閉じた.
	protected void onCloseStatusView()
	{
		if (CurrentInfo == null)
		{
			return;
		}
	}

	private bool IsInDragArea(Vector3 pos)
	{
		Vector3 diff = pos - m_startPos;

		if (diff.y < FORCE_DRAG_UNDER_Y && Mathf.Abs(diff.x) < FORCE_DRAG_RANGE_X)
		{
			return true;
		}

		return false;
	}

	protected override void OnDragRelese(Vector3 pos)
	{
		if (m_ghost != null)
		{
			Object.Destroy(m_ghost);
			m_ghost = null;
		}

		// Software reset is disabled when a drag starts and re-enabled here on release.
		EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();

		GameObject hitTarget = this.TryRaycast(pos);

		// A drop back on this cell shows the hidden icon again.
		if (hitTarget == this.gameObject)
		{
			m_icon.gameObject.SetActive(true);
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

		EditCardIconSetLarge d = CreateIconSetL(new Vector3(0,0,-40), DRAGGING_ICON_SCALE);
		d.InitializeHideStatus(CurrentInfo);
		d.ShowSwipeGuide (true);

		m_ghost = d.gameObject;

		m_icon.gameObject.SetActive(false);

		EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();

		return true;
	}

	public override bool TryReceive(EditCardInfo info)
	{
		return m_window.OnReceive(info);
	}
}
