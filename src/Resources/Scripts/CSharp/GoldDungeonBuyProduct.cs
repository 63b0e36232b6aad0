/// <summary>
/// Reads the single integer resultu from a purchase response, defaulting to 0; validateData accepts
/// every response.
/// </summary>
public class GoldDungeonBuyProduct : AbstractData
{
	public int resultu;

	public GoldDungeonBuyProduct ()
	{

	}

	public override void json2Data(JSONObject jsonObject)
	{
		this.resultu = getJsonIntField(jsonObject, "resultu", 0);
	}

	public override bool validateData()
	{
		return true;
	}
}
