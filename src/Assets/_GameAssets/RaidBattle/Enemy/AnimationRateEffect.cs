using UnityEngine;

/// <summary>
/// 死亡アニメーションの再生速度の割合(AIの setDeathAnimationRate)
/// 開始フレームから減速し、減速完了フレームから復帰開始フレームまで指定の割合、復帰完了フレームで等速に戻す
/// </summary>
public class AnimationRateEffect
{
    private float m_rate;
    private float m_slowStartFrame;
    private float m_slowFrame;
    private float m_returnStartFrame;
    private float m_returnFrame;
    private float m_animationLength = 0f;

    public AnimationRateEffect(float rate, float slowStartFrame, float slowFrame, float returnStartFrame, float returnFrame)
    {
        m_rate = rate;
        m_slowStartFrame = slowStartFrame;
        m_slowFrame = slowFrame;
        m_returnStartFrame = returnStartFrame;
        m_returnFrame = returnFrame;
    }

    /// <summary>対象アニメーションの長さ(秒)</summary>
    public void Initialize(float animationLength)
    {
        m_animationLength = animationLength;
    }

    /// <summary>再生率(0～1)での速度の割合</summary>
    public float GetAnimationRate(float normalizedTime)
    {
        float frame = normalizedTime * m_animationLength * RaidBattleConstants.BATTLE_TARGET_FPS;

        if (frame < m_slowStartFrame || frame >= m_returnFrame)
        {
            return 1.0f;
        }
        if (frame < m_slowFrame)
        {
            return Mathf.Lerp(1.0f, m_rate, (frame - m_slowStartFrame) / (m_slowFrame - m_slowStartFrame));
        }
        if (frame < m_returnStartFrame)
        {
            return m_rate;
        }
        return Mathf.Lerp(m_rate, 1.0f, (frame - m_returnStartFrame) / (m_returnFrame - m_returnStartFrame));
    }
}
