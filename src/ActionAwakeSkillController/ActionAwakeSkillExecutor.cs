/*
 * Generic base for an executor that takes a card's awake skill list, keeps only the skills
 * implementing T, and runs them. The constructor filters the list once by type, and subclasses
 * implement Execute and IsNeedExecute. The dirty flag and the cached flag let IsNeedExecute skip
 * rescanning until SetDirty is called.
 */
using System.Collections.Generic;

using UnityEngine;

public abstract class ActionAwakeSkillExecutor<T> where T : class {
    public ActionAwakeSkillExecutor(List<ActionAwakeSkill> actionAwakeSkillList)
    {
        if (actionAwakeSkillList == null)
            return;

        List<T> executableList = CreateExecutableList(actionAwakeSkillList);

        // When the filtered result is empty, the field initializer's empty list stays in place, so
        // the field is not null after construction.
        if (executableList != null && executableList.Count > 0)
        {
            m_ExecutableList = executableList;
        }

        m_isDirty = true;
    }

    public virtual void Destroy()
    {
        m_ExecutableList = null;
    }

    public void SetDirty() { m_isDirty = true; }

    public abstract Coroutine Execute(MonoBehaviour mono);
    public abstract bool IsNeedExecute();
    
    protected bool HasExecutableSkill()
    {
        return (m_ExecutableList != null && m_ExecutableList.Count > 0);
    }

    private List<T> CreateExecutableList(List<ActionAwakeSkill> actionAwakeSkillList)
    {
        if (actionAwakeSkillList == null || actionAwakeSkillList.Count == 0)
            return null;

        List<T> list = new List<T>();
        int count = actionAwakeSkillList.Count;
        for (int i = 0; i < count; ++i)
        {
            // The as cast drops every skill that does not implement T.
            T skillOnKilled = actionAwakeSkillList[i] as T;
            if (skillOnKilled != null)
                list.Add(skillOnKilled);
        }

        return list;
    }

    protected List<T> m_ExecutableList = new List<T>();
    protected bool m_cacheExecutableFlag = false;
    protected bool m_isDirty = true;
}
