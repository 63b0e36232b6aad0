/*
 * Runs a picture quiz in which a random rectangle of a downloaded image is the blank to fill, and
 * four choices show that cut-out plus three decoys at random distances from it. Update drives an
 * integer state machine: 0 requests every quiz texture, and the download callback moves it to 1.
 * State 1 opens the panel and leads to 3, which waits and then starts the countdown in 2. A press
 * moves the chosen piece through a chain of iTween callbacks (12, then 13), and CheckCorrect then
 * leads to 4 (correct) or 5 (incorrect), both of which pass through 6 and end in 7. SetQuizData
 * must run before state 0 does, because the texture request and the UI read the list. The fields
 * m_selectButtonId, m_correctId and m_timeSpawn carry data between these stages.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 虫食いクイズ・マネージャ.
/// </summary>
public class BlankPictureQuizManager : TresureQuizBase
{
  #region 定数
    private const int BUTTON_NUM = 4;
    /// <summary>
    /// Grey marks the wrong choices and the stopped time bar; orange marks the correct choice after
    /// a wrong answer.
    /// </summary>
    private readonly Color COLOR_GREY = new Color(0.5f, 0.5f, 0.5f, 1.0f);
    private readonly Color COLOR_ORANGE = new Color(1f, 205 / 255f, 88 / 255f, 1f);
    private const float INVOKE_STATE_TIME = 0.5f;
    private const float INVOKE_SCALE_TIME = 0.5f;
    /// <summary>
    /// Fallback time limit when the quiz data gives none or a value of zero or less;
    /// PlayPartialPictureMove also uses it as the z shift of the moving piece.
    /// </summary>
    private const float DEFAULT_QUIZ_LIMIT_TIME = 20;
    private const float DEFAULT_TIME_GAUGE_WIDTH = 16;
    private const float DEFAULT_TIME_GAUGE_LOCAL_X_SCALE = 22.6f;
    private const int INVALID_ID = -1;
    private const float CORRECT_STATE_TIME = 1.0f;
    private const float INCORRECT_STATE_TIME = 1.5f;
    /// <summary>
    /// Blank height as a fraction of the picture; its width is BLANK_SCALE * PICTURE_ASPECT_RATIO =
    /// 0.25, so every choice rectangle is 0.25 by 1/3.
    /// </summary>
    private const float BLANK_SCALE = (1f / 3);
    private const float PARTIAL_PICTURE_MOVE_TIME = 0.3f;
    private const float PARTIAL_PICTURE_MOVE_DELAY_TIME = 0.1f;
    private const float PARTIAL_PICTURE_MOVE_DELAY_AFTER = 0.2f;
    private const float PARTIAL_PICTURE_MOVE_AFETR_TIME = 0.9f;
    private const float PARTIAL_PICTURE_FRAME_FADE_START_TIME = 0.05f;
    private const float PARTIAL_PICTURE_FRAME_FADE_TIME = 0.25f;
    /// <summary>
    /// Scales x so that a blank 0.25 wide stays inside 0..1 when its origin lies in 0..0.75.
    /// </summary>
    private const float PICTURE_ASPECT_RATIO = 0.75f;
    #endregion

    #region ステート
  /// <summary>
  /// 画像ダウンロードステート.
  /// </summary>
  public const int STATE_IMAGE_DOWNLOAD = 11;

  /// <summary>
  /// 虫食いピクチャ移動ステート.
  /// </summary>
  public const int STATE_PARTIAL_PICTURE_MOVE = 12;

  /// <summary>
  /// 虫食いピクチャ移動後ステート.
  /// </summary>
  public const int STATE_PARTIAL_PICTURE_MOVE_AFTER = 13;
  #endregion

    #region 変数
  /// <summary>
  /// 枠まで全て含んだ親GO.
  /// </summary>
  [SerializeField]
    GameObject m_panel = null;

  /// <summary>
  /// 問題文.
  /// </summary>
  [SerializeField]
    SysFontText m_questionText = null;

  /// <summary>
  /// 虫食いピクチャのレンダラ.
  /// </summary>
  [SerializeField]
    MeshRenderer m_pictureRenderer = null;

  /// <summary>
  /// 窓GO.
  /// </summary>
  [SerializeField]
    GameObject m_window = null;

  /// <summary>
  /// 正解表示GO.
  /// </summary>
  [SerializeField]
    GameObject m_seikai = null;

  /// <summary>
  /// 不正解表示GO.
  /// </summary>
  [SerializeField]
    GameObject m_fuseikai = null;

  /// <summary>
  /// 周りの装飾込みのメイン絵.
  /// </summary>
  [SerializeField]
    GameObject m_mainImage = null;

  /// <summary>
  /// 難易度★のGOリスト.
  /// </summary>
  [SerializeField]
    GameObject[] m_difficultyStars = null;

  /// <summary>
  /// 残り時間バーのGO.
  /// </summary>
  [SerializeField]
    GameObject m_timeBar = null;

  /// <summary>
  /// 残り時間バーのSprite.
  /// </summary>
  [SerializeField]
    exSprite m_timeBarExSprite = null;

  /// <summary>
  /// 残り時間.
  /// </summary>
  [SerializeField]
    SysFontText m_timeDigit = null;

  /// <summary>
  /// 左背景のSprite.
  /// </summary>
  [SerializeField]
    exSprite m_leftBGSprite = null;

  /// <summary>
  /// 右背景のSprite.
  /// </summary>
  [SerializeField]
    exSprite m_rightBGSprite = null;

  /// <summary>
  /// 回答ボタン.
  /// </summary>
  [SerializeField]
    List<BlankPictureQuizButton> m_buttons = null;

  /// <summary>
  /// 虫食い部分のあるべき場所のローカライザ.
  /// </summary>
  [SerializeField]
    GameObject m_originBlankLocator = null;

  /// <summary>
  /// 正解した時に出るパーティクル.
  /// </summary>
  [SerializeField]
    GameObject m_correctParticle = null;

  /// <summary>
  /// クイズデータリスト.
  /// </summary>
    List<QuizData> m_quizDataList = null;

  /// <summary>
  /// 選択した場所ID.
  /// </summary>
    int m_selectButtonId = INVALID_ID;

  /// <summary>
  /// 制限時間.
  /// </summary>
    float m_time = 0f;

  /// <summary>
  /// 制限時間の最大.
  /// </summary>
    float m_timeMax = 0f;

  /// <summary>
  /// 次へ移動する間の時間.
  /// </summary>
    float m_timeSpawn = 0f;

  /// <summary>
  /// 使用しているクイズデータのインデックス.
  /// </summary>
    int m_nowQuizIndex;

  /// <summary>
  /// 正解のインデックス.
  /// </summary>
    int m_correctId = INVALID_ID;

  /// <summary>
  /// 強制的に正解演出をする時．
  /// </summary>
    bool m_isForceCorrect;

  /// <summary>
  /// TextureリストID.
  /// </summary>
    Dictionary<string, Texture2D> m_texture2DDictionary = new Dictionary<string, Texture2D>();

  /// <summary>
  /// ダミー描写用ランダム計算最小値.
  /// </summary>
    int m_distanceRateMin = 20;

  /// <summary>
  /// ダミー描画用ランダム最大.
  /// </summary>
    int m_distanceRateMax = 100;
    #endregion

  #region パブリック関数
  /// <summary>
  /// 初期化処理
  /// </summary>
  public override void Init()
  {
    // On 4:3 Android screens the side backgrounds are stretched to cover the wider area.
    if(Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_4_3)
    {
      AdjustWideTabletResolution();
    }

    // Everything stays hidden until Invoke shows it once the texture download has finished.
    m_panel.SetActive(false);
    m_window.SetActive(false);
    m_seikai.SetActive(false);
    m_fuseikai.SetActive(false);
    m_mainImage.SetActive(false);

    if (m_buttons != null)
    {
      for (int i = 0; i < m_buttons.Count; i++)
      {
        m_buttons[i].gameObject.SetActive(false);
      }
    }

    Reset();

    // State 0 makes the next Update start the texture download.
    this.state = 0;
  }

  /// <summary>
  /// リセット処理.
  /// </summary>
    private void Reset()
  {
    // Clears the question text and the difficulty stars; SetupNowQuizUI only turns stars on, so
    // this is the step that hides them.
    m_questionText.Text = string.Empty;

    for (int i = 0; i < m_difficultyStars.Length; i++)
    {
      m_difficultyStars[i].SetActive(false);
    }
  }

  /// <summary>
  /// クイズデータリストのセットを行う。
  /// </summary>
  /// <param name="quizDataList"></param>
  public override void SetQuizData(List<QuizData> quizDataList)
  {
    // A null or empty list is ignored, so any list set earlier is kept.
    if (quizDataList == null || quizDataList.Count == 0)
      return;

    m_quizDataList = quizDataList;

    for (int i = 0; i < m_quizDataList.Count; i++)
    {
      // Replaces "@@" with a newline in the caller's own QuizData objects; a second call has no
      // further effect because the markers are already gone.
      m_quizDataList[i].text = m_quizDataList[i].text.Replace("@@", "\n");
    }

    m_nowQuizIndex = 0;
  }
  #endregion

  #region プライベート関数
  /// <summary>
  /// 解放処理.
  /// </summary>
    private void Release()
  {
    Utils.DestroyTexture(ref m_texture2DDictionary);
  }

  /// <summary>
  /// アップデート.
  /// </summary>
    private new void Update()
  {
    switch (this.state)
    {
      case 0:
        {
          InitTimeBar();

          m_questionText.Text = string.Empty;

          // The callback moves to state 1 on success; until then state STATE_IMAGE_DOWNLOAD does
          // nothing.
          RequestPictureImage(OnCompleteImageDownload);

          this.state = STATE_IMAGE_DOWNLOAD;
        }
        break;
      case STATE_IMAGE_DOWNLOAD:
        {//StateControl中
        }
        break;
      case 1:
        {
          Invoke();

          m_timeSpawn = INVOKE_STATE_TIME;
          // 1 + 2 gives state 3, the opening wait.
          this.state += 2;
        }
        break;
      case 3:
        {
          // Waits INVOKE_STATE_TIME (0.5 s of scaled time) for the window to open before the limit
          // is loaded and the countdown starts.
          m_timeSpawn -= Time.deltaTime;

          if (m_timeSpawn < 0)
          {
            m_timeMax = GetLimitTime();
            m_time = m_timeMax;

            SetStopTime(false);

            this.state = 2;
          }
        }
        break;
      case 2:
        {
          // A true result means time ran out and PlayIncorrect has already moved the state to 5;
          // otherwise the selection is checked on this frame.
          if (UpdateQuizTime() == false)
          {
            CheckSelect();
          }

          // Shows two decimals, e.g. 12.3456 becomes "12.35".
          m_timeDigit.Text = m_time.ToString("f2");
          UpdateTimeBar();
        }
        break;
      case STATE_PARTIAL_PICTURE_MOVE:
        {//StateControl中
        }
        break;
      case STATE_PARTIAL_PICTURE_MOVE_AFTER:
        {
          // Uses unscaled time, like the iTween chain that enters this state, and waits
          // PARTIAL_PICTURE_MOVE_AFETR_TIME (0.9 s) before judging.
          m_timeSpawn -= Time.unscaledDeltaTime;

          if (m_timeSpawn < 0)
          {
            CheckCorrect();
          }
        }
        break;
      case 4:
        {
          // After CORRECT_STATE_TIME the state moves to 6 without a new wait, so m_timeSpawn is
          // already negative and state 6 passes on the next frame.
          m_timeSpawn -= Time.deltaTime;

          if (m_timeSpawn < 0)
          {
            //クエスト終了
            this.state = 6;
            isCollect = true;
          }
        }
        break;
      case 5:
        {
          // PlayIncorrect does not set m_timeSpawn, and the value left from the earlier waits is
          // already negative, so this state passes on the next frame; the 1.5 s wait then happens
          // in state 6.
          m_timeSpawn -= Time.deltaTime;

          if (m_timeSpawn < 0)
          {
            m_timeSpawn = INCORRECT_STATE_TIME;
            this.state = 6;
            isCollect = false;
          }
        }
        break;
      case 6:
        {
          m_timeSpawn -= Time.deltaTime;

          if (m_timeSpawn < 0)
          {
            this.state = 7;
          }
        }
        break;
      case 8:
        {
          // If the quiz was counting down when state 8 was entered, the clock keeps running, and a
          // timeout calls PlayIncorrect, which moves the state to 5.
          if (state_bk == 2)
          {
            UpdateQuizTime();
          }

          IQuestMenu menu = (m_QuestMenu.GetComponent(typeof(IQuestMenu))) as IQuestMenu;

          if (menu != null && menu.CheckRetired() == true)
          {
            this.state = 9;
            QuestManager.GetInstance().DestroyTreasureBox();
            // Retiring removes the treasure box and returns to the tournament or the quest map,
            // depending on IsTournament.
            GameManager.GetInstance().ChangeScene(GameManager.GetInstance().IsTournament() ? GameManager.SceneState.TOURNAMENT : GameManager.SceneState.QUEST_MAP);
          }
          else if (menu != null && menu.CheckCancelRetired() == true)
          {
            // Cancelling restores the saved state and destroys the menu object.
            this.state = state_bk;
            Destroy(m_QuestMenu);
            m_QuestMenu = null;
          }
        }
        break;
    }
  }

  /// <summary>
  /// 時間バー初期化.
  /// </summary>
    private void InitTimeBar()
  {
    if (m_timeBarExSprite != null)
    {
      // Resets the bar to its full length, before the quiz limit is known.
      m_timeBarExSprite.width = DEFAULT_TIME_GAUGE_WIDTH;
    }

    if (m_timeBar != null)
    {
      m_timeBar.transform.localScale = new Vector3(DEFAULT_TIME_GAUGE_LOCAL_X_SCALE, 1f, 1f);
    }
  }

  /// <summary>
  /// 時間バーアップデート.
  /// </summary>
    private void UpdateTimeBar()
  {
    m_timeBarExSprite.width = DEFAULT_TIME_GAUGE_WIDTH;
    // Scales x by the share of time left, e.g. 10 s of 20 s gives 0.5 * 22.6 = 11.3; m_timeMax is
    // always above zero because GetLimitTime falls back to 20.
    m_timeBar.transform.localScale = new Vector3((m_time / m_timeMax) * DEFAULT_TIME_GAUGE_LOCAL_X_SCALE, 1f, 1f);
  }

  /// <summary>
  /// クイズタイムアップデート.
  /// </summary>
  /// <returns></returns>
    private bool UpdateQuizTime()
  {
    bool ret = false;
    // Unscaled time keeps the countdown at real speed whatever the time scale is.
    m_time -= Time.unscaledDeltaTime;
    if (m_time < 0)
    {
      // Clamped so the digits and the bar never show a negative value.
      m_time = 0;
      //時間切れ

      PlayIncorrect();
      ret = true;
    }

    return ret;
  }

  /// <summary>
  /// 召喚.
  /// </summary>
    private void Invoke()
  {
    // The panel is activated before the UI is built and its animation is played.
    m_panel.SetActive(true);

    //空の状態でInvokeをしてから形成.
    SetupNowQuizUI();

    //アニメーター再生.
    m_panel.animation.Play();

    //窓.
    m_window.SetActive(true);
    // The window starts flat on y and then grows to full height over INVOKE_SCALE_TIME; stopping
    // earlier tweens on it first keeps them from fighting this one.
    m_window.transform.localScale = new Vector3(1f, 0f, 1f);

    iTween.Stop(m_window.gameObject);
    iTween.ScaleTo(m_window.gameObject,
      iTween.Hash(
        "y", 1f, "time", INVOKE_SCALE_TIME));

    m_mainImage.SetActive(true);
  }

  /// <summary>
  /// 現在のクイズUIを形成する.
  /// </summary>
    private void SetupNowQuizUI()
  {
    // Without data the UI keeps the empty state set by Reset.
    QuizData data = GetNowQuizData();
    if (data == null)
    {
      return;
    }

    // Turns on one star per difficulty level, ignoring levels beyond the number of star objects.
    for (int i = 0; i < data.difficulty; i++)
    {
      if (i < m_difficultyStars.Length)
      {
        m_difficultyStars[i].SetActive(true);
      }
    }

    m_distanceRateMin = data.blankPictureMin;
    m_distanceRateMax = data.blankPictureMax;
    m_questionText.Text = data.text;

    if (m_texture2DDictionary != null)
    {
      Texture2D texture = null;
      // The key must match the path format RequestPictureImage stores under.
      m_texture2DDictionary.TryGetValue("picturequiz/" + data.blankPictureImgName + ".png", out texture);
      // A missing texture leaves every button hidden and m_correctId unchanged.
      if (texture == null) return;

      //局所座標(画像が占める GameObject上での割合)
      Vector4 point = CreateCorrectBlankPosition();
      // Decoy origins are worked out from the correct origin, so the order of these calls matters.
      List<Vector4> incorrectPointList = CreateIncorrectBlankPosition(point);

      SetupBlankPicture(texture);

      List<BlankPictureQuizButtonData> dataList = new List<BlankPictureQuizButtonData>();

      //選択肢.
      {
        //正解.
        BlankPictureQuizButtonData correctButtonData = new BlankPictureQuizButtonData(
            texture,
            new Rect(point.x, point.y, BLANK_SCALE * PICTURE_ASPECT_RATIO, BLANK_SCALE),
            true);
        // The correct choice is added first, and the shuffle below moves it to a random index.
        dataList.Add(correctButtonData);

        //不正解.
        for (int i = 0; i < incorrectPointList.Count; i++)
        {
          BlankPictureQuizButtonData buttonData = new BlankPictureQuizButtonData(
              texture,
              new Rect(incorrectPointList[i].x, incorrectPointList[i].y, BLANK_SCALE * PICTURE_ASPECT_RATIO, BLANK_SCALE),
              false);

          dataList.Add(buttonData);
        }
      }

      //シャッフル.
      Utils.ShuffleList(dataList);

      //適用.
      for (int i = 0; i < dataList.Count; i++)
      {
        if (dataList[i].isCorrect == true)
        {
          // After the shuffle, the correct entry's index becomes the answer key that IsCorrect
          // compares against the pressed button ID.
          m_correctId = i;
        }

        // Entries beyond the number of buttons are not shown.
        if (i < m_buttons.Count)
        {
          m_buttons[i].Initialize(i, dataList[i], OnPressedBlankPictureButton);
          m_buttons[i].gameObject.SetActive(true);
        }
      }

      if (m_originBlankLocator != null)
      {
        Vector3 locPos = m_originBlankLocator.transform.localPosition;
        // Maps the 0..1 origin to a local offset on a 400 by 300 area centred on zero, e.g. x 0.1
        // gives (0.1 - 0.5) * 400 = -160.
        locPos.x = (point.x - 0.5f) * 400f;
        locPos.y = (point.y - 0.5f) * 300f;
        m_originBlankLocator.transform.localPosition = locPos;

        if (m_correctParticle != null)
        {
          Vector3 particlePos = m_correctParticle.transform.localPosition;
          // The correct-answer particle sits 50 units right of and above the blank position.
          particlePos.x = locPos.x + 50f;
          particlePos.y = locPos.y + 50f;
          m_correctParticle.transform.localPosition = particlePos;
        }
      }
    }
  }

  /// <summary>
  /// 虫食い画像メインのセット.
  /// </summary>
  /// <param name="texture"></param>
    private void SetupBlankPicture(Texture2D texture)
  {
    // Puts the full texture on the main picture; which area is shown as the blank depends on the
    // button data and the locator.
    Utils.SetRendererMainTexture(m_pictureRenderer, texture, false);
  }

  /// <summary>
  /// 虫食い部分の座標を作る.
  /// </summary>
    private Vector4 CreateCorrectBlankPosition()
  {
    //位置: 0~1の2次元上での座標を定義する。
    float x = Random.Range(0f, 1.0f);
    float y = Random.Range(0f, 1.0f);

    // x is scaled into 0..0.75 and y into 0..2/3, so a blank 0.25 wide and 1/3 tall always fits
    // inside 0..1; e.g. x = y = 0.5 gives (0.375, 0.333).
    float cx = PICTURE_ASPECT_RATIO * x;
    float cy = (1f - BLANK_SCALE) * y;

    return new Vector4(cx, cy, 0, 0);
  }

  /// <summary>
  /// 間違いの虫食い部分の座標を作る.
  /// </summary>
  /// <param name="correctPos"></param>
    private List<Vector4> CreateIncorrectBlankPosition(Vector4 correctPos)
  {
    List<Vector4> retList = new List<Vector4>();

    // Keeps the rates usable, e.g. min 5 and max 95 become 10 and 90, and max always ends at least
    // 10 above min.
    m_distanceRateMin = Mathf.Clamp(m_distanceRateMin, 10, 50);
    m_distanceRateMax = Mathf.Clamp(m_distanceRateMax, m_distanceRateMin + 10, 90);

    //原点群（正解ブランクの位置が大きさ0で、画像を囲むx*yの矩形の４点）.
    List<Vector2> pointList = new List<Vector2>();
    pointList.Add(new Vector2(correctPos.x, correctPos.y));

    // Distance from the correct origin to the farthest corner of the allowed origin area (0..0.75
    // by 0..2/3).
    float maxDistance = Mathf.Max(
          Vector2.Distance(new Vector2(PICTURE_ASPECT_RATIO, (1f - BLANK_SCALE)), new Vector2(correctPos.x, correctPos.y)),
          Vector2.Distance(new Vector2(0, (1f - BLANK_SCALE)), new Vector2(correctPos.x, correctPos.y)),
          Vector2.Distance(Vector2.zero, new Vector2(correctPos.x, correctPos.y)),
          Vector2.Distance(new Vector2(PICTURE_ASPECT_RATIO, 0), new Vector2(correctPos.x, correctPos.y))
        );

    // Each decoy lies between these radii, e.g. maxDistance 0.8 with rates 20 and 100 gives a
    // radius from 0.16 to 0.8.
    float minRange = maxDistance * m_distanceRateMin / 100f;
    float maxRange = maxDistance * m_distanceRateMax / 100f;

    // Builds three decoys, which with the correct choice makes four.
    for (int i = 0; i < 3; i++)
    {
      float distance = Random.Range(minRange, maxRange);

      //andGroup.
      float[] andGroup = new float[8];

      // Distances from the correct origin to the right and top edges of the origin area; the next
      // two are distances to the left and bottom edges.
      float xCMPDistance = PICTURE_ASPECT_RATIO - correctPos.x;//各原点と中心とのx軸上の差
      float yCMPDistance = (1f - BLANK_SCALE) - correctPos.y;//各原点と中心とのxy軸上の差

      float xCOMDistance = correctPos.x;//各原点と中心とのx軸上の差
      float yCOMDistance = correctPos.y;//各原点と中心とのxy軸上の差

      //距離の可否.
      if (Vector2.Distance(new Vector2(PICTURE_ASPECT_RATIO, (1f - BLANK_SCALE)), new Vector2(correctPos.x, correctPos.y)) > distance)
      {
        //計算に問題のある値が来た時対策.
        andGroup[0] = Mathf.Acos(Mathf.Clamp01(xCMPDistance / distance));
        // Each pair of andGroup entries is the start and end of an arc of angles in one quarter
        // (starting at 0, π/2, π and 3π/2). Clamp01 keeps Acos and Asin inside 0..π/2; e.g. with
        // 0.375 to the right edge and radius 0.2, acos(1) = 0 and asin(1) = π/2, so the whole
        // quarter is open.
        andGroup[1] = Mathf.Asin(Mathf.Clamp01(yCMPDistance / distance));
      }
      else
      {
        andGroup[0] = 0f;
        // A near corner collapses this quarter to a zero-width arc, so no angle is drawn from it.
        andGroup[1] = 0f;
      }

      if (Vector2.Distance(new Vector2(0, (1f - BLANK_SCALE)), new Vector2(correctPos.x, correctPos.y)) > distance)
      {
        //計算に問題のある値が来た時対策.
        andGroup[2] = Mathf.PI * 0.5f + Mathf.Acos(Mathf.Clamp01(yCMPDistance / distance));
        andGroup[3] = Mathf.PI * 0.5f + Mathf.Asin(Mathf.Clamp01(xCOMDistance / distance));
      }
      else
      {
        andGroup[2] = Mathf.PI * 0.5f;
        andGroup[3] = Mathf.PI * 0.5f;
      }

      if (Vector2.Distance(Vector2.zero, new Vector2(correctPos.x, correctPos.y)) > distance)
      {
        //計算に問題のある値が来た時対策.
        andGroup[4] = Mathf.PI + Mathf.Acos(Mathf.Clamp01(xCOMDistance / distance));
        andGroup[5] = Mathf.PI + Mathf.Asin(Mathf.Clamp01(yCOMDistance / distance));
      }
      else
      {
        andGroup[4] = Mathf.PI;
        andGroup[5] = Mathf.PI;
      }

      if (Vector2.Distance(new Vector2(PICTURE_ASPECT_RATIO, 0), new Vector2(correctPos.x, correctPos.y)) > distance)
      {
        //計算に問題のある値が来た時対策.
        andGroup[6] = 3f * Mathf.PI * 0.5f + Mathf.Acos(Mathf.Clamp01(yCOMDistance / distance));
        andGroup[7] = 3f * Mathf.PI * 0.5f + Mathf.Asin(Mathf.Clamp01(xCMPDistance / distance));
      }
      else
      {
        andGroup[6] = 3f * Mathf.PI * 0.5f;
        andGroup[7] = 3f * Mathf.PI * 0.5f;
      }

      // Total width of the four arcs; one angle is drawn uniformly over it and then mapped into
      // the arc it falls in.
      float totalAngle =
          andGroup[1] - andGroup[0] + (andGroup[3] - andGroup[2]) + (andGroup[5] - andGroup[4]) + (andGroup[7] - andGroup[6]);

      float calcAngle = Random.Range(0f, totalAngle);

      //位置.
      if (calcAngle < (andGroup[1] - andGroup[0]))
      {
        // Example: with arc widths 0.5 and 1.0, a draw of 0.7 is not below 0.5, so it falls in the
        // second arc and becomes 0.2 + andGroup[2]. A total of zero ends in the last branch at
        // 3π/2.
        calcAngle += andGroup[0];
      }
      else if ((calcAngle >= (andGroup[1] - andGroup[0])) && calcAngle < (andGroup[3] - andGroup[2] + (andGroup[1] - andGroup[0])))
      {
        calcAngle = calcAngle - (andGroup[1] - andGroup[0]) + andGroup[2];
      }
      else if ((calcAngle >= (andGroup[3] - andGroup[2] + (andGroup[1] - andGroup[0]))) && calcAngle < (andGroup[5] - andGroup[4] + (andGroup[3] - andGroup[2]) + (andGroup[1] - andGroup[0])))
      {
        calcAngle = calcAngle - (andGroup[1] - andGroup[0]) - (andGroup[3] - andGroup[2]) + andGroup[4];
      }
      else
      {
        calcAngle = calcAngle - (andGroup[1] - andGroup[0]) - (andGroup[3] - andGroup[2]) - (andGroup[5] - andGroup[4]) + andGroup[6];
      }

      // The x offset is scaled by the aspect ratio, while the arcs were worked out without that
      // scaling.
      float setX = correctPos.x + distance * Mathf.Cos(calcAngle) * PICTURE_ASPECT_RATIO;
      float setY = correctPos.y + distance * Mathf.Sin(calcAngle);

      retList.Add(new Vector4(setX, setY, 0f, 0f));
    }

    return retList;
  }

  /// <summary>
  /// 各虫食いボタンを押した時.
  /// </summary>
  /// <param name="buttonID"></param>
    void OnPressedBlankPictureButton(int buttonID)
  {
    // Only records the press; CheckSelect acts on it during the next state-2 frame.
    m_selectButtonId = buttonID;
  }

  /// <summary>
  /// 現在のクイズデータを返す。
  /// </summary>
  /// <returns></returns>
    private QuizData GetNowQuizData()
  {
    QuizData retData = null;

    // Returns null when no list has been set or the index is past its end.
    if ((m_quizDataList != null) && (m_nowQuizIndex < m_quizDataList.Count))
    {
      retData = m_quizDataList[m_nowQuizIndex];
    }

    return retData;
  }

  /// <summary>
  /// 選択チェック.
  /// </summary>
    private void CheckSelect()
  {
    // SaveResult runs on every countdown frame. If m_isForceCorrect is set, IsCorrect inside it
    // fills m_selectButtonId, so the move starts without a press.
    SaveResult();
    
    if (m_selectButtonId != INVALID_ID)
    {
      // The state changes before the tween chain starts, so Update stays idle in state 12 until
      // OnCompletePartialPictureSecondMove moves it on.
      state = STATE_PARTIAL_PICTURE_MOVE;
      PlayPartialPictureMove();
      SetStopTime(true);
    }
  }

  /// <summary>
  /// 正解チェック.
  /// </summary>
    private void CheckCorrect()
  {
    if (IsCorrect())
    {
      //正解.
      PlayCorrect();
    }
    else
    {
      //誤解答.
      PlayIncorrect();
    }
  }

  /// <summary>
  /// 解答を保存する.
  /// </summary>
    private void SaveResult()
  {
    // A correct answer is logged with result 1, and a treasure result is added and the data saved
    // only when this is the last quiz left.
    if (IsCorrect())
    {
      QuizData quistData = GetNowQuizData();
      if (quistData != null)
      {
        QuizLogData quizLogData = new QuizLogData(AbstractNetworkAction.userId, quistData.id, quistData.type, quistData.genreId, 1);
        PlayersStatus.GetInstance().quizLog.Add(quizLogData);
      }

      if(GetRemainQuizNum() <= 1)
      {
        var result = new TreasureResultData(QuestManager.GetInstance().currentStep-1, 1);
        QuestManager.GetInstance().treasureArrayList.Add(result);

        PlayersStatus.GetInstance().SaveAllPlayerStatus(false);
      }
    }
    else if (m_selectButtonId != INVALID_ID)
    {
      QuizData quistData = GetNowQuizData();
      if (quistData != null)
      {
        QuizLogData quizLogData = new QuizLogData(AbstractNetworkAction.userId, quistData.id, quistData.type, quistData.genreId, 0);
        PlayersStatus.GetInstance().quizLog.Add(quizLogData);

        var result = new TreasureResultData(QuestManager.GetInstance().currentStep-1, 0);
        QuestManager.GetInstance().treasureArrayList.Add(result);
        
        PlayersStatus.GetInstance().SaveAllPlayerStatus(false);
      }
    }
  }

  /// <summary>
  /// 残りのクイズ問数を返す。
  /// </summary>
  /// <returns></returns>
  private int GetRemainQuizNum()
  {
    int ret = 0;  

    if((m_quizDataList != null) && (m_quizDataList.Count != 0))
    {
      // E.g. one quiz at index 0 gives 1, which SaveResult counts as the last quiz.
      ret = m_quizDataList.Count-m_nowQuizIndex;
    }

    return ret;
  }
  
  /// <summary>
  /// 解答が正解かどうか調べる.
  /// </summary>
  /// <returns></returns>
    private bool IsCorrect()
  {
    // This check comes first, so a forced answer wins over any press.
    if (m_isForceCorrect == true)
    {
      m_selectButtonId = GetCorrectId();
      m_isForceCorrect = false;
      return true;
    }
    else if (m_selectButtonId == GetCorrectId())
    {
      return true;
    }

    return false;
  }

  /// <summary>
  /// 虫食いピクチャ移動開始.
  /// </summary>
    private void PlayPartialPictureMove()
  {
    if (m_selectButtonId == INVALID_ID)
    {
      return;
    }

    // Turns off input so a second press cannot change m_selectButtonId during the move.
    SetButtonEnable(false);

    var pictureGo = m_buttons[m_selectButtonId].GetPictureObject();

    Vector3 pictureGoPos = pictureGo.transform.position;
    // Moves the piece by -20 on z before the move; OnCompletePartialPictureSecondMove sets z back
    // to the locator's depth.
    pictureGoPos.z -= DEFAULT_QUIZ_LIMIT_TIME;
    pictureGo.transform.position = pictureGoPos;

    Vector3 originPos = m_originBlankLocator.transform.position;

    float time = PARTIAL_PICTURE_MOVE_TIME;

    // First leg: the piece covers 98% of the way to the blank in 0.3 s with easeOutExpo, and the
    // rest is covered later. Callbacks are found by the method names in these strings, so renaming
    // a method breaks the chain.
    iTween.MoveTo(pictureGo,
      iTween.Hash(
      "x", Mathf.Lerp(pictureGoPos.x, originPos.x, 0.98f),
      "y", Mathf.Lerp(pictureGoPos.y, originPos.y, 0.98f),
      "time", time,
      "easetype", "easeOutExpo",
      "ignoretimescale", true,
      "oncomplete", "OnCompletePartialPictureFirstMove",
      "oncompletetarget", this.gameObject,
      "absolutecomplete", true));

    SoundManager.GetInstance().PlaySE(SoundManager.SE.UI_Move, -1, true, false, true, OneShotSE.SE_TYPE.NORMAL);
  }

  /// <summary>
  /// 虫食いピクチャ移動完了.
  /// </summary>
    private void OnCompletePartialPictureFirstMove()
  {
    //移動したところで少し止める.
    float time = PARTIAL_PICTURE_MOVE_DELAY_TIME;

    // This ValueTo only acts as a 0.1 s timer that ignores the time scale; its oncomplete
    // continues the chain.
    iTween.ValueTo(this.gameObject,
      iTween.Hash("from", 0, "to", 1f, "time", time,
        "ignoretimescale", true, "onupdate", "dummy", 
        "oncomplete", "OnCompletePartialPictureStopDelay", 
        "oncompletetarget", this.gameObject,
        "absolutecomplete", true));
  }

  /// <summary>
  /// 止めるコンプリート.
  /// </summary>
    private void OnCompletePartialPictureStopDelay()
  {
    // Relies on m_selectButtonId being unchanged since the move began, which holds because the
    // buttons are disabled.
    var pictureGo = m_buttons[m_selectButtonId].GetPictureObject();
    
    //ブランクイメージのある位置に戻す.
    Vector3 originPos = m_originBlankLocator.transform.position;

    float time = PARTIAL_PICTURE_MOVE_DELAY_AFTER;

    // Second leg: the piece covers the remaining 2% in a straight line over 0.2 s.
    iTween.MoveTo(pictureGo,
      iTween.Hash(
      "x", originPos.x,
      "y", originPos.y,
      "time", time,
      "easetype", "linear",
      "ignoretimescale", true,
      "oncomplete", "OnCompletePartialPictureSecondMove",
      "oncompletetarget", this.gameObject,
      "absolutecomplete", true));
  }

  /// <summary>
  /// 虫食いピクチャ移動完了（後半）
  /// </summary>
    private void OnCompletePartialPictureSecondMove()
  {
    //描画順を変？
    var pictureGo = m_buttons[m_selectButtonId].GetPictureObject();
    // Restores the depth the first move changed, so the piece sits level with the blank.
    Vector3 pos = pictureGo.transform.position;
    pos.z = m_originBlankLocator.transform.position.z;
    pictureGo.transform.position = pos;

    //サウンド.
    SoundManager.GetInstance().PlaySE(SoundManager.SE.Select, -1, true, false, true, OneShotSE.SE_TYPE.NORMAL);

    //正解ならここで見栄えようのパーティクル.
    if (IsCorrect() == true)
    {
      if (m_correctParticle != null)
      {
        m_correctParticle.SetActive(true);
      }
    }

    //虫食い枠を消してく.
    float time = PARTIAL_PICTURE_FRAME_FADE_START_TIME;

    // Waits 0.05 s, then StartFrameFadeOut fades the chosen button's frame.
    iTween.ValueTo(this.gameObject,
      iTween.Hash("from", 0, "to", 1f, "time", time,
        "ignoretimescale", true, "onupdate", "dummy", 
        "oncomplete", "StartFrameFadeOut",
        "oncompletetarget", this.gameObject,
        "absolutecomplete", true));

    //虫食いオブジェクトを非表示化.
    m_originBlankLocator.SetActive(false);

    //次のステートへ.
    state = STATE_PARTIAL_PICTURE_MOVE_AFTER;
    // State 13 counts this down in unscaled time and then calls CheckCorrect.
    m_timeSpawn = PARTIAL_PICTURE_MOVE_AFETR_TIME;
  }

  /// <summary>
  /// 虫食いボタンの枠を消していく開始.
  /// </summary>
    private void StartFrameFadeOut()
  {
    //次の文字表示まで少し時間を置く.
    float time = PARTIAL_PICTURE_FRAME_FADE_TIME;

    // Each frame OnUpdateFrameFadeOut receives an alpha running from 1 to 0 over 0.25 s with
    // easeInExpo.
    iTween.ValueTo(this.gameObject,
      iTween.Hash("from", 1f, "to", 0f, "time", time,
        "ignoretimescale", true, "easetype", iTween.EaseType.easeInExpo, 
        "onupdate", "OnUpdateFrameFadeOut", "absoluteapply", true));
  }

  /// <summary>
  /// 虫食いボタンの枠を消す。
  /// </summary>
    private void OnUpdateFrameFadeOut(float alpha)
  {
    m_buttons[m_selectButtonId].SetFrameAlpha(alpha);
  }

  /// <summary>
  /// 正解演出再生.
  /// </summary>
    private void PlayCorrect()
  {
    // Stops the countdown sound, greys the bar and blocks input before the result is shown.
    SetStopTime(true);

    m_seikai.SetActive(true);
    // Stopping before playing makes the animation restart from its first frame.
    m_seikai.animation.Stop();
    m_seikai.animation.Play();

    SoundManager.GetInstance().PlaySE(SoundManager.SE.OK_1, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

    m_timeSpawn = CORRECT_STATE_TIME;
    // State 4 waits CORRECT_STATE_TIME (1 s) before the quest is marked as collected.
    state = 4;
  }

  /// <summary>
  /// 不正解演出再生.
  /// </summary>
    private void PlayIncorrect()
  {
    SetStopTime(true);

    // Also reached on timeout, when no button is selected and every wrong choice is covered.
    RequestIncorrectButtonColorAnim();

    m_fuseikai.SetActive(true);
    m_fuseikai.animation.Stop();
    m_fuseikai.animation.Play();

    SoundManager.GetInstance().PlaySE(SoundManager.SE.NG, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

    // Can be reached while the quest menu is open (state 8), which is why an open dialog is closed
    // below.
    state = 5;

    //メニュー表示中にダイアログが開いていれば閉じる.
    if (m_QuestMenu && DialogManager.GetInstance() && DialogManager.GetInstance().GetDialog())
    {
      DialogManager.GetInstance().GetDialog().ForceClose();
    }
  }

  /// <summary>
  /// ボタンの色を演出用に変更する。
  /// </summary>
    private void RequestIncorrectButtonColorAnim()
  {
    for (int i = 0; i < m_buttons.Count; i++)
    {
      if (m_buttons[i].IsCorrect)
      {
        // The correct choice is shown in orange and uncovered.
        m_buttons[i].SetButtonColor(COLOR_ORANGE);
        m_buttons[i].SetPictureCoverActive(false);
      }
      else
      {
        m_buttons[i].SetButtonColor(COLOR_GREY);
        // A wrong choice stays uncovered only if it is the one the player picked, so both the pick
        // and the answer remain visible.
        m_buttons[i].SetPictureCoverActive(m_selectButtonId != i);
      }
    }
  }

  /// <summary>
  /// 正解IDを返す.
  /// </summary>
  /// <returns></returns>
    private int GetCorrectId()
  {
    int retID = INVALID_ID;

    // Any negative value gives INVALID_ID, so a missing answer never matches a button index.
    if (m_correctId >= 0)
    {
      retID = m_correctId;
    }

    return retID;
  }

  /// <summary>
  /// 制限時間を返す.
  /// </summary>
  /// <returns></returns>
    private float GetLimitTime()
  {
    float limitTime = 0;

    QuizData quizData = GetNowQuizData();
    if (quizData != null)
    {
      // A missing value, or one of zero or less, falls back to DEFAULT_QUIZ_LIMIT_TIME (20 s).
      limitTime = quizData.timelimit;
    }

    if (limitTime <= 0)
    {
      limitTime = DEFAULT_QUIZ_LIMIT_TIME;
    }

    return limitTime;
  }

  /// <summary>
  /// 幅広画面の変更をする。
  /// </summary>
    private void AdjustWideTabletResolution()
  {
    //リソース画像では不足しているため取り急ぎ
    m_leftBGSprite.scale = new Vector2(1.2f, 1f);
    // Both side backgrounds are widened 1.2 times and moved 194 units outward; the right one is
    // mirrored by its negative x scale.
    m_leftBGSprite.offset = new Vector2(-194f, 0f);

    m_rightBGSprite.scale = new Vector2(-1.2f, 1f);
    m_rightBGSprite.offset = new Vector2(194f, 0f);
  }

  /// <summary>
  /// 時間を停止する.
  /// </summary>
  /// <param name="isStop"></param>
    private void SetStopTime(bool isStop)
  {
    // One switch covers button input, bar colour and the countdown sound, so they stay in step.
    SetButtonEnable(!isStop);
    SetTimeBarColor(!isStop);

    if(isStop)
    {
      SoundManager.GetInstance().StopSE(SoundManager.SE.RaidQuizCountDown);
    }
    else
    {
      SoundManager.GetInstance().PlaySE(SoundManager.SE.RaidQuizCountDown, -1, false, true, true, OneShotSE.SE_TYPE.NORMAL);
    }
  }

  /// <summary>
  /// ボタンの入力受付をする。
  /// </summary>
  /// <param name="isEnable"></param>
    private void SetButtonEnable(bool isEnable)
  {
    if (m_buttons != null)
    {
      for (int i = 0; i < m_buttons.Count; i++)
      {
        m_buttons[i].SetButtonEnable(isEnable);
      }
    }
  }

  /// <summary>
  /// タイムバーの色設定.
  /// </summary>
  /// <param name="enable"></param>
    private void SetTimeBarColor(bool enable)
  {
    if (enable)
    {
      m_timeBarExSprite.color = Color.white;
    }
    else
    {
      m_timeBarExSprite.color = COLOR_GREY;
    }
  }

//=============================
// 画像リソース
//=============================
 /// <summary>
    /// テクスチャリクエスト.
    /// </summary>
    /// <param name="completeHandler"></param>
    void RequestPictureImage(System.Action<bool> completeHandler)
    {
        // Without a list the handler reports false, and OnCompleteImageDownload then offers a
        // retry.
        if (m_quizDataList == null)
        {
            if (completeHandler != null) completeHandler(false);
            return;
        }

        //リクエスト.
        var pathList = new List<string>();
        for (int i = 0; i < m_quizDataList.Count; i++)
        {
            if (m_quizDataList[i] == null)
            {
                continue;
            }

            // Null entries are skipped, so a path's index may differ from its quiz's index; the
            // key is what links them.
            pathList.Add("picturequiz/" + m_quizDataList[i].blankPictureImgName + ".png");
        }

        if (pathList.Count == 0)
        {
            if (completeHandler != null) completeHandler(false);
            return;
        }
        NetworkRequestManager.RecievedAllTextures onCompleted = delegate(int result, Texture2D[] textureList)
        {
            if (result < 0)
            {
                //失敗時.
                DialogManager.GetInstance().InvokeNetworkErrorDialog(
                  DialogManager.TYPE_YESNO,
                  result,
                  delegate(int ret)
                  {
                      if (ret == 1)
                      {
                          // Yes retries with the same handler; any other answer goes to the FATAL
                          // scene.
                          RequestPictureImage(completeHandler);
                      }
                      else
                      {
                          GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                      }

                      return;
                  },
                  0);
            }
            else
            {
                int num = pathList.Count;
                // A count mismatch reports failure; the i-th texture is stored under the i-th
                // path, so the order must match.
                if (num != textureList.Length && completeHandler != null)
                {
                    completeHandler(false);
                    return;
                }

                for (int i = 0; i < num; i++)
                {
                    // Clamp keeps sampling near the image edges from wrapping to the other side.
                    textureList[i].wrapMode = TextureWrapMode.Clamp;
                    m_texture2DDictionary[pathList[i]] = textureList[i];
                }

                if (completeHandler != null)
                {
                    completeHandler(true);
                }
            }

            return;
        };


        //共通リクエストを使う.
        NetworkRequestManager.GetInstance().requestImagesByPath(pathList, onCompleted, 0, false);
    }

    void OnCompleteImageDownload(bool result)
    {
        if (result == true)
        {
            // State 1 makes Update open the quiz on its next frame.
            this.state = 1;
        }
        else
        {
            // On failure a yes/no dialog offers a retry; any other answer goes to the FATAL scene.
            Utils.ShowYesNoDialog(GameString.GetString("NETWORK_ERROR_YESNO"),
            delegate(int ret)
            {
                if (ret == 1)
                {
                    RequestPictureImage(OnCompleteImageDownload);
                }
                else
                {
                    GameManager.GetInstance().ChangeScene(GameManager.SceneState.FATAL);
                }
            }
            );
        }
    }


    //オブジェクトが破棄された
    private void OnDestroy()
    {
        // Frees the downloaded textures and stops the countdown sound, which is stopped only if
        // SoundManager is still valid.
        Release();
        if (SoundManager.IsValid())
        {
            SoundManager.GetInstance().StopSE(SoundManager.SE.RaidQuizCountDown);
        }
    }
  #endregion
}
