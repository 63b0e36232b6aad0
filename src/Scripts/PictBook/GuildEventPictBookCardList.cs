/*
 * Fills the icon grid of a guild event picture book and shows a card's evolve hint when an icon is
 * pressed. Init starts the inherited load through completeLoadList and waits for isFirstLoadFinish
 * before putting downloaded textures on the window and bar meshes. loadCardTexture requests icon
 * images for one page, and completeSingleTexture matches each arriving texture back to its card
 * and icon using the same page offset. A press locks the buttons, takes the hint from a per-card
 * cache or from the server, and opens one OK dialog whose close handler unlocks them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildEventPictBookCardList : GoldDungeonPictBookCardList
{
	[SerializeField]
	private MeshRenderer DLWindow1;

	[SerializeField]
	private MeshRenderer DLWindow2;

	[SerializeField]
	private MeshRenderer DLBar;

	[SerializeField]
	private exSprite windowSprite1;

	[SerializeField]
	private exSprite windowSprite2;

	[SerializeField]
	private exSprite barSprite;

	/// <summary>
	/// Hints fetched so far, keyed by card id, so pressing the same card again opens the dialog
	/// without a network request.
	/// </summary>
	private Dictionary<int, string> m_EvolveHintCache = new Dictionary<int, string>();

	/// <summary>
	/// Set while the hint dialog is up so a second open request is dropped; the dialog's close
	/// handler clears it.
	/// </summary>
	private bool m_EvolHintDialogOpened;

	/// <summary>
	/// A null texture keeps the built-in sprite for that part; a downloaded one hides the sprite
	/// and goes on the mesh material instead, with both window meshes sharing one texture.
	/// </summary>
	private void SetDLImage(Texture2D windowTexture, Texture2D barTexture)
	{
		if (windowTexture != null)
		{
			windowSprite1.enabled = false;
			windowSprite2.enabled = false;
			DLWindow1.material.mainTexture = windowTexture;
			DLWindow2.material.mainTexture = windowTexture;
		}
		if (barTexture != null)
		{
			barSprite.enabled = false;
			DLBar.material.mainTexture = barTexture;
		}
	}

	/// <summary>
	/// Coroutine that clears isFirstLoadFinish, then loops a frame at a time until it is true
	/// again; nothing in this class sets it, so the wait depends on the load started by
	/// completeLoadList.
	/// </summary>
	public IEnumerator Init(int result, int cardCount, List<PictBookCardData> cardList, List<PictBookRewardData> rewardList, Texture2D frameTexture, Texture2D barTexture)
	{
		m_loadState = IPictBookScene.LoadState.LOADING;
		initialize();
		isFirstLoadFinish = false;
		completeLoadList(result, cardCount, cardList, rewardList);
		while (!isFirstLoadFinish)
		{
			yield return null;
		}
		SetDLImage(frameTexture, barTexture);
	}

	/// <summary>
	/// Binds cards from offset onward to icons in order: secret cards show as unknown, collected
	/// ones in full, uncollected ones grayed out, and icons past the end of the list are hidden.
	/// </summary>
	protected override void updateIconObject(List<GameObject> objList, int offset = 0)
	{
		int num = offset;
		foreach (GameObject obj in objList)
		{
			PictBookCardIcon pictBookCardIcon = (PictBookCardIcon)obj.GetComponent(typeof(PictBookCardIcon));
			List<PictBookCardData> cardList = GetCardList();
			if (cardList != null && cardList.Count > num)
			{
				pictBookCardIcon.gameObject.SetActive(true);
				pictBookCardIcon.setViewStatus(OnPressedEventPictBookCardIcon);
				pictBookCardIcon.setTouchAction(iconOnPressed, iconOnReleased, isIconPressed);
				PictBookCardData pictBookCardData = cardList[num];
				if (pictBookCardData.isSecret)
				{
					pictBookCardIcon.setUnknownCard(pictBookCardData.collectID);
					pictBookCardIcon.ResetCardIDAndButtonEnable(pictBookCardData.cardId);
				}
				else if (pictBookCardData.collectStatus)
				{
					pictBookCardIcon.setCard(pictBookCardData.collectID, pictBookCardData.cardId, pictBookCardData.smallTexture, pictBookCardData.attr, pictBookCardData.GetSubAttribute(), pictBookCardData.race != 0, (Consts.RARITY)pictBookCardData.rarity);
					pictBookCardIcon.resetCardColor();
				}
				else
				{
					pictBookCardIcon.setCardGrayOut(pictBookCardData.collectID, pictBookCardData.cardId, pictBookCardData.smallTexture, pictBookCardData.attr, pictBookCardData.GetSubAttribute(), pictBookCardData.race != 0, (Consts.RARITY)pictBookCardData.rarity);
				}
			}
			else
			{
				pictBookCardIcon.gameObject.SetActive(false);
			}
			Utils.SetLayerChildren(obj, "Dialog");
			num++;
		}
		// Example: with ICON_WIDTH * ICON_HEIGHT of 15 and num ending at 17, num2 is 2 and slots 2
		// to 14 of objList are hidden; when num is a multiple of 15, num2 is 0 and nothing is
		// hidden.
		int num2 = num % (ICON_WIDTH * ICON_HEIGHT);
		if (num2 > 0)
		{
			for (; num2 < ICON_WIDTH * ICON_HEIGHT; num2++)
			{
				objList[num2].gameObject.SetActive(false);
			}
		}
	}

	private void OnPressedEventPictBookCardIcon(int cardID)
	{
		// m_buttonLock stays set until the hint dialog closes or the error dialog callback reports
		// 1, so further presses are ignored meanwhile.
		if (!m_buttonLock)
		{
			PictBookCardData cardDataWithoutCollectStateCheck = getCardDataWithoutCollectStateCheck(cardID);
			if (cardDataWithoutCollectStateCheck != null)
			{
				m_buttonLock = true;
				m_viewCardID = cardID;
				DisplayEvolveHint(cardID);
			}
		}
	}

	/// <summary>
	/// Linear search by card id that ignores collect status, so secret and uncollected cards are
	/// found too; returns the first match or null.
	/// </summary>
	protected PictBookCardData getCardDataWithoutCollectStateCheck(int cardID)
	{
		List<PictBookCardData> cardList = GetCardList();
		foreach (PictBookCardData item in cardList)
		{
			if (item.cardId == cardID)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// Plays the decide sound, then opens the cached hint at once or asks the server, whose reply
	/// goes to OnReceiveCardEvolveHint or OnReceiveCardEvolveHintError.
	/// </summary>
	private void DisplayEvolveHint(int cardID)
	{
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		string evolveHintFromCache = GetEvolveHintFromCache(cardID);
		if (evolveHintFromCache != null)
		{
			StartCoroutine(OpenCardEvolveHintDialog(evolveHintFromCache));
		}
		else
		{
			NetworkRequestManager.GetInstance().RequestCardEvolveHint(cardID, OnReceiveCardEvolveHint, OnReceiveCardEvolveHintError);
		}
	}

	private void OnReceiveCardEvolveHint(int targetCardId, string evolveHint)
	{
		// Cached before the dialog opens so later presses on this card skip the request.
		PutEvolveHintIntoCache(targetCardId, evolveHint);
		StartCoroutine(OpenCardEvolveHintDialog(evolveHint));
	}

	/// <summary>
	/// Loads the basic dialog prefab and configures it through DialogManager; the close handler
	/// releases both the button lock and the open flag.
	/// </summary>
	private IEnumerator OpenCardEvolveHintDialog(string evolveHint)
	{
		if (m_EvolHintDialogOpened)
		{
			yield break;
		}
		m_EvolHintDialogOpened = true;
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog/DialogBasic"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, GameString.GetString("CARD_EVOL_HINT_TITLE"), evolveHint, true);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate
		{
			m_buttonLock = false;
			m_EvolHintDialogOpened = false;
		});
	}

	/// <summary>
	/// Nothing is cached on failure, so the next press on the card requests the hint again.
	/// </summary>
	private void OnReceiveCardEvolveHintError(int result)
	{
		m_EvolHintDialogOpened = false;
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate(int r)
		{
			if (r == 1)
			{
				m_buttonLock = false;
				m_EvolHintDialogOpened = false;
			}
		}, 0);
	}

	/// <summary>
	/// Returns null when the cache is missing or has no entry, which DisplayEvolveHint treats as a
	/// miss.
	/// </summary>
	private string GetEvolveHintFromCache(int cardID)
	{
		if (m_EvolveHintCache == null)
		{
			return null;
		}
		if (!m_EvolveHintCache.ContainsKey(cardID))
		{
			return null;
		}
		return m_EvolveHintCache[cardID];
	}

	/// <summary>
	/// Recreates the cache if it is null; an existing entry for the same id is overwritten.
	/// </summary>
	public void PutEvolveHintIntoCache(int cardId, string hint)
	{
		if (m_EvolveHintCache == null)
		{
			m_EvolveHintCache = new Dictionary<int, string>();
		}
		m_EvolveHintCache[cardId] = hint;
	}

	/// <summary>
	/// Collects icon paths for up to ICON_PAGE_MAX cards starting at pageNo * ICON_PAGE_MAX and
	/// stores the page and callback for the completion handlers. An empty page calls
	/// completeLoadTexture directly so the load still completes.
	/// </summary>
	protected override void loadCardTexture(int pageNo, Action _action)
	{
		List<string> list = new List<string>();
		int num = pageNo * ICON_PAGE_MAX;
		m_loadPageNo = pageNo;
		m_loadTextureAction = _action;
		List<PictBookCardData> cardList = GetCardList();
		for (int i = 0; i < ICON_PAGE_MAX; i++)
		{
			if (num + i < cardList.Count)
			{
				list.Add(Utils.GetCardIconPath(cardList[num + i].smallImg));
			}
		}
		if (list.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestImagesByPathSuccessively(list.ToArray(), completeLoadTexture, completeSingleTexture, 0);
		}
		else
		{
			completeLoadTexture(0, null);
		}
	}

	/// <summary>
	/// index counts only requested textures, so the n-th texture goes to the n-th existing card of
	/// the stored page. Example: page 2 with ICON_PAGE_MAX 15 starts at card 30; index 4 sets card
	/// 34 and left icon 4.
	/// </summary>
	protected override void completeSingleTexture(int index, Texture2D tex)
	{
		int num = m_loadPageNo * ICON_PAGE_MAX;
		int num2 = 0;
		List<PictBookCardData> cardList = GetCardList();
		List<GameObject> leftIconObj = GetLeftIconObj();
		for (int i = 0; i < ICON_PAGE_MAX; i++)
		{
			if (num + i < cardList.Count)
			{
				if (num2 == index)
				{
					cardList[num + i].smallTexture = tex;
					PictBookCardIcon pictBookCardIcon = (PictBookCardIcon)leftIconObj[i].GetComponent(typeof(PictBookCardIcon));
					PictBookCardData pictBookCardData = cardList[num + i];
					if (pictBookCardData.isSecret)
					{
						pictBookCardIcon.setUnknownCard(pictBookCardData.collectID);
						pictBookCardIcon.ResetCardIDAndButtonEnable(pictBookCardData.cardId);
					}
					else if (pictBookCardData.collectStatus)
					{
						pictBookCardIcon.setCard(pictBookCardData.collectID, pictBookCardData.cardId, pictBookCardData.smallTexture, pictBookCardData.attr, pictBookCardData.GetSubAttribute(), pictBookCardData.race != 0, (Consts.RARITY)pictBookCardData.rarity);
						pictBookCardIcon.resetCardColor();
					}
					else
					{
						pictBookCardIcon.setCardGrayOut(pictBookCardData.collectID, pictBookCardData.cardId, pictBookCardData.smallTexture, pictBookCardData.attr, pictBookCardData.GetSubAttribute(), pictBookCardData.race != 0, (Consts.RARITY)pictBookCardData.rarity);
					}
					break;
				}
				num2++;
			}
		}
	}

	/// <summary>
	/// Opens a page number dialog under this object with swiping turned off; figureMax is the digit
	/// count of max, e.g. 3 for 120.
	/// </summary>
	protected override void BootChangePage(int now, int min, int max, Action<int> _onOK)
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/PageChangeDialog"));
		PageChangeDialog component = gameObject.GetComponent<PageChangeDialog>();
		component.transform.parent = base.transform;
		component.transform.localPosition = new Vector3(0f, 0f, m_bootChangePageZ);
		component.transform.localScale = Vector3.one;
		PageChangeDialog.InitData initData = new PageChangeDialog.InitData();
		initData.curPage = now;
		initData.figureMax = max.ToString().Length;
		initData.pageMax = max;
		initData.pageMin = min;
		initData.isAutoClose = true;
		EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, base.gameObject);
		component.Initialize(initData, delegate(PageChangeDialog.Result _result, int _num)
		{
			// Swiping is restored on every result, but _onOK runs only for OK with a page other
			// than now.
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, base.gameObject);
			if (_result == PageChangeDialog.Result.OK && _num != now && _onOK != null)
			{
				_onOK(_num);
				// Cleared so a repeated callback from the same dialog cannot change page twice.
				_onOK = null;
			}
		});
		Utils.SetLayerChildren(component.gameObject, "Dialog");
	}

	/// <summary>
	/// Frees the textures held by every card data when the list object is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		List<PictBookCardData> cardList = GetCardList();
		if (cardList == null)
		{
			return;
		}
		int count = cardList.Count;
		for (int i = 0; i < count; i++)
		{
			cardList[i].ReleaseAllTexture();
		}
	}
}
