/// <summary>
/// 問題上書き情報(クエストステップの "QuizOverrideInfo" の要素 1 つ).
/// battleNo のバトルで出るパネルを、専用画像のシングルQTEパネルに変える.
/// </summary>
public class QuizOverrideInfo : AbstractData
{
	public int id;
	public int battleNo;
	public int singleQteNo;
	public int ignoreRolling;
	public string panelImg;
	public string panelBgImg;
	public string panelTextImg;
	public float xOffset;
	public float yOffset;
	public float genreTextOffsetX;
	public float genreTextOffsetY;

	public override void json2Data(JSONObject jsonObject)
	{
		id = getJsonIntField(jsonObject, "id", 0);
		battleNo = getJsonIntField(jsonObject, "battleNo", 0);
		singleQteNo = getJsonIntField(jsonObject, "singleQteNo", 0);
		ignoreRolling = getJsonIntField(jsonObject, "ignoreRolling", 0);
		panelImg = getJsonStrField(jsonObject, "panelImg");
		panelBgImg = getJsonStrField(jsonObject, "panelBgImg");
		panelTextImg = getJsonStrField(jsonObject, "panelTextImg");
		xOffset = getJsonFloatField(jsonObject, "xOffset", 0f);
		yOffset = getJsonFloatField(jsonObject, "yOffset", 0f);
		genreTextOffsetX = getJsonFloatField(jsonObject, "genreTextOffsetX", 0f);
		genreTextOffsetY = getJsonFloatField(jsonObject, "genreTextOffsetY", 0f);
	}

	public override bool validateData()
	{
		return id > 0;
	}

	//!< パネル画像の指定があるか.
	public bool hasImgName()
	{
		return !string.IsNullOrEmpty(panelImg) || !string.IsNullOrEmpty(panelBgImg) || !string.IsNullOrEmpty(panelTextImg);
	}
}
