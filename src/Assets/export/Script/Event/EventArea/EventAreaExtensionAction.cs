/*
 * Points url at the area-event info endpoint on HOST, then opens the connection.
 */
using UnityEngine;

public class EventAreaExtensionAction : EventDungeonExtensionAction
{
	// エリアID.
	public const string API_PARAM_AREA_ID = "areaId";
	
	public override void Request2Server ()
	{
		url = HOST + "/area-event/get-area-event-info";
		
		openConnection();
	}
}
