/*
 * Drives the guild menu screen. PreLoad is a coroutine that downloads the optional guild
 * background and guild master images. Initialize then applies those textures, picks a tutorial
 * branch and chooses between the normal and event layouts. After that, Update runs a state machine
 * keyed on `state`. It reveals the character, message and buttons, plays any pending event ending
 * talk, drains a present queue and checks the card limit, then settles in MAIN. Every button
 * handler does nothing unless `state` is MAIN, so PreLoad must finish before Initialize, or the
 * default master image and message are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildMenu : MonoBehaviour
{
	[SerializeField]
	private GameObject m_normalObjRoot;
	[SerializeField]
	private GameObject m_eventObjRoot;
	[SerializeField]
	private GameObject obj_bg;
	[SerializeField]
	private GameObject obj_chara;
	[SerializeField]
	private GameObject obj_message;
	[SerializeField]
	private SysFontText text_message;
	[SerializeField]
	private GameObject obj_button;
	[SerializeField]
	private EX2D_Button button_tournament;
	[SerializeField]
	private EX2D_Button m_history;
	/// <summary>
	/// Tutorial pointer prefab parented under obj_button; any previous instance is destroyed before
	/// a new one is made.
	/// </summary>
	private GameObject finger;
	[SerializeField]
	private GameObject m_eventRankObj;
	[SerializeField]
	private GameObject m_rankUnit;
	[SerializeField]
	private GameObject m_rankDisable;
	[SerializeField]
	private GameObject m_banner;
	[SerializeField]
	private GameObject m_evChara;
	[SerializeField]
	private EX2D_Button m_buttonRanking;
	[SerializeField]
	private EX2D_Button m_buttonRules;
	[SerializeField]
	private exSpriteFont m_dailyScore;
	[SerializeField]
	private SysFontText m_message;
	[SerializeField]
	private exSpriteFont m_totalScore;
	[SerializeField]
	private GameObject m_nextRewardBG;
	[SerializeField]
	private GameObject m_nextRewardBGText;
	[SerializeField]
	private exSprite m_nextRewardObj;
	[SerializeField]
	private exSpriteFont m_nextRewardText;
	[SerializeField]
	private exSpriteFont m_nextRewardScore;
	[SerializeField]
	private GameObject m_rewardCompleteBG;
	[SerializeField]
	private GameObject m_pvnOlympicShopObject;
	/// <summary>
	/// Current step of the Update state machine, set only through ChangeState; handlers act only in
	/// MAIN.
	/// </summary>
	private GuildMenu.STATE state;
	private bool m_isEvent;
	/// <summary>
	/// Component added to this object on the INIT step and destroyed once its IsEnd reports true.
	/// </summary>
	private GuildPvNPresentQueue m_presentQue;
	/// <summary>
	/// Pending ending talk; it is cleared after playing so the next INIT step goes on to the
	/// present queue instead of replaying it.
	/// </summary>
	private PvnEventEndingTalk m_endingTalk;
	/// <summary>
	/// Filled by PreLoad's download callback; left null when the name is empty or no texture comes
	/// back for its index.
	/// </summary>
	private Texture2D m_guildBgTexture;
	private Texture2D m_guildMasterTexture;

	public GuildMenu()
	{
	}

	/// <summary>
	/// Only non-empty image names are requested, and each one records its position in pathList so
	/// the callback can map textures back. Example: empty background and set master give
	/// masterIndex 0, bgIndex -1, so only textures[0] is used. With both empty, no request is made
	/// and the coroutine ends at once. Otherwise it yields one frame at a time until the callback
	/// sets isComplete.
	/// </summary>
	public IEnumerator PreLoad()
	{
		this.ChangeState(GuildMenu.STATE.PRELOAD);
		List<string> pathList = new List<string>();
		GuildMasterData guildMasterData = EL_Singleton<GameManager>.GetInstance().GetGuildMasterData();
		int index = 0;
		int bgIndex = -1;
		if (!string.IsNullOrEmpty(guildMasterData.guildBgImg))
		{
			pathList.Add(Utils.GetNpcPath(guildMasterData.guildBgImg));
			bgIndex = index;
			index++;
		}
		int guildMasterIndex = -1;
		if (!string.IsNullOrEmpty(guildMasterData.guildMasterImg))
		{
			pathList.Add(Utils.GetNpcPath(guildMasterData.guildMasterImg));
			guildMasterIndex = index;
			index++;
		}
		if (0 < pathList.Count)
		{
			bool isComplete = false;
			NetworkRequestManager.GetInstance().requestImagesByPath(pathList, delegate(int ret, Texture2D[] textures)
			{
				// The range checks keep a short or empty texture array from throwing; the matching
				// field then stays null.
				if (0 <= bgIndex && bgIndex < textures.Length)
				{
					this.m_guildBgTexture = textures[bgIndex];
				}
				if (0 <= guildMasterIndex && guildMasterIndex < textures.Length)
				{
					this.m_guildMasterTexture = textures[guildMasterIndex];
				}
				isComplete = true;
			}, 0, false);
			while (!isComplete)
			{
				yield return null;
			}
		}
		yield break;
	}

	public void Initialize()
	{
		this.ChangeState(GuildMenu.STATE.INIT);
		// The background is replaced only when a texture was loaded and the renderer chain exists;
		// otherwise the scene's own material is kept.
		if (this.m_guildBgTexture != null && this.obj_bg != null && this.obj_bg.renderer != null && this.obj_bg.renderer.material != null)
		{
			this.obj_bg.renderer.material.mainTexture = this.m_guildBgTexture;
		}
		// Whether the master texture loaded also decides the text: the server's master message, or
		// the default string with the built-in NPC texture.
		if (this.m_guildMasterTexture != null)
		{
			this.obj_chara.renderer.material.mainTexture = this.m_guildMasterTexture;
			this.text_message.Text = EL_Singleton<GameManager>.GetInstance().GetGuildMasterData().guildMasterMsg;
		}
		else
		{
			this.obj_chara.renderer.material.mainTexture = (Texture2D)Resources.Load("Textures/NPC/npc_guild001");
			this.text_message.Text = GameString.GetString("DEFAULT_GUILD_MASTER_MESSAGE");
		}
		// Read after the choice above, so the event layout shows the same character image as the
		// normal one.
		Texture charaTexture = this.obj_chara.renderer.material.mainTexture;
		this.m_endingTalk = EL_Singleton<GameManager>.GetInstance().GetPvnEndingTalkData();
		// Hidden here; the INIT step in Update shows them again. Tutorial states delay that until
		// the talk finishes.
		this.obj_chara.SetActive(false);
		this.obj_message.SetActive(false);
		this.obj_button.SetActive(false);
		Consts.TUTORIAL_ID tutorialId = EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId();
		// Tutorial ids below 28 get an OK dialog that returns to the WORLD scene when closed.
		// INVALID_TUTORIAL_STEP has no Update case, so the menu stays idle.
		if ((int)tutorialId < 28)
		{
			this.ChangeState(GuildMenu.STATE.INVALID_TUTORIAL_STEP);
			UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("TOURNAMENT_OMIT"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
			{
				EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
			});
		}
		else if (tutorialId == Consts.TUTORIAL_ID.TOURNAMENT)
		{
			// Update waits for the master fade, then plays the "tournament" talk.
			this.ChangeState(GuildMenu.STATE.TUTORIAL_TOURNAMENT);
		}
		else if (tutorialId == Consts.TUTORIAL_ID.TOURNAMENT_CLEAR)
		{
			// The clear talk runs only when GuildRank is above 1. Otherwise the finger is placed
			// and state stays INIT, as it does for every other tutorial id.
			if (EL_Singleton<PlayersStatus>.GetInstance().GuildRank > 1)
			{
				this.ChangeState(GuildMenu.STATE.TUTORIAL_TOURNAMENT_CLEAR);
			}
			else
			{
				UnityEngine.Object.Destroy(this.finger);
				this.finger = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
				this.finger.transform.parent = this.obj_button.transform;
				this.finger.transform.localPosition = new Vector3(0f, 0f, -100f);
			}
		}
		// The event layout is used only when event data exists and the player was not redirected
		// above.
		this.m_isEvent = (EL_Singleton<GameManager>.GetInstance().GetPvnEvData() != null && this.state != GuildMenu.STATE.INVALID_TUTORIAL_STEP);
		if (this.m_isEvent)
		{
			PvnEvData pvnEvData = EL_Singleton<GameManager>.GetInstance().GetPvnEvData();
			int pt = pvnEvData.pt;
			int num = pvnEvData.rank;
			string msg = pvnEvData.msg2;
			this.m_normalObjRoot.SetActive(false);
			this.m_eventObjRoot.SetActive(true);
			exSprite component = this.m_rankDisable.GetComponent<exSprite>();
			// With the event enabled, a positive rank shows the rank unit, and zero or less shows
			// the disabled sprite. With it disabled, a different sprite is shown and the rank
			// passed on is forced to 0.
			if (pvnEvData.isEnable)
			{
				this.m_rankUnit.SetActive(0 < num);
				this.m_rankDisable.SetActive(num <= 0);
				if (num <= 0)
				{
					component.SetSprite(component.atlas, component.atlas.GetIndexByName("moji_michousen"), false);
				}
			}
			else
			{
				this.m_rankUnit.SetActive(false);
				this.m_rankDisable.SetActive(true);
				component.SetSprite(component.atlas, component.atlas.GetIndexByName("moji_shuukei"), false);
				num = 0;
			}
			this.m_banner.renderer.material.mainTexture = EL_Singleton<GameManager>.GetInstance().GetPvnEvBanner();
			this.m_evChara.renderer.material.mainTexture = charaTexture;
			this.m_dailyScore.text = pt.ToString();
			// Rank is drawn right-aligned at scale 1 from the possibly zeroed num.
			this.m_eventRankObj.GetComponent<GuildEventRankCtrl>().initialize(num, GuildEventRankCtrl.Align.ALIGN_RIGHT, 1f, -1, false);
			this.m_message.Text = msg;
			if (pvnEvData.totalData != null)
			{
				this.m_totalScore.text = pvnEvData.totalData.totalScore.ToString();
				this.m_nextRewardText.text = pvnEvData.totalData.rewardText;
				this.m_nextRewardScore.text = pvnEvData.totalData.nextPoint.ToString();
				string rewardIconSpriteName = Utils.GetRewardIconSpriteName(pvnEvData.totalData.rewardType);
				// An empty icon name means there is no next reward. The next-reward parts are
				// hidden and the complete banner bobs 6 local units up and back every 0.4 s in a
				// ping-pong loop.
				if (!string.IsNullOrEmpty(rewardIconSpriteName))
				{
					this.m_nextRewardObj.SetSprite(this.m_nextRewardObj.atlas, this.m_nextRewardObj.atlas.GetIndexByName(rewardIconSpriteName), false);
					this.m_rewardCompleteBG.SetActive(false);
				}
				else
				{
					this.m_nextRewardBGText.SetActive(false);
					this.m_nextRewardObj.gameObject.SetActive(false);
					this.m_nextRewardText.gameObject.SetActive(false);
					this.m_nextRewardScore.gameObject.SetActive(false);
					this.m_rewardCompleteBG.SetActive(true);
					iTween.MoveBy(this.m_rewardCompleteBG, iTween.Hash(new object[]
					{
						"y",
						6f,
						"time",
						0.4f,
						"isLocal",
						true,
						"easeType",
						iTween.EaseType.easeOutQuad,
						"loopType",
						iTween.LoopType.pingPong
					}));
				}
			}
			// The ranking and rules buttons are enabled only in the event layout.
			this.m_buttonRanking.ButtonEnable = true;
			this.m_buttonRules.ButtonEnable = true;
		}
		else
		{
			this.m_normalObjRoot.SetActive(true);
			this.m_eventObjRoot.SetActive(false);
			this.m_buttonRanking.ButtonEnable = false;
			this.m_buttonRules.ButtonEnable = false;
		}
		this.SetActivePvnOlympicShopButtonObject(EL_Singleton<GameManager>.GetInstance().IsOpenedPvnOlympicShop());
	}

	/// <summary>
	/// Card-limit dialog callback; only result 0 moves on to MAIN.
	/// </summary>
	private void OnCardLimitConfirmComplete(int result)
	{
		if (result == 0)
		{
			this.ChangeState(GuildMenu.STATE.MAIN);
		}
	}

	/// <summary>
	/// Records TOURNAMENT_CLEAR progress step 0. In its callback it adds the finger and sets INIT
	/// so Update resumes the normal flow. Each of the three objects is then shrunk to
	/// Vector3.forward, so x and y are 0, and scaled back to its saved size over 0.25 s.
	/// </summary>
	private void TournamentTalkComp()
	{
		EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.TOURNAMENT_CLEAR, 0, delegate()
		{
			UnityEngine.Object.Destroy(this.finger);
			this.finger = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
			this.finger.transform.parent = this.obj_button.transform;
			this.finger.transform.localPosition = new Vector3(0f, 0f, -100f);
			this.ChangeState(GuildMenu.STATE.INIT);
			this.obj_chara.SetActive(true);
			// The original scale is saved before zeroing so the tween has a target.
			Vector3 localScale = this.obj_chara.transform.localScale;
			this.obj_chara.transform.localScale = Vector3.forward;
			iTween.ScaleTo(this.obj_chara, iTween.Hash(new object[]
			{
				"x",
				localScale.x,
				"y",
				localScale.y,
				"islocal",
				true,
				"time",
				0.25f
			}));
			this.obj_message.SetActive(true);
			localScale = this.obj_message.transform.localScale;
			this.obj_message.transform.localScale = Vector3.forward;
			iTween.ScaleTo(this.obj_message, iTween.Hash(new object[]
			{
				"x",
				localScale.x,
				"y",
				localScale.y,
				"islocal",
				true,
				"time",
				0.25f
			}));
			this.obj_button.SetActive(true);
			localScale = this.obj_button.transform.localScale;
			this.obj_button.transform.localScale = Vector3.forward;
			iTween.ScaleTo(this.obj_button, iTween.Hash(new object[]
			{
				"x",
				localScale.x,
				"y",
				localScale.y,
				"islocal",
				true,
				"time",
				0.25f
			}));
		}, true);
	}

	/// <summary>
	/// Per-frame state machine. States without a case here (PVN_ENDING_TALK, MAIN, REQ,
	/// TUTORIAL_EXEC, INVALID_TUTORIAL_STEP, PRELOAD) just wait for a callback or user input.
	/// </summary>
	private void Update()
	{
		switch (this.state)
		{
		case GuildMenu.STATE.INIT:
			this.obj_chara.SetActive(true);
			this.obj_message.SetActive(true);
			this.obj_button.SetActive(true);
			// The ending talk goes first; StartPvnEndingTalk sets INIT again when done, and this
			// branch then takes the present-queue path.
			if (this.m_endingTalk != null)
			{
				this.ChangeState(GuildMenu.STATE.PVN_ENDING_TALK);
				base.StartCoroutine(this.StartPvnEndingTalk());
			}
			else
			{
				this.m_presentQue = base.gameObject.AddComponent<GuildPvNPresentQueue>();
				// If the component could not be added, the present queue step is skipped.
				if (this.m_presentQue != null)
				{
					this.ChangeState(GuildMenu.STATE.EVENT_DIALOG);
				}
				else
				{
					this.ChangeState(GuildMenu.STATE.CARD_MAX_DIALOG);
				}
			}
			break;
		case GuildMenu.STATE.EVENT_DIALOG:
			// Polls the queue each frame and frees it before the card check.
			if (this.m_presentQue.IsEnd())
			{
				UnityEngine.Object.Destroy(this.m_presentQue);
				this.m_presentQue = null;
				this.ChangeState(GuildMenu.STATE.CARD_MAX_DIALOG);
			}
			break;
		case GuildMenu.STATE.CARD_MAX_DIALOG:
		{
			PlayersStatus instance = EL_Singleton<PlayersStatus>.GetInstance();
			// The stage id is read before being reset to -1, so the card-limit dialog is
			// considered only right after returning from a stage (id 0 or more).
			bool flag = instance.currentStageId >= 0;
			instance.SetStageId(-1);
			if (flag && instance.IsOverCardLimit)
			{
				Utils.OpenCardLimitErrorDialog(new Action<int>(this.OnCardLimitConfirmComplete));
			}
			else
			{
				this.ChangeState(GuildMenu.STATE.MAIN);
			}
			break;
		}
		case GuildMenu.STATE.TUTORIAL_TOURNAMENT:
			// Waits for the master fade to end. TUTORIAL_EXEC stops this from running again next
			// frame. The talk prefab sits at local z -410, and the top menu and history button are
			// hidden until the talk closes.
			if (!EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
			{
				this.ChangeState(GuildMenu.STATE.TUTORIAL_EXEC);
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
				gameObject.transform.parent = base.transform;
				gameObject.transform.localPosition = new Vector3(0f, 0f, -410f);
				EL_Singleton<GameManager>.GetInstance().ActiveTopMenu(false);
				this.m_history.gameObject.SetActive(false);
				List<string> tutorialBgmList = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList(Consts.TUTORIAL_ID.TOURNAMENT, string.Empty);
				EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(tutorialBgmList, SoundManager.VOICE_GROUP.Talk, delegate(int result)
				{
					// After the voice download, the "tournament" script plays; closing it restores
					// the hidden UI and calls TournamentTalkComp.
					EL_Singleton<TalkStoryManager>.GetInstance().Open("tournament", base.gameObject, delegate
					{
						EL_Singleton<GameManager>.GetInstance().ActiveTopMenu(true);
						this.m_history.gameObject.SetActive(true);
						this.TournamentTalkComp();
					}, true, null, false, 0);
				}, false);
			}
			break;
		case GuildMenu.STATE.TUTORIAL_TOURNAMENT_CLEAR:
			if (!EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
			{
				this.ChangeState(GuildMenu.STATE.TUTORIAL_EXEC);
				GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
				gameObject2.transform.parent = base.transform;
				gameObject2.transform.localPosition = new Vector3(0f, 0f, -410f);
				EL_Singleton<GameManager>.GetInstance().ActiveTopMenu(false);
				this.m_history.gameObject.SetActive(false);
				List<string> tutorialBgmList2 = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList(Consts.TUTORIAL_ID.TOURNAMENT_CLEAR, string.Empty);
				EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(tutorialBgmList2, SoundManager.VOICE_GROUP.Talk, delegate(int result)
				{
					EL_Singleton<TalkStoryManager>.GetInstance().Open("tournament_clear", base.gameObject, delegate
					{
						// Closing the clear talk records step 1 of TOURNAMENT_CLEAR, restores the
						// hidden UI, and then leaves for the gacha scene.
						EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.TOURNAMENT_CLEAR, 1, delegate
						{
							EL_Singleton<GameManager>.GetInstance().ActiveTopMenu(true);
							this.m_history.gameObject.SetActive(true);
							EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
						}, true);
					}, true, null, false, 0);
				}, false);
			}
			break;
		}
	}

	/// <summary>
	/// Plays part 1 of the ending talk data, then clears it and returns to INIT.
	/// </summary>
	private IEnumerator StartPvnEndingTalk()
	{
		if (this.m_endingTalk != null)
		{
			yield return base.StartCoroutine(this.PlayTalkStory(base.gameObject, this.m_endingTalk.uiType_1, this.m_endingTalk.images_1, this.m_endingTalk.sounds_1, this.m_endingTalk.ses_1, this.m_endingTalk.script_1));
		}
		this.m_endingTalk = null;
		this.ChangeState(GuildMenu.STATE.INIT);
		yield break;
	}

	/// <summary>
	/// Runs three steps in order: images, then sounds and sound effects, then the talk. Each step
	/// waits frame by frame on isEnd, which is reset before the next step. An empty script skips
	/// everything, including the BGM restore.
	/// </summary>
	private IEnumerator PlayTalkStory(GameObject owner, int uiType, string images, string sounds, string ses, string script)
	{
		if (string.IsNullOrEmpty(script))
		{
			yield break;
		}
		// If the talk changed the BGM, this saved index is used to play the previous track again
		// afterwards.
		int lastBgmIndex = EL_Singleton<SoundManager>.GetInstance().LastBgmIndex;
		bool isEnd = false;
		TalkStoryUtil.DownloadImages(images, delegate(Texture2D[] textures)
		{
			isEnd = true;
		});
		while (!isEnd)
		{
			yield return 0;
		}
		isEnd = false;
		TalkStoryUtil.DownloadSounds(sounds, ses, delegate
		{
			isEnd = true;
		});
		while (!isEnd)
		{
			yield return 0;
		}
		isEnd = false;
		TalkStoryUtil.GenTalkObject(owner);
		TalkStoryUtil.StartTalk(owner, script, delegate
		{
			isEnd = true;
		}, true, 0);
		while (!isEnd)
		{
			yield return 0;
		}
		if (EL_Singleton<SoundManager>.GetInstance().LastBgmIndex != lastBgmIndex)
		{
			EL_Singleton<SoundManager>.GetInstance().PlayBgm((SoundManager.BGM)lastBgmIndex, 0f, null, 0, false);
		}
		yield break;
	}

	/// <summary>
	/// REQ plus disabled buttons block repeat presses until the match request answers.
	/// </summary>
	private void OnPressedTournament(EX2D_Button button)
	{
		if (this.state != GuildMenu.STATE.MAIN)
		{
			return;
		}
		this.ChangeState(GuildMenu.STATE.REQ);
		this.setButtanStateAll(false);
		string pvnToken = EL_Singleton<GuildManager>.GetInstance().pvnToken;
		NetworkRequestManager.GetInstance().requestPvnMatchUser(pvnToken, new NetworkRequestManager.PvnMatchUserDelegate(this.OnPvnMatchUserComplete), Consts.PVN_EV_RULE.INVALID, 0, 0);
	}

	/// <summary>
	/// On failure, a yes/no network error dialog appears. Result 0 returns to MAIN and re-enables
	/// the buttons, and any other result retries with the current token. On success, the match data
	/// is stored and deck textures are loaded before switching to the PvN scene.
	/// </summary>
	private void OnPvnMatchUserComplete(int result, string rankUpComment, ArrayList matchUserDataList, UserStatusData userStatusData, QuestDataForPvn questData, PvnBestScoreData bestScore)
	{
		if (result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, delegate(int _result)
			{
				if (_result == 0)
				{
					this.ChangeState(GuildMenu.STATE.MAIN);
					this.setButtanStateAll(true);
				}
				else
				{
					string pvnToken = EL_Singleton<GuildManager>.GetInstance().pvnToken;
					NetworkRequestManager.GetInstance().requestPvnMatchUser(pvnToken, new NetworkRequestManager.PvnMatchUserDelegate(this.OnPvnMatchUserComplete), Consts.PVN_EV_RULE.INVALID, 0, 0);
				}
			}, 0);
		}
		else
		{
			EL_Singleton<GameManager>.GetInstance().SetPvnRankUpComment(rankUpComment);
			EL_Singleton<GameManager>.GetInstance().SetPvnMatchUserDataList(matchUserDataList);
			EL_Singleton<GameManager>.GetInstance().SetPvnBestScoreData(bestScore);
			EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData, true);
			// The quest comes from the stored PvN data, and its stage title is blanked before it
			// becomes the current quest.
			QuestDataForPvn questDataForPvn = EL_Singleton<GameManager>.GetInstance().GetPvnData().questDataForPvn;
			questDataForPvn.stageTitle = string.Empty;
			EL_Singleton<GameManager>.GetInstance().SetCurrentQuestData(questDataForPvn);
			EL_Singleton<GameManager>.GetInstance().LoadAllUserDeckSmallTextures(delegate
			{
				EL_Singleton<GuildManager>.GetInstance().ChangeScene(GuildManager.SCENE.PVN, false);
			});
		}
	}

	/// <summary>
	/// Starts a chain: daily ranking page 1, then OnPvnEventRankingComplete loads images, then
	/// OnPvnEventRankingLoadImg opens the ranking scene. State stays REQ throughout.
	/// </summary>
	private void OnPressedEventRanking(EX2D_Button button)
	{
		if (this.state != GuildMenu.STATE.MAIN)
		{
			return;
		}
		this.ChangeState(GuildMenu.STATE.REQ);
		this.setButtanStateAll(false);
		EL_Singleton<GuildManager>.GetInstance().loadRankingData(GuildManager.RankingType.DAILY, 1, new GuildManager.onLoadRankingDataComplete(this.OnPvnEventRankingComplete));
	}

	/// <summary>
	/// Leaves the state unchanged and opens the rules page at HOST plus the event's relative url.
	/// </summary>
	private void OnPressedEventRules(EX2D_Button button)
	{
		if (this.state != GuildMenu.STATE.MAIN)
		{
			return;
		}
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + EL_Singleton<GameManager>.GetInstance().GetPvnEvData().url, GameString.GetString("PVN_EV_RULE"), true);
	}

	private void OnPvnEventRankingComplete()
	{
		EL_Singleton<GuildManager>.GetInstance().loadRankingImg(new GuildManager.onLoadRankingImgComplete(this.OnPvnEventRankingLoadImg));
	}

	private void OnPvnEventRankingLoadImg()
	{
		EL_Singleton<GuildManager>.GetInstance().ChangeScene(GuildManager.SCENE.EVENT_RANKING, false);
	}

	private void OnPvnEventHistory()
	{
		if (this.state != GuildMenu.STATE.MAIN)
		{
			return;
		}
		EL_Singleton<GuildManager>.GetInstance().ChangeScene(GuildManager.SCENE.EVENT_HISTORY, false);
	}

	private void OnEventRaidTop()
	{
		if (this.state != GuildMenu.STATE.MAIN)
		{
			return;
		}
	}

	/// <summary>
	/// Also requires a live GuildManager before opening the shop.
	/// </summary>
	public void OnPvnOlympicPointShop()
	{
		if (this.state != GuildMenu.STATE.MAIN)
		{
			return;
		}
		if (!EL_Singleton<GuildManager>.IsValid())
		{
			return;
		}
		EL_Singleton<GuildManager>.GetInstance().OpenPvnOlympicPointShop(null);
	}

	/// <summary>
	/// The shop object is optional; with none assigned, nothing happens.
	/// </summary>
	private void SetActivePvnOlympicShopButtonObject(bool isActive)
	{
		if (this.m_pvnOlympicShopObject == null)
		{
			return;
		}
		this.m_pvnOlympicShopObject.SetActive(isActive);
	}

	/// <summary>
	/// Toggles the tournament, ranking and rules buttons together.
	/// </summary>
	private void setButtanStateAll(bool isEnable)
	{
		this.button_tournament.ButtonEnable = isEnable;
		this.m_buttonRanking.ButtonEnable = isEnable;
		this.m_buttonRules.ButtonEnable = isEnable;
	}

	private void ChangeState(GuildMenu.STATE next_state)
	{
		this.state = next_state;
	}

	public enum STATE
	{
		INIT,
		PVN_ENDING_TALK,
		EVENT_DIALOG,
		CARD_MAX_DIALOG,
		MAIN,
		REQ,
		TUTORIAL_TOURNAMENT,
		TUTORIAL_TOURNAMENT_CLEAR,
		TUTORIAL_EXEC,
		INVALID_TUTORIAL_STEP,
		PRELOAD
	}
}
