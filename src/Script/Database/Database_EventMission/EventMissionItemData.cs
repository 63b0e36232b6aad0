/*
 * Parses an event mission entry: a banner image name, time-limit text, a minimum version, and one
 * TravelJournalMissionData per element of the "mission" array. GetEventMissionData returns that
 * list itself, not a copy, so callers share it.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventMissionItemData : AbstractData
{
	public string eventBannerImage = string.Empty;
	public string limitTimeInfo;
	public int minVersion;
	private readonly string EVENT_BANNER_IMAGE = "bigBannerImg";
	private readonly string LIMIT_TIME_INFO = "limitTimeInfo";
	private readonly string MIN_VERSION = "minVersion";
	private readonly string MISSION = "mission";

	// ミッション情報
	private List<TravelJournalMissionData> eventMissionData;

	public EventMissionItemData() { }

	public List<TravelJournalMissionData> GetEventMissionData()
	{
		return eventMissionData;
	}

	public override void json2Data( JSONObject jsonObject )
	{
		eventBannerImage = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, EVENT_BANNER_IMAGE ) );
		limitTimeInfo = convertJSONUnicode2UTF8WithoutEncoding( getJsonStrField( jsonObject, LIMIT_TIME_INFO ) );
		minVersion = getJsonIntField( jsonObject, MIN_VERSION, 0 );
		// ミッション読み込み
		eventMissionData = null;
		// eventMissionData is reset to null just above. A missing "mission" key therefore leaves
		// null rather than an earlier parse's list, while an empty array gives an empty list.
		if( jsonObject.HasField( MISSION ) )
		{
			JSONObject jsonMissionObj = jsonObject.GetField( MISSION );
			if ( jsonMissionObj != null )
			{
				List<TravelJournalMissionData> missionList = new List<TravelJournalMissionData>();
				for ( int j = 0; j < jsonMissionObj.list.Count; j++ )
				{
					// The cast requires every array element to be a JSONObject.
					JSONObject jsonM = (JSONObject)jsonMissionObj.list[j];
					TravelJournalMissionData mdata = new TravelJournalMissionData();
					mdata.json2Data( jsonM );
					missionList.Add( mdata );
				}
				eventMissionData = missionList;
			}
		}
	}

	public override bool validateData()
	{
		return true;
	}
}
