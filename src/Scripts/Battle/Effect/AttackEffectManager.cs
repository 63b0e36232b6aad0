using UnityEngine;

/// <summary>
/// 攻撃演出の管理（バトルスキル演出を再生したかを持つ）
/// </summary>
public class AttackEffectManager : EL_Singleton<AttackEffectManager>
{
	private bool m_isBattleSkillEffectPlayed;

	/// <summary>
	/// バトルスキル演出を再生したことを書き込む
	/// </summary>
	public void SetBattleSkillEffectPlayFlag()
	{
		m_isBattleSkillEffectPlayed = true;
	}
}
