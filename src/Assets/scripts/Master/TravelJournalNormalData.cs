/*
 * Builds the normal travel journal mission list from the "mission" array, parsing each element
 * into a TravelJournalMissionData in array order.
 */
using System.Collections.Generic;
using UnityEngine;

public class TravelJournalNormalData : AbstractData {
	private List<TravelJournalMissionData> normalMissionData = null;

	private readonly string MISSION = "mission";

	/**
	 * constructor
	 */
	public TravelJournalNormalData() {
	}

	/**
	 * 通常ミッション情報リストを返す
	 */
	public List<TravelJournalMissionData> GetNormalMissionData() {
		return this.normalMissionData;
	}

	public override void json2Data(JSONObject jsonObj) {
		// Reset first, so a payload without "mission" makes GetNormalMissionData return null
		// rather than the previous list, while an empty array yields an empty list.
		normalMissionData = null;
		if (jsonObj.HasField(MISSION)) {
			JSONObject mission = jsonObj.GetField(MISSION);
			if (mission != null) {
				List<TravelJournalMissionData> missions = new List<TravelJournalMissionData>();
				for (int i=0; i<mission.list.Count; i++) {
					JSONObject mis = (JSONObject)mission.list[i];
					TravelJournalMissionData tjmissionData = new TravelJournalMissionData();
					tjmissionData.json2Data(mis);
					missions.Add(tjmissionData);
				}
				normalMissionData = missions;
			}
		}
	}
	public override bool validateData () {
		// 特にチェックなし
		return true;
	}
}
