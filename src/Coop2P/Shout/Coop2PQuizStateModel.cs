/// <summary>
/// Sends a quiz manager state as its integer value under a single key.
/// </summary>
public class Coop2PQuizStateModel : Coop2PModelBase
{
	public QuizManager.State state;

	public Coop2PQuizStateModel() { }

	public Coop2PQuizStateModel(QuizManager.State state)
	{
		PacketDetail = PACKET_TYPE_DETAIL.QUIZ_STATE_CHANGE;
		this.state = state;
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);

		obj.AddField("qst", (int) state);

		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PQuizStateModel Deserialize(JSONObject jsonObj)
	{
		Coop2PQuizStateModel model = new Coop2PQuizStateModel();

		// A missing key gives state 0. The integer is cast without a range check, so both sides
		// must share the enum's numbering.
		model.state = (QuizManager.State) jsonObj.GetInt("qst", 0);

		return model;
	}
}
