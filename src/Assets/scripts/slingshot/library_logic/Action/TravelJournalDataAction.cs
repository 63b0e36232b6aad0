/*
 * Requests travel journal mission data from /mission/get-journal and routes the reply to one of
 * three NetworkRequestManager receivers, for normal, event or weekly missions. request2Server
 * builds the post fields from the mission type, whether mission lists are wanted, the entry scene
 * and the current area. doAction checks the primary code and then the secondary code, fills a
 * TravelJournalData from BookData, and hands it over with the first mission section present.
 * Errors go through ResultDataErrorHandring, which picks the receiver from MissionManager's
 * current mission type.
 */
using System.Collections;

public class TravelJournalDataAction : AbstractNetworkAction
{
    /// <summary>
    /// These keys name the reply sections and are also the mission type strings sent in the a
    /// field.
    /// </summary>
    readonly string BOOK_DATA = "BookData";
    readonly string NORMAL_DATA = "Normal";
    readonly string EVENT_DATA = "Event";
    readonly string WEEKLY_DATA = "Weekly";

    public TravelJournalDataAction()
	{
	}

    public void request2Server(Consts.MISSION_TYPE type, bool isNeedData, TravelJournalData.MissionEntryScene entryScene, int currentAreaId)
	{
		url = AbstractNetworkAction.HOST + "/mission/get-journal";

		// Trace: NORMAL with isNeedData true and entry scene NONE posts resetNew=1, a=Normal and
		// b=1. The c field is added only when there is a scene, and d only when there is a scene
		// and currentAreaId is above 0.
		int isGetmissions = isNeedData ? 1 : 0;

		ArrayList postData = new ArrayList();
		postData.Add(new PostData("resetNew", 1));

		if (type != Consts.MISSION_TYPE.NONE)
		{
			string missionType = CastMissionTypeToString(type);
			postData.Add (new PostData("a", missionType));
		}

		postData.Add(new PostData("b", isGetmissions));

		if (entryScene != TravelJournalData.MissionEntryScene.NONE)
		{
            postData.Add(new PostData("c", (int)entryScene));

            if (currentAreaId > 0)
            {
                postData.Add(new PostData("d", currentAreaId));
            }
        }

        preparePostData(postData);

        openConnection();
    }

    protected override void doAction(JSONObject jsonObject)
    {
        int result = (int)jsonObject.GetField(RESULTDATA).n;

		//サーバーエラーの判定
		if (result < 0)
		{
			ResultDataErrorHandring(result);
			return;
		}

		int result2 = -1;
		//ネットエラーの判定
		//jsonにSECONDARY_RESULTDATAがはいってきたときは判定が必要。
		if(result > 0){
			if(jsonObject.HasField(SECONDARY_RESULTDATA))
			{
				result2 = (int)jsonObject.GetField(SECONDARY_RESULTDATA).n;
				if(result2 < 0)
				{
					ResultDataErrorHandring(result2);
					return;
				}
			}
		}
		
		TravelJournalData travelJournalData = new TravelJournalData();

        if (jsonObject.HasField(BOOK_DATA))
        {
            JSONObject bookObject = jsonObject.GetField(BOOK_DATA);
            if (bookObject != null)
            {
				travelJournalData.json2Data(bookObject);
            }
        }

        // Sections are tried in the order Normal, Event, Weekly, and only the first one present is
        // delivered. When none is present, no receiver is called.
        if (jsonObject.HasField(NORMAL_DATA))
        {
            TravelJournalNormalData normalData = new TravelJournalNormalData();

            JSONObject normalObject = jsonObject.GetField(NORMAL_DATA);
            if (normalObject != null)
            {
                normalData.json2Data(normalObject);
            }

            NetworkRequestManager.GetInstance().ReceiveTravelJournalNormalMissionList(result, travelJournalData, normalData);

            return;
        }

        if (jsonObject.HasField(EVENT_DATA))
        {
            TravelJournalEventData eventData = new TravelJournalEventData();

            JSONObject eventObject = jsonObject.GetField(EVENT_DATA);
            if (eventObject != null)
            {
                eventData.json2Data(eventObject);
            }

            NetworkRequestManager.GetInstance().ReceiveTravelJournalEventMissionList(result, travelJournalData, eventData);

            return;
        }

        if (jsonObject.HasField(WEEKLY_DATA))
        {
            TravelJournalWeeklyData weeklyData = new TravelJournalWeeklyData();

            JSONObject weeklyObject = jsonObject.GetField(WEEKLY_DATA);
            if (weeklyObject != null)
            {
                weeklyData.json2Data(weeklyObject);
            }

            NetworkRequestManager.GetInstance().ReceiveTravelJournalWeeklyMissionList(result, travelJournalData, weeklyData);

            return;
        }

    }

    /// <summary>
    /// Maps NORMAL, EVENT and WEEKLY to their section keys; any other type yields string.Empty.
    /// </summary>
    private string CastMissionTypeToString(Consts.MISSION_TYPE type)
    {
        string missionType = string.Empty;

		switch (type)
		{
			case Consts.MISSION_TYPE.NORMAL:
				missionType = NORMAL_DATA;
				break;
			case Consts.MISSION_TYPE.EVENT:
				missionType = EVENT_DATA;
				break;
			case Consts.MISSION_TYPE.WEEKLY:
				missionType = WEEKLY_DATA;
				break;
		}

		return missionType;
    }
	
	private void ResultDataErrorHandring(int result)
	{
		MissionManager missionManager = MissionManager.GetInstance();
		
		Consts.MISSION_TYPE missionType = missionManager.GetMissionType();
		
		// The receiver follows MissionManager's current type, not the type requested here, and
		// unmatched types fall back to the weekly receiver. Each receiver gets empty data objects
		// along with the error code.
		switch (missionType)
		{
			case Consts.MISSION_TYPE.NORMAL:
				NetworkRequestManager.GetInstance().ReceiveTravelJournalNormalMissionList(result, new TravelJournalData(), new TravelJournalNormalData());
				break;
			case Consts.MISSION_TYPE.EVENT:
				NetworkRequestManager.GetInstance().ReceiveTravelJournalEventMissionList(result, new TravelJournalData(), new TravelJournalEventData());
				break;
			case Consts.MISSION_TYPE.WEEKLY:
				NetworkRequestManager.GetInstance().ReceiveTravelJournalWeeklyMissionList(result, new TravelJournalData(), new TravelJournalWeeklyData());
				break;
			default:
				NetworkRequestManager.GetInstance().ReceiveTravelJournalWeeklyMissionList(result, new TravelJournalData(), new TravelJournalWeeklyData());
				break;
		}
	}
}
