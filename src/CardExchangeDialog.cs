/*
 * Confirmation dialog for a card exchange. It lists the reward cards six to a page with swipe and
 * arrow paging and, when source cards are given, shows them with Yes and No buttons; without
 * source cards only an OK button and a different frame size appear. Initialize chooses the layout,
 * writes the card count and group name, builds page 0 and sets the arrows. Paging keeps two page
 * objects and swaps and reuses them on each slide. Buttons, swipes and icon taps check the lock
 * flag; a button sets it and closes with 1 or 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardExchangeDialog : DialogBase
{
	private const float SOURCE_INFORMATION_DIALOG_FRAME_HEIGHT = 700.0f;					//!< ダイアログの背景の高さ(素材展開中)
	private const float DESTONLY_INFORMATION_DIALOG_FRAME_HEIGHT = 450.0f;				//!< ダイアログの背景の高さ(素材非展開中)
	private const float SOURCE_INFORMATION_DIALOG_FRAME_POSY = -35.0f;					//!< ダイアログの背景のY座標(素材展開中)
	private const float DESTONLY_INFORMATION_DIALOG_FRAME_POSY = -80.0f;					//!< ダイアログの背景のY座標(素材非展開中)
	
	private const float DESTONLY_INFORMATION_DIALOG_POSY = 100.0f;							//!< ダイアログ全体のY座標(素材非展開中)

	/// <summary>
	/// sourceCardInfo decides the layout: null or empty means only the reward layer with the OK
	/// button.
	/// </summary>
	public class SetupParam
	{
		public List<EditCardInfo>	sourceCardInfo;		// 素材者のカードの表示に使う素材者のカード群
		public List<CardData>		destCardData;		// 特典カード
		public string				groupName;			// 素材、特典カードのタイトル等に使うグループ名
	}

	[SerializeField]
	private GameObject						m_buttonYes					= null;							//!< 送る用ボタン
	[SerializeField]
	private GameObject						m_buttonNo					= null;							//!< 送らないボタン
	[SerializeField]
	private GameObject						m_buttonOK					= null;							//!< OK用ボタン

	[SerializeField]
	private GameObject						m_arrowL					= null;							//!< 特典カード表示ページめくり用左矢印
	[SerializeField]
	private GameObject						m_arrowR					= null;							//!< 特典カード表示ページめくり用右矢印
	[SerializeField]
	private Transform						m_destMainRoot				= null;							//!< 特典カード表示を表示している領域の親
	[SerializeField]
	private Transform						m_destLeftRoot				= null;							//!< 特典カード表示を表示している領域のうち、m_destMainRootよりも左にある領域の親
	[SerializeField]
	private Transform						m_destRightRoot				= null;							//!< 特典カード表示を表示している領域のうち、m_destMainRootよりも右にある領域の親

	[SerializeField]
	private GameObject						m_sourceRoot				= null;							//!< 素材カード表示の親オブジェクト
	[SerializeField]
	private CardExchangeDialogSourceCell[]	m_sourceCells				= null;							//!< 素材カード表示のカードセル群

	[SerializeField]
	private SysFontText						m_destCardNumFontText;												//!< 特典カードの枚数表示
	
	[SerializeField]
	private SysFontText						m_sourceAlertFontText;												//!< 素材展開時のメッセージ
	
	[SerializeField]
	private SysFontText						m_destAlertFontText;												//!< 素材非展開時のメッセージ
	
	[SerializeField]
	private SysFontText						m_destEventTitleFontText;											//!< 特典カードグループの名前


	private CardExchangeDialogPage	m_currentPage;	//!< 特典カードごとのページングをしていることを仮定して、何ページ目かを保持
	private CardExchangeDialogPage	m_prevPage;		//!< ページング時に、m_currentPageがどうであっても必ず遷移前に用いたページを参照できるように用いる
	/// <summary>
	/// Required by most methods; Initialize must run before any paging or button handling.
	/// </summary>
	private SetupParam				m_param;
	private CardExchangeScene		m_scene;
	/// <summary>
	/// Set by the first accepted button press so later presses, swipes and icon taps are ignored;
	/// SetLock can also change it.
	/// </summary>
	private bool					m_isLock;

	public void Initialize(CardExchangeScene scene, SetupParam param)
	{
		m_scene = scene;
		m_param = param;
		
		// 素材面
		bool isSource = IsShowSourceCell();
		// param must be non-null: IsShowSourceCell and the page code read m_param without checking
		// it.
		if (isSource == false) {
			DisableSourceInformation();
		} else {
			SetupSourceInformation();
		}
		
		// 特典面
		m_destCardNumFontText.gameObject.SetActive(true);
		// Shows 0 when the reward list is missing.
		int destNum = 0;
		if(param != null && param.destCardData != null)
		{
			destNum = param.destCardData.Count;
		}
		m_destCardNumFontText.Text = string.Format(GameString.GetString("CARD_EXCHANGE_DIALOG_DEST_CARD_NUM"), destNum);
		
		if(param != null)
		{
			m_destEventTitleFontText.Text = param.groupName;
		}
		
		// 最初のページを作る
		m_currentPage = CreatePage(0);
		
		// Needs m_currentPage, so it runs after the first page is created.
		RefreshArrow();
	}

	protected override void ChangeState( int _state )
	{
		base.ChangeState( _state );
		
		// All three buttons are toggled, including the ones hidden by the current layout; outside
		// OPEN and WAIT none respond.
		switch( state ) {
			case STATE_OPEN:
			case STATE_WAIT:
				m_buttonYes.GetComponent<EX2D_Button>().ButtonEnable = true;
				m_buttonNo.GetComponent<EX2D_Button>().ButtonEnable = true;
				m_buttonOK.GetComponent<EX2D_Button>().ButtonEnable = true;
				break;
			default:
				m_buttonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
				m_buttonNo.GetComponent<EX2D_Button>().ButtonEnable = false;
				m_buttonOK.GetComponent<EX2D_Button>().ButtonEnable = false;
				break;
		}
	}

	#region 特典カード表示関連の制御
	
	// ページを新規に生成する
	private CardExchangeDialogPage CreatePage(int pageNum)
	{
		// Each page is a new prefab instance placed at the center of the main root.
		GameObject page = Instantiate(Resources.Load("Prefabs/EditCard/CardExchange/CardExchangeDialogPage")) as GameObject;
		CardExchangeDialogPage pageComp = page.GetComponent<CardExchangeDialogPage>();
		pageComp.Initialize(this, pageNum, GetCardDataListInPage(pageNum));
		pageComp.SetOnSlide(OnSlideForPage);
		page.transform.parent = m_destMainRoot;	// 特典カードのページングで使える領域の親に設定する
		page.transform.localPosition = Vector3.zero;
		return pageComp;
	}
	
	// ページに式を諸専選ぶ特典カードのリストを取得する
	private List<CardData> GetCardDataListInPage(int pageNum)
	{
		List<CardData> list = new List<CardData>();
		// Six cards per page: page 2 starts at index 12, and with 14 cards it holds indexes 12 and
		// 13.
		int start = pageNum * 6;				// ページ番号からページを戦闘から数えて何番目のデータが先頭かを取り出す
		for (int i = start; i < m_param.destCardData.Count && i < start + 6; i++) {
			list.Add(m_param.destCardData[i]);
		}
		return list;
	}
	// 指定のページの特典カードのデータがあるかどうか
	private bool ExistCardDataListInPage(int pageNum)
	{
		int start = pageNum * 6;				// ページ番号からページを戦闘から数えて何番目のデータが先頭かを取り出す
		// A negative page or one starting past the end has no data, e.g. 12 cards and page 2 gives
		// start 12, which is false; with no cards even page 0 fails.
		return ((0 <= start) && (start < m_param.destCardData.Count));
	}
	
	// ページを更新する
	private CardExchangeDialogPage RefreshPage(CardExchangeDialogPage target, int pageNum)
	{
		// Reusing the page saves creating a second prefab each time; only the first slide creates
		// one.
		if ( target == null ) {					// 無いから新規作成、あったから初期化
			target = CreatePage(pageNum);
		} else {
			target.Initialize(this, pageNum, GetCardDataListInPage(pageNum));
		}
		return target;
	}
	
	// 特典カードに含まれるスワイプが起こったとき
	private void OnSlideForPage(bool forward)
	{
		// ロックチェック
		if (m_isLock) {
			return;			// 排他
		}
		
		// 動作
		if (forward) {
			// A forward swipe behaves like the right arrow.
			OnButtonRightPage();	// 右端 → 左へ操作
		} else {
			OnButtonLeftPage();		// 左端 → 右へ操作
		}
	}
	
	// 右ボタンを押下
	private void OnButtonRightPage()
	{
		// The move happens only if the next page has cards, so the last page stops paging.
		int newIndex = m_currentPage.Index + 1;		// 右ボタンを押下した時点で、何ページ目を表示すべきかを計算しておく
		
		if (!ExistCardDataListInPage(newIndex)) {						// ページがある場合のみ動く
			return;
		}
		
		SlideTo(newIndex);							// ページのスライドを開始する
	}
	// 左ボタンを押下
	private void OnButtonLeftPage()
	{
		int newIndex = m_currentPage.Index - 1;		// 左ボタンを押下した時点で、何ページ目を表示すべきかを計算しておく
		
		if (!ExistCardDataListInPage(newIndex)) {						// ページがある場合のみ動く
			return;
		}
		
		SlideTo(newIndex);							// ページのスライドを開始する
	}
	
	// 指定のページに遷移する(予め、遷移対象のページカードデータがあることを検証してある事
	private void SlideTo(int pageNo, bool immediate = false)
	{
		// The caller has already checked that the target page has data.
		int currentPage = m_currentPage.Index;
		if (pageNo == currentPage) {					// 同じ場合は実行不要
			return;
		}
		
		bool isForward = (pageNo > currentPage);
		
		// 比較用に前回のページを参照しない限り、遷移演出ができないので、遷移前のページを参照しておく
		var removePage = m_prevPage;					// 遷移前のも再利用前提にはするが、比較のために使ってしまう前に取り出しておく
		m_prevPage = m_currentPage;						// 遷移前のページとして遷移前のページを覚えておく
		m_currentPage = RefreshPage(removePage, pageNo);	// 遷移先のページを作る(遷移前のものを再利用する)
		
		// 対象ページを動かして中央を見せる表示を動かす
		ExecSlide(isForward, immediate);
	}

	// システム／ユーザーからの操作で、ページング実行。
	// 強制実行であることを前提に加えてハードコーディングで実行するためスワイプを手で行ったときと切り替わり方が異なる(管理外の場所を動く為挙動が変)
	// ユーザはスワイプにより切り替わり、開発者はボタンを押下することを想定。どちらもこれで操作できるが、必要に応じて使い分ける
	private void ExecSlide(bool isForward, bool immediate)
	{
		float nextHidePosX;						// 切り替わり後非表示になっているページが、切り替わり前は表示される位置論理値で取得する。
		float nextShowPosX;						// 切り替わり後表示されているページが、切り替わり前は非表示の位置
		
		if (isForward) {			// {左(表示→非表示)だけ,右(非表示→表示)だけ取得するより対象の座標の値を得るか}しか基準値がとれない
			// Forward means the old page leaves toward the left root and the new page enters from
			// the right root; backward is the reverse.
			nextHidePosX = m_destLeftRoot.localPosition.x;
		} else {
			nextHidePosX = m_destRightRoot.localPosition.x;
		}
		
		if (isForward) {			// {左(表示→非表示)だけ,右(非表示→表示)だけ取得するより対象の座標の値を得るか}しか基準値がとれない
			nextShowPosX = m_destRightRoot.localPosition.x;
		} else {
			nextShowPosX = m_destLeftRoot.localPosition.x;
		}
		
		if (immediate) {							// 即時反映
			// The immediate path moves pages at once with no tween and checks that m_prevPage
			// exists.
			if (m_prevPage != null) {
				Vector3 posPrev = m_prevPage.transform.localPosition;
				m_prevPage.transform.localPosition = new Vector3(nextHidePosX, posPrev.y, posPrev.z);	// 非表示にする
			}
			m_currentPage.transform.localPosition = Vector3.zero;						// 表示する
			RefreshArrow();
		} else {									// ページをスライドする演出
			// Stopping tweens first makes a slide started during another replace it instead of
			// stacking moves.
			iTween.Stop(m_prevPage.gameObject);
			iTween.MoveTo(m_prevPage.gameObject,iTween.Hash( "time" , OPEN_TIME , "x" , nextHidePosX , "islocal" , true ));	// 現在のページ(＝m_prevPage)をスライドする
			
			iTween.Stop(m_currentPage.gameObject);
			// The new page is placed at the entry side before tweening to the center so it slides
			// in from that edge.
			m_currentPage.transform.localPosition = new Vector3(nextShowPosX, 0f, 0f);	// read for displaying in correct position.
			iTween.MoveTo(m_currentPage.gameObject,iTween.Hash( "time" , OPEN_TIME , "x" , 0 , "islocal" , true ));	// 新しく表示したいページ(＝ m_currentPage)をスライドする
			
			RefreshArrow();
		}
	}
	
	#endregion


	#region 素材カード表示の制御

	// 素材カードを表示できるようにする
	private void SetupSourceInformation()
	{
		// With no cells, or more source cards than cells, nothing is set up and the buttons, frame
		// and texts stay as in the prefab.
		if (m_sourceCells == null		// データをセルに反映する前提なのでセルの数が0以下はありえない(配置検討前として、nullかどうか検証)
		 || m_sourceCells.Length <= 0	// セルを使うんだから0以下はありえないはず
		 || m_param.sourceCardInfo.Count > m_sourceCells.Length) {	// セルの数以上の素材は使われないので、許容外
			return;
		}
		
		// 素材の数だけ、使うセルを初期化する
		for (int i = 0; i < m_sourceCells.Length; i++) {
			// Cells beyond the number of source cards are hidden.
			if (i < m_param.sourceCardInfo.Count) {						//!< セルの数が分かっているともにデータが爆発しない事をユーチャック
				m_sourceCells[i].Initialize(this, m_param.sourceCardInfo[i]);
			} else {
				m_sourceCells[i].gameObject.SetActive(false);	//!< 使わなくて良いセルは非表示にしておく(特定パターンでは使われれるため
			}
		}
		
		// The frame is taller and moved for the source layout.
		if (Frame != null) {												// 素材展開中専用トーンの背景に切り替える
			Frame.transform.localPosition = new Vector3(Frame.transform.localPosition.x, SOURCE_INFORMATION_DIALOG_FRAME_POSY, Frame.transform.localPosition.z);
			Frame.height = SOURCE_INFORMATION_DIALOG_FRAME_HEIGHT;
		}
		m_buttonOK.SetActive(false);										// 素材展開中専用ボタンに切り替える
		m_buttonYes.SetActive(true);
		m_buttonNo.SetActive(true);
		
		m_sourceAlertFontText.gameObject.SetActive(true);
		m_destAlertFontText.gameObject.SetActive(false);
		
		m_sourceAlertFontText.Text = GameString.GetString("CARD_EXCHANGE_DIALOG_ALERT_2");
	}
	
	// 素材カードを非表示にする
	private void DisableSourceInformation()
	{
		// 素材ルートを閉じる
		m_sourceRoot.SetActive(false);

		if (Frame != null) {												// 素材非展開時専用トーンの背景に切り替える
			Frame.transform.localPosition = new Vector3(Frame.transform.localPosition.x, DESTONLY_INFORMATION_DIALOG_FRAME_POSY, Frame.transform.localPosition.z);
			Frame.height = DESTONLY_INFORMATION_DIALOG_FRAME_HEIGHT;
		}
		m_buttonOK.SetActive(true);											// 素材非展開時専用ボタンに切り替える
		m_buttonYes.SetActive(false);
		m_buttonNo.SetActive(false);
		
		m_sourceAlertFontText.gameObject.SetActive(false);
		m_destAlertFontText.gameObject.SetActive(true);
		
		m_destAlertFontText.Text = GameString.GetString("CARD_EXCHANGE_DIALOG_ALERT_1");
		
		// Without the source layer the whole dialog is moved up to 100 on Y.
		transform.localPosition = new Vector3(transform.localPosition.x, DESTONLY_INFORMATION_DIALOG_POSY, transform.localPosition.z);
	}

	#endregion
	
	// 特典カード表示関連の矢印の表示をリフレッシュする
	private void RefreshArrow()
	{
		// Each arrow is shown only when the neighbouring page has cards.
		m_arrowR.SetActive(ExistRightPage());
		m_arrowL.SetActive(ExistLeftPage());
	}
	
	// 右に動かせる特典カードのページがあるかどうか
	private bool ExistRightPage()
	{
		int current = m_currentPage.Index;
		int right = current + 1;
		return ExistCardDataListInPage(right);
	}
	
	// 左に動かせる特典カードのページがあるかどうか
	private bool ExistLeftPage()
	{
		int current = m_currentPage.Index;
		int left = current - 1;
		return ExistCardDataListInPage(left);
	}


	// 素材展開中、画面を埋める「OKボタン」押下
	private void OnOKButtonPressed(EX2D_Button button)
	{
		// 操作が行える状態かどうか ( 素材ありの状態OK、素材なしの状態入力可能になる – これで矢印ボタンの改変も防げるはず )
		if( state != CardExchangeDialog.STATE_OPEN && state != CardExchangeDialog.STATE_WAIT && state != CardExchangeDialog.STATE_INIT ) {
			return;
		}
		if (m_isLock) {
			return;
		}
		// Locking before Close keeps a second press from closing again.
		m_isLock = true;
		
		// ダイアログを閉じる
		Close( 1 );
	}

	// 素材選択中、下部ボタン2択の「Yes」押下
	private void OnYesButtonPressed(EX2D_Button button)
	{
		// 操作が行える状態かどうか ( 素材ありの状態OK、素材なしの状態入力可能になる – これで矢印ボタンの改変も防げるはず )
		if( state != CardExchangeDialog.STATE_OPEN && state != CardExchangeDialog.STATE_WAIT && state != CardExchangeDialog.STATE_INIT ) {
			return;
		}
		if (m_isLock) {
			return;
		}
		m_isLock = true;
		
		// ダイアログを閉じる ( 1 → はい押止した時 )
		Close( 1 );
	}

	// 素材選択中、下部ボタン2択の「No」押下
	private void OnNoButtonPressed(EX2D_Button button)
	{
		// 操作が行える状態かどうか ( 素材ありの状態OK、素材なしの状態入力可能になる – これで矢印ボタンの改変も防げるはず )
		if( state != CardExchangeDialog.STATE_OPEN && state != CardExchangeDialog.STATE_WAIT && state != CardExchangeDialog.STATE_INIT ) {
			return;
		}
		if (m_isLock) {
			return;
		}
		// No closes with 0, while Yes and OK both close with 1.
		m_isLock = true;
		
		// ダイアログを閉じる ( 0 → いいえ押下した時 )
		Close( 0 );
	}

	/// <summary>
	/// 特典・素材ともにイベント通知
	/// </summary>
	/// <param name="data">Card data.</param>
	/// <param name="hasCard">Whether the card is owned.</param>
	public void OnPressedIcon(CardData data, bool hasCard)
	{
		if (m_isLock) {
			return;
		}
		
		if (data == null || m_scene == null) {
			return;
		}
		
		// Owned cards open the picture-book view, unowned ones the follower detail view.
		cardStatusView.TYPE type = cardStatusView.TYPE.PICTBOOK;
		
		// 所持していないカードの火の情報を見せる
		if (hasCard == false) {
			type = cardStatusView.TYPE.FOLLOWER_DETAIL;
		}
		
		m_scene.RequestCardDetail(data, type);
	}
	
	/// <summary>
	/// Same rule as the CardData overload, for source cards passed as EditCardInfo.
	/// </summary>
	public void OnPressedIcon(EditCardInfo data, bool hasCard)
	{
		if (m_isLock) {
			return;
		}
		
		if (data == null || m_scene == null) {
			return;
		}
		
		cardStatusView.TYPE type = cardStatusView.TYPE.PICTBOOK;
				
		// 所持していないカードの火の情報を見せる
		if (hasCard == false) {
			type = cardStatusView.TYPE.FOLLOWER_DETAIL;
		}
		
		m_scene.RequestCardDetail(data, type);
	}

	/// <summary>
	/// 素材レイヤーを開くかどうか
	/// （素材レイヤーを開かなくてよいのは、特典カードの表示レイヤーの表示だけを依頼する場合）
	//  YES/NOどっちでも良い場合は、すべてレイヤーを開く
	//  YES/NOのどちらかしか欲しないパターンのみ、特典レイヤーの表示のお伺い書にする
	/// </summary>
	/// <returns><c>true</c>, if show source cell was ised, <c>false</c> otherwise.</returns>
	public bool IsShowSourceCell()
	{
		// A null or empty source list returns false, which leads Initialize to
		// DisableSourceInformation.
		return (m_param.sourceCardInfo != null && m_param.sourceCardInfo.Count > 0);
	}
	
	public void SetLock(bool flag)
	{
		// A true value blocks the buttons, paging swipes and icon taps.
		m_isLock = flag;
	}
	
	public bool IsLock()
	{
		return m_isLock;
	}
}
