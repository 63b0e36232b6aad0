/*
 * After the animation, asks DeckManager to revive cards that match the skill's attribute mask,
 * restoring HP from paramType, param and param2. The routine then waits one second and calls
 * onEnd.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// サポーターアクション蘇生
/// </summary>
public class SupporterBattleActionResurrection : SupporterActionBase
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

        // The last argument is passed as null.
        EL_Singleton<DeckManager>.GetInstance().ResurrectionWithRecoverHp(skill.MakeAttributeBit(), skill.paramType, skill.param, skill.param2, null);

        yield return new WaitForSeconds(1.0f);

        if (onEnd != null)
        {
            onEnd();
        }
    }


    #endregion
}
