/*
 * Sets up a special panel skill before the animation, using a group ID and panel count from the
 * skill data. After the animation it prepares and triggers the special panel, waits one second and
 * calls onEnd.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// サポーターアクション    特殊パネルセットアップ    処理クラス
/// </summary>
public class SupporterBattleActionSpecialPanel : SupporterActionBase
{
    #region Protected Method

    /// <summary>
    ///アクション処理のオーバーライドメソッド
    /// </summary>
    /// <param name="delay">アクション開始を待つ間</param>
    /// <param name="onEnd">アクション終了後のイベントハンドラ</param>
    protected override IEnumerator ActionRoutine(float delay, System.Action onEnd)
    {
        yield return new WaitForSeconds(delay);

        // BundleのスキルパラメーターからIDを取得して処理を投げます
        int groupId = 0;
        int spPanelNum = 0;

        // Without skill data, group ID 0 and a panel count of 0 are sent.
        if (this.Param.skillData != null)
        {
            //一行目がパネルグループID
            groupId = this.Param.skillData.param;
            //二行目が配置するパネルの数
            spPanelNum = this.Param.skillData.param2;
        }
        //特殊パネルスキルのセットアップ
        EL_Singleton<QuizManager>.GetInstance().SetUpSpecialPanelSkillForGatlinHelp(groupId, spPanelNum);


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

        // 特殊パネル処理の準備（1秒）
        EL_Singleton<QuizManager>.GetInstance().PrepareSpecialPanelProcess(1.0f);

        // 特殊パネル発動
        EL_Singleton<QuizManager>.GetInstance().RequestInvokeCharSpecialPanel();

        // Preparation is given 1 s. This separate 1 s wait comes after the invoke request and
        // before onEnd.
        yield return new WaitForSeconds(1.0f);

        if (onEnd != null)
        {
            onEnd();
        }
    }

    #endregion
}
