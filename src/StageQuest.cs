/*
 * Drives one quest row on the stage select screen. SetQuestInfo fills the title, level and cost
 * texts, shows icons by progress state and the limit text, and for quests with submissions loads
 * the reward card textures and then builds the reward icons. In the DIALOG state, taps on the row
 * cycle through three views: main info, submission conditions, and rewards when every quest of the
 * current difficulty allows them. In other states a tap selects the quest. Update keeps the button
 * enabled in step with the StageManager state. The loops that handle the clear icons are fixed at
 * three, so those arrays need at least three entries.
 */
using UnityEngine;
using System.Collections;

public class StageQuest : MonoBehaviour
{

	public const string SUBMISSION_ICON_FRAME = "icon_subquest_frame_s";
	public const string SUBMISSION_ICON_CLEAR = "icon_subquest_s";
	public const float SUBMISSION_ICON_TWEEN_OFFSETY = 20f;
	/// <summary>
	/// Being a public field, Unity serializes it and the inspector can override it; the first
	/// condition-view icon is placed here and each following icon 20 units lower in y.
	/// </summary>
	public Vector3 SUBMISSION_ICON_TWEEN_ROOTPOS = new Vector3(-152f, 21.5907f, -11f);

	/* Stage Quest select UIに必要なデータは以下に全て用意 */
	public GameObject newIcon;
	public GameObject clearIcon;
	public GameObject completeIcon;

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
	/// Both arrays are sized to m_cardIcon and filled lazily per slot by InitializeAsCard, which is
	/// the only place that reads them.
	/// </summary>
	private CardIconBase[] m_charaIcon;
	private CardIconAppend[] m_charaIconAppend;

	/* Stage Quest select UIに必要なデータは以下に全て用意 */
	private SubMissionData[] m_subMissionList;
	public exSprite[]      subMissionClearIconList;
	public EX2D_Button 		buttonBG = null;
	public SysFontText[]   subMissionConditionTextList;
	private bool			isRunningSubmissionAnimation = false;

	public SysFontText	titleText = null;
	public SysFontText	lvText = null;
	public SysFontText	costText = null;

	[SerializeField]
	public SysFontText	text_limit = null;		// 制限表示

	[SerializeField]
	private SysFontText	m_eventText = null;		// 各イベントのテキスト表示

	[SerializeField]
	private exSprite	obj_limit_bg1 = null;		// 制限背景1
	[SerializeField]
	private exSprite	obj_limit_bg2 = null;		// 制限背景2

	private int index;
	private QuestData quest_data;

	//メイン情報、達成条件と報酬を回転botton先の表示に関する変数
	
	private Consts.SUBMISSION_MODE 			displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_TASK;
	/// <summary>
	/// Positions of the three clear icons in the main view, saved so RequestDisplayMainInfo can put
	/// them back after the condition view moves them.
	/// </summary>
	private Vector3[]						submissionIconPosList = new Vector3[3];

	public bool IsOpenDisabledQuizEasyModeDialog()
	{
		if(this.quest_data == null)
		{
			return false;
		}
		// True only when this quest does not allow easy quiz mode while the player's easy quiz
		// setting is on.
		return !(this.quest_data.isEnabledQuizEasyMode) && EL_Singleton<PlayersStatus>.I.GetConfigStatus_EasyQuiz() == (int)Consts.QUIZ_EASY_MODE_CONFIG.ON;
	}

	private void Update()
	{
		StageManager instance = EL_Singleton<StageManager>.GetInstance();

		// サブミッションがある場合条件と報酬
		if (instance != null && this.quest_data != null && this.quest_data.isExistSubMission) {

			// Only the row whose index matches the current quest reacts to the manager state.
			if(this.index == instance.GetCurrentQuestIndex())
			{
				StageManager.STATE state = instance.GetState();
				switch (state) {
				case StageManager.STATE.DIALOG: this.buttonBG.ButtonEnable = true;  break;
				case StageManager.STATE.CONFIRM: this.buttonBG.ButtonEnable = false; break;
				// Resets to the main view and the next-tap mode every frame while in this state.
				case StageManager.STATE.HELPER_SELECT:
					RequestDisplayMainInfo();
					this.displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_TASK;
					break;
				}
			}
		}
	}

	private void OnDestroy()
	{

		// m_subMissionList is the same array as quest_data.subMissionDataList, so this clears the
		// textures that OnCompleteRewardIcon put onto that shared card data.
		if(m_subMissionList!=null)
		{
			// switch any card's smallTexture to null when destroying scene
			foreach(SubMissionData subMission in m_subMissionList)
			{
				if(subMission.cardData!=null)
				{
					subMission.cardData.smallTexture = null;
				}
			}
		}
		
	}

	public void SetQuestInfo(int _index , StageData _stage_data , QuestData _quest_data)
	{
		quest_data = _quest_data;
		this.index = _index; 

		// LOCKED only deactivates the row; the rest of this method still fills its texts and
		// icons.
		switch ((Consts.PROGRESS)quest_data.state) {
		case Consts.PROGRESS.LOCKED:
			//非公開状態
			this.gameObject.SetActive (false);
			break;
		case Consts.PROGRESS.NEW:
			this.newIcon.SetActive (true);
			// The NEW sprite is bound to the UI camera and committed so it renders on the UI
			// layer.
			newIcon.GetComponent<exSprite> ().renderCamera = EL_Singleton<GameManager>.GetInstance ().UICamera;
			newIcon.GetComponent<exSprite> ().Commit ();
			this.clearIcon.SetActive (false);
			break;
		default:
			//未クリア
			newIcon.SetActive (false);
			this.clearIcon.SetActive (false);
			break;
		case Consts.PROGRESS.JUST_CLEARD:
		case Consts.PROGRESS.CLEARD:
			//クリア済み
			this.newIcon.SetActive (false);
			this.clearIcon.SetActive (true);
			break;
		}

		titleText.Text = quest_data.title;
		lvText.Text = quest_data.pvnRatingInfo;
		costText.Text = string.Format(GameString.GetString("STAGE_REQUIRE_MP") , quest_data.requiredAction);

		// イベント用のテキストを設定する
		this.SetEventText( quest_data.eventStr , quest_data.eventColor );
	#region 条件、報酬回転botton先の表示初期化
		// Captures the clear icons' starting positions for later restoring; this needs
		// subMissionClearIconList to hold at least three icons.
		for (int i = 0; i < 3; i++)
		{

			exSprite submissionIconSprite = subMissionClearIconList[i];
			submissionIconPosList[i] = submissionIconSprite.transform.localPosition;
		}
		bool is_complete_submission = quest_data.isCompleteSubMission();

		 // Every submission view starts hidden; the loop below then shows a clear icon only for
		 // each submission that exists.
		 EnableSubmissionClearIcons(false);
		 EnableSubmissionConditionList(false);
		 EnableSubmissionReward(false);

	#endregion
	
		// 制限表示
		this.text_limit.gameObject.SetActive( false );

		if ( quest_data.isExistSubMission )
		{

			m_subMissionList = quest_data.subMissionDataList;

			int quest_num = this.m_subMissionList.Length;
		#region 条件、報酬回転build
			// Reward icons are built in the texture load callback, not here.
			RequestRewardCardIcon();

			m_charaIcon = new CardIconBase[m_cardIcon.Length];
			m_charaIconAppend = new CardIconAppend[m_cardIcon.Length];

			// The condition text and clear icon arrays must be at least as long as the submission
			// list.
			for (int i = 0; i < quest_num; i++)
			{
				SubMissionData smData = m_subMissionList [i];
				this.subMissionConditionTextList[i].Text = Utils.IgnoreNewLineSymbol(smData.conditionText);

				exSprite clearIconSprite = this.subMissionClearIconList[i];
				clearIconSprite.gameObject.SetActive(true);
				// A clearFlag of zero or less shows the empty frame; a positive value shows the
				// cleared mark.
				Utils.ReplaceSpriteByName(clearIconSprite, smData.clearFlag <= 0 ? SUBMISSION_ICON_FRAME : SUBMISSION_ICON_CLEAR, false);
			}
		
		#endregion

			// 全クリの場合はクリア画像が指定のものに変わる
			if(is_complete_submission)
			{
				// When all submissions are complete, the normal clear icon gives way to
				// completeIcon, which is switched on just below.
				this.clearIcon.SetActive(false);
			}
		}

		this.completeIcon.SetActive( is_complete_submission );

		this.SetLimitQuest( _quest_data );
	}

	/// <summary>
	/// クエストのイベント告知のテキストをセットする
	/// </summary>
	private void SetEventText( string text , Color col )
	{
		// A null or empty string hides the event text instead of showing a blank label.
		if( string.IsNullOrEmpty( text ) )
		{
			this.m_eventText.gameObject.SetActive(false);
			return;
		}

		this.m_eventText.gameObject.SetActive(true);
		this.m_eventText.Text = text;
		this.m_eventText.FontColor = col;
		
	}

	//新規実装、ストーリー表示
	public void OnQuestPressed(EX2D_Button button)
    {
        // In DIALOG state, a tap only cycles the views, and only for quests with submissions; in
        // any other state it selects the quest.
        StageManager stage_manager_instance = EL_Singleton<StageManager>.GetInstance();
        if (null != stage_manager_instance && StageManager.STATE.DIALOG == stage_manager_instance.GetState())
        {
			if (this.quest_data.isExistSubMission)
			{

				switch (displayingByDirectSelectBg)
				{
				case Consts.SUBMISSION_MODE.NORMAL:
					RequestDisplayMainInfo();
					displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_TASK;
					break;

				case Consts.SUBMISSION_MODE.SUBMISSION_TASK:
					RequestDisplaySubmissionCondition();
					// If any quest of the current difficulty does not allow rewards, the next tap
					// returns to the main view, so the cycle has only two steps.
					if (CheckCanShowSubmissionReward())
					{
						displayingByDirectSelectBg = Consts.SUBMISSION_MODE.SUBMISSION_REWARD;
					}
					else
					{
						displayingByDirectSelectBg = Consts.SUBMISSION_MODE.NORMAL;
					}
					break;

				case Consts.SUBMISSION_MODE.SUBMISSION_REWARD:
					RequestDisplaySumissionReward();
					displayingByDirectSelectBg = Consts.SUBMISSION_MODE.NORMAL;
					break;
				}
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
			}
		}
        else
        {
            if (false == EL_Singleton<StageManager>.GetInstance().IsEnable())
            {
                return;
            }

            // A quest whose state is 0 cannot be selected.
            if (quest_data.state == 0)
            {
                return;
            }

            EL_Singleton<GameManager>.GetInstance().setNowQuestIndex(index);
            EL_Singleton<StageManager>.GetInstance().QuestSelected(index);
        }
    }

	#region 条件、報酬回転build

	/// <summary>
	/// Restores the icon positions saved in SetQuestInfo or RequestDisplaySubmissionCondition; the
	/// clear icons stay hidden when the quest has no submissions.
	/// </summary>
	public void RequestDisplayMainInfo()
	{
		if (this.isRunningSubmissionAnimation)
		{
			return;
		}
			
		if (subMissionClearIconList == null)
		{

			return;
		}

		for (int i = 0; i < 3; i++)
		{
			subMissionClearIconList[i].gameObject.transform.localPosition = submissionIconPosList[i];
		}

		EnableMainInfo(true);
		EnableSubmissionConditionList(false);
		EnableSubmissionClearIcons(this.quest_data.isExistSubMission);
		EnableSubmissionReward(false);

		this.isRunningSubmissionAnimation = false;
	}

	public void RequestDisplaySubmissionCondition()
	{
		if (this.isRunningSubmissionAnimation)
		{
			return;
		}

		if (this.subMissionClearIconList == null)
		{
			return;
		}

		// Current positions are saved first, then the icons are stacked from the root: at the
		// default root, y becomes 21.5907, 1.5907 and -18.4093.
		Vector3 tweenPos = SUBMISSION_ICON_TWEEN_ROOTPOS;

		for (int i = 0; i < 3; i++)
		{
			var submissionIconSprite = this.subMissionClearIconList[i];
			submissionIconPosList[i] = submissionIconSprite.transform.localPosition;
			submissionIconSprite.transform.localPosition = tweenPos;

			tweenPos.y -= SUBMISSION_ICON_TWEEN_OFFSETY;
		}

		EnableMainInfo(false);
		EnableSubmissionClearIcons(true);

		EnableSubmissionConditionList(true);
		EnableSubmissionReward(false);

		this.isRunningSubmissionAnimation = false;
	}

	/// <summary>
	/// The reward view hides both the clear icons and the condition texts, and shows only the
	/// reward root.
	/// </summary>
	public void RequestDisplaySumissionReward()
	{
		if (isRunningSubmissionAnimation)
		{
			return;
		}
			if (subMissionClearIconList == null)
		{
			return;
		}

		EnableMainInfo(false);
		EnableSubmissionClearIcons(false);

		EnableSubmissionConditionList(false);
		EnableSubmissionReward(true);

		this.isRunningSubmissionAnimation = false;
	}

	//メイン情報描画
	private void EnableMainInfo(bool isEnable)
	{
		Utils.EnableSysFontText(this.m_eventText, isEnable);
		Utils.EnableSysFontText(titleText, isEnable);
		Utils.EnableSysFontText(lvText, isEnable);
		Utils.EnableSysFontText(costText, isEnable);

	}

	//サブミッション条件描画
	private void EnableSubmissionConditionList(bool isEnable)
	{

		foreach (SysFontText submissionCondition in subMissionConditionTextList)
		{
			submissionCondition.gameObject.SetActive(isEnable);
		}
	}

	//サブミッション報酬描画
	private void EnableSubmissionReward(bool isEnable)
	{
		m_submissionRewardRoot.SetActive(isEnable);
	}

	//サブミッションクリアアイコン
	private void EnableSubmissionClearIcons(bool isEnable)
	{
		if (subMissionClearIconList == null || subMissionClearIconList.Length <= 0)
		{
			return;
		}

		foreach (exSprite clearIcon in subMissionClearIconList)
		{
			clearIcon.gameObject.SetActive(isEnable);
		}
	}
	#endregion
	//ステージセレクトでのクエスト制限の処理
	private void SetLimitQuest( QuestData questData )
	{
		// アイテム使用
		if( questData.serverAllowedQuest == false )
		{
			DisableQuestSelect();
		}

		// 制限表示
		if( string.IsNullOrEmpty( questData.limitStr ) )
		{
			this.text_limit.gameObject.SetActive( false );
			this.obj_limit_bg1.gameObject.SetActive(false);
			this.obj_limit_bg2.gameObject.SetActive(false);
		}
		else
		{
			// @@ の区切りは改行コードに変えて表示
			this.text_limit.Text = questData.limitStr.Replace("@@", "\n");
			if( questData.limitColChanged )
			{
				this.text_limit.FontColor = questData.limitColor;
			}
			this.text_limit.gameObject.SetActive( true );

			// 表示数によってフレームを変える
			int line_num = questData.GetVariableTextRowNum();
			if( line_num == 1 )
			{
				this.obj_limit_bg1.gameObject.SetActive(true);
			}
			// 2行以上
			else if( line_num >=2 )
			{
				this.obj_limit_bg2.gameObject.SetActive(true);
			}
		}
	}
	public void AppealLimitText()
	{
		// Shakes the limit text 10 units along x for half a second.
		iTween.ShakePosition( this.text_limit.gameObject , iTween.Hash( "x" , 10f , "time" , 0.5f ) );
	}


	/// <summary>
	/// The button sprite is tinted to 0.42 grey and committed so the tint takes effect; each text
	/// that exists turns 0.5 grey.
	/// </summary>
	private void DisableQuestSelect()
	{
		exSprite sprite = this.buttonBG.gameObject.GetComponent<exSprite>();
		if( sprite != null )
		{
			sprite.color = new Color( 0.42f , 0.42f , 0.42f );
			sprite.Commit();
		}
		Color font_color = new Color( 0.5f , 0.5f , 0.5f );
		if( this.titleText != null  ) this.titleText.FontColor = font_color;
		if( this.lvText != null     ) this.lvText.FontColor = font_color;
		if( this.costText != null   ) this.costText.FontColor = font_color;
		if( this.m_eventText != null ) this.m_eventText.FontColor = font_color;
	}
	
	//サブミッション達成報酬
	private void SetSubmissionReward(int index, SubMissionData smData)
	{
		int[] rewardArray = smData.submissionReward;
		CardData rewardCard = smData.cardData;

		switch ((Consts.SUBMISSION_REWARD_TYPE)rewardArray[0])
		{
		case Consts.SUBMISSION_REWARD_TYPE.NONE:
			break;
		case Consts.SUBMISSION_REWARD_TYPE.CRYSTAL:
			InitializeAsCommon(index, "present_crystal", rewardArray[1]);
			break;
		
		case Consts.SUBMISSION_REWARD_TYPE.MONEY:
			InitializeAsCommon(index, "present_money", rewardArray[1]);
			break;

		case Consts.SUBMISSION_REWARD_TYPE.MATE:
			InitializeAsCommon(index,"present_mate",rewardArray[1]);
			break;

		case Consts.SUBMISSION_REWARD_TYPE.CARD:
			if (rewardCard.smallTexture != null)
			{
				InitializeAsCard(index, rewardCard, rewardArray[2], smData.manaPlusLimit);
			}
			else
			{
				InitializeAsCommon(index, "present_card", 0);
			}
			break;
		case Consts.SUBMISSION_REWARD_TYPE.EXP:
			InitializeAsCommon(index, "present_exp", rewardArray[1]);
			break;

		case Consts.SUBMISSION_REWARD_TYPE.BOX:
			InitializeAsCommon(index, "present_box", rewardArray[1]);
			break;

		case Consts.SUBMISSION_REWARD_TYPE.COST:
			InitializeAsCommon(index, "present_cost", rewardArray[1]);
			break;
		}
		
		// Each reward slot also gets its own frame or cleared mark, chosen by the same clearFlag
		// rule as the condition view.
		Utils.ReplaceSpriteByName(m_gotIcon[index], smData.clearFlag <=0 ? SUBMISSION_ICON_FRAME : SUBMISSION_ICON_CLEAR, false);
	}

	/// <summary>
	/// Shows an atlas sprite in place of the card icon; the label is shown in every case, but its
	/// text is written only when amount is above 0, so an amount of 0 keeps whatever text it had.
	/// </summary>
	private void InitializeAsCommon(int index, string name, int amount)
	{
		m_cardIcon[index].SetActive(false);

		m_commonIcon[index].gameObject.SetActive(true);
		if (amount > 0)
		{
			m_labelNum[index].text = amount.ToString();
			m_labelNum[index].gameObject.SetActive(true);
		}
		
		m_labelNum[index].gameObject.SetActive(true);
		m_commonIcon[index].SetSprite(m_commonIcon[index].atlas, m_commonIcon[index].atlas.GetIndexByName(name));
	}

	/// <summary>
	/// Creates the card icon prefab and its overlay prefab for a slot on first use and reuses them
	/// afterwards; the overlay sits at z -1 so it draws in front of the icon.
	/// </summary>
	private void InitializeAsCard(int index, CardData rewardCard, int manaPlus, int manaPlusLimit)
	{
		m_cardIcon[index].SetActive(true);
		m_commonIcon[index].gameObject.SetActive(false);

		m_labelNum[index].text = string.Empty;
		m_labelNum[index].gameObject.SetActive(false);

		if (this.m_charaIcon[index] == null)
		{
			this.m_charaIcon[index] = ((GameObject)Instantiate(Resources.Load ("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
			Transform prefabTransform = this.m_charaIcon[index].transform;
			prefabTransform.SetParent(this.m_cardIcon[index].transform, false);
			prefabTransform.localPosition = Vector3.zero;

			this.m_charaIcon[index].SetLayer(gameObject.layer);
		}
		SetupInfo info = new SetupInfo(rewardCard);
		this.m_charaIcon[index].SetupCardIconParam(info, rewardCard.smallTexture);

		if (this.m_charaIconAppend[index] == null)
		{
			this.m_charaIconAppend[index] = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
			Transform prefabTransform = this.m_charaIconAppend[index].transform;
			prefabTransform.SetParent(this.m_cardIcon[index].transform, false);
			prefabTransform.localPosition = new Vector3(0, 0, -1);

			this.m_charaIconAppend[index].SetLayer(gameObject.layer);
		}

		CardIconAppend.OptionParam appendOptionParam = new CardIconAppend.OptionParam();
		appendOptionParam.isRarityIconEnabled = true;
		// For example, a bonus of 3 and a limit of 2 show "+5" in the limit colour; when both are
		// 0 the label stays empty and hidden.
		int manaPlusValue = manaPlus + manaPlusLimit;
		if (manaPlusValue > 0)
		{
			m_labelNum[index].text = "+" + manaPlusValue.ToString();
			m_labelNum[index].gameObject.SetActive(true);
			if (manaPlusLimit > 0)
			{
				this.m_labelNum[index].topColor = Card.MANA_PLUS_LIMIT_VALE;
				this.m_labelNum[index].botColor = Card.MANA_PLUS_LIMIT_VALE;
			}
		}
		this.m_charaIconAppend[index].SetupOption(appendOptionParam, info.rarity, info.elem);
	}

	/// <summary>
	/// ANDs the flag across every quest of the current difficulty, so one false hides rewards and
	/// an empty list gives true; a mode missing from the dictionary makes the indexer throw.
	/// </summary>
	private bool CheckCanShowSubmissionReward()
	{
		GameManager gm = EL_Singleton<GameManager>.GetInstance();
		System.Collections.Generic.Dictionary<DifficultyMode, System.Collections.ArrayList> 
			difficultyDict = gm.GetQuestDataDictByMode();
		System.Collections.ArrayList modeDataList = difficultyDict[gm.GetCurrentDifficultyMode()];
		bool canShowReward = true;

		foreach (QuestData q in modeDataList)
		{
			canShowReward &= q.isCanShowSubmissionReward;
		}
		
		return canShowReward;
	}

	/// <summary>
	/// Paths are collected in submission order, skipping entries without card data;
	/// OnCompleteRewardIcon relies on that same order to hand the textures back. With no cards it
	/// calls the callback directly with result 0 and no textures.
	/// </summary>
	private void RequestRewardCardIcon()
	{
		System.Collections.Generic.List<string> fileNameList = new System.Collections.Generic.List<string>();
		foreach (var smData in this.m_subMissionList)
		{
			if (smData.cardData != null)
			{
				fileNameList.Add(Utils.GetCardIconPath(smData.cardData.smallImg));
			}
		}

		if (fileNameList.Count > 0)
		{
			NetworkRequestManager.GetInstance().requestImagesByPathWithoutDialog(fileNameList, new NetworkRequestManager.RecievedAllTextures(this.OnCompleteRewardIcon));
		}
		else
		{
			OnCompleteRewardIcon(0, null);
		}
	}

	private void OnCompleteRewardIcon(int result, Texture2D[] texList)
	{
		if (result < 0)
		{
			// A negative result opens a retry dialog, and retrying repeats the whole texture
			// request.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
				DialogManager.DIALOG_TYPE.RETRY, result, (_result) => {
					RequestRewardCardIcon();
				});
			return;
		}

		if (texList != null)
		{
			// i advances only on card-bearing entries so it matches the request order; for
			// example, submissions with a card, none, and a card receive textures 0 and 1 at
			// entries 0 and 2.
			int i = 0;
			foreach (var smData in this.m_subMissionList)
			{
				if (smData.cardData != null)
				{
					smData.cardData.smallTexture = texList[i];
					++i;
				}
			}
		}

		LoadedRewardTextures();
	}

	/// <summary>
	/// Builds one reward slot per submission, using the slot number as the index into the reward UI
	/// arrays.
	/// </summary>
	private void LoadedRewardTextures()
	{
		for (int i = 0; i < this.m_subMissionList.Length; ++i)
		{
			var smData = this.m_subMissionList [i];
			SetSubmissionReward(i, smData);
		}
	}

}
