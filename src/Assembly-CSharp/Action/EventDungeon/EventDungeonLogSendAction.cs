/*
 * Posts an event-dungeon battle log. It reuses BattleLogSendAction's post-data preparation, adds
 * two fields first, and sends the log to the battlelog/dungeon endpoint.
 */
using System.Collections;
using UnityEngine;

public class EventDungeonLogSendAction : BattleLogSendAction
{

	public EventDungeonLogSendAction()
	{
	}

	public override void preparePostData(bool questFinished, ArrayList quizLogDataList, string quizResultListStr, string quizTimeListStr,
	                                        int helperUserId ,ArrayList treasureResultDataList, JSONObject battleLogSendJson = null,
											SubmissionResultData missionResultData=null, MissionStatusResultData missionStatusResultData=null,
											int coop2pFlag = 0)
	{
		// Creates an empty JSON object when the caller passes none, so the two extra fields always
		// have a target before the base class receives it.
		if(battleLogSendJson == null)
		{
			battleLogSendJson = new JSONObject();
		}
		battleLogSendJson.AddField(POSTDATA_QUIZRESULTLIST, quizResultListStr);
		// "qt" carries the quiz time list string next to the quiz result list.
		battleLogSendJson.AddField("qt", quizTimeListStr);
		// The JSON filled above is handed on, so the base preparation builds on these fields.
		base.preparePostData(questFinished, quizLogDataList, quizResultListStr, quizTimeListStr, helperUserId, treasureResultDataList, battleLogSendJson, missionResultData, missionStatusResultData, coop2pFlag);
	}

	public override void request2Server()
	{
		this.url = HOST + "/battlelog/dungeon";
		this.openConnection();
	}
}
