/*
 * A true/false (maru/batu) quiz on Quiz.Base that holds a list of quizzes and judges the one at
 * m_nowQuizIndex. Setup stores the list, AddSelectID records the pressed button as id 1 or 2, and
 * GetCorrectState compares that id with the integer parsed from the current quiz's first answer
 * string. SaveResult adds a quiz log entry and a treasure result for the answered quiz and saves
 * player status when required. PlayCollect and PlayIncorrect freeze the buttons and time bar, run
 * the button tweens, and play the effect animation and sound.
 */
namespace Quiz
{
    using System; // Action
    using System.Collections.Generic; // List<>

    using UnityEngine;                                  // UnityEngine

    /// <summary>
    /// マルバツクイズ用
    /// </summary>
    public class YesNo : Quiz.Base
    {
        // Const 変数 ------------------------------------
        private const float INVOKE_STATE_TIME = 0.5f;               // 答え出現にかかる時間
        private const float INCORRECT_STATE_TIME = 0.0f;            // 間違い演出を入れる場合の待ち時間
        private const float CORRECT_TIME = 0.2f;                    // 正解演出にかかる時間
        private const float CORRECT_REMAINQUIZ_TIME = 1.0f;         // 残りクイズありの時の正解演出の時間
        private const float INCORRECT_TIME = 1.5f;                  // 間違い演出にかかる時間
        private const int INVALID_ID = -1;                          // 不正な数値　正解idとして使用しない場合などに使用
        private const int MARU_ID = 1;                              // まるのid
        private const int BATU_ID = 2;                              // ばつのid

        private const float INVOKE_SCALE_TIME = 0.5f;               // 出現アニメーションの時間
        private const float MOVE_BUTTON_TIME = 0.1f;                // ボタン移動アニメーションの時間
        private const float COLOR_BUTTON_TIME = 0.1f;               // 不正解の時にボタンを暗くするアニメーションの時間
        private const float RESET_BUTTON_TIME = 0.1f;               // 正解時にボタンをもとに戻すアニメーションの時間

        /// <summary>
        /// クイズ制限時間の既定値（過去ログ参照行為を避けるためのもの）
        /// </summary>
        private const float DEFAULT_QUIZ_LIMIT_TIME = 20f;

        private const float REMAIN_QUIZ_SEIKAI_TIMESCALE = 2.0f;    // 残りクイズありの場合の正解演出の倍速している倍率

        private const float KEY_OFFSET_X = 50f;                     // 鍵の座標オフセット値

        // 変数 ------------------------------------------
        private int answerCount = 0;                                // 正答数
        private int quizCount = 0;                                  // 解答回数

        // Inspector
        [SerializeField]
        private GameObject m_panel = null;                          // 問題文の背景のオブジェクト
        [SerializeField]
        private SysFontText m_questionText = null;                  // 問題文が表示されるテキスト情報
        [SerializeField]
        private GameObject m_window = null;                         // ウィンドウ全体
        [SerializeField]
        private GameObject m_seikai = null;                         // 正解演出のワクワーク
        [SerializeField]
        private GameObject m_fuseikai = null;                       // 不正解演出のワクワーク
        [SerializeField]
        private SysFontText m_difficultyText = null;                // ウィンドウ左下の難易度テキスト
        [SerializeField]
        private SysFontText m_genreText = null;                     // ウィンドウ右下のジャンルテキスト
        [SerializeField]
        private GameObject m_timeBar = null;
        [SerializeField]
        private exSprite m_timeBarExSprite = null;

        [SerializeField]
        private SysFontText m_timeDidit = null;

        [SerializeField]
        private BoxCollider m_maruButtonCollider = null;            // まるボタンの当たり判定
        [SerializeField]
        private BoxCollider m_batuButtonCollider = null;            // ばつボタンの当たり判定

        [SerializeField]
        private exSpriteBorder m_maruButtonSprite = null;           // まるボタンのスプライトのBorder
        [SerializeField]
        private exSprite m_maruButtonMarkSprite = null;             // まるボタンの記号のスプライト
        [SerializeField]
        private exSprite m_maruButtonHighLightSprite = null;        // まるボタンのハイライトのスプライト
        [SerializeField]
        private exSpriteBorder m_batuButtonSprite = null;           // ばつボタンのスプライトのBorder
        [SerializeField]
        private exSprite m_batuButtonMarkSprite = null;             // ばつボタンの記号のスプライト
        [SerializeField]
        private exSprite m_batuButtonHighLightSprite = null;        // ばつボタンのハイライトのスプライト
        [SerializeField]
        private exSprite m_leftBGSprite = null;                     // ウィンドウ下左部分の黒背景のスプライト
        [SerializeField]
        private exSprite m_rightBGSprite = null;                    // ウィンドウ下右部分の黒背景のスプライト


        [SerializeField]
        private Transform m_keyIconRoot = null;                     //!< 鍵表示位置

        private int m_currentSelectStateBit = 0;                    // 現在の選択状態のビット

        private static readonly Color COLOR_GREY = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        private bool m_isForceCorrect = false;                      //強制正解フラグ

        // 問題数 多問仕様用
        private List<QuizData> m_quizDataList;                      // 複数問題実装用
        /// <summary>
        /// Index into m_quizDataList of the quiz being judged; GetNowQuizData and GetRemainQuizNum
        /// read it.
        /// </summary>
        private int m_nowQuizIndex = 0;                             // 今みてるクイズ
        /// <summary>
        /// 0 means no button pressed yet, so GetCorrectState returns Unsettled; 1 and 2 match
        /// MARU_ID and BATU_ID.
        /// </summary>
        private int m_selectButtonId = 0;                           // 選択したボタンのID

        #region Animation
        // アニメーション用
        private Vector3 m_defaultMaruButtonPos = new Vector3();     // デフォルトのまるボタンのポジション
        private Vector3 m_defaultBatuButtonPos = new Vector3();     // デフォルトのばつボタンのポジション

        GameObject m_raidGhostViewObject = null;                    // レイドゴーストイメージ
        #endregion

        #region QuizBase methods

        /// <summary>
        /// ウィンドウが出た時の処理
        /// </summary>
        public override void EnterAnswers()
        {

        }

        /// <summary>
        /// ウィンドウを閉じる時の処理
        /// </summary>
        public override void EscapeAnswers()
        {
        }


        /// <summary>
        /// クイズ開始時処理
        /// </summary>
        public override void OnEntry()
        {
        }

        /// <summary>
        /// 回答した瞬間の処理
        /// </summary>
        public override void OnAnswer(bool is_collect)
        {
        }

        /// <summary>
        /// 終了時間になった時の処理
        /// </summary>
        public override void OnTimeUp()
        {
        }
        #endregion


        #region 外部から呼べる便利メソッド

        /// <summary>
        /// マルバツクイズの問題を設定
        /// </summary>
        /// <param name="data">クイズデータ</param>
        public override void Setup(QuizData data)
        {
            // Wraps the single quiz in a one-element list so single and multiple setups share the
            // list path.
            List<QuizData> setupList = new List<QuizData>();
            setupList.Add(data);
            Setup(setupList);
        }

        /// <summary>
        /// マルバツクイズの多問用の問題を設定
        /// </summary>
        /// <param name="quizDataList">クイズリスト</param>
        public void Setup(List<QuizData> quizDataList)
        {
            // Keeps the caller's list reference, and m_nowQuizIndex is not reset here.
            m_quizDataList = quizDataList;
        }


        /// <summary>
        /// 解答を設定
        /// </summary>
        /// <param name="select_id">解答ID</param>
        public override bool AddSelectID(int select_id)
        {
            // the answers Answer1 (maru) and Answer2 (batu) select 0 and 1 (Base.OnAnswerPressed): the buttons' ids
            m_selectButtonId = select_id + 1;
            // Always accepts the choice; a later call overwrites the earlier one.
            return true;
        }
        #endregion

        #region Quiz.Base implement

        /// <summary>
        /// 正解情報を外に教える
        /// </summary>
        public override void Correct()
        {
        }

        /// <summary>
        /// 間違い情報を外に教える
        /// </summary>
        public override void Incorrect()
        {
        }

        /// <summary>
        /// クイズのスクリーンショット上で、取るべきオブジェクトを返す
        /// </summary>
        override public List<GameObject> GetSSAnswerTargetList()
        {
            return null;
        }

        /// <summary>
        /// 解答全体数
        /// </summary>
        override public int GetActiveAnswersNum()
        {
            return 0;
        }

        /// <summary>
        /// 正解数
        /// </summary>
        override public int GetCorrectAnswersNum()
        {
            return 0;
        }

        /// <summary>
        /// タップ可能な答えをスクリーンショットで押した時でコールバック
        /// </summary>
        override public void OnSS_Answer_CallBack()
        {

        }

        /// <summary>
        /// タップ可能な答えをスクリーンショットで押した時でコールバック、カットイン
        /// </summary>
        override public void OnSS_AnswerCut_CallBack()
        {

        }
        #endregion

        /// <summary>
        /// クイズ画面表示中のメニューボタンが押された時
        /// </summary>
        public override void OnMenuPressed()
        {
        }


        /// <summary>
        /// 正解しているか
        /// </summary>
        public override CorrectState GetCorrectState()
        {
            // Stays Unsettled until a button is pressed; after that IsCorrect decides and may use
            // up the force-correct flag.
            if (m_selectButtonId == 0)
            {
                return CorrectState.Unsettled;
            }
            return IsCorrect() ? CorrectState.Correct : CorrectState.Incorrect;
        }

        private void CheckCorrect()
        {
        }

        /// <summary>
        /// 正解IDを取得
        /// </summary>
        private int GetCorrectId()
        {
            int result = INVALID_ID;
            QuizData data = GetNowQuizData();
            // A null quiz or non-numeric first answer gives -1, which neither button id 1 nor 2
            // matches.
            if ((data == null) || !int.TryParse(data.answer[0], out result))
            {
                result = INVALID_ID;
            }
            return result;
        }

        /// <summary>
        /// 更新データの保存
        /// </summary>
        private void SaveResult()
        {
            // IsCorrect clears the force-correct flag when it uses it, so each later call judges
            // the stored selection.
            if (IsCorrect())
            {
                QuizData data = GetNowQuizData();
                if (data != null)
                {
                    // ログを残しておく
                    QuizLogData an = new QuizLogData(AbstractNetworkAction.userId, data.id, data.type, data.genreId, 1);
                    EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(an);

                    // 結果を記録しておく
                    TreasureResultData tmpData = new TreasureResultData(EL_Singleton<QuestManager>.GetInstance().currentStep - 1, 1/*正解*/);
                    EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(tmpData);
                }

                //残りのクイズ数が1ならこの段階でセーブ
                if (GetRemainQuizNum() <= 1)
                {
                    // Saves only when the current quiz is the last one left in the list; counting
                    // includes the current quiz, so 1 means none follows.
                    EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
                }
            }
            else
            {
                // 不正解時
                if (m_selectButtonId != 0)
                {
                    // A wrong answer is logged only after a real button press, and it is saved
                    // immediately whatever the remaining count.
                    QuizData data = GetNowQuizData();
                    if (data != null)
                    {
                        // ログを残しておく
                        QuizLogData an = new QuizLogData(AbstractNetworkAction.userId, data.id, data.type, data.genreId, 0);
                        EL_Singleton<PlayersStatus>.GetInstance().quizLog.Add(an);

                        // 結果を記録しておく
                        TreasureResultData tmpData = new TreasureResultData(
                            EL_Singleton<QuestManager>.GetInstance().currentStep - 1, 0/*不正解*/);
                        EL_Singleton<QuestManager>.GetInstance().treasureArrayList.Add(tmpData);

                        // 保存
                        EL_Singleton<PlayersStatus>.GetInstance().SaveAllPlayerStatus(false);
                    }
                }
            }
        }

        /// <summary>
        /// 正解演出
        /// </summary>
        private void PlayCollect()
        {
            // Disables both button colliders, greys the time bar and stops the countdown sound
            // before the effect.
            SetStopTime(true);
            RequestCorrectMoveButtonAnim();
            m_seikai.SetActive(true);
            m_seikai.animation.Stop();
            {
                float animationSpeedRate = 1.0f;
                // With quizzes still to come, every state of the correct animation plays at double
                // speed, so a 1 s clip ends in 0.5 s.
                if (IsRemainQuiz())
                {
                    animationSpeedRate = REMAIN_QUIZ_SEIKAI_TIMESCALE;
                }
                foreach (AnimationState animationState in m_seikai.animation)
                {
                    animationState.speed = animationSpeedRate;
                }
                m_seikai.animation.Play();
            }
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.OK_1);
        }

        /// <summary>
        /// 不正解演出
        /// </summary>
        private void PlayIncorrect()
        {
            // Same freeze as the correct path; here both buttons fade by colour instead of moving.
            SetStopTime(true);
            RequestIncorrectButtonAnim();
            m_fuseikai.SetActive(true);
            m_fuseikai.animation.Stop();
            m_fuseikai.animation.Play();
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.NG);
        }

        #region 多問仕様変更によるマルバツ部分作り直し
        /// <summary>
        /// 今見てるクイズ設定取得
        /// </summary>
        /// <returns>クイズデータ</returns>
        private QuizData GetNowQuizData()
        {
            QuizData result = null;
            if ((m_quizDataList != null) && (m_nowQuizIndex < m_quizDataList.Count))
            {
                result = m_quizDataList[m_nowQuizIndex];
            }
            return result;
        }

        /// <summary>
        /// 残りのクイズ数を取得
        /// </summary>
        private int GetRemainQuizNum()
        {
            int result = 0;
            if ((m_quizDataList != null) && (m_quizDataList.Count > 0))
            {
                // Counts the current quiz too: with 3 quizzes and index 1 it returns 2.
                result = m_quizDataList.Count - m_nowQuizIndex;
            }

            return result;
        }

        /// <summary>
        /// 正解時のボタンアニメーションコール
        /// </summary>
        private void RequestCorrectMoveButtonAnim()
        {
            // The chosen button slides to local x 0 and the other drops to local y −400; with no
            // selection nothing moves.
            switch (m_selectButtonId)
            {
                case MARU_ID:
                    SetMoveTween(m_maruButtonSprite.gameObject, m_batuButtonSprite.gameObject);
                    break;
                case BATU_ID:
                    SetMoveTween(m_batuButtonSprite.gameObject, m_maruButtonSprite.gameObject);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// タイムバーの色を変更
        /// </summary>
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

        /// <summary>
        /// 残りクイズがあるか
        /// </summary>
        private bool IsRemainQuiz()
        {
            bool result = false;
            // More than one remaining means another quiz follows the current one.
            if (GetRemainQuizNum() > 1)             // クイズデータがリストで入ってるのでその数で残りが決める
            {
                result = true;
            }
            return result;
        }
        #endregion


        /// <summary>
        /// ボタンを押せるかコモン
        /// </summary>
        private void SetButtonEnable(bool enable)
        {
            if (m_maruButtonCollider != null)
            {
                m_maruButtonCollider.enabled = enable;
            }

            if (m_batuButtonCollider != null)
            {
                m_batuButtonCollider.enabled = enable;
            }
        }
        /// <summary>
        /// 不正解時のボタンアニメーションコール
        /// </summary>
        private void RequestIncorrectButtonAnim()
        {
            SetColorTween();
        }

        /// <summary>
        /// 正解判定
        /// </summary>
        private bool IsCorrect()
        {
            // 強制正解
            if (m_isForceCorrect)
            {
                // Overwrites the selection with the correct id so the button tween moves the
                // correct button, then clears the flag so it applies once.
                m_selectButtonId = GetCorrectId();
                m_isForceCorrect = false;
                return true;
            }

            // 正誤判定
            if (m_selectButtonId == GetCorrectId())
            {
                return true;
            }
            return false;
        }
        #region トゥイン系

        /// <summary>
        /// ボタンのカラーアニメーション
        /// </summary>
        private void SetColorTween()
        {
            iTween.Stop(m_maruButtonSprite.gameObject);
            iTween.Stop(m_batuButtonSprite.gameObject);
            // Stops any tweens on both buttons, then tweens a value from 0 to 1 over
            // COLOR_BUTTON_TIME and sends each step to OnUpdateColorButton on this object.
            iTween.ValueTo(this.gameObject, iTween.Hash(
            "from", 0.0f,
            "to", 1.0f,
            "onupdate", "OnUpdateColorButton",
            "time", COLOR_BUTTON_TIME,
            "easeType", iTween.EaseType.easeInQuad));
        }

        /// <summary>
        /// ボタンの移動アニメーション
        /// </summary>
        private void SetMoveTween(GameObject center, GameObject down)
        {
            // 真ん中から移動
            {
                iTween.Stop(center);
                // When the slide ends, OnCompleteMoveButton is sent to this object.
                iTween.MoveTo(center, iTween.Hash(
                    "x", 0.0f,
                    "time", MOVE_BUTTON_TIME,
                    "isLocal", true,
                    "easeType", iTween.EaseType.easeInQuad,
                    "oncomplete", "OnCompleteMoveButton",
                    "oncompletetarget", this.gameObject));
            }

            // 下
            {
                iTween.Stop(down);
                iTween.MoveTo(down, iTween.Hash(
                    "y", -400.0f,
                    "time", MOVE_BUTTON_TIME,
                    "isLocal", true,
                    "easeType", iTween.EaseType.easeInQuad));
            }
        }

        /// <summary>
        /// ボタン操作、タイムバーの色、カウントダウン音を止める・再開する
        /// </summary>
        /// <param name="isStop">止めるかどうか</param>
        private void SetStopTime(bool isStop)
        {
            {
                // Buttons and time bar colour follow the opposite of isStop, so stopping disables
                // the colliders and greys the bar.
                SetButtonEnable(isStop == false);
                SetTimeBarColor(isStop == false);
            }

            if (isStop)
            {
                EL_Singleton<SoundManager>.GetInstance().StopSE(SoundManager.SE.RaidQuizCountDown);
            }
            else
            {
                // Resuming restarts the countdown sound effect.
                EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.RaidQuizCountDown, -1, false, true, true);
            }
        }


        #endregion
    }
}
