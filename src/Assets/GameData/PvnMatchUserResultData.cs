/// <summary>
/// Holds one user's match result parsed from JSON, keeping quiz result and quiz time as raw strings
/// and the two scores as ints; validateData accepts an entry only when its id is positive.
/// </summary>
public class PvnMatchUserResultData : AbstractData
{
	public int id = 0;
	public int pvnRank = 0;
	public int userId = 0;
	public string quizResult;
	public string quizTime;
    public int qScore = 0;
    public int tScore = 0;
    public int order = 0;

	public override void json2Data(JSONObject jsonObject)
	{
		id          = getJsonIntField(jsonObject, "id");
		pvnRank		= getJsonIntField(jsonObject, "pvnRank");
		userId      = getJsonIntField(jsonObject, "userId");
		quizResult	= getJsonStrField(jsonObject, "quizResult");
		quizTime	= getJsonStrField(jsonObject, "quizTime");
        qScore      = getJsonIntField(jsonObject, "qScore");
        tScore      = getJsonIntField(jsonObject, "tScore");
        // The JSON "rank" key fills order, while the separate "pvnRank" key fills pvnRank, so the
        // two fields can differ.
        order       = getJsonIntField(jsonObject, "rank");
	}

	public void printData()
	{
	}

	public override bool validateData()
	{
		if (id>0){
			return true;
		} else {
			return false;
		}
	}
}
