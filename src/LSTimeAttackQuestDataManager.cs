/*
 * Saves and restores time-attack quest scoring state as a MsgPack string. MakeSaveString copies
 * each score value, the four score dictionaries and the rank list into a new
 * LSTimeAttackQuestData, then packs it. Parse unpacks one and copies the same fields into a new
 * TimeAttackQuestData. Both methods copy the same fields in the same way, so a field added to one
 * must be added to the other to survive a save.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using MsgPack;
using System.Text;

public class LSTimeAttackQuestData
{
	public float currentScore;
	public float initScore;
	public float cautionTime;
	public float isExcellentScore;
	public float inCorrectScore;
	public Dictionary<string, float> difficultScoreDict;
	public float deadCardScore;
	public Dictionary<int, float> useSkillScoreDict;
	public Dictionary<int, float> killEnemyScoreDict;
	public Dictionary<int, float> killOrderScoreDict;
	public bool isAlreadyGetBonus;
	/// <summary>
	/// The initializer gives a new instance an empty list, but MakeSaveString replaces it with its
	/// own copy.
	/// </summary>
	public List<TimeAttackQuestData.TimeAttackRankInfo> rankInfoList = new List<TimeAttackQuestData.TimeAttackRankInfo>();
}

public class LSTimeAttackQuestDataManager
{
	public static string MakeSaveString(TimeAttackQuestData tmp)
	{
		// A null record is saved as an empty string, which Parse turns back into null.
		if (tmp == null) {
			return string.Empty;
		}

		// TimeAttackQuestDataをLS保存用クラスへ変換
		LSTimeAttackQuestData data = new LSTimeAttackQuestData();

		data.currentScore = tmp.currentScore;
		data.initScore = tmp.initScore;
		data.cautionTime = tmp.cautionTime;
		data.isExcellentScore = tmp.isExcellentScore;
		data.inCorrectScore = tmp.inCorrectScore;
		// Each dictionary is copied into a fresh one rather than shared with the live record. The
		// foreach requires the source dictionary to be non-null.
		data.difficultScoreDict = new Dictionary<string, float>();
		foreach(KeyValuePair< string, float > item in tmp.difficultScoreDict)
		{
			data.difficultScoreDict.Add(item.Key, item.Value);
		}
		data.deadCardScore = tmp.deadCardScore;
		data.useSkillScoreDict = new Dictionary<int, float>();
		foreach(KeyValuePair< int, float > item in tmp.useSkillScoreDict)
		{
			data.useSkillScoreDict.Add(item.Key, item.Value);
		}
		data.killEnemyScoreDict = new Dictionary<int, float>();
		foreach(KeyValuePair< int, float > item in tmp.killEnemyScoreDict)
		{
			data.killEnemyScoreDict.Add(item.Key, item.Value);
		}
		data.killOrderScoreDict = new Dictionary<int, float>();
		foreach(KeyValuePair< int, float > item in tmp.killOrderScoreDict)
		{
			data.killOrderScoreDict.Add(item.Key, item.Value);
		}
		data.isAlreadyGetBonus = tmp.isAlreadyGetBonus;
		// The rank list is new, but its entries are added as they are, with no per-entry
		// conversion, so TimeAttackRankInfo itself is what gets packed.
		data.rankInfoList = new List<TimeAttackQuestData.TimeAttackRankInfo>();
		foreach (TimeAttackQuestData.TimeAttackRankInfo tmpRankInfo in tmp.rankInfoList)
		{
			data.rankInfoList.Add(tmpRankInfo);
		}

		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		return packer.PackAndStringizing(data);
	}

	public static TimeAttackQuestData Parse(string str)
	{
		if (String.IsNullOrEmpty(str)) {
			return null;
		}

		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		// The string must come from MakeSaveString; GetBytes turns it back into the bytes that
		// Unpack reads.
		LSTimeAttackQuestData data = packer.Unpack<LSTimeAttackQuestData>(packer.GetBytes(str));

		// LS保存用クラスをTimeAttackQuestDataへ変換.
		TimeAttackQuestData timeAttackQuestData = new TimeAttackQuestData();
		timeAttackQuestData.currentScore = data.currentScore;
		timeAttackQuestData.initScore = data.initScore;
		timeAttackQuestData.cautionTime = data.cautionTime;
		timeAttackQuestData.isExcellentScore = data.isExcellentScore;
		timeAttackQuestData.inCorrectScore = data.inCorrectScore;
		// Parse rebuilds every dictionary and the rank list the same way MakeSaveString did, so
		// the returned object shares no collection instances with the unpacked one.
		timeAttackQuestData.difficultScoreDict = new Dictionary<string, float>();
		foreach(KeyValuePair< string, float > item in data.difficultScoreDict)
		{
			timeAttackQuestData.difficultScoreDict.Add(item.Key, item.Value);
		}
		timeAttackQuestData.deadCardScore = data.deadCardScore;
		timeAttackQuestData.useSkillScoreDict = new Dictionary<int, float>();
		foreach(KeyValuePair< int, float > item in data.useSkillScoreDict)
		{
			timeAttackQuestData.useSkillScoreDict.Add(item.Key, item.Value);
		}
		timeAttackQuestData.killEnemyScoreDict = new Dictionary<int, float>();
		foreach(KeyValuePair< int, float > item in data.killEnemyScoreDict)
		{
			timeAttackQuestData.killEnemyScoreDict.Add(item.Key, item.Value);
		}
		timeAttackQuestData.killOrderScoreDict = new Dictionary<int, float>();
		foreach(KeyValuePair< int, float > item in data.killOrderScoreDict)
		{
			timeAttackQuestData.killOrderScoreDict.Add(item.Key, item.Value);
		}
		timeAttackQuestData.isAlreadyGetBonus = data.isAlreadyGetBonus;
		timeAttackQuestData.rankInfoList = new List<TimeAttackQuestData.TimeAttackRankInfo>();
		foreach (TimeAttackQuestData.TimeAttackRankInfo tmpRankInfo in data.rankInfoList)
		{
			timeAttackQuestData.rankInfoList.Add(tmpRankInfo);
		}

		return timeAttackQuestData;
	}
}
