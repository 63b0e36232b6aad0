/*
 * Parses defence reward results into four optional parts: daily, total, per-score and team. Each
 * part is built only when its top-level key exists; otherwise its field stays null, or the score
 * list stays empty. The daily, total and team parts share the order, present and banner keys, and
 * only the daily part also reads a date.
 */
using System.Collections.Generic;
using System.Collections;

/*
 * @file  DefenceRewardData.cs
 * @brief 防衛報酬情報クラス.
 */
public class DefenceRewardData : AbstractData
{
	public DailyReward dailyData;
	public TotalReward totalData;
	public List<ScoreReward> scoreData = new List<ScoreReward>();
	public TeamReward teamData;

	public const string DAILY_REWARD = "defDayRwd";
	public const string TOTAL_REWARD = "defTtlRwd";
	public const string SCORE_REWARD = "defPsnlRwd";
	public const string TEAM_REWARD  = "defTeamRwd";
	/// <summary>
	/// These keys are read inside each reward block, and the block constant decides which top-level
	/// object they come from.
	/// </summary>
	public const string COMMON_ORDER = "order";
	public const string COMMON_PRESENT = "presentAdded";
	public const string COMMON_BANNER = "bannerImg";
	public const string SCORE_POINT  = "acp";
	public const string DAILY_DATE = "calcDate";


	//-----------------------------
	// 解析処理
	//-----------------------------

	public override void json2Data( JSONObject jsonObject )
	{
		//デイリー
		if(jsonObject.HasField(DAILY_REWARD)) 
		{
			dailyData = new DailyReward();
			JSONObject daily = jsonObject.GetField(DAILY_REWARD);
			dailyData.order = getJsonIntField(daily,COMMON_ORDER,0);
			// A missing key leaves isPresent false and order 0.
			dailyData.isPresent = getJsonBoolField(daily,COMMON_PRESENT,false);
			dailyData.bannerName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(daily,COMMON_BANNER),false);
			dailyData.date = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(daily,DAILY_DATE),false);
		}

		//トータル
		if(jsonObject.HasField(TOTAL_REWARD)) 
		{
			totalData = new TotalReward();
			JSONObject total = jsonObject.GetField(TOTAL_REWARD);
			totalData.order = getJsonIntField(total,COMMON_ORDER,0);
			totalData.isPresent = getJsonBoolField(total,COMMON_PRESENT,false);
			totalData.bannerName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(total,COMMON_BANNER),false);
		}

		//スコア
		if(jsonObject.HasField(SCORE_REWARD)) 
		{
			// Each score tier reads its threshold from "acp". Tiers are appended in JSON order and
			// are not sorted.
			ArrayList score = jsonObject.GetField(SCORE_REWARD).list;
			foreach (JSONObject obj in score) 
			{
				ScoreReward field_data = new ScoreReward();
				field_data.score = getJsonIntField(obj, SCORE_POINT, 0);
				field_data.isPresent = getJsonBoolField(obj, COMMON_PRESENT, false);
				field_data.bannerName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(obj,COMMON_BANNER),false);
				scoreData.Add(field_data);
			}
		}

		//チーム
		if(jsonObject.HasField(TEAM_REWARD)) 
		{
			// Unlike DailyReward, TeamReward.date is never filled here and stays null.
			teamData = new TeamReward();
			JSONObject team = jsonObject.GetField(TEAM_REWARD);
			teamData.order = getJsonIntField(team,COMMON_ORDER,0);
			teamData.isPresent = getJsonBoolField(team,COMMON_PRESENT,false);
			teamData.bannerName = convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(team,COMMON_BANNER),false);
		}
	}
	
	public override bool validateData()
	{
		return true;
	}

	//-----------------------------
	// テストメソッド
	//-----------------------------
	public virtual void print(){

	}

	//-----------------------------
	// 内部クラス
	//-----------------------------

	//デイリー報酬
	public class DailyReward
	{
		public int order;
		public bool isPresent;
		public string bannerName;
		public string date;
	}
	
	//トータル報酬
	public class TotalReward
	{
		public int order;
		public bool isPresent;
		public string bannerName;
	}
	
	//スコア報酬
	public class ScoreReward
	{
		public int score;
		public bool isPresent;
		public string bannerName;
	}
	
	//チーム報酬
	public class TeamReward
	{
		public int order;
		public bool isPresent;
		public string bannerName;
		public string date; 
	}
}
