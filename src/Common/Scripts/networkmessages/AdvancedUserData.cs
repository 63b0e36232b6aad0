/// <summary>
/// 引き継ぎ(アカウント連携)の情報 (checkRegister の "QuizUser" / "GoogleUser")
/// </summary>
public class AdvancedUserData : AbstractData
{
	public int type;							// 3:クイズアカウント 4:Google
	public string email = string.Empty;			// クイズアカウント
	public string googleAccount = string.Empty;
	public bool isPasswordSet;
	public int secretQuestionType;				// 秘密の質問
	public string secretQuestionAnswer = string.Empty;

	public override void json2Data(JSONObject jsonObject)
	{
		email = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "email"));
		googleAccount = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "googleAccount"));
		isPasswordSet = getJsonBoolField(jsonObject, "isPasswordSet", false);
		secretQuestionType = getJsonIntField(jsonObject, "secretQuestionType", 0);
		secretQuestionAnswer = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, "secretQuestionAnswer"));
	}

	public override bool validateData()
	{
		return type > 0;
	}
}
