/*
 * Drives the vote event screen. Start reads the vote event data from GameManager and has a
 * VoteMapManager load the portal map, falling back to a bundled background prefab when loading
 * reports -1. It then picks the first screen from the contest status. A scene change runs in two
 * phases: ChangeScene records the request, after a master fade-out unless immediate, and the next
 * Update builds it through ChangeScene_Impl. GetLatestContestInfo fetches fresh data from the
 * server and reloads the screen, offering retry through the network error dialog.
 */
using UnityEngine;
using System;

/// <summary>
/// イベント管理
/// </summary>
public class VoteManager : EL_Singleton<VoteManager>
{
    public enum SCENE
    {
        NONE = 0,
        PORTAL,
        ENTRY_LIST,
        RESULT
    }

    // state.
    public enum STATE
    {
        NONE = 0,
        /// <summary>
        /// CHANGE_SCENE_FADE_OUT waits for the fader's fade-out callback; CHANGE_SCENE_EXEC makes
        /// the next Update build nextScene.
        /// </summary>
        CHANGE_SCENE_FADE_OUT,
        CHANGE_SCENE_EXEC
    }

    private SCENE currentScene = SCENE.NONE;
    /// <summary>
    /// The target read by ChangeScene_Impl; every screen it builds resets it to NONE.
    /// </summary>
    private SCENE nextScene = SCENE.NONE;
    /// <summary>
    /// The one live screen instance; each build destroys it before instantiating its replacement.
    /// </summary>
    private GameObject sceneObj = null;

    // VoteEvent Data
    private VoteEvData m_voteEvData;
    /// <summary>
    /// Set only when an entry list screen is built, and not cleared when another screen replaces
    /// it.
    /// </summary>
    public VoteEntryList VoteEnrtyList{ get { return m_VoteEntryList; } }
    private VoteEntryList m_VoteEntryList;

    public VoteManager() : base()
    {

    }

    /// <summary>
    /// Any value other than NONE makes ChangeScene ignore new requests, so only one change is
    /// pending at a time.
    /// </summary>
    private STATE state = STATE.NONE;

    protected override void Initialize()
    {

    }

    void OnDestroy()
    {
        // DeleteThis is called before the reference is dropped so the map manager's resources are
        // released along with this manager.
        if (m_mapManager != null)
        {
            m_mapManager.DeleteThis();
            m_mapManager = null;
        }

        VoteUtils.ReleaseVoice();
    }

    private GameObject m_map = null;
    private VoteMapManager m_mapManager;

    private void Start()
    {
        // Cached for ChangeScene_Impl's contest id check and as the fallback in DelegateVoteInfo;
        // no other method reassigns it.
        m_voteEvData = GameManager.GetInstance().VoteEvData;
        VoteEvData voteEvData = m_voteEvData;

        var contestInfo = voteEvData.contestInfo;

        // 投票ポータルマップのモデルをロードしてインスタンス化.
        GameObject obj = new GameObject("VoteMapManager");
        m_mapManager = obj.AddComponent<VoteMapManager>();

        // The first screen is chosen inside this callback, so no screen is built until the map
        // request has reported a result.
        m_mapManager.RequestInitialize(contestInfo.portalMapAssetName, contestInfo.portalMapAssetVer, (result) =>
        {
            if (result == -1)
            {
                // 仮のモデルを出す.
                UnityEngine.Object objPrefab = Resources.Load("Prefabs/Guild/PvnOly/PvnOlyWorldDefaultBG");
                InstantiateDummyMap(objPrefab);
            }

            // A status other than OPEN, VOTED or RESULT requests no screen, leaving only the map
            // visible.
            switch ((VoteConsts.CONTEST_STATUS)voteEvData.contestStatus)
            {
                case VoteConsts.CONTEST_STATUS.OPEN:
                case VoteConsts.CONTEST_STATUS.VOTED:
                    // Contest id 2 skips the portal and opens the entry list directly;
                    // ChangeScene_Impl and DelegateVoteInfo make the same check.
                    if (voteEvData.contestInfo.id == 2)
                    {
                        // ユーザーが投票するモードなのでエントリーリスト画面に遷移.
                        ChangeScene(SCENE.ENTRY_LIST, true);
                    }
                    else
                    {
                        // ユーザーが投票するモードなのでポータル画面に遷移.
                        ChangeScene(SCENE.PORTAL, true);
					}
                    break;
                case VoteConsts.CONTEST_STATUS.RESULT:
                    // 結果発表モードなので、結果発表を流す.
                    ChangeScene(SCENE.RESULT, true);
                    break;
            }
        });
    }

    /// <summary>
    /// The fallback map is parented to this manager and placed 40 units along local forward; the id
    /// 2 entry list build hides it.
    /// </summary>
    private void InstantiateDummyMap(UnityEngine.Object mapPrefab)
    {
        m_map = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(mapPrefab);
        m_map.transform.parent = this.transform;
        m_map.transform.localPosition = Vector3.forward * 40f;
    }

    private void Update()
    {
        // Only CHANGE_SCENE_EXEC does work; during CHANGE_SCENE_FADE_OUT this just waits for the
        // fader callback.
        switch (state)
        {
            case STATE.CHANGE_SCENE_EXEC:
                {
                    bool isAutoFadeIn = true;
                    // State is cleared before building, so ChangeScene calls made during or after
                    // the build are accepted again.
                    state = STATE.NONE;
                    ChangeScene_Impl(ref isAutoFadeIn);
                    // isAutoFadeIn stays true only when ChangeScene_Impl built nothing, for
                    // example PORTAL under contest id 2 or NONE. The master fade is lifted here so
                    // the screen is not left dark. Built screens fade in from their own SetupAsync
                    // callback.
                    if (isAutoFadeIn && EL_Singleton<FaderManager>.GetInstance().isFade(FaderManager.TYPE.MASTER))
                    {
                        EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
                    }
                }
                break;
        }
    }

    public void ChangeScene(SCENE scene, bool is_immediate = false)
    {
        if (state != STATE.NONE)
        {
            return;
        }

        // With is_immediate false, nextScene is only assigned once the fade-out completes, so the
        // build happens while the screen is fully faded.
        if (is_immediate)
        {
            state = STATE.CHANGE_SCENE_EXEC;
            nextScene = scene;
        }
        else
        {
            state = STATE.CHANGE_SCENE_FADE_OUT;
            EL_Singleton<FaderManager>.GetInstance().FadeOut_Master(() =>
            {
                state = STATE.CHANGE_SCENE_EXEC;
                nextScene = scene;
            });
        }
    }

	private void ChangeScene_Impl(ref bool isAutoFadeIn)
    {
        // Under contest id 2, both ENTRY_LIST and RESULT build the same entry list prefab and
        // record ENTRY_LIST as the current scene.
        if(m_voteEvData.contestInfo.id == 2)
        {
            switch (nextScene)
            {
                case SCENE.ENTRY_LIST:
                case SCENE.RESULT:
                    {
                        isAutoFadeIn = false;
                        UnityEngine.Object.Destroy(sceneObj);

                        if (m_map != null)
                        {
                            // Only the fallback map object is hidden; the map loaded by
                            // VoteMapManager is not touched here.
                            m_map.SetActive(false);
                        }

                        sceneObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/Kony/KonyEventVoteEntryList")) as GameObject;

                        sceneObj.transform.parent = gameObject.transform;
                        // Vector3.back places the screen one unit behind the parent on local z, as
                        // every non-portal screen does.
                        sceneObj.transform.localPosition = Vector3.back;
                        sceneObj.transform.localScale = Vector3.one;

                        currentScene = SCENE.ENTRY_LIST;
                        nextScene = SCENE.NONE;

                        m_VoteEntryList = sceneObj.GetComponent<VoteEntryList>();

                        m_VoteEntryList.SetupAsync(() =>
                        {
                            EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
                        });
                    }
                    break;
            }
        }
        else
        {
            switch (nextScene)
            {
                case SCENE.PORTAL:
                    {
                        isAutoFadeIn = false;
                        UnityEngine.Object.Destroy(sceneObj);

                        sceneObj = Instantiate(Resources.Load("Prefabs/Event/Vote/VotePortal")) as GameObject;

                        sceneObj.transform.parent = gameObject.transform;
                        // The portal sits 120 units below the parent on local y instead of the
                        // one-unit back offset used by the other screens.
                        sceneObj.transform.localPosition = new Vector3(0f, -120f, 0f);
                        sceneObj.transform.localScale = Vector3.one;

                        currentScene = SCENE.PORTAL;
                        nextScene = SCENE.NONE;

                        VotePortal votePortal = sceneObj.GetComponent<VotePortal>();

                        votePortal.SetupAsync(() =>
                        {
                            EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
                        });
                    }
                    break;
                case SCENE.ENTRY_LIST:
                    {
                        isAutoFadeIn = false;
                        UnityEngine.Object.Destroy(sceneObj);

                        sceneObj = Instantiate(Resources.Load("Prefabs/Event/Vote/VoteEntryList")) as GameObject;

                        sceneObj.transform.parent = gameObject.transform;
                        sceneObj.transform.localPosition = Vector3.back;
                        sceneObj.transform.localScale = Vector3.one;

                        currentScene = SCENE.ENTRY_LIST;
                        nextScene = SCENE.NONE;

                        m_VoteEntryList = sceneObj.GetComponent<VoteEntryList>();

                        m_VoteEntryList.SetupAsync(() =>
                        {
                            EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
                        });
                    }
                    break;
                case SCENE.RESULT:
                    {
                        isAutoFadeIn = false;
                        UnityEngine.Object.Destroy(sceneObj);

                        sceneObj = Instantiate(Resources.Load("Prefabs/Event/Vote/VoteResultPortal")) as GameObject;

                        sceneObj.transform.parent = gameObject.transform;
                        sceneObj.transform.localPosition = Vector3.back;
                        sceneObj.transform.localScale = Vector3.one;

                        currentScene = SCENE.RESULT;
                        nextScene = SCENE.NONE;

                        VoteResult result = sceneObj.GetComponent<VoteResult>();

                        result.SetupAsync(() =>
                        {
                            EL_Singleton<FaderManager>.GetInstance().FadeIn_Master();
                        });
                    }
                    break;
                // NONE reaches here and builds nothing, so Update's fallback fade-in applies.
                default:
                    break;
            }
        }
	}

    /// <summary>
    /// 最新のポイント情報を表示します。
    /// </summary>
    public void UpdateCurrentEventPointText()
    {
        // Unity makes a destroyed component compare equal to null, so this also skips an entry
        // list whose screen has been replaced.
        if (m_VoteEntryList == null)
        {
            return;
        }

        m_VoteEntryList.UpdateCurrentEvPoint();
    }

    /// <summary>
    /// サーバーから最新の投票先情報を取得して表示を更新します。
    /// </summary>
    public void GetLatestContestInfo()
    {
        // Uses DelegateVoteInfo as the callback, which DelegateVoteInfo reuses itself on retry.
        NetworkRequestManager.GetInstance().RequestVoteInfo(AbstractNetworkAction.userId, DelegateVoteInfo);
    }
    private void DelegateVoteInfo(int result, VoteEvData evData)
    {
        // Retry NetwokrDialog
        if (result < 0 || evData == null)
        {
            // Fires on a negative result code or missing data. Choosing RETRY re-sends the request
            // with this same callback, repeating until success or another choice. Any other choice
            // reopens the screen without updated data.
            DialogManager.GetInstance().InvokeNetworkErrorDialog
            (DialogManager.NetworkErrorType.TIMEOUT, result,
             delegate (int _result)
             {
                 if (_result != (int)DialogManager.NetworkErrorResult.RETRY)
                 {
                     // evData may still be non-null when only the result code failed, so it is
                     // preferred over the data cached in Start.
                     VoteEvData currentData = evData ?? m_voteEvData;
                     if (currentData.contestInfo.id == 2)
                     {
                         // ユーザーが投票するモードなのでエントリーリスト画面に遷移.
                         ChangeScene(SCENE.ENTRY_LIST, true);
                     }
                     else
                     {
                         // ユーザーが投票するモードなのでポータル画面に遷移.
                         ChangeScene(SCENE.PORTAL, true);
                     }
                 }
                 else
                 {
                     NetworkRequestManager.GetInstance().RequestVoteInfo(AbstractNetworkAction.userId, DelegateVoteInfo);
                 }
             }, 0);
            return;
        }

        // 成功
        GameManager.GetInstance().UpdateVoteEvData(evData);
        // Only GameManager receives the new data; m_voteEvData is not reassigned, so
        // ChangeScene_Impl still branches on the contest id cached in Start. The request is
        // dropped if another scene change is still pending.
        if (evData.contestInfo.id == 2)
        {
            // ユーザーが投票するモードなのでエントリーリスト画面に遷移.
            ChangeScene(SCENE.ENTRY_LIST, true);
        }
        else
        {
            // ユーザーが投票するモードなのでポータル画面に遷移.
            ChangeScene(SCENE.PORTAL, true);
        }
    } 
}
