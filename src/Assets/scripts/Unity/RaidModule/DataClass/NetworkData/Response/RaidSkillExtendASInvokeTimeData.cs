/// <summary>
/// Reads an extension time as a float from "extm" and a turn count from "nmtn", both defaulting to
/// zero, then the common skill fields through the base class.
/// </summary>
public class RaidSkillExtendASInvokeTimeData : RaidSkillData
{
	public const string RAID_EXTEND_TIME				= "extm";
	public const string RAID_NUM_TURN					= "nmtn";

	public float extendTime;
	public int numTurn;

	public RaidSkillExtendASInvokeTimeData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		extendTime		= jsonObj.GetFloat( RAID_EXTEND_TIME, 0 );
		numTurn			= jsonObj.GetInt  ( RAID_NUM_TURN, 0 );

		base.Deserialize( jsonObj );
	}
}
