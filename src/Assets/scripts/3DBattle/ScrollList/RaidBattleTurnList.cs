using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// レイドバトルのターン表示(メンバー一覧・ジャンル選択者の表示・準備待ちダイアログ・早押し順位)
/// </summary>
public class RaidBattleTurnList : MonoBehaviour
{
    public class FastCorrectData
    {
        public long memberID;
        public int playerNo;
        public float time;
    }

    private const float TURN_LIST_ITEM_WIDTH = 70f;
    private readonly float BASE_MEMBER_ICON_POS_Y = 337f;

    [SerializeField] GameObject m_main;
    [SerializeField] GameObject m_turnList;
    [SerializeField] GameObject m_turnFrame;
    [SerializeField] GameObject m_turnListDialog;
    [SerializeField] SysFontText m_turnText;
    [SerializeField] GameObject m_myTurnTextImage;
    [SerializeField] GameObject m_turnLabel;
    [SerializeField] GameObject m_turnBG;
    [SerializeField] GameObject m_turnBGMyTurn;
    [SerializeField] exSprite m_turnIcon;
    [SerializeField] GameObject m_cover;
    [SerializeField] GameObject m_waitDialog;
    [SerializeField] SysFontText m_waitText;
    [SerializeField] GameObject m_recoverTimer;
    [SerializeField] exSprite m_recoverCount;

    RaidBattleTurnListWaitReadyDialog m_waitReady;
    List<RaidBattleTurnListItem> m_turnListItems = new List<RaidBattleTurnListItem>();
    List<RaidFastCorrectRank> m_fastCorrectRankList = new List<RaidFastCorrectRank>();

    int m_myRank = -1;
    bool m_isMyTurn;
    bool m_isRaidQuiz;
    bool m_closeWaitReadyDialog;
    bool m_isHideGenreSelectorLabel;

    public void Initialize()
    {
        m_main.SetActive(false);

        List<RaidManager.RaidMemberCtrlData> memberDataList = EL_Singleton<RaidManager>.GetInstance().MemberDataList;
        int index = 0;
        for (int i = 0, max = memberDataList.Count; i < max; i++)
        {
            if (memberDataList[i].memberID == 0)
            {
                continue;
            }
            GameObject go = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidBattleTurnListItem"));
            go.transform.parent = m_turnList.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localPosition = new Vector3(-205f + index * TURN_LIST_ITEM_WIDTH, BASE_MEMBER_ICON_POS_Y, 0f);

            RaidBattleTurnListItem item = go.GetComponent<RaidBattleTurnListItem>();
            item.SetData(memberDataList[i], index);
            if (index == 0)
            {
                m_turnFrame.transform.localPosition = go.transform.localPosition + new Vector3(0f, -5f, 1f);
            }
            if (memberDataList[i].isLogout)
            {
                item.SetDie();
            }
            m_turnListItems.Add(item);
            index++;
        }
        m_turnList.SetActive(false);

        GameObject waitReadyDialog = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidBattleTurnListWaitReadyDialog"));
        waitReadyDialog.transform.parent = transform;
        waitReadyDialog.transform.localPosition = new Vector3(0f, 0f, -40f);
        m_waitReady = waitReadyDialog.GetComponent<RaidBattleTurnListWaitReadyDialog>();
        m_waitReady.Initialize();
        m_waitReady.gameObject.SetActive(true);
        m_waitReady.show();
    }

    #region 準備待ちダイアログ

    public void CloseWaitReadyDialog()
    {
        m_waitReady.gameObject.SetActive(false);
        m_turnList.SetActive(true);
        m_closeWaitReadyDialog = true;
    }

    public void StartCloseWaitReadyDialogAnimation(GameObject target, string callToInvoke)
    {
        if (!m_closeWaitReadyDialog)
        {
            StartCoroutine(CheckReadyToCloseWaitReadyDialog(target, callToInvoke));
        }
    }

    private IEnumerator CheckReadyToCloseWaitReadyDialog(GameObject target, string callToInvoke)
    {
        while (m_waitReady.IsOpening())
        {
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        m_waitReady.StartMoveToTurnList();
        while (m_waitReady.IsClosing())
        {
            yield return null;
        }
        m_waitReady.gameObject.SetActive(false);
        m_turnList.SetActive(true);
        target.SendMessage(callToInvoke, SendMessageOptions.DontRequireReceiver);
        m_closeWaitReadyDialog = true;
    }

    /// <summary>準備待ちの間に接続が切れたメンバーを表示に反映する</summary>
    public void CheckUserDisconnected()
    {
        RaidManager raidManager = EL_Singleton<RaidManager>.GetInstance();
        foreach (RaidBattleTurnListItem item in m_turnListItems)
        {
            if (!item.IsMe() && !raidManager.IsIncludeWebSocketMemberList(item.GetMemberId()))
            {
                item.SetDie();
            }
        }
    }

    #endregion

    #region ターン表示

    public void show(long selectorMemberId, bool isRaidQuiz)
    {
        if (m_main.activeSelf)
        {
            return;
        }
        m_isRaidQuiz = isRaidQuiz;
        m_isHideGenreSelectorLabel = false;
        m_cover.SetActive(true);
        m_waitDialog.SetActive(false);
        m_isMyTurn = false;
        m_turnListDialog.transform.localScale = Vector3.one;

        foreach (RaidManager.RaidMemberCtrlData memberData in EL_Singleton<RaidManager>.GetInstance().MemberDataList)
        {
            if (memberData.memberID != selectorMemberId)
            {
                continue;
            }
            m_turnText.Text = memberData.name + GameString.GetString("RAID_BATTLE_TURN");
            m_waitText.Text = memberData.name + GameString.GetString("RAID_BATTLE_WAIT_GENRE_SELECT");
            m_isMyTurn = memberData.isMe;
            if (m_isMyTurn)
            {
                EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Greeting);
            }

            foreach (RaidBattleTurnListItem item in m_turnListItems)
            {
                if (item.GetMemberId() != selectorMemberId)
                {
                    continue;
                }
                m_turnIcon.SetSprite(m_turnIcon.atlas, m_turnIcon.atlas.GetIndexByName(item.GetIconName()), false);
                m_turnIcon.Commit();
                iTween.MoveTo(m_turnFrame, iTween.Hash("x", item.transform.localPosition.x, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad));
                break;
            }
        }

        m_turnText.gameObject.SetActive(!m_isMyTurn);
        m_myTurnTextImage.SetActive(m_isMyTurn);
        m_turnBG.SetActive(!m_isMyTurn);
        m_turnBGMyTurn.SetActive(m_isMyTurn);

        m_turnLabel.transform.localPosition = new Vector3(700f, 182f, -315f);
        iTween.MoveTo(m_turnLabel, iTween.Hash("x", 0, "islocal", true, "time", 0.2f, "delay", 0.2f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "OnCompleteShow", "oncompletetarget", gameObject));
        m_main.SetActive(true);
    }

    private void OnCompleteShow()
    {
        StartCoroutine(WaitToHide());
    }

    private IEnumerator WaitToHide()
    {
        yield return new WaitForSeconds(2f);
        HideTurnLabel();
        m_isHideGenreSelectorLabel = true;
    }

    private void HideTurnLabel()
    {
        if (m_isMyTurn || m_isRaidQuiz)
        {
            m_cover.SetActive(false);
        }
        else
        {
            // 他のメンバーがジャンルを選んでいる間は待ち表示
            m_waitDialog.SetActive(true);
        }
        iTween.ScaleTo(m_turnListDialog, iTween.Hash("y", 0, "islocal", true, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad));
        iTween.MoveTo(m_turnLabel, iTween.Hash("x", -700f, "islocal", true, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));
    }

    public void close()
    {
        m_main.SetActive(false);
    }

    public bool IsHideGenreSelectorLabel()
    {
        return m_isHideGenreSelectorLabel;
    }

    public void ShowWaitDialog(bool isShow)
    {
        SetActiveWaitDialog(isShow);
        SetActiveCover(isShow);
    }

    public bool IsCoverActive()
    {
        return m_cover.activeSelf;
    }

    public bool IsWaitDialogActive()
    {
        return m_waitDialog.activeSelf;
    }

    public void SetActiveCover(bool isActive)
    {
        if (m_cover.activeSelf != isActive)
        {
            m_cover.SetActive(isActive);
        }
    }

    public void SetActiveWaitDialog(bool isActive)
    {
        if (m_waitDialog.activeSelf != isActive)
        {
            m_waitDialog.SetActive(isActive);
        }
    }

    #endregion

    #region メンバー

    public void SetDie(long memberID)
    {
        foreach (RaidBattleTurnListItem item in m_turnListItems)
        {
            if (item.GetMemberId() == memberID)
            {
                item.SetDie();
            }
        }
    }

    public void Revive(long memberID)
    {
        foreach (RaidBattleTurnListItem item in m_turnListItems)
        {
            if (item.GetMemberId() == memberID)
            {
                item.Revive();
            }
        }
    }

    /// <summary>復活までの回数表示を更新する</summary>
    public void RefreshResurrectionCount()
    {
        RaidManager.RaidMemberCtrlData myData = EL_Singleton<RaidManager>.GetInstance().GetMyData();
        bool isShowMyTimer = (myData != null && myData.isDied && myData.resurrectionCount > 0);
        if (m_recoverTimer.activeSelf != isShowMyTimer)
        {
            m_recoverTimer.SetActive(isShowMyTimer);
        }
        if (isShowMyTimer)
        {
            int count = Mathf.Min(myData.resurrectionCount, 9);
            m_recoverCount.SetSprite(m_recoverCount.atlas, m_recoverCount.atlas.GetIndexByName("q" + count), false);
        }

        foreach (RaidBattleTurnListItem item in m_turnListItems)
        {
            item.UpdateRecoverTimer();
        }
    }

    /// <summary>早押しの合計時間の順位を表示する</summary>
    public void SetFastCorrectRank(List<FastCorrectData> _list, bool isShowAdd = true, int quizNo = 0)
    {
        _list.Sort(delegate(FastCorrectData x, FastCorrectData y)
        {
            if (x.time != y.time)
            {
                return x.time < y.time ? -1 : 1;
            }
            return x.playerNo.CompareTo(y.playerNo);
        });

        int myRank = -1;
        for (int i = 0; i < _list.Count; i++)
        {
            RaidBattleTurnListItem item = SearchItem(_list[i].memberID);
            if (item == null)
            {
                continue;
            }
            item.SetTime(_list[i].time, isShowAdd);
            item.SetFrame(i);
            if (item.IsMe())
            {
                myRank = i;
            }
        }

        // 上位3人に順位マーク
        for (int j = 0; j < 3 && j < _list.Count; j++)
        {
            RaidBattleTurnListItem item = SearchItem(_list[j].memberID);
            if (item == null)
            {
                continue;
            }
            if (j >= m_fastCorrectRankList.Count)
            {
                RaidFastCorrectRank rank = ((GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidFastCorrectRank"))).GetComponent<RaidFastCorrectRank>();
                rank.transform.parent = m_turnList.transform;
                rank.transform.localPosition = item.transform.localPosition + new Vector3(-9f, -5f, 0f);
                rank.transform.localScale = Vector3.one;
                rank.Initialize(j);
                m_fastCorrectRankList.Add(rank);
                continue;
            }
            iTween.MoveTo(m_fastCorrectRankList[j].gameObject, iTween.Hash("x", item.transform.localPosition.x - 9f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad));
        }

        if (_list.Count <= 1 || myRank == -1 || myRank == m_myRank)
        {
            return;
        }
        if (isShowAdd && quizNo > 0)
        {
            string animPath = (myRank < m_myRank || m_myRank < 0) ? "Prefabs/Battle/RaidBattle/gd_RankUp" : "Prefabs/Battle/RaidBattle/gd_RankDown";
            RaidRankChangeAnim anim = ((GameObject)Instantiate(Resources.Load(animPath))).GetComponent<RaidRankChangeAnim>();
            anim.Initialize(myRank);
        }
        m_myRank = myRank;
    }

    private RaidBattleTurnListItem SearchItem(long memberID)
    {
        foreach (RaidBattleTurnListItem item in m_turnListItems)
        {
            if (item.GetMemberId() == memberID)
            {
                return item;
            }
        }
        return null;
    }

    #endregion
}
