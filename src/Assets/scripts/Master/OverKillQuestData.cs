using System.Collections.Generic;

/// <summary>
/// オーバーキルクエストのデータ (クエストステップの追加イベント)
/// </summary>
public class OverKillQuestData : AbstractData
{
	private const string QUEST_LIMIT_SCORE = "limitScore";
	private const string SCORE_TARGET = "scoreTarget";
	private const string KEY_ASSET_VER = "astVer";
	private const string OVERKILL_RANK_INFO = "okRankInfo";
	private const string EFFECT_LEVEL_M = "effctTlv_m";
	private const string EFFECT_LEVEL_L = "effctTlv_l";
	private const string RULE_PAGE_URL = "rulePgUrl";

	private float m_initScore = 0f;			// 初期の状態
	private float m_currentScore = 0f;		// 今回のスコアをプラスした状態
	private List<OverKillRankInfo> m_rankInfoList = new List<OverKillRankInfo>();
	private List<int> m_scoreTargetList = new List<int>();
	private int m_effectLevelThrsM = 0;
	private int m_effectLevelThrsL = 0;
	private string m_rulePageUrl = string.Empty;
	public int astVer = 1;

	// ゲッタ/セッタ ------------------------------------------------------------
	public float InitScore
	{
		get { return this.m_initScore; }
		set { this.m_initScore = value; }
	}

	public float CurrentScore
	{
		get { return this.m_currentScore; }
		set { this.m_currentScore = value; }
	}

	public List<OverKillRankInfo> RankInfoList
	{
		get { return this.m_rankInfoList; }
		set { this.m_rankInfoList = value; }
	}

	public List<int> ScoreTargetList
	{
		get { return this.m_scoreTargetList; }
		set { this.m_scoreTargetList = value; }
	}

	public int EffectLevelThrsM
	{
		get { return this.m_effectLevelThrsM; }
		set { this.m_effectLevelThrsM = value; }
	}

	public int EffectLevelThrsL
	{
		get { return this.m_effectLevelThrsL; }
		set { this.m_effectLevelThrsL = value; }
	}

	public string RulePageUrl
	{
		get { return this.m_rulePageUrl; }
		set { this.m_rulePageUrl = value; }
	}

	public override bool validateData()
	{
		return true;
	}

	public override void json2Data(JSONObject jsonObj)
	{
		this.m_initScore = jsonObj.GetFloat(QUEST_LIMIT_SCORE, 0f);
		this.m_currentScore = this.m_initScore;

		this.m_scoreTargetList = new List<int>();
		if (jsonObj.HasField(SCORE_TARGET))
		{
			foreach (string target in getJsonStrField(jsonObj, SCORE_TARGET).Split(','))
			{
				int score;
				if (int.TryParse(target, out score))
				{
					this.m_scoreTargetList.Add(score);
				}
			}
		}

		this.m_rankInfoList = getJsonListField<OverKillRankInfo>(jsonObj, OVERKILL_RANK_INFO);

		this.m_effectLevelThrsM = jsonObj.GetInt(EFFECT_LEVEL_M, 0);
		this.m_effectLevelThrsL = jsonObj.GetInt(EFFECT_LEVEL_L, 0);
		this.m_rulePageUrl = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObj, RULE_PAGE_URL));
		this.astVer = jsonObj.GetInt(KEY_ASSET_VER, 0);
	}

	public class OverKillRankInfo : AbstractData
	{
		private const string RANK_INDEX = "id";
		private const string CHARA_IMAGE = "charaImg";
		private const string RANK_IMAGE = "gradeIcn";
		private const string VOICE = "voice";
		private const string GRADE_SCORE_NUM = "gradeScr";

		public int id;
		public string charaImage = string.Empty;
		public string rankImage = string.Empty;
		public string voice = string.Empty;
		public float gradeScore;

		public override bool validateData()
		{
			return true;
		}

		public override void json2Data(JSONObject jsonObj)
		{
			this.id = jsonObj.GetInt(RANK_INDEX, 0);
			this.charaImage = jsonObj.GetString(CHARA_IMAGE, string.Empty);
			this.rankImage = jsonObj.GetString(RANK_IMAGE, string.Empty);
			this.voice = jsonObj.GetString(VOICE, string.Empty);
			this.gradeScore = jsonObj.GetFloat(GRADE_SCORE_NUM, 0f);
		}
	}
}
