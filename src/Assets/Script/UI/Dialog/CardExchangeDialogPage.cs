/*
 * Fills one page of up to six destination cells from a list of cards and hides the cells left
 * over. Cells report icon taps back here, and the page sends them on to the dialog with the flag
 * set to false. Cells also report slides, which go to the callback given to SetOnSlide. That
 * callback must be set before any slide arrives, because OnSlide calls it without a check.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CardExchangeDialogPage : MonoBehaviour
{
	/*******************************************
									定数
	 *******************************************/
	public const int CELL_MAX = 6;	//!< 最大数


	/*******************************************
						インスペクター上で代入
	 *******************************************/
	[SerializeField]	private CardExchangeDialogDestCell[]	m_cells = null;	//!< Cell配列
	
	/*******************************************
									メンバ変数
	 *******************************************/
	private Action<bool> m_onSlide = null;	//!< スライド時のコールバック
	/// <summary>
	/// Set by Initialize and only read through Index.
	/// </summary>
	private int m_index = 0;				//!< インデックス
	
	private CardExchangeDialog m_dialog = null;	//!< ダイアログクラス


	/*******************************************
									外部から呼ぶ
	 *******************************************/

	//----------------------------------------
	//! インデックス取得
	//----------------------------------------
	public int Index {
		get {
			return m_index;
		}
	}

	//----------------------------------------
	//! 初期化
	//----------------------------------------
	public void Initialize(CardExchangeDialog dialog, int index, List<CardData> targetCardDataList)
	{
		// ダイアログ保存
		m_dialog = dialog;
		
		// インデックス保存
		m_index = index;
		
		// 初期化
		if (targetCardDataList != null && targetCardDataList.Count > 0)
		{
			// Cards past CELL_MAX are skipped, and m_cells needs at least CELL_MAX entries for the
			// hiding loop below.
			for (int i = 0; i < targetCardDataList.Count; ++ i)
			{
				if (i < CELL_MAX)
				{
					m_cells[i].Setup(this, targetCardDataList[i]);
					m_cells[i].gameObject.SetActive(true);
				}
				else
				{
					break;
				}
			}
			
			// With 4 cards, cells 0 to 3 are shown and cells 4 and 5 are hidden; with 6 or more
			// cards this loop does not run. A null or empty list leaves every cell as it was.
			for (int i = targetCardDataList.Count; i < CELL_MAX; ++ i)
			{
				m_cells[i].gameObject.SetActive(false);
			}
		}
	}
	
	//----------------------------------------
	//! スライド時のコールバック設定
	//----------------------------------------
	public void SetOnSlide(Action<bool> onSlide)
	{
		m_onSlide = onSlide;
	}
	
	//----------------------------------------
	//! スライドしたかどうか
	//----------------------------------------
	public void OnSlide(bool forward)
	{
		// Invokes the stored callback directly, so it must not be null here.
		m_onSlide(forward);
	}


	/*******************************************
									プライベート
	 *******************************************/
	//@{
	//----------------------------------------
	//! アイコンが押された
	//----------------------------------------
	public void OnPressedIcon(CardData data)
	{
		if (m_dialog != null)
		{
			// false marks the tap as coming from the destination side; the source cell passes
			// true.
			m_dialog.OnPressedIcon(data, false);
		}
	}
	//@}
}
