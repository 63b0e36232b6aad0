/*
 * Drives the MVE award vote window, which pages through vote events and shows the outline text of
 * one selected series on each page. Initialize builds the window from a downloaded asset once,
 * adds a sub camera and a drag button for the outline text, restores the saved page and series,
 * and opens with buttons and cameras enabled. Each page change goes through UpdateSeriesEvent,
 * which disables input, swaps the event data and requests images. OnCompleteDownloadAllImage then
 * fills in the banner, logos, text and selection frame and turns input back on. The inherited
 * page, selection and event-data fields are shared by all handlers and saved through
 * UpdateSaveData.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// MVEウィンドウコントローラー
/// </summary>
public class MVEVoteWindowController : AwardVoteEventWindowControllerBase
{
	private MVEVoteWindow m_window;

    private AwardUIButton m_outlineButton;

    private AwardUISubCamera m_MVECamCtrl;

	protected MVEVoteWindow Window { get { return m_window; } }

    protected AwardUIButton OutlineButton { get { return m_outlineButton; } }

    public AwardUISubCamera MVECamCtrl { get { return m_MVECamCtrl; } }

    /// <summary>
    /// Returns false if the resource manager is missing or the window asset cannot be instantiated.
    /// The window, sub camera and scroll bar are built only on the first call, while buttons, page
    /// state and the open animation run on every call.
    /// </summary>
    public bool Initialize()
    {
		AwardResourceDataManager awardResourceDataManager = EL_Singleton<AwardResourceDataManager>.GetInstance();

        if(awardResourceDataManager == null) return false;

		if(m_window == null)
		{
            GameObject go = (GameObject)Object.Instantiate(awardResourceDataManager.GetDownloadAsset(awardResourceDataManager.GetMVEUIAssetData().FileName));

            if(go == null) return false; 

			Transform trans = go.transform;
            trans.parent		= base.transform;

			Utils.InitTransform(trans);

            m_window = go.AddComponent<MVEVoteWindow>();

			if(Window == null) return false;

			Window.Parse();

			Initialize(Window);

            RegisterCamera();
            // GenerateScrollBar takes the sub camera's locator, so RegisterCamera has to run
            // first.
            Window.GenerateScrollBar(MVECamCtrl.LocatorParent);
		}

        // Cameras stay off until the OnOpen callback turns them back on.
        SetAllCameraDisable();

        RegisterButtons();

        m_myRankingId = awardResourceDataManager.GetMVERankingId();

		// ページを設定
		AwardViewLogData.EventPageData pageData = EL_Singleton<AwardResourceDataManager>.I.PageViewLogData.GetEventPageLogData(MyRankingId);

		// A negative saved series index means nothing was stored for this ranking, so page 0 is
		// shown and a series is picked automatically.
		if( pageData.SelectSeriesIndex < 0 )
		{
			m_currentPage = 0;
			UpdateSeriesEvent(m_currentPage, 0);
		}
		else
		{
            m_currentPage = pageData.PageNum;
			UpdateSeriesEvent(m_currentPage, pageData.SelectSeriesIndex);
		}

        UpdateTicketCount();

        OnOpen(
		()=>
        {
			SetAllButtonEnable();
            SetAllCameraEnable();
        });

        return true;
    }

    private void RegisterCamera()
    {
        if(Window.EventMVEOutline != null)
        {
            m_MVECamCtrl = Window.EventMVEOutline.AddComponent<AwardUISubCamera>();
            m_MVECamCtrl.Parse();
        }
    }

	private void RegisterButtons()
	{
        // The outline object becomes a drag target, and its scale, flash and click sound are
        // turned off so that dragging the text gives no button feedback.
        m_outlineButton   = Window.EventMVEOutline.AddComponent<AwardUIButton>();
        OutlineButton.Initialize(null, OnScrollOutline, null);
        EX2D_Button btn = OutlineButton.GetComponent<EX2D_Button>();

        if (btn != null)
        {
            btn.ButtonScaleAction = false;
            btn.ButtonFlashAction = false;
            btn.UseClickSound     = false;
        }

        AllUIButtons.Add(OutlineButton);
	}


	public override void OnPressedButton(int _id)
	{
        base.OnPressedButton(_id);

		if( _id == (int)AwardKey.EventVoteWindow.Button.ID.PreViewEventButton ||
		    _id == (int)AwardKey.EventVoteWindow.Button.ID.NextViewEventButton )
		{
			// 前へ ・ 次へボタン
			OnPressedArrowButton(_id);
		}
		else
		{
			OnPressedLogoButton(_id);
		}
	}

	public override void OnPressedCurrentInfoButton(int _id)
	{
		if( _id != (int)AwardKey.EventVoteWindow.Button.ID.CurrentBannerButton ) return ;
        SetAllCameraDisable();
		base.OnPressedCurrentInfoButton(_id);
	}

	private void OnPressedArrowButton(int _id)
	{
		// Previous subtracts one and wraps a negative page by adding m_maxPage, while next wraps
		// with modulo. With m_maxPage 3, page 0 previous gives -1 and then 2, and page 2 next
		// gives 0.
		int nextPage = _id == (int)AwardKey.EventVoteWindow.Button.ID.PreViewEventButton ? m_currentPage - 1 : (m_currentPage + 1) % m_maxPage;

        if(nextPage < 0)
        {
            nextPage = nextPage + m_maxPage;
        }

        UpdateSeriesEvent(nextPage);
	}

	private void OnPressedLogoButton(int _id)
	{
		if( m_currentSelectIndex == _id )
		{
			// 選択IDが同じ場合は何もしない
			SetAllButtonEnable(); // Disable状態になっているので復帰
			return ;
		}

		if( !m_currentEventData.HasOutlineText(_id) )
		{
			// 説明文がない場合には何もしない
			SetAllButtonEnable(); // Disable状態になっているので復帰
			return ;
		}

		// Only a different logo that has outline text changes the selection, and UpdateEventText
		// re-enables the buttons on this path.
		UpdateEventText(_id);
		UpdateSaveData();
		m_window.SetSelectedFramePosition(_id);
	}

	public override void OnPressedBackButton(int _id)
	{
		if(_id != (int)AwardKey.EventVoteWindow.Button.ID.BackButton) return ;
		
		SetAllButtonDisable();
		UpdateSaveData();

		OnClose(
		()=>
		{
			EL_Singleton<AwardUIManager>.I.UnRegisterController<MVEVoteWindowController>();
			EL_Singleton<AwardManager>.I.PopState();
			Destroy(gameObject);
		});
	}

    private void OnScrollOutline(Vector3 currentPos, Vector3 DiffFromStartPosition, Vector3 DeltaDiff)
    {
        Vector2 screenSize = MVECamCtrl.GetScreenSize();
        // Passes the negated per-frame drag delta, together with the sub camera's screen size, to
        // move the outline text.
        Window.UpdateOutlinePosition(screenSize, -DeltaDiff);
    }

	private void UpdateSeriesEvent(int nextPage, int _currentSelectIndex = 0)
	{
		// Input and cameras stay disabled from here until OnCompleteDownloadAllImage turns them
		// on.
		SetAllButtonDisable();
        SetAllCameraDisable();
        SetDisableLogo();
		
		// The previous page's resources are released before its data reference is replaced.
		DisposeEventResources(m_currentEventData);

		m_currentEventData  = EL_Singleton<AwardResourceDataManager>.I.GetVoteEventData(nextPage);
		m_currentSelectIndex = _currentSelectIndex;

		// An index of 0 counts as no choice. The scan picks the first series with outline text and
		// stays at 0 if none has any.
		if( m_currentSelectIndex == 0 )
		{
			for( int idx=0; idx<m_currentEventData.SeriesInfo.Count; idx++ )
			{
				if( m_currentEventData.HasOutlineText(idx) )
				{
					m_currentSelectIndex = idx;
					break;
				}
			}
		}

		DownloadRequestAllImage(m_currentEventData, m_currentSelectIndex, OnCompleteDownloadAllImage);

        // m_currentPage is updated only after the download request has been issued.
        m_currentPage = nextPage;
    }

	private void OnCompleteDownloadAllImage()
	{
        AwardResourceDataManager awardResourceDataManager = EL_Singleton<AwardResourceDataManager>.I;

		string BannerKey = AwardResourceDataManager.GetBannerPath(m_currentEventData.BannerImagePath);

        // バナー画像を設定
        SetBannerTexture(awardResourceDataManager.GetTexture(BannerKey));
        
        List<string> LogoImgPathList = new List<string>();

        // Series with an empty logo path are skipped, so the texture array holds only the
        // non-empty logos in series order.
        for (int i = 0; i < m_currentEventData.SeriesInfo.Count; i++ )
        {
            if (string.IsNullOrEmpty(m_currentEventData.SeriesInfo[i].LogoImagePath)) continue;
            LogoImgPathList.Add( AwardResourceDataManager.GetLogoPath(m_currentEventData.SeriesInfo[i].LogoImagePath) );
        }

		// ロゴ画像を設定
        m_window.SetTextureAndActivation(awardResourceDataManager.GetTextures(LogoImgPathList.ToArray()));

        // 説明文
        m_window.DisplayEventOutlineText(m_currentEventData, m_currentSelectIndex);
        Window.AdjustDefaultTextPosition(MVECamCtrl.GetScreenSize());

        // 枠
        m_window.SetSelectedFramePosition(m_currentSelectIndex);
		// Writes the same index back, redraws the text and re-enables the buttons.
		UpdateEventText(m_currentSelectIndex);

        UpdateSaveData();

        SetAllButtonEnable();
        SetAllCameraEnable();
        SetEnableLogo();
	}

    private void UpdateEventText(int _logoId)
	{
		m_currentSelectIndex = _logoId;
		m_window.DisplayEventOutlineText(m_currentEventData, m_currentSelectIndex);
        Window.AdjustDefaultTextPosition(MVECamCtrl.GetScreenSize());
        SetAllButtonEnable();
	}

	protected override void UpdateSaveData()
	{
		EL_Singleton<AwardResourceDataManager>.I.UpdateMVESaveData(m_currentPage, m_currentSelectIndex);
	}

    public override void SetAllCameraDisable()
    {
        base.SetAllCameraDisable();

        // MVECamCtrl is set only when the window has an outline object, and both camera overrides
        // dereference it.
        MVECamCtrl.DisableCamera();
    }

    public override void SetAllCameraEnable()
    {
        base.SetAllCameraEnable();

        MVECamCtrl.EnableCamera();
    }

}
