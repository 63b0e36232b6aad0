/*
 * Shows a guild event ranking screen with a daily and a total tab, a paged list of up to ten
 * player rows and the local player's own rank row. initializeFromGuildRank turns server rank data
 * into RankData, builds or reuses the row objects in setupRankList and plays a staggered entry
 * animation, after which m_state becomes RUN and swiping is enabled. Arrow and tab presses set
 * SUSPEND and ask GuildManager for a page; once data and images load, the rows animate out, are
 * refilled by setNewRankData and animate back in. Update recycles rows while swiping, and tapping
 * another player's row fetches their details and opens a profile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildEvRanking : MonoBehaviour
{
	/// <summary>
	/// Upper bound on the page count, applied wherever m_pageMax is derived from the entry count.
	/// </summary>
	private static readonly int MAX_PAGES = 5;
	/// <summary>
	/// Number of rows per page, which is also the most row objects the pool in m_rankObj ever
	/// holds.
	/// </summary>
	private static readonly int PLAYER_NUM = 10;
	/// <summary>
	/// Local y of the first row; row i is placed at RANK_TOP_POS_Y - RANK_OFFSET_Y * i, so row 3
	/// sits at 82 - 360 = -278.
	/// </summary>
	private static readonly float RANK_TOP_POS_Y = 82.0f;
	/// <summary>
	/// Vertical spacing between rows, also used to size the swipe range and to move a recycled row
	/// past its neighbour.
	/// </summary>
	private static readonly float RANK_OFFSET_Y = 120.0f;
	/// <summary>
	/// z of whichever tab is active; the inactive tab gets TAG_DAILY_BACK, so the two swap depth in
	/// setTagColor.
	/// </summary>
	private static readonly float TAG_DAILY_FRONT = -11.0f;
	private static readonly float TAG_DAILY_BACK = -6.0f;
	
	[SerializeField] private GuildEvRankingList m_playerRank;
	[SerializeField] protected SysFontText m_totalRankingName;
	[SerializeField] protected SysFontText m_dailyRankingName;
	[SerializeField] private exSprite m_dailyTag;
	[SerializeField] private exSprite m_totalTag;
	[SerializeField] private GameObject m_banner;
	[SerializeField] private GameObject m_rankTrans;
	[SerializeField] private SysFontText m_page;
	[SerializeField] private GameObject m_rightArrow;
	[SerializeField] private GameObject m_leftArrow;
	[SerializeField] private SysFontText m_noticeText;

	
	/// <summary>
	/// Pool of row GameObjects. Index order is fixed at creation, but Update moves rows around, so
	/// the visual top and bottom are tracked separately.
	/// </summary>
	private ArrayList m_rankObj = new ArrayList();
	/// <summary>
	/// Pool index of the row currently drawn highest; it moves around the pool like a ring index as
	/// Update recycles rows.
	/// </summary>
	private int m_topRankIndex;
	/// <summary>
	/// Pool index of the row currently drawn lowest; -1 after setupRankList with no data.
	/// </summary>
	private int m_bottomRankIndex;
	/// <summary>
	/// How many m_rankData entries have scrolled past the top, so the row at the top shows
	/// m_rankData[m_rankOffset].
	/// </summary>
	private int m_rankOffset;
	private RankData m_playerRankData;
	private RankData[] m_rankData;
	/// <summary>
	/// Resting y of m_rankTrans, captured in initialize; it is the lower end of the swipe range and
	/// the position the list snaps back to.
	/// </summary>
	private float m_baseSwipeTrans;
	protected int m_pageNo;
	protected int m_pageMax;
	private int m_targetUserId;
	private FriendData m_friendData = new FriendData();
	/// <summary>
	/// Slide direction for rows: true for the right arrow and tab switches, false for the left
	/// arrow. New rows spawn at x = +800 or -800 to match.
	/// </summary>
	private bool m_lr;
	/// <summary>
	/// Set by a tab press so the following load takes the tab-switch path instead of the plain page
	/// path.
	/// </summary>
	private bool m_tagChangeFlag;
	
	/// <summary>
	/// Input gate: button handlers act only in RUN; SUSPEND covers loading and animations; IDLE is
	/// the default until the first list is shown.
	/// </summary>
	protected State m_state;
	protected RankType m_rankType;

	public enum RankType
	{
		DAILY = 0,
		TOTAL,
	}
	
	protected enum State
    {
        IDLE,
        RUN,
		SUSPEND,
    }
	
	/// <summary>
	/// One displayed row, also used for the local player's own entry.
	/// </summary>
	public struct RankData
	{
		public int		userId;
		public int		rank;
		public string	name;
		public int		level;
		public int		score;
		public string	rankName;
		public Texture2D icon;
		public int 		iconAttr;
		public int 		iconSubAttr;
		public int 		iconRarity;
	}
	
	/// <summary>
	/// Values passed from initializeFromGuildRank into initialize.
	/// </summary>
	public struct RankInfo
	{
		public string 	title;
		public RankType	rankType;
		public int		maxPage;
	}
	
    // Use this for initialization
    void Start()
    {
		// Creates the FriendMain prefab under this object at zero scale, so it exists in the scene
		// without being visible.
		GameObject friendSystem = (GameObject)Instantiate(Resources.Load("Prefabs/Friend/FriendMain"));
		friendSystem.transform.parent = this.transform;
		friendSystem.transform.localScale = Vector3.zero;
		
		m_noticeText.Text = GameString.GetString("PVN_EV_NOTICE");
		m_rankType = RankType.DAILY;
		m_lr = true;
	}
	
	/// <summary>
	/// Converts server rank records into RankData. Textures are expected in a fixed layout: index 0
	/// the banner, 1 the local player's icon, and 2 + i the icon of list entry i, so _texList needs
	/// at least _rankList.Count + 2 items.
	/// </summary>
	public void initializeFromGuildRank(PvnEventRankInfoData _rankInfo, PvnEventRankData _myRankData, List<PvnEventRankData> _rankList, Texture2D[] _texList)
	{
        RankInfo rankInfo = new RankInfo();
		RankData myPlayerData = new RankData();
		RankData[] rankData = new RankData[_rankList.Count];
        rankInfo.title = _rankInfo.title;
        // Pages of PLAYER_NUM rows, capped at MAX_PAGES. For example, 23 entries give 22 / 10 + 1
        // = 3 pages, 60 give 6, which is capped to 5, and 0 entries give (-1) / 10 = 0 in integer
        // division, so 1 page.
        rankInfo.maxPage = Mathf.Min((_rankInfo.entryCount - 1) / PLAYER_NUM + 1, MAX_PAGES);
		// Keeps the current tab, so re-initializing after a tab switch keeps the tab the user
		// chose.
		rankInfo.rankType = m_rankType;
        myPlayerData.userId = _myRankData.userId;
        myPlayerData.level = _myRankData.lv;
        myPlayerData.name = string.Empty;
        myPlayerData.rank = _myRankData.rankOrder;
        myPlayerData.rankName = _myRankData.pvnRankName;
        myPlayerData.score = _myRankData.pvnEventPoint;
        myPlayerData.icon = _texList[1];
        myPlayerData.iconAttr = _myRankData.leaderCardAttr;
        myPlayerData.iconSubAttr = _myRankData.leaderCardSubAttr;
        myPlayerData.iconRarity = _myRankData.leaderCardRarity;
		for(int i = 0; i < _rankList.Count; i++)
		{
			rankData[i].userId = _rankList[i].userId;
			rankData[i].level = _rankList[i].lv;
			rankData[i].name = _rankList[i].name;
			rankData[i].rank = _rankList[i].rankOrder;
			rankData[i].rankName = _rankList[i].pvnRankName;
			rankData[i].score = _rankList[i].pvnEventPoint;
			rankData[i].icon = _texList[2 + i];
			rankData[i].iconAttr = _rankList[i].leaderCardAttr;
			rankData[i].iconSubAttr = _rankList[i].leaderCardSubAttr;
			rankData[i].iconRarity = _rankList[i].leaderCardRarity;
		}
        m_banner.renderer.material.mainTexture = _texList[0];

        initialize(rankInfo, myPlayerData, rankData);
	}
	
    /// <summary>
    /// Shows the player's row and tab labels, resets to page 1 and builds the list. The order
    /// matters: m_baseSwipeTrans must be read before setupRankList, which uses it for the swipe
    /// range and the position reset.
    /// </summary>
    protected virtual void initialize(RankInfo info, RankData playerData, RankData[] dataList)
    {
        m_playerRankData = playerData;
		// While the ranking is not active, the player's own row is given -1 instead of a rank
		// order.
		if (EL_Singleton<GuildManager>.GetInstance().IsRankingActive())
		{
        	m_playerRank.setPlayerData(playerData.level, playerData.rankName, playerData.score, playerData.rank, playerData.icon, playerData.iconAttr, playerData.iconSubAttr, playerData.iconRarity);
		}
		else
		{
        	m_playerRank.setPlayerData(playerData.level, playerData.rankName, playerData.score, -1, playerData.icon, playerData.iconAttr, playerData.iconSubAttr, playerData.iconRarity);
		}
		m_dailyRankingName.Text = GameString.GetString("PVN_EV_DAILY");
		m_totalRankingName.Text = GameString.GetString("PVN_EV_TOTAL");

		m_pageNo = 1;
		m_pageMax = info.maxPage;
		m_rankType = info.rankType;
        m_baseSwipeTrans = m_rankTrans.transform.localPosition.y;
        setupRankList(dataList, m_pageNo);
		setTagColor();

		// ランキング詳細表示登場演出
		if (m_rankObj.Count > 0)
		{
			// Reveals the rows one by one, 0.05 s apart; the last row's appearListComplete sets
			// RUN and enables swiping.
			StartCoroutine("rankingListCtrl", new ListCtrlParam(0.05f, appearList));
		}
		else
		{
        	// With no rows there is no animation to wait for, so input is unlocked at once;
        	// swiping stays disabled as setupRankList left it.
        	m_state = State.RUN;
		}
    }
	
    /// <summary>
    /// Fills the pool with the first PLAYER_NUM entries of data, creating row objects only when the
    /// pool is too small, then trims extra rows, resets the scroll state and updates the page
    /// label, arrows and swipe range. Entries beyond PLAYER_NUM are reached later through recycling
    /// in Update.
    /// </summary>
    private void setupRankList(RankData[] data, int pageNo)
    {
		m_rankData = data;

        int i = 0;
        for (; i < PLAYER_NUM && i < data.Length; i++)
        {
            // Existing rows are reused and only refilled; their positions are left as they are
            // here.
            if (m_rankObj.Count <= i)
            {
				GameObject obj = (GameObject)Instantiate(Resources.Load("prefabs/Guild/GuildEventRankingList"));
                obj.transform.parent = m_rankTrans.transform;
                // New rows start 800 units to the side the list is sliding in from, at the row
                // slot for index i.
                obj.transform.localPosition = new Vector3(800.0f * (m_lr ? 1 : -1), RANK_TOP_POS_Y - RANK_OFFSET_Y * i, -1);
				obj.GetComponent<GuildEvRankingList>().setPressedDelegate(m_rankData[i].userId, openFriendData);
                m_rankObj.Add(obj);
            }

            setRankData(i, m_rankData[i]);
        }

        m_rankOffset = 0;
        m_topRankIndex = 0;
		// After the loop i equals the number of rows filled, so the bottom row is i - 1, which is
		// -1 for empty data.
		m_bottomRankIndex = i - 1;

		// データが存在しないプレイヤーはオブジェクトを削除する
		if (data.Length < PLAYER_NUM)
        {
            for (i = data.Length; i < PLAYER_NUM; i++)
            {
                if (m_rankObj.Count > i)
                {
                    Destroy((GameObject)m_rankObj[i]);
                }
            }

			// Removes the entries destroyed above from the pool so the pool count matches the data
			// count. For example, 10 pooled rows and 6 entries remove 4.
			m_rankObj.RemoveRange(data.Length, m_rankObj.Count - data.Length);
        }

		m_page.Text = pageNo.ToString() + "/" + m_pageMax.ToString();
		
        EX2D_SwipeController.SwipeInfo swipeInfo = new EX2D_SwipeController.SwipeInfo();
        swipeInfo.target = m_rankTrans;
        swipeInfo.pos_min = new Vector2(0.0f, m_baseSwipeTrans);
        // Four rows fit without scrolling, so the range grows by one row height per extra row: 10
        // rows give base + 720, and 4 or fewer give no range.
        swipeInfo.pos_max = new Vector2(0.0f, Mathf.Max(m_baseSwipeTrans, m_baseSwipeTrans + RANK_OFFSET_Y * (m_rankObj.Count - 4)));
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(swipeInfo);
        // Swiping stays off while rows animate; appearListComplete or OnCloseComplete turns it
        // back on.
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);

		// Hides the right arrow on the last page and the left arrow on the first page, and
		// silences their click sound so a press on a hidden arrow gives no feedback.
		bool rightArrowFlag = (pageNo == m_pageMax) ? false : true;
		bool leftArrowFlag = (pageNo == 1) ? false : true;
		m_rightArrow.renderer.enabled = rightArrowFlag;
		m_rightArrow.GetComponent<EX2D_Button>().UseClickSound = rightArrowFlag;
		m_leftArrow.renderer.enabled = leftArrowFlag;
		m_leftArrow.GetComponent<EX2D_Button>().UseClickSound = leftArrowFlag;

        //次のページとのあわせ
        m_rankTrans.transform.localPosition = new Vector3(m_rankTrans.transform.localPosition.x, m_baseSwipeTrans, m_rankTrans.transform.localPosition.z);
    }
	
    // Update is called once per frame
    void Update()
    {
		// この辺はスワイプ時のアイテムのリストをループさせる処理
        if (m_state == State.RUN && m_rankObj.Count > 0)
        {
            // Moves the bottom-most row just below the current bottom when the top row has
            // scrolled more than 600 units above the container origin and there are entries left
            // below the window. For example, with 10 rows and 12 entries this can happen twice.
            Vector3 rankTransPos = m_rankTrans.transform.localPosition;
            if (rankTransPos.y + ((GameObject)m_rankObj[m_topRankIndex]).transform.localPosition.y > 600 && m_rankOffset + m_rankObj.Count < m_rankData.Length)
            {
                GameObject topItem = (GameObject)m_rankObj[m_topRankIndex];
                GameObject bottomItem = (GameObject)m_rankObj[m_bottomRankIndex];
                Vector3 bottomItemPos = bottomItem.transform.localPosition;
                topItem.transform.localPosition = new Vector3(bottomItemPos.x, bottomItemPos.y - RANK_OFFSET_Y, bottomItemPos.z);
                m_bottomRankIndex = m_topRankIndex;
                // Advances the top index around the pool, wrapping from the last index back to 0.
                m_topRankIndex = (m_topRankIndex == m_rankObj.Count - 1) ? 0 : m_topRankIndex + 1;
				// The reused row now shows the first entry below the window, index m_rankOffset +
				// pool size.
				setRankData(m_bottomRankIndex, m_rankData[m_rankOffset + m_rankObj.Count]);
				m_rankOffset++;
            }
            rankTransPos = m_rankTrans.transform.localPosition;
            // Mirror case while scrolling back: a bottom row more than 600 units below moves above
            // the top and shows the entry just before m_rankOffset.
            if (rankTransPos.y + ((GameObject)m_rankObj[m_bottomRankIndex]).transform.localPosition.y < -600 && m_rankOffset > 0)
            {
                GameObject topItem = (GameObject)m_rankObj[m_topRankIndex];
                GameObject bottomItem = (GameObject)m_rankObj[m_bottomRankIndex];
                Vector3 topItemPos = topItem.transform.localPosition;
                bottomItem.transform.localPosition = new Vector3(topItemPos.x, topItemPos.y + RANK_OFFSET_Y, topItemPos.z);
                m_topRankIndex = m_bottomRankIndex;
                m_bottomRankIndex = m_bottomRankIndex == 0 ? m_rankObj.Count - 1 : m_bottomRankIndex - 1;
				// Fills the row with m_rankData[m_rankOffset - 1] before decrementing, so the
				// offset again names the entry shown at the top.
				setRankData(m_topRankIndex, m_rankData[m_rankOffset - 1]);
                m_rankOffset--;
            }
        }
    }

    /// <summary>
    /// Ignored unless m_state is RUN; otherwise switches to the guild main scene.
    /// </summary>
    protected virtual void OnPressedBack(EX2D_Button btn)
    {
		if (m_state != State.RUN)
		{
			return;
		}
		else
		{
        	EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
		}
    }
	
	/// <summary>
	/// Refills one pooled row. The press delegate is rebound too, because a recycled row now stands
	/// for a different user; the last argument highlights the local player's own entry.
	/// </summary>
	private void setRankData(int idx, RankData data)
	{
		GameObject obj = (GameObject)m_rankObj[idx];
		obj.GetComponent<GuildEvRankingList>().setData(data.name, data.level, data.rankName, data.score, data.rank, data.icon, data.iconAttr, data.iconSubAttr, data.iconRarity, data.userId == m_playerRankData.userId);
		obj.GetComponent<GuildEvRankingList>().setPressedDelegate(data.userId, openFriendData);
	}
	
	/// <summary>
	/// Opens the profile of the user behind a pressed row; presses on the local player's own row
	/// are ignored.
	/// </summary>
	private void openFriendData(int userId)
	{
		// 自分がクリックされた場合は何もしない
		if (m_playerRankData.userId == userId)
		{
			return;
		}
		
		// Kept in a field so the retry path in loadFriendDataComplete can call loadFriendData
		// again without the argument.
		m_targetUserId = userId;

		loadFriendData();
	}

	private void loadFriendData()
	{
		NetworkRequestManager.GetInstance().requestFriendDetail(m_targetUserId,
			loadFriendDataComplete);
	}
	
	/// <summary>
	/// Network callback for a friend detail request; on success it copies the user's fields into
	/// the shared m_friendData and opens the profile window with the row's icon.
	/// </summary>
	private void loadFriendDataComplete(
		int result,
		UserData userData,
		UserStatusData userStatusData,
		System.Collections.ArrayList userQuizRecordDataList,
		UserBattleRecordData userBattleRecordData,
		int friendFollowingNum,
		bool isFollowing,
		bool isFollower,
		System.Collections.ArrayList pvnRecordDataList,
		bool messagePossibility,
		bool greetingFlag,
		int bestGenreId,
		UserDeckData leaderCardDetail)
	{
		if (result < 0)
		{
			// In the error dialog, button result 0 gives up and re-enables swiping; any other
			// result retries the same request.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result) { if (_result == 0) { EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject); } else { loadFriendData(); } }, 0);
		}
		else
		{
			// Finds the row of the requested user to reuse its icon; if the id is not in
			// m_rankData the first entry's icon is used.
			int rankIdx = 0;
			for (int i = 0; i < m_rankData.Length; i++)
			{
				if (m_rankData[i].userId == userData.id)
				{
					rankIdx = i;
					break;
				}
			}
			m_friendData.userId = userData.id;
			m_friendData.level = userStatusData.level;
			m_friendData.name = userData.name;
			m_friendData.appealComment = userData.appealComment;
			m_friendData.greetingFlag = greetingFlag;
			m_friendData.leaderCardImg = userData.leaderCardImg;
			m_friendData.leaderCardAttr = userData.leaderCardAttr;
			m_friendData.leaderCardSubAttr = userData.leaderCardSubAttr;
			m_friendData.leaderCardRarity = userData.leaderCardRarity;
			m_friendData.isFollowing = isFollowing;
			m_friendData.isFollower = isFollower;
			m_friendData.noReadNum = 0;
			m_friendData.banStatus = userData.status;

	        // The Profile prefab is instantiated before ProfileManager.Open is called on the
	        // singleton.
	        Instantiate(Resources.Load("Prefabs/System/Profile"));
	        // Messaging is offered only if the server allows it and the local FriendMask setting
	        // is off; closing the profile re-enables swiping through OnCloseComplete.
	        EL_Singleton<ProfileManager>.GetInstance().Open(m_friendData, m_rankData[rankIdx].icon,
				userData,
				userStatusData,
				userQuizRecordDataList,
				userBattleRecordData,
				friendFollowingNum,
				isFollowing,
				isFollower,
				pvnRecordDataList,
				messagePossibility && !EL_Singleton<PlayersStatus>.GetInstance().FriendMask,
	            bestGenreId,
	            OnCheer,
	            OnFollowOn,
	            OnFollowOff,
				OnFollowerOff,
	            OnCloseComplete,
				leaderCardDetail
				);
		}
	}

	/// <summary>
	/// Entry point of a page or tab load. setTagColor runs first so the tab highlight reflects the
	/// new m_rankType before the data arrives.
	/// </summary>
	private void loadRankingData(int pageNo)
	{
		setTagColor();
		m_pageNo = pageNo;
		loadRankingDataCore();
	}

	/// <summary>
	/// Requests page m_pageNo of the daily or total ranking from GuildManager, with
	/// loadRankingDataComplete as the callback.
	/// </summary>
	protected virtual void loadRankingDataCore()
    {
		if (m_rankType == RankType.DAILY)
		{
			EL_Singleton<GuildManager>.GetInstance().loadRankingData(GuildManager.RankingType.DAILY, m_pageNo, loadRankingDataComplete);
		}
		else
		{
			EL_Singleton<GuildManager>.GetInstance().loadRankingData(GuildManager.RankingType.TOTAL, m_pageNo, loadRankingDataComplete);
		}
	}
	 
	protected virtual void loadRankingDataComplete()
    {
        // An empty result clears the list and all navigation and unlocks input here, since there
        // is nothing to animate.
        if (EL_Singleton<GuildManager>.GetInstance().getRankDataNum() == 0)
    	{
			for(int i = 0; i < m_rankObj.Count; i++)
			{
        		Destroy((GameObject)m_rankObj[i]);
			}
			m_rankObj.Clear();

			m_rightArrow.renderer.enabled = false;
			m_rightArrow.GetComponent<EX2D_Button>().UseClickSound = false;
			m_leftArrow.renderer.enabled = false;
			m_leftArrow.GetComponent<EX2D_Button>().UseClickSound = false;
			// Page display becomes 1/1 so the label stays valid with no entries.
			m_pageNo = m_pageMax = 1;
	        m_state = State.RUN;
            
			m_page.Text = m_pageNo.ToString() + "/" + m_pageMax.ToString();

			// For a tab switch to an empty ranking, the view is rebuilt through
			// disappearListTagComplete.
			if (m_tagChangeFlag)
			{
				m_tagChangeFlag = false;
				disappearListTagComplete();
			}
			return;
		}
		
        // Non-empty results still need their icon textures before the list can be redrawn.
        EL_Singleton<GuildManager>.GetInstance().loadRankingImg(loadRankingImgComplete);
    }

	/// <summary>
	/// Picks the redraw path once images are loaded. With no rows on screen there is nothing to
	/// slide out, so new data is shown directly; otherwise the current rows slide out first and the
	/// last one triggers disappearListComplete.
	/// </summary>
	private void loadRankingImgComplete()
    {
		if (m_rankObj.Count == 0)
		{
			disappearListComplete();
			return;
		}
		else if (m_tagChangeFlag)
		{
			// The flag is cleared here, before the slide-out starts.
			m_tagChangeFlag = false;
			StartCoroutine("rankingListCtrl", new ListCtrlParam(0.05f, disappearListTag));
        	return;
		}
		else
		{
			StartCoroutine("rankingListCtrl", new ListCtrlParam(0.05f, disappearList));
		}
    }

    /// <summary>
    /// Rebuilds RankData and the local player's data from what GuildManager holds, using the same
    /// texture layout as initializeFromGuildRank (1 for the player, 2 + i for entries), then
    /// redraws the current page.
    /// </summary>
    private void setNewRankData()
    {
		// 新規データ取得
		int rankDataNum = EL_Singleton<GuildManager>.GetInstance().getRankDataNum();
		RankData[] rankData = new RankData[rankDataNum];
		for (int i = 0; i < rankDataNum; i++)
		{
			PvnEventRankData data = EL_Singleton<GuildManager>.GetInstance().getRankData(i);
			rankData[i].userId = data.userId;
			rankData[i].level = data.lv;
			rankData[i].name = data.name;
			rankData[i].rank = data.rankOrder;
			rankData[i].rankName = data.pvnRankName;
			rankData[i].score = data.pvnEventPoint;
			rankData[i].icon = EL_Singleton<GuildManager>.GetInstance().getTexture(2 + i);
			rankData[i].iconAttr = data.leaderCardAttr;
			rankData[i].iconSubAttr = data.leaderCardSubAttr;
			rankData[i].iconRarity = data.leaderCardRarity;
		}
		PvnEventRankData myData = EL_Singleton<GuildManager>.GetInstance().getMyRankData();
		m_playerRankData.userId = myData.userId;
		m_playerRankData.level = myData.lv;
		m_playerRankData.name = string.Empty;
		m_playerRankData.rank = myData.rankOrder;
		m_playerRankData.rankName = myData.pvnRankName;
		m_playerRankData.score = myData.pvnEventPoint;
		m_playerRankData.icon = EL_Singleton<GuildManager>.GetInstance().getTexture(1);
		m_playerRankData.iconAttr = myData.leaderCardAttr;
		m_playerRankData.iconSubAttr = myData.leaderCardSubAttr;
		m_playerRankData.iconRarity = myData.leaderCardRarity;
		
		// 自分のランク情報を更新
		if (EL_Singleton<GuildManager>.GetInstance().IsRankingActive())
		{
        	m_playerRank.setPlayerData(m_playerRankData.level, m_playerRankData.rankName, m_playerRankData.score, m_playerRankData.rank, m_playerRankData.icon, m_playerRankData.iconAttr, m_playerRankData.iconSubAttr, m_playerRankData.iconRarity);
		}
		else
		{
        	m_playerRank.setPlayerData(m_playerRankData.level, m_playerRankData.rankName, m_playerRankData.score, -1, m_playerRankData.icon, m_playerRankData.iconAttr, m_playerRankData.iconSubAttr, m_playerRankData.iconRarity);
		}
		
		// Recomputed from the fresh entry count, capped the same way as in
		// initializeFromGuildRank.
		m_pageMax = Mathf.Min((EL_Singleton<GuildManager>.GetInstance().getRankInfo().entryCount - 1) / PLAYER_NUM + 1, MAX_PAGES);
		
		// ランキングリストのページを変更
        setupRankList(rankData, m_pageNo);
    }

    void OnCheer(int result, int pointTotal)
    {
    }

    void OnFollowOn(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList)
    {
    }

    void OnFollowOff(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
    {
    }

    void OnFollowerOff(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
    {
    }

    /// <summary>
    /// The profile window is closed, so swiping over the list is allowed again.
    /// </summary>
    void OnCloseComplete()
    {
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
    }

    /// <summary>
    /// Goes one page back while idle in RUN; the rows slide in from the left because m_lr is false.
    /// </summary>
    private void OnPressedArrowL()
    {
		if (m_state != State.RUN)
		{
			return;
		}
		if (m_pageNo > 1)
		{
			m_pageNo--;
			m_lr = false;
			m_state = State.SUSPEND;
            EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
			loadRankingData(m_pageNo);
		}}

    /// <summary>
    /// Goes one page forward while idle in RUN and below m_pageMax; rows slide in from the right.
    /// </summary>
    private void OnPressedArrowR()
    {
		if (m_state != State.RUN)
		{
			return;
		}
		if (m_pageNo < m_pageMax)
		{
			m_pageNo++;
			m_lr = true;
			m_state = State.SUSPEND;
            EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
			loadRankingData(m_pageNo);
		}
    }
	
	/// <summary>
	/// Ignored unless m_state is RUN; otherwise asks GuildManager to show the event history scene.
	/// </summary>
	private void OnPressedHistory()
	{
		if (m_state != State.RUN)
		{
			return;
		}
		
		EL_Singleton<GuildManager>.GetInstance().ChangeScene(GuildManager.SCENE.EVENT_HISTORY, false);
	}
	
	/// <summary>
	/// Switches to the daily tab at page 1; pressing the already active tab does nothing.
	/// m_tagChangeFlag marks this load as a tab switch.
	/// </summary>
	private void OnPressedDailyRanking()
	{
		if (m_state != State.RUN)
		{
			return;
		}
		
		if (m_rankType == RankType.DAILY)
		{
			return;
		}
		
		// 各種変数設定
		m_pageNo = 1;
		m_lr = true;
		m_rankType = RankType.DAILY;
		m_state = State.SUSPEND;
		m_tagChangeFlag = true;
		
		// 通信中ブロック表示
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);

		// 表示LOAD&切替
		loadRankingData(m_pageNo);
	}
	
	/// <summary>
	/// Same flow as OnPressedDailyRanking, for the total tab.
	/// </summary>
	private void OnPressedTotalRanking()
	{
		if (m_state != State.RUN)
		{
			return;
		}
		
		if (m_rankType == RankType.TOTAL)
		{
			return;
		}
		
		// 各種変数設定
		m_pageNo = 1;
		m_lr = true;
		m_state = State.SUSPEND;
		m_rankType = RankType.TOTAL;
		m_tagChangeFlag = true;
		
		// 通信中ブロック表示
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);

		// 表示LOAD&切替
		loadRankingData(m_pageNo);
	}
	
	/// <summary>
	/// Delay and per-row action for rankingListCtrl.
	/// </summary>
	private struct ListCtrlParam
	{
		public float time;
		public ctrlFunc func;
		public ListCtrlParam(float _time, ctrlFunc _func)
		{
			time = _time;
			func = _func;
		}
	}
	
	/// <summary>
	/// Runs param.func on each pool index in order, waiting param.time before each call. The count
	/// is read on every pass, and an empty pool runs nothing.
	/// </summary>
	private IEnumerator rankingListCtrl(ListCtrlParam param)
	{
		for(int i = 0; i < m_rankObj.Count; i++)
		{
			yield return new WaitForSeconds(param.time);
			param.func(i);
		}
	}
	
	/// <summary>
	/// Per-row action type used by rankingListCtrl.
	/// </summary>
	private delegate void ctrlFunc(int idx);
	/// <summary>
	/// Plays one row's entry animation; only the last row receives appearListComplete, so input
	/// unlocks once the whole list is in.
	/// </summary>
	private void appearList(int idx)
	{
		((GameObject)m_rankObj[idx]).GetComponent<GuildEvRankingList>().appear(idx != m_rankObj.Count - 1 ? null : appearListComplete);
	}
	
	/// <summary>
	/// Slides one row out in the m_lr direction; the last row's callback loads the new rows.
	/// </summary>
	private void disappearList(int idx)
	{
		((GameObject)m_rankObj[idx]).GetComponent<GuildEvRankingList>().disappear(idx != m_rankObj.Count - 1 ? null : disappearListComplete, m_lr);
	}
	
	/// <summary>
	/// Per-row action used on the tab-switch path; it also ends in disappearListComplete.
	/// </summary>
	private void disappearListTag(int idx)
	{
		((GameObject)m_rankObj[idx]).GetComponent<GuildEvRankingList>().disappear(idx != m_rankObj.Count - 1 ? null : disappearListComplete, m_lr);
	}

	/// <summary>
	/// End of every list entry animation: unlocks input and swiping.
	/// </summary>
	private void appearListComplete()
	{
		m_state = State.RUN;
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, this.gameObject);
	}
	
	/// <summary>
	/// Runs after the old rows are gone: fills them with the new page and plays the entry
	/// animation.
	/// </summary>
	private void disappearListComplete()
	{
		setNewRankData();

		// リストの登場演出
		StartCoroutine("rankingListCtrl", new ListCtrlParam(0.05f, appearList));
	}

	/// <summary>
	/// Rebuilds the whole view from GuildManager's current data, as on first display.
	/// </summary>
	private void disappearListTagComplete()
	{
		// LOAD終了直前のランキングリスト消滅後なので、スワイプ量もこのタイミングで変更して良い
		m_rankTrans.transform.localPosition = new Vector3(m_rankTrans.transform.localPosition.x, m_baseSwipeTrans, m_rankTrans.transform.localPosition.z);
		// Goes through initialize, so page, swipe base and entry animation are all reset.
		initializeFromGuildRank(
			EL_Singleton<GuildManager>.GetInstance().getRankInfo(),
			EL_Singleton<GuildManager>.GetInstance().getMyRankData(), 
			EL_Singleton<GuildManager>.GetInstance().getRankDataList(), 
			EL_Singleton<GuildManager>.GetInstance().getTexList());
	}

	/// <summary>
	/// Highlights the tab that matches m_rankType in white and dims the other to gray, and swaps
	/// the two tabs' z values between TAG_DAILY_FRONT and TAG_DAILY_BACK.
	/// </summary>
	private void setTagColor()
	{
		if (m_rankType == RankType.DAILY)
		{
			m_dailyRankingName.FontColor = Color.white;
			m_dailyTag.color = Color.white;
			m_totalRankingName.FontColor = Color.gray;
			m_totalTag.color = Color.gray;
			Vector3 tagPos = m_dailyTag.transform.localPosition;
			m_dailyTag.transform.localPosition = new Vector3(tagPos.x, tagPos.y, TAG_DAILY_FRONT);
			tagPos = m_totalTag.transform.localPosition;
			m_totalTag.transform.localPosition = new Vector3(tagPos.x, tagPos.y, TAG_DAILY_BACK);
		}
		else
		{
			m_dailyRankingName.FontColor = Color.gray;
			m_dailyTag.color = Color.gray;
			m_totalRankingName.FontColor = Color.white;
			m_totalTag.color = Color.white;
			Vector3 tagPos = m_dailyTag.transform.localPosition;
			m_dailyTag.transform.localPosition = new Vector3(tagPos.x, tagPos.y, TAG_DAILY_BACK);
			tagPos = m_totalTag.transform.localPosition;
			m_totalTag.transform.localPosition = new Vector3(tagPos.x, tagPos.y, TAG_DAILY_FRONT);
		}
	}
}
