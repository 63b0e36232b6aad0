// リマッチルームパケット
public class RaidRematchRoomModel : RaidModelBase
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidRematchRoomData data = new RaidRematchRoomData();


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        string host = data.hostAddr;
        host = host.Replace("ws://", string.Empty);
        // The rematch room details use positional keys rm1 to rm9: DB ID, room ID, host, two
        // ports, end address, member ID, login time and pass code.
        obj.AddField("rm1", data.dbID);
        obj.AddField("rm2", data.roomID);
        obj.AddField("rm3", host );
        obj.AddField("rm4", data.port1);
        obj.AddField("rm5", data.port2);
        obj.AddField("rm6", data.endAddr);
        obj.AddField("rm7", data.memberID );
        obj.AddField("rm8", data.loginTime );
        obj.AddField("rm9", data.passCode );

        return base.Serialize(obj);
    }
}
