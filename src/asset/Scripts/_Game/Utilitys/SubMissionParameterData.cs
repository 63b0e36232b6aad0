/*
 * Accumulates battle figures: a running damage total and two tallies of skill uses, one keyed by
 * skill type and one by skill id. IncrementSkillCount feeds both tallies, GetTotalSkillInvokeCount
 * sums the type tally, and the setters swap in whole dictionaries.
 */
using System;
using System.Collections.Generic;

public class SubMissionParameterData
{
	private int m_totalDamage;

	private Dictionary<int, int> m_skillCountDict = new Dictionary<int, int>();

	private Dictionary<int, int> m_skillIdCountDict = new Dictionary<int, int>();

	public Dictionary<int, int> GetSkillCountDict()
	{
		return this.m_skillCountDict;
	}

	public void SetSkillCountDict(Dictionary<int, int> _d)
	{
		this.m_skillCountDict = _d;
	}

	public Dictionary<int, int> GeSkillIdCountDict()
	{
		return this.m_skillIdCountDict;
	}

	public void SetSkillIdCountDict(Dictionary<int, int> _d)
	{
		this.m_skillIdCountDict = _d;
	}

	public int GetTotalDamage()
	{
		return this.m_totalDamage;
	}

	public void SetTotalDamage(int damage)
	{
		this.m_totalDamage = damage;
	}

	/// <summary>
	/// Adds one to both the type tally, keyed by the enum cast to int, and the id tally; a key is
	/// created at 1 on its first use.
	/// </summary>
	public void IncrementSkillCount(SkillData.Type t, int skillId)
	{
		int key = (int)t;
		if (this.m_skillCountDict.ContainsKey((int)t))
		{
			this.m_skillCountDict[key] = this.m_skillCountDict[key] + 1;
		}
		else
		{
			this.m_skillCountDict.Add((int)t, 1);
		}
		if (this.m_skillIdCountDict.ContainsKey(skillId))
		{
			this.m_skillIdCountDict[skillId] = this.m_skillIdCountDict[skillId] + 1;
		}
		else
		{
			this.m_skillIdCountDict.Add(skillId, 1);
		}
	}

	/// <summary>
	/// Sums the values of the type tally, so it equals the number of IncrementSkillCount calls
	/// since the last reset, unless a dictionary was set from outside.
	/// </summary>
	public int GetTotalSkillInvokeCount()
	{
		int num = 0;
		using (Dictionary<int, int>.Enumerator enumerator = this.GetSkillCountDict().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				KeyValuePair<int, int> current = enumerator.Current;
				num += current.Value;
			}
		}
		return num;
	}

	/// <summary>
	/// Clears only the type tally; the id tally and the damage total are kept.
	/// </summary>
	public void ResetSkillCountDict()
	{
		this.m_skillCountDict.Clear();
	}

	public void AddTotalDamage(int damage)
	{
		this.m_totalDamage += damage;
	}
}
