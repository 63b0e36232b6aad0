/// <summary>
/// Carries a flag saying whether a member has finished sending reflection attacks, stored under the
/// key defined in the base model.
/// </summary>
public class Coop2PReflectionSendModel : Coop2PModelBase
{
	public Coop2PReflectionSendData data = new Coop2PReflectionSendData();

	public Coop2PReflectionSendModel() { }

	public Coop2PReflectionSendModel(bool isFinished)
	{
		PacketDetail = PACKET_TYPE_DETAIL.MEMBER_REFLECTION_ATTACK_FINISH;
		data.IsFinishSendReflectionAttack = isFinished;
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);

		// The flag is written as a JSON boolean under the base model's member reflection key.
		obj.AddField(PKT_C2_FINISHED_MEMBER_REFLECTION, data.IsFinishSendReflectionAttack);

		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PReflectionSendModel Deserialize(JSONObject jsonObj)
	{
		Coop2PReflectionSendModel model = new Coop2PReflectionSendModel();
		Coop2PReflectionSendData data  = model.data;
		// An absent field reads as not finished.
		data.IsFinishSendReflectionAttack = jsonObj.GetBool(PKT_C2_FINISHED_MEMBER_REFLECTION, false);

		return model;
	}
}
