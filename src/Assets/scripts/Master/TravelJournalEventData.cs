/*
 * Parses the travel journal event data into two lists, the missions in progress and the missions
 * whose reward was already received, and exposes them through two getters.
 */
using System.Collections.Generic;

public class TravelJournalEventData : AbstractData
{
	private List<EventMissionItemData> eventMissionItemData;		// 現在進行しているミッション名リスト
	private List<TravelJournalMissionData> gotRewardMissionData;	// 達成済みミッションリスト
	private readonly string EVENT_ITEM_DATA = "eventItemData";
	private readonly string GET_REWARD_MISSION = "gotRewardMission";
	
	public TravelJournalEventData() : base ()
	{
	}
	
	public List<EventMissionItemData> GetEventMissionItemData()
	{
		return this.eventMissionItemData;
	}

	public List<TravelJournalMissionData> GetGotRewardMissionData()
	{
		return this.gotRewardMissionData;
	}
	
	public override void json2Data(JSONObject jsonObj)
	{
		// Both lists are reset to null before parsing. A getter returns null when its field is
		// absent and an empty list when the field is an empty array, so callers must check for
		// null.
		this.eventMissionItemData = null;
		this.gotRewardMissionData = null;
		if (jsonObj.HasField(this.EVENT_ITEM_DATA))
		{
			var eventMissions = jsonObj.GetField(this.EVENT_ITEM_DATA);
			if (eventMissions != null)
			{
				var missionItem = new List<EventMissionItemData>();
				// Each array element is parsed by the item type's own json2Data, keeping the JSON
				// order.
				for (int i = 0; i < eventMissions.list.Count; i++)
				{
					var json = (JSONObject)eventMissions.list[i];
					var eventMission = new EventMissionItemData();
					eventMission.json2Data(json);
					missionItem.Add(eventMission);
				}
				this.eventMissionItemData = missionItem;
			}
		}

		if (jsonObj.HasField(this.GET_REWARD_MISSION))
		{
			JSONObject gotRewardMission = jsonObj.GetField(this.GET_REWARD_MISSION);
			if (gotRewardMission != null)
			{
				var missionData = new List<TravelJournalMissionData>();
				for (int i = 0; i < gotRewardMission.list.Count; i++)
				{
					var pobj = (JSONObject)gotRewardMission.list[i];
					var mission = new TravelJournalMissionData();
					mission.json2Data(pobj);
					missionData.Add(mission);
				}
				this.gotRewardMissionData = missionData;
			}
		}
	}
	
	public override bool validateData()
	{
		return true;
	}
}
