/*
 * Base for awake skills that count enemy kills and fire once the count reaches a threshold. Each
 * instance subscribes to the quest event mediator when constructed and unsubscribes in Destroy.
 * KillEnemy notifications raise m_killCount, and once IsExecutable turns true the skill marks its
 * executor dirty. The executor then calls Execute, which starts the subclass's _Execute coroutine
 * on the owner card. Subclasses set m_isProcess while they run and reduce the count by the kills
 * they used. The kill count is saved and restored through the integer value hooks, and it is reset
 * when the owner dies.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public abstract class AwakeSkill_KillEnemy : ActionAwakeSkill, IExecutableAwakeSkillOnKillEnemy, IQuestEventReciever {
    public AwakeSkill_KillEnemy(Card card, SkillData.AwakeCategory category, int index)
        : base(card, category, index)
    {
        QuestEventMediator mediator = null;
        if (EL_Singleton<QuestManager>.IsValid())
        {
            var questManager = EL_Singleton<QuestManager>.GetInstance();
            mediator = questManager.GetQuestEventMediator();
        }
        if (mediator != null)
        {
            mediator.AddReciever(this);
        }
    }

    public void Execute()
    {
        if (m_ownerCard == null || m_ownerCard.IsDead())
            return;

        m_ownerCard.StartCoroutine(_Execute());
    }

    protected virtual IEnumerator _Execute() { yield return null; }

    public bool IsExecutable()
    {
        if (m_ownerCard.IsDead())
            return false;

        DeckManager deckMan = EL_Singleton<DeckManager>.GetInstance();
        // A card that is the deck's escape card neither counts kills nor fires.
        if (deckMan == null || deckMan.GetEscapeCard() == m_ownerCard)
            return false;

        SkillData skillData = GetSkillData();
        if (skillData == null)
            return false;

        // skillData.param is the kill threshold. With param 3, the skill becomes executable on the
        // third counted kill.
        return (IsValid() && (m_killCount >= skillData.param));
    }

    public bool IsProcess() { return m_isProcess; }

    public void SetExecutor(ActionAwakeSkillExecutor<IExecutableAwakeSkillOnKillEnemy> executor) { m_executor = executor; }

    private void SetDirty()
    {
        if (m_executor == null)
            return;

        m_executor.SetDirty();
    }

    public void RecieveNotification(EventData data)
    {
        if (data.pattern != EventData.Pattern.KillEnemy)
            return;
        if (!IsValid())
            return;

        if (m_ownerCard.IsDead())
            return;

        DeckManager deckMan = EL_Singleton<DeckManager>.GetInstance();
        if (deckMan == null || deckMan.GetEscapeCard() == m_ownerCard)
            return;

        // Kills are counted only while the skill is unlocked, the owner is alive, and the owner is
        // not the escape card.
        ++m_killCount;

        if (IsExecutable())
            SetDirty();

    }

    private static readonly string KILL_COUNT_KEY = "COUNT";

    /// <summary>保存用：カードが持っている数値データ取得フック</summary>
    public override Dictionary<string, int> GetIntValues()
    {
        var ret = new Dictionary<string, int>();
        ret[KILL_COUNT_KEY] = m_killCount;
        return ret;
    }
    /// <summary>復元用：カードが持っている数値データを再設定する</summary>
    public override void SetIntValues(Dictionary<string, int> values)
    {
        if (values == null)
            return;
        // A missing key sets the count to 0, because TryGetValue writes the default value when the
        // lookup fails.
        values.TryGetValue(KILL_COUNT_KEY, out m_killCount);
    }


    public override void Destroy()
    {
        QuestEventMediator mediator = null;
        if (EL_Singleton<QuestManager>.IsValid())
        {
            var questManager = EL_Singleton<QuestManager>.GetInstance();
            mediator = questManager.GetQuestEventMediator();
        }
        if (mediator != null)
        {
            mediator.RemoveReciver(this);
        }
    }

    public override void OnDeath()
    {
        // Death discards progress toward the threshold. The executor then rescans, so a skill that
        // is no longer ready is not reported as ready.
        m_killCount = 0;

        if (m_executor == null)
            return;

        m_executor.SetDirty();
    }

    protected const float DEFAULT_EFFECT_TIME = 2.0f;
    protected const int MIN_UNIT_COUNT = 1;

    protected int m_killCount;
    protected bool m_isProcess;
    private ActionAwakeSkillExecutor<IExecutableAwakeSkillOnKillEnemy> m_executor;
}
