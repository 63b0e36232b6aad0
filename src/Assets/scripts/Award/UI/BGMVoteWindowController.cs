/*
 * Runs the BGM vote window. It instantiates the downloaded window prefab once, reuses the base
 * controller's buttons, adds prev, play and next controls, and lets the user page through vote
 * events and preview each event's BGM. The handlers share m_currentPage, m_currentEventData and
 * the preview flag. Paging and closing fade out a playing preview and restore the default award
 * BGM. UpdateSeriesEvent then frees the old event's images and downloads the new ones, and when
 * that download completes the banner, logos and title are filled in and input is unlocked.
 * m_isFinishInitialize holds off paging until any startup music switch is done, and a coroutine
 * updates the play area only while a preview is active.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BGMVoteWindowController : AwardVoteEventWindowControllerBase
{
    private BGMVoteWindow m_window = null;
    private AwardUIButton m_nextBGMButton = null;
    private AwardUIButton m_playButton = null;
    private AwardUIButton m_prevBGMButton = null;

    /// <summary>
    /// Handle of the UpdataPlayArea coroutine started once a preview begins. Initialize, paging and
    /// the back button stop it and reset the window's play area.
    /// </summary>
    private Coroutine m_playAreaUpdateCoroutine = null;

    /// <summary>
    /// True from the moment a preview track starts until the default BGM is restored. While it is
    /// true, the play button is ignored, and paging and the back button fade the preview out first.
    /// </summary>
    private bool m_isPressedPlayButtonOnCurrentEvent = false;
    /// <summary>
    /// False while Initialize may still be switching music; arrow presses only unlock the buttons
    /// until it turns true.
    /// </summary>
    private bool m_isFinishInitialize = false;

    #region property
    protected BGMVoteWindow Window { get { return this.m_window; } }
    protected AwardUIButton NextBGMButton { get { return this.m_nextBGMButton; } }
    protected AwardUIButton PlayButton { get { return this.m_playButton; } }
    protected AwardUIButton PrevBGMButton { get { return this.m_prevBGMButton; } }

    private bool IsPressedPlayButtonOnCurrentEvent { get { return m_isPressedPlayButtonOnCurrentEvent; } }
    private void SetPlayBGMFlag()
    {
        this.m_isPressedPlayButtonOnCurrentEvent = true;
    }
    private void ResetPlayBGMFlag()
    {
        this.m_isPressedPlayButtonOnCurrentEvent = false;
    }
    #endregion property
    /// <summary>
    /// May be called again. The prefab is built and buttons registered only while m_window is null,
    /// but the music reset, ranking id, start page and open tween run on every call. Returns false
    /// without a resource manager or when the prefab cannot be instantiated.
    /// </summary>
    public bool Initialize()
    {
        if (EL_Singleton<AwardResourceDataManager>.GetInstance() == null)  {
            return false;
        }
        AwardResourceDataManager aw_res_inst = EL_Singleton<AwardResourceDataManager>.GetInstance();

        this.m_isFinishInitialize = false;
        if (this.m_window == null) {
            GameObject window_prefab = (GameObject)Instantiate(aw_res_inst.GetDownloadAsset(
                        aw_res_inst.GetBGMAssetData().FileName));
            if (window_prefab == null)  {
                return false;
            }
            Transform myTrans = window_prefab.transform;
            myTrans.parent = this.transform;
            Utils.InitTransform(myTrans);
            this.m_window = window_prefab.AddComponent<BGMVoteWindow>();
            if (this.Window == null) {
                return false;
            }
            if (!this.Window.Parse()) {
            }

            // The base Initialize must run before RegisterButtons, because it registers the shared
            // buttons and builds the LogoButtons list that RegisterButtons then reconfigures.
            this.Initialize(this.Window);
            RegisterButtons();
        }

        SoundManager.BgmParam defaultBGMParam = EL_Singleton<AwardResourceDataManager>.I.GetDefaultAwardBGM();
        // A preview coroutine left over from an earlier open is stopped, and the play area is
        // reset.
        if (m_playAreaUpdateCoroutine != null) {
            this.StopCoroutine(m_playAreaUpdateCoroutine);
            this.Window.ResetPlayArea();
            m_playAreaUpdateCoroutine = null;
        }
        // If a preview was playing, the default award BGM restarts after a one-second fade, and
        // paging stays blocked until that track's play callback fires. Otherwise initialization is
        // marked finished at once.
        if (this.IsPressedPlayButtonOnCurrentEvent) {
            EL_Singleton<SoundManager>.I.StopBGMwithFadeOut(1.0f, 0.0f, () => {
                Action afterPlay = () => {
                    ResetPlayBGMFlag();
                    m_isFinishInitialize = true;
                };

                if (defaultBGMParam.IsIntroValid()) {
                    EL_Singleton<SoundManager>.I.PlayBGMwithIntro((SoundManager.BGM)defaultBGMParam.introBgmId, (SoundManager.BGM)defaultBGMParam.bgmId,
                            defaultBGMParam.introSecLength, 0.0f, 1.0f, afterPlay);
                }
                else {
                    EL_Singleton<SoundManager>.I.PlayBgm((SoundManager.BGM)defaultBGMParam.bgmId, 0.0f, afterPlay);
                }
            }, true);
        }
        else {
            ResetPlayBGMFlag();
            this.m_isFinishInitialize = true;
        }

        this.UpdateTicketCount();
        this.m_myRankingId = EL_Singleton<AwardResourceDataManager>.I.GetBGMRankingId();
        AwardViewLogData.EventPageData pageLog =
            EL_Singleton<AwardResourceDataManager>.I.PageViewLogData.GetEventPageLogData(MyRankingId);
        // When the logged SelectSeriesIndex is negative the window starts at page 0; otherwise it
        // resumes at the logged PageNum.
        if (pageLog.SelectSeriesIndex < 0) {
            m_currentPage = 0;
        }
        else {
            m_currentPage = pageLog.PageNum;
        }
        UpdateSeriesEvent(m_currentPage);
        // Cameras stay off until the open tween completes, and its callback turns them and the
        // buttons back on.
        this.SetAllCameraDisable();
        OnOpen(() => {
            this.SetAllButtonEnable();
            this.SetAllCameraEnable();
        });
        return true;
    }

    /// <summary>
    /// Logo buttons are reinitialized with no handler and forced untouchable, so the logos here are
    /// display-only. Prev and next reuse ids 102 and 104 so they page through the same branch as
    /// the base left and right buttons; play uses 108.
    /// </summary>
    private void RegisterButtons()
    {
        for (int i = 0; i < this.LogoButtons.Count; ++i) {
            this.LogoButtons[i].UIButton.Initialize(null, null, null, 0, false); // disable touch.
            this.LogoButtons[i].UIButton.SetForceDisableTouch();
            this.LogoButtons[i].UIButton.DisableTouch();
        }
        //prev
        this.m_prevBGMButton = Window.IconLeft.AddComponent<AwardUIButton>();
        this.PrevBGMButton.Initialize(null, null, this.OnPressedButton,
            102, false);
        this.AllUIButtons.Add(this.PrevBGMButton);

        //play
        this.m_playButton = Window.IconPlay.AddComponent<AwardUIButton>();
        this.PlayButton.Initialize(null, null, this.OnPressedButton,
            108, false);
        this.AllUIButtons.Add(this.PlayButton);

        //next
        this.m_nextBGMButton = Window.IconRight.AddComponent<AwardUIButton>();
        this.NextBGMButton.Initialize(null, null, this.OnPressedButton,
            104, false);
        this.AllUIButtons.Add(this.NextBGMButton);
    }

    #region abstract
    /// <summary>
    /// After the base call locks every button, the id is dispatched: 102 and 104 page, 106 votes
    /// and 108 previews. Any other id does nothing further.
    /// </summary>
    public override void OnPressedButton(int _id)
    {
        base.OnPressedButton(_id);
        if (_id == 102 || _id == 104) {
            OnPressedArrowButton(_id);
            return;
        }
        else if (_id == 106) {
            OnPressedVoteButton(_id);
            return;
        }
        else if (_id == 108) {
            OnPressedPlayButton();
            return;
        }
    }
    public override void OnPressedCurrentInfoButton(int _id)
    {
        if (_id != 107) {
            return;
        }
        // The banner camera is turned off before the info dialog opens over this window.
        SetAllCameraDisable();
        base.OnPressedCurrentInfoButton(_id);
    }

    private void OnPressedArrowButton(int _id)
    {
        // Pages wrap in both directions. With m_maxPage 3, left from page 0 gives -1 and then 2,
        // and right from page 2 gives 3 % 3 = 0.
        if (!this.m_isFinishInitialize) {
            this.SetAllButtonEnable();
            return;
        }
        int nextPage = _id == 102 ?
            (m_currentPage - 1) : ((m_currentPage + 1) % m_maxPage);
        if (nextPage < 0) {
            nextPage += m_maxPage;
        }
        SoundManager.BgmParam defaultBGMParam = EL_Singleton<AwardResourceDataManager>.I.GetDefaultAwardBGM();
        // While a preview plays, the fader is held in a loading state as the preview fades over
        // 1.5 seconds. The default BGM, the page change, the flag reset and the fader release all
        // happen in the fade callback, so the page does not change until then.
        if (this.IsPressedPlayButtonOnCurrentEvent) {
            EL_Singleton<FaderManager>.I.SetForceDisableUpdateFlag();
            EL_Singleton<FaderManager>.I.SetNowLoadingParam(1.0f, false);
            EL_Singleton<SoundManager>.I.StopBGMwithFadeOut(1.5f, 0.0f, () => {
                if (m_playAreaUpdateCoroutine != null) {
                    this.StopCoroutine(m_playAreaUpdateCoroutine);
                    this.m_playAreaUpdateCoroutine = null;
                    this.Window.ResetPlayArea();
                }
                if (defaultBGMParam.IsIntroValid()) {
                    EL_Singleton<SoundManager>.I.PlayBGMwithIntro((SoundManager.BGM)defaultBGMParam.introBgmId,
                            (SoundManager.BGM)defaultBGMParam.bgmId, defaultBGMParam.introSecLength, 0.0f, 1.0f);
                }
                else {
                    EL_Singleton<SoundManager>.I.PlayBgm((SoundManager.BGM)defaultBGMParam.bgmId, 0.0f);
                }
                UpdateSeriesEvent(nextPage);
                ResetPlayBGMFlag();
                EL_Singleton<FaderManager>.I.ResetForceDisableUpdateFlag();
                EL_Singleton<FaderManager>.I.SetNowLoadingParam(0.0f, false);
            }, true);
        }
        else {
            UpdateSeriesEvent(nextPage);
        }
    }

    /// <summary>
    /// Order matters: cameras and logos are hidden and the previous event's images freed before
    /// m_currentEventData is replaced, because the dispose step reads the old data. The new images
    /// are requested against series 0. m_currentPage is set right away, while the visible update
    /// waits for OnCompleteDownloadAllImage.
    /// </summary>
    private void UpdateSeriesEvent(int nextPage)
    {
        this.SetAllCameraDisable();
        SetDisableLogo();
        DisposeEventResources(m_currentEventData);
        m_currentEventData = EL_Singleton<AwardResourceDataManager>.I.GetVoteEventData(nextPage);
        m_currentSelectIndex = 0;
        this.DownloadRequestAllImage(m_currentEventData, m_currentSelectIndex,
                OnCompleteDownloadAllImage);
        m_currentPage = nextPage;
    }

    /// <summary>
    /// Logo paths are built with the same empty-path filter as the download, so the texture array
    /// lines up with the requested logos, not with SeriesInfo indexes when some paths are empty.
    /// The page is saved before buttons, cameras and logos come back on.
    /// </summary>
    private void OnCompleteDownloadAllImage()
    {
        AwardResourceDataManager instance = EL_Singleton<AwardResourceDataManager>.I;
        string bannerPath = AwardResourceDataManager.GetBannerPath(m_currentEventData.BannerImagePath);
        SetBannerTexture(instance.GetTexture(bannerPath));
        List<string> logoPath = new List<string>();
        for (int i = 0; i < m_currentEventData.SeriesInfo.Count; ++i) {
            if (string.IsNullOrEmpty(m_currentEventData.SeriesInfo[i].LogoImagePath)) {
                continue;
            }
            logoPath.Add(AwardResourceDataManager.GetLogoPath(m_currentEventData.SeriesInfo[i].LogoImagePath));
        }
        Window.SetTextureAndActivation(instance.GetTextures(logoPath.ToArray()));
        this.Window.EventTitleText.Text = m_currentEventData.EventName;
        this.UpdateSaveData();

        this.SetAllButtonEnable();
        this.SetAllCameraEnable();
        SetEnableLogo();
    }
 
    /// <summary>
    /// A missing event, a BGM bgmId of -1, or a preview that is already running only unlocks the
    /// buttons.
    /// </summary>
    private void OnPressedPlayButton()
    {
        //stop current bgm and play new bgm. with sound intro.
        if (m_currentEventData == null || m_currentEventData.BGM.bgmId == -1) {
            this.SetAllButtonEnable();
            return;
        }
        if (this.IsPressedPlayButtonOnCurrentEvent) {
            this.SetAllButtonEnable();
            return;
        }
        SoundManager.BgmParam eventBGM = m_currentEventData.BGM;
        // Buttons, the preview flag and the play-area coroutine are set only in the play callback,
        // so input stays locked until the track has started. When the intro is valid, the intro id
        // plays before the main id.
        Action afterPlay = () => {
            this.SetAllButtonEnable();
            this.SetPlayBGMFlag();
            m_playAreaUpdateCoroutine = this.StartCoroutine(UpdataPlayArea());
        };

        if (eventBGM.IsIntroValid()) {
            EL_Singleton<SoundManager>.I.PlayBGMwithIntro((SoundManager.BGM)eventBGM.introBgmId, (SoundManager.BGM)eventBGM.bgmId,
                    eventBGM.introSecLength, 0.0f, 1.0f, afterPlay);
        }
        else {
            EL_Singleton<SoundManager>.I.PlayBgm((SoundManager.BGM)eventBGM.bgmId, 0.0f, afterPlay);
        }
    }

    /// <summary>
    /// The buttons are locked only after the music handling. A playing preview fades out over one
    /// second before the default BGM resumes, while the flag is cleared at once and the close tween
    /// starts without waiting for the fade.
    /// </summary>
    public override void OnPressedBackButton(int _id)
    {
        if (_id != 100) {
            return;
        }
        this.UpdateSaveData();
        SoundManager.BgmParam defaultBGMParam = EL_Singleton<AwardResourceDataManager>.I.GetDefaultAwardBGM();
        if (m_playAreaUpdateCoroutine != null) {
            this.StopCoroutine(m_playAreaUpdateCoroutine);
            this.m_playAreaUpdateCoroutine = null;
            this.Window.ResetPlayArea();
        }
        if (this.IsPressedPlayButtonOnCurrentEvent) {
            EL_Singleton<SoundManager>.I.StopBGMwithFadeOut(1.0f, 0.0f, () => {
                if (defaultBGMParam.IsIntroValid()) {
                    EL_Singleton<SoundManager>.I.PlayBGMwithIntro((SoundManager.BGM)defaultBGMParam.introBgmId,
                            (SoundManager.BGM)defaultBGMParam.bgmId, defaultBGMParam.introSecLength, 0.0f, 1.0f);
                }
                else {
                    EL_Singleton<SoundManager>.I.PlayBgm((SoundManager.BGM)defaultBGMParam.bgmId, 0.0f);
                }
            }, true);
            ResetPlayBGMFlag();
        }
        this.SetAllButtonDisable();
        OnClose(() => {
            EL_Singleton<AwardUIManager>.I.UnRegisterController<BGMVoteWindowController>();
            EL_Singleton<AwardManager>.I.PopState();
            Destroy(this.gameObject);
        });
    }

    protected override void UpdateSaveData()
    {
        // Persists the current page and selected series index through the resource manager. It is
        // called before voting, opening the info dialog and closing, and after each page's images
        // load.
        EL_Singleton<AwardResourceDataManager>.I.UpdateBgmSaveData(this.m_currentPage, this.m_currentSelectIndex);
    }
    #endregion
 
    /// <summary>
    /// Waits frame by frame while no preview is active and otherwise advances the window's play
    /// area once per frame. It never ends on its own, so it has to be stopped through
    /// m_playAreaUpdateCoroutine.
    /// </summary>
    IEnumerator UpdataPlayArea() {
        while (true) {
            while (!IsPressedPlayButtonOnCurrentEvent) {
                yield return null;
            }
            this.Window.UpdatePlayArea();
            yield return null;
        }
    }
}
