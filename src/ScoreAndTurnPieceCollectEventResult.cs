/*
 * Runs the result dialog of a score and piece-collect event as a chain of animations driven by one
 * state field. Prepare fills the first texts and queues image downloads. Callbacks then run in a
 * fixed order: textures, item parts and the opening bundle, which leads either to Show or straight
 * to the score panel. After OnStartComplete, each move, scale and count completion handler reads
 * m_currentState, sets the next state and starts the next animation. Quest data values decide
 * whether the piece-bonus and point-up steps run. Skip and exit buttons reuse the same handlers,
 * and exits first pass through an optional ad dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// スコア＆辞書回復プチ交換イベントのリザルトダイアログ
/// </summary>
public class ScoreAndTurnPieceCollectEventResult : PointResultBase
{
    private const float COUNT_ANIM_THRESHOLD_TIME = 0.3f; //!< カウントを開始するまでの待機時間
    private const float COUNT_ANIM_LIMIT_TIME = 1.0f;     //!< アニメーションの完了までにかかる時間

    private const float RANK_ANIM_FINAL_SCALE = 0.4f; //!< ランク表示のアニメーションの最終スケール
    private const float RANK_ANIM_TIME = 0.5f;        //!< ランク表示のアニメーションにかかる時間

    private const float POINT_UP_ICON_ANIM_FINAL_SCALE = 1.0f; //!< ポイントアップ実施中を示すアイコンのアニメーションの最終スケール
    private const float POINT_UP_ICON__ANIM_TIME = 1.0f;       //!< ポイントアップ実施中を示すアイコンのアニメーションにかかる時間

    /// <summary>
    /// 演出のステート
    /// </summary>
    private enum STATE
    {
        /// <summary>
        /// Values are only compared in switch statements and never used as numbers. The listed
        /// order is the normal progression, but the piece-bonus pair and the point-up pair can be
        /// passed over.
        /// </summary>
        STATE_INIT = 0,         //!< 初期化段階
        STATE_MOVE_TURN_COUNT,  //!< 消去ターン数部分を上に移動する

        STATE_DISPLAY_TURN_RANK, //!< 消去ターン数のランクを表示する
        STATE_COUNT_TURN_POINT,  //!< 消去ターン数の獲得スコアをカウントする

        STATE_MOVE_CLEAR_BONUS,  //!< 消去ボーナス部分を上に移動する
        STATE_COUNT_CLEAR_BONUS, //!< 消去ボーナスの獲得スコアをカウントする

        STATE_MOVE_PIECE_BONUS,  //!< 辞書回復枚数のボーナス部分を上に移動する
        STATE_COUNT_PIECE_BONUS, //!< 辞書回復枚数のボーナスの獲得スコアをカウントする

        STATE_DISPLAY_POINT_UP_ICON,           //!< ポイントアップ実施中アイコンを表示する
        STATE_COUNT_POINT_UP_EVENT_SCORE,   //!< 消去ボーナスのポイントアップ分をカウントする

        STATE_COUNT_GET_SCORE,  //!< 獲得スコアをカウントする
        STATE_COUNT_TOTAL_POINT, //!< 総合スコアをカウントする
        
        STATE_MOVE_GETITEM, //!< アイテム獲得
    }

    [SerializeField] private GameObject m_clearTurnRoot;    //!< 消去ターン数部分のルートオブジェクト
    [SerializeField] private exSpriteFont m_clearTurnCount; //!< 消去ターン数

    [SerializeField] private exSpriteFont m_clearTurnPoint; //!< 消去ターンの獲得ポイント

    [SerializeField] private GameObject m_clearBonusArea; //!< 消去ボーナス部分のルートオブジェクト
    [SerializeField] private exSpriteFont m_clearBonusPoint; //!< 消去ボーナスの獲得ポイント

    [SerializeField] private exSpriteFont m_totalPointCount; //!< 総合スコア

    [SerializeField] private GameObject m_pieceBonusArea;   //!< 辞書回復枚数にかかるボーナス部分のルートオブジェクト
    [SerializeField] private exSpriteFont m_pieceBonusPoint; //!< 辞書回復枚数にかかるボーナスの獲得ポイント

    [SerializeField] private GameObject m_pieceBonusTitle;   //!< 辞書回復枚数のボーナスのタイトルオブジェクト

    [SerializeField] private GameObject m_pointUpEventIcon;          //!< ポイントアップ中を示すアイコンのルートオブジェクト
    [SerializeField] private Renderer m_pointUpIconRenderer;    //!< ポイントアップ中を示すアイコンのレンダラー

    /// <summary>
    /// Every completion handler switches on this field. A handler that is called in a state it has
    /// no case for does nothing, so each step must set the state before it starts its animation, or
    /// the callback will not be routed.
    /// </summary>
    private STATE m_currentState = STATE.STATE_INIT; //!< 現在のステート

    /// <summary>
    /// ダイアログの起動初め
    /// </summary>
	protected override void Prepare()
    {
        m_pieceBonusTitle.SetActive(false);
        m_pointUpEventIcon.SetActive(false);
        m_getPoint.SetActive(false);
        m_eventRank.gameObject.SetActive(false);
        
        // The total is shown as it stood before this play and is counted up to totalPoint at the
        // end. For example, totalPoint 1500 and getPoint 300 start the display at 1200.
        m_currentCountValue = m_actScoreQuestData.totalPoint - m_actScoreQuestData.getPoint;
        // The turn count goes through GetDisplayLimiteValue with the turn-count type before it is
        // shown. The score texts later pass through the same call with their own types.
        int clearTurnCount_Limited = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnCount, VALUE_TYPE.VALUE_TYPE_TURN_COUNT);
        SetScoreText(m_clearTurnCount, clearTurnCount_Limited);
        SetScoreText(m_totalPointCount, m_currentCountValue);

        // Image names are collected here so they can be fetched in one DownloadImg call. Empty
        // names are added only for the two ad images, popupImg and closeImg, which are added
        // whenever actAdData exists.
        List<string> downloadFileName = new List<string>();

        // 上部アイコン画像
        if (!string.IsNullOrEmpty(m_actScoreQuestData.topIconImg))
        {
            downloadFileName.Add(m_actScoreQuestData.topIconImg);
        }

        // ランク画像
        if (!string.IsNullOrEmpty(m_actScoreQuestData.clearGrade))
        {
            downloadFileName.Add(m_actScoreQuestData.clearGrade);
        }

        // ポイントアップ実施中を示すアイコン画像
        if (!string.IsNullOrEmpty(m_actScoreQuestData.ptUpRatioImg))
        {
            downloadFileName.Add(m_actScoreQuestData.ptUpRatioImg);
        }

        // ポイントアップ告知広告
        if (m_actScoreQuestData.actAdData != null)
        {
            // ポップアップ画像
            downloadFileName.Add (m_actScoreQuestData.actAdData.popupImg);

            // 閉じるボタン画像
            downloadFileName.Add (m_actScoreQuestData.actAdData.closeImg);

            // ストアボタン画像
            if (!string.IsNullOrEmpty(m_actScoreQuestData.actAdData.buttonImg))
            {
                downloadFileName.Add (m_actScoreQuestData.actAdData.buttonImg);
            }
        }

        // Setup continues in OnDownloadTextureCompleted once the download call reports completion.
        DownloadImg (downloadFileName, OnDownloadTextureCompleted);
    }

    /// <summary>
    /// 画像ダウンロード終了時に呼ばれます
    /// </summary>
    private void OnDownloadTextureCompleted()
    {
        // アイコン・ランクの表示
        this.SetRendererMainTexture(m_eventIconRenderer, m_actScoreQuestData.topIconImg, true);
        // Textures are looked up by the same names that Prepare queued, so they must already be
        // downloaded. The rank and point-up renderers are filled now even though their objects
        // stay hidden until their states.
        this.SetRendererMainTexture(m_eventRank, m_actScoreQuestData.clearGrade, false);
        this.SetRendererMainTexture(m_pointUpIconRenderer, m_actScoreQuestData.ptUpRatioImg, false);

        // アイテムパーツの用意
        SetupItemGetParts(OnSetupItemCompleted, 0);
    }

    /// <summary>
    /// アイテムパーツの用意が終わったら呼ばれる
    /// </summary>
    private void OnSetupItemCompleted( )
    {
        // 開封演出用バンドルをダウンロード
        this.DownOpeningAssetBundle( OnDownloadAssetsCompleted );
    }

    /// <summary>
    /// アセットのダウンロードが終わったら呼ばれる
    /// </summary>
    private void OnDownloadAssetsCompleted()
    {
        // When m_openingEffectDict is set, the item-get effect runs first through Show. Otherwise
        // the background is shown, the screen fades in and the score panel opens directly.
        if (m_openingEffectDict != null)
        {
            // アイテム獲得演出
            Show();
        }
        else
        {
            // 黒板表示
            m_Bg.SetActive (true);

            // フェードイン
            EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);

            // スコアパネル
            OpenScorePanel();
        }
    }

    /// <summary>
    /// スタート完了
    /// </summary>
	protected override void OnStartComplete()
    {
        // The state is set before MoveAnimation so that OnMoveAnimationFinish finds
        // STATE_MOVE_TURN_COUNT. Skipping is enabled here, so any earlier OnSkipPressed returns
        // without effect.
        m_currentState = STATE.STATE_MOVE_TURN_COUNT;
        m_allowSkip = true;

        MoveAnimation(m_clearTurnRoot, 0.0f, "OnMoveAnimationFinish");
    }

    /// <summary>
    /// 移動アニメーションが完了した時に呼ばれる
    /// </summary>
    private void OnMoveAnimationFinish()
    {
        // Only the three move states have cases here. Any other state leaves this callback with no
        // effect.
        switch (m_currentState)
        {
            case STATE.STATE_MOVE_TURN_COUNT:
                {
                    m_currentState = STATE.STATE_DISPLAY_TURN_RANK;
                    m_eventRank.gameObject.SetActive(true);
                    // The rank object was hidden in Prepare and is shown only now. The end of its
                    // scale animation leads into OnScaleAnimationFinish, which starts the
                    // turn-point count.
                    ScaleAndRotateAnimation(m_eventRank.gameObject, RANK_ANIM_FINAL_SCALE, RANK_ANIM_TIME, "OnScaleAnimationFinish");

                    break;
                }

            case STATE.STATE_MOVE_CLEAR_BONUS:
                {
                    m_currentState = STATE.STATE_COUNT_CLEAR_BONUS;
                    // The clear bonus counts up from 0 to its limited value. Its end is then
                    // handled in OnCountAnimationFinish, which picks the next optional step.
                    int scoreLimited = GetDisplayLimiteValue(m_actScoreQuestData.clearPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                    CountAnimation(0, scoreLimited, COUNT_ANIM_THRESHOLD_TIME, COUNT_ANIM_LIMIT_TIME);
                    break;
                }

            case STATE.STATE_MOVE_PIECE_BONUS:
                {
                    m_currentState = STATE.STATE_COUNT_PIECE_BONUS;
                    int limitedValue = GetDisplayLimiteValue(m_actScoreQuestData.piecePoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                    CountAnimation(0, limitedValue, COUNT_ANIM_THRESHOLD_TIME, COUNT_ANIM_LIMIT_TIME);
                    break;
                }
        }

    }

    /// <summary>
    /// リザルトメッセージのダイアログが閉じられた時に呼ばれる
    /// </summary>
    private void OnResultMesaageDialogClosed()
    {
        // This is the last state. From here OnSkipPressed hands off to SkipGetItem instead of
        // stepping through scores.
        m_currentState = STATE.STATE_MOVE_GETITEM;

        m_black.SetActive(true);
        this.ActiveAllSkipButton(true);
        UpdateGetItem();
    }

    //!< カウントアニメーションの進行過程
    protected override void OnCountAnimationUpdate(int _val)
    {
        // The flag stays raised while update values arrive and is cleared in
        // OnCountAnimationFinish.
        m_isCounting = true;

        switch (m_currentState)
        {
            case STATE.STATE_COUNT_TURN_POINT:
                {
                    SetScoreText(m_clearTurnPoint, _val);
                    break;
                }

            case STATE.STATE_COUNT_CLEAR_BONUS:
                {
                    SetScoreText(m_clearBonusPoint, _val);
                    break;
                }

            case STATE.STATE_COUNT_PIECE_BONUS:
                {
                    SetScoreText(m_pieceBonusPoint, _val);
                    break;
                }

            case STATE.STATE_COUNT_POINT_UP_EVENT_SCORE:
                {
                    // The point-up count writes to the same text as the clear bonus. The clear
                    // bonus number is therefore continued upward from clearPoint to
                    // pointUpEventScore, not shown as a separate figure.
                    SetScoreText(m_clearBonusPoint, _val);
                    break;
                }

            case STATE.STATE_COUNT_GET_SCORE:
                {
                    SetScoreText(m_getPointText, _val);
                    break;
                }

            case STATE.STATE_COUNT_TOTAL_POINT:
                {
                    SetScoreText(m_totalPointCount, _val);
                    break;
                }

        }
    }

    /// <summary>
    /// テキストの用意
    /// </summary>
    /// <param name="font"></param>
    /// <param name="val"></param>
    private void SetScoreText(exSpriteFont font, int val)
    {
        // Adding an empty string turns the int into its decimal text, so 1200 becomes "1200".
        // Commit is called after each text change.
        font.text = val + string.Empty;
        font.Commit();
    }

    //!< カウントアニメーションの終了
    protected override void OnCountAnimationFinish()
    {
        m_isCounting = false;

        switch (m_currentState)
        {
            case STATE.STATE_COUNT_TURN_POINT:
                {
                    m_currentState = STATE.STATE_MOVE_CLEAR_BONUS;
                    MoveAnimation(m_clearBonusArea, 0.0f, "OnMoveAnimationFinish");
                    break;
                }

            case STATE.STATE_COUNT_CLEAR_BONUS:
                {
                    // Optional steps are tried in a fixed order: piece bonus, then point-up, then
                    // the gained score. Each transition returns true when it has started an
                    // animation, and the break stops a second one from starting. For example, with
                    // piecePoint 0, clearPoint 300 and pointUpEventScore 500, the piece bonus is
                    // passed over and the point-up icon is shown because 500 > 300.
                    if (this.SetTransitionPieceBonus()) break;
                    if (this.SetTransitionPointUpIcon()) break;
                    this.SetTransitionCountGetScore();
                    break;
                }

            case STATE.STATE_COUNT_PIECE_BONUS:
                {
                    // After the piece bonus only the point-up check is left, so the piece bonus is
                    // never shown twice.
                    if (this.SetTransitionPointUpIcon()) break;
                    this.SetTransitionCountGetScore();
                    break;
                }

            case STATE.STATE_COUNT_POINT_UP_EVENT_SCORE:
                {
                    this.SetTransitionCountGetScore();
                    break;
                }
                
            case STATE.STATE_COUNT_GET_SCORE:
                {
                    m_currentState = STATE.STATE_COUNT_TOTAL_POINT;
                    int scoreLimited = GetDisplayLimiteValue(m_actScoreQuestData.totalPoint, VALUE_TYPE.VALUE_TYPE_TOTAL_COIN);
                    // The count runs from the pre-play total saved in Prepare to the limited
                    // totalPoint. It uses the total-coin type, not the drop-coin type used for the
                    // other scores.
                    CountAnimation(m_currentCountValue, scoreLimited, COUNT_ANIM_THRESHOLD_TIME, COUNT_ANIM_LIMIT_TIME);
                    break;
                }

            case STATE.STATE_COUNT_TOTAL_POINT:
                {
                    // OnResultMesaageDialogClosed is passed as the continuation, so the item-get
                    // step starts only after CheckDialog calls it back.
                    this.CheckDialog(OnResultMesaageDialogClosed);
                    break;
                }


        }
    }

    /// <summary>
    /// 辞書回復枚数にボーナスがかかっていた場合演出の遷移
    /// </summary>
    /// <returns>遷移したかどうか</returns>
    private bool SetTransitionPieceBonus( )
    {
        // Zero or negative piece points skip this step. The title hidden in Prepare is shown only
        // when the bonus runs.
        if (m_actScoreQuestData.piecePoint > 0)
        {
            m_pieceBonusTitle.SetActive(true);
            m_currentState = STATE.STATE_MOVE_PIECE_BONUS;
            MoveAnimation(m_pieceBonusArea, 0.0f, "OnMoveAnimationFinish");

            return true;
        }

        return false;
    }

    /// <summary>
    /// ポイントアップ中だった場合演出の遷移
    /// </summary>
    /// <returns>遷移したかどうか</returns>
    private bool SetTransitionPointUpIcon()
    {
        // The comparison is strict, so a point-up score equal to clearPoint does not show the icon
        // or run the extra count.
        if (m_actScoreQuestData.pointUpEventScore > m_actScoreQuestData.clearPoint)
        {
            this.m_currentState = STATE.STATE_DISPLAY_POINT_UP_ICON;
            m_pointUpEventIcon.gameObject.SetActive(true);
            this.ScaleAndRotateAnimation(m_pointUpEventIcon.gameObject, POINT_UP_ICON_ANIM_FINAL_SCALE, POINT_UP_ICON__ANIM_TIME, "OnScaleAnimationFinish");

            return true;
        }

        return false;
    }

    /// <summary>
    /// 獲得スコアカウント演出への遷移
    /// </summary>
    private void SetTransitionCountGetScore( )
    {
        this.m_currentState = STATE.STATE_COUNT_GET_SCORE;
        // m_getPoint was hidden in Prepare and becomes visible only when this count begins.
        m_getPoint.SetActive(true);
        int scoreLimited = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
        CountAnimation(0, scoreLimited, COUNT_ANIM_THRESHOLD_TIME, COUNT_ANIM_LIMIT_TIME);
    }

    /// <summary>
    /// スケールアニメーションが終了したら呼ばれる
    /// </summary>
    private void OnScaleAnimationFinish()
    {
        // The zoom sound plays on every scale finish, including those triggered by OnSkipPressed,
        // because skipping calls this handler directly.
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);

        switch(m_currentState)
        {
            case STATE.STATE_DISPLAY_TURN_RANK:
            {
                m_currentState = STATE.STATE_COUNT_TURN_POINT;
                int pointLimited = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnPoint, VALUE_TYPE.VALUE_TYPE_TURN_POINT);
                CountAnimation(0, pointLimited, COUNT_ANIM_THRESHOLD_TIME, COUNT_ANIM_LIMIT_TIME);

                break;
            }

            case STATE.STATE_DISPLAY_POINT_UP_ICON:
            {
                this.m_currentState = STATE.STATE_COUNT_POINT_UP_EVENT_SCORE;
                int pointLimited = GetDisplayLimiteValue(m_actScoreQuestData.clearPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                int pointUpEventPointLimited = GetDisplayLimiteValue(m_actScoreQuestData.pointUpEventScore, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                // Both ends use the drop-coin limit, so the count continues from the displayed
                // clear bonus up to the point-up score rather than starting from 0.
                CountAnimation(pointLimited, pointUpEventPointLimited, COUNT_ANIM_THRESHOLD_TIME, COUNT_ANIM_LIMIT_TIME);

                break;
            }
        }
    }

    override protected void OnRetryButtonPressed(EX2D_Button button)
    {
        // Presses are ignored until m_isAllowExit is true.
        if (!m_isAllowExit)
        {
            return;
        }

        // The retry dialog is opened from the callback, so when ad data exists it appears only
        // after the ad dialog has called back.
        this.CheckADDialog
        (
            () =>
            {
                // The prefab is loaded from Resources, parented to this dialog and placed at local
                // z -200. The ad dialog in CheckADDialog uses -300 instead.
                GameObject dialogObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/RetryDialog")) as GameObject;
                RetryDialog retryDialog = dialogObj.GetComponent <RetryDialog>();
                dialogObj.transform.parent = gameObject.transform;
                dialogObj.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);

                retryDialog.Request();
            }
        );
    }

    //!< OKボタンが押された時の処理
    protected override void OnOKPressed(EX2D_Button button)
    {
        if (!m_isAllowExit)
        {
            return;
        }

        this.CheckADDialog
        (
            () =>
            {
                // With no manager set, OK closes only through the ad dialog, if there is one, and
                // nothing else runs.
                if (m_manager != null)
                {
                    m_manager.shownScoreDialog();
                }
            }
        );
    }

    /// <summary>
    /// OKのレスポンスを待つ前に広告ダイアログチェックを行います
    /// </summary>
    /// <param name="callback"></param>
    private void CheckADDialog(Action callback)
    {
        // With ad data present, the callback is passed into the ad dialog and runs only when that
        // dialog invokes its completion action. Without ad data, the callback runs at once. In
        // both paths a null callback is never invoked.
        if (m_actScoreQuestData.actAdData != null)
        {
            GameObject adDialogObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Result/ResultAdDialog")) as GameObject;
            adDialogObj.transform.parent = transform;
            adDialogObj.transform.localPosition = new Vector3(0.0f, 0.0f, -300.0f);

            ResultAdDialog adDialog = adDialogObj.GetComponent<ResultAdDialog>();
            // The textures are fetched by the names Prepare queued when actAdData was present.
            // buttonImg is passed even when it was empty and was not downloaded.
            adDialog.Initialize(
                this.GetTextureByName(m_actScoreQuestData.actAdData.popupImg),
                this.GetTextureByName(m_actScoreQuestData.actAdData.buttonImg),
                this.GetTextureByName(m_actScoreQuestData.actAdData.closeImg),
                m_actScoreQuestData.actAdData.storeUrl,
                m_actScoreQuestData.actAdData.isSendGA,
                m_actScoreQuestData.actAdData.ID,
                () =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                }
            );

            return;
        }

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// スキップボタンが押された時
    /// </summary>
    /// <param name="button"></param>
    protected override void OnSkipPressed(EX2D_Button button)
    {
        // m_allowSkip is set in OnStartComplete, so skips during the download and setup chain are
        // dropped.
        if (!m_allowSkip)
        {
            return;
        }

        // Each case stops its tween, writes the value the animation would have ended on, then
        // calls the same completion handler. The state therefore advances exactly as it would
        // without skipping. STATE_INIT has no case and does nothing.
        switch (m_currentState)
        {
            case STATE.STATE_MOVE_TURN_COUNT://!< 消去ターン数部分を上に移動する
                {
                    // Move and scale cases stop tweens on the animated object itself, while count
                    // cases stop tweens on this.gameObject.
                    iTween.Stop(m_clearTurnRoot);
                    Vector3 localPos = m_clearTurnRoot.transform.localPosition;
                    m_clearTurnRoot.transform.localPosition = new Vector3(0.0f, localPos.y, localPos.z);
                    this.OnMoveAnimationFinish();
                    break;
                }

            case STATE.STATE_DISPLAY_TURN_RANK://!< 消去ターン数のランクを表示する
                {
                    iTween.Stop(m_eventRank.gameObject);
                    // The final scale and rotation are forced here because the stopped tween may
                    // have left the rank part-way through its animation.
                    m_eventRank.transform.localScale = new Vector3(RANK_ANIM_FINAL_SCALE, RANK_ANIM_FINAL_SCALE, 1.0f);
                    m_eventRank.transform.localRotation = Quaternion.identity;                    
                    this.OnScaleAnimationFinish();
                    break;
                }

            case STATE.STATE_COUNT_TURN_POINT://!< 消去ターン数の獲得スコアをカウントする
                {
                    iTween.Stop(this.gameObject);
                    int pointLimited = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnPoint, VALUE_TYPE.VALUE_TYPE_TURN_POINT);
                    // The final text is written before the finish handler, because stopping the
                    // count means the last update never arrives.
                    SetScoreText(m_clearTurnPoint, pointLimited);
                    OnCountAnimationFinish();
                    break;
                }

            case STATE.STATE_MOVE_CLEAR_BONUS:// !< 消去ボーナス部分を上に移動する
                {
                    iTween.Stop(this.gameObject);
                    Vector3 localPos = m_clearBonusArea.transform.localPosition;
                    m_clearBonusArea.transform.localPosition = new Vector3(0.0f, localPos.y, localPos.z);
                    this.OnMoveAnimationFinish();
                    break;
                }

            case STATE.STATE_COUNT_CLEAR_BONUS:// !< 消去ボーナスの獲得スコアをカウントする
                {
                    iTween.Stop(this.gameObject);
                    int pointLimited = GetDisplayLimiteValue(m_actScoreQuestData.clearPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                    SetScoreText(m_clearBonusPoint, pointLimited);
                    this.OnCountAnimationFinish();
                    break;
                }

            case STATE.STATE_MOVE_PIECE_BONUS://!< 辞書回復枚数のボーナス部分を上に移動する
                {
                    iTween.Stop(this.gameObject);
                    Vector3 localPos = m_pieceBonusArea.transform.localPosition;
                    m_pieceBonusArea.transform.localPosition = new Vector3(0.0f, localPos.y, localPos.z);
                    this.OnMoveAnimationFinish();
                    break;
                }

            case STATE.STATE_COUNT_PIECE_BONUS://!< 辞書回復枚数のボーナスの獲得スコアをカウントする
                {
                    iTween.Stop(this.gameObject);
                    int limitedValue = GetDisplayLimiteValue(m_actScoreQuestData.piecePoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                    SetScoreText(m_pieceBonusPoint, limitedValue);
                    this.OnCountAnimationFinish();
                    break;
                }

            case STATE.STATE_DISPLAY_POINT_UP_ICON:
                {
                    iTween.Stop(m_pointUpEventIcon.gameObject);
                    m_pointUpEventIcon.transform.localScale = new Vector3(POINT_UP_ICON_ANIM_FINAL_SCALE, POINT_UP_ICON_ANIM_FINAL_SCALE, 1.0f);
                    m_pointUpEventIcon.transform.localRotation = Quaternion.identity;                    
                    this.OnScaleAnimationFinish();
                    break;
                }

            case STATE.STATE_COUNT_POINT_UP_EVENT_SCORE://!< ポイントアップ対象クリア時に入る消去ボーナス分をカウントする
                {
                    iTween.Stop(this.gameObject);
                    int limitedValue = GetDisplayLimiteValue(m_actScoreQuestData.pointUpEventScore, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                    // The point-up total overwrites the clear bonus text, matching what the last
                    // count update would have shown.
                    SetScoreText(m_clearBonusPoint, limitedValue);
                    this.OnCountAnimationFinish();
                    break;
                }

            case STATE.STATE_COUNT_GET_SCORE://!< 獲得スコアをカウントする
                {
                    iTween.Stop(this.gameObject);
                    // The object is activated again here, and the score text is then set to its
                    // final limited value.
                    m_getPoint.SetActive(true);
                    int scoreLimited = GetDisplayLimiteValue(m_actScoreQuestData.getPoint, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                    SetScoreText(m_getPointText, scoreLimited);
                    this.OnCountAnimationFinish();
                    break;
                }

            case STATE.STATE_COUNT_TOTAL_POINT://!< 総合スコアをカウントする
                {
                    iTween.Stop(this.gameObject);
                    // The total is jumped straight to its limited final value. The finish handler
                    // then opens the result message check as in the normal path.
                    int scoreLimited = GetDisplayLimiteValue(m_actScoreQuestData.totalPoint, VALUE_TYPE.VALUE_TYPE_TOTAL_COIN);
                    SetScoreText(m_totalPointCount, scoreLimited);
                    this.OnCountAnimationFinish();
                    break;
                }


            case STATE.STATE_MOVE_GETITEM:
                {
                    // Once the item-get step is reached, skipping is handled entirely by
                    // SkipGetItem.
                    SkipGetItem();
                    break;
                }
        }

    }

}
