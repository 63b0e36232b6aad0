// コンティニューの選択
public class RaidContinueData : ReceiveDataBase
{
	public static readonly string DIE_NO = "dno";	// 何回目の死亡に対する選択か

	public bool IsContinue { get; set; }
	public int dno;
	public bool isTurnWaitResurrect;	// ターン待ちで蘇生するか

	public RaidContinueData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		IsContinue = jsonObj.GetBool( WebSocketBase.PKT_K_CONTINUE, false );
		dno = jsonObj.GetInt( DIE_NO, 0 );
		isTurnWaitResurrect = jsonObj.GetBool( WebSocketBase.PKT_K_TURN_WAIT_RESSURECT, false );
	}
}
