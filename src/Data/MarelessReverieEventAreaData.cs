/*
 * Holds the facility button image name read from the "mapIcn" key, empty when the key is missing;
 * validation accepts every instance.
 */
using System.Text;


public class MarelessReverieEventAreaData : AbstractData
{
	/// <summary>
	/// 施設ボタンの画像名
	/// </summary>
	public string facilityButtonImageName;

	public MarelessReverieEventAreaData()
	{

	}

	public override void json2Data(JSONObject jsonObj)
	{
		facilityButtonImageName = jsonObj.GetString ("mapIcn"	, string.Empty);
	}

	/// <summary>
	/// データを検証する.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
