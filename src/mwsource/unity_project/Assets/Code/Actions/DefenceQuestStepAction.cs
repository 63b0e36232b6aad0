/*
 * Sends a quest step request to the defenders step-deck endpoint and passes the parsed step result
 * to NetworkRequestManager.
 */
using UnityEngine;


//任意のクエストの上で、ステップを進めるレスポンス
//しかし、防御側のデッキはサーバーサイドに乗っているので、
//ステップを進めるとだけやるリクエストになる
public class DefenceQuestStepAction : QuestStepAction
{
	public DefenceQuestStepAction()
	{
	}


	/**
	 * サーバーへのリクエスト要求
	 */
	public override void request2Server(int currentQuestAdditionalEventType = 0)
	{
		//URL
		url = HOST + "/quest/getdefendersstepdeck";
		m_currentQuestAdditionalEventType = currentQuestAdditionalEventType;

		//データ取得開始
		openConnection();
	}
	/// <summary>
	/// Ignores obj and forwards only the result code and the parsed step data.
	/// </summary>
	protected override void recieveQuestStepData(JSONObject obj, int resultu, QuestStepResultData resultData)
	{
		NetworkRequestManager.GetInstance().recieveQuestStepData(resultu, resultData);
	}
}
