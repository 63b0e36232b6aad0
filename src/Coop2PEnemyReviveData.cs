/// <summary>
/// Socket packet holding a single IsRevive flag and no other state.
/// </summary>
public class Coop2PEnemyReviveData : Coop2PSocketDataBase
{
	public bool IsRevive { get; set; }
}
