/// <summary>
/// Event portal action.
/// </summary>
public class EventPortalAction : AbstractNetworkAction
{
	/// <summary>
	/// Starts as an empty lambda, so OnRequestComplete can invoke it without a null check even when
	/// no handler is subscribed.
	/// </summary>
	private System.Action<int> OnCompleteInstance = (int a) => {};
	public event System.Action<int> OnComplete
	{
		add { OnCompleteInstance += value; }
		remove { OnCompleteInstance -= value; }
	}

	/// <summary>
	/// Posts the portal area's type and id and registers with the request manager before
	/// connecting. Status is 1 while the request is pending and 2 after OnRequestComplete.
	/// </summary>
	public override void Connect()
	{
		this.preparePostData();
		NetworkRequestManager.GetInstance().AddAction(this);

		url = DataRequestAction.HOST + "/event-portal";

		this.openConnection();
	
		var task = new IteratorTasks.Task<UnityEngine.WWW>(this.WaitForNetworkConnection);

		var afterTask = task.OnComplete(t=>
		{
			// Only a connection error is handled here: the code comes from ExceptionHandler. A
			// response instead completes through doAction.
			if(t.Error != null)
			{
				m_networkQuestStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				this.OnRequestComplete (m_networkQuestStatus);
			}
		});
		
		m_networkQuestStatus = 1;
		NetworkRequestManager.GetInstance().Task(afterTask);
	}

	public void preparePostData()
	{
		System.Collections.ArrayList list = new System.Collections.ArrayList();
		DataRequestAction.EventPortalAreaData data = EL_Singleton<GameManager>.GetInstance().GetEventPortalAreaData();
		list.Add(new PostData(DataRequestAction.GP_REWARD_TYPE, data.type));
		list.Add(new PostData(DataRequestAction.PURCHASE_SHOP_ID, data.id));

		preparePostData(list, null);
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int resultData = (int)jsonObject.GetField(RESULTDATA).n;

		// A negative result skips every GameManager update but still reaches the handlers.
		if(0 <= resultData)
		{
			EventPortalData evPortalData = new EventPortalData();
			if(jsonObject.HasField("common"))
			{
				var commonData = jsonObject.GetField("common");
				evPortalData.json2Data(commonData);
			}
			if(jsonObject.HasField("mission"))
			{
				evPortalData.hasMissionData = true;
				var missionData = jsonObject.GetField("mission");

				// Only the value 1 sets a flag; a missing key gives 0, which means false.
				int bNew = missionData.GetInt("newIconFlg",0);
				int bClear = missionData.GetInt("clearStatusFlg",0);
			
				GameManager gm = EL_Singleton<GameManager>.GetInstance();
				gm.SetMissionDisplayNew(bNew == 1);
				gm.SetMissionDisplayClear(bClear == 1);
			}
	
			EL_Singleton<GameManager>.GetInstance().SetEventPortalData(evPortalData);
		
		}
		
		this.OnRequestComplete (resultData);
	}

	private void OnRequestComplete(int result)
	{
		m_networkQuestStatus = 2;
		NetworkRequestManager.GetInstance().RemoveAction(this);

		OnCompleteInstance(result);
	}
	
}
