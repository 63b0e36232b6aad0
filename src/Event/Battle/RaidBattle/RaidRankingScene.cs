/*
 * Drives a raid event ranking screen: a panel for the player's own rank and a scrolling list of
 * ranked entries, paged ten to a page and capped at five pages. initializeFromRaidRank turns raid
 * rank records and a texture list into RankData and hands them to initialize, which builds row
 * objects through setupRankList and staggers their appear animation with rankingListCtrl. An arrow
 * press sets SUSPEND and asks RaidSceneManager for another page; once its data and images arrive
 * the rows animate out, setNewRankData rebuilds them from the manager, they animate back in, and
 * appearListComplete restores RUN. While in RUN, Update recycles row objects as the list is
 * dragged, and tapping any row but the player's fetches friend details and opens a profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidRankingScene : MonoBehaviour
{
    /// <summary>
    /// Upper bound on pageMax, however many entries the ranking reports.
    /// </summary>
    private const int MAX_PAGES = 5;
    /// <summary>
    /// Entries per page, and the most row objects ever kept in m_rankObj.
    /// </summary>
    private const int PLAYER_NUM = 10;
    /// <summary>
    /// Local y of the first row; row i is placed at 82 - 110 * i, so row 3 sits at -248.
    /// </summary>
    private const float RANK_TOP_POS_Y		= 82.0f;
    private const float RANK_OFFSET_Y		= 110.0f;
    /// <summary>
    /// Per-row height used only for the swipe range in setupRankList.
    /// </summary>
    private const float RANK_BOTTOM_OFFSET_Y= 130.0f;
    private const float TAG_DAILY_FRONT		= -11.0f;
    private const float TAG_DAILY_BACK		= -6.0f;

    public enum RankType
    {
        DAILY = 0,
        TOTAL,
    }

    /// <summary>
    /// The default IDLE holds until the first list is shown; RUN allows button handling and row
    /// recycling; SUSPEND blocks both while a page loads.
    /// </summary>
    private enum State
    {
        IDLE = 0,
        RUN,
        SUSPEND,
    }

    public struct RankData
    {
        public int userId;
        public int rank;
        public string name;
        public int level;
        public string score;
        public string rankName;
        public Texture2D icon;
        public int iconAttr;
        public int iconRarity;
    }

    public struct RankInfo
    {
        public string title;
        public RankType rankType;
        public int maxPage;
    }

    [SerializeField]
    private RaidRankingSceneList m_playerRank;
    [SerializeField]
    private GameObject m_banner;
    [SerializeField]
    private GameObject m_rankTrans;
    [SerializeField]
    private SysFontText m_page;
    [SerializeField]
    private GameObject m_rightArrow;
    [SerializeField]
    private GameObject m_leftArrow;
    [SerializeField]
    private SysFontText m_noticeText;
    [SerializeField]
    private RaidRankNumberCtr m_rankNumberCtr;
    [SerializeField]
    private GameObject m_rankingUnit;
    [SerializeField]
    private GameObject m_rankingNone;
    [SerializeField]
    private GameObject m_notChallengeText;

    /// <summary>
    /// m_topRankIndex and m_bottomRankIndex index into m_rankObj, which is used as a ring, and name
    /// the rows currently highest and lowest on screen.
    /// </summary>
    private int m_topRankIndex;
    private int m_bottomRankIndex;
    /// <summary>
    /// Number of data entries scrolled past, so the top row always shows m_rankData[m_rankOffset].
    /// </summary>
    private int m_rankOffset;
    private RankData m_playerRankData;
    private RankData[] m_rankData;
    /// <summary>
    /// Container y captured in initialize; it is both the swipe minimum and the position the list
    /// is reset to.
    /// </summary>
    private float m_baseSwipeTrans;
    private int m_pageNo;
    private int m_pageMax;
    private int m_targetUserId;
    /// <summary>
    /// True for moving to a later page; it picks which side (x = 800 or -800) new rows are created
    /// on and is passed to each row's disappear.
    /// </summary>
    private bool m_lr;
    private bool m_tagChangeFlag;
    private State m_state;
    private RankType m_rankType;
    /// <summary>
    /// Row GameObjects for the current page, never more than PLAYER_NUM.
    /// </summary>
    private ArrayList m_rankObj = new ArrayList();

    // フレンド詳細取得用
    private FriendData m_friendData = new FriendData();

    void Start()
    {
        // The friend prefab is parented here and scaled to zero so it exists without being
        // visible.
        GameObject friend = (GameObject)Instantiate(Resources.Load("Prefabs/Friend/FriendMain")) as GameObject;
        friend.transform.parent = transform;
        friend.transform.localScale = Vector3.zero;

        m_noticeText.Text = GameString.GetString("PVN_EV_NOTICE");

        m_rankType = RankType.DAILY;
        m_lr = true;
    }

    public void initializeFromRaidRank(
        RaidRankInfoData _rankInfo,
        RaidRankData _myRankData,
        List<RaidRankData> _rankList,
        Texture2D[] _texList)
    {
        RankInfo rankInfo;
        RankData playerData;
        RankData[] rankData = new RankData[_rankList.Count];
    
        // for init
        rankInfo        = new RankInfo();
        playerData      = new RankData();

        rankInfo.title      = _rankInfo.title;
        // Pages needed for entryCount, capped at MAX_PAGES: 23 entries gives 22 / 10 + 1 = 3, 80
        // gives 9 and is capped to 5, and 0 gives (-1) / 10 = 0 in integer division, so 1.
        rankInfo.maxPage    = Mathf.Min((_rankInfo.entryCount - 1) / PLAYER_NUM + 1, MAX_PAGES);
        rankInfo.rankType   = m_rankType;

        playerData.userId   = _myRankData.userId;
        playerData.level    = _myRankData.lv;
        playerData.name     = _myRankData.name;
        playerData.rank     = _myRankData.rankOrder;
        playerData.rankName = string.Empty;
        playerData.score    = _myRankData.eventDamage;
        // The texture list is laid out as banner at 0, player icon at 1 and entry i at 2 + i, so
        // it must hold at least _rankList.Count + 2 textures.
        playerData.icon     = _texList[1];
        playerData.iconAttr = _myRankData.leaderCardAttr;
        playerData.iconRarity = _myRankData.leaderCardRarity;
        
        for (int i = 0; i < _rankList.Count; ++i) {
            rankData[i].userId      = _rankList[i].userId;
            rankData[i].level       = _rankList[i].lv;
            rankData[i].name        = _rankList[i].name;
            rankData[i].rank        = _rankList[i].rankOrder;
            rankData[i].rankName    = string.Empty;
            rankData[i].score       = _rankList[i].eventDamage;
            rankData[i].icon        = _texList[2 + i];
            rankData[i].iconAttr    = _rankList[i].leaderCardAttr;
            rankData[i].iconRarity  = _rankList[i].leaderCardRarity;
        }

        m_banner.renderer.material.mainTexture = _texList[0];
        initialize(rankInfo, playerData, rankData);
    }

    private void initialize(RankInfo info, RankData playerData, RankData[] dataList)
    {
        m_playerRankData = playerData;
        // m_playerRankData must be set before ShowRanking, which reads its rank.
        m_playerRank.setPlayerData(playerData.name, playerData.level, playerData.score, playerData.icon, playerData.iconAttr, playerData.iconRarity);
        ShowRanking();

        m_pageNo            = 1;
        m_pageMax           = info.maxPage;
        m_rankType          = info.rankType;

        // Captured before setupRankList, which uses it for the swipe range and the scroll reset.
        m_baseSwipeTrans = m_rankTrans.transform.localPosition.y;

        setupRankList(dataList,m_pageNo);
        // With no rows there is nothing to animate, so RUN is set at once instead of waiting for
        // appearListComplete.
        if (m_rankObj.Count > 0)
            StartCoroutine("rankingListCtrl",new ListCtrlParam(0.05f,appearList));
        else
            m_state = State.RUN;
    }
    
    private void setupRankList(RankData[] data,int pageNo)
    {
        m_rankData          = data;
        int i;
        GameObject go;

        // Existing rows are reused and only missing ones are created, so after a page change the
        // old objects receive the new data.
        for (i = 0;i < PLAYER_NUM && i < data.Length; i++)
        {
            if (m_rankObj.Count <= i) {
                go = (GameObject)Instantiate(Resources.Load("prefabs/Battle/RaidBattle/RaidRankingSceneList"));
                go.transform.parent = m_rankTrans.transform;
                // New rows start 800 units to the side given by m_lr, at their slot's y.
                go.transform.localPosition = new Vector3(800 * (m_lr?1:-1),RANK_TOP_POS_Y - RANK_OFFSET_Y * i,-1);
                go.GetComponent<RaidRankingSceneList>().setPressedDelegate(m_rankData[i].userId,openFriendData);
                m_rankObj.Add(go);
            }
            // setRankData also rebinds the press delegate, so reused rows answer for the new user.
            setRankData(i,m_rankData[i]);
        }

        m_rankOffset        = 0;
        m_topRankIndex      = 0;
        // Left at -1 when data is empty; Update skips an empty list, so it is never used as an
        // index then.
        m_bottomRankIndex   = i - 1;

        // A shorter page destroys the surplus rows and drops them from the list, so
        // m_rankObj.Count equals the entry count from here on.
        if (data.Length < PLAYER_NUM)
        {
            for (i = data.Length;i < PLAYER_NUM;i++)
            {
                if (m_rankObj.Count > i)
                    Destroy((GameObject)m_rankObj[i]);
            }
            m_rankObj.RemoveRange(data.Length,m_rankObj.Count - data.Length);
        }

        // prefabのpageNoを設定
        m_page.Text = pageNo.ToString() + "/" + m_pageMax.ToString();
        
        EX2D_SwipeController.SwipeInfo swipeInfo = new EX2D_SwipeController.SwipeInfo();
        swipeInfo.target = m_rankTrans;
        swipeInfo.pos_min = new Vector2(0, m_baseSwipeTrans);
        // Swipe range grows by 130 for each row past the fourth: 10 rows allow base to base + 780,
        // while 4 or fewer rows allow no movement.
        swipeInfo.pos_max = new Vector2(0, Mathf.Max(m_baseSwipeTrans,m_baseSwipeTrans + RANK_BOTTOM_OFFSET_Y * (m_rankObj.Count - 4)));
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(swipeInfo);
        // Swiping stays off until appearListComplete enables it after the rows finish appearing.
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);
        
        // An arrow at the first or last page is hidden and silent; the press handlers check the
        // same bounds.
        bool rightFlag = pageNo == m_pageMax ? false : true;
        bool leftFlag  = pageNo == 1 ? false : true;
        m_rightArrow.renderer.enabled   = rightFlag;
        m_rightArrow.GetComponent<EX2D_Button>().UseClickSound  = rightFlag;
        m_leftArrow.renderer.enabled    = leftFlag;
        m_leftArrow.GetComponent<EX2D_Button>().UseClickSound   = leftFlag;
        
        // Each rebuilt page starts scrolled back to the captured base position.
        m_rankTrans.transform.localPosition = new Vector3(m_rankTrans.transform.localPosition.x,m_baseSwipeTrans,m_rankTrans.transform.localPosition.z);
    }

    void Update ()
    {
        // Recycling runs only in RUN, so it never moves rows during page loads or animations.
        if (m_state == State.RUN && m_rankObj.Count > 0)
        {
            // A row counts as off screen when container y plus its own y passes 600 upward;
            // recycling it needs data beyond the ten shown, i.e. m_rankOffset + Count <
            // m_rankData.Length.
            Vector3 pos = m_rankTrans.transform.localPosition;
            // 上にスクロールした

            if (pos.y + ((GameObject)m_rankObj[m_topRankIndex]).transform.localPosition.y > 600 &&
                m_rankOffset + m_rankObj.Count < m_rankData.Length)
            {
                GameObject top = (GameObject)m_rankObj[m_topRankIndex];
                GameObject bottom = (GameObject)m_rankObj[m_bottomRankIndex];
                
                Vector3 bottomTrans = bottom.transform.localPosition;
                // The old top row is moved to 110 below the current bottom row and becomes the new
                // bottom.
                top.transform.localPosition = new Vector3(bottomTrans.x,bottomTrans.y - RANK_OFFSET_Y,bottomTrans.z);
 
                m_bottomRankIndex = m_topRankIndex;
                m_topRankIndex = m_topRankIndex == m_rankObj.Count - 1 ? 0 : m_topRankIndex + 1;
                
                // With 10 rows and offset 0 this loads m_rankData[10] into the recycled row, then
                // the offset becomes 1.
                setRankData(m_bottomRankIndex,m_rankData[m_rankOffset + m_rankObj.Count]);
                
                m_rankOffset++;
            }
            // 下にスクロールした
            if (m_rankTrans.transform.localPosition.y + ((GameObject)m_rankObj[m_bottomRankIndex]).transform.localPosition.y < -600 &&
                m_rankOffset > 0)
            {
                GameObject top = (GameObject)m_rankObj[m_topRankIndex];
                GameObject bottom = (GameObject)m_rankObj[m_bottomRankIndex];

                Vector3 topTrans = top.transform.localPosition;
                bottom.transform.localPosition = new Vector3(topTrans.x,topTrans.y + RANK_OFFSET_Y,topTrans.z);

                m_topRankIndex = m_bottomRankIndex;
                m_bottomRankIndex = m_bottomRankIndex == 0 ? m_rankObj.Count - 1 : m_bottomRankIndex - 1;

                setRankData(m_topRankIndex,m_rankData[m_rankOffset - 1]);

                m_rankOffset--;
            }
        }
    }

    private void OnPressedBack(EX2D_Button btn)
    {
        // Ignored until the list has finished appearing.
        if (m_state != State.RUN)
            return;
        
        RaidSceneManager.GetInstance().ChangeScene(RaidSceneManager.SCENE.PORTAL, false);
    }

    private void setRankData(int idx,RankData data)
    {
        GameObject go = (GameObject)m_rankObj[idx];
        // The last argument marks the row holding the player's own entry.
        go.GetComponent<RaidRankingSceneList>().setData(data.name,data.level,data.rankName,data.score,data.rank,data.icon,data.iconAttr,data.iconRarity,data.userId == m_playerRankData.userId);
        go.GetComponent<RaidRankingSceneList>().setPressedDelegate(data.userId,openFriendData);
    }

    private void openFriendData(int userId)
    {
        // Tapping the player's own row does nothing.
        if (m_playerRankData.userId == userId)
            return;

		// Kept in a field so the error dialog's retry can call loadFriendData again for the same
		// user.
		m_targetUserId = userId;
		loadFriendData();
    }

	private void loadFriendData()
	{
        NetworkRequestManager.GetInstance().requestFriendDetail(m_targetUserId, loadFriendDataComplete);
    }
    
    // フレンド詳細取得完了通知
    private void loadFriendDataComplete(int result
                                      , UserData userData
                                      , UserStatusData userStatusData
                                      , ArrayList userQuizRecordDataList
                                      , UserBattleRecordData userBattleRecordData
                                      , int friendFollowingNum
                                      , bool isFollowing
                                      , bool isFollower
                                      , ArrayList pvnRecordDataList
                                      , bool messagePossibility
                                      , bool greetingFlag
                                      , int bestGenreId
                                      , UserDeckData leaderCardDetail)
    {
        // A negative result is a failed request and goes to the error dialog below.
        if (result >= 0)
        {
            // Finds the tapped user's row data for its icon; if the id is not in m_rankData, index
            // 0's icon is used.
            int rankDataIndex = 0;
            for(int i = 0; i < m_rankData.Length; ++i)
            {
                if(m_rankData[i].userId == userData.id)
                {
                    rankDataIndex = i;
                    break;
                }
            }
            // フレンド詳細情報に設定
            m_friendData.userId              = userData.id;
            m_friendData.level               = userStatusData.level;
            m_friendData.name                = userData.name;
            m_friendData.appealComment       = userData.appealComment;
            m_friendData.greetingFlag        = greetingFlag;
            m_friendData.leaderCardImg       = userData.leaderCardImg;
            m_friendData.leaderCardAttr      = userData.leaderCardAttr;
            m_friendData.leaderCardRarity    = userData.leaderCardRarity;
            m_friendData.isFollowing         = isFollowing;
            m_friendData.isFollower          = isFollower;
            m_friendData.noReadNum           = 0;
            m_friendData.banStatus           = userData.status;

            // The profile prefab is instantiated before ProfileManager.Open is called.
            GameObject profileObj = Instantiate(Resources.Load("Prefabs/System/Profile")) as GameObject;
            // Messaging is offered only when the server allows it and the player's FriendMask is
            // off.
            ProfileManager.GetInstance().Open(m_friendData,
                                              m_rankData[rankDataIndex].icon,
                                              userData,
                                              userStatusData,
                                              userQuizRecordDataList,
                                              userBattleRecordData,
                                              friendFollowingNum,
                                              isFollowing,
                                              isFollower,
                                              pvnRecordDataList,
                                              messagePossibility && !PlayersStatus.GetInstance().FriendMask,
                                              bestGenreId,
                                              OnCheer,
                                              OnFollowOn,
                                              OnFollowOff,
                                              OnCloseComplete,
                                              leaderCardDetail);
        }
        else
        {
            // エラーダイアログのコールバック
            System.Action<int> dialogDelegate = (int _result) =>
            {
                // Dialog result 0 re-enables swiping; any other result retries the same request.
                if (_result == 0)
                {
                    EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
                }
                else
                {
                    loadFriendData();
                }
            };
            DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.ERROR_TYPE.EASY, result, dialogDelegate, 0);
        }
    }

    private void loadRankingData(int pageNo)
    {
        m_pageNo = pageNo;
        // The page number is stored before the request, and the manager calls
        // loadRankingDataComplete when it finishes.
        RaidSceneManager.GetInstance().loadRankingData(m_pageNo,loadRankingDataComplete);
    }

    private void loadRankingDataComplete()
    {
        // EMPTYだった場合
        if (RaidSceneManager.GetInstance().getRankDataNum() == 0)
        {
            // An empty page destroys every row, hides both arrows, forces the page to 1/1 and
            // returns to RUN without loading images.
            for (int i = 0;i < m_rankObj.Count;i++)
                Destroy((GameObject)m_rankObj[i]);

            m_rankObj.Clear();

            m_rightArrow.renderer.enabled   = false;
            m_rightArrow.GetComponent<EX2D_Button>().UseClickSound  = false;
            m_leftArrow.renderer.enabled    = false;
            m_leftArrow.GetComponent<EX2D_Button>().UseClickSound   = false;
            m_pageNo = m_pageMax = 1;

            m_state = State.RUN;
            m_page.Text = m_pageNo.ToString() + "/" + m_pageMax.ToString();

            // When m_tagChangeFlag is set, the empty case goes on straight to
            // disappearListTagComplete, since there is no list to animate out.
            if (m_tagChangeFlag)
            {
                m_tagChangeFlag = false;
                disappearListTagComplete();
            }

            return;
        }

        // Non-empty data continues only after the rank images load.
        RaidSceneManager.GetInstance().loadRankingImg(loadRankingImgComplete);
    }

    private void loadRankingImgComplete()
    {
        // 表示中のランキングが無い
        if (m_rankObj.Count == 0)
        {
            // With no rows on screen there is nothing to animate out, so the rebuild and appear
            // start at once.
            disappearListComplete();
            return;
        }

        // m_tagChangeFlag picks the disappearListTag path and is cleared so it applies once;
        // either path animates rows out 0.05 seconds apart.
        if (m_tagChangeFlag)
        {
            m_tagChangeFlag = false;
            StartCoroutine("rankingListCtrl",new ListCtrlParam(0.05f,disappearListTag));
        }
        else
            StartCoroutine("rankingListCtrl",new ListCtrlParam(0.05f,disappearList));
    }

    private void setNewRankData()
    {
        // Rebuilds the page from RaidSceneManager with the same field mapping and texture layout
        // as initializeFromRaidRank.
        int rankingDataNum = RaidSceneManager.GetInstance().getRankDataNum();
        RankData[] data = new RankData[rankingDataNum];
        for (int i = 0; i < rankingDataNum; ++i)
        {
            RaidRankData rankData = RaidSceneManager.GetInstance().getRankData(i);
            data[i].userId      = rankData.userId;
            data[i].level       = rankData.lv;
            data[i].name        = rankData.name;
            data[i].rank        = rankData.rankOrder;
            data[i].rankName    = string.Empty;
            data[i].score       = rankData.eventDamage;

            // 0:バナー画像, 1:自分の画像, 2~:プレイヤ画像なのでデータ番号 + 2の要素を使う
            data[i].icon        = RaidSceneManager.GetInstance().getTexture(2 + i);  
            
            data[i].iconAttr    = rankData.leaderCardAttr;
            data[i].iconRarity  = rankData.leaderCardRarity;
        }

        // The player's own record is refreshed too, so the top panel and the row highlight match
        // the new data.
        RaidRankData myRankData    = RaidSceneManager.GetInstance().getMyRankData();
        m_playerRankData.userId    = myRankData.userId;
        m_playerRankData.level     = myRankData.lv;
        m_playerRankData.name      = myRankData.name;
        m_playerRankData.rank      = myRankData.rankOrder;
        m_playerRankData.rankName  = string.Empty;
        m_playerRankData.score     = myRankData.eventDamage;

        m_playerRankData.icon      = RaidSceneManager.GetInstance().getTexture(1);
        m_playerRankData.iconAttr  = myRankData.leaderCardAttr;
        m_playerRankData.iconRarity = myRankData.leaderCardRarity;
        
        m_playerRank.setPlayerData(m_playerRankData.name, m_playerRankData.level, m_playerRankData.score, m_playerRankData.icon, m_playerRankData.iconAttr, m_playerRankData.iconRarity);
        ShowRanking();

        // Same page formula as initializeFromRaidRank; it must run before setupRankList, which
        // writes the page label and arrows from m_pageMax.
        m_pageMax = Mathf.Min((RaidSceneManager.GetInstance().getRankInfo().entryCount - 1) / PLAYER_NUM + 1, MAX_PAGES);

        setupRankList(data,m_pageNo);
    }

    private void ShowRanking()
    {
        // Three outcomes: ranking inactive shows a "ranking down" notice, rank 0 hides the rank
        // display, and any other rank shows its number right-aligned.
        if (!RaidSceneManager.GetInstance().IsRankingActive())
        {
            m_rankNumberCtr.gameObject.SetActive(false);
            m_rankingUnit.SetActive(false);
            m_rankingNone.SetActive(true);
            m_rankingNone.GetComponent<SysFontText>().Text = GameString.GetString("PVN_EV_RANKING_DOWN");
        }
        else if (m_playerRankData.rank == 0)
        {
            m_rankNumberCtr.gameObject.SetActive(false);
            m_rankingUnit.SetActive(false);
            m_rankingNone.SetActive(false);
        }
        else
        {
            m_rankingUnit.SetActive(true);
            m_rankingNone.SetActive(false);
            m_rankNumberCtr.setValue(m_playerRankData.rank,RaidRankNumberCtr.Align.ALIGN_RIGHT,0.35f);
        }
    }
    
    private void OnCheer(int result, int pointTotal)
    {
    }

    private void OnFollowOn(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList)
    {
    }

    private void OnFollowOff(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
    {
    }

    // 詳細を閉じたときの処理
    private void OnCloseComplete()
    {
        // Restores swiping once the profile view closes.
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
    }

    private void OnPressedArrowL()
    {
        if (m_state != State.RUN)
            return;
        // The page number changes before the load, and SUSPEND blocks further presses and row
        // recycling until appearListComplete or the empty-page path sets RUN.
        if (m_pageNo > 1)
        {
            m_pageNo--;
            // False makes rows leave and arrive from the other side than a forward page change.
            m_lr = false;
            m_state = State.SUSPEND;
            EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);
            loadRankingData(m_pageNo);
        }
    }

    private void OnPressedArrowR()
    {
        if (m_state != State.RUN)
            return;
        if (m_pageNo < m_pageMax)
        {
            m_pageNo++;
            m_lr = true;
            m_state = State.SUSPEND;
            EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);
            loadRankingData(m_pageNo);
        }
    }
    
    private delegate void ctrlFunc(int idx);
    /// <summary>
    /// Pairs the delay between rows with the per-row action that rankingListCtrl invokes.
    /// </summary>
    private struct ListCtrlParam
    {
        public float time;
        public ctrlFunc func;
        
        public ListCtrlParam(float _time,ctrlFunc _func) { time = _time;func = _func; }
    }

    private IEnumerator rankingListCtrl(ListCtrlParam param)
    {
        // ランキング一覧時間差出現
        for(int i = 0;i < m_rankObj.Count;i++)
        {
            // The delay comes before each row, so with 10 rows the last action starts about 0.5
            // seconds in; Count is re-read each pass.
            yield return new WaitForSeconds(param.time);
            param.func(i);
        }
    }

    /// <summary>
    /// Only the last row gets the completion callback, so appearListComplete runs once per
    /// appearance.
    /// </summary>
    private void appearList(int idx)
    {
        ((GameObject)m_rankObj[idx]).GetComponent<RaidRankingSceneList>().appear(idx == m_rankObj.Count - 1 ? new RaidRankingSceneList.OnAppearCompleteDelegate(appearListComplete) : null);
    }
    
    /// <summary>
    /// Only the last row reports completion, which starts the rebuild.
    /// </summary>
    private void disappearList(int idx)
    {
        ((GameObject)m_rankObj[idx]).GetComponent<RaidRankingSceneList>().disappear(idx == m_rankObj.Count - 1 ? new RaidRankingSceneList.OnDisappearCompleteDelegate(disappearListComplete) : null,m_lr);
    }

    /// <summary>
    /// Finishes through disappearListComplete, the same as disappearList.
    /// </summary>
    private void disappearListTag(int idx)
    {
        ((GameObject)m_rankObj[idx]).GetComponent<RaidRankingSceneList>().disappear(idx == m_rankObj.Count - 1 ? new RaidRankingSceneList.OnDisappearCompleteDelegate(disappearListComplete) : null,m_lr);
    }

    // ランキング一覧,表示完了したので操作可能にする
    private void appearListComplete()
    {
        // RUN is what lets Update resume recycling and the arrow and back handlers respond.
        m_state = State.RUN;
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
    }
    // ランキング一覧,消え終わったので再出現させとく
    private void disappearListComplete()
    {
        // Rows are rebuilt before the appear coroutine starts, because appearList indexes the new
        // m_rankObj.
        setNewRankData();
        StartCoroutine("rankingListCtrl",new ListCtrlParam(0.05f,appearList));
    }
    
    // タグ切り替え時ランキング一覧,消え終わったので再出現させとく
    private void disappearListTagComplete()
    {
        // After the scroll position is reset, a full rebuild from the manager's data sets the page
        // back to 1 and resets the row indices.
        m_rankTrans.transform.localPosition = new Vector3(m_rankTrans.transform.localPosition.x,m_baseSwipeTrans,m_rankTrans.transform.localPosition.z);

        initializeFromRaidRank(
            RaidSceneManager.GetInstance().getRankInfo(),
            RaidSceneManager.GetInstance().getMyRankData(),
            RaidSceneManager.GetInstance().getRankDataList(),
            RaidSceneManager.GetInstance().getTexList());
    }

}
