/*
 * Holds a fixed table of records, one per integer index, that describe how a buff's icon, its
 * effect and its detail panel are built. Each record is an immutable Data whose fields are all set
 * once through optional constructor arguments, so each entry names only the values that differ
 * from the defaults. Most slots share the single DEFAULT_DATA instance. Indices 18, 26, 33–37, 39
 * and 40 get their own records, with asset paths, text keys, icon names and a delegate that builds
 * a BuffDetailFactoryBase. Because an entry's array position is its key, inserting or removing an
 * entry shifts every later index.
 */
using System;
using UnityEngine;


/// <summary>
/// バフアイコン生成用データ
/// アタッカーアビリティによるバフ付与等ではバフアイコンも演出のようなものでそのバフによる効果とは別
/// そうした際に、アイコン生成を分けなければならないケースがあるので
/// 共通のデータといった扱いで定義させてもらいます
/// </summary>
public class BuffIconCreateData
{
    /// <summary>
    /// An immutable description of one buff's icon and detail display. Every field is readonly and
    /// is assigned only in the constructor, so a shared instance such as DEFAULT_DATA cannot have
    /// its fields reassigned by one slot and affect the others.
    /// </summary>
    public class Data
    {
        /// <summary>
        /// Selects how the icon is initialised. The custom entries that set it all pass Default,
        /// which is also the parameter's default.
        /// </summary>
        public readonly Card.Buff.InitType iconInitType;
        /// <summary>
        /// Selects how the effect is initialised. Entries 18, 33, 34 and 35 use SearchESResource;
        /// all other entries leave it at Default.
        /// </summary>
        public readonly Card.Buff.InitType effectInitType;
        /// <summary>
        /// Holds prefab paths for the icon, null by default. Every custom entry that sets it passes
        /// a one-element array containing BUFF_SINGLE_ICON_BASE_PREFAB_PATH.
        /// </summary>
        public readonly string[] buffIconAssetPath;
        /// <summary>
        /// Holds effect asset names, null by default. Individual elements may be null: entry 33
        /// leaves its second slot null between three named assets, so code that reads this array by
        /// position must handle null elements.
        /// </summary>
        public readonly string[] buffEffectAssetPath;
        /// <summary>
        /// Holds the icon image name. It defaults to an empty string rather than null, and entry 37
        /// passes string.Empty explicitly, so an unset value and an explicit empty one look the
        /// same.
        /// </summary>
        public readonly string buffIconImagePath;
        /// <summary>
        /// Defaults to true. Entries 18, 33, 34 and 35 set it to false, and entry 26 sets it to
        /// true while otherwise only supplying an icon.
        /// </summary>
        public readonly bool isOnCardFace;
        /// <summary>
        /// Only entry 37 sets this to true. That entry also supplies no detail factory and no main
        /// texts, only a detail icon.
        /// </summary>
        public readonly bool isHideBuffDetail;
        /// <summary>
        /// Holds text keys for the detail lines, null by default. In entry 18 the four keys line up
        /// by position with the four rows of textValueTypes.
        /// </summary>
        public readonly string[] detailMainTexts;
        /// <summary>
        /// Holds icon names for the detail panel. Entry 26 supplies only this field apart from
        /// isOnCardFace.
        /// </summary>
        public readonly string[] detailIcons;
        /// <summary>
        /// Holds names of the smaller icons shown in the detail panel. Only entry 33 sets it, with
        /// two names.
        /// </summary>
        public readonly string[] detailSubIcons;
        /// <summary>
        /// Holds positions for the sub icons as Vector3 values, null by default. Only entry 33
        /// supplies them.
        /// </summary>
        public readonly Vector3[] detailSubIconsPos;
        /// <summary>
        /// A delegate rather than a stored factory, so each call builds a new factory from the Data
        /// it is given. It is null for DEFAULT_DATA and for entries 26 and 37, so callers must
        /// expect null here.
        /// </summary>
        public readonly Func<BuffDetailFactoryBase.Data, BuffDetailFactoryBase> buffDetailFactory;
        /// <summary>
        /// Returns a number of extra detail lines for a given Card. Only entry 33 sets it, and that
        /// entry forwards to BuffDetailFactory_TwoValueTwoSubIcon.GetAdditionalDetailLineCount with
        /// Card.BuffType.Fear.
        /// </summary>
        public readonly Func<Card, int> getAdditionalDetailLineCount;
        /// <summary>
        /// A jagged array with one row per main text, giving the value types each line uses. In
        /// entry 18, rows 0 to 2 are one-element arrays left at the enum's default value, and row 3
        /// is Turn followed by Value.
        /// </summary>
        public readonly BuffDetailFactoryBase.ValueType[][] textValueTypes;

        /// <summary>
        /// Every parameter is optional, so entries use named arguments and DEFAULT_DATA can be
        /// built with no arguments at all.
        /// </summary>
        public Data
        (
            Card.Buff.InitType _iconInitType = Card.Buff.InitType.Default,
            Card.Buff.InitType _effectInitType = Card.Buff.InitType.Default,
            string[] _buffIconAssetPath = null,
            string[] _buffEffectAssetPath = null,
            string _buffIconImagePath = "",
            bool _isOnCardFace = true,
            bool _isHideBuffDetail = false,
            string[] _detailMainTexts = null,
            string[] _detailIcons = null,
            string[] _detailSubIcons = null,
            Vector3[] _detailSubIconsPos = null,
            Func<BuffDetailFactoryBase.Data, BuffDetailFactoryBase> _buffDetailFactory = null,
            Func<Card, int> _getAdditionalDetailLineCount = null,
            BuffDetailFactoryBase.ValueType[][] _textValueTypes = null
        )
        {
            // The arrays and delegates are stored by reference, not copied. readonly stops a field
            // from being reassigned but not its elements from being changed, so writing to a
            // passed-in array after construction changes this entry and every slot that shares it.
            this.iconInitType = _iconInitType;
            this.effectInitType = _effectInitType;
            this.buffIconAssetPath = _buffIconAssetPath;
            this.buffEffectAssetPath = _buffEffectAssetPath;
            this.buffIconImagePath = _buffIconImagePath;
            this.isOnCardFace = _isOnCardFace;
            this.isHideBuffDetail = _isHideBuffDetail;
            this.detailMainTexts = _detailMainTexts;
            this.detailIcons = _detailIcons;
            this.detailSubIcons = _detailSubIcons;
            this.detailSubIconsPos = _detailSubIconsPos;
            this.buffDetailFactory = _buffDetailFactory;
            this.getAdditionalDetailLineCount = _getAdditionalDetailLineCount;
            this.textValueTypes = _textValueTypes;
        }
    }

    /// <summary>
    /// One instance fills every default slot in the list. It must stay declared above
    /// BUFF_ICON_CREATE_DATA_LIST, because static field initialisers run in textual order; declared
    /// below, it would still be null when the list is built, and those slots would hold null.
    /// </summary>
    private static readonly Data DEFAULT_DATA = new Data();

    /// <summary>
    /// バフアイコンのベースプレハブのパス
    /// </summary>
    public static readonly string BUFF_SINGLE_ICON_BASE_PREFAB_PATH = "Prefabs/Battle/Effect/BuffBaseIcon";

    /// <summary>
    /// バフ詳細情報
    /// </summary>
    public static readonly Data[] BUFF_ICON_CREATE_DATA_LIST = new Data[]
    {
        // 0以下の値は使わないので
        DEFAULT_DATA, // 0 未定義
        DEFAULT_DATA, // 1 DeathSend(復讐)
        DEFAULT_DATA, // 2 DeathSend(心配り)
        DEFAULT_DATA, // 3 DeathSend(駒鳥)
        DEFAULT_DATA, // 4 Poison(蝕385→耐性391)
        DEFAULT_DATA, // 5 Poison(即死64→耐性247)
        DEFAULT_DATA, // 6 Poison(ネガ化31→耐性241)
        DEFAULT_DATA, // 7 Regeneration(再生117→阻害254)
        DEFAULT_DATA, // 8 Regeneration(薬草58→阻害239)
        DEFAULT_DATA, // 9 Berserk(狂戦32→落ち着け242)
        DEFAULT_DATA, // 10 MoraleEnhance(武器商人35)
        DEFAULT_DATA, // 11 MoraleEnhance(装備商55)
        DEFAULT_DATA, // 12 MoraleEnhance(アイテム62)
        DEFAULT_DATA, // 13 MoraleEnhance(戦術書41)
        DEFAULT_DATA, // 14 SpSupport(錬金術師10)
        DEFAULT_DATA, // 15 Guard(防壁LV1)
        DEFAULT_DATA, // 16 Guard(防壁LV2)
        DEFAULT_DATA, // 17 Guard(防壁LV3)
        new Data
        (
            _iconInitType: Card.Buff.InitType.Default,
            _effectInitType: Card.Buff.InitType.SearchESResource,
            _buffIconAssetPath: new string[]{ BUFF_SINGLE_ICON_BASE_PREFAB_PATH },
            _buffEffectAssetPath: new string[]{ "EF_EN_Zombie_2D_Face_Loop_6cysf1th" },
            _isOnCardFace: false,
            _detailMainTexts: new string[] { "SKILL_DETIAL_TARGET_KILL", "SKILL_DETIAL_VALUE_INFINIT_TURN", "SKILL_DETIAL_VALUE_INFINIT_TURN", "SKILL_DETIAL_TURN_VALUE" },
            _detailIcons: new string[]{ "icon_zpmbi" },
            _buffDetailFactory: (d) => new BuffDetailFactory_DivergeTurnOrEndless(d),
            _textValueTypes: new BuffDetailFactoryBase.ValueType[][]
            {
                new BuffDetailFactoryBase.ValueType[1], // 0
                new BuffDetailFactoryBase.ValueType[1], // 1
                new BuffDetailFactoryBase.ValueType[1], // 2
                new BuffDetailFactoryBase.ValueType[2]{ BuffDetailFactoryBase.ValueType.Turn, BuffDetailFactoryBase.ValueType.Value }, // 3
            }
        ), // 18 ゾンビ、トゥルースリー
        DEFAULT_DATA, // 19
        DEFAULT_DATA, // 20 Grave(マーリン)
        DEFAULT_DATA, // 21 Grave(夜目)
        DEFAULT_DATA, // 22 Grave(スキルリセット)
        DEFAULT_DATA, // 23 Grave(使いまわし)
        DEFAULT_DATA, // 24 Grave(芋焼け)
        DEFAULT_DATA, // 25 Grave(ポプーラン)
        new Data(_isOnCardFace: true, _detailIcons: new string[]{ "icon_reversal" }), // 26 攻撃反転
        DEFAULT_DATA, // 27 アスーゴ
        DEFAULT_DATA, // 28 ベージュ
        DEFAULT_DATA, // 29 肉蘇生
        DEFAULT_DATA, // 30 ギブ
        DEFAULT_DATA, // 31 ゆうれい
        DEFAULT_DATA, // 32 咎人の望み
        new Data // 33 恐怖
        (
            _iconInitType: Card.Buff.InitType.Default,
            _effectInitType: Card.Buff.InitType.SearchESResource,
            _detailMainTexts: new string[] { "SKILL_DETIAL_UNDER_VALUE_ICON_DOUBLE", "SKILL_DETIAL_UNDER_VALUE_ICON_SINGLE", "SKILL_DETIAL_TARGET_KILL_REMOVE" },
            _buffIconAssetPath: new string[]{ BUFF_SINGLE_ICON_BASE_PREFAB_PATH },
            _buffEffectAssetPath: new string[]{ "EF_EN_Fear_Loop_x3ew05i2", null, "EF_EN_Fear_c2xe3cw8", "EF_EN_Fear_2_e42o5s23" },
            _buffIconImagePath: "ico_fear",
            _isOnCardFace: false,
            _detailIcons: new string[]{ "ico_fear" },
            _detailSubIcons: new string[]{ "ico_SkillStop_Answer", "ico_SkillStop_SP" },
            _detailSubIconsPos: new Vector3[]
            {
                new Vector3(0.516f, 0f, 0f),
                new Vector3(1.053f, 0f, 0f),
                new Vector3(1.128f, 0f, 0f),
            },
            _buffDetailFactory: (d) => new BuffDetailFactory_TwoValueTwoSubIcon(d),
            _getAdditionalDetailLineCount: (c) => BuffDetailFactory_TwoValueTwoSubIcon.GetAdditionalDetailLineCount(c, Card.BuffType.Fear)
        ),
        new Data // 34 恐怖 対スペシャルスキル
        (
            _iconInitType: Card.Buff.InitType.Default,
            _effectInitType: Card.Buff.InitType.SearchESResource,
            _buffIconAssetPath: new string[]{ BUFF_SINGLE_ICON_BASE_PREFAB_PATH },
            _buffIconImagePath: "ico_SkillStop_SP",
            _isOnCardFace: false,
            _detailMainTexts: new string[]{ "SKILL_DETAIL_FEAR_SS_STUN" },
            _detailIcons: new string[]{ "ico_SkillStop_SP" },
            _buffDetailFactory: (d) => new BuffDetailFactory_Simple(d)
        ),
        new Data // 35 恐怖 対アンサースキル
        (
            _iconInitType: Card.Buff.InitType.Default,
            _effectInitType: Card.Buff.InitType.SearchESResource,
            _buffIconAssetPath: new string[]{ BUFF_SINGLE_ICON_BASE_PREFAB_PATH },
            _buffIconImagePath: "ico_SkillStop_Answer",
            _isOnCardFace: false,
            _detailMainTexts: new string[]{ "SKILL_DETAIL_FEAR_AS_STUN" },
            _detailIcons: new string[]{ "ico_SkillStop_Answer" },
            _buffDetailFactory: (d) => new BuffDetailFactory_Simple(d)
        ),
        new Data // 36 対DEATHBREAKスキル攻撃力増加
        (
            _iconInitType: Card.Buff.InitType.Default,
            _effectInitType: Card.Buff.InitType.Default,
            _buffIconAssetPath: new string[]{ BUFF_SINGLE_ICON_BASE_PREFAB_PATH },
            _buffIconImagePath: "ico_as_atkup",
            _isOnCardFace: true,
            _detailMainTexts: new string[]{ "SKILL_ASDAMAGEENHANCE_DETIAL_TURN_RATE" },
            _detailIcons: new string[]{ "ico_as_atkup" },
            _buffDetailFactory: (d) => new BuffDetailFactory_ASDamageEnhance(d)
        ),
        new Data // 37 盗む(スペシャルスキル)
        (
            _buffIconImagePath: string.Empty,
            _isHideBuffDetail: true,
            _detailIcons: new string[]{ "ico_stolen_spskill" }
        ),
        DEFAULT_DATA, // 38 盗む(真なる魔専用タレント)
        new Data // 39 Awake専用 クリティカル発生率アップ
        (
            _iconInitType: Card.Buff.InitType.Default,
            _effectInitType: Card.Buff.InitType.Default,
            _buffIconAssetPath: new string[]{ BUFF_SINGLE_ICON_BASE_PREFAB_PATH },
            _buffIconImagePath: "icon_excalibur",
            _isOnCardFace: true,
            _detailMainTexts: new string[]{ "SKILL_DETAIL_CRITICAL_UP" },
            _detailIcons: new string[]{ "icon_excalibur" },
            _buffDetailFactory: (d) => new BuffDetailFactory_AwakeCriticalUp(d)
        ),
        new Data // 40 キル時攻撃力アップ(蝶の羽)
        (
            _iconInitType: Card.Buff.InitType.Default,
            _effectInitType: Card.Buff.InitType.Default,
            _buffIconAssetPath: new string[]{ BUFF_SINGLE_ICON_BASE_PREFAB_PATH },
            _buffIconImagePath: "icon_butterfly",
            _isOnCardFace: true,
            _detailMainTexts: new string[]{ "SKILL_DETIAL_TURN_VALUE" },
            _detailIcons: new string[]{ "icon_butterfly" },
            _buffDetailFactory: (d) => new BuffDetailFactory_KillEnemyAttackBoost(d)
        ),
        DEFAULT_DATA, // 41 リベリオン
        DEFAULT_DATA, // 42 狂化見切り者
        DEFAULT_DATA, // 43 聖剣(初代)
        DEFAULT_DATA, // 44 聖剣(Lv25 ソドムゴモラクラフト)
        DEFAULT_DATA, // 45 聖剣(Lv40 ゴモラ)
        DEFAULT_DATA, // 46 ゴモラの遺伝資料(黒翼のサリエル)
        DEFAULT_DATA, // 47 父の反逆(薔薇王)
        DEFAULT_DATA, // 48 ゾンビ
        DEFAULT_DATA, // 49 骸骨持ち
        DEFAULT_DATA, // 50 魔装
        DEFAULT_DATA, // 51 デス・トレード
        DEFAULT_DATA, // 52 闘神スタック Lv1
        DEFAULT_DATA, // 53 闘神スタック Lv2
        DEFAULT_DATA, // 54 闘神スタック Lv3
        DEFAULT_DATA, // 55 魔のルーレット 地(茸)
        DEFAULT_DATA, // 56 魔のルーレット 炎(ミミック)
        DEFAULT_DATA, // 57 魔のルーレット 風(硬貨)
        DEFAULT_DATA, // 58 魔のルーレット 水(歯車)
        DEFAULT_DATA, // 59 クエストカウンター
        DEFAULT_DATA, // 60 シミュレーターバトルカウンター
        DEFAULT_DATA, // 61 バトルシミュレーター用連撃数保持
        DEFAULT_DATA, // 62 バトルシミュレーター用全員でスキル発動保持
        DEFAULT_DATA, // 63 バトルシミュレーター用攻撃回数保持
    };
}
