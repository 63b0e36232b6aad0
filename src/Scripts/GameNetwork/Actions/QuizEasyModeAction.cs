/*
 * Posts the easy quiz setting and returns the outcome through a callback instead of the manager's
 * receive methods. Connect registers the action and queues a task. Both the error path and the
 * normal reply end in OnRequestComplete, which marks the status ended, unregisters the action and
 * invokes the callback.
 */
using UnityEngine;

public class QuizEasyModeAction : AbstractNetworkAction
{
	private System.Action<ReceiveData> m_onComplete;

	public QuizEasyModeAction()
		: base()
	{
	}

	/// <summary>
	/// Stores the callback and the post data first, because Connect() sends whatever was prepared.
	/// </summary>
	public void Connect(int easyQuizStatus, System.Action< ReceiveData > onComplete) {
		m_onComplete = onComplete;

		var postDataList = new System.Collections.ArrayList();
		postDataList.Add(new PostData("easyQuizStatus", easyQuizStatus));
		preparePostData(postDataList, null);

		Connect();
	}

	public override void Connect()
	{
		NetworkRequestManager.GetInstance().AddAction(this);
		url = HOST + "/user/set-option";
		openConnection();

		var task = new IteratorTasks.Task<WWW>(WaitForNetworkConnection);
		var task2 = task.OnComplete((IteratorTasks.Task<WWW> t) =>
		{
			// A network error is mapped to a status code and delivered as the result, with the
			// message left null.
			if (t.Error != null)
			{
				m_networkQuestStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				var data = new ReceiveData();
				data.result = m_networkQuestStatus;
				OnRequestComplete(data);
			}
		});

		m_networkQuestStatus = (int)NetworkRequestManager.MANAGER_QUEST_STATUS.REQUEST_PROCESSING;

		NetworkRequestManager.GetInstance().Task(task2);
	}

	protected override void doAction(JSONObject jsonObject)
	{
		var data = new ReceiveData();
		data.result = (int)jsonObject.GetField(RESULTDATA).n;
		// A missing dlgMsg field yields an empty message.
		data.message = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(jsonObject.GetString("dlgMsg", string.Empty), true);

		OnRequestComplete(data);
	}

	private void OnRequestComplete(ReceiveData data)
	{
		m_networkQuestStatus = (int)NetworkRequestManager.MANAGER_QUEST_STATUS.END;
		NetworkRequestManager.GetInstance().RemoveAction(this);

		if (m_onComplete != null)
			m_onComplete.Invoke(data);
	}

	public class ReceiveData
	{
		public int result;
		public string message;
	}
}
