/*
 * Runs a co-op raid quick-time event in which the local player answers a four-button quiz while
 * other members answer on their own clients. Func_Main advances a frame-by-frame state machine
 * whose integer GameState values match ActionState. Each answer changes a running score that is
 * sent over the raid web socket. Scores from other members arrive through the OnRaidQuizYesNoData
 * callback and update their icons. The summed scores of members still present choose an enemy
 * motion tier (0, 1 or 2). On time-up the final score is sent, and the outro starts only once
 * every active member's final answer is in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RaidQuizQTEBrain : RaidQuizQTEBase
{
  /// <summary>
  /// Underlying values are the integers GameState holds and that Func_Main's switch and SetState
  /// use directly.
  /// </summary>
  public enum ActionState
  {
    None = 0,
    SyncWait = 1,
    Init = 2,
    DisplayWindow = 3,
    StartQuiz = 4,
    Answer = 5,
    Correct = 6,
    InCorrect = 7,
    NextQuiz = 8,
    ButtonResetWait = 9,
    AnswerTimeUp = 10,
    SyncFinalAnswer = 11,
    PrepareResult = 12,
    Adjust = 13,
    Post = 14,
    WaitingShowWindow = 15,
  }

  private const int BUTTON_NUM = 4;
  /// <summary>
  /// Timings in seconds for the shuffle and entry animations. They match the literal values passed
  /// in CreateButton and ButtonReset, so a timing change must be made in both places.
  /// </summary>
  private const float ANIM_SHUFFLE_OUT_TIME = 0.025f;
  private const float ANIM_SHUFFLE_OUT_DELEY = 0.05f;
  private const float ANIM_SHUFFLE_IN_TIME = 0.025f;
  private const float ANIM_SHUFFLE_IN_DELEY = 0f;
  private const float ANIM_ENTRY_TIME = 0.25f;
  private const float ANIM_ENTRY_DELEY = 0f;
  private const float CORRECT_TIME = 0.2f;
  private const float INCORRECT_TIME = 0.2f;
  private const float DEFAULT_CORRECT_ANIMTION_TIME = 1f;
  private const float DEFAULT_ANIMTION_TIMESCALE = 2f;
  private const float MOVE_BUTTON_TIME = 0.1f;
  private const float RESET_BUTTON_TIME = 0.1f;
  [SerializeField]
  private GameObject m_MemberListRoot;
  [SerializeField]
  private GameObject m_quizLocator;
  /// <summary>
  /// One icon slot per index of RaidManager.I.MemberDataList. A member who cannot answer leaves its
  /// slot empty, so the icons keep their positions.
  /// </summary>
  private readonly Vector3[] MEMBER_ICON_POSITION = new Vector3[5]{ new Vector3(-206f, 275f, 0.0f), new Vector3(-136f, 275f, 0.0f), new Vector3(-66f, 275f, 0.0f), new Vector3(4f, 275f, 0.0f), new Vector3(74f, 275f, 0.0f) };
  /// <summary>
  /// Applied to the answer buttons only when the enemy reports an HKT brain QTE and the sub-genre
  /// id is 4.
  /// </summary>
  private readonly Color HKT_SUB_MESH_COLOR = new Color(0.541f, 0.337f, 0.792f);
  private readonly Color HKT_MAIN_MESH_COLOR = new Color(0.902f, 0.098f, 0.447f);
  /// <summary>
  /// Entry i configures m_buttons[i] in PlayButtonAnimation. Shuffle refills it with four entries
  /// and puts them in random order.
  /// </summary>
  private List<Quiz.RightBrain.SetupDataBase> m_setupDataList = new List<Quiz.RightBrain.SetupDataBase>();
  private List<RaidQuizYesNoMemberItem> m_memberItem = new List<RaidQuizYesNoMemberItem>();
  /// <summary>
  /// Last tier sent to the enemy. Starting at 1 means the first UpdateEnemyMotion call sends a
  /// request only if the tier is 0 or 2.
  /// </summary>
  private int m_prevRequestAnimIndex = 1;
  private List<Quiz.RightBrainAnswerButton> m_buttons;
  [SerializeField]
  private UIGrid m_grid;
  private int m_currentQuizSubGenreId;
  /// <summary>
  /// Own running score, built up by UpdateAnswerResult and never allowed below 0.
  /// </summary>
  private int m_currentCorrectParam;
  private int m_correctAddParam;
  private int m_incorrectAddParam;
  /// <summary>
  /// Score total scaled to a five-member party, set as a side effect of CalcCurrentCorrectParam and
  /// read by RequestCorrectMotion.
  /// </summary>
  private int m_currentTotalParam;
  [NonSerialized]
  public int middleThresholdPerPerson;
  [NonSerialized]
  public int bigThresholdPerPerson;
  private RaidBattleParty m_raidParty;
  private UnityEngine.Object m_correctEffectChacheObject;

  /// <summary>
  /// Clears the socket callback so that data arriving later does not call OnReceiveYesNoAnswerData
  /// on a destroyed object.
  /// </summary>
  private void OnDestroy()
  {
    if ((UnityEngine.Object) this.m_raidSound != (UnityEngine.Object) null)
    {
      UnityEngine.Object.Destroy((UnityEngine.Object) ((Component) this.m_raidSound).gameObject);
      this.m_raidSound = (RaidSound) null;
    }
    RaidWebSocket webSocket = RaidManager.I.GetWebSocket();
    if (!((UnityEngine.Object) webSocket != (UnityEngine.Object) null))
      return;
    webSocket.OnRaidQuizYesNoData = (Action<RaidWebSocket.CommonData, RaidQuizYesNoData>) null;
  }

  protected override void Awake()
  {
    base.Awake();
    this.m_correctEffectChacheObject = Resources.Load("Prefabs/Battle/RaidBattle/RaidBrainQte/Effect/CorrectEffect");
  }

  /// <summary>
  /// Stores the sub-genre first because SetupQuizData picks the quiz whose subGenreId matches it.
  /// Registering the socket callback here is what lets other members' answers reach
  /// UpdateMemberIcon.
  /// </summary>
  public void RequestMain(Enemy enemy, Enemy[] otherEnemys, float slowStartTime, float slowRate, int timeLimit, int subGenreId, bool isChangeBgmPitch, bool isValidPostEffect, bool isEnableIdleMotion, int middlePerPerson, int bigPerPerson, int correctParam, int incorrectParam)
  {
    this.m_currentQuizSubGenreId = subGenreId;
    base.RequestMain(enemy, otherEnemys, slowStartTime, slowRate, timeLimit, 0, isChangeBgmPitch, isValidPostEffect, isEnableIdleMotion);
    this.InitializeDispObject();
    this.middleThresholdPerPerson = middlePerPerson;
    this.bigThresholdPerPerson = bigPerPerson;
    this.m_correctAddParam = correctParam;
    this.m_incorrectAddParam = incorrectParam;
    RaidWebSocket webSocket = RaidManager.I.GetWebSocket();
    if ((UnityEngine.Object) webSocket != (UnityEngine.Object) null)
      webSocket.OnRaidQuizYesNoData = new Action<RaidWebSocket.CommonData, RaidQuizYesNoData>(this.OnReceiveYesNoAnswerData);
    this.m_raidParty = QuizManager.GetInstance().raidPartyManager;
    this.SetState((int) RaidQuizQTEBrain.ActionState.Init);
  }

  protected override void Update()
  {
    base.Update();
  }

  protected override void Func_Main()
  {
    RaidManager instance = RaidManager.GetInstance();
    QuizManager instance1 = QuizManager.GetInstance();
    if ((UnityEngine.Object) instance1 != (UnityEngine.Object) null)
    {
      instance1.CheckLogoutStatusForCoopQuiz();
      this.UpdateMemberLogOut();
    }
    // The quiz clock runs only in states 5 to 9, which cover answering, the correct and incorrect
    // pauses, and the button reshuffle.
    if (this.GameState >= 5 && this.GameState <= 7 || this.GameState == 9 || this.GameState == 8)
      this.UpdateQuizTime();
    switch (this.GameState)
    {
      // SyncWait: proceeds when the unscaled timer runs out or, before that, as soon as
      // CheckSyncStartQuiz reports everyone ready.
      case 1:
        this.m_sceneEffectTimer -= Time.unscaledDeltaTime;
        if ((double) this.m_sceneEffectTimer > 0.0)
        {
          if (!this.CheckSyncStartQuiz())
            break;
        }
        RaidManager.I.ResetStartQteSyncList();
        this.ForwardState();
        break;
      // Init: starts the enemy's special-attack motion and loads the timer with the slow-start
      // time that DisplayWindow waits out.
      case 2:
        this.HideDeck();
        this.InvokeUIEffectSpQuizStartLabel();
        this.m_raidEnemy.RequestActionSpAtkStart(true);
        this.RequestActionOtherEnemysSpAtkStart();
        this.m_sceneEffectTimer = this.m_slowStartTime;
        this.ForwardState();
        break;
      // DisplayWindow: waits for the timer and the enemy's start motion. It then enters slow
      // motion, muffles the BGM, builds the member icons, opens the window and resets the quiz
      // clock.
      case 3:
        this.m_sceneEffectTimer -= Time.deltaTime;
        if ((double) this.m_sceneEffectTimer > 0.0 || this.m_raidEnemy.IsPlayingSpAtkStartYesNoEnemyMotion())
          break;
        this.m_raidParty.PrepareAttackMotionForQTE();
        this.m_seHandleSlow = this.m_raidSound.PlaySE(SoundManager.SE.RaidQuizSlow, false, 0.0f);
        this.m_raidSound.ChangeBgmVolume(0.2f, 3f);
        if (this.m_isChangeBgmPitch)
          this.m_raidSound.ChangeBgmPitch(BGM_CHANGE_PITCH_VALUE, 1.2f);
        this.SetupDeltaRate(this.m_slowRate);
        this.AttachCustomBlur();
        this.UpdateEnemyMotion();
        this.InitializeMemberArea();
        this.m_uiPanel.SetActive(true);
        this.m_window.SetActive(true);
        this.m_MemberListRoot.SetActive(true);
        this.m_animPanel.Play("In");
        this.m_currentTime = this.m_timeLimit;
        this.ForwardState();
        break;
      // StartQuiz: once the "In" animation ends, PlayQuestionTextAnimation creates and shuffles
      // the buttons.
      case 4:
        if (this.m_animPanel.IsPlaying("In"))
          break;
        TimeScaleController.I.UpdateSetting(false);
        this.PlayQuestionTextAnimation();
        this.ForwardState();
        break;
      // Answer: state 5 is the only state in which OnAnswer accepts a press.
      case 5:
        this.PlayCountDownSE();
        if (this.CheckTimeUp())
        {
          this.SetState(10);
          break;
        }
        this.ValidateScreenGrayOut(1f);
        this.UpdateEnemyMotion();
        break;
      // Correct and InCorrect pause until m_sceneEffectTimer goes below zero. They then reshuffle
      // for another try, or go to AnswerTimeUp if the clock has run out. ButtonResetWait (9) has
      // no case and is left when OnCompleteResetAnim sets NextQuiz.
      case 6:
        this.m_sceneEffectTimer -= Time.unscaledDeltaTime;
        if ((double) this.m_sceneEffectTimer >= 0.0)
          break;
        if (!this.CheckTimeUp())
        {
          this.ButtonReset();
          this.SetState(9);
          break;
        }
        this.SetState(10);
        break;
      case 7:
        this.m_sceneEffectTimer -= Time.unscaledDeltaTime;
        if ((double) this.m_sceneEffectTimer >= 0.0)
          break;
        if (!this.CheckTimeUp())
        {
          this.ButtonReset();
          this.SetState(9);
          break;
        }
        this.SetState(10);
        break;
      // NextQuiz: the values were already reshuffled during ButtonReset, so this only re-enables
      // the buttons.
      case 8:
        this.SetupNextQuiz();
        this.SetState(5);
        break;
      // AnswerTimeUp: marks members who cannot answer as finished and sends the final score. Both
      // steps must happen before SyncFinalAnswer checks the icons, including the player's own
      // icon.
      case 10:
        this.m_sceneEffectTimer -= Time.unscaledDeltaTime;
        if ((double) this.m_sceneEffectTimer >= 0.0)
          break;
        this.UpdateMemberLogOut();
        this.UpdateAnswerResultFinal();
        this.m_raidSound.StopSE(this.m_seHandleLoopCountDown);
        this.m_raidSound.StopSE(this.m_seHandleLoopSlowBass);
        this.SetState(11);
        break;
      // SyncFinalAnswer: holds here until every active member has a final answer. It then restores
      // the time scale, volume and pitch, and starts the "Out" animation with a 0.5 s wait.
      case 11:
        if (!this.CheckReceiveMemberFinalAnswer())
          break;
        this.m_sceneEffectTimer -= Time.deltaTime;
        if ((double) this.m_sceneEffectTimer > 0.0)
          break;
        TimeScaleController.I.UpdateSetting(true);
        this.ValidateScreenGrayOut(1f);
        this.m_raidSound.ResumeBgmVolume(1f);
        this.m_raidSound.ChangeBgmPitch(1f, 0.0f);
        this.m_animPanel.Play("Out");
        this.m_sceneEffectTimer = 0.5f;
        this.ForwardState();
        break;
      case 12:
        this.m_sceneEffectTimer -= Time.deltaTime;
        if ((double) this.m_sceneEffectTimer > 0.0)
          break;
        this.SetupDeltaRate(1f);
        this.DetachCustomBlur();
        this.ForwardState();
        break;
      // Adjust: plays the enemy's result motion using the tier and m_currentTotalParam.
      case 13:
        if (this.m_raidEnemy.IsPlayingSpAtkStartAnimation())
          break;
        this.RequestCorrectMotion();
        this.ForwardState();
        break;
      // Post: waits for the outro, the answer effects and the enemy motion. It then ends the
      // party's attack poses, shows the deck and clears the start-sync list.
      case 14:
        if (this.m_animPanel.IsPlaying("Out") || this.IsPlayingAnswerEffect() || this.m_raidEnemy.IsPlayingPostSpAtkYesNoEnemyMotion())
          break;
        this.m_raidParty.EndAttackMotionForQTE();
        if (this.m_isEnableIdleMotion)
        {
          this.m_raidEnemy.PlayAnimation(RaidBaseCharacter.AnimationType.Idle);
          this.RequestOtherEnemysPlayAnimation(RaidBaseCharacter.AnimationType.Idle);
        }
        this.ShowDeck(this.m_backupDeckPosition.y, 0.2f, "OnCompleteShowDeck");
        this.m_window.SetActive(false);
        instance.ResetStartQteSyncList();
        this.ForwardState();
        break;
      // Ends the QTE once m_isShowAnswerWindow is set.
      case 15:
        if (!this.m_isShowAnswerWindow)
          break;
        this.FinishFunction();
        break;
    }
  }

  /// <summary>
  /// Takes the first quiz whose sub-genre matches. If none matches, m_quizData stays null. The "@@"
  /// replacement changes the shared list entry itself.
  /// </summary>
  protected override void SetupQuizData()
  {
    this.m_quizData = (QuizData) null;
    ArrayList coopBrainQuizDataList = EL_Singleton<GameManager>.I.GetCoopBrainQuizDataList();
    for (int index = 0; index < coopBrainQuizDataList.Count; ++index)
    {
      QuizData quizData = (QuizData) coopBrainQuizDataList[index];
      if (quizData != null && quizData.subGenreId == this.m_currentQuizSubGenreId)
      {
        quizData.text = quizData.text.Replace("@@", "\n");
        this.m_quizData = quizData;
        break;
      }
    }
  }

  /// <summary>
  /// Builds four buttons from a prefab chosen by sub-genre; unknown ids fall back to the Number
  /// prefab. The grid lays them out once and is then disabled so it does not reposition buttons
  /// during their animations. Buttons are enabled only when the Entry animation completes, through
  /// Reset.
  /// </summary>
  private void CreateButton()
  {
    this.m_buttons = new List<Quiz.RightBrainAnswerButton>();
    bool isHktQte = this.m_raidEnemy.IsHktBrainAnswerQTE();
    string str1 = "Prefabs/Battle/RaidBattle/RaidBrainQte/";
    for (int index = 0; index < 4; ++index)
    {
      Quiz.RightBrainAnswerButton component = (Quiz.RightBrainAnswerButton) null;
      string str2 = str1;
      switch ((Quiz.RightBrain.GenreType) this.m_quizData.subGenreId)
      {
        case Quiz.RightBrain.GenreType.Text:
          str2 += "Quiz_RightBrain_Text";
          break;
        case Quiz.RightBrain.GenreType.Number:
          str2 += "Quiz_RightBrain_Number";
          break;
        case Quiz.RightBrain.GenreType.Size:
          str2 += "Quiz_RightBrain_Size";
          if (isHktQte)
          {
            str2 += "_hkt";
            break;
          }
          break;
        case Quiz.RightBrain.GenreType.Polygon:
          str2 += "Quiz_RightBrain_Polygon";
          break;
        case Quiz.RightBrain.GenreType.Angle:
          str2 += "Quiz_RightBrain_Angle";
          break;
        case Quiz.RightBrain.GenreType.Count:
          str2 += "Quiz_RightBrain_Count";
          break;
        case Quiz.RightBrain.GenreType.Long:
          str2 += "Quiz_RightBrain_Long";
          break;
        default:
          str2 += "Quiz_RightBrain_Number";
          break;
      }
      GameObject gameObject = (GameObject) UnityEngine.Object.Instantiate(Resources.Load(str2));
      gameObject.name = "Answer" + (object) index;
      component = gameObject.GetComponent<Quiz.RightBrainAnswerButton>();
      component.CachedTransform.parent = this.m_grid.CachedTransform;
      this.m_buttons.Add(component);
    }
    this.m_grid.Reposition();
    ((Behaviour) this.m_grid).enabled = false;
    for (int index = 0; index < 4; ++index)
    {
      Quiz.RightBrainAnswerButton button = this.m_buttons[index];
      button.Initialize(new Action<Quiz.RightBrainAnswerButton>(this.OnAnswer));
      if (isHktQte && this.m_quizData.subGenreId == 4)
        ((Quiz.RightBrainAnswerButton_PrimitiveBase) button).OverrideMeshColor(this.HKT_MAIN_MESH_COLOR, this.HKT_SUB_MESH_COLOR);
    }
    this.Shuffle();
    this.PlayButtonAnimation(Quiz.RightBrainAnswerButton.AninationID.Entry, 0.25f, 0.0f, (Action) (() => this.Reset()));
  }

  private void Reset()
  {
    this.SetButtonEnable(true);
  }

  private void ButtonReset()
  {
    this.PlayButtonAnimation(Quiz.RightBrainAnswerButton.AninationID.ShuffleOut, 0.025f, 0.05f, (Action) (() =>
    {
      this.Shuffle();
      this.PlayButtonAnimation(Quiz.RightBrainAnswerButton.AninationID.ShuffleIn, 0.025f, 0.0f, new Action(this.OnCompleteResetAnim));
    }));
  }

  protected override void PlayQuestionTextAnimation()
  {
    this.CreateButton();
    this.m_questionText.Text = this.m_quizData.text.Replace("@@", "\n");
  }

  /// <summary>
  /// Sends a motion change only when the tier differs from the last one sent. This avoids
  /// restarting the loop motion every frame.
  /// </summary>
  private void UpdateEnemyMotion()
  {
    int num = this.CalcCurrentCorrectParam();
    if (this.m_prevRequestAnimIndex != num)
      this.m_raidEnemy.RequestActionChangeSpAttackLoopYesNoMotion(num, true);
    this.m_prevRequestAnimIndex = num;
  }

  private void RequestCorrectMotion()
  {
    this.m_raidEnemy.RequestActionSpAtkBrainCorrect(this.CalcCurrentCorrectParam(), this.m_currentTotalParam, true);
  }

  /// <summary>
  /// Counts the non-null members who have not logged out and sums their internalParam. Tier 2
  /// applies if sum &gt;= big*count, otherwise tier 1 if sum &gt;= middle*count. With no active
  /// members both products are 0, so the tier is 2. Example: 3 members, middle 4, big 6, sum 12
  /// gives 12 &gt;= 12, so tier 1. The total is then scaled to 5 members: 12*5/3 = 20.
  /// </summary>
  private int CalcCurrentCorrectParam()
  {
    int num1 = 0;
    float num2 = 0.0f;
    int num3 = 0;
    using (List<RaidQuizYesNoMemberItem>.Enumerator enumerator = this.m_memberItem.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        RaidQuizYesNoMemberItem current = enumerator.Current;
        if (!((UnityEngine.Object) current == (UnityEngine.Object) null) && !current.isLogOut)
        {
          ++num3;
          num2 += (float) current.internalParam;
        }
      }
    }
    if ((float) (this.bigThresholdPerPerson * num3) <= num2)
      num1 = 2;
    else if ((float) (this.middleThresholdPerPerson * num3) <= num2)
      num1 = 1;
    if (num3 < 5)
    {
      int num4 = Mathf.Max(1, num3);
      num2 *= 5f / (float) num4;
    }
    this.m_currentTotalParam = Mathf.CeilToInt(num2);
    return num1;
  }

  /// <summary>
  /// Creates an icon only for members with possibleAnswer, placed at the slot matching their list
  /// index. The icons are appended to m_memberItem, which this method does not clear.
  /// </summary>
  private void InitializeMemberArea()
  {
    List<RaidManager.RaidMemberCtrlData> memberDataList = RaidManager.I.MemberDataList;
    UnityEngine.Object original = Resources.Load("Prefabs/Battle/RaidBattle/Quiz/RaidQuizYesNoMemberItem");
    for (int index = 0; index < memberDataList.Count; ++index)
    {
      if (memberDataList[index] != null && memberDataList[index].possibleAnswer)
      {
        GameObject gameObject = (GameObject) UnityEngine.Object.Instantiate(original);
        Transform transform = gameObject.transform;
        transform.parent = this.m_MemberListRoot.transform;
        transform.localPosition = this.MEMBER_ICON_POSITION[index];
        RaidQuizYesNoMemberItem component = gameObject.GetComponent<RaidQuizYesNoMemberItem>();
        if ((UnityEngine.Object) component != (UnityEngine.Object) null)
        {
          component.Initialize(memberDataList[index].memberID, memberDataList[index].isMe);
          this.m_memberItem.Add(component);
        }
      }
    }
  }

  /// <summary>
  /// The player's own icon is skipped; it is updated only through UpdateOwnIcon. The attack motion
  /// is requested before UpdateParam, so its tier uses the member's previous score.
  /// </summary>
  private void UpdateMemberIcon(long memberId, int param, bool isCorrect, bool _isFinalAnswered, bool isLogOut = false)
  {
    using (List<RaidQuizYesNoMemberItem>.Enumerator enumerator = this.m_memberItem.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        RaidQuizYesNoMemberItem current = enumerator.Current;
        if (!current.isOwn && current.memberId == memberId)
        {
          if (isCorrect && !isLogOut)
            this.RequestAvatorAttackMotion(memberId);
          current.UpdateParam(param, isCorrect, _isFinalAnswered, isLogOut);
          break;
        }
      }
    }
  }

  /// <summary>
  /// ignoreCorrect is the final-answer path. It marks the icon as finally answered through
  /// UpdateParam instead of UpdateOwnParam.
  /// </summary>
  private void UpdateOwnIcon(int param, bool iscorrect, bool isFinalAnswered, bool ignoreCorrect = false)
  {
    using (List<RaidQuizYesNoMemberItem>.Enumerator enumerator = this.m_memberItem.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        RaidQuizYesNoMemberItem current = enumerator.Current;
        if (current.isOwn)
        {
          if (ignoreCorrect)
            current.UpdateParam(param, true, isFinalAnswered, false);
          else
            current.UpdateOwnParam(param, iscorrect);
          break;
        }
      }
    }
  }

  /// <summary>
  /// The tier picks the enemy locator to attack. If no locator exists for that tier, no motion is
  /// played.
  /// </summary>
  private void RequestAvatorAttackMotion(long memberId)
  {
    int currentCorrectParam = this.CalcCurrentCorrectParam();
    Transform targetLocatorPosition = this.m_raidEnemy.GetQTETargetLocatorPosition(currentCorrectParam);
    if (!((UnityEngine.Object) targetLocatorPosition != (UnityEngine.Object) null))
      return;
    this.m_raidParty.RequestAttackMotionForQTE(memberId, targetLocatorPosition.position);
  }

  private void OnCompleteResetAnim()
  {
    this.SetState(8);
  }

  /// <summary>
  /// Adds the correct or incorrect increment and clamps the result at 0. Example: score 2 with an
  /// increment of -5 gives -3, which is stored as 0. The result is then sent and shown on the
  /// player's own icon.
  /// </summary>
  protected void UpdateAnswerResult(bool isCorrect)
  {
    int num = this.m_incorrectAddParam;
    if (isCorrect)
      num = this.m_correctAddParam;
    this.m_currentCorrectParam += num;
    if (this.m_currentCorrectParam < 0)
      this.m_currentCorrectParam = 0;
    this.SendAnswerPacket(this.m_currentCorrectParam, isCorrect, false);
    this.UpdateOwnIcon(this.m_currentCorrectParam, isCorrect, false, false);
  }

  protected void UpdateAnswerResultFinal()
  {
    this.SendAnswerPacket(this.m_currentCorrectParam, false, true);
    this.UpdateOwnIcon(this.m_currentCorrectParam, true, true, true);
  }

  /// <summary>
  /// Without a socket nothing is sent, and other clients keep the last value they received.
  /// </summary>
  protected void SendAnswerPacket(int _currentParam, bool isCorrect, bool isFinalAnswer = false)
  {
    RaidWebSocket webSocket = RaidManager.I.GetWebSocket();
    if (!((UnityEngine.Object) webSocket != (UnityEngine.Object) null))
      return;
    long myId = RaidManager.I.GetWebSocket().GetMyID();
    webSocket.SendQuizYesNoAnser(_currentParam, isCorrect, myId, isFinalAnswer);
  }

  /// <summary>
  /// The packet's integer flags count as true only when they equal 1.
  /// </summary>
  private void OnReceiveYesNoAnswerData(RaidWebSocket.CommonData common, RaidQuizYesNoData data)
  {
    this.UpdateMemberIcon(data.memberId, data.correctParam, data.isCorrect == 1, data.finishFlag == 1, false);
  }

  /// <summary>
  /// Treats every member without possibleAnswer as logged out and finally answered. This lets
  /// CheckReceiveMemberFinalAnswer stop waiting for them.
  /// </summary>
  private void UpdateMemberLogOut()
  {
    using (List<RaidManager.RaidMemberCtrlData>.Enumerator enumerator = RaidManager.I.MemberDataList.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        RaidManager.RaidMemberCtrlData current = enumerator.Current;
        if (current != null && !current.possibleAnswer)
        {
          this.m_raidParty.EndAttackMotionForQTEForMember(current.memberID);
          this.UpdateMemberIcon(current.memberID, 0, true, true, true);
        }
      }
    }
  }

  /// <summary>
  /// Returns true when no active icon is still waiting, including when the list is empty.
  /// </summary>
  protected override bool CheckReceiveMemberFinalAnswer()
  {
    using (List<RaidQuizYesNoMemberItem>.Enumerator enumerator = this.m_memberItem.GetEnumerator())
    {
      while (enumerator.MoveNext())
      {
        RaidQuizYesNoMemberItem current = enumerator.Current;
        if (!((UnityEngine.Object) current == (UnityEngine.Object) null) && !current.isLogOut && !current.isFianlAnsered)
          return false;
      }
    }
    return true;
  }

  private void SetupNextQuiz()
  {
    this.Reset();
  }

  private bool IsCorrect()
  {
    return false;
  }

  /// <summary>
  /// Element 0 is always the correct answer. For Text it is answer[0]; for other genres it is the
  /// largest generated value. The list is then shuffled so the correct entry lands on a random
  /// button.
  /// </summary>
  private void Shuffle()
  {
    this.m_setupDataList.Clear();
    Quiz.RightBrain.SetupDataBase setupDataBase = (Quiz.RightBrain.SetupDataBase) null;
    switch ((Quiz.RightBrain.GenreType) this.m_quizData.subGenreId)
    {
      case Quiz.RightBrain.GenreType.Text:
        for (int index = 0; index < 4; ++index)
        {
          Quiz.RightBrain.SetupTextData setupTextData = new Quiz.RightBrain.SetupTextData();
          setupTextData.isCollect = index == 0;
          setupTextData.text = this.m_quizData.answer[index];
          setupDataBase = (Quiz.RightBrain.SetupDataBase) setupTextData;
          this.m_setupDataList.Add(setupDataBase);
        }
        break;
      default:
        int[] values;
        this.GetRandomValue(out values, this.m_quizData.min, this.m_quizData.max, this.m_quizData.span);
        for (int index = 0; index < 4; ++index)
        {
          Quiz.RightBrain.SetupValueData setupValueData = new Quiz.RightBrain.SetupValueData();
          setupValueData.isCollect = index == 0;
          setupValueData.value = values[index];
          setupDataBase = (Quiz.RightBrain.SetupDataBase) setupValueData;
          this.m_setupDataList.Add(setupDataBase);
        }
        break;
    }
    Utils.ShuffleList<Quiz.RightBrain.SetupDataBase>(this.m_setupDataList);
  }

  /// <summary>
  /// Produces four strictly decreasing values, with each lower bound leaving room for the rest.
  /// Example: min 10, max 50, span 5 could give v0 in [25,50) = 40, v1 in [20,35) = 30, v2 in
  /// [15,25) = 18, v3 in [10,13) = 11.
  /// </summary>
  private void GetRandomValue(out int[] values, int min, int max, int span)
  {
    values = new int[4];
    for (int index = 0; index < 4; ++index)
    {
      int min1 = min + (3 - index) * span;
      values[index] = max = UnityEngine.Random.Range(min1, max);
      max -= span;
    }
  }

  /// <summary>
  /// Disables all buttons at once so that only one press counts. The effect is placed 50 units
  /// along -z from the pressed button.
  /// </summary>
  private void OnAnswer(Quiz.RightBrainAnswerButton selectButton)
  {
    if (this.GameState != 5)
      return;
    this.SetButtonEnable(false);
    Vector3 position = ((Component) selectButton).transform.position;
    this.CreateCorrectEffect(position + Vector3.back * 50f, selectButton.IsCollect);
    if (selectButton.IsCollect)
    {
      EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.OK_1, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
      this.SetState(6);
      this.PlayCollect();
    }
    else
    {
      EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.NG, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
      this.SetState(7);
      this.PlayIncorrect();
    }
  }

  /// <summary>
  /// Pairs setup entry i with button i. Any running iTween is stopped and the button disabled
  /// before the new animation starts, so re-enabling is left to the completion callback.
  /// </summary>
  private void PlayButtonAnimation(Quiz.RightBrainAnswerButton.AninationID animId, float time, float deley, Action onComplete)
  {
    for (int index = 0; index < 4; ++index)
    {
      Quiz.RightBrain.SetupDataBase setupDataBase = this.m_setupDataList[index];
      Quiz.RightBrainAnswerButton m_button = this.m_buttons[index];
      iTween.Stop(((Component) m_button).gameObject);
      m_button.IsEnabledButton = false;
      m_button.Setup(setupDataBase);
      m_button.Play(animId, time, deley, onComplete);
    }
  }

  private void PlayCollect()
  {
    this.UpdateAnswerResult(true);
    EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.OK_1, -1, false, false, true, OneShotSE.SE_TYPE.NORMAL);
    this.SetState(6);
  }

  private void PlayIncorrect()
  {
    this.UpdateAnswerResult(false);
    EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG, -1, false, false, true, OneShotSE.SE_TYPE.NORMAL);
    this.SetState(7);
  }

  private void SetButtonEnable(bool enable)
  {
    for (int index = 0; index < 4; ++index)
      this.m_buttons[index].IsEnabledButton = enable;
  }

  /// <summary>
  /// Nothing happens if the prefab failed to load in Awake. The effect grows from scale 0 to 1
  /// while fading to transparent over 0.5 s.
  /// </summary>
  private void CreateCorrectEffect(Vector3 pos, bool isCorrect)
  {
    if ((UnityEngine.Object) this.m_correctEffectChacheObject == (UnityEngine.Object) null)
      return;
    GameObject gameObject = UnityEngine.Object.Instantiate(this.m_correctEffectChacheObject) as GameObject;
    this.ReplaceAtlasTextureInCorrectEffect(gameObject, isCorrect);
    Transform transform = gameObject.transform;
    transform.position = pos;
    transform.localScale = new Vector3(0.0f, 0.0f, 1f);
    iTween.ScaleTo(gameObject, iTween.Hash("x", (object) 1f, "y", (object) 1f, "easeType", (object) iTween.EaseType.easeOutExpo, "time", (object) 0.5f));
    iTween.ColorTo(gameObject, iTween.Hash("a", (object) 0f, "easeType", (object) iTween.EaseType.easeOutQuad, "time", (object) 0.5f));
  }

  /// <summary>
  /// Swaps the sprite by name within the effect's own atlas, using the first name for a correct
  /// answer and the second for an incorrect one. Nothing changes if the sprite or atlas is missing.
  /// </summary>
  private void ReplaceAtlasTextureInCorrectEffect(GameObject obj, bool isCorrect)
  {
    string name = "marubatsu_maru";
    if (!isCorrect)
      name = "marubatsu_batsu";
    exSprite component = obj.GetComponent<exSprite>();
    if (!((UnityEngine.Object) component != (UnityEngine.Object) null) || !((UnityEngine.Object) component.atlas != (UnityEngine.Object) null))
      return;
    component.SetSprite(component.atlas, component.atlas.GetIndexByName(name), false);
  }
}
