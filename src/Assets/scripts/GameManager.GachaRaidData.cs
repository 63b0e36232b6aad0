using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ゲームマネージャ: シーンをまたいで持ち回るデータ(その2).
/// 共闘・PvN・ガチャ・シャウトの保持と、その通信.
/// </summary>
public partial class GameManager : EL_Singleton<GameManager>
{
	//--------------------------------------------------------------
	// 保持するデータの型
	//--------------------------------------------------------------
	#region data_type

	/// <summary>ワールドの背景(サーバーから配信)</summary>
	public class WorldDownloadInfo
	{
		public string worldAssetName = string.Empty;
		public int worldAssetVersion = 1;
		public string worldMap = string.Empty;
		public string nextStory = string.Empty;
	}

	/// <summary>リザルトの広告の画像</summary>
	public class ResultAdImages
	{
		public Texture2D m_bannerImg;
		public Texture2D m_dialogImg;
		public Texture2D m_buttonImg;
		public Texture2D m_closeImg;
	}

	#endregion

	//--------------------------------------------------------------
	// 持ち回るデータ
	//--------------------------------------------------------------
	#region data

	private ConfigBase _configInstance;
	private CatMessageData[] catMessageData;
	public CheatPattern cheatPattern = CheatPattern.None;
	public JSONObject currentHelpUserStatusJSONObject;
	public int eventBannerAssetVer;
	public bool GachaOnShop;
	public bool IsChangeResult;
	public bool IsLoadRoomInfo;
	public bool IsInvokeFillFlush;
	public bool IsInvokeFillFlushPrevTurn;
	public EditCardInventory.CardBoxType SaveNowCardBoxType;
	public string questStatusAnswerNum = string.Empty;
	public int questStatusSEQAnswer;
	public float questStatusAvgAnswerTime;
	private System.Action<int> onResultConnectionCompleteDelegate;
	// the request of the result's connection under way, that its network error dialog's retry sends again
	private System.Action m_resultRequest;

	// ガチャ
	private ArrayList gachaDataList = new ArrayList();
	private ArrayList gachaBannerDataList;
	private Texture2D[] gachaBannerDataTexture;
	private Texture2D[] gachaDiscountIconTexture;
	private string gachaInfo = string.Empty;
	private GachaEventData m_eventGachaData;
	private Texture2D m_eventGachaRibbonTexture;
	private List<GachaEventDisplayData> m_multiEventGachaDisplayDataList;
	private Consts.GACHA_ID m_TutorialTenShotID = Consts.GACHA_ID.NONE;

	// PvN
	private PvnEventPresent pvnEvPresent;
	private List<PvnEventPresentPersonalData> m_pvnEvPresentPersonal;
	private PvnEventPresentTotalData m_pvnEvPresentTotal;
	private PvnEventPresentTotalData m_pvnEvTeamPresent;
	private List<Texture2D> m_texPvnEvPersonalBanner = new List<Texture2D>();
	private bool m_isOpenedPvnOlyShop;
	private int m_pvnOlyShopId;

	// 共闘
	private RaidAreaData m_raidAreaData;
	// 地域コロシアム(ワールドのレイドエリアの開放演出)
	private DataRequestAction.RaidAreaData m_worldRaidAreaData;
	private GameObject m_RaidAreaAsset;
	private GameObject m_RaidAreaAssetGD;
	private RaidAnimEventData m_raidAnimEvData;
	private RaidPresentTotalData m_raidPresentTotal;
	private RaidRoomListData.RoomListInfo m_selectRoomListInfo;
	private string m_raidSaveLog = string.Empty;
	private int m_rematchQuestID;
	private bool m_isRaidMvp;
	private Dictionary<int, Texture2D> m_shoutTextureDict = new Dictionary<int, Texture2D>();
	private Dictionary<int, Texture2D> m_eventShoutTextureDict = new Dictionary<int, Texture2D>();
	private Dictionary<int, Texture2D> m_eventShoutThumbnailTextureDict = new Dictionary<int, Texture2D>();

	// クエスト
	private ResourceHolder m_resourceHolderFieldModel;
	private Dictionary<string, ResourceHolder> m_resHolderDictNavigator;
	private Dictionary<string, Texture2D> dungeonDataBannerImageCache = new Dictionary<string, Texture2D>();
	private TAKLSCRIPT_UITYPE m_talkScriptUiType = TAKLSCRIPT_UITYPE.OPEN;
	private int m_beginnerMissionClearCount;
	private bool m_isCompleteSubmissionArea;
	private VoteEvData m_voteEvData;

	public RaidAreaData RaidAreaData
	{
		get { return m_raidAreaData; }
		set { m_raidAreaData = value; }
	}

	public VoteEvData VoteEvData
	{
		get { return m_voteEvData; }
	}

	public bool HasRematchRoomData
	{
		// Having room data for the rematch is what counts as being ready to rematch.
		get { return m_raidRematchRoomData != null; }
	}

	/// <summary>再戦のために共闘が終わっているか(再戦の部屋を持っている)</summary>
	public bool IsRaidFinishedForRematch
	{
		get { return HasRematchRoomData; }
	}

	/// <summary>デッキ画面へ別の画面から飛んで来たか</summary>
	public bool IsDeckJump
	{
		// True either when coming from the deck scene or when room data for the deck jump is held.
		get { return m_IsFromDeckScene || m_raidAreaRoomDataDeckJump != null; }
	}

	#endregion

	//--------------------------------------------------------------
	// データの出し入れ
	//--------------------------------------------------------------
	#region accessor

	public DataRequestAction.RaidAreaData GetRaidAreaData()			{ return m_worldRaidAreaData; }
	public RaidAnimEventData GetRaidAnimEvData()					{ return m_raidAnimEvData; }
	public int GetBeginnerMissionIconAssetVer()						{ return m_beginnerMissionIconAssetVer; }
	public void SetBeginnerMissionClearCount(int count)				{ m_beginnerMissionClearCount = count; }
	public int GetBeginnerMissionClearCount()						{ return m_beginnerMissionClearCount; }
	public Texture2D[] GetDefBanner()								{ return m_defBanner; }
	public EventResultData GetEVEEventResultData()					{ return m_eveEventResultData; }
	public bool GetEventDungeonDisplayNew()							{ return m_eventDungeonDisplayNew; }
	public EventPortalData GetEventPortalData()						{ return m_eventPortalData; }
	public string GetHelperVersion()								{ return m_helperVersion; }
	public int GetOverWriteLimitType()								{ return m_overwriteLimitType; }
	public SceneState GetPrevQuestScene()							{ return m_prevQuestScene; }
	public void ClearPrevQuestScene()								{ m_prevQuestScene = SceneState.NONE; }
	public PvnBestScoreData GetPvnBestScoreData()					{ return m_pvnBestScoreData; }
	public PvnUserResultData GetPvnUserResultData()					{ return pvnUserResultData; }
	public TowerDungeonData GetTowerDungeonData()					{ return m_towerDungeonData; }
	public ArrayList GetTutorialChoosingCardList()					{ return tutorialChoosingCardList; }
	public Texture2D[] GetTutorialChoosingCardTexture()				{ return tutorialChoosingCardTexture; }
	public RewardAdData GetResultAdData()							{ return m_rewardAdData; }
	public ResultAdImages GetResultAdImage()						{ return m_rewardAdImages; }
	public Dictionary<string, ResourceHolder> GetResHolderDictNavigator() { return m_resHolderDictNavigator; }
	public RaidRoomListData.RoomListInfo GetSelectRoomListInfo()	{ return m_selectRoomListInfo; }
	public string GetRaidSaveLog()									{ return m_raidSaveLog; }
	public int GetRematchQuestID()									{ return m_rematchQuestID; }
	public bool IsRaidAgainFlag()									{ return m_raidAgainFlag; }
	public RaidRoomData GetRematchRoomData()						{ return m_raidRematchRoomData; }
	public bool IsRematchHost()										{ return m_isRematchHost; }
	public void ActivateRematchHostFlag()							{ m_isRematchHost = true; }
	/// <summary>
	/// Any nonzero value means MVP.
	/// </summary>
	public void SetRaidMvpFlag(int isMvp)							{ m_isRaidMvp = isMvp != 0; }
	/// <summary>
	/// Null when there is no current quest step.
	/// </summary>
	public List<SingleQteData> GetSingleQteData()					{ return currentQuestStepData != null ? currentQuestStepData.singleQteList : null; }

	/// <summary>
	/// 再戦するクエストを今のクエストにする.
	/// </summary>
	public void SaveRematchQuestID()
	{
		// 0 when no quest is current.
		m_rematchQuestID = (currentQuestData != null) ? currentQuestData.id : 0;
	}

	public void RemoveSingleQteData(SingleQteData data)
	{
		if(GetSingleQteData() != null)
		{
			GetSingleQteData().Remove(data);
		}
	}

	public void SetPvnLastRank(int[] rank = null)
	{
		m_pvnLastRank = rank;
	}

	public void SetPvnData_JSON(JSONObject json)
	{
		m_pvnData = new PvnData();
		m_pvnData.json2Data(json);
	}

	public void UpdateVoteEvData(VoteEvData data)
	{
		m_voteEvData = data;
	}

	public bool isCompleteSubmissionArea()
	{
		return m_isCompleteSubmissionArea;
	}

	public void ResetCompleteSubmissionAreaFlag()
	{
		m_isCompleteSubmissionArea = false;
	}

	/// <summary>
	/// ステージのサブミッションのコンプ演出が終わった.
	/// エリアの全ステージがコンプしていれば、次はエリアのコンプ演出.
	/// </summary>
	public void ResetCompleteSubmissionStageID()
	{
		m_completeSubmissionStageId = 0;
		// Starts true only when at least one stage exists, so a null or empty stage list never
		// counts as a completed area. Any stage still at smState 0 then clears it.
		m_isCompleteSubmissionArea = stageDataList != null && stageDataList.Length > 0;
		if(stageDataList != null)
		{
			foreach(StageData stage in stageDataList)
			{
				if(stage != null && stage.smState == 0)
				{
					m_isCompleteSubmissionArea = false;
					break;
				}
			}
		}
	}

	/// <summary>
	/// ゴールドダンジョンのステージクリアの会話(エピローグ)を出して、終わったら次へ.
	/// </summary>
	private void SetClearStoryEpilogue(System.Action onEnd)
	{
		// The TalkStory prefab is placed under the GUI at z -410 before the talk opens.
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
		obj.transform.parent = GuiManager.transform;
		obj.transform.localPosition = new Vector3(0f, 0f, -410f);
		EL_Singleton<TalkStoryManager>.GetInstance().Open(string.Empty, gameObject, delegate {
			// The clear talk is wiped before onEnd runs, so a talk started by onEnd does not see
			// the old text.
			ClearStageClearTalk();
			if(onEnd != null)
			{
				onEnd();
			}
		}, true, stageClearTalkText, stageClearIsSkip);
	}

	// 結果の通信エラーのダイアログを閉じた: リトライ
	private void DelegateCloseNetworkErrorDialog(int result)
	{
		// The dialog's answer is not read. Closing the dialog always resends whichever request was
		// last stored in m_resultRequest.
		m_resultRequest();
	}

	public void ResetQuestButtonScene()
	{
		questButtonScene = SceneState.WORLD;
	}

	public void SetCheckTalkSctiptUiType(TAKLSCRIPT_UITYPE type)
	{
		m_talkScriptUiType = type;
	}

	public bool IsCheckTalkSctiptUiType()
	{
		return m_talkScriptUiType == TAKLSCRIPT_UITYPE.CLOSE;
	}

	/// <summary>
	/// フレンドを呼べるクエストか(通常・イベントのクエスト).
	/// </summary>
	public bool IsNeedHelperQuestMode()
	{
		// Only normal and event quests can call a friend.
		return m_questMode == QUEST_MODE.NORMAL || m_questMode == QUEST_MODE.EVENT;
	}

	/// <summary>
	/// 期限の切れていないフレンド.
	/// </summary>
	public HelperData[] GetHelpersWithoutExpired()
	{
		if(m_helpers == null)
		{
			return null;
		}
		int now = EL_Singleton<PlayersStatus>.GetInstance().GetServerTimeWithUnixTime();
		List<HelperData> list = new List<HelperData>();
		foreach(HelperData helper in m_helpers)
		{
			// An expireTime of zero or below means the helper never expires. Otherwise it must be
			// strictly later than server time: with now = 1000, expireTime 1000 is dropped and
			// 1001 is kept.
			if(helper != null && (helper.expireTime <= 0 || now < helper.expireTime))
			{
				list.Add(helper);
			}
		}
		// Null only when there are no helpers at all. If every helper has expired, the result is
		// an empty array.
		return list.ToArray();
	}

	public void DeleteHelpers()
	{
		m_helpers = null;
		m_nowHelperData = null;
	}

	/// <summary>
	/// クエストの途中の状態(フレンド、チート判定、リトライ)を消す.
	/// </summary>
	public void ResetQuestIntermediateData()
	{
		currentHelper = null;
		currentHelperJSONObject = null;
		currentHelperUserId = 0;
		currentHelpUserStatusData = null;
		currentHelpUserStatusJSONObject = null;
		cheatPattern = CheatPattern.None;
		m_quizCheatCount = 0;
		m_quizCheatStr = string.Empty;
		isRetry = false;
	}

	/// <summary>
	/// エリアイベントの期間外で、ワールドに戻すか.
	/// </summary>
	public bool IsNeedAreaEventGoToWorld(int result)
	{
		return result == VoteConsts.NETWORKREQUESTSTATUS_AREAEVENT_OUTOFTERM;
	}

	/// <summary>
	/// 今のエリアをイベントエリアとして取り出す(取り出すと消す).
	/// </summary>
	public AreaData PickUpTemporaryAreaData(bool isClear)
	{
		// When isClear is false this only peeks, and nextAreaData stays for the next caller.
		AreaData data = nextAreaData;
		if(isClear)
		{
			nextAreaData = null;
		}
		return data;
	}

	/// <summary>
	/// コニーイベントの情報を今のエリアに反映する(中身の更新).
	/// </summary>
	public void DelegateKonyEventData(KonyEventAreaData data)
	{
		if(currentAreaData != null)
		{
			currentAreaData.konyEventData = data;
		}
	}

	/// <summary>
	/// 通信の待ち(ロード中)にする.
	/// </summary>
	public void SetLoading(bool isLoading)
	{
		m_isLoading = isLoading;
	}

	/// <summary>
	/// エリアの背景がダウンロードしたマップ(アセットバンドル)か.
	/// </summary>
	public bool IsTalkBgMapDownload()
	{
		return currentAreaData != null && !string.IsNullOrEmpty(currentAreaData.bgAssetName);
	}

	/// <summary>
	/// 会話の後ろに背景の画像を出すか(ダウンロードしたマップは会話の後ろに出せない).
	/// </summary>
	public bool IsNeedTalkBackImg()
	{
		return IsTalkBgMapDownload();
	}

	/// <summary>
	/// エリアの会話のUIタイプ(1=MAP, 2=クエスト選択)か.
	/// </summary>
	public bool IsTalkStoryNewUI(int uiType)
	{
		return currentAreaData != null && currentAreaData.talkUiType == uiType;
	}

	/// <summary>
	/// イベントクエストのトップバナー(通常と2人協力)を読み込んでおく.
	/// </summary>
	public void LoadAllImagesOfEventQuest(System.Action onComplete)
	{
		List<string> pathList = new List<string>();
		// Paths already in the cache are not fetched again. The second check below also skips the
		// co-op banner when it uses the same path as the event banner, so no path is requested
		// twice.
		if(!string.IsNullOrEmpty(eventQuestTopBannerPath) && !dungeonDataBannerImageCache.ContainsKey(eventQuestTopBannerPath))
		{
			pathList.Add(eventQuestTopBannerPath);
		}
		if(!string.IsNullOrEmpty(m_coop2pEventTopBannnerPath) && !dungeonDataBannerImageCache.ContainsKey(m_coop2pEventTopBannnerPath) && !pathList.Contains(m_coop2pEventTopBannnerPath))
		{
			pathList.Add(m_coop2pEventTopBannnerPath);
		}
		// Nothing to fetch, so onComplete runs synchronously before this method returns.
		if(pathList.Count <= 0)
		{
			onComplete();
			return;
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(pathList, (int result, Texture2D[] textureArray) => {
			if(result < 0 || textureArray == null)
			{
				// Choosing No ends in the FATAL scene. Any other answer calls this method again,
				// which rebuilds the path list from the cache state at that moment.
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, delegate(int _result)
					{
						if(_result == DialogManager.RESULT_NO)
							ChangeScene(SceneState.FATAL);
						else
							LoadAllImagesOfEventQuest(onComplete);
					}
				);
				return;
			}
			// Texture i belongs to pathList[i]. The loop is bounded by both lengths, so if the
			// array is short, the remaining paths stay uncached and are requested again on the
			// next call.
			for(int i = 0; i < pathList.Count && i < textureArray.Length; i++)
			{
				dungeonDataBannerImageCache[pathList[i]] = textureArray[i];
			}
			// Read back from the cache rather than from textureArray, so a banner cached by an
			// earlier call is assigned as well.
			if(!string.IsNullOrEmpty(eventQuestTopBannerPath) && dungeonDataBannerImageCache.ContainsKey(eventQuestTopBannerPath))
			{
				eventQuestTopBanner = dungeonDataBannerImageCache[eventQuestTopBannerPath];
			}
			if(!string.IsNullOrEmpty(m_coop2pEventTopBannnerPath) && dungeonDataBannerImageCache.ContainsKey(m_coop2pEventTopBannnerPath))
			{
				m_coop2pEventTopBannerTexture = dungeonDataBannerImageCache[m_coop2pEventTopBannnerPath];
			}
			onComplete();
		}, 0, false);
	}

	/// <summary>
	/// モデルの子のマテリアルに、名前の合うテクスチャを貼る.
	/// </summary>
	public static void SetModelChildTexture(Transform parent, Texture2D[] textureList, int textureNum)
	{
		if(parent == null || textureList == null)
		{
			return;
		}
		// Passing true to GetComponentsInChildren includes inactive children, so hidden parts of
		// the model get textures too.
		foreach(Renderer renderer in parent.GetComponentsInChildren<Renderer>(true))
		{
			foreach(Material material in renderer.materials)
			{
				for(int i = 0; i < textureNum && i < textureList.Length; i++)
				{
					Texture2D texture = textureList[i];
					// Matches when the material name contains the texture name. Textures are tried
					// in array order, only the first textureNum are considered, and the first
					// match wins for each material.
					if(texture != null && material.name.IndexOf(texture.name) >= 0)
					{
						material.mainTexture = texture;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// クエスト開始時に保存したデッキと今のデッキを比べて、書き換えを見つける.
	/// </summary>
	public void CheckDeckParamMightCheatUser()
	{
		PlayersStatus playersStatus = EL_Singleton<PlayersStatus>.GetInstance();
		string deckStr = Game.SaveData.GetString(PlayersStatus.DECK_DATA_LS, string.Empty);
		if(userDeckDataList != null && !string.IsNullOrEmpty(deckStr))
		{
			JSONObject json = new JSONObject(deckStr);
			JSONObject lengthField = json.GetField("USER_DECK_LENGTH");
			// A missing USER_DECK_LENGTH field gives a length of 0, and then no cards are
			// compared.
			int length = (lengthField != null) ? (int)lengthField.n : 0;
			for(int i = 0; i < length && i < userDeckDataList.Count; i++)
			{
				UserDeckData card = (UserDeckData)userDeckDataList[i];
				JSONObject attackField = json.GetField("ATTACK" + i);
				// INIT_HPMAX is compared when the save has it; older entries fall back to HEALTH.
				JSONObject healthField = json.GetField(json.HasField("INIT_HPMAX" + i) ? "INIT_HPMAX" + i : "HEALTH" + i);
				if(card == null || attackField == null || healthField == null)
				{
					continue;
				}
				// Saved values are stored encoded, so they are decoded with GetDecryptionInt
				// before comparing with the live card.
				int attack = PlayersStatus.GetDecryptionInt((int)attackField.n);
				int health = PlayersStatus.GetDecryptionInt((int)healthField.n);
				// The live side follows the same preference: m_initHealth when it is set,
				// otherwise health.
				int nowHealth = (card.m_initHealth != null) ? (int)card.m_initHealth : (int)card.health;
				if((int)card.attack != attack)
				{
					// Flags are OR'd and never cleared here, so one mismatch marks the whole
					// quest. ResetQuestIntermediateData is what sets cheatPattern back to None.
					cheatPattern |= CheatPattern.AttackFalsification;
					// Each entry is appended as "id:saved/now,". For example, card 12 saved with
					// 300 attack and now at 350 adds "12:300/350,".
					attackMismatchLog += card.id + ":" + attack + "/" + (int)card.attack + ",";
				}
				if(nowHealth != health)
				{
					cheatPattern |= CheatPattern.MaxHPFalsification;
					maxHPMismatchLog += card.id + ":" + health + "/" + nowHealth + ",";
				}
			}
		}
		string log;
		// Runs even when no deck was saved, because the quiz status check does not depend on the
		// deck.
		if(playersStatus.HasQuizStatusValue() && !playersStatus.CheckQuizStatusValue(out log))
		{
			cheatPattern |= CheatPattern.QuizStatusValueMismatch;
			quizStatusLogMismatchLog = log;
		}
	}

	#endregion

	//--------------------------------------------------------------
	// BGM
	//--------------------------------------------------------------
	#region bgm

	/// <summary>
	/// 最後にエリアで鳴らしていたBGMに戻す.
	/// </summary>
	public void PlayLastAreaBgm()
	{
		// Without a valid saved area BGM, the main BGM plays instead.
		if(lastPlayAreaBgmParam != null && lastPlayAreaBgmParam.IsValid())
		{
			EL_Singleton<SoundManager>.GetInstance().PlayBgmWithParam(lastPlayAreaBgmParam);
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.Main);
		}
	}

	/// <summary>
	/// ワールドのBGM(配信されていればそれ)を鳴らす.
	/// </summary>
	public void PlayWorldBgm()
	{
		if(m_worldBGMParam != null && m_worldBGMParam.IsValid())
		{
			EL_Singleton<SoundManager>.GetInstance().PlayBgmWithParam(m_worldBGMParam);
		}
		else
		{
			EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.Main);
		}
	}

	/// <summary>
	/// チュートリアルの会話で使うボイスの一覧(会話スクリプトのDLVOICE).
	/// </summary>
	public List<string> getTutorialBgmList(Consts.TUTORIAL_ID tutorialId, string scriptName = "")
	{
		List<string> list = new List<string>();
		if(string.IsNullOrEmpty(scriptName))
		{
			// With no script name, the id is used as a number: tutorial id 3 reads
			// "Voice/voice_tutorial_3".
			scriptName = "tutorial_" + (int)tutorialId;
		}
		string[] lines = TalkStoryManager.readFileCSV("Voice/voice_" + scriptName);
		foreach(string line in lines)
		{
			string[] param = line.Split(',');
			// Only lines whose first field is exactly DLVOICE are used. Names are kept in order of
			// first appearance.
			if(param.Length > 1 && param[0] == "DLVOICE" && !string.IsNullOrEmpty(param[1]) && !list.Contains(param[1]))
			{
				list.Add(param[1].Trim());
			}
		}
		return list;
	}

	#endregion

	//--------------------------------------------------------------
	// ガチャ
	//--------------------------------------------------------------
	#region gacha

	public ArrayList GetGachaDataList()				{ return gachaDataList; }
	public ArrayList GetGachaBannerDataList()		{ return gachaBannerDataList; }
	public Texture2D[] GetGachaBannerDataTexture()	{ return gachaBannerDataTexture; }
	public GachaEventData GetEventGachaData()		{ return m_eventGachaData; }
	public Texture2D GetEventGachaRibbonTexture()	{ return m_eventGachaRibbonTexture; }
	public bool IsGachaFree()						{ return m_gachaFree; }

	public GachaData SearchGachaDataByID(int gachaId)
	{
		return SearchGachaDataByGachaID((Consts.GACHA_ID)gachaId);
	}

	/// <summary>
	/// マルチイベントガチャの表示用データをガチャ情報IDで探す.
	/// </summary>
	public GachaEventDisplayData SearchMultiEventGachaDisplayData(string evGachaMultiInfoId)
	{
		if(m_multiEventGachaDisplayDataList == null)
		{
			return null;
		}
		foreach(GachaEventDisplayData displayData in m_multiEventGachaDisplayDataList)
		{
			if(displayData != null && displayData.data != null && displayData.data.evGachaMultiInfoId == evGachaMultiInfoId)
			{
				return displayData;
			}
		}
		return null;
	}

	/// <summary>
	/// ガチャIDからマルチイベントガチャの表示用データを探す.
	/// </summary>
	public GachaEventDisplayData SearchGachaEventDisplayDataByID(int gachaId)
	{
		GachaData gachaData = SearchGachaDataByID(gachaId);
		if(gachaData == null)
		{
			return null;
		}
		return SearchMultiEventGachaDisplayData(gachaData.evGachaMultiInfoId);
	}

	/// <summary>
	/// ガチャ情報IDのユーザーのガチャ状態.
	/// </summary>
	public GachaUserStatus SearchGachaUserStatusData(string evGachaMultiInfoId)
	{
		if(m_gachaUserStatusList == null)
		{
			return null;
		}
		foreach(GachaUserStatus status in m_gachaUserStatusList)
		{
			if(status != null && status.evGachaMultiInfoId == evGachaMultiInfoId)
			{
				return status;
			}
		}
		return null;
	}

	public void ReleaseGachaDownloadDelegate()
	{
		m_OnFinishedMultiEventResourceDownloadDelegate = null;
		m_OnFinishedEventResourceDownloadByChangeCardDelegate = null;
		m_OnFinishedCrystalResourceDownloadDelegate = null;
		m_OnFinishedCrystalResourceDownloadByChangeCardDelegate = null;
	}

	/// <summary>
	/// ガチャ一覧のリクエストが終了した時に呼び出されるデリゲート.
	/// </summary>
	public void DelegateGachaDataList(int result, bool free, ArrayList _gachaDataList, UserStatusData userStatusData, string _gachaInfo, ArrayList cardDataArrayList, GachaEventData evGachaData, ArrayList _gachaBannerDataList, ArrayList multiEventGachaList, ArrayList gachaUserStatusList, GachaProbInfo probInfo, GachaExplainData explainData, GachaNewData gachaNewData, List<GachaTabInfoData> gachaTabInfoDataList, int tutorialTenShotID, GachaMenuNew.GACHATAB tagIdx)
	{
		// On failure none of the held gacha data is replaced. Retrying requests the whole list
		// again with this same delegate.
		if(result < 0)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, delegate(int _result)
				{
					if(_result == DialogManager.RESULT_NO)
						ChangeScene(SceneState.FATAL);
					else
						NetworkRequestManager.GetInstance().requestGachaListData(DelegateGachaDataList);
				}
			);
			return;
		}

		EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(userStatusData);
		m_gachaFree = free;
		// A null list is replaced with an empty one, because RequestGachaIconTexture walks it
		// without a null check.
		gachaDataList = (_gachaDataList != null) ? _gachaDataList : new ArrayList();
		gachaInfo = _gachaInfo;
		gachaCardDataArrayList = cardDataArrayList;
		m_eventGachaData = evGachaData;
		gachaBannerDataList = _gachaBannerDataList;
		m_gachaUserStatusList = gachaUserStatusList;
		m_gachaProbInfo = probInfo;
		m_gachaExplainData = explainData;
		m_GachaNewData = gachaNewData;
		m_GachaTabInfoDataList = gachaTabInfoDataList;
		m_TutorialTenShotID = (Consts.GACHA_ID)tutorialTenShotID;
		m_CurrentGachaTab = tagIdx;

		// Rebuilt from scratch on every response, so stale display data and the old index do not
		// carry over into a new list.
		m_multiEventGachaDisplayDataList = new List<GachaEventDisplayData>();
		if(multiEventGachaList != null)
		{
			foreach(GachaEventData eventData in multiEventGachaList)
			{
				GachaEventDisplayData displayData = new GachaEventDisplayData();
				displayData.data = eventData;
				m_multiEventGachaDisplayDataList.Add(displayData);
			}
		}
		m_multiEventGachaIndex = 0;

		// Loading runs as a chain: banners, then button icons, then event gacha images, then
		// CheckDownloadGachaResource. An empty step skips straight to the next one, and a failed
		// step retries only itself.
		RequestGachaBannerTexture();
	}

	// ガチャのバナー画像
	private void RequestGachaBannerTexture()
	{
		List<string> pathList = new List<string>();
		if(gachaBannerDataList != null)
		{
			foreach(GachaBannerData banner in gachaBannerDataList)
			{
				// For example, a banner img of "abc" is fetched from "gacha/banner/abc.png". The
				// resulting textures follow the order of gachaBannerDataList.
				pathList.Add("gacha/banner/" + banner.img + ".png");
			}
		}
		if(pathList.Count <= 0)
		{
			RequestGachaIconTexture();
			return;
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(pathList, (int result, Texture2D[] textureArray) => {
			if(result < 0)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, delegate(int _result)
					{
						if(_result == DialogManager.RESULT_NO)
							ChangeScene(SceneState.FATAL);
						else
							RequestGachaBannerTexture();
					}
				);
				return;
			}
			// The old textures are destroyed only after a successful fetch. A failed retry keeps
			// the previous banners.
			Utils.DestroyTexture(ref gachaBannerDataTexture);
			gachaBannerDataTexture = textureArray;
			RequestGachaIconTexture();
		}, 0, false);
	}

	// ガチャボタンのアイコン画像(GachaMenu が並べるボタン画像のあるガチャの順)
	private void RequestGachaIconTexture()
	{
		List<string> pathList = new List<string>();
		// Gachas without an imageName are skipped, so the icon array is shorter than gachaDataList
		// and follows only the gachas that have an image.
		foreach(GachaData gacha in gachaDataList)
		{
			if(!string.IsNullOrEmpty(gacha.imageName))
			{
				pathList.Add("gacha/button/" + gacha.imageName + ".png");
			}
		}
		if(pathList.Count <= 0)
		{
			RequestEventGachaTexture();
			return;
		}
		NetworkRequestManager.GetInstance().requestImagesByPath(pathList, (int result, Texture2D[] textureArray) => {
			if(result < 0)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, delegate(int _result)
					{
						if(_result == DialogManager.RESULT_NO)
							ChangeScene(SceneState.FATAL);
						else
							RequestGachaIconTexture();
					}
				);
				return;
			}
			Utils.DestroyTexture(ref gachaCardIconTexture);
			gachaCardIconTexture = textureArray;
			RequestEventGachaTexture();
		}, 0, false);
	}

	// GachaMenu のイベントガチャ(ポイント制、多言語)の表示画像 (GachaMenuNew はイベントのタブを開く時に読む)
	private void RequestEventGachaTexture()
	{
		// When the new gacha screen is on (getIsNewGacha() == 1) or there is no event gacha, the
		// event images are skipped.
		if(EL_Singleton<PlayersStatus>.GetInstance().getIsNewGacha() == 1 || !HasEventGacha())
		{
			CheckDownloadGachaResource();
			return;
		}
		// The flag ensures CheckDownloadGachaResource runs once even if PrepareMultiEventGacha
		// calls back more than once.
		bool isFinished = false;
		PrepareMultiEventGacha((bool isSuccess) => {
			if(!isFinished)
			{
				isFinished = true;
				CheckDownloadGachaResource();
			}
		});
	}

	#endregion

	//--------------------------------------------------------------
	// ギルド(PvN)
	//--------------------------------------------------------------
	#region guild

	public Texture2D GetPvnEvBanner()						{ return m_texPvnEvBanner; }
	public Texture2D GetPvnEvLogoBanner()					{ return m_texPvnEvLogoBanner; }
	public Texture2D GetPvnEvOBanner()						{ return m_texPvnEvOBanner; }
	public List<Texture2D> GetPvnEvPersonalBanner()			{ return m_texPvnEvPersonalBanner; }
	public PvnEventPresent GetPvnEvPresent()				{ return pvnEvPresent; }
	public Texture2D GetPvnEvPresentBanner()				{ return m_texPvnEvPresentBanner; }
	public List<PvnEventPresentPersonalData> GetPvnEvPresentPersonal() { return m_pvnEvPresentPersonal; }
	public PvnEventPresentTotalData GetPvnEvPresentTotal()	{ return m_pvnEvPresentTotal; }
	public Texture2D GetPvnEvTotalBanner()					{ return m_texPvnEvTotalBanner; }
	public PvnEventPresentTotalData GetPvnEvTeamPresent()	{ return m_pvnEvTeamPresent; }
	public Texture2D GetPvnEvTeamPresentBanner()			{ return m_texPvnEvTeamPresent; }
	public bool IsOpenedPvnOlympicShop()					{ return m_isOpenedPvnOlyShop; }
	public int GetPvnOlyShopId()							{ return m_pvnOlyShopId; }
	public int GetPvnOlyShopPoint()							{ return m_pvnOlyShopPoint; }

	/// <summary>
	/// ギルド情報のリクエストが終了した時に呼び出されるデリゲート.
	/// </summary>
	public void DelegateGuildInfo(int result, NetworkRequestManager.GuildInfoData data)
	{
		// The retry uses whatever currentAreaId holds at the time the dialog closes.
		if(result < 0 || data == null)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE.OTHER_IMAGES, result, delegate(int _result)
				{
					if(_result == DialogManager.RESULT_NO)
						ChangeScene(SceneState.FATAL);
					else
						NetworkRequestManager.GetInstance().requestGuildInfo(EL_Singleton<PlayersStatus>.GetInstance().currentAreaId, DelegateGuildInfo);
				}
			);
			return;
		}

		EL_Singleton<PlayersStatus>.GetInstance().SetUserStatusData(data.userStatusData);
		m_guildMasterData = data.guildMasterData;
		m_pvnData = data.pvnData;
		pvnEvData = data.pvnEvData;
		pvnOlyEvData = data.pvnOlyEvData;
		pvnEvPresent = data.pvnEvPresent;
		m_pvnEvPresentPersonal = data.pvnEvPersonal;
		m_pvnEvPresentTotal = data.pvnEvTotal;
		m_pvnEvTeamPresent = data.pvnEvTeamPresent;
		m_pvnEndingTalkData = data.endingTalkData;
		m_isOpenedPvnOlyShop = data.isOpenedPvnOlyShop;
		m_pvnOlyShopId = data.pvnOlyShopId;
		m_pvnOlyShopPoint = data.pvnOlyShopPoint;

		requestLoadGuildBannerImage();
	}

	/// <summary>
	/// PvNで取得した相手のアイコン画像を破棄する.
	/// </summary>
	public void ReleasePvnMatchUserTexture()
	{
		Utils.DestroyTexture(ref m_pvnMatchUserTexture);
	}

	#endregion

	//--------------------------------------------------------------
	// 共闘
	//--------------------------------------------------------------
	#region raid

	/// <summary>
	/// 共闘の戦闘貢献度のランキングを使うか(判定機のクエストはスコア順).
	/// </summary>
	public bool IsEnableRaidRanking()
	{
		// Defense line battles are ranked by score instead of battle contribution.
		return !IsDefenseLineBattle();
	}

	/// <summary>
	/// 防衛線バトルのクエストか.
	/// </summary>
	public bool IsDefenseLineBattle()
	{
		return currentQuestData != null && currentQuestData.additionalEventType == (int)QuestData.AdditionalEventType.DefenseLineBattle;
	}

	/// <summary>
	/// ドロップイベントのUIを出すクエストか.
	/// </summary>
	public bool IsEventDropUiDraw()
	{
		return currentQuestData != null && currentQuestData.IsEventDropUiDraw();
	}

	/// <summary>
	/// 敵から受けているバフ(恐怖、ゾンビ、SS奪取)の状態をカードに作る.
	/// 中断から戻った時は保存したバフから作り直す.
	/// </summary>
	private void CreateBuffEffectByRelationalBetweenCardAndEnemy()
	{
		DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
		if(deckManager == null)
		{
			return;
		}
		foreach(Card card in deckManager.GetCardListAll())
		{
			if(card == null)
			{
				continue;
			}
			// Every buff builds its state again from its own type. This is how state saved before
			// an interruption is rebuilt on return.
			foreach(Card.Buff buff in card.buffs)
			{
				buff.CreateBuffState(buff.type, card);
			}
		}
	}

	/// <summary>
	/// 共闘の敵の演出データを取得する.
	/// </summary>
	public void RequestAnimEventData(int id, System.Action onComplete)
	{
		NetworkRequestManager.GetInstance().RequestRaidEnemyEventData(id, (int result, RaidAnimEventData data) => {
			if(result < 0)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.POPUP_KIND.CLOSE_AND_RETRY, result, (_result) => {
					if(_result == DialogManager.SELECT_RESULT_NO)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						RequestAnimEventData(id, onComplete);
					}
				});
				return;
			}
			m_raidAnimEvData = data;
			if(onComplete != null)
			{
				onComplete();
			}
		});
	}

	/// <summary>
	/// 共闘のクエストで使うアセット(敵、カメラ、マップ、SE、アバター、限定アセット)を読み込む.
	/// </summary>
	public void RequestDownloadRaidAssetData(QuestData quest, ResourceManager.DelegateComplete onComplete)
	{
		List<LoadCommand> commands = new List<LoadCommand>();
		// Each version list is indexed alongside its name list, so it must be at least as long as
		// the name list.
		for(int i = 0; i < quest.enemyAnimAssetNameList.Length; i++)
		{
			commands.Add(new LoadCommand("rea_" + quest.enemyAnimAssetNameList[i], quest.enemyAnimVersionIdList[i]));
		}
		for(int i = 0; i < quest.enemyModelAssetNameList.Length; i++)
		{
			commands.Add(new LoadCommand("rem_" + quest.enemyModelAssetNameList[i], quest.enemyModelVersionIdList[i]));
		}
		if(quest.hasAIScriptAsset)
		{
			for(int i = 0; i < quest.aiScriptAssetNameList.Length; i++)
			{
				commands.Add(new LoadCommand("rai_" + quest.aiScriptAssetNameList[i], quest.aiScriptVersionIdList[i]));
			}
		}
		if(quest.raidRepopEnemyAssetBundleDataList != null)
		{
			foreach(QuestData.RaidRepopEnemyAssetBundleData repop in quest.raidRepopEnemyAssetBundleDataList)
			{
				// Every repop entry always adds animation, model and AI script, whatever
				// hasAIScriptAsset says.
				commands.Add(new LoadCommand("rea_" + repop.enemyAnimAssetName, repop.enemyAnimVersionId));
				commands.Add(new LoadCommand("rem_" + repop.enemyModelAssetName, repop.enemyModelVersionId));
				commands.Add(new LoadCommand("rai_" + repop.aiScriptAssetName, repop.aiScriptVersionId));
			}
		}
		commands.Add(new LoadCommand("rcm_" + quest.camAnimAssetName, quest.camAnimVersionId));
		commands.Add(new LoadCommand("rbm_" + quest.battleMapAssetName, quest.battleMapVersionId));
		if(quest.hasAssetSE)
		{
			commands.Add(new LoadCommand("rse_" + quest.seAssetName, quest.seAssetVersionId));
		}
		if(quest.hasAvatarModelAsset)
		{
			commands.Add(new LoadCommand("ram_" + quest.avatarModelAssetName, quest.avatarModelVersionId));
		}
		if(quest.raidExtraAssetData != null && quest.raidExtraAssetData.elementsDataList != null)
		{
			foreach(RaidExtraAssetData.ElementsData elementsData in quest.raidExtraAssetData.elementsDataList)
			{
				if(elementsData == null)
				{
					continue;
				}
				string prefix = string.Empty;
				// A type other than 1, 2 or 3 leaves the prefix empty, and the bare asset name is
				// loaded.
				switch(elementsData.type)
				{
				case 1: prefix = "eact_"; break;
				case 2: prefix = "es_"; break;
				case 3: prefix = "uip_"; break;
				}
				commands.Add(new LoadCommand(prefix + elementsData.assetName, elementsData.assetVer));
			}
		}
		EL_Singleton<ResourceManager>.GetInstance().Load(commands, onComplete, null, null);
	}

	/// <summary>
	/// 共闘の戦闘用に読み込んだアセットを破棄する.
	/// </summary>
	/// <param name="isKeepBattleMap">戦闘中なのでバトルマップとカメラは残す</param>
	public void ReleaseRaidAssetAllForBattle(bool isKeepBattleMap)
	{
		// Lists are disposed and cleared but kept as objects. Single holders are disposed and set
		// to null.
		DisposeResourceHolderList(ref ResourceHolderEnemyAnimationList);
		DisposeResourceHolderList(ref ResourceHolderEnemyModelList);
		DisposeResourceHolderList(ref ResourceHolderAIScriptList);
		ResourceManager.DisposeResourceHolder(ref ResourceHolderRepopEnemyAnimationDict);
		ResourceManager.DisposeResourceHolder(ref ResourceHolderRepopEnemyModelDict);
		ResourceManager.DisposeResourceHolder(ref ResourceHolderRepopAIScriptDict);
		ResourceManager.DisposeResourceHolder(ref ResourceHolderExtraAssetDict);
		DisposeResourceHolder(ref ResourceHolderSe);
		if(!isKeepBattleMap)
		{
			// a member that comes into the battle (RaidBattleParty.AddUser) takes its avatar from this model
			DisposeResourceHolder(ref ResourceHolderAvatarModel);
			DisposeResourceHolder(ref ResourceHolderBattleMap);
			DisposeResourceHolder(ref ResourceHolderCameraAnimation);
			// The enemy event data is dropped only together with the map. When the map is kept,
			// m_raidAnimEvData stays as well.
			m_raidAnimEvData = null;
		}
	}

	private static void DisposeResourceHolder(ref ResourceHolder holder)
	{
		if(holder != null)
		{
			holder.Dispose();
			// Setting the field to null after Dispose makes a second call a no-op.
			holder = null;
		}
	}

	private static void DisposeResourceHolderList(ref List<ResourceHolder> list)
	{
		if(list == null)
		{
			return;
		}
		foreach(ResourceHolder holder in list)
		{
			if(holder != null)
			{
				holder.Dispose();
			}
		}
		// The list object is kept and cleared, so anyone holding the same reference also sees it
		// empty.
		list.Clear();
	}

	/// <summary>
	/// 共闘のバトルを最初からやり直す(再接続).
	/// </summary>
	public void RestartRaidBattle()
	{
		ChangeScene(SceneState.REBOOT_RAID_BATTLE);
	}

	/// <summary>
	/// デッキ(複数)を取り直す.
	/// </summary>
	public void RequestMultiDeckData(System.Action onComplete)
	{
		NetworkRequestManager.GetInstance().requestUserMultiDeckData(AbstractNetworkAction.userId, (int result, int _mainDeckNo, UserDeckData[][] decks) => {
			if(result < 0 || decks == null)
			{
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.POPUP_KIND.CLOSE_AND_RETRY, result, (_result) => {
					if(_result == DialogManager.SELECT_RESULT_NO)
					{
						ChangeScene(SceneState.FATAL);
					}
					else
					{
						RequestMultiDeckData(onComplete);
					}
				});
				return;
			}
			SetUserMultiDeckData(decks);
			SetMainDeckNo(_mainDeckNo);
			// The deck limit is set to the number of decks the server returned.
			SetMaxDeckNum(decks.Length);
			if(onComplete != null)
			{
				onComplete();
			}
		});
	}

	//--- シャウト ---
	public void SetShoutTexture(int id, Texture2D texture)
	{
		// Replaces any entry already held under this id.
		m_shoutTextureDict[id] = texture;
	}

	public Texture2D GetShoutTextureByID(int id)
	{
		Texture2D texture;
		return m_shoutTextureDict.TryGetValue(id, out texture) ? texture : null;
	}

	public void ReleaseShoutTextureByID(int id)
	{
		Texture2D texture;
		if(m_shoutTextureDict.TryGetValue(id, out texture))
		{
			// The texture is destroyed before its entry is removed, so nothing in the dictionary
			// points at a destroyed texture.
			Utils.DestroyTexture(ref texture);
			m_shoutTextureDict.Remove(id);
		}
	}

	public void ReleaseShoutTexture()
	{
		// Thumbnails are not released here; ReleaseEventShoutThumbnailTexture handles them
		// separately.
		ReleaseTextureDict(m_shoutTextureDict);
		ReleaseTextureDict(m_eventShoutTextureDict);
	}

	public void SetEventShoutImg(Dictionary<int, Texture2D> dict)
	{
		// The old textures are destroyed even when dict is null. In that case the old dictionary
		// stays in place, now empty.
		ReleaseTextureDict(m_eventShoutTextureDict);
		if(dict != null)
		{
			m_eventShoutTextureDict = dict;
		}
	}

	public void SetEventShoutThumbnailImg(Dictionary<int, Texture2D> dict)
	{
		ReleaseTextureDict(m_eventShoutThumbnailTextureDict);
		if(dict != null)
		{
			m_eventShoutThumbnailTextureDict = dict;
		}
	}

	/// <summary>
	/// イベントシャウトの画像(無ければサムネイル).
	/// </summary>
	public Texture2D GetEventShoutTextureByID(int id)
	{
		Texture2D texture;
		if(m_eventShoutTextureDict.TryGetValue(id, out texture))
		{
			return texture;
		}
		// Falls back to the thumbnail when the full image is not held, and returns null when
		// neither is.
		return m_eventShoutThumbnailTextureDict.TryGetValue(id, out texture) ? texture : null;
	}

	public void ReleaseEventShoutThumbnailTexture()
	{
		ReleaseTextureDict(m_eventShoutThumbnailTextureDict);
	}

	private static void ReleaseTextureDict(Dictionary<int, Texture2D> dict)
	{
		foreach(Texture2D texture in dict.Values)
		{
			// A foreach variable cannot be passed by ref, so it is copied to a local first.
			Texture2D tex = texture;
			Utils.DestroyTexture(ref tex);
		}
		dict.Clear();
	}

	#endregion

	//--------------------------------------------------------------
	// URLスキームのフレンド申請
	//--------------------------------------------------------------
	#region url_scheme

	/// <summary>
	/// URLスキームで来たフレンド申請を、先頭から1件送る.
	/// </summary>
	private void SendFriendMutualFollowRequest()
	{
		List<QueryDataBase> list = GetUrlSchemeFriendFollowQueryDataList();
		// Does nothing when there is no queued request, or when the first entry is null.
		if(list == null || list.Count < 1 || list[0] == null)
		{
			return;
		}
		UrlSchemeAnalyzer analyzer = new UrlSchemeAnalyzer(list[0].GetRawUrlString());
		// The entry is removed before sending, so the next call moves on to the next request. A
		// failed send adds it back.
		RemoveUrlSchemeFriendFollowQueryDataListFirstCollection();
		NetworkRequestManager.GetInstance().requestFriendMutualFollow(analyzer, (int result, int resultu) => {
			if(result < 0)
			{
				// 送れなかったので次のシーン切り替えで送り直す
				AddUrlSchemeFriendFollowQueryDataList(analyzer.GetQueryData());
			}
		});
	}

	#endregion
}
