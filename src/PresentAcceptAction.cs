/*
 * Sends the present-accept request and turns the reply into the arguments of
 * NetworkRequestManager.recievePresentAccept. Only a positive result code leads to parsing the
 * per-present State entries, the level-up list and the result message. A result of zero or below
 * leaves both lists and the message empty, and a secondary result code, when present, replaces the
 * primary one.
 */
using System;
using System.Collections;
using UnityEngine;

public class PresentAcceptAction : AbstractNetworkAction
{
	public PresentAcceptAction () : base()
	{

	}

	//サーバリクエスト
	public void request2Server()
	{			
		url = HOST + "/present/accept";
		
		openConnection();
	}
		
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		
		ArrayList presentResults = new ArrayList();
		ArrayList levelUpDataList = new ArrayList();
		string resultMessage = string.Empty;
		
		// 正常時
		if(result > 0)
		{
			// プレゼント受け取り結果の解析
			presentResults = JsonManager.parseJson("State", jsonObject);
			
			// ランクアップ情報の解析
			if(jsonObject.HasField("levelUpListToPresent"))
			{
				ArrayList list = jsonObject.GetField("levelUpListToPresent").list;
				foreach(JSONObject eachObj in list)
				{
					LevelData data = new LevelData();
					data.json2Data(eachObj);
					// A level of 0 ends the scan, so that entry and every entry after it are
					// dropped. Only the level-ups before the first zero reach the receiver.
					if(data.lv == 0)
					{
						break;
					}
					
					levelUpDataList.Add(data);
				}
			}
			
			// 結果メッセージが存在したら
			if(jsonObject.HasField("rsltMsg"))
			{
				 resultMessage = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString("rsltMsg", string.Empty), false);
				//ここで改行を処理する
				resultMessage = resultMessage.Replace("@@","\n");
			}
		}
		else if(jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			// A result of zero also lands here, because the parsing branch needs a value above
			// zero.
			result = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
		}
		
		NetworkRequestManager.GetInstance().recievePresentAccept(result, presentResults, levelUpDataList, resultMessage);
	}
}
