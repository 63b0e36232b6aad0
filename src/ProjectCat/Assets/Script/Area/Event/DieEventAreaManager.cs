/*
 * Runs an area screen for a team-based event. Init replaces the built-in map with a downloaded map
 * prefab, then downloads the current team's emblem, leader icon and background images into
 * dictionaries keyed by team ID. SetStageData reads the event data that only Init stores, and it
 * takes one of two paths. Past the FIRST state with a team assigned, it builds the team UI right
 * away and, in Easy difficulty, loads per-stage icon effects before handing the stages to the base
 * class. Otherwise it plays an opening animation, then an optional opening talk, and builds the UI
 * after that. OnDestroy releases the map, the textures and any effect holders that are still kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Extends the base area with the event's team UI, navigator, clear dialog and HQ dialog, and falls
/// back to base behaviour where the event data is absent.
/// </summary>
public class DieEventAreaManager : AreaManager
{
    /// <summary>
    /// Parent for the area info UI that _SetupEventUI_AreaUI creates. If it is left unassigned,
    /// that UI is silently skipped, and TalkUiActive only toggles the roots that are assigned.
    /// </summary>
    [SerializeField] private UnityEngine.GameObject m_teamInfoRoot = null;
    /// <summary>
    /// Parent for the move-team dialog shown in the FIRST, SELECT_TEAM and APPEAR_BOSS states.
    /// </summary>
    [SerializeField] private UnityEngine.GameObject m_moveDialogRoot = null;
    /// <summary>
    /// Parent for the team colour frame built once a team is decided.
    /// </summary>
    [SerializeField] private UnityEngine.GameObject m_frameRoot = null;

    /// <summary>
    /// Only Init assigns this. It stays null when the area data or its event part is missing, and
    /// then most overrides return early or defer to the base class.
    /// </summary>
    private DieEventAreaData m_dieEvData = null;

    // Map Prefab
    private GameObject m_assetBundleMap = null;

    // 各情報
    private DieEventAreaUI m_uiCtrl = null;
    /// <summary>
    /// Non-null while the HQ dialog is open, so InvokeStageSpecial cannot open a second one. The
    /// dialog's close callback resets it.
    /// </summary>
    private DieEventHQDialog m_hqDialog = null;

    // エンブレム
    private UnityEngine.Texture2D m_dIconTex = null;

    public UnityEngine.Texture2D DIconTex { get { return m_dIconTex; } }

    /// <summary>
    /// These three dictionaries are keyed by team ID and stay null until _DownloadImages succeeds.
    /// Each download replaces them with fresh single-entry dictionaries.
    /// </summary>
    private Dictionary<int, UnityEngine.Texture2D> m_emblemTexDict = null;      // ボスチームエンブレムテクスチャ
    private Dictionary<int, UnityEngine.Texture2D> m_leaderIconDict = null;     // ボスチームリーダー顔画像
    private Dictionary<int, UnityEngine.Texture2D> m_frameTexDict = null;       // チームカラーフレーム

    /// <summary>
    /// Keys carry the "icne_" prefix added in _DownloadIconEffects, and GetIconEffectByAssetName
    /// adds the same prefix when it reads. This stays null outside Easy difficulty, because nothing
    /// is loaded there.
    /// </summary>
    private Dictionary<string, ResourceHolder> m_iconEffHolderDict = null;      // Iconエフェクト

    // openning
    private bool m_isDownloadingOp = false;

    // 初期化
    public override void Init(AreaData areaData, Action onEndInit)
    {
        // Null is passed so the base does not report completion; onEndInit is called here only
        // after the image downloads finish.
        base.Init(areaData, null);

        ResourceHolder resourceHolderAreaBG = EL_Singleton<GameManager>.GetInstance().GetResourceHolderAreaBG();
        if (resourceHolderAreaBG != null)
        {
            // The built-in map is hidden only when a downloaded background holder exists, so
            // without one the default map stays visible.
            BG_map.SetActive(false);
            this.m_assetBundleMap = (UnityEngine.Object.Instantiate(resourceHolderAreaBG.Resource) as GameObject);
            if (this.m_assetBundleMap != null)
            {
                UnityEngine.Transform transform = this.m_assetBundleMap.transform;
                // Parented under BG with zero position and unit scale, so the prefab lines up with
                // the background's origin.
                transform.parent = this.BG.transform;
                transform.localPosition = UnityEngine.Vector3.zero;
                transform.localScale = UnityEngine.Vector3.one;
            }
        }

        // 取得失敗
        if (areaData == null || areaData.dieEventData == null)
        {
            // The failure path still calls onEndInit so the caller is not left waiting, but
            // m_dieEvData stays null.
            if (onEndInit != null)    onEndInit();
            return;
        }

        this.m_dieEvData = areaData.dieEventData;

        // If the team info is null, no request is made and the callback runs at once.
        _DownloadImages(m_dieEvData, () =>
        {
            if (onEndInit != null)    onEndInit();
        });
    }

    // ステージデータセット
    public override void SetStageData(AreaData area_data, StageData[] stageData, string _catsTalk, Action onEnd)
    {
        // True only when the state has moved past FIRST and a team is known. For example, a FIRST
        // state gives false whatever the team info is. A DECIDE_TEAM state with null team info
        // also gives false and takes the opening branch, where _DownloadOpeningEffectAct returns
        // at once because the state is not FIRST.
        bool isBossUiInitialized = (m_dieEvData != null && (m_dieEvData.state != (int)DieEventAreaData.STATE.FIRST && m_dieEvData.teamInfo != null));

        if (isBossUiInitialized)
        {
            // The team UI is built before the effects finish loading, so it shows while the
            // download is in progress.
            _SetupEventUI(this.m_dieEvData);

            _DownloadIconEffects(stageData, () => 
            {
                // Null is passed so onEnd fires only after the effect objects below have been
                // attached. StageObj is indexed in step with stageData.
                base.SetStageData(area_data, stageData, _catsTalk, null);

                // Iconエフェクト生成
                for (int i = 0; i < stageData.Length; i++)
                {
                    // Stages with no matching stage object are skipped instead of throwing when
                    // the two arrays differ in length.
                    if (this.StageObj == null || StageObj.Length <= i || this.StageObj[i] == null)
                    {
                        continue;
                    }

                    if ( !_IsNeedIconEffect(stageData[i]) )
                    {
                        continue;
                    }

                    // Returns null when no effects were loaded, as in non-Easy difficulty, so no
                    // icon effects appear there.
                    UnityEngine.Object effObj = this.GetIconEffectByAssetName(stageData[i].iconEffectAsset);
                    if(effObj != null)
                    {
                        AreaStage areaStage = this.StageObj[i].GetComponent<AreaStage>();
                        if(areaStage != null)
                        {
                            GameObject instObj = UnityEngine.Object.Instantiate(effObj) as GameObject;
                            areaStage.SetIconEffectObj(instObj);
                        }
                    }
                }

                if (onEnd != null)  onEnd();
            });
        }
        else
        {
            // Set before the download starts so OnBackButton is ignored until the opening
            // animation has finished.
            this.m_isDownloadingOp = true;
            _DownloadOpeningEffectAct(() => 
            {
                this.m_isDownloadingOp = false;

                // onEnd fires before the opening talk runs, so the caller does not wait for the
                // story to end.
                if (onEnd != null)  onEnd();

                // チーム決定前オープニング
                DieEventAreaData.TalkData talkData = this.m_dieEvData != null ? this.m_dieEvData.openingTalkData : null;
                if (talkData != null)
                {
                    // 非アクティブにして会話UIは自分で作る
                    base.TalkUiActive(false);

                    // 会話ＵＩ作成
                    TalkStoryManager.CreateAndOpen(this.gameObject
                        , () =>
                        {
                            // ストーリーが終わったらボスの顔画像等表示
                            _SetupEventUI(this.m_dieEvData);
                        }
                        , talkData.images
                        , talkData.sounds
                        , talkData.ses
                        , talkData.script
                        , true
                    );
                }
                else
                {
                    // With no opening talk, the team UI is built right after the animation.
                    _SetupEventUI(this.m_dieEvData);
                }
            });
        }
    }

    // 猫生成
    protected override GameObject InstantiateCat()
    {
        // The navigator is created only once a team is assigned, because its face comes from that
        // team's leader icon.
        if (this.m_dieEvData == null || this.m_dieEvData.teamInfo == null)
        {
            return null;
        }

        // ナビゲーター生成
        GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Neko/Navigator") ) as GameObject;
        obj.transform.localPosition = new Vector3(0.0f, 1720f, -200f);
        // The default position is passed through a per-device adjustment before it is used.
        obj.transform.localPosition = EL_Singleton<PhoneTypeAdjustManager>.GetInstance().GetNavigatorPos(obj.transform.localPosition);

        // Texture & メッセージ初期化
        NavigatorManager naviMng = obj.GetComponent<NavigatorManager>();
        if (naviMng != null && this.m_dieEvData != null)
        {
            // The face is null if the leader icon was not downloaded for this team ID.
            naviMng.SetChara(GetLeaderIconTexByID(this.m_dieEvData.teamInfo.id));
            naviMng.SetMessage(this.catsTalk);
        }

        return obj;
    }

    // クリア
    protected override void OnEndStageClearEvent()
    {
        // When the flag is set, the base clear flow is replaced: the state goes back to MAIN, a
        // particle and sound play, and confirming the message dialog moves the game to the world
        // scene.
        if (m_dieEvData != null && m_dieEvData.showBackDialogFlg)
        {
            // 止める
            m_State = STATE.MAIN;

            // パーティクルSE
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll);
            UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Quest/QuestClearPresentParticle"));

            // ダイアログ表示
            Utils.ShowSimpleOkDialog(this.m_dieEvData.backDialogMsg, () =>
            {
                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
            });
        }
        else
        {
            // 通常のイベントエリア
            base.OnEndStageClearEvent();
        }
    }

    // Back
    protected override void OnBackButton(EX2D_Button button)
    {
        // Back is ignored while the opening animation is downloading or playing.
        if ( this.m_isDownloadingOp )
        {
            return;
        }

        base.OnBackButton(button);
    }

    // 終了
    protected override void OnDestroy()
    {
        // The base cleanup runs first, then this area's own resources are released.
        base.OnDestroy();

        if (m_assetBundleMap != null)
        {
            UnityEngine.Object.Destroy(m_assetBundleMap);
            m_assetBundleMap = null;
        }

        // tex
        Utils.DestroyTexture(ref m_dIconTex);
        // Each texture dictionary is released through the same helper as the single texture.
        Utils.DestroyTexture(ref m_emblemTexDict);
        Utils.DestroyTexture(ref m_leaderIconDict);
        Utils.DestroyTexture(ref m_frameTexDict);

        // holder
        if (m_iconEffHolderDict != null)
        {
            // The icon effect holders are disposed here because the field keeps ownership of them
            // after loading.
            foreach (ResourceHolder item in m_iconEffHolderDict.Values)
            {
               if(item != null) item.Dispose();
            }

            m_iconEffHolderDict.Clear();
            m_iconEffHolderDict = null;
        }
    }

    // ステージ開始前に、通常はイベントストーリー開始
    public override void InvokeStageSpecial()
    {
        // Without event data there is nothing to show, so the special action does nothing.
        if (this.m_dieEvData == null)
        {
            return;
        }

        // Hqダイアログ
        if (m_hqDialog != null)
        {
            // An HQ dialog is already open, so a repeated request is ignored.
            return;
        }

        // The area is hidden while the dialog is up. The dialog's close callback shows the area
        // again and clears m_hqDialog, which allows the dialog to be opened again.
        this.SetActive( false );

        GameObject obj = UnityEngine.Object.Instantiate( UnityEngine.Resources.Load("Prefabs/Event/Die/DieEventHQDialog") ) as GameObject;
        obj.transform.parent = this.gameObject.transform;

        m_hqDialog = obj.GetComponent<DieEventHQDialog>();
        // The close callback is registered before SetInfo fills the dialog from the event data.
        m_hqDialog.Initialize(() =>
        {
            this.SetActive( true );
            m_hqDialog = null;
        });
        m_hqDialog.SetInfo(this.m_dieEvData);
    }

    // 会話UIのアクティブ
    public override void TalkUiActive(bool active, int stageIndex = -1, bool memoriFlag = false)
    {
        // Along with the base talk UI, the area UI, the move dialog root and the frame root are
        // shown or hidden together.
        base.TalkUiActive(active, stageIndex, memoriFlag);
        if (m_uiCtrl != null)
        {
            m_uiCtrl.gameObject.SetActive(active);
        }
        if (m_moveDialogRoot != null)
        {
            m_moveDialogRoot.SetActive(active);
        }
        if (m_frameRoot != null)
        {
            m_frameRoot.SetActive(active);
        }
    }

    // アクティブ切替
    public override void SetActive(bool flg)
    {
        base.SetActive(flg);
    }

    public Texture2D GetEmblemTexByID(int teamID)
    {
        // This and the two lookups below return null when the download has not finished or the
        // team ID has no entry.
        if (this.m_emblemTexDict != null && this.m_emblemTexDict.ContainsKey(teamID))
        {
            return this.m_emblemTexDict[teamID];
        }

        return null;
    }

    public Texture2D GetLeaderIconTexByID(int teamID)
    {
        if (this.m_leaderIconDict != null && this.m_leaderIconDict.ContainsKey(teamID))
        {
            return this.m_leaderIconDict[teamID];
        }
        return null;
    }

    public Texture2D GetFrameTexByID(int teamID)
    {
        if (this.m_frameTexDict != null && this.m_frameTexDict.ContainsKey(teamID))
        {
            return this.m_frameTexDict[teamID];
        }

        return null;
    }

    public UnityEngine.Object GetIconEffectByAssetName(string name)
    {
        if (this.m_iconEffHolderDict == null || this.m_iconEffHolderDict.Count <= 0)
        {
            return null;
        }

        // The prefix must match the keys built in _DownloadIconEffects, or every lookup misses.
        string key = "icne_" + name;
        if (this.m_iconEffHolderDict.ContainsKey(key))
        {
            return this.m_iconEffHolderDict[key].Resource;
        }

        return null;
    }


    /// <summary>
    /// Builds a request for the emblem, leader icon and area background paths in that fixed order.
    /// The returned textures are read back by position: index 0 goes to the emblem dictionary, 1 to
    /// the leader icon dictionary, and 2 to the frame dictionary.
    /// </summary>
    private void _DownloadImages(DieEventAreaData data, Action onEnd)
    {
        if (data == null)
        {
            if (onEnd != null)    onEnd();
            return;
        }

        // 今所駐屯中のチーム情報
        DieEventTeamData teamInfo = data.teamInfo;

        // 取得対象URLリストを作成
        List<string> imagePaths = new List<string>();
        if (teamInfo != null)
        {
            imagePaths.Add(DieEventUtils.GetEmblemImagePath(teamInfo.emblemLargeImg));   
            imagePaths.Add(DieEventUtils.GetEmblemImagePath(teamInfo.leaderIconImg));
            imagePaths.Add(DieEventUtils.GetEmblemImagePath(teamInfo.areaBgImg));
        }

        // An empty list happens when the team info is null; the request is then skipped and onEnd
        // runs at once.
        if (imagePaths.Count <= 0)
        {
            if (onEnd != null)    onEnd();
            return;
        }

        NetworkRequestManager.GetInstance().requestImagesByPath(imagePaths, (result, textures) =>
        {
            // On a negative result the game switches to the FATAL scene and onEnd is never called.
            if (result < 0)
            {
                EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                return;
            }

            this.m_emblemTexDict = new Dictionary<int, Texture2D>();
            this.m_emblemTexDict[teamInfo.id] = textures[0];

            this.m_leaderIconDict = new Dictionary<int, Texture2D>();
            this.m_leaderIconDict[teamInfo.id] = textures[1];

            this.m_frameTexDict = new Dictionary<int, Texture2D>();
            this.m_frameTexDict[teamInfo.id] = textures[2];

            if (onEnd != null)    onEnd();

        }, 0, false);
    }

    /// <summary>
    /// Loads the per-stage icon effects only in Easy difficulty; other modes and a null array
    /// complete at once.
    /// </summary>
    private void _DownloadIconEffects(StageData[] stages, Action onEnd)
    {
        if (stages == null || EL_Singleton<GameManager>.GetInstance().GetCurrentDifficultyMode() != DifficultyMode.Easy)
        {
           if (onEnd != null)    onEnd();
           return;
        }

        // エフェクト情報を作る
        List<LoadCommand> iconEffectCommands = new List<LoadCommand>();
        for (int i = 0; i < stages.Length; i++)
        {
            StageData cStage = stages[i];
            if (_IsNeedIconEffect(cStage))
            {
               // Each stage's own asset version is passed with its prefixed name.
               iconEffectCommands.Add(new LoadCommand("icne_" + cStage.iconEffectAsset, cStage.iconEffectAssetVer, string.Empty));
            }
        }

        // When no stage qualifies, no load runs and m_iconEffHolderDict stays null.
        if (iconEffectCommands.Count <= 0)
        {
           if (onEnd != null)    onEnd();
           return;
        }

        EL_Singleton<ResourceManager>.GetInstance().Load(
            iconEffectCommands,
            delegate(Dictionary<string, ResourceHolder> loadedResourceList)
        {
            // The holders are kept so the effects can be looked up later; OnDestroy disposes them.
            m_iconEffHolderDict = loadedResourceList;

            if (onEnd != null)    onEnd();
        });
    }

    private void _DownloadOpeningEffectAct(Action onEnd)
    {
        // The opening animation belongs only to the FIRST state; in any other state onEnd runs at
        // once.
        if (m_dieEvData == null || m_dieEvData.state != (int)DieEventAreaData.STATE.FIRST)
        {
            if (onEnd != null)    onEnd();
            return;
        }

        // エフェクト情報を作る
        List<LoadCommand> iconEffectCommands = new List<LoadCommand>();
        {
            iconEffectCommands.Add(new LoadCommand("eact_" + m_dieEvData.openingAssetName, m_dieEvData.openingAssetVer, string.Empty));
        }

        if (iconEffectCommands.Count <= 0)
        {
            if (onEnd != null)    onEnd();
            return;
        }

        // ロードを実行
        EL_Singleton<ResourceManager>.GetInstance().Load(
            iconEffectCommands,
            (loadedResourceList) =>
            {
                // Playback runs as a coroutine because it waits on fades and on the animation
                // across frames.
                StartCoroutine(_PlayOpeningEffect(loadedResourceList, onEnd));
            });
    }

    /// <summary>
    /// Runs the whole opening sequence in order: fade to black, stop the BGM, disable the battle
    /// and dialog cameras, move the UI camera away, play the animation, then restore the cameras
    /// and BGM, fade in and call onEnd.
    /// </summary>
    private IEnumerator _PlayOpeningEffect(Dictionary<string, ResourceHolder> loadedResourceList, Action onEnd)
    {
        string assetName = "eact_" + m_dieEvData.openingAssetName;
        // If the asset did not load, onEnd is called without any fade or camera change.
        if (loadedResourceList == null || loadedResourceList.Count <= 0 || !loadedResourceList.ContainsKey(assetName))
        {
            if (onEnd != null)    onEnd();
            yield break;
        }

        bool isWait = true;

        GameManager gameMng = EL_Singleton<GameManager>.GetInstance();
        Vector3 uiCamOrgPos = gameMng.UICamera.transform.position;

        // フェードアウト
        if (!EL_Singleton<FaderManager>.GetInstance().isFade(FaderManager.TYPE.MASTER))
        {
            while (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
            {
                yield return 0;
            }

            // ブラックアウト
            isWait = true;
            EL_Singleton<FaderManager>.GetInstance().FadeOut(FaderManager.TYPE.MASTER, 1.0f, Color.black, () =>
            {
                isWait = false;
            });
            while (isWait)
            {
                yield return 0;
            }
        }

        // 背景セット前にBGM停止
        int lastBgmIndex = EL_Singleton<SoundManager>.GetInstance().LastBgmIndex;
        EL_Singleton<SoundManager>.GetInstance().StopBGM();

        // カメラを無効化・注視点移動
        gameMng.BattleCamera.gameObject.SetActive(false);
        gameMng.UICameraDialog.gameObject.SetActive(false);
        // The UI camera is moved to x 5000 and y 5000 with its z unchanged, and its saved position
        // is restored after playback.
        gameMng.UICamera.transform.position = new Vector3(5000.0f, 5000.0f, uiCamOrgPos.z);

        // エフェクト生成
        GameObject bundleObj = UnityEngine.Object.Instantiate(loadedResourceList[assetName].Resource) as GameObject;
        Transform trans = bundleObj.transform;
        trans.position = Vector3.zero;

        // Rootのみ生成して走る
        AnimationBundleController bundleCtrl = null;
        // The search includes inactive children. Only the first Animator found gets the
        // controller.
        Animator[] animatorList = bundleObj.GetComponentsInChildren<Animator>(true);
        if (animatorList != null && animatorList.Length > 0)
        {
            Animator anim = animatorList[0];
            bundleCtrl = anim.gameObject.AddComponent<AnimationBundleController>();
        }

        // 終わるまで待機
        if (bundleCtrl != null)
        {
            bundleCtrl.gameObject.SetActive(true);
            isWait = true;
            bundleCtrl.Play(() =>
            {
                isWait = false;
            });
            while (isWait)
            {
                yield return 0;
            }
        }

        // カメラを戻す
        gameMng.BattleCamera.gameObject.SetActive(true);
        gameMng.UICameraDialog.gameObject.SetActive(true);
        gameMng.UICamera.transform.localPosition = uiCamOrgPos;

        // resource
        if (loadedResourceList != null)
        {
            // The loaded holders are local to this sequence, so they are disposed here rather than
            // in OnDestroy.
            foreach (ResourceHolder holder in loadedResourceList.Values)
            {
                if (holder != null)    holder.Dispose();
            }
            loadedResourceList.Clear();
            loadedResourceList = null;
        }

        if (bundleCtrl != null)
        {
            // Destroys the GameObject that the controller was added to.
            UnityEngine.Object.Destroy(bundleCtrl.gameObject);
        }

        // BGMを戻す
        EL_Singleton<SoundManager>.GetInstance().PlayBgm((SoundManager.BGM)lastBgmIndex, 0.0f, null, 0, false);

        // Fade In
        isWait = true;
        // onEnd is called only after the fade-in has completed.
        EL_Singleton<FaderManager>.GetInstance().FadeIn(FaderManager.TYPE.MASTER, 1.0f, Color.black, () =>
        {
            isWait = false;
        });
        while (isWait)
        {
            yield return 0;
        }

        if (onEnd != null)  onEnd();
    }

    /// <summary>
    /// Shared by the load step and the attach step so both pick the same stages: a stage needs an
    /// effect asset name and a state of 1 or 2.
    /// </summary>
    private bool _IsNeedIconEffect(StageData stage)
    {
        if (string.IsNullOrEmpty(stage.iconEffectAsset))
        {
            return false;
        }

        if (stage.state != 1
            && stage.state != 2)
        {
            return false;
        }

        return true;
    }

    private void _SetupEventUI(DieEventAreaData data)
    {
        if (data == null)
        {
            return;
        }

        // FIRST, SELECT_TEAM and APPEAR_BOSS show the move-team dialog. DECIDE_TEAM and any other
        // value show the area info UI and the colour frame.
        switch ((DieEventAreaData.STATE)data.state)
        {
            case DieEventAreaData.STATE.FIRST:          // 最初
            case DieEventAreaData.STATE.SELECT_TEAM:    // チーム選択中
            case DieEventAreaData.STATE.APPEAR_BOSS:    // ボス戦出現中
                this._SetupEventUI_MoveTeamDialog(data);
                break;
            case DieEventAreaData.STATE.DECIDE_TEAM:    // チーム決定済み
            default:                                    // 上記以外
                DieEventTeamData teamData = data.teamInfo;
                this._SetupEventUI_AreaUI(teamData);
                this._SetupEventUI_Frame(teamData);
                break;
        }
    }

    private void _SetupEventUI_AreaUI(DieEventTeamData data)
    {
        if (data == null || m_teamInfoRoot == null)
        {
           return;
        }

        // 生成済みの破棄
        if (m_uiCtrl != null)
        {
            UnityEngine.Object.Destroy(m_uiCtrl.gameObject);
            m_uiCtrl = null;
        }

        // prefab
        GameObject obj = UnityEngine.Object.Instantiate( UnityEngine.Resources.Load("Prefabs/Area/Event/DieEventAreaUI") ) as GameObject;
        Transform trans = obj.transform;
        trans.parent = this.m_teamInfoRoot.transform;
        trans.localPosition = UnityEngine.Vector3.zero;
        trans.localScale = UnityEngine.Vector3.one;

        m_uiCtrl = obj.GetComponent<DieEventAreaUI>();
        m_uiCtrl.Initialize();

        // The emblem is null if it was not downloaded for this team.
        m_uiCtrl.SetInfo(data, this.GetEmblemTexByID(data.id), true);
    }

    private void _SetupEventUI_MoveTeamDialog(DieEventAreaData data)
    {
        if (data.teamList == null || m_moveDialogRoot == null)
        {
           return;
        }

        // prefab
        GameObject obj = UnityEngine.Object.Instantiate( UnityEngine.Resources.Load("Prefabs/Event/Die/DieEventMoveDialog") ) as GameObject;
        Transform trans = obj.transform;
        trans.parent = this.m_moveDialogRoot.transform;
        trans.localPosition = UnityEngine.Vector3.zero;
        trans.localScale = UnityEngine.Vector3.one;

        DieEventMoveDialog dialog = obj.GetComponent<DieEventMoveDialog>();
        if (dialog == null)
        {
           return;
        }

        // -1 is passed when no team is currently assigned.
        int currentTeamID = m_dieEvData.teamInfo != null ? m_dieEvData.teamInfo.id : -1;
        // The dialog receives a copy of the team list, so changes it makes do not touch the event
        // data.
        dialog.Setup(new List<DieEventTeamData>(data.teamList),  // コピー
            true,                   // FIRST内の再利用
            m_dieEvData.state,      // 現在のステート（ボス戦中かどうか判定する為）
            currentTeamID,          // 現在選択中のチームのID
            m_dieEvData.baseInfo.ruleUrl2,    // チーム選択時の詳細ルールリンク
            (endResult) =>
            {
                switch (endResult)
                {
                    case DieEventMoveDialog.EndResult.MOVE:
                        break;
                    case DieEventMoveDialog.EndResult.BACK:
                        break;
                }
            }
        );
    }

    private void _SetupEventUI_Frame(DieEventTeamData data)
    {
        if (data == null || m_frameRoot == null)
        {
           return;
        }

        // prefab
        GameObject obj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Area/Event/DieEventAreaFrame")) as GameObject;
        Transform trans = obj.transform;
        trans.parent = this.m_frameRoot.transform;
        trans.localPosition = UnityEngine.Vector3.zero;
        trans.localScale = UnityEngine.Vector3.one;

        // 表示位置調整
        trans.localPosition = EL_Singleton<PhoneTypeAdjustManager>.GetInstance().GetDieEventAreaFramePos(trans.localPosition);

        DieEventAreaFrame frame = obj.GetComponent<DieEventAreaFrame>();
        if (frame == null)
        {
           return;
        }

        frame.Initialize();
        // Uses the image that _DownloadImages stored under this team ID in the frame dictionary.
        frame.SetInfo( data, this.GetFrameTexByID(data.id) );
    }
}
