/// <summary>
/// Quest identity packet holding a quest ID, event ID, dungeon index and title. Serialize adds them
/// under short keys to an object the caller supplies. Deserialize reads the same keys back, using 0
/// for missing numbers and an empty string for a missing title.
/// </summary>
public class Coop2PQuestInfoData : Coop2PSocketDataBase
{
	private const string COOP2P_QUEST_ID = "qid";
	private const string COOP2P_EVENT_ID = "eid";
	private const string COOP2P_DUNGEON_IDX = "dix";
	private const string COOP2P_DUNGEON_TITLE = "dtl";

	public int questID;
	public int eventID;
	public int dungeonIndex;
	public string dungeonTitle;

	public override void Deserialize(JSONObject jsonObj)
	{
		questID = jsonObj.GetInt(COOP2P_QUEST_ID, 0);
		eventID = jsonObj.GetInt(COOP2P_EVENT_ID, 0);
		dungeonIndex = jsonObj.GetInt(COOP2P_DUNGEON_IDX, 0);
		dungeonTitle = jsonObj.GetString(COOP2P_DUNGEON_TITLE, string.Empty);
	}

	public void Serialize(JSONObject jsonObj)
	{
		jsonObj.AddField(COOP2P_QUEST_ID, questID);
		jsonObj.AddField(COOP2P_EVENT_ID, eventID);
		jsonObj.AddField(COOP2P_DUNGEON_IDX, dungeonIndex);
		jsonObj.AddField(COOP2P_DUNGEON_TITLE, dungeonTitle);
	}
}
