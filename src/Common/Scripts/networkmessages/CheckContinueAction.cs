/*
 * Requests /item/continue and hands the outcome to NetworkRequestManager: a negative result code
 * is passed on with no status, otherwise the first UserStatus entry parsed from the reply goes
 * with it.
 */
using UnityEngine;
using System.Collections;

public class CheckContinueAction : AbstractNetworkAction
{
	public CheckContinueAction()
	{
	}

	public virtual void request2Server()
    {
        this.url = HOST + "/item/continue";
        this.openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int resultNum = (int)jsonObject.GetField(RESULTDATA).n;
        if(resultNum < 0)
        {
            NetworkRequestManager.GetInstance().recieveCheckContinue(resultNum, null);
            return;
        }
        // Expects the parsed list to hold at least one UserStatus entry, and only the first one is
        // used.
        ArrayList parseArray = JsonManager.parseJson("UserStatus",jsonObject);
		UserStatusData json2Data = (UserStatusData)parseArray[0];
        NetworkRequestManager.GetInstance().recieveCheckContinue(resultNum, json2Data);
    }
}
