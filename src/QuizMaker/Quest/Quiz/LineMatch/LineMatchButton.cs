/*
 * Drives one button of a line-matching quiz, set up by the parent Quiz.LineMatching through Init
 * with an id, a correct partner id, a position id, text and a side. A press lifts the button and
 * shows a marker. A drag moves the button with the pointer and pulses any opposite-side button
 * under it. A release raycasts for an opposite-side button, asks the parent to connect the two,
 * and then animates back home. The parent in turn calls SetLineEffect, which spawns a line and
 * runs the LineDrawer coroutine to grow it toward the partner's ball; the parent's
 * SetBallAuraObject is called once drawing ends. Pairing state lives in m_PareId and m_IsSetLine,
 * drag state in m_EnableMove and m_IsSwiped, and UpdateEffects layers the aura, the colour blink
 * and the flash on top.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 右側と左側のギミック用ボタンのクラス
/// 各ボタンはLineMatchingクラスから初期化されます。
/// </summary>
public class LineMatchButton : MonoBehaviour
{
    // 色指定用Enum
    public enum COLOR_ID
    {
        /// <summary>
        /// LINE1 through DEFAULT take the values 0 to 7 and serve as indices into the eight-entry
        /// colour arrays below; UNKNOWN is -1 and has no entry in them.
        /// </summary>
        UNKNOWN = -1,
        LINE1 = 0,
        LINE2,
        LINE3,
        LINE4,
        CORRECT,
        INCORRECT,
        FIXED,
        DEFAULT
    }

    /// <summary>
    /// The number ball's world position is where a line starts and ends, both when it is drawn and
    /// in GetBallPos.
    /// </summary>
    [SerializeField]
    private GameObject m_NumberBall;    // 数字ボールオブジェクト
    /// <summary>
    /// Its sprite is swapped by resource name in SetBallSprite and ResetBallSprite.
    /// </summary>
    [SerializeField]
    private exSprite m_NumberBall_Sprite;
    [SerializeField]
    private GameObject m_TextButton;    // ボタンオブジェクト
    /// <summary>
    /// DeactivateButton disables this button and, if a drag is in progress, sends it a release at
    /// the current position.
    /// </summary>
    [SerializeField]
    private EX2D_Button m_TextButton_EX2D_Button;
    /// <summary>
    /// DeactivateButton turns this collider off.
    /// </summary>
    [SerializeField]
    private BoxCollider m_TextButton_Collider;
    [SerializeField]
    private SysFontText m_Text;         // 文字列枠
    /// <summary>
    /// A prefab, copied by every SetLineEffect call; the copy is held in m_LineObject.
    /// </summary>
    [SerializeField]
    private GameObject m_Line;          // 線オブジェクト
    /// <summary>
    /// Hidden in Awake, and shown by UpdateEffects only for COLOR_ID.CORRECT.
    /// </summary>
    [SerializeField]
    private GameObject m_CorrectButtonCover; // つなぐボタンのうち、正解のボタン表面を隠すためのスプライト

    /// <summary>
    /// Every connect, line-visibility, marker-switch and aura request goes through this parent.
    /// </summary>
    private Quiz.LineMatching m_ParentObject;   // 親オブジェクト
    /// <summary>
    /// Drag hit tests use this id for focus tracking, and it is what gets passed to the parent as a
    /// connect target.
    /// </summary>
    private int id;                             // ボタンオブジェクトの番号( 0 ~ 7 ): 左半分は0 ~ 3, 右半分は4 ~ 7の値になる
    /// <summary>
    /// -1 means not connected; HasPare tests for it and ResetLine restores it.
    /// </summary>
    private int m_PareId;                       // つないだ相手のボタンオブジェクトの番号
    /// <summary>
    /// IsCorrect compares the current partner against this value, and GetPareObj uses it as the
    /// default lookup.
    /// </summary>
    private int m_CorrectPareId;                // つなげるべき正しい相手のボタンオブジェクトの番号
    /// <summary>
    /// For left-side buttons, Init uses this to index LEFT_BALL_NAME, so it has to fall within 0 to
    /// 7.
    /// </summary>
    private int m_PositionId;                   // 表示位置の番号
    /// <summary>
    /// A button only connects to, or pulses, buttons whose IsLeft value differs from its own.
    /// </summary>
    private bool m_IsLeft;                      // 左半分グループのボタン(ギミックで右を移動)、右半分グループのボタン(ギミックで左を移動)の判定
    private Color m_MyColor;                    // このボタンオブジェクトに宣言した色情報
    /// <summary>
    /// SetLineEffect sets it; ResetLine clears it.
    /// </summary>
    private bool m_IsSetLine;                   // 線をつなげられた状態か
    /// <summary>
    /// Parented to this button, so the line moves with it.
    /// </summary>
    private GameObject m_LineObject;            // 線オブジェクト(実体)
    /// <summary>
    /// Taken from the line copy's LineRenderer when none is held; ResetLineObject clears it.
    /// </summary>
    private LineRenderer m_LineRenderer;        // 線レンダラ
    /// <summary>
    /// Once true, every press, move, release and tap handler returns at once.
    /// </summary>
    private bool m_IsForceFixed;                // 再チャレンジ要素により、自力で設定した対応を変更不可能とするフラグ
    /// <summary>
    /// Cached in Init; GetBallPos refills it if it is still null.
    /// </summary>
    private Transform m_Transform_Ball;         // 数字ボールのTransform取得用データ
    /// <summary>
    /// This is the root transform, not m_TextButton's, so dragging moves the whole button, ball
    /// included.
    /// </summary>
    private Transform m_Transform_TextButton;   // ボタンのTransform取得用データ
    /// <summary>
    /// Written by SetButtonColor and by every frame of BlinkButtonColor.
    /// </summary>
    private exSprite m_TextButtonSprite;        // ボタンのテクスチャをtween可能とするためのデータ
    /// <summary>
    /// Set on press, and cleared on release, on a menu cancel, on deactivation, or whenever the
    /// quiz state is not Quiz; moves and releases are ignored while it is false.
    /// </summary>
    private bool m_EnableMove;                  // ロングタップ成立フラグ（ボタン上で押し続け、ドラッグ操作実行の許可を与える要素）
    /// <summary>
    /// Becomes true once a drag passes SWIPE_JUDGE_DISTANCE and stays true until the next press. It
    /// blocks the tap callback and allows the callback on a release with no target.
    /// </summary>
    private bool m_IsSwiped;                    // ボタン押下後、スワイプ動作を検知した際に利用
    
    private GameManager gameMan;
    private QuizManager quizMan;
    private SoundManager soundMan;

    // コールバック処理
    private Quiz.LineMatching.OnTapCallBack m_CallBackFunc;
    /// <summary>
    /// Holds the running LineDrawer, so that a new SetLineEffect or ForceResetLineUpdateCoroutine
    /// can stop it before another one starts.
    /// </summary>
    private System.Collections.IEnumerator m_CurrentCoroutine;

    // ボタンにマーカーを設置させるためのオブジェクト
    private GameObject m_Marker;

    // つないだあとのボタンに出現させる円オブジェクト
    private GameObject m_DecideAura;

    // 色変化用要素
    private Color m_BlinkColor_From;
    /// <summary>
    /// BlinkButtonColor reads both colours every frame, so changing them retargets a blink that is
    /// already running.
    /// </summary>
    private Color m_BlinkColor_To;

    // 数字ボールによる影の方向
    private readonly Vector3 NUMBER_BALL_LEFT_POSITION = new Vector3(-78f, 0f, -2f);
    /// <summary>
    /// Init puts a left button's ball at +78 x and a right button's at -78 x; SetLineEffect places
    /// the line copy at the same offset, one unit further along +z.
    /// </summary>
    private readonly Vector3 NUMBER_BALL_RIGHT_POSITION = new Vector3(78f, 0f, -2f);

    // 数字ボールの画像リソース
    // 0 = 紫, 1 = 緑, 2 = 青, 3 = 黄色, 4 = オレンジ......
    private readonly string[] LEFT_BALL_NAME = { "QuizLine_Btn_Purple", 
                                                 "QuizLine_BtnGreen", 
                                                 "QuizLine_Btn_Blue", 
                                                 "QuizLine_Btn_Yellow", 
                                                 "QuizLine_Btn_Orange",
                                                 "alphabet_off",
                                                 "QuizLine_Btn_Orange",
                                                 "alphabet_off" };
    /// <summary>
    /// Used by ResetBallSprite, and so by every right-side button in Init.
    /// </summary>
    private readonly string DEFAULT_BALL_NAME = "alphabet_off";
    /// <summary>
    /// Holds the same entries as LEFT_BALL_NAME. SetBallSprite indexes it with either a position id
    /// or a COLOR_ID value.
    /// </summary>
    private readonly string[] RIGHT_BALL_NAME =  { "QuizLine_Btn_Purple", 
                                                   "QuizLine_BtnGreen", 
                                                   "QuizLine_Btn_Blue", 
                                                   "QuizLine_Btn_Yellow", 
                                                   "QuizLine_Btn_Orange",
                                                   "alphabet_off",
                                                   "QuizLine_Btn_Orange",
                                                   "alphabet_off" };
    // ボタンの色変化用、点滅開始色、点滅終了色の配列
    private readonly Color[] BUTTON_BLINK_FROM_COLOR_ARRAY = { new Color(1f, 0.45490196f, 0.42745098f, 1f),  // LINE1
                                                               new Color(0.5803922f, 1, 0.5254902f, 1),        // LINE2
                                                               new Color(0.31764707f, 0.75686276f, 1f, 1),     // LINE3
                                                               new Color(1f, 0.8901961f, 0.34509805f, 1f),     // LINE4
                                                               Color.white,    // CORRECT
                                                               new Color(0.39215687f, 0.4745098f, 0.90588236f, 1f),     // INCORRECT
                                                               new Color(1f, 0.8039216f, 0.34509805f, 1f),     // FIXED
                                                               Color.white };  // DEFAULT
    /// <summary>
    /// Pairs entry by entry with BUTTON_BLINK_FROM_COLOR_ARRAY. For CORRECT, INCORRECT, FIXED and
    /// DEFAULT both colours match, so the blink shows a steady colour.
    /// </summary>
    private readonly Color[] BUTTON_BLINK_TO_COLOR_ARRAY =   { new Color(1f, 0.8627451f, 0.85490197f, 1f),    // LINE1
                                                               new Color(0.89411765f, 1, 0.88235295f, 1),      // LINE2
                                                               new Color(0.827451f, 0.9372549f, 1f, 1),        // LINE3
                                                               new Color(1f, 0.972549f, 0.8352941f, 1f),       // LINE4
                                                               Color.white,    // CORRECT
                                                               new Color(0.39215687f, 0.4745098f, 0.90588236f, 1f),     // INCORRECT
                                                               new Color(1f, 0.8039216f, 0.34509805f, 1f),     // FIXED
                                                               Color.white };  // DEFAULT

    // 線の点滅用色配列
    private readonly Color[] LINE_BLINK_COLOR_ARRAY = { new Color(1, 0.45490196f, 0.42745098f, 1f),    // LINE1
                                                        new Color(0.5803922f, 1, 0.5254902f, 1),        // LINE2
                                                        new Color(0.31764707f, 0.75686276f, 1, 1),      // LINE3
                                                        new Color(1f, 0.8901961f, 0.34509805f, 1f),     // LINE4
                                                        new Color(1f, 0.8039216f, 0.34509805f, 1f),     // CORRECT
                                                        new Color(0.39215687f, 0.4745098f, 0.90588236f, 1f),     // INCORRECT
                                                        new Color(1f, 0.8039216f, 0.34509805f, 1f),     // FIXED
                                                        Color.white };  // DEFAULT
    
    // 文字列のサイズ調整に関わる定数
    private const int DEFAULT_FONT_SIZE = 22;
    /// <summary>
    /// The floor for shrunk text; long strings never go below 14.
    /// </summary>
    private const int MIN_FONT_SIZE = 14;
    /// <summary>
    /// The weighted length up to which text keeps DEFAULT_FONT_SIZE.
    /// </summary>
    private const int MAX_TEXT_LENGTH = 8;
    /// <summary>
    /// The divisor that turns surplus bytes into extra weighted length.
    /// </summary>
    private const int BYTE_DIFF_EM_AND_EN = 2;

    /// <summary>
    /// Read as cycles per second against Time.unscaledTime, which gives a period of about 1.52 s.
    /// </summary>
    private const float DEFAULT_BLINK_FREQ = 0.66f;
    /// <summary>
    /// The phase in radians added inside the cosine of BlinkButtonColor.
    /// </summary>
    private const float DEFAULT_BLINK_PHASE = 0f;

    // ボタンの移動量として、連続タップとスワイプを判定する発動距離（ノック対策）
    private const float SWIPE_JUDGE_DISTANCE = 80f;

    // ボタンに元あった位置
    private Vector3 m_DefaultButtonPosition = Vector3.zero;

    // ボタンを複数回押下した際のタップスケール変化に関する操作の許可
    private bool m_EnableTapAnim = true;

    // ボタンにタッチして移動させる要素にて、ヒットしたオブジェクトに対し重複処理を取り除く際に使用
    private int m_CurrentFocusButtonIndex = -1;

    #region Text操作
    /// <summary>
    /// 文字の設定を行う
    /// </summary>
    /// <param name="_text"></param>
    private void SetText(string _text)
    {
        // Setting the text always triggers a resize.
        m_Text.Text = _text;
        SetTextFontSize(_text);
    }
    /// <summary>
    /// 文字の取得を行う
    /// </summary>
    /// <returns></returns>
    public string GetText()
    {
        return m_Text.Text;
    }
    /// <summary>
    /// 文字列の大きさを設定する
    /// </summary>
    public void SetTextFontSize(string text)
    {
        // Wide characters count extra: the surplus of bytes from Utils.GetStringByteAsUTF8 over
        // the character count, halved, is added to the length.
        int bytes = Utils.GetStringByteAsUTF8(text);

        // 文字数とバイト数の差の半分を文字数に足したものを判定に使う
        int check = text.Length + (bytes - text.Length) / BYTE_DIFF_EM_AND_EN;

        // 8文字まではデフォルトサイズ
        if (check <= MAX_TEXT_LENGTH)
        {
            // Short strings get size 22 back, which undoes any shrink left by earlier text.
            m_Text.FontSize = DEFAULT_FONT_SIZE;
            m_Text.UpdateText();
            return;
        }

        // 8文字を超える場合は文字数に応じて縮小する
        float sizeRatio = (float)MAX_TEXT_LENGTH / (float)check;
        // Ten one-byte characters give check 10, ratio 0.8, 22*0.8=17.6, so size 17. If the helper
        // reports 18 bytes for 6 characters, check is 6+12/2=12, 22*8/12=14.67, so size 14. Any
        // longer text clamps at 14.
        m_Text.FontSize = Mathf.Clamp((int)((float)DEFAULT_FONT_SIZE * sizeRatio), MIN_FONT_SIZE, DEFAULT_FONT_SIZE);
        m_Text.UpdateText();
    }
    #endregion

    #region getter/setter
    /// <summary>
    /// ボタンオブジェクトの番号の設定
    /// </summary>
    /// <param name="_id">ボタンオブジェクトの番号</param>
    private void SetId(int _id) { id = _id;}
    /// <summary>
    /// ボタンオブジェクトの番号の取得
    /// </summary>
    /// <returns>ボタンオブジェクトの番号</returns>
    public int GetId{get{return id;}}

    /// <summary>
    /// つないだ相手のボタンオブジェクトの番号の設定
    /// </summary>
    /// <param name="_id">つないだ相手のボタンオブジェクトの番号</param>
    public void SetPareId(int _id) { m_PareId = _id;}
    /// <summary>
    /// つないだ相手のボタンオブジェクトの番号の取得
    /// </summary>
    /// <returns>つないだ相手のボタンオブジェクトの番号</returns>
    public int GetPareId{get{return m_PareId;}}

    /// <summary>
    /// 表示位置の番号の設定
    /// </summary>
    /// <param name="_id">再配置前の位置の番号</param>
    private void SetPosId(int _id){m_PositionId = _id;}
    /// <summary>
    /// 表示位置の番号の取得
    /// </summary>
    /// <returns>表示位置の番号</returns>
    public int GetPosId{get{return m_PositionId;}}

    /// <summary>
    /// つなげるべき正しい対になるボタンオブジェクトの番号の設定
    /// </summary>
    /// <param name="_id">つなげるべき番号</param>
    private void SetCorrectId(int _id) { m_CorrectPareId = _id;}
    /// <summary>
    /// つなげるべき正しい対になるボタンオブジェクトの番号の取得
    /// </summary>
    /// <returns>つなげるべき番号</returns>
    public int GetCorrectId{get{return m_CorrectPareId;}}
    
    /// <summary>
    /// 左半分グループのボタン(ギミックで右を移動)、右半分グループのボタンの判定の取得
    /// </summary>
    /// <returns>左半分グループのボタンの場合 = true, 右半分のボタン = false</returns>
    public bool IsLeft{get{return m_IsLeft;}}

    /// <summary>
    /// 再チャレンジ要素により、自力で設定した対応を変更不可能とするフラグを取得
    /// </summary>
    /// <returns>
    /// true = 対応が変更不可、
    /// false = 対応が変動する
    /// </returns>
    public bool IsForceFixed {get{ return m_IsForceFixed;}}

    /// <summary>
    /// ボタンを線でつないだ状態かどうかを取得
    /// </summary>
    /// <returns></returns>
    public bool IsSetLine {get{return m_IsSetLine;}}
    #endregion

    #region セットアップ
    /// <summary>
    /// Runs before Init, so the cover starts hidden and the manager singletons are cached before
    /// any input arrives.
    /// </summary>
    private void Awake()
    {
        // GameManager supplies the UI camera used by the drag and release raycasts.
        gameMan = EL_Singleton<GameManager>.GetInstance();
        quizMan = EL_Singleton<QuizManager>.GetInstance();
        soundMan = EL_Singleton<SoundManager>.GetInstance();

        SetCorrectCoverButtonActive(false);
    }

    /// <summary>
    /// ボタンの初期化処理
    /// </summary>
    /// <param name="_id">ボタンオブジェクトの番号</param>
    /// <param name="_correctPareId">つなげるべき対の番号</param>
    /// <param name="_posId">再配置前の位置の番号</param>
    /// <param name="_text">設定する文字列</param>
    /// <param name="isLeft">左半分グループのボタンのとき true</param>
    public void Init(Quiz.LineMatching myParent, Quiz.LineMatching.OnTapCallBack callback, int _id, int _correctPareId, int _posId, string _text, bool isLeft)
    {
        m_ParentObject = myParent;
        m_CallBackFunc = callback;
        SetId(_id);                 // ボタンオブジェクトの番号
        // A new button starts unpaired.
        SetPareId(-1);              // つないだ相手のボタンオブジェクトの番号の初期化
        SetCorrectId(_correctPareId);  // つなげるべき対のボタン番号の設定
        SetPosId(_posId);           // 再配置前の位置の番号
        // SetText also recalculates the font size.
        SetText(_text);             // 文字列( ans:回答文言 )

        m_IsLeft = isLeft;          // 左半分グループのボタン(ギミックで右を移動)、右半分グループのボタンか
        if (IsLeft)
        {
            // The label is offset 4 units in x, toward the side opposite the ball.
            m_Text.transform.localPosition = new Vector3(-4.0f, 1f, -1f);
        }
        else
        {
            m_Text.transform.localPosition = new Vector3(4.0f, 1f, -1f);
        };
        
        if (IsLeft)
        {
            // Left buttons show the ball sprite for their position id.
            SetBallSprite(isLeft, _posId);
        }
        else
        {
            // Right buttons start with the default ball until an aura later sets a colour.
            ResetBallSprite();  // 右方向のボタンの場合、デフォルトのスプライトを用いる
        };

        m_IsForceFixed = false;
        // The drag, the reset tween and the swipe distance all measure against this transform.
        m_Transform_TextButton = transform;
        m_Transform_Ball = m_NumberBall.transform;

        // Left buttons put the ball at +78 x and right buttons at -78 x.
        m_Transform_Ball.localPosition = m_IsLeft ? NUMBER_BALL_RIGHT_POSITION : NUMBER_BALL_LEFT_POSITION;
        // The home position recorded here is where ResetButtonPosition returns to, and the origin
        // of the swipe distance.
        m_DefaultButtonPosition = m_Transform_TextButton.localPosition;
        // Without it, SetButtonColor does nothing.
        m_TextButtonSprite = m_TextButton.GetComponent<exSprite>();

        // No line drawer runs yet.
        m_CurrentCoroutine = null;
    }
    #endregion

    /// <summary>
    /// つないだ相手が正解かどうかの判定
    /// </summary>
    /// <returns></returns>
    public bool IsCorrect{get{return m_PareId == m_CorrectPareId ? true : false;}}

    /// <summary>
    /// つないだ相手がいる場合trueを返す
    /// </summary>
    /// <returns></returns>
    public bool HasPare()
    {
        // -1 is the only value that means "no partner".
        return m_PareId == -1 ? false : true;
    }

    #region クリアアニメ系
    /// <summary>
    /// ボタンの文字色変更
    /// </summary>
    public void SetTextColor(Color _col)
    {
        m_Text.FontColor = _col;
    }

    /// <summary>
    /// つないだ先 or つなげるべき先 ボタンオブジェクト取得
    /// </summary>
    /// <param name="index">( 0 ~ 7 ) -1を入れるとつなげるべきボタンが選ばれる</param>
    /// <returns>ボタンオブジェクト</returns>
    public GameObject GetPareObj(int index = -1)
    {
        // Any negative index, including the default -1, turns into the correct partner's id; the
        // parent then resolves it to an object.
        if (index < 0)
        {
            index = GetCorrectId;
        };
        return m_ParentObject.GetButtonObject(index);
    }
    #endregion

    /// <summary>
    /// ボタンに表示する数字ボールの変更を行う
    /// </summary>
    /// <param name="isLeft">左半分のボタンオブジェクトである場合、true</param>
    /// <param name="_posId">表示位置の番号</param>
    private void SetBallSprite(bool isLeft, int _posId)
    {
        // The index has to be 0 to 7. Init passes a position id here, and InstantiateDecidedAura
        // passes a COLOR_ID value.
        Utils.ReplaceSpriteByName(m_NumberBall_Sprite, isLeft ? LEFT_BALL_NAME[_posId] : RIGHT_BALL_NAME[_posId], false, true);
    }

    /// <summary>
    /// ボタンに表示する数字ボールを最初のものに戻す
    /// </summary>
    public void ResetBallSprite()
    {
        // Also the starting sprite for right-side buttons.
        Utils.ReplaceSpriteByName(m_NumberBall_Sprite, DEFAULT_BALL_NAME, false, true);
    }

    /// <summary>
    /// 数字ボール部分の位置情報（ワールド座標返し）を取得する
    /// </summary>
    /// <returns>位置情報（ワールド座標返し）</returns>
    public Vector3 GetBallPos()   
    {
        // Reads m_NumberBall directly when Init has not yet cached the transform, so LineDrawer
        // can ask any button for its ball.
        if (m_Transform_Ball == null)
        {
            m_Transform_Ball = m_NumberBall.transform;
        };
        // A world position; LineDrawer reads it for both ends every frame.
        return m_Transform_Ball.position;
    }

    /// <summary>
    /// ボタンを元の位置まで戻す
    /// </summary>
    public void ResetButtonPosition()
    {
        // Snaps back instantly, which also undoes the -50 z lift applied on press.
        m_Transform_TextButton.localPosition = m_DefaultButtonPosition;
    }

    /// <summary>
    /// ボタンを元の位置まで戻す（アニメーションあり）
    /// </summary>
    public void ResetButtonAnimation()
    {
        // A 0.14 s local tween home with cubic ease-out. When it finishes, iTween calls
        // OnCompleteResetButtonAnimation by name on this object.
        iTween.MoveTo(gameObject, iTween.Hash("position", m_DefaultButtonPosition, 
                                                    "islocal", true, 
                                                    "time", 0.14f, 
                                                    "easetype", iTween.EaseType.easeOutCubic, 
                                                    "oncompletetarget", gameObject, 
                                                    "oncomplete", "OnCompleteResetButtonAnimation",
                                                    "absoluteapply", true,
                                                    "absolutecomplete", true));
    }

    /// <summary>
    /// ボタンを元の位置まで戻す(アニメーション)の処理完了後にコールバック
    /// </summary>
    private void OnCompleteResetButtonAnimation()
    {
        // Sets the exact home position once the tween ends.
        ResetButtonPosition();
        // Shows this button's lines again, undoing the SwitchLineActivation(this, false) made on
        // press.
        m_ParentObject.SwitchLineActivation(this, true);
    }

    /// <summary>
    /// ボタンの移動トリガーのリセット
    /// </summary>
    private void ResetMoveTrigger() 
    {
        // Once cleared, OnButtonMoved and OnButtonReleased return early.
        m_EnableMove = false;
    }

    /// <summary>
    /// ボタンをつなげた状態にするのと同時に、変更不可とするトリガーをONにする
    /// </summary>
    public void ForceFix()
    {
        // Nothing here clears it, so from this point on the button ignores all input.
        m_IsForceFixed = true;
    }

    /// <summary>
    /// 正しくつないだときにボタンを隠すオブジェクトをアクティブ/ノンアクティブにする
    /// </summary>
    /// <param name="_flag">アクティブable = true</param>
    public void SetCorrectCoverButtonActive(bool _flag)
    {
        // The cover is optional, so a missing reference is skipped silently.
        if (m_CorrectButtonCover != null)
        {
            m_CorrectButtonCover.SetActive(_flag);
        }
    }

    /// <summary>
    /// ボタンタッチ時　～　ドラッグ時　～　離す瞬間　を捉えるデータをリセットする
    /// </summary>
    private void ResetCurrentFocusButtonIndex()
    {
        // -1 matches no button id, so the first opposite button dragged over always gets a pulse.
        m_CurrentFocusButtonIndex = -1;
    }

    /// <summary>
    /// ボタンそのものを停止状態にする
    /// </summary>
    public void DeactivateButton()
    {
        // Does nothing at all if either reference is missing.
        if (m_TextButton_EX2D_Button == null || m_TextButton_Collider == null) {return;};
        // Turns this button's collider off.
        m_TextButton_Collider.enabled = false;
        // When deactivated mid-drag, the drag ends first: the flag clears, a release goes to the
        // EX2D button at the current position, and the lines are shown again. Since m_EnableMove
        // is already false, OnButtonReleased here would return early if that release reached it.
        if (m_EnableMove)
        {
            ResetMoveTrigger();
            m_TextButton_EX2D_Button.OnReleased(transform.position);
            m_ParentObject.SwitchLineActivation(this, true);
        };
        // The EX2D button is disabled last, after any in-progress drag has been closed.
        m_TextButton_EX2D_Button.ButtonEnable = false;
    }

    #region 線関係

    /// <summary>
    /// LineRendererが持ってあるかどうかの判定
    /// (このボタンオブジェクトから引かれたものならこちらが持つ)
    /// </summary>
    /// <returns>持っている場合true</returns>
    public bool HasLineRenderer()
    {
        // Only SetLineEffect sets the renderer, so the button that drew a line is the one holding
        // it.
        if(m_LineRenderer == null)
        {
            return false;
        }else
        {
            return true;
        };
    }

    /// <summary>
    /// 線がつながれているかの判定式操作
    /// </summary>
    public void SetLineFlag()   {m_IsSetLine = true;}
    /// <summary>
    /// The counterpart of SetLineFlag, called by ResetLine.
    /// </summary>
    public void ResetLineFlag() {m_IsSetLine = false;}

    /// <summary>
    /// 線データのリセット
    /// </summary>
    private void ResetLineObject()
    {
        // 格納される可能性のあるデータを削除する
        if(m_LineObject != null)
        {
            // Both references are nulled, so HasLineRenderer and the null guards in
            // UpdateLinePosition and UpdateLineColor see no line afterwards.
            Destroy(m_LineObject);
            m_LineObject = null;
        }
        if(m_LineRenderer != null)
        {
            Destroy(m_LineRenderer);
            m_LineRenderer = null;
        };
    }

    /// <summary>
    /// 紐づく線情報を全て破棄する
    /// </summary>
    public void ResetLine()
    {
        // Clears the partner, the flag and the line objects together, so HasPare, IsSetLine and
        // HasLineRenderer all report false afterwards.
        SetPareId(-1);
        ResetLineFlag();
        ResetLineObject();
    }

    /// <summary>
    /// つなげた時の線の動き
    /// </summary>
    /// <param name="_lmButtonFrom">始点</param>
    /// <param name="_lmButtonTo">終点</param>
    /// <param name="posIndex">COLOR_ID</param>
    /// <param name="isForced">強制アニメーション時 true</param>
    /// <param name="isAutoCorrect">正解の線を作成する場合</param>
    public void SetLineEffect(LineMatchButton _lmButtonFrom, LineMatchButton _lmButtonTo, int posIndex, bool isForced = false, bool isAutoCorrect = false)
    {
        // Each call makes a new copy of the line prefab.
        m_LineObject = Instantiate(m_Line) as GameObject;

        Transform tran = m_LineObject.transform;
        // Parented to this button and placed at the ball offset one unit along +z, so the line
        // starts at this ball and moves with the button.
        tran.parent = this.transform;
        tran.localPosition = m_IsLeft ? NUMBER_BALL_RIGHT_POSITION + Vector3.forward : NUMBER_BALL_LEFT_POSITION + Vector3.forward;
        tran.localScale = Vector3.one;

        // A renderer is fetched only if none is held already.
        if (m_LineRenderer == null){
            m_LineRenderer = m_LineObject.GetComponent<LineRenderer>();
        };

        // Stops any earlier drawer so that two coroutines never write the vertices at the same
        // time.
        ForceResetLineUpdateCoroutine();

        // Draws in 0.1 s when forced and 0.2 s otherwise; isAutoCorrect is passed through as
        // showAnswerMode to OnCompleteDraw.
        m_CurrentCoroutine = LineDrawer(_lmButtonFrom, _lmButtonTo, isForced ? 0.1f : 0.2f, isAutoCorrect);
        StartCoroutine(m_CurrentCoroutine);

        // Width 25 at both ends.
        m_LineRenderer.SetWidth(25f, 25f);
        // Forced lines get the FIXED colour and auto-correct lines the CORRECT colour. Otherwise
        // posIndex goes through Convert_Int2ColorID, so posIndex 2 gives LINE3's colour.
        Color tmpColor = isForced ? LINE_BLINK_COLOR_ARRAY[(int)COLOR_ID.FIXED] : isAutoCorrect ? LINE_BLINK_COLOR_ARRAY[(int)COLOR_ID.CORRECT] : LINE_BLINK_COLOR_ARRAY[(int)Convert_Int2ColorID(posIndex)];
        if (!isAutoCorrect)
        {
            // User and forced lines take the colour chosen above.
            m_LineRenderer.SetColors(tmpColor, tmpColor);
        }
        else
        {
            // Auto-correct lines are coloured by UpdateLineColor, from IsCorrect against the
            // current m_PareId.
            UpdateLineColor();
        };

        if (!isAutoCorrect)
        {
            // Forced lines play TimeWarning1 and user lines play Magic1; auto-correct lines play
            // no sound.
            soundMan.PlaySE(isForced == true ? SoundManager.SE.TimeWarning1 : SoundManager.SE.Magic1);
        };

        // The flag goes up as soon as the line starts, before the drawing animation ends.
        SetLineFlag();
    }

    /// <summary>
    /// 実際の線を指定して書く　（LineDrawerを見る）
    /// </summary>
    /// <param name="_from">始点</param>
    /// <param name="_to">終点</param>
    /// <param name="ratio">進行具合</param>
    public void UpdateLinePosition(Vector3 _from, Vector3 _to, float ratio = 1f)
    {
        // With no renderer there is nothing to draw.
        if(m_LineRenderer == null){return;}; // ここで設定した線情報を取得できるオブジェクトがnullだったら返す
        // Example: from (0,0) to (200,-100) at ratio 0.5 puts the end vertex at (100,-50,-10).
        Vector3 nextPosition = (_to - _from) * ratio;                                   // 始点から終点までの差に進捗状況を掛けた移動幅
        // The vertex count is cleared and then set to exactly two: the start and the growing end.
        m_LineRenderer.SetVertexCount(0);                                               // 線の構成の頂点を一旦リセット
        m_LineRenderer.SetVertexCount(2);                                               // 線の構成の頂点を２つ用意（始点と終点）
        m_LineRenderer.SetPosition(0, new Vector3(0f, 0f, -10f));                       // 座標情報の指定　始点
        m_LineRenderer.SetPosition(1, new Vector3(nextPosition.x, nextPosition.y, -10));// 座標情報の指定　終点
    }

    /// <summary>
    /// 実行中の線描画の更新メソッドを止める
    /// </summary>
    public void ForceResetLineUpdateCoroutine()
    {
        // Only the handle in m_CurrentCoroutine is stopped, and the handle is then cleared.
        if (m_CurrentCoroutine != null)
        {
            StopCoroutine(m_CurrentCoroutine);
            m_CurrentCoroutine = null;
        };
    }

    /// <summary>
    /// つながれた先に応じて色彩を変化させる
    /// </summary>
    public void UpdateLineColor()
    {
        // Buttons that did not draw the line have no renderer and are skipped.
        if(m_LineRenderer == null){ return;};
        
        // CORRECT when m_PareId equals m_CorrectPareId, INCORRECT otherwise, and both ends get the
        // same colour.
        Color tmpColor = IsCorrect ? LINE_BLINK_COLOR_ARRAY[(int)COLOR_ID.CORRECT] : LINE_BLINK_COLOR_ARRAY[(int)COLOR_ID.INCORRECT];

        m_LineRenderer.SetColors(tmpColor, tmpColor);
    }

    /// <summary>
    /// LineDrawerの完結処理
    /// </summary>
    /// <param name="_from">＝LineDrawerの始点</param>
    /// <param name="_to">＝LineDrawerの終点</param>
    private void OnCompleteDraw(Vector3 _from, Vector3 _to, bool showAnswerMode)
    {
        // Ratio 1 draws the whole span to the final ball positions.
        UpdateLinePosition(_from, _to);                         // 線の位置を完全に引く
        // Passes showAnswerMode on so the parent can treat answer-display lines differently.
        m_ParentObject.SetBallAuraObject(this, showAnswerMode); // 外部からこのオブジェクトのボタンのオブジェクト参照
    }

    /// <summary>
    /// 線の表示アニメーションのあるコルーチン
    /// </summary>
    /// <param name="lmButtonFrom">線始点となるボタンオブジェクト</param>
    /// <param name="lmButtonTo">線終点となるボタンオブジェクト</param>
    /// <param name="duration">描画時間</param>
    /// <param name="isShowAnswerMode">回答方法を見る際の動き</param>
    /// <returns></returns>
    private IEnumerator LineDrawer(LineMatchButton lmButtonFrom, LineMatchButton lmButtonTo, float duration = 1, bool isShowAnswerMode = false)
    {
        // durationが負のときは何もしない
        if (duration < 0)
        {
            // A negative duration ends the coroutine without drawing or calling OnCompleteDraw.
            yield break;
        }
        // Zero duration skips the loop and goes straight to completion after one frame.
        float CurrentTime = 0;
        // At 60 fps a 0.2 s duration takes about 12 frames.
        while(CurrentTime < duration)
        {
            CurrentTime += Time.deltaTime;
            // Both ball positions are read again every frame, so the line follows buttons that
            // move while it grows; the ratio is clamped to 1.
            UpdateLinePosition(lmButtonFrom.GetBallPos(), lmButtonTo.GetBallPos(), Mathf.Clamp01(CurrentTime / duration));
            yield return null;
        };

        // Waits one more frame before finishing.
        yield return null;

        // Completion uses fresh ball positions, not the ones from the last loop frame.
        OnCompleteDraw(lmButtonFrom.GetBallPos(), lmButtonTo.GetBallPos(), isShowAnswerMode);
    }

    /// <summary>
    /// Does nothing when no line copy exists or it is already active.
    /// </summary>
    public void ActivateLineObject()
    {
        if (m_LineObject != null)
        {
            if (!m_LineObject.activeSelf)
            {
                m_LineObject.SetActive(true);
            };
        };
    }
    /// <summary>
    /// Hides the line without destroying it; ActivateLineObject shows it again.
    /// </summary>
    public void DeactivateLineObject()
    {
        if (m_LineObject != null)
        {
            m_LineObject.SetActive(false);
        };
    }
    #endregion
    // ------------動きなどのイベント処理系-----------//

    /// <summary>
    /// ボタンを押した時のイベント処理
    /// </summary>
    /// <param name="movePos"></param>
    private void OnButtonPressed(Vector3 movePos)
    {
        // A button that can no longer change ignores presses.
        if (IsForceFixed) { return; };
        // Outside the Quiz state, the move flag is cleared so that later moves and releases also
        // do nothing.
        if (quizMan.GetState() != QuizManager.State.Quiz)
        {
            ResetMoveTrigger();
            return;
        };

        // The ball pulses only if no other pulse on this button is still running.
        if (m_EnableTapAnim)
        {
            OnTapScaleAnim(m_NumberBall);
        };

        // 一旦再読込
        ResetCurrentFocusButtonIndex();

        // Together with IsForceFixed and the quiz state, this flag gates OnButtonMoved and
        // OnButtonReleased.
        m_EnableMove = true;                                                // ボタンを押された　＝＞　移動可能
        // Each new press starts as a non-swipe. The button is then moved 50 units along -z, which
        // the return tween to m_DefaultButtonPosition undoes.
        m_IsSwiped = false;
        // Swipe用LocalPosition数値調整
        m_Transform_TextButton.localPosition = new Vector3(m_Transform_TextButton.localPosition.x,
                                                           m_Transform_TextButton.localPosition.y,
                                                           m_Transform_TextButton.localPosition.z - 50f);

        // The select sound plays on every accepted press.
        soundMan.PlaySE(SoundManager.SE.Select);

        // The marker switch, the marker copy and the line hiding all happen together, and
        // OnMenuButtonPressed or the return tween reverse them.
        m_ParentObject.SwitchCurrentActiveMarker(this);
        InstantiateMarker();
        m_ParentObject.SwitchLineActivation(this, false);
    }
    /// <summary>
    /// ボタンが押されている時の処理
    /// </summary>
    /// <param name="movePos"></param>
    private void OnButtonMoved(Vector3 movePos)
    {
        // The same three gates as the press handler.
        if (IsForceFixed) { return; };
        if (!m_EnableMove) { return; };
        if (quizMan.GetState() != QuizManager.State.Quiz) 
        {
            ResetMoveTrigger();
            return;
        };

        // The button follows the pointer in world x and y at z -1.
        m_Transform_TextButton.position = new Vector3(movePos.x, movePos.y, -1f);

        // Only local x and y offsets from home count toward the swipe distance.
        Vector2 distance = new Vector2(m_Transform_TextButton.localPosition.x - m_DefaultButtonPosition.x, m_Transform_TextButton.localPosition.y - m_DefaultButtonPosition.y);
        // Example: a drag to (60,60) from home is about 84.9 units away, which is over 80, so it
        // counts as a swipe.
        if (distance.magnitude > SWIPE_JUDGE_DISTANCE && !m_IsSwiped)
        {
            m_IsSwiped = true;
        };

        // The world point goes to screen space through the UI camera and is then cast as a ray of
        // up to 1000 units, collecting every hit.
        var ray = gameMan.UICamera.ScreenPointToRay(gameMan.UICamera.WorldToScreenPoint(movePos));
        RaycastHit[] hits = Physics.RaycastAll(ray, 1000f);
        
        foreach (var hit in hits)
        {
            LineMatchButton lmButton = null;
            // The LineMatchButton is looked for two levels above the hit transform; hits without
            // that structure are skipped.
            if (hit.transform.parent != null)
            {
                if (hit.transform.parent.parent != null)
                {
                    lmButton = hit.transform.parent.parent.GetComponent<LineMatchButton>();
                }
            };

            if(lmButton != null)
            {
                // Buttons on the same side are ignored.
                if (lmButton.IsLeft != IsLeft)
                {
                    // A pulse fires only when the hovered opposite button changes, so staying over
                    // one button pulses it once.
                    if (lmButton.GetId != m_CurrentFocusButtonIndex)
                    {
                        m_CurrentFocusButtonIndex = lmButton.GetId;
                        // m_EnableTapAnim is shared, so a pulse still running blocks a new one.
                        if (m_EnableTapAnim)
                        {
                            OnTapScaleAnim(lmButton.gameObject);
                            OnTapScaleAnim(lmButton.m_NumberBall);
                        };
                    };
                };
            };
        };
    }
    /// <summary>
    /// ボタンが離された時の処理
    /// </summary>
    /// <param name="releasePos">最後に地点</param>
    private void OnButtonReleased(Vector3 releasePos)
    {
        // Same gates as the move handler; the move flag is then cleared for good, since the drag
        // ends here.
        if (IsForceFixed) { return; };
        if (!m_EnableMove) { return; };
        if (quizMan.GetState() != QuizManager.State.Quiz) { 
            ResetMoveTrigger();
            return;
        };

        // このメソッドが発動する時点でtapモードが終わっていることから、フラグをリセットする
        ResetMoveTrigger(); 

        // The same screen-ray hit test as the drag, cast at the release point.
        Ray ray = gameMan.UICamera.ScreenPointToRay(gameMan.UICamera.WorldToScreenPoint(releasePos));
        RaycastHit[] hits = Physics.RaycastAll(ray, 1000f);

        bool hasTwin = false;
        foreach (var hit in hits)
        {
            LineMatchButton lmButton = null;

            if (hit.transform.parent != null)
            {
                if (hit.transform.parent.parent != null)
                {
                    lmButton = hit.transform.parent.parent.GetComponent<LineMatchButton>();
                }
            };
            if (lmButton != null)
            {
                // Every opposite-side hit asks the parent to connect; one that finds more than one
                // such button makes more than one request.
                if (lmButton.IsLeft != IsLeft)
                {
                    CallbackParentToConnectLine(lmButton.GetId);
                    hasTwin = true;
                };
            };
        };

        // The button always tweens home, connected or not.
        ResetButtonAnimation();

        // With no target found, only a drag that passed the swipe distance triggers the callback.
        if (!hasTwin && m_IsSwiped && m_CallBackFunc != null)
        {
            m_CallBackFunc(this);
        };
    }

    /// <summary>
    /// ボタンが押されて離されたときにナンバリング行動
    /// </summary>
    private void OnButtonMethodInvoke()
    {
        // The tap path: a swipe or a locked button never invokes the callback here.
        if (IsForceFixed) { return; };
        // m_IsSwiped stays set from the last drag, so a drag that also ends as a click does not
        // count as a tap.
        if (m_IsSwiped) { return; };
        if (quizMan.GetState() != QuizManager.State.Quiz)
        {
            ResetMoveTrigger();
            return;
        };

        if (m_CallBackFunc != null)
        {
            m_CallBackFunc(this);
        };
    }

    /// <summary>
    /// ボタンタッチ状態をリセットする処理
    /// </summary>
    public void OnMenuButtonPressed()
    {
        // Acts only mid-drag, undoing the press: the tween home, the flag, the marker and the
        // hidden lines.
        if (m_EnableMove)
        {
            ResetButtonAnimation();
            ResetMoveTrigger();
            DestroyMarker();
            m_ParentObject.SwitchLineActivation(this, true);
        };
    }

    /// <summary>
    /// タップ時のボタン・番号ボールの拡大率のアニメーションの部分
    /// </summary>
    /// <param name="obj"></param>
    private void OnTapScaleAnim(GameObject obj)
    {
        // Blocks further pulses until the completion action sets the flag again.
        m_EnableTapAnim = false;
        // The starting scale is captured so that completion restores it exactly, even after
        // easeOutBack overshoots.
        Vector3 scale = obj.transform.localScale;

        System.Action act = () => {
            obj.transform.localScale = scale;
            m_EnableTapAnim = true;
        };

        // Scales x and y by 1.06 over 0.2 s; the completion message goes to this button's object,
        // even when obj is another button.
        iTween.ScaleTo(obj, 
                       iTween.Hash("x", scale.x * 1.06f, 
                                   "y", scale.y * 1.06f, 
                                   "z", scale.z * 1f, 
                                   "time", 0.2f, 
                                   "easetype", iTween.EaseType.easeOutBack,
                                   "oncomplete", "OnTapScaleAnimComplete",
                                   "oncompletetarget", gameObject,
                                   "oncompleteparams", act));
    }
    /// <summary>
    /// タップ時のボタン・番号ボールの拡大率のアニメーション完了後のコールバック
    /// </summary>
    /// <param name="act"></param>
    private void OnTapScaleAnimComplete(System.Action act)
    {
        // Restores the scale and allows pulses again.
        act();
    }

    /// <summary>
    /// 指定した相手ボタンとの線を引くよう親に依頼する
    /// </summary>
    /// <param name="_pareId">つなぐ相手(0~7)</param>
    public void CallbackParentToConnectLine(int _pareId, float delay = 0, bool isForceFix = false)
    {
        // A delay applies only when it is positive and isForceFix is true; delay 0.5 with
        // isForceFix false connects at once.
        if (delay <= 0.0f || !isForceFix)
        {
            m_ParentObject.ConnectLine(GetId, _pareId, isForceFix); // 線を引く
        }
        else
        {
            m_ParentObject.ConnectLineWithDelay(GetId, _pareId, delay, isForceFix);
        }
    }

    /// <summary>
    /// 全ての組み合わせを正解状態にする処理
    /// </summary>
    public void DoForceAllMatch()
    {
        // Passes true then false to the parent's ForceAllMatch.
        m_ParentObject.ForceAllMatch(true, false);
    }

    /// <summary>
    /// ボタンの色を設定する
    /// </summary>
    /// <param name="_color"></param>
    public void SetButtonColor(Color _color)
    {
        // Does nothing before Init has cached the sprite.
        if (m_TextButtonSprite != null)
        {
            m_TextButtonSprite.color = _color;
        }
    }

    /// <summary>
    ///どこのボタンを押していたのかを表示するために使用する 
    /// </summary>
    public void InstantiateMarker()
    {
        // At most one marker exists; further calls leave the current one as it is.
        if(m_Marker == null)
        {
            m_Marker = Instantiate(Resources.Load("Prefabs/Quest/Quiz_LineMatch/QuizLine_Marker")) as GameObject;
            Transform tran = m_Marker.transform;
            tran.parent = m_TextButton.transform;
            // The marker sits half a unit along -z on the text button.
            tran.localPosition = Vector3.back * 0.5f;
        };
    }

    /// <summary>
    /// マーカーを削除する
    /// </summary>
    public void DestroyMarker()
    {
        // Nulls the reference so InstantiateMarker can make a new one.
        if(m_Marker != null)
        {
            Destroy(m_Marker);
            m_Marker = null;
        };
    }

    /// <summary>
    /// 与えられた色IDをcase分で選択して返す
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public COLOR_ID Convert_Int2ColorID(int index)
    {
        // Values below 0 or above 4 return UNKNOWN straight away.
        if(index < 0 || 4 < index)
        {
            return COLOR_ID.UNKNOWN;
        };

        COLOR_ID returnID = COLOR_ID.UNKNOWN;

        // Only 0 to 3 map to LINE1 to LINE4; 4 passes the range check and falls to default, so it
        // also gives UNKNOWN.
        switch(index)
        {
            case 0:
                returnID = COLOR_ID.LINE1;
                break;
            case 1:
                returnID = COLOR_ID.LINE2;
                break;
            case 2:
                returnID = COLOR_ID.LINE3;
                break;
            case 3:
                returnID = COLOR_ID.LINE4;
                break;
            default:
                returnID = COLOR_ID.UNKNOWN;
                break;
        };

        return returnID;
    }

    /// <summary>
    /// ボタンオブジェクトの円形のエフェクトを出現させる
    /// </summary>
    public void InstantiateDecidedAura(COLOR_ID _colorID)
    {
        // Only one aura exists at a time. Before the aura is made, the ball sprite is set with the
        // colour id as its index.
        if(m_DecideAura == null)
        {
            // 数字ボールの画像を色に合わせる
            SetBallSprite(IsLeft, (int)_colorID);

            switch(_colorID)
            {
                case COLOR_ID.LINE1:
                    m_DecideAura = Instantiate(Resources.Load("Prefabs/Quest/Quiz_LineMatch/QuizLine_Light_Pink")) as GameObject;
                    break;
                case COLOR_ID.LINE2:
                    m_DecideAura = Instantiate(Resources.Load("Prefabs/Quest/Quiz_LineMatch/QuizLine_Light_Green")) as GameObject;
                    break;
                case COLOR_ID.LINE3:
                    m_DecideAura = Instantiate(Resources.Load("Prefabs/Quest/Quiz_LineMatch/QuizLine_Light_WaterBlue")) as GameObject;
                    break;
                case COLOR_ID.LINE4:
                    m_DecideAura = Instantiate(Resources.Load("Prefabs/Quest/Quiz_LineMatch/QuizLine_Light_Yellow")) as GameObject;
                    break;
                case COLOR_ID.CORRECT:
                // CORRECT and FIXED share the same prefab.
                case COLOR_ID.FIXED:
                    m_DecideAura = Instantiate(Resources.Load("Prefabs/Quest/Quiz_LineMatch/QuizLine_Light_Orange")) as GameObject;
                    break;
                case COLOR_ID.INCORRECT:
                    m_DecideAura = Instantiate(Resources.Load("Prefabs/Quest/Quiz_LineMatch/QuizLine_Light_DarkBlue")) as GameObject;
                    break;
                // DEFAULT and UNKNOWN create no aura.
                default:
                    m_DecideAura = null;
                    break;
            };

            // With no prefab chosen, nothing is parented.
            if(m_DecideAura == null)
            {
                return;
            };

            Transform tran = m_DecideAura.transform;
            // The aura is a child of the number ball, one unit along -z.
            tran.parent = m_NumberBall.transform;
            tran.localPosition = Vector3.back;
        };
    }

    /// <summary>
    /// 決定状態のときに使用するAura情報をリセットする
    /// </summary>
    public void ResetDecideAura()
    {
        // Destroys the aura and nulls the reference so InstantiateDecidedAura can make a new one.
        if(m_DecideAura != null)
        {
            Destroy(m_DecideAura);
            m_DecideAura = null;
        };
    }

    /// <summary>
    /// リソースフォルダからFlashEffectをボタンイメージのオブジェクトにわたす。
    /// </summary>
    public void InstantiateFlashEffect()
    {
        // Each call adds a new flash under the text button, and it is not stored.
        GameObject tmpObj = Instantiate(Resources.Load("Prefabs/Quest/Quiz_LineMatch/QuizLine_FlashEffect")) as GameObject;
        Transform tmpTransform = tmpObj.transform;
        tmpTransform.parent = m_TextButton.transform;
        tmpTransform.localPosition = Vector3.back * 2f;
        // Scaled to 0.3 in x, at two units along -z.
        tmpTransform.localScale = new Vector3(0.3f, 1f, 1f);
    }

    // --------ボタンの色を点滅させることを目的としたクラスメンバ------//

    public void ResetButtonColor()
    {
        // DEFAULT has white as both blink colours, so this settles on steady white.
        UpdateButtonColor(COLOR_ID.DEFAULT, DEFAULT_BLINK_FREQ, DEFAULT_BLINK_PHASE);
    }

    /// <summary>
    /// このボタンの点滅色をCOLOR_IDに応じて設定し、点滅を起動する
    /// </summary>
    /// <param name="_cId">COLOR_ID番号</param>
    public void UpdateButtonColor(COLOR_ID _cId, float freq, float phi)
    {
        // Both colours come from the COLOR_ID index, which has to be 0 to 7.
        m_BlinkColor_From = BUTTON_BLINK_FROM_COLOR_ARRAY[(int)_cId];
        m_BlinkColor_To = BUTTON_BLINK_TO_COLOR_ARRAY[(int)_cId];

        // The blink runs at DEFAULT_BLINK_FREQ with the given phase.
        IEnumerator ieBlink = BlinkButtonColor(DEFAULT_BLINK_FREQ, phi);
        StopCoroutine(ieBlink);   // 上書きをさせたいので先にリセットを行う。
        StartCoroutine(ieBlink);
    }

    /// <summary>
    /// ボタンの点滅色を変化させるコルーチン
    /// </summary>
    /// <param name="f">点滅の周波数</param>
    /// <param name="phi">点滅の位相</param>
    /// <returns></returns>
    private IEnumerator BlinkButtonColor(float f, float phi)
    {
        float ratio = 0f;
        // Angular frequency: about 4.15 rad/s at 0.66 Hz.
        float omega = 2 * Mathf.PI * f;

        // ボタン点滅処理
        while(true)
        {
            // The delta is recomputed every frame, so new colours from UpdateButtonColor apply on
            // the next frame.
            Color deltaColor = m_BlinkColor_To - m_BlinkColor_From;
            // Goes from 0 (From) when the angle is 0 to 1 (To) when it is π. It uses unscaled
            // time, so a time scale of 0 does not stop it.
            ratio = (1 - Mathf.Cos(omega * Time.unscaledTime + phi)) / 2f;
            // Linear blend from the From colour toward the To colour.
            m_TextButtonSprite.color = m_BlinkColor_From + deltaColor * ratio;

            yield return null;
        };
    }

    /// <summary>
    /// ボタンの点滅を起こさせる際の起動
    /// </summary>
    /// <param name="_cid"></param>
    public void UpdateEffects(COLOR_ID _cid, float freq = DEFAULT_BLINK_FREQ, float phi = DEFAULT_BLINK_PHASE, bool withFlashEffect = true)
    {
        // The aura comes first and also sets the ball sprite. The cover is shown only for CORRECT,
        // then the blink starts, and the flash is optional.
        InstantiateDecidedAura(_cid);

        if (_cid == COLOR_ID.CORRECT)
        {
            SetCorrectCoverButtonActive(true);
        };

        UpdateButtonColor(_cid, freq, phi);

        if (withFlashEffect)
        {
            InstantiateFlashEffect();
        }
    }
}
