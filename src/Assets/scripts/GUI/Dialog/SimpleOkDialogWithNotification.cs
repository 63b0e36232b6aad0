/*
 * Standalone notice window with an OK button and an optional button that opens an in-app web view;
 * it does not go through DialogManager or DialogBase. Open stores the URL, title and close
 * callback, tweens the window's y scale to 1, and shows only the texts that are non-empty. OK runs
 * Close, which shrinks the window and fades the backdrop. When the shrink ends, OnCloseComplete
 * invokes the callback and then destroys the object.
 */
using System;
using UnityEngine;


/// <summary>
/// おしらせOKダイアログ(おしらせOKDialogFormat.prefabに設定)
/// </summary>
public class SimpleOkDialogWithNotification : MonoBehaviour
{
    private const float MERGIN_TOP_TO_TITLE = 60.0f;
    private const float MERGIN_TITLE_TO_ITEM = 50.0f;
    private const float MERGIN_ITEM_TO_BUTTON = 50.0f;
    private const float MERGIN_BUTTON_TO_BOTTOM = 15.0f;

    /// <summary>
    /// ウィンドウフレームオブジェクト.
    /// </summary>
    [SerializeField] private GameObject m_windowObj;
    /// <summary>
    /// ウィンドウフレームスプライト.
    /// </summary>
    [SerializeField] private exSpriteBorder m_windowSprite;
    /// <summary>
    /// OKボタン.
    /// </summary>
    [SerializeField] private GameObject m_okButton;

    /// <summary>
    /// おしらせ表示ボタン.
    /// </summary>
    [SerializeField] private GameObject m_notificationButton;
    /// <summary>
    /// タイトルオブジェクト.
    /// </summary>
    [SerializeField] private GameObject m_titleObj;
    /// <summary>
    /// タイトルの表示テキスト.
    /// </summary>
    [SerializeField] private SysFontText m_titleText;
    /// <summary>
    /// メッセージの表示テキスト.
    /// </summary>
    [SerializeField] private SysFontText m_messageText;
    /// <summary>
    /// フェード用のopjectです.
    /// </summary>
    [SerializeField] private GameObject m_fadeObject;

    /// <summary>
    /// 遷移先アプリ内ブラウザの表示テキスト.
    /// </summary>
    private string m_notificationTitle = string.Empty;
    /// <summary>
    /// 遷移先アプリ内ブラウザのURL.
    /// </summary>
    private string m_notificationUrl = string.Empty;

    /// <summary>
    /// すべてを閉じ終わったあとのコールバック.
    /// </summary>
    private Action m_closeCallBack;

	/// <summary>
	/// ダイアログの表示.
	/// </summary>
	/// <param name="tiltle">ダイアログにでるタイトル.
	/// 表示不要な時には null を指定する</param>
	/// <param name="message">表示するメッセージ.
	/// 表示不要な時には null を指定する</param>
    /// <param name="notificationTitle">遷移先アプリ内ブラウザの表示テキスト.</param>
    /// <param name="notificationUrl">遷移先アプリ内ブラウザのURL.</param>
	/// <param name="closeCallBack">閉じたあとに呼ばれるコールバック</param>
	public void Open(string tiltle, string message, string notificationTitle, string notificationUrl, Action closeCallBack)
	{
        // The callback and notification fields must be set before anything can close the window or
        // press the notification button.
        m_closeCallBack = closeCallBack;
        m_notificationUrl = notificationUrl;
        m_notificationTitle = notificationTitle;

		// Only y is tweened, to 1 over 0.1 seconds; the other axes keep their prefab scale.
		iTween.ScaleTo(m_windowObj,
			iTween.Hash("y",		    1.0f,
						"islocal",      true,
						"easetype",     iTween.EaseType.easeInOutQuad,
                        "time",			0.1f,
						"oncomplete",	"OnOpenComplete",
						"oncompletetarget", gameObject)
			);

		// A null or empty title hides the title object instead of showing empty text.
		if( !string.IsNullOrEmpty(tiltle) )
		{
			m_titleText.gameObject.SetActive( true );
			m_titleText.Text = tiltle;
		}
		else
		{
			m_titleText.gameObject.SetActive( false );
		}

		// A null or empty message hides the message object in the same way.
		if( !string.IsNullOrEmpty(message) )
		{
			m_messageText.gameObject.SetActive( true );
			m_messageText.Text = message;
		}
		else
		{
			m_messageText.gameObject.SetActive( false );
		}

        // URLが指定されている時のみおしらせ表示ボタンを表示する
        if (!string.IsNullOrEmpty(m_notificationUrl))
        {
            m_notificationButton.SetActive(true);
        }
        else
        {
            m_notificationButton.SetActive(false);
        }	
	}

	void OnPressNotification( EX2D_Button button )
	{
		// The stored URL is appended to AbstractNetworkAction.HOST, so it is a path relative to
		// that host.
		string url = AbstractNetworkAction.HOST + m_notificationUrl;
		Utils.ShowWebView(url, m_notificationTitle, null);
		
	}
	
	void OnPressOK( EX2D_Button button )
	{
		Close();
	}

	void Close()
	{
		// The shrink takes 0.2 seconds and the fade 0.3, so OnCloseComplete, triggered by the
		// shrink, runs before the fade ends.
		iTween.ScaleTo(m_windowObj,
			iTween.Hash("y",0.0f,
						"islocal",true,
						"time",0.2f,
						"oncomplete",		"OnCloseComplete",
						"oncompletetarget", gameObject,
						"easetype",			iTween.EaseType.easeInOutQuad)
			);
		
		if(m_fadeObject != null)
		{
			// Fades the backdrop's alpha to 0; this step is skipped when no fade object is set.
			iTween.ColorTo(	m_fadeObject,
				iTween.Hash("a",0,
							"time",0.3f,
							"easetype", iTween.EaseType.easeInOutQuad)
				);
		}
	}

	void OnCloseComplete()
	{
        if (m_closeCallBack != null)
        {
            // The callback runs before Destroy, and Unity defers the destruction to the end of the
            // frame.
            m_closeCallBack();
        }

		Destroy(gameObject);
	}
}
