/// <summary>
/// Carries a single flag saying whether the reflection attack has finished.
/// </summary>
public class Coop2PReflectionFinishModel : Coop2PModelBase
{
	public Coop2PReflectionFinishData data = new Coop2PReflectionFinishData();

	public Coop2PReflectionFinishModel() { }

	public Coop2PReflectionFinishModel(bool isFinished)
	{
		PacketDetail = PACKET_TYPE_DETAIL.REFLECTION_ATTACK_FINISH;
		data.IsFinishReflectionAttack = isFinished;
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);

		// The flag is written as a JSON boolean and read back with GetBool.
		obj.AddField(PKT_K_FINISHED_REFLECTION, data.IsFinishReflectionAttack);

		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PReflectionFinishModel Deserialize(JSONObject jsonObj)
	{
		Coop2PReflectionFinishModel model = new Coop2PReflectionFinishModel();
		Coop2PReflectionFinishData data  = model.data;
		// An absent field reads as not finished.
		data.IsFinishReflectionAttack = jsonObj.GetBool(PKT_K_FINISHED_REFLECTION, false);

		return model;
	}
}
