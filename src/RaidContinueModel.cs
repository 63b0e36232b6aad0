/// <summary>
/// Serializes a continue decision: the continue flag, the dno value and the turn-wait resurrection
/// flag are added as flat fields, and the base class then appends the shared header and returns the
/// JSON text.
/// </summary>
public class RaidContinueModel : RaidModelBase
{
    // Serialize関数をオーバーライドをしてデータ構造体を反映させる

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidContinueData data = new RaidContinueData();


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        //継続確認
        obj.AddField(PKT_K_CONTINUE, data.IsContinue);
        obj.AddField(RaidContinueData.DIE_NO, data.dno);
        obj.AddField(PKT_K_TURN_WAIT_RESSURECT, data.isTurnWaitResurrect);

        return base.Serialize(obj);
    }
}
