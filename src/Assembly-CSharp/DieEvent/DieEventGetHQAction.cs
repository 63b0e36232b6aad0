/*
 * Fetches the HQ base info for the area event and passes it to NetworkRequestManager as
 * DieEventHQData. When the result is negative, the result code is sent with null data instead.
 */
using UnityEngine;

/// <summary>
/// 【ディートリヒステージ】HQ画面：HQデータ取得
/// </summary>
public class DieEventGetHQAction : AbstractNetworkAction
{
	public DieEventGetHQAction ()
	{
	}

	/// <summary>
	/// Post key for the team ID; this class does not read it itself.
	/// </summary>
	public static readonly string POSTDATA_TEAM_ID = "teamId";

	public void Request2Server()
	{
		this.url = HOST + "/area-event-dietrich/get-base-info";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		//resultUでチェック
		int resultu = (int)jsonObject.GetField(RESULTDATA).n;
		
		//失敗はresultへ
		if(resultu < 0)	// リザルトが0未満はエラー　成功をまとめて
		{
			NetworkRequestManager.GetInstance().ReceiveDieEventGetHQ(resultu, null);
			return;
		}

		DieEventHQData data = new DieEventHQData();
		// json2Data is given the whole reply object, not a sub-field.
		data.json2Data(jsonObject);

		NetworkRequestManager.GetInstance().ReceiveDieEventGetHQ(resultu, data);
	}
}
