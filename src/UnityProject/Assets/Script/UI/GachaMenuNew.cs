/*
 * Runs the gacha list screen. It has three tabs (mate, crystal and event), and each tab shows
 * content built from prefabs under one swipe-scrolled parent, drawn by a camera cropped to the
 * area between two pivots. Changing a tab slides the old content out with iTween, releases it,
 * asks GameManager to prepare data and downloads, builds the new container in the completion
 * callback, and slides it in. m_IsDownloadingCardTexture and a touch mask block input for the
 * whole trip. On the crystal and event tabs, Update counts down a card-rotation timer and drains a
 * queue of timed commands that play one-time button effects and dialogs. Presses on a gacha entry
 * are handed to GachaManager while state is PLAY; a positive result switches scene, and anything
 * else returns to MAIN.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ガチャ一覧画面を操作する為のクラス
/// モデル撮影に強く関わってくるので、各サイズ指定をする場合はかならずレイヤー割り当てをチェックしてください
/// </summary>
public class GachaMenuNew : MonoBehaviour
{
    /// <summary>
    /// 卡片图片种类
    /// </summary>
    private enum CardImage
    {
        /// <summary>
        /// Index into the texture array passed to ShowStatus. BIG is 0, the first element, which
        /// holds the single big image that OnCardPressed requests.
        /// </summary>
        BIG = 0,	//	通常大
        BIG_HIGH,	//	通常高レア大
        BIG_EX01,	//	奇跡大１
        BIG_EX02,	//	奇跡大２
        BIG_EX03,	//	奇跡大３
        MAX
    };

    /// <summary>
    /// Values are compared directly with EX2D_Button.ButtonID in OnPressTabButton, so the tab
    /// buttons must carry 1 for MATE, 2 for CRYSTAL and 3 for EVENT. NONE (0) means no tab content
    /// is built yet, and it makes ChangeTab build at once instead of sliding the old content out.
    /// </summary>
    public enum GACHATAB
    {
        NONE = 0,
        MATE,
        CRYSTAL,
        EVENT
    };

    /// <summary>
    /// Direction the content left in during the tab slide-out. RunInMove reads it to start the
    /// slide-in from the opposite side, and FinishedInAnimation resets it to NONE.
    /// </summary>
    private enum SHIFTTYPE
    {
        NONE = 0,
        LEFT,
        RIGHT
    };

    /// <summary>
    /// MAIN is the only state in which tab, list, card and grab bag presses are accepted. PLAY is
    /// held while a gacha purchase is in flight. The last three states drive the command queue in
    /// Update; WAIT_EVENT_COMMAND pauses the queue until a dialog closes.
    /// </summary>
    private enum STATE
    {
        MAIN = 0,
        PLAY,
        PROCESSING_EVENT_COMMAND,
        WAIT_EVENT_COMMAND,
        FINISH_EVENT_COMMAND
    };

    //	タブ制御オブジェクトの並び
    private enum TABCTRL
    {
        /// <summary>
        /// Indexes m_GachaTabCtrls, so the inspector array must be ordered mate, crystal, event.
        /// The indexes are one lower than GACHATAB because there is no NONE entry.
        /// </summary>
        MATE = 0,
        CRYSTAL,
        EVENT
    };

    /// <summary>
    /// One step of a timed sequence. StartProcess runs the process action once, UpdateTimer is then
    /// called each frame until processTime has elapsed, and the command reports FINISH. Update in
    /// GachaMenuNew moves to the next queued command when the current one is no longer PROCESSING.
    /// </summary>
    public class GachaMenuNewEventCommand
    {
        public enum CommandState
        {
            WAIT = 0,
            PROCESSING,
            FINISH
        };

        /// <summary>
        /// Starts as WAIT (0) because the constructor leaves it at its default value.
        /// </summary>
        private CommandState m_state;
        public Action process;
        private float m_processTimer;
        public float processTime;

        public GachaMenuNewEventCommand()
        {
        }

        public bool IsProcessing()
        {
            return m_state == CommandState.PROCESSING;
        }

        public bool IsFinished()
        {
            return m_state == CommandState.FINISH;
        }

        public CommandState GetCurrentState()
        {
            return m_state;
        }

        /// <summary>
        /// The finish check comes before the increment, so FINISH is reported one call after the
        /// time is reached. With processTime 0, the first call finishes at once. With 0.5 at 60
        /// frames per second, the timer grows by about 0.0167 per call and passes 0.5 after about
        /// 30 calls.
        /// </summary>
        public void UpdateTimer()
        {
            if (m_processTimer >= processTime)
            {
                m_state = CommandState.FINISH;
                return;
            }

            m_processTimer += Time.deltaTime;
        }

        /// <summary>
        /// The state becomes PROCESSING before the action runs. When process is null the command
        /// goes straight to FINISH, and Update dequeues the next command on the following frame.
        /// The timer is reset only on the path that runs an action.
        /// </summary>
        public void StartProcess()
        {
            m_state = CommandState.PROCESSING;
            if (process != null)
            {
                m_processTimer = 0.0f;
                process();
                return;
            }

            m_state = CommandState.FINISH;
        }
    }

    //	スクロールビューの上限
    const float TOP_POS_Y = 150f;
    /// <summary>
    /// Seconds to wait after the scroll settles on a new event section before its BGM starts. A
    /// swipe, a tab press or destruction cancels the wait.
    /// </summary>
    private const float CHANGE_BGM_DELAY = 0.5f;
    private const int INT_UNSET = -1;
    /// <summary>
    /// Seconds between automatic card rotations on the crystal and event tabs. The countdown
    /// restarts from this value after each rotation download, tab build and card preview close.
    /// </summary>
    private const float CHANGE_NEXT_CARD_DELAY_TIME = 4.0f;

    /// <summary>
    /// Local X positions of m_SwipeParent at the end of a slide-out. Content that leaves to one
    /// side enters from the other, so both are also slide-in start points in RunInMove.
    /// </summary>
    private const float LEFT_MAX_POS_X = -600f;
    private const float RIGHT_MAX_POS_X = 600f;
    private const float TAB_ANIMTION_TIME = 0.2f;
    /// <summary>
    /// Heights used by setupGachaOtherInfoAndGetHeight to stack the explain block or detail button,
    /// the agreement and the probability line below each other.
    /// </summary>
    private const float GACHA_AGREEMENT_BASE_HEIGHT = 57f;
    private const float GACHA_OTHER_INFO_BASE_HEIGHT = 32f;
    private const float PROB_INFO_HEIGHT = 10.0f;
    private const float GACHA_CRYSTAL_OTHER_INFO_POS_Y = -350f;
    private const float GACHA_SCROLL_MAX_ADJUST = 120f;
    /// <summary>
    /// Vertical distance between consecutive event containers. GenerateEventGachaContainer adds 150
    /// more when the previous gacha has free ten-shot data, the same amount as
    /// EVENT_GACHA_FREE_10_SHOT_HEIGHT.
    /// </summary>
    private const float EVENT_GACHA_PER_HEIGHT = 600f;
    private const float GACHA_EVENT_OTHER_INFO_POS_Y = 250f;
    private const float GACHA_DETAIL_BUTTON_HEIGHT = 74f;
    /// <summary>
    /// Added to a container's offset to get the scroll position used while its free ten-shot effect
    /// plays.
    /// </summary>
    private const float EVENT_GACHA_FREE_10_SHOT_SCROLL_HEIGHT = 300f;
    public const float EVENT_GACHA_FREE_10_SHOT_HEIGHT = 150f;

    //	Tutorial
    private const float TUTORIAL_FINGER_POS_X = -110f;
    /// <summary>
    /// The finger is placed over the ten-shot button in the ten-shot tutorial; otherwise it sits at
    /// TUTORIAL_FINGER_POS_X.
    /// </summary>
    private const float TUTORIAL_TEN_SHOT_FINGER_POS_X = 115f;
    private const float TUTORIAL_FINGER_POS_Y = -390f;
    private const float TUTORIAL_FINGER_POS_Z = -100f;

    //グラブバックガチャ
    private const float GRAB_BAG_GACHA_HEIGHT_SCROLL_HEIGHT = 300f;
    /// <summary>
    /// Local position of the grab bag effect under the event container's button root.
    /// </summary>
    private readonly Vector3 GRABBAG_GACHA_ASSET_POS = new Vector3(0f, -275f, -30f);

    /// <summary>
    /// Rebuilt by each container builder. It is not a MonoBehaviour, so Update forwards a tick to
    /// it every frame.
    /// </summary>
    private ScrollListWithTouchReleaseController m_swipeListCtr;
    /// <summary>
    /// The two pivots are converted to screen space in Start to get the viewport of
    /// m_ScrollViewCamera.
    /// </summary>
    [SerializeField]
    private Transform m_pivotLeftTop;
    [SerializeField]
    private Transform m_pivotRightBottom;
    [SerializeField]
    private TouchCollision m_touchCollision;
    /// <summary>
    /// Parent of every tab container. iTween moves its local X during tab slides, and it is handed
    /// to each scroll controller, which receives the vertical swipe deltas.
    /// </summary>
    [SerializeField]
    private GameObject m_SwipeParent;
    /// <summary>
    /// Its culling mask is also the layer mask for the touch raycast in OnTouch, so only buttons
    /// this camera draws can be pressed.
    /// </summary>
    [SerializeField]
    private UnityEngine.Camera m_ScrollViewCamera;
    [SerializeField]
    private GameObject m_MateFreeIcon;
    [SerializeField]
    private GachaTabCtrl[] m_GachaTabCtrls;
    [SerializeField]
    private GameObject m_GachaOther;
    [SerializeField]
    private GameObject m_GachaExplain;
    [SerializeField]
    private GameObject m_GachaAgreement;
    /// <summary>
    /// Active exactly while m_IsDownloadingCardTexture is true, because SetIsDowningFlag sets both
    /// together.
    /// </summary>
    [SerializeField]
    private GameObject m_TouchMask;
    [SerializeField]
    private GameObject m_GachaDetailButton;

    /// <summary>
    /// Only the container of m_CurrentGachaTab exists at a time. ReleaseContainerResource destroys
    /// it before the next one is built.
    /// </summary>
    private GameObject m_MateGachaContainer;
    private GameObject m_CrystalGachaContainer;
    /// <summary>
    /// One object per displayed event gacha, in scroll order. Its index is the section index passed
    /// to OnFinishedMove and ChangeBGM.
    /// </summary>
    private List<GameObject> m_EventGachaContainer = new List<GameObject>();

    /// <summary>
    /// Index in m_EventGachaContainer whose BGM is playing. OnFinishedMove does not restart the
    /// music when the scroll settles on this same index.
    /// </summary>
    private int m_PlayingBgmIdx;
    /// <summary>
    /// m_CurrentGachaTab is the tab whose content is built. m_NextGachaTab holds the requested tab
    /// from ChangeTab until GenerateContainerByCurrentTag has dispatched the build, and is then
    /// reset to NONE.
    /// </summary>
    private GACHATAB m_CurrentGachaTab;
    private GACHATAB m_NextGachaTab;
    /// <summary>
    /// Starts as MAIN (0). Changed through ChangeState by the command queue and set directly to
    /// PLAY by purchase presses.
    /// </summary>
    private STATE state;

    /// <summary>
    /// Set in init. Until then, card rotation requests are not sent.
    /// </summary>
    private GameManager gameMgr;

    /// <summary>
    /// True from a ChangeTab that needs a slide until FinishedInAnimation. It blocks tab and card
    /// presses and tells RunInMove to slide the new content in.
    /// </summary>
    private bool m_IsRunningChangeTabAnimation;
    private SHIFTTYPE m_CurrentShiftType;
    /// <summary>
    /// Pending delayed BGM change started by OnFinishedMove. It is kept so that a swipe, a tab
    /// press or OnDestroy can stop it.
    /// </summary>
    private Coroutine m_ChangeBgmWithDelay;

    //	Change Card
    private float m_ChangeCardTime = CHANGE_NEXT_CARD_DELAY_TIME;
    /// <summary>
    /// Also serves as the general busy flag: it is set for tab changes and rotation downloads.
    /// While it is true, Update does not advance the queue or timer, and tab and card presses are
    /// ignored.
    /// </summary>
    private bool m_IsDownloadingCardTexture;
    /// <summary>
    /// True while the card status view from OnCardPressed is open; it pauses Update's card logic.
    /// </summary>
    private bool m_IsShowingCardStatusDetail;
    /// <summary>
    /// True while the detail web view opened by OnPressDetailButton is shown; it pauses Update and
    /// blocks tab and card presses.
    /// </summary>
    private bool m_IsShowGachaDetail;
    /// <summary>
    /// Set only by OnEventCardArrowPressed, so the download callback animates just that container.
    /// When it is null, the callback animates every event container.
    /// </summary>
    private GachaEventContainer m_TargetGachaEventContainer;

    /// <summary>
    /// Height of the info block below the tab content, as computed by UpdateGachaOtherInfo. The
    /// container builders add it to their scroll range.
    /// </summary>
    private float m_OtherInfoHeight;

    // Event Gacha Command
    private Queue<GachaMenuNewEventCommand> m_commandQueue;
    /// <summary>
    /// Command currently running from m_commandQueue, or null before the first dequeue and after
    /// the queue finishes.
    /// </summary>
    private GachaMenuNew.GachaMenuNewEventCommand m_currentGachaEventCommand;

    /// <summary>
    /// Touch, swipe and release events are routed to OnTouch, OnSwipe and OnReleased by name. The
    /// scroll camera is then cropped so that it draws only the area between the two pivots at the
    /// same scale as the UI camera.
    /// </summary>
    void Start()
    {
        //	スワイプ＆リリース時のイベント発生
        m_touchCollision.Initialize(gameObject, "OnTouch", "OnSwipe", "OnReleased");

        // Pivot positions are taken through the UI camera, so the crop follows wherever the UI
        // places the pivots on screen.
        UnityEngine.Camera camera = EL_Singleton<GameManager>.GetInstance().UICamera;
        Vector3 leftTopPosition = camera.WorldToScreenPoint(m_pivotLeftTop.position);
        Vector3 rightBottomPosition = camera.WorldToScreenPoint(m_pivotRightBottom.position);
        // The viewport origin is bottom-left, so the rect starts at the bottom-right pivot's y,
        // and its height is the top y minus the bottom y, all divided by the screen size. Example:
        // on a 1000-pixel-high screen, pivots at y 800 and 300 give y 0.3 and height 0.5.
        Rect rect = new Rect(
            leftTopPosition.x / Screen.width,
            rightBottomPosition.y / Screen.height,
            (rightBottomPosition.x - leftTopPosition.x) / Screen.width,
            (leftTopPosition.y - rightBottomPosition.y) / Screen.height
            );
        m_ScrollViewCamera.rect = rect;
        // Scaling by the rect height keeps world units per pixel equal to the UI camera's.
        // Example: UI size 5 with rect height 0.5 gives 2.5, so half the screen height shows half
        // the world height.
        m_ScrollViewCamera.orthographicSize = camera.orthographicSize * rect.height;
    }

    private void Update()
    {
        // The scroll controller is ticked before the busy check, so scroll movement keeps updating
        // during downloads and previews.
        if (m_swipeListCtr != null)
        {
            m_swipeListCtr.Update();
        }

        //	Change Card
        if (m_IsDownloadingCardTexture || m_IsShowingCardStatusDetail || m_IsShowGachaDetail)
        {
            // While a download, a card preview or the detail view is open, neither the command
            // queue nor the rotation countdown moves, so the timer pauses instead of running out.
            return;
        }

        //	Change Card
        if (m_CurrentGachaTab == GACHATAB.CRYSTAL || m_CurrentGachaTab == GACHATAB.EVENT)
        {
            // Command state machine. Any state other than the three command states (normally MAIN)
            // moves to PROCESSING when commands are queued and to FINISH otherwise. PROCESSING
            // runs commands one at a time. WAIT idles until a dialog close sets PROCESSING again.
            // FINISH re-enables swipe, drops the queue and returns to MAIN.
            if (m_commandQueue != null)
            {
                switch (state)
                {
                    case STATE.PROCESSING_EVENT_COMMAND:
                        // While the current command is still timing, the method returns here, so
                        // the card rotation countdown below does not run during a command.
                        if (m_currentGachaEventCommand != null && m_currentGachaEventCommand.IsProcessing())
                        {
                            m_currentGachaEventCommand.UpdateTimer();
                            return;
                        }

                        // The next command starts in the same frame it is dequeued. A null entry
                        // is skipped, and the loop continues next frame. An empty queue ends the
                        // sequence.
                        if (m_commandQueue.Count > 0)
                        {
                            m_currentGachaEventCommand = m_commandQueue.Dequeue();
                            if (m_currentGachaEventCommand != null)
                            {
                                m_currentGachaEventCommand.StartProcess();
                            }
                        }
                        else
                        {
                            ChangeState(STATE.FINISH_EVENT_COMMAND);
                        }
                        break;
                    // Nothing happens here; the close callback of the thanks dialog queued by
                    // CreateGachaEventCommandFree10Shot moves the state back to PROCESSING.
                    case STATE.WAIT_EVENT_COMMAND:
                        break;
                    // Ends the sequence. Swipe is re-enabled and FinishMove is called on the
                    // scroll controller.
                    case STATE.FINISH_EVENT_COMMAND:
                        if (m_swipeListCtr != null)
                        {
                            m_swipeListCtr.SetEnableSwipe(true);
                            m_swipeListCtr.FinishMove();
                        }
                        // Clearing the queue stops the state machine from running again until a
                        // container builder enqueues new commands and creates a fresh queue.
                        m_commandQueue = null;
                        m_currentGachaEventCommand = null;
                        ChangeState(STATE.MAIN);
                        break;
                    default:
                        if (m_commandQueue.Count > 0)
                        {
                            ChangeState(STATE.PROCESSING_EVENT_COMMAND);
                        }
                        else
                        {
                            ChangeState(STATE.FINISH_EVENT_COMMAND);
                        }
                        break;
                }
            } 

            // Rotation fires when the countdown drops to 0.1 or below, not 0. Example: from 4.0 at
            // 60 frames per second, it fires after about 3.9 seconds.
            if (m_ChangeCardTime <= 0.1f)
            {
                //	Change Card Update Setting
                SetIsDowningFlag(true);
                // Reset here and again in the download callback. Update returns early while the
                // busy flag is set, so the next countdown effectively starts when the download
                // finishes.
                m_ChangeCardTime = CHANGE_NEXT_CARD_DELAY_TIME;

                switch (m_CurrentGachaTab)
                {
                    case GACHATAB.CRYSTAL:
                        if (m_CrystalGachaContainer != null)
                        {
                            GachaCrystalContainer container = m_CrystalGachaContainer.GetComponent<GachaCrystalContainer>();
                            if (container != null)
                            {
                                // The container advances its own card index and returns it. The
                                // download callback then tells the container to start showing that
                                // card.
                                GetNextCrystalCardTextureAndDownload(container.IncrementIdxAndReturn());
                            }
                        }
                        break;
                    case GACHATAB.EVENT:
                        if (m_EventGachaContainer != null && m_EventGachaContainer.Count > 0)
                        {
                            // Collects the next card of every event container into one request.
                            // Pairs equal to the default value (key 0, null data) are treated as
                            // "nothing to show" and left out. m_TargetGachaEventContainer stays
                            // null, so the callback animates all containers.
                            List<KeyValuePair<int, GachaEventDisplayData>> targetData = new List<KeyValuePair<int, GachaEventDisplayData>>();
                            for (int i = 0; i < m_EventGachaContainer.Count; i++)
                            {
                                GameObject eventGachaObject = m_EventGachaContainer[i];
                                if (eventGachaObject != null)
                                {
                                    GachaEventContainer eventGachaContainer = eventGachaObject.GetComponent<GachaEventContainer>();
                                    if (eventGachaContainer != null)
                                    {
                                        KeyValuePair<int, GachaEventDisplayData> tmp = eventGachaContainer.IncrementIdxAndReturnData();
                                        if (!tmp.Equals(default(KeyValuePair<int, GachaEventDisplayData>)))
                                        {
                                            targetData.Add(tmp);
                                        }
                                    }
                                }
                            }
                            GetNextEventCardTextureAndDownload(targetData);
                        }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                //	Loop Timer Update
                m_ChangeCardTime -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Single place where the command states are set. The purchase paths write state directly.
    /// </summary>
    void ChangeState(STATE nextState)
    {
        state = nextState;
    }

    /// <summary>
    /// クリスタルじゃなかったら変更
    /// 次のカードに変更する用
    /// </summary>
    /// <param name="idx"></param>
    public void OnCrystalCardArrowPressed(int idx)
    {
        // The busy flag is set before the request so that the touch mask blocks further presses
        // until OnFinishedDownloadCrystalCardResourceByChangeCard clears it.
        SetIsDowningFlag(true);
        GetNextCrystalCardTextureAndDownload(idx);
    }

    /// <summary>
    /// Asks GameManager to prepare the card at idx. The result arrives in
    /// OnFinishedDownloadCrystalCardResourceByChangeCard.
    /// </summary>
    private void GetNextCrystalCardTextureAndDownload(int idx)
    {
        if (gameMgr != null)
        {
            gameMgr.PrepareCrystalGachaByChangeCard(OnFinishedDownloadCrystalCardResourceByChangeCard, idx);
        }
    }

    /// <summary>
    /// On success the crystal container animates to the prepared card. On failure the card stays as
    /// it was, and in both cases the countdown restarts and the busy flag clears, so a failed
    /// download is simply retried at the next rotation.
    /// </summary>
    private void OnFinishedDownloadCrystalCardResourceByChangeCard(bool isFinished)
    {
        //	開始
        if (isFinished && m_CrystalGachaContainer != null)
        {
            GachaCrystalContainer container = m_CrystalGachaContainer.GetComponent<GachaCrystalContainer>();
            if (container != null)
            {
                container.StartChangeCard();
            }
        }

        //	Clear Timer
        m_ChangeCardTime = CHANGE_NEXT_CARD_DELAY_TIME;
        SetIsDowningFlag(false);
    }

    /// <summary>
    /// イベントだったら変更
    /// 次のカードに変更する用
    /// </summary>
    /// <param name="idx"></param>
    public void OnEventCardArrowPressed(GachaEventContainer container, GachaEventDisplayData data, int idx)
    {
        // Shows the touch mask and blocks card and tab presses until the download callback clears
        // the flag.
        SetIsDowningFlag(true);
        // Makes the callback animate only this container instead of every event container.
        m_TargetGachaEventContainer = container;
        List<KeyValuePair<int, GachaEventDisplayData>> targetDataAndIdx = new List<KeyValuePair<int, GachaEventDisplayData>>();
        // Wrapped in a one-element list because the same GameManager request also serves the
        // multi-container rotation in Update.
        targetDataAndIdx.Add(new KeyValuePair<int, GachaEventDisplayData>(idx, data));
        GetNextEventCardTextureAndDownload(targetDataAndIdx);
    }

    /// <summary>
    /// 次のカードに変更する用
    /// </summary>
    /// <param name="_targetDataAndIdx"></param>
    public void GetNextEventCardTextureAndDownload(List<KeyValuePair<int, GachaEventDisplayData>> _targetDataAndIdx)
    {
        // Forwards the request to GameManager; OnFinishedDownloadEventCardResourceByChangeCard
        // receives the result.
        if (gameMgr != null)
        {
            //	テクスチャダウンロードのリクエスト
            gameMgr.PrepareEventGachaByChangeCard(OnFinishedDownloadEventCardResourceByChangeCard, _targetDataAndIdx);
        }
    }

    /// <summary>
    /// On success, either the container from an arrow press or every event container starts its
    /// card change. Like the crystal callback, it always restarts the countdown and clears the busy
    /// flag.
    /// </summary>
    private void OnFinishedDownloadEventCardResourceByChangeCard(bool isFinished)
    {
        if (isFinished)
        {
            // The target is cleared after use, so the next automatic rotation animates every
            // container again.
            if (m_TargetGachaEventContainer != null)
            {
                m_TargetGachaEventContainer.StartChangeCard();
                m_TargetGachaEventContainer = null;
            }
            else if (m_EventGachaContainer != null)
            {
                for (int i = 0; i < m_EventGachaContainer.Count; i++)
                {
                    GameObject eventGachaObject = m_EventGachaContainer[i];
                    if (eventGachaObject != null)
                    {
                        GachaEventContainer container = eventGachaObject.GetComponent<GachaEventContainer>();
                        container.StartChangeCard();
                    }
                }
            }
        }

        //	Clear Timer
        m_ChangeCardTime = CHANGE_NEXT_CARD_DELAY_TIME;
        SetIsDowningFlag(false);
    }

    /// <summary>
    /// Entry point. If the bottom menu reports the gacha as unavailable, it shows a dialog and goes
    /// back to the world scene. Otherwise it stores GameManager for the card-change requests, then
    /// picks the first tab. The tutorial gets crystal only, with mate greyed and event hidden. With
    /// no event gacha, the event tab is hidden and crystal opens. Otherwise the requested tab
    /// (EVENT by default) opens.
    /// </summary>
    public void init(GACHATAB currentTag = GACHATAB.EVENT)
    {
        //ガチャメニュー表示可能かをチェック
        BottomMenuManager bottomMenu = EL_Singleton<BottomMenuManager>.GetInstance();
        // A missing BottomMenuManager does not block the screen; only an explicit refusal does.
        if (bottomMenu != null && !bottomMenu.CheckButtonEnableGacha())
        {
            //ガチャ表示不可の為戻る
            Instantiate(Resources.Load("Prefabs/System/Dialog"));
            // Closing the dialog moves to the world scene; this menu builds no tab in that case.
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(1, null, GameString.GetString("GACHA_OMIT"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
                (int result) =>
                {
                    EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
                }
            );
            return;
        }

        //	Change Card
        gameMgr = EL_Singleton<GameManager>.GetInstance();

        //	Change Tab For Tutorial
        if (!EL_Singleton<GachaManager>.GetInstance().IsTutorial())
        {
            // The free icon on the mate tab is shown only when GameManager reports a free gacha.
            m_MateFreeIcon.SetActive(EL_Singleton<GameManager>.GetInstance().IsGachaFree());
        }
        else
        {
            m_GachaOther.SetActive(false);
            m_MateFreeIcon.SetActive(false);

            //	From Pickup to Crystal Only
            EX2D_Button mateButton = m_GachaTabCtrls[(int)TABCTRL.MATE].gameObject.GetComponent<EX2D_Button>();
            // The mate tab stays visible but is greyed out.
            Utils.SetButtonEnableWithGrayScale(mateButton);

            // Hidden before ChangeTab, so RefreshTabSprite skips the event tab because it checks
            // activeSelf.
            m_GachaTabCtrls[(int)TABCTRL.EVENT].gameObject.SetActive(false);

            ChangeTab(GACHATAB.CRYSTAL);
            return;
        }

        //	イベントが無い場合は常設にして、イベントタブは消す
        if (!gameMgr.HasEventGacha())
        {
            // Same hiding as in the tutorial path; crystal becomes the first tab.
            m_GachaTabCtrls[(int)TABCTRL.EVENT].gameObject.SetActive(false);
            ChangeTab(GACHATAB.CRYSTAL);
            return;
        }

        ChangeTab(currentTag);
    }

    /// <summary>
    /// Starts a tab switch. The busy flag set here is cleared by RunInMove when no slide is
    /// running, or by FinishedInAnimation after the slide-in. When no tab is built yet (current
    /// NONE), the new content is built at once; otherwise the old content slides out first.
    /// </summary>
    private void ChangeTab(GACHATAB currentTag)
    {
        SetIsDowningFlag(true);
        m_NextGachaTab = currentTag;
        // Records the chosen tab in GameManager before any content is built.
        EL_Singleton<GameManager>.GetInstance().SetCurrentGachaTab(currentTag);
        // RefreshTabSprite reads m_NextGachaTab, so the tab must be stored first.
        RefreshTabSprite();

        // m_IsRunningChangeTabAnimation stays false on this path, so RunInMove skips the slide-in
        // after the build.
        if (m_CurrentGachaTab == GACHATAB.NONE)
        {
            UpdateOtherInfoAndGenerateContainer();
            return;
        }

        m_IsRunningChangeTabAnimation = true;
        RunChangeTabAnimation();
    }

    /// <summary>
    /// The slide direction follows tab order mate, crystal, event. Moving to a tab further right
    /// sends the content left, and moving further left sends it right. Examples: crystal to event
    /// slides left; crystal to mate slides right; from event, both other tabs lie to the left, so
    /// it slides right.
    /// </summary>
    private void RunChangeTabAnimation()
    {
        switch (m_CurrentGachaTab)
        {
            case GACHATAB.MATE:
                // The slide starts only when a mate container exists; in the tutorial none is
                // built.
                if (m_MateGachaContainer != null)
                {
                    RunShiftAnimation(SHIFTTYPE.LEFT);
                }
                break;
            case GACHATAB.CRYSTAL:
                if (m_NextGachaTab == GACHATAB.MATE)
                {
                    RunShiftAnimation(SHIFTTYPE.RIGHT);
                }
                else
                {
                    RunShiftAnimation(SHIFTTYPE.LEFT);
                }
                break;
            case GACHATAB.EVENT:
                RunShiftAnimation(SHIFTTYPE.RIGHT);
                break;
            // With no current tab there is nothing to slide, so the content is built at once and
            // both flags clear here.
            default:
                UpdateOtherInfoAndGenerateContainer();
                m_IsRunningChangeTabAnimation = false;
                SetIsDowningFlag(false);
                break;
        }
    }

    /// <summary>
    /// Turns on the GameManager loading display until RunInMove. iTween calls FinishedExitMove on
    /// this object by name when the tween ends. isLocal makes x a local position under the parent.
    /// </summary>
    private void RunShiftAnimation(SHIFTTYPE type)
    {
        EL_Singleton<GameManager>.GetInstance().SetLoading(true);
        //	シフト方向に画面ごと移動する
        m_CurrentShiftType = type;
        iTween.MoveTo(m_SwipeParent, iTween.Hash("x", (type == SHIFTTYPE.LEFT) ? LEFT_MAX_POS_X : RIGHT_MAX_POS_X,
                                                 "time", TAB_ANIMTION_TIME,
                                                 "isLocal", true,
                                                 "easetype", iTween.EaseType.easeOutQuad,
                                                 "oncomplete", "FinishedExitMove",
                                                 "oncompletetarget", this.gameObject));
    }

    /// <summary>
    /// The old content is now off screen, so it can be released and the new content built without
    /// being seen.
    /// </summary>
    private void FinishedExitMove()
    {
        UpdateOtherInfoAndGenerateContainer();
    }

    /// <summary>
    /// Called after a container is built: at once for mate, and from the download callback for
    /// crystal and event. It always turns loading off. Without a running tab animation it only
    /// clears the busy flag.
    /// </summary>
    private void RunInMove()
    {
        EL_Singleton<GameManager>.GetInstance().SetLoading(false);
        //	Tab変更アニメーションが走っていない
        if (!m_IsRunningChangeTabAnimation)
        {
            SetIsDowningFlag(false);
            return;
        }
        Vector3 newPos = m_SwipeParent.transform.localPosition;
        // The new content enters from the side opposite the exit. Example, crystal to event: the
        // old content leaves to -600, the event content is placed at +600 and tweens to 0.
        switch (m_CurrentShiftType)
        {
            case SHIFTTYPE.NONE:
                newPos.x = 0.0f;
                break;
            case SHIFTTYPE.LEFT:
                newPos.x = RIGHT_MAX_POS_X;
                break;
            case SHIFTTYPE.RIGHT:
                newPos.x = LEFT_MAX_POS_X;
                break;
        }
        m_SwipeParent.transform.localPosition = newPos;
        iTween.MoveTo(m_SwipeParent, iTween.Hash("x", 0,
                                                 "time", TAB_ANIMTION_TIME,
                                                 "isLocal", true,
                                                 "easetype", iTween.EaseType.easeOutQuad,
                                                 "oncomplete", "FinishedInAnimation",
                                                 "oncompletetarget", this.gameObject));
    }

    /// <summary>
    /// End of the whole tab change: the slide and busy flags clear here, and presses are accepted
    /// again.
    /// </summary>
    private void FinishedInAnimation()
    {
        m_CurrentShiftType = SHIFTTYPE.NONE;
        m_IsRunningChangeTabAnimation = false;
        SetIsDowningFlag(false);
    }

    /// <summary>
    /// The info block is set up first so that m_OtherInfoHeight is ready for the scroll ranges the
    /// container builders compute.
    /// </summary>
    private void UpdateOtherInfoAndGenerateContainer()
    {
        UpdateGachaOtherInfo();
        GenerateContainerByCurrentTag();
    }

    /// <summary>
    /// Releases the old tab's content, then builds the content for m_NextGachaTab. The mate build
    /// is synchronous; crystal and event wait for GameManager's preparation callbacks, which keep
    /// the busy flag set until they finish.
    /// </summary>
    private void GenerateContainerByCurrentTag()
    {
        //	Change Card Reset
        m_ChangeCardTime = CHANGE_NEXT_CARD_DELAY_TIME;

        // ReleaseContainerResource uses the old m_CurrentGachaTab and then copies m_NextGachaTab
        // into it, so it must run before the switch and before m_NextGachaTab is reset below.
        ReleaseContainerResource();
        switch (m_NextGachaTab)
        {
            case GACHATAB.MATE:
                GenerateMateGachaContainer();
                RunInMove();
                break;
            case GACHATAB.CRYSTAL:
                // GenerateCrtytalGachaContainer builds the content and calls RunInMove once the
                // preparation finishes.
                gameMgr.PrepareCrystalGacha(GenerateCrtytalGachaContainer);
                //	Wait isDowningCardImage Finish.
                break;
            case GACHATAB.EVENT:
                // The back button is off while event preparation runs; GenerateEventGachaContainer
                // turns it back on as its first step.
                EL_Singleton<EX2D_GUIController>.GetInstance().SetEnableBackButton(false);
                gameMgr.PrepareMultiEventGacha(GenerateEventGachaContainer);
                //	Wait isDowningCardImage Finish.
                break;
        }

        // Reset after dispatch; the preparation callbacks do not read m_NextGachaTab.
        m_NextGachaTab = GACHATAB.NONE;
    }

    /// <summary>
    /// Destroys whatever the current tab built and releases its resources, then releases the gacha
    /// voice group. Finally the current tab becomes the requested one.
    /// </summary>
    private void ReleaseContainerResource()
    {
        switch (m_CurrentGachaTab)
        {
            case GACHATAB.MATE:
                if (m_MateGachaContainer != null)
                {
                    GachaMateContainer container = m_MateGachaContainer.GetComponent<GachaMateContainer>();
                    if (container != null)
                    {
                        container.ReleaseMateGachaResource();
                    }

                    // The container's resources are released before its GameObject is destroyed.
                    UnityEngine.Object.Destroy(m_MateGachaContainer);
                }
                m_MateGachaContainer = null;
                break;
            case GACHATAB.CRYSTAL:
                if (m_CrystalGachaContainer != null)
                {
                    GachaCrystalContainer container = m_CrystalGachaContainer.GetComponent<GachaCrystalContainer>();
                    if (container != null)
                    {
                        container.ReleaseCrystalGachaResource();
                    }

                    UnityEngine.Object.Destroy(m_CrystalGachaContainer);
                }
                m_CrystalGachaContainer = null;
                break;
            case GACHATAB.EVENT:
                if (m_EventGachaContainer != null && m_EventGachaContainer.Count > 0)
                {
                    for (int i = 0; i < m_EventGachaContainer.Count; i++)
                    {
                        GameObject eventGachaObject = m_EventGachaContainer[i];
                        // Each event object is expected to carry a GachaEventContainer; its
                        // resources are released before the object is destroyed.
                        GachaEventContainer container = eventGachaObject.GetComponent<GachaEventContainer>();
                        container.ReleaseEventGachaResource();
                        UnityEngine.Object.Destroy(eventGachaObject);
                        eventGachaObject = null;
                    }
                    // The list is emptied so that a later build starts indexing from 0 again.
                    m_EventGachaContainer.Clear();
                }
                break;
            default:
                break;
        }

        //ガチャ用のボイスを開放処理
        EL_Singleton<SoundManager>.GetInstance().ReleaseVoiceHolderByGroup(SoundManager.VOICE_GROUP.Gacha);
        // After a failed download, DownloadFaildChangeToMate has set the current tab to NONE, so
        // nothing is released before the mate tab is built.
        m_CurrentGachaTab = m_NextGachaTab;
    }

    /// <summary>
    /// Stacks the info elements downward from local y 0 and returns their total height. Example
    /// with the detail button and probability info: the button sits at -32, giving 106; the
    /// agreement sits at -106, giving 163; probability adds 10, for 173.
    /// </summary>
    private float setupGachaOtherInfoAndGetHeight(GachaMenuNew.GACHATAB target)
    {
        float height = GACHA_OTHER_INFO_BASE_HEIGHT;

        // A non-empty detail URL for the tab replaces the explain block with the detail button.
        if (IsDisplayGachaDetailButton(target))
        {
            m_GachaExplain.SetActive(false);
            m_GachaDetailButton.SetActive(true);
            m_GachaDetailButton.transform.localPosition = new Vector3(0f, -height, -1f);
            height += GACHA_DETAIL_BUTTON_HEIGHT;
        }
        else
        {
            GachaExplainData explainData = EL_Singleton<GameManager>.GetInstance().GetGachaExplainData();
            if (explainData != null)
            {
                m_GachaExplain.SetActive(true);
                m_GachaExplain.transform.localPosition = new Vector3(0f, -height, -1f);
                GachaList_explain explain = m_GachaExplain.GetComponent<GachaList_explain>();
                if (explain != null)
                {
                    // The explain component lays itself out and returns the height it takes.
                    height += explain.Setup(explainData);
                }
            }
            else
            {
                m_GachaExplain.SetActive(false);
            }

            m_GachaDetailButton.SetActive(false);
        }

        // The agreement always follows whichever block was placed above it.
        m_GachaAgreement.transform.localPosition = new Vector3(0f, -height, -1f);
        height += GACHA_AGREEMENT_BASE_HEIGHT;

        GachaProbInfo probData = EL_Singleton<GameManager>.GetInstance().GetGachaProbInfo();
        if (probData != null)
        {
            GachaList_agreement agreement = m_GachaAgreement.GetComponent<GachaList_agreement>();
            if (agreement != null)
            {
                agreement.ActivateProbability(probData);
                // The extra height is added only when the agreement component exists and has been
                // given the probability data.
                height += PROB_INFO_HEIGHT;
            }
        }

        // Hidden here; the crystal and event builders show and position it after their content
        // exists.
        m_GachaOther.SetActive(false);
        return height;
    }

    /// <summary>
    /// Builds the mate container synchronously at the top of the scroll area. It stores the single
    /// and ten-pull friend-point costs in GachaManager, wires presses to OnPressedList, makes a new
    /// scroll controller and plays the common BGM. In the tutorial nothing is built, but the caller
    /// still runs RunInMove.
    /// </summary>
    private void GenerateMateGachaContainer()
    {
        //	Mate Gacha を生成
        if (EL_Singleton<GachaManager>.GetInstance().IsTutorial())
        {
            return;
        }

		m_MateGachaContainer = (GameObject) Instantiate(Resources.Load("Prefabs/GachaMenuNew/GachaMateContainer"));
		m_MateGachaContainer.transform.parent = m_SwipeParent.transform;
		// TOP_POS_Y is the first content row's local y; the event layout offsets from it as well.
		m_MateGachaContainer.transform.localPosition = new Vector3(0f, TOP_POS_Y, -1f);

        //ガチャのデータ取得
        GachaData mateGachaData = gameMgr.SearchGachaDataByGachaID(Consts.GACHA_ID.FRIEND);
        if (mateGachaData != null)
        {
            EL_Singleton<GachaManager>.GetInstance().SetMateGachaCost(mateGachaData.costFriendPoint);
        }
        GachaData mate10LenGachaData = gameMgr.SearchGachaDataByGachaID(Consts.GACHA_ID.FRIEND_10);
        if (mate10LenGachaData != null)
        {
            EL_Singleton<GachaManager>.GetInstance().Set10LenMateGachaCost(mate10LenGachaData.costFriendPoint);
        }

        // Presses on the container's gacha buttons come back through OnPressedList.
        m_MateGachaContainer.GetComponent<GachaMateContainer>().SetInfo(EL_Singleton<GameManager>.GetInstance().IsGachaFree(), mateGachaData, mate10LenGachaData, new Action<Consts.GACHA_ID, string>(OnPressedList));

		// Only the reference is dropped; the new controller below replaces it.
		if(m_swipeListCtr != null){
			m_swipeListCtr = null;
		}

		// The second bound is m_OtherInfoHeight, which UpdateGachaOtherInfo sets to 0 for the mate
		// tab.
		m_swipeListCtr = new ScrollListWithTouchReleaseController(
			m_SwipeParent.gameObject, 0, m_OtherInfoHeight //	上下隙間。高さ分移動できるように設定しておく
			, OnFinishedMove);

		// A null argument selects the main BGM and clears the last recorded gacha BGM.
		PlayGachaBGM(null);
	}

	/// <summary>
	/// Preparation callback for the crystal tab. A failed download falls back to the mate tab. On
	/// success it builds the container, stores the crystal costs, shows the info block (outside the
	/// tutorial), creates the scroll controller, plays the common BGM, adds the tutorial finger and
	/// slides the content in.
	/// </summary>
	private void GenerateCrtytalGachaContainer(bool isDownloadFinished)
	{
        if (!isDownloadFinished)
        {
            DownloadFaildChangeToMate();
            return;
        }

		m_CrystalGachaContainer = (GameObject) Instantiate(Resources.Load("Prefabs/GachaMenuNew/GachaCrystalContainer"));
		m_CrystalGachaContainer.transform.parent = m_SwipeParent.transform;
		m_CrystalGachaContainer.transform.localPosition = new Vector3(0f, TOP_POS_Y, -1f);

		//ガチャのデータ取得
        GachaData crystalGachaData = gameMgr.SearchGachaDataByGachaID(Consts.GACHA_ID.CRYSTAL);
        if (crystalGachaData != null)
        {
            EL_Singleton<GachaManager>.GetInstance().SetRareGachaCost(crystalGachaData.costCrystal);
        }
        GachaData crystal10LenGachaData = gameMgr.SearchGachaDataByGachaID(Consts.GACHA_ID.CARD_10);
        if (crystal10LenGachaData != null)
        {
            EL_Singleton<GachaManager>.GetInstance().Set10LenGachaCost(crystal10LenGachaData.costCrystal);
        }

        // The container gets this menu so that its arrow presses can reach
        // OnCrystalCardArrowPressed.
        m_CrystalGachaContainer.GetComponent<GachaCrystalContainer>().SetInfo(
            this, 
            crystalGachaData,
            crystal10LenGachaData,
            new Action<Consts.GACHA_ID, string>(OnPressedList));

		if(m_swipeListCtr != null){
			m_swipeListCtr = null;
		}

        //	Setup Gacha Other Infomation when Get Progress Complete
        if (!EL_Singleton<GachaManager>.GetInstance().IsTutorial())
        {
            // The info block is shown only outside the tutorial, at a fixed depth below the
            // crystal content.
            m_GachaOther.SetActive(true);
            m_GachaOther.transform.localPosition = new Vector3(0f, GACHA_CRYSTAL_OTHER_INFO_POS_Y, -1f);
        }

        // The scroll range grows by the info height plus GACHA_SCROLL_MAX_ADJUST, so the info
        // block can be scrolled into view.
        m_swipeListCtr = new ScrollListWithTouchReleaseController(
            m_SwipeParent.gameObject, 0f, GACHA_SCROLL_MAX_ADJUST + m_OtherInfoHeight, OnFinishedMove);

		PlayGachaBGM(null);

        // The finger is parented to the crystal container, so ReleaseContainerResource destroys it
        // with the container.
        if (EL_Singleton<GachaManager>.GetInstance().IsTutorial())
        {
            GameObject instObj = (GameObject)Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
            instObj.transform.parent = m_CrystalGachaContainer.transform;
            float fingerPosX = EL_Singleton<GameManager>.GetInstance().GetIsTutorialTenShot() ? TUTORIAL_TEN_SHOT_FINGER_POS_X : TUTORIAL_FINGER_POS_X;
            instObj.transform.localPosition = new Vector3(fingerPosX, TUTORIAL_FINGER_POS_Y, TUTORIAL_FINGER_POS_Z);
            Finger finger = instObj.GetComponent<Finger>();
            finger.Setup(Finger.TYPE.DOWN, true);
        }

        // Ends the busy period begun by ChangeTab, through a slide-in or directly.
        RunInMove();
	}

	/// <summary>
	/// Preparation callback for the event tab. It lays out one container per valid event id as
	/// vertical sections. BGM comes from the first gacha that has a BGM id. Free ten-shot and grab
	/// bag effect sequences are queued when the player has not seen them yet. Finally it sets up
	/// the info block and scroll range, passes the section offsets to the scroll controller and
	/// slides the content in. Any failure, or no valid entry, falls back to the mate tab.
	/// </summary>
	private void GenerateEventGachaContainer(bool isDownloadFinished)
	{
        // Re-enabled before any early return, so the back button is never left off by this tab.
        EL_Singleton<EX2D_GUIController>.GetInstance().SetEnableBackButton(true);
        if (!isDownloadFinished)
        {
            DownloadFaildChangeToMate();
            return;
        }

        if (EL_Singleton<GachaManager>.GetInstance().IsTutorial())
        {
            return;
        }

        //	Generate as much quantity as you can handle
        List<string> mulEventGachaInfoIDList = gameMgr.GetMultEventGachaInfoIDList();
        // Only ids from GameManager's list are shown; an empty or missing list counts as a failed
        // download.
        if (mulEventGachaInfoIDList == null || mulEventGachaInfoIDList.Count <= 0)
        {
            DownloadFaildChangeToMate();
            return;
        }

        bool isSetPlayBGM = false;
        List<float> heightList = new List<float>();
        for (int i = 0; i < mulEventGachaInfoIDList.Count; i++)
        {
            //	ガチャ用のデータを取得
            string gachaInfoID = mulEventGachaInfoIDList[i];
            GachaEventDisplayData evDisplayData = gameMgr.SearchMultiEventGachaDisplayData(gachaInfoID);
            // Entries without display data, card textures or a ribbon texture are skipped and take
            // no section.
            if (!checkMultiGachaData(evDisplayData))
            {
                continue;
            }
            
            //	１つめだったらBGMを鳴らす
            if (!isSetPlayBGM && evDisplayData.data.gachaBgmId != 0)
            {
                // Only the first gacha with a non-zero BGM id starts its music at build time;
                // later ones start through ChangeBGM when scrolled to.
                PlayGachaBGM(evDisplayData);
                isSetPlayBGM = true;
                m_PlayingBgmIdx = i;
            }
                
            // The second argument picks the single-pull (1) or ten-pull (10) data of the same
            // event.
            GachaData playGachaData = gameMgr.GetMultEventGachaDataByInfoID(gachaInfoID, 1);
            GachaData play10LenGachaData = gameMgr.GetMultEventGachaDataByInfoID(gachaInfoID, 10);
            // FIX Free10ShotTexture Not Load
            bool isExistGachaFree10Shot = (play10LenGachaData != null) && (play10LenGachaData.gachaFree10ShotData != null);

            // Each container gets this menu for arrow presses and OnPressedList for gacha presses.
            GameObject eventGachaObject = (GameObject)Instantiate(Resources.Load("Prefabs/GachaMenuNew/GachaEventContainer"));
            eventGachaObject.GetComponent<GachaEventContainer>().SetInfo(this, evDisplayData, playGachaData, play10LenGachaData, new Action<Consts.GACHA_ID, string>(OnPressedList));
            eventGachaObject.transform.parent = m_SwipeParent.transform;
            float eventGachaPosY = 0f;
            // The section offset is the previous offset plus 600, plus 150 when the previous id
            // has free ten-shot data. Example: offsets 0, then 750 after a free ten-shot gacha,
            // then 1350, placed at local y 150, -600 and -1200.
            if (i > 0)
            {
                // FIX Free10ShotTexture Not Load
                float perHeight = EVENT_GACHA_PER_HEIGHT;
                // FIX Free10ShotTexture Not Load
                string preGachaInfoID = mulEventGachaInfoIDList[i - 1];
                // The previous entry is looked up by its id in the full list, whether or not that
                // entry was laid out.
                GachaData preGachaData = gameMgr.GetMultEventGachaDataByInfoID(preGachaInfoID, 10);
                if ((preGachaData != null) && (preGachaData.gachaFree10ShotData != null))
                {
                    perHeight += 150f;
                }

                if (heightList.Count > 0)
                {
                    // FIX Free10ShotTexture Not Load
                    eventGachaPosY = heightList[heightList.Count - 1] + perHeight; //高さ×前のカードの合計
                }
            }
            // Offsets grow downward from TOP_POS_Y, so later gachas sit lower.
            eventGachaObject.transform.localPosition = new Vector3(0f, TOP_POS_Y - eventGachaPosY, -1f);
            m_EventGachaContainer.Add(eventGachaObject);
            // The offset is stored as this section's scroll position. The last entry is the
            // current container's offset, which the effect blocks use to compute scroll targets:
            // offset + 300 for the free ten-shot, and offset + 300 for the grab bag.
            heightList.Add(eventGachaPosY);

            // 見れないと出来ない処理の為様子見
            if (isExistGachaFree10Shot &&
                !string.IsNullOrEmpty(play10LenGachaData.gachaFree10ShotData.firstPlayAssetName) &&
                EL_Singleton<GameManager>.GetInstance().GetGachaFree10ShotButtonAsset() != null && // 演出表示リソースが取得できていて
                heightList.Count > 0 &&  // 表示リストが1つ以上あって
                EL_Singleton<PlayersStatus>.GetInstance().GetGachaFirstPlayAssetFlag(play10LenGachaData.gachaFree10ShotData.firstPlayAssetId) == 0) // 演出がまだ表示されていなければ
            {
                // FIX Free10ShotTexture Not Load
                float scrollHeight = heightList[heightList.Count - 1] + EVENT_GACHA_FREE_10_SHOT_SCROLL_HEIGHT; // ガチャの高さ、カードの表示サイズ、スペース、余分な隙間
                // 10連無料ボタンを隠しておく
                eventGachaObject.GetComponent<GachaEventContainer>().SetFree10ShotButtonShowEnable(false);
                // 10連無料ボタンをシーケンス開始
                CreateGachaEventCommandFree10Shot(eventGachaObject.GetComponent<GachaEventContainer>(), play10LenGachaData.gachaFree10ShotData, scrollHeight, evDisplayData);
            }

            // A grab bag effect is queued only when the ten-pull data has a grab bag asset,
            // GameManager holds the button assets, and PlayersStatus reports that this asset still
            // needs to play. The button is disabled until the sequence destroys the effect.
            if (play10LenGachaData != null && heightList.Count > 0 &&
                play10LenGachaData.IsExistGrabBagGachaAsset() && // グラバッグガチャ演出データが取得できていて
                EL_Singleton<GameManager>.GetInstance().GetGrabBagGachaButtonAsset() != null)
            {
                PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
                if (playersStatus != null && playersStatus.IsNeedPlayGrabBagGachaAsset(play10LenGachaData.grabGachaAssetId))
                {
                    GachaEventContainer eventGachaContainer = eventGachaObject.GetComponent<GachaEventContainer>();
                    if (eventGachaContainer != null)
                    {
                        float scrollHeight = heightList[heightList.Count - 1] + GRAB_BAG_GACHA_HEIGHT_SCROLL_HEIGHT;
                        eventGachaContainer.SetGrabBagGachaButtonIsEnable(false);
                        CreateGrabBagGachaCommand(eventGachaContainer, play10LenGachaData.grabBagGachaData, scrollHeight, evDisplayData);
                    }
                }
            }
        }

        // No entry passed the checks, so the mate tab is shown instead.
        if (heightList.Count <= 0)
        {
            DownloadFaildChangeToMate();
            return;
        }

        // No laid-out gacha had its own BGM, so the common one plays.
        if (!isSetPlayBGM)
        {
            PlayGachaBGM(null);
        }

        if (m_swipeListCtr != null)
        {
            m_swipeListCtr = null;
        }

        // Space below the last container: 600, plus 150 when the last id has free ten-shot data.
        float eventOffsetY = 0f;
        if (mulEventGachaInfoIDList.Count > 0)
        {
            eventOffsetY = EVENT_GACHA_PER_HEIGHT;
            GachaData data = gameMgr.GetMultEventGachaDataByInfoID(mulEventGachaInfoIDList[mulEventGachaInfoIDList.Count - 1], 10);
            if (data != null && data.gachaFree10ShotData != null)
            {
                eventOffsetY += EVENT_GACHA_FREE_10_SHOT_HEIGHT;
            }

        }
        // The info block is placed below the last section. Example: last offset 600 without free
        // ten-shot data gives y = -600 - 600 + 250 = -950.
        if (!EL_Singleton<GachaManager>.GetInstance().IsTutorial())
        {
            m_GachaOther.SetActive(true);
            m_GachaOther.transform.localPosition = new Vector3(0f,
                                                               -heightList[heightList.Count - 1] - eventOffsetY + GACHA_EVENT_OTHER_INFO_POS_Y,
                                                               -1f);
        }

        // Scroll range = last offset + tail space - 600 + info height + 120. Example: offsets 0
        // and 600, no free ten-shot data, info height H: 600 + 600 - 600 + H + 120 = 720 + H.
        m_swipeListCtr = new ScrollListWithTouchReleaseController(
            m_SwipeParent.gameObject,
            0f,
            heightList[heightList.Count - 1] + eventOffsetY
                    - EVENT_GACHA_PER_HEIGHT
                    + m_OtherInfoHeight
                    + GACHA_SCROLL_MAX_ADJUST, 
            OnFinishedMove
        );
        // The section offsets let the controller report which container the scroll settled on to
        // OnFinishedMove.
        m_swipeListCtr.SetSectionPosList(heightList);

        // The content slides in while any queued effect sequence waits for Update, which starts it
        // once the busy flag clears.
        RunInMove();
	}

    /// <summary>
    /// Queues the one-time free ten-shot presentation for one container: lock swipe (0.5 s), scroll
    /// to it (1.1 s), spawn the button effect (1.5 s), remove the effect and mark it as shown (0
    /// s), and an optional thanks dialog. Sequences for several containers share one queue and run
    /// back to back.
    /// </summary>
    private void CreateGachaEventCommandFree10Shot(GachaEventContainer eventContainer, GachaData.GachaFree10ShotData free10ShotData, float scrollHeight, GachaEventDisplayData evDisplayData)
    {
        // A queue left from an unfinished earlier sequence is reused, so its commands keep their
        // order.
        if (m_commandQueue == null)
        {
            m_commandQueue = new Queue<GachaMenuNewEventCommand>();
        }

        // スワイプのリストを機能停止
        GachaMenuNewEventCommand cmd01 = new GachaMenuNewEventCommand();
        cmd01.process = () =>
        {
            if (m_swipeListCtr != null)
            {
                m_swipeListCtr.SetEnableSwipe(false);
            }
        };
        // 移動と演出エフェクト再生のディレイを含んだ時間
        cmd01.processTime = 0.5f;
        m_commandQueue.Enqueue(cmd01);
        
        // 演出の為10連無料ボタンが見えるように移動
        GachaMenuNewEventCommand cmd02 = new GachaMenuNewEventCommand();
        cmd02.process = () =>
        {
            if (m_swipeListCtr != null)
            {
                m_swipeListCtr.SetPosition(scrollHeight);
            }
        };
        // 移動時間
        cmd02.processTime = 1.1f;
        m_commandQueue.Enqueue(cmd02);

        // Shared by the cmd03 and cmd04 closures, so the removal step destroys exactly the object
        // the load step created. Each call gets its own variable.
        GameObject buttonEffectObj = null;

        // 演出モデルのロード
        GachaMenuNewEventCommand cmd03 = new GachaMenuNewEventCommand();
        cmd03.process = () =>
        {
            Dictionary<string, ResourceHolder> firstEffObject = EL_Singleton<GameManager>.GetInstance().GetGachaFree10ShotButtonAsset();
            if (firstEffObject != null)
            {
                // The key is the asset name with a fixed prefix. A missing key or null holder ends
                // this step without spawning an effect.
                string key = "eact_" + free10ShotData.firstPlayAssetName;
                if (!firstEffObject.ContainsKey(key))
                {
                    return;
                }

                ResourceHolder resHolder = firstEffObject[key];
                if (resHolder == null)
                {
                    return;
                }

                buttonEffectObj = Instantiate(resHolder.Resource) as GameObject;
                if (buttonEffectObj != null)
                {
                    buttonEffectObj.transform.parent = eventContainer.GetFree10ShotGachaButton().transform;
                    buttonEffectObj.transform.localPosition = new Vector3(0, 0, -10f);
                    // Moved to the named layer together with its children.
                    Utils.MoveToLayer(buttonEffectObj.transform, LayerMask.NameToLayer("AwakeBall"));

                    VoteResultEffAudioCtrl eff = buttonEffectObj.AddComponent<VoteResultEffAudioCtrl>();
                    if (eff != null)
                    {
                        eff.AdjustVolume();
                    }

                    GameObject textBaseObj = GameObjectExtension.FindChildWithAll(buttonEffectObj, "text_base", false);
                    if (textBaseObj != null && evDisplayData != null)
                    {
                        // The effect's text_base child shows the event's own button cover texture.
                        Utils.SetRendererMainTexture(textBaseObj.renderer, evDisplayData.free10ShotButtonCoverTexture, false);
                    }
                }
            }
        };
        // 演出エフェクトの再生が終了する時間
        cmd03.processTime = 1.5f;
        m_commandQueue.Enqueue(cmd03);

        // 演出モデルを削除
        GachaMenuNewEventCommand cmd04 = new GachaMenuNewEventCommand();
        cmd04.process = () =>
        {
            // The destroy runs 0.3 s later in a coroutine, while this command's time of 0 lets the
            // queue move on at once. The shown flag is written whether or not an effect was
            // spawned, so the presentation is not queued again.
            StartCoroutine(Utils.DelayMethod(0.3f, () =>
            {
                if (buttonEffectObj != null)
                {
                    Destroy(buttonEffectObj);
                    eventContainer.SetFree10ShotButtonShowEnable(true);
                }

                // フラグを書き換え          
                EL_Singleton<PlayersStatus>.GetInstance().SetGachaFirstPlayAssetFlag(PlayersStatus.GachaFirstLoadAssetFlag.ALREADY_SHOW, free10ShotData.firstPlayAssetId);
            }));
        };
        cmd04.processTime = 0.0f;
        m_commandQueue.Enqueue(cmd04);

        // The dialog is queued only when all four message strings exist and are non-empty.
        if (free10ShotData.afterAssetDialogMsg != null && free10ShotData.afterAssetDialogMsg.Length >= 4 && 
            !string.IsNullOrEmpty(free10ShotData.afterAssetDialogMsg[0])
         && !string.IsNullOrEmpty(free10ShotData.afterAssetDialogMsg[1])
         && !string.IsNullOrEmpty(free10ShotData.afterAssetDialogMsg[2])
         && !string.IsNullOrEmpty(free10ShotData.afterAssetDialogMsg[3]))
        {
            // 演出のお礼ダイアログ表示
            GachaMenuNewEventCommand cmd05 = new GachaMenuNewEventCommand();
            // WAIT stops Update from advancing the queue while the dialog is open; its close
            // callback sets PROCESSING again, and the command then finishes at once because its
            // time is 0.
            cmd05.process = () =>
            {
                // 演出がある場合の為現在のシーケンスを待機状態に更新
                ChangeState(STATE.WAIT_EVENT_COMMAND);

                GameObject dialColObj = Instantiate(Resources.Load("Prefabs/System/Free10ShotThanksDialog")) as GameObject;
                if (dialColObj != null)
                {
                    EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet3);
                    dialColObj.transform.parent = transform;

                    Free10ShotThanksDialog dialog = dialColObj.GetComponent<Free10ShotThanksDialog>();
                    if (dialog != null)
                    {
                        dialog.SetupFree10ShotThanksDialog(free10ShotData.afterAssetDialogMsg[0],
                                                           free10ShotData.afterAssetDialogMsg[1],
                                                           free10ShotData.afterAssetDialogMsg[2],
                                                           free10ShotData.afterAssetDialogMsg[3]
                        );
                        dialog.Open();

                        dialog.SetOnCloseCompleteDelegate((int result) =>
                        {
                            // 画面を動けるように変更
                            ChangeState(STATE.PROCESSING_EVENT_COMMAND);
                        });
                    }
                    else
                    {
                        Destroy(dialColObj);
                    }
                }
            };
            cmd05.processTime = 0f;
            m_commandQueue.Enqueue(cmd05);
        }
    }
    
    /// <summary>
    /// A display entry is usable only with data, at least one card texture and a ribbon texture.
    /// </summary>
    private bool checkMultiGachaData(GachaEventDisplayData evDisplayData)
    {
        if (evDisplayData == null)
        {
            return false;
        }

        Texture2D[] texture2DArr = evDisplayData.cardTextureList;
        if (texture2DArr == null || texture2DArr.Length <= 0)
        {
            return false;
        }

        if (evDisplayData.ribbonTexture == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Casts a ray forward along z from the touch position, up to 1000 units, against the scroll
    /// camera's layers. A hit button is pressed and its callback is invoked directly.
    /// </summary>
    private void OnTouch(TouchCollision.TouchParam param)
    {
        Ray ray = new Ray(param.pos, Vector3.forward);
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo, 1000f, m_ScrollViewCamera.cullingMask))
        {
            GameObject hitObj = hitInfo.collider.gameObject;
            if (hitObj != null)
            {
                EX2D_Button button = hitObj.GetComponent<EX2D_Button>();
                if (button != null)
                {
                    button.OnPressed(hitInfo.point);
                    button.InvokeCallBackWithOutResetState();
                }
            }
        }
    }

    //  Add 16th May ,2014 for Custom Scroll Move.
    private void OnSwipe(TouchCollision.MoveParam param)
    {
        // Swiping again cancels a pending BGM change, so only a section the scroll settles on
        // changes the music.
        if (m_ChangeBgmWithDelay != null)
        {
            StopCoroutine(m_ChangeBgmWithDelay);
            m_ChangeBgmWithDelay = null;
        }

        if (m_swipeListCtr != null)
        {
            // Only the vertical component of the move is used.
            m_swipeListCtr.AddMoveSpeed(param.curMove.y);
        }
    }

    private void OnReleased(TouchCollision.TouchParam param)
    {
        if (m_swipeListCtr != null)
        {
            m_swipeListCtr.OnRelease();
        }
    }

    /// <summary>
    /// Called by the scroll controller with the settled section index. On the event tab, a valid
    /// index that differs from the playing one starts the delayed BGM change.
    /// </summary>
    private void OnFinishedMove(int idx)
    {
        if (m_CurrentGachaTab == GACHATAB.EVENT)
        {
            if (idx >= 0 && idx < m_EventGachaContainer.Count)
            {
                if (idx != m_PlayingBgmIdx)
                {
                    // Started by method name with idx as its argument; the returned Coroutine is
                    // kept so that StopCoroutine can cancel it.
                    m_ChangeBgmWithDelay = StartCoroutine("ChangeBgmWithDelay", idx);
                }
            }
        }
    }

    //  Add 17th Dec , 2014 (UpdateでDeltaTimeが取得できない為用意)
    public void StopScroll()
    {
        if (m_swipeListCtr != null)
        {
            m_swipeListCtr.AddMoveSpeed(0f);
        }
    }

    //  Tab Switching Method
    public void OnPressTabButton(EX2D_Button button)
    {
        //	Check Invalid Parameter
        if (m_IsDownloadingCardTexture || m_IsRunningChangeTabAnimation || m_IsShowGachaDetail || button.ButtonID < (int)GACHATAB.MATE || button.ButtonID > (int)GACHATAB.EVENT)
        {
            // Ignored while busy, sliding or showing details, and for button IDs outside
            // MATE..EVENT (1 to 3).
            return;
        }

        // Ignored while a purchase or command sequence is running.
        if (state != STATE.MAIN)
        {
            return;
        }

        if (m_CurrentGachaTab == (GACHATAB)button.ButtonID)
        {
            return;
        }

        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);

        //	Change New Tab
        if (m_ChangeBgmWithDelay != null)
        {
            // A BGM change pending for the old tab's section is cancelled.
            StopCoroutine(m_ChangeBgmWithDelay);
            m_ChangeBgmWithDelay = null;
        }
        ChangeTab((GACHATAB)button.ButtonID);
    }

    /// <summary>
    /// Lights the tab matching m_NextGachaTab. The event tab is updated only when it is active.
    /// </summary>
    public void RefreshTabSprite()
    {
        m_GachaTabCtrls[(int)TABCTRL.MATE].SetOnOff(m_NextGachaTab == GACHATAB.MATE);
        m_GachaTabCtrls[(int)TABCTRL.CRYSTAL].SetOnOff(m_NextGachaTab == GACHATAB.CRYSTAL);
        if (m_GachaTabCtrls[(int)TABCTRL.EVENT].gameObject.activeSelf)
        {
            m_GachaTabCtrls[(int)TABCTRL.EVENT].SetOnOff(m_NextGachaTab == GACHATAB.EVENT);
        }
    }
    //  Add 16th May ,2014 for Custom Scroll Move.
    private IEnumerator ChangeBgmWithDelay(int idx)
    {
        yield return new WaitForSeconds(CHANGE_BGM_DELAY);
        ChangeBGM(idx);
    }

    /// <summary>
    /// Plays the BGM of the event container at idx when that gacha has a BGM id. Out-of-range
    /// indexes and missing objects are ignored.
    /// </summary>
    private void ChangeBGM(int idx)
    {
        if (m_EventGachaContainer == null || m_EventGachaContainer.Count <= idx)
        {
            return;
        }

        GameObject gachaMultObject = m_EventGachaContainer[idx];
        if (gachaMultObject == null)
        {
            return;
        }

        GachaEventContainer gachaContainer = gachaMultObject.GetComponent<GachaEventContainer>();
        if (gachaContainer != null)
        {
            GachaEventDisplayData multiGachaData = gachaContainer.GetDisplayData();
            // Entries without their own BGM leave the current music and m_PlayingBgmIdx unchanged.
            if (multiGachaData != null && multiGachaData.data.gachaBgmId != 0)
            {
                PlayGachaBGM(multiGachaData);
                m_PlayingBgmIdx = idx;
            }
        }
    }

    //	Display Data not exist Play Common BGM
    private void PlayGachaBGM(GachaEventDisplayData displayData)
    {
        // With display data, it plays an intro followed by the loop when both an intro id and a
        // positive intro length exist, and otherwise the loop alone; the parameters are recorded
        // in GachaManager. With null, it plays the main BGM and clears the recorded parameters.
        if (displayData != null)
        {
            if (displayData.data.gachaIntroBgmId != 0 && displayData.data.gachaIntroBgmLength > 0f)
            {
                EL_Singleton<SoundManager>.I.PlayBGMwithIntro(
                    (SoundManager.BGM)displayData.data.gachaIntroBgmId,
                    (SoundManager.BGM)displayData.data.gachaBgmId,
                    displayData.data.gachaIntroBgmLength,
                    0,
                    1,
                    null,
                    displayData.data.gachaBGMAssetVer
                );
            }
            else
            {
                EL_Singleton<SoundManager>.I.PlayBgm((SoundManager.BGM)displayData.data.gachaBgmId, 0, null, 0, false);
            }
            // The same values, including the asset version, are stored so that GachaManager can
            // play this BGM again later.
            SoundManager.BgmParam param = new SoundManager.BgmParam()
			{
				bgmId = displayData.data.gachaBgmId,
				introBgmId = displayData.data.gachaIntroBgmId,
				introSecLength =  displayData.data.gachaIntroBgmLength,
                bundleVersionID = displayData.data.gachaBGMAssetVer
			};
			EL_Singleton<GachaManager>.I.SetLastPlayBgmParam( param );
        }
        else
        {
            EL_Singleton<SoundManager>.I.PlayBgm(SoundManager.BGM.Main, 0);
            EL_Singleton<GachaManager>.I.ClearLastPlayBgmParam();
        }
    }

    //	Change Card
    public bool GetIsDownloadingCardTexture()
    {
        // Exposes the busy flag to other objects, such as the containers.
        return m_IsDownloadingCardTexture;
    }

    /// <summary>
    /// Stops the delayed BGM coroutine and asks GameManager to release its gacha download delegate.
    /// </summary>
    private void OnDestroy()
    {
        if (m_ChangeBgmWithDelay != null)
        {
            StopCoroutine(m_ChangeBgmWithDelay);
            m_ChangeBgmWithDelay = null;
        }
        EL_Singleton<GameManager>.GetInstance().ReleaseGachaDownloadDelegate();
    }

	/// <summary>
	/// Press handler passed to every container. It acts only in MAIN and when GachaManager allows
	/// presses, and holds PLAY until OnPlayComplete.
	/// </summary>
	private void OnPressedList(Consts.GACHA_ID id, string subId)
	{   
		if (state != STATE.MAIN || !EL_Singleton<GachaManager>.GetInstance().canPressButton)
			return;

		state = STATE.PLAY;

        bool isTutorial = EL_Singleton<GachaManager>.GetInstance().IsTutorial();

		EL_Singleton<GachaManager>.GetInstance().Play(id, subId, 
			EL_Singleton<GameManager>.GetInstance().IsGachaFree(),
			isTutorial,
			OnPlayComplete
		);
	}

	/**
	@brief  ガチャの取得より処理が進んだ、もしくは失敗した場合等に呼ばれる
	*/
	private void OnPlayComplete(int result)
	{
		// A positive result stores the current tab in GameManager and moves to GachaManager's
		// event scene; zero or negative results unlock the screen.
		if( result > 0 )
		{
			EL_Singleton<GameManager>.GetInstance().SetPreExeGachaTab(m_CurrentGachaTab);
			EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.EVENT, false);
		}
		else
		{
			state = STATE.MAIN;
		}
	}

    //	Change Card
    private void SetIsDowningFlag(bool flag)
    {
        // The touch mask follows the flag, so input is blocked exactly while it is set.
        m_IsDownloadingCardTexture = flag;
        m_TouchMask.SetActive(flag);
    }

    /// <summary>
    /// Setting the current tab to NONE makes ReleaseContainerResource release nothing and makes
    /// ChangeTab build the mate tab at once. If the failed change had slid out,
    /// m_IsRunningChangeTabAnimation is still true, so RunInMove slides the mate content in from
    /// the side.
    /// </summary>
    private void DownloadFaildChangeToMate()
    {
        m_CurrentGachaTab = GACHATAB.NONE;
        ChangeTab(GACHATAB.MATE);
    }

    /// <summary>
    /// Opens the status view for a card, using the middle texture the caller already has and a big
    /// image downloaded by path. It is ignored unless presses are allowed, nothing else is busy and
    /// the state is MAIN.
    /// </summary>
    public void OnCardPressed(CardData cardData, Texture2D midTexture)
    {
        if (!EL_Singleton<GachaManager>.GetInstance().canPressButton || m_IsDownloadingCardTexture || m_IsShowingCardStatusDetail
            || m_IsRunningChangeTabAnimation || m_IsShowGachaDetail)
        {
            return;
        }

        if (state != STATE.MAIN)
        {
            return;
        }

        m_IsShowingCardStatusDetail = true;

        List<string> urlL = new List<string>();
        // One path is requested, so the result's index 0 matches CardImage.BIG.
        urlL.Add(Cards.GetBigImagePath((Consts.RARITY)cardData.rarity, cardData.bigImg));

        //カード絵を落とすまでに時間かかる場合があるので、待っている間にタッチできないように
        EL_Singleton<GachaManager>.GetInstance().OnOpenGachaPreviewStatus();

        // GachaManager's preview-open call comes first, so it is in place while the image
        // downloads.
        NetworkRequestManager.GetInstance().requestImagesByPath(urlL.ToArray(),
            delegate(int result, Texture2D[] textureArray)
            {
                // An empty result becomes a one-element array with a null entry, so ShowStatus
                // still receives index 0.
                if (textureArray.Length >= 1)
                {
                    ShowStatus(cardData, midTexture, textureArray);
                }
                else
                {
                    Texture2D[] tmp = new Texture2D[1];
                    ShowStatus(cardData, midTexture, tmp);
                }
            }, 0, false
        );
    }

    /// <summary>
    /// Without a card or middle texture, it destroys the downloaded images and ends the preview.
    /// Otherwise a card status view is created under GachaManager. The view uses the big images
    /// until it closes, and its close callback destroys them, ends the preview and restarts the
    /// rotation countdown.
    /// </summary>
    private void ShowStatus(CardData cardData, Texture2D midTexture, Texture2D[] bigImages)
    {
        if (cardData == null || midTexture == null)
        {
            //画像破棄
            for (int i = 0; i < bigImages.Length; ++i)
            {
                Utils.DestroyTexture(ref bigImages[i]);
            }
            m_IsShowingCardStatusDetail = false;

            EL_Singleton<GachaManager>.GetInstance().OnCloseGachaPreviewStatus();
            return;
        }

        SetupInfo info = new SetupInfo(cardData);
        info.SetMaxParam(cardData);

        info.SetMiddleCardImage(midTexture);
        // The first downloaded image is used.
        info.SetBigCardImage(bigImages[(int)CardImage.BIG]);
        info.SetBigHighCardImage(bigImages[(int)CardImage.BIG]);

        GameObject ret = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
        ret.transform.parent = EL_Singleton<GachaManager>.GetInstance().gameObject.transform;
        // A z of -400 places the view in front of the list content.
        ret.transform.localPosition = new Vector3(0, 0, -400);
        ret.transform.localScale = Vector3.one;
        cardStatusView cardView = ret.GetComponent<cardStatusView>();
        cardView.Setup(info,
            (int result) =>
            {
                //画像破棄
                for (int i = 0; i < bigImages.Length; ++i)
                {
                    Utils.DestroyTexture(ref bigImages[i]);
                }

                EL_Singleton<GachaManager>.GetInstance().OnCloseGachaPreviewStatus();

                // The countdown restarts, so the card does not rotate at once after the view
                // closes.
                m_ChangeCardTime = CHANGE_NEXT_CARD_DELAY_TIME;
                m_IsShowingCardStatusDetail = false;
            }, cardStatusView.TYPE.GACHA_PREVIEW);
    }

    /// <summary>
    /// Returns GameManager's tab info for a tab, or null when the list is missing or the index is
    /// out of range.
    /// </summary>
    private GachaTabInfoData GetGachaTabInfoData(GACHATAB tab)
    {
        GachaTabInfoData infoData = null;
        List<GachaTabInfoData> tabDataL = EL_Singleton<GameManager>.I.GetGachaTabInfoDataList();

        if (tabDataL == null)
        {
            return infoData;
        }

        // The list starts at the crystal tab: CRYSTAL (2) maps to 0 and EVENT (3) to 1, while MATE
        // (1) gives -1 and returns null.
        int idx = (int)tab - (int)GACHATAB.CRYSTAL;
        if (idx >= 0 && idx < tabDataL.Count)
        {
            infoData = tabDataL[idx];
        }

        return infoData;
    }

    private bool IsDisplayGachaDetailButton(GachaMenuNew.GACHATAB tab)
    {
        bool isDisplay = false;
        // A null or empty URL hides the detail button.
        if (!string.IsNullOrEmpty(GetGachaDetailUrl(tab)))
        {
            isDisplay = true;
        }

        return isDisplay;
    }

    private string GetGachaDetailTitle(GachaMenuNew.GACHATAB tab)
    {
        string title = string.Empty;

        GachaTabInfoData gachaTabInfoData = GetGachaTabInfoData(tab);
        if (gachaTabInfoData != null)
        {
            title = gachaTabInfoData.detailTitle;
        }

        return title;
    }

    private string GetGachaDetailUrl(GachaMenuNew.GACHATAB tab)
    {
        string url = string.Empty;
        
        GachaTabInfoData gachaTabInfoData = GetGachaTabInfoData(tab);
        if (gachaTabInfoData != null)
        {
            url = gachaTabInfoData.detailUrl;
        }

        return url;
    }

    /// <summary>
    /// The info block is hidden with zero height for the mate tab and in the tutorial. For other
    /// tabs it is laid out for the requested tab, and its height is kept for the scroll ranges.
    /// </summary>
    private void UpdateGachaOtherInfo()
    {
        if (m_NextGachaTab == GachaMenuNew.GACHATAB.MATE ||
            EL_Singleton<GachaManager>.GetInstance().IsTutorial())
        {
            m_GachaOther.SetActive(false);
            m_OtherInfoHeight = 0f;
        }
        else
        {
            m_OtherInfoHeight = setupGachaOtherInfoAndGetHeight(m_NextGachaTab);
        }
    }

    /// <summary>
    /// Opens a simple web view on the host address joined with the current tab's detail URL. The
    /// title bar is enabled only when a title exists. m_IsShowGachaDetail blocks Update and most
    /// presses until the view closes.
    /// </summary>
    private void OnPressDetailButton()
    {
        m_IsShowGachaDetail = true;

        //	簡易WebView表示
        Instantiate(Resources.Load("Prefabs/System/Notification"));
        string title = GetGachaDetailTitle(m_CurrentGachaTab);
        EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + GetGachaDetailUrl(m_CurrentGachaTab), title, (string.IsNullOrEmpty(title)) ? false : true);
        EL_Singleton<NotificationManager>.GetInstance().SetCloseCompleteDelegate(
            (string result, bool isChangeScene) =>
            {
                m_IsShowGachaDetail = false;
            }
        );
    }

    /// <summary>
    /// グラブバックガチャボタン押されたときの処理
    /// </summary>
    /// <param name="data"></param>
    public void OnTapGrabBagGachaButton(GachaData data)
    {
        // Same gate as OnPressedList: only in MAIN and when GachaManager allows presses.
        if (state != STATE.MAIN || !EL_Singleton<GachaManager>.GetInstance().canPressButton)
        {
            return;
        }

        // Data without grab bag content is ignored and leaves the state at MAIN.
        if (data == null || !data.IsExistGrabBagGachaData())
        {
            return;
        }

        // Held until OnPlayComplete, which also decides between the scene change and a return to
        // MAIN.
        state = STATE.PLAY;
        EL_Singleton<GachaManager>.GetInstance().PurchaseProsess(data, OnPlayComplete);
    }

    /// <summary>
    /// Queues the grab bag presentation for one container: lock swipe (0.5 s), scroll (1.1 s),
    /// spawn the effect (1.5 s, only when the asset is found now), show the dialog (0.3 s) or
    /// re-enable swipe (0 s), then remove the effect and mark it as shown. Unlike the free ten-shot
    /// sequence, the queue never enters WAIT; the dialog's close callback re-enables swipe
    /// directly.
    /// </summary>
    private void CreateGrabBagGachaCommand(GachaEventContainer eventContainer, GrabBagGachaData grabBagGachaData, float scrollHeight, GachaEventDisplayData evDisplayData)
    {
        if (m_commandQueue == null)
        {
            m_commandQueue = new Queue<GachaMenuNewEventCommand>();
        }

        // スワイプのリストを機能停止
        GachaMenuNewEventCommand cmd01 = new GachaMenuNewEventCommand();
        cmd01.process = () =>
        {
            if (m_swipeListCtr != null)
            {
                m_swipeListCtr.SetEnableSwipe(false);
            }
        };
        // 移動と演出エフェクト再生のディレイを含んだ時間
        cmd01.processTime = 0.5f;
        m_commandQueue.Enqueue(cmd01);

        // 演出の為カクテルのボタンが隠れないように移動
        GachaMenuNewEventCommand cmd02 = new GachaMenuNewEventCommand();
        cmd02.process = () =>
        {
            if (m_swipeListCtr != null)
            {
                m_swipeListCtr.SetPosition(scrollHeight);
            }
        };
        // 移動時間
        cmd02.processTime = 1.1f;
        m_commandQueue.Enqueue(cmd02);

        GameObject buttonEffectObj = null;

        // 演出モデルのロード
        {
            Dictionary<string, ResourceHolder> grabGachaButtonAsset = EL_Singleton<GameManager>.GetInstance().GetGrabBagGachaButtonAsset();
            if (grabGachaButtonAsset != null)
            {
                string key = "eact_" + grabBagGachaData.firstPlayAssetName;
                if (grabGachaButtonAsset.ContainsKey(key))
                {
                    ResourceHolder resHolder = grabGachaButtonAsset[key];
                    if (resHolder != null)
                    {
                        GachaMenuNewEventCommand cmd03 = new GachaMenuNewEventCommand();
                        cmd03.process = () =>
                        {
                            // Runs when the command starts, so the effect appears only after the
                            // scroll step has finished.
                            buttonEffectObj = Instantiate(resHolder.Resource) as GameObject;
                            if (buttonEffectObj == null)
                            {
                                return;
                            }

                            // Without a button root, the effect object stays unparented; the
                            // removal step still destroys it.
                            Transform rootTransform = eventContainer.GetEventContainerButtonRoot();
                            if (rootTransform == null)
                            {
                                return;
                            }

                            buttonEffectObj.transform.parent = rootTransform;
                            buttonEffectObj.transform.localPosition = GRABBAG_GACHA_ASSET_POS;
                            Utils.MoveToLayer(buttonEffectObj.transform, LayerMask.NameToLayer("AwakeBall"));

                            VoteResultEffAudioCtrl eff = buttonEffectObj.AddComponent<VoteResultEffAudioCtrl>();
                            if (eff != null)
                            {
                                eff.AdjustVolume();
                            }

                            // The two text children are switched by purchase status: one shows
                            // when the grab bag has been bought, the other when it has not.
                            GameObject textBaseObj5000yen = GameObjectExtension.FindChildWithAll(buttonEffectObj, "text_5000yen", true);
                            GameObject textBaseObj0yen = GameObjectExtension.FindChildWithAll(buttonEffectObj, "text_0yen", true);
                            if (textBaseObj0yen != null)
                            {
                                textBaseObj0yen.SetActive(grabBagGachaData.IsPurchased());
                            }
                            if (textBaseObj5000yen != null)
                            {
                                textBaseObj5000yen.SetActive(!grabBagGachaData.IsPurchased());
                            }
                        };

                        // 演出エフェクトの再生が終了する時間
                        cmd03.processTime = 1.5f;
                        m_commandQueue.Enqueue(cmd03);
                    }
                }
            }
        }

        // 演出のお礼ダイアログ表示
        GachaMenuNewEventCommand cmd04 = new GachaMenuNewEventCommand();

        // Without dialog messages, this step only re-enables swipe.
        if (grabBagGachaData.IsExistDialogMsg())
        {
            cmd04.process = () =>
            {
                GameObject dialColObj = Instantiate(Resources.Load("Prefabs/System/GrabBagGachaDialog")) as GameObject;
                if (dialColObj != null)
                {
                    EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet3);
                    dialColObj.transform.parent = transform;

                    GrabBagGachaDialog dialog = dialColObj.GetComponent<GrabBagGachaDialog>();
                    if (dialog != null)
                    {
                        dialog.SetupGrabGachaDialog(grabBagGachaData.afterAssetDialogTitle, grabBagGachaData.afterAssetDialogMsg, 1);
                        if (evDisplayData != null && evDisplayData.grabBagDialogTexture != null)
                        {
                            dialog.SetLogoTexture(evDisplayData.grabBagDialogTexture);
                        }

                        // The close callback is attached before Open.
                        dialog.SetOnCloseCompleteDelegate((int result) =>
                        {
                            // 画面を動けるように変更
                            SwipeEnable();
                        });
                        dialog.Open();
                    }
                    else
                    {
                        //有効化処理
                        SwipeEnable();
                        Destroy(dialColObj);
                    }
                }
                else {
                    //有効化処理
                    SwipeEnable();
                }
            };

            cmd04.processTime = 0.3f;
        }
        else
        {
            cmd04.process = () =>
            {
                //有効化処理
                SwipeEnable();
            };
            cmd04.processTime = 0f;
        }

        m_commandQueue.Enqueue(cmd04);

        // 演出モデルを削除
        GachaMenuNewEventCommand cmd05 = new GachaMenuNewEventCommand();
        // The shown flag is written whether or not an effect was spawned, so the sequence is not
        // queued for this asset again.
        cmd05.process = () =>
        {
            if (buttonEffectObj != null)
            {
                Destroy(buttonEffectObj);
                eventContainer.SetGrabBagGachaButtonIsEnable(true);
            }

            //フラグ書き換え
            EL_Singleton<PlayersStatus>.GetInstance().SetBrabBagGachaAssetFlag(PlayersStatus.BrabBagGachaAssetFlag.ALREADY_SHOW, grabBagGachaData.firstPlayAssetId);

        };
        cmd05.processTime = 0.0f;
        m_commandQueue.Enqueue(cmd05);
    }

    /// <summary>
    /// スワイプが利用可能にする
    /// </summary>
    private void SwipeEnable()
    {
        //スワイプを有効にする
        if (m_swipeListCtr != null)
        {
            // FinishMove follows the re-enable, as in Update's FINISH_EVENT_COMMAND branch.
            m_swipeListCtr.SetEnableSwipe(true);
            m_swipeListCtr.FinishMove();
        }
    }
}
