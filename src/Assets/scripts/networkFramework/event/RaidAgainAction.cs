/*
 * Asks the coopraid again endpoint whether the chosen raid can be tried again. On success it
 * reports the first parsed UserStatus entry and a RaidPortalData built from the same response to
 * NetworkRequestManager.ReceiveRaidAgain.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;

/// <summary>
/// 降臨リトライ（選択したクエストが挑戦可能かチェックするAPI）
/// </summary>
public class RaidAgainAction : AbstractNetworkAction {

	public readonly string POST_EVENT = "event";

    public enum GET_TYPE
    {
        NONE,
        EVENT,
        NORMAL,
        MAX
    }

	private const string USER_STATUS = "UserStatus";

	public UserStatusData userData;
	public RaidPortalData data;

    public void request2Server()
    {
        url = HOST + "/coopraid/again";
        openConnection();
    }

	protected override void doAction(string rawDecryptedData){
		
		JSONObject json = decrypt2JSON(rawDecryptedData);
		
		int apiResult = (int)json.GetField("resultData").n;

        if (apiResult < 0)
        {
            // On error both the status and the portal data are passed as null.
            NetworkRequestManager.GetInstance().ReceiveRaidAgain(apiResult, null, null);
            return;
        }


		// The response needs at least one UserStatus entry, because only element 0 is used.
		ArrayList statusArray = JsonManager.parseJson(USER_STATUS, json);

	    // The parsed data is also kept in the public field after the callback.
	    data = new RaidPortalData();
	    data.json2Data(json);

		NetworkRequestManager.GetInstance().ReceiveRaidAgain(apiResult, (UserStatusData)statusArray[0], data);

	}
}
