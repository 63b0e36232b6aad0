/// <summary>
/// Reads one flag from the "fr" key of a server response, passing false as its default.
/// </summary>
public class RaidReflectionFinishData : ReceiveDataBase
{
	public RaidReflectionFinishData( )
	{
	}

	public bool IsFinishReflectionAttack { get; set; }

	public override void Deserialize( JSONObject jsonObj )
	{
		IsFinishReflectionAttack = jsonObj.GetBool( "fr", false);
	}
}
