/// <summary>
/// Socket packet carrying one genre number chosen by a player.
/// </summary>
public class Coop2PGenreSelectData : Coop2PSocketDataBase
{
	public int genreNo;			// ガチャトドンのジャンルNO
}
