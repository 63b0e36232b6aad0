/*
 * Fills a defence-event reward holder from JSON: each of four optional keys, when present, is
 * parsed by its own type's json2Data into the matching field.
 */
using System.Collections.Generic;

/**
 * 防衛戦プレゼント情報.
 */
public class DefencePresentData : AbstractData
{
	public PvnEventPresent dailyPresent = null;
	public PvnEventPresentTotalData totalPresent = null;
	public PvnEventPresentTotalData teamPresent = null;
	public List<PvnEventPresentPersonalData> personalPresent = new List<PvnEventPresentPersonalData>();

	public void json2PresentData(JSONObject jsonObject) {
		
		// A missing key keeps the earlier value, which is null on a fresh instance.
		if( jsonObject.HasField( "defDayRwd" ) )
		{
			dailyPresent = new PvnEventPresent();
			dailyPresent.json2Data(jsonObject.GetField("defDayRwd"));
		}

		if( jsonObject.HasField( "defPsnlRwd" ) )
		{
			JSONObject personal_daily_list = jsonObject.GetField("defPsnlRwd");
			// Each array element is parsed and appended to whatever the list already holds.
			foreach (JSONObject obj in personal_daily_list.list) 
			{
				PvnEventPresentPersonalData field_data = new PvnEventPresentPersonalData();
				field_data.json2Data(obj);
				personalPresent.Add(field_data);
			}
		}

		if( jsonObject.HasField( "defTtlRwd" ) )
		{
			totalPresent = new PvnEventPresentTotalData();
			totalPresent.json2Data(jsonObject.GetField("defTtlRwd"));
		}

		if( jsonObject.HasField( "defTeamRwd" ) )
		{
			teamPresent = new PvnEventPresentTotalData();
			teamPresent.json2Data(jsonObject.GetField("defTeamRwd"));
		}
	}
	
	/// <summary>
	/// Reports valid even when no key was present.
	/// </summary>
	public override bool validateData()
	{
		return true;
	}
}
