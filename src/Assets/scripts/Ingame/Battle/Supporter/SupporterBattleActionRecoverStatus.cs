/*
 * After the animation, optionally heals the party and optionally cures status ailments. Each step
 * depends on its own parameter. The routine then waits one second and calls onEnd.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// サポーター状態異常回復
/// </summary>
public class SupporterBattleActionRecoverStatus : SupporterActionBase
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

        SkillData skill = this.Param.skillData;

        // SkillData.paramが正の場合のみ回復処理
        if (skill.param > 0)
        {
            // The amount is skill.param, interpreted by paramType and limited to the attribute
            // mask. A value of 0 or less skips healing entirely.
            EL_Singleton<DeckManager>.GetInstance().RecoverParty(skill.paramType, skill.param, skill.MakeAttributeBit(), true);
        }

        // The cure is independent of the heal: it runs for any param2 of 0 or more, so a skill can
        // cure without healing.
        if (skill.param2 >= 0)
        {
            EL_Singleton<DeckManager>.GetInstance().SetupSpecialRecoverStatus(skill.param2);
        }

        yield return new WaitForSeconds(1.0f);

        if (onEnd != null)
        {
            onEnd();
        }
    }
    

    #endregion
}
