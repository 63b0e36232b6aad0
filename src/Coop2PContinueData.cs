/// <summary>
/// ゲームリプレイするかの挙動を送信するJSON
/// </summary>
public class Coop2PContinueData : Coop2PSocketDataBase
{
	public bool IsContinue { get; set; }

	/// <summary>
	/// Integer choice value, exchanged alongside IsContinue in the replay packet.
	/// </summary>
	public int Selector { get; set; }
	public const string PKT_GENRE_SELECTOR = "gsl";
}
