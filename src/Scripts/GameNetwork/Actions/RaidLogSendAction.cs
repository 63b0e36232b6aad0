/*
 * Sends a raid battle log and parses the battle result. postData adds raid-specific fields and
 * mission status to the base battle log post data, and Setup registers a post handler that zeroes
 * the defender damage total. The reply's BattleResult object is unpacked into reward, user, level,
 * defence and ranking data, which are then delivered in one ReceiveRaidResult call.
 */
using System.Collections;

public class RaidLogSendAction : BattleLogSendAction{
	/// <summary>
	/// Bundles the arguments that postData forwards to the base preparePostData; fastCorrectPoint
	/// is posted separately in the extra object.
	/// </summary>
	public class PostData{
		public bool questFinished;
		public System.Collections.ArrayList quizLogDataList;
		public string quizResultListStr;
		public string quizTimeListStr;
		public int helperUserId;
		public System.Collections.ArrayList treasureResultDataList;
		public int  fastCorrectPoint;
	}

	public const string TOTAL_ENEMY_DAMAGE = "crdm";
	public const string FAST_CORRECT_POINT = "crpt";
	public const string ADDITIONAL_REWARD_REQUEST_NUM = "cprarn";

	public RaidLogSendAction(){
		
	}

	/// <summary>
	/// Each call adds the handler again, so calling Setup twice makes it run twice per invocation
	/// of m_postAction.
	/// </summary>
	public void Setup() {
		m_postAction += new System.Action<JSONObject>(postDataAction);
	}

	public override void request2Server() {
		url = HOST + "/battlelog/";
		openConnection();
	}

	public void postData(PostData _data) {
		JSONObject otherPostObj = new JSONObject(JSONObject.Type.OBJECT);

		otherPostObj.AddField(FAST_CORRECT_POINT,_data.fastCorrectPoint);

		// Without a RaidManager instance, the damage and the reward request count are posted as 0,
		// so both keys are always present.
		if(EL_Singleton<RaidManager>.GetInstance() != null){
			otherPostObj.AddField(TOTAL_ENEMY_DAMAGE, EL_Singleton<RaidManager>.GetInstance().GetMyTotalDamage());
			otherPostObj.AddField(ADDITIONAL_REWARD_REQUEST_NUM, EL_Singleton<RaidManager>.GetInstance().GetAdditionalRewardRequestCount());
		}
		else{
			otherPostObj.AddField(TOTAL_ENEMY_DAMAGE, 0);
			otherPostObj.AddField(ADDITIONAL_REWARD_REQUEST_NUM, 0);
		}

		MissionStatusResultData missionStatusResultData = null;
		missionStatusResultData = new MissionStatusResultData();
		missionStatusResultData.MakeMissionStatusResultData();

		base.preparePostData(_data.questFinished, _data.quizLogDataList, _data.quizResultListStr, _data.quizTimeListStr, _data.helperUserId, _data.treasureResultDataList, otherPostObj, null, missionStatusResultData);
	}

	/// <summary>
	/// Only a defender has its damage total reset; other players keep theirs.
	/// </summary>
	void postDataAction(JSONObject obj){
		if(EL_Singleton<GameManager>.GetInstance().IsDefender() == true){
			EL_Singleton<GameManager>.GetInstance().defenderTotalDamageNum = 0;
		}
	}

	protected override void doAction(JSONObject jsonObject){
		int result = (int)jsonObject.GetField(RESULTDATA).n;

		if(result < 0){
			// A failure still passes an empty level list rather than null, with every other value
			// null.
			NetworkRequestManager.GetInstance().ReceiveRaidResult(result, null, null, null, null, null, null, new ArrayList(), null, null, null);
		}
		else{
			parseAndRecieveResult(jsonObject);
		}
	}

	protected override void parseAndRecieveResult(JSONObject jsonObject){
		// The reply must contain BattleResult with a user status object inside it, since both are
		// read without presence checks.
		JSONObject tmpResultObj = jsonObject.GetField("BattleResult");

		RewardData rewardData = null;
		// A reward object is created whenever its field exists but is filled only when it has exp,
		// so the manager may receive an empty RewardData. Stage and area rewards follow the same
		// rule, keyed on the money field.
		if(tmpResultObj.HasField(REWARDDATA_QUEST)){
			JSONObject rewardDataObj = tmpResultObj.GetField(REWARDDATA_QUEST);
			rewardData = new RewardData();

			if(rewardDataObj.HasField("exp")){
				rewardData.jsonToReward(rewardDataObj);
			}
		}

		RewardData stageRewardData = null;
		if(tmpResultObj.HasField(REWARDDATA_STAGE)){
			stageRewardData			= new RewardData();
			JSONObject rewardDataObj = tmpResultObj.GetField(REWARDDATA_STAGE);
			
			if(rewardDataObj.HasField(POSTDATA_REWARDMONEY)){
				stageRewardData.jsonToReward(rewardDataObj);
			}
			
		}
		
		RewardData areaRewardData = null;
		if(tmpResultObj.HasField(REWARDDATA_AREA)){
			areaRewardData = new RewardData();
			JSONObject rewardDataObj = tmpResultObj.GetField(REWARDDATA_AREA);
			
			if(rewardDataObj.HasField(POSTDATA_REWARDMONEY)){
				areaRewardData.jsonToReward(rewardDataObj);
			}
			
		}

		RewardData treasureRewardData = null;
		// Treasure and ad rewards are parsed whenever their fields exist.
		if(tmpResultObj.HasField(REWARDDATA_TREASURE)){
			treasureRewardData = new RewardData();
			JSONObject tmpRewardObj 	= tmpResultObj.GetField(REWARDDATA_TREASURE);
			treasureRewardData.jsonToReward(tmpRewardObj);
		}
		
		RewardAdData adRewardData = null;
		
		if(tmpResultObj.HasField(REWARDDATA_AD)){
			adRewardData = new RewardAdData();
			adRewardData.parseJson(tmpResultObj.GetField(REWARDDATA_AD));
		}
		
		// userData is never null; it stays unfilled when the user object has no user id.
		UserStatusData userData = new UserStatusData();
		JSONObject tmpUserObj = tmpResultObj.GetField(USERSTATUS_DATA);
		
		if(tmpUserObj.HasField(USERID)){
			userData.json2User(tmpUserObj);
		}
		
		ArrayList levelDataList = new ArrayList();
		
		if(tmpResultObj.HasField(RECIEVEDDATA_LEVELUP)){
			ArrayList levelUpObj = tmpResultObj.GetField(RECIEVEDDATA_LEVELUP).list;
			
			for(int level=0; level<levelUpObj.Count; level++){
				LevelData tmpLevelData = new LevelData();
				tmpLevelData.json2Data((JSONObject)levelUpObj[level]);
				levelDataList.Add(tmpLevelData);
			}
		}

		// Defence reward and ranking data are always created, even when dfresult or cpr is absent.
		// The submission result stays null unless smResult holds at least one entry.
		DefenceBattleRewardData defenceBattleRewardData = new DefenceBattleRewardData();

		if(tmpResultObj.HasField("dfresult")){
			JSONObject defenceBattleResultObj = tmpResultObj.GetField("dfresult");
			defenceBattleRewardData.Json2Data(defenceBattleResultObj);
		}

		RaidSubmissionResultReceiveData raidSubmissionResultReceiveData = null;
		
		DefenceDamageRankingData defenceDamageRankingData = new DefenceDamageRankingData();
		if(tmpResultObj.HasField("cpr")){
			JSONObject defenceDamageRankingObj = tmpResultObj.GetField("cpr");
			defenceDamageRankingData.json2Data(defenceDamageRankingObj);

			if(defenceDamageRankingObj.HasField("cprSm")){
				JSONObject raidSubmissionObj = defenceDamageRankingObj.GetField("cprSm");
				if(raidSubmissionObj.HasField("smResult")){
					JSONObject smResult = raidSubmissionObj.GetField("smResult");
					if(smResult.list != null && smResult.list.Count > 0){
						raidSubmissionResultReceiveData = new RaidSubmissionResultReceiveData();
						raidSubmissionResultReceiveData.json2Data(smResult);
					}
				}
			}
		}
		
		// Only a positive result is delivered; a zero result that reaches here from doAction
		// causes the exception below.
		if(jsonObject.HasField(RESULTDATA) && (int)jsonObject.GetField(RESULTDATA).n > 0 ) {
			NetworkRequestManager.GetInstance().ReceiveRaidResult((int)jsonObject.GetField(RESULTDATA).n, rewardData,
				stageRewardData, areaRewardData, treasureRewardData, adRewardData,
				userData, levelDataList, defenceBattleRewardData, defenceDamageRankingData, 
				raidSubmissionResultReceiveData);
		} else { 
			throw new System.Exception("No result returned!");
		} 
	}
}
