/// <summary>
/// Serializes a notice about the reflection attack, writing data.IsFinishReflectionAttack under
/// PKT_K_FINISHED_REFLECTION, after which the base class adds the header fields and returns the
/// text.
/// </summary>
public class RaidReflectionFinishModel : RaidModelBase
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidReflectionFinishData data = new RaidReflectionFinishData();


    //----------------------------------
    // Functions
    //----------------------------------

    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        obj.AddField(PKT_K_FINISHED_REFLECTION, data.IsFinishReflectionAttack);

        return base.Serialize(obj);
    }
}
