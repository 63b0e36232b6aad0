/*
 * Runs a vote event window: it attaches AwardUIButton components to the objects the
 * EventVoteWindowBase exposes, sends their presses to handlers that check a fixed button id, and
 * opens or closes the window with iTween scale animations. Initialize must run first, because it
 * sets WindowBase, which every other member reads. Images for an event are requested from and
 * released through the AwardResourceDataManager singleton. Closing always disposes the resources
 * of m_currentEventData, so derived classes are expected to keep that field pointing at the event
 * on screen; the vote handler also reads it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AwardVoteEventWindowControllerBase : AbstractAwardWindowController
{
    private EventVoteWindowBase m_windowBase = null;
    private AwardUIButton m_statusButton = null;
    private AwardUIButton m_voteButton = null;
    private AwardUIButton m_leftButton = null;
    private AwardUIButton m_rightButton = null;
    private AwardUISubCamera m_eventBannerCamCtrl = null;
    private Renderer m_eventBannerRenderer = null;
    private List<AbstractAwardWindowController.LogoController> m_logoButtons = null;

    /// <summary>
    /// Set from the vote event count in Initialize; 1 is only the value before that call.
    /// </summary>
    protected int m_maxPage = 1;
    protected int m_currentSelectIndex = 0;
    /// <summary>
    /// Not read or written in this class; any use is left to derived classes.
    /// </summary>
    protected Type m_nextAreaState = null;
    protected int m_currentPage = 0;

    protected AwardVoteEventData.EventData m_currentEventData = null; //current select event data

    protected EventVoteWindowBase WindowBase { get { return this.m_windowBase; } }
    protected AwardUIButton StatusButton { get { return this.m_statusButton; } }
    protected AwardUIButton VoteButton { get { return this.m_voteButton; } }
    protected AwardUIButton LeftButton { get { return this.m_leftButton; } }
    protected AwardUIButton RightButton { get { return this.m_rightButton; } }
    public AwardUISubCamera EventBannerCamCtrl { get { return this.m_eventBannerCamCtrl; } }
    protected List<AbstractAwardWindowController.LogoController> LogoButtons {
        get { return this.m_logoButtons; }
    }

    public bool Initialize(EventVoteWindowBase _window)
    {
        // Without the resource manager nothing can be registered, so the bottom menu buttons are
        // re-enabled before failing, and the caller gets false instead of a half-built window.
        if (EL_Singleton<AwardResourceDataManager>.GetInstance() == null)  {
            EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
            return false;
        }
        this.m_windowBase = _window;
        // Clearing first keeps a repeated Initialize from leaving stale buttons in AllUIButtons
        // next to the new ones.
        this.AllUIButtons.Clear();

        this.RegisterBasicButtons();
        this.RegisterBasicCamera();
        m_maxPage = EL_Singleton<AwardResourceDataManager>.I.GetVoteEventDataCount();
        m_currentSelectIndex = 0;

        // Runs after WindowBase is set, since UpdateTicketCount returns early while it is null.
        this.UpdateTicketCount();
        EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
        return true;
    }

    private void RegisterBasicButtons()
    {
        //current info
        this.m_statusButton = WindowBase.CurrentStatusButtonObject.AddComponent<AwardUIButton>();
        // Each button id is fixed here: status 107, vote 106, left 102, right 104 and back 100.
        // The handlers compare against these values and ignore any other id.
        this.StatusButton.Initialize(null, null, this.OnPressedCurrentInfoButton,
            107, false);
        this.AllUIButtons.Add(this.StatusButton);

        //vote
        this.m_voteButton = WindowBase.VoteButtonObject.AddComponent<AwardUIButton>();
        this.VoteButton.Initialize(null, null, this.OnPressedVoteButton,
            106, false);
        this.AllUIButtons.Add(this.VoteButton);

        //left
        this.m_leftButton = WindowBase.LeftButtonObject.AddComponent<AwardUIButton>();
        // Left, right and the logos all share OnPressedButton, which here only disables input.
        // Derived classes tell them apart by id.
        this.LeftButton.Initialize(null, null, this.OnPressedButton,
            102, false);
        this.AllUIButtons.Add(this.LeftButton);

        //right
        this.m_rightButton = WindowBase.RightButtonObject.AddComponent<AwardUIButton>();
        this.RightButton.Initialize(null, null, this.OnPressedButton,
            104, false);
        this.AllUIButtons.Add(this.RightButton);
        //back
        this.m_backButton = WindowBase.BackButtonObj.AddComponent<AwardUIButton>();
        this.BackButton.InitializeAsBackButton(this.OnPressedBackButton, 100);
        this.AllUIButtons.Add(this.BackButton);


        int n = WindowBase.EventSeriesLogoObjList.Count;
        this.m_logoButtons = new List<LogoController>();
        for (int i = 0; i < n; ++i) {
            var l = WindowBase.EventSeriesLogoObjList[i];
            var btn = l.RootObject.AddComponent<AwardUIButton>();
            this.m_logoButtons.Add(new LogoController(btn, l));
            // Logo buttons use their list position as the id, so with three logos the ids are 0, 1
            // and 2.
            btn.Initialize(null, null, this.OnPressedButton, i, false);
            this.AllUIButtons.Add(btn);
        }
    }

    private void RegisterBasicCamera()
    {
        // The banner camera is optional. When the root is missing, EventBannerCamCtrl stays null,
        // and SetBannerTexture and the camera toggles then do nothing.
        if (WindowBase.EventBannerCamRoot != null) {
            this.m_eventBannerCamCtrl = WindowBase.EventBannerCamRoot.AddComponent<AwardUISubCamera>();
            this.EventBannerCamCtrl.Parse();
        }
    }

    protected void SetBannerTexture(Texture2D _tex)
    {
        if (_tex == null) {
            return;
        }
        // The renderer is looked up once, from the first display object of the banner camera, and
        // cached. Later calls only swap the texture. A null texture leaves the current one in
        // place.
        if (m_eventBannerRenderer != null) {
            this.m_eventBannerRenderer.material.mainTexture = _tex;
            return;
        }
        if (this.EventBannerCamCtrl == null || EventBannerCamCtrl.DisplayObjects == null ||
                EventBannerCamCtrl.DisplayObjects.Count < 1) {
            return;
        }
        m_eventBannerRenderer = EventBannerCamCtrl.DisplayObjects[0].GetComponent<Renderer>();
        if (this.m_eventBannerRenderer != null) {
            m_eventBannerRenderer.material.mainTexture = _tex;
            return;
        }
    }

    public void DownloadRequestArtImage(AwardVoteEventData.EventData _dat, int _index, Action _callback)
    {
        // An index past the end of SeriesInfo, for example 3 with three series, counts as nothing
        // to download, so the callback still runs at once and the caller never waits.
        if (_dat == null || _dat.SeriesInfo == null || _dat.SeriesInfo.Count <= _index) {
            if (_callback != null) {
                _callback();
            }
            return;
        }
        if (_dat.SeriesInfo[_index].ArtImages.Count < 1) {
            if (_callback != null) {
                _callback();
            }
            return;
        }
        List<string> reqPaths = new List<string>();
        List<string> pathList = _dat.SeriesInfo[_index].ArtImages;
        // Empty art entries are skipped. Each remaining name is turned into a full path by
        // GetArtPath before everything is sent as one download request.
        for (int i = 0, n = pathList.Count; i < n; ++i) {
            if (string.IsNullOrEmpty(pathList[i])) {
                continue;
            }
            reqPaths.Add(AwardResourceDataManager.GetArtPath(pathList[i]));
        }
        EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_ImageResoureces(reqPaths, _callback, 0);
    }

    public void DownloadRequestAllImage(AwardVoteEventData.EventData _dat, int _index, Action _callback)
    {
        // _index is only used in this bounds check. The request that follows covers the banner and
        // the logos of every series, not one series.
        if (_dat == null || _dat.SeriesInfo == null || _dat.SeriesInfo.Count <= _index) {
            if (_callback != null) {
                _callback();
            }
            return;
        }
        List<string> reqPaths = new List<string>();
        reqPaths.Add(AwardResourceDataManager.GetBannerPath(_dat.BannerImagePath));
        for (int i = 0, n = _dat.SeriesInfo.Count; i < n; ++i) {
            if (!string.IsNullOrEmpty(_dat.SeriesInfo[i].LogoImagePath)) {
                reqPaths.Add(AwardResourceDataManager.GetLogoPath(_dat.SeriesInfo[i].LogoImagePath));
            }
        }
        if (reqPaths.Count < 1) {
            if (_callback != null) {
                _callback();
            }
            return;
        }
        EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_ImageResoureces(reqPaths, _callback, 0);
    }

    #region abstract
    /// <summary>
    /// Base behaviour for left, right and logo presses is only to block further input. Overrides
    /// decide what happens next and must enable the buttons again.
    /// </summary>
    public override void OnPressedButton(int _id)
    {
        this.SetAllButtonDisable();
    }
    public override void OnPressedBackButton(int _id)
    {
        if (_id != 100) {
            return;
        }
        // Input is blocked and data saved before the close animation. Unregistering, popping the
        // state and destroying this object wait until the animation has finished.
        this.SetAllButtonDisable();
        this.UpdateSaveData();
        OnClose(() => {
            EL_Singleton<AwardUIManager>.I.UnRegisterController<AwardVoteEventWindowControllerBase>();
            EL_Singleton<AwardManager>.I.PopState();
            Destroy(this.gameObject);
        });
    }
    public override void OnPressedCurrentInfoButton(int _id)
    {
        if (_id != 107) {
            return;
        }
        EL_Singleton<BottomMenuManager>.I.SetAllButtonDisable();
        this.SetAllButtonDisable();
        this.UpdateSaveData();
        EL_Singleton<AwardUIManager>.I.SetContestTitleImage(this.WindowBase.TitleTexture);
        //current status dialog.
        var obj = new GameObject();
        obj.name = "AwardCurrentInfoDialogWindowController";
        obj.transform.parent = this.transform;
        obj.transform.localPosition = Vector3.zero;
        var ctrl = obj.AddComponent<AwardCurrentInfoDialogWindowController>();
        ctrl.Initialize(this.MyRankingId);
    }

    public void OnPressedVoteButton(int _id)
    {
        if (_id != 106) {
            return;
        }
        this.SetAllButtonDisable();
        this.UpdateSaveData();
        EL_Singleton<BottomMenuManager>.I.SetAllButtonDisable();
        // Needs m_currentEventData to be set. The vote target is stored before closing, so the
        // VoteDialog state pushed after the animation can read it.
        EL_Singleton<AwardResourceDataManager>.I.SetVoteTarget(this.MyRankingId,
                m_currentEventData.VoteID);
        OnClose(() => {
            EL_Singleton<AwardManager>.I.PushNextAreaState(typeof(AwardAreaState_VoteDialog));
        });
    }

    public override void OnOpen(Action _callback)
    {
        SetAllButtonDisable();
        if (_callback == null) {
            // A no-op action replaces null so OnOpenComplete always gets something to invoke
            // through "oncompleteparams".
            _callback = () => { };
        }
        // With a time of 0 the scale is applied at once, but iTween still calls OnOpenComplete on
        // this gameObject by message. Buttons are enabled only there, not in this method.
        iTween.ScaleTo(this.gameObject, iTween.Hash("y", 1, "time", 0.0f,
                    "oncomplete", "OnOpenComplete",
                    "oncompletetarget", this.gameObject,
                    "oncompleteparams", _callback,
                    "absoluteapply", true,
                    "absolutecomplete", true));
    }

    protected override void OnOpenComplete(Action _callback)
    {
        if (_callback != null) {
            _callback();
        }
        SetAllButtonEnable();
    }

    protected override void OnClose(Action _onCloseCompleteAct)
    {
        if (_onCloseCompleteAct == null) {
            _onCloseCompleteAct = () => { };
        }
        // Scales y to 0 over 0.5 seconds, then iTween calls OnCloseComplete with the action. Every
        // path that closes the window goes through this method.
        iTween.ScaleTo(this.gameObject, iTween.Hash("y", 0, "time", 0.5f,
                    "oncomplete", "OnCloseComplete",
                    "oncompletetarget", this.gameObject,
                    "oncompleteparams", _onCloseCompleteAct,
                    "absoluteapply", true,
                    "absolutecomplete", true));
    }

    protected override void OnCloseComplete(Action _onCloseCompleteAct)
    {
        // Resources are released before the follow-up action runs, so the next state starts with
        // the event images already disposed.
        DisposeEventResources(m_currentEventData);
        if (_onCloseCompleteAct != null) {
            _onCloseCompleteAct();
        }
    }

    // dispose event resource at banner images, logo images.
    protected void DisposeEventResources(AwardVoteEventData.EventData _dat)
    {
        if (_dat == null) {
            return;
        }
        // Banner and logo paths are gathered into one batch dispose call. Each series' art is
        // disposed on its own through DisposeEventSeriesArts inside the same loop.
        List<string> disposePaths = new List<string>();

        if (!string.IsNullOrEmpty(m_currentEventData.BannerImagePath)) {
            disposePaths.Add(AwardResourceDataManager.GetBannerPath(m_currentEventData.BannerImagePath));
        }
        for (int i = 0, n = _dat.SeriesInfo.Count; i < n; ++i) {
            if (!string.IsNullOrEmpty(m_currentEventData.SeriesInfo[i].LogoImagePath)) {
                disposePaths.Add(AwardResourceDataManager.GetLogoPath(m_currentEventData.SeriesInfo[i].LogoImagePath));
            }
            DisposeEventSeriesArts(_dat, i);
        }

        if (disposePaths.Count > 0) {
            EL_Singleton<AwardResourceDataManager>.I.DisposeImageResources(disposePaths.ToArray());
        }
    }

    // dispose series arts.
    protected void DisposeEventSeriesArts(AwardVoteEventData.EventData _dat, int _index)
    {
        if (_dat == null || _dat.SeriesInfo == null || _dat.SeriesInfo.Count <= _index) {
            return;
        }
        if (_dat.SeriesInfo[_index].ArtImages.Count < 1) {
            return;
        }
        // Mirrors the filtering in DownloadRequestArtImage, so the art paths disposed here match
        // the paths that were requested.
        List<string> disposeList = new List<string>();
        List<string> pathList = _dat.SeriesInfo[_index].ArtImages;
        for (int i = 0, n = pathList.Count; i < n; ++i) {
            if (string.IsNullOrEmpty(pathList[i])) {
                continue;
            }
            disposeList.Add(AwardResourceDataManager.GetArtPath(pathList[i]));
        }
        if (disposeList.Count > 0) {
            EL_Singleton<AwardResourceDataManager>.I.DisposeImageResources(disposeList.ToArray());
        }
    }

    /// <summary>
    /// Left empty, so the back, status and vote handlers save nothing unless a derived class
    /// overrides it.
    /// </summary>
    protected override void UpdateSaveData()
    {
    }

    public override void SetAllCameraDisable()
    {
        // Only the banner camera is controlled, and only when the window root provided one.
        if (EventBannerCamCtrl != null) {
            EventBannerCamCtrl.DisableCamera();
        }
    }

    public override void SetAllCameraEnable()
    {
        if (EventBannerCamCtrl != null) {
            EventBannerCamCtrl.EnableCamera();
        }
    }

    protected void SetDisableLogo()
    {
        // Returns early when no logo buttons were registered, for example before Initialize.
        if (this.LogoButtons == null || LogoButtons.Count < 1) {
            return;
        }
        for (int i = 0, n = this.LogoButtons.Count; i < n; ++i) {
            this.LogoButtons[i].Logo.SetInvisibleLogo();
        }
    }

    protected void SetEnableLogo()
    {
        for (int i = 0, n = this.LogoButtons.Count; i < n; ++i) {
            this.LogoButtons[i].Logo.SetVisibleLogo();
        }
    }

    protected void UpdateTicketCount()
    {
        if (WindowBase == null || WindowBase.TicketCounter == null) {
            return;
        }
        int c = EL_Singleton<AwardResourceDataManager>.I.GetTicketCount();
        // D5 pads to at least five digits, so 42 shows as "00042" and 123456 stays "123456".
        // Commit is then called on the counter after its text is set.
        WindowBase.TicketCounter.text = string.Format("{0:D5}", c);
        WindowBase.TicketCounter.Commit();
    }

    #endregion abstract
}
