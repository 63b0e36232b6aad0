/*
 * Runs the time-attack countdown display: a remaining-time score shown as text and as a bar, a
 * rank badge chosen from score thresholds, and caution and time-up effects. Quest events arrive
 * through the base-class overrides, and several of them spawn a floating score font that is handed
 * AddScoreByBall, which clamps the score, writes it back into the quest data, redraws text and bar
 * and re-checks the rank. A shrinking bar is applied at once, while growth is animated frame by
 * frame in Update by a small state machine that ends with a rank check. Update also toggles the
 * caution effect below the quest's caution time and, once the score reaches zero, locks it and
 * greys the display. Update reads the quest data every frame, so it relies on Initialize having
 * run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// タイムアタック
/// </summary>
public class TimeAttackController : QuestEventControllerBase, IEffectTarget
{
    //BOSSバーの倍率
    static readonly private float TIMEBAR_MAX_SCLAE_Y = 12.2f;
    /// <summary>
    /// The base bar reaches only half the main bar's full x scale; with a full score it is 6.1
    /// against 12.2.
    /// </summary>
    static readonly private float BASE_TIMEBAR_MAX_SCLAE_Y = TIMEBAR_MAX_SCLAE_Y / 2.0f;
    /// <summary>
    /// Fixed y scale applied to both bars whenever their x scale is rewritten.
    /// </summary>
    static readonly private float TIMEBAR_SCALE_Y = 0.730f;

    /// <summary>
    /// One rank's threshold score, the suffix appended to "voice_" for its voice clip, and the
    /// badge textures shown while it is the current rank.
    /// </summary>
    public class TimeAttackRankInfo
    {
        public float score;
        public string voiceKey;

        public Texture2D charaTex;
        public Texture2D rankTex;
    }

    //チェイスアニメーション(警告)
    private TimeAttckCautionFadeController m_cautionCtl;
    /// <summary>
    /// Score picked in OnUseSkill and consumed, then zeroed, in OnFinishSkill, so the two calls
    /// must come in that order.
    /// </summary>
    private float tmpScore;

    private TimeAttackQuestData m_taQuestData;

    [SerializeField]
    private exSpriteFont m_timeFont;
    [SerializeField]
    private Renderer m_charaRendere;
    [SerializeField]
    private Renderer m_rankRendere;

    [SerializeField]
    private GameObject m_rankBaseObject;
    [SerializeField]
    private exSprite m_baseBgSprite;

    [SerializeField]
    private exSpriteBorder m_barBaseBorder;
    [SerializeField]
    private exSprite m_deco;

    [SerializeField]
    private exSprite m_timeBar;
    [SerializeField]
    private exSprite m_timeBarBase;

    public GameObject effectTarget;

    private object m_timeUpEffect;
    private object m_timeDownEffect;

    /// <summary>
    /// Remaining time in seconds; kept between 0 and 5999.99 by the add methods.
    /// </summary>
    private float m_timeScore = 0.0f;

    /// <summary>
    /// Once set by Update at zero time, no shown code clears it, and every score-changing method
    /// returns early.
    /// </summary>
    private bool m_isScoreLock = false;

    /// <summary>
    /// Tracks whether the caution effect is on, so Update requests or stops it only when the score
    /// crosses the caution time.
    /// </summary>
    private bool m_isCautionFade = false;

    readonly private Color COLOR_GRAY = new Color(0.82f, 0.82f, 0.82f, 1.0f);

    /// <summary>
    /// Keyed by rank id; UpdateCurrentRank only looks up ids 1 through Count, so other ids are
    /// never selected.
    /// </summary>
    private Dictionary<int, TimeAttackRankInfo> rankInfoDict;

    /// <summary>
    /// Starts at 0, which means no rank shown yet, so the first rank found always updates the
    /// textures.
    /// </summary>
    private int currentRankIndex;

    /// <summary>
    /// Highest rank threshold, used as the score that fills the bar completely.
    /// </summary>
    private float m_maxScaleTime = 0.0f;

    private GameObject m_chaseObject;

    //アニメーション(time bar)
    private int m_animationFrame = 25;
    /// <summary>
    /// Growth animation state: RunTimeBarAnimation sets MOVING, TimeBarncrease sets END at the
    /// target, and Update turns END into NONE after a rank check.
    /// </summary>
    private TIME_BAR_ANIMATION_STATE m_TimeBardAnimationState = TIME_BAR_ANIMATION_STATE.INIT;
    /// <summary>
    /// Per-frame x step while MOVING, computed as the remaining distance divided by
    /// m_animationFrame.
    /// </summary>
    private float m_PreFrame = 1;
    /// <summary>
    /// Target x scale of the main bar, set by UpdateTimeBar; -1 until the first call.
    /// </summary>
    private float m_CurrentTargetScale = -1;

    private enum TIME_BAR_ANIMATION_STATE
    {
        NONE = 0,
        INIT,
        MOVING,
        END,
    }

    private enum SCORE_TYPE
    {
        QUIZ,       //問題
        ENEMY,      //倒した敵
        DECK,       //デッキカード
        BONUS,      //連続で倒したボーナス
        ON_CONTROLLER,  //このコントローラにくっつくやつ
    }

    /// <summary>
    /// When resuming, the score continues from the quest data's saved current score; otherwise it
    /// starts from the quest's initial score.
    /// </summary>
    public void Initialize(TimeAttackQuestData data, bool isRenume)
    {
        m_taQuestData = data;

        if (isRenume)
        {
            m_timeScore = m_taQuestData.currentScore;
        }
        else
        {
            m_timeScore = m_taQuestData.GetInitScore();
        }

        // A duplicate rank id would make Dictionary.Add throw an ArgumentException.
        rankInfoDict = new Dictionary<int, TimeAttackRankInfo>();

        BattleBundleManager battleManager = EL_Singleton<BattleBundleManager>.GetInstance();


        foreach (var rankInfo in m_taQuestData.rankInfoList)
        {
            TimeAttackRankInfo rank = new TimeAttackRankInfo();
            rank.score = rankInfo.gradeScore;
            rank.voiceKey = rankInfo.voice;
            
            rank.charaTex = battleManager.GetTimeAttackCharaTexture(rankInfo.id);
            rank.rankTex = battleManager.GetTimeAttackRankTexture(rankInfo.id);

            rankInfoDict.Add(rankInfo.id, rank);

            // Only thresholds above the previous maximum raise it, so with no positive threshold
            // the full-bar score stays 0.
            if (m_maxScaleTime < rank.score)
            {
                m_maxScaleTime = rank.score;
            }
        }
        
        //チェイス
        m_chaseObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/EF_TimeAttack_ChaseIcon_Loop"));
        // Parented to the background sprite but repositioned over effectTarget every frame by
        // UpdateChaseObjectPosition.
        m_chaseObject.transform.parent = m_baseBgSprite.transform;
        m_chaseObject.transform.localScale = new Vector3(0.3f, 0.3f, 1);

        //初回のカーソル位置更新
        UpdateChaseObjectPosition();

        // A component that has already locked at zero leaves its display untouched here.
        if (m_isScoreLock)
        {
            return;
        }

        // A negative saved or initial score is shown as zero; Update then locks the score on the
        // next frame.
        if (m_timeScore <= 0)
        {
            m_timeScore = 0;
        }

        SetConvertTimeScore(m_timeScore);
        UpdateTimeBar(m_timeScore);
        m_taQuestData.currentScore = m_timeScore;
        UpdateCurrentRank(m_timeScore, true);
    }

    /// <summary>
    /// Picks the highest rank id from 1 upward whose threshold is at or below the score; with
    /// thresholds 0, 30 and 60 for ids 1, 2 and 3, a score of 45 selects id 2. If no threshold is
    /// met, or the rank is unchanged, nothing happens.
    /// </summary>
    private void UpdateCurrentRank(float score, bool fromInit = false)
    {
        int getIndex = 0;
        for (int i = 1; i <= rankInfoDict.Count; ++i)
        {
            TimeAttackRankInfo info = null;
            if (rankInfoDict.TryGetValue(i, out info) && info.score <= score)
            {
                getIndex = i;
            }
        }
        // Null textures leave the previous badge image in place.
        if (0 < getIndex && currentRankIndex != getIndex)
        {
            TimeAttackRankInfo newInfo = rankInfoDict[getIndex];
            if(null != newInfo.charaTex)
                m_charaRendere.material.mainTexture = newInfo.charaTex;
            if(null != newInfo.rankTex)
                m_rankRendere.material.mainTexture = newInfo.rankTex;
            // During initialisation the badge is swapped silently, without pulse, voice, sound or
            // effect.
            if (!fromInit && currentRankIndex != getIndex)
            {
                iTween.ScaleTo(m_rankRendere.gameObject,
                iTween.Hash(
                    "x", 0.7f, "y", 0.7f, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad,
                    "oncomplete"      , "OnCompleteScaleToRank",
                    "oncompletetarget", gameObject));
                string effectPath = string.Empty;

                var sound = EL_Singleton<SoundManager>.GetInstance();
                // Comparing old and new ids decides direction, so rank ids are treated as ordered
                // from lowest to highest threshold.
                if (currentRankIndex < getIndex)
                {
                    //上がったボイス
                    sound.StopVoice(SoundManager.VOICE_PRIORITY.UNKNOWN);
                    sound.PlayVoice("voice_" + newInfo.voiceKey, SoundManager.VOICE_GROUP.UI, SoundManager.VOICE_PRIORITY.ENEMY, null);
                    //上がった効果音
                    sound.PlaySE(SoundManager.SE.ItemGet2);
                    //上がったエフェクト
                    effectPath = "Prefabs/Battle/Effect/EF_TimeAttack_CountRankUP";
                }
                else if (getIndex < currentRankIndex)
                {
                    //下がったダウンする
                    sound.PlaySE(SoundManager.SE.RaidQuizSlow);
                    //下がったエフェクト
                    effectPath = "Prefabs/Battle/Effect/EF_TimeAttack_CountRankDown";
                }

                GameObject rankUpDowmObj = (GameObject)GameObject.Instantiate(Resources.Load(effectPath));
                rankUpDowmObj.transform.parent = m_rankBaseObject.transform;
                rankUpDowmObj.transform.localPosition = Vector3.back * 100;
            }
            currentRankIndex = getIndex;
        }
    }
    
    /// <summary>
    /// Second half of the badge pulse: after growing to 0.7 it shrinks back to 0.3, then
    /// OnCompleteScaleRank stops any remaining tweens on the badge.
    /// </summary>
    private void OnCompleteScaleToRank()
    {
        iTween.ScaleTo(m_rankRendere.gameObject,
            iTween.Hash(
                "x", 0.3f, "y", 0.3f, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad,
                "oncomplete", "OnCompleteScaleRank",
                "oncompletetarget", gameObject));
    }
    private void OnCompleteScaleRank()
    {
        iTween.Stop(m_rankRendere.gameObject);
    }

    /// <summary>
    /// The bar state machine runs first, so a growth animation that finishes this frame triggers
    /// its rank check before the caution and lock checks.
    /// </summary>
    void Update()
    {
        //TIME BAR ANIMATION
        switch (m_TimeBardAnimationState)
        {
            case TIME_BAR_ANIMATION_STATE.MOVING:
                TimeBarncrease();
                break;
            case TIME_BAR_ANIMATION_STATE.END:
                UpdateCurrentRank(m_timeScore);
                m_TimeBardAnimationState = TIME_BAR_ANIMATION_STATE.NONE;
                break;
        }

        // Only the crossing triggers work: the effect is requested once on dropping below
        // cautionTime and stopped once on rising back to it or above.
        if (m_timeScore < m_taQuestData.cautionTime)
        {
            if (!m_isCautionFade)
            {
                RequestCautionAnimation();
                m_isCautionFade = true;
            }
        }
        else
        {
            if (m_isCautionFade)
            {
                StopCautionAnimation();
                m_isCautionFade = false;
            }
        }

        // On reaching zero the caution effect is stopped, but m_isCautionFade stays true, so the
        // caution is not requested again while the score stays at zero.
        if (m_timeScore <= 0 && m_isScoreLock == false)
        {
            m_isScoreLock = true;
            StopCautionAnimation();
            SetGrayScale();
            SetConvertTimeScore(0);
        }

        //カーソル位置更新
        UpdateChaseObjectPosition();
    }

    /// <summary>
    /// Replaces the chase icon with an end-count effect at the same target spot and greys every
    /// display part that is assigned.
    /// </summary>
    private void SetGrayScale()
    {
        //チェイスオブジェクト
        GameObject.Destroy(m_chaseObject);
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidAttackFlashAll);
        GameObject endMgrObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/EF_TimeAttack_ChaseIcon_EndCount"));
        //ターゲットの座標に表示
        endMgrObj.transform.position = this.effectTarget.transform.position + Vector3.back * 100;
        endMgrObj.transform.localScale = new Vector3(0.3f, 0.3f, 1);

        if (m_baseBgSprite != null)
        {
            m_baseBgSprite.color = Color.gray;
        }

        if (m_timeFont != null)
        {
            m_timeFont.topColor = Color.gray;
            m_timeFont.botColor = Color.gray;
        }

        if (m_barBaseBorder != null)
        {
            m_barBaseBorder.color = COLOR_GRAY;
        }

        if (m_deco != null)
        {
            m_deco.color = COLOR_GRAY;
        }

        if (m_charaRendere != null)
        {
            m_charaRendere.material.color = Color.gray;
        }
    }

    /// <summary>
    /// Clears the bonus flag so the next battle can grant a kill-order bonus once, and starts any
    /// pending bar growth.
    /// </summary>
    protected override void OnGenreEntry(EventData data)
    {
        SetAlreadyBonusFlag(false);
        RunTimeBarAnimation();
    }

    protected override void OnStartAnswer(EventData data)
    {
        if (m_isScoreLock)
        {
            return;
        }

        //STARTメッセージ
        GameObject createObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/EF_TimeAttack_CountStart"));
        createObj.transform.parent = m_timeFont.transform;
        createObj.transform.localPosition = Vector3.back * 10;
    }

    /// <summary>
    /// クイズの制限時間更新
    /// </summary>
    protected override void OnUpdateQuizTime(EventData data)
    {
        // Quiz-time updates change the score immediately, without a floating font or bar growth
        // animation.
        if (data.obj is float)
        {
            AddScoreSecond((float)data.obj);
        }
    }

    /// <summary>
    /// クイズ終了
    /// </summary>
    protected override void OnFinishAnswer(EventData data)
    {
        if (data.obj is QuizData)
        {
            float addTime = 0;
            QuizData quizData = (QuizData)data.obj;

            // A correct answer earns time by answer ratio, plus the excellent bonus; a wrong
            // answer uses the quest's incorrect score, which may be negative.
            if (quizData.isCollect)
            {
                addTime = m_taQuestData.GetAddTimeByQuiz(quizData.answerRatio);
                if (quizData.isExcellent)
                {
                    addTime += m_taQuestData.GetAddTimeByExellent();
                }
            }
            else
            {
                addTime = m_taQuestData.GetInCorrectScore();//不正解時の点数
            }

            CreateScoreFont(addTime, SCORE_TYPE.QUIZ, Vector3.zero);
        }
    }

    /// <summary>
    /// スキル発動時
    /// </summary>
    /// <param name="data"></param>
    protected override void OnUseSkill(EventData data)
    {
        Card card = (Card)data.obj;
        Card.SpSkillParam param = card.GetSpSkillParamByCondition();
        int chargeTurn = param.chargeTurn;
        bool completeChrege = card.param.isChargeComplete;

        // A skill that needs charge turns but isn't fully charged leaves tmpScore unchanged,
        // normally the 0 left by the last OnFinishSkill.
        if(0 < chargeTurn && !completeChrege)
            return;

        //スキルに応じて増える量が違ったり違わなかったり
        tmpScore = m_taQuestData.GetScoreBySkillTurn((int)card.param.spSkillData.timing);
    }

    /// <summary>
    /// スキル完了時
    /// </summary>
    /// <param name="data"></param>
    protected override void OnFinishSkill(EventData data)
    {
        // The font spawns 50 units above the card; a zero tmpScore spawns nothing because
        // CreateScoreFont skips zero.
        Card card = (Card)data.obj;
        AddTimeByCard(tmpScore, card.transform.position + new Vector3(0, 50, 0));
        tmpScore = 0;
    }

    /// <summary>
    /// 敵スキル発動時
    /// </summary>
    protected override void OnUseEnemySkill(EventData data)
    {
        if (data.obj is EnemySkillData)
        {
            EnemySkillData skillData = (EnemySkillData)data.obj;
            if (skillData.type == 35) //TIME減少
            {
                // The parameter is negated so the tween counts the time down.
                ScoreDecreaseAnim(-skillData.param1);
            }
        }
    }

    /// <summary>
    /// 敵が倒された時
    /// </summary>
    protected override void OnKillEnemy(EventData data)
    {
        if (data.obj is Enemy)
        {
            Enemy enemy = (Enemy)data.obj;
            if (enemy.param == null)
            {
                return;
            }

            // Enemies without param return earlier, since the added time is looked up by enemy id.
            float addTime = m_taQuestData.GetAddTimeByEnemyKill(enemy.param.id);
            CreateScoreFont(addTime, SCORE_TYPE.ENEMY, enemy.transform.position);
        }
    }

    /// <summary>
    /// カードが倒された時
    /// </summary>
    protected override void OnDeadCard(EventData data)
    {
        if (data.obj is Card)
        {
            float addTime = m_taQuestData.GetAddTimebyDeadCard();
            AddTimeByCard(addTime, ((Card)data.obj).transform.position + new Vector3(0, 50, 0));
        }
    }

    /// <summary>
    /// 敵をすべて倒した
    /// </summary>
    protected override void CheckEnemyKillOrder(EventData data)
    {
        if (data.obj is SmKillOrderContainer)
        {
            // The bonus depends on how many enemies were killed in the current turn.
            int killNum = GetKillCountCurrentTurn();
            float addTime = m_taQuestData.GetAddTimeByKillOrder(killNum);
            CreateScoreFont(addTime, SCORE_TYPE.BONUS, Vector3.zero);

            // A non-zero bonus marks it as taken, so OnFinishBattle returns early instead of
            // granting it a second time.
            if(addTime != 0)
            {
                SetAlreadyBonusFlag(true);
            }
        }
        RunTimeBarAnimation();
        UpdateCurrentRank(m_timeScore);
    }

    protected override void OnFinishBattle(EventData data)
    {
        // The flag is stored in the quest data, so a bonus granted in CheckEnemyKillOrder blocks
        // this one until OnGenreEntry clears it.
        if(GetAlreadyBonusFlag())
        {
            return ;
        }

        //敵全滅確認
        if(data.obj is SmKillOrderContainer)
        {
            int killNum = GetKillCountCurrentTurn();
            float addTime = m_taQuestData.GetAddTimeByKillOrder(killNum);
            CreateScoreFont(addTime , SCORE_TYPE.BONUS , Vector3.zero);
            if(addTime != 0)
            {
                SetAlreadyBonusFlag(true);
            }
        }
        RunTimeBarAnimation();
        UpdateCurrentRank(m_timeScore, false);
    }

    /// <summary>
    /// 今のターンでKillした敵の数を取る
    /// </summary>
    /// <returns>討伐数</returns>
    private int GetKillCountCurrentTurn()
    {
        int result = 0;

        var quest_manager = EL_Singleton<QuestManager>.GetInstance();

        if (quest_manager.KillOrderContainer != null)
        {
            // Passes the battle round minus one and the view turn index plus one, or -1 when no
            // QuizManager instance is valid.
            int battleIndex = quest_manager.GetBattleRound() - 1;
            int viewTurnIndex = (EL_Singleton<QuizManager>.IsValid()) ? EL_Singleton<QuizManager>.GetInstance().GetViewTurnIndex() + 1 : -1;
            result = quest_manager.KillOrderContainer.GetKillNumBattleIndex(battleIndex, viewTurnIndex);
        }

        return result;
    }

    /// <summary>
    /// 秒数表示
    /// </summary>
    /// <param name="time"></param>
    private void SetConvertTimeScore(float time)
    {
        //フォントに表示
        m_timeFont.text = TimeUtils.FloatTimeToMMSSxx(time);
    }

    /// <summary>
    /// バーの表示
    /// </summary>
    /// <param name="score"></param>
    private void UpdateTimeBar(float score)
    {
        // Scores above the highest threshold draw a full bar; with a full-bar score of 60 and a
        // score of 30, the base gets x 3.05 and the main bar target 6.1.
        float fixedScore = System.Math.Min(score, m_maxScaleTime);

        //BossBarBase
        float barBaseScaleX = fixedScore / m_maxScaleTime * BASE_TIMEBAR_MAX_SCLAE_Y;

        //バーのベース
        Vector3 baseScaleVec = new Vector3(barBaseScaleX, TIMEBAR_SCALE_Y, 1);
        m_timeBarBase.gameObject.transform.localScale = baseScaleVec;

        //BOSS_BAR
        float limitLength = fixedScore / m_maxScaleTime * TIMEBAR_MAX_SCLAE_Y;
        Vector3 scaleVec;
        // Only shrinking is applied here; a larger target is stored and reached later by the
        // growth animation.
        if (m_timeBar.gameObject.transform.localScale.x > (limitLength))
        {
            if (limitLength < 0)
            {
                limitLength = 0;
            }
            scaleVec = new Vector3(limitLength, TIMEBAR_SCALE_Y, 1);
            m_timeBar.gameObject.transform.localScale = scaleVec;
        }

        //アニメーション用にスケールをセット
        m_CurrentTargetScale = limitLength;
    }

    /// <summary>
    /// クイズで秒数加算
    /// </summary>
    /// <param name="second">加算量（正 or 負）</param>
    private void AddScoreSecond(float second)
    {
        if (m_isScoreLock)
        {
            return;
        }

        // The cap of 5999.99 seconds equals 99 minutes 59.99 seconds.
        m_timeScore += second;
        if (m_timeScore <= 0.0f) { m_timeScore = 0.0f; }
        else if (5999.99f < m_timeScore) { m_timeScore = 5999.99f; }

        SetConvertTimeScore(m_timeScore);
        UpdateTimeBar(m_timeScore);

        m_taQuestData.currentScore = m_timeScore;
        UpdateCurrentRank(m_timeScore, false);

    }

    /// <summary>
    /// ボール系で秒数加算
    /// </summary>
    /// <param name="second"></param>
    private void AddScoreByBall(float second)
    {
        if (m_isScoreLock)
        {
            return;
        }

        m_timeScore += second;
        if (m_timeScore <= 0.0f) { m_timeScore = 0.0f; }
        else if (5999.99f < m_timeScore) { m_timeScore = 5999.99f; }

        SetConvertTimeScore(m_timeScore);
        UpdateTimeBar(m_timeScore);

        m_taQuestData.currentScore = m_timeScore;
        UpdateCurrentRank(m_timeScore, false);

        // Growth starts after a 0.3-second delay; a loss has already shrunk the bar in
        // UpdateTimeBar and instead plays damage feedback.
        if (0 < second)
        {
            StartCoroutine("WaitRunTimeBarAnimation");
        }
        else
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Damage);
            iTween.ShakePosition(this.gameObject, iTween.Hash(
                    "y", 10,
                    "x", 5,
                    "time", 0.5f
                )
            );
        }
    }

    //カードによる秒数加算
    private void AddTimeByCard(float addTime, Vector3 pos)
    {
        CreateScoreFont(addTime, SCORE_TYPE.DECK, pos);
    }

    //敵スキルによる制限時間加算(スクリーン効果)
    private void AddTimeByEnemySkill(float addTime)
    {
        CreateScoreFont(addTime, SCORE_TYPE.ON_CONTROLLER, Vector3.zero);
    }

    //スコアのダウン演出
    private void ScoreDecreaseAnim(float addTime)
    {
        // The real score changes only when the tween completes; until then UpdateTimeDonw shows
        // the passing values on text and bar.
        if (m_isScoreLock)
        {
            return;
        }

        // With 40 seconds left and a loss of 5, the display counts down from 40 to 35 over 0.5
        // seconds, then CompleteTimeDown applies -5.
        iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", m_timeScore,
            "to", m_timeScore + addTime,
            "time", 0.5f,
            "onupdate", "UpdateTimeDonw",
            "oncomplete", "CompleteTimeDown",
            "oncompleteparams", addTime,
            "easetype", iTween.EaseType.linear
            )
        );

        iTween.ShakePosition(this.gameObject, iTween.Hash(
                "y", 10,
                "x", 5,
                "time", 0.5f
            )
        );
    }
    private void UpdateTimeDonw(float param)
    {
        SetConvertTimeScore(param);
        UpdateTimeBar(param);
    }
    /// <summary>
    /// Applies the change as a delta through AddScoreSecond, so other additions made during the
    /// tween are kept.
    /// </summary>
    private void CompleteTimeDown(float param)
    {
        AddScoreSecond(param);
    }

    /// <summary>
    /// 加算する時に演出がされるフォントを出す
    /// </summary>
    /// <param name="score">加算数</param>
    /// <param name="pos">フォントの位置</param>
    private void CreateScoreFont(float score, SCORE_TYPE type, Vector3 pos)
    {
        if (m_isScoreLock)
        {
            return;
        }

        // Zero amounts spawn nothing, so they never reach AddScoreByBall either.
        if (score == 0)
        {
            return;
        }

        GameObject createObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/TimeAttackScoreFont"));
        createObj.transform.parent = this.gameObject.transform;
        TimeAttackScoreFont timeFont = createObj.GetComponent<TimeAttackScoreFont>();
        string _score = string.Empty;
        // The type only decides where the font appears; every type applies its amount the same
        // way.
        switch (type)
        {
            case SCORE_TYPE.ENEMY://敵
                // Enemy positions are projected to the screen through the battle camera, or the
                // external camera when one exists, then back into UI camera world space.
                createObj.transform.position = pos;
                //Screenに
                Vector3 scrPos = EL_Singleton<GameManager>.GetInstance().BattleCamera.WorldToScreenPoint(createObj.transform.position);
                //外部カメラ(自己のカードしか表示しない場合に作成する)
                Camera ExternalCamera = EL_Singleton<DeckManager>.I.ExternalCamera;
                if (ExternalCamera != null)
                {
                    scrPos = ExternalCamera.WorldToScreenPoint(createObj.transform.position);
                }
                createObj.transform.position = EL_Singleton<GameManager>.GetInstance().UICamera.ScreenToWorldPoint(scrPos);

                // With a legend camera present, the font's x is clamped to the range -40 to 40.
                if (EL_Singleton<DeckManager>.I.GetLegendCamera() != null)
                {
                    Vector3 tmpPos = createObj.transform.position;
                    if (tmpPos.x >= 40.0f)
                    {
                        createObj.transform.position = new Vector3(40.0f, createObj.transform.position.y, createObj.transform.position.z);
                    }
                    else if (tmpPos.x <= -40.0f)
                    {
                        createObj.transform.position = new Vector3(-40.0f, createObj.transform.position.y, createObj.transform.position.z);
                    }
                }

                break;
            case SCORE_TYPE.DECK://デッキ
                createObj.transform.position = pos + Vector3.back * 100;
                break;
            case SCORE_TYPE.QUIZ://クイズ
                createObj.transform.position = new Vector3(-133,
                                                           1743,
                                                           -30);
                break;
            case SCORE_TYPE.BONUS:
                createObj.transform.position = new Vector3(39.4f, 2280, 0);
                CreateBonusObject(createObj);
                break;
            case SCORE_TYPE.ON_CONTROLLER://このコントローラの子にくっつける
                createObj.transform.position = this.gameObject.transform.position + Vector3.back * 50;
                break;
        }

        if (0f < score)
        {
            _score += "+";
        }

        // The amount is cast to int, which truncates toward zero: 2.7 becomes "+2" and -2.7
        // becomes "-2".
        _score += ((int)score) + GameString.GetString("QUEST_STATUS_UNIT_SEC");

        timeFont.SetText(_score, (0f < score) , true);
        // AddScoreByBall and the amount are handed to the font, and that method is the only shown
        // place where these amounts reach the score.
        timeFont.StartAnim(AddScoreByBall, score);
    }


    //ボーナスの場合
    private void CreateBonusObject(GameObject parent)
    {
        //ボーナスフォント
        GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/EF_TimeAttack_CountUP_Bonus"));
        // The bonus label hangs under the score font and shrinks to nothing over 0.3 seconds after
        // a 0.5-second delay.
        obj.transform.parent = parent.transform;
        obj.transform.localPosition = new Vector3(-78.5f, -1, 0);
        obj.transform.localScale = new Vector3(1, 1, 1);
        iTween.ScaleTo(obj, iTween.Hash(
            "x", 0,
            "y", 0,
            "time", 0.3f,
            "delay", 0.5f,
            "easetype", iTween.EaseType.linear
            )
        );
    }


    /// <summary>
    /// 残り3秒くらいの時のチェイスアニメーションをリクエストする。
    /// </summary>
    private void RequestCautionAnimation()
    {
        // Created once and reused; it is parented under the GUI manager, which is why OnDestroy
        // removes it separately.
        if (m_cautionCtl == null)
        {
            GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/TimeAttackCautionFade"));

            obj.transform.parent = EL_Singleton<GameManager>.GetInstance().GuiManager.transform;
            obj.transform.localPosition = Vector3.back*200;

            m_cautionCtl = obj.GetComponent<TimeAttckCautionFadeController>();
        }

        m_cautionCtl.StartFadeAnimation();

        //背景チェイス
        QuestMapManager mapManager = EL_Singleton<QuestManager>.GetInstance().MapManager;
        if (mapManager != null)
        {
            //フィールド
            mapManager.ChangeTimeAttackEffectOnField(true);

            //バトル中
            mapManager.ChangeTimeAttackEffectOnBattle(true);
        }
    }

    /// <summary>
    /// 残り3秒くらいの時のチェイスアニメーションを停止する。
    /// </summary>
    private void StopCautionAnimation()
    {
        // Safe to call before any caution was requested; the map effects are switched off either
        // way.
        if (m_cautionCtl != null)
        {
            m_cautionCtl.StopFadeAnimation();
        }

        //背景チェイス
        QuestMapManager mapManager = EL_Singleton<QuestManager>.GetInstance().MapManager;
        if (mapManager != null)
        {
            //フィールド
            mapManager.ChangeTimeAttackEffectOnField(false);

            //バトル中
            mapManager.ChangeTimeAttackEffectOnBattle(false);
        }
    }

    //アニメーション(time bar)
    private void TimeBarncrease()
    {
        Vector3 scale = m_timeBar.gameObject.transform.localScale;
        // Once the bar reaches or passes the target, it snaps exactly onto it, so overshooting the
        // last step leaves no error.
        if (m_CurrentTargetScale <= scale.x)
        {
            //最終調整
            Vector3 limit = new Vector3(m_CurrentTargetScale, TIMEBAR_SCALE_Y, 1);
            m_timeBar.gameObject.transform.localScale = limit;
            m_TimeBardAnimationState = TIME_BAR_ANIMATION_STATE.END;
        }
        else
        {
            // With the bar at 2 and a target of 7, each step adds 0.2, so the growth takes 25
            // frames.
            scale.x += m_PreFrame;
            m_timeBar.gameObject.transform.localScale = scale;
        }
    }
    private IEnumerator WaitRunTimeBarAnimation()
    {
        // Same check as RunTimeBarAnimation, made 0.3 seconds later so the floating font can
        // finish first.
        yield return new WaitForSeconds(0.30f);
        var LocalScale = m_timeBar.gameObject.transform.localScale;
        if (LocalScale.x < m_CurrentTargetScale && m_TimeBardAnimationState != TIME_BAR_ANIMATION_STATE.MOVING)
        {
            m_PreFrame = (m_CurrentTargetScale - m_timeBar.gameObject.transform.localScale.x) / m_animationFrame;
            m_TimeBardAnimationState = TIME_BAR_ANIMATION_STATE.MOVING;
        }
    }
    private void RunTimeBarAnimation()
    {
        var LocalScale = m_timeBar.gameObject.transform.localScale;
        // Starts growth only when the bar is short of the target and not already moving, so a
        // running animation keeps its step size.
        if (LocalScale.x < m_CurrentTargetScale && m_TimeBardAnimationState != TIME_BAR_ANIMATION_STATE.MOVING)
        {
            m_PreFrame = (m_CurrentTargetScale - m_timeBar.gameObject.transform.localScale.x) / m_animationFrame;
            m_TimeBardAnimationState = TIME_BAR_ANIMATION_STATE.MOVING;
        }
    }

    private void UpdateChaseObjectPosition()
    {
        // Either object may be missing, for example after SetGrayScale destroys the chase icon.
        if (m_chaseObject != null && this.effectTarget != null)
        {
            //移動
            m_chaseObject.transform.position = this.effectTarget.transform.position + Vector3.back * 100;
        }
    }
    
    void OnDestroy()
    {
        // The caution object lives under the GUI manager, not under this object, so it would
        // otherwise outlive the controller.
        if (m_cautionCtl != null)
        {
            Object.Destroy(m_cautionCtl.gameObject);
        }
        
    }

    /// <summary>
    /// Writes the flag into the quest data, where GetAlreadyBonusFlag reads it.
    /// </summary>
    private void SetAlreadyBonusFlag(bool flag) { m_taQuestData.isAlreadyGetBonus = flag; }
    private bool GetAlreadyBonusFlag()
    {
        // Without quest data, the bonus counts as not yet taken.
        if (m_taQuestData == null)
        {
            return false;
        }
        return m_taQuestData.isAlreadyGetBonus;
    }

    public GameObject EffectTarget
    {
        get { return this.effectTarget; }
    }
}
