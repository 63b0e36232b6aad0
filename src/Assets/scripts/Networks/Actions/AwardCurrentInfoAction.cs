/*
 * Builds a contest info request with infoType 4 for one ranking, encrypts it, and sends it through
 * NetworkRequestManager, which tracks the action while the request runs. A connection error and a
 * server reply both end in OnRequestComplete, which unregisters the action and raises OnComplete
 * with the result code.
 */
using UnityEngine;
using System;

public class AwardCurrentInfoAction : AbstractNetworkAction
{
	/// <summary>
	/// Connect does not call this, so it must be called before Connect for the payload to carry
	/// rankingId.
	/// </summary>
	public void PrepareData(int rankingId)
	{
		JSONObject jsonObject = new JSONObject();
		jsonObject.AddField("contestId", GameManager.I.WorldContestId);
		jsonObject.AddField("infoType", 4);
		jsonObject.AddField("rankingId", rankingId);
		sKy = PlayerPrefs.GetString(NETWORKHASH, DEFAULTNHASH);
		encryptedPostData = SimpleHash.EncryptRJ128(sKy, sIV128, jsonObject.print());
	}

	public override void Connect()
	{
		NetworkRequestManager.GetInstance().AddAction(this);

		url = HOST + "/contest/get-info";
		openConnection();

		IteratorTasks.Task<WWW> NetworkConnectCheckTask =
			new IteratorTasks.Task<WWW>(WaitForNetworkConnection);
		IteratorTasks.Task task = NetworkConnectCheckTask.OnComplete(delegate(IteratorTasks.Task<WWW> t) {
			if (t.Error != null)
			{
				m_networkQuestStatus = NetworkRequestManager.ExceptionHandler(t.Error);
				OnRequestComplete(m_networkQuestStatus);
			}
		});

		m_networkQuestStatus = 1;
		NetworkRequestManager.GetInstance().Task(task);
	}

	protected override void doAction(JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField(RESULTDATA).n;
		// A negative result code, such as -1, skips parsing and goes straight to OnComplete.
		if (0 <= result)
		{
			AwardCurrentInfoData awardCurrentInfoData = new AwardCurrentInfoData();
			awardCurrentInfoData.json2Data(jsonObject);
		}

		OnRequestComplete(result);
	}

	private void OnRequestComplete(int result)
	{
		m_networkQuestStatus = 2;
		NetworkRequestManager.GetInstance().RemoveAction(this);
		OnComplete(result);
	}

	public event System.Action<int> OnComplete = delegate { };
}
