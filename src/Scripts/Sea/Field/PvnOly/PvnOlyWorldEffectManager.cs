/*
 * Full-screen event sequences (the opening act, a team-shuffle dialog and a medal award) run as a
 * state machine in which each State value names a coroutine of the same name. The public Start
 * methods only set m_nextState, and only when nothing is running; Update then stops the coroutine
 * named after the old state and starts the one named after the new state. Each sequence blocks
 * input with m_inputBlocker and waits on callbacks by polling local flags every frame. A sequence
 * hands off by writing m_nextState, either to the next entry of m_firstActStateList through
 * AdvanceFirstAct or back to Idle. Setup must be called first so the machine moves from None to
 * Idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PvnOlyWorldEffectManager : MonoBehaviour
{
    /// <summary>
    /// A request written to m_nextState but not yet applied by Update counts as busy.
    /// </summary>
    public bool IsIdle { get { return (m_state == State.Idle && m_nextState == State.Idle); } }

    [SerializeField] private GameObject m_inputBlocker;
    [SerializeField] private exSprite m_fadeBoard;
    /// <summary>
    /// Length of the particle flight at the end of the medal animation; MedalGet both waits for the
    /// animation length minus this value and derives the flight time from it.
    /// </summary>
    [SerializeField] private float m_medalPerticleSec = 1.8f;
    /// <summary>
    /// Distance, in local units, of each spawned medal particle from this object's origin.
    /// </summary>
    [SerializeField] private float m_medalParticleRadius = 100f;
    [SerializeField] private iTween.EaseType m_medalParticleEase = iTween.EaseType.easeOutCirc;

    /// <summary>
    /// Update starts and stops coroutines by the string name of these values, so every value except
    /// None must match a coroutine method name exactly.
    /// </summary>
    private enum State
    {
        None,
        Idle,
        FirstTalk,
        FirstTeamDialog,
        FirstTeamTalk,
        FirstEffect,
        FirstWebView,
        ShuffleTeamDialog,
        MedalGet,
    }
    /// <summary>
    /// m_state is the state Update last applied; m_nextState is the requested one, written by the
    /// Start methods and by the coroutines themselves to hand off.
    /// </summary>
    private State m_state;
    private State m_nextState;

    private PvnOlyBottomInfo m_bottomInfo;
    private PvnOlyConsts.Medal m_medal;

    // 初ガチャ
    private List<State> m_firstActStateList = new List<State>();
    /// <summary>
    /// Position within m_firstActStateList; AdvanceFirstAct moves it forward and StopFirstAct
    /// resets it.
    /// </summary>
    private int m_firstActIndex;

    // メダル獲得
    private ResourceHolder m_medalGetResHolder;
    /// <summary>
    /// Every object spawned for the medal effect, kept so EndMedalGet can destroy them even when
    /// the effect is cut short.
    /// </summary>
    private List<GameObject> m_medalGetObjs = new List<GameObject>();

    #region 外部公開関数
    public void Setup()
    {
        m_state = State.None;
        m_nextState = State.Idle;
    }

    public void StartFirstAct()
    {
        // Accepted only before the first transition or when fully idle; otherwise the request is
        // silently dropped.
        if (m_state != State.None && !IsIdle) { return; }

        m_firstActStateList.Clear();
        // This list, not the enum order, sets the run order: talk, effect, web view, team dialog,
        // team talk.
        m_firstActStateList.Add(State.FirstTalk);
        m_firstActStateList.Add(State.FirstEffect);
        m_firstActStateList.Add(State.FirstWebView);
        m_firstActStateList.Add(State.FirstTeamDialog);
        m_firstActStateList.Add(State.FirstTeamTalk);
        m_firstActIndex = 0;

        m_nextState = m_firstActStateList[m_firstActIndex];
    }

    public void StartGetMedalEffect(PvnOlyBottomInfo bottomInfo, PvnOlyConsts.Medal medal)
    {
        if (m_state != State.None && !IsIdle) { return; }

        // Stored for the MedalGet coroutine, which reads m_bottomInfo for the particle target and
        // to start the bottom info animations.
        m_bottomInfo = bottomInfo;
        m_medal = medal;

        m_nextState = State.MedalGet;
    }

    public void StartShuffleTeamEffect()
    {
        if (m_state != State.None && !IsIdle) { return; }

        m_nextState = State.ShuffleTeamDialog;
    }
    #endregion

    #region Unity標準メソッド
    private void Start()
    {
        gameObject.AddComponent<AnimationBundleEventListener>();
    }

    private void OnDestroy()
    {
    }

    void Update()
    {
        // At most one transition is applied per frame, and setting the state to itself starts
        // nothing.
        if (m_state != m_nextState)
        {
            string stopAct = System.Enum.GetName(typeof(State), m_state);
            string startAct = System.Enum.GetName(typeof(State), m_nextState);
            // StopCoroutine by name halts a coroutine that is still running, such as Idle's
            // endless loop or a medal effect skipped through EndMedalGet.
            if (stopAct != null) { StopCoroutine(stopAct); }
            if (startAct != null) { StartCoroutine(startAct); }
            m_state = m_nextState;
        }
    }
    #endregion

    // 何もしない
    private IEnumerator Idle()
    {
        // Keeps a coroutine alive for the Idle state until Update stops it by name.
        while (true)
        {
            yield return 0;
        }
    }

    // 初回再生
    private IEnumerator FirstTalk()
    {
        m_inputBlocker.SetActive(true);
        yield return 0;

        var talkData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData().openingTalkData;
        // With no usable talk data the talk is skipped, but the act still advances to its next
        // step.
        if (talkData != null && talkData.IsValidFirstTalk())
        {
            bool isEnd = false;
            TalkStoryManager.CreateAndOpen(
                this.gameObject,
                () => {
                    isEnd = true;
                },
                talkData.images_1,
                talkData.sounds_1,
                talkData.ses_1,
                talkData.script_1,
                true, 0
            );

            while (!isEnd)
            {
                yield return 0;
            }
        }
        
        m_inputBlocker.SetActive(false);

        AdvanceFirstAct();
    }

    private IEnumerator FirstTeamDialog()
    {
        m_inputBlocker.SetActive(true);
        yield return 0;

        // Polled every frame; only the dialog's Setup callback sets it.
        bool isEnd = false;
        var dialog = InstantiateGuildMasterDialog();
        var ctrl = dialog.GetComponent<GuildMasterDialog>();
        if (ctrl != null)
        {
            ctrl.Setup(() =>
            {
                isEnd = true;
            });
        }
        while (!isEnd)
        {
            yield return 0;
        }

        m_inputBlocker.SetActive(false);

        AdvanceFirstAct();
    }

    private IEnumerator FirstTeamTalk()
    {
        m_inputBlocker.SetActive(true);
        yield return 0;

        var talkData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData().openingTalkData;
        // The team talk uses the second set of images, sounds and script, checked by
        // IsValidTeamTalk.
        if (talkData != null && talkData.IsValidTeamTalk())
        {
            bool isEnd = false;
            TalkStoryManager.CreateAndOpen(
                this.gameObject,
                () => {
                    isEnd = true;
                },
                talkData.images_2,
                talkData.sounds_2,
                talkData.ses_2,
                talkData.script_2,
                true, 0
            );

            while (!isEnd)
            {
                yield return 0;
            }
        }
                
        m_inputBlocker.SetActive(false);

        AdvanceFirstAct();
    }

    // チュートリアルガチャリセマラ演出
    private IEnumerator FirstEffect()
    {
        yield return 0;

		ResourceHolder resHolder = null;

        m_inputBlocker.SetActive(true);

        // 演出用のアセットバンドルをロードする
        UnityEngine.Object bundleRes = null;
        {
            var evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
            var nameVersionPair = new Dictionary<string, int>();
			// A single name-to-version entry, so only the opening act bundle is downloaded.
			nameVersionPair.Add(evData.openingActAssetName, evData.openingActAssetVer);

            bool isEnd = false;
            PvnOlyUtils.StartDownloadEffectActAssetBundle(nameVersionPair, new ResourceManager.DelegateComplete((Dictionary<string, ResourceHolder> loadedResourceList) =>
                    {
						// Any exception from validation or lookup leaves bundleRes null; finally
						// always sets isEnd so the wait loop below ends.
						try
						{
							// Loaded bundles are keyed by the asset name with an "eact_" prefix.
							var entryKey = "eact_" + evData.openingActAssetName;
							PvnOlyUtils.ValidateAssetBundleWithException(entryKey, loadedResourceList);

							resHolder = loadedResourceList[entryKey];
							bundleRes = resHolder.Resource;
						}
						catch(System.Exception)
						{
						}
						finally
						{
                       		isEnd = true;
						}
                    }));

            while (!isEnd)
            {
                yield return 0;
            }
        }

        // 演出用のアセットバンドルをロードできなかったら途中で終了
        if (bundleRes == null)
        {
            // A missing bundle aborts the rest of the opening act: StopFirstAct clears the list
            // and returns to Idle, so the later steps never run.
            m_inputBlocker.SetActive(false);
            StopFirstAct();
            yield break;
        }

        // バナー画像
        Texture2D bannerImg = null;
        {
            var evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
			
			bool isEnd = false;
            var pathArray = new string[] { PvnOlyUtils.GetOpenActBannerPath(evData.openBannerImgName) };
            NetworkRequestManager.GetInstance().requestImagesByPath(pathArray,
                new NetworkRequestManager.RecievedAllTextures((int result, Texture2D[] texList) =>
				{
                    // isEnd is set whatever the result, and a missing texture is caught by the
                    // null check below.
                    isEnd = true;
                    if (texList.Length > 0) 
                    { 
                        bannerImg = texList[0];
                    }
				}), 0
                , false
            );
			
			while (!isEnd)
			{
				yield return 0;
			}
        }

        // バナー画像を取得できなかった時は途中で終了
        if (bannerImg == null)
        {
            // Like a missing bundle, a missing banner aborts the whole opening act.
            m_inputBlocker.SetActive(false);
            StopFirstAct();
            yield break;
        }

        // Dims the screen to half black over 0.5 s before the act object appears.
        yield return StartCoroutine(Fade(true, 0.5f));

        // 本演出的には、画面がフルスクリーンでかつ半透明BGは
        // 必ず毎回１５秒表示なら固定演出でいいので、

        // 自分でPrefabのロード&再生成でいい。
        // 今回Flash側にて固定演出のため、一度読み込んで評価した結果
        // 複雑な設定でもないので、固定演出しかない。
        GameObject obj = (GameObject)Object.Instantiate(bundleRes);
        var trans = obj.transform;
        trans.parent = gameObject.transform;
        // z = -50 places the act in front of siblings at z = 0 under this object.
        trans.localPosition = new Vector3(0f, 9f, -50f);

        var renderQueueCtrl = obj.AddComponent<OverrideRenderQueue>();
        renderQueueCtrl.IsRecursive = true;
        // Render queue 4000 is Unity's overlay range, so the whole hierarchy draws after normal
        // geometry.
        renderQueueCtrl.RenderQueue = 4000;

        //バナー画像適応
        var bannerObj = trans.FindChild("BANNER");
        // Only a child named BANNER receives the downloaded texture; without it the act plays with
        // no banner.
        if (bannerObj != null)
        {
            Renderer r = bannerObj.GetComponent<Renderer>();
            if (r != null)
            {
                r.material.mainTexture = bannerImg;
            }
        }

        {
            bool isEnd = false;
            var ctrl = obj.AddComponent<AnimationBundleController>();
            ctrl.Play(() =>
            {
                isEnd = true;
            });

            while (!isEnd)
            {
                yield return 0;
            }
        }

        // Cleanup happens before fading back: the act object, the bundle holder and the banner
        // texture are all released.
        Object.Destroy(obj);

        if (resHolder != null)
        {
            resHolder.Dispose();
            resHolder = null;
        }

        Utils.DestroyTexture(ref bannerImg);

        yield return StartCoroutine(Fade(false, 0.5f));

        m_inputBlocker.SetActive(false);

        AdvanceFirstAct();
    }

    // 初回タトル起動
    private IEnumerator FirstWebView()
    {
        // This step does not use the input blocker; the web view itself waits for the user to
        // close it.
        yield return 0;

        Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
		NotificationManager webView = EL_Singleton<NotificationManager>.GetInstance();
		// If no NotificationManager instance exists after instantiating its prefab, the opening
		// act ends here.
		if (webView == null)
		{
			StopFirstAct();
			yield break;
		}
        var evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
        var url = evData.url;
        // openWebViewUrl overrides the default event url when set; either is appended to
        // AbstractNetworkAction.HOST.
        if (!string.IsNullOrEmpty(evData.openWebViewUrl)) { url = evData.openWebViewUrl; }

        bool isEnd = false;
        webView.Open(AbstractNetworkAction.HOST + url, GameString.GetString("PVN_EV_RULE"), true);
        webView.SetCloseCompleteDelegate((string s, bool b) =>
        {
            isEnd = true;
        });

        while (!isEnd)
        {
            yield return 0;
        }

        AdvanceFirstAct();
    }

    /// <summary>
    /// Same dialog flow as FirstTeamDialog, but it returns straight to Idle instead of advancing
    /// the opening act.
    /// </summary>
    private IEnumerator ShuffleTeamDialog()
    {
        m_inputBlocker.SetActive(true);
        yield return 0;

        bool isEnd = false;
        var dialog = InstantiateGuildMasterDialog();
        var ctrl = dialog.GetComponent<GuildMasterDialog>();
        if (ctrl != null)
        {
            ctrl.Setup(() =>
            {
                isEnd = true;
            });
        }
        while (!isEnd)
        {
            yield return 0;
        }

        m_inputBlocker.SetActive(false);

        m_nextState = State.Idle;
    }
    
    // メダル獲得
    private IEnumerator MedalGet()
    {
        m_medalGetObjs.Clear();
        yield return 0;

        // The body runs once: it keeps looping only while the master fade is active, and every
        // other path ends in break.
        while (true)
        {
            if (EL_Singleton<FaderManager>.GetInstance().isFade(FaderManager.TYPE.MASTER))
            {
                yield return 0;
                continue;
            }

            m_inputBlocker.SetActive(true);

            // 演出用のアセットバンドルをロードする
            Object bundleRes = null;
            var evData = EL_Singleton<GameManager>.GetInstance().GetPvnOlyEvData();
            var nameVersionPair = new Dictionary<string, int>();
            var entryKey = string.Empty;
            int medalPerticleCount = 0;
            // Gold and any unlisted medal use the first asset and 8 particles; Silver uses the
            // second with 5; Bronze uses the third with 3.
            switch (m_medal)
            {
                case PvnOlyConsts.Medal.Gold:
                default:
                    nameVersionPair.Add(evData.medalAct1AssetName, evData.medalAct1AssetVer);
                    entryKey = "eact_" + evData.medalAct1AssetName;
                    medalPerticleCount = 8;
                    break;

                case PvnOlyConsts.Medal.Silver:
                    nameVersionPair.Add(evData.medalAct2AssetName, evData.medalAct2AssetVer);
                    entryKey = "eact_" + evData.medalAct2AssetName;
                    medalPerticleCount = 5;
                    break;

                case PvnOlyConsts.Medal.Bronze:
                    nameVersionPair.Add(evData.medalAct3AssetName, evData.medalAct3AssetVer);
                    entryKey = "eact_" + evData.medalAct3AssetName;
                    medalPerticleCount = 3;
                    break;
            }

            bool isDownloadEnd = false;
            PvnOlyUtils.StartDownloadEffectActAssetBundle(nameVersionPair, new ResourceManager.DelegateComplete((Dictionary<string, ResourceHolder> loadedResourceList) =>
                {
					try
					{
						PvnOlyUtils.ValidateAssetBundleWithException(entryKey, loadedResourceList);

						// Kept in a field rather than a local so EndMedalGet can dispose it even
						// when the effect is skipped.
						m_medalGetResHolder = loadedResourceList[entryKey];
						bundleRes = m_medalGetResHolder.Resource;
					}
					catch(System.Exception)
					{
					}
					finally
					{
						isDownloadEnd = true;
					}
                }));

            // The fade runs while the download continues, so the wait below covers only the
            // download time left after the fade.
            yield return StartCoroutine(Fade(true, 0.2f));

            while (!isDownloadEnd)
            {
                yield return 0;
            }
            
            // A failed load still goes through EndMedalGet, which fades back, unblocks input and
            // returns to Idle.
            if (bundleRes == null)
            {
                EndMedalGet();
                break;
            }

            var medalActObj = (GameObject)Object.Instantiate(bundleRes);
            m_medalGetObjs.Add(medalActObj);
            var medalActTrans = medalActObj.transform;
            medalActTrans.parent = gameObject.transform;
            medalActTrans.localPosition = Vector3.zero;

            var renderQueueCtrl = medalActObj.AddComponent<OverrideRenderQueue>();
            renderQueueCtrl.IsRecursive = true;
            renderQueueCtrl.RenderQueue = 4000;

            // メダル獲得演出
            bool isAnimationFinished = false;
            var medalActAnimCtrl = medalActObj.AddComponent<AnimationBundleController>();
            medalActAnimCtrl.Play(() =>
                {
                    isAnimationFinished = true;
                });

            // Starts the particles so their flight ends near the animation's end: with a length of
            // 3 and m_medalPerticleSec 1.8 it waits 1.2 s; shorter animations wait 0.
            var waitSecForShowMedal = Mathf.Max(medalActAnimCtrl.GetLength() - m_medalPerticleSec, 0f);
            yield return new WaitForSeconds(waitSecForShowMedal);

            var gmCenterWorldPos = m_bottomInfo.GMCenterWorldPos;
            var medalPerticleObjList = new List<GameObject>();

            // Angle between particles around a circle; for Gold, 2π/8 gives 45°, so with radius
            // 100 particle 0 sits at (100,0) and particle 2 at (0,100). The switch never yields a
            // count of 0.
            float medalPerticleIntervalRad = (Mathf.PI * 2f) / medalPerticleCount;
            float defaultMedalPerticleDistance = 0;

            for (int i = 0; i < medalPerticleCount; ++i)
            {
                var medalPerticle = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Guild/PvnOly/PvnOly_Eff_MedalParticle"));
                m_medalGetObjs.Add(medalPerticle);
                var medalPerticleTrans = medalPerticle.transform;
                medalPerticleTrans.parent = gameObject.transform;
                medalPerticleTrans.localPosition = new Vector3(m_medalParticleRadius * Mathf.Cos(medalPerticleIntervalRad * i),
                                                               m_medalParticleRadius * Mathf.Sin(medalPerticleIntervalRad * i),
                                                               0f);

                EventNotify notify = medalPerticle.GetComponent<EventNotify>();
                if (notify != null)
                {
                    notify.AttachNotifyObject(this.gameObject, false);
                }

                medalPerticleObjList.Add(medalPerticle);
                // Largest world distance from any particle to the GM center, used to scale each
                // particle's flight time.
                defaultMedalPerticleDistance = Mathf.Max(defaultMedalPerticleDistance, Vector3.Distance(medalPerticleTrans.position, gmCenterWorldPos));
            }
            yield return 0;

            // Called one frame after spawning the particles.
            m_bottomInfo.StartIn(true);

            for(int i=0; i < medalPerticleObjList.Count; ++i)
            {
                var medalPerticlePosition = medalPerticleObjList[i].transform.position;
                var medalPerticleDistance = Vector3.Distance(medalPerticlePosition, gmCenterWorldPos);
                var medalPerticleEaseRatio = medalPerticleDistance / defaultMedalPerticleDistance;
                // Each particle first drifts 10% of the way to the GM over 0.6 s after 0.4 s, then
                // at 1 s flies the rest in (m_medalPerticleSec - 1) × its distance ratio; with 1.8
                // the farthest takes 0.8 s and one at half that distance 0.4 s.
                iTween.MoveTo(medalPerticleObjList[i], iTween.Hash("position", (medalPerticlePosition + ((gmCenterWorldPos - medalPerticlePosition) * 0.1f)), "time", 0.6f, "delay", 0.4f, "easetype", iTween.EaseType.easeOutSine));
                // Each particle's arrival calls BrightGM, so it runs once per particle.
                iTween.MoveTo(medalPerticleObjList[i], iTween.Hash("position", gmCenterWorldPos, "time", Mathf.Max(m_medalPerticleSec - 1f, 0f) * medalPerticleEaseRatio, "delay", 1f, "easetype", m_medalParticleEase, "oncompletetarget", this.gameObject, "oncomplete", "BrightGM", "oncompleteparams", gmCenterWorldPos));
            }

            // Waits for the main medal animation before cleaning up.
            while(!isAnimationFinished)
            {
                yield return 0;
            }
            Destroy(medalActObj);
            EndMedalGet();

            break;
        }
    }

    /// <summary>
    /// Also called when the input blocker is tapped during MedalGet; the move to Idle lets Update
    /// stop the "MedalGet" coroutine by name.
    /// </summary>
    public void EndMedalGet()
    {
        StopCoroutine(MedalGet());

        for (int i = 0; i < m_medalGetObjs.Count; ++i)
        {
            if (m_medalGetObjs[i] != null)
            {
                // Tweens are stopped before destroying so a skipped particle sends no further
                // BrightGM.
                iTween.Stop(m_medalGetObjs[i]);
                Object.Destroy(m_medalGetObjs[i]);
            }
            // Entries are nulled, not removed; MedalGet clears the list when it next starts.
            m_medalGetObjs[i] = null;
        }
        if (m_medalGetResHolder != null) { m_medalGetResHolder.Dispose(); m_medalGetResHolder = null; }

        StartCoroutine(Fade(false, 0.2f));
        m_inputBlocker.SetActive(false);

        m_nextState = State.Idle;
    }

    /// <summary>
    /// Spawns the GM highlight 200 units toward negative z from the GM center, plays the summon
    /// sound and notifies the bottom info; this object is not added to m_medalGetObjs.
    /// </summary>
    private void BrightGM(Vector3 gmPos)
    {
        var pivot = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Guild/PvnOly/PvnOly_MedalGM"));
        pivot.transform.position = gmPos + new Vector3(0f, 0f, -200f);

        SoundManager.GetInstance().PlaySE(SoundManager.SE.Summon);

        if (m_bottomInfo == null) { return; }
        m_bottomInfo.StartMedalGet();
    }

    private void AdvanceFirstAct()
    {
        // With five entries, leaving index 4 makes it 5, which is past the end, so the machine
        // returns to Idle.
        ++m_firstActIndex;
        if (m_firstActIndex < m_firstActStateList.Count)
        {
            m_nextState = m_firstActStateList[m_firstActIndex];
        }
        else
        {
            m_nextState = State.Idle;
        }
    }

    /// <summary>
    /// Ends the opening act early: the remaining steps are dropped and the machine returns to Idle.
    /// </summary>
    private void StopFirstAct()
    {
        m_firstActStateList.Clear();
        m_firstActIndex = 0;

        m_nextState = State.Idle;
    }

    /// <summary>
    /// Waits until no dialog is open, then shows a self-destroying OK dialog and waits for it to
    /// close.
    /// </summary>
    private IEnumerator CreateAndWaitSimpleDialog(string title, string message)
    {
        // すでにダイアログが出てたら待つ
        while (true)
        {
            if (DialogManager.GetInstance().GetDialog() == null) { break; }
            yield return 0;
        }

        // ダイアログ作成
        bool isClicked = false;
        Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
        DialogManager.GetInstance().SetDialogInfo((int)DialogManager.DialogType.OK, title, message);
        DialogManager.GetInstance().SetAutoDestroy(true);
        DialogManager.GetInstance().SetOnCloseCompleteDelegate((int result) =>
        {
            isClicked = true;
        });

        while (!isClicked)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Ramps the board's alpha linearly between 0 and 0.5, never fully opaque, keeping its RGB;
    /// with sec 0.5 at s = 0.25 a fade to black has alpha 0.25. The exact end value is set after
    /// the loop, also when sec ≤ 0.
    /// </summary>
    private IEnumerator Fade(bool toBlack, float sec)
    {
        if (m_fadeBoard == null) { yield break; }

        var s = 0f;
        var ratio = 0f;
        Color orgColor = m_fadeBoard.color;
        Color calcColor = orgColor;

        while (s < sec)
        {
            ratio = s / sec;
            calcColor.a = 0.5f * (toBlack ? ratio : (1f - ratio));
            m_fadeBoard.color = calcColor;

            s += Time.deltaTime;
            yield return 0;
        }

        calcColor.a = toBlack ? 0.5f : 0f;
        m_fadeBoard.color = calcColor;
    }

    private GameObject InstantiateGuildMasterDialog()
    {
        var dialog = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Guild/PvnOly/GuildMasterDialog"));
        dialog.transform.parent = gameObject.transform;
        // Parented to this object and placed 44 units above its origin.
        dialog.transform.localPosition = new Vector3(0f, 44f, 0f);

        return dialog;
    }

    private void OnPressedBlocker(EX2D_Button button)
    {
        // Tapping the blocker skips the medal effect; taps in any other state are ignored.
        if (m_state == State.MedalGet) { EndMedalGet(); }
    }
}
