/*
 * Drives the raid portal screen. It builds scrollable lists from RaidPortalData: quest level
 * buttons for event raids, boss buttons for normal raids. It uses iTween to move the NPC, banner,
 * buttons and lists between a start view, a boss list and a level list. When a level is confirmed,
 * the chosen quest and deck go to a server raid check, then to the shared room list or to a
 * friend-room create or join flow. Many steps continue in iTween or dialog callbacks named by
 * string, so renaming those private methods breaks the chain silently. Shared state includes
 * m_scene, m_IsAnimation, the selected quest and deck, and the preload flags that
 * OpenDoorAnimation waits on before entering a friend room.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The serialized GameObject fields are wired in the Inspector, and Awake, Start and Init
/// dereference several of them without null checks, so each must be assigned before this component
/// runs.
/// </summary>
public class RaidPortal : MonoBehaviour {
	/// <summary>
	/// Only START, BOSS_LIST and QUEST_LIST are stored in m_scene; OnBackButton reads it to decide
	/// whether Back returns to the boss list or to the start view.
	/// </summary>
	enum SceneState {
		START = 0,
		BOSS_LIST,
		QUEST_LIST,
		MAX,
	}
    //利用できない場合のMPをエラー扱い
    private const int ERROR_MP                          = -1;
    //イベントが終了していた場合のエラー扱い
    private const int ERROR_FINISHED_EVENT              = -100;
    //デッキコスボットがダメだった場合のエラー扱い
    private const int ERROR_DECK_COST                   = -300;

    //!< クリスタルの不足
    private const int ERROR_SHORTAGE_CRYSTAL = -1;

    //!< [一斉戦メッセージ] サーバー内で処理に失敗
    private const int ERROR_ON_NODE_SERVER = -14040101;

    //!< [一斉戦メッセージ] チームが存在しない
    private const int ERROR_NOT_EXIST_ROOM = -14040102;

    //!< [一斉戦メッセージ] 無効なパラメータ
    private const int ERROR_INVALID_PARAMETER = -14040103;

    //!< [一斉戦メッセージ] チームが満員
    private const int ERROR_FULL_TEAM_MEMBER = -14040104;

    //!< [一斉戦メッセージ] 招集開始のあと
    private const int ERROR_ALLREADY_STARTED = -14040107;

	// === Inspecter Field ===

    // スクロールリスト設定 =====================
    // 標準レベルボタンのファイル名のIndex
    private const int LEVEL_BUTTON_HEIGH = 92;
    //!< レベルボタンの表示位置
    private const float LEVEL_BUTTON_POS_X = 600f;
    //!< 左から移動するものの開始位置
    private const float SLIDE_IN_FROM_LEFT_START_POS_X = -600f;
    //!< 右から移動するものの開始位置
    private const float SLIDE_IN_FROM_RIGHT_START_POS_X = 400f;
    //!< アニメーション用のスクロールリスト表示位置
    private const float RAID_SCROLL_LIST_POS_X = 58f;
    //!< アニメーション用のスクロールリストカメラ表示位置
    private const float RAID_SCROLL_LIST_CAMERA_POS_X = -58f;

    //!< バナーイメージサイズ
    private const float BANNER_IMG_HEIGHT = 80f;
    // スクロールリスト設定 =====================

    //!< レベルボタンプレハブ
	[SerializeField]
	private GameObject raidLevel;
    //!< ボスを選択したときの背景
    [SerializeField]
    private GameObject raidLevelBG;

	//// For Scroller List [バージョン変更以前]
    //!< レベルボタンプレハブ
    [SerializeField]
	private GameObject raidLevelButton;
    //!< レベルボタンプレハブ（バージョン変更向け Basisと書いてるが、変更以前の基本デザインの意）
    [SerializeField]
	private GameObject raidLevelButtonBasis;

	//// For Scroller Boss [バージョン変更以前]
    //!< ボスのプレハブ
    [SerializeField]
	private GameObject raidBossButton;
    //!< ボスのプレハブ（バージョン変更向け）
    [SerializeField]
	private GameObject raidEvBossButton;

    //!< 一覧ページのリストアイテム
    [SerializeField]
    private GameObject m_raidQuestList;
    //!< バックグラウンドクラス
    [SerializeField]
    private RaidPortalBack m_portalBack;
	//!< 本を開くスタートボタン
	[SerializeField]
	private GameObject m_startButton;
    //!< フレンドレイドボタン
    [SerializeField]
    private GameObject m_StartWithFriendButton;
	//!< イベントルール・ランキングボタン
	[SerializeField]
	private GameObject m_ruleButton;
	//!< NPCチャラ
	[SerializeField]
	private GameObject m_chara;
    //!< NPCセリフのテキスト表示
    [SerializeField]
	private GameObject m_charaWordDialog;
    /// <summary>
    /// Open fills this with the data's NPC message, with every "@@" turned into a line break.
    /// </summary>
    [SerializeField]
    private SysFontText m_charaWordText;
    //!< 一覧ページからの戻るボタン
    [SerializeField]
	private GameObject m_questListPageBackButton;
    //!< 操作禁止用カバー
    [SerializeField]
	private GameObject m_cover;

    //!< レイドロゴ ※バージョン変更以前はタイトル部分に表示 現在はイベント向けに表示
    [SerializeField]
	private GameObject m_titleLogo;
    //!< ワールドに戻るボタン
    [SerializeField]
    private GameObject m_back2WorldButton;
    //!< イベント受付中の表示をするオブジェクト
    [SerializeField]
	private GameObject m_rankingFlag;
    //!< ユーザーダメージポイント表示領域
    [SerializeField]
	private exSpriteFont m_dmgPtText;
    //!< イベント受付中の残り時間 表示領域
    [SerializeField]
	private exSpriteFont m_timeText;
    //!< イベント時に使う文言
    [SerializeField]
	private exSpriteFont m_flagTitle;
    //!< 国際化のためにポイントの単位を追加
    [SerializeField]
	private exSpriteFont m_damagePtUnit;
    /// <summary>
    /// Shown only while the boss list is on screen and at least one event boss exists; SetupEvent
    /// hides it for event raids.
    /// </summary>
    [SerializeField]
    private GameObject m_normalEventBorder;
    /// <summary>
    /// The next-reward widgets from here down are filled by SetupEvent from totalData, or hidden in
    /// favour of m_rewardCompleteBG.
    /// </summary>
    [SerializeField]
	private GameObject m_nextRewardBG;
    [SerializeField]
	private GameObject m_nextRewardBGText;
    [SerializeField]
	private exSprite m_nextRewardObj;
    [SerializeField]
	private exSpriteFont m_nextRewardText;
    [SerializeField]
	private exSpriteFont m_nextRewardScore;
    [SerializeField]
	private GameObject m_rewardCompleteBG;
    //!< スクロールリスト
    [SerializeField]
	private RaidScrollList m_raidScrollList;
    /// <summary>
    /// Parent of the level buttons; the scroll list is re-initialised with this root whenever the
    /// level list becomes the visible one.
    /// </summary>
    [SerializeField]
    private GameObject   m_levelButtonListRoot;
    /// <summary>
    /// Parent of the boss buttons, handed to the scroll list when the boss list is the one on
    /// screen.
    /// </summary>
    [SerializeField]
    private GameObject   m_levelBossListRoot;
    //!< 上部のバナーイメージ
    [SerializeField]
	private GameObject   m_bgFrameTop;
    /// <summary>
    /// Toggled together with m_bgFrameTop by TalkUiActive.
    /// </summary>
    [SerializeField]
	private GameObject   m_bgFrameButtom;
    /// <summary>
    /// Banner quad whose local y scale ShowBannerImg animates between 0 and 80 while textures are
    /// swapped.
    /// </summary>
    [SerializeField]
    private GameObject m_QuestBannerTexture;
    /// <summary>
    /// Shown only while the default banner texture is in use; hidden as soon as a real banner
    /// texture is applied.
    /// </summary>
    [SerializeField]
    private GameObject   m_TopFrame;
    /// <summary>
    /// Texture put on the banner quad when no banner texture is available.
    /// </summary>
    [SerializeField]
	private Texture2D    m_DefaultAlphaTexture;
	// === Inspecter Field ===

	// === Member ===
    // スクロールビュー用
    private List<GameObject> m_levelButtons = new List<GameObject>();
    /// <summary>
    /// Filled only by SetupEvent, alongside m_levelButtons. OnStartButton walks it to refresh MP
    /// text; OnNormalBossButton rebuilds m_levelButtons but leaves this list alone.
    /// </summary>
    private List<RaidLevelButton> m_RaidLevelButtonList = new List<RaidLevelButton>();

    /// <summary>
    /// Boss button objects in normalQuestList order. SetActiveBossList reads this list,
    /// m_RaidBossButtonList and normalQuestList with the same index i, so all three must keep the
    /// same length and order.
    /// </summary>
    private List<GameObject> m_bossButtons = new List<GameObject>();
    /// <summary>
    /// Read by the slide-out branch of SetActiveBossList, where IsRendering decides each button's
    /// stagger delay.
    /// </summary>
    private List<RaidBossButtonBase> m_RaidBossButtonList = new List<RaidBossButtonBase>();

	//ExRuleのシステムデータとかの取得用
	private RaidPortalData m_raidPortalData = null;
	//選択したクエスト情報
	private QuestData      m_selectedQuestData = null;
	/// <summary>
	/// Set by OnNormalBossButton. SelectedQuestData reads its title in normal-defender mode, so a
	/// boss must already be chosen before a level opens there.
	/// </summary>
	private RaidPortalData.NormalQuestData m_selectedNormalQuest = null;
	//Levelで選択したデッキNo.(スクロールビュー用の情報）
	private int selectedDeckNo = 0;
    //!< イベントボスがいるか
    private bool m_hasEventBoss = false;

    /// <summary>
    /// Records which view is showing so OnBackButton knows where Back leads.
    /// </summary>
    private SceneState m_scene = SceneState.START;    
    /// <summary>
    /// Button that switches between event and normal raids. It is created lazily by SetupEvent or
    /// SetupNormal and stays null when no switch is offered.
    /// </summary>
    private GameObject m_changeButton = null;

    //!< 移動アニメーション中のフラグ
    private bool m_IsAnimation = false;

    //!< クリスタルの回復の計算クラス
	private Calculator  m_Calculator = null;

    //!< 参加の方法を選択させるダイアログ
    private RaidUI_CtrlFriendRoomDialog m_CtrlFriendRoomDialog = null;
	/// <summary>
	/// Set by the asset preload callback in the friend create and join flows; OpenDoorAnimation's
	/// friend branch loops until it is true and the fade-out has also finished.
	/// </summary>
	private bool        m_IsPreLoadFinished = false;
	/// <summary>
	/// Set when preload reports failure, which makes the waiting coroutine exit without changing
	/// scene.
	/// </summary>
	private bool        m_FailedLoad = false;

    //!< パスワード検索で失敗したときのアクション
    private System.Action<int> m_onFailed = null;
    private bool m_isPass = false;
	
    // Unity function.
	
	private void Awake() {
        // 初期位置調整
        m_rankingFlag.SetActive(false);
        // Puts the quest list at x 58 and its scroll camera at x -58, so the two offsets mirror
        // each other; y and z keep their prefab values.
        Vector3 ListPos = m_raidQuestList.transform.localPosition;
        ListPos.x = RAID_SCROLL_LIST_POS_X;
        m_raidQuestList.transform.localPosition = ListPos;
        ListPos = m_raidScrollList.GetScrollCameraPos();
        ListPos.x = RAID_SCROLL_LIST_CAMERA_POS_X;
        m_raidScrollList.SetScrollCameraPosition(ListPos);
	}
	
	private void Start () {
        // The level dialog, its backdrop and the input cover start hidden, and the preload flag is
        // cleared so a friend-room transition waits for a fresh load.
        raidLevel.SetActive(false);
        raidLevelBG.SetActive(false);
		m_cover.SetActive(false);
        m_IsPreLoadFinished = false;
	}

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Applies per-raid art: the NPC texture and the level dialog's explanation, then either the
    /// event title logo, or, in normal-defender mode, a hidden logo and ranking flag plus a rule
    /// button sprite chosen by atlas name.
    /// </summary>
    public void Init(Texture2D npcTexture, string explainText, Texture2D explainNpc, Texture2D titleLogo)
    {
		m_chara.renderer.material.mainTexture = npcTexture;
        raidLevel.GetComponent<RaidLevel>().Init(explainText, explainNpc);
        if(EL_Singleton<GameManager>.GetInstance().IsNormalDefender())
        {
            m_titleLogo.SetActive(false);
            m_rankingFlag.SetActive(false);
            exSprite rule= m_ruleButton.GetComponent<exSprite>();
            rule.SetSprite(rule.atlas, rule.atlas.GetIndexByName("btn_gd_rule2"));
        }
        else
        {
            m_titleLogo.renderer.material.mainTexture = titleLogo;
        }
    }


    /// <summary>
    /// True from a Back or boss press until the matching list slide-in finishes, or until a boss
    /// press is rejected for its version.
    /// </summary>
    public bool IsMoveStateAnim{
        get { return m_IsAnimation; }
    }

    // Custum Method.

    public void Open(RaidPortalData data , bool isTutorialMode , bool isEndTalk) {
        // Stored first because SetupEvent, SetupNormal and every later callback read
        // m_raidPortalData; raidType picks which list gets built.
        m_raidPortalData = data;

        if (m_raidPortalData.raidType == RaidPortalData.RAID_TYPE.EVENT)
        {
            SetupEvent();
        }
        else
        {
            SetupNormal(isTutorialMode, isEndTalk);
        }

		// The background model takes the data's bgID and the map texture held by RaidSceneManager.
		m_portalBack.InitModel(m_raidPortalData.bgID, EL_Singleton<RaidSceneManager>.GetInstance().GetMapTexture());

		// "@@" in the NPC message marks a line break, so "A@@B" shows A and B on two lines.
		m_charaWordText.Text = m_raidPortalData.npcMsg.Replace("@@" , "\n");

        // 先にラベルをアクティブにしないとアニメーションが使えず、所得時点でラベルガ存在しない
        SetActiveRuleButton(true);

        // In tutorial mode the world and start buttons are hidden, the NPC is parked at x 700 and
        // the speech bubble is flattened to zero height; ShowStartChara brings them back later.
        // Otherwise only the switch button slides in, if one exists.
        if (isTutorialMode)
        {
            m_back2WorldButton.SetActive(false);
            SetActiveStartButtons(false);
            m_chara.transform.localPosition = new Vector3(700, -95, 0);
            m_charaWordDialog.transform.localScale = new Vector3(1, 0, 1);
            m_rankingFlag.SetActive(false);
        }
        else {
            SetActiveChangeButton(true);
        }
    }

    /// <summary>
    /// Creates one level button per event quest at x 600, stacked 92 units apart from y -60 (i = 2
    /// gives y -244). SetActiveQuestList later slides them to x 0. The method then fills the
    /// ranking flag and the next-reward area and creates the switch-to-normal button.
    /// </summary>
    private void SetupEvent()
    {
        QuestData FirstQuestData = null;
        int questNum = m_raidPortalData.questList.Count;
        for (int i = 0; i < questNum; i++)
        {
			GameObject LevelBtn = null;
            // Quests with a raid submission use raidLevelButton and the rest use the basis prefab;
            // both prefabs must carry a RaidLevelButton component.
            if(m_raidPortalData.questList[i].isExistRaidSubmission){
                LevelBtn = GameObject.Instantiate(raidLevelButton) as GameObject;
            }else{
                LevelBtn = GameObject.Instantiate(raidLevelButtonBasis) as GameObject;
            }

            // スクロールビュー対応
            LevelBtn.transform.parent              = m_levelButtonListRoot.transform;
            LevelBtn.transform.localPosition       = new Vector3( LEVEL_BUTTON_POS_X,-60 - LEVEL_BUTTON_HEIGH * i, -50);
            LevelBtn.transform.localScale          = Vector3.one;
            LevelBtn.transform.localRotation       = Quaternion.identity;

			RaidLevelButton levelButton = LevelBtn.GetComponent<RaidLevelButton>();
			levelButton.SetData(m_raidPortalData.questList[i], true, this);
            m_RaidLevelButtonList.Add(levelButton);

            m_levelButtons.Add(LevelBtn);

            if(FirstQuestData==null)
            {
                FirstQuestData = m_raidPortalData.questList[i];
            }
        }

        m_flagTitle.text = GameString.GetString("RAID_PORTAL_FLAG_TEXT");
        m_damagePtUnit.text = GameString.GetString("SYS_RANK_POINT_UNIT");
        m_dmgPtText.text = m_raidPortalData.point.ToString();
        m_timeText.text = m_raidPortalData.eventLimit;
        m_rankingFlag.SetActive(true);
        m_normalEventBorder.SetActive(false);
        // Stays true, which hides the next-reward widgets and shows the complete background,
        // unless totalData exists and yields a non-empty icon sprite name.
        bool rewardObjEnable = true;
        if(m_raidPortalData.totalData != null)
        {
            m_nextRewardText.text = m_raidPortalData.totalData.rewardText;
            // Shows the points still missing, for example nextPoint 5000 with point 3200 displays
            // 1800.
            m_nextRewardScore.text = (m_raidPortalData.totalData.nextPoint-m_raidPortalData.point).ToString();
            string IconSprite = Utils.GetRewardIconSpriteName(m_raidPortalData.totalData.rewardType);
            if (!string.IsNullOrEmpty(IconSprite))
            {
                rewardObjEnable = false;
                m_nextRewardObj.SetSprite(m_nextRewardObj.atlas, m_nextRewardObj.atlas.GetIndexByName(IconSprite));
                m_rewardCompleteBG.SetActive(false);
            }
        }
        if (rewardObjEnable)
        {
            m_nextRewardBGText.SetActive(false);
            m_nextRewardObj.gameObject.SetActive(false);
            m_nextRewardText.gameObject.SetActive(false);
            m_nextRewardScore.gameObject.SetActive(false);
            m_rewardCompleteBG.SetActive(true);
        }

        // The null check builds this button only once across repeated Open calls. It starts at x
        // 550, and SetActiveChangeButton slides it to x 165.
        if (m_changeButton == null) {
            m_changeButton = GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidToNormalBtn")) as GameObject;
            m_changeButton.transform.parent = this.transform;
            m_changeButton.transform.localPosition = new Vector3(550, -80, -10);
            m_changeButton.transform.localScale = Vector3.one;
            m_changeButton.GetComponent<CommonButton>().Initialize(this.OnPressedChange);
        }
    }

    /// <summary>
    /// Builds one boss button per normalQuestList entry on the same 92-unit stack that SetupEvent
    /// uses. It then sets the banner, points the scroll list at the boss root and, when events are
    /// enabled, creates the switch-to-event button.
    /// </summary>
    void SetupNormal(bool isTutorialMode, bool isEndTalk)
    {
        RaidSceneManager sceneMan = EL_Singleton<RaidSceneManager>.GetInstance();

        m_RaidBossButtonList.Clear();
        // スクロールリスト対応
		
		// ノーマルボスのミッションをリストアップする
        m_rankingFlag.SetActive(false);
        m_hasEventBoss = false;
        for (int i = 0; i < m_raidPortalData.normalQuestList.Count; ++i)
		{
			var bossData = m_raidPortalData.normalQuestList[i];
			GameObject bossButton = null;
			// Normal bosses get a title, subtext and texture; any other type uses the event-boss
			// prefab with a texture only. Both report presses to OnNormalBossButton with the index
			// given to Initialize.
			if(bossData.bossType == RaidPortalData.NormalQuestData.TYPE_NORMAL_BOSS)
			{
				bossButton = GameObject.Instantiate(raidBossButton) as GameObject;
				RaidBossButton boss = bossButton.GetComponent<RaidBossButton>();
				boss.Initialize(i);
                boss.SetData(bossData.title, bossData.subText, sceneMan.GetNormalQuestTexture(i), OnNormalBossButton, OnNormalBossButton);
                m_RaidBossButtonList.Add(boss);
            }
			else
			{
                bossButton = GameObject.Instantiate(raidEvBossButton) as GameObject;
                RaidBossButtonBase evBoss = bossButton.GetComponent<RaidBossButtonBase>();
                evBoss.Initialize(i);
                evBoss.SetData(sceneMan.GetNormalQuestTexture(i), OnNormalBossButton);
                m_RaidBossButtonList.Add(evBoss);
			}

            bossButton.transform.parent = m_levelBossListRoot.transform;
            bossButton.transform.localPosition = new Vector3(LEVEL_BUTTON_POS_X, -60 - LEVEL_BUTTON_HEIGH * i, -50);
			bossButton.transform.localScale = Vector3.one;
			// Event bosses sit 10 units higher and set m_hasEventBoss, which later shows
			// m_normalEventBorder while the boss list is visible.
			if(bossData.bossType == RaidPortalData.NormalQuestData.TYPE_EVENT_BOSS)
			{
				bossButton.transform.localPosition += Vector3.up * 10;
                m_hasEventBoss = true;
			}
            m_bossButtons.Add(bossButton);
        }

        SetTopBannerImg();

        if (m_raidScrollList != null) {
            m_raidScrollList.Initialize(m_bossButtons.Count, m_levelBossListRoot);
        }

        // During a tutorial the switch button is only built once the talk has ended (isEndTalk),
        // and it is never built twice.
        if (m_raidPortalData.isEventEnable && m_changeButton == null)
        {
            if (!isTutorialMode || isEndTalk)
            {
                m_changeButton = GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidToEventBtn")) as GameObject;
                m_changeButton.transform.parent = this.transform;
                m_changeButton.transform.localPosition = new Vector3(550, -80, -10);
                m_changeButton.transform.localScale = Vector3.one;
                m_changeButton.GetComponent<RaidToEventButton>().SetData(sceneMan.GetPortalTexture()[2]);
                m_changeButton.GetComponent<CommonButton>().Initialize(this.OnPressedChange);
            }
        }
    }

    //バナーイメージの切り替え
    private void SetTopBannerImg()
    {
        //バナーいま出ていない
        SetQuestDefaultBannerImg();
        // Resets to the default first, then applies the first non-null texture; a null or empty
        // array, or one holding only nulls, keeps the default.
        Texture2D[] _texArr = EL_Singleton<RaidSceneManager>.GetInstance().GetNormalQuestBannerTexture();
        if( _texArr != null && 0 < _texArr.Length ){
           foreach(Texture2D _tex in _texArr){
                if(_tex == null){
                    continue;
                }
                SetQuestBannerImg( _tex );
                break;
            }
        }
    }

    //デフォルトのバナーイメージを表示
    private void SetQuestDefaultBannerImg()
    {
        SetQuestBannerImg( null );
    }

    //バナーイメージの表示切り替え
    private void ShowBannerImg( bool _visiable , System.Action _callback )
    {
        // A null callback is replaced with a no-op so onCompleteShowBannerImg can always invoke
        // it.
        if( _callback == null ){
            _callback = () => { };
        }

        // Showing grows the banner's y scale to 80 over 0.2 s after a 0.3 s delay; hiding shrinks
        // it to 0 in 0.1 s. Both end in onCompleteShowBannerImg with the callback, which lets
        // callers swap the texture while the banner is collapsed.
        if( _visiable ){
            iTween.ScaleTo( m_QuestBannerTexture
                            ,iTween.Hash( "y"       ,BANNER_IMG_HEIGHT
                                         ,"time"    ,0.2f
                                         ,"islocal" ,true
                                         ,"delay"   ,0.3f
                                         ,"easetype" ,iTween.EaseType.easeInOutQuad
                                         ,"oncompletetarget"    , this.gameObject
                                         ,"oncomplete"          ,"onCompleteShowBannerImg"
                                         ,"oncompleteparams"    ,_callback
                                        ) );
        }else{
            iTween.ScaleTo( m_QuestBannerTexture
                            ,iTween.Hash( "y"       ,0f
                                         ,"time"    ,0.1f
                                         ,"easetype" ,iTween.EaseType.easeInOutQuad
                                         ,"oncompletetarget"    , this.gameObject
                                         ,"oncomplete"          ,"onCompleteShowBannerImg"
                                         ,"oncompleteparams"    ,_callback
                                        ) );
        }
    }
    //offがアニメーション後
    void onCompleteShowBannerImg( System.Action _callback )
    {
        // Receives the callback through iTween's oncompleteparams and runs it once the scale tween
        // ends.
        _callback();
    }

    void SetQuestBannerImg( Texture2D _tex )
    {
        // Unity's implicit bool treats a null or destroyed texture as false, which selects the
        // transparent default and shows the top frame in place of a banner image.
        if( ! _tex ){
            m_QuestBannerTexture.renderer.material.mainTexture = m_DefaultAlphaTexture;
            m_TopFrame.SetActive( true );
            return;
        }
        m_TopFrame.SetActive( false );
        m_QuestBannerTexture.renderer.material.mainTexture = _tex;
    }

    // チャラの画面中央位置への移動・スタートボタン表示
    public void ShowStartChara(bool isFinishedTutorial){

        // Re-enables both start buttons, shows the ranking flag outside normal-defender mode,
        // slides the NPC to (0, -73), regrows the speech bubble and brings the world and switch
        // buttons back in.
        SetActiveStartButtons(true);
        
        // RankingFlagの表示（TutorialはResult後に表示、通常はすぐに
        if (!EL_Singleton<GameManager>.GetInstance().IsNormalDefender())
        {
            m_rankingFlag.SetActive(true);
        }

        // NPCを所定の場所までもってくる
        iTween.MoveTo(m_chara, iTween.Hash("x", 0f ,
                                           "y", -73f ,
                                           "islocal", true,
                                           "time", 0.2f, 
										   "easetype", iTween.EaseType.easeOutQuad));

        // Charaのセリフウィンドウを表示
        iTween.ScaleTo(m_charaWordDialog, iTween.Hash("y", 1f ,
                                                     "time", 0.2f));

        // 戻るが戻る
        iTween.MoveTo(m_back2WorldButton, iTween.Hash("x", -180f,
                                                      "islocal", true,
                                                      "time", 0.2f,
                                                      "easetype", iTween.EaseType.easeOutQuad));
        // Besides showing the world button, this starts a second MoveTo to the same x -180, with a
        // 0.2 s delay.
        SetActiveBack2WorldButton(true);
        SetActiveChangeButton(true);
    }

    // チャラの画面外位置への移動
    public void HideStartChara() {
        // Reverses ShowStartChara for the tutorial: the buttons leave, the NPC moves to (800,
        // -120) and the bubble collapses, while the rule and switch buttons keep their state.
        SetActiveStartButtons(false);
        SetActiveBack2WorldButton(false);

        // NPCを所定の場所までもっていく
        iTween.MoveTo(m_chara, iTween.Hash("x", 800f,
                                           "y", -120f,
                                           "islocal", true,
                                           "time", 0.2f, 
		                                    "easetype", iTween.EaseType.easeOutQuad));

        // Charaのセリフウィンドウを表示
        iTween.ScaleTo(m_charaWordDialog, iTween.Hash("y", 0f,
                                                     "time", 0.2f));
    }

    // 説明ボタン
    private void SetActiveRuleButton(bool active) {
        // Activating shows the button at once and slides it to x 200. Deactivating slides it to x
        // 366 and only hides it in OnCloseRuleButtonFinish, so activeSelf stays true until that
        // tween ends.
        if (active) {
            m_ruleButton.SetActive(active);
            iTween.MoveTo(m_ruleButton, iTween.Hash("x", 200f, 
		                                            "islocal", true,
		                                            "time", 0.2f,
                                                    "easetype", iTween.EaseType.easeOutQuad));	
        } else {
            iTween.MoveTo(m_ruleButton, 
			              iTween.Hash("x", 366f, 
		                              "islocal", true,
		                              "time", 0.2f,
		                              "easetype", iTween.EaseType.easeOutQuad, 
		                              "oncomplete", "OnCloseRuleButtonFinish", "oncompletetarget", this.gameObject));
        }
    }

    private void OnCloseRuleButtonFinish() {
        m_ruleButton.SetActive(false);
    }

    // 戻るボタン
    private void SetActiveBackButton(bool active) {
        // Same show-then-slide and slide-then-hide pattern as the rule button, moving between x
        // -180 and -600 with a 0.2 s delay on the way in.
        if (active) {
            m_questListPageBackButton.SetActive(active);
            iTween.MoveTo(m_questListPageBackButton, iTween.Hash("x", -180f, 
		                                               "islocal", true,
		                                               "time", 0.2f,
		                                               "delay", 0.2f,
                                                       "easetype", iTween.EaseType.easeOutQuad));	
        } else {
            iTween.MoveTo(m_questListPageBackButton, 
			              iTween.Hash("x", SLIDE_IN_FROM_LEFT_START_POS_X, 
		                              "islocal", true,
		                              "time", 0.2f,
		                              "easetype", iTween.EaseType.easeOutQuad, 
		                              "oncomplete", "OnCloseQuestListPageBackButtonFinish", "oncompletetarget", this.gameObject));
        }
    }

    private void OnCloseQuestListPageBackButtonFinish() {
        m_questListPageBackButton.SetActive(false);
    }

    // 戻るボタン
    private void SetActiveBack2WorldButton(bool active) {
        // The world button follows the same pattern and positions, and its hide also waits for its
        // own completion callback.
        if (active) {
            m_back2WorldButton.SetActive(active);
            iTween.MoveTo(m_back2WorldButton, iTween.Hash("x", -180f,
                                                          "islocal", true,
                                                          "time", 0.2f,
                                                          "delay", 0.2f,
                                                          "easetype", iTween.EaseType.easeOutQuad));
        } else {
            iTween.MoveTo(m_back2WorldButton,
                          iTween.Hash("x", SLIDE_IN_FROM_LEFT_START_POS_X,
                                      "islocal", true,
                                      "time", 0.2f,
                                      "easetype", iTween.EaseType.easeOutQuad,
                                      "oncomplete", "OnCloseQuestListPageBack2WorldButtonFinish", "oncompletetarget", this.gameObject));
        }
    }

    private void OnCloseQuestListPageBack2WorldButtonFinish() {
        m_back2WorldButton.SetActive(false);
    }

    // 待機ボタン
    public void SetDisabledStartFriendButton() 
    {
        // Removing the collider stops taps on the friend start button and the grey tint marks it
        // disabled; SetEnabledStartFriendButton undoes both.
        m_StartWithFriendButton.GetComponent<BoxCollider>().enabled = false;
        m_StartWithFriendButton.GetComponent<exSprite>().color = Color.gray;
    }
    public void SetEnabledStartFriendButton() 
    {
        m_StartWithFriendButton.GetComponent<BoxCollider>().enabled = true;
        m_StartWithFriendButton.GetComponent<exSprite>().color = Color.white;
    }

    // クエストリスト
    private void SetActiveSelectList(bool _isActive) {
        // Opening activates the list at zero height and grows it to full height, after which
        // OnCompleteOpenQuestListBG points the scroll list at the right root. The NPC first moves
        // to (700, -120), then OnCompleteCharaMoveOut(true) parks it beside the list, and the
        // bubble collapses.
        if (_isActive) {
            m_raidQuestList.SetActive(true);
            m_raidQuestList.transform.localScale = new Vector3(1f, 0f, 1f);
            iTween.ScaleTo(m_raidQuestList, iTween.Hash("y", 1f ,
                                                        "time", 0.2f ,
                                                        "delay", 0.1f ,
                                                        "easetype", iTween.EaseType.easeInOutQuad,
                                                        "oncomplete", "OnCompleteOpenQuestListBG", "oncompletetarget", this.gameObject));

            // チャラの移動
            iTween.MoveTo(m_chara, iTween.Hash("x", 700f, 
                                               "y", -120f, 
                                               "islocal", true,
                                               "time", 0.2f, 
                                               "easetype", iTween.EaseType.easeOutQuad, 
                                               "oncomplete", "OnCompleteCharaMoveOut", 
                                               "oncompleteparams", _isActive, 
                                               "oncompletetarget", this.gameObject));

            // Charaのセリフウィンドウを表示
            iTween.ScaleTo(m_charaWordDialog, iTween.Hash("y", 0f,
                                                         "time", 0.2f));
        } else {
            // Closing shrinks the list, and OnCloseQuestListFinish then hides it and restores the
            // start buttons. The NPC returns through OnCompleteCharaMoveOut(false), and the bubble
            // regrows after a 0.4 s delay so it appears after the list has gone.
            m_raidQuestList.transform.localScale = new Vector3(1f, 1f, 1f);
            iTween.ScaleTo(m_raidQuestList, iTween.Hash("y", 0f ,
                                                        "time", 0.2f ,
                                                        "easetype", iTween.EaseType.easeInOutQuad,
                                                        "oncomplete", "OnCloseQuestListFinish" ,
                                                        "oncompletetarget", this.gameObject));

            // チャラの移動
            iTween.MoveTo(m_chara, iTween.Hash("x", 700f,
                                               "y", -95f ,
                                               "islocal", true,
                                               "time", 0.2f,
                                               "easetype", iTween.EaseType.easeOutQuad,
                                               "oncomplete", "OnCompleteCharaMoveOut",
                                               "oncompleteparams", _isActive,
                                               "oncompletetarget", this.gameObject));

            // Charaのセリフウィンドウを表示
            iTween.ScaleTo(m_charaWordDialog, iTween.Hash("y", 1f ,
                                                          "time", 0.2f ,
                                                          "delay", 0.4f));
        }
    }

    private void OnCompleteOpenQuestListBG(){
        // クエストリストのスクロールリスト対応

        RaidPortalData.RAID_TYPE type = m_raidPortalData.raidType;
        // A raid type other than EVENT or NORMAL leaves a count of 0 and a null root for
        // Initialize.
        int buttonNum = 0;
        GameObject root = null;
        if ( type == RaidPortalData.RAID_TYPE.EVENT) {
            buttonNum = m_levelButtons.Count;
            root = m_levelButtonListRoot;

        }else if( type == RaidPortalData.RAID_TYPE.NORMAL ){
            buttonNum = m_bossButtons.Count;
            root = m_levelBossListRoot;
        }

        if(m_raidScrollList != null) {
            m_raidScrollList.Initialize(buttonNum, root);
        }
    }


    // Boss List
    private void SetActiveBossList( bool _isActive ) {
        int BossNum = m_bossButtons.Count;

        // Sliding in snaps each button to x 600 and moves it to x 0, or x 20 for an event boss,
        // with a delay of 0.1·i + 0.3 s; the third button (i = 2) starts at 0.5 s. Only the last
        // button's tween calls OnCompleteSlideInBossList, which releases m_IsAnimation.
        if(_isActive) {
            for( int i=0; i<BossNum; i++) {
                float xpos = 0;

                Vector3 calPos = m_bossButtons[i].transform.localPosition;
                calPos.x = LEVEL_BUTTON_POS_X;
                m_bossButtons[i].transform.localPosition = calPos;

                if(m_raidPortalData.normalQuestList[i].bossType == RaidPortalData.NormalQuestData.TYPE_EVENT_BOSS)
                {
                    xpos = 20;
                }
                
                // Running tweens on the button are stopped first so a half-finished slide cannot
                // compete with the new one when the list is toggled quickly.
                iTween.Stop(m_bossButtons[i], false);
                iTween.MoveTo(m_bossButtons[i], iTween.Hash("x", xpos,
                                                            "islocal", true,
                                                            "time", 0.2f,
                                                            "delay", ((float)i) * 0.1f + 0.3f,
                                                            "oncomplete", (i==BossNum-1)?"OnCompleteSlideInBossList":"dummy",
                                                            "oncompletetarget", this.gameObject,
                                                            "easetype", iTween.EaseType.easeOutQuad));
            }
        	if(m_hasEventBoss)
			{
                m_normalEventBorder.SetActive(true);
            }
            // The banner collapses, switches back to the default or first texture, then grows
            // again.
            ShowBannerImg( false , ()=>
                                    {
                                        SetTopBannerImg();
                                        ShowBannerImg(true,null);
                                    });

        }else{

            // Sliding out sends buttons whose IsRendering is false with no delay, while rendering
            // ones are staggered by 0.1 s in their own order; IsRendering true, false, true gives
            // delays 0, 0 and 0.1.
            int cnt = 0;
            for( int i=0; i<BossNum; i++) {
                bool mission = m_RaidBossButtonList[i].IsRendering;
                
                iTween.Stop(m_bossButtons[i], false);
                iTween.MoveTo(m_bossButtons[i], iTween.Hash("x", LEVEL_BUTTON_POS_X,
                                                            "islocal", true,
                                                            "time", 0.2f,
                                                            "delay", (mission==false)?0:((float)cnt) * 0.1f,
                                                            "easetype", iTween.EaseType.easeOutQuad,
                                                            "oncomplete", (i == BossNum - 1) ? "OnCompleteSlideOutBossList" : "dummy",
                                                            "oncompletetarget", this.gameObject));
                if(mission)
                {
                    cnt += 1;
                }
            }
        	if (m_hasEventBoss)
			{
                m_normalEventBorder.SetActive(false);
            }

        }
    }

	/// <summary>
	/// Once the boss list has left, the scroll list is re-initialised on the level-button root so
	/// the level list scrolls.
	/// </summary>
	private void OnCompleteSlideOutBossList()
	{
        // レイド一覧のスクロールリスト対応
        if(m_raidScrollList != null) {
            m_raidScrollList.Initialize(m_levelButtons.Count, m_levelButtonListRoot);
        }
	}

	/// <summary>
	/// Together with OnCompleteSlideInQuestList, this is where a successful Back or boss press
	/// releases the animation lock.
	/// </summary>
	private void OnCompleteSlideInBossList()
	{
		m_IsAnimation = false;
	}

    // スクロールビュー用設定関数
    private void SetActiveQuestList(bool active , float _delay ) {
        int questNum = m_levelButtons.Count;
        
        // Sliding in starts every level button at x 400 and moves it to x 0 with a delay of 0.1·i
        // + _delay; with _delay 0.3 the fourth button (i = 3) starts at 0.6 s. The last button
        // triggers OnCompleteSlideInQuestList, and the banner reappears after _delay.
        if (active) {
            for( int i=0; i<questNum; i++) {
                Vector3 calPos = m_levelButtons[i].transform.localPosition;
                calPos.x = SLIDE_IN_FROM_RIGHT_START_POS_X;
                m_levelButtons[i].transform.localPosition = calPos;

                iTween.Stop(m_levelButtons[i], false);
                iTween.MoveTo(m_levelButtons[i], iTween.Hash("x", 0f,
                                                            "islocal", true,
                                                            "time", 0.2f,
                                                            "delay", ((float)i) * 0.1f + _delay ,
                                                            "oncomplete", (i==questNum-1)?"OnCompleteSlideInQuestList":"dummy",
                                                            "oncompletetarget", this.gameObject,
                                                            "easetype", iTween.EaseType.easeOutQuad));	
            }

            StartCoroutine( DelayShowBanner( _delay ) );

        } else {
            // Sliding out staggers the buttons back to x 400 by 0.1·i, and the last one triggers
            // OnCompleteSlideOutQuestList.
            for(int i=0; i<questNum; i++) {
                iTween.Stop(m_levelButtons[i], false);
                iTween.MoveTo(m_levelButtons[i], iTween.Hash("x", SLIDE_IN_FROM_RIGHT_START_POS_X,
                                                            "islocal", true,
                                                            "time", 0.2f,
                                                            "delay", ((float)i) * 0.1f,
                                                            "oncomplete", (i==questNum-1)?"OnCompleteSlideOutQuestList":"dummy",
                                                            "oncompletetarget", this.gameObject,
                                                            "easetype", iTween.EaseType.easeOutQuad));	

            }
        }
    }

    /// <summary>
    /// Points the scroll list back at the boss buttons once the level list has left.
    /// </summary>
    private void OnCompleteSlideOutQuestList()
    {
        // レイド一覧のスクロールリスト対応
        if(m_raidScrollList != null) {
            m_raidScrollList.Initialize(m_bossButtons.Count , m_levelBossListRoot);
        }
    }

    /// <summary>
    /// Adds frame times until at least delay seconds have passed; with a delay of 0 the loop is
    /// skipped and the banner shows during the StartCoroutine call itself.
    /// </summary>
    IEnumerator DelayShowBanner( float delay )
    {
        for( float t=0;t<delay;t += Time.deltaTime){
            yield return null;
        }
        ShowBannerImg(true , null );
    }

    /// <summary>
    /// Releases the lock set by OnBackButton or OnNormalBossButton once the level list is in place.
    /// </summary>
    private void OnCompleteSlideInQuestList()
    {
        m_IsAnimation = false;
    }

    /// <summary>
    /// Does nothing when no switch button exists; otherwise slides it to x 165 to show it, or back
    /// to x 550, where it was created.
    /// </summary>
    private void SetActiveChangeButton(bool _isActive) {
        if (m_changeButton == null)
        {
            return;
        }

        if (_isActive) {
            iTween.MoveTo(m_changeButton, iTween.Hash("x", 165f, 
		                                            "islocal", true,
		                                            "time", 0.2f,
		                                            "delay", 0.1f,
                                                    "easetype", iTween.EaseType.easeOutQuad));	
        }
        else {
            iTween.MoveTo(m_changeButton, iTween.Hash("x", 550f,
		                                            "islocal", true,
		                                            "time", 0.2f,
		                                            "delay", 0.1f,
		                                            "easetype", iTween.EaseType.easeOutQuad));

        }
    }

    /// <summary>
    /// Called by name with the flag that SetActiveSelectList passed in. True parks the NPC at (150,
    /// -140) shifted by npcOffsetX and npcOffsetY, so an offset of (20, 10) gives (170, -130);
    /// false returns it to (0, -95).
    /// </summary>
    private void OnCompleteCharaMoveOut(bool active) {
        if (active) {
            iTween.MoveTo(m_chara, iTween.Hash("x", 150f + m_raidPortalData.npcOffsetX , 
		                                       "y", -140f + m_raidPortalData.npcOffsetY , 
		                                       "islocal", true,
		                                       "time", 0.2f, 
		                                       "delay", 0.1f, 
                                               "easetype", iTween.EaseType.easeOutQuad));
        } 
        else {
            iTween.MoveTo(m_chara, iTween.Hash("x", 0f ,
                                               "y", -95f ,
                                               "islocal", true,
                                               "time", 0.2f,
                                               "delay", 0.1f,
                                               "easetype", iTween.EaseType.easeOutQuad));
        }
     }

     private void OnCloseQuestListFinish()
     {
         m_raidQuestList.SetActive(false);
        SetActiveStartButtons(true);
     }

    // レベルを開始するか返答
    private void OnFinishLevel(bool pressedYes) {
        
        // 選択完了した場合は、次の処理へ
        if (pressedYes) {
            // カードMaxチェック
            PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
            // Holding more cards than the limit stops the raid here and shows the card-limit
            // dialog, and no server request is made.
            if (status.UserNowCard > status.UserMaxCard) {
                DispErrorDialog_CardLimit();
            }
            else {
                // 選択したクエストデータ退避
                EL_Singleton<RaidSceneManager>.GetInstance().setSelectedQuestData(m_selectedQuestData);

                // Level画面で選択したデッキ
                selectedDeckNo = raidLevel.GetComponent<RaidLevel>().getDeckNo();

                // Sceneで使わせるデッキ
                EL_Singleton<RaidSceneManager>.GetInstance().setDeckNo(selectedDeckNo);
                
                // デッキ切り替えが発生するかチェック
                bool IsSwitchingDeck = false;
                // This flag tells the checker whether the chosen deck differs from the main deck;
                // OnRequestRaidChecker repeats the same comparison when it retries.
                if (EL_Singleton<GameManager>.GetInstance().GetMainDeckNo() != selectedDeckNo) {
                    IsSwitchingDeck = true;
                }

                // ステージチェック以降をする
                NetworkRequestManager.GetInstance().RequestRaidChecker(
                        this.OnRequestRaidChecker,
                        m_selectedQuestData.id,
                        m_selectedQuestData.raidDif,
                        selectedDeckNo,
                        IsSwitchingDeck
                    );
            }
        }

        // 閉じる
        raidLevel.SetActive(false);
        // With the line above, this closes the level dialog in every case: confirmed, declined or
        // stopped by the card limit.
        raidLevelBG.SetActive(false);
    }


    /// <summary>
    /// Result 1 leaves for the card screen. Any other result restores the portal: cover off, scroll
    /// camera enabled and moved forward in depth, level backdrop hidden. The dialog prefab is
    /// instantiated before the DialogManager singleton is fetched and configured, the same order
    /// every dialog here uses.
    /// </summary>
    private void DispErrorDialog_CardLimit() {
        GameObject prefab = (GameObject)Resources.Load("Prefabs/System/Dialog");
        GameObject.Instantiate(prefab);
        DialogManager instance = EL_Singleton<DialogManager>.GetInstance();
        GameManager gameMan = EL_Singleton<GameManager>.GetInstance();
        instance.SetDialogInfo(DialogManager.ButtonType.TWO, null, GameString.GetString("STAGE_ERROR_CARD_NUM"));
        instance.SetAutoDestroy(true);
        instance.SetOnCloseCompleteDelegate((int result) => {
            switch (result) {
                case 1: {
                    gameMan.ChangeScene(GameManager.SceneState.CARD_MAIN);
                    return;
                }
                default: {
                    m_cover.SetActive(false);

                    // スクロールビュー対応
                    EnableScrollCamera(true);
                    AdjustScrollCameraDepthForDisplaying(true);

                    raidLevelBG.SetActive(false);
                    return;
                }
            }
                     });
	}

    /// <summary>
    /// Starts the door transition with no room-list data; the friend create and join flows call it
    /// and OpenDoorAnimation then waits on their preload flags.
    /// </summary>
    public void MoveToFriendRoom(RaidSceneManager.SCENE _scene) 
    {
		StartCoroutine(OpenDoorAnimation(null,_scene));
    }

	private void OnRaidRoomList(int result, RaidRoomListData raidRoomListData)
	{
		// On error the cover lifts and Retry re-requests the same quest's shared room list, with 0
		// and an empty passcode as in OnCheckSucceeded; any other answer does nothing more.
		if (result < 0) 
        {
            m_cover.SetActive(false);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ButtonType.TWO, result,
					(_result) => {
						if (_result == DialogManager.PUSH_BUTTON_RETRY) {
							NetworkRequestManager.GetInstance().RequestRaidGetRoomList(
									this.OnRaidRoomList,
									m_selectedQuestData.id,
                                    m_selectedQuestData.raidDif,
									0, string.Empty
									);
						}
					});
			return;
		}

        // On success the cover lifts and the door transition heads to the room list with the
        // received data.
        setActiveCover(false);
        StartCoroutine(OpenDoorAnimation(raidRoomListData, RaidSceneManager.SCENE.ROOM_LIST));
    }

    /// <summary>
    /// Slides the logo, NPC, back button and quest list away and opens the door. After 0.1 s it
    /// plays two sounds, and after 0.6 s more it stores the room-list data, which is null in the
    /// tutorial and friend flows.
    /// </summary>
    IEnumerator OpenDoorAnimation(RaidRoomListData raidRoomListData, RaidSceneManager.SCENE _scene = RaidSceneManager.SCENE.ROOM_LIST)
    {
        // myId表示部分おいだす for Android不具合回避
        if(!EL_Singleton<GameManager>.GetInstance().IsNormalDefender())
        {
             iTween.MoveTo(m_titleLogo, iTween.Hash(  "x", 700
                                        ,"time", 0.2f
										,"easeType",iTween.EaseType.easeOutQuad ));
        }

        // チャラを退場させる
        iTween.MoveTo(m_chara, iTween.Hash( "x", 700
                                        ,"time", 0.2f
										,"easeType",iTween.EaseType.easeOutQuad ));

        // 戻るボタンを退場させる
        iTween.MoveTo(m_questListPageBackButton, iTween.Hash( "x", SLIDE_IN_FROM_LEFT_START_POS_X
                                        ,"time", 0.2f
										,"easeType",iTween.EaseType.easeOutQuad ));

        // クエスト一覧を退場させる
        iTween.MoveTo(m_raidQuestList, iTween.Hash( "x", -700
                                        ,"time", 0.2f
										,"easeType",iTween.EaseType.easeOutQuad ));

        // ドアを開く
        m_portalBack.OpenDoorAnimation();

        yield return new WaitForSeconds(0.1f);

        // SE
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Firework);

        yield return new WaitForSeconds(0.6f);

        EL_Singleton<RaidSceneManager>.GetInstance().setRaidRoomListData(raidRoomListData);
        //シーン遷移

        if (EL_Singleton<RaidSceneManager>.I.PlayWithFriend()) {
            // Friend mode fades out and waits until both the preload and the fade have finished;
            // if preload reports failure the coroutine ends and no scene change happens. Other
            // modes change scene at once.
            bool isFinishFadeOut = false;
            EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(() => { isFinishFadeOut = true; } );
            while (m_IsPreLoadFinished != true || isFinishFadeOut != true) {
                if (m_FailedLoad == true) {
                    yield break;
                }
                yield return null;
            }
            EL_Singleton<RaidSceneManager>.GetInstance().ChangeScene(_scene, true);
        }
        else {
            EL_Singleton<RaidSceneManager>.GetInstance().ChangeScene(_scene);
        }
    }

    /// <summary>
    /// Opens the notification panel on the rule page addressed by AbstractNetworkAction.HOST
    /// followed by the data's ruleUrl.
    /// </summary>
    private void OnPressedEventRules(EX2D_Button button) {
		// 通知パネルに飛ぶ
		GameObject.Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + m_raidPortalData.ruleUrl , GameString.GetString("PVN_EV_RULE"));
    }

    /// <summary>
    /// Disables the rule button and both start buttons before asking RaidSceneManager to load
    /// ranking data, so no other action starts meanwhile; nothing in this class turns them back on.
    /// </summary>
    private void OnPressedEventRanking(EX2D_Button button) {
        m_ruleButton.GetComponent<EX2D_Button>().ButtonEnable = false;
        m_startButton.GetComponent<EX2D_Button>().ButtonEnable = false;
        m_StartWithFriendButton.GetComponent<EX2D_Button>().ButtonEnable = false;
        EL_Singleton<RaidSceneManager>.GetInstance().loadRankingData(1,null);
    }

    /// <summary>
    /// A null argument falls back to GameManager's current quest. The header is the chosen boss's
    /// title in normal-defender mode and the event title otherwise. In a tutorial the level dialog
    /// opens only after tutorial step 2 has been shown.
    /// </summary>
    public void SelectedQuestData(QuestData data , bool isEvent) {
		m_selectedQuestData  = data;

		// エラー対策
		if (m_selectedQuestData == null) {
			// クエストの情報を取得(Inspectorから)
			m_selectedQuestData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
		}

        // Raid序文
        string titleText = "";
        if(EL_Singleton<GameManager>.GetInstance().IsNormalDefender())
        {
            titleText = m_selectedNormalQuest.title;
        }else
        {
            titleText = m_raidPortalData.eventTitle;
        }

        if (EL_Singleton<RaidSceneManager>.GetInstance().IsPlayingTutorial()) {
            EL_Singleton<RaidSceneManager>.GetInstance().HideFinger();
            EL_Singleton<RaidSceneManager>.GetInstance().ShowNextTutorial(2, () => {
                raidLevel.SetActive(true);
                raidLevelBG.SetActive(true);
                raidLevel.GetComponent<RaidLevel>().Open(OnFinishLevel, isEvent, data, titleText , this);
            });
        }
        else {
            raidLevel.SetActive(true);
            raidLevelBG.SetActive(true);
            raidLevel.GetComponent<RaidLevel>().Open(OnFinishLevel, isEvent, data, titleText , this);
        }
	}


    //-----------------------
    // サーバーIF応答                     
    // レイド制限チェック
    //-----------------------
    private void OnRequestRaidChecker(int result, UserStatusData status)
    {
		// The checks for -300 and -100 run before the general result < 0 branch. A result of -1
		// means too little MP, except in friend mode, where it is treated as success. Any other
		// non-negative result continues in OnCheckSucceeded.
		RaidSceneManager SceneMan = EL_Singleton<RaidSceneManager>.GetInstance();

		// クエストMPの減少なしの可能性があるので、フラグをクリアしておく
		SceneMan.GetSelectedData().noQuestMP = false;

        // When the deck cost is too high, button 1 of the two-button dialog leaves for the card
        // screen and any other choice only closes the dialog, with the cover already lifted.
        if (ERROR_DECK_COST == result) 
        {
            // タップ操作可
            m_cover.SetActive(false);    

            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
    
            GameObject prefab = (GameObject)Resources.Load("Prefabs/System/Dialog");
            GameObject.Instantiate(prefab);
    
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.ButtonType.TWO, null, GameString.GetString("STAGE_ERROR_DECK_COST"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate( (int _result) =>
            {
                if( _result == 1 )
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.CARD_MAIN);
                }
            });
        }
        else if(ERROR_MP == result )
        {
			//一緒に行くか判断
			if(SceneMan.PlayWithFriend())
			{
				OnCheckSucceeded();
			}
			else
			{
                // The message includes the current crystal count, and the tutorial uses its own
                // text. Yes spends crystals to restore stamina and retries the check from
                // OnUsingCrystalComplete; any other answer restores the level screen through
                // OnPressedCloseButton.
                string msg = string.Format(GameString.GetString("EV_RAID_NO_MP"), EL_Singleton<PlayersStatus>.GetInstance().Crystal);
                if (SceneMan.IsPlayingTutorial()){
                    msg = string.Format(GameString.GetString("STAGE_ERROR_MP"), EL_Singleton<PlayersStatus>.GetInstance().Crystal);
                }

                // タップ操作可
                m_cover.SetActive(false);
    
                EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
        
                GameObject prefab = (GameObject)Resources.Load("Prefabs/System/Dialog");
                GameObject.Instantiate(prefab);
        
                EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.ButtonType.TWO, null, msg);
                EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
                        (_ret) =>
                        {
                            if (_ret == DialogManager.PUSH_BUTTON_YES)
                            {
                                NetworkRequestManager.GetInstance().requestUsingCrystal(
                                        (int)PreferenceManager.ECrystalUsageType.RESTORE_STAMINA, 
                                        OnUsingCrystalComplete);
                            }
                            else
                            {
                                OnPressedCloseButton();
                            }
                        }
                    );
            }
        }
        else if (result == ERROR_FINISHED_EVENT)
        {
            // When the event has finished, the single-button dialog always returns to the world
            // map.
            m_cover.SetActive(false);
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
            GameObject prefab = (GameObject)Resources.Load("Prefabs/System/Dialog");
            GameObject.Instantiate(prefab);

            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.ButtonType.ONE, null, GameString.GetString("RAID_ERROR_EVENT_FINISHED"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_result) =>
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
                });

        }
		else if(result < 0)
		{
			m_cover.SetActive(false);
			// Other failures offer Retry, which recomputes the deck-switch flag. The expression
			// gives true when the chosen deck differs from the main deck, so main deck 1 with
			// selected deck 2 gives true. Declining restores the level screen.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ButtonType.TWO, result,
				(_result) => {
					if (_result == DialogManager.PUSH_BUTTON_RETRY) {
						NetworkRequestManager.GetInstance().RequestRaidChecker(
							this.OnRequestRaidChecker,
							m_selectedQuestData.id,
							m_selectedQuestData.raidDif,
							selectedDeckNo,
							( EL_Singleton<GameManager>.GetInstance().GetMainDeckNo() == selectedDeckNo == true ) ? false : true
						);
					}
					else {
                        // 経過報告を優先してリトライは行わない方針に。
                        OnPressedCloseButton();
					}
				});
		}
		else
		{
			OnCheckSucceeded();
		}
    }

    /// <summary>
    /// The tutorial skips the server room list and opens the door with null data. Online play
    /// requests the shared room list. Friend mode shows a dialog whose create, join and close
    /// callbacks lead to the three handlers below.
    /// </summary>
    private void OnCheckSucceeded()
    {
		RaidSceneManager SceneMan = EL_Singleton<RaidSceneManager>.GetInstance();
        if( SceneMan.IsPlayingTutorial() )
        {
            setActiveCover(false);
            StartCoroutine(OpenDoorAnimation(null, RaidSceneManager.SCENE.ROOM_LIST));
        }
		else if(!SceneMan.PlayWithFriend())
		{
			NetworkRequestManager.GetInstance().RequestRaidGetRoomList(
				this.OnRaidRoomList,
				m_selectedQuestData.id,
				m_selectedQuestData.raidDif,
				0,			// 一斉用
				string.Empty
				);
		}
		else
		{
			// フレンドモードの場合 部屋の作成か部屋に入るかを尋ねる
			GameObject prefab = (GameObject)Resources.Load("Prefabs/Battle/RaidBattle/RaidUIObject/SelectFriendRoomMake_Join");
			m_CtrlFriendRoomDialog = ((GameObject)GameObject.Instantiate(prefab)).GetComponent<RaidUI_CtrlFriendRoomDialog>();
			m_CtrlFriendRoomDialog.Initialize(
					this,
					() => {
						// 作成
						OnPressedMakeFriendRoomButton();
					},
					() => {
						// 参加
						OnPressedJoinFriendRoomButton();
					},
					() => {
						// 閉じる
						OnPressedCloseButton();
					});
		}
	}
    // ---------------------------------------------------

    private void OnUsingCrystalComplete(int result, UserStatusData userStatusData)
    {
        // ERROR_SHORTAGE_CRYSTAL is -1 and is tested before the general error branch; its dialog
        // can open the shop through OnShopDialogComplete.
        if (result == ERROR_SHORTAGE_CRYSTAL)
        {
            GameObject prefab = (GameObject)Resources.Load("Prefabs/System/Dialog");
            GameObject.Instantiate(prefab);

            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.ButtonType.TWO, null, GameString.GetString("STAGE_NO_CRYSTAL"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(this.OnShopDialogComplete);
        }
		else if(result < 0)
		{
			// A network error can be retried with the same crystal request; declining leaves the
			// portal as it is.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ButtonType.TWO, result,
				(_result) => {
					if (_result == DialogManager.PUSH_BUTTON_RETRY) {
						NetworkRequestManager.GetInstance().requestUsingCrystal((int)PreferenceManager.ECrystalUsageType.RESTORE_STAMINA, OnUsingCrystalComplete);
					}
				});
		}
		else
        {
            // On success the new user status is stored and a recovery dialog plays a sound.
            // Closing it re-runs the raid check with the deck-switch flag set to false, while the
            // first request compared decks.
            EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);

            GameObject prefab = (GameObject)Resources.Load("Prefabs/System/Dialog");
            GameObject.Instantiate(prefab);

            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.ButtonType.ONE, null, GameString.GetString("STAGE_HEAL_MP"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);

            // SE再生
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Recovery);

            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_result) =>
            {
                NetworkRequestManager.GetInstance().RequestRaidChecker(this.OnRequestRaidChecker, 
                        m_selectedQuestData.id,
                        m_selectedQuestData.raidDif,
                        selectedDeckNo,
                        false
                    );
            });


        }
    }

    private void OnShopDialogComplete(int result)
    {
        // Button 1 opens the shop under the GUI manager at z -450; OnShopClosed does nothing, so
        // the portal is unchanged when the shop closes.
        if (result == 1)
        {
            GameObject prefab = (GameObject)Resources.Load("Prefabs/Shop/ShopContainer");
            GameObject shop = (GameObject)Instantiate(prefab);
            shop.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
            shop.transform.localPosition = new Vector3(0, 0, -450);

            // ショップを開く
            ShopManager.OnCloseCompleteDelegate onClosed = () => { this.OnShopClosed(); };
            EL_Singleton<ShopManager>.GetInstance().Init(onClosed);
        }
    }

    private void OnShopClosed()
    {
    }

    private void OnPressStartButtonWithFriend()
    {
		RaidSceneManager SceneMan = EL_Singleton<RaidSceneManager>.GetInstance();
        // Returns early when no RaidSceneManager instance exists (Unity's null check). Otherwise
        // it records friend mode before the shared start flow, which later branches on
        // PlayWithFriend.
        if(!SceneMan) return;

        SceneMan.SetPlayWithFriend(true);
        OnStartButton();
    }
    private void OnPressStartButtonWithOnline()
    {
        RaidSceneManager SceneMan = EL_Singleton<RaidSceneManager>.GetInstance();
        if(!SceneMan) return;

        // Same as the friend variant, but records online mode.
        SceneMan.SetPlayWithFriend(false);
        OnStartButton();
    }

    /// <summary>
    /// Hides the logo and start buttons, refreshes MP text on event level buttons, shows the first
    /// list (after tutorial step 1 when a tutorial runs) and, outside normal-defender mode, slides
    /// the ranking flag out to x -600.
    /// </summary>
    private void OnStartButton() {
        // Logo隠す
        m_titleLogo.SetActive(false);

        // Start非表示
        SetActiveStartButtons(false);

		RaidSceneManager SceneMan = EL_Singleton<RaidSceneManager>.GetInstance();
		if (m_raidPortalData != null && m_raidPortalData.raidType == RaidPortalData.RAID_TYPE.EVENT) {
			foreach (RaidLevelButton levelButton in m_RaidLevelButtonList) {
				levelButton.SetMPText();
			}
		}

        if ( SceneMan.IsPlayingTutorial() ) {
            HideStartChara();
            SceneMan.HideFinger();

            SceneMan.ShowNextTutorial(
                1,
                () => {
                    ShowFirstView();
                });
        }
        else {
            ShowFirstView();
        }

        if(!EL_Singleton<GameManager>.GetInstance().IsNormalDefender())
        {
            iTween.MoveTo(m_rankingFlag, iTween.Hash("x", SLIDE_IN_FROM_LEFT_START_POS_X,
                                                    "islocal", true,
                                                    "time", 0.2f));
        }

    }

    private void SetActiveStartButtons(bool _activate)
    {
        m_startButton.SetActive(_activate);
        m_StartWithFriendButton.SetActive(_activate);
    }
    /// <summary>
    /// Swaps the start view for a list view: the list, back button and castle view come in, and the
    /// world, rule and switch buttons go out. Normal-defender mode opens the boss list, event mode
    /// opens the level list with a 0.3 s base delay, and m_scene records which one.
    /// </summary>
    private void ShowFirstView()
    {
        SetActiveSelectList(true);
        SetActiveBackButton(true);
        SetActiveBack2WorldButton(false);
        SetActiveRuleButton(false);
        SetActiveChangeButton(false);

        m_portalBack.MoveToCastle(true);

        if(EL_Singleton<GameManager>.GetInstance().IsNormalDefender())
        {
            m_scene = SceneState.BOSS_LIST;
            SetActiveBossList(true);
        }else{
            m_scene = SceneState.QUEST_LIST;
            SetActiveQuestList(true , 0.3f );
        }
    }

    // 戻るボタン押下
    private void OnBackButton() {
		// アニメーション中は戻る操作不可
		if (m_IsAnimation) {
			// Taps are ignored while a list slide runs, so transitions cannot interleave.
			return;
		}
        bool isNormal = EL_Singleton<GameManager>.GetInstance().IsNormalDefender();
		// チュートリアル中の場合
        if( EL_Singleton<RaidSceneManager>.GetInstance().IsPlayingTutorial() && isNormal && m_scene == SceneState.BOSS_LIST ) {
            EL_Singleton<RaidSceneManager>.GetInstance().HideFinger();
		}

        // アニメーション中のフラグを有効にする
        m_IsAnimation = true;

        // In normal mode, Back from the level list returns to the boss list. From the boss list,
        // or in event mode, it returns to the start view, and m_IsAnimation then stays set until
        // the next slide-in started by ShowFirstView completes.
        if (isNormal && m_scene == SceneState.QUEST_LIST) {
            m_scene = SceneState.BOSS_LIST;
            SetActiveBossList(true);
            SetActiveQuestList(false , 0f ); 
        } else {
            m_scene = SceneState.START;
            SetActiveSelectList(false);
            SetActiveBackButton(false);
            SetActiveBack2WorldButton(true);
            SetActiveRuleButton(true);
            SetActiveChangeButton(true);

            m_portalBack.MoveToCastle(false);

            if(isNormal==false)
            {
                m_titleLogo.SetActive(true);
            }
        }
        
        // Outside normal-defender mode the ranking flag returns to x 0 after 0.4 s, whichever
        // branch ran.
        if(EL_Singleton<GameManager>.GetInstance().IsNormalDefender()==false)
        {
            iTween.MoveTo(m_rankingFlag, iTween.Hash("x", 0f,
                                                        "islocal", true,
                                                        "delay", 0.4f,
                                                        "time", 0.2f ));        
         }

    }

    //!< ワールドに戻る
    private void OnBack2WorldButton(){
        // Resets the quest modes to NONE and NORMAL before returning to the world map, and does
        // nothing when GameManager is unavailable.
        GameManager gameMan = EL_Singleton<GameManager>.GetInstance();
        if( gameMan == null){
            return;
        }

        gameMan.SetQuestExMode( GameManager.QUEST_EX_MODE.NONE );
        gameMan.SetQuestMode( GameManager.QUEST_MODE.NORMAL );
        gameMan.ChangeScene(GameManager.SceneState.WORLD);
    }

    //--------------------------
    // ノーマルボス部分のスクロールボタンの変え方
    //--------------------------
    //!< 一個だけの場合
    private void OnNormalBossButton(int _index)
    {
        // アニメーション中のフラグを有効にする
        m_IsAnimation = true;

		// Stores the boss index on the scene manager. A negative index is a rematch: the quest is
		// looked up by GameManager's rematch quest ID, and the banner falls back to the default.
		RaidSceneManager SceneMan = EL_Singleton<RaidSceneManager>.GetInstance();
		if(SceneMan) SceneMan.SetBossIndex(_index);

		if (_index < 0) {
            m_selectedNormalQuest = m_raidPortalData.SearchNormalQuestData(EL_Singleton<GameManager>.GetInstance().GetRematchQuestID());
        } else {
		    m_selectedNormalQuest = m_raidPortalData.normalQuestList[_index];
        }
        // A boss that needs another version shows a dialog and releases the lock set above,
        // leaving the boss list where it is.
        if(m_selectedNormalQuest.isInvalidVersion)
        {
            Utils.ShowInvalidVersionDialog(GameString.GetString("EVENT_DUNGEON_ERROR_VERSION"));
            m_IsAnimation = false;
            return;
        }

        // 選択されたボスに応じて内部のレベルボタンの個数などを弾き直し
        foreach(GameObject obj in m_levelButtons)
        {
            // The old level buttons are destroyed, which Unity applies at frame end, and
            // m_levelButtons is rebuilt for the chosen boss with the same 92-unit stack.
            Destroy(obj.gameObject);
        }
        m_levelButtons.Clear();

        for(int i=0;i<m_selectedNormalQuest.questList.Count;i++)
        {
			GameObject LevelBtn = GameObject.Instantiate(raidLevelButton) as GameObject;

            // スクロールビュー対応
            LevelBtn.transform.parent              = m_levelButtonListRoot.transform;
            LevelBtn.transform.localPosition       = new Vector3(LEVEL_BUTTON_POS_X, -60 - LEVEL_BUTTON_HEIGH * i, -50);
            LevelBtn.transform.localScale          = Vector3.one;
            LevelBtn.transform.localRotation       = Quaternion.identity;
			// Each level button's event flag comes from the boss type, whereas SetupEvent always
			// passes true.
			LevelBtn.GetComponent<RaidLevelButton>().SetData(m_selectedNormalQuest.questList[i], 
					m_selectedNormalQuest.bossType == RaidPortalData.NormalQuestData.TYPE_EVENT_BOSS, this);
            m_levelButtons.Add(LevelBtn);
        }

        
        if(0 > _index ){
            ShowBannerImg(false , ()=>
                                  {
                                    SetQuestDefaultBannerImg();
                                });
        }else{
            // For a real index the banner collapses and takes that boss's texture, and
            // SetActiveQuestList's delayed DelayShowBanner grows it again.
            Texture2D[] _texArr = EL_Singleton<RaidSceneManager>.GetInstance().GetNormalQuestBannerTexture();
            ShowBannerImg(false , ()=>
                                  {
                                    SetQuestBannerImg( _texArr[_index] );
                                });
        }

        // スライドして消去する
        m_scene = SceneState.QUEST_LIST;
		// The boss list slides out while the level list slides in with a 0.6 s base delay, so the
		// levels arrive after the bosses have left.
		SetActiveBossList(false);
        SetActiveQuestList(true, 0.6f);
    }
	
	/// <summary>
	/// Toggles the raid type. Normal-defender mode resets the scene to event raids unless the event
	/// is marked invalid for this version; event mode resets it to normal raids.
	/// </summary>
	private void OnPressedChange( GameObject _btn )
	{
		RaidSceneManager sceneMng = EL_Singleton<RaidSceneManager>.GetInstance();
		if (EL_Singleton<GameManager>.GetInstance().IsNormalDefender())
        {
			if (m_raidPortalData.isInvalidEvent)
			{
				Utils.ShowInvalidVersionDialog(GameString.GetString("EVENT_DUNGEON_ERROR_VERSION"));
				return;
			}
			sceneMng.ResetRaidScene(RaidSceneManager.ResetType.EVENT);
		}
		else
		{
			sceneMng.ResetRaidScene(RaidSceneManager.ResetType.NORMAL);
		}
    }

	// カバー表示「タップ操作制限」
    public void setActiveCover(bool isActive) {
        m_cover.SetActive(isActive);
    }

    /// <summary>
    /// Scroll camera のレンダリングの深度を「表示される」ようにします.
    /// </summary>
    /// <param name="isShow">If set to <c>true</c> is show.</param>
    public void AdjustScrollCameraDepthForDisplaying(bool isShow)
    {
        if (m_raidScrollList != null) {
            // False gives depth -1 and true gives 1; the card-limit dialog path passes true to
            // bring the scroll camera back.
            float scrollCameraDepth = ((isShow == false) ? -1f : 1f);
            m_raidScrollList.SetScrollCameraDepth(scrollCameraDepth);
        }
    }

    /// <summary>
    /// ラーイドのレベル画面等が表示されている時など、
    /// このScroll Cameraをアクティブにしない時は、Scroll camera を relinquishing control へ動かし、
    /// ラーイドのレベル画面がおかしくならないようにするためのメソッド
    /// </summary>
    /// <param name="isActive"></param>
    public void EnableScrollCamera(bool isActive)
    {
        if ( m_raidScrollList != null ) {
            m_raidScrollList.EnableScrollCamera(isActive);
        }
    }

    /// <summary>
    /// These hold the visibility saved by TalkUiActive(false) for TalkUiActive(true) to restore.
    /// All start false, so calling with true first hides the rule button, NPC and logo.
    /// </summary>
    private bool prevRuleButtonActivation = false;
    private bool prevCharaActive = false;
    private bool prevTitleLogoActive = false;
    public void TalkUiActive(bool active) {
        m_bgFrameTop.SetActive(active);
        m_bgFrameButtom.SetActive(active);

        if (active == false) {
            // Hiding the rule button completes in OnCloseRuleButtonFinish, so a second
            // TalkUiActive(false) before that tween ends would still save true.
            prevRuleButtonActivation = m_ruleButton.activeSelf;
            prevCharaActive = m_chara.activeSelf;
            prevTitleLogoActive = m_titleLogo.activeSelf;

            SetActiveRuleButton(active); 
            m_chara.SetActive(active);
            m_titleLogo.SetActive(active);
        }
        else {
            SetActiveRuleButton(prevRuleButtonActivation);
            m_chara.SetActive(prevCharaActive);
            m_titleLogo.SetActive(prevTitleLogoActive);
        }
    }

	/// <summary>
	/// Calls the named method on every component of this GameObject through SendMessage, without an
	/// error when nothing receives it.
	/// </summary>
	public void ForceToExecFunction( string str )
	{
		SendMessage( str , SendMessageOptions.DontRequireReceiver );
	}

    /// <summary>
    /// Same as above, passing one argument to the receiving method.
    /// </summary>
    public void ForceToExecFunction(string str, object value)
    {
        SendMessage(str, value, SendMessageOptions.DontRequireReceiver);
    }
	// 平面マッチング
	private void OnPressedMakeFriendRoomButton()
	{
		// 通信がつながればCreate部屋作成の処理に移る
		NetworkRequestManager.GetInstance().RequestRaidCreateRoom(
				this.OnRaidCreateRoomNear,
				m_selectedQuestData.id,
				m_selectedQuestData.raidDif,
				1,
				// 自分のデッキNoもあわせて送信
				EL_Singleton<RaidSceneManager>.GetInstance().GetDeckNo(),
				// 待機なので
				false
				);
	}

	// フレンド 近くで部屋立てる場合に確立する
	private void OnRaidCreateRoomNear(int result, int secondaryResult, RaidRoomData raidRoomData)
	{
		// 自分で建てた部屋だというフラグ
		RaidSceneManager sceneMan = EL_Singleton<RaidSceneManager>.GetInstance();
		// The room-owner flag is set before the result is checked, so it is already true when a
		// create fails.
		sceneMan.isMadeRoomMyself = true;
		if (result < 0) {
            m_CtrlFriendRoomDialog.SetEnableButtons(true);
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ButtonType.TWO, result,
					(_result) => {
						// Any answer except No retries the create with the same quest, difficulty
						// and deck.
						if (_result != DialogManager.PUSH_BUTTON_NO) {
							NetworkRequestManager.GetInstance().RequestRaidCreateRoom(
									this.OnRaidCreateRoomNear,
									m_selectedQuestData.id,
									m_selectedQuestData.raidDif,
									1,
									// 自分のデッキNoもあわせて送信
									sceneMan.GetDeckNo(),
									// 待機なので
									false
									);
						}
					});
		}
		else {
			// The room data is stored before the dialog closes. Once the dialog has closed, the
			// cover lifts, asset preload starts and the door transition waits for its result.
			sceneMan.setRaidRoomData(raidRoomData);

            // ダイアログ非表示にしてから処理を開始する。
            m_CtrlFriendRoomDialog.CloseWindow(() => {
                setActiveCover(false);

                var onFinishedLoadingAsset = new System.Action<bool>((isLoadSucceeded) => {
                    if (isLoadSucceeded == true) {
                        m_IsPreLoadFinished = true;
                    }
                    else {
                        m_IsPreLoadFinished = false;
                        m_FailedLoad = true;
                    }
                });
                EL_Singleton<RaidSceneManager>.GetInstance().PreLoadingAssetData(onFinishedLoadingAsset);
                MoveToFriendRoom(RaidSceneManager.SCENE.ROOM);
            });
        }
	}

    //!< ×ボタンが押されたとしてUI状態を戻す
    private void OnPressedCloseButton()
    {
        // Reopens the level dialog with its flags and scale reset, re-enables the scroll camera,
        // shows the backdrop and lifts the cover, so a declined or failed step returns to level
        // selection.
        raidLevel.SetActive(true);
        RaidLevel raidLevelComponent = raidLevel.GetComponent<RaidLevel>();
        if( raidLevelComponent ){
            raidLevelComponent.ResetFlagAndScale();
        }
        EnableScrollCamera(true);
        raidLevelBG.SetActive(true);
        setActiveCover(false);
    }

    // 参加方法
    private void OnPressedJoinFriendRoomButton()
    {
        // Calculatorをインスタンス化し、参加する部屋に入るためのPassを入力させる
        m_Calculator = ((GameObject)Instantiate(Resources.Load("Prefabs/System/Calculator"))).GetComponent<Calculator>();
        // The keypad becomes a child of the friend-room dialog, offset 10 units along -z from it,
        // at unit scale.
        m_Calculator.transform.parent = m_CtrlFriendRoomDialog.transform;
        m_Calculator.transform.localPosition = Vector3.back * 10.0f;
        m_Calculator.transform.localScale = Vector3.one;

        m_Calculator.Initialize(
            () =>
            {
                // Calculatorで入力しなかった場合の戻るボタン処理
                // ここでは「参加方法を選んでください」のウインドウを表示させる
                m_CtrlFriendRoomDialog.SetEnableButtons(true);
            },
            (passcode) =>
            {
                // Calculatorで入力した場合
                m_Calculator.LockBackButton(true);
                // An empty passcode or one shorter than five characters, such as "1234", is
                // rejected here. The back button stays locked during the check and unlocks when
                // the error dialog closes.
                if (string.IsNullOrEmpty(passcode) == true || passcode.Length < 5)
                {
    	            // 入力項目が間違っていた場合は不正のパスの入力エラーをだす
                    GameObject goDialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
                    EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.ButtonType.ONE, null, GameString.GetString("EV_RAID_INPUT_FAILED"));
                    EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
                    EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_ret) =>
                    {
                        m_Calculator.LockBackButton(false);
                    });
                 }
                 else
                 {
                    // ここでパスを送信し、ルームを検索して参加処理をする
                    RequestFriendRoom(passcode);
                 }
             }
         );
    }

	// 平面マッチング 専用送信
	private void RequestFriendRoom(string passcode)
	{
		// Searches friend rooms by passcode. A network error or an empty result unlocks the
		// keypad's back button. A match joins only the first listed room, with a failure action
		// that closes the keypad and re-enables the dialog's buttons.
		NetworkRequestManager.GetInstance().RequestRaidGetRoomList(
				( _ret , _data ) => {
					if (_ret < 0) {
						EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ButtonType.ONE, _ret,
								(_ret2) => {
									m_Calculator.LockBackButton(false);
								});
					}
					else {
						if (_data.roomList.Count <= 0) {
							// パスが間違っているか、ルームがみつからない
							GameObject goDialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
							EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.ButtonType.ONE, null, GameString.GetString("EV_RAID_INPUT_NOT_FOUND"));
							EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
							EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((_ret2) => {
								m_Calculator.LockBackButton(false);
							});
						}
						// ここでは、roomListに入っている最初のデータのみを使用します。
						else {
							OnRoomCloseComplete(_data.roomList[0],
									(_ret2) => {
										m_Calculator.Close();
										m_CtrlFriendRoomDialog.SetEnableButtons(true);
									},
									true);
						}
					}
				},
				m_selectedQuestData.id, m_selectedQuestData.raidDif, 
				// フレンド用
				1,
				// Pasで検索
				passcode);
	}

    // UserIFの招集完了したかの結果を所得
    private void OnRoomCloseComplete(RaidRoomListData.RoomListInfo _roomData, System.Action<int> onFailed, bool isPass)
    {
        // 参加通信
        RaidSceneManager SceneMan = EL_Singleton<RaidSceneManager>.GetInstance();
        // Clears the owner flag because this player joins someone else's room, and stores onFailed
        // so InvokeFailedAction can run it once if the join fails.
        SceneMan.isMadeRoomMyself = false;

        int eventQuestID                = SceneMan.GetSelectedQuestData().id;
        NetworkRequestManager  req      = NetworkRequestManager.GetInstance();
        m_onFailed = onFailed;
        req.RequestRaidJoinRoom(this.OnReceiveRaidJoinRoom, eventQuestID, _roomData.roomID, _roomData.dbID, isPass);
    }

    //!< 通信が得られたので、実際に参加処理を行う
    private void OnReceiveRaidJoinRoom(int result, RaidRoomData data)
    {
        // Only result 1 counts as a successful join. Known error codes get their own messages;
        // anything else shows a network dialog whose Retry rejoins with the passcode flag false
        // and whose other answer runs the failure action.
        RaidSceneManager SceneMan = EL_Singleton<RaidSceneManager>.GetInstance();

        // 参加結果が帰ってきた
        if (result == 1) 
        {
            //「ルーム情報」を保存
            SceneMan.setRaidRoomData(data);

            // Calculator使ってたら消す
            if (m_Calculator != null)
            {
                m_Calculator.Close();
            }
            // Same close, preload and transition sequence as when the player creates a room.
            m_CtrlFriendRoomDialog.CloseWindow(() =>
            {
                setActiveCover(false);

                var onFinishedLoadingAsset = new System.Action<bool>((isLoadSucceeded) => {
                    if (isLoadSucceeded == true) {
                        m_IsPreLoadFinished = true;
                    }
                    else {
                        m_IsPreLoadFinished = false;
                        m_FailedLoad = true;
                    }
                });
                SceneMan.PreLoadingAssetData(onFinishedLoadingAsset);
                MoveToFriendRoom(RaidSceneManager.SCENE.ROOM);
            });
        }
        // フレンドとのRaidイベント終了エラー
        else if (result == ERROR_FINISHED_EVENT)
        {
            ShowErrorDialog(GameString.GetString("RAID_ERROR_EVENT_FINISHED"), DialogManager.ButtonType.ONE,
                (_result) =>
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
                });
        }
        // 存在しないパスを入力した
        else if (result == ERROR_NOT_EXIST_ROOM)
        {
            ShowErrorDialog(GameString.GetString("RAID_ERROR_TEAM_NOT_EXIST"), DialogManager.ButtonType.ONE, 
                (_result) =>
                {
					InvokeFailedAction(result);
                });
        }
        // ルームが満員
        else if (result == ERROR_FULL_TEAM_MEMBER)
        {
            ShowErrorDialog(GameString.GetString("RAID_ERROR_FULL_TEAM_MEMBER"), DialogManager.ButtonType.ONE,
                (_result) =>
                {
					InvokeFailedAction(result);
                });
        }
        // 募集開始済み
        else if( result == ERROR_ALLREADY_STARTED )
        {
            ShowErrorDialog(GameString.GetString("RAID_ERROR_ALLREADY_STARTED"), DialogManager.ButtonType.ONE,
                (_result) =>
                {
					InvokeFailedAction(result);
                });
        }
		else {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.ButtonType.TWO, result,
				(ret) => {
					if (ret == DialogManager.PUSH_BUTTON_RETRY) {
						NetworkRequestManager.GetInstance().RequestRaidJoinRoom(this.OnReceiveRaidJoinRoom, SceneMan.GetSelectedQuestData().id, data.roomID, data.dbID, false);
					}
					else {
						InvokeFailedAction(result);
					}
				});
		}
    }

	// 一覧シーン等の場合にパスワード検索で失敗したときのアクション実行
	private void InvokeFailedAction(int result)
	{
		// Runs the stored failure action at most once and then clears it, so later errors do
		// nothing until OnRoomCloseComplete stores a new one.
		if (m_onFailed != null) {
			m_onFailed(result);
			m_onFailed = null;
		}
	}

    /// <summary>
    /// Shared error dialog: cancel sound, dialog prefab, message and button type, auto destroy,
    /// then the caller's close handler.
    /// </summary>
    private void ShowErrorDialog(string message, DialogManager.ButtonType buttonType, System.Action<int> handle)
    {
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);

        GameObject prefab = (GameObject)Resources.Load("Prefabs/System/Dialog");
        GameObject.Instantiate(prefab);

        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(buttonType, null, message);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(handle);
    }
}
