/*
 * Holds a score attack quest's scoring table read from JSON: a starting score, fixed bonuses and
 * penalties, per-enemy kill scores, kill-count bonuses, quiz difficulty ranges, a per-turn skill
 * score and a list of rank entries. json2Data fills everything. The Get methods turn a game value
 * into a score by lookup or multiplication and return 0 when no rule matches. ScoreAttackRankInfo
 * parses each rank entry on its own.
 */
using System.Collections.Generic;

public class ScoreAttackQuestData : AbstractData
{
    #region field
    public const string QUEST_LIMIT_TIME = "limitTime";
    private const string EXCELLENT_SCORE = "excellent";
    private const string CARD_DEAD_SCORE = "dead";
    private const string INCORRECT_SCORE = "incorrect";
    private const string ENEMY_KILL_FIELD = "enemyKill";
    private const string ENEMY_KILL_KEY = "enmId";
    private const string KILLORDER_FIELD = "killOrder";
    private const string KILLORDER_KEY = "num";
    private const string QUIZ_DIFFICULT_FIELD = "quizDifficult";
    private const string QUIZ_DIFFICULT_KEY = "ratio";
    private const string USE_SKILL_KEY = "useSkillPt";
    private const string KEY_SCORE = "scr";
	private const string KEY_ASSET_VER = "astVer";
    private const string SCOREATTACK_RANK_INFO = "taRankInfo";
    private const string EFFECT_LEVEL_M = "effctTlv_m";
    private const string EFFECT_LEVEL_L = "effctTlv_l";
    private const string RULE_PAGE_URL = "rulePgUrl";
    private const string RULE_PAGE_TITLE = "rulePgTtl";
    private const string SCORE_MIN = "min";
    private const string SCORE_MAX = "max";
    private const string BG_IMAGE = "bgImg";
    // 暗黙的にデリミネータを, にしているがそれより配信のほうを, にするほうが手間がかからないと思った
    private readonly char[] DELIMINATE_CHAR = new char[] { ',' };


    #endregion

    #region method

    /// <summary>
    /// Set equal to initScore in json2Data; nothing in this class changes it afterwards.
    /// </summary>
    public int currentScore;

    public int initScore;

    /// <summary>
    /// クイズに答える前に倒すと貰えるスコア
    /// </summary>
    public int excellentScore;

    /// <summary>
    /// クイズに間違えた時ペナルティ
    /// </summary>
    public int inCorrectScore;

    /// <summary>
    /// 使役が死んだときペナルティ
    /// </summary>
    public int deadCardScore;

       /// <summary>
    /// 難易度に応じた ボーナス
    /// </summary>
    public Dictionary<string, int> difficultScoreDict = new Dictionary<string, int>();

    /// <summary>
    /// 敵討伐で貰えるボーナス
    /// </summary>
    public Dictionary<int, int> killEnemyScoreDict = new Dictionary<int, int>();

    /// <summary>
    /// 二種類以上の敵に対して数が多いほどボーナス
    /// </summary>
    public Dictionary<int, int> killOrderScoreDict = new Dictionary<int, int>();

    /// <summary>
    /// 何ターン使用していないかで決まるボーナス
    /// </summary>
    public int useSkillPoint;

    /// <summary>
    /// ボーナスをすでに配算したかどうか
    /// </summary>
    public bool isAlreadyGetBonus;

    /// <summary> スコア決済の際に用いる配点制度のスコアリング情報 </summary>
    public List<ScoreAttackRankInfo> rankInfoList = new List<ScoreAttackRankInfo>();

	/// <summary>
	/// json2Data reads this with 0 as the fallback, so a missing key leaves 0, not this initial 1.
	/// </summary>
	public int astVer = 1;

    /// <summary> 最小値 </summary>
    public int scoreMin = 0;

    /// <summary> 最大値 </summary>
    public int scoreMax = 0;

    public int effectLevelThrsM = 0;

    public int effectLevelThrsL = 0;

    /// <summary> ルールページURL </summary>
    public string rulePageUrl = string.Empty;

    /// <summary> ルールページタイトル </summary>
    public string rulePageTitle = string.Empty;

    /// <summary> 背景画像もスコアアクマスタート行出来るように </summary>
    public string bgImage = string.Empty;


    public ScoreAttackQuestData() : base()
    { }

    public override bool validateData()
    {
        return true;
    }

    public override void json2Data(JSONObject jsonObj)
    {
        // The starting score comes from the QUEST_LIMIT_TIME key, and currentScore begins at the
        // same value.
        initScore = jsonObj.GetInt(QUEST_LIMIT_TIME, 0);
        currentScore = initScore;
        // Bonuses and penalties are stored as the JSON gives them; nothing here changes their
        // sign.
        excellentScore = jsonObj.GetInt(EXCELLENT_SCORE, 0);
        deadCardScore = jsonObj.GetInt(CARD_DEAD_SCORE, 0);
        inCorrectScore = jsonObj.GetInt(INCORRECT_SCORE, 0);

        if (jsonObj.HasField(ENEMY_KILL_FIELD))
        {
            // Each table is replaced, not merged, when its field is present, and a missing field
            // keeps the previous table. Add throws ArgumentException if two entries share a key.
            killEnemyScoreDict = new Dictionary<int, int>();
            JSONObject killScores = jsonObj.GetField(ENEMY_KILL_FIELD);
            System.Collections.ArrayList killScoreList = killScores.list;
            for (int i = 0; i < killScoreList.Count; i++)
            {
                int enemyId = killScores[i].GetInt(ENEMY_KILL_KEY, 0);
                int score = killScores[i].GetInt(KEY_SCORE, 0);
                killEnemyScoreDict.Add(enemyId, score);
            }
        }

        if (jsonObj.HasField(QUIZ_DIFFICULT_FIELD))
        {
            difficultScoreDict = new Dictionary<string, int>();
            JSONObject difficultScores = jsonObj.GetField(QUIZ_DIFFICULT_FIELD);
            for (int i = 0; i < GetJsonListCount(difficultScores); i++)
            {
                // Each key is a "min,max" string that GetQuizDifficultScore parses later.
                var range = difficultScores[i].GetString(QUIZ_DIFFICULT_KEY, string.Empty);
                var score = difficultScores[i].GetInt(KEY_SCORE, 0);
                difficultScoreDict.Add(range, score);
            }
        }

        useSkillPoint = jsonObj.GetInt(USE_SKILL_KEY, 0);

        if (jsonObj.HasField(KILLORDER_FIELD))
        {
            killOrderScoreDict = new Dictionary<int, int>();
            JSONObject killOrderScores = jsonObj.GetField(KILLORDER_FIELD);
            for (int i = 0; i < GetJsonListCount(killOrderScores); i++)
            {
                var kills = killOrderScores[i].GetInt(KILLORDER_KEY, 0);
                var scores = killOrderScores[i].GetInt(KEY_SCORE, 0);
                killOrderScoreDict.Add(kills, scores);
            }
        }

        if (jsonObj.HasField(SCOREATTACK_RANK_INFO))
        {
            // rankInfoList keeps the entries in JSON order.
            rankInfoList = new List<ScoreAttackRankInfo>();
            var json = jsonObj.GetField(SCOREATTACK_RANK_INFO);
            for (int i = 0; i < GetJsonListCount(json); i++)
            {
                ScoreAttackRankInfo rankInfo = new ScoreAttackRankInfo();
                rankInfo.json2Data(json[i]);
                rankInfoList.Add(rankInfo);
            }
        }

        // The effect thresholds, rule page URL and title are assigned only when present. By
        // contrast, astVer, scoreMin and scoreMax fall back to 0.
        if (jsonObj.HasField(EFFECT_LEVEL_M))
        {
            effectLevelThrsM = jsonObj.GetInt(EFFECT_LEVEL_M, 0);
        }
        if (jsonObj.HasField(EFFECT_LEVEL_L))
        {
            effectLevelThrsL = jsonObj.GetInt(EFFECT_LEVEL_L, 0);
        }

        // ルールページURL
        if (jsonObj.HasField(RULE_PAGE_URL))
        {
            // The URL is stored as read, while the title and bgImage go through
            // convertJSONUnicode2UTF8.
            rulePageUrl = jsonObj.GetString(RULE_PAGE_URL, string.Empty);
        }

        // ルールページタイトル
        if (jsonObj.HasField(RULE_PAGE_TITLE))
        {
            rulePageTitle = convertJSONUnicode2UTF8(jsonObj.GetString(RULE_PAGE_TITLE, string.Empty));
        }

		// アセットバンドルVer
		astVer = jsonObj.GetInt(KEY_ASSET_VER, 0);
        
        // 最小値
        scoreMin = jsonObj.GetInt(SCORE_MIN, 0);
        // 最大値
        scoreMax = jsonObj.GetInt(SCORE_MAX, 0);

        bgImage = convertJSONUnicode2UTF8(jsonObj.GetString(BG_IMAGE, string.Empty));
    }

    /// <summary>
    /// Returns 0 when the object has no list, so a field that is not an array yields no entries
    /// instead of a null reference.
    /// </summary>
    private int GetJsonListCount(JSONObject json)
    {
        System.Collections.ArrayList jsonlist = json.list;
        if (jsonlist == null) { return 0; }
        return jsonlist.Count;
    }

    /// <summary> スコアアタック初期値 </summary>
    public int GetInitScore()
    {
        return initScore;
    }

    public int GetExcellentScore()
    {
        return excellentScore;
    }

    public int GetInCorrectScore()
    {
        return inCorrectScore;
    }

    public int GetDeadCardScore()
    {
        return deadCardScore;
    }

    /// <summary>
    /// Returns the score of the first range that contains difficulty, with both bounds inclusive.
    /// With "1,3" mapped to 100, difficulty 3 gives 100, and 4 gives 0 unless another range holds
    /// it.
    /// </summary>
    public int GetQuizDifficultScore(int difficulty)
    {
        foreach (var scorePair in difficultScoreDict)
        {
            int maxValue, minValue;
            bool parseMin, parseMax;

            // Every key needs a comma, because a key with only one part makes rangeString[1] throw
            // IndexOutOfRangeException. Keys whose parts do not parse as integers are skipped.
            // With overlapping ranges, the one returned depends on the dictionary's enumeration
            // order.
            string[] rangeString = scorePair.Key.Split(DELIMINATE_CHAR);
            parseMin = int.TryParse(rangeString[0], out minValue);
            parseMax = int.TryParse(rangeString[1], out maxValue);

            if (parseMin && parseMax)
            {
                if (minValue <= difficulty && difficulty <= maxValue)
                {
                    return scorePair.Value;
                }
            }
        }
        return 0;
    }

    public int GetEnemyKillScore(int enemyID)
    {
        int score = 0;
        killEnemyScoreDict.TryGetValue(enemyID, out score);
        // Key 0 acts as the default entry, used when the enemy id is not in the table or its score
        // is 0. With {5: 0, 0: 20}, enemy 5 scores 20.
        if(score == 0)
            killEnemyScoreDict.TryGetValue(0, out score);
        return score;
    }

    public int GetKillOrderScore(int num)
    {
        int score = 0;
        // Only an exact kill-count match scores; there is no fallback entry.
        killOrderScoreDict.TryGetValue(num, out score);

        return score;
    }

    public int GetSkillTurnScore(int turn)
    {
        int score = 0;

        // The score grows linearly with turn: a useSkillPoint of 30 over 4 turns gives 120.
        score = useSkillPoint * turn;

        return score;
    }

    /// <summary> スコアリング情報 </summary>
    public class ScoreAttackRankInfo : AbstractData
    {
        #region field
        private const string RANK_INDEX = "id";
        private const string CHARA_IMAGE_UP = "upChrImg";
        private const string CHARA_IMAGE_DOWN = "dwnChrImg";
        private const string RANK_IMAGE = "gradeIcn";
        private const string VOICE_UP = "upVoice";
        private const string VOICE_DOWN = "dwnVoice";
        private const string GRADE_SCORE_NUM = "gradeScr";
        #endregion

        #region method
        public int id;

        public string charaImageUp = string.Empty;
        public string charaImageDown = string.Empty;
        public string rankImage = string.Empty;
        public string voiceUp = string.Empty;
        public string voiceDown = string.Empty;

        /// <summary>
        /// Stays 0 when the entry has no gradeScr key.
        /// </summary>
        public int gradeScore;

        public ScoreAttackRankInfo() : base()
        { }

        public override bool validateData()
        {
            return true;
        }

        /// <summary>
        /// Parses one rank entry; unlike the outer class, it stores its strings without
        /// convertJSONUnicode2UTF8.
        /// </summary>
        public override void json2Data(JSONObject jsonObj)
        {
            id = jsonObj.GetInt(RANK_INDEX, 0);
            charaImageUp = jsonObj.GetString(CHARA_IMAGE_UP, string.Empty);
            charaImageDown = jsonObj.GetString(CHARA_IMAGE_DOWN, string.Empty);
            rankImage = jsonObj.GetString(RANK_IMAGE, string.Empty);
            voiceUp = jsonObj.GetString(VOICE_UP, string.Empty);
            voiceDown = jsonObj.GetString(VOICE_DOWN, string.Empty);
            gradeScore = jsonObj.GetInt(GRADE_SCORE_NUM, 0);
        }
        #endregion
    }

    #endregion
}
