/*
 * Fetches a raid step deck and adds raid data to the base quest step handling. doAction resets and
 * fills the additional reward cards and five co-op quiz lists, then defers to the base doAction.
 * recieveQuestStepData copies those fields and the parsed raid data into the result object and
 * sends it to the manager.
 */
using System.Collections;
using System.Collections.Generic;

public class RaidStepAction : QuestStepAction{
	public const string RAID_DATA = "CoopRaid";

	public const string RAID_QUIZ = "cprCcqList";
	public const string RAID_MULTIQUIZ = "cprMaCcqList";
	public const string RAID_YESNOQUIZ = "cprYnCcqList";

	public readonly string RAID_ADDITIONAL_REWARD = "cprAdRwd";

	/// <summary>
	/// Unlike the other fields, raidData is not cleared in doAction, so a reply without RAID_DATA
	/// passes on the value from an earlier reply, or null.
	/// </summary>
	private RaidStepData raidData;
	private List<CardData> m_additionalRewardCardList;

	private System.Collections.ArrayList m_coopQuizDataList;
	private System.Collections.ArrayList m_coopMultiQuizDataList;
	private System.Collections.ArrayList m_coopYesNoQuizDataList;
	private System.Collections.ArrayList m_coopBrainQuizDataList;
	private System.Collections.ArrayList m_coopSpotPictureQuizDataList;

	public readonly string RAID_BRAINQUIZ = "cprClCrQList";
	public readonly string RAID_SPOT_PICTURE_QUIZ = "cprSpqList";

	public RaidStepAction(){
		
	}
	
	public override void request2Server(int currentQuestAdditionalEventType = 0) {
		url = AbstractNetworkAction.HOST + "/coopraidv2battle/getstepdeck";
		// The event type is stored before the connection opens; it defaults to 0.
		m_currentQuestAdditionalEventType = currentQuestAdditionalEventType;
		openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject){
		
		// Clearing first keeps lists from an earlier reply out of the result when this reply lacks
		// a field; absent fields give null, not empty lists.
		m_additionalRewardCardList = null;
		m_coopQuizDataList = null;
		m_coopMultiQuizDataList = null;
		m_coopYesNoQuizDataList = null;
		m_coopBrainQuizDataList = null;
		m_coopSpotPictureQuizDataList = null;

		// A null reply skips parsing but still goes to the base doAction.
		if(jsonObject != null){
			if(jsonObject.HasField(RAID_ADDITIONAL_REWARD)){
				m_additionalRewardCardList = new List<CardData>();
				ArrayList cardList = jsonObject.GetField(RAID_ADDITIONAL_REWARD).list;
				
				for(int j=0; j<cardList.Count; j++){
					CardData data = new CardData();
					JSONObject tmpObj = (JSONObject) cardList[j];
					// Entries that print as null are skipped, so the card list can be shorter than
					// the JSON array.
					if (tmpObj.print() == "null")
					{
						continue;
					}
					data.json2CardDataWithId(tmpObj);
					
					m_additionalRewardCardList.Add(data);
				}
			}
			if(jsonObject.HasField(RAID_QUIZ)){
				m_coopQuizDataList = parseBattleQuizArray(jsonObject.GetField(RAID_QUIZ));
			}
			if(jsonObject.HasField(RAID_MULTIQUIZ)){
				m_coopMultiQuizDataList = parseBattleQuizArray(jsonObject.GetField(RAID_MULTIQUIZ));
			}
			if(jsonObject.HasField(RAID_YESNOQUIZ)){
				m_coopYesNoQuizDataList = parseBattleQuizArray(jsonObject.GetField(RAID_YESNOQUIZ));
			}
			if(jsonObject.HasField(RAID_BRAINQUIZ)){
				m_coopBrainQuizDataList = parseBattleQuizArray(jsonObject.GetField(RAID_BRAINQUIZ));
			}
			if(jsonObject.HasField(RAID_SPOT_PICTURE_QUIZ)){
				m_coopSpotPictureQuizDataList = parseBattleQuizArray(jsonObject.GetField(RAID_SPOT_PICTURE_QUIZ));	
			}
		}

		base.doAction(jsonObject);
	}

	/// <summary>
	/// Turns each element of the array into a QuizData, keeping the same order; an empty array
	/// gives an empty list.
	/// </summary>
	private ArrayList parseBattleQuizArray(JSONObject battleQuizDataListJsonObject)
	{
		ArrayList result = new ArrayList();
		
		ArrayList battleQuizDataJsonArrayList = battleQuizDataListJsonObject.list;
		for (int i = 0; i < battleQuizDataJsonArrayList.Count; i++)
		{
			JSONObject battleQuizDataJsonObject = (JSONObject)battleQuizDataJsonArrayList[i];
			
			QuizData quizData = new QuizData();
			quizData.json2Quiz(battleQuizDataJsonObject);
			
			result.Add(quizData);
		}

		return result;
	}
	
	protected override void recieveQuestStepData(JSONObject obj, int resultu, QuestStepResultData resultData){
		if(obj.HasField(RAID_DATA)){
			raidData = new RaidStepData();
			raidData.json2Data(obj.GetField(RAID_DATA));
		}

		// Every field is assigned here, so resultData's raid values, even when null, always come
		// from this action.
		resultData.raidData = raidData;
		resultData.raidAdditionalRewardCardList = m_additionalRewardCardList;
		resultData.coopQuizDataList = m_coopQuizDataList;
		resultData.coopMultiQuizDataList = m_coopMultiQuizDataList;
		resultData.coopYesNoQuizDataList = m_coopYesNoQuizDataList;
		resultData.coopBrainQuizDataList = m_coopBrainQuizDataList;
		resultData.coopSpotPictureQuizDataList = m_coopSpotPictureQuizDataList;

		NetworkRequestManager.GetInstance().receiveRaidStepData(resultu, resultData);
	}
}
