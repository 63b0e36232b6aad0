using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// 再接続したメンバーに送る（ホストに保存する）バトルの状態
public class RaidReconnectSyncData : ReceiveDataBase
{
	#region Variable
	private const string RAID_SYNC_TIME = "ca";
	private const string RAID_SYNC_QUIZ_DATA = "cb";
	private const string RAID_SYNC_CUR_QUIZ = "cc";
	private const string RAID_SYNC_MEMBER_DATA = "g";
	private const string RAID_SYNC_ENEMY_DATA = "ch";
	private const string RAID_SYNC_QUIZ_GET_NUM = "ci";
	private const string RAID_SYNC_TOTAL_QUIZ_NUM = "cj";
	private const string RAID_SYNC_CUR_TURN_NO = "ck";
	private const string RAID_SYNC_PERCENT_ATTACK = "cl";
	private const string RAID_SYNC_SAVE_TURN = "cm";
	private const string RAID_SYNC_RANDOM_SEED = "cn";
	private const string RAID_SYNC_FIELD_BUFF_DATA = "co";	// フィールド効果データ.
	private const string RAID_SYNC_POWUP_HP = "cp";
	private const string RAID_SYNC_POWUP_ATK = "cq";
	private const string RAID_SYNC_BATTLE_MAP_INDEX = "cr";
	private const string RAID_SYNC_BATTLE_SPEED_MODE = "cs";
	private const string RAID_SYNC_USED_SPOT_ANSWER = "ct";	// スポットロケーションクイズの使用済み回答

	public long m_targetLoginTime = 0;

	public List<RaidSyncQuizData> m_quizList = new List<RaidSyncQuizData>();
	public int m_addQuizNum = 0;
	public int m_totalQuizNum = 0;

	public int[] m_curQuizID = new int[4];
	public List<RaidSyncMemberData> m_memberList = new List<RaidSyncMemberData>();

	public List<RaidSyncEnemyData> m_enemyDataList = new List<RaidSyncEnemyData>();

	public int m_curTurnNo = 0;

	public int m_percentAtkVal = 0;
	public int m_saveTurn = 0;
	public int m_randomSeed = 0;

	public int m_powupHpVal = 0;
	public int m_powupAtkVal = 0;

	public int m_BattleMapIndex = 0;
	public int m_battleSpeedMode = 0;

	public Dictionary<int, List<int>> m_usedOverrideSpotPictureQuizAnswerIndexList = new Dictionary<int, List<int>>();

	public RaidSyncFieldBuffData m_syncFieldBuffData = new RaidSyncFieldBuffData();
	#endregion

	#region Function
	public void Serialize(JSONObject obj, bool isHostSave = false)
	{
		obj.AddField(RAID_SYNC_TIME, m_targetLoginTime.ToString());
		obj.AddField(RAID_SYNC_RANDOM_SEED, m_randomSeed);

		obj.AddField(RAID_SYNC_FIELD_BUFF_DATA, m_syncFieldBuffData.Serialize());

		JSONObject quizArray = new JSONObject(JSONObject.Type.ARRAY);
		foreach(RaidSyncQuizData quiz in m_quizList)
		{
			quizArray.Add(new Coop2PSyncQuizModel(quiz).Serialize(isHostSave));
		}
		obj.AddField(RAID_SYNC_QUIZ_DATA, quizArray);

		JSONObject curQuizArray = new JSONObject(JSONObject.Type.ARRAY);
		foreach(int id in m_curQuizID)
		{
			curQuizArray.Add(id);
		}
		obj.AddField(RAID_SYNC_CUR_QUIZ, curQuizArray);

		JSONObject memberArray = new JSONObject(JSONObject.Type.ARRAY);
		foreach(RaidSyncMemberData info in m_memberList)
		{
			memberArray.Add(info.Serialize(isHostSave));
		}
		obj.AddField(RAID_SYNC_MEMBER_DATA, memberArray);

		JSONObject enemyArray = new JSONObject(JSONObject.Type.ARRAY);
		foreach(RaidSyncEnemyData enemy in m_enemyDataList)
		{
			enemyArray.Add(enemy.Serialize());
		}
		obj.AddField(RAID_SYNC_ENEMY_DATA, enemyArray);

		obj.AddField(RAID_SYNC_QUIZ_GET_NUM, m_addQuizNum);
		obj.AddField(RAID_SYNC_TOTAL_QUIZ_NUM, m_totalQuizNum);
		obj.AddField(RAID_SYNC_CUR_TURN_NO, m_curTurnNo);
		obj.AddField(RAID_SYNC_PERCENT_ATTACK, m_percentAtkVal);
		obj.AddField(RAID_SYNC_SAVE_TURN, m_saveTurn);
		obj.AddField(RAID_SYNC_POWUP_HP, m_powupHpVal);
		obj.AddField(RAID_SYNC_POWUP_ATK, m_powupAtkVal);
		obj.AddField(RAID_SYNC_BATTLE_MAP_INDEX, m_BattleMapIndex);
		obj.AddField(RAID_SYNC_BATTLE_SPEED_MODE, m_battleSpeedMode);

		if(m_usedOverrideSpotPictureQuizAnswerIndexList != null && m_usedOverrideSpotPictureQuizAnswerIndexList.Count > 0)
		{
			JSONObject usedObj = new JSONObject(JSONObject.Type.OBJECT);
			foreach(KeyValuePair<int, List<int>> pair in m_usedOverrideSpotPictureQuizAnswerIndexList)
			{
				JSONObject indexArray = new JSONObject(JSONObject.Type.ARRAY);
				foreach(int index in pair.Value)
				{
					indexArray.Add(index);
				}
				usedObj.AddField(pair.Key.ToString(), indexArray);
			}
			obj.AddField(RAID_SYNC_USED_SPOT_ANSWER, usedObj);
		}
	}

	public override void Deserialize(JSONObject jsonObj)
	{
		Deserialize(jsonObj, false);
	}

	public void Deserialize(JSONObject jsonObj, bool isHostConnect)
	{
		m_targetLoginTime = jsonObj.GetLong(RAID_SYNC_TIME, 0);
		m_randomSeed = jsonObj.GetInt(RAID_SYNC_RANDOM_SEED, 0);
		if(jsonObj.HasField(RAID_SYNC_FIELD_BUFF_DATA))
		{
			m_syncFieldBuffData.Deserialize(jsonObj.GetField(RAID_SYNC_FIELD_BUFF_DATA));
		}

		m_quizList.Clear();
		JSONObject quizArray = jsonObj.GetField(RAID_SYNC_QUIZ_DATA);
		if(quizArray != null && quizArray.list != null)
		{
			foreach(JSONObject item in quizArray.list)
			{
				m_quizList.Add(RaidSyncQuizData.Create(Coop2PSyncQuizModel.Deserialize(item).data));
			}
		}

		JSONObject curQuizArray = jsonObj.GetField(RAID_SYNC_CUR_QUIZ);
		if(curQuizArray != null && curQuizArray.list != null)
		{
			for(int i = 0; i < curQuizArray.list.Count && i < m_curQuizID.Length; ++i)
			{
				m_curQuizID[i] = (int)((JSONObject)curQuizArray.list[i]).n;
			}
		}

		m_memberList.Clear();
		JSONObject memberArray = jsonObj.GetField(RAID_SYNC_MEMBER_DATA);
		if(memberArray != null && memberArray.list != null)
		{
			foreach(JSONObject item in memberArray.list)
			{
				RaidSyncMemberData info = new RaidSyncMemberData();
				info.Deserialize(item, isHostConnect);
				m_memberList.Add(info);
			}
		}

		m_enemyDataList.Clear();
		JSONObject enemyArray = jsonObj.GetField(RAID_SYNC_ENEMY_DATA);
		if(enemyArray != null && enemyArray.list != null)
		{
			foreach(JSONObject item in enemyArray.list)
			{
				RaidSyncEnemyData enemy = new RaidSyncEnemyData();
				enemy.Deserialize(item);
				m_enemyDataList.Add(enemy);
			}
		}

		m_addQuizNum = jsonObj.GetInt(RAID_SYNC_QUIZ_GET_NUM, 0);
		m_totalQuizNum = jsonObj.GetInt(RAID_SYNC_TOTAL_QUIZ_NUM, 0);
		m_curTurnNo = jsonObj.GetInt(RAID_SYNC_CUR_TURN_NO, 0);
		m_percentAtkVal = jsonObj.GetInt(RAID_SYNC_PERCENT_ATTACK, 0);
		m_saveTurn = jsonObj.GetInt(RAID_SYNC_SAVE_TURN, 0);
		m_powupHpVal = jsonObj.GetInt(RAID_SYNC_POWUP_HP, 0);
		m_powupAtkVal = jsonObj.GetInt(RAID_SYNC_POWUP_ATK, 0);
		m_BattleMapIndex = jsonObj.GetInt(RAID_SYNC_BATTLE_MAP_INDEX, 0);
		m_battleSpeedMode = jsonObj.GetInt(RAID_SYNC_BATTLE_SPEED_MODE, 0);

		m_usedOverrideSpotPictureQuizAnswerIndexList.Clear();
		JSONObject usedObj = jsonObj.GetField(RAID_SYNC_USED_SPOT_ANSWER);
		if(usedObj != null && usedObj.keys != null)
		{
			for(int i = 0; i < usedObj.keys.Count; ++i)
			{
				List<int> indexList = new List<int>();
				foreach(JSONObject index in ((JSONObject)usedObj.list[i]).list)
				{
					indexList.Add((int)index.n);
				}
				m_usedOverrideSpotPictureQuizAnswerIndexList[int.Parse((string)usedObj.keys[i])] = indexList;
			}
		}
	}
	#endregion // Function

	#region class

	//--------------------
	// 協力プレイと同じ形式のフィールド効果データ
	public class RaidSyncFieldBuffData : Coop2PReconnectSyncData.Coop2PSyncFieldBuffData
	{
	}

	//--------------------
	public class RaidSyncQuizData : Coop2PSyncQuizData
	{
		public QuizData.CoopOverrideQuizInfo coopOverrideQuizInfo;

		public static RaidSyncQuizData Create(Coop2PSyncQuizData src)
		{
			RaidSyncQuizData data = new RaidSyncQuizData();
			data.quizID = src.quizID;
			data.quizText = src.quizText;
			data.genreId = src.genreId;
			data.genre = src.genre;
			data.subGenreId = src.subGenreId;
			data.subGenre = src.subGenre;
			data.difficult = src.difficult;
			data.answer = src.answer;
			data.type = src.type;
			data.answerRatio = src.answerRatio;
			data.attr = src.attr;
			data.correctNo = src.correctNo;
			data.state = src.state;
			data.limitASTime = src.limitASTime;
			data.spPanelTypes = src.spPanelTypes;
			data.spRatioTypeDic = src.spRatioTypeDic;
			data.spRatioValueDic = src.spRatioValueDic;
			data.isBoost = src.isBoost;
			data.boostedColor = src.boostedColor;
			return data;
		}

		public new void Setup(QuizData qData)
		{
			base.Setup(qData);
			coopOverrideQuizInfo = qData.coopOverrideQuizInfo;
		}
	}

	//--------------------
	public class RaidSyncMemberData : Coop2PReconnectSyncData.Coop2PSyncMemberData
	{
		private const string IS_DIED = "died";
		private const string RESURRECTION_COUNT = "rcount";

		public bool isDied = false;				// 戦闘不能
		public int resurrectionCount = 0;		// 特殊蘇生回数

		public new JSONObject Serialize(bool isHostSave)
		{
			JSONObject json = base.Serialize(isHostSave);
			json.AddField(IS_DIED, isDied);
			json.AddField(RESURRECTION_COUNT, resurrectionCount);
			return json;
		}

		public new void Deserialize(JSONObject obj, bool isHostLoad)
		{
			base.Deserialize(obj, isHostLoad);
			isDied = obj.GetBool(IS_DIED, false);
			resurrectionCount = obj.GetInt(RESURRECTION_COUNT, 0);
		}
	}

	//--------------------
	public class RaidSyncEnemyData : Coop2PReconnectSyncData.Coop2PSyncEnemyData
	{
		private const string STUN_MAGNIFICATION = "v";
		private const string INIT_ATTR = "w";
		private const string IS_DEAD = "x";
		private const string IS_REPOP = "y";
		private const string REPOPED_ID = "z";
		private const string PARTS_DATA_LIST = "aa";
		private const string ANSWER_DAMAGE_LOCATOR = "ab";
		private const string QUIZ_CHANGE_CHARA_INDEX = "ac";
		private const string QUIZ_MULTI_ANSWER_INDEX = "ad";

		public int stunMagnification = 0;
		public bool isDead = false;
		public bool isRepop = false;
		public int repopedID = -1;
		public JSONObject partsDataList;
		public Dictionary<int, string> answerDamageLocatorSpecificQuiz;
		public int quizChangeCharaIndex = 0;
		public int quizMultiAnswerIndex = 0;

		public new JSONObject Serialize()
		{
			JSONObject json = base.Serialize();
			json.AddField(STUN_MAGNIFICATION, stunMagnification);
			json.AddField(INIT_ATTR, initAttr);
			json.AddField(IS_DEAD, isDead);
			json.AddField(IS_REPOP, isRepop);
			json.AddField(REPOPED_ID, repopedID);
			if(partsDataList != null)
			{
				json.AddField(PARTS_DATA_LIST, partsDataList);
			}
			if(answerDamageLocatorSpecificQuiz != null && answerDamageLocatorSpecificQuiz.Count > 0)
			{
				JSONObject locatorObj = new JSONObject(JSONObject.Type.OBJECT);
				foreach(KeyValuePair<int, string> pair in answerDamageLocatorSpecificQuiz)
				{
					locatorObj.AddField(pair.Key.ToString(), WWW.EscapeURL(pair.Value));
				}
				json.AddField(ANSWER_DAMAGE_LOCATOR, locatorObj);
			}
			json.AddField(QUIZ_CHANGE_CHARA_INDEX, quizChangeCharaIndex);
			json.AddField(QUIZ_MULTI_ANSWER_INDEX, quizMultiAnswerIndex);
			return json;
		}

		public new void Deserialize(JSONObject obj)
		{
			base.Deserialize(obj);
			stunMagnification = obj.GetInt(STUN_MAGNIFICATION, 0);
			initAttr = obj.GetInt(INIT_ATTR, attr);
			isDead = obj.GetBool(IS_DEAD, false);
			isRepop = obj.GetBool(IS_REPOP, false);
			repopedID = obj.GetInt(REPOPED_ID, -1);
			partsDataList = obj.GetField(PARTS_DATA_LIST);
			answerDamageLocatorSpecificQuiz = null;
			JSONObject locatorObj = obj.GetField(ANSWER_DAMAGE_LOCATOR);
			if(locatorObj != null && locatorObj.keys != null)
			{
				answerDamageLocatorSpecificQuiz = new Dictionary<int, string>();
				for(int i = 0; i < locatorObj.keys.Count; ++i)
				{
					answerDamageLocatorSpecificQuiz[int.Parse((string)locatorObj.keys[i])] = WWW.UnEscapeURL(((JSONObject)locatorObj.list[i]).str);
				}
			}
			quizChangeCharaIndex = obj.GetInt(QUIZ_CHANGE_CHARA_INDEX, 0);
			quizMultiAnswerIndex = obj.GetInt(QUIZ_MULTI_ANSWER_INDEX, 0);
		}
	}

	//--------------------
	// 部位のHPとバフ
	public class RaidSyncEnemyPartsData
	{
		private const string HP = "a";
		private const string BUFF_LIST = "b";

		public int hp = 0;
		public JSONObject buffList;

		public JSONObject Serialize()
		{
			JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
			json.AddField(HP, hp);
			if(buffList != null)
			{
				json.AddField(BUFF_LIST, buffList);
			}
			return json;
		}

		public void Deserialize(JSONObject obj)
		{
			hp = obj.GetInt(HP, 0);
			buffList = obj.GetField(BUFF_LIST);
		}
	}

	#endregion
}
