/*
 * Shows the normal mission list inside the travel journal, built on AbstractRewardWindow's paged
 * reward list. Initialize gets the NormalMissionController from the parent object and takes the
 * legend toggle callback from MissionManager. It then sets up the scroll list, fills the base
 * list, and routes each list item's get and detail buttons to that controller. Each page
 * navigation handler records a move type, which pageMoveAction later reads to pick the animation
 * played before the next page's items are shown. Opening and closing the card status view toggles
 * objects through MissionManager.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 旅の館通常ミッションウィンドウ
/// </summary>
public class NormalMissionWindow : AbstractRewardWindow {
    /// <summary>
    /// Items per page, returned by ListNumPerPage.
    /// </summary>
    public const int LIST_NUM = 20;


    //-----------------------------------------------------------
    // パブリック関数
    //-----------------------------------------------------------
	[SerializeField] private GameObject m_scrollView;
	[SerializeField] private GameObject m_scrollList;
	[SerializeField] private GameObject m_receiveTogetherButton;	// 一括受け取りボタンのGo
	private NormalMissionController m_normalMissionCtrl;
	/// <summary>
	/// Set by SetTapLegendButtonAct from Initialize; may stay null, so callers check it first.
	/// </summary>
	private MissionManager.OnLegendModeTapDelegate m_onTapLegendButtonDelegate;
	public void SetTapLegendButtonAct( MissionManager.OnLegendModeTapDelegate act ){ m_onTapLegendButtonDelegate = act; }

    //一ページに表示させるリストの要素数
    protected override int ListNumPerPage { get { return LIST_NUM; } }
    //リスト内要素の間隔
    protected override float ListItemSpace { get { return 100.0f;} }
	// 1ページで表示するリストの行数
	protected override int ListNum { get { return 5; }}
	// リストの始まりのy座標
	protected override float ListPositionY { get { return -54.0f;}}
	// ページ移動タイプ
	private TravelJournalController.PageMoveType m_pageMoveType;
    /// <summary>
    /// ミッション用リストアイテムを作成する
    /// </summary>
    protected override GameObject InstantiateRewardListItem()
    {
		return (GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Mission/JournalMissionListItem" ) );
    }

	/// <summary>
	/// 通常画面とレジェンド画面の変更イベント
	/// </summary>
	/// <param name="_isLegend">true仕様レジェンド状態　false仕様ノーマル状態</param>
	protected override void OnTapLegendButton( bool _isLegend )
	{
		// Runs before the base handler, so MissionManager reacts to the new mode first.
		if( m_onTapLegendButtonDelegate != null ){ m_onTapLegendButtonDelegate( _isLegend ); }

		base.OnTapLegendButton( _isLegend );
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize(Texture2D[] _rewardTextList, List<AbstractRewardWindow.RewardData> missionCompList, List<AbstractRewardWindow.RewardData> missionIncompList)
	{
		// The window must be a direct child of an object carrying NormalMissionController; the
		// item loop below uses this reference without a null check.
		m_normalMissionCtrl = this.gameObject.transform.parent.gameObject.GetComponent<NormalMissionController>();
		// レジェンドトグル動作切り替え処理
		MissionManager mmgr = EL_Singleton<MissionManager>.GetInstance();
		SetTapLegendButtonAct( mmgr.GetOnTapLegendButtonAct() );
		// false is the state OnChangeIncompList also sets, matching the incomplete list shown
		// first.
		SetMissionCheckMarkIconPos( false );

		// The scroll list is prepared before the base initialize creates the list items.
		this.SetUpScrollView();

		initialize(0, _rewardTextList, missionCompList, missionIncompList, true);

		for (int i = 0; i < m_rewardList.Count; i++)
		{
			// The cast holds because InstantiateRewardListItem loads the JournalMissionListItem
			// prefab.
			JournalMissionListItem item = (JournalMissionListItem)m_rewardList[i];
			item.SetPressedGetButtonAction( m_normalMissionCtrl.OnPressedGetButton);
			item.SetPressedDetailButtonAction( m_normalMissionCtrl.OnPressedDetailButton);
		}

		// 館データ読み込むとか
		TravelJournalData data = EL_Singleton<MissionManager>.GetInstance().GetTravelJournalData();
		// The bulk-receive button is only ever switched on here, when both counts are positive;
		// otherwise it keeps whatever active state it already had.
		if (data != null && m_receiveTogetherButton != null) {
			if (data.getRewardMulti > 0 && data.getRewardMultiMax > 0) {
				m_receiveTogetherButton.SetActive(true);
			}
		}
	}
	

	/// <summary>
	/// スクロールビュー初期化
	/// </summary>
	private void SetUpScrollView() {
		// The view is moved to its origin only while the scroll list initializes, then put back,
		// so setup is measured from zero.
		Vector3 prevPosition = m_scrollView.transform.localPosition;
		m_scrollView.transform.localPosition = Vector3.zero;
		// スクロールビューの初期化
		VerticalScrollList baseScrollObj = m_scrollList.GetComponent<VerticalScrollList>();
		baseScrollObj.Initialize();
		m_scrollView.transform.localPosition = prevPosition;
	}

	/// <summary>
	/// 達成済みリストへの切り替え
	/// </summary>
	public override void OnChangeCompList( EX2D_Button button )
	{
		// Taps are ignored while the lock is set; setting it here blocks further page or tab
		// actions until the lock is cleared elsewhere.
		if( m_isButtonLock == true ) return;

		// ボタンロックON
		this.m_isButtonLock = true;

		// 中身の状態設定.
		this.SetMissionCheckMarkIconPos( true );

		// リストの切り替え
		this.changePage( false );
	}

	/// <summary>
	/// 未達成成リストへの切り替え
	/// </summary>
	public override void OnChangeIncompList( EX2D_Button button )
	{
		if( m_isButtonLock == true ) return;

		// ボタンロックON
		this.m_isButtonLock = true;

		// 中身の状態設定.
		this.SetMissionCheckMarkIconPos( false );

		// リストの切り替え
		this.changePage( true );
	}

	public override void OnNextPage(EX2D_Button button)
	{
		// The move type is only recorded when unlocked, but the base call still runs so it can
		// apply its own lock handling.
		if( m_isButtonLock != true ){
			m_pageMoveType = TravelJournalController.PageMoveType.NEXT_PAGE;
		}
		base.OnNextPage( button );
	}

	public override void OnPrevPage(EX2D_Button button)
	{
		if( m_isButtonLock != true ){
			m_pageMoveType = TravelJournalController.PageMoveType.PREV_PAGE;
		}
		base.OnPrevPage( button );
	}

	public override void OnEndPage(EX2D_Button button)
	{
		if( m_isButtonLock != true ){
			m_pageMoveType = TravelJournalController.PageMoveType.END_PAGE;
		}
		base.OnEndPage( button );
	}

	public override void OnTopPage(EX2D_Button button)
	{
		if( m_isButtonLock != true ){
			m_pageMoveType = TravelJournalController.PageMoveType.TOP_PAGE;
		}
		base.OnTopPage( button );
	}

	public override void OnPressedPageChangeDialog(EX2D_Button button)
	{
		if( m_isButtonLock != true ){
			// A jump chosen from the page dialog reuses the END_PAGE animation.
			m_pageMoveType = TravelJournalController.PageMoveType.END_PAGE;
		}
		base.OnPressedPageChangeDialog( button );
	}

	/// <summary>
	/// ページ移動処理
	/// </summary>
	public override void pageMoveAction()
	{
		// null考慮
		if( m_normalMissionCtrl == null || m_normalMissionCtrl.GetTravelJournalCtrl() == null ){
			// Without a controller the new page is shown at once, with no animation.
			setRewardList(m_nextPage);
			appearPageComplete();
			return;
		}
		TravelJournalController ctrl = m_normalMissionCtrl.GetTravelJournalCtrl();
		// 行先レンダリング
		if( m_pageMoveType == TravelJournalController.PageMoveType.NEXT_PAGE ){
			// Only NEXT_PAGE renders the destination page ahead into a texture; other move types
			// skip it.
			ctrl.MakeRendererTexture();
		}

		// 見えなくしておきます
		m_normalMissionCtrl.gameObject.SetActive(false);

		// 暖簾アニメ判定
		string animName = ctrl.GetPlayAnimationString( m_pageMoveType );
		// アニメ処理
		ctrl.PlayAnimation(animName, () =>
		{
			// Inside the callback the page render is cleared first, then the list is refilled for
			// m_nextPage, and the controller is shown last.
			ctrl.ResetPageRender();
			// 現状タブ状態に入っているｍｉｓｓｉｏｎの表示
			setRewardList(m_nextPage);
			appearPageComplete();
			m_normalMissionCtrl.gameObject.SetActive(true);
			return;
		});
	}

	public override void BootPageChangeDialog()
	{
		base.BootPageChangeDialog();

		// レイヤー変更
		GameObject go = transform.FindChild("PageChangeDialog(Clone)").gameObject;
		Utils.SetLayerChildren( go, "Dialog" );
	}

	/// <summary>
	/// カードステータスビューをブートさせる
	/// </summary>
	public override void bootCardStatusView()
	{
		MissionManager mmgr = EL_Singleton<MissionManager>.GetInstance();
		// Objects are hidden while the card status view is open and restored in
		// OnCardStatusViewCloseComplete.
		mmgr.ChangeObjSetActiveForCardStatusView( false );
		base.bootCardStatusView();
	}


	/// <summary>
	/// カードステータスビューを返る
	/// </summary>
	/// <param name="result">The result.</param>
	public override void OnCardStatusViewCloseComplete(int result)
	{
		MissionManager mmgr = EL_Singleton<MissionManager>.GetInstance();
		mmgr.ChangeObjSetActiveForCardStatusView( true );
		base.OnCardStatusViewCloseComplete( result );
	}
	
	//-----------------------------------------------------------
	// シグナル
	//-----------------------------------------------------------
	private void OnPressedReceiveTogether()
	{
		// Does nothing until Initialize has set the controller.
		if( m_normalMissionCtrl == null ) return;
		m_normalMissionCtrl.OnPressedGetTogetherButton();
	}
}
