/*
 * Tracks a zero-based current page from 0 to maxPage inclusive and shows it one-based as "n/m".
 * The first and previous buttons are hidden on page 0, and the next and last buttons on the final
 * page. Initialize must run before any page move. The four page buttons and the numeric page
 * dialog all go through MovePage, which clamps the target, does nothing while disabled or when the
 * page would not change, and calls the callback only after a real move. Undo reverts to the page
 * before the last move without calling the callback.
 */
using System;
using UnityEngine;

/// <summary>
/// 烙印ページ送りコントローラー
/// </summary>
public class StampEditPageController : MonoBehaviour
{

	[SerializeField]
	private SysFontText m_pageText;

	[SerializeField]
	private GameObject m_topPageButton;

	[SerializeField]
	private GameObject m_prevPageButton;

	[SerializeField]
	private GameObject m_nextPageButton;

	[SerializeField]
	private GameObject m_endPageButton;

	/// <summary>
	/// Updated only by MovePage, so calling Undo twice in a row stays on the same restored page.
	/// </summary>
	private int m_beforePage;

	private int m_currentPage;

	public int CurrentPage
	{
		get {return m_currentPage;}
	}

	private int m_maxPage;

	private Action<int> m_onPageMoved;

	public void Initialize(int maxPage, Action<int> onPageMoved)
	{
		m_beforePage = 0;
		m_currentPage = 0;
		// maxPage is the last index, not the count: three pages mean maxPage 2, and the first page
		// shows "1/3".
		m_maxPage = maxPage;
		m_onPageMoved = onPageMoved;

		UpdatePageText();
		UpdatePageButtons();

		this.enable = true;
	}

	/// <summary>
	/// Does not check the enable flag and does not call the page-moved callback.
	/// </summary>
	public void Undo()
	{
		m_currentPage = m_beforePage;
		UpdatePageText();
		UpdatePageButtons();
	}

	private bool enable = true;

	public void SetEnable( bool enable)
	{
		this.enable = enable;
	}

	private void MovePage(int nextPage)
	{
		if (!enable)
		{
			return;
		}
		// For example, OnNextPage on the last page clamps back to the same page and returns
		// without calling the callback.
		nextPage = Mathf.Clamp(nextPage, 0, m_maxPage);
		if (m_currentPage == nextPage)
		{
			return;
		}

		m_beforePage = m_currentPage;
		m_currentPage = nextPage;
		UpdatePageText();
        UpdatePageButtons();

		if (m_onPageMoved != null)
		{
			m_onPageMoved(m_currentPage);
		}
	}

	private void UpdatePageText()
	{
		m_pageText.Text = String.Format("{0}/{1}", m_currentPage + 1, m_maxPage + 1);
	}

	private void UpdatePageButtons()
	{
		m_topPageButton.SetActive(m_currentPage != 0);
		m_prevPageButton.SetActive(m_currentPage != 0);
		m_nextPageButton.SetActive(m_currentPage != m_maxPage);
		m_endPageButton.SetActive(m_currentPage != m_maxPage);
	}

	private void OnPrevPage()
	{
		MovePage(m_currentPage - 1);
	}

	private void OnTopPage()
	{
		MovePage(0);
	}

	private void OnNextPage()
	{
		MovePage(m_currentPage + 1);
	}

	private void OnEndPage()
	{
		MovePage(m_maxPage);
	}

	private void OnPressedPageChangeDialog()
	{
		PageChangeDialog dialog = ((GameObject)Instantiate(Resources.Load("Prefabs/System/PageChangeDialog"))).GetComponent<PageChangeDialog>();
		dialog.transform.parent = this.transform;
		dialog.transform.localPosition = new Vector3(0f,0f,-100f);
		dialog.transform.localScale = Vector3.one;

		PageChangeDialog.InitData initData = new PageChangeDialog.InitData();
		initData.curPage = m_currentPage + 1;
		// figureMax is the digit count of the page total: maxPage 99 gives "100", which is 3
		// digits.
		initData.figureMax = ("" + (m_maxPage + 1)).Length;
		initData.pageMax = m_maxPage + 1;
		initData.pageMin = 1;
		initData.isAutoClose = true;

		// Swiping stays off while the dialog is open and comes back on whatever the result; the
		// dialog's one-based number is turned back into a clamped zero-based page.
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
		dialog.Initialize(initData,
			(PageChangeDialog.Result _result, int _num) => {
				int targetPage = Mathf.Clamp(_num - 1, 0, m_maxPage);
				EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
				if (_result == PageChangeDialog.Result.OK)
				{
					MovePage(targetPage);
				}
		});
	}

}
