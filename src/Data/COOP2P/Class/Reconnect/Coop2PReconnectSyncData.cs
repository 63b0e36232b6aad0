/*
 * Packs a two-player co-op battle snapshot into JSON and restores it on reconnect: login time,
 * random seed, field buffs, quizzes, four current quiz IDs, per-member stats, enemy states and
 * turn counters. Serialize writes each part into a JSONObject that the caller supplies. With
 * isHostSave set, the quiz and member lists go through static Serialize2 helpers, and the member
 * helper packs each stat for all members into one comma-joined string instead of one object per
 * member. Deserialize reads the same keys back, using defaults for most missing ones, and passes
 * isHostConnect on to each member. Quiz and member entries are appended to what the lists already
 * hold, while the enemy list is cleared first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Coop2PReconnectSyncData : Coop2PSocketDataBase
{

	#region Variable
	/// <summary>
	/// Short keys for the top-level snapshot object. Serialize and Deserialize share these
	/// constants, so editing one changes the format in both directions, and each key must stay
	/// distinct within that object.
	/// </summary>
	private const string COOP2P_SYNC_TIME = "ca";
	private const string COOP2P_SYNC_QUIZ_DATA = "cb";
	private const string COOP2P_SYNC_CUR_QUIZ_0 = "cc";
	private const string COOP2P_SYNC_CUR_QUIZ_1 = "cd";
	private const string COOP2P_SYNC_CUR_QUIZ_2 = "ce";
	private const string COOP2P_SYNC_CUR_QUIZ_3 = "cf";
	private const string COOP2P_SYNC_MEMBER_DATA = "g";
	private const string COOP2P_SYNC_ENEMY_DATA = "ch";
	private const string COOP2P_SYNC_QUIZ_GET_NUM = "ci";
	private const string COOP2P_SYNC_TOTAL_QUIZ_NUM = "cj";
	private const string COOP2P_SYNC_CUR_TURN_NO = "ck";
	private const string COOP2P_SYNC_PERCENT_ATTACK = "cl";
	private const string COOP2P_SYNC_SAVE_TURN = "cm";
	private const string COOP2P_SYNC_RANDOM_SEED = "cn";

	private const string COOP2P_SYNC_FIELD_BUFF_DATA = "co";	// フィールド効果データ.

	/// <summary>
	/// Sent as a decimal string rather than a number and read back with long.Parse. A snapshot
	/// without this key therefore makes Deserialize throw a FormatException, since this is the
	/// first value it reads.
	/// </summary>
	public long m_targetLoginTime = 0;

	/// <summary>
	/// Deserialize only appends to this list, so use a fresh instance or clear the list first, or
	/// earlier entries stay mixed in.
	/// </summary>
	public List<Coop2PSyncQuizData> m_quizList = new List<Coop2PSyncQuizData>();
	public int m_addQuizNum = 0;
	public int m_totalQuizNum = 0;

	/// <summary>
	/// Always four slots, each with its own key. Serialize indexes 0 to 3 directly, so a shorter
	/// array here throws IndexOutOfRangeException.
	/// </summary>
	public int[] m_curQuizID = new int[4];
	/// <summary>
	/// Like the quiz list, Deserialize appends to this list rather than replacing it.
	/// </summary>
	public List<Coop2PSyncMemberData> m_memberList = new List<Coop2PSyncMemberData>();

	/// <summary>
	/// Unlike the quiz and member lists, Deserialize clears this list whenever the snapshot has the
	/// enemy key, so its contents are replaced.
	/// </summary>
	public List<Coop2PSyncEnemyData> m_enemyDataList = new List<Coop2PSyncEnemyData>();

	public int m_curTurnNo = 0;

	public int m_percentAtkVal = 0;
	public int m_saveTurn = 0;
	public int m_randomSeed = 0;

	public int m_powupHpVal = 0;
	public int m_powupAtkVal = 0;

	/// <summary>
	/// Always serialized. Deserialize updates it in place only when its key is in the snapshot, so
	/// it is never replaced by a new instance.
	/// </summary>
	public Coop2PSyncFieldBuffData m_syncFieldBuffData = new Coop2PSyncFieldBuffData();


	#endregion

	#region Function
	/// <summary>
	/// Adds the snapshot to obj in a fixed order. isHostSave chooses between per-element objects
	/// and the packed Serialize2 forms for quizzes and members. Enemies are always written as one
	/// object per enemy.
	/// </summary>
	public void Serialize(JSONObject obj, bool isHostSave = false)
	{
		obj.AddField(COOP2P_SYNC_TIME, m_targetLoginTime.ToString());
		obj.AddField(COOP2P_SYNC_RANDOM_SEED, m_randomSeed);

		obj.AddField(COOP2P_SYNC_FIELD_BUFF_DATA, m_syncFieldBuffData.Serialize());

		// One model instance is reused for every quiz, and its data is swapped before each
		// Serialize call, so only one model is created here.
		Coop2PSyncQuizModel quizModel = new Coop2PSyncQuizModel();

		JSONObject QuizArray = new JSONObject(JSONObject.Type.OBJECT);
		// Host save hands the whole list to the static Serialize2 and replaces the empty object
		// created above with its result.
		if(isHostSave == true)
		{
			QuizArray = Coop2PSyncQuizModel.Serialize2(m_quizList);
		}
		else
		{
			// In the non-host path, a null list leaves the quiz entry as the empty object created
			// above.
			if(m_quizList != null)
			{
				for(int i = 0; i < m_quizList.Count; ++i)
				{
					quizModel.data = m_quizList[i];
					QuizArray.Add(quizModel.Serialize(isHostSave));
				}
			}
		}
		obj.AddField(COOP2P_SYNC_QUIZ_DATA, QuizArray);

		// Each slot gets its own key rather than an array, and a missing key reads back as 0.
		obj.AddField(COOP2P_SYNC_CUR_QUIZ_0, m_curQuizID[0]);
		obj.AddField(COOP2P_SYNC_CUR_QUIZ_1, m_curQuizID[1]);
		obj.AddField(COOP2P_SYNC_CUR_QUIZ_2, m_curQuizID[2]);
		obj.AddField(COOP2P_SYNC_CUR_QUIZ_3, m_curQuizID[3]);

		{
			JSONObject memberArrayObj = new JSONObject(JSONObject.Type.OBJECT);
			// Host save packs all members into one object through Serialize2. Otherwise each
			// member becomes its own object that includes identity fields such as name and IDs.
			if(isHostSave == true)
			{
				memberArrayObj = Coop2PSyncMemberData.Serialize2(m_memberList);
			}
			else
			{
				foreach(Coop2PSyncMemberData info in m_memberList)
				{
					memberArrayObj.Add(info.Serialize(isHostSave));
				}
			}
			obj.AddField(COOP2P_SYNC_MEMBER_DATA, memberArrayObj);
		}

		{
			// Enemies ignore isHostSave and are always written as one object per enemy.
			JSONObject ArrayObj = new JSONObject(JSONObject.Type.OBJECT);

			foreach(Coop2PSyncEnemyData model in m_enemyDataList)
			{
				ArrayObj.Add(model.Serialize());
			}

			obj.AddField(COOP2P_SYNC_ENEMY_DATA, ArrayObj);
		}

		obj.AddField(COOP2P_SYNC_QUIZ_GET_NUM, m_addQuizNum);
		obj.AddField(COOP2P_SYNC_TOTAL_QUIZ_NUM, m_totalQuizNum);

		obj.AddField(COOP2P_SYNC_CUR_TURN_NO, m_curTurnNo);

		obj.AddField(COOP2P_SYNC_PERCENT_ATTACK, m_percentAtkVal);
		obj.AddField(COOP2P_SYNC_SAVE_TURN, m_saveTurn);
	}

	/// <summary>
	/// Base-class entry point. It always takes the non-host path, so members are read with their
	/// stored logout flag and a boolean game-over field.
	/// </summary>
	public override void Deserialize(JSONObject jsonObj)
	{
		Deserialize(jsonObj, false);
	}
	/// <summary>
	/// Restores the snapshot from jsonObj. Most scalars fall back to 0 when missing, but the login
	/// time has no usable fallback. Sub-objects and lists are touched only when their keys exist,
	/// so absent parts keep whatever this instance already held.
	/// </summary>
	public void Deserialize(JSONObject jsonObj, bool isHostConnect)
	{
		// GetString falls back to an empty string, and long.Parse of an empty string throws
		// FormatException, so a missing time stops the whole restore.
		m_targetLoginTime = long.Parse(jsonObj.GetString(COOP2P_SYNC_TIME, string.Empty));
		m_randomSeed = jsonObj.GetInt(COOP2P_SYNC_RANDOM_SEED, 0);
		// Without this key, the field buff data keeps its current contents instead of being reset.
		if(jsonObj.HasField(COOP2P_SYNC_FIELD_BUFF_DATA) == true)
		{
			JSONObject wk_obj = jsonObj.GetField(COOP2P_SYNC_FIELD_BUFF_DATA);
			m_syncFieldBuffData.Deserialize(wk_obj);
		}


		// Each quiz is decoded through Coop2PSyncQuizModel.Deserialize and only its data is kept.
		// Entries are appended and never replace the list.
		if(jsonObj.HasField(COOP2P_SYNC_QUIZ_DATA) == true)
		{
			ArrayList quizList = jsonObj.GetField(COOP2P_SYNC_QUIZ_DATA).list;

			foreach(JSONObject item in quizList)
			{
				Coop2PSyncQuizModel model = Coop2PSyncQuizModel.Deserialize(item);
				m_quizList.Add(model.data);
			}
		}

		// A missing slot key reads as 0.
		m_curQuizID[0] = jsonObj.GetInt(COOP2P_SYNC_CUR_QUIZ_0, 0);
		m_curQuizID[1] = jsonObj.GetInt(COOP2P_SYNC_CUR_QUIZ_1, 0);
		m_curQuizID[2] = jsonObj.GetInt(COOP2P_SYNC_CUR_QUIZ_2, 0);
		m_curQuizID[3] = jsonObj.GetInt(COOP2P_SYNC_CUR_QUIZ_3, 0);

		// Each list element is decoded as one member object, with isHostConnect deciding how
		// logout and game-over are read. New members are appended.
		if(jsonObj.HasField(COOP2P_SYNC_MEMBER_DATA) == true)
		{
			ArrayList memberArray = jsonObj.GetField(COOP2P_SYNC_MEMBER_DATA).list;

			foreach(JSONObject obj in memberArray)
			{
				Coop2PSyncMemberData info = new Coop2PSyncMemberData();
				info.Deserialize(obj, isHostConnect);
				m_memberList.Add(info);
			}
		}

		// Clearing first makes the enemy list mirror the snapshot. When the key is absent, the old
		// enemies remain.
		if(jsonObj.HasField(COOP2P_SYNC_ENEMY_DATA) == true)
		{
			m_enemyDataList.Clear();

			ArrayList ArrayObj = jsonObj.GetField(COOP2P_SYNC_ENEMY_DATA).list;

			foreach(JSONObject obj in ArrayObj)
			{
				Coop2PSyncEnemyData model = new Coop2PSyncEnemyData();
				model.Deserialize(obj);
				m_enemyDataList.Add(model);
			}
		}

		// These counters fall back to 0 when their keys are absent.
		m_addQuizNum = jsonObj.GetInt(COOP2P_SYNC_QUIZ_GET_NUM, 0);
		m_totalQuizNum = jsonObj.GetInt(COOP2P_SYNC_TOTAL_QUIZ_NUM, 0);

		m_curTurnNo = jsonObj.GetInt(COOP2P_SYNC_CUR_TURN_NO, 0);

		m_percentAtkVal = jsonObj.GetInt(COOP2P_SYNC_PERCENT_ATTACK, 0);
		m_saveTurn = jsonObj.GetInt(COOP2P_SYNC_SAVE_TURN, 0);
	}

	/// <summary>
	/// Runs s through AbstractData.convertJSONUnicode2UTF8 and then Utils.ReplaceReturnCodeToLocal,
	/// in that order, and returns the result of the second call.
	/// </summary>
	public static string StrConvHost(string s)
	{
		string wk_str = "";

		wk_str = AbstractData.convertJSONUnicode2UTF8(s);
		wk_str = Utils.ReplaceReturnCodeToLocal(wk_str);
		return wk_str;
	}

	#endregion // Function

	#region class

	//--------------------
	public class Coop2PSyncFieldBuffData
	{
		// フィールド効果データ.
		public const string FIELD_BUFF_LIST = "a";
		/// <summary>
		/// Deserialize always replaces this list, so a snapshot without the list key restores to an
		/// empty list.
		/// </summary>
		public List<FieldBuff> fieldBuffList = new List<FieldBuff>();

		public const string ATTACK_RANDOM_SEED = "b";//	攻撃ランダム種.
		public int attackRandomSeed = 0;

		/// <summary>
		/// Builds a fresh object. An empty or null list leaves out the list key entirely, while the
		/// attack seed is always written. For example, no buffs and seed 5 produce an object
		/// holding only the seed key with 5.
		/// </summary>
		public JSONObject Serialize()
		{
			JSONObject wk_obj = new JSONObject(JSONObject.Type.OBJECT);

			// フィールド効果データ.
			if(fieldBuffList != null && fieldBuffList.Count > 0)
			{
				JSONObject wk_array = new JSONObject(JSONObject.Type.ARRAY);
				foreach(FieldBuff wk_elem in fieldBuffList)
				{
					wk_array.Add(wk_elem.Serialize());
				}
				wk_obj.AddField(FIELD_BUFF_LIST, wk_array);
			}
			wk_obj.AddField(ATTACK_RANDOM_SEED, attackRandomSeed);	//FieldBuffの追加要素だが中で処理するのが面倒なので追加しておく
			return wk_obj;
		}

		/// <summary>
		/// A null input returns with both fields untouched. Otherwise the list is rebuilt from
		/// scratch, null elements are skipped, and a missing seed key becomes 0.
		/// </summary>
		public void Deserialize(JSONObject obj)
		{
			if(obj == null)
			{
				return;
			}
			// フィールド効果データ.
			fieldBuffList = new List<FieldBuff>();
			if(obj.HasField(FIELD_BUFF_LIST) == true)
			{
				ArrayList wk_array = obj.GetField(FIELD_BUFF_LIST).list;
				if(wk_array != null)
				{
					foreach(JSONObject wk_obj in wk_array)
					{
						if(wk_obj != null)
						{
							FieldBuff wk_elem = new FieldBuff();
							wk_elem.Deserialize(wk_obj);
							fieldBuffList.Add(wk_elem);
						}
					}
				}
			}

			attackRandomSeed = obj.GetInt(ATTACK_RANDOM_SEED, 0);	//FieldBuffの追加要素だが中で処理するのが面倒なので追加しておく
		}
	}

	//--------------------
	public class Coop2PSyncMemberData
	{
		/// <summary>
		/// Keys for the per-member object form. Serialize writes them, and Deserialize reads them
		/// with isHostLoad choosing how logout and game-over are handled.
		/// </summary>
		private const string USER_ID = "a";
		private const string MEMBER_ID = "b"; // long.
		private const string LOGIN_TIME = "c"; // long
		private const string LEADER_IMAGE = "d";
		private const string LEADER_ATTR = "e";
		private const string LEADER_SUBATTR = "bd";
		private const string PL_NO = "f";
		private const string PL_NAME = "g";
		private const string PL_LEVEL = "h";
		private const string TOTAL_DAMAGE = "i";
		private const string TOTAL_CORRECT = "j";
		private const string TOTAL_ANSWER = "k";
		private const string TOTAL_FAST_PT = "l";
		private const string TURN_NO = "m";
		private const string IS_LOGOUT = "n";
		private const string TOTAL_SINGLE_CORRECT = "o";
		private const string TOTAL_ANSWER_TIME = "p";
		private const string TOTAL_HEAL_NUM = "q";
		private const string TOTAL_SUPPORT_PT = "r";
		private const string TOTAL_ASSIST_PT = "s";

		//--------------------
		// 復帰時のホスト回線に対する保存情報は配列型に変更

		public const string SEND_LOGIN_TIME			= "g1";
		/// <summary>
		/// Keys for the packed host form built by Serialize2. Each value is one comma-joined string
		/// covering every member in list order.
		/// </summary>
		public const string SEND_TOTAL_DAMAGE		= "g2";
		public const string SEND_TOTAL_CORRECT		= "g3";
		public const string SEND_TOTAL_ANSWER		= "g4";
		public const string SEND_TOTAL_FAST_PT		= "g5";
		public const string SEND_TURN_NO			= "g6";
		public const string SEND_TOTAL_SINGLE_CORRECT	= "g7";
		public const string SEND_TOTAL_ANSWER_TIME	= "g8";
		public const string SEND_TOTAL_HEAL_NUM		= "g9";
		public const string SEND_TOTAL_SUPPORT_PT	= "g10";
		public const string SEND_TOTAL_ASSIST_PT	= "g11";

		public const string SEND_SM_IS_GAMEOVER				= "g12";
		public const string SEND_SM_NUM_DEAD_CNT			= "g13";
		public const string SEND_SM_NUM_ALIVE_CHAR			= "g14";
		public const string SEND_SM_NUM_USED_SPSKILL		= "g15";
		public const string SEND_SM_TOTAL_DAMAGE_PER_TURN	= "g16";
		public const string SEND_SM_NUM_ENEMY_CHANGE_STATE	= "g17";
		public const string SEND_SM_TOTAL_CORRECT_ALL		= "g18";
		public const string SEND_SM_TOTAL_EXCELLENT			= "g19";
		public const string SEND_SM_TOTAL_NON_HPMAX			= "g20";
		//--------------------

		// SMの情報を追加
		public const string SM_IS_GAMEOVER				= "sgm";
		/// <summary>
		/// Keys for the SM counters in the object form. Serialize writes all nine in both modes.
		/// </summary>
		public const string SM_NUM_DEAD_CNT				= "snd";
		public const string SM_NUM_ALIVE_CHAR			= "sna";
		public const string SM_NUM_USED_SPSKILL			= "snu";
		public const string SM_TOTAL_DAMAGE_PER_TURN	= "std";
		public const string SM_NUM_ENEMY_CHANGE_STATE	= "sne";
		public const string SM_TOTAL_CORRECT_ALL		= "stc";
		public const string SM_TOTAL_EXCELLENT			= "en";
		public const string SM_TOTAL_NON_HPMAX			= "nhm";

		public int userID = 0;
		public long memberID = 0;
		/// <summary>
		/// Written as a string in both modes and read with long.Parse, so an object lacking it
		/// makes Deserialize throw.
		/// </summary>
		public long loginTime = 0;
		public string leaderImageName;

		public int leaderAttr = 0;
		/// <summary>
		/// Deserialize stores -1 when the sub-attribute key is absent, but falls back to 0 when the
		/// key is present, so absence and a stored 0 stay distinguishable.
		/// </summary>
		public int leaderSubAttr = -1;
		public int playerNo = 0;
		public string playerName;
		public int level = 0;
		public int totalDamage = 0;
		public int totalCorrect = 0;
		public int totalAnswer = 0;
		public int totalFastPt = 0;
		public int turnNo = 0;
		/// <summary>
		/// On host load this is forced to true whatever value was stored.
		/// </summary>
		public bool isLogout = false;
		public int totalSingleCorrect = 0;	// 単独150%の正解到達回数
		public int totalAnswerTime	  = 0;
		public int totalHeal = 0;	// 拡散回復実行回数
		public int supportPoint = 0; // サポートポイント数.
		public int assistPoint = 0;  // アシストポイント数.

		// SM用(1538異常終了対応コード追加)
		public bool isGameOver	= false;
		public int	numDeadCnt	= 0;
		public int	numAliveChar	= 0;
		public int	numUsedSpSkill	= 0;
		public int	totalDamagePerTurn	= 0;
		public int	numEnemyChangeState = 0;
		public int	totalCorrectAll		= 0;
		public int	totalExcellentCount = 0;
		public int	totalNonHpMaxNum	= 0;

		/// <summary>
		/// Host save writes only the login time among the identity fields, leaving out user ID,
		/// member ID, leader data, player number, name and level. Answer, damage, point and SM
		/// counters are written in both modes.
		/// </summary>
		public JSONObject Serialize(bool isHostSave)
		{
			JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
			if(isHostSave == true)
			{
				json.AddField(LOGIN_TIME, loginTime.ToString());
			}
			else
			{
				json.AddField(USER_ID, userID);
				// Written as a decimal string and parsed back with long.Parse, so an object
				// lacking it makes Deserialize throw FormatException.
				json.AddField(MEMBER_ID, memberID.ToString());
				json.AddField(LOGIN_TIME, loginTime.ToString());
				json.AddField(LEADER_IMAGE, leaderImageName);
				json.AddField(LEADER_ATTR, leaderAttr);
				json.AddField(LEADER_SUBATTR, leaderSubAttr);
				json.AddField(PL_NO, playerNo);
				// The name is URL-escaped here and unescaped by Deserialize in both modes, so the
				// stored string holds only URL-safe characters.
				json.AddField(PL_NAME, WWW.EscapeURL(playerName));
				json.AddField(PL_LEVEL, level);
			}
			json.AddField(TOTAL_CORRECT, totalCorrect);
			json.AddField(TOTAL_ANSWER, totalAnswer);
			json.AddField(TURN_NO, turnNo);
			json.AddField(IS_LOGOUT, isLogout);
			json.AddField(TOTAL_ANSWER_TIME, totalAnswerTime);

			json.AddField(TOTAL_DAMAGE, totalDamage);
			json.AddField(TOTAL_HEAL_NUM, totalHeal);
			json.AddField(TOTAL_SINGLE_CORRECT, totalSingleCorrect);
			json.AddField(TOTAL_FAST_PT, totalFastPt);
			json.AddField(TOTAL_SUPPORT_PT, supportPoint);
			json.AddField(TOTAL_ASSIST_PT, assistPoint);

			// SM用(1538異常終了対応コード追加)
			json.AddField( SM_IS_GAMEOVER				, isGameOver );
			json.AddField( SM_NUM_DEAD_CNT				, numDeadCnt );
			json.AddField( SM_NUM_ALIVE_CHAR			, numAliveChar );
			json.AddField( SM_NUM_USED_SPSKILL			, numUsedSpSkill );
			json.AddField( SM_TOTAL_DAMAGE_PER_TURN		, totalDamagePerTurn );
			json.AddField( SM_NUM_ENEMY_CHANGE_STATE	, numEnemyChangeState );
			json.AddField( SM_TOTAL_CORRECT_ALL			, totalCorrectAll );
			json.AddField( SM_TOTAL_EXCELLENT			, totalExcellentCount );
			json.AddField( SM_TOTAL_NON_HPMAX			, totalNonHpMaxNum );

			return json;
		}

		/// <summary>
		/// Packs the list column by column. For each stat, the values of all members are joined
		/// with commas in list order, and each joined string goes under its SEND key. For example,
		/// two members with totalDamage 120 and 45 give "120,45". An empty list yields an empty
		/// string for every key, and a null list throws at Count.
		/// </summary>
		public static JSONObject Serialize2(List<Coop2PSyncMemberData> mList)
		{
			JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

			string loginTime		= "";
			string totalDamage		= "";
			string totalCorrect		= "";
			string totalAnswer		= "";
			string totalFastPt		= "";
			string turnNo			= "";
			string totalSingleCorrect = "";
			string totalAnswerTime	  = "";
			string totalHeal		= "";
			string supportPoint		= "";
			string assistPoint		= "";

			string isGameOver			= "";
			string numDeadCnt			= "";
			string numAliveChar			= "";
			string numUsedSpSkill		= "";
			string totalDamagePerTurn	= "";
			string numEnemyChangeState	= "";
			string totalCorrectAll		= "";
			string totalExcellentCount	= "";
			string totalNonHpMaxNum		= "";

			// Inside this loop, isGameOver is turned into 1 or 0, so every packed string holds
			// only digits, signs and commas. For example, true then false gives "1,0".
			for(int i = 0; i < mList.Count; i++)
			{
				loginTime= loginTime+ mList[i].loginTime.ToString();
				totalDamage = totalDamage +  mList[i].totalDamage.ToString();
				totalCorrect = totalCorrect +  mList[i].totalCorrect.ToString();
				totalAnswer = totalAnswer +  mList[i].totalAnswer.ToString();
				totalFastPt = totalFastPt + mList[i].totalFastPt.ToString();
				turnNo = turnNo + mList[i].turnNo.ToString();
				totalSingleCorrect = totalSingleCorrect + mList[i].totalSingleCorrect.ToString();
				totalAnswerTime = totalAnswerTime + mList[i].totalAnswerTime.ToString();
				totalHeal = totalHeal + mList[i].totalHeal.ToString();
				supportPoint = supportPoint + mList[i].supportPoint.ToString();
				assistPoint = assistPoint +  mList[i].assistPoint.ToString();

				// SM
				isGameOver				= isGameOver			+ ""+( (mList[i].isGameOver==true) ? 1 : 0 );
				numDeadCnt				= numDeadCnt			+ mList[i].numDeadCnt.ToString();
				numAliveChar			= numAliveChar			+ mList[i].numAliveChar.ToString();
				numUsedSpSkill			= numUsedSpSkill		+ mList[i].numUsedSpSkill.ToString();
				totalDamagePerTurn		= totalDamagePerTurn	+ mList[i].totalDamagePerTurn.ToString();
				numEnemyChangeState		= numEnemyChangeState	+ mList[i].numEnemyChangeState.ToString();
				totalCorrectAll			= totalCorrectAll		+ mList[i].totalCorrectAll.ToString();
				// These two append the int directly. String concatenation calls ToString, so the
				// output matches the other stats.
				totalExcellentCount		= totalExcellentCount+ mList[i].totalExcellentCount;
				totalNonHpMaxNum		= totalNonHpMaxNum		+ mList[i].totalNonHpMaxNum;

				// A separator goes after every member but the last, so n members give n values and
				// n-1 commas.
				if(i < mList.Count -1)
				{
					loginTime = loginTime + ",";
					totalDamage = totalDamage + ",";
					totalCorrect = totalCorrect + ",";
					totalAnswer = totalAnswer + ",";
					totalFastPt = totalFastPt + ",";
					turnNo = turnNo + ",";
					totalSingleCorrect = totalSingleCorrect + ",";
					totalAnswerTime = totalAnswerTime + ",";
					totalHeal = totalHeal + ",";
					supportPoint = supportPoint + ",";
					assistPoint = assistPoint + ",";

					isGameOver				= isGameOver			+ ",";
					numDeadCnt				= numDeadCnt			+ ",";
					numAliveChar			= numAliveChar			+ ",";
					numUsedSpSkill			= numUsedSpSkill		+ ",";
					totalDamagePerTurn		= totalDamagePerTurn	+ ",";
					numEnemyChangeState		= numEnemyChangeState	+ ",";
					totalCorrectAll			= totalCorrectAll		+ ",";
					totalExcellentCount		= totalExcellentCount	+ ",";
					totalNonHpMaxNum		= totalNonHpMaxNum		+ ",";
				}
			}

			json.AddField( SEND_LOGIN_TIME			, loginTime );
			json.AddField( SEND_TOTAL_DAMAGE		, totalDamage );
			json.AddField( SEND_TOTAL_CORRECT		, totalCorrect );
			json.AddField( SEND_TOTAL_ANSWER		, totalAnswer );
			json.AddField( SEND_TOTAL_FAST_PT		, totalFastPt );
			json.AddField( SEND_TURN_NO				, turnNo );
			json.AddField( SEND_TOTAL_SINGLE_CORRECT, totalSingleCorrect );
			json.AddField( SEND_TOTAL_ANSWER_TIME	, totalAnswerTime );
			json.AddField( SEND_TOTAL_HEAL_NUM		, totalHeal );
			json.AddField( SEND_TOTAL_SUPPORT_PT	, supportPoint );
			json.AddField( SEND_TOTAL_ASSIST_PT		, assistPoint );

			json.AddField( SEND_SM_IS_GAMEOVER				, isGameOver );
			json.AddField( SEND_SM_NUM_DEAD_CNT				, numDeadCnt );
			json.AddField( SEND_SM_NUM_ALIVE_CHAR			, numAliveChar );
			json.AddField( SEND_SM_NUM_USED_SPSKILL			, numUsedSpSkill );
			json.AddField( SEND_SM_TOTAL_DAMAGE_PER_TURN	, totalDamagePerTurn );
			json.AddField( SEND_SM_NUM_ENEMY_CHANGE_STATE	, numEnemyChangeState );
			json.AddField( SEND_SM_TOTAL_CORRECT_ALL		, totalCorrectAll );
			json.AddField( SEND_SM_TOTAL_EXCELLENT			, totalExcellentCount );
			json.AddField( SEND_SM_TOTAL_NON_HPMAX			, totalNonHpMaxNum );
			return json;
		}

		/// <summary>
		/// Reads one member object. Member ID and login time go through long.Parse with an empty
		/// fallback, so either one missing throws FormatException. isHostLoad forces the member to
		/// logged out and expects game-over as the number 1 instead of a boolean.
		/// </summary>
		public void Deserialize(JSONObject obj, bool isHostLoad)
		{
			userID = obj.GetInt(USER_ID, 0);
			memberID = long.Parse(obj.GetString(MEMBER_ID, string.Empty));
			loginTime = long.Parse(obj.GetString(LOGIN_TIME, string.Empty));
			leaderImageName = obj.GetString(LEADER_IMAGE, string.Empty);
			leaderAttr = obj.GetInt(LEADER_ATTR, 0);
			// A present key still falls back to 0 inside GetInt. Only a missing key yields -1.
			if(obj.HasField(LEADER_SUBATTR))	leaderSubAttr = obj.GetInt(LEADER_SUBATTR, 0);
			else								leaderSubAttr = -1;

			playerNo= obj.GetInt(PL_NO, 0);
			// Both branches unescape the name the same way; only the logout flag differs.
			if(isHostLoad == true)
			{
				playerName = WWW.UnEscapeURL(obj.GetString(PL_NAME, string.Empty));
				isLogout = true;
			}
			else
			{
				playerName = WWW.UnEscapeURL(obj.GetString(PL_NAME, string.Empty));
				isLogout = obj.GetBool(IS_LOGOUT, false);
			}
			level = obj.GetInt(PL_LEVEL, 0);
			totalCorrect = obj.GetInt(TOTAL_CORRECT, 0);
			totalAnswer = obj.GetInt(TOTAL_ANSWER, 0);
			turnNo = obj.GetInt(TURN_NO, 0);
			totalAnswerTime = obj.GetInt(TOTAL_ANSWER_TIME, 0);

			totalDamage = obj.GetInt(TOTAL_DAMAGE, 0);
			totalHeal = obj.GetInt(TOTAL_HEAL_NUM, 0);
			totalSingleCorrect = obj.GetInt(TOTAL_SINGLE_CORRECT, 0);
			totalFastPt = obj.GetInt(TOTAL_FAST_PT, 0);
			supportPoint = obj.GetInt(TOTAL_SUPPORT_PT, 0);
			assistPoint = obj.GetInt(TOTAL_ASSIST_PT, 0);

			// SM用(1538異常終了対応コード追加)
			if( isHostLoad )	isGameOver = ( obj.GetInt(SM_IS_GAMEOVER, 0) == 1);
			else				isGameOver = obj.GetBool(SM_IS_GAMEOVER, false);

			// The SM counters fall back to 0 when absent.
			numDeadCnt				= obj.GetInt(SM_NUM_DEAD_CNT, 0);
			numAliveChar			= obj.GetInt(SM_NUM_ALIVE_CHAR, 0);
			numUsedSpSkill			= obj.GetInt(SM_NUM_USED_SPSKILL, 0);
			totalDamagePerTurn		= obj.GetInt(SM_TOTAL_DAMAGE_PER_TURN, 0);
			numEnemyChangeState		= obj.GetInt(SM_NUM_ENEMY_CHANGE_STATE, 0);
			totalCorrectAll			= obj.GetInt(SM_TOTAL_CORRECT_ALL, 0);
			totalExcellentCount		= obj.GetInt(SM_TOTAL_EXCELLENT, 0);
			totalNonHpMaxNum		= obj.GetInt(SM_TOTAL_NON_HPMAX, 0);
		}
	}

	//--------------------
	public class Coop2PSyncEnemyData
	{
		private const string HP = "a";
		private const string TURN = "b";
		private const string STUN = "c";
		private const string REST_STUN = "d";
		private const string AI = "e";
		private const string ATTR = "f";
		private const string IS_ANGRY = "g";
		private const string STATE_ID = "h";
		private const string REST_TURN = "i";
		private const string STATE_CNT_ID = "j";
		private const string STATE_CNT_NUM = "k";
		private const string BUFF_LIST = "l";
		private const string AI_VAL_LIST = "m";
		private const string IDLE_ANIM_NAME = "n";
		private const string LOOPEFFECT_NAME = "p";
		private const string MODEL_TEX_NAME = "q";
		private const string ACTIVEOBJECT_NAME = "r";
		private const string EX_ANIM_NAME_LIST = "s";
		private const string EX_CAM_ANIM_NAME_LIST = "t";
		private const string NOW_BGM_ID = "u";

		public int hp = 0;
		public int curTurn = 0;
		public int stun = 0;
		public int restStun = 0;
		/// <summary>
		/// Stored and sent as a raw JSONObject without being inspected.
		/// </summary>
		public JSONObject ai;
		/// <summary>
		/// Raw JSONObject, written only when non-null. Deserialize keeps the previous value when
		/// the key is absent.
		/// </summary>
		public JSONObject buffList;
		public int attr = 0;
		public int initAttr = 0;

		public bool isAngry = false;
		public int stateID = 0;
		public int stateTurn = 0;

		/// <summary>
		/// Sent as two parallel arrays, with the IDs under one key and the counts under another.
		/// </summary>
		public Dictionary<int, int> stateCount = new Dictionary<int, int>();

		/// <summary>
		/// Written only when non-empty. Deserialize leaves it unchanged unless the key is present
		/// with at least one value.
		/// </summary>
		public int[] globalVariableList;
		/// <summary>
		/// Each name is written only when non-empty and is reset to empty before reading, so a
		/// missing key clears it.
		/// </summary>
		public string idleAnimationName	= string.Empty;
		public string loopEffectName	= string.Empty;
		public string modelTexName		= string.Empty;
		public string activeObjectName	= string.Empty;
		/// <summary>
		/// -1 means the ID is not written, and Deserialize restores -1 when the key is absent.
		/// </summary>
		public int nowBgmId = -1;

		///	<summary>
		///	効果時間指定版アニメーションの名称リスト
		///	</summary>
		///	<remarks>
		///	アニメーションはシリアライズ後の文字列にEscapeURLを掛けて連結する
		///	</remarks>
		public string exAnimNameList = string.Empty;

		///	<summary>
		///	効果時間指定版カメラアニメーションの名称リスト
		///	</summary>
		///	<remarks>
		///	アニメーションはシリアライズ後の文字列にEscapeURLを掛けて連結する
		///	</remarks>
		public string exCamAnimNameList = string.Empty;

		/// <summary>
		/// Builds a fresh enemy object. Core stats are always written, while state counts, buffs,
		/// AI values, names and the BGM ID are added only when set.
		/// </summary>
		public JSONObject Serialize()
		{
			JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

			json.AddField(HP, hp);
			json.AddField(TURN, curTurn);
			json.AddField(STUN, stun);
			json.AddField(REST_STUN, restStun);
			json.AddField(AI, ai);
			json.AddField(ATTR, attr);
			json.AddField(IS_ANGRY, isAngry);
			json.AddField(STATE_ID, stateID);
			json.AddField(REST_TURN, stateTurn);

			// Both loops walk the same unmodified dictionary, so the IDs and counts line up by
			// index. For example, {3:2, 7:1} becomes IDs [3,7] and counts [2,1].
			if(stateCount.Count > 0)
			{
				JSONObject stateIDArray = new JSONObject(JSONObject.Type.ARRAY);

				foreach(KeyValuePair<int, int> c in stateCount)
				{
					stateIDArray.AddField(c.Key);
				}

				json.AddField(STATE_CNT_ID, stateIDArray);

				JSONObject stateNumArray = new JSONObject(JSONObject.Type.ARRAY);

				foreach(KeyValuePair<int, int> c in stateCount)
				{
					stateNumArray.AddField(c.Value);
				}

				json.AddField(STATE_CNT_NUM, stateNumArray);
			}

			if(buffList != null)
			{
				json.AddField(BUFF_LIST, buffList);
			}

			if( globalVariableList != null && globalVariableList.Length > 0 )
			{
				JSONObject valArray = new JSONObject(JSONObject.Type.ARRAY);
				foreach( int val in globalVariableList )
				{
					valArray.AddField( val );
				}

				json.AddField( AI_VAL_LIST, valArray );
			}

			// The idle animation name is written as-is, while the other names are URL-escaped.
			// Deserialize matches this by not unescaping it.
			if( !string.IsNullOrEmpty( idleAnimationName ) )
			{
				json.AddField( IDLE_ANIM_NAME, idleAnimationName );
			}
			if( !string.IsNullOrEmpty( loopEffectName ) )
			{
				json.AddField( LOOPEFFECT_NAME, WWW.EscapeURL( loopEffectName ) );
			}
			if( !string.IsNullOrEmpty( modelTexName ) )
			{
				json.AddField( MODEL_TEX_NAME, WWW.EscapeURL( modelTexName ) );
			}
			if( !string.IsNullOrEmpty( activeObjectName ) )
			{
				json.AddField( ACTIVEOBJECT_NAME, WWW.EscapeURL( activeObjectName ) );
			}
			if( !string.IsNullOrEmpty( exAnimNameList ) )
			{
				json.AddField( EX_ANIM_NAME_LIST, WWW.EscapeURL( exAnimNameList ) );
			}
			if( !string.IsNullOrEmpty( exCamAnimNameList ) )
			{
				json.AddField( EX_CAM_ANIM_NAME_LIST, WWW.EscapeURL( exCamAnimNameList ) );
			}
			// The -1 sentinel is left out, so only a real ID reaches the JSON.
			if ( nowBgmId != -1 )
			{
				json.AddField( NOW_BGM_ID, nowBgmId );
			}

			return json;
		}

		/// <summary>
		/// Reads an enemy object into this instance, with scalars falling back to 0 or false.
		/// stateCount and the name fields are reset first, while buffList and globalVariableList
		/// keep their prior values when their keys are missing.
		/// </summary>
		public void Deserialize(JSONObject obj)
		{
			hp = obj.GetInt(HP, 0);
			curTurn = obj.GetInt(TURN, 0);
			stun = obj.GetInt(STUN, 0);
			restStun = obj.GetInt(REST_STUN, 0);
			ai = obj.GetField(AI);
			attr = obj.GetInt(ATTR, 0);

			isAngry = obj.GetBool(IS_ANGRY, false);
			stateID = obj.GetInt(STATE_ID, 0);
			stateTurn = obj.GetInt(REST_TURN, 0);

			// Cleared first so restored counts never mix with earlier ones.
			stateCount.Clear();
			if(obj.HasField(STATE_CNT_ID) == true && obj.HasField(STATE_CNT_NUM) == true)
			{
				ArrayList stateIDList = obj.GetField(STATE_CNT_ID).list;
				ArrayList stateNumList = obj.GetField(STATE_CNT_NUM).list;

				if(stateIDList != null && stateNumList != null)
				{
					// Pairs entries up to the length of the shorter array. A duplicate ID makes
					// Dictionary.Add throw ArgumentException.
					for(int i = 0; i < stateIDList.Count && i < stateNumList.Count; ++i)
					{
						// JSON numbers arrive as floats and are cast to int by truncation, so 2.9
						// becomes 2.
						stateCount.Add((int)((JSONObject)stateIDList[i]).n, (int)((JSONObject)stateNumList[i]).n);
					}
				}
			}

			if(obj.HasField(BUFF_LIST) == true)
			{
				buffList = obj.GetField(BUFF_LIST);
			}

			if( obj.HasField( AI_VAL_LIST ) == true )
			{
				ArrayList valList = obj.GetField( AI_VAL_LIST ).list;

				if( valList != null )
				{
					List<int> globalVariableArray = new List<int>();

					foreach( JSONObject itemVal in valList )
					{
						globalVariableArray.Add( (int)itemVal.n );
					}
					// An empty array leaves the previous globalVariableList in place.
					if( globalVariableArray.Count > 0 )
					{
						globalVariableList = globalVariableArray.ToArray();
					}
				}
			}

			idleAnimationName = string.Empty;
			if( obj.HasField( IDLE_ANIM_NAME ) == true )
			{
				idleAnimationName = obj.GetString(IDLE_ANIM_NAME, string.Empty);
			}

			loopEffectName = string.Empty;
			if( obj.HasField( LOOPEFFECT_NAME ) == true )
			{
				loopEffectName = WWW.UnEscapeURL( obj.GetString(LOOPEFFECT_NAME, string.Empty) );
			}
			modelTexName = string.Empty;
			if( obj.HasField( MODEL_TEX_NAME ) == true )
			{
				modelTexName = WWW.UnEscapeURL( obj.GetString(MODEL_TEX_NAME, string.Empty) );
			}
			activeObjectName = string.Empty;
			if( obj.HasField( ACTIVEOBJECT_NAME ) == true )
			{
				activeObjectName = WWW.UnEscapeURL( obj.GetString( ACTIVEOBJECT_NAME, string.Empty ) );
			}
			exAnimNameList = string.Empty;
			if( obj.HasField( EX_ANIM_NAME_LIST ) == true )
			{
				exAnimNameList = WWW.UnEscapeURL( obj.GetString( EX_ANIM_NAME_LIST, string.Empty ) );
			}
			exCamAnimNameList = string.Empty;
			if( obj.HasField( EX_CAM_ANIM_NAME_LIST ) == true )
			{
				exCamAnimNameList = WWW.UnEscapeURL( obj.GetString( EX_CAM_ANIM_NAME_LIST, string.Empty ) );
			}
			// Reset to -1 so an absent key restores the not-written value. A present key falls
			// back to 0.
			nowBgmId = -1;
			if( obj.HasField( NOW_BGM_ID ) == true )
			{
				nowBgmId = obj.GetInt( NOW_BGM_ID, 0 );
			}
		}
	}


	#endregion

}
