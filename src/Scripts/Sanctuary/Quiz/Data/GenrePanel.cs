/*
 * Shows a quiz genre panel's genre label and the special-panel effects laid over it. Genre ids
 * defined in QuizData.Genre get a named sprite from the tables below. Other ids get a texture from
 * BattleBundleManager on a separate "ex" object, and only one of the two is visible at a time.
 * RequestBlinkSpPanelIcon spawns special-panel effects, icons and frames, then requests the
 * BlinkIcon function so Update alternately fades the genre label and the special icons;
 * RequestStopSpecialPanelEffect destroys them and restores the label. The alternation index and
 * timer are static and shared by every panel. Only the panel that claimed them first after
 * ResetInitializeFlag advances them, which keeps all blinking panels in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-panel component. Its active function and state are read through GameFunction and GameState,
/// and its label objects come from the inspector or from SetGenreTextObj.
/// </summary>
public class GenrePanel : CustomBehaviour
{
    //====================================================
    // 【列挙型】
    //====================================================

    //--------------------------------
    // ジャンルパネルの機能番号
    //--------------------------------
    public enum Function : int
    {
        None = 0,		    // なし
        /// <summary>
        /// Requested at the end of RequestBlinkSpPanelIcon; Func_BlinkIcon stops fading and calls
        /// FinishFunction once the icon or the label object is gone.
        /// </summary>
        BlinkIcon = 1,      // アイコン点滅
    }

    //--------------------------------
    // 各機能の状態番号
    //--------------------------------
    private const int BLINK_ICON_STATE_BLINK = 1;

    //====================================================
    // 【定数】
    //====================================================

    public const float ICON_SWITCH_INTERVAL = 1.5f;     // 左右アイコン切り替え周期
    public const float NEW_GENRE_PANEL_TYPE_POS_Y = 15.5f;                  // 新パネルタイプ時の座布団 Y 位置
    public const float NEW_GENRE_PANEL_TYPE_ANALYZE_ANIGAME_POS_Y = 10f;    // 新パネルタイプ・正答率表示時の座布団 Y 位置
    public const float NEWS_GENRE_TEXT_OFFSET_Y = 15f;                      // ニュースジャンルの座布団 Y オフセット
    /// <summary>
    /// Opaque white, used to undo the alpha left on sprites and materials by blinking.
    /// </summary>
    private readonly Color REFRESH_COLOR = new Color(1f, 1f, 1f, 1f);           // スプライトの表示色

    /// <summary>
    /// Looked up when the component instance is created; RefreshPanel swaps materials still using
    /// "ex2D/Add" over to this shader.
    /// </summary>
    private readonly Shader REFRESH_SHADER = Shader.Find("ex2D/Alpha Blended"); // 通常スプライトの描画カスタムシェーダー
    /// <summary>
    /// Applied unconditionally by RefreshSupportPanel to both supporter sprites.
    /// </summary>
    private readonly Shader SUPPORT_PANEL_REFRESH_SHADER = Shader.Find("Custom/CardChara");     // サポートパネルのスプライトのカスタムシェーダー

    // ジャンルIDと座布団スプライト名の対応
    private readonly Dictionary<int, string> GENRE_NAME_FILENAME_DIC = new Dictionary<int, string>()
    {
        { 0, "genre_entertainment" },
        { 1, "genre_anigame" },
        { 2, "genre_humanities" },
        { 3, "genre_science" },
        { 4, "genre_encyclopaedic-knowledge" },
        { 5, "genre_sport" },
        { 6, "genre_event" },
        { 100, "genre_english" },
        { 101, "genre_calculation" },
        { 102, "genre_news" },
    };

    // サブジャンルIDとサブ座布団スプライト名の対応
    private readonly Dictionary<int, string> SUB_GENRE_NAME_FILENAME_DIC = new Dictionary<int, string>()
    {
        { 0, "genre_news_1970" },
        { 1, "genre_news_1980" },
        { 2, "genre_news_1990" },
        { 3, "genre_news_2000" },
        { 4, "genre_news_2010" },
    };

    /// <summary>
    /// GENRE_TEXT_ROOT is searched under the root passed to SetGenreTextObj, and the next three
    /// names are searched under that child.
    /// </summary>
    public static readonly string GENRE_TEXT_ROOT = "GenreTextSpriteRoot";
    public static readonly string GENRE_TEXT_DEFAULT = "GenreText";
    public static readonly string SUB_GENRE_TEXT_DEFAULT = "SubGenreText";
    public static readonly string GENRE_TEXT_EX_GENRE = "ExGenreText";
    /// <summary>
    /// Relative paths passed to transform.FindChild by RefreshSupportPanel when the matching
    /// inspector references are empty.
    /// </summary>
    public static readonly string SUPPORTER_SPHERE_PATH = "GenreSphere/Supporter";
    public static readonly string SUPPORTER_PANEL_PATH = "SupporterPanel";
    public static readonly string BUNDLE_PANEL_PATH = "BundlePanelRoot";

    //====================================================
    // 【staticprivate変数】
    //====================================================
    private static int m_iconIndex = 1;                            // アイコンの画像種別Index
    /// <summary>
    /// Static like the index above, so a single timer and index serve every GenrePanel; only the
    /// owner panel advances them in Update, and the others just read them, so all panels fade in
    /// the same phase.
    /// </summary>
    private static float m_iconTimer;                                // アイコン切り替え用に時間計測
    /// <summary>
    /// Cleared by ResetInitializeFlag; the first RequestBlinkSpPanelIcon after that makes its panel
    /// the owner and resets the shared phase.
    /// </summary>
    private static bool m_isInitialize;            // 初期化処理済であるか

    //====================================================
    // 【変数】
    //====================================================
    [SerializeField]
    private GameObject m_genreTextObject = null;            // 座布団表示オブジェクト
    /// <summary>
    /// Fetched from m_genreTextObject with GetComponent when left empty.
    /// </summary>
    [SerializeField]
    private exSprite m_genreTextSprite = null;              // 座布団表示スプライト

    /// <summary>
    /// Shows a bundle-provided texture for genre ids outside QuizData.Genre;
    /// ActivateDefaultGenreTextSprite keeps it hidden whenever the standard label objects are
    /// shown.
    /// </summary>
    [SerializeField]
    private GameObject m_exGenreSpriteObj = null;

    /// <summary>
    /// Only used for the News genre, where it shows the sub-genre sprite below the main label.
    /// </summary>
    [SerializeField]
    private GameObject m_subGenreTextObject = null;            // 座布団表示オブジェクト
    [SerializeField]
    private exSprite m_subGenreTextSprite = null;              // 座布団表示スプライト

    /// <summary>
    /// The sphere and circle references may be empty in the inspector; RefreshPanel then looks them
    /// up by child name.
    /// </summary>
    [SerializeField]
    private GameObject m_sphereObj = null;                  // 球体オブジェクト
    [SerializeField]
    private exSprite m_genreSphereSprite = null;            // 球体スプライト
    [SerializeField]
    private GameObject m_sphereAddObj = null;               // 球体用ADDオブジェクト
    [SerializeField]
    private exSprite m_genreSphereAddSprite = null;         // 球体用ADDスプライト

    [SerializeField]
    private GameObject m_circleObj = null;					// ジャンルサークルオブジェクト
    [SerializeField]
    private exSprite m_genreCircleSprite = null;			// ジャンルサークルスプライト
    [SerializeField]
    private GameObject m_circleAddObj = null;				// ジャンルサークルADDオブジェクト
    [SerializeField]
    private exSprite m_genreCircleAddSprite = null;			// ジャンルサークルADDスプライト


    /// <summary>
    /// Filled by RefreshSupportPanel from SUPPORTER_SPHERE_PATH and SUPPORTER_PANEL_PATH when
    /// empty.
    /// </summary>
    [SerializeField]
    private GameObject m_supporterObj = null;               // サポーター画像オブジェクト
    [SerializeField]
    private exSprite m_supporterSprite = null;              // サポーター画像スプライト
    [SerializeField]
    private GameObject m_supporterPanelObj = null;               // サポーター画像オブジェクト
    [SerializeField]
    private exSprite m_supporterPanelSprite = null;              // サポーター画像スプライト

    //====================================================
    // 【private変数】
    //====================================================
    private GameObject m_bundlePanelGenreText = null;       // パネルに付加する座布団のオブジェクト参照(バンドル時に使用)

    /// <summary>
    /// Created by RequestBlinkSpPanelIcon and destroyed by RequestStopSpecialPanelEffect. The
    /// appear effect is not parented to this panel; it is only placed at the label's world
    /// position.
    /// </summary>
    private GameObject m_spPanelAppearEffect = null;        // 特殊パネルアピール演出Prefabオブジェクト
    private GameObject m_spPanelIcon = null;                // 出現特殊パネルアイコンPrefabオブジェクト
    /// <summary>
    /// The frame effects are parented to this panel, with the basis frame at local z -2 and the
    /// gold frame at -1.
    /// </summary>
    private GameObject m_spPanelFrameEffect = null;			// ジャンルパネル枠画像エフェクトPrefabオブジェクト
    private GameObject m_spPanelFrameEffectGold = null;		// ジャンルパネル枠画像エフェクトPrefabオブジェクト
    /// <summary>
    /// Holds the icon as its child; Func_BlinkIcon fades the icon and its value text through this
    /// object's QuizSPPanelRoot.
    /// </summary>
    private GameObject m_spPanelRoot = null;                // 出現特殊パネル管理オブジェクト

    /// <summary>
    /// This second set is filled only when the quiz has two or more special types; otherwise it
    /// stays null.
    /// </summary>
    private GameObject m_spPanelAppearEffect2 = null;        // 特殊パネルアピール演出Prefabオブジェクト
    private GameObject m_spPanelIcon2 = null;                // 出現特殊パネルアイコンPrefabオブジェクト
    private GameObject m_spPanelRoot2 = null;                // 出現特殊パネル管理オブジェクト

    /// <summary>
    /// True only on the panel that claimed the shared timer, so the timer advances once per frame
    /// rather than once per panel.
    /// </summary>
    private bool m_isOwner = false;                         // 自分が「パネルの処理をする人」であるか



    //============================================================
    //
    // 更新処理
    //
    //============================================================
    private void Update()
    {
        // Set through RequestFunction; any value other than BlinkIcon runs nothing here.
        Function function = (Function)GameFunction;

        switch (function)
        {
            //--------------------------
            // アイコン点滅
            //--------------------------
            case Function.BlinkIcon:
                Func_BlinkIcon();
                break;
        }

        // 自分が座布団の演出処理をする人なら
        if (m_isOwner)
        {
            // 次の順に表示
            // パネルジャンル
            // 特殊パネルアイコン

            // 切り替え時間を超えたら
            if (m_iconTimer > ICON_SWITCH_INTERVAL)
            {
                // 左右アイコン切り替え処理
                m_iconIndex++;
                // The index alternates 0, 1, 0, …: 0 fades the genre label and 1 fades the special
                // icons.
                m_iconIndex %= 2;
                // Restarting at 0 also restarts the sine fade curve in Func_BlinkIcon for the next
                // half.
                m_iconTimer = 0;
            }

            // 時間計測
            m_iconTimer += Time.deltaTime;
        }
    }

    //============================================================
    //
    // アイコン点滅機能処理
    //
    //============================================================
    private void Func_BlinkIcon()
    {
        // 状態番号取得
        int state = GameState;

        // Only BLINK_ICON_STATE_BLINK does work; any other state leaves every sprite as it is.
        switch (state)
        {
            //------------------------
            // アイコン点滅
            //------------------------
            case BLINK_ICON_STATE_BLINK:
                // エフェクト自身も廃棄されているか、ジャンルパネルが既に存在していないなら
                if (m_spPanelIcon == null
                || m_genreTextObject == null)
                {
                    // 機能処理を終了し待機状態へ
                    FinishFunction();
                    // Leaves without touching colors once either object has been destroyed or
                    // never existed.
                    break;
                }

                // アルファ値を時間計測に合わせて徐々に変動させる
                float alphaRate = 0.0f;
                // The alpha follows half a sine wave over one interval, scaled by 1.5 and capped
                // at 1. For example, timer 0 gives 0, 0.25 gives sin(π/6)·1.5 = 0.75, 0.75 gives
                // 1.5 capped to 1, and 1.5 gives sin(π) ≈ 0. Each item therefore fades in, holds,
                // and fades out before the index switches.
                alphaRate = Mathf.Min(Mathf.Sin(m_iconTimer / ICON_SWITCH_INTERVAL * Mathf.PI) * ICON_SWITCH_INTERVAL, 1.0f);

                // ジャンルパネルの点滅
                if (m_iconIndex == 0)
                {
                    // While the standard label is active its sprites are faded; otherwise the ex
                    // object is faded through its material's "_Color".
                    if (m_genreTextObject.activeSelf)
                    {
                        // 座布団表示スプライトが存在したら
                        if (m_genreTextSprite != null)
                        {
                            m_genreTextSprite.color = new Color(1f, 1f, 1f, alphaRate);
                        }

                        if (m_subGenreTextSprite != null)
                        {
                            m_subGenreTextSprite.color = new Color(1f, 1f, 1f, alphaRate);
                        }

                    }
                    else if (m_exGenreSpriteObj != null)
                    {
                        m_exGenreSpriteObj.renderer.material.SetColor("_Color", new Color(1f, 1f, 1f, alphaRate));
                    }

                    // A label copy registered for bundle display fades with the same alpha as this
                    // panel's label.
                    if (m_bundlePanelGenreText != null)
                    {
                        m_bundlePanelGenreText.renderer.material.SetColor("_Color", new Color(1f, 1f, 1f, alphaRate));
                    }
                }
                // 特殊パネルアイコンの点滅
                else
                {
                    RequestBlinkSpPanelIconAndParam(alphaRate);
                }
                break;
        }
    }

    //------------------------------------------------------------
    // 特殊パネルのアイコンと、特殊パネルの効果中数値をアルファ徐々に変化させる
    //------------------------------------------------------------
    private void RequestBlinkSpPanelIconAndParam(float alphaRate)
    {
        // Uses the first root without a null check, so this is only reached while the blink
        // function is active after RequestBlinkSpPanelIcon.
        QuizSPPanelRoot spPanel = m_spPanelRoot.GetComponent<QuizSPPanelRoot>();
        if (spPanel != null)
        {
            spPanel.SetIconAndFontColor(alphaRate);
        }

        // The second root exists only when two special types were set up.
        if (m_spPanelRoot2 != null)
        {
            QuizSPPanelRoot spPanel2 = m_spPanelRoot2.GetComponent<QuizSPPanelRoot>();
            if (spPanel2 != null)
            {
                spPanel2.SetIconAndFontColor(alphaRate);
            }
        }
    }

    //============================================================
    //
    // 特殊パネルのアイコンを表示
    //
    //============================================================
    public void RequestBlinkSpPanelIcon(QuizData quizData, bool isNewQuizPanelType)
    {
        // The list must hold at least one entry, because index 0 is read without a check; entries
        // past index 1 are ignored.
        List<int> spTypes = quizData.spPanelTypes;

        // The prefab name is built from the SPPANELTYPE enum member name, so every enum member
        // used needs matching SpPanel_ and SpPanelIcon_ prefabs under Resources.
        string path = string.Format("Prefabs/SpecialPanel/SpPanel_{0}", ((SPPANELTYPE)spTypes[0]).ToString());

        // 演出Prefabをロード
        GameObject obj1 = (GameObject)Instantiate(Resources.Load(path));
        GameObject genreTextObj = GetGenreTextObject();
        Transform prefabTransform = genreTextObj.transform;
        // 位置調整
        Vector3 position = prefabTransform.position;
        // Subtracting 50 from z puts the effect in front of the label, whether the label is the
        // standard or the ex object.
        position.z = position.z - 50.0f;
        Transform transform = obj1.transform;
        transform.position = position;
        transform.localScale = new Vector3(1f, 1, 1f);

        m_spPanelRoot = (GameObject)Instantiate(Resources.Load("Prefabs/SpecialPanel/QuizSPPanelRoot"));
        m_spPanelRoot.transform.parent = gameObject.transform;
        // The root sits to the right of the panel center (x 40) and in front of it (z -50).
        m_spPanelRoot.transform.localPosition = new Vector3(40, 0, -50f);
        QuizSPPanelRoot spPanel1 = m_spPanelRoot.GetComponent<QuizSPPanelRoot>();

        path = string.Format("Prefabs/SpecialPanel/SpPanelIcon_{0}", ((SPPANELTYPE)spTypes[0]).ToString());
        m_spPanelIcon = (GameObject)Instantiate(Resources.Load(path));
        exSprite icon1 = m_spPanelIcon.GetComponent<exSprite>();
        // The icon starts fully transparent; only the blink fade makes it visible.
        icon1.color = new Color(1f, 1f, 1f, 0f);
        Transform parent = m_spPanelIcon.transform;
        parent.parent = m_spPanelRoot.transform;
        // On the new panel type the icon is raised by the same 15.5 used for the genre label.
        parent.localPosition = new Vector3(0, isNewQuizPanelType ? GenrePanel.NEW_GENRE_PANEL_TYPE_POS_Y : 0.0f, 0);
        icon1.scale = new Vector2(0.8f, 0.8f);

        if (spPanel1 != null)
        {
            spPanel1.SetSPPanelIcon(m_spPanelIcon);
            int value = 0;
            // A type without an entry in spPanelRatioValueDic leaves value at 0, which is then
            // shown as the parameter.
            quizData.spPanelRatioValueDic.TryGetValue(quizData.spPanelTypes[0], out value);
            spPanel1.SetParamText((SPPANELTYPE)quizData.spPanelTypes[0], value, isNewQuizPanelType);
            spPanel1.AdjustObjectPos((SPPANELTYPE)quizData.spPanelTypes[0]);
        }

        // 第2特殊! (ない場合もあるよ)
        GameObject obj2 = null;
        // With two types the layout splits. The first effect moves up 25 and shrinks to 0.7, and
        // its root moves to y 18. The second effect goes 25 below the label, and its root goes to
        // y -18.
        if (spTypes.Count > 1)
        {
            // 調整
            position.y = position.y + 25.0f;
            // transform still refers to the first effect, so this line moves the already placed
            // first effect.
            transform.position = position;
            transform.localScale = new Vector3(0.7f, 0.7f, 1);
            m_spPanelRoot.transform.localPosition = new Vector3(40, 18, -50f);

            path = string.Format("Prefabs/SpecialPanel/SpPanel_{0}", ((SPPANELTYPE)spTypes[1]).ToString());
            obj2 = (GameObject)Instantiate(Resources.Load(path));
            // 位置調整
            position = prefabTransform.position;
            // ジャンルパネルから前に持ってくる...少年少女だと座布団の背後に来る
            position.z = position.z - 50.0f;
            position.y = position.y - 25.0f;
            Transform transform2 = obj2.transform;
            transform2.position = position;
            transform2.localScale = new Vector3(0.7f, 0.7f, 1f);


            m_spPanelRoot2 = (GameObject)Instantiate(Resources.Load("Prefabs/SpecialPanel/QuizSPPanelRoot"));
            m_spPanelRoot2.transform.parent = gameObject.transform;
            m_spPanelRoot2.transform.localPosition = new Vector3(40, -18, -50f);
            QuizSPPanelRoot spPanel2 = m_spPanelRoot2.GetComponent<QuizSPPanelRoot>();

            path = string.Format("Prefabs/SpecialPanel/SpPanelIcon_{0}", ((SPPANELTYPE)spTypes[1]).ToString());
            m_spPanelIcon2 = (GameObject)Instantiate(Resources.Load(path));
            exSprite icon2 = m_spPanelIcon2.GetComponent<exSprite>();
            icon2.color = new Color(1f, 1f, 1f, 0f);
            Transform parent2 = m_spPanelIcon2.transform;
            parent2.parent = m_spPanelRoot2.transform;
            parent2.localPosition = new Vector3(0, isNewQuizPanelType ? GenrePanel.NEW_GENRE_PANEL_TYPE_POS_Y : 0.0f, 0);
            if (spPanel2 != null)
            {
                spPanel2.SetSPPanelIcon(m_spPanelIcon2);
                int value2 = 0;
                quizData.spPanelRatioValueDic.TryGetValue(quizData.spPanelTypes[1], out value2);
                spPanel2.SetParamText((SPPANELTYPE)quizData.spPanelTypes[1], value2, isNewQuizPanelType);
                spPanel2.AdjustObjectPos((SPPANELTYPE)quizData.spPanelTypes[1]);
            }

            // 第一第二特殊で位置を変えるのは親に！
            m_spPanelRoot.GetComponent<QuizSPPanelRoot>().AdjustIconPosAndSizeForMultiSpPanel(true, isNewQuizPanelType);
            // The roots, not the icons, are told which is the first and which is the second, so
            // each one arranges its own icon and text.
            spPanel2.AdjustIconPosAndSizeForMultiSpPanel(false, isNewQuizPanelType);
        }

        // 枠ゴールド
        path = string.Format("Prefabs/SpecialPanel/SpPanelFrameGold", spTypes[0].ToString());
        GameObject obj3 = (GameObject)Instantiate(Resources.Load(path));    // SpPanelFrame
        Transform transform3 = obj3.transform;
        transform3.parent = this.transform;
        // Vector3.back is (0, 0, -1), so the gold frame sits one unit in front of the panel and
        // the basis frame two units in front.
        transform3.localPosition = Vector3.back;
        m_spPanelFrameEffectGold = obj3;

        // 枠影
        path = string.Format("Prefabs/SpecialPanel/SpPanelFrameBasis", spTypes[0].ToString());
        obj3 = (GameObject)Instantiate(Resources.Load(path));    // SpPanelFrame
        transform3 = obj3.transform;
        transform3.parent = this.transform;
        transform3.localPosition = Vector3.back * 2;
        m_spPanelFrameEffect = obj3;


        // 一回目だけ初期化---- ※※この'判定'ないと同ワードをバウンドしてるだけでアイコン点滅が止まる
        if (!m_isInitialize)
        {
            // Index 0 with the timer at the interval starts the label fade at its end, with alpha
            // near 0. The owner then switches to the icons within the next couple of frames, since
            // the switch needs the timer to exceed the interval.
            m_iconIndex = 0;
            m_iconTimer = ICON_SWITCH_INTERVAL;

            // 自分自身を処理主として管理
            m_isOwner = true;

            // 初期化を終了
            m_isInitialize = true;
        }

        // 登録
        m_spPanelAppearEffect = obj1;
        // obj2 is null for a single special type, which RequestStopSpecialPanelEffect checks
        // before destroying.
        m_spPanelAppearEffect2 = obj2;

        // 点滅機能
        RequestFunction((int)Function.BlinkIcon);
    }

    //============================================================
    //
    // 特殊パネルのアイコン表示を停止させる
    //
    //============================================================
    public void RequestStopSpecialPanelEffect()
    {
        // パネルアピールオブジェクトが残っていたら削除する
        if (m_spPanelAppearEffect != null)
        {
            Utils.SafeDestroy(ref m_spPanelAppearEffect);
        }

        // 第2パネルアピールオブジェクトが残っていたら削除する
        if (m_spPanelAppearEffect2 != null)
        {
            Utils.SafeDestroy(ref m_spPanelAppearEffect2);
        }

        // ジャンルパネルを表示するオブジェクト
        GameObject genreTextObj = GetGenreTextObject();
        // 再表示させる
        genreTextObj.SetActive(true);

        // 座布団表示スプライトが存在したら
        if (m_genreTextSprite != null)
        {
            // The color resets undo whatever alpha the blinking left on the label sprites and the
            // ex material.
            m_genreTextSprite.color = REFRESH_COLOR;
        }

        // エックス座布団画像表示スプライトが存在したら
        if (m_exGenreSpriteObj != null)
        {
            m_exGenreSpriteObj.renderer.material.SetColor("_Color", REFRESH_COLOR);
        }

        // サブ座布団表示スプライトが存在したら
        if (m_subGenreTextSprite != null)
        {
            m_subGenreTextSprite.color = REFRESH_COLOR;
        }

        // 特殊パネルアイコンが存在したら
        if (m_spPanelIcon != null)
        {
            Utils.SafeDestroy(ref m_spPanelIcon);
        }

        // 特殊パネルルートが存在したら
        if (m_spPanelRoot != null)
        {
            Utils.SafeDestroy(ref m_spPanelRoot);
        }

        // 特殊パネルアイコンが存在したら
        if (m_spPanelIcon2 != null)
        {
            Utils.SafeDestroy(ref m_spPanelIcon2);
        }

        // 特殊パネルパネルが存在したら
        if (m_spPanelRoot2 != null)
        {
            Utils.SafeDestroy(ref m_spPanelRoot2);
        }

        // パネル枠エフェクトが存在したら
        if (m_spPanelFrameEffect != null)
        {
            Utils.SafeDestroy(ref m_spPanelFrameEffect);
        }

        // ゴールドパネル枠エフェクトが存在したら
        if (m_spPanelFrameEffectGold != null)
        {
            Utils.SafeDestroy(ref m_spPanelFrameEffectGold);
        }

        // 特殊パネルなしに表示切替
        FinishFunction();
    }

    //============================================================
    //
    // サポーターパネル設定を行う
    //
    //============================================================
    public void RequestSupporterPanelIcon(Texture2D img)
    {

    }

    //============================================================
    //
    // 座布団初期化のフラグを落とす
    //
    //============================================================
    public static void ResetInitializeFlag()
    {
        // 初期化処理を落とす
        m_isInitialize = false;
    }

    /// <summary>
    /// Converts additive child sprites back to alpha blending with opaque white. Objects whose
    /// material is not "ex2D/Add" are left untouched, so calling this again does nothing to objects
    /// already converted.
    /// </summary>
    public void RefreshPanel()
    {
        // The label objects are never searched by name here; they come from the inspector or from
        // SetGenreTextObj.
        if (m_genreTextObject != null && m_genreTextObject.renderer.material.shader.name == "ex2D/Add")
        {
            if (m_genreTextSprite == null)
            {
                m_genreTextSprite = m_genreTextObject.GetComponent<exSprite>();
            }
            if (m_genreTextSprite != null)
            {
                m_genreTextObject.renderer.material.shader = REFRESH_SHADER;
                m_genreTextSprite.color = REFRESH_COLOR;
            }
        }
        if (m_subGenreTextObject != null && m_subGenreTextObject.renderer.material.shader.name == "ex2D/Add")
        {
            if (m_subGenreTextSprite == null)
            {
                m_subGenreTextSprite = m_subGenreTextObject.GetComponent<exSprite>();
            }
            if (m_subGenreTextSprite != null)
            {
                m_subGenreTextSprite.renderer.material.shader = REFRESH_SHADER;
                m_subGenreTextSprite.color = REFRESH_COLOR;
            }
        }
        // Sphere and circle objects are found lazily by child name and cached in the fields for
        // later calls.
        if(m_sphereObj == null)
        {
            Transform spherObj = transform.FindChild( "GenreSphere" );
            if( spherObj != null )
            {
                m_sphereObj = spherObj.gameObject;
            }
        }
        if(m_sphereObj != null && m_sphereObj.renderer.material.shader.name == "ex2D/Add")
        {
            if(m_genreSphereSprite == null )
            {
                m_genreSphereSprite = m_sphereObj.GetComponent<exSprite>();
            }
            if( m_genreSphereSprite != null )
            {
                m_sphereObj.renderer.material.shader = REFRESH_SHADER;
                m_genreSphereSprite.color = REFRESH_COLOR;
            }
        }
        if (m_sphereAddObj == null)
        {
            Transform spherAddObj = transform.FindChild("GenreSphere_Add");
            if (spherAddObj != null)
            {
                m_sphereAddObj = spherAddObj.gameObject;
            }
        }
        if (m_sphereAddObj != null && m_sphereAddObj.renderer.material.shader.name == "ex2D/Add")
        {
            if (m_genreSphereAddSprite == null)
            {
                m_genreSphereAddSprite = m_sphereAddObj.GetComponent<exSprite>();
            }
            if (m_genreSphereAddSprite != null)
            {
                m_sphereAddObj.renderer.material.shader = REFRESH_SHADER;
                m_genreSphereAddSprite.color = REFRESH_COLOR;
            }
        }
        if (m_circleObj == null)
        {
            Transform circleObj = transform.FindChild("GenreCircle");
            if (circleObj != null)
            {
                m_circleObj = circleObj.gameObject;
            }
        }
        if (m_circleObj != null && m_circleObj.renderer.material.shader.name == "ex2D/Add")
        {
            if (m_genreCircleSprite == null)
            {
                m_genreCircleSprite = m_circleObj.GetComponent<exSprite>();
            }
            if (m_genreCircleSprite != null)
            {
                m_circleObj.renderer.material.shader = REFRESH_SHADER;
                m_genreCircleSprite.color = REFRESH_COLOR;
            }
        }
        if (m_circleAddObj == null)
        {
            Transform circleAddObj = transform.FindChild("GenreCircle");
            if (circleAddObj != null)
            {
                m_circleAddObj = circleAddObj.gameObject;
            }
        }
        if (m_circleAddObj != null && m_circleAddObj.renderer.material.shader.name == "ex2D/Add")
        {
            if (m_genreCircleAddSprite == null)
            {
                m_genreCircleAddSprite = m_circleAddObj.GetComponent<exSprite>();
            }
            if (m_genreCircleAddSprite != null)
            {
                m_circleAddObj.renderer.material.shader = REFRESH_SHADER;
                m_genreCircleAddSprite.color = REFRESH_COLOR;
            }
        }
    } // RefreshPanel()

    /// <summary>
    /// Unlike RefreshPanel, this sets the shader and color without checking the current shader, so
    /// every call reapplies them.
    /// </summary>
    public void RefreshSupportPanel()
    {
        if (m_supporterObj == null)
        {
            // FindChild with a slash path searches nested children, here "Supporter" under
            // "GenreSphere".
            Transform supporterObj = transform.FindChild( SUPPORTER_SPHERE_PATH );
            if (supporterObj != null)
            {
                m_supporterObj = supporterObj.gameObject;
            }
        }
        if (m_supporterObj != null)
        {
            if (m_supporterSprite == null)
            {
                m_supporterSprite = m_supporterObj.GetComponent<exSprite>();
            }
            if (m_supporterSprite != null)
            {
                m_supporterSprite.color = REFRESH_COLOR;
                m_supporterSprite.renderer.material.shader = SUPPORT_PANEL_REFRESH_SHADER;
            }
        }
        if (m_supporterPanelObj == null)
        {
            Transform supporterPanelObj = transform.FindChild( SUPPORTER_PANEL_PATH );
            if (supporterPanelObj != null)
            {
                m_supporterPanelObj = supporterPanelObj.gameObject;
            }
        }
        if (m_supporterPanelObj != null)
        {
            if (m_supporterPanelSprite == null)
            {
                m_supporterPanelSprite = m_supporterPanelObj.GetComponent<exSprite>();
            }
            if (m_supporterPanelSprite != null)
            {
                m_supporterPanelSprite.color = REFRESH_COLOR;
                m_supporterPanelSprite.renderer.material.shader = SUPPORT_PANEL_REFRESH_SHADER;
            }
        }
    }

    //------------------------------------------------------------
    // Prefabの子供のGameObjectを走査してオブジェクトを参照しておく
    //
    //  ジャンルパネル本体の子オブジェクトに「GenreTextSpriteRoot」を用意する
    //  「GenreTextSpriteRoot」の子オブジェクトが座布団を表示するオブジェクト
    //
    //------------------------------------------------------------
    public void SetGenreTextObj(GameObject _root)
    {
        // A null root, a missing GENRE_TEXT_ROOT child, or already bound objects all return
        // without changes.
        if (_root == null)
        {
            return;
        }
        // Binding happens only once; later calls keep the first objects even if a different root
        // is passed.
        if (m_genreTextObject != null || m_exGenreSpriteObj != null)
        {
            return;
        }

        // 検索用に親を取得する
        Transform parentPanel = _root.transform.Find(GENRE_TEXT_ROOT);
        if (parentPanel == null)
        {
            return;
        }

        // 座布団スプライト管理オブジェクトをスクリプト内で参照する
        m_genreTextObject = parentPanel.Find(GENRE_TEXT_DEFAULT).gameObject;
        // All three children must exist. Find returns null for a missing one, and reading
        // .gameObject then throws; m_genreTextObject is assigned before this line, so it can be
        // left set while the others stay empty.
        m_subGenreTextObject = parentPanel.Find(SUB_GENRE_TEXT_DEFAULT).gameObject;   // サブ座布団用の管理オブジェクト
        m_exGenreSpriteObj = parentPanel.Find(GENRE_TEXT_EX_GENRE).gameObject;      // EX座布団用の管理オブジェクト

    }

    //------------------------------------------------------------
    // 優先するパネルジャンルオブジェクトを切り替える
    //　○重要○一つのオブジェクト内に表示する座布団は一枚のみ
    //------------------------------------------------------------
    private void ActivateDefaultGenreTextSprite(bool _active)
    {
        // Only one label can be visible: the standard and sub labels follow _active, and the ex
        // object takes the opposite value.
        if (m_genreTextObject != null)
        {
            m_genreTextObject.SetActive(_active);
        }
        if (m_subGenreTextObject != null)
        {
            m_subGenreTextObject.SetActive(_active);
        }
        if (m_exGenreSpriteObj != null)
        {
            // Hiding the ex object also means GetGenreTextObject returns the standard label from
            // then on.
            m_exGenreSpriteObj.SetActive(!_active);
        }
    }


    //------------------------------------------------------------
    // パネルジャンルのスプライトを表示する(Q42.クイズデータに対応)
    //　_genreId    : 座布団に対応するジャンルID
    //  _subGenreId : サブジャンルID(ニュースジャンルのみ使用)
    //------------------------------------------------------------
    public void SetDefaultGenreTextSprite(int _genreId, bool canDisplayAccuraryRate, bool isNewQuizType, int _subGenreId = -1)
    {
        // Does nothing until the label object is bound, so SetGenreTextObj or the inspector must
        // provide it first.
        if (m_genreTextObject == null)
        {
            return;
        }

        //  _genreIdに対応したジャンルパネルが無ければ、ジャンルをその他にする
        int checkedGenreId = _genreId;
        // A negative id, or one not defined in QuizData.Genre, is shown as Event. For example, -1
        // maps to Event even though the table has no -1 entry.
        if (checkedGenreId <= -1 || Enum.IsDefined(typeof(QuizData.Genre), checkedGenreId) == false)
        {
            checkedGenreId = (int)QuizData.Genre.Event;
        }

        // The standard label is shown and the ex object hidden before the sprites are changed.
        ActivateDefaultGenreTextSprite(true);
        if (m_genreTextSprite == null)
        {
            m_genreTextSprite = m_genreTextObject.GetComponent<exSprite>();

            if (m_genreTextSprite == null)
            {
                return;
            }
        }

        if (m_subGenreTextSprite == null)
        {
            m_subGenreTextSprite = m_subGenreTextObject.GetComponent<exSprite>();
        }


        // ジャンルスプライトを変更する
        string spriteName = string.Empty;
        // An id defined in the enum but missing from the table leaves spriteName null, and the
        // current sprite stays.
        GENRE_NAME_FILENAME_DIC.TryGetValue(checkedGenreId, out spriteName);
        if (!string.IsNullOrEmpty(spriteName))
        {
            Utils.ReplaceSpriteByName(m_genreTextSprite, spriteName);
        }


        // サブジャンルを持つジャンルの場合はサブジャンルスプライトを再設定する
        if (checkedGenreId == (int)QuizData.Genre.News)
        {
            // The default _subGenreId -1, or any id not in the sub table, leaves spriteName null.
            // The sub sprite then keeps its previous image and enabled state.
            SUB_GENRE_NAME_FILENAME_DIC.TryGetValue(_subGenreId, out spriteName);
            if (!string.IsNullOrEmpty(spriteName) && m_subGenreTextSprite != null)
            {
                m_subGenreTextSprite.enabled = true;
                Utils.ReplaceSpriteByName(m_subGenreTextSprite, spriteName);
            }
        }
        else
        {
            if (m_subGenreTextSprite != null)
            {
                // Other genres hide the sub sprite by disabling the component; its object stays
                // active.
                m_subGenreTextSprite.enabled = false;
            }
        }


        // ジャンルパネルの Y 位置を変更する
        Vector3 genreTextPos = m_genreTextSprite.transform.localPosition;

        // Only the Y coordinate is set; X and Z keep their current local values.
        if (!isNewQuizType)
        {
            genreTextPos.y = 0.0f;
        }
        else
        {
            // On the new panel type, AniGame and News sit lower (10 instead of 15.5) only when the
            // accuracy rate is displayed.
            if (canDisplayAccuraryRate &&
                (checkedGenreId == (int)QuizData.Genre.AniGame ||
                checkedGenreId == (int)QuizData.Genre.News))
            {
                genreTextPos.y = NEW_GENRE_PANEL_TYPE_ANALYZE_ANIGAME_POS_Y;
            }
            else
            {
                genreTextPos.y = NEW_GENRE_PANEL_TYPE_POS_Y;
            }
        }

        // News splits the pair around the base Y. For example, the new type with accuracy shown
        // has base 10, so the main label goes to 25 and the sub label to -5; the old type places
        // them at 15 and -15.
        if (checkedGenreId == (int)QuizData.Genre.News)
        {
            Vector3 subGenreTextPos = genreTextPos;
            genreTextPos.y += NEWS_GENRE_TEXT_OFFSET_Y;
            subGenreTextPos.y -= NEWS_GENRE_TEXT_OFFSET_Y;

            if (m_subGenreTextSprite != null)
            {
                m_subGenreTextSprite.transform.localPosition = subGenreTextPos;
            }
        }

        // The label's position is written after the News adjustment, so the +15 offset is
        // included.
        m_genreTextSprite.transform.localPosition = genreTextPos;


        if (m_genreTextObject != null)
        {
            // Any iTween components still attached to the three label objects are removed after
            // the new sprite and position are set.
            ForceDestroyTweens(m_genreTextObject);
        }
        if (m_subGenreTextObject != null)
        {
            ForceDestroyTweens(m_subGenreTextObject);
        }
        if (m_exGenreSpriteObj != null)
        {
            ForceDestroyTweens(m_exGenreSpriteObj);
        }


    } // SetDefaultGenreTextSprite()

    private void ForceDestroyTweens(GameObject obj)
    {
        // Only components on the object itself are collected; tweens on its children are left
        // running.
        iTween[] tweens = obj.GetComponents<iTween>();
        foreach (var twenn in tweens)
        {
            // Unity's Destroy takes effect at the end of the current frame, so the tweens are gone
            // from the next frame on.
            Destroy(twenn);
        }
    }


    /// <summary>
    /// Defined genres take the standard path directly. Other ids show the bundle texture, and Event
    /// is used when the ex object or the texture is missing.
    /// </summary>
    public void SetExGenreTextSprite(int _genreId, bool canDisplayAccuraryRate, bool isNewQuizType)
    {

        if (Enum.IsDefined(typeof(QuizData.Genre), _genreId))
        {
            SetDefaultGenreTextSprite(_genreId, canDisplayAccuraryRate, isNewQuizType);
            return;
        }

        if (m_exGenreSpriteObj == null)
        {
            SetDefaultGenreTextSprite((int)QuizData.Genre.Event, canDisplayAccuraryRate, isNewQuizType);
            return;
        }

        // GetExGenrePanelSprite returns null when BattleBundleManager is missing or has no texture
        // for the id.
        Texture2D genreTexture = GetExGenrePanelSprite(_genreId);
        if (genreTexture == null)
        {
            SetDefaultGenreTextSprite((int)QuizData.Genre.Event, canDisplayAccuraryRate, isNewQuizType);
            return;
        }

        // The standard label is hidden before the texture is assigned, so the ex object is the
        // only label shown.
        ActivateDefaultGenreTextSprite(false);
        m_exGenreSpriteObj.renderer.material.mainTexture = genreTexture;
    }

    /// <summary>
    /// Skips every lookup and fallback. m_exGenreSpriteObj must be bound, and the color reset
    /// clears any alpha left by blinking.
    /// </summary>
    public void ForceSetExGenreTextSprite( Texture2D genreTexture )
    {
        ActivateDefaultGenreTextSprite( false );
        m_exGenreSpriteObj.renderer.material.mainTexture = genreTexture;
        m_exGenreSpriteObj.renderer.material.SetColor( "_Color" , REFRESH_COLOR );
    }
    //------------------------------------------------------------
    // ExジャンルパネルのSPを一部変更する
    //------------------------------------------------------------
    public void SetExGenreTextSpriteOffset( Vector2 offset )
    {
        // Overwrites X and Y only, keeping Z, so the ex label stays at its depth.
        Transform localTransform = m_exGenreSpriteObj.transform;
        Vector3 _Pos = localTransform.localPosition;
        _Pos.x = offset.x;
        _Pos.y = offset.y;
        localTransform.localPosition = _Pos;
    }

    //------------------------------------------------------------
    // バンドル用に座布団のオブジェクトを登録する
    //------------------------------------------------------------
    public void SetBundlePanelGenreTextObj(GameObject obj)
    {
        // The registered object is faded along with this panel's label in Func_BlinkIcon through
        // its material's "_Color".
        m_bundlePanelGenreText = obj;
    }

    //------------------------------------------------------------
    // バンドル用に座布団のオブジェクト参照をリセットする
    //------------------------------------------------------------
    public void ResetBundlePanelGenreTextObj()
    {
        // Clearing the reference stops Func_BlinkIcon from fading that object.
        m_bundlePanelGenreText = null;
    }

    //------------------------------------------------------------
    // 座布団スプライトの表示Objectを切り替える
    //------------------------------------------------------------
    public void CheckAndSwitchGenreTextActivation(int _genreId)
    {
        // Makes the same choice as SetExGenreTextSprite, but only toggles visibility and never
        // changes a sprite or texture.
        if (Enum.IsDefined(typeof(QuizData.Genre), _genreId))
        {
            ActivateDefaultGenreTextSprite(true);
            return;
        }

        if (m_exGenreSpriteObj == null)
        {
            ActivateDefaultGenreTextSprite(true);
            return;
        }

        Texture2D genreTexture = GetExGenrePanelSprite(_genreId);
        if (genreTexture == null)
        {
            ActivateDefaultGenreTextSprite(true);
            return;
        }

        ActivateDefaultGenreTextSprite(false);
    }
    //============================================================
    //
    // 自クラスで使用するユーティリティメソッド
    //
    //============================================================

    //------------------------------------------------------------
    // _genreIdのジャンルパネルスプライトを取得
    //------------------------------------------------------------
    private Texture2D GetExGenrePanelSprite(int _genreId)
    {
        // Standard genres never use a bundle texture, so null is returned for them.
        if (Enum.IsDefined(typeof(QuizData.Genre), _genreId))
        {
            return null;
        }

        // A missing manager gives null, which callers treat as "use the standard label".
        BattleBundleManager battleBundleManager = EL_Singleton<BattleBundleManager>.GetInstance();
        if (battleBundleManager == null)
        {
            return null;
        }

        return battleBundleManager.GetGenrePanelTexture(_genreId);
    }


    //------------------------------------------------------------
    // 座布団スプライトの取得( EX座布団が表示中なら ex を取得する )
    //------------------------------------------------------------
    private GameObject GetGenreTextObject()
    {
        // An ex object that is bound but inactive is skipped, so the effects in
        // RequestBlinkSpPanelIcon are placed on whichever label is actually shown.
        if (m_exGenreSpriteObj != null
        && m_exGenreSpriteObj.activeSelf)
        {
            return m_exGenreSpriteObj;
        }

        return m_genreTextObject;
    }
}
