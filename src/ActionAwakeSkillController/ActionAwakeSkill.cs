/*
 * Abstract base for an awake skill that acts during battle. It keeps the owning card, the skill's
 * awake category and its index in that card's skill list. Subclasses fetch their SkillData through
 * the owner card on each use, and call IsValid to check whether the card's current state unlocks
 * the skill. The save, restore, teardown and death hooks do nothing here; skills that hold state
 * override them.
 */
using System.Collections.Generic;

public abstract class ActionAwakeSkill {
    public SkillData.AwakeCategory Category { get { return m_category; } }
    public int Index { get { return m_index; } }

    /// <summary>保存用：カードが持っている数値データ取得フック</summary>
    public virtual Dictionary<string, int> GetIntValues() { return null; }
    /// <summary>復元用：カードが持っている数値データを再設定する</summary>
    public virtual void SetIntValues(Dictionary<string, int> values) { }
    /// <summary>活性解除</summary>
    public virtual void Destroy() { }

    public virtual void OnDeath() { }

    /// <summary>参照用のSkillDataを取得</summary>
    protected SkillData GetSkillData() { return m_ownerCard.SearchAwakeSkill(m_category, m_index); }

    protected ActionAwakeSkill(Card card, SkillData.AwakeCategory category, int index)
    {
        m_ownerCard = card;
        m_category = category;
        m_index = index;
    }

    /// <summary>正しいスキルかを決めるチェック処理</summary>
    protected bool IsValid()
    {
        if ((m_ownerCard == null) || ( m_ownerCard.param == null))
            return false;

        bool result = false;
        switch (m_category)
        {
            case SkillData.AwakeCategory.Default:
                // Default skills unlock by level. With awakeSkillLevel 2, indexes 0 and 1 are
                // valid and index 2 is not.
                result = (m_ownerCard.param.awakeSkillLevel > m_index);
                break;
            case SkillData.AwakeCategory.Advanced:
                result = (m_ownerCard.param.IsAdSSActiveFlag) || (m_ownerCard.param.IsAdvancedStatus);
                break;
            case SkillData.AwakeCategory.Exceed:
                // Exceed skills count as valid whenever the owner card and its param exist.
                result = true;
                break;
        }

        return result;
    }

    protected readonly Card m_ownerCard;                    // 管理対象カード(所持者)
    private readonly SkillData.AwakeCategory m_category;    // カテゴリ
    private readonly int m_index = -1;                      // 所持者カードのスキルリストインデックス
}
