using UnityEngine;

/// <summary>
/// リザルトに出すイベント報酬の知らせ(タイトル・本文・補足・アイコン). タップで閉じる.
/// </summary>
public class AddResultMessageDialog : MonoBehaviour
{
	[SerializeField]
	private SysFontText m_title = null;

	[SerializeField]
	private SysFontText m_message = null;

	[SerializeField]
	private SysFontText m_subMessage = null;

	[SerializeField]
	private Renderer m_icon = null;

	public void SetDialogInfo(string title, string message, string subMessage, Texture2D iconTexture)
	{
		m_title.Text = title;
		m_message.Text = message;
		m_subMessage.Text = subMessage;
		if (iconTexture != null)
		{
			Utils.SetRendererMainTexture(m_icon, iconTexture, false);
		}
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Destroy(gameObject);
		}
	}
}
