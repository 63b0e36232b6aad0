/*
 * Drives the two-player co-op room screen: player slots, the host's start button or the guest's
 * ready and cancel buttons, the room number, and the quest panel, which cycles between main info,
 * sub-mission conditions and sub-mission rewards. Initialize must run first; it fills the player
 * slots from Coop2PManager, stores the quest data that the panel and the reward icons read, and
 * starts a per-frame watcher for a forced start. OnUpdatePlayers re-maps members into the slots as
 * the room changes until the watcher marks the room started. The button handlers lock the deck and
 * hand control to the public callbacks, with an optional cost-over confirmation in between. Reward
 * icons are loaded asynchronously and drawn through SetSubmissionReward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Coop2PRoom : MonoBehaviour
{
    public const string SUBMISSION_ICON_FRAME = "icon_subquest_frame_s";
    public const string SUBMISSION_ICON_CLEAR = "icon_subquest_s";
    public const float SUBMISSION_ICON_TWEEN_OFFSETY = 20.0f;
    /// <summary>
    /// Holds the view the next quest-title press will show, not the one on screen, so starting at
    /// SUBMISSION_TASK makes the first press show the conditions.
    /// </summary>
    Consts.SUBMISSION_MODE displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_TASK;

    [SerializeField] GameObject m_scroll;
    [SerializeField] GuildEventRankCtrl m_roomNumber;
    [SerializeField] List<Coop2PRoomPayerItem> m_Players;
    [SerializeField] exSpriteFont m_titleText;
    [SerializeField] GameObject m_buttonStart;
    [SerializeField] GameObject m_buttonReady;
    [SerializeField] GameObject m_buttonChancel;
    [SerializeField] SysFontText text_name;
    [SerializeField] SysFontText text_date;
    [SerializeField] SysFontText text_cost;
    [SerializeField] SysFontText text_rank;
    [SerializeField] SysFontText text_clearCount;
    [SerializeField] GameObject[] m_cardIcon;
    [SerializeField] exSprite[] m_commonIcon;
    [SerializeField] exSpriteFont[] m_labelNum;
    [SerializeField] exSprite[] m_gotIcon;
    [SerializeField] GameObject m_NewState;
    /// <summary>
    /// Local positions of the three sub-mission clear icons in main-info layout;
    /// RequestDisplayMainInfo puts the icons back at these positions.
    /// </summary>
    Vector3[] submissionIconPosList = new Vector3[3];
    /// <summary>
    /// Position of the first clear icon in the condition layout; each following icon sits
    /// SUBMISSION_ICON_TWEEN_OFFSETY lower.
    /// </summary>
    public Vector3 SUBMISSION_ICON_TWEEN_ROOTPOS = new Vector3(-152.0f, 21.5907f, -11.0f);
    /// <summary>
    /// The slot that shows this client's own member; it stays null until SetupPlayers or
    /// OnUpdatePlayers finds the member whose ID matches MyID.
    /// </summary>
    Coop2PRoomPayerItem m_myPlayerItem;
    /// <summary>
    /// One card icon and one overlay per reward slot, created lazily by InitializeAsCard and reused
    /// on later calls.
    /// </summary>
    CardIconBase[] m_charaIcon;
    CardIconAppend[] m_charaIconAppend;
    [SerializeField] SysFontText m_eventText;
    [SerializeField] GameObject m_submissionRewardRoot;
    [SerializeField] GameObject completeIcon;
    [SerializeField] exSprite[] subMissionClearIconList;
    [SerializeField] SysFontText[] subMissionConditionTextList;
    QuestData m_questData;
    /// <summary>
    /// Cached from the quest data; the display-mode requests and the title button do nothing when
    /// it is false.
    /// </summary>
    bool isExistSubmission = false;

    /// <summary>
    /// Invoked by the start, ready and cancel handlers after their own UI changes; a null callback
    /// leaves the buttons in their changed state.
    /// </summary>
    public System.Action startCallback;
    public System.Action readyCallback;
    public System.Action chancelCallback;
    /// <summary>
    /// Set only by the forced-start watcher; once true it ends that loop and makes OnUpdatePlayers
    /// ignore later updates.
    /// </summary>
    private bool isStarted;

    public void Initialize(QuestData quest_data)
    {
        var coop2PMng = EL_Singleton<Coop2PManager>.GetInstance();
        SetupPlayers();
        SetupButtons();
        // The room password must be a numeric string, or int.Parse throws before the quest UI is
        // built.
        SetupRoomNumber(int.Parse(coop2PMng.RoomData.m_pass));
        // SetupQuestDataUI and the cost-over checks read m_questData, so it has to be assigned
        // before that call.
        m_questData = quest_data;
        SetupQuestDataUI();
        // 強制スタート監視処理
        EL_Singleton<Coop2PManager>.GetInstance().StartCoroutine(this.CheckForceStartRoutine());
    }

    /// <summary>
    /// Only the guest acts here: once the host's sync state reaches SyncPortalStart, the room is
    /// forced into the started state. The coroutine is started on Coop2PManager, so it runs as long
    /// as that component does rather than this one. For the host, every pass does nothing and just
    /// waits a frame.
    /// </summary>
    public IEnumerator CheckForceStartRoutine()
    {
        while (!isStarted)
        {
            var coop2PMng = EL_Singleton<Coop2PManager>.GetInstance();
            if (!coop2PMng.IsHost())
            {
                var friendData = coop2PMng.GetFriendMemberData();
                var myData = coop2PMng.GetMyMemberData();
                if ((friendData != null) && (friendData.syncData.state == Coop2PManager.State.SyncPortalStart))
                {
                    isStarted = true;
                    if (m_buttonReady != null) SetEnableButton(m_buttonReady, false);
                    if (m_buttonChancel != null) SetEnableButton(m_buttonChancel, false);
                    // The deck is locked even if this guest never pressed ready, so the selection
                    // cannot change after the host has started.
                    m_myPlayerItem.SetDeckLock(true);
                    // A guest that had not readied yet is readied automatically through
                    // readyCallback. The world and area objects are then reactivated, and any open
                    // card status or reward explanation view is closed.
                    if (myData.syncData.state != Coop2PManager.State.SyncPortalStart)
                    {
                        if (readyCallback != null) readyCallback();

                        {
                            if (EL_Singleton<WorldManager>.GetInstance() != null)
                            {
                                EL_Singleton<WorldManager>.GetInstance().gameObject.SetActive(true);
                            }
                        }

                        {
                            if (EL_Singleton<AreaManager>.GetInstance() != null)
                            {
                                EL_Singleton<AreaManager>.GetInstance().gameObject.SetActive(true);
                            }
                        }

                        // 表示消し忘れ対策
                        var rewardView = EL_Singleton<EX2D_GUIController>.GetInstance().transform.GetComponentInChildren<cardStatusView>();
                        if (rewardView != null) rewardView.SendMessage("CloseAction", 0);

                        var obj = EL_Singleton<GameManager>.GetInstance().GetQuestRewardExplain();
                        if (obj != null) obj.SendMessage("OnButtonPressed_Close");
                    }
                    yield break;
                }
            }
            // Yielding 0 waits a single frame, so the host's state is polled once per frame.
            yield return 0;
        }
    }

    void SetupQuestDataUI()
    {
        text_name.Text = m_questData.title;
        m_NewState.SetActive(m_questData.state == (int)Consts.PROGRESS.NEW);
        // Expects at least three clear icons; their current positions become the main-info layout
        // that RequestDisplayMainInfo restores.
        for (int i = 0; i < 3; i++)
        {
            var subMissionClearIcon = subMissionClearIconList[i];
            submissionIconPosList[i] = subMissionClearIcon.transform.localPosition;
        }
        // A clear count of zero hides the counter; any other count is formatted into the
        // QUEST_CLEAR_COUNT text.
        if (m_questData.clearCount != 0)
        {
            text_clearCount.transform.parent.gameObject.SetActive(true);
            text_clearCount.Text = string.Format(GameString.GetString("QUEST_CLEAR_COUNT"), m_questData.clearCount);
        }
        else
        {
            text_clearCount.gameObject.SetActive(false);
        }

        var isComplete = m_questData.isCompleteSubMission();
        isExistSubmission = m_questData.isExistSubMission;

        // All sub-mission widgets start hidden; only the clear icons for existing sub-missions are
        // turned back on below, and the condition texts stay hidden until the condition view is
        // requested.
        EnableSubmissionClearIcons(false);
        EnableSubmissionConditionList(false);
        EnableSubmissionReward(false);
        if (isExistSubmission)
        {
            var submissionDataCount = m_questData.subMissionDataList.Length;
            RequestRewardCardIcon();

            // Sized by the reward slots rather than by the sub-missions, so InitializeAsCard can
            // index them with the sub-mission index.
            m_charaIcon = new CardIconBase[m_cardIcon.Length];
            m_charaIconAppend = new CardIconAppend[m_cardIcon.Length];

            for (int i = 0; i < submissionDataCount; i++)
            {
                var smData = m_questData.subMissionDataList[i];
                subMissionConditionTextList[i].Text = Utils.IgnoreNewLineSymbol(smData.conditionText);

                var subMissionClearIcon = subMissionClearIconList[i];
                subMissionClearIcon.gameObject.SetActive(true);
                // A clearFlag of zero or less shows the empty frame sprite; a positive value shows
                // the cleared sprite.
                Utils.ReplaceSpriteByName(subMissionClearIcon, smData.clearFlag <= 0 ? SUBMISSION_ICON_FRAME : SUBMISSION_ICON_CLEAR, false, true);
            }
        }
        completeIcon.SetActive(isComplete);
    }

    /// <summary>
    /// Repeats the slot mapping of SetupPlayers but calls OnUpdateMember instead of Initialize, so
    /// existing slots are refreshed instead of rebuilt, and it skips the join and leave sounds.
    /// </summary>
    public void OnUpdatePlayers()
    {
        if (isStarted) return;

        Coop2PManager coop2PMng = EL_Singleton<Coop2PManager>.GetInstance();
        for (int i = 0; i < m_Players.Count; ++i)
        {
            int hostIndex = 0;
            int clientIndex = 0;
            Coop2PMemberData memberData = null;
            if (i < coop2PMng.MemberDataList.Count) memberData = coop2PMng.MemberDataList[i];
            // Own member goes to slot 0 when hosting and to slot 1 when a guest; every other
            // entry, including a null one past the end of the list, goes to the opposite slot. For
            // example, a host alone in the room puts itself in slot 0, and index 1 clears slot 1
            // with null.
            if (coop2PMng.IsHost()) { clientIndex = 1; } else { hostIndex = 1; }
            if ((memberData != null) && (memberData.memberID == coop2PMng.MyID))
            {
                m_Players[hostIndex].OnUpdateMember(memberData);
                m_myPlayerItem = m_Players[hostIndex];
            }
            else
            {
                m_Players[clientIndex].OnUpdateMember(memberData);
            }
        }
        SetupButtons();

        // チャッターをSetupPlayersでいじってるのでローカルスケールを1に初期化
        m_buttonStart.transform.localScale = Vector3.one;
        m_buttonReady.transform.localScale = Vector3.one;
        m_buttonChancel.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Builds the slots from MemberDataList. Before rebuilding, it compares the previous member of
    /// slot i with list entry i: a newly filled slot plays ItemGet1 and an emptied slot plays Set,
    /// but only when that member is not this client.
    /// </summary>
    void SetupPlayers()
    {
        Coop2PManager coop2PMng = EL_Singleton<Coop2PManager>.GetInstance();
        for (int i = 0; i < m_Players.Count; ++i)
        {
            int hostIndex = 0;
            int clientIndex = 0;
            m_Players[i].transform.localScale = Vector3.one;
            Coop2PMemberData memberData = null;
            if (i < coop2PMng.MemberDataList.Count) memberData = coop2PMng.MemberDataList[i];

            if (m_Players[i].MemberData == null && memberData != null)
            {
                if (memberData.memberID != EL_Singleton<Coop2PManager>.GetInstance().MyID)
                {
                    EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet1);
                }
            }
            else if (m_Players[i].MemberData != null && memberData == null)
            {
                if (m_Players[i].MemberData.memberID != EL_Singleton<Coop2PManager>.GetInstance().MyID)
                {
                    EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Set);
                }
            }

            // The overlay camera is passed on only if setHelperListOverLayCamera was called before
            // this runs.
            if (m_helperListOverLayCamera != null)
            {
                m_Players[i].SetHelperListOverLayCamera(m_helperListOverLayCamera);
            }

            if (coop2PMng.IsHost()) { clientIndex = 1; } else { hostIndex = 1; }
            if ((memberData != null) && (memberData.memberID == coop2PMng.MyID))
            {
                m_Players[hostIndex].Initialize(memberData);
                m_myPlayerItem = m_Players[hostIndex];
            }
            else
            {
                m_Players[clientIndex].Initialize(memberData);
            }
        }
    }

    /// <summary>
    /// The host sees Start, enabled only when more than one member is in the room, and its cancel
    /// button is disabled. A guest sees Ready, and cancel is enabled only while its own sync state
    /// is SyncPortalStart, which means it is already readied. If its member data is missing, cancel
    /// is left unchanged.
    /// </summary>
    void SetupButtons()
    {
        if (EL_Singleton<Coop2PManager>.GetInstance().IsHost())
        {
            m_buttonStart.SetActive(true);
            m_buttonReady.SetActive(false);
            SetEnableButton(m_buttonStart, EL_Singleton<Coop2PManager>.GetInstance().MemberDataList.Count > 1);
            SetEnableButton(m_buttonChancel, false);
        }
        else
        {
            m_buttonStart.SetActive(false);
            m_buttonReady.SetActive(true);
            var myMemberSata = EL_Singleton<Coop2PManager>.GetInstance().GetMyMemberData();
            if (myMemberSata != null)
            {
                SetEnableButton(m_buttonChancel, myMemberSata.syncData.state == Coop2PManager.State.SyncPortalStart);
            }
        }
    }

    public void Show()
    {
        // 移動モーション
        iTween.MoveTo(m_scroll, iTween.Hash("x", 0, "islocal", true, "time", 0.2f, "delay", 0.5f, "easetype", iTween.EaseType.linear, "oncomplete", "OnConmpleteScroll", "oncompletetarget", gameObject));

        GameObject buttonObject;
        if (EL_Singleton<Coop2PManager>.GetInstance().IsHost())
        {
            buttonObject = m_buttonStart;
        }
        else
        {
            buttonObject = m_buttonReady;
        }
        // スケールモーション
        iTween.ScaleTo(buttonObject, iTween.Hash("x", 1f, "islocal", true, "time", 0.2f, "delay", 0.5f, "easetype", iTween.EaseType.linear, "oncomplete", "OnConmpleteScroll", "oncompletetarget", gameObject));
        iTween.ScaleTo(m_buttonChancel, iTween.Hash("x", 1f, "islocal", true, "time", 0.2f, "delay", 0.5f, "easetype", iTween.EaseType.linear, "oncomplete", "OnConmpleteScroll", "oncompletetarget", gameObject));
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Set);
    }

    public void SetupRoomNumber(int number)
    {
        // Draws the number right-aligned through GuildEventRankCtrl.
        m_roomNumber.setValue(number, GuildEventRankCtrl.Align.ALIGN_RIGHT, 0.4f, 5);
    }

    /// <summary>
    /// Named as the oncomplete target of every tween in Show; it does nothing on completion.
    /// </summary>
    public void OnConmpleteScroll()
    {
    }

    public int GetCurrentDeckNo()
    {
        // Throws if called before any slot has been matched to this client.
        return m_myPlayerItem.GetCurrentDeckNo();
    }

    void SetTitleText(string str)
    {
        m_titleText.text = str;
    }

    public void SetEnableButtonChancel(bool enabled)
    {
        SetEnableButton(m_buttonChancel, enabled);
    }

    /// <summary>
    /// Checks every member except this client for the SyncPortalStart state; a list holding only
    /// this client, or an empty list, counts as ready.
    /// </summary>
    bool IsMemberReady()
    {
        var memberDataList = EL_Singleton<Coop2PManager>.GetInstance().MemberDataList;
        foreach (var memberData in memberDataList)
        {
            if (memberData.memberID == EL_Singleton<Coop2PManager>.GetInstance().MyID) continue;
            if (memberData.syncData.state != Coop2PManager.State.SyncPortalStart) return false;
        }
        return true;
    }

    /// <summary>
    /// Toggles clickability and tints every exSprite under the button, including inactive ones,
    /// white when enabled and gray when disabled.
    /// </summary>
    public void SetEnableButton(GameObject obj, bool enabled)
    {
        var button = obj.GetComponent<EX2D_Button>();
        var icons = obj.GetComponentsInChildren<exSprite>(true);
        button.ButtonEnable = enabled;
        if (enabled)
        {
            foreach (var icon in icons) { icon.color = Color.white; }
        }
        else
        {
            foreach (var icon in icons)
            {
                icon.color = Color.gray;
            }
        }
    }

    public void OnPressedStart()
    {
        // Start and cancel are disabled and the deck is locked before any dialog, so nothing can
        // be pressed twice while the confirmation is pending.
        SetEnableButton(m_buttonStart, false);
        SetEnableButton(m_buttonChancel, false);
        m_myPlayerItem.SetDeckLock(true);

        // 未準備のメンバーに確認ダイアログを表示
        if (!IsMemberReady())
        {
            // The dialog is configured through the DialogManager singleton after the prefab has
            // been instantiated, and it destroys itself when closed.
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, GameString.GetString("COOP2P_ROOM_TITLE"), GameString.GetString("COOP2P_ROOM_START_CONFIRM"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
                (int result) =>
                {
                    if (result == (int)Consts.DIALOG_RESULT.YES)
                    {
                        DoStartCallBackWithCostOverCheck();
                    }
                    else
                    {
                        // Declining restores the state from before the press: start is enabled,
                        // cancel stays disabled and the deck is unlocked.
                        SetEnableButton(m_buttonStart, true);
                        SetEnableButton(m_buttonChancel, false);
                        m_myPlayerItem.SetDeckLock(false);
                    }
                });
        }
        // 全員準備してたらそのままなにもせずstarCallback
        else
        {
            DoStartCallBackWithCostOverCheck();
        }
    }

    /// <summary>
    /// Starts directly unless this client's deck exceeds its cost and the quest supplies non-empty
    /// confirmation text. In that case Utils.ConfirmCostOverQuestEntry receives startCallback as
    /// the accept action and a restore action as the decline action. Nothing happens at all when
    /// startCallback is null.
    /// </summary>
    void DoStartCallBackWithCostOverCheck()
    {
        if (startCallback != null)
        {
            if (m_myPlayerItem != null &&
                m_myPlayerItem.CheckDeckSelectorCostOver() &&
                m_questData != null && 
                !string.IsNullOrEmpty(m_questData.confirmCostOverQuestEntryText))
            {

                Utils.ConfirmCostOverQuestEntry(m_questData.confirmCostOverQuestEntryText, this.transform, startCallback,
                                                () =>
                    {
                        SetEnableButton(m_buttonStart, true);
                        SetEnableButton(m_buttonChancel, false);
                        m_myPlayerItem.SetDeckLock(false);
                    });
            }
            else
            {
                startCallback();
            }
        }
    }

    /// <summary>
    /// Readies a guest: ready is disabled, cancel is enabled, the voice buttons on all slots are
    /// turned off for a guest, and the deck is locked. Then readyCallback runs, either directly or
    /// after the cost-over confirmation.
    /// </summary>
    public void OnPressedReady()
    {
        SetEnableButton(m_buttonReady, false);
        SetEnableButton(m_buttonChancel, true);
        if (!EL_Singleton<Coop2PManager>.GetInstance().IsHost())
        {
            for (int i = 0; i < m_Players.Count; i++)
            {
                m_Players[i].EnableVoiceButton(false);
            }
        }
        m_myPlayerItem.SetDeckLock(true);
        if (readyCallback != null)
        {
            if (m_myPlayerItem.CheckDeckSelectorCostOver() &&
                m_questData != null && 
                !string.IsNullOrEmpty(m_questData.confirmCostOverQuestEntryText))
            {
                Utils.ConfirmCostOverQuestEntry(m_questData.confirmCostOverQuestEntryText, this.transform,
                    () => 
                    {
                        // The accept path applies the ready-state UI again before calling
                        // readyCallback, so the buttons match a direct ready.
                        SetEnableButton(m_buttonReady, false);
                        SetEnableButton(m_buttonChancel, true);
                        if (!EL_Singleton<Coop2PManager>.GetInstance().IsHost())
                        {
                            for (int k = 0; k < m_Players.Count; k++)
                            {
                                m_Players[k].EnableVoiceButton(false);
                            }
                        }
                        if (readyCallback != null) readyCallback();
                    }, 
                    () =>
                    {
                        // The decline path undoes everything the press did: ready is enabled,
                        // cancel disabled, voice buttons restored and the deck unlocked.
                        SetEnableButton(m_buttonReady, true);
                        SetEnableButton(m_buttonChancel, false);
                        if (!EL_Singleton<Coop2PManager>.GetInstance().IsHost())
                        {
                            for (int k = 0; k < m_Players.Count; k++)
                            {
                                m_Players[k].EnableVoiceButton(true);
                            }
                        }
                        m_myPlayerItem.SetDeckLock(false);
                    });
            }
            else
            {
                readyCallback();
            }
        }
    }

    /// <summary>
    /// Mirrors OnPressedReady in reverse, then reports the cancellation through chancelCallback.
    /// </summary>
    public void OnPressedChancel()
    {
        SetEnableButton(m_buttonReady, true);
        SetEnableButton(m_buttonChancel, false);
        if (!EL_Singleton<Coop2PManager>.GetInstance().IsHost())
        {
            for (int i = 0; i < m_Players.Count; i++)
            {
                m_Players[i].EnableVoiceButton(true);
            }
        }
        m_myPlayerItem.SetDeckLock(false);
        if (chancelCallback != null) chancelCallback();
    }

    /// <summary>
    /// Shows or hides the quest's text fields together, which makes up the main-info view.
    /// </summary>
    private void EnableMainInfo(bool isEnable)
    {
        Utils.EnableSysFontText(text_name, isEnable);
        Utils.EnableSysFontText(text_date, isEnable);
        Utils.EnableSysFontText(text_cost, isEnable);
        Utils.EnableSysFontText(text_rank, isEnable);
        Utils.EnableSysFontText(m_eventText, isEnable);
        Utils.EnableSysFontText(text_clearCount, isEnable);
    }

    private void EnableSubmissionConditionList(bool isEnable)
    {
        foreach (var subMissionConditionText in subMissionConditionTextList)
        {
            subMissionConditionText.gameObject.SetActive(isEnable);
        }
    }

    private void EnableSubmissionReward(bool isEnable)
    {
        m_submissionRewardRoot.SetActive(isEnable);
    }

    private void EnableSubmissionClearIcons(bool isEnable)
    {
        // A missing or empty icon list is skipped here; the layout methods that index three icons
        // check only for null.
        if (subMissionClearIconList == null || subMissionClearIconList.Length <= 0)
            return;

        foreach (var subMissionClearIcon in subMissionClearIconList)
        {
            subMissionClearIcon.gameObject.SetActive(isEnable);
        }
    }

    /// <summary>
    /// Restores the saved icon positions. Clear icons are shown only when sub-missions exist, with
    /// the main text visible and the conditions and rewards hidden.
    /// </summary>
    public void RequestDisplayMainInfo()
    {
        if (subMissionClearIconList == null) return;
        for (int i = 0; i < 3; i++)
        {
            subMissionClearIconList[i].gameObject.transform.localPosition = submissionIconPosList[i];
        }
        EnableSubmissionConditionList(false);
        EnableSubmissionClearIcons(isExistSubmission);
        EnableMainInfo(true);
        EnableSubmissionReward(false);
    }

    public void RequestDisplaySubmissionCondition()
    {
        if (!isExistSubmission) return;
        if (subMissionClearIconList == null) return;

        // Saves the current icon positions, then stacks the icons from the root position down 20
        // units each: y 21.5907, then 1.5907, then -18.4093.
        var pos = this.SUBMISSION_ICON_TWEEN_ROOTPOS;
        for (int i = 0; i < 3; i++)
        {
            var subMissionClearIcon = subMissionClearIconList[i];
            submissionIconPosList[i] = subMissionClearIcon.transform.localPosition;
            subMissionClearIcon.transform.localPosition = pos;
            pos.y -= SUBMISSION_ICON_TWEEN_OFFSETY;
        }

        EnableMainInfo(false);
        EnableSubmissionClearIcons(true);
        EnableSubmissionConditionList(true);
        EnableSubmissionReward(false);
    }

    /// <summary>
    /// Shows only the reward root; the main text, clear icons and conditions are hidden.
    /// </summary>
    public void RequestDisplaySumissionReward()
    {
        if (!isExistSubmission) return;
        if (subMissionClearIconList == null) return;

        EnableMainInfo(false);
        EnableSubmissionClearIcons(false);
        EnableSubmissionConditionList(false);
        EnableSubmissionReward(true);
    }

    /// <summary>
    /// ANDs isCanShowSubmissionReward over every quest of the current difficulty mode, so a single
    /// false hides the reward view, and an empty list allows it.
    /// </summary>
    private bool CheckCanShowSubmissionReward()
    {
        var gm = EL_Singleton<GameManager>.GetInstance();
        var questDataDict = gm.GetQuestDataDictByMode();
        var questDataList = questDataDict[gm.GetCurrentDifficultyMode()];
        var canShow = true;
        foreach (QuestData questData in questDataList)
        {
            canShow &= questData.isCanShowSubmissionReward;
        }
        return canShow;
    }

    /// <summary>
    /// Builds one icon path for each sub-mission that has a reward card, in sub-mission order. With
    /// no cards, it calls the completion handler directly with result 0 and no textures, so the
    /// non-card rewards are still drawn.
    /// </summary>
    private void RequestRewardCardIcon()
    {
        List<string> pathList = new List<string>();

        foreach (SubMissionData smData in m_questData.subMissionDataList)
        {
            if (smData.cardData != null)
            {
                pathList.Add(Utils.GetCardIconPath(smData.cardData.smallImg));
            }
        }

        if (pathList.Count > 0)
        {
            NetworkRequestManager.GetInstance()
                .requestImagesByPathWithoutDialog(
                    pathList,
                    new NetworkRequestManager.RecievedAllTextures(OnCompleteRewardIcon),
                    0);
        }
        else
        {
            OnCompleteRewardIcon(0, null);
        }
    }

    private void OnCompleteRewardIcon(int result, Texture2D[] texList)
    {
        // Unity's overloaded equality makes this true once the component has been destroyed, so a
        // late network reply does nothing.
        if (this == null) return;

        // A negative result opens a retryable network error dialog, and its handler issues the
        // whole request again.
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE.RETRYABLE, result,
                (int _result) =>
                {
                    RequestRewardCardIcon();
                });
        }
        else
        {
            if (texList != null)
            {
                // Textures come back in path order, so the index advances only for sub-missions
                // with a card. For sub-missions [money, card, card], texture 0 goes to the second
                // one and texture 1 to the third.
                int texIndex = 0;
                foreach (SubMissionData smData in m_questData.subMissionDataList)
                {
                    if (smData.cardData != null)
                    {
                        smData.cardData.smallTexture = texList[texIndex];
                        ++texIndex;
                    }
                }
            }
            LoadedRewardTextures();
        }
    }

    private void LoadedRewardTextures()
    {
        if (this == null) return;

        for (int i = 0; i < m_questData.subMissionDataList.Length; ++i)
        {
            SubMissionData smData = m_questData.subMissionDataList[i];
            SetSubmissionReward(i, smData);
        }
    }

    /// <summary>
    /// reward[0] selects the reward type. For the common types, reward[1] is the amount shown; for
    /// a card, reward[2] is the mana plus value passed to InitializeAsCard.
    /// </summary>
    private void SetSubmissionReward(int index, SubMissionData smData)
    {
        if (this == null) return;

        var reward = smData.submissionReward;
        var rewardCard = smData.cardData;

        switch ((Consts.SUBMISSION_REWARD_TYPE)reward[0])
        {
            case Consts.SUBMISSION_REWARD_TYPE.NONE:
                // 何もしない
                break;
            case Consts.SUBMISSION_REWARD_TYPE.CRYSTAL:
                InitializeAsCommon(index, "present_crystal", reward[1]);
                break;
            case Consts.SUBMISSION_REWARD_TYPE.MONEY:
                InitializeAsCommon(index, "present_money", reward[1]);
                break;
            case Consts.SUBMISSION_REWARD_TYPE.MATE:
                InitializeAsCommon(index, "present_mate", reward[1]);
                break;
            case Consts.SUBMISSION_REWARD_TYPE.CARD:
                // If no texture arrived for the card, the generic card sprite is shown with amount
                // 0, which leaves the count label unchanged.
                if (rewardCard.smallTexture != null)
                {
                    InitializeAsCard(index, rewardCard, reward[2], smData.manaPlusLimit);
                }
                else
                {
                    InitializeAsCommon(index, "present_card", 0);
                }
                break;
            case Consts.SUBMISSION_REWARD_TYPE.EXP:
                InitializeAsCommon(index, "present_exp", reward[1]);
                break;
            case Consts.SUBMISSION_REWARD_TYPE.BOX:
                InitializeAsCommon(index, "present_box", reward[1]);
                break;
            case Consts.SUBMISSION_REWARD_TYPE.COST:
                InitializeAsCommon(index, "present_cost", reward[1]);
                break;

            default:
                break;
        }
        // The got icon uses the same rule as the clear icons: a clearFlag of zero or less shows
        // the frame, otherwise the cleared sprite.
        Utils.ReplaceSpriteByName(m_gotIcon[index], smData.clearFlag <= 0 ? SUBMISSION_ICON_FRAME : SUBMISSION_ICON_CLEAR, false, true);
    }

    /// <summary>
    /// Switches slot index to the plain sprite, looked up by name in the sprite's own atlas. The
    /// count label is shown only for a positive amount and is left untouched otherwise.
    /// </summary>
    private void InitializeAsCommon(int index, string name, int amount)
    {
        if (this == null) return;

        m_cardIcon[index].SetActive(false);
        m_commonIcon[index].gameObject.SetActive(true);

        if (amount > 0)
        {
            m_labelNum[index].text = amount.ToString();
            m_labelNum[index].gameObject.SetActive(true);
        }
        m_commonIcon[index].SetSprite(m_commonIcon[index].atlas, m_commonIcon[index].atlas.GetIndexByName(name));
    }

    private void InitializeAsCard(int index, CardData rewardCard, int manaPlus, int manaPlusLimit)
    {
        if (this == null) return;

        m_cardIcon[index].SetActive(true);
        m_commonIcon[index].gameObject.SetActive(false);
        m_labelNum[index].text = string.Empty;
        m_labelNum[index].gameObject.SetActive(false);

        // The card icon and its overlay are instantiated once per slot, parented without keeping
        // world position, and given this object's layer; later calls only refresh their
        // parameters.
        if (m_charaIcon[index] == null)
        {
            m_charaIcon[index] = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
            var icon = m_charaIcon[index].transform;
            icon.SetParent(m_cardIcon[index].transform, false);
            icon.localPosition = Vector3.zero;
            m_charaIcon[index].SetLayer(gameObject.layer);
        }
        var setupInfo = new SetupInfo(rewardCard);
        m_charaIcon[index].SetupCardIconParam(setupInfo, rewardCard.smallTexture);

        if (m_charaIconAppend[index] == null)
        {
            m_charaIconAppend[index] = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
            var iconAppend = m_charaIconAppend[index].transform;
            iconAppend.SetParent(m_cardIcon[index].transform, false);
            iconAppend.localPosition = new Vector3(0, 0, -1);
            m_charaIconAppend[index].SetLayer(gameObject.layer);
        }
        CardIconAppend.OptionParam option = new CardIconAppend.OptionParam();
        option.isRarityIconEnabled = true;

        // The label shows the sum with a plus sign, so a mana plus of 3 and a limit of 2 reads
        // "+5". A positive limit also switches both gradient colors to MANA_PLUS_LIMIT_VALE.
        int manaPlusTotal = manaPlus + manaPlusLimit;
        if (manaPlusTotal > 0)
        {
            m_labelNum[index].text = "+" + manaPlusTotal.ToString();
            m_labelNum[index].gameObject.SetActive(true);

            if (manaPlusLimit > 0)
            {
                m_labelNum[index].topColor = Card.MANA_PLUS_LIMIT_VALE;
                m_labelNum[index].botColor = Card.MANA_PLUS_LIMIT_VALE;
            }
        }

        m_charaIconAppend[index].SetupOption(option, setupInfo.rarity, setupInfo.elem);

    }

    /// <summary>
    /// Cycles the panel on each press while sub-missions exist: conditions, then rewards if every
    /// quest of the current difficulty allows them, then main info, and back to conditions. When
    /// rewards are not allowed, the cycle goes straight from conditions to main info.
    /// </summary>
    public void OnPressedQuestTitle()
    {
        if (isExistSubmission)
        {
            switch (displayingByDirectSelectBg)
            {
                case Consts.SUBMISSION_MODE.NORMAL:
                    RequestDisplayMainInfo();
                    displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_TASK;
                    break;
                case Consts.SUBMISSION_MODE.SUBMISSION_TASK:
                    RequestDisplaySubmissionCondition();
                    if (CheckCanShowSubmissionReward())
                    {
                        displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_REWARD;
                    }
                    else
                    {
                        displayingByDirectSelectBg = Consts.SUBMISSION_MODE.NORMAL;
                    }
                    break;
                case Consts.SUBMISSION_MODE.SUBMISSION_REWARD:
                    RequestDisplaySumissionReward();
                    displayingByDirectSelectBg = Consts.SUBMISSION_MODE.NORMAL;
                    break;
                default:
                    break;
            }
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
        }
    }

    /// <summary>
    /// Only handed to the player slots by SetupPlayers, so it has to be set before Initialize to
    /// reach them.
    /// </summary>
    Camera m_helperListOverLayCamera = null;

    public void setHelperListOverLayCamera(Camera HelperListOverLayCamera)
    {
        m_helperListOverLayCamera = HelperListOverLayCamera;
    }
}
