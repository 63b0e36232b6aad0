/*
 * Slows every living target that is not already slowed by the skill's param, refreshes its
 * attack-turn display, plays the slow effect, then ends immediately.
 */
using UnityEngine;

public class SupporterBattleSPActionSlowly : SupporterSPActionBase
{
    protected override void OnSPAction(string[] commands)
    {
        var skillData = Param.skillData;

        foreach (var enemy in Param.targetEnemyList)
        {
            if (enemy.IsDead() || enemy.IsAbnormalStatus(Enemy.Status.Slowly))
            {
                continue;
            }

            enemy.SetSlowly(skillData.param);
            enemy.RefreshAttackTurnSpr();
            enemy.PlaySlowlyEffect();
        }

        m_isSPActionEnd = true;
    }
}
