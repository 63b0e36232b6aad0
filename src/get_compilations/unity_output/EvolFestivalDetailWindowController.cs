/*
 * Builds and runs an event detail window with a vote slider, card icons and paging. Initialize
 * creates the window from a downloaded asset once, then SetupDetail fills in the images, builds up
 * to ten card icons and attaches button handlers, and InitSlider sizes the slider from the ticket
 * count. The slider drag, the plus and minus buttons and taps on the slider track all turn input
 * into a 0–1 ratio and m_currentPoint, then move the knob, scale the gauge and redraw the text.
 * The vote button opens a confirmation dialog, then sends the vote, retries on a network error,
 * and on success refreshes the tickets and resets the slider. Async actions disable the buttons
 * first and re-enable them when they finish or fail.
 */
using DIALOG_TYPE = DialogManager.DIALOG_TYPE;

public class EvolFestivalDetailWindowController : EvolFestivalWindowControllerBase
{
	private const float MARGIN_GRID = 80f;

	private const int MAX_GRID_ROW = 5;

	private const int ID_PAGING_LEFT = 0;

	private const int ID_PAGING_RIGHT = 1;

	private const int MAX_ICON_NUM = 10;

	/// <summary>
	/// Collider size given to the left and right paging buttons when they carry a BoxCollider.
	/// </summary>
	private static readonly UnityEngine.Vector3 SIZE_COLL_PAGING_BUTTON = new UnityEngine.Vector3(100f, 100f, 1f);

	/// <summary>
	/// Holds one entry per card icon that SetupDetail actually created. It stays null when the card
	/// list is empty, and SetEnableCardIcons then does nothing.
	/// </summary>
	private System.Collections.Generic.List<CardIconBase> m_cardThumbnailList;

	private AwardUIButton m_pagingLeftButton;

	private AwardUIButton m_pagingRightButton;

	private AwardUIButton m_minusButton;

	private AwardUIButton m_plusButton;

	private AwardUIButton m_sliderIconButton;

	private AwardUIButton m_sliderBackButton;

	private SysFontText m_currentVoteText;

	/// <summary>
	/// Set by OnClickCardIcon before the download starts. OnCompleteDownloadCardDetailTexture reads
	/// it to rebuild the image paths and fill in the textures.
	/// </summary>
	private CardData m_currentCardData;

	/// <summary>
	/// Upper bound for m_currentPoint, replaced by the ticket count in InitSlider. Every slider
	/// handler returns early while it is below 1, which also keeps the point/max division off zero.
	/// </summary>
	private int m_maxPoint = 99999;

	/// <summary>
	/// Tickets chosen for the next vote, kept within 0..m_maxPoint. InitSlider resets it to 0,
	/// including after each successful vote.
	/// </summary>
	private int m_currentPoint = 100;

	/// <summary>
	/// Right anchor x minus left anchor x. It maps a touch x to a ratio and a ratio back to a knob
	/// x.
	/// </summary>
	private float m_sliderGaugeLength;

	/// <summary>
	/// Distance from the left anchor to the gauge object's x. UpdateGauge adds it, as a share of
	/// the gauge length, so the gauge keeps that extra length at ratio 0.
	/// </summary>
	private float m_sliderGaugeOffset;

	private float m_sliderPosXLowerLimit;

	private float m_sliderPosXUpperLimit;

	private AwardUIButton MinusButton
	{
		get
		{
			return m_minusButton;
		}
	}

	private AwardUIButton PlusButton
	{
		get
		{
			return m_plusButton;
		}
	}

	private AwardUIButton SliderIconButton
	{
		get
		{
			return m_sliderIconButton;
		}
	}

	private AwardUIButton SliderBackButton
	{
		get
		{
			return m_sliderBackButton;
		}
	}

	/// <summary>
	/// Returns false without opening if the resource manager, the current data, the asset name or
	/// the instantiated window is missing. Only a missing resource manager re-enables the bottom
	/// menu. The window is built once and reused on later calls, but AllUIButtons is always cleared
	/// before SetupDetail registers the buttons again, and InitSlider runs after SetupDetail.
	/// </summary>
	public bool Initialize()
	{
		AwardResourceDataManager instance = EL_Singleton<AwardResourceDataManager>.GetInstance();
		if (instance == null)
		{
			EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
			return false;
		}
		EvolFestivalData evolFestivalCurrentData = EL_Singleton<AwardManager>.I.GetEvolFestivalCurrentData();
		if (evolFestivalCurrentData == null)
		{
			return false;
		}
		if (m_window == null)
		{
			if (string.IsNullOrEmpty(evolFestivalCurrentData.assetName))
			{
				return false;
			}
			UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(instance.GetDownloadAsset(evolFestivalCurrentData.assetName)) as UnityEngine.GameObject;
			if (gameObject == null)
			{
				return false;
			}
			UnityEngine.Transform transform = gameObject.transform;
			// Parenting under the controller means the close handlers' Destroy(base.gameObject)
			// also removes the window.
			transform.parent = base.transform;
			Utils.InitTransform(transform);
			m_window = gameObject.AddComponent<EvolFestivalDetailWindow>();
			if (Window == null)
			{
				return false;
			}
			if (!Window.Parse())
			{
			}
		}
		AllUIButtons.Clear();
		RegisterBasicButtons();
		SetupDetail();
		UpdateTicketCount();
		InitSlider();
		// The bottom menu is re-enabled only once the open transition has completed.
		OnOpen(delegate
		{
			EL_Singleton<BottomMenuManager>.I.SetAllButtonEnable();
		});
		return true;
	}

	/// <summary>
	/// Reads the anchor positions from the window. For example, a left x of -200, a right x of 200
	/// and a gauge x of -210 give a length of 400 and an offset of 10. It then sets the point to 0,
	/// sets the maximum from the ticket count, puts the knob at the left end and updates the text.
	/// </summary>
	private void InitSlider()
	{
		if (!(Window is EvolFestivalDetailWindow))
		{
			return;
		}
		EvolFestivalDetailWindow evolFestivalDetailWindow = Window as EvolFestivalDetailWindow;
		m_sliderPosXLowerLimit = evolFestivalDetailWindow.AnchorPositionLeft.x;
		m_sliderPosXUpperLimit = evolFestivalDetailWindow.AnchorPositionRight.x;
		m_sliderGaugeLength = m_sliderPosXUpperLimit - m_sliderPosXLowerLimit;
		m_sliderGaugeOffset = UnityEngine.Mathf.Abs(evolFestivalDetailWindow.SliderGaugeObj.transform.localPosition.x - m_sliderPosXLowerLimit);
		m_currentPoint = 0;
		m_maxPoint = EL_Singleton<AwardResourceDataManager>.I.GetTicketCount();
		UpdateButtonPosition(0f);
		UpdateGauge(0f);
		SetTicketText();
	}

	/// <summary>
	/// The vote-count text is updated only when TicketDisplayText exists, because it is nested
	/// inside that check.
	/// </summary>
	private void SetTicketText()
	{
		if (Window is EvolFestivalDetailWindow)
		{
			EvolFestivalDetailWindow evolFestivalDetailWindow = Window as EvolFestivalDetailWindow;
			if (!(evolFestivalDetailWindow.TicketDisplayText == null))
			{
				evolFestivalDetailWindow.TicketDisplayText.text = string.Format(GameString.GetString("EVOLFES_COMMON_VOTE_CONTROLLER_LABEL"), m_currentPoint, m_maxPoint);
				if (m_currentVoteText != null)
				{
					EvolFestivalData evolFestivalCurrentData = EL_Singleton<AwardManager>.I.GetEvolFestivalCurrentData();
					m_currentVoteText.Text = string.Format(GameString.GetString("EVOLFES_COMMON_VOTE_COUNT"), evolFestivalCurrentData.voteCount);
				}
			}
		}
	}

	/// <summary>
	/// Every part is optional: each window object is checked for null, and a missing one skips only
	/// its own section. The card list, the comment and the title come from the current festival
	/// data.
	/// </summary>
	private void SetupDetail()
	{
		EvolFestivalData evolFestivalCurrentData = EL_Singleton<AwardManager>.I.GetEvolFestivalCurrentData();
		if (evolFestivalCurrentData == null || !(Window is EvolFestivalDetailWindow))
		{
			return;
		}
		EvolFestivalDetailWindow evolFestivalDetailWindow = Window as EvolFestivalDetailWindow;
		if (evolFestivalDetailWindow.HeaderGroupImgObj != null)
		{
			EvolFestivalCategoryData evolFestivalCategoryData = EL_Singleton<AwardResourceDataManager>.I.EvolFestivalCategoryData;
			// The header is hidden when there is no category data, the title path is empty or the
			// texture is not loaded.
			if (evolFestivalCategoryData == null || string.IsNullOrEmpty(evolFestivalCategoryData.titleImagePath))
			{
				evolFestivalDetailWindow.HeaderGroupImgObj.SetActive(false);
			}
			else
			{
				UnityEngine.Texture2D texture = EL_Singleton<AwardResourceDataManager>.I.GetTexture(evolFestivalCategoryData.GetTitleImagePath());
				if (texture != null)
				{
					evolFestivalDetailWindow.HeaderGroupImgObj.renderer.material.mainTexture = texture;
				}
				else
				{
					evolFestivalDetailWindow.HeaderGroupImgObj.SetActive(false);
				}
			}
		}
		if (evolFestivalDetailWindow.ThumbnailObj != null)
		{
			UnityEngine.Texture2D texture2 = EL_Singleton<AwardResourceDataManager>.I.GetTexture(evolFestivalCurrentData.imgPath);
			if (texture2 != null)
			{
				evolFestivalDetailWindow.ThumbnailObj.renderer.material.mainTexture = texture2;
			}
			else
			{
				evolFestivalDetailWindow.ThumbnailObj.SetActive(false);
			}
		}
		// Icons are built only for a non-empty card list, and m_cardThumbnailList is created only
		// here.
		if (evolFestivalDetailWindow.IconRootObj != null && evolFestivalCurrentData.cardList != null && evolFestivalCurrentData.cardList.Count > 0)
		{
			m_cardThumbnailList = new System.Collections.Generic.List<CardIconBase>();
			// Ten slots, with i / 5 choosing the grid: slots 0–4 go to GRID_0 and slots 5–9 to
			// GRID_1. With 7 cards, GRID_0 gets five icons and GRID_1 gets two icons and three
			// blanks. Cards beyond the tenth are not shown.
			for (int i = 0; i < 10; i++)
			{
				int num = i / 5;
				UnityEngine.Transform transform = evolFestivalDetailWindow.IconRootObj.transform.Find(string.Format("GRID_{0}", num));
				UnityEngine.GameObject gameObject = null;
				// A missing grid object is created under the icon root and takes the root's layer,
				// so the icons added to it draw on that layer.
				if (transform == null)
				{
					gameObject = new UnityEngine.GameObject(string.Format("GRID_{0}", num));
					gameObject.transform.parent = evolFestivalDetailWindow.IconRootObj.transform;
					Utils.InitTransform(gameObject.transform);
					gameObject.layer = evolFestivalDetailWindow.IconRootObj.layer;
				}
				else
				{
					gameObject = transform.gameObject;
				}
				UIGrid uIGrid = gameObject.GetComponent<UIGrid>();
				// Layout settings apply only to a newly added UIGrid. A grid already on the object
				// keeps its own settings.
				if (uIGrid == null)
				{
					uIGrid = gameObject.AddComponent<UIGrid>();
					uIGrid.ArrangementType = UIGrid.Arrangement.Horizontal;
					uIGrid.IntervalHeight = 80f;
					uIGrid.IntervalWidth = 80f;
					uIGrid.LineCount = 5;
					uIGrid.PivotPoint = UIGrid.Pivot.Center;
				}
				if (i < evolFestivalCurrentData.cardList.Count)
				{
					CardData cardData = evolFestivalCurrentData.cardList[i];
					UnityEngine.GameObject gameObject2 = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Card/Common/CardIcon")) as UnityEngine.GameObject;
					if (gameObject2 != null && gameObject2.GetComponent<CardIconBase>() != null)
					{
						CardIconBase cardIconBase = gameObject2.GetComponent<CardIconBase>();
						SetupInfo param = new SetupInfo(cardData);
						UnityEngine.Texture2D texture3 = EL_Singleton<AwardResourceDataManager>.I.GetTexture(Utils.GetCardIconPath(cardData.smallImg));
						cardIconBase.SetupCardIconParam(param, texture3);
						m_cardThumbnailList.Add(cardIconBase);
						gameObject2.transform.parent = gameObject.transform;
						Utils.InitTransform(gameObject2.transform);
						cardIconBase.SetLayer(gameObject.layer);
						// The button id is the card's index in cardList, which OnClickCardIcon
						// uses to look it up. A handler is attached and registered only when the
						// prefab has no AwardUIButton of its own.
						AwardUIButton awardUIButton = gameObject2.GetComponent<AwardUIButton>();
						if (awardUIButton == null)
						{
							awardUIButton = gameObject2.AddComponent<AwardUIButton>();
							awardUIButton.Initialize(null, null, OnClickCardIcon, i);
							AllUIButtons.Add(awardUIButton);
						}
					}
				}
				else if (evolFestivalDetailWindow.IconBlankObj != null)
				{
					// Blank copies fill the unused slots. The template itself is hidden after the
					// loop, so only the copies stay visible.
					UnityEngine.GameObject gameObject3 = UnityEngine.Object.Instantiate(evolFestivalDetailWindow.IconBlankObj) as UnityEngine.GameObject;
					gameObject3.transform.parent = gameObject.transform;
					Utils.InitTransform(gameObject3.transform);
				}
				// Called on every pass so the grid rearranges each time it gains a child.
				uIGrid.Reposition();
			}
			if (evolFestivalDetailWindow.IconBlankObj != null)
			{
				evolFestivalDetailWindow.IconBlankObj.SetActive(false);
			}
			evolFestivalDetailWindow.RefreshIconGrid();
		}
		if (evolFestivalDetailWindow.VoteCounterTextObj != null)
		{
			SysFontText componentInChildren = evolFestivalDetailWindow.VoteCounterTextObj.GetComponentInChildren<SysFontText>();
			if (componentInChildren != null)
			{
				m_currentVoteText = componentInChildren;
			}
		}
		if (evolFestivalDetailWindow.VoteButtonObj != null)
		{
			// AddComponent runs on every SetupDetail call, alongside the clearing of AllUIButtons
			// in Initialize.
			AwardUIButton awardUIButton2 = evolFestivalDetailWindow.VoteButtonObj.AddComponent<AwardUIButton>();
			awardUIButton2.Initialize(null, null, OnClickVoteButton);
			AllUIButtons.Add(awardUIButton2);
		}
		if (evolFestivalDetailWindow.SliderMinusButtonObject != null)
		{
			m_minusButton = evolFestivalDetailWindow.SliderMinusButtonObject.AddComponent<AwardUIButton>();
			// OnPressedMinusButton acts only on id 111, so this id and that handler must match.
			// The same holds for 110 with the plus button and 112 with the track.
			MinusButton.Initialize(null, null, OnPressedMinusButton, 111);
			AllUIButtons.Add(MinusButton);
		}
		if (evolFestivalDetailWindow.SliderPlusButtonObject != null)
		{
			m_plusButton = evolFestivalDetailWindow.SliderPlusButtonObject.AddComponent<AwardUIButton>();
			PlusButton.Initialize(null, null, OnPressedPlusButton, 110);
			AllUIButtons.Add(PlusButton);
		}
		if (evolFestivalDetailWindow.SliderIconButtonObj != null)
		{
			m_sliderIconButton = evolFestivalDetailWindow.SliderIconButtonObj.AddComponent<AwardUIButton>();
			// The knob is given a move callback instead of a click callback, so dragging drives
			// the value continuously.
			SliderIconButton.Initialize(null, OnMoveSlider, null, 112);
			AllUIButtons.Add(SliderIconButton);
		}
		if (evolFestivalDetailWindow.SliderBackButtonObj != null)
		{
			m_sliderBackButton = evolFestivalDetailWindow.SliderBackButtonObj.AddComponent<AwardUIButton>();
			SliderBackButton.Initialize(null, null, OnPressedSliderBack, 112);
			AllUIButtons.Add(SliderBackButton);
		}
		if (evolFestivalDetailWindow.PagingLeftObj != null)
		{
			m_pagingLeftButton = evolFestivalDetailWindow.PagingLeftObj.AddComponent<AwardUIButton>();
			// The right button passes 1. OnPressedPagingButton treats id 0 as left and any other
			// id as right.
			m_pagingLeftButton.Initialize(null, null, OnPressedPagingButton);
			AllUIButtons.Add(m_pagingLeftButton);
			UnityEngine.BoxCollider component = evolFestivalDetailWindow.PagingLeftObj.GetComponent<UnityEngine.BoxCollider>();
			if (component != null)
			{
				component.size = SIZE_COLL_PAGING_BUTTON;
			}
		}
		if (evolFestivalDetailWindow.PagingRightObj != null)
		{
			m_pagingRightButton = evolFestivalDetailWindow.PagingRightObj.AddComponent<AwardUIButton>();
			m_pagingRightButton.Initialize(null, null, OnPressedPagingButton, 1);
			AllUIButtons.Add(m_pagingRightButton);
			UnityEngine.BoxCollider component2 = evolFestivalDetailWindow.PagingRightObj.GetComponent<UnityEngine.BoxCollider>();
			if (component2 != null)
			{
				component2.size = SIZE_COLL_PAGING_BUTTON;
			}
		}
		// For a selection entry, the comment is shown and the vote controls are hidden. If the
		// comment object has no SysFontText, the vote controls are shown instead. A non-selection
		// entry always shows the vote controls.
		if (evolFestivalDetailWindow.CommentRootObj != null && evolFestivalDetailWindow.CommentObj != null && evolFestivalDetailWindow.VoteButtonObj != null)
		{
			ContestBaseInfo evolFestivalData = EL_Singleton<AwardResourceDataManager>.I.GetEvolFestivalData(EL_Singleton<AwardManager>.I.EvolFestivalCurrentListIndex);
			if (evolFestivalData.isSelection)
			{
				evolFestivalDetailWindow.CommentRootObj.SetActive(true);
				SysFontText component3 = evolFestivalDetailWindow.CommentObj.GetComponent<SysFontText>();
				if (component3 == null)
				{
					evolFestivalDetailWindow.CommentRootObj.SetActive(false);
					evolFestivalDetailWindow.VoteButtonObj.SetActive(true);
					evolFestivalDetailWindow.VoteControllerObj.SetActive(true);
				}
				else
				{
					component3.Text = Utils.ReplaceReturnCodeToLocal(evolFestivalCurrentData.comment);
					evolFestivalDetailWindow.VoteButtonObj.SetActive(false);
					evolFestivalDetailWindow.VoteControllerObj.SetActive(false);
				}
			}
			else
			{
				evolFestivalDetailWindow.CommentRootObj.SetActive(false);
				evolFestivalDetailWindow.VoteButtonObj.SetActive(true);
				evolFestivalDetailWindow.VoteControllerObj.SetActive(true);
			}
		}
		if (!(evolFestivalDetailWindow.TopBannerRootObj != null))
		{
			return;
		}
		// An empty title hides the whole banner instead of showing blank text.
		if (string.IsNullOrEmpty(evolFestivalCurrentData.title))
		{
			evolFestivalDetailWindow.TopBannerRootObj.SetActive(false);
			return;
		}
		SysFontText componentInChildren2 = evolFestivalDetailWindow.TopBannerRootObj.GetComponentInChildren<SysFontText>();
		if (componentInChildren2 != null)
		{
			componentInChildren2.Text = Utils.ReplaceReturnCodeToLocal(evolFestivalCurrentData.title);
		}
	}

	/// <summary>
	/// Disables input first and restores it if the data or the index is invalid. It requests two
	/// images: the middle one, using the extra-image path for rarity 9 and above and the big-card
	/// path otherwise, and the big image. OnCompleteDownloadCardDetailTexture repeats this path
	/// logic and must stay in step with it.
	/// </summary>
	private void OnClickCardIcon(int _id)
	{
		SetAllButtonDisable();
		EvolFestivalData evolFestivalCurrentData = EL_Singleton<AwardManager>.I.GetEvolFestivalCurrentData();
		if (evolFestivalCurrentData == null || evolFestivalCurrentData.cardList == null || evolFestivalCurrentData.cardList.Count <= _id || !EL_Singleton<AwardResourceDataManager>.IsValid())
		{
			SetAllButtonEnable();
			return;
		}
		m_currentCardData = evolFestivalCurrentData.cardList[_id];
		System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
		if (m_currentCardData.rarity >= 9)
		{
			list.Add(Cards.GetExtraImagePath(m_currentCardData.middleImg));
		}
		else
		{
			list.Add(Utils.GetBigCardImagePath(m_currentCardData.middleImg));
		}
		list.Add(Cards.GetBigImagePath((Consts.RARITY)m_currentCardData.rarity, m_currentCardData.bigImg));
		EL_Singleton<AwardResourceDataManager>.I.DownloadRequest_ImageResoureces(list, OnCompleteDownloadCardDetailTexture);
	}

	/// <summary>
	/// Toggles each icon component's enabled flag. The icons' buttons are switched separately
	/// through AllUIButtons.
	/// </summary>
	private void SetEnableCardIcons(bool _isEnabled)
	{
		if (m_cardThumbnailList == null || m_cardThumbnailList.Count == 0)
		{
			return;
		}
		int i = 0;
		for (int count = m_cardThumbnailList.Count; i < count; i++)
		{
			CardIconBase cardIconBase = m_cardThumbnailList[i];
			cardIconBase.enabled = _isEnabled;
		}
	}

	public override void SetAllButtonDisable()
	{
		SwitchAllButtonEnable(false);
		SetEnableCardIcons(false);
	}

	public override void SetAllButtonEnable()
	{
		SwitchAllButtonEnable(true);
		SetEnableCardIcons(true);
	}

	/// <summary>
	/// Wraps around the list: with 4 entries, left from 0 goes to 3 and right from 3 goes to 0.
	/// After closing, the callback pops this state, stores the new index, pushes the detail state
	/// again with a forced change and destroys this controller, so a new one is built for that
	/// entry.
	/// </summary>
	private void OnPressedPagingButton(int _id)
	{
		SetAllButtonDisable();
		int currentIndex = EL_Singleton<AwardManager>.I.EvolFestivalCurrentDetailIndex;
		System.Collections.Generic.List<EvolFestivalData> evolFestivalDataList = EL_Singleton<AwardResourceDataManager>.I.EvolFestivalDataList;
		if (_id == 0)
		{
			currentIndex--;
			if (currentIndex < 0)
			{
				currentIndex = evolFestivalDataList.Count - 1;
			}
		}
		else
		{
			currentIndex++;
			if (currentIndex >= evolFestivalDataList.Count)
			{
				currentIndex = 0;
			}
		}
		OnClose(delegate
		{
			EL_Singleton<AwardUIManager>.I.UnRegisterController<EvolFestivalDetailWindowController>();
			EL_Singleton<AwardManager>.I.PopState();
			EL_Singleton<AwardManager>.I.EvolFestivalCurrentDetailIndex = currentIndex;
			EL_Singleton<AwardManager>.I.PushNextAreaState(typeof(EvolFestivalState_Detail));
			EL_Singleton<AwardManager>.I.IsForceChangeState = true;
			UnityEngine.Object.Destroy(base.gameObject);
		});
	}

	/// <summary>
	/// A point count of zero shows an error dialog and re-enables input. Otherwise a confirmation
	/// shows the title and the points. A result of 1 sends the vote and any other result re-enables
	/// input. The message stays empty if there is no current data.
	/// </summary>
	private void OnClickVoteButton(int _id)
	{
		SetAllButtonDisable();
		if (m_currentPoint <= 0)
		{
			UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DIALOG_TYPE.ONE_BUTTON, null, GameString.GetString("AWARD_ERROR_VOTE_ZERO"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			SetAllButtonEnable();
			return;
		}
		string empty = string.Empty;
		EvolFestivalData evolFestivalCurrentData = EL_Singleton<AwardManager>.I.GetEvolFestivalCurrentData();
		if (evolFestivalCurrentData != null)
		{
			empty = string.Format(GameString.GetString("EVOLFES_MESSAGE_CONFIRM_VOTE_PARAM"), evolFestivalCurrentData.title, m_currentPoint);
		}
		UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DIALOG_TYPE.OK_CANCEL, null, empty);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
		{
			if (result == 1)
			{
				TryVoteData();
			}
			else
			{
				SetAllButtonEnable();
			}
		});
	}

	/// <summary>
	/// Builds the request from the current entry's id, the ranking id of the current list entry and
	/// m_currentPoint. The network error dialog calls it again as the retry path.
	/// </summary>
	private void TryVoteData()
	{
		ContestBaseInfo evolFestivalData = EL_Singleton<AwardResourceDataManager>.I.GetEvolFestivalData(EL_Singleton<AwardManager>.I.EvolFestivalCurrentListIndex);
		EvolFestivalData evolFestivalCurrentData = EL_Singleton<AwardManager>.I.GetEvolFestivalCurrentData();
		VoteSendData voteSendData = new VoteSendData();
		voteSendData.charaId = evolFestivalCurrentData.id;
		voteSendData.rankingId = evolFestivalData.rankingId;
		voteSendData.usePoint = m_currentPoint;
		NetworkRequestManager.GetInstance().SendVoteData(EL_Singleton<PlayersStatus>.I.UserId, voteSendData, OnCompleteVote);
	}

	/// <summary>
	/// On a negative result, error-dialog choice 0 re-enables input and any other choice retries.
	/// On success, the ticket count comes from the response. The close callback adds m_currentPoint
	/// to voteCount before InitSlider resets it to 0; swapping those steps would add nothing.
	/// </summary>
	private void OnCompleteVote(int result, VoteResponseData d)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DIALOG_TYPE.OK_CANCEL, result, delegate(int _result)
			{
				if (_result == 0)
				{
					SetAllButtonEnable();
				}
				else
				{
					TryVoteData();
				}
			});
			return;
		}
		EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.ItemGet2);
		EL_Singleton<AwardResourceDataManager>.I.UpdateTicketCount(d.currentUserEventPoint);
		UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DIALOG_TYPE.ONE_BUTTON, null, GameString.GetString("AWARD_MESSAGE_COMPLETE_VOTE"));
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate
		{
			EvolFestivalData evolFestivalCurrentData = EL_Singleton<AwardManager>.I.GetEvolFestivalCurrentData();
			evolFestivalCurrentData.voteCount += m_currentPoint;
			UpdateTicketCount();
			InitSlider();
			SetAllButtonEnable();
		});
	}

	/// <summary>
	/// Builds the same two paths as OnClickCardIcon, stores the loaded textures on the card data
	/// and opens a status view under AwardManager at z -400. The detail window stays hidden until
	/// the view's close callback shows it again.
	/// </summary>
	private void OnCompleteDownloadCardDetailTexture()
	{
		if (m_currentCardData == null)
		{
			SetAllButtonEnable();
			return;
		}
		AwardResourceDataManager instance = EL_Singleton<AwardResourceDataManager>.GetInstance();
		string middleImgPath = string.Empty;
		if (m_currentCardData.rarity >= 9)
		{
			middleImgPath = Cards.GetExtraImagePath(m_currentCardData.middleImg);
		}
		else
		{
			middleImgPath = Utils.GetBigCardImagePath(m_currentCardData.middleImg);
		}
		string bigImagePath = Cards.GetBigImagePath((Consts.RARITY)m_currentCardData.rarity, m_currentCardData.bigImg);
		UnityEngine.Texture2D texture = instance.GetTexture(middleImgPath);
		UnityEngine.Texture2D texture2 = instance.GetTexture(bigImagePath);
		m_currentCardData.middleTexture = texture;
		m_currentCardData.bigTexture = texture2;
		SetupInfo setupInfo = new SetupInfo(m_currentCardData);
		setupInfo.SetMaxParam(m_currentCardData);
		setupInfo.SetMiddleCardImage(texture);
		setupInfo.SetBigCardImage(texture2);
		setupInfo.SetBigHighCardImage(texture2);
		UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/Card/cardstatusview")) as UnityEngine.GameObject;
		gameObject.transform.parent = EL_Singleton<AwardManager>.I.gameObject.transform;
		gameObject.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -400f);
		gameObject.transform.localScale = UnityEngine.Vector3.one;
		m_window.gameObject.SetActive(false);
		gameObject.GetComponent<cardStatusView>().Setup(setupInfo, delegate
		{
			StartCoroutine(WaitCloseWindow(middleImgPath, bigImagePath));
			m_window.gameObject.SetActive(true);
		}, cardStatusView.TYPE.GACHA_PREVIEW);
	}

	/// <summary>
	/// Waits half a second before disposing the two images, then re-enables input.
	/// </summary>
	private System.Collections.IEnumerator WaitCloseWindow(string middleImgPath, string bigImagePath)
	{
		yield return new UnityEngine.WaitForSeconds(0.5f);
		EL_Singleton<AwardResourceDataManager>.I.DisposeImageResource(middleImgPath);
		EL_Singleton<AwardResourceDataManager>.I.DisposeImageResource(bigImagePath);
		SetAllButtonEnable();
	}

	/// <summary>
	/// Acts only on id 100. It saves data before closing and pops the state without pushing a new
	/// one, returning to the previous screen.
	/// </summary>
	public override void OnPressedBackButton(int _id)
	{
		if (_id == 100)
		{
			SetAllButtonDisable();
			UpdateSaveData();
			OnClose(delegate
			{
				EL_Singleton<AwardUIManager>.I.UnRegisterController<EvolFestivalDetailWindowController>();
				EL_Singleton<AwardManager>.I.PopState();
				UnityEngine.Object.Destroy(base.gameObject);
			});
		}
	}

	/// <summary>
	/// Steps down by one within 0..max and derives the ratio from the point. For example, point 3
	/// with max 10 gives 0.3.
	/// </summary>
	private void OnPressedMinusButton(int _id)
	{
		if (m_maxPoint < 1)
		{
			return;
		}
		switch (_id)
		{
		case 111:
		{
			m_currentPoint = UnityEngine.Mathf.Clamp(m_currentPoint - 1, 0, m_maxPoint);
			float num = (float)m_currentPoint / (float)m_maxPoint;
			UpdateButtonPosition(num);
			UpdateGauge(num);
			SetTicketText();
			break;
		}
		}
	}

	/// <summary>
	/// Mirrors the minus handler, stepping up by one and never going past m_maxPoint.
	/// </summary>
	private void OnPressedPlusButton(int _id)
	{
		if (m_maxPoint >= 1)
		{
			switch (_id)
			{
			case 110:
			{
				m_currentPoint = UnityEngine.Mathf.Clamp(m_currentPoint + 1, 0, m_maxPoint);
				float num = (float)m_currentPoint / (float)m_maxPoint;
				UpdateButtonPosition(num);
				UpdateGauge(num);
				SetTicketText();
				break;
			}
			}
		}
	}

	/// <summary>
	/// Turns the touch x into a ratio. With a lower limit of -200 and a length of 400, x = 0 gives
	/// 0.5, and with max 10 the point becomes 5. The knob follows the raw ratio, not point/max.
	/// </summary>
	private void OnMoveSlider(UnityEngine.Vector3 currentPos, UnityEngine.Vector3 diffFromStartPos, UnityEngine.Vector3 deltaDiff)
	{
		if (m_maxPoint >= 1)
		{
			float num = UnityEngine.Mathf.Clamp01(UnityEngine.Mathf.Clamp(currentPos.x - m_sliderPosXLowerLimit, 0f, m_sliderGaugeLength) / m_sliderGaugeLength);
			m_currentPoint = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.RoundToInt((float)m_maxPoint * num), 0, m_maxPoint);
			UpdateButtonPosition(num);
			UpdateGauge(num);
			SetTicketText();
		}
	}

	/// <summary>
	/// Uses the same mapping as OnMoveSlider, based on the last touch on the track, so tapping the
	/// track jumps the knob there.
	/// </summary>
	private void OnPressedSliderBack(int _id)
	{
		if (m_maxPoint < 1)
		{
			return;
		}
		switch (_id)
		{
		case 112:
			if (Window is EvolFestivalDetailWindow)
			{
				UnityEngine.Vector3 lastTouchedPos = SliderBackButton.LastTouchedPos;
				float num = UnityEngine.Mathf.Clamp01(UnityEngine.Mathf.Clamp(lastTouchedPos.x - m_sliderPosXLowerLimit, 0f, m_sliderGaugeLength) / m_sliderGaugeLength);
				m_currentPoint = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.RoundToInt((float)m_maxPoint * num), 0, m_maxPoint);
				UpdateButtonPosition(num);
				UpdateGauge(num);
				SetTicketText();
			}
			break;
		}
	}

	/// <summary>
	/// x = lower + ratio * length, clamped to the anchors, with y fixed at 0 and z fixed at -10.
	/// For example, ratio 0.25 on -200..200 gives -100.
	/// </summary>
	private void UpdateButtonPosition(float ratio)
	{
		if (Window is EvolFestivalDetailWindow)
		{
			EvolFestivalDetailWindow evolFestivalDetailWindow = Window as EvolFestivalDetailWindow;
			float num = m_sliderPosXLowerLimit + ratio * m_sliderGaugeLength;
			UnityEngine.Vector3 localPosition = new UnityEngine.Vector3(UnityEngine.Mathf.Clamp(num, m_sliderPosXLowerLimit, m_sliderPosXUpperLimit), 0f, -10f);
			evolFestivalDetailWindow.SliderIconButtonObj.transform.localPosition = localPosition;
		}
	}

	/// <summary>
	/// The x scale is ratio + offset / length. With an offset of 10 and a length of 400, ratio 0.5
	/// gives 0.525 and ratio 0 gives 0.025.
	/// </summary>
	private void UpdateGauge(float ratio)
	{
		if (Window is EvolFestivalDetailWindow)
		{
			EvolFestivalDetailWindow evolFestivalDetailWindow = Window as EvolFestivalDetailWindow;
			float num = ratio + m_sliderGaugeOffset / m_sliderGaugeLength;
			evolFestivalDetailWindow.SliderGaugeObj.transform.localScale = new UnityEngine.Vector3(num, 1f, 1f);
		}
	}
}
