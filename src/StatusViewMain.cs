/*
 * Drives a full-screen card status view in Unity: Setup stores a SetupInfo and builds the name and
 * skill text, HP/ATK/level parameter widgets, status UI and buttons, and Start later runs init,
 * optionally after downloading an extension effect and card voices. init builds cameras,
 * backgrounds and a 3D card whose prefab and behaviour depend on rarity, with separate branches
 * for rarity 11, rarity 9–10 and the rest. Tapping the card toggles between card view and full
 * character view through chained iTween animations whose oncomplete method names
 * (CardDestroySetChara, CharaInitEnd, CardInit, MahoujinClose) advance the shared flags IsCardOn,
 * IsCharaInit and IsMahoujin. A rarity 11 card can also switch into an advanced mode that hides
 * scene UI found by name, and a zoom mode block at the end lends the GUI camera and input to
 * CardZoomMode helpers. CloseAction restores hidden scene objects, plays close animations and
 * destroys the GameObject; Setup must run before Start because Start reads m_Info.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Several private methods are reached only through string names passed to iTween ("MahoujinClose",
/// "CardDestroy", "CardDestroySetChara", "CharaInitEnd", "CardInit", "CloseAction_handler",
/// "OnUpdateMahoujinCameraViewport", "OnUpdateVoice", "OnCompletedVoice") or to StartCoroutine
/// ("_SpawnCard"), so renaming one of them silently breaks the matching animation chain.
/// </summary>
public class cardStatusView : MonoBehaviour
{
    /// <summary>
    /// The result passed back is 0 from a plain CloseAction, DialogManager.RESULT_YES when the
    /// confirmation dialog in OnButtonDecide is accepted, and 1 from OnButtonSelect.
    /// </summary>
    public delegate void OnCloseCompleteDelegate(int result);
    public delegate void OnOpenAwakeInfoDialogDelegate();
    public delegate void OnCloseAwakeInfoDialogDelegate();
    public delegate void OnOpenExAwakeInfoDialogDelegate();
    public delegate void OnCloseExAwakeInfoDialogDelegate();

    /// <summary>
    /// The type decides which buttons the button managers show, whether the bottom close button is
    /// centred, whether the favourite button is checked, and how far the awake dialogs are pushed
    /// in z; the card hit area is switched on for every type except TUTORIAL.
    /// </summary>
    public enum TYPE : int
    {
        NORMAL = 0,
        TUTORIAL = 1,
        PICTBOOK = 2,
        GACHA_RESULT = 3,
        HELPER_SELECT = 4,
        GACHA_PREVIEW = 5,
        FOLLOWER_DETAIL = 6,
        EVENTREWARD = 7,
    }

    private const float BGM_FADE_TIME = 0.5f;
    /// <summary>
    /// The three voice delays are chosen by rarity in OnButtonFullView before the zoom voice plays.
    /// VOICE_DELAY_TIME_NORMAL (0.1) is also reused as the shrink factor for the spawning card and
    /// magic circle, as the end value of the voice gauge and as extra wait in zoom mode, so
    /// changing it changes all of those.
    /// </summary>
    const float VOICE_DELAY_TIME_NORMAL = 0.1f;
    const float VOICE_DELAY_TIME_SS = 0.4f;
    const float VOICE_DELAY_TIME_LEGEND = 1.2f;

    /// <summary>
    /// Passed to Initalize of both awake dialogs; OnButtonAwake and OnButtonExAwake then subtract
    /// further z offsets for some view types and scenes.
    /// </summary>
    private static readonly Vector3 DEFAULT_POSITION_DETAIL_DIALOG = new Vector3(0.0f, 0.0f, -450.0f);

    private static readonly string PREFAB_UI_BASIC_PARAM = "Prefabs/Card/CardStatusViewPrefabs/BasicParameterUI";
    private static readonly string PREFAB_UI_LEVEL_FIELD = "Prefabs/Card/CardStatusViewPrefabs/LevelFieldUI";

    /// <summary>
    /// Starts with an empty handler so the event can be raised in OnSwitchSSExplanation and
    /// ResetActive without a null check; subscribers receive true on entering the advanced mode and
    /// false on reset.
    /// </summary>
    public event System.Action<bool> OnLegendActive = (a) => { };

    [SerializeField]
    private EX2D_Button m_ButtonAnswerSkill;

    [SerializeField]
    private EX2D_Button m_ButtonSpecialSkill;

    [SerializeField]
    private GameObject m_AdvAnswerSkillIcon;

    [SerializeField]
    private GameObject m_AdvSpSkillIcon;

    [SerializeField]
    private UnityEngine.Camera charaCamera;
    /// <summary>
    /// Background sprite name and root offset are picked together in CardInit: rarity 11 uses the
    /// LEGEND pair, 9 and 10 the SS pair, every other rarity the NORMAL pair.
    /// </summary>
    private const string NORMAL_BG_SPRITE_NAME = "card_detail_BG_Normal";
    private const string SS_BG_SPRITE_NAME = "card_detail_BG_SS";
    private const string LEGEND_BG_SPRITE_NAME = "card_detail_BG_Legend";
    private readonly Vector3 NORMAL_BG_POS = new Vector3(0f, -117f, 0f);
    private readonly Vector3 SS_BG_POS = new Vector3(0f, -124.5f, 0f);
    private readonly Vector3 LEGEND_BG_POS = new Vector3(0f , -124.5f, 0f);
    private readonly Vector3 STATUS_UI_POSITION = new Vector3(0f, -9f, 0f);
    /// <summary>
    /// GenerateStatusUI picks BREED_EXAWAKE for race 4 and BREED_AWAKE_EXAWAKE for every other
    /// race.
    /// </summary>
    private const string STATUS_UI_PATH_BREED_AWAKE_EVOL = "Prefabs/Card/CardStatusUI/BreedEvolAwakeUI";
    private const string STATUS_UI_PATH_BREED_EXAWAKE = "Prefabs/Card/CardStatusUI/BreedExAwakeUI";
    private const string STATUS_UI_PATH_BREED_AWAKE_EXAWAKE = "Prefabs/Card/CardStatusUI/BreedAwakeExAwakeUI";
    /// <summary>
    /// CardInit loads DEFAULT_PATH when info.isExtra is false; otherwise EXTRA_LEGEND for rarity
    /// 11, EXTRA_SS for 9–10 and EXTRA_NORMAL for the rest.
    /// </summary>
    private const string CARD_3D_DEFAULT_PATH = "Prefabs/Card/_Hoshi/3Dcard";
    private const string CARD_3D_EXTRA_NORMAL = "Prefabs/Card/_Hoshi/3DcardSS";
    private const string CARD_3D_EXTRA_SS = "Prefabs/Card/_Hoshi/3D_cardSS_new";
    private const string CARD_3D_EXTRA_LEGEND = "Prefabs/Card/_Hoshi/3D_cardLegend";
    
    //-----------------
    // プロパティ
    //-----------------
    public void SetDaizaPriority(float priority)
    {
        // init overwrites DefaultDaizaPosition with the DaizaSet position, so a priority set
        // before init is lost; set after init, the z value becomes the target depth for the
        // DaizaSet moves in CharaInit and CharaCloseToInit.
        DefaultDaizaPosition.z = priority;
    }

    protected StatusNewUI StatusUI
    {
        get
        {
            return m_statusUI;
        }
    }

    /// <summary>
    /// Works only while an ex-awake dialog object is still referenced. Its close callback both
    /// notifies the listener and runs CloseAction, so closing a reopened dialog closes the whole
    /// status view, unlike the first open from OnButtonExAwake, which only re-enables the card hit
    /// button.
    /// </summary>
    public void ReOpenExAwakeInfoDialog(SetupInfo info)
    {
        if (m_exAwakeInfoDialog == null)
        {
            return;
        }

        // Old items are cleared before Open refills the list from the new info, and the card hit
        // button is disabled so the card cannot be tapped behind the dialog.
        m_exAwakeInfoDialog.ClearExAwakeItemList();        
        m_viewCardHit.GetComponent<EX2D_Button>().ButtonEnable = false;

        m_exAwakeInfoDialog.Open(info, () =>
        {
            if(m_onCloseExAwakeDialog != null) m_onCloseExAwakeDialog();
            CloseAction();
            m_exAwakeInfoDialog = null;
            m_openExAwakeInfoDialog = false;
        });

    }
    //----------------------------
    // public メンバ変数
    //----------------------------
    public GameObject CardChara = null;
    public SysFontText text_Name = null;
    public SysFontText text_Skill_1 = null;
    public SysFontText text_Skill_1_detail = null;
    public SysFontText text_Skill_2 = null;
    public SysFontText text_Skill_2_detail = null;
	public GameObject DaizaSet = null;

    protected SetupInfo GetSetupInfo
    {
        get
        {
            return m_Info;
        }
    }

    /// <summary>
    /// Two parallel sets of voice objects exist; the high-quality-texture flag picks which one is
    /// used. The IsActive setters always switch the other set off, so at most the set matching the
    /// current flag is visible, and the getters read whichever set the flag points at now.
    /// </summary>
    private GameObject PlayVoiceButton
    {
        get
        {
            if (EL_Singleton<PlayersStatus>.I.IsEnabledHighQualityTexture)
            {
                return m_playVoiceButton;
            }
            else
            {
                return m_oldPlayVoiceButton;
            }
        }
    }
    /// <summary>
    /// Reading this after the high-quality flag changes reports the state of the other object, not
    /// the one that was switched on.
    /// </summary>
    private bool IsActivePlayVoiceButton
    {
        get
        {
            return PlayVoiceButton.activeSelf;
        }
        set
        {
            if (EL_Singleton<PlayersStatus>.I.IsEnabledHighQualityTexture)
            {
                m_playVoiceButton.SetActive(value);
                m_oldPlayVoiceButton.SetActive(false);
            }
            else
            {
                m_playVoiceButton.SetActive(false);
                m_oldPlayVoiceButton.SetActive(value);
            }
        }
    }

    private GameObject VoiceScroll
    {
        get
        {
            if (EL_Singleton<PlayersStatus>.I.IsEnabledHighQualityTexture)
            {
                return m_voiceScroll;
            }
            else
            {
                return m_oldVoiceScroll;
            }
        }
    }

    private bool IsActiveVoiceScroll
    {
        get
        {
            return VoiceScroll.activeSelf;
        }
        set
        {
            if (EL_Singleton<PlayersStatus>.I.IsEnabledHighQualityTexture)
            {
                m_voiceScroll.SetActive(value);
                m_oldVoiceScroll.SetActive(false);
            }
            else
            {
                m_voiceScroll.SetActive(false);
                m_oldVoiceScroll.SetActive(value);
            }
        }
    }

    /// <summary>
    /// The mask variants follow the same pair rule and are used while the mask layer of rarity 11
    /// cards is shown; OnUpdateVoice writes to the mask scroll whenever the main play button is
    /// inactive.
    /// </summary>
    private GameObject MaskPlayVoiceButton
    {
        get
        {
            if (EL_Singleton<PlayersStatus>.I.IsEnabledHighQualityTexture)
            {
                return m_maskPlayVoiceButton;
            }
            else
            {
                return m_oldMaskPlayVoiceButton;
            }
        }
    }

    private bool IsActiveMaskPlayVoiceButton
    {
        get
        {
            return MaskPlayVoiceButton.activeSelf;
        }
        set
        {
            if (EL_Singleton<PlayersStatus>.I.IsEnabledHighQualityTexture)
            {
                m_maskPlayVoiceButton.SetActive(value);
                m_oldMaskPlayVoiceButton.SetActive(false);
            }
            else
            {
                m_maskPlayVoiceButton.SetActive(false);
                m_oldMaskPlayVoiceButton.SetActive(value);
            }
        }
    }

    private GameObject MaskVoiceScroll
    {
        get
        {
            if (EL_Singleton<PlayersStatus>.I.IsEnabledHighQualityTexture)
            {
                return m_maskVoiceScroll;
            }
            else
            {
                return m_oldMaskVoiceScroll;
            }
        }
    }
    
    private bool IsActiveMaskVoiceScroll
    {
        get
        {
            return MaskVoiceScroll.activeSelf;
        }
        set
        {
            if (EL_Singleton<PlayersStatus>.I.IsEnabledHighQualityTexture)
            {
                m_maskVoiceScroll.SetActive(value);
                m_oldMaskVoiceScroll.SetActive(false);
            }
            else
            {
                m_maskVoiceScroll.SetActive(false);
                m_oldMaskVoiceScroll.SetActive(value);
            }
        }
    }

    /// <summary>
    /// Only the z component of the detail view's local position changes, which sets its draw order
    /// without moving it on screen.
    /// </summary>
    public void SetCardDetailPriority(float z)
    {
        Vector3 pos = m_cardStatusViewDetail.transform.localPosition;
        pos.z = z;
        m_cardStatusViewDetail.transform.localPosition = pos;
    }

	/// <summary>
	/// Stored by Setup and invoked by CloseAction before the close animations start, so the caller
	/// hears about the close while the view still exists.
	/// </summary>
	private OnCloseCompleteDelegate onCloseCompleteDelegate = null;
	private string close_conf_text = null;
    private GameObject fullview = null;
    /// <summary>
    /// Holds the card component for rarity 9–10, or a cardStatusView_Card_Legend for rarity 11, in
    /// which case every use casts it back; it stays null for other rarities and is created once,
    /// then reused when CardInit runs again.
    /// </summary>
    private cardStatusView_CardNewSS newSS = null;
    /// <summary>
    /// For rarity below 9 a fresh object is instantiated on each CardInit and destroyed by
    /// CardDestroy; for rarity 9 and above the first object is kept.
    /// </summary>
    private GameObject card_3d_obj = null;
    private GameObject MahoujinObj = null;
    private Vector3 DefaultMahoujinScale;
    private Vector3 DefaultMahoujinPosition;
    private GameObject MahoujinCam = null;
    private Camera ssCamera = null;
    private GameObject newSSEffect = null;
    /// <summary>
    /// Name of the flash object hidden when the card closes; CardClose and CardCloseSetCard look it
    /// up first as a direct child, then under "Root/". After an effect prefab is instantiated it
    /// holds that instance's name.
    /// </summary>
    private string card3dName = "3DCardFlash";
    private Vector3 DefaultCardScale;
    private Vector3 DefaultCardPosition;
    private Vector3 DefaultDaizaPosition;
    private Vector3 defaultNameLocalPosition;
    private Vector3 m_defaultViewHitPos;
    /// <summary>
    /// Set only by HidePlusInfo; SetupManaPlus reads it each time it runs.
    /// </summary>
    private bool forceHidePlusInfo = false;
    private int m_cardNo;
    private TYPE m_type;
    /// <summary>
    /// Holds the absolute press position after OnPressed, then the release-minus-press delta after
    /// OnReleased, which OnSwipe reads.
    /// </summary>
    private Vector3 m_movePos = Vector3.zero;
    [SerializeField]
    private ButtonUIManager m_DefaultButtonUIMan;
    [SerializeField]
    private ButtonUIManager m_AdvancedSpSkillButtonUIMan;
    /// <summary>
    /// Points at either the default or the advanced skill button manager depending on rarity and
    /// the legend-button flag, as chosen in Setup; all later button calls go through it.
    /// </summary>
    private ButtonUIManager m_SelectedButtonUIMan;
    [SerializeField]
    private GameObject m_viewCardHit;
    private bool IsCardManagerMode = false;
    private StatusNewUI m_statusUI;

    [SerializeField]
    private MaskObject m_Mask = null;
    [SerializeField]
    private SysFontText m_Mask_Name = null;
    [SerializeField]
    private MaskButtonUIManager m_Mask_ButtonUIMan = null;
    [SerializeField]
    private Transform m_maskLegendBG;
    [SerializeField]
    private GameObject m_swipeCollider;
    [SerializeField]
    private GameObject m_BgImageRoot;
    [SerializeField]
    private exSprite m_BgImageLeft;
    [SerializeField]
    private exSprite m_BgImageRight;
    [SerializeField]
    private GameObject m_Shadow;

	[SerializeField]
	private GameObject ssFireEffectPrefab;
	[SerializeField]
	private GameObject ssWaterEffectPrefab;
	[SerializeField]
	private GameObject ssThunderEffectPrefab;

    //-----------------
    // マナリセット時プラス表記
    //-----------------
    [SerializeField]
    private GameObject m_plusStatus;
    [SerializeField]
    private exSprite m_plusStatusBGAnimation;
    [SerializeField]
    private exSpriteFont m_plusStatusLabel;
    [SerializeField]
    private exSpriteFont m_plusLimitLabel;
    [SerializeField]
    private ParticleSystem m_plusStatusParticle;
    [SerializeField]
    private GameObject m_PlusStatusLightning = null;

    // 左右ナビボタン
    [SerializeField]
    private GameObject m_arrowRight;
    [SerializeField]
    private GameObject m_arrowLeft;

    // ドラッグ処理用
    private bool m_isPressed;
    private bool m_isTouched;
    /// <summary>
    /// Texture taken from info.card in Setup and applied to the 3D card in CardInit; it keeps its
    /// previous value when info.card is null.
    /// </summary>
    private Texture2D StatusViewMiddleTex = null;
    private CardAwakeDialog awakeDialog = null;
    private OnOpenAwakeInfoDialogDelegate onOpenAwakeDelegate;
    private OnCloseAwakeInfoDialogDelegate onCloseAwakeDelegate;
    private CardExAwakeInfoDialog m_exAwakeInfoDialog = null;
    private OnOpenExAwakeInfoDialogDelegate m_onOpenExAwakeDelegate;
    private OnCloseExAwakeInfoDialogDelegate m_onCloseExAwakeDialog;

    /// <summary>
    /// Per-skill version flags copied from SetupInfo. When a flag is false the skill button stays
    /// enabled even with empty detail, and tapping it opens the update dialog instead of the skill
    /// text.
    /// </summary>
    private bool m_isEnableVersionAS = true;
    private bool m_isEnableVersionSS = true;
    private bool m_isEnableVersionAdvAS = true;
    private bool m_isEnableVersionAdvSS = true;

    /// <summary>
    /// Set by Setup; Start, init and almost every handler read it, so the component must not start
    /// before Setup has run.
    /// </summary>
    private SetupInfo m_Info;
    /// <summary>
    /// When true, OnDestroy asks m_Info to destroy its images.
    /// </summary>
    private bool m_isTextureDestroy = false;
    private bool m_isForceDetailActive;

    /// <summary>
    /// Flipped by OnSwitchSSExplanation; decides which skill texts, parameters and awake skills the
    /// view shows and whether the scene UI is hidden.
    /// </summary>
    private bool isLegendViewMode = false;
    private GalacticBackGround m_LegendGalacticBG;

    // 伝説モードで周囲を暗い背景にした時にいじるUI達
    private bool isFirstAccess          = true;
    /// <summary>
    /// Scene objects below are looked up by GameObject.Find on the first EnableGalatcticBG call and
    /// toggled so the advanced-mode background can cover the screen; any that were not found stay
    /// null and are skipped.
    /// </summary>
    private GameObject m_BottomUI       = null;
    private GameObject m_TopUI          = null;
    private GameObject m_CardDeck       = null;
    private GameObject m_HelperList     = null;
    private GameObject m_HelperListKnob = null;
    private GameObject m_FadeUI         = null;
    private GameObject m_FriendMain     = null;
    private GameObject m_Profile_Object = null;
    private GameObject m_MixCardWindow  = null;
    private GameObject m_SellCardWindow = null;
    private GameObject m_EvolCardWindow = null;
    private GameObject m_WarehouseWindow = null;
    private GameObject m_GachaObject    = null;
    private GameObject m_DecompoCardWindow = null;
    private GameObject m_MaterialBoxWindow = null;
	private GameObject m_GachaMenuNew	= null;
    // ガチャ、福引の結果表示画面は別のタイミングで生成されないと
    // findで見つからないのでリストで管理する。
    private List<GameObject> m_PrizeBoxResult = null;
    /// <summary>
    /// These lists are filled on the first EnableGalatcticBG call and cleared by ResetActive after
    /// their members are reactivated.
    /// </summary>
    private List<GameObject> m_PictBookBgObject = null;
    private List<GameObject> m_RaidRoomObject = null;
    private List<GameObject> m_GachaResult = null;
    private List<GameObject> m_RaidAreaObject = null;
    private List<GameObject> m_commonActivateTargets = null;
    private GameObject m_EventItemShop = null;
    private GameObject m_GoldDungeonMap = null;
    private GameObject m_CardExchangeWindow = null;

    private GameObject m_PvnBG = null;
    /// <summary>
    /// Renderer state of the guild background captured at lookup so ResetActive can put it back
    /// exactly.
    /// </summary>
    private bool m_PvnBG_MeshRendererEnabled;

    private DeckSelector m_DeckSelector = null;

    private GameObject m_RaidResult = null;

    private GameObject m_Coop2PResult = null;

    // ボイス再生関連
    [SerializeField]
    private GameObject m_playVoiceButton;
    [SerializeField]
    private GameObject m_maskPlayVoiceButton;
    [SerializeField]
    private GameObject m_voiceScroll;
    [SerializeField]
    private GameObject m_maskVoiceScroll;
    /// <summary>
    /// Delayed zoom-voice coroutine started in OnButtonFullView; kept so a close or a return to
    /// card view can stop it before it speaks.
    /// </summary>
    private IEnumerator m_playVoiceCoroutine;
    private CardVoiceController m_voiceCtrl;

    [SerializeField]
    private GameObject m_oldPlayVoiceButton;
    [SerializeField]
    private GameObject m_oldVoiceScroll;
    [SerializeField]
    private GameObject m_oldMaskPlayVoiceButton;
    [SerializeField]
    private GameObject m_oldMaskVoiceScroll;

    // 詳細ボタン関連
    [SerializeField]
    GameObject m_cardDetailButton;
    [SerializeField]
    GameObject m_cardDetailDialog;
    [SerializeField]
    GameObject m_cardDetailCloseButton;
    [SerializeField]
    cardStatusView_Detail m_cardStatusViewDetail;

    [SerializeField]
    private GameObject m_Root;

    /// <summary>
    /// Extension effect resource loaded in DownloadExtensionEffect; its Resource is handed to the
    /// card setup, and OnDestroy disposes it.
    /// </summary>
    ResourceHolder m_ExtensionEffect = null;
    Object m_ExtensionEffectObj = null;
    /// <summary>
    /// The three dialog flags block opening one dialog while another is open; each is cleared by
    /// its dialog's close callback.
    /// </summary>
    private bool m_openAwakeInfoDialog = false;
    private bool m_openExAwakeInfoDialog = false;
    private bool m_openManaRestDialog = false;

    /// <summary>
    /// Set at the end of CloseAction; CloseAction, CloseAnimation, OnButtonExAwake and
    /// ChangePlusView all return early once it is true.
    /// </summary>
    private bool m_isClose = false;

    /// <summary>
    /// Setup appends the parameter controllers to this list, so SwitchCollider toggles touch on
    /// them together with every other entry.
    /// </summary>
    private List<CardStatusViewUIContollerBase> m_allUIControllerList =
        new List<CardStatusViewUIContollerBase>();

    private List<CardStatusViewUIContollerBase> m_allUIParamControllerList =
    new List<CardStatusViewUIContollerBase>();

    [SerializeField]
    private GameObject m_anchor_LevelField;
    private LevelFieldUIController m_lfUICtrl;

    [SerializeField]
    private GameObject m_anchor_BasicParam_ATK;
    private BasicParameterUIController m_atkUICtrl;

    [SerializeField]
    private GameObject m_anchor_BasicParam_HP;
    private BasicParameterUIController m_hpUICtrl;

    /// <summary>
    /// Added to the card's z distance from the magic-circle camera in CardInit; at 0 the card sits
    /// 6 units in front of it.
    /// </summary>
    private float m_adjustDistanceCameraToCard = 0.0f;
    private float m_adjustDistanceRatioMahoujin = 1.0f;
    /// <summary>
    /// True once CardInit finishes building the card; CardClose and CardCloseSetCard act only while
    /// it is true, and CardDestroy or CharaCloseToInit clear it.
    /// </summary>
    private bool IsCardOn = false;
    /// <summary>
    /// Passed to the 3D card as its evolution mark value: 0 in the tutorial, otherwise the card's
    /// race.
    /// </summary>
    private int evolIconParam;
    private Vector3 DefaultCharaPosition;
    private Vector3 DefaultCharaScale;

    private bool IsOpeningAwakeInfoDialog
    {
        get
        {
            return m_openAwakeInfoDialog;
        }
    }

    private bool IsOpeningExAwakeInfoDialog
    {
        get
        {
            return m_openExAwakeInfoDialog;
        }
    }

    private bool IsOpeningManaRestDialog
    {
        get
        {
            return m_openManaRestDialog;
        }
    }

    private LevelFieldUIController LevelFieldUICtrl
    {
        get
        {
            return m_lfUICtrl;
        }
    }

    private BasicParameterUIController AtkUICtrl
    {
        get
        {
            return m_atkUICtrl;
        }
    }

    private BasicParameterUIController HpUICtrl
    {
        get
        {
            return m_hpUICtrl;
        }
    }

    /// <summary>
    /// Requires Setup to have stored m_Info. With an extension effect name and a positive version,
    /// the root is hidden until the download and voice fetch finish; otherwise init runs at once.
    /// </summary>
    void Start()
    {
        // Setup skips the quest voice download in exactly this case, leaving it to initAndActive
        // after the effect has loaded.
        if (!string.IsNullOrEmpty(m_Info.extensionEffectName) && m_Info.extensionEffectVersion > 0)
        {
            if (m_Root != null)
            {
                m_Root.SetActive(false);
            }
            DownloadExtensionEffect();
        }
        else
        {
            init();
        }
    }

    /// <summary>
    /// Waits for the quest voice download, then shows the root again and runs init, so the view is
    /// never shown half built.
    /// </summary>
    private void initAndActive()
    {
        EL_Singleton<CardVoiceManager>.GetInstance().DownloadCardVoiceForQuest(() =>
        {
            if (m_Root != null)
            {
                m_Root.SetActive(true);
            }
            init();
        });
    }

    /// <summary>
    /// Loads one resource under the key "eact_" plus the effect name; a name "Fire" with version 3
    /// asks for "eact_Fire" at version 3. Every outcome ends in initAndActive, so the view
    /// initialises even when loading fails, with m_ExtensionEffectObj left null.
    /// </summary>
    private void DownloadExtensionEffect()
    {
        List<LoadCommand> loadCommand = new List<LoadCommand>();
        string path = "eact_" + m_Info.extensionEffectName;
        loadCommand.Add(new LoadCommand(path, m_Info.extensionEffectVersion, string.Empty));
        EL_Singleton<ResourceManager>.GetInstance().Load(loadCommand, delegate(Dictionary<string, ResourceHolder> loadedResourceList)
        {
            // An empty or null result, a missing key or a null holder all fall through to
            // initialising without the effect.
            if (loadedResourceList == null || loadedResourceList.Count <= 0)
            {
                initAndActive();
                return;
            }
            if (!loadedResourceList.ContainsKey(path))
            {
                initAndActive();
                return;
            }
            loadedResourceList.TryGetValue(path, out m_ExtensionEffect);
            if (m_ExtensionEffect == null)
            {
                initAndActive();
            }
            else
            {
                m_ExtensionEffectObj = m_ExtensionEffect.Resource;
                initAndActive();
            }
        }, null, null);
    }

    /// <summary>
    /// Captures the default positions and scales of the character, DaizaSet, name and hit area
    /// before any tween moves them; CharaInit and CharaCloseToInit animate relative to these saved
    /// values, so they must be read first.
    /// </summary>
    private void init()
    {
        EL_Singleton<EX2D_GUIController>.I.DisableSoftwareReset();

        // Software reset stays disabled while the view is open; CloseAction turns it back on.
        DefaultCharaPosition = CardChara.transform.position;
        DefaultCharaScale = CardChara.transform.localScale;
        CardChara.renderer.enabled = false;
        DefaultDaizaPosition = DaizaSet.transform.position;
        defaultNameLocalPosition = text_Name.transform.localPosition;
        m_defaultViewHitPos = m_viewCardHit.transform.localPosition;
        m_Mask.gameObject.SetActive(false);
        SetCamera_Z_Index();
        // Input stays off until _SpawnCard starts the card's entry animation.
        SwitchCollider(false);



        // Only rarity 11 creates the galactic background; EnableGalatcticBG does nothing while it
        // is null.
        if (m_Info.rarity == 11)
        {
            GameObject g = GameObject.Instantiate(Resources.Load("Prefabs/Card/LGND_BG")) as GameObject;
            m_LegendGalacticBG = g.GetComponent<GalacticBackGround>();
            m_LegendGalacticBG.transform.parent = this.gameObject.transform;
        }
        if (null != AtkUICtrl)
        {
            AtkUICtrl.StartParamTextToggle();
        }
        if(null != HpUICtrl)
        {
            HpUICtrl.StartParamTextToggle();
        }
        if (null != LevelFieldUICtrl)
        {
            LevelFieldUICtrl.StartParamTextToggle();
        }
        animation_INIT();
        // Keeps the two UI cameras at a fixed size ratio: a voice button camera size of 5 gives
        // 5.55 here.
        m_preUiCamera.orthographicSize = m_voiceButtonUiCamera.orthographicSize * 1.11f;
    }
    void Update()
    {
        UpdateZoomMode();
    }
    /// <summary>
    /// Rarity 9, 10 and 11 each create the magic-circle camera and an extra card camera; for rarity
    /// 11 that camera starts disabled and is used later by the character-view moves. Other rarities
    /// get only the plain magic-circle camera.
    /// </summary>
    private void animation_INIT()
    {
        if (m_Info.rarity == 11)
        {
            MahoujinCam = GameObject.Instantiate(Resources.Load("Prefabs/Card/_Hoshi/StatusSSMahoujinCam")) as GameObject;
            GameObject cam = GameObject.Instantiate(Resources.Load("Prefabs/Card/_Hoshi/StatusSSCam")) as GameObject;
            cam.transform.parent = this.transform;
            cam.transform.localScale = Vector3.one;
            ssCamera = cam.GetComponentInChildren<Camera>();
            // IsCardOn is cleared before CardInit so the early return there does not skip the
            // first build.
            ssCamera.enabled = false;

        }
        else if (m_Info.rarity == 9 || m_Info.rarity == 10)
        {
            MahoujinCam = GameObject.Instantiate(Resources.Load("Prefabs/Card/_Hoshi/StatusSSMahoujinCam")) as GameObject;
            GameObject cam = GameObject.Instantiate(Resources.Load("Prefabs/Card/_Hoshi/StatusSSCam")) as GameObject;
            cam.transform.parent = this.transform;
            cam.transform.localScale = Vector3.one;
            ssCamera = cam.GetComponentInChildren<Camera>();
        }
        else
        {
            MahoujinCam = GameObject.Instantiate(Resources.Load("Prefabs/Card/_Hoshi/StatusMahoujinCam")) as GameObject;
        }
        

        // The magic-circle camera is parented here and reset to unit scale; CardInit places the
        // card relative to its local position.
        MahoujinCam.transform.parent = this.gameObject.transform;
        MahoujinCam.transform.localScale = Vector3.one;
        IsCardOn = false;
        CardInit();
    }
    private bool IsCharaInit = false;
    /// <summary>
    /// Builds or rebuilds the card view. It runs from animation_INIT and again as the completion of
    /// the return animation from character view, via iTween for rarity below 9 and via the card's
    /// CardToClose callback for 9–10; IsCharaInit is cleared so full-view taps treat the view as
    /// card view again.
    /// </summary>
    private void CardInit()
    {
        IsCharaInit = false;
        // A second call while the card is already built does nothing, so IsCardOn must be cleared
        // before a rebuild.
        if (IsCardOn == true)
        {
            return;
        }

        // 背景を変更
        switch (m_Info.rarity)
        {
            // Each branch also hides the galactic background, which only OnSwitchSSExplanation
            // shows again.
            case 11:
                m_BgImageRoot.transform.localPosition = LEGEND_BG_POS;
                Utils.ReplaceSpriteByName(m_BgImageLeft, LEGEND_BG_SPRITE_NAME);
                Utils.ReplaceSpriteByName(m_BgImageRight, LEGEND_BG_SPRITE_NAME);
                if (null != m_LegendGalacticBG)
                {
                    m_LegendGalacticBG.gameObject.SetActive(false);
                }
                break;
            case 9:
            case 10:
                m_BgImageRoot.transform.localPosition = SS_BG_POS;
                Utils.ReplaceSpriteByName(m_BgImageLeft, SS_BG_SPRITE_NAME);
                Utils.ReplaceSpriteByName(m_BgImageRight, SS_BG_SPRITE_NAME);
                if (null != m_LegendGalacticBG)
                {
                    m_LegendGalacticBG.gameObject.SetActive(false);
                }
                break;
            default:
                m_BgImageRoot.transform.localPosition = NORMAL_BG_POS;
                Utils.ReplaceSpriteByName(m_BgImageLeft, NORMAL_BG_SPRITE_NAME);
                Utils.ReplaceSpriteByName(m_BgImageRight, NORMAL_BG_SPRITE_NAME);
                if (null != m_LegendGalacticBG)
                {
                    m_LegendGalacticBG.gameObject.SetActive(false);
                }
                break;
        }


        // カードを新規作成する
        if (m_Info.isExtra)
        {
            // The newSS checks mean the rarity 9–11 card object is instantiated once and reused on
            // later rebuilds.
            if (m_Info.rarity == 11)
            {
                if (newSS == null)
                {
                    card_3d_obj = GameObject.Instantiate(Resources.Load(CARD_3D_EXTRA_LEGEND)) as GameObject;
                    newSS = card_3d_obj.GetComponent<cardStatusView_Card_Legend>();
                }
            }
            else if (m_Info.rarity == 9 || m_Info.rarity == 10)
            {
                if (newSS == null)
                {
                    card_3d_obj = GameObject.Instantiate(Resources.Load(CARD_3D_EXTRA_SS)) as GameObject;
                    newSS = card_3d_obj.GetComponent<cardStatusView_CardNewSS>();
                }
            }
            else
            {
                // For extra cards below rarity 9 a new object is created each time, replacing the
                // one CardDestroy removed.
                card_3d_obj = GameObject.Instantiate(Resources.Load(CARD_3D_EXTRA_NORMAL)) as GameObject;
            }
        }
        else
        {
            card_3d_obj = GameObject.Instantiate(Resources.Load(CARD_3D_DEFAULT_PATH)) as GameObject;
        }
        // Only the rarity 11 component converts here, so only that path resizes its own card
        // camera.
        cardStatusView_Card_Legend newLegend=null;
        if (newSS != null)
        {
            newLegend = newSS as cardStatusView_Card_Legend;
            if (newLegend != null)
            {
                Camera legendCamera = newLegend.CardCamera;
                // Ties the card camera to the UI camera: a UI size of 5 gives 0.2725.
                legendCamera.orthographicSize = m_voiceButtonUiCamera.orthographicSize * 0.0545f;
            }
        }

        card_3d_obj.transform.parent = this.gameObject.transform;
        // The card is placed 3 units above and 6 units (plus the adjustment) in front of the
        // magic-circle camera's local position.
        card_3d_obj.transform.localPosition = new Vector3(MahoujinCam.transform.localPosition.x, MahoujinCam.transform.localPosition.y + 3.0f, MahoujinCam.transform.localPosition.z + 6.0f + m_adjustDistanceCameraToCard);
        card_3d_obj.transform.localScale = Vector3.one;

        // Card parameters come from SetupInfo; isDis and isExAwakeSupporter are set only when deck
        // data exists, otherwise they keep their defaults.
        cardStatusView_Card.SetupInfoCardParam setupParam = new cardStatusView_Card.SetupInfoCardParam();
        setupParam.EvolMarkParam = this.evolIconParam;
        setupParam.attr = m_Info.elem;
        setupParam.subAttr = m_Info.subElem;
        setupParam.isAwoke = m_Info.IsAwokeChara;
        if (m_Info.m_userDeckData != null)
        {
            setupParam.isDis = (m_Info.m_userDeckData.resetType != 0);
            setupParam.isExAwakeSupporter = m_Info.m_userDeckData.HasExAwakeSupporter();
        }

        // Extra cards get an element-specific background texture loaded by path.
        if (m_Info.isExtra)
        {
            string bgPath = Utils.GetSSCardBackgroundPath(m_Info.elem);
            Texture2D bgTexture = (Texture2D)Resources.Load(bgPath);

            // The rarity 11 card receives both the normal and the high image plus the extension
            // effect; it starts hidden and rotated 180 degrees about y, and the character camera
            // is switched off so only the card camera renders.
            if (m_Info.rarity == 11)
            {
                ((cardStatusView_Card_Legend)newSS).Setup(setupParam, this.StatusViewMiddleTex, bgTexture, m_Info.bigImage, m_Info.bigImageHigh, m_ExtensionEffectObj);
                newSS.transform.localRotation = Quaternion.Euler(0, 180f, 0);
                newSS.gameObject.SetActive(false);
                charaCamera.enabled = false;

            }
            else if (m_Info.rarity == 9 || m_Info.rarity == 10)
            {
                newSS.Setup(setupParam, this.StatusViewMiddleTex, bgTexture, m_Info.bigImage, m_ExtensionEffectObj);
                newSS.transform.localRotation = Quaternion.Euler(0, 180f, 0);
                newSS.gameObject.SetActive(false);
                charaCamera.enabled = false;
            }
            else
            {
                // Other extra cards use the cardStatusView_CardSS component with the middle
                // texture and the background.
                card_3d_obj.GetComponent<cardStatusView_CardSS>().Setup(setupParam, this.StatusViewMiddleTex, bgTexture);
            }
        }
        else
        {
            // Plain cards take the middle texture directly as their material texture and are made
            // visible.
            card_3d_obj.renderer.material.mainTexture = StatusViewMiddleTex;
            card_3d_obj.GetComponent<cardStatusView_Card>().Setup(setupParam);
            card_3d_obj.renderer.enabled = true;
        }

        // Cards below rarity 9 start small and low so _SpawnCard can grow and lift them; higher
        // rarities animate through their own components and never set DefaultCardScale.
        if (m_Info.rarity < 9)
        {
            DefaultCardScale = new Vector3(0.9f, 0.9f, 0.4f);
            // With the default 0.9 the start size is 0.09 on x and y; z stays at 0.4.
            card_3d_obj.transform.localScale = new Vector3(DefaultCardScale.x * VOICE_DELAY_TIME_NORMAL, DefaultCardScale.y * VOICE_DELAY_TIME_NORMAL, DefaultCardScale.z);
            DefaultCardPosition = card_3d_obj.transform.position;
            card_3d_obj.transform.position = new Vector3(DefaultCardPosition.x, DefaultCardPosition.y - 2.2f, DefaultCardPosition.z);
        }
        // SpawnCard runs before the effect setup below, but its coroutine first yields a frame on
        // the first call, so the effect object exists by the time the entry animation needs it.
        SpawnCard();

        // Flash and element effects are set up only for NORMAL, HELPER_SELECT and PICTBOOK views;
        // for other types card3dName keeps its previous value.
        if (m_type == TYPE.NORMAL || m_type == TYPE.HELPER_SELECT)
        {
            // Rarity above 11 swaps the built-in child flash objects rather than creating an
            // effect.
            if (m_Info.rarity > 11)
            {
                transform.FindChild("Root/3DCardFlashSS").gameObject.SetActive(true);
                card3dName = "3DCardFlashSS";
                transform.FindChild("Root/3DCardFlash").gameObject.SetActive(false);
            }
            else if (m_Info.rarity == 11)
            {
                // One effect per view: element 0 picks the fire prefab, 1 water, 2 thunder, and
                // any other element falls back to fire.
                if (newSSEffect == null)
                {
                    switch (m_Info.elem)
                    {
                        case 0:
                            newSSEffect = GameObject.Instantiate(ssFireEffectPrefab) as GameObject;
                            break;
                        case 1:
                            newSSEffect = GameObject.Instantiate(ssWaterEffectPrefab) as GameObject;
                            break;
                        case 2:
                            newSSEffect = GameObject.Instantiate(ssThunderEffectPrefab) as GameObject;
                            break;
                        default:
                            newSSEffect = GameObject.Instantiate(ssFireEffectPrefab) as GameObject;
                            break;
                    }
                    // The effect is parented here, placed one unit behind the card's position in z
                    // and kept inactive until the card's entry animation completes.
                    newSSEffect.transform.parent = this.transform;
                    newSSEffect.transform.position = newSS.GetCardPosition() + new Vector3(0, 0, 1);
                    newSSEffect.SetActive(false);
                }
                // The instance name becomes card3dName, so CardClose finds and hides this effect
                // as a direct child of this transform.
                card3dName = newSSEffect.name;
                transform.FindChild("Root/3DCardFlash").gameObject.SetActive(false);
            }
            else if (m_Info.rarity == 9 || m_Info.rarity == 10)
            {
                if (newSSEffect == null)
                {
                    switch (m_Info.elem)
                    {
                        case 0:
                            newSSEffect = GameObject.Instantiate(ssFireEffectPrefab) as GameObject;
                            break;
                        case 1:
                            newSSEffect = GameObject.Instantiate(ssWaterEffectPrefab) as GameObject;
                            break;
                        case 2:
                            newSSEffect = GameObject.Instantiate(ssThunderEffectPrefab) as GameObject;
                            break;
                        default:
                            newSSEffect = GameObject.Instantiate(ssFireEffectPrefab) as GameObject;
                            break;
                    }
                    newSSEffect.transform.parent = this.transform;
                    newSSEffect.transform.position = newSS.GetCardPosition() + new Vector3(0, 0, 1);
                    newSSEffect.SetActive(false);
                }
                card3dName = newSSEffect.name;
                transform.FindChild("Root/3DCardFlash").gameObject.SetActive(false);
            }
            else if (m_Info.rarity >= 5)
            {
                transform.FindChild("Root/3DCardFlash").gameObject.SetActive(true);
                card3dName = "3DCardFlash";
                transform.FindChild("Root/3DCardFlashSS").gameObject.SetActive(false);
            }
            
        }
        else if (m_type == TYPE.PICTBOOK)
        {
            if (m_Info.rarity == 11)
            {
                if (newSSEffect == null)
                {
                    switch (m_Info.elem)
                    {
                        case 0:
                            newSSEffect = GameObject.Instantiate(ssFireEffectPrefab) as GameObject;
                            break;
                        case 1:
                            newSSEffect = GameObject.Instantiate(ssWaterEffectPrefab) as GameObject;
                            break;
                        case 2:
                            newSSEffect = GameObject.Instantiate(ssThunderEffectPrefab) as GameObject;
                            break;
                        default:
                            newSSEffect = GameObject.Instantiate(ssFireEffectPrefab) as GameObject;
                            break;
                    }
                    newSSEffect.transform.parent = this.transform;
                    newSSEffect.transform.position = newSS.GetCardPosition() + new Vector3(0, 0, 1);
                    newSSEffect.SetActive(false);
                }
            }
            else if (m_Info.rarity == 9 || m_Info.rarity == 10)
            {
                if (newSSEffect == null)
                {
                    switch (m_Info.elem)
                    {
                        case 0:
                            newSSEffect = GameObject.Instantiate(ssFireEffectPrefab) as GameObject;
                            break;
                        case 1:
                            newSSEffect = GameObject.Instantiate(ssWaterEffectPrefab) as GameObject;
                            break;
                        case 2:
                            newSSEffect = GameObject.Instantiate(ssThunderEffectPrefab) as GameObject;
                            break;
                        default:
                            newSSEffect = GameObject.Instantiate(ssFireEffectPrefab) as GameObject;
                            break;
                    }
                    newSSEffect.transform.parent = this.transform;
                    newSSEffect.transform.position = newSS.GetCardPosition() + new Vector3(0, 0, 1);
                    newSSEffect.SetActive(false);
                }
                card3dName = newSSEffect.name;
                transform.FindChild("Root/3DCardFlash").gameObject.SetActive(false);
            }
        }
        // The plus display is evaluated after the card is built; IsCardOn is set last so the card
        // counts as on only once everything above is done.
        SetupManaPlus();
        IsCardOn = true;
    }
    /// <summary>
    /// Shows the mana plus badge when it is not forced hidden and plusStatus plus manaPlusLimit is
    /// positive. Also runs from CharaCloseToInit to restore the badge that CharaInit hid.
    /// </summary>
    private void SetupManaPlus()
    {
        if (!forceHidePlusInfo && (m_Info.plusStatus + m_Info.manaPlusLimit) > 0)
        {
            m_plusStatus.SetActive(true);

            // Current value shown is plusStatus + manaPlusLimit and the cap shown is
            // plusStatusLimit + manaPlusLimit; 30 and 10 with a limit of 100 show 40 against 110.
            int manaPlusNow = m_Info.plusStatus + m_Info.manaPlusLimit;
            m_plusStatusLabel.text = string.Format(GameString.GetString("CARD_PLUS_STATUS"), manaPlusNow);
            m_plusStatusLabel.Commit();

            int manaPlusMax = m_Info.plusStatusLimit + m_Info.manaPlusLimit;
            m_plusLimitLabel.text = manaPlusMax.ToString();
            m_plusLimitLabel.Commit();


            // Particles appear from 100 upward and the lightning object is off in every branch.
            if (manaPlusNow >= 100)
            {
                m_PlusStatusLightning.SetActive(false);
                m_plusStatusParticle.gameObject.SetActive(true);
                // Integer division steps the emission rate: 250 gives (250/100)*2 = 4, and 199
                // gives 2.
                m_plusStatusParticle.emissionRate = (manaPlusNow / 100) * 2;
            }
            else
            {
                m_PlusStatusLightning.SetActive(false);
                m_plusStatusParticle.gameObject.SetActive(false);
            }
            // The cap label is recoloured only when a mana plus limit is present; otherwise both
            // gradient ends are white.
            if (m_Info.manaPlusLimit > 0)
            {
                m_plusLimitLabel.topColor = Card.MANA_PLUS_LIMIT_VALE;
                m_plusLimitLabel.botColor = Card.MANA_PLUS_LIMIT_VALE;
            }
            else
            {
                m_plusLimitLabel.topColor = Color.white;
                m_plusLimitLabel.botColor = Color.white;
            }
        }
        else
        {
            m_plusStatus.SetActive(false);
            m_plusStatusParticle.gameObject.SetActive(false);
            m_PlusStatusLightning.SetActive(false);
        }

    }
    /// <summary>
    /// Stopping by name before starting keeps at most one spawn coroutine running when CardInit is
    /// called again.
    /// </summary>
    private void SpawnCard()
    {
        StopCoroutine("_SpawnCard");
        StartCoroutine("_SpawnCard");
    }
    /// <summary>
    /// Only the first spawn waits, because Setup hid the skill texts and they are revealed between
    /// two frame waits.
    /// </summary>
    private bool waitFirstTime = true;
    /// <summary>
    /// Plays the card entry animation for the current rarity; each branch ends in MahoujinClose,
    /// which at first spawn only adjusts the card since the magic circle does not exist yet.
    /// </summary>
    private IEnumerator _SpawnCard()
    {
        if (waitFirstTime == true)
        {
            yield return null;
            SetVisibleSkillText(true);
            yield return null;
        }
        waitFirstTime = false;

        // Input comes on here; the rarity 11 branch turns it straight back off until its entry
        // animation completes.
        SwitchCollider(true);
        if (m_Info.rarity == 11)
        {
            newSS.gameObject.SetActive(true);
            // Colliders stay off while the "LGND_Open1_anim_copy" clip plays, and the completion
            // callback re-enables them, shows the element effect and runs MahoujinClose.
            SwitchCollider(false);
            ((cardStatusView_Card_Legend)newSS).CardIn(delegate
            {
                SwitchCollider(true);
                if (newSSEffect != null)
                {
                    newSSEffect.SetActive(true);
                }
                MahoujinClose();
            }, "LGND_Open1_anim_copy");
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.CardDetailSSIn);
        }
        else if (m_Info.rarity == 9 || m_Info.rarity == 10)
        {
            // Rarity 9–10 keep input on during their entry; the completion callback shows the
            // effect and runs MahoujinClose.
            newSS.gameObject.SetActive(true);
            newSS.CardIn(delegate
            {
                if (newSSEffect != null)
                {
                    newSSEffect.SetActive(true);
                }
                MahoujinClose();
            });
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.CardDetailSSIn);
        }
        else
        {

            // カード出てくる
            iTween.ScaleTo(card_3d_obj, iTween.Hash("x", DefaultCardScale.x, "y", DefaultCardScale.y, "time", 0.2f, "easeType", iTween.EaseType.easeOutQuad));
            // The card grows back to DefaultCardScale and rises to 0.3 above its saved position
            // over 0.2 s.
            iTween.MoveTo(card_3d_obj, iTween.Hash("y", DefaultCardPosition.y + 0.3f, "time", 0.2f, "easeType", iTween.EaseType.easeOutExpo));
            // The spin to 900 degrees about y is the longest tween at 0.3 s, so MahoujinClose
            // fires after the scale and move have finished.
            iTween.RotateTo(card_3d_obj, iTween.Hash("y", 900, "time", 0.3f, "easeType", iTween.EaseType.easeOutQuad, "oncomplete", "MahoujinClose", "oncompletetarget", gameObject));
        }
    }
    /// <summary>
    /// Only the picture book moves the mask dialog camera, 1 unit further in z; the other listed
    /// cases and any unlisted type leave it as it is.
    /// </summary>
    public void SetCamera_Z_Index()
    {
        Transform mask_Camera = m_Mask.transform.FindChild("Camera_Dialog");
        if (mask_Camera != null)
        {
            Vector3 pos = mask_Camera.localPosition;
            // The camera is looked up by child name and skipped silently when absent.
            switch (m_type)
            {
                case TYPE.PICTBOOK:
                    pos.z += 1f;
                    break;
                case TYPE.NORMAL:
                    break;
                case TYPE.TUTORIAL:
                    break;
            }
            mask_Camera.localPosition = pos;
        }
    }
        
	/// <summary>
	/// Must be called before Start runs. Stores the info and options, prepares voices and the
	/// detail button, builds the status and parameter UIs, picks the button set and fills texts,
	/// textures and navigation arrows; the 3D card itself is built later by init.
	/// </summary>
	public void Setup(SetupInfo info, OnCloseCompleteDelegate handle = null, TYPE _type = TYPE.NORMAL, string _close_conf_text = null, bool isTextureDestroy = false, bool isForceDetailActive = false)
	{
        // m_isTextureDestroy and m_isForceDetailActive are stored first because
        // CheckShowDetailButton and OnDestroy read them.
        m_Info = info;
        m_isTextureDestroy = isTextureDestroy;

        m_isForceDetailActive = isForceDetailActive;

        // Legend時ゼロポイント
        IsActiveZoomModeButtonL = false;
        // SS時ゼロポイント
        IsActiveZoomModeButtonSS = false;
        // Zoom buttons and the zoom root start hidden; CharaInitEnd or OnMaskEnable show the
        // buttons once the character is displayed.
        m_zoomModeRoot.gameObject.SetActive(false);

        CardVoiceManager cvMgr = EL_Singleton<CardVoiceManager>.GetInstance();
        // Voice handling happens only in scenes where CheckShowDetailButton allows it.
        if (cvMgr != null && CheckShowDetailButton())
        {
            // For voiced cards every loaded voice is released first, then the controller for this
            // card is fetched or created on demand.
            if (CardVoiceManager.CanPlayVoiceCard(info.m_userDeckData))
            {
                // ロビーボイスなので開放
                cvMgr.ReleaseCardVoiceAll();

                m_voiceCtrl = cvMgr.GetController(info.m_userDeckData);
                if (m_voiceCtrl == null)
                {
                    // コントローラ作成
                    cvMgr.AddCard(info.m_userDeckData, CardVoiceConsts.Type.UI, false, false);
                    m_voiceCtrl = cvMgr.GetController(info.m_userDeckData);
                }

                // The quest voice download starts here only when no extension effect will be
                // loaded; otherwise initAndActive starts it after the effect arrives.
                if (string.IsNullOrEmpty(m_Info.extensionEffectName) || (m_Info.extensionEffectVersion <= 0))
                {
                    // クエストボイスをDL
                    cvMgr.DownloadCardVoiceForQuest(null);
                }
            }
            else
            {
                // Cards that cannot play voice keep the play button hidden for the whole view.
                IsActivePlayVoiceButton = false;
            }
        }
        // The detail button needs both the info flag and a scene where CheckShowDetailButton is
        // true.
        if ((m_Info.m_isShowDetailButton) && CheckShowDetailButton())
        {
            m_cardDetailButton.SetActive(true);
        }
        else
        {
            m_cardDetailButton.SetActive(false);
        }


        // The close handler, confirmation text, type and card number must be stored before
        // GenerateStatusUI and the button setup read them.
        onCloseCompleteDelegate = handle;
		close_conf_text = _close_conf_text;
		m_type = _type;
		m_cardNo = info.cardNo;
        GenerateStatusUI();

        // Rarity 11 and above with the legend button flag uses the advanced skill button manager;
        // every other card uses the default one, and the unused one is hidden.
        if (m_Info.rarity >= 11 && m_Info.isLegendModeButtonEnabled)
        {
            m_SelectedButtonUIMan = m_AdvancedSpSkillButtonUIMan;
            m_DefaultButtonUIMan.gameObject.SetActive(false);
            m_SelectedButtonUIMan.gameObject.SetActive(true);
        }
        else
        {
            m_SelectedButtonUIMan = m_DefaultButtonUIMan;
            m_SelectedButtonUIMan.gameObject.SetActive(true);
            m_AdvancedSpSkillButtonUIMan.gameObject.SetActive(false);
        }

        // Both the selected manager and the mask manager are set up for the same type so their
        // buttons stay in step.
        m_SelectedButtonUIMan.SetUp(m_type);
        m_Mask_ButtonUIMan.SetUp(m_type);

        // The tutorial turns off card-manager mode and uses 0 as the evolution mark; other types
        // use the race.
        if (TYPE.TUTORIAL == m_type)
        {
            IsCardManagerMode = false;
            this.evolIconParam = 0;
        }
        else
        {
            IsCardManagerMode = true;
            this.evolIconParam = info.race;
        }

		//ステータス
		//取得
		text_Name.Text				= info.name;
		text_Skill_1.Text			= info.skill_1;
		text_Skill_2.Text			= info.skill_2;
		// Null and empty details both become string.Empty before measuring.
		string detail_1 = (info.skill_1_detail == null || info.skill_1_detail.Length == 0) ? string.Empty : info.skill_1_detail;
		string detail_2 = (info.skill_2_detail == null || info.skill_2_detail.Length == 0) ? string.Empty : info.skill_2_detail;
		SetSkillDetailText(text_Skill_1_detail, detail_1);
		SetSkillDetailText(text_Skill_2_detail, detail_2);
		// Skill texts stay invisible until the first spawn coroutine reveals them.
		SetVisibleSkillText(false);
        
        // The version flags are stored for the tap handlers and the advanced-mode toggle, which
        // repeat the same enable rule with the advanced flags.
        m_isEnableVersionAS = info.is_skill_1_enable_version;
        m_isEnableVersionSS = info.is_skill_2_enable_version;
        m_isEnableVersionAdvAS = info.is_AdvancedAnswerSkill_enable_version;
        m_isEnableVersionAdvSS = info.is_AdvancedSkill_enable_version;

        // A skill button is disabled only when its detail is empty and its version flag is true;
        // with the flag false the button stays active so a tap can offer the update dialog.
        if (string.IsNullOrEmpty(info.skill_1_detail) && m_isEnableVersionAS)
        {
            m_ButtonAnswerSkill.ButtonEnable = false;
            m_ButtonAnswerSkill.gameObject.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            m_ButtonAnswerSkill.ButtonEnable = true;
            m_ButtonAnswerSkill.gameObject.GetComponent<BoxCollider>().enabled = true;
        }

        if (string.IsNullOrEmpty(info.skill_2_detail) && m_isEnableVersionSS)
        {
            m_ButtonSpecialSkill.ButtonEnable = false;
            m_ButtonSpecialSkill.gameObject.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            m_ButtonSpecialSkill.ButtonEnable = true;
            m_ButtonSpecialSkill.gameObject.GetComponent<BoxCollider>().enabled = true;
        }

        // Hit, Atkデータ
        GenerateParameterUI(info);

        // Both parameter controllers and the level field join the full controller list so
        // SwitchCollider can block their touch input during animations.
        m_allUIControllerList.AddRange(this.m_allUIParamControllerList);

        // Breed text is set and then centred on the status UI that GenerateStatusUI created.
        this.StatusUI.SetBreedText(info.breedName);
        this.StatusUI.CenteringBreedText();

        // 覚醒現状
        CreateAwakeBall();

        // Commits only the first exSpriteFont found among the children.
        GetComponentInChildren<exSpriteFont>().Commit();


		//画像
		if (info.card != null)
		{
			// The middle texture is stored now and applied when CardInit builds the card.
			StatusViewMiddleTex = info.card;
		}
		// Without a big image the character renderer stays off; with one the image is applied and
		// the renderer switched on.
		if (info.bigImage == null)
		{
            CardChara.renderer.enabled = false;
		}
		else
		{
            CardChara.renderer.material.mainTexture = info.bigImage;
            CardChara.renderer.enabled = true;
		}

        // Buttons shown for this type are activated on the chosen manager.
        m_SelectedButtonUIMan.AllButtonSetActiveByType(m_type);
        // Every view type except TUTORIAL keeps the card tap area.
        m_viewCardHit.SetActive(m_type == TYPE.NORMAL || m_type == TYPE.PICTBOOK || m_type == TYPE.GACHA_RESULT || m_type == TYPE.HELPER_SELECT || m_type == TYPE.GACHA_PREVIEW || m_type == TYPE.FOLLOWER_DETAIL || m_type == TYPE.EVENTREWARD);
        // Evolution balls are drawn from element, current evolution count and maximum.
        this.StatusUI.createEvolBalls(info.elem, info.evolNum, info.evolMax);
        // NORMAL views decide favourite visibility, which centres the close button itself when
        // favourites are hidden; the picture book, gacha, follower and event types centre it
        // directly.
        if (m_type == TYPE.NORMAL)
        {
            CheckFavoriteButtonActivate();
        }
        // その他
        else if(IsRequireBottomButtonsCentering())
        {
            // Both the main and the mask button sets are centred so they match when the mask is
            // shown.
            m_SelectedButtonUIMan.CenteringCloseButton();
            m_Mask_ButtonUIMan.CenteringCloseButton();
        }


        // 左右の▼▲
        if (null != m_Info.onNext && m_Info.isNext)
        {
            // Arrows are only switched on here, and each needs both its callback and its flag.
            m_arrowRight.SetActive(true);
        }
        if (null != m_Info.onPrev && m_Info.isPrev)
        {
            m_arrowLeft.SetActive(true);
        }

    }
    /// <summary>
    /// True only for PICTBOOK, GACHA_RESULT, GACHA_PREVIEW, FOLLOWER_DETAIL and EVENTREWARD;
    /// NORMAL, TUTORIAL and HELPER_SELECT give false.
    /// </summary>
    private bool IsRequireBottomButtonsCentering()
    {
        bool ret = false;
        switch(m_type)
        {
            case TYPE.PICTBOOK:
            case TYPE.GACHA_RESULT:         // ガチャ結果
            case TYPE.GACHA_PREVIEW:        // ガチャ景品
            case TYPE.FOLLOWER_DETAIL:      // アルカナ
            case TYPE.EVENTREWARD:          // イベント景品一覧
                ret = true;
                break;
        }
        return ret;
    }
    /// <summary>
    /// Sets and commits the value text first so its measured width reflects the new string, then
    /// centres the label and value as a pair with 2 units between them, the value's width padded by
    /// widthOffset.
    /// </summary>
    private void SetTextAndCentering(exSpriteFont _font, exSpriteFont _labelFont, string _text, float widthOffset)
    {
        _font.text = _text;
        // Commit updates the font mesh, which GetSpriteFontWidth measures next.
        _font.Commit();

        GameObject[] centeringTargetObjects = { _labelFont.gameObject, _font.gameObject };
        float[] centeringTargetWidth = { this.GetSpriteFontWidth(_labelFont), this.GetSpriteFontWidth(_font) + widthOffset };

        this.CenteringObjects(centeringTargetObjects, centeringTargetWidth,2f);
    }

    /// <summary>
    /// Instantiates one widget per assigned anchor; a missing anchor leaves its controller null,
    /// which init and OnSwitchSSExplanation check before use.
    /// </summary>
    private void GenerateParameterUI(SetupInfo _info)
    {
        if (null == _info)
        {
            return;
        }


        // The basic parameter prefab is loaded once and instantiated for both HP and ATK.
        UnityEngine.Object originalObject = Resources.Load(PREFAB_UI_BASIC_PARAM);

        // Hp
        if (null != this.m_anchor_BasicParam_HP)
        {
            // Each widget is parented under its anchor and its local transform reset so the anchor
            // alone positions it.
            GameObject go = GameObject.Instantiate(originalObject) as GameObject;
            Transform tr = go.transform;
            tr.parent = this.m_anchor_BasicParam_HP.transform;
            Utils.InitTransform(tr);

            // HP starts in normal mode (last argument false); OnSwitchSSExplanation reinitialises
            // it with the advanced values and true.
            this.m_hpUICtrl = go.GetComponent<BasicParameterUIController>();
            this.HpUICtrl.Initialize(GameString.GetString("CARD_HP"), _info.hp, _info.hpAddition, false);
            m_allUIParamControllerList.Add(this.HpUICtrl);
        }

        // Atk
        if (null != this.m_anchor_BasicParam_ATK)
        {
            GameObject go = GameObject.Instantiate(originalObject) as GameObject;
            Transform tr = go.transform;
            tr.parent = this.m_anchor_BasicParam_ATK.transform;
            Utils.InitTransform(tr);

            this.m_atkUICtrl = go.GetComponent<BasicParameterUIController>();
            this.AtkUICtrl.Initialize(GameString.GetString("CARD_ATK"), _info.atk, _info.atkAddition, false);
            m_allUIParamControllerList.Add(this.AtkUICtrl);
        }

        // LevelField + αスタートボタン
        if (null != this.m_anchor_LevelField)
        {
            // The level field uses its own prefab and receives the view type plus press and swipe
            // callbacks, so tapping it opens the level dialog and swiping across it pages cards.
            GameObject go = GameObject.Instantiate(Resources.Load(PREFAB_UI_LEVEL_FIELD)) as GameObject;
            Transform tr = go.transform;
            tr.parent = this.m_anchor_LevelField.transform;
            Utils.InitTransform(tr);

            this.m_lfUICtrl = go.GetComponent<LevelFieldUIController>();
            // OnSwipeCallback gets the swipe vector from the level field and pages on a horizontal
            // movement beyond 40.
            this.LevelFieldUICtrl.Initialize(_info, m_type, this.OnPressedLevelField, this.OnSwipeCallback);
            m_allUIParamControllerList.Add(this.LevelFieldUICtrl);
        }
    }

    /// <summary>
    /// Closing animation for the card during CloseAction: only while the card is on, it shrinks,
    /// drops 2.2 below its saved y and spins back to 0 degrees, then CardDestroy runs.
    /// </summary>
    private void CardClose()
    {
        if (true == IsCardOn)
        {
            // The rotation ends last or together with the others, so its oncomplete can destroy
            // the object.
            iTween.ScaleTo(card_3d_obj, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "easeType", iTween.EaseType.easeInQuad));
            iTween.MoveTo(card_3d_obj, iTween.Hash("y", DefaultCardPosition.y - 2.2f, "time", 0.2f, "easeType", iTween.EaseType.easeInExpo));
            iTween.RotateTo(card_3d_obj, iTween.Hash("y", 0.0f, "time", 0.2f, "easeType", iTween.EaseType.easeInQuad, "oncomplete", "CardDestroy", "oncompletetarget", gameObject));

            // The flash or effect object is hidden at once; the lookup tries a direct child first,
            // then the same name under "Root/".
            Transform cur = transform.FindChild(card3dName);
            if (cur == null)
            {
                cur = transform.FindChild("Root/" + card3dName);
            }
            cur.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Switches from card view to character view. Rarity 11 and 9–10 play their card's enlarge
    /// animation while CardDestroySetChara runs immediately; lower rarities run it only after the
    /// card's closing tween completes.
    /// </summary>
    private void CardCloseSetCard()
    {
        if (true == IsCardOn)
        {
            // The rarity 11 path shows the mask layer, hides the normal background and widens the
            // mask background, with input blocked until the "LGND_Open2_anim_copy" clip completes.
            if (m_Info.rarity == 11)
            {
                // The extra card camera is disabled here and slid to its close-up offset below;
                // CharaCloseToInit slides it back.
                ssCamera.enabled = false;
                m_Mask.gameObject.SetActive(true);
                SwitchCollider(false);
                m_BgImageRoot.SetActive(false);
                // The mask background is scaled to 1.1 by 1.05 so it overfills the screen.
                m_Mask.SetScaleBG(new Vector3(1.1f, 1.05f, 1.0f));
                ((cardStatusView_Card_Legend)newSS).CardToBig(delegate
                {
                    CharaInitEnd();
                    SwitchCollider(true);
                }, "LGND_Open2_anim_copy");
                // Runs immediately after CardToBig starts, so the magic circle and parameter
                // shrink run alongside the card animation.
                EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.CardDetailSSBig);
                CardDestroySetChara();
                // The extra camera moves to local y about 0.75 and z about -2.16 over 0.2 s.
                if (ssCamera != null)
                {
                    iTween.MoveTo(ssCamera.gameObject, iTween.Hash("islocal",true,"y",0.7499608f,"z", -2.156101f, "time", 0.2f, "easeType", iTween.EaseType.easeInExpo));
                }

                // In high-quality mode the character material switches to the high image;
                // CharaCloseToInit restores the normal one.
                if (EL_Singleton<PlayersStatus>.I.IsHighQualityTextureMode)
                {
                    CardChara.renderer.material.mainTexture = m_Info.bigImageHigh;
                }
                else
                {
                    CardChara.renderer.material.mainTexture = m_Info.bigImage;
                }
            }
            else if (m_Info.rarity == 9 || m_Info.rarity == 10)
            {
                // CharaInitEnd is the completion callback here, so zoom and voice buttons appear
                // only after the enlarge animation.
                newSS.CardToBig(CharaInitEnd);
                EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.CardDetailSSBig);
                // The card object is kept for these rarities because CardDestroy removes only
                // rarity below 9.
                CardDestroySetChara();
                if (ssCamera != null)
                {
                    iTween.MoveTo(ssCamera.gameObject, iTween.Hash("islocal", true, "y", 0.7499608f, "z", -2.156101f, "time", 0.2f, "easeType", iTween.EaseType.easeInExpo));
                }
            }
            else
            {

                // Same shrink, drop and spin as CardClose, except that completion continues into
                // the character view instead of just destroying the card.
                iTween.ScaleTo(card_3d_obj, iTween.Hash("scale", Vector3.zero, "time", 0.2f, "easeType", iTween.EaseType.easeInQuad));
                iTween.MoveTo(card_3d_obj, iTween.Hash("y", DefaultCardPosition.y - 2.2f, "time", 0.2f, "easeType", iTween.EaseType.easeInExpo));
                iTween.RotateTo(card_3d_obj, iTween.Hash("y", 0f, "time", 0.2f, "easeType", iTween.EaseType.easeInQuad, "oncomplete", "CardDestroySetChara", "oncompletetarget", gameObject));
            }
            // The flash object is hidden right away in every branch, before the animations end.
            Transform cur = transform.FindChild(card3dName);
            if (cur == null)
            {
                cur = transform.FindChild("Root/" + card3dName);
            }
            cur.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Rarity below 9 destroys the card object; higher rarities keep theirs for reuse, and every
    /// call clears IsCardOn.
    /// </summary>
    private void CardDestroy()
    {
        if (m_Info.rarity < 9)
        {
            Destroy(card_3d_obj);
            card_3d_obj = null;
        }
        IsCardOn = false;
    }
    /// <summary>
    /// Order matters: the card goes, then the magic circle is spawned, then CharaInit animates the
    /// character and UI, which reads MahoujinObj.
    /// </summary>
    private void CardDestroySetChara()
    {
        // Runs as an iTween oncomplete for low rarities and directly for higher ones.
        CardDestroy();
        MahoujinOn();
        CharaInit();
    }
    /// <summary>
    /// Enters character view: for rarity below 9 the character grows from zero height and moves
    /// down, then every rarity shrinks the parameter UI, moves and enlarges DaizaSet, lowers the
    /// name, reshapes the magic circle and shifts the magic-circle camera viewport.
    /// </summary>
    private void CharaInit()
    {
        // For rarity 9 and above the character is shown by the card component, so only the
        // surrounding UI is animated here.
        if (m_Info.rarity < 9)
        {
            CardChara.transform.localScale = new Vector3(DefaultCharaScale.x, 0f, DefaultCharaScale.z);
            // Target scale is fixed at 4.0394 by 5.3858 rather than DefaultCharaScale.
            iTween.ScaleTo(CardChara, iTween.Hash("x", 4.0394f, "y", 5.3858f, "time", 0.2f, "easeType", iTween.EaseType.easeOutExpo));
            // CharaInitEnd runs when this move completes; higher rarities get it from their card
            // callbacks instead.
            iTween.MoveTo(CardChara, iTween.Hash("y", DefaultCharaPosition.y - 80f, "time", 0.2f, "easeType", iTween.EaseType.easeOutExpo, "oncomplete", "CharaInitEnd", "oncompletetarget", gameObject));
        }

        // DaizaSet drops 126.5 below its saved world position and grows to 1.25; CharaCloseToInit
        // returns it to the saved position and unit scale.
        iTween.MoveTo(DaizaSet.gameObject, iTween.Hash("position", DefaultDaizaPosition + new Vector3(0f, -126.5f, 0f), "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(DaizaSet.gameObject, iTween.Hash("scale", Vector3.one * 1.25f, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        // Level field, plus badge, HP/ATK and both skill backgrounds shrink to zero so only name
        // and character remain.
        iTween.ScaleTo(m_anchor_LevelField, iTween.Hash("scale", Vector3.zero, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(DaizaSet.transform.FindChild("PlusStatus").gameObject, iTween.Hash("scale", Vector3.zero, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        // Particles are switched off directly because scaling their parent would not stop
        // emission; SetupManaPlus turns them back on later.
        m_plusStatusParticle.gameObject.SetActive(false);
        iTween.ScaleTo(m_anchor_BasicParam_ATK, iTween.Hash("scale", Vector3.zero, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(m_anchor_BasicParam_HP, iTween.Hash("scale", Vector3.zero, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(DaizaSet.transform.FindChild("Skill1_BG").gameObject, iTween.Hash("scale", Vector3.zero, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(DaizaSet.transform.FindChild("Skill2_BG").gameObject, iTween.Hash("scale", Vector3.zero, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));

        // The name moves 14 units down in local space; CharaCloseToInit moves it back.
        iTween.MoveTo(text_Name.gameObject, iTween.Hash("y", defaultNameLocalPosition.y - 14.0f, "islocal", true, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));

        // The magic circle drops 0.3 and stretches to 2 by 1.4 by 2, so MahoujinObj must already
        // exist from MahoujinOn.
        iTween.MoveTo(MahoujinObj, iTween.Hash("y", DefaultMahoujinPosition.y - 0.3f, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(MahoujinObj, iTween.Hash("x", 2.0f, "y", 1.4f, "z", 2.0f, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        // Tweens the magic-circle camera's viewport y from 0 to -0.34 through
        // OnUpdateMahoujinCameraViewport.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", -0.34f, "time", 0.25f, "onupdate", "OnUpdateMahoujinCameraViewport", "easeType", iTween.EaseType.easeOutQuad));
        // The status UI shrinks on the same 0.25 s timing as the other widgets.
        StatusUI.scaleAnimation(this.StatusUI.gameObject, Vector3.zero, 0.25f);
        // The character renderer is turned back on after MahoujinOn hid it at the start of the
        // chain.
        CardChara.renderer.enabled = true;
    }
    /// <summary>
    /// Called every tween step with the current value; -0.34 moves the camera's viewport down by 34
    /// percent of the screen height in normalised viewport units.
    /// </summary>
    private void OnUpdateMahoujinCameraViewport(float value_)
    {
        Rect rect = MahoujinCam.transform.FindChild("Main Camera").GetComponent<Camera>().rect;
        rect.y = value_;
        MahoujinCam.transform.FindChild("Main Camera").GetComponent<Camera>().rect = rect;
    }
    /// <summary>
    /// Marks the character as fully shown, which OnButtonFullView needs (together with IsMahoujin)
    /// before it will return to card view.
    /// </summary>
    private void CharaInitEnd()
    {
        IsCharaInit = true;
        // Rarities other than L get the SS zoom button and, when allowed, the voice button here;
        // for rarity L the mask layer shows its own buttons in OnMaskEnable.
        if (Consts.RARITY.L != (Consts.RARITY)m_Info.rarity)
        {
            IsActiveZoomModeButtonSS = true;
        }

        // The voice button needs the info flag, a voice name and a scene where
        // CheckShowDetailButton is true.
        if (m_Info.m_isShowVoiceButton && m_Info.m_characterVoiceName != null && CheckShowDetailButton())
        {
            if (Consts.RARITY.L != (Consts.RARITY)m_Info.rarity)
            {
                IsActivePlayVoiceButton = true;
            }
        }
        else
        {
            IsActivePlayVoiceButton = false;
        }
    }
    /// <summary>
    /// Rarity 11 reuses its card object, so after its close clip only the flag needs restoring.
    /// </summary>
    private void CardInit_Legend()
    {
        IsCardOn = true;
    }
    /// <summary>
    /// Leaves character view and rebuilds the card view: rarity 11 replays its card close clip,
    /// 9–10 close their card into CardInit, and lower rarities spin the character away before
    /// CardInit builds a new card; DaizaSet and the parameter UI return to their saved state
    /// meanwhile.
    /// </summary>
    private void CharaCloseToInit()
    {
        m_Mask.gameObject.SetActive(false);
        // IsCardOn is cleared first so the CardInit reached at the end of the animation does not
        // return early.
        IsCardOn = false;
        // For rarity 11 the effect is hidden, input is blocked until the "LGND_Close_anim_copy"
        // clip completes, and the advanced particles restart if the advanced mode is on.
        if (m_Info.rarity == 11)
        {
            if (newSSEffect != null)
            {
                newSSEffect.SetActive(false);
            }
            // The normal background is shown again, undoing CardCloseSetCard.
            SwitchCollider(false);
            m_BgImageRoot.SetActive(true);
            ((cardStatusView_Card_Legend)newSS).CardToClose(delegate 
            {
                CardInit_Legend();
                SwitchCollider(true);
                if (isLegendViewMode)
                {
                    ((cardStatusView_Card_Legend)newSS).ActivateLegendParticle(m_Info.elem);
                }
            }, "LGND_Close_anim_copy");
            // The extra camera returns to local y 0.2 and z about -3.16.
            if (ssCamera != null)
            {
                iTween.MoveTo(ssCamera.gameObject, iTween.Hash("islocal", true, "y", 0.2f, "z", -3.156101f, "time", 0.2f, "easeType", iTween.EaseType.easeInExpo));
            }
            // The normal big image replaces the high image that CardCloseSetCard may have applied.
            CardChara.renderer.material.mainTexture = m_Info.bigImage;
        }
        else if (m_Info.rarity == 9 || m_Info.rarity == 10)
        {
            if (newSSEffect != null)
            {
                newSSEffect.SetActive(false);
            }
            // CardInit runs when the card's close animation completes; the early return there is
            // skipped because IsCardOn was cleared above.
            newSS.CardToClose(CardInit);
            if (ssCamera != null)
            {
                iTween.MoveTo(ssCamera.gameObject, iTween.Hash("islocal", true, "y", 0.2f, "z", -3.156101f, "time", 0.2f, "easeType", iTween.EaseType.easeInExpo));
            }
        }
        else
        {
            // Low rarities spin the character twice about x while it drops 200 and shrinks, and
            // CardInit runs when the 0.3 s scale finishes.
            iTween.MoveTo(CardChara, iTween.Hash("y", DefaultCharaPosition.y - 200f, "time", 0.2f, "easeType", iTween.EaseType.easeInExpo));
            iTween.RotateTo(CardChara, iTween.Hash("x", 720f, "time", 0.2f, "easeType", iTween.EaseType.linear));
            // Because CardDestroy removed the old card, CardInit instantiates a new one here.
            iTween.ScaleTo(CardChara, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easeType", iTween.EaseType.easeOutQuad, "oncomplete", "CardInit", "oncompletetarget", gameObject));
        }



        // DaizaSet, level field, plus badge, HP/ATK and skill backgrounds all return to their
        // defaults on the same 0.25 s curve.
        iTween.MoveTo(DaizaSet.gameObject, iTween.Hash("position", DefaultDaizaPosition, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(DaizaSet.gameObject, iTween.Hash("scale", Vector3.one, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(m_anchor_LevelField, iTween.Hash("scale", Vector3.one, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(DaizaSet.transform.FindChild("PlusStatus").gameObject, iTween.Hash("scale", Vector3.one, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        // Called again because CharaInit switched the particle off; it restores the badge and
        // particles from the current values.
        SetupManaPlus();
        iTween.ScaleTo(m_anchor_BasicParam_ATK, iTween.Hash("scale", Vector3.one, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(m_anchor_BasicParam_HP, iTween.Hash("scale", Vector3.one, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(DaizaSet.transform.FindChild("Skill1_BG").gameObject, iTween.Hash("scale", Vector3.one, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.ScaleTo(DaizaSet.transform.FindChild("Skill2_BG").gameObject, iTween.Hash("scale", Vector3.one, "islocal", false, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));

        StatusUI.scaleAnimation(this.StatusUI.gameObject, Vector3.one, 0.25f);

        // The magic circle and name are restored only while the magic circle object still exists.
        if (MahoujinObj != null)
        {
            iTween.MoveTo(MahoujinObj, iTween.Hash("y", DefaultMahoujinPosition.y, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
            iTween.ScaleTo(MahoujinObj, iTween.Hash("scale", Vector3.one, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));

            iTween.MoveTo(text_Name.gameObject, iTween.Hash("y", defaultNameLocalPosition.y, "islocal", true, "time", 0.25f, "easeType", iTween.EaseType.easeOutQuad));
            // The viewport is returned from -0.34 to 0 for every rarity except 9.
            if (m_Info.rarity != 9)
            {
                iTween.ValueTo(gameObject, iTween.Hash("from", -0.34f, "to", -0.0f, "time", 0.25f, "onupdate", "OnUpdateMahoujinCameraViewport", "easeType", iTween.EaseType.easeOutQuad));
            }
        }
    }
    /// <summary>
    /// Used by CloseAction to spin and shrink the character away with no completion callback; the
    /// object is destroyed with the view.
    /// </summary>
    private void CharaClose()
    {
        if (CardChara)
        {
            iTween.MoveTo(CardChara, iTween.Hash("y", DefaultCharaPosition.y - 200f, "time", 0.2f, "easeType", iTween.EaseType.easeInExpo));
            iTween.RotateTo(CardChara, iTween.Hash("x", 720f, "time", 0.2f, "easeType", iTween.EaseType.linear));
            iTween.ScaleTo(CardChara, iTween.Hash("scale", Vector3.zero, "time", 0.3f, "easeType", iTween.EaseType.easeOutQuad));
        }
    }
    /// <summary>
    /// True from MahoujinOn until MahoujinDestroy runs; together with IsCharaInit it tells
    /// OnButtonFullView that character view is active.
    /// </summary>
    private bool IsMahoujin = false;
    /// <summary>
    /// Spawns the magic circle under the character. IsMahoujin keeps a second call from spawning
    /// another while one exists; the character renderer is hidden in every case until CharaInit
    /// shows it.
    /// </summary>
    private void MahoujinOn()
    {
        CardChara.renderer.enabled = false;
        // Guards against a second instance while the first is still alive.
        if (!IsMahoujin)
        {
            IsMahoujin = true;

            MahoujinObj = GameObject.Instantiate(Resources.Load("Prefabs/Card/_Hoshi/StatusMahoujin")) as GameObject;
            MahoujinObj.transform.parent = this.gameObject.transform;
            MahoujinObj.transform.localScale = Vector3.one;
                                

            // The default scale is read after forcing unit scale, so it is always Vector3.one
            // here.
            DefaultMahoujinScale = MahoujinObj.transform.localScale;
            // Starts at 0.1 of its x and y scale and grows back over 0.5 s.
            MahoujinObj.transform.localScale = new Vector3(DefaultMahoujinScale.x * VOICE_DELAY_TIME_NORMAL, DefaultMahoujinScale.y * VOICE_DELAY_TIME_NORMAL, DefaultMahoujinScale.z);
            // Resting position is the spawn point offset by (0, 0.6, 0.5) times the distance
            // ratio; a spawn y of 0 gives a resting y of 0.6 and a start y of 1.7, since it drops
            // in from 1.1 higher.
            DefaultMahoujinPosition = MahoujinObj.transform.position + new Vector3(0f, 0.6f, 0.5f) * m_adjustDistanceRatioMahoujin;
            MahoujinObj.transform.position = new Vector3(DefaultMahoujinPosition.x, DefaultMahoujinPosition.y + 1.1f, DefaultMahoujinPosition.z);

            // Drops to the resting height while tilting to -16 degrees about x and growing to full
            // scale, all over 0.5 s.
            iTween.MoveTo(MahoujinObj, iTween.Hash("y", DefaultMahoujinPosition.y, "time", 0.5f, "easeType", iTween.EaseType.easeOutCirc));
            iTween.RotateTo(MahoujinObj, iTween.Hash("x", -16f, "time", 0.5f, "easeType", iTween.EaseType.easeOutCirc));
            iTween.ScaleTo(MahoujinObj, iTween.Hash("x", DefaultMahoujinScale.x, "y", DefaultMahoujinScale.y, "time", 0.5f, "easeType", iTween.EaseType.easeOutCirc, "oncompletetarget", gameObject));
        }
    }
    /// <summary>
    /// Lifts the magic circle by 1, untilts it and shrinks it to 0.1 before MahoujinDestroy removes
    /// it. It also finalises a cardStatusView_CardSS card, so the card tweaks apply at the end of
    /// every entry animation even when no magic circle exists yet.
    /// </summary>
    private void MahoujinClose()
    {
        // The Unity null check also skips a magic circle that has already been destroyed.
        if (MahoujinObj)
        {
            iTween.MoveTo(MahoujinObj, iTween.Hash("y", DefaultMahoujinPosition.y + 1.0f, "time", 0.2f, "easeType", iTween.EaseType.easeOutCirc));
            iTween.RotateTo(MahoujinObj, iTween.Hash("x", 0f, "time", 0.2f, "easeType", iTween.EaseType.easeOutCirc));
            // MahoujinDestroy runs when the shrink completes, which clears IsMahoujin.
            iTween.ScaleTo(MahoujinObj, iTween.Hash("x", DefaultMahoujinScale.x * VOICE_DELAY_TIME_NORMAL, "y", DefaultMahoujinScale.y * VOICE_DELAY_TIME_NORMAL, "time", 0.2f, "easeType", iTween.EaseType.easeOutCirc, "oncomplete", "MahoujinDestroy", "oncompletetarget", gameObject));
        }

        // Cards with a cardStatusView_CardSS component hide their inside frame, and those above
        // rarity 9 also turn on their SS icon light.
        if (null != card_3d_obj)
        {
            cardStatusView_CardSS newssCardObj;
            newssCardObj = card_3d_obj.GetComponent<cardStatusView_CardSS>();
            if (null != newssCardObj)
            {
                newssCardObj.DisableInsideFrame();
                // Rarity 10 and above qualify; rarity 9 leaves the light off.
                if (m_Info.rarity > 9)
                {
                    newssCardObj.EnableSSIconLight();
                }
            }
        }
    }
    
    /// <summary>
    /// After this IsMahoujin is false, so the next MahoujinOn spawns a new one.
    /// </summary>
    private void MahoujinDestroy()
    {
        Destroy(MahoujinObj);
        IsMahoujin = false;
    }
    /// <summary>
    /// Open and close handlers fire around the normal awake dialog; the close handler does not run
    /// for the race 4 item dialog.
    /// </summary>
    public void SetAwakeInfoDialogDelegate(OnOpenAwakeInfoDialogDelegate onOpenDelegate, OnCloseAwakeInfoDialogDelegate onCloseDelegate)
    {
        onOpenAwakeDelegate = onOpenDelegate;
        onCloseAwakeDelegate = onCloseDelegate;
    }
    public void SetExAwakeInfoDialogDelegate(OnOpenExAwakeInfoDialogDelegate onOpenDelegate, OnCloseExAwakeInfoDialogDelegate onCloseDelegate)
    {
        m_onOpenExAwakeDelegate = onOpenDelegate;
        m_onCloseExAwakeDialog = onCloseDelegate;
    }

	/// <summary>
	/// Measures the text before assigning it: text up to 44 high is shown unchanged, taller text is
	/// cut with an ellipsis to fit 44.
	/// </summary>
	private void SetSkillDetailText(SysFontText textField, string text)
	{
        int width, height;
        // Width and height come from the field's layout of this string, without assigning it.
        textField.GetPreBoundsSize(text, out width, out height);

        // 44 is the same height limit passed to the ellipsis helper.
        if (height <= 44)
        {
            textField.Text = text;
        }
        else
        {
            Utils.AdjustLongSysFontTextWithEllipsis(textField, text, 44);
        }
	}
	/// <summary>
	/// Looks the card up by unique id and number among edit cards, then in the material box, then
	/// in the whole material box by number. Hides the favourite button only in the listed edit
	/// categories, when the card holds materia, is a material-box card or cannot be set as
	/// favourite.
	/// </summary>
	private bool checkHideFavorite(int cardNo, long uniqueID)
	{
		EditCardManager edit 		= EL_Singleton<EditCardManager>.GetInstance();
		// Lookups stop at the first hit, so an edit-card match wins over a material-box match.
		EditCardInfo baseCardInfo 	= edit.SearchCardInfoByID(uniqueID, cardNo);
        if (baseCardInfo == null)
        {
            baseCardInfo = edit.SearchCardInfoFromMaterialBox(uniqueID, cardNo);
        }
		if (baseCardInfo == null)
		{
			baseCardInfo = edit.SearchCardInfoFromMaterialBoxAll(cardNo);
		}

		// Favourites are hidden only while an edit category is active; any other category returns
		// false and keeps them visible.
		EditCardManager.Category category = edit.CurrentCategory;

		if (category == EditCardManager.Category.MIX ||
			category == EditCardManager.Category.EVOL ||
			category == EditCardManager.Category.SELL ||
			category == EditCardManager.Category.WAREHOUSE ||
			category == EditCardManager.Category.MATERIALBOX ||
			category == EditCardManager.Category.DECOMPO ||
			category == EditCardManager.Category.DECK ||
			category == EditCardManager.Category.EXCHANGE)
		{

			// Materia holders and material-box cards are hidden regardless of IsSettableFavorite.
			if (baseCardInfo.materiaCardHoldCount > 0 || baseCardInfo.isMaterialBoxCard)
			{
				return true;
			}
			return !baseCardInfo.IsSettableFavorite;
		}
		return false;
	}

	private void OnButtonPressed(Vector3 dest)
	{
	}

    /// <summary>
    /// Stops a pending or playing zoom voice before closing, so no voice starts after the view is
    /// gone.
    /// </summary>
    private void OnButtonClosed(EX2D_Button button)
    {
        // The voice is stopped only when the delayed-voice coroutine was ever started.
        if (m_playVoiceCoroutine != null)
        {
            StopCoroutine(m_playVoiceCoroutine);
            if (m_voiceCtrl != null)
            {
                m_voiceCtrl.StopVoice();
            }
        }
        CloseAction();
    }
    /// <summary>
    /// Destroying the object triggers OnDestroy, which releases voices, images, dialogs and the
    /// effect resource.
    /// </summary>
    private void Close()
    {
        Destroy(gameObject);
    }
    
    // 開放処理
    void OnDestroy()
    {
        // Reserved card voices are released whenever the view is destroyed.
        CardVoiceManager cvMgr = EL_Singleton<CardVoiceManager>.GetInstance();
        if (cvMgr != null)
        {
            cvMgr.ReleaseReserveCardVoiceAll();
        }

        // Images are destroyed only when Setup was asked to and info exists.
        if(m_isTextureDestroy && m_Info != null)
        {
            m_Info.DestroyImages();
        }
        
		// Dialogs still referenced are destroyed with the view; close callbacks clear these
		// fields, so a dialog closed normally is skipped.
		if (awakeDialog != null)
		{
			Destroy(awakeDialog.gameObject);
			awakeDialog = null;
		}
		if (m_exAwakeInfoDialog != null)
		{
			Destroy(m_exAwakeInfoDialog.gameObject);
			m_exAwakeInfoDialog = null;
		}
        // The extension effect resource is disposed and the field cleared.
        if (m_ExtensionEffect != null)
        {
            m_ExtensionEffect.Dispose();
            m_ExtensionEffect = null;
        }
    }

    /// <summary>
    /// Toggles between card view and full character view. It does nothing while the awake dialog is
    /// open; in character view (IsCharaInit and IsMahoujin) it returns to the card, and with the
    /// card on it opens the character view; during a transition, when neither holds, only the mask
    /// reset runs.
    /// </summary>
    private void OnButtonFullView(EX2D_Button button)
    {
		// Only the awake dialog flag blocks the toggle; the ex-awake and mana dialogs disable the
		// card hit button instead.
		if (IsOpeningAwakeInfoDialog)
		{
			return;
		}

        // Legendの場合
        if (newSS != null)
        {
            // Extension objects on the card are removed on every toggle.
            newSS.RemoveExtensionGameObject();
        }

        // Restores the status UI and hides the mask before either branch; the character-view
        // branch may show the mask again through OnMaskEnable.
        OnMaskDisabled();

        // Both flags are needed: IsCharaInit is set at the end of the enlarge animation and
        // IsMahoujin while the magic circle exists.
        if (IsCharaInit && IsMahoujin)
        {
            // Hit area goes back to its saved position and unit scale.
            m_viewCardHit.transform.localPosition = this.m_defaultViewHitPos;
            m_viewCardHit.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            IsActivePlayVoiceButton = false;
            IsActiveZoomModeButtonSS = false;

            if ((m_Info.m_isShowDetailButton) && CheckShowDetailButton())
            {
                m_cardDetailButton.SetActive(true);
            }
            else
            {
                m_cardDetailButton.SetActive(false);
            }

            // A pending delayed voice is cancelled so it does not speak after leaving character
            // view.
            if (m_playVoiceCoroutine != null)
            {
                StopCoroutine(m_playVoiceCoroutine);
            }
            // CharaCloseToInit restores the card and UI while MahoujinClose removes the magic
            // circle.
            CharaCloseToInit();
            
            // After the magic circle's close tween, IsMahoujin becomes false, so a fast second tap
            // does not hit this branch again.
            MahoujinClose();
        }
        else if (IsCardOn)
        {
            // OnMaskEnable acts only for rarity 11 and above.
            OnMaskEnable();
            // Hit area is lowered by 100 and stretched to 1.4 tall to cover the enlarged
            // character.
            Vector3 pos = this.m_defaultViewHitPos;
            m_viewCardHit.transform.localPosition = new Vector3(pos.x, pos.y - 100f, pos.z);
            m_viewCardHit.transform.localScale = new Vector3(1.0f, 1.4f, 1.0f);

            // Same voice conditions as CharaInitEnd; the delay lets the entry animation play
            // first.
            if (m_Info.m_isShowVoiceButton && m_Info.m_characterVoiceName != null && CheckShowDetailButton())
            {
                // L waits 1.2 s, SS and SS_PLUS 0.4 s and every other rarity 0.1 s before the zoom
                // voice.
                switch ((Consts.RARITY)m_Info.rarity)
                {
                    case Consts.RARITY.L:
                        m_playVoiceCoroutine = DelaySpeak(VOICE_DELAY_TIME_LEGEND);
                        break;
                    case Consts.RARITY.SS:
                    case Consts.RARITY.SS_PLUS:
                        m_playVoiceCoroutine = DelaySpeak(VOICE_DELAY_TIME_SS);
                        break;
                    default:
                        m_playVoiceCoroutine = DelaySpeak(VOICE_DELAY_TIME_NORMAL);
                        break;
                }
                StartCoroutine(m_playVoiceCoroutine);
            }

            // The detail button is hidden in character view and shown again on return when
            // allowed.
            m_cardDetailButton.SetActive(false);

            // Runs last so the mask and voice are set up before the character animation starts.
            CardCloseSetCard();
        }
    }
    private void OnButtonCancel(EX2D_Button button)
    {
        CloseAction();
    }
	/// <summary>
	/// Asks with a yes/no dialog using the stored confirmation text; only YES closes, passing
	/// RESULT_YES to the close handler.
	/// </summary>
	private void OnButtonDecide(EX2D_Button button)
	{
		// The generic dialog prefab is instantiated first; DialogManager then configures it and
		// destroys it automatically when it closes.
		Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, close_conf_text);
		EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		// A NO answer leaves the view open and unchanged.
		EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int result)
		{
			if (result == DialogManager.RESULT_YES)
			{
				CloseAction(result);
			}
		});
	}
    
    /// <summary>
    /// Switches rarity 11 cards between normal and advanced mode. newSS is cast to
    /// cardStatusView_Card_Legend, so this handler is meant only for views with that card; it swaps
    /// skill texts, button states, awake balls, parameters and the switch button sprite, then hides
    /// or restores the scene UI.
    /// </summary>
    private void OnSwitchSSExplanation(EX2D_Button button)
    {
        // A disabled button component ignores the press entirely.
        if (!button.enabled) { return; }

        exSprite sprite = button.gameObject.GetComponent<exSprite>();

        SoundManager sndMgr = EL_Singleton<SoundManager>.GetInstance();
        if (sndMgr != null)
        {
            sndMgr.PlaySE(SoundManager.SE.Evolution, 5);
        }

        // Input is blocked until the "LGND_Change_anim" clip completes, in both directions.
        if (!isLegendViewMode)
        {
            isLegendViewMode = true;
            // The flag is flipped before OnTurnChange so the card receives the new mode.
            SwitchCollider(false);
            ((cardStatusView_Card_Legend)newSS).OnTurnChange(delegate() { SwitchCollider(true); }, isLegendViewMode, "LGND_Change_anim");
            // Advanced texts replace the normal ones; detail and button enable follow the same
            // rule as Setup, with the advanced version flags.
            this.text_Skill_1.Text = m_Info.AdvancedAnswerSkillName ;

            string detail_1 = (m_Info.AdvancedAnswerSkillDetail == null || m_Info.AdvancedAnswerSkillDetail.Length == 0) ? string.Empty : m_Info.AdvancedAnswerSkillDetail;
            SetSkillDetailText(text_Skill_1_detail, detail_1);

            // Empty advanced detail with its version enabled disables the answer skill button.
            if (string.IsNullOrEmpty(detail_1) && m_isEnableVersionAdvAS)
            {
                m_ButtonAnswerSkill.ButtonEnable = false;
                m_ButtonAnswerSkill.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            else
            {
                m_ButtonAnswerSkill.ButtonEnable = true;
                m_ButtonAnswerSkill.gameObject.GetComponent<BoxCollider>().enabled = true;
            }

            this.text_Skill_2.Text = m_Info.AdvancedSkillName;
            string detail_2 = (m_Info.AdvancedSkillDetail == null || m_Info.AdvancedSkillDetail.Length == 0) ? string.Empty : m_Info.AdvancedSkillDetail;
            SetSkillDetailText(text_Skill_2_detail, detail_2);

            if (string.IsNullOrEmpty(detail_2) && m_isEnableVersionAdvSS)
            {
                m_ButtonSpecialSkill.ButtonEnable = false;
                m_ButtonSpecialSkill.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            else
            {
                m_ButtonSpecialSkill.ButtonEnable = true;
                m_ButtonSpecialSkill.gameObject.GetComponent<BoxCollider>().enabled = true;
            }

            // Awake balls are destroyed and rebuilt for the new mode when the card has awake
            // skills.
            ReCreateAwakeBall(isLegendViewMode);

            // The button shows "btn_normal" while the advanced mode is on and "btn_legend" while
            // it is off.
            if (sprite != null)
            {
                sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("btn_normal"),true);
            }
            // Advanced HP uses LegendModeHpMax and ATK LegendModeAtk with their advanced
            // additions; the last argument true marks the advanced display.
            if (null != this.HpUICtrl)
            {
                HpUICtrl.Initialize(GameString.GetString("CARD_HP"), this.GetSetupInfo.LegendModeHpMax, this.GetSetupInfo.advancedHpAddition, true);
            } 
            if (null != this.AtkUICtrl)
            {
                AtkUICtrl.Initialize(GameString.GetString("CARD_ATK"), this.GetSetupInfo.LegendModeAtk, this.GetSetupInfo.advancedAtkAddition, true);
            }
        }
        else
        {
            // Leaving the advanced mode restores the Setup texts, button rules, awake balls and
            // normal parameters.
            isLegendViewMode = false;
            SwitchCollider(false);
            ((cardStatusView_Card_Legend)newSS).OnTurnChange(delegate() { SwitchCollider(true); }, isLegendViewMode, "LGND_Change_anim");
            this.text_Skill_1.Text = m_Info.skill_1;
            string detail_1 = (m_Info.skill_1_detail == null || m_Info.skill_1_detail.Length == 0) ? string.Empty : m_Info.skill_1_detail;
            SetSkillDetailText(text_Skill_1_detail, detail_1);

            if (string.IsNullOrEmpty(detail_1) && m_isEnableVersionAS)
            {
                m_ButtonAnswerSkill.ButtonEnable = false;
                m_ButtonAnswerSkill.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            else
            {
                m_ButtonAnswerSkill.ButtonEnable = true;
                m_ButtonAnswerSkill.gameObject.GetComponent<BoxCollider>().enabled = true;
            }

            this.text_Skill_2.Text = m_Info.skill_2;
            string detail_2 = (m_Info.skill_2_detail == null || m_Info.skill_2_detail.Length == 0) ? string.Empty : m_Info.skill_2_detail;
            SetSkillDetailText(text_Skill_2_detail, detail_2);

            if (string.IsNullOrEmpty(detail_2) && m_isEnableVersionSS)
            {
                m_ButtonSpecialSkill.ButtonEnable = false;
                m_ButtonSpecialSkill.gameObject.GetComponent<BoxCollider>().enabled = false;
            }
            else
            {
                m_ButtonSpecialSkill.ButtonEnable = true;
                m_ButtonSpecialSkill.gameObject.GetComponent<BoxCollider>().enabled = true;
            }

            ReCreateAwakeBall(isLegendViewMode);

            // The sprite returns to "btn_legend" for the next switch.
            if (sprite != null)
            {
                sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName("btn_legend"),true);
            }
            if (null != this.HpUICtrl)
            {
                HpUICtrl.Initialize(GameString.GetString("CARD_HP"), this.GetSetupInfo.hp, this.GetSetupInfo.hpAddition, false);
            }
            if (null != this.AtkUICtrl)
            {
                AtkUICtrl.Initialize(GameString.GetString("CARD_ATK"), this.GetSetupInfo.atk, this.GetSetupInfo.atkAddition, false);
            }

        }

        // Entering the advanced mode passes false, which hides the surrounding scene UI; leaving
        // passes true and shows it again.
        EnableGalatcticBG(!isLegendViewMode);

        // Subscribers get the new mode after the UI has been switched.
        OnLegendActive(isLegendViewMode);

        // The galactic background is shown only in the advanced mode.
        if (m_LegendGalacticBG != null)
        {
            m_LegendGalacticBG.gameObject.SetActive(isLegendViewMode);
        }
        // Advanced skill icons follow the mode.
        m_AdvSpSkillIcon.SetActive(isLegendViewMode);
        m_AdvAnswerSkillIcon.SetActive(isLegendViewMode);
        // Breed and evolution display is hidden in the advanced mode, but only while the status UI
        // is visible.
        if (this.StatusUI.gameObject.activeSelf)
        {
            this.StatusUI.SetActiveBreedAndEvol(!isLegendViewMode);
        }
    }

    /// <summary>
    /// Hides (false) or shows (true) scene UI behind the advanced-mode background. It does nothing
    /// without a galactic background, which exists only for rarity 11.
    /// </summary>
    private void EnableGalatcticBG(bool flag)
    {
        // Without a galactic background the scene objects are never looked up.
        if (m_LegendGalacticBG == null)
        {
            return;
        }

        // Lookups happen once. GameObject.Find returns only active objects, so anything inactive
        // at the first call stays null and is never toggled.
        if (isFirstAccess)
        {
            // 最初だけ。
            m_BottomUI       = GameObject.Find("BottomMenu(Clone)");
            // Each Find resolves a full or partial hierarchy path; a miss stores null.
            m_TopUI          = GameObject.Find("TopMenu(Clone)");
            m_HelperList     = GameObject.Find("HelperList/ScrollObjectRoot");
            m_HelperListKnob = GameObject.Find("HelperList/ScrollRoot");
			m_FriendMain	 = GameObject.Find("FriendMain(Clone)");
			m_FadeUI		 = GameObject.Find("GUIManager/FaderMaskingMenu/FaderMaskingMenu_UI");
            m_Profile_Object = GameObject.Find("Profile(Clone)/Object");
            m_CardDeck = GameObject.Find("EditDeckWindow(Clone)");
            m_MixCardWindow = GameObject.Find("MixCardWindow(Clone)");
            m_SellCardWindow = GameObject.Find("SellCardWindow(Clone)");
            m_EvolCardWindow = GameObject.Find("EvolCardWindow(Clone)");
            m_WarehouseWindow = GameObject.Find("WarehouseWindow(Clone)");
            m_CardExchangeWindow = GameObject.Find("CardExchangeWindow(Clone)");
            m_EventItemShop = GameObject.Find("EventItemShop(Clone)");
            m_GoldDungeonMap = GameObject.Find("GoldDungeonMap(Clone)/BGParent");
            m_DecompoCardWindow = GameObject.Find("DecompoCardWindow(Clone)");
            m_MaterialBoxWindow = GameObject.Find("MaterialBoxWindow(Clone)");
			m_GachaMenuNew		= GameObject.Find( "GachaMenuNew(Clone)");
            // Entries that were not found are added as null; the loops below skip them through
            // SetActiveWithNullCheck.
            m_PrizeBoxResult = new List<GameObject>();
            m_PrizeBoxResult.Add(GameObject.Find("PrizeBoxResult(Clone)/BackButton"));
            m_PrizeBoxResult.Add(GameObject.Find("PrizeBoxResult(Clone)/IconCtrl"));
            m_PictBookBgObject = new List<GameObject>();
            m_PictBookBgObject.Add(GameObject.Find("PictBookMain(Clone)/BackButton"));
            m_PictBookBgObject.Add(GameObject.Find("PictBookCardList(Clone)/BG"));
            m_PictBookBgObject.Add(GameObject.Find("PictBookCardList(Clone)/IconCtrlLeft"));
            m_PictBookBgObject.Add(GameObject.Find("PictBookCardList(Clone)/IconCtrlRight"));
            m_PictBookBgObject.Add(GameObject.Find("PictBookCardList(Clone)/Achieve"));
            m_RaidRoomObject = new List<GameObject>();
            m_RaidRoomObject.Add(GameObject.Find("RaidManager/BG"));
            m_RaidRoomObject.Add(GameObject.Find("RaidRoomList(Clone)/BackButton"));
            m_RaidRoomObject.Add(GameObject.Find("RaidRoomList(Clone)/Explain"));
            m_RaidRoomObject.Add(GameObject.Find("RaidRoomList(Clone)/TeamListBG"));
            m_RaidRoomObject.Add(GameObject.Find("RaidRoomList(Clone)/RoomListManager/HelperTitle"));
            m_RaidRoomObject.Add(GameObject.Find("RaidRoomList(Clone)/RoomListManager/Text"));

            m_RaidRoomObject.Add(GameObject.Find("RaidRoomList(Clone)/RoomListManager/RoomList/ScrollObjectRoot"));
            // Raid defender result object.
            m_RaidResult = GameObject.Find("ResultMainDefender(Clone)");
            // The 2P result is looked up and toggled only in co-op 2P mode.
            if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
            {
                m_Coop2PResult = GameObject.Find("ResultMain(Clone)");
            }
			m_GachaObject = GameObject.Find("GachaMenu(Clone)/SwipeParent");
			m_commonActivateTargets = new List<GameObject>();
			m_commonActivateTargets.Add(GameObject.Find("GUIManager/MissionManager(Clone)/MissionWindow(Clone)/Object"));
			m_commonActivateTargets.Add(GameObject.Find("GUIManager/MissionManager(Clone)/MissionWindow(Clone)/shadow"));
			m_commonActivateTargets.Add(GameObject.Find("Window/QuestList"));
			m_commonActivateTargets.Add(GameObject.Find("Stage(Clone)/StageManager/QuestList"));
            m_commonActivateTargets.Add(GameObject.Find("GuildManager/PvnOlyRuleRanking(Clone)"));
            // The guild background's renderer state is saved once so ResetActive can restore it.
            m_PvnBG = GameObject.Find("GuildManager/BG");
            // A missing guild background skips the renderer read but is still added to the common
            // list as null.
            if (m_PvnBG != null)
            {
                m_PvnBG_MeshRendererEnabled = m_PvnBG.GetComponent<MeshRenderer>().enabled;
            }
            // The common list is also reactivated and cleared in ResetActive.
            m_commonActivateTargets.Add(m_PvnBG);

			m_GachaResult = new List<GameObject>();
			m_GachaResult.Add(GameObject.Find("GachaResult_10Card(Clone)/BackButton"));
			m_GachaResult.Add(GameObject.Find("GachaResult_10Card(Clone)/IconCtrl"));

            // レイドエリア関連
            m_RaidAreaObject = new List<GameObject>();
            m_RaidAreaObject.Add(GameObject.Find("GUIManager/RaidAreaManager/RaidArea(Clone)"));
            m_RaidAreaObject.Add(GameObject.Find("GUIManager/RaidAreaManager/RaidAreaRoomList(Clone)/BackButton"));
            m_RaidAreaObject.Add(GameObject.Find("GUIManager/RaidAreaManager/RaidAreaRoomList(Clone)/TeamListBG"));
            m_RaidAreaObject.Add(GameObject.Find("GUIManager/RaidAreaManager/RaidAreaRoomList(Clone)/RoomListManager/HelperTitle"));
            m_RaidAreaObject.Add(GameObject.Find("GUIManager/RaidAreaManager/RaidAreaRoomList(Clone)/RoomListManager/FilterBtn"));
            m_RaidAreaObject.Add(GameObject.Find("GUIManager/RaidAreaManager/RaidAreaRoomList(Clone)/RoomListManager/RoomList"));
            m_RaidAreaObject.Add(GameObject.Find("GUIManager/RaidAreaManager/RaidAreaRoomList(Clone)/RoomListManager/Text"));
            m_RaidAreaObject.Add(GameObject.Find("GUIManager/RaidAreaManager/RaidAreaRoomList(Clone)/TitelBG"));

            // Later calls skip the lookups and reuse the cached references.
            isFirstAccess = false;
        }
        

        // カードボタン
        if (m_CardDeck != null)
        {
            // With the deck window present the galactic camera depth is set to -1 before the
            // window is toggled.
            m_LegendGalacticBG.SetCameraDepth(-1);
            m_CardDeck.SetActive(flag);
        }

        // Card-management windows are toggled one by one; each null check covers windows not
        // present in the current scene.
        SetActiveWithNullCheck(m_MixCardWindow, flag);
        SetActiveWithNullCheck(m_SellCardWindow, flag);
        SetActiveWithNullCheck(m_EvolCardWindow, flag);
        SetActiveWithNullCheck(m_WarehouseWindow, flag);
        SetActiveWithNullCheck(m_DecompoCardWindow, flag);
        SetActiveWithNullCheck(m_MaterialBoxWindow, flag);
        SetActiveWithNullCheck(m_GoldDungeonMap, flag);
        SetActiveWithNullCheck(m_CardExchangeWindow, flag);

        SetActiveWithNullCheck(m_GachaMenuNew, flag);

        // Prize box result entries are toggled by index.
        int n, length;
        length = m_PrizeBoxResult.Count;
        for (n = 0; n < length; ++ n)
        {
            SetActiveWithNullCheck(m_PrizeBoxResult[n], flag);
        }

        

        // Top and bottom menus and the scene-specific groups are toggled.
        SetActiveWithNullCheck(m_BottomUI, flag);
        SetActiveWithNullCheck(m_TopUI, flag);
        foreach (var obj in m_PictBookBgObject)
        {
            SetActiveWithNullCheck(obj, flag);
        }
        foreach (var obj in m_RaidRoomObject)
        {
            SetActiveWithNullCheck(obj, flag);
        }
        SetActiveWithNullCheck(m_RaidResult, flag);
        // The co-op 2P result is toggled only in co-op 2P mode, matching its lookup.
        if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
        {
            SetActiveWithNullCheck(m_Coop2PResult, flag);
        }

        // Helper
        if (m_HelperList != null)
        {
            // The helper list and its scroll knob are toggled together.
            m_HelperList.SetActive(flag);
            if (m_HelperListKnob != null)
            {
                m_HelperListKnob.SetActive(flag);
            }
            // Camera depth becomes 0 only when the helper list exists and the event item shop does
            // not.
            if (m_EventItemShop == null)
            {
                m_LegendGalacticBG.SetCameraDepth(0);
            }
        }

		SetActiveWithNullCheck( m_GachaObject, flag );
		foreach( var obj in m_GachaResult )
		{
			SetActiveWithNullCheck( obj, flag );
		}
        foreach (var obj in m_RaidAreaObject)
        {
			SetActiveWithNullCheck( obj, flag );
        }
        foreach (var obj in m_commonActivateTargets)
        {
			SetActiveWithNullCheck( obj, flag );
        }

		SetActiveWithNullCheck( m_Shadow, flag );
		SetActiveWithNullCheck( m_FriendMain, flag );
		SetActiveWithNullCheck( m_FadeUI, flag );
		SetActiveWithNullCheck( m_Profile_Object, flag );

        // The phone-type fill-in area is toggled with the rest of the UI.
        EL_Singleton<PhoneTypeAdjustManager>.GetInstance().SetFillInBlankActive(flag);
    }

    /// <summary>
    /// The != null test also treats destroyed Unity objects as null, so objects removed since the
    /// lookup are skipped.
    /// </summary>
    private void SetActiveWithNullCheck(GameObject obj, bool flag)
    {
        if (obj != null)
        {
            obj.SetActive(flag);
        }
    }

    /// <summary>
    /// Undoes everything the advanced mode and voice playback changed in the scene: raises
    /// OnLegendActive(false), releases card voices, reactivates every cached object, clears the
    /// lists, restores the guild renderer, refreshes deck arrows, fades BGM back and disables the
    /// zoom colliders. Runs from CloseAction and before paging to another card.
    /// </summary>
    private void ResetActive()
    {
        // Listeners are told the advanced mode is off even if it was never on.
        OnLegendActive(false);
        // カードのボイスを開放
        CardVoiceManager cvMgr = EL_Singleton<CardVoiceManager>.GetInstance();
        // All card voices and reservations are released because the view is closing or moving on.
        if (cvMgr != null)
        {
            cvMgr.ReleaseCardVoiceAll();
            cvMgr.ReleaseReserveCardVoiceAll();
        }

        // Every cached object is switched on; null ones are skipped.
        SetActiveWithNullCheck(m_CardDeck, true);
        SetActiveWithNullCheck(m_MixCardWindow, true);
        SetActiveWithNullCheck(m_SellCardWindow, true);
        SetActiveWithNullCheck(m_EvolCardWindow, true);
        SetActiveWithNullCheck(m_WarehouseWindow, true);
        SetActiveWithNullCheck(m_DecompoCardWindow, true);
        SetActiveWithNullCheck(m_MaterialBoxWindow, true);
        SetActiveWithNullCheck(m_GoldDungeonMap, true);
        SetActiveWithNullCheck(m_CardExchangeWindow, true);
        SetActiveWithNullCheck(m_GachaMenuNew, true);
        // Lists are checked for null because they are created only by EnableGalatcticBG, which
        // never runs for rarities below 11.
        if( m_PrizeBoxResult != null )
		{
            foreach (var obj in m_PrizeBoxResult)
            {
                SetActiveWithNullCheck(obj, true);
            }
			// Each list is cleared after reactivation.
			m_PrizeBoxResult.Clear();
		}
        SetActiveWithNullCheck(m_HelperList, true);
        SetActiveWithNullCheck(m_HelperListKnob, true);
        SetActiveWithNullCheck(m_GachaObject, true);
        SetActiveWithNullCheck(m_BottomUI, true);
        SetActiveWithNullCheck(m_TopUI, true);
        SetActiveWithNullCheck(m_FriendMain, true);
        SetActiveWithNullCheck(m_FadeUI, true);
        SetActiveWithNullCheck(m_Profile_Object, true);
        SetActiveWithNullCheck(m_Shadow, true);
        if (m_PictBookBgObject != null)
        {
            foreach (var obj in m_PictBookBgObject)
            {
                SetActiveWithNullCheck(obj, true);
            }
            m_PictBookBgObject.Clear();
        }
        if (m_RaidRoomObject != null)
        {
            foreach (var obj in m_RaidRoomObject)
            {
                SetActiveWithNullCheck(obj, true);
            }
            m_RaidRoomObject.Clear();
        }
		if( m_GachaResult != null )
		{
            foreach (var obj in m_GachaResult)
            {
                SetActiveWithNullCheck(obj, true);
            }
			m_GachaResult.Clear();
		}
        SetActiveWithNullCheck(m_RaidResult, true);
        if (EL_Singleton<GameManager>.GetInstance().IsCoop2P())
        {
            SetActiveWithNullCheck(m_Coop2PResult, true);
        }
        if (m_RaidAreaObject != null)
        {
            foreach (var obj in m_RaidAreaObject)
            {
                SetActiveWithNullCheck(obj, true);
            }
            m_RaidAreaObject.Clear();
		}
		if( m_commonActivateTargets != null )
		{
			foreach( var obj in m_commonActivateTargets )
			{
				SetActiveWithNullCheck( obj, true );
			}
			m_commonActivateTargets.Clear();
		}
        // The guild background renderer returns to the state saved at lookup time.
        if (m_PvnBG != null)
        {
            m_PvnBG.GetComponent<MeshRenderer>().enabled = m_PvnBG_MeshRendererEnabled;
        }

        // A deck selector, when present, has its arrows refreshed.
        if (m_DeckSelector != null)
        {
            m_DeckSelector.SetArrow();
        }
        
        // Fades BGM to the volume SoundManager reports over 0.5 s, which undoes the lowering done
        // by OnPressedPlayVoice.
        float volumeBGM = EL_Singleton<SoundManager>.GetInstance().GetBGMVolume();
        EL_Singleton<SoundManager>.GetInstance().ChangeBGMVolumeWithFade(volumeBGM, 0.5f);

        //ゼロポイントオフ
        m_zoomButton_L.collider.enabled = false;
        // Zoom button colliders are disabled so the zoom mode cannot start while the view is going
        // away.
        m_zoomButton_SS.collider.enabled = false;

        // The fill-in area is shown again.
        EL_Singleton<PhoneTypeAdjustManager>.GetInstance().SetFillInBlankActive(true);
    }

    /// <summary>
    /// Turns every input collider of the view on or off together, used to block input while
    /// animations run. The advanced button switch, card hit, swipe area, arrow buttons, status UI
    /// buttons, both skill buttons, every UI controller's touch and both zoom buttons follow the
    /// flag.
    /// </summary>
    public void SwitchCollider(bool flag)
    {
        // The advanced button manager's switch button is toggled even when the default manager is
        // the one in use.
        m_AdvancedSpSkillButtonUIMan.SetColliderActiveSwichButton(flag);
        m_viewCardHit.GetComponent<BoxCollider>().enabled = flag;
        m_swipeCollider.GetComponent<BoxCollider>().enabled = flag;
        // Arrow buttons are found by child name "Button" and skipped when missing.
        Transform t = m_arrowLeft.transform.FindChild("Button");
        if (t != null)
        {
            t.GetComponent<BoxCollider>().enabled = flag;
        }
        t = m_arrowRight.transform.FindChild("Button");
        if (t != null)
        {
            t.GetComponent<BoxCollider>().enabled = flag;
        }

        // Status UI buttons are toggled only once GenerateStatusUI has created the status UI.
        if (m_statusUI != null)
        {
            m_statusUI.IsEnabledButtonCollider = flag;
        }

        m_ButtonAnswerSkill.collider.enabled = flag;
        m_ButtonSpecialSkill.collider.enabled = flag;

        // Controller touch follows the flag through the full controller list, which includes the
        // parameter widgets.
        if (flag)
        {
            EnableAllUIControllers();
        }
        else
        {
            DisableAllUIControllers();
        }

        // Zoom colliders follow the flag even while the zoom buttons are hidden.
        m_zoomButton_L.collider.enabled = flag;
        m_zoomButton_SS.collider.enabled = flag;
    }

	/// <summary>
	/// Toggles the favourite mark for this card and keeps the main and mask button sets in step.
	/// </summary>
	private void OnFavorite(EX2D_Button button)
	{
		// On the first favourite ever, the one-time flag is recorded, the card becomes a favourite
		// and an attention dialog explains it.
		if (EL_Singleton<PlayersStatus>.GetInstance().chkFirstFavorite())
		{
			EL_Singleton<PlayersStatus>.GetInstance().setFirstFavorite();

			// The first-time path always sets favourite to true, whatever the card's current
			// state.
			m_SelectedButtonUIMan.setFavoriteButton(true);
			m_Mask_ButtonUIMan.setFavoriteButton(true);
			EL_Singleton<EditCardManager>.GetInstance().SetFavorite(m_cardNo, true);
			Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK ,null ,GameString.GetString("CARD_FAVORITE_ATTENTION"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
		}
		else
		{
			// Afterwards the current state is read by unique id and inverted.
			long uid = EL_Singleton<EditCardManager>.GetInstance().GetId(m_cardNo);
			// A card already in the favourite list is unmarked; otherwise it is marked.
			if (EL_Singleton<PlayersStatus>.GetInstance().chkFavoriteCard(uid))
			{
				m_SelectedButtonUIMan.setFavoriteButton(false);
				m_Mask_ButtonUIMan.setFavoriteButton(false);
				EL_Singleton<EditCardManager>.GetInstance().SetFavorite(m_cardNo, false);
			}
			else
			{
				m_SelectedButtonUIMan.setFavoriteButton(true);
				m_Mask_ButtonUIMan.setFavoriteButton(true);
				EL_Singleton<EditCardManager>.GetInstance().SetFavorite(m_cardNo, true);
			}
		}
	}


	/// <summary>
	/// Closes with result 1, which the caller can tell apart from a plain close (0).
	/// </summary>
	private void OnButtonSelect()
	{
		CloseAction(1);
	}

	/// <summary>
	/// Opens the ex-awake info dialog. It refuses while any of the three dialogs is open or the
	/// view is closing, and when the card has no ex-awake slots.
	/// </summary>
	private void OnButtonExAwake()
	{
		// m_isClose is checked here and in ChangePlusView, but not in OnButtonAwake.
		if (IsOpeningAwakeInfoDialog || IsOpeningExAwakeInfoDialog || IsOpeningManaRestDialog || m_isClose)
		{
			return;
		}

        SetupInfo info = GetSetupInfo;
        // Zero or negative slot counts mean there is nothing to show.
        if(null == info || 0>= info.exceedAwakeSkillSlotNum)
        {
            return;
        }

        // The flag is set before the dialog opens so a second tap is rejected.
        m_openExAwakeInfoDialog = true;

		// An existing dialog is reused; otherwise a new one is instantiated from its prefab.
		m_exAwakeInfoDialog = m_exAwakeInfoDialog ?? ((GameObject)Instantiate(Resources.Load("Prefabs/Card/ExAwakeInfoDialog"))).GetComponent<CardExAwakeInfoDialog>();

		// The dialog is attached to the GUI controller's transform at the default detail position.
		m_exAwakeInfoDialog.Initalize(EL_Singleton<EX2D_GUIController>.I.transform, DEFAULT_POSITION_DETAIL_DIALOG);
		Transform trm = m_exAwakeInfoDialog.transform;
        
        // Picture book, follower and event reward views push the dialog 100 further toward
        // negative z.
        if (m_type == TYPE.PICTBOOK || m_type == TYPE.FOLLOWER_DETAIL || m_type == TYPE.EVENTREWARD)
        {
            trm.localPosition = trm.localPosition - new Vector3(0.0f, 0.0f, 100f);
        }


		// The card hit button is disabled while the dialog is open; the close callback below
		// re-enables it.
		m_viewCardHit.GetComponent<EX2D_Button>().ButtonEnable = false;

		// The close callback notifies the listener, drops the dialog reference and clears the open
		// flag.
		m_exAwakeInfoDialog.Open(info, delegate()
		{
			if(m_onCloseExAwakeDialog != null) m_onCloseExAwakeDialog();
			m_exAwakeInfoDialog = null;
			m_openExAwakeInfoDialog = false;
			m_viewCardHit.GetComponent<EX2D_Button>().ButtonEnable = true;
		});

		// The open notification fires after Open has been called.
		if( m_onOpenExAwakeDelegate != null )
		{
			m_onOpenExAwakeDelegate();
		}
	}

	/// <summary>
	/// Opens the awake skill dialog. It refuses while a dialog is open or the card has no awake
	/// skills; race 4 uses a separate item dialog, and every other race uses the reusable awake
	/// dialog in normal or advanced form.
	/// </summary>
	private void OnButtonAwake()
	{
		// Unlike the ex-awake handler, this check does not include m_isClose.
		if (IsOpeningAwakeInfoDialog || IsOpeningExAwakeInfoDialog || IsOpeningManaRestDialog)
		{
			return;
		}

		SetupInfo info = GetSetupInfo;
		// Null info, null skills or an empty skill array open nothing.
		if (info == null || info.awakeSkills == null || info.awakeSkills.Length <= 0)
		{
			return;
		}

		// Set before the dialog is created so repeated taps are rejected.
		m_openAwakeInfoDialog = true;

        CardExAwakeItemDialog commonAwakeDialog;
        // Race 4 gets a new item dialog every time; its close only clears the flag, and the open
        // and close notifications are not used for it.
        if (4 == info.race)
        {
            // The dialog prefab is instantiated and set up with the whole info.
            commonAwakeDialog = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/ExAwakeItemDialog"))).GetComponent<CardExAwakeItemDialog>();
            commonAwakeDialog.Setup(info);

            // Closing the item dialog allows the next awake tap.
            commonAwakeDialog.SetOnCloseCompleteAction(
                delegate()
                {
                    m_openAwakeInfoDialog = false;
                }
            );

            // Returns right after opening, so the onOpenAwakeDelegate notification at the end does
            // not fire for race 4.
            commonAwakeDialog.Open();

            return;
        }

        // For other races the dialog is reused when still referenced; the close callbacks set the
        // field to null so the next tap creates a fresh one.
        awakeDialog = awakeDialog ?? ((GameObject)Instantiate(Resources.Load("Prefabs/Card/AwakeInfoDialog"))).GetComponent<CardAwakeDialog>();

		awakeDialog.Initalize(EL_Singleton<EX2D_GUIController>.I.transform, DEFAULT_POSITION_DETAIL_DIALOG);
		Transform trm = awakeDialog.transform;
        
        // Offsets add up: a PICTBOOK view in the GOLD_DUNGEON scene moves the dialog 120 in total
        // toward negative z, and the tutorial adds another 50.
        if (m_type == TYPE.PICTBOOK || m_type == TYPE.FOLLOWER_DETAIL || m_type == TYPE.EVENTREWARD)
        {
            trm.localPosition = trm.localPosition - new Vector3(0.0f, 0.0f, 100f);
        }

        // The gold dungeon offset applies only when GameManager exists and reports that scene.
        if (null != EL_Singleton<GameManager>.GetInstance() && GameManager.SceneState.GOLD_DUNGEON == EL_Singleton<GameManager>.GetInstance().GetCurrentScene())
        {
            trm.localPosition = trm.localPosition - new Vector3(0.0f, 0.0f, 20f);
        }
        // Tutorial views push the dialog 50 further toward negative z.
        if (m_type == TYPE.TUTORIAL)
        {
            trm.localPosition = trm.localPosition - new Vector3(0.0f, 0.0f, 50f);
        }

        // The advanced mode shows advancedAwakeSkills with the card name, and its close callback
        // only notifies and resets.
        if (isLegendViewMode)
        {
            if (info.advancedAwakeSkills == null)
            {
                return;
            }

            SkillData[] origData = info.advancedAwakeSkills;
            int origLength = origData.Length;

            // Passes the array and its length; closing notifies the listener, clears the open flag
            // and drops the dialog reference.
            awakeDialog.Open(info.name, origData, origLength, delegate()
            {
                if (onCloseAwakeDelegate != null) onCloseAwakeDelegate();
                m_openAwakeInfoDialog = false;
                awakeDialog = null;
            });
        }
        else
        {
            if (info.awakeSkills == null)
            {
                return;
            }

            // The normal dialog has two callbacks: the first is an ordinary close, the second also
            // runs CloseAction and closes the whole view.
            awakeDialog.Open(info, delegate()
            {
                if (onCloseAwakeDelegate != null) onCloseAwakeDelegate();
                awakeDialog = null;
                m_openAwakeInfoDialog = false;
            }, delegate()
            {
                CloseAction();
                awakeDialog = null;
                m_openAwakeInfoDialog = false;
            });

        }

		
		// The open notification fires after either dialog has been told to open.
		if (onOpenAwakeDelegate != null)
		{
			onOpenAwakeDelegate();
		}

	}

    /// <summary>
    /// Each OnPressedX/OnReleasedX pair shares one tap rule: OnPressed records the press,
    /// OnReleased marks a tap when the finger moved under 40 units, a tap runs the button's action
    /// and a longer drag is handed to OnSwipe.
    /// </summary>
    private void OnPressedAwake(Vector3 pos)
    {
        OnPressed(pos);
    }

    /// <summary>
    /// A release after a drag of 40 units or more pages cards instead of opening the dialog.
    /// </summary>
    private void OnReleasedAwake(Vector3 pos)
    {
        this.OnReleased(pos);
        // m_isTouched is computed by OnReleased just above, so the order of these two calls
        // matters.
        if (m_isTouched)
        {
            OnButtonAwake();
        }
        else
        {
            OnSwipe();
        }
    }

    private void OnPressedExAwake(Vector3 pos)
    {
        OnPressed(pos);
    }

    /// <summary>
    /// Same tap-or-swipe rule for the ex-awake button.
    /// </summary>
    private void OnReleasedExAwake(Vector3 pos)
    {
        this.OnReleased(pos);
        if (m_isTouched)
        {
            OnButtonExAwake();
        }
        else
        {
            OnSwipe();
        }
    }

    /// <summary>
    /// Closes the view once: later calls return at once. It restores the scene, re-enables software
    /// reset, notifies the caller, then starts the close animations; the last animation started
    /// with EnableOnComplete destroys the GameObject through CloseAction_handler.
    /// </summary>
    private void CloseAction(int result = 0)
	{
		// m_isClose makes repeated closes from several buttons or dialog callbacks do nothing.
		if (m_isClose)
		{
			return;
		}

        // For rarity 11 and above, the parents of the card mesh and high image collapse to zero
        // scale immediately instead of animating.
        if (this.m_Info.rarity >= 11)
        {
            GameObject cardObj = ((cardStatusView_Card_Legend)this.newSS).GetCardMeshObject();
            cardObj.transform.parent.transform.localScale = Vector3.zero;

            GameObject cardBigHighObj = ((cardStatusView_Card_Legend)this.newSS).GetCardBigHighObject();
            cardBigHighObj.transform.parent.transform.localScale = Vector3.zero;
        }

		// Scene UI hidden by the advanced mode comes back before the close handler runs.
		this.ResetActive();
		// Pairs with DisableSoftwareReset in init.
		EL_Singleton<EX2D_GUIController>.I.EnableSoftwareReset();

		// The caller is notified before the animations, while the view still exists.
		if (onCloseCompleteDelegate != null)
		{
			onCloseCompleteDelegate(result);
		}

		// Card, character and magic circle start their own close tweens; each does nothing when
		// its object is absent or already off.
		CardClose();
		CharaClose();
		MahoujinClose();
		// The card hit area and all buttons are disabled so nothing can be tapped during the
		// close.
		m_viewCardHit.SetActive(false);
		m_SelectedButtonUIMan.AllButtonDisabled();


		// Below rarity 11, DaizaSet's close animation ends the view; the voice and SS zoom buttons
		// are hidden first.
		if (m_Info.rarity < 11)
		{
			// true here makes DaizaSet's shrink completion destroy the whole view.
			CloseAnimation(DaizaSet, true);
			IsActivePlayVoiceButton = false;
			IsActiveZoomModeButtonSS = false;
		}
		else
		{
			((cardStatusView_Card_Legend)newSS).AllParticleDeactive();
            ((cardStatusView_Card_Legend)newSS).SetCameraActive(false);
			// For rarity 11 and above the particles and card camera are turned off and several
			// parts shrink together; only newSS's shrink completion destroys the view.
			CloseAnimation(DaizaSet);
			CloseAnimation(m_BgImageRoot);
			CloseAnimation(m_Mask.gameObject);
            CloseAnimation(m_DefaultButtonUIMan.gameObject);
            CloseAnimation(m_AdvancedSpSkillButtonUIMan.gameObject);
			// The card object is the one that finishes the close.
			CloseAnimation(newSS.gameObject, true);
		}
		
		// Set last because CloseAnimation returns early once m_isClose is true, so setting it
		// earlier would cancel the animations above.
		m_isClose = true;
    }
	/// <summary>
	/// Ignored once the view is marked closed; otherwise starts a coroutine that shrinks the
	/// object.
	/// </summary>
	private void CloseAnimation(GameObject obj, bool EnableOnComplete = false)
	{
		// During CloseAction this check still passes, because m_isClose is set only after all
		// CloseAnimation calls.
		if (m_isClose)
		{
			return;
		}

        StartCoroutine(CloseAnimationWork(obj, EnableOnComplete));
    }
    /// <summary>
    /// Stops all tweens on the object, waits one frame so they are gone, then shrinks it to zero
    /// over 0.25 s.
    /// </summary>
    private IEnumerator CloseAnimationWork(GameObject obj, bool EnableOnComplete)
    {
        // Stopping first keeps earlier tweens from fighting the shrink.
        iTween.Stop(obj);
        // One frame lets iTween remove the stopped tweens before the new one is added.
        yield return null;
        // Only a call with EnableOnComplete names CloseAction_handler as the completion; the
        // others finish without a callback.
        iTween.ScaleTo(obj, iTween.Hash("scale", Vector3.zero, "islocal", true, "time", 0.25F, "easeType", iTween.EaseType.easeOutQuad, "oncomplete", !EnableOnComplete ? string.Empty : "CloseAction_handler", "oncompletetarget", gameObject));
        
    }
    /// <summary>
    /// Runs on this object when the final close tween completes.
    /// </summary>
    private void CloseAction_handler()
    {
        Close();
    }

	/// <summary>
	/// Shows the full-view mask layer for rarity 11 and above: copies the name, sets up mask
	/// buttons and favourites, disables the advanced buttons, hides the status UI, and shows the L
	/// zoom button and the mask voice button when allowed.
	/// </summary>
	public void OnMaskEnable()
	{
		// Lower rarities have no mask layer, so nothing changes for them.
		if (m_Info.rarity < 11)
		{
			return;
		}
		// The mask name mirrors the main name text.
		m_Mask_Name.Text = text_Name.Text;
		m_Mask_ButtonUIMan.AllButtonSetActiveByType(m_type);
		CheckFavoriteButtonActivate();
		m_AdvancedSpSkillButtonUIMan.AllButtonDisabled();

        // The status UI is hidden while the mask is visible; OnMaskDisabled shows it again.
        StatusUI.gameObject.SetActive(false);
        m_Mask.gameObject.SetActive(true);

        // The L zoom button appears only with high-quality textures enabled, as its setter
        // enforces.
        IsActiveZoomModeButtonL = true;

		// The voice conditions match CharaInitEnd, but apply to the mask voice button.
		if (m_Info.m_isShowVoiceButton && m_Info.m_characterVoiceName != null && CheckShowDetailButton())
		{
			IsActiveMaskPlayVoiceButton = true;
		}
		else
		{
			IsActiveMaskPlayVoiceButton = false;
		}

	}
	/// <summary>
	/// Runs for every rarity: re-enables the advanced buttons for the type, refreshes favourites,
	/// hides the mask and shows the status UI.
	/// </summary>
	public void OnMaskDisabled()
	{
		// Undoes AllButtonDisabled from OnMaskEnable.
		m_AdvancedSpSkillButtonUIMan.AllButtonSetActiveByType(m_type);
		CheckFavoriteButtonActivate();

        m_Mask.gameObject.SetActive(false);
		StatusUI.gameObject.SetActive(true);
	}
	/// <summary>
	/// Shows or hides the favourite buttons on both button sets, and only for NORMAL views.
	/// </summary>
	public void CheckFavoriteButtonActivate()
	{
		// Other view types leave the favourite buttons as the button managers set them.
		if (m_type != TYPE.NORMAL)
		{
			return;
		}

		int cardId = 0;
		// cardId is looked up only when the unique id is 0; with a non-zero id it is passed as 0.
		long uid = EL_Singleton<EditCardManager>.GetInstance().GetId(m_Info.cardNo);
		if (uid == 0)
		{
			cardId = EL_Singleton<EditCardManager>.GetInstance().GetCardId(m_Info.cardNo);
		}

		// When hidden, both close buttons are centred to fill the gap.
		if (checkHideFavorite(cardId, uid))
		{
			m_SelectedButtonUIMan.SetActiveFavoriteButton(false);
			m_Mask_ButtonUIMan.SetActiveFavoriteButton(false);
			m_SelectedButtonUIMan.CenteringCloseButton();
			m_Mask_ButtonUIMan.CenteringCloseButton();
		}
		else
		{
			m_SelectedButtonUIMan.SetActiveFavoriteButton(true);
			// The favourite mark reflects the card's current favourite state.
			m_SelectedButtonUIMan.setFavoriteButton(EL_Singleton<EditCardManager>.GetInstance().IsFavorite(m_Info.cardNo));
			m_Mask_ButtonUIMan.SetActiveFavoriteButton(true);
			m_Mask_ButtonUIMan.setFavoriteButton(EL_Singleton<EditCardManager>.GetInstance().IsFavorite(m_Info.cardNo));
		}
	}

	/// <summary>
	/// Measures a sprite font and returns twice m_MinX from CalculateSize; the other outputs are
	/// discarded.
	/// </summary>
	private float GetSpriteFontWidth(exSpriteFont spriteFont)
	{
		float[] m_arrangedTextsOffsetX, m_arrangedTextsWidth;
		float m_MinX, m_MinY, m_MaxX, m_MaxY;

		spriteFont.CalculateSize(out m_arrangedTextsOffsetX, out m_arrangedTextsWidth, out m_MinX, out m_MinY, out m_MaxX, out m_MaxY);
		// Only the minimum x of the measured text is used.
		return m_MinX * 2.0f;
	}
	/// <summary>
	/// Lays objects out side by side, centred on x = 0, each at the middle of its slot with a fixed
	/// gap. Widths 30 and 50 with a gap of 2 give a total of 82, so the first object is placed at
	/// -26 and the second at 16.
	/// </summary>
	private void CenteringObjects(GameObject[] objects, float[] widths, float space)
	{
        // Mismatched array lengths leave every object where it is.
        if(objects.Length != widths.Length)
        {
            return;
        }
        // Starting at minus the gap means n widths get only n-1 gaps.
        float totalWidth = -space;
        foreach (float width in widths)
        {
            totalWidth += width;
            totalWidth += space;
        }
        // The row starts half the total width left of centre.
        float position = -totalWidth / 2.0f;
        for (int i = 0 ; i < objects.Length ; ++ i)
        {
            GameObject obj = objects[i];
            float width = widths[i];
            Vector3 pos = obj.transform.localPosition;
            // Each object's centre sits half its width past the running edge; only x changes.
            pos.x = position + width / 2.0f;
            obj.transform.localPosition = pos;
            position += width + space;
        }
	}
	/// <summary>
	/// Shows the answer skill in an OK dialog, using the advanced name and detail in the advanced
	/// mode.
	/// </summary>
	private void OnViewAnswerSkill()
	{
		Instantiate(Resources.Load("Prefabs/System/Dialog/DialogBasic"));
		// The advanced mode uses the advanced answer skill fields and the normal mode skill_1.
		if (isLegendViewMode)
		{
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, m_Info.AdvancedAnswerSkillName, m_Info.AdvancedAnswerSkillDetail, true);
		}
		else
		{
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, m_Info.skill_1, m_Info.skill_1_detail, true);
		}
	}

	private void OnPressedAS(Vector3 pos)
	{
		OnPressed(pos);
	}

	/// <summary>
	/// A tap on the answer skill shows the update dialog when the current mode's version flag is
	/// off, and the skill text otherwise.
	/// </summary>
	private void OnReleasedAS(Vector3 pos)
	{
		OnReleased(pos);
		// Non-taps fall through to paging.
		if (m_isTouched)
		{
            // Decided per mode by the helper below.
            if (isAnswerSkillRequiredUpdateAppVersion())
            {
                ShowUpdateVersionDialog();
            }
            else
            {
                OnViewAnswerSkill();
            }
		}
		else
		{
			OnSwipe();
		}
	}

	/// <summary>
	/// Shows the special skill in an OK dialog; when a timing value is positive, the detail is
	/// formatted with it through "CARD_SKILL_DESCRIPTION".
	/// </summary>
	private void OnViewSpecialSkill()
	{
		Instantiate(Resources.Load("Prefabs/System/Dialog/DialogBasic"));
		if (!isLegendViewMode)
		{
			// A timing of 0 or less shows the raw detail; a positive timing fills the format with
			// the detail and timing.
			string detail = (m_Info.skill_2_timing <= 0) ? m_Info.skill_2_detail : string.Format(GameString.GetString("CARD_SKILL_DESCRIPTION"), m_Info.skill_2_detail, m_Info.skill_2_timing, true);
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, m_Info.skill_2, detail, true);
		}
		else
		{
			string detail = (m_Info.adSpSkill_timing <= 0) ? m_Info.AdvancedSkillDetail : string.Format(GameString.GetString("CARD_SKILL_DESCRIPTION"), m_Info.AdvancedSkillDetail, m_Info.adSpSkill_timing);
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, m_Info.AdvancedSkillName, detail, true);
		}
	}

	private void OnPressedSS(Vector3 pos)
	{
		OnPressed(pos);
	}

	/// <summary>
	/// Same tap rule and version check as the answer skill, for the special skill.
	/// </summary>
	private void OnReleasedSS(Vector3 pos)
	{
		OnReleased(pos);
		if (m_isTouched)
		{
            if (isSpSkillRequiredUpdateAppVersion())
            {
                this.ShowUpdateVersionDialog();
            }
            else
            {
                this.OnViewSpecialSkill();
            }
		}
		else
		{
			OnSwipe();
		}
	}

    /// <summary>
    /// True when the answer skill's version flag for the current mode is false.
    /// </summary>
    private bool isAnswerSkillRequiredUpdateAppVersion()
    {
        // The normal mode checks m_isEnableVersionAS and the advanced mode m_isEnableVersionAdvAS.
        return (!isLegendViewMode && !m_isEnableVersionAS) || (isLegendViewMode && !m_isEnableVersionAdvAS);
    }

    /// <summary>
    /// Same rule for the special skill, with the SS and AdvSS flags.
    /// </summary>
    private bool isSpSkillRequiredUpdateAppVersion()
    {
        return (!isLegendViewMode && !m_isEnableVersionSS) || (isLegendViewMode && !m_isEnableVersionAdvSS);
    }

    private void OnPressedPlus(Vector3 pos)
    {
        OnPressed(pos);
    }

    /// <summary>
    /// A tap on the plus badge opens the mana reset flow; a drag pages cards.
    /// </summary>
    private void OnReleasedPlus(Vector3 pos)
    {
        this.OnReleased(pos);
        if (this.m_isTouched)
        {
            this.ChangePlusView();
        }
        else
        {
            OnSwipe();
        }
    }

	/// <summary>
	/// Opens the mana reset dialog after a chain of checks: no other dialog and no close in
	/// progress, the feature enabled, a visible positive plus badge, a card scene, a view that
	/// allows editing, and a card that qualifies.
	/// </summary>
	private void ChangePlusView()
	{
		// Any open dialog or a closing view blocks the reset.
		if (IsOpeningAwakeInfoDialog || IsOpeningExAwakeInfoDialog || IsOpeningManaRestDialog || m_isClose)
		{
			return;
		}
        
        // The reset feature can be turned off for the player.
        if (!EL_Singleton<PlayersStatus>.GetInstance().getIsEnableManaReset())
        {
            return;
        }

        SetupInfo info = GetSetupInfo;

        // The badge must be shown and its value positive; this is the same sum SetupManaPlus uses.
        if (null == info || !(m_plusStatus.activeSelf) || (info.plusStatus + info.manaPlusLimit) <= 0)
        {
            return;
        }

        // Only the CARD_DECK and CARD_MAIN scenes allow the reset.
        GameManager.SceneState currentScene = EL_Singleton<GameManager>.GetInstance().GetCurrentScene();
        if (currentScene != GameManager.SceneState.CARD_DECK && currentScene != GameManager.SceneState.CARD_MAIN)
        {
            return;
        }

        EditCardManager editCardMgr = EL_Singleton<EditCardManager>.GetInstance();
        // A view-only status view never offers the reset.
        if ((null != editCardMgr) && (EditCardManager.CardViewType.ONLY_VIEW == editCardMgr.statusViewType ))
        {
            return;
        }

        string dialogText;
        // Race 5, card id 3714 and material-box cards are refused with an error dialog.
        if ((5 == info.m_userDeckData.race) || (3714 == info.m_userDeckData.cardId) || (true == info.isMaterialBoxCard))
        {
            // マナ目覚め対象として選択出来ないカードです。
            dialogText = GameString.GetString("CARD_MANA_RESET_ERR_TARGET");
            ShowManaRestErrDialog(dialogText);
            return;
        }


        // In the MIX category, base cards, material cards and already selected cards are refused.
        MixCardScene mixCardScene = null;
        string text;

        // The mix scene is looked up only in the MIX category, and a missing scene aborts
        // silently.
        if (editCardMgr.CurrentCategory == EditCardManager.Category.MIX)
        {
            mixCardScene   = EL_Singleton<MixCardScene>.GetInstance();
            if (null == mixCardScene)
            {
                return;
            }
            // Any of the three conditions shows the selected-card error instead.
            if (mixCardScene.IsBaseCard(info.m_userDeckData) || mixCardScene.IsMaterialCard(info.m_userDeckData) || info.isSelected)
            {//ベースカードと素材カードは目覚めリセット出来ません。
                text = GameString.GetString("CARD_MANA_RESET_ERR_SELCETED");
                ShowManaRestErrDialog(text);
                return;
            }
        }

        // 開いている間は他をタッチ出来ないように
        m_viewCardHit.GetComponent<EX2D_Button>().ButtonEnable = false;

        // The flag keeps the other dialogs from opening while this one is up.
        m_openManaRestDialog = true;

        // A new reset dialog is created from its prefab each time.
        CardManaResetDialog manaResetDialog = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardManaResetDialog"))).GetComponent<CardManaResetDialog>();
        if (null != manaResetDialog)
        {
            // Closing clears the flag; a completed reset closes the whole view, while a cancel
            // re-enables the card hit button.
            manaResetDialog.Initalize(info, delegate(bool isResetMana) {
                m_openManaRestDialog = false;
                // After a reset the shown values are out of date, so the view closes rather than
                // refreshing.
                if (isResetMana)
                {
                    this.CloseAction();
                }
                else
                {
                    m_viewCardHit.GetComponent<EX2D_Button>().ButtonEnable = true;
                }
            });
        }

        manaResetDialog.Open();

        // The decide sound plays after the dialog opens.
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
    }

    /// <summary>
    /// Shows an OK dialog titled with the mana reset title and the given message, with the decide
    /// sound, destroyed automatically on close.
    /// </summary>
    private void ShowManaRestErrDialog(string errMsg)
    {
        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);

        string title = GameString.GetString("CARD_MANA_RESET_TITLE");
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, title, errMsg);
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);

    }

    /// <summary>
    /// Receives the level field's swipe vector and pages cards: a movement of more than 40 to the
    /// right goes back, more than 40 to the left goes forward, anything smaller does nothing.
    /// </summary>
    private void OnSwipeCallback(Vector3 moveVector)
    {
        // The threshold matches the tap distance used by OnReleased and OnSwipe.
        if (moveVector.x > 40f)
        {
            this.MovePrev();
        }
        else if (moveVector.x < -40f)
        {
            this.MoveNext();
        }
    }

    /// <summary>
    /// Shows cost, level and experience for the card in an OK dialog, choosing between two formats
    /// depending on whether maximum experience data exists.
    /// </summary>
    private void OnPressedLevelField()
    {
        // Without info no dialog is created.
        if (null == this.GetSetupInfo)
        {
            return;
        }

        // 詳細を表示
        Instantiate(Resources.Load("Prefabs/System/Dialog"));

        // A card at or above its level cap shows "---" in place of the next and remaining
        // experience; level 50 of 50 counts as complete.
        bool isLvUpComplete = (this.GetSetupInfo.lv_now >= this.GetSetupInfo.lv_max);

        // -1はMAX値
        if (this.GetSetupInfo.exp_req_max != -1)
        {
            // Six values fill "CARD_EXT_DETAIL"; experience numbers are shown with thousands
            // separators, so 12345 appears as "12,345".
            string detail = string.Format(
                GameString.GetString("CARD_EXT_DETAIL"),
                this.GetSetupInfo.cost,
                this.GetSetupInfo.lv_now,
                this.GetSetupInfo.lv_max,
                this.GetSetupInfo.exp_now.ToString("#,0"),
                //次の合成に必要な経験値
                (!isLvUpComplete) ? this.GetSetupInfo.exp_next.ToString("#,0") : MAX_LEVEL_EXP_VIEW,
                (!isLvUpComplete) ? this.GetSetupInfo.exp_req_max.ToString("#,0") : MAX_LEVEL_EXP_VIEW
                );
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, this.GetSetupInfo.name, detail);
        }
        else
        {
            // 最大経験値データが無い場合
            string detail = string.Format(
                GameString.GetString("CARD_EXT_DETAIL_OLD"),
                this.GetSetupInfo.cost,
                this.GetSetupInfo.lv_now,
                this.GetSetupInfo.lv_max,
                this.GetSetupInfo.exp_now.ToString("#,0"),
                //次の合成に必要な経験値
                (!isLvUpComplete) ? this.GetSetupInfo.exp_next.ToString("#,0") : MAX_LEVEL_EXP_VIEW
                );
            // The older format has no total-required value and takes five arguments.
            EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, this.GetSetupInfo.name, detail);
        }
    }

    private void OnPressedFullView(Vector3 pos)
    {
        this.OnPressed(pos);
    }

    /// <summary>
    /// A tap on the card toggles full view; a drag pages cards.
    /// </summary>
    private void OnReleasedFullView(Vector3 pos)
    {
        this.OnReleased(pos);

        // OnButtonFullView is called with a null button, which it does not use.
        if (this.m_isTouched)
        {
            this.OnButtonFullView(null);
        }
        else
        {
            OnSwipe();
        }
    }


    private void OnPressedNext(Vector3 pos)
    {
        OnPressed(pos);
    }

    /// <summary>
    /// A tap on the right arrow pages forward and a drag falls back to swipe paging.
    /// </summary>
    private void OnReleasedNext(Vector3 pos)
    {
        this.OnReleased(pos);
        if (this.m_isTouched)
        {
            this.MoveNext();
        }
        else
        {
            OnSwipe();
        }
    }

    private void OnPressedPrev(Vector3 pos)
    {
        OnPressed(pos);
    }

    /// <summary>
    /// A tap on the left arrow pages back.
    /// </summary>
    private void OnReleasedPrev(Vector3 pos)
    {
        this.OnReleased(pos);

        if (this.m_isTouched)
        {
            this.MovePrev();
        }
        else
        {
            OnSwipe();
        }
    }

    private void OnPressedSwipe(Vector3 pos)
    {
        OnPressed(pos);
    }
    

    /// <summary>
    /// The swipe area has no tap action, so every release goes to OnSwipe, which itself ignores
    /// taps.
    /// </summary>
    private void OnReleasedSwipe(Vector3 pos)
    {
        OnReleased(pos);
        // A short tap ends inside OnSwipe without paging.
        this.OnSwipe();
    }


    /// <summary>
    /// Pages cards from the drag delta left by OnReleased: a release 60 to the right of the press
    /// gives x = 60 and MovePrev, and -60 gives MoveNext. A diagonal drag of (30, 30) is over the
    /// tap distance but under the x threshold, so nothing happens.
    /// </summary>
    private void OnSwipe()
    {
        // Taps never page.
        if (this.m_isTouched)
        {
            return;
        }
        // The 40 limit applies to x alone; vertical drags never page.
        if (this.m_movePos.x > 40f)
        {
            this.MovePrev();
        }
        else if (this.m_movePos.x < -40f)
        {
            this.MoveNext();
        }
    }
    /// <summary>
    /// Shown in place of experience values once the card is at its level cap.
    /// </summary>
    private const string MAX_LEVEL_EXP_VIEW = "---";
    /// <summary>
    /// Moves to the next card through the callback in SetupInfo; when isNext is set, touch is
    /// disabled and the scene UI restored first. The callback runs even when isNext is false, so
    /// the owner decides what that means.
    /// </summary>
    private void MoveNext()
    {
        // Without a next callback nothing happens.
        if (null != m_Info.onNext)
        {
            // Page moves reset the scene UI so the next card's view starts from a clean scene.
            if (m_Info.isNext)
            {
                // ページ移動する場合は、カラダの上にくっ付いているUIを無効にする。
                // ページ移動しない場合は、Black Element等の各クラスで制御するように。
                this.DisableAllUIControllers();
                this.ResetActive();
            }

            // The owner handles the actual card change.
            m_Info.onNext();
        }
    }

    /// <summary>
    /// Mirror of MoveNext using onPrev and isPrev.
    /// </summary>
    private void MovePrev()
    {
        if (null != m_Info.onPrev)
        {
            if (m_Info.isPrev)
            {
                // ページ移動する場合は、カラダの上にくっ付いているUIを無効にする。
                // ページ移動しない場合は、Black Element等の各クラスで制御するように。
                this.DisableAllUIControllers();
                this.ResetActive();
            }

            // Called after the reset, matching MoveNext.
            m_Info.onPrev();
        }
    }

    /// <summary>
    /// Starts a gesture: marks pressed, clears the tap flag and stores the absolute press position
    /// for OnReleased to subtract.
    /// </summary>
    private void OnPressed(Vector3 pos)
    {
        m_isPressed = true;
        m_isTouched = false;

        // m_movePos holds a position here and a delta after OnReleased.
        this.m_movePos = pos;
    }

    /// <summary>
    /// Ends a gesture: turns m_movePos into the release-minus-press delta and marks a tap when its
    /// length on the x–y plane is under 40.
    /// </summary>
    private void OnReleased(Vector3 pos)
    {
        // A release without any press on record is ignored.
        if (m_isPressed == false)
        {
            return;
        }

        // From here on m_movePos is the movement, which OnSwipe reads.
        m_movePos = pos - m_movePos;
        // z is ignored; a delta of (30, 30) has length about 42.4, which counts as a drag.
        float move = Vector2.Distance(Vector2.zero, new Vector2(m_movePos.x, m_movePos.y));
        // Below 40 counts as a tap; otherwise m_isTouched stays false from OnPressed.
        if (move < 40f)
        {
            m_isTouched = true;
        }
    }

    /// <summary>
    /// Yes/no dialog recommending an update; YES hands off to Native.launchMyselfMarket and NO does
    /// nothing.
    /// </summary>
    private void ShowUpdateVersionDialog()
    {
        Instantiate(Resources.Load("Prefabs/System/Dialog"));
        EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_YESNO, null, GameString.GetString("RECOMMEND_UPDATE_VERSION"));
        EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
        // The dialog destroys itself, and only the YES result acts.
        EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate(delegate(int _result)
        {
            if (_result == DialogManager.RESULT_YES)
            {
                Native.launchMyselfMarket();
            }
        });
    }

    /// <summary>
    /// Shows or hides both skill names and details by switching their MeshRenderers, leaving the
    /// text itself untouched.
    /// </summary>
    private void SetVisibleSkillText(bool isEnable)
    {
        MeshRenderer mr;

        mr = text_Skill_1.gameObject.GetComponent<MeshRenderer>();
        if (mr != null)
        {
            mr.enabled = isEnable;
        }

        mr = text_Skill_1_detail.gameObject.GetComponent<MeshRenderer>();
        if (mr != null)
        {
            mr.enabled = isEnable;
        }

        mr = text_Skill_2.gameObject.GetComponent<MeshRenderer>();
        if (mr != null)
        {
            mr.enabled = isEnable;
        }

        mr = text_Skill_2_detail.gameObject.GetComponent<MeshRenderer>();
        if (mr != null)
        {
            mr.enabled = isEnable;
        }
    }


    /// <summary>
    /// Closes the card detail view on request.
    /// </summary>
    private void OnPressedCardDetailClose()
    {
        m_cardStatusViewDetail.Close();
    }



    private void OnPressedCardDetail(Vector3 pos)
    {
        OnPressed(pos);
    }

    /// <summary>
    /// A tap opens the card detail dialog filled from the current info; a drag pages cards.
    /// </summary>
    private void OnReleasedCardDetail(Vector3 pos)
    {
        OnReleased(pos);
        if (m_isTouched)
        {
            // Tweens on the close button are stopped before the dialog appears.
            iTween.Stop(m_cardDetailCloseButton);
            m_cardDetailDialog.SetActive(true);
            // The detail view is initialised with the full info and no callback.
            m_cardStatusViewDetail.Initialize(m_Info, null);
        }
        else
        {
            OnSwipe();
        }
    }



    // ボイスメッセージの再生
    private void Speak(CardVoiceConsts.Kind kind, int index = 0)
    {
        // Without a voice controller the call is silent.
        if (m_voiceCtrl != null)
        {
            // Index 0 or higher plays that voice entry; a negative index picks a random voice of
            // the kind.
            if (index >= 0)
            {
                m_voiceCtrl.Play(kind, SoundManager.VOICE_PRIORITY.PLAYER, index);
            }
            else
            {
                m_voiceCtrl.PlayRand(kind, SoundManager.VOICE_PRIORITY.PLAYER);
            }
        }
    }

    /// <summary>
    /// Waits the given seconds, then plays the first zoom voice; kept in m_playVoiceCoroutine so it
    /// can be cancelled before it fires.
    /// </summary>
    private IEnumerator DelaySpeak(float time)
    {
        // The wait is the rarity-based delay chosen in OnButtonFullView.
        yield return new WaitForSeconds(time);
        Speak(CardVoiceConsts.Kind.DETAIL_ZOOM, 0);
    }

    // ボタン押されたよ
    private void OnPressedPlayVoice()
    {
        // Plays the first detail voice and, while it plays, runs a gauge and lowers BGM.
        Speak(CardVoiceConsts.Kind.DETAIL_VOICE, 0);

        // ゲージ再生
        if (m_voiceCtrl != null)
        {
            // The gauge duration equals the voice length reported by the controller.
            float lengthVoice = m_voiceCtrl.GetVoiceLength(CardVoiceConsts.Kind.DETAIL_VOICE, 0);

            // Stops every tween on this GameObject first, so a running gauge from an earlier press
            // is replaced.
            iTween.Stop(gameObject);
            // The gauge runs linearly from 1.0 to 0.1 through OnUpdateVoice and ends in
            // OnCompletedVoice, which restores BGM.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 1.0f,
                "to", VOICE_DELAY_TIME_NORMAL,
                "time", lengthVoice,
                "onupdate", "OnUpdateVoice",
                "oncomplete", "OnCompletedVoice",
                "oncompletetarget", gameObject,
                "easeType", iTween.EaseType.linear
            ));
        }

        // ボイスが聞き取りやすいようにBGMを下げる
        float voiceVolume = EL_Singleton<SoundManager>.GetInstance().GetVoiceVolume() * 0.25f;
        // BGM drops to a quarter of the voice volume but never above its current level: a voice of
        // 0.8 gives 0.2, and with BGM at 0.1 it stays 0.1.
        float bgmVolume = EL_Singleton<SoundManager>.GetInstance().GetBGMVolume();
        // Mathf.Min keeps the change from ever raising BGM.
        voiceVolume = Mathf.Min(voiceVolume, bgmVolume);
        // The fade takes 0.5 s; OnCompletedVoice and ResetActive fade back.
        EL_Singleton<SoundManager>.GetInstance().ChangeBGMVolumeWithFade(voiceVolume, 0.5f);
    }

    /// <summary>
    /// Called by iTween with the gauge value and writes it to the "_Scroll" shader property of
    /// whichever scroll belongs to the visible button set.
    /// </summary>
    public void OnUpdateVoice(float value)
    {
        // With the main play button hidden, the mask scroll receives the value.
        if (IsActivePlayVoiceButton)
        {
            VoiceScroll.renderer.material.SetFloat("_Scroll", value);
        }
        else
        {
            MaskVoiceScroll.renderer.material.SetFloat("_Scroll", value);
        }
    }

    /// <summary>
    /// Fades BGM back to the volume SoundManager reports once the voice gauge ends.
    /// </summary>
    private void OnCompletedVoice()
    {
        // ボリューム戻しておく
        float volumeBGM = EL_Singleton<SoundManager>.GetInstance().GetBGMVolume();
        // Uses the same 0.5 s fade as the lowering.
        EL_Singleton<SoundManager>.GetInstance().ChangeBGMVolumeWithFade(volumeBGM, 0.5f);
    }

    /// <summary>
    /// Instantiates the status UI prefab for the card's race under DaizaSet and attaches it to this
    /// object; the result is reachable through StatusUI.
    /// </summary>
    private void GenerateStatusUI()
    {
        SetupInfo info = this.GetSetupInfo;

        if (null == info)
        {
            return;
        }

        UnityEngine.Object originalObject;
        // Race 4 uses the EXAWAKE layout and every other race the AWAKE_EXAWAKE one.
        if (4 == info.race)
        {
            originalObject = Resources.Load(STATUS_UI_PATH_BREED_EXAWAKE);
        }
        else
        {
            originalObject = Resources.Load(STATUS_UI_PATH_BREED_AWAKE_EXAWAKE);
        }
                
        // A new instance is made on every call; Setup calls this once.
        GameObject go = GameObject.Instantiate(originalObject) as GameObject;

        m_statusUI = go.GetComponent<StatusNewUI>();

        Transform tr = go.transform;
        // Parenting under DaizaSet makes the status UI move and scale with it in CharaInit and
        // CharaCloseToInit.
        tr.parent = DaizaSet.transform;
        Utils.InitTransform(tr);
        // The local transform is reset first, then the UI is placed at (0, -9, 0).
        tr.localPosition = STATUS_UI_POSITION;
        // Attach hands this GameObject to the status UI.
        m_statusUI.Attach(this.gameObject);
    }

    /// <summary>
    /// Draws awake balls in normal mode when the card has awake skills; otherwise hides the awake
    /// section.
    /// </summary>
    private void CreateAwakeBall()
    {
        if (null == this.StatusUI)
        {
            return;
        }

        SetupInfo info = this.GetSetupInfo;

        // 覚醒変更
        if (null != info && null != info.awakeSkills && 0< info.awakeSkills.Length)
        {
            // false selects the normal awake skills; ReCreateAwakeBall passes the current mode.
            this.StatusUI.CreateAwakeBalls(info, false);
        }
        else
        {
            // Cards without awake skills get no awake display at all.
            this.StatusUI.SetActiveAwake(false);
        }
    }

    /// <summary>
    /// Rebuilds the awake balls for the given mode; cards without awake skills keep their display
    /// unchanged.
    /// </summary>
    private void ReCreateAwakeBall(bool isLegendMode)
    {
        if (null == this.StatusUI)
        {
            return;
        }

        SetupInfo info = this.GetSetupInfo;

        if (null == info)
        {
            return;
        }

        // 覚醒変更
        if (null != info.awakeSkills && 0< info.awakeSkills.Length)
        {
            // Old balls are destroyed before new ones are created so the two sets never overlap.
            this.StatusUI.DestroyAwakeBalls();
            this.StatusUI.CreateAwakeBalls(info, isLegendMode);
        }
    }

    /// <summary>
    /// True when the detail view was forced by Setup or the current scene is CARD_MAIN, CARD_DECK,
    /// GACHA_MAIN or GP_AWARDS; it gates the detail button and every voice feature.
    /// </summary>
    private bool CheckShowDetailButton()
    {
        // The force flag from Setup overrides the scene check.
        if (m_isForceDetailActive)
        {
            return true;
        }
        // The scene is read from GameManager on every call, not cached.
        GameManager.SceneState currentScene = EL_Singleton<GameManager>.GetInstance().GetCurrentScene();
        if (currentScene == GameManager.SceneState.CARD_MAIN ||
            currentScene == GameManager.SceneState.CARD_DECK ||
            currentScene == GameManager.SceneState.GACHA_MAIN ||
            currentScene == GameManager.SceneState.GP_AWARDS)
        {
            // ボス、ダンジョン報酬でボイス出ないように
            return true;
        }
        // Any other scene hides the detail button and voices.
        return false;
    }

    /// <summary>
    /// Hides the mana plus badge from the next SetupManaPlus call onward; that runs in CardInit and
    /// CharaCloseToInit, so calling before init keeps it hidden from the start.
    /// </summary>
    public void HidePlusInfo()
    {
        // Nothing clears this flag again.
        forceHidePlusInfo = true;
    }

    // 中に入っているUI達を選択して無効化
    private void DisableAllUIControllers()
    {
        // Turns off touch on every controller, including the parameter widgets Setup appended.
        DisableSelectedController(m_allUIControllerList);
    }
    // 中に入っているUI達を選択して有効化
    private void EnableAllUIControllers()
    {
        // Turns touch back on for the same full list.
        EnableSelectedController(m_allUIControllerList);
    }

    // Paramだけを無効化
    private void DisableAllParamUIControllers()
    {
        // Acts only on the HP, ATK and level field controllers.
        DisableSelectedController(m_allUIParamControllerList);
    }

    /// <summary>
    /// Re-enables only the parameter controllers.
    /// </summary>
    private void EnableAllParamUIControllers()
    {
        EnableSelectedController(m_allUIParamControllerList);
    }


    /// <summary>
    /// A null or empty list is skipped; otherwise each controller's EnableTouch is called in order.
    /// </summary>
    private void EnableSelectedController(List<CardStatusViewUIContollerBase> list)
    {
        // 1 > Count means the list is empty.
        if (null == list || 1 > list.Count)
        {
            return;
        }

        // The size is read once before the loop.
        for (int i = 0, listSize = list.Count; i < listSize; ++i)
        {
            list[i].EnableTouch();
        }
    }

    /// <summary>
    /// Same walk as EnableSelectedController, calling DisableTouch.
    /// </summary>
    private void DisableSelectedController(List<CardStatusViewUIContollerBase> list)
    {
        if (null == list || 1 > list.Count)
        {
            return;
        }

        for (int i = 0, listSize = list.Count; i < listSize; ++i)
        {
            list[i].DisableTouch();
        }
    }

    // **************************************
    // ここから下はゼロポイント処理
    // **************************************
    [SerializeField]
    private Transform m_middleViewButtons;
    /// <summary>
    /// The L zoom button is shown from OnMaskEnable and the SS button from CharaInitEnd; both
    /// appear only with high-quality textures enabled.
    /// </summary>
    [SerializeField]
    private EX2D_Button m_zoomButton_L;
    [SerializeField]
    private EX2D_Button m_zoomButton_SS;
    /// <summary>
    /// Holds the zoom-mode UI; it is hidden in Setup and at the end of zoom mode and shown while
    /// zoom mode runs.
    /// </summary>
    [SerializeField]
    private GameObject m_zoomModeRoot;
    [SerializeField]
    private BoxCollider m_zoomModeTouchCollider;
    [SerializeField]
    private CardStatusViewZoomModeBackButton m_zoomModeBackButton;
    [SerializeField]
    private Camera m_zoomModeUICamera;
    [SerializeField]
    private Camera m_zoomButtonSubCamera;
    [SerializeField]
    private Camera m_preUiCamera;
    [SerializeField]
    private Camera m_voiceButtonUiCamera;
    /// <summary>
    /// Camera controller for one zoom session, created by the rarity setup and destroyed in
    /// OnEndZoomModeWork.
    /// </summary>
    private CardZoomMode.ZoomModeCameraBase m_zoomModeCamera;
    /// <summary>
    /// Objects animated in and out of the zoom; their longest Time sets the waits at the start and
    /// end.
    /// </summary>
    private List<CardZoomMode.IZoomMode> m_zoomModeObjList;
    private List<CardZoomMode.IZoomMode> m_zoomModeNoEffectObjList;
    /// <summary>
    /// Timer shared with CardZoomMode; it is reset whenever the back button replays its entry.
    /// </summary>
    private float m_zoomModeTimer;
    /// <summary>
    /// True only between the end of the start transition and the first step of OnEndZoomModeWork;
    /// every zoom input handler checks it first.
    /// </summary>
    private bool m_isZoomMode;
    private bool m_isZoomModeMove;
    private bool m_isZoomModeTouch;
    /// <summary>
    /// GUI layer mask and camera saved by ChangeZoomModeGUICamera and restored by
    /// OnEndZoomModeWork.
    /// </summary>
    private int m_defaultGUILayerMask;
    private Vector3 m_zoomModeBasePos = Vector3.zero;
    private Vector3 m_zoomModeMoveDir = Vector3.zero;
    /// <summary>
    /// Dialog camera depth captured at zoom start and written back by OnCloseZoomModeFirstDialog.
    /// </summary>
    private float m_defaultUICameraDepth;
    private Camera m_defaultGUICamera;
    /// <summary>
    /// Mask cameras switched off during zoom; OnEndZoomModeWork reactivates them and drops the
    /// list.
    /// </summary>
    private List<Camera> m_backupCameraList;
    /// <summary>
    /// Rarity 11 base camera, hidden during zoom and shown again at the end.
    /// </summary>
    private Camera m_legendBaseCamera;

    /// <summary>
    /// Reading gives the button's current active state; setting shows it only when high-quality
    /// textures are enabled.
    /// </summary>
    private bool IsActiveZoomModeButtonL
    {
        get
        {
            return m_zoomButton_L.gameObject.activeSelf;
        }
        set
        {
            // A true value has no effect without high-quality textures.
            m_zoomButton_L.gameObject.SetActive(value && EL_Singleton<PlayersStatus>.I.IsEnabledHighQualityTexture);
        }
    }

    /// <summary>
    /// Also drives the helper sub camera, which is active only when the GUI controller is not using
    /// its original GUI camera.
    /// </summary>
    private bool IsActiveZoomModeButtonSS
    {
        get
        {
            return m_zoomButton_SS.gameObject.activeSelf;
        }
        set
        {
            // The same high-quality gate as the L button.
            bool flag = (value && EL_Singleton<PlayersStatus>.I.IsEnabledHighQualityTexture);
            m_zoomButton_SS.gameObject.SetActive(flag);
            // The sub camera follows the button but stays off whenever the original GUI camera is
            // in use.
            m_zoomButtonSubCamera.gameObject.SetActive(flag && !EL_Singleton<EX2D_GUIController>.I.IsOriginalGUICamera);
        }
    }

    /// <summary>
    /// Starts zoom mode. For rarity 11 and above in high-quality mode, without a high image or with
    /// a big image whose name lacks "_high.png", it first downloads the high image and starts once
    /// the request returns; otherwise it starts at once.
    /// </summary>
    private void OnStartZoomMode(EX2D_Button button)
    {
        // Stays true unless a download starts, in which case the request callback starts zoom mode
        // instead.
        bool isLoadTexture = true;
        // The check reads bigImage.name, so it needs a big image to exist.
        if (EL_Singleton<PlayersStatus>.I.IsHighQualityTextureMode && m_Info.rarity >= 11 && (null == m_Info.bigImageHigh || !m_Info.bigImage.name.Contains("_high.png")))
        {
            // 現在のテクスチャのハイ画像をダウンロードする。
            string path = Cards.GetLegendaryImagePath(System.IO.Path.GetFileNameWithoutExtension(m_Info.bigImage.name));

            // An empty path skips the download and zooms with the current texture.
            if (!string.IsNullOrEmpty(path))
            {
                // Prevents the immediate start below, since the callback will start zoom mode.
                isLoadTexture = false;

                // GUI input is disabled while the request runs and re-enabled in its callback.
                EL_Singleton<EX2D_GUIController>.I.enable = false;

                // Requests one image by path; the callback receives a result code and a texture
                // array.
                NetworkRequestManager.GetInstance().requestImagesByPath(
                    new List<string>() { path },
                    delegate(int result, Texture2D[] textureArray)
                    {
                        // Input comes back first, then the first texture becomes the high image.
                        EL_Singleton<EX2D_GUIController>.I.enable = true;
                        // The first texture of the returned array is stored as the high image.
                        m_Info.SetBigHighCardImage(textureArray[0]);

                        // Rarity 11 also puts the new texture on the card's high-image object.
                        switch (m_Info.rarity)
                        {
                            case 11:
                                cardStatusView_Card_Legend card = (cardStatusView_Card_Legend)this.newSS;
                                card.GetCardBigHighObject().renderer.material.mainTexture = m_Info.bigImageHigh;
                                break;
                        }

                        // Zoom mode starts only after the texture has been applied.
                        StartCoroutine(this.OnStartZoomModeWork());
                    },
                    0,
                    false
                    );
            }
        }
        // No download needed, so the zoom starts directly.
        if (isLoadTexture)
        {
            StartCoroutine(this.OnStartZoomModeWork());
        }
    }

    /// <summary>
    /// Runs the zoom-in transition: blocks input, builds the animated object lists for the rarity,
    /// starts their animations, waits for the longest one plus 0.1 s and a frame, then prepares the
    /// camera area, enables zoom input, hides cameras that would interfere and hands the GUI to the
    /// zoom camera.
    /// </summary>
    private IEnumerator OnStartZoomModeWork()
    {
        // Swipe paging is disabled during zoom and re-enabled at the very end of
        // OnEndZoomModeWork.
        this.m_swipeCollider.gameObject.SetActive(false);
        // Two-finger input is on for pinch zoom, and all GUI input is off until the transition
        // ends.
        EL_Singleton<EX2D_GUIController>.I.IsEnabledDoubleTouchMode = true;
        EL_Singleton<EX2D_GUIController>.I.enable = false;
        m_zoomModeTouchCollider.enabled = false;

        // Lists are recreated for every session and set to null at the end.
        m_zoomModeObjList = new List<CardZoomMode.IZoomMode>();
        m_zoomModeNoEffectObjList = new List<CardZoomMode.IZoomMode>();
        
        // ノーマル、SSR以上で分ける
        switch (m_Info.rarity)
        {
            // Rarity 11 zooms the high-image card, 9–10 the big SS character and other rarities
            // the flat character.
            case 11:
                this.SetupZoomModeRarityL();
                break;
            case 9:
            case 10:
                this.SetupZoomModeRaritySS();
                break;
            default:
                this.SetupZoomModeRarityOther();
                break;
        }

        // The card hit area is hidden so taps reach the zoom collider instead.
        m_viewCardHit.gameObject.SetActive(false);

        // The wait is the longest Time among the animated objects; times of 0.3 and 0.25 give a
        // wait of 0.3 + 0.1 = 0.4 s.
        float waitTime = 0.0f;
        for (int i = 0; i < m_zoomModeObjList.Count; i++)
        {
            m_zoomModeObjList[i].OnStart();
            if (m_zoomModeObjList[i].Time > waitTime)
            {
                waitTime = m_zoomModeObjList[i].Time;
            }
        }

        // No-effect objects start too but do not count toward the wait.
        for (int i = 0; i < m_zoomModeNoEffectObjList.Count; i++)
        {
            m_zoomModeNoEffectObjList[i].OnStart();
        }
        // The zoom root becomes visible before the back button slides in.
        m_zoomModeRoot.gameObject.SetActive(true);
        // The back button ends zoom mode through OnEndZoomMode.
        m_zoomModeBackButton.Initialize(new System.Action<EX2D_Button>(OnEndZoomMode));

        // The back button starts sliding after half its entry time.
        float delay = CardZoomMode.ZOOM_MODE_BACK_BUTTON_IN_TIME * 0.5f;
        m_zoomModeBackButton.PlayMoveIn(CardZoomMode.ZOOM_MODE_BACK_BUTTON_IN_TIME, delay, iTween.EaseType.easeOutCirc);
        // The timer restarts with the button entry.
        m_zoomModeTimer = 0.0f;
        // Input stays blocked until the object animations have finished.
        yield return new WaitForSeconds(waitTime + VOICE_DELAY_TIME_NORMAL);

        // An extra end-of-frame wait lets the last tween frame render before the camera area is
        // built.
        yield return new WaitForEndOfFrame();

        // The camera area is built from the final positions reached after the wait.
        this.m_zoomModeCamera.CreateAreaObject();
        
        // Input comes back and zoom handlers start accepting events.
        EL_Singleton<EX2D_GUIController>.I.enable = true;
        // From here on the zoom input handlers and UpdateZoomMode act.
        m_isZoomMode = true;

        // Cameras under an active mask are switched off for the zoom and saved for restoring.
        if (m_Mask.gameObject.activeSelf)
        {
            // The list is built from the mask's child cameras at this moment.
            m_backupCameraList = new List<Camera>(m_Mask.GetComponentsInChildren<Camera>());
            for (int i = 0; i < m_backupCameraList.Count; i++)
            {
                m_backupCameraList[i].gameObject.SetActive(false);
            }
        }

        // The rarity 11 base camera is hidden too.
        if (m_legendBaseCamera != null)
        {
            m_legendBaseCamera.gameObject.SetActive(false);
        }

        // 伝説カードの場合 注視点をカードに定める
        cardStatusView_Card_Legend legendObj = this.newSS as cardStatusView_Card_Legend;
        // A rarity 11 card moves its view to zoom framing.
        if (legendObj != null)
        {
            legendObj.BigToZoom();
        }

        // DLGの最初のダイアログは前面に出してFxUIが被らないようにする
        m_defaultUICameraDepth = EL_Singleton<GameManager>.I.UICameraDialog.depth;

        // Called directly here; it also removes itself from OnCloseDialogEvent, which does nothing
        // when it was never subscribed.
        OnCloseZoomModeFirstDialog();
    }

    /// <summary>
    /// Finishes entering zoom mode: restores the dialog camera depth, replays the back button entry
    /// with no delay, resets the timer, enables the touch collider and switches the GUI to the zoom
    /// camera.
    /// </summary>
    private void OnCloseZoomModeFirstDialog()
    {
        // Unsubscribing first keeps the method from running again on later dialog closes.
        EL_Singleton<DialogManager>.I.OnCloseDialogEvent -= OnCloseZoomModeFirstDialog;
        // The depth saved at zoom start is written back.
        EL_Singleton<GameManager>.I.UICameraDialog.depth = m_defaultUICameraDepth;

        // カメラ再設定されるのでタイマーリセット
        m_zoomModeBackButton.PlayMoveIn(CardZoomMode.ZOOM_MODE_BACK_BUTTON_IN_TIME, 0.0f, iTween.EaseType.easeOutCirc);
        // Reset so the back button timing starts fresh with the camera change.
        m_zoomModeTimer = 0.0f;

        // Touch on the zoom area is allowed from this point.
        m_zoomModeTouchCollider.enabled = true;
        // The GUI camera swap comes last, after all other zoom state is ready.
        ChangeZoomModeGUICamera();
    }

    /// <summary>
    /// Saves the current GUI camera and layer mask, then routes GUI input through the zoom camera
    /// and the "CustomUI" layer only.
    /// </summary>
    private void ChangeZoomModeGUICamera()
    {
        // The saved camera and mask are restored in OnEndZoomModeWork.
        m_defaultGUICamera = EL_Singleton<EX2D_GUIController>.I.GUICamera;
        // GUI hit tests go through the zoom UI camera from here on.
        EL_Singleton<EX2D_GUIController>.I.SetGUICamera(m_zoomModeUICamera);

        // The mask is stored as an int and cast back to LayerMask at restore.
        m_defaultGUILayerMask = (int)EL_Singleton<EX2D_GUIController>.I.GUILayerMask;
        // Shifting 1 by the layer index yields a mask with only that layer's bit set.
        EL_Singleton<EX2D_GUIController>.I.GUILayerMask = (1 << LayerMask.NameToLayer("CustomUI"));
    }

    /// <summary>
    /// Sets up zoom for rarity 11: an orthographic zoom camera on the card camera targeting the
    /// high-image object, the stage character sliding down with the magic circle, the mask UI
    /// animated away, and names, arrows and the effect registered as no-effect objects.
    /// </summary>
    private void SetupZoomModeRarityL()
    {
        Vector3 pos;
        // time, delay and pos are captured by both lambdas; each lambda assigns them before use,
        // so the shared captures never carry values between calls.
        float time = 0.25f;
        float delay = 0.0f;

        // The cast requires newSS to be the rarity 11 card.
        cardStatusView_Card_Legend legendObj = (cardStatusView_Card_Legend)this.newSS;
        // The base camera is remembered so zoom start can hide it and zoom end can show it again.
        m_legendBaseCamera = legendObj.BaseObjectCamera;

        // Camera parameters are 8.5 and float.MaxValue, passed on to CardZoomMode.
        SetupZoomModeCamera(new CardZoomMode.ZoomModeCameraOrthographic(legendObj.CardCamera, legendObj.GetCardBigHighObject().transform, 8.5f, float.MaxValue));

        // カードにエフェクト
        CardZoomMode.ZoomModeObject targetLegendZoomModeObject = null;
        // The stage character slides only when the card has the animation component and a
        // "Stage_Chara" child.
        var stageChara = legendObj.GetComponentInChildren<cardStatusView_CardNewSSAnimation>();
        if (stageChara != null)
        {
            // Utils.TransformFind locates "Stage_Chara" under the animation component.
            var charaObj = Utils.TransformFind(stageChara.transform, "Stage_Chara");
            if (charaObj != null)
            {
                // The object records its default position, which onEnd returns to.
                targetLegendZoomModeObject = new CardZoomMode.ZoomModeObject(charaObj, true);
                // On start the object slides 150 down in local space over 0.3 s, stopping any
                // earlier tween of the same name first.
                targetLegendZoomModeObject.onStart = (obj) =>
                {
                    time = 0.3f;
                    delay = 0.0f;
                    pos = obj.DefaultPos;
                    // 150 is subtracted from the recorded default y.
                    pos.y -= 150.0f;
                    // Tweens are named after the transform so only this object's previous move is
                    // stopped.
                    iTween.StopByName(obj.Trans.gameObject, obj.Trans.name);
                    iTween.MoveTo(obj.Trans.gameObject, iTween.Hash("name", obj.Trans.name, "position", pos, "islocal", true, "time", time, "delay", delay, "easetype", iTween.EaseType.easeOutCubic));
                    // The recorded time feeds the longest-wait calculation in the start and end
                    // coroutines.
                    obj.time = time + delay;
                };
                // On end the object returns to its default position over 0.25 s.
                targetLegendZoomModeObject.onEnd = (obj) =>
                {
                    time = 0.25f;
                    delay = 0.0f;
                    iTween.StopByName(obj.Trans.gameObject, obj.Trans.name);
                    iTween.MoveTo(obj.Trans.gameObject, iTween.Hash("name", obj.Trans.name, "position", obj.DefaultPos, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutCubic));
                    obj.time = time + delay;
                };

                // Added to the animated list, so its time counts toward the waits.
                m_zoomModeObjList.Add(targetLegendZoomModeObject);
            }
        }

        // 魔法陣とカードは一緒
        AddZoomModeMahoujin();

        // キャラネーム
        AddZoomModeSSUIObject(m_Mask_Name.transform);
        // スペシャル背景
        AddZoomModeSSUIObject(m_maskLegendBG);
        // カーソル
        AddZoomModeSSUIObject(m_zoomButton_L.transform);
        // ボイスボタン
        AddZoomModeSSUIObject(m_maskPlayVoiceButton.transform);
        // スキルボタン
        AddZoomModeSSUIObject(this.m_AdvancedSpSkillButtonUIMan.transform);
        // Normalスキルボタン
        AddZoomModeSSUIObject(this.m_DefaultButtonUIMan.transform);

        // フルビュー画面で利用するボタン群
        AddZoomModeNoEffectObject(this.m_Mask_ButtonUIMan.transform);
        // キャラネーム
        AddZoomModeNoEffectObject(this.text_Name.transform);

        // Arrows are kept on screen during zoom only if they were showing.
        if (m_arrowLeft.gameObject.activeSelf)
        {
            AddZoomModeNoEffectObject(this.m_arrowLeft.transform);
        }
        if (m_arrowRight.gameObject.activeSelf)
        {
            AddZoomModeNoEffectObject(this.m_arrowRight.transform);
        }

        // The effect is included only when it exists and is active.
        if (newSSEffect != null)
        {
            if (newSSEffect.activeSelf)
            {
                AddZoomModeNoEffectObject(newSSEffect.transform);
            }
        }
    }

    /// <summary>
    /// Sets up zoom for rarity 9–10: a field-of-view zoom camera on the SS camera targeting the big
    /// SS character, with the magic circle, DaizaSet, middle buttons and default skill buttons
    /// animated away.
    /// </summary>
    private void SetupZoomModeRaritySS()
    {

        // Parameters 30 and float.MaxValue are passed on to CardZoomMode.
        SetupZoomModeCamera(new CardZoomMode.ZoomModeCameraFieldOfView(ssCamera, newSS.SSCharaBigObject.transform, 30.0f, float.MaxValue));
        
        // 魔法陣
        AddZoomModeMahoujin();

        // ステータス
        AddZoomModeSSUIObject(DaizaSet.transform);
        // カードタイトル左右下部分
        AddZoomModeSSUIObject(m_middleViewButtons);
        // Normalスキルボタン
        AddZoomModeSSUIObject(this.m_DefaultButtonUIMan.transform);

        // Arrows showing at zoom start are kept visible through zoom.
        if (m_arrowLeft.gameObject.activeSelf)
        {
            AddZoomModeNoEffectObject(this.m_arrowLeft.transform);
        }
        if (m_arrowRight.gameObject.activeSelf)
        {
            AddZoomModeNoEffectObject(this.m_arrowRight.transform);
        }

    }

    /// <summary>
    /// Sets up zoom for other rarities: an orthographic zoom camera on the character camera
    /// targeting CardChara, with the same UI moved away as for 9–10.
    /// </summary>
    private void SetupZoomModeRarityOther()
    {
        // Parameters 160 and float.MaxValue are passed on to CardZoomMode.
        SetupZoomModeCamera(new CardZoomMode.ZoomModeCameraOrthographic(this.charaCamera, CardChara.transform, 160.0f, float.MaxValue));

        // 魔法陣
        AddZoomModeMahoujin();

        // ステータス
        AddZoomModeSSUIObject(DaizaSet.transform);
        // カードタイトル左右下部分
        AddZoomModeSSUIObject(m_middleViewButtons);
        // Normalスキルボタン
        AddZoomModeSSUIObject(this.m_DefaultButtonUIMan.transform);

        
        // Arrows are handled as in the other setups.
        if (m_arrowLeft.gameObject.activeSelf)
        {
            AddZoomModeNoEffectObject(this.m_arrowLeft.transform);
        }
        if (m_arrowRight.gameObject.activeSelf)
        {
            AddZoomModeNoEffectObject(this.m_arrowRight.transform);
        }
    }

    /// <summary>
    /// Stores the zoom camera and lets CardZoomMode configure it with this object, the animated
    /// list and fixed timings.
    /// </summary>
    private void SetupZoomModeCamera(CardZoomMode.ZoomModeCameraBase zoomModeCamera)
    {
        m_zoomModeCamera = zoomModeCamera;
        // The camera is stored before the helper call so later handlers use the same instance.
        CardZoomMode.SetupZoomModeCamera(this.gameObject, zoomModeCamera, m_zoomModeObjList, 0.3f, 0.0f, 0.25f, 0.0f, false);
    }

    /// <summary>
    /// Registers an object that stays visible during zoom.
    /// </summary>
    private void AddZoomModeNoEffectObject(Transform target)
    {
        CardZoomMode.AddZoomModeNoEffectObject(target, m_zoomModeNoEffectObjList);
    }

    /// <summary>
    /// Registers the magic circle to slide 150 down when zoom starts and back when it ends.
    /// MahoujinObj is read directly, so the magic circle must exist when zoom mode starts.
    /// </summary>
    private void AddZoomModeMahoujin()
    {
        Vector3 pos;
        float time = 0.25f;
        float delay = 0.0f;

        // true is the same flag used for the stage character object.
        CardZoomMode.ZoomModeObject targetZoomModeObject = new CardZoomMode.ZoomModeObject(this.MahoujinObj.transform, true);

        // Same 0.3 s slide-down as the stage character in SetupZoomModeRarityL.
        targetZoomModeObject.onStart = (obj) =>
        {
            time = 0.3f;
            delay = 0.0f;
            pos = obj.DefaultPos;
            pos.y -= 150.0f;
            iTween.StopByName(obj.Trans.gameObject, obj.Trans.name);
            iTween.MoveTo(obj.Trans.gameObject, iTween.Hash("name", obj.Trans.name, "position", pos, "islocal", true, "time", time, "delay", delay, "easetype", iTween.EaseType.easeOutCubic));
            obj.time = time + delay;
        };
        // Returns over 0.25 s to the recorded default position.
        targetZoomModeObject.onEnd = (obj) =>
        {
            time = 0.25f;
            delay = 0.0f;
            iTween.StopByName(obj.Trans.gameObject, obj.Trans.name);
            iTween.MoveTo(obj.Trans.gameObject, iTween.Hash("name", obj.Trans.name, "position", obj.DefaultPos, "islocal", true, "time", time, "easetype", iTween.EaseType.easeOutCubic));
            obj.time = time + delay;
        };

        // The magic circle's time counts toward the zoom waits.
        m_zoomModeObjList.Add(targetZoomModeObject);
    }

    /// <summary>
    /// Registers a UI object that CardZoomMode animates out and back in.
    /// </summary>
    private void AddZoomModeSSUIObject(Transform target)
    {
        CardZoomMode.AddZoomModeUIObject(target, m_zoomModeObjList);
    }

    /// <summary>
    /// Ignored unless zoom mode is fully active, so a second press or a press during the start
    /// transition does nothing.
    /// </summary>
    private void OnEndZoomMode(EX2D_Button button)
    {
        // m_isZoomMode is cleared in the coroutine, so only the first press passes.
        if (!m_isZoomMode)
        {
            return;
        }
        
        // The exit runs as a coroutine because it waits for the animations.
        StartCoroutine(this.OnEndZoomModeWork());
    }
    
    /// <summary>
    /// Leaves zoom mode in the reverse order of starting: stops zoom input, restores the GUI camera
    /// and mask, returns objects, slides the back button out, restores hidden cameras, waits for
    /// the longest animation plus 0.1 s and a frame, then restores no-effect objects and input and
    /// tears down the session.
    /// </summary>
    private IEnumerator OnEndZoomModeWork()
    {
        // Cleared first so every zoom handler ignores input from here on.
        m_isZoomMode = false;

        // Restores what ChangeZoomModeGUICamera saved.
        EL_Singleton<EX2D_GUIController>.I.SetGUICamera(m_defaultGUICamera);
        EL_Singleton<EX2D_GUIController>.I.GUILayerMask = (LayerMask)m_defaultGUILayerMask;
        // Any running camera tween is stopped before the objects return.
        CardZoomMode.StopCameraTween(this.gameObject);

        // The wait is the longest return time among animated objects.
        float waitTime = 0.0f;
        for (int i = 0; i < m_zoomModeObjList.Count; i++)
        {
            m_zoomModeObjList[i].OnEnd();
            if (m_zoomModeObjList[i].Time > waitTime)
            {
                waitTime = m_zoomModeObjList[i].Time;
            }
        }

        // The back button leaves after 0.2 s, or at once when its collider is already off.
        float delay = 0.2f;
        // The collider state shows whether the button finished its entry.
        if (!m_zoomModeBackButton.collider.enabled)
        {
            delay = 0.0f;
        }

        // The back button slides out with easeOutExpo.
        m_zoomModeBackButton.PlayMoveOut(CardZoomMode.ZOOM_MODE_BACK_BUTTON_OUT_TIME, delay, iTween.EaseType.easeOutExpo);

        // Pinch input is switched off and input blocked until the exit finishes.
        EL_Singleton<EX2D_GUIController>.I.IsEnabledDoubleTouchMode = false;
        // GUI input stays off until the animations end.
        EL_Singleton<EX2D_GUIController>.I.enable = false;
        m_zoomModeTouchCollider.enabled = false;
        
        // The rarity 11 base camera comes back and its reference is dropped.
        if (m_legendBaseCamera != null)
        {
            m_legendBaseCamera.gameObject.SetActive(true);
            m_legendBaseCamera = null;
        }

        // Mask cameras hidden at zoom start are reactivated and the list dropped.
        if (m_backupCameraList != null)
        {
            for (int i = 0; i < m_backupCameraList.Count; i++)
            {
                m_backupCameraList[i].gameObject.SetActive(true);
            }
            m_backupCameraList = null;
        }
		
        // Waits for the slowest returning object plus 0.1 s.
        yield return new WaitForSeconds(waitTime + VOICE_DELAY_TIME_NORMAL);

        // An end-of-frame wait lets the last animation frame render.
        yield return new WaitForEndOfFrame();

        // ノーエフェクトオブジェクトを元に戻しておく
        for (int i = 0; i < m_zoomModeNoEffectObjList.Count; i++)
        {
            // No-effect objects are restored only after the others have returned.
            m_zoomModeNoEffectObjList[i].OnEnd();
        }

        // Input comes back before the card hit area reappears.
        EL_Singleton<EX2D_GUIController>.I.enable = true;

        // The card tap area is restored, undoing the hide at zoom start.
        m_viewCardHit.gameObject.SetActive(true);
        
        // The zoom root is hidden and the session lists released.
        m_zoomModeRoot.gameObject.SetActive(false);
        m_zoomModeObjList = null;
        m_zoomModeNoEffectObjList = null;
        // The zoom camera is destroyed and cleared; a new session creates a new one.
        m_zoomModeCamera.Destroy();
        m_zoomModeCamera = null;
        // Swipe paging is restored last.
        m_swipeCollider.gameObject.SetActive(true);
    }

    // Root配下のiTweenで呼び出し
    private void OnUpdateZoomModeCameraSize(float value)
    {
        // Forwards the tweened size to the current zoom camera.
        CardZoomMode.OnUpdateZoomModeCameraSize(m_zoomModeCamera, value);
    }

    /// <summary>
    /// Forwards the tweened rate to the current zoom camera.
    /// </summary>
    private void OnUpdateZoomModeCameraRate(float rate)
    {
        CardZoomMode.OnUpdateZoomModeCameraRate(m_zoomModeCamera, rate);
    }

    /// <summary>
    /// The zoom input handlers all return while zoom mode is inactive and pass the shared state
    /// fields to CardZoomMode by out or ref, so that state lives in this class between calls.
    /// </summary>
    private void OnPressedZoomModeCard(Vector3 pos)
    {
        // Presses during the transitions are ignored.
        if (!m_isZoomMode)
        {
            return;
        }

        // The move and touch flags and the timer are written back by the helper.
        CardZoomMode.OnPressedZoomModeCard(this.gameObject, m_zoomModeCamera, out m_isZoomModeMove, out m_isZoomModeTouch, out m_zoomModeTimer, this.m_zoomModeBackButton);
    }

    /// <summary>
    /// On release the helper updates touch state and motion, then the camera size is clamped.
    /// </summary>
    private void OnReleaseZoomModeCard(Vector3 pos)
    {
        if (!m_isZoomMode)
        {
            return;
        }

        // Base position and move direction carry between release and the per-frame update.
        CardZoomMode.OnReleaseZoomModeCard(this.gameObject, m_zoomModeCamera, out m_isZoomModeTouch, out m_zoomModeTimer, ref m_zoomModeBasePos, ref m_zoomModeMoveDir);
        // Clamping runs after the helper so the final size stays within the camera's limits.
        this.CheckCameraSizeLimit();
    }

    /// <summary>
    /// A click lets the helper update the move state and direction by reference.
    /// </summary>
    private void OnClickZoomModeCard(EX2D_Button button)
    {
        if (!m_isZoomMode)
        {
            return;
        }

        CardZoomMode.OnClickZoomModeCard(this.gameObject, m_zoomModeCamera, ref m_isZoomModeMove, ref m_zoomModeBasePos, ref m_zoomModeMoveDir);
    }

    /// <summary>
    /// Single-finger moves update only the move flag.
    /// </summary>
    private void OnMoveZoomModeCard(Vector3 pos)
    {
        if (!m_isZoomMode)
        {
            return;
        }

        CardZoomMode.OnMoveZoomModeCard(m_zoomModeCamera, out m_isZoomModeMove);
    }

    /// <summary>
    /// A second finger stops any camera tween so the pinch controls the camera directly.
    /// </summary>
    private void OnPressedZoomModeCardSecond(EX2D_DoubleTouchButton button)
    {
        if (!m_isZoomMode)
        {
            return;
        }

        // Stops camera tweens driven on this object.
        CardZoomMode.StopCameraTween(this.gameObject);
    }

    /// <summary>
    /// Lifting the second finger clamps the camera size.
    /// </summary>
    private void OnReleasedZoomModeCardSecond(EX2D_DoubleTouchButton button)
    {
        if (!m_isZoomMode)
        {
            return;
        }

        this.CheckCameraSizeLimit();
    }

    /// <summary>
    /// Delegates the size clamp to CardZoomMode for the current camera.
    /// </summary>
    private void CheckCameraSizeLimit()
    {
        CardZoomMode.CheckCameraSizeLimit(this.gameObject, m_zoomModeCamera);
    }

    /// <summary>
    /// Two-finger moves update only the move flag.
    /// </summary>
    private void OnMultiMoveZoomModeCard(EX2D_DoubleTouchButton button)
    {
        if (!m_isZoomMode)
        {
            return;
        }

        CardZoomMode.OnMultiMoveZoomModeCard(m_zoomModeCamera, out m_isZoomModeMove);
    }

    /// <summary>
    /// Runs every frame from Update, and only while zoom mode is active.
    /// </summary>
    private void UpdateZoomMode()
    {
        if (!m_isZoomMode)
        {
            return;
        }

        // The helper advances the timer and motion using the touch flag and the back button.
        CardZoomMode.UpdateZoomMode(m_zoomModeCamera, m_isZoomModeTouch, ref m_zoomModeTimer, ref m_zoomModeBasePos, ref m_zoomModeMoveDir, m_zoomModeBackButton);
    }

}
