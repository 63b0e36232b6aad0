/*
 * Requests the co-op raid total ranking page from the server and turns the decrypted JSON reply
 * into event info, the user's own rank and a ranking list for NetworkRequestManager. Set
 * StartOrder and PageNo before calling request2Server, which builds the query URL and opens the
 * connection; doAction runs on the response.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidRankingAction : AbstractNetworkAction {

	//==============================
	// 変数:パラメータ名
	//==============================

	// 定数:順位
	public const string PARAM_START_ORDER = "startOrder=";

	// 定数:ページ指定
	public const string PARAM_PAGE_NUM = "pageNo=";

	// 取得開始ランキング順位
	private int startOrder = 1;

	// ページ指定
	private int pageNo = 1;
	public int StartOrder
	{
		get { return startOrder; }
		set { startOrder = value; }
	}
	public int PageNo
	{
		get { return pageNo; }
		set { pageNo = value; }
	}
		
	//==============================
	// メソッド
	//==============================

	//---------------------------------------
	// サーバに送信する
	//---------------------------------------
	public void request2Server() {

		// URL
		url = HOST + "/coopraidranking/total";

		// URLパラメータ
		string param = "?" + PARAM_START_ORDER + startOrder
			+ "&" + PARAM_PAGE_NUM + pageNo;

		// The url is reassigned just above, so repeated calls never stack parameters; with the
		// defaults the query is "?startOrder=1&pageNo=1".
		url += param;

		// 暗号化したパラメータデータを作成して、サーバに送信する
		openConnection();
	}

	//---------------------------------------
	// サーバからレスポンスを受信した時に実行する
	//---------------------------------------
	protected override void doAction(string rawDecryptedData) {

		// JSON形式からJSONデータに変換
		JSONObject data = decrypt2JSON(rawDecryptedData);

		// 結果を取得
		int resultCode = (int)data.GetField(RESULTDATA).n;

		// データが取れなかった場合
		if(resultCode < 0) {
			// A negative result code skips all parsing and reports completion with every data
			// argument null.
			NetworkRequestManager.GetInstance().receiveRaidRanking(
				resultCode, true, null, null, null
			);

			return;
		}

		// 通信状態
		bool isComplete = (int)data.GetField("comSt").n == 0;

		// イベント情報
		RaidRankInfoData eventData = new RaidRankInfoData();
		if(data.HasField("eventInfo")) {
			JSONObject j = data.GetField("eventInfo");
			eventData.json2Data(j);
		} else {
			// A missing field yields null rather than an empty object, so the receiver must check
			// for null.
			eventData = null;
		}

		// 自分のランキングを取得
		RaidRankData userData = new RaidRankData();
		if(data.HasField("userRank")) {
			JSONObject j = data.GetField("userRank");
			userData.json2Data(j);
		} else {
			userData = null;
		}

		// ランキング一覧を取得
		List<RaidRankData> rankList = new List<RaidRankData>();
		string key = "rankings";
		if(data.HasField(key)) {
			JSONObject j = data.GetField(key);
			ArrayList array = j.list;

			for(int i = 0; i < array.Count; i++) {
				JSONObject js = (JSONObject)array[i];
				RaidRankData d = new RaidRankData();
				d.json2Data(js);
				rankList.Add(d);
			}

			if(0 < rankList.Count) {
				// Sorting uses RaidRankData's default comparison rather than the server's order.
				rankList.Sort();
			}

		} else {
			// Null means the field was absent, whereas a present but empty array leaves an empty
			// list.
			rankList = null;
		}


		// NetworkRequestManager側に渡す
		NetworkRequestManager.GetInstance().receiveRaidRanking(
			resultCode, isComplete, eventData, userData, rankList
		);
	}
}
