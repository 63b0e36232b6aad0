/// <summary>
/// クイズパネルの上書き情報 (クエストステップの "QuizOverrideInfo")
/// </summary>
public class QuizOverrideInfo : AbstractData
{
	public int id;
	public int battleNo;
	public int singleQteNo;
	public int ignoreRolling;
	public string panelImg = string.Empty;
	public string panelTextImg = string.Empty;
	public string panelBgImg = string.Empty;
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
		panelTextImg = getJsonStrField(jsonObject, "panelTextImg");
		panelBgImg = getJsonStrField(jsonObject, "panelBgImg");
		xOffset = getJsonFloatField(jsonObject, "x", 0f);
		yOffset = getJsonFloatField(jsonObject, "y", 0f);
		genreTextOffsetX = getJsonFloatField(jsonObject, "genreTextX", 0f);
		genreTextOffsetY = getJsonFloatField(jsonObject, "genreTextY", 0f);
	}

	/// <summary>
	/// 画像の指定があるか
	/// </summary>
	public bool hasImgName()
	{
		return !string.IsNullOrEmpty(panelImg) || !string.IsNullOrEmpty(panelTextImg) || !string.IsNullOrEmpty(panelBgImg);
	}

	public override bool validateData()
	{
		return id > 0;
	}
}
