/// <summary>
/// Reads five message strings from the JSON fields "msg1" through "msg5" into a fixed five-slot
/// array, converting each through convertJSONUnicode2UTF8; validateData accepts any state.
/// </summary>
public class CatMessageData : AbstractData {
	public string[] msg = new string[5];
	public CatMessageData(){}
	
	//JSONから読みだし
	public override void json2Data(JSONObject jsonObject){
		msg[0] = convertJSONUnicode2UTF8( this.getJsonStrField(jsonObject, "msg1") );
		msg[1] = convertJSONUnicode2UTF8( this.getJsonStrField(jsonObject, "msg2") );
		msg[2] = convertJSONUnicode2UTF8( this.getJsonStrField(jsonObject, "msg3") );
		msg[3] = convertJSONUnicode2UTF8( this.getJsonStrField(jsonObject, "msg4") );
		msg[4] = convertJSONUnicode2UTF8( this.getJsonStrField(jsonObject, "msg5") );
	}
	

	public void printCatMessageData(){
	}
	public override bool validateData(){
		return true;
	}
}
