/// <summary>
/// マナプラスの対象となる絆カード情報
/// </summary>
public class ManaPlusLimitData : AbstractData {

	public const string MANA_PLUS_ARRAY = "mmPlus";
	public const string MANA_PLUS_TYPE = "t";
	public const string MANA_PLUS_LIMIT_STATUS = "pLmt";
	public const string MANA_PLUS_ABLE_PLUS_VALUE = "plus";

	public int manaPlusType;
	public int currentPlusMana;
	public int ablePlusManaLimit;

	public ManaPlusLimitData()
	{

	}

	/// <summary>
	/// Overwrites all three fields on each call.
	/// </summary>
	public override void json2Data(JSONObject jsonObj)
	{
		manaPlusType = getJsonIntField(jsonObj, MANA_PLUS_TYPE);
		// currentPlusMana comes from the "plus" key and ablePlusManaLimit from "pLmt"; ToJson
		// writes them back under the same keys.
		currentPlusMana = getJsonIntField(jsonObj, MANA_PLUS_ABLE_PLUS_VALUE);
		ablePlusManaLimit = getJsonIntField(jsonObj, MANA_PLUS_LIMIT_STATUS);
	}

	/// <summary>
	/// マナプラスのロールバック用に使う、現状態をそっくりそのまま入れる
	/// </summary>
	/// <returns></returns>
	public JSONObject ToJson()
	{
		// Snapshot with the same three keys json2Data reads, so passing it back to json2Data
		// restores the current values.
		JSONObject resJobj = new JSONObject(JSONObject.Type.OBJECT);
		resJobj.AddField(MANA_PLUS_TYPE, manaPlusType);
		resJobj.AddField(MANA_PLUS_ABLE_PLUS_VALUE, currentPlusMana);
		resJobj.AddField(MANA_PLUS_LIMIT_STATUS, ablePlusManaLimit);
		return resJobj;
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
