/// <summary>
/// Serializes an invoke-time extension skill with its two values under extm and nmtn, then copies
/// skill and target types into RaidSkillModel's data so the base chain writes them alongside the
/// envelope.
/// </summary>
public class RaidSkillExtendASInvokeTimeModel : RaidSkillModel
{
    //----------------------------------
    // Fields
    //----------------------------------
    public RaidSkillExtendASInvokeTimeData data = new RaidSkillExtendASInvokeTimeData();


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        // 何秒延長するか
        obj.AddField("extm", data.extendTime);

        // 何ターン連続するか
        obj.AddField("nmtn", data.numTurn);

        //スキルタイプ, 対象モード, 敵のID
        base.data.skillType = data.skillType;
        base.data.targetType = data.targetType;

        return base.Serialize(obj);
    }
}
