/*
 * Turn-start sync data: two random seeds and a list of members with their login times. Each
 * StartData writes its id and time as decimal strings under s_mid and s_lt, and parses them back
 * on reading.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Coop2PTurnStartData : Coop2PSocketDataBase
{
    public static readonly string START_MEMBER_DATA = "s_d";
    public static readonly string START_RANDOM_SEED = "s_rd";
	public static readonly string START_FIELD_ATTACK_RANDOM_SEED = "s_far";

    public int randomSeed;
	public int fieldAttackRandomSeed;
    public List<StartData> list = new List<StartData>();

    [Serializable]
    public class StartData 
    {
        public static readonly string START_MEMBER_ID = "s_mid";
        public static readonly string START_LOGIN_TIME = "s_lt";

        public long id;
        public long time;

        public JSONObject Serialize()
        {
            JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
            obj.AddField(START_MEMBER_ID, id.ToString());
            obj.AddField(START_LOGIN_TIME, time.ToString());
            return obj;
        }

        public void Deserialize(JSONObject json)
        {
            // Both keys must be present and hold integer text; otherwise long.Parse throws.
            id = long.Parse(json.GetString(START_MEMBER_ID, string.Empty));
            time = long.Parse(json.GetString(START_LOGIN_TIME, string.Empty));
        }
    }
}
