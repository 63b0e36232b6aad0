/*
 * Drives one row of a guild event quest list: it fills labels, banner and status icons from a
 * DungeonData or a QuestData, and lets taps on the row cycle through main info, sub-mission
 * conditions and sub-mission rewards. The QuestData overload starts several image downloads
 * (reward card icons, best-time rank icon, event logo, event button), and their callbacks keep
 * changing the row after Open returns. An iTween chain repeatedly fades the event text and clear
 * count in and out, calling StartAnimText by name when each step completes. Tapping the row either
 * shakes the limit text or passes the row index to the close delegate. For AREA, PORTAL and TOWER
 * dungeons that delegate is replaced with a scene transition. When an owning GuildEventQuest is
 * set, Update polls it and forces the main-info view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildEventQuestList : MonoBehaviour {

	// アイコン画像の定義
	public const string SUBMISSION_ICON_FRAME = "icon_subquest_frame_s";
	public const string SUBMISSION_ICON_CLEAR = "icon_subquest_s";

	/// <summary>
	/// Where the first clear icon sits in the condition view; each further icon is placed
	/// SUBMISSION_ICON_TWEEN_OFFSETY lower, giving y values of 21.59, 1.59 and -18.41.
	/// </summary>
	public readonly Vector3 SUBMISSION_ICON_TWEEN_ROOTPOS 	= new Vector3(-152f, 21.5907f, -11.0f);
	public readonly Vector3 TEXT_DATE_POSITION 				= new Vector3(160.0f, 0.0f, -10.0f);
	/// <summary>
	/// Used instead of TEXT_DATE_POSITION when a banner image replaces the name text, so the date
	/// sits on the banner.
	/// </summary>
	public readonly Vector3 TEXT_DATE_POSITION_ON_BANNER	= new Vector3(140.0f, -25.0f, -10.0f);

	public const float SUBMISSION_ICON_TWEEN_OFFSETY		= 20f;
	
	/// <summary>
	/// SetEventText picks this position and shows the text background when the banner is not the
	/// default texture; otherwise it uses EVENT_OTHER_TEXT_POSITION with no background.
	/// </summary>
	private readonly Vector3 EVENT_UPDATE_TEXT_POSITION 	= new Vector3(150.0f, 27.0f, -10.0f);
	private readonly Vector3 EVENT_OTHER_TEXT_POSITION		= new Vector3(150.0f, 18.0f, -10.0f);

	/// <summary>
	/// Positions for the complete and clear state icons; only the DungeonData Open applies them,
	/// for viewState 3 and 2.
	/// </summary>
	private readonly Vector3 DUNGEON_COMPLETE_ICON_POS		= new Vector3(-167.0f, 28.0f , -10.0f);
	private readonly Vector3 DUNGEON_CLEAR_ICON_POS			= new Vector3(-177.0f, 28.0f , -10.0f);
	
	// イベント系の定数
	private const float EVENT_LOGO_ICON_X_OFFSET 			= 57.0f;
	/// <summary>
	/// SetEventText resets the event text to this size; the logo callback may then shrink it to fit
	/// a width of 170.
	/// </summary>
	private const int	EVENT_TEXT_FONT_SIZE_ORIGIN			= 14;

	private readonly Color TEXT_COLOR_ORENGE				= new Color(1.0f, 0.5f, 0.0f);

//-----------------------------------------------

	[SerializeField]
	SysFontText text_name;
	[SerializeField]
	SysFontText text_subName;
	[SerializeField]
	SysFontText text_date;
	[SerializeField]
	SysFontText text_cost;
	[SerializeField]
	SysFontText text_rank;
	[SerializeField]
	SysFontText m_eventText;
	[SerializeField]
	GameObject	m_eventTextBG;
	/// <summary>
	/// Target colour for the event text's fade-in step; DisableQuestSelect later turns it grey, and
	/// event-button handling turns it orange.
	/// </summary>
	Color m_eventTextColor;

	[SerializeField]
	EX2D_Button	obj_button_bg;
	[SerializeField]
	exSprite obj_limit_bg1;
	[SerializeField]
	exSprite obj_limit_bg2;
	[SerializeField]
	SysFontText text_clearCount;
	[SerializeField]
	SysFontText text_limit;
	[SerializeField]
	GameObject m_Banner;
	/// <summary>
	/// Set only by the DungeonData Open; OnPressedBG hands it to GameManager as the top banner, and
	/// hasBigBanner decides whether the owner's cat and detail text are shown.
	/// </summary>
	[SerializeField]
	Texture2D m_BannerTexture;
	[SerializeField]
	public Texture2D defaultTexture;
	[SerializeField]
	bool hasBigBanner;
	[SerializeField]
	GameObject m_NewState;
	[SerializeField]
	GameObject completeIcon;
	[SerializeField]
	GameObject m_clearIcon;
	[SerializeField]
	exSprite[] subMissionClearIconList = null;
	[SerializeField]
	SysFontText[] subMissionConditionTextList = null;
	[SerializeField]
	GameObject m_submissionRewardRoot;
	[SerializeField]
	GameObject[] m_cardIcon;
	[SerializeField]
	exSprite[] m_commonIcon;
	[SerializeField]
	exSpriteFont[] m_labelNum;
	[SerializeField]
	exSprite[] m_gotIcon;
	[SerializeField]
	GameObject m_bestTime;
	[SerializeField]
	exSpriteFont m_bestTimeText;
	[SerializeField]
	exSpriteFont m_bestTimeTextLabel;
	[SerializeField]
	Renderer	m_bestTimeRankIcon;
	[SerializeField]
	Renderer	m_eventLogoIcon;
	[SerializeField]
	Renderer	m_eventQuestButton;

	/// <summary>
	/// Allocated in the QuestData Open with one slot per m_cardIcon entry; InitializeAsCard fills
	/// each slot with an instantiated prefab the first time it is needed.
	/// </summary>
	CardIconBase[] 			m_charaIcon = null;
	CardIconAppend[] 		m_charaIconAppend = null;
	SubMissionData[]		m_subMissionList = null;

	/// <summary>
	/// Main-view positions of the three clear icons, recorded in Open and in
	/// RequestDisplaySubmissionCondition before the icons move, and restored by
	/// RequestDisplayMainInfo.
	/// </summary>
	private Vector3[] submissionIconPosList = new Vector3[3];

	/// <summary>
	/// Set only by the QuestData Open; for DungeonData rows it stays null, so Update does nothing
	/// and the reward-tap checks in OnPressedBG are skipped.
	/// </summary>
	private GuildEventQuest m_guildEventQuestOwner = null;

	public EX2D_Button BGButton {
		get {
			return obj_button_bg;
		}
	}

	private bool isRunningSubmissionAnimation = false;

	private bool isExistSubmission = false;

	/// <summary>
	/// Step of the fade cycle: 0 fades the event text in, 1 fades it out, 2 fades the clear count
	/// in, 3 fades it out and wraps back to 0.
	/// </summary>
	private int animTextState = 0;
	private int index;

	private int m_eventAreaId;

	private GuildEventQuestList.OnCloseCompleteDelegate onCloseCompleteDelegate;

	private bool m_isExistEventLogoIcon = false;
	private bool m_isExistEventImgButton = false;
	private bool changeTextColor = false;

	/// <summary>
	/// Cleared by DisableQuestSelect; while false, taps only shake the limit text and the fade
	/// animation is not started.
	/// </summary>
	private bool m_ServerAllowedQuest = true;

	private Consts.EVENT_QUEST_TYPE m_eventQuestType = Consts.EVENT_QUEST_TYPE.NORMAL;

	/// <summary>
	/// The view the next background tap will show, not the one on screen; starting at
	/// SUBMISSION_TASK means the first tap opens the condition list.
	/// </summary>
	private Consts.SUBMISSION_MODE displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_TASK;

	public int GetIndex()
	{
		return index;
	}
	/***
	 * クエストが選択待ちのの場合、サブミッション条件クリアアイコンを表示
	 */
	void Update() {

		// Every frame while the owner is in SELECT_HELPER and this row is its current one, the
		// main view is re-applied and the next tap goes back to the condition list.
		GuildEventQuest guildEventQuest = m_guildEventQuestOwner;
		if(guildEventQuest != null) {
			GuildEventQuest.STATE state = guildEventQuest.GetCurrentState();
			if(state == GuildEventQuest.STATE.SELECT_HELPER) {
				if(guildEventQuest.GetCurrentQuestListIndex() == index) {
					RequestDisplayMainInfo();
					displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_TASK;
				}
			}
		}
	}
	
	void OnDestroy()
	{
		// Drops the card textures this row assigned into the sub-mission card data, then releases
		// each best-time record that SetQuestBestTime added.
		if(m_subMissionList != null) {
			foreach(SubMissionData smData in m_subMissionList) {
				if(smData.cardData != null) {
					smData.cardData.smallTexture = null;
				}
			}
		}
		if(m_questBestTimeData != null && m_questBestTimeData.Count > 0) {
			for(int i = 0; i < m_questBestTimeData.Count; i++) {
				m_questBestTimeData[i].Release();
			}
		}
	}

	/// <summary>
	/// Receives the row index (see OnPressedBG).
	/// </summary>
	public delegate void OnCloseCompleteDelegate(int result);

	//表示等初期化処理
	public void Open(int _index, DungeonData _dungeon_data, GuildEventQuestList.OnCloseCompleteDelegate handle)
	{
		// The caller's handle is stored first; for AREA, PORTAL and TOWER event types the switch
		// below overwrites it, so the caller's callback is not used for those rows.
		index = _index;

		//コールバック登録
		onCloseCompleteDelegate = handle;

		text_name.Text = _dungeon_data.title;

		// The raw int is cast to the enum; any value outside the three cases keeps the caller's
		// handle.
		m_eventQuestType = (Consts.EVENT_QUEST_TYPE)_dungeon_data.eventType;

		switch (m_eventQuestType) {
		case Consts.EVENT_QUEST_TYPE.AREA:
			m_eventAreaId = _dungeon_data.eventAreaId;
			onCloseCompleteDelegate = OnPressedQuestListToEventQuestArea;
			break;
		case Consts.EVENT_QUEST_TYPE.PORTAL:
			onCloseCompleteDelegate = OnPressedQuestListToEventPortal;
			break;
		case Consts.EVENT_QUEST_TYPE.TOWER:
			onCloseCompleteDelegate = OnPressedQuestListToTowerDungeon;
			break;
		}

		//期間はタイトルのところに
		text_date.Text = _dungeon_data.limitTimeInfo;
		//クエストの消費MP（省略表現可）
		text_cost.gameObject.SetActive(false);

		//討伐時の敵ランク基準
		text_rank.gameObject.SetActive(false);

		text_clearCount.gameObject.SetActive(false);
		text_limit.gameObject.SetActive(false);
		obj_limit_bg1.gameObject.SetActive(false);
		obj_limit_bg2.gameObject.SetActive(false);

		// The banner must be assigned before SetEventText runs, because SetEventText compares the
		// banner's main texture against defaultTexture to choose the text layout.
		bool hasBanner = false;
		if (_dungeon_data.bannerTexture != null){
			m_Banner.renderer.material.mainTexture = _dungeon_data.bannerTexture;
			hasBanner = true;
		} else {
			m_Banner.renderer.material.mainTexture = defaultTexture;
			hasBanner = false;
		}

		text_name.gameObject.SetActive(!hasBanner);
		if (text_subName != null) {
			text_subName.gameObject.SetActive(!hasBanner);
		}
		text_date.transform.localPosition = hasBanner ? TEXT_DATE_POSITION_ON_BANNER : TEXT_DATE_POSITION;
		// Remembered for the tap: with no big banner the default texture is used, and OnPressedBG
		// then asks the owner for the default top banner image.
		if (_dungeon_data.bigBannerTexture != null) {
			m_BannerTexture = _dungeon_data.bigBannerTexture;
			hasBigBanner = true;
		} else {
			m_BannerTexture = defaultTexture;
			hasBigBanner = false;
		}
		SetEventText(_dungeon_data.headerMessage,new Color (_dungeon_data.headerMessageColor_r,_dungeon_data.headerMessageColor_g,_dungeon_data.headerMessageColor_b));

		// All state icons are hidden first so only one shows: viewState 0 shows New, 2 shows
		// Clear, 3 shows Complete, and any other value shows none.
		InitializeViewStateIcon();

		if (_dungeon_data.viewState == 0) {
			if (m_NewState != null) {
				m_NewState.SetActive(true);
			}
		} 
		else if (_dungeon_data.viewState == 2) {
			if (m_clearIcon != null) {
				m_clearIcon.SetActive(true);
				m_clearIcon.transform.localPosition = DUNGEON_CLEAR_ICON_POS;
				}
		} 
		else if (_dungeon_data.viewState == 3) {
			if (completeIcon != null) {
				completeIcon.SetActive(true);
				completeIcon.transform.localPosition = DUNGEON_COMPLETE_ICON_POS;
				}
		}

		// Dungeon rows have no sub-missions, logo or event button; since the image-loaded flags
		// stay false, these calls hide all of them.
		EnableSubmissionClearIcons(false);
		EnableSubmissionConditionList(false);
		EnableSubmissionReward(false);
		EnableEventLogoIcon(false);
		EnableEventButton(false);
	}
	
	private void InitializeViewStateIcon() {
		
		if (m_NewState != null) {
			m_NewState.SetActive(false);
		}

		if(m_clearIcon != null) {
			m_clearIcon.SetActive(false);
		}

		if(completeIcon != null) {
			completeIcon.SetActive(false);
		}
	}

	public void Open(int _index, QuestData _quest_data, GuildEventQuestList.OnCloseCompleteDelegate handle, GuildEventQuest guildEventQuestOwner)
	{
		// Fills the row from a quest. The limit check, best time, logo and event button steps
		// below may finish later, from download callbacks.
		m_guildEventQuestOwner = guildEventQuestOwner;

		index = _index;

		//コールバック登録
		onCloseCompleteDelegate = handle;

		text_name.Text = _quest_data.title;
		if (text_subName != null) {
			text_subName.Text = _quest_data.secondTitle;
		}

		//期間はタイトルのところに
		text_date.gameObject.SetActive(false);
		//クエストの消費MP（省略表現可）
		if (_quest_data.IsItemConsumingQuest) {
			QuestData.RequiredActionPoint actionPoint = _quest_data.requiredActionPoint;
			// The four parts are joined with no separator, for example head text, unit, amount and
			// point unit.
			text_cost.Text = string.Format("{0}{1}{2}{3}", actionPoint.useStrHead, actionPoint.useStrUnit, actionPoint.usePt, actionPoint.ptUnit);
		} else {
			text_cost.Text = string.Format(GameString.GetString("STAGE_REQUIRE_MP"), _quest_data.requiredAction);
		}

		//討伐時の敵ランク基準
		text_rank.Text = _quest_data.pvnRatingInfo;

		//クリア回数は必ず表示（クエスト詳細でクリア回数が0の場合は「クエストクリア後に表示されます」といった表示）
		if (_quest_data.clearCount != 0) {
			// A non-zero count activates the label's parent; a zero count hides only the label
			// itself and leaves the parent as it was.
			text_clearCount.transform.parent.gameObject.SetActive(true);
			text_clearCount.Text = string.Format(GameString.GetString("QUEST_CLEAR_COUNT"), _quest_data.clearCount);
		} else {
			text_clearCount.gameObject.SetActive(false);
		}
		
		// Kept so the fade chain can fade the event text back in to the quest's colour.
		m_eventTextColor = _quest_data.eventColor;
		//イベント状態コメント
		SetEventText(_quest_data.eventStr,m_eventTextColor);

		//獲得条件（制限クエストで「赤文字で条件を記載」「キャラが特定のアイテムを装備」）
		SetLimitQuest(_quest_data);

		//スコア要素があるクエストならベストスコアを表示する
		SetQuestBestTime(_quest_data);

		//イベントロゴ用のアイコン
		SetEventLogoIcon(_quest_data);

		//イベントボタン用のアイコン
		if(!string.IsNullOrEmpty(_quest_data.eventQuestButtonAll)) {
			// With an event button image key, the clear count is drawn in black on the button
			// artwork.
			text_clearCount.FontColor = Color.black;
		}
		SetEventButtun(_quest_data);

		// アニメーションさせるかどうか
		if (!string.IsNullOrEmpty(_quest_data.eventStr) && _quest_data.clearCount != 0 && m_ServerAllowedQuest) {
			// Texts start fully transparent so the first tween fades them in. This runs only with
			// event text, a non-zero clear count and an allowed quest; SetLimitQuest must run
			// above this check because it may clear m_ServerAllowedQuest.
			text_clearCount.FontColor = Color.clear;
			m_eventText.FontColor = Color.clear;
			text_clearCount.gameObject.renderer.material.color = Color.clear;
			m_eventText.gameObject.renderer.material.color = Color.clear;
			if(!string.IsNullOrEmpty(_quest_data.eventQuestButtonAll)) {
				// イベントボタン用のイベントフォントアニメ処理
				changeTextColor = true;
				text_clearCount.FontColor = Color.clear;
				m_eventTextColor = TEXT_COLOR_ORENGE;
			}

			// イベントフォントのアニメ開始
			StartAnimText();
		}
		InitializeViewStateIcon();

		// Unlike the DungeonData overload, only state 1 shows the New mark here, and m_NewState is
		// used without a null check.
		m_NewState.SetActive(_quest_data.state == 1);

		// Needs at least three clear icons. Each icon's current position is stored as its
		// main-view position; with a logo it is first shifted by 57, so an icon at x -152 moves to
		// -95.
		for(int i=0; i<3; i++) {
			exSprite clearIcon = subMissionClearIconList[i];
			Vector3 localPos = clearIcon.transform.localPosition;

			if(!string.IsNullOrEmpty(_quest_data.eventLogoIcon)) {
				localPos.x += EVENT_LOGO_ICON_X_OFFSET;
				clearIcon.gameObject.transform.localPosition = localPos;
			}

			submissionIconPosList[i] = localPos;
		}

		QuestData questData = _quest_data;
		// Decides the complete icon at the end of Open.
		bool isAllSubmissionCleared = questData.isCompleteSubMission();

		isExistSubmission = questData.isExistSubMission;

		// 初期化
		EnableSubmissionClearIcons(false);
		EnableSubmissionConditionList(false);
		EnableSubmissionReward(false);
		if (questData.isExistSubMission) {
			// サブミッション
			m_subMissionList = questData.subMissionDataList;

			// The reward icon request below is issued before the icon arrays are allocated. When
			// no sub-mission has card data, its callback runs at once inside this call.
			int submissionNum = m_subMissionList.Length;

			// カードリソースのロード
			RequestRewardCardIcon();

			// キャラアイコンのインスタンス
			m_charaIcon = new CardIconBase[m_cardIcon.Length];
			// The condition text and clear icon lists must have at least as many entries as there
			// are sub-missions; a clearFlag above 0 picks the clear sprite, otherwise the empty
			// frame.
			m_charaIconAppend = new CardIconAppend[m_cardIcon.Length];

			//report 条件はここで更新する
			for (int j = 0; j < submissionNum; j++) {
				SubMissionData subMissionData = m_subMissionList[j];

				subMissionConditionTextList[j].Text = Utils.IgnoreNewLineSymbol(subMissionData.conditionText);

				exSprite submissionClearIcon = subMissionClearIconList[j];
				submissionClearIcon.gameObject.SetActive(true);
				if(subMissionData.clearFlag > 0) {
					Utils.ReplaceSpriteByName(submissionClearIcon, SUBMISSION_ICON_CLEAR);
				} else {
					Utils.ReplaceSpriteByName(submissionClearIcon, SUBMISSION_ICON_FRAME);
				}
			}
		} 

		completeIcon.SetActive(isAllSubmissionCleared);
	}

	private void SetSubmissionReward(int index, SubMissionData smData) {
		// submissionReward holds the type in [0] and the amount in [1] for common rewards; for
		// cards, [2] holds the mana-plus value.
		bool isCleared = smData.clearFlag > 0;
		int[] submissionReward = smData.submissionReward;
		Consts.SUBMISSION_REWARD_TYPE type = (Consts.SUBMISSION_REWARD_TYPE)submissionReward[0];
		CardData rewardCard = smData.cardData;

		switch (type) {
			case Consts.SUBMISSION_REWARD_TYPE.NONE:
				// 無い時は表示しない
				break;
			case Consts.SUBMISSION_REWARD_TYPE.CRYSTAL:
				InitializeAsCommon(index, "present_crystal", submissionReward[1]);
				break;
			case Consts.SUBMISSION_REWARD_TYPE.MONEY:
				InitializeAsCommon(index, "present_money", submissionReward[1]);
				break;
			case Consts.SUBMISSION_REWARD_TYPE.MATE:
				InitializeAsCommon(index, "present_mate", submissionReward[1]);
				break;
			case Consts.SUBMISSION_REWARD_TYPE.CARD:
				if (rewardCard.smallTexture != null) {
					InitializeAsCard(index, rewardCard, submissionReward[2], smData.manaPlusLimit);
				} else {
					// A card reward whose small texture has not loaded falls back to a generic
					// card icon with no count.
					InitializeAsCommon(index, "present_card", 0);
				}
				break;
			case Consts.SUBMISSION_REWARD_TYPE.EXP:
				InitializeAsCommon(index, "present_exp", submissionReward[1]);
				break;
			case Consts.SUBMISSION_REWARD_TYPE.BOX:
				InitializeAsCommon(index, "present_box", submissionReward[1]);
				break;
			case Consts.SUBMISSION_REWARD_TYPE.COST:
				InitializeAsCommon(index, "present_cost", submissionReward[1]);
				break;
		}

		// The got-icon beside each reward mirrors the sub-mission's clear state.
		if(isCleared) {
			Utils.ReplaceSpriteByName(m_gotIcon[index], SUBMISSION_ICON_CLEAR);
		} else {
			Utils.ReplaceSpriteByName(m_gotIcon[index], SUBMISSION_ICON_FRAME);
		}
	}

	private void InitializeAsCommon(int index, string name, int amount) {
		// Unity's overloaded == makes a destroyed component compare equal to null, which lets this
		// guard skip work on a row that is already gone.
		if(this == null) {
			return;
		}
		m_cardIcon[index].SetActive(false);

		m_commonIcon[index].gameObject.SetActive(true);
		// The count label is only set and shown when the amount is positive; otherwise it keeps
		// whatever state it already had.
		if(amount > 0) {
			m_labelNum[index].text = amount.ToString();
			m_labelNum[index].gameObject.SetActive(true);
		}
		// The sprite is looked up by name in the icon's current atlas.
		m_commonIcon[index].SetSprite(m_commonIcon[index].atlas, m_commonIcon[index].atlas.GetIndexByName(name));
	}

	private void InitializeAsCard(int index, CardData rewardCard, int manaPlus, int manaPlusLimit) {
		// Shows the card slot instead of the common icon and clears the count label before it is
		// recomputed below.
		m_cardIcon[index].SetActive(true);
		m_commonIcon[index].gameObject.SetActive(false);
		m_labelNum[index].text = string.Empty;
		m_labelNum[index].gameObject.SetActive(false);

		// クリーチャーアイコン
		if (m_charaIcon[index] == null) {
			// The card icon prefab is instantiated once per slot and reused later. Passing false
			// to SetParent keeps local values, so the icon sits at the slot's origin.
			GameObject cardIconResource = (GameObject)Resources.Load("Prefabs/Card/Common/CardIcon");
			m_charaIcon[index] = ((GameObject)Instantiate(cardIconResource)).GetComponent<CardIconBase>();

			Transform transf = m_charaIcon[index].transform;
			transf.SetParent(m_cardIcon[index].transform, false);
			transf.localPosition = Vector3.zero;
			m_charaIcon[index].SetLayer(gameObject.layer);
		}
		var setupInfo = new SetupInfo(rewardCard);
		m_charaIcon[index].SetupCardIconParam(setupInfo, rewardCard.smallTexture);
		
		// クリーチャーアイコンにかぶせるオプション
		if (m_charaIconAppend[index] == null) {
			// The overlay prefab is parented the same way but placed at z -1, so it draws in front
			// of the card icon.
			GameObject cardIconAppendResource = (GameObject)Resources.Load("Prefabs/Card/Common/CardIconAppend");
			m_charaIconAppend[index] = ((GameObject)Instantiate(cardIconAppendResource)).GetComponent<CardIconAppend>();
			
			Transform transf = m_charaIconAppend[index].transform;
			transf.SetParent(m_cardIcon[index].transform, false);
			transf.localPosition = new Vector3(0, 0, -1.0f);
			m_charaIconAppend[index].SetLayer(gameObject.layer);
		}
		var appendInfo = new CardIconAppend.OptionParam();
		appendInfo.isRarityIconEnabled = true;

		// The label shows the sum, for example manaPlus 3 and limit 2 gives "+5" in the limit
		// colour. The colour is only changed when the limit is above 0, never reset.
		int num = manaPlus + manaPlusLimit;
		if (num > 0) {
			m_labelNum[index].text = "+" + num.ToString();
			m_labelNum[index].gameObject.SetActive(true);

			// 限界凸表示では文字色を変更する
			if(manaPlusLimit > 0) {
				m_labelNum[index].topColor = Card.MANA_PLUS_LIMIT_VALE;
				m_labelNum[index].botColor = Card.MANA_PLUS_LIMIT_VALE;
			}
		}

		m_charaIconAppend[index].SetupOption(appendInfo, setupInfo.rarity, setupInfo.elem);
	}

	private bool CheckCanShowSubmissionReward() {
		GameManager gm = GameManager.GetInstance();
		// Takes the quest list for the current difficulty mode; the Dictionary indexer throws
		// KeyNotFoundException if that mode has no entry.
		Dictionary<DifficultyMode, System.Collections.ArrayList> questDataDict = gm.GetQuestDataDictByMode();
		System.Collections.ArrayList questList = questDataDict[gm.GetCurrentDifficultyMode()];
		// Every quest in the list must allow showing rewards for the result to stay true; an empty
		// list gives true.
		bool result = true;
		foreach(QuestData data in questList) {
			result &= data.isCanShowSubmissionReward;
		}
		return result;
	}

	private void RequestRewardCardIcon() {
		// Paths are collected in sub-mission order, skipping entries with no card data, so
		// OnCompleteRewardIcon can map the returned textures back by that order.
		List<string> paths = new List<string>();
		foreach(SubMissionData smData in m_subMissionList) {
			if(smData.cardData != null) {
				paths.Add(Utils.GetCardIconPath(smData.cardData.smallImg));
			}
		}
		if(paths.Count > 0) {
			NetworkRequestManager.GetInstance().requestImagesByPathWithoutDialog(paths, OnCompleteRewardIcon);
		} else {
			OnCompleteRewardIcon(0, null);
		}
	}

	private void OnCompleteRewardIcon(int result, Texture2D[] texList) {
		if(this == null) {
			return;
		}
		if(result < 0) {
			// On a network error, pressing OK in the dialog repeats the whole request.
			DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE.OK, result, (int _result) => {
				RequestRewardCardIcon();
			});
		} else {
			if(texList != null) {
				// The n-th texture goes to the n-th sub-mission that has card data, matching the
				// order the paths were added.
				int texCount = 0;
				foreach(SubMissionData smData in m_subMissionList) {
					if(smData.cardData != null) {
						smData.cardData.smallTexture = texList[texCount];
						texCount++;
					}
				}
			}
			LoadedRewardTextures();
		}
	}

	private void LoadedRewardTextures() {
		// Each reward slot index equals the sub-mission's index, so m_cardIcon, m_commonIcon,
		// m_labelNum and m_gotIcon need at least as many entries as there are sub-missions.
		for(int i = 0; i < m_subMissionList.Length; i++) {
			SubMissionData smData = m_subMissionList[i];
			SetSubmissionReward(i, smData);
		}
	}

	void SetEventText(string text, Color col)
	{
		//空単体では何も処理をしない
		if(string.IsNullOrEmpty(text) == true)
		{
			m_eventText.gameObject.SetActive(false);
			m_eventTextBG.SetActive(false);
			return;
		}
		m_eventText.gameObject.SetActive(true);

		// The QuestData Open never assigns a banner, so for quest rows this compares against
		// whatever texture the banner material already had.
		if (m_Banner.renderer.material.mainTexture == defaultTexture) {
			m_eventText.transform.localPosition = EVENT_OTHER_TEXT_POSITION;
			m_eventTextBG.SetActive(false);
		} else {
			m_eventText.transform.localPosition = EVENT_UPDATE_TEXT_POSITION;
			m_eventTextBG.SetActive(true);
		}
		m_eventText.Text = text;	
		m_eventText.FontColor = col;
		m_eventText.FontSize = EVENT_TEXT_FONT_SIZE_ORIGIN;
	}

	private void SetLimitQuest(QuestData questData) {
		// A disallowed quest greys out the row right away; m_ServerAllowedQuest is only ever set
		// back to true here.
		if (questData.serverAllowedQuest) {
			m_ServerAllowedQuest = true;
		} else {
			DisableQuestSelect();
		}

		// limitStr には「ゲーム内で使うタグ」を配信することができる。
		if (string.IsNullOrEmpty(questData.limitStr)) {
			text_limit.gameObject.SetActive(false);
			obj_limit_bg1.gameObject.SetActive(false);
			obj_limit_bg2.gameObject.SetActive(false);
		} else {
			// Every "@@" in the delivered text becomes a line break.
			text_limit.Text = questData.limitStr.Replace("@@", "\n");//表示の都合上改行してしまうので、配信データ側で 「@@」 は使わないように！
			if(questData.limitColChanged) {
				text_limit.FontColor = questData.limitColor;
			}
			text_limit.gameObject.SetActive(true);

			// One text row shows the small background, two or more show the large one, and 0 rows
			// shows neither.
			if (questData.GetVariableTextRowNum() == 1) {
				obj_limit_bg1.gameObject.SetActive(true);
			} else if (questData.GetVariableTextRowNum() >= 2) {
				obj_limit_bg2.gameObject.SetActive(true);
			}
		}
	}

	public void AppealLimitText() {
		// Shakes the limit text 10 units horizontally for 0.5 seconds; OnPressedBG uses this when
		// the quest is not allowed.
		iTween.ShakePosition(text_limit.gameObject, iTween.Hash("x", 10f, "time", 0.5f));
	}

	private void DisableQuestSelect() {
		m_ServerAllowedQuest = false;

		exSprite questImgObj = obj_button_bg.gameObject.GetComponent<exSprite>();
		if (questImgObj != null) {
			questImgObj.color = new Color (0.42f, 0.42f, 0.42f);
			questImgObj.Commit ();
		}
		Color disableTextColor = new Color (0.5f, 0.5f, 0.5f);
		if (text_name != null) {
			text_name.FontColor = disableTextColor;
		}
		if (text_subName != null) {
			text_subName.FontColor = disableTextColor;
		}
		if (text_clearCount != null) {
			text_clearCount.FontColor = disableTextColor;
		}
		if (text_cost != null) {
			text_cost.FontColor = disableTextColor;
		}
		if (text_rank != null) {
			text_rank.FontColor = disableTextColor;
		}
		if (text_date != null) {
			text_date.FontColor = disableTextColor;
		}
		// Runs after Open has stored the quest's event colour, so grey replaces it; a later
		// event-button image load can still set it to orange.
		m_eventTextColor = disableTextColor;
	}

	private void StartAnimText() {
		Color col = Color.white;
		// The clear count fades in to black when an event button is present, otherwise to white.
		if(changeTextColor) {
			col = Color.black;
		}
		switch(animTextState) {
		case 0:
			SetAnimText(m_eventText.gameObject, m_eventTextColor, 0.9f, iTween.EaseType.easeOutQuad);
			break;
			
		case 1:
			SetAnimText(m_eventText.gameObject, Color.clear, 0.9f, iTween.EaseType.easeInQuad);
			break;
			
		case 2:
			SetAnimText(text_clearCount.gameObject, col, 1.0f, iTween.EaseType.easeOutQuad);
			break;
			
		case 3:
			SetAnimText(text_clearCount.gameObject, Color.clear, 1.0f, iTween.EaseType.easeInQuad);
			// SetAnimText has already raised the state to 4 here, so resetting it to 0 afterwards
			// makes the next completion start the cycle again with the event text.
			animTextState = 0;
			break;
		}
	}
	
	private void SetAnimText(GameObject textObject, Color col, float time, iTween.EaseType easeType) {
		// iTween calls StartAnimText by name on this GameObject when the tween ends, so renaming
		// that method breaks the loop; the state is advanced before that callback arrives.
		iTween.ColorTo(textObject , iTween.Hash(
			         	"color"			, col	, 
			         	"time"			, time	,
			         	"easetype"		, easeType, 
			         	"oncomplete"	, "StartAnimText",
			         	"oncompletetarget", gameObject));
		animTextState++;
	}
	
	//タッチされたら指定された名前のメソッドを呼ぶ
	public void OnPressedBgEx(EX2D_Button button)
	{
		// With sub-missions, taps cycle through conditions, then rewards (only when every quest in
		// the current difficulty allows it, otherwise straight back), then main info. Rows without
		// sub-missions ignore the tap and play no sound.
		if (isExistSubmission) {

			switch (displayingByDirectSelectBg) {
			case Consts.SUBMISSION_MODE.NORMAL: {
				RequestDisplayMainInfo ();
				displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_TASK;
				break;
			}
			case Consts.SUBMISSION_MODE.SUBMISSION_TASK: {
				RequestDisplaySubmissionCondition ();
				if (CheckCanShowSubmissionReward () == true) {
					displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_REWARD;
				} else {
					displayingByDirectSelectBg = Consts.SUBMISSION_MODE.NORMAL;
				}
				break;
			}
			case Consts.SUBMISSION_MODE.SUBMISSION_REWARD: {
				RequestDisplaySumissionReward ();
				displayingByDirectSelectBg = Consts.SUBMISSION_MODE.NORMAL;
				break;
			}
			}
			SoundManager.GetInstance().PlaySE(SoundManager.SE.Decide);
		}
	}

	public void OnPressedBG(EX2D_Button button) 
	{ 
		// サーバー側でイベント開始していないとダメージを受ける。
		if(!m_ServerAllowedQuest) {
			AppealLimitText();
			return;
		}
		// リワードアニメーション時はタップを無効にする
		if(m_guildEventQuestOwner != null) {
			if(m_guildEventQuestOwner.IsRewardTap()) {
				return;
			}
			m_guildEventQuestOwner.RewardTap(false);
		}
		// イベントバナーイメージ
		if(m_BannerTexture != null) {
			GameManager.GetInstance().SetTopBannerTexture(m_BannerTexture);
			if (m_guildEventQuestOwner != null) {
				// The default banner also makes the owner show its default top banner image; the
				// cat and detail text appear only when there is no big banner.
				if (m_BannerTexture == defaultTexture) {
					m_guildEventQuestOwner.SetTopBannerImg(true, false);
				}
				m_guildEventQuestOwner.SetActiveCatAndDetailText(!hasBigBanner);
			}
		}
		
		if(onCloseCompleteDelegate != null) {
			// Passes the row index; for tower rows this index is used as a position in
			// GameManager's dungeon list.
			onCloseCompleteDelegate(index);
		}
	}

	public void SetButtonEnable(bool flag)
	{
		obj_button_bg.ButtonEnable = flag;
	}

	public void RequestDisplayMainInfo() {
		if(isRunningSubmissionAnimation == true) {
			return;
		}

		if(subMissionClearIconList == null) {
			return;
		}

		// Needs at least three clear icons; positions saved in submissionIconPosList are restored
		// before the icons are shown again.
		for(int i = 0; i < 3; i++) {
			subMissionClearIconList[i].gameObject.transform.localPosition = submissionIconPosList[i];
		}

		EnableSubmissionConditionList(false);
		// Clear icons return only for quests with sub-missions; the logo and event button reappear
		// only if their images have loaded.
		EnableSubmissionClearIcons(isExistSubmission);
		EnableMainInfo(true);
		EnableSubmissionReward(false);
		EnableEventLogoIcon(true);
		EnableEventButton(true);
		
		isRunningSubmissionAnimation = false;
	}

	public void RequestDisplaySubmissionCondition() {
		if(isExistSubmission == false) {
			return;
		}

		if(isRunningSubmissionAnimation == true) {
			return;
		}

		if(subMissionClearIconList == null) {
			return;
		}

		 Vector3 position = SUBMISSION_ICON_TWEEN_ROOTPOS;
		 // Before moving, each icon's current position is saved, then the three icons are stacked
		 // downward from the root: x -152 with y 21.59, 1.59 and -18.41.
		 for(int i = 0; i < 3; i++) {
			exSprite clearIcon = subMissionClearIconList[i];
			 submissionIconPosList[i] = clearIcon.transform.localPosition;
			clearIcon.transform.localPosition = position;

			position.y -= SUBMISSION_ICON_TWEEN_OFFSETY;
		 }
		
		EnableMainInfo(false);
		EnableSubmissionClearIcons(true);
		EnableSubmissionConditionList(true);
		EnableSubmissionReward(false);
		EnableEventLogoIcon(false);
		EnableEventButton(false);
		
		isRunningSubmissionAnimation = false;
	}

	public void RequestDisplaySumissionReward() {
		if(isExistSubmission == false) {
			return;
		}

		if(isRunningSubmissionAnimation == true) {
			return;
		}

		if(subMissionClearIconList == null) {
			return;
		}

		// The reward view leaves the event button in its current state.
		EnableMainInfo(false);
		EnableSubmissionClearIcons(false);
		EnableSubmissionConditionList(false);
		EnableSubmissionReward(true);
		EnableEventLogoIcon(false);
		
		isRunningSubmissionAnimation = false;
	}
	/// <summary>
	/// The limit text is not part of the main info, so it stays visible in every view.
	/// </summary>
	private void EnableMainInfo(bool isEnable) {
		Utils.EnableSysFontText(text_name, isEnable, true);
		if (text_subName != null) {
			Utils.EnableSysFontText(text_subName, isEnable, true);
		}
		Utils.EnableSysFontText(text_date, isEnable, true);
		Utils.EnableSysFontText(text_cost, isEnable, true);
		Utils.EnableSysFontText(text_rank, isEnable, true);

		Utils.EnableSysFontText(m_eventText, isEnable, true);
		Utils.EnableSysFontText(text_clearCount, isEnable, true);

	}

	private void EnableSubmissionConditionList(bool isEnable) {
		foreach(SysFontText stext in subMissionConditionTextList) {
			stext.gameObject.SetActive(isEnable);
		}
	}
	
	private void EnableSubmissionReward(bool isEnable) {
		m_submissionRewardRoot.SetActive(isEnable);
	}

	private void EnableSubmissionClearIcons(bool isEnable) {
		// A missing or empty icon list is skipped without error.
		if(subMissionClearIconList == null || subMissionClearIconList.Length <= 0) {
			return;
		}

		foreach(exSprite sprite in subMissionClearIconList) {
			sprite.gameObject.SetActive(isEnable);
		}
	}
	private void EnableEventLogoIcon(bool isEnable) {
		if(m_eventLogoIcon == null) {
			return;
		}
		// The logo can be shown only after its image has loaded; until then it is always hidden.
		if(!m_isExistEventLogoIcon) {
			m_eventLogoIcon.gameObject.SetActive(false);
			return;
		}
		m_eventLogoIcon.gameObject.SetActive(isEnable);
	}
	private void EnableEventButton(bool isEnable) {
		if(m_eventQuestButton == null) {
			return;
		}
		if(!m_isExistEventImgButton) {
			m_eventQuestButton.gameObject.SetActive(false);
			return;
		}

		// Once the button image has loaded, these colour and name changes happen whether the
		// button is being shown or hidden.
		text_name.gameObject.SetActive(false);
		text_cost.FontColor = Color.black;
		text_rank.FontColor = Color.black;
		text_limit.FontColor = Color.black;
		m_eventTextColor = TEXT_COLOR_ORENGE;

		m_eventQuestButton.gameObject.SetActive(isEnable);
	}

	// イベントタウンに遷移する
	private void OnPressedQuestListToEventQuestArea(int result) {
		// Looks up the event area by the id saved in the DungeonData Open; with no match the tap
		// does nothing, not even the sound.
		GameManager gm = GameManager.GetInstance();
		System.Collections.ArrayList areaList = gm.GetEventQuestAreaList();

		AreaData areaData = null;
		for(int i = 0; i < areaList.Count; i++){
			AreaData addata = (AreaData)areaList[i];
			if( addata.id == m_eventAreaId){
				areaData = addata;
				break;
			}
		}
		if(areaData == null){
			return;
		}

		WorldManager wm = WorldManager.GetInstance();
		if (wm != null && wm.SceneObject != null) {
			WorldMenu worldMenu = wm.SceneObject.GetComponent<WorldMenu>();
			if (worldMenu != null) {
				worldMenu.ChangeState(WorldMenu.STATE.EXIT);
			}
		}

		// イベント遷移のエリア難易度切り替えは個別に
		Consts.EVENT_AREA_TYPE eventAreaType = (Consts.EVENT_AREA_TYPE)areaData.eventAreaType;
		// Only the SACRED_WORLD area type switches both the user and current difficulty to the
		// player's saved mode for that area.
		switch(eventAreaType) {
		case Consts.EVENT_AREA_TYPE.SACRED_WORLD :
			DifficultyMode diffi = PlayersStatus.I.GetUserAreaDifficultyMode(eventAreaType);
			GameManager.I.SetUserDifficultyMode(diffi);
			GameManager.I.SetCurrentDifficultyMode(diffi);
			break;
		}

		GameManager.GetInstance().SetCheckTalkSctiptUiType(GameManager.TAKLSCRIPT_UITYPE.CLOSE);

		SoundManager.GetInstance().PlaySE(SoundManager.SE.Decide);
		GameManager.GetInstance().SetNextAreaData(areaData);
		GameManager.GetInstance().ChangeScene( GameManager.SceneState.EVENT_QUEST_AREA );
	}
	private void OnPressedQuestListToEventPortal(int result) {
		// The row index is not used for this transition.
		GameManager.GetInstance().ChangeScene( GameManager.SceneState.EVENT_PORTAL );
	}

	private void OnPressedQuestListToTowerDungeon(int result) {
		List<DungeonData> dungeonData = GameManager.GetInstance().GetDungeonDataList();
		DungeonData data = null;
		// The row index is used directly as a position in the dungeon list; an index outside it
		// makes the List indexer throw ArgumentOutOfRangeException.
		data = dungeonData[result];

		GameManager.GetInstance().SetCurrentTowerDungeonData(data);
		GameManager.GetInstance().ChangeScene( GameManager.SceneState.TOWER_DUNGEON );
	}

	/*************************************************************/
	/* スコア系に関する処理まとめ ここから */
	/*************************************************************/
	private List<QuestBestTimeData> m_questBestTimeData = new List<QuestBestTimeData>();

	// スコアに関するデータからランクイメージをロードしてゲージとアイコンを表示する
	private void SetQuestBestTime(QuestData questData) {
		//ここで「クエストに制限があるならやめる」をする。順番が大事
		if (!string.IsNullOrEmpty(questData.limitStr)) {
			//	制限イベント利用時はスコアには制限文が優先され、スコアリングは表示しない
			return;
		}

		// A limit text wins over the score and leaves m_bestTime as it was; missing data or an
		// empty rank icon name hides the best-time block.
		if(questData.questBestTimeData == null) {
			m_bestTime.SetActive(false);
			return;
		}
		
		QuestBestTimeData bestTimeData = questData.questBestTimeData;
		if(string.IsNullOrEmpty(bestTimeData.rankIconImg)) {
			m_bestTime.SetActive(false);
			return;
		}
		// The record is added before the download so OnDestroy releases it even if the download
		// never finishes.
		m_questBestTimeData.Add (bestTimeData);
		List<string> paths = new List<string>();
		paths.Add(bestTimeData.rankIconImg);
		NetworkRequestManager.GetInstance().requestImagesByPath(paths, (int result, Texture2D[] texList)=>{
			if(result < 0) {
				return;
			}
			if(texList.Length > 0) {
				bestTimeData.RankIconTexture = texList[0];
				m_bestTimeRankIcon.material.mainTexture = bestTimeData.RankIconTexture;
				m_bestTimeRankIcon.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
				m_bestTimeText.text = bestTimeData.scoreString;
				m_bestTimeTextLabel.text = bestTimeData.headerString;
				m_bestTime.SetActive(true);
				// The large limit background is reused behind the best-time display and moved to a
				// fixed spot.
				obj_limit_bg2.gameObject.SetActive(true);
				obj_limit_bg2.transform.localPosition = new Vector3(0.0f, -19.27f, -9f);
			}
		}, 0);
	}

	/*************************************************************/
	/* イベント系に関する処理まとめ ここから */
	/*************************************************************/
	private void SetEventLogoIcon(QuestData questData) {
		// Hidden until the image arrives; an empty logo name leaves it hidden.
		EnableEventLogoIcon(false);
		if(string.IsNullOrEmpty(questData.eventLogoIcon)) {
			return;
		}
		string imgrUrl = PathManager.GetInstance().GetImagePath(questData.eventLogoIcon, PathManager.ImageHeader.GOLD_DUNGEON_LOGO);
		string[] paths = new string[]{
			imgrUrl,
		};
		NetworkRequestManager.GetInstance().requestImagesByPath(paths, (int result, Texture2D[] texList)=>{
			if(result < 0) {
				return;
			}
			if(texList.Length > 0) {
				// The flag is set before EnableEventLogoIcon, since that method only shows the
				// logo when the flag is set.
				m_isExistEventLogoIcon = true;
				EnableEventLogoIcon(true);
				Utils.SetRendererMainTexture(m_eventLogoIcon, texList[0]);

				// イベントアイコンによって表示箇所がずれる可能性があるので、その調整
				AdjustTextNameXPosByEventLogoIcon();
				// After shifting the name texts to make room for the logo, the event text's font
				// size is changed so it fits a width of 170.
				Utils.AdjustWidthSysFontTextByChangeFontSize(m_eventText, m_eventText.Text, 170);
			}
		}, 0);
	}

	private void SetEventButtun(QuestData questData) {
		// Hidden until the image arrives; once loaded, EnableEventButton also hides the name and
		// switches the cost, rank and limit text to black.
		EnableEventButton(false);
		if(string.IsNullOrEmpty(questData.eventQuestButtonAll)) {
			return;
		}
		string imgrUrl = PathManager.GetInstance().GetImagePath(questData.eventQuestButtonAll, PathManager.ImageHeader.EVENT_LIST);
		string[] paths = new string[]{
			imgrUrl,
		};
		NetworkRequestManager.GetInstance().requestImagesByPath(paths, (int result, Texture2D[] texList)=>{
			if(result < 0) {
				return;
			}
			if(texList.Length > 0) {
				m_isExistEventImgButton = true;
				EnableEventButton(true);
				Utils.SetRendererMainTexture(m_eventQuestButton, texList[0]);
				// Both the stored fade target and the current colour become orange, so the fade
				// chain keeps using orange.
				m_eventTextColor = TEXT_COLOR_ORENGE;
				m_eventText.FontColor = TEXT_COLOR_ORENGE;
				m_eventText.UpdateText();
			}
		}, 0);
	}
	
	private void AdjustTextNameXPosByEventLogoIcon() {
		//クエスト情報
		Vector3 nameTextLocalPosition = text_name.gameObject.transform.localPosition;
		// Adds the offset to the current x, so the texts move 57 further each time this runs.
		nameTextLocalPosition.x += EVENT_LOGO_ICON_X_OFFSET;
		text_name.gameObject.transform.localPosition = nameTextLocalPosition;
		if (text_subName != null) {
			Vector3 subNameTextLocalPosition = text_subName.gameObject.transform.localPosition;
			subNameTextLocalPosition.x += EVENT_LOGO_ICON_X_OFFSET;
			text_subName.gameObject.transform.localPosition = subNameTextLocalPosition;
		}
	}
}
