/*
 * Holds world, area, quest, event and battle state for the GameManager singleton, so that scenes
 * can hand data to each other. Most members are setter and getter pairs on one field: a value
 * stays until the next set, and a getter returns whatever was last stored, or the field's initial
 * value if nothing was set. A few members derive results: they filter or group the quest list by
 * difficulty, step through difficulty modes, fall back to PlayersStatus for the user's difficulty,
 * and look up special panels by group id. A queue of friend-follow URL entries is loaded from save
 * data on first access and kept free of duplicates. Texture arrays are replaced by first passing
 * the previous array to Utils.DestroyTexture.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// ゲームマネージャ
/// ゲーム全体で使うシングルトンデータを管理
/// </summary>
using System.Collections.Generic;


public partial class GameManager : EL_Singleton<GameManager> {

	/// <summary>
	/// 送信予約ポストフラグ 
	/// 送信予約になったポストがあるかどうかの判定用です
	/// </summary>
	public bool SubmissionPostFlag
	{
		get { return m_submissionPostFlag; }
		set { m_submissionPostFlag = value; }
	}

	/// <summary>
	/// ワールドコンテストのイベントIDを返す
	/// </summary>
	public int WorldContestId { get { return m_worldContestId; } }

	/// <summary>
	/// ワールドコンテストのバナー画像名を返す
	/// </summary>
	public string WorldContestButtonIconName { get { return m_worldContestButtonIconName; } }

	/// <summary>
	/// 大型レイドイベント中にワールドから戦闘部屋への移動時に警告表示の判定をする
	/// </summary>
	public bool NeedNotificationRaidMoveFlag
	{
		get { return m_needNotificationRaidMoveFlag; }
		set { m_needNotificationRaidMoveFlag = value; }
	}

	/// <summary>
	/// ワールドを初めて開いた時のエフェクトに使用するファイル名
	/// </summary>
	public string FirstWorldOpenEffect { get { return m_firstWorldOpenEffect; } }
	/// <summary>
	/// ワールドを初めて開いた時のエフェクトを切り替えるためのバージョン情報
	/// </summary>
	public int FirstWorldOpenEffectVersion { get { return m_firstWorldOpenEffectVersion; } }

	/// <summary>
	/// チュートリアルの時にワールドにアクセスされた時は固定座標を利用する
	/// </summary>
	public bool IsEnableCustomWorldViewPoint {get {return m_isEnableCustomWorldViewPoint;}}
	/// <summary>
	/// チュートリアル中の戦闘部屋用X座標
	/// </summary>
	public float WorldViewPointX { get { return m_worldViewPointX; } }

	public WorldDownloadInfo GetWorldDownloadInfo()
	{
		return m_worldDownloadInfo;
	}

	/// <summary>
	/// Returns the stored ArrayList itself, not a copy, so any edit made through the result is seen
	/// by every later caller.
	/// </summary>
	public ArrayList GetAreaDataList ()
	{
		return areaDataList;
	}
	/// <summary>
	/// Keeps the caller's ArrayList by reference without copying or null checks; the caller should
	/// not reuse that list for other data afterwards.
	/// </summary>
	public void SetAreaDataList(ArrayList _areaDataList)
	{
		areaDataList = _areaDataList;
	}

	public ArrayList GetEventQuestAreaList()
	{
		return eventQuestAreaList;
	}
	/// <summary>
	/// Replaces the event quest area list wholesale; like the other list setters here, it accepts
	/// null and stores it unchanged.
	/// </summary>
	public void SetEventQuestAreaList(ArrayList _eventQuestAreaList)
	{
		eventQuestAreaList = _eventQuestAreaList;
	}

	/// <summary>
	/// This and the next two setters swap in the whole List reference; none of them merges with or
	/// clears the previous contents.
	/// </summary>
	public void SetWorldObjectBannerList( System.Collections.Generic.List<WorldObjectBannerData> _list )
	{
		worldObjectBannerDataList = _list;
	}

	public void SetWorldWebViewIconDataList( System.Collections.Generic.List<WorldWebViewIconData> _list )
	{
		worldWebViewIconDataList = _list;
	}

	public void SetWorldItemShopDataList(System.Collections.Generic.List<WorldItemShopData> _list)
	{
		worldItemShopDataList = _list;
	}

	public System.Collections.Generic.List<DungeonData> GetDungeonDataList()
	{
		return dungeonDataList;
	}

	/// <summary>
	/// The dungeon list is shared by reference with the caller, and GetDungeonDataList returns that
	/// same list object.
	/// </summary>
	public void SetDungeonDataList(System.Collections.Generic.List<DungeonData> list)
	{
		dungeonDataList = list;
	}

	public System.Collections.Generic.List<MemoirsData> GetMemoirsList()
	{
		return memoirsList;
	}

	/// <summary>
	/// Writes memoirsList, the same field GetMemoirsList reads, even though the two method names
	/// differ.
	/// </summary>
	public void SetAreaMemoirsList(System.Collections.Generic.List<MemoirsData> list)
	{
		memoirsList = list;
	}

	public System.Collections.Generic.List<BannerData> GetEventBannerList()
	{
		return bannerDataList;
	}
	
	/// <summary>
	/// Returns the banner texture array as stored; the array and its textures are shared with the
	/// caller.
	/// </summary>
	public Texture2D[] GetEventBannerTexture()
	{
		return bannerTextureArray;
	}

	public Texture2D GetRaidBannerTexture()
	{
		return m_raidBannerTexture;
	}

	/// <summary>
	/// A missing event id counts as not tapped, so the result is false; for a present id it returns
	/// the stored bool. Example: with the map holding one id mapped to true, that id gives true and
	/// any other id gives false.
	/// </summary>
	public bool IsQuestBannerTap( string eventId )
	{
		if( !m_IsquestBannerTap.ContainsKey( eventId ) )
			return false;

		return m_IsquestBannerTap[ eventId ];
	}

	/// <summary>
	/// Replaces the whole tap map; keys absent from the new dictionary go back to reporting false
	/// through IsQuestBannerTap.
	/// </summary>
	public void SetQuestBannerTap(System.Collections.Generic.Dictionary<string,bool> list)
	{
		m_IsquestBannerTap = list;
	}

	public SoundManager.BgmParam GetWorldBGM()
	{
		return m_worldBGMParam;
	}

	public void setPreviousScene(PreviousScene value)
	{
		m_PreviousScene = value;
	}

	public PreviousScene getPreviousScene()
	{
		return m_PreviousScene;
	}

	/// <summary>
	/// Records whether the flow came from the deck scene; the flag stays set until it is written
	/// again.
	/// </summary>
	public void setIsFromeDeckScene(bool value)
	{
		m_IsFromDeckScene = value;
	}

	public bool getIsFromeDeckScene()
	{
		return m_IsFromDeckScene;
	}

	/// <summary>
	/// The index setters below store plain ints without checking them against any stage, quest or
	/// room list, so the reader must range-check before indexing.
	/// </summary>
	public void setNowSelectedDeckNo(int value)
	{
		m_NowSelectedDeckNo = value;
	}

	public int getNowSelectedDeckNo()
	{
		return m_NowSelectedDeckNo;
	}

	public void setNowStageIndex(int value)
	{
		m_NowStageIndex = value;
	}

	public int getNowStageIndex()
	{
		return m_NowStageIndex;
	}

	public void setNowQuestIndex(int value)
	{
		m_NowQuestIndex = value;
	}

	public int getNowQuestIndex()
	{
		return m_NowQuestIndex;
	}

	public void setNowMRRoomIndex(int value)
	{
		m_NowMRRoomIndex = value;
	}

	public int getNowMRRoomIndex()
	{
		return m_NowMRRoomIndex;
	}

	public void setIsEvent(bool value)
	{
		m_IsEvent = value;
	}

	public bool getIsEvent()
	{
		return m_IsEvent;
	}

	/// <summary>
	/// Goes with setOpenAfterClearAreaData: this flag says an area should open after a clear, and
	/// that method supplies which area.
	/// </summary>
	public void setIsOpenAreaAfterClear(bool value)
	{
		m_IsOpenAreaAfterClear = value;
	}

	public bool getIsOpenAreaAfterClear()
	{
		return m_IsOpenAreaAfterClear;
	}

	public void setOpenAfterClearAreaData(AreaData value)
	{
		m_OpenAfterClearAreaData = value;
	}

	public AreaData getOpenAfterClearAreaData()
	{
		return m_OpenAfterClearAreaData;
	}

	/// <summary>
	/// Each event-data pair from here on stores and returns one object reference; the last set
	/// wins, and no getter validates or clears the value.
	/// </summary>
	public void setActScoreEventTop(ActScoreEventTop actScoreEventTop)
	{
		m_ActScoreEventTop = actScoreEventTop;
	}

	public ActScoreEventTop getActScoreEventTop()
	{
		return m_ActScoreEventTop;
	}
	
	public void setActScoreEventTopWithRewardItemData(ActScoreEventTopWithRewardItemData actScoreEventTopWithRewardItemData)
	{
		m_ActScoreEventTopWithRewardItemData = actScoreEventTopWithRewardItemData;
	}
	
	public ActScoreEventTopWithRewardItemData getActScoreEventTopWithRewardItemData()
	{
		return m_ActScoreEventTopWithRewardItemData;
	}
	
	public void SetCollectTreasureEventTop( CollectTreasureEventTop collectTreasureEventTop )
	{
		m_CollectTreasureEventTop = collectTreasureEventTop;
	}
	
	public CollectTreasureEventTop GetCollectTreasureEventTop()
	{
		return m_CollectTreasureEventTop;
	}
	
	public void SetMassiveRaidEventTopData(MassiveRaidEventTopData massiveRaidEventTopData)
	{
		m_massiveRaidEventTopData = massiveRaidEventTopData;
	}
	
	public MassiveRaidEventTopData GetMassiveRaidEventTopData()
	{
		return m_massiveRaidEventTopData;
	}
	
	public void SetMassiveRaidEventInfoData(MassiveRaidEventInfoData massiveRaidEventInfoData)
	{
		m_massiveRaidEventInfoData = massiveRaidEventInfoData;
	}
	
	public MassiveRaidEventInfoData GetMassiveRaidEventInfoData()
	{
		return m_massiveRaidEventInfoData;
	}
	
	public void SetAreaAwakeFacilityEventData(AreaAwakeFacilityEventData areaAwakeFacilityEventData)
	{
		m_areaAwakeFacilityEventData = areaAwakeFacilityEventData;
	}
	
	public AreaAwakeFacilityEventData GetAreaAwakeFacilityEventData()
	{
		return m_areaAwakeFacilityEventData;
	}
	public void setBattleShipData( BattleShipData data )
	{
		m_battleShipData = data;
	}
	
	public BattleShipData getBattleShipData()
	{
		return m_battleShipData;
	}
	
	public void setAceKillCountData( AceKillCountData data )
	{
		m_aceKillCountData = data;
	}
	
	public AceKillCountData getAceKillCountData()
	{
		return m_aceKillCountData;
	}
	
	public void setEventRuleBannerData(EventRuleBannerData data)
	{
		m_eventRuleBannerData = data;
	}
	
	public EventRuleBannerData getEventRuleBannerData()
	{
		return m_eventRuleBannerData;
	}
	
	public void SetEventExtentionTopData(EventExtentionTopData data)
	{
		m_eventExtentionTopData = data;
	}
	
	public EventExtentionTopData GetEventExtentionTopData()
	{
		return m_eventExtentionTopData;
	}
	
	public void SetMarelessReverieEventData( MarelessReverieFacilityData data )
	{
		m_marelessReverieEventData = data;
	}
	
	public MarelessReverieFacilityData GetMarelessReverieEventData()
	{
		return m_marelessReverieEventData;
	}
	
	public void setEventPictBookData( EventPictBookData data )
	{
		m_eventPictBookData = data;
	}
	
	public EventPictBookData getEventPictBookData()
	{
		return m_eventPictBookData;
	}
	
	public void setSpecialTipsData( TipsData data )
	{
		m_specialTipsData = data;
	}
	
	public TipsData getSpecialTipsData()
	{
		return m_specialTipsData;
	}

	/// <summary>
	/// Flags whether the current play is with a friend; set before entering battle and read
	/// afterwards.
	/// </summary>
	public void setIsPlayWithFriend(bool value)
	{
		m_IsPlayWithFriend = value;
	}
	
	public bool getIsPlayWithFriend()
	{
		return m_IsPlayWithFriend;
	}

	/// <summary>
	/// Holds the helper chosen for the current run; it keeps the last value until it is
	/// overwritten.
	/// </summary>
	public void setNowHelperData(HelperData value)
	{
		m_nowHelperData = value;
	}
	
	public HelperData getNowHelperData()
	{
		return m_nowHelperData;
	}

	/// <summary>
	/// Marks the current flow as a raid event; it is independent of m_IsEvent, so both flags may be
	/// true at once.
	/// </summary>
	public void setIsRaidEvent(bool value)
	{
		m_IsRaidEvent = value;
	}
	
	public bool getIsRaidEvent()
	{
		return m_IsRaidEvent;
	}
	
	/// <summary>
	/// Writes the flag and the boss id together so that they always describe the same
	/// quest-list-to-raid move; pass false with any id to clear it.
	/// </summary>
	public void SetFromQuestListToRaidData(bool flag, int value)
	{
		m_isFromQuestListToRaid = flag;
		m_fromQuestListToRaidBossID = value;
	}
	
	public bool GetFromQuestListToRaidFlag()
	{
		return m_isFromQuestListToRaid;
	}

	public int GetFromQuestListToRaidBossID()
	{
		return m_fromQuestListToRaidBossID;
	}

	/// <summary>
	/// Holds the raid quest separately from currentQuestData, so setting one does not change the
	/// other.
	/// </summary>
	public void setRaidQuest(QuestData value)
	{
		m_raidQuest = value;
	}
	
	public QuestData getRaidQuest()
	{
		return m_raidQuest;
	}

	/// <summary>
	/// The next world id and the current world id are separate fields, so a pending move can be
	/// recorded before the current id changes.
	/// </summary>
	public void SetNextWorldId( int world_id )
	{
		nextWorldId = world_id;
	}
	
	public int GetNextWorldId()
	{
		return nextWorldId;
	} 
	
	public void SetCurrentWorldId( int world_id )
	{
		currentWorldId = world_id;
	}
	
	public int GetCurrentWorldId()
	{
		return currentWorldId;
	}
	
	/// <summary>
	/// As with world ids, the current and next area data are kept apart, and neither setter touches
	/// the other field.
	/// </summary>
	public void SetCurrentAreaData( AreaData area_data )
	{
		currentAreaData = area_data;
	}
	
	public void SetNextAreaData( AreaData area_data )
	{
		nextAreaData = area_data;
	}
	
	public AreaData GetCurrentAreaData()
	{
		return currentAreaData;
	}
	
	public AreaData GetNextAreaData()
	{
		return nextAreaData;
	}

	public StageData[] GetStageDataList ()
	{
		return stageDataList;
	}
	
	public int GetStageClearIndex ()
	{
		return stageClearIndex;
	}
	
	/// <summary>
	/// Sets only the clear index; GetStageClearMode reads a separate field that nothing in this
	/// part writes.
	/// </summary>
	public void SetStageClearIndex( int index ) 
	{
		stageClearIndex = index;
	}
	
	public DifficultyMode GetStageClearMode ()
	{
		return stageClearMode;
	}

	public Texture2D[] GetStageClearTexture ()
	{
		return stageClearTexture;
	}

	/// <summary>
	/// Remembers the area BGM parameters so they can be fetched again later.
	/// </summary>
	public void SetLastPlayAreaBgmParam (SoundManager.BgmParam param)
	{
		lastPlayAreaBgmParam = param;
	}
	
	public SoundManager.BgmParam GetLastPlayAreaBgmParam ()
	{
		return lastPlayAreaBgmParam;
	}

	public void ClearLastPlayAreaBgm ()
	{
		// After this, GetLastPlayAreaBgmParam returns null until SetLastPlayAreaBgmParam is called
		// again.
		lastPlayAreaBgmParam = null;
	}

	//エリアクリアフラグ
	public bool IsAreaClear()
	{
		return m_AreaClearFlag;
	}

	public DifficultyMode GetAreaClearMode()
	{
		return m_AreaClearMode;
	}

	public StageData GetCurrentStageData()
	{
		return currentStageData;
	}

	public void SetCurrentStageData(StageData data)
	{
		currentStageData = data;
	}

	/// <summary>
	/// Stores the quest ArrayList that the difficulty filter and grouping methods below iterate
	/// over.
	/// </summary>
	public void SetQuestDataList(ArrayList list)
	{
		questDataList = list;
	}
	
	public ArrayList GetQuestDataList()
	{
		return questDataList;
	}

	public ArrayList GetQuestDataList(DifficultyMode mode)
	{
		ArrayList _list = new ArrayList();
		// Every element must be a QuestData, because the foreach casts each one, and questDataList
		// must be set first, since a foreach over a null list throws. The result is a new list in
		// the original order, holding only quests with the requested mode, and it is empty when
		// none match.
		foreach (QuestData data in questDataList)
		{
			if (data.difficultyMode == mode) _list.Add(data);
		}
		return _list;
	}

	public Dictionary<DifficultyMode, ArrayList> GetQuestDataDictByMode()
	{
		// Builds a new dictionary on each call, with keys only for modes that actually occur.
		// Example: quests whose modes are A, B, A give key A with two quests in order and key B
		// with one. An empty quest list gives an empty dictionary.
		Dictionary<DifficultyMode, ArrayList> ret = new Dictionary<DifficultyMode, ArrayList>();
		foreach (QuestData data in questDataList)
		{
			if ( ! ret.ContainsKey(data.difficultyMode)) {
				ret.Add(data.difficultyMode, new ArrayList());
			}
			var list = ret[data.difficultyMode];
			list.Add(data);
		}
		return ret;
	}

	// 選択難易度設定
	public void SetUserDifficultyMode( DifficultyMode difficultyMode )
	{
		// Writes the mode both locally and into PlayersStatus, then marks the local copy as
		// authoritative for later reads.
		userDifficultyMode = difficultyMode;
		EL_Singleton<PlayersStatus>.GetInstance().SetUserDifficultyMode( difficultyMode );

		userDifficultyModeCached = true;
	}

	// 選択難易度取得
	public DifficultyMode GetUserDifficultyMode()
	{
		// Before the first SetUserDifficultyMode call, the value comes from PlayersStatus. After
		// it, the cached local value is returned without asking PlayersStatus again.
		if ( userDifficultyModeCached )
		{
			return userDifficultyMode;
		}
		else
		{
			return EL_Singleton<PlayersStatus>.GetInstance().GetUserDifficultyMode();
		}
	}

	public void SetCurrentDifficultyMode( DifficultyMode difficultyMode){
		currentDifficultyMode = difficultyMode;
	}

	public DifficultyMode GetCurrentDifficultyMode(){
		return currentDifficultyMode;
	}
	
	public DifficultyMode NextDifficultyMode(){
		// Steps by the enum's underlying integer: if value plus one is a defined DifficultyMode,
		// it moves there; otherwise it wraps to Normal. A gap in the integer values therefore ends
		// the cycle early and jumps to Normal. The new mode is stored in currentDifficultyMode as
		// well as returned.
		int nextIndex = (int)currentDifficultyMode + 1;
		if(Enum.IsDefined(typeof(DifficultyMode), nextIndex)){
			currentDifficultyMode = (DifficultyMode)nextIndex;
		} else {
			currentDifficultyMode = DifficultyMode.Normal;
		}
		return currentDifficultyMode;
	}

	/// <summary>
	/// The quest-rule setters from here to the tower dungeon data each hold one object for the
	/// current quest, replaced by the next set and never cleared in this part.
	/// </summary>
	public void SetTimeAttackData( TimeAttackQuestData data ){
		m_timeattackData = data;
	}
	
	public TimeAttackQuestData GetTimeAttackData(){
		return m_timeattackData;
	}

	public void SetOverKillQuestData( OverKillQuestData data )
	{
		m_overKillData = data;
	}
	public OverKillQuestData GetOverKillQuestData()
	{
		return m_overKillData;
	}
	
	public void SetScoreAttackData( ScoreAttackQuestData data )
	{
		m_scoreAttackData = data;
	}
	
	public ScoreAttackQuestData GetScoreAttackQuestData()
	{
		return m_scoreAttackData;
	}

	public void SetKillRewardQuestData( KillRewardQuestData data )
	{
		m_killRewardData = data;
	}
	public KillRewardQuestData GetKillRewardQuestData()
	{
		return m_killRewardData;
	}
	
	public void SetCollectCoinsScoreData( CollectCoinsScoreData data )
	{
		m_collectCoinsScoreData = data;
	}
	
	public CollectCoinsScoreData GetCollectCoinsScoreData()
	{
		return m_collectCoinsScoreData;
	}
	
	public void SetEndlessBattleData( EndlessBattleData data )
	{
		m_endlessBattleData = data;
	}
	
	public EndlessBattleData GetEndlessBattleData()
	{
		return m_endlessBattleData;
	}

	public void SetTurnStartActionData( TurnStartActionData data )
	{
		m_turnStartActionData = data;
	}
	
	public TurnStartActionData GetTurnStartActionData()
	{
		return m_turnStartActionData;
	}
	
	public void SetCollectPieceOfWishQuestData( CollectPieceOfWishQuestData data )
	{
		m_collectPieceOfWishQuestData = data;
	}
	
	public CollectPieceOfWishQuestData GetCollectPieceOfWishQuestData()
	{
		return m_collectPieceOfWishQuestData;
	}
	
	public void SetIngameRuleData( IngameRuleData data )
	{
		m_ingameRuleData = data;
	}
	
	public IngameRuleData GetIngameRuleData()
	{
		return m_ingameRuleData;
	}
	
	public void SetTowerDungeonFloorData( TowerDungeonFloorData data )
	{
		m_towerDungeonFloorData = data;
	}
	
	public TowerDungeonFloorData GetTowerDungeonFloorData()
	{
		return m_towerDungeonFloorData;
	}

	public Texture2D[] GetCurrentStageNpcTexture()
	{
		return currentStageNpcTexture;
	}

	public void SetCurrentStageNpcTexture(Texture2D[] _currentStageNpcTexture)
	{
		// The previous array is passed by reference to Utils.DestroyTexture before the new one is
		// stored, so passing the array already held hands it to DestroyTexture before it is
		// assigned back.
		Utils.DestroyTexture (ref currentStageNpcTexture);
		currentStageNpcTexture = _currentStageNpcTexture;
	}

	public bool HasCurrentPrologueTexture (int index)
	{
		// Prologue textures are addressed 1-based here, so this checks index against Length.
		// Example: with Length 3, indexes 1 to 3 return true and 4 returns false. A null array
		// returns false.
		if (currentPrologueTexutre == null) {
			return false;
		}
		return (currentPrologueTexutre.Length >= index);
	}

	public void SetCollectVariousPieceQuestData (CollectVariousPieceQuestData data)
	{
		m_collectVariousPieceQuestData = data;
	}
	
	public CollectVariousPieceQuestData GetCollectVariousPieceQuestData ()
	{
		return m_collectVariousPieceQuestData;
	}

	public Texture GetCurrentPrologueTexture (int index)
	{
		// Converts the 1-based index to the array slot, so index 1 reads element 0; call
		// HasCurrentPrologueTexture first, since this method does no checking of its own.
		return currentPrologueTexutre [index - 1];
	}
	
	public void SetCurrentPrologueTexture(Texture2D[] _currentPrologueTexture)
	{
		// As with the NPC textures, the old prologue array goes to Utils.DestroyTexture before the
		// new array is stored.
		Utils.DestroyTexture (ref currentPrologueTexutre);
		currentPrologueTexutre = _currentPrologueTexture;
	}

	public void DestoryCurrentPrologueTexture()
	{
		// The null check skips the DestroyTexture call when no prologue textures were ever set.
		if (currentPrologueTexutre != null)
		{
			Utils.DestroyTexture(ref currentPrologueTexutre);
		}
	}

	public void SetStageClearTalk (string text, string img, bool isSkip = false, string sound = "", string se = "", int uiType = 1)
	{
		// Only text and img are required; the skip flag defaults to false, sound and SE default to
		// empty strings, and the UI type defaults to 1.
		stageClearTalkText = text;
		stageClearTalkImg = img;
		stageClearIsSkip = isSkip;
		stageClearTalkSound = sound;
		stageClearTalkSE = se;
		stageClearUiType = uiType;
	}

	public string GetStageClearTalkText ()
	{
		return stageClearTalkText;
	}

	public string GetStageClearTalkImg ()
	{
		return stageClearTalkImg;
	}

	public bool GetStageClearIsSkip ()
	{
		return stageClearIsSkip;
	}

	public string GetStageClearTalkSound()
	{
		return stageClearTalkSound;
	}

	public string GetStageClearTalkSE()
	{
		return stageClearTalkSE;
	}

	public int GetStageClearTalkUiType()
	{
		return stageClearUiType;
	}

	public void ClearStageClearTalk ()
	{
		// Resets only text, image and the skip flag; sound, SE and UI type keep their last values
		// until the next SetStageClearTalk overwrites them.
		stageClearTalkText = null;
		stageClearTalkImg = null;
		stageClearIsSkip = false;
	}

	public bool HasStageClearTalk ()
	{
		// A talk exists only when the text is non-null and non-empty, so after
		// ClearStageClearTalk, or after a set with empty text, this returns false.
		if (stageClearTalkText != null && stageClearTalkText.Length > 0) {
			return true;
		}
		return false;
	}

	public QuestData GetCurrentQuestData ()
	{
		return currentQuestData;
	}
	public void SetCurrentQuestData(QuestData _data) {
		currentQuestData = _data;
	}

	public MassiveRaidEventInfoData.MassiveRaidRoomListData GetCurrentMassiveRaidRoomData()
	{
		return currentMassiveRaidRoomData;
	}
	public void SetCurrentMassiveRaidRoomData( MassiveRaidEventInfoData.MassiveRaidRoomListData _data )
	{
		currentMassiveRaidRoomData = _data;
	}

	public bool IsAlreadyCleared()
	{
		QuestData questData = GetCurrentQuestData();
		// With no current quest, the result is false. Because && binds tighter than ||, this reads
		// as normal quest and normal-cleared, or event or high-quiz quest and event-cleared.
		if (questData == null) return false;
		return IsNormalQuest() && questData.IsNormalQuestCleared() ||
			(IsEventQuest() || IsHighQuizPvn()) && questData.IsEventQuestAlreadyCleared();
	}

	public List<TalkScriptData> GetTalkScriptList()
	{
		return talkScriptList;
	}

	public bool GetTalkQuestPresentFlag()
	{
		// Flag for a talk-only quest that gives a clear present, kept alongside the talk script
		// list set below.
		return onlyTalkQuestClearPresent;
	}

	public void SetTalkQuestPresentFlag( bool _flg )
	{
		onlyTalkQuestClearPresent = _flg;
	}

	public void SetTalkScriptList(List<TalkScriptData> _talkScriptList)
	{
		talkScriptList = _talkScriptList;
	}

	public DungeonData GetCurrentTowerDungeonData()
	{
		return currentTowerDungeonData;
	}
	public void SetCurrentTowerDungeonData(DungeonData data)
	{
		currentTowerDungeonData = data;
	}

	public QuestStepData GetCurrentQuestStepData ()
	{
		return currentQuestStepData;
	}
	public void SetCurrentQuestStepData(QuestStepData _data)
	{
		currentQuestStepData = _data;
	}

	public QuestStepEventInfo GetCurrentQuestEventInfo()
	{
		// Returns null when no quest step is set, so callers get null instead of a dereference of
		// a missing step.
		if (currentQuestStepData == null) {
			return null;
		}
		return currentQuestStepData.eventInfo;
	}

	public QuestStepDialogData CurrentQuestStepDialogData
	{
		get{return m_questStepDialogData;}
		set{m_questStepDialogData = value;}
	}

	public QuestRetryData GetCurrentQuestRetryData ()
	{
		return currentQuestRetryData;
	}
	
	public void SetCurrentQuestRetryData(QuestRetryData _data)
	{
		currentQuestRetryData = _data;
	}

	/// <summary>
	/// Get and set both work on the same List reference, without copying.
	/// </summary>
	public System.Collections.Generic.List<TreasureBoxData> TreasureBoxDataList
	{
		get
		{
			return this.m_treasureBoxList;
		}

		set
		{
			this.m_treasureBoxList = value;
		}
	}

	public SpecialPanelData GetSpecialPanelData()
	{
		return m_specialPanelData;
	}
	public void SetSpecialPanelData( SpecialPanelData spPanelData )
	{
		m_specialPanelData = spPanelData;
	}

	public CardIdGroupData GetCardIdGroupData ()
	{
		return m_cardIdGroupData;
	}
	public void SetCardIdGroupData(CardIdGroupData data)
	{
		m_cardIdGroupData = data;
	}

	public NewQuizPanelData GetNewQuizPanelData ()
	{
		return m_newQuizPanelData;
	}
	public void SetNewQuizPanelData(NewQuizPanelData nQPanelData)
	{
		m_newQuizPanelData = nQPanelData;
	}

	public DifficultyPanelData GetDifficultyPanelData()
	{
		return m_difficultyPanelData;
	}
	public void SetDifficultyPanelData( DifficultyPanelData dPanelData )
	{
		m_difficultyPanelData = dPanelData;
	}

	public QuizGenrePanelData GetQuizGenrePanelData()
	{
		return m_quizGenrePanelData;
	}
	public void SetQuizGenrePanelData( QuizGenrePanelData genrePanelData )
	{
		m_quizGenrePanelData = genrePanelData;
	}

	/// <summary>
	/// The getter says CurrentSpQuizData while the setter is SetSpQuizData; both use m_spQuizData.
	/// </summary>
	public SpQuizData GetCurrentSpQuizData()
	{
		return m_spQuizData;
	}
	public void SetSpQuizData( SpQuizData data )
	{
		m_spQuizData = data;
	}

	/// <summary>
	/// 友人追加通知オープンから友人一覧へへの移譲フラグおよび取得機能
	/// </summary>
	/// <param name="isEnable"></param>
	public void SetIsChangeSceneFriendMinFromNotification( bool isEnable )
	{
		// Set when a friend-added notification leads to the friend list;
		// IsChangeSceneFriendMinFromNotification reads it back.
		m_isChangeSceneFriendMinFromNotification = isEnable;
	}

	/// <summary>
	/// 友人追加通知オープンから友人一覧へへの移譲フラグおよび取得機能
	/// </summary>
	public bool IsChangeSceneFriendMinFromNotification(){
		return m_isChangeSceneFriendMinFromNotification;
	}

	// url scheme deep link
	public List<QueryDataBase> GetUrlSchemeFriendFollowQueryDataList()
	{
		// Loads the saved entries only on the first call, then sets the flag so later calls return
		// the in-memory list. If entries were added before this first call, the saved ones are
		// appended after them, and duplicates are dropped. The result can be null if nothing was
		// ever added or loaded.
		if ( !m_aleadyLoadQueryData ) {
			LoadFriendFollowQuerySaveData();
			m_aleadyLoadQueryData = true;
		}

		return m_urlSchemeFriendFollowQueryDataList;
	}

	public void RemoveUrlSchemeFriendFollowQueryDataListFirstCollection()
	{
		// Removes the oldest entry, treating the list as first-in, first-out; a null or empty list
		// is left as it is.
		if( m_urlSchemeFriendFollowQueryDataList == null ||
			m_urlSchemeFriendFollowQueryDataList.Count < 1 )
		{
			return;
		}
		m_urlSchemeFriendFollowQueryDataList.RemoveAt( 0 );
	}

	public void AddUrlSchemeFriendFollowQueryDataList( QueryDataBase addData )
	{
		// Rejects null entries and entries whose raw URL string is null or empty.
		if( addData == null ||
			string.IsNullOrEmpty( addData.GetRawUrlString() ))
		{
			return;
		}

		// Only friend-follow entries are queued; any other query type is ignored without notice.
		if( addData.GetUrlSchemeType() != QueryDataBase.QueryDataType.FRIEND_FOLLOW ){
			return;
		}

		// Creates the list on the first accepted entry, so the getter may return null before then.
		if( m_urlSchemeFriendFollowQueryDataList == null ){
			m_urlSchemeFriendFollowQueryDataList = new List<QueryDataBase>();
		}

		// Duplicates are detected by exact raw URL string equality, and null or empty stored
		// entries are skipped in the comparison. Example: with entries X and Y queued, adding Y
		// again returns with no change, and adding Z appends it.
		for( int i = 0; i < m_urlSchemeFriendFollowQueryDataList.Count; ++i ){
			QueryDataBase baseData = m_urlSchemeFriendFollowQueryDataList[ i ];
			if( baseData == null ){
				continue;
			}

			string tmpUrlStr = baseData.GetRawUrlString();
			if( string.IsNullOrEmpty( tmpUrlStr ) ){
				continue;
			}

			if( tmpUrlStr == addData.GetRawUrlString() ){
				return;
			}
		}
		m_urlSchemeFriendFollowQueryDataList.Add( addData );
	}

	// サーバーでの保存はしないため、ファイルへの保存のみサポート
	private void LoadFriendFollowQuerySaveData()
	{
		// Reads the string saved under FRIEND_FOLLOW_URL, defaulting to empty, and splits it with
		// LSQueryDataManager.Parse. Each non-empty string is analyzed and goes through
		// AddUrlSchemeFriendFollowQueryDataList, so the type filter and duplicate check apply to
		// saved data as well.
		List<string> urlSchemeSaveList = LSQueryDataManager.Parse( Game.SaveData.GetString( "FRIEND_FOLLOW_URL", string.Empty ));
		if( urlSchemeSaveList != null ){
			foreach( string urlSchemeStr in urlSchemeSaveList ){
				if( string.IsNullOrEmpty( urlSchemeStr  ) ) continue;

				UrlSchemeAnalyzer urlSchemeAnalyzer = new UrlSchemeAnalyzer( urlSchemeStr );
				AddUrlSchemeFriendFollowQueryDataList( urlSchemeAnalyzer.GetQueryData() );
			}
		}
	}

	/// <summary>
	/// Plain get and set access to the stored config object; no checks.
	/// </summary>
	public ConfigBase configInstance
	{
		get{return this._configInstance;}
		set{this._configInstance = value;}
	}

	public void SetCharSpecialPanelDataList(SpecialPanelData[] spPanelDataList){
		m_charSpPanelList = spPanelDataList;
	}

	public SpecialPanelData[] GetCharSpecialPanelDataList(){
		return m_charSpPanelList;
	}

	/// <summary>
	/// Linear search that returns the first panel whose GroupId matches; a null array or no match
	/// gives null.
	/// </summary>
	public SpecialPanelData SearchCharSpecialPanel(int groupId)
	{
		if(m_charSpPanelList == null){
			return null;
		}

		foreach(var spData in m_charSpPanelList)
		{
			if(spData.GroupId == groupId){
				return spData;
			}
		}

		return null;
	}

	public void SetEnemySpPanelDataList(SpecialPanelData[] spPanelDataList){
		m_enemySpPanelList = spPanelDataList;
	}

	public SpecialPanelData[] GetEnemySpPanelDataList(){
		return m_enemySpPanelList;
	}

	/// <summary>
	/// The same first-match search, run over the enemy panel array instead of the character one.
	/// </summary>
	public SpecialPanelData SearchEnemySpecialPanel(int groupId)
	{
		if(m_enemySpPanelList == null){
			return null;
		}

		foreach(var spData in m_enemySpPanelList)
		{
			if(spData.GroupId == groupId){
				return spData;
			}
		}
		return null;
	}

	public SpecialPanelData SearchSpecialPanelForSupporter(int groupId)
	{
		// Walks the current quest's supporters in order, skipping any without a battle action or
		// panel list, and returns the first panel with the group id from any supporter. With no
		// current quest or no supporter list, the result is null.
		QuestData questData = currentQuestData;
		if( questData == null ) return null;
		if( questData.supporterList == null ) return null;

		if(questData.supporterList != null && questData.supporterList.Count > 0)
		{
			for(int i = 0; i < questData.supporterList.Count; i++)
			{
				var sd = questData.supporterList[i];
				
				if(sd.battleAction == null) continue;
				if(sd.battleAction.spPanelDataList == null) continue;
				
				var list = sd.battleAction.spPanelDataList;
				foreach(var spData in list)
				{
					if(spData.GroupId == groupId){
						return spData;
					}
				}
			}
		}
		return null;
	}

	public SpecialPanelData SearchEnemySpecialPanelForUnSupporter(int groupId)
	{
		// Mirror of the supporter search, but over unSupporterList and its enemySpPanelDataList.
		QuestData questData = currentQuestData;
		if( questData == null ) return null;
		if( questData.unSupporterList == null ) return null;

		if(questData.unSupporterList != null && questData.unSupporterList.Count > 0)
		{
			for(int i = 0; i < questData.unSupporterList.Count; i++)
			{
				var sd = questData.unSupporterList[i];
				if(sd.battleAction == null) continue;
				if(sd.battleAction.enemySpPanelDataList == null) continue;
				
				var list = sd.battleAction.enemySpPanelDataList;
				foreach(var spData in list)
				{
					if(spData.GroupId == groupId){
						return spData;
					}
				}
			}
		}
		return null;
	}

	public void SetCharSpSupportDataList(SpSupportData[] spSupportDataList){
		m_charSpSupportDataList = spSupportDataList;
	}

	public SpSupportData[] GetCharSpSupportDataList(){
		return m_charSpSupportDataList;
	}

	public SpSupportData SearchCharSpSupportData(int groupId)
	{
		// First-match lookup by GroupID over the support data array; null array or no match gives
		// null.
		if(m_charSpSupportDataList == null){
			return null;
		}

		foreach(var spSupportData in m_charSpSupportDataList)
		{
			if(spSupportData.GroupID == groupId){
				return spSupportData;
			}
		}
		return null;
	}

	public void SetRevivalEnemyData ( RevivalEnemyData revibalEnemyData )
	{
		m_revivalEnemyData = revibalEnemyData;
	}
	public RevivalEnemyData GetRevivalEnemyData ()
	{
		return m_revivalEnemyData;
	}

	// 復活エフェクト
	public void SetRevivalEffectData ( RevivalEffectData revivalEffectData )
	{
		m_revivalEffectData = revivalEffectData;
	}
	public RevivalEffectData GetRevivalEffectData ()
	{
		return m_revivalEffectData;
	}

	public void SetRepopEnemyData ( RepopEnemyData data )
	{
		m_repopEnemyData = data;
	}
	public RepopEnemyData GetRepopEnemyData ()
	{
		return m_repopEnemyData;
	}

	public void SetExGenrePanelData(ExGenrePanelData _d)
	{
		m_exGenrePanelData = _d;
	}
	public ExGenrePanelData GetExGenrePanelData()
	{
		return m_exGenrePanelData;
	}

	/// <summary>
	/// Holds the normal-victory SE-off flag; the boss version below is a separate flag, so each can
	/// be set alone.
	/// </summary>
	public void SetTriumphNormalSEOff (bool _b)
	{
		m_triumphNormalSEOff = _b;
	}
	public bool GetTriumphNormalSEOff ()
	{
		return m_triumphNormalSEOff;
	}

	public void SetTriumphBossSEOff (bool _b)
	{
		m_triumphBossSEOff = _b;
	}
	public bool GetTriumphBossSEOff ()
	{
		return m_triumphBossSEOff;
	}

	public void SetUserExAwakeInfo( UserExAwakeInfo data )
	{
		m_userExAwakeInfo = data;
	}
	public UserExAwakeInfo GetUserExAwakeInfo()
	{
		return m_userExAwakeInfo;
	}

	public void SetEventQuestTopBannerPath(string str)
	{
		eventQuestTopBannerPath = str;
	}
	public string GetEventQuestTopBannerPath()
	{
		return eventQuestTopBannerPath;
	}

	/// <summary>
	/// The event dungeon id and the choice id are separate fields with separate setters.
	/// </summary>
	public void SetEventQuestTopBannerEventDungeonId(int id)
	{
		eventQuestTopBannerEventDungeonId = id;
	}
	public int GetEventQuestTopBannerEventDungeonId()
	{
		return eventQuestTopBannerEventDungeonId;
	}
	
	public void SetEventQuestTopBannerEventDungeonIdChoice(int id)
	{
		eventQuestTopBannerEventDungeonIdChoice = id;
	}
	public int GetEventQuestTopBannerEventDungeonIdChoice()
	{
		return eventQuestTopBannerEventDungeonIdChoice;
	}

	/// <summary>
	/// The co-op banner path, texture and dungeon id are three independent properties; setting one
	/// leaves the others unchanged.
	/// </summary>
	public string Coop2PEventTopBannerPath
	{
		get{return this.m_coop2pEventTopBannnerPath;}
		set{this.m_coop2pEventTopBannnerPath = value;}
	}
	
	public Texture2D Coop2pEventTopBannerTexture
	{
		get{return this.m_coop2pEventTopBannerTexture;}
		set{this.m_coop2pEventTopBannerTexture = value;}
	}
	
	public int Coop2pTopBannerEventDungeonId
	{
		get{return this.m_coop2pTopBannerEventDungeonId;}
		set{this.m_coop2pTopBannerEventDungeonId = value;}
	}

	public void SetQuestRewardExplain(GameObject obj)
	{
		// Holds a GameObject reference only; the manager does not create or destroy it here.
		questRewardExplain = obj;
	}
	public GameObject GetQuestRewardExplain()
	{
		return questRewardExplain;
	}

	public bool hasTopBanner()
	{
		// Needs a non-empty path that is also a key in dungeonDataBannerImageCache; an empty path
		// returns false before the cache is looked at.
		if (string.IsNullOrEmpty (eventQuestTopBannerPath)) {
			return false;
		}
		return dungeonDataBannerImageCache.ContainsKey (eventQuestTopBannerPath);
	}

	public bool HasCoop2pTopBanner()
	{
		// Same check as hasTopBanner, using the co-op banner path against the same image cache.
		if (string.IsNullOrEmpty (Coop2PEventTopBannerPath)) {
			return false;
		}
		return dungeonDataBannerImageCache.ContainsKey (Coop2PEventTopBannerPath);
	}

	public bool IsGotoInGame()
	{
		// The in-game, out-game and resume flags are independent bools, so nothing here stops two
		// of them being true at once.
		return isGotoInGame;
	}

	public void SetGotoInGame(bool _isGotoInGame)
	{
		isGotoInGame = _isGotoInGame;
	}

	public bool IsGotoOutGame()
	{
		return isGotoOutGame;
	}

	public void SetGotoOutGame(bool _isGotoOutGame)
	{
		isGotoOutGame = _isGotoOutGame;
	}
	
	public bool IsResumeGame()
	{
		return isResumeGame ;
	}
	
	public void SetResumeGame(bool _isResumeGame )
	{
		isResumeGame = _isResumeGame ;
	}

	public void SetUserDeckQuestStart(ArrayList _list)
	{
		// Stores into userDeckQuestStart, a different field from the userDeckDataList that
		// GetUserDeckDataList reads.
		userDeckQuestStart = _list;
	}

	public ArrayList GetUserDeckDataList()
	{
		return userDeckDataList;
	}

	public void SetUserDeckDataList(ArrayList _list)
	{
		userDeckDataList = _list;
	}

	public UserDeckData[][] GetUserMultiDeckData()
	{
		// Returns the jagged deck array as stored; the inner arrays are shared with whoever set
		// them.
		return userMultiDeckData;
	}
	public void SetUserMultiDeckData( UserDeckData[][] data)
	{
		userMultiDeckData = data;
	}
}
