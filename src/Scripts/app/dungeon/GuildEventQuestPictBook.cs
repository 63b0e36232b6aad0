using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// イベントクエスト一覧のイベント図鑑(図鑑ボタンと報酬ボタン)
/// </summary>
public class GuildEventQuestPictBook : MonoBehaviour {

	[SerializeField]
	Renderer m_logo;	// 図鑑ボタンのロゴ

	private EventPictBookData m_pictBookData;
	private GuildEventQuestPictBook.OnCloseCompleteDelegate m_onPressed;
	private Action m_onClose;
	private GameObject m_parentObj;
	private GuildEventPictBookWindow m_pictBookWindow;
	private Texture2D[] m_textures;

	// 押された時に図鑑の上に出すバナーを返す
	public delegate Texture2D OnCloseCompleteDelegate();

	public void Initialize(EventPictBookData pictBookData, GuildEventQuestPictBook.OnCloseCompleteDelegate onPressed, Action onClose)
	{
		m_pictBookData = pictBookData;
		m_onPressed = onPressed;
		m_onClose = onClose;

		if (!string.IsNullOrEmpty(m_pictBookData.pictBookImgPath)) {
			NetworkRequestManager.GetInstance().requestImagesByPath(new List<string> { m_pictBookData.pictBookImgPath }, (int result, Texture2D[] textures) => {
				if (result >= 0 && textures != null && textures.Length > 0) {
					m_logo.material.mainTexture = textures[0];
				}
			});
		}
	}

	/// <summary>図鑑を開いたときの親</summary>
	public void SetParent(GameObject parentObj)
	{
		m_parentObj = parentObj;
	}

	public void OnPressedPictBook(EX2D_Button button)
	{
		Texture2D banner = (m_onPressed != null) ? m_onPressed() : null;

		// 図鑑の枠の画像(枠・収集済みの枠・帯)
		List<string> pathList = new List<string> { m_pictBookData.pictBookFrameImgPath, m_pictBookData.pictBookCollectFrameImgPath, m_pictBookData.pictBookBarImgPath };
		NetworkRequestManager.GetInstance().requestImagesByPath(pathList, (int result, Texture2D[] textures) => {
			if (result < 0) {
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE.RETRYABLE, result, (_result) => {
					if (_result == DialogManager.RETRY) {
						OnPressedPictBook(button);
					}
					else if (m_onClose != null) {
						m_onClose();
					}
				});
				return;
			}
			m_textures = textures;
			StartCoroutine(OpenPictBook(banner));
		});
	}

	private IEnumerator OpenPictBook(Texture2D banner)
	{
		if (m_pictBookWindow == null) {
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Guild/GuildEventPictBookWindow"));
			m_pictBookWindow = obj.GetComponent<GuildEventPictBookWindow>();
		}
		m_pictBookWindow.transform.parent = (m_parentObj != null) ? m_parentObj.transform : transform.parent;
		m_pictBookWindow.transform.localPosition = new Vector3(0f, 0f, -470f);

		GoldDungeonPictBookWindow.Description description = new GoldDungeonPictBookWindow.Description();
		description.cardList = new GoldDungeonProductInfo.ProductCompleteCard();
		description.cardList.complete = m_pictBookData.complete;
		description.topBanner = banner;

		yield return StartCoroutine(m_pictBookWindow.Initialize(description, GetTexture(0), GetTexture(1), GetTexture(2), m_pictBookData.rewardUrl, m_pictBookData.rewardTitle, m_onClose));
		yield return StartCoroutine(m_pictBookWindow.Open(0.2f));
	}

	private Texture2D GetTexture(int index)
	{
		return (m_textures != null && index < m_textures.Length) ? m_textures[index] : null;
	}

	public void OnPressedReward(EX2D_Button button)
	{
		if (string.IsNullOrEmpty(m_pictBookData.rewardUrl)) {
			return;
		}
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
		string title = m_pictBookData.rewardTitle;
		if (string.IsNullOrEmpty(title)) {
			title = GameString.GetString("PVN_EV_RULE");
		}
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + m_pictBookData.rewardUrl, title, true);
	}
}
