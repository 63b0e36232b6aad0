/*
 * Runs the guild screen: it picks a starting sub-screen, keeps exactly one sub-screen prefab
 * instance under this object, and fetches paged PvN event ranking data and icons for the ranking
 * screens. ChangeScene only records a request. Update then starts the ChangeScene_Impl coroutine,
 * which destroys the previous scene object, instantiates the new prefab, adjusts the top and
 * bottom menus, releases unreferenced assets and fades in. The ranking loaders store the page
 * bounds and request parameters in fields so the retry dialog can send the same request again.
 * Results land in m_rankInfo, m_myRankData and m_rankList, and loadRankingImg then fills m_texList
 * in the order of TextureOffset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildManager : EL_Singleton<GuildManager>
{
	/// <summary>
	/// Targets for ChangeScene. ChangeScene_Impl builds an object only for the cases in its switch.
	/// EVENT_RAID_TOP and values with no case, such as NONE, EVENT or the MUSOU entries, build
	/// nothing, but the asset cleanup and fade-in still run.
	/// </summary>
	public enum SCENE
	{
		NONE = 0,

		MENU,
		PVN,
		PVN_MEMBER,

		EVENT,
		EVENT_MENU,
		EVENT_RANKING,
		EVENT_HISTORY,

		EVENT_RAID_TOP,
		PVN_OLY_WORLD,
		PVN_OLY_PERSONAL_RANKING,
		PVN_OLY_RULE_RANKING,
		PVN_MUSOU_WORLD,
		PVN_MUSOU_HQ,
		PVN_MUSOU_RANKING_PAGE,
	}

	private const string PVN_WORLD_MAP = "Prefabs/Guild/PvnOly/PvnOlyWorld";

	[SerializeField]
	private GameObject	m_bg;

	/// <summary>
	/// Last scene built, set by each builder; InvokeChangeScene_EVENT_HISTORY reads it to choose
	/// the back button.
	/// </summary>
	private SCENE	cur_scene;
	/// <summary>
	/// Pending target read by ChangeScene_Impl; every builder resets it to NONE once its object
	/// exists.
	/// </summary>
	private SCENE	next_scene;

	/// <summary>
	/// The only live sub-screen instance; each builder destroys it before instantiating the
	/// replacement parented under this transform.
	/// </summary>
	private GameObject	scene_obj;

	/// <summary>
	/// 1-based first rank of the requested page; page 3 gives ((3 - 1) * 10) + 1 = 21.
	/// </summary>
	private int					m_rankStart;
	private int					m_rankNum;
	private PvnEventRankInfoData m_rankInfo;
	private PvnEventRankData 	m_myRankData;
	private List<PvnEventRankData>	m_rankList;
	private bool				m_isRankingActive;
	/// <summary>
	/// Textures from loadRankingImg in URL order: [0] banner, [1] the player's leader icon, then
	/// one per m_rankList entry starting at [2].
	/// </summary>
	private Texture2D[]			m_texList;

	public enum RankingType
	{
		DAILY = 0,
		TOTAL,
		TOTAL_KILL,
		ONE_TURN_KILL,
		MAX
	}
	/// <summary>
	/// The three load parameters are kept so the retry branches of the completion callbacks can
	/// rebuild the same request.
	/// </summary>
	private RankingType m_rankingLoadType;
	private Consts.PVN_EV_RULE m_rankingLoadRule;
	private int m_rankingLoadTeamId;

	public delegate void onLoadGuildMenuImgComplete();
	private onLoadGuildMenuImgComplete m_loadGuildMenuImgComplete;

	public delegate void onLoadRankingDataComplete();
	private onLoadRankingDataComplete m_loadRankingDataComplete;

	public delegate void onLoadRankingImgComplete();
	private onLoadRankingImgComplete m_loadRankingImgComplete;

	/// <summary>
	/// Indexes into m_texList; ICON_ENEMY (2) is the first ranking list entry, and later entries
	/// follow at 3, 4 and so on.
	/// </summary>
	public enum TextureOffset
	{
		IMG_BANNER = 0,
		ICON_PLAYER,
		ICON_ENEMY
	}

	private SCENE CurrentScene { get { return cur_scene; } }
	private void	SetCurrentScene(SCENE _s) { cur_scene = _s; }

	private SCENE NextScene { get { return next_scene; } }
	private void	SetNextScene(SCENE _s) { next_scene = _s; }

	public PvnEventRankInfoData getRankInfo() { return m_rankInfo; }
	public PvnEventRankData getMyRankData() { return m_myRankData; }
	public List<PvnEventRankData> getRankDataList() { return m_rankList; }
	public PvnEventRankData getRankData(int idx) { return m_rankList[ idx ]; }
	public int getRankDataNum() { return m_rankList.Count; }

	public Texture2D[] getTexList() { return m_texList; }
	public Texture2D getTexture(int idx) { return m_texList[ idx ]; }

	private static readonly string EVENT_ITEM_SHOP_PREFAB_PATH = "Prefabs/Event/Common/EventItemShop";
	private static readonly Vector3 EVENT_ITEM_SHOP_LOCAL_POS = new Vector3(0f, 0f, -500f);

	public bool IsRankingActive()
	{
		return m_isRankingActive;
	}

	/// <summary>
	/// Regenerated each time the MENU scene is built and each time PvnOly world setup completes.
	/// </summary>
	public string pvnToken
	{
		get;
		private set;
	}

	/// <summary>
	/// Left empty; the mode selection happens in Init.
	/// </summary>
	override protected void Initialize()
	{
	}
	/// <summary>
	/// PvnOly event data held by GameManager selects Olympic mode; without it the normal PvN flow
	/// runs.
	/// </summary>
	public void Init()
	{
		var gameMgr = GameManager.I;
		var eventData = gameMgr.GetPvnOlyEvData();
		if (eventData != null)
		{
			InitPvnOlyMode(eventData);
		}
		else
		{
			InitNormalPvnMode();
		}
	}

	/// <summary>
	/// Every branch uses an immediate change with no fade-out. A resumed game clears its flag and
	/// goes straight to the member screen. Coming back from the deck scene first loads the small
	/// deck textures and changes scene in their callback; the previous-scene marker is reset right
	/// after that call is made, not inside the callback.
	/// </summary>
	private void InitNormalPvnMode()
	{
		if (EL_Singleton<GameManager>.I.IsResumeGame())
		{
			EL_Singleton<GameManager>.I.SetResumeGame(false);
			ChangeScene(SCENE.PVN_MEMBER, true);
		}
		else if (EL_Singleton<GameManager>.I.getIsFromeDeckScene())
		{
			EL_Singleton<GameManager>.I.LoadAllUserDeckSmallTextures(() => ChangeScene(SCENE.PVN, true));
			EL_Singleton<GameManager>.I.setPreviousScene(GameManager.PreviousScene.PreviousSceneNone);
		}
		else
		{
			ChangeScene(SCENE.MENU, true);
		}

		EL_Singleton<SoundManager>.I.PlayBgm(SoundManager.BGM.Guild);
	}

	/// <summary>
	/// Deck return and the default case both land on the world map; the deck branch also clears the
	/// previous-scene marker. The BGM id comes from the event data by cast.
	/// </summary>
	private void InitPvnOlyMode(PvnOlyEvData _data)
	{
		var gameMgr = GameManager.I;
		if (gameMgr.IsResumeGame())
		{
			gameMgr.SetResumeGame(false);
			ChangeScene(SCENE.PVN_MEMBER, true);
		}
		else if (gameMgr.getIsFromeDeckScene())
		{
			ChangeScene(SCENE.PVN_OLY_WORLD, true);
			gameMgr.setPreviousScene(GameManager.PreviousScene.PreviousSceneNone);
		}
		else
		{
			ChangeScene(SCENE.PVN_OLY_WORLD, true);
		}

		EL_Singleton<SoundManager>.I.PlayBgm((SoundManager.BGM)_data.worldBgmId);
	}

	/// <summary>
	/// NONE accepts requests, CHANGE_SCENE_FADE_OUT waits for the fader callback, and
	/// CHANGE_SCENE_EXEC is consumed by Update.
	/// </summary>
	public enum STATE
	{
		NONE					= 0,
		CHANGE_SCENE_FADE_OUT,
		CHANGE_SCENE_EXEC,
	}

	private STATE	state;

	/// <summary>
	/// state goes back to NONE before the coroutine starts, so ChangeScene calls are accepted again
	/// while ChangeScene_Impl is still yielding on a preload.
	/// </summary>
	private void	Update()
	{
		switch (state)
		{
		case	STATE.CHANGE_SCENE_EXEC:
			state = STATE.NONE;
			StartCoroutine( ChangeScene_Impl() );
			break;
		}
	}
	/// <summary>
	/// Requests arriving while another change is pending are dropped. With a fade, the target is
	/// recorded only inside the fade-out callback, so Update picks it up after the screen is dark.
	/// </summary>
	public void ChangeScene(SCENE scene, bool is_immediate = false)
	{
		if (state != STATE.NONE)
		{
			return;
		}

		if (is_immediate)
		{
			state = STATE.CHANGE_SCENE_EXEC;
			SetNextScene(scene);
		}
		else
		{
			state = STATE.CHANGE_SCENE_FADE_OUT;
			EL_Singleton<FaderManager>.I.FadeOut_Master(delegate {
				state = STATE.CHANGE_SCENE_EXEC;
				SetNextScene(scene);
			});
		}
	}

	/// <summary>
	/// The background is re-enabled on each build. PVN_OLY_WORLD hides it again and fades in from
	/// its own async callback, which is why isAutoFadeIn is cleared in that case.
	/// </summary>
	private IEnumerator ChangeScene_Impl()
	{
		bool isAutoFadeIn = true;

		setDrawBG(true);

		switch (next_scene)
		{
		case	SCENE.MENU:
			Destroy(scene_obj);
			scene_obj = Instantiate(Resources.Load("Prefabs/Guild/GuildMenu")) as GameObject;
			scene_obj.transform.parent = transform;
			scene_obj.transform.localPosition = Vector3.back;
			scene_obj.transform.localScale = Vector3.one;
			SetCurrentScene(SCENE.MENU);
			SetNextScene(SCENE.NONE);

			GuildMenu menu = scene_obj.GetComponent<GuildMenu>();
			if (menu != null)
			{
				// The coroutine waits for the preload before Initialize, so the cleanup and
				// fade-in below also wait for it.
				yield return StartCoroutine(menu.PreLoad());
				menu.Initialize();
			}
			pvnToken = Utils.GenerateQuestToken();
			break;
		case	SCENE.PVN:
			Destroy(scene_obj);
			scene_obj = Instantiate(Resources.Load("Prefabs/Guild/GuildPvN")) as GameObject;
			scene_obj.transform.parent = transform;
			scene_obj.transform.localPosition = Vector3.back;
			scene_obj.transform.localScale = Vector3.one;
			SetCurrentScene(SCENE.PVN);
			SetNextScene(SCENE.NONE);
			GuildPvN dialog = scene_obj.GetComponent<GuildPvN>();
			if (dialog != null)
			{
				// The back button leaves the guild flow through GameManager's GUILD_MAIN state.
				dialog.SetOnBackButtonAct(() =>
				{
					GameManager.I.ChangeScene(GameManager.SceneState.GUILD_MAIN);
				});
				// When GameManager reports a distinguished PvN, the rule is fixed to MUSOU with 0
				// and an empty string.
				if(GameManager.I != null && GameManager.I.IsDistinguishedPVN())
				{
					dialog.SetPvnRule(Consts.PVN_EV_RULE.MUSOU, 0, string.Empty);
				}
			}
			break;
		case	SCENE.PVN_MEMBER:
			Destroy(scene_obj);
			scene_obj = Instantiate(Resources.Load("Prefabs/Guild/GuildPvNMember")) as GameObject;
			scene_obj.transform.parent = transform;
			scene_obj.transform.localPosition = Vector3.back;
			scene_obj.transform.localScale = Vector3.one;
			SetCurrentScene(SCENE.PVN_MEMBER);
			SetNextScene(SCENE.NONE);

			// The member screen runs without the top and bottom menus.
			EL_Singleton<GameManager>.I.DestroyTopMenu();
			EL_Singleton<GameManager>.I.DestroyBottomMenu();
			EL_Singleton<PhoneTypeAdjustManager>.I.SetFillInBlankActiveOnlyTopImage(true);
			break;
		case	SCENE.EVENT_MENU:
			Destroy(scene_obj);
			scene_obj = Instantiate(Resources.Load("Prefabs/Guild/GuildMenu")) as GameObject;
			scene_obj.transform.parent = transform;
			scene_obj.transform.localPosition = Vector3.back;
			scene_obj.transform.localScale = Vector3.one;
			SetCurrentScene(SCENE.EVENT_MENU);
			SetNextScene(SCENE.NONE);

			// Reuses the menu variable declared in the MENU case, since switch sections share one
			// scope. The prefab is the same, but the scene is registered as EVENT_MENU and the
			// menus are restored.
			menu = scene_obj.GetComponent<GuildMenu>();
			if (menu != null)
			{
				yield return StartCoroutine(menu.PreLoad());
				menu.Initialize();
			}

			// 土台画面と同じボトムに切り替え
			EL_Singleton<GameManager>.I.InvokeBottomMenu(BottomMenuManager.ID.TOURNAMENT);
			// 上部メニューを出す
			EL_Singleton<GameManager>.I.InvokeTopMenu(true);
			break;
		case	SCENE.EVENT_RANKING:
			Destroy(scene_obj);
			scene_obj = Instantiate(Resources.Load("Prefabs/Guild/GuildEventRanking")) as GameObject;
			scene_obj.transform.parent = transform;
			scene_obj.transform.localPosition = Vector3.back;
			scene_obj.transform.localScale = Vector3.one;
			// Hands over whatever the ranking fields hold now, so loadRankingData* and
			// loadRankingImg have to finish before this scene is requested.
			scene_obj.GetComponent<GuildEvRanking>().initializeFromGuildRank(m_rankInfo, m_myRankData, m_rankList, m_texList);
			SetCurrentScene(SCENE.EVENT_RANKING);
			SetNextScene(SCENE.NONE);

			EL_Singleton<GameManager>.I.DestroyTopMenu();
			EL_Singleton<GameManager>.I.DestroyBottomMenu();
			break;
		case	SCENE.EVENT_HISTORY:
			InvokeChangeScene_EVENT_HISTORY();
			break;
		case	SCENE.EVENT_RAID_TOP:
			break;
		case	SCENE.PVN_OLY_WORLD:
			isAutoFadeIn = false;
			InvokeChangeScenePVN_OLY_WORLD();
			break;
		case SCENE.PVN_OLY_PERSONAL_RANKING:
			Destroy(scene_obj);
			scene_obj = Instantiate(Resources.Load("Prefabs/Guild/PvnOly/PvnOlyPersonalRanking")) as GameObject;
			scene_obj.transform.parent = transform;
			scene_obj.transform.localPosition = Vector3.back;
			scene_obj.transform.localScale = Vector3.one;
			scene_obj.GetComponent<PvnOlyPersonalRanking>().initializeFromGuildRank(m_rankInfo, m_myRankData, m_rankList, m_texList);
			// Recorded as EVENT_RANKING, which is the value InvokeChangeScene_EVENT_HISTORY
			// compares against.
			SetCurrentScene(SCENE.EVENT_RANKING);
			SetNextScene(SCENE.NONE);

			EL_Singleton<GameManager>.I.DestroyTopMenu();
			EL_Singleton<GameManager>.I.DestroyBottomMenu();
			break;
		case SCENE.PVN_OLY_RULE_RANKING:
			InvokeChangeScenePVN_OLY_RULE_RANKING();
			break;
		}

		// 未参照を破棄
		{
			// Runs after every switch case, so assets left unreferenced by the swap are released
			// before the fade-in.
			var abMgr = EL_Singleton<AtlasBundleManager>.I;
			if (abMgr != null)
			{
				abMgr.DestroyAtlasTextureHavingNoReferenceCount();
			}

			Resources.UnloadUnusedAssets();
		}


		// Only the world map case turns this off; it fades in when its async setup finishes.
		if (isAutoFadeIn)
		{
			// フェードインがかかっていなかった場合はフェードインする、かかっていたら何もしない
			if (EL_Singleton<FaderManager>.I.isFade(FaderManager.TYPE.MASTER))
			{
				EL_Singleton<FaderManager>.I.FadeIn_Master();
			}
		}
	}

	/// <summary>
	/// The fade-in, token and menus wait for PvnOlyWorld's SetupAsync callback, so the screen stays
	/// faded until the world is ready.
	/// </summary>
	private void InvokeChangeScenePVN_OLY_WORLD()
	{
		setDrawBG(false);

		Destroy(scene_obj);
		scene_obj = Instantiate(Resources.Load(PVN_WORLD_MAP)) as GameObject;
		scene_obj.transform.parent = transform;
		scene_obj.transform.localPosition = Vector3.back;
		scene_obj.transform.localScale = Vector3.one;
		SetCurrentScene(SCENE.PVN_OLY_WORLD);
		SetNextScene(SCENE.NONE);

		PvnOlyWorld pvnOlyWorld = scene_obj.GetComponent<PvnOlyWorld>();
		pvnOlyWorld.SetupAsync(() =>
		{
			EL_Singleton<FaderManager>.I.FadeIn_Master();
			pvnToken = Utils.GenerateQuestToken();

			// 土台画面と同じボトムに切り替え
			EL_Singleton<GameManager>.I.InvokeBottomMenu(BottomMenuManager.ID.TOURNAMENT);
			// 上部メニューを出す
			EL_Singleton<GameManager>.I.InvokeTopMenu(true);
		});
	}

	/// <summary>
	/// Builds three tabs: team, daily (its type is left at the TagType default) and personal total.
	/// Team ranking data comes from the event data, which is dereferenced without a null check.
	/// </summary>
	private void InvokeChangeScenePVN_OLY_RULE_RANKING()
	{
		Destroy(scene_obj);
		scene_obj = Instantiate(Resources.Load("Prefabs/Guild/PvnOly/PvnOlyRuleRanking")) as GameObject;
		scene_obj.transform.parent = transform;
		scene_obj.transform.localPosition = Vector3.back;
		scene_obj.transform.localScale = Vector3.one;

		// チームランキング
		var eventData = EL_Singleton<GameManager>.I.GetPvnOlyEvData();
		var tagList = new List<PvnOlyRankingMenu.TagInfo>()
		{
			new PvnOlyRankingMenu.TagInfo(){title = GameString.GetString("RAID_TEAM_TAB"), type = PvnOlyRankingMenu.TagType.Team},
			new PvnOlyRankingMenu.TagInfo(){title = GameString.GetString("PVN_OLY_RANKING_DAILY")},
			new PvnOlyRankingMenu.TagInfo(){title = GameString.GetString("PVN_OLY_RANKING_TOTAL"), type = PvnOlyRankingMenu.TagType.PersonalTotal},
		};
		scene_obj.GetComponent<PvnOlyRankingMenu>().initializeFromGuildRank(tagList, eventData.teamRanking);

		SetCurrentScene(SCENE.PVN_OLY_RULE_RANKING);
		SetNextScene(SCENE.NONE);

		EL_Singleton<GameManager>.I.DestroyTopMenu();
		EL_Singleton<GameManager>.I.DestroyBottomMenu();
	}

	/// <summary>
	/// Back button priority: PvnOly event data gives PVN_OLY_RANKING; otherwise arriving from
	/// EVENT_RANKING gives RANKING; everything else gives MAIN_MENU. CurrentScene is read before it
	/// is overwritten below.
	/// </summary>
	protected virtual void InvokeChangeScene_EVENT_HISTORY()
	{
		Destroy(scene_obj);
		scene_obj = Instantiate(Resources.Load("Prefabs/Guild/GuildEventHistory")) as GameObject;
		scene_obj.transform.parent = transform;
		scene_obj.transform.localPosition = Vector3.back;
		scene_obj.transform.localScale = Vector3.one;
		var data = GuildEventRankHistory.BackButtonType.MAIN_MENU;

		var pvnOlyEvData = EL_Singleton<GameManager>.I.GetPvnOlyEvData();
		if (pvnOlyEvData != null)
		{
			data = GuildEventRankHistory.BackButtonType.PVN_OLY_RANKING;
		}
		else if (CurrentScene == SCENE.EVENT_RANKING)
		{
			data = GuildEventRankHistory.BackButtonType.RANKING;
		}
		scene_obj.GetComponent<GuildEventRankHistory>().initialize(data);
		SetCurrentScene(SCENE.EVENT_HISTORY);
		SetNextScene(SCENE.NONE);

		EL_Singleton<GameManager>.I.DestroyTopMenu();
		EL_Singleton<GameManager>.I.DestroyBottomMenu();
	}

	/// <summary>
	/// Maps each listed type one to one; MAX or any other value falls back to DAILY.
	/// </summary>
	private PvnEventRankingAction.RankingTarget ConvertRankingType(RankingType type)
	{
		if (type == RankingType.DAILY)
		{
			return PvnEventRankingAction.RankingTarget.DAILY;
		}
		else if (type == RankingType.TOTAL)
		{
			return PvnEventRankingAction.RankingTarget.TOTAL;
		}
		else if (type == RankingType.TOTAL_KILL)
		{
			return PvnEventRankingAction.RankingTarget.TOTAL_KILL;
		}
		else if (type == RankingType.ONE_TURN_KILL)
		{
			return PvnEventRankingAction.RankingTarget.ONE_TURN_KILL;
		}
		return PvnEventRankingAction.RankingTarget.DAILY;
	}

	/// <summary>
	/// pageNo is 1-based with a fixed page size of 10, so page 2 requests ranks 11 to 20. Each call
	/// replaces the stored completion handler.
	/// </summary>
	public void loadRankingData(RankingType type, int pageNo, onLoadRankingDataComplete _handle)
	{
		m_loadRankingDataComplete = _handle;
		m_rankStart = ((pageNo - 1) * 10) + 1;
		m_rankNum = 10;
		
		m_rankingLoadType = type;
		LoadRankingList(ConvertRankingType(m_rankingLoadType));
	}

	/// <summary>
	/// Passes -1 in the two positions where the ByRule and ByTeam variants put their rule and team
	/// id.
	/// </summary>
	private void LoadRankingList(PvnEventRankingAction.RankingTarget target)
	{
		NetworkRequestManager.GetInstance().requestPvnEventRanking(target,
														m_rankStart, 
														1,
														m_rankNum,
														-1,
														-1,
														loadRankingDataComplete);
	}

	/// <summary>
	/// A negative result opens a retry dialog. Choice 0 goes to the FATAL scene, and any other
	/// choice resends the request from the stored fields. On success the data is stored before the
	/// caller's handler runs.
	/// </summary>
	private void loadRankingDataComplete(int result, bool isEnable, PvnEventRankInfoData info, PvnEventRankData myRankData, List<PvnEventRankData> rankListData)
	{
		if(result < 0)
		{
			EL_Singleton<DialogManager>.I.InvokeNetworkErrorDialog(DialogManager.ErrorDialogType.RETRY, result, (selected) =>
			{
				if(selected == 0)
				{
					EL_Singleton<GameManager>.I.ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					LoadRankingList(ConvertRankingType(m_rankingLoadType));
				}
			});
		}
		else
		{
			SetupLoadedRankingData(isEnable, info, myRankData, rankListData);
			if(m_loadRankingDataComplete != null)
			{
				m_loadRankingDataComplete();
			}
		}
	}

	/// <summary>
	/// Same paging as loadRankingData, with the rule saved so a retry reuses it.
	/// </summary>
	public void loadRankingDataByRule(RankingType type, int pageNo, Consts.PVN_EV_RULE rule, onLoadRankingDataComplete handle)
	{
		m_loadRankingDataComplete = handle;
		m_rankStart = ((pageNo - 1) * 10) + 1;
		m_rankNum = 10;
		
		m_rankingLoadType = type;
		m_rankingLoadRule = rule;
		loadRankingListByRule(ConvertRankingType(type), m_rankingLoadRule);
	}

	private void loadRankingListByRule(PvnEventRankingAction.RankingTarget rankingTarget, Consts.PVN_EV_RULE rule)
	{
		NetworkRequestManager.GetInstance().requestPvnEventRanking(rankingTarget, m_rankStart, 1, m_rankNum, (int)rule, -1, loadRankingDataByRuleComplete);
	}

	/// <summary>
	/// Same error and retry handling as loadRankingDataComplete, but the retry resends the
	/// rule-filtered request.
	/// </summary>
	private void loadRankingDataByRuleComplete(int result, bool isEnable, PvnEventRankInfoData info, PvnEventRankData myRankData, List<PvnEventRankData> rankListData)
	{
		if(result < 0)
		{
			EL_Singleton<DialogManager>.I.InvokeNetworkErrorDialog(DialogManager.ErrorDialogType.RETRY, result, (selected) =>
			{
				if(selected == 0)
				{
					EL_Singleton<GameManager>.I.ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					loadRankingListByRule(ConvertRankingType(m_rankingLoadType), m_rankingLoadRule);
				}
			});
		}
		else
		{
			SetupLoadedRankingData(isEnable, info, myRankData, rankListData);
			if(m_loadRankingDataComplete != null)
			{
				m_loadRankingDataComplete();
			}
		}
	}

	/// <summary>
	/// Same paging as loadRankingData, with the team id saved so a retry reuses it.
	/// </summary>
	public void loadRankingDataByTeam(RankingType type, int pageNo, int teamId, onLoadRankingDataComplete handle)
	{
		m_loadRankingDataComplete = handle;
		m_rankStart = ((pageNo - 1) * 10) + 1;
		m_rankNum = 10;
		
		m_rankingLoadType = type;
		m_rankingLoadTeamId = teamId;
		loadRankingListByTeam(ConvertRankingType(type), m_rankingLoadTeamId);
	}

	private void loadRankingListByTeam(PvnEventRankingAction.RankingTarget rankingTarget, int teamId)
	{
		NetworkRequestManager.GetInstance().requestPvnEventRanking(rankingTarget, m_rankStart, 1, m_rankNum, -1, teamId, loadRankingDataByTeamComplete);
	}

	/// <summary>
	/// Same error and retry handling, but the retry resends the team-filtered request.
	/// </summary>
	private void loadRankingDataByTeamComplete(int result, bool isEnable, PvnEventRankInfoData info, PvnEventRankData myRankData, List<PvnEventRankData> rankListData)
	{
		if(result < 0)
		{
			EL_Singleton<DialogManager>.I.InvokeNetworkErrorDialog(DialogManager.ErrorDialogType.RETRY, result, (selected) =>
			{
				if(selected == 0)
				{
					EL_Singleton<GameManager>.I.ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					loadRankingListByTeam(ConvertRankingType(m_rankingLoadType), m_rankingLoadTeamId);
				}
			});
		}
		else
		{
			SetupLoadedRankingData(isEnable, info, myRankData, rankListData);
			if(m_loadRankingDataComplete != null)
			{
				m_loadRankingDataComplete();
			}
		}
	}

	/// <summary>
	/// Clearing the old list first also empties any list reference previously handed out by
	/// getRankDataList. An inactive ranking empties the new list and zeroes entryCount, so screens
	/// show no entries. Both of those steps expect non-null list and info.
	/// </summary>
	private void SetupLoadedRankingData(bool isEnable, PvnEventRankInfoData info, PvnEventRankData myRankData, List<PvnEventRankData> rankListData)
	{
		if(m_rankList != null)
		{
			m_rankList.Clear();
		}

		m_rankInfo		= info;
		m_myRankData	= myRankData;
		m_rankList		= rankListData;

		m_isRankingActive = isEnable;

		if( !m_isRankingActive )
		{
			m_rankList.Clear();
			m_rankInfo.entryCount = 0;
		}
	}
	
	/// <summary>
	/// Assumes ranking data has already been loaded, because the URLs are built from it.
	/// </summary>
	public void loadRankingImg(onLoadRankingImgComplete _handle)
	{
		m_loadRankingImgComplete = _handle;
		
		loadRankingIcon();
	}
	
	private void loadRankingIcon()
	{
		// Two fixed slots plus one per entry; 10 entries give 12 URLs. This order is what
		// TextureOffset indexes rely on.
		string[] urlList = new string[m_rankList.Count + 2];
		urlList[0] = "/pvn/banner/" + m_rankInfo.rankbannerImg + ".png";
		urlList[1] = Utils.GetCardIconPath(m_myRankData.leaderCardImg);
		for(int i = 0;i < m_rankList.Count;i ++)
		{
			urlList[2 + i] = Utils.GetCardIconPath(m_rankList[i].leaderCardImg);
		}

		NetworkRequestManager.GetInstance().requestImagesByPath(urlList, loadRankingImgComplete);
	}
	
	/// <summary>
	/// On failure the retry rebuilds the URL list from the current ranking fields; on success the
	/// returned array replaces m_texList as is.
	/// </summary>
	private void loadRankingImgComplete(int result, Texture2D[] textureArray)
	{
		if(result < 0)
		{
			EL_Singleton<DialogManager>.I.InvokeNetworkErrorDialog(DialogManager.ErrorDialogType.RETRY, result, (selected) =>
			{
				if(selected == 0)
				{
					EL_Singleton<GameManager>.I.ChangeScene(GameManager.SceneState.FATAL);
				}
				else
				{
					loadRankingIcon();
				}
			});
		}
		else
		{
			m_texList = textureArray;
			if(m_loadRankingImgComplete != null)
			{
				m_loadRankingImgComplete();
			}
		}
	}

	/// <summary>
	/// Drops the loaded ranking state and frees the assets it held. m_rankList has to be non-null
	/// here, which a successful load with a list provides.
	/// </summary>
	public void releaseRankData()
	{
		m_rankInfo = null;
		m_myRankData = null;
		m_texList = null;
		m_rankList.Clear();

		// 未参照を破棄
		AtlasBundleManager abMgr = EL_Singleton<AtlasBundleManager>.I;
		if (abMgr != null)
		{
			abMgr.DestroyAtlasTextureHavingNoReferenceCount();
		}

		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Does nothing when no background is assigned; otherwise it toggles only its Renderer, leaving
	/// the object active.
	/// </summary>
	public void setDrawBG(bool isEnable)
	{
		if( m_bg != null )
		{
			m_bg.GetComponent<Renderer>().enabled = isEnable;
		}
	}

	/// <summary>
	/// Exits quietly when the prefab or its controller is missing. The shadow animation is switched
	/// on here and off in the close handler.
	/// </summary>
	public void OpenPvnOlympicPointShop(Action<EventShopData> onCloseDelegate)
	{
		var itemShop = CreateEventItemShop(EVENT_ITEM_SHOP_PREFAB_PATH, this.transform, EVENT_ITEM_SHOP_LOCAL_POS);
		if (itemShop == null)
		{
			return;
		}

		var shopId = GameManager.I.GetPvnOlyShopId();
		itemShop.Setup(shopId, (data) => OnClosePvnOlympicPointShopCommonProcess(itemShop, data, onCloseDelegate));

		itemShop.ShadowAnimation(true);
	}

	/// <summary>
	/// Null data skips both the shop point update and the caller's delegate. Otherwise the stored
	/// shop point is updated before the delegate sees the data.
	/// </summary>
	private void OnClosePvnOlympicPointShopCommonProcess(EventItemShopController shop, EventShopData data, Action<EventShopData> onCloseDelegate)
	{
		shop.ShadowAnimation(false);
		if (data == null)
		{
			return;
		}
		EL_Singleton<GameManager>.I.SetPvnOlyShopPoint(data.eventShopPointData.userPt);

		if (onCloseDelegate != null)
		{
			onCloseDelegate(data);
		}
	}

	/// <summary>
	/// Returns null when the prefab cannot be loaded, and also when it lacks an
	/// EventItemShopController; the caller's null check covers both cases.
	/// </summary>
	private static EventItemShopController CreateEventItemShop(string prefabPath, Transform parent, Vector3 localPos)
	{
		var prefab = Resources.Load<GameObject>(prefabPath);
		if (prefab == null)
		{
			return null;
		}
		// ショップ画面をプレハブで生成
		var shopObj = (UnityEngine.GameObject)Instantiate(prefab);
		shopObj.transform.parent        = parent;
		shopObj.transform.localPosition = localPos;
		shopObj.transform.localScale    = UnityEngine.Vector3.one;

		// EventItemShopControllerを取得
		return shopObj.GetComponent<EventItemShopController>();
	}
}
