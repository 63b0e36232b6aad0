/*
 * Holds the top-level settings of a vote contest read from a response: contest id, asset
 * references, notice and end-time text, page URLs, event point, BGM settings and the ordered award
 * list. json2Data reads contestInfo through ParseContestInfo and then the top-level event point,
 * and the properties return the stored fields. Each award-list entry becomes a ContestBaseInfo.
 * The named award properties and GetEvolFestivalGroup pick entries by their position in that list,
 * using RANKING_INNER_INDEX values as positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AwardDataContainer : AbstractData {
	private static readonly string KEY_CONTEST_INFO = "contestInfo";
	private static readonly string KEY_CONTEST_ID = "id";
	private static readonly string KEY_BG_ASSET_NAME = "bgAsset";
	private static readonly string KEY_BG_ASSET_VER = "bgAssetVer";
	private static readonly string KEY_TOP_PAGE_ASSET_NAME = "topPgAsst";
	private static readonly string KEY_TOP_PAGE_ASSET_VER = "topPgAsstVer";
	private static readonly string KEY_TEXT = "text";
	private static readonly string KEY_END_TIME_STRING = "endTimeStr";
	private static readonly string KEY_AWARD_LIST = "awardList";
	private static readonly string KEY_AWARD_LIST_ASSET_ID = "rankingId";
	private static readonly string KEY_AWARD_LIST_ASSET_NAME = "rankingPgAsst";
	private static readonly string KEY_AWARD_LIST_ASSET_VER = "rankingPgAsstVer";

	private static readonly string KEY_RESULT_URL = "interimReportUrl";
	private static readonly string KEY_RULE_URL = "rewardAndRuleUrl";

	private static readonly string KEY_EVENT_POINT = "eventPoint";

	private static readonly string KEY_BGM_LOOP_ID = "bgmId";
	private static readonly string KEY_BGM_INTRO_ID = "introbgmId";
	private static readonly string KEY_BGM_INTRO_LENGTH = "lngth";

	private static readonly string KEY_VOTE_DIALOG_ASSET_NAME = "topDialogAsst";
	private static readonly string KEY_VOTE_DIALOG_ASSET_VER = "topDialogAsstVer";

	private static readonly string KEY_CURRENT_INFO_ASSET_NAME = "voteCrrntInfAsst";
	private static readonly string KEY_CURRENT_INFO_ASSET_VER = "voteCrrntInfAsstVer";

	// 進化フェス用キー
	private static readonly string KEY_EVOLFES_SELECTION					= "selectionFlag";			// 20150805 追加項目
	private static readonly string KEY_EVOLFES_TITLE_LIST					= "eventTitleList";			// 20150805 追加項目
	private static readonly string KEY_EVOLFES_RULE							= "ruleUrl";				// 20150805 追加項目
	private static readonly string KEY_EVOLFES_INTERIM_REPORT_URL			= "interimReportUrl";		// 20150805 追加項目

	//---------------------------------------------------------------
	public enum RANKING_INNER_INDEX {
		UNKNOWN = -1,
		MVE		=  0,
		BGM		=  1,
		ART		=  2,
		MALE	=  3,
		FEMALE	=  4,
		VOICE	=  5,

		MAX2017,

		FEMALE1314	=  0,
		MALE1314		= 1,

		FEMALE1718	=  2,
		MALE1718		=  3,
		MAX2018_First,

		FEMALE1516	=  0,
		MALE1516		=  1,
		MVES		=  2,
		MAX2018_Second,

	// 進化祭用
		EVOLFES_GROUP_START	= 0,

		MAX_EVOLFES,

	}
	//---------------------------------------------------------------

	private int m_contestId = 0;
	public int ContestId{ get{ return m_contestId;} }

	private AssetFileData m_bgAsset = null;
	public AssetFileData BgAsset{ get{ return m_bgAsset;} }

	private AssetFileData m_topPageAsset = null;
	public AssetFileData TopPageAsset{ get{ return m_topPageAsset;} }

	private string m_text = string.Empty;
	public string NoticeText{ get{ return m_text;} }

	private string m_endTimeString = string.Empty;
	public string EndTimeString { get{ return m_endTimeString;} }

	private List<ContestBaseInfo> m_awardList = new List<ContestBaseInfo>();
	public List<ContestBaseInfo> AwardList{ get{ return m_awardList;} }













	/// <summary>
	/// Returns null for UNKNOWN (-1) and for any position at or past the list length; for example,
	/// ART (2) with a two-entry list gives null.
	/// </summary>
	public ContestBaseInfo GetContestInfo( RANKING_INNER_INDEX _index ) {
		if( _index < 0 || AwardList.Count <= (int)_index ) {
			return null;
		}
		return AwardList[(int)_index];
	}

	public ContestBaseInfo ArtAward{ get{ return GetContestInfo( RANKING_INNER_INDEX.ART );} }

	public ContestBaseInfo BGMAward{ get{ return GetContestInfo( RANKING_INNER_INDEX.BGM );} }

	public ContestBaseInfo MaleCharaAward{ get{ return GetContestInfo( RANKING_INNER_INDEX.MALE );} }

	public ContestBaseInfo FemaleCharaAward{ get{ return GetContestInfo( RANKING_INNER_INDEX.FEMALE );} }

	// 13歳 or 14歳
	public ContestBaseInfo MaleCharaAwardFrom13To14{ get{ return GetContestInfo( RANKING_INNER_INDEX.BGM );} }
	public ContestBaseInfo FemaleCharaAwardFrom13To14{ get{ return GetContestInfo( RANKING_INNER_INDEX.MVE );} }

	public ContestBaseInfo MaleCharaAwardFrom15To16{ get{ return GetContestInfo( RANKING_INNER_INDEX.BGM );} }
	public ContestBaseInfo FemaleCharaAwardFrom15To16{ get{ return GetContestInfo( RANKING_INNER_INDEX.MVE );} }

	// 17歳 or 18歳
	public ContestBaseInfo MaleCharaAwardFrom17To18{ get{ return GetContestInfo( RANKING_INNER_INDEX.MALE );} }

	public ContestBaseInfo FemaleCharaAwardFrom17To18{ get{ return GetContestInfo( RANKING_INNER_INDEX.ART );} }

	public ContestBaseInfo EventCharaAward{ get{ return GetContestInfo( RANKING_INNER_INDEX.ART );} }

	public ContestBaseInfo CharaVoiceAward{ get{ return GetContestInfo( RANKING_INNER_INDEX.VOICE );} }

	public ContestBaseInfo EventAward{ get{ return GetContestInfo( RANKING_INNER_INDEX.MVE );} }

	/// <summary>
	/// Copies entries from position 0 until GetContestInfo returns null, so the result equals
	/// AwardList[index] unless a null entry in the list ends the copy early; an index outside the
	/// copied range gives null.
	/// </summary>
	public ContestBaseInfo GetEvolFestivalGroup( int index ) {
		List<ContestBaseInfo> list = new List<ContestBaseInfo>();
		for( int i = (int)RANKING_INNER_INDEX.EVOLFES_GROUP_START; true; ++i ) {
			ContestBaseInfo info = GetContestInfo( (RANKING_INNER_INDEX)i );
			if( info == null ) {
				break;
			}
			list.Add( info );
		}
		if( index < 0 || index >= list.Count ) {
			return null;
		}
		return list[index];
	}

	private AssetFileData m_voteDialogAsset = null;
	public AssetFileData VoteDialogAsset{ get{ return m_voteDialogAsset;} }

	private AssetFileData m_currentInfoDialogAsset = null;
	public AssetFileData CurrentInfoDialogAsset{ get{ return m_currentInfoDialogAsset;} }

	private string m_rulePageUrl = string.Empty;
	public string RulePageUrl{ get{ return m_rulePageUrl;} }
	private string m_resultPageUrl = string.Empty;
	public string ResultPageUrl{ get{ return m_resultPageUrl;} }

	private int m_eventPoint = 0;
	public int EventPoint { get{ return m_eventPoint; } }
	/// <summary>
	/// Negative values are ignored: UpdateEventPoint(-1) keeps the current point, while
	/// UpdateEventPoint(0) sets it to zero.
	/// </summary>
	public void UpdateEventPoint( int p ) { m_eventPoint = ( p < 0 ? m_eventPoint : p ); }

	private SoundManager.BgmParam m_bgmParam = null;
	public SoundManager.BgmParam BGMParam{ get{ return m_bgmParam; } }

	//-----------------------------------------

	public override void json2Data(JSONObject jsonObject)
	{
		if( jsonObject == null ){
			return;
		}

		if( jsonObject.HasField( KEY_CONTEST_INFO ) ){
			ParseContestInfo( jsonObject.GetField( KEY_CONTEST_INFO ) );
		}

		// Read from the top level, not from contestInfo; a missing field sets 0 and overwrites any
		// earlier value.
		m_eventPoint = jsonObject.GetInt( KEY_EVENT_POINT, 0 );
	}

	/** KEY_CONTEST_INFO.
	 */
	private void ParseContestInfo( JSONObject jsonObject ) {
		if( jsonObject == null )
			return;

		m_contestId = jsonObject.GetInt( KEY_CONTEST_ID, 0 );

		//--------------------------
		// 20150804 変更
		int ver = jsonObject.GetInt( KEY_BG_ASSET_VER, 1 );
		string name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString( KEY_BG_ASSET_NAME, string.Empty ), false );
		m_bgAsset = new AssetFileData( "voevm_" + name, ver );

		ver = jsonObject.GetInt( KEY_TOP_PAGE_ASSET_VER, 1 );
		name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString( KEY_TOP_PAGE_ASSET_NAME, string.Empty ), false );
		m_topPageAsset = new AssetFileData( "voevm_" + name, ver );

		ver = jsonObject.GetInt( KEY_VOTE_DIALOG_ASSET_VER, 1 );
		name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString( KEY_VOTE_DIALOG_ASSET_NAME, string.Empty ), false );
		m_voteDialogAsset = new AssetFileData( "voevm_" + name, ver );

		ver = jsonObject.GetInt( KEY_CURRENT_INFO_ASSET_VER, 1 );
		name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString( KEY_CURRENT_INFO_ASSET_NAME, string.Empty ), false );
		m_currentInfoDialogAsset = new AssetFileData( "voevm_" + name, ver );
		//--------------------------

		m_text = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString(KEY_TEXT, string.Empty), true);

		m_endTimeString = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString( KEY_END_TIME_STRING, string.Empty ), false );

		if( jsonObject.HasField( KEY_AWARD_LIST ) ) {
			ArrayList valList = jsonObject.GetField( KEY_AWARD_LIST ).list;
			List< string > titleList = null;
			for( int i = 0; i < valList.Count; i++ ) {
				JSONObject _json = (JSONObject)valList[i];
				int _rankingId = _json.GetInt( KEY_AWARD_LIST_ASSET_ID, -1 );

				ver = _json.GetInt( KEY_AWARD_LIST_ASSET_VER, 1 );
				name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( _json.GetString( KEY_AWARD_LIST_ASSET_NAME, string.Empty ), false );

				// 20150805 追加項目
				bool flag = ( _json.GetInt( KEY_EVOLFES_SELECTION, 0 ) == 1 ? true : false );
				if( _json.HasField( KEY_EVOLFES_TITLE_LIST ) ){
					titleList = new List< string >( _json.GetStringArray( KEY_EVOLFES_TITLE_LIST, true ) );
				}

				// Entries are appended in response order, and that order fixes the positions
				// GetContestInfo reads. A missing rankingId is stored as -1.
				m_awardList.Add( new ContestBaseInfo( _rankingId, new AssetFileData( "voevm_" + name, ver ), flag, titleList ) );
			}
		}

		m_resultPageUrl			= AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString(	KEY_RESULT_URL,				string.Empty ), false );

		m_rulePageUrl			= AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString(	KEY_RULE_URL, 				string.Empty ), false );

		// 20150805 変更 進化祭用 KEY_RULE_URL が入ってないかもしれない対策。
		if( jsonObject.HasField( KEY_EVOLFES_RULE ) ){
			m_rulePageUrl		= AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString(	KEY_EVOLFES_RULE, 				string.Empty ), false );
		}

		// 20150805 変更 進化祭用 KEY_RESULT_URL が入ってないかもしれない対策。
		if( jsonObject.HasField( KEY_EVOLFES_INTERIM_REPORT_URL ) ){
			m_resultPageUrl		= AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString(	KEY_EVOLFES_INTERIM_REPORT_URL,				string.Empty ), false );
		}

		//--------------------------
		// BGM対応
		int bgmId		= jsonObject.GetInt( KEY_BGM_LOOP_ID, -1 );
		int introBgmId	= jsonObject.GetInt( KEY_BGM_INTRO_ID, -1 );
		float leng		= jsonObject.GetFloat( KEY_BGM_INTRO_LENGTH, 0f );

		m_bgmParam = new SoundManager.BgmParam() {
			bgmId			= bgmId,
			introBgmId		= introBgmId,
			introSecLength	= leng,
		};
		//--------------------------

	}

	public override bool validateData()
	{
		return true;
	}
}
