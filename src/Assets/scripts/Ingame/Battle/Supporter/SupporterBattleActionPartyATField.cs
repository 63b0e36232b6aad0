/*
 * Plays the supporter animation, then gives every card in Param.targetCardList a unit effect and a
 * party attack field built from skill.param, paramType, param2 and param3. After a one-second
 * pause it calls onEnd.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// パーティ攻撃フィールド設置アクション処理クラス
/// </summary>
public class SupporterBattleActionPartyATField : SupporterActionBase
{
    #region Protected Method


    /// <summary>
    /// アクション処理のオーバーライド
    /// </summary>
    /// <param name="delay">演出開始を待つ時間</param>
    /// <param name="onEnd">演出終了後のイベントハンドラ</param>
    /// <returns></returns>
    protected override IEnumerator ActionRoutine(float delay, System.Action onEnd)
    {
        yield return new WaitForSeconds(delay);

        // 演出完了待機
        if (this.BundleCtrl != null)
        {
            bool isWait = true;
            // The routine yields every frame until the Play callback fires. Without a BundleCtrl
            // it goes straight to the setup.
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

        // スキルデータ用にParamを退避
        SkillData skill = this.Param.skillData;            

        // ターゲットとなるユニットすべてにパーティ攻撃フィールド設置
        for ( int ci = 0; ci < this.Param.targetCardList.Length; ++ci) 
        {
            // The unit effect and the DeckManager field setup happen in the same pass for each
            // card.
            Card targetCard = this.Param.targetCardList[ci];
            //ユニットの演出
            targetCard.PartyATFiledEffect(skill.param);
            //パーティ攻撃フィールド設置
            EL_Singleton<DeckManager>.GetInstance().SetupSpecialPartyATFiled(targetCard, skill.param, skill.paramType, skill.param2, skill.param3);
        }

        // A fixed one-second hold after the setups before onEnd.
        yield return new WaitForSeconds(1.0f);

        if (onEnd != null)
        {
            onEnd();
        }
    }


    #endregion
}
