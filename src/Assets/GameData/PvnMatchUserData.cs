/*
 * Parses a PvN match opponent from JSON. json2Data fills the plain fields, builds the leader card
 * from the nested leaderCard object, adds an optional team name from eventTeam, and builds
 * PvnMusouDataInfo from the same top-level object. PvnMusouDataInfo turns the comma-separated
 * "quizHit" string into per-turn cumulative kill counts. From these it derives the best total and
 * the best single-turn gain, and UpdateRank moves the current arena rank into the previous one.
 * The outer validateData requires only a positive id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PvnMatchUserData : AbstractData
{
	public int id = 0;
	public static string KEY_ID					= "id";
	public static string KEY_NAME				= "name";
	public static string KEY_LV					= "lv";
	public static string KEY_USER_ID			= "userId";
	public static string KEY_COMMENT			= "comment";
	public static string KEY_LEADER_CARD		= "leaderCard";
	public static string KEY_PVN_RANK			= "pvnRank";
	public static string KEY_QUIZ_RERSULT		= "quizResult";
	public static string KEY_QUIZ_TIME			= "quizTime";
	public static string KEY_EVENT_TEAM			= "eventTeam";
	public static string KEY_PVN_MUSOU_INFO		= "musouInfo";
	public int pvnRank = 0;
	public int userId = 0;
	public string quizResult;
	public string quizTime;
	public string name;
	public int lv;
	public string comment;
	public UserCardData leaderCard;
	public EventTeamInfo evTeamInfo;
    public PvnMusouDataInfo musouInfo;
	public override void json2Data(JSONObject jsonObject)
	{
		id          = getJsonIntField(jsonObject, KEY_ID);
		userId      = getJsonIntField(jsonObject, KEY_USER_ID);
		name        = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, KEY_NAME));
		lv          = getJsonIntField(jsonObject, KEY_LV);
		comment     = convertJSONUnicode2UTF8(getJsonStrField(jsonObject, KEY_COMMENT));

		pvnRank			= getJsonIntField(jsonObject, KEY_PVN_RANK);
		quizResult		= getJsonStrField(jsonObject, KEY_QUIZ_RERSULT);
		quizTime		= getJsonStrField(jsonObject, KEY_QUIZ_TIME);

		leaderCard = new UserCardData();
		leaderCard.json2UserCard(jsonObject.GetField(KEY_LEADER_CARD));

		// Reset first so a reused object drops an earlier team. It stays null when the key is
		// absent or holds null.
		evTeamInfo = null;
		if (jsonObject.HasField(KEY_EVENT_TEAM)) {
			JSONObject obj	= jsonObject.GetField(KEY_EVENT_TEAM);
			if (obj != null) {
				evTeamInfo = new EventTeamInfo();
				evTeamInfo.json2Data(obj);
			}
		}

        musouInfo = new PvnMusouDataInfo();
        // Receives the whole top-level object, not a nested field, because the kill string is read
        // from its "quizHit" key.
        musouInfo.json2Data(jsonObject);
	}

	public void printStageData()
	{
	}

	public override bool validateData()
	{
		// Only id is checked: 0 or a negative id makes the whole match user invalid.
		if (id>0){
			return true;
		} else {
			return false;
		}
	}

	/**
	 *  チーム名用クラス
	 */
	public class EventTeamInfo : AbstractData
	{
		public string       name;

		public override void json2Data(JSONObject jsonObject)
		{
			// Uses the outer KEY_NAME, so the team name comes from the nested object's "name" key.
			name = convertJSONUnicode2UTF8( getJsonStrField(jsonObject, KEY_NAME) );
		}

		public override bool validateData()
		{
			// True only for a non-empty name. name is null until json2Data has run.
			return name.Length > 0;
		}
	}
    
    /**
     * 秘宝戦用クラス
     */
    [Serializable]
    public class PvnMusouDataInfo : AbstractData
    {
        public int maxTurnCount;
        public List<int> totalKillCount;
        public int oneTurnMaxKillRecord;
        public int totalKillCountRecord;
            
        [SerializeField] private int m_currentRank;              // 現在アリーナ順位
        [SerializeField] private int m_prevRank;                 // 直前アリーナ順位

        public int CurrentRank
        { 
            get { return m_currentRank; }
        }
        public int PrevRank
        { 
            get { return m_prevRank; }
        }

        /**
         *  アリーナ順位が上昇しているかどうか
         */
        public bool IsRankUp()
        {
            // A lower number is the better rank, so a move from 5 to 3 is up. A PrevRank of 0
            // never counts as a change, so the first UpdateRank shows neither up nor down.
            return m_currentRank < m_prevRank && PrevRank != 0;
        }

        /**
         *  アリーナ順位が下降しているかどうか
         */
        public bool IsRankDown()
        {
            return m_currentRank > m_prevRank && PrevRank != 0;
        }

        public override void json2Data(JSONObject jsonObject)
        {
            // Reset before the early return, so a missing "quizHit" key leaves a null list and
            // validateData then fails.
            totalKillCount = null;
            maxTurnCount = 0;

            // 累計撃破数
            if (!jsonObject.GetField( KEY_TOTAL_KILL_COUNT_ARRAY )) return;
            string str = convertJSONUnicode2UTF8WithoutEncoding( jsonObject.GetString(KEY_TOTAL_KILL_COUNT_ARRAY, string.Empty), false);
            // For example, "3,5,,9" gives four pieces. The empty piece fails to parse and repeats
            // the previous value, giving 3,5,5,9.
            string[] strSplits = str.Split(SPLIT_CHAR);
            if (strSplits == null || strSplits.Length < 1) return;
            totalKillCount = new List<int>();
            int num = 0;
            int prevNum = 0;
            for (int i = 0; i < strSplits.Length; ++i) {
                if (int.TryParse(strSplits[i], out num) ) {
                    // 正常にパースできた場合
                    totalKillCount.Add(num);
                    // prevNum carries the last good value, so an unparsable first piece becomes 0.
                    prevNum = num;
                }
                else {
                    // \0 などとなっている場合は、直前の撃破数を入れておく
                    totalKillCount.Add(prevNum);
                }
            }
            // The count matches the list length, which validateData requires.
            maxTurnCount = totalKillCount.Count;
        }

        public override bool validateData()
        {
            return totalKillCount != null && maxTurnCount == totalKillCount.Count;
        }

        public void GenerateEmptyData( int _turn )
        {
            // Values below 1 are raised to 1, so the list gets at least one zero. maxTurnCount is
            // left as it was.
            int tmp = _turn >= 1 ? _turn : 1;
            totalKillCount = new List<int>();
            for ( int i = 0 ; i < tmp ; ++i ) {
                totalKillCount.Add(0);
            }
        }

        public void UpdateRank( int _rank )
        {
            // The old value moves before it is overwritten. UpdateRank(4) then UpdateRank(2)
            // leaves PrevRank 4 and CurrentRank 2, which IsRankUp reports.
            m_prevRank = m_currentRank;
            m_currentRank = _rank;
        }

        /**
         *  累計の最高撃破数を取得（撃破数ではなく、累積しているダメージの最大値を取得）
         */
        public int GetCurrentMaxDamage()
        {
            if ( totalKillCount == null || totalKillCount.Count < 1 ) {
                return 0;
            }
            int ret = 0;
            for (int i = 0; i < totalKillCount.Count; ++i) {
                // Scans every entry instead of taking the last one, so 3,5,4 gives 5.
                ret = Mathf.Max( totalKillCount[i] , ret );
            }
            return ret;
        }

        /**
         * 一度の攻撃での最大撃破数の取得
         */
        public int GetOneTurnMaxKillCount()
        {
            if ( totalKillCount == null || totalKillCount.Count < 1 ) {
                return 0;
            }
            if ( totalKillCount.Count == 1 ) {
                return totalKillCount[0];
            }
            else {
                // The first turn's gain is its own total. For 3,5,9 the gains are 3, 2 and 4, so
                // the result is 4. A drop gives a negative difference, which cannot lower the
                // running maximum.
                int ret = totalKillCount[0];
                for ( int i = 1 ; i < totalKillCount.Count ; ++i ) {
                    ret = Mathf.Max( totalKillCount[i] - totalKillCount[i-1] , ret );
                }
                return ret;
            }
        }

        protected static readonly char SPLIT_CHAR = ',';
        public static string KEY_TOTAL_KILL_COUNT_ARRAY     = "quizHit";
    }
}
