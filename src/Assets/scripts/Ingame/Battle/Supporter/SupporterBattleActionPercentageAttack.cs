/*
 * After the animation finishes, registers a percentage attack with EnemyManager using skill.param
 * and param2, with a fixed 1 in the third argument. It then waits one second and calls onEnd.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// サポーターアクション百分比攻撃
/// </summary>
public class SupporterBattleActionPercentageAttack : SupporterActionBase
{
    #region Protected Method


    protected override IEnumerator ActionRoutine(float delay, System.Action onEnd)
    {
        yield return new WaitForSeconds(delay);

        // 演出完了待機
        if (this.BundleCtrl != null)
        {
            bool isWait = true;
            this.BundleCtrl.Play(() =>
            {
                isWait = false;
            }
            );
            while (isWait)
            {
                yield return 0;
            }
        }

        //パラメータの退避
        SkillData skill = this.Param.skillData;

        //スキル情報のセットアップ
        EL_Singleton<EnemyManager>.GetInstance().SetupSpecialSkillPercentageAttack(null, null, 1, skill.param, skill.param2);

        // The setup call only registers the attack. This wait is the only pacing before control
        // returns.
        yield return new WaitForSeconds(1.0f);

        if (onEnd != null)
        {
            onEnd();
        }
    }


    #endregion
}
