/*
 * Drives the defence event's ranking screen, which has three tabs: personal (RankType.DAILY),
 * total and team. It fetches each ranking from NetworkRequestManager and fills a pooled list of up
 * to ten rows per page, plus a block showing the player's own rank. Initialize must run before
 * LoadNetworkData, because it creates the list controller that setupRankingData fills once the
 * first request finishes. A page or tab change follows one chain: block input, request the data,
 * load leader icons for personal and total, slide the list out, rebuild the rows and page text,
 * then slide the list back in. Tapping a row opens a profile popup through a friend-detail
 * request, and input and swiping are locked until that popup closes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DefenceRanking : IDefenceScene
{
#region variables
	/// <summary>
	/// Rows per page. The row count, the team-list offset and the page count are all derived from
	/// this value.
	/// </summary>
	private static readonly int			PAGE_PER_RANK = 10;							///< 1ページの表示数

#region Object
	[SerializeField] private GameObject			m_swipeCtrl;
	[SerializeField] private GameObject			m_rankingListPrefab;		///< ランキング表示部分
	[SerializeField] private GameObject			m_personalInfoObject;		///< 個人ランキング：自分の情報
	[SerializeField] private GameObject			m_totalInfoObject;			///< 総合ランキング：自分の情報
	[SerializeField] private GameObject			m_teamInfoObject;			///< チームランキング：自分の情報
	[SerializeField] private GameObject			m_personalRankingObject;	///< 個人ランキング：表示部分
	[SerializeField] private GameObject			m_totalRankingObject;		///< 総合ランキング：表示部分
	[SerializeField] private GameObject			m_teamRankingObject;		///< チームランキング：表示部分

	// 全体
	// 個人ランキングタブ
	[SerializeField] private GameObject			m_personalTabObject;		///< タブオブジェクト
	[SerializeField] private SysFontText		m_personalTabText;			///< タブテキスト
	// 個人ランキング情報自分用
	[SerializeField] private DefenceMemberList	m_personalPlayerInfo;		///< プレイヤー情報
	[SerializeField] private GameObject			m_personalRankRoot;			///< 順位ルート
	[SerializeField] private GuildEventRankCtrl	m_personalRankCtrl;			///< 順位コントローラ
	[SerializeField] private GameObject			m_personalNoRank;			///< 順位タグなし
	[SerializeField] private GameObject			m_personalNoComServer;		///< 正常集計終わってない
	// 総合ランキングタブ
	[SerializeField] private GameObject			m_totalTabObject;			///< タブオブジェクト
	[SerializeField] private SysFontText		m_totalTabText;				///< タブテキスト
	// 総合ランキング情報自分用
	[SerializeField] private DefenceMemberList	m_totalPlayerInfo;			///< プレイヤー情報
	[SerializeField] private GameObject			m_totalRankRoot;			///< 順位ルート
	[SerializeField] private GuildEventRankCtrl	m_totalRankCtrl;			///< 順位コントローラ
	[SerializeField] private SysFontText		m_totalDateText;			///< 日付表示
	[SerializeField] private GameObject			m_totalNoRank;				///< 順位タグなし
	[SerializeField] private GameObject			m_totalNoComServer;			///< 正常集計終わってない
	// チームランキングタブ
	[SerializeField] private GameObject			m_teamTabObject;			///< タブオブジェクト
	[SerializeField] private SysFontText		m_teamTabText;				///< タブテキスト
	// チームランキング情報自分用
	[SerializeField] private DefenceMemberList	m_teamPlayerInfo;			///< プレイヤー情報
	[SerializeField] private GameObject			m_teamRankRoot;				///< 順位ルート
	[SerializeField] private GuildEventRankCtrl	m_teamRankCtrl;				///< 順位コントローラ
	[SerializeField] private SysFontText		m_teamDateText;				///< 日付表示
	[SerializeField] private GameObject			m_teamNoRank;				///< 順位タグなし
	[SerializeField] private GameObject			m_teamNoComServer;			///< 正常集計終わってない

	// ページ送り系
	[SerializeField] private EX2D_Button		m_rightArrow;				///< 次ページ送りボタン
	[SerializeField] private EX2D_Button		m_leftArrow;				///< 前ページ送りボタン
	[SerializeField] private SysFontText		m_pageText;					///< ページ数表記

	/// <summary>
	/// Parent of the list controller created in CreateListCtrl.
	/// </summary>
	[SerializeField] private GameObject			m_ui;

	// お知らせ
	[SerializeField] private SysFontText		m_notice;					///< お知らせ内容
#endregion	// Object


	/// <summary>
	/// Passed straight to DefenceListCtrl.ResetListObject each time the list is rebuilt.
	/// </summary>
	public float				m_swipeOffset;								///< スワイプボーダー長さ
	/// <summary>
	/// Zero-based page index. It is sent with the personal and total requests and reset to 0 on
	/// every tab change.
	/// </summary>
	private int					m_curPage;									///< 現在ページ
	/// <summary>
	/// Zero-based index of the last page, recomputed from entryCount after each successful request.
	/// </summary>
	private int					m_maxPage;									///< 最大ページ

	// 会員詳細用
	private int					m_targetUserID;								///< 対象のUserID;
	private Texture2D			m_targetIcon;								///< 対象のアイコン

	/// <summary>
	/// Set while a page or tab change, a scene change or the profile popup is in progress. Every
	/// button handler returns early while it is set.
	/// </summary>
	private bool				m_isBlock;									///< 入力制限

	/// <summary>
	/// Chooses the request, the row prefab, the own-rank block and the row fill function. Its int
	/// value indexes the function array in SetRankingList.
	/// </summary>
	private RankType			m_rankType;									///< ランキングの種類

	/// <summary>
	/// Created once in Initialize and reused for every page and tab. Its rows are re-pooled in
	/// SetupListCtrl.
	/// </summary>
	private DefenceListCtrl		m_listCtrl;									///< ソフトスワイプコントローラ
	/// <summary>
	/// Holds the leader icons for the personal and total rows. FinalizeScene destroys them all.
	/// </summary>
	private TexManager			m_texManager	= new TexManager();			///< ダンジョンアイコンテクスチャマネージャー
	
	/// <summary>
	/// One-shot callback from LoadNetworkData. It is cleared after its first call, so page and tab
	/// reloads do not fire it again.
	/// </summary>
	private Action				m_setupCompleted;							///< セットアップ終了時を通知するコールバック

	// 個人ランキング情報
	private DefenceRankingInfoData				m_personalInfo	= null;		///< 自分情報
	/// <summary>
	/// Rows of the page last requested, indexed from 0 per row with no page offset.
	/// </summary>
	private List<DefenceRankingData>			m_personalDataList = null;	///< ランキング情報

	// 総合ランキング情報
	private DefenceRankingInfoData				m_totalInfo	= null;			///< 自分情報
	private List<DefenceRankingData>			m_totalDataList = null;		///< ランキング情報

	// チームランキング情報
	private DefenceRankingInfoData				m_teamInfo	= null;			///< 自分情報
	/// <summary>
	/// Every team entry in one list, since the team request carries no page. SetTeamRankingList
	/// adds the page offset itself.
	/// </summary>
	private List<DefenceRankingTeamData>		m_teamDataList = null;		///< ランキング情報

	/// <summary>
	/// Row prefab for team rows. Personal and total rows use m_rankingListPrefab instead.
	/// </summary>
	[SerializeField] private GameObject			m_teamListPrefab;			///< チームリーダ表示部分

	/// <summary>
	/// Scale of the two tabs that are not selected. The selected tab gets Vector3.one.
	/// </summary>
	private static readonly Vector3				UNSELECT_TAB_SCALE = new Vector3(0.9f, 0.9f, 1.0f);			///< 非選択タブのスケール
#endregion	// variables




#region implementation
#region public_methods
	/** 
	 * @brief	初期化
	 */
	public 	override 	void 	Initialize()
	{
		// The screen always opens on the personal tab, page 0, with input open.
		m_rankType		= RankType.DAILY;
		m_isBlock		= false;
		m_curPage		= 0;
		m_notice.Text	= GameString.GetString("PVN_EV_NOTICE");

		// リストコントローラ作成
		CreateListCtrl();

		// ランキングタブカラー（色、大きさ）設定
		switch(m_rankType){
		// m_rankType was just set to DAILY, so this always styles the personal tab as selected.
		case RankType.DAILY:
			SetDailyTabEnableColorScale();
			break;
		case RankType.TOTAL:
			SetTotalTabEnableColorScale();
			break;
		case RankType.TEAM:
			SetTeamTabEnableColorScale();
			break;
		}

		SoundManager.GetInstance().PlayBgm(SoundManager.BGM.Dungeon);
	}

	/** 
	 * @brief	終了処理
	 */
	public	override	void		FinalizeScene()
	{
		// Destroys every icon texture still held, in both buffer slots.
		if(null != m_texManager){
			m_texManager.DestroyAll();
		}
	}

	/**
	 * @brief 画面暗転明け直後に呼ばれる関数
	 */
	public	override	void	OnFadeInCompleted()
	{
	}

	/** 
	 * @brief	
	 * @param	_act	終了時コールバック
	 */
	public	override	void	LoadNetworkData(Action _act)
	{
		// Stored here and called at the end of setupRankingData, after the first ranking has been
		// drawn.
		m_setupCompleted = _act;

		// Each request path ends in LoadRankingComplete, which calls setupRankingData through
		// m_networkCallBack.
		switch(m_rankType){
		case		RankType.DAILY:
			LoadRequestPesronalRanking(setupRankingData);
			break;
		case		RankType.TOTAL:
			LoadRequestTotalRanking(setupRankingData);
			break;
		case		RankType.TEAM:
			LoadRequestTeamRanking(setupRankingData);
			break;
		}
	}
#endregion	// public_methods



	//! [Protected methods]
#region protected_methods
	/**
	 * @brief ランキングデータ初期化
	 */
	private void setupRankingData()
	{
		// リストコントローラ再構築
		SetupListCtrl();

		// ユーザデータセットアップ
		SetUserData();

		// ランキングをセットアップ
		SetRankingList(m_curPage);
		
		// ページ表記更新
		UpdatePageText();

		// The callback is cleared after one call, so a later run of setupRankingData cannot notify
		// the caller twice.
		if(null != m_setupCompleted){
			m_setupCompleted();
			m_setupCompleted = null;
		}
	}

	/** 
	 * @brief	リストコントローラ作成
	 */
	private void		CreateListCtrl()
	{
		// Loads the list controller prefab from Resources, instantiates it and takes its
		// DefenceListCtrl component.
		m_listCtrl = (Instantiate(Resources.Load("Prefabs/Event/Defence/DefenceListCtrl")) as GameObject).GetComponent(typeof(DefenceListCtrl)) as DefenceListCtrl;
		// Parenting under m_ui makes the local position below relative to the UI root.
		m_listCtrl.transform.parent = m_ui.transform;
		m_listCtrl.transform.localPosition = new Vector3(0.0f, 90.0f, -2.0f);
	}

	/** 
	 * @brief	リストコントローラ初期化
	 */
	private void		SetupListCtrl()
	{
		// ランキングリストコントローラ初期化
		switch(m_rankType){
		// Rebuilds the pool with the prefab and row count of the current tab. This needs the info
		// for that tab to be loaded already.
		case RankType.DAILY:
			SetupListCtrlPersonal();
			break;
		case RankType.TOTAL:
			SetupListCtrlTotal();
			break;
		case RankType.TEAM:
			SetupListCtrlTeam();
			break;
		}
	}

	/** 
	 * @brief	個人ランキングのリストコントローラ初期化
	 */
	private void		SetupListCtrlPersonal()
	{
		m_listCtrl.Initialize(m_rankingListPrefab);
		// Rows on this page are the entries left after earlier pages, capped at ten. With 25
		// entries, page 2 gives min(10, 25 - 20) = 5 rows.
		m_listCtrl.ResetListObject(Mathf.Min(PAGE_PER_RANK, m_personalInfo.entryCount - (m_curPage * PAGE_PER_RANK)), 120.0f, m_swipeOffset, 3);
	}

	/** 
	 * @brief	総合ランキングのリストコントローラ初期化
	 */
	private void		SetupListCtrlTotal()
	{
		m_listCtrl.Initialize(m_rankingListPrefab);
		// Same row count as the personal tab, computed from the total entry count.
		m_listCtrl.ResetListObject(Mathf.Min(PAGE_PER_RANK, m_totalInfo.entryCount - (m_curPage * PAGE_PER_RANK)), 120.0f, m_swipeOffset, 3);
	}

	/** 
	 * @brief	チームランキングのリストコントローラ初期化
	 */
	private void		SetupListCtrlTeam()
	{
		// Team rows use a separate prefab with DefenceMemberTeamList, which is the component
		// SetTeamRankingList looks up.
		m_listCtrl.Initialize(m_teamListPrefab);
		// With 25 teams, page 0 gives 10 rows and page 2 gives 5.
		m_listCtrl.ResetListObject(Mathf.Min(PAGE_PER_RANK, m_teamInfo.entryCount - (m_curPage * PAGE_PER_RANK)), 120.0f, m_swipeOffset, 3);
	}

	/** 
	 * @brief	ユーザデータをセット
	 */
	private void		SetUserData()
	{
		switch(m_rankType){
		case RankType.DAILY:
			SetUserDataPersonal();
			break;
		case RankType.TOTAL:
			SetUserDataTotal();
			break;
		case RankType.TEAM:
			SetUserDataTeam();
			break;
		}
	}

	/** 
	 * @brief	個人ランキング用ユーザデータをセット
	 */
	private void		SetUserDataPersonal()
	{
		// Returns with nothing changed on screen if the personal data has not arrived yet.
		if(null == m_personalInfo){
			return ;
		}

		m_personalRankingObject.SetActive(true);
		m_totalRankingObject.SetActive(false);
		m_teamRankingObject.SetActive(false);

		// Only the ranking area and own-info block of the active tab stay visible. The other two
		// are hidden.
		m_personalInfoObject.SetActive(true);
		m_totalInfoObject.SetActive(false);
		m_teamInfoObject.SetActive(false);

		// 順位部分作成
		if(0 < m_personalInfo.ownRank){
			// An own rank above 0 shows the rank digits. Zero or a negative value shows the
			// no-rank tag instead.
			m_personalRankRoot.SetActive(true);
			m_personalNoRank.SetActive(false);
			// 順位
			m_personalRankCtrl.setValue(m_personalInfo.ownRank);
		}else{
			m_personalRankRoot.SetActive(false);
			m_personalNoRank.SetActive(true);
		}

		// 正常に集計が終了していない場合
		if(0 != m_personalInfo.comSt){
			// Runs after the rank check, so a nonzero comSt overrides it. Both the rank and the
			// no-rank tag are hidden and only the not-yet-tallied object shows.
			m_personalRankRoot.SetActive(false);
			m_personalNoRank.SetActive(false);
			m_personalNoComServer.SetActive(true);
		}else{
			m_personalNoComServer.SetActive(false);
		}

		// データセットアップ
		DefenceMemberList.SetupData		data = new DefenceMemberList.SetupData();
		// The player's own row takes name, level and comment from PlayersStatus and its icon from
		// the leader deck, while rank and points come from the ranking info.
		data.userID				= PlayersStatus.GetInstance().UserId;
		data.isPlayer			= true;
		data.level				= PlayersStatus.GetInstance().Level;
		data.name				= PlayersStatus.GetInstance().UserName;
		data.comment			= PlayersStatus.GetInstance().Comment;
		data.order				= m_personalInfo.ownRank;
		data.score				= m_personalInfo.ownPoint;
		// The player's own row uses the leader deck texture directly, not the icon loaded by
		// TexManager.
		data.charaAttr			= GameManager.GetInstance().GetLeaderUserDeckData().attr;
		data.charaTex			= GameManager.GetInstance().GetLeaderUserDeckData().smallTexture;

		// 情報
		m_personalPlayerInfo.Initialize(data, ShowMemberStatus);
	}

	/** 
	 * @brief	総合ランキング用ユーザデータをセット
	 */
	private void		SetUserDataTotal()
	{
		// Same layout rules as the personal tab, applied to the total tab's objects and data.
		if(null == m_totalInfo){
			return ;
		}

		m_personalRankingObject.SetActive(false);
		m_totalRankingObject.SetActive(true);
		m_teamRankingObject.SetActive(false);

		m_personalInfoObject.SetActive(false);
		m_totalInfoObject.SetActive(true);
		m_teamInfoObject.SetActive(false);

		m_totalDateText.Text = string.Empty;	// 本番動かないので無しにする

		// 順位部分作成
		if(0 < m_totalInfo.ownRank){
			m_totalRankRoot.SetActive(true);
			m_totalNoRank.SetActive(false);
			// 順位
			m_totalRankCtrl.setValue(m_totalInfo.ownRank);
		}else{
			m_totalRankRoot.SetActive(false);
			m_totalNoRank.SetActive(true);
		}

		// 正常に集計が終了していない場合
		if(0 != m_totalInfo.comSt){
			m_totalRankRoot.SetActive(false);
			m_totalNoRank.SetActive(false);
			m_totalNoComServer.SetActive(true);
		}else{
			m_totalNoComServer.SetActive(false);
		}

		// データセットアップ
		DefenceMemberList.SetupData		data = new DefenceMemberList.SetupData();
		data.userID				= PlayersStatus.GetInstance().UserId;
		data.isPlayer			= true;
		data.level				= PlayersStatus.GetInstance().Level;
		data.name				= PlayersStatus.GetInstance().UserName;
		data.comment			= PlayersStatus.GetInstance().Comment;
		data.order				= m_totalInfo.ownRank;
		data.score				= m_totalInfo.ownPoint;
		data.charaTex			= GameManager.GetInstance().GetLeaderUserDeckData().smallTexture;
		data.charaAttr			= GameManager.GetInstance().GetLeaderUserDeckData().attr;

		// 情報
		m_totalPlayerInfo.Initialize(data, ShowMemberStatus);
	}

	/** 
	 * @brief	チームランキング用ユーザデータをセット
	 */
	private void		SetUserDataTeam()
	{
		// Same layout rules again for the team tab. The score shown is the player's own point from
		// the team ranking info.
		if(null == m_teamInfo){
			return ;
		}

		m_personalRankingObject.SetActive(false);
		m_totalRankingObject.SetActive(false);
		m_teamRankingObject.SetActive(true);

		m_personalInfoObject.SetActive(false);
		m_totalInfoObject.SetActive(false);
		m_teamInfoObject.SetActive(true);

		m_teamDateText.Text = string.Empty;	// 本番動かないので無しにする

		// 順位部分作成
		if(0 < m_teamInfo.ownRank){
			m_teamRankRoot.SetActive(true);
			m_teamNoRank.SetActive(false);
			// 順位
			m_teamRankCtrl.setValue(m_teamInfo.ownRank);
		}else{
			m_teamRankRoot.SetActive(false);
			m_teamNoRank.SetActive(true);
		}

		// 正常に集計が終了していない場合
		if(0 != m_teamInfo.comSt){
			m_teamRankRoot.SetActive(false);
			m_teamNoRank.SetActive(false);
			m_teamNoComServer.SetActive(true);
		}else{
			m_teamNoComServer.SetActive(false);
		}

		// データセットアップ
		DefenceMemberList.SetupData		data = new DefenceMemberList.SetupData();
		data.userID				= PlayersStatus.GetInstance().UserId;
		data.isPlayer			= true;
		data.level				= PlayersStatus.GetInstance().Level;
		data.name				= PlayersStatus.GetInstance().UserName;
		data.comment			= PlayersStatus.GetInstance().Comment;
		data.order				= m_teamInfo.ownRank;
		data.score				= m_teamInfo.ownPoint;
		data.charaTex			= GameManager.GetInstance().GetLeaderUserDeckData().smallTexture;
		data.charaAttr			= GameManager.GetInstance().GetLeaderUserDeckData().attr;

		// 情報
		m_teamPlayerInfo.Initialize(data, ShowMemberStatus);
	}

	/** 
	 * @brief	ランキングリストをセット
	 * @param	_pageNo		ページ番号
	 */
	private void		SetRankingList(int _pageNo)
	{
		// Visits every pooled row in order. The loop index becomes the row number passed to the
		// fill function.
		List<GameObject> listObj = m_listCtrl.GetObjList();

		Action<GameObject, int>		pSetupFunc = null;
		int		listCount = 0;
		var funcs = new Action<GameObject, int>[]{
			SetPersonalRankingList,
			SetTotalRankingList,
			SetTeamRankingList
		};
		// The array order must match the RankType values: DAILY 0 → personal, TOTAL 1 → total,
		// TEAM 2 → team. Reordering either one sends rows to the wrong filler.
		pSetupFunc = funcs[(int)m_rankType];

		// The fill functions return early for any row number past the end of their data, so rows
		// beyond the data are left untouched.
		foreach(var list in listObj){
			// ランキングにセットアップ
			if(null != pSetupFunc){
				pSetupFunc(list, listCount);
			}

			listCount++;
		}
	}

	/** 
	 * @brief	個人ランキングのリストにセット
	 * @param	_obj		
	 * @param	_dataNo		リストデータ番号
	 */
	private void		SetPersonalRankingList(GameObject _obj, int _dataNo)
	{
		// The row number is used as the list index with no page offset, because the list already
		// holds only the page that was requested.
		if(_dataNo >= m_personalDataList.Count){
			return ;
		}

		DefenceMemberList		list = _obj.GetComponent(typeof(DefenceMemberList)) as DefenceMemberList;
		DefenceMemberList.SetupData		data = new DefenceMemberList.SetupData();
		data.userID				= m_personalDataList[_dataNo].userId;
		// Marks the row as the player's own when its user id matches the logged-in player.
		data.isPlayer			= m_personalDataList[_dataNo].userId == PlayersStatus.GetInstance().UserId;
		// The row number indexes the newest icon array. This works because LoadMemberTexture
		// requested the icons in the same order as this list.
		data.charaTex			= m_texManager.GetTexture(_dataNo);
		data.charaAttr			= m_personalDataList[_dataNo].leaderCardAttr;
		data.name				= m_personalDataList[_dataNo].name;
		data.level				= m_personalDataList[_dataNo].lv;
		data.comment			= m_personalDataList[_dataNo].comment;
		data.score				= m_personalDataList[_dataNo].eventPoint;	// ポイント
		data.order				= m_personalDataList[_dataNo].order;		// 順位

		// 情報
		list.Initialize(data, ShowMemberStatus, true);
	}

	/** 
	 * @brief	総合ランキングのリストにセット
	 * @param	_obj		
	 * @param	_dataNo		リストデータ番号
	 */
	private void		SetTotalRankingList(GameObject _obj, int _dataNo)
	{
		if(_dataNo >= m_totalDataList.Count){
			return ;
		}

		DefenceMemberList		list = _obj.GetComponent(typeof(DefenceMemberList)) as DefenceMemberList;
		DefenceMemberList.SetupData		data = new DefenceMemberList.SetupData();
		data.userID				= m_totalDataList[_dataNo].userId;
		data.isPlayer			= m_totalDataList[_dataNo].userId == PlayersStatus.GetInstance().UserId;
		data.charaTex			= m_texManager.GetTexture(_dataNo);
		data.charaAttr			= m_totalDataList[_dataNo].leaderCardAttr;
		data.name				= m_totalDataList[_dataNo].name;
		data.level				= m_totalDataList[_dataNo].lv;
		data.comment			= m_totalDataList[_dataNo].comment;
		data.score				= m_totalDataList[_dataNo].eventPoint;		// ポイント
		data.order				= m_totalDataList[_dataNo].order;			// 順位

		// 情報
		list.Initialize(data, ShowMemberStatus, true);
	}

	/** 
	 * @brief	チームランキングのリストにセット
	 * @param	_obj		
	 * @param	_dataNo		リストデータ番号
	 */
	private void		SetTeamRankingList(GameObject _obj, int _dataNo)
	{
		// The team list holds every team, so the page offset is added here. Page 1, row 3 reads
		// index 13.
		_dataNo += m_curPage * PAGE_PER_RANK;
		if(_dataNo >= m_teamDataList.Count){
			return ;
		}

		DefenceMemberTeamList						list		= _obj.GetComponent(typeof(DefenceMemberTeamList)) as DefenceMemberTeamList;
		DefenceMemberTeamList.SetupData		data = new DefenceMemberTeamList.SetupData();
		// The own team is found by team number, not user id. The row type has no icon or user id.
		data.isPlayer			= m_teamInfo.ownTeamNo == m_teamDataList[_dataNo].teamNo;
		data.order				= m_teamDataList[_dataNo].teamRank;			// 順位
		data.teamName			= m_teamDataList[_dataNo].teamName;			// チーム名
		data.score				= m_teamDataList[_dataNo].point;			// ポイント

		// 情報
		list.Initialize(data, true);
	}
#endregion	// protected_methods




#region private_methods
	/** 個人ランキング情報を最新に更新を要求 */
	public	void	LoadRequestPesronalRanking(Action _act)
	{
		// m_networkCallBack is shared by all three request paths. Each new request replaces the
		// previous completion action.
		this.m_networkCallBack		= _act;

		// 個人ランキング取得
		RequestPersonalRanking();
	}

	/** 総合ランキング情報を最新に更新を要求 */
	public	void	LoadRequestTotalRanking(Action _act)
	{
		this.m_networkCallBack		= _act;

		// 総合ランキング取得
		RequestTotalRanking();
	}

	/** チームランキング情報を最新に更新を要求 */
	public	void	LoadRequestTeamRanking(Action _act)
	{
		// The team path goes straight to LoadRankingComplete after the response, without loading
		// icons.
		this.m_networkCallBack		= _act;

		// チームランキング取得
		RequestTeamRanking();
	}

	/** 個人ランキングリクエスト */
	private	void	RequestPersonalRanking()
	{
		// 始動リクエスト
		NetworkRequestManager.GetInstance().requestDefenceRanking(m_curPage, PersonalRankingComplete);
	}

	/** 個人ランキング完了 */
	private	void	PersonalRankingComplete(int result, DefenceRankingInfoData info, List<DefenceRankingData> list)
	{
		// ネットワークエラー
		if (result < 0) {
			// ネットワークエラーを確認した後の挙動
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result) {
				// リトライ
				if (_result == DialogManager.RESULT_YES) {
					// A retry resends the request with the same m_curPage. m_networkCallBack stays
					// set, so the chain resumes where it stopped.
					RequestPersonalRanking();
				} else {
					// FATALに戻る
					ChangeGameScene(GameManager.SceneState.FATAL);
				}
			});
			// Nothing is stored on error, so the data from the last successful response stays in
			// place.
			return ;
		}

		// 個人ランキング情報
		m_personalInfo		= info;
		m_personalDataList	= list;

		// 最大ページ
		m_maxPage			= (m_personalInfo.entryCount - 1) / PAGE_PER_RANK;

		// m_maxPage above is (entryCount - 1) / 10 with integer division. 25 entries give 2, 10
		// give 0, and 0 entries give -1 / 10 = 0, which still displays as one page. Icons are only
		// requested when the list has rows; otherwise the chain finishes at once.
		if(0 < m_personalDataList.Count){
			LoadMemberTexture(m_personalDataList, true);
		}else{
			LoadRankingComplete();
		}
	}



	/** 総合ランキングリクエスト */
	private	void	RequestTotalRanking()
	{
		// 始動リクエスト
		NetworkRequestManager.GetInstance().requestDefenceTotalRanking(m_curPage, TotalRankingComplete);
	}

	/** 総合ランキング完了 */
	private	void	TotalRankingComplete(int result, DefenceRankingInfoData info, List<DefenceRankingData> list)
	{
		// ネットワークエラー
		if (result < 0) {
			// ネットワークエラーを確認した後の挙動
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result) {
				// リトライ
				if (_result == DialogManager.RESULT_YES) {
					RequestTotalRanking();
				} else {
					// FATALに戻る
					ChangeGameScene(GameManager.SceneState.FATAL);
				}
			});
			return ;
		}

		// 総合ランキング情報
		m_totalInfo		= info;
		// This also updates the shared m_maxPage, so the page arrows always follow the tab loaded
		// most recently.
		m_totalDataList	= list;

		// 最大ページ
		m_maxPage		= (m_totalInfo.entryCount - 1) / PAGE_PER_RANK;
		
		// 会員一覧用画像取得
		if(list.Count > 0){
			// Same icon step as the personal tab. Icons line up with m_totalDataList by index.
			LoadMemberTexture(m_totalDataList, false);
		}else{
			LoadRankingComplete();
		}
	}



	/** チームランキングリクエスト */
	private	void	RequestTeamRanking()
	{
		// 始動リクエスト
		NetworkRequestManager.GetInstance().requestDefenceTeamRanking(TeamRankingComplete);
	}

	/** チームランキング完了 */
	private	void	TeamRankingComplete(int result, DefenceRankingInfoData info, List<DefenceRankingTeamData> list)
	{
		// ネットワークエラー
		if (result < 0) {
			// ネットワークエラーを確認した後の挙動
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result) {
				// リトライ
				if (_result == DialogManager.RESULT_YES) {
					RequestTeamRanking();
				} else {
					// FATALに戻る
					ChangeGameScene(GameManager.SceneState.FATAL);
				}
			});
			return ;
		}

		// チームランキング情報
		m_teamInfo		= info;
		// Same page count formula, based on the team entry count.
		m_teamDataList	= list;

		// 最大ページ
		m_maxPage		= (m_teamInfo.entryCount - 1) / PAGE_PER_RANK;
		
		// There are no icons for team rows, so the chain finishes here.
		LoadRankingComplete();
	}


	/** ランキングアイコンロード */
	private	void	LoadMemberTexture(List<DefenceRankingData> list, bool isDaily)
	{
		// Builds one icon path per entry in list order. GetTexture depends on this order, because
		// it uses the row number as the array index.
		List<string>	iconPathList	= new List<string>();
		foreach(var data in list){
			iconPathList.Add(Utils.GetCardIconPath(data.leaderCardImg));
		}

		// リーダーカードアイコン
		NetworkRequestManager.GetInstance().requestImagesByPath(iconPathList, (result, texList) =>
			{
				// Stores the returned array as the newest icon set before the chain continues, so
				// the rows filled next can read it.
				m_texManager.SetTexture(texList);

				LoadRankingComplete();
			}
		);
	}

	/** ランキング情報取得完了 */
	private	void	LoadRankingComplete()
	{
		// Runs the completion action set by the last LoadRequest call: setupRankingData, the
		// page-move handler or the tab-change handler.
		if(null != m_networkCallBack){
			m_networkCallBack();
		}
	}

	/** 戻るボタン押下 */
	private void OnPressedBack(EX2D_Button button){
		// 入力制限されてる
		if (m_isBlock) {
			return ;
		}
		// Left set on purpose by the flow: the scene changes and nothing in this scene clears the
		// block afterwards.
		m_isBlock = true;

		// ポータルに戻る
		DefenceManager.GetInstance().ChangeScene(DefenceManager.Scene.PORTAL);
	}

	/** 戦闘履歴ボタン押下 */
	private void OnPressedHistory(EX2D_Button button){
		// 入力制限されてる
		if (m_isBlock) {
			return ;
		}
		m_isBlock = true;

		// 守護神の戦い
		DefenceManager.GetInstance().ChangeScene(DefenceManager.Scene.HISTORY);
	}

	/** 次ページ送りボタン押下 */
	private void OnPressedPageNext(EX2D_Button button){
		// 入力制限されてる
		if (m_isBlock) {
			return ;
		}

		// 最終ページなら処理しない
		if(m_curPage >= m_maxPage){
			// On the last page (m_curPage equal to m_maxPage) the button does nothing.
			return ;
		}
		// Blocks input until PageMoveInComplete, once the new page has slid in.
		m_isBlock = true;

		// 次のページへ
		++m_curPage;

		// ページ変更
		ChangePage();
	}

	/** 前ページ送りボタン押下 */
	private void OnPressedPagePrev(EX2D_Button button){
		// 入力制限されてる
		if (m_isBlock) {
			return ;
		}

		// 先頭ページなら処理しない
		if(0 >= m_curPage){
			// On page 0 the button does nothing, which keeps m_curPage from going negative.
			return ;
		}
		m_isBlock = true;

		// 前のページへ
		--m_curPage;
		
		// ページ変更
		ChangePage();
	}

	/** 個人ランキングモードボタン押下 */
	private void OnPressedTabPersonal(EX2D_Button button){
		// 入力制限されてる
		if (m_isBlock) {
			return ;
		}

		// 変わんない
		if(RankType.DAILY == m_rankType){
			// Tapping the tab that is already selected does nothing.
			return ;
		}
		
		// ランキングタブカラー（色、大きさ）設定
		SetDailyTabEnableColorScale();

		// 切り替え
		OnPressedTab(RankType.DAILY);
	}

	/** 総合ランキングモードボタン押下 */
	private void OnPressedTabTotal(EX2D_Button button){
		// 入力制限されてる
		if (m_isBlock) {
			return ;
		}

		// 変わんない
		if(RankType.TOTAL == m_rankType){
			return ;
		}
		
		// ランキングタブカラー（色、大きさ）設定
		SetTotalTabEnableColorScale();

		// 切り替え
		OnPressedTab(RankType.TOTAL);
	}

	/** チームランキングモードボタン押下 */
	private void OnPressedTabTeam(EX2D_Button button){
		// 入力制限されてる
		if (m_isBlock) {
			return ;
		}

		// 変わんない
		if(RankType.TEAM == m_rankType){
			return ;
		}
		
		// ランキングタブカラー（色、大きさ）設定
		SetTeamTabEnableColorScale();

		// 切り替え
		OnPressedTab(RankType.TEAM);
	}

	/** 
	 * @brief	デイリータブを有効にした色、大きさ設定
	 */
	private void		SetDailyTabEnableColorScale()
	{
		// The selected tab goes to z -1 at full scale. The other two go to z 1 at
		// UNSELECT_TAB_SCALE.
		m_personalTabObject.transform.localPosition = new Vector3(m_personalTabObject.transform.localPosition.x, m_personalTabObject.transform.localPosition.y, -1.0f);
		m_personalTabObject.transform.localScale = Vector3.one;

		m_totalTabObject.transform.localPosition = new Vector3(m_totalTabObject.transform.localPosition.x, m_totalTabObject.transform.localPosition.y, 1.0f);
		m_totalTabObject.transform.localScale = UNSELECT_TAB_SCALE;
		m_teamTabObject.transform.localPosition = new Vector3(m_teamTabObject.transform.localPosition.x, m_teamTabObject.transform.localPosition.y, 1.0f);
		m_teamTabObject.transform.localScale = UNSELECT_TAB_SCALE;

		(m_personalTabObject.GetComponent(typeof(exSprite)) as exSprite).color = Color.white;
		// The selected tab's sprite and text are white and the others gray. The same pattern
		// repeats in the total and team versions below.
		m_personalTabText.FontColor = Color.white;
		(m_totalTabObject.GetComponent(typeof(exSprite)) as exSprite).color = Color.gray;
		m_totalTabText.FontColor = Color.gray;
		(m_teamTabObject.GetComponent(typeof(exSprite)) as exSprite).color = Color.gray;
		m_teamTabText.FontColor = Color.gray;
	}

	/** 
	 * @brief	トータルタブを有効にした色、大きさ設定
	 */
	private void		SetTotalTabEnableColorScale()
	{
		// Same styling as SetDailyTabEnableColorScale, with the total tab selected.
		m_personalTabObject.transform.localPosition = new Vector3(m_personalTabObject.transform.localPosition.x, m_personalTabObject.transform.localPosition.y, 1.0f);
		m_personalTabObject.transform.localScale = UNSELECT_TAB_SCALE;

		m_totalTabObject.transform.localPosition = new Vector3(m_totalTabObject.transform.localPosition.x, m_totalTabObject.transform.localPosition.y, -1.0f);
		m_totalTabObject.transform.localScale = Vector3.one;
		m_teamTabObject.transform.localPosition = new Vector3(m_teamTabObject.transform.localPosition.x, m_teamTabObject.transform.localPosition.y, 1.0f);
		m_teamTabObject.transform.localScale = UNSELECT_TAB_SCALE;

		(m_personalTabObject.GetComponent(typeof(exSprite)) as exSprite).color = Color.gray;
		m_personalTabText.FontColor = Color.gray;
		(m_totalTabObject.GetComponent(typeof(exSprite)) as exSprite).color = Color.white;
		m_totalTabText.FontColor = Color.white;
		(m_teamTabObject.GetComponent(typeof(exSprite)) as exSprite).color = Color.gray;
		m_teamTabText.FontColor = Color.gray;
	}

	/** 
	 * @brief	チームタブを有効にした色、大きさ設定
	 */
	private void		SetTeamTabEnableColorScale()
	{
		// Same styling, with the team tab selected.
		m_personalTabObject.transform.localPosition = new Vector3(m_personalTabObject.transform.localPosition.x, m_personalTabObject.transform.localPosition.y, 1.0f);
		m_personalTabObject.transform.localScale = UNSELECT_TAB_SCALE;
		m_totalTabObject.transform.localPosition = new Vector3(m_totalTabObject.transform.localPosition.x, m_totalTabObject.transform.localPosition.y, 1.0f);
		m_totalTabObject.transform.localScale = UNSELECT_TAB_SCALE;
		m_teamTabObject.transform.localPosition = new Vector3(m_teamTabObject.transform.localPosition.x, m_teamTabObject.transform.localPosition.y, -1.0f);
		m_teamTabObject.transform.localScale = Vector3.one;

		(m_personalTabObject.GetComponent(typeof(exSprite)) as exSprite).color = Color.gray;
		m_personalTabText.FontColor = Color.gray;
		(m_totalTabObject.GetComponent(typeof(exSprite)) as exSprite).color = Color.gray;
		m_totalTabText.FontColor = Color.gray;
		(m_teamTabObject.GetComponent(typeof(exSprite)) as exSprite).color = Color.white;
		m_teamTabText.FontColor = Color.white;
	}

	/** タブボタン押下 */
	private void OnPressedTab(RankType _type){
		// 入力制限
		m_isBlock = true;

		// Each tab opens on its first page. Changing the type before ChangeTab makes it request
		// the new tab's ranking.
		m_curPage = 0;
		m_rankType = _type;

		ChangeTab();
	}

	/** ページテキスト更新 */
	private	void	UpdatePageText()
	{
		// Shown one-based: page index 1 with max 2 displays "2/3".
		m_pageText.Text = (m_curPage + 1).ToString() + "/" + (m_maxPage + 1).ToString();
		
		// 前がある
		m_leftArrow.gameObject.SetActive(0 < m_curPage);
		
		// 次がある
		m_rightArrow.gameObject.SetActive(m_curPage < m_maxPage);
	}

	/** ページ変更時の処理 */
	private void ChangePage(){
		// After the request finishes, PageMoveNetworkRequestComplete slides the list out.
		// ChangePageOutComplete then resets the pool, refills the rows and page text, and slides
		// the list back in. PageMoveInComplete clears m_isBlock at the end.
		switch(m_rankType){
		case RankType.DAILY:
			LoadRequestPesronalRanking(PageMoveNetworkRequestComplete);
			break;
		case RankType.TOTAL:
			LoadRequestTotalRanking(PageMoveNetworkRequestComplete);
			break;
		case RankType.TEAM:
			LoadRequestTeamRanking(PageMoveNetworkRequestComplete);
			break;
		}
	}

	/** ページ変更のネットワークリクエスト完了 */
	private void PageMoveNetworkRequestComplete(){
		// ページ送りアウトの開始
		m_listCtrl.MoveList(0.0f, -800.0f, ChangePageOutComplete, 0.05f);
	}

	/** ページ送りアウト */
	private void ChangePageOutComplete(){
		// スクロール位置リセット
		m_listCtrl.ResetSwipePosition();

		// リストコントローラ再設定
		SetupListCtrl();

		// ランキングの更新
		SetRankingList(m_curPage);
		// テキスト更新
		UpdatePageText();

		// ページ送りインの開始
		m_listCtrl.MoveList(800.0f, 0.0f, PageMoveInComplete, 0.05f);
	}

	/** ページ送りインコンプリート */
	private void PageMoveInComplete(){
		// ページ送りムーブ終了
		m_isBlock = false;
	}

	/** タブ変更 */
	private	void	ChangeTab()
	{
		// Same request-then-slide chain as ChangePage. The tab version also refreshes the own-rank
		// block in ChangeTabOutComplete, because it differs per tab.
		switch(m_rankType){
		case RankType.DAILY:
			LoadRequestPesronalRanking(TabChangeNetworkRequestComplete);
			break;
		case RankType.TOTAL:
			LoadRequestTotalRanking(TabChangeNetworkRequestComplete);
			break;
		case RankType.TEAM:
			LoadRequestTeamRanking(TabChangeNetworkRequestComplete);
			break;
		}
	}

	/** タブ変更のネットワークリクエスト完了 */
	private void TabChangeNetworkRequestComplete(){
		// ページ送りアウトの開始
		m_listCtrl.MoveList(0.0f, -800.0f, ChangeTabOutComplete, 0.05f);
		// Here input is unblocked as soon as the slide-out starts, while the page-change path
		// waits for PageMoveInComplete.
		m_isBlock = false;
	}

	/** ページ送りアウト */
	private void ChangeTabOutComplete(){
		// スクロール位置リセット
		m_listCtrl.ResetSwipePosition();

		// リストコントローラ再設定
		SetupListCtrl();

		// ユーザデータ更新
		SetUserData();

		// ランキングの更新
		SetRankingList(m_curPage);
		// テキスト更新
		UpdatePageText();

		// ページ送りインの開始
		m_listCtrl.MoveList(800.0f, 0.0f, PageMoveInComplete, 0.05f);
	}

	/** 会員詳細表示
	 * @param id			UserID
	 * @param icon			会員アイコン
	 */
	private	void	ShowMemberStatus(int id, Texture2D icon)
	{
		// 入力禁止
		m_isBlock = true;

		// スワイプを無効
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);

		// 対象IDと対象画像
		m_targetUserID = id;
		// Kept for the profile popup, which receives this icon after the friend-detail request
		// succeeds.
		m_targetIcon = icon;

		// 会員詳細情報作成
		loadFriendData();
	}

	// 情報読み込み
	private void loadFriendData() {
		// フレンド詳細要求
		NetworkRequestManager.GetInstance().requestFriendDetail(m_targetUserID, loadFriendDataComplete);
	}

	/** 会員詳細情報要求のコールバック
	 * @param result                               	ネットワーク結果
	 * @param userData                             	(ネットワーク)ユーザー情報
	 * @param userStatusData                       	(ネットワーク)ユーザー状態情報
	 * @param userQuizRecordDataList               	(ネットワーク)ユーザークイズ成績
	 * @param userBattleRecordData                 	(ネットワーク)ユーザーバトル成績情報
	 * @param friendFollowingNum                   	フレンドのフォロー数
	 * @param isFollowing                          	自分フォロー中
	 * @param isFollower                           	自分被フォロー中
	 * @param pvnRecordDataList                    	(ネットワーク)PVNダンジョン成績
	 * @param messagePossibility                   	メッセージ許可フラグ
	 * @param greetingFlag                         	返答要求フラグ
	 * @param bestGenreId							TOP3カテゴリ
	 * @param leaderCardDetail						リーダーカード
	 */
	private void loadFriendDataComplete(int result, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData, int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag, int bestGenreId, UserDeckData leaderCardDetail) {
		// ネットワークエラー
		if (result < 0) {
			// ネットワークエラーを確認した後の挙動
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result) {
				// Choosing No gives up and restores input and swiping. Yes sends the same request
				// again, and the lock stays in place.
				if (_result == DialogManager.RESULT_NO) {
					m_isBlock = false;
					// スワイプを有効
					EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
				} else {
					// リトライ
					loadFriendData();
				}
			});
			return ;
		}

		// (ネットワーク)フレンド情報作成
		FriendData friendData = new FriendData();
		{
			// Copies the response into a FriendData for ProfileManager. noReadNum is set to 0 for
			// this view.
			friendData.userId = userData.id;
			friendData.level = userStatusData.level;
			friendData.name = userData.name;
			friendData.appealComment = userData.appealComment;
			friendData.greetingFlag = greetingFlag;
			friendData.leaderCardImg = userData.leaderCardImg;
			friendData.leaderCardAttr = userData.leaderCardAttr;
			friendData.isFollowing = isFollowing;
			friendData.isFollower = isFollower;
			friendData.noReadNum = 0;
			friendData.banStatus = userData.status;
		}

		// プロフィールオブジェクト
		UnityEngine.Object loadObj = Resources.Load("Prefabs/System/Profile");
		// The profile prefab is instantiated first and then opened through the ProfileManager
		// singleton. OnCloseComplete is the only callback here that changes scene state.
		GameObject obj = Instantiate(loadObj) as GameObject;
		{
			// マネージャーオープン
			ProfileManager.GetInstance().Open(
				friendData
				, m_targetIcon
				, userData
				, userStatusData
				, userQuizRecordDataList
				, userBattleRecordData
				, friendFollowingNum
				, isFollowing
				, isFollower
				, pvnRecordDataList
				, messagePossibility && !PlayersStatus.GetInstance().FriendMask // フレンド公開か否か
				, bestGenreId	// うで自慢カテゴリ
				, OnCheer
				, OnFollowOn
				, OnFollowOff
				, OnCloseComplete
				, leaderCardDetail
				);
		}
	}


	#region コールバック
	/** 応援結果　C←
	 * @param result	結果コード
	 * @param pointTotal 応援ポイント
	 */
	private void OnCheer(int result, int pointTotal) {
	}

	/** フォローオン結果　D→　
	 * @param result                   	結果コード
	 * @param userStatusData           	ユーザ情報
	 * @param friendTotalNumData       	フレンド総数
	 * @param friendFollowStatusDataList	フレンドフォロー状態情報
	 */
	private void OnFollowOn(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList) {
	}

	/** フォローオフ結果　D←
	 * @param result                   	結果コード
	 * @param userStatusData           	ユーザ情報
	 * @param friendTotalNumData       	フレンド総数
	 */
	private void OnFollowOff(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData) {
	}

	/** クローズ完了 */
	private void OnCloseComplete() {
		// 入力禁止解除
		m_isBlock = false;
		// スワイプを有効
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
	}
	#endregion

	/** ゲームシーン変更
	 * @param _scene	変更先シーン
	 */
	private void ChangeGameScene(GameManager.SceneState _scene) {
		// Textures are destroyed before the game scene changes, whether the change comes from a
		// network error or elsewhere.
		FinalizeScene();
		GameManager.GetInstance().ChangeScene(_scene);
	}
#endregion	// private_methods




	/** 
	 * @brief	ダンジョンアイコンテクスチャ管理クラス
	 */
	private class TexManager
	{
		//! [public methods]
		public TexManager()
		{
			// Both slots start empty, so GetTexture returns null until the first SetTexture.
			for(int ii = 0; ii < ARRAY_NUM; ii++){
				m_tex[ii]			= null;
			}
		}

		/** 
		 * @brief	保持テクスチャ削除
		 */
		public void		DestroyAll()
		{
			// Destroys the textures in both slots, the current set and the one before it.
			for(int ii = 0; ii < ARRAY_NUM; ii++){
				Utils.DestroyTexture(ref m_tex[ii]);
			}
		}

		/** 
		 * @brief	テクスチャセット
		 */
		public 	void 			SetTexture(Texture2D[] texList)
		{
			// Only the slot about to be overwritten is freed. Its icons are two loads old, so the
			// set loaded just before stays alive while its rows may still be on screen, for
			// example during the slide-out.
			if(null != m_tex[m_texNo]){
				Utils.DestroyTexture(ref m_tex[m_texNo]);
			}
			
			// Tracks the slot just written, so GetTexture always reads the newest set.
			m_tex[m_texNo]		= texList;
			m_prevNo			= m_texNo;

			// Alternates between slots 0 and 1. Loads go to 0, 1, 0, … and each one frees the set
			// from two loads earlier.
			m_texNo++;
			m_texNo %= ARRAY_NUM;
		}

		/** 
		 * @brief	テクスチャ取得
		 */
		public Texture2D		GetTexture(int no)
		{
			// Returns null before any icon set has been stored.
			if(null == m_tex[m_prevNo]){
				return null;
			}

			// no is the row index. It must be below the length of the array stored last, which
			// equals the row count of the list it was loaded for.
			return m_tex[m_prevNo][no];
		}


	#region private_var
		//! [private var]
		private static readonly int					ARRAY_NUM = 2;		///< 保有テクスチャ枚数
		/// <summary>
		/// Slot that the next SetTexture writes.
		/// </summary>
		private int									m_texNo;			///< 現在テクスチャ番号
		/// <summary>
		/// Slot written last, which GetTexture reads.
		/// </summary>
		private int									m_prevNo;			///< 前回テクスチャ番号
		/// <summary>
		/// One icon array per slot. Each array may hold several textures.
		/// </summary>
		private Texture2D[][]						m_tex = new Texture2D[ARRAY_NUM][];		///< テクスチャ
	#endregion	// private_var
	}	// TexManager

	/** 
	 * @brief	ランキングタブ
	 */
	private enum RankType
	{
		/// <summary>
		/// Values must stay 0, 1, 2 in this order, because SetRankingList uses them as indexes into
		/// its function array.
		/// </summary>
		DAILY =  0,
		TOTAL,
		TEAM,

		/// <summary>
		/// No tab handles MAX. The switches and the function array only cover the three values
		/// above.
		/// </summary>
		MAX
	};
#endregion	// implementation
}
