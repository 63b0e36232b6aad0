/*
 * Reads raid reconnect state from JSON: whether the battle has finished (aFinish) and a login time
 * (ert). Missing keys give false and 0.
 */
using UnityEngine;

public class RaidReconnectData : AbstractData
{
    //=-=-=-=-=-=-=-=-=-=- Field -=-=-=-=-=-=-=-=-=-=-
	public bool isFinish;
	public long loginTime;

    /// <summary>
    /// The ert key is also used for login time in RaidRoomData and in RaidRoomInfoData members.
    /// </summary>
    readonly string IS_FINISH = "aFinish";
    readonly string LOGIN_TIME = "ert";
	
	//	-== Json To Data ==-
	public override void json2Data(JSONObject jsonObject)
	{
		this.isFinish = this.getJsonBoolField(jsonObject, IS_FINISH, false);
		this.loginTime = this.getJsonLongField(jsonObject, LOGIN_TIME, 0);
	}
	
	//	-== Check Data is valid? ==-
	public override bool validateData(){ return true; }

	//=-=-=-=-=-=-=-=-=-=- Local Method -=-=-=-=-=-=-=-=-=-=-
	public virtual void print() { }
}
