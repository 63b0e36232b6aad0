/*
 * Loads a user's friend-detail profile and passes it in one call to recieveFriendDetail. The
 * profile holds user data, status, quiz and battle records, PvN records by type, follow count and
 * flags, best genre and leader card. On a negative result it sends nulls, zero, false, an empty
 * PvN list and a best genre of -1 instead. User, UserStatus, QuizRecord, BattleRecord, the follow
 * count and the following, follower and message flags are read without presence checks. Greeting,
 * best genre, PvN records and leader card are optional.
 */
using System;
using System.Collections;

public class FriendDetailAction : AbstractNetworkAction
{
	public const string BATTLE_RECORD = "BattleRecord";
	public const string QUIZ_RECORD = "QuizRecord";
	public const string USERDATA = "User";
	public const string USERFOLLOWINGNUM = "userFollowingNum";
	public const string FOLLOWING = "following";
	public const string FOLLOWER = "followering";
	public const string PVN_RECORD = "PvnRecord";					//	プレイヤーVSネットの記録 typeid:6
	public const string MESSAGEPOSSIBLE = "messagePossibility";
	public const string GREETING = "greetingFlag";
	public const string BEST_GENRE_ID = "bestGenreId";
	public const string LEADER_CARD_DETAIL = "leaderCardDetail";

	public FriendDetailAction()
	{
	}
	
	public void request2Server()
	{
		this.url = HOST + "/friend/frienddetails";
		this.openConnection();
	}
	
	protected override void doAction(JSONObject jsonObject)
	{
		//リザルト処理
		int result = (int) jsonObject.GetField(RESULTDATA).n;
		if (result < 0) {
			//これ以下エラー処理フロー
			NetworkRequestManager.GetInstance().recieveFriendDetail(result, null, null, null, null, 0, false, false, new ArrayList(), false, false, -1,null);
			return;
		}
		
		UserData userData = new UserData();
		userData.json2Data(jsonObject.GetField(USERDATA));
		
		UserStatusData userStatus = new UserStatusData();
		userStatus.json2User(jsonObject.GetField("UserStatus"));
		
		ArrayList userQuizRecordDataList = new ArrayList();
		ArrayList jsonList = jsonObject.GetField(QUIZ_RECORD).list;
		for (int i = 0; i < jsonList.Count; i++)
		{
			JSONObject json = (JSONObject) jsonList[i];
			// An entry whose printed JSON contains the text "null" anywhere is skipped, so the
			// list can be shorter than the reply's array.
			if(!json.print().Contains("null")){
				UserQuizRecordData data = new UserQuizRecordData();
				data.json2Data(json);
				userQuizRecordDataList.Add(data);
			}
		}

		UserBattleRecordData userBattleRecordData = new UserBattleRecordData();
		JSONObject battleJson = jsonObject.GetField(BATTLE_RECORD);
		// The same text check applies here: a battle record whose printout contains "null" is
		// passed on as null rather than as an empty object.
		if(!battleJson.print().Contains("null")){
			userBattleRecordData.json2Data(battleJson);
		}else{
			userBattleRecordData = null;
		}


		ArrayList pvnRecordList		= new ArrayList();
		if(jsonObject.HasField(PVN_RECORD))
		{
			ArrayList pvnJsonList = jsonObject.GetField( PVN_RECORD ).list;
			for(int i = 0; i < pvnJsonList.Count; i++)
			{
				// The record type is the array position plus one. For example, a list [3, 0, 7]
				// gives types 1, 2 and 3 with values 3, 0 and 7.
				PvnRecordData data = new PvnRecordData( (i + 1), (int)((JSONObject)pvnJsonList[i]).n );
				pvnRecordList.Add(data);
			}
		}


		int follow = (int)jsonObject.GetField(USERFOLLOWINGNUM).n;
		bool following = jsonObject.GetField(FOLLOWING).b;
		bool follower = jsonObject.GetField(FOLLOWER).b;
		bool messageEnable = jsonObject.GetField(MESSAGEPOSSIBLE).b;
		bool greeting = false;
		if(jsonObject.HasField(GREETING))
		{
			greeting = jsonObject.GetField(GREETING).b;
		}

		// Stays -1 when bestGenreId is absent. When the field is present, GetInt with a default of
		// 0 supplies the value.
		int bestGenreId = -1;
		if(jsonObject.HasField(BEST_GENRE_ID))
		{
			bestGenreId = jsonObject.GetInt(BEST_GENRE_ID, 0);
		}

		// リーダーカード詳細
		UserDeckData leaderCardDetail = null;
		// leaderCardDetail stays null when the field is missing.
		if(jsonObject.HasField(LEADER_CARD_DETAIL))
		{
			leaderCardDetail = new UserDeckData();
			leaderCardDetail.json2UserDeck(jsonObject.GetField(LEADER_CARD_DETAIL));
		}
		
		NetworkRequestManager.GetInstance().recieveFriendDetail(result, userData, userStatus, userQuizRecordDataList, userBattleRecordData, follow, following, follower, pvnRecordList, messageEnable, greeting, bestGenreId, leaderCardDetail);
	}
}
