/*
 * Parses the contest part of a response and stores the results in the shared
 * AwardResourceDataManager singleton, so nothing parsed here is kept on the instance. json2Data
 * walks each rankingArray entry, reads its rankingId and asks the manager whether that id is a
 * character ranking. If it is, the entry's character list is parsed once per id and the event-name
 * table is rebuilt. Any other id is parsed as one AwardVoteEventData. json2EvolFestivalData walks
 * the same array for the evolution-festival layout and stores a category object and a festival
 * data list on the manager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AwardContestDataContainer : AbstractData {
	public static readonly string KEY_CONTEST = "rankingArray";
	private static readonly string KEY_CONTEST_DATA = "rankingData";
	private static readonly string KEY_CONTEST_DATA_ID = "rankingId";
	private static readonly string KEY_CONTEST_DATA_IMG = "titleImg";

	private static readonly string KEY_CHARA_DATA_LIST = "charaDataArray";

	public static readonly string KEY_EVENT_DATA_LIST = "eventDataArray";
	private static readonly string KEY_EVENT_DICT_DATA = "eventNames";

//---------------------------------------------------------------
// 進化フェス用

	private static readonly string KEY_EVOLFES_DATA_LIST = "evoFesDataArray";
	private static readonly string KEY_EVOLFES_SELECTION_COMMENT = "comment";

//---------------------------------------------------------------

	/**
	 @param jsonObject このクラスにパースされる前のjsonObject
	 *///
	public override void json2Data(JSONObject jsonObject)
	{
		// A null response returns at once, so the manager keeps whatever it already held.
		if( jsonObject == null ){
			return;
		}
		if( jsonObject.HasField( KEY_CONTEST ) ){
			ArrayList _cJSONList = jsonObject.GetField( KEY_CONTEST ).list;

			// array内のrankingDataで一周させる
			for( int _fori = 0;_fori < _cJSONList.Count;_fori++ ){
				JSONObject _rankingObj = (JSONObject)_cJSONList[_fori];

				// 対象となるRanking種別IDを求める
				int rankingId = -1;
				// A missing rankingData object or rankingId leaves rankingId at -1, and that value
				// is still handed to IsCharaParseRankingId to choose the branch.
				if( _rankingObj.HasField( KEY_CONTEST_DATA ) ){
					JSONObject _ranking = _rankingObj.GetField(KEY_CONTEST_DATA);
					rankingId = _ranking.GetInt( KEY_CONTEST_DATA_ID, -1 );
				}

				// The manager alone decides the branch: character rankings get both a character
				// list and the event-name array, and every other id is stored as vote event data.
				if( EL_Singleton<AwardResourceDataManager>.I.IsCharaParseRankingId( rankingId ) ) {
					// キャラ情報をParseすべきrankingId
					// rankingIdに対応するキャラリストをパースしてデータに保管する
					this.json2CharaDataList( rankingId, _rankingObj );
					this.json2EventNameList( _rankingObj );
				}else{
					// イベントID情報をParseすべきrankingId
					this.json2EvendDataList( rankingId, _rankingObj );
				}
			}
		}

	}

	/** レスポンスからキャラリストをパースしてResourceManagerにset
	 @param rankingId	パース対象のrankingId
	 @param jsonObject	このRankingIDに関連付いたjsonObject
	 *///
	private void json2CharaDataList( int rankingId, JSONObject jsonObject ){
		if( jsonObject == null ){
			return;
		}

		if( jsonObject.HasField( KEY_CHARA_DATA_LIST )==false ){
			return;
		}
		AwardResourceDataManager _resourceManager = EL_Singleton<AwardResourceDataManager>.GetInstance();
		if( _resourceManager.IsCharaParseRankingId( rankingId ) ){
			// キャラデータを格納済みならParseは行わない
			List<AwardVoteCharaData> srcList = _resourceManager.GetCharaDataList(rankingId);
			// The parsed list is cached per rankingId, so once a non-empty list is stored, later
			// responses for that id are ignored and the first list is kept.
			if( srcList != null && srcList.Count > 0 ) {
				return;
			}
			// A cached value that is null or has zero entries is replaced by the newly parsed
			// list.
			_resourceManager.SetCharaDataList( rankingId, this.ParseCharaDataList( jsonObject )  );
		}
	}

	/**
	 * このJSONObject内にある key : KEY_CHARA_DATA_LIST のArrayLIst内のJSONObjectを
	 * すべて AwardVoteCharaDataにパースする
	 *///
	private List<AwardVoteCharaData> ParseCharaDataList( JSONObject jsonObject ){
		// The caller must have checked HasField for the character array first. Every element is
		// parsed in array order and added without calling validateData, so incomplete characters
		// stay in the list.
		ArrayList _cJSONList = jsonObject.GetField( KEY_CHARA_DATA_LIST ).list;
		List<AwardVoteCharaData> _cDataList = new List<AwardVoteCharaData>();
		for(int _fori=0;_fori<_cJSONList.Count;_fori++){
			AwardVoteCharaData _cData = new AwardVoteCharaData();
			_cData.json2Data( (JSONObject)_cJSONList[_fori] );
			_cDataList.Add( _cData );
		}
		return _cDataList;
	}

	/** jsonObjectに保管されたイベントをAwardVoteEventDataにパースしてResourceManagerにset
	 @param	contestId	コンテストID
	 @param	jsonObject	コンテストID保有のjsonObject
	 *///
	private void json2EvendDataList( int contestId, JSONObject jsonObject ){
		if( jsonObject == null ){
			return;
		}

		// The whole ranking entry is handed to AwardVoteEventData.json2Data, which reads its own
		// fields from it.
		AwardVoteEventData _eventData = new AwardVoteEventData();
		_eventData.json2Data( jsonObject );
		EL_Singleton<AwardResourceDataManager>.I.SetVoteEventData( _eventData );
	}

	/** イベント名一覧ディクショナリを配列にしてResourceManagerにset
	 @param	jsonObject	eventNames を保有するjsonObject
	 *///
	private void json2EventNameList( JSONObject jsonObject ){
		if( jsonObject == null ){
			return;
		}

		if( jsonObject.HasField( KEY_EVENT_DICT_DATA )==false ){
			return;
		}
		// eventNames is a JSON object whose keys are numbers written as strings and whose values
		// are the event names.
		Dictionary<string,string> _eventDic = jsonObject.GetField( KEY_EVENT_DICT_DATA ).ToDictionary();
		if( _eventDic == null || _eventDic.Count<1 ){
			return;
		}

		// Keys are treated as 1-based positions and the array length is the largest key: keys "1"
		// and "3" give a length of 3, with names at indexes 0 and 2. A non-numeric key makes
		// int.Parse throw.
		int _max = _eventDic.Max( item=>{ return int.Parse( item.Key ); } );
		string[] _eventNameList = new string[_max];
		// Pre-filling with empty strings means positions with no key read as "" rather than null.
		for( int _fori=0;_fori<_max;_fori++ ){
			_eventNameList[_fori]=string.Empty;
		}
		// イベント名をJson -> array に変換。
		foreach( KeyValuePair<string,string> _item in _eventDic ) {
			int _index = int.Parse(_item.Key)-1;
			// Keys below 1 map to a negative index and are skipped.
			if( _index < 0 || _max <= _index ) {
				continue;
			}
			_eventNameList[_index] = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( _item.Value, false );
		}

		// The array is only stored when the singleton instance exists; otherwise the parsed names
		// are dropped.
		if( EL_Singleton<AwardResourceDataManager>.IsValid() == true ) {
			EL_Singleton<AwardResourceDataManager>.I.SetEvevntNameArray( _eventNameList );
		}
	}

	public override bool validateData()
	{
		return true;
	}

	/// <summary>
	/// Reads the same rankingArray key as json2Data but looks for title image, festival list and
	/// comment fields inside each entry.
	/// </summary>
	public void json2EvolFestivalData( JSONObject jsonObj ) {
		if( jsonObj == null ) {
			return;
		}
		if( jsonObj.HasField( KEY_CONTEST ) ){
			ArrayList _cJSONList = jsonObj.GetField( KEY_CONTEST ).list;

			// array内のrankingDataで一周させる
			for( int _fori = 0; _fori < _cJSONList.Count; _fori++ ) {
				JSONObject jsonObject = (JSONObject)_cJSONList[_fori];
	
				// 進化祭データ
				string titleImagePath = string.Empty;
				// A fresh category object is made for every entry, so fields missing from an entry
				// stay at their defaults instead of carrying over.
				EvolFestivalCategoryData categoryData = new EvolFestivalCategoryData();
				// タイトル画像
				if( jsonObject.HasField( KEY_CONTEST_DATA ) ) {
					JSONObject rankingInfo = jsonObject.GetField(KEY_CONTEST_DATA);
					titleImagePath = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( rankingInfo.GetString( KEY_CONTEST_DATA_IMG, string.Empty ), false );
					categoryData.titleImagePath = titleImagePath;
				}

				// 進化祭カテゴリデータ
				if( jsonObject.HasField( KEY_EVOLFES_DATA_LIST ) ) {
					List<EvolFestivalData> evolFestivalDataList = jsonObject.GetDataList<EvolFestivalData>( KEY_EVOLFES_DATA_LIST );
					EL_Singleton<AwardResourceDataManager>.I.EvolFestivalDataList = evolFestivalDataList;
				}

				// 進化祭選択中コメント
				if( jsonObject.HasField( KEY_EVOLFES_SELECTION_COMMENT ) ){
					string comment = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString( KEY_EVOLFES_SELECTION_COMMENT , string.Empty), false );
					categoryData.comment = comment;
				}
				// This assignment runs for every entry, so with several entries the manager ends
				// up with the last entry's category data and the last festival list that was
				// present.
				EL_Singleton<AwardResourceDataManager>.I.EvolFestivalCategoryData = categoryData;

			}
		}
	}
}
