/*
 * Shared base for raid-boss quiz sequences, holding the UI, timer, effects and boss references.
 * Awake attaches the object under the battle UI, hides the panels, and creates a RaidSound object
 * that this instance owns and destroys in OnDestroy. RequestMain stores the parameters received
 * from the network quiz, loads the question by index, reports the start, and switches to the Main
 * function. From then on, Update calls the overridable Func_Main every frame. The protected
 * helpers cover the unscaled countdown, slow-motion rate propagation, blur and grayscale, deck
 * hide and show tweens, letter-by-letter question text, and actions forwarded to the non-target
 * bosses that are still alive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// クイズのオブジェクトなどを一箇所にまとめたもの.
/// 継承先でマネージャ等が必要なものを読み込む.
/// そのあと、このRequestMainを呼ぶ
/// </summary>
[SerializeField]
public class RaidQuizQTEBase : CustomBehaviour
{
    // Z方向は、カメラにめり込まないよう少し手前にオフセット.
    public const float UI_OFFSET_Z = -30f;

    // 制限時間のデフォルト値.
    public const float DEFAULT_TIME_LIMIT = 10.00f;

    // 制限時間ビジュアル用ゲージのデフォルト値.
    public const float DEFAULT_TIMEBAR_WIDTH = 16f;

    // スプライトにした時の長さ.
    public const float SPRITE_TIMEBAR_WIDTH = 300f;

    // クイズ開始時のBGM減衰までにかかる時間.
    public const float BGM_FADEOUT_TIME = 3f;

    // クイズ開始時のBGM減衰値.
    public const float BGM_FADEOUT_VOLUME = 0.2f;

    // クイズ開始時のBGMフェード再開時間.
    public const float BGM_FADEIN_TIME = 1f;

    // 秒数変動したときの、BGM再生速度用変動値.
    public const float BGM_CHANGE_PITCH_VALUE = 0.3f;

    // BGM再生速度が変動するまでの時間.
    public const float BGM_CHANGE_PITCH_TIME = 1.2f;

    // UIエフェクトアニメーションを再生する速度.
    public const float UI_EFFECT_ANIMATION_SPEED = 1.2f;

    // クイズ解答通知後、他のメンバーの解答結果を待つ時間.
    public const float AFTER_SYNCANSWER_WAIT_TIME = 0.5f;

    // 手札の退避座標位置.
    public const float DECK_HIDE_LOCALPOS_Y = -550f;

    // 手札の移動不正解時の座標位置.
    public const float DECK_INCORRECT_LOCALPOS_Y = -50f;

    // 演出が始まるまでの何秒経ったらスロー再生開始するかの時間.
    public const float DEFAULT_START_SLOW_TIME = 1.2f;

    // クイズ発動後からスローにする時の、エネミーやカメラの動作速度値.
    public const float DEFAULT_SLOW_RATE = 0.05f;

    // スクリーン全体をグレースケールにする時がスローになるまでの残り時間長割合値.
    public const float SCREEN_GRAYOUT_START_RATE = 0.98f;

    // 同期演出が発動可能となる残り時間.
    public const float SYNC_START_TIME_LIMIT = 10f;

    // ------------------------------------ Inspector 表示一覧 ------------------------------------

    // UIキャンバス＆カメラ位置のオブジェクト.
    [SerializeField]
    protected GameObject m_uiPanel;

    // 問題文テキスト
    [SerializeField]
    protected SysFontText m_questionText;

    // 解答ウィンドウパネルオブジェクト.
    [SerializeField]
    protected GameObject m_window;

    // 正解エフェクト.
    [SerializeField]
    protected GameObject m_effectCorrect;

    // 間違いエフェクト.
    [SerializeField]
    protected GameObject m_effectIncorrect;

    // 制限時間ビジュアルバーオブジェクト.
    [SerializeField]
    protected GameObject m_timeBar;

    // 制限時間テキスト表示ウィンドウオブジェクト.
    [SerializeField]
    protected SysFontText m_timeDigit;

    // 左側背景スプライト
    [SerializeField]
    protected exSprite m_leftBGSprite;

    // 右側背景スプライト
    [SerializeField]
    protected exSprite m_rightBGSprite;

    // ------------------------------------ Inspector 表示一覧ここまで ------------------------------------

    // エネミーコントローラの参照.
    protected RaidEnemy m_raidEnemy;

    // 演出対象以外のレイドボスユニット。
    protected Enemy[] m_raidOtherEnemys;

    // 使用しているカメラ参照.
    protected CameraController m_cameraController;

    // ぼかしエフェクト参照.
    protected RaidQuizEffectBlur m_customBlur;

    // レイド専用サウンド.
    protected RaidSound m_raidSound;

    // 制限時間用ゲージの参照.
    protected exSprite m_spriteTimeBar;

    // UIウィンドウアニメーション.
    protected Animation m_animPanel;

    // クイズデータ.
    protected QuizData m_quizData;

    // クイズ結果.
    protected RESULT m_quizResult;

    // 制限時間
    protected float m_currentTime;

    // スローになる残り時間タイマー
    protected float m_sceneEffectTimer;

    // 解答ウィンドウが表示されているか？
    protected bool m_isShowAnswerWindow;

    // スクリーンのグレースケール演出リクエストはした？
    protected bool m_isRequestedScreenGrayout;

    // クイズ番号
    protected int m_quizIndex;

    // 誰かが解答を選んだ事がある？
    protected bool m_isAnswerLeastOnce;

    // ポストエフェクト(ぼかし・グレースケール)を有効にするか
    protected bool m_isValidPostEffect;

    // スロー時効果音ハンドル
    protected int m_seHandleSlow = -1;
    // カウントダウン効果音ハンドル
    protected int m_seHandleLoopCountDown = -1;
    // スロー演出中に再生するベース効果音ハンドル
    protected int m_seHandleLoopSlowBass = -1;

    // 退避させたデッキ座標
    protected Vector3 m_backupDeckPosition = Vector3.zero;
    // 演出開始までの何秒経ったか
    protected float m_slowStartTime = DEFAULT_START_SLOW_TIME;
    // クイズ発動後のスロー再生速度値.
    protected float m_slowRate = DEFAULT_SLOW_RATE;
    // 制限時間値.
    protected float m_timeLimit = 10f;
    // MultiCommand終了後にBgm再生速度を動的変更するのか.
    protected bool m_isChangeBgmPitch = true;
    // アイドルモーションを有効にするのか？
    protected bool m_isEnableIdleMotion = true;

    // 派生クラスで、使用する用途毎にEnumを切り替える.--------
    public enum Function
    {
        None = 0,
        Main,
    }
    // -----------------------------------------------------

    // クイズの結果を判定
    public enum RESULT
    {
        None = 0,    // 不成立
		Correct,     // 正解
        Incorrect,   // 不正解
        NotAnswer,   // 未回答
        /// <summary>
        /// ERROR is -1, so it sits outside the range of the other results, which count up from None
        /// = 0.
        /// </summary>
        ERROR = -1,  // 出題できない
    }

    // ---OnDestroy----
    // 解放処理
    // ----------------
    void OnDestroy()
    {
        // クイズアタック中のあとで予期しない時に存在していたら削除する
        DetachCustomBlur();

        // RaidSound lives on its own GameObject created in Awake, so that whole object is
        // destroyed here rather than just the component.
        if (m_raidSound != null)
        {
            Destroy(m_raidSound.gameObject);
            m_raidSound = null;
        }
    }

    // 初期化処理
    protected override void Awake()
    {
        // The base Awake runs first, because CachedTransform is read just below.
        base.Awake();

        // -------------------------------------
        // Ｚオフセット考慮カメラ位置に調整する
        // -------------------------------------
        {
            GameObject battleUI = EL_Singleton<GameManager>.I.battleUI;
            Transform transform = CachedTransform;
            transform.parent = battleUI.transform;
            // Parenting resets the local position, which is then forced to z = -30 so the quiz UI
            // sits in front of the battle UI.
            transform.localPosition = new Vector3(0, 0, UI_OFFSET_Z);
        }
        {
            // デフォルトで表示してないオブジェクトをオフにします.
            m_uiPanel.SetActive(false);
            m_window.SetActive(false);

            if (m_effectCorrect != null)
            {
                m_effectCorrect.SetActive(false);
            }

            if (m_effectIncorrect != null)
            {
                m_effectIncorrect.SetActive(false);
            }

            m_spriteTimeBar = m_timeBar.GetComponent<exSprite>();
            m_spriteTimeBar.width = DEFAULT_TIMEBAR_WIDTH;
            // The bar's sprite width stays at 16, and the x scale sets its visible length: 16 ×
            // 18.75 = 300, which matches SPRITE_TIMEBAR_WIDTH when the bar is full.
            // RefreshQuizTime uses the same factor.
            m_timeBar.transform.localScale = new Vector3(18.75f, 1f, 1f);

            // フレーム値0スタートです.
            m_currentTime = 0f;
            m_sceneEffectTimer = 0f;

            // 解答ウィンドウテキストの初期化
            m_questionText.Text = string.Empty;

            // アニメーション参照取得
            m_animPanel = m_uiPanel.animation;

            // 使用されているカメラコントローラ参照取得
            m_cameraController = EL_Singleton<QuizManager>.I.GetRaidCameraController();

            // レイド専用SEマネージャ取得
            GameObject raidSoundObj = new GameObject("RaidSound");
            // This instance owns the new RaidSound object, and OnDestroy removes it.
            m_raidSound = raidSoundObj.AddComponent<RaidSound>();
        }
    }

    // クイズを開始する為の処理 (第１引数 ... 演出対象のボスを渡す、第２引数 ... 発動対象ではないボス全員、第３引数以降 ... 通信クイズから受け取ったパラメータ値)
    public virtual void RequestMain(Enemy enemy, Enemy[] otherEnemys, float slowStartTime, float slowRate, int timeLimit, int quizIndex, bool isChangeBgmPitch, bool isValidPostEffect, bool isEnableIdleMotion)
    {
        // A null enemy leaves m_raidEnemy unchanged. Later helpers such as ValidateScreenGrayOut
        // read m_raidEnemy without a null check.
        if (enemy != null)
        {
            m_raidEnemy = enemy.RaidEnemyCtrl;
        }

        // 他のボスもアニメーション演出出来るようにする
        if (otherEnemys != null)
        {
            m_raidOtherEnemys = otherEnemys;
        }

        m_slowStartTime = slowStartTime;
        // A non-positive slow rate falls back to 0.05, because SetupDeltaRate would ignore zero or
        // negative rates anyway.
        m_slowRate = slowRate > 0f ? slowRate : DEFAULT_SLOW_RATE;
        m_timeLimit = timeLimit;
        m_quizIndex = quizIndex;
        m_isChangeBgmPitch = isChangeBgmPitch;
        m_isValidPostEffect = isValidPostEffect;
        // m_sceneEffectTimer starts at the 10-second sync window; m_currentTime is not set here
        // and stays 0 from Awake.
        m_sceneEffectTimer = SYNC_START_TIME_LIMIT;
        m_isEnableIdleMotion = isEnableIdleMotion;

        // タブレットである場合は、背景を水平方向に若干はみ出させる
        if (m_leftBGSprite != null && m_rightBGSprite != null)
        {
            AdjustWideTabletResolution(m_leftBGSprite, m_rightBGSprite);
        }

        // This must run after m_quizIndex is assigned above, because it uses that index to select
        // the question.
        SetupQuizData();

        EL_Singleton<QuizManager>.I.SendStartQteData();
        // Switching to Main is done last so that Func_Main first runs with the quiz data and all
        // parameters in place.
        RequestFunction((int)Function.Main);
    }

    protected virtual void Update()
    {
        // Only Function.Main is handled; with None or any other value, Update does nothing.
        switch ((Function)GameFunction)
        {
            case Function.Main: Func_Main(); break;
        }
    }

    protected virtual void Func_Main() { }

    // メンバーが全員クイズを開始完了しているかをチェックします。
    // 完了していたら、true を返却します。
    protected bool CheckSyncStartQuiz()
    {
        RaidManager raidManager = EL_Singleton<RaidManager>.GetInstance();

        // Without a RaidManager, for example outside a raid, the start is treated as synced. An
        // empty member list also returns true.
        if (raidManager == null)
        {
            return true;
        }

        raidManager.UpdateStartQteSyncList();
        List<RaidMemberStartQteData> list = raidManager.StartQteSyncList;

        foreach (RaidMemberStartQteData data in list)
        {
            // 誰か一人でも完了していなければ、false を返す。
            if (data.isFinish == false)
            {
                return false;
            }
        }

        return true;
    }

    // カウントダウン効果音が既に再生中でない限り、再生する
    protected void PlayCountDownSE()
    {
        // Nothing starts while the slow SE is still playing. Once the countdown handle is set it
        // is never reset here, so both loops start at most once per instance.
        if (m_raidSound.IsPlayingSE(m_seHandleSlow))
        {
            return;
        }

        if (m_seHandleLoopCountDown != -1)
        {
            return;
        }

        m_seHandleLoopCountDown = m_raidSound.PlaySE(SoundManager.SE.RaidQuizCountDown, true, 0f);
        // The count-down and slow-bass loops start together; the bass uses 0.5 as its third
        // argument while the count-down uses 0.
        m_seHandleLoopSlowBass = m_raidSound.PlaySE(SoundManager.SE.RaidQuizSlowBass, true, 0.5f);
    }

    // カメラ情報に対して、クイズ周りの画面フラッシュ＆部分ぼかしエフェクトスクリプトをアタッチする
    protected void AttachCustomBlur()
    {
        // ポストエフェクトが無効であれば、はじく
        if (!m_isValidPostEffect)
        {
            // With post effects off, m_customBlur stays null, so ValidateScreenGrayOut and
            // DetachCustomBlur also do nothing.
            return;
        }

        Camera camera = EL_Singleton<GameManager>.I.BattleCamera;

        if (camera != null)
        {
            // シェーダー参照取得
            Shader customShader = Shader.Find("Raid/MotionBlur");

            // If the shader is missing, nothing is attached and m_customBlur keeps its previous
            // value.
            if (customShader != null)
            {
                RaidQuizEffectBlur customBlur = camera.gameObject.AddComponent<RaidQuizEffectBlur>();

                if (customBlur != null)
                {
                    customBlur.shader = customShader;
                }

                m_customBlur = customBlur;
            }
        }
    }

    // カメラ情報に対して、クイズ周りの画面フラッシュ＆部分ぼかしエフェクトスクリプトをデタッチする
    protected void DetachCustomBlur()
    {
        if (m_customBlur != null)
        {
            // Only the component is destroyed, and the camera object stays. OnDestroy calls this
            // so the effect does not outlive the quiz.
            Destroy(m_customBlur);
        }
    }

    // スクリーンをグレースケールにする
    protected void ValidateScreenGrayOut(float grayOutRate = 1f)
    {
        // The grayout is a one-shot: once requested, later calls return at once.
        if (m_isRequestedScreenGrayout)
        {
            return;
        }

        // グレースケール有効フラグを切っています
        if (!m_isValidPostEffect)
        {
            return;
        }

        // 再生中アニメーションの経過割合が一定の値以上になったか、演出開始アニメーションが再生されていないのなら
        if (m_raidEnemy.NormalizedNowAnimationLength >= SCREEN_GRAYOUT_START_RATE || m_raidEnemy.IsPlayingSpAtkStartAnimation() == false)
        {
            // The flag is set only when a blur exists, so without it every later call rechecks the
            // condition and still does nothing.
            if (m_customBlur != null)
            {
                m_customBlur.grayOutRate = grayOutRate;

                InvokeScreenFlash();

                m_isRequestedScreenGrayout = true;
            }
        }
    }

    // 画面をフラッシュさせる処理
    protected void InvokeScreenFlash()
    {
        GameObject gameObject = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/InternalFadePlane"));
        Transform transform = gameObject.transform;
        transform.parent = EL_Singleton<EX2D_GUIController>.GetInstance().transform;
        // The fade plane is placed under the 2D GUI controller at local z 560 with its rotation
        // reset.
        transform.localPosition = new Vector3(0, 0, 560);
        transform.localRotation = Quaternion.identity;

        RaidInternalFader internalFader = gameObject.GetComponent<RaidInternalFader>();
        internalFader.RequestStartEffect(Color.white, BGM_FADEOUT_VOLUME, 0.1f, BGM_FADEOUT_VOLUME);
    }

    // クイズ用に、残り時間ゲージと数値を減らす処理です。
    protected bool UpdateQuizTime()
    {
        // シーンデルタタイム値を使用しない.
        m_currentTime -= Time.unscaledDeltaTime;

        // CheckTimeUp clamps a negative time to 0 before the refresh, so a timeout shows "0.00"
        // and an empty bar rather than a negative value.
        bool isFinishQuiz = CheckTimeUp();

        RefreshQuizTime();

        return isFinishQuiz;
    }

    // クイズ用のタイム反映
    protected void RefreshQuizTime()
    {
        m_timeDigit.Text = m_currentTime.ToString("f2");
        m_spriteTimeBar.width = DEFAULT_TIMEBAR_WIDTH;
        // The bar scale is the remaining fraction times 18.75; for example, 5 of 10 seconds gives
        // 9.375, which is half of the 300-unit full bar.
        m_timeBar.transform.localScale = new Vector3((m_currentTime / m_timeLimit) * 18.75f, 1f, 1f);
    }

    // 残り時間が０になったか確認
    protected bool CheckTimeUp()
    {
        bool isFinishQuiz = false;

        if (m_currentTime <= 0f)
        {
            m_currentTime = 0f;
            isFinishQuiz = true;
        }

        return isFinishQuiz;
    }

    /// <summary>
    /// 自分の画面を動かしている演出のdeltaTime値を上書きします。
    /// これでスロー演出等をあわせます。
    /// </summary>
    protected void SetupDeltaRate(float rate)
    {
        // Rates of zero or below are ignored, and rates above 1 are capped, so this can only slow
        // the scene or restore normal speed.
        if (rate <= 0f)
        {
            return;
        }

        rate = Mathf.Min(rate, 1f);

        // The other bosses are updated only inside this block, so with no target boss they keep
        // their current rate.
        if (m_raidEnemy != null)
        {
            m_raidEnemy.SetupDeltaTimeRate(rate);

            // エネミーも動作速度を結び付ける
            SetupOtherEnemysDeltaTimeRate(rate);
        }

        if (m_cameraController != null)
        {
            m_cameraController.SetAnimationSpeed(rate);
        }

        BattleField battleField = EL_Singleton<BattleField>.GetInstance();

        if (battleField != null)
        {
            battleField.CurrentRaidMap.SetEffectDeltaRate(rate);
        }

        QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();

        if (quizManager != null)
        {
            quizManager.SetRaidMemberAnimationRate(rate);
        }
    }

    protected void InvokeUIEffectSpQuizStartLabel()
    {
        RaidEnemy raidEnemy = m_raidEnemy;

        if (raidEnemy == null)
        {
            return;
        }

        // This does nothing when no target boss is set, and in that case the flash SE is also
        // skipped.
        raidEnemy.InvokeCounterChanceUIEffect();
        m_raidSound.PlaySE(SoundManager.SE.RaidQuizFlash, false, 0f);
    }

    // UIエフェクトを表示する処理 (正解)
    protected virtual void InvokeUIEffectCorrect()
    {
        // UIエフェクト再生
        if (m_effectCorrect != null)
        {
            // The speed is set before Play so that every clip runs 1.2 times faster from its first
            // frame.
            SetUIEffectAnimationSpeed(m_effectCorrect.animation, UI_EFFECT_ANIMATION_SPEED);
            m_effectCorrect.SetActive(true);
            m_effectCorrect.animation.Play();
        }

        // 効果音再生
        SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
        soundManager.PlaySE(SoundManager.SE.OK_1, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
    }

    // UIエフェクトを表示する処理 (不正解)
    protected void InvokeUIEffectIncorrect()
    {
        // UIエフェクト再生
        if (m_effectIncorrect != null)
        {
            SetUIEffectAnimationSpeed(m_effectIncorrect.animation, UI_EFFECT_ANIMATION_SPEED);
            m_effectIncorrect.SetActive(true);
            m_effectIncorrect.animation.Play();
        }

        // 効果音再生
        SoundManager soundManager = EL_Singleton<SoundManager>.GetInstance();
        soundManager.PlaySE(SoundManager.SE.NG, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
    }

    // 指定したアニメーションの全クリップの再生速度を指定した値にします
    protected void SetUIEffectAnimationSpeed(Animation anim, float speed)
    {
        if (anim != null)
        {
            // Enumerating an Animation yields one AnimationState per clip, so every clip gets the
            // same speed.
            foreach (AnimationState state in anim)
            {
                state.speed = speed;
            }
        }
    }

    // 正解・不正解エフェクトのアニメーションを再生中なのかを確認
    protected bool IsPlayingAnswerEffect()
    {
        // 正解エフェクトが表示中なら、そのアニメーションの再生状態を返す
        if (m_effectCorrect != null && m_effectCorrect.activeSelf)
        {
            // The correct-answer effect is checked first; while it is active, the incorrect
            // effect's state is not looked at.
            return m_effectCorrect.animation.isPlaying;
        }

        if (m_effectIncorrect != null && m_effectIncorrect.activeSelf)
        {
            return m_effectIncorrect.animation.isPlaying;
        }

        return false;
    }

    // 選択解答は正解なのか？
    protected virtual bool CheckCorrectStatus()
    {
        // The base answer checks return fixed values: correct, no other member's final answer, and
        // all members finished. Derived classes override them to give real results.
        bool isMember = true;

        return isMember;
    }

    // クイズを回答し終わったメンバーが自分以外で発生した場合
    protected virtual bool CheckReceiveMemberFinalAnswer()
    {
        bool isMember = false; // 自分以外のメンバーも解答を終えた時は true, 違うのなら false

        return isMember;
    }

    // ほかのメンバー全員がクイズを回答し終わっているか
    protected virtual bool CheckAllMemberFinished()
    {
        bool isMember = true;  // 他のメンバーも全員がクイズを回答し終わったかどうか？ 回答完了時は true, 違うのなら false

        return isMember;
    }

    // クイズデータを読み込む
    protected virtual void SetupQuizData()
    {
        // ここでクイズデータ取得する.

        ArrayList quizDataArray = EL_Singleton<GameManager>.I.GetCoopQuizDataList();
        // m_quizIndex must be a valid index into the co-op list; ArrayList throws
        // ArgumentOutOfRangeException otherwise, and the cast throws if the entry is not a
        // QuizData.
        QuizData quizData = (QuizData)quizDataArray[m_quizIndex];
        m_quizData = quizData;
        // The text is rewritten on the shared QuizData object itself. A repeat call is harmless
        // because no "@@" remains after the first one.
        quizData.text = quizData.text.Replace("@@", "\n"); // 改行は "@@" で取得可能なの @@ を普通の改行コードに変更
    }

    // UIウィンドウオブジェクトの初期化
    protected virtual void InitializeDispObject()
    {
        // オブジェクトなどを初期化する関数などに使ってください.

        if (m_effectCorrect != null)
        {
            m_effectCorrect.SetActive(false);
        }

        if (m_effectIncorrect != null)
        {
            m_effectIncorrect.SetActive(false);
        }

        if (m_window != null)
        {
            m_window.SetActive(false);
        }

        if (m_uiPanel != null)
        {
            m_uiPanel.SetActive(false);
        }
    }

    // クイズスタートの合図の時に、残りの手札を邪魔しないようにデッキを退避する
    protected void HideDeck()
    {
        DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();

        // The position is saved before the tween starts, so it records where the deck was before
        // it was hidden.
        m_backupDeckPosition = deckManager.transform.localPosition;

        // 脱出カードは元のスケールを持っていて、デッキの縦位置を下げても見た目上残っているのが気になるので退避
        Card card = deckManager.GetEscapeCard();

        if (card != null)
        {
            card.transform.localScale = Vector3.zero;
        }

        // デッキオブジェクトを再生速度を考えず素朴に下げる
        iTween.MoveTo(deckManager.gameObject, iTween.Hash("y", DECK_HIDE_LOCALPOS_Y, "islocal", true, "time", BGM_FADEOUT_VOLUME, "easetype", iTween.EaseType.linear, "oncomplete", "OnCompleteHideDeck", "oncompletetarget", this.gameObject));
    }

    // デッキの退避が完了した時に、解答受付ウィンドウを退避させる
    protected void OnCompleteHideDeck()
    {
        QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();

        if (quizManager != null)
        {
            quizManager.HideAnswerWindow(); // 解答受付ウィンドウを退避
        }
    }

    // デッキを表示する
    protected void ShowDeck(float moveLocalPosY, float finishTime, string callBackMoveComplete = "dummy")
    {
        DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
        // callBackMoveComplete is a method name that iTween looks up on this object; passing
        // "OnCompleteShowDeck" opens the answer window when the move ends.
        iTween.MoveTo(deckManager.gameObject, iTween.Hash("y", moveLocalPosY, "islocal", true, "time", finishTime, "oncomplete", callBackMoveComplete, "oncompletetarget", this.gameObject, "easetype", iTween.EaseType.linear));
    }

    protected void OnCompleteShowDeck()
    {
        QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();

        if (quizManager != null)
        {
            quizManager.ShowAnswerWindow(); // 解答受付ウィンドウを起動
        }

        // The flag is set even when no QuizManager exists, so it means the deck finished showing,
        // not that the window really opened.
        m_isShowAnswerWindow = true;
    }

    // 問題文テキストのアニメーション
    protected virtual void PlayQuestionTextAnimation()
    {
        string quizText = m_quizData.text;

        // 一文字表示
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", quizText.Length, "time", quizText.Length * DEFAULT_SLOW_RATE, "easetype", iTween.EaseType.linear, "onupdate", "OnUpdateText"));
    }

    // 一文字再生で呼ばれるメソッド
    protected void OnUpdateText(float val)
    {
        // The float value is truncated, so a character appears only once val passes its whole
        // number; at the end, val equals Length and the full text is shown.
        m_questionText.Text = m_quizData.text.Substring(0, (int)val);
    }

    // 解答の結果を指定する
    protected void SetQuizResult(RESULT result)
    {
        m_quizResult = result;
    }

    // クイズの結果を返却
    public RESULT GetQuizResult()
    {
        return m_quizResult;
    }

    // 演出対象以外のボスに演出開始を依頼する
    protected void RequestActionOtherEnemysSpAtkStart()
    {
        // A null or empty array of other bosses makes each of these per-boss helpers return
        // without doing anything.
        if (IsValidRaidOtherEnemysArray() == false)
        {
            return;
        }

        for (int cnt = 0; cnt < m_raidOtherEnemys.Length; cnt++)
        {
            RaidEnemy raidEnemy;

            // Null, dead or controller-less bosses are skipped one by one, so the rest still
            // receive the request.
            if (TryGetRaidEnemyController(m_raidOtherEnemys[cnt], out raidEnemy))
            {
                raidEnemy.RequestActionSpAtkStart(false);
            }
        }
    }

    // 演出対象以外のボスに正解演出を依頼する
    protected void RequestActionOtherEnemysSpAtkCorrect()
    {
        if (IsValidRaidOtherEnemysArray() == false)
        {
            return;
        }

        for (int cnt = 0; cnt < m_raidOtherEnemys.Length; cnt++)
        {
            RaidEnemy raidEnemy;

            if (TryGetRaidEnemyController(m_raidOtherEnemys[cnt], out raidEnemy))
            {
                raidEnemy.RequestActionSpAtkCorrect(false);
            }
        }
    }

    // 演出対象以外のボスに不正解演出を依頼する
    protected void RequestActionOtherEnemysSpAtkIncorrect()
    {
        if (IsValidRaidOtherEnemysArray() == false)
        {
            return;
        }

        for (int cnt = 0; cnt < m_raidOtherEnemys.Length; cnt++)
        {
            RaidEnemy raidEnemy;

            if (TryGetRaidEnemyController(m_raidOtherEnemys[cnt], out raidEnemy))
            {
                raidEnemy.RequestActionSpAtkIncorrect(false);
            }
        }
    }

    // 演出対象以外のボスのアニメーション動作を依頼する
    protected void RequestOtherEnemysPlayAnimation(RaidBaseCharacter.AnimationType animType)
    {
        if (IsValidRaidOtherEnemysArray() == false)
        {
            return;
        }

        for (int cnt = 0; cnt < m_raidOtherEnemys.Length; cnt++)
        {
            RaidEnemy raidEnemy;

            if (TryGetRaidEnemyController(m_raidOtherEnemys[cnt], out raidEnemy))
            {
                raidEnemy.PlayAnimation(animType);
            }
        }
    }

    // 演出対象以外のボスに、同じ再生速度にしてもらう
    protected void SetupOtherEnemysDeltaTimeRate(float rate)
    {
        if (IsValidRaidOtherEnemysArray() == false)
        {
            return;
        }

        for (int cnt = 0; cnt < m_raidOtherEnemys.Length; cnt++)
        {
            RaidEnemy raidEnemy;

            if (TryGetRaidEnemyController(m_raidOtherEnemys[cnt], out raidEnemy))
            {
                raidEnemy.SetupDeltaTimeRate(rate);
            }
        }
    }

    // エネミーボス配列群が、正式な値になっているのかどうか
    protected bool IsValidRaidOtherEnemysArray()
    {
        if (m_raidOtherEnemys == null || m_raidOtherEnemys.Length <= 0)
        {
            return false;
        }

        return true;
    }

    // 生存しているエネミーから RaidEnemy コントローラを参照取得
    protected bool TryGetRaidEnemyController(Enemy enemy, out RaidEnemy raidCtl)
    {
        raidCtl = null;

        if (enemy == null)
        {
            return false;
        }

        // A dead boss yields false even if it still has a controller.
        if (enemy.IsRaidEnemyDead())
        {
            return false;
        }

        raidCtl = enemy.RaidEnemyCtrl;

        if (raidCtl == null)
        {
            return false;
        }

        return true;
    }

    // 高解像度端末の時に背景スプライトの横幅を調整する
    protected void AdjustWideTabletResolution(exSprite leftBG, exSprite rightBG)
    {
        // Only the 4:3 Android screen type is adjusted: both backgrounds are widened by 1.2, the
        // right one mirrored with a negative x scale, and each is offset outward by 194.
        if (Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_4_3)
        {
            leftBG.scale = new Vector2(1.2f, 1.0f);
            leftBG.offset = new Vector2(-194.0f, 0.0f);
            rightBG.scale = new Vector2(-1.2f, 1.0f);
            rightBG.offset = new Vector2(194.0f, 0.0f);

            AdjustUIPanelAndAnswerWindowPos();
        }
    }

    // UIウィンドウ＆解答ウィンドウを上に移動させて高解像度画面側の見栄えを良くします
    protected void AdjustUIPanelAndAnswerWindowPos()
    {
        // UIパネルを高解像度だと下に若干はみ出すため、上にあげる
        if (m_uiPanel != null)
        {
            Vector3 modifyPos = m_uiPanel.transform.localPosition;
            // Both objects are raised 25 units relative to their current positions, so calling
            // this twice lifts them by 50.
            modifyPos.y += 25f;
            m_uiPanel.transform.localPosition = modifyPos;
        }

        // 解答ウィンドウを高解像度だと下に若干はみ出すため、上にあげる
        if (m_window != null)
        {
            Vector3 modifyPos = m_window.transform.localPosition;
            modifyPos.y += 25f;
            m_window.transform.localPosition = modifyPos;
        }
    }
}
