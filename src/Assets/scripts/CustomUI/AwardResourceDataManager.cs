/*
 * Holds the shared state behind the award voting screens: asset bundles downloaded by file name,
 * textures fetched by path, character lists per ranking id, vote event data, the chosen vote
 * target and the saved page-view log. Initialize creates the caches and stores the award container
 * taken from GameManager. Most getters read straight from that container, so they expect
 * Initialize to have run. Each DownloadRequest_ method looks up an AssetFileData and finishes at
 * once when it is missing or already cached; otherwise it goes through
 * PrepareAssetBundleDownloadRequest, which loads through ResourceManager, merges the result into
 * DLAssets and shows an error dialog that either retries or closes the screen. Image paths follow
 * a similar cache-then-fetch path through NetworkRequestManager and RegisterImageCache, and the
 * Dispose methods release each cache in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AwardResourceDataManager : EL_Singleton<AwardResourceDataManager>
{
	private const int MAX_RETRY_COUNT = 5;

	private const int MAX_TICKET_COUNT = 99999;

	/// <summary>
	/// Textures keyed by the request path given to DownloadRequest_ImageResoureces;
	/// RegisterImageCache fills it and the image Dispose methods empty it.
	/// </summary>
	private Dictionary<string, Texture2D> m_imageCacheDict;

	/// <summary>
	/// Bundle resources keyed by the keys ResourceManager returns. IsAssetExists looks here with
	/// AssetFileData.FileName, so a bundle counts as cached only when a returned key equals that
	/// file name.
	/// </summary>
	private Dictionary<string, ResourceHolder> m_dlAssets;

	private AwardDataContainer m_dataContatiner;

	private AwardVoteEventData m_voteEventData;

	/// <summary>
	/// Character lists per ranking id, written by SetCharaDataList. Every filtered list is built
	/// from these stored lists.
	/// </summary>
	private Dictionary<int, List<AwardVoteCharaData>> m_charaDataListDict;

	private string[] m_eventNameArray;

	/// <summary>
	/// Starts as an empty list so LogList is non-null before SetLogList runs; SetLogList stores
	/// whatever it is given, including null.
	/// </summary>
	private List<AwardCurrentInfoData.AwardVoteLogData> m_logList = new List<AwardCurrentInfoData.AwardVoteLogData>();

	/// <summary>
	/// -1 means no target has been chosen; SetVoteTarget sets this together with
	/// m_voteTargetCharaId.
	/// </summary>
	private int m_voteTargetRankingId = -1;

	private int m_voteTargetCharaId = -1;

	/// <summary>
	/// Stays null when PlayersStatus is not valid at initialization. The Update*SaveData methods
	/// read it without a null check, so they expect it to be loaded.
	/// </summary>
	private AwardViewLogData m_pageViewLogData;

	private List<EvolFestivalData> m_evolFestivalDataList;

	private EvolFestivalCategoryData m_evolFestivalCategoryData;

	public Dictionary<string, Texture2D> ImageCacheDict
	{
		get
		{
			return this.m_imageCacheDict;
		}
	}

	public Dictionary<string, ResourceHolder> DLAssets
	{
		get
		{
			return this.m_dlAssets;
		}
	}

	/// <summary>
	/// Returns the resource only for an exact key match; a missing cache or an unknown key gives
	/// null.
	/// </summary>
	public UnityEngine.Object GetDownloadAsset(string path)
	{
		if (this.DLAssets == null)
		{
			return null;
		}
		if (this.DLAssets.ContainsKey(path))
		{
			return this.DLAssets[path].Resource;
		}
		return null;
	}

	/// <summary>
	/// Every DownloadRequest_ method calls this first, so a true result skips the download and the
	/// callback runs synchronously.
	/// </summary>
	public bool IsAssetExists(string path)
	{
		return this.DLAssets != null && this.DLAssets.Count >= 1 && this.DLAssets.ContainsKey(path);
	}

	public void SetVoteEventData(AwardVoteEventData _d)
	{
		this.m_voteEventData = _d;
	}

	/// <summary>
	/// Unknown ids give a new empty list rather than null, so callers can iterate without checks.
	/// Items added to that empty list are not stored.
	/// </summary>
	public List<AwardVoteCharaData> GetCharaDataList(int rankingId)
	{
		if (this.m_charaDataListDict != null && this.m_charaDataListDict.ContainsKey(rankingId))
		{
			return this.m_charaDataListDict[rankingId];
		}
		return new List<AwardVoteCharaData>();
	}

	/// <summary>
	/// Ignored until Initialize has created the dictionary; after that it replaces any list already
	/// stored for rankingId.
	/// </summary>
	public void SetCharaDataList(int rankingId, List<AwardVoteCharaData> l)
	{
		if (this.m_charaDataListDict != null)
		{
			this.m_charaDataListDict[rankingId] = l;
		}
	}

	public string[] EventNameArray
	{
		get
		{
			return this.m_eventNameArray;
		}
	}

	public void SetEvevntNameArray(string[] _a)
	{
		this.m_eventNameArray = _a;
	}

	public int VoteTargetRankingId
	{
		get
		{
			return this.m_voteTargetRankingId;
		}
	}

	public int VoteTargetCharaId
	{
		get
		{
			return this.m_voteTargetCharaId;
		}
	}

	public List<AwardCurrentInfoData.AwardVoteLogData> LogList
	{
		get
		{
			return this.m_logList;
		}
	}

	public void SetLogList(List<AwardCurrentInfoData.AwardVoteLogData> l)
	{
		this.m_logList = l;
	}

	public AwardViewLogData PageViewLogData
	{
		get
		{
			return this.m_pageViewLogData;
		}
	}

	public List<EvolFestivalData> EvolFestivalDataList
	{
		get
		{
			return this.m_evolFestivalDataList;
		}
		set
		{
			this.m_evolFestivalDataList = value;
		}
	}

	public EvolFestivalCategoryData EvolFestivalCategoryData
	{
		get
		{
			return this.m_evolFestivalCategoryData;
		}
		set
		{
			this.m_evolFestivalCategoryData = value;
		}
	}

	/// <summary>
	/// Creates the three caches before any other member reads them. The award container reference
	/// is stored once here, and every Get*, Is* and URL method below reads through that stored
	/// reference.
	/// </summary>
	protected override void Initialize()
	{
		this.m_imageCacheDict = new Dictionary<string, Texture2D>();
		this.m_dlAssets = new Dictionary<string, ResourceHolder>();
		this.m_charaDataListDict = new Dictionary<int, List<AwardVoteCharaData>>();
		this.m_dataContatiner = EL_Singleton<GameManager>.I.GetAwardDataContainer();
		if (EL_Singleton<PlayersStatus>.IsValid())
		{
			this.m_pageViewLogData = EL_Singleton<PlayersStatus>.I.LoadAwardPageViewData();
		}
	}

	/// <summary>
	/// A URL counts as present only when it is non-null and non-empty.
	/// </summary>
	public bool HasRuleUrl()
	{
		return !string.IsNullOrEmpty(this.m_dataContatiner.RulePageUrl);
	}

	public string GetRuleUrl()
	{
		return this.m_dataContatiner.RulePageUrl;
	}

	public bool HasResultUrl()
	{
		return !string.IsNullOrEmpty(this.m_dataContatiner.ResultPageUrl);
	}

	public string GetResultUrl()
	{
		return this.m_dataContatiner.ResultPageUrl;
	}

	public AssetFileData GetTopPageAssetData()
	{
		return this.m_dataContatiner.TopPageAsset;
	}

	public AssetFileData GetBGAssetData()
	{
		return this.m_dataContatiner.BgAsset;
	}

	public AssetFileData GetVoteDialogAssetData()
	{
		return this.m_dataContatiner.VoteDialogAsset;
	}

	public AssetFileData GetCurrentInfoDialogAssetData()
	{
		return this.m_dataContatiner.CurrentInfoDialogAsset;
	}

	/// <summary>
	/// The Art, BGM, Voice and MVE getters read the data field of the matching contest entry, so
	/// that entry must be non-null.
	/// </summary>
	public AssetFileData GetArtAssetData()
	{
		return this.m_dataContatiner.ArtAward.data;
	}

	public AssetFileData GetBGMAssetData()
	{
		return this.m_dataContatiner.BGMAward.data;
	}

	public AssetFileData GetVoiceUIAssetData()
	{
		return this.m_dataContatiner.CharaVoiceAward.data;
	}

	public AssetFileData GetMVEUIAssetData()
	{
		return this.m_dataContatiner.EventAward.data;
	}

	public ContestBaseInfo GetMaleCharaAward()
	{
		return this.m_dataContatiner.MaleCharaAward;
	}

	public ContestBaseInfo GetFemaleCharaAward()
	{
		return this.m_dataContatiner.FemaleCharaAward;
	}

	public ContestBaseInfo GetMaleCharaAwardFrom13To14()
	{
		return this.m_dataContatiner.MaleCharaAwardFrom13To14;
	}

	public ContestBaseInfo GetFemaleCharaAwardFrom13To14()
	{
		return this.m_dataContatiner.FemaleCharaAwardFrom13To14;
	}

	public ContestBaseInfo GetMaleCharaAwardFrom17To18()
	{
		return this.m_dataContatiner.MaleCharaAwardFrom17To18;
	}

	public ContestBaseInfo GetFemaleCharaAwardFrom17To18()
	{
		return this.m_dataContatiner.FemaleCharaAwardFrom17To18;
	}

	public ContestBaseInfo GetMaleCharaAwardFrom15To16()
	{
		return this.m_dataContatiner.MaleCharaAwardFrom15To16;
	}

	public ContestBaseInfo GetFemaleCharaAwardFrom15To16()
	{
		return this.m_dataContatiner.FemaleCharaAwardFrom15To16;
	}

	public ContestBaseInfo GetEventCharaAward()
	{
		return this.m_dataContatiner.EventCharaAward;
	}

	public ContestBaseInfo GetEvolFestivalData(int index)
	{
		return this.m_dataContatiner.GetEvolFestivalGroup(index);
	}

	/// <summary>
	/// For world contest ids 6, 7 and 8 every ranking id is treated as a character ranking. For any
	/// other contest only the female, male and voice ranking ids qualify.
	/// </summary>
	public bool IsCharaParseRankingId(int rankingId)
	{
		int worldContestId = EL_Singleton<GameManager>.GetInstance().WorldContestId;
		int num = worldContestId;
		switch (num)
		{
		case 6:
		case 7:
		case 8:
			return true;
		}
		return this.IsFemaleRankingId(rankingId) || this.IsMaleRankingId(rankingId) || this.IsVoiceRankingId(rankingId);
	}

	public bool IsMVERankingId(int id)
	{
		return this.m_dataContatiner.EventAward.rankingId == id;
	}

	public bool IsFemaleRankingId(int id)
	{
		return this.m_dataContatiner.FemaleCharaAward.rankingId == id;
	}

	public bool IsMaleRankingId(int id)
	{
		return this.m_dataContatiner.MaleCharaAward.rankingId == id;
	}

	public bool IsBGMRankingId(int id)
	{
		return this.m_dataContatiner.BGMAward.rankingId == id;
	}

	public bool IsVoiceRankingId(int id)
	{
		return this.m_dataContatiner.CharaVoiceAward.rankingId == id;
	}

	public bool IsArtRankingId(int id)
	{
		return this.m_dataContatiner.ArtAward.rankingId == id;
	}

	public int GetMVERankingId()
	{
		return this.m_dataContatiner.EventAward.rankingId;
	}

	public int GetFemaleRankingId()
	{
		return this.m_dataContatiner.FemaleCharaAward.rankingId;
	}

	public int GetMaleRankingId()
	{
		return this.m_dataContatiner.MaleCharaAward.rankingId;
	}

	public int GetBGMRankingId()
	{
		return this.m_dataContatiner.BGMAward.rankingId;
	}

	public int GetVoiceRankingId()
	{
		return this.m_dataContatiner.CharaVoiceAward.rankingId;
	}

	public int GetArtRankingId()
	{
		return this.m_dataContatiner.ArtAward.rankingId;
	}

	public string GetNoticeText()
	{
		return this.m_dataContatiner.NoticeText;
	}

	public string GetEndTimeString()
	{
		return this.m_dataContatiner.EndTimeString;
	}

	public SoundManager.BgmParam GetDefaultAwardBGM()
	{
		return this.m_dataContatiner.BGMParam;
	}

	/// <summary>
	/// Out-of-range indexes fall back to the first entry. For example, with 3 entries, index 5 or
	/// -1 returns entry 0. The result is null only when no event data was set, and EventInfo must
	/// hold at least one entry.
	/// </summary>
	public AwardVoteEventData.EventData GetVoteEventData(int _index)
	{
		int num = _index;
		if (this.m_voteEventData == null)
		{
			return null;
		}
		if (num < 0 || this.m_voteEventData.EventInfo.Count <= num)
		{
			num = 0;
		}
		return this.m_voteEventData.EventInfo[num];
	}

	/// <summary>
	/// Returns 0 when the event data or its EventInfo list is missing, so it can be called before
	/// SetVoteEventData.
	/// </summary>
	public int GetVoteEventDataCount()
	{
		if (this.m_voteEventData == null || this.m_voteEventData.EventInfo == null)
		{
			return 0;
		}
		return this.m_voteEventData.EventInfo.Count;
	}

	/// <summary>
	/// Returns the first match by VoteCharaId, or null. An unknown contest id yields an empty list
	/// and therefore also null.
	/// </summary>
	public AwardVoteCharaData GetCharaData(int _contestId, int voteId)
	{
		List<AwardVoteCharaData> charaDataList = this.GetCharaDataList(_contestId);
		return (from item in charaDataList
		where item.VoteCharaId == voteId
		select item).FirstOrDefault<AwardVoteCharaData>();
	}

	/// <summary>
	/// Reads m_voteEventData directly, so SetVoteEventData must have been called with non-null data
	/// first.
	/// </summary>
	public AwardVoteEventData.EventData GetEventData(int voteId)
	{
		return (from item in this.m_voteEventData.EventInfo
		where item.VoteID == voteId
		select item).FirstOrDefault<AwardVoteEventData.EventData>();
	}

	/// <summary>
	/// Linear scan that returns the first entry whose id equals voteId; a null or empty list
	/// returns null.
	/// </summary>
	public EvolFestivalData GetEvolFestivalEventData(int voteId)
	{
		if (this.m_evolFestivalDataList == null || this.m_evolFestivalDataList.Count <= 0)
		{
			return null;
		}
		for (int i = 0; i < this.m_evolFestivalDataList.Count; i++)
		{
			EvolFestivalData evolFestivalData = this.m_evolFestivalDataList[i];
			if (evolFestivalData.id == voteId)
			{
				return evolFestivalData;
			}
		}
		return null;
	}

	public bool HasValidVoiceCharaDataList()
	{
		List<AwardVoteCharaData> charaDataList = this.GetCharaDataList(this.GetVoiceRankingId());
		return this.IsValidDataList<AwardVoteCharaData>(charaDataList);
	}

	private bool IsValidDataList<T>(List<T> list)
	{
		return list != null && list.Count > 0;
	}

	/// <summary>
	/// The female, male and voice variants differ only in which ranking id they pass to
	/// GetAttrFilteredCharaList.
	/// </summary>
	public List<AwardVoteCharaData> GetAttrEventFilteredFemaleList(int attrBit, int eventId, string searchString = "")
	{
		return this.GetAttrFilteredCharaList(this.GetFemaleRankingId(), attrBit, eventId, searchString);
	}

	public List<AwardVoteCharaData> GetAttrEventFilteredMaleList(int attrBit, int eventId, string searchString = "")
	{
		return this.GetAttrFilteredCharaList(this.GetMaleRankingId(), attrBit, eventId, searchString);
	}

	public List<AwardVoteCharaData> GetAttrEventFilteredVoiceList(int attrBit, int eventId, string searchString = "")
	{
		return this.GetAttrFilteredCharaList(this.GetVoiceRankingId(), attrBit, eventId, searchString);
	}

	/// <summary>
	/// Filters in order: event id, then attribute mask, then name substring. A negative eventId
	/// skips the event filter and an empty searchString skips the name filter, but the attribute
	/// filter always runs, so attrBit 0 returns an empty list. Each filter builds a new list, so
	/// the stored list is never returned or modified.
	/// </summary>
	public List<AwardVoteCharaData> GetAttrFilteredCharaList(int rankingId, int attrBit, int eventId, string searchString = "")
	{
		List<AwardVoteCharaData> charaDataList = this.GetCharaDataList(rankingId);
		if (!this.IsValidDataList<AwardVoteCharaData>(charaDataList))
		{
			return new List<AwardVoteCharaData>();
		}
		if (eventId >= 0)
		{
			charaDataList = this.GetEventIDFilteredList(charaDataList, eventId);
		}
		charaDataList = this.GetAttrFilteredList(charaDataList, attrBit);
		if (!string.IsNullOrEmpty(searchString))
		{
			charaDataList = this.GetStringFilteredList(charaDataList, searchString);
		}
		return charaDataList;
	}

	/// <summary>
	/// Keeps an entry when bit MainAttrIndex is set in the mask. For example, MainAttrIndex 2 gives
	/// 1 &lt;&lt; 2 = 4, so mask 5 (binary 101) keeps it and mask 3 (binary 011) drops it.
	/// </summary>
	private List<AwardVoteCharaData> GetAttrFilteredList(List<AwardVoteCharaData> _baseList, int _attrBit)
	{
		return (from i in _baseList
		where (1 << i.MainAttrIndex & _attrBit) != 0
		select i).ToList<AwardVoteCharaData>();
	}

	private List<AwardVoteCharaData> GetEventIDFilteredList(List<AwardVoteCharaData> _baseList, int _eventId)
	{
		return (from i in _baseList
		where i.EventID == _eventId
		select i).ToList<AwardVoteCharaData>();
	}

	/// <summary>
	/// string.IndexOf(string) is a case-sensitive comparison under the current culture, so the
	/// search matches any position in NormalCharaName.
	/// </summary>
	private List<AwardVoteCharaData> GetStringFilteredList(List<AwardVoteCharaData> _baseList, string _searchString)
	{
		List<AwardVoteCharaData> list = new List<AwardVoteCharaData>();
		int count = _baseList.Count;
		for (int i = 0; i < count; i++)
		{
			AwardVoteCharaData item = _baseList[i];
			if (item.NormalCharaName.IndexOf(_searchString) >= 0)
			{
				list.Add(item);
			}
		}
		return list;
	}

	/// <summary>
	/// The stored pair is read by GetVoteTargetCharaData and GetVoteTargetEventData.
	/// </summary>
	public void SetVoteTarget(int _rankingId, int _charaId)
	{
		this.m_voteTargetRankingId = _rankingId;
		this.m_voteTargetCharaId = _charaId;
	}

	/// <summary>
	/// Caps the displayed count. EventPoint 123456 returns 99999, EventPoint 500 returns 500, and 0
	/// is returned when there is no container.
	/// </summary>
	public int GetTicketCount()
	{
		if (this.m_dataContatiner == null)
		{
			return 0;
		}
		return (this.m_dataContatiner.EventPoint > 99999) ? 99999 : this.m_dataContatiner.EventPoint;
	}

	/// <summary>
	/// Does nothing without a container; otherwise the container applies the point change.
	/// </summary>
	public void UpdateTicketCount(int _point)
	{
		if (this.m_dataContatiner == null)
		{
			return;
		}
		this.m_dataContatiner.UpdateEventPoint(_point);
	}

	/// <summary>
	/// With no target set, the ranking id -1 usually has no stored list, so the result is null.
	/// </summary>
	public AwardVoteCharaData GetVoteTargetCharaData()
	{
		List<AwardVoteCharaData> charaDataList = this.GetCharaDataList(this.VoteTargetRankingId);
		return (from item in charaDataList
		where item.VoteCharaId == this.VoteTargetCharaId
		select item).FirstOrDefault<AwardVoteCharaData>();
	}

	/// <summary>
	/// Matches the event VoteID against the target chara id, so for event rankings the chosen chara
	/// id serves as the event vote id. Vote event data must be set.
	/// </summary>
	public AwardVoteEventData.EventData GetVoteTargetEventData()
	{
		return (from item in this.m_voteEventData.EventInfo
		where item.VoteID == this.VoteTargetCharaId
		select item).FirstOrDefault<AwardVoteEventData.EventData>();
	}

	/// <summary>
	/// The callback runs synchronously when there is no asset data or the bundle is already cached.
	/// Otherwise it runs after the download completes, possibly after retry dialogs.
	/// </summary>
	public void DownloadRequest_BGAsset(Action _onCompleteCallback)
	{
		AssetFileData bGAssetData = this.GetBGAssetData();
		if (bGAssetData == null)
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		if (this.IsAssetExists(bGAssetData.FileName))
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		this.PrepareAssetBundleDownloadRequest(bGAssetData, _onCompleteCallback, 0);
	}

	/// <summary>
	/// Same flow as the background request, using the top page asset.
	/// </summary>
	public void DownloadRequest_TopMenuAsset(Action _onCompleteCallback)
	{
		AssetFileData topPageAssetData = this.GetTopPageAssetData();
		if (topPageAssetData == null)
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		if (this.IsAssetExists(topPageAssetData.FileName))
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		this.PrepareAssetBundleDownloadRequest(topPageAssetData, _onCompleteCallback, 0);
	}

	/// <summary>
	/// Same flow, using the data of the art contest entry.
	/// </summary>
	public void DownloadRequest_ArtWindowAsset(Action _onCompleteCallback)
	{
		AssetFileData artAssetData = this.GetArtAssetData();
		if (artAssetData == null)
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		if (this.IsAssetExists(artAssetData.FileName))
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		this.PrepareAssetBundleDownloadRequest(artAssetData, _onCompleteCallback, 0);
	}

	/// <summary>
	/// Same flow, using the data of the BGM contest entry.
	/// </summary>
	public void DownloadRequest_BGMWindowAsset(Action _onCompleteCallback)
	{
		AssetFileData bGMAssetData = this.GetBGMAssetData();
		if (bGMAssetData == null)
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		if (this.IsAssetExists(bGMAssetData.FileName))
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		this.PrepareAssetBundleDownloadRequest(bGMAssetData, _onCompleteCallback, 0);
	}

	/// <summary>
	/// Same flow as the other requests, except that the asset data comes from the caller, so any
	/// character contest can be loaded.
	/// </summary>
	public void DownloadRequest_CharaAsset(AssetFileData contestAssetFileData, Action _onCompleteCallback)
	{
		if (contestAssetFileData == null)
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		if (this.IsAssetExists(contestAssetFileData.FileName))
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		this.PrepareAssetBundleDownloadRequest(contestAssetFileData, _onCompleteCallback, 0);
	}

	/// <summary>
	/// Same flow, using the data of the voice contest entry.
	/// </summary>
	public void DownloadRequest_VoiceUIAsset(Action _onCompleteCallback)
	{
		AssetFileData voiceUIAssetData = this.GetVoiceUIAssetData();
		if (voiceUIAssetData == null)
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		if (this.IsAssetExists(voiceUIAssetData.FileName))
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		this.PrepareAssetBundleDownloadRequest(voiceUIAssetData, _onCompleteCallback, 0);
	}

	/// <summary>
	/// Same flow, using the data of the event contest entry.
	/// </summary>
	public void DownloadRequest_MVEUIAsset(Action _onCompleteCallback)
	{
		AssetFileData mVEUIAssetData = this.GetMVEUIAssetData();
		if (mVEUIAssetData == null)
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		if (this.IsAssetExists(mVEUIAssetData.FileName))
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		this.PrepareAssetBundleDownloadRequest(mVEUIAssetData, _onCompleteCallback, 0);
	}

	/// <summary>
	/// Same flow, using the vote dialog asset.
	/// </summary>
	public void DownloadRequest_VoteDialogAsset(Action _onCompleteCallback)
	{
		AssetFileData voteDialogAssetData = this.GetVoteDialogAssetData();
		if (voteDialogAssetData == null)
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		if (this.IsAssetExists(voteDialogAssetData.FileName))
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		this.PrepareAssetBundleDownloadRequest(voteDialogAssetData, _onCompleteCallback, 0);
	}

	/// <summary>
	/// Same flow, using the current-info dialog asset.
	/// </summary>
	public void DownloadRequest_CurrentInfoDialogAsset(Action _onCompleteCallback)
	{
		AssetFileData currentInfoDialogAssetData = this.GetCurrentInfoDialogAssetData();
		if (currentInfoDialogAssetData == null)
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		if (this.IsAssetExists(currentInfoDialogAssetData.FileName))
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		this.PrepareAssetBundleDownloadRequest(currentInfoDialogAssetData, _onCompleteCallback, 0);
	}

	/// <summary>
	/// A missing group, or a group with null data, counts as nothing to load and completes at once.
	/// </summary>
	public void DownloadRequest_EvolFestivalSelectionAsset(int index, Action _onCompleteCallback)
	{
		ContestBaseInfo evolFestivalData = this.GetEvolFestivalData(index);
		if (evolFestivalData == null || evolFestivalData.data == null)
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		AssetFileData data = evolFestivalData.data;
		if (this.IsAssetExists(data.FileName))
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		this.PrepareAssetBundleDownloadRequest(data, _onCompleteCallback, 0);
	}

	/// <summary>
	/// Builds the AssetFileData from the given path and version instead of from the container, so
	/// there is no null branch.
	/// </summary>
	public void DownloadRequest_EvolFestivalDetailAsset(string path, int ver, Action _onCompleteCallback)
	{
		AssetFileData evolFestivalData = new AssetFileData(path, ver);
		if (this.IsAssetExists(evolFestivalData.FileName))
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		this.PrepareAssetBundleDownloadRequest(evolFestivalData, _onCompleteCallback, 0);
	}

	/// <summary>
	/// Retries re-enter this method, so an asset cached in the meantime completes without starting
	/// a new download.
	/// </summary>
	private void PrepareAssetBundleDownloadRequest(AssetFileData _dat, Action _onCompleteCallback, int retryCount = 0)
	{
		if (this.IsAssetExists(_dat.FileName))
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
		}
		else
		{
			// Runs when ResourceManager finishes. Attempts with retryCount 0 through 5 that fail
			// show a dialog that re-enters with the count increased. When the callback runs with a
			// count above 5, it shows a dialog whose button closes the award screen through
			// AwardManager. The count is checked before the result is looked at.
			ResourceManager.DelegateComplete onDLComplete = delegate(Dictionary<string, ResourceHolder> res)
			{
				if (retryCount > 5)
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DialogType.SIMPLE, -20000, delegate(int _result)
					{
						EL_Singleton<AwardManager>.I.OnClose();
					}, 0);
					return;
				}
				// An empty result dictionary counts as a failed download.
				if (res.Count <= 0)
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DialogType.SIMPLE, -20000, delegate(int _result)
					{
						this.PrepareAssetBundleDownloadRequest(_dat, _onCompleteCallback, ++retryCount);
					}, 0);
					return;
				}
				// Keys already present keep their first holder and only new keys are added, so
				// repeated loads do not throw on duplicate keys.
				foreach (KeyValuePair<string, ResourceHolder> current in res)
				{
					if (!this.DLAssets.ContainsKey(current.Key))
					{
						this.DLAssets.Add(current.Key, current.Value);
					}
				}
				if (_onCompleteCallback != null)
				{
					_onCompleteCallback();
				}
			};
			this.DownloadRequest_AssetBundle(_dat.FileName, _dat.VersionId, onDLComplete);
		}
	}

	/// <summary>
	/// Wraps one path and version in a single LoadCommand and hands the completion delegate to
	/// ResourceManager.
	/// </summary>
	private void DownloadRequest_AssetBundle(string _assetPath, int _assetVer, ResourceManager.DelegateComplete _onDLComplete)
	{
		List<LoadCommand> list = new List<LoadCommand>();
		list.Add(new LoadCommand(_assetPath, _assetVer, string.Empty));
		EL_Singleton<ResourceManager>.GetInstance().Load(list, _onDLComplete, null, null);
	}

	/// <summary>
	/// Only paths not yet in ImageCacheDict are requested. When the list is empty or every path is
	/// cached, the callback runs at once. A retry passes the full original list, so paths cached in
	/// between are filtered out again.
	/// </summary>
	public void DownloadRequest_ImageResoureces(List<string> _pathList, Action _onCompleteCallback, int retryCount = 0)
	{
		if (_pathList == null || _pathList.Count < 1)
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		List<string> unregisteredPathList = new List<string>();
		for (int i = 0; i < _pathList.Count; i++)
		{
			if (!this.ImageCacheDict.ContainsKey(_pathList[i]))
			{
				unregisteredPathList.Add(_pathList[i]);
			}
		}
		if (unregisteredPathList.Count < 1)
		{
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
			return;
		}
		string[] texturePathArray = unregisteredPathList.ToArray();
		NetworkRequestManager.GetInstance().requestImagesByPath(texturePathArray, delegate(int result, Texture2D[] textureArray)
		{
			// A failure is a null array, a length that differs from the number of requested paths,
			// or a negative result. The retry and close rules match the bundle download, and the
			// dialog shows the request's result code.
			if (textureArray == null || textureArray.Length != unregisteredPathList.Count || result < 0)
			{
				if (retryCount > 5)
				{
					EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DialogType.SIMPLE, result, delegate(int _result)
					{
						EL_Singleton<AwardManager>.I.OnClose();
					}, 0);
					return;
				}
				EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.DialogType.SIMPLE, result, delegate(int _result)
				{
					this.DownloadRequest_ImageResoureces(_pathList, _onCompleteCallback, ++retryCount);
				}, 0);
				return;
			}
			// Textures are paired with paths by name inside RegisterImageCache, not by array
			// position.
			this.RegisterImageCache(texturePathArray, textureArray);
			if (_onCompleteCallback != null)
			{
				_onCompleteCallback();
			}
		}, 0, false);
	}

	/// <summary>
	/// A null or invalid param reports result 1 at once without downloading anything. The intro
	/// track is added only when introBgmId is not negative.
	/// </summary>
	public void DownloadRequest_BGMResoureces(SoundManager.BgmParam bgmParam, Action<int> _onComplete)
	{
		if (bgmParam == null || !bgmParam.IsValid())
		{
			if (_onComplete != null)
			{
				_onComplete(1);
			}
			return;
		}
		List<SoundManager.BGM> list = new List<SoundManager.BGM>();
		list.Add((SoundManager.BGM)bgmParam.bgmId);
		if (bgmParam.introBgmId > -1)
		{
			list.Add((SoundManager.BGM)bgmParam.introBgmId);
		}
		EL_Singleton<SoundManager>.I.RequestDownloadBGM(list, delegate(int result)
		{
			if (_onComplete != null)
			{
				_onComplete(result);
			}
		});
	}

	/// <summary>
	/// Does nothing when the log has no entry for rankingId; PageViewLogData itself must be loaded.
	/// </summary>
	public void UpdateEventSaveData(int rankingId, int _pageNum, int _logoSelectIndex)
	{
		AwardViewLogData.EventPageData eventPageLogData = this.PageViewLogData.GetEventPageLogData(rankingId);
		if (eventPageLogData != null)
		{
			eventPageLogData.UpdateValues(_pageNum, _logoSelectIndex);
		}
	}

	public void UpdateMVESaveData(int _pageNum, int _logoSelectIndex)
	{
		this.UpdateEventSaveData(this.GetMVERankingId(), _pageNum, _logoSelectIndex);
	}

	public void UpdateBgmSaveData(int _pageNum, int _logoSelectIndex)
	{
		this.UpdateEventSaveData(this.GetBGMRankingId(), _pageNum, _logoSelectIndex);
	}

	public void UpdateArtSaveData(int _pageNum, int _logoSelectIndex)
	{
		this.UpdateEventSaveData(this.GetArtRankingId(), _pageNum, _logoSelectIndex);
	}

	/// <summary>
	/// The male, female and voice wrappers below always pass string.Empty as the search string.
	/// </summary>
	public void UpdateCharaSaveData(int rankingId, int _pageNum, int _attrBit, int _eventId, string _searchStr = "")
	{
		AwardViewLogData.CharaPageData charaPageLogData = this.PageViewLogData.GetCharaPageLogData(rankingId);
		if (charaPageLogData != null)
		{
			charaPageLogData.UpdateValues(_pageNum, _attrBit, _eventId, _searchStr);
		}
	}

	public void UpdateMaleSaveData(int _pageNum, int _attrBit, int _eventId)
	{
		this.UpdateCharaSaveData(this.GetMaleRankingId(), _pageNum, _attrBit, _eventId, string.Empty);
	}

	public void UpdateFemaleSaveData(int _pageNum, int _attrBit, int _eventId)
	{
		this.UpdateCharaSaveData(this.GetFemaleRankingId(), _pageNum, _attrBit, _eventId, string.Empty);
	}

	public void UpdateVoiceSaveData(int _pageNum, int _attrBit, int _eventId)
	{
		this.UpdateCharaSaveData(this.GetVoiceRankingId(), _pageNum, _attrBit, _eventId, string.Empty);
	}

	/// <summary>
	/// Pairs each texture with the first still-unregistered path that contains the texture's name.
	/// For example, a texture named abc matches contest/entry/abc.png. Because matching is by
	/// substring and registered paths are skipped, each path gets at most one texture, and texture
	/// order decides the result when one name appears in several paths. A texture whose name
	/// matches no path is not cached. Returns false only when the cache is missing or the array
	/// lengths differ.
	/// </summary>
	private bool RegisterImageCache(string[] _texNameArray, Texture2D[] _textures)
	{
		if (this.ImageCacheDict == null)
		{
			return false;
		}
		if (_texNameArray.Length != _textures.Length)
		{
			return false;
		}
		int num = _texNameArray.Length;
		for (int i = 0; i < num; i++)
		{
			for (int j = 0; j < num; j++)
			{
				if (!this.ImageCacheDict.ContainsKey(_texNameArray[j]))
				{
					if (_texNameArray[j].Contains(_textures[i].name))
					{
						this.ImageCacheDict.Add(_texNameArray[j], _textures[i]);
						break;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Returns null for an empty key or an empty cache; otherwise TryGetValue leaves the result
	/// null on a miss.
	/// </summary>
	public Texture2D GetTexture(string _key)
	{
		if (string.IsNullOrEmpty(_key))
		{
			return null;
		}
		if (this.ImageCacheDict == null || this.ImageCacheDict.Count < 1)
		{
			return null;
		}
		Texture2D result = null;
		this.ImageCacheDict.TryGetValue(_key, out result);
		return result;
	}

	/// <summary>
	/// Missing keys are skipped, so the result can be shorter than the input and positions no
	/// longer line up with keys. Returns null when nothing matches.
	/// </summary>
	public Texture2D[] GetTextures(string[] _key)
	{
		if (_key == null || _key.Length < 1)
		{
			return null;
		}
		List<Texture2D> list = new List<Texture2D>();
		for (int i = 0; i < _key.Length; i++)
		{
			Texture2D texture = this.GetTexture(_key[i]);
			if (texture != null)
			{
				list.Add(texture);
			}
		}
		if (list.Count < 1)
		{
			return null;
		}
		return list.ToArray();
	}

	/// <summary>
	/// Releases bundles, BGM, voices and images in that order; each step checks its own state.
	/// </summary>
	public void DisposeAllResources()
	{
		this.DisposeAssetResources();
		this.DisposeBGMResources();
		this.DisposeVoiceResources();
		this.DisposeImageResources();
	}

	/// <summary>
	/// The field is passed by ref, so ResourceManager.DisposeResourceHolder can reassign m_dlAssets
	/// itself; DLAssets then reflects whatever it leaves.
	/// </summary>
	public void DisposeAssetResources()
	{
		if (this.DLAssets != null && this.DLAssets.Count > 0)
		{
			ResourceManager.DisposeResourceHolder(ref this.m_dlAssets);
		}
	}

	public void DisposeBGMResources()
	{
	}

	/// <summary>
	/// Releases the voices that SoundManager holds under the CharaTapVoice group.
	/// </summary>
	public void DisposeVoiceResources()
	{
		EL_Singleton<SoundManager>.I.ReleaseVoiceHolderByGroup(SoundManager.VOICE_GROUP.CharaTapVoice);
	}

	/// <summary>
	/// Passes the whole dictionary by ref to Utils.DestroyTexture, which may reassign
	/// m_imageCacheDict.
	/// </summary>
	public void DisposeImageResources()
	{
		if (this.ImageCacheDict == null || this.ImageCacheDict.Count < 1)
		{
			return;
		}
		Utils.DestroyTexture(ref this.m_imageCacheDict);
	}

	/// <summary>
	/// The entry is removed before its texture is destroyed, so the cache does not keep a key for a
	/// destroyed texture.
	/// </summary>
	public void DisposeImageResource(string path)
	{
		if (string.IsNullOrEmpty(path) || this.GetTexture(path) == null)
		{
			return;
		}
		Texture2D texture = this.GetTexture(path);
		if (this.ImageCacheDict.ContainsKey(path))
		{
			this.ImageCacheDict.Remove(path);
		}
		Utils.DestroyTexture(texture);
	}

	/// <summary>
	/// Names that are not cached are skipped; each found texture is removed from the cache and then
	/// destroyed.
	/// </summary>
	public void DisposeImageResources(string[] _texNameArray)
	{
		if (this.ImageCacheDict == null || this.ImageCacheDict.Count < 1 || _texNameArray == null || _texNameArray.Length < 1)
		{
			return;
		}
		int num = _texNameArray.Length;
		for (int i = 0; i < num; i++)
		{
			string text = _texNameArray[i];
			if (this.ImageCacheDict.ContainsKey(text))
			{
				Texture2D texture = this.ImageCacheDict[text];
				this.ImageCacheDict.Remove(text);
				Utils.DestroyTexture(ref texture);
			}
		}
	}

	/// <summary>
	/// These build the relative paths used as image cache keys. Logo and art share the detail
	/// folder, so the same name gives the same key from either method.
	/// </summary>
	public static string GetBannerPath(string _mainTextureName)
	{
		return string.Format("contest/entry/{0}.png", _mainTextureName);
	}

	public static string GetLogoPath(string _mainTextureName)
	{
		return string.Format("contest/detail/{0}.png", _mainTextureName);
	}

	public static string GetArtPath(string _mainTextureName)
	{
		return string.Format("contest/detail/{0}.png", _mainTextureName);
	}
}
