using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 旅の手帳 いべんとミッション. 開催中のイベントのミッションを1つの一覧にします.
/// </summary>
public class EventMissionController : TravelJournalMissionBase
{
	private GameObject m_eventWindowObj = null;
	private EventMissionWindow m_eventWindow = null;

	public override void Initialize()
	{
		base.Initialize();

		MissionManager mmgr = EL_Singleton<MissionManager>.GetInstance();
		List<AbstractRewardWindow.RewardData> compData = new List<AbstractRewardWindow.RewardData>();
		List<AbstractRewardWindow.RewardData> incompData = new List<AbstractRewardWindow.RewardData>();

		TravelJournalEventData eventData = mmgr.GetTravelJournalEventData();
		if (eventData != null)
		{
			if (eventData.GetEventMissionItemData() != null)
			{
				foreach (EventMissionItemData item in eventData.GetEventMissionItemData())
				{
					if (item.GetEventMissionData() == null)
					{
						continue;
					}
					foreach (TravelJournalMissionData data in item.GetEventMissionData())
					{
						incompData.Add(new JournalMissionData(data));
					}
				}
			}
			if (eventData.GetGotRewardMissionData() != null)
			{
				foreach (TravelJournalMissionData data in eventData.GetGotRewardMissionData())
				{
					compData.Add(new JournalMissionData(data));
				}
			}
		}

		if (m_eventWindowObj == null)
		{
			m_eventWindowObj = (GameObject)Instantiate(Resources.Load("Prefabs/Mission/EventMissionWindow"));
			m_eventWindowObj.transform.parent = gameObject.transform;
			m_eventWindowObj.transform.localPosition = Vector3.zero;
			m_eventWindowObj.transform.localScale = Vector3.one;
			m_eventWindow = m_eventWindowObj.GetComponent<EventMissionWindow>();
		}
		m_eventWindow.Initialize(this, mmgr.GetTopRewardTexList(), compData, incompData);
	}
}
