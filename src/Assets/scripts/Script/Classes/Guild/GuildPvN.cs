/*
 * Runs a guild PvN entry screen, from showing the next match's conditions to handing off to the
 * member scene once the server accepts an entry. Start fills the rank title, the next-rank or
 * notice text, three reward slots and the deck selector from GameManager data, and decides between
 * NORMAL and OLYMPIC mode. A start tap goes QuestConfirm → yes/no dialog → QuestConfirm_Impl
 * checks → RequestPvnStep, with OLYMPIC asking for match users first. OnPvnStepComplete then
 * copies the step result into PlayersStatus and GameManager and requests deck and opponent images
 * before the scene change. The state field guards the flow, and every cancel or error path returns
 * through OnQuestConfirmComplete.
 */
using System;
using System.Collections;
using UnityEngine;
 
 
/// <summary>
/// Unity component whose serialized references are wired in the scene. Awake hooks the legend
/// callback on the selector before Start reads any game data.
/// </summary>
public class GuildPvN : MonoBehaviour
{
    /// <summary>
    /// Kind of reward shown in one present slot, as chosen by CheckRewardData. NONE covers both a
    /// null reward and a reward with no positive amount.
    /// </summary>
    public enum REWARD_TYPE
    {
        NONE,
        CRYSTAL,
        CARD,
        EXP,
        MATE,
        MONEY,
    }
 
    /// <summary>
    /// Confirmation flow state. SetState enables the start and back buttons only in NONE, and
    /// QuestConfirm ignores taps unless the state is NONE.
    /// </summary>
    public enum STATE
    {
        NONE,
        REQ,
        EXIT,
    }
 
    /// <summary>
    /// In this class only CheckQuestData changes the mode, to OLYMPIC. MUSOU is read by
    /// QuestConfirm_Impl for the guild rank check and by OnPvnStepComplete to pick the quest mode.
    /// </summary>
    public enum MODE
    {
        NORMAL,
        OLYMPIC,
        MUSOU,
    }
    /// <summary>
    /// Start and SetState use text_rank, text_next_rank and its two icons, the three present slots,
    /// selector, obj_button and obj_button_back without null checks, so these must be assigned in
    /// the scene. text_cost, text_start, text_button_alert and obj_rule are checked before use.
    /// </summary>
    [SerializeField]
    protected GameObject			info_rootObject	= null;
    [SerializeField]
    protected SysFontText			text_rank		= null;
    [SerializeField]
    protected exSpriteFont			text_next_rank	= null;
    [SerializeField]
    protected GameObject            text_next_rank_icon_l   = null;
    [SerializeField]
    protected GameObject            text_next_rank_icon_r   = null;
    [SerializeField]
    protected GameObject            medal_rootObject        = null;
    [SerializeField]
    protected SysFontText           text_present_1          = null;
    [SerializeField]
    protected SysFontText           text_present_2          = null;
    [SerializeField]
    protected SysFontText           text_present_3          = null;
    [SerializeField]
    protected exSprite              icon_present_1          = null;
    [SerializeField]
    protected exSprite              icon_present_2          = null;
    [SerializeField]
    protected exSprite              icon_present_3          = null;
    [SerializeField]
    protected exSpriteFont			text_cost		= null;
    [SerializeField]
    protected exSpriteFont          text_start      = null;
    [SerializeField]
    protected SysFontText			text_button_alert		= null;
    [SerializeField]
    protected DeckSelector			selector		= null;
    [SerializeField]
    protected GameObject            obj_button      = null;
    [SerializeField]
    protected GameObject            obj_button_back = null;
    /// <summary>
    /// Not serialized. Start creates it only for the tournament-clear tutorial and parents it under
    /// the start button.
    /// </summary>
    protected GameObject            finger          = null;
    // レジェンドボタン
    [SerializeField]
    protected GameObject bg_rootObj = null;
    [SerializeField]
    protected GameObject obj_rule = null;
    [SerializeField]
    protected SysFontText text_rule_name = null;
    [SerializeField]
    protected DeckListManager m_deckListManager = null;
 
    // 付加ルール情報
    protected Consts.PVN_EV_RULE    pvn_ev_rule      = Consts.PVN_EV_RULE.INVALID;
    /// <summary>
    /// Only pvn_ev_rule is passed on, into PlayersStatus, when a step request succeeds. The value
    /// and the name are only stored here.
    /// </summary>
    protected int                   pvn_ev_rule_val  = 0;
    protected string                pvn_ev_rule_name = string.Empty;
 
    /// <summary>
    /// Starts as NONE so the first start tap is accepted. Change it only through SetState, which
    /// also sets the button enable flags.
    /// </summary>
    protected STATE				state		= STATE.NONE;
    protected float				connect_wait_time_count	= 0.0f;
    protected System.Action		on_back_button_act		= null;
 
    public    float       connect_wait_time  = 3.0f;
    /// <summary>
    /// Passed to the selector as a query. SetViewCharaStatusFlag turns viewing off,
    /// ResetViewCharaStatusFlag turns it back on, and OnQuestConfirmComplete resets it to true.
    /// </summary>
    protected bool        m_IsEnableToViewCharaStatus = true;
 
    protected MODE m_mode = MODE.NORMAL;
 
    /// <summary>
    /// Affects SetupStartButtonText, QuestConfirm_Impl, RequestPvnStep and OnPvnStepComplete. Set
    /// it before Start calls SetupStartButtonText, or deck validity is judged under the old mode.
    /// </summary>
    protected void SetMode(MODE _m)
    {
        this.m_mode = _m;
    }
 
    public MODE PvnMode { get { return this.m_mode; } }
 
    public void SetViewCharaStatusFlag() { this.m_IsEnableToViewCharaStatus = false; }
    public void ResetViewCharaStatusFlag() { this.m_IsEnableToViewCharaStatus = true; }
    public bool IsEnableToViewCharaStatus() { return this.m_IsEnableToViewCharaStatus; }
 
    /// <summary>
    /// Runs before Start, so the legend toggle is registered even if the selector reports legend
    /// state while Start is still setting up.
    /// </summary>
    protected void Awake()
    {
        if (this.selector != null)
        {
            this.selector.SetOnLegendActiveCallback(OnTapLegendButton);
        }
    }
 
    protected virtual void Start()
    {
        GameManager game_mgr             = EL_Singleton<GameManager>.GetInstance();
        PvnData     pvn_data             = game_mgr.GetPvnData();
        // The current quest data must be a QuestDataForPvn. Any other type makes this cast throw
        // InvalidCastException, and a null value fails on the first field read below.
        QuestDataForPvn quest_inpvn_data = (QuestDataForPvn)(game_mgr.GetCurrentQuestData());
 
        // 順位名
        text_rank.Text = pvn_data.title;
 
        // These two delegates link the selector and the deck list manager to this screen's
        // showDeckList and onClickDeckChangeBtn. m_deckListManager must be set here, unlike in
        // toggleDeckList, which checks it.
        this.selector.setShowDeckListDelegate(this.showDeckList);
        this.m_deckListManager.setOnClickDeckChangeBtn(this.onClickDeckChangeBtn);
 
        // 次順位報酬
        string rankUpComment = quest_inpvn_data.rankUpComment;
        // The quest's own comment wins. When it is null or empty, the comment that
        // OnPvnMatchUserComplete stored in GameManager on an earlier match is used instead.
        if (string.IsNullOrEmpty(rankUpComment))
        {
            // 順位上がった時に返ってきたコメントを覚えておく
            rankUpComment = EL_Singleton<GameManager>.GetInstance().GetPvnRankUpComment();
        }
        // With no comment from either source, the label and both arrow icons are hidden.
        if (string.IsNullOrEmpty(rankUpComment) == false)
        {
            text_next_rank.text = rankUpComment;
            text_next_rank.Commit();
        }
        else
        {
            this.text_next_rank.gameObject.SetActive(false);
            this.text_next_rank_icon_l.SetActive(false);
            this.text_next_rank_icon_r.SetActive(false);
        }
 
        // A notice replaces the rank-up text and re-activates the label even if the branch above
        // hid it. The colour comes from the first three noticeColor entries with alpha 255, and
        // the arrows stay hidden.
        if (string.IsNullOrEmpty(quest_inpvn_data.noticeComment) == false)
        {
            this.text_next_rank.gameObject.SetActive(true);
            this.text_next_rank.text = quest_inpvn_data.noticeComment;
            Color color = Utils.MakeColorByInt(quest_inpvn_data.noticeColor[0], quest_inpvn_data.noticeColor[1], quest_inpvn_data.noticeColor[2], 255);
            this.text_next_rank.topColor = color;
            this.text_next_rank.botColor = color;
            this.text_next_rank.Commit();
            this.text_next_rank_icon_l.SetActive(false);
            this.text_next_rank_icon_r.SetActive(false);
        }
 
        // 報酬
        ArrayList reward_list = quest_inpvn_data.pvnRewardList;
        // The quest's reward list takes priority. The PvnData list is used only when the quest
        // gives none.
        if (reward_list == null)
        {
            reward_list = pvn_data.pvnRewardList;
        }
        
        // The list must hold at least three entries. Entries 0, 1 and 2 fill slots 1, 2 and 3, and
        // a shorter list makes the ArrayList indexer throw ArgumentOutOfRangeException.
        PvnRewardData reward = (PvnRewardData)reward_list[0];
 
        ApplyRewardData(CheckRewardData(reward), reward, text_present_1, icon_present_1);
 
        reward = (PvnRewardData)reward_list[1];
 
        ApplyRewardData(CheckRewardData(reward), reward, text_present_2, icon_present_2);
 
        reward = (PvnRewardData)reward_list[2];
 
        ApplyRewardData(CheckRewardData(reward), reward, text_present_3, icon_present_3);
 
        // デッキの表示
        PvnOlyEvData pvn_oly_data = game_mgr.GetPvnOlyEvData();
        // A null event record leaves the mode NORMAL. A non-null one switches to OLYMPIC and also
        // replaces the rank title set above.
        CheckQuestData(pvn_oly_data);
 
        // デッキ画面から戻ってきていたら、フラグ落とす
        if (game_mgr.getIsFromeDeckScene())
        {
            game_mgr.setIsFromeDeckScene(false);
        }
 
        // Must come after CheckQuestData, because deck validity is decided by the mode that call
        // sets.
        SetupStartButtonText();
 
        // Validity is re-checked on each deck change, so the start text and cost appear or
        // disappear with the chosen deck.
        this.selector.SetChangeDeckCallback(() =>
        {
            SetupStartButtonText();
        });
 
        Consts.TUTORIAL_ID tutorial_id = PlayersStatus.GetInstance().GetTutorialId();
 
        // Any earlier finger is destroyed before a new one is loaded. The new one is parented
        // under the start button at local offset (0, 0, -100).
        if (tutorial_id == Consts.TUTORIAL_ID.TOURNAMENT_CLEAR)
        {
            UnityEngine.Object.Destroy(this.finger);
            this.finger = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
            this.finger.transform.parent = obj_button.transform;
            this.finger.transform.localPosition = new Vector3(0, 0, -100);
        }
 
        // A resumed game goes straight to the entry checks. It skips QuestConfirm, so neither the
        // yes/no dialog nor the move to REQ happens on this path.
        if (game_mgr.IsResumeGame())
        {
            QuestConfirm_Impl();
        }
 
        // The external start hook runs last, after every widget and callback above is set up.
        if (this.m_onStart != null)
        {
            this.m_onStart();
        }
    }
 
    /// <summary>
    /// Receives the event record from Start. The cast below needs the current quest data to be a
    /// QuestDataForPvn, as in Start.
    /// </summary>
    protected void CheckQuestData(PvnOlyEvData pvnOlyData)
    {
        if (pvnOlyData == null)
        {
            SetDefaultQuestData();
            return ;
        }
 
        QuestDataForPvn quest_inpvn_data = null;
 
        // オリンピック
        SetMode(MODE.OLYMPIC);
        quest_inpvn_data = (QuestDataForPvn)(EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData());
 
        // The deck selector is initialised with the quest data and an empty callback. The card tap
        // callbacks then clear and restore the view flag around a tap.
        this.selector.InitDeck(()=> { }, quest_inpvn_data);
 
        // デッキ表示の初期化
        this.selector.SetCardTapCallBacks(() => { SetViewCharaStatusFlag(); }, () => { ResetViewCharaStatusFlag(); }, IsEnableToViewCharaStatus);
 
        // The quest title replaces the PvnData title that Start wrote first.
        this.text_rank.Text = quest_inpvn_data.title;
    }
 
    /// <summary>
    /// Fallback for NORMAL mode. The card tap callbacks do nothing, so the view flag keeps its
    /// value, and the rule panel is hidden if present.
    /// </summary>
    protected void SetDefaultQuestData()
    {
        this.selector.InitDeck(()=> { }, null);
        this.selector.SetCardTapCallBacks(() => { }, () => { }, IsEnableToViewCharaStatus);
        if (this.obj_rule != null)
        {
            this.obj_rule.SetActive(false);
        }
    }
 
    /// <summary>
    /// Called from Start and on each deck change. It shows the start label and the cost together or
    /// hides them together, by deck validity.
    /// </summary>
    protected void SetupStartButtonText()
    {
        QuestDataForPvn quest_inpvn_data = (QuestDataForPvn)(EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData());
 
        Boolean isValidDeck = false;
        // NORMAL treats any deck as valid. Other modes ask the selector, so an invalid deck hides
        // both the start label and the cost.
        if (this.m_mode == MODE.NORMAL)
        {
            isValidDeck = true;
        }
        else
        {
            isValidDeck = this.selector.IsValidDeck();
        }
 
        // 開始ボタンの有効・無効
        if (this.text_start != null)
        {
            this.text_start.gameObject.SetActive(isValidDeck);
        }
 
        // コスト表示
        if (this.text_cost != null)
        {
            // The PVN_COST format string receives requiredAction as argument 0. The text is set
            // even when the label is about to be hidden.
            this.text_cost.text = string.Format(GameString.GetString("PVN_COST"), quest_inpvn_data.requiredAction);
            this.text_cost.Commit();
 
            this.text_cost.gameObject.SetActive(isValidDeck);
        }
 
        // 開始ボタンの理由
        if (this.text_button_alert != null)
        {
            // The alert text is cleared whenever validity is re-checked.
            this.text_button_alert.Text = string.Empty;
        }
    }
 
    /// <summary>
    /// Checks fields in a fixed priority (crystal, card, exp, friend point, money) and returns the
    /// first positive one. For example, crystal 0 with one card and exp 500 gives CARD, so the exp
    /// is not shown.
    /// </summary>
    public static REWARD_TYPE CheckRewardData(PvnRewardData pvn_reward_data)
    {
        if (pvn_reward_data == null)
        {
            return REWARD_TYPE.NONE;
        }
        if (pvn_reward_data.crystal > 0)
        {
            return REWARD_TYPE.CRYSTAL;
        }
        if (pvn_reward_data.cardDataList != null && pvn_reward_data.cardDataList.Count > 0)
        {
            return REWARD_TYPE.CARD;
        }
        if (pvn_reward_data.exp > 0)
        {
            return REWARD_TYPE.EXP;
        }
        if (pvn_reward_data.friendPoint > 0)
        {
            return REWARD_TYPE.MATE;
        }
        if (pvn_reward_data.money > 0)
        {
            return REWARD_TYPE.MONEY;
        }
 
        return REWARD_TYPE.NONE;
    }
 
    /// <summary>
    /// Static, so it depends only on its arguments. type should come from CheckRewardData for the
    /// same data; CARD with an empty or null card list would fail on the list access.
    /// </summary>
    public static void ApplyRewardData(REWARD_TYPE type, PvnRewardData pvn_reward_data, SysFontText text, exSprite icon)
    {
        switch (type)
        {
        case REWARD_TYPE.CRYSTAL:
            // The crystal count is passed to the format string unformatted, unlike the other
            // amounts, which use "#,0" (12345 becomes "12,345").
            text.Text = string.Format(GameString.GetString("SYS_CRYSTAL_UNION"), pvn_reward_data.crystal);
            // The sprite is looked up by name in the icon's current atlas. Commit is needed for
            // the exSprite change to show.
            icon.SetSprite(icon.atlas, icon.atlas.GetIndexByName("present_crystal"), false);
            icon.Commit();
            break;
        case REWARD_TYPE.CARD:
            text.Text = ((CardData)(pvn_reward_data.cardDataList[0])).name;
            icon.SetSprite(icon.atlas, icon.atlas.GetIndexByName("cardurasmall"), false);
            icon.Commit();
            break;
        case REWARD_TYPE.EXP:
            text.Text = pvn_reward_data.exp.ToString("#,0");
            // EXP and the default case hide the icon by disabling its renderer instead of setting
            // a sprite. No branch here re-enables it.
            icon.gameObject.renderer.enabled = false;
            break;
        case REWARD_TYPE.MATE:
            text.Text = string.Format(GameString.GetString("SYS_FP_UNION"), pvn_reward_data.friendPoint.ToString("#,0"));
            icon.SetSprite(icon.atlas, icon.atlas.GetIndexByName("present_mate"), false);
            icon.Commit();
            break;
        case REWARD_TYPE.MONEY:
            text.Text = string.Format(GameString.GetString("SYS_MONEY_UNION"), pvn_reward_data.money.ToString("#,0"));
            icon.SetSprite(icon.atlas, icon.atlas.GetIndexByName("present_money"), false);
            icon.Commit();
            break;
        default:
            text.Text = GameString.GetString("PVN_REWARD_NONE");
            icon.gameObject.renderer.enabled = false;
            break;
        }
    }
 
    /// <summary>
    /// Store the rule before the step request succeeds. OnPvnStepComplete copies pvn_ev_rule into
    /// PlayersStatus at that point.
    /// </summary>
    public void SetPvnRule(Consts.PVN_EV_RULE rule, int ruleVal, string ruleName)
    {
        this.pvn_ev_rule      = rule;
        this.pvn_ev_rule_val  = ruleVal;
        this.pvn_ev_rule_name = ruleName;
    }
 
    /// <summary>
    /// Only forwards to QuestConfirm, which holds the re-entry and status-view guards.
    /// </summary>
    protected void OnPressedTournament()
    {
        QuestConfirm();
    }
 
    /// <summary>
    /// Hook that Start runs at its very end. Assign it through SetOnStartAct before Start runs.
    /// </summary>
    protected System.Action m_onStart = null;
 
    public void SetOnStartAct(System.Action act) 
    {
        this.m_onStart = act; 
    }
 
    /// <summary>
    /// One callback is shared by OnBackButton and OnEndCloseAction.
    /// </summary>
    public void SetOnBackButtonAct(System.Action act) 
    { 
        this.on_back_button_act = act; 
    }
 
    /// <summary>
    /// Does nothing while a card status view is open. Otherwise it blocks the status view from
    /// opening and then runs the back callback, and it does not unblock it here.
    /// </summary>
    protected void OnBackButton(EX2D_Button button)
    {
        if (this.selector.IsOpenCardStatusView)
        {
            return;
        }
 
        this.selector.SetForceNotToOpenStatusView(true);
 
        if (this.on_back_button_act != null)
        {
            this.on_back_button_act();
        }
    }
 
    /// <summary>
    /// Runs the same back callback as OnBackButton, but without the status-view check or block.
    /// </summary>
    protected void OnEndCloseAction() 
    { 
        if (this.on_back_button_act != null)
        {
            this.on_back_button_act(); 
        }
    }
 
    protected System.Action m_onEndIn = null;
 
    /// <summary>
    /// Sets the Y scale to 0 at once, then tweens to full scale over time seconds after delay.
    /// iTween calls OnEndIn by name on this GameObject, so renaming that method breaks the
    /// callback.
    /// </summary>
    public void StartIn(System.Action onEndIn, float time = 0.3f, float delay = 0.0f)
    {
        this.m_onEndIn = onEndIn;
 
        this.gameObject.transform.localScale = new Vector3(1, 0, 1);
        Hashtable param = new Hashtable();
        param.Add("scale",		Vector3.one);
        param.Add("islocal",	true);
        param.Add("time",		time);
        param.Add("delay",		delay);
        param.Add("easetype",	iTween.EaseType.easeOutSine);
        param.Add("oncompletetarget", this.gameObject);
        param.Add("oncomplete",		  "OnEndIn");
        iTween.ScaleTo(this.gameObject, param);
    }
 
    protected void OnEndIn()
    {
        if (this.m_onEndIn != null)
        {
            this.m_onEndIn();
        }
    }
 
    protected System.Action m_onEndOut = null;
 
    /// <summary>
    /// The reverse of StartIn: a fixed 0.2 s tween from the current scale to Y scale 0, with
    /// OnEndOut called by name at the end.
    /// </summary>
    public void StartOut(System.Action onEndOut)
    {
        this.m_onEndOut = onEndOut;
 
        Hashtable param = new Hashtable();
        param.Add("scale",		new Vector3(1, 0, 1));
        param.Add("islocal",	true);
        param.Add("time",		0.2f);
        param.Add("easetype",	iTween.EaseType.easeOutSine);
        param.Add("oncompletetarget", this.gameObject);
        param.Add("oncomplete",		  "OnEndOut");
        iTween.ScaleTo(this.gameObject, param);
    }
 
    protected void OnEndOut()
    {
        if (this.m_onEndOut != null)
        {
            this.m_onEndOut();
        }
    }
 
    /// <summary>
    /// Taps are ignored unless state is NONE and no status view is open. After that the deck is
    /// locked and the buttons are disabled through REQ until OnQuestConfirmComplete or the scene
    /// change.
    /// </summary>
    protected void QuestConfirm()
    {
        if (this.state != STATE.NONE)
        {
            return;
        }
 
        if (this.selector.IsOpenCardStatusView)
        {
            return;
        }
 
        this.selector.SetForceNotToOpenStatusView(true);
 
        SetState(STATE.REQ);
 
        selector.lockDeck = true;
 
        // The dialog prefab is instantiated before the DialogManager singleton is configured.
        // Every dialog in this class follows the same order.
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null,
            GameString.GetString("STAGE_START_CONF3"));
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate (int result)
        {
            // YES continues to the checks with state still REQ. Any other result unblocks the
            // status view and restores the screen.
            if (result == DialogManager.RESULT_YES)
            {
                QuestConfirm_Impl();
            }
            else
            {
                this.selector.SetForceNotToOpenStatusView(false);
                OnQuestConfirmComplete();
            }
        });
    }
 
    /// <summary>
    /// Only result 0 restores the screen. Any other result leaves the state at REQ with the deck
    /// locked.
    /// </summary>
    void OnCardLimitConfirmComplete(int result)
    {
        if (result == 0)
        {
            OnQuestConfirmComplete();
        }
    }
 
    /// <summary>
    /// Disables the start button first, then runs checks in order: card limit, then requiredAction
    /// against MaxStamina. For example, 30 against 25 opens the rank error. After that come the
    /// guild rank in OLYMPIC or MUSOU, the device check and the cost-over confirmation. Each
    /// failure opens its own dialog instead of sending a request.
    /// </summary>
    protected void QuestConfirm_Impl()
    {
        this.obj_button.GetComponent<EX2D_Button>().ButtonEnable = false;
 
        PlayersStatus players_status       = EL_Singleton<PlayersStatus>.GetInstance();
        QuestDataForPvn    quest_inpvn_data = (QuestDataForPvn)(EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData());
        // The device check runs before any branch, but its code is only looked at after the card,
        // stamina and rank checks pass.
        Game.Error.Code error_code         = Game.Device.Injustice.Check();
 
        if (players_status.IsOverCardLimit)
        {
            Utils.OpenCardLimitErrorDialog(OnCardLimitConfirmComplete);
        }
        else if (quest_inpvn_data.requiredAction > players_status.MaxStamina)
        {
            Utils.OpenRankErrorDialog(OnQuestConfirmComplete);
        }
        else if(PvnMode == MODE.OLYMPIC || PvnMode == MODE.MUSOU)
        {
            // Only OLYMPIC and MUSOU compare requiredRating with the guild rank. NORMAL skips this
            // check.
            if (quest_inpvn_data.requiredRating > players_status.GuildRank)
            {
                Utils.OpenGuildRankErrorDialog(OnQuestConfirmComplete);
            }
            else if (error_code != Game.Error.Code.NONE)
            {
                // A non-NONE device check code ends in the FATAL scene whatever button closes the
                // dialog.
                EL_Singleton<DialogManager>.GetInstance().InvokeCommonErrorDialog(
                    DialogManager.TYPE_OK, (int)error_code,
                    delegate(int ret) { EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL); });
            }
            else
            {
                // The cost-over confirmation appears only when the selector reports a cost-over
                // deck and the quest supplies confirmation text. Its two outcomes are
                // RequestPvnStep and OnQuestConfirmComplete.
                if (this.selector != null && this.selector.IsDeckCostOver() && !string.IsNullOrEmpty(quest_inpvn_data.confirmCostOverQuestEntryText))
                {
                    Utils.ConfirmCostOverQuestEntry(
                        quest_inpvn_data.confirmCostOverQuestEntryText,
                        base.transform,
                        RequestPvnStep,
                        OnQuestConfirmComplete
                        );
                }
                else
                {
                    RequestPvnStep();
                }
            }
        }
        else if (error_code != Game.Error.Code.NONE)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeCommonErrorDialog(
                DialogManager.TYPE_OK, (int)error_code,
                delegate(int ret) { EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL); });
        }
        else
        {
            // Same cost-over handling as the OLYMPIC branch, reached by modes other than OLYMPIC
            // and MUSOU.
            if (this.selector != null && this.selector.IsDeckCostOver() && !string.IsNullOrEmpty(quest_inpvn_data.confirmCostOverQuestEntryText))
            {
                Utils.ConfirmCostOverQuestEntry(
                    quest_inpvn_data.confirmCostOverQuestEntryText,
                    base.transform,
                    RequestPvnStep,
                    OnQuestConfirmComplete
                    );
            }
            else
            {
                RequestPvnStep();
            }
        }
 
    }
 
    /// <summary>
    /// NORMAL sends the step request at once with quest id 0. OLYMPIC first requests match users
    /// for the event quest id and rank, and the step request follows in OnPvnMatchUserComplete.
    /// </summary>
    void RequestPvnStep()
    {
        QuestDataForPvn quest_inpvn_data = (QuestDataForPvn)(EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData());
        string PvnToken = EL_Singleton<GuildManager>.GetInstance().pvnToken;
 
        switch (this.m_mode)
        {
        case MODE.NORMAL:
            NetworkRequestManager.GetInstance().requestPvnStep(
                this.selector.currentDeckNo, 
                PvnToken, 
                new NetworkRequestManager.PvnStepDelegate(this.OnPvnStepComplete),
                0);
            break;
        case MODE.OLYMPIC:
            // 対戦相手の情報を取得する
            NetworkRequestManager.GetInstance().requestPvnMatchUser(
              PvnToken,
              new NetworkRequestManager.PvnMatchUserDelegate(this.OnPvnMatchUserComplete),
              Consts.PVN_EV_RULE.INVALID,
              quest_inpvn_data.pvnEventQuestId,
              quest_inpvn_data.pvnRank);
            break;
        }
    }
 
    protected void OnPvnMatchUserComplete(
        int result, 
        string rankUpComment, 
        ArrayList matchUserDataList,
        UserStatusData userStatusData,
        QuestDataForPvn questData,
        PvnBestScoreData bestScore)
    {
 
        // Token and quest data are read before the result check, so a retry from the error dialog
        // reuses the same values.
        string token                        = EL_Singleton<GuildManager>.GetInstance().pvnToken;
        QuestDataForPvn pvn_quest_data      = (QuestDataForPvn)(EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData());
 
        // On a negative result, NO moves to the FATAL scene and any other button resends the same
        // match request with this method as its callback again.
        if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                DialogManager.TYPE_YESNO, result,
                (int _result) =>
                {
                    if (_result == DialogManager.RESULT_NO)
                    {
                        GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                    }
                    else
                    {
                        NetworkRequestManager.GetInstance().requestPvnMatchUser(
                          token,
                          new NetworkRequestManager.PvnMatchUserDelegate(this.OnPvnMatchUserComplete),
                          Consts.PVN_EV_RULE.INVALID ,
                          pvn_quest_data.pvnEventQuestId,
                          pvn_quest_data.pvnRank);
                    }
                }
            , 0);
            return;
        }
 
        // These values are stored before the step request is sent. Start reads the rank-up comment
        // on the next visit, OnUserDeckImageSmallComplete reads the match list, and the best-time
        // calculation reads the best score.
        EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
        EL_Singleton<GameManager>.GetInstance().SetPvnRankUpComment(rankUpComment);
        EL_Singleton<GameManager>.GetInstance().SetPvnMatchUserDataList(matchUserDataList);
        EL_Singleton<GameManager>.GetInstance().SetPvnBestScoreData(bestScore);
 
        // 神託バトルをやってみる
        NetworkRequestManager.GetInstance().requestPvnStep(
            this.selector.currentDeckNo, 
            token, 
            new NetworkRequestManager.PvnStepDelegate(this.OnPvnStepComplete),
            pvn_quest_data.pvnEventQuestId);
 
    }
 
    /// <summary>
    /// -1 means not enough stamina and -2 means deck cost over. Any other negative result or a null
    /// resultData is a network error with retry. Only a non-negative result with data reaches the
    /// setup that leads to the member scene.
    /// </summary>
    protected void OnPvnStepComplete(int resultu, QuestStepResultData resultData)
    {
        if (resultu == -1)
        {
            // スタミナ不足
            Utils.OpenStaminaErrorDialog(this.OnStaminaDialogComplete);
        }
        else if (resultu == -2)
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(
                DialogManager.TYPE_YESNO, null, GameString.GetString("STAGE_ERROR_DECK_COST"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate (int result)
            {
                if (result == DialogManager.RESULT_YES)
                {
                    // デッキ画面を開く
                    GameManager.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
                }
                else
                {
                    // 戻る
                    OnQuestConfirmComplete();
                }
            });
        }
        else if (resultu < 0 || resultData == null)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                DialogManager.TYPE_YESNO, resultu,
                (int _result) =>
                {
                    if (_result == 0/* DialogIndex.NetworkError.Error_Back */)
                    {
                        this.OnQuestConfirmComplete();
                    }
                    else
                    {
                        QuestDataForPvn pvn_quest_data = (QuestDataForPvn)(EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData());
                        int deckNo = this.selector.currentDeckNo;
                        string PvnToken = EL_Singleton<GuildManager>.GetInstance().pvnToken;
                        // A missing quest gives quest id 0, the same id the NORMAL request sends.
                        // This retry sets isForcePvnRetry to true.
                        int questType = pvn_quest_data == null ? 0 : pvn_quest_data.pvnEventQuestId;
                        bool isForcePvnRetry = true; // PVN出撃リトライ
                        NetworkRequestManager.GetInstance().requestPvnStep(
                            deckNo,
                            PvnToken,
                            new NetworkRequestManager.PvnStepDelegate(this.OnPvnStepComplete),
                            questType,
                            isForcePvnRetry);
                    }
                }, 0);
        }
        else
        {
            // ローディングシーンへ
            PlayersStatus players_status = EL_Singleton<PlayersStatus>.GetInstance();
            // Player status is updated first, then per-quest player data is reset, then every
            // GameManager field for the battle is filled from resultData.
            players_status.SetUserStatusData(resultData.userStatusData, true);
            players_status.SetupLastExpData();
            players_status.saversIndex = -1;
            players_status.quizLog.Clear();
            players_status.ResetPvnMySaveData();		// クイズログとかリセット処理
 
            // コンティニュー用トークンをリセット
            players_status.ResetContinueToken();
 
            players_status.OnStartQuest();
 
            GameManager game_mgr = EL_Singleton<GameManager>.GetInstance();
            game_mgr.ResetQuestIntermediateData();
            game_mgr.SetMainDeckNo(this.selector.currentDeckNo);
            game_mgr.SetCurrentQuestStepData(resultData.questStepData);
            // Must come after SetCurrentQuestStepData, because it converts the supporter list from
            // the step data stored just above.
            QuestData quest_data = game_mgr.GetCurrentQuestData();
            if (quest_data != null)
            {
                quest_data.ConvertSupporterListFromQuestStepData(game_mgr.GetCurrentQuestStepData());
            }
            game_mgr.SetUserDeckDataList(resultData.userDeckDataList);
            game_mgr.CostOverDeckStatusDownType = resultData.costOverDeckStatusDownType;
            game_mgr.SetCurrentQuizDataList(resultData.quizDataList);
            game_mgr.currentHelper = null;
            game_mgr.defenderTotalDamageNum = 0;
            game_mgr.SetSpecialPanelData(resultData.spPanelData);
            game_mgr.SetNewQuizPanelData(resultData.nQPanelData);
            game_mgr.SetDifficultyPanelData(resultData.dPanelData);
            game_mgr.SetQuizGenrePanelData(resultData.gPanelData);
            game_mgr.SetCharSpecialPanelDataList(resultData.charSpPanelDataList);
            game_mgr.SetEnemySpPanelDataList(resultData.enemySpPanelDataList);
            game_mgr.SetCharSpSupportDataList(resultData.spSupportDataList);
            game_mgr.SetCurrentSSQuizInfosList(resultData.ssQuizInfosList);
            game_mgr.SetLinkingPanelFinalAttackRatioList(resultData.singleRaidAttackFinalRatio);
            game_mgr.SetSingleRaidPercentageAttackBase(resultData.singleRaidPercentageAttackBase);
            game_mgr.SetQuizOverrideInfoList(resultData.quizOverrideInfoList);
            game_mgr.SetWholeSingleQteList(resultData.wholeSingleQteList);
            game_mgr.SetQuizOverrideOption(resultData.quizOverrideOption);
            game_mgr.SetMassiveRaidData(resultData.massiveRaidData);
            game_mgr.SetRevivalEffectData(resultData.revivalEffectData);
            game_mgr.SetRevivalEnemyData(resultData.revivalEnemyData);
            game_mgr.SetRepopEnemyData(resultData.repopEnemyData);
            game_mgr.SetCurrentMultiAnswerQuizDataList(resultData.multiAnswerQuizDataList);
            game_mgr.SetEndlessBattleData(resultData.endlessBattleData);
            game_mgr.SetCollectPieceOfWishQuestData(resultData.collectPieceOfWishQuestData);
            game_mgr.SetIngameRuleData(resultData.ingameRuleData);
            game_mgr.SetTowerDungeonFloorData(resultData.towerDungeonFloorData);
            game_mgr.SetCollectVariousPieceQuestData(resultData.collectVariousPieceQuestData);
            game_mgr.SetExGenrePanelData(resultData.exGenrePaneldata);
            game_mgr.SetCardIdGroupData(resultData.cardIdGroupData);
            // These three mode calls reset the quest flags to plain PvN. The quest mode is set
            // again further down by PvnMode.
            game_mgr.SetQuestMode(GameManager.QUEST_MODE.PVN);
            game_mgr.SetQuestExMode(GameManager.QUEST_EX_MODE.NONE);
            game_mgr.SetPvnExMode(GameManager.PVN_EX_MODE.NONE);
            game_mgr.cheatPattern = GameManager.CheatPattern.None;
            game_mgr.SubmissionPostFlag = resultData.smPostFlag;
            game_mgr.SetCutInEffectData(resultData.cutInEffectData);
            players_status.questPrepaidData = resultData.questPrepaidData;
            game_mgr.SetUserExAwakeInfo(resultData.userExAwakeInfo);
            game_mgr.SetSingle3dBattleData(resultData.single3dBattleData);
            game_mgr.SetTalkInBattleData(resultData.talkInBattleData);
            game_mgr.IsPlayAfterBossStartTalk = true;
 
            DataUtils.ResetCoopQuizDataListAndAdditionalReward();
 
            if (CheatManager.GetInstance() != null)
            {
                CheatManager.GetInstance().SendLogListClear();
            }
 
            // This second call sets the final quest mode: MUSOU maps to DISTINGUISHED_PVN, and
            // every other mode keeps PVN.
            if (this.PvnMode == MODE.MUSOU)
            {
                game_mgr.SetQuestMode(GameManager.QUEST_MODE.DISTINGUISHED_PVN);
            }
            else
            {
                game_mgr.SetQuestMode(GameManager.QUEST_MODE.PVN);
            }
            game_mgr.cheatPattern = GameManager.CheatPattern.None;
            if (CheatManager.GetInstance() != null)
            {
                CheatManager.GetInstance().SendLogListClear();
            }
 
            // PvNルール保存
            players_status.SetPvnRule(this.pvn_ev_rule);
 
            // BestTime取得
            players_status.pvnMyBestTime = CalculateBestTime(game_mgr.GetPvnBestScoreData());
 
            // Buff data is cleared after the best time is stored and before the deck and status
            // saves below.
            players_status.ClearBuffData();
 
            // 後々のエラーで復帰できるようデッキ情報をキープしておく
            players_status.SaveMultiDeckData(); // ロールバック用
            // Saving happens only after all quest data is set, so the saved state includes this
            // entry.
            players_status.SaveAllPlayerStatus(false); // ロールバックCPS.save区間の対策
 
            // 小さいデッキ画像を取得します
            NetworkRequestManager.GetInstance().requestUserDeckImageSmall(
                resultData.userDeckDataList, 
                new NetworkRequestManager.ImageRequestDelegate(this.OnUserDeckImageSmallComplete)
                );
 
        }
    }
 
    /// <summary>
    /// Result 1 asks the server to spend crystals for stamina. Any other result restores the
    /// screen.
    /// </summary>
    protected void OnStaminaDialogComplete(int result)
    {
        if (result == 1)
        {
            NetworkRequestManager.GetInstance().requestUsingCrystal(
                3,		// スタミナ回復
                new NetworkRequestManager.UsingCrystalDelegate(this.OnUsingCrystalComplete)
                );
        }
        else
        {
            OnQuestConfirmComplete();
        }
    }
 
    /// <summary>
    /// Quest data is read before the result check, so the retry after recovery uses the same quest
    /// id.
    /// </summary>
    protected void OnUsingCrystalComplete(int result, UserStatusData userStatusData)
    {
        QuestDataForPvn pvn_quest_data = (QuestDataForPvn)(EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData());
 
        // -1 means not enough crystals and leads to the shop offer. Other negative results allow a
        // retry of the same crystal request.
        if (result == -1)
        {
            // クリスタルがたりない
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null,
                GameString.GetString("STAGE_NO_CRYSTAL"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(OnShopDialogComplete);
        }
        else if (result < 0)
        {
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                DialogManager.TYPE_YESNO, result,
                (int _result) =>
                    {
                        if (_result == 0 /* DialogIndex.NetworkError.Error_Back */)
                        {
                            OnQuestConfirmComplete();
                        }
                        else
                        {
                            NetworkRequestManager.GetInstance().requestUsingCrystal(
                                3,		// スタミナ回復
                                new NetworkRequestManager.UsingCrystalDelegate(this.OnUsingCrystalComplete)
                                );
                        }
                    },0);
        }
        else
        {
            EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null,
                GameString.GetString("STAGE_HEAL_MP"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            // Once the OK dialog closes, the step request is sent again with isForcePvnRetry
            // false, because this is a fresh attempt after recovery and not a network retry.
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
                (int _result) => {
 
                    int deckNo = this.selector.currentDeckNo;
                    string PvnToken = EL_Singleton<GuildManager>.GetInstance().pvnToken;
                    int questType = pvn_quest_data == null ? 0 : pvn_quest_data.pvnEventQuestId;
                    bool isForcePvnRetry = false; // PVN出撃リトライ
                    NetworkRequestManager.GetInstance().requestPvnStep(
                        deckNo,
                        PvnToken,
                        new NetworkRequestManager.PvnStepDelegate(this.OnPvnStepComplete),
                        questType,
                        isForcePvnRetry);
                }
            );
            // The recovery sound plays as the dialog is set up, before the player closes it.
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);
        }
    }
 
    /// <summary>
    /// Result 1 opens the shop at z -450. The screen is restored in every case, whether the shop
    /// opened or not.
    /// </summary>
    protected void OnShopDialogComplete(int result)
    {
        if (result == 1)
        {
            // クリスタル画面に移動
            Utils.OpenShop(new Vector3(0, 0, -450), null, null);
        }
        OnQuestConfirmComplete();
    }
 
    /// <summary>
    /// The common end point of every cancel and error path. It unlocks the deck, re-enables both
    /// buttons through NONE, turns character status viewing back on and unblocks the status view.
    /// </summary>
    protected void OnQuestConfirmComplete()
    {
        selector.lockDeck = false;
        SetState(STATE.NONE);
        this.ResetViewCharaStatusFlag();
        this.selector.SetForceNotToOpenStatusView(false);
    }
 
    /// <summary>
    /// Moves on to opponent images whatever the result. It builds one small-image path per match
    /// user's leader card from the list stored in OnPvnMatchUserComplete.
    /// </summary>
    protected void OnUserDeckImageSmallComplete(int result)
    {
        if (result < 0)
        {
            // エラー
        }
 
        ArrayList list = EL_Singleton<GameManager>.GetInstance().GetPvnMatchUserDataList();
 
        string[] imageList = new string[list.Count];
 
        for (int i = 0; i < list.Count; i++)
        {
            PvnMatchUserData matchData = (PvnMatchUserData)list[i];
            imageList[i] = Cards.GetImagePath(matchData.leaderCard.smallImg);
        }
 
        // An empty list skips the image request and calls the completion directly with an empty
        // texture array, so the scene change still happens.
        if (imageList.Length > 0)
        {
            NetworkRequestManager.GetInstance().requestImagesByPath(
                imageList,
                this.OnPvnMatchUserImageComplete
            );
 
        }
        else
        {
            OnPvnMatchUserImageComplete(0, new Texture2D[0]);
        }
    }
 
    /// <summary>
    /// The texture order matches the match-user list order used to build the path array. The result
    /// is not checked.
    /// </summary>
    protected void OnPvnMatchUserImageComplete(int result, Texture2D[] textureArray)
    {
        EL_Singleton<GameManager>.GetInstance().SetPvnMatchUserTexture(textureArray);
        // EXIT keeps both buttons disabled during the scene change to the member screen.
        SetState(STATE.EXIT);
        EL_Singleton<GuildManager>.GetInstance().ChangeScene(GuildManager.SCENE.PVN_MEMBER, false);
    
    }
 
    /// <summary>
    /// Only NONE enables the buttons. EXIT and every other state, including REQ, disable both.
    /// </summary>
    protected void SetState(STATE _state)
    {
        state = _state;
        switch (state)
        {
        case STATE.NONE:
            obj_button.GetComponent<EX2D_Button>().ButtonEnable = true;
            obj_button_back.GetComponent<EX2D_Button>().ButtonEnable = true;
            break;
        case STATE.EXIT:
            obj_button.GetComponent<EX2D_Button>().ButtonEnable = false;
            obj_button_back.GetComponent<EX2D_Button>().ButtonEnable = false;
            break;
        default:
            obj_button.GetComponent<EX2D_Button>().ButtonEnable = false;
            obj_button_back.GetComponent<EX2D_Button>().ButtonEnable = false;
            break;
        }
    }
 
    /// <summary>
    /// Returns -1 for null data. Otherwise quizTime is split into groups by '|' and each group into
    /// values by ','. Values that fail to parse are skipped and the rest are added up, so "1.5,2|3"
    /// gives 6.5 and an empty string gives 0.
    /// </summary>
    protected float CalculateBestTime(PvnBestScoreData data)
    {
        const float INVALID_TIME = -1.0f;
        if (data == null)
        {
            return INVALID_TIME;
        }
 
        float result_time = 0.0f;
        float temp_time = 0.0f;
 
        string[] array = data.quizTime.Split('|');
 
        foreach (var i in array)
        {
            string[] array2 = i.Split(',');
            foreach (var j in array2)
            {
                if (Single.TryParse(j, out temp_time))
                {
                    result_time += temp_time;
                }
            }
        }
        return result_time;
    }
 
    public void showDeckList(int deckNo)
    {
        // The previous scene is set to the tournament screen before the deck list opens.
        EL_Singleton<GameManager>.GetInstance().setPreviousScene(GameManager.PreviousScene.PreviousSceneTournament);
 
        toggleDeckList(true, deckNo);
    }
 
    public void hideDeckList()
    {
        toggleDeckList(false, 0);
    }
 
    /// <summary> DeckListManagerによるデッキリスト表示の切り替え実装 </summary>
    protected void toggleDeckList(bool isDisplay, int deckNo = 0)
    {
        // Without a deck list manager, showing and hiding do nothing.
        if (this.m_deckListManager == null)
        {
            return;
        }
 
        if (isDisplay)
        {
            this.m_deckListManager.showDeckList(deckNo);
        }
        else
        {
            this.m_deckListManager.NonDisplayDeckList();
        }
    }
 
    /// <summary> デッキリスト内のデッキ変更ボタンタップ時の遷移処理 </summary>
    public void onClickDeckChangeBtn(EX2D_Button btn)
    {
        // Hands the tap to the selector's jump handler, which does the move to the deck change
        // screen.
        this.selector.onClickJumpBtn(btn);
    }
 
    /// <summary>
    /// The flag is inverted: legend on hides the info panel, both buttons, the background, the
    /// medals and the rule panel, and legend off shows them all again, including obj_rule.
    /// </summary>
    protected virtual void OnTapLegendButton(bool _isLegend)
    {
        var isLegend = !_isLegend;
        info_rootObject.SetActive(isLegend);
        obj_button_back.SetActive(isLegend);
        obj_button.SetActive(isLegend);
        bg_rootObj.SetActive(isLegend);
        medal_rootObject.SetActive(isLegend);
 
        if (this.obj_rule != null)
        {
            this.obj_rule.SetActive(isLegend);
        }
    }
}
