/*
 * Fetches the gold dungeon group list and reports the server's result code through OnComplete.
 * Connect registers the action with NetworkRequestManager, opens the connection, sets the status
 * to 1 and queues a task that waits on the request. A transport error is routed through
 * ExceptionHandler, and a parsed response goes through doAction, which stores the list in
 * GameManager when the result is non-negative. Both paths end in OnRequestComplete, which sets the
 * status to 2, unregisters the action and raises OnComplete.
 */
using UnityEngine;
using System;

public class GoldDungeonAreaAction : AbstractNetworkAction
{
	/// <summary>
	/// Starts with an empty handler, so OnComplete can be raised without a null check even when
	/// nothing has subscribed.
	/// </summary>
	public event Action<int> OnComplete = (a) => { };

	/// <summary>
	/// コネクトの情報を取得
	/// </summary>
	public override void Connect()
	{
		// サーバーにデータを送るクラスのリストに追加
		NetworkRequestManager.GetInstance().AddAction(this);

		// URL結合
		url = HOST + "/golddungeon/group-list";

		// コネクト
		openConnection();

		IteratorTasks.Task<WWW> www = new IteratorTasks.Task<WWW>(WaitForNetworkConnection);
		IteratorTasks.Task<WWW> task = www.OnComplete((t) =>
		{
			// The handler only acts on an error, so the task completing with no error produces no
			// callback here.
			if (t.Error != null)
			{
				m_networkQuestStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				OnRequestComplete(m_networkQuestStatus);
			}
		});

		// Set to 1 after the completion handler is attached and before the task is queued;
		// OnRequestComplete later sets it to 2.
		m_networkQuestStatus = 1;
		NetworkRequestManager.GetInstance().Task(task);
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		// Zero counts as success, so a result of 0 stores the list just as a result of 5 would.
		if (0 <= result)
		{
			GoldDungeonGroupList data = new GoldDungeonGroupList();
			data.json2Data(jsonObject);
			GameManager.GetInstance().SetGoldDungeonGroupList(data);
		}
		OnRequestComplete(result);
	}

	private void OnRequestComplete(int result)
	{
		m_networkQuestStatus = 2;
		NetworkRequestManager.GetInstance().RemoveAction(this);
		OnComplete(result);
	}
}
