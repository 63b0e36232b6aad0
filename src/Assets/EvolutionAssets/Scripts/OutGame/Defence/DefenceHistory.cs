/*
 * Shows paged defence history for the history scene. LoadNetworkData stores the callback and loads
 * page 0; the request completes at once with result 1, null info and an empty list, so the no-data
 * text shows and the callback fires. The back button switches to the ranking scene once.
 */
using System.Collections.Generic;
using UnityEngine;

public class DefenceHistory : IDefenceScene
{
	private static readonly int DATA_PER_PAGE = 10;

	// UI情報
	[SerializeField] private GameObject m_swipeCtrl = null;
	[SerializeField] private EX2D_Button m_rightArrow = null;
	[SerializeField] private EX2D_Button m_leftArrow = null;
	[SerializeField] private SysFontText m_pageText = null;
	[SerializeField] private SysFontText m_noDataText = null;

	// 取得データ
	private bool m_isBlock = false;
	private int m_curPage = 0;
	private int m_maxPage = 0;
	private int m_loadPageNo;
	private DefenceHistoryInfoData m_info;
	private List<DefenceHistoryData> m_historyList;


	// 初期化
	public override void Initialize()
	{
		m_isBlock = false;
		m_curPage = 0;
	}


	// シーン開始時に
	public override void OnFadeInCompleted()
	{
	}


	// 通信
	public override void LoadNetworkData(System.Action act)
	{
		m_networkCallBack = act;
		LoadHistory(0);
	}

	// 通信中
	private void LoadHistory(int pageNo)
	{
		m_loadPageNo = pageNo;
		RequestLoadHistory();
	}


	// 通信リクエスト
	private void RequestLoadHistory()
	{
		LoadNetworkDataComplete(
			1,
			null,
			new List<DefenceHistoryData>()
		);
	}

	// 通信処理後
	private void LoadNetworkDataComplete(
		int result,
		DefenceHistoryInfoData info,
		List<DefenceHistoryData> list
	)
	{
		// エラー処理
		if (result < 0)
		{
			// A negative result returns before the stored callback is invoked, so the caller is
			// not notified.
			return;
		}

		// スクロールリスト情報設定
		m_info = info;
		m_historyList = list;

		// ページあたりのデータ数を割る
		if (m_info != null)
		{
			// Pages are zero-based: 25 entries give (25-1)/10 = 2, shown as "1/3"; 10 entries give
			// page 0 only.
			m_maxPage = (m_info.entryCount - 1) / DATA_PER_PAGE;
		}
		else
		{
			m_maxPage = 0;
		}

		// ページ表示設定
		SetPage();

		// 通信終了時に呼ばれるやつ
		if (m_networkCallBack != null)
		{
			m_networkCallBack();
		}
	}


	// ボタンイベント
	private void OnPressedBack(EX2D_Button button)
	{
		if (m_isBlock)
		{
			return;
		}
		// Set before the scene change so repeated presses do nothing until Initialize clears it.
		m_isBlock = true;

		DefenceManager.GetInstance().ChangeScene(DefenceManager.Scene.RANKING);
	}

	private void OnPressedPageNext(EX2D_Button button)
	{
		if (m_isBlock)
		{
			return;
		}
	}

	private void OnPressedPagePrev(EX2D_Button button)
	{
		if (m_isBlock)
		{
			return;
		}
	}


	// ページ表示
	private void SetPage()
	{
		if (m_info == null || m_info.entryCount <= 0)
		{
			m_noDataText.gameObject.SetActive(true);
			m_pageText.gameObject.SetActive(false);
		}
		else
		{
			m_noDataText.gameObject.SetActive(false);
			m_pageText.gameObject.SetActive(true);
			// Both numbers are shown one-based.
			m_pageText.Text = (m_curPage + 1).ToString() + "/" + (m_maxPage + 1).ToString();
		}
	}
}
