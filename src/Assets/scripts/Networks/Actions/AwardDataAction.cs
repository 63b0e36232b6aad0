/*
 * Requests contest info with infoType 2 and, on a non-negative result, parses the reply into an
 * AwardDataContainer stored on GameManager. Connect registers the action, builds the encrypted
 * payload itself, then schedules a task that reports connection errors. Replies arrive through
 * doAction, and both paths finish in OnRequestComplete, which unregisters the action and raises
 * OnComplete.
 */
using UnityEngine;
using System;

public class AwardDataAction : AbstractNetworkAction
{
	public void PrepareData()
	{
		JSONObject jsonObject = new JSONObject();
		jsonObject.AddField("contestId", GameManager.I.WorldContestId);
		jsonObject.AddField("infoType", 2);
		sKy = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
		encryptedPostData = SimpleHash.EncryptRJ128(sKy, sIV128, jsonObject.print());
	}

	public override void Connect()
	{
		NetworkRequestManager.GetInstance().AddAction(this);

		url = HOST + "/contest/get-info";
		PrepareData();
		openConnection();

		IteratorTasks.Task<WWW> NetworkConnectCheckTask =
			new IteratorTasks.Task<WWW>(WaitForNetworkConnection);
		IteratorTasks.Task task = NetworkConnectCheckTask.OnComplete(delegate(IteratorTasks.Task<WWW> t) {
			if (t.Error != null)
			{
				m_networkQuestStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				// Listeners receive the code from ExceptionHandler, even though OnRequestComplete
				// then sets the status field to 2.
				OnRequestComplete(m_networkQuestStatus);
			}
		});

		m_networkQuestStatus = 1;
		NetworkRequestManager.GetInstance().Task(task);
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		if (0 <= result)
		{
			AwardDataContainer awardDataContainer = new AwardDataContainer();
			awardDataContainer.json2Data(jsonObject);
			GameManager.GetInstance().SetAwardDataContainer(awardDataContainer);
		}

		OnRequestComplete(result);
	}

	private void OnRequestComplete(int result)
	{
		m_networkQuestStatus = 2;
		NetworkRequestManager.GetInstance().RemoveAction(this);
		OnComplete(result);
	}

	/// <summary>
	/// The empty default handler lets OnComplete be raised with no subscribers.
	/// </summary>
	public event System.Action<int> OnComplete = delegate { };
}
