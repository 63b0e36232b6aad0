// ポータルカードマッチのユーザ入力結果.
public class EventPortalMatchUserData : AbstractData
{
	public const string KEY_ID = "id";          // 識別ID.
	public const string KEY_CHARA_ID = "cmId";  // キャラクターID.
	public const string KEY_USER_ID = "userId";  // ユーザID.
	public const string KEY_QUIZ_RESULT = "quizResult";  // クイズの回答.
	public const string KEY_QUIZ_TIME = "quizTime";  // クイズに回答した日時.
	public const string KEY_COMMENT = "comment";  // 感想.
	public const string KEY_ASSET_NAME = "astName";  // アセットファイル名.
	public const string KEY_ASSET_VER = "astVer";  // アセットバージョン.

	public int id = 0;
	public int cmId = 0;
	public int userId = 0;
	public string quizResult;
	public string quizTime;
	public string comment;
	public string assetName;
	public int assetVer = 0;

	public EventPortalMatchUserData(){}

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField( jsonObject, KEY_ID , 0 );
		cmId = getJsonIntField( jsonObject, KEY_CHARA_ID , 0 );
		userId = getJsonIntField( jsonObject, KEY_USER_ID, 0 );
		// quizResult and quizTime are stored as raw strings, without the convertJSONUnicode2UTF8
		// step that comment and assetName go through.
		quizResult = getJsonStrField( jsonObject, KEY_QUIZ_RESULT );
		quizTime = getJsonStrField( jsonObject, KEY_QUIZ_TIME );
		comment = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, KEY_COMMENT ) );
		assetName = convertJSONUnicode2UTF8( getJsonStrField( jsonObject, KEY_ASSET_NAME ) );
		assetVer = getJsonIntField( jsonObject, KEY_ASSET_VER, 0 );
	}

	public void printStageData()
	{
	}

	public override bool validateData()
	{
		// A record is valid only with a positive id. The 0 fallback used when reading "id"
		// therefore fails this check, as does any negative value.
		if ( id > 0 )
		{
			return true;
		}
		return false;
	}
}
