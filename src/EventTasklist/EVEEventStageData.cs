/*
 * Parses an event stage's state and its list of condition cards from a server JSON object,
 * building one EVEEventConditionCardData per list entry.
 */
using System.Collections;

public class EVEEventStageData : AbstractData
{
    public enum STATE
    {
        NONE = 0,
        LOCKED_CONDITION,
        FIRST,
        RELEASED
    }

    private const string KEY_STATE = "state";
    private const string KEY_CONDITION = "cnd";

    /// <summary>
    /// Defaults to RELEASED, which is 3 by implicit numbering, and changes only when the state key
    /// exists.
    /// </summary>
    public int state = (int)STATE.RELEASED;
    public EVEEventConditionCardData[] conditionArray;

    public override void json2Data(JSONObject jsonObject)
    {
        // jsonObject must be non-null, since HasField is called on it directly.
        if (jsonObject.HasField(KEY_STATE))
        {
            state = getJsonIntField(jsonObject, KEY_STATE);
        }

        if (jsonObject.HasField(KEY_CONDITION))
        {
            // conditionArray stays null when cnd is absent or has no list. Otherwise it is sized
            // to the list, and index i matches entry i.
            ArrayList list = jsonObject.GetField(KEY_CONDITION).list;
            if (list != null)
            {
                conditionArray = new EVEEventConditionCardData[list.Count];

                for (int i = 0; i < list.Count; i++)
                {
                    EVEEventConditionCardData conditionData = new EVEEventConditionCardData();
                    conditionData.json2Data((JSONObject)list[i]);

                    conditionArray[i] = conditionData;
                }
            }
        }
    }

    public override bool validateData()
    {
        return true;
    }
}
