/*
 * Chooses an enemy's next state. GetNextStateID walks the state list in order and returns the id
 * of the first state whose priority is below curPrio and whose condition passes. It returns -1
 * when the data is missing or no state qualifies, so list order decides between several
 * candidates. CheckNextState applies the use limit and the special-skill restriction, then
 * compares per-type values using the condition's operator.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// エネミー状態の条件チェック
/// </summary>
public class EnemyStateCondition
{
    // 親
    Enemy m_parent;


    // 初期化
    public void Initialize(Enemy _parent)
    {
        m_parent = _parent;
    }

    // 状態を判定する
    public int GetNextStateID(int curPrio, EnemyStateData _data, bool isUsedSpSkill)
    {
        if (_data == null || _data.m_stateList == null) return -1;

        foreach (EnemyStateData.StateData stateData in _data.m_stateList)
        {
            // The comparison is strict: with curPrio 3, only states with priority 2 or lower
            // qualify.
            if ((curPrio > stateData.priority) && CheckNextState(stateData, isUsedSpSkill))
            {
                return stateData.id;
            }
        }
        return -1;
    }

    #region Utility
    // 次の状態に行けるかの判定
    bool CheckNextState(EnemyStateData.StateData _data, bool isUsedSpSkill)
    {
        // 上限チェック
        if ((_data.condData.maxCnt >= 0) && (_data.count >= _data.condData.maxCnt))
        {
            // A negative maxCnt means no limit; with maxCnt 2, a state already counted twice is
            // rejected.
            return false;
        }

        // After a special skill was used, only SS_FAST_COUNTER conditions can pass.
        if (isUsedSpSkill && _data.condData.type != EnemyStateData.ConditionData.Type.SS_FAST_COUNTER)
        {
            return false;
        }

        int left = 0, right = _data.condData.val;
        switch (_data.condData.type)
        {
            case EnemyStateData.ConditionData.Type.HP_PERCENT:
                left = m_parent.param.currentHp;
                // With hp 1000 and val 30, right is 300, so LESS_EQ passes at 300 HP or below;
                // fractions are truncated.
                right = (int)(m_parent.param.hp * (_data.condData.val / 100f));
                break;

            case EnemyStateData.ConditionData.Type.PREV_DAMAGE:
                left = m_parent.GetTurnDamage();
                right = _data.condData.val;
                break;

            // EQUAL passes if skill id val was used this turn, and NOT_EQ if it was not. Any other
            // operator fails. All three cases return here, skipping the operator compare.
            case EnemyStateData.ConditionData.Type.USED_SKILL:
                right = _data.condData.val;
                left = -1;
                List<int> usedSkillList = m_parent.GetTurnUsedSkill();
                if (_data.condData.op == EnemyStateData.ConditionData.Operator.EQUAL)
                {
                    foreach (int skillId in usedSkillList)
                    {
                        if (skillId == right)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else if (_data.condData.op == EnemyStateData.ConditionData.Operator.NOT_EQ)
                {
                    foreach (int skillId in usedSkillList)
                    {
                        if (skillId == right)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    return false;
                }

            // Left stays 0 and right stays val, so for example EQUAL passes only when val is 0.
            case EnemyStateData.ConditionData.Type.DESTROY:
                break;
            // EQUAL and NOT_EQ work as in USED_SKILL. Other operators break out and compare left
            // -1 against val below.
            case EnemyStateData.ConditionData.Type.SS_FAST_COUNTER:
                right = _data.condData.val;
                left = -1;
                List<int> usedSkillList2 = m_parent.GetTurnUsedSkill();
                if (_data.condData.op == EnemyStateData.ConditionData.Operator.EQUAL)
                {
                    foreach (int skillId in usedSkillList2)
                    {
                        if (skillId == right)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else if (_data.condData.op == EnemyStateData.ConditionData.Operator.NOT_EQ)
                {
                    foreach (int skillId in usedSkillList2)
                    {
                        if (skillId == right)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                break;

            // Unknown condition types never pass.
            default: return false;
        }


        switch (_data.condData.op)
        {
            case EnemyStateData.ConditionData.Operator.EQUAL: return (left == right);
            case EnemyStateData.ConditionData.Operator.NOT_EQ: return (left != right);
            case EnemyStateData.ConditionData.Operator.GREATER: return (left > right);
            case EnemyStateData.ConditionData.Operator.GREATER_EQ: return (left >= right);
            case EnemyStateData.ConditionData.Operator.LESS: return (left < right);
            case EnemyStateData.ConditionData.Operator.LESS_EQ: return (left <= right);

            default: return false;
        }
    }
    #endregion
}
