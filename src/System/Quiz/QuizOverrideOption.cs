/// <summary>
/// 問題上書き情報の補正値(クエストステップの "QuizOverrideOption").
/// </summary>
public class QuizOverrideOption : AbstractData
{
	//!< 0:通常 1:常に上書きパネルを出す 2:間隔をあけて出す.
	public int immortal;
	//!< 同時に出せる数.
	public int oneTime;
	//!< 次に出せるまでのバトル数.
	public int interval;
	public int defaultInterval;
	public int startInterval;
	//!< 出した数.
	public int generateCount;
	//!< シングルQTEの速さ.
	public float speedRate = 1f;
	public float addSpeedRate;
	public float speedRateLimit = 1f;

	public override void json2Data(JSONObject jsonObject)
	{
		immortal = getJsonIntField(jsonObject, "immortal", 0);
		oneTime = getJsonIntField(jsonObject, "oneTime", 0);
		defaultInterval = getJsonIntField(jsonObject, "interval", 0);
		startInterval = getJsonIntField(jsonObject, "startInterval", 0);
		interval = startInterval;
		speedRate = getJsonFloatField(jsonObject, "speedRate", 1f);
		addSpeedRate = getJsonFloatField(jsonObject, "addSpeedRate", 0f);
		speedRateLimit = getJsonFloatField(jsonObject, "speedRateLimit", speedRate);
	}

	public override bool validateData()
	{
		return true;
	}
}
