/// <summary>
/// Converts room-ready state to and from JSON: Serialize writes data's fields and the battle speed
/// mode into the object before the base header, and Deserialize reads both back using the same
/// battle speed key, so the two stay symmetric.
/// </summary>
public class RaidRoomReadyModel : RaidModelBase
{
    // Serialize関数をオーバーライドをしてデータ構造体を反映させる

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidRoomInfoData data = new RaidRoomInfoData();
    private static readonly string KEY_BATTLE_SPEED_MODE = "btlspdmd"; // バトルスピードモード key of json

	/// 1:等倍、2:1.5倍、3:2倍
	public int battleSpeedMode = 0;	// バトルスピードモード

    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize( JSONObject obj )
    {
        if( obj == null )
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        data.Data2Json( obj );
		obj.AddField(KEY_BATTLE_SPEED_MODE, battleSpeedMode );

        return base.Serialize(obj);
    }

    public void Deserialize( JSONObject jsonObj )
    {
        if( jsonObj == null )
        {
            return;
        }

        data.json2Data( jsonObj );
        // A missing battle speed field leaves battleSpeedMode at its current value, which is 0 on
        // a new instance.
        if( jsonObj.HasField( KEY_BATTLE_SPEED_MODE ) )
		{
        	battleSpeedMode = (int)jsonObj.GetInt( KEY_BATTLE_SPEED_MODE );
		}
    }
}
