/*
 * Shows a dialog listing the cards produced by a decomposition and lets the player inspect each
 * one. SetUserDeckData has to run before Initialize, because Initialize builds one icon per stored
 * entry under the dummy slots, centres them and requests their small images. Once those images
 * arrive they are applied to the icons and Open animates the window in. Tapping an icon downloads
 * the large art and opens a card status view, while this dialog is hidden by a zero scale. OK
 * shrinks the window away, may then open a notification web view, and destroys the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class DecompoCompleteDialog : MonoBehaviour
{
	/// <summary>
	/// Side length of the square BoxCollider added to each icon, which sets its tap area.
	/// </summary>
	private const float ICON_TOUCH_SIZE = 80.0f;

	//inspector参照
	[SerializeField]	private GameObject  	m_buttonOK;
	[SerializeField]	private GameObject[]  	m_dummyItems;
	[SerializeField]	private GameObject	 	m_itemsRoot;
	[SerializeField]	private SysFontText	 	m_title;
	[SerializeField]	private SysFontText	 	m_text;
	[SerializeField]	private GameObject   	m_fadeObject;
	[SerializeField]    LayerMask              itemLayer;
	
	[SerializeField]	private GameObject    	m_window;				// ウインドウ
	private cardStatusView m_cardStatausView;
	private bool m_isOpenCardStatusView = false;
	/// <summary>
	/// Also true while the large art for a tapped icon is still downloading, before the status view
	/// exists, so taps stay blocked during that time.
	/// </summary>
	public bool IsOpenCardStatusView { get { return m_cardStatausView != null || m_isOpenCardStatusView; } }

	private UserDeckData m_targetChara = null;
	private string m_webViewUrl = string.Empty;
	private string m_webViewTitle = string.Empty;
	private List<GameObject>  m_items = new List<GameObject>();
	private List<UserDeckData> m_decomposedUserDeckDataList = new List<UserDeckData>();
	private List<string> m_smallImgPathList = new List<string>();
	
	public void Initialize(string headText, string bodyText, string url, string title)
	{
		this.m_webViewUrl = url;
		this.m_webViewTitle = title;

		if (EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().AddExtensionDialog(this.gameObject);
		}

		gameObject.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -470.0f);
		
		m_title.Text = headText;
		m_text.Text  = bodyText;
		
		// Entry i is placed under m_dummyItems[i], so the list cannot hold more entries than there
		// are dummy slots.
		if (m_decomposedUserDeckDataList != null)
		{
			for (int i = 0; i < m_decomposedUserDeckDataList.Count; i++)
			{
	      		var icon = Object.Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon")) as GameObject;
	      		icon.transform.parent = m_dummyItems[i].transform;
	      		icon.transform.localPosition = Vector3.zero;
	      		icon.transform.localScale = Vector3.one;

          		m_items.Add(icon);
				
				var userDeckData = m_decomposedUserDeckDataList[i];
				var setupInfo = new SetupInfo(userDeckData);
				setupInfo.race = userDeckData.race;

				var iconAppend = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
				iconAppend.transform.parent = icon.transform;
				iconAppend.transform.localPosition = new Vector3(0, 0, -1);
				
				var copt = new CardIconAppend.OptionParam();
				copt.isRarityIconEnabled = true;
				// Race chooses at most one stamp: 1 is evolve, 2 is awake, 3 is exp, 4 is ex-awake
				// and 5 is mana; any other value shows none of them.
				copt.isAwakeStampEnabled = (setupInfo.race == 2);
				copt.isEvolStampEnabled = (setupInfo.race == 1);
				copt.isExpStampEnabled = (setupInfo.race == 3);
				copt.isExAwakeStampEnabled = (setupInfo.race == 4);
				copt.isManaStampEnabled = (setupInfo.race == 5);
				copt.isExAwakeSupporter = setupInfo.m_userDeckData.HasExAwakeSupporter();
				iconAppend.SetupOption(copt, setupInfo.rarity, setupInfo.elem);
				
				// アイコンにコライダー追加
				var col = iconAppend.gameObject.AddComponent<BoxCollider>();
				col.size = new Vector3(ICON_TOUCH_SIZE, ICON_TOUCH_SIZE, 1.0f);
				
				// ボタンにコンポーネント追加
				var button = iconAppend.gameObject.AddComponent<EX2D_Button>();
				// The list index is stored as the button ID, and OnIconTaped uses it to find the
				// tapped entry.
				button.ButtonID = i;
				button.MethodToInvoke = "OnIconTaped";
				button.CallBackClass = gameObject;
				button.UseClickSound = true;

				// Paths are added in list order, so texture i in the download callback belongs to
				// icon i.
				m_smallImgPathList.Add(Utils.GetCardIconPath(userDeckData.smallImg));
			}
			
			SetIconsCenter(m_items.Count);
		}
		
		// 画像ダウンロード
		NetworkRequestManager.GetInstance().requestImagesByPath(m_smallImgPathList, OnFinishedReqestDecomposedCardImg, 0, false);
	}

	public virtual void Open()
	{
		// フェードのアルファを上げる
		iTween.ColorTo(m_fadeObject, iTween.Hash("a", 0.5, "time", 0.15f, "easetype", iTween.EaseType.easeInOutQuad));

		// ウィンドウを開く
		m_window.SetActive(true);
		m_window.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		iTween.ScaleTo(m_window, iTween.Hash("y", 1.0f, "islocal", true, "easetype", iTween.EaseType.easeInOutQuad, "time", 0.3f, "oncomplete", "OnOpenComplete", "oncompletetarget", this.gameObject, "ignoretimescale", true));

		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, this.gameObject);
	}

	private void OnFinishedReqestDecomposedCardImg(int result, Texture2D[] textures)
	{
		if (result < 0)
		{
			// The window is opened only after a successful download. NO sends the game to the
			// fatal scene, and any other answer repeats the same image request.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate (int _result) {
				if (_result == DialogManager.RESULT_NO)
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					NetworkRequestManager.GetInstance().requestImagesByPath(m_smallImgPathList, OnFinishedReqestDecomposedCardImg, 0, false);
				}
			});
		}
		else
		{
			for(int i = 0; i < textures.Length; i++)
			{
				var userDeckData = m_decomposedUserDeckDataList[i];
				var setupInfo = new SetupInfo(userDeckData);
					
				var icon = m_items[i].GetComponent<CardIconBase>();
				var tex  = textures[i];

				icon.SetupCardIconParam(setupInfo, tex);
			}

			// At this point every icon has its texture.
			Open();
		}
	}

	public void SetUserDeckData(List<UserDeckData> userDeckDataList)
	{
		m_decomposedUserDeckDataList = userDeckDataList;
	}
	
	/// <summary>
	/// Shifts the items root so that count evenly spaced slots sit centred on x = 0, taking the
	/// spacing from the first two slots. For example, slots at x = -100 and 100 give a spacing of
	/// 200, and three items give an offset of 100 - 100*2 = -100. Slots at -100, 100 and 300 then
	/// end up at -200, 0 and 200. The offset is added to the root's current position.
	/// </summary>
	private void SetIconsCenter(int count)
	{
		if (count <= 0)
		{
			return;
		}
		
		if (m_dummyItems == null)
		{
			return;
		}
		
		if (m_dummyItems.Length <= 1)
		{
			return;
		}
		
		float offset = 0.0f;
		float x1, x2;
		x1 = m_dummyItems[0].transform.localPosition.x;
		x2 = m_dummyItems[1].transform.localPosition.x;
		
		offset = -(x1) - Mathf.Abs(x1-x2) / 2 * (count - 1);
		
		m_itemsRoot.transform.localPosition += new Vector3(offset, 0, 0);
	}

	private void OnOKButtonPressed()
	{
		CloseWindow();
	}

	private void CloseWindow()
	{
		if (EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().RemoveExtensionDialog(this.gameObject);
		}

		if (m_fadeObject != null)
		{
			// フェードを消す
			iTween.ColorTo(m_fadeObject, iTween.Hash("a", 0, "time", 0.15f, "easetype", iTween.EaseType.easeInOutQuad));
		}

		iTween.ScaleTo(m_window, iTween.Hash("scale", Vector3.zero, "islocal", true, "time", 0.2f, "oncomplete", "OnCloseWindowComplete", "oncompletetarget", this.gameObject));
	}
	
	private void OnCloseWindowComplete()
	{
		// A web view opens only when both the URL and the title are non-empty, and the URL is
		// appended to the request host.
		if (!string.IsNullOrEmpty(m_webViewUrl) && !string.IsNullOrEmpty(m_webViewTitle))
		{
			Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
			EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + m_webViewUrl, m_webViewTitle, true);
		}
		Object.Destroy(gameObject);
	}

	private void OnIconTaped(EX2D_Button btn)
	{
		// Ignores taps while a status view is open or its art is loading.
		if (IsOpenCardStatusView || m_decomposedUserDeckDataList == null || m_decomposedUserDeckDataList.Count < btn.ButtonID)
		{
			return;
		}

		m_targetChara = m_decomposedUserDeckDataList[btn.ButtonID];
		if (m_targetChara == null)
		{
			ResetCardViewData();
			return;
		}

		// Set before the download starts, so a second tap during the request is rejected by
		// IsOpenCardStatusView.
		m_isOpenCardStatusView = true;

		List<string> pathList = new List<string>();
		// The first path is the middle image, which uses the extra-image path for SS rarity and
		// above. The second path is always the big image.
		if (m_targetChara.rarity >= (int)Consts.RARITY.SS)
		{
			pathList.Add(Cards.GetExtraImagePath(m_targetChara.middleImg));
		}
		else
		{
			pathList.Add(Utils.GetBigCardImagePath(m_targetChara.middleImg));
		}
		pathList.Add(Cards.GetBigImagePath((Consts.RARITY)m_targetChara.rarity, m_targetChara.bigImg));
		NetworkRequestManager.GetInstance().requestImagesByPath(pathList, OnFinishDownloadCharaImg, 0, false);
	}

	private void OnFinishDownloadCharaImg(int result, Texture2D[] texList)
	{
		// On failure the state is cleared without a retry, so the icon can be tapped again.
		if (result < 0 || texList == null)
		{
			ResetCardViewData();
			return;
		}

		var setup = new SetupInfo(m_targetChara);
		setup.SetImages(texList, m_targetChara.rarity);

		setup.exp_req_max = -1;
		setup.exp_now = m_targetChara.experience;
		// Remaining experience to the next level. For example, 300 experience with nextExp 500
		// gives 200.
		setup.exp_next = m_targetChara.nextExp - m_targetChara.experience;

		var canvasObj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
		canvasObj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
		canvasObj.transform.localPosition = new Vector3(0,0,-400);
		canvasObj.transform.localScale = Vector3.one;
		m_cardStatausView = canvasObj.GetComponent<cardStatusView>();
		
		// 図鑑用
		setup.race = 4;
		
		m_cardStatausView.Setup(setup, OnCardStatusViewCloseComplete, cardStatusView.TYPE.PICTBOOK, null, true, false);
		
		// Hides this dialog while the status view shows. OnCardStatusViewCloseComplete restores
		// it.
		transform.localScale = new Vector3(0.0f,0.0f,0.0f);
	}

	private void OnCardStatusViewCloseComplete(int result)
	{
		transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		ResetCardViewData();
	}

	/// <summary>
	/// Clears the target and the open flag and destroys any status view, which lets icons react to
	/// taps again.
	/// </summary>
	private void ResetCardViewData()
	{
		m_targetChara = null;
		m_isOpenCardStatusView = false;
		if (m_cardStatausView != null && m_cardStatausView.gameObject != null)
		{
			Destroy(m_cardStatausView.gameObject);
		}
		m_cardStatausView = null;
	}
}
