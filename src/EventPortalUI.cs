/*
 * Runs the event portal screen: a carousel of portal entries that the player steps through with
 * arrows or swipes. Each step plays a covered transition that swaps the character, banner, button
 * label, frame, camera angle, effect and music. Pressing start fetches the portal's quests over
 * the network, then builds either a sliding list of level, talk-only and story buttons for the
 * current difficulty or a tournament panel. Most steps are iTween animations whose completion
 * callbacks are named by string, so those method names and the order of callbacks must stay in
 * step. Fields such as m_currentInfoIndex, m_levelButtonList, m_isPortalMoving and
 * m_isPressBackEnable carry state between these steps. Scene, state and resource loading live on
 * the EventPortalManager passed to Initialize, which must be called first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Almost every handler reads scene, state or portal data through m_portalMgr. The arrow and swipe
/// handlers reach ChangePortalMode, which only acts while the manager reports the MAIN scene.
/// </summary>
public class EventPortalUI : MonoBehaviour
{
    /// <summary>
    /// Local position the quest list object is parked at when SetupQuestList parents it under this
    /// object; the list then grows vertically from there.
    /// </summary>
    private readonly Vector3 QUESTLIST_IN_POSITION = new Vector3(58, 170, -11);
    /// <summary>
    /// Local x that the movable UI root and the level buttons slide to when moved aside;
    /// SetupQuestList creates buttons here and they tween back to 0.
    /// </summary>
    private const float ESCAPE_UI_X_POSITION = 600;
    /// <summary>
    /// Vertical step between normal level buttons in the quest list; LEVEL_BUTTON_ADD_HEIGHT is
    /// added when a quest has eventStr text, e.g. 100 + 30 = 130 units.
    /// </summary>
    private const float LEVEL_BUTTON_HEIGH = 100;
    private const float LEVEL_BUTTON_ADD_HEIGHT = 30;
    private const float CAPTURE_UI_X_POSITION = 0;

    [SerializeField]
    private GameObject m_rightBorderRoot;

    [SerializeField]
    private GameObject m_ruleButton;

    [SerializeField]
    private Renderer m_bannerRendere; 

    [SerializeField]
    private GameObject m_backButton;

    [SerializeField]
    private GameObject m_cover;

    [SerializeField]
    private GameObject m_arrowLeft;

    [SerializeField]
    private GameObject m_arrowRight;

    [SerializeField]
    private GameObject m_moveUIRoot;

    [SerializeField]
    private GameObject m_commonUIRoot;

    [SerializeField]
    private GameObject m_frameTop;

    [SerializeField]
    private GameObject m_frameBottom;

    [SerializeField]
    private Transform m_buttonBG_LOC;

    [SerializeField]
    private Transform m_buttonText_LOC;

    [SerializeField]
    private Transform m_frame_LOC;

    [SerializeField]
    private Transform m_charaBG_LOC;

    [SerializeField]
    private Transform m_moveBG_LOC;

    [SerializeField]
    private Transform m_moveEffect_LOC;

    [SerializeField]
    private Renderer m_charaRendere;

    [SerializeField]
    private SysFontText m_charaMessage;

    /// <summary>
    /// Set by Initialize and used for scene, state, resources and portal data, so no other method
    /// works before Initialize has run.
    /// </summary>
    private EventPortalManager m_portalMgr;
    /// <summary>
    /// Created on the first SetupQuestList and reused by later calls; TalkUiActive and
    /// OnTapLegendButton toggle it only once it exists.
    /// </summary>
    private GameObject m_questListObject;
    private EventPortalQuestList m_questList;
    /// <summary>
    /// Every object laid out in the quest list, top to bottom: level buttons, talk-only buttons,
    /// the story divider and story buttons. Its count goes to m_questList.Initialize, and its order
    /// sets the slide-in delays.
    /// </summary>
    private List<GameObject> m_levelButtonList;
    [SerializeField]
    private const float UI_ANIM_TIME = 0.2f;
    private const float LEVEL_SELECT_CHARA_Y_POSITION = -20f;
    /// <summary>
    /// Bundle list names and object names passed to the resource manager in MakeBundleHolderForUI;
    /// PREFIX_BUTTON_TEXT and PREFIX_FRAME get a two-digit suffix from 01 to 03.
    /// </summary>
    private const string ASSET_PARSE_ROOT = "HighQuizPortal";
    private const string BUTTON_ROOT = "ButtonRoot";
    private const string BUTTONBG_NAME = "BG01";
    private const string PREFIX_BUTTON_TEXT = "Text";
    private const string FRAME_ROOT = "FrameRoot";
    private const string PREFIX_FRAME = "Frame";
    private const string PORTAL_MOVE_EFFECT = "PortalMoveEffect";
    private const string PORTAL_MOVE_BG = "PortalMoveBG";
    private const string PORTAL_CHARA_BG = "PortalCharaBG";

    private GameObject m_deckChoiceDialogObject;
    private EventPortalDeckChoice m_deckChoiceDialog;
    [SerializeField]
    private GameObject m_coverForTutolial;
    [SerializeField]
    private exSpriteFont m_tutorialText;
    private GameObject m_missionIcon;

    /// <summary>
    /// Index into the portal info list of the portal on screen. It drives textures, texts and
    /// GetCurrentInfo, and ChangePortalMode saves it to PlayersStatus on each change.
    /// </summary>
    private int m_currentInfoIndex;
    /// <summary>
    /// Index of the quest picked in SelectedQuestData, passed on to the deck choice dialog.
    /// </summary>
    private int m_currentQuestIndex;
    /// <summary>
    /// Rises by a random 1 to 3 on each character tap that gets past the tutorial and voice checks.
    /// </summary>
    private int m_charaTapCount;
    /// <summary>
    /// Gate for OnPressBackButton. It is cleared while lists animate, the deck dialog is open or
    /// the mission screen is up, and the matching completion callback sets it again.
    /// </summary>
    private bool m_isPressBackEnable = true;
    /// <summary>
    /// Lock set by ChangePortalMode and cleared only when the transition's fade-out ends, so swipes
    /// and arrow taps during a transition are dropped.
    /// </summary>
    private bool m_isPortalMoving;
    private bool m_isButtonMoving;
    /// <summary>
    /// Banner layout position captured in Initialize. Each portal change offsets the banner from
    /// this stored value, not from its current position, so shifts do not pile up.
    /// </summary>
    private Vector3 m_currentBannerPos = Vector3.zero;
    /// <summary>
    /// Set when any listed quest has a sub-mission; it decides whether the sub-mission info button
    /// is shown.
    /// </summary>
    private bool m_isExistSubmission;
    /// <summary>
    /// True while the tournament panel is open; OnBackDeckDialog uses it to choose how to restore
    /// the UI.
    /// </summary>
    private bool m_isExistTournament;
    /// <summary>
    /// Direction of a portal change; OnCompleteUIEscape uses it to choose where the transition
    /// effect is placed and how it is tilted.
    /// </summary>
    private enum CHANGE_TYPE
    {
        CENTER,
        LEFT,
        RIGHT,
    }

    /// <summary>
    /// Progress of the swipe tutorial; any value other than NONE counts as in-tutorial for
    /// m_isTutolial.
    /// </summary>
    private enum TUTOLIAL_STEP
    {
        NONE,
        NOW,
        END,
    }

    public bool isButtonMoving
    {
        get { return m_isButtonMoving; }
    }

    public bool isPressBackEnable
    {
        get { return m_isPressBackEnable; }
        set { this.m_isPressBackEnable = value; }
    }

    /// <summary>
    /// True for both NOW and END. Character taps, start, rules and the mission icon are refused
    /// until the step is set back to NONE.
    /// </summary>
    private bool m_isTutolial
    {
        get { return m_tutolialStep != TUTOLIAL_STEP.NONE; }
    }

    private TUTOLIAL_STEP m_tutolialStep;
    /// <summary>
    /// Pointer shown during the swipe tutorial; MoveFingerCroutine moves it and
    /// OnCompleteSlideTutorial destroys it.
    /// </summary>
    private GameObject m_finger;
    
    /// <summary>
    /// Created by CreateTournamentUI, so it stays null until a tournament portal has been started.
    /// </summary>
    private EventPortalTonamentUIController m_eventPortalTonamentUIController;
    /// <summary>
    /// Per-portal label and frame objects loaded in MakeBundleHolderForUI for slots 01 to 03. List
    /// index i matches portal index i, and only the entry at m_currentInfoIndex is active.
    /// </summary>
    private List<GameObject> m_buttonTextList;
    private List<GameObject> m_frameList;
    /// <summary>
    /// Inactive template for the transition effect; each portal change instantiates a copy of it
    /// instead of activating it directly.
    /// </summary>
    private GameObject m_moveEffect;
    private QuestListMenu m_questListMenu;
    /// <summary>
    /// Quest lists keyed by difficulty, refreshed from GameManager on each list build; its keys are
    /// the modes offered by the difficulty switch button.
    /// </summary>
    private Dictionary<DifficultyMode, System.Collections.ArrayList> m_questDataDict = new Dictionary<DifficultyMode, System.Collections.ArrayList>();
    /// <summary>
    /// Character scale captured in Initialize; the tap bounce returns the character to this size.
    /// </summary>
    private Vector3 m_defaultCharaScale;
    /// <summary>
    /// Cover visibility saved when the back button finishes moving or the deck dialog closes, so
    /// OnTapLegendButton can restore the cover as it was.
    /// </summary>
    private bool coverActiveCache;

    /// <summary>
    /// Loads the UI pieces, then shows the starting portal. If a pre-talk is pending for the area
    /// it plays first, and ChangeModeByTalk runs as that talk's close callback; otherwise
    /// ChangeModeByTalk runs directly.
    /// </summary>
    public void Initialize(int index, EventPortalManager portalMgr)
    {
        m_portalMgr = portalMgr;
        // Captured before any tap bounce can change the scale.
        m_defaultCharaScale = m_charaRendere.transform.localScale;

        {
            // Lines the right border root up with the right edge of the UI camera. Viewport x = 1
            // is turned into a world x and written into the root's local x, keeping its own y and
            // z.
            Camera camera = EL_Singleton<GameManager>.GetInstance().UICamera;
            Vector3 pos = m_rightBorderRoot.transform.localPosition;
            Vector3 map_pos = camera.ViewportToWorldPoint(new Vector3(1, 0, camera.nearClipPlane));
            m_rightBorderRoot.transform.localPosition = new Vector3(map_pos.x, pos.y, pos.z);
        }

        m_currentBannerPos = m_bannerRendere.transform.localPosition;

        // Must come before any portal change: OnCompleteInMoveBg indexes the label and frame lists
        // built here, and OnCompleteUIEscape clones the move effect.
        MakeBundleHolderForUI();

        InitializeMissionIcon();

        // Provisional; ChangeModeByTalk replaces it with the index saved in PlayersStatus when
        // that is available.
        m_currentInfoIndex = index;

        DataRequestAction.EventPortalAreaData eventPortalAreaData = EL_Singleton<GameManager>.GetInstance().GetEventPortalAreaData();

        if (eventPortalAreaData != null)
        {
            if (!string.IsNullOrEmpty(eventPortalAreaData.talkText))
            {
                // Hides this screen's UI and the top and bottom menus while the talk plays;
                // ChangeModeByTalk turns them back on.
                TalkUiActive(false);

                TalkStoryManager.CreateAndOpen(gameObject, ChangeModeByTalk, eventPortalAreaData.talkImg,
                    eventPortalAreaData.talkSound, eventPortalAreaData.talkSE, eventPortalAreaData.talkText,
                    true, 0);

                // Cleared on the returned area data, so a later read of the same object skips the
                // talk and goes straight to ChangeModeByTalk.
                eventPortalAreaData.talkText = string.Empty;
            }
            else
            {
                ChangeModeByTalk();
            }
        }
        else
        {
            ChangeModeByTalk();
        }
    }

    /// <summary>
    /// トークが終わってからモードを変える
    /// </summary>
    private void ChangeModeByTalk()
    {
        // Stops whatever music is playing; the portal's own BGM starts in OnCompleteInMoveBg once
        // the first transition covers the screen.
        EL_Singleton<SoundManager>.GetInstance().StopBGM();

        TalkUiActive(true);

        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
        if (gameManager != null)
        {
            PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
            if (playerStatus != null)
            {
                // Restores the last portal the player viewed, which ChangePortalMode saved.
                m_currentInfoIndex = playerStatus.GetEventPortalIndex();   
            }
        }

        // A tutorial step value of 1 in the portal data starts the swipe tutorial; any other value
        // just hides the tutorial cover.
        if (m_portalMgr.EventPortalData.tutolialStep == 1)
        {
            StartSlideTutorial();
        }
        else
        {
            m_coverForTutolial.SetActive(false);
        }

        // fromInit true bypasses the same-index check, so the first portal is drawn even when its
        // index matches, and it keeps the tutorial that was just started from being ended. The
        // scene must already be MAIN, or nothing is drawn.
        ChangePortalMode(m_currentInfoIndex, CHANGE_TYPE.CENTER, true);
    }

    /// <summary>
    /// Each piece is looked up by name, parented under its locator and zeroed; a piece that is not
    /// found is skipped. The resource manager's found-object list is cleared only after every
    /// lookup is done.
    /// </summary>
    public void MakeBundleHolderForUI()
    {
        m_portalMgr.ResourceMgr.MakeBundleResourceList(ASSET_PARSE_ROOT);
        m_portalMgr.ResourceMgr.MakeBundleResourceList(BUTTON_ROOT);
        GameObject bg = m_portalMgr.ResourceMgr.SearchAndInstantiate(BUTTONBG_NAME);
        if (bg != null)
        {
            Transform t = bg.transform;
            t.parent = m_buttonBG_LOC;
            t.localPosition = Vector3.zero;
        }

        m_buttonTextList = new List<GameObject>();
        // Labels are named through the d2 format, e.g. i = 0 gives "Text01". All of them start
        // hidden until a portal is chosen.
        for (int i = 0; i < 3; ++i)
        {
            GameObject text = m_portalMgr.ResourceMgr.SearchAndInstantiate(PREFIX_BUTTON_TEXT + (i + 1).ToString("d2"));
            if (text != null)
            {
                Transform t = text.transform;
                t.parent = m_buttonText_LOC;
                t.localPosition = Vector3.zero;
                text.SetActive(false);
                m_buttonTextList.Add(text);
            }
        }

        m_portalMgr.ResourceMgr.MakeBundleResourceList(FRAME_ROOT);
        m_frameList = new List<GameObject>();
        // Same pattern for the frames Frame01 to Frame03, also hidden until a portal is chosen.
        for (int i = 0; i < 3; ++i)
        {
            GameObject frame = m_portalMgr.ResourceMgr.SearchAndInstantiate(PREFIX_FRAME + (i + 1).ToString("d2"));
            if (frame != null)
            {
                Transform t = frame.transform;
                t.parent = m_frame_LOC;
                t.localPosition = Vector3.zero;
                frame.SetActive(false);
                m_frameList.Add(frame);
            }
        }

        //キャラクター背景用モデル
        GameObject bg1 = m_portalMgr.ResourceMgr.SearchAndInstantiate(PORTAL_CHARA_BG);
        if (bg1 != null)
        {
            Transform t = bg1.transform;
            t.parent = m_charaBG_LOC;
            t.localPosition = Vector3.zero;
        }
 

        //遷移演出用背景
        GameObject bg2 = m_portalMgr.ResourceMgr.SearchAndInstantiate(PORTAL_MOVE_BG);
        if (bg2 != null)
        {
            Transform t = bg2.transform;
            t.parent = m_moveBG_LOC;
            t.localPosition = Vector3.zero;
            // The transition background is given a fixed scale of 1.5 wide by 2 high.
            t.localScale = new Vector3(1.5f, 2.0f, 1);
        }

        //遷移演出用エフェクト
        GameObject effect = m_portalMgr.ResourceMgr.SearchAndInstantiate(PORTAL_MOVE_EFFECT);
        if (effect != null)
        {
            Transform t = effect.transform;
            t.parent = m_moveEffect_LOC;
            t.localPosition = Vector3.zero;
            m_moveEffect = effect;
            // Kept inactive as a template; OnCompleteUIEscape activates copies of it.
            m_moveEffect.SetActive(false);
        }

        // Releases the resource manager's found-object list once every piece above has been
        // instantiated.
        m_portalMgr.ResourceMgr.ClearBundleObjectList();
    }


    /// <summary>
    /// Completion step after RequestQuestList has stored the quest data. It builds the list for the
    /// current difficulty, opens it and slides the portal UI aside. Buttons start off to the side
    /// at ESCAPE_UI_X_POSITION, and OnCompleteListOpen slides them in after the list has opened.
    /// </summary>
    public void SetupQuestList()
    {
        // Back stays off until OnCompleteListOpen, so the list cannot be left half-built.
        isPressBackEnable = false; 

        // Releases the NETWORK_REQUEST state set by RequestQuestList, so later requests are
        // accepted.
        m_portalMgr.SetState(EventPortalManager.STATE.NONE);
        m_portalMgr.ChangeScene(EventPortalManager.SCENE.CHOOSE_LEVEL);
        SetActiveButtonIcon(false);

        // A new list on each build; OnCompleteListHide destroys the objects of the previous build.
        m_levelButtonList = new List<GameObject>();

        if (m_questListObject == null)
        {
            m_questListObject = (GameObject)Instantiate(Resources.Load("Prefabs/Event/HightQuiz/UI/EventPortalQuestList"));
        }
        Transform t = m_questListObject.transform;
        t.parent = gameObject.transform;
        t.localPosition = QUESTLIST_IN_POSITION;
        // Starts at zero height; the ScaleTo below opens it to full height.
        t.localScale = new Vector3(1.0f, 0, 1.0f);

        if (m_questList == null)
        {
            m_questList = m_questListObject.GetComponent<EventPortalQuestList>();
        }
        
        GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
        m_questDataDict = gameMgr.GetQuestDataDictByMode();

        // Mode choice: the user's saved mode if this quest data has it, else the current mode if
        // present, else Normal if present, else Easy. Example: the user picked Hard, the current
        // mode is Hard, and the event only has Easy and Normal, so Normal is used.
        if(m_questDataDict.ContainsKey(gameMgr.GetUserDifficultyMode()))
        {
            gameMgr.SetCurrentDifficultyMode(gameMgr.GetUserDifficultyMode());
        }

        if (!m_questDataDict.ContainsKey(gameMgr.GetCurrentDifficultyMode()))
        {
            if (m_questDataDict.ContainsKey(DifficultyMode.Normal))
            {
                // isInit true sets the mode without starting the rebuild coroutine, and
                // isUserTrigger false leaves the user's saved choice untouched.
                SwitchDifficultyMode(DifficultyMode.Normal, true, false);
            }
            else
            {
                SwitchDifficultyMode(DifficultyMode.Easy, true, false);
            }
        }

        System.Collections.ArrayList questList = m_questDataDict[gameMgr.GetCurrentDifficultyMode()];
        int cnt = questList.Count;

        Object prefab = Resources.Load("Prefabs/Event/HightQuiz/UI/EventPortalLevelButton");

        // Layout cursor moving down from y = -80. A talk-only entry takes 80 units and a normal
        // one 100, plus 30 when eventStr is set; e.g. a normal quest with event text at -80 moves
        // the cursor to -210.
        float button_y = -80;
        bool isNormalQuest = false;

        for (int i = 0; i < cnt; ++i)
        {
            QuestDataForEventDungeon data = (QuestDataForEventDungeon)questList[i];

            // A talk-only quest gets a button only until it has been cleared once; a cleared one
            // takes no slot.
            if (data.onlyTalkFlg == 1)
            {
                if (data.clearCount == 0)
                {
                    GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/HightQuiz/UI/EventPortalLevelTalkButton"));
                    obj.transform.parent = m_questList.questListRoot.transform;
                    obj.transform.localPosition = new Vector3(ESCAPE_UI_X_POSITION, button_y, -1.0f);
                    obj.transform.localScale = Vector3.one;

                    EventPortalLevelTalkButton button = obj.GetComponent<EventPortalLevelTalkButton>();
                    // The index passed is the quest's position in the full list, which counts
                    // entries that got no button.
                    button.Open(i, data, OnPressedOnlyTalkQuest, true);

                    button_y -= 80;
                    m_levelButtonList.Add(obj);
                }

                continue;
            }

            isNormalQuest = true;

            GameObject btn = (GameObject)Instantiate(prefab);
            Transform btn_t = btn.transform;
            btn_t.parent = m_questList.questListRoot.transform;
            // z -50 puts level buttons in front of the talk buttons, which sit at z -1.
            btn_t.localPosition = new Vector3(ESCAPE_UI_X_POSITION, button_y, -50);
            btn_t.localScale = Vector3.one;
            btn_t.localRotation = Quaternion.identity;


            EventPortalLevelButton eventportalbutton = btn.GetComponent<EventPortalLevelButton>();
            button_y -= LEVEL_BUTTON_HEIGH;
            if (!string.IsNullOrEmpty(data.eventStr))
            {
                button_y -= LEVEL_BUTTON_ADD_HEIGHT;
            }

            // SelectedQuestData becomes the tap callback and receives the quest and its list index
            // i.
            eventportalbutton.SetData(data, SelectedQuestData, i);
            m_levelButtonList.Add(btn);

            if (data.isExistSubMission == true)
            {
                m_isExistSubmission = true;
            }
        }

        // When normal quests are listed above, the story divider sits 20 units above the cursor
        // and the story buttons start 50 units below it. Example: a cursor at -310 puts the
        // divider at -290 and the first story button at -360.
        float storyBaseY = button_y;
        if (isNormalQuest == true)
        {
            storyBaseY += 20;
            button_y -= 50;
        }


        ArrayList currentDifficultylist = m_questDataDict[gameMgr.GetCurrentDifficultyMode()];
        List<GameObject> storyList = getStoryList(currentDifficultylist, gameMgr.GetCurrentDifficultyMode(), button_y, OnPressedOnlyTalkQuest, ESCAPE_UI_X_POSITION);
        // The divider is added only when there are both normal quests and story buttons. Story
        // buttons are appended last, so their list order matches their y positions.
        if (storyList != null && storyList.Count > 0)
        {
            if (isNormalQuest)
            {
                GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/HightQuiz/UI/EventPortalStoryLine"));
                obj.transform.parent = m_questList.questListRoot.transform;
                obj.transform.localPosition = new Vector3(ESCAPE_UI_X_POSITION, storyBaseY, -1.0f);
                obj.transform.localScale = Vector3.one;

                m_levelButtonList.Add(obj);
            }

            m_levelButtonList.AddRange(storyList);
            button_y -= (80 * storyList.Count);
        }

        // iTween calls OnCompleteListOpen on this object by name, so renaming that method breaks
        // the chain.
        iTween.ScaleTo(
            m_questListObject,
            iTween.Hash(
                "y", 1.0f,
                "time", UI_ANIM_TIME,
                "easetype", iTween.EaseType.easeInQuad,
                "oncomplete", "OnCompleteListOpen",
                "oncompletetarget", gameObject
            )
        );

        SetQuestListMenuActive(true);

        // Slides the portal UI aside, then the character, to make room for the list.
        MoveUIPosition(true);

        m_questList.EnableScrollCamera(true);
    }

    /// <summary>
    ///  クエスト一覧を再設定し表示する
    /// </summary>
    private void ReSetupQuestList()
    {
        // Rebuild after a difficulty switch. Unlike SetupQuestList it destroys the old objects
        // first and places new ones straight at x = 0 with no slide-in. It reopens questListRoot,
        // which SwitchQuestListByMode collapsed, rather than the whole list object.
        isPressBackEnable = false;
        if (m_levelButtonList != null && m_levelButtonList.Count > 0)
        {
            foreach (GameObject obj in m_levelButtonList)
            {
                Destroy(obj);
            }

            m_levelButtonList.Clear();
        }

        GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
        m_questDataDict = gameMgr.GetQuestDataDictByMode();

        if (m_questDataDict.ContainsKey(gameMgr.GetUserDifficultyMode()))
        {
            gameMgr.SetCurrentDifficultyMode(gameMgr.GetUserDifficultyMode());
        }

        if (!m_questDataDict.ContainsKey(gameMgr.GetCurrentDifficultyMode()))
        {
            if (m_questDataDict.ContainsKey(DifficultyMode.Normal))
            {
                SwitchDifficultyMode(DifficultyMode.Normal, true, false);
            }
            else
            {
                SwitchDifficultyMode(DifficultyMode.Easy, true, false);
            }
        }
        
        System.Collections.ArrayList questList = m_questDataDict[gameMgr.GetCurrentDifficultyMode()];
        int cnt = questList.Count;

        Object prefab = Resources.Load("Prefabs/Event/HightQuiz/UI/EventPortalLevelButton");


        float button_y = -80;
        bool isNormalQuest = false;

        for (int i = 0; i < cnt; ++i)
        {
            QuestDataForEventDungeon data = (QuestDataForEventDungeon)questList[i];

            if (data.onlyTalkFlg == 1)
            {
                if (data.clearCount == 0)
                {
                    GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/HightQuiz/UI/EventPortalLevelTalkButton"));
                    obj.transform.parent = m_questList.questListRoot.transform;
                    obj.transform.localPosition = new Vector3(0, button_y, -1.0f);
                    obj.transform.localScale = Vector3.one;

                    EventPortalLevelTalkButton button = obj.GetComponent<EventPortalLevelTalkButton>();
                    button.Open(i, data, OnPressedOnlyTalkQuest, true);

                    button_y -= 80;
                    m_levelButtonList.Add(obj);
                }

                continue;
            }

            isNormalQuest = true;

            GameObject btn = (GameObject)Instantiate(prefab);
            Transform btn_t = btn.transform;
            btn_t.parent = m_questList.questListRoot.transform;
            btn_t.localPosition = new Vector3(0, button_y, -50);
            btn_t.localScale = Vector3.one;
            btn_t.localRotation = Quaternion.identity;


            EventPortalLevelButton eventportalbutton = btn.GetComponent<EventPortalLevelButton>();
            button_y -= LEVEL_BUTTON_HEIGH;
            if (!string.IsNullOrEmpty(data.eventStr))
            {
                button_y -= LEVEL_BUTTON_ADD_HEIGHT;
            }

            eventportalbutton.SetData(data, SelectedQuestData, i);
            m_levelButtonList.Add(btn);

            if (data.isExistSubMission == true)
            {
                m_isExistSubmission = true;
            }
        }

        float storyBaseY = button_y;
        if (isNormalQuest == true)
        {
            storyBaseY += 20;
            button_y -= 50;
        }


        ArrayList currentDifficultylist = m_questDataDict[gameMgr.GetCurrentDifficultyMode()];
        List<GameObject> storyList = getStoryList(currentDifficultylist, gameMgr.GetCurrentDifficultyMode(), button_y, OnPressedOnlyTalkQuest, 0);
        if (storyList != null && storyList.Count > 0)
        {
            if (isNormalQuest)
            {
                GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/HightQuiz/UI/EventPortalStoryLine"));
                obj.transform.parent = m_questList.questListRoot.transform;
                obj.transform.localPosition = new Vector3(0, storyBaseY, -1.0f);
                obj.transform.localScale = Vector3.one;

                m_levelButtonList.Add(obj);
            }

            m_levelButtonList.AddRange(storyList);
            button_y -= (80 * storyList.Count);
        }

        iTween.ScaleTo(
            m_questList.questListRoot,
            iTween.Hash(
                "y", 1.0f,
                "time", UI_ANIM_TIME,
                "easetype", iTween.EaseType.easeInQuad,
                "oncomplete", "OnCompleteReSetupQuestList",
                "oncompletetarget", gameObject
            )
        );
    }


    /// <summary>
    /// Runs when the rebuilt list has reopened: hides the cover shown by SwitchQuestListByMode,
    /// allows back again and passes the new object count to the scroll list.
    /// </summary>
    private void OnCompleteReSetupQuestList()
    {
        isPressBackEnable = true;

        m_portalMgr.HideCover();

        int cnt = m_levelButtonList.Count;
        m_questList.Initialize(cnt, m_questList.questListRoot);
    }

    /// <summary>
    /// ストーリーリストを生成
    /// </summary>
    private List<GameObject> getStoryList(System.Collections.ArrayList list, DifficultyMode mode, float storyBaseY, System.Action<QuestDataForEventDungeon> onPressedTalkScriptAction, float position_x)
    {
        // Stacks story buttons 80 units apart from storyBaseY: first a prologue button when the
        // current portal has a prologue talk id, then one for each talk-script entry whose pvnWin
        // is not -1. Example: a prologue and two qualifying entries give buttons at storyBaseY, 80
        // below it and 160 below it.
        List<GameObject> rt = new List<GameObject>();

        //プロローグ
        int heightOffset = 0;
        if (GetCurrentInfo().prologeTalkId > 0)
        {
            GameObject btn = getTalkScriptQurstObj(storyBaseY, heightOffset, position_x);
            EventPortalLevelTalkButton talkButton = btn.GetComponent<EventPortalLevelTalkButton>();
            QuestDataForEventDungeon data = new global::QuestDataForEventDungeon();
            data.title = GameString.GetString("TALK_PROLOGUE");
            data.subTitle = GameString.GetString("TALK_PROLOGUE");
            // Index -1 marks the prologue, which has no entry in the quest list; tapping it goes
            // to OnPressedPlrologe.
            talkButton.Open(-1, data, OnPressedPlrologe, false);
            rt.Add(btn);

            ++heightOffset;
        }

        for (int i = 0; i < list.Count; i++)
        {
            QuestDataForEventDungeon portalData = (QuestDataForEventDungeon)list[i];

            if (!portalData.isTalkScript) continue;
            if (portalData.pvnWin == -1) continue;

            GameObject btn = getTalkScriptQurstObj(storyBaseY, heightOffset, position_x);
            EventPortalLevelTalkButton talkButton = btn.GetComponent<EventPortalLevelTalkButton>();
            // i is the entry's index in the full list, which can differ from the button's position
            // in the stack.
            talkButton.Open(i, (QuestDataForEventDungeon)list[i], OnPressedOnlyTalkQuest, false);
            rt.Add(btn);

            ++heightOffset;
        }


        return rt;
    }



    private GameObject getTalkScriptQurstObj(float storyBaseY, int heightOffset, float position_x)
    {
        // Places a new talk button under the list root, heightOffset slots of 80 units below
        // storyBaseY.
        GameObject btn = (GameObject)Instantiate(Resources.Load("Prefabs/Event/HightQuiz/UI/EventPortalLevelTalkButton"));
        btn.transform.parent = m_questList.questListRoot.transform;
        btn.transform.localPosition = new Vector3(position_x, storyBaseY - (80 * heightOffset), -1.0f);
        btn.transform.localScale = Vector3.one;

        return btn;
    }

    /// <summary>
    /// iTween calls this when the list has opened. Each object slides from x = 600 to 0, starting
    /// 0.3 s after the open and 0.1 s after the object above it, so the third object (i = 2) starts
    /// at 0.5 s. Only the last object's tween names OnCompleteSlideInLevelList.
    /// </summary>
    private void OnCompleteListOpen()
    {
        m_portalMgr.HideCover();

        isPressBackEnable = true;

        int cnt = m_levelButtonList.Count;
        m_questList.Initialize(cnt, m_questList.questListRoot);

        for (int i = 0; i < cnt; i++)
        {
            iTween.MoveTo(
                m_levelButtonList[i],
                iTween.Hash(
                    "x", 0.0f,
                    "islocal", true,
                    "time", UI_ANIM_TIME,
                    "delay", i * 0.1f + 0.3f,
                    "oncomplete", (i != (cnt - 1)) ? "dummy" : "OnCompleteSlideInLevelList",
                    "oncompletetarget", this.gameObject,
                    "easetype", iTween.EaseType.easeInQuad
                )
            );
        }
    }

    /// <summary>
    /// Has no body; it exists under this name because the last button's slide-in tween calls it.
    /// </summary>
    private void OnCompleteSlideInLevelList() { }

    /// <summary>
    /// Creates the menu the first time it is activated. Activating wires the sub-mission button and
    /// the difficulty switch, which gets the current mode and the difficulty keys present;
    /// deactivating resets the switch's open state. The sub-mission button shows only while the
    /// menu is active and some quest has a sub-mission.
    /// </summary>
    public void SetQuestListMenuActive(bool active)
    {
        if (active && m_questListMenu == null)
        {
            CreateQuestListMenu();
        }
        if (m_questListMenu != null)
        {
            if (active)
            {
                m_questListMenu.SetupSubMissionInfoButton(SwitchDisplaySubmissionInfo);
                m_questListMenu.SetupSwitchModeButton(
                    EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode(),
                    m_questDataDict.Keys.ToArray(),
                    null, SwitchDifficultyMode, SwitchModeButton.Direction.UP, true);
            }
            else
            {
                m_questListMenu.ResetModeOpened();
            }
            m_questListMenu.SetActiveSubMissionInfoButton(active && m_isExistSubmission);
        }
    }

    //クエスト一覧メソッド()
    private void CreateQuestListMenu()
    {
        // Parented under the quest list object, so it scales with the list. m_questListObject must
        // already exist, and SetupQuestList creates it before calling.
        GameObject prefab = (GameObject)Instantiate(Resources.Load("Prefabs/Quest/QuestListMenu"));
        m_questListMenu = prefab.GetComponent<QuestListMenu>();
        m_questListMenu.transform.parent = m_questListObject.transform;
        m_questListMenu.transform.localPosition = new Vector3(0.0f, -413.1f, -170.0f);
        m_questListMenu.transform.localScale = new Vector3(0.79f, 0.8f, 1.0f);
    }

    /// <summary>
    /// Handler given to the difficulty switch button. This is a user choice, so the mode is saved
    /// as the user's preference and the list is rebuilt.
    /// </summary>
    private void SwitchDifficultyMode(DifficultyMode newMode)
    {
        SwitchDifficultyMode(newMode, false, true);
    }

    /// <summary>
    /// isUserTrigger saves the mode as the user's preference. isInit false starts the animated
    /// rebuild; true only sets the current mode so the caller can read that mode's list straight
    /// away.
    /// </summary>
    private void SwitchDifficultyMode(DifficultyMode newMode, bool isInit, bool isUserTrigger)
    {
        GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
        if (isUserTrigger)
        {
            gameMgr.SetUserDifficultyMode(newMode);
        }

        gameMgr.SetCurrentDifficultyMode(newMode);

        if (!isInit)
        {
            StartCoroutine(SwitchQuestListByMode());
        }
    }

    /// <summary>
    /// Shows the cover and collapses the list over 0.2 s, then waits 0.3 s so the collapse has
    /// finished before rebuilding. OnCompleteReSetupQuestList removes the cover.
    /// </summary>
    private IEnumerator SwitchQuestListByMode()
    {
        m_portalMgr.ShowCover();
        isPressBackEnable = false;

        iTween.ScaleTo(
            m_questList.questListRoot,
            iTween.Hash(
                "y", 0,
                "time", UI_ANIM_TIME,
                "easetype", iTween.EaseType.easeInQuad
            )
        );

        yield return new WaitForSeconds(0.3f);

        ReSetupQuestList();
    }

    /// <summary>
    /// Opens the scroll root to full height over the given time, with no completion callback.
    /// </summary>
    public void OpenList(float time)
    {
        iTween.ScaleTo(
            m_questList.questListRoot,
            iTween.Hash(
                "y", 1.0f,
                "time", time,
                "easetype", iTween.EaseType.easeInOutQuad
                )
            );
    }

    /// <summary>
    /// Collapses the scroll root to zero height over the given time, with no completion callback.
    /// </summary>
    public void CloseList(float time)
    {
        iTween.ScaleTo(
            m_questList.questListRoot,
            iTween.Hash(
                "y", 0,
                "time", time,
                "easetype", iTween.EaseType.easeInOutQuad
                )
            );
    }

    /// <summary>
    /// Switches each level button to its main info, sub-mission conditions or sub-mission rewards.
    /// Objects without an EventPortalLevelButton, such as talk buttons and the story divider, are
    /// skipped.
    /// </summary>
    public void SwitchDisplaySubmissionInfo(Consts.SUBMISSION_MODE displaySubmissionMode)
    {
        foreach (GameObject obj in m_levelButtonList)
        {
            EventPortalLevelButton logButton = obj.GetComponent<EventPortalLevelButton>();
            if (logButton != null)
            {
                switch (displaySubmissionMode)
                {
                    case Consts.SUBMISSION_MODE.NORMAL:
                        logButton.RequestDisplayMainInfo();
                        break;
                    case Consts.SUBMISSION_MODE.SUBMISSION_TASK:
                        logButton.RequestDisplaySubmissionCondition();
                        break;
                    case Consts.SUBMISSION_MODE.SUBMISSION_REWARD:
                        logButton.RequestDisplaySumissionReward();
                        break;
                }
            }

        }
    }

    /// <summary>
    /// Opens the deck dialog in front of the list at z -400. OnBackDeckDialog is its close callback
    /// and destroys it, and the legend callback hides the rest of the UI through OnTapLegendButton.
    /// While the dialog is open, the back button slides away and the cover is shown.
    /// </summary>
    public void CreateDeckChoiceDialog(QuestDataForEventDungeon questData)
    {
        m_deckChoiceDialogObject = (GameObject)Instantiate(Resources.Load("Prefabs/Event/HightQuiz/UI/EventPortalDeckChoice"));
        Transform t = m_deckChoiceDialogObject.transform;
        t.parent = gameObject.transform;
        t.localPosition = new Vector3(0.0f, 0.0f, -400.0f);
        t.localScale = Vector3.one;

        m_deckChoiceDialog = m_deckChoiceDialogObject.GetComponent<EventPortalDeckChoice>();
        m_deckChoiceDialog.SetOnLegendActiveCallback((isLegend) => { OnTapLegendButton(isLegend); });
        m_deckChoiceDialog.Open(OnBackDeckDialog, questData, m_currentQuestIndex, this);
        m_portalMgr.SetState(EventPortalManager.STATE.NONE);
        MoveCommonUI(true);
    }

    /// <summary>
    /// Ignored while any network request is in progress. The quest is stored on the portal manager
    /// because OnEventDungeonTalkScriptComplete reads it back from there, and a new quest token is
    /// sent with the request.
    /// </summary>
    public void OnPressedOnlyTalkQuest(QuestDataForEventDungeon questData)
    {
        if (NetworkRequestManager.GetInstance().isConnecting())
        {
            return;
        }

        // stageTitle takes the subtitle, as in SelectedQuestData.
        questData.stageTitle = questData.subTitle;
        m_portalMgr.SetQuestData(questData);

        string questToken = Utils.GenerateQuestToken();

        NetworkRequestManager.GetInstance().requestEventDungeonTalkScript(questData, AbstractNetworkAction.userId, questToken, OnEventDungeonTalkScriptComplete);
    }

    /// <summary>
    /// Ignored while a request is running. The talk id comes from GetCurrentInfo, not from the
    /// button's quest data.
    /// </summary>
    private void OnPressedPlrologe(QuestDataForEventDungeon questData)
    {
        if (NetworkRequestManager.GetInstance().isConnecting())
        {
            return;
        }

        NetworkRequestManager.GetInstance().requestEventDungeonPrologTalkScript(GetCurrentInfo().prologeTalkId, AbstractNetworkAction.userId, OnEventDungeonPrologTalkScriptComplete);
    }

    private void OnEventDungeonPrologTalkScriptComplete(int resultu, TalkScriptData talkScriptData)
    {          
        // Plays the prologue only when text came back. The UI is hidden for the talk and restored
        // in its close callback, so the screen stays where it was.
        if (talkScriptData != null && !string.IsNullOrEmpty(talkScriptData.talkText))
        {
            TalkUiActive(false);

            TalkStoryManager.CreateAndOpen(gameObject, () =>
            {
                TalkUiActive(true);
            }, talkScriptData.imgList,
               talkScriptData.soundList, talkScriptData.seList, talkScriptData.talkText,
               true, 0);
        }
    }

    /// <summary>
    /// Puts GameManager into event talk-script mode with the returned scripts and the stored quest,
    /// then moves to the quest scene. The other extra modes are set to NONE so none from an earlier
    /// quest carries over.
    /// </summary>
    private void OnEventDungeonTalkScriptComplete(int resultu, List<TalkScriptData> talkScriptList, bool _presentFlag)
    {
        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
        QuestDataForEventDungeon questData = m_portalMgr.GetQuestData();
        gameManager.SetTalkQuestPresentFlag(_presentFlag);
        gameManager.SetCurrentQuestData(questData);
        gameManager.SetQuestMode(GameManager.QUEST_MODE.EVENT_TALK_SCRIPT);
        gameManager.SetQuestExMode(GameManager.QUEST_EX_MODE.NONE);
        gameManager.SetPvnExMode(GameManager.PVN_EX_MODE.NONE);
        gameManager.SetTalkScriptList(talkScriptList);
        
        m_portalMgr.ChangeSceneToQuest();
    }

    /// <summary>
    /// Starts a switch to the portal at index. It is ignored outside the MAIN scene, for an index
    /// with no info, while a switch is running, and for the current index unless fromInit is set. A
    /// user-driven switch during the tutorial ends the tutorial.
    /// </summary>
    private void ChangePortalMode(int index, CHANGE_TYPE type, bool fromInit = false)
    {
        if(m_portalMgr.GetScene() != EventPortalManager.SCENE.MAIN)    return;

        EventPortalData.PortalInfo info = m_portalMgr.GetPortalInfo(index);
        if (info == null) return;
        if (m_isPortalMoving) return;
        if (!fromInit && m_currentInfoIndex == index) return;

        if (!fromInit && m_isTutolial)
        {
            OnCompleteSlideTutorial();
        }

        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
        // Set and saved before the transition, because OnCompleteInMoveBg reads m_currentInfoIndex
        // to pick the new textures.
        m_currentInfoIndex = index;
        if (gameManager != null)
        {
            PlayersStatus playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
            if (playerStatus != null)
            {
                playerStatus.SetEventPortalIndex(m_currentInfoIndex);
            }
        }

        // OnCompleteOutMoveBg clears this about 0.8 s later, after both 0.4 s background fades.
        m_isPortalMoving = true;
      
        OnCompleteUIEscape(type);
    }

    /// <summary>
    /// Places a copy of the transition effect and fades the transition background in over 0.4 s,
    /// passing the direction on to OnCompleteInMoveBg. LEFT puts the effect at x 1500 tilted 45°,
    /// RIGHT at x -1500 tilted -45°, and CENTER 300 below with no tilt. The right arrow uses LEFT,
    /// so its effect is placed on the right side.
    /// </summary>
    private void OnCompleteUIEscape(CHANGE_TYPE type)
    {
        GameObject effect = (GameObject)Instantiate(m_moveEffect);
        effect.transform.parent = m_moveEffect_LOC;

        float pos_x = 0;
        float rot_z = 0;
        float pos_y = 0;

        if (type == CHANGE_TYPE.LEFT)
        {
            pos_x = 1500.0f;
            rot_z = 45.0f;
        }
        else if (type == CHANGE_TYPE.RIGHT)
        {
            pos_x = -1500.0f;
            rot_z = -45.0f;
        }
        else if (type == CHANGE_TYPE.CENTER)
        {
            pos_y = -300.0f;
        }

        effect.transform.localPosition = new Vector3(pos_x, pos_y, 0.0f);
        Quaternion rotation;
        rotation = new Quaternion();
        rotation = Quaternion.Euler(0, 0, rot_z);
        effect.transform.localRotation = rotation;
        effect.SetActive(true);

        iTween.ColorTo(
            m_moveBG_LOC.gameObject,
            iTween.Hash(
                "a", 1.0f,
                "time", 0.4f,
                "easetype", iTween.EaseType.easeInQuad,
                "oncomplete", "OnCompleteInMoveBg",
                "oncompletetarget", gameObject,
                "oncompleteparams", type
                )
            );
    }

    /// <summary>
    /// Runs once the transition background has fully faded in, and swaps everything tied to the
    /// portal. That covers the character and banner textures, the active label and frame, the
    /// default message, camera rotation, effect and BGM. It then fades the background out over 0.4
    /// s, and OnCompleteOutMoveBg releases the portal lock.
    /// </summary>
    private void OnCompleteInMoveBg(CHANGE_TYPE type)
    {
        m_charaRendere.material.mainTexture = m_portalMgr.ResourceMgr.GetCharaTexture(m_currentInfoIndex);


        m_bannerRendere.material.mainTexture = m_portalMgr.ResourceMgr.GetBannerTexture(m_currentInfoIndex);
        // The banner is moved left of its stored position by half the new texture's width; e.g. a
        // 512-wide texture sits 256 units left of m_currentBannerPos.x.
        m_bannerRendere.transform.localPosition =
               new Vector3(m_currentBannerPos.x - (m_bannerRendere.material.mainTexture.width / 2), m_currentBannerPos.y, m_currentBannerPos.z);

        for (int i = 0; i < 3; i++)
        {
            // Only the entry whose list index equals the portal index stays active; the lists hold
            // slots for portals 0 to 2.
            m_buttonTextList[i].SetActive((i == m_currentInfoIndex));
            m_frameList[i].SetActive((i == m_currentInfoIndex));
        }

        EventPortalData.PortalInfo info = GetCurrentInfo();
        if(info != null)
        {
            // Message entry 0 is the default line; character taps show other entries through
            // OnPlayCharaTapVoice.
            m_charaMessage.Text = Utils.ReplaceReturnCodeToLocal(info.charaMassage[0]);
            Quaternion rot = Quaternion.Euler(0, info.camera_rot_y, 0);
            m_portalMgr.RequestChangeCameraRotation(rot);
            m_portalMgr.RequestChangeEffect(m_currentInfoIndex);

            // Plays the portal's intro track and then its BGM, using the intro length from the
            // portal info.
            EL_Singleton<SoundManager>.GetInstance().PlayBGMwithIntro(
                (SoundManager.BGM)info.introIndex, (SoundManager.BGM)info.bgmIndex, info.introLength);
        }

        // Arrow visibility is worked out again from the portal count.
        CheckArrowButtonEnable();
        iTween.ColorTo(
            m_moveBG_LOC.gameObject,
            iTween.Hash(
                "a", 0.0f,
                "time", 0.4f,
                "easetype", iTween.EaseType.easeInQuad,
                "oncomplete", "OnCompleteOutMoveBg",
                "oncompletetarget", this.gameObject
                )
            );
        
    }

    private void OnCompleteOutMoveBg()
    {
        m_isPortalMoving = false;
    }

    /// <summary>
    /// Releases the portal lock in the same way as OnCompleteOutMoveBg.
    /// </summary>
    private void OnCompleteUICapture()
    {
        m_isPortalMoving = false;
    }
    /// <summary>
    /// Close callback of the deck dialog. Outside a tournament, the back button slides back and the
    /// cover hides when it arrives. Inside one, the cover hides at once and the difficulty button
    /// returns unless the tournament panel is on its quest list. Either way the scene goes back to
    /// level choice and the level buttons slide back to x = 0.
    /// </summary>
    private void OnBackDeckDialog(bool isSelectOK)
    {
        Destroy(m_deckChoiceDialogObject);

            if (m_isExistTournament == false)
            {
                MoveCommonUI(false);
            }
            else
            {
                m_cover.SetActive(false);
                // Saves the cover's state for the legend toggle.
                coverActiveCache = m_cover.activeSelf;
                if (m_eventPortalTonamentUIController != null && m_eventPortalTonamentUIController.state != EventPortalTonamentUIController.STATE.QUESTLIST)
                {
                    m_eventPortalTonamentUIController.SetActiveDifficultyButton(true);
                }
            }
            isPressBackEnable = true;
            m_portalMgr.ChangeScene(EventPortalManager.SCENE.CHOOSE_LEVEL);
            MoveLevelButton(false);
        
    }

    /// <summary>
    /// Moves the back button to x -600 when moving away or to -180 when returning; the cover is
    /// switched only when the move ends, in OnCompleteMoveBackButton.
    /// </summary>
    private void MoveCommonUI(bool isEscape)
    {
        iTween.MoveTo(
            m_backButton,
            iTween.Hash(
                "x", (!isEscape ? -180 : -600),
                "time", UI_ANIM_TIME,
                "oncomplete", "OnCompleteMoveBackButton",
                "oncompletetarget", gameObject,
                "oncompleteparams", isEscape
                )
            );
    }

    /// <summary>
    /// The cover is shown while the back button is away and hidden when it returns; the state is
    /// saved for OnTapLegendButton.
    /// </summary>
    private void OnCompleteMoveBackButton(bool isEscape)
    {
        m_cover.SetActive(isEscape);
        coverActiveCache = m_cover.activeSelf;
    }

    /// <summary>
    /// Turns the menu off and collapses the list object; OnCompleteListHide then destroys the
    /// buttons. If the list object was never created, the buttons are left alone.
    /// </summary>
    public void HideQuestList()
    {
        SetQuestListMenuActive(false);
        if (m_questListObject != null)
        {
            iTween.ScaleTo(
            m_questListObject,
            iTween.Hash(
                "y", 0,
                "time", UI_ANIM_TIME,
                "easetype", iTween.EaseType.easeInQuad,
                "oncomplete", "OnCompleteListHide",
                "oncompletetarget", gameObject
                )
            );
        }
    }

    /// <summary>
    /// Removes the cover, turns off list scrolling and moves the tournament difficulty button.
    /// Every listed object is destroyed, and the destroyed entries stay in m_levelButtonList until
    /// the next SetupQuestList replaces the list.
    /// </summary>
    private void OnCompleteListHide()
    {
        m_portalMgr.HideCover();
        m_questList.EnableScrollCamera(false);
        if (m_eventPortalTonamentUIController != null)
        {
            m_eventPortalTonamentUIController.ChangeDifficultButtonPos(true);
        }
        for (int i = 0; i < m_levelButtonList.Count; i++)
        {
            Destroy(m_levelButtonList[i]);
        }
    }

    /// <summary>
    /// Hides the arrows when moving aside and checks them again when returning. It then slides the
    /// movable UI root to 600 or 0, and MoveChara follows with the same flag when that slide ends.
    /// </summary>
    public void MoveUIPosition(bool isEscape)
    {
        SetActiveArrowButton(!isEscape);

        iTween.MoveTo(
            m_moveUIRoot,
            iTween.Hash(
                "x", !isEscape ? 0 : ESCAPE_UI_X_POSITION,
                "time", UI_ANIM_TIME,
                "islocal", true,
                "oncomplete", "MoveChara",
                "oncompletetarget", gameObject,
                "oncompleteparams", isEscape
                )
            );
    }


    // キャラ
    public void MoveChara(bool isEscape)
    {

        // The character moves to x -800 when moving aside, the opposite way from the UI root, or
        // back to 0.
        iTween.MoveTo(
            m_charaRendere.gameObject,
            iTween.Hash(
                "x", !isEscape ? 0 : -800,
                "time", UI_ANIM_TIME,
                "islocal", true
                )
            );
    }

    /// <summary>
    /// ここだけこの挙動で
    /// </summary>
    /// <param name="isEscape"></param>
    public void MoveUIForTournament(bool isEscape)
    {
        // Moves the UI root and back button together without callbacks, so the cover is not
        // toggled as it is in MoveCommonUI; back is always enabled.
        isPressBackEnable = true;

        iTween.MoveTo(
            m_moveUIRoot,
            iTween.Hash(
                "x", !isEscape ? 0 : ESCAPE_UI_X_POSITION,
                "time", UI_ANIM_TIME,
                "islocal", true
            )
        );

        iTween.MoveTo(
        m_backButton,
        iTween.Hash(
            "x", !isEscape ? -180 : -600,
            "time", UI_ANIM_TIME,
            "islocal", true
        )
    );
    }

    /// <summary>
    /// Arrows are first set to the wanted state. CheckArrowButtonEnable then forces them off when
    /// hiding, or when showing keeps them only if there are at least two portals. Example: a single
    /// portal leaves both arrows hidden.
    /// </summary>
    private void SetActiveArrowButton(bool isActive)
    {
        m_arrowLeft.SetActive(isActive);
        m_arrowRight.SetActive(isActive);
        CheckArrowButtonEnable(!isActive);
    }

    /// <summary>
    /// isForce hides both arrows whatever the portal count.
    /// </summary>
    public void CheckArrowButtonEnable(bool isForce = false)
    {
        if (isForce)
        {
            m_arrowLeft.SetActive(false);
            m_arrowRight.SetActive(false);
            return;
        }

        List<EventPortalData.PortalInfo> infoList = m_portalMgr.EventPortalData.portalInfoList;

        if (infoList.Count >= 2)
        {
            m_arrowLeft.SetActive(true);
            m_arrowRight.SetActive(true);
        }
        else
        {
            m_arrowLeft.SetActive(false);
            m_arrowRight.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the portal info for the current index, or null when the manager has none for it.
    /// </summary>
    public EventPortalData.PortalInfo GetCurrentInfo()
    {
        EventPortalData.PortalInfo info = m_portalMgr.GetPortalInfo(m_currentInfoIndex);

        if(info == null)    return null;
        return info;
    }

    /// <summary>
    /// Slides each listed object to x 600 when moving away or to 0 when returning, each 0.1 s after
    /// the previous one. Each object's button is disabled or enabled so hidden entries cannot be
    /// tapped. When the list exists, the menu is shown only while the buttons are in place.
    /// </summary>
    private void MoveLevelButton(bool isEscape)
    {
        if (m_questList != null)
        {
            SetQuestListMenuActive(!isEscape);
        }

        if (m_levelButtonList == null)  return;

        for (int i = 0; i < m_levelButtonList.Count; i++)
        {
            //HACK: クエストレベル上限がある状態でクエスト進行をすると、NULL参照する
            if (m_levelButtonList[i] == null) continue;

            iTween.MoveTo(
                m_levelButtonList[i],
                iTween.Hash(
                    "x", !isEscape ? 0.0f: ESCAPE_UI_X_POSITION,
                    "time", UI_ANIM_TIME,
                    "delay", 0.1f * i,
                    "islocal", true,
                    "easetype", iTween.EaseType.easeInQuad
                )
            );

            EX2D_Button button = m_levelButtonList[i].GetComponent<EX2D_Button>();
            if (button != null)
            {
                button.ButtonEnable = !isEscape;
            }
        }

    }

    /// <summary>
    /// Tap callback of a level button. The list slides away, back is disabled, and the chosen quest
    /// and index are stored before moving to deck choice and requesting the small card textures.
    /// OnBackDeckDialog enables back again.
    /// </summary>
    public void SelectedQuestData(QuestDataForEventDungeon questData, int questIndex)
    {
        MoveLevelButton(true);

        isPressBackEnable = false;

        questData.stageTitle = questData.subTitle;
        m_currentQuestIndex = questIndex;
        m_portalMgr.SetQuestData(questData);
        m_portalMgr.ChangeScene(EventPortalManager.SCENE.CHOOSE_DECK);
        m_portalMgr.RequestCardSmallTexture();
    }

    /// <summary>
    /// Runs one request at a time: a call made while the state is NETWORK_REQUEST is dropped. A
    /// result that needs the world scene goes there. A negative result opens an error dialog: yes
    /// resets the state and retries by calling this method again, no goes to the fatal scene. On
    /// success onComp runs; both callbacks used with it set the state back to NONE.
    /// </summary>
    public void RequestQuestList(EventPortalData.PortalInfo info, System.Action onComp)
    {
        if (m_portalMgr.GetState() == EventPortalManager.STATE.NETWORK_REQUEST) return;
        m_portalMgr.SetState(EventPortalManager.STATE.NETWORK_REQUEST);

        GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
        NetworkRequestManager.GetInstance().requestListEventDungeon(
            info.eventDuneonId,
            (int result, System.Collections.ArrayList questDataList) =>
            {
                if (gameMgr.IsNeedAreaEventGoToWorld(result) == true)
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
                }
                else
                {
                    if (result < 0)
                    {
                        EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                            DialogManager.TYPE_YESNO,
                            result,
                            (int _result) =>
                            {
                                if (_result == DialogManager.RESULT_YES)
                                {
                                    m_portalMgr.SetState(EventPortalManager.STATE.NONE);
                                    RequestQuestList(info, onComp);
                                }
                                else
                                {
                                    gameMgr.ChangeScene(GameManager.SceneState.FATAL);
                                }
                            },
                            0);
                    }
                    else
                    {
                        OnCompleteRequestQuestList(questDataList, onComp);
                    }
                }
            },
            0);
    }

    /// <summary>
    /// Stores the list in GameManager, where SetupQuestList reads it back through
    /// GetQuestDataDictByMode.
    /// </summary>
    private void OnCompleteRequestQuestList(System.Collections.ArrayList questList, System.Action onComp)
    {
        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
        gameManager.SetQuestDataList(questList);

        onComp.Invoke();
    }

    /// <summary>
    /// Completion step of a tournament portal's quest request. It places the panel under this
    /// object, hides the icons and arrows, and passes the current portal info and
    /// OnCloseCompleteTournamentUI as its close callback. Finally it slides the UI aside and
    /// removes the cover shown by OnPressStartButton.
    /// </summary>
    private void CreateTournamentUI()
    {
        m_portalMgr.SetState(EventPortalManager.STATE.NONE);
        // HACK: 特例
        GameObject prefab = (GameObject)Instantiate(Resources.Load("Prefabs/Event/HightQuiz/UI/EventPortalTournament"));
        m_eventPortalTonamentUIController = prefab.GetComponent<EventPortalTonamentUIController>();
        Transform t = prefab.transform;
        t.parent = gameObject.transform;
        t.localPosition = new Vector3(0.0f, -30.0f, 200.0f);
        t.localScale = Vector3.one;
        t.localRotation = Quaternion.identity;

        SetActiveButtonIcon(false);

        SetActiveArrowButton(false);

        m_eventPortalTonamentUIController.SetupTournamentUI(GetCurrentInfo(), OnCloseCompleteTournamentUI);
        MoveUIForTournament(true);
        m_isExistTournament = true;
        m_portalMgr.HideCover();
    }

    /// <summary>
    /// Looks up the settings for the current difficulty in the current portal's tournamentDict; a
    /// mode with no entry raises KeyNotFoundException.
    /// </summary>
    private EventPortalData.PortalInfo.TournamentUIInfo GetCurrentTournamentInfo()
    {
        EventPortalData.PortalInfo info = GetCurrentInfo();

        GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();
        DifficultyMode mode = gameMgr.GetCurrentDifficultyMode();
        return info.tournamentDict[mode];
    }

    /// <summary>
    /// Close callback of the tournament panel: brings back the arrows, icons and UI and returns to
    /// MAIN, which ChangePortalMode needs.
    /// </summary>
    private void OnCloseCompleteTournamentUI()
    {
        CheckArrowButtonEnable(false);
        SetActiveButtonIcon(true);
        MoveUIForTournament(false);

        m_isExistTournament = false;
        m_portalMgr.ChangeScene(EventPortalManager.SCENE.MAIN);      
    }

    /// <summary>
    /// Shows or hides the scroll list and its menu, setting the scroll camera depth to 1 or -1.
    /// When hiding, it also pauses any iTween running on the listed buttons.
    /// </summary>
    public void AdjustScrollCameraDepthForDisplaying(bool isShow)
    {
        if (m_questList != null)
        {
            // 隠す時は-1 表示する時は1
            float depth = (!isShow) ? -1 : 1;
            m_questList.SetScrollCameraDepth(depth);
        }

        if (m_questListMenu != null)
        {
            m_questListMenu.gameObject.SetActive(isShow);
        }

        if (m_questList != null)
        {
            m_questList.gameObject.SetActive(isShow);
        }

        if (!isShow && m_levelButtonList != null)
        {
            for (int i = 0; i < m_levelButtonList.Count; i++)
            {
                //HACK: クエストレベル上限がある状態でクエスト進行をすると、NULL参照する
                if (m_levelButtonList[i] == null) continue;

                iTween tween = m_levelButtonList[i].GetComponent<iTween>();
                if (tween != null)
                {
                    tween.isPaused = true;
                }
            }
        }
    }

    /// <summary>
    /// Shows or hides the rules button, and the mission icon when it has been created.
    /// </summary>
    public void SetActiveButtonIcon(bool isActive)
    {
        m_ruleButton.SetActive(isActive);
        if (m_missionIcon != null)
        {
            m_missionIcon.SetActive(isActive);
        }
    }

    /// <summary>
    /// Start handler for the current portal, which acts only in MAIN and outside the tutorial. A
    /// NORMAL portal fetches its quests and then builds the list. A TOURNAMENT portal fades out
    /// first, then fetches and builds the tournament panel. Both show the cover, which the later
    /// steps hide; any other portal type does nothing.
    /// </summary>
    private void OnPressStartButton()
    {
        EventPortalData.PortalInfo info = GetCurrentInfo();
        if (m_portalMgr.GetScene() != EventPortalManager.SCENE.MAIN) return;

        if (m_isTutolial)
        {    
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
            return;
        }

        switch ((EventPortalData.PortalInfo.PORTAL_TYPE)(info.portalType))
        {
            case EventPortalData.PortalInfo.PORTAL_TYPE.NORMAL:
                {
                    m_portalMgr.ShowCover();
                    m_portalMgr.ChangeScene(EventPortalManager.SCENE.CHOOSE_LEVEL);
                    RequestQuestList(info, SetupQuestList);
                }
                break;

            case EventPortalData.PortalInfo.PORTAL_TYPE.TOURNAMENT:
                {
                    m_portalMgr.ShowCover();
                    EL_Singleton<FaderManager>.GetInstance().FadeOut_Master( () =>
                        {
                            RequestQuestList(info, CreateTournamentUI);
                        }
                    );
                }
                break;
        }

    }

    /// <summary>
    /// Back is honoured only while m_isPressBackEnable is set; the manager decides which scene to
    /// return to.
    /// </summary>
    private void OnPressBackButton(EX2D_Button button)
    {
        if (m_isPressBackEnable == false) return;
        m_portalMgr.BackScene();
    }

    /// <summary>
    /// Goes to the previous portal with the RIGHT effect, the same as a rightward swipe. Example
    /// with three portals at index 0: GetNextIndex(false) wraps to 2.
    /// </summary>
    private void OnTapLeftArrow(EX2D_Button button)
    {
        ChangePortalMode(GetNextIndex(false), CHANGE_TYPE.RIGHT);
    }

    /// <summary>
    /// Goes to the next portal with the LEFT effect, the same as a leftward swipe.
    /// </summary>
    private void OnTapRightArrow(EX2D_Button button)
    {
        ChangePortalMode(GetNextIndex(true), CHANGE_TYPE.LEFT);
    }

    /// <summary>
    /// Opens the event rules as a notification from the rules path on the server host; the
    /// notification prefab is created before NotificationManager.Open is called. Blocked outside
    /// MAIN and during the tutorial.
    /// </summary>
    private void OnPressedEventRules(EX2D_Button button)
    {
        if (m_portalMgr.GetScene() != EventPortalManager.SCENE.MAIN) return;
        if (m_isTutolial) return;

        UnityEngine.Object prefab = Resources.Load("Prefabs/System/Notification");
        Instantiate(prefab);

        EventPortalData config = m_portalMgr.EventPortalData;
        EL_Singleton<NotificationManager>.GetInstance().Open((AbstractNetworkAction.HOST + config.ruleURL), config.ruleTitle, true);
    }

    /*
     * スワイプ処理
     * 右スワイプで左を表示
     * 左スワイプで右を表示
     */
    public void OnSwipe(TouchCollision.MoveParam param)
    {
        // A swipe must move more than 200 units horizontally; e.g. +250 goes to the previous
        // portal and -150 is ignored.
        if (param.totalMove.x > 200.0f)
        {
            ChangePortalMode(GetNextIndex(false), CHANGE_TYPE.RIGHT);
        }
        else if (param.totalMove.x < -200.0f)
        {
            ChangePortalMode(GetNextIndex(true), CHANGE_TYPE.LEFT);
        }
    }

    /// <summary>
    /// Plays a random tap voice and line with a short bounce. It is refused during the tutorial and
    /// while a voice is playing. The bounce grows the character to 1.05 times m_defaultCharaScale
    /// in 0.1 s and returns it over the next 0.1 s, e.g. scale 1 goes to 1.05 and back.
    /// </summary>
    private void OnTapCharacter(TouchCollision.TouchParam param)
    {
        if (m_isTutolial)
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Cancel);
            return;
        }

        GameObject chara = m_charaRendere.gameObject;

        SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
        if (soundMgr == null) return;
        if (soundMgr.IsPlayingVoice) return;

        // Stops any bounce still running on the character before the new tweens start.
        iTween.Stop(chara);

        // Random.Range with ints excludes the upper bound, so extraCount is 0, 1 or 2 and the
        // count rises by 1 to 3.
        int extraCount = Random.Range(0, 3);
        m_charaTapCount += (1 + extraCount);

        soundMgr.StopVoice(SoundManager.VOICE_PRIORITY.UNKNOWN);

        // 再生に失敗した場合アニメーションしない
        if (OnPlayCharaTapVoice() == false)
        {
            return;
        }

        iTween.ScaleTo(
            chara,
            iTween.Hash(
                "scale", m_defaultCharaScale * 1.05f,
                "islocal", true,
                "time", 0.1f,
                "easetype", iTween.EaseType.easeOutCirc
                )
            );

        iTween.ScaleTo(
        chara,
        iTween.Hash(
            "scale", m_defaultCharaScale,
            "islocal", true,
            "time", 0.1f,
            "delay", 0.1f,
            "easetype", iTween.EaseType.easeInCirc
            )
        );
    }

    /// <summary>
    /// Picks a random voice index, plays "voice_" plus that name, and shows the character message
    /// with the same index. Returns false when there are no voices, no messages, or no message at
    /// that index. In the last case the voice has already started, but the bounce is skipped.
    /// </summary>
    private bool OnPlayCharaTapVoice()
    {
        EventPortalData.PortalInfo info = m_portalMgr.GetPortalInfo(m_currentInfoIndex);
        List<string> voiceList = info.voiceList;
        if (voiceList.Count <= 0) return false;

        int voiceNo = Random.Range(0, voiceList.Count);
        if (voiceNo < 0 || voiceNo >= voiceList.Count) return false;
        EL_Singleton<SoundManager>.GetInstance().StopVoice(SoundManager.VOICE_PRIORITY.PLAYER);
        EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + voiceList[voiceNo], SoundManager.VOICE_GROUP.UI, SoundManager.VOICE_PRIORITY.PLAYER, null);
        List<string> msgList = info.charaMassage;
        if (msgList.Count <= 0) return false;

        int msgNo = voiceNo;
        if (msgNo < 0 || msgNo >= msgList.Count) return false;
        m_charaMessage.Text = Utils.ReplaceReturnCodeToLocal(info.charaMassage[msgNo]);

        return true;
    }

    /// <summary>
    /// Steps the portal index by one with wrap-around: with three portals, up from 2 gives 0 and
    /// down from 0 gives 2.
    /// </summary>
    private int GetNextIndex(bool isUp)
    {
        int previous = m_currentInfoIndex;
        int index = 0;
        List<EventPortalData.PortalInfo> list = m_portalMgr.EventPortalData.portalInfoList;
        int maxIndex = list.Count - 1;

        if (isUp)
        {
            index = previous + 1;
            if (index > maxIndex)
            {
                index = 0;
            }
        }
        else
        {
            index = previous - 1;
            if (index < 0)
            {
                index = maxIndex;
            }
        }

        return index;
    }

    /// <summary>
    /// Switches the shared top and bottom menus and this screen's UI parts together, clearing the
    /// screen for talk scenes and bringing it back afterwards.
    /// </summary>
    private void TalkUiActive(bool isActive)
    {
        GameManager gameManager = EL_Singleton<GameManager>.GetInstance();

        gameManager.ActiveBottomMenu(isActive);
        gameManager.ActiveTopMenu(isActive);

        m_moveUIRoot.SetActive(isActive);
        m_commonUIRoot.SetActive(isActive);
        m_moveBG_LOC.gameObject.SetActive(isActive);
        m_frameTop.SetActive(isActive);
        m_frameBottom.SetActive(isActive);

        if (m_questListObject != null)
        {
            m_questListObject.SetActive(isActive);
        }   
    }

    /// <summary>
    /// Right-edge position worked out from the camera in Initialize.
    /// </summary>
    public Vector3 GetRightBorderRootPos()
    {
        return m_rightBorderRoot.transform.localPosition;
    }

    /// <summary>
    /// Creates the mission icon only when the player's tutorial id is at least 33, missions are
    /// enabled and the event has mission data. It sits under the right border root, and its taps go
    /// to OnPressedMissionIcon.
    /// </summary>
    private void InitializeMissionIcon()
    {
        if ((int)EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId() >= 33
              && EL_Singleton<PlayersStatus>.GetInstance().IsEnableMission())
        {
            if (m_portalMgr.EventPortalData.hasMissionData)
            {
                m_missionIcon = (GameObject)Instantiate(Resources.Load("Prefabs/Mission/MissionIconNotAnim"));
                Transform t = m_missionIcon.transform;
                t.parent = m_rightBorderRoot.transform;
                t.localPosition = new Vector3(-48f, -200f, -10f);
                t.localScale = new Vector3(0.9f, 0.9f, 1.0f);

                MissionIcon potral_Missionicon = m_missionIcon.GetComponent<MissionIcon>();
                if (potral_Missionicon != null)
                {
                    potral_Missionicon.UpdateAppealState();
                    potral_Missionicon.SetAreaFlag(false);
                    //アイコンのタップ処理
                    potral_Missionicon.SetOnPressed( this.OnPressedMissionIcon);
                }
            }
        }
    }

    /// <summary>
    /// Opens the mission screen from MAIN outside the tutorial. Back is off while the screen fades
    /// out and the mission manager is created and shown; its close callback fades back in and
    /// allows back again.
    /// </summary>
    private void OnPressedMissionIcon()
    {
        if (m_portalMgr.GetScene() != EventPortalManager.SCENE.MAIN) return;
        if (m_isTutolial) return;

        if (EL_Singleton<PlayersStatus>.GetInstance().IsEnableMission())
        {

            m_isPressBackEnable = false;
            EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu(() =>
            {
                GameObject mission_object = Instantiate(Resources.Load("Prefabs/Mission/MissionManager")) as GameObject;
                mission_object.transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().gameObject.transform;
                mission_object.transform.localPosition = new Vector3(0, 0, -450);

                EL_Singleton<MissionManager>.GetInstance().Show(() =>
                {
                    EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(null);
                    m_isPressBackEnable = true;
                }, TravelJournalData.MissionEntryScene.EVENT_PORTAL_UI);
            });
        }
    }

    /// <summary>
    /// Destroys the mission manager object if one exists, so it does not outlive this screen.
    /// </summary>
    private void OnDestroy()
    {
        if (EL_Singleton<MissionManager>.GetInstance() != null)
        {
            Destroy(EL_Singleton<MissionManager>.GetInstance().gameObject);
        }

    }

    /// <summary>
    /// Enters the swipe tutorial: shows the tutorial cover and message, starts the looping finger
    /// and hides the rules and mission icons. It ends in OnCompleteSlideTutorial on the first
    /// user-driven portal change.
    /// </summary>
    private void StartSlideTutorial()
    {
        m_tutolialStep = TUTOLIAL_STEP.NOW;

        m_coverForTutolial.SetActive(true);
        m_tutorialText.text = Utils.ReplaceReturnCodeToLocal(m_portalMgr.EventPortalData.tutolialMessage);
        CreateFingerObject();
        SetActiveButtonIcon(false);
    }

    private void CreateFingerObject()
    {
        // The finger is parented under this object and turned by (0, 180, 180) Euler degrees.
        m_finger = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
        Finger finger = m_finger.GetComponent<Finger>();
        finger.Setup(Finger.TYPE.DOWN, false);

        Transform t = m_finger.transform;
        t.parent = gameObject.transform;

        Quaternion rotation;
        rotation = new Quaternion();
        rotation.eulerAngles = new Vector3(0, 180, 180);

        t.localRotation = rotation;

        StartCoroutine(MoveFingerCroutine());
    }

    /// <summary>
    /// Repeats the finger stroke every 1.2 s, which leaves 0.2 s after each 1.0 s move, and stops
    /// once m_tutolialStep is back to NONE.
    /// </summary>
    private IEnumerator MoveFingerCroutine()
    {
        while (m_isTutolial)
        {
            StartMoveFinger();

            yield return new WaitForSeconds(1.2f);
        }
    }

    /// <summary>
    /// Each stroke puts the finger back at x -175 and moves it to x 175.
    /// </summary>
    private void StartMoveFinger()
    {
        Transform t = m_finger.transform;
        t.localPosition = new Vector3(-175, 13.3f, -100);

        iTween.MoveTo(
            m_finger,
            iTween.Hash(
                "x", 175,
                "time", 1.0f,
                "islocal", true,
                "easetype", iTween.EaseType.easeInQuad
                )
            );
    }

    /// <summary>
    /// Ends the tutorial, removing the finger and its cover and bringing the icons back; setting
    /// the step to NONE also ends the finger loop.
    /// </summary>
    private void OnCompleteSlideTutorial()
    {
        m_tutolialStep = TUTOLIAL_STEP.NONE;
        Destroy(m_finger);
        m_coverForTutolial.SetActive(false);
        SetActiveButtonIcon(true);
    }


    /// <summary>
    /// With legend on, hides the frames, cover, UI roots, quest list and tournament panel. With
    /// legend off, shows them again, and the cover goes back to coverActiveCache rather than being
    /// forced on.
    /// </summary>
    public virtual void OnTapLegendButton(bool _isLegend)
    {
        bool active = !_isLegend;
        //　他の部分を消す
        //　フレームを消す
        m_frameTop.SetActive(active);
        m_frameBottom.SetActive(active);
        if (active == false)
        {
            m_cover.SetActive(active);
        }
        else
        {
            m_cover.SetActive(coverActiveCache);
        }
        m_commonUIRoot.SetActive(active);
        m_moveUIRoot.SetActive(active);
        if (m_questListObject != null)
        {
            m_questListObject.SetActive(active);
        }
        if (m_eventPortalTonamentUIController != null)
        {
            if (m_eventPortalTonamentUIController.gameObject != null)
            {
                m_eventPortalTonamentUIController.gameObject.SetActive(active);
            }
        }
    }
}
