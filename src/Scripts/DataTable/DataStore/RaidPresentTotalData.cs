/*
 * Holds one raid reward entry: its rank, whether the present was added, and a banner image name,
 * all read from JSON. validateData accepts the entry only when rank is positive.
 */
using UnityEngine;

public class RaidPresentTotalData : AbstractData
{
	//=-=-=-=-=-=-=-=-=-=- Field -=-=-=-=-=-=-=-=-=-=-
	public int rank;
	public bool present;
	public string bannerImg;
	
	public RaidPresentTotalData()
	{
	}
	
	
	//	-== Json To Data ==-
	public override void json2Data(JSONObject jsonObject)
	{
		// The rank comes from the order key; a missing key gives 0.
		this.rank = getJsonIntField(jsonObject, "order", 0);
		this.present = getJsonBoolField(jsonObject, "presentAdded", false);
		this.bannerImg = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "bannerImg"));
	}

	public void printData()
	{
	}
	
	//	-== Check Data is valid? ==-
	public override bool validateData()
	{
		// A rank of 0, including one from a missing order key, or a negative rank marks the entry
		// invalid.
		return (this.rank > 0);
	}
}
