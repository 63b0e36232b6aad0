/*
 * Shows a card collection as pages of icons and lets the user slide between pages, open a card's
 * detail view and view collection rewards. The card list arrives from the network through
 * completeLoadList, either from preLoad or from a list passed to Init. Page textures are then
 * fetched for collected cards only and applied to icons one at a time. Two icon grids are used:
 * the left container is the grid visible at rest, and the right one is filled with the next page
 * and slid in beside it. One lock flag, m_buttonLock, blocks input while a slide, a download or a
 * dialog is in progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoldDungeonPictBookCardList : IPictBookScene
{
	public GameObject MainWindow
	{
		get
		{
			return m_mainWindow;
		}
	}

	/// <summary>
	/// Passed into SetupInfo when a card's status view is built; subclasses can override it.
	/// </summary>
	protected virtual bool IsPlayVoice
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Passed to cardStatusView.Setup as its last argument; subclasses can override it.
	/// </summary>
	protected virtual bool IsForceDetailActive
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Must run before any page move, because it takes the slide positions from where the two
	/// containers sit in the scene. The left container's position becomes the rest position and the
	/// right one's the off-screen right position. The left off-screen x is arrive.x minus right.x,
	/// so rest x 0 and right x 500 give -500.
	/// </summary>
	public override void initialize()
	{
		m_arrivePos = m_iconCtrlLeft.transform.localPosition;
		m_leaveRightPos = m_iconCtrlRight.transform.localPosition;
		m_leaveLeftPos = new Vector3(m_arrivePos.x - m_leaveRightPos.x, m_arrivePos.y, m_leaveRightPos.z);
		// Icons are added row by row, so list index row*ICON_WIDTH+col lines up with the card's
		// offset inside a page; the defaults give 4 rows of 5, or 20 icons per container.
		for (int i = 0; i < ICON_HEIGHT; i++)
		{
			for (int j = 0; j < ICON_WIDTH; j++)
			{
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PictBook/PictBookCardIcon"));
				GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PictBook/PictBookCardIcon"));
				gameObject.transform.parent = m_iconCtrlLeft.transform;
				gameObject.transform.localPosition = new Vector3(ICON_START_X + ICON_OFFSET_X * (float)j, ICON_START_Y + ICON_OFFSET_Y * (float)i, -1f);
				gameObject.transform.localScale = Vector3.one;
				gameObject2.transform.parent = m_iconCtrlRight.transform;
				gameObject2.transform.localPosition = new Vector3(ICON_START_X + ICON_OFFSET_X * (float)j, ICON_START_Y + ICON_OFFSET_Y * (float)i, -1f);
				gameObject2.transform.localScale = Vector3.one;
				m_leftIconObj.Add(gameObject);
				m_rightIconObj.Add(gameObject2);
			}
		}
		// m_maxPage is still 0 here, so both forward controls stay hidden until the list has
		// loaded.
		setPageData(0);
	}

	public override void preLoad()
	{
		m_loadState = LoadState.LOADING;
		reqLoadCardList();
	}

	/// <summary>
	/// The lock set by reqLoadCardList is released here. Reward dialogs are shown first when the
	/// list load returned any rewards.
	/// </summary>
	public override void onFadeInComplete()
	{
		if (m_rewardList.Count > 0)
		{
			openRewardDialog();
		}
		m_buttonLock = false;
	}

	private void setDispIcon(bool isDisp)
	{
		m_iconCtrlLeft.SetActive(isDisp);
		m_iconCtrlRight.SetActive(isDisp);
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Asking for the current page does nothing and leaves the lock untouched; otherwise the lock
	/// stays on until onListMoveComplete.
	/// </summary>
	private void movePage(int curPage, int nextPage)
	{
		if (curPage == nextPage)
		{
			return;
		}
		m_buttonLock = true;
		m_nextPage = nextPage;
		// Textures are freed for the page shown before the current one, not the current one,
		// because the current page is still visible while it slides out.
		if (m_curPage != m_prevPage)
		{
			releaseOldTexture(m_prevPage);
			AtlasBundleManager instance = EL_Singleton<AtlasBundleManager>.GetInstance();
			if (instance != null)
			{
				instance.DestroyAtlasTextureHavingNoReferenceCount();
			}
			Resources.UnloadUnusedAssets();
		}
		moveCardIconList();
	}

	/// <summary>
	/// The previous page is recorded before the change, and movePage uses it to free textures. The
	/// text is 1-based: page 0 of 3 reads "1/3", with the back and first-page controls hidden.
	/// </summary>
	private void setPageData(int pageNo)
	{
		m_prevPage = m_curPage;
		m_curPage = pageNo;
		m_pageText.text = (m_curPage + 1).ToString() + "/" + m_maxPage;
		m_arrowLeft.SetActive(m_curPage > 0);
		m_arrowRight.SetActive(m_curPage < m_maxPage - 1);
		m_moveTop.SetActive(m_curPage > 0);
		m_moveLast.SetActive(m_curPage < m_maxPage - 1);
	}

	/// <summary>
	/// The right container is the staging grid. It is placed on the side the new page comes from,
	/// so moving forward brings the page in from the right while the current page leaves to the
	/// left.
	/// </summary>
	private void moveCardIconList()
	{
		GameObject iconCtrlLeft = m_iconCtrlLeft;
		GameObject iconCtrlRight = m_iconCtrlRight;
		Vector3 position;
		if (m_curPage < m_nextPage)
		{
			iconCtrlRight.transform.localPosition = m_leaveRightPos;
			position = m_leaveLeftPos;
		}
		else
		{
			iconCtrlRight.transform.localPosition = m_leaveLeftPos;
			position = m_leaveRightPos;
		}
		// Page 2 starts at card 2*20 = 40 with the default grid.
		updateIconObject(m_rightIconObj, m_nextPage * (ICON_WIDTH * ICON_HEIGHT));
		iconCtrlLeft.transform.localPosition = m_arrivePos;
		// Only x is tweened, in local space, so both containers keep their height and depth.
		iTween.MoveTo(iconCtrlLeft, iTween.Hash(new object[]
		{
			"x",
			position.x,
			"islocal",
			true,
			"time",
			ICON_MOVE_TIME,
			"easeType",
			iTween.EaseType.linear
		}));
		// Only this tween has an oncomplete, so onListMoveComplete runs once per slide; both
		// tweens use the same duration.
		iTween.MoveTo(iconCtrlRight, iTween.Hash(new object[]
		{
			"x",
			m_arrivePos.x,
			"islocal",
			true,
			"time",
			ICON_MOVE_TIME,
			"oncomplete",
			"onListMoveComplete",
			"oncompletetarget",
			gameObject,
			"easeType",
			iTween.EaseType.linear
		}));
	}

	/// <summary>
	/// The new page is copied into the left grid and the containers snap back, so after each slide
	/// the left container is again the visible one. Its icons are filled before the page's textures
	/// arrive; completeSingleTexture fills them in later.
	/// </summary>
	private void onListMoveComplete()
	{
		updateIconObject(m_leftIconObj, m_nextPage * (ICON_WIDTH * ICON_HEIGHT));
		m_iconCtrlLeft.transform.localPosition = m_arrivePos;
		m_iconCtrlRight.transform.localPosition = m_leaveRightPos;
		setPageData(m_nextPage);
		loadCardTexture(m_nextPage, null);
		m_buttonLock = false;
		m_loadState = LoadState.IDLE;
	}

	private void reqLoadCardList()
	{
		m_buttonLock = true;
		loadCardList();
	}

	private void loadCardList()
	{
		NetworkRequestManager.GetInstance().requestPictBookCardList(new Action<int, int, List<PictBookCardData>, List<PictBookRewardData>>(completeLoadList));
	}

	/// <summary>
	/// A negative result opens the error dialog, whose retry repeats the request. The page count is
	/// a ceiling of Count/20: 41 cards give 40/20+1 = 3, 40 cards give 2, and an empty list gives
	/// 1.
	/// </summary>
	protected void completeLoadList(int result, int cardCount, List<PictBookCardData> cardList, List<PictBookRewardData> rewardList)
	{
		if (result >= 0)
		{
			m_cardCount = cardCount;
			m_cardList = cardList;
			m_rewardList = rewardList;
			m_maxCardText.text = m_cardList.Count.ToString();
			m_getCardText.text = m_cardCount.ToString();
			m_maxPage = (m_cardList.Count - 1) / (ICON_WIDTH * ICON_HEIGHT) + 1;
			setPageData(0);
			loadCardTexture(0, firstLoadFinish);
			EL_Singleton<AchievementManager>.GetInstance().UnlockPictBookAchievement(cardCount);
			return;
		}
		networkFatalError(result, delegate
		{
			loadCardList();
		});
	}

	/// <summary>
	/// Only collected cards on the page are requested, in page order. Each texture's index is
	/// therefore its rank among the collected cards, which completeSingleTexture relies on. The
	/// page and callback are stored so a failed load can be retried. With nothing to fetch,
	/// completion is called at once so the callback still runs.
	/// </summary>
	protected virtual void loadCardTexture(int pageNo, Action _action)
	{
		List<string> list = new List<string>();
		// This offset matches the grid's only while ICON_PAGE_MAX equals ICON_WIDTH*ICON_HEIGHT,
		// which is 20 for both by default.
		int num = pageNo * ICON_PAGE_MAX;
		m_loadPageNo = pageNo;
		m_loadTextureAction = _action;
		for (int i = 0; i < ICON_PAGE_MAX; i++)
		{
			if (num + i < m_cardList.Count && m_cardList[num + i].collectStatus)
			{
				list.Add(Utils.GetCardIconPath(m_cardList[num + i].smallImg));
			}
		}
		if (list.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestImagesByPathSuccessively(list.ToArray(), new NetworkRequestManager.RecievedAllTextures(completeLoadTexture), new Action<int, Texture2D>(completeSingleTexture), 0);
			return;
		}
		completeLoadTexture(0, null);
	}

	/// <summary>
	/// The index is mapped back to a slot by counting collected cards. On page 1 with collected
	/// cards at 21, 24 and 30, index 1 is card 24, which goes to left icon slot 4. It writes to the
	/// left grid, which shows m_loadPageNo once a slide has finished.
	/// </summary>
	protected virtual void completeSingleTexture(int index, Texture2D tex)
	{
		int num = m_loadPageNo * ICON_PAGE_MAX;
		int num2 = 0;
		for (int i = 0; i < ICON_PAGE_MAX; i++)
		{
			if (num + i < m_cardList.Count && m_cardList[num + i].collectStatus)
			{
				if (num2 == index)
				{
					m_cardList[num + i].smallTexture = tex;
					PictBookCardIcon pictBookCardIcon = (PictBookCardIcon)m_leftIconObj[i].GetComponent(typeof(PictBookCardIcon));
					PictBookCardData pictBookCardData = m_cardList[num + i];
					pictBookCardIcon.setCard(pictBookCardData.collectID, pictBookCardData.cardId, pictBookCardData.smallTexture, pictBookCardData.attr, pictBookCardData.GetSubAttribute(), pictBookCardData.race != 0, (Consts.RARITY)pictBookCardData.rarity);
					return;
				}
				num2++;
			}
		}
	}

	/// <summary>
	/// On success the stored callback runs once and is then cleared. On failure the same page is
	/// reloaded with the same callback.
	/// </summary>
	protected void completeLoadTexture(int result, Texture2D[] texList)
	{
		if (result >= 0)
		{
			if (m_loadTextureAction != null)
			{
				m_loadTextureAction();
				m_loadTextureAction = null;
			}
			return;
		}
		networkFatalError(result, delegate
		{
			loadCardTexture(m_loadPageNo, m_loadTextureAction);
		});
	}

	/// <summary>
	/// Dropping the references on the page's collected cards lets the Resources.UnloadUnusedAssets
	/// call in movePage free those textures.
	/// </summary>
	private void releaseOldTexture(int releasePageNo)
	{
		int num = releasePageNo * ICON_PAGE_MAX;
		for (int i = 0; i < ICON_PAGE_MAX; i++)
		{
			if (num + i >= m_cardList.Count)
			{
				break;
			}
			PictBookCardData pictBookCardData = m_cardList[num + i];
			if (pictBookCardData.collectStatus)
			{
				pictBookCardData.smallTexture = null;
			}
		}
	}

	private void loadRewardData(Action _act)
	{
		m_loadRewardAction = _act;
		NetworkRequestManager.GetInstance().requestPictBookReward(new Action<int, List<PictBookRewardData>>(loadRewardDataComplete));
	}

	/// <summary>
	/// Unlike networkFatalError, a failure here gives a yes/no choice: 1 retries and anything else
	/// unlocks input. Each reward is turned into a RewardData with an empty sub text.
	/// </summary>
	private void loadRewardDataComplete(int result, List<PictBookRewardData> rewardList)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
			{
				if (_result == 1)
				{
					loadRewardData(m_loadRewardAction);
				}
				else
				{
					m_buttonLock = false;
				}
			}, 0);
			return;
		}
		m_rewardDataList.Clear();
		for (int i = 0; i < rewardList.Count; i++)
		{
			AbstractRewardWindow.RewardData rewardData = new AbstractRewardWindow.RewardData();
			rewardData.m_cardData = rewardList[i].cardData;
			rewardData.m_isAchieve = rewardList[i].isGetReward;
			rewardData.m_rewardNum = rewardList[i].cardCount;
			rewardData.m_rewardMainText = rewardList[i].mainText;
			rewardData.m_rewardSubText = string.Empty;
			rewardData.m_type = rewardList[i].getRewardType();
			m_rewardDataList.Add(rewardData);
		}
		decompRewardList();
		loadTopRewardTexture();
	}

	/// <summary>
	/// Sorts rewards into achieved and not achieved, keeping their original order.
	/// </summary>
	private void decompRewardList()
	{
		m_rewardCompList.Clear();
		m_rewardIncompList.Clear();
		foreach (AbstractRewardWindow.RewardData rewardData in m_rewardDataList)
		{
			if (rewardData.m_isAchieve)
			{
				m_rewardCompList.Add(rewardData);
			}
			else
			{
				m_rewardIncompList.Add(rewardData);
			}
		}
	}

	/// <summary>
	/// Icons are fetched for at most the first 20 rewards not yet achieved, and only for those with
	/// card data, so the texture array can be shorter than the reward list. With nothing to fetch,
	/// completion gets a null array.
	/// </summary>
	private void loadTopRewardTexture()
	{
		List<string> list = new List<string>();
		for (int i = 0; i < 20; i++)
		{
			if (i >= m_rewardIncompList.Count)
			{
				break;
			}
			if (m_rewardIncompList[i].m_cardData != null)
			{
				list.Add(Utils.GetCardIconPath(m_rewardIncompList[i].m_cardData.smallImg));
			}
		}
		if (list.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestImagesByPath(list, new NetworkRequestManager.RecievedAllTextures(loadTopRewardTextureComplete), 0, false);
			return;
		}
		loadTopRewardTextureComplete(0, null);
	}

	/// <summary>
	/// The textures are kept for bootRewardDialog, which runs as the stored callback.
	/// </summary>
	private void loadTopRewardTextureComplete(int result, Texture2D[] texList)
	{
		if (result >= 0)
		{
			m_topRewardTexList = texList;
			if (m_loadRewardAction != null)
			{
				m_loadRewardAction();
				m_loadRewardAction = null;
			}
			return;
		}
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
		{
			if (_result == 1)
			{
				loadTopRewardTexture();
			}
			else
			{
				m_buttonLock = false;
			}
		}, 0);
	}

	/// <summary>
	/// The dialogs are chained: each close advances m_rewardNo and opens the next, so they appear
	/// one at a time in list order. Each one plays a sound and spawns a particle effect.
	/// </summary>
	private void openRewardDialog()
	{
		string message = string.Format(GameString.GetString("COLLECT_REWARD_TITLE"), m_rewardList[m_rewardNo].cardCount);
		string message2 = string.Format(GameString.GetString("COLLECT_REWARD_MESSAGE"), m_rewardList[m_rewardNo].mainText);
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogParam.LAYOUT.MESSAGE_ONLY, message, message2);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
		{
			m_rewardNo++;
			if (m_rewardNo < m_rewardList.Count)
			{
				openRewardDialog();
			}
		});
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Quest/QuestClearPresentParticle"));
	}

	/// <summary>
	/// setDispIcon is handed over so the reward menu can hide and show the grid's icons; closing
	/// the menu destroys it.
	/// </summary>
	private void bootRewardDialog()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/PictBook/PictBookRewardMenu"));
		gameObject.transform.parent = base.gameObject.transform;
		gameObject.transform.localPosition = new Vector3(0f, 0f, -360f);
		gameObject.transform.localScale = Vector3.one;
		PictBookReward rewardObj = (PictBookReward)gameObject.GetComponent(typeof(PictBookReward));
		rewardObj.initialize(m_cardCount, m_topRewardTexList, m_rewardCompList, m_rewardIncompList, true);
		rewardObj.setIconDispDelegate(new Action<bool>(setDispIcon));
		rewardObj.SetOnClose(delegate
		{
			UnityEngine.Object.Destroy(rewardObj.gameObject);
		});
		m_buttonLock = false;
		m_loadState = LoadState.IDLE;
	}

	/// <summary>
	/// Answer 0 moves to the fatal scene and any other answer retries.
	/// </summary>
	private void networkFatalError(int result, Action _retry)
	{
		EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
		{
			if (_result == 0)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
				return;
			}
			_retry();
		}, 0);
	}

	/// <summary>
	/// Icons take cards in order starting at offset. Icons past the end of the list are hidden,
	/// collected cards show their data, and uncollected ones show as unknown.
	/// </summary>
	protected virtual void updateIconObject(List<GameObject> objList, int offset = 0)
	{
		int num = offset;
		foreach (GameObject gameObject in objList)
		{
			PictBookCardIcon pictBookCardIcon = (PictBookCardIcon)gameObject.GetComponent(typeof(PictBookCardIcon));
			if (m_cardList.Count <= num)
			{
				pictBookCardIcon.gameObject.SetActive(false);
			}
			else
			{
				pictBookCardIcon.gameObject.SetActive(true);
				pictBookCardIcon.setViewStatus(new Action<int>(OnPressedCardIcon));
				// The last argument is a getter, so the icon reads m_iconTouch at the moment it
				// asks rather than when it was set up.
				pictBookCardIcon.setTouchAction(new Action<PictBookCardIcon>(iconOnPressed), new Action<PictBookCardIcon>(iconOnReleased), () => m_iconTouch);
				PictBookCardData pictBookCardData = m_cardList[num];
				if (pictBookCardData.collectStatus)
				{
					pictBookCardIcon.setCard(pictBookCardData.collectID, pictBookCardData.cardId, pictBookCardData.smallTexture, pictBookCardData.attr, pictBookCardData.GetSubAttribute(), pictBookCardData.race != 0, (Consts.RARITY)pictBookCardData.rarity);
				}
				else
				{
					pictBookCardIcon.setUnknownCard(pictBookCardData.collectID);
				}
			}
			num++;
		}
		int num2 = num % (ICON_WIDTH * ICON_HEIGHT);
		if (num2 > 0)
		{
			while (num2 < ICON_WIDTH * ICON_HEIGHT)
			{
				objList[num2].gameObject.SetActive(false);
				num2++;
			}
		}
	}

	/// <summary>
	/// Pending texture downloads for the page being left are cancelled before the move.
	/// </summary>
	private void OnNextButton(EX2D_Button button)
	{
		if (m_buttonLock)
		{
			return;
		}
		if (m_curPage + 1 >= m_maxPage)
		{
			return;
		}
		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
		movePage(m_curPage, m_curPage + 1);
	}

	private void OnPrevButton(EX2D_Button button)
	{
		if (m_buttonLock)
		{
			return;
		}
		if (m_curPage - 1 < 0)
		{
			return;
		}
		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
		movePage(m_curPage, m_curPage - 1);
	}

	/// <summary>
	/// No bounds check is needed, because movePage returns early when already on page 0.
	/// </summary>
	private void OnTopButton(EX2D_Button button)
	{
		if (m_buttonLock)
		{
			return;
		}
		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
		movePage(m_curPage, 0);
	}

	private void OnLastButton(EX2D_Button button)
	{
		if (m_buttonLock)
		{
			return;
		}
		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
		movePage(m_curPage, m_maxPage - 1);
	}

	/// <summary>
	/// The dialog works with 1-based numbers, so the chosen number is reduced by 1 before moving.
	/// </summary>
	private void OnPressedChange()
	{
		if (m_buttonLock)
		{
			return;
		}
		BootChangePage(m_curPage + 1, 1, m_maxPage, delegate(int _no)
		{
			NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
			movePage(m_curPage, _no - 1);
		});
	}

	/// <summary>
	/// figureMax is the digit count of the last page, so 12 gives 2. Swiping is off while the
	/// dialog is open and comes back on however it closes. _onOK runs only for OK with a different
	/// page, and at most once.
	/// </summary>
	protected virtual void BootChangePage(int now, int min, int max, Action<int> _onOK)
	{
		PageChangeDialog component = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/PageChangeDialog"))).GetComponent<PageChangeDialog>();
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
			EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, base.gameObject);
			if (_result == PageChangeDialog.Result.Ok && _num != now && _onOK != null)
			{
				_onOK(_num);
				_onOK = null;
			}
		});
	}

	/// <summary>
	/// Only collected cards are found, so a tap on an unknown card does nothing. The lock stays on
	/// until the status view closes. The textures of the previously viewed card are released before
	/// the new request.
	/// </summary>
	private void OnPressedCardIcon(int cardID)
	{
		if (m_buttonLock)
		{
			return;
		}
		PictBookCardData cardData = getCardData(cardID);
		if (cardData == null)
		{
			return;
		}
		m_buttonLock = true;
		m_viewCardID = cardID;
		if (m_viewTexture != null)
		{
			m_viewTexture = null;
			AtlasBundleManager instance = EL_Singleton<AtlasBundleManager>.GetInstance();
			if (instance != null)
			{
				instance.DestroyAtlasTextureHavingNoReferenceCount();
			}
			Resources.UnloadUnusedAssets();
		}
		List<string> list = new List<string>();
		// Rarity 9 and up uses the extra image and lower rarities the big card image. Either one
		// is added only when its path is not empty, so the array holds one or two textures, with
		// the big image always last.
		if (cardData.rarity >= 9)
		{
			string extraImagePath = Cards.GetExtraImagePath(cardData.middleImg);
			if (!string.IsNullOrEmpty(extraImagePath))
			{
				list.Add(extraImagePath);
			}
		}
		else
		{
			string bigCardImagePath = Utils.GetBigCardImagePath(cardData.middleImg);
			if (!string.IsNullOrEmpty(bigCardImagePath))
			{
				list.Add(bigCardImagePath);
			}
		}
		list.Add(Cards.GetBigImagePath((Consts.RARITY)cardData.rarity, cardData.bigImg));
		NetworkRequestManager.GetInstance().requestImagesByPath(list.ToArray(), new NetworkRequestManager.RecievedAllTextures(loadStatusTextureComplete), 0, false);
	}

	/// <summary>
	/// The result code is not checked; the array is stored so the next card view can release it.
	/// </summary>
	private void loadStatusTextureComplete(int result, Texture2D[] texList)
	{
		m_viewTexture = texList;
		viewCardStatus(m_viewCardID, texList);
	}

	/// <summary>
	/// The download can finish after this object is destroyed. Accessing gameObject on a destroyed
	/// Unity object compares equal to null or throws MissingReferenceException, so both cases are
	/// caught.
	/// </summary>
	private void viewCardStatus(int cardID, Texture2D[] texList)
	{
		try
		{
			if (base.gameObject == null)
			{
				return;
			}
		}
		catch (MissingReferenceException)
		{
			return;
		}
		PictBookCardData cardData = getCardData(cardID);
		// An open status view is replaced, so next and previous browsing shows a single view.
		if (m_statusObj != null)
		{
			UnityEngine.Object.Destroy(m_statusObj);
		}
		SetupInfo setupInfo = new SetupInfo(cardData, IsPlayVoice);
		setupInfo.SetMaxParam(cardData);
		setupInfo.SetImages(texList, cardData.rarity);
		setupInfo.onNext = new Action(OnNextCardStatus);
		setupInfo.onPrev = new Action(OnPrevCardStatus);
		// The next and previous arrows are enabled only when a collected neighbour exists.
		if (getCardData(cardID, 1) != null)
		{
			setupInfo.isNext = true;
		}
		if (getCardData(cardID, -1) != null)
		{
			setupInfo.isPrev = true;
		}
		m_statusObj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/cardstatusview"));
		m_statusObj.transform.parent = base.gameObject.transform;
		m_statusObj.transform.localPosition = new Vector3(0f, 0f, CARD_STATUS_VIEW_Z);
		m_statusObj.transform.localScale = Vector3.one;
		cardStatusView component = m_statusObj.GetComponent<cardStatusView>();
		bool isForceDetailActive = IsForceDetailActive;
		component.Setup(setupInfo, new cardStatusView.OnCloseCompleteDelegate(OnCardStatusViewCloseComplete), cardStatusView.TYPE.PICTBOOK, null, false, isForceDetailActive);
		OnViewCardStatusComplete();
	}

	protected virtual void OnViewCardStatusComplete()
	{
		if (m_statusObj == null)
		{
			return;
		}
		cardStatusView component = m_statusObj.GetComponent<cardStatusView>();
		if (component == null)
		{
			return;
		}
		component.SetDaizaPriority(0f);
		component.SetCardDetailPriority(-35f);
		component.OnLegendActive += EL_Singleton<GoldDungeonManager>.GetInstance().OnLegendActive;
	}

	protected void iconOnPressed(PictBookCardIcon obj)
	{
		m_pressID = obj.GetCardID();
		OnPressedSwipe(obj.GetTouchPos());
	}

	/// <summary>
	/// A release on the same icon that was pressed, while unlocked and within SWIPE_LENGTH of the
	/// press, counts as a tap. A press at (0,0) and release at (30,20) is about 36 units away, so
	/// it is a tap.
	/// </summary>
	protected void iconOnReleased(PictBookCardIcon obj)
	{
		Vector3 touchPos = obj.GetTouchPos();
		OnReleasedSwipe(touchPos);
		if (m_pressID == obj.GetCardID() && !m_buttonLock)
		{
			if (Mathf.Sqrt(Mathf.Pow(touchPos.x - m_swipePressPos.x, 2f) + Mathf.Pow(touchPos.y - m_swipePressPos.y, 2f)) < SWIPE_LENGTH)
			{
				m_iconTouch = true;
			}
		}
	}

	protected bool isIconPressed()
	{
		return m_iconTouch;
	}

	private void OnPressedSwipe(Vector3 pos)
	{
		m_isSwipe = true;
		m_iconTouch = false;
		m_swipePressPos = pos;
	}

	/// <summary>
	/// A finger moving right by more than 40 goes back a page, and moving left goes forward. A
	/// press at x 100 and release at x 150 gives 100 &lt; 110, so it goes to the previous page.
	/// </summary>
	private void OnReleasedSwipe(Vector3 pos)
	{
		if (m_isSwipe)
		{
			if (m_swipePressPos.x < pos.x - SWIPE_LENGTH)
			{
				OnPrevButton(null);
			}
			else if (m_swipePressPos.x > pos.x + SWIPE_LENGTH)
			{
				OnNextButton(null);
			}
			m_isSwipe = false;
		}
	}

	private void OnRewardPage(EX2D_Button button)
	{
		if (m_buttonLock)
		{
			return;
		}
		m_buttonLock = true;
		loadRewardData(new Action(bootRewardDialog));
	}

	private PictBookCardData getCardData(int cardID)
	{
		foreach (PictBookCardData pictBookCardData in m_cardList)
		{
			if (pictBookCardData.collectStatus && pictBookCardData.cardId == cardID)
			{
				return pictBookCardData;
			}
		}
		return null;
	}

	/// <summary>
	/// Steps count only collected cards, offset 0 returns the card itself, and a card that is not
	/// found gives null. With collected cards at 2, 5 and 9, starting from 5: +1 gives 9, -1 gives
	/// 2, and +2 gives null.
	/// </summary>
	private PictBookCardData getCardData(int cardID, int offset)
	{
		for (int i = 0; i < m_cardList.Count; i++)
		{
			if (m_cardList[i].collectStatus && m_cardList[i].cardId == cardID)
			{
				int num = 0;
				if (offset > 0)
				{
					for (int j = i + 1; j < m_cardList.Count; j++)
					{
						if (m_cardList[j].collectStatus)
						{
							num++;
							if (num == offset)
							{
								return m_cardList[j];
							}
						}
					}
					return null;
				}
				if (offset >= 0)
				{
					return m_cardList[i];
				}
				for (int k = i - 1; k >= 0; k--)
				{
					if (m_cardList[k].collectStatus)
					{
						num--;
						if (num == offset)
						{
							return m_cardList[k];
						}
					}
				}
				return null;
			}
		}
		return null;
	}

	private void OnCardStatusViewCloseComplete(int result)
	{
		m_buttonLock = false;
	}

	public override bool onBackButtonPressed()
	{
		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();
		return true;
	}

	/// <summary>
	/// The lock is cleared first because OnPressedCardIcon returns at once while locked; that call
	/// then sets the lock again.
	/// </summary>
	private void OnNextCardStatus()
	{
		PictBookCardData cardData = getCardData(m_viewCardID, 1);
		if (cardData == null)
		{
			return;
		}
		m_buttonLock = false;
		OnPressedCardIcon(cardData.cardId);
	}

	private void OnPrevCardStatus()
	{
		PictBookCardData cardData = getCardData(m_viewCardID, -1);
		if (cardData == null)
		{
			return;
		}
		m_buttonLock = false;
		OnPressedCardIcon(cardData.cardId);
	}

	/// <summary>
	/// Used in place of preLoad when the caller already has the list data. It yields one frame at a
	/// time until firstLoadFinish runs after the first page's textures arrive, including after any
	/// retries.
	/// </summary>
	public System.Collections.IEnumerator Init(int result, int cardCount, List<PictBookCardData> cardList, List<PictBookRewardData> rewardList)
	{
		m_loadState = LoadState.LOADING;
		initialize();
		isFirstLoadFinish = false;
		completeLoadList(result, cardCount, cardList, rewardList);
		while (!isFirstLoadFinish)
		{
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Fills the visible grid with page 0, then shows reward dialogs and unlocks input through
	/// onFadeInComplete.
	/// </summary>
	protected void firstLoadFinish()
	{
		updateIconObject(m_leftIconObj, 0);
		m_loadState = LoadState.IDLE;
		onFadeInComplete();
		isFirstLoadFinish = true;
	}

	protected List<PictBookCardData> GetCardList()
	{
		return m_cardList;
	}

	protected List<GameObject> GetLeftIconObj()
	{
		return m_leftIconObj;
	}

	/// <summary>
	/// Columns per page. Together with ICON_HEIGHT it gives the page size used in offsets.
	/// </summary>
	protected int ICON_WIDTH = 5;

	protected int ICON_HEIGHT = 4;

	protected int ICON_PAGE_MAX = 20;

	protected float ICON_START_Y = -120f;

	protected float ICON_START_X;

	private static readonly float ICON_OFFSET_X = 90f;

	private static readonly float ICON_OFFSET_Y = -104f;

	private static readonly float ICON_MOVE_TIME = 0.2f;

	/// <summary>
	/// Used both as the largest movement that still counts as a tap and as the smallest horizontal
	/// movement that turns a page.
	/// </summary>
	private static readonly float SWIPE_LENGTH = 40f;

	/// <summary>
	/// The container visible at rest; each slide ends with it holding the current page.
	/// </summary>
	[SerializeField]
	protected GameObject m_iconCtrlLeft;

	/// <summary>
	/// The staging container, which is filled with the incoming page and parked off-screen right
	/// between slides.
	/// </summary>
	[SerializeField]
	protected GameObject m_iconCtrlRight;

	[SerializeField]
	protected GameObject m_arrowRight;

	[SerializeField]
	protected GameObject m_arrowLeft;

	[SerializeField]
	protected GameObject m_moveTop;

	[SerializeField]
	protected GameObject m_moveLast;

	[SerializeField]
	protected EX2D_Button m_swipeCtrl;

	[SerializeField]
	protected exSpriteFont m_pageText;

	[SerializeField]
	protected exSpriteFont m_maxCardText;

	[SerializeField]
	protected exSpriteFont m_getCardText;

	/// <summary>
	/// Stays null until completeLoadList succeeds.
	/// </summary>
	private List<PictBookCardData> m_cardList;

	private List<PictBookRewardData> m_rewardList;

	private List<AbstractRewardWindow.RewardData> m_rewardDataList = new List<AbstractRewardWindow.RewardData>();

	private List<AbstractRewardWindow.RewardData> m_rewardCompList = new List<AbstractRewardWindow.RewardData>();

	private List<AbstractRewardWindow.RewardData> m_rewardIncompList = new List<AbstractRewardWindow.RewardData>();

	private int m_cardCount;

	/// <summary>
	/// Index of the next reward dialog. It is only ever increased.
	/// </summary>
	private int m_rewardNo;

	private int m_prevPage;

	private int m_curPage;

	private int m_maxPage;

	/// <summary>
	/// Target page of the slide in progress, read by onListMoveComplete.
	/// </summary>
	private int m_nextPage;

	/// <summary>
	/// The page whose textures are loading. completeSingleTexture and retries use it.
	/// </summary>
	protected int m_loadPageNo;

	protected int m_viewCardID;

	/// <summary>
	/// The textures of the card currently viewed, released on the next card press.
	/// </summary>
	private Texture2D[] m_viewTexture;

	/// <summary>
	/// Shared input gate. Page moves, card views, reward loads and the list load set it, and their
	/// completion or cancel paths clear it.
	/// </summary>
	protected bool m_buttonLock;

	private GoldDungeonPictBookCardList.SortType m_sortType;

	protected GameObject m_statusObj;

	protected float m_bootChangePageZ = -20f;

	protected float CARD_STATUS_VIEW_Z = -50f;

	protected Action m_loadTextureAction;

	private Action m_loadRewardAction;

	private Vector3 m_arrivePos;

	private Vector3 m_leaveLeftPos;

	private Vector3 m_leaveRightPos;

	private List<GameObject> m_leftIconObj = new List<GameObject>();

	private List<GameObject> m_rightIconObj = new List<GameObject>();

	private bool m_isSwipe;

	/// <summary>
	/// Set true on a tap release and read by icons through the getter passed to setTouchAction.
	/// </summary>
	private bool m_iconTouch;

	private Vector3 m_swipePressPos;

	/// <summary>
	/// The card id of the icon last pressed, compared on release to tell a tap.
	/// </summary>
	private int m_pressID;

	private Texture2D[] m_topRewardTexList;

	[SerializeField]
	private GameObject m_mainWindow;

	/// <summary>
	/// Set by firstLoadFinish and polled by Init.
	/// </summary>
	protected bool isFirstLoadFinish;

	public enum SortType
	{
		ID
	}
}
