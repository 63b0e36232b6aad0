/*
 * Lays out an explanation panel and returns its height, so the caller can stack panels. Setup sets
 * the text and measures it. If probability info exists, it places the link below the text and adds
 * 50, and with a border it adds 58 of padding. For 100 px of text with a link: link at y -100,
 * then 150, and 208 is returned and set as the border height.
 */
using UnityEngine;

public class GachaList_explain : MonoBehaviour {
	//***************************************************************************
	// inspector
	//***************************************************************************
	[SerializeField]
	SysFontText		m_mainText;			// テキスト
	
	[SerializeField]
	GameObject		m_probLinkObj;		// 確率ページリンク

	[SerializeField]
	SysFontText		m_probLinkText;		// 確率ページリンクのテキスト

	[SerializeField]
	exSpriteBorder	m_windowBorder;		// 背景


	//***************************************************************************
	// 変数
	//***************************************************************************

	/** 確率表示通知のタイトル. */
	string			m_probNotifyTitle = string.Empty;
	/** 確率確認先のURL. */
	string			m_probUrl = string.Empty;


	//***************************************************************************
	// 関数
	//***************************************************************************

	void Awake() {
		if (m_probLinkObj != null) {
			m_probLinkObj.SetActive(false);
		}
	}


	/// <summary>
	/// 設置.
	/// </summary>
	/// <returns>The pixel height.</returns>
	/// <param name="data">Data.</param>
	public float Setup(GachaExplainData data) {
		// A null data or text returns 0, so the caller adds no height.
		if (data == null || m_mainText == null) {
			return 0.0f;
		}

		m_mainText.Text = data.mainText;
		m_mainText.UpdateScale();
		m_mainText.UpdateText();
		float addHeight = m_mainText.TextHeightPixels;

		// 確率ページ
		GachaProbInfo probInfo = data.probInfo;
		if (probInfo != null) {
			ActivateProbLink(probInfo);

			// The link sits directly below the measured text.
			m_probLinkObj.transform.localPosition = new Vector3(0.0f, -addHeight, 0.0f);
			addHeight += 50.0f;
		}

		// 背景
		if (m_windowBorder != null) {
			addHeight += 58.0f;
			m_windowBorder.height = addHeight;
		}

		return addHeight;
	}


	/// <summary>
	/// 確率ページリンク.
	/// </summary>
	/// <param name="info">Info.</param>
	private void ActivateProbLink(GachaProbInfo info)
	{
		// データ保存.
		m_probNotifyTitle = info.notifyTitle;
		m_probUrl = info.url;

		if (m_probLinkObj != null && m_probLinkText != null) {
			m_probLinkObj.SetActive(true);
			m_probLinkText.Text	= info.linkTitle;
			m_probLinkText.UpdateText();
		}
	}


	/// <summary>
	/// 確率ページリンクボタン押下.
	/// </summary>
	void OnPressedProbLink()
	{
		// Nothing opens until ActivateProbLink has stored a non-empty URL. The URL is a path added
		// after HOST.
		if (string.IsNullOrEmpty(m_probUrl)) {
			return;
		}
		
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(
			AbstractNetworkAction.HOST + m_probUrl, m_probNotifyTitle, true);
	}
}
