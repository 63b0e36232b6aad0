using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// QuizManager の状態・クイズ情報の取得と回答時の反応
//-------------------------------------------------------------------
public partial class QuizManager : EL_Singleton< QuizManager >
{
    //!< 状態を変更する.
    public void SetState(State _state)
    {
        this.prevState = this.state;
        this.state = _state;
        // レイドでは他のメンバーに知らせる(リーダーはメンバーの状態がそろうのを待つ)
        if (m_webSocket != null && gameMan.IsDefender())
        {
            m_webSocket.SendQuizState(_state);
        }
        // so in co-op (the members wait for each other's state after the attacks)
        if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
        {
            Coop2PManager.GetInstance().SendQuizState(_state);
        }
    }

    public State GetState()
    {
        return this.state;
    }

    public State GetBackupState()
    {
        return this.state_backup;
    }

    //!< 退避していた状態に戻す.
    public void RecoverBackupState()
    {
        SetState(this.state_backup);
    }

    //!< 中断データから状態を復帰する.
    public void LoadState(State _state, State _backupState)
    {
        this.state_backup = _backupState;
        SetState(_state);
        m_isResume = true;
    }

    public bool IsResume()
    {
        return m_isResume;
    }

    //!< 出題中のクイズの種類(Quiz.Type の値).
    public int GetCurrentQuizType()
    {
        QuizData quizData = m_IsMultipleQuiz && m_quizController != null ? m_quizController.GetMultipleQuizCurrentQuizData() : currentQuiz;
        if (quizData == null)
        {
            return (int)Quiz.Type.Default;
        }
        return quizData.type;
    }

    //!< 出題中のクイズの属性.
    public int GetCurrentQuizAttr()
    {
        QuizData quizData = m_IsMultipleQuiz && m_quizController != null ? m_quizController.GetMultipleQuizCurrentQuizData() : currentQuiz;
        if (quizData == null)
        {
            return Consts.ATTR_NONE;
        }
        return quizData.attr;
    }

    //!< 回答の残り時間.
    public float GetQuizRestTime()
    {
        return m_time;
    }

    //!< 回答にかかった時間.
    public float GetQuizAnswerTime()
    {
        return QuizController.GetDefaultQuizTime() - GetQuizRestTime();
    }

    public int GetViewTurnIndex()
    {
        return m_viewTurnIndex;
    }

    public bool GetIsMultipleQuiz()
    {
        return m_IsMultipleQuiz;
    }

    public MultipleQuizUI GetMultipleQuizUI()
    {
        return m_MultipleQuizUI;
    }

    public Card GetSkillSingleTarget()
    {
        return m_skillSingleTarget;
    }

    public RaidBattleUIBase GetRaidBattleUI()
    {
        return m_raidUI;
    }

    public ArrayList GetGoodGenreQuizData()
    {
        return goodGenreQuizStack;
    }

    public Dictionary<int, List<int>> GetUsedOverrideSpotPictureQuizAnswerIndexList()
    {
        return m_usedOverrideSpotPictureQuizAnswerIndexList;
    }

    public int GetPercentageAttackBaseValue()
    {
        return m_percentageAttackBaseValue;
    }

    public void SetPercentageAttackBaseVal(int value)
    {
        m_percentageAttackBaseValue = value;
    }

    public int GetRaidPowerUpHpMaxValue()
    {
        return m_raidPowerUpHpMaxValue;
    }

    public void SetRaidPowerUpHpMaxValue(int value)
    {
        m_raidPowerUpHpMaxValue = value;
    }

    public int GetRaidPowerUpAtkMaxValue()
    {
        return m_raidPowerUpAtkMaxValue;
    }

    public void SetRaidPowerUpAtkMaxValue(int value)
    {
        m_raidPowerUpAtkMaxValue = value;
    }

    public int GetRaidAbsorptionMaxValue()
    {
        return raidAbsorptionMaxValue;
    }

    public int GetLastCorrectMemberNum()
    {
        return m_raidLastCorrectMemberNum;
    }

    public float GetExtendASInvokeTime()
    {
        return m_extendASInvokeTime;
    }

    public void SetExtendASInvokeTime(float time)
    {
        m_extendASInvokeTime = time;
    }

    public int GetExtendASInvokeNumTurn()
    {
        return m_extendASInvokeNumTurn;
    }

    public void SetExtendASInvokeNumTurn(int numTurn)
    {
        m_extendASInvokeNumTurn = numTurn;
    }

    public void SetIsBoostSkill(bool isBoost)
    {
        m_isSkillBoost = isBoost;
    }

    //!< スペシャルスキルで倒した敵を覚醒スキル(キル時)のために積む.
    public void EnqueueKillEnemy(int enemyId)
    {
        if (m_killEnemyQueue == null)
        {
            m_killEnemyQueue = new Queue<int>();
        }
        m_killEnemyQueue.Enqueue(enemyId);
    }

    //!< 跳ね返しステートを通過したか.
    public bool IsPassedReflectionState()
    {
        return m_isPassedReflectionState;
    }

    private void ActivatePassedReflectionStateFlag()
    {
        m_isPassedReflectionState = true;
    }

    private void ResetPassedReflectionStateFlag()
    {
        m_isPassedReflectionState = false;
    }

    //!< 回答に対する反応(正解・不正解の演出と状態遷移).
    public void OnAnswerReaction(QuizData quizData, bool isCorrect)
    {
        this.m_canInvokeSpPanelEffectWhenCorrected = isCorrect;
        if (GetQuizRestTime() < m_invokeASLimitTime)
        {
            this.timeState = TimeState.Good;
        }
        else
        {
            this.timeState = TimeState.Excellent;
        }

        switch ((Quiz.Type)GetCurrentQuizType())
        {
        case Quiz.Type.LineMatching:
            OnAnswerReaction_At_LineMatchingQuiz(quizData, isCorrect, true, false);
            return;
        case Quiz.Type.QSMultiAnswers:
            OnAnswerReaction_At_MultiAnswerQuiz(quizData, isCorrect, true, false);
            return;
        case Quiz.Type.JudgeGroup:
            OnAnswerReaction_At_JudgeGroupQuiz(quizData, isCorrect, true, false);
            return;
        case Quiz.Type.TraceChara:
            OnAnswerReaction_At_TraceCharaQuiz(quizData, isCorrect, true, false);
            return;
        }

        OnAnswerReactionDefault(quizData, isCorrect);
    }

    private void OnAnswerReaction_At_LineMatchingQuiz(QuizData quizData, bool isCorrect, bool isMyAnswer, bool isSkipMove)
    {
        OnAnswerReactionDefault(quizData, isCorrect, isSkipMove);
    }

    private void OnAnswerReaction_At_MultiAnswerQuiz(QuizData quizData, bool isCorrect, bool isMyAnswer, bool isSkipMove)
    {
        OnAnswerReactionDefault(quizData, isCorrect, isSkipMove);
    }

    private void OnAnswerReaction_At_JudgeGroupQuiz(QuizData quizData, bool isCorrect, bool isMyAnswer, bool isSkipMove)
    {
        OnAnswerReactionDefault(quizData, isCorrect, isSkipMove);
    }

    private void OnAnswerReaction_At_TraceCharaQuiz(QuizData quizData, bool isCorrect, bool isMyAnswer, bool isSkipMove)
    {
        OnAnswerReactionDefault(quizData, isCorrect, isSkipMove);
    }

    private void OnAnswerReactionDefault(QuizData quizData, bool isCorrect, bool isSkipMove = false)
    {
        // the quest's events read the answer's result from its quiz (as a single raid's answer sets it)
        quizData.isCollect = isCorrect;
        quizData.isExcellent = (timeState == TimeState.Excellent);
        QuestManager questMan = EL_Singleton<QuestManager>.GetInstance();
        if (questMan != null)
        {
            questMan.NotifyObserver(new EventData(EventData.Pattern.FinishAnswerBeforeCalaBuff, quizData));
            questMan.NotifyObserver(new EventData(EventData.Pattern.OnAnswered, quizData));
        }

        float targetAnswerY;
        float targetPanelY;
        if (isCorrect)
        {
            EL_Singleton<DeckManager>.GetInstance().InitAnswerSkill();
            EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.Collect, 0.0f);
            AnswerCollect(quizData);
            targetAnswerY = -450;
            targetPanelY = -192;
        }
        else
        {
            EL_Singleton<DeckManager>.GetInstance().HideDeck(DeckManager.DeckHideType.Incollect, 0.0f);
            AnswerIncorrect(quizData, 41.9f, PANEL_SELECT_ACT_INTERVAL);
            targetAnswerY = -372;
            targetPanelY = -128;
        }
        if (questMan != null)
        {
            questMan.NotifyObserver(new EventData(EventData.Pattern.FinishAnswer, quizData));
        }
        isPlaySpecialPanelEffect = false;
        if (isSkipMove)
        {
            return;
        }
        iTween.MoveTo(AnswerWindow, iTween.Hash("isLocal", true, "y", targetAnswerY, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart,
            "onupdate", "OnUpdateMoveAnswerWindow", "onupdatetarget", this.gameObject, "oncomplete", "OnCompleteMoveAnswerWindow", "oncompletetarget", this.gameObject));

        var panelObj = GetTargetUIPanel();
        iTween.MoveTo(panelObj, iTween.Hash("isLocal", true, "y", targetPanelY, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));
    }

    //!< 正解時の処理(AnswerIncorrect と対).
    private void AnswerCollect(QuizData quizData)
    {
        if (this.gameMan != null && gameMan.IsSingleRaid())
        {
            SingleRaidAnswerCollect(quizData);
            return;
        }

        this.SetState(State.Correct);
        this.isCorrect = true;
        this.effectTime = Time.time;

        ForceCloseCurrentOpeningDialog();

        if (IsExAwakeSupporterQuiz())
        {
            ResetExAwakeSupporterQuizEffect(false);
        }

        if (m_IsMultipleQuiz)
        {
            return;
        }

        Utils.DeactivateChildren(Collect, true);
        Collect.animation.Play();
        if (m_quizController != null)
        {
            m_quizController.PlayCorrectSound(timeState);
        }

        // 連鎖を伸ばす
        QuestManager qMan = EL_Singleton<QuestManager>.GetInstance();
        qMan.SetComboNum(qMan.comboNum + 1, true);
        qMan.negativeComboNum = 0;
        qMan.totalCorrectNum += 1;

        // 攻撃力アップの反映と解答スキルの準備(攻撃の連鎖数はここで決まる)
        EL_Singleton<DeckManager>.GetInstance().ApplyAttackUpBuff();
        EL_Singleton<DeckManager>.GetInstance().SetupAnswerSkill(this.timeState);

        this.UpdateQuizLog(quizData, true, true);
        this.UpdatePvnLog(true, GetQuizAnswerTime(), true);
    }
}
