/*
 * Shows a page-number picker, initialized with a current page, range and digit count, and reports
 * the chosen page through a close callback. Initialize must run before either button handler,
 * since both read the stored data and callback. OK checks the entered number against the range and
 * opens an error dialog instead of closing when it falls outside. Either button may then destroy
 * the dialog, depending on the auto-close flag.
 */
using UnityEngine;

/// <summary>
/// ページ変更ダイアログ
/// </summary>
public class PageChangeDialog : MonoBehaviour 
{
	#region 定義
	/// <summary>
	/// 処理結果
	/// </summary>
	public enum Result
	{
		Ok,
		Cancel,
		/// <summary>
		/// Aliases share the values of Ok and Cancel, so comparisons treat them as equal.
		/// </summary>
		OK = Ok,
		YES = Ok,
		CLOSE = Cancel,
	}

	/// <summary>
	/// ダイアログが閉じられた時に呼び出されるデリゲート
	/// </summary>
	/// <param name="result">処理結果</param>
	/// <param name="selectPage">選択されたページ数</param>
	public delegate void OnClose(Result result, int selectPage);

	/// <summary>
	/// 初期化データ
	/// </summary>
	public class InitData
	{
		public int curPage;				// 現在のページ
		public int pageMin;				// ページ数の最小値
		public int pageMax;				// ページ数の最大値
		public int figureMax;			// ページ数の桁数
		public bool isAutoClose;		// 自動でクローズするかどうか
	}
	#endregion
	#region メンバ変数
	[SerializeField]
	private PageChangeCtrl m_numberRoot;	// ページャ
	[SerializeField]
	private GameObject m_rightArrow;
	[SerializeField]
	private GameObject m_leftArrow;
	private InitData m_data;				// 初期化データ
	private OnClose m_onClose;				// クローズ時デリゲート
	#endregion

#region 初期化処理
	/// <summary>
	/// 初期化処理
	/// </summary>
	public void Initialize(PageChangeDialog.InitData _data, OnClose _onClose)
	{
		m_data = _data;
		m_onClose = _onClose;

		m_numberRoot.Initialize(m_data.curPage, m_data.pageMin, m_data.pageMax, m_data.figureMax);
		// Arrows move toward the center by 30 per extra digit plus 38, e.g. figureMax 3 gives 98;
		// the offset is added to the current position.
		m_rightArrow.transform.localPosition += new Vector3(-1, 0, 0) * (30 * (m_data.figureMax - 1) + 38);
		m_leftArrow.transform.localPosition += new Vector3(1, 0, 0) * (30 * (m_data.figureMax - 1) + 38);
	}
#endregion
#region イベントリスナー
	/// <summary>
	/// ＯＫボタンが押された時の処理
	/// </summary>
	/// <param name="_btn">EX2Dボタンコンポーネント</param>
	private void OnButtonOK(EX2D_Button _btn)
	{
		var cur = m_numberRoot.GetNumber();
		if(cur < m_data.pageMin || cur > m_data.pageMax)
		{
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			DialogManager dm = EL_Singleton<DialogManager>.GetInstance();
			// Inside this branch, cur <= pageMax means the number is below pageMin, so the "under"
			// message is chosen; otherwise it is "over".
			dm.SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString((cur <= m_data.pageMax) ? "PRESENT_PAGE_UNDER" : "PRESENT_PAGE_OVER"));
			dm.SetAutoDestroy(true);
			dm.SetOnCloseCompleteDelegate((int _result) => { return; });
			return;
		}

		// クローズ時デリゲートで結果返却
		if(m_onClose != null)
		{
			m_onClose(PageChangeDialog.Result.Ok, m_numberRoot.GetNumber());
		}
		AutoDestroy();
	}

	/// <summary>
	/// 閉じるボタンが押された時の処理
	/// </summary>
	/// <param name="_btn">EX2Dボタンコンポーネント</param>
	private void OnButtonClose(EX2D_Button _btn)
	{
		if(m_onClose != null)
		{
			// Cancel passes the current number unchecked, so it may lie outside the range.
			m_onClose(PageChangeDialog.Result.Cancel, m_numberRoot.GetNumber());
		}
		AutoDestroy();
	}
#endregion
#region プライベート関数
	/// <summary>
	/// 必要に応じて自動で削除します
	/// </summary>
	private void AutoDestroy()
	{
		// When false, the dialog stays open after a button press.
		if(m_data.isAutoClose)
		{
			Destroy(gameObject);
		}	
	}
#endregion
}
