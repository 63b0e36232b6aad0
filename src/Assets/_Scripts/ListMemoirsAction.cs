/*
 * Fetches a list of memoirs and sends the entries that pass validation, together with this
 * action's areaId, to recieveListMemoirs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ListMemoirsAction : AbstractNetworkAction
{
	#region Constants
	public const string MEMOIRS = "list";
	public const string AREAID = "areaId";
	#endregion Constants

	public int areaId;

	public virtual void request2Server()
	{
		// The URL carries no parameters; areaId is only passed to the receiver along with the
		// list.
		url = DataRequestAction.HOST + "/talk/getlist";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int resultData = (int)jsonObject.GetField(RESULTDATA).n;
		if(resultData < 0)
		{
			// A negative result code yields an empty list, never null.
			NetworkRequestManager.GetInstance().recieveListMemoirs(resultData , new List<MemoirsData>(), areaId);
			return;
		}

		List<MemoirsData> memoirsList = new List<MemoirsData>();
		ArrayList memoirs = jsonObject.GetField(MEMOIRS).list;
		
		for( int i = 0; i < memoirs.Count; i++ )
		{
			MemoirsData data = new MemoirsData();
			data.json2Data((JSONObject)memoirs[i]);
			
			// Entries that fail validation are dropped, so the list can be shorter than the
			// response array.
			if(data.validateData()) 
			{
				data.printData();
				memoirsList.Add(data);
			}
		}

		NetworkRequestManager.GetInstance().recieveListMemoirs(resultData, memoirsList, areaId);
	}
}
