/*
 * Shows the result screen for the piece-collecting event: it fills in fixed texts, downloads the
 * icon, rank and background images, then plays the result entries one after another. A single
 * state field drives the sequence; each move, count or scale animation ends in a shared handler
 * (OnMoveAnimationFinish, OnCountAnimationFinish, OnScaleAnimationFinish) that reads the state,
 * sets the next one and starts the next animation. Prepare runs first, and the image download
 * callback opens the panel; OnStartComplete then starts the chain. Skipping jumps the current step
 * to its end and calls the same handler, so the chain carries on. Exit is allowed only once the
 * closing dialog reports it was closed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Uses the base class's shared fields (m_actScoreQuestData, m_getPoint, m_eventRank, m_isAllowExit
/// and others) along with its animation helpers.
/// </summary>
public class CollectPieceOfWishEventResult : PointResultBase
{
    // =========================================
    // 定数

    private enum STATE
    {
        /// <summary>
        /// Never assigned here; it is the enum's default value, so the state reads INIT until
        /// OnStartComplete sets the first real step.
        /// </summary>
        INIT,                           // 初期状態
        MOVE_GET_PIECE_POINT,           // ポイント移動
        COUNT_GET_PIECE_POINT,          // 獲得ポイントカウント
        MOVE_TURN_NUM,                  // ターン数移動
        DISPLAY_TURN_RANK,              // ターン数ランク
        COUNT_TURN_POINT,               // ターン数ポイント
        MOVE_CLEAR_BONUS,               // クリアボーナス移動
        COUNT_GET_SCORE,                // 合計コインカウント
        COUNT_TOTAL_POINT,             // 合計コインカウント
        MOVE_BUTTON,                    // ボタン移動
    }

    // 集めたポイントのカウントアニメ閾値時間
    private static readonly float COUNT_ANIM_THRESHOLD_TIME = 0.3f;
    // 集めたポイントのカウントアニメ最大時間
    private static readonly float COUNT_ANIM_LIMIT_TIME = 1.0f;
    // ランク表示のスケールアニメ完了時スケール
    private static readonly float RANK_ANIM_FINAL_SCALE = 0.4f;
    // ランク表示のスケールアニメ時間
    private static readonly float RANK_ANIM_TIME = 0.5f;

    // 既存の欠片獲得UIにおいての欠片アイコンのテキスト部分のスプライト名
    private static readonly string COLLECT_VARIOUS_PIECE_ITEM_SPRITE_NAME = "result_rare_stone_text";


    // =========================================
    // メンバ変数

    [SerializeField]
    GameObject m_getPiecePointArea;         // 獲得ポイントエリア

    [SerializeField]
    exSpriteFont m_getPiecePoint;           // 獲得ポイント

    [SerializeField]
    GameObject m_clearTurnRoot;             // クリアターン数欄ルート

    [SerializeField]
    exSpriteFont m_clearTurnCount;          // クリアターン数

    [SerializeField]
    exSpriteFont m_clearTurnPoint;          // クリアターンポイント

    [SerializeField]
    GameObject m_clearBonusArea;            // クリアボーナスエリア

    [SerializeField]
    exSpriteFont m_clearBonusPoint;         // クリアボーナスポイント

    [SerializeField]
    exSpriteFont m_totalPointCount;         // 合計コイン数

    [SerializeField]
    GameObject m_buttonRoot;


    /// <summary>
    /// Every animation callback switches on this value, so it must be set before starting an
    /// animation whose completion will read it.
    /// </summary>
    STATE m_currentState;


    // =========================================
    // メソッド

    protected override void Prepare()
    {
        // 集めたポイント表示を非表示
        m_getPoint.SetActive(false);
        // ターン数のランク表示を非表示
        m_eventRank.gameObject.SetActive(false);

        // 今回の獲得ポイント:合計ポイント-元々持っていたポイント
        m_currentCountValue = m_actScoreQuestData.totalPoint
                              - m_actScoreQuestData.getPoint;

        // クリアターン数の表示設定
        int turnCount = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnCount,
                                              PointResultBase.VALUE_TYPE.VALUE_TYPE_TURN_COUNT);
        // The turn count is clamped for display once, up front; it is never animated.
        SetScoreText(m_clearTurnCount, turnCount);

        // 総獲得ポイントの表示設定
        SetScoreText(m_totalPointCount, m_currentCountValue);

        // クリアボーナスの表示設定
        m_clearBonusPoint.text = m_actScoreQuestData.upRatio;
        // The bonus text is the raw upRatio string, shown without clamping or counting.
        m_clearBonusPoint.Commit();


        // Only for the various-piece event type are the two event label sprites swapped to a
        // shared sprite; a missing child or sprite is silently skipped by
        // ReplaceEventTextLabelSprite.
        if (m_actScoreQuestData.resultEventType == (int)QuestData.AdditionalEventType.CollectVariousPiece)
        {


            GameObject itemTextNameSprite = GameObjectExtension.FindChildWithAll(gameObject, "EventItemTextSprite");
            GameObject itemNameSprite = GameObjectExtension.FindChildWithAll(gameObject, "EventItemNameSprite");

            ReplaceEventTextLabelSprite(itemTextNameSprite, COLLECT_VARIOUS_PIECE_ITEM_SPRITE_NAME);
            ReplaceEventTextLabelSprite(itemNameSprite, COLLECT_VARIOUS_PIECE_ITEM_SPRITE_NAME);
        }

        // Only non-empty image paths are requested, so the download list may hold zero to three
        // entries.
        List<string> downloadImagePathList = GetDownloadImagePathList();

        // Nothing is shown until OnDownloadTextureCompleted runs as the completion callback.
        DownloadImg(downloadImagePathList, OnDownloadTextureCompleted);

    }

    private void OnDownloadTextureCompleted()
    {

        // 表示物を設定
        SetRendererMainTexture(m_eventIconRenderer, m_actScoreQuestData.topIconImg);
        SetRendererMainTexture(m_eventRank, m_actScoreQuestData.clearGrade, false);
        SetRendererMainTexture(m_totalScoreBgRenderer, m_actScoreQuestData.totalScoreBgImage, false);


        // 背景を表示
        m_Bg.SetActive(true);


        // フェードインを開始
        EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);

        OpenScorePanel();
    }

    protected override void OnStartComplete()
    {
        // ポイント移動演出を実行
        m_currentState = STATE.MOVE_GET_PIECE_POINT;
        // The callback is passed by method name, so renaming OnMoveAnimationFinish would break
        // every move step.
        MoveAnimation(m_getPiecePointArea, 0f, "OnMoveAnimationFinish");
    }

    // オブジェクトを移動
    private void OnMoveAnimationFinish()
    {
        // Each move ends here, and the current state picks what follows: the piece count, the rank
        // pop-in, the coin count, or the closing dialog.
        switch (m_currentState)
        {
            case STATE.MOVE_GET_PIECE_POINT: // ポイント移動

                // 獲得ポイントカウント
                m_currentState = STATE.COUNT_GET_PIECE_POINT;
                int pieceVal = GetDisplayLimiteValue(m_actScoreQuestData.scoreAttackScore,
                                                     VALUE_TYPE.VALUE_TYPE_BATTLE_POINT);
                // Counts from 0 up to the clamped piece score, and the updates go to
                // m_getPiecePoint via the COUNT_GET_PIECE_POINT state.
                CountAnimation(0, pieceVal, COUNT_ANIM_THRESHOLD_TIME, COUNT_ANIM_LIMIT_TIME);
                break;

            case STATE.MOVE_TURN_NUM: // ターン数移動
                // ターン数ランク
                m_currentState = STATE.DISPLAY_TURN_RANK;
                // The rank was hidden in Prepare; it only appears once the turn row has finished
                // moving.
                m_eventRank.gameObject.SetActive(true);

                ScaleAndRotateAnimation(m_eventRank.gameObject,
                                                RANK_ANIM_FINAL_SCALE, RANK_ANIM_TIME, "OnScaleAnimationFinish");
                break;

            case STATE.MOVE_CLEAR_BONUS: // クリアボーナス移動

                // 獲得ポイントカウント
                m_currentState = STATE.COUNT_GET_SCORE;
                m_getPoint.SetActive(true);
                int getScore = GetDisplayLimiteValue(m_actScoreQuestData.getPoint,
                                                     VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                // Counts the earned coins from 0. The base m_getPoint object holding
                // m_getPointText is revealed at this point.
                CountAnimation(0, getScore, COUNT_ANIM_THRESHOLD_TIME, COUNT_ANIM_LIMIT_TIME);
                break;

            case STATE.MOVE_BUTTON: // ボタン移動

                // ただ表示してるだけなので演出なし
                CheckDialog(OnResultMesaageDialogClosed);

                break;
        }

    }


    // 数字を徐々に増やしていくアニメーションの更新処理
    protected override void OnCountAnimationUpdate(int _val)
    {
        // The flag is raised on every update, not only the first. OnCountAnimationFinish clears
        // it.
        m_isCounting = true;

        // The same update callback serves all four counts; the state decides which text receives
        // the value.
        switch (m_currentState)
        {
            case STATE.COUNT_GET_PIECE_POINT: // ポイント移動

                SetScoreText(m_getPiecePoint, _val);
                break;

            case STATE.COUNT_TURN_POINT: // ターン数移動

                SetScoreText(m_clearTurnPoint, _val);
                break;
            case STATE.COUNT_GET_SCORE: // 合計コイン移動

                SetScoreText(m_getPointText, _val);
                break;
            case STATE.COUNT_TOTAL_POINT: // 合計コイン移動

                SetScoreText(m_totalPointCount, _val);
                break;

        }
    }

    // 数字を徐々に増やしていくアニメーション完了処理
    protected override void OnCountAnimationFinish()
    {
        m_isCounting = false;

        switch (m_currentState)
        {
            case STATE.COUNT_GET_PIECE_POINT: // ポイント移動

                // 獲得ターン数演出
                m_currentState = STATE.MOVE_TURN_NUM;
                MoveAnimation(m_clearTurnRoot, 0f, "OnMoveAnimationFinish");
                break;

            case STATE.COUNT_TURN_POINT: // ターン数移動

                // クリアボーナス演出
                m_currentState = STATE.MOVE_CLEAR_BONUS;
                MoveAnimation(m_clearBonusArea, 0f, "OnMoveAnimationFinish");
                break;

            case STATE.COUNT_GET_SCORE: // 合計コイン移動

                m_currentState = STATE.COUNT_TOTAL_POINT;
                int total_coin = GetDisplayLimiteValue(m_actScoreQuestData.totalPoint,
                                                     VALUE_TYPE.VALUE_TYPE_TOTAL_COIN);
                // The total starts from the precomputed starting value and climbs to the clamped
                // total. For example, totalPoint 1500 with getPoint 300 counts from 1200 to 1500.
                CountAnimation(m_currentCountValue, total_coin, COUNT_ANIM_THRESHOLD_TIME, COUNT_ANIM_LIMIT_TIME);
                break;

            case STATE.COUNT_TOTAL_POINT: // 合計コイン移動

                m_currentState = STATE.MOVE_BUTTON;
                // After the total is counted, the buttons slide in. Their move finish then opens
                // the dialog that enables exit.
                MoveAnimation(m_buttonRoot, 0f, "OnMoveAnimationFinish");
                break;

            case STATE.MOVE_BUTTON: // ボタン移動


                // クリア可能にする演出
                CheckDialog(OnResultMesaageDialogClosed);

                break;
        }
    }

    private void OnScaleAnimationFinish()
    {
        // The sound plays on every scale finish, including one forced by SkipRankScaleAnimation.
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.ZoomIn);

        switch (m_currentState)
        {
            case STATE.DISPLAY_TURN_RANK: // ターン数ランク


                // ターンポイント演出を実行
                m_currentState = STATE.COUNT_TURN_POINT;
                // The turn points count from 0 to the clamped clearTurnPoint. Their finish moves
                // on to the clear-bonus row.
                int clear_turn_point = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnPoint,
                                                         VALUE_TYPE.VALUE_TYPE_TURN_POINT);
                CountAnimation(0, clear_turn_point, COUNT_ANIM_THRESHOLD_TIME, COUNT_ANIM_LIMIT_TIME);
                break;
        }
    }


    // スキップボタンが押された際の処理
    protected override void OnSkipPressed(EX2D_Button button)
    {
        // Each state completes its own step at once. Any state not listed, such as INIT, ignores
        // the skip.
        switch (m_currentState)
        {
            case STATE.MOVE_GET_PIECE_POINT:    // ポイント移動

                SkipMoveAnimation(m_getPiecePointArea);
                break;            

            case STATE.COUNT_GET_PIECE_POINT:   // 獲得ポイントカウント

                // Each count skip passes the same raw value and limit type that its count used, so
                // the skipped number matches the number the animation would have ended on.
                SkipCountAnimation(m_actScoreQuestData.scoreAttackScore, m_getPiecePoint, VALUE_TYPE.VALUE_TYPE_BATTLE_POINT);
                break;

            case STATE.MOVE_TURN_NUM:           // ターン数移動

                SkipMoveAnimation(m_clearTurnRoot);

                break;

            case STATE.DISPLAY_TURN_RANK:       // ターン数ランク

                SkipRankScaleAnimation();
                break;

            case STATE.COUNT_TURN_POINT:        // ターンポイント

                SkipCountAnimation(m_actScoreQuestData.clearTurnPoint, m_clearTurnPoint, VALUE_TYPE.VALUE_TYPE_TURN_POINT);
                break;

            case STATE.MOVE_CLEAR_BONUS:    // クリアボーナス移動

                SkipMoveAnimation(m_clearBonusArea);
                break;

            case STATE.COUNT_GET_SCORE:     // 合計コインカウント

                SkipCountAnimation(m_actScoreQuestData.getPoint, m_getPointText, VALUE_TYPE.VALUE_TYPE_DROP_COIN);
                break;

            case STATE.COUNT_TOTAL_POINT:      // 合計コインカウント

                SkipCountAnimation(m_actScoreQuestData.totalPoint, m_totalPointCount, VALUE_TYPE.VALUE_TYPE_TOTAL_COIN);
                break;

            case STATE.MOVE_BUTTON: // ボタン移動

                // ただ表示してるだけなので演出なし
                SkipMoveAnimation(m_buttonRoot);
                break;
        }
    }

    // 移動演出スキップ処理
    private void SkipMoveAnimation(GameObject targetObj)
    {
        // Stopping the tween first keeps its name-based completion callback from running as well,
        // which would advance the state a second time.
        iTween.Stop(targetObj);

        Vector3 nowObjPos = targetObj.transform.localPosition;
        // Snaps x to 0, the target passed to MoveAnimation, and keeps y and z as they are.
        targetObj.transform.localPosition = new Vector3(0f, nowObjPos.y, nowObjPos.z);

        // 移動完了扱いにしてこの後の演出を続ける
        OnMoveAnimationFinish();
    }


    // カウントアニメーションスキップ処理
    private void SkipCountAnimation(int point, exSpriteFont font, VALUE_TYPE limitValueType )
    {
        // The count tween runs on this object, so it is stopped here rather than on the text
        // object.
        iTween.Stop(gameObject);

        int displayCount = GetDisplayLimiteValue(point, limitValueType);
        SetScoreText(font, displayCount);

        // Calling the finish handler directly moves the state on just as a natural finish would.
        OnCountAnimationFinish();
    }


    // ランクのスケールアニメーションスキップ処理
    private void SkipRankScaleAnimation()
    {
        iTween.Stop(m_eventRank.gameObject);

        // スケールを完了時の状態に変更
        m_eventRank.transform.localScale = new Vector3(RANK_ANIM_FINAL_SCALE,
                                                       RANK_ANIM_FINAL_SCALE, 1f);
        m_eventRank.transform.localRotation = Quaternion.identity;

        OnScaleAnimationFinish();
    }


    protected override void OnOKPressed(EX2D_Button button)
    {
        // m_isAllowExit becomes true only in OnResultMesaageDialogClosed, so OK does nothing until
        // the result dialog has been closed.
        if (!m_isAllowExit)
        {
            return;
        }

        // With no manager assigned, OK does nothing even after exit is allowed.
        if (m_manager != null)
        {
            m_manager.shownScoreDialog();
        }

    }

    protected override void OnRetryButtonPressed(EX2D_Button button)
    {
        // A new retry dialog is created from Resources on every press. It is made a child of this
        // screen, placed at z -200 locally, then asked to show.
        GameObject retryDialogPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/System/RetryDialog"));
        RetryDialog script = retryDialogPrefab.GetComponent<RetryDialog>();

        retryDialogPrefab.transform.parent = gameObject.transform;
        retryDialogPrefab.transform.localPosition = new Vector3(0f, 0f, -200f);
        script.Request();
    }

    // スコアテキストの更新処理
    private void SetScoreText(exSpriteFont font, int val)
    {
        // Appending String.Empty turns the int into its decimal text, for example 1200 becomes
        // "1200". Commit is needed to apply the new text.
        font.text = val + String.Empty;
        font.Commit();
    }

    // 画像のダウンロードのリストを作成して返す
    private List<string> GetDownloadImagePathList()
    {
        // The order here is icon, grade, then background, with empty entries left out.
        List<string> imagePathList = new List<string>();

        if (!string.IsNullOrEmpty(m_actScoreQuestData.topIconImg))
        {
            imagePathList.Add(m_actScoreQuestData.topIconImg);
        }

        if (!string.IsNullOrEmpty(m_actScoreQuestData.clearGrade))
        {
            imagePathList.Add(m_actScoreQuestData.clearGrade);
        }

        if (!string.IsNullOrEmpty(m_actScoreQuestData.totalScoreBgImage))
        {
            imagePathList.Add(m_actScoreQuestData.totalScoreBgImage);
        }

        return imagePathList;
    }

    /// <summary>
    /// イベントリザルト表示時、ラベルのスプライトを差し替える
    /// </summary>
    /// <param name="targetLabelObj">差し替え対象となるラベルオブジェクト</param>
    /// <param name="changeSpriteName">差し替えするスプライト名</param>
    private void ReplaceEventTextLabelSprite(GameObject targetLabelObj, string changeSpriteName)
    {
        // Both a missing object and a missing exSprite end quietly without any change.
        if (targetLabelObj == null)
        {
            return;
        }

        var targetSprite = targetLabelObj.GetComponent<exSprite>();

        if (targetSprite == null)
        {
            return;
        }

        Utils.ReplaceSpriteByName(targetSprite, changeSpriteName);
    }

    private void OnResultMesaageDialogClosed()
    {
        // Set from the CheckDialog callback. This is what unlocks OnOKPressed.
        m_isAllowExit = true;
    }
}
