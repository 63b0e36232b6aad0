using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// カードの状態・HP・属性・バフの参照
//-------------------------------------------------------------------
public partial class Card : Character
{
	//!< カードのデータ.
	public UserDeckData param;

	//!< 状態.
	public State state = State.None;
	public State state_backup = State.None;

	//!< 付与されているバフ.
	public List<Buff> buffs = new List<Buff>();

	//!< 死亡演出を済ませたか.
	public bool m_isDied;

	public void SetState(State _state)
	{
		state = _state;
	}

	public void SetStateBackup(State _state)
	{
		state_backup = _state;
	}

	public override bool IsDead()
	{
		if (param == null)
		{
			return true;
		}
		return (int)param.currentHp <= 0;
	}

	public override int GetAttr()
	{
		if (param == null)
		{
			return Consts.ATTR_NONE;
		}
		return param.attr;
	}

	public int GetSubAttr()
	{
		if (param == null)
		{
			return Consts.ATTR_NONE;
		}
		return param.GetSubAttribute();
	}

	public bool HasSubAttr()
	{
		return param != null && param.HasSubAttribute;
	}

	public override int GetHP()
	{
		if (param == null)
		{
			return 0;
		}
		return (int)param.currentHp;
	}

	public override int GetMaxHP()
	{
		if (param == null)
		{
			return 0;
		}
		return (int)param.health;
	}

	public override SkillData GetSpSkillData()
	{
		if (param == null)
		{
			return null;
		}
		return param.spSkillData;
	}

	//!< 指定の種類のバフ(最初の1つ).
	public Buff GetBuff(BuffType type)
	{
		if (buffs == null)
		{
			return null;
		}
		for (int i = 0; i < buffs.Count; i++)
		{
			if (buffs[i].type == type)
			{
				return buffs[i];
			}
		}
		return null;
	}

	//!< 指定の種類のバフ全て.
	public List<Buff> GetBuffs(BuffType type)
	{
		List<Buff> result = new List<Buff>();
		if (buffs == null)
		{
			return result;
		}
		for (int i = 0; i < buffs.Count; i++)
		{
			if (buffs[i].type == type)
			{
				result.Add(buffs[i]);
			}
		}
		return result;
	}

	//!< スタン中(行動できない).
	public bool IsStun()
	{
		return GetBuff(BuffType.Stun) != null;
	}
}
