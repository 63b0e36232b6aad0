/*
 * Requests the talk scripts for an event dungeon and turns each entry of the reply's TalkScript
 * array into a TalkScriptData. These are passed to NetworkRequestManager together with the result
 * code and a clear-present flag. The five POSTDATA_TALKID strings are post keys for talk script
 * IDs.
 */
using System.Collections;
using System.Collections.Generic;

public class EventDungeonTalkScriptAction : AbstractNetworkAction
{
	public const string POSTDATA_TALKID1 = "tallkScriptId1";
	public const string POSTDATA_TALKID2 = "tallkScriptId2";
	public const string POSTDATA_TALKID3 = "tallkScriptId3";
	public const string POSTDATA_TALKID4 = "tallkScriptId4";
	public const string POSTDATA_TALKID5 = "tallkScriptId5";

	/// <summary>
	/// Kept on the instance. If a reply has no clearPresent field, the value from an earlier reply
	/// on this object, or false, is sent.
	/// </summary>
	private bool clearPresentFlg;

	public EventDungeonTalkScriptAction()
	{
	}
	
	public void request2Server()
	{
		this.url = HOST + "/dungeon/talkscript";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int) jsonObject.GetField(RESULTDATA).n;
		if (result < 0) {
		}
		
		List<TalkScriptData> talkDataList = new List<TalkScriptData>();
		// Without a TalkScript field, an empty list rather than null reaches the manager, and
		// entries keep their reply order.
		if (jsonObject.HasField("TalkScript"))
		{
			ArrayList talkList = jsonObject.GetField("TalkScript").list;
			foreach(JSONObject json in talkList)
			{
				TalkScriptData subtitleData = new TalkScriptData();
				subtitleData.json2Data(json);
				talkDataList.Add(subtitleData);
			}
		}

		if(jsonObject.HasField("clearPresent"))
		{
			this.clearPresentFlg = jsonObject.GetBool("clearPresent",false);
		}

		NetworkRequestManager.GetInstance().recieveEventDungeonTalkScript(result, talkDataList, clearPresentFlg);
	}
}
