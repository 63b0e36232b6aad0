/*
 * Fetches talk script data and forwards it to recieveListMemoirsTalkData.
 */
using UnityEngine;

public class ListMemoirsTalkDataAction : AbstractNetworkAction
{
	#region Constants
	public const string MEMOIRS = "talkScript";
	public const string TYPE = "type";
	public const string ID = "id";
	#endregion Constants
	
	public int areaId;
	
	public virtual void request2Server()
	{
		url = DataRequestAction.HOST + "/talk/getscript";
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int resultData = (int)jsonObject.GetField(RESULTDATA).n;
		if(resultData < 0)
		{
			// Errors also yield a non-null, empty data object.
			NetworkRequestManager.GetInstance().recieveListMemoirsTalkData(resultData , new ListMemoirsTalkData());
			return;
		}
		
		ListMemoirsTalkData data = new ListMemoirsTalkData();

		ListMemoirsTalkData listMemoirsTalkData = new ListMemoirsTalkData();
		
		listMemoirsTalkData.json2Data(jsonObject);
		
		// If validation fails, the receiver gets a fresh empty ListMemoirsTalkData in place of the
		// parsed one, so it never sees data that failed the check.
		if(listMemoirsTalkData.validateData()) 
		{
			listMemoirsTalkData.printData();
			data = listMemoirsTalkData;
		}
		
		NetworkRequestManager.GetInstance().recieveListMemoirsTalkData(resultData, data);
	}
}
