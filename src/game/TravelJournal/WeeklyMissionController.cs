using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 旅の手帳 うぃーくりーミッション
/// </summary>
public class WeeklyMissionController : TravelJournalMissionBase
{
	private GameObject m_weeklyWindowObj = null;
	private WeeklyMissionWindow m_weeklyWindow = null;
	// 週間ミッションが更新された時の演出を再生するか
	private bool m_isPlayRenewalAnim = false;
	private bool m_isInitialized = false;

	public override void Initialize()
	{
		base.Initialize();

		// 初めて開いた時、タブがNEW(週が更新された)なら更新の演出を一度だけ出す
		if (!m_isInitialized)
		{
			m_isInitialized = true;
			TravelJournalData journalData = EL_Singleton<MissionManager>.GetInstance().GetTravelJournalData();
			m_isPlayRenewalAnim = (journalData != null && journalData.weeklyTabState == (int)TravelJournalData.TabState.NEW);
		}

		List<JournalMissionData> missionList = new List<JournalMissionData>();
		TravelJournalWeeklyData weeklyData = GetTravelJournalWeeklyData();
		if (weeklyData != null && weeklyData.GetWeeklyMissionData() != null)
		{
			foreach (TravelJournalMissionData data in weeklyData.GetWeeklyMissionData())
			{
				missionList.Add(new JournalMissionData(data));
			}
		}

		if (m_weeklyWindowObj == null)
		{
			m_weeklyWindowObj = (GameObject)Instantiate(Resources.Load("Prefabs/Mission/WeeklyMissionWindow"));
			m_weeklyWindowObj.transform.parent = gameObject.transform;
			m_weeklyWindowObj.transform.localPosition = Vector3.zero;
			m_weeklyWindowObj.transform.localScale = Vector3.one;
			m_weeklyWindow = m_weeklyWindowObj.GetComponent<WeeklyMissionWindow>();
		}
		m_weeklyWindow.Initialize(missionList);
	}

	public TravelJournalWeeklyData GetTravelJournalWeeklyData()
	{
		return EL_Singleton<MissionManager>.GetInstance().GetTravelJournalWeeklyData();
	}

	public bool GetIsPlayRenewalAnim()
	{
		return m_isPlayRenewalAnim;
	}

	public void SetIsPlayRenewalAnim(bool isPlay)
	{
		m_isPlayRenewalAnim = isPlay;
	}
}
