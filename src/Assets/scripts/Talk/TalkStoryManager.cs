/*
 * Runs a scripted conversation scene as a singleton MonoBehaviour. The static CreateAndOpen
 * overloads reduce quest or talk data to image, sound, SE and script strings. A coroutine then
 * downloads those assets, hides the battle UI, starts the talk, and restores BGM and UI
 * afterwards. Open turns script text, given inline or loaded from a CSV resource, into an ordered
 * command_list through import. Playback walks that list with command_index, advancing through Next
 * when tweens report completion, when the player taps, or from Update while auto-play is on. Exit
 * tears the scene down once, and effect transforms, speaker names and branch labels are cached
 * here for commands to read back.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class TalkStoryManager : EL_Singleton<TalkStoryManager>
{
    /// <summary>
    /// Temporary world X and Y that _Play moves the UI camera to while a cut scene runs; the camera
    /// keeps its original Z.
    /// </summary>
    private const float UI_CAMERA_TMP_GLOBAL_POS_X = 2000.0f;
    private const float UI_CAMERA_TMP_GLOBAL_POS_Y = 2000.0f;
    /// <summary>
    /// Local X at which CreateCutSceneObject places the cut scene prefab under this object.
    /// </summary>
    private const float ASEET_CUTSCENE_GLOBAL_POS_X = 5000.0f;
    /// <summary>会話テキストの行間</summary>
    public const float TEXT_LINE_OFFSET = 21.0f;
    /// <summary>Autoの待ち時間（音声なし）</summary>
    private const float AUTO_TALK_DELAY = 1.5f;
    /// <summary>AUTOの待ち時間（改行ごと + 音声なし）</summary>
    private const float AUTO_TALK_LINE_NUM_DELAY = 0.5f;
    /// <summary>分岐の記録</summary>
    private Dictionary<string, int> labelDictionary;
    /// <summary>アニメーション開始地点のダミーオブジェクト</summary>
    [SerializeField]
    private GameObject obj_adjust_all;
    /// <summary>オプションウインドウ</summary>
    [SerializeField]
    private TalkOptionWindow m_optionWindow;
    /// <summary>オプションウインドウ</summary>
    public TalkOptionWindow OptionWindow { get { return m_optionWindow; } }
    /// <summary>アニメーション開始地点のダミーオブジェクト</summary>
    public GameObject AdjustAll { get { return obj_adjust_all; } }
    /// <summary>
    /// One of three character slots (center, right, left). Open re-initializes each slot, Focus
    /// adjusts their scale, depth and color, and Exit deactivates them.
    /// </summary>
    [SerializeField]
    private TalkTarget targetCenter;
    public TalkTarget TargetCenter { get { return targetCenter; } }

    [SerializeField]
    private TalkTarget targetRight;

    public TalkTarget TargetRight { get { return targetRight; } }

    [SerializeField]
    private TalkTarget targetLeft;

    public TalkTarget TargetLeft { get { return targetLeft; } }

    [SerializeField]
    private Transform effectParent;

    public Transform EffectParent { get { return effectParent; } }

    /// <summary>
    /// Set when OpenWindow swapped the area background for the talk texture. Exit then takes the
    /// CloseBackImg path, which downloads and restores the area image before delete runs.
    /// </summary>
    private bool isBackImgDownLoad = false;

    /// <summary>会話UIカメラ</summary>
    [SerializeField]
    private Camera uiWindowCamera;

    /// <summary>会話立ち絵専用カメラ</summary>
    [SerializeField]
    private Camera talkWindowCamera;

    /// <summary>会話UIカメラ</summary>
    public Camera GetWindowCamera()
    {
        return uiWindowCamera;
    }

    /// <summary>会話立ち絵専用カメラ</summary>
    public Camera GetTalkWindowCamera()
    {
        return talkWindowCamera;
    }

    /// <summary>
    /// Input blocker that is active while SetInputEnableWithoutSkip(false) is in effect; Open
    /// starts with it inactive.
    /// </summary>
    [SerializeField]
    private GameObject obj_block;

    [SerializeField]
    private GameObject obj_back;

    public GameObject BackGround { get { return obj_back; } }

    [SerializeField]
    private GameObject obj_back_behind;

    /// <summary>
    /// Null-guarded toggle of both background layers; Open hides them, and delete hides them again.
    /// </summary>
    public void SetActiveBackGroundObject(bool isActive)
    {
        if (obj_back != null)
            obj_back.SetActive(isActive);
        if (obj_back_behind != null)
            obj_back_behind.SetActive(isActive);
    }

    [SerializeField]
    private GameObject obj_window;

    public GameObject Window { get { return obj_window; } }

    [SerializeField]
    private GameObject obj_secondWindow;
    
    /// <summary>自動再生ボタン</summary>
    [SerializeField]
    private GameObject obj_auto;
    /// <summary>自動再生ボタン文字</summary>
    [SerializeField]
    private GameObject obj_auto_text;
    /// <summary>自動再生ボタン下向き矢印</summary>
    [SerializeField]
    private GameObject obj_auto_text_arrow1;
    /// <summary>自動再生ボタン上矢印</summary>
    [SerializeField]
    private GameObject obj_auto_text_arrow2;
    /// <summary>自動再生ボタン下矢印</summary>
    [SerializeField]
    private GameObject obj_auto_text_arrow3;

    /// <summary>ランチャー</summary>
    [SerializeField]
    private GameObject obj_launcher;
    /// <summary>ランチャーメニュー</summary>
    [SerializeField]
    private GameObject obj_launcher_menu;
    /// <summary>ランチャーアイコン</summary>
    [SerializeField]
    private GameObject obj_launcher_icon;
    /// <summary>スキップボタン</summary>
    [SerializeField]
    private EX2D_Button m_skipButton;
    /// <summary>自動再生ボタン</summary>
    [SerializeField]
    private EX2D_Button m_autoButton;

    /// <summary>
    /// Parent passed to SkipMenu.Init when the skip menu opens. It is set from outside through
    /// SetDialogParent, and its Z counterpart is set through SetDialogLocalPosZ.
    /// </summary>
    private Transform skipParent = null;

    /// <summary>
    /// True once the current swipe has moved the active window into history. Update resets it to
    /// false when the swipe stops, so SetTalkHistory runs once per swipe; OpenOptionWindow sets it
    /// too.
    /// </summary>
    private bool historyWindowFlag;

    /// <summary>現在のウインドウ</summary>
    private GameObject currentWindow = null;
    /// <summary>
    /// The speech window now being written to. SetTalkHistory moves it under swipe_parent, and
    /// PlayUIClose/PlayUIOpen reparent and toggle it.
    /// </summary>
    public GameObject CurrentWindow
    {
        get { return currentWindow; }
        set { currentWindow = value; }
    }

    private SpeakWindow currentWindowComponent = null;
    public SpeakWindow CurrentWindowComponent
    {
        get { return currentWindowComponent; }
        set { currentWindowComponent = value; }
    }

    private float skipDialogLocalPosZ = 0f;

    [SerializeField]
    private GameObject swipe_parent = null;

    /// <summary>
    /// Area background local position captured in Open and written back in ReSetAreaObject, undoing
    /// any move made during the talk.
    /// </summary>
    private Vector3 m_BGLocalPos;
    /// <summary>
    /// Set by CreateAreaWindow; ReSetAreaObject replays it at teardown when present.
    /// </summary>
    private Animation m_WindmillObjAnime = null;

    public GameObject SwipeParent { get { return swipe_parent; } }
    
    private float swipe_window_index = 0.0f;

    public Animation WindmillAnimation { get { return m_WindmillObjAnime; } }
    public float SwipeWindowIndex { get { return swipe_window_index; } set { swipe_window_index = value; } }

    /// <summary>次の音声SEをスキップする場合はtrue</summary>
    private bool m_DoesSupressNextTalkSE;
    public bool DoesSupressNextTalkSE { get { return m_DoesSupressNextTalkSE; } set { m_DoesSupressNextTalkSE = value; } }

    /// <summary>再生音声ファイル継承用のパス</summary>
    private string m_CurrentPathTalkVoice;
    public string CurrentTalkVoice { get { return m_CurrentPathTalkVoice; } set { m_CurrentPathTalkVoice = value; } }

    [SerializeField]
    private exSprite obj_fade_back;

    // NOTE: UIの消し忘れ対策
    [SerializeField]
    private exSpriteBorder talk_ui_fade_back = null;

    public exSprite FadeBack { get { return obj_fade_back; } }

    // NOTE: カットイン文字送りスピード
    public float text_speed = 0.0f;

    // NOTE: 会話ウィンドウのTextオブジェクトのデフォルト座標
    private float text_default_localPosition = 0.0f;
    public TalkTarget.TARGET oldTalkTarget = TalkTarget.TARGET.NONE;

    public string TextMessageChara
    {
        get { return text_message_chara_source; }
        set { text_message_chara_source = value; }
    }

    public string TextMessage
    {
        get { return text_message_source; }
        set { text_message_source = value; }
    }

    /// <summary>
    /// Number of pending in/out tweens. StartWindow and CloseWindow add one per matching tween, and
    /// OnActionComplete subtracts one and calls Next at zero or below.
    /// </summary>
    private int action_count = 0;

    public int ActionCount { get { return action_count; } set { action_count = value; } }
    /// <summary>
    /// While true and no play lock is held, Update calls Play on the current command every frame.
    /// </summary>
    private bool play_repeatedly = false;
    public bool PlayRepeateDly { get { return play_repeatedly; } set { play_repeatedly = value; } }

    /// <summary>
    /// -1 means there is no BGM to restore. Otherwise delete plays this id, through an intro if
    /// m_endReBgmIntroId is set, and then resets both ids to -1.
    /// </summary>
    private int endReBgmId = -1;
    public int EndReBgmId { get { return endReBgmId; } set { endReBgmId = value; } }
    private int m_endReBgmIntroId = -1;
    /// <summary>
    /// BGM index recorded at the start of _PlayCoroutine. If a different BGM is playing when the
    /// talk ends, the coroutine plays this one again. Because the field is public, it can be
    /// changed during the talk before that check.
    /// </summary>
    public int bgmHistoryIndex = -1;
    private string text_message_chara_source = string.Empty;
    private string text_message_source = string.Empty;

    public void SetReBgmIntroId( int _id )  {  m_endReBgmIntroId = _id;  } // Talk再生終了後にイントロ再生
    public void SetReBgmIntroTiming( float _t )  {  m_introFadeTiming = _t;  } // Talk再生終了後のBGM切り替わりタイミング
    
    /// <summary>
    /// Set by a PREFADE script line during import and reset to false at the start of Open. When
    /// true, _PlayCoroutine skips its master fade-in wait.
    /// </summary>
    public bool m_IsPreFade = false;
    private int m_scriptId;
    /// <summary>
    /// The typing SE plays only when the shown length is a multiple of this value; values below 1
    /// are treated as 1.
    /// </summary>
    public int textSkipSERange = 2;
    private GameObject m_owner = null;
    public GameObject Owner { get { return m_owner; } }
    /// <summary>
    /// Recreated empty in each Open.
    /// </summary>
    public Dictionary<int, Vector3> dl_image_index_scale_dic;
    /// <summary>
    /// Reset in Open, then counted up during import by each DLIMG and DLBG184OVERIMG line, even
    /// when the line fails to parse.
    /// </summary>
    public int dl_image_count = 0;

    private float m_introFadeTiming;
    private GameObject skipMenu = null;

    public bool DebugEventCommandSkip
    {
        get { return false; }
        set { m_DebugEventCommandSkip = value; }
    }

    public bool DebugAutoTextSkip
    {
        get { return false; }
        set { m_DebugAutoTextSkip = value; }
    }

    public bool PlayLockFlag { get { return m_playLockFlag; } set { m_playLockFlag = value; } }

    public delegate void OnCloseCompleteDelegte();

    /// <summary>
    /// Commands in script order. command_index starts at -1, so the first Next plays index 0.
    /// </summary>
    private List<Command> command_list = new List<Command>();
    private int command_index = -1;
    private OnCloseCompleteDelegte onCloseCompleteDelegte = null;
    /// <summary>
    /// The state is EXEC while playing, MENU while the skip menu is open (with the previous state
    /// saved in state_bk), and EXIT once Exit has run. Exit ignores calls in any other state, so
    /// teardown happens once.
    /// </summary>
    private STATE state = STATE.EXEC;
    private STATE state_bk = STATE.EXEC;
    public string event_file_name = "sample";

    public enum STATE
    {
        EXEC,
        EXIT,
        MENU,
    }

    public enum COMMAND
    {
        EXIT,
        IMG,
        NAME,
        OPEN,
        CLOSE,
        IN,
        OUT,
        TALK,
        EVENT,
        FADE,
    };
    
    private bool m_DebugEventCommandSkip = false;
    private bool m_DebugAutoTextSkip = false;

    private bool m_needFadeOut;
    private bool m_playLockFlag;

    public GameObject m_AreaBg = null;

    /// <summary>
    /// Hand-stepped coroutines. Update calls MoveNext on each one every frame and drops the
    /// finished ones; Wait adds to this list.
    /// </summary>
    public List<System.Collections.IEnumerator> m_Enumerator = new List<System.Collections.IEnumerator>();

    /// <summary>Ex2d のテキスト表示する際にダウンロード中であることをフラグで示す</summary>
    private bool m_isDownloadingEffect;
    /// <summary>Prefab の動的ロード使用のフラグ</summary>
    private bool m_isDownloadingCutScene;
    /// <summary>アニメーションバンドル生成オブジェクトのポインタ</summary>
    private GameObject m_effectObject;
    /// <summary>Prefab（アニメーションバンドル生成オブジェクト）のポインタ</summary>
    private GameObject m_cutSceneObject;
    /// <summary>CutScene 演出中に表示するスキップ用のUI</summary>
    private GameObject m_skipUI;
    /// <summary>スキップ用のタップ入力</summary>
    private bool m_isSkipInput;

    public bool IsDownloadingEffect{
        set { m_isDownloadingEffect = value; }
        get { return m_isDownloadingEffect; }
    }

    public bool IsDownloadingCutScene{
        set { m_isDownloadingCutScene = value; }
        get { return m_isDownloadingCutScene; }
    }

    /// <summary>一時的にフォーカスを切り替えたい場合</summary>
    public bool forceFocusFlag = false;
    /// <summary>強制凝視したいターゲット</summary>
    public TalkTarget.TARGET forceFocusTarget;

    /// <summary>発言者に吹き出しの鼻を向けないようにする</summary>
    public bool forceNozzleFlag = false;
    /// <summary>強制非凝視したいターゲット</summary>
    public TalkTarget.TARGET forceNozzleTarget;

    /// <summary>
    /// Created by the first DLIMGTUTORIAL line, which also sets m_tutorialFlag. Open then requests
    /// each name as a PNG and delays OpenWindow until the request answers.
    /// </summary>
    private ArrayList m_tutorialImageNames;
    private Dictionary<string, Texture2D> m_tutorialImageDict;
    public Dictionary<string, Texture2D> TutorialImageDict { get { return m_tutorialImageDict; } }
    public bool m_tutorialFlag = false;

    /// <summary>会話を進められる状態か</summary>
    private bool m_isCompleteCurrentText;
    /// <summary>
    /// Next clears this flag, and AutoTalkNoVoiceDelay sets it after the post-text delay. Update
    /// auto-advances only while it is true.
    /// </summary>
    public bool IsCompleteCurrentText { get { return m_isCompleteCurrentText; } set { m_isCompleteCurrentText = value; } }

    /// <summary>自動会話再生ボタンスプライト</summary>
    private exSprite m_objAutoSprite;
    /// <summary>ランチャーアイコンスプライト</summary>
    private exSprite m_objLauncherIconSprite;
    /// <summary>次に進むまでのディレイ制御</summary>
    private Coroutine m_autoTalkDelayCoroutine;
    /// <summary>AUTOボタンを光らせコルーチン</summary>
    private Coroutine m_autoTalkArrowAnimeCoroutine;
    /// <summary>メニューがランチャーから開かれているかのフラグ</summary>
    private bool m_isLaunchedMenu;
    /// <summary>メニューを開閉中のアニメーションフラグ</summary>
    private bool m_isPlayingLaunchAnime;

    /// <summary>エフェクトのオフセット値を記憶</summary>
    private Dictionary<string, Vector3> m_cachedEffectOffsetDictionary;
    /// <summary>エフェクトの回転値を記憶</summary>
    private Dictionary<string, Vector3> m_cachedEffectRotationDictionary;
    /// <summary>エフェクトのスケール値を記憶</summary>
    private Dictionary<string, Vector3> m_cachedEffectScaleDictionary;

    public Dictionary<string, Vector3> CachedEffectOffsetDictionary { get { return m_cachedEffectOffsetDictionary; } }
    public Dictionary<string, Vector3> CachedEffectRotationDictionary { get { return m_cachedEffectRotationDictionary; } }
    public Dictionary<string, Vector3> CachedEffectScaleDictionary { get { return m_cachedEffectScaleDictionary; } }

    private void OnYaComplete(){
    }

    /// <summary>
    /// Does nothing until a speech window exists; otherwise forwards the call to that window along
    /// with this manager.
    /// </summary>
    public void SetNozzle(TalkTarget.TARGET _target, bool allDeleteFlag = false, bool force = false)
    {
        if (currentWindowComponent == null) return;
        currentWindowComponent.SetNozzle(_target, this, allDeleteFlag, force);
    }

    /// <summary>
    /// Releases the play lock, which Next and the repeat loop in Update honor, and re-enables
    /// swiping for this object.
    /// </summary>
    private void CompSlideWindow()
    {
        m_playLockFlag = false;
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
    }

    /// <summary>
    /// Lowers BGM when the singleton initializes. OnDestroy undoes this through RecoverBGM, so the
    /// two stay paired with this object's lifetime.
    /// </summary>
    protected override void Initialize()
    {
        SuppressBGM();
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
        RecoverBGM();
    }

    /// <summary>
    /// Does nothing without a SoundManager or when the voice master volume is 0. Otherwise the
    /// target is the lower of the current BGM volume and 0.596 times the voice volume. For example,
    /// BGM 1.0 and voice 0.5 give min(1.0, 0.298) = 0.298. That value becomes the suppress-ratio
    /// target and is faded to over 0.25 s.
    /// </summary>
    private void SuppressBGM()
    {
        SoundManager soundMan = EL_Singleton<SoundManager>.GetInstance();
        if (soundMan == null) return;

        float voiceMasterVol = soundMan.GetVOICEMasterVolume();
        if (voiceMasterVol <= 0f) return; // ボイスが未聴なら抑制しない

        float bgmTargetVolume = Mathf.Min( soundMan.GetBGMVolume(), (soundMan.GetVoiceVolume() * 0.596f) );
        soundMan.SetBGMSuppressRatioByTargetVolume(bgmTargetVolume);
        soundMan.ChangeBGMVolumeWithFade(bgmTargetVolume, 0.25f);
    }

    /// <summary>
    /// Resets the suppress ratio to 1, then fades over 0.25 s to the BGM volume read after that
    /// reset.
    /// </summary>
    private void RecoverBGM()
    {
        SoundManager soundMan = EL_Singleton<SoundManager>.GetInstance();
        if (soundMan == null) return;

        soundMan.SetBGMSuppressRatio(1f);
        float volume = soundMan.GetBGMVolume();
        soundMan.ChangeBGMVolumeWithFade(volume, 0.25f);
    }

    /// <summary>
    /// Entry point that every other overload funnels into. It reuses the existing singleton or
    /// builds one through TalkStoryUtil.GenTalkObject, then runs _PlayCoroutine on it. If neither
    /// path yields an object, nothing runs and onEnd is not called.
    /// </summary>
    public static void CreateAndOpen(GameObject owner, OnCloseCompleteDelegte onEnd, string images, string sounds, string ses, string script, bool needFadeOut = true, int scriptId = 0)
    {
        GameObject obj = null;

        TalkStoryManager talk_manager = EL_Singleton<TalkStoryManager>.GetInstance();
        if (talk_manager != null)
        {
            obj = talk_manager.gameObject;
        }
        else
        {
            obj = TalkStoryUtil.GenTalkObject(owner);
            talk_manager = EL_Singleton<TalkStoryManager>.GetInstance();
        }

        if (obj != null)
        {
            talk_manager.StartCoroutine(talk_manager._PlayCoroutine(owner, onEnd, images, sounds, ses, script, needFadeOut, scriptId));
        }
    }

    /// <summary>
    /// Uses the GameManager singleton; the next overload calls onEnd straight away if that
    /// singleton is null.
    /// </summary>
    public static void CreateAndOpen(GameObject owner, OnCloseCompleteDelegte onEnd, QuestData.TalkType talkType, bool needFadeOut = true, int scriptId = 0)
    {
        GameManager gameMan = EL_Singleton<GameManager>.GetInstance();
        CreateAndOpen(owner, onEnd, gameMan, talkType, needFadeOut, scriptId);
    }

    /// <summary>
    /// With no GameManager, onEnd is called at once and nothing plays; otherwise the call continues
    /// with the current quest's data.
    /// </summary>
    public static void CreateAndOpen(GameObject owner, OnCloseCompleteDelegte onEnd, GameManager gameMan, QuestData.TalkType talkType, bool needFadeOut = true, int scriptId = 0)
    {
        if (gameMan == null)
        {
            if (onEnd != null) onEnd();
            return;
        }

        QuestData questData = gameMan.GetCurrentQuestData();
        CreateAndOpen(owner, onEnd, questData, talkType, needFadeOut, scriptId);
    }

    /// <summary>
    /// Picks the talk of the given type from the quest; a null quest ends with onEnd immediately.
    /// </summary>
    public static void CreateAndOpen(GameObject owner, OnCloseCompleteDelegte onEnd, QuestData questData, QuestData.TalkType talkType, bool needFadeOut = true, int scriptId = 0)
    {
        if (questData == null)
        {
            if (onEnd != null) onEnd();
            return;
        }

        QuestData.TalkData talkData = questData.GetTalkData(talkType);
        CreateAndOpen(owner, onEnd, talkData, needFadeOut, scriptId);
    }

    /// <summary>
    /// Talk data that TalkData.IsNullOrEmpty reports as empty ends with onEnd immediately.
    /// Otherwise its image, sound, SE and text fields go to the string overload.
    /// </summary>
    public static void CreateAndOpen(GameObject owner, OnCloseCompleteDelegte onEnd, QuestData.TalkData talkData, bool needFadeOut = true, int scriptId = 0)
    {
        if (QuestData.TalkData.IsNullOrEmpty(talkData))
        {
            if (onEnd != null) onEnd();
            return;
        }

        CreateAndOpen(owner, onEnd, talkData.talkImg, talkData.talkSound, talkData.talkSE, talkData.talkText, needFadeOut, scriptId);
    }

    /// <summary>
    /// Same as the QuestData.TalkData overload, using TalkInfoData's own emptiness check.
    /// </summary>
    public static void CreateAndOpen(GameObject owner, OnCloseCompleteDelegte onEnd, TalkInfoData talkData, bool needFadeOut = true, int scriptId = 0)
    {
        if (TalkInfoData.IsNullOrEmpty(talkData))
        {
            if (onEnd != null) onEnd();
            return;
        }

        CreateAndOpen(owner, onEnd, talkData.talkImg, talkData.talkSound, talkData.talkSE, talkData.talkText, needFadeOut, scriptId);
    }

    /// <summary>
    /// Runs these steps in order, waiting a frame at a time for each callback: download images,
    /// download voices and SEs, hide battle UI, fade in unless a pre-fade was requested, play the
    /// talk, show battle UI again, restore BGM, and call onEnd. An empty script calls onEnd and
    /// stops before anything loads.
    /// </summary>
    private IEnumerator _PlayCoroutine(GameObject owner, OnCloseCompleteDelegte onEnd, string images, string sounds, string ses, string script, bool needFadeOut = true, int scriptId = 0)
    {
        if (string.IsNullOrEmpty(script))
        {
            if (onEnd != null) onEnd();
            yield break;
        }

        bgmHistoryIndex = EL_Singleton<SoundManager>.GetInstance().LastBgmIndex; // Talk再生開始時にBGM内容を記憶

        bool isEnd = false;
        // NOTE: load images
        TalkStoryUtil.DownloadImages(images, (textures) =>
        {
            isEnd = true;
        });
        // Resumes only after the download callback sets isEnd.
        while (!isEnd) { yield return 0; }

        isEnd = false;
        // NOTE: load sounds
        TalkStoryUtil.DownloadSounds(sounds, ses, () =>
        {
            isEnd = true;
        });
        while (!isEnd) { yield return 0; }

        // Battle, quiz, buff and event UI stay hidden for the whole talk and come back once
        // StartTalk's callback fires.
        SetActiveAllBattleUI(false);

        // フェードしていないなら (AreaMap -> Talk)
        if (!EL_Singleton<TalkStoryManager>.GetInstance().m_IsPreFade)
        {
            // NOTE: fade in
            EL_Singleton<FaderManager>.GetInstance().FadeIn_Master(null);

            // NOTE: wait fade
            while (EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER))
            {
                yield return 0;
            }
        }
        else
        {
            // With a pre-fade, the fade wait is skipped and only the tips display is turned off.
            EL_Singleton<FaderManager>.GetInstance().SetTipsActive(false);
        }

        isEnd = false;
        // NOTE: play talk
        TalkStoryUtil.StartTalk(owner, script, () =>
        {
            isEnd = true;
        }, needFadeOut, 0);
        while (!isEnd) { yield return 0; }

        SetActiveAllBattleUI(true);

        // Talk後のBGMを更新
        if( EL_Singleton<SoundManager>.GetInstance().LastBgmIndex != bgmHistoryIndex ){
            EL_Singleton<SoundManager>.GetInstance().PlayBgm( (SoundManager.BGM)bgmHistoryIndex , 0 );
        }
        
        // NOTE: call callback
        if (onEnd != null) onEnd();
    }

    /// <summary>
    /// Each manager is optional and is skipped when its singleton is missing. Deck and buff take
    /// the inverted flag because their setters hide rather than show.
    /// </summary>
    private static void SetActiveAllBattleUI(bool isActive)
    {
        DeckManager deckManager = EL_Singleton<DeckManager>.GetInstance();
        if (deckManager != null)
        {
            deckManager.SetHideDeck(!isActive);
        }

        QuizManager quizMng = EL_Singleton<QuizManager>.GetInstance();
        if (quizMng != null)
        {
            quizMng.SetActiveAnswerWindowsRendering(isActive);
            quizMng.SetEnemyUIActivateFlag(isActive);
        }

        FieldBuffManager fieldBuffMan = EL_Singleton<FieldBuffManager>.GetInstance();
        if (fieldBuffMan != null)
        {
            fieldBuffMan.SetHideBuffAll(!isActive);
        }

        SetActiveBattleUI(isActive);

        SetActiveEventUI(isActive);
    }

    /// <summary>
    /// Walks GameManager, then battleUI, then its BattleUI component, returning quietly at the
    /// first missing link.
    /// </summary>
    private static void SetActiveBattleUI(bool isActive)
    {
        GameManager gMgr = EL_Singleton<GameManager>.GetInstance();
        if (gMgr == null)
        {
            return;
        }

        if (gMgr.battleUI == null)
        {
            return;
        }

        BattleUI battleUi = gMgr.battleUI.GetComponent<BattleUI>();
        if (battleUi == null)
        {
            return;
        }

        battleUi.SetActiveAllBattleUI(isActive);
    }

    /// <summary>
    /// Needs both the quest and quiz managers. Only the DefenseLineBattle event controller is
    /// toggled, and only when the quest has that event type.
    /// </summary>
    private static void SetActiveEventUI(bool isActive)
    {
        QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
        QuizManager quizManager = EL_Singleton<QuizManager>.GetInstance();
        if (questManager == null || quizManager == null)
        {
            return;
        }

        if (questManager.IsEventType(QuestData.AdditionalEventType.DefenseLineBattle))
        {
            questManager.SetActiveEventController(QuestData.AdditionalEventType.DefenseLineBattle, isActive);
        }
    }

    #region Talking
    public void Open(string _event_file_name, GameObject _owner, OnCloseCompleteDelegte handle = null, bool needFadeOut = true, string scriptText = null, bool isSkip = false, int scriptId = 0 )
    {
        m_owner = _owner;
        onCloseCompleteDelegte = handle;

        m_scriptId = scriptId;
        dl_image_count = 0;

        this.event_file_name = "Voice/voice_" + _event_file_name;

        m_IsPreFade = false;

        if (scriptText != null)
        {
            scriptText =  scriptText.Replace( "@N@", "\n" );
            scriptText =  scriptText.Replace( "@EN@", "\\n" );
            import(scriptText.Split('\n'));
        }
        else
        {
            try
            {
                string[] lines = readFileCSV(this.event_file_name);
                import(lines);
            }
            catch (Exception)
            {
            }
        }

        // Builds talkstory/<name>.png paths in list order. The callback re-reads names by index,
        // so the texture order must match the path order.
        if (m_tutorialFlag)
        {
            string[] pathArray = new string[m_tutorialImageNames.Count];
            for (int i = 0; i < m_tutorialImageNames.Count; ++i)
            {
                pathArray[i] = "talkstory/" + (string)m_tutorialImageNames[i] + ".png";
            }

            NetworkRequestManager.GetInstance().requestImagesByPath(pathArray, (int result, Texture2D[] textureArray) => {
                // The dictionary is filled only when one texture came back per path, and a
                // duplicate name keeps its first texture. OpenWindow is called in either case.
                if (pathArray.Length == textureArray.Length)
                {
                    m_tutorialImageDict = new Dictionary<string, Texture2D>();
                    for (int i = 0; i < textureArray.Length; ++i)
                    {
                        if (!m_tutorialImageDict.ContainsKey((string)m_tutorialImageNames[i]))
                        {
                            m_tutorialImageDict.Add((string)m_tutorialImageNames[i], textureArray[i]);
                        }
                    }
                }

                OpenWindow();
            });
        }

        m_needFadeOut = needFadeOut;

        TargetLeft.Initialize();
        TargetRight.Initialize();
        TargetCenter.Initialize();

        SetActiveBackGroundObject(false);

        // NOTE: update array index
        dl_image_index_scale_dic = new Dictionary<int, Vector3>();

        // The launcher is shown by default. When the tutorial id equals COMPLETE, it is hidden and
        // auto-play is forced off.
        obj_launcher.SetActive(true);
        if (Consts.TUTORIAL_ID.COMPLETE == PlayersStatus.GetInstance().GetTutorialId())
        {
            obj_launcher.SetActive(false);
            PlayersStatus.GetInstance().SetAutoPlayTalk(0);
        }

        // Non-tutorial scripts open at once; tutorial scripts open from the download callback
        // above.
        if (!m_tutorialFlag)
        {
            OpenWindow();
        }

        // Swiping is disabled while the window opens. CompSlideWindow, SetInputEnableWithoutSkip
        // or delete turn it back on.
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(false, gameObject);
        obj_block.SetActive(false);

        // Captured so ReSetAreaObject can put the background back at teardown.
        if ((EL_Singleton<AreaManager>.GetInstance() != null) && (EL_Singleton<AreaManager>.GetInstance().BG != null))
        {
            m_BGLocalPos = EL_Singleton<AreaManager>.GetInstance().BG.transform.localPosition;
        }

        if (GameManager.GetInstance().IsCoop2P())
        {
            Coop2PManager.GetInstance().SetEmotionLayer("Dialog");
        }

        m_isLaunchedMenu = false;
        // ランチャーの初期化
        if (m_objLauncherIconSprite == null)
        {
            m_objLauncherIconSprite = obj_launcher_icon.GetComponent<exSprite>();
        }
        // The launcher starts closed, so its icon gets the closed-menu sprite that
        // OnLauncherPressed also uses when closing.
        Utils.ReplaceSpriteByName(m_objLauncherIconSprite, "menu_icon_000");

        // Syncs the auto button sprite and arrow animation with the stored auto-play setting.
        UpdateAutoTalkButton();
    }

    /// <summary>
    /// If a talk background was downloaded for the area, fades obj_fade_back from alpha 0 to 1 over
    /// 0.25 s. It then frees the area map texture, puts the talk texture on BG_map and sets
    /// isBackImgDownLoad so Exit restores it. The in-tweens start only after that swap; without a
    /// talk background they start immediately.
    /// </summary>
    public void OpenWindow()
    {
        if (GameManager.GetInstance().IsTalkBgMapDownload() && AreaManager.GetInstance() != null && AreaManager.GetInstance().GetTalkBackTexture() != null)
        {
            iTween.ValueTo(obj_fade_back.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.25f, "onupdate", (Action<float>)((param) =>
            {
                obj_fade_back.color = new Color(0f, 0f, 0f, param);
            }), "oncomplete", (Action)(() =>
            {
                AreaManager.GetInstance().AreaMapDestroyTexture();
                AreaManager.GetInstance().BG_map.renderer.material.mainTexture = AreaManager.GetInstance().GetTalkBackTexture();
                isBackImgDownLoad = true;
                StartWindow();
            })));
        }
        else
        {
            StartWindow();
        }
    }

    /// <summary>
    /// Plays every SimpleITween on obj_adjust_all whose id is "in" and adds one to action_count for
    /// each. As completions arrive through OnActionComplete, Next runs once the count drops to zero
    /// or below. For example, two "in" tweens raise the count by 2, so Next waits for the second
    /// completion.
    /// </summary>
    private void StartWindow()
    {
        SimpleITween[] anim_itw_list = obj_adjust_all.GetComponents<SimpleITween>();

        foreach (SimpleITween anim_itw in anim_itw_list)
        {
            if (anim_itw.id == "in")
            {
                anim_itw.Play();
                ++action_count;
            }
        }
    }

    /// <summary>
    /// Same counting as StartWindow, but for tweens whose id is "out".
    /// </summary>
    public void CloseWindow()
    {
        SimpleITween[] anim_itw_list = obj_adjust_all.GetComponents<SimpleITween>();

        foreach (SimpleITween anim_itw in anim_itw_list)
        {
            if (anim_itw.id == "out")
            {
                anim_itw.Play();
                ++action_count;
            }
        }
    }

    private void OnUpdateFadeColor(float param)
    {
    }

    /// <summary>
    /// Runs only from EXEC or MENU and switches to EXIT first, so repeated calls return early. It
    /// disables the launcher menu buttons, force-closes any open skip menu, hides all three
    /// character slots and drops tutorial textures. It then either restores the area background
    /// before delete (fading to black first if needed) or calls delete directly. The skip KPI is
    /// posted when the player status enables it.
    /// </summary>
    public void Exit()
    {
        if (state != STATE.EXEC && state != STATE.MENU)
        {
            return;
        }

        state = STATE.EXIT;

        SetButtonsInMenuEnable(false);

        // スキップメニューを強制終了
        if (skipMenu != null)
        {
            skipMenu.GetComponent<SkipMenu>().ForceClose();
            GameObject.Destroy(skipMenu);
        }

        TargetCenter.gameObject.SetActive(false);
        TargetRight.gameObject.SetActive(false);
        TargetLeft.gameObject.SetActive(false);

        if (m_tutorialImageDict != null)
        {
            m_tutorialImageDict = null;
        }

        if (isBackImgDownLoad)
        {
            // An alpha of exactly 1 means the screen is already covered, so the fade tween is
            // skipped.
            if (obj_fade_back.color.a != 1f)
            {
                iTween.ValueTo(obj_fade_back.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.25f, "onupdate", (Action<float>)((param) =>
                {
                    obj_fade_back.color = new Color(0f, 0f, 0f, param);
                }), "oncomplete", (Action)(() =>
                {
                    CloseBackImg();
                })));
            }
            else
            {
                CloseBackImg();
            }
        }
        else
        {
            delete();
        }

        if (GameManager.GetInstance().IsCoop2P())
        {
            Coop2PManager.GetInstance().SetEmotionLayer("QuizUI");
        }

        if (PlayersStatus.I.IsEnableSendSkipKPI)
        {
            SendSkipButtonKpi();
        }
    }

    /// <summary>
    /// After the area image is back on the map, resets the default background, frees the talk
    /// texture, and only then runs delete.
    /// </summary>
    private void CloseBackImg()
    {
        DlAreaBackImg(() =>
        {
            AreaManager.GetInstance().SetDefaultBackground();
            AreaManager.GetInstance().DestroyTalkBackTexture();
            delete();
        });
    }

    /// <summary>
    /// Requests the single area background image. Any result other than exactly one texture shows a
    /// network error dialog whose callback retries the same request, so comp runs only after a
    /// successful download.
    /// </summary>
    private void DlAreaBackImg(System.Action comp)
    {
        string[] pathArray = new string[1];
        pathArray[0] = AreaData.BG_AREA_PATH + "/" +AreaManager.GetInstance().GetImgName();

        NetworkRequestManager.GetInstance().requestImagesByPath(pathArray, (int result, Texture2D[] textureArray) =>
        {
            if (textureArray.Length != 1)
            {
                DialogManager.GetInstance().InvokeNetworkErrorDialog(DialogManager.NETWORK_ERROR_TYPE.BATTLE, result, (_result) => DlAreaBackImg(comp));
            }
            else
            {
                AreaManager.GetInstance().AreaMapSetTexture(textureArray[0]);
                comp();
            }
        });
    }

    /// <summary>
    /// Replays the windmill animation if CreateAreaWindow found it, and puts the area background
    /// back where Open found it.
    /// </summary>
    private void ReSetAreaObject()
    {
        if (m_WindmillObjAnime != null)
        {
            m_WindmillObjAnime.Play();
        }
        if ((EL_Singleton<AreaManager>.GetInstance() != null) && (EL_Singleton<AreaManager>.GetInstance().BG != null))
        {
            EL_Singleton<AreaManager>.GetInstance().BG.transform.localPosition = m_BGLocalPos;
        }
    }

    /// <summary>
    /// Teardown after Exit. It restores area objects, moves the last window into history, clears
    /// the effect, plays the out-tweens and releases the prologue texture. It then calls the close
    /// callback and destroys this object, after a masking fade when m_needFadeOut is set. The
    /// callback and destruction happen only when a FaderManager exists, but talk voices are
    /// released and any pending BGM restore runs regardless.
    /// </summary>
    private void delete()
    {
        ReSetAreaObject();
        SetTalkHistory();
        SetActiveBackGroundObject(false);

        DestroyEffectObject();
        CloseWindow();

        GameManager.GetInstance().DestoryCurrentPrologueTexture();

        if (FaderManager.GetInstance() != null)
        {

            if (m_needFadeOut)
            {
                FaderManager.GetInstance().FadeIn_MaskingMenu(() =>
                              {
                                  if (onCloseCompleteDelegte != null)
                                  {
                                      onCloseCompleteDelegte();
                                      onCloseCompleteDelegte = null;
                                  }
                                  // Destroy takes effect at the end of the frame, so gameObject is
                                  // still valid for the SetEnable call that follows.
                                  GameObject.Destroy(gameObject);
                                  EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
                              });
            }
            else
            {
                if (onCloseCompleteDelegte != null)
                {
                    onCloseCompleteDelegte();
                }
                GameObject.Destroy(gameObject);
                EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(true, gameObject);
            }
        }
        
        // 再生音声があればメモリを開放
        EL_Singleton<SoundManager>.GetInstance().ReleaseVoiceHolderByGroup(SoundManager.VOICE_GROUP.Talk);

        // 再生されていたBGMを復帰
        if (endReBgmId != -1)
        {
            // With an intro id set, plays the intro and then the loop BGM, switching at
            // m_introFadeTiming. Both ids then return to -1, so the restore happens once.
            if (m_endReBgmIntroId != -1)
            {
                EL_Singleton<SoundManager>.GetInstance().PlayBGMwithIntro((SoundManager.BGM)m_endReBgmIntroId, (SoundManager.BGM)endReBgmId, m_introFadeTiming);
            }
            else
            {
                EL_Singleton<SoundManager>.GetInstance().PlayBgm((SoundManager.BGM)endReBgmId, 0);
            }
            endReBgmId = -1;
            m_endReBgmIntroId = -1;
        }
    }

    /// <summary>
    /// Silently ignores objects without a TalkCharaStatus.
    /// </summary>
    public void SetAdustCharaStatus(GameObject adust, TalkCharaStatus.DISPLAYSTATUS status)
    {
        TalkCharaStatus script = adust.GetComponent<TalkCharaStatus>();

        if (script != null)
        {
            script.displayStatus = status;
        }
    }

    /// <summary>
    /// Returns NONE when the object has no TalkCharaStatus.
    /// </summary>
    public TalkCharaStatus.DISPLAYSTATUS GetAdustCharaStatus(GameObject adust)
    {
        TalkCharaStatus.DISPLAYSTATUS status = TalkCharaStatus.DISPLAYSTATUS.NONE;

        TalkCharaStatus script = adust.GetComponent<TalkCharaStatus>();
        if (script != null)
        {
            status = script.displayStatus;
        }

        return status;
    }

    /// <summary>
    /// Clears every nozzle, then moves the current window under swipe_parent at local z -60 on
    /// layer TalkUI. Speaker icons are stopped and its back-log button is turned off, so it joins
    /// the scrollable history. Finally SetTalkStart is called on every SpeakWindow under
    /// swipe_parent, including the one just moved.
    /// </summary>
    public void SetTalkHistory()
    {
        SetNozzle(TalkTarget.TARGET.NONE, true, false);

        if (currentWindow != null)
        {
            currentWindow.transform.parent = swipe_parent.transform;
            currentWindow.transform.localPosition = new Vector3(0f, 0f, -60f);
            Utils.SetLayerChildren(currentWindow, "TalkUI");
            StopAllSpekaIconAnimation();
            CurrentWindowComponent.SetBackLogButtonEnable(false);
        }

        if (swipe_parent == null) return;
        Transform[] children = swipe_parent.GetComponentsInChildren<Transform>();

        foreach (Transform child in children)
        {
            SpeakWindow component = child.GetComponent<SpeakWindow>();
            if (component == null) continue;
            component.SetTalkStart();
        }
    }

    /// <summary>
    /// State for one repeating effect. Update adds unscaled time to checkTime and respawns the
    /// effect on each parent once checkTime exceeds loopTime.
    /// </summary>
    public struct LoopEffect
    {
        public string name;
        public GameObject[] paretns;
        public GameObject effect;
        public float loopTime;
        public float checkTime;
    }

    private void Update()
    {
        if (loopEffectList.Count != 0)
        {
            for (int i = 0; i < loopEffectList.Count; ++i)
            {
                // LoopEffect is a struct, so the list indexer returns a copy. The changed copy
                // must be written back, or the elapsed time would never accumulate.
                LoopEffect p = loopEffectList[i];
                p.checkTime += Time.unscaledDeltaTime;
                loopEffectList[i] = p;
                // The check is strictly greater than. With loopTime 2, the effect respawns on the
                // first frame after 2 s have passed, then the timer restarts at 0 and any
                // overshoot is dropped.
                if (loopEffectList[i].checkTime > loopEffectList[i].loopTime)
                {
                    LoopEffectMethod(loopEffectList[i].paretns, loopEffectList[i].effect, loopEffectList[i].name);
                    LoopEffect temp = loopEffectList[i];
                    temp.checkTime = 0;
                    loopEffectList[i] = temp;
                }
            }
        }

        if (EL_Singleton<EX2D_SwipeController>.GetInstance() != null)
        {
            // The first frame of a swipe moves the current window into history; historyWindowFlag
            // stays set until the swipe ends.
            if (EL_Singleton<EX2D_SwipeController>.I.isMoved())
            {
                if (!historyWindowFlag)
                {
                    SetTalkHistory();
                    historyWindowFlag = true;
                }
                // スワイプ操作によるTALK画面での自動再生を抑制する
                if (PlayersStatus.GetInstance().GetAutoPlayTalk() == 1)
                {
                    // A swipe while auto-play is on switches auto-play off through the normal
                    // toggle, which also updates the button.
                    SwitchAutoTalkState();
                }
            }
            else
            {
                historyWindowFlag = false;
            }
        }

        // Polls the skip menu every frame. Result 0 returns to the state saved when the menu
        // opened. Result 1 removes all effects, ends the talk and marks talk quests as skippable.
        // Any other result keeps waiting.
        if (state == STATE.MENU)
        {
            int result = skipMenu.GetComponent<SkipMenu>().CheckResult();
            if (result == 0)
            {
                // 戻る
                if (state != STATE.EXIT)
                {
                    state = state_bk;
                }
                GameObject.Destroy(skipMenu);
                skipMenu = null;
            }
            else if (result == 1)
            {
                // スキップ実行
                state = STATE.EXEC;
                AllDestroyEffect();
                Exit();
                GameObject.Destroy(skipMenu);
                skipMenu = null;
                SkipAllTalkQuest();
            }
        }

        // Auto-advance acts like a tap on each frame where auto-play is on, the text is complete
        // (after its delay), no voice is playing and no dialog is open.
        if ((state == STATE.EXEC) && (PlayersStatus.GetInstance().GetAutoPlayTalk() == 1) && m_isCompleteCurrentText && (!EL_Singleton<SoundManager>.GetInstance().IsPlayingVoice) && (EL_Singleton<DialogManager>.GetInstance().GetDialog() == null))
        {
            OnPressed(null);
        }

        // Replays the current command every frame while repeat mode is on and no lock is held.
        if (play_repeatedly && !m_playLockFlag && command_index < command_list.Count)
        {
            command_list[command_index].Play();
        }

        // NOTE: enumerator
        if (m_Enumerator != null && m_Enumerator.Count > 0)
        {
            // Iterates backwards so that removing a finished enumerator does not shift the ones
            // still to visit.
            for (var i = m_Enumerator.Count - 1; i >= 0; i--)
            {
                var enumerator = m_Enumerator[i];

                if (!enumerator.MoveNext()) m_Enumerator.Remove(enumerator);
            }
        }
    }

    /// <summary>
    /// Queues a timer on m_Enumerator. After time seconds it re-enables input and advances to the
    /// next command.
    /// </summary>
    public void Wait(float time)
    {
        m_Enumerator.Add(_Wait(time));
    }

    private IEnumerator _Wait(float time)
    {
        // Uses scaled Time.time, unlike loop effects, so changing the time scale changes how long
        // this wait lasts.
        float startTime = Time.time;

        while (Time.time - startTime < time)
        {
            yield return null;
        }
        SetInputEnableWithoutSkip(true);
        Next();
    }

    /// <summary>
    /// While the play lock is held, the call does nothing and the index is unchanged. Otherwise the
    /// index is pre-incremented: from -1 the first call plays command 0, and stepping past the last
    /// command calls Exit. Before the command plays, any pending auto-advance delay is cancelled
    /// and the text is marked incomplete.
    /// </summary>
    public void Next()
    {
        if (m_playLockFlag) return;

        if (++command_index < command_list.Count)
        {
            if (m_autoTalkDelayCoroutine != null)
            {
                StopCoroutine(m_autoTalkDelayCoroutine);
            }

            IsCompleteCurrentText = false;
            command_list[command_index].Play();
        }
        else
        {
            Exit();
        }
    }

    /// <summary>
    /// The check is &lt;= 0, so an extra completion beyond the counted tweens still advances.
    /// </summary>
    private void OnActionComplete()
    {
        if (--action_count <= 0)
        {
            Next();
        }
    }

    /// <summary>
    /// Posts where the player skipped. For quest 12 cleared 3 times, script 0, at command index 4
    /// of 20, the query is questId:12|clearCnt:3|scrId:0|cmdNo:5|cmdMax:20, since cmdNo is 1-based.
    /// Without a valid quest, questId is 0 and clearCnt is -1. Nothing is sent when AsyncManager is
    /// not valid.
    /// </summary>
    private void SendSkipButtonKpi()
    {
        if (!AsyncManager.IsValid())
        {
            return;
        }

        QuestData questData = GameManager.I.GetCurrentQuestData();
        bool isValidQuest = (questData != null && QuestManager.IsValid());

        var sb = new System.Text.StringBuilder();
        sb.AppendFormat("questId:{0}", isValidQuest ? questData.id : 0);
        sb.AppendFormat("|clearCnt:{0}", isValidQuest ? questData.clearCount : -1);
        sb.AppendFormat("|scrId:{0}", m_scriptId);
        sb.AppendFormat("|cmdNo:{0}", command_index + 1);
        sb.AppendFormat("|cmdMax:{0}", command_list == null ? -1 : command_list.Count);

        AsyncManager.I.PostSubDataWithQueryParam(AsyncManager.PostType.TALK_SKIP_KPI, sb.ToString());
    }

    /// <summary>
    /// Start and complete handlers exist for each slot and layer. The In handlers show that layer's
    /// character; the Out handlers hide it and then count down pending tweens through
    /// OnActionComplete.
    /// </summary>
    private void OnActionStartInLBack()
    {
        TargetLeft.SetActiveCharaObject(TalkTarget.Layer.BACK, true);
    }

    private void OnActionStartInLCenter()
    {
        TargetLeft.SetActiveCharaObject(TalkTarget.Layer.CENTER, true);
    }

    private void OnActionStartInLFront()
    {
        TargetLeft.SetActiveCharaObject(TalkTarget.Layer.FRONT, true);
    }

    private void OnActionCompleteOutLBack()
    {
        TargetLeft.SetActiveCharaObject(TalkTarget.Layer.BACK, false);
        OnActionComplete();
    }

    private void OnActionCompleteOutLCenter()
    {
        TargetLeft.SetActiveCharaObject(TalkTarget.Layer.CENTER, false);
        OnActionComplete();
    }

    private void OnActionCompleteOutLFront()
    {
        TargetLeft.SetActiveCharaObject(TalkTarget.Layer.FRONT, false);
        OnActionComplete();
    }

    private void OnActionStartInRBack()
    {
        TargetRight.SetActiveCharaObject(TalkTarget.Layer.BACK, true);
    }

    private void OnActionStartInRCenter()
    {
        TargetRight.SetActiveCharaObject(TalkTarget.Layer.CENTER, true);
    }

    private void OnActionStartInRFront()
    {
        TargetRight.SetActiveCharaObject(TalkTarget.Layer.FRONT, true);
    }

    private void OnActionCompleteOutRBack()
    {
        TargetRight.SetActiveCharaObject(TalkTarget.Layer.BACK, false);
        OnActionComplete();
    }

    private void OnActionCompleteOutRCenter()
    {
        TargetRight.SetActiveCharaObject(TalkTarget.Layer.CENTER, false);
        OnActionComplete();
    }
    private void OnActionCompleteOutRFront()
    {
        TargetRight.SetActiveCharaObject(TalkTarget.Layer.FRONT, false);
        OnActionComplete();
    }

    private void OnActionStartInCBack()
    {
        TargetCenter.SetActiveCharaObject(TalkTarget.Layer.BACK, true);
    }

    private void OnActionStartInCCenter()
    {
        TargetCenter.SetActiveCharaObject(TalkTarget.Layer.CENTER, true);
    }

    private void OnActionStartInCFront()
    {
        TargetCenter.SetActiveCharaObject(TalkTarget.Layer.FRONT, true);
    }

    private void OnActionCompleteOutCBack()
    {
        TargetCenter.SetActiveCharaObject(TalkTarget.Layer.BACK, false);
        OnActionComplete();
    }

    private void OnActionCompleteOutCCenter()
    {
        TargetCenter.SetActiveCharaObject(TalkTarget.Layer.CENTER, false);
        OnActionComplete();
    }
    private void OnActionCompleteOutCFront()
    {
        TargetCenter.SetActiveCharaObject(TalkTarget.Layer.FRONT, false);
        OnActionComplete();
    }

    /// <summary>
    /// Applies the common scale to every slot. Then, for each of L, C and R, it tests that slot's
    /// bit in the flag mask and sets depth and color, so a slot is brought forward and colored as
    /// focused only when its bit is set. For example, L|R focuses left and right and unfocuses
    /// center.
    /// </summary>
    public void Focus(TalkTarget.TARGET _target)
    {
        FocusScale(_target);

        //LEFT
        bool isEnable = ((_target & TalkTarget.TARGET.L) != 0);
        FocusDepth(TalkTarget.TARGET.L, isEnable);
        FocusColor(TalkTarget.TARGET.L, isEnable);

        //CENTER
        isEnable = ((_target & TalkTarget.TARGET.C) != 0);
        FocusDepth(TalkTarget.TARGET.C, isEnable);
        FocusColor(TalkTarget.TARGET.C, isEnable);

        //RIGHT
        isEnable = ((_target & TalkTarget.TARGET.R) != 0);
        FocusDepth(TalkTarget.TARGET.R, isEnable);
        FocusColor(TalkTarget.TARGET.R, isEnable);
    }

    /// <summary>
    /// Every layer object in all three slots ends up with scale (3.6, 3.6) and local y 46, whatever
    /// the target. The x and z positions are kept.
    /// </summary>
    private void FocusScale(TalkTarget.TARGET _target)
    {
        Vector2 zoom = new Vector2(2.685f, 3.58f);
        float zoomY = 45.75f;

        Vector2 zoomB = new Vector2(3.6f, 3.6f);

        float zoomYB = 46f; //zoomYに下駄を履かせる値

        zoom = zoomB;
        zoomY = zoomYB;

        //LEFT
        var targetObjects = TargetLeft.GetObjects(TalkTarget.ALL_LAYER_MASK);
        foreach (GameObject obj in targetObjects)
        {
            obj.transform.localScale = zoom;
            Vector3 trans = obj.transform.localPosition;
            trans.y = zoomY;
            obj.transform.localPosition = trans;
        }

        //RIGHT
        targetObjects = TargetRight.GetObjects(TalkTarget.ALL_LAYER_MASK);
        foreach (GameObject obj in targetObjects)
        {
            obj.transform.localScale = zoom;
            Vector3 trans = obj.transform.localPosition;
            trans.y = zoomY;
            obj.transform.localPosition = trans;
        }

        //CENTER
        targetObjects = TargetCenter.GetObjects(TalkTarget.ALL_LAYER_MASK);
        foreach (GameObject obj in targetObjects)
        {
            obj.transform.localScale = zoom;
            Vector3 trans = obj.transform.localPosition;
            trans.y = zoomY;
            obj.transform.localPosition = trans;
        }
    }

    /// <summary>
    /// Moves a single slot on Z: focused gives -13 and unfocused -10, minus a per-slot offset of 2
    /// for left, 3 for right and 1 for center. So left is -15 or -12, right -16 or -13, and center
    /// -14 or -11, and no two of these values are equal. Nothing changes when AnalyzeTarget reports
    /// more than one target.
    /// </summary>
    private void FocusDepth(TalkTarget.TARGET _target, bool isEnable)
    {
        TalkTarget.TARGET[] target = TalkTarget.AnalyzeTarget(_target);
        if (target.Length > 1) return;

        Vector3 depth;

        if ((_target & TalkTarget.TARGET.L) != 0)
        {
            depth = TargetLeft.transform.localPosition;
            depth.z = -(isEnable ? 13f : 10f) - 2f;
            TargetLeft.transform.localPosition = depth;
        }
        else if ((_target & TalkTarget.TARGET.R) != 0)
        {
            depth = TargetRight.transform.localPosition;
            depth.z = -(isEnable ? 13f : 10f) - 3f;
            TargetRight.transform.localPosition = depth;
        }
        else if ((_target & TalkTarget.TARGET.C) != 0)
        {
            depth = TargetCenter.transform.localPosition;
            depth.z = -(isEnable ? 13f : 10f) - 1f;
            TargetCenter.transform.localPosition = depth;
        }
    }

    /// <summary>
    /// Accepts only single-slot values; combined flags and NONE match no case and do nothing.
    /// </summary>
    public void FocusColor(TalkTarget.TARGET target, bool isEnable)
    {
        TalkTarget torigerTarget = null;
        switch (target)
        {
            case TalkTarget.TARGET.L:
                torigerTarget = TargetLeft;
                break;
            case TalkTarget.TARGET.C:
                torigerTarget = TargetCenter;
                break;
            case TalkTarget.TARGET.R:
                torigerTarget = TargetRight;
                break;
            default:
                break;
        }
        if (torigerTarget == null) return;
        torigerTarget.SetFocusColor(isEnable);
    }

    public void SetDialogParent(Transform parent)
    {
        skipParent = parent;
    }

    public void SetDialogLocalPosZ(float posZ)
    {
        skipDialogLocalPosZ = posZ;
    }

    #endregion

    #region Events

    /// <summary>
    /// Ignored while a menu tween runs or outside EXEC. Opening swaps the icon, activates the menu
    /// and scales it to y 1 over 0.3 s; the buttons are enabled later by OnCompleteOpenMenu.
    /// Closing disables the buttons before scaling to y 0. iTween reaches the completion methods by
    /// name on this object, so those names must stay as written.
    /// </summary>
    private void OnLauncherPressed(EX2D_Button button)
    {
        if (m_isPlayingLaunchAnime)
        {
            return;
        }

        if (state != STATE.EXEC)
        {
            return;
        }

        m_isPlayingLaunchAnime = true;

        EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);

        if (m_objLauncherIconSprite == null)
        {
            m_objLauncherIconSprite = obj_launcher_icon.GetComponent<exSprite>();
        }

        if (!m_isLaunchedMenu)
        {
            Utils.ReplaceSpriteByName(m_objLauncherIconSprite, "menu_icon_001");
            obj_launcher_menu.SetActive(true);
            iTween.ScaleTo(obj_launcher_menu, iTween.Hash("y", 1f, "time", 0.3f, "isLocal", true, "easeType", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCompleteOpenMenu", "oncompletetarget", gameObject));
        }
        else
        {
            Utils.ReplaceSpriteByName(m_objLauncherIconSprite, "menu_icon_000");
            SetButtonsInMenuEnable(false);
            iTween.ScaleTo(obj_launcher_menu, iTween.Hash("y", 0f, "time", 0.3f, "isLocal", true, "easeType", iTween.EaseType.easeInOutQuad, "oncomplete", "OnCompleteCloseMenu", "oncompletetarget", gameObject));
        }
    }

    /// <summary>
    /// The menu buttons become usable only after the open tween ends.
    /// </summary>
    private void OnCompleteOpenMenu()
    {
        m_isLaunchedMenu = true;
        m_isPlayingLaunchAnime = false;

        SetButtonsInMenuEnable(true);
    }

    /// <summary>
    /// The menu is deactivated only after it has scaled to zero.
    /// </summary>
    private void OnCompleteCloseMenu()
    {
        m_isLaunchedMenu = false;
        m_isPlayingLaunchAnime = false;

        obj_launcher_menu.SetActive(false);
    }

    private void SetButtonsInMenuEnable(bool enable)
    {
        m_skipButton.ButtonEnable = enable;
        m_autoButton.ButtonEnable = enable;
    }

    /// <summary>
    /// Blocked while an effect downloads or outside EXEC. It loads the SkipMenu prefab under this
    /// object at local z -200, initialized with the parent and Z set through SetDialogParent and
    /// SetDialogLocalPosZ. It then switches to MENU so Update polls the menu's result.
    /// </summary>
    private void OnSkipPressed(EX2D_Button button)
    {
        if (m_isDownloadingEffect)
        {
            return;
        }

        if (state != STATE.EXEC)
        {
            return;
        }

        skipMenu = (GameObject)Instantiate(Resources.Load("Prefabs/System/SkipMenu"));
        skipMenu.transform.parent = transform;
        skipMenu.transform.localPosition = new Vector3(0f, 0f, -200f);
        skipMenu.GetComponent<SkipMenu>().Init(skipParent, skipDialogLocalPosZ);
        state_bk = state;
        state = STATE.MENU;
    }

    private void OnAutoTalkPressed(EX2D_Button button)
    {
        if (state != STATE.EXEC)
        {
            return;
        }

        SwitchAutoTalkState();
    }

    /// <summary>
    /// Toggles the stored setting between 0 and 1, leaving any other stored value alone. Blocked
    /// during an effect download.
    /// </summary>
    public void SwitchAutoTalkState()
    {
        if (m_isDownloadingEffect)
        {
            return;
        }

        PlayersStatus playerStatus = PlayersStatus.GetInstance();
        if (playerStatus.GetAutoPlayTalk() == 1)
        {
            playerStatus.SetAutoPlayTalk(0);
        }
        else if (playerStatus.GetAutoPlayTalk() == 0)
        {
            playerStatus.SetAutoPlayTalk(1);
        }

        UpdateAutoTalkButton();
    }

    /// <summary>
    /// On 1, shows the on sprite and text and restarts the arrow blink from its first step. On 0,
    /// shows the off sprite, hides the text and stops the blink. Any other value changes nothing.
    /// </summary>
    public void UpdateAutoTalkButton()
    {
        if (m_objAutoSprite == null)
        {
            m_objAutoSprite = obj_auto.GetComponent<exSprite>();
        }

        if (PlayersStatus.GetInstance().GetAutoPlayTalk() == 1)
        {
            Utils.ReplaceSpriteByName(m_objAutoSprite, "auto_txt_on");
            obj_auto_text.SetActive(true);
            if (m_autoTalkArrowAnimeCoroutine != null)
            {
                StopCoroutine(m_autoTalkArrowAnimeCoroutine);
            }
            m_autoTalkArrowAnimeCoroutine = StartCoroutine(PlayArrowBlinkAnime());
        }
        else if (PlayersStatus.GetInstance().GetAutoPlayTalk() == 0)
        {
            Utils.ReplaceSpriteByName(m_objAutoSprite, "auto_txt_off");
            obj_auto_text.SetActive(false);
            if (m_autoTalkArrowAnimeCoroutine != null)
            {
                StopCoroutine(m_autoTalkArrowAnimeCoroutine);
            }
        }
    }

    /// <summary>
    /// Repeats a 3-second cycle: arrows 2 and 3 hidden for 1 s, then arrow 2 shown for 1 s, then
    /// arrow 3 shown as well for 1 s. It stops only through StopCoroutine.
    /// </summary>
    IEnumerator PlayArrowBlinkAnime()
    {
        while (true)
        {
            obj_auto_text_arrow2.SetActive(false);
            obj_auto_text_arrow3.SetActive(false);
            yield return new WaitForSeconds(1f);
            obj_auto_text_arrow2.SetActive(true);
            yield return new WaitForSeconds(1f);
            obj_auto_text_arrow3.SetActive(true);
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// The blocker is set to the inverse of the flag, while swiping follows the flag. The skip and
    /// launcher buttons are not touched.
    /// </summary>
    public void SetInputEnableWithoutSkip(bool isEnable)
    {
        obj_block.SetActive(!isEnable);
        EL_Singleton<EX2D_SwipeController>.GetInstance().SetEnable(isEnable, gameObject);
    }

    #endregion

    /// <summary>
    /// 生成したエフェクトのインスタンスを保持
    /// </summary>
    public void CreateEffectObject(bool isMovie, UnityEngine.Object bundlePrefab, System.Action onComplete)
    {
        // Parents the instance under this object, with movies at the local origin and other
        // effects at local z -100. An AnimationBundleController is added, and onComplete runs when
        // its playback ends.
        m_effectObject = (GameObject)Instantiate(bundlePrefab);
        Transform tf = m_effectObject.transform;

        if (isMovie)
        {
            tf.parent = gameObject.transform;

            // エフェクトの中で画面サイズを作って、自動で画面サイズに合わせる。
            tf.localPosition = Vector3.zero;
        }
        else
        {
            tf.parent = gameObject.transform;
            tf.localPosition = new Vector3(0.0f, 0.0f, -100f);
        }

        var bundleCtrl = m_effectObject.AddComponent<AnimationBundleController>();
        bundleCtrl.Play(() =>
        {
            onComplete();
        });
    }

    /// <summary>
    /// 生成していたインスタンスを破棄して、自身の参照を破棄
    /// </summary>
    public void DestroyEffectObject()
    {
        if (m_effectObject != null)
        {
            Destroy(m_effectObject);
            m_effectObject = null;
        }
    }

    /// <summary>
    /// Finds MainWindMill by name and keeps the Animation on its wing child for ReSetAreaObject.
    /// Returns false when the windmill is not in the scene.
    /// </summary>
    public bool CreateAreaWindow()
    {
        GameObject windmill = GameObject.Find("MainWindMill");
        if (windmill == null)
        {
            return false;
        }

        m_WindmillObjAnime = windmill.transform.FindChild("Area7_windmill_wing").GetComponent<Animation>();

        return true;
    }

    /// <summary>ディスプレイの再生音設定を継承</summary>
    public void SetSoundPath()
    {
        // Passes the kept voice path to the current window; without a window it does nothing.
        if (CurrentWindowComponent != null)
        {
            CurrentWindowComponent.SetSoundPath(m_CurrentPathTalkVoice);
        }

    }
    public void ResetSoundPath()
    {
        m_CurrentPathTalkVoice = string.Empty;
    }

    /// <summary>
    /// Places the cut scene under this object at local x 5000 with unit scale, clears any earlier
    /// skip input, and runs _Play, which calls onComplete. The object itself stays until
    /// DestroyCutSceneObject.
    /// </summary>
    public void CreateCutSceneObject(UnityEngine.Object bundlePrefab, System.Action onComplete)
    {
        m_cutSceneObject = (GameObject)Instantiate(bundlePrefab);
        Transform tf = m_cutSceneObject.transform;
        tf.parent = this.gameObject.transform;
        tf.localPosition = new Vector3(ASEET_CUTSCENE_GLOBAL_POS_X, 0.0f, 0.0f);
        tf.localScale = Vector3.one;
        m_isSkipInput = false;
        StartCoroutine(_Play(onComplete));
    }

    /// <summary>
    /// Turns off the battle, dialog and both talk cameras, moves the UI camera to (2000, 2000)
    /// keeping its Z, and adds a skip button. It plays the first Animator found, inactive ones
    /// included, through an AnimationBundleController and waits until playback ends or Skip is
    /// called. It then destroys the animated object and skip button, re-enables the cameras, puts
    /// the UI camera back and calls onComplete. Without any Animator it restores at once.
    /// </summary>
    private IEnumerator _Play(System.Action onComplete)
    {
        bool isWait = false;

        GameManager gameMng = GameManager.GetInstance();

        // 演出用カメラの表示位置をカメラ画角外に遠ざける
        Vector3 uiCamOrgPos = gameMng.UICamera.transform.position;

        gameMng.BattleCamera.gameObject.SetActive(false);
        gameMng.UICameraDialog.gameObject.SetActive(false);

        this.uiWindowCamera.gameObject.SetActive(false);
        this.talkWindowCamera.gameObject.SetActive(false);

        gameMng.UICamera.transform.position = new Vector3(UI_CAMERA_TMP_GLOBAL_POS_X, UI_CAMERA_TMP_GLOBAL_POS_Y, uiCamOrgPos.z);

        // CutScene 演出中はスキップできるように
        this._CreateSkipUI(gameMng.UICamera);

        // NOTE: Animator を含むオブジェクトの Bundle だけ制御を行う。
        AnimationBundleController bundleCtrl = null;
        Animator[] animatorList = m_cutSceneObject.GetComponentsInChildren<Animator>(true);
        if (animatorList != null && animatorList.Length > 0)
        {
            Animator anim = animatorList[0];
            bundleCtrl = anim.gameObject.AddComponent<AnimationBundleController>();
        }

        if (bundleCtrl != null)
        {
            bundleCtrl.gameObject.SetActive(true);
            isWait = true;
            bundleCtrl.Play(() =>
                            {
                                isWait = false;
                            }
            );
            // Either the bundle's completion or a tap on the skip button ends the wait.
            while (isWait && !m_isSkipInput)
            {
                yield return 0;
            }
        }

        if (bundleCtrl != null)
        {
            Destroy(bundleCtrl.gameObject);
        }

        this._DestroySkipUI();

        this.uiWindowCamera.gameObject.SetActive(true);
        this.talkWindowCamera.gameObject.SetActive(true);

        gameMng.BattleCamera.gameObject.SetActive(true);
        gameMng.UICameraDialog.gameObject.SetActive(true);
        gameMng.UICamera.transform.localPosition = uiCamOrgPos;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public void DestroyCutSceneObject()
    {
        if (m_cutSceneObject != null)
        {
            Destroy(m_cutSceneObject);
            m_cutSceneObject = null;
        }
    }

    /// <summary>
    /// Spawns the skip button at the camera's world position plus (180, 376, 100), so it follows
    /// wherever the camera was moved. Taps call _OnPressedSkipUI by name, so that method name must
    /// stay.
    /// </summary>
    private void _CreateSkipUI(Camera targetCamera)
    {
        Vector3 WORLD_OFFSET = new Vector3(180.0f, 376.0f, 100.0f);

        m_skipUI = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Supporter/SkipButton"));

        Transform tf = m_skipUI.transform;
        Transform camTf = targetCamera.transform;

        tf.parent = gameObject.transform;
        tf.position = camTf.position + WORLD_OFFSET;

        EX2D_Button uiButton = m_skipUI.GetComponent<EX2D_Button>();
        if (uiButton != null)
        {
            uiButton.CallBackClass = gameObject;
            uiButton.MethodToInvoke = "_OnPressedSkipUI";
        }
    }

    private void _DestroySkipUI()
    {
        if (m_skipUI != null)
        {
            Destroy(m_skipUI);
            m_skipUI = null;
        }
    }

    private void _OnPressedSkipUI(EX2D_Button button)
    {
        Skip();
    }

    /// <summary>
    /// Only raises the flag; _Play notices it on its next frame.
    /// </summary>
    public void Skip()
    {
        m_isSkipInput = true;
    }

    private Controller controller = new Controller();
    public Controller NameController { get { return controller; } }
    /// <summary>
    /// Stores speaker names per target. SetName adds or overwrites, and GetName returns an empty
    /// string for a target never named.
    /// </summary>
    public class Controller
    {
        /// <summary>対象に対する言葉を記憶する</summary>
        private Dictionary<TalkTarget.TARGET, string> namedic = new Dictionary<TalkTarget.TARGET, string>();
        public bool nameFlag = true;

        public Controller() { }

        /// <summary>会話に登場するキャラクターの名前を記憶する</summary>
        public void SetName(TalkTarget.TARGET target, string name)
        {
            if (namedic.ContainsKey(target))
            {
                namedic[target] = name;
            }
            else
            {
                namedic.Add(target, name);
            }
        }

        /// <summary>記憶した名前を参照する</summary>
        public string GetName(TalkTarget.TARGET target)
        {
            if (namedic.ContainsKey(target))
            {
                return namedic[target];
            }
            else
            {
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Per-frame typing step driven by a float tween value truncated to a character count.
    /// Tokenized windows only raise their view length; plain windows show the first textLength
    /// characters of text_message_source. Both paths act only when the count grows, so the text
    /// never shrinks. When every character is shown, the speaker object is marked and the SE
    /// suppression is cleared.
    /// </summary>
    private void OnSecondTextUpdate(float param)
    {
        int textLength = (int)param;
        bool spchFlag = false;
        bool isCompleted = false;
        SpeakWindow window = currentWindowComponent;

        if (window.IsTokenizedMode)
        {
            TokenizedSysFont_MultiLine font = window.TokenizedFont;
            if (font.GetViewLength() < textLength)
            {
                font.SetViewLength(textLength);
                spchFlag = true;
            }

            if (font.TextLength <= font.GetViewLength())
            {
                isCompleted = true;
            }
        }
        else
        {
            if (window.GetText().Text.Length < textLength)
            {
                // Each call takes the substring from index 0, so the shown text is a prefix of the
                // source.
                window.SetText(text_message_source.Substring(0, textLength));
                spchFlag = true;
            }

            if (window.GetText().Text.Length >= text_message_source.Length)
            {
                isCompleted = true;
            }
        }

        // The typing SE plays only on frames that added text, when it is not suppressed and the
        // window is not speaking, and only on multiples of textSkipSERange. With the default 2,
        // lengths 2, 4 and 6 get a sound and odd lengths do not.
        if (spchFlag && !m_DoesSupressNextTalkSE && !window.SpeakFlag && textLength % Mathf.Max(1, textSkipSERange) == 0)
        {
            EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.TextSkip, -1, true, false, false, OneShotSE.SE_TYPE.NORMAL);
        }

        if (isCompleted)
        {
            window.SetSpeakObject(true);

            m_DoesSupressNextTalkSE = false; // NOTE: スキップメッセージをスキップした場合はリセット
        }
    }

    /// <summary>
    /// Starts the delay after which auto-play may advance: 1.5 s plus 0.5 s per line break in the
    /// message. For example, two line breaks give 1.5 + 0.5 × 2 = 2.5 s. Any running delay is
    /// cancelled first, so only the latest one counts.
    /// </summary>
    private void OnSecondTextComplete(GameObject obj)
    {
        if (DebugAutoTextSkip)
        {
            OnPressed(null);
        }

        if (m_autoTalkDelayCoroutine != null)
        {
            StopCoroutine(m_autoTalkDelayCoroutine);
        }
        int newLineCount = text_message_source.Length - text_message_source.Replace("\n", "").Length;
        float delay = AUTO_TALK_DELAY + AUTO_TALK_LINE_NUM_DELAY * newLineCount;
        m_autoTalkDelayCoroutine = StartCoroutine(AutoTalkNoVoiceDelay(delay));
    }

    private IEnumerator AutoTalkNoVoiceDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        IsCompleteCurrentText = true;
    }

    /// <summary>
    /// After the player skips the typing, the auto-advance delay is a flat 0.5 s.
    /// </summary>
    public void OnSecondTextSkip()
    {
        if (m_autoTalkDelayCoroutine != null)
        {
            StopCoroutine(m_autoTalkDelayCoroutine);
        }
        m_autoTalkDelayCoroutine = StartCoroutine(AutoTalkNoVoiceDelay(0.5f));
    }

    /// <summary>
    /// If the option window was opened but is hidden, the tap re-shows it and does nothing else.
    /// Otherwise the current command decides through Skip(): true advances with Next, and false
    /// leaves the index where it is. An out-of-range index ignores the tap.
    /// </summary>
    private void OnPressed(EX2D_Button button)
    {
        if (OptionWindow.IsOpend == true && OptionWindow.IsShow == false)
        {
            OpenOptionWindow();
            return;
        }

        if (command_index >= 0 && command_index < command_list.Count && command_list[command_index].Skip())
        {
            Next();
            m_DoesSupressNextTalkSE = false; // NOTE: スキップ実行
        }
    }

    /// <summary>
    /// Parses one command per line; fields are comma-separated with the keyword first, and c walks
    /// the fields after it. Unknown keywords, COMMENT and PREFADE add nothing, and LABEL lines are
    /// parsed but never added. BGMCONTINUE commands are collected separately and played once after
    /// the whole script is read. An exception on any line ends parsing: earlier commands stay,
    /// while later lines and the collected BGMCONTINUE commands are dropped.
    /// </summary>
    private void import(string[] lines)
    {
        command_list = new List<Command>();

        int i = 0, c = 0;

        try
        {
            List<Command> instant = new List<Command>();
            for (i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                string[] param = line.Split(',');

                c = 0;

                switch (param[c++])
                {
                    case "IMG":
                        {
                            Cmd_Img cmd_img = new Cmd_Img(this);
                            cmd_img.ParseParameter(param);

                            command_list.Add(cmd_img);
                            break;
                        }
                    case "AREABGFIXPOS":
                        {
                            Cmd_AreaBgFixPosition cmd_fixPos = new Cmd_AreaBgFixPosition(this);
                            float x = 0.0f , y = 0.0f , z = 0.0f;
                            // Fields that fail to parse stay 0; the same holds for the other
                            // TryParse reads below.
                            float.TryParse(param[c++], out x);
                            float.TryParse(param[c++], out y);
                            float.TryParse(param[c++], out z);
                            cmd_fixPos.position = new Vector3(x , y , z);
                            command_list.Add(cmd_fixPos);
                            break;
                        }
                    case "DLBG184OVERIMG":   // DI-G473 関連で対応
                        {
                            dl_image_count++;
                            Cmd_ImgBack cmd_img_back = new Cmd_ImgBack(this);

                            // A non-integer index drops the command, although dl_image_count has
                            // already counted the line.
                            bool success = int.TryParse(param[c++], out cmd_img_back.remote_image_index );
                            if (!success)
                            {
                                break;
                            }

                            command_list.Add(cmd_img_back);
                            break;
                        }
                    case "BGIMGOFF":
                        {
                            Cmd_ImgBackOff cmd_img_back_off = new Cmd_ImgBackOff(this);

                            command_list.Add(cmd_img_back_off);
                            break;
                        }

                    case "DLIMG":
                        {
                            dl_image_count++;
                            Cmd_Img cmd_img = new Cmd_Img(this);
                            // A parse failure drops the command, but dl_image_count still counts
                            // the line.
                            if(!cmd_img.ParseParameter(param, true)){break;}
                            command_list.Add(cmd_img);
                            break;
                        }

                    case "DLIMGTUTORIAL":
                        {
                            // The first tutorial image line creates the name list and turns on
                            // tutorial mode, which makes Open wait for the images before opening
                            // the window.
                            if (m_tutorialImageNames == null)
                            {
                                m_tutorialImageNames = new ArrayList();
                                m_tutorialFlag = true;
                            }
                            Cmd_Img_Tutorial cmd_image = new Cmd_Img_Tutorial(this);
                            cmd_image.ParseParameter(param);
                            m_tutorialImageNames.Add(cmd_image.FileName);
                            command_list.Add(cmd_image);
                            break;
                        }
                    case "NAME":
                        {
                            Cmd_Name cmd_name = new Cmd_Name(this);
                            cmd_name.ParseParameter(param);

                            command_list.Add(cmd_name);
                            break;
                        }
                    case "NAMEDISPLAY":
                        {
                            Cmd_NameDisplay cmd_name = new Cmd_NameDisplay(this);
                            // Only exactly ON enables the display; anything else, including
                            // lowercase, turns it off.
                            cmd_name.flag = (param[c++] == "ON");
                            command_list.Add(cmd_name);
                            break;
                        }
                    case "QUAKE":
                        {
                            Cmd_Quake cmd_quake = new Cmd_Quake(this);
                            float duration = 0f, rangeX = 0f, rangeY = 0f;
                            float.TryParse(param[c++], out duration);
                            float.TryParse(param[c++], out rangeX);
                            float.TryParse(param[c++], out rangeY);
                            cmd_quake.duration = duration;
                            cmd_quake.rangeX = rangeX;
                            cmd_quake.rangeY = rangeY;

                            command_list.Add(cmd_quake);
                            break;
                        }
                    case "PINGPONG":
                        {
                            Cmd_PingPong cmd_pp = new Cmd_PingPong(this);
                            cmd_pp.ParseParameter(param);
                            command_list.Add(cmd_pp);
                            break;
                        }
                    case "STOPPINGPONG":
                        {
                            Cmd_StopPingPong cmd_stop_pp = new Cmd_StopPingPong(this);
                            cmd_stop_pp.ParseParameter(param);
                            command_list.Add(cmd_stop_pp);
                            break;
                        }

                    case "QUAKEIMAGE":
                        {
                            Cmd_QuakeImage cmd_quake_image = new Cmd_QuakeImage(this);
                            cmd_quake_image.ParseParameter(param);
                            command_list.Add(cmd_quake_image);
                            break;
                        }
                    case "STOPQUAKEIMAGE":
                        {
                            Cmd_StopQuakeImage cmd_stop_quake = new Cmd_StopQuakeImage(this);
                            cmd_stop_quake.ParseParameter(param);
                            command_list.Add(cmd_stop_quake);
                            break;
                        }
                    case "MOVEIMAGE":
                        {
                            Cmd_MoveImage cmd_mi = new Cmd_MoveImage(this);
                            cmd_mi.ParseParameter(param);
                            command_list.Add(cmd_mi);
                            break;
                        }
                    case "SETTARGETALPHA":
                        {
                            Cmd_SetTargetAlpha cmd_sta = new Cmd_SetTargetAlpha(this);
                            cmd_sta.ParseParameter(param);
                            command_list.Add(cmd_sta);
                            break;
                        }
                    case "OPEN":
                        {
                            command_list.Add(new Cmd_Open(this));
                            break;
                        }
                    case "CLOSE":
                        {
                            command_list.Add(new Cmd_Close(this));
                            break;
                        }
                    case "IN":
                        {
                            Cmd_In cmd_in = new Cmd_In(this);
                            cmd_in.ParseParameter(param);

                            command_list.Add(cmd_in);
                            break;
                        }
                    case "OUT":
                        {
                            Cmd_Out cmd_out = new Cmd_Out(this);
                            cmd_out.ParseParameter(param);

                            command_list.Add(cmd_out);
                            break;
                        }
                    case "TALK":
                        {
                            Cmd_Talk cmd_txt = new Cmd_Talk(this);
                            cmd_txt.ParseParameter(param);

                            command_list.Add(cmd_txt);
                            break;
                        }
                    case "EVENT":
                        {
                            Cmd_Event cmd_event = new Cmd_Event(this);
                            cmd_event.method_name = param[c++];

                            command_list.Add(cmd_event);
                            break;
                        }
                    case "SE":
                        {
                            Cmd_SE cmd_se = new Cmd_SE(this);
                            cmd_se.ParseParameter(param);

                            command_list.Add(cmd_se);
                            break;
                        }
                    case "JINGLE":
                        {
                            Cmd_Jingle cmd_jingle = new Cmd_Jingle(this);

                            // A non-integer index becomes -1.
                            bool success = int.TryParse(param[c++], out cmd_jingle.index);
                            if (!success)
                            {
                                cmd_jingle.index = -1;
                            }

                            command_list.Add(cmd_jingle);
                            break;
                        }
                    case "BGM":
                        {
                            Cmd_BGM cmd_bgm = new Cmd_BGM(this);
                            cmd_bgm.ParseParameter(param);
                            // Every BGM or INTROBGM line overwrites this static parameter, so it
                            // holds the last one in the script by the time the collected
                            // BGMCONTINUE commands play.
                            Cmd_BgmContinue.bgmParam = cmd_bgm.GetBgmParam();

                            command_list.Add(cmd_bgm);
                            break;
                        }

                    case "INTROBGM":
                        {
                            Cmd_IntroBGM cmd_intro_bgm = new Cmd_IntroBGM(this);
                            cmd_intro_bgm.ParseParameter(param);
                            Cmd_BgmContinue.bgmParam = cmd_intro_bgm.GetBgmParam();

                            command_list.Add(cmd_intro_bgm);
                            break;
                        }

                    case "BGMRESUME":
                        {
                            var cmd_bgmResume = new Cmd_BGMResume(this);
                            command_list.Add(cmd_bgmResume);
                            break;
                        }

                    case "BGMCONTINUE":
                        {
                            var cmd_bgmContinue = new Cmd_BgmContinue(this);
                            cmd_bgmContinue.ParseParameter(param);

                            // Goes to the instant list rather than the playback sequence.
                            instant.Add(cmd_bgmContinue);
                            break;
                        }

                    case "POS":
                        {
                            Cmd_Position cmd_position = new Cmd_Position(this);
                            cmd_position.ParseParameter(param);

                            command_list.Add(cmd_position);
                            break;
                        }
                    case "SCALE":
                        {
                            Cmd_Scale cmd_scale = new Cmd_Scale(this);
                            cmd_scale.ParseParameter(param);

                            command_list.Add(cmd_scale);
                            break;
                        }
                    case "BGPOS":
                        {
                            Cmd_BgPosition cmd_pos = new Cmd_BgPosition(this);
                            float x = 0f, y = 0f, z = 0f;
                            float.TryParse(param[c++], out x);
                            float.TryParse(param[c++], out y);
                            float.TryParse(param[c++], out z);
                            cmd_pos.position = new Vector3(x, y, z);

                            command_list.Add(cmd_pos);
                            break;
                        }
                    case "WAIT":
                        {
                            Cmd_Wait cmd_w = new Cmd_Wait(this);
                            float time = 0f;
                            float.TryParse(param[c++], out time);
                            cmd_w.time = time;

                            command_list.Add(cmd_w);
                            break;
                        }
                    case "BGSCALE":
                        {
                            Cmd_BgScale cmd_scale = new Cmd_BgScale(this);
                            float x = 0f, y = 0f, z = 0f;
                            float.TryParse(param[c++], out x);
                            float.TryParse(param[c++], out y);
                            float.TryParse(param[c++], out z);
                            cmd_scale.scale = new Vector3(x, y, z);

                            command_list.Add(cmd_scale);
                            break;
                        }
                    case "DLIMGPOS":
                        {
                            Cmd_DlImgPosition cmd_DlImgPos = new Cmd_DlImgPosition(this);
                            cmd_DlImgPos.ParseParameter(param);

                            command_list.Add(cmd_DlImgPos);
                            break;
                        }

                    case "DLIMGSCALE":
                        {
                            Cmd_DlImgScale cmd_DlImgScale = new Cmd_DlImgScale(this);
                            cmd_DlImgScale.ParseParameter(param);

                            command_list.Add(cmd_DlImgScale);
                            break;
                        }

                    case "DLIMGREVERSE":
                        {
                            Cmd_DlImgReverse cmd_dlImgReverse = new Cmd_DlImgReverse(this);
                            cmd_dlImgReverse.ParseParameter(param);

                            command_list.Add(cmd_dlImgReverse);
                            break;
                        }

                    case "DLIMGSIZE":
                        {
                            Cmd_DlImgSize cmd_dlImgSize = new Cmd_DlImgSize(this);
                            int.TryParse(param[c++], out cmd_dlImgSize.dlImgIndex);

                            float x = 0f, y = 0f, z = 0f;
                            float.TryParse(param[c++], out x);
                            float.TryParse(param[c++], out y);
                            float.TryParse(param[c++], out z);
                            cmd_dlImgSize.scale = new Vector3(x, y, z);

                            command_list.Add(cmd_dlImgSize);
                            break;
                        }

                    case "DLIMGPOS_RESET":
                        {
                            Cmd_ResetDlImgPosition cmd_reset_dl_pos = new Cmd_ResetDlImgPosition(this);
                            int.TryParse(param[c++], out cmd_reset_dl_pos.targetImgIndex);

                            command_list.Add(cmd_reset_dl_pos);
                            break;
                        }

                    case "DLIMGSCALE_RESET":
                        {
                            Cmd_ResetDlImgScale cmd_reset_dl_pos = new Cmd_ResetDlImgScale(this);
                            int.TryParse(param[c++], out cmd_reset_dl_pos.targetImgIndex);

                            command_list.Add(cmd_reset_dl_pos);
                            break;
                        }
                    case "DLVOICE":
                        {
                            Cmd_Voice cmd_voice = new Cmd_Voice(this);
                            cmd_voice.ParseParameter(param);
                            command_list.Add(cmd_voice);
                            break;
                        }
                    case "DLSE":
                        {
                            var cmd = new Cmd_DlSE(this);
                            cmd.ParseParameter(param);
                            command_list.Add(cmd);
                            break;
                        }
                    case "DLEFFECT":
                        {
                            Cmd_DlEffect cmd_dl_effect = new Cmd_DlEffect(this);
                            int.TryParse(param[c++], out cmd_dl_effect.bundleVersion);
                            cmd_dl_effect.fileName1 = param[c++];
                            // The second and third file names are optional and default to empty
                            // when the line ends early.
                            cmd_dl_effect.fileName2 = (c >= param.Length) ? string.Empty : param[c++];
                            cmd_dl_effect.fileName3 = (c >= param.Length) ? string.Empty : param[c++];
                            command_list.Add(cmd_dl_effect);
                            break;
                        }
                    case "DLCUTSCENE":
                        {
                            Cmd_DlCutScene cmd_dl_cut_scene = new Cmd_DlCutScene(this);
                            int.TryParse(param[c++], out cmd_dl_cut_scene.bundleVersion);
                            cmd_dl_cut_scene.fileName = param[c++];
                            command_list.Add(cmd_dl_cut_scene);
                            break;
                        }
                    case "DLONESHOTEFFECT":
                        {
                            Cmd_DlOneShotEffect cmd_dl_one_shot_effect = new Cmd_DlOneShotEffect(this);
                            cmd_dl_one_shot_effect.ParseParameter(param);
                            command_list.Add(cmd_dl_one_shot_effect);
                            break;
                        }
                    case "DLEFFECTOFFSET":
                        {
                            var cmd = new Cmd_DlEffectOffset(this);
                            cmd.ParseParameter(param);
                            command_list.Add(cmd);
                            break;
                        }
                    case "DLEFFECTROTATION":
                        {
                            var cmd = new Cmd_DlEffectRotation(this);
                            cmd.ParseParameter(param);
                            command_list.Add(cmd);
                            break;
                        }
                    case "DLEFFECTSCALE":
                        {
                            var cmd = new Cmd_DlEffectScale(this);
                            cmd.ParseParameter(param);
                            command_list.Add(cmd);
                            break;
                        }
                    case "AREA7WIND":
                        {
                            Cmd_AreaWind cmd_wind_event = new Cmd_AreaWind(this);
                            string playstate = param[c++];
                            // PLAY sets play and STOP sets stop; any other value leaves both
                            // false.
                            switch (playstate)
                            {
                                case "PLAY":
                                    {
                                        cmd_wind_event.play = true;
                                    }
                                    break;
                                case "STOP":
                                    {
                                        cmd_wind_event.stop = true;
                                    }
                                    break;
                                default:
                                    break;
                            }
                            command_list.Add(cmd_wind_event);
                            break;
                        }
                    case "FADE":
                        {
                            Cmd_Fade cmd = new Cmd_Fade(this);
                            cmd.mType = param[c++];

                            float.TryParse(param[c++], out cmd.mTime);
                            // 引数の時点でCmd_Fadeに依存しているので、
                            // 初期化時にやっても良いと思う。
                            string strColor = param[c++];
                            // BLACK and WHITE are named colors. Anything else is read as r,
                            // followed by g and b from the next fields and an optional alpha that
                            // defaults to 1. For example, fields 0.2,0.4,0.6 give (0.2, 0.4, 0.6,
                            // 1), and a further 0.5 sets alpha to 0.5. An empty alpha field keeps
                            // 1.
                            switch (strColor)
                            {
                                case "BLACK":
                                    {
                                        cmd.mColor = Color.black;
                                    }
                                    break;
                                case "WHITE":
                                    {
                                        cmd.mColor = Color.white;
                                    }
                                    break;
                                default:
                                    {
                                        float.TryParse(strColor, out cmd.mColor.r);
                                        float.TryParse(param[c++], out cmd.mColor.g);
                                        float.TryParse(param[c++], out cmd.mColor.b);

                                        cmd.mColor.a = 1f;

                                        if (c < param.Length && !string.IsNullOrEmpty(param[c]))
                                        {
                                            float.TryParse(param[c++], out cmd.mColor.a);
                                        }
                                    }
                                    break;
                            }
                            command_list.Add(cmd);
                            break;
                        }
                    case "COMMENT":
                        {
                            break;
                        }
                    case "FORCEFOCUS":
                        {
                            Cmd_ForceForcus cmd = new Cmd_ForceForcus(this);
                            cmd.ParseParameter(param);
                            command_list.Add(cmd);
                            break;
                        }
                    case "FOCUS":
                        {
                            Cmd_Focus cmd = new Cmd_Focus(this);
                            cmd.ParseParameter(param);
                            command_list.Add(cmd);
                            break;
                        }
                    case "PREFADE":
                        {
                            // Only sets the flag; no command is added.
                            m_IsPreFade = true;
                            break;
                        }
                    case "BGMOVERRIDE":
                        {
                            Cmd_BgmHistoryOverride cmd = new Cmd_BgmHistoryOverride(this);
                            int.TryParse(param[c++], out cmd.bgmIndex);
                            command_list.Add(cmd);
                            break;
                        }

                    case "SETTARGETSCALE":
                        {
                            Cmd_SetTargetScale cmd = new Cmd_SetTargetScale(this);
                            cmd.ParseParameter(param);
                            command_list.Add(cmd);
                            break;
                        }
                    case "SETTARGETROTATE":
                        {
                            Cmd_SetTargetRotate cmd = new Cmd_SetTargetRotate(this);
                            cmd.ParseParameter(param);
                            command_list.Add(cmd);
                            break;
                        }

                    case "FORCENOZZLE":
                        {
                            Cmd_ForceNozzle cmd = new Cmd_ForceNozzle(this);
                            cmd.ParseParameter(param);
                            command_list.Add(cmd);
                            break;
                        }

                    case "MOVEBGIMAGE":
                        {
                            Cmd_MoveBgImage cmd = new Cmd_MoveBgImage(this);
                            cmd.ParseParameter(param);
                            command_list.Add(cmd);
                            break;
                        }

                    // 選択肢表示用ウインドウを開く
                    case "OPTION":
                        {
                            Cmd_Option cmd = new Cmd_Option(this);
                            cmd.ParseParameter(param);
                            command_list.Add(cmd);
                            break;
                        }

                    case "SHOWOPTION":
                        {
                            Cmd_ShowOption cmd = new Cmd_ShowOption(this);
                            command_list.Add(cmd);
                            break;
                        }

                    // 選択肢用分岐ラベル
                    case "LABEL":
                        {
                            Cmd_Label cmd = new Cmd_Label(this);
                            cmd.ParseParameter(param);
                            // continue skips the add, so the label takes no index in command_list.
                            continue;
                        }

                    // 選択肢用分岐指定
                    case "GOTO":
                        {
                            Cmd_Goto cmd = new Cmd_Goto(this);
                            cmd.ParseParameter(param);
                            command_list.Add(cmd);
                            break;
                        }

                    // ループする演出を生成
                    case "LOOPDLEFFECT":
                        {
                            Cmd_LoopDlEffect command = new Cmd_LoopDlEffect(this);
                            command.ParseParameter(param);
                            command_list.Add(command);
                            break;
                        }
                    // ループする演出を停止
                    case "STOPLOOPEFFECT":
                        {
                            Cmd_StopLoopEffect command = new Cmd_StopLoopEffect(this);
                            command.ParseParameter(param);
                            command_list.Add(command);
                            break;
                        }
                    case "UICLOSE":
                        {
                            Cmd_UIClose command = new Cmd_UIClose(this);
                            command_list.Add(command);
                            break;
                        }

                    case "UIOPEN":
                        {
                            Cmd_UIOpen command = new Cmd_UIOpen(this);
                            command_list.Add(command);
                            break;
                        }
                    default:
                        {
                            // Unrecognized keywords, including empty lines, are skipped.
                            continue;
                        }
                }
            }
            PlayInstantCommands(instant);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Plays each command once immediately, in script order.
    /// </summary>
    private static void PlayInstantCommands(List<Command> commands)
    {
        for (int i = 0; i < commands.Count; ++i) {
            commands[i].Play();
        }
    }

    /// <summary>現在会話中の吹き出し以外のスピーカーアイコンを止める</summary>
    public void StopAllSpekaIconAnimation()
    {
        // Includes inactive history windows. The current window is stopped separately, since it
        // may not be under swipe_parent.
        SpeakWindow[] childrenWindows = swipe_parent.GetComponentsInChildren<SpeakWindow>(true);
        foreach (SpeakWindow window in childrenWindows)
        {
            window.StopSpeakIconAnimation();
        }
        if (CurrentWindowComponent != null)
        {
            CurrentWindowComponent.StopSpeakIconAnimation();
        }
    }

    /// <summary>ボイス再生ボタンの画面外タップ判定用</summary>
    public void CheckBackLogVoiceButtons()
    {
        // For each history window, tests a point 20 units below it at z 0 against the UI camera's
        // pixel rect. Its voice button is enabled only when that point is on screen and the window
        // reports active scrolling.
        SpeakWindow[] childrenWindows = swipe_parent.GetComponentsInChildren<SpeakWindow>(true);

        float offSetHeight = -20f;
        foreach (SpeakWindow window in childrenWindows)
        {
            Vector3 localPos = window.transform.position;
            localPos.y += offSetHeight;
            localPos.z = 0;

            if (!uiWindowCamera.pixelRect.Contains(uiWindowCamera.WorldToScreenPoint(localPos)) || !window.IsActiveScroll())
            {
                window.SetBackLogButtonEnable(false);
            }
            else
            {
                window.SetBackLogButtonEnable(true);
            }
        }
    }

    /// <summary>
    /// Applies to every history window, inactive ones too, and to the current window.
    /// </summary>
    public void SetBackLogButtonsEnable(bool enable)
    {
        SpeakWindow[] childrenWindows = swipe_parent.GetComponentsInChildren<SpeakWindow>(true);
        foreach (SpeakWindow window in childrenWindows)
        {
            window.SetBackLogButtonEnable(enable);
        }

        if (CurrentWindowComponent != null)
        {
            CurrentWindowComponent.SetBackLogButtonEnable(enable);
        }
    }

    /// <summary>
    /// Offsets, rotations and scales are cached per effect file name, and the last write wins.
    /// LoopEffectMethod reads them each time a loop effect respawns. Each dictionary is created on
    /// its first set.
    /// </summary>
    public void SetEffectOffset(string effectName, Vector3 position)
    {
        if (m_cachedEffectOffsetDictionary == null)
        {
            m_cachedEffectOffsetDictionary = new Dictionary<string, Vector3>();
        }
        if( m_cachedEffectOffsetDictionary.ContainsKey( effectName ) ){
            m_cachedEffectOffsetDictionary[effectName] = position;
        }else{
            m_cachedEffectOffsetDictionary.Add( effectName, position);
        }
    }

    /// <summary>
    /// Returns zero when the name was never set.
    /// </summary>
    public Vector3 GetEffectOffset( string effectName ){
        if (m_cachedEffectOffsetDictionary != null && m_cachedEffectOffsetDictionary.ContainsKey(effectName))
        {
            return m_cachedEffectOffsetDictionary[effectName];
        }
        return Vector3.zero;
    }

    public void SetEffectRotation(string effectName, Vector3 rotation)
    {
        if (m_cachedEffectRotationDictionary == null)
        {
            m_cachedEffectRotationDictionary = new Dictionary<string, Vector3>();
        }
        if (m_cachedEffectRotationDictionary.ContainsKey(effectName))
        {
            m_cachedEffectRotationDictionary[effectName] = rotation;
        }
        else
        {
            m_cachedEffectRotationDictionary.Add(effectName, rotation);
        }
    }

    public Vector3 GetEffectRotation(string effectName)
    {
        if (m_cachedEffectRotationDictionary != null && m_cachedEffectRotationDictionary.ContainsKey(effectName))
        {
            return m_cachedEffectRotationDictionary[effectName];
        }
        return Vector3.zero;
    }

    public void SetEffectScale(string effectName, Vector3 scale)
    {
        if (m_cachedEffectScaleDictionary == null)
        {
            m_cachedEffectScaleDictionary = new Dictionary<string, Vector3>();
        }
        if (m_cachedEffectScaleDictionary.ContainsKey(effectName))
        {
            m_cachedEffectScaleDictionary[effectName] = scale;
        }
        else
        {
            m_cachedEffectScaleDictionary.Add(effectName, scale);
        }
    }

    /// <summary>
    /// Falls back to the effect object's own local scale when no scale was cached.
    /// </summary>
    public Vector3 GetEffectScale(string effectName, GameObject effect)
    {
        if (m_cachedEffectScaleDictionary != null && m_cachedEffectScaleDictionary.ContainsKey(effectName))
        {
            return m_cachedEffectScaleDictionary[effectName];
        }
        else
        {
            return effect.transform.localScale;
        }
    }

    /// <summary>
    /// Does nothing when the swipe controller singleton is not valid.
    /// </summary>
    public void SetEnableSwipe(bool enable)
    {
        if (EL_Singleton<EX2D_SwipeController>.IsValid())
            EL_Singleton<EX2D_SwipeController>.I.SetEnable(enable, gameObject);
    }

    /// <summary>
    /// Opens the options and freezes swiping and the back-log buttons. If the current window has
    /// not yet been moved to history during this swipe cycle, it is moved now and historyWindowFlag
    /// is set, so Update does not move it again.
    /// </summary>
    public void OpenOptionWindow()
    {
        OptionWindow.Open();
        SetEnableSwipe(false);
        if (!historyWindowFlag)
        {
            SetTalkHistory();
            historyWindowFlag = true;
        }
        SetBackLogButtonsEnable(false);
    }
    /// <summary>
    /// Close and Hide both restore swiping and the back-log buttons; they differ in the
    /// OptionWindow call and its order. OnPressed re-opens a window that is opened but hidden.
    /// </summary>
    public void CloseOptionWindow()
    {
        SetEnableSwipe(true);
        SetBackLogButtonsEnable(true);
        OptionWindow.Close();
    }
    public void HideOptionWindow()
    {
        OptionWindow.Hide();
        SetEnableSwipe(true);
        SetBackLogButtonsEnable(true);
    }
    public void AddOption(string text, string label)
    {
        OptionWindow.RegisterOption(text, label);
    }
    /// <summary>
    /// Unknown names leave the index unchanged. The stored value is the index just before the
    /// label's target, so the next Next pre-increments onto it.
    /// </summary>
    public void GotoLabel(string labelName)
    {
        if (labelDictionary == null || labelDictionary.ContainsKey(labelName) == false)
        {
            return;
        }
        command_index = labelDictionary[labelName];
    }
    /// <summary>
    /// Stores Count - 1 at registration time. For example, with 3 commands already in the list the
    /// label maps to 2; GotoLabel sets command_index to 2, and Next then plays command 3, the first
    /// one added after the label. Registering a name again overwrites it, and empty names are
    /// ignored.
    /// </summary>
    public void RegisterLabel(string labelName)
    {
        if (string.IsNullOrEmpty(labelName))
        {
            return;
        }
        if (labelDictionary == null)
        {
            labelDictionary = new Dictionary<string, int>();
        }
        int labelCommandIndex = command_list.Count - 1;
        labelDictionary[labelName] = labelCommandIndex;
    }

    /// <summary>
    /// Fades the mask alpha from its current value to 0 over time seconds, keeping its RGB.
    /// </summary>
    public void TalkUIMaskFadeIn(float time)
    {
        Color color = talk_ui_fade_back.color;
        iTween.ValueTo(talk_ui_fade_back.gameObject, iTween.Hash(
            "from", color.a, "to", 0, "time", time, "onupdate",
            (Action<float>)((param) =>
            {
                talk_ui_fade_back.color = new Color(color.r, color.g, color.b, param);
            })));
    }

    /// <summary>
    /// Sets the mask height, then fades alpha from 0 up to color.a with the given RGB.
    /// </summary>
    public void TalkUIMaskFadeOut(float time , float height , Color color)
    {
        talk_ui_fade_back.height = height;
        iTween.ValueTo(talk_ui_fade_back.gameObject, iTween.Hash(
            "from", 0, "to", color.a, "time", time, "onupdate",
            (Action<float>)((param) =>
            {
                talk_ui_fade_back.color = new Color(color.r, color.g, color.b, param);
            })));
    }

    private List<LoopEffect> loopEffectList = new List<LoopEffect>();

    /// <summary>
    /// Registers a loop with its timer at 0, so the first respawn comes once looptime has passed.
    /// When stopping, the name is matched against child names under effectParent.
    /// </summary>
    public void addLoopEffectList(string fileName, GameObject[] parents, GameObject effect, float looptime)
    {
        LoopEffect add;
        add.name = fileName;
        add.paretns = parents;
        add.effect = effect;
        add.loopTime = looptime;
        add.checkTime = 0;
        loopEffectList.Add(add);
    }

    /// <summary>
    /// Spawns one copy per parent under effectParent, using the cached offset, rotation and scale
    /// for fileName.
    /// </summary>
    public void LoopEffectMethod(GameObject[] parents, GameObject prefab, string fileName)
    {
        Vector3 offset = GetEffectOffset( fileName );
        Vector3 rotation = GetEffectRotation( fileName );
        Vector3 scale = GetEffectScale(fileName, prefab);
        Transform effectParentInTalkStoryManager = EffectParent; // Transform自体の参照はGCに影響しないので

        foreach (var item in parents)
        {
            Cmd_LoopDlEffect.AddEffect(item, prefab, fileName, false, offset, rotation, scale, effectParentInTalkStoryManager);
        }
    }

    /// <summary>
    /// Ends every loop. With soonDestory, children of effectParent whose name matches any
    /// registered loop are destroyed now; otherwise the spawned copies stay.
    /// </summary>
    public void AllStopEffectList(bool soonDestory)
    {
        if (soonDestory)
        {
            for (int i = 0; i < loopEffectList.Count; ++i)
            {
                foreach (Transform item in effectParent)
                {
                    if (item.name == loopEffectList[i].name)
                    {
                        Destroy(item.gameObject);
                    }
                }
            }
        }
        loopEffectList.Clear();
    }

    /// <summary>
    /// Clears all loops and destroys every child of effectParent, whatever its name.
    /// </summary>
    public void AllDestroyEffect()
    {
        loopEffectList.Clear();

        foreach (Transform t in effectParent)
        {
            // talkstoryで生成したエフェクトは個別に破棄
            Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// Stops only the first loop registered under filename, then returns. With soonDestroy, every
    /// child of effectParent with that name is destroyed.
    /// </summary>
    public void SelectStopList(string filename, bool soonDestroy)
    {
        for (int i = 0; i < loopEffectList.Count; i++)
        {
            if (loopEffectList[i].name == filename)
            {
                if (soonDestroy)
                {
                    foreach (Transform item in effectParent)
                    {
                        if (item.name == filename)
                        {
                            Destroy(item.gameObject);
                        }
                    }
                }

                loopEffectList.Remove(loopEffectList[i]);
                return;
            }
        }
    }

    /// <summary>
    /// One UI element hidden by UICLOSE and brought back by UIOPEN; originParent and isActive are
    /// runtime-only records.
    /// </summary>
    [Serializable]
    private class UIDispInOut
    {
        public Transform target;
        public bool isUseTween;

        [NonSerialized]
        public Transform originParent;
        [NonSerialized]
        public bool isActive;
    }

    [SerializeField] private UIDispInOut[] m_uiDispInOuts;
    [SerializeField] private Transform m_uiDispInOutRoot;

    /// <summary>
    /// Moves each target under m_uiDispInOutRoot and records its active state and its parent. The
    /// parent is recorded only the first time, so a second close keeps the real parent. Targets
    /// without tweening are hidden at once; the others stay visible for the first "out" tween on
    /// the root, after which OnCompleteUIClose hides them. The current window moves under the root
    /// too.
    /// </summary>
    public void PlayUIClose()
    {
        for (int index = 0, count = m_uiDispInOuts.Length; index < count; ++index)
        {
            var data = m_uiDispInOuts[index];

            if (data.originParent == null) data.originParent = data.target.parent;
            data.target.parent = m_uiDispInOutRoot;
            data.isActive = data.target.gameObject.activeSelf;

            // ※IsUseTweenがfalseの場合はCommand側で命令したもの以外をすべて非表示とする
            if (!data.isUseTween)
            {
                data.target.gameObject.SetActive(false);
            }
        }

        if (currentWindow != null) currentWindow.transform.parent = m_uiDispInOutRoot;

        var animator = m_uiDispInOutRoot.GetComponents<SimpleITween>();

        for (int index = 0, count = animator.Length; index < count; ++index)
        {
            if (animator[index].id == "out")
            {
                animator[index].Play();
                break;
            }
        }
    }

    /// <summary>
    /// Hides the tweened targets and the current window, then advances the script.
    /// </summary>
    private void OnCompleteUIClose()
    {
        for (int index = 0, count = m_uiDispInOuts.Length; index < count; ++index)
        {
            var data = m_uiDispInOuts[index];

            // IsUseTweenがtrueならここで非表示
            if (data.isUseTween)
            {
                data.target.gameObject.SetActive(false);
            }
        }

        if (currentWindow != null) currentWindow.SetActive(false);

        Next();
    }

    /// <summary>
    /// Relies on the isActive values recorded by PlayUIClose. It shows tweened targets that were
    /// active, shows the current window and plays the first "in" tween on the root.
    /// </summary>
    public void PlayUIOpen()
    {
        for (int index = 0, count = m_uiDispInOuts.Length; index < count; ++index)
        {
            var data = m_uiDispInOuts[index];

            if (data.isUseTween && data.isActive)
            {
                data.target.gameObject.SetActive(true);
            }
        }

        if (currentWindow != null) currentWindow.SetActive(true);

        var animator = m_uiDispInOutRoot.GetComponents<SimpleITween>();

        for (int index = 0, count = animator.Length; index < count; ++index)
        {
            if (animator[index].id == "in")
            {
                animator[index].Play();
                break;
            }
        }
    }

    /// <summary>
    /// Reactivates every target that was active, returns each to its recorded parent, puts the
    /// current window back under this object, and advances.
    /// </summary>
    private void OnCompleteUIOpen()
    {
        for (int index = 0, count = m_uiDispInOuts.Length; index < count; ++index)
        {
            var data = m_uiDispInOuts[index];

            if (data.isActive)
            {
                data.target.gameObject.SetActive(true);
            }

            data.target.parent = data.originParent;
        }

        if (currentWindow != null) currentWindow.transform.parent = this.transform;

        Next();
    }

    [SerializeField] private GameObject m_fillInBlankUpper;
    [SerializeField] private GameObject m_fillInBlankUnder;

    /// <summary>
    /// Loads CSV/Event/&lt;file_name&gt; from Resources, keeps a copy of its text, unloads the
    /// asset and splits on line feeds. A missing asset throws, which Open catches.
    /// </summary>
    public static string[] readFileCSV(string file_name)
    {
        TextAsset csvFile = Resources.Load("CSV/Event/" + file_name, typeof(TextAsset)) as TextAsset;
        string text = csvFile.text.Clone() as string;
        Resources.UnloadAsset(csvFile);

        return text.Split('\n');
    }

    /// <summary>
    /// Marks talk quests as skippable; does nothing without a QuestManager.
    /// </summary>
    private void SkipAllTalkQuest()
    {
        QuestManager _inst = EL_Singleton<QuestManager>.GetInstance();
        if (_inst == null) return;

        _inst.EnableSkipAllTalkQuest();
    }
}
