/*
 * Plays the score result sequence for an event quest. Once images and assets have loaded, it
 * animates four rows in turn: kill points, clear turns, average answer time and earned coins. It
 * then counts the total up along a reward gauge, one tier at a time, and ends with an item-get
 * sequence. Control moves through callbacks: each finished move, scale or count animation calls
 * back into a switch on m_currentState, which sets the next state and starts the next animation.
 * Skipping stops the current tween, writes the final values and calls the same finish handler. The
 * gauge tier state is shared by SetGaugeData, RefreshRewardPointGauge and SetRewardImage, so their
 * call order decides which reward is shown.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Completion handlers are named by string in the animation calls and iTween hashes below, so
/// renaming one of them silently breaks the chain of steps.
/// </summary>
public class RewardGaugeScoreLine3EventResult : PointResultBase
{
    /** ステート */
    private enum STATE
    {
        /// <summary>
        /// The states below run in declared order, each finish handler setting the next one;
        /// STATE_INIT is only the default value until OnStartComplete sets the first step.
        /// </summary>
        STATE_INIT,						///指定無し）

        STATE_MOVE_KILL_TEXT,           ///初撃破数テキスト移動
        STATE_MOVE_KILL_POINT,          ///初撃破数移動
        STATE_COUNT_KILL_POINT,         ///初撃破数カウント

        STATE_MOVE_CLEAR_TURN_TEXT,		///クリアターン数テキスト移動
        STATE_DISPLAY_CLEAR_TURN_RANK,	///クリアターン数ランク表示
        STATE_MOVE_CLEAR_TURN_POINT,	///クリアターン数値点移動
        STATE_COUNT_CLEAR_TURN_POINT,	///クリアターン数値点カウント
        
        STATE_MOVE_AVG_TIME_TEXT,		///平均回答時間テキスト移動
        STATE_DISPLAY_AVG_TIME_RANK,	///平均回答時間ランク表示
        STATE_MOVE_AVG_TIME_POINT,		///平均回答時間ポイント移動
        STATE_COUNT_AVG_TIME_POINT,		///平均回答時間ポイントカウント

        STATE_DISPLAY_GET_POINT_RANK,	///獲得コイン数ランク表示
        STATE_COUNT_GET_POINT,			///獲得コイン数カウントアップ

        /// <summary>
        /// This state repeats once per reward tier, with an icon flip between counts, until the
        /// last reward is loaded.
        /// </summary>
        STATE_COUNT_TOTAL_POINT,		///ポイント計カウントアップ
        STATE_MOVE_GETITEM,				///アイテム取得アニメ
    }

    [SerializeField]
    private exSpriteBorder m_rewardGauge;
    [SerializeField]
    private GameObject m_killPoint;
    [SerializeField]
    private exSpriteFont m_killPointText;
    [SerializeField]
    private GameObject m_killPointNum;
    [SerializeField]
    private exSpriteFont m_killPointNumText;
    [SerializeField]
    private GameObject m_clearTurn;
    [SerializeField]
    private exSpriteFont m_clearTurnText;

    [SerializeField]
    private Renderer m_clearTurnRankTexture;
    [SerializeField]
    private GameObject m_clearPoint;
    [SerializeField]
    private exSpriteFont m_clearPointText;
    [SerializeField]
    private GameObject m_avgTime;
    [SerializeField]
    private exSpriteFont m_avgTimeText;

    [SerializeField]
    private Renderer m_avgTimeRankTexture;
    [SerializeField]
    private GameObject m_avgPoint;
    [SerializeField]
    private exSpriteFont m_avgPointText;

    [SerializeField]
    private exSpriteFont m_totalPoint;
    [SerializeField]
    private exSpriteFont m_nextRewardDiffPoint;
    [SerializeField]
    private exSpriteFont m_nextRewardDiffPointLabel;

    [SerializeField]
    private RewardCard m_rewardCard;
    [SerializeField]
    private exSprite m_rewardItem;

    private STATE                       m_currentState;
    /// <summary>
    /// The full gauge width, read once in Prepare; every later fill is a fraction of it.
    /// </summary>
    private float                       m_maxRewardGaugewidth;
    /// <summary>
    /// Index of the next rankDataList entry to load. Values at or past the list count select
    /// nextRankData instead.
    /// </summary>
    private int                         m_nowRewardDataIndex;
    /// <summary>
    /// Set by GetNowReward once the index runs past the list; from then on the end of a total count
    /// opens the result dialog instead of flipping icons.
    /// </summary>
    private bool                        m_isLastReward;
    /// <summary>
    /// The current tier's point range; the gauge fill is (value - min) / (max - min).
    /// </summary>
    private int                         m_gaugeMinPoint;
    private int                         m_gaugeMaxPoint;
    /// <summary>
    /// The card's y scale at start, restored after the flip shrinks it to 0.
    /// </summary>
    private float                       m_baseRewardCardScaleY;
    /// <summary>
    /// True when neither a list entry nor nextRankData exists; the gauge then shows the max label.
    /// </summary>
    private bool                        m_isEmptyReward;


    /// <summary>
    /// 演出 前準備
    /// </summary>
    protected override void Prepare()
    {
        //初期化
        m_nowRewardDataIndex = 0;
        m_isLastReward = false;
        m_isEmptyReward = false;
        m_baseRewardCardScaleY = m_rewardCard.transform.localScale.y;

		//獲得前のトータル値を計算
		m_preTotalPoint = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;
        // Example: with a total of 1200 and 300 earned this run, the gauge and the later count-up
        // both start from 900.
        m_totalPoint.text = m_preTotalPoint.ToString();
        m_totalPoint.Commit();

		//カウント値を獲得前のトータル値にセット
		m_currentCountValue = m_preTotalPoint;

        // Must be read before RefreshRewardPointGauge below, which overwrites the width.
        m_maxRewardGaugewidth = m_rewardGauge.width;
        // The coin row stays hidden until its rank stamp finishes scaling in.
        m_getPoint.SetActive(false);

        int killPoint = m_actScoreQuestData.aceKillPoint;
        // This row shows only a none or achieved label; the number itself is counted later into
        // m_killPointNumText.
        m_killPointText.text    = (0 >= killPoint) ? GameString.GetString("PVN_REWARD_NONE") : GameString.GetString("EVENT_AIRPIRATES_RESULT_ACHIEVED");
        m_killPointText.Commit();

        m_clearTurnText.text    = GetDisplayLimiteValue( m_actScoreQuestData.clearTurnCount, VALUE_TYPE.VALUE_TYPE_TURN_COUNT ).ToString();
        m_clearTurnText.Commit();

        m_avgTimeText.text      = GetDisplayLimiteValue(m_actScoreQuestData.avgAnswerTimeCount, VALUE_TYPE.VALUE_TYPE_AVG_TIME).ToString();
        m_avgTimeText.Commit();

        // Loads tier 0 without advancing the index, so the first SetGaugeData(true) after the coin
        // count reads the same tier again before moving on. With an empty list this already loads
        // nextRankData and sets m_isLastReward.
        SetGaugeData( false );
        // Example: min 500, max 1000 and a start of 900 give 80% of the full width, with 100
        // points left to the next reward.
        RefreshRewardPointGauge(m_currentCountValue); // 初期値 獲得前トータル値
		m_rewardGauge.Commit();

        m_nextRewardDiffPoint.Commit();

        //事前DLリストにランク報酬アイコンを追加
        List<string> downLoadImageFileNameList = new List<string>()
        {
            m_actScoreQuestData.topIconImg,
            m_actScoreQuestData.clearTurnGrade,
            m_actScoreQuestData.avgAnswerTimeGrade,
            m_actScoreQuestData.clearGrade,
        };
        // Popup and close images are queued as given, but the button image only when it is
        // non-empty.
        if (m_actScoreQuestData.actAdData != null)
        {
            downLoadImageFileNameList.Add(m_actScoreQuestData.actAdData.popupImg);
            downLoadImageFileNameList.Add(m_actScoreQuestData.actAdData.closeImg);
            if (!string.IsNullOrEmpty(m_actScoreQuestData.actAdData.buttonImg))
            {
                downLoadImageFileNameList.Add(m_actScoreQuestData.actAdData.buttonImg);
            }
        }
        AddRewardCardImagePathToList(downLoadImageFileNameList);
        // Starts the load chain: textures, then the item-get parts, then the opening asset bundle.
        // Each callback starts the next step.
        DownloadImg(downLoadImageFileNameList, OnDownloadTextureCompleted);
    }


    /// <summary>
    /// Queues one icon path for each list entry that has card data, plus the card of nextRankData
    /// if present. Item rewards use atlas sprites and need no download.
    /// </summary>
    private void AddRewardCardImagePathToList(List<string> targetList)
    {
        // ランク報酬リストの取得
        if ( HasRewardData() )
        {
            int rewardCount =  m_actScoreQuestData.rankDataList.Count;
            for ( int i = 0; i < rewardCount; i++ )
            {
                ActScroreQuestRankData rewardItem = m_actScoreQuestData.rankDataList[i];
                // Null entries and entries without card data are skipped.
                if ( null == rewardItem || null == rewardItem.cardData ) continue;
                targetList.Add( GetCardImagePath( rewardItem.cardData ) );
            }
        }

        // 次ランク報酬の取得
        CardData data = GetLastRewardCardData();
        if ( null != data )
        {
            targetList.Add( GetCardImagePath( data ) );
        }
    }


    /// <summary>
    /// Applies the textures under the same names queued in Prepare, then shows the reward at the
    /// current index, which is 0 at this point.
    /// </summary>
    private void OnDownloadTextureCompleted()
    {
        // イベントのアイコンテクスチャ適用
        SetRendererMainTexture(m_eventIconRenderer, m_actScoreQuestData.topIconImg, true);

        //ランク画像
        SetRendererMainTexture(m_eventRank, m_actScoreQuestData.clearGrade);
        SetRendererMainTexture(m_clearTurnRankTexture, m_actScoreQuestData.clearTurnGrade);
        SetRendererMainTexture(m_avgTimeRankTexture, m_actScoreQuestData.avgAnswerTimeGrade);

		// 報酬カード画像の更新
		SetRewardImage();

        // アイテム獲得演出の準備
        SetupItemGetParts(OnSetupItemCompleted);
    }

    private void SetMaxInfo()
    {
        // Nothing in this class turns the remaining-points number back on once this runs.
        m_nextRewardDiffPoint.gameObject.SetActive(false);
        m_nextRewardDiffPointLabel.text = GameString.GetString("CARD_PARAM_MAXLV");
        m_nextRewardDiffPointLabel.Commit();
    }

    private void OnSetupItemCompleted()
    {
        // 演出に必要なMLTファイルをロード
        DownOpeningAssetBundle(OnDownloadAssetsCompleted);
    }

    private void OnDownloadAssetsCompleted()
    {
        // A non-null m_openingEffectDict routes to Show(); otherwise the background is enabled and
        // the screen fades straight into the score panel.
        if (m_openingEffectDict != null)
        {
            Show();
        }
        else
        {
            // 開始直後
            m_Bg.SetActive(true);
            EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);
            OpenScorePanel();
        }
    }

    /// <summary>
	/// 開始完了時によばれる
	/// </summary>
	protected override void OnStartComplete()
    {
        // Entry point of the state machine; skipping is allowed from here on.
        m_currentState = STATE.STATE_MOVE_KILL_TEXT;
        m_allowSkip = true;
        MoveAnimation(m_killPoint, 0.0f, "OnMoveAnimationFinish");
    }

    /// <summary>
    /// 移動アニメが終了した時に呼ばれる
    /// </summary>
    private void OnMoveAnimationFinish()
    {
        int value = 0;
        // Each finished move either starts the next move, a rank stamp, or a count from 0 to the
        // row's display-limited value. Other states are ignored.
        switch (m_currentState)
        {
            case STATE.STATE_MOVE_KILL_TEXT:    // 初撃破数テキスト移動
                m_currentState = STATE.STATE_MOVE_KILL_POINT;
                MoveAnimation(m_killPointNum, 0.0f, "OnMoveAnimationFinish");
                break;

            case STATE.STATE_MOVE_KILL_POINT:    // 初撃破数移動
                m_currentState = STATE.STATE_COUNT_KILL_POINT;
                // The kill count is limited with the big total-point type.
                value = GetDisplayLimiteValue( m_actScoreQuestData.aceKillPoint, VALUE_TYPE.VALUE_TYPE_TOTAL_POINT_BIG );
                CountAnimation(0, value, 0.3f, 1.0f);
                break;

            case STATE.STATE_MOVE_CLEAR_TURN_TEXT:    // クリアターン数テキスト移動
                m_currentState = STATE.STATE_DISPLAY_CLEAR_TURN_RANK;
                ScaleAndRotateAnimation(m_clearTurnRankTexture.gameObject, 0.4f, 0.7f, "OnScaleAnimationCompleted");
                break;

            case STATE.STATE_MOVE_CLEAR_TURN_POINT:    // クリアターン数値点移動
                m_currentState = STATE.STATE_COUNT_CLEAR_TURN_POINT;
                value = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnPoint, VALUE_TYPE.VALUE_TYPE_TURN_POINT);
                CountAnimation(0, value, 0.3f, 1.0f);
                break;

            case STATE.STATE_MOVE_AVG_TIME_TEXT:    // 平均回答時間テキスト移動
                m_currentState = STATE.STATE_DISPLAY_AVG_TIME_RANK;
                ScaleAndRotateAnimation(m_avgTimeRankTexture.gameObject, 0.4f, 0.7f, "OnScaleAnimationCompleted");
                break;

            case STATE.STATE_MOVE_AVG_TIME_POINT:    // 平均回答時間ポイント移動
                m_currentState = STATE.STATE_COUNT_AVG_TIME_POINT;
                // The average-time points use the same value type as the clear-turn points.
                value = GetDisplayLimiteValue(m_actScoreQuestData.avgAnswerTimePoint, VALUE_TYPE.VALUE_TYPE_TURN_POINT);
                CountAnimation(0, value, 0.3f, 1.0f);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// 拡大縮小のアニメが終了した時に呼ばれる
    /// </summary>
    private void OnScaleAnimationCompleted()
    {
        // Plays for every finished scale, including ones skipped, because OnSkipPressed calls this
        // handler directly.
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);
        switch (m_currentState)
        {
            case STATE.STATE_DISPLAY_CLEAR_TURN_RANK:    // クリアターン数ランク表示
                m_currentState = STATE.STATE_MOVE_CLEAR_TURN_POINT;
                MoveAnimation(m_clearPoint, 0.0f, "OnMoveAnimationFinish");
                break;

            case STATE.STATE_DISPLAY_AVG_TIME_RANK:    // 平均回答時間ランク表示
                m_currentState = STATE.STATE_MOVE_AVG_TIME_POINT;
                MoveAnimation(m_avgPoint, 0.0f, "OnMoveAnimationFinish");
                break;

            case STATE.STATE_DISPLAY_GET_POINT_RANK:    // 獲得コイン数ランク表示
                m_currentState = STATE.STATE_COUNT_GET_POINT;
                int value = GetDisplayLimiteValue( m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN );
                // The coin row becomes visible just before its count starts from 0.
                m_getPoint.SetActive(true);
                CountAnimation(0, value, 0.1f, 1.0f);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// カウントアニメの更新時に呼ばれる
    /// </summary>
    /// <param name="_val">現在の値</param>
    protected override void OnCountAnimationUpdate(int _val)
    {
        // Set on every tick and not cleared in this class.
        m_isCounting = true;
        switch (m_currentState)
        {
            case STATE.STATE_COUNT_KILL_POINT:    // 初撃破数数値点カウント
                m_killPointNumText.text = _val.ToString();
                m_killPointNumText.Commit();
                break;

            case STATE.STATE_COUNT_CLEAR_TURN_POINT:    // クリアターン数値点カウント
                m_clearPointText.text = _val.ToString();
                m_clearPointText.Commit();
                break;

            case STATE.STATE_COUNT_AVG_TIME_POINT:    // 平均回答時間ポイントカウント
                m_avgPointText.text = _val.ToString();
                m_avgPointText.Commit();
                break;

            case STATE.STATE_COUNT_GET_POINT:    // 獲得コイン数カウントアップ
                m_getPointText.text = _val.ToString();
                m_getPointText.Commit();
                break;

            case STATE.STATE_COUNT_TOTAL_POINT:    // ポイント計カウントアップ
                // The total count drives the gauge rather than a text field.
                RefreshRewardPointGauge(_val);
                break;
        }
    }

    /// <summary>
    /// カウントアニメが終了した時に呼ばれる
    /// </summary>
    protected override void OnCountAnimationFinish()
    {
        switch (m_currentState)
        {
            case STATE.STATE_COUNT_KILL_POINT:    // 初撃破数数値点カウント
                m_currentState = STATE.STATE_MOVE_CLEAR_TURN_TEXT;
                MoveAnimation(m_clearTurn, 0.0f, "OnMoveAnimationFinish");
                break;

            case STATE.STATE_COUNT_CLEAR_TURN_POINT:    // クリアターン数値点カウント
                m_currentState = STATE.STATE_MOVE_AVG_TIME_TEXT;
                MoveAnimation(m_avgTime, 0.0f, "OnMoveAnimationFinish");
                break;

            case STATE.STATE_COUNT_AVG_TIME_POINT:    // 平均回答時間ポイントカウント
                m_currentState = STATE.STATE_DISPLAY_GET_POINT_RANK;
                // The coin area and the event rank are enabled just before the rank stamps in.
                m_getPointArea.SetActive(true);
                m_eventRank.gameObject.SetActive(true);
                ScaleAndRotateAnimation(m_eventRank.gameObject, 0.9f, 0.7f, "OnScaleAnimationCompleted");
                break;

            case STATE.STATE_COUNT_GET_POINT:    // 獲得コイン数カウントアップ
                m_currentState = STATE.STATE_COUNT_TOTAL_POINT;
                // Re-reads the tier at the current index, advances the index, then counts from the
                // current value to that tier's cap, clipped to the quest total.
                SetGaugeData( true );
                CountAnimation(m_currentCountValue, GetTargetGaugePoint(), 0.3f, 1.0f);
                break;

            case STATE.STATE_COUNT_TOTAL_POINT:    // ポイント計カウントアップ
                // Trace with two list entries: count tier 0, flip to entry 1, count, then flip to
                // index 2. That flip falls back to nextRankData and sets m_isLastReward, so the
                // count after it ends here with CheckDialog. With an empty list the first total
                // count ends here directly.
                if ( !m_isLastReward )
                {
                    ChangeRewardIcon();
                    break;
                }
                CheckDialog(OnResultMesaageDialogClosed);
                break;
        }
    }

    /// <summary>
    /// ランクパネルにて攻略状況を更新
    /// </summary>
    private void RefreshRewardPointGauge(int value)
    {
        m_currentCountValue = value;
        m_totalPoint.text = m_currentCountValue.ToString();

        // Remaining points never go below 0. For example, max 1000 at a value of 1200 shows 0.
        int nextGetPoint = m_gaugeMaxPoint - m_currentCountValue;
        nextGetPoint = Mathf.Max(nextGetPoint, 0);
        m_nextRewardDiffPoint.text = nextGetPoint.ToString();

        int maxPoint = m_gaugeMaxPoint - m_gaugeMinPoint;
        int nowDiff = m_currentCountValue - m_gaugeMinPoint;

        // Reset to full first, so a zero-size tier (min == max, as with an empty reward) shows a
        // full gauge instead of dividing by zero.
        m_rewardGauge.width = m_maxRewardGaugewidth;
        if (0 != maxPoint)
        {
            m_rewardGauge.width = m_maxRewardGaugewidth * ((float)nowDiff / (float)maxPoint);
        }

        // The max label replaces the remaining count when the last reward is reached, or when
        // there is no reward at all.
        if (
                ( m_isLastReward && 0 == nextGetPoint ) ||
                m_isEmptyReward
            )
        {
            SetMaxInfo();
        }
    }

    /// <summary>
    /// 報酬帯の報酬アイコン入れ替え
    /// </summary>
    private void ChangeRewardIcon()
    {
        // Skipping stays off for the whole flip and is turned back on in FinishChangeRewardIcon,
        // so a skip cannot break the flip chain.
        m_allowSkip = false;

        // ゲージを満タンに
        m_rewardGauge.width = m_maxRewardGaugewidth;
        m_nextRewardDiffPoint.text = "0";

        // ゲットエフェクトを生成
        m_rewardGetGaugeEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/eff_DF_GetItem_ico"));
        m_rewardGetGaugeEffect.transform.localScale = new Vector3(2, 2, 1);
        m_rewardGetGaugeEffect.transform.parent = m_rewardCard.transform;
        m_rewardGetGaugeEffect.transform.localPosition = new Vector3(0, 0, -3);

        // ゲットSE再生
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ItemGet2);

        // Flattens the card vertically over 0.3 seconds, then iTween calls OnIconScaleComplete by
        // name on this object.
        iTween.ScaleTo(m_rewardCard.gameObject, iTween.Hash("y", 0.0f, "time", 0.3f, "oncomplete", "OnIconScaleComplete", "oncompletetarget", gameObject));
    }

    /// <summary>
    /// 報酬アイコンの変更完了時に呼ばれる
    /// </summary>
    private void OnIconScaleComplete()
    {
        // アイコン変更
		SetRewardImage();

        // The image is swapped while the card is flat, then the scale grows back to the saved y.
        iTween.ScaleTo(m_rewardCard.gameObject, iTween.Hash("y", m_baseRewardCardScaleY, "time", 0.3f, "oncomplete", "FinishChangeRewardIcon", "oncompletetarget", gameObject));
    }

    /// <summary>
    /// 次の報酬の表示切り替え完了時に呼ばれる
    /// </summary>
    private void FinishChangeRewardIcon()
    {
        m_allowSkip = true;
        if (m_rewardGetGaugeEffect != null)
        {
            Destroy(m_rewardGetGaugeEffect);
            m_rewardGetGaugeEffect = null;
        }

        // 次の目標値をセットして表示切り替え
        SetGaugeData( true );
        // The next tier's count continues from wherever the previous count stopped.
        CountAnimation( m_currentCountValue, GetTargetGaugePoint(), 0.3f, 1.0f);
    }

    /// <summary>
    /// リザルトダイアログ Yes押下時に呼ばれる
    /// </summary>
    private void OnResultMesaageDialogClosed()
    {
        // From here, a skip press is routed to SkipGetItem.
        m_currentState = STATE.STATE_MOVE_GETITEM;

        m_black.SetActive(true);
        ActiveAllSkipButton(true);
        UpdateGetItem();
    }

    /// <summary>
    /// イベント座標に再挑戦ボタン押下時に呼ばれる
    /// </summary>
    protected override void OnRetryButtonPressed(EX2D_Button button)
    {
        // The press is ignored while m_isAllowExit is false.
        if (!m_isAllowExit)
        {
            return;
        }
        // The retry dialog is created only after the ad dialog closes, or at once when there is no
        // ad.
        CheckADDialog(() => {
            GameObject dialogObj = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetryDialog"));
            RetryDialog dialog = dialogObj.GetComponent<RetryDialog>();
            dialogObj.transform.parent = gameObject.transform;
            dialogObj.transform.localPosition = new Vector3(0, 0, -200);
            dialog.Request();
        });
    }

    /// <summary>
    /// OKボタン押下時に呼ばれる
    /// </summary>
    protected override void OnOKPressed(EX2D_Button button)
    {
        if (!m_isAllowExit)
        {
            return;
        }
        // The manager is notified only after any ad dialog closes.
        CheckADDialog(() => {
            if (m_manager != null)
            {
                m_manager.shownScoreDialog();
            }
        });
    }

    /// <summary>
    /// 広告ダイアログを表示してから遷移を行う
    /// </summary>
    private void CheckADDialog(System.Action callback)
    {
        //広告情報があれば広告を表示
        if (m_actScoreQuestData.actAdData != null)
        {
            // The ad dialog takes the callback and runs it when it finishes, guarding against a
            // null callback.
            GameObject adDialog = (GameObject)Instantiate(Resources.Load("Prefabs/Result/ResultAdDialog"));
            adDialog.transform.parent = transform;
            adDialog.transform.localPosition = new Vector3(0, 0, -300);
            ResultAdDialog dialog = adDialog.GetComponent<ResultAdDialog>();
            dialog.Initialize(
                GetTextureByName(m_actScoreQuestData.actAdData.popupImg),
                GetTextureByName(m_actScoreQuestData.actAdData.buttonImg),
                GetTextureByName(m_actScoreQuestData.actAdData.closeImg),
                m_actScoreQuestData.actAdData.storeUrl,
                m_actScoreQuestData.actAdData.isSendGA,
                m_actScoreQuestData.actAdData.ID,
                () => {
                    if (callback != null)
                    {
                        callback();
                    }
                });
            // Returns without running the callback, which now waits for the ad dialog.
            return;
        }
        //広告が無い場合は遷移
        if (callback != null)
        {
            callback();
        }
    }
    


    /// <summary>
    /// スキップボタン押下時に呼ばれる
    /// </summary>
    protected override void OnSkipPressed(EX2D_Button button)
    {
        // Ignored before OnStartComplete and during an icon flip.
        if (!m_allowSkip)
        {
            return;
        }

        Vector3 localPos;
        int countValue = 0;

        // 演出スキップ
        switch (m_currentState)
        {
            // Move steps stop the tween on the moving object, snap its x to 0 while keeping y and
            // z, then call the finish handler as if the tween had ended.
            case STATE.STATE_MOVE_KILL_TEXT:    // 初撃破数テキスト移動
                iTween.Stop(m_killPoint);
                localPos = m_killPoint.transform.localPosition;
                m_killPoint.transform.localPosition = new Vector3(0, localPos.y, localPos.z);
                OnMoveAnimationFinish();
                break;
            
            case STATE.STATE_MOVE_KILL_POINT:    // 初撃破数移動
                iTween.Stop(m_killPointNum);
                localPos = m_killPointNum.transform.localPosition;
                m_killPointNum.transform.localPosition = new Vector3(0, localPos.y, localPos.z);
                OnMoveAnimationFinish();
                break;
            
            case STATE.STATE_COUNT_KILL_POINT:    // 初撃破数数値点カウント
                // Count steps stop the tweens on this component's own object, write the final
                // value, then call the finish handler.
                iTween.Stop(gameObject);
                countValue = GetDisplayLimiteValue(m_actScoreQuestData.aceKillPoint, VALUE_TYPE.VALUE_TYPE_TOTAL_POINT_BIG);
                m_killPointNumText.text = countValue.ToString();
                m_killPointNumText.Commit();
                OnCountAnimationFinish();
                break;
            
            case STATE.STATE_MOVE_CLEAR_TURN_TEXT:    // クリアターン数テキスト移動
                iTween.Stop(m_clearTurn);
                localPos = m_clearTurn.transform.localPosition;
                m_clearTurn.transform.localPosition = new Vector3(0, localPos.y, localPos.z);
                OnMoveAnimationFinish();
                break;
            
            case STATE.STATE_DISPLAY_CLEAR_TURN_RANK:    // クリアターン数ランク表示
                iTween.Stop(m_clearTurnRankTexture.gameObject);
                // Rank steps jump to scale 0.4 with no rotation, the same scale this row passes to
                // ScaleAndRotateAnimation.
                m_clearTurnRankTexture.transform.localScale = new Vector3(0.4f, 0.4f, 1.0f);
                m_clearTurnRankTexture.transform.localRotation = Quaternion.Euler(Vector3.zero);
                OnScaleAnimationCompleted();
                break;
            
            case STATE.STATE_MOVE_CLEAR_TURN_POINT:    // クリアターン数値点移動
                iTween.Stop(m_clearPoint);
                localPos = m_clearPoint.transform.localPosition;
                m_clearPoint.transform.localPosition = new Vector3(0, localPos.y, localPos.z);
                OnMoveAnimationFinish();
                break;
            
            case STATE.STATE_COUNT_CLEAR_TURN_POINT:    // クリアターン数値点カウント
                iTween.Stop(gameObject);
                countValue = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnPoint, VALUE_TYPE.VALUE_TYPE_TURN_POINT);
                m_clearPointText.text = countValue.ToString();
                m_clearPointText.Commit();
                OnCountAnimationFinish();
                break;

            case STATE.STATE_MOVE_AVG_TIME_TEXT:    // 平均回答時間テキスト移動
                iTween.Stop(m_avgTime);
                localPos = m_avgTime.transform.localPosition;
                m_avgTime.transform.localPosition = new Vector3(0, localPos.y, localPos.z);
                OnMoveAnimationFinish();
                break;

            case STATE.STATE_DISPLAY_AVG_TIME_RANK:    // 平均回答時間ランク表示
                iTween.Stop(m_avgTimeRankTexture.gameObject);
                m_avgTimeRankTexture.transform.localScale = new Vector3(0.4f, 0.4f, 1.0f);
                m_avgTimeRankTexture.transform.localRotation = Quaternion.Euler(Vector3.zero);
                OnScaleAnimationCompleted();
                break;

            case STATE.STATE_MOVE_AVG_TIME_POINT:    // 平均回答時間ポイント移動
                iTween.Stop(m_avgPoint);
                localPos = m_avgPoint.transform.localPosition;
                m_avgPoint.transform.localPosition = new Vector3(0, localPos.y, localPos.z);
                OnMoveAnimationFinish();
                break;

            case STATE.STATE_COUNT_AVG_TIME_POINT:    // 平均回答時間ポイントカウント
                iTween.Stop(gameObject);
                countValue = GetDisplayLimiteValue(m_actScoreQuestData.avgAnswerTimePoint, VALUE_TYPE.VALUE_TYPE_TURN_POINT);
                m_avgPointText.text = countValue.ToString();
                m_avgPointText.Commit();
                OnCountAnimationFinish();
                break;
            
            case STATE.STATE_DISPLAY_GET_POINT_RANK:    // 獲得コイン数ランク表示
                iTween.Stop(m_eventRank.gameObject);
                // The event rank uses 0.9, matching its own stamp call.
                m_eventRank.transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);
                m_eventRank.transform.localRotation = Quaternion.Euler(Vector3.zero);
                OnScaleAnimationCompleted();
                break;
            
            case STATE.STATE_COUNT_GET_POINT:    // 獲得コイン数カウントアップ
                iTween.Stop(gameObject);
                m_getPoint.SetActive(true);
                countValue = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                m_getPointText.text = countValue.ToString();
                m_getPointText.Commit();
                OnCountAnimationFinish();
                break;
            
            case STATE.STATE_COUNT_TOTAL_POINT:    // ポイント計カウントアップ
                iTween.Stop(gameObject);
                // Jumps the index to the list count, so SetGaugeData loads nextRankData and sets
                // m_isLastReward. The gauge is drawn at the final target, and the finish handler
                // then sees the last reward and opens the dialog, with no icon flips.
                SetLastIndex();
                SetGaugeData( true );
                RefreshRewardPointGauge(GetTargetGaugePoint());
				// The index is now one past the list count, which still resolves to nextRankData.
				SetRewardImage();
                OnCountAnimationFinish();
                break;

            case STATE.STATE_MOVE_GETITEM:    // アイテム取得中
                // After exit is allowed, skip does nothing here.
                if (m_isAllowExit)
                {
                    break;
                }
                SkipGetItem();
                break;

            default:
                break;
        }
    }


	/// <summary>
	/// 報酬画像を設定
	/// </summary>
	private void SetRewardImage()
	{
        // 一旦非アクティブにして再アクティブすると挙動がおかしくなるので
        // 更新のため常に呼び出す
        m_rewardCard.SetCardActive( false, false );

        // This call can set m_isLastReward when the index is past the list.
        ActScroreQuestRankData rewardData = GetNowReward( m_nowRewardDataIndex );
        // Both card and item stay hidden, because they were deactivated above.
        if ( null == rewardData )
        {
            // 目標報酬なしの場合は処理を行わない
            return;
        }

        CardData data = rewardData.cardData;
        if ( null != data )
        {
            // カードデータ
            Texture2D tex = GetTextureByName( GetCardImagePath( data ) );
            // If the texture was not downloaded, the card stays hidden.
            if ( null != tex )
            {
				m_rewardCard.SetCardActive( true, false );

                // Writes the downloaded texture into the shared card data before handing it to the
                // card.
                data.smallTexture = tex;
                m_rewardCard.SetCardData( data );
                m_rewardCard.SetFix();
            }
        }
        else
        {
            // アイテムデータ
            string itemFileName = Utils.GetPresentIconName( (Consts.PRESENT_TYPE)rewardData.type );
            if ( !string.IsNullOrEmpty( itemFileName ) )
            {
				m_rewardCard.SetCardActive( false, true );

                m_rewardItem.SetSprite( m_rewardItem.atlas, m_rewardItem.atlas.GetIndexByName( itemFileName ), false );
            }
        }
	}


    /// <summary>
    /// 指定した報酬項目を返す
    /// 空の場合は最終項目を返す
    /// </summary>
    /// <param name="index"></param>
    /// <returns>指定した項目にデータがあればそれを返す、空なら最終項目を返す</returns>
    private ActScroreQuestRankData GetNowReward( int index )
    {
        // Falls back to nextRankData for any index the list does not cover.
        ActScroreQuestRankData rewardData = GetRewardData( index );
        if ( null == rewardData )
        {
            rewardData = GetLastReward();
            // The flag is set even when nextRankData is null.
            m_isLastReward = true;
        }

        return rewardData;
    }



    /// <summary>
    /// 次回の目標値と最低値を設定
    /// </summary>
    /// <param name="isIncrementIndex">表示しているランクのインデックスを進める</param>
    private void SetGaugeData( bool isIncrementIndex = true )
    {
        // 最終項目チェック
        ActScroreQuestRankData RewardData = GetNowReward( m_nowRewardDataIndex );
        if ( null != RewardData )
        {
            // The tier spans from the points before this rank to the points needed for the next.
            m_gaugeMinPoint = RewardData.beforePoint;
            m_gaugeMaxPoint = RewardData.nextRankPoint;

            m_isEmptyReward = false;
        }
        else
        {
            // 報酬が無い場合には現在の最終ポイントをセットする
            m_gaugeMinPoint = m_actScoreQuestData.totalPoint;
            m_gaugeMaxPoint = m_actScoreQuestData.totalPoint;
            m_isEmptyReward = true;
        }

        // 指定があれば現在のランクのインデックスをすすめる
        if ( isIncrementIndex )
        {
            // Called with true on every tier change, so each call moves one entry forward.
            m_nowRewardDataIndex++;
        }
    }


    /// <summary>
    /// ターゲットゲージポイントを返す
    /// 目標値が現在のトータルポイントを超える場合はトータルポイントを返す
    /// </summary>
    private int GetTargetGaugePoint()
    {
        // Example: max 1500 with a total of 1200 gives 1200; max 1000 gives 1000.
        if ( m_gaugeMaxPoint > m_actScoreQuestData.totalPoint )
        {
            return m_actScoreQuestData.totalPoint;
        }

        return m_gaugeMaxPoint;
    }


    /// <summary>
    /// カードイメージのパスを返す
    /// </summary>
    private string GetCardImagePath( CardData cardData )
    {
        // A null card gives an empty path.
        return ( null == cardData ) ? string.Empty : Utils.GetCardIconPath( cardData.smallImg );
    }


    /// <summary>
    /// 最後の項目をセットして報酬表示を最大にする
    /// </summary>
    private void SetLastIndex()
    {
        if ( !HasRewardData() )
        {
            // データが無い場合は処理を抜ける
            return;
        }
        // The next lookup then misses the list and returns nextRankData. With an empty list this
        // step is unneeded, because every lookup already falls back.
        m_nowRewardDataIndex = m_actScoreQuestData.rankDataList.Count;
    }


    /// <summary>
    /// 報酬データが存在しているか調べる
    /// </summary>
    private bool HasRewardData()
    {
        // Both a null list and an empty list count as no reward data.
        if ( null == m_actScoreQuestData.rankDataList || 1 > m_actScoreQuestData.rankDataList.Count ) return false;
        return true;
    }


    /// <summary>
    /// 指定した順番通りの報酬項目を返す
    /// データが無い場合は null
    /// </summary>
    /// <param name="index">順番</param>
    /// <returns>報酬項目 or null</returns>
    private ActScroreQuestRankData GetRewardData( int index )
    {
        // Null for a missing list or any index at or past its count.
        if ( !HasRewardData() || m_actScoreQuestData.rankDataList.Count <= index )
        {
            return null;
        }
        return m_actScoreQuestData.rankDataList[ index ];
    }


    /// <summary>
    /// 次の報酬データを持っているか調べる
    /// </summary>
    private bool HasLastRewardData()
    {
        // True when a reward past the ranked list is defined.
        return ( null != m_actScoreQuestData.nextRankData );
    }


    /// <summary>
    /// 次回報酬データを返す
    /// </summary>
    private ActScroreQuestRankData GetLastReward()
    {
        return m_actScoreQuestData.nextRankData;
    }

    /// <summary>
    /// 次回報酬データのカード情報を返す
    /// </summary>
    private CardData GetLastRewardCardData()
    {
        if ( !HasLastRewardData() )
        {
            return null;
        }
        // Null when there is no next rank data, or when that reward is an item rather than a card.
        return m_actScoreQuestData.nextRankData.cardData;
    }
}
