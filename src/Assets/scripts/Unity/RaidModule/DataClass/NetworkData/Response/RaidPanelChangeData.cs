// パネル変化
public class RaidPanelChangeData : ReceiveDataBase
{
	public enum Type
	{
		Default,
		AttrShuffle
	}

	public Type type = Type.Default;
	public int attr1 = -1;
	public int attr2 = -1;
	public int attr3 = -1;
	public int attr4 = -1;

	public RaidPanelChangeData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		attr1 = jsonObj.GetInt( WebSocketBase.PKT_K_SS_PANEL_ATTR1, -1 );
		attr2 = jsonObj.GetInt( WebSocketBase.PKT_K_SS_PANEL_ATTR2, -1 );
		attr3 = jsonObj.GetInt( WebSocketBase.PKT_K_SS_PANEL_ATTR3, -1 );
		attr4 = jsonObj.GetInt( WebSocketBase.PKT_K_SS_PANEL_ATTR4, -1 );
		type = (Type)jsonObj.GetInt( WebSocketBase.PKT_K_SS_PANEL_CHANGE_TYPE, 0 );
	}
}
