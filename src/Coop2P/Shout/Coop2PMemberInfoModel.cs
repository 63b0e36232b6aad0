/// <summary>
/// Reports a member's overall hit point ratio and whether that member is dead.
/// </summary>
public class Coop2PMemberInfoModel : Coop2PModelBase
{
	public Coop2PMemberInfoData data = new Coop2PMemberInfoData();

	public Coop2PMemberInfoModel() { }

	public Coop2PMemberInfoModel(float ratio, bool isDead)
	{
		PacketDetail = PACKET_TYPE_DETAIL.MEMBER_INFO;
		data.allHpRatio = ratio;
		data.isDead = isDead;
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);

		obj.AddField(PKT_K_MEMBER_ALL_HP_RATIO, data.allHpRatio);
		// The dead flag travels as 1 or 0.
		obj.AddField(PKT_K_IS_DEAD, data.isDead ? 1 : 0);

		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PMemberInfoModel Deserialize(JSONObject jsonObj)
	{
		Coop2PMemberInfoModel model = new Coop2PMemberInfoModel();
		Coop2PMemberInfoData data = model.data;
		data.allHpRatio = jsonObj.GetFloat(PKT_K_MEMBER_ALL_HP_RATIO, 0f);
		// Only the exact value 1 reads as dead. A value of 0, an absent field or any other number
		// reads as alive.
		data.isDead = jsonObj.GetInt(PKT_K_IS_DEAD, 0) == 1;

		return model;
	}
}
