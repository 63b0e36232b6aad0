/*
 * Shows the terms links under the gacha list and an optional probability link. Awake hides the
 * link, and Start hides the whole panel during the tutorial. ActivateProbability stores the
 * target, shows the link and makes the background taller. Each press handler creates the
 * Notification prefab, then opens a page under AbstractNetworkAction.HOST with a title.
 */
using UnityEngine;

public class GachaList_agreement : MonoBehaviour {

	// プレハブ取得.
	[SerializeField]
	GameObject	probLinkObj;

	// 確率表示テキスト
	[SerializeField]
	SysFontText	probLinkText;

	//***************************************************************************
	// 変数.
	//***************************************************************************
	/** 確率表示通知のタイトル. */
	string			m_probNotifyTitle = string.Empty;
	/** 確率確認先のURL. */
	string			m_probUrl = string.Empty;

	// Use this for initialization
	void Awake () {
		// リンク部分
		if (probLinkObj != null) {
			probLinkObj.SetActive(false);
		}
	}

	void Start(){
		// Start runs after Awake, so during the tutorial the whole panel is hidden whatever the
		// link state.
		this.gameObject.SetActive( !EL_Singleton<GachaManager>.GetInstance().IsTutorial() );
	}
	
	/**
	 * 確率表示開始.
	 */
	public void ActivateProbability(GachaProbInfo info)
	{
		// データ保存.
		m_probNotifyTitle = info.notifyTitle;
		m_probUrl = info.url;

		var sprite = GetComponent<exSprite>();
		if (sprite != null) {
			// The scale is set, not multiplied, so repeated calls keep it at 1.2 in height.
			sprite.scale = new Vector2(1.0f, 1.2f);
		}
			
		if (probLinkObj != null && probLinkText != null) {
			probLinkObj.SetActive(true);
			probLinkText.Text	= info.linkTitle;
			probLinkText.UpdateText();
		}
	}

	/**
	 * クリスタル払い規約.
	 */
	void OnPressedTermCrystal()
	{
		// The Notification prefab is created first, then the singleton opens the crystal terms
		// page with a localized title.
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/help/termscrystal", GameString.GetString("SYS_TERM_CRYSTAL"), true);
	}

	/**
	 * 特定商取引法規約.
	 */
	void OnPressedTermSpecifi()
	{
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/help/commercialtransactions", GameString.GetString("SYS_TERM_SPECIFI"), true);
	}

	/**
	 * クレジット払い決済規約.
	 */
	void OnPressedTermSettlement()
	{
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + "/help/paymenthelp/", GameString.GetString("SYS_TERM_SETTLEMENT"), true);
	}

	/**
	 * 確率表示のリンク.
	 */
	void OnPressedProbability()
	{
		// Nothing opens until ActivateProbability has stored a non-empty URL. The URL is a path
		// added after HOST.
		if (string.IsNullOrEmpty(m_probUrl)) {
			return;
		}
		
		Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(
			AbstractNetworkAction.HOST + m_probUrl, m_probNotifyTitle, true);
	}
}
