using UnityEngine;

public class RaidRoomData : AbstractData
{
    //=-=-=-=-=-=-=-=-=-=- Field -=-=-=-=-=-=-=-=-=-=-
	public int dbID;
	public int roomID;							// 新クライアントでは使わない
	public bool isPublic;						// 新クライアントでは使わない

	public string hostAddr;						// WebSocketのURL
	public string port1;						// WebSocketのURL
	public string port2;						// WebSocketのURL
	public string endAddr;						// WebSocketのURL

	public long memberID;
	public long loginTime;
	/// <summary>
	/// Never set by json2Data; it keeps its default unless other code assigns it.
	/// </summary>
	public int tags;
	public string passCode = string.Empty;		//パスコードの上は無しなので空を入れておく

    readonly string DB_ID = "edn";
    readonly string ROOM_ID = "ri";				// 新クライアントでは使わない
    readonly string HOST_ADDR = "nsh";			// WebSocketのURL
    readonly string PORT_1 = "nspm";			// WebSocketのURL
    readonly string PORT_2 = "nsps";			// WebSocketのURL
    readonly string END_ADDR ="nspf";			// WebSocketのURL

    readonly string MEMBER_ID = "mi";
    readonly string LOGIN_TIME = "ert";
    readonly string PASS_CODE = "pass";
	readonly string IS_PUBLIC = "isPubBt";		// 新クライアントでは使わない!

	//	-== Json To Data ==-
	public override void json2Data(JSONObject jsonObject)
	{
		this.dbID = this.getJsonIntField(jsonObject, DB_ID, 0);
		this.roomID = this.getJsonIntField(jsonObject, ROOM_ID, 0);			// 新クライアントでは使わない
		// Only an integer 1 counts as public; any other value, or a missing key, gives false.
		this.isPublic = ( this.getJsonIntField(jsonObject, IS_PUBLIC, 0) == 1 ? true : false );	// 新クライアントでは使わない!
		// The scheme is added to whatever string getJsonStrField returns for the host key.
		this.hostAddr = "ws://" + convertJSONUnicode2UTF8WithoutEncoding( this.getJsonStrField(jsonObject, HOST_ADDR) );	// WebSocketのURL
		this.port1 = convertJSONUnicode2UTF8WithoutEncoding(this.getJsonStrField(jsonObject, PORT_1));	// WebSocketのURL
		this.port2 = convertJSONUnicode2UTF8WithoutEncoding(this.getJsonStrField(jsonObject, PORT_2));	// WebSocketのURL
		this.endAddr = convertJSONUnicode2UTF8WithoutEncoding(this.getJsonStrField(jsonObject, END_ADDR));// WebSocketのURL

		this.memberID = this.getJsonLongField( jsonObject, MEMBER_ID, 0);
		this.loginTime = this.getJsonLongField( jsonObject, LOGIN_TIME, 0);

		// Without the pass key the passcode stays at its default empty string, or at a value from
		// an earlier call.
		if( jsonObject.HasField( PASS_CODE ) )
		{
			this.passCode = convertJSONUnicode2UTF8WithoutEncoding( this.getJsonStrField( jsonObject, PASS_CODE ) );
		}
	}
	
	//	-== Check Data is valid? ==-
	public override bool validateData(){ return true; }

	//=-=-=-=-=-=-=-=-=-=- Local Method -=-=-=-=-=-=-=-=-=-=-
	public virtual void print() { }
}
