/*
 * Requests a new network hash from the server, saves any returned hash to PlayerPrefs and hands
 * the numeric result code to the request manager.
 */
using UnityEngine;

/// <summary>
/// New Game のリジュエムリクエスト　　NHash
/// </summary>
public class NewNHashAction : AbstractNetworkAction
{
    public void request2Server() 
	{
        url = AbstractNetworkAction.HOST + "/register/requestnewnhash";

		openConnection();
	}

	protected override void doAction (JSONObject jsonObject)
	{

        JSONObject nHJson = jsonObject.GetField(NETWORKHASH);
        // The saved hash is replaced only when the response carries one.
        if (nHJson != null)
        {
            // 新規取得
            PlayerPrefs.SetString(AbstractNetworkAction.NETWORKHASH, nHJson.str);
            PlayerPrefs.Save();
        }

        // The result code arrives as a JSON number and is cast to int.
        int result = (int)jsonObject.GetField(RESULTDATA).n;
        NetworkRequestManager.GetInstance().recieveNewNHash(result);
    }
}
