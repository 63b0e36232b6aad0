/*
 * Sends a request to /dungeon/set-event-extension and opens the connection; doAction takes nothing
 * from the reply. The class also exposes the evId and f key names.
 */
using UnityEngine;

public class SetEventDungeonExtensionAction : AbstractNetworkAction
{
	public const string API_PARAM_EVENT_ID = "evId";
	public const string API_PARAM_EVENT_FLOOR = "f";
	
	public SetEventDungeonExtensionAction()
	{
	}
	
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/dungeon/set-event-extension";
		
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
	}
}
