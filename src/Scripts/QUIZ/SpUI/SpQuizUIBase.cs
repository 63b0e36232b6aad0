/*
 * Base for the special quiz UI components. It declares the MoveType values and the abstract or
 * virtual hooks a quiz controller calls for the question, the entry, per-frame updates, result
 * effects, hiding and movement. It also stores callbacks and supplies default finish-wait times
 * and a background stretch for wide Android screens. Subclasses override RequestQuestion or
 * provide their own entry point, and report progress through IsFinishEnter, GetCorrectState and
 * GetTimeLimit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class SpQuizUIBase : MonoBehaviour
{
    public enum MoveType
    {
        Collect,
        InCollect,
        TimeOut,
        Hide,
        Max,
    }

    /////////////////////
    //    変数       //
    /////////////////////

    // 正解・ 不正解フラグ.
    protected Action              m_onCorrect;
    protected Action              m_onIncorrect;
    /// <summary>
    /// Set by SetCancelCallback and invoked from SpQuizUI.OnCancelPressed when not null.
    /// </summary>
    protected Action OnPressedCancel;

    #region Interface_Functions 各クイズのI/Fが同じなので, 抽象化(インターフェース)として継承先で定義させないと駄目な関数たち.

    /// <summary>
    /// クイズ窓 or クイズ枠処理.
    /// </summary>
    /// <param name="quizData"></param>
    /// <returns></returns>
    public virtual Quiz.Base RequestQuestion(List<QuizData> quizData)
    {
        // By default, no question object is returned.
        return null;
    }

    /// <summary>
    /// 回答パネル結果をクイズ窓上に表示するアニメーションを再生.
    /// </summary>
    /// <param name="correct">回答パネルの色で正解かどうかを判定し、当該エフェクトを再生</param>
    public abstract void PlayQuizResultAnimation(bool correct);

    public void SetCancelCallback(Action callback)
    {
        OnPressedCancel = callback;
    }

    /// <summary>
    /// クイズを隠す演出
    /// </summary>
    /// <param name="mode"></param>
    public abstract void HidePanelWindow(MoveType mode);
    /// <summary>
    /// クイズ枠全体を一気に演出し消す.
    /// </summary>
    /// <param name="mode"></param>
    public abstract void MoveSpQuizUI(MoveType mode, float time, float delay);

    public abstract void MoveSpQuestionUI(float offset_y, float time, float delay);

    /// <summary>
    /// SpQTEにパラメータを加える.
    /// </summary>
    /// <param name="param"></param>
    public virtual void SetGaugeParam(SingleQteData.GaugeParam param)
    {
         
    }

    /// <summary>
    /// クイズ開始演出が終わったかどうか
    /// </summary>
    /// <returns></returns>
    public abstract bool IsFinishEnter();
    public virtual void OnEntry()
    {

    }
    /// <summary>
    /// クイズ中
    /// </summary>
    public virtual void MainSpQuiz()
    {

    }

    /// <summary>
    /// 不正解音
    /// </summary>
    public virtual void PlayIncorrect()
    {

    }

    /// <summary>
    /// ゲージUIの更新
    /// </summary>
    public abstract void UpdateTimerGauge(float defTime, float currentTime);

    /// <summary>
    /// 正解状態の取得
    /// </summary>
    /// <returns></returns>
    public virtual Quiz.CorrectState GetCorrectState()
    {
        // By default the result stays unsettled; SpCountUpQuizUI overrides this to report Correct
        // once it ends.
        return Quiz.CorrectState.Unsettled;
    }

    /// <summary>
    /// 制限時間
    /// </summary>
    /// <returns></returns>
    public abstract float GetTimeLimit();

    public virtual float GetQuizProgressRate()
    {
        // Returns -1 unless overridden; neither shown subclass overrides it.
        return -1;
    }

    #endregion
    /// <summary>
    /// 正解/不正解を失敗時のコールバックを設定する.
    /// </summary>
    /// <param name="onCorrect"></param>
    /// <param name="onIncorrect"></param>
    public void SetOnAnswerCallback(Action onCorrect, Action onIncorrect)
    {
        m_onCorrect = onCorrect;
        // Calling this again replaces both stored callbacks.
        m_onIncorrect = onIncorrect;
    }
    /// <summary>
    /// Default waits of 0.3, 0.8, 0.3 and 0.4 seconds; SpCountUpQuizUI zeroes the first two.
    /// </summary>
    public virtual float FinishWaitShowStateTime
    {
        get
        {
            return 0.3f;
        }
    }
    public virtual float FinishWaitShowQuestionTime
    {
        get
        {
            return 0.8f;
        }
    }
    public virtual float FinishWaitUIHideTime
    {
        get
        {
            return 0.3f;
        }
    }
    public virtual float FinishWaitShowAnswerTime
    {
        get
        {
            return 0.4f;
        }
    }

    protected void AdjustWideTabletResolution(exSprite leftBG, exSprite rightBG)
    {
        // Only wide screens change: both backgrounds stretch 1.2 times and shift 194 outward, and
        // the right one keeps a negative x scale so it stays mirrored.
        if( Utils.getAndroidScreenType() == Utils.AndroidScreenType.WIDE )
        {
            leftBG.scale    = new Vector2( 1.2f, 1.0f );
            leftBG.offset   = new Vector2( -194f, 0.0f );

            rightBG.scale   = new Vector2( -1.2f, 1.0f );
            rightBG.offset  = new Vector2( 194f, 0.0f );
        }
    }

    public virtual bool IsEnabledAnswerSE
    {
        // Enabled by default; SpCountUpQuizUI turns it off.
        get { return true; }
    }
}
