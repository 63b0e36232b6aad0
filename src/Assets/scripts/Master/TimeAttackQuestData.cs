/*
 * Holds the time-attack rules for one quest: a starting time budget plus tables of time bonuses or
 * penalties. json2Data fills them from a JSON object, or CreateDummyData fills them with fixed
 * values, and the Get methods then read them during play. Each table maps a trigger (enemy id,
 * kill order, skill-use turn, quiz difficulty range) to a float added to the remaining time, and a
 * lookup that finds nothing returns 0. currentScore starts equal to initScore when parsed and is
 * the value that changes afterwards. Rank entries are parsed into the nested TimeAttackRankInfo
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeAttackQuestData : AbstractData
{
	public const string QUEST_LIMIT_TIME = "limitTime";	// こんな名前だけど、progressから初期値をセットするだけ。
	private const string EXCELLENT_SCORE = "excellent";
	private const string CARD_DEAD_SCORE = "dead";
	private const string QUEST_CAUTION_TIME = "cautionTime";
	private const string INCORRECT_SCORE = "incorrect";
	private const string ENEMY_KILL_FIELD = "enemyKill";
	private const string ENEMY_KILL_KEY = "enmId";
	private const string KILLORDER_FIELD = "killOrder";
	private const string KILLORDER_KEY = "num";
	private const string QUIZ_DIFFICULT_FIELD = "quizDifficult";
	private const string QUIZ_DIFFICULT_KEY = "ratio";
	private const string USE_SKILL_FIELD = "useSkill";
	private const string USE_SKILL_KEY = "turn";
	
	private const string KEY_SCORE = "scr";
	private const string KEY_ASSET_VER = "astVer";
	private const string TIMEATTACK_RANK_INFO = "taRankInfo";
	
	public float currentScore;				// 現在の残り時間。
	public float initScore;					// 開始時の残り時間。progress.limitTimeから取得。
	public float cautionTime;				// 制限時間がここの時間を切ったらカーソルで知らせる。 
	public float isExcellentScore;			// Excellent判定した時の、増減値
	public float inCorrectScore;			// Miss判定した時の、増減値
	public float deadCardScore;				// カードがdeadになった時の、増減値
	public int astVer = 1;
	public bool isAlreadyGetBonus = false;	// 当該タイムアタックの以降記録ボーナスをもらっているかどうか。
	
	/// <summary>
	/// Keys are "from,until" ranges written as text, e.g. "40,79"; GetAddTimeByQuiz parses them
	/// again on every lookup.
	/// </summary>
	public Dictionary<string, float> difficultScoreDict = new Dictionary<string, float>();	// クイズ難易度
	public Dictionary<int, float> useSkillScoreDict = new Dictionary<int, float>();			// 何ターン目でスキルを使ったかどうか
	/// <summary>
	/// Key 0 acts as the default that GetAddTimeByEnemyKill uses when an enemy id has no entry or a
	/// zero entry.
	/// </summary>
	public Dictionary<int, float> killEnemyScoreDict = new Dictionary<int, float>();		// Enemyidで倒したかどうか
	public Dictionary<int, float> killOrderScoreDict = new Dictionary<int, float>();		// 何体目の敵を倒したかどうか
	public List<TimeAttackRankInfo> rankInfoList = new List<TimeAttackRankInfo>();			// タイムアタックのランク情報リスト

	/// <summary>
	/// Separator between the two bounds of a difficultScoreDict key.
	/// </summary>
	private readonly char[] DELIMINATE_CHAR = new char[] { ',' };
	
	public override bool validateData()
	{
		return true;
	}
	
	/// <summary>
	/// Missing scalar keys read as 0. Each table is replaced only when its field is present, so an
	/// absent field keeps the previous table (empty on a new instance). Dictionary.Add throws on a
	/// repeated key, so the JSON must not list the same enmId, ratio, turn or num twice in one
	/// table.
	/// </summary>
	public override void json2Data(JSONObject jsonObj)
	{
		// 現在残り時間として
		this.initScore = jsonObj.GetFloat(TimeAttackQuestData.QUEST_LIMIT_TIME, 0f);
		// Starts the countdown at the full budget; from here on only currentScore is meant to
		// move.
		this.currentScore = this.initScore;
		
		this.isExcellentScore = jsonObj.GetFloat(TimeAttackQuestData.EXCELLENT_SCORE, 0f);
		this.deadCardScore = jsonObj.GetFloat(TimeAttackQuestData.CARD_DEAD_SCORE, 0f);
		this.cautionTime = jsonObj.GetFloat(QUEST_CAUTION_TIME, 0f);
		this.inCorrectScore = jsonObj.GetFloat(TimeAttackQuestData.INCORRECT_SCORE, 0f);
		if (jsonObj.HasField(TimeAttackQuestData.ENEMY_KILL_FIELD))
		{
			this.killEnemyScoreDict = new Dictionary<int, float>();
			JSONObject datas = jsonObj.GetField(TimeAttackQuestData.ENEMY_KILL_FIELD);
			IList lists = datas.list;
			for (int i = 0; i < lists.Count; i++)
			{
				int key = datas[i].GetInt(TimeAttackQuestData.ENEMY_KILL_KEY, 0);
				float scoreValue = datas[i].GetFloat(TimeAttackQuestData.KEY_SCORE, 0f);
				this.killEnemyScoreDict.Add(key, scoreValue);
			}
		}
		
		if (jsonObj.HasField(TimeAttackQuestData.QUIZ_DIFFICULT_FIELD))
		{
			this.difficultScoreDict = new Dictionary<string, float>();
			JSONObject datas = jsonObj.GetField(TimeAttackQuestData.QUIZ_DIFFICULT_FIELD);
			
			// GetJsonListCount turns a missing array into zero iterations.
			for (int i = 0; i < GetJsonListCount(datas); i++)
			{
				string key = datas[i].GetString(TimeAttackQuestData.QUIZ_DIFFICULT_KEY, string.Empty);
				float scoreValue = datas[i].GetFloat(TimeAttackQuestData.KEY_SCORE, 0f);
				this.difficultScoreDict.Add(key, scoreValue);
			}
		}
		
		if (jsonObj.HasField(TimeAttackQuestData.USE_SKILL_FIELD))
		{
			this.useSkillScoreDict = new Dictionary<int, float>();
			JSONObject datas = jsonObj.GetField(TimeAttackQuestData.USE_SKILL_FIELD);
			for(int i=0; i<GetJsonListCount(datas); i++)
			{
				int key = datas[i].GetInt(TimeAttackQuestData.USE_SKILL_KEY, 0);
				float scoreValue = datas[i].GetFloat(TimeAttackQuestData.KEY_SCORE, 0f);
				this.useSkillScoreDict.Add(key, scoreValue);
			}
		}
		
		if (jsonObj.HasField(TimeAttackQuestData.KILLORDER_FIELD))
		{
			this.killOrderScoreDict = new Dictionary<int, float>();
			JSONObject datas = jsonObj.GetField(TimeAttackQuestData.KILLORDER_FIELD);
			for (int i = 0; i < GetJsonListCount(datas); i++)
			{
				int key = datas[i].GetInt(TimeAttackQuestData.KILLORDER_KEY, 0);
				float scoreValue = datas[i].GetFloat(TimeAttackQuestData.KEY_SCORE, 0f);
				this.killOrderScoreDict.Add(key, scoreValue);
			}
		}

		if (jsonObj.HasField(TimeAttackQuestData.TIMEATTACK_RANK_INFO))
		{
			this.rankInfoList = new List<TimeAttackRankInfo>();
			JSONObject datas = jsonObj.GetField(TimeAttackQuestData.TIMEATTACK_RANK_INFO);
			for(int i=0; i<GetJsonListCount(datas); i++)
			{
				TimeAttackRankInfo rankInfo = new TimeAttackRankInfo();
				rankInfo.json2Data(datas[i]);
				this.rankInfoList.Add(rankInfo);
			}
		}
		
		// Passes 0, not the field's initial 1, as the fallback when astVer is absent.
		this.astVer = jsonObj.GetInt(KEY_ASSET_VER, 0);
	}
	
	/// <summary>
	/// Returns 0 when the node carries no array, so the calling loops run zero times.
	/// </summary>
	private int GetJsonListCount(JSONObject json)
	{
		var lists = json.list;
		if (lists == null)
			return 0;
		
		return lists.Count;
	}

	public float GetInitScore()
	{
		return this.initScore;
	}
	
	public float GetAddTimeByExellent()
	{
		return this.isExcellentScore;
	}
	
	public float GetInCorrectScore()
	{
		return this.inCorrectScore;
	}
	
	public float GetAddTimebyDeadCard()
	{
		return this.deadCardScore;
	}
	
	/// <summary>
	/// Scans the ranges in dictionary enumeration order and returns the bonus of the first range
	/// whose inclusive bounds contain difficulty. With the dummy table, difficulty 50 matches
	/// "40,79" and yields 3, and 79 also yields 3. A range whose first or second part is not an
	/// integer is skipped, and no match returns 0.
	/// </summary>
	public float GetAddTimeByQuiz(int difficulty)
	{
		foreach (var kvp in this.difficultScoreDict)
		{
			string[] difficultArray = kvp.Key.Split(DELIMINATE_CHAR);
			int until;
			int from;
			bool hasFrom = int.TryParse(difficultArray[0], out from);
			bool hasUntil = int.TryParse(difficultArray[1], out until);
			if (hasFrom)
			{
				if (hasUntil && (from <= difficulty && difficulty <= until))
				{
					return kvp.Value;
				}
			}
		}
		return 0f;
	}
	
	/// <summary>
	/// Looks up the exact enemy id first and, if that gives 0 (absent or stored as 0), falls back
	/// to the entry under key 0. With the dummy table, which only has 0 → 4, every enemy yields 4.
	/// </summary>
	public float GetAddTimeByEnemyKill(int enemyID)
	{
		float time = 0f;
		this.killEnemyScoreDict.TryGetValue(enemyID, out time);
		// APIに送られているのが■だった際とか
		if (time == 0f) this.killEnemyScoreDict.TryGetValue(0, out time);
		return time;
	}
	
	/// <summary>
	/// Returns the bonus for the num-th defeated enemy, or 0 when that position has no entry; with
	/// the dummy table, 2 gives 5 and 1 gives 0.
	/// </summary>
	public float GetAddTimeByKillOrder(int num)
	{
		float time = 0f;
		this.killOrderScoreDict.TryGetValue(num, out time);
		return time;
	}
	
	/// <summary>
	/// Returns the score for using a skill on the given turn, or 0 when none is listed; the dummy
	/// table gives 10 + turn for turns 1 to 20, e.g. turn 3 gives 13.
	/// </summary>
	public float GetScoreBySkillTurn(int turn)
	{
		float score = 0f;
		this.useSkillScoreDict.TryGetValue(turn, out score);
		return score;
	}
	
	/// <summary>
	/// Fills the tables with fixed sample values instead of parsing JSON. It replaces the four
	/// dictionaries but leaves currentScore, cautionTime, inCorrectScore and rankInfoList as they
	/// were.
	/// </summary>
	public void CreateDummyData()
	{
		this.initScore = 180f;
		this.isExcellentScore = 3f;
		this.deadCardScore = -10f;
		
		this.difficultScoreDict = new Dictionary<string, float>();
		this.difficultScoreDict.Add("80,100", 0f);
		this.difficultScoreDict.Add("40,79", 3f);
		this.difficultScoreDict.Add("20,39", 6f);
		this.difficultScoreDict.Add("0,19", 9f);
		
		this.useSkillScoreDict = new Dictionary<int, float>();
		for (int i = 1; i <= 20; i++)
		{
			this.useSkillScoreDict.Add(i, 10f+i);
		}
		
		this.killEnemyScoreDict = new Dictionary<int, float>();
		this.killEnemyScoreDict.Add(0, 4f);
		
		this.killOrderScoreDict = new Dictionary<int, float>();
		this.killOrderScoreDict.Add(2, 5f);
		this.killOrderScoreDict.Add(3, 8f);
	}
	
	/// <summary>
	/// One rank tier of the time attack, with its character image, rank icon, voice and gradeScore;
	/// each field falls back to 0 or an empty string when its key is absent.
	/// </summary>
	public class TimeAttackRankInfo : AbstractData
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
			this.id = jsonObj.GetInt(TimeAttackQuestData.TimeAttackRankInfo.RANK_INDEX, 0);
			this.charaImage = jsonObj.GetString(TimeAttackQuestData.TimeAttackRankInfo.CHARA_IMAGE, string.Empty);
			this.rankImage = jsonObj.GetString(TimeAttackQuestData.TimeAttackRankInfo.RANK_IMAGE, string.Empty);
			this.voice = jsonObj.GetString(TimeAttackQuestData.TimeAttackRankInfo.VOICE, string.Empty);
			this.gradeScore = jsonObj.GetFloat(TimeAttackQuestData.TimeAttackRankInfo.GRADE_SCORE_NUM, 0f);
		}
	}
}
