/*
 * Runs one idol screen. Setup starts a coroutine that loads BGM, then voices, then asset bundles
 * and textures together. Only after all of these finish does it build the background, UI frame,
 * idol cells and detail panel from the downloaded prefabs. After that, a single STATE field drives
 * the screen: ChangeState toggles the skip collider, InitState does the entry work, and
 * PlayAnimationState coroutines move on after their waits unless the state has changed meanwhile.
 * Tapping an idol loads its large image and opens the detail panel. SetupLvup followed by
 * ShowLvupPerformance replays genre growth, combo pops and a fan gauge count-up.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class IdolCats2Base : MonoBehaviour
{
    // パラメータ
    private readonly Vector3 POSITION_BG = new Vector3(0.0f, 0.0f, 1.0f);
    /// <summary>
    /// Slot positions for idol cells under IdolRoot: two in the top row and three in each of the
    /// two lower rows, with z stepping from 0 to -2 row by row. CreateFirstView places the i-th
    /// idol at entry i, so the order of the idol data fixes the slot, and the table holds eight
    /// slots.
    /// </summary>
    private readonly Vector3[] POSITION_FACTORIES = new Vector3[8]
    {
        new Vector3(-104, 115, 0),
        new Vector3(104, 115, 0),
        new Vector3(-155, -60, -1),
        new Vector3(0, -60, -1),
        new Vector3(155, -60, -1),
        new Vector3(-155, -244, -2),
        new Vector3(0, -244, -2),
        new Vector3(155, -244, -2),
    };

    /// <summary>
    /// Tint table for the detail panel: one row per idol data index and three shades per row,
    /// picked by COLOR_TYPE. ChangeColorObj reads COLOR_IDOL_DETAIL[index][(int)colorType], so for
    /// index 2 the Light shade is (0.75, 0.91, 1.00).
    /// </summary>
    private readonly Color[][] COLOR_IDOL_DETAIL = new Color[8][]
        {
            new Color[3]{new Color(0.44f, 0.38f, 0.85f), new Color(0.75f, 0.72f, 1.00f), new Color(0.95f, 0.95f, 1.00f)},
	        new Color[3]{new Color(0.24f, 0.21f, 0.21f), new Color(0.36f, 0.33f, 0.33f), new Color(0.49f, 0.47f, 0.47f)},
	        new Color[3]{new Color(0.00f, 0.49f, 1.00f), new Color(0.31f, 0.65f, 1.00f), new Color(0.75f, 0.91f, 1.00f)},
	        new Color[3]{new Color(0.00f, 0.62f, 0.53f), new Color(0.16f, 0.79f, 0.70f), new Color(0.85f, 1.00f, 0.98f)},
	        new Color[3]{new Color(0.54f, 0.13f, 1.00f), new Color(0.70f, 0.44f, 1.00f), new Color(0.91f, 0.83f, 1.00f)},
	        new Color[3]{new Color(1.00f, 0.54f, 0.00f), new Color(1.00f, 0.64f, 0.00f), new Color(1.00f, 0.91f, 0.76f)},
	        new Color[3]{new Color(1.00f, 0.00f, 0.00f), new Color(1.00f, 0.23f, 0.23f), new Color(1.00f, 0.80f, 0.80f)},
	        new Color[3]{new Color(1.00f, 0.28f, 0.69f), new Color(1.00f, 0.55f, 0.80f), new Color(1.00f, 0.80f, 0.91f)},
        };

    /// <summary>
    /// Column index into each COLOR_IDOL_DETAIL row; the values must stay 0 to 2 because they are
    /// cast straight to array indexes.
    /// </summary>
    private enum COLOR_TYPE 
    {
        Deep = 0,
        Middle = 1,
        Light = 2,
    }
    /// <summary>
    /// Grey applied to the background sprite when RESULT_INIT starts, darkening the scene behind
    /// the result count-up.
    /// </summary>
    private readonly Color COLOR_RESULT_BG_SHADOW = new Color(0.3f, 0.3f, 0.3f, 1.0f);
    private readonly Color COLOR_DETAIL_TEXT = new Color(99f / 255f, 99f / 255f, 99f / 255f);

    /// <summary>
    /// Drop-in origin for the detail paper. DETAIL_APPEAR picks a random x between -231 and 231 and
    /// uses y 1200 and z -50. DETAIL_DISAPPEAR moves the paper back to x 0 at the same y and z.
    /// </summary>
    private readonly Vector3 POSITION_DETAIL_START = new Vector3(231.0f, 1200.0f, -50.0f);
    /// <summary>
    /// Food value placements. The short one sits beside the title on the same row with a
    /// middle-left pivot. The long one drops below the title with a top-left pivot, used when the
    /// measured text is wider than MAX_WIDTH_PROFILE_FOOD.
    /// </summary>
    private readonly Vector3 POSITION_PROFILE_FOOD_TEXT = new Vector3(107f, 1f, -3f);
    private readonly Vector3 POSITION_PROFILE_FOOD_TEXT_LONG = new Vector3(-9f, -17f, -3f);
    /// <summary>
    /// The close button is never deactivated. It is parked at the hidden position (y 1050) outside
    /// the detail view and moved to the stay position only once the appear tween has finished.
    /// </summary>
    private readonly Vector3 POSITION_DETAIL_CLOSE_BUTTON_STAY = new Vector3(-185.0f, 266.0f, 0.0f);
    private readonly Vector3 POSITION_DETAIL_CLOSE_BUTTON_HIDDEN = new Vector3(0.0f, 1050.0f, 0.0f);

    /// <summary>
    /// Skill value placements: the long one sits below the title for the long-profile idol, the
    /// normal one sits beside the title.
    /// </summary>
    private readonly Vector3 POSITION_DETAIL_SKILL_LONG = new Vector3(-5.0f, -40.0f, -3.0f);
    private readonly Vector3 POSITION_DETAIL_SKILL = new Vector3(38f, 1, -3);

    /// <summary>
    /// The fan increase panel slides along x from -270 to 166 at a fixed y of -74 during
    /// RESULT_INCRE.
    /// </summary>
    private readonly Vector3 POSITION_RESULT_INCRE_START = new Vector3(-270, -74, 0);
    private readonly Vector3 POSITION_RESULT_INCRE_END = new Vector3(166f, -74f, 0f);

	/// <summary>
	/// Genre labels in the detail panel use 0.4 scale for the anime genre and 0.6 for every other
	/// genre.
	/// </summary>
	private readonly Vector2 SCALE_FONT_GENRE_ANIME = new Vector2(0.4f, 0.4f);
	private readonly Vector2 SCALE_FONT_GENRE_NORMAL = new Vector2(0.6f, 0.6f);

    /// <summary>
    /// Retries allowed per DOWNLOAD_TARGET_TYPE. RequestRetry exits through OnErrorExit once the
    /// stored count for a type reaches five.
    /// </summary>
    private const int MAX_RETRY_COUNT = 5;

    /// <summary>
    /// Used as the y of the food row's parent, lowered further by any height the skill row added
    /// above it in InitDetail.
    /// </summary>
    private const float POSITION_DETAIL_FOOD_DEFAULT_POS_X = -300;

    private const float TIME_RESULT_INCRE_APPEAR = 0.5f;

    /// <summary>
    /// Name and one-line profile values first get a 500 pixel limit and are then passed to
    /// Utils.AdjustWidthSysFontTextByChangeFontSize with 170. The description title is passed 105.
    /// </summary>
    private const int MAX_WIDTH_PROFILE = 170;
    private const int MAX_WIDTH_PROFILE_ONE_LINE = 500;
    private const int MAX_WIDTH_DESCRIPTION_TITLE = 105;

    private const float WIDTH_PROFILE_FOOD = 125;

    private const int MAX_WIDTH_PROFILE_FOOD = 90;

    private const int MAX_WIDTH_SKILL_LONG = 200;
    private const int MAX_WIDTH_SKILL = 170;
    private const int MAX_WIDTH_FOOD_LONG = 200;
    /// <summary>
    /// Height limits set on the skill and food texts when they take the long layout, and the limit
    /// passed for the description text.
    /// </summary>
    private const int MAX_HEIGHT_SKILL_LONG = 50;
    private const int MAX_HEIGHT_SKILL = 20;
    private const int MAX_HEIGHT_FOOD_LONG = 70;
    private const int MAX_HEIGHT_DESCRIPITON = 78;

    private const int FONTSIZE_SKILL_LONG = 18;
    private const int FONTSIZE_FOOD_LONG = 14;
    private const int FONTSIZE_DESCRIPTION_DEFAULT = 18;

    private const int SIZE_DEFAILT_NAME_SIZE = 24;
    private const int SIZE_DEFAULT_PROFILE_SIZE = 18;

    /// <summary>
    /// Spacing between cloned profile rows, plus the extra heights InitDetail adds to appendHeight
    /// when the skill row or food row needs more room. appendHeight then pushes the description
    /// down and lengthens the paper by the same amount.
    /// </summary>
    private const float MARGIN_PROFILE_CELL = 32f;
    private const float MARGIN_PROFILE_SKILL_LONG = 50f;
    private const float MARGIN_PROFILE_FOOD_LONG = 60f;
    private const float MARGIN_PROFILE_FOOD = 20f;

    /// <summary>
    /// Letter tracking set once on the bonus font when it is first created in CreateFirstView.
    /// </summary>
    private const float MARGIN_FONT_TRACKING_BONUS = -8f;

    /// <summary>
    /// Per-entry count-up duration, the pause before level-up effects are destroyed when more than
    /// one level-up entry was shown, and the shorter pause used when only one entry exists.
    /// </summary>
    private const float TIME_GAUGE_UP = 0.5f;
    private const float TIME_GAUGE_UP_AFTER_WAIT = 2f;
    private const float TIME_GAUGE_UP_WITHOUT_LVUP = 0.5f;
    private const float TIME_DETAIL_APPEAR = 0.5f;
    private const float TIME_DETAIL_DISAPPEAR = 0.5f;
    private const float TIME_WAIT_COMBO_BOUNDS = 0.5f;

    /// <summary>
    /// Idol data index that gets the tall skill and food layout in InitDetail.
    /// INDEX_IDOL_WHITE_COLOR is the index whose description text is drawn white instead of grey.
    /// </summary>
    private const int INDEX_IDOL_LONG_PROFILE = 1;

    private const int INDEX_IDOL_WHITE_COLOR = 1;

    /// <summary>
    /// Ceiling for displayed fan counts. Both ends of the fan tween and each value in
    /// OnUpdateFanText are clamped with Mathf.Min, so 1,234,567,890 is displayed as 999,999,999.
    /// </summary>
    public const int MAX_FAN_NUM = 999999999;

    /// <summary>
    /// Shown in the next-fan label whenever the next-level fan value is negative; in every such
    /// case the gauge is also drawn at full width.
    /// </summary>
    private readonly string TEXT_MAX_NEXT_FAN = "MAX";

    /// <summary>
    /// Order of the profile rows in the detail panel, and ALL is the row count (five).
    /// CreateFirstView and InitDetail both treat the row index as a PROFILE_TYPE value, so the rows
    /// and list entries must keep this order.
    /// </summary>
    private enum PROFILE_TYPE
    {
        FROM = 0,
        HEIGHT,
        HOBBY,
        SKILL,
        FOOD,
        ALL,
    }

    /// <summary>
    /// Keys for m_retryCount and the cases RequestRetry dispatches on; each value names the load
    /// that is repeated after the player accepts a retry.
    /// </summary>
    private enum DOWNLOAD_TARGET_TYPE
    {
        Texture = 1,
        Asset,
        DetailTexture,
        All,
    }

    /// <summary>
    /// The normal path is INIT, STAY, then DETAIL_INIT, DETAIL_APPEAR, DETAIL, DETAIL_DISAPPEAR and
    /// IDOL_APPEAR back to STAY. The result path runs RESULT_INIT, RESULT_START, both idol bound
    /// states, RESULT_PRODUCTION_FAN_UP and RESULT_INCRE, ending in STAY.
    /// </summary>
    public enum STATE
    {
        INIT = 0,
        STAY,
        DETAIL_INIT,
        DETAIL_APPEAR,
        DETAIL,
        DETAIL_DISAPPEAR,
        IDOL_APPEAR,
        RESULT_INIT,
        RESULT_START,
        RESULT_IDOL_BOUND_GENRE,
        RESULT_IDOL_BOUND_COMBO,
        RESULT_PRODUCTION_FAN_UP,
        RESULT_INCRE,
    }

    /// <summary>
    /// Current state, assigned in InitState and in Setup. Result coroutines compare against it
    /// after each wait to learn whether a skip has already moved the screen on.
    /// </summary>
    private STATE m_state;
    public delegate void IdolCats2BaseChangeStateDelegate(STATE state);
    /// <summary>
    /// Single listener told of every state passed to ChangeState, after InitState has done that
    /// state's entry work.
    /// </summary>
    private IdolCats2BaseChangeStateDelegate m_changeStateDelegate;

    // メンバ変数
    public bool isShowDetail = false;

    /// <summary>
    /// Source data for the screen. DownloadTexture writes loaded textures back into it, and Release
    /// calls its own Release.
    /// </summary>
    private IdolCats2Data m_data = null;
    /// <summary>
    /// Called once, right after the first view is built and STAY has been entered.
    /// </summary>
    private System.Action m_onCompleteSetupAction = null;
    /// <summary>
    /// Called by OnErrorExit when retries run out or the player declines a retry.
    /// </summary>
    private System.Action m_onExitAction = null;

    /// <summary>
    /// Idol components in creation order. An entry is added only when its asset instantiates.
    /// </summary>
    private List<IdolCats2Idol> m_idolList;

    // アセット
    private Transform m_idolRoot;
    private GameObject m_base;
    /// <summary>
    /// Background sprite under the base asset; RESULT_INIT tints it with COLOR_RESULT_BG_SHADOW.
    /// </summary>
    private exSprite m_bg;

    // 共有
    private Transform m_uiRoot;
    private EX2D_Button m_genreButton;
    /// <summary>
    /// Collider active in every state except STAY and DETAIL. A tap on it calls SkipAnimationState
    /// for whatever state is current.
    /// </summary>
    private EX2D_Button m_skipCollision;

    // UIフレーム
    private GameObject m_uiProductionFrame;
    /// <summary>
    /// Fan progress bar. Every width set on it is a fraction of m_maxGaugeWidth.
    /// </summary>
    private exSpriteBorder m_uiFanGauge;
    private SysFontText m_uiFanText;
    private SysFontText m_uiNextFanText;
    private SysFontText m_uiProductionTitle;
    /// <summary>
    /// Bonus multiplier text, instantiated from Resources the first time the bonusPtRoot child is
    /// visited.
    /// </summary>
    private exSpriteFont m_uiBonusText;

    // 仕事名エフェクト
    private List<GameObject> m_effProductionUp;
    
    // 増加ファンアニメ
    private Transform m_uiIncreFanRoot;
    /// <summary>
    /// Label inside the increase panel showing the gained fans with a leading plus sign.
    /// </summary>
    private SysFontText m_uiIncreFanText;

    // アイドル説明
    private Transform m_detailRoot;
    /// <summary>
    /// Detail paper. The appear and disappear animations move it, and InitDetail lengthens it by
    /// appendHeight.
    /// </summary>
    private exSpriteBorder m_detailPaper;
    private SysFontText m_detailName;
    private SysFontText m_detailApp;
    /// <summary>
    /// One font per Genre child that has a genreText font. InitDetail fills them in quizList order.
    /// </summary>
    private List<exSpriteFont> m_detailGenreTextList;
    private SysFontText m_detailProduct;
    private GameObject m_detailProfileRoot;
    /// <summary>
    /// Value text of each profile row, in PROFILE_TYPE order.
    /// </summary>
    private List<SysFontText> m_detailProfileList;
    private exSprite m_detailImage;
    private Transform m_detailDescriptionRoot;
    private SysFontText m_detaiTitlelText;
    private SysFontText m_detailText;
    private exSprite m_detailProfileBg;
    /// <summary>
    /// Idol whose detail is loading or shown. RequestShowDetail sets it before its large texture is
    /// fetched, and DETAIL_DISAPPEAR releases that texture.
    /// </summary>
    private IdolCats2IdolData m_detailData;
    private EX2D_Button m_detailCloseButton;
    private Vector3 m_detailDefaultFoodPosition;
    /// <summary>
    /// Description background height and position recorded in CreateFirstView. InitDetail restores
    /// them before applying the new offset.
    /// </summary>
    private float m_detailDefaultDescriptionHeight;
    private Vector3 m_detailDefaultDescriptionPosition;

    /// <summary>
    /// Paper height and position before any detail is shown. appendHeight and the appear offset are
    /// applied on top of these.
    /// </summary>
    private Vector3 m_detailDefaultPaperPosition;
    private float m_detailDefaultPaperHeight;

    // ダウンロード
    private Dictionary<string, ResourceHolder> m_downloadAssetDict = null;
    /// <summary>
    /// Completion flags polled by DownloadData. Each Download method clears its flag first and sets
    /// it in its finish callback, or at once when there is nothing to load.
    /// </summary>
    private bool m_isFinishDownloadBGM = false;
    private bool m_isFinishDownloadVoice = false;
    private bool m_isFinishDownloadAsset = false;
    private bool m_isFinishDownloadTexture = false;

    // リトライ関連
    private Dictionary<DOWNLOAD_TARGET_TYPE, int> m_retryCount = null;

    // エレメント
    private UserStatusData.SELECT_GENRE_BIT m_selectGenre = UserStatusData.SELECT_GENRE_BIT.OFF;

    /// <summary>
    /// Invoked once the detail paper has landed, after the profile voice starts and before the
    /// state becomes DETAIL.
    /// </summary>
    public System.Action onOpenDetail;
    /// <summary>
    /// Upper and lower fan bounds of the level-up entry being counted. The fan-up loop sets them
    /// and OnUpdateFanText reads them to compute the gauge width and the next-fan text.
    /// </summary>
    private int m_nextFan = 0;
    private float m_startFan = 0;
    /// <summary>
    /// When true, CreateFirstView destroys the detail panel and ShowDetail returns without changing
    /// state.
    /// </summary>
    private bool m_isFromResult;

    // 詳細開始場所
    private Vector3 m_detailStartPosition;

    // ゲージの最大幅
    private float m_maxGaugeWidth;

    // 詳細パネルの色用オブジェクト リストに細かくいれておく
    private List<GameObject> m_detailColorDeepObj;
    
    // 詳細パネルの色用オブジェクト リストに細かくいれておく
    private List<GameObject> m_detailColorMiddleObj;

    // 詳細パネルの色用オブジェクト リストに細かくいれておく
    private List<GameObject> m_detailColorLightObj;

    /// <summary>
    /// Replaces any previous listener; only one delegate is kept.
    /// </summary>
    public void SetChangeStateDelegate(IdolCats2BaseChangeStateDelegate action)
    {
        m_changeStateDelegate = action;
    }

    /// <summary>
    /// Stores the data and callbacks, sets the state to INIT directly and starts DownloadData.
    /// Setting m_state directly means no listener call and no skip collider toggle, since the view
    /// does not exist yet. isFromResult must be decided here because CreateFirstView reads it while
    /// building the detail panel.
    /// </summary>
    public void Setup(IdolCats2Data data, bool isFromResult, System.Action _onComp = null, System.Action _onExit = null)
    {
        m_data = data;
        m_onCompleteSetupAction = _onComp;
        m_onExitAction = _onExit;
        m_isFromResult = isFromResult;
        m_state = STATE.INIT;
        StartCoroutine(DownloadData());
    }

    /// <summary>
    /// Runs the loads in a fixed order, polling each flag once per frame: BGM, then voices, then
    /// assets and textures together. A failed texture load leaves its flag false while RequestRetry
    /// reloads, so the last loop keeps waiting. Only after both flags are set is the view built,
    /// STAY entered and m_onCompleteSetupAction called.
    /// </summary>
    private System.Collections.IEnumerator DownloadData()
    {
        DownloadBGM();

        while (!m_isFinishDownloadBGM)
        {
            yield return null;
        }

        DownloadVoice();

        while (!m_isFinishDownloadVoice)
        {
            yield return null;
        }

        // These two start together. CreateFirstView needs the prefabs from DownloadAsset and the
        // title texture that DownloadTexture stores in m_data.
        DownloadAsset();
        DownloadTexture();

        while (!m_isFinishDownloadAsset
            || !m_isFinishDownloadTexture)
        {
            yield return null;
        }

        CreateFirstView();

        ChangeState(STATE.STAY);

        if (m_onCompleteSetupAction != null)
        {
            m_onCompleteSetupAction();
        }
        yield break;
    }

    /// <summary>
    /// Builds everything from the downloaded prefabs: the background asset, button and label
    /// bindings, one idol cell per idol data entry, and the detail panel. Children are matched by
    /// exact names such as "pt", "gauge" or "paper". A child with any other name is ignored, and a
    /// missing one leaves its field null.
    /// </summary>
    private void CreateFirstView()
    {
        // ベース
        m_base = SafeCreateAsset(m_data.GetBGAssetPath());
        if(m_base != null)
        {
            m_base.transform.parent = this.transform;
            m_base.transform.localPosition = POSITION_BG;
            // The background child is placed at local z 1 (Vector3.forward), and its sprite is
            // kept so RESULT_INIT can tint it.
            Transform backTransform = m_base.transform.FindChild("background");
            if (backTransform != null)
            {
               backTransform.transform.localPosition = Vector3.forward;
               m_bg = backTransform.gameObject.GetComponent<exSprite>();
            }
           
            // Skip collider and genre button get this GameObject as their callback class via
            // RegisterButtonCallBack.
            RegisterButtonCallBack(m_base.transform, "SkipCollision", ref m_skipCollision);
            // UIパネル
            m_uiRoot = m_base.transform.FindChild("UIRoot");
            
            if (m_uiRoot != null)
            {
                RegisterButtonCallBack(m_uiRoot, "genre_btn", ref m_genreButton);

                // 工程画面
                Transform productionRoot = m_uiRoot.FindChild("ui_production");
                if (productionRoot != null)
                {
                    // Each child of ui_production is bound by name. The labels are filled from the
                    // current (post-result) values in m_data; RESULT_INIT rewinds them later if
                    // the result sequence is played.
                    for (int i = 0; i < productionRoot.childCount; i++)
                    {
                        Transform child = productionRoot.GetChild(i);
                        switch (child.name)
                        {
                            case "pt":
                                m_uiFanText = child.GetComponent<SysFontText>();
                                // "{0:#,0}" groups thousands with no decimals, so 1234567 becomes
                                // "1,234,567".
                                m_uiFanText.Text = string.Format("{0:#,0}", m_data.nowFan);
                                break;
                            case "nextPt":
                                m_uiNextFanText = child.GetComponent<SysFontText>();
                                // A negative nextFan shows MAX. Otherwise the label shows the fans
                                // still needed, e.g. nextFan 2000 and nowFan 1500 give "500".
                                if (m_data.nextFan < 0)
                                {
                                    m_uiNextFanText.Text = TEXT_MAX_NEXT_FAN;
                                }
                                else
                                {
                                    m_uiNextFanText.Text = string.Format("{0:#,0}", m_data.nextFan - m_data.nowFan);
                                }
                                break;
                            case "Text":
                                m_uiProductionTitle = child.GetComponent<SysFontText>();
                                m_uiProductionTitle.Text = m_data.title;
                                break;
                            case "frame":
                                m_uiProductionFrame = child.gameObject;
                                m_uiProductionFrame.renderer.material.mainTexture = m_data.titleImgTexture;
                                break;
                            case "gauge":
                                m_uiFanGauge = child.GetComponent<exSpriteBorder>();
                                // The prefab's own gauge width is taken as the full width for
                                // every later calculation.
                                m_maxGaugeWidth = m_uiFanGauge.width;
                                if (m_data.nextFan < 0)
                                {
                                    m_uiFanGauge.width = m_maxGaugeWidth;
                                }
                                else
                                {
                                    // Progress within the current level runs from the last
                                    // level-up entry's fan value to nextFan. With a 300 wide
                                    // gauge, last entry fan 1000, nowFan 1500 and nextFan 2000,
                                    // the width is 300 * 500 / 1000 = 150. A width of zero or less
                                    // hides the gauge instead.
                                    IdolCats2LvupData lvupData = m_data.idolLvupDataList[m_data.idolLvupDataList.Count - 1];
                                    float fanWidth = m_maxGaugeWidth * ((float)(m_data.nowFan - lvupData.fan) / (float)(m_data.nextFan - lvupData.fan));
                                    if (fanWidth > 0f)
                                    {
                                        m_uiFanGauge.gameObject.SetActive(true);
                                        m_uiFanGauge.width = fanWidth;
                                    }
                                    else
                                    {
                                        m_uiFanGauge.gameObject.SetActive(false);
                                    }
                                }
                                break;
                            case "bonusPtRoot":
                                // The font object is created only on the first visit; the text is
                                // refreshed every time. "{0:f1}" keeps one decimal, so a bonus of
                                // 2 shows "2.0".
                                if (m_uiBonusText == null)
                                {
                                    // マルチラインフォント (ボーナス文字列) .
                                    GameObject bonusObj = (GameObject)Instantiate(Resources.Load("Prefabs/Font/EventScoreBonusFont"));
                                    bonusObj.transform.parent = child.transform;
                                    bonusObj.transform.localPosition = new Vector3(0.0f, 0.0f, -5.0f);
                                    m_uiBonusText = bonusObj.GetComponent<exSpriteFont>();
                                    m_uiBonusText.tracking = MARGIN_FONT_TRACKING_BONUS;
                                }
                                m_uiBonusText.text = string.Format("{0:f1}", m_data.bonus);
                                break;
                            case "increFanRoot":
                                m_uiIncreFanRoot = child;
                                Transform increChild = m_uiIncreFanRoot.FindChild("increNum");
                                if (increChild != null)
                                {
                                    m_uiIncreFanText = increChild.gameObject.GetComponent<SysFontText>();
                                }
                                // Hidden until RESULT_INCRE positions and shows it.
                                m_uiIncreFanRoot.gameObject.SetActive(false);
                                break;
                        }
                    }
                }

            }

        }

        // アイドル
        m_idolRoot = m_base.transform.FindChild("IdolRoot");
        // Every idol cell is instantiated from the same idol asset and placed at the matching
        // POSITION_FACTORIES slot. Init receives RequestShowDetail as the tap callback.
        // CreateFanUpEffect is handed over so the cell can request effects built from the fan
        // asset.
        if(m_data.idolDataList != null && m_data.idolDataList.Count > 0)
        {
            m_idolList = new List<IdolCats2Idol>(m_data.idolDataList.Count);

            for (int i = 0; i < m_data.idolDataList.Count; i++)
            {
                GameObject idolObj = SafeCreateAsset(m_data.GetIdolAssetPath());
                
                if (idolObj != null)
                {
                    IdolCats2IdolData data = m_data.idolDataList[i];
                    idolObj.transform.parent = m_idolRoot;
                    idolObj.transform.localPosition = POSITION_FACTORIES[i];

                    IdolCats2Idol idol = idolObj.AddComponent<IdolCats2Idol>();
                    idol.Init(data, RequestShowDetail);
                    idol.SetRequestShowFanUpEffect(CreateFanUpEffect);


                    m_idolList.Add(idol);
                }
            }
        }

        // アイドル説明
        m_detailRoot = m_base.transform.FindChild("DetailRoot");
        // The panel starts hidden. InitDetail shows it, and the end of DETAIL_DISAPPEAR hides it
        // again.
        if (m_detailRoot != null)
        {
            m_detailRoot.gameObject.SetActive(false);

            // In result mode the panel is destroyed and m_detailRoot cleared. ShowDetail also
            // returns early in that mode, so no detail state is ever entered.
            if (m_isFromResult)
            {
                // リザルトはそもそも消去
                Destroy(m_detailRoot.gameObject);
                m_detailRoot = null;
            }
            else
            {
                // Objects collected here are recolored for each idol by InitDetail. The Deep,
                // Middle and Light lists map to the three COLOR_TYPE shades.
                m_detailColorDeepObj = new List<GameObject>();
                m_detailColorLightObj = new List<GameObject>();
                m_detailColorMiddleObj = new List<GameObject>();

                // Collision
                Transform col = m_detailRoot.FindChild("DetailCollision");
                // The collision under the panel gets this GameObject as its callback class and is
                // moved to the "QuizUI" layer.
                if (col != null)
                {
                    EX2D_Button button = col.GetComponent<EX2D_Button>();
                    button.CallBackClass = this.gameObject;
                    Utils.MoveToLayer(col, LayerMask.NameToLayer("QuizUI"));
                }

                Transform closeButtonObj = m_detailRoot.FindChild("CloseButton");
                // The close button's sprite is taken from the "btn_close" entry of the detail
                // atlas supplied by IdolCats2SceneManager, and the button starts parked at the
                // hidden position.
                if (closeButtonObj != null)
                {
                    m_detailCloseButton = closeButtonObj.gameObject.GetComponent<EX2D_Button>();
                    m_detailCloseButton.CallBackClass = this.gameObject;
                    exSprite detailCloseSprite = closeButtonObj.gameObject.GetComponent<exSprite>();
                    exAtlas detailCloseAtlas = EL_Singleton<IdolCats2SceneManager>.GetInstance().GetDetailCloseAtlas();
                    detailCloseSprite.SetSprite(detailCloseAtlas, detailCloseAtlas.GetIndexByName("btn_close"));
                    m_detailCloseButton.gameObject.transform.localPosition = POSITION_DETAIL_CLOSE_BUTTON_HIDDEN;
                }

                // 用紙
                Transform paperObj = m_detailRoot.FindChild("paper");
                // The paper's height and position are recorded before anything resizes or moves
                // it.
                if (paperObj != null)
                {
                    m_detailPaper = paperObj.gameObject.GetComponent<exSpriteBorder>();
                    m_detailDefaultPaperHeight = m_detailPaper.height;
                    m_detailDefaultPaperPosition = paperObj.localPosition;
                    for (int i = 0; i < m_detailPaper.gameObject.transform.childCount; i++)
                    {
                        Transform child = m_detailPaper.gameObject.transform.GetChild(i);
                        switch (child.name)
                        {
                            // The name plate takes the Middle shade and the game title text the
                            // Deep shade.
                            case "Name":
                                m_detailColorMiddleObj.Add(child.gameObject);
                                Transform nameObj = child.FindChild("NameText");
                                if (nameObj != null)
                                {
                                    m_detailName = nameObj.GetComponent<SysFontText>();
                                }
                                Transform productionObj = child.FindChild("GameText");
                                if (productionObj != null)
                                {
                                    m_detailProduct = productionObj.GetComponent<SysFontText>();
                                    m_detailColorDeepObj.Add(m_detailProduct.gameObject);
                                }
                                break;
                            // Each child of Genre is one label slot: the slot itself takes the
                            // Light shade and its genreText font the Deep shade. InitDetail
                            // indexes quizList with the font's list position, so quizList needs at
                            // least as many entries as there are fonts.
                            case "Genre":
                                m_detailGenreTextList = new List<exSpriteFont>();
                                for (int j = 0; j < child.childCount; j++)
                                {
                                    Transform genreChild = child.GetChild(j);
                                    m_detailColorLightObj.Add(genreChild.gameObject);
                                    Transform genreTextObj = genreChild.FindChild("genreText");
                                    if (genreTextObj != null && genreTextObj.GetComponent<exSpriteFont>() != null)
                                    {
                                        exSpriteFont genreFont = genreTextObj.GetComponent<exSpriteFont>();
                                        if (genreFont != null)
                                        {
                                            m_detailGenreTextList.Add(genreFont);
                                            m_detailColorDeepObj.Add(genreFont.gameObject);
                                        }
                                    }
                                }
                                break;
                            case "Profile":
                                m_detailProfileRoot = child.gameObject;

                                // The existing Profile object becomes row 0, and clones become
                                // rows 1 to 4, each MARGIN_PROFILE_CELL lower per step, so row 3
                                // (SKILL) sits 96 units below row 0. Each row's title is looked up
                                // by key in m_data.profileTitleList, and its value text is stored
                                // in m_detailProfileList.
                                m_detailProfileList = new List<SysFontText>((int)PROFILE_TYPE.ALL);
                                for (int j = 0; j < (int)PROFILE_TYPE.ALL; j++)
                                {
                                    GameObject childProfile;
                                    if (j > 0)
                                    {
                                        // Clones are parented beside the original and get scale
                                        // one and the original's x and z.
                                        childProfile = Instantiate(m_detailProfileRoot) as GameObject;
                                        childProfile.transform.parent = m_detailProfileRoot.transform.parent;
                                        childProfile.transform.localScale = Vector3.one;
                                        childProfile.transform.localPosition = new Vector3(m_detailProfileRoot.transform.localPosition.x,
                                            m_detailProfileRoot.transform.localPosition.y - MARGIN_PROFILE_CELL * j,
                                            m_detailProfileRoot.transform.localPosition.z);
                                    }
                                    else
                                    {
                                        childProfile = m_detailProfileRoot;
                                    }
                                    // タイトル
                                    Transform titleObj = childProfile.transform.FindChild("Title");
                                    if (titleObj != null)
                                    {
                                        m_detailColorMiddleObj.Add(titleObj.gameObject);
                                        Transform textObj = titleObj.FindChild("TitleText");
                                        if (textObj != null)
                                        {
                                            SysFontText detailTitle = textObj.GetComponent<SysFontText>();
                                            if (detailTitle != null)
                                            {
                                                string key = string.Empty;

                                                switch (j)
                                                {
                                                    case (int)PROFILE_TYPE.FROM:
                                                        key = "from";
                                                        break;
                                                    case (int)PROFILE_TYPE.HEIGHT:
                                                        key = "height";
                                                        break;
                                                    case (int)PROFILE_TYPE.HOBBY:
                                                        key = "hobby";
                                                        break;
                                                    case (int)PROFILE_TYPE.SKILL:
                                                        key = "skill";
                                                        break;
                                                    case (int)PROFILE_TYPE.FOOD:
                                                        key = "food";
                                                        // The food title background is narrowed to
                                                        // WIDTH_PROFILE_FOOD so the value text can sit on
                                                        // the same row.
                                                        titleObj.GetComponent<exSpriteBorder>().width = WIDTH_PROFILE_FOOD;
                                                        break;
                                                }

                                                // profileTitleList is indexed by key, so when it is
                                                // non-empty it must contain all five keys.
                                                if (m_data.profileTitleList != null && m_data.profileTitleList.Count > 0)
                                                {
                                                    detailTitle.Text = m_data.profileTitleList[key];
                                                }
                                            }
                                        }
                                    }

                                    // 内容 テキストコンポーネントだけをいれておく
                                    Transform valueObj = childProfile.transform.FindChild("Text");
                                    if (valueObj != null)
                                    {
                                        SysFontText detailText = valueObj.gameObject.GetComponent<SysFontText>();
                                        if (detailText != null)
                                        {
                                            // Value texts start grey. A row is added to the list
                                            // only when its Text has a SysFontText, so list order
                                            // matches PROFILE_TYPE only when every row has one.
                                            detailText.FontColor = COLOR_DETAIL_TEXT;
                                            m_detailProfileList.Add(detailText);
                                            if (j == (int)PROFILE_TYPE.FOOD)
                                            {
                                                valueObj.localPosition = POSITION_PROFILE_FOOD_TEXT;
                                            }
                                        }
                                    }
                                }
                                break;
                            case "Image":
                                m_detailImage = child.gameObject.GetComponent<exSprite>();
                                break;
                            case "Description":
                                // The description root is moved later by appendHeight, so its
                                // starting position and its background height are stored here.
                                m_detailDescriptionRoot = child;

                                // 後で移動させるので今のポジションを覚えておく
                                m_detailDefaultDescriptionPosition = child.transform.localPosition;

                                Transform descriptionChild = child.FindChild("Text");
                                if (descriptionChild != null)
                                {
                                    m_detailText = descriptionChild.gameObject.GetComponent<SysFontText>();
                                }

                                Transform titleBgChild = child.FindChild("Title");
                                if (titleBgChild != null)
                                {
                                    m_detailColorMiddleObj.Add(titleBgChild.gameObject);
                                }
                                Transform titleChild = child.FindChild("TitleText");
                                if (titleChild != null)
                                {
                                    m_detaiTitlelText = titleChild.GetComponent<SysFontText>();
                                    m_detailColorDeepObj.Add(titleChild.gameObject);
                                }
                                Transform bgChild = child.FindChild("bg");
                                if (bgChild != null)
                                {
                                    m_detailColorLightObj.Add(bgChild.gameObject);
                                    m_detailProfileBg = bgChild.gameObject.GetComponent<exSprite>();
                                    m_detailDefaultDescriptionHeight = m_detailProfileBg.height;
                                }
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tap callback from an idol cell. It stores the tapped idol and starts DownloadDetailTexture,
    /// which calls ShowDetail once the large image has arrived.
    /// </summary>
    private void RequestShowDetail(IdolCats2IdolData data)
    {
        m_detailData = data;
        StartCoroutine(DownloadDetailTexture());
    }

    /// <summary>
    /// Uses m_detailData rather than its argument. Entering DETAIL_INIT runs InitDetail and then
    /// moves straight on to DETAIL_APPEAR.
    /// </summary>
    private void ShowDetail(IdolCats2IdolData data)
    {
        if (m_isFromResult)
        {
            return;
        }

        ChangeState(STATE.DETAIL_INIT);
    }

    /// <summary>
    /// Fills the detail panel for m_detailData before it slides in. Fonts, widths and heights are
    /// reset to defaults every time because the adjust calls and the long-layout branches change
    /// them for each idol. appendHeight collects the extra height of the skill and food rows; it
    /// then pushes the description down and lengthens the paper.
    /// </summary>
    private void InitDetail()
    {
        isShowDetail = true;
        // Idol flow animations stop and the idol root is hidden. STAY restarts the flows after the
        // panel closes.
        StopAllIdolAnimation();

        m_idolRoot.gameObject.SetActive(false);
        m_detailRoot.gameObject.SetActive(true);

        // Close button kept hidden until the appear animation has finished.
        m_detailCloseButton.gameObject.transform.localPosition = POSITION_DETAIL_CLOSE_BUTTON_HIDDEN;
        if (m_detailImage != null)
        {
            m_detailImage.renderer.material.mainTexture = m_detailData.imgLargeTexture;
        }
        if (m_detailName != null)
        {
            // The name font size is reset to 24 and its width limit to 500 before the adjust call,
            // which is given a 170 limit.
            m_detailName.FontSize = SIZE_DEFAILT_NAME_SIZE;
            m_detailName.Text = m_detailData.name;
            m_detailName.MaxWidthPixels = MAX_WIDTH_PROFILE_ONE_LINE;

            Utils.AdjustWidthSysFontTextByChangeFontSize(m_detailName, m_detailData.name, MAX_WIDTH_PROFILE);
        }
        if (m_detailProduct != null)
        {
            m_detailProduct.Text = m_detailData.app;
        }

        // Genre label i shows quizList[i] converted by Utils.QuizGenre2GenreString; the anime
        // genre gets the smaller 0.4 scale.
        for (int i = 0; i < m_detailGenreTextList.Count; i++)
        {
            int genre = m_detailData.quizList[i];
            exSpriteFont text = m_detailGenreTextList[i];
            text.text = Utils.QuizGenre2GenreString((QuizData.Genre)genre);
            if (genre == (int)QuizData.Genre.GENRE_ANIME)
            {
                text.scale = SCALE_FONT_GENRE_ANIME;
            }
            else
            {
                text.scale = SCALE_FONT_GENRE_NORMAL;
            }
        }

        // Extra height gathered from the skill and food rows. For the long-profile idol with a
        // wide food text it is 50 + 60 = 110. Any other idol with a wide food text gets 20. With a
        // short food text it stays at the skill amount, 50 or 0.
        float appendHeight = 0;

        for (int i = 0; i < m_detailProfileList.Count; i++)
        {
            SysFontText detailText = m_detailProfileList[i];
            switch (i)
            {
                case (int)PROFILE_TYPE.FROM:
                    detailText.Text = m_detailData.from;
                    break;
                case (int)PROFILE_TYPE.HEIGHT:
                    detailText.Text = m_detailData.height;
                    break;
                case (int)PROFILE_TYPE.HOBBY:
                    detailText.Text = m_detailData.hobby;
                    break;
                case (int)PROFILE_TYPE.SKILL:
                    detailText.Text = m_detailData.skill;

                    // The long-profile idol's skill moves below its title with a 200 by 50 box and
                    // font size 18, adding 50 units. Other idols keep a 170 by 20 box beside the
                    // title.
                    if (m_detailData.index == INDEX_IDOL_LONG_PROFILE)
                    {
                        detailText.gameObject.transform.localPosition = POSITION_DETAIL_SKILL_LONG;
                        detailText.MaxWidthPixels = MAX_WIDTH_SKILL_LONG;
                        detailText.MaxHeightPixels = MAX_HEIGHT_SKILL_LONG;
                        detailText.FontSize = FONTSIZE_SKILL_LONG;
                        appendHeight += MARGIN_PROFILE_SKILL_LONG;
                    }
                    else
                    {
                        detailText.gameObject.transform.localPosition = POSITION_DETAIL_SKILL;
                        detailText.MaxWidthPixels = MAX_WIDTH_SKILL;
                        detailText.MaxHeightPixels = MAX_HEIGHT_SKILL;
                    }
                    break;
                // The food text is measured with GetPreBoundsSize after its default width, font
                // and middle-left pivot are set. Its row is first placed at y -300 minus the
                // height added so far. A measured width above 90 switches to the long layout: text
                // below the title, top-left pivot, 200 width. The long-profile idol then gets a 70
                // height, font 14 and 60 extra units, and others get 20.
                case (int)PROFILE_TYPE.FOOD:
                    detailText.Text = m_detailData.food;
                    detailText.MaxWidthPixels = MAX_WIDTH_PROFILE;
                    detailText.FontSize = SIZE_DEFAULT_PROFILE_SIZE;

                    detailText.gameObject.transform.localPosition = POSITION_PROFILE_FOOD_TEXT;
                    detailText.Pivot = SysFontText.PivotAlignment.MiddleLeft;
                    int width = 0;
                    int height = 0;
                    detailText.GetPreBoundsSize(detailText.Text, out width, out height);
                    detailText.gameObject.transform.parent.localPosition = new Vector3(detailText.gameObject.transform.parent.localPosition.x,
                                                                                       POSITION_DETAIL_FOOD_DEFAULT_POS_X - appendHeight,
                                                                                       detailText.gameObject.transform.parent.localPosition.z);
                    if (width > MAX_WIDTH_PROFILE_FOOD)
                    {
                        detailText.gameObject.transform.localPosition = POSITION_PROFILE_FOOD_TEXT_LONG;
                        detailText.Pivot = SysFontText.PivotAlignment.TopLeft;
                        detailText.MaxWidthPixels = MAX_WIDTH_FOOD_LONG;
                        if (m_detailData.index == INDEX_IDOL_LONG_PROFILE)
                        {
                            detailText.MaxHeightPixels = MAX_HEIGHT_FOOD_LONG;
                            detailText.FontSize = FONTSIZE_FOOD_LONG;
                            appendHeight += MARGIN_PROFILE_FOOD_LONG;
                        }
                        else
                        {
                            appendHeight += MARGIN_PROFILE_FOOD;
                        }
                    }
                    else
                    {
                        // Short food text puts the description back at its recorded position. The
                        // description block below sets it again whenever m_detailText exists.
                        m_detailDescriptionRoot.localPosition = m_detailDefaultDescriptionPosition;
                    }
                    break;
            }
            // Every row except food, and except skill for the long-profile idol, gets the one-line
            // layout: width 500 and font 18, then the width adjust with a 170 limit.
            if (i != (int)PROFILE_TYPE.FOOD && !(m_detailData.index == INDEX_IDOL_LONG_PROFILE && i == (int)PROFILE_TYPE.SKILL))
            {
                // もろもろ
                detailText.MaxWidthPixels = MAX_WIDTH_PROFILE_ONE_LINE;
                detailText.FontSize = SIZE_DEFAULT_PROFILE_SIZE;
                Utils.AdjustWidthSysFontTextByChangeFontSize(detailText, detailText.Text, MAX_WIDTH_PROFILE);
            }
        }

        if (m_detailText != null)
        {
            m_detailText.Text = m_detailData.description;
            // Only the idol at INDEX_IDOL_WHITE_COLOR gets white description text; all others get
            // the grey detail color.
            if (m_detailData.index == INDEX_IDOL_WHITE_COLOR)
            {
                m_detailText.FontColor = Color.white;
            }
            else
            {
                m_detailText.FontColor = COLOR_DETAIL_TEXT;
            }
            // The background height and font size are reset before the height adjust, which uses a
            // 78 limit.
            m_detailProfileBg.height = m_detailDefaultDescriptionHeight;
            m_detailText.FontSize = FONTSIZE_DESCRIPTION_DEFAULT;

            // After the adjust, the whole description block moves down by appendHeight and the
            // paper grows by the same amount. With appendHeight 110, both shift by 110 units from
            // their recorded defaults.
            Utils.AdjustHeightSysFontTextByChangeFontSize(m_detailText, m_detailData.description, MAX_HEIGHT_DESCRIPITON);

            // ポジション移動
            m_detailDescriptionRoot.transform.localPosition = new Vector3(m_detailDefaultDescriptionPosition.x,
                                                                          m_detailDefaultDescriptionPosition.y - appendHeight,
                                                                          m_detailDefaultDescriptionPosition.z);
            // ペーパーサイズ変更
            m_detailPaper.height = m_detailDefaultPaperHeight + appendHeight;
        }
        // The description title's width limit is set to 500, then it is passed to the height
        // adjust with MAX_WIDTH_DESCRIPTION_TITLE (105).
        if (m_detaiTitlelText != null)
        {
            m_detaiTitlelText.MaxWidthPixels = MAX_WIDTH_PROFILE_ONE_LINE;
            Utils.AdjustHeightSysFontTextByChangeFontSize(m_detaiTitlelText, m_detaiTitlelText.Text, MAX_WIDTH_DESCRIPTION_TITLE);
        }

        // The three collected lists are tinted with this idol's row of COLOR_IDOL_DETAIL, so the
        // idol's data index must lie within 0 to 7.
        ChangeColorObj(m_detailColorDeepObj, m_detailData.index, COLOR_TYPE.Deep);
        ChangeColorObj(m_detailColorMiddleObj, m_detailData.index, COLOR_TYPE.Middle);
        ChangeColorObj(m_detailColorLightObj, m_detailData.index, COLOR_TYPE.Light);
    }

    /// <summary>
    /// Applies one shade of the idol's row to each object, coloring the first matching component in
    /// the order SysFontText, exSprite, exSpriteBorder, exSpriteFont. Fonts get the same top and
    /// bottom color. Objects with none of these are left as they are, and a null or empty list does
    /// nothing.
    /// </summary>
    private void ChangeColorObj(List<GameObject> objList,int idolIndex,COLOR_TYPE colorType)
    {
        if (objList != null && objList.Count > 0)
        {
            Color color = COLOR_IDOL_DETAIL[idolIndex][(int)colorType];
            for (int i = 0; i < objList.Count; i++)
            {
                GameObject target = objList[i];
                if (target.GetComponent<SysFontText>() != null)
                {
                    SysFontText text = target.GetComponent<SysFontText>();
                    text.FontColor = color;
                }
                else if (target.GetComponent<exSprite>() != null)
                {
                    exSprite sprite = target.GetComponent<exSprite>();
                    sprite.color = color;
                }
                else if (target.GetComponent<exSpriteBorder>() != null)
                {
                    exSpriteBorder border = target.GetComponent<exSpriteBorder>();
                    border.color = color;
                }
                else if (target.GetComponent<exSpriteFont>() != null)
                {
                    exSpriteFont font = target.GetComponent<exSpriteFont>();
                    font.topColor = color;
                    font.botColor = color;
                }
            }
        }
    }

    /// <summary>
    /// iTween update callback driven from 1 to 0 during DETAIL_APPEAR. x and y of the random start
    /// point are scaled by the value but z is not, and the paper's recorded default position is
    /// added. With start (100, 1200, -50) and value 0.5 the offset is (50, 600, -50); at 0 the
    /// paper rests at its default position shifted by z -50.
    /// </summary>
    private void OnUpdateShowDetail(float _value)
    {
        m_detailPaper.gameObject.transform.localPosition 
            = new Vector3(m_detailStartPosition.x * _value,
                          m_detailStartPosition.y * _value,
                          m_detailStartPosition.z) + m_detailDefaultPaperPosition;
    }

    private void OnClickDetailCollision()
    {

    }

    /// <summary>
    /// Acts only in DETAIL, so taps while the paper is still sliding in or out are ignored.
    /// </summary>
    private void OnClickDetailCloseButton(EX2D_Button sender)
    {
        if (m_state == STATE.DETAIL)
        {
            ChangeState(STATE.DETAIL_DISAPPEAR);
        }
    }

    private System.Collections.IEnumerator ShowIdolCell(GameObject obj, int index)
    {
        yield return new WaitForSeconds(0.1f * index);
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Set, -1, true);
        iTween.ScaleTo(obj, iTween.Hash("scale", new Vector3(1.2f, 1.2f, 1.2f), "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(obj, iTween.Hash("scale", Vector3.one, "delay", 0.3f, "time", 0.1f));
    }

    /// <summary>
    /// Plays the configured BGM through PlayBgmWithParam and counts its callback as finished. When
    /// the param is not valid, the step completes immediately.
    /// </summary>
    private void DownloadBGM()
    {
        m_isFinishDownloadBGM = false;
        if (m_data.BGMParam.IsValid())
        {
            EL_Singleton<SoundManager>.I.PlayBgmWithParam(m_data.BGMParam, () =>
            {
                m_isFinishDownloadBGM = true;
            });
        }
        else
        {
            m_isFinishDownloadBGM = true;
        }
    }

    /// <summary>
    /// Collects every non-empty profile voice plus the clear voice and requests them as one batch
    /// in the UI voice group, which Release frees. The callback sets the flag whatever its result;
    /// an empty batch finishes at once.
    /// </summary>
    private void DownloadVoice()
    {
        m_isFinishDownloadVoice = false;
        List<string> voicePathList = new List<string>();
        if (m_data.idolDataList != null && m_data.idolDataList.Count > 0)
        {
            for (int i = 0; i < m_data.idolDataList.Count; i++)
            {
                IdolCats2IdolData data = m_data.idolDataList[i];
                if (!string.IsNullOrEmpty(data.profileVoice))
                {
                    voicePathList.Add(data.profileVoice);
                }
            }
        }
        if (!string.IsNullOrEmpty(m_data.clearVoicePath))
        {
            voicePathList.Add(m_data.clearVoicePath);
        }
        if (voicePathList.Count > 0)
        {
            EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(voicePathList, SoundManager.VOICE_GROUP.UI, (result) =>
            {
                m_isFinishDownloadVoice = true;
            });
        }
        else
        {
            m_isFinishDownloadVoice = true;
        }
    }

    /// <summary>
    /// Queues one load command for each of the four asset names that is set. The callback always
    /// marks the step finished and clears the Asset retry count. When the loader returns null, the
    /// previous dictionary is kept, and SafeCreateAsset returns null for any path it lacks.
    /// </summary>
    private void DownloadAsset()
    {
        m_isFinishDownloadAsset = false;

        List<LoadCommand> commands = new List<LoadCommand>();

        if (!string.IsNullOrEmpty(m_data.bgAsset))
        {
            commands.Add(new LoadCommand(m_data.GetBGAssetPath(), m_data.bgAssetVer, ""));
        }
        if (!string.IsNullOrEmpty(m_data.idolAsset))
        {
            commands.Add(new LoadCommand(m_data.GetIdolAssetPath(), m_data.idolAssetVer, ""));
        }
        if (!string.IsNullOrEmpty(m_data.proAsset))
        {
            commands.Add(new LoadCommand(m_data.GetProductionAssetPath(), m_data.proAssetVer, ""));
        }
        if (!string.IsNullOrEmpty(m_data.fanAsset))
        {
            commands.Add(new LoadCommand(m_data.GetFanAssetPath(), m_data.fanAssetVer, ""));
        }

        if (commands.Count > 0)
        {
            EL_Singleton<ResourceManager>.GetInstance().Load(commands, (loadResourceList) =>
            {
                if (loadResourceList != null)
                {
                    m_downloadAssetDict = loadResourceList;
                }
                m_isFinishDownloadAsset = true;

                if (m_retryCount != null && m_retryCount.ContainsKey(DOWNLOAD_TARGET_TYPE.Asset))
                {
                    m_retryCount.Remove(DOWNLOAD_TARGET_TYPE.Asset);
                }
            });
        }
        else
        {
            m_isFinishDownloadAsset = true;
        }
    }
    
    /// <summary>
    /// Gathers unique image paths in one list: title image, each idol's image, quiz images and fan
    /// image, then each level-up title. The returned array is matched to pathList by position, so
    /// an error result or a length mismatch goes to RequestRetry and leaves the flag false.
    /// Removing duplicates also keeps texDict.Add from meeting a repeated key.
    /// </summary>
    private void DownloadTexture()
    {
        m_isFinishDownloadTexture = false;

        // URLを整理
        List<string> pathList = new List<string>();
        if (!string.IsNullOrEmpty(m_data.titleImgPath))
        {
            pathList.Add(m_data.titleImgPath);
        }
        for (int i = 0; i < m_data.idolDataList.Count; i++)
        {
            IdolCats2IdolData data = m_data.idolDataList[i];
            if (!string.IsNullOrEmpty(data.imgPath) && !pathList.Contains(data.imgPath))
            {
                pathList.Add(data.imgPath);
            }
            if (data.quizImgPathList != null && data.quizImgPathList.Length > 0)
            {
                for (int j = 0; j < data.quizImgPathList.Length; j++)
                {
                    if (!string.IsNullOrEmpty(data.quizImgPathList[j]) && !pathList.Contains(data.quizImgPathList[j]))
                    {
                        pathList.Add(data.quizImgPathList[j]);
                    }
                }
            }
            if (!string.IsNullOrEmpty(data.fanImgPath) && !pathList.Contains(data.fanImgPath))
            {
                pathList.Add(data.fanImgPath);
            }
        }

        if (m_data.idolLvupDataList != null && m_data.idolLvupDataList.Count > 0)
        {
            for (int i = 0; i < m_data.idolLvupDataList.Count; i++)
            {
                IdolCats2LvupData data = m_data.idolLvupDataList[i];
                if (!string.IsNullOrEmpty(data.titleImgPath) && !pathList.Contains(data.titleImgPath))
                {
                    pathList.Add(data.titleImgPath);
                }
            }
        }

        if (pathList.Count > 0)
        {
            NetworkRequestManager.GetInstance().requestImagesByPath(
                pathList,
                (result, texList) =>
                {
                    if (result < 0 || texList == null || pathList.Count != texList.Length)
                    {
                        RequestRetry(DOWNLOAD_TARGET_TYPE.Texture);
                    }
                    else
                    {
                        // Each texture is keyed by its path, so every data entry can find its own
                        // texture even when entries share a path.
                        Dictionary<string, Texture2D> texDict = new Dictionary<string, Texture2D>();
                        for (int i = 0; i < pathList.Count; i++)
                        {
                            texDict.Add(pathList[i], texList[i]);
                        }

                        if (!string.IsNullOrEmpty(m_data.titleImgPath))
                        {
                            m_data.titleImgTexture = texDict[m_data.titleImgPath];
                        }

                        for (int i = 0; i < m_data.idolDataList.Count; i++)
                        {
                            IdolCats2IdolData data = m_data.idolDataList[i];                            
                            if (!string.IsNullOrEmpty(data.imgPath))
                            {
                                m_data.idolDataList[i].imgTexture = texDict[data.imgPath];
                            }
                            // Genre textures are appended in quizImgPathList order, skipping empty
                            // paths and null textures.
                            if (m_data.idolDataList[i].imgGenreTextures == null)
                            {
                                m_data.idolDataList[i].imgGenreTextures = new List<Texture2D>();
                            }
                            for (int j = 0; data.quizImgPathList != null && j < data.quizImgPathList.Length; j++)
                            {
                                if (string.IsNullOrEmpty(data.quizImgPathList[j]))
                                {
                                    continue;
                                }
                                Texture2D _tex = texDict[data.quizImgPathList[j]];
                                if (_tex != null)
                                {
                                    m_data.idolDataList[i].imgGenreTextures.Add(_tex);
                                }
                            }
                            if (!string.IsNullOrEmpty(data.fanImgPath))
                            {
                                m_data.idolDataList[i].imgFanTexture = texDict[data.fanImgPath];
                            }
                        }

                        if (m_data.idolLvupDataList != null && m_data.idolLvupDataList.Count > 0)
                        {
                            for (int i = 0; i < m_data.idolLvupDataList.Count; i++)
                            {
                                IdolCats2LvupData data = m_data.idolLvupDataList[i];
                                if (!string.IsNullOrEmpty(data.titleImgPath))
                                {
                                    m_data.idolLvupDataList[i].titleImgTexture = texDict[data.titleImgPath];
                                }
                            }
                        }

                        // A successful load clears the Texture retry count before the flag lets
                        // DownloadData continue.
                        if (m_retryCount != null &&  m_retryCount.ContainsKey(DOWNLOAD_TARGET_TYPE.Texture))
                        {
                            m_retryCount.Remove(DOWNLOAD_TARGET_TYPE.Texture);
                        }

                        m_isFinishDownloadTexture = true;
                    }
                }
                );
        }
        else
        {
            m_isFinishDownloadTexture = true;
        }
    }

    /// <summary>
    /// Loads the tapped idol's large image through ResourceManager.LoadTextures and waits for it.
    /// On success the first texture is stored and ShowDetail runs; isLoaded is set only on success.
    /// An idol with no large image path, or a result array with no textures, ends the coroutine
    /// without opening the panel.
    /// </summary>
    private System.Collections.IEnumerator DownloadDetailTexture()
    {
        List<string> pathList = new List<string>();
        if (!string.IsNullOrEmpty(m_detailData.imgLargePath))
        {
            pathList.Add(m_detailData.imgLargePath);
        }

        if (pathList.Count > 0)
        {
            bool isLoaded = false;
            ResourceManager.LoadTextures(pathList, (result, textureArray) =>
            {
                if (result < 0)
                {
                    RequestRetry(DOWNLOAD_TARGET_TYPE.DetailTexture);
                }
                else
                {
                    if (textureArray.Length > 0)
                    {
                        m_detailData.imgLargeTexture = textureArray[0];
                        ShowDetail(m_detailData);
                    }
                    isLoaded = true;

                    if (m_retryCount != null && m_retryCount.ContainsKey(DOWNLOAD_TARGET_TYPE.DetailTexture))
                    {
                        m_retryCount.Remove(DOWNLOAD_TARGET_TYPE.DetailTexture);
                    }
                }
            }
            );
            while (!isLoaded)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Counts retries per target. The first failure finds no entry and uses 0; each accepted retry
    /// stores count + 1. After five accepted retries the stored value is 5, so the next failure
    /// goes straight to OnErrorExit without a dialog.
    /// </summary>
    private void RequestRetry(DOWNLOAD_TARGET_TYPE type)
    {
        int count = 0;
        if (m_retryCount == null)
        {
            m_retryCount = new Dictionary<DOWNLOAD_TARGET_TYPE, int>();
        }
        else if (m_retryCount.ContainsKey(type))
        {
            count = m_retryCount[type];
        }

        if (count >= MAX_RETRY_COUNT)
        {
            OnErrorExit();
        }
        else
        {
            // The count is stored only when the dialog returns 1, and then the matching download
            // runs again. Any other answer leaves through OnErrorExit.
            Utils.ShowYesNoDialog(GameString.GetString("NETWORK_ERROR_YESNO"), (dialogResult) =>
            {
                if (dialogResult == 1)
                {
                    m_retryCount[type] = count + 1;

                    switch (type)
                    {
                        case DOWNLOAD_TARGET_TYPE.Texture:
                            DownloadTexture();
                            break;
                        case DOWNLOAD_TARGET_TYPE.Asset:
                            DownloadAsset();
                            break;
                        case DOWNLOAD_TARGET_TYPE.DetailTexture:
                            StartCoroutine(DownloadDetailTexture());
                            break;
                    }
                }
                else
                {
                    OnErrorExit();
                }
            });
        }
    }

    /// <summary>
    /// Instantiates the downloaded prefab for a path. It returns null when nothing was downloaded,
    /// the path is not a key, or its holder is null. The new object is not parented, so callers set
    /// the parent and position. With isIncludeSound, a VoteResultEffAudioCtrl is added and its
    /// AdjustVolume is called.
    /// </summary>
    private GameObject SafeCreateAsset(string path, bool isIncludeSound = false)
    {
        if (m_downloadAssetDict != null)
        {
            ResourceHolder holder;
            if (m_downloadAssetDict.TryGetValue(path, out holder))
            {
                if (holder != null)
                {
                    GameObject baseObj = (GameObject)Instantiate(holder.Resource);
                    if (isIncludeSound)
                    {
                        VoteResultEffAudioCtrl baseObjEff = baseObj.AddComponent<VoteResultEffAudioCtrl>();
                        if (baseObjEff != null)
                        {
                            baseObjEff.AdjustVolume();
                        }
                    }
                    return baseObj;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Hands control to the exit callback given to Setup; nothing is torn down here.
    /// </summary>
    private void OnErrorExit()
    {
        if (m_onExitAction != null)
        {
            m_onExitAction();
        }
    }

    /// <summary>
    /// Destroys the instantiated base, which holds the UI, idol cells and detail panel. It then
    /// disposes every downloaded bundle holder, releases the data, and frees the UI voice group
    /// loaded by DownloadVoice. OnDestroy calls it.
    /// </summary>
    public void Release()
    {
        // データ
        Utils.SafeDestroy(ref m_base);
        if (m_downloadAssetDict != null)
        {
            foreach (ResourceHolder holder in m_downloadAssetDict.Values)
            {
                if (holder != null)
                {
                    holder.Dispose();
                }
            }
        }

        // 後始末
        m_data.Release();

        EL_Singleton<SoundManager>.GetInstance().ReleaseVoiceHolderByGroup(SoundManager.VOICE_GROUP.UI);
    }

    void OnDestroy()
    {
        Release();
    }

    /// <summary>
    /// Looks up a child by name and, when it has an EX2D_Button, stores it in target and sets this
    /// GameObject as its callback class. A missing child leaves target unchanged.
    /// </summary>
    private void RegisterButtonCallBack(Transform parentObj, string name, ref EX2D_Button target)
    {
        Transform child = parentObj.FindChild(name);
        if (child == null)
        {
            return;
        }

        GameObject obj = child.gameObject;
        if (obj != null)
        {
            target = obj.GetComponent<EX2D_Button>();
            if (target != null)
            {
                target.CallBackClass = this.gameObject;
            }
        }
    }

    private void OnClickGenreButton(EX2D_Button sender)
    {
        OnOpenGenreSelect();
    }

    /// <summary>
    /// Reads the player's current genre selection, opens the SelectGenre prefab under this object
    /// at z -30, and passes OnCloseSelectGenre as its close callback. The genre tutorial option is
    /// raised to 1 if it was still below.
    /// </summary>
    private void OnOpenGenreSelect()
    {
        PlayersStatus player = EL_Singleton<PlayersStatus>.GetInstance();
        // 設定で選んだジャンルを取ってくる.
        m_selectGenre = player.getSelectGenre();
        GameObject _selectWindow = Resources.Load("Prefabs/TopMenu/SelectGenre") as GameObject;
        GameObject _selectGenre = Instantiate(_selectWindow) as GameObject;
        _selectGenre.transform.parent = this.transform;
        _selectGenre.transform.localPosition = new Vector3(0, 0, -30f);
        _selectGenre.transform.localScale = Vector3.one;

        SelectGenre _sgWindow = _selectGenre.GetComponent<SelectGenre>();
        if (_sgWindow != null)
        {
            _sgWindow.Initialize(m_selectGenre, OnCloseSelectGenre);
        }

        if (player.GetOptionTutorial_SelectGenre() < 1)
        {
            player.SetOptionTutorial_SelectGenre(1);
        }
    }

    /// <summary>
    /// A server request is sent only when the closed window returns a selection different from the
    /// stored one.
    /// </summary>
    private void OnCloseSelectGenre(UserStatusData.SELECT_GENRE_BIT selectGenre)
    {
        if (m_selectGenre != selectGenre)
        {
            m_selectGenre = selectGenre;

            RequestChangeGenreSelect();
        }
    }

    /// <summary>
    /// Builds a comma-separated list of quiz genre numbers from the set bits, skipping any bit
    /// whose converted genre is negative. Bits converting to 3 and 5 give "3,5," and the trailing
    /// comma is then cut to "3,5". The list is sent as selectedGenreStr.
    /// </summary>
    private void RequestChangeGenreSelect()
    {
        NetworkRequestManager.ServerOptionParam paramOpt = new NetworkRequestManager.ServerOptionParam();

        string _selectedGenreStr = string.Empty;
        StringBuilder strBuilder = new StringBuilder();
        foreach (UserStatusData.SELECT_GENRE_BIT bit in System.Enum.GetValues(typeof(UserStatusData.SELECT_GENRE_BIT)))
        {
            if ((m_selectGenre & bit) == bit)
            {
                int quizGenre = (int)Utils.GenreBit2QuizGenre(bit);
                if (quizGenre >= 0)
                {
                    strBuilder.Append(quizGenre);
                    strBuilder.Append(",");
                }
            }
        }
        if (strBuilder.Length > 0)
        {
            strBuilder.Length -= 1;
        }
        _selectedGenreStr = strBuilder.ToString();

        paramOpt.selectedGenreStr = _selectedGenreStr;
        NetworkRequestManager.GetInstance().requestSetServerOptionParam(paramOpt, OnCompleteChangeGenreSelect);
    }

    /// <summary>
    /// Status 1 saves the selection to PlayersStatus. Any other status shows the network error
    /// dialog and resends the same request when it closes, repeating until the server accepts it.
    /// </summary>
    private void OnCompleteChangeGenreSelect(int status)
    {
        switch (status)
        {
            case 1:
                PlayersStatus _playerStatus = EL_Singleton<PlayersStatus>.GetInstance();
                _playerStatus.setSelectGenre(m_selectGenre);
                break;

            default:
                DialogManager dialogManager = EL_Singleton<DialogManager>.GetInstance();

                {
                    dialogManager.InvokeNetworkErrorDialog(
                        DialogManager.TYPE_OK,
                        status,
                        (result) =>
                        {
                            RequestChangeGenreSelect();
                        }
                    );
                }
                break;
        }
    }

    /// <summary>
    /// Plays the result sequence when any idol has a combo above zero or answerList has any key;
    /// otherwise the screen returns to STAY. Lvup starts the sequence only from RESULT_INIT, so
    /// SetupLvup must be called first.
    /// </summary>
    public void ShowLvupPerformance(bool isForce = false)
    {
        bool isLvup = false;
        for (int i = 0; i < m_data.idolDataList.Count; i++)
        {
            IdolCats2IdolData data = m_data.idolDataList[i];
            if (data.combo > 0)
            {
                isLvup = true;
                break;
            }
        }
        if (!isLvup)
        {
            if (m_data.answerList != null && m_data.answerList.Keys.Count > 0)
            {
                isLvup = true;
            }
        }
        if (isLvup)
        {
            Lvup();
        }
        else
        {
            ChangeState(STATE.STAY);
        }
    }

    /// <summary>
    /// The skip collider is shown in every animated state and hidden in STAY and DETAIL. Then
    /// InitState runs and the listener is told. m_skipCollision must already have been bound by
    /// CreateFirstView.
    /// </summary>
    private void ChangeState(STATE state)
    {
        switch(state)
        {
            case STATE.STAY:
            case STATE.DETAIL:
                m_skipCollision.gameObject.SetActive(false);
                break;
            
            default:
                m_skipCollision.gameObject.SetActive(true);
                break;
        }

        // InitState can call ChangeState again before returning. For DETAIL_INIT, the listener
        // hears DETAIL_APPEAR before DETAIL_INIT, and m_state ends as DETAIL_APPEAR. RESULT_START
        // nests the same way.
        InitState(state);
        if(m_changeStateDelegate != null)
        {
            m_changeStateDelegate(state);
        }
    }

    /// <summary>
    /// Records the state and does its entry work. Animated states start a PlayAnimationState
    /// coroutine, which moves on to the next state when it finishes.
    /// </summary>
    private void InitState(STATE state)
    {
        m_state = state;
        switch(state)
        {
            case STATE.STAY:
                StartAllIdolFlowAnimation();
                break;
            case STATE.DETAIL_INIT:
                InitDetail();
                ChangeState(STATE.DETAIL_APPEAR);
                break;
            case STATE.DETAIL_APPEAR:
                // The close button is pushed with PushBackButton here and removed with
                // RemoveBackButton in DETAIL_DISAPPEAR, so the two calls stay paired.
                EL_Singleton<EX2D_GUIController>.I.PushBackButton(m_detailCloseButton);
                StartCoroutine(PlayAnimationState(state));
                break;
            case STATE.DETAIL_DISAPPEAR:
                // ボイス停止
                if (EL_Singleton<SoundManager>.GetInstance().IsPlayingVoice)
                {
                    // Any playing voice, such as the profile voice started when the panel landed,
                    // is stopped before the panel leaves.
                    EL_Singleton<SoundManager>.GetInstance().StopVoice(SoundManager.VOICE_PRIORITY.PLAYER);
                }
                StartCoroutine(PlayAnimationState(state));
                break;
            case STATE.RESULT_INIT:
                // Rewinds the UI to pre-result values: previous bonus, previous fan count, "+"
                // increase text (1234 shows "+1,234"), hidden increase panel, and each idol's
                // previous state.
                StopAllIdolAnimation();

                m_uiBonusText.text = string.Format("{0:f1}", m_data.prevBonus);
                m_uiBonusText.Commit();
                m_uiFanText.Text = string.Format("{0:#,0}", m_data.prevFan);
                m_uiIncreFanText.Text = string.Format("+{0:#,0}", m_data.increseFan);
                m_uiIncreFanRoot.gameObject.SetActive(false);

                // Entry 0 is the level held before the result. With more than one entry, the gauge
                // spans entry 0 to entry 1: fans 1000 and 2000 with prevFan 1500 give half width
                // and "500". Otherwise it spans entry 0 to nextFan, or shows MAX when nextFan is
                // negative.
                IdolCats2LvupData data = m_data.idolLvupDataList[0];
                if (m_data.idolLvupDataList != null && m_data.idolLvupDataList.Count > 1)
                {
                    m_uiNextFanText.Text = string.Format("{0:#,0}", m_data.idolLvupDataList[1].fan - m_data.prevFan);
                    m_uiProductionTitle.Text = data.title;
                    m_uiFanGauge.width = m_maxGaugeWidth * ((float)(m_data.prevFan - data.fan) / (float)(m_data.idolLvupDataList[1].fan - data.fan));
                    m_uiProductionFrame.renderer.material.mainTexture = data.titleImgTexture;
                }
                else if (m_data.nextFan < 0)
                {
                    m_uiNextFanText.Text = TEXT_MAX_NEXT_FAN;
                    m_uiFanGauge.width = m_maxGaugeWidth;
                }
                else
                {
                    m_uiNextFanText.Text = string.Format("{0:#,0}", m_data.nextFan - m_data.prevFan);
                    m_uiProductionTitle.Text = m_data.title;
                    m_uiFanGauge.width = m_maxGaugeWidth * ((float)(m_data.prevFan - data.fan) / (float)(m_data.nextFan - data.fan));
                }

                for (int i = 0; i < m_idolList.Count; i++)
                {
                    IdolCats2Idol idol = m_idolList[i];
                    idol.InitPrevState();
                }

                m_bg.color = COLOR_RESULT_BG_SHADOW;
                break;
            case STATE.RESULT_START:
                // RESULT_START does no work of its own and moves straight to the genre bounce.
                ChangeState(STATE.RESULT_IDOL_BOUND_GENRE);
                break;
            case STATE.IDOL_APPEAR:
            case STATE.RESULT_IDOL_BOUND_GENRE:
            case STATE.RESULT_IDOL_BOUND_COMBO:
                StartCoroutine(PlayAnimationState(state));
                break;
            case STATE.RESULT_PRODUCTION_FAN_UP:
                // The gauge may have been hidden in CreateFirstView when its width was zero, so it
                // is shown before counting.
                m_uiFanGauge.gameObject.SetActive(true);
                StartCoroutine(PlayAnimationState(state));
                break;
            case STATE.RESULT_INCRE:
                // The increase panel is reset to its start position and shown before it slides.
                m_uiIncreFanRoot.localPosition = POSITION_RESULT_INCRE_START;
                m_uiIncreFanRoot.gameObject.SetActive(true);
                StartCoroutine(PlayAnimationState(state));
                break;
        }
    }
        
    /// <summary>
    /// Coroutine body for each animated state. The result states check after their final wait that
    /// m_state still equals the state they were started for before advancing. A skip may already
    /// have advanced the state, and without this check the chain would advance twice.
    /// </summary>
    private System.Collections.IEnumerator PlayAnimationState(STATE state)
    {
        switch (state)
        {
            case STATE.DETAIL_APPEAR:
                EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.OpenPaper);
                // x is random within ±231, so the paper drops in from a different side each time.
                m_detailStartPosition = new Vector3(Random.Range(-POSITION_DETAIL_START.x, POSITION_DETAIL_START.x),
                                                    POSITION_DETAIL_START.y, POSITION_DETAIL_START.z);
                m_detailPaper.gameObject.transform.localPosition = m_detailStartPosition;
                iTween.ValueTo(m_detailPaper.gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", TIME_DETAIL_APPEAR,
                    "easetype", iTween.EaseType.easeOutCubic,
                    "onupdatetarget", this.gameObject, "onupdate", "OnUpdateShowDetail"));
                // Waits for the slide to finish before showing the close button, playing the
                // profile voice and entering DETAIL.
                yield return new WaitForSeconds(TIME_DETAIL_APPEAR);

                m_detailCloseButton.gameObject.transform.localPosition = POSITION_DETAIL_CLOSE_BUTTON_STAY;

                if (!string.IsNullOrEmpty(m_detailData.profileVoice))
                {
                    EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + m_detailData.profileVoice, SoundManager.VOICE_PRIORITY.PLAYER);
                }

                // ロングアイドルのタッチ演出
                if (onOpenDetail != null)
                {
                    onOpenDetail();
                }
                ChangeState(STATE.DETAIL);
                break;

            case STATE.DETAIL_DISAPPEAR:
                // The close button is hidden first, then the paper slides back up to x 0, y 1200
                // over TIME_DETAIL_DISAPPEAR.
                m_detailCloseButton.gameObject.transform.localPosition = POSITION_DETAIL_CLOSE_BUTTON_HIDDEN;
                EL_Singleton<EX2D_GUIController>.I.RemoveBackButton(m_detailCloseButton);
                iTween.MoveTo(m_detailPaper.gameObject, iTween.Hash("position", new Vector3(0f, POSITION_DETAIL_START.y, POSITION_DETAIL_START.z), "time", TIME_DETAIL_DISAPPEAR, "islocal", true));
                yield return new WaitForSeconds(TIME_DETAIL_DISAPPEAR);
                isShowDetail = false;
                m_idolRoot.gameObject.SetActive(true);
                m_detailRoot.gameObject.SetActive(false);
                // After the slide, the large texture is released and IDOL_APPEAR goes straight to
                // STAY, which restarts the idol flows.
                m_detailData.ReleaseLargeTexture();
                ChangeState(STATE.IDOL_APPEAR);
                break;
            case STATE.IDOL_APPEAR:
                ChangeState(STATE.STAY);
                break;
            case STATE.RESULT_IDOL_BOUND_GENRE:

                if (!string.IsNullOrEmpty(m_data.clearVoicePath))
                {
                    EL_Singleton<SoundManager>.GetInstance().PlayVoice("voice_" + m_data.clearVoicePath, SoundManager.VOICE_PRIORITY.PLAYER);
                }

                {
                    // Counts down as each idol reports its genre growth done, and the coroutine
                    // polls once per frame until all have called back. Each idol receives the
                    // answer counts of the first two genres in its quizList, looked up with the
                    // genre number as a string key, so genre 3 uses key "3". A missing key counts
                    // as zero.
                    int idolCount = m_idolList.Count;

                    for (int i = 0; i < m_idolList.Count; i++)
                    {
                        IdolCats2Idol idol = m_idolList[i];
                        int quizCount = 0;
                        int quizCount2 = 0;
                        if (m_data.answerList != null)
                        {
                            if (m_data.answerList.ContainsKey(string.Format("{0}", m_data.idolDataList[i].quizList[0])))
                            {
                                quizCount = m_data.answerList[string.Format("{0}", m_data.idolDataList[i].quizList[0])];
                            }
                            if (m_data.answerList.ContainsKey(string.Format("{0}", m_data.idolDataList[i].quizList[1])))
                            {
                                quizCount2 = m_data.answerList[string.Format("{0}", m_data.idolDataList[i].quizList[1])];
                            }
                        }
                        idol.GrowGenre(quizCount, quizCount2, () =>
                            {
                                idolCount--;
                            });
                    }

                    while (idolCount > 0)
                    {
                        yield return null;
                    }
                }
                yield return new WaitForSeconds(TIME_WAIT_COMBO_BOUNDS);

                if (m_state == STATE.RESULT_IDOL_BOUND_GENRE)
                {
                    ChangeState(STATE.RESULT_IDOL_BOUND_COMBO);
                }
                break;
            case STATE.RESULT_IDOL_BOUND_COMBO:
                {
                    // Same countdown as the genre step, waiting for every idol's ComboPop
                    // callback.
                    int idolCount = m_idolList.Count;

                    for (int i = 0; i < m_idolList.Count; i++)
                    {
                        IdolCats2Idol idol = m_idolList[i];
                        idol.ComboPop(() =>
                            {
                                idolCount--;
                            });
                    }

                    while (idolCount > 0)
                    {
                        yield return null;
                    }
                }
                yield return new WaitForSeconds(TIME_WAIT_COMBO_BOUNDS);
                if (m_state == STATE.RESULT_IDOL_BOUND_COMBO)
                {
                    ChangeState(STATE.RESULT_PRODUCTION_FAN_UP);
                }
                break;
            case STATE.RESULT_PRODUCTION_FAN_UP:
                // One pass per level-up entry. The entry's fan value is the lower bound; the upper
                // bound is the next entry's fan, or nextFan for the last entry. Counting starts at
                // prevFan for the first entry and at the lower bound for later ones. It stops at
                // the upper bound, or at nowFan for the last entry.
                m_effProductionUp = new List<GameObject>();
                if (m_data.idolLvupDataList != null && m_data.idolLvupDataList.Count > 0)
                {
                    for (int i = 0; i < m_data.idolLvupDataList.Count; i++)
                    {
                        // If a skip has changed the state, the loop ends here and leaves the final
                        // values to SkipAnimationState.
                        if (m_state != STATE.RESULT_PRODUCTION_FAN_UP)
                        {
                            // スキップされたりしていたら抜ける
                            yield break;
                        }

                        IdolCats2LvupData data = m_data.idolLvupDataList[i];
                        m_uiBonusText.text = string.Format("x {0:f1}", data.bonus);
                        m_uiBonusText.Commit();

                        // Trace: fans [1000, 2000], prevFan 1500, nowFan 2600, nextFan 4000. Entry
                        // 0 counts 1500 to 2000 with "500" next, filling the gauge from half to
                        // full. Entry 1 counts 2000 to 2600 with "2,000" next, and the gauge
                        // reaches 600 / 2000 of full width.
                        int minValue = data.fan;
                        int startValue = 0;
                        if (i == 0)
                        {
                            startValue = m_data.prevFan;
                        }
                        else
                        {
                            startValue = minValue;
                        }
                        int maxValue = 0;
                        if (i == m_data.idolLvupDataList.Count - 1)
                        {
                            maxValue = m_data.nextFan;
                        }
                        else
                        {
                            maxValue = m_data.idolLvupDataList[i + 1].fan;
                        }
                        int stopValue = 0;
                        if (i == m_data.idolLvupDataList.Count - 1)
                        {
                            stopValue = m_data.nowFan;
                        }
                        else
                        {
                            stopValue = maxValue;
                        }

                        // These bounds are shared with OnUpdateFanText, which recomputes the gauge
                        // and next-fan text on every tween update.
                        m_nextFan = maxValue;
                        m_startFan = minValue;
                        if (m_nextFan < 0)
                        {
                            m_uiNextFanText.Text = TEXT_MAX_NEXT_FAN;
                        }
                        else
                        {
                            m_uiNextFanText.Text = string.Format("{0:#,0}", maxValue - startValue);
                        }
                        m_uiProductionTitle.Text = data.title;

                        // Both ends are clamped to MAX_FAN_NUM. Each update value goes to
                        // OnUpdateFanText on this object.
                        iTween.ValueTo(m_uiFanText.gameObject, iTween.Hash(
                            "from", Mathf.Min(startValue, MAX_FAN_NUM),
                            "to", Mathf.Min(stopValue, MAX_FAN_NUM),
                            "time", TIME_GAUGE_UP,
                            "onupdate", "OnUpdateFanText",
                            "onupdatetarget", this.gameObject));

                        // Entries after the first mark a level reached: a production effect is
                        // spawned and raised 30 units, a sound plays, the frame switches to that
                        // level's title image, and the bonus text bounces.
                        if (i > 0)
                        {
                            GameObject eff = SafeCreateAsset(m_data.GetProductionAssetPath(), true);
                            if (eff != null)
                            {
                                eff.transform.localPosition = new Vector3(eff.transform.localPosition.x, eff.transform.localPosition.y + 30.0f, eff.transform.localPosition.z);
                                m_effProductionUp.Add(eff);
                            }
                            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.GreetingAll);
                            m_uiProductionFrame.renderer.material.mainTexture = data.titleImgTexture;
                            BoundBonusText();
                        }

                        yield return new WaitForSeconds(TIME_GAUGE_UP);
                    }
                    // After the last entry, the text, gauge, title, frame and bonus are snapped to
                    // their final values.
                    CompleteState(STATE.RESULT_PRODUCTION_FAN_UP);

                    // With level-ups, the effects stay on screen for TIME_GAUGE_UP_AFTER_WAIT
                    // before being destroyed; a single entry only pauses briefly.
                    if (m_data.idolLvupDataList.Count > 1)
                    {
                        yield return new WaitForSeconds(TIME_GAUGE_UP_AFTER_WAIT);
                        if (m_effProductionUp != null && m_effProductionUp.Count > 0)
                        {
                            for (int i = 0; i < m_effProductionUp.Count; i++)
                            {
                                Destroy(m_effProductionUp[i]);
                            }
                            m_effProductionUp.Clear();
                        }
                    }
                    else
                    {
                        yield return new WaitForSeconds(TIME_GAUGE_UP_WITHOUT_LVUP);
                    }
                }
                if (m_state == STATE.RESULT_PRODUCTION_FAN_UP)
                {
                    ChangeState(STATE.RESULT_INCRE);
                }
                break;
            case STATE.RESULT_INCRE:
                // The increase panel slides to its end position, and STAY follows unless a skip
                // got there first.
                iTween.MoveTo(m_uiIncreFanRoot.gameObject, iTween.Hash("position", POSITION_RESULT_INCRE_END, "islocal", true, "time", TIME_RESULT_INCRE_APPEAR));
                yield return new WaitForSeconds(TIME_RESULT_INCRE_APPEAR);
                if (m_state == STATE.RESULT_INCRE)
                {
                    ChangeState(STATE.STAY);
                }
                break;
        }
    }

    /// <summary>
    /// Stops any fan text tween and sets the final values directly. The gauge spans the last
    /// level-up entry's fan to nextFan: last entry 2000, nowFan 2600 and nextFan 4000 give 600 /
    /// 2000 of full width.
    /// </summary>
    private void CompleteState(STATE state)
    {
        switch (state)
        {
            case STATE.RESULT_PRODUCTION_FAN_UP:
                iTween tweenComponent = m_uiFanText.gameObject.GetComponent<iTween>();
                if (tweenComponent != null)
                {
                    iTween.Stop(m_uiFanText.gameObject);
                }

                IdolCats2LvupData upData = m_data.idolLvupDataList[m_data.idolLvupDataList.Count - 1];
                float maxValue = upData.fan;
                if (m_data.nextFan < 0)
                {
                    m_uiNextFanText.Text = TEXT_MAX_NEXT_FAN;
                    m_uiFanGauge.width = m_maxGaugeWidth;
                }
                else
                {
                    m_uiNextFanText.Text = string.Format("{0:#,0}", m_data.nextFan - m_data.nowFan);
                    m_uiFanGauge.width = m_maxGaugeWidth * ((float)(m_data.nowFan - maxValue) / (float)(m_data.nextFan - maxValue));
                }

                m_uiFanText.Text = string.Format("{0:#,0}", m_data.nowFan);
                m_uiProductionTitle.Text = m_data.title;
                m_uiProductionFrame.renderer.material.mainTexture = m_data.titleImgTexture;
                m_uiBonusText.text = string.Format("{0:f1}", m_data.bonus);
                break;
        }
    }

    /// <summary>
    /// Handles a tap on the skip collider. The idol bound states tell each idol to skip and
    /// advance. Fan-up stops the tween, destroys the effects, snaps the final values and advances.
    /// RESULT_INCRE puts the panel at its end position and goes to STAY. States not listed here are
    /// left alone.
    /// </summary>
    private void SkipAnimationState(STATE state)
    {
        switch (state)
        {
            case STATE.RESULT_IDOL_BOUND_GENRE:
                for (int i = 0; i < m_idolList.Count; i++)
                {
                    IdolCats2Idol idol = m_idolList[i];
                    idol.SkipGenreAnimation();
                }
                ChangeState(STATE.RESULT_IDOL_BOUND_COMBO);
                break;
            case STATE.RESULT_IDOL_BOUND_COMBO:
                for (int i = 0; i < m_idolList.Count; i++)
                {
                    IdolCats2Idol idol = m_idolList[i];
                    idol.SkipComboAnimation();
                }
                ChangeState(STATE.RESULT_PRODUCTION_FAN_UP);
                break;
            case STATE.RESULT_PRODUCTION_FAN_UP:
                iTween tweenComponent = m_uiFanText.gameObject.GetComponent<iTween>();
                if (tweenComponent != null)
                {
                    iTween.Stop(m_uiFanText.gameObject);
                }
                if (m_effProductionUp != null && m_effProductionUp.Count > 0)
                {
                    for (int i = 0; i < m_effProductionUp.Count; i++)
                    {
                        Destroy(m_effProductionUp[i]);
                    }
                    // The list is cleared to null after its effects are destroyed, so the fan-up
                    // coroutine's own cleanup finds nothing if it resumes.
                    m_effProductionUp = null;
                }

                IdolCats2LvupData upData = m_data.idolLvupDataList[m_data.idolLvupDataList.Count - 1];
                float maxValue = upData.fan;
                if (m_data.nextFan < 0)
                {
                    m_uiNextFanText.Text = TEXT_MAX_NEXT_FAN;
                    m_uiFanGauge.width = m_maxGaugeWidth;
                }
                else
                {
                    m_uiNextFanText.Text = string.Format("{0:#,0}", m_data.nextFan - m_data.nowFan);
                    m_uiFanGauge.width = m_maxGaugeWidth * ((float)(m_data.nowFan - maxValue) / (float)(m_data.nextFan - maxValue));
                }

                m_uiFanText.Text = string.Format("{0:#,0}", m_data.nowFan);
                m_uiProductionTitle.Text = m_data.title;
                m_uiProductionFrame.renderer.material.mainTexture = m_data.titleImgTexture;
                m_uiBonusText.text = string.Format("{0:f1}", m_data.bonus);

                ChangeState(STATE.RESULT_INCRE);
                break;
            case STATE.RESULT_INCRE:
                iTween incretweenComponent = m_uiIncreFanRoot.gameObject.GetComponent<iTween>();
                if (incretweenComponent != null)
                {
                    iTween.Stop(m_uiIncreFanRoot.gameObject);
                }
                m_uiIncreFanRoot.localPosition = POSITION_RESULT_INCRE_END;
                ChangeState(STATE.STAY);
                break;
        }
    }

    /// <summary>
    /// Puts the screen into RESULT_INIT, the only state from which Lvup will start the result
    /// sequence.
    /// </summary>
    public void SetupLvup()
    {
        ChangeState(STATE.RESULT_INIT);
    }

    /// <summary>
    /// Ignored unless the screen is in RESULT_INIT.
    /// </summary>
    private void Lvup()
    {
        if (m_state != STATE.RESULT_INIT)
        {
            return;
        }

        ChangeState(STATE.RESULT_START);
    }

    /// <summary>
    /// Stops any running tween on the bonus text, then scales it to 1.3 over 0.2 seconds and back
    /// to 1 after a 0.2 second delay.
    /// </summary>
    private void BoundBonusText()
    {
        iTween tweenComponent = m_uiBonusText.GetComponent<iTween>();
        if (tweenComponent != null)
        {
            iTween.Stop(m_uiBonusText.gameObject);
        }

        iTween.ScaleTo(m_uiBonusText.gameObject, iTween.Hash(
            "scale", new Vector3(1.3f, 1.3f, 1.0f),
            "time", 0.2f));
        iTween.ScaleTo(m_uiBonusText.gameObject, iTween.Hash(
            "scale", Vector3.one,
            "time", 0.2f,
            "delay", 0.2f));
    }

    /// <summary>
    /// Tween update callback for the fan count-up. The shown count is clamped to MAX_FAN_NUM, and
    /// the gauge is the value's share of the current entry's span. With m_startFan 1000, m_nextFan
    /// 2000, value 1750 and a 300 wide gauge, the width is 225 and the next text reads "250".
    /// </summary>
    private void OnUpdateFanText(int value)
    {
        m_uiFanText.Text = string.Format("{0:#,0}", Mathf.Min(value, MAX_FAN_NUM));
        if (m_nextFan < 0)
        {
            m_uiNextFanText.Text = TEXT_MAX_NEXT_FAN;
            m_uiFanGauge.width = m_maxGaugeWidth;
        }
        else
        {
            m_uiNextFanText.Text = string.Format("{0:#,0}", m_nextFan - value);
            m_uiFanGauge.width = m_maxGaugeWidth * ((float)(value - m_startFan) / (float)(m_nextFan - m_startFan));
        }
    }

    /// <summary>
    /// Factory passed to each idol cell; it returns null when the fan asset was not downloaded.
    /// </summary>
    private GameObject CreateFanUpEffect()
    {
        return SafeCreateAsset(m_data.GetFanAssetPath());
    }

    private void OnClickSkipCollision(EX2D_Button sender)
    {   
        // Skips the animation of whatever state is current when the collider is tapped.
        SkipAnimationState(m_state);
    }

    // Idolを詳細表示中は止める
    private void StopAllIdolAnimation()
    {
        // Stops every idol's flow animation, both when the detail panel opens and when RESULT_INIT
        // begins.
        for (int i = 0; i < m_idolList.Count; i++)
        {
            var c = m_idolList[i];
            c.StopFlowAnimation();
        }
    }

    private void StartAllIdolFlowAnimation()
    {
        // Restarts every idol's flow animation; InitState calls it on each entry into STAY.
        for (int i = 0; i < m_idolList.Count; i++)
        {
            var c = m_idolList[i];
            c.StartFlowAnimation();
        }
    }
}
