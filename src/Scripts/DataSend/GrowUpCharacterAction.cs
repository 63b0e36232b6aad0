/*
 * Posts a character growth choice for an area event and forwards the result and parsed
 * GrowUpCharacterResultData to OnCompleteGrowUpCharacter.
 */
using UnityEngine;

public class GrowUpCharacterAction : AbstractNetworkAction {

	/// <summary>
	/// Public post-data keys; the avatar and growth keys share their values with
	/// GrowUpAvatarAction.
	/// </summary>
	public static readonly string POST_DATA_AREA_ID = "areaId";
	public static readonly string POST_DATA_AVATAR_ID = "avtId";
	public static readonly string POST_DATA_GROWTH_ID = "grwhId";

	public void request2Server() {
		url = HOST + "/area-event/set-area-event-data";
		openConnection();
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		if (result < 0)
		{
			// Failure forwards null data, so the receiver must check the result before using it.
			NetworkRequestManager.GetInstance().OnCompleteGrowUpCharacter(result,null);
			return;
		}

		GrowUpCharacterResultData growUpCharacterResultData = new GrowUpCharacterResultData();
		growUpCharacterResultData.json2Data (jsonObject);

		NetworkRequestManager.GetInstance().OnCompleteGrowUpCharacter(result,growUpCharacterResultData);
	}
}
