/*
 * Runs the raid area screen. The static InitializeRaidBattle creates one GameObject carrying this
 * manager, the data holder and the UI controller, fills the holder, and starts a state machine at
 * RaidAreaStateInit. Update then advances the state machine every frame, and each state change is
 * forwarded to the UI controller. States can use the talk and bundle-effect queues here, along
 * with helpers that create, wait on and destroy the raid web socket, preload quest assets, pick
 * the area BGM and hand scene changes to GameManager. OnDestroy releases a pending loader and
 * tears down the mission and stamp-editing managers.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RaidAreaManager : MonoBehaviour {
    private GameObject m_RaidAreaAsset;
    private GameObject m_RaidAreaAssetGD;
    private bool m_IsLoadCompleteTalkScript;
    private RaidLoader m_raidLoader;

    public int MemberNumPacketFailCount = 0;
    private bool m_IsPreloadSuccess = false;

    /// <summary>
    /// A talk request record kept in a FIFO queue until it is dequeued. nextState holds a Type, the
    /// same form the state machine uses to name states.
    /// </summary>
    public class TalkQueue {
        public string images;
        public string sounds;
        public string ses;
        public string script;
        public bool isNeedFade;
        public Type nextState;
    }

    public class BundleEffectQueue {
        public string bundleName;
        public int astVer;
        public Type nextState;
    }

    public bool IsPreloading {
        // True from the call to PreLoadingAssetData until the loader's callback clears
        // m_raidLoader.
        get { return m_raidLoader != null; }
    }

    public bool IsPreloadSuccess
    {
        get { return m_IsPreloadSuccess; }
    }

    public bool IsTalkScriptLoadCompleted {
        get { return m_IsLoadCompleteTalkScript; }
    }

    private AreaStateMachine<AreaState> m_StateMachine
        = new AreaStateMachine<AreaState>();

    private Queue<TalkQueue> m_TalkRequestQueue = new Queue<TalkQueue>();
    private Queue<BundleEffectQueue> m_bundleEffectRequestQueue = new Queue<BundleEffectQueue>();

    public Type GetCurrentStateType() {
        return m_StateMachine.CurrentStateType;
    }

    public Type GetPrevStateType() {
        return m_StateMachine.PrevStateType;
    }

    //========================================
    //Function
    //========================================
    public static void InitializeRaidBattle(UserStatusData userStatusData, RaidAreaData areaData
        ,GameObject raidAreaAsset, GameObject raidAreaGDAsset)
    {
        // The order of these calls matters: area data must be in the holder before SetTextureDate,
        // because that method reads eventInfo to decide on the special-event button texture. The
        // state machine starts only after all holder data is in place.
        RaidAreaManager raidAreaManager = CreateRaidAreaManageObject();
        EL_Singleton<RaidAreaDataHolder>.I.SetUserStatusData(userStatusData);
        EL_Singleton<RaidAreaDataHolder>.I.SetRaidAreaData(areaData);
        EL_Singleton<RaidAreaDataHolder>.I.SetTextureDate();
        raidAreaManager.Initialize(raidAreaAsset, raidAreaGDAsset);
    }

    private static RaidAreaManager CreateRaidAreaManageObject()
    {
        GameObject go = new GameObject("RaidAreaManager");
        // The manager, data holder and UI controller share one GameObject, so destroying it
        // removes all three. The object is parented under the GUI controller without keeping its
        // world position.
        RaidAreaManager manager = go.AddComponent<RaidAreaManager>();

        GameObject holderGO = go;
        holderGO.AddComponent<RaidAreaDataHolder>();
        go.AddComponent<RaidAreaUIController>();

        manager.transform.SetParent(EL_Singleton<EX2D_GUIController>.I.transform, false);

        return manager;
    }

    
    public void Initialize(GameObject raidAreaAsset, GameObject raidAreaAssetGD)
    {
        this.m_RaidAreaAsset = raidAreaAsset;
        this.m_RaidAreaAssetGD = raidAreaAssetGD;
        //ステートマシン開始
        this.m_StateMachine.Initialize(this);
        this.m_StateMachine.AddListener(OnChangeAreaState);
        this.m_StateMachine.Start(typeof(RaidAreaStateInit));
    }
    
    public void CreateRaidArea()
    {
        if (this.m_RaidAreaAsset == null) return;

        // The area prefab is instantiated only once. When a RaidArea UI is already registered, the
        // screen is being returned to, and only the top and bottom menus are shown again.
        if (EL_Singleton<RaidAreaUIController>.I.HasUIThisType(typeof(RaidArea)) == false)
        {
            GameObject raidRobj = (GameObject)Instantiate(this.m_RaidAreaAsset);
            raidRobj.transform.SetParent(EL_Singleton<RaidAreaUIController>.I.transform, false);
            RaidArea area = raidRobj.AddComponent<RaidArea>();

            if (this.m_RaidAreaAssetGD != null)
            {
                //バトルトップ表示
                GameObject animeRootGO = raidRobj.gameObject.FindChildWithAll("ANIM_ROOT", true);
                if (animeRootGO != null)
                {
                    RaidAreaData.EventInfo eventInfo = EL_Singleton<RaidAreaDataHolder>.I.RaidAreaData.eventInfo;
                    if (eventInfo != null)
                    {
                        GameObject raidRobjGD = (GameObject)Instantiate(this.m_RaidAreaAssetGD);
                        raidRobjGD.transform.SetParent(animeRootGO.transform, false);

                        Vector3 prevPosition = raidRobjGD.transform.localPosition;
                        // The event asset is placed under ANIM_ROOT at eventInfo's areaGDAssetX
                        // and areaGDAssetY, keeping its own local z.
                        Vector3 editPosition = new Vector3((float)eventInfo.areaGDAssetX, (float)eventInfo.areaGDAssetY, prevPosition.z);
                        raidRobjGD.transform.localPosition = editPosition;

                    }
                }
            }
            
            area.Initialize();

            EL_Singleton<RaidAreaUIController>.I.RegisterUI(area);
        }
        else
        {
            //戻ってきた場合
            GameManager.GetInstance().InvokeTopMenu(true);
            GameManager.GetInstance().InvokeBottomMenu(BottomMenuManager.ID.RAID, true);
        }
    }

    public void SetTalkScriptDownloadCompleted()
    {
        this.m_IsLoadCompleteTalkScript = true;
    }

    //========================================
    //Talkキュー
    //========================================
    public bool HasTalkCommnad()
    {
        return this.m_TalkRequestQueue.Count > 0;
    }

    public void EnqueueTalkCommand(TalkQueue talkQueue)
    {
        this.m_TalkRequestQueue.Enqueue(talkQueue);
    }

    public TalkQueue DequeueTalkCommand()
    {
        // Queue.Dequeue throws on an empty queue, so callers check HasTalkCommnad first; the same
        // applies to the bundle-effect queue below.
        return this.m_TalkRequestQueue.Dequeue();
    }

    //========================================
    //BundleEffectキュー
    //========================================
    public bool HasBundleEffectCommnad()
    {
        return this.m_bundleEffectRequestQueue.Count > 0;
    }

    public void EnqueueBundleEffectCommand(BundleEffectQueue bundleQueue)
    {
        this.m_bundleEffectRequestQueue.Enqueue(bundleQueue);
    }

    public BundleEffectQueue DequeueBundleEffectCommand()
    {
        return this.m_bundleEffectRequestQueue.Dequeue();
    }

    //----------------------------------------
    //レイドバトル用Websocketのポーリング
    //----------------------------------------

    /// <summary>
    /// WebSocketを作成する
    /// </summary>
    public void CreateWebSocket(bool isCurrentDestroy = false)
    {
        if (!EL_Singleton<RaidManager>.IsValid())
        {
            // RaidManager is created from a Resources prefab when missing and parented under
            // WorkManager.
            UnityEngine.GameObject prefab = UnityEngine.Resources.Load("Prefabs/Battle/RaidBattle/RaidManager") as UnityEngine.GameObject;
            Instantiate(prefab);
            EL_Singleton<RaidManager>.I.transform.parent = EL_Singleton<WorkManager>.GetInstance().transform;
        }

        RaidWebSocket socket = EL_Singleton<RaidManager>.I.GetWebSocket();
        
        // すでに生成している場合、一度破壊する
        if (socket != null)
        {
            // With isCurrentDestroy false an existing socket is kept as is, and no new connection
            // is made.
            if (isCurrentDestroy)
            {
                socket.Close();
                Destroy(socket.gameObject);
                socket = null;    
            }
        }
        
        if (socket == null)
        {
            EL_Singleton<RaidManager>.I.CreateWebSocket();
            // A new socket connects at once to the room in the data holder's RoomData.
            EL_Singleton<RaidManager>.I.Connect(EL_Singleton<RaidAreaDataHolder>.I.RoomData, true);
        }

        // A reconnect manager is created from its prefab only when none exists yet.
        if (!EL_Singleton<RaidReconnectManager>.IsValid())
        {
            var prefab = Resources.Load("Prefabs/Battle/RaidBattle/ReconnectManager") as GameObject;
            GameObject go = (GameObject)Instantiate(prefab);
            go.transform.parent = EL_Singleton<WorkManager>.GetInstance().transform;
        }
    }

    /// <summary>
    /// WebSocketを破壊する
    /// </summary>
    public void DestroyWebSocket()
    {
        if (EL_Singleton<RaidManager>.IsValid())
        {
            EL_Singleton<RaidManager>.I.Close();
            // Destroying the whole RaidManager object also removes its socket, so the next
            // CreateWebSocket instantiates the prefab again.
            Destroy(EL_Singleton<RaidManager>.I.gameObject);
        }
    }

    public void WaitConnectWebSocket(Action<bool> onCompleted)
    {
        StartCoroutine(_WaitConnectWebSocket(onCompleted));
    }

    /// <summary>
    /// Runs as a coroutine and reports the outcome through onCompleted. False comes back at once
    /// when there is no RaidManager or socket.
    /// </summary>
    private IEnumerator _WaitConnectWebSocket(Action<bool> onCompleted)
    {
        if (!EL_Singleton<RaidManager>.IsValid())
        {
            if (onCompleted != null)
            {
                onCompleted.Invoke(false);
            }
            yield break;
        }

        var socket = EL_Singleton<RaidManager>.I.GetWebSocket();
        if (socket == null)
        {
            if (onCompleted != null)
            {
                onCompleted.Invoke(false);
            }
            yield break;
        }

        // 2回までリトライする
        int disconnectCount = 0;
        const int retryNum = 2;
        const float disconnectTimeout = 15.0f;
        float lastWebSocketConnectedTime = Time.realtimeSinceStartup;
        // Polls once per frame using real time, so time scale does not affect it. After 15 seconds
        // without a connection it closes and reconnects and restarts the timer. The second
        // reconnect happens at about 30 seconds, and the loop exits on the next frame that is
        // still unconnected. The callback gets the connection state read at that moment.
        while (!socket.IsConnected())
        {
            if (disconnectCount >= retryNum)
            {
                break;
            }

            float disconnectTime = Time.realtimeSinceStartup - lastWebSocketConnectedTime;
            if (disconnectTime >= disconnectTimeout)
            {
                ++disconnectCount;
                lastWebSocketConnectedTime = Time.realtimeSinceStartup;
                EL_Singleton<RaidManager>.I.Close();
                EL_Singleton<RaidManager>.I.Connect(EL_Singleton<RaidAreaDataHolder>.I.RoomData, false);
            }

            yield return null;
        }
        bool isSuccess = socket.IsConnected();

        if (onCompleted != null)
        {
            onCompleted.Invoke(isSuccess);
        }
    }

    //----------------------------------------
    //画面制御
    //----------------------------------------

    /// <summary>
    /// GameManager側が画面を遷移するよう依頼する
    /// </summary>
    /// <param name="nextScene"></param>
    public void GameManagerChangeScene(GameManager.SceneState nextScene)
    {
        if (this.gameObject != null)
        {
            // Unity's Destroy takes effect at the end of the frame, so the scene change below
            // still runs from this object.
            UnityEngine.Object.Destroy(this.gameObject);
        }

        EL_Singleton<GameManager>.I.ChangeScene(nextScene);
    }

    /// <summary>
    /// GameManager側が画面を遷移するよう依頼する
    /// </summary>
    /// <param name="nextScene"></param>
    public void GameManagerResumeScene(GameManager.SceneState nextScene)
    {
        if (this.gameObject != null)
        {
            UnityEngine.Object.Destroy(this.gameObject);
        }

        EL_Singleton<GameManager>.I.ResumeScene(nextScene);
    }

    public void PreLoadingAssetData(QuestData data)
    {
        this.m_raidLoader = new RaidLoader();
        // The callback clears the loader, which ends IsPreloading, and sets success only for a
        // positive result code.
        this.m_raidLoader.Request(data,
             (int _ret) =>
             {
                 m_raidLoader = null;
                 if (_ret > 0)
                 {
                     m_IsPreloadSuccess = true;
                 }
             });

        m_IsPreloadSuccess = false;
    }

    //========================================
    //ステート定義
    //========================================
    private void OnChangeAreaState(Type currentType, Type prevType) {
        // Forwards every state transition to the UI controller with the new and previous state
        // types.
        EL_Singleton<RaidAreaUIController>.I.OnChangeAreaState(currentType, prevType);
    }

    //========================================
    //ステートマシーン駆動ループ
    //========================================
    private void Update()
    {
        // The state machine advances only while running, with the frame's delta time.
        if (!this.m_StateMachine.IsRun())
            return;

        this.m_StateMachine.Update(Time.deltaTime);
    }

    //========================================
    //BGM
    //========================================
    public void PlayAreaBgm()
    {
        var areaDataHolder = EL_Singleton<RaidAreaDataHolder>.I;
        // Without an area holder or area data, the portal BGM plays and no BGM parameters are
        // saved to GameManager.
        if (areaDataHolder == null || areaDataHolder.RaidAreaData == null)
        {
            EL_Singleton<SoundManager>.I.PlayBgm(SoundManager.BGM.RaidPortal);
            return;
        }

        int bgmId = 18; //エリアBGMデータが解決できない場合はレイドのデフォルトBGM
        int introBgmId = -1;
        float introSecLength = 0f;
        int bundleVersionID = 1;

        var areaData = areaDataHolder.RaidAreaData;

        var eventInfo = areaData.eventInfo;
        // Source priority is the event's BGM when its bgmId is positive, then the area's
        // areaBgmIndex when positive, then the default. For example, an event bgmId of 0 with
        // areaBgmIndex 5 plays 5 without an intro, at bundle version 1.
        if (eventInfo != null &&
            eventInfo.areaBgm.bgmId > 0)
        {
            //JSONからバージョンで取れる場合
            bgmId = eventInfo.areaBgm.bgmId;

            // The intro is used only when both the intro id and its length are positive; otherwise
            // the event BGM plays alone.
            if (eventInfo.areaBgm.introBgmId > 0 &&
                eventInfo.areaBgm.introBgmLength > 0)
            {
                introBgmId = eventInfo.areaBgm.introBgmId;
                introSecLength = eventInfo.areaBgm.introBgmLength;
            }

            bundleVersionID = eventInfo.areaBgm.assetVerId;
        }
        else if (areaData.areaBgmIndex > 0)
        {
            bgmId = areaData.areaBgmIndex;
        }

        //BGM再生
        if (introBgmId > 0 && introSecLength > 0)
        {
            //専用演出無しの場合はイントロ付きのBGMを再生する
            EL_Singleton<SoundManager>.I.PlayBGMwithIntro((SoundManager.BGM)introBgmId, (SoundManager.BGM)bgmId, introSecLength, bundleVersionID: bundleVersionID);
            // All four parameters are saved in GameManager, so the intro and bundle version can be
            // reproduced later.
            GameManager gameManager = GameManager.GetInstance();
            SoundManager.BgmParam param = new SoundManager.BgmParam();
            param.bgmId = bgmId;
            param.introBgmId = introBgmId;
            param.introSecLength = introSecLength;
            param.bundleVersionID = bundleVersionID;
            gameManager.SetLastPlayAreaBgmParam(param);
            
        }
        else
        {
            EL_Singleton<SoundManager>.I.PlayBgm((SoundManager.BGM)bgmId);
            // Only bgmId is stored here; the other BgmParam fields keep their defaults.
            GameManager gameManager = GameManager.GetInstance();
            SoundManager.BgmParam param = new SoundManager.BgmParam();
            param.bgmId = bgmId;
            gameManager.SetLastPlayAreaBgmParam(param);
        }
    }
    

    void OnDestroy()
    {
        m_RaidAreaAsset = null;
        m_RaidAreaAssetGD = null;
        
        // A preload still in progress is released here, so its callback no longer matters to this
        // destroyed manager.
        if (m_raidLoader != null)
        {
            m_raidLoader.Release();
            m_raidLoader = null;
        }

        // The mission manager's object is destroyed, and the stamp-editing manager is
        // software-reset rather than destroyed.
        if(MissionManager.GetInstance() != null)
        {
            Destroy(MissionManager.GetInstance().gameObject);
        }

        if (StampEditingManager.GetInstance() != null)
        {
            StampEditingManager.GetInstance().SoftwareReset();
        }
    }
}
