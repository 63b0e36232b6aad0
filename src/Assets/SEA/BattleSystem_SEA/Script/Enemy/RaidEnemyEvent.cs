using UnityEngine;

/// <summary>
/// アニメイベントクラス
/// </summary>
public class RaidEnemyEvent : MonoBehaviour 
{
    //イベントパラメータ
    private RaidEnemyEventInfo m_child;

    /// <summary>
    /// 親子付けする
    /// </summary>
    /// <param name="_child"></param>
    public void SetChild(RaidEnemyEventInfo _child)
    {
        m_child = _child;
    }

    /// <summary>
    /// イベント発動
    /// </summary>
    public void Play(int no)
    {
        if (m_child != null)
        {
            m_child.Play(no);
        }
    }

    /// <summary>
    /// 属性系のイベント発動
    /// </summary>
    public void PlayElement(int no)
    {
        if (m_child != null)
        {
            m_child.PlayElement(no);
        }
    }
}
