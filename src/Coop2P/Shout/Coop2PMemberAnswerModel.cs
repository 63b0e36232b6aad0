/// <summary>
/// Carries one member's answer: the chosen answer number, the quiz number it belongs to, and the
/// time taken, sent as a member-answer packet.
/// </summary>
public class Coop2PMemberAnswerModel : Coop2PModelBase
{
	public Coop2PMemberAnswerData data = new Coop2PMemberAnswerData();

	public Coop2PMemberAnswerModel() { }

	public Coop2PMemberAnswerModel(int no, int quizNo, float time)
	{
		PacketDetail = PACKET_TYPE_DETAIL.MEMBER_ANSWER;
		data.answerNo = no;
		data.quizNo = quizNo;
		data.answerTime = time;
	}

	/// <summary>
	/// シリアライズ
	/// jsonオブジェクトにパラメータを加えて文字列形式にして返す
	/// </summary>
	/// <returns>The serialize.</returns>
	public override string Serialize(JSONObject obj)
	{
		if (obj == null) obj = new JSONObject(JSONObject.Type.OBJECT);

		// The three fields sit in the same flat object as the header fields that the base
		// Serialize adds next.
		obj.AddField(PKT_K_ANSWER_NO, data.answerNo);
		obj.AddField(Coop2PMemberAnswerData.PACKET_ANSWER_QUIZ_NO, data.quizNo);
		obj.AddField(Coop2PMemberAnswerData.PACKET_ANSWER_TIME, data.answerTime);

		return base.Serialize(obj);
	}

	/// <summary>
	/// デシリアライズ
	/// </summary>
	/// <param name="jsonObj">Json object.</param>
	public static Coop2PMemberAnswerModel Deserialize(JSONObject jsonObj)
	{
		Coop2PMemberAnswerModel model = new Coop2PMemberAnswerModel();
		Coop2PMemberAnswerData data = model.data;
		// Absent fields default to zero, so an empty packet reads as answer 0 to quiz 0 in 0
		// seconds.
		data.answerNo			= jsonObj.GetInt(PKT_K_ANSWER_NO, 0);
		data.quizNo				= jsonObj.GetInt(Coop2PMemberAnswerData.PACKET_ANSWER_QUIZ_NO, 0);
		data.answerTime			= jsonObj.GetFloat(Coop2PMemberAnswerData.PACKET_ANSWER_TIME, 0f);

		return model;
	}
}
