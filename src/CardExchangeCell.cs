/*
 * Shows one card of the exchange list as an icon and lets the user drag it out. Refresh rebuilds
 * the icon from CurrentInfo; a plain press-release opens the card's status view, which refreshes
 * the window when done. Starting a drag creates a ghost copy and hides the icon; on release,
 * dropping back on this cell shows the icon again, while dropping elsewhere asks the window to
 * remove this cell. Every input is ignored while the window is locked.
 */
using UnityEngine;

public class CardExchangeCell : CardCellBase
{
	// ドラッグ時に狙い座標と見做す限界位置
	private const float FORCE_DRAG_UNDER_Y = -30.0f;
	
	
	
	
	private CardExchangeWindow	m_window;
	private EditCardIconSetLarge m_icon;
	private GameObject m_ghost;
	private int	m_index = 0;
	
	
	public int Index
	{
		set { m_index = value; }
		get { return m_index; }
	}
	public void Entry(CardExchangeWindow window)
	{
		m_window = window;
	}
	
	public void Refresh()
	{
		ClearGhost();
		if (CurrentInfo == null) {
			InitializeAsEmpty();
		} else {
			Initialize(CurrentInfo);
		}
	}
	
	public void Initialize(EditCardInfo info)
	{
		CurrentInfo = info;
		
		if (m_icon == null) {
			// The icon is created once and reused; InitializeAsEmpty destroys it, so the next
			// Initialize makes a new one.
			m_icon = CreateIconSetL(new Vector3(0f, 0f, -1f), 1f);
			m_icon.transform.parent = gameObject.transform;
			m_icon.transform.localScale = Vector3.one;
		}
		
		m_icon.Initialize(CurrentInfo);
		m_icon.gameObject.SetActive(true);
	}
	
	
	public void InitializeAsEmpty()
	{
		CurrentInfo = null;
		
		if (m_icon != null) {
			Destroy(m_icon.gameObject);
			m_icon = null;
		}
	}
	
	
	
	
	protected override void OnPressRelease (Vector3 pos)
	{
		if (CurrentInfo == null) {
			return;
		}
		// No card detail is shown while the window is locked, and an empty cell never opens one.
		if (m_window.Islock()) {
			return;
		}
		
		EL_Singleton<EditCardManager>.GetInstance().RequestStatusViewImageAndShow(CurrentInfo, m_window.Refresh, EditCardManager.CardViewType.EXCHANGE);
	}
	
	protected override void OnPressing(Vector3 pos)
	{
		if (m_window.Islock()) {
			return;
		}
		if (IsInDragArea(pos)) {
			ForceDrag(pos);
		}
	}
	
	// 強制ドラッグの受付範囲
	private bool IsInDragArea(Vector3 pos)
	{
		// A drag is forced only when the finger has moved down past the limit, e.g. start y 100
		// and current y 60 gives -40, which is below -30.
		if ((pos - m_startPos).y < FORCE_DRAG_UNDER_Y) {
			return true;
		}
		
		return false;
	}
	
	protected override void OnDragRelese (Vector3 pos)
	{
		if (m_window.Islock()) {
			return;
		}
		ClearGhost();
		
		// 他のタッチ座標取得との干渉を抑止
		EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();
		
		// Only a release on this cell's own object counts as cancelling the drag.
		var obj = TryRaycast(pos);
		
		// 解放点と開始点が同じ場合
		if (obj == this.gameObject) {
			
			// 逃げ出していたアイコンを戻す
			if (m_icon != null) {
				m_icon.gameObject.SetActive(true);
			}
		} else {
			m_window.OnRemove(this);
		}
	}
	
	protected override bool OnTryDragStart (Vector3 pos)
	{
		if (m_window.Islock()) {
			return false;
		}
		if (CurrentInfo == null) {
			return false;
		}
		
		// The ghost is parented here with z -40 and its swipe guide shown.
		CreateGhost();
		
		if (m_icon != null) {
			m_icon.gameObject.SetActive(false);
		}
		
		return true;
	}
	
	
	private void CreateGhost()
	{
		ClearGhost();
		
		var obj = CreateIconSetL(new Vector3(0f, 0f, -40f), 1f);
		obj.Initialize(CurrentInfo);
		obj.ShowSwipeGuide(true);
		obj.transform.parent = gameObject.transform;
		m_ghost = obj.gameObject;
		
		// 他のタッチ座標取得との干渉を抑止
		EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();
	}
	
	
	public override bool TryReceive(EditCardInfo info)
	{
		// Whether the card is taken is decided entirely by the window.
		return m_window.OnReceive(info);
	}
	
	private void ClearGhost()
	{
		if (m_ghost != null) {
			Destroy(m_ghost);
			m_ghost = null;
		}
	}
	
}
