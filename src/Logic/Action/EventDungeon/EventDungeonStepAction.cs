/*
 * Quest step action for event dungeons. It requests step deck data from dungeon/getstepdeck and
 * sends the parsed step result to the event-dungeon step callback rather than the base quest one.
 */
using UnityEngine;

public class EventDungeonStepAction : QuestStepAction
{

	public const string POSTDATA_QUESTDUNGEONID = "qdi";
	
	public EventDungeonStepAction()
	{
	}
	
	public override void request2Server(int currentQuestAdditionalEventType = 0)
	{
		this.url = HOST + "/dungeon/getstepdeck";
		m_currentQuestAdditionalEventType = currentQuestAdditionalEventType;
		this.openConnection();
	}

	protected override void recieveQuestStepData(JSONObject obj, int resultu, QuestStepResultData resultData)
	{
		NetworkRequestManager.GetInstance().recieveEventDungeonStep(resultu, resultData);
	}
}
