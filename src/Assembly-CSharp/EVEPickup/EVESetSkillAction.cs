/*
 * Sets the skill for an area event entry on the server and forwards the returned eve list to
 * NetworkRequestManager, parsed into EVELCLItemData items. EVE_ID and EVE_SKILL_ID are the post
 * keys.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// EVE対象エリアリアを設定する
/// </summary>
public class EVESetSkillAction : AbstractNetworkAction
{
	public EVESetSkillAction ()
	{
	}

	public static string EVE_ID = "eveId";
	public static string EVE_SKILL_ID = "setSkillId"; 

	public void Request2Server()
	{
		this.url = HOST + "/area-event/set-area-event-data";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		//resultU
		int resultu = (int)jsonObject.GetField(RESULTDATA).n;
		
		//失敗はresultへ
		if(resultu < 0)
		{
			// Null stands for failure here; the success path always delivers a list.
			NetworkRequestManager.GetInstance().ReceiveSetEVESkill(resultu, null);
			return;
		}
		
		List<EVELCLItemData> evelcl_list = new List<EVELCLItemData>();
		// A missing or null eve field gives an empty list rather than null, and items keep their
		// reply order.
		if (jsonObject.HasField("eve"))
		{
			JSONObject evelcl_json = jsonObject.GetField("eve");
			if(evelcl_json != null)
			{
				foreach(JSONObject json in evelcl_json.list)
				{
					EVELCLItemData unit = new EVELCLItemData();
					unit.json2Data(json);
					evelcl_list.Add(unit);
				}
			}
		}
		
		NetworkRequestManager.GetInstance().ReceiveSetEVESkill(resultu, evelcl_list);
	}
}
