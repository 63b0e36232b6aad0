/*
 * Tells the server which sortie team to use for the area event and forwards the returned area
 * info, if any, to NetworkRequestManager.
 */
using UnityEngine;

/// <summary>
/// 【ディートリヒステージ】HQ画面：どの出撃チームにするかのリクエスト
/// </summary>
public class DieEventMoveTeamAction : AbstractNetworkAction
{
	public DieEventMoveTeamAction ()
	{
	}

	public static readonly string POSTDATA_TEAM_ID = "teamId";
	
	public void Request2Server()
	{
		this.url = HOST + "/area-event-dietrich/choice-team";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		//resultUでチェック
		int resultu = (int)jsonObject.GetField(RESULTDATA).n;

		//失敗はresultへ
		if(resultu < 0)	// リザルトが0未満はエラー　成功をまとめて
		{
			// A negative result skips all parsing and delivers null area data.
			NetworkRequestManager.GetInstance().ReceiveDieEventMoveTeam(resultu, null);
			return;
		}
		
		AreaData areaData = null;
		// areaData stays null when areaInfo is absent or null. The receiver can therefore get a
		// non-negative result with null area data.
		if(jsonObject.HasField("areaInfo"))
		{
			JSONObject areaJson = jsonObject.GetField("areaInfo");
			if(areaJson != null)
			{
				areaData = new AreaData();
				areaData.json2Data(areaJson);
			}
		}
		
		NetworkRequestManager.GetInstance().ReceiveDieEventMoveTeam(resultu, areaData);
	}
}
