using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

using Quiz;

public partial class QuizManager : EL_Singleton< QuizManager > {

  /// <summary>
  /// Returns true as soon as one entry in quizInfoList is both new and has a boost attribute; an
  /// empty list gives false.
  /// </summary>
  private bool SingleRaidExistPanelBoost() {
    bool result = false;

    for( int ii = 0 ; ii < quizInfoList.Length ; ++ii ) {
        QuizInfo quizInfo = quizInfoList[ii];
        if(quizInfo.isNew && quizInfo.data.isBoostAttr) {
          result = true;
          break;
        }
    }
    return result;
  }

  /// <summary>
  /// Holds the special panel types with per-type ratio maps keyed by panel type; the Sub and Ext
  /// maps may lack keys that the main maps have.
  /// </summary>
  public class SpPanelResult {
    public List<int> panelTypes = new List<int>();
    public Dictionary<int, int> ratioTypeDic = new Dictionary<int, int>();
    public Dictionary<int, int> ratioValueDic = new Dictionary<int, int>();
    public Dictionary<int, int> ratioValueSubDic = new Dictionary<int, int>();
    public Dictionary<int, int> ratioValueExtDic = new Dictionary<int, int>();

    public SpPanelResult() {
    }

    /// <summary>
    /// True only when the sub map exists, is non-empty and contains the given type; a null or empty
    /// map gives false rather than throwing.
    /// </summary>
    public bool HasSubValue( int type ) {
      if( this.ratioValueSubDic == null )
        return false;
      if( this.ratioValueSubDic.Count <= 0 )
        return false;
      if( !this.ratioValueSubDic.ContainsKey( type ) )
        return false;
      return true;
    }
    /// <summary>
    /// Same checks as HasSubValue, applied to the extended value map.
    /// </summary>
    public bool HasExtValue( int type ) {
      if( this.ratioValueExtDic == null )
        return false;
      if( this.ratioValueExtDic.Count <= 0 )
        return false;
      if( !this.ratioValueExtDic.ContainsKey( type ) )
        return false;
      return true;
    }
  }

  #region
  /// <summary>
  /// Answer record for one raid member: answer number, quiz number, answer time and attack data; -1
  /// is the default for both numbers and 20 seconds the default time.
  /// </summary>
  private class RaidAnswerData {
    public int answerNo = -1;
    public int answerQuizNo = -1;
    public float answerTime = 20f;
    public RaidMemberAttackData atkData = new RaidMemberAttackData();

    public RaidAnswerData() {
      this.answerNo = -1;
      this.answerQuizNo = -1;
      this.answerTime = 20f;
      this.atkData = new RaidMemberAttackData();
    }
    public RaidAnswerData( int _no, int _quizNo, float _time, RaidMemberAttackData _atkData ) {
      this.answerNo = _no;
      this.answerQuizNo = _quizNo;
      this.answerTime = _time;
      this.atkData = _atkData;
    }

    /// <summary>
    /// This overload leaves answerQuizNo at -1 and creates fresh attack data, so only the answer
    /// number and time come from the caller.
    /// </summary>
    public RaidAnswerData( int _no, float _time )
    {
        this.answerNo = _no;
        this.answerTime = _time;
        this.answerQuizNo = -1;
        this.atkData = new RaidMemberAttackData();
    }
  }

  /// <summary>
  /// Adds the tapped spot coordinates for spot-the-picture answers; the parameterless constructor
  /// puts the spot at (0,0).
  /// </summary>
  private class RaidAnswerData_SpotPictureQuiz : RaidAnswerData {
    public float answerSpotX;
    public float answerSpotY;

    public RaidAnswerData_SpotPictureQuiz() {
      this.answerNo = -1;
      this.answerQuizNo = -1;
      this.answerTime = 20f;
      this.answerSpotX = 0.0f;
      this.answerSpotY = 0.0f;
      this.atkData = new RaidMemberAttackData();
    }
    public RaidAnswerData_SpotPictureQuiz( int _answerNo, float _answerSpotX, float _answerSpotY, int _quizNo, float _time,
                                           RaidMemberAttackData _atkData ) {
      this.answerNo = _answerNo;
      this.answerQuizNo = _quizNo;
      this.answerTime = _time;
      this.answerSpotX = _answerSpotX;
      this.answerSpotY = _answerSpotY;
      this.atkData = _atkData;
    }
  }

  /// <summary>
  /// Per-member sync flags for turn end, finish and death, plus that member's last answer, which
  /// starts with the default RaidAnswerData values.
  /// </summary>
  private class RaidMemberSyncData {
    public bool isTurnEnd = false;
    public bool isFinish = false;
    public bool isDied = false;
    public RaidAnswerData answerData = new RaidAnswerData();
  }

  private class RaidAnswerBufferData {
    public long memberID;
    public int answerNo;
    public float time;
  }

  /// <summary>
  /// Adds the tapped position to a buffered answer for the spot-picture quiz type.
  /// </summary>
  private class RaidAnswerBufferData_SpotPicture : RaidAnswerBufferData {
    public float answerPosX;
    public float answerPosY;
  }

  /// <summary>
  /// Snapshot of UI and state values (prior state, panel, cover and wait dialog visibility, answer
  /// window Y, camera wait time) taken around an enemy death.
  /// </summary>
  private class RaidEnemyDead {
    public QuizManager.State prevState;
    public bool isDeadState = false;
    public bool isEnemyDieSyncChangeReq = false;
    public bool isPanelActive = false;
    public float prevAnswerWindowPosY = 0.0f;
    public bool isCoverActive = false;
    public bool isWaitDialogActive = false;
    public float enemyDeadCameraWaitTime = 0.0f;
    public QuizManager.State stateTrgger;
  }
    
  private class AnimEnemyStateData {
    public System.Action action = null;
  }

  private class PanelChangeData {
    public long memberID;
    public RaidPanelChangeData data;
    public RaidSkillSpecialPanelData spPanelData;
  }

  private class RaidMemberSkill {
    public long memberID;
    public RaidSkillData data;
  }


  #endregion


  /// <summary>
  /// One selectable quiz panel: its quiz data, whether it is new, and a stack id that defaults to
  /// -1.
  /// </summary>
  public class QuizInfo
  {
    public QuizData data;
    public bool isNew;
    public int stackId = -1;
  }

  private class SingleColor
  {
    public int attr;
    public bool isBoost;
  }

  /// <summary>
  /// A colour pair: the base attr and an optional boosted attr, both -1 when unset.
  /// </summary>
  private class TwinColor
  {
    public int attr = -1;
    public bool isBoost;
    public int boostedAttr = -1;

    public TwinColor(int attr, bool isBoost = false, int boostedAttr = -1)
    {
      this.attr = attr;
      this.isBoost = isBoost;
      this.boostedAttr = boostedAttr;
    }
  }

  /// <summary>
  /// Update returns the state to use next; every subclass shown here returns itself.
  /// </summary>
  private abstract class StateBase {
    public abstract StateBase Update();
  }

  private class StateEncount : StateBase {
    public override StateBase Update() {
      return this;
    }
  }

  private class StateInit : StateBase {
    public override StateBase Update() {
      return this;
    }
  }

  private class StateGenreSelect : StateBase {
    public override StateBase Update() {
      return this;
    }
  }

  private class StatePre : StateBase {
    public override StateBase Update() {
      return this;
    }
  }

  private class StateQuiz : StateBase {
    public override StateBase Update() {
      return this;
    }
  }

  private class StateCorrect : StateBase {
    public override StateBase Update() {
      return this;
    }
  }

  private class StateIncorrect : StateBase {
    public override StateBase Update() {
      return this;
    }
  }

  /// <summary>
  /// Coroutine run after the special panel effect; its yield waits 0.5 s for each active panel type
  /// beyond the first before the all-correct check, the observer notifications and the chain popup.
  /// </summary>
  private IEnumerator _OnCompleteSpecialPanelEffect( QuizData quizData ) {
    // 全問正解していない場合の起動処理
    ( ( SingleRaidBattleUI )m_raidUI ).ActPanelEffect();

    QuestManager questMan = EL_Singleton< QuestManager >.GetInstance();
    // Even one correct answer makes isTotalCorrect true, so the correct path runs unless every
    // answered quiz was wrong.
    int correct_num = GetCorretQuizDataList( true ).Count;
    bool isTotalCorrect = ( correct_num > 0 );

    // startComboNum is kept until the end to decide between the chain popup and the count-down
    // animation.
    int startComboNum = questMan.comboNum;
    List<QuizData> total_quizlist = GetSingleRaidQuizDataList();
    int afterComboNum = questMan.comboNum;
    // The bound is inclusive, so quizzes 0..m_currentQuizNum are all rescored; indices past the
    // list end are skipped.
    for( int ii = 0 ; ii <= m_currentQuizNum ; ++ii ) {
      if( ii >= total_quizlist.Count ) {
        continue;
      }
      if( total_quizlist[ ii ].isCollect ) {
        // 正解
        int addComboCount = 1;
        // With the ChainStun field buff active, a correct answer still counts toward
        // totalCorrectNum and clears the negative streak but adds no chain.
        if( m_fieldBuffMgr.IsExistsFieldBuff( FieldBuff.BuffType.ChainStun ) ) {//お手付きチェインスタンを個別正解の時点で判定するべき
          addComboCount = 0;
        }

        ++questMan.totalCorrectNum;
        afterComboNum += addComboCount;//チェイン数を加算するだけに変更
        questMan.negativeComboNum = 0;
      } else {
        // 不正解
        FieldBuffManager fieldBuffMgr = EL_Singleton< FieldBuffManager >.GetInstance();
        bool isChainProtection = fieldBuffMgr.IsExistsFieldBuff( FieldBuff.BuffType.ChainProtection );
        bool isAwakeChainProtection = fieldBuffMgr.IsExistsFieldBuff( FieldBuff.BuffType.AwakeChainProtection );
        // && binds tighter than ||, so ChainProtection alone always guards, while
        // AwakeChainProtection guards only when the current chain is above zero.
        if( isChainProtection || isAwakeChainProtection && questMan.comboNum > 0 ) {
          // The guard effect is placed at the chain effect emit position when the spawn succeeds;
          // the awake variant also uses up one protection count.
          GameObject effectChainProtect = fieldBuffMgr.PlaySpSkillEffect( "EF_ChainProtection_Guard_iwn355sgif" );
          if( effectChainProtect != null ) {
            effectChainProtect.transform.position = QuizManager.I.GetChainEffectEmitPosition();
          }
          if( isAwakeChainProtection ) {
            fieldBuffMgr.ReduceAwakeChainProtectionCount( effectChainProtect );
          }
        } else {
          // Without protection a wrong answer halves the chain with integer division: 7 becomes 3,
          // and two misses from 12 give 6, then 3.
          afterComboNum /= 2;
        }

        ++questMan.negativeComboNum;
      }
    }
    // The chain is written once after the loop, so observers see only the final value and not each
    // step.
    questMan.SetComboNum( afterComboNum, true );

    // On the correct path the answer skills are reset, then rebuilt for the current time state,
    // and the skill animation plays only if at least one skill was set up.
    if( isTotalCorrect ) {
      EL_Singleton<DeckManager>.GetInstance().InitAnswerSkill();
      AnswerCollect( quizData );
      m_isCorrectDelay = true;

      DeckManager deckMan = EL_Singleton< DeckManager >.GetInstance();
      deckMan.SetupAnswerSkill( timeState );
      if( deckMan.answerSkillList.Count > 0 ) {
          EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().PlayAnswerSkill( true );
      }
    } else {
      AnswerIncorrect( quizData, 41.9f, PANEL_SELECT_ACT_INTERVAL );
    }
    // Queues the AfterCorrect panel effects as delayed tweens; they can still be playing during
    // the wait below.
    ApplySpecialPanelFuncBySingleRaid();
    
    // 0.5 s per extra panel type, never negative: three types give 1.0 s, and zero or one give 0.
    m_multiSpPanelDelay = 0.5f * Mathf.Max( GetCurrentPanelTypes( true ).Count - 1, 0 );
    yield return new WaitForSeconds( m_multiSpPanelDelay );

    // The all-correct banner needs every quiz correct and more than one correct answer; otherwise
    // the raid UI resets after 1 s.
    if( IsSingleRaidQuizAllCorrect() && correct_num > 1 ) {
      ( ( SingleRaidBattleUI )m_raidUI ).ShowAllCorrect();
    } else {
      StartCoroutine( Utils.WaitForSecondsCallback( 1f, delegate {
        ( ( SingleRaidBattleUI )m_raidUI ).ResetUI();
      } ) );
    }

    // UpdateState_SingleRaid_CorrectReaction の処理の模倣
    if( questMan != null ) {
      // Observers get FinishAnswerBeforeCalaBuff first, then the attack-up buff is applied, then
      // OnAnswered and FinishAnswer, so listeners can tell the stage before the buff from the one
      // after it.
      questMan.NotifyObserver( new EventData( EventData.Pattern.FinishAnswerBeforeCalaBuff, quizData ) );
    }

    EL_Singleton< DeckManager >.GetInstance().ApplyAttackUpBuff();

    if( questMan != null ) {
      questMan.NotifyObserver( new EventData( EventData.Pattern.OnAnswered, quizData ) );
      questMan.NotifyObserver( new EventData( EventData.Pattern.FinishAnswer, quizData ) );
    }
    // A higher chain than at the start shows the popup, a lower one plays the count-down from the
    // old value to the new one, and an unchanged chain shows nothing.
    if( startComboNum < questMan.comboNum ) {
      // 正解演出
      GameObject combo = Collect.transform.FindChild( "renzoku" ).gameObject;
      // The popup appears only when smComboNum is above 1; otherwise it is hidden.
      if( questMan.smComboNum > 1 ) { //基本2以上で表示
        combo.SetActive( true );
        combo.transform.localScale = Vector3.zero;
        // The first tween scales the popup up over 0.5 s; the second waits 1 s, shrinks it back
        // over 0.5 s and then calls OnComboInvisible on this object.
        iTween.ScaleTo( combo, iTween.Hash(
            "scale", Vector3.one,
            "islocal", true,
            "time", 0.5f,
            "absoluteapply", true
          ) );
        iTween.ScaleTo( combo, iTween.Hash(
            "scale", Vector3.zero,
            "islocal", true,
            "delay", 1f,
            "time", 0.5f,
            "oncomplete", "OnComboInvisible",
            "oncompletetarget", this.gameObject,
            "absoluteapply", true,
            "absolutecomplete", true
          ) );

        // The display is capped at two digits: anything above 99 shows as 99.
        int num = questMan.smComboNum;
        if( num > 99 ) {
          num = 99;
        }

        GameObject num1 = combo.transform.FindChild( "1" ).gameObject;
        exSprite num1Sprite = num1.GetComponent<exSprite>();
        // Ones digit sprite is "q" plus num % 10; for 47 this picks "q7".
        num1Sprite.SetSprite( num1Sprite.atlas, num1Sprite.atlas.GetIndexByName( "q" + ( num % 10 ).ToString() ), false );
        num1Sprite.Commit();

        GameObject num10 = combo.transform.FindChild( "10" ).gameObject;
        // The tens sprite is shown only from 10 upward; 47 gives (47/10)%10 = 4, "q4", while 5
        // hides the tens digit.
        if( num >= 10 ) {
          int num_value = ( num / 10 ) % 10;
          exSprite num10Sprite = num10.GetComponent<exSprite>();
          num10Sprite.SetSprite( num10Sprite.atlas, num10Sprite.atlas.GetIndexByName( "q" + num_value.ToString() ), false );
          num10Sprite.Commit();
        } else {
          num10.SetActive( false );
        }
      } else {
        combo.SetActive( false );
      }
    } else if( startComboNum > questMan.comboNum ) {
      EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().RequestChainCountDown( startComboNum, questMan.comboNum );
    }

    // Cleared only after the whole sequence, including the wait, has run.
    isPlaySpecialPanelEffect = false;
  }

  /// <summary>
  /// For every current panel type with AfterCorrect timing, starts a 0-to-1 value tween whose start
  /// callback fires the effect and whose update calls OnUpdateSpecialPanelEffect.
  /// </summary>
  private void ApplySpecialPanelFuncBySingleRaid() {
    List<int> spd_alllist = GetCurrentPanelTypes( true );
    for( int ii = 0 ; ii < spd_alllist.Count ; ++ii ) {
      SPPANELTYPE sppanelType = ( SPPANELTYPE )spd_alllist[ ii ];
      if( GetSpecialPanelActTiming( sppanelType ) != SpPanelActTiming.AfterCorrect ) {
        continue;
      }
      Vector3 localPos = ( ( SingleRaidBattleUI )m_raidUI ).GetIconPositionByType( sppanelType );
      localPos.z = localPos.z - 50f;
      // The stagger uses the index in the full list, skipped types included: the third entry waits
      // PANEL_SELECT_ACT_INTERVAL + 1.0 s.
      float delay = QuizManager.PANEL_SELECT_ACT_INTERVAL + ( 0.5f * ii ); // 最初のスペシャルパネル効果が伝わり終わるのを待つ
      Hashtable hash = iTween.Hash( "from", 0f, "to", 1f,
        "delay", delay,
        "onstart", "OnStartSpecialPanelEffectBySingleRaid", "onstartparams", (int)sppanelType, "onstarttarget", this.gameObject,
        "onupdate", "OnUpdateSpecialPanelEffect", "onupdatetarget", this.gameObject,
        "absoluteapply", true );
      iTween.ValueTo( this.gameObject, hash );
    }
  }

  private void OnStartSpecialPanelEffectBySingleRaid( int spPanelType ) {
    if( spPanelType == (int)SPPANELTYPE.NONE ) {
      return;
    }

    SoundManager soundmgr = EL_Singleton< SoundManager >.GetInstance();
    if( soundmgr != null ) {
      soundmgr.PlayPitch( SoundManager.SE.AnswerSpPanel, 1f, -1 );
    }

    // The effect takes its value from GetCurrentPanelValueMax and its param type from
    // GetCurrentPanelParamType, both passed on to the ball or the effect line below.
    int value = GetCurrentPanelValueMax( spPanelType );
    int paramType = GetCurrentPanelParamType( spPanelType );

    DeckManager deckMan = EL_Singleton<DeckManager>.GetInstance();
    // Effect origin is the panel icon position pushed back along Z by
    // NEW_GENRE_PANEL_TYPE_ANALYZE_ANIGAME_POS_Y.
    Vector3 localPos = ( ( SingleRaidBattleUI )m_raidUI ).GetIconPositionByType( ( SPPANELTYPE )spPanelType ) + ( Vector3.back * NEW_GENRE_PANEL_TYPE_ANALYZE_ANIGAME_POS_Y );
    InvokeSpPanelAnswerEffect( ( SPPANELTYPE )spPanelType, localPos );
    ( ( SingleRaidBattleUI )m_raidUI ).ResetPanelEffect( ( SPPANELTYPE )spPanelType );

    // GOLD spawns a SpPanelBall that flies from the icon to the continuity counter; every other
    // type draws an effect line through DeckManager.
    if( ( SPPANELTYPE )spPanelType == SPPANELTYPE.GOLD ) {
      //スシプレートを動かす距離を決定
      Vector3 suchiOffset = ( Vector3.back * 320.0f );
      //プレートの始点
      Vector3 startPos = localPos + suchiOffset;
      //プレートの終点
      BattleUI battleUI = EL_Singleton< GameManager >.GetInstance().battleUI.GetComponent< BattleUI >();
      // The ball's goal is the continuity counter, shifted back along Z by the same 320 units as
      // the start point.
      GameObject continuityObj = battleUI.continuityCollectNum;
      //終点スシプレート
      Vector3 sushiGoalPos = continuityObj.transform.position + suchiOffset;
      //スシ貧中は下に沈んでいるのでオフセットをかける
      if( !battleUI.IsActive ){
        // When the battle UI is not active the goal is lowered by 100 units, per the comment
        // above.
        sushiGoalPos.y -= 100.0f;
      }
      //スシプレートの動く順番を保存する
      Vector3[] positions = new Vector3[] { startPos, sushiGoalPos };
      // The prefab is loaded and instantiated each time; Setup runs only if the instance has a
      // SpPanelBall component.
      UnityEngine.Object obj = Resources.Load( "Prefabs/Battle/Effect/SpPanelBall" );
      var instance = ( GameObject )GameObject.Instantiate( obj );
      SpPanelBall sushi = instance.GetComponent<SpPanelBall>();
      if( sushi != null ) {
        sushi.Setup( 4, positions, 0.4f, ( SPPANELTYPE )spPanelType, paramType, value, true, true );
      }
    } else {
      deckMan.SetSpPanelEffectLine( ( SPPANELTYPE )spPanelType, paramType, value, localPos );
    }
  }

  /// <summary>
  /// Picks the sound by time band; these comparisons rely on the numeric order of TimeState, so
  /// Excellent and anything below it gives OK_1 and anything past Good gives OK_4.
  /// </summary>
  private void PlayCorrectSound() {
    SoundManager.SE seType;
    if( timeState <= TimeState.Excellent ) {
      seType = SoundManager.SE.OK_1;
    } else if( timeState <= TimeState.Great ) {
      seType = SoundManager.SE.OK_2;
    } else if( timeState <= TimeState.Good ) {
      seType = SoundManager.SE.OK_3;
    } else {
      seType = SoundManager.SE.OK_4;
    }

    EL_Singleton<SoundManager>.GetInstance().PlaySE( seType, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );

    PlayCollectVoice();
  }

  /// <summary>
  /// Records the result on the quiz data, plays the correct or incorrect animation, then hands off
  /// to the raid UI, which calls onComplete.
  /// </summary>
  private void SingleRaidCommonAnswered( QuizData quizData, bool is_collect, Action onComplete ) {
    // The question only gets OnAnswer when the timer has not run out.
    if( m_question != null && !isTimeOver ) {
      m_question.OnAnswer( is_collect );
    }

    quizData.isCollect = is_collect;
    // isExcellent is true only when the answer came in the Excellent time band.
    quizData.isExcellent = (timeState == TimeState.Excellent);

    if( is_collect ) {
      Utils.DeactivateChildren( Collect, true );
      Collect.animation.Play();
      // The chain child is hidden here; _OnCompleteSpecialPanelEffect later decides whether to
      // show it.
      GameObject combo = Collect.transform.FindChild( "renzoku" ).gameObject;
      if( combo != null ) {
        combo.SetActive( false );
      }
    } else {
      Utils.DeactivateChildren( InCollect, true );
      InCollect.animation.Play();
    }

    ( ( SingleRaidBattleUI )m_raidUI ).ApplyAdditionalQuizUI( m_currentQuizNum, quizData, m_question.GetMaruObjectPosition(), onComplete );
  }

  /// <summary>
  /// Final attack multiplier indexed by correct count minus one: with 3 correct and ratios
  /// [100,120,150], the result is 150/100 = 1.5.
  /// </summary>
  public float GetSingleRaidCurrentFinalAttackRatio() {
    float ratio = 1.0f;

    if( gameMan != null ) {
      var ratios = gameMan.GetLinkingPanelFinalAttackRatioList();
      int num = GetCorretQuizDataList( true ).Count;
      int num2 = num - 1;

      // 0 or 1 correct leaves num2 at or below 0, so the ratio stays 1.0, index 0 is never read,
      // and an index past the list also keeps 1.0.
      if( num2 > 0 && ratios != null && ratios.Count > 0 && num2 < ratios.Count ) {
        ratio = ratios[ num2 ] / 100.0f;
      }
    }

    return ratio;
  }



  #region State_SingleRaid

  private void UpdateState_SingleRaid_Init() {
    // 1問目のみ正解演出を入れてない対策
    for( int ii = 0; ii < m_selectPanelIndexList.Length; ++ii ) {
      // Each selected panel index is bounds-checked before its X and Y scale is set to zero; Z is
      // kept.
      int index = m_selectPanelIndexList[ ii ];
      if( index >= 0 && index < m_genrePanelObj.Length ) {
        GameObject obj = m_genrePanelObj[ index ];
        var scale = obj.transform.localScale;
        obj.transform.localScale = new Vector3( 0f, 0f, scale.z );
      }
    }

    // With more than one quiz the single-raid question flow runs; otherwise the normal
    // NextQuestion path runs after 1.5 s and the panel sample UI is cleared.
    if( GetSingleRaidQuizDataList().Count > 1 ) {
      SingleRaidNextQuestion();
    } else {
      NextQuestion( 1.5f );
      ClearNextQuestionInfo();
    }
  }

  /// <summary>
  /// Resets the timer, the time bar and the answer flags, sets up the question, brings in the UI
  /// panel and card tween, then enters State.Pre.
  /// </summary>
  private void SingleRaidNextQuestion() {
    Utils.DeactivateChildren( m_genreSelect, false );

    m_time = DefaultQuizTime;
    exSprite timeBarSprite = GetTargetTimeBar().GetComponent<exSprite>();
    // The bar sprite is swapped only when the state was not already Excellent; width and scale are
    // reset every time.
    if( timeState != TimeState.Excellent ) {
      timeState = TimeState.Excellent;
      timeBarSprite.SetSprite( timeBarSprite.atlas, timeBarSprite.atlas.GetIndexByName( "quiz_time1" ), false );
      timeBarSprite.Commit();
    }
    timeBarSprite.width = 16;
    GetTargetTimeBar().transform.localScale = new Vector3( 18.75f, 1, 1 );
    effectTime = 0;
    isCorrect = false;
    isTimeOver = false;

    Utils.DeactivateChildren( GetTargetTimeBar(), true );

    SetupQuestion( currentQuiz, GetCurrentQuizType() );
    m_question.EnterAnswers();

    m_raidCameraController.Play( BTLCAMERA_MOTIONID.QuizAnswer, true, CameraAnimationCtrl.BlendType.EasingStart, PANEL_SELECT_ACT_INTERVAL, null );
    GameObject uiPanel = GetTargetUIPanel();
    // Stopping running tweens first keeps an earlier tween from moving the panel after it is
    // placed at the origin.
    iTween.Stop( uiPanel );
    uiPanel.transform.localPosition = Vector3.zero;
    uiPanel.SetActive( true );
    uiPanel.animation.Play( "In" );

    // quiz number update
    SetupNextQuestionInfo();
    // もともとQuiz.Squareのみの処理だったが、単独レイドに関してはタイム判定を明示
    GetTargetQuizTimeFont().Text = DefaultQuizTime.ToString( "f2" );
    // 単独レイドのみ自分のカードを移動
    iTween.MoveTo( EL_Singleton< DeckManager >.GetInstance().gameObject, iTween.Hash(
      "y", 130f,
      "islocal", true,
      "time", QuizManager.PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION,
      "easetype", iTween.EaseType.easeInOutQuad,
      "absoluteapply", true ) );


    SetState( State.Pre );
    GetTargetQuizSysFont().Text = string.Empty;

    // Sets the wait time for State.Pre; the value is 1.5 whether or not panel effect icons exist.
    pretime = 1.5f;
    if( m_panelEffectObjList.Count > 0 ) {
      pretime = 1.5f;
    }
  }

  /// <summary>
  /// Shows the 1-based question number and the total count, then shows the selected genre panel
  /// sample with icons for the active special panels.
  /// </summary>
  private void SetupNextQuestionInfo() {
    Number quizNumber = GetTargetQuizUINumber();
    // Without a number widget the method returns early, so the genre panel sample and its icons
    // are not set up either.
    if( quizNumber == null ) {
      return;
    }

    QuizData currentSingleQuizData = GetSingleRaidCurrentQuizData();

    Utils.DeactivateChildren( quizNumber.gameObject, true );
    quizNumber.SetNumber( m_currentQuizNum + 1 ); // 1-based
    quizNumber.transform.localScale = new Vector3( 0.75f, 0f, 1f );
    quizNumber.number1.transform.localScale = new Vector3( 0.75f, 0.75f, 1f );
    float localZPos = quizNumber.transform.localPosition.z;
    quizNumber.transform.localPosition = new Vector3( -88f, 30f, localZPos );
    iTween.ScaleTo( quizNumber.gameObject, iTween.Hash(
      "y", 0.75f,
      "islocal", true,
      "time", QuizManager.PLAY_CAMERA_FOR_QUIZSTATE_MOVE_DURATION,
      "absoluteapply", true
      ) );

    m_totalQuizNumText.gameObject.SetActive( true );
    m_totalQuizNumText.SetupTotalQuizNum( GetCurrentQuizNum() );
    // quiz number update

    // panel effect setup
    {
      int selectedPanelIndex = -1;
      // The selected panel index must exist for the current quiz and must point inside
      // quizInfoList; otherwise no sample is shown.
      if( m_selectPanelIndexList != null && m_currentQuizNum < m_selectPanelIndexList.Length ) {
        selectedPanelIndex = m_selectPanelIndexList[ m_currentQuizNum ];
        if( selectedPanelIndex >= 0 && selectedPanelIndex < quizInfoList.Length ) {
          var info = quizInfoList[ selectedPanelIndex ];
          SetupGenrePanelSample( info.data.genre, info.data.attr, (Quiz.Type)info.data.type, info.data.subGenre );
          m_genrePanelSample.gameObject.SetActive( true );
          // A zero-time tween that only brings the sample text to full alpha and then chains to
          // OnCompleteStartGenrePanelSampleColor.
          iTween.ColorTo( m_genrePanelSampleTextRoot, iTween.Hash(
            "a", 1f,
            "time", 0f,
            "easetype", iTween.EaseType.easeInQuad,
            "oncomplete", "OnCompleteStartGenrePanelSampleColor",
            "oncompletetarget", this.gameObject,
            "includechildren", true,
            "absoluteapply", true
            ) );

          // 発動しているスペシャルパネル効果のアイコンをはめる
          if( currentSingleQuizData != null ) {
            List<int> specialPanelTypes = currentSingleQuizData.spPanelTypes;
            for( int ii = 0 ; ii < specialPanelTypes.Count ; ++ii ) {
              GameObject effectPanel = ( ( SingleRaidBattleUI )m_raidUI ).CreatePanelIconAndParam( ( SPPANELTYPE )specialPanelTypes[ ii ], GetPanelValue( currentSingleQuizData, specialPanelTypes[ ii ] ) );
              if( effectPanel != null ) {
                effectPanel.transform.parent = m_genrePanelSample.transform;
                float effectOriginX = QuizManager.EX_AWAKE_SUPPORTER_QUIZ_EFFECT_PFFSET_X;
                // Icons are stacked around the centre: with count 3 and offset d, posTop is 2d and
                // the Y values are 2d, 0 and -2d.
                float posTop = effectOriginX * ( specialPanelTypes.Count - 1 );
                effectPanel.transform.localPosition = new Vector3( 30f, posTop - ( ii * effectOriginX * 2 ), -10.0f );
                effectPanel.transform.localScale = new Vector3( 1f, 1f, 1f );
                // Icons start fully transparent and fade in later from
                // OnCompleteGenrePanelSampleColor.
                iTween.ColorTo( effectPanel, iTween.Hash(
                  "a", 0f,
                  "time", 0f,
                  "easetype", iTween.EaseType.easeInQuad,
                  "includechildren", true,
                  "absoluteapply", true
                  ) );
                m_panelEffectObjList.Add( effectPanel ); // 演出の消去用
              }
            }
          }
        }
      }
    }
    // panel effect setup
  }

  /// <summary>
  /// If icons exist, fades the sample text out after 0.4 s and then fades the icons in; with no
  /// icons the text stays visible.
  /// </summary>
  private void OnCompleteStartGenrePanelSampleColor() {
    if( m_panelEffectObjList.Count > 0 ) {
      iTween.ColorTo( m_genrePanelSampleTextRoot, iTween.Hash(
        "a", 0f,
        "time", PANEL_SELECT_ACT_INTERVAL,
        "delay", 0.4f,
        "oncomplete", "OnCompleteGenrePanelSampleColor",
        "oncompletetarget", this.gameObject,
        "easetype", iTween.EaseType.easeInQuad,
        "includechildren", true,
        "absoluteapply", true
        ) );
    }
  }

  /// <summary>
  /// Fades every stored effect icon to full alpha over PANEL_SELECT_ACT_INTERVAL.
  /// </summary>
  private void OnCompleteGenrePanelSampleColor() {
    for( int ii = 0 ; ii < m_panelEffectObjList.Count ; ++ii ) {
      iTween.ColorTo( m_panelEffectObjList[ ii ], iTween.Hash(
        "a", 1f,
        "time", PANEL_SELECT_ACT_INTERVAL,
        "easetype", iTween.EaseType.easeInQuad,
        "includechildren", true,
        "absoluteapply", true
        ) );
    }
  }

  /// <summary>
  /// Reverses SetupNextQuestionInfo: destroys the icons, empties the list, hides the sample and
  /// total count, and puts the number widget back to origin and unit scale.
  /// </summary>
  private void ClearNextQuestionInfo() {
    // panel effect remove
    for( int ii = 0 ; ii < m_panelEffectObjList.Count ; ++ii ) {
      GameObject effectObj = m_panelEffectObjList[ ii ];
      // Tweens are stopped before destroying so no pending color tween targets a destroyed object.
      iTween.Stop( effectObj );
      effectObj.SetActive( false );
      effectObj.transform.parent = null; // 小クエストイベントのダイアログ呼び出しのタイミングで、rootウィンドウ配下から攻撃アイコンが消える対策
      GameObject.Destroy( effectObj );
    }
    m_panelEffectObjList.Clear();
    iTween.Stop( m_genrePanelSampleTextRoot );
    m_genrePanelSample.gameObject.SetActive( false );
    m_totalQuizNumText.gameObject.SetActive( false );
    Number quizNumber = GetTargetQuizUINumber();
    if( quizNumber != null ) {
      float localZPos = quizNumber.transform.localPosition.z;
      quizNumber.transform.localPosition = new Vector3( 0f, 0f, localZPos );
      quizNumber.transform.localScale = Vector3.one;
      quizNumber.number1.transform.localScale = Vector3.one;
      iTween.Stop( quizNumber.gameObject );
    }
    // panel effect remove
  }

  /// <summary>
  /// Children named "1" to "4" are looked up; only the one named actIndex+1 is shown, so an
  /// actIndex outside 0-3 hides all four, and missing children are skipped.
  /// </summary>
  private void SetupPanelEffectAct( GameObject actObj, int actIndex ) {
    for( int ii = 0 ; ii < 4 ; ++ii ) {
      GameObject child = actObj.FindChildWithAll( ( ii + 1 ).ToString() );
      if( child != null ) {
        if( ii == actIndex ) {
          child.SetActive( true );
        } else {
          child.SetActive( false );
        }
      }
    }
  }

  private void SetupGenrePanelSample( QuizData.Genre _genre, int attr, Quiz.Type _type, QuizData.SubGenre _subGenre = QuizData.SubGenre.None ) {
    bool isNewQuizPanelType = IsNewQuizPanelType( _type );
    // Genres defined in the enum use the default text sprite with the sub-genre; any other value
    // uses the extended sprite.
    if( Enum.IsDefined( typeof( QuizData.Genre ), _genre ) ) {
      m_genrePanelSample.SetDefaultGenreTextSprite( (int)_genre, false, isNewQuizPanelType, (int)_subGenre );
    } else {
      m_genrePanelSample.SetExGenreTextSprite( (int)_genre, false, isNewQuizPanelType );
    }

    exSprite genrePanelSprite = m_genrePanelSample.GetComponent<exSprite>();
    Utils.ReplaceSpriteByName( m_genrePanelSampleSphere, GetAttrSphereName( attr ), false, true );
    Utils.ReplaceSpriteByName( m_genrePanelSampleCircle, GetAttrCircleName( attr ), false, true );
    // Attributes that pass IsDarkOrLight show the extra sphere and circle sprites; the rest hide
    // them.
    if( IsDarkOrLight( attr ) ) {
      m_genrePanelSampleAddSphere.gameObject.SetActive( true );
      Utils.ReplaceSpriteByName( m_genrePanelSampleAddSphere, GetAttrSphereAdditionalName( attr ), false, true );
      m_genrePanelSampleAddCircle.gameObject.SetActive( true );
      Utils.ReplaceSpriteByName( m_genrePanelSampleAddCircle, GetAttrCircleAdditionalName( attr ), false, true );
    } else {
      m_genrePanelSampleAddSphere.gameObject.SetActive( false );
      m_genrePanelSampleAddCircle.gameObject.SetActive( false );
    }
    // Only the newer quiz panel types use the second background and show a quiz-type icon, picked
    // from QUIZ_TYPE_FILENAME by the type's integer value.
    if( !isNewQuizPanelType ) {
      Utils.ReplaceSpriteByName( genrePanelSprite, "genre_bg0", false, true );
      m_genrePanelSampleQuizType.gameObject.SetActive( false );
    } else {
      Utils.ReplaceSpriteByName( genrePanelSprite, "genre_bg1", false, true );
      m_genrePanelSampleQuizType.gameObject.SetActive( true );
      Utils.ReplaceSpriteByName( m_genrePanelSampleQuizType, QUIZ_TYPE_FILENAME[(int)_type], false, true );
    }
  }

  #endregion

  #region For SingleRaid Local

  /// <summary>
  /// Sets IsProcessingBuff and clears it through the singleton in DeckManager's completion
  /// callback, so other code can wait until the reactivation finishes.
  /// </summary>
  private void ReactivateSpSupport() {
    this.IsProcessingBuff = true;

    DeckManager deckMan = EL_Singleton< DeckManager >.GetInstance();
    // 個別正解演出中に演出を行ったので、先行発動をしておく
    deckMan.ReactivateSpSupport( delegate {
      QuizManager.I.IsProcessingBuff = false;
    }, false );
  }

  /// <summary>
  /// Applies berserk damage with a sound; the busy flag is cleared by a coroutine after a fixed 0.5
  /// s, not by a completion callback.
  /// </summary>
  private void BerserkDamage() {
    this.IsProcessingBuff = true;

    EL_Singleton< DeckManager >.GetInstance().BerserkDamage();
    EL_Singleton< SoundManager >.GetInstance().PlaySE( SoundManager.SE.Damage, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL );

    float waitTime = 0.5f;
    StartCoroutine( Utils.WaitForSecondsCallback( waitTime, delegate {
      QuizManager.I.IsProcessingBuff = false;
    } ) );
  }

  /// <summary>
  /// Same flag handling as ReactivateSpSupport: set here, cleared in DeckManager's callback.
  /// </summary>
  private void ReactivateSpSupport_Second() {
    this.IsProcessingBuff = true;

    DeckManager deckMan = EL_Singleton< DeckManager >.GetInstance();
    deckMan.ReactivateSpSupport( delegate {
      QuizManager.I.IsProcessingBuff = false;
    }, false );
  }

  /// <summary>
  /// Same pattern again: the busy flag is cleared only when DeckManager's callback runs.
  /// </summary>
  private void ReactivateSpSupport_Continue() {
    this.IsProcessingBuff = true;

    DeckManager deckMan = EL_Singleton< DeckManager >.GetInstance();
    deckMan.ReactivateSpSupport( delegate {
      QuizManager.I.IsProcessingBuff = false;
    }, false );
  }

  private void DestroyTargetLines() {
    EL_Singleton< DeckManager >.GetInstance().DestroyTargetLines();
  }


  #endregion

  // RaidQuest時は1Pのみソートを行う
  private int CalcFastCompareTime( CalcFastData x, CalcFastData y ) {
    // Sort comparer: earlier time first, then lower player number; equal on both gives 0.
    if( x.time < y.time ) {
      return -1;
    } else if( x.time > y.time ) {
      return 1;
    } else {
      if( x.playerNo < y.playerNo ) {
        return -1;
      } else if( x.playerNo > y.playerNo ) {
        return 1;
      } else {
        return 0;
      }
    }
  }

  /// <summary>
  /// Orders members by answer time, then by GetNum, both ascending, for use with List.Sort.
  /// </summary>
  private int RaidCalcFastCompareTime( RaidMemberCursor _x, RaidMemberCursor _y ) {
    if( _x.GetAnswerTime() < _y.GetAnswerTime() ) {
      return -1;
    } else if( _x.GetAnswerTime() > _y.GetAnswerTime() ) {
      return 1;
    } else {
      if( _x.GetNum() < _y.GetNum() ) {
        return -1;
      } else if( _x.GetNum() > _y.GetNum() ) {
        return 1;
      } else {
        return 0;
      }
    }
  }

  /// <summary>
  /// Asks TimeScaleController to apply its setting with true as the flag.
  /// </summary>
  private void OnEffectTimeScaleZero() {
    TimeScaleController.I.UpdateSetting( true );
  }

  /// <summary>
  /// Same ordering as RaidCalcFastCompareTime: answer time first, then GetNum.
  /// </summary>
  private int CountDownCompareTime( RaidMemberCursor _x, RaidMemberCursor _y ) {
    if( _x.GetAnswerTime() < _y.GetAnswerTime() ) {
      return -1;
    } else if( _x.GetAnswerTime() > _y.GetAnswerTime() ) {
      return 1;
    } else {
      if( _x.GetNum() < _y.GetNum() ) {
        return -1;
      } else if( _x.GetNum() > _y.GetNum() ) {
        return 1;
      } else {
        return 0;
      }
    }
  }

  /// <summary>
  /// Sets the busy flag before reactivating special support after a panel skill; DeckManager's
  /// callback clears it.
  /// </summary>
  private void ReactivateSpSupportAfterPanelSkill() {
    this.IsProcessingBuff = true;

    DeckManager deckMan = EL_Singleton< DeckManager >.GetInstance();
    deckMan.ReactivateSpSupport( delegate {
      QuizManager.I.IsProcessingBuff = false;
    }, false );
  }
}
