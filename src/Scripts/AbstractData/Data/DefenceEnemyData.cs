/*
 * Holds one defence-battle enemy parsed from JSON: id, hit points, movement symbol, difficulty and
 * active time window. Json2Data never sets roomID, isSceneOver or savedRouteNo, and it keeps the
 * earlier start or end time when a date is missing.
 */
using System;

/**
 * @file  DefenceEnemyData.cs
 * @brief 防衛戦のモンスターのデータ.
 */
public class DefenceEnemyData : AbstractData
{
	public enum SymbolType
	{
		BOSS	= 1,	// ボス
		SKY,			// 飛行
		LAND,			// 陸上
		LAND_RARE,		// クイック（旧称：レア）
	};
	public enum DifficultType
	{
		EASY	= 1,	// かんたん
		NORMAL,			// 普通
		HARD,			// 難しい
		VERY_HARD,		// ムズカシイ
		HELL,			// 超ムズカシイ
		MAX,			// MAX
		/// <summary>
		/// NUM aliases HELL (5), the count of difficulties from EASY to HELL, while MAX is 6.
		/// </summary>
		NUM = HELL,
	};

	public int enemyID;
	public long roomID;
	public int hp;
	public int maxHp;
	public SymbolType moveType;
	public DifficultType difficultType;
	public DateTime startTime;
	public DateTime endTime;
	public bool isSceneOver = false;
	public int savedRouteNo = 0;

	public DefenceEnemyData()
	{
	}

	public void Json2Data( JSONObject jsonObject )
	{
		enemyID = getJsonIntField(jsonObject, "esid", 0);
		hp = getJsonIntField(jsonObject, "hp", 0);
		maxHp = getJsonIntField(jsonObject, "maxhp", 0);
		// A missing "symbol" or "dfclt" casts 0, which names no member of either enum.
		moveType = (SymbolType)getJsonIntField(jsonObject, "symbol", 0);
		difficultType = (DifficultType)getJsonIntField(jsonObject, "dfclt", 0);

		{
			DateTime? start_time = getJsonDateTime(jsonObject, "startTime");
			if (start_time.HasValue)
			{
				this.startTime = start_time.Value;
			}
		}
		{
			DateTime? end_time = getJsonDateTime(jsonObject, "endTime");
			if (end_time.HasValue)
			{
				this.endTime = end_time.Value;
			}
		}
	}

	public void PrintData()
	{
	}

	public override bool validateData()
	{
		return true;
	}
}
