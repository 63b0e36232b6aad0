/*
 * Carries a vote request with a ranking ID, a character ID and the points to spend. Data2Json
 * writes the three fields into a new JSON object under the same keys json2Data reads, and
 * json2Data uses -1 for any missing key.
 */
using System;

/*
 * 投票送信データクラス
 */
public class VoteSendData : AbstractData {
	// 定数
	public static string CHARA_ID = "charaId";
	public static string RANKING_ID = "rankingId";
	public static string USE_POINT = "usePoint";
	
	// メンバ変数
	public int rankingId = 0;
	public int charaId = 0;
	public int usePoint = 0;
	
	// コンストラクタ
	public VoteSendData(){}
	
	//JSONから読みだし
	public override void json2Data(JSONObject jsonObject){
		rankingId 	= jsonObject.GetInt(RANKING_ID, -1);
		charaId 	= jsonObject.GetInt(CHARA_ID, -1);
		usePoint 	= jsonObject.GetInt(USE_POINT, -1);
	}
	
	// データからJSONを作成する
	public JSONObject Data2Json(){
		JSONObject jsonObj = new JSONObject(JSONObject.Type.OBJECT);
		jsonObj.AddField(CHARA_ID, charaId);
		jsonObj.AddField(RANKING_ID, rankingId);
		jsonObj.AddField(USE_POINT, usePoint);
		return jsonObj;
	}
	
	public override bool validateData(){
		return true;
	}
}
