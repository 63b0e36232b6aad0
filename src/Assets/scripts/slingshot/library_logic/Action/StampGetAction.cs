/*
 * Fetches stamp card state from /stamp/stamp and delivers it to recieveStampGet. doAction first
 * stores any login bonus entries on GameManager, then checks the result code. It then reads the
 * order count, day and go-around counters, the validated present list, the full stamp item list
 * and a list of preNwsUrl strings. Error replies reach the receiver with zeros, empty lists and a
 * null url list.
 */
using System.Collections;
using System.Collections.Generic;

public class StampGetAction : AbstractNetworkAction
{
    public const string STAMPDATA = "StampData";

	public StampGetAction( )
	{
	}
	
	public void request2Server()
	{
		url = AbstractNetworkAction.HOST + "/stamp/stamp";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		int result = 0;

        // login bonus data
        Queue<WorldStampLoginBonusData> worldStampLoginBonusQueue = new Queue<WorldStampLoginBonusData>();

        if (jsonObject.HasField("lgnBns"))
        {
            JSONObject LoginBonus = jsonObject.GetField("lgnBns");
            foreach (JSONObject LoginBonusData in LoginBonus.list)
            {
                WorldStampLoginBonusData worldStampLoginBonusData = new WorldStampLoginBonusData();
                worldStampLoginBonusData.json2Data(LoginBonusData);
                worldStampLoginBonusQueue.Enqueue(worldStampLoginBonusData);
            }

            // The queue reaches GameManager only when lgnBns exists. This happens before any
            // result check, so the queue is set even on error replies.
            GameManager.GetInstance().SetWorldStampLoginBonusDataQueue(worldStampLoginBonusQueue);
        }

		// When SECONDARY_RESULTDATA exists, it alone decides failure and the primary result is not
		// checked; without it, a negative RESULTDATA ends the call. For example, primary -1 with
		// secondary 0 still goes on to parsing.
		if(jsonObject.HasField(SECONDARY_RESULTDATA))
		{
			int secondaryResult = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
			if( secondaryResult < 0 )
			{
				NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance(); 
				networkRequestManager.recieveStampGet ( secondaryResult, 0, 0, new ArrayList(), new ArrayList(), 0, null);
				return;
			}
		}else
		{
			result = (int)jsonObject.GetField(RESULTDATA).n;
		
			if( result < 0 )
			{
				NetworkRequestManager networkRequestManager = NetworkRequestManager.GetInstance(); 
				networkRequestManager.recieveStampGet ( result, 0, 0, new ArrayList(), new ArrayList(), 0, null);
				return;
			}
		}
		
		// Read again because the secondary branch above leaves result at 0.
		result = (int)jsonObject.GetField(RESULTDATA).n;
				
		int totalAmount = (int)jsonObject.GetField("stampOder").n;
		int day = (int)jsonObject.GetField("stampDay").n;
        int goaround = (int)jsonObject.GetField("stampGoAround").n;

		ArrayList currentPresentDataList = new ArrayList();
		
        if (jsonObject.HasField(STAMPDATA))
        {
            ArrayList array = jsonObject.GetField(STAMPDATA).list;
            
            for (int i = 0; i < array.Count; i++)
            {
                StampPresentData presentData = new StampPresentData();
                presentData.json2Data((JSONObject)array[i]);

                //将来変わる可能性があるのでデータ判断ではなく権限チェック
                if (presentData.validateData() )
                {
                    currentPresentDataList.Add(presentData);
                }
            }
        }

		ArrayList stampData = new ArrayList();

		if (jsonObject.HasField("StampAllData"))
		{
            // Only the first element of StampAllData is used; its own list holds the stamp items.
            JSONObject stampAllData = (JSONObject)jsonObject.GetField("StampAllData").list[0];
            ArrayList array = stampAllData.list;
            for (int i = 0; i < array.Count; i++)
			{
				JSONObject stampObject = (JSONObject)array[i];
				StampItemListData stepNode = new StampItemListData();
				stepNode.json2Data(stampObject);
				stampData.Add(stepNode);
			}
		}

		List<string> preNwsUrlList;

		getJsonStringListField (jsonObject, "preNwsUrl", out preNwsUrlList);

		NetworkRequestManager networkRequestManager1 = NetworkRequestManager.GetInstance(); 
		networkRequestManager1.recieveStampGet ( result, totalAmount, day, currentPresentDataList, stampData, goaround, preNwsUrlList);
	}

		
	/// <summary>
	/// Always produces a list, which is empty when the field is missing or its list is null, and
	/// skips elements that are not JSONObject. The success path therefore never passes null for
	/// preNwsUrl.
	/// </summary>
	private void getJsonStringListField(JSONObject jsonObject, string name, out List<string> outList)
	{
		outList = new List<string>();
		
		if (!jsonObject.HasField(name)) return;
		
		ArrayList list = jsonObject.GetField(name).list;
		if (list == null) return;
		
		for (int i = 0; i < list.Count; ++i)
		{
			JSONObject stringObject = list[i] as JSONObject;
			if (stringObject != null)
			{
				outList.Add(stringObject.str);
			}
		}
	}
}
