/*
 * Posts an avatar growth choice for an event dungeon and forwards the result and parsed
 * GrowUpAvatarResultData to OnCompleteGrowUpAvatar.
 */
using UnityEngine;

public class GrowUpAvatarAction : AbstractNetworkAction {

	/// <summary>
	/// Public post-data keys for the event dungeon id, avatar id and growth id.
	/// </summary>
	public static readonly string POST_DATA_EVENT_DUNGEON_ID = "evId";
	public static readonly string POST_DATA_AVATAR_ID = "avtId";
	public static readonly string POST_DATA_GROWTH_ID = "grwhId";

	public void request2Server() {
		url = HOST + "/dungeon/set-event-extension";
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		if (result < 0)
		{
			// Failure forwards null data; the whole response is parsed only when the result is
			// non-negative.
			NetworkRequestManager.GetInstance().OnCompleteGrowUpAvatar(result,null);
			return;
		}

		GrowUpAvatarResultData growUpAvatarResultData = new GrowUpAvatarResultData();
		growUpAvatarResultData.json2Data (jsonObject);

		NetworkRequestManager.GetInstance().OnCompleteGrowUpAvatar(result,growUpAvatarResultData);
	}
}
