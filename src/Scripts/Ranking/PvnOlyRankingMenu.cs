/*
 * Shows an event ranking screen with tabs: a team ranking built from team info, and personal
 * rankings loaded one page at a time through GuildManager. initializeFromGuildRank lays out the
 * tabs and opens the team view. The first time, the FirstDownload coroutine sets up each team
 * item, downloads voices and requests a rule image before setting State.RUN. Pressing a tab or
 * page arrow sets State.SUSPEND and calls loadCurrentTypeRankingData. Its callbacks run load, row
 * fade-out, setNewRankData and row fade-in, and the last of these sets State.RUN again. While in
 * RUN, Update reuses at most PLAYER_NUM row objects as a ring as the list scrolls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PvnOlyRankingMenu : MonoBehaviour
{
	/// <summary>
	/// Tab kinds. Team switches the screen to the team roots. PersonalDaily and PersonalTotal
	/// request data in loadCurrentTypeRankingData. TotalKill and OneTurnKill have no branch there.
	/// </summary>
	public enum TagType
	{
		PersonalDaily,
		PersonalTotal,
		Team,
        TotalKill,
        OneTurnKill,
	}

	[SerializeField]
	protected GameObject m_personalRoot;

    [SerializeField]
    protected GameObject m_teamRoot;

    [SerializeField]
    protected GuildEvRankingList m_playerRank;

	[SerializeField]
	protected List<TagView> m_tagViewList;

	[SerializeField]
	protected GameObject m_tagArrowL;

	[SerializeField]
	protected GameObject m_tagArrowR;

    [SerializeField]
	protected GameObject m_banner;

	[SerializeField]
	protected GameObject m_rankTrans;

	[SerializeField]
	protected SysFontText m_page;

    [SerializeField]
	protected GameObject m_headBG;

	[SerializeField]
	protected GameObject m_rightArrow;

	[SerializeField]
	protected GameObject m_leftArrow;

	[SerializeField]
	protected SysFontText m_noticeText;

    [SerializeField]
    protected SysFontText m_noticeTextTeam;
    
    
    [SerializeField] private Transform m_teamListRoot;
    [SerializeField] private Transform m_teamLocTop;
    [SerializeField] private Transform m_teamLocBottom;
    [SerializeField] private Renderer m_ruleTextImg;
    

    protected static readonly int MAX_PAGES = 5;

	protected static readonly int PLAYER_NUM = 10;

	protected static readonly float RANK_TOP_POS_Y = 146.0f;

	protected static readonly float RANK_OFFSET_Y = 120.0f;

    protected static readonly float TAG_FRONT_Z = -11.0f;
    protected static readonly float TAG_BACK_Z = -6.0f;

    /// <summary>
    /// m_tagIndex counts over the whole tag list, not just the tabs visible on the current tab
    /// page.
    /// </summary>
    protected TagInfo CurrentTagInfo { get { return m_tagInfoList[m_tagIndex]; } }


    /// <summary>
    /// m_topRankIndex and m_bottomRankIndex are positions in m_rankObj of the rows that are
    /// currently highest and lowest on screen. Update changes them as a ring, so they need not be 0
    /// and Count - 1.
    /// </summary>
    protected int m_topRankIndex;

	protected int m_bottomRankIndex;

	/// <summary>
	/// Number of ranking entries scrolled past the top. The entry shown in the top row is
	/// m_rankData[m_rankOffset].
	/// </summary>
	protected int m_rankOffset;

	/// <summary>
	/// Row GameObjects, one per visible entry, capped at PLAYER_NUM. Each item is cast back to
	/// GameObject wherever it is used.
	/// </summary>
	protected ArrayList m_rankObj = new ArrayList();

	protected List<RankData> m_rankData = new List<RankData>();

	protected RankData m_playerRankData;

	/// <summary>
	/// Scroll container y captured in initialize. Scrolling is reset to it and measured from it.
	/// </summary>
	protected float m_baseSwipeTrans;

	protected FriendData m_friendData = new FriendData();

	protected int m_pageNo;

	protected int m_pageMax;

	protected int m_targetUserId;

	/// <summary>
	/// Direction of the page change: true for right or a new tab, false for left. New rows start at
	/// x = 800 or -800 accordingly, and disappear receives it.
	/// </summary>
	protected bool m_lr;

	/// <summary>
	/// Set by OnPressedTag so the load callbacks rebuild the view for the new tab instead of only
	/// swapping rows.
	/// </summary>
	protected bool m_tagChangeFlag;

	protected int m_tagPageNo;

	protected int m_tagPageMax;

	protected List<TagInfo> m_tagInfoList = new List<TagInfo>();
    private List<PvnOlyEvData.TeamInfo> m_teamList;
    private List<PvnOlyHQRankItem> m_teamRankItemList = new List<PvnOlyHQRankItem>();
    /// <summary>
    /// Textures returned by the rule-image request. They are destroyed in OnDestroy.
    /// </summary>
    protected Texture2D[] m_dlTexList;


	protected State m_state;

	protected int m_tagIndex;

	/// <summary>
	/// Set once FirstDownload finishes its setup. Later team views only fade existing items in, and
	/// guild-master voice presses are ignored until then.
	/// </summary>
	protected bool m_isEndFirstDownload;

	protected virtual void Start()
	{
		// Instantiates the friend prefab under this object at zero scale, so it exists but is not
		// visible.
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Friend/FriendMain"));
		gameObject.transform.parent = base.transform;
		gameObject.transform.localScale = Vector3.zero;
		
        
		string noticeMessage = GameString.GetString("PVN_EV_NOTICE");
		m_noticeText.Text = noticeMessage;
        m_noticeTextTeam.Text = noticeMessage;
        

        m_tagIndex = 0;
        m_lr = true;
        m_ruleTextImg.gameObject.SetActive(false);
    }


    public virtual void initializeFromGuildRank(List<TagInfo> _tagList, List<PvnOlyEvData.TeamInfo> teamList)
    {
        m_teamList = teamList;
        // With an empty tag list the tab fields keep their defaults, and the team view is still
        // built.
        if (_tagList.Count > 0)
		{
			m_tagPageNo = 0;
			// Ceiling division: 5 tags over 3 tab views gives (5 - 1) / 3 + 1 = 2 tab pages.
			m_tagPageMax = (_tagList.Count - 1) / m_tagViewList.Count + 1;
			m_tagInfoList = _tagList;
			UpdateTagVisible();
		}
		
        InitializeAsTeamRanking(teamList);
        
	}
    
    private void InitializeAsTeamRanking(List<PvnOlyEvData.TeamInfo> teamList)
    {
        m_teamList = teamList;
        m_pageNo = 1;
        m_pageMax = 1;

        Vector3 origin = Vector3.zero;
        // Spreads the items evenly from top to bottom marker. For 3 teams, each step is half the
        // marker distance.
        Vector3 offset = (m_teamLocBottom.localPosition - m_teamLocTop.localPosition) / (teamList.Count - 1);

        // Items are created and downloaded only once. Coming back to the Team tab later just
        // replays the staggered fade-in.
        if (!m_isEndFirstDownload)
        {
            for (int orderIdx = 0; orderIdx < teamList.Count; orderIdx++)
            {
                GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Guild/PvnOly/PvnOlyHQRankItem"));
                Transform trans = obj.transform;
                trans.parent = m_teamListRoot;
                // Positions are relative to the list root origin, not to m_teamLocTop. Each later
                // item also moves 4 units along -z, so item 2 sits at z = -8.
                trans.localPosition = origin + offset * orderIdx + Vector3.back * 4 * orderIdx;

                PvnOlyHQRankItem ctrl = obj.GetComponent<PvnOlyHQRankItem>();
                m_teamRankItemList.Add(ctrl);
            }

            StartCoroutine(FirstDownload());
            m_state = State.SUSPEND;
        }
        else
        {
            for (int i = 0; i < m_teamRankItemList.Count; i++)
            {
                m_teamRankItemList[i].FadeIn(i * 0.2f);
            }

            m_state = State.RUN;
        }
    }

    /// <summary>
    /// Moves the team list 1000 units right, sets up each item one after another, and waits for
    /// each setup callback before starting the next. It then tweens the list back over 1 second and
    /// fades items in 0.2 seconds apart. After that it waits for the voice downloads and issues the
    /// rule-image request without waiting for it. Finally it clears any personal rows and sets
    /// State.RUN.
    /// </summary>
    protected IEnumerator FirstDownload()
    {
        var evData = GameManager.GetInstance().GetPvnOlyEvData();

        var trans = m_teamListRoot;
        var orgPos = trans.localPosition;
        trans.localPosition += new Vector3(1000, 0, 0);

        // Bounded by both lists, so a mismatch between created items and team entries cannot index
        // past either one.
        for (int i = 0; i < m_teamRankItemList.Count && i < m_teamList.Count; i++)
        {
            var tInfo = m_teamList[i];
            var isMine = tInfo.id == evData.teamInfo.id;
            var ctrl = m_teamRankItemList[i];
            if (ctrl != null)
            {
                var isEnd = false;
                ctrl.SetupInfoAsync(tInfo, evData.personalInfo, isMine, OnPressedGM, () => isEnd = true);
                while (!isEnd)
                {
                    yield return 0;
                }

                // Orders are 1-based, so order 1 becomes position 0 out of Count - 1.
                ctrl.AdjustByOrder(tInfo.order - 1, m_teamList.Count - 1, 0.5f);
            }
        }
        
        iTween.MoveTo(trans.gameObject, iTween.Hash(
            "position", orgPos,
            "islocal", true,
            "time", 1.0f,
            "easetype", iTween.EaseType.easeInOutQuad
            ));
        // Matches the 1-second tween, so the fade-in starts once the list is back in place.
        yield return new WaitForSeconds(1.0f);
        for (int i = 0; i < m_teamRankItemList.Count; i++)
        {
            m_teamRankItemList[i].FadeIn(i * 0.2f);
        }

        {
            bool isEnd = false;
            var voiceKeyList = new List<string>();
            foreach (var t in m_teamList)
            {
                voiceKeyList.Add(PvnOlyUtils.GetVoiceBundleName(t, TeamOrderToVoiceID(t.order)));
            }
            // Voice keys are derived per team from its order, the same way OnPressedGM derives the
            // voice it plays.
            SoundManager.GetInstance().RequestDownloadVOICE(voiceKeyList, SoundManager.VOICE_GROUP.Talk, state => isEnd = true, true);
            while (!isEnd)
            {
                yield return 0;
            }
        }

        var pathArray = new string[1] { PvnOlyUtils.GetRankingRuleImgPath(evData.rankingRuleTextImg) };
        // The callback runs whenever the response arrives. The lines after this call do not wait
        // for it. A negative result leaves the rule image hidden and m_dlTexList unset.
        NetworkRequestManager.GetInstance().requestImagesByPath(pathArray, (result, texList) =>
        {
            if (result < 0)
            {
                return;
            }

            if (texList.Length > 0 && m_ruleTextImg != null)
            {
                m_ruleTextImg.gameObject.SetActive(true);
                m_ruleTextImg.material.mainTexture = texList[0];

                // MoveFrom starts the image at local x = 1000 and slides it to where it is placed.
                iTween.MoveFrom(m_ruleTextImg.gameObject, iTween.Hash("x", 1000f, "islocal", true,
                    "time", 1.0f,
                    "easetype", iTween.EaseType.easeInOutQuad
                    ));
            }

            m_dlTexList = texList;

        }, 0, false);


        // Clearing m_tagChangeFlag before onLoadedRankingDataEmpty stops that call from rebuilding
        // a personal view.
        m_isEndFirstDownload = true;
        m_tagChangeFlag = false;
        onLoadedRankingDataEmpty();
        m_state = State.RUN;
    }


    /// <summary>
    /// Does nothing before the first download completes. Otherwise it stops the current voice, then
    /// plays the one matched to the team's order.
    /// </summary>
    protected void OnPressedGM(PvnOlyEvData.TeamInfo teamInfo)
    {
        if (m_isEndFirstDownload)
        {
            SoundManager.GetInstance().StopVoice(SoundManager.VOICE_PRIORITY.UNKNOWN);

            var id = TeamOrderToVoiceID(teamInfo.order);
            PvnOlyUtils.PlayGuildMasterVoice(teamInfo, id);    
        }

        
    }

    /// <summary>
    /// Order 1 maps to HQ_01 and 2 maps to HQ_02. Every other order, including 0 and anything above
    /// 2, maps to HQ_03.
    /// </summary>
    private string TeamOrderToVoiceID(int order)
    {
        switch (order)
        {
            case 1:
                return PvnOlyConsts.VOICE_KEYS.HQ_01;
            case 2:
                return PvnOlyConsts.VOICE_KEYS.HQ_02;
            default:
                return PvnOlyConsts.VOICE_KEYS.HQ_03;
        }
    }

    /// <summary>
    /// Converts server rank records into RankData. Expects _texList laid out as: index 0 the
    /// banner, index 1 the player's icon, index 2 + i the icon for list entry i.
    /// </summary>
    protected void InitializeAsPersonalRanking(PvnEventRankInfoData _rankInfo, PvnEventRankData _myRankData, List<PvnEventRankData> _rankList, Texture2D[] _texList)
	{
		RankInfo rankInfo = new RankInfo();
		RankData playerData = new RankData();
		List<RankData> list = new List<RankData>();
		if (_rankInfo != null)
		{
			rankInfo.title = _rankInfo.title;
			// Pages of 10 capped at 5. For example, 23 entries gives 22 / 10 + 1 = 3 pages, 60
			// entries is capped to 5, and 0 entries gives -1 / 10 = 0 + 1 = 1. With no rank info,
			// maxPage stays 0.
			rankInfo.maxPage = Mathf.Min((_rankInfo.entryCount - 1) / 10 + 1, 5);
		}
		playerData.userId = _myRankData.userId;
		playerData.level = _myRankData.lv;
		playerData.name = string.Empty;
		playerData.rank = _myRankData.rankOrder;
		playerData.rankName = _myRankData.pvnRankName;
		playerData.score = _myRankData.pvnEventPoint;
		playerData.icon = _texList[1];
        playerData.iconAttr = _myRankData.leaderCardAttr;
        playerData.iconSubAttr = _myRankData.leaderCardSubAttr;
        playerData.iconRarity = _myRankData.leaderCardRarity;
        for (int i = 0; _rankList != null && i < _rankList.Count; i++)
		{
			RankData item = new RankData();
			item.userId = _rankList[i].userId;
			item.level = _rankList[i].lv;
			item.name = _rankList[i].name;
			item.rank = _rankList[i].rankOrder;
			item.rankName = _rankList[i].pvnRankName;
			item.score = _rankList[i].pvnEventPoint;
			item.icon = _texList[2 + i];
            item.iconAttr = _rankList[i].leaderCardAttr;
            item.iconSubAttr = _rankList[i].leaderCardSubAttr;
            item.iconRarity = _rankList[i].leaderCardRarity;
            list.Add(item);
		}

		m_banner.renderer.material.mainTexture = _texList[0];

		initialize(rankInfo, playerData, list);
	}

	/// <summary>
	/// Fills the player panel, builds page 1 and starts the staggered row appearance. State stays
	/// SUSPEND until appearListComplete, unless there are no rows to animate.
	/// </summary>
	protected void initialize(RankInfo info, RankData playerData, List<RankData> dataList)
	{
		m_playerRankData = playerData;
		if (GuildManager.GetInstance().IsRankingActive())
		{
            m_playerRank.setPlayerData(playerData.level, playerData.rankName, playerData.score, playerData.rank, playerData.icon, playerData.iconAttr, playerData.iconSubAttr, playerData.iconRarity);
		}
		else
		{
            // Passing -1 instead of the rank number when GuildManager reports ranking as inactive.
            m_playerRank.setPlayerData(playerData.level, playerData.rankName, playerData.score, -1, playerData.icon, playerData.iconAttr, playerData.iconSubAttr, playerData.iconRarity);
		}
		m_pageNo = 1;
		m_pageMax = info.maxPage;
		m_baseSwipeTrans = m_rankTrans.transform.localPosition.y;
		setupRankList(dataList, m_pageNo);
		setTagColor();
		if (m_rankObj.Count > 0)
		{
			StartCoroutine("rankingListCtrl", new ListCtrlParam(0.05f, appearList));
		}
		else
		{
			m_state = State.RUN;
		}
	}

	/// <summary>
	/// Reuses existing row objects, creates missing ones up to PLAYER_NUM, destroys rows beyond the
	/// data count and resets scrolling. Only the first PLAYER_NUM entries are bound here. Update
	/// binds later entries while scrolling.
	/// </summary>
	protected void setupRankList(List<RankData> rankDataList, int pageNo)
	{
		m_rankData = rankDataList;
		int i = 0;
		GameObject gameObject;
		for (; i < PLAYER_NUM && i < rankDataList.Count; i++)
		{
			if (m_rankObj.Count <= i)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("prefabs/Guild/GuildEventRankingList"));
				gameObject.transform.parent = m_rankTrans.transform;
				// New rows start 800 units off to the side given by m_lr. Row i sits at y = 146 -
				// 120 * i, so row 3 is at -214.
				gameObject.transform.localPosition = new Vector3(800f * ((!m_lr) ? (-1) : 1), RANK_TOP_POS_Y - RANK_OFFSET_Y * (float)i, -1f);
				gameObject.GetComponent<GuildEvRankingList>().setPressedDelegate(m_rankData[i].userId, openFriendData);
				m_rankObj.Add(gameObject);
			}
			setRankData(i, m_rankData[i]);
		}

		m_rankOffset = 0;
		m_topRankIndex = 0;
		// Becomes -1 when the list is empty. Update is guarded by m_rankObj.Count > 0, so it is
		// not used then.
		m_bottomRankIndex = i - 1;
		if (rankDataList.Count < PLAYER_NUM)
		{
			i = rankDataList.Count;
			for (; i < PLAYER_NUM; i++)
			{
				if (m_rankObj.Count > i)
				{
					UnityEngine.Object.Destroy((GameObject)m_rankObj[i]);
				}
			}

			// Removes the references to the rows destroyed just above, so m_rankObj.Count equals
			// the number of entries shown.
			m_rankObj.RemoveRange(rankDataList.Count, m_rankObj.Count - rankDataList.Count);
		}
		
        m_page.Text = pageNo + "/" + m_pageMax;
		EX2D_SwipeController.SwipeInfo info = new EX2D_SwipeController.SwipeInfo();
		info.target = m_rankTrans;
		info.pos_min = new Vector2(0f, m_baseSwipeTrans);
		// Lets the list scroll by one row height for every row past three, never below the base.
		// For example, 10 rows gives base + 840, and 2 rows gives no scroll range.
		info.pos_max = new Vector2(0f, Mathf.Max(m_baseSwipeTrans, m_baseSwipeTrans + RANK_OFFSET_Y * (float)(m_rankObj.Count - 3)));
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetSwipeInfo(info);
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, base.gameObject);
		// The right arrow hides on the last page and the left arrow hides on page 1, and click
		// sounds follow their visibility.
		bool flag = pageNo != m_pageMax;
		bool flag2 = pageNo != 1;
		m_rightArrow.renderer.enabled = flag;
		m_rightArrow.GetComponent<EX2D_Button>().UseClickSound = flag;
		m_leftArrow.renderer.enabled = flag2;
		m_leftArrow.GetComponent<EX2D_Button>().UseClickSound = flag2;
		m_rankTrans.transform.localPosition = new Vector3(m_rankTrans.transform.localPosition.x, m_baseSwipeTrans, m_rankTrans.transform.localPosition.z);
	}

	/// <summary>
	/// Recycles rows while scrolling. When the top row passes y &gt; 600 and entries remain below,
	/// it moves under the bottom row and takes the next entry. When the bottom row passes y &lt;
	/// -600 and entries were skipped above, it moves above the top row and takes the previous one.
	/// </summary>
	private void Update()
	{
		if (m_state == State.RUN && m_rankObj.Count > 0)
		{
			Vector3 localPosition = m_rankTrans.transform.localPosition;
			// m_rankOffset + Count is the index of the first entry not yet shown. For example, 10
			// rows over 15 entries can scroll down 5 times.
			if (localPosition.y + ((GameObject)m_rankObj[m_topRankIndex]).transform.localPosition.y > 600.0f && m_rankOffset + m_rankObj.Count < m_rankData.Count)
			{
				GameObject gameObject = (GameObject)m_rankObj[m_topRankIndex];
				GameObject gameObject2 = (GameObject)m_rankObj[m_bottomRankIndex];
				Vector3 localPosition2 = gameObject2.transform.localPosition;
				gameObject.transform.localPosition = new Vector3(localPosition2.x, localPosition2.y - RANK_OFFSET_Y, localPosition2.z);
				m_bottomRankIndex = m_topRankIndex;
				// Advances the top index around the ring, wrapping from the last row back to 0.
				m_topRankIndex = ((m_topRankIndex != m_rankObj.Count - 1) ? (m_topRankIndex + 1) : 0);
				setRankData(m_bottomRankIndex, m_rankData[m_rankOffset + m_rankObj.Count]);
				m_rankOffset++;
			}
			Vector3 localPosition3 = m_rankTrans.transform.localPosition;
			if (localPosition3.y + ((GameObject)m_rankObj[m_bottomRankIndex]).transform.localPosition.y < -600.0f && m_rankOffset > 0)
			{
				GameObject gameObject3 = (GameObject)m_rankObj[m_topRankIndex];
				GameObject gameObject4 = (GameObject)m_rankObj[m_bottomRankIndex];
				Vector3 localPosition4 = gameObject3.transform.localPosition;
				gameObject4.transform.localPosition = new Vector3(localPosition4.x, localPosition4.y + RANK_OFFSET_Y, localPosition4.z);
				m_topRankIndex = m_bottomRankIndex;
				// Steps the bottom index back around the ring, wrapping from 0 to the last row.
				m_bottomRankIndex = ((m_bottomRankIndex != 0) ? (m_bottomRankIndex - 1) : (m_rankObj.Count - 1));
				setRankData(m_topRankIndex, m_rankData[m_rankOffset - 1]);
				m_rankOffset--;
			}
		}
	}

    /// <summary>
    /// Releases the downloaded rule textures and the guild-master voices loaded for this screen.
    /// </summary>
    protected virtual void OnDestroy()
	{
        Utils.DestroyTexture(ref m_dlTexList);
        PvnOlyUtils.ReleaseGuildMasterVoice();
    }

    /// <summary>
    /// Leaves for the guild main scene only while no load or animation is running.
    /// </summary>
    private void OnPressedBack(EX2D_Button btn)
	{
		if (m_state == State.RUN)
		{
			GameManager.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
		}
	}

    /// <summary>
    /// Also rebinds the press handler because recycled rows change which user they show. The
    /// player's own row is flagged by matching userId against m_playerRankData.
    /// </summary>
    protected void setRankData(int idx, RankData data)
	{
		GameObject gameObject = (GameObject)m_rankObj[idx];
		gameObject.GetComponent<GuildEvRankingList>().setData(data.name, data.level, data.rankName, data.score, data.rank, data.icon, data.iconAttr, data.iconSubAttr, data.iconRarity, data.userId == m_playerRankData.userId);
		gameObject.GetComponent<GuildEvRankingList>().setPressedDelegate(data.userId, openFriendData);
	}
    



    /// <summary>
    /// Updates tab highlight and roots first, then requests data for the current tab. The daily
    /// ranking is filtered by the player's team id. The Team tab needs no request and goes straight
    /// to the empty handler, which rebuilds the team view when a tab change is pending.
    /// </summary>
    protected virtual void loadCurrentTypeRankingData(int pageNo)
	{
		setTagColor();
        SetTagUI();

		m_pageNo = pageNo;

        var evData = GameManager.GetInstance().GetPvnOlyEvData();

        switch (CurrentTagInfo.type)
		{
		case TagType.PersonalDaily:
			GuildManager.GetInstance().loadRankingDataByTeam(GuildManager.RankingType.DAILY, m_pageNo, evData.teamInfo.id, loadRankingDataComplete);
			break;
		case TagType.PersonalTotal:
			GuildManager.GetInstance().loadRankingData(GuildManager.RankingType.TOTAL, m_pageNo, loadRankingDataComplete);
			break;
		case TagType.Team:
			onLoadedRankingDataEmpty();
			break;
		}
	}



    

    /// <summary>
    /// No entries with both rank info and own rank present still loads images, so the tab-change
    /// rebuild can show the player panel. With data missing, the pending tab change is dropped.
    /// Entries present lead to loadRankingImgComplete.
    /// </summary>
    protected void loadRankingDataComplete()
	{
		if (GuildManager.GetInstance().getRankDataNum() == 0)
		{
			if (GuildManager.GetInstance().getRankInfo() != null && GuildManager.GetInstance().getMyRankData() != null)
			{
				GuildManager.GetInstance().loadRankingImg(onLoadedRankingDataEmpty);
			}
			else
			{
				m_tagChangeFlag = false;
				onLoadedRankingDataEmpty();
			}
		}
		else
		{
			GuildManager.GetInstance().loadRankingImg(loadRankingImgComplete);
		}
	}

	/// <summary>
	/// Clears every row and shows page 1/1 with both arrows hidden before returning to RUN. If a
	/// tab change is pending, it hands off to disappearListTagComplete to build the new tab's view.
	/// </summary>
	protected void onLoadedRankingDataEmpty()
	{
		for (int i = 0; i < m_rankObj.Count; i++)
		{
			UnityEngine.Object.Destroy((GameObject)m_rankObj[i]);
		}

		m_rankObj.Clear();
		bool flag = false;
		m_rightArrow.renderer.enabled = flag;
		m_rightArrow.GetComponent<EX2D_Button>().UseClickSound = flag;
		bool flag2 = false;
		m_leftArrow.renderer.enabled = flag2;
		m_leftArrow.GetComponent<EX2D_Button>().UseClickSound = flag2;
		m_pageNo = (m_pageMax = 1);
		m_state = State.RUN;
		m_page.Text = m_pageNo + "/" + m_pageMax;
		if (m_tagChangeFlag)
		{
			m_tagChangeFlag = false;
			disappearListTagComplete();
		}
	}

	/// <summary>
	/// With no rows on screen there is nothing to animate out, so it rebuilds at once. Otherwise
	/// rows fade out 0.05 seconds apart, and the last one triggers disappearListComplete.
	/// </summary>
	protected void loadRankingImgComplete()
	{
		if (m_rankObj.Count == 0)
		{
			disappearListComplete();
		}
		else if (m_tagChangeFlag)
		{
			m_tagChangeFlag = false;
			StartCoroutine("rankingListCtrl", new ListCtrlParam(0.05f, disappearListTag));
		}
		else
		{
			StartCoroutine("rankingListCtrl", new ListCtrlParam(0.05f, disappearList));
		}
	}

	/// <summary>
	/// Rebuilds rows and the player panel from GuildManager's current page, using texture 1 for the
	/// player and texture 2 + i for entry i. m_playerRankData is created here if no personal view
	/// was initialized before. Page count uses the same 10-per-page, 5-page cap as
	/// InitializeAsPersonalRanking.
	/// </summary>
	protected void setNewRankData()
	{
		int num = GuildManager.GetInstance().getRankDataNum();
		List<RankData> list = new List<RankData>();
		for (int i = 0; i < num; i++)
		{
			PvnEventRankData rankData = GuildManager.GetInstance().getRankData(i);
			RankData item = new RankData();
			item.userId = rankData.userId;
			item.level = rankData.lv;
			item.name = rankData.name;
			item.rank = rankData.rankOrder;
			item.rankName = rankData.pvnRankName;
			item.score = rankData.pvnEventPoint;
			item.icon = GuildManager.GetInstance().getTexture(2 + i);
            item.iconAttr = rankData.leaderCardAttr;
            item.iconSubAttr = rankData.leaderCardSubAttr;
            item.iconRarity = rankData.leaderCardRarity;
            list.Add(item);
		}
		PvnEventRankData myRankData = GuildManager.GetInstance().getMyRankData();
        if (m_playerRankData == null)
        {
            m_playerRankData = new RankData();
        }
		m_playerRankData.userId = myRankData.userId;
		m_playerRankData.level = myRankData.lv;
		m_playerRankData.name = string.Empty;
		m_playerRankData.rank = myRankData.rankOrder;
		m_playerRankData.rankName = myRankData.pvnRankName;
		m_playerRankData.score = myRankData.pvnEventPoint;
		m_playerRankData.icon = GuildManager.GetInstance().getTexture(1);
        m_playerRankData.iconAttr = myRankData.leaderCardAttr;
        m_playerRankData.iconSubAttr = myRankData.leaderCardSubAttr;
        m_playerRankData.iconRarity = myRankData.leaderCardRarity;
        if (GuildManager.GetInstance().IsRankingActive())
		{
            m_playerRank.setPlayerData(m_playerRankData.level, m_playerRankData.rankName, m_playerRankData.score, m_playerRankData.rank, m_playerRankData.icon, m_playerRankData.iconAttr, m_playerRankData.iconSubAttr, m_playerRankData.iconRarity);
		}
		else
		{
            m_playerRank.setPlayerData(m_playerRankData.level, m_playerRankData.rankName, m_playerRankData.score, -1, m_playerRankData.icon, m_playerRankData.iconAttr, m_playerRankData.iconSubAttr, m_playerRankData.iconRarity);
		}

        m_pageMax = Mathf.Min((GuildManager.GetInstance().getRankInfo().entryCount - 1) / 10 + 1, 5);

        setupRankList(list, m_pageNo);
	}

	/// <summary>
	/// OnCheer and the follow handlers are passed to ProfileManager.Open and do nothing on return.
	/// </summary>
	protected void OnCheer(int result, int pointTotal)
	{
	}

	protected void OnFollowOn(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData, ArrayList friendFollowStatusDataList)
	{
	}

	protected void OnFollowOff(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
	{
	}

	protected void OnFollowerOff(int result, UserStatusData userStatusData, FriendTotalNumData friendTotalNumData)
	{
	}

	/// <summary>
	/// Re-enables swiping once the profile closes, since swiping is disabled while a page loads.
	/// </summary>
	protected void OnCloseComplete()
	{
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, base.gameObject);
	}

	/// <summary>
	/// Moves back one page only when idle and not on page 1. Swiping stays disabled until the new
	/// rows finish appearing.
	/// </summary>
	protected void OnPressedArrowL()
	{
		if (m_state == State.RUN && m_pageNo > 1)
		{
			m_pageNo--;
			m_lr = false;
			m_state = State.SUSPEND;
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, base.gameObject);
            
			loadCurrentTypeRankingData(m_pageNo);
		}
	}

	protected void OnPressedArrowR()
	{
		if (m_state == State.RUN && m_pageNo < m_pageMax)
		{
			m_pageNo++;
			m_lr = true;
			m_state = State.SUSPEND;
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, base.gameObject);
            
			loadCurrentTypeRankingData(m_pageNo);
		}
	}

	/// <summary>
	/// Shows the tab views for the current tab page and hides views past the end of the list. Each
	/// button gets its global tag index, so with 3 views the first view on page 1 gets ID 3.
	/// </summary>
	protected void UpdateTagVisible()
	{
		m_tagArrowL.SetActive(m_tagPageNo > 0);
		m_tagArrowR.SetActive(m_tagPageNo < m_tagPageMax - 1);
		for (int i = 0; i < m_tagViewList.Count; i++)
		{
			TagView tagView = m_tagViewList[i];
			if (tagView != null)
			{
				int num = m_tagPageNo * m_tagViewList.Count + i;
				bool flag = num < m_tagInfoList.Count;
				tagView.sprite.gameObject.SetActive(flag);
				if (flag)
				{
					tagView.label.Text = m_tagInfoList[num].title;
					EX2D_Button component = tagView.sprite.GetComponent<EX2D_Button>();
					if (component != null)
					{
						component.ButtonID = num;
					}
				}
			}
		}

		setTagColor();
        SetTagUI();
	}

	/// <summary>
	/// Both tab-page arrows clamp to the valid range, so repeated presses at an end are harmless.
	/// </summary>
	protected void OnPressedTagArrowL()
	{
		m_tagPageNo = Mathf.Clamp(m_tagPageNo - 1, 0, m_tagPageMax - 1);
		UpdateTagVisible();
	}

	protected void OnPressedTagArrowR()
	{
		m_tagPageNo = Mathf.Clamp(m_tagPageNo + 1, 0, m_tagPageMax - 1);
		UpdateTagVisible();
	}

	protected void OnPressedHistory()
	{
		if (m_state == State.RUN)
		{
			GuildManager.GetInstance().ChangeScene(GuildManager.SCENE.EVENT_HISTORY, false);
		}
	}

	/// <summary>
	/// Ignores presses of the tab already selected. Resets to page 1 and marks a tab change so the
	/// load callbacks rebuild the whole view.
	/// </summary>
	protected void OnPressedTag(EX2D_Button button)
	{
		if (m_state == State.RUN && m_tagIndex != button.ButtonID)
		{
			m_tagIndex = button.ButtonID;
			m_pageNo = 1;
			m_lr = true;
			m_state = State.SUSPEND;
			m_tagChangeFlag = true;
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, base.gameObject);
			loadCurrentTypeRankingData(m_pageNo);
		}
	}

	/// <summary>
	/// Runs param.func for each row index, waiting param.time before each one, so row i starts at
	/// (i + 1) * 0.05 seconds. The count is re-read on every pass. It is started by name, so it
	/// takes its single argument as an object.
	/// </summary>
	protected IEnumerator rankingListCtrl(ListCtrlParam param)
	{
		int i = 0;
		while (i < m_rankObj.Count)
		{
			yield return new WaitForSeconds(param.time);
			param.func(i);
			i++;
		}
	}

	/// <summary>
	/// Only the last row is given the completion callback, so appearListComplete is called once per
	/// appearance pass.
	/// </summary>
	protected void appearList(int idx)
	{
		((GameObject)m_rankObj[idx]).GetComponent<GuildEvRankingList>().appear((idx != m_rankObj.Count - 1) ? null : appearListComplete);
	}

	protected void disappearList(int idx)
	{
		((GameObject)m_rankObj[idx]).GetComponent<GuildEvRankingList>().disappear((idx != m_rankObj.Count - 1) ? null : disappearListComplete, m_lr);
	}

	/// <summary>
	/// Same as disappearList: the last row's callback is disappearListComplete.
	/// </summary>
	protected void disappearListTag(int idx)
	{
		((GameObject)m_rankObj[idx]).GetComponent<GuildEvRankingList>().disappear((idx != m_rankObj.Count - 1) ? null : disappearListComplete, m_lr);
	}

	/// <summary>
	/// Ends the SUSPEND state entered by a page or tab press and allows swiping again.
	/// </summary>
	protected void appearListComplete()
	{
		m_state = State.RUN;
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, base.gameObject);
	}

	protected void disappearListComplete()
	{
		setNewRankData();
		StartCoroutine("rankingListCtrl", new ListCtrlParam(0.05f, appearList));
	}

	/// <summary>
	/// Resets scroll to the base, then builds either the team view or a personal view from the data
	/// GuildManager has loaded.
	/// </summary>
	protected virtual void disappearListTagComplete()
	{
		m_rankTrans.transform.localPosition = new Vector3(m_rankTrans.transform.localPosition.x, m_baseSwipeTrans, m_rankTrans.transform.localPosition.z);

        if (CurrentTagInfo.type == TagType.Team)
		{
			InitializeAsTeamRanking(m_teamList);
		}
		else
		{
			InitializeAsPersonalRanking(GuildManager.GetInstance().getRankInfo(), GuildManager.GetInstance().getMyRankData(), GuildManager.GetInstance().getRankDataList(), GuildManager.GetInstance().getTexList());
		}
	}

    /// <summary>
    /// Highlights the selected tab in white and sets it to TAG_FRONT_Z. Other tabs on the page are
    /// gray at TAG_BACK_Z. The selected tab may be on another tab page, in which case none are
    /// highlighted.
    /// </summary>
    protected void setTagColor()
    {
        for (int i = 0; i < m_tagViewList.Count; i++)
        {
            TagView tagView = m_tagViewList[i];
            int num = m_tagPageNo * m_tagViewList.Count + i;
            bool flag = m_tagIndex == num;
            if (flag)
            {
                tagView.label.FontColor = Color.white;
                tagView.sprite.color = Color.white;
                Vector3 localPosition = tagView.sprite.transform.localPosition;
                tagView.sprite.transform.localPosition = new Vector3(localPosition.x, localPosition.y, TAG_FRONT_Z);
            }
            else
            {
                tagView.label.FontColor = Color.gray;
                tagView.sprite.color = Color.gray;
                Vector3 localPosition2 = tagView.sprite.transform.localPosition;
                tagView.sprite.transform.localPosition = new Vector3(localPosition2.x, localPosition2.y, TAG_BACK_Z);
            }
        }
    }


    protected virtual void SetTagUI()
    {
        var tag = CurrentTagInfo;
        m_teamRoot.SetActive(tag.type == TagType.Team);
        m_personalRoot.SetActive(tag.type != TagType.Team);
    }


    /// <summary>
    /// Ignores presses on the player's own row. Any other user's details are fetched before the
    /// profile opens.
    /// </summary>
    protected void openFriendData(int userId)
	{
		if (m_playerRankData.userId != userId)
		{
			m_targetUserId = userId;
			loadFriendData();
		}
	}

	protected void loadFriendData()
	{
		NetworkRequestManager.GetInstance().requestFriendDetail(m_targetUserId, loadFriendDataComplete);
	}

	/// <summary>
	/// On failure, a retryable error dialog either re-enables swiping (result 0) or repeats the
	/// request. On success, it copies the user into m_friendData and opens the profile with the
	/// icon from the matching ranking row.
	/// </summary>
	protected void loadFriendDataComplete(int result, UserData userData, UserStatusData userStatusData, ArrayList userQuizRecordDataList, UserBattleRecordData userBattleRecordData, int friendFollowingNum, bool isFollowing, bool isFollower, ArrayList pvnRecordDataList, bool messagePossibility, bool greetingFlag, int bestGenreId, UserDeckData leaderCardDetail)
	{
		if (result < 0)
		{
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE.RETRYABLE, result, delegate(int _result)
			{
				if (_result == 0)
				{
					EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, base.gameObject);
				}
				else
				{
					loadFriendData();
				}
			}, 0);
			return;
		}
		// Falls back to row 0's icon when the user is no longer in m_rankData.
		int num = 0;
		for (int i = 0; i < m_rankData.Count; i++)
		{
			if (m_rankData[i].userId == userData.id)
			{
				num = i;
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
        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Profile"));
		// The message option is offered only if the server allows it and the player's friend mask
		// is off.
		EL_Singleton<ProfileManager>.GetInstance().Open(m_friendData, m_rankData[num].icon, userData, userStatusData, userQuizRecordDataList, userBattleRecordData, friendFollowingNum, isFollowing, isFollower, pvnRecordDataList, messagePossibility && !EL_Singleton<PlayersStatus>.GetInstance().FriendMask, bestGenreId, OnCheer, OnFollowOn, OnFollowOff, OnFollowerOff, OnCloseComplete, leaderCardDetail);
	}

	/// <summary>
	/// IDLE is the default until a view is built. RUN accepts input and scrolling. SUSPEND blocks
	/// input while data loads or rows animate.
	/// </summary>
	protected enum State
	{
		IDLE,
		RUN,
		SUSPEND
	}

	public class RankInfo
	{
		public string title;

		public int maxPage;
	}

	public class RankData
	{
		public int userId;

		public int rank;

		public string name;

		public int level;

		public int score;

		public string rankName;

		public Texture2D icon;

        public int iconAttr;

        public int iconSubAttr;

        public int iconRarity;
    }

	public class TagInfo
	{
		public TagType type;

		public string title;
	}

	[Serializable]
	protected class TagView
	{
		public SysFontText label;

		public exSprite sprite;
	}

	protected delegate void ctrlFunc(int idx);

	/// <summary>
	/// Pairs the per-row delay with the action that rankingListCtrl applies to each row index.
	/// </summary>
	protected class ListCtrlParam
	{
		public float time;

		public ctrlFunc func;

		public ListCtrlParam(float _time, ctrlFunc _func)
		{
			time = _time;
			func = _func;
		}
	}
    
    
}
