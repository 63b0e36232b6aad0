/*
 * Plays the supporter animation, choosing the zero-position variant in the quiz event play type.
 * It then passes the skill's attribute mask, health and attack values, up-limit and turn count to
 * DeckManager as a party power-up. A turn value of -1 is sent as endless. The routine waits 0.3 s
 * and then calls onEnd.
 */
using UnityEngine;
using System.Collections;

public class SupporterBattleActionPowerUp : SupporterActionBase
{
    #region Protected Method

    protected override IEnumerator ActionRoutine(float delay, System.Action onEnd)
    {
        yield return new WaitForSeconds(delay);

        // 演出完了待機
        if (this.BundleCtrl != null)
        {
            bool isWait = true;
            // Only the animation call differs by mode. Both callbacks clear the same flag, which
            // is then polled every frame.
            if (IsPlayRoutineZeroPosition() == true)
            {
                this.BundleCtrl.PlayZeroPosition(() => { isWait = false; }, false, true);
            }
            else
            {
                this.BundleCtrl.Play(() => { isWait = false; });
            }
            while (isWait)
            {
                yield return null;
            }
        }

        SkillData skillData = Param.skillData;

        // Party members are selected by the attribute bit mask that the skill data builds.
        int targetAttr = skillData.MakeAttributeBit(); // 作成
        int healthUpParam = skillData.param;
        int attackUpParam = skillData.param2;
        int powerUpParamType = skillData.paramType;
        int powerUpTurn = skillData.param3; //バトル終了時までなら -1
        int upMax = skillData.param4;

        // For example, param3 = -1 gives isEndless true, while param3 = 3 passes 3 turns with
        // isEndless false.
        bool isEndless = (powerUpTurn == -1);
        EL_Singleton<DeckManager>.I.SetupSpecialPowerUpParty(
                targetAttr, powerUpParamType, healthUpParam, attackUpParam,
                upMax, powerUpTurn, isEndless, false); // 重複時リセットするかフラグ
        // A shorter hold than the other supporter actions before onEnd.
        yield return new WaitForSeconds(0.3f);

        if (onEnd != null)
        {
            onEnd();
        }
    }

    /// <summary>
    /// ゼロポジション演出を特別に開始するか判定する
    /// </summary>
    /// <returns>ゼロポジ演出する場合はtrue</returns>
    private bool IsPlayRoutineZeroPosition()
    {
        GameManager gm = EL_Singleton<GameManager>.GetInstance();

        // With no GameManager the normal animation is used.
        if (gm == null) { return false; }

        Consts.EVENT_DUNGEON_PLAY_TYPE playType = gm.GetEventDungeonPlayType();

        // CORRECT_QUIZ_FOR_USE_SKILL is the only play type that selects the zero-position
        // animation.
        if (playType == Consts.EVENT_DUNGEON_PLAY_TYPE.CORRECT_QUIZ_FOR_USE_SKILL)
        {
            // 正解肯定クイズで必殺技を使用した時
            return true;
        }

        return false;
    }

    #endregion
}
