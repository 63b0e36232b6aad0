using UnityEngine;

/// <summary>
/// 10連無料ガチャの演出後のお礼ダイアログ
/// </summary>
public class Free10ShotThanksDialog : DialogBasic
{
	[SerializeField]
	private SysFontText m_Title;
	[SerializeField]
	private SysFontText m_Message1;
	[SerializeField]
	private SysFontText m_Message2;
	[SerializeField]
	private SysFontText m_Message3;

	/// <summary>
	/// タイトルと3行のメッセージをセットします
	/// </summary>
	public void SetupFree10ShotThanksDialog(string title, string message1, string message2, string message3)
	{
		// This is an OK-only dialog. Its own title and message are left empty because the four
		// text fields below carry the text.
		SetDialogInfo( new DialogInfo(DialogManager.TYPE_OK, string.Empty, string.Empty, false) );
		m_Title.Text = title;
		m_Message1.Text = message1;
		m_Message2.Text = message2;
		m_Message3.Text = message3;
	}
}
