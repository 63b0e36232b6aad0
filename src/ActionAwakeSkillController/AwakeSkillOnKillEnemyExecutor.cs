/*
 * Runs a card's kill-enemy awake skills one after another inside a coroutine. The constructor
 * registers this executor with each filtered skill, so a skill can mark it dirty once its kill
 * count makes it executable. IsNeedExecute then rescans and caches whether any skill is ready, and
 * Execute starts the sequence on the given MonoBehaviour.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class AwakeSkillOnKillEnemyExecutor : ActionAwakeSkillExecutor<IExecutableAwakeSkillOnKillEnemy> {
    public AwakeSkillOnKillEnemyExecutor(List<ActionAwakeSkill> actionAwakeSkillList)
        : base(actionAwakeSkillList) {
        if (m_ExecutableList == null || m_ExecutableList.Count == 0)
            return;

        int count = m_ExecutableList.Count;
        for (int i = 0; i < count; ++i)
        {
            m_ExecutableList[i].SetExecutor(this);
        }
    }

    public override Coroutine Execute(MonoBehaviour mono)
    {
        if (mono == null)
            return null;

        if (m_ExecutableList == null || m_ExecutableList.Count == 0)
            return null;

        // The cached flag is cleared before running, so IsNeedExecute reports false until some
        // skill calls SetDirty again.
        m_cacheExecutableFlag = false;
        return mono.StartCoroutine(_Execute());
    }

    private IEnumerator _Execute()
    {
        int count = m_ExecutableList.Count;
        for (int i = 0; i < count; ++i)
        {
            IExecutableAwakeSkillOnKillEnemy skill = m_ExecutableList[i];
            if (skill == null)
                continue;

            if (!skill.IsExecutable())
                continue;

            skill.Execute();
            // Waiting on IsProcess holds back the next skill until this skill's effect coroutine
            // has finished.
            while (skill.IsProcess())
                yield return null;
        }

        yield return null;
    }

    public override bool IsNeedExecute()
    {
        // If nothing has changed, or there are no skills, the previous answer is returned without
        // rescanning.
        if (!m_isDirty || !HasExecutableSkill())
        {
            m_isDirty = false;
            return m_cacheExecutableFlag;
        }

        m_cacheExecutableFlag = false;
        int count = m_ExecutableList.Count;
        for (int i = 0; i < count; ++i)
        {
            if (m_ExecutableList[i] == null)
                continue;

            if (m_ExecutableList[i].IsExecutable())
            {
                m_cacheExecutableFlag = true;
                break;
            }
        }

        m_isDirty = false;
        return m_cacheExecutableFlag;
    }
}
