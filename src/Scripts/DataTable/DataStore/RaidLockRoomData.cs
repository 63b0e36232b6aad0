/*
 * Reads the battle state of a locked raid room from the battleStatus key. Any integer, including a
 * value outside the enum, is cast straight to BattleStatus. A missing key gives None.
 */
using UnityEngine;

public class RaidLockRoomData : AbstractData
{
    //=-=-=-=-=-=-=-=-=-=- Field -=-=-=-=-=-=-=-=-=-=-
	public enum BattleStatus{
		None = 0,
		Start = 1,
		Finished = 2,		
		Max,				
	};
	
	public BattleStatus btlState;

	readonly string BATTLE_STATUS = "battleStatus";

	//	-== Json To Data ==-
	public override void json2Data(JSONObject jsonObject)
	{
        // For example, 1 becomes Start and 2 becomes Finished.
        this.btlState = (BattleStatus)this.getJsonIntField(jsonObject, BATTLE_STATUS, 0);
	}

	//	-== Check Data is valid? ==-
	public override bool validateData(){ return true; }

	//=-=-=-=-=-=-=-=-=-=- Local Method -=-=-=-=-=-=-=-=-=-=-
	public virtual void print() { }
}
