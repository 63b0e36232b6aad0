/*
 * Fills a dialog with a title, a message and a dialog type. It can also show a logo texture and
 * switch to a "purchased" layout. That layout enlarges the frame, moves the content root and the
 * OK button, and shows a warning text. SetupGrabGachaDialog sets up the content, and callers apply
 * SetPurchasedUI afterwards as a separate layout change.
 */
using UnityEngine;

/// <summary>
/// 総当たりガチャ用ダイアログ
/// </summary>
public class GrabBagGachaDialog : DialogBasic
{
    [SerializeField]
    private GameObject m_Root;
    [SerializeField]
    private SysFontText m_Title;
    [SerializeField]
    private SysFontText m_Message;
    [SerializeField]
    private Renderer m_Logo;

    [SerializeField]
    private SysFontText m_FreeMessage;

    /// <summary>
    /// 総当たりガチャの未購入のルートの位置
    /// </summary>
    private readonly Vector3 GRABBAG_GACHA_ROOT_POS = new Vector3(0f, 30f, 0.0f);
    /// <summary>
    /// 総当たりガチャの未購入の正常ボタンの位置
    /// </summary>
    private readonly Vector3 GRABBAG_GACHA_OK_BUTTON_POS = new Vector3(0f, -260f, -10f);


	/// <summary>
	/// タイトル、メッセージをセットします
	/// </summary>
	/// <param name="title">Title.</param>
	/// <param name="message">Message.</param>
	public void SetupGrabGachaDialog(string title, string message, int dialogType)
	{
		// The two empty strings and false go into DialogInfo alongside the type. The title and
		// message are then written directly to this dialog's own text fields.
		SetDialogInfo( new DialogInfo(dialogType, string.Empty, string.Empty, false) );
		m_Title.Text = title;
		m_Message.Text = message;
	}

	/// <summary>
	/// ロゴテクスチャを変更します
	/// </summary>
	/// <param name="texture">Texture.</param>
	public void SetLogoTexture( Texture2D texture )
	{
		// A null texture returns early, so the logo keeps whatever visibility it already had.
		if ( texture == null ) return;
		m_Logo.gameObject.SetActive(true);
		Utils.SetRendererMainTexture(m_Logo, texture, true);
	}

    /// <summary>
    /// 購入済みのガチャの表記にします
    /// </summary>
    public void SetPurchasedUI()
    {
        // Without the free-message field the whole purchased layout is skipped, including the
        // frame resize and both repositionings.
        if (m_FreeMessage == null)
        {
            return;
        }

        //ダイアログの大きさを変更
        m_frame_no_header.height = 640;
        m_Root.transform.localPosition = GRABBAG_GACHA_ROOT_POS;

        SetButtonOKLocalPosition(GRABBAG_GACHA_OK_BUTTON_POS);

        //購入済みの表記に変更
        m_FreeMessage.gameObject.SetActive(true);
        m_FreeMessage.Text = GameString.GetString("GRAB_BAG_GACHA_PURCHASED_WARNING");
    }
}
