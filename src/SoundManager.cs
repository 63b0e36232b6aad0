// ------------------------------------------------------- //
// SoundManager.cs
// ゲーム内全音楽の再生を司るクラス
// 
// BGM管理　（メインBGM--1つ/N個、複数管理＝使いわけor複数重ねて再生）
// ジングル管理
// 効果音管理（複数同時制御できる）
// ------------------------------------------------------- //

using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

//-----------------------
// サウンドマネージャクラス
//-----------------------
public class SoundManager : EL_Singleton<SoundManager>
{
    #region Enums

    /// <summary>
    /// Passed to SoundObject.Init to set each player's role, and used as the first half of the key
    /// in AudioPlayTime records. Of its members, this class uses only BGM, JINGLE, VOICE and SE.
    /// </summary>
    public enum SOUND_TYPE
    {
        NONE = 0,
        BGM,        // BGM
        JINGLE,     // ジングル
        SE,         // SE
        VOICE,      // ボイス
        MAX,
    }
    /// <summary>
    /// Each member's integer value builds the clip names: the Resources path "Sound/BGM/BGM" plus
    /// three digits, and the bundle asset "bgm_BGM" plus three digits. Battle (6) becomes
    /// "Sound/BGM/BGM006" or "bgm_BGM006". Inserting a member shifts the number of every member
    /// after it.
    /// </summary>
    public enum BGM
    {
        Title,
        Main,
        Guild,
        Dungeon,
        DungeonOutdoor,
        DungeonOutdoorNight,
        Battle,
        BossM,
        BossL,
        PvNDungion,
        PvNBattle,
        PvNBoss,
        Gacha,
        DungeonAndroid,
        Gacha_10Len,
        SangokuQuest,
        SangokuBattle,
        SangokuBoss,
        RaidPortal,
        RaidBossM,
        RaidBossL,
        GLICO,
        /// <summary>
        /// Shares the value -1 with INVALID_BGMINDEX. RequestDownloadBGM skips it,
        /// BGM_Config_Controll does not play it, and getCurrentBGM returns it before anything has
        /// played.
        /// </summary>
        Silent = -1,
    }

    // 音声の種類
    public enum VOICE
    {
        /// <summary>
        /// MakeVoiceString(VOICE) formats this value, giving "voice_000".
        /// </summary>
        max = 0
    }

    /// <summary>
    /// ボイスグループ
    /// グループ毎にサーバからダウンロードし、リリースする
    /// </summary>
    public enum VOICE_GROUP
    {
        /// <summary>
        /// 街ボイス
        /// </summary>
        Talk = 0,
        /// <summary>
        /// Members are keys of m_voiceHolderList. RequestDownloadVOICE accepts only groups from
        /// Talk up to, but not including, Max, and ReleaseVoiceHolderAll walks that same range.
        /// </summary>
        UI,                     //WindowUIのボイス
        Card,                   //バトルでのキャラのボイス
        GoldDungeon,            //ゴールド回収ダンジョンでのキャラのボイス
        ReserveCard,            //プレイヤのカードプレビュー選択のボイス
        CharaTapVoice,          //キャラの台詞ボイス      例:タップしたときなど
        Gacha,                  //ガチャのボイス　演出に沿って再生される
        EventShop,

        Max
    }

    /// <summary>
    /// PlayVoiceCore uses this to pick one of three voice SoundObjects, so one voice per priority
    /// can play at the same time.
    /// </summary>
    public enum VOICE_PRIORITY
    {
        /// <summary>
        /// This is StopVoice's default. There, it and any value other than PLAYER, ENEMY or SYSTEM
        /// stop all three voice channels. In PlayVoiceCore such a value only calls onComplete,
        /// without playing.
        /// </summary>
        UNKNOWN = -1,
        PLAYER = 0,         // 味方優先
        ENEMY,              // 敵優先
        SYSTEM,             // システム系
        MAX,
    }

    /// <summary>
    /// SEグループ
    /// グループ毎にサーバからダウンロードし、リリースする
    /// </summary>
    public enum SE_GROUP
    {
        /// <summary>
        /// 街ボイス
        /// </summary>
        Talk = 0,
        /// <summary>
        /// Members key m_seHolderList. RequestDownloadSE and ReleaseSEHolderAll use the range from
        /// Talk up to, but not including, Max.
        /// </summary>
        UI,

        Max
    }

    /// <summary>
    /// Indices below Max (32) load from Resources as "Sound/Jingle/JIN" plus three digits.
    /// PlayJingle(int) sends any larger index to the bundle path "se_JIN" plus three digits, and
    /// RequestDownloadJINGLE downloads only those larger indices.
    /// </summary>
    public enum JINGLE
    {
        QuestStart = 0,
        QuestClear,
        BattleWin,
        BattleReinforce,
        BattleLose,             //4
        LevelUp,
        GuildRankUp,
        StageClear,
        AreaClear,
        SAVER,                  //9
        ESCAPE,
        FANFARE,
        BLANK012,
        BLANK013,
        BLANK014,
        BLANK015,               //15
        BLANK016,
        BLANK017,
        BLANK018,
        BLANK019,
        BLANK020,               //20
        BLANK021,
        BLANK022,
        BLANK023,
        BLANK024,
        BLANK025,               //25
        BLANK026,
        BLANK027,
        BLANK028,
        BLANK029,
        BLANK030,               //30
        BLANK031,
        /// <summary>
        /// The dividing value between Resources jingles and downloaded jingles in PlayJingle and
        /// RequestDownloadJINGLE.
        /// </summary>
        Max
    }

    /// <summary>
    /// A member's integer value is both the clip number in "Sound/SE/SE" plus three digits and its
    /// slot in playingSEList, playingSECountList and playingSETimeList. PlaySE(SE, ...) refuses
    /// every member from Raid_106 through Raid_136.
    /// </summary>
    public enum SE
    {
        Decide = 0,
        Cancel,
        Set,
        Buy,
        Treasure_Appear,
        Treasure_Open,          //5
        Atk_F,
        Atk_F_Sp,
        Atk_W,
        Atk_W_Sp,
        Atk_T,                  //10
        Atk_T_Sp,
        Recovery,
        Shield,
        ActionSkill,
        SpecialSkill,           //15
        OtherSkill,
        Gacha,
        Composition,
        Evolution,
        UI_Move,                //20
        Power,
        Summon,
        Damage,
        Kill,
        Dead,                   //25
        ItemGet1,
        ItemGet2,
        ItemGet3,
        Good,
        OK_1,                   //30
        OK_2,
        OK_3,
        OK_4,
        NG,
        Select,                 //35
        Footstep,
        Em_Atk_F,
        Em_Atk_W,
        Em_Atk_T,
        QuizDelete,             //40
        CatVoice1,
        CatVoice2,
        TextSkip,
        ZoomIn,
        NewArea,                //45
        Greeting,
        GreetingAll,
        SendMessage,
        dummy049,

        //攻撃通常SE追加
        Atk_F_Small,            //50
        Atk_F_Big,
        Atk_F_Sp_Small,
        Atk_F_Sp_Big,
        Atk_W_Small,
        Atk_W_Big,              //55
        Atk_W_Sp_Small,         
        Atk_W_Sp_Big,
        Atk_T_Small,
        Atk_T_Big,
        Atk_T_Sp_Small,         //60
        Atk_T_Sp_Big,

        //ガチャ演出まわり
        GachaOpen,              //62
        GachaThunder,           //63
        GachaBreak,             //64
        GachaFall,              //65
        GachaCard,              //66
        GachaLogo,              //67
        GachaCircle,            //68

        // Skill_Effect
        SpecialSkill_PercentAttack, // 定数割り
        SpecialSkill_Delay,         // ロードにかかる

        Gacha10Len_Thunder,
        Gacha10Len_Lighting,
        Gacha10Len_Energy,
        Gacha10Len_Break,
        Gacha10Len_BreakLast,
        Gacha10Len_Fly,

        //バトル演出
        BG_Thunder,             //77
        Firework,               //黄字演出
        WeakenAttribute,        //弱体演出
        HPReduceAttackDamage,   // 攻撃ダメージ低下演出
        Poison,

        // SpecialSkill_Effect_Add
        SpecialSkill_AttrNone,
        CardDetailSSIn,         // CardDetail画面でのSS発動音: イン
        CardDetailSSBig,        // CardDetail画面でのSS発動音: ビッグバン
        //RaidRoar
        RaidRoarLong,
        RaidRoarShort,
        RaidRoarDie,

        // Raid
        RaidLand,
        RaidDie,
        RaidStorage,
        RaidAttackThunder,
        RaidAttackThunderAll,
        RaidAttackFlashAll,
        RaidEmo,
        AnswerSpPanel, // ラストスパート

        Raid_96, //封印
        Raid_97, //神覚醒
        Raid_98, //威圧
        Raid_99, //全体攻撃の属性威力低下以上
        Raid_100,//全体攻撃の属性威力上昇以下
        Raid_101,//体力回復
        Raid_102,//命じる
        Raid_103,//防御力低下以上
        Raid_104,//守護優先以下
        Raid_105,//属性威力上昇 タイミングあり
        Raid_106,//ボスが放つ攻撃（タイミングあり）
        Raid_107,//ボスが放つ攻撃（今だ）
        Raid_108,//Talk01時の声
        Raid_109,//Talk02時の声
        Raid_110,//Talk03時の声
        Raid_111,//引き寄せ
        Raid_112,//ボスの属性チェンジ光
        Raid_113,//素延ばし
        Raid_114,//吹雪海老天用
        Raid_115,//クイズ：ドーン
        Raid_116,//クイズ：耳クリア
        Raid_117,//クイズ：回答チェンジ
        Raid_118,//クイズ失敗
        Raid_119,//クイズ成功
        Raid_120,//100タップ演出
        Raid_121,//タマゴ割れたよ！
        Raid_122,//ネオ鳳凰の打撃
        Raid_123,//ネオ鳳凰の斬撃
        Raid_124,//ネオ鳳凰の魔法
        Raid_125,//カウンター用演出2種
        Raid_126,//ネオ鳳凰：ブレイクチャージ
        Raid_127,//ネオ鳳凰：ブレイク飛ばし
        //100タップ用
        Raid_128,//100タップ・今だ連打時の「今だ」SE
        Raid_129,//100タップ・浄化時SE
        Raid_130,//100タップ・波乗り①
        Raid_131,//100タップ・波乗り②
        Raid_132,//100タップ・渦つくってぇー
        Raid_133,//100タップ・受け取る力が（佐助）
        Raid_134,//100タップ・受け取る力が（景虎）
        Raid_135,//100タップ・まずは活撃のイツカから（佐助）
        Raid_136,//100タップ・まずは武撃のニイナから（景虎）
        Raid_137,//100タップ・次は光撃のサンナナから（佐助）
        Raid_138,//100タップ・次は魔撃のイチロクから（景虎）
        Raid_139,//100タップ・そして醒撃のハチからの
        Raid_140,//100タップ・頼りの連撃が
        Raid_141,//100タップ・来ますよー景虎さん（佐助）
        Raid_142,//100タップ・え、えええええ何で染まるのー（景虎）
        Raid_143,//100タップ・ボスむ（飛ばされた音）
        Raid_144,//100タップ・景虎の召還声
        Raid_145,//100タップ・カビルンルン
        Raid_146,//100タップ・カビルンルン
        Raid_147,//100タップ・カビルンルン
        Raid_148,//100タップ・カビルンルン
        Raid_149,//100タップ・カビルンルン
        Raid_150,//100タップ・カビルンルン
        Raid_151,//100タップ・カビルンルン
        Raid_152,//100タップ・カビルンルン
        Raid_153,
        Raid_154,
        Raid_155,
        Raid_156,
        Raid_157,
        Raid_158,
        Raid_159,
        Raid_160,

        EnemySubAttrChange_T,   // 敵変身演出

        Atk_D_Sp_Big,
        Atk_L_Sp_Big,

        Atk_D_Small,//打撃小
        Atk_D_Middle,//打撃中
        Atk_D_Big,//打撃大

        Atk_L_Small,//斬撃小
        Atk_L_Middle,//斬撃中
        Atk_L_Big,//斬撃大

        OpenPaper,//紙を開く

        RaidQuizFlash,                  //クイズ演出（白飛び）
        RaidQuizSlow,                   //クイズ：スロー演出
        RaidQuizCountDown,              //クイズ：カウントダウン
        RaidQuizSlowBass,               //クイズ：スロー演出の低音

        CHEER,                          //声援
        TIMEUP,                         //タイムアップ
        TIMEDOWN,                       //タイム減少
        AbsoluteGuardFaceIn,            //絶対防御顔イン
        Evasion,                        //回避
        ASDamageEnhanceNormal,          //ASのダメージアップ発動演出用SE(ダメージアップ発動)
        ASDamageEnhanceMAX,             //ASのダメージアップ最大時演出用SE(ダメージがMAXになる)
        GuildRankResult,                //ギルド対戦結果：順位
        GuildRewardResult,              //ギルド対戦結果：報酬

        /// <summary>
        /// Sizes the three per-SE tracking arrays and the initial capacity of waitingSEList. The
        /// aliases below reuse existing values and add no slots.
        /// </summary>
        Max,

        // 別の名前
        CLICK_SYSTEM = Decide,
        /// <summary>
        /// An alias takes the value of the member it names. CANCEL_SYSTEM therefore loads the same
        /// clip as Cancel and shares its tracking slot.
        /// </summary>
        CANCEL_SYSTEM = Cancel,
        SYS_523 = Decide,
        SYS_550 = Cancel,
        /// <summary>
        /// Equals Max, which is one past the last array slot, so it names a count rather than a
        /// playable sound.
        /// </summary>
        SE_END = Max,
        Magic1 = Set,                   //線が伸びてつながる音(LineMatchButton): この版のスライドインの音
        TimeWarning1 = TIMEUP,
    }
    #endregion Enums

    #region Constants

    /// <summary>
    /// Default bundle version for every LoadCommand built here from a plain id: BGM, jingles, and
    /// string-id voices and SEs. For BGM, a positive bundleVersionID passed to the play methods
    /// replaces it.
    /// </summary>
    public const int REQUEST_BGM_VERSIONID = 1;//アセットバンドルのversionID
    /// <summary>
    /// The "no BGM" sentinel in mLastBgmIndex, mLastPlayBgmIndex, m_NextIntroBgmIndex and BgmParam.
    /// </summary>
    public const int INVALID_BGMINDEX = -1;

    /// <summary>
    /// Status codes passed to the onComplete of RequestDownloadBGM. RequestDownloadJINGLE reports
    /// with these same values.
    /// </summary>
    public const int BGM_DOWNLOAD_FAILED = 0;
    public const int BGM_DOWNLOAD_SUCCEEDED = 1;

    /// <summary>
    /// Codes given to RequestDownloadVOICE's onComplete. The early exits for a muted voice level, a
    /// bad group or an empty list all report success, not failure.
    /// </summary>
    public const int VOICE_DOWNLOAD_FAILED = 0;
    public const int VOICE_DOWNLOAD_SUCCEEDED = 1;
    public const float VOICE_VALUE = 1.00f;//The ideal value of standard volume

    public const int SE_DOWNLOAD_FAILED = 0;
    public const int SE_DOWNLOAD_SUCCEEDED = 1;

    /// <summary>
    /// Starting value of m_currentBGMVolume until Start copies the player's saved BGM level.
    /// </summary>
    public const float DEFAULT_BGM_VOLUME = 0.543f; // tune 多分

    public const int DEFAULT_BATTLE_JINGLE_INDEX = 2; // 仮入れデフォルトジングル(BattleWIN)
    public const int DEFAULT_QUEST_CLEAR_JINGLE_INDEX = 1; // 仮入れデフォルトジングル(QuestClear)

    /// <summary>
    /// Voice ducking uses this twice: once as the BGM suppress ratio, and once as a multiplier on
    /// the voice volume when computing the fade target.
    /// </summary>
    private const float VOLUME_BGM_WITH_VOICE = 0.25f; // ボイス再生中のBGMダッキングの音量

    /// <summary>
    /// One frame at 30 frames per second, about 0.033 s. ObserveCrossFadeDelay tolerates drift
    /// between loop and intro up to this before correcting it.
    /// </summary>
    public const float FPS = 1.0f / 30;

    public const float SE_SUPPRESSION_RATIO = 0.3f;

    public const int MAX_SE_COUNT = 4;
    public const float SUPPRESS_RATIO = 0.596f;

    /// <summary>
    /// PlayAssetAudio plays a registered clip only when its name contains this text.
    /// String.Contains is case-sensitive, so a name containing only lower-case "se" does not match.
    /// </summary>
    private static readonly string STRING_SE = "SE"; // audioの命名規則にSEが入っているとき、そのaudioは効果音とみなす

    #endregion Constants

    #region Variables

    /// <summary>
    /// ユーザー設定用音量周りのfield
    /// </summary>
    private float m_masterVolume = 0.79f; // tune 多分

    /// <summary>
    /// The player's chosen BGM level, read from PlayersStatus in Start and changed by SetBGMVolume.
    /// The level actually applied is this times MasterVolume times m_bgmVolumeRatio.
    /// </summary>
    private float m_currentBGMVolume = DEFAULT_BGM_VOLUME;  // 音楽用BGM音量
    /// <summary>
    /// Suppression applied on top of the user level through SetBGMSuppressRatio, which clamps it.
    /// Voice ducking sets it to VOLUME_BGM_WITH_VOICE and later back to 1.
    /// </summary>
    private float m_bgmVolumeRatio = 1.0f;                  // BGMの音量抑制率 0f~1f

    /// <summary>
    /// The player's SE level. Start copies the saved value only when the SE option reads 0.
    /// </summary>
    private float m_currentSEVolume = 1f;                  // 効果音用音量
    private float m_seVolumeRatio = 1.0f;                   // SEの音量抑制率 0f~1f

    private float m_currentVoiceVolume = 1f;               // Voice再生時の音量ボリューム(0 〜 1)　ボイスは他と音量ボリューム逆算式なのでデフォで1
    private float m_voiceVolumeRatio = 1.0f;                // Voiceの音量抑制率 0f~1f



    /// <summary>
    /// BGM の holderList
    /// </summary>
    private Dictionary<string, ResourceHolder> m_bgmHolderList = null;
    /// <summary>
    /// One completion slot shared by RequestDownloadBGM and RequestDownloadJINGLE. The later
    /// request overwrites it, and the completion callbacks clear it after one call.
    /// </summary>
    private Action<int> m_OnComplete = null;

    /// <summary>
    /// Holder of the loop clip playing from the asset bundle. The next bundle playback disposes it
    /// and removes its entry from m_bgmHolderList before playing another clip.
    /// </summary>
    private ResourceHolder m_bgmHolder = null;
    /// <summary>
    /// Holder of the intro clip during intro-plus-loop playback, released the same way as
    /// m_bgmHolder.
    /// </summary>
    private ResourceHolder m_introHolder = null;

    //ループBGM
    private SoundObject m_currentBGMObject = null;
    /// <summary>
    /// True from RequestDownloadBGM's Load call until CallbackDownloadCompleteBGM. It still reads
    /// true while that method's m_OnComplete runs.
    /// </summary>
    private bool m_isDownloadingBGM = false;

    //イントロBGM
    private SoundObject m_crossFadeBGMObject = null;
    /// <summary>
    /// Armed by LocalPlayBGMWithIntro once the intro starts. FixedUpdate starts the loop crossfade
    /// when m_fadeStartTime is reached, and the stop paths disarm it through
    /// ResetCrossFadeReadyFlag.
    /// </summary>
    private bool m_getReadyForCrossFade = false;
    /// <summary>
    /// Deadline in Time.realtimeSinceStartup seconds for starting the crossfade, so Time.timeScale
    /// does not stretch it.
    /// </summary>
    private float m_fadeStartTime = 0;
    /// <summary>
    /// Intro length in seconds, which is the offset between the intro timeline and the loop
    /// timeline. It is also kept so UnPauseBGM can restart intro playback.
    /// </summary>
    private float m_introBgmFadeStartAt = 0;
    /// <summary>
    /// Crossfade length saved by LocalPlayBGMWithIntro, reused by FixedUpdate and UnPauseBGM.
    /// </summary>
    private float m_fadeDuration = 0;
    /// <summary>
    /// Set by the stop and restart paths to make ObserveCrossFadeDelay exit. The coroutine clears
    /// it again when it sees it.
    /// </summary>
    private bool m_isForceStopCrossFadeObserve = false;

    // Voice 用オブジェクト最大３まで同時再生可能
    private SoundObject m_AudioPlayerVoiceObject = null;
    /// <summary>
    /// Together with m_AudioPlayerVoiceObject and m_AudioSystemVoiceObject, this gives one channel
    /// per VOICE_PRIORITY, each created once in Initialize. PlayVoiceCore sets a new voice of a
    /// priority on that priority's existing object.
    /// </summary>
    private SoundObject m_AudioEnemyVoiceObject = null;
    private SoundObject m_AudioSystemVoiceObject = null;

    // DownloadSE用AudioSource （sound effect）
    [SerializeField]
    private AudioSource m_AudioSourceSE = null;


    /// <summary>
    /// Jingle Data
    /// </summary>
    private SoundObject m_audioCurrentJingle = null;   // ジングルオブジェクト
    /// <summary>
    /// Set to the clip name when a jingle starts and cleared by both completion handlers. Each play
    /// path compares it with the requested path or asset name and returns early when they are
    /// equal.
    /// </summary>
    private string currentJingleFile = string.Empty; // 現在のジングル名

    /// <summary>
    /// 再生機能とは違うコールバック処理
    /// </summary>
    private bool isBGMVolumeResume = false;
    /// <summary>
    /// One-shot action registered through setJingleCallback. Whichever jingle completion handler
    /// runs next invokes it and then clears it.
    /// </summary>
    private Action callBackJingle = null;


    /// <summary>
    /// Jingle の holderList
    /// </summary>
    private Dictionary<string, ResourceHolder> m_jingleHolderList = null;
    /// <summary>
    /// Disposed and cleared by PlayJingleFromAssetBundle before each bundle jingle.
    /// </summary>
    private ResourceHolder m_jingleHolder = null;


    // room/releaseの必要単位で管理するため　EL_ResourceManager流用はしない
    private Dictionary<SE_GROUP, Dictionary<string, ResourceHolder>> m_seHolderList = new Dictionary<SE_GROUP, Dictionary<string, ResourceHolder>>();
    /// <summary>
    /// Group of the latest SE download request. OnCompleteDownloadSE files the loaded holders under
    /// whatever group this holds when the load completes.
    /// </summary>
    private SE_GROUP m_downloadSEGroup = SE_GROUP.Max;
    /// <summary>
    /// Callback of the pending SE request, invoked and then cleared by CallbackDownloadCompleteSE.
    /// </summary>
    private System.Action<int> m_onCompleteDownloadSE = null;

    /// <summary>
    /// Created on first use by PlaySEByAwake. It maps a clip name to the Time.time it last started,
    /// and entries older than SE_INTERVAL are dropped on each call.
    /// </summary>
    private Dictionary<string, float> playingSETimeDictionary = null;

    // room/releaseの必要単位で管理するため　EL_ResourceManager流用はしない
    private Dictionary<VOICE_GROUP, Dictionary<string, ResourceHolder>> m_voiceHolderList = new Dictionary<VOICE_GROUP, Dictionary<string, ResourceHolder>>();
    /// <summary>
    /// Same role for voices as m_downloadSEGroup has for SEs: OnCompleteDownloadVOICE stores
    /// results under this group.
    /// </summary>
    private VOICE_GROUP m_downloadVoiceGroup = VOICE_GROUP.Max;
    private System.Action<int> m_onCompleteDownloadVoice = null;

    /// <summary>
    /// Download-in-progress flags. The VOICE and JINGLE flags have public getters, and each flag is
    /// reset by its completion callback.
    /// </summary>
    private bool m_isDownloadingVOICE = false;
    private bool m_isDownloadingSE = false;
    private bool m_isDownloadingJINGLE = false;
    #endregion Variables

    #region Debug
    /// <summary>
    /// When true, PlaySE(SE, ...), PlaySEByAwake and PlayAssetAudioSE reject a repeat of the same
    /// sound started less than SE_INTERVAL seconds earlier. forcePlay bypasses this in PlaySE(SE,
    /// ...) and PlayAssetAudioSE.
    /// </summary>
    public bool ENABLE_INTERVAL = true;
    /// <summary>
    /// The Range attribute only limits editing in the Inspector; code can still assign any value to
    /// SE_INTERVAL.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float SE_INTERVAL = 0.1f; // 同一SEの再生間隔
    /// <summary>
    /// Playback position in seconds saved by PauseBGM, taken from the intro clip while the intro
    /// plays and otherwise from the loop clip. UnPauseBGM passes it back as the start time.
    /// </summary>
    private float m_lastStartTime = 0;
    #endregion Debug

    #region Volume Properties

    /// <summary>
    /// マスター音量
    /// </summary>
    public float MasterVolume
    {
        get { return m_masterVolume; }
    }

    /// <summary>
    /// マスター音量セット
    /// 今のとこ呼ばれないかも
    /// </summary>
    /// <param name="_vol"></param>
    public void SetMasterVolume(float _vol)
    {
        // 設定は　PlayersStatusが行います
    }

    //////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// BGM音量を0〜1.0fの間で調整可能にする係数を設定する。
    /// マスターBGM音量には作用しない。
    /// </summary>
    /// <param name="r">0f~1f</param>
    public void SetBGMSuppressRatio(float r)
    {
        // Clamp01 keeps the ratio within 0..1, so 1.3 becomes 1 and -0.2 becomes 0. Playing BGM
        // objects keep their volume until SetBGMVolume, ResetCurrentBGMVolume or a fade applies
        // the new value.
        m_bgmVolumeRatio = Mathf.Clamp01(r);
    }

    /// <summary>
    /// User BGM level times MasterVolume, without the suppress ratio.
    /// SetBGMSuppressRatioByTargetVolume divides by this value.
    /// </summary>
    public float GetBGMMasterVolume()
    {
        return m_currentBGMVolume * MasterVolume;
    }

    /// <summary>
    /// BGM音量を取得する
    /// </summary>
    public float GetBGMVolume()
    {
        // With the defaults this is 0.543 × 0.79 × 1.0 ≈ 0.429. After voice ducking sets the ratio
        // to 0.25 it becomes about 0.107.
        return GetBGMMasterVolume() * m_bgmVolumeRatio;
    }

    /// <summary>
    /// BGM音量
    /// </summary>
    /// <param name="_volume"></param>
    public void SetBGMVolume(float _volume)
    {
        // Applies the new combined level at once to both the loop player and the intro player.
        m_currentBGMVolume = _volume;

        if (m_currentBGMObject != null)
        {
            m_currentBGMObject.Volume = GetBGMVolume();
        }

        if (m_crossFadeBGMObject != null)
        {
            m_crossFadeBGMObject.Volume = GetBGMVolume();
        }
    }

    /// <summary>
    /// BGM Volume から再生機能の Volume に合わせる
    /// </summary>
    public void ResetCurrentBGMVolume()
    {
        // Reapplies GetBGMVolume to both players. This is needed after SetBGMSuppressRatio, which
        // leaves the players untouched, or after SetBGMVolumeDirect has set the loop player by
        // hand.
        if (m_currentBGMObject != null)
        {
            m_currentBGMObject.Volume = GetBGMVolume();
        }
        if (m_crossFadeBGMObject != null)
        {
            m_crossFadeBGMObject.Volume = GetBGMVolume();
        }
    }

    //////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// SE音量を0〜1.0fの間で調整可能にする係数を設定する。
    /// マスターSE音量には作用しない。
    /// </summary>
    /// <param name="r">0f~1f</param>
    public void SetSESuppressRatio(float r)
    {
        // Clamped like the BGM ratio. SE objects already spawned keep the volume
        // SE_Config_Controll gave them.
        m_seVolumeRatio = Mathf.Clamp01(r);
    }

    /// <summary>
    /// User SE level times MasterVolume, without m_seVolumeRatio.
    /// </summary>
    public float GetSEMasterVolume()
    {
        return m_currentSEVolume * MasterVolume;
    }

    /// <summary>
    /// SE音量を取得する
    /// </summary>
    public float GetSEVolume()
    {
        // With the defaults this is 1 × 0.79 × 1 = 0.79. New one-shot SEs and the jingle player
        // both read it.
        return GetSEMasterVolume() * m_seVolumeRatio;
    }

    /// <summary>
    /// SE音量
    /// </summary>
    /// <param name="_volume"></param>
    public void SetSEVolume(float _volume)
    {
        // Only the jingle player is updated here. Running one-shot SEs keep their spawn-time
        // volume, and new SEs pick up the level in SE_Config_Controll.
        m_currentSEVolume = _volume;

        if (m_audioCurrentJingle != null)
            m_audioCurrentJingle.Volume = GetSEVolume();
    }

    //////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Voice音量を0〜1.0fの間で調整可能にする係数を設定する。
    /// マスターVoice音量には作用しない。
    /// </summary>
    /// <param name="r">0f~1f</param>
    public void SetVOICESuppressRatio(float r)
    {
        // Clamped like the others. PlayVoiceCore reads the result only when a voice starts.
        m_voiceVolumeRatio = Mathf.Clamp01(r);
    }

    /// <summary>
    /// User voice level times MasterVolume. FadeOutBGMVolumeForVoice and FadeInBGMVolumeForVoice do
    /// nothing while this is 0 or less.
    /// </summary>
    public float GetVOICEMasterVolume()
    {
        return m_currentVoiceVolume * MasterVolume;
    }

    /// <summary>
    /// Voice音量を取得する
    /// </summary>
    public float GetVoiceVolume()
    {
        return GetVOICEMasterVolume() * m_voiceVolumeRatio;
    }

    /// <summary>
    /// Voice音量
    /// </summary>
    /// <param name="_volume"></param>
    public void SetVoiceVolume(float _volume)
    {
        // Nothing is pushed to the voice channels; voices already playing keep their volume until
        // the next PlayVoiceCore call.
        m_currentVoiceVolume = _volume;
    }

    //////////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// 今の値を保持しつつ、指定のボリュームにBGMの抑制率を設定します
    /// </summary>
    /// <param name="vol"></param>
    public void SetBGMSuppressRatioByTargetVolume(float vol)
    {
        // With a master level of 0 or below the division below has no usable result, so the ratio
        // is left unchanged.
        if (GetBGMMasterVolume() <= 0f)
        {
            return;
        }

        // With a master BGM volume of 0.429, a target of 0.2 gives a ratio of about 0.466. Any
        // target above the master level clamps to 1, so this method can only lower the volume.
        SetBGMSuppressRatio(vol / GetBGMMasterVolume());
    }

    /// <summary>
    /// 今の値を保持しつつ、指定のボリュームにSEの抑制率を設定します
    /// </summary>
    /// <param name="vol"></param>
    public void SetSESuppressRatioByTargetVolume(float vol)
    {
        if (GetSEMasterVolume() <= 0f)
        {
            return;
        }

        // Same calculation as for BGM: a target of 0.4 with an SE master level of 0.79 gives a
        // ratio of about 0.506.
        SetSESuppressRatio(vol / GetSEMasterVolume());
    }

    /// <summary>
    /// 今の値を保持しつつ、指定のボリュームにVOICEの抑制率を設定します
    /// </summary>
    /// <param name="vol"></param>
    public void SetVOICESuppressRatioByTargetVolume(float vol)
    {
        if (GetVOICEMasterVolume() <= 0f)
        {
            return;
        }

        SetVOICESuppressRatio(vol / GetVOICEMasterVolume());
    }
    #endregion

    #region BGMOption
    public int LastBgmIndex
    {
        get { return mLastBgmIndex; }
    }
    #endregion

    #region BGM

    /// <summary>
    /// Resources path of the clip last started by PlayBGMFromResources. It is compared there to
    /// skip reloading, and it is cleared by the stop methods and by PlayBGMwithIntro.
    /// </summary>
    private string m_currentBGMFile = string.Empty;

    /// <summary>
    /// During intro-plus-loop playback this holds the loop index. It is set before a bundle
    /// download finishes, and OnCompleteLoadBGMAsset builds the expected asset name from it.
    /// </summary>
    private int mLastBgmIndex = INVALID_BGMINDEX; // 現在再生中のBgmIndex
    private int mLastPlayBgmIndex = INVALID_BGMINDEX; // 直近で再生したBgmIndex
    /// <summary>
    /// Also acts as a mode switch: while it is not INVALID_BGMINDEX, OnCompleteLoadBGMAsset treats
    /// a finished load as intro-plus-loop. PlayBgm and PlayBGMwithFadeIn reset it.
    /// </summary>
    private int m_NextIntroBgmIndex = INVALID_BGMINDEX; // イントロ付き再生時のイントロBgmIndex

    /// <summary>
    /// DL処理中。
    /// </summary>
    public bool IsDownloadingBGM
    {
        get { return m_isDownloadingBGM; }
    }

    /// <summary>
    /// DL処理中。
    /// </summary>
    public bool IsDownloadingVOICE
    {
        get { return m_isDownloadingVOICE; }
    }

    /// <summary>
    /// DL処理中。
    /// </summary>
    public bool IsDownloadingJINGLE
    {
        get { return m_isDownloadingJINGLE; }
    }

    public bool IsForceStopCrossFadeObserve
    {
        get { return m_isForceStopCrossFadeObserve; }
    }

    /// <summary>
    /// The action runs once, after the next jingle finishes, from whichever completion handler
    /// handles that jingle.
    /// </summary>
    public void setJingleCallback(Action act)
    {
        callBackJingle = act;
    }

    /// <summary>
    /// アセットバンドルからBGMを再生するかどうかの設定値を取得
    /// </summary>
    public bool IsPlayBgmFromAssetBundle
    {
        // False when PlayersStatus has no instance; otherwise true only when its isDownloadBgm
        // field is 1.
        get
        {
            PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
            return (status != null)
                ? status.isDownloadBgm == 1
                : false;
        }
    }
    #endregion BGM

    #region Initialize

    /// <summary>
    /// Builds the fixed players under this object in order. The three voice channels and the jingle
    /// player are created and initialized. The loop BGM player is created without Init, because
    /// every BGM play calls Init on it. Finally the asset-bundle sound registry is emptied.
    /// CreateAudioObject skips objects that already exist, and the loop player has its own null
    /// check, so running this again does not duplicate them.
    /// </summary>
    protected override void Initialize()
    {
        // SEの再生チェック用の配列を初期化
        for (int i = 0; i < playingSECountList.Length; i++)
        {
            // Every SE slot gets a count of zero and a time of now. The arrays come from field
            // initializers, so they exist before this loop runs.
            playingSECountList[i] = 0;
            playingSETimeList[i] = Time.time;
        }

        // One prefab reference shared by all the players created below.
        UnityEngine.Object soundObjPrefab = Resources.Load("Prefabs/Sound/SoundObject");
        CreateAudioObject(ref m_AudioPlayerVoiceObject, "AudioVoiceObject", SOUND_TYPE.VOICE, soundObjPrefab);
        CreateAudioObject(ref m_AudioEnemyVoiceObject, "AudioEnemyVoiceObject", SOUND_TYPE.VOICE, soundObjPrefab);
        CreateAudioObject(ref m_AudioSystemVoiceObject, "AudioSystemVoiceObject", SOUND_TYPE.VOICE, soundObjPrefab);
        CreateAudioObject(ref m_audioCurrentJingle, "AudioJingleObject", SOUND_TYPE.JINGLE, soundObjPrefab);

        // Created without Init. LocalPlayBGM, LocalPlayBGMWithFadeIn and LocalPlayBGMWithIntro
        // call Init on every use.
        if (m_currentBGMObject == null)
        {
            m_currentBGMObject = (GameObject.Instantiate(soundObjPrefab) as GameObject).GetComponent<SoundObject>();
            m_currentBGMObject.transform.parent = transform;
            m_currentBGMObject.name = "MainBGM";
        }

        InitializeSoundInAssetBundleList();
    }

    /// <summary>
    /// audioObj is passed by ref, so the new component is written straight into the caller's field.
    /// An object that already exists is left untouched.
    /// </summary>
    private void CreateAudioObject(ref SoundObject audioObj, string audioName, SOUND_TYPE soundType, UnityEngine.Object soundObj)
    {
        if (audioObj != null)
        {
            // 既に生成済みのため、処理しない
            return;
        }

        audioObj = (GameObject.Instantiate(soundObj) as GameObject).GetComponent<SoundObject>();
        audioObj.transform.parent = transform;
        audioObj.name = audioName;

        audioObj.Init(soundType);
        audioObj.SetAudioSourceConfig(false, false);
    }


    /// <summary>
    /// Runs after Initialize. It copies the saved BGM, SE and voice levels from PlayersStatus when
    /// an instance exists, then adds and initializes a CardVoiceManager on this GameObject.
    /// </summary>
    void Start()
    {
        PlayersStatus status = EL_Singleton<PlayersStatus>.GetInstance();
        if (status != null)
        {
            m_currentBGMVolume = status.GetConfigStatus_BGMVoluem();

            // SEオプション
            if (status.GetConfigStatus_SE() == 0)
            {
                // When the SE option is not 0, m_currentSEVolume stays at its default of 1. PlaySE
                // and the jingle paths check that option themselves.
                m_currentSEVolume = status.GetConfigStatus_SEVoluem();
            }

            m_currentVoiceVolume = status.GetConfigStatus_VOICEVoluem();
        }

        CardVoiceManager cardVoice = this.gameObject.AddComponent<CardVoiceManager>();
        cardVoice.Init();
    }

    #endregion Initialize

    #region Make list

    public static SoundManager Instance
    {
        get { return GetInstance(); }
    }

    /// <summary>
    /// Uses the custom format "000": BGM.Title (0) gives "bgm_BGM000" and BGM.GLICO (21) gives
    /// "bgm_BGM021".
    /// </summary>
    public static string MakeBgmString(BGM index)
    {
        return string.Format("bgm_BGM{0:000}", (int)index);
    }

    public static string MakeVoiceString(VOICE index)
    {
        return string.Format("voice_{0:000}", (int)index);
    }

    /// <summary>
    /// ボイスファイルから
    /// </summary>
    /// <param name="path">ボイスファイルパス</param>
    public static string MakeVoiceString(string path)
    {
        // The path is appended to the prefix, so "abc" becomes "voice_abc". Voice dictionaries and
        // loads use this form as the asset name.
        return string.Format("voice_" + path);
    }

    /// <summary>
    /// Same prefixing for SEs: "abc" becomes "se_abc".
    /// </summary>
    public static string MakeSEString(string path)
    {
        return string.Format("se_" + path);
    }

    public static string MakeJingleString(int index)
    {
        // Index 40 becomes "se_JIN040". The same name is the key in m_jingleHolderList.
        return string.Format("se_JIN{0:000}", index); // ジングルのみ "se_JIN" を使用
    }
    #endregion Make list

    #region Sound Effect

    //再生中のSEを管理：上限がある場合などに使用する
    private GameObject[] playingSEList = new GameObject[(int)SE.Max];
    /// <summary>
    /// Incremented when PlaySE(SE, ...) spawns an instance and decremented by that instance's
    /// completion delegate.
    /// </summary>
    private int[] playingSECountList = new int[(int)SE.Max];
    /// <summary>
    /// Time.time of the last successful PlaySE(SE, ...) per SE. It is compared with SE_INTERVAL
    /// only while IsPlayingSE reports a live instance.
    /// </summary>
    private float[] playingSETimeList = new float[(int)SE.Max];

    /// <summary>
    /// すべてのClipを定数で再生する場合
    /// </summary>
    public bool PlaySE(SE index, int sub_index = -1, bool forcePlay = false, bool isLoop = false, bool isUnscaledTime = false, OneShotSE.SE_TYPE type = OneShotSE.SE_TYPE.NORMAL)
    {
        // Flow: refuse a reserved index range, apply the repeat interval, build the Resources
        // path, spawn through PlaySE(string), then record the object, count and start time for
        // this index. Indices from Raid_106 through Raid_136, both ends included, return false
        // without playing, and the method returns true only when an object was spawned.
        int rangeMin = (int)SE.Raid_106;
        int rangeMax = (int)SE.Raid_136;
        int indexInt = (int)index;

        //指定範囲内のSEはここでは再生しない
        if (indexInt >= rangeMin && indexInt <= rangeMax)
        {
            return false;
        }

        //再生間隔設定
        if (IsPlayingSE(index))
        {
            // The interval applies only while the last tracked instance of this SE still exists.
            // With SE_INTERVAL 0.1, a start at 5.00 s and a new request at 5.05 s, the gap of 0.05
            // is below 0.1, so the call returns false unless forcePlay is set.
            if (ENABLE_INTERVAL 
                && !forcePlay
                && (Time.time - playingSETimeList[(int)index] < SE_INTERVAL))
            {
                return false;
            }
        }

        // The format "{0,0:D3}" pads to three digits, so index 6 loads "Sound/SE/SE006".
        string str = string.Format("Sound/SE/SE{0,0:D3}", (int)index);

        // サブインデックス指定の場合
        if (sub_index >= 0 && sub_index != 999)
        {
            // A sub index of 0 or more, other than 999, appends a suffix: index 6 with sub_index 2
            // loads "Sound/SE/SE006_2". Both -1 and 999 keep the plain name.
            str = str + "_" + sub_index;
        }

        GameObject AudioObj;

        {
            OneShotSE.SE_TYPE in_type = type;
            // Returns null when the SE option is 1 or the clip is missing; that falls through to
            // return false.
            AudioObj = PlaySE(str, false, in_type);

            if (AudioObj != null)
            {
                OneShotSE oneShotScript = AudioObj.GetComponent<OneShotSE>();
                // Replaces the true that PlaySE(AudioClip) assigns, so this caller's
                // isUnscaledTime is what applies.
                oneShotScript.isUnscaledTime = isUnscaledTime;

                // Only the newest instance per SE is stored. An older overlapping instance is no
                // longer reachable through StopSE(SE) or StopAllSE.
                playingSEList[(int)index] = AudioObj;

                //ループするかどうかループ再生用
                AudioObj.audio.loop = isLoop;

                //コールバック処理：再生回数数えのため
                oneShotScript.SetCompleteDelegate(() =>
                {
                    // The lambda captures index, so the count of this exact SE drops when the
                    // instance reports completion.
                    playingSECountList[(int)index] -= 1;
                });

                //再生SEを管理：上限がある場合などに使用する
                playingSECountList[(int)index] += 1;
                playingSETimeList[(int)index] = Time.time;

                return true;
            }
        }


        return false;
    }

    /// <summary>
    /// パスからSEを読み込んで再生する
    /// </summary>
    /// <param name="path"></param>
    /// <param name="PitchChange"></param>
    /// <returns></returns>
    private GameObject PlaySE(string path, bool PitchChange = false, OneShotSE.SE_TYPE type = OneShotSE.SE_TYPE.NORMAL)
    {
        //SE off の時は再生しない
        if (EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SE() == 1)
        {
            // When the SE option is 1, this returns before any clip is loaded.
            return null;
        }

        // SEを読み込む
        AudioClip source = Resources.Load(path) as AudioClip;
        // Resources.Load runs on every call. A wrong path yields null rather than an exception.
        if( source == null )
            return null;

        OneShotSE.SE_TYPE in_type = type;
        // PitchChange and type are forwarded. isUnscaledTime is always false from this path.
        GameObject AudioObj = PlaySE(source, PitchChange, false, in_type);
        if (AudioObj == null)
        {
            return null;
        }

        return AudioObj;
    }

    /// <summary>
    /// Spawns the "Prefabs/Sound/SE" prefab as a child of this manager. The order matters: mute and
    /// volume are set from the SE option first, then pitch is reset to 1, then a random pitch is
    /// applied if requested. This method has no early null return.
    /// </summary>
    public GameObject PlaySE(AudioClip source, bool PitchChange = false, bool isUnscaledTime = false, OneShotSE.SE_TYPE type = OneShotSE.SE_TYPE.NORMAL)
    {
        GameObject AudioObj;

        //生成する
        AudioObj = GameObject.Instantiate(Resources.Load("Prefabs/Sound/SE")) as GameObject;
        // As children, these instances are found by the GetComponentsInChildren searches in
        // StopSE(string) and StopSE(OneShotSE.SE_TYPE).
        AudioObj.gameObject.transform.parent = transform;
        OneShotSE One = AudioObj.GetComponent<OneShotSE>();

        //nullチェック
        if (One != null)
        {
            One.SE = source;
            One.isUnscaledTime = true;//効果音は強制的にUnscaledTimeとして再生する
            One.type = type;
        }

        //各情報チェック
        SE_Config_Controll(AudioObj);

        //デフォルトは1.0のため必ず値を挿入していく
        //初期化しない限り、デフォルトよりも低い値しか挿入しないため、必ず一度は初期化を固定で行なう
        SE_Pitch_Reset(AudioObj);

        // PitchChangePlay reaches this branch with true, through PlaySE(string).
        if (PitchChange)
        {
            SE_RandomPitch_Controll(AudioObj);
        }

        return AudioObj;
    }

    /// <summary>
    /// 自分でOneShot処理を用意し、その中で目的のSE処理をおこなってください
    /// </summary>
    /// <returns>再生を行う場合はtrue、再生されない場合はfalseを返す</returns>
    public bool PlaySEByAwake(GameObject target)
    {
        // A null target returns false without side effects.
        if (target == null) { return false; }

        AudioSource audioSource = target.GetComponent<AudioSource>();
        // A target without an AudioSource or clip is deactivated and rejected.
        if (audioSource == null || audioSource.clip == null)
        {
            //消す
            target.SetActive(false);
            return false;
        }

        // Activating the target is the only playback step taken here. The clip name keys the
        // repeat check, so different objects using the same clip share one interval.
        AudioClip clip = audioSource.clip;
        float timeNow = Time.time;

        //該当の音源が最近鳴っていないかチェックする(古い値はここで削除)
        if (playingSETimeDictionary != null)
        {
            if (playingSETimeDictionary.ContainsKey(clip.name))
            {
                // With SE_INTERVAL 0.1, if clip "hit" started at 3.00 s, a request at 3.04 s gives
                // 0.04 < 0.1, so the target is deactivated and false is returned. A request at
                // 3.12 s passes this check, and the entry is then pruned and rewritten below.
                if (ENABLE_INTERVAL && ((timeNow - playingSETimeDictionary[clip.name]) < SE_INTERVAL))
                {
                    target.SetActive(false);
                    return false;
                }
            }

            //現在管理している値から古い値を全てチェックして削除
            List<string> removeTarget = new List<string>();
            // Keys are collected first and removed in a second loop, because a Dictionary cannot
            // be changed while it is being enumerated.
            foreach (KeyValuePair<string, float> item in playingSETimeDictionary)
            {
                if ((timeNow - item.Value) >= SE_INTERVAL)
                {
                    removeTarget.Add(item.Key);
                }
            }
            for (int i = 0; i < removeTarget.Count; ++i)
            {
                playingSETimeDictionary.Remove(removeTarget[i]);
            }
        }

        //Dictionaryがnullの場合は生成する
        if (playingSETimeDictionary == null)
        {
            //clipを各effectで固有に持つようにして値を管理する
            playingSETimeDictionary = new Dictionary<string, float>();
        }

        //処理開始を通知して再生する
        playingSETimeDictionary[clip.name] = Time.time;
        // The time is recorded even when ENABLE_INTERVAL is false, so turning the check back on
        // takes effect at once.
        target.SetActive(true);

        return true;
    }

    /// <summary>
    /// 指定秒数後にSEを鳴らす
    /// </summary>
    /// <param name="delayTime"></param>
    /// <param name="index"></param>
    public void PlayDelayedSE( float delayTime, SE index , int sub_index = -1 )
    {
        // StartCoroutine runs the coroutine up to its first yield before returning, and the
        // WaitForSeconds yield suspends it. The index is therefore added to waitingSEList before
        // the coroutine removes it.
        StartCoroutine( _PlayDelayedSE( delayTime, index , sub_index ) );

        // Each call adds one entry and each finished coroutine removes one, so IsWaitingPlaySE
        // stays true while any delayed call for that SE is pending.
        waitingSEList.Add((int)index);
    }

    /// <summary>
    /// 指定秒数後にSE再生コルーチン
    /// </summary>
    /// <param name="delayTime"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private IEnumerator _PlayDelayedSE( float delayTime, SE index , int sub_index )
    {
        // 指定秒数まつ
        yield return new WaitForSeconds( delayTime );

        // SE再生
        PlaySE( index , sub_index );

        // The delayed PlaySE uses default arguments, so the repeat interval or the reserved range
        // can still drop it. The waiting entry is removed either way.
        waitingSEList.Remove((int)index);
    }

    //再生待ちのSEを管理：上限がある場合などに使用する
    private List<int> waitingSEList = new List<int>((int)SE.Max);

    /// <summary>
    /// 再生待ちが有るか否か
    /// DelayedSEが再生されるまでの間、trueが返される
    /// </summary>
    /// <param name="index">SEのindex</param>
    public bool IsWaitingPlaySE(SE index)
    {
        return waitingSEList.Contains((int)index);
    }

    /// <summary>
    /// 全て止める
    /// </summary>
    public void StopAllSE()
    {
        // Destroys only the objects held in playingSEList: the newest instance per SE from
        // PlaySE(SE, ...) or PlayPitch. Older overlapping instances and sounds from
        // PitchChangePlay or PlayAssetAudio are not reached; StopSE(OneShotSE.SE_TYPE) reaches
        // every child OneShotSE.
        for (int i = 0; i < playingSEList.Length; i++)
        {
            if (playingSEList[i] != null)
            {
                Destroy(playingSEList[i]);
            }
        }
    }

    /// <summary>
    /// 指定されたSEを止める
    /// </summary>
    /// <param name="id">SEのindex</param>
    public void StopSE(SE id)
    {
        // Destroys only the newest tracked instance of this SE.
        Destroy(playingSEList[(int)id]);
    }

    /// <summary>
    /// 指定されたSEを止める
    /// </summary>
    /// <param name="audioClipName">ファイル名</param>
    public void StopSE(string audioClipName)
    {
        // Searches every OneShotSE child and compares the clip's name, not its Resources path. A
        // clip loaded from "Sound/SE/SE006" is named "SE006".
        OneShotSE[] soundObjects = this.gameObject.GetComponentsInChildren<OneShotSE>();
        for (int i = 0; i < soundObjects.Length; ++i)
        {
            OneShotSE currentSE = soundObjects[i];

            if (currentSE == null)
            {
                continue;
            }

            if (currentSE.SE == null)
            {
                continue;
            }

            // Every child with that clip name is destroyed, including overlapping copies.
            if (currentSE.SE.name == audioClipName)
            {
                Destroy(currentSE.gameObject);
            }
        }
    }

    /// <summary>
    /// Destroys every child OneShotSE whose type matches, whichever method spawned it.
    /// </summary>
    public void StopSE(OneShotSE.SE_TYPE type)
    {
        OneShotSE[] soundObjects = this.gameObject.GetComponentsInChildren<OneShotSE>();
        for (int i = 0; i < soundObjects.Length; ++i)
        {
            OneShotSE currentSE = soundObjects[i];
            if (currentSE.type == type)
            {
                Destroy(currentSE.gameObject);
            }
        }
    }

    /// <summary>
    /// 指定されたSEが鳴っているかどうか
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool IsPlayingSE(SE id)
    {
        // Unity's overloaded == reports a destroyed GameObject as null, so a slot counts as
        // playing only until its instance is destroyed.
        if (playingSEList[(int)id] != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pitch付きで再生（ランダムで再生される）
    /// </summary>
    /// <param name="index">SEの番号</param>
    public void PitchChangePlay(SE index)
    {
        // Skips the reserved range, the repeat interval and the tracking arrays, so this instance
        // is not reached by StopSE(SE) or StopAllSE.
        string str = string.Format("Sound/SE/SE{0,0:D3}", (int)index);

        PlaySE(str, true, OneShotSE.SE_TYPE.NORMAL);
    }

    /// <summary>
    /// Pitch付きで再生（指定したピッチで再生する）
    /// </summary>
    /// <param name="index"></param>
    /// <param name="pitch"></param>
    /// <param name="sub_index"></param>
    /// <returns></returns>
    public bool PlayPitch(SE index, float pitch = 1f, int sub_index = -1)
    {
        string str = string.Format("Sound/SE/SE{0,0:D3}", (int)index);

        // Unlike PlaySE(SE, ...), any non-negative sub_index, including 999, adds a suffix here.
        if (sub_index >= 0)
        {
            str = str + "_" + sub_index;
        }

        GameObject AudioObj = PlaySE(str, false, OneShotSE.SE_TYPE.NORMAL);

        //音源チェック
        if (AudioObj != null)
        {
            // Set after PlaySE(AudioClip) has reset the pitch to 1, so this value remains. The
            // instance is tracked in playingSEList, but no count or start time is recorded, so no
            // repeat interval applies to it.
            AudioObj.audio.pitch = pitch;
            playingSEList[(int)index] = AudioObj;
            return true;
        }
        return false;
    }

    /// <summary>
    /// SE設定関連
    /// </summary>
    /// <param name="in_obj"></param>
    private void SE_Config_Controll(GameObject in_obj)
    {
        //SE off の時は再生しない
        if (EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SE() == 0)
        {
            // Option 0 unmutes the instance and applies the current GetSEVolume. Any other value
            // mutes it while it still plays.
            if (in_obj != null)
            {
                in_obj.audio.mute = false;
                in_obj.audio.volume = GetSEVolume();
            }
        }
        else
        {
            if (in_obj != null)
            {
                //mute ON
                in_obj.audio.mute = true;
            }
        }
    }

    /// <summary>
    /// Pitch関連
    /// </summary>
    /// <param name="in_obj"></param>
    private void SE_Pitch_Reset(GameObject in_obj)
    {
        if (in_obj != null)
        {
            in_obj.audio.pitch = 1f;
        }
    }

    /// <summary>
    /// ランダム再生
    /// </summary>
    /// <param name="in_obj"></param>
    private void SE_RandomPitch_Controll(GameObject in_obj)
    {
        if (in_obj != null)
        {
            // The float overload of Random.Range includes both ends, so the pitch falls between
            // 0.95 and 1.15.
            float pitch = UnityEngine.Random.Range(0.95f, 1.15f);
            in_obj.audio.pitch = pitch;
        }
    }


    #endregion

    #region Fade Effect

    /// <summary>
    /// Computes the same target as FadeOutBGMVolumeForVoice, but leaves m_bgmVolumeRatio unchanged
    /// and does not check the voice master level.
    /// </summary>
    [Obsolete("[deprecated] please use 'FadeOutBGMVolumeForVoice()'")]
    public void DuckingBGMForVoicePlay(float _fadeTime)
    {
        float soundVoiceVolume = GetVoiceVolume() * VOLUME_BGM_WITH_VOICE;
        //今のBGMボリュームより大きくしない
        soundVoiceVolume = Mathf.Min(soundVoiceVolume, GetBGMVolume());
        ChangeBGMVolumeWithFade(soundVoiceVolume, _fadeTime);
    }

    /// <summary>
    /// ボイス再生時にBGMのボリュームを下げる
    /// </summary>
    /// <param name="fadeTime">フェードタイム</param>
    public void FadeOutBGMVolumeForVoice(float fadeTime)
    {
        // When the voice master level is 0 or below, the BGM is not ducked at all.
        if (GetVOICEMasterVolume() <= 0f)
        {
            return;
        }

        // The ratio is set before the target is computed, so GetBGMVolume below already includes
        // the ducking.
        SetBGMSuppressRatio(VOLUME_BGM_WITH_VOICE);

        float soundVoiceVolume = GetVoiceVolume() * VOLUME_BGM_WITH_VOICE;

        //今のBGMボリュームより大きくしない
        soundVoiceVolume = Mathf.Min(soundVoiceVolume, GetBGMVolume());

        // With the defaults, the voice side is 0.79 × 0.25 ≈ 0.198 and the ducked BGM is 0.429 ×
        // 0.25 ≈ 0.107. The smaller value, 0.107, becomes the fade target.
        ChangeBGMVolumeWithFade(soundVoiceVolume, fadeTime);
    }

    /// <summary>
    /// ボイス再生終了後にBGMのボリュームを戻す
    /// </summary>
    /// <param name="fadeTime">フェードタイム</param>
    public void FadeInBGMVolumeForVoice(float fadeTime)
    {
        if (GetVOICEMasterVolume() <= 0f)
        {
            return;
        }

        // Restoring the ratio to 1 first makes GetBGMVolume return the full level, which then
        // becomes the fade target.
        SetBGMSuppressRatio(1.0f);

        ChangeBGMVolumeWithFade(GetBGMVolume(), fadeTime);
    }

    /// <summary>
    /// フェードした後にBGMのボリュームを変更します
    /// </summary>
    /// <param name="volume"></param>
    /// <param name="fadeTime"></param>
    public void ChangeBGMVolumeWithFade(float volume, float fadeTime)
    {
        // The intro player is the target while it is playing; otherwise the loop player is.
        SoundObject targetBGM = IsIntroPlaying
            ? m_crossFadeBGMObject
            : m_currentBGMObject;

        if (targetBGM == null)
        {
            return;
        }

        // During a crossfade, the loop player becomes the target once it is in PLAY or FADEIN
        // state, so the change follows the track that is taking over.
        if (IsIntroPlaying 
            && (m_currentBGMObject != null))
        {
            // クロスフェード中でループBGMが再生中・フェードイン中の場合はループBGMを対象にする
            if ((m_currentBGMObject.State == SoundObjectBase.SOUND_STATE.PLAY)
                || (m_currentBGMObject.State == SoundObjectBase.SOUND_STATE.FADEIN))
            {
                targetBGM = m_currentBGMObject;
            }
        }

        // The fade starts from the player's present volume, so an interrupted fade continues from
        // where it was cut.
        float currentVolume = targetBGM.Volume;

        AudioSource audioSource = targetBGM.AudioSource;

        // Arguments in order: source, duration, delay 0, start volume, end volume, linear curve,
        // then null for the last two.
        SoundObject.FadeParam fadeParam = new SoundObject.FadeParam(audioSource, fadeTime, 0f, currentVolume, volume, SoundObject.CurveType.LINEAR, null, null);

        if (targetBGM.IsFading)
        {
            // A running fade is cut first, so only the new fade drives this player's volume.
            targetBGM.ForceStopFadeCoroutine(true);
        }

        // Equal volumes take the FadeOut branch.
        if (currentVolume < volume)
        {
            targetBGM.FadeIn(fadeParam);
        }
        else
        {
            targetBGM.FadeOut(fadeParam);
        }
    }

    #endregion フェード

    #region BGM Play

    /// <summary>
    /// BGMを止める
    /// </summary>
    public void StopBGM()
    {
        if (m_currentBGMObject != null)
        {
            // The loop player stops over 0.1 s. If the intro player is playing, it is stopped
            // through ForceStop and its pending crossfade is cancelled.
            m_currentBGMObject.Stop(0.1f);
        }

        if (m_crossFadeBGMObject != null && IsIntroPlaying)
        {
            m_crossFadeBGMObject.ForceStop();
            ResetCrossFadeReadyFlag();
        }

        // Clearing the file and the indices lets a later PlayBgm with the same index play instead
        // of being ignored.
        m_currentBGMFile = string.Empty;
        mLastBgmIndex = INVALID_BGMINDEX;

        m_NextIntroBgmIndex = INVALID_BGMINDEX;
    }

    private int m_lastLoopBGMIndex = -1;
    private int m_lastIntroBGMIndex = -1;

    public void PauseBGM()
    {
        // Saves what UnPauseBGM restores: the loop index, the intro index only while the intro is
        // playing (otherwise -1), and the current playback position.
        m_lastLoopBGMIndex = mLastBgmIndex;
        if (IsIntroPlaying)
        {
            m_lastIntroBGMIndex = m_NextIntroBgmIndex;
            m_lastStartTime = m_crossFadeBGMObject.AudioSource.time;
        }
        else
        {
            m_lastIntroBGMIndex = -1;
            m_lastStartTime = m_currentBGMObject.AudioSource.time;

        }
        // The fade-out also resets mLastBgmIndex, so UnPauseBGM's play call is not treated as a
        // repeat of the same track.
        StopBGMwithFadeOut(0.1f, 0f);

    }
    public void UnPauseBGM()
    {
        // -1 means the pause happened during loop playback, which resumes at the saved position.
        // Otherwise the intro restarts at the saved position with the saved intro length and
        // crossfade duration: with an 8 s intro paused at 5 s, the intro resumes at 5 s and the
        // crossfade is due 3 s later.
        if (m_lastIntroBGMIndex == -1)
        {
            PlayBgm((BGM)m_lastLoopBGMIndex, m_lastStartTime);
        }
        else
        {
            PlayBGMwithIntro((BGM)m_lastIntroBGMIndex, (BGM)m_lastLoopBGMIndex, m_introBgmFadeStartAt, m_lastStartTime, m_fadeDuration);
        }

    }

    /// <summary>
    /// BGMを止める
    /// </summary>
    public void StopBGMwithFadeOut(float duration, float delay, Action _onComp = null, bool isRequiredUnload = false)
    {
        {
            // Taken only while the intro is playing. The pending crossfade is cancelled, the
            // observer coroutine is told to exit, and both players' fades are cut without their
            // callbacks before the stop fades begin.
            if ((m_crossFadeBGMObject != null)
                && (m_crossFadeBGMObject.IsPlaying))
            {
                ResetCrossFadeReadyFlag();

                m_isForceStopCrossFadeObserve = true;

                m_crossFadeBGMObject.ForceStopFadeCoroutineWithoutCallback();

                if (m_currentBGMObject != null)
                {
                    m_currentBGMObject.ForceStopFadeCoroutineWithoutCallback();
                }

                // When the loop player is also playing, the intro stops with no callback, and the
                // loop player's stop below carries the completion.
                if ((m_currentBGMObject != null)
                    && (m_currentBGMObject.IsPlaying))
                {
                    m_crossFadeBGMObject.Stop(duration, delay, null);
                }
                else
                {
                    // With isRequiredUnload, _onComp is wrapped so StopAndUnloadBGM, with asset
                    // unloading, runs after the stop fade and before _onComp.
                    if (!isRequiredUnload)
                    {
                        m_crossFadeBGMObject.Stop(duration, delay, _onComp);
                    }
                    else
                    {
                        Action onEndUnload = () =>
                        {
                            StopAndUnloadBGM(true, _onComp);
                        };

                        m_crossFadeBGMObject.Stop(duration, delay, onEndUnload);
                    }
                }
            }
        }

        // Whenever the loop player exists it is stopped, carrying either _onComp or the unloading
        // wrapper.
        if (m_currentBGMObject != null)
        {
            if (!isRequiredUnload)
            {
                m_currentBGMObject.Stop(duration, delay, _onComp);
            }
            else
            {
                Action onEndUnload = () =>
                {
                    StopAndUnloadBGM(true, _onComp);
                };

                m_currentBGMObject.Stop(duration, delay, onEndUnload);
            }

        }

        // State is cleared at once, before the fades finish, so a following PlayBgm sees no
        // current index.
        m_currentBGMFile = string.Empty;
        mLastBgmIndex = INVALID_BGMINDEX;

        m_NextIntroBgmIndex = INVALID_BGMINDEX;
    }

    /// <summary>
    /// Stops both players at once, then runs onEnd synchronously. When isUnloadAsset is true, the
    /// clips of both players are released with Resources.UnloadAsset first. Bundle playback passes
    /// false whenever it has just disposed a bundle holder.
    /// </summary>
    private void StopAndUnloadBGM(bool isUnloadAsset, Action onEndUnload = null)
    {
        // With no loop player there is nothing to stop or unload, and only the callback runs.
        if (m_currentBGMObject == null)
        {
            if (onEndUnload != null)
            {
                onEndUnload();
            }

            return;
        }

        Action onEnd = () =>
        {
            if (isUnloadAsset)
            {
                if (m_currentBGMObject.AudioClip != null)
                {
                    Resources.UnloadAsset(m_currentBGMObject.AudioClip);
                }

                if (m_crossFadeBGMObject != null
                    && m_crossFadeBGMObject.AudioClip != null)
                {
                    Resources.UnloadAsset(m_crossFadeBGMObject.AudioClip);
                }
            }

            // The volume is set back to GetBGMVolume after Reset, so the next clip starts from the
            // current combined level.
            m_currentBGMObject.Reset();
            m_currentBGMObject.AudioSource.volume = GetBGMVolume();

            if (m_crossFadeBGMObject != null)
            {
                m_currentBGMObject.AudioSource.volume = GetBGMVolume();
            }

            if (onEndUnload != null)
            {
                onEndUnload();
            }
        };

        if (m_currentBGMObject.IsPlaying)
        {
            m_currentBGMObject.ForceStop();
        }
        // The intro player is stopped only while it is playing, and its pending crossfade is
        // cancelled with it.
        if (m_crossFadeBGMObject != null && IsIntroPlaying)
        {
            m_crossFadeBGMObject.ForceStop();
            ResetCrossFadeReadyFlag();
        }

        // onEnd runs before this method returns. Its callers use it to start the next clip.
        onEnd();
    }

    /// <summary>
    /// リスト内の指定BGMを再生する
    /// </summary>
    /// <param name="index">BGMのインデックス</param>
    public void PlayBgm(BGM index, float startTime = 0f, Action onEnd = null, int bundleVersionID = 0, bool isResorces = false)
    {
        // Requesting the index already recorded as current only runs onEnd. Because mLastBgmIndex
        // is set before a bundle download completes, repeated requests during the download are
        // ignored as well.
        if (mLastBgmIndex == (int)index)
        {
            if (onEnd != null)
            {
                onEnd();
            }
            return; // 同一IDのbgmは無視
        }

        bool isFading = false;

        // If the loop player is mid-fade, that fade is cut and the new track goes through
        // PlayBGMwithFadeIn with a 0.1 s fade from the player's present volume up to the BGM
        // level.
        if (IsBGMFading)
        {
            m_currentBGMObject.ForceStopFadeCoroutine(true);
            isFading = true;
        }

        if (isFading)
        {
            // フェードしながらの再生の場合
            PlayBGMwithFadeIn(index, 0.1f, 0f, m_currentBGMObject.Volume, GetBGMVolume(), startTime, onEnd, bundleVersionID);
            return;
        }

        // Clearing the intro index makes OnCompleteLoadBGMAsset treat the next load as a plain
        // loop track.
        m_NextIntroBgmIndex = -1; //イントロ再生からループを再生した場合

        // isResorces forces the Resources path even when bundle playback is enabled.
        if (IsPlayBgmFromAssetBundle && !isResorces)
        {
            PlayBGMFromAssetBundle(index, startTime, onEnd, bundleVersionID);
        }
        else
        {
            // BGM.Dungeon (3) loads "Sound/BGM/BGM003".
            string path = string.Format("Sound/BGM/BGM{0,0:D3}", (int)index);
            PlayBGMFromResources(path, startTime);

            // Resources playback starts synchronously, so the indices and onEnd follow
            // immediately.
            mLastBgmIndex = (int)index;
            mLastPlayBgmIndex = mLastBgmIndex;

            if (onEnd != null)
            {
                onEnd();
            }
        }
    }

    /// <summary>
    /// Same duplicate check and source choice as PlayBgm, with a fade added. The start volume is
    /// clamped between 0 and the BGM level, and the end volume between the start volume and the BGM
    /// level.
    /// </summary>
    public void PlayBGMwithFadeIn(BGM index, float _duration, float _startDelay = 0.0f, float _startVolume = 0f, float _endVolume = 0f, float startTime = 0f, Action onEnd = null, int bundleVersionID = 0)
    {
        if (mLastBgmIndex == (int)index)
        {
            if (onEnd != null)
            {
                onEnd();
            }
            return; // 同一IDのbgmは無視
        }

        m_NextIntroBgmIndex = -1; //イントロ再生からループを再生した場合

        // With a BGM level of 0.43, start 0.6 and end 0.2 both become 0.43, while start 0 and end
        // 1 fade from 0 to 0.43. With the default _endVolume of 0, both volumes are 0.
        float _bgmStartVolume = Mathf.Clamp01(Mathf.Clamp(_startVolume, 0f, GetBGMVolume()));
        float _bgmEndVolume = Mathf.Clamp01(Mathf.Clamp(_endVolume, _bgmStartVolume, GetBGMVolume()));
        // The FadeParam constructor clamps again between 0 and the BGM level, which leaves these
        // values unchanged.
        var fadeParam = new FadeParam(_duration, _startDelay, _bgmStartVolume, _bgmEndVolume, GetBGMVolume());

        if (IsPlayBgmFromAssetBundle)
        {
            PlayBGMFromAssetBundle(index, startTime, onEnd, bundleVersionID, fadeParam);
        }
        else
        {
            string path = string.Format("Sound/BGM/BGM{0,0:D3}", (int)index);
            PlayBGMFromResources(path, startTime, fadeParam);

            mLastBgmIndex = (int)index;
            mLastPlayBgmIndex = mLastBgmIndex;

            if (onEnd != null)
            {
                onEnd();
            }
        }
    }

    /// <summary>
    /// Loads the clip, then stops and unloads the previous BGM through StopAndUnloadBGM(true) and
    /// starts the new clip from its callback. If the clip is missing, the current track keeps
    /// playing.
    /// </summary>
    private void PlayBGMFromResources(string path, float startTime = 0f, FadeParam fadeParam = null)
    {
        // A request for the path already playing returns at once.
        if (m_currentBGMFile.Equals(path))
        {
            return;
        }

        // ファイル読み込み
        var clip = Resources.Load(path) as AudioClip;

        if (clip == null)
        {
            return;
        }

        Action onEndUnload = () =>
        {
            // 再生
            m_currentBGMFile = path;

            // A null fadeParam plays at the full BGM level; otherwise the fade values apply.
            if (fadeParam == null)
            {
                LocalPlayBGM(clip, startTime);
            }
            else
            {
                LocalPlayBGMWithFadeIn(clip, fadeParam, startTime);
            }
        };

        StopAndUnloadBGM(true, onEndUnload);
    }

    /// <summary>
    /// Plays a bundle BGM either from a holder already in m_bgmHolderList or by loading it through
    /// ResourceManager. When the index is already current, when ResourceManager is missing, or
    /// while it is downloading everything, only onEnd runs.
    /// </summary>
    private void PlayBGMFromAssetBundle(BGM index, float startTime = 0f, Action onEnd = null, int bundleVersionID = 0, FadeParam fadeParam = null)
    {
        if (mLastBgmIndex == (int)index)
        {
            if (onEnd != null)
            {
                onEnd();
            }
            return;
        }

        ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
        if ((resourceManager == null) || resourceManager.IsDownloadingAll)
        {
            if (onEnd != null)
            {
                onEnd();
            }
            return;
        }

        string assetName = MakeBgmString(index);

        // Stays true only when no bundle holder is released below. StopAndUnloadBGM therefore
        // unloads clip assets only in that case.
        bool isNeedUnloadAsset = true;

        if (m_bgmHolder != null)
        {
            // GetTargetHolderListKey compares resource names, so the key is taken before the
            // holder is disposed.
            string holderKey = GetTargetHolderListKey(m_bgmHolderList, m_bgmHolder);

            m_bgmHolder.Dispose();
            m_bgmHolder = null;

            if (m_bgmHolderList != null && !string.IsNullOrEmpty(holderKey))
            {
                m_bgmHolderList.Remove(holderKey); //Dispose済みのResourceHolderが残らないように個別にリストから削除
            }

            isNeedUnloadAsset = false;
        }

        if (m_introHolder != null)
        {
            string holderKey = GetTargetHolderListKey(m_bgmHolderList, m_introHolder);

            m_introHolder.Dispose();
            m_introHolder = null;

            if (m_bgmHolderList != null && !string.IsNullOrEmpty(holderKey))
            {
                m_bgmHolderList.Remove(holderKey); //Dispose済みのResourceHolderが残らないように個別にリストから削除
            }

            isNeedUnloadAsset = false;
        }

        // With a cached clip, playback starts synchronously and the indices are updated inside the
        // callback.
        if (IsExistTargetBgmResource(assetName))
        {
            ResourceHolder holder = m_bgmHolderList[assetName];
           
            AudioClip clip = holder.Resource as AudioClip;

            StopAndUnloadBGM(isNeedUnloadAsset, () =>
            {
                if (fadeParam == null)
                {
                    LocalPlayBGM(clip, startTime);
                }
                else
                {
                    LocalPlayBGMWithFadeIn(clip, fadeParam, startTime);
                }

                mLastBgmIndex = (int)index;
                mLastPlayBgmIndex = mLastBgmIndex;

                if (onEnd != null)
                {
                    onEnd();
                }
            });
        }
        else
        {
            var loadCommandList = new List<LoadCommand>();
            // A bundleVersionID of 0 or less falls back to REQUEST_BGM_VERSIONID (1).
            LoadCommand loadCommand = new LoadCommand(MakeBgmString(index), bundleVersionID <= 0 ? REQUEST_BGM_VERSIONID : bundleVersionID);
            loadCommandList.Add(loadCommand);

            resourceManager.Load(loadCommandList,
                (resourceList) =>
                {
                    // The completion handler finds the clip through mLastBgmIndex. If a different
                    // track is requested before the load ends, its name lookup misses and nothing
                    // plays.
                    OnCompleteLoadBGMAsset(resourceList, isNeedUnloadAsset, startTime, fadeParam);

                    if (onEnd != null)
                    {
                        onEnd();
                    }

                }, null, null);

            // The indices are set right after the Load call, before it completes; the duplicate
            // check at the top relies on this.
            mLastBgmIndex = (int)index;
            mLastPlayBgmIndex = mLastBgmIndex;
        }
    }

    /// <summary>
    /// BGM一時停止からの再生再開
    /// </summary>
    public void ResumeBGM()
    {
        if (mLastBgmIndex > -1)
        {
            PlayBgm((BGM)mLastBgmIndex);
        }
    }
    #endregion BGM t

    #region DownLoad Handling

    /// <summary>
    /// BGMダウンロード
    /// </summary>
    public void RequestDownloadBGM(List<BGM> bgmIDList, Action<int> onComplete)
    {
        // Replaces any pending BGM or jingle completion callback.
        m_OnComplete = onComplete;

        // Existing holders are disposed, but the dictionary keeps them until a successful download
        // replaces it.
        if (m_bgmHolderList != null)
        {
            foreach (ResourceHolder holder in m_bgmHolderList.Values)
            {
                if (holder != null)
                {
                    holder.Dispose();
                }
            }
        }

        List<LoadCommand> loadCommandList = new List<LoadCommand>();

        foreach (BGM bgmID in bgmIDList)
        {
            // Silent has no asset and is skipped.
            if (bgmID == BGM.Silent)
            {
                continue;
            }

            loadCommandList.Add(new LoadCommand(MakeBgmString(bgmID), REQUEST_BGM_VERSIONID));
        }

        ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
        // While ResourceManager is downloading everything, the request fails at once, before the
        // downloading flag is set.
        if (resourceManager.IsDownloadingAll)
        {
            onComplete(BGM_DOWNLOAD_FAILED);
            return;
        }

        m_isDownloadingBGM = true;

        // 再生に必要なbgmをダウンロード、読み込み
        resourceManager.Load(loadCommandList, OnCompleteDownloadBGM);
    }

    /// <summary>
    /// BGMDL完了通知
    /// </summary>
    /// <param name="resourceHolderList"></param>
    public void OnCompleteDownloadBGM(Dictionary<string, ResourceHolder> resourceHolderList)
    {
        // An empty or missing result reports failure and keeps the previous m_bgmHolderList.
        if (resourceHolderList == null || resourceHolderList.Count <= 0)
        {
            CallbackDownloadCompleteBGM(BGM_DOWNLOAD_FAILED);
        }
        else
        {
            // The whole dictionary is replaced, and later playback finds these assets by name.
            m_bgmHolderList = resourceHolderList;
            CallbackDownloadCompleteBGM(BGM_DOWNLOAD_SUCCEEDED);
        }
    }

    /// <summary>
    /// Invokes and clears the stored callback, then resets the downloading flag, so
    /// IsDownloadingBGM still reads true inside the callback.
    /// </summary>
    public void CallbackDownloadCompleteBGM(int state)
    {
        if (m_OnComplete != null)
        {
            m_OnComplete(state);
            m_OnComplete = null;
        }

        m_isDownloadingBGM = false;
    }

    /// <summary>
    /// Plays a freshly loaded plain track, or hands off to OnCompleteLoadBGMwithIntroAsset when an
    /// intro index is pending.
    /// </summary>
    private void OnCompleteLoadBGMAsset(Dictionary<string, ResourceHolder> resourceList, bool isNeedUnloadResources, float startTime = 0f, FadeParam fadeParam = null)
    {
        if (m_NextIntroBgmIndex != INVALID_BGMINDEX)
        {
            OnCompleteLoadBGMwithIntroAsset(resourceList, isNeedUnloadResources, startTime, fadeParam);
            return;
        }

        // The name comes from mLastBgmIndex at completion time, not at request time.
        string assetName = MakeBgmString((BGM)mLastBgmIndex);

        if (!resourceList.ContainsKey(assetName))
        {
            return;
        }
        ResourceHolder holder = resourceList[assetName];

        if (holder == null)
        {
            return;
        }

        // The holder becomes m_bgmHolder, so the next bundle playback disposes it.
        m_bgmHolder = holder;
        AudioClip clip = holder.Resource as AudioClip;

        if (clip == null)
        {
            // A holder without an AudioClip is disposed and nothing plays.
            holder.Dispose();
            return;
        }

        // isNeedUnloadResources was decided when the request started.
        StopAndUnloadBGM(isNeedUnloadResources, () =>
        {
            if (fadeParam == null)
            {
                LocalPlayBGM(clip, startTime);
            }
            else
            {
                LocalPlayBGMWithFadeIn(clip, fadeParam, startTime);
            }
        });
    }

    /// <summary>
    /// Needs both clips, taken from this load result or from m_bgmHolderList. introAssetName is
    /// built from mLastBgmIndex, which holds the loop index, and loopAssetName from
    /// m_NextIntroBgmIndex, the intro index. The holders are fetched crosswise below, so
    /// introHolder ends up with the intro clip and loopHolder with the loop clip.
    /// </summary>
    private void OnCompleteLoadBGMwithIntroAsset(Dictionary<string, ResourceHolder> resourceList, bool isNeedUnloadResources, float startTime = 0f, FadeParam fadeParam = null)
    {
        string introAssetName = MakeBgmString((BGM)mLastBgmIndex);
        string loopAssetName = MakeBgmString((BGM)m_NextIntroBgmIndex);

        if (!resourceList.ContainsKey(introAssetName) && !IsContainsKeyInBgmHolderList(introAssetName))
        {
            return;
        }

        if (!resourceList.ContainsKey(loopAssetName) && !IsContainsKeyInBgmHolderList(loopAssetName))
        {
            return;
        }

        ResourceHolder introHolder = GetTargetBgmResourceHolder(resourceList, loopAssetName);
        ResourceHolder loopHolder = GetTargetBgmResourceHolder(resourceList, introAssetName);
       
        if (introHolder == null || loopHolder == null)
        {
            return;
        }

        // Both holders are kept, so the next bundle playback disposes them.
        m_introHolder = introHolder;
        m_bgmHolder = loopHolder;
      
        AudioClip introClip = introHolder.Resource as AudioClip;
        AudioClip loopClip = loopHolder.Resource as AudioClip;

        if (introClip == null || loopClip == null)
        {
            string notFoundResources = string.Empty;

            if (introClip == null)
            {
                notFoundResources += loopAssetName + ", ";
            }

            if (loopClip == null)
            {
                notFoundResources += introAssetName;
            }

            // If either clip is missing, both holders are disposed and nothing plays.
            introHolder.Dispose();
            loopHolder.Dispose();

            return;
        }

        StopAndUnloadBGM(isNeedUnloadResources, () =>
        {
            // Expects the FadeParam built by PlayBGMwithIntro: its delay carries the intro length
            // and its duration the crossfade length.
            LocalPlayBGMWithIntro(introClip, loopClip, fadeParam.delay, fadeParam.duration, startTime);
        });
    }

    private ResourceHolder GetTargetBgmResourceHolder(Dictionary<string, ResourceHolder> resourceList, string assetName)
    {
        // The fresh load result is preferred; m_bgmHolderList is the fallback for clips loaded
        // earlier.
        if (resourceList.ContainsKey(assetName))
        {
            return resourceList[assetName];
        }
        else if (IsContainsKeyInBgmHolderList(assetName))
        {
            return m_bgmHolderList[assetName];
        }

        return null;
    }

    /// <summary>
    /// BGM = LoopBGM
    /// </summary>
    private void LocalPlayBGM(AudioClip clip, float startTime = 0f)
    {
        // A null clip returns without touching the current track.
        if (clip == null)
        {
            return;
        }

        if (m_currentBGMObject == null)
        {
            m_currentBGMObject = (GameObject.Instantiate(Resources.Load("Prefabs/Sound/SoundObject")) as GameObject).GetComponent<SoundObject>();
            m_currentBGMObject.transform.parent = transform;
            m_currentBGMObject.name = "MainBGM";
        }

        // Init runs on every play, so the same player object is reused for each loop track.
        m_currentBGMObject.Init(SOUND_TYPE.BGM);
        m_currentBGMObject.SetAudioSourceConfig(true, true);
        // startTime is passed through as the starting position; UnPauseBGM and PlayBGMwithIntro
        // use it to resume mid-track.
        m_currentBGMObject.SetAudioClipInfo(clip, GetBGMVolume(), startTime, false);
        m_currentBGMObject.Play();
    }

    private void LocalPlayBGMWithFadeIn(AudioClip clip, FadeParam fadeParam, float startTime = 0f)
    {
        if (clip == null)
        {
            return;
        }

        if (m_currentBGMObject == null)
        {
            m_currentBGMObject = (GameObject.Instantiate(Resources.Load("Prefabs/Sound/SoundObject")) as GameObject).GetComponent<SoundObject>();
            m_currentBGMObject.transform.parent = transform;
        }

        m_currentBGMObject.Init(SOUND_TYPE.BGM);
        m_currentBGMObject.SetAudioSourceConfig(true, true);
        m_currentBGMObject.SetAudioClipInfo(clip, GetBGMVolume(), startTime, false);
        // Rebuilds the fade as a SoundObject.FadeParam tied to this player's AudioSource, keeping
        // duration, delay and both volumes, with a linear curve.
        SoundObject.FadeParam writableFadeParam = new SoundObject.FadeParam(m_currentBGMObject.AudioSource, fadeParam.duration, fadeParam.delay, fadeParam.startVolume, fadeParam.endVolume, SoundObject.CurveType.LINEAR, null, null);
        m_currentBGMObject.PlayWithFadeIn(writableFadeParam);
    }

    public void PlayBgmWithParam(BgmParam param, Action onEnd = null)
    {
        // A null or invalid parameter returns without calling onEnd.
        if ((param == null) || (!param.IsValid()))
        {
            return;
        }

        // With an intro id, the intro path is used and introSecLength serves as the intro length.
        // Otherwise this is a plain PlayBgm.
        if (param.IsIntroValid())
        {
            PlayBGMwithIntro((BGM)param.introBgmId, (BGM)param.bgmId, param.introSecLength, param.startTime, param.fadeDuration, onEnd, param.bundleVersionID);
        }
        else
        {
            PlayBgm((BGM)param.bgmId, param.startTime, onEnd, param.bundleVersionID);
        }
    }

    /// <summary>
    /// イントロ付きループ
    /// </summary>
    /// <param name="introIndex"></param>
    /// <param name="loopIndex"></param>
    /// <param name="_introLength">フェードでループ再生が始まるキーとなる時間</param>
    /// <param name="startTime"></param>
    /// <param name="_fadeDuration"></param>
    public void PlayBGMwithIntro(BGM introIndex, BGM loopIndex, float _introLength, float startTime = 0f, float _fadeDuration = 1f, Action onEnd = null, int bundleVersionID = 0)
    {
        // Cleared first so a later Resources play of the previous path is not skipped as a
        // duplicate.
        m_currentBGMFile = string.Empty;

        // The duplicate check uses the loop index, because mLastBgmIndex holds the loop index
        // during intro playback.
        if (mLastBgmIndex == (int)loopIndex)
        {
            if (onEnd != null)
            {
                onEnd();
            }

            return; // 同一IDのbgmは無視
        }

        // A start position at or beyond the intro length skips the intro: an 8 s intro with
        // startTime 10 s starts the loop at 2 s, and startTime exactly 8 s starts it at 0.
        if (_introLength <= startTime)
        {
            PlayBgm(loopIndex, startTime - _introLength, onEnd, bundleVersionID);
            return;
        }

        ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
        if ((resourceManager == null) || resourceManager.IsDownloadingAll)
        {
            if (onEnd != null)
            {
                onEnd();
            }

            return;
        }

        // The delay is the intro length and the duration is the crossfade length. The start volume
        // is 0 and the end volume is the BGM level.
        var fadeParam = new FadeParam(_fadeDuration, _introLength, 0.0f, GetBGMVolume(), GetBGMVolume());

        string introAssetName = MakeBgmString(introIndex);
        string loopAssetName = MakeBgmString(loopIndex);

        // A crossfade already in progress is stopped: the observer is told to exit and both
        // players' fades are cut without callbacks.
        if ((m_crossFadeBGMObject != null)
            && (m_crossFadeBGMObject.IsFading))
        {
            m_isForceStopCrossFadeObserve = true;

            m_crossFadeBGMObject.ForceStopFadeCoroutineWithoutCallback();

            if (m_currentBGMObject != null)
            {
                m_currentBGMObject.ForceStopFadeCoroutineWithoutCallback();
            }
        }

        // Same holder release as in PlayBGMFromAssetBundle.
        bool isNeedUnloadAsset = true;

        if (m_bgmHolder != null)
        {
            string holderKey = GetTargetHolderListKey(m_bgmHolderList, m_bgmHolder);

            m_bgmHolder.Dispose();
            m_bgmHolder = null;

            if (m_bgmHolderList != null && !string.IsNullOrEmpty(holderKey))
            {
                m_bgmHolderList.Remove(holderKey); //Dispose済みのResourceHolderが残らないように個別にリストから削除
            }

            isNeedUnloadAsset = false;
        }

        if (m_introHolder != null)
        {
            string holderKey = GetTargetHolderListKey(m_bgmHolderList, m_introHolder);

            m_introHolder.Dispose();
            m_introHolder = null;

            if (m_bgmHolderList != null && !string.IsNullOrEmpty(holderKey))
            {
                m_bgmHolderList.Remove(holderKey); //Dispose済みのResourceHolderが残らないように個別にリストから削除
            }

            isNeedUnloadAsset = false;
        }

        // With both clips cached, playback starts synchronously and the indices are recorded in
        // the callback.
        if (IsExistTargetBgmResource(introAssetName)
            && IsExistTargetBgmResource(loopAssetName))
        {
            AudioClip audioClipIntro = m_bgmHolderList[introAssetName].Resource as AudioClip;
            AudioClip audioClipLoop = m_bgmHolderList[loopAssetName].Resource as AudioClip;

            StopAndUnloadBGM(isNeedUnloadAsset, () =>
            {
                LocalPlayBGMWithIntro(audioClipIntro, audioClipLoop, fadeParam.delay, fadeParam.duration, startTime);

                mLastBgmIndex = (int)loopIndex;
                mLastPlayBgmIndex = mLastBgmIndex;
                m_NextIntroBgmIndex = (int)introIndex;

                if (onEnd != null)
                {
                    onEnd();
                }
            });
        }
        else
        {
            var loadCommandList = new List<LoadCommand>();

            // Only clips not yet cached are requested. OnCompleteLoadBGMwithIntroAsset combines
            // the load result with m_bgmHolderList.
            if (!IsExistTargetBgmResource(introAssetName))
            {
                LoadCommand loadCommand = new LoadCommand(MakeBgmString(introIndex), bundleVersionID <= 0 ? REQUEST_BGM_VERSIONID : bundleVersionID);
                loadCommandList.Add(loadCommand);
            }
            if (!IsExistTargetBgmResource(loopAssetName))
            {
                LoadCommand loadCommand = new LoadCommand(MakeBgmString(loopIndex), bundleVersionID <= 0 ? REQUEST_BGM_VERSIONID : bundleVersionID);
                loadCommandList.Add(loadCommand);
            }

            resourceManager.Load(loadCommandList,
                (resourceList) =>
                {
                    OnCompleteLoadBGMAsset(resourceList, isNeedUnloadAsset, startTime, fadeParam);

                    if (onEnd != null)
                    {
                        onEnd();
                    }
                }, null, null);

            // Set before the load ends, so OnCompleteLoadBGMAsset routes the result to the intro
            // handler and repeated requests are ignored.
            mLastBgmIndex = (int)loopIndex;
            m_NextIntroBgmIndex = (int)introIndex;
            mLastPlayBgmIndex = mLastBgmIndex;
        }
    }

    private bool IsContainsKeyInBgmHolderList(string keyName)
    {
        if (m_bgmHolderList == null)
        {
            return false;
        }

        return m_bgmHolderList.ContainsKey(keyName);
    }

    /// <summary>
    /// A key whose holder has no resource counts as missing.
    /// </summary>
    private bool IsExistTargetBgmResource(string keyName)
    {
        if (!IsContainsKeyInBgmHolderList(keyName))
        {
            return false;
        }

        return m_bgmHolderList[keyName].Resource != null;
    }

    /// <summary>
    /// The loop player is prepared at volume 0 and left stopped. The intro plays at the BGM level
    /// from _startTime, and the crossfade deadline is armed for FixedUpdate.
    /// </summary>
    private void LocalPlayBGMWithIntro(AudioClip _introBGMClip, AudioClip _loopBGMClip, float _introLength, float _duration, float _startTime = 0f)
    {
        // Both players are created on first use; the intro player exists only after the first
        // intro playback.
        if ((m_currentBGMObject == null) || (m_crossFadeBGMObject == null))
        {
            UnityEngine.Object soundObjPrefab = Resources.Load("Prefabs/Sound/SoundObject");
            if (m_currentBGMObject == null)
            {
                m_currentBGMObject = (GameObject.Instantiate(soundObjPrefab) as GameObject).GetComponent<SoundObject>();
                m_currentBGMObject.transform.parent = transform;
                m_currentBGMObject.name = "MainBGM";
            }
            if (m_crossFadeBGMObject == null)
            {
                m_crossFadeBGMObject = (GameObject.Instantiate(soundObjPrefab) as GameObject).GetComponent<SoundObject>();
                m_crossFadeBGMObject.transform.parent = transform;
                m_crossFadeBGMObject.name = "IntroBGM";
            }
        }
        
        // 再生中はクロスフェードしない。
        if (m_crossFadeBGMObject.IsPlaying)
        {
            // If the intro player is already playing, nothing changes and no new crossfade is
            // scheduled.
            return;
        }

        m_currentBGMObject.Init(SOUND_TYPE.BGM);
        m_currentBGMObject.SetAudioSourceConfig(true, true);
        m_currentBGMObject.SetAudioClipInfo(_loopBGMClip, 0f, 0f, false);

        m_crossFadeBGMObject.Init(SOUND_TYPE.BGM);
        m_crossFadeBGMObject.SetAudioSourceConfig(false, false);
        m_crossFadeBGMObject.SetAudioClipInfo(_introBGMClip, GetBGMVolume(), _startTime, false);
        m_crossFadeBGMObject.Play();
        m_getReadyForCrossFade = true;

        // An 8 s intro started at 3 s schedules the crossfade 5 s of real time from now. The wait
        // is clamped between 0 and 999.99 s.
        m_fadeStartTime = Mathf.Clamp(_introLength - _startTime, 0f, 999.99f) + Time.realtimeSinceStartup;
        m_introBgmFadeStartAt = _introLength;
        m_fadeDuration = _duration;
    }
    /// <summary>
    /// Runs each frame after the crossfade starts and keeps the loop position equal to the intro
    /// position minus the intro length. It ends as soon as either player stops fading or playing,
    /// or when the force-stop flag is seen.
    /// </summary>
    private IEnumerator ObserveCrossFadeDelay()
    {
        Log("[Sound BGM][Observe] Start Observe");
        while (m_currentBGMObject != null 
                && m_currentBGMObject.IsFading
                && m_currentBGMObject.IsPlaying
                && m_crossFadeBGMObject != null 
                && m_crossFadeBGMObject.IsFading 
                && m_crossFadeBGMObject.IsPlaying)
        {
            // The flag is consumed here, so the next observer starts clean.
            if (IsForceStopCrossFadeObserve == true)
            {
                m_isForceStopCrossFadeObserve = false;
                yield break;
            }

            // With the intro at 9.50 s, an intro length of 8 s and the loop at 1.45 s, the
            // difference is 0.05 s. That exceeds one frame (0.033 s), so the loop is moved to 1.50
            // s.
            float timeDiff = m_crossFadeBGMObject.CurrentPlayTime - m_currentBGMObject.CurrentPlayTime - m_introBgmFadeStartAt;

            Log("[Sound BGM][Observe] diff=" + timeDiff);

            if (Mathf.Abs(timeDiff) > FPS)
            {
                Log("[Sound BGM][Observe] Fixed Time");
                m_currentBGMObject.AudioSource.time = m_crossFadeBGMObject.CurrentPlayTime - m_introBgmFadeStartAt;
            }

            yield return null;
        }

        Log("[Sound BGM][Observe] End Observe");
    }

    private void Log(string msg)
    {
    }

    /// <summary>
    /// Returns the loop position first, the intro position only when the loop player is not
    /// playing, and 0 when neither plays or there is no loop player.
    /// </summary>
    public float GetCurrentBgmTime()
    {
        if (m_currentBGMObject == null)
        {
            return 0f;
        }

        if (m_currentBGMObject.IsPlaying)
        {
            return m_currentBGMObject.CurrentPlayTime;
        }
        else if (m_crossFadeBGMObject != null && m_crossFadeBGMObject.IsPlaying)
        {
            return m_crossFadeBGMObject.CurrentPlayTime;
        }

        return 0f;
    }

    public void ForceStopBGMFade()
    {
        if (m_currentBGMObject == null)
        {
            return;
        }

        if (m_currentBGMObject.IsFading)
        {
            m_currentBGMObject.ForceStopFadeCoroutineWithoutCallback();
        }

        if (m_crossFadeBGMObject != null && m_crossFadeBGMObject.IsFading)
        {
            m_crossFadeBGMObject.ForceStopFadeCoroutineWithoutCallback();
        }
    }

    /// <summary>
    /// Sets the loop player only, bypassing the master level and the ratio. The next SetBGMVolume
    /// or ResetCurrentBGMVolume overwrites it.
    /// </summary>
    public void SetBGMVolumeDirect(float _volume)
    {
        if (m_currentBGMObject != null)
        {
            m_currentBGMObject.Volume = _volume;
        }
    }

    /// <summary>
    /// Returns 1 when there is no loop player.
    /// </summary>
    public float GetBGMPitch()
    {
        if (m_currentBGMObject != null)
        {
            return m_currentBGMObject.Pitch;
        }

        return 1f;
    }

    public void SetBGMPitch(float pitch)
    {
        if (m_currentBGMObject != null)
        {
            m_currentBGMObject.Pitch = pitch;
        }
    }

    /// <summary>
    /// 最後に指定したBGMインデックスを取得する
    /// </summary>
    /// <returns></returns>
    public int GetLastBgmIndex()
    {
        // INVALID_BGMINDEX after any stop; holds the loop index during intro playback.
        return mLastBgmIndex;
    }

    /// <summary>
    /// 最後に再生したBGMインデックスを取得する
    /// </summary>
    /// <returns></returns>
    public int GetLastPlayBgmIndex()
    {
        // Unlike GetLastBgmIndex, this keeps its value after StopBGM.
        return mLastPlayBgmIndex;
    }

    /// <summary>
    /// 最後に再生したBGM
    /// </summary>
    public BGM getCurrentBGM()
    {
        // Before anything has played this is -1, which casts to BGM.Silent.
        return (BGM)mLastPlayBgmIndex;
    }

    /// <summary>
    /// BGMのON/OFF設定(ConfigStatus_BGM 0:ON 1:OFF)を反映する. ONの時は指定のBGMを再生する
    /// </summary>
    public void BGM_Config_Controll(BGM index)
    {
        // A BGM option of 1 stops playback. Because BGM.Silent equals INVALID_BGMINDEX, passing it
        // while the option is on does nothing.
        if (EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_BGM() == 1)
        {
            StopBGM();
        }
        else if ((int)index != INVALID_BGMINDEX)
        {
            PlayBgm(index);
        }
    }

    /// <summary>
    /// 現在のBGMの長さを取得(s)
    /// </summary>
    /// <returns></returns>
    public float GetBGMLength()
    {
        if (m_currentBGMObject == null)
        {
            return 0f;
        }

        if (LastBgmIndex == INVALID_BGMINDEX)
        {
            return 0f;
        }

        // The loop clip length, plus the intro length during intro playback: a 60 s loop after an
        // 8 s intro gives 68 s.
        float length = m_currentBGMObject.AudioClip.length;

        if (m_NextIntroBgmIndex != INVALID_BGMINDEX
            && m_crossFadeBGMObject != null)
        {
            length += m_introBgmFadeStartAt;
        }

        return length;
    }

    /// <summary>
    /// 現在のBGM再生割合を取得する
    /// </summary>
    /// <returns>
    /// 再生割合(0.0f ~ 1.0f)
    /// </returns>
    public float GetCurrentBGMPlayRate()
    {
        float length = GetBGMLength();

        if (length <= 0f)
        {
            return 0f; //最初からなかった
        }

        if (m_currentBGMObject == null)
        {
            return 0f;
        }

        // With an intro player present, both players stopped gives 0.
        if (m_crossFadeBGMObject != null
            && !m_crossFadeBGMObject.IsPlaying
            && !m_currentBGMObject.IsPlaying)
        {
            return 0f; //消滅した
        }

        // クロスフェード処理をしていない場合
        if (m_crossFadeBGMObject == null
            || m_NextIntroBgmIndex == INVALID_BGMINDEX)
        {
            // Plain playback divides the loop position by the length.
            return Mathf.Clamp01(m_currentBGMObject.audio.time / length);
        }
        else // クロスフェード処理をしている場合
        {
            // The intro phase uses the intro position: 4 s of a 68 s total gives about 0.059. The
            // loop phase adds the intro length: 30 s into the loop gives 38 / 68 ≈ 0.559. Because
            // the loop position wraps, the rate drops back to 8 / 68 after each repeat.
            if (IsIntroPlaying
                && !m_currentBGMObject.IsPlaying)
            {
                // イントロのみ再生中
                return Mathf.Clamp01(m_crossFadeBGMObject.audio.time / length);
            }
            else
            {
                // ループ再生中
                return Mathf.Clamp01((m_currentBGMObject.audio.time + m_introBgmFadeStartAt) / length);
            }
        }
    }

    /// <summary>
    /// フェード中かどうかを取得
    /// フェード再生の場合はtrue
    /// フェードなし再生はfalse
    /// </summary>
    /// <returns>フェード中はtrue</returns>
    public bool IsBGMFading { get { return m_currentBGMObject == null ? false : m_currentBGMObject.IsFading; } }

    /// <summary>
    /// True only while the intro player exists and is playing.
    /// </summary>
    public bool IsIntroPlaying { get { return m_crossFadeBGMObject != null && m_crossFadeBGMObject.IsPlaying; } }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this is true when the intro plays, or when the loop
    /// player exists and plays.
    /// </summary>
    public bool IsBGMPlaying { get { return IsIntroPlaying || m_currentBGMObject != null && m_currentBGMObject.IsPlaying; } }

    /// <summary>
    /// BGMをミュートする
    /// </summary>
    public void SetMuteBGM()
    {
        if (m_currentBGMObject != null)
        {
            m_currentBGMObject.SetMute();
        }

        // The intro player is muted only while it is playing. SetUnMuteBGM unmutes either player
        // whenever it is muted.
        if (m_crossFadeBGMObject != null && IsIntroPlaying)
        {
            m_crossFadeBGMObject.SetMute();
        }
    }

    public void SetUnMuteBGM()
    {
        if (m_currentBGMObject != null && m_currentBGMObject.IsMute)
        {
            m_currentBGMObject.ResetMute();
        }

        if (m_crossFadeBGMObject != null && m_crossFadeBGMObject.IsMute)
        {
            m_crossFadeBGMObject.ResetMute();
        }
    }

    void FixedUpdate()
    {
        // Compared with m_fadeStartTime, which is also real time.
        float time = Time.realtimeSinceStartup;

        // FixedUpdate runs on the fixed timestep and is not called while Time.timeScale is 0. The
        // crossfade can therefore start up to one fixed step late, and it waits while time is
        // stopped.
        if (m_getReadyForCrossFade
            && m_fadeStartTime <= time)
        {
            // Disarmed first, so the crossfade starts only once.
            ResetCrossFadeReadyFlag();

            // When the loop fade-in finishes, the intro player is stopped over 0.1 s.
            System.Action onFadeEnd = () =>
            {
                m_crossFadeBGMObject.Stop(0.1f, 0f, null);
            };

            // Fades the loop player from 0 to the BGM level over m_fadeDuration on a sine curve,
            // passing the intro player and the stop callback along.
            SoundObject.FadeParam crossFadeParam = new SoundObject.FadeParam(m_currentBGMObject.AudioSource, m_fadeDuration, 0f, 0f, GetBGMVolume(), SoundObject.CurveType.SIN, m_crossFadeBGMObject, onFadeEnd);
            m_currentBGMObject.PlayWithFadeIn(crossFadeParam);

            // A new observer starts with each crossfade.
            StartCoroutine(ObserveCrossFadeDelay());
        }
    }

    private void ResetCrossFadeReadyFlag()
    {
        m_getReadyForCrossFade = false;
    }
    #endregion BGM

    #region Jingle

    public void PlayJingle(JINGLE index, bool withoutFadeIn = false)
    {
        PlayJingle((int)index, withoutFadeIn);
    }

    public void PlayJingle(int index, bool withoutFadeIn = false)
    {
        // Index 5 loads "Sound/Jingle/JIN005" from Resources; index 40 uses the downloaded
        // "se_JIN040".
        bool isNoSe = index < ((int)JINGLE.Max);
        if (isNoSe)
        {
            string path = string.Format("Sound/Jingle/JIN{0,0:D3}", index);
            PlayJingleFromResources(path, withoutFadeIn);
        }
        else
        {
            bool isWithoutFadeIn = withoutFadeIn;
            PlayJingleFromAssetBundle(index, 0, isWithoutFadeIn);
        }
    }

    private void PlayJingleFromResources(string path, bool withoutFadeIn)
    {
        // Nothing plays when there is no jingle player, the path is empty, the SE option is 1, the
        // request repeats the current jingle, or the clip is missing.
        if (m_audioCurrentJingle == null
            || string.IsNullOrEmpty(path))
        {
            return;
        }

        // SE off の時は再生しない
        if (EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SE() == 1)
        {
            return;
        }

        if (currentJingleFile.Equals(path))
        {
            return;
        }

        // ファイル読み込み
        AudioClip clip = Resources.Load(path) as AudioClip;

        if (clip == null)
        {
            return;
        }

        PlayJingleByAudioClip(clip, withoutFadeIn);
    }

    private void PlayJingleFromAssetBundle(int index, int bundleVersionID = 0, bool withoutFadeIn = false)
    {
        string assetName = MakeJingleString(index);
        ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
        // A bundle jingle plays only if RequestDownloadJINGLE has already loaded it. A failed
        // guard or a missing entry plays nothing.
        if (m_audioCurrentJingle == null
            || EL_Singleton<PlayersStatus>.GetInstance().GetConfigStatus_SE() == 1
            || currentJingleFile.Equals(assetName)
            || resourceManager == null || resourceManager.IsDownloadingAll)
        {
            return;
        }

        if (m_jingleHolder != null)
        {
            m_jingleHolder.Dispose();
            m_jingleHolder = null;
        }

        if (m_jingleHolderList != null && m_jingleHolderList.ContainsKey(assetName))
        {
            ResourceHolder holder = m_jingleHolderList[assetName];
            AudioClip clip = holder.Resource as AudioClip;
            PlayJingleByAudioClip(clip, withoutFadeIn);
        }
    }

    private void PlayJingleByAudioClip(AudioClip clip, bool withoutFadeIn)
    {
        // A jingle still playing is cut without its completion callback, so only the new jingle's
        // completion restores the BGM.
        if (m_audioCurrentJingle.IsPlaying)
        {
            m_audioCurrentJingle.SetCompletePlayCallback(null);
            m_audioCurrentJingle.ForceStop();
        }

        // The clip is assigned at the SE level only when it differs from the current one.
        if (clip != m_audioCurrentJingle.AudioClip)
        {
            m_audioCurrentJingle.SetAudioClipInfo(clip, GetSEVolume(), 0f, true);
        }

        // The jingle starts only from the end of the BGM fade-out below, so it depends on the loop
        // player, which Initialize creates.
        if (m_currentBGMObject != null)
        {
            Action onEnd = () =>
            {
                // The BGM is muted once its fade reaches 0, and the jingle's completion handler
                // decides how it comes back.
                SetMuteBGM();
                {
                    currentJingleFile = clip.name;

                    // OnCompleteJingle fades the BGM back in; OnCompleteJingleWithoutFadeIn only
                    // unmutes it.
                    if (!withoutFadeIn)
                    {
                        // ジングル終了後のBGMフェードイン処理
                        m_audioCurrentJingle.SetCompletePlayCallback(OnCompleteJingle);
                    }
                    else
                    {
                        m_audioCurrentJingle.SetCompletePlayCallback(OnCompleteJingleWithoutFadeIn);
                    }

                    m_audioCurrentJingle.Play();
                }
            };

            // A 0.1 s linear fade from the BGM level to 0, with onEnd as its completion callback.
            SoundObject.FadeParam fadeParam = new SoundObject.FadeParam(m_currentBGMObject.AudioSource, 0.1f, 0f, GetBGMVolume(), 0f, SoundObject.CurveType.LINEAR, null, onEnd);
            // A running BGM fade is cut first, so this fade-out is the one whose callback starts
            // the jingle.
            if (m_currentBGMObject.IsFading)
            {
                m_currentBGMObject.ForceStopFadeCoroutine(true);
            }
            m_currentBGMObject.FadeOut(fadeParam);
        }
    }

    // ジングルの終了通知を受け取る
    private void OnCompleteJingle()
    {
        // Unmutes whichever player is muted. A stopped loop player gets its volume set directly; a
        // playing one fades over 0.1 s from its present volume to the BGM level.
        if (m_crossFadeBGMObject != null
            && m_crossFadeBGMObject.IsMute)
        {
            m_crossFadeBGMObject.ResetMute();
        }

        if (m_currentBGMObject != null)
        {
            if (m_currentBGMObject.IsMute)
            {
                m_currentBGMObject.ResetMute();
            }

            if (m_currentBGMObject.IsStopState)
            {
                m_currentBGMObject.Volume = GetBGMVolume();
            }
            else
            {
                SoundObject.FadeParam fadeParam = new SoundObject.FadeParam(m_currentBGMObject.AudioSource, 0.1f, 0, m_currentBGMObject.Volume, GetBGMVolume(), SoundObject.CurveType.LINEAR, null, null);
                if (m_currentBGMObject.IsPlaying)
                {
                    m_currentBGMObject.FadeIn(fadeParam);
                }
            }
        }

        // Cleared so the same jingle can play again; then the one-shot jingle callback runs.
        currentJingleFile = string.Empty;

        if (callBackJingle != null)
        {
            callBackJingle();
            callBackJingle = null;
        }
    }
    /// <summary>
    /// Unmutes both players and clears the jingle name with no volume fade, then runs the one-shot
    /// callback.
    /// </summary>
    private void OnCompleteJingleWithoutFadeIn()
    {
        SetUnMuteBGM();
        currentJingleFile = string.Empty;

        if (callBackJingle != null)
        {
            callBackJingle();
            callBackJingle = null;
        }
    }
    /// <summary>
    /// ジングルダウンロード
    /// </summary>
    public void RequestDownloadJINGLE(List<int> jingleIdList, Action<int> onComplete)
    {
        // Shares m_OnComplete with RequestDownloadBGM and reports with the BGM_DOWNLOAD_* codes.
        m_OnComplete = onComplete;

        if (m_jingleHolderList != null)
        {
            ReleaseJingleHolderList();
        }

        List<LoadCommand> loadCommandList = new List<LoadCommand>();

        foreach (int id in jingleIdList)
        {
            // Ids below JINGLE.Max come from Resources and are skipped.
            if (id < ((int)JINGLE.Max))
            {
                continue;
            }

            loadCommandList.Add(new LoadCommand(MakeJingleString(id), REQUEST_BGM_VERSIONID));
        }

        // With nothing to download, the request succeeds at once, before the flag is set.
        if (loadCommandList.Count == 0)
        {
            onComplete(BGM_DOWNLOAD_SUCCEEDED);
            return;
        }

        ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
        if (resourceManager.IsDownloadingAll)
        {
            onComplete(BGM_DOWNLOAD_FAILED);
            return;
        }

        m_isDownloadingJINGLE = true;

        // 再生に必要なジングルをダウンロード、読み込み
        resourceManager.Load(loadCommandList, OnCompleteDownloadJINGLE);
    }

    public void OnCompleteDownloadJINGLE(Dictionary<string, ResourceHolder> resourceHolderList)
    {
        if (resourceHolderList == null || resourceHolderList.Count == 0)
        {
            CallbackDownloadCompleteJINGLE(BGM_DOWNLOAD_FAILED);
        }

        // The loaded dictionary replaces m_jingleHolderList.
        m_jingleHolderList = resourceHolderList;
        CallbackDownloadCompleteJINGLE(BGM_DOWNLOAD_SUCCEEDED);
    }

    /// <summary>
    /// Invokes and clears the callback, so only the first call after a request reaches it; any
    /// further call only resets the flag.
    /// </summary>
    void CallbackDownloadCompleteJINGLE(int state)
    {
        if (m_OnComplete != null)
        {
            m_OnComplete(state);
            m_OnComplete = null;
        }

        m_isDownloadingJINGLE = false;
    }

    /// <summary>
    /// Disposes every holder but keeps the dictionary. RequestDownloadJINGLE calls this before
    /// loading a new set.
    /// </summary>
    public void ReleaseJingleHolderList()
    {
        if (m_jingleHolderList != null)
        {
            foreach (ResourceHolder holder in m_jingleHolderList.Values)
            {
                if (holder != null)
                {
                    holder.Dispose();
                }
            }
        }
    }
    #endregion

    #region Voice

    /// <summary>
    /// 指定したパスのボイスの再生時間を返す
    /// </summary>
    public float GetVoiceLength(string path)
    {
        // Searches every group and returns the length of the first clip found under the key path,
        // or 0 when none is found.
        if (m_voiceHolderList == null)
        {
            return 0;
        }

        foreach (var item in m_voiceHolderList)
        {
            if (item.Value != null && item.Value.ContainsKey(path))
            {
                var holder = item.Value[path];
                var clip = holder.Resource as AudioClip;
                return clip.length;
            }
        }

        return 0;
    }

    /// <summary>
    /// ボイスダウンロード
    /// </summary>
    public void RequestDownloadVOICE(HashSet<string> voiceIDList, VOICE_GROUP group, Action<int> onComplete, bool isEnableForceDownload = false)
    {
        // The HashSet overloads copy into a list and delegate; the set has already removed
        // duplicate ids.
        RequestDownloadVOICE(voiceIDList.ToList(), group, onComplete, isEnableForceDownload);
    }
    public void RequestDownloadVOICE(HashSet<AssetFileData> voiceIDList, VOICE_GROUP group, Action<int> onComplete, bool isEnableForceDownload = false)
    {
        RequestDownloadVOICE(voiceIDList.ToList(), group, onComplete, isEnableForceDownload);
    }

    public void RequestDownloadVOICE(List<string> voiceIDList, VOICE_GROUP group, Action<int> onComplete, bool isEnableForceDownload = false)
    {
        // A muted voice level ends the request with success unless isEnableForceDownload is set,
        // so callers proceed without voices.
        if(!isEnableForceDownload && GetVoiceVolume() <= 0f) //ユーザーのOptionの設定が原因の場合
        {
            onComplete(VOICE_DOWNLOAD_SUCCEEDED);
            return;
        }

        // A group outside Talk up to Max, exclusive, also reports success without loading.
        if ((int)group < (int)VOICE_GROUP.Talk
        || (int)group >= (int)VOICE_GROUP.Max)
        {
            onComplete(VOICE_DOWNLOAD_SUCCEEDED);
            return;
        }

        if (voiceIDList == null
        || voiceIDList.Count == 0)
        {
            onComplete(VOICE_DOWNLOAD_SUCCEEDED);
            return;
        }

        // Group and callback are stored, then the group's old holders are released, and this
        // happens even if the load below fails.
        m_downloadVoiceGroup = group;
        m_onCompleteDownloadVoice = onComplete;

        //counter clear
        ReleaseVoiceHolderByGroup(group);

        List<LoadCommand> loadCommandList = new List<LoadCommand>();

        foreach (string id in voiceIDList)
        {
            // Empty ids are skipped. Each other id becomes "voice_" plus the id, at
            // REQUEST_BGM_VERSIONID.
            if (id == string.Empty)
            {
                continue;
            }

            //list of voice command
            loadCommandList.Add(new LoadCommand(MakeVoiceString(id), REQUEST_BGM_VERSIONID));
        }

        if (loadCommandList.Count == 0)
        {
            onComplete(VOICE_DOWNLOAD_SUCCEEDED);
            return;
        }

        // While ResourceManager downloads everything, the request fails with VOICE_DOWNLOAD_FAILED
        // after the group has already been released.
        ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
        if (resourceManager.IsDownloadingAll)
        {
            onComplete(VOICE_DOWNLOAD_FAILED);
            return;
        }

        m_isDownloadingVOICE = true;

        // 再生に必要をダウンロード、読み込み
        resourceManager.Load(loadCommandList, OnCompleteDownloadVOICE);
    }

    /// <summary>
    /// Same flow as the string overload, except each command takes its version from
    /// AssetFileData.VersionId and IsVolume acts as the force flag.
    /// </summary>
    public void RequestDownloadVOICE(List<AssetFileData> voiceList, VOICE_GROUP group, Action<int> onComplete, bool IsVolume = false)
    {
        if(!IsVolume && GetVoiceVolume() <= 0f)
        {
            onComplete(VOICE_DOWNLOAD_SUCCEEDED);
            return;
        }
        
        if ((int)group < (int)VOICE_GROUP.Talk
        || (int)group >= (int)VOICE_GROUP.Max)
        {
            onComplete(VOICE_DOWNLOAD_SUCCEEDED);
            return;
        }

        if (voiceList == null
        || voiceList.Count == 0)
        {
            onComplete(VOICE_DOWNLOAD_SUCCEEDED);
            return;
        }

        m_downloadVoiceGroup = group;
        m_onCompleteDownloadVoice = onComplete;

        //counter clear
        ReleaseVoiceHolderByGroup(group);

        List<LoadCommand> loadCommandList = new List<LoadCommand>();

        foreach (AssetFileData assetData in voiceList)
        {
            // Entries whose FileName is null or empty are skipped.
            if (string.IsNullOrEmpty(assetData.FileName))
            {
                continue;
            }

            //list of voice command
            loadCommandList.Add(new LoadCommand(MakeVoiceString(assetData.FileName), assetData.VersionId));
        }

        if (loadCommandList.Count == 0)
        {
            onComplete(VOICE_DOWNLOAD_SUCCEEDED);
            return;
        }

        ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
        if (resourceManager.IsDownloadingAll)
        {
            onComplete(VOICE_DOWNLOAD_FAILED);
            return;
        }

        m_isDownloadingVOICE = true;

        // 再生に必要をダウンロード、読み込み
        resourceManager.Load(loadCommandList, OnCompleteDownloadVOICE);
    }

    /// <summary>
    /// VoiceのDL完了通知
    /// </summary>
    /// <param name="resourceHolderList"></param>
    public void OnCompleteDownloadVOICE(Dictionary<string, ResourceHolder> resourceHolderList)
    {
        if (resourceHolderList == null || resourceHolderList.Count == 0)
        {
            //VOICE DL FAILD
            CallbackDownloadCompleteVoice(VOICE_DOWNLOAD_FAILED);
        }
        else
        {
            // Results are filed under the group of the latest request and replace that group's
            // dictionary.
            m_voiceHolderList[m_downloadVoiceGroup] = resourceHolderList;
            //VOICE DL SUCCEED and PLAY VOICE
            CallbackDownloadCompleteVoice(VOICE_DOWNLOAD_SUCCEEDED);
        }
    }

    public void CallbackDownloadCompleteVoice(int state)
    {
        // The flag is cleared and the callback detached before it runs, so a voice download
        // started from inside the callback keeps its own callback.
        m_isDownloadingVOICE = false;

        if (m_onCompleteDownloadVoice != null)
        {
            var tempOnComplete = m_onCompleteDownloadVoice;
            m_onCompleteDownloadVoice = null;
            tempOnComplete(state);
        }
    }

    /// <summary>
    /// group別にReleaseして回る
    /// </summary>
    public void ReleaseVoiceHolderByGroup(VOICE_GROUP group)
    {
        if (m_voiceHolderList == null)
        {
            return;
        }

        if (!m_voiceHolderList.ContainsKey(group))
        {
            return;
        }

        if (m_voiceHolderList[group] == null)
        {
            return;
        }

        // Each clip is unloaded with Resources.UnloadAsset before its holder is disposed. Then the
        // group's dictionary is cleared and its key removed.
        foreach (ResourceHolder holder in m_voiceHolderList[group].Values)
        {
            if (holder != null)
            {
                if (holder.Resource != null)
                {
                    var clip = holder.Resource as AudioClip;
                    Resources.UnloadAsset(clip);
                    clip = null;
                }

                holder.Dispose();
            }
        }

        m_voiceHolderList[group].Clear();

        m_voiceHolderList[group] = null;
        m_voiceHolderList.Remove(group);
    }

    /// <summary>
    /// Releaseして回る
    /// </summary>
    public void ReleaseVoiceHolderAll()
    {
        if (m_voiceHolderList == null)
        {
            return;
        }

        // Walks every group value from Talk up to Max.
        for (int i = 0; i < (int)VOICE_GROUP.Max; ++i)
        {
            ReleaseVoiceHolderByGroup((VOICE_GROUP)i);
        }
    }

    /// <summary>
    /// ダウンロード済みのボイスを鳴らす
    /// </summary>
    /// <param name="path">音声ファイル名</param>
    /// <param name="_priority">優先度</param>
    public void PlayVoice(string path, VOICE_PRIORITY _priority, Action onComplete = null)
    {
        // With no voice data, onComplete runs at once.
        if (m_voiceHolderList == null)
        {
            if (onComplete != null)
            {
                onComplete();
            }

            return;
        }

        //外部からグループが見えないため、全てのVoiceグループから必要とされるパスを探す
        foreach (var item in m_voiceHolderList)
        {
            // Groups are searched in the dictionary's enumeration order and the first match plays.
            // An unknown path still runs onComplete.
            if (item.Value != null && item.Value.ContainsKey(path))
            {
                var holder = item.Value[path];
                var clip = holder.Resource as AudioClip;
                PlayVoiceCore(clip, _priority, onComplete);
                return;
            }
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// ダウンロード済みのボイスをグループ指定で鳴らす
    /// </summary>
    public void PlayVoice(string path, VOICE_GROUP group, VOICE_PRIORITY _priority, Action onComplete = null)
    {
        // A missing group or path runs onComplete. A holder without a resource returns without
        // running it.
        if (m_voiceHolderList == null
        || !m_voiceHolderList.ContainsKey(group))
        {
            if (onComplete != null)
            {
                onComplete();
            }

            return;
        }

        if (!m_voiceHolderList[group].ContainsKey(path))
        {
            if (onComplete != null)
            {
                onComplete();
            }

            return;
        }

        ResourceHolder holder = m_voiceHolderList[group][path];
        if (holder == null || holder.Resource == null)
        {
            return;
        }

        AudioClip clip = holder.Resource as AudioClip;

        PlayVoiceCore(clip, _priority, onComplete);
    }

    /// <summary>
    /// ボイス再生コア処理
    /// </summary>
    /// <param name="audioClip"></param>
    /// <param name="_priority"></param>
    private void PlayVoiceCore(AudioClip audioClip, VOICE_PRIORITY _priority, Action onComplete = null)
    {
        // A muted voice level completes at once without playing.
        float volume = GetVoiceVolume();
        if (volume <= 0f)
        {
            if (onComplete != null)
            {
                onComplete();
            }

            return;
        }

        SoundObject targetAudio = null;
        switch (_priority)
        {
            case VOICE_PRIORITY.SYSTEM:
                targetAudio = m_AudioSystemVoiceObject;
                break;
            case VOICE_PRIORITY.ENEMY:
                targetAudio = m_AudioEnemyVoiceObject;
                break;
            case VOICE_PRIORITY.PLAYER:
                targetAudio = m_AudioPlayerVoiceObject;
                break;
            // An unknown priority only calls onComplete.
            default:
                if (onComplete != null)
                {
                    onComplete();
                }
                break;
        }

        if (targetAudio != null)
        {
            targetAudio.SetAudioClipInfo(audioClip, volume, 0f, false);
            // The callback is handed to the channel object, which calls it for this voice.
            targetAudio.SetCompletePlayCallback(onComplete);
            targetAudio.Play();
        }
    }

    /// <summary>
    /// ボイス再生を強制的に停止
    /// </summary>
    /// <param name="_priority"></param>
    public void StopVoice(VOICE_PRIORITY _priority = VOICE_PRIORITY.UNKNOWN)
    {
        // Each named priority stops only its own channel. UNKNOWN, the default, and any other
        // value stop all three.
        if (_priority == VOICE_PRIORITY.PLAYER)
        {
            m_AudioPlayerVoiceObject.ForceStop();
        }
        else if (_priority == VOICE_PRIORITY.ENEMY)
        {
            m_AudioEnemyVoiceObject.ForceStop();
        }
        else if (_priority == VOICE_PRIORITY.SYSTEM)
        {
            m_AudioSystemVoiceObject.ForceStop();
        }
        else
        {
            // all voice force stop.
            m_AudioEnemyVoiceObject.ForceStop();
            m_AudioPlayerVoiceObject.ForceStop();
            m_AudioSystemVoiceObject.ForceStop();
        }
    }

    /// <summary>
    /// 自キャラ用ボイスを再生中かどうか
    /// </summary>
    public bool IsPlayingVoice
    {
        // Reports only the PLAYER channel.
        get { return m_AudioPlayerVoiceObject == null ? false : m_AudioPlayerVoiceObject.IsPlaying; }
    }
#endregion Voice

    #region SE

    /// <summary>
    /// SEダウンロード
    /// </summary>
    public void RequestDownloadSE(HashSet<string> seIDList, SE_GROUP group, Action<int> onComplete, bool IsVolume = false)
    {
        // The HashSet overloads copy into a list and delegate, as the voice overloads do.
        RequestDownloadSE(seIDList.ToList(), group, onComplete, IsVolume);
    }

    public void RequestDownloadSE(HashSet<AssetFileData> seIDList, SE_GROUP group, Action<int> onComplete, bool IsVolume = false)
    {
        RequestDownloadSE(seIDList.ToList(), group, onComplete, IsVolume);
    }

    /// <summary>
    /// Same flow as RequestDownloadVOICE. A muted SE level (unless IsVolume is set), a bad group,
    /// an empty list or all-empty ids report success early. The group's previous holders are
    /// released before loading.
    /// </summary>
    public void RequestDownloadSE(List<string> seIDList, SE_GROUP group, Action<int> onComplete, bool IsVolume = false)
    {
        if (!IsVolume && GetSEVolume() <= 0f) //ユーザーのOptionの設定が原因の場合
        {
            onComplete(SE_DOWNLOAD_SUCCEEDED);
            return;
        }

        if ((int)group < (int)SE_GROUP.Talk
        || (int)group >= (int)SE_GROUP.Max)
        {
            onComplete(SE_DOWNLOAD_SUCCEEDED);
            return;
        }

        if (seIDList == null
        || seIDList.Count == 0)
        {
            onComplete(SE_DOWNLOAD_SUCCEEDED);
            return;
        }

        m_downloadSEGroup = group;
        m_onCompleteDownloadSE = onComplete;

        //counter clear
        ReleaseSEHolderByGroup(group);

        List<LoadCommand> loadCommandList = new List<LoadCommand>();

        foreach (string id in seIDList)
        {
            if (id == string.Empty)
            {
                continue;
            }

            //list of SE command
            loadCommandList.Add(new LoadCommand(MakeSEString(id), REQUEST_BGM_VERSIONID));
        }

        if (loadCommandList.Count == 0)
        {
            onComplete(SE_DOWNLOAD_SUCCEEDED);
            return;
        }

        ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
        if (resourceManager.IsDownloadingAll)
        {
            onComplete(SE_DOWNLOAD_FAILED);
            return;
        }

        m_isDownloadingSE = true;

        // 再生に必要をダウンロード、読み込み
        resourceManager.Load(loadCommandList, OnCompleteDownloadSE);
    }

    /// <summary>
    /// Versions come from AssetFileData.VersionId instead of REQUEST_BGM_VERSIONID.
    /// </summary>
    public void RequestDownloadSE(List<AssetFileData> seList, SE_GROUP group, Action<int> onComplete, bool IsVolume = false)
    {
        if (!IsVolume && GetSEVolume() <= 0f) //ユーザーのOptionの設定が原因の場合
        {
            onComplete(SE_DOWNLOAD_SUCCEEDED);
            return;
        }

        if ((int)group < (int)SE_GROUP.Talk
        || (int)group >= (int)SE_GROUP.Max)
        {
            onComplete(SE_DOWNLOAD_SUCCEEDED);
            return;
        }

        if (seList == null
        || seList.Count == 0)
        {
            onComplete(SE_DOWNLOAD_SUCCEEDED);
            return;
        }

        m_downloadSEGroup = group;
        m_onCompleteDownloadSE = onComplete;

        //counter clear
        ReleaseSEHolderByGroup(group);

        List<LoadCommand> loadCommandList = new List<LoadCommand>();

        foreach (AssetFileData assetData in seList)
        {
            if (string.IsNullOrEmpty(assetData.FileName))
            {
                continue;
            }

            //list of SE command
            loadCommandList.Add(new LoadCommand(MakeSEString(assetData.FileName), assetData.VersionId));
        }

        if (loadCommandList.Count == 0)
        {
            onComplete(SE_DOWNLOAD_SUCCEEDED);
            return;
        }

        ResourceManager resourceManager = EL_Singleton<ResourceManager>.GetInstance();
        if (resourceManager.IsDownloadingAll)
        {
            onComplete(SE_DOWNLOAD_FAILED);
            return;
        }

        m_isDownloadingSE = true;

        // 再生に必要をダウンロード、読み込み
        resourceManager.Load(loadCommandList, OnCompleteDownloadSE);
    }

    /// <summary>
    /// SEDL完了通知
    /// </summary>
    /// <param name="resourceHolderList"></param>
    public void OnCompleteDownloadSE(Dictionary<string, ResourceHolder> resourceHolderList)
    {
        if (resourceHolderList == null || resourceHolderList.Count <= 0)
        {
            //SE DL FAILD
            CallbackDownloadCompleteSE(SE_DOWNLOAD_FAILED);
        }
        else
        {
            // Stored under the group of the latest request, replacing that group's dictionary.
            m_seHolderList[m_downloadSEGroup] = resourceHolderList;
            //SE DL SUCCEED and PLAY SE
            CallbackDownloadCompleteSE(SE_DOWNLOAD_SUCCEEDED);
        }
    }

    /// <summary>
    /// The callback runs before it is cleared, and the flag is reset after it returns.
    /// </summary>
    public void CallbackDownloadCompleteSE(int state)
    {
        if (m_onCompleteDownloadSE != null)
        {
            m_onCompleteDownloadSE(state);
            m_onCompleteDownloadSE = null;
        }

        m_isDownloadingSE = false;
    }



    /// <summary>
    /// group別にReleaseして回る
    /// </summary>
    public void ReleaseSEHolderByGroup(SE_GROUP group)
    {
        if (m_seHolderList == null)
        {
            return;
        }

        if (!m_seHolderList.ContainsKey(group))
        {
            return;
        }

        if (m_seHolderList[group] == null)
        {
            return;
        }

        // Each clip is unloaded with Resources.UnloadAsset before its holder is disposed, as for
        // voices.
        foreach (ResourceHolder holder in m_seHolderList[group].Values)
        {
            if (holder != null)
            {
                if (holder.Resource != null)
                {
                    var clip = holder.Resource as AudioClip;
                    Resources.UnloadAsset(clip);
                    clip = null;
                }

                holder.Dispose();
            }
        }

        //dictionary itemのclear
        m_seHolderList[group].Clear();

        m_seHolderList[group] = null;
        m_seHolderList.Remove(group);
    }

    /// <summary>
    /// Releaseして回る
    /// </summary>
    public void ReleaseSEHolderAll()
    {
        if (m_seHolderList == null)
        {
            return;
        }

        for (int i = 0; i < (int)SE_GROUP.Max; ++i)
        {
            ReleaseSEHolderByGroup((SE_GROUP)i);
        }
    }


    /// <summary>
    /// ダウンロード済みのSEを鳴らす
    /// </summary>
    /// <param name="path">音声ファイル名</param>
    public void PlayDlSE(string path)
    {
        if (m_seHolderList == null)
        {
            return;
        }

        //外部からグループが見えないため、全てのSEグループから必要とされるパスを探す
        foreach (var item in m_seHolderList)
        {
            // Every group holding the key plays it, so a key present in two groups plays twice.
            if (item.Value != null && item.Value.ContainsKey(path))
            {
                var holder = item.Value[path];
                var clip = holder.Resource as AudioClip;

                PlayDlSECore(clip);
            }
        }
    }

    /// <summary>
    /// ダウンロード済みのSEをグループ指定で鳴らす
    /// </summary>
    public void PlayDlSE(string path, SE_GROUP group)
    {
        if (m_seHolderList == null
        || !m_seHolderList.ContainsKey(group))
        {
            return;
        }

        if (!m_seHolderList[group].ContainsKey(path))
        {
            return;
        }

        // A missing group, key, holder or resource plays nothing.
        ResourceHolder holder = m_seHolderList[group][path];
        if (holder == null || holder.Resource == null)
        {
            return;
        }

        AudioClip clip = holder.Resource as AudioClip;

        PlayDlSECore(clip);
    }

    /// <summary>
    /// SE再生コア処理
    /// </summary>
    /// <param name="audioClip"></param>
    private void PlayDlSECore(AudioClip audioClip)
    {
        // Plays through PlayOneShot on the single serialized m_AudioSourceSE, so several
        // downloaded SEs can overlap on it. A muted SE level skips playback.
        float volume = GetSEVolume();
        if (volume <= 0f)
        {
            return;
        }

        m_AudioSourceSE.PlayOneShot(audioClip, volume);
    }

    /// <summary>
    /// SE再生を強制的に停止
    /// </summary>
    public void StopDlSE()
    {
        // tune 現状1つしか使わないので、停止もAudioSource.Stopでいけるはず
        m_AudioSourceSE.Stop();
    }
    #endregion SE

    #region Asset Sound

    #region Fields

    /// <summary>
    /// Last start time per sound type and parsed clip index, searched linearly. PlayAssetAudioSE
    /// uses it for the repeat interval.
    /// </summary>
    private List<AudioPlayTime> m_audioPlayTimeList = new List<AudioPlayTime>();

    /// <summary>
    /// Maps a clip name to its clip, filled by RegisterAssetSound from the AudioSources its callers
    /// pass in.
    /// </summary>
    private Dictionary<string, AudioClip> m_audioInAssetBundleDictionary = new Dictionary<string, AudioClip>();

    /// <summary>
    /// One record per pair of SoundType and AudioIndex; RegisterLastPlayTime updates it in place.
    /// </summary>
    public class AudioPlayTime
    {
        public SOUND_TYPE SoundType;
        public int AudioIndex = -1;
        public float TimeSincePlay = 0f;
    }
    #endregion Fields

    #region Methods
    /// <summary>
    /// Clears both the registry and the play-time records. Initialize calls this.
    /// </summary>
    public void InitializeSoundInAssetBundleList()
    {
        UnregisterAllAssetSound();

        m_audioPlayTimeList.Clear();
    }

    public void RegisterAssetSound(AudioSource[] sources)
    {
        if (sources == null
            || sources.Length < 1)
        {
            return;
        }

        // Destroyed clips are pruned first so their names can be registered again.
        RemoveNullItemInAudioInAssetBundleList();

        int count = sources.Length;
        for (int i = 0; i < count; ++i)
        {
            var source = sources[i];

            if (source == null || source.clip == null)
            {
                continue;
            }

            string clipName = source.clip.name;

            if (string.IsNullOrEmpty(clipName))
            {
                continue;
            }

            // The first clip registered under a name is kept; a later clip with the same name is
            // ignored while the first still exists.
            if (m_audioInAssetBundleDictionary.ContainsKey(clipName)
                && m_audioInAssetBundleDictionary[clipName] != null)
            {
                continue;
            }

            m_audioInAssetBundleDictionary[clipName] = source.clip;
        }
    }

    private void UnregisterAllAssetSound()
    {
        m_audioInAssetBundleDictionary.Clear();
    }

    private AudioClip GetRegisteredAudioClip(string clipName)
    {
        if (string.IsNullOrEmpty(clipName))
        {
            return null;
        }

        // Pruning on every lookup means a destroyed clip is never returned.
        RemoveNullItemInAudioInAssetBundleList();

        AudioClip clip = null;
        m_audioInAssetBundleDictionary.TryGetValue(clipName, out clip);
        return clip;
    }

    private void RemoveNullItemInAudioInAssetBundleList()
    {
        List<string> removeKeyList = new List<string>();

        // Unity's == null also matches destroyed clips, which this loop collects. Removal happens
        // in a second loop because the dictionary cannot change during enumeration.
        foreach (var kvPairs in m_audioInAssetBundleDictionary)
        {
            if (kvPairs.Value == null)
            {
                removeKeyList.Add(kvPairs.Key);
            }
        }

        int removeItemCount = removeKeyList.Count;
        for (int i = 0; i < removeItemCount; ++i)
        {
            m_audioInAssetBundleDictionary.Remove(removeKeyList[i]);
        }
    }

    /// <summary>
    /// Looks up the registered clip, parses an index from its name, and plays it as an SE only when
    /// the name contains "SE". Every other case returns false.
    /// </summary>
    public bool PlayAssetAudio(string clipName, float volume, bool forcePlay, bool isLoop, bool isUnscaledTime)
    {
        AudioClip clip = GetRegisteredAudioClip(clipName);

        if (clip == null)
        {
            return false;
        }

        int index = -1;
        // The index is the text after the first underscore, so "SE_012" gives 12. A name without
        // an underscore gives -1, which PlayAssetAudioSE rejects. int.Parse throws a
        // FormatException for a non-numeric token such as "SE_hit".
        string[] tokens = clip.name.Split(new char[] { '_' });
        if (tokens.Length > 1)
        {
            index = int.Parse(tokens[1]);
        }

        if (clip.name.Contains(STRING_SE)
            && PlayAssetAudioSE(clip, index, volume, forcePlay, isLoop, isUnscaledTime))
        {
            return true;
        }

        return false;
    }

    public bool StopAssetAudio(string clipName)
    {
        if (clipName.Contains(STRING_SE))
        {
            // アセットバンドルからの(効果音)再生のみStopの対象にする
            return false;
        }

        return false;
    }

    /// <summary>
    /// Applies the interval per parsed index, spawns through PlaySE(AudioClip), then sets loop,
    /// unscaled time and volume itself.
    /// </summary>
    private bool PlayAssetAudioSE(AudioClip clip, int index, float volume, bool forcePlay, bool isLoop, bool isUnscaledTime)
    {
        if (index <= -1)
        {
            // Listで管理するためにはindexが必要
            return false;
        }

        // 音声再生間隔処理を含む
        float currentTime = Time.time;
        if (ENABLE_INTERVAL && !forcePlay)
        {
            float lastPlayTime = GetLastPlayTime(SOUND_TYPE.SE, index);

            // A first play reads a last time of 0. While Time.time is still below SE_INTERVAL, for
            // example 0.05 s after start, even the first request is rejected.
            if ((currentTime - lastPlayTime) < SE_INTERVAL)
            {
                // 処理しない
                return false;
            }
        }

        // PlaySE(AudioClip) has no early null return, so no check follows. Muting from
        // SE_Config_Controll stays in effect.
        GameObject soundSource = PlaySE(clip, false);
        OneShotSE scriptSE = soundSource.GetComponent<OneShotSE>();

        scriptSE.isUnscaledTime = isUnscaledTime;//アセットバンドルの場合はUnscaledTimeオプション対応（効果音用）
        scriptSE.audio.loop = isLoop;
        // SE level 0.79 with volume 0.5 gives 0.395; volume is clamped to 0..1 first.
        scriptSE.audio.volume = GetSEVolume() * Mathf.Clamp01(volume);

        RegisterLastPlayTime(SOUND_TYPE.SE, index, currentTime);

        return true;
    }

    /// <summary>
    /// Returns 0 for a negative index or when no record exists.
    /// </summary>
    private float GetLastPlayTime(SOUND_TYPE soundType, int index)
    {
        float lastPlayTime = 0f;

        if (index <= -1)
        {
            return lastPlayTime;
        }

        int count = m_audioPlayTimeList.Count;
        for (int i = 0; i < count; ++i)
        {
            AudioPlayTime item = m_audioPlayTimeList[i];

            if ((item.SoundType == soundType) && (item.AudioIndex == index))
            {
                lastPlayTime = item.TimeSincePlay;
                break;
            }
        }

        return lastPlayTime;
    }

    /// <summary>
    /// Updates the matching record or appends a new one, so the list holds at most one record per
    /// pair.
    /// </summary>
    private void RegisterLastPlayTime(SOUND_TYPE soundType, int index, float currentTime)
    {
        int count = m_audioPlayTimeList.Count;
        for (int i = 0; i < count; ++i)
        {
            AudioPlayTime item = m_audioPlayTimeList[i];

            if ((item.SoundType == soundType) && (item.AudioIndex == index))
            {
                m_audioPlayTimeList[i].TimeSincePlay = currentTime;
                return;
            }
        }

        m_audioPlayTimeList.Add(new AudioPlayTime()
        {
            SoundType = soundType,
            AudioIndex = index,
            TimeSincePlay = currentTime,
        });
    }

    #endregion Methods

    #region Utility
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so any index from 0 to count - 1 can be
    /// picked. The GameObject is activated first, because an inactive AudioSource does not play.
    /// </summary>
    public static void PlayRandomAudioSource(AudioSource[] sources)
    {
        if (sources == null)
        {
            return;
        }

        int count = sources.Length;
        if (count == 0)
        {
            return;
        }

        int index = UnityEngine.Random.Range(0, count);
        AudioSource source = sources[index];

        if (source == null)
        {
            return;
        }

        source.gameObject.SetActive(true);
        source.Play();
    }

    /// <summary>
    /// Disposes every BGM holder but keeps the dictionary and the m_bgmHolder and m_introHolder
    /// fields.
    /// </summary>
    public void ForceReleaseBgmHolderList()
    {
        if (m_bgmHolderList != null)
        {
            foreach (ResourceHolder holder in m_bgmHolderList.Values)
            {
                if (holder != null)
                {
                    holder.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Finds a key by comparing resource names rather than holder references. Returns null for an
    /// empty list or a holder without a resource, and an empty string when nothing matches; callers
    /// treat both as no key.
    /// </summary>
    private string GetTargetHolderListKey(Dictionary<string, ResourceHolder> targetHolderList, ResourceHolder targetValue)
    {
        if (targetHolderList == null || targetHolderList.Count == 0)
        {
            return null;
        }

        if (targetValue.Resource == null)
        {
            return null;
        }

        string key = string.Empty;

        foreach (var item in targetHolderList)
        {
            var instance = item.Value.Resource as UnityEngine.Object;

            if (instance == null)
            {
                continue;
            }

            if (instance.name == targetValue.Resource.name)
            {
                key = item.Key;
                break;
            }
        }

        return key;
    }
    #endregion Utility
    #endregion Asset Sound

    #region BgmParam

    /// <summary>
    /// Input for PlayBgmWithParam. bgmId must be set; introBgmId is optional and selects
    /// intro-plus-loop playback.
    /// </summary>
    public class BgmParam
    {
        public int bgmId = INVALID_BGMINDEX;
        public int introBgmId = INVALID_BGMINDEX;

        public float fadeDuration = 1.0f;
        /// <summary>
        /// Intro length in seconds, passed on as _introLength.
        /// </summary>
        public float introSecLength = 0f;
        public float startTime = 0f;
        public int bundleVersionID = 0;

        public BgmParam() { }
        public bool IsValid()
        {
            return !(bgmId == INVALID_BGMINDEX);
        }
        public bool IsIntroValid()
        {
            return !(introBgmId == INVALID_BGMINDEX);
        }
    }

    #endregion BgmParam

    #region FadeInParam

    /// <summary>
    /// フェードパラメータ
    /// </summary>
    class FadeParam
    {
        /// <summary>
        /// Built by the BGM play paths and read by LocalPlayBGMWithFadeIn and the intro handlers.
        /// In intro playback, delay carries the intro length.
        /// </summary>
        public float duration;
        public float delay;

        public float startVolume;
        public float endVolume;

        /// <summary>
        /// A negative duration or delay becomes 0. Both volumes are clamped between 0 and _bgmVol
        /// and then to 0..1, so with _bgmVol 0.43 a start of -0.2 becomes 0 and an end of 0.9
        /// becomes 0.43.
        /// </summary>
        public FadeParam(float _duration, float _delay, float _startVol, float _endVol, float _bgmVol)
        {
            duration = (_duration < 0) ? 0f : _duration;
            delay = (_delay < 0) ? 0f : _delay;

            startVolume = Mathf.Clamp01(Mathf.Clamp(_startVol, 0f, _bgmVol));
            endVolume = Mathf.Clamp01(Mathf.Clamp(_endVol, 0f, _bgmVol));
        }
    }

    #endregion FadeInParam
}
