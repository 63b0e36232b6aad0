/*
 * Represents one slot in the set of cards chosen for decomposition, showing a large card icon and
 * letting the player inspect the card or drag it out. Entry must supply the owning window first,
 * because receiving, inspecting and removing all call back into it. A downward swipe of more than
 * 30, staying within 30 sideways of the press start, forces a drag. Dragging replaces the icon
 * with a ghost that hides the card's status, and releasing anywhere but this cell asks the window
 * to remove the card.
 */
using UnityEngine;

/// <summary>
///	解体対象カード群のセル
/// </summary>
public class DecompoCardCell : CardCellBase
{
	private DecompoCardWindow m_window;
	private EditCardIconSetLarge m_icon;
	private GameObject m_ghost;

	// FORCE_DRAG_RANGE_X指定で、どれだけ許容範囲を広げたスワイプ操作でも
	// ドラッグ開始していいか決める
	private readonly float FORCE_DRAG_RANGE_X = 30f;
	private readonly float FORCE_DRAG_UNDER_Y = -30f;

	public void Entry (DecompoCardWindow window)
	{
		m_window = window;
	}

	/// <summary>
	///	カード情報でセルを初期化する 
	/// </summary>
	public void Initialize (EditCardInfo info)
	{
		CurrentInfo = info;

		// The icon is created once and reused across Initialize calls; InitializeAsEmpty destroys
		// it, so the next call builds a new one.
		if (m_icon == null)
		{
			m_icon = CreateIconSetL (new Vector3(0f,0f,-1f), 1f);
			m_icon.transform.parent = this.transform;
			m_icon.transform.localScale = Vector3.one;
		}

		m_icon.Initialize (CurrentInfo, null);
		m_icon.gameObject.SetActive (true);
	}

	 /// <summary>
	 ///	空のセルとして初期化する 
	 /// </summary>
	public void InitializeAsEmpty ()
	{
		CurrentInfo = null;

		if (m_icon != null)
		{
			Destroy (m_icon.gameObject);
			m_icon = null;
		}
	}

	/// <summary>
	///	カードの受取時 
	/// </summary>
	public override bool TryReceive (EditCardInfo info)
	{
		return m_window.OnReceive (info);
	}

	// -------------------------------------------------------
	
	/// <summary>
	///	指定位置から、この行の強制ドラッグエリアかどうか 
	/// </summary>
	private bool IsInDragArea (Vector3 pos)
	{
		// 起点から近い場合とする
		var delta = pos - m_startPos;

		// Example: a move of (10, -40) from the press start forces a drag, while (40, -40) or (0,
		// -20) does not.
		if (delta.y < FORCE_DRAG_UNDER_Y) // 下にスワイプの場合のみ有効
		{
			if (Mathf.Abs (delta.x) < FORCE_DRAG_RANGE_X)
			// このテーブルが揺れ動くときに反対側に行かないように
			// FORCE_DRAG_RANGE_Xの範囲外スワイプじゃないと動かないように
			{
				return true;
			}
		}

		return false;
	}

	#region ボタン

	/// <summary>
	/// 押し続けている時の処理
	/// </summary>
	protected override void OnPressing(Vector3 pos)
	{
		// Pagerの操作を妨げるかもしれないが
		// ドラッグじゃなくても動かせる
		if (IsInDragArea (pos))
		{
			ForceDrag (pos);
		}
	}

	/// <summary>
	/// 押して離した時の処理
	/// </summary>
	protected override void OnPressRelease(Vector3 pos)
	{
		if (CurrentInfo == null) // そんな筈ないだろ…
		{
			return;
		}

		EL_Singleton<EditCardManager>.GetInstance ().RequestStatusViewImageAndShow (
			CurrentInfo, 
			m_window.Refresh, 
			EditCardManager.CardViewType.DECOMPO
			);
	}

	#endregion
	// -------------------------------------------------------

	#region ドラッグ

	/// <summary>
	/// ドラッグ開始試行時の処理
	/// </summary>
	protected override bool OnTryDragStart (Vector3 pos)
	{
		if (CurrentInfo == null) // そんな筈ないだろ…
		{
			return false;
		}

		{
			var icon = CreateIconSetL (new Vector3(0f,0f,-40f), /* シート保護の顔より奥に */
				DRAGGING_ICON_SCALE);

			// ステータスを隠して表示
			icon.InitializeHideStatus (CurrentInfo);
			icon.ShowSwipeGuide (true);

			m_ghost = icon.gameObject;
		}

		// 本体アイコンを見えなくする
		m_icon.gameObject.SetActive (false);
		// Software reset stays disabled for the whole drag and is turned back on in OnDragRelese.
		EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();
		
		return true;
	}

	/// <summary>
	/// ドラッグ解放時の処理
	/// </summary>
	protected override void OnDragRelese(Vector3 pos)
	{
		if (m_ghost != null) // ドラッグ解除した時点で削除する
		{
			Destroy (m_ghost);
			m_ghost = null;
		}
		EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();

		var shot = TryRaycast (pos);
		// Dropping back on this cell only restores the hidden icon; any other target removes the
		// card through the window.
		if (shot == this.gameObject) // 元の位置？
		{
			if (m_icon != null)
				m_icon.gameObject.SetActive (true);
		}
		else
		{
			m_window.OnRemove (this);// このセルを解除する。
		}
	}

	#endregion
}
