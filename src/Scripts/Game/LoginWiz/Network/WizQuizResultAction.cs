/*
 * Requests the login quiz result and, when the result code is zero or more, stores the parsed
 * WizQuizResult in GameManager. Connect registers this action and queues a wait task. Both a task
 * error and a normal response end in OnRequestComplete, which unregisters the action and raises
 * OnComplete.
 */
using UnityEngine;
using IteratorTasks;
using System;

public class WizQuizResultAction : AbstractNetworkAction
{
	public WizQuizResultAction () {
	}

	/// <summary>
	/// Starts with an empty handler, so raising it with no subscribers does not throw.
	/// </summary>
	public event Action<int> OnComplete = (a) => {};
	
	public override void Connect ()
	{
		NetworkRequestManager.GetInstance().AddAction(this);
		url = HOST + "/loginquiz2/result";
		openConnection();
		
		var waitor = new Task<WWW>( WaitForNetworkConnection )
			.OnComplete((t) => {
				if( t.Error != null ) {
					m_networkQuestStatus = NetworkRequestManager.ExceptionHandler(t.Error);
					OnRequestComplete(m_networkQuestStatus);
				}
			});
		
		m_networkQuestStatus = 1;
		NetworkRequestManager.GetInstance().Task( waitor );
	}
	
	protected override void doAction (JSONObject jsonObject)
	{
		var result = (int)jsonObject.GetField (RESULTDATA).n;
		if(0<= result){
			var data = new WizQuizResult();
			data.json2Data(jsonObject);
			EL_Singleton<GameManager>.GetInstance().SetWizQuizResult(data);
		}
		
		OnRequestComplete (result);
	}

	private void OnRequestComplete( int result ) {
		m_networkQuestStatus = 2;
		NetworkRequestManager.GetInstance().RemoveAction(this);
		
		OnComplete( result );
	}
}
