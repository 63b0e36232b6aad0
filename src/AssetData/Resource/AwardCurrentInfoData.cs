/*
 * Parses the current vote counts from a response into a flat list of AwardVoteLogData and hands it
 * to AwardResourceDataManager.SetLogList. The voteResult items of every rankingArray entry are
 * merged into one list in array order, so counts from different rankings are not kept apart.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// 現在の投票状況Data
/// </summary>
public class AwardCurrentInfoData : AbstractData {
    private static readonly string KEY_CONTEST = "rankingArray";
    private static readonly string KEY_VOTE_RESULT = "voteResult";
	private static readonly string KEY_VOTE_RESULT_ID = "id";
	private static readonly string KEY_VOTE_RESULT_COUNT = "vCnt";

	/// <summary>
	/// 各投票対象の投票数を保持したクラス
	/// </summary>
	public class AwardVoteLogData {
		private int m_voteCount = 0;
		public int VoteCount {
			get { return this.m_voteCount; }
		}
		private int m_voteId = -1;
		public int VoteID {
			get { return this.m_voteId; }
		}
		public AwardVoteLogData( int id, int count ) {
			m_voteId	= id;
			m_voteCount	= count;
		}
	}

	/// <summary>
	/// 各投票対象の投票数をParseするためのメソッド
	/// </summary>
	public override void json2Data( JSONObject jsonObject ) {
		if( jsonObject == null ){
			return;
		}
		// The list is passed on even when rankingArray is absent, so the manager's log list is
		// replaced by an empty one; only a null response leaves it unchanged.
		List<AwardVoteLogData> list = new List<AwardVoteLogData>();
		// 各投票対象
		if( jsonObject.HasField( KEY_CONTEST ) ) {
			ArrayList _cJSONList = jsonObject.GetField( KEY_CONTEST ).list;
			for( int i= 0, imgMax= _cJSONList.Count; i < imgMax; i++ ) {
				JSONObject _cJSONObj = (JSONObject)_cJSONList[i];
				if( _cJSONObj.HasField( KEY_VOTE_RESULT ) ) {
					ArrayList jsonList = _cJSONObj.GetField( KEY_VOTE_RESULT ).list;
					int id = 0;
					int count = 0;
					for( int j = 0, jMax = jsonList.Count; j < jMax; ++j ) {
						JSONObject logJson = (JSONObject)jsonList[j];
						id		= logJson.GetInt( KEY_VOTE_RESULT_ID, -1 );
						count	= logJson.GetInt( KEY_VOTE_RESULT_COUNT, 0 );
						// Items with no id (read as -1) or with a zero count are dropped; a
						// negative count still passes this check.
						if( id == -1 || count == 0 ){ continue;	}
						list.Add( new AwardVoteLogData( id, count ) );
					}
				}
			}
		}
		// ログの結果をセット
		EL_Singleton<AwardResourceDataManager>.I.SetLogList( list );
	}

	public override bool validateData(){
		return true;
	}
}
