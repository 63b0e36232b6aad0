/*
 * 投票結果データクラス
 */
public class VoteResponseData : AbstractData {
	// 定数
	public static string RESULT_EVENT_POINT = "resultEventPoint";
	public static string RESULT_USER_VOTE_COUNT = "resultUserVoteCount";
	public static string CHARA_ID = "charaId";
	public static string RANKING_ID = "rankingId";
	
	// メンバ変数
	public int rankingId = 0;
	public int charaId = 0;
	public int charaTotalVotedPoint = 0;
	public int currentUserEventPoint = 0;
	
	// コンストラクタ
	public VoteResponseData(){}
	
	//JSONから読みだし
	public override void json2Data(JSONObject jsonObject){
		// Each missing field yields -1 instead of the field default of 0.
		rankingId 				= jsonObject.GetInt(RANKING_ID, -1);
		charaId 				= jsonObject.GetInt(CHARA_ID, -1);
		// charaTotalVotedPoint is read from the "resultUserVoteCount" key, and
		// currentUserEventPoint is read from "resultEventPoint".
		charaTotalVotedPoint 	= jsonObject.GetInt(RESULT_USER_VOTE_COUNT, -1);
		currentUserEventPoint 	= jsonObject.GetInt(RESULT_EVENT_POINT, -1);
	}
	
	public override bool validateData(){
		return true;
	}
}
