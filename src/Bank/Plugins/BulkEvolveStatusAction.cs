/*
 * Sends a bulk evolve status update for a user and reports the outcome through a callback. Connect
 * stores the callback, registers the action with NetworkRequestManager, posts the user id and a
 * unique key of 0, and schedules a Task around WaitForNetworkConnection. A connection error is
 * mapped to a status by ExceptionHandler, while a server reply reaches doAction. Both paths end in
 * OnRequestComplete, which marks the action finished, unregisters it and invokes the callback.
 */
using System;
using System.Collections;
using UnityEngine;
using IteratorTasks;


public class BulkEvolveStatusAction : AbstractNetworkAction
{
	/// <summary>
	/// Holds the callback set in Connect; it stays null if Connect has not run.
	/// </summary>
	private Action<int> m_onComplete = null;
	
	public BulkEvolveStatusAction()
	{
	}
	
	public void Connect(int userId, Action<int> onComplete)
	{
		m_onComplete = onComplete;
		// Registered before the request starts; OnRequestComplete removes it again.
		NetworkRequestManager.GetInstance().AddAction(this);
		url = AbstractNetworkAction.HOST + "/card/new-bulk-evolve-status-update";
		
		ArrayList postDataArrayList = new ArrayList();
		postDataArrayList.Add(new PostData("i", userId));
		postDataArrayList.Add(new PostData(AbstractNetworkAction.POSTDATA_UNIQUE_KEY, 0));
		preparePostData(postDataArrayList, null);

		openConnection();
		var connectTask = new Task<WWW>(WaitForNetworkConnection);
		// Only the error case is handled here. The callback then receives the status from
		// ExceptionHandler instead of a server result.
		connectTask.OnComplete((Task t) =>
		                       {
			if(t.Error != null)
			{
				m_networkQuestStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				OnRequestComplete(m_networkQuestStatus);
				return;
			}
		});

		// The status is marked as processing before the task is handed to the manager.
		m_networkQuestStatus = (int)NetworkRequestManager.MANAGER_QUEST_STATUS.REQUEST_PROCESSING;
		NetworkRequestManager.GetInstance().Task(connectTask);
	}
	
	// 接続完了時の処理
	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)(jsonObject.GetField(RESULTDATA).n);
		OnRequestComplete(result);
	}

	private void OnRequestComplete(int result)
	{
		// The status is set to END and the action is removed before the callback runs, so the
		// callback sees the action already finished.
		m_networkQuestStatus = (int)NetworkRequestManager.MANAGER_QUEST_STATUS.END;
		NetworkRequestManager.GetInstance().RemoveAction(this);
		// m_onCompleteの引数はresult
		if(m_onComplete != null)
        {
			m_onComplete(result);
		}
	}
}
