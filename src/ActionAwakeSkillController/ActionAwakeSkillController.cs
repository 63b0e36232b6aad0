/*
 * Builds and owns the awake-skill behaviour objects of one card, and runs their on-kill handling.
 * Either overload of InitializeActionAwakeSkill replaces the held list, after destroying whatever
 * it held before. The no-argument overload fills it from the card's data in a fixed category
 * order: Default, Advanced, then Exceed. The on-kill executor is created lazily by
 * IsNeedExecuteOnKillEnemy over the current list. ExecuteOnKillEnemy does nothing until that
 * happens. Every re-initialisation destroys the executor so that it is rebuilt over the new list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionAwakeSkillController {
    public ActionAwakeSkillController(Card card) { m_card = card;}

    public void Destroy()
    {
        ClearActionAwakeSkills();

        if (m_onKillEnemyExecutor != null)
        {
            m_onKillEnemyExecutor.Destroy();
            m_onKillEnemyExecutor = null;
        }
    }

    /// <summary>
    /// Forwards death to every non-null skill. The list is kept, so the skills stay alive until
    /// Destroy or re-initialisation.
    /// </summary>
    public void OnDeath()
    {
        if (m_actionAwakeSkillList == null || m_actionAwakeSkillList.Count == 0)
            return;

        int count = m_actionAwakeSkillList.Count;
        for (int i = 0; i < count; ++i)
        {
            if (m_actionAwakeSkillList[i] == null)
                continue;

            m_actionAwakeSkillList[i].OnDeath();
        }
    }

    public List<ActionAwakeSkill> GetActionAwakeSkillList() { return m_actionAwakeSkillList; }

    /// <summary>
    /// 渡されたリストを加工せずに管理する
    /// </summary>
    public void InitializeActionAwakeSkill(List<ActionAwakeSkill> actionAwakeSkillList)
    {
        // Destroys the skills and the executor of the previous list before the reference is
        // swapped, so none of them outlive the controller's ownership.
        ClearActionAwakeSkills();

        m_actionAwakeSkillList = actionAwakeSkillList;
    }

    /// <summary>
    /// 所持者情報(UserDeckData)から自分の情報を作成
    /// </summary>
    public void InitializeActionAwakeSkill()
    {
        if (m_card == null || m_card.param == null)
            return;

        // The list must exist because AddRange below appends to it. A list handed to the other
        // overload is held by reference and is cleared and refilled in place here.
        if (m_actionAwakeSkillList == null)
            m_actionAwakeSkillList = new List<ActionAwakeSkill>();

        ClearActionAwakeSkills();

        // スキルのデータから覚醒スキル効果インスタンスを取得
        UserDeckData param = m_card.param;
        
        // Each category contributes its skills in array order, so all Default skills come before
        // Advanced ones, which come before Exceed ones.
        m_actionAwakeSkillList.AddRange(CreateActionAwakeSkillList(param.AwakeSkills, SkillData.AwakeCategory.Default));
        m_actionAwakeSkillList.AddRange(CreateActionAwakeSkillList(param.GetAdvancedStatusSkills(), SkillData.AwakeCategory.Advanced));
        m_actionAwakeSkillList.AddRange(CreateActionAwakeSkillList(param.exceedAwakeSkills, SkillData.AwakeCategory.Exceed));
    }

    /// <summary>
    /// ActionAwakeSkillListを作るメソッド
    /// </summary>
    private List<ActionAwakeSkill> CreateActionAwakeSkillList(SkillData[] skillDataArray, SkillData.AwakeCategory category)
    {
        List<ActionAwakeSkill> actionSkillList = new List<ActionAwakeSkill>();
        if (skillDataArray == null || skillDataArray.Length == 0)
            return actionSkillList;
        
        int skillArrayCount = skillDataArray.Length;
        for (int i = 0; i < skillArrayCount; ++i)
        {
            // The index is the position inside this category's array, not in the combined list.
            // For example, with three entries where entry 1 has no matching type, the result holds
            // two skills with indices 0 and 2.
            ActionAwakeSkill actionSkill = CreateActionAwakeSkill(skillDataArray[i], category, i, null);
            if (actionSkill != null)
                actionSkillList.Add(actionSkill);
        }

        return actionSkillList;
    }

    /// <summary>
    /// 「覚醒スキル」の「処理」を作成する
    /// </summary>
    public ActionAwakeSkill CreateActionAwakeSkill(SkillData.AwakeCategory category, int index, Dictionary<string, int> intValues = null)
    {
        if (m_card == null || m_card.param == null)
            return null;

        // The skill created here is returned to the caller only and is not added to the held list.
        SkillData skillData = m_card.SearchAwakeSkill(category, index);
        if (skillData == null)
            return null;

        return CreateActionAwakeSkill(skillData, category, index, intValues);
    }

    /// <summary>「覚醒スキル」の「処理」を作成する</summary>
    private ActionAwakeSkill CreateActionAwakeSkill(SkillData skillData, SkillData.AwakeCategory category, int index, Dictionary<string, int> intValues = null)
    {
        if (skillData == null)
            return null;

        ActionAwakeSkill awakeSkill = null;

        //新規の覚醒スキルを作る際は、overrideするクラスを作り、ここにcaseを足して、コンストラクタを呼んで下さい
        switch ((SkillData.AwakeType)skillData.type)
        {
            case SkillData.AwakeType.KillEnemyRecover:
                awakeSkill = new AwakeSkill_KillEnemyRecover(m_card, category, index);
                break;

            case SkillData.AwakeType.KillEnemyDamageEnhance:
                awakeSkill = new AwakeSkill_KillEnemyDamageEnhance(m_card, category, index);
                break;

            case SkillData.AwakeType.KillEnemyChainProtection:
                awakeSkill = new AwakeSkill_KillEnemyChainProtection(m_card, category, index);
                break;

            case SkillData.AwakeType.KillEnemyChainBoost:
                awakeSkill = new AwakeSkill_KillEnemyChainBoost(m_card, category, index);
                break;

            case SkillData.AwakeType.KillEnemyHPReduce:
                awakeSkill = new AwakeSkill_KillEnemyHPReduce(m_card, category, index);
                break;
        }

        if (awakeSkill != null)
            awakeSkill.SetIntValues(intValues);

        return awakeSkill;
    }

    /// <summary>抱えているActionAwakeSkill達を開放する</summary>
    private void ClearActionAwakeSkills()
    {
        // The executor was built over this list, so it is destroyed first; the next
        // IsNeedExecuteOnKillEnemy call creates a fresh one.
        if (m_onKillEnemyExecutor != null)
        {
            m_onKillEnemyExecutor.Destroy();
            m_onKillEnemyExecutor = null;
        }

        if (m_actionAwakeSkillList == null || m_actionAwakeSkillList.Count == 0)
            return;

        int skillCount = m_actionAwakeSkillList.Count;
        for (int i = 0; i < skillCount; ++i )
        {
            if (m_actionAwakeSkillList[i] == null)
                continue;

            m_actionAwakeSkillList[i].Destroy();
        }

        m_actionAwakeSkillList.Clear();
    }

    /// <summary>敵を倒した時の覚醒スキル発動処理を実行する</summary>
    public Coroutine ExecuteOnKillEnemy()
    {
        // Returns null if IsNeedExecuteOnKillEnemy has not been called since the last
        // initialisation or clear.
        if (m_onKillEnemyExecutor == null || m_card == null)
            return null;

        return m_onKillEnemyExecutor.Execute(m_card);
    }

    public bool IsNeedExecuteOnKillEnemy()
    {
        // The executor captures the list reference as it is now, and is only rebuilt after
        // ClearActionAwakeSkills resets it.
        if (m_onKillEnemyExecutor == null)
            m_onKillEnemyExecutor = new AwakeSkillOnKillEnemyExecutor(m_actionAwakeSkillList);

        return m_onKillEnemyExecutor.IsNeedExecute();
    }

    /// <summary>
    /// May be null; every method that builds skills checks it together with its param before use.
    /// </summary>
    private Card m_card;

    private List<ActionAwakeSkill> m_actionAwakeSkillList;
    private AwakeSkillOnKillEnemyExecutor m_onKillEnemyExecutor;
}
