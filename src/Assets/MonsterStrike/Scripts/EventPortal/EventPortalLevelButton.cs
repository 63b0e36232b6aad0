/*
 * Drives one level button in the event portal list. SetData fills the name, cost, rank, clear
 * count, event label and new badge from a QuestDataForEventDungeon and records where the three
 * sub-mission icons sit. When the quest has sub-missions, it also fills their condition texts and
 * clear icons and requests the reward card textures; that request's callback then fills the reward
 * slots, so they may appear later. Taps cycle the button between three panels through
 * displayingByDirectSelectBg: main info, sub-mission conditions, then rewards when allowed.
 * Outside deck choosing, OnClick instead hands the quest and its index to the delegate passed in.
 * OnDestroy frees the downloaded card textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventPortalLevelButton : MonoBehaviour
{
	public const string SUBMISSION_ICON_FRAME = "icon_subquest_frame_s";
	public const string SUBMISSION_ICON_CLEAR = "icon_subquest_s";
	public const float SUBMISSION_ICON_TWEEN_OFFSETY = 20f;
	/// <summary>
	/// Top position of the stacked sub-mission icons in the condition view. Each following icon
	/// sits 20 units lower on y.
	/// </summary>
	public Vector3 SUBMISSION_ICON_TWEEN_ROOTPOS = new Vector3(-152f, 21.5907f, -11f);
	[SerializeField]
	private SysFontText text_name;
	[SerializeField]
	private SysFontText text_cost;
	[SerializeField]
	private SysFontText text_rank;
	[SerializeField]
	private GameObject m_eventTextBG;
	[SerializeField]
	private SysFontText m_eventText;
	private Color m_eventTextColor;
	[SerializeField]
	private SysFontText text_clearCount;
	[SerializeField]
	private GameObject m_NewState;
	[SerializeField]
	private GameObject completeIcon;
	[SerializeField]
	private exSprite[] subMissionClearIconList;
	[SerializeField]
	private SysFontText[] subMissionConditionTextList;
	[SerializeField]
	private GameObject m_submissionRewardRoot;
	[SerializeField]
	private GameObject[] m_cardIcon;
	[SerializeField]
	private exSprite[] m_commonIcon;
	[SerializeField]
	private exSpriteFont[] m_labelNum;
	[SerializeField]
	private exSprite[] m_gotIcon;
	/// <summary>
	/// Holds each sub-mission icon's local position for the main-info layout, so
	/// RequestDisplayMainInfo can put the icons back after the condition view has stacked them.
	/// </summary>
	private Vector3[] submissionIconPosList = new Vector3[3];
	/// <summary>
	/// Card icon and overlay per reward slot. They are created on first use in InitializeAsCard and
	/// reused after that.
	/// </summary>
	private CardIconBase[] m_charaIcon;
	private CardIconAppend[] m_charaIconAppend;
	private SubMissionData[] m_subMissionList;
	private bool isExistSubmission;
	/// <summary>
	/// Holds the panel the next tap will show, not the one on screen. SetData shows main info and
	/// stores SUBMISSION_TASK, so the first tap opens the conditions.
	/// </summary>
	private Consts.SUBMISSION_MODE displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_TASK;
	private QuestDataForEventDungeon m_questData;
	private int m_questIndex;
	private EventPortalLevelButton.OnCloseCompleteDelegate m_onCloseCompleteDelegate;
	public delegate void OnCloseCompleteDelegate(QuestDataForEventDungeon questData, int index);
	public void SetData(QuestDataForEventDungeon _quest_data, EventPortalLevelButton.OnCloseCompleteDelegate handle, int index)
	{
		this.m_questIndex = index;
		this.m_onCloseCompleteDelegate = handle;
		this.m_questData = _quest_data;
		// Each space in the title becomes a line break. For example, "Fire Cave" shows as two
		// lines.
		this.text_name.Text = _quest_data.title.Replace(" ", "\n");
		this.text_cost.Text = string.Format(GameString.GetString("STAGE_REQUIRE_MP"), _quest_data.requiredAction);
		this.text_rank.Text = _quest_data.pvnRatingInfo;
		// A clear count of zero hides the label. Any other value shows it through the localized
		// format.
		if (_quest_data.clearCount != 0)
		{
			this.text_clearCount.transform.parent.gameObject.SetActive(true);
			this.text_clearCount.Text = string.Format(GameString.GetString("QUEST_CLEAR_COUNT"), _quest_data.clearCount);
		}
		else
		{
			this.text_clearCount.gameObject.SetActive(false);
		}
		// The event label is set only when the quest has event text. Otherwise its background is
		// left as it is.
		if (!string.IsNullOrEmpty(_quest_data.eventStr))
		{
			this.m_eventTextBG.SetActive(true);
			this.m_eventTextColor = _quest_data.eventColor;
			this.SetEventText(_quest_data.eventStr, this.m_eventTextColor);
		}
		this.m_NewState.SetActive(_quest_data.state == 1);
		// Records the first three clear icons' layout positions. The list must hold at least three
		// icons.
		for (int i = 0; i < 3; i++)
		{
			exSprite exSprite = this.subMissionClearIconList[i];
			this.submissionIconPosList[i] = exSprite.transform.localPosition;
		}
		QuestData questData = _quest_data;
		bool flag = questData.isCompleteSubMission();
		this.isExistSubmission = questData.isExistSubMission;
		// Every sub-mission part starts hidden, so a quest without sub-missions keeps only the
		// main info.
		this.EnableSubmissionClearIcons(false);
		this.EnableSubmissionConditionList(false);
		this.EnableSubmissionReward(false);
		if (questData.isExistSubMission)
		{
			this.m_subMissionList = questData.subMissionDataList;
			int num = this.m_subMissionList.Length;
			this.RequestRewardCardIcon();
			this.m_charaIcon = new CardIconBase[this.m_cardIcon.Length];
			this.m_charaIconAppend = new CardIconAppend[this.m_cardIcon.Length];
			// The condition text list and the clear icon list must each be at least as long as the
			// sub-mission list. A clearFlag above zero shows the cleared icon; zero or less shows
			// the empty frame.
			for (int j = 0; j < num; j++)
			{
				SubMissionData subMissionData = this.m_subMissionList[j];
				this.subMissionConditionTextList[j].Text = Utils.IgnoreNewLineSymbol(subMissionData.conditionText);
				exSprite exSprite = this.subMissionClearIconList[j];
				exSprite.gameObject.SetActive(true);
				Utils.ReplaceSpriteByName(exSprite, (subMissionData.clearFlag <= 0) ? "icon_subquest_frame_s" : "icon_subquest_s", false, true);
			}
			this.RequestDisplayMainInfo();
			this.displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_TASK;
		}
		this.completeIcon.SetActive(flag);
	}
	/// <summary>
	/// submissionReward[0] is the reward type and [1] is the amount for plain rewards. For card
	/// rewards, [2] is the mana-plus value passed to InitializeAsCard.
	/// </summary>
	private void SetSubmissionReward(int index, SubMissionData smData)
	{
		int[] submissionReward = smData.submissionReward;
		CardData cardData = smData.cardData;
		int num = submissionReward[0];
		switch ((Consts.SUBMISSION_REWARD_TYPE)num)
		{
		case Consts.SUBMISSION_REWARD_TYPE.NONE:
			break;
		case Consts.SUBMISSION_REWARD_TYPE.CRYSTAL:
			this.InitializeAsCommon(index, "present_crystal", submissionReward[1]);
			break;
		case Consts.SUBMISSION_REWARD_TYPE.MONEY:
			this.InitializeAsCommon(index, "present_money", submissionReward[1]);
			break;
		case Consts.SUBMISSION_REWARD_TYPE.MATE:
			this.InitializeAsCommon(index, "present_mate", submissionReward[1]);
			break;
		// A card reward whose texture has not arrived falls back to the generic card sprite with
		// amount 0, so no number label is shown.
		case Consts.SUBMISSION_REWARD_TYPE.CARD:
			if (cardData.smallTexture != null)
			{
				this.InitializeAsCard(index, cardData, submissionReward[2], smData.manaPlusLimit);
			}
			else
			{
				this.InitializeAsCommon(index, "present_card", 0);
			}
			break;
		case Consts.SUBMISSION_REWARD_TYPE.EXP:
			this.InitializeAsCommon(index, "present_exp", submissionReward[1]);
			break;
		case Consts.SUBMISSION_REWARD_TYPE.BOX:
			this.InitializeAsCommon(index, "present_box", submissionReward[1]);
			break;
		case Consts.SUBMISSION_REWARD_TYPE.COST:
			this.InitializeAsCommon(index, "present_cost", submissionReward[1]);
			break;
		}
		// The got mark on the reward slot follows the same clearFlag rule as the clear icons in
		// SetData.
		Utils.ReplaceSpriteByName(this.m_gotIcon[index], (smData.clearFlag <= 0) ? "icon_subquest_frame_s" : "icon_subquest_s", false, true);
	}
	private void InitializeAsCommon(int index, string name, int amount)
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null. This
		// guards callbacks that arrive after the button is gone.
		if (this == null)
		{
			return;
		}
		this.m_cardIcon[index].SetActive(false);
		this.m_commonIcon[index].gameObject.SetActive(true);
		// The amount label is written and shown only when the amount is positive. Otherwise its
		// current state stays unchanged.
		if (amount > 0)
		{
			this.m_labelNum[index].text = amount.ToString();
			this.m_labelNum[index].gameObject.SetActive(true);
		}
		// Looks up the sprite by name in the icon's current atlas.
		this.m_commonIcon[index].SetSprite(this.m_commonIcon[index].atlas, this.m_commonIcon[index].atlas.GetIndexByName(name), false);
	}
	private void InitializeAsCard(int index, CardData rewardCard, int manaPlus, int manaPlusLimit)
	{
		this.m_cardIcon[index].SetActive(true);
		this.m_commonIcon[index].gameObject.SetActive(false);
		this.m_labelNum[index].text = string.Empty;
		this.m_labelNum[index].gameObject.SetActive(false);
		// Loads the card icon prefab once per slot, parents it to the slot without keeping world
		// position, and matches the button's layer so the same camera draws it.
		if (this.m_charaIcon[index] == null)
		{
			this.m_charaIcon[index] = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
			Transform transform = this.m_charaIcon[index].transform;
			transform.SetParent(this.m_cardIcon[index].transform, false);
			transform.localPosition = Vector3.zero;
			this.m_charaIcon[index].SetLayer(base.gameObject.layer);
		}
		SetupInfo info = new SetupInfo(rewardCard);
		this.m_charaIcon[index].SetupCardIconParam(info, rewardCard.smallTexture, null);
		if (this.m_charaIconAppend[index] == null)
		{
			this.m_charaIconAppend[index] = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
			Transform transform2 = this.m_charaIconAppend[index].transform;
			transform2.SetParent(this.m_cardIcon[index].transform, false);
			// A z of -1 places the overlay in front of the card icon it decorates.
			transform2.localPosition = new Vector3(0f, 0f, -1f);
			this.m_charaIconAppend[index].SetLayer(base.gameObject.layer);
		}
		CardIconAppend.OptionParam optionParam = new CardIconAppend.OptionParam();
		optionParam.isRarityIconEnabled = true;
		// Mana plus and its limit add up into one label. For example, 3 and 2 show "+5"; because
		// the limit part is above zero, the label takes the limit colour.
		int num = manaPlus + manaPlusLimit;
		if (num > 0)
		{
			this.m_labelNum[index].text = "+" + num.ToString();
			this.m_labelNum[index].gameObject.SetActive(true);
			if (manaPlusLimit > 0)
			{
				this.m_labelNum[index].topColor = Card.MANA_PLUS_LIMIT_VALE;
				this.m_labelNum[index].botColor = Card.MANA_PLUS_LIMIT_VALE;
			}
		}
		this.m_charaIconAppend[index].SetupOption(optionParam, info.rarity, info.elem);
	}
	private bool CheckCanShowSubmissionReward()
	{
		// ANDs the flag over every quest in the current difficulty mode. A single quest that
		// disallows it hides the reward panel for all buttons. An empty list yields true.
		GameManager instance = EL_Singleton<GameManager>.GetInstance();
		Dictionary<DifficultyMode, ArrayList> questDataDictByMode = instance.GetQuestDataDictByMode();
		ArrayList arrayList = questDataDictByMode[instance.GetCurrentDifficultyMode()];
		bool result = true;
		foreach (QuestData questData in arrayList)
		{
			result &= questData.isCanShowSubmissionReward;
		}
		return result;
	}
	private void RequestRewardCardIcon()
	{
		// Collects icon paths only for sub-missions that carry card data, in list order.
		// OnCompleteRewardIcon depends on that order.
		List<string> list = new List<string>();
		SubMissionData[] array = this.m_subMissionList;
		for (int i = 0; i < array.Length; i++)
		{
			SubMissionData subMissionData = array[i];
			if (subMissionData.cardData != null)
			{
				list.Add(Utils.GetCardIconPath(subMissionData.cardData.smallImg));
			}
		}
		if (list.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestImagesByPathWithoutDialog(list, new NetworkRequestManager.RecievedAllTextures(this.OnCompleteRewardIcon), 0);
		}
		else
		{
			// With no cards to fetch, the callback runs at once with success and no textures, so
			// reward slots are still filled.
			this.OnCompleteRewardIcon(0, null);
		}
	}
	private void OnCompleteRewardIcon(int result, Texture2D[] texList)
	{
		if (this == null)
		{
			return;
		}
		if (result < 0)
		{
			// A negative result means the download failed. The error dialog's OK handler retries
			// the whole request, which may show the dialog again.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_OK, result, delegate(int _result)
			{
				this.RequestRewardCardIcon();
			}, 0);
		}
		else
		{
			if (texList != null)
			{
				// num counts only sub-missions with card data, the same filter used to build the
				// path list. The nth texture therefore goes to the nth card-bearing sub-mission.
				int num = 0;
				SubMissionData[] array = this.m_subMissionList;
				for (int i = 0; i < array.Length; i++)
				{
					SubMissionData subMissionData = array[i];
					if (subMissionData.cardData != null)
					{
						subMissionData.cardData.smallTexture = texList[num];
						num++;
					}
				}
			}
			this.LoadedRewardTextures();
		}
	}
	private void LoadedRewardTextures()
	{
		// Reward slot i matches sub-mission i, so the reward arrays need as many slots as there
		// are sub-missions.
		for (int i = 0; i < this.m_subMissionList.Length; i++)
		{
			SubMissionData smData = this.m_subMissionList[i];
			this.SetSubmissionReward(i, smData);
		}
	}
	private void SetEventText(string text, Color col)
	{
		// Empty text hides the event label rather than showing a blank one.
		if (string.IsNullOrEmpty(text))
		{
			this.m_eventText.gameObject.SetActive(false);
			return;
		}
		this.m_eventText.gameObject.SetActive(true);
		this.m_eventText.Text = text;
		this.m_eventText.FontColor = col;
	}
	public void OnPressedBgEx(EX2D_Button button)
	{
		// Buttons without sub-missions ignore background taps and play no sound.
		if (this.isExistSubmission)
		{
			Consts.SUBMISSION_MODE submission_MODE = this.displayingByDirectSelectBg;
			// Cycle: SUBMISSION_TASK shows conditions, then goes to SUBMISSION_REWARD if rewards
			// are allowed or NORMAL if not. SUBMISSION_REWARD shows rewards, then goes to NORMAL.
			// NORMAL shows main info, then goes back to SUBMISSION_TASK.
			if (submission_MODE != Consts.SUBMISSION_MODE.NORMAL)
			{
				if (submission_MODE != Consts.SUBMISSION_MODE.SUBMISSION_TASK)
				{
					if (submission_MODE == Consts.SUBMISSION_MODE.SUBMISSION_REWARD)
					{
						this.RequestDisplaySumissionReward();
						this.displayingByDirectSelectBg = Consts.SUBMISSION_MODE.NORMAL;
					}
				}
				else
				{
					this.RequestDisplaySubmissionCondition();
					if (this.CheckCanShowSubmissionReward())
					{
						this.displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_REWARD;
					}
					else
					{
						this.displayingByDirectSelectBg = Consts.SUBMISSION_MODE.NORMAL;
					}
				}
			}
			else
			{
				this.RequestDisplayMainInfo();
				this.displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_TASK;
			}
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		}
	}
	public void RequestDisplayMainInfo()
	{
		if (this.subMissionClearIconList == null)
		{
			return;
		}
		// Puts the icons back at the positions saved in SetData or by the last condition view.
		for (int i = 0; i < 3; i++)
		{
			this.subMissionClearIconList[i].gameObject.transform.localPosition = this.submissionIconPosList[i];
		}
		this.EnableSubmissionConditionList(false);
		this.EnableSubmissionClearIcons(this.isExistSubmission);
		this.EnableMainInfo(true);
		this.EnableSubmissionReward(false);
	}
	public void RequestDisplaySubmissionCondition()
	{
		if (!this.isExistSubmission)
		{
			return;
		}
		if (this.subMissionClearIconList == null)
		{
			return;
		}
		// Copies the root position so that lowering y inside the loop leaves the field unchanged.
		// For example, icon y values are 21.5907, 1.5907 and -18.4093.
		Vector3 submission_ICON_TWEEN_ROOTPOS = this.SUBMISSION_ICON_TWEEN_ROOTPOS;
		for (int i = 0; i < 3; i++)
		{
			exSprite exSprite = this.subMissionClearIconList[i];
			// Saves each icon's layout position before moving it, so main info can restore it.
			this.submissionIconPosList[i] = exSprite.transform.localPosition;
			exSprite.transform.localPosition = submission_ICON_TWEEN_ROOTPOS;
			submission_ICON_TWEEN_ROOTPOS.y -= 20f;
		}
		this.EnableMainInfo(false);
		this.EnableSubmissionClearIcons(true);
		this.EnableSubmissionConditionList(true);
		this.EnableSubmissionReward(false);
	}
	public void RequestDisplaySumissionReward()
	{
		if (!this.isExistSubmission)
		{
			return;
		}
		if (this.subMissionClearIconList == null)
		{
			return;
		}
		this.EnableMainInfo(false);
		this.EnableSubmissionClearIcons(false);
		this.EnableSubmissionConditionList(false);
		this.EnableSubmissionReward(true);
	}
	private void EnableMainInfo(bool isEnable)
	{
		// The last argument is passed as true to each of the four main-info texts.
		Utils.EnableSysFontText(this.text_name, isEnable, true);
		Utils.EnableSysFontText(this.text_cost, isEnable, true);
		Utils.EnableSysFontText(this.text_rank, isEnable, true);
		Utils.EnableSysFontText(this.text_clearCount, isEnable, true);
	}
	private void EnableSubmissionConditionList(bool isEnable)
	{
		SysFontText[] array = this.subMissionConditionTextList;
		for (int i = 0; i < array.Length; i++)
		{
			SysFontText sysFontText = array[i];
			sysFontText.gameObject.SetActive(isEnable);
		}
	}
	private void EnableSubmissionReward(bool isEnable)
	{
		this.m_submissionRewardRoot.SetActive(isEnable);
	}
	private void EnableSubmissionClearIcons(bool isEnable)
	{
		// A missing or empty icon list is skipped rather than looped.
		if (this.subMissionClearIconList == null || this.subMissionClearIconList.Length <= 0)
		{
			return;
		}
		exSprite[] array = this.subMissionClearIconList;
		for (int i = 0; i < array.Length; i++)
		{
			exSprite exSprite = array[i];
			exSprite.gameObject.SetActive(isEnable);
		}
	}
	private void OnDestroy()
	{
		// Frees the downloaded card textures and clears the references, so the card data keeps no
		// texture that has already been destroyed.
		if (this.m_subMissionList != null)
		{
			SubMissionData[] array = this.m_subMissionList;
			for (int i = 0; i < array.Length; i++)
			{
				SubMissionData subMissionData = array[i];
				if (subMissionData.cardData != null)
				{
					Utils.DestroyTexture(subMissionData.cardData.smallTexture);
					subMissionData.cardData.smallTexture = null;
				}
			}
		}
	}
	private void OnClick(EX2D_Button button)
	{
		EventPortalManager instance = EL_Singleton<EventPortalManager>.GetInstance();
		// During deck choice a click cycles the same panels as OnPressedBgEx. It tests the quest's
		// sub-mission flag rather than isExistSubmission, though SetData sets both from the same
		// quest.
		if (instance.GetScene() == EventPortalManager.SCENE.CHOOSE_DECK)
		{
			if (this.m_questData.isExistSubMission)
			{
				Consts.SUBMISSION_MODE submission_MODE = this.displayingByDirectSelectBg;
				if (submission_MODE != Consts.SUBMISSION_MODE.NORMAL)
				{
					if (submission_MODE != Consts.SUBMISSION_MODE.SUBMISSION_TASK)
					{
						if (submission_MODE == Consts.SUBMISSION_MODE.SUBMISSION_REWARD)
						{
							this.RequestDisplaySumissionReward();
							this.displayingByDirectSelectBg = Consts.SUBMISSION_MODE.NORMAL;
						}
					}
					else
					{
						this.RequestDisplaySubmissionCondition();
						if (this.CheckCanShowSubmissionReward())
						{
							this.displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_REWARD;
						}
						else
						{
							this.displayingByDirectSelectBg = Consts.SUBMISSION_MODE.NORMAL;
						}
					}
				}
				else
				{
					this.RequestDisplayMainInfo();
					this.displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_TASK;
				}
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
			}
		}
		else if (this.m_onCloseCompleteDelegate != null)
		{
			this.m_onCloseCompleteDelegate(this.m_questData, this.m_questIndex);
		}
	}
}
