/*
 * Runs a dialog where the user chooses how many tickets to spend on one vote target, which is
 * either a character or an event depending on the target ranking id. Initialize builds a
 * SimpleDialog frame with a downloaded window inside it, picks the target, sizes the slider from
 * the ticket count and requests the target's images. When they arrive, the texts and textures are
 * filled in and the frame is scaled open. The minus button, plus button, knob drag and track tap
 * all set m_currentPoint and redraw the knob, gauge and counter from a 0–1 ratio. The vote button
 * confirms, sends the request, offers a retry on network errors, and on success updates the ticket
 * count and closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

/// <summary>
/// MVE投票ウィンドウコントローラー
/// </summary>
public class VoteWindowController : AbstractAwardWindowController
{
    /// <summary>
    /// Local position of the dialog frame under this object.
    /// </summary>
    private readonly Vector3 SIMPLE_DIALOG_POSITION    = new Vector3(0.0f , 33.0f, -400.0f);
    private static readonly string PATH_SIMPLE_DIALOG = "Prefabs/System/Dialog/FakeSimpleDialog";

    /// <summary>
    /// Both stay -1 until SwitchTargetMode reads them from the resource manager, and both are sent
    /// in every vote request.
    /// </summary>
    private int m_targetContestId = -1;
    private int m_targetCharaId   = -1;

    private SimpleDialog                m_baseDialog;
    private VoteDialogWindow                m_window;

    private AwardUIButton                   m_minusButton;
    private AwardUIButton                   m_plusButton;
    private AwardUIButton                   m_sliderIconButton;
    private AwardUIButton                   m_sliderBackButton;
    private AwardUIButton                   m_voteButton;

    /// <summary>
    /// SwitchTargetMode sets one of these, and every later branch checks the character data first.
    /// </summary>
    private AwardVoteEventData.EventData    m_targetEventData = null;
    private AwardVoteCharaData              m_targetCharaData = null;

    /// <summary>
    /// Slider geometry in the window's local x, set by InitSlider and used to convert between knob
    /// positions and 0–1 ratios.
    /// </summary>
    private float m_sliderGaugeLength;
    private float m_sliderGaugeOffset;
    private float m_sliderPosXLowerLimit;
    private float m_sliderPosXUpperLimit;

    /// <summary>
    /// InitSlider replaces both values: the current count starts at 0 and the maximum becomes the
    /// user's ticket count.
    /// </summary>
    private int m_maxPoint = 99999;
    private int m_currentPoint = 100;

	protected int TargetContestId   { get { return m_targetContestId; } }

    protected int TargetCharaId { get { return m_targetCharaId; } }

    protected SimpleDialog BaseDialog { get { return m_baseDialog; } }

    protected VoteDialogWindow Window     { get { return m_window; } }

    protected AwardUIButton MinusButton                  { get { return m_minusButton; } }

    protected AwardUIButton PlusButton                   { get { return m_plusButton; } }

    protected AwardUIButton SliderIconButton             { get { return m_sliderIconButton; } }

    protected AwardUIButton SliderBackButton             { get { return m_sliderBackButton; } }

    protected AwardUIButton VoteButton                   { get { return m_voteButton; } }

    /// <summary>
    /// Switched together with the button states, and the back handler ignores presses while it is
    /// false.
    /// </summary>
    private bool IsEnableBackButton { get; set; }

    public VoteWindowController()
    {
        IsEnableBackButton = true;
    }

    /// <summary>
    /// Returns false if the resource manager is missing or the window asset cannot be instantiated.
    /// The SimpleDialog frame is created before those checks, on every call.
    /// </summary>
    public bool Initialize()
	{
        GameObject go_dlg = (GameObject)Object.Instantiate(Resources.Load(PATH_SIMPLE_DIALOG));

        Transform trans_dlg = go_dlg.transform;

        trans_dlg.parent = base.transform;

        Utils.InitTransform(trans_dlg);
        trans_dlg.localPosition = SIMPLE_DIALOG_POSITION;

        m_baseDialog = go_dlg.GetComponent<SimpleDialog>() as SimpleDialog;
        BaseDialog.Init(480.0f, 600.0f, SimpleDialog.BackGroundBorderType.DEFAULT, OnPressedBackButton, false);

        AwardResourceDataManager awardResourceDataManager = EL_Singleton<AwardResourceDataManager>.GetInstance();

        if (awardResourceDataManager == null) return false;

        if (m_window == null)
        {
            GameObject go = (GameObject)Object.Instantiate(awardResourceDataManager.GetDownloadAsset(awardResourceDataManager.GetVoteDialogAssetData().FileName));

            if (go == null) return false;

            // Puts the window and all its children on the Dialog layer.
            Utils.SetLayerChildren(go, "Dialog");

            Transform trans = go.transform;
            trans.parent = BaseDialog.GetWindowTrans();
            Utils.InitTransform(trans);
            trans.localPosition = new Vector3(0.0f, 0.0f, -5.0f);

            m_window = go.AddComponent<VoteDialogWindow>();

            if (Window == null) return false;

            Window.Parse();
        }

        RegisterButtons();

        // Buttons stay disabled until OnCompleteDownloadImages runs.
        SetAllButtonDisable();

        // Must run before DownloadRequestAllImages, which chooses images by checking which target
        // data is set.
        SwitchTargetMode();

        InitSlider();

        // 最初は0倍にする
        BaseDialog.GetWindowTrans().localScale = new Vector3(1.0f, 0.0f, 1.0f);

        // The frame starts with zero y scale and grows in OnCompleteDownloadImages. If no image is
        // needed, that callback runs before Initialize returns.
        DownloadRequestAllImages(() => 
        {
            OnCompleteDownloadImages();     
        });

        return true;
    }

	/// <summary>
	/// ボタン登録処理
	/// </summary>
	private void RegisterButtons()
	{
		// ボタンごとの登録処理
        m_minusButton = Window.SliderMinusButtonObject.AddComponent<AwardUIButton>();
        MinusButton.Initialize(null, null, OnPressedMinusButton, (int)AwardKey.VoteWindow.SubButton.ID.VoteSliderMinusButton);
        AllUIButtons.Add(MinusButton);

        m_plusButton = Window.SliderPlusButtonObject.AddComponent<AwardUIButton>();
        PlusButton.Initialize(null, null, OnPressedPlusButton, (int)AwardKey.VoteWindow.SubButton.ID.VoteSliderPlusButton);
        AllUIButtons.Add(PlusButton);

        m_sliderIconButton = Window.SliderIconButtonObject.AddComponent<AwardUIButton>();
        // The knob registers its handler in the second slot, which receives drag positions. The
        // other buttons use the third slot and pass an id.
        SliderIconButton.Initialize(null, OnMoveSlider, null, (int)AwardKey.VoteWindow.SubButton.ID.VoteSliderIconButton);
        AllUIButtons.Add(SliderIconButton);

        m_voteButton = Window.VoteButtonObject.AddComponent<AwardUIButton>();
        VoteButton.Initialize(null, null, OnPressedVoteButton, (int)AwardKey.VoteWindow.SubButton.ID.VoteButton);
        AllUIButtons.Add(VoteButton);

        m_sliderBackButton = Window.SliderBackButtonObject.AddComponent<AwardUIButton>();
        // The track is registered with the knob's id, which is the id OnPressedSliderBack accepts.
        SliderBackButton.Initialize(null, null, OnPressedSliderBack, (int)AwardKey.VoteWindow.SubButton.ID.VoteSliderIconButton);
        AllUIButtons.Add(SliderBackButton);
    }

    private void SwitchTargetMode()
    {
        AwardResourceDataManager awardResourceDataManager = EL_Singleton<AwardResourceDataManager>.GetInstance();

        if (awardResourceDataManager == null) return ;

        m_targetContestId = awardResourceDataManager.VoteTargetRankingId;
        m_targetCharaId = awardResourceDataManager.VoteTargetCharaId;

        // The ranking id decides between character and event mode, and only that mode's data is
        // loaded and only its root object is shown.
        if (awardResourceDataManager.IsCharaParseRankingId(TargetContestId))
        {
            m_targetCharaData = awardResourceDataManager.GetVoteTargetCharaData();

            Window.VoteTargetCharaRoot.SetActive(true);
            Window.VoteTargetEventRoot.SetActive(false);
        }
        else
        {
            m_targetEventData = awardResourceDataManager.GetVoteTargetEventData();

            Window.VoteTargetCharaRoot.SetActive(false);
            Window.VoteTargetEventRoot.SetActive(true);
        }
    }

    /// <summary>
    /// For example, anchors at x -150 and 150 give a gauge length of 300, and a gauge object at x
    /// -160 gives an offset of 10.
    /// </summary>
    private void InitSlider()
    {
        // スライダーのX座標の最大値と最小値を設定
        m_sliderPosXLowerLimit = Window.AnchorPositionLeft.x;
        m_sliderPosXUpperLimit = Window.AnchorPositionRight.x;

        // スライダーのゲージ全体幅
        m_sliderGaugeLength = m_sliderPosXUpperLimit - m_sliderPosXLowerLimit;

        // スライダーの始点からアンカーセンターまでの幅
        m_sliderGaugeOffset = Mathf.Abs(Window.SliderGaugeObject.transform.localPosition.x - m_sliderPosXLowerLimit);

        m_currentPoint = 0;
        // A ticket count below 1 makes every slider handler return early, so none of them divides
        // by a zero maximum.
        m_maxPoint = EL_Singleton<AwardResourceDataManager>.I.GetTicketCount();
        SetTicketText();
    }

    /// <summary>
    /// General button presses are unused, because each vote control has its own handler.
    /// </summary>
    public override void OnPressedButton(int _id) {}

    public override void OnPressedBackButton(int _id)
    {
        if (_id != (int)AwardKey.EventVoteWindow.Button.ID.BackButton) return;
        OnPressedBackButton();
    }

    private void OnPressedBackButton()
    {
        // Back presses are dropped while buttons are disabled, for example during confirmation or
        // while the vote is being sent.
        if (!IsEnableBackButton) return;

        SetAllButtonDisable();

        OnClose(
        () =>
        {
            EL_Singleton<AwardUIManager>.I.UnRegisterController<VoteWindowController>();
            EL_Singleton<AwardManager>.I.PopState();
            Destroy(gameObject);
        });
    }

	public override void OnPressedCurrentInfoButton(int _id) {}

    private void OnPressedMinusButton(int _id)
    {
        if (m_maxPoint < 1) return;
        if (_id != (int)AwardKey.VoteWindow.SubButton.ID.VoteSliderMinusButton) return;

        // Steps down by one ticket, clamped to 0..max. With max 200 and current 50, the count
        // becomes 49 and the ratio 0.245.
        m_currentPoint = Mathf.Clamp(m_currentPoint -1, 0, m_maxPoint);

        float RatioX = (float)m_currentPoint / m_maxPoint;

        UpdateButtonPosition(RatioX);
        UpdateGauge(RatioX);
        SetTicketText();
    }

    private void OnPressedPlusButton(int _id)
    {
        if (m_maxPoint < 1) return;
        if (_id != (int)AwardKey.VoteWindow.SubButton.ID.VoteSliderPlusButton) return;

        // Steps up by one ticket, clamped to 0..max, so with max 200 a count of 200 stays at 200.
        m_currentPoint = Mathf.Clamp(m_currentPoint + 1, 0, m_maxPoint);

        float RatioX = (float)m_currentPoint / m_maxPoint;

        UpdateButtonPosition(RatioX);
        UpdateGauge(RatioX);
        SetTicketText();
    }

    private void OnMoveSlider(Vector3 currentPos, Vector3 diffFromStartPos, Vector3 deltaDiff)
    {
        if (m_maxPoint < 1) return;

        // Takes the knob's x relative to the left anchor, clamps it to the gauge and divides by
        // the gauge length. With left -150, length 300 and x 0, the ratio is 0.5, and with max 200
        // that gives 100 tickets.
        float RatioX = Mathf.Clamp(currentPos.x - m_sliderPosXLowerLimit, 0.0f, m_sliderGaugeLength) / m_sliderGaugeLength;
        RatioX = Mathf.Clamp01(RatioX);

        m_currentPoint = Mathf.Clamp(Mathf.RoundToInt(m_maxPoint * RatioX), 0, m_maxPoint);

        // The knob follows the unrounded ratio, so it moves smoothly while the count snaps to
        // whole tickets.
        UpdateButtonPosition(RatioX);
        UpdateGauge(RatioX);
        SetTicketText();
    }

    private void OnPressedSliderBack(int _id)
    {
        if (m_maxPoint < 1) return;
        if (_id != (int)AwardKey.VoteWindow.SubButton.ID.VoteSliderIconButton) return;

        // A tap on the track jumps to the touched x, using the same conversion as dragging.
        Vector3 ScreenPos = SliderBackButton.LastTouchedPos;

        float RatioX = Mathf.Clamp(ScreenPos.x - m_sliderPosXLowerLimit, 0.0f, m_sliderGaugeLength) / m_sliderGaugeLength;
        RatioX = Mathf.Clamp01(RatioX);

        m_currentPoint = Mathf.Clamp(Mathf.RoundToInt(m_maxPoint * RatioX), 0, m_maxPoint);

        UpdateButtonPosition(RatioX);
        UpdateGauge(RatioX);
        SetTicketText();
    }

    private void OnPressedVoteButton(int _id)
    {
        // Buttons stay disabled until the zero-ticket error, a non-OK answer, or the end of the
        // vote flow.
        SetAllButtonDisable();

        if (m_currentPoint <= 0)
        {
            Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));

            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_SMALL, null, GameString.GetString("AWARD_ERROR_VOTE_ZERO"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            SetAllButtonEnable();
            return;
        }

        string MessageMiddle = String.Empty;

        // Character data takes priority when set. The message gets the entry number, the name and
        // the ticket count.
        if(m_targetCharaData != null)
        {
            MessageMiddle =  string.Format(GameString.GetString("AWARD_MESSAGE_CONFIRM_VOTE_PARAM"), m_targetCharaData.ContestEntryNo, m_targetCharaData.CharaName, m_currentPoint);
        }
        else if(m_targetEventData != null)
        {
            MessageMiddle =  string.Format(GameString.GetString("AWARD_MESSAGE_CONFIRM_VOTE_PARAM"), m_targetEventData.EntryNo, m_targetEventData.EventName, m_currentPoint);
        }

        Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_SMALL_2BUTTON, null, MessageMiddle);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
        (result)=>
        {
            // Only OK sends the vote. Any other result re-enables the buttons, and after OK they
            // stay disabled while the request is in flight.
            if (result == DialogManager.RESULT_OK)
            {
                VoteSendData sendData = new VoteSendData();
                sendData.charaId = this.TargetCharaId;
                sendData.rankingId = this.TargetContestId;
                sendData.usePoint = m_currentPoint;

                NetworkRequestManager.GetInstance().SendVoteData(EL_Singleton<PlayersStatus>.I.UserId, sendData, OnCompleteVote);
            }
            else
            {
                SetAllButtonEnable();
            }
        });
    }

    private void OnCompleteVote(int result, VoteResponseData d)
    {
        // A negative result is a network error. Cancel closes at once without the scale-out
        // animation. Any other answer resends the same target and ticket count with this same
        // callback, so retries can repeat.
        if (result < 0)
        {
            // 通信エラーダイアログの表示
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DIALOG_SMALL_2BUTTON, result,
            (_result) => 
            {
                if(_result == DialogManager.RESULT_CANCEL)
                {
                    // 投票ダイアログを閉じる
                    EL_Singleton<AwardUIManager>.I.UnRegisterController<VoteWindowController>();
                    EL_Singleton<AwardManager>.I.PopState();
                    Destroy(gameObject);
                }
                else
                {
                    VoteSendData sendData = new VoteSendData();
                    sendData.charaId = this.TargetCharaId;
                    sendData.rankingId = this.TargetContestId;
                    sendData.usePoint = m_currentPoint;

                    NetworkRequestManager.GetInstance().SendVoteData(EL_Singleton<PlayersStatus>.I.UserId, sendData, OnCompleteVote);
                }
            });
        }
        else
        {
            EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.ItemGet2);
            // The remaining ticket count is taken from the server response.
            EL_Singleton<AwardResourceDataManager>.I.UpdateTicketCount(d.currentUserEventPoint);

            Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.DIALOG_SMALL, null, GameString.GetString("AWARD_MESSAGE_COMPLETE_VOTE"));
            EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
            EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(
            (r) => 
            {
				// The window scales out only after the completion dialog has closed.
				OnClose(
                ()=>
                {
                    EL_Singleton<AwardUIManager>.I.UnRegisterController<VoteWindowController>();
                    EL_Singleton<AwardManager>.I.PopState();
                    Destroy(gameObject);
                });
            });
        }
    }
    
    private void UpdateButtonPosition(float ratio)
    {
        // Maps the ratio back to x. With left -150, length 300 and ratio 0.5, the knob goes to x
        // 0, with a fixed z of -10.
        float sliderPosX = m_sliderPosXLowerLimit + (ratio * m_sliderGaugeLength);

        Window.SliderIconButtonObject.transform.localPosition = new Vector3(Mathf.Clamp(sliderPosX, m_sliderPosXLowerLimit, m_sliderPosXUpperLimit), 0.0f, -10.0f);
    }

    private void UpdateGauge(float ratio)
    {
        // Adds the offset as a fraction of the gauge length, so even ratio 0 has a nonzero scale.
        // With offset 10 and length 300, the scale is about 0.033 at ratio 0 and 1.033 at ratio 1.
        float adjustScale = ratio + (m_sliderGaugeOffset / m_sliderGaugeLength);

        Window.SliderGaugeObject.transform.localScale = new Vector3(adjustScale, 1.0f, 1.0f);
    }

    private void SetTicketText()
    {
        if (Window.TicketDisplayText == null) return;

        // {0, 5} right-aligns the count in five characters and D5 zero-pads the maximum, so 42 of
        // 200 shows "   42/    00200票".
        Window.TicketDisplayText.text = string .Format("{0, 5}/    {1:D5}票", m_currentPoint, m_maxPoint);
    }

    /// <summary>
    /// Scales this whole object's y to 1 over 0.5 s, and iTween then calls OnOpenComplete on this
    /// object with the callback. A null callback is replaced by a no-op. Initialize does not use
    /// this and opens the frame through OnCompleteDownloadImages instead.
    /// </summary>
    public override void OnOpen(Action _callback)
    {
        SetAllButtonDisable();

        if (_callback == null) _callback = () => { return; };

        iTween.ScaleTo(this.gameObject,
        iTween.Hash(
            "y", 1,
            "time", 0.5f,
            "oncomplete", "OnOpenComplete",
            "oncompletetarget", this.gameObject,
            "oncompleteparams", _callback,
            "absoluteapply", true,
            "absolutecomplete", true));
    }

    protected override void OnOpenComplete(Action _callback)
    {
        // Buttons come back on only after the callback has run.
        if (_callback != null) _callback();

        SetAllButtonEnable();
    }

    protected override void OnClose(Action _onCloseCompleteAct)
    {
        if (_onCloseCompleteAct == null) _onCloseCompleteAct = () => { return; };

        // Mirrors OnOpen, scaling y to 0 and passing the action on to OnCloseComplete.
        iTween.ScaleTo(this.gameObject,
        iTween.Hash(
            "y", 0,
            "time", 0.5f,
            "oncomplete", "OnCloseComplete",
            "oncompletetarget", this.gameObject,
            "oncompleteparams", _onCloseCompleteAct,
            "absoluteapply", true,
            "absolutecomplete", true));
    }

    protected override void OnCloseComplete(Action _onCloseCompleteAct)
    {
        // For this window the disposal step does nothing, and the close action runs right after
        // it.
        DisposeEventResources();

        if (_onCloseCompleteAct != null) _onCloseCompleteAct();
    }

    protected void DisposeEventResources()
    {}

	/// <summary>
	/// Collects the big character image, or the event banner and logos, as download paths. If there
	/// are none, the callback runs synchronously before this returns.
	/// </summary>
	public void DownloadRequestAllImages(Action _callback)
	{
		List<string> list = new List<string>();

		if( m_targetCharaData != null )
		{
           if( !string.IsNullOrEmpty(m_targetCharaData.VoteBigImg))
           {
                list.Add(Cards.GetImagePath(m_targetCharaData.VoteBigImg));
           }
		}
		else if( m_targetEventData != null )
		{
			// バナー画像
            if (!string.IsNullOrEmpty(m_targetEventData.BannerImagePath)) list.Add(AwardResourceDataManager.GetBannerPath(m_targetEventData.BannerImagePath));

			// ロゴ画像
            for (int i = 0, max = m_targetEventData.SeriesInfo.Count; i < max; i++)
            {
                AwardVoteEventData.EventSeriesData data = m_targetEventData.SeriesInfo[i];
                // Null series entries and empty logo paths are left out of the request.
                if (data == null) continue;
				if (string.IsNullOrEmpty(data.LogoImagePath)) continue;
                list.Add(AwardResourceDataManager.GetLogoPath(data.LogoImagePath));
            }
		}

        if ( list.Count > 0 )
        {
            EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_ImageResoureces(list, _callback);
        }
        else
        {
            _callback();
        }
    }

    private void OnCompleteDownloadImages()
    {
        if (m_targetCharaData != null)
        {
            SetCharaResource();
        }
        else if (m_targetEventData != null)
        {
            SetEventResource();
        }

        // Buttons are enabled before the frame's y scale tweens from 0 to 1 over 0.3 s.
        SetAllButtonEnable();

        // 大きくする
        iTween.ScaleTo(BaseDialog.GetWindowTrans().gameObject, iTween.Hash("y", 1.0f, "islocal", true, "time", 0.3f));
    }

    private void SetCharaResource()
    {
        Window.TargetName.Text     = m_targetCharaData.CharaName;
        Window.TargetEntryNum.Text = string.Format(GameString.GetString("AWARD_MESSAGE_DIALOG_TITLE"), m_targetCharaData.ContestEntryNo);
        Window.VoteTargetCharaImage.SetTexture(EL_Singleton<AwardResourceDataManager>.I.GetTexture(Cards.GetImagePath(m_targetCharaData.VoteBigImg)));
    }

    private void SetEventResource()
    {
        Window.TargetName.Text      = m_targetEventData.EventName;
        Window.TargetEntryNum.Text  = string.Format(GameString.GetString("AWARD_MESSAGE_DIALOG_TITLE"), m_targetEventData.EntryNo);
        Window.VoteEventBannerImage.SetTexture(EL_Singleton<AwardResourceDataManager>.I.GetTexture(AwardResourceDataManager.GetBannerPath(m_targetEventData.BannerImagePath)));

        // Slots beyond the series count hide their parent object. With five slots and three
        // series, slots 0–2 show logos and slots 3 and 4 are hidden.
        for (int i = 0, max = Window.LogoObjList.Count; i < max; i++)
        {
            if (m_targetEventData.SeriesInfo.Count <= i)
            {
                Window.LogoObjList[i].GetTransform.parent.gameObject.SetActive(false);
                continue;
            }
            else
            {
                Window.LogoObjList[i].ActivateObject();
                Window.LogoObjList[i].SetTexture(EL_Singleton<AwardResourceDataManager>.I.GetTexture(AwardResourceDataManager.GetLogoPath(m_targetEventData.SeriesInfo[i].LogoImagePath)));
            }
        }

        Window.SetLogoPosition(m_targetEventData.SeriesInfo.Count);
    }

	/// <summary>
	/// Saving and cameras do nothing for this window.
	/// </summary>
	protected override void UpdateSaveData() {}

    public override void SetAllCameraEnable()  {}

	public override void SetAllCameraDisable() {}

    public override void SetAllButtonEnable()
    {
        // The back-button flag follows the button state, so back presses are allowed and blocked
        // at the same moments as the other buttons.
        IsEnableBackButton = true;

        base.SetAllButtonEnable();
    }

    public override void SetAllButtonDisable()
    {
        IsEnableBackButton = false;

        base.SetAllButtonDisable();
    }
}
