/*
 * Shows a general message dialog in one of two prefab layouts, one with a header and one without.
 * Each layout has its own text, OK/Yes/No buttons, frame and footer root. SetDialogInfo chooses
 * the layout by whether the header string is non-empty and enables the OK button for type 1 or Yes
 * and No for type 2; any other type destroys the dialog. The text itself is written by a coroutine
 * that waits until Start has run. In scale mode that coroutine measures long text and grows the
 * frame by up to 400 pixels. Buttons respond only in STATE_WAIT or STATE_OPEN, and ChangeState
 * enables all six buttons only in STATE_WAIT.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// 基本的なダイアログ
/// </summary>
public class DialogBasic : DialogBase
{
	/// <summary>
	/// Upper limit on the extra height scale mode may add to the text area and frame.
	/// </summary>
	private const float BASIC_TEXT_HEIGHT_OFFSET_MAX = 400f;
	
	[SerializeField] protected UnityEngine.Transform		m_footerButtonRoot;
	
    [SerializeField]GameObject buttonYes;              
    [SerializeField]GameObject buttonNo;               
    [SerializeField]GameObject buttonOK;               
    [SerializeField]GameObject Header_BG;              
    [SerializeField]SysFontText Header;               
    [SerializeField]protected SysFontText Text;                 

    [SerializeField]GameObject window_no_header;

    [SerializeField]protected exSpriteBorder m_frame_no_header;

    [SerializeField]GameObject buttonYes_no_header;     
    [SerializeField]GameObject buttonNo_no_header;      
    [SerializeField]GameObject buttonOK_no_header;      
	[SerializeField]protected UnityEngine.Transform		m_footerButtonRootNoHeader;
	[SerializeField]protected SysFontText Text_no_header;       

    /// <summary>
    /// Set by SetDialogInfo; it picks the layout and the text returned by GetCurrentTextSysFont.
    /// </summary>
    bool isHeaderEnable;
	
	bool m_isStart = false;

    void Awake(){
        Initialize();
    }
    
	//! このステップ中に初期化が完了せず、同じタイミングでSetDialogInfo()が呼ばれた場合があるので、Start()まで初期化を様子を見る
	void Start()
	{
		m_isStart = true;
	}

    /// <summary>
    /// Sets the dialog info.
    /// </summary>
    /// <param name="dialogInfo">Dialog info.</param>
    public override void SetDialogInfo(DialogInfo dialogInfo)
    {
        base.SetDialogInfo(dialogInfo);

        DialogInfo.DialogPattern pattern = dialogInfo.Pattern;
        switch (pattern) {
        case DialogInfo.DialogPattern.BASIC:
            SetDialogInfo(dialogInfo.Type, dialogInfo.Header, dialogInfo.Text, dialogInfo.isScaleMode);
            break;
        default:
            UnityEngine.Object.Destroy(gameObject);
            break;
        }
    }

	/// <summary>
	/// 基本（一般的な）ダイアログの情報を設定する
	/// </summary>
	/// <param name="_type">Type.</param>
	/// <param name="_header">Header.</param>
	/// <param name="_text">Text.</param>
	/// <param name="isScaleMode">If set to <c>true</c> is scale mode.</param>
    public void SetDialogInfo(int _type ,string _header, string _text, bool isScaleMode = false)
	{	
        // A null or empty header selects the no-header layout.
        isHeaderEnable = (_header != null && _header.Length > 0);

        Text.FontSize = 22;
        Text.MaxWidthPixels = DEFAULT_TEXT_WIDTH;
        Text.FontColor = Color.white;

        buttonOK.SetActive(false);
        buttonOK_no_header.SetActive(false);

		buttonYes.SetActive(false);
        buttonYes_no_header.SetActive(false);

		buttonNo.SetActive(false);
        buttonNo_no_header.SetActive(false);

        window.SetActive(false);
        window_no_header.SetActive(false);

        // From here on, window refers to the chosen layout's window.
        window = !isHeaderEnable ? window_no_header : window;

       
        // For any type other than 1 or 2 the object is destroyed and the method returns before the
        // coroutine starts.
        switch (_type) {
			case 1: // OKダイアログ
				buttonOK.SetActive(isHeaderEnable);
                buttonOK_no_header.SetActive(!isHeaderEnable);				
                break;
			case 2: // はい／いいえ
				buttonYes.SetActive(isHeaderEnable);
                buttonYes_no_header.SetActive(!isHeaderEnable);

				buttonNo.SetActive(isHeaderEnable);
                buttonNo_no_header.SetActive(!isHeaderEnable);
                break;
			default:
				UnityEngine.Object.Destroy(gameObject);
				return;
        }

        Header_BG.gameObject.SetActive(isHeaderEnable);
        Header.gameObject.SetActive(isHeaderEnable);

        Text.gameObject.SetActive(isHeaderEnable);
        Text_no_header.gameObject.SetActive(!isHeaderEnable);
		
        // Text is written later, once Start has set m_isStart.
        StartCoroutine(WorkSetDialogInfo_Basic(_type, _header, _text, isScaleMode));
    }

	private IEnumerator WorkSetDialogInfo_Basic(int _type ,string _header, string _text, bool isScaleMode)
	{
		while(!m_isStart)
		{
			// Waits one frame at a time until Start has run.
			yield return null;
		}
		
		if (isHeaderEnable)
		{
            Header.Text = _header;
		}
		
        SysFontText _Text = !isHeaderEnable ? Text_no_header : Text;

		if(isScaleMode)
		{
			//! 文章が長いものを表示するときに利用
			int defaultMaxHeightPixels = _Text.MaxHeightPixels;
            // A temporary 1024-pixel limit lets UpdateText report the text's full height.
            _Text.MaxHeightPixels = 1024;

            _Text.Text = _text != null ? _text : string.Empty;
            _Text.UpdateText();

            if (_Text.TextHeightPixels > defaultMaxHeightPixels )
			{
                float offset = Mathf.Min(_Text.TextHeightPixels - defaultMaxHeightPixels, BASIC_TEXT_HEIGHT_OFFSET_MAX);
                _Text.MaxHeightPixels = defaultMaxHeightPixels + Mathf.RoundToInt(offset);

                exSpriteBorder frame = !isHeaderEnable ? m_frame_no_header : Frame;

                UnityEngine.Transform footerRoot = !isHeaderEnable ? m_footerButtonRootNoHeader : m_footerButtonRoot;

                //! フレーム系の移動
                Vector3 pos = frame.transform.localPosition;
                pos.y += offset * 0.5f;
                frame.transform.localPosition = pos;

                frame.height += Mathf.RoundToInt(offset);

                pos = footerRoot.localPosition;
                pos.y -= offset * 0.5f;
                footerRoot.localPosition = pos;
            }
        }
		else
		{
            _Text.Text = _text != null ? _text : string.Empty;
        }
		
	}
	


    /// <summary>
    /// Changes only the click sound of the header layout's Yes button.
    /// </summary>
    public void SetYesButtonSE(SoundManager.SE se_no)
    {
        if (buttonYes)
        {
            EX2D_Button button = buttonYes.GetComponent<EX2D_Button>();
            if (button)
            {
                button.ClickSoundIndex = se_no;
            }
        }

    }
    #region Callback Functions
    /// <summary>
    /// Called when the ok button pressed.
    /// </summary>
    /// <param name="button">Button.</param>
    private void OnOKButtonPressed(EX2D_Button button)
    {
        // Presses outside STATE_WAIT and STATE_OPEN are ignored; OK and Yes close with 1, while No
        // and Close close with 0.
        if (state == STATE_WAIT ||
            state == STATE_OPEN)
        {
            Close(1);
        }
    }

    /// <summary>
    /// Called when the yes button pressed.
    /// </summary>
    /// <param name="button">Button.</param>
    private void OnYesButtonPressed(EX2D_Button button)
    {
        if (state == STATE_WAIT ||
            state == STATE_OPEN)
        {
            Close(1);
        }
    }

    /// <summary>
    /// Called when the no button pressed.
    /// </summary>
    /// <param name="button">Button.</param>
    private void OnNoButtonPressed(EX2D_Button button)
    {
        if (state == STATE_WAIT ||
            state == STATE_OPEN)
        {
            Close(0);
        }
    }

    private void OnCloseButtonPressed(EX2D_Button button)
    {
        if (state == STATE_WAIT ||
            state == STATE_OPEN)
        {
            Close(0);
        }
    }
    #endregion

    /// <summary>
    /// Buttons of both layouts are enabled only in STATE_WAIT and disabled in every other state.
    /// </summary>
    protected override void ChangeState(int _state)
    {
        base.ChangeState(_state);

        if (state == STATE_WAIT)
        {
            buttonYes.GetComponent<EX2D_Button>().ButtonEnable = true;
            buttonNo.GetComponent<EX2D_Button>().ButtonEnable = true;
            buttonOK.GetComponent<EX2D_Button>().ButtonEnable = true;

            buttonYes_no_header.GetComponent<EX2D_Button>().ButtonEnable = true;
            buttonNo_no_header.GetComponent<EX2D_Button>().ButtonEnable = true;
            buttonOK_no_header.GetComponent<EX2D_Button>().ButtonEnable = true;
        }
        else
        {
            buttonYes.GetComponent<EX2D_Button>().ButtonEnable = false;
            buttonNo.GetComponent<EX2D_Button>().ButtonEnable = false;
            buttonOK.GetComponent<EX2D_Button>().ButtonEnable = false;

            buttonYes_no_header.GetComponent<EX2D_Button>().ButtonEnable = false;
            buttonNo_no_header.GetComponent<EX2D_Button>().ButtonEnable = false;
            buttonOK_no_header.GetComponent<EX2D_Button>().ButtonEnable = false;
        }
    }

    /// <summary>
    /// Returns the text object of the layout chosen by the last SetDialogInfo.
    /// </summary>
    public SysFontText GetCurrentTextSysFont()
    {
        if (isHeaderEnable)
        {
            return Text;
        }
        else
        {
            return Text_no_header;
        }
    }

    /// <summary>
    /// Applies to both layouts so the size holds whichever layout is shown.
    /// </summary>
    public void SetTextSize( int size )
    {
        this.Text.FontSize = size;
        this.Text_no_header.FontSize = size;
    }

    public void SetTextAlignment(SysFont.Alignment alignment)
    {
        Text.Alignment = alignment;
        Text_no_header.Alignment = alignment;
    }

    /// <summary>
    /// Moves only the no-header layout's OK button; it does nothing if that button is missing.
    /// </summary>
    protected void SetButtonOKLocalPosition( Vector3 pos)
    {
        if ( buttonOK_no_header == null)
        {
            return;
        }
        buttonOK_no_header.transform.localPosition = pos;
    }



	
}
