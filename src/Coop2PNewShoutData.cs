/// <summary>
/// Reads a shout ID and type from keys nstid and nsttp, defaulting to 0.
/// </summary>
public class Coop2PNewShoutData : Coop2PSocketDataBase
{
	public int shoutID;
	public int shoutType;

	public override void Deserialize(JSONObject jsonObj)
	{
		shoutID = jsonObj.GetInt("nstid", 0);
		shoutType = jsonObj.GetInt("nsttp", 0);
	}
}
