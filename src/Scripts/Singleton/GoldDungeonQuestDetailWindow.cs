/*
 * Drives a popup that shows the details of one gold dungeon product: reward items per difficulty
 * mode, price, logo, a picture-book completion count and the help/rule buttons. Initialize either
 * uses product info passed in or fetches it from the server (RequestQuestList, then
 * OnCompleteRequest), and then downloads the textures it names; after that, Setup fills the
 * widgets. Open and Close only animate position and vertical scale, so Initialize must finish
 * first for the banner and widgets to be ready. Downloaded textures are kept in m_textures, which
 * SetupRewardItem and Open read, and OnDestroy destroys.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoldDungeonQuestDetailWindow : MonoBehaviour
{
	/// <summary>
	/// Input to Initialize; productInfo may be null, in which case the info is requested from the
	/// server using product.id.
	/// </summary>
	public struct Description
	{
		public GoldDungeonProduct product;
		public Dictionary<string, Texture2D> textures;
		public GoldDungeonProductInfo productInfo;
	}

	[SerializeField] GameObject m_mainWindow = null;
	[SerializeField] GameObject m_bottomWindow = null;
	[SerializeField] exSpriteBorder m_bgWindow = null;
	[SerializeField] exSpriteFont m_notFoundFont = null;
	[SerializeField] TouchCollision m_touchCollision = null;
	[SerializeField] exSprite m_buyButton = null;
	[SerializeField] exSpriteFont m_moneyFont = null;
	[SerializeField] GameObject m_itemParent = null;
	[SerializeField] MeshRenderer m_itemIcon = null;
	[SerializeField] exSpriteFont m_CompleteCountFont = null;
	[SerializeField] SwitchModeButton m_switchButton = null;
	[SerializeField] exSprite m_bottomWindowBg = null;
	[SerializeField] EX2D_Button m_pictBookButton = null;
	[SerializeField] exSpriteBorder m_pictBookBg = null;
	[SerializeField] exSprite m_pictBookIcon = null;
	[SerializeField] SysFontText m_webViewTitle = null;
	[SerializeField] EX2D_Button m_smallPictBookButton = null;
	[SerializeField] exSpriteBorder m_smallPictBookBg = null;
	[SerializeField] exSprite m_smallPictBookIcon = null;
	[SerializeField] GameObject m_basicPictBookObject = null;
	[SerializeField] GameObject m_pictBookAndRuleObject = null;

	/// <summary>
	/// Kept for the product's id, onsale flag and the Product property; m_productInfo holds the
	/// detail actually shown.
	/// </summary>
	Description			m_description;
	GoldDungeonProductInfo	m_productInfo;
	GoldDungeonRewardItem	m_questRewardItem;
	GoldDungeonRewardItem	m_subQuestRewardItem;
	/// <summary>
	/// Textures keyed by the names from GetTextureList; this window owns them and destroys them in
	/// OnDestroy.
	/// </summary>
	Dictionary<string, Texture2D> m_textures;
	/// <summary>
	/// Set only after Setup has run, which lets the server path of Initialize wait for both the
	/// request and the texture download.
	/// </summary>
	bool isQuestDetailRequestComplete = false;

	/// <summary>
	/// Recomputed in Setup from the background height; OpenButtonEnable sizes the window from it.
	/// </summary>
	float		defaultMainWindowSize = 460.0f;

	public GoldDungeonProduct Product{ get { return m_description.product; } }
	public GoldDungeonProductInfo ProductInfo{ get { return m_productInfo; } }

	#region Event

	/// <summary>
	/// Leaves the window flattened to zero height so nothing shows until Open scales it back up.
	/// </summary>
	public IEnumerator Initialize(Description description)
	{
		m_description = description;

		transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);

		// Cached info skips the server round trip and only the textures are downloaded.
		if(m_description.productInfo != null)
		{
			m_productInfo = m_description.productInfo;
			yield return StartCoroutine(DownloadResources());
		}
		else
		{
			// The request completes through callbacks, so the flag is polled once per frame until
			// OnDownloadComplete sets it.
			RequestQuestList();
			while(!isQuestDetailRequestComplete)
				yield return null;
		}
	}

	void OnDestroy()
	{
		// The guard covers a window destroyed before any download started.
		if(m_textures != null)
		{
			foreach(Texture2D tex in m_textures.Values)
				Utils.DestroyTexture(tex);
			m_textures = null;
		}
	}
	#endregion

	#region Animation
	
	/// <summary>
	/// With the default time of 0 the tweens finish at once and the wait ends on the next frame.
	/// </summary>
	public IEnumerator Open(float time = 0)
	{
		gameObject.SetActive(true);

		//Modify banner setup
		if (m_textures != null && m_productInfo.gldPd != null && m_productInfo.gldPd.eventDungeons != null) {
			// The banner comes from the event dungeon whose id matches gldPd.ev; it is skipped
			// when none matches or its image was not downloaded.
			GoldDungeonProductDetail.Dungeon eventDungeon = 
				System.Array.Find(m_productInfo.gldPd.eventDungeons, d => d.id == m_productInfo.gldPd.ev);

			if (eventDungeon != null) {
				Texture2D bannerTex;
				m_textures.TryGetValue (eventDungeon.bigBannerImg, out bannerTex);

				if ((bannerTex != null)) {
					EL_Singleton<GoldDungeonQuestDialog>.GetInstance().SetupTopBanner (bannerTex, false, time);
				}
			}
		}

		// Slides down from y 200 to 60 while the height grows from 0 to 1; Close runs the same
		// motion in reverse.
		transform.localPosition = new Vector3(0.0f, 200.0f, 0.0f);
		iTween.MoveTo(gameObject, iTween.Hash
		              (
			"position", new Vector3(0.0f, 60.0f, 0.0f),
			"time", time,
			"easetype",iTween.EaseType.easeInOutQuad,
			"islocal",true
		));

		transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		iTween.ScaleTo(gameObject, iTween.Hash
		               (
			"y", 1.0f,
			"time", time,
			"easetype", iTween.EaseType.easeInOutQuad,
			"islocal",true
		));

		yield return new WaitForSeconds(time);
	}

	/// <summary>
	/// Mirror of Open: the start values are reset first, so a window still mid-tween snaps to the
	/// open state before closing.
	/// </summary>
	public IEnumerator Close(float time = 0)
	{
		transform.localPosition = new Vector3(0.0f, 60.0f, 0.0f);
		iTween.MoveTo(gameObject, iTween.Hash
		              (
			"position", new Vector3(0.0f, 200.0f, 0.0f),
			"time", time,
			"easetype", iTween.EaseType.easeInOutQuad,
			"islocal",true
		));

		transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		iTween.ScaleTo(gameObject, iTween.Hash
		               (
			"y", 0.0f,
			"time", time,
			"easetype", iTween.EaseType.easeInOutQuad,
			"islocal",true
		));

		yield return new WaitForSeconds(time);
	}

	#endregion

	#region Setup

	void Setup()
	{
		// Without product detail the windows stay hidden and the OK dialog leads straight out of
		// the quest detail.
		if(m_productInfo.gldPd == null)
		{
			m_mainWindow.gameObject.SetActive(false);
			m_bottomWindow.gameObject.SetActive(false);

			string dialogBox = GameString.GetString("GD_EVENT_QUEST_NOT_FOUND");
			EL_Singleton<GoldDungeonQuestDialog>.GetInstance().OpenOKDialog(string.Empty, dialogBox, ( int _result )=>
			{
				EL_Singleton<GoldDungeonQuestDialog>.GetInstance().ExitQuestDetail();
			});
			return;
		}

		m_notFoundFont.gameObject.SetActive(false);
		m_moneyFont.text = m_productInfo.gldPd.price.ToString("#,0");
		m_moneyFont.Commit();

		// Two reward rows from the same prefab: the quest reward at y -85 and the sub-quest reward
		// below it at y -182.
		Object obj = Resources.Load("Prefabs/GoldDungeon/GoldDungeonRewardItem");
		m_questRewardItem = ((GameObject)Object.Instantiate(obj)).GetComponent<GoldDungeonRewardItem>();
		m_questRewardItem.transform.parent = m_itemParent.transform;
		m_questRewardItem.transform.localPosition = new Vector3(0, -85, 0.0f);
		m_questRewardItem.transform.localScale = Vector3.one;

		m_subQuestRewardItem = ((GameObject)Object.Instantiate(obj)).GetComponent<GoldDungeonRewardItem>();
		m_subQuestRewardItem.transform.parent = m_itemParent.transform;
		m_subQuestRewardItem.transform.localPosition = new Vector3(0, -182, 0.0f);
		m_subQuestRewardItem.transform.localScale = Vector3.one;

		GoldDungeonProductInfo.Reward[] reward = m_productInfo.userGldPdClr;
		if(reward != null)
		{
			bool[] isExists = new bool[10];

			// The last digit of a reward id is the difficulty index, so ids 12 and 22 both mark
			// mode 2; entries without data do not count.
			foreach(GoldDungeonProductInfo.Reward info in reward)
			{
				if(info.d == null)
					continue;

				isExists[info.id % 10] = true;
			}
		
			List<DifficultyMode> existList = new List<DifficultyMode>();
			// Built in ascending order, so the lowest available difficulty becomes the initial
			// mode.
			for(int idx = 0; idx < isExists.Length; ++idx)
			{
				if(isExists[idx])
					existList.Add((DifficultyMode)idx);
			}

			if(existList.Count <= 0)
			{
				m_switchButton.gameObject.SetActive(false);
				m_questRewardItem.gameObject.SetActive(false);
				m_subQuestRewardItem.gameObject.SetActive(false);
			}
			else
			{
				m_switchButton.MenuDirection = SwitchModeButton.Direction.UP;
				DifficultyMode initMode = existList[0];
				// SetupRewardItem is handed to the switch button so the reward rows are refilled
				// whenever another mode is picked.
				bool isVisible = m_switchButton.Setup(initMode, existList.ToArray(),
				                     (DifficultyMode mode) =>
				{
				},
				                     SetupRewardItem);
				
				m_switchButton.gameObject.SetActive(isVisible);
				SetupRewardItem(initMode);
			}
		}
		else
		{
			m_switchButton.gameObject.SetActive(false);
			m_questRewardItem.gameObject.SetActive(false);
			m_subQuestRewardItem.gameObject.SetActive(false);

			m_notFoundFont.text = GameString.GetString("GD_NOT_REWARD");
			m_notFoundFont.Commit();
			m_notFoundFont.gameObject.SetActive(true);
		}

		// Must run before OpenButtonEnable below, which sizes the window from this value.
		defaultMainWindowSize = m_bgWindow.height;
		if(!m_switchButton.gameObject.activeSelf)
		{
			m_bottomWindowBg.gameObject.SetActive(false);

			// With no mode switch, the bottom background is dropped; for a 100-unit background,
			// the window shrinks by 88 and the bottom block moves up 88.
			float bottomWindowHeight = m_bottomWindowBg.height - 12.0f;
			defaultMainWindowSize -= bottomWindowHeight;

			Vector3 pos = m_bottomWindow.transform.localPosition;
			pos.y = pos.y + bottomWindowHeight;
			m_bottomWindow.transform.localPosition = pos;
		}
		
		if(m_textures != null && !string.IsNullOrEmpty(m_productInfo.gldPd.logo))
		{
			Texture2D iconTex;
			m_textures.TryGetValue(m_productInfo.gldPd.logo, out iconTex);
			
			if(iconTex != null)
				m_itemIcon.material.mainTexture = iconTex;
		}

		// Without completion data, both picture-book buttons are disabled and greyed out, and the
		// count is blank.
		if((m_productInfo.gldPdCc == null) || (m_productInfo.gldPdCc.complete == null))
		{
			m_CompleteCountFont.text = string.Empty;
			m_CompleteCountFont.Commit();

			m_pictBookButton.ButtonEnable = false;
			m_pictBookBg.color = Color.gray;
			m_pictBookIcon.color = Color.gray;

			m_smallPictBookButton.ButtonEnable = false;
			m_smallPictBookBg.color = Color.gray;
			m_smallPictBookIcon.color = Color.gray;
		}
		else
		{
			// Counts collected cards, so 3 collected out of 5 reads "3/5".
			int count = 0;
			foreach(PictBookCardData data in m_productInfo.gldPdCc.complete)
			{
				if(data.collectStatus)
					++count;
			}

			int max = m_productInfo.gldPdCc.complete.Length;
			m_CompleteCountFont.text = count + "/" + max;
			m_CompleteCountFont.Commit();
		}


		// Buying is offered only while on sale and when no limit-time text is set.
		bool enabled = m_description.product.onsale && string.IsNullOrEmpty(m_productInfo.gldPd.limitTimeInfo);
		OpenButtonEnable(enabled);

		//Webview
		string title = GameString.GetString("GD_WEB_VIEW");
		if(m_productInfo.gldPd.help != null && !string.IsNullOrEmpty(m_productInfo.gldPd.help.title))
			title = m_productInfo.gldPd.help.title;
		
		m_webViewTitle.Text = title;

		// A help URL switches to the layout that has both the picture book and the rule buttons.
		if(!string.IsNullOrEmpty(m_productInfo.gldPd.eventHelpUrl))
		{
			m_basicPictBookObject.SetActive(false);
			m_pictBookAndRuleObject.SetActive(true);
		}
		else
		{
			m_basicPictBookObject.SetActive(true);
			m_pictBookAndRuleObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides both rows first, so a mode with no matching reward shows neither row.
	/// </summary>
	void SetupRewardItem(DifficultyMode mode)
	{
		m_questRewardItem.gameObject.SetActive(false);
		m_subQuestRewardItem.gameObject.SetActive(false);

		GoldDungeonProductInfo.Reward[] reward = m_productInfo.userGldPdClr;
		if(reward != null) {
			foreach (GoldDungeonProductInfo.Reward info in reward) {
				if (info.d == null)
					continue;
				
				// Ids 10 to 19 are quest rewards and 20 to 29 are sub-quest rewards for the mode
				// in the last digit; an icon that was not downloaded is passed on as null.
				if (info.id == 10 + (int)mode) {
					string cardName = info.GetCardIconName();
					Texture2D rewardIconTex;
					m_textures.TryGetValue (cardName, out rewardIconTex);

					m_questRewardItem.gameObject.SetActive(true);
					m_questRewardItem.SetData (mode, GoldDungeonRewardItem.Type.Quest, info, rewardIconTex);

				} else if (info.id == 20 + (int)mode) {
					string cardName = info.GetCardIconName();
					Texture2D subRewardIconTex;
					m_textures.TryGetValue (cardName, out subRewardIconTex);
					
					m_subQuestRewardItem.gameObject.SetActive(true);
					m_subQuestRewardItem.SetData (mode, GoldDungeonRewardItem.Type.SubQuest, info, subRewardIconTex);
				}
			}
		}
	}

	void OnPressed(EX2D_Button button)
	{
		// Closes the open mode menu before the press is handled by the dialog.
		m_switchButton.ResetModeOpened();
		EL_Singleton<GoldDungeonQuestDialog>.GetInstance().OnPressed(button);
	}
	
	void RequestQuestList()
	{
		// Cleared again on retries so that Initialize keeps waiting.
		isQuestDetailRequestComplete = false;

		System.Collections.ArrayList postDataList = new System.Collections.ArrayList();
		postDataList.Add(new PostData("gpid", m_description.product.id));

		GoldDungeonQuestDetailAction action = new GoldDungeonQuestDetailAction();
		action.preparePostData(postDataList, null);
		action.OnComplete += OnCompleteRequest;
		action.Connect();
	}
	
	void OnCompleteRequest(int result)
	{
		// A negative result opens a retry dialog: choice 0 goes to the fatal scene, and any other
		// choice sends the request again.
		if(result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance()
				.InvokeNetworkErrorDialog( 
				                          DialogManager.DIALOG_TYPE.RETRY, 
				                          result, 
				                          ( int i ) => 
				                          {
				if( i == 0 )
				{
					EL_Singleton<GameManager>.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
					return;
				}
				RequestQuestList();
			}, 0);
			return;
		}
		
		// The response is read from GameManager and cached in the dialog under the product id.
		m_productInfo = EL_Singleton<GameManager>.GetInstance().GetGoldDungeonProductInfo();
		EL_Singleton<GoldDungeonQuestDialog>.GetInstance().SetProductInfoCache(m_description.product.id, m_productInfo);

		StartCoroutine(DownloadResources());
	}

	IEnumerator DownloadResources()
	{
		// A fresh dictionary is filled in place by the download coroutine.
		m_textures = new Dictionary<string, Texture2D>();
		List<string> textureList = m_productInfo.GetTextureList();
		
		yield return StartCoroutine(NetworkRequestManager.GetInstance().DownloadTexture(textureList, m_textures));
		OnDownloadComplete();
	}
	
	void OnDownloadComplete()
	{
		Setup();
		isQuestDetailRequestComplete = true;
	}

	#endregion

	#region WindowMove

	/// <summary>
	/// A hidden buy button shortens the background by 70 units (460 becomes 390) and raises the
	/// bottom block from y -300 to -220.
	/// </summary>
	public void OpenButtonEnable(bool enable, float time = 0.0f)
	{
		m_buyButton.gameObject.SetActive(enable);
		// Buy button type 1 swaps in the beginner sprite.
		if(m_productInfo != null && m_productInfo.gldPd != null && m_productInfo.gldPd.buyButtonType == 1)
		{
			Utils.ReplaceSpriteByName(m_buyButton, GoldDungeonManager.BEGINNER_BUY_BUTTON, false, true);
		}

		float height = (enable) ? defaultMainWindowSize : defaultMainWindowSize - 70.0f;
		Vector3 bottomPos = (enable) ? new Vector3(0, -300.0f, 0) : new Vector3(0, -220.0f, 0);

		// A time of zero or less applies the size at once; otherwise it is tweened and each step
		// calls UpdateBgWindowSize on this object.
		if(time <= 0.0f)
		{
			m_bgWindow.height = height;
			m_bottomWindow.transform.localPosition = bottomPos;
		}
		else
		{
			iTween.ValueTo(m_bgWindow.gameObject, iTween.Hash(
				"from", m_bgWindow.height,
				"to", height,
				"time", time,
				"onupdate", "UpdateBgWindowSize",
				"onupdatetarget", gameObject,
				"easetype", iTween.EaseType.easeInOutQuad
				));

			iTween.MoveTo(m_bottomWindow.gameObject, iTween.Hash
			              (
				"position", bottomPos,
				"time", time,
				"islocal",true,
				"easetype",iTween.EaseType.easeInOutQuad
				)
			              );
		}
	}

	/// <summary>
	/// iTween calls this by its name string, so renaming it breaks the tween.
	/// </summary>
	void UpdateBgWindowSize(float height)
	{
		m_bgWindow.height = height;
}
	#endregion
}
