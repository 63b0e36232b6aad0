/*
 * Reads the shouts a user has set up. The esi value is a comma-separated string of ids, parsed
 * into editShoutIds. Each item of the ShoutData array becomes a RaidShoutNewElementData in
 * shoutDataList. Both lists are appended to, not replaced, so calling json2Data twice keeps the
 * first call's entries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidShoutNewInfoData : AbstractData
{
	private const string EDIT_SHOUT_ID = "esi";
	private const string SHOUT_DATA = "ShoutData";
	//=-=-=-=-=-=-=-=-=-=- Field -=-=-=-=-=-=-=-=-=-=-
	public List<int> editShoutIds = new List<int>(6);
	public List<RaidShoutNewElementData> shoutDataList = new List<RaidShoutNewElementData>(); 
	
	public RaidShoutNewInfoData()
	{
		
	}
	
	//json2Data
	public override void json2Data(JSONObject jsonObj)
	{
		if( jsonObj.HasField( EDIT_SHOUT_ID ) )
		{
			string str = this.getJsonStrField( jsonObj, EDIT_SHOUT_ID );
			// Parts that fail int.TryParse are skipped. Example: "3,,x,5" adds 3 and 5, and an
			// empty string adds nothing.
			string[] ids = str.Split(',');
			for(int i=0;i<ids.Length;i++)
			{
				int result = 0;
				if(int.TryParse( ids[i], out result ) ){
					editShoutIds.Add( result );
				}
			}
		}
		if( jsonObj.HasField( SHOUT_DATA ) )
		{
			ArrayList shoutDataArray = jsonObj.GetField(SHOUT_DATA).list;
			foreach (JSONObject obj in shoutDataArray)
			{
				RaidShoutNewElementData shoutData = new RaidShoutNewElementData();
				shoutData.json2Data( obj );
				shoutDataList.Add( shoutData );
			}
		}
	}
	
	//	-== Check Data is valid? ==-
	public override bool validateData(){ return true; }
	
}
