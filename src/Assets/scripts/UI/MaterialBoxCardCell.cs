/*
 * One slot in the material box window's card grid. It shows the card in CurrentInfo as an icon, or
 * nothing when it is empty. A press and release opens the card's status view. A drag, started
 * normally or forced by pulling down, hides the icon and shows a ghost copy; on release the cell
 * stays only if the drop lands back on it, otherwise the window is told to remove it.
 * IconTranslate animates a temporary copy toward a target and runs a callback at the end. Entry
 * must be called first, since almost every path calls the window.
 */
using System;
using UnityEngine;

public class MaterialBoxCardCell : CardCellBase
{
	private EditCardIconSet				m_icon;
	private GameObject					m_ghost;
	private MaterialBoxWindow			m_window;
	/// <summary>
	/// Pulling more than 30 units below the press start counts as a drag.
	/// </summary>
	private readonly float				FORCE_DRAG_UNDER_Y = -30f;

	private Action						m_onFinishTranslateIcon;

	private GameObject					m_transObj;

	public int Index { get; set; }

	public void Entry (
		  MaterialBoxWindow window
	)
	{
		m_window						= window;
	}

	public void Refresh ()
	{
		// A ghost left over from an unfinished drag is discarded before the icon is rebuilt.
		if (m_ghost != null) {
			Destroy(m_ghost);
			m_ghost						= null;
		}

		if (CurrentInfo == null) {
			InitializeAsEmpty();
		} else {
			Initialize(CurrentInfo);
		}
	}

	public void Initialize (
		  EditCardInfo info
	)
	{
		CurrentInfo						= info;

		// The icon is created once and reused, and InitializeAsEmpty destroys it.
		if (m_icon == null) {
			m_icon							= CreateIconSetS(new Vector3(0f, 0f, -1f), 1f);
			m_icon.transform.parent			= transform;
			m_icon.transform.localScale		= Vector3.one;
		}

		m_icon.InitializeAsSimple(CurrentInfo);
		m_icon.gameObject.SetActive(true);
	}

	public void InitializeAsEmpty ()
	{
		CurrentInfo						= null;

		if (m_icon != null) {
			Destroy(m_icon.gameObject);
			m_icon							= null;
		}
	}

	protected override void OnPressRelease (Vector3 pos)
	{
		if (CurrentInfo == null) {
			return;
		}

		if( CurrentInfo.isDecompoInfo ) {
			//分解クーポンは見れない
			return;
		}
			
		// Refresh is passed as the callback so the window can redraw after the status view.
		EL_Singleton<EditCardManager>.GetInstance().RequestStatusViewImageAndShow(CurrentInfo, m_window.Refresh, EditCardManager.CardViewType.SELL);
	}

	protected override void OnPressing (Vector3 pos)
	{
		if (IsInDragArea(pos)) {
			ForceDrag(pos);
		}
	}

	private bool IsInDragArea (Vector3 pos)
	{
		// For example, a press starting at y 100 that has moved to y 65 gives -35, which is below
		// -30, so the drag is forced.
		if ((pos - m_startPos).y < FORCE_DRAG_UNDER_Y) {
			return true;
		}

		return false;
	}

	protected override void OnDragRelese (Vector3 pos)
	{
		if (m_ghost != null) {
			Destroy(m_ghost);
			m_ghost						= null;
		}

		// This pairs with DisableSoftwareReset in CreateGhost, so reset stays blocked only while a
		// ghost exists.
		EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();

		GameObject go					= TryRaycast(pos);
		// Dropping back onto this cell cancels the drag, and the hidden icon is shown again.
		if (go == gameObject) {
			if (m_icon != null) {
				m_icon.gameObject.SetActive(true);
			}
			return;
		}

		// A drop anywhere else, including empty space, removes the card from the box.
		m_window.OnRemove(this);
	}

	protected override bool OnTryDragStart (Vector3 pos)
	{
		if (CurrentInfo == null) {
			return false;
		}

		// The window is notified before the ghost appears, and an empty cell can't start a drag.
		m_window.OnDrag(this);
		CreateGhost();

		if (m_icon != null) {
			m_icon.gameObject.SetActive(false);
		}

		return true;
	}

	private void CreateGhost ()
	{
		if (m_ghost != null) {
			Destroy(m_ghost);
			m_ghost						= null;
		}

		EditCardIconSet icon			= CreateIconSetS(new Vector3(0f, 0f, -40f), DRAGGING_ICON_SCALE);
		icon.InitializeAsSimple(CurrentInfo);
		icon.ShowSwipeGuide(true);
		icon.transform.parent			= transform;
		m_ghost							= icon.gameObject;

		EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();
	}

	public override bool TryReceive (EditCardInfo info)
	{
		return m_window.OnReceive(this, info);
	}

	public void StopTranslation()
	{
		OnFinishTranslate();
	}

	// レシーバーがドラッグ開始時に自分自身を移動対象つまりCardOriginalにしない
	// カード移動トランスレイトで別途用意したカードを移動させる
	public void SetReceivableIconTrans(EditCardInfo info)
	{
		// The info is kept, but the icon is destroyed, so the cell looks empty until Refresh or
		// Initialize draws it again.
		CurrentInfo = info;
		if (m_icon != null) {
			Destroy(m_icon.gameObject);
			m_icon							= null;
		}
	}

	public void IconTranslate(Transform to, Action onFinish)
	{
		m_onFinishTranslateIcon = onFinish;

		// Each cell index gets its own depth, for example Index 2 gives z of -190, so moving
		// copies from several cells don't share a plane.
		EditCardIconSet icon			= CreateIconSetS(new Vector3(0f, 0f, -200f + Index * 5), 1f);
		icon.InitializeAsSimple(CurrentInfo);
		icon.transform.parent			= transform;
		m_transObj						= icon.gameObject;

		iTween.MoveTo(m_transObj, iTween.Hash(
			  "x"						, to.position.x
			, "y"						, to.position.y
			, "time"					, TRANSLATE_ANIMATION_TIME
			, "oncomplete"				, "OnFinishTranslate"
			, "oncompletetarget"		, gameObject
		));
	}

	/// <summary>
	/// StopTranslation also ends here directly, and destroying the moving copy also ends its tween.
	/// </summary>
	private void OnFinishTranslate()
	{
		if (m_transObj != null) {
			Destroy(m_transObj);
		}
		if (m_onFinishTranslateIcon != null) {
			m_onFinishTranslateIcon();
		}
	}
}
