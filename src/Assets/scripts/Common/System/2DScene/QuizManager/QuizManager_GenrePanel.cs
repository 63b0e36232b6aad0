/*
 * Prepares and decorates the per-slot genre panels for the quiz choices, and plays the effects on
 * them. SetupGenrePanel allocates the per-slot caches once, each sized to m_genrePanelObj. It then
 * refreshes the deck-analysis flags and fills in the slot's genre text, attribute circle, quiz
 * type, supporter images, accuracy rate and designed background, in that order. The other setup
 * methods lay special looks over a slot: quiz override info, ExAwake supporter bundle panels, the
 * coop override panel and event piece objects. They index the cache arrays that only
 * SetupGenrePanel allocates, so it has to run first. The boost effect is a two-step tint tween
 * that ends in OnPanelBoostEffectComplete, which restores the panel and can start the
 * special-panel blink.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// 設問設定を管理するやつ
public partial class QuizManager : EL_Singleton<QuizManager> {

  #region QuizDifficulty add speacial param
  // 難易度追加特殊パネルパラメータを持つQuizData作成
  private QuizData CheckQuizDifficultyAddSpeacialParamForEB(QuizData tempQuiz)
  {
	// Only a non-defender in a time-based endless battle gets a bonus here. For example, if the
	// quiz difficulty is 3 and the dictionary maps "3" to 5, the quiz gets a TimeUp special panel
	// with a Value entry of 5; every other case returns the quiz unchanged.
	GameManager tGameManager = EL_Singleton<GameManager>.GetInstance();
	if (true == tGameManager.IsDefender())
	{
		return tempQuiz;
	}
	EndlessBattleData tEndlessBattleData = tGameManager.GetEndlessBattleData();
	// 時間制でなかったら何もしない
	if (null == tEndlessBattleData || !tEndlessBattleData.IsTimeType())
	{
		return tempQuiz;
	}
	Dictionary<string,int> difficultAddTimeDict = tEndlessBattleData.difficultAddTimeDict;
    // The dictionary is keyed by the difficulty's string form, so the lookup uses ToString, and a
    // missing key means no bonus.
    if (!difficultAddTimeDict.ContainsKey(tempQuiz.difficulty.ToString()))
	{
		return tempQuiz;
	}
	int addTime = difficultAddTimeDict[tempQuiz.difficulty.ToString()];
	// A zero or negative bonus adds no panel.
	if (0 >= addTime)
	{
		return tempQuiz;
	}
	// New collections replace any special-panel data the quiz already held, so TimeUp becomes its
	// only special panel.
	tempQuiz.spPanelTypes = new List<int>();
	tempQuiz.spPanelRatioTypeDic = new Dictionary<int, int>();
	tempQuiz.spPanelRatioValueDic = new Dictionary<int, int>();
	tempQuiz.spPanelTypes.Add((int)SPPANELTYPE.TimeUp);
	// All three collections are keyed by the same TimeUp value, so the type, ratio type and amount
	// stay in step.
	tempQuiz.spPanelRatioTypeDic.Add((int)SPPANELTYPE.TimeUp,(int)SpPanelParam.RatioType.Value);
	tempQuiz.spPanelRatioValueDic.Add((int)SPPANELTYPE.TimeUp, addTime);
    return tempQuiz;
  }
  #endregion QuizDifficulty add speacial param

  #region Special panel Effect
  // スペシャルパネルの表示開始エフェクトを実行
  private void InvokeSpPanelAppearEffect(QuizData quizData,
                                         GameObject genrePanelObj,
                                         bool isNewQuizType = false,
                                         bool isForceExecute = false)
  {
    // If the panel's previous request has not ended, a normal call gives up, while a forced call
    // stops the running effect first and then starts the new blink.
    GenrePanel panel = genrePanelObj.GetComponent<GenrePanel>();
    if (!panel.IsRequestEnd) {
      if (isForceExecute) {
        panel.RequestStopSpecialPanelEffect();
      } else {
        // 回答演出中にクイズ更新されたら、更新は見送る
        return;
      }
    }

    // isNewQuizType lets the blink follow the layout chosen by IsNewQuizPanelType.
    panel.RequestBlinkSpPanelIcon(quizData,
                                  isNewQuizType);

    SoundManager soundMgr = EL_Singleton<SoundManager>.GetInstance();
    // The skill sound plays once for each blink request that gets this far; skipped requests play
    // nothing.
    soundMgr.PlaySE(SoundManager.SE.OtherSkill, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
  }

  // スペシャルパネルの正解時エフェクトを実行
  public void InvokeSpPanelAnswerEffect(SPPANELTYPE panelType,
                                        Vector3 emissionPos)
  {
    // The prefab path comes from the enum name; for example, TimeUp loads
    // "Prefabs/SpecialPanel/SpPanel_TimeUp". The instance gets world position emissionPos and unit
    // scale, and it is not parented here.
    string resPath = string.Format("Prefabs/SpecialPanel/SpPanel_{0}", panelType.ToString());

    GameObject effectObj
      = Instantiate(Resources.Load(resPath)) as GameObject;

    Transform trans = effectObj.transform;
    trans.position = emissionPos;
    trans.localScale = new Vector3(1f, 1f, 1f);
  }

  // パネルブーストエフェクト
  private Color GetPanelBoostTweenColor(int attr) {
    // Fire maps to red, water to blue and leaf to yellow. Any other attribute gives black, which
    // is also the colour the second boost tween fades back to.
    switch (attr) {
      case (int)TableData.EnumAttribute.fire:
        return new Color(0.8f, 0f, 0f);
      case (int)TableData.EnumAttribute.water:
        return new Color(0f, 0f, 0.8f);
      case (int)TableData.EnumAttribute.leaf:
        return new Color(0.8f, 0.8f, 0f);
    }
    return Color.black;
  }

  private void SetPanelBoostColorTween(int index, Color color) {
    // Two tweens run on _TintColor. The first goes to the colour over 0.5s; the second waits 0.5s
    // and then returns to black over 0.5s, so the whole effect lasts 1s. When the second ends,
    // iTween calls OnPanelBoostEffectComplete on this object with the slot index, and its id
    // "Boost"+index names it per slot.
    iTween.ColorTo(m_genrePanelObj[index], iTween.Hash("color", color, "time", 0.5f, "namedcolorvalue", "_TintColor", "easetype", iTween.EaseType.easeInQuad, "includechildren", false, "absoluteapply", true));
    iTween.ColorTo(m_genrePanelObj[index], iTween.Hash("color", new Color(0f, 0f, 0f), "id", "Boost" + index, "delay", 0.5f, "time", 0.5f, "namedcolorvalue", "_TintColor", "easetype", iTween.EaseType.easeInQuad, "includechildren", false, "oncomplete", "OnPanelBoostEffectComplete", "oncompleteparams", index, "oncompletetarget", this.gameObject, "absoluteapply", true, "absolutecomplete", true));
  }

  /// <summary>
  /// Puts back the alpha-blended shader, a white sprite and the button flash, so the panel looks as
  /// it did before the boost tint.
  /// </summary>
  private void OnPanelBoostEffectComplete(int index) {
    GameObject Panel = m_genrePanelObj[index];
    Panel.renderer.material.shader = Shader.Find("ex2D/Alpha Blended");
    exSprite sprite = Panel.GetComponent<exSprite>();
    if (sprite != null) {
      sprite.color = Color.white;
    }
    EX2D_Button button = Panel.GetComponent<EX2D_Button>();
    if (button != null)
    {
      button.ButtonFlashAction = true;
    }

    // WARN: 理想は、ボタンをタップ可能になる前に演出を行っていたら
    // タイミング的に問題なかったです
    QuizInfo quizInfo = this.quizInfoList[index];
    QuizData quizData = quizInfo.data;
	// quizInfoList[index] must already hold this slot's quiz for the lookups below.
	bool isNewQuizType = IsNewQuizPanelType((Quiz.Type)quizData.type);
    // Only a newly shown quiz that has a special panel blinks, and the call is not forced, so a
    // panel still busy with an answer effect keeps its current state.
    if (quizInfo.isNew && quizData.HasSpecailPanel) {
      InvokeSpPanelAppearEffect(quizData,
                                Panel,
                                isNewQuizType,
                                false);
    }
  }
  #endregion Special panel Effect

  #region Setup panel
  /// <summary>
  /// Does the same restore as the boost completion, but also commits the sprite, and it starts no
  /// appear effect.
  /// </summary>
  private void FixGenreColor(int index)
  {
    m_genrePanelObj[index].renderer.material.shader = Shader.Find("ex2D/Alpha Blended");
    exSprite scoreSprite = m_genrePanelObj[index].GetComponent<exSprite>();
    if (scoreSprite != null)
    {
      scoreSprite.color = Color.white;
      scoreSprite.Commit();
    }

    EX2D_Button button = m_genrePanelObj[index].GetComponent<EX2D_Button>();
    if (button != null)
    {
      button.ButtonFlashAction = true;
    }
  }

  /// <summary>
  /// Deletes every child whose name contains "eff_txt_panel_boost". It walks the exSprite's
  /// transform, so the panel object must carry an exSprite.
  /// </summary>
  private void RemoveBoostEffect(int index) {
    exSprite Panel = m_genrePanelObj[index].GetComponent<exSprite>();
    foreach (Transform child in Panel.transform) {
      if (child.name.Contains("eff_txt_panel_boost")) {
        GameObject.Destroy(child.gameObject);
      }
    }
  }

  /// <summary>
  /// Passes null to RequestSupporterPanelIcon.
  /// </summary>
  private void InvokeSupporterPanelAppearEffect(GameObject genrePanelObj) {
    GenrePanel panel = genrePanelObj.GetComponent<GenrePanel>();
    panel.RequestSupporterPanelIcon(null);
  }

  // スペシャルパネルの配置箇所取得
  public SpPanelActTiming GetSpecialPanelActTiming(SPPANELTYPE type) {
    // ScoreDown acts when the panel is selected, None never acts, and every other type acts after
    // a correct answer.
    switch (type) {
      case SPPANELTYPE.None:
        return SpPanelActTiming.None;
      case SPPANELTYPE.ScoreDown:
        return SpPanelActTiming.Selected;
      default:
        return SpPanelActTiming.AfterCorrect;
    }
  }

  // 新仕様のジャンル表示対象クイズか判定
  public bool IsNewQuizPanelType(Quiz.Type _type) {
    // The order of checks matters. Sort is always old style, even during piece-collect events;
    // those events make every other type new style; Default and PanelQTE follow the quest flag,
    // which counts as false when there is no quest data; all remaining types are new style.
    if (Quiz.Type.Sort == _type) {
      return false;
    }
    if (IsCollectPieceEventQuest()) {
      return true;
    }
    QuestData questData = gameMan.GetCurrentQuestData();
    bool isNewGenrePanelType = false;
    if (null != questData) {
      isNewGenrePanelType = questData.Is_NewGenrePanelType;
    }
    if ((Quiz.Type.Default == _type) ||
        (Quiz.Type.PanelQTE == _type)) {
      return isNewGenrePanelType;
    }
    return true;
  }
  #endregion SetupPanel

  #region Setup panel : ジャンル
  /// <summary>
  /// Each cache array is allocated only while it is null, with one slot per panel object, and its
  /// entries start null so the helpers can fill them later with FindChild. The display flags below
  /// are recomputed on every call.
  /// </summary>
  private void SetupGenrePanel(int index, QuizData quizData)
  {
    if (m_GenreSphereSprite == null)
    {
      m_GenreSphereSprite = InitializeGenreSprite(m_genrePanelObj.Length);
    }
    if (m_GenreCircleSprite == null)
    {
      m_GenreCircleSprite = InitializeGenreSprite(m_genrePanelObj.Length);
    }
    if (m_QuizTypeSprite == null)
    {
      m_QuizTypeSprite = InitializeGenreSprite(m_genrePanelObj.Length);
    }
    if (m_GenrePanelSprite == null)
    {
      m_GenrePanelSprite = InitializeGenreSprite(m_genrePanelObj.Length);
    }

    if (null == m_GenreSphereSpriteAdditional) {
      m_GenreSphereSpriteAdditional = InitializeGenreSprite(m_genrePanelObj.Length);
    }
    if (null == m_GenreCircleSpriteAdditional) {
      m_GenreCircleSpriteAdditional = InitializeGenreSprite(m_genrePanelObj.Length);
    }

    // 助っ人表示用
    if (m_SupporterSphereSprite == null) {
      m_SupporterSphereSprite = InitializeGenreSprite(m_genrePanelObj.Length);
    }

    if (m_SupporterPanelSprite == null) {
      m_SupporterPanelSprite = InitializeGenreSprite(m_genrePanelObj.Length);
    }

    if (null == m_AccurancyRateObj) {
      m_AccurancyRateObj = InitializeGenreAccurancyRateObj(m_genrePanelObj.Length);
    }

    if (null == m_bundlePanel) {
      // Every bundle-panel slot starts empty so that later setup can test it and destroy the old
      // bundle before placing a new one.
      int length = m_genrePanelObj.Length;
      m_bundlePanel = new GameObject[length];
      for (int i = 0; i < length; ++i) {
        m_bundlePanel[i] = null;
      }
    }

    DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
    m_deckAnalyzeState = deckManager.GetDeckAnalyzeState();
    // カードステータス表示仕様かどうか
    m_showCardHp = (EL_Singleton<PlayersStatus>.GetInstance().showCardHpStatus == 1);
    // このクエストで正解率を表示するか
    // isPanelAllAttrModeが有効化されている場合はデッキ分析不可のため、強制的に表示する
    QuestData currentQuestData = gameMan.GetCurrentQuestData();
    bool isPanelAllAttrMode = currentQuestData != null && currentQuestData.isPanelAllAttrMode;
    // The accuracy rate shows when the deck is analyzed, when accuracy analysis is on, or in
    // all-attribute mode. The flag has to be set before SetGenreTextSprite and
    // SetupGenreQuizAccuracyRate read it.
    m_canDisplayQuizAccuracyRate = (m_deckAnalyzeState.analyze || isPanelAllAttrMode || m_deckAnalyzeState.analyzeAccuracy);

    // The designed background runs last, so its side texture and the hiding of the quiz-type
    // sprite win over the settings made by the steps before it.
    SetGenreTextSprite(index, quizData.genre, quizData.attr, (Quiz.Type)quizData.type, quizData.subGenre);
    SetGenreSphereAndCircleSprite(index, quizData.attr);
    SetQuizTypeTextSprite(index, (Quiz.Type)quizData.type);
    SetSupporterSprite(index, quizData.supporterId);
    SetupGenreQuizAccuracyRate(index, quizData.answerRatio);
    SetupDesignedPanelBgSprite(index, quizData);
  }
  #endregion Setup panel : ジャンル

  #region Setup panel : ジャンル の特殊適用処理
  /// <summary>
  /// Clears a stale override first, then may pick a new override ID for the quiz.
  /// </summary>
  private void OverrideQuizData(QuizData data) {
    // Create以降に呼ばれる前提な感じ
    if (null == data) {
      return;
    }
    QuestManager mgr = EL_Singleton<QuestManager>.GetInstance();
    if (null == mgr) {
      return;
    }

    // If the stored override ID no longer resolves, or it belongs to a different battle round, the
    // quiz data is returned to its normal values.
    if (data.quizOverrideInfoID != 0) {
      QuizOverrideInfo info = mgr.GetQuizOverrideInfoByID(data.quizOverrideInfoID);
      if (null == info) {
        data.RecoverQuizData(); // 一応ここも必要かな
      } else if (info.battleNo != mgr.GetBattleRound()) {
        data.RecoverQuizData(); // 一応ここも必要かな
      }
    }

    // Stays 0 unless one of the branches below picks an ID, and 0 means no override.
    int quizOverrideInfoID = 0;

    // バトル別パラメタ
    QuizOverrideOption quizOverrideOption = gameMan.GetQuizOverrideOption();
    // With immortal at 1 or more and oneTime above 0, the number of shown quizzes with an override
    // is capped. For example, if oneTime is 2 and two entries of quizInfoList already have an ID
    // above 0, nothing new is picked; the data being set up also counts if it still holds its ID.
    if (null != quizOverrideOption && quizOverrideOption.immortal >= 1) {
      // NOTE: Endless..
      // NOTE: interval判定 : Battle終了で0とする
      // 同時出現数
      if (quizOverrideOption.oneTime > 0) {
        int overrideCount = 0;  // 現在の表示情報内数
        // Empty slots, where the data is null, are skipped rather than counted.
        for (int i = 0; i < quizInfoList.Length; ++i) {
          QuizData tmpQuizData = quizInfoList[i].data;
          if (null == tmpQuizData) {
            continue;
          }
          if (tmpQuizData.quizOverrideInfoID > 0) {
            ++overrideCount;
          }
        }
        if (overrideCount >= quizOverrideOption.oneTime) {
          // この上に生成可能な上限値も考慮されているため、ここで終了
          return;
        }

        // immortal 2 adds a cooldown. A positive interval blocks picking, and so does a
        // generateCount that has reached oneTime. Each nonzero pick raises the count, and when the
        // count reaches oneTime, interval is set to defaultInterval. For example, with oneTime 2,
        // the second successful pick starts the interval.
        if (2 == quizOverrideOption.immortal) {
          // NOTE: default, immortal=2のとき、interval判定を加える
          if (quizOverrideOption.interval > 0) {
            return;
          }
          // NOTE: default, immortal=2のとき、生成済み回数を加える
          if (quizOverrideOption.generateCount >= quizOverrideOption.oneTime) {
            return;
          }
          // The capped branches pass true to GetQuizOverrideInfoID; the uncapped ones below pass
          // false.
          quizOverrideInfoID = mgr.GetQuizOverrideInfoID(true); // ItemRate1を保証に
          if (0 != quizOverrideInfoID) {
            // NOTE: default, immortal=2のとき、生成済み回数を加える
            // NOTE: 生成されたかどうか不明なLogicとして動いているため１以上では比較できない
            ++quizOverrideOption.generateCount;
            if (quizOverrideOption.generateCount >= quizOverrideOption.oneTime) {
              quizOverrideOption.interval = quizOverrideOption.defaultInterval;
            }
          }
        } else { // =1
          quizOverrideInfoID = mgr.GetQuizOverrideInfoID(true); // ItemRate1を保証に
        }
      } else {
        quizOverrideInfoID = mgr.GetQuizOverrideInfoID(false);
      }
    } else {
      quizOverrideInfoID = mgr.GetQuizOverrideInfoID(false);
    }

    // With no ID picked, the data keeps its current values, which may have just been recovered
    // above.
    if (0 == quizOverrideInfoID) {
      return;
    }

    // 必ずあるとして処理
    QuizOverrideInfo info2 = mgr.GetQuizOverrideInfoByID(quizOverrideInfoID);
    if (null == info2) {
      return;
    }

    // Rewrites the quiz data from the chosen override, passing its singleQteNo.
    data.ChangeDataFromOverrideInfo(quizOverrideInfoID,
                                    info2.singleQteNo);
  }

  // QuizOverrideInfo情報表示
  private void SetupQuizOverrideInfoPanel(int index, int quizOverrideInfoID) {
    // An ID of 0 changes nothing. The sprites are looked up lazily, and the panel changes only
    // when both the icon and the background texture exist, while the genre text texture is
    // optional.
    if (0 == quizOverrideInfoID) {
      return;
    }

    // 助っ人表示用／ダメ体表示用
    if (null == m_SupporterSphereSprite[index]) {
      m_SupporterSphereSprite[index] = m_genrePanelObj[index].transform.FindChild(GenrePanel.SUPPORTER_SPHERE_PATH).GetComponent<exSprite>();
    }
    if (null == m_SupporterPanelSprite[index]) {
      m_SupporterPanelSprite[index] = m_genrePanelObj[index].transform.FindChild(GenrePanel.SUPPORTER_PANEL_PATH).GetComponent<exSprite>();
    }

    QuizOverrideInfoResourceManager mgr = EL_Singleton<QuizOverrideInfoResourceManager>.GetInstance();
    Texture2D t11 = mgr.GetPanelIconByID(quizOverrideInfoID);
    Texture2D t12 = mgr.GetPanelTextByID(quizOverrideInfoID);
    Texture2D t21 = mgr.GetPanelBgByID(quizOverrideInfoID);
    Vector2 offSet = mgr.GetIconOffSet(quizOverrideInfoID);
    Vector2 genreTextOffset = mgr.GetGenreTextOffset(quizOverrideInfoID);

    // The icon is drawn at its texture's pixel size with scale 1 and moved to the per-ID offset;
    // only x and y change, and z is kept.
    if ((null != t11) && (null != t21)) {
      // アイコンファイルは丸加工されているためそのままの利用を想定
      m_SupporterSphereSprite[index].gameObject.SetActive(true);
      m_SupporterSphereSprite[index].renderer.material.mainTexture = t11;
      m_SupporterSphereSprite[index].renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
      m_SupporterSphereSprite[index].scale = new Vector2(1f, 1f);
      m_SupporterSphereSprite[index].customSize = true;
      m_SupporterSphereSprite[index].width = t11.width;
      m_SupporterSphereSprite[index].height = t11.height;
      m_SupporterSphereSprite[index].Commit();
      Vector3 pos = m_SupporterSphereSprite[index].gameObject.transform.localPosition;
      pos.x = offSet.x;
      pos.y = offSet.y;
      m_SupporterSphereSprite[index].gameObject.transform.localPosition = pos;

      SetSupporterPanelSprite(index, t21);

      // Quizジャンルを消し去る
      if (null != m_QuizTypeSprite && null != m_QuizTypeSprite[index]) {
        // Besides hiding the quiz type, the circle is swapped to the special-attribute sprite.
        m_QuizTypeSprite[index].gameObject.SetActive(false);
      }
      // 属性色を変える
      if (null == m_GenreCircleSprite[index]) {
        m_GenreCircleSprite[index] = m_genrePanelObj[index].transform.FindChild("GenreCircle").GetComponent<exSprite>();
      }
       Utils.ReplaceSpriteByName(m_GenreCircleSprite[index],
                                  GetAttrCircleName((int)TableData.EnumAttribute.special),
                                  false,
                                  true);
      // The shader is replaced and the tint reset to white only when the special shader is not
      // already on the circle, so a repeat call leaves its material as it is.
      if (m_GenreCircleSprite[index].renderer.material.shader.name != SPECIAL_GENRECIRCLE_SHADER) {
        m_GenreCircleSprite[index].renderer.material.shader
          = Shader.Find(SPECIAL_GENRECIRCLE_SHADER);
        m_GenreCircleSprite[index].renderer.material.SetColor("_TintColor",
                                                              new Color(1.0f,1.0f,1.0f));
      }
      // ジャンル
      // 助っ人表示用／ダメ体表示用
      GenrePanel genrePanel = m_genrePanel[index];
      if (null != genrePanel && null != t12) {
        // NOTE: textの場合はsupporterIDがないパターンもありうるのでForce側でfix
        genrePanel.ForceSetExGenreTextSprite(t12);
        genrePanel.SetExGenreTextSpriteOffset(genreTextOffset);
      }
      // The accuracy label is hidden while the override look is shown.
      if (null != m_AccurancyRateObj[index]) {
        m_AccurancyRateObj[index].SetActive(false);
      }
    }
  }

  // 問題シートごとに設定されたパネルの背景を使用する場合の処理
  private void SetupDesignedPanelBgSprite(int index, QuizData quizData) {
    // クリスタルクエスト等のクエストデータにだけ埋め込まれたパネルBG
    Texture2D t21 = EL_Singleton<BattleBundleManager>.GetInstance().GetDesignedPanelBGTexture();
    // A designed background from BattleBundleManager takes the side-panel slot and hides the quiz
    // type; with no texture, this step changes nothing.
    if (null != t21) {
      SetSupporterPanelSprite(index, t21);

      // Quizジャンルを消し去る
      if (null != m_QuizTypeSprite && null != m_QuizTypeSprite[index]) {
        m_QuizTypeSprite[index].gameObject.SetActive(false);
      }
    }

    // Estrella2 places wish pieces based on countUpPoint; CollectVariousPiece places pieces only
    // when addItemType is 1, and it passes addItemId on to the controller.
    if (IsEventType(QuestData.AdditionalEventType.Estrella2)) {
      // --------------- 願いのカケラ収集クエスト ---------------
      CreatePieceOfWishObjectsOnPanel(index, quizData.countUpPoint);
    } else if (IsEventType(QuestData.AdditionalEventType.CollectVariousPiece) && quizData.addItemType == 1) {
      // --------------- 属性力収集クエスト ---------------
      CreateVariousPieceObjectsOnPanel(index, quizData.countUpPoint, quizData.addItemId);
    }
  }

  /// <summary>
  /// A null texture leaves the side sprite untouched, including whether it is active.
  /// </summary>
  private void SetSupporterPanelSprite(int index, Texture2D bgTex) {
    // 左右サイドの表示部分
    if (null == bgTex) {
      return;
    }
    if (null == m_SupporterPanelSprite[index]) {
      m_SupporterPanelSprite[index] = m_genrePanelObj[index].transform.FindChild(GenrePanel.SUPPORTER_PANEL_PATH).GetComponent<exSprite>();
    }
    m_SupporterPanelSprite[index].gameObject.SetActive(true);
    m_SupporterPanelSprite[index].renderer.material.mainTexture = bgTex;
  }

  private void CreatePieceOfWishObjectsOnPanel(int panelIndex, int pieceNum) {
    // 前回のカケラ表示オブジェクトがあれば、Destroyします
    GameObject lastPieceRootOjb = m_SupporterPanelSprite[panelIndex].transform.parent.gameObject.FindChildWithAll("PieceRoot", true);
    // The previous PieceRoot is removed on every call so pieces never stack, and a count of 0 or
    // less leaves the slot with none.
    if (lastPieceRootOjb != null) {
      Destroy(lastPieceRootOjb);
    }

    if (pieceNum <= 0) {
      return;
    }
    // The root goes under the parent of the supporter panel sprite, so that sprite must already be
    // cached, as SetSupporterSprite does during SetupGenrePanel.
    GameObject pieceRootObj = new GameObject("PieceRoot");
    pieceRootObj.transform.parent = m_SupporterPanelSprite[panelIndex].transform.parent;
    Utils.InitTransform(pieceRootObj.transform);

    CollectPieceOfWishController controller = GetPieceOfWishController();
    if (controller != null) {
      controller.CreatePanelPieceObject(pieceRootObj, pieceNum, panelIndex);
    }
  }

  private void CreateVariousPieceObjectsOnPanel(int panelIndex, int pieceNum, int addItemId) {
    // 前回のカケラ表示オブジェクトがあれば、Destroyします
    GameObject lastPieceRootOjb = m_genrePanelObj[panelIndex].FindChildWithAll("PieceRoot", true);
    // Removes the old PieceRoot in the same way as the wish version, but this root sits directly
    // under the genre panel object.
    if (lastPieceRootOjb != null) {
      Destroy(lastPieceRootOjb);
    }

    if (pieceNum <= 0) {
      return;
    }
    GameObject pieceRootObj = new GameObject("PieceRoot");
    // InitTransform is called right after parenting, so the root lines up with the panel's local
    // origin.
    pieceRootObj.transform.parent = m_genrePanelObj[panelIndex].transform;
    Utils.InitTransform(pieceRootObj.transform);

    CollectVariousPieceQuestController controller = GetCollectVariousPieceController();
    if (controller != null) {
      controller.CreatePanelPieceObject(pieceRootObj, pieceNum, panelIndex, addItemId);
    }
  }

  /// <summary>
  /// Returns null when no controller object is registered for the event or the object lacks the
  /// component.
  /// </summary>
  private CollectPieceOfWishController GetPieceOfWishController() {
    QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
    GameObject eventControllerObj = questManager.GetEventControllerObject(QuestData.AdditionalEventType.Estrella2);
    if (eventControllerObj == null) { return null; }

    return eventControllerObj.GetComponent<CollectPieceOfWishController>();
  }

  private CollectVariousPieceQuestController GetCollectVariousPieceController() {
    QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
    GameObject eventControllerObj = questManager.GetEventControllerObject(QuestData.AdditionalEventType.CollectVariousPiece);
    if (eventControllerObj == null) { return null; }

    return eventControllerObj.GetComponent<CollectVariousPieceQuestController>();
  }

  private void SetupExAwakeSupporterPanel(int index, ExAwakeSupporter exAwakeSupporter) {
    // Returns early when there is no supporter, no valid resource manager or no image, and in
    // those cases the panel keeps its current look.
    if (null==exAwakeSupporter) {
        return;
    }

    if (!EL_Singleton<ExAwakeSupporterResourceManager>.IsValid()) {
      return;
    }

    ExAwakeSupporterResourceManager exAwakeManager = EL_Singleton<ExAwakeSupporterResourceManager>.GetInstance();
    Texture2D t11 = exAwakeManager.GetImageResource(exAwakeSupporter.GetId());
    if (null == t11) {
      return;
    }

    // Only the circle recolor checks index against the array bounds; the later steps index the
    // arrays directly.
    if ((0 <= index) && (m_GenreCircleSprite.Length > index)) {
      // 属性色を変える
      if (null == m_GenreCircleSprite[index]) {
        m_GenreCircleSprite[index] = m_genrePanelObj[index].transform.FindChild("GenreCircle").GetComponent<exSprite>();
      }
      exSprite circleSprite = m_GenreCircleSprite[index];
      Utils.ReplaceSpriteByName(circleSprite,
                                GetAttrCircleName((int)TableData.EnumAttribute.special),
                                false,
                                true);
      if (circleSprite.renderer.material.shader.name != SPECIAL_GENRECIRCLE_SHADER) {
        circleSprite.renderer.material.shader
          = Shader.Find(SPECIAL_GENRECIRCLE_SHADER);
        circleSprite.renderer.material.SetColor("_TintColor",
                                                new Color(1.0f, 1.0f, 1.0f));
      }
    }

    // If there is no bundle resource, or a piece-collect event is active, the image is shown as
    // the round icon and the method ends there.
    ResourceHolder bundlePanel = exAwakeSupporter.GetPanelResource();
    bool isCollectPieceEventQuest = IsCollectPieceEventQuest();

    // ExAwakeSupporterが指定しているResourceがなかったら、Icon表記にする
    if (bundlePanel == null || isCollectPieceEventQuest) {
      if (null == m_SupporterSphereSprite[index]) {
        m_SupporterSphereSprite[index] = m_genrePanelObj[index].transform.FindChild(GenrePanel.SUPPORTER_SPHERE_PATH).GetComponent<exSprite>();
      }
      m_SupporterSphereSprite[index].gameObject.SetActive(true);
      m_SupporterSphereSprite[index].renderer.material.mainTexture = t11;
      m_SupporterSphereSprite[index].renderer.material.mainTexture.wrapMode = TextureWrapMode.Clamp;
      m_SupporterSphereSprite[index].scale = new Vector2(1f, 1f);
      m_SupporterSphereSprite[index].customSize = true;
      m_SupporterSphereSprite[index].width = t11.width;
      m_SupporterSphereSprite[index].height = t11.height;
      m_SupporterSphereSprite[index].Commit();
      return;
    }

    // Any bundle already placed in this slot is destroyed before the new instance is parented
    // under BUNDLE_PANEL_PATH.
    Transform bundlePanelTrans = m_genrePanelObj[index].transform.FindChild(GenrePanel.BUNDLE_PANEL_PATH);
    if (null != m_bundlePanel[index]) {
      Utils.SafeDestroy(ref m_bundlePanel[index]);
    }
    m_bundlePanel[index] = GameObject.Instantiate(bundlePanel.Resource) as GameObject;
    m_bundlePanel[index].transform.parent = bundlePanelTrans;
    Utils.InitTransform(m_bundlePanel[index].transform);

    MeshRenderer panel_Chara_Renderer = null;
    GameObject genreText_BG2 = null;

    // The true argument includes inactive children in the search.
    Transform[] child_List = m_bundlePanel[index].GetComponentsInChildren<Transform>(true);
    foreach (Transform child in child_List) {

      // The search stops as soon as both targets are found. IndexOf == 0 means the name starts
      // with the prefix, so a name that contains it elsewhere does not match.
      if (null != panel_Chara_Renderer && null != genreText_BG2) {
        break;
      }

      string child_Name = child.name;
      // "ExPanel_Chara"が含まれていたら
      if (child_Name.IndexOf("ExPanel_Chara") == 0) {
        panel_Chara_Renderer = child.gameObject.GetComponent<MeshRenderer>();
      // "ExPanel_BG2"が含まれていたら
      } else if (child_Name.IndexOf("ExPanel_BG2") == 0) {
        genreText_BG2 = child.gameObject;
      }
    }

    // 助っ人専有ジャンル追加
    if (null != panel_Chara_Renderer) {
      Utils.SetRendererMainTexture(panel_Chara_Renderer, t11, true);
    }

    // 助っ人専有ジャンル表示の必要性
    if (null != genreText_BG2) {
      // BG2 is shown or hidden according to IsNeedQuizTypeSprite for the quiz type in this slot's
      // quizInfoList entry.
      if (IsNeedQuizTypeSprite((Quiz.Type)quizInfoList[index].data.type)) {
        genreText_BG2.SetActive(true);
      } else {
        genreText_BG2.SetActive(false);
      }
    }
  }
  #endregion Setup panel : ジャンル の特殊適用処理

  #region CollectPieceEventQuest
  /// <summary>
  /// 現在のQuestでPieceを収集できるイベントが進行中か判定する。
  /// </summary>
  /// <returns></returns>
  private bool IsCollectPieceEventQuest() {
    // The checks are exclusive: an Estrella2 quest with no controller returns false without trying
    // CollectVariousPiece.
    if (IsEventType(QuestData.AdditionalEventType.Estrella2)) {
      if (GetPieceOfWishController() != null) {
        return true;
      }
    } else if (IsEventType(QuestData.AdditionalEventType.CollectVariousPiece) && GetCollectVariousPieceController() != null) {
      return true;
    }

    return false;
  }
  #endregion CollectPieceEventQuest

  #region Setup panel : クリスタルクエスト専用特別ゆにーくパネル
  // リソースホルダに自動でローカルファイルとして読み込まれ、クリスタルクエスト中のみ強制で使用されるパネルリソース
  // battle_setting_effect_bundle内部にパネルメッシュとテクスチャが入っている想定
  private void SetupCoopOverrideQuizPanel(int index) {

    // The panel changes only when the extra asset dictionary holds
    // COOP_OVERRIDE_QUIZ_PANEL_BUNDLE_NAME; otherwise it is left untouched.
    if (!EL_Singleton<GameManager>.IsValid()) {
      return;
    }

    GameObject bundlePanelObj = null;
    Dictionary<string,ResourceHolder> assetDic = EL_Singleton<GameManager>.GetInstance().ResourceHolderExtraAssetDict;
    if (null != assetDic) {
      ResourceHolder holder = null;
      assetDic.TryGetValue(COOP_OVERRIDE_QUIZ_PANEL_BUNDLE_NAME, out holder);
      if (null != holder) {
        bundlePanelObj = GameObject.Instantiate(holder.Resource) as GameObject;
      }
    }

    if (null == bundlePanelObj) {
      return; // 以降の処理はないはず
    }

    Transform bundlePanelTrans = m_genrePanelObj[index].transform.FindChild(GenrePanel.BUNDLE_PANEL_PATH);
    // The previous bundle in the slot is destroyed through its reference, which relies on
    // m_bundlePanel already being allocated by SetupGenrePanel.
    Utils.SafeDestroy(ref m_bundlePanel[index]);
    m_bundlePanel[index] = bundlePanelObj;
    m_bundlePanel[index].transform.parent = bundlePanelTrans;
    Utils.InitTransform(m_bundlePanel[index].transform);

    GameObject genreTextObj = null;
    Transform[] child_List = m_bundlePanel[index].GetComponentsInChildren<Transform>(true);
    for (int i = 0, max = child_List.Length; i < max; ++i) {
      Transform child = child_List[i];
      string child_Name = child.name;

      // The first child whose name starts with "ExGenreText" becomes the panel's genre text
      // object.
      if (child_Name.IndexOf("ExGenreText") == 0) {
        genreTextObj = child.gameObject;
        break;
      }
    }

    GenrePanel genrePanel = m_genrePanel[index];
    if (null != genrePanel && null != genreTextObj) {
      genrePanel.SetBundlePanelGenreTextObj(genreTextObj);
    }
    // The accuracy label is hidden and button flashing turned off while the coop panel is shown.
    if (null != m_AccurancyRateObj[index]) {
      m_AccurancyRateObj[index].SetActive(false);
    }

    EX2D_Button button = m_genrePanelObj[index].GetComponent<EX2D_Button>();
    if (button != null) {
      button.ButtonFlashAction = false;
    }
  }
  #endregion Setup panel : クリスタルクエスト専用特別ゆにーくパネル

  #region Setup panel : 問題の正解率
  // 問題の正解率生成・設定
  private void SetupGenreQuizAccuracyRate(int index, int anserRatio) {
    // The label is created once per slot at a fixed local position under the panel, and later
    // calls reuse it.
    if (null == m_AccurancyRateObj[index]) {
      m_AccurancyRateObj[index] = Instantiate(Resources.Load("Prefabs/Battle/GenreQuizAccuracyRate")) as GameObject;
      m_AccurancyRateObj[index].transform.parent = m_genrePanelObj[index].transform;
      m_AccurancyRateObj[index].transform.localPosition = new Vector3(37.6f, 56.5f, -41f);
      m_AccurancyRateObj[index].transform.localScale = Vector3.one;
    }

    // The ratio is shown as a plain integer string; for example, 73 becomes "73".
    if (m_canDisplayQuizAccuracyRate) {
      m_AccurancyRateObj[index].GetComponent<QuizGenrePanelAccurancyRate>().SetText(anserRatio.ToString());
      m_AccurancyRateObj[index].SetActive(true);
    } else {
      m_AccurancyRateObj[index].SetActive(false);
    }
  }
  #endregion Setup panel : 問題の正解率

  #region Private method
  /// <summary>
  /// Null entries mark sprites that have not been looked up yet, which the setters test before
  /// calling FindChild.
  /// </summary>
  private exSprite[] InitializeGenreSprite(int length)
  {
    exSprite[] result = new exSprite[length];
    for (int i = 0; i < length; ++i)
    {
      result[i] = null;
    }

    return result;
  }

  /// <summary>
  /// Each null entry lets SetupGenreQuizAccuracyRate know the label still has to be created.
  /// </summary>
  private GameObject[] InitializeGenreAccurancyRateObj(int length)
  {
    GameObject[] result = new GameObject[length];
    for (int i = 0; i < length; ++i)
    {
      result[i] = null;
    }

    return result;
  }

  // 助っ人データ設定
  //	int			_supporterID			: パネルに表示する助っ人ID

  private void SetSupporterSprite(int index, int supporterID) {

    // Both sprites are cached on first use, so each slot's FindChild runs only once.
    if (null == m_SupporterSphereSprite[index]) {
      m_SupporterSphereSprite[index] = m_genrePanelObj[index].transform.FindChild(GenrePanel.SUPPORTER_SPHERE_PATH).GetComponent<exSprite>();
    }
    if (null == m_SupporterPanelSprite[index]) {
      m_SupporterPanelSprite[index] = m_genrePanelObj[index].transform.FindChild(GenrePanel.SUPPORTER_PANEL_PATH).GetComponent<exSprite>();
    }

    // A negative ID hides both sprites. Otherwise, the icon and the background are each shown only
    // when their own texture exists.
    if (supporterID < 0) {
      m_SupporterSphereSprite[index].gameObject.SetActive(false);
      m_SupporterPanelSprite[index].gameObject.SetActive(false);
    }
    else {
      BattleBundleManager battleBundleManager = EL_Singleton<BattleBundleManager>.GetInstance();
      Texture2D t1 = battleBundleManager.GetSupporterUITexture(supporterID);
      if (null == t1) {
        m_SupporterSphereSprite[index].gameObject.SetActive(false);
      }
      else {
        m_SupporterSphereSprite[index].gameObject.SetActive(true);
        m_SupporterSphereSprite[index].renderer.material.mainTexture = t1;
      }
      t1 = battleBundleManager.GetSupporterBgUITexture(supporterID);
      if (null == t1) {
        m_SupporterPanelSprite[index].gameObject.SetActive(false);
      } else {
        m_SupporterPanelSprite[index].gameObject.SetActive(true);
        m_SupporterPanelSprite[index].renderer.material.mainTexture = t1;
      }
    }
  }

  // ジャンルパネルの書式設定
  //	int			_genre					: ジャンルID
  //	int			attr					: 属性ID
  //	int			_type					: 問題種類ID
  //  int         _subgenre               : サブジャンル
  private void SetGenreTextSprite(int index, QuizData.Genre _genre, int attr, Quiz.Type _type, QuizData.SubGenre _subGenre = QuizData.SubGenre.None)
  {
    // ジャンルパネル背景のジャンルタイプ表示が更新対象になったため値を保持するデータを作成
    if (null==m_PreviousActiveOfQuizType) {
      // Allocated once, with one entry per panel.
      m_PreviousActiveOfQuizType = new bool[m_genrePanelObj.Length];
    }

    // 新仕様のジャンル表示クイズか判定
    bool isNewQuizType = IsNewQuizPanelType(_type);

    // Enum.IsDefined checks for an exact declared value. A declared genre uses the default text
    // sprite together with the sub-genre, and any other number goes to the ex text sprite, which
    // takes no sub-genre.
    if (System.Enum.IsDefined(typeof(QuizData.Genre), _genre)) {
      // 助っ人表示用／ダメ体表示用
	    m_genrePanel[index].SetDefaultGenreTextSprite((int)_genre,
	                                                  m_canDisplayQuizAccuracyRate,
	                                                  isNewQuizType,
                                                    (int)_subGenre);
    }
    else {
      // 助っ人表示用／ダメ体表示用
	    m_genrePanel[index].SetExGenreTextSprite((int)_genre,
	                                             m_canDisplayQuizAccuracyRate,
	                                             isNewQuizType);
    }
  }
  #endregion
}
