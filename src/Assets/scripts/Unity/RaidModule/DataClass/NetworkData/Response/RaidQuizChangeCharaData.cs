// 文字入れ替えクイズの回答
public class RaidQuizChangeCharaData : ReceiveDataBase
{
	public static readonly string SELECT_CHARA = "ccsel";
	public static readonly string BLANK_INDEX = "ccidx";
	public static readonly string FINISH_FLAG = "ccfin";

	public string selectChara;	// 選んだ文字
	public int blankIndex;		// 担当の空欄
	public int finishFlag;		// 最終回答なら1

	public RaidQuizChangeCharaData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		selectChara = jsonObj.GetString( SELECT_CHARA, string.Empty );
		blankIndex = jsonObj.GetInt( BLANK_INDEX, 0 );
		finishFlag = jsonObj.GetInt( FINISH_FLAG, 0 );
	}
}
