using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//-------------------------------------------------------------------
// QuizManager の初期化・クイズの山(スタック)・パネルの色・出題
//-------------------------------------------------------------------
public partial class QuizManager : EL_Singleton<QuizManager>
{
    //!< 隣のパネルの方向(ビット).
    private enum PanelDirectionBit
    {
        LEFT	= 1 << 0,
        RIGHT	= 1 << 1,
        TOP		= 1 << 2,
        BOTTOM	= 1 << 3,
    }

    //!< 単色パネルの山の大きさ(1色あたり).
    private const int SINGLE_COLOR_STACK_COUNT_PER_ATTR = 4;
    //!< 単色パネルの色.
    private static readonly int[] SINGLE_COLOR_ATTRS = new int[] {
        Consts.CARD_ATTR_BIT_F, Consts.CARD_ATTR_BIT_W, Consts.CARD_ATTR_BIT_T,
    };
    //!< パネルの数.
    private const int QUIZ_PANEL_NUM = 4;
    //!< 問題文を1文字ずつ出す速さ(秒/文字).
    private const float QUESTION_TEXT_CHAR_TIME = 0.05f;

    //!< 複数回答クイズの山.
    private ArrayList m_multiAnswerQuizStack = new ArrayList();
    //!< スペシャルスキルのクイズ(SS クイズ)の情報.
    private ArrayList m_ssQuizInfosList = new ArrayList();
    //!< 次に出すパネルを協力上書きする情報.
    private QuizData.CoopOverrideQuizInfo m_nextCoopOverrideQuizInfo;
    //!< 最後に選んだパネルのジャンル.
    private int m_lastSelectedQuizGenre = (int)QuizData.Genre.None;
    //!< 起動からの経過時間(中断から戻ったとき).
    private float m_bootDeltaTime;

    #region 初期化
    //!< マネージャーの登録時(Awake)に、クイズとパネルの制御を作る.
    protected override void Initialize()
    {
        m_quizController = gameObject.AddComponent<QuizController>();
        m_quizController.Initialize(this);
        m_panelController = gameObject.AddComponent<PanelController>();
        m_panelController.Initialize(this);
        SpQuizCtrlInitialize();
        pos_AnswerWindow = AnswerWindow.transform.localPosition;
    }

    //!< バトル開始時の初期化(GameManager.InvokeBattle から).
    public void Init()
    {
        gameMan = EL_Singleton<GameManager>.GetInstance();
        m_fieldBuffMgr = EL_Singleton<FieldBuffManager>.GetInstance();
        QuizNum = -1;
        m_isResume = false;
        isAnswered = false;
        isCorrect = false;
        isTimeOver = false;
        timeState = TimeState.Excellent;
        m_time = DefaultQuizTime;
        m_invokeASLimitTime = kDefaultGoodLimitTime;
        m_extendASInvokeTime = 0f;
        m_extendASInvokeNumTurn = 0;
        quizStack = new ArrayList();
        goodGenreQuizStack = null;
        m_multiAnswerQuizStack = new ArrayList();
        quizInfoList = new QuizInfo[QUIZ_PANEL_NUM];
        for (int i = 0; i < quizInfoList.Length; i++)
        {
            quizInfoList[i] = new QuizInfo();
        }
        m_selectPanelIndexList = new int[QUIZ_PANEL_NUM];
        m_spPanelResultList = new SpPanelResult[QUIZ_PANEL_NUM];
        InitSingleColorStack();
        if (gameMan.IsDefender() || gameMan.IsSingle3dBattle() || gameMan.IsCoop2P())
        {
            // メンバーと揃ってから始める
            if (gameMan.IsDefender()) RaidInitialize();
            SetState(State.Encount);
        }
        else if (gameMan.GetMassiveRaidData() != null)
        {
            InitializeMassiveRaid();
        }
        else
        {
            InitializeDefaultEncount();
        }
    }

    //!< 単色パネルの山を作り直す.
    private void InitSingleColorStack()
    {
        List<SingleColor> list = new List<SingleColor>();
        for (int i = 0; i < SINGLE_COLOR_STACK_COUNT_PER_ATTR; i++)
        {
            foreach (int attr in SINGLE_COLOR_ATTRS)
            {
                SingleColor color = new SingleColor();
                color.attr = attr;
                color.isBoost = false;
                list.Add(color);
            }
        }
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            SingleColor tmp = list[i];
            list[i] = list[j];
            list[j] = tmp;
        }
        singleColorStack = list.ToArray();
        singleColorStackIndex = 0;
    }

    //!< パネルの色を山から引く.
    private int GetQuizAttribute(QuizData data, out bool isBoostAttr, out int boostedColor)
    {
        QuestData questData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData();
        if (questData != null && questData.isPanelAllAttrMode)
        {
            isBoostAttr = false;
            boostedColor = -1;
            return Consts.CARD_ATTR_BIT_F | Consts.CARD_ATTR_BIT_W | Consts.CARD_ATTR_BIT_T;
        }
        if (singleColorStack == null || singleColorStackIndex >= singleColorStack.Length)
        {
            InitSingleColorStack();
        }
        SingleColor color = singleColorStack[singleColorStackIndex++];
        isBoostAttr = color.isBoost;
        boostedColor = color.isBoost ? color.attr : -1;
        return color.attr;
    }

    //!< 出題中のパネルの色に attr(添字) が含まれるか.
    public bool isAttrInCurrentQuizAttr(int attr)
    {
        if (attr < 0)
        {
            return false;
        }
        return (GetCurrentQuizAttr() & (1 << attr)) != 0;
    }
    #endregion

    #region クイズの山
    //!< クエストの問題を山に積む.
    public void SetQuizDataList(ArrayList list, bool isResume, bool isInitQuizState)
    {
        if (list == null)
        {
            list = new ArrayList();
        }
        InitQuizDataList(list, isResume, isInitQuizState, false);
        quizStack = new ArrayList(list);
        // co-op: the host shuffles the stack that it sends (SendSyncQuizDataRoutine), and both members take it in that order
        if (!isResume && !EL_Singleton<GameManager>.GetInstance().IsCoop2P())
        {
            ShuffleQuizStack();
        }
    }

    //!< 問題の状態を初期化する.
    private void InitQuizDataList(ArrayList list, bool isResume, bool isInitQuizState, bool isAdditional)
    {
        foreach (QuizData data in list)
        {
            if (data.text != null)
            {
                data.text = data.text.Replace("@@", "\n");
            }
            if (isInitQuizState && !isResume)
            {
                data.state = QuizData.State.NotYet;
                data.attr = -1;
            }
        }
    }

    //!< 山を混ぜる.
    private void ShuffleQuizStack()
    {
        if (quizStack == null)
        {
            return;
        }
        for (int i = quizStack.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            object tmp = quizStack[i];
            quizStack[i] = quizStack[j];
            quizStack[j] = tmp;
        }
    }

    //!< 複数回答クイズ(スペシャルスキル)の問題.
    public void SetMultiAnswerQuizDataList(List<MultiAnswerQuizData> list)
    {
        m_multiAnswerQuizStack = list != null ? new ArrayList(list) : new ArrayList();
    }

    //!< SS クイズの情報.
    public void SetSSQuizInfosList(ArrayList list)
    {
        m_ssQuizInfosList = list != null ? new ArrayList(list) : new ArrayList();
    }

    public void ShuffleSSQuizStack()
    {
        for (int i = m_ssQuizInfosList.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            object tmp = m_ssQuizInfosList[i];
            m_ssQuizInfosList[i] = m_ssQuizInfosList[j];
            m_ssQuizInfosList[j] = tmp;
        }
    }

    //!< SS クイズの先頭から num 問.
    public List<QuizData> GetSSQuizInfosList(int num)
    {
        List<QuizData> list = new List<QuizData>();
        for (int i = 0; i < num && i < m_ssQuizInfosList.Count; i++)
        {
            list.Add((QuizData)m_ssQuizInfosList[i]);
        }
        return list;
    }

    public int GetSSQuizInfosListCount()
    {
        return m_ssQuizInfosList.Count;
    }

    //!< 残りの問題が少なくなったら追加の問題を取りに行く. 取りに行ったら true.
    private bool CheckNeedDownloadQuizData(bool syncState)
    {
        if (quizStack != null && quizStack.Count > QUIZ_PANEL_NUM)
        {
            return false;
        }
        if (m_isAdditionalQuizRequesting)
        {
            return true;
        }
        if (syncState)
        {
            return false;
        }
        m_isAdditionalQuizRequesting = true;
        connectMode = CONNECT_MODE.QUIZ;
        NetworkRequestManager.GetInstance().requestAdditionalQuiz(gameMan.GetCurrentQuestData().id, EL_Singleton<PlayersStatus>.GetInstance().quizLog, DelegateAdditionalQuiz);
        return true;
    }

    //!< 追加の問題を受け取った.
    private void DelegateAdditionalQuiz(int result, ArrayList list)
    {
        m_isAdditionalQuizRequesting = false;
        if (result < 0)
        {
            OpenNetworkErrorDialogYesNo(result);
            return;
        }
        InitQuizDataList(list, false, true, true);
        quizStack.AddRange(list);
        EL_Singleton<PlayersStatus>.GetInstance().quizLog.Clear();
        if (state == State.GetQuiz)
        {
            SetupGenreEntry();
        }
    }

    //!< 追加の複数回答クイズを受け取った.
    private void DelegateAdditionalMultiAnswerQuiz(int result, ArrayList list)
    {
        m_isAdditionalQuizRequesting = false;
        if (result < 0)
        {
            OpenNetworkErrorDialogYesNo(result);
            return;
        }
        InitQuizDataList(list, false, true, true);
        m_multiAnswerQuizStack.AddRange(list);
    }

    //!< 協力プレイで上書きされたパネルの問題(元の問題に上書きがなければ null).
    private QuizData GetCoopOverrideQuizDataFromOriginalQuizData(QuizData quizData)
    {
        if (quizData == null || !quizData.HasValidCoopOverrideQuizInfo())
        {
            return null;
        }
        return quizData;
    }

    //!< 次に出すパネルを協力上書きする.
    public void SetNextQuizCoopOverrideInfo(int genre, int panelIndex, int answerIndex, int startAnswerIndex, int version)
    {
        m_nextCoopOverrideQuizInfo = new QuizData.CoopOverrideQuizInfo();
        m_nextCoopOverrideQuizInfo.genre = genre;
        m_nextCoopOverrideQuizInfo.panelIndex = panelIndex;
        m_nextCoopOverrideQuizInfo.answerIndex = answerIndex;
        m_nextCoopOverrideQuizInfo.startAnswerIndex = startAnswerIndex;
        m_nextCoopOverrideQuizInfo.version = version;
    }

    public int GetLastSelectedQuizGenre()
    {
        return m_lastSelectedQuizGenre;
    }
    #endregion

    #region 出題
    //!< 問題の種類の回答オブジェクトを作る.
    public Quiz.Base CreateQuestionObject(Quiz.Type type)
    {
        GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Quiz/" + type.ToString()));
        switch (type)
        {
        case Quiz.Type.MaruBatu:
        case Quiz.Type.NewMaruBatu:
            return obj.GetComponent<Quiz.YesNo>();
        case Quiz.Type.Slide:
            return obj.GetComponent<Quiz.Slide>();
        case Quiz.Type.ChangeChara:
            return obj.GetComponent<Quiz.ChangeChara>();
        case Quiz.Type.QSMultiAnswers:
            return obj.GetComponent<Quiz.QuizSkillMultiAnswers>();
        case Quiz.Type.QSYesNo:
            return obj.GetComponent<Quiz.QuizSkillYesNo>();
        case Quiz.Type.LineMatching:
            return obj.GetComponent<Quiz.LineMatching>();
        case Quiz.Type.JudgeGroup:
            return obj.GetComponent<Quiz.JudgeGroup>();
        case Quiz.Type.TraceChara:
            return obj.GetComponent<Quiz.TraceChara>();
        case Quiz.Type.PanelQTE:
            return obj.GetComponent<Quiz.CountUpQuiz>();
        case Quiz.Type.SpotPicture:
        case Quiz.Type.NewSpotPicture:
            return obj.GetComponent<Quiz.SpotPicture>();
        }
        return obj.GetComponent<Quiz.Answers4>();
    }

    //!< 回答オブジェクトを作って問題を設定する.
    private void SetupQuestion(QuizData quizData, int type)
    {
        if (m_question != null)
        {
            Destroy(m_question.gameObject);
            m_question = null;
        }
        m_question = CreateQuestionObject((Quiz.Type)type);
        m_question.transform.parent = AnswerWindow.transform;
        m_question.transform.localPosition = Vector3.zero;
        m_question.transform.localScale = Vector3.one;
        m_question.Setup(quizData);
        if (quizData != null)
        {
            m_lastSelectedQuizGenre = quizData.genreId;
            RequestDisplayQuestionText(quizData.text);
        }
    }

    //!< パネルを選んだ後、delay 秒後に回答を始める.
    public void NextQuestion(float delay)
    {
        effectTime = 0f;
        isCorrect = false;
        isTimeOver = false;
        isAnswered = false;
        QuizNum++;
        m_time = DefaultQuizTime;
        timeState = TimeState.Excellent;
        SetupQuestion(currentQuiz, GetCurrentQuizType());
        m_question.EnterAnswers();
        GetTargetQuizTimeGauge().RequestBlink();
        pretime = delay;
        SetState(State.Pre);
    }

    //!< 問題文をすぐに出す.
    public void SetQuestionText(string text)
    {
        iTween.StopByName(gameObject, m_questionTextItweenName);
        GetTargetQuizSysFont().Text = text;
    }

    //!< 問題文を1文字ずつ出す.
    public void RequestDisplayQuestionText(string text)
    {
        iTween.StopByName(gameObject, m_questionTextItweenName);
        if (string.IsNullOrEmpty(text))
        {
            if (currentQuiz != null && state == State.Quiz)
            {
                SetQuestionText(currentQuiz.text);
            }
            return;
        }
        QuestionText = text;
        GetTargetQuizSysFont().Text = string.Empty;
        iTween.ValueTo(gameObject, iTween.Hash("name", m_questionTextItweenName, "from", 0f, "to", (float)text.Length,
            "time", text.Length * QUESTION_TEXT_CHAR_TIME, "onupdate", "OnUpdate", "onupdatetarget", gameObject));
    }

    //!< 1文字ずつ出している問題文.
    private string QuestionText = string.Empty;

    //!< ジャンルの名前.
    public string GetGenreString(int genre)
    {
        if (m_genreStrings == null)
        {
            InitializeGenreStrings();
        }
        string text;
        if (m_genreStrings != null && m_genreStrings.TryGetValue(genre, out text))
        {
            return text;
        }
        return GameString.GetString("QUIZ_GENRE_" + genre);
    }

    //!< クイズのボタンを押せる状態か(SP クイズの出題中も: SpQuizController が判定する).
    public bool IsQuizButtonEnableState()
    {
        return state == State.Quiz && !isAnswered && !isTimeOver || state == State.SpQuiz;
    }

    //!< 回答スキル(AS)の発動時間(残り時間がこれ以上なら Excellent).
    public float GetInvokeASLimitTime()
    {
        return m_invokeASLimitTime;
    }

    public void ApplyInvokeASLimitTime(float time)
    {
        m_invokeASLimitTime = Mathf.Max(time, 0f);
        GetTargetQuizTimeGauge().ResetSeparatorPos(m_invokeASLimitTime);
    }

    //!< 覚醒スキルによる AS 発動時間の延長.
    public float GetAwakeASExtendTime()
    {
        float extendTime = 0f;
        foreach (Card card in EL_Singleton<DeckManager>.GetInstance().GetCardList())
        {
            if (card.IsDead())
            {
                continue;
            }
            foreach (SkillData skill in card.SearchAwakeSkillAll(SkillData.AwakeType.ExtendASInvokeTime))
            {
                extendTime += skill.param / 100f;
            }
        }
        return extendTime;
    }

    //!< 中断から戻ったときの経過時間.
    public void SetBootDeltaTime(float deltaTime)
    {
        m_bootDeltaTime = deltaTime;
    }
    #endregion
}
