/*
 * Reads one shout entry: its slot number, shout id and two image names. After reading, each
 * non-empty image name is turned into a full asset path, so callers get the complete paths.
 * RaidRoomInfoData and the other shout classes build their entries through this class.
 */
using UnityEngine;

public class RaidShoutNewElementData : AbstractData
{
	private const string ENTRY_NO = "entryNo";
	private const string SHOUTID = "shoutId";		
	private const string THUMBNAILIMG = "thumbnailImg";	
	private const string SHOUTIMG = "shoutImg";	
	//=-=-=-=-=-=-=-=-=-=- Field -=-=-=-=-=-=-=-=-=-=-
	public int entryNo;				//1オリジン
	public int shoutID;
	public string thumbnailImg;
	public string shoutImg;

	public RaidShoutNewElementData()
	{
		
	}
	
	//json2Data
	public override void json2Data(JSONObject jsonObj)
	{
		this.entryNo = this.getJsonIntField( jsonObj, ENTRY_NO, 0 );
		this.shoutID = this.getJsonIntField( jsonObj, SHOUTID, 0 );
		this.thumbnailImg = convertJSONUnicode2UTF8WithoutEncoding( this.getJsonStrField( jsonObj, THUMBNAILIMG ) );
		this.shoutImg = convertJSONUnicode2UTF8WithoutEncoding( this.getJsonStrField( jsonObj, SHOUTIMG ) );
		// Runs after both names are read, so the stored values are already paths when json2Data
		// returns.
		CompleteImagePath();
	}
	//	画像へのパスを補完
	private void CompleteImagePath()
	{
		// Example: the name abc becomes coopraid/shout/abc.png. Empty or null names are left as
		// they are, without the path added.
		if (!string.IsNullOrEmpty(thumbnailImg))
			thumbnailImg = "coopraid/shout/" + thumbnailImg + ".png"; 
		if (!string.IsNullOrEmpty(shoutImg))
			shoutImg = "coopraid/shout/" + shoutImg + ".png";		
	}
	//	-== Check Data is valid? ==-
	public override bool validateData(){ return true; }
	
}
