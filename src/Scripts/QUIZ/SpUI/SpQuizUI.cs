/*
 * Shows a standard special quiz. RequestQuestion takes the first QuizData and resets the time bar.
 * SetupQuestion then builds the question object through QuizManager, places it under the quiz
 * locator, fills the genre and difficulty texts and enables answers. Afterwards the panel plays
 * "In", the deck moves, and the question text types out one character at a time through an iTween
 * value. The caller feeds time into UpdateTimerGauge against GetTimeLimit and drives the result
 * effects and the panel, deck and frame movement with MoveType values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SpQuizUI : SpQuizUIBase
{
    /////////////////////
    //   SerializeField    //
    /////////////////////

    // テキスト
    [SerializeField]
    private SysFontText m_questionText;

    // タイムバー
    [SerializeField]
    private GameObject m_timeBar;
    [SerializeField]
    private exSprite m_timeBarSprite;
    [SerializeField]
    private GameObject m_timeBarHiLight;

    // 答え.
    [SerializeField]
    private GameObject m_answerWindow;

    // 画面内銀枠
    [SerializeField]
    private GameObject m_panelWindow;

    // クイズの難易度とかのデフォルトの窓.
    [SerializeField]
    private GameObject m_defaultPanel;

    // チェンジキャラクラス.
    [SerializeField]
    private GameObject m_changeCharaPanel;

    // 難しさと、ジャンルの表示.
    [SerializeField]
    private SysFontText m_difficultyText;
    [SerializeField]
    private SysFontText m_genreText;
    [SerializeField]
    private SysFontText m_timeText;

    // 正解時
    [SerializeField]
    private GameObject m_correctEffect;
    [SerializeField]
    private Animation m_correctAnimation;
    // 不正解時
    [SerializeField]
    private GameObject m_inCorrectEffect;
    [SerializeField]
    private Animation m_inCorrectAnimation;

    // クイズ枠
    [SerializeField]
    private GameObject m_scrollRoot;
    [SerializeField]
    private GameObject m_quizLocator;

    /////////////////////
    //      変数       //
    /////////////////////
    string m_questionStr;

    // クイズ
    private QuizData m_quizData;

    // ターゲット
    private TargetArea m_targetArea;
    private SelectionChara[] m_selectionCharas;
    private TargetChara[] m_targetCharas;
    private int m_blankNum;
    private char[] m_lostCharas;
    private int[] m_blankPositions;

    public SpQuizUI()
    {
    
    }

    /////////////////////
    //   入力系処理     //
    /////////////////////

    /// <summary>
    /// クイズ窓 or クイズ枠処理.
    /// </summary>
    /// <param name="quizDataList"></param>
    /// <returns></returns>
    public override Quiz.Base RequestQuestion(List<QuizData> quizDataList)
    {
        // Only the first element is used; an empty list throws on this index.
        m_quizData = quizDataList[0];

        // 生成されたクイズの挙動.
        Quiz.Base question_obj = null;

        // 制限時間をリセット.
        m_timeBarSprite.width = 16;
		// The bar's reset scale holds until the first UpdateTimerGauge call rescales it against a
		// maximum of 9.5.
		m_timeBar.transform.localScale = new Vector3(18.75f, 1f, 1f);
        Utils.DeactivateChildren(m_timeBar, true);

        // 窓デフォルト処理.
        question_obj = SetupQuestion(m_quizData, m_quizData == null ? 0 : m_quizData.type);

		// Stopping tweens and zeroing the position puts the panel back in place after any earlier
		// move before "In" plays.
		iTween.Stop(m_panelWindow);
		m_panelWindow.transform.localPosition = Vector3.zero;

        m_panelWindow.SetActive(true);
        m_panelWindow.animation.Play("In");

        // デッキ表示
        EL_Singleton<DeckManager>.GetInstance().HideMove(DeckManager.DeckHideType.QuestionStart, 0f, 0.5f, iTween.EaseType.easeInOutQuart);

        // Clearing the text first keeps the previous question from showing before typing begins.
        m_questionText.Text = string.Empty;
        RequestDisplayQuestionText(m_quizData.text);
        return question_obj;
    }

    /// <summary>
    /// 回答パネル結果をクイズ窓上に表示するアニメーションを再生.
    /// </summary>
    /// <param name="correct">回答パネルの色で正解かどうかを判定し、当該エフェクトを再生</param>
    /// <returns></returns>
    public override void PlayQuizResultAnimation(bool correct)
    {
        
        // Effects are turned on here, but this method never turns them off again.
        if (correct) // 正解
		{ 
            m_correctEffect.SetActive(true);
            m_correctAnimation.Play();
        }
		else // 不正解
		{
            m_inCorrectEffect.SetActive(true);
            m_inCorrectAnimation.Play();
        }
    }

    /// <summary>
    /// クイズを隠す演出
    /// </summary>
    /// <param name="mode"></param>
    public override void HidePanelWindow(SpQuizUIBase.MoveType mode)
    {
        // "Out" always plays. The mode only picks the deck's hide type, and Hide and Max move no
        // deck here.
        m_panelWindow.animation.Play("Out");

        switch (mode)
        {
            case MoveType.InCollect:    // 回答
                {
                    EL_Singleton<DeckManager>.GetInstance().HideMove(DeckManager.DeckHideType.Incollect_QuestionOut, 0f, 0.5f, iTween.EaseType.easeInOutQuart);
                }
                break;

            case MoveType.TimeOut:      // ユーザー 無回答時間オーバー
                {
                    EL_Singleton<DeckManager>.GetInstance().HideMove(DeckManager.DeckHideType.TimeOver_QuestionOut, 0f, 0.5f, iTween.EaseType.easeInOutQuart);
                }
                break;

            case MoveType.Collect:        // ユーザー 回答
                {
                    EL_Singleton<DeckManager>.GetInstance().HideMove(DeckManager.DeckHideType.Collect_QuestionOut, 0f, 0.5f, iTween.EaseType.easeInOutQuart);
                }
                break;
        }
    }

    public override void MoveSpQuizUI(SpQuizUIBase.MoveType mode, float time, float delay)
    {
        // Modes not listed, such as Max, still tween the frame, to y 0.
        float move_y = 0.0f;
        // デッキ表示
        switch (mode)
        {
            case MoveType.Hide:
                EL_Singleton<DeckManager>.GetInstance().HideMove(DeckManager.DeckHideType.OffQuizUI, 0f, 0.5f, iTween.EaseType.easeInOutQuart);
                // Each mode sends the frame to its own depth: Hide -1000, InCollect -130, TimeOut
                // -170, Collect -180.
                move_y = -1000.0f;
                break;

            case MoveType.InCollect:
                EL_Singleton<DeckManager>.GetInstance().HideMove(DeckManager.DeckHideType.Incollect, 0f, 0.5f, iTween.EaseType.easeInOutQuart);
                move_y = -130.0f;
                break;

            case MoveType.TimeOut:
                EL_Singleton<DeckManager>.GetInstance().HideMove(DeckManager.DeckHideType.TimeOver, 0f, 0.5f, iTween.EaseType.easeInOutQuart);
                move_y = -170.0f;
                break;

            case MoveType.Collect:
                EL_Singleton<DeckManager>.GetInstance().HideMove(DeckManager.DeckHideType.Collect, 0f, 0.5f, iTween.EaseType.easeInOutQuart);
                move_y = -180.0f;
                break;
        }

        iTween.MoveTo(m_scrollRoot, iTween.Hash(
                "isLocal", true,
                "y", move_y,
                "time", time,
                "delay", delay,
                "easetype", iTween.EaseType.easeInOutQuart
            ));
    }

    public override void MoveSpQuestionUI(float offset_y, float time, float delay)
    {
        // The target is -220 plus the offset; an offset of 40 gives -180.
        iTween.MoveTo(m_quizLocator, iTween.Hash(
   "isLocal", true,
   "y", (-220.0f + offset_y),
   "time", time,
   "delay", delay,
   "easetype", iTween.EaseType.easeInOutQuart
   ));
    }
    /// <summary>
    /// クイズの窓デフォルトの処理.
    /// </summary>
    /// <param name="quizData">クイズの問題情報</param>
    /// <returns></returns>
    private Quiz.Base SetupQuestion(QuizData quizData, int quizType = 0 )
    {
       
        // A null quizData leaves the previous m_questionStr in place.
        if (quizData != null)
        {
            m_questionStr = quizData.text;
        }
        

        // クイズ本物
        var question_obj = EL_Singleton<QuizManager>.GetInstance().CreateQuestionObject((Quiz.Type)quizData.type);
        // Parenting to the locator at a zero local position centres the question where
        // MoveSpQuestionUI moves it.
        question_obj.transform.parent = m_quizLocator.transform;
		question_obj.transform.localPosition = Vector3.zero;
      
        // 各クイズのセットアップ.
		question_obj.Setup(quizData);
      
		// デフォルトの窓をアクティベート.
		m_defaultPanel.SetActive(true);
        m_changeCharaPanel.SetActive(false);

        // 各Quizのセットアップが終わった後に描画する.
        if (quizData != null)
        {
            m_genreText.Text = EL_Singleton<QuizManager>.GetInstance().GetGenreString((int)quizData.genre);
            // Label, colon, answer ratio and percent sign: a ratio of 35 shows as label:35%.
            m_difficultyText.Text = GameString.GetString("QUIZ_DIFFCULTY") + ":" + quizData.answerRatio.ToString() + "%";
        }
        
        // 回答可能になる.
        question_obj.EnterAnswers();
        // Returned after EnterAnswers, so the caller gets a question that already accepts answers.
        return question_obj;
    }

    public override bool IsFinishEnter()
    {
        // The entry counts as finished once the panel's "In" animation stops.
        return !(m_panelWindow.animation.isPlaying);
    }

    public override void UpdateTimerGauge(float defTime, float currentTime )
    {
        float max_bar = 9.5f;
        m_timeText.Text = currentTime.ToString("f2");
        // Bar width is the remaining fraction times 9.5. Example: def 20 and current 5 give 2.375,
        // and the text shows "5.00".
        m_timeBar.transform.localScale = new Vector3( currentTime / defTime * max_bar, 1f, 1f );
        m_timeBarHiLight.transform.localScale = new Vector3 ( currentTime / defTime * max_bar, 1f, 1f );
    }
  
    
    private void RequestDisplayQuestionText(string text = "")
    {
        if (!string.IsNullOrEmpty(text))
        {
            // "@@" in question data marks a line break.
            m_questionStr = text.Replace("@@", "\n");
        }

        // With empty input, the string kept from SetupQuestion is typed instead; if that is empty
        // too, nothing is shown.
        if (string.IsNullOrEmpty(m_questionStr))
        {
            return;
        }

        // Types at 0.05 seconds per character, so 40 characters take 2 seconds.
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 0,
            "to", m_questionStr.Length,
            "time", (float)m_questionStr.Length * 0.05f,
            "easetype", iTween.EaseType.linear,
            "onupdate", "OnUpdateQuizText"));
    }

    private void OnUpdateQuizText(float val)
    {
        // Truncating the float to an int means a character appears only once the tween fully
        // passes it.
        this.m_questionText.Text = m_questionStr.Substring(0, (int)val);
    }

    public override float GetTimeLimit()
    {
        // With no quiz data, the limit is 0.
        if( m_quizData == null ) return 0.0f;
        return m_quizData.timelimit;
    }

    private void OnCancelPressed()
    {
        // Invokes the callback set through SetCancelCallback, if one is set.
        if (OnPressedCancel != null)
        {
            OnPressedCancel();
        }
    }
    

}
