/// <summary>
/// Holds the event headquarters' name, map coordinates and icon image, parsed from JSON by
/// PvnOlyEvData when its "pvnEvntHq" key is present; validation always succeeds.
/// </summary>
public class PvnOlyEvHQData : AbstractData
{
	/// <summary>名前</summary>
	public string name;
	/// <summary>X座標</summary>
	public int x;
	/// <summary>Y座標</summary>
	public int y;
	public string iconImage;

	public override void json2Data(JSONObject jsonObject)
	{
		name = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"));
		x = getJsonIntField(jsonObject, "x");
		y = getJsonIntField(jsonObject, "y");
		iconImage = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "iconImg"));
	}
    
	public void printData()
	{
	}
    
	public override bool validateData()
	{
		return true;
	}
}
