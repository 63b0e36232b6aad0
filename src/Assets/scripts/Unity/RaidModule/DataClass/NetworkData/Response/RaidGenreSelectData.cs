// ジャンル選択
public class RaidGenreSelectData : ReceiveDataBase
{
	public int genreNo;		// 選んだジャンルNO

	public RaidGenreSelectData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		genreNo = jsonObj.GetInt( WebSocketBase.PKT_K_GENRE_NO, 0 );
	}
}
