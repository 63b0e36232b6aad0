/*
 * Source-side cell of the exchange dialog: it shows an EditCardInfo as a simple icon and reports
 * taps to the dialog with the flag set to true. Initialize can be called more than once, since the
 * icon is created once and then set up again.
 */
using UnityEngine;

public class CardExchangeDialogSourceCell : CardCellBase
{
	/*******************************************
									メンバ変数
	 *******************************************/
	private CardExchangeDialog m_dialog		= null;	//!< クラス
	
	//! アイコン
	private EditCardIconSet m_icon = null;
	

	/*******************************************
									外部から呼ぶ
	 *******************************************/

	//----------------------------------------
	//! 初期化
	//----------------------------------------
	public void Initialize(CardExchangeDialog dialog, EditCardInfo info)
	{
		m_dialog	= dialog;		// クラス取得
		CurrentInfo = info;			// カードを保存
		
		// アイコン作成
		if (m_icon == null)
		{
			// Created through the base-class helper, offset by -1 on z, and then attached under
			// this cell at unit scale.
			m_icon = CreateIconSetS(new Vector3(0, 0, -1), 1f);
			m_icon.transform.parent = transform;
			m_icon.transform.localScale = Vector3.one;
		}
		
		// アイコン登録
		m_icon.InitializeAsSimple(CurrentInfo);
		// Activated again on every Initialize, so a hidden icon becomes visible when the cell is
		// set up again.
		m_icon.gameObject.SetActive(true);
	}


	/*******************************************
									プライベート
	 *******************************************/

	//----------------------------------------
	//! アイコンが押された
	//----------------------------------------
	private void OnPressedIcon()
	{
		if (m_dialog != null)
		{
			// Passes the info saved by the last Initialize.
			m_dialog.OnPressedIcon(CurrentInfo, true);
		}
	}
}
