/*
 * Drives an event world-map screen as a state machine that Update advances one step per frame.
 * SetupAsync fills header texts, sets the first-visit flags and starts the map and voice
 * downloads. When they finish it picks an opening effect or goes straight to INIT, and
 * REWARD_CHECK then builds the quest buttons, bottom panel and shop button. Pressing a button
 * requests that group's quests and opens a quest list, and choosing a quest opens a confirm
 * dialog. These windows hand control back through callbacks rather than through Update. Returning
 * from the deck scene skips the animations and reopens the confirm dialog for the quest last
 * chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PvnOlyWorld : MonoBehaviour {
    /// <summary>
    /// Only some values have a case in Update; NONE and the states without a case leave the screen
    /// idle until a callback changes state.
    /// </summary>
    public enum STATE {
        NONE = 0,
        FIRST_EFFECT,
        SHUFFLE_EFFECT,
        INIT,
        REWARD_CHECK,
        MAIN,
        WAIT_EFFECT_ACTION,
        QUEST_LIST,
        CONFIRM,
        TUTORIAL,
        DIALOG,
        EXIT,
        REQUEST,
	}

    protected const string PREFAB_PATH_PVN_OLY_QUEST_LIST_WINDOW = "Prefabs/Guild/PvnOly/PvnOlyQuestListWindow";
    protected const string PREFAB_PATH_PVN_OLY_WORLD_BUTTON = "Prefabs/Guild/PvnOly/PvnOlyWorldButton";
    protected const string PREFAB_PATH_PVN_OLY_BOTTOM_INFO = "Prefabs/Guild/PvnOly/PvnOlyBottomInfo";
    protected const string PREFAB_PATH_PVNOLY_DEFAULT_BG = "Prefabs/Guild/PvnOly/PvnOlyWorldDefaultBG";
    protected const string PREFAB_PATH_PVNOLY_GUILD_PVN = "Prefabs/Guild/PvnOly/PvnOlyGuildPvn";
	/// <summary>
	/// Vertical space shared by all quest buttons; SetupButton divides it by the button count to
	/// get their positions.
	/// </summary>
	private const float RANGE_Y_QUEST_BUTTON_AREA = 200f;

	#region Inspector
	[SerializeField]
	protected GameObject	m_banner;		// バナー
    [SerializeField]
    protected GameObject m_bgRoot;          // 背景のルート
	[SerializeField]
	protected Transform		m_buttonRoot;	// クエストボタンのルート
    [SerializeField]
    protected GameObject    m_cloud;        // 雲
	[SerializeField]
	protected GameObject	m_arrowLeft;	// 左矢印
	[SerializeField]
	protected GameObject	m_arrowRight;	// 右矢印
    [SerializeField]
    protected GameObject m_dialogRoot;      // ダイアログのルート.
	[SerializeField]
	protected Transform		m_questListRoot;// クエストリストのルート
    [SerializeField]
    protected GameObject m_bottomInfoRoot;      // 下の情報部分のルート
	[SerializeField]
	protected PvnOlyWorldEffectManager	m_effectManager;

	[SerializeField]
	protected float m_zoomInSec = 2f;
	[SerializeField]
	protected iTween.EaseType m_zoomInEase = iTween.EaseType.easeInCirc;
	[SerializeField]
	protected float m_zoomOutSec = 1f;
	[SerializeField]
	protected iTween.EaseType m_zoomOutEase = iTween.EaseType.easeOutSine;

	[SerializeField]
	protected exSpriteFont m_restTimeText;
	[SerializeField]
	protected exSpriteFont m_dayText;

    [SerializeField]
    private PvnOlyShopButton m_pvnOlympicShopObject;
    [SerializeField]
    private exSpriteFont m_pvnOlympicShopPoint;

	#endregion Inspector

    /// <summary>
    /// Read by Update each frame, so a change made through ChangeState takes effect on the next
    /// frame.
    /// </summary>
    protected STATE state = STATE.NONE;

	protected GuildEventDialog m_rankResult = null;

	/// <summary>
	/// Set when a quest button is pressed; the network-error retry uses its group id.
	/// </summary>
	protected PvnOlyWorldButton m_lastSelButton = null;

	protected List<PvnOlyWorldButton> m_buttonList = new List<PvnOlyWorldButton>();
	protected GuildPvN m_confirmDialog = null;
    protected PvnOlyQuestListWindow m_questListDialog = null;
    protected GuildPvNPresentQueue m_presentQue = null;

    protected PvnOlyBottomInfo m_bottomInfoCtrl = null;

	/// <summary>
	/// Seconds left before UpdateMain slides the bottom panel and shop button back in; zero or less
	/// means no countdown is running.
	/// </summary>
	protected float m_bottomInfoInWait = 0;

	/// <summary>
	/// Captured once in Start as the world position of this object.
	/// </summary>
	protected Vector3 m_orgPos = Vector3.zero;

    protected bool m_isFirst = false;
    /// <summary>
    /// Set for a later entry day with status 0; it adds the START voice key and selects the shuffle
    /// effect, and is cleared once that effect starts.
    /// </summary>
    protected bool m_isFirstOfDay = false;

    protected GameObject m_world = null;
    protected ResourceHolder m_worldResHolder;
    /// <summary>
    /// The quest data and images from the last successful quest request are cached here, so the
    /// quest list can be rebuilt after backing out of the confirm dialog without a new request.
    /// </summary>
    protected List<QuestDataForPvn> m_questDataList = null;
    protected string m_questListBannerImg = null;
    protected string m_questListBonusTagImg = null;
    protected string m_questListRuleText = null;

    /// <summary>
    /// Shared completion callback for both download paths; StartDownloadVoice calls it, so it must
    /// be assigned before the voice download starts.
    /// </summary>
    protected Action m_onEndDownload;

    protected PvnOlyWorldMapManager m_worldMapManager = null;

	#region Main

    /// <summary>
    /// 初期セットアップ.
    /// </summary>
    public virtual void SetupAsync(Action onEndSetup) {
		// データからセットアップする.
		PvnOlyEvData evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
		// With no event data the method returns at once and never calls onEndSetup.
		if (evData == null) {
			return;
		}

		// バナー.
		if (m_banner != null) {
            m_banner.renderer.material.mainTexture = EL_Singleton<GameManager>.GetInstance().GetPvnEvOBanner();
		}

		// 日付.
		if (m_dayText != null) {
			m_dayText.text = evData.dayText;
		}

		if (m_restTimeText != null) {
			m_restTimeText.text = evData.msg2;
		}

        // 初回演出フラグ
        m_isFirst = evData.status == 0 && evData.entryDayCount == 1;

        // 初回演出フラグ(2日目以降)
        m_isFirstOfDay = evData.status == 0 && evData.entryDayCount > 1;

		// 設定しておく.
		if (m_effectManager != null) {
			m_effectManager.Setup();
		}

        // Input stays off until UpdateRewardCheck re-enables it; at this point the button list may
        // still be empty, so mostly the banner is affected.
        SetInputEnable(false);
        SetActivePvnOlympicShopObject(false);

        // The first-visit flags above must be set before this call, because StartDownloadVoice
        // reads them to decide whether to add the START voice.
        RequestDownloadWorld3DModel(() => {
            // 待受け.
            if (m_isFirst) {
                // Clearing the flag here makes the opening effect play once per screen instance
                // even if the callback order changes later.
                m_isFirst = false;

                // Medal.Max acts as the "no medal just earned" marker that UpdateRewardCheck
                // checks, so the first visit never plays the medal effect.
                EL_Singleton<GameManager>.GetInstance().SetPvnLastGetMedal(PvnOlyConsts.Medal.Max);

                // トップメニューをアクティブアクションでOFFにしておく
                EL_Singleton<GameManager>.GetInstance().ActiveTopMenu(false);
                // The top menu is turned back on in UpdateFirstEffect once the effect manager
                // reports idle.
                m_effectManager.StartFirstAct();
                ChangeState(STATE.FIRST_EFFECT);
            } else if(m_isFirstOfDay) {
                m_isFirstOfDay = false;
                m_effectManager.StartShuffleTeamEffect();
                ChangeState(STATE.SHUFFLE_EFFECT);
            } else {
                ChangeState(STATE.INIT);
            }

            if (onEndSetup != null) {
                onEndSetup();
            }
        });
	}

	/// <summary>
	/// クエストボタンのセットアップ.
	/// </summary>
	protected virtual void SetupButton() {
        PvnOlyEvData evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
        if (evData == null) {
            return;
        }

        // 一旦表示されている関連オブジェクトを全て削除.
        foreach (PvnOlyWorldButton ctrl in m_buttonList) {
            // Any existing buttons are destroyed so that repeated calls rebuild the set instead of
            // stacking duplicates.
            UnityEngine.Object.Destroy(ctrl.gameObject);
        }
        m_buttonList.Clear();

        // 通常、イベントのボタンデータをListにUnion.
        List<PvnOlyEvData.ButtonData> buttonDataList = new List<PvnOlyEvData.ButtonData>();
        // The normal button always comes first, and that index decides its kind below: index 0 is
        // Normal and every later entry is Event.
        buttonDataList.Add(evData.normalButtonData);
        buttonDataList.AddRange(evData.eventButtonDataList);

        // ボタン数がゼロなら生成しない.
        if (buttonDataList.Count <= 0) {
            return;
        }

        // ボタン領域の情報.
        float buttonMargin = RANGE_Y_QUEST_BUTTON_AREA / buttonDataList.Count;
        // With a single button, margin and top are both 200, so that button sits at Y = 200.
        float buttonTop = buttonMargin / buttonDataList.Count;
        // The count is checked before dividing by count - 1, which is zero when there is a single
        // button.
        float buttonOffsetY = (buttonDataList.Count <= 1) ? -buttonTop : -(buttonMargin / (buttonDataList.Count - 1));

        for (int i = 0; i < buttonDataList.Count; ++i) {
            PvnOlyEvData.ButtonData buttonData = buttonDataList[i];

            // ボタンのY.
            float buttonY = buttonTop + (i * buttonOffsetY);

            // ボタンプレハブをロードしてインスタンス生成.
            GameObject buttonObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH_PVN_OLY_WORLD_BUTTON));
            Transform buttonTrans = buttonObj.transform;
            buttonTrans.parent = m_buttonRoot;
            // The X position is always 0, so buttons stack in one column under m_buttonRoot.
            buttonTrans.localPosition = new Vector3(0, buttonY, 0);
            // ボタンオブジェクトからControllerを取得.
            PvnOlyWorldButton ctrl = buttonObj.GetComponent<PvnOlyWorldButton>();
            // A prefab without the controller leaves an orphan object that is not tracked in
            // m_buttonList, so later rebuilds do not destroy it.
            if (ctrl == null) {
                continue;
            }

            // SetInfoAsync内で画像のロードを行うので, 情報セットと同時にセットアップ終了時のアクションを割り当ている.
            ctrl.SetInfoAsync(
                (i == 0) ? PvnOlyConsts.WorldButtonKind.Normal : PvnOlyConsts.WorldButtonKind.Event,
                buttonData.questGroupId,							
                buttonData.imgName,
                buttonData.bonusTagImg,
                OnPressedButton,
                () => {
                    // Runs after the button's images load. When returning from the deck scene the
                    // button is not slid in, because UpdateRewardCheck has hidden the buttons
                    // instantly and the confirm dialog is about to reopen.
                    if (!EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene()) {
                        ctrl.In(0.4f);
                    }
                },
                true
            );

		    // Only buttons added here are reached by SetInputEnable, StartButtonIn and
		    // StartButtonOut.
		    m_buttonList.Add(ctrl);
		}
	}

    /// <summary>
    /// 下の部分セットアップ.
    /// </summary>
    protected virtual void SetupBottomInfo() {
        // Without a root object no panel is built, and later calls on m_bottomInfoCtrl (such as
        // ResetUI or OnPressedButton) would find it null.
        if (m_bottomInfoRoot == null) {
            return;
        }

        // データからセットアップする.
        PvnOlyEvData evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
        if (evData == null) {
            return;
        }

        // The panel is created only once; later calls skip straight to the entry animation.
        if (m_bottomInfoCtrl == null) {
            GameObject infoObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH_PVN_OLY_BOTTOM_INFO));
            Transform infoTrans = infoObj.transform;
            infoTrans.parent = m_bottomInfoRoot.transform;
            infoTrans.localPosition = Vector3.zero;
            infoTrans.localScale = Vector3.one;

            m_bottomInfoCtrl = infoObj.GetComponent<PvnOlyBottomInfo>();
            m_bottomInfoCtrl.Initialize();
            // The three callbacks are the ranking, rule and mission buttons, in that order.
            m_bottomInfoCtrl.SetInfo(
                evData,
                true,
                () => { // ランキングボタン.
                    // ギルド画面に遷移.
                    EL_Singleton<GuildManager>.GetInstance().ChangeScene(GuildManager.SCENE.PVN_OLY_RULE_RANKING, false);
                }, 
                () => { // ルールボタン.
                    // Instantiating the notification prefab makes the NotificationManager
                    // singleton available before it is fetched on the next line.
                    GameObject notificationObj = (GameObject)Resources.Load("Prefabs/System/Notification");
                    UnityEngine.Object.Instantiate(notificationObj);
                    NotificationManager notificationMgr = EL_Singleton<NotificationManager>.GetInstance();
                    // The rule page address is the network host joined with the event's relative
                    // url, read at tap time rather than at setup time.
                    notificationMgr.Open(AbstractNetworkAction.HOST + EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData().url, GameString.GetString("PVN_EV_RULE"), true);
                },
                () => {
                    // The mission screen is built inside the fade-out callback, so it only appears
                    // once the screen is masked.
                    EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu(delegate () {
                        // ミッション画面へ遷移.
                        GameObject missionManagerObj = Instantiate((UnityEngine.Object)Resources.Load("Prefabs/Mission/MissionManager")) as GameObject;
                        // Parented under the GUI controller at z = -450 so that it is drawn in
                        // front of this screen.
                        missionManagerObj.transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().gameObject.transform;
                        missionManagerObj.transform.localPosition = new Vector3(0f, 0f, -450f);

                        // Legend mode in the mission screen hides this whole object through
                        // OnTapLegendModeButton.
                        EL_Singleton<MissionManager>.I.SetOnTapLegendButtonAct(OnTapLegendModeButton);

                        EL_Singleton<MissionManager>.GetInstance().Show(() => {
                            MissionManager missionManager = EL_Singleton<MissionManager>.GetInstance();
                            // If event points were received in the mission screen, the guild main
                            // scene is reloaded instead of fading back in, so the displayed values
                            // are refreshed.
                            if (missionManager != null && missionManager.HasReceivedEventPoint) {
                                // 報酬受取画面で画面遷移する.
                                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GUILD_MAIN);
                            } else {
                                EL_Singleton<FaderManager>.GetInstance().FadeIn_MaskingMenu(null);
                            }
                        }, TravelJournalData.MissionEntryScene.PVN_TOURNAMENT, -1);
                    });
                }
            );
        }

        // ゲーム画面から遷移してなければ演出.
        if (!EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene()) {
            // Returning from the deck scene leaves the panel hidden, because UpdateRewardCheck
            // slides it out instantly in that case.
            m_bottomInfoCtrl.StartIn(false);
            SetActivePvnOlympicShopObjectWithAnimation(true);
        }
    }

    #endregion Main

    #region Download.

    /// <summary>
    /// ワールドマップ.
    /// </summary>
    protected virtual void RequestDownloadWorldMap(Action onEndDownload) {
        // Stored before loading starts, because OnCompleteDownloadBundle leads to
        // StartDownloadVoice, which calls it.
        m_onEndDownload = onEndDownload;

        // 背景を取得.
        PvnOlyEvData evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();

        try {
            // The bundle key must match the one rebuilt in OnCompleteDownloadBundle, or the lookup
            // there fails and the default background is used.
            string bgBundleName = "pvnom_" + evData.worldMapAssetName;

            List<LoadCommand> commandList = new List<LoadCommand>();
            commandList.Add(
                new LoadCommand(bgBundleName, evData.worldMapAssetVer, string.Empty)
            );

            ResourceManager resourceMgr = EL_Singleton<ResourceManager>.GetInstance();
            // Loading is asynchronous; OnCompleteDownloadBundle receives a dictionary keyed by
            // bundle name.
            resourceMgr.Load(commandList, OnCompleteDownloadBundle, null, null);

        } catch (Exception) {
            // Any exception while building or starting the request, such as missing event data,
            // ends in the fatal scene instead of a fallback.
            EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
            return;
        }
    }

    /// <summary>
    /// 背景バンドルのダウンロード完了.
    /// </summary>
    protected virtual void OnCompleteDownloadBundle(Dictionary<string, ResourceHolder> loadedResourceList) {
        PvnOlyEvData evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
        UnityEngine.Object instantiateObject = null;
        string bgBundleName = "pvnom_" + evData.worldMapAssetName;

        try {
            // データが存在していない場合例外.
            if (loadedResourceList == null || loadedResourceList.Count <= 0) {
                // Throwing routes both empty and failed results into the catch block, which falls
                // back to the built-in background.
                throw new Exception("Failed to download PvnWorldMap data!!");
            }

            // 正しくロードできていない場合も例外.
            if (loadedResourceList.ContainsKey(bgBundleName) == false) {
                // A result that does not contain the requested bundle is treated the same as a
                // failed download.
                throw new Exception("invalid data " + bgBundleName);
            }

            // 取得.
            m_worldResHolder = loadedResourceList[bgBundleName];
            // The holder is kept so OnDestroy can dispose it; the world instance is made from its
            // Resource.
            instantiateObject = m_worldResHolder.Resource;

        } catch (Exception) {
            // Fallback for every failure above: the default background prefab from Resources.
            instantiateObject = Resources.Load(PREFAB_PATH_PVNOLY_DEFAULT_BG);
        } finally {
            // Runs on both success and failure, so the screen always gets a world and the download
            // chain always reaches m_onEndDownload.
            InstantiateWorld(instantiateObject);
            StartDownloadVoice();
        }
    }

    /// <summary>
    /// Places the instance at the origin of m_bgRoot; a null prefab is not checked here.
    /// </summary>
    protected void InstantiateWorld(UnityEngine.Object worldPrefab) {
        // Each call adds a new instance and overwrites m_world without removing the previous one.
        m_world = (GameObject)UnityEngine.Object.Instantiate(worldPrefab);
        m_world.transform.parent = m_bgRoot.transform;
        m_world.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// ワールド3Dモデルダウンロードリクエスト.
    /// </summary>
    protected void RequestDownloadWorld3DModel(Action onEndDownload) {
        // Unlike RequestDownloadWorldMap, this path has no try/catch; event data is dereferenced
        // directly in the call below.
        PvnOlyEvData evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
        m_onEndDownload = onEndDownload;
        // The manager gets its own new GameObject, which OnDestroy releases through DeleteThis.
        var go = new GameObject("PvnOlyMapManager");
        m_worldMapManager = go.AddComponent<PvnOlyWorldMapManager>();
        m_worldMapManager.RequestInitialize(evData.worldMapAssetName, evData.worldMapAssetVer, (result) => {
            // A result of -1 means the map did not load, so the default background is used if that
            // prefab exists; any other result relies on the map manager's own world.
            if (result == -1) {
                var prefab = Resources.Load(PREFAB_PATH_PVNOLY_DEFAULT_BG);
                if (prefab != null) {
                    InstantiateWorld(prefab);
                }
            }
            // Called on every result, so setup continues to the voice download even after a map
            // failure.
            StartDownloadVoice();
        });
    }

    /// <summary>
    /// Last step of both download paths; m_onEndDownload is reached here either directly or from
    /// the voice callback.
    /// </summary>
    protected virtual void StartDownloadVoice() {
        PvnOlyEvData evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();

        // With no event data there is nothing to download, but the completion callback still runs
        // so setup is not left waiting.
        if (evData == null) {
            if (m_onEndDownload != null) {
                m_onEndDownload();
            }
            return;
        }
        PvnOlyEvData.TeamInfo team = evData.teamInfo;
        
        // The angry line and three tap lines are always requested.
        List<string> keyList = new List<string>();
        keyList.Add(PvnOlyConsts.VOICE_KEYS.ANGRY);
        keyList.Add(PvnOlyConsts.VOICE_KEYS.TAP_01);
        keyList.Add(PvnOlyConsts.VOICE_KEYS.TAP_02);
        keyList.Add(PvnOlyConsts.VOICE_KEYS.TAP_03);

        // The START line is only added on a first visit or first visit of the day, which is why
        // SetupAsync sets these flags before downloading.
        if (m_isFirst || m_isFirstOfDay) {
            keyList.Add(PvnOlyConsts.VOICE_KEYS.START);
        }

        // The completion callback ignores status, so a failed voice download still completes
        // setup.
        PvnOlyUtils.StartDownloadGuildMasterVoice(
            team, keyList,
            (status) => {
                if (m_onEndDownload != null) {
                    m_onEndDownload();
                }
            }
        );
    }

    #endregion Download.

    #region Unity I/F

	/// <summary>
	/// 開始.
	/// </summary>
    protected virtual void Start() {
		// Recorded after SetupAsync may already have run, since Start executes on the first frame
		// the component is enabled.
		m_orgPos = transform.position;
	}

    /// <summary>
    /// 消滅時処理.
    /// </summary>
    protected virtual void OnDestroy() {
        // Releases the map manager, the downloaded bundle and the guild master voices; each field
        // is cleared so a second release cannot happen.
        if(m_worldMapManager != null) {
            m_worldMapManager.DeleteThis();
            m_worldMapManager = null;
        }
        if (m_worldResHolder != null) {
            m_worldResHolder.Dispose();
            m_worldResHolder = null;
        }
        // The voice release is unconditional, even if StartDownloadVoice never ran.
        PvnOlyUtils.ReleaseGuildMasterVoice();
    }

    /// <summary>
    /// 更新.
    /// </summary>
    protected virtual void Update() {
        // One handler runs per frame for the current state; handlers move the machine forward by
        // calling ChangeState.
        switch (state) {
            case STATE.FIRST_EFFECT:
                UpdateFirstEffect();
                break;
            case STATE.SHUFFLE_EFFECT:
                UpdateShuffleEffect();
                break;
            case STATE.INIT:
                UpdateInit(); 
                break;
            case STATE.REWARD_CHECK:
                UpdateRewardCheck();
                break;
            case STATE.WAIT_EFFECT_ACTION:
                UpdateWaitEffectAction();
                break;
            case STATE.QUEST_LIST:
                UpdateQuestList();
                break;
            case STATE.CONFIRM:
                UpdateConfirm();
                break;
            case STATE.MAIN:
                UpdateMain();
                break;
        }
    }

    /// <summary>
    /// Waits for the opening effect; a missing effect manager lets the state pass through on the
    /// first frame.
    /// </summary>
    protected void UpdateFirstEffect() {
        if (m_effectManager != null) {
            if (!m_effectManager.IsIdle) {
                return;
            }
        }
        // Turns the top menu back on after SetupAsync turned it off for the opening effect.
        EL_Singleton<GameManager>.GetInstance().ActiveTopMenu(true);
        ChangeState(STATE.INIT);
    }

    /// <summary>
    /// Same wait as UpdateFirstEffect, but the top menu was never hidden for the shuffle effect, so
    /// it is left as it is.
    /// </summary>
    protected void UpdateShuffleEffect() {
        if (m_effectManager != null) {
            if (!m_effectManager.IsIdle) {
                return;
            }
        }

        ChangeState(STATE.INIT);
    }

    // 初期化.
    protected void UpdateInit() {
        // 報酬があるか調べるためのキュー生成.
        m_presentQue = gameObject.AddComponent<GuildPvNPresentQueue>();

        // The present queue is added in INIT and polled and removed in REWARD_CHECK, so it exists
        // for exactly that span.
        ChangeState(STATE.REWARD_CHECK);
    }

    // 報酬があるかチェック.
    protected virtual void UpdateRewardCheck() {
        // Stays in this state each frame until the queue reports it is done.
        if (m_presentQue != null) {
            if (m_presentQue.IsEnd() == false) {
                return;
            }
        }

        // The queue component is removed once finished, so a later INIT adds a fresh one.
        if(m_presentQue != null) {
            UnityEngine.Object.Destroy(m_presentQue);
            m_presentQue = null;
        }

        // The buttons, bottom panel and shop button are only built after rewards are settled, so
        // nothing is tappable while rewards are shown.
        SetupButton();
        SetupBottomInfo();
        SetActivePvnOlympicShopObjectWithAnimation(true);

        // A current stage id of 0 or more means the player came back from a stage.
        PlayersStatus playerStat = EL_Singleton<PlayersStatus>.GetInstance();
        // The flag is read before the id is reset to -1 below, so the card limit dialog appears
        // only on the first check after a stage.
        bool isBackToStage = (0 <= playerStat.currentStageId);
        // 戻る演出時にデッキ上限導入をもう一回出すようにする.
        playerStat.SetStageId(-1);
        if (isBackToStage) {
            // The card limit error dialog is only shown when the card count is over the limit.
            if (playerStat.IsOverCardLimit) {
                Utils.OpenCardLimitErrorDialog(null);
            }
        }

        // ゲーム画面から戻ってきているか.
        if (EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene()) {
            // State NONE stops Update's dispatch while the quest request runs;
            // OnPvnGetQuestComplete takes over from its callback.
            ChangeState(STATE.NONE);
            // A zero duration hides buttons at once, so the screen goes straight to the confirm
            // dialog without an exit animation.
            StartButtonOut(0);
            m_bottomInfoCtrl.StartOut(true);
            SetActivePvnOlympicShopObject(false);

            // 直近のクエストを設定.
            NetworkRequestManager.GetInstance().requestPvnGetQuest(
                OnPvnGetQuestComplete,
                EL_Singleton<GameManager>.GetInstance().getNowStageIndex()
            );
            // Input is left disabled on this path, because the confirm dialog covers the screen.
            return;
        }

        // Input is only enabled on the normal entry path, after the buttons exist.
        SetInputEnable(true);

        // メダル取った直後。
        if (EL_Singleton<GameManager>.GetInstance().GetPvnLastGetMedal() != PvnOlyConsts.Medal.Max) {
            // Any medal value other than Max marks a medal just earned in the previous stage.
            PvnOlyConsts.Medal plusMedal = EL_Singleton<GameManager>.GetInstance().GetPvnLastGetMedal();

            // 演出で使うので, ここで設定.
            EL_Singleton<GameManager>.GetInstance().SetPvnLastGetMedal(PvnOlyConsts.Medal.Max);
            // The marker is reset to Max before the effect starts, so leaving and re-entering the
            // screen does not replay it.
            m_effectManager.StartGetMedalEffect(m_bottomInfoCtrl, plusMedal);
            ChangeState(STATE.WAIT_EFFECT_ACTION);
        } else {
            // MAIN is the idle state in which the buttons accept presses.
            ChangeState(STATE.MAIN);
        }
    }

    /// <summary>
    /// Holds input in the effect state until the medal effect finishes; a missing manager passes
    /// straight to MAIN.
    /// </summary>
    protected void UpdateWaitEffectAction() {
        if (m_effectManager != null) {
            if (!m_effectManager.IsIdle) {
                return;
            }
        }

        ChangeState(STATE.MAIN);
    }

    /// <summary>
    /// While the quest list is open, progress comes only from the window's callbacks in
    /// CreateQuestList.
    /// </summary>
    protected void UpdateQuestList() {

    }

    /// <summary>
    /// While the confirm dialog is open, progress comes only from the dialog's own callbacks set in
    /// OnPressedQuestList.
    /// </summary>
    protected void UpdateConfirm() {

    }

    /// <summary>
    /// Counts m_bottomInfoInWait down by frame time; for example 0.5 s at about 0.016 s per frame
    /// ends after about 31 frames.
    /// </summary>
    protected void UpdateMain() {
        if (m_bottomInfoInWait > 0) {
            m_bottomInfoInWait -= Time.deltaTime;
            // Clamping to zero keeps the countdown from firing again on later frames.
            if (m_bottomInfoInWait <= 0) {
                m_bottomInfoInWait = 0;
                if(m_bottomInfoCtrl != null) {
                    m_bottomInfoCtrl.StartIn(false);
                }
                SetActivePvnOlympicShopObjectWithAnimation(true);
            }
        }
    }

    #endregion

    #region Events
    /// <summary>
    /// ボタンが押された.
    /// </summary>
    protected virtual void OnPressedButton(PvnOlyWorldButton button) {
        // The stage index is stored before the IsMoving check, so it changes even when the press
        // is then ignored.
        EL_Singleton<GameManager>.GetInstance().setNowStageIndex(button.QuestGroupId);

        // Presses are ignored while the bottom panel animates, which prevents a second press
        // during the slide-out.
        if (m_bottomInfoCtrl.IsMoving) {
            return;
        }

        // Kept so that the network-error retry in OnPvnGetQuestComplete can repeat the request for
        // the same group.
        m_lastSelButton = button;
        // Buttons slide out over 0.3 s while the quest request is in flight.
        StartButtonOut(0.3f);
        m_bottomInfoCtrl.StartOut(false);
        SetActivePvnOlympicShopObjectWithAnimation(false);
        
        // Both kinds make the same request; only the quest group id differs.
        switch (button.Kind) {
            case PvnOlyConsts.WorldButtonKind.Normal:
            case PvnOlyConsts.WorldButtonKind.Event: {
                NetworkRequestManager.GetInstance().requestPvnGetQuest(
					OnPvnGetQuestComplete,
					button.QuestGroupId
                );
                }
                break;
        }
    }

    protected virtual void OnPvnGetQuestComplete(
        int resultu,
        List<QuestDataForPvn> questDataList,
        string rankupComment,
        string bannerImg,
        string bonusTagImg,
        string ruleText
	) {
        // Negative results are errors; zero or more counts as success.
        if (resultu < 0) {
            switch (resultu) {
                // Both -1 and -2 show the event-finished message and return to the world scene
                // once it is dismissed.
                case -2:
                case -1: {
                    Utils.ShowSimpleOkDialog(GameString.GetString("RAID_ERROR_EVENT_FINISHED"), () => {
                        EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
                    });
                }
                break;

                case -3: {
                    // Shows the version dialog, then brings back the map UI and returns to MAIN
                    // without leaving the screen.
                    Utils.ShowInvalidVersionDialog(GameString.GetString("EVENT_DUNGEON_ERROR_VERSION"), () => {
                        return;
                    });

                    ResetUI();
                    ChangeState(STATE.MAIN);
                }
                break;
                default: {
                    // Other error codes offer a yes/no choice: No goes to the fatal scene, Yes
                    // repeats the request.
                    EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                        DialogManager.TYPE_YESNO,
                        resultu,
                        (dr) => {
                            if (dr == DialogManager.RESULT_NO) {
                                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                            } else {
                                // リトライ
                                int retryStageId = (m_lastSelButton != null) ? m_lastSelButton.QuestGroupId : 0;
                                // The retry uses the last pressed button's group id, or 0 if no
                                // button was pressed on this screen, for example on the
                                // deck-return path.
                                NetworkRequestManager.GetInstance().requestPvnGetQuest(
									OnPvnGetQuestComplete,
									retryStageId									
								);
                            }
                        },
                        0
                    );	
                }
                break;
            }
		} else {
            // The results are cached so CreateQuestList can rebuild the list after the confirm
            // dialog's back button without another request.
            m_questDataList = questDataList;
            m_questListBannerImg = bannerImg;
            m_questListBonusTagImg = bonusTagImg;
            m_questListRuleText = ruleText;
    
            EL_Singleton<GameManager>.GetInstance().SetPvnRankUpComment(rankupComment);
		
            // The banner is hidden while the quest list or the confirm dialog is shown; ResetUI
            // shows it again.
            if (m_banner != null) {
                m_banner.SetActive(false);
            }

            // バックでゲーム画面から戻ってきているならDialogだけリプレースして終わり.
            if(EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene()) {
                // On the deck-return path the stored quest index reopens the confirm dialog
                // directly, skipping the quest list.
                OnPressedQuestList(EL_Singleton<GameManager>.GetInstance().getNowQuestIndex());
                return;
            }

            // The state is set to QUEST_LIST only after the window is created, so Update stays
            // idle while the window sets itself up.
            CreateQuestList();

            ChangeState(STATE.QUEST_LIST);
        }
    }

    /// <summary>
    /// Builds the list window from the cached fields, so OnPvnGetQuestComplete must have stored
    /// them first.
    /// </summary>
    protected virtual void CreateQuestList() {
        GameObject questListObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH_PVN_OLY_QUEST_LIST_WINDOW));
        Transform questListTrans = questListObj.transform;
        questListTrans.parent = m_questListRoot;
        questListTrans.localPosition = Vector3.zero;
        // The window is reached only through this field until its end callback clears it.
        m_questListDialog = questListObj.GetComponent<PvnOlyQuestListWindow>();

        m_questListDialog.SetupAsync(
            m_questDataList,
            m_questListBannerImg,
            m_questListBonusTagImg,
            m_questListRuleText,
            () => { // セットアップが終わったら, 開く.
                // The window opens over 0.3 s only after its asynchronous setup finishes.
                m_questListDialog.Open(0.3f);
            },
            (endType, index) => { // Dialog終了時コールバック.
                // The reference is cleared before the end type is handled, so both branches start
                // with no list window tracked.
                m_questListDialog = null;
                // Back restores the map UI and MAIN, and Decide continues to the confirm dialog
                // for the chosen index.
                if (endType == PvnOlyQuestListWindow.EndType.Back) {
                    ResetUI();
                    ChangeState(STATE.MAIN);
                } else if (endType == PvnOlyQuestListWindow.EndType.Decide) {
                    // 決定時はシーン遷移しているので，返ってこないので, ここでOUTする.
                    OnPressedQuestList(index);
                }
            }
        );
    }

    protected virtual void OnPressedQuestList(int index) {
        // The dialog's in-animation takes 0.3 s normally and 0 when returning from the deck scene;
        // the closures below capture this value.
        float SEQ_TIME = 0.3f;

        // ゲーム画面から戻ってきているか.
        if (EL_Singleton<GameManager>.GetInstance().getIsFromeDeckScene()) {
            SEQ_TIME = 0.0f;
        }

        // If the cached entry at index is null, the quest data kept on the manager is used
        // instead; an index beyond the list still throws.
        QuestDataForPvn questData = m_questDataList[index] ?? EL_Singleton<GameManager>.GetInstance().GetPvnData().questDataForPvn;
        // Clearing the title changes the same object that is set as current quest data on the next
        // line.
        questData.stageTitle = string.Empty;
        EL_Singleton<GameManager>.GetInstance().SetCurrentQuestData(questData);
        EL_Singleton<GameManager>.GetInstance().setNowQuestIndex(index);

        // The confirm dialog is built only after the user deck thumbnails load, since the dialog
        // displays decks.
        EL_Singleton<GameManager>.GetInstance().LoadAllUserDeckSmallTextures(() => {
            GameObject confirmDlgObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH_PVNOLY_GUILD_PVN));
            confirmDlgObj.transform.parent = m_dialogRoot.transform;
            confirmDlgObj.transform.localPosition = Vector3.zero;
            confirmDlgObj.transform.localScale = Vector3.one;
            m_confirmDialog = confirmDlgObj.GetComponent<GuildPvN>();

            // Without the component the dialog object stays instantiated but unused, and the state
            // is left unchanged.
            if(m_confirmDialog == null) {
                return;
            }

            // The dialog calls this when it starts, and it plays the in-animation with the
            // SEQ_TIME chosen above.
            m_confirmDialog.SetOnStartAct(() => {
                m_confirmDialog.StartIn(null, SEQ_TIME, SEQ_TIME);
            });

            m_confirmDialog.SetOnBackButtonAct(() => {
                // After the out-animation the dialog is destroyed and the quest list is rebuilt
                // from the cached data.
                m_confirmDialog.StartOut(() => {
                    UnityEngine.Object.Destroy(m_confirmDialog.gameObject);
                    m_confirmDialog = null;
                    CreateQuestList();
                    ChangeState(STATE.QUEST_LIST);
                });
            });

            // Set right after the dialog is created; the dialog's callbacks drive every later
            // change.
            ChangeState(STATE.CONFIRM);
        });
    }
    
    /// <summary>
    /// ミッション画面のレジェンドボタンが押された時の処理
    /// </summary>
    protected void OnTapLegendModeButton(bool _isLegend)
    {
        // Legend mode hides the whole world object, which also stops Update until it is shown
        // again.
        bool isActive = !_isLegend;
        this.gameObject.SetActive(isActive);
    }
    #endregion

    #region Utility
    /// <summary>
    /// 入力関連の有効設定.
    /// </summary>
    protected void SetInputEnable(bool isEnable) {
        // Each button is enabled only when isEnable is true and the button itself reports
        // IsEnable, so a button already disabled stays off.
        bool buttonNewEnable = true;

        // ボタンの中にはサブボタン(Subボタン)が足されている場合もあるので, それで判定.
        for(int i = 0; i < m_buttonList.Count; ++i) {
            buttonNewEnable = isEnable && m_buttonList[i].IsEnable;

            m_buttonList[i].SetButtonEnable(buttonNewEnable);
        }

        // The banner's visibility follows the input flag.
        if(m_banner != null) {
            m_banner.SetActive(isEnable);
        }
    }

    /// <summary>
    /// ボタン群を演出する.
    /// </summary>
    protected void StartButtonIn(float sec) {
        // Every button in m_buttonList is animated with the same duration.
        for(int i = 0; i < m_buttonList.Count; ++i) {
            m_buttonList[i].In(sec);
        }
    }
    
    /// <summary>
    /// ボタン群を演出する.
    /// </summary>
    protected void StartButtonOut(float sec) {
        // A duration of 0 is used to hide the buttons immediately on the deck-return path.
        for(int i = 0; i < m_buttonList.Count; ++i) {
            m_buttonList[i].Out(sec);
        }
    }

    /// <summary>
    /// Only stores the new state; the matching handler first runs on the next Update.
    /// </summary>
    protected void ChangeState(STATE _state) {
        state = _state;
    }

    /// <summary>
    /// Restores the map view after the list or dialog closes; m_bottomInfoCtrl must already exist,
    /// because it is used without a null check.
    /// </summary>
    protected void ResetUI() {
        // Buttons slide in over 0.4 s, the same time as on first setup.
        StartButtonIn(0.4f);
        m_bottomInfoCtrl.StartIn(false);
        SetActivePvnOlympicShopObjectWithAnimation(true);

        if(m_banner != null) {
            m_banner.SetActive(true);
        }
    }
    #endregion

    #region 相対評価ギルド戦オリンピック交換所

    /// <summary>
    /// 交換所のボタンを押したときの挙動.
    /// </summary>
    public void OnPvnOlympicPointShop() {
        // Presses are ignored while the bottom panel is animating or before it exists.
        if (m_bottomInfoCtrl == null || m_bottomInfoCtrl.IsMoving) {
            return;
        }

        // The shop is opened through the guild manager, so the press does nothing when that
        // singleton is not valid.
        if (!EL_Singleton<GuildManager>.IsValid()) {
            return;
        }

        // The close callback receives the shop data so the point display can be updated.
        EL_Singleton<GuildManager>.GetInstance().OpenPvnOlympicPointShop(OnClosePvnOlympicShop);
    }

    private void OnClosePvnOlympicShop(EventShopData data) {
        // Points come from the shop data passed back on close, not from GameManager.
        int pt = data.eventShopPointData.userPt;

        if (m_pvnOlympicShopObject != null) {
            m_pvnOlympicShopObject.SetPoint(pt);
        }
    }

    /// <summary>
    /// Plays the open or close animation; when the shop is not open yet, the button is hidden
    /// instead and points are not refreshed.
    /// </summary>
    private void SetActivePvnOlympicShopObjectWithAnimation(bool isActive) {
        if (m_pvnOlympicShopObject == null) {
            return;
        }

        // This check comes before the animation, so a closed shop never shows its button.
        if (!EL_Singleton<GameManager>.GetInstance().IsOpenedPvnOlympicShop()) {
            m_pvnOlympicShopObject.gameObject.SetActive(false);
            return;
        }

        if (isActive) {
            m_pvnOlympicShopObject.PlayOpenAnimation();
        } else {
            m_pvnOlympicShopObject.PlayCloseAnimation();
        }

        // The displayed points are refreshed from GameManager on both opening and closing.
        m_pvnOlympicShopObject.SetPoint(EL_Singleton<GameManager>.GetInstance().GetPvnOlyShopPoint());
    }

    /// <summary>
    /// Same rules as the animated version above, but shows or hides the button at once; SetupAsync
    /// and the deck-return path use it.
    /// </summary>
    private void SetActivePvnOlympicShopObject(bool isActive) {
        if (m_pvnOlympicShopObject == null) {
            return;
        }

        if (!EL_Singleton<GameManager>.GetInstance().IsOpenedPvnOlympicShop()) {
            m_pvnOlympicShopObject.gameObject.SetActive(false);
            return;
        }

        // Points are refreshed even when the button is hidden, so the value is current when it is
        // next shown.
        m_pvnOlympicShopObject.gameObject.SetActive(isActive);
        m_pvnOlympicShopObject.SetPoint(EL_Singleton<GameManager>.GetInstance().GetPvnOlyShopPoint());
    }

    #endregion

}
