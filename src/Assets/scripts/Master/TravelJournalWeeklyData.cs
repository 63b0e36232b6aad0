/*
 * Parses one weekly travel journal period: its dates, rule and header strings, an optional weekly
 * gacha block and the weekly mission list. Strings pass through
 * convertJSONUnicode2UTF8WithoutEncoding. Nested objects are handed to
 * TravelJournalWeeklyGachaData and TravelJournalMissionData, and GetWeeklyMissionData returns the
 * list field itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class TravelJournalWeeklyData : AbstractData {
	public string periodStartDate = string.Empty;
	public string periodEndDate = string.Empty;
	public string periodEndTime = string.Empty;
	public int minVer;
	
	public string ruleTitle = string.Empty;
	public string ruleUrl = string.Empty;
	public string ruleImage = string.Empty;

	public string headMessage = string.Empty;
	public TravelJournalWeeklyGachaData gachaData;

	private List<TravelJournalMissionData> weeklyMissionData = null;

	private readonly string PERIOD_START_DATE = "wklySt";
	private readonly string PERIOD_END_DATE = "wklyEd";
	private readonly string PERIOD_END_TIME = "wklyEt";
	private readonly string RULE_TITLE = "ruleTitle";
	private readonly string RULE_URL = "ruleUrl";
	private readonly string RULE_IMAGE = "ruleImg";
	private readonly string HEAD_MESSAGE = "headMsg";
	private readonly string GACHA_DATA = "gachaInfo";
	private readonly string MISSION = "mission";
	private readonly string MIN_VER = "minVer";

	/**
	 * Constructor
	 */
	public TravelJournalWeeklyData() {
	}

	/**
	 * 週間ミッション情報リストを返す
	 */
	public List<TravelJournalMissionData> GetWeeklyMissionData() {
		return this.weeklyMissionData;
	}

	public override void json2Data(JSONObject jsonObj) {
		// These strings are assigned with no presence check, so each call overwrites them with
		// whatever getJsonStrField returns.
		periodStartDate = TravelJournalWeeklyData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, PERIOD_START_DATE));
		periodEndDate = TravelJournalWeeklyData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, PERIOD_END_DATE));
		// The end time, by contrast, keeps its previous value (empty on a fresh object) when the
		// key is missing.
		if (jsonObj.HasField(PERIOD_END_TIME)) {
			periodEndTime = TravelJournalWeeklyData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, PERIOD_END_TIME));
		}
		ruleTitle = TravelJournalWeeklyData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, RULE_TITLE));
		ruleUrl = TravelJournalWeeklyData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, RULE_URL));
		ruleImage = TravelJournalWeeklyData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, RULE_IMAGE));
		headMessage = TravelJournalWeeklyData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, HEAD_MESSAGE));
		// Cleared first so gachaData is null whenever "gachaInfo" is absent; the local below
		// shadows the field, hence this.gachaData. The nested validateData is not called here.
		gachaData = null;
		if (jsonObj.HasField(GACHA_DATA)) {
			JSONObject gachaData = jsonObj.GetField(GACHA_DATA);
			if (gachaData != null) {
				this.gachaData = new TravelJournalWeeklyGachaData();
				this.gachaData.json2Data(gachaData);
			}
		}
		// Same reset pattern: null without "mission", an empty list for an empty array, otherwise
		// one parsed entry per element.
		weeklyMissionData = null;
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
				weeklyMissionData = missions;
			}
		}
		// minVer keeps its previous value, 0 on a fresh object, when the key is absent.
		if (jsonObj.HasField(MIN_VER)) {
			minVer = getJsonIntField(jsonObj, MIN_VER, 0);
		}
	}
	public override bool validateData () {
		// 特にチェックなし
		return true;
	}
}
