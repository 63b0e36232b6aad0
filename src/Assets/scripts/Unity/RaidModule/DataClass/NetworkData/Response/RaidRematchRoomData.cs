/// <summary>
/// Turns a rematch-room JSON response into the values needed to reconnect to a raid room: event and
/// room ids, a websocket host with two ports and a path suffix, a member id, an entry time and an
/// optional pass code. Integer and long fields fall back to 0 when absent, and the string fields
/// are first passed through AbstractData.convertJSONUnicode2UTF8WithoutEncoding.
/// </summary>
public class RaidRematchRoomData : ReceiveDataBase
{
	public const string RAID_EVENT_DB_ID		  = "rm1";
	public const string RAID_ROOM_ID			  = "rm2";
	public const string RAID_NODE_SERVER_HOST	  = "rm3";
	public const string RAID_NODE_SERVER_PORT_MAIN= "rm4";
	public const string RAID_NODE_SERVER_PORT_SUB = "rm5";
	public const string RAID_NODE_SERVER_POST_FIX = "rm6";
	public const string RAID_WEBSOCKET_MEMBER_ID  = "rm7";
	public const string RAID_ENTER_ROOM_TIME	  = "rm8";
	public const string RAID_PASS				  = "rm9";

	public int		dbID;
	public int      roomID;
	
	public string   hostAddr; 
	public string   port1; 
	public string   port2; 
	public string   endAddr; 

	public string   passCode = string.Empty;

	public long		memberID;
	public long     loginTime;

	public RaidRematchRoomData()
	{
	}

	public override void Deserialize( JSONObject jsonObj )
	{
		dbID		= jsonObj.GetInt( RAID_EVENT_DB_ID, 0 );
		roomID		= jsonObj.GetInt( RAID_ROOM_ID, 0 );
		hostAddr    = "ws://" + AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObj.GetString( RAID_NODE_SERVER_HOST , string.Empty), false);
		port1	    = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObj.GetString( RAID_NODE_SERVER_PORT_MAIN, string.Empty ), false);
		port2	    = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObj.GetString( RAID_NODE_SERVER_PORT_SUB , string.Empty), false);
		endAddr     = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObj.GetString( RAID_NODE_SERVER_POST_FIX, string.Empty), false);
		// Unlike the other numbers, this reads the raw field's long value instead of going through
		// a getter with a default.
		memberID	= jsonObj.GetField( RAID_WEBSOCKET_MEMBER_ID ).l;
		loginTime   = jsonObj.GetLong ( RAID_ENTER_ROOM_TIME, 0);

		// When "rm9" is absent, passCode keeps its initial empty string.
		if( jsonObj.HasField( RAID_PASS ) )
		{
			passCode = AbstractData.convertJSONUnicode2UTF8WithoutEncoding( jsonObj.GetString( RAID_PASS, string.Empty ), false );
		}
	}
}
