/*
 * Requests the event dungeon prolog talk script from the server and passes the result code with
 * the parsed script to NetworkRequestManager.
 */
using System.Collections;

public class EventDungeonPrologTalkScriptAction : AbstractNetworkAction
{
	public const string POSTDATA_TALKID = "tallkScriptId";
	
	public EventDungeonPrologTalkScriptAction()
	{
	}
	
	public void request2Server()
	{
		this.url = HOST + "/dungeon/prologtalkscript";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int) jsonObject.GetField(RESULTDATA).n;
		// A negative result code still sends an empty TalkScriptData, so the receiver never gets
		// null.
		if (result < 0) {
			NetworkRequestManager.GetInstance().recieveEventDungeonPrologTalkScript(result, new TalkScriptData());
			return;
		}
		
		ArrayList prologtalkscriptList = jsonObject.GetField("prologtalkscript").list;
		TalkScriptData subtitleData = new TalkScriptData();
		// Only the first list entry is parsed, so the list must hold at least one element.
		subtitleData.json2Data((JSONObject) prologtalkscriptList[0]);
				
		NetworkRequestManager.GetInstance().recieveEventDungeonPrologTalkScript(result, subtitleData);
	}
}
