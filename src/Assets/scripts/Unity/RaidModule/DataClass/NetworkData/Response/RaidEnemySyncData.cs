// 敵の情報（リーダーから送信）
public class RaidEnemySyncData : ReceiveDataBase
{
	private const string KEY_HP = "hp";
	private const string KEY_TURN = "tn";
	private const string KEY_STUN = "stn";
	private const string KEY_AILMENT = "ail";
	private const string KEY_DEAD = "dd";
	private const string KEY_STATE = "sid";

	public int HP { get; set; }
	public int CurrentTurn { get; set; }
	public int StunValue { get; set; }
	public int Ailment { get; set; }
	public int DidEnemyDead { get; set; }
	public int StateID { get; set; }

	public RaidEnemySyncData()
	{
	}

	public JSONObject Serialize()
	{
		JSONObject obj = new JSONObject( JSONObject.Type.OBJECT );
		obj.AddField( KEY_HP, HP );
		obj.AddField( KEY_TURN, CurrentTurn );
		obj.AddField( KEY_STUN, StunValue );
		obj.AddField( KEY_AILMENT, Ailment );
		obj.AddField( KEY_DEAD, DidEnemyDead );
		obj.AddField( KEY_STATE, StateID );
		return obj;
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		HP = jsonObj.GetInt( KEY_HP, 0 );
		CurrentTurn = jsonObj.GetInt( KEY_TURN, 0 );
		StunValue = jsonObj.GetInt( KEY_STUN, 0 );
		Ailment = jsonObj.GetInt( KEY_AILMENT, 0 );
		DidEnemyDead = jsonObj.GetInt( KEY_DEAD, 0 );
		StateID = jsonObj.GetInt( KEY_STATE, 0 );
	}
}
