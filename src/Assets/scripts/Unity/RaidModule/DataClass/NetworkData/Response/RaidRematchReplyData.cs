/// <summary>
/// Reads a single integer status from the "rst" key, passing zero as its default.
/// </summary>
public class RaidRematchReplyData : ReceiveDataBase
{
	public const string RAID_STATUS = "rst";
	
	public int status;

	public RaidRematchReplyData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		status   = jsonObj.GetInt( RAID_STATUS, 0);
	}
}
