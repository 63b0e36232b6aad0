/*
 * Holds one skill's master-data record as integer and string fields, together with enums that give
 * those integers meaning and static helpers that classify skills by them. json2Skill runs
 * json2SkillMini for the common fields, then reads extras that only load when condition is
 * non-zero. json2RaidSkill reads short keys in groups gated by version, and ToJson and ToRaidJson
 * write the matching key sets back out. The predicates cast the stored type or target to Type,
 * AwakeType or Target, so each enum member must keep its numeric position. Bundle-name helpers map
 * a type plus main and sub attribute to effect asset names, AddParam merges a repeated copy of a
 * skill, and Clone copies shallowly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// スキル
/// </summary>
public class SkillData : AbstractData
{
    //
    // 列挙型
    //

    /// <summary>
    /// スキルの種類
    /// <para>System_Data.json内に定義された種類がこちら。相互変換するのでここも同じように変更して下さい</para>
    /// </summary>
    // NOTE: 値が欠番ないように末尾に追加していくこと。
    public enum Type
    {
        /// <summary>回復</summary>
        Recover,
        /// <summary>攻撃</summary>
        Attack,
        /// <summary>ガード</summary>
        Guard,
        /// <summary>スキルなし</summary>
        None,
        /// <summary>解答</summary>
        Answer,
        /// <summary>自属性変色</summary>
        ChangeAttribute,
        /// <summary>ラッシュアタック</summary>
        RushAttack,
        /// <summary>ガンブルアタック</summary>
        GanbleAttack,
        /// <summary>パネルシャッフル</summary>
        ShufflePanel,
        /// <summary>割合ダメージ</summary>
        PercentageAttack,
        /// <summary>スロウリー</summary>
        Slowly,
        /// <summary>復帰</summary>
        Resurrection,
        /// <summary>属性クリティカル</summary>
        AttributeCritical,
        /// <summary>吸収</summary>
        Absorption,
        /// <summary>ピンチ時パワーアップ</summary>
        DyingPowerUp,
        /// <summary>コンボ数パワーアップ</summary>
        ComboPowerUp,
        /// <summary>攻撃力アップ</summary>
        AttackBoost,
        /// <summary>どっこいしょ</summary>
        Kerplunk,
        /// <summary>挑発</summary>
        Provocation,
        /// <summary>怒り</summary>
        Anger,
        /// <summary>デック属性パワーアップ</summary>
        DeckAttributePowerUp,
        /// <summary>毒化</summary>
        Poison,
        /// <summary>得意クエスト</summary>
        GoodGenre,
        /// <summary>ＨＰ減少アタック</summary>
        HPReduceAttack,
        /// <summary>クイズ属性判定</summary>
        QuizAttributeCount,
        /// <summary>コンボ数回復</summary>
        ComboRecover,
        /// <summary>好調</summary>
        GoodHealthPowerUp,
        /// <summary>夢のパネル</summary>
        BreedCritical,
        /// <summary>リジェネレーション</summary>
        Regeneration,
        /// <summary>メテオ</summary>
        Meteor,
        /// <summary>状態異常回復</summary>
        RecoverStatus,
        /// <summary>ヘイスト</summary>
        Haste,
        /// <summary>クイック</summary>
        Quick,
        /// <summary>種族攻撃力強化</summary>
        BreedAttackUp,
        /// <summary>種族ブースト</summary>
        BreedEnhance,
        /// <summary>パーティＨＰ減少アタック</summary>
        PartyHPReduceAttack,
        /// <summary>デック属性攻撃力強化</summary>
        DeckAttrAttackUp,
        /// <summary>デック属性ＨＰ強化</summary>
        DeckAttrHealthUp,
        /// <summary>パーティモーションフィールド</summary>
        PartyATFiled,
        /// <summary>解除</summary>
        Dispel,
        /// <summary>僅かな時間停める</summary>
        ExtendASInvokeTime,
        /// <summary>フィールド分岐</summary>
        SpecialPanel,
        /// <summary>クイズ複数解答</summary>
        QSMultiAnswer,
        /// <summary>クイズYESNO</summary>
        QSYesNo,
        /// <summary>種族回復</summary>
        BreedRecover,
        /// <summary>完全回復</summary>
        FullRecover,
        /// <summary>洞察の死</summary>
        RushAttack2,
        /// <summary>復活</summary>
        Reraise,
        /// <summary>２属性連撃</summary>
        TwoAttrAttack,
        /// <summary>２属性メテオ</summary>
        TwoAttrMeteor,
        /// <summary>２属性HPリデュース連撃</summary>
        TwoAttrHPReduceAttack,
        /// <summary>初撃を遅らす</summary>
        DelayAttack,
        /// <summary>行動をコピー</summary>
        CopyAction,
        /// <summary>強制解除発動</summary>
        BreakAttack,
        /// <summary>リフレクション系軽減</summary>
        Reflection,
        /// <summary>マジックパワーチャージ</summary>
        ChargeAndDelay,
        /// <summary>パワーアップ</summary>
        PowerUp,
        /// <summary>ステータス異常ガード</summary>
        StatusGuard,
        /// <summary>連鎖保護</summary>
        ChainProtection,
        /// <summary>属性ダメージ追加攻撃</summary>
        EffectiveAttack,
        /// <summary>指定属性パネル変異</summary>
        AttrShufflePanel,
        /// <summary>夢パネル量変動</summary>
        BreedCriticalExt,
        /// <summary>スペルガード</summary>
        AsGuard,
        /// <summary>リバウンド攻撃</summary>
        ReboundAttack,
        /// <summary>デスウォーラント</summary>
        DeathWarrant,
        /// <summary>属性攻撃力アップ</summary>
        AttributeAttackUp,
        /// <summary>属性強化</summary>
        AttributeEnhance,
        /// <summary>下降チェインスラッシュ</summary>
        ChainSlash,
        /// <summary>おかしな世界</summary>
        FLDAttack,
        /// <summary>狂戦士</summary>
        Berserk,
        /// <summary>愛情</summary>
        SpSupport,
        /// <summary>究極魔法</summary>
        Ultimate,
        /// <summary>ウィーケンアタック</summary>
        WeakenAttack,
        /// <summary>スペル全体攻撃</summary>
        ASAttackAll,
        /// <summary>軽減無視リバウンド攻撃</summary>
        ReduceReboundAttack,
        /// <summary>絶対ガード</summary>
        AbsoluteGuard,
        /// <summary>スペル行動コピー</summary>
        ASCopyAction,
        /// <summary>特殊スキルランダム発動</summary>
        SPRandomInvoke,
        /// <summary>タイムボム</summary>
        TimeBom,
        /// <summary>再登録してはいけない</summary>
        SubAttrAttackBoost,
        /// <summary>再登録してはいけない</summary>
        BreedAttackBoost,
        /// <summary>ぐんぐん上昇する攻撃</summary>
        GrowAttack,
        /// <summary>クイズが得意</summary>
        QuizAttack,
        /// <summary>自属性コンボ数回復</summary>
        SubAttrRecover,
        /// <summary>デッキ属性連撃</summary>
        DeckAttrAttack,
        /// <summary>自属性以外から攻撃</summary>
        NonAttrAttack,
        /// <summary>特殊スキルの属性除外チェインスラッシュ</summary>
        SupporterNonAttrChainSlash,
        /// <summary>特殊スキルのギャンブルクリティカル</summary>
        GambleCritical,
        /// <summary>属性単一ギャンブル</summary>
        SingleAttrPowerUp,
        /// <summary>分裂</summary>
        SplitAttack,
        /// <summary>貯める</summary>
        Stock,
        /// <summary>アスペル複数分裂</summary>
        ASAttackAllSplit,
        /// <summary>とどめ特化</summary>
        ChainEnhance,
        /// <summary>バーストアタック</summary>
        BurstAttack,
        /// <summary>オールチェインスラッシュ</summary>
        ChainSlashAll,
        /// <summary>行動反射</summary>
        ActionReflection,
        /// <summary>特殊スキルミーティング</summary>
        QuizMeteor,
        /// <summary>複数回解答</summary>
        MultipleQuiz,
        /// <summary>モラールエンハンス</summary>
        MoraleEnhance,
        /// <summary>デックサブ属性アタック</summary>
        DeckSubAttrAttack,
        /// <summary>マルチ属性ガンブル</summary>
        MultiAttrPowerUp,
        /// <summary>ASスキルによるダメージ強化</summary>
        ASDamageEnhance,
        /// <summary>統一攻撃</summary>
        UnifiedAttack,
        /// <summary>蓄積攻撃</summary>
        DamageAccumulationAttack,
        /// <summary>回復蓄積攻撃</summary>
        RecoverAccumulationAttack,
        /// <summary>防御貫通攻撃</summary>
        GuardIgnoreAttack,
        /// <summary>特殊パネル変化（統一か種族か…）</summary>
        UnifiedSpecialPanel,
        /// <summary>捕食攻撃</summary>
        PredationAttack,
        /// <summary>全体攻撃＋回復</summary>
        AttackAllOfEnemyAndPlayer,
        /// <summary>単一属性分岐追加</summary>
        SingleAttrSpecialPanel,
        /// <summary>マルチ属性分岐追加</summary>
        MultiAttrSpecialPanel,
        /// <summary>単一属性の狂戦士</summary>
        SingleAttrBerserk,
        /// <summary>絶対防御貫通攻撃</summary>
        AbsoluteDefenseIgnoreAttack,
        /// <summary>特殊スキル属性関係なし連撃</summary>
        SupporterNonAttrAttack,
        /// <summary>特殊メテオ</summary>
        SupporterMeteor,
        /// <summary>特殊ブレイクアタック</summary>
        SupporterBreakAttack,
        /// <summary>行動停止</summary>
        CountStop,
        /// <summary>敵増援・パニック</summary>
        SupporterAddEnemyHaganPanic,
        ///<summary>パネル爆弾</summary>
        PanelBomber,
        // 119
        BLANK119,
        // 120
        BLANK120,
        // 121
        BLANK121,
        // 122
        BLANK122,
        // 123
        BLANK123,
        // 124
        BLANK124,
        // 125
        BLANK125,
        // 126
        BLANK126,
        // 127
        BLANK127,
        // 128
        /// <summary>スキルの種類の最大値。</summary>
        Max,
        /// <summary>
        /// Invalid is pinned to 129 explicitly. Counting from Recover = 0, PanelBomber is 118, and
        /// the BLANK119 to BLANK127 placeholders fill 119 to 127, so Max lands on 128. Every later
        /// member follows 129, which makes CrystalUp 130 through CollectTreasureUseSkill 135.
        /// COPY_MAGIC is an alias that carries CopyAction's value 52, so one switch cannot list
        /// both. The type field is stored as a raw int and cast to this enum, so inserting a member
        /// before the end renumbers every code after it.
        /// </summary>
        Invalid = 129,
        /// <summary>クリスタル付与(param～param3 が超覚醒のHP・攻撃・防御の強化枠)</summary>
        CrystalUp,
        /// <summary>超覚醒付与: HP上限継続</summary>
        HPUpperContinuous,
        /// <summary>超覚醒付与: HP上限継続2</summary>
        HPUpperContinuous2,
        /// <summary>超覚醒付与: 第二覚醒スキル</summary>
        SecondAwakeSkill,
        /// <summary>ヘイスト(チャージ済み)</summary>
        HasteCharged,
        /// <summary>宝集め: 集めた値でダメージ(援軍スキル)</summary>
        CollectTreasureUseSkill,
        /// <summary>行動をコピー (CopyAction の別名)</summary>
        COPY_MAGIC = CopyAction
    }

    /// <summary>
    /// SchoolLifeなどで覚醒・クリアのスキルのタイプ
    /// </summary>
    // NOTE: 値が欠番ないように末尾に追加していくこと。
    public enum AwakeType
    {
        /// <summary>攻撃力強化</summary>
        AttackUp,
        /// <summary>HP強化</summary>
        HealthUp,
        /// <summary>コスト軽減</summary>
        CostReduce,
        /// <summary>魔法力強化</summary>
        SkillBoost,
        /// <summary>パネル色変更</summary>
        PanelColor,
        /// <summary>ガッツ</summary>
        Guts,
        /// <summary>ガード</summary>
        Guard,
        /// <summary>パーティ攻撃力強化</summary>
        PartyAttackUp,
        /// <summary>パーティHP強化</summary>
        PartyHealthUp,
        /// <summary>戦闘後回復</summary>
        RecoverHpAfterBattle,
        /// <summary>ゴールド増加</summary>
        GoldUp,
        /// <summary>経験値増加</summary>
        ExpUp,
        /// <summary>種族攻撃力強化</summary>
        BreedAttackUp,
        /// <summary>種族HP強化</summary>
        BreedHealthUp,
        /// <summary>デッキ属性攻撃力強化</summary>
        DeckAttrAttackUp,
        /// <summary>デッキ属性HP強化</summary>
        DeckAttrHealthUp,
        /// <summary>デッキ数攻撃力強化</summary>
        DeckNumAttackUp,
        /// <summary>デッキ数HP強化</summary>
        DeckNumHealthUp,
        /// <summary>状態異常ガード</summary>
        StatusGuard,
        /// <summary>確率ドロップ</summary>
        DropUp,
        /// <summary>分析</summary>
        Analyze,
        /// <summary>属性ガード</summary>
        BreedGuard,
        /// <summary>アスペルスキルブースト</summary>
        SSParamUp,
        /// <summary>チェンスキルブースト</summary>
        ASParamUp,
        /// <summary>スキル確率アップ</summary>
        SkillUp,
        /// <summary>属性パネル色と属性の変色設定</summary>
        ParamChange,
        /// <summary>属性パネル色と属性のプラス攻撃</summary>
        SubAttrAttackUp,
        /// <summary>属性パネル色と属性のプラスHP</summary>
        SubAttrHealthUp,
        /// <summary>クイズ得意分野</summary>
        QuizGenre,
        /// <summary>クイズ得意難易度</summary>
        QuizDifficulty,
        /// <summary>レジェンド：攻撃力アップ＆リカバー</summary>
        LegendAttackUpRecover,
        /// <summary>レジェンド：ダメージブロック</summary>
        LegendDamageBlock,
        /// <summary>レジェンド：HP減少率で攻撃力アップ</summary>
        LegendHpReduseAttackUp,
        /// <summary>レジェンド：ディレイスキル</summary>
        LegendDelay,
        /// <summary>退散させる</summary>
        Escape,
        /// <summary>ダメージアップ＆HP減少</summary>
        DamageUpAndHpDown,
        /// <summary>スペル発動ターン短縮</summary>
        SSTurnShorten,
        /// <summary>特殊スキルのパラメータアップ</summary>
        SPSupportParamUp,
        /// <summary>HP減少＆消費MP軽減（バンビ）</summary>
        HpDownCostReduce,
        /// <summary>攻撃力減少＆特定属性ドロップ増加（タイデリモール）</summary>
        AtkDownDropUp,
        /// <summary>属性毎の特殊スキルのパラメータアップ</summary>
        SPSupportParamUp2,
        /// <summary>特殊スキルを発動させない</summary>
        GuardSkillDischarge,
        /// <summary>連鎖protection</summary>
        ChainProtection,
        /// <summary>分析増加</summary>
        Analyze2,
        /// <summary>レジェンド：連鎖ガード確率操作後に攻防ターン数固定＆連鎖ガードに攻防30ターンのリジェネ付与</summary>
        LegendGringlard,
        /// <summary>レジェンド：クエスト終了後にランダムで５ターンの状態異常・無効効果付与</summary>
        LegendAcacia,
        /// <summary>レジェンド：最大HP以上のダメージを受けた時に予め決められた属性を右パネルに生成しそのターンは連鎖保護貫通＆毒を受けない</summary>
        LegendIgunima,
        /// <summary>レジェンド：クエストスタート毎に状態確認をし、付与されていた場合ランダム＋プラス攻撃</summary>
        LegendEclair,
        /// <summary>アスペル発動可能ターンを伸ばす</summary>
        ExtendASInvokeTime,
        /// <summary>連鎖時、有利属性があった場合のみパネルブースト</summary>
        ChainBoost,
        /// <summary>出場メンバの種族で戦闘後回復</summary>
        RecoverHpAfterBattleByGroup,
        /// <summary>レジェンドドラゴンモード</summary>
        LegendDragonMode,
        /// <summary>クイズ成功時にターン消費してから（ドラゴン呼び）PT全体の攻撃力ダウン</summary>
        QuizDifficultyAndPartyAtkDown,
        /// <summary>クエスト開始時のドラゴン呼びエフェクト</summary>
        QuestStartDragonEffect,
        /// <summary>クイズ成功時、クイズ難易度上げ、経験値アップ</summary>
        QuizDifficultyUpAndExpUp,
        /// <summary>クライアント用スキルブースト</summary>
        ClientSkillBoost,
        /// <summary>レジェンド始まり</summary>
        LegendStart,
        /// <summary>(新)属性毎の攻撃力アップ</summary>
        SubAttrAttackUp2,
        /// <summary>(新)属性毎の体力アップ</summary>
        SubAttrHealthUp2,
        /// <summary>分析増加</summary>
        Analyze3,
        /// <summary>演奏実行したキャラクターがクエスト終了後HPが回復</summary>
        LegendMusicRecoverHpAfterBattle,
        /// <summary>グループ別の攻撃力アップ</summary>
        AttackUpByGroup,
        /// <summary>グループ別の体力アップ</summary>
        HealthUpByGroup,
        /// <summary>攻撃力アップ＆リカバー＋ダメージブロック</summary>
        LegendAtkUpRecoverDamageBlock,
        /// <summary>攻撃力アップ＆パッシブダメージアップ＋ダメージブロック</summary>
        LegendAtkUpPassiveDmgUpDmgBlck,
        /// <summary>デスウォーラント固定＆属性毎追加攻撃力アップ</summary>
        LegendDeathWarrant,
        /// <summary>(新幽体)属性毎の攻撃力アップ＋1パネルにつき+1</summary>
        SubAttrHpAtkUp2,
        /// <summary>幽体以外にいる時、その他のメンバー分HP以下のダメージを無効化する効果を付与</summary>
        LegendSpiritRefuge,
        /// <summary>レアリーレジェンドモード</summary>
        RarelyLegendMode,
        /// <summary>スペル発動ターン短縮(短縮できる発動タイミングを制限)</summary>
        ChargeTurnShorten,
        /// <summary>レジェンド：ガードモード</summary>
        GateDefenders,
        /// <summary>施設専用覚醒スキル</summary>
        FacilityUnknownAwake,
        /// <summary>分析増加</summary>
        Analyze4,
        /// <summary>種族HP＆ＡＴＫアップ</summary>
        BreedHpAtkUp,
        /// <summary>単一の種族に強いプラス</summary>
        SingleBreedPowerUp,
        /// <summary>戦闘終了後の経験値を0に</summary>
        ExpZero,
        /// <summary>攻撃力をダメージ減算に返還</summary>
        ExchangeAtkToHP,
        /// <summary>体力ダウン</summary>
        HealthDown,
        /// <summary>ランダムでいずれか2つのステータスブースト(0.85～1.75の範囲で)※バフ値を初期化しない</summary>
        GuardBuffFromCurse,
        /// <summary>分析専用(敵が怒り状態の時に分析不可になる)</summary>
        AnalyzeAngry,
        /// <summary>イベント専用覚醒スキル</summary>
        ExAwakeSupporter,
        /// <summary>GET経験値量、ゴールド獲得量増加</summary>
        GoldUpAndExpUp,
        /// <summary>ミスしてもクイズポインタを進める</summary>
        RewindQuiz,
        /// <summary>3属性パネル数によってダメージ増加</summary>
        ThreeAttrPanelDamageUp,
        /// <summary>クエスト開始時のレジェンドクリティカルアップ効果</summary>
        LegendCriticalUp,
        /// <summary>敵を倒した時にHPを回復させる</summary>
        KillEnemyRecover,
        /// <summary>敵を倒した時にダメージ増加を付与</summary>
        KillEnemyDamageEnhance,
        /// <summary>敵を倒した時に連続攻撃回数を維持する</summary>
        KillEnemyChainProtection,
        /// <summary>敵を倒した時にパネルブーストを付与</summary>
        KillEnemyChainBoost,
        /// <summary>敵を倒した時にHPを減らす</summary>
        KillEnemyHPReduce,
        /// <summary>
        /// BLANK90 through BLANK127 reserve positions. KillEnemyHPReduce is 89, so each
        /// placeholder's number equals its implicit value. That puts EX_AWAKE on 128 and
        /// ChargeBoostTo on 129. Deleting or reordering a placeholder would move those two codes
        /// away from the integers already stored in type.
        /// </summary>
        BLANK90,
        BLANK91,
        BLANK92,
        BLANK93,
        BLANK94,
        BLANK95,
        BLANK96,
        BLANK97,
        BLANK98,
        BLANK99,
        BLANK100,
        BLANK101,
        BLANK102,
        BLANK103,
        BLANK104,
        BLANK105,
        BLANK106,
        BLANK107,
        BLANK108,
        BLANK109,
        BLANK110,
        BLANK111,
        BLANK112,
        BLANK113,
        BLANK114,
        BLANK115,
        BLANK116,
        BLANK117,
        BLANK118,
        BLANK119,
        BLANK120,
        BLANK121,
        BLANK122,
        BLANK123,
        BLANK124,
        BLANK125,
        BLANK126,
        /// <summary>
        /// BLANK127 is the last reserved slot, at 127. A new awake type that takes one of these
        /// positions has to replace a placeholder rather than be inserted, so that EX_AWAKE and
        /// ChargeBoostTo keep their numbers.
        /// </summary>
        BLANK127,
        /// <summary>EX覚醒</summary>
        EX_AWAKE,
        /// <summary>チャージブースト</summary>
        ChargeBoostTo
    }

    /// <summary>
    /// 効果値(param)のビット
    /// </summary>
    public enum Param
    {
        /// <summary>ディスペル効果</summary>
        EFFECT_DISPEL = 0,
    }

    /// <summary>
    /// 効果値の種類 (ダメージは攻撃力に対する割合)
    /// </summary>
    public enum PARAM_TYPE
    {
        /// <summary>
        /// Damage takes the class constant PARAM_PERCENT, so its value is 1. That is the same
        /// number as ParamType.PARAM_TYPE_RATIO and VALUE_TYPE.PERCENT, so a paramType of 1
        /// compares equal against any of them.
        /// </summary>
        Damage = PARAM_PERCENT,
    }

    /// <summary>
    /// 効果値の種類
    /// </summary>
    public enum ParamType
    {
        /// <summary>割合(%)</summary>
        PARAM_TYPE_RATIO = 1,
        /// <summary>数値</summary>
        AbsoluteValue = 2,
    }

    /// <summary>
    /// Values are positional: Default 0, Advanced 1, Exceed 2.
    /// </summary>
    public enum AwakeCategory
    {
        /// <summary>通常覚醒</summary>
        Default = 0,
        /// <summary>アドバンス覚醒</summary>
        Advanced,
        /// <summary>イクシード覚醒</summary>
        Exceed,
    }

    /// <summary>チャージターンを一人に与えるか全体に与えるか</summary>
    public enum ChargeTarget
    {
        /// <summary>
        /// UNDEFINED sits at -1, below the two real choices, so a non-negative check separates it
        /// from One and All.
        /// </summary>
        UNDEFINED = -1,
        /// <summary>
        /// json2Skill stores 0 (One) when chargeTurnTarget is missing, and DEFAULT_CHARGE_TARGET
        /// feeds the same value into uiChargeTarget.
        /// </summary>
        One = 0,
        /// <summary>
        /// All follows at 1.
        /// </summary>
        All
    }

    /// <summary>スキル[MMM2-674]</summary>
    public enum SkillType
    {
        /// <summary>
        /// 0 means no skill type. MakeTargetSkillTypeArray turns entries it cannot parse into -1,
        /// not 0, so ContainsSkillType(0) does not match them.
        /// </summary>
        None = 0,

        //スペルスキル
        ASAtk = 1, // 攻撃
        /// <summary>
        /// Spell codes occupy 1 to 4. ContainsSkillType compares these raw numbers against the
        /// parsed targetSkillTypes array.
        /// </summary>
        ASDef = 2, // 防御
        ASRec = 3, // 回復
        ASSup = 4, // サポート

        //協力スペルスキル
        SSAtk = 10001, // 攻撃
        /// <summary>
        /// Cooperative codes sit exactly 10000 above the matching spell codes, for example SSDef
        /// 10002 against ASDef 2, so the number alone shows which family a code belongs to.
        /// </summary>
        SSDef = 10002, // 防御
        SSRec = 10003, // 回復
        SSSup = 10004, // サポート
        /// <summary>
        /// SSPan at 10005 has no spell counterpart at 5.
        /// </summary>
        SSPan = 10005, // パネル変化
    }

    /// <summary>特殊スキル反射の種類</summary>
    /// <see cref="SkillData.Type.ActionReflection"/>
    public enum SpecialSkillReflectionType
    {
        /// <summary>通常攻撃＋スキルカウンター</summary>
        AttackAndSkillCounter,

        /// <summary>通常攻撃カウンター</summary>
        AttackCounter,

        /// <summary>スキルカウンター</summary>
        SkillCounter,

        /// <summary>行動カウンター</summary>
        ActionCounter
    }

    /// <summary>
    /// These are the codes held by the target field. The IsTarget* helpers and IsSkillTargetOwn
    /// compare the raw int against them.
    /// </summary>
    public enum Target
    {
        UNDEFINED = -1,
        /// <summary>
        /// json2SkillMini also gives target the value 0 when the key is absent. Such a skill
        /// therefore passes IsTargetOwn, and it passes IsSkillTargetOwn if its type is one of those
        /// listed there.
        /// </summary>
        Own = 0,
        Party = 1,
        /// <summary>
        /// From Party = 1 the rest count on: One is 2, All is 3, PartyMemberSingle is 4, and so on
        /// up to SelectEnemies at 10.
        /// </summary>
        One,
        All,
        PartyMemberSingle, // パーティメンバー単体
        PartyMemberDouble, // パーティメンバー２体
        PartyMemberTriple, // パーティメンバー３体
        PartyMemberQuad, // パーティメンバー４体
        PartyMemberLeftRight, // パーティメンバー左右
        AllEnemyAndParty,
        SelectEnemies,
        /// <summary>
        /// Max is 11, one past SelectEnemies, so it equals the number of real targets from Own
        /// upward.
        /// </summary>
        Max
    }

    /// <summary>
    /// These are the codes held by the condition field. json2Skill reads the Sub, Ext, through and
    /// charge variants only when condition is non-zero.
    /// </summary>
    public enum Condition
    {
        /// <summary>
        /// A missing condition key also reads as 0, which switches off the extra parse in
        /// json2Skill.
        /// </summary>
        None = 0,
        HPUpper,
        HPLower,
        PanelColor,
        SameAttrUpper,
        SameAttrLower,
        IsLeader,
        /// <summary>
        /// UsageCount is 7 by position, and the Ex variants start at 8 with HPUpperEx.
        /// </summary>
        UsageCount, //スキル上限
        HPUpperEx,
        HPLowerEx,
        PanelColorEx,
        NumChainEx,
        IsLeaderEx,
        UseChain,
        AddChain,
        IsBadStatus,
        AnswerTime,
        CorrectRate,
        LegendCountRate,
        SSQuizAnswerTime, //SS回答時間
        SingleAttrCountRate,
        IsFinalAttack, // 最後の攻撃か
        DeckAttrCountRate,
        MainSubAttrMatchCountRate,
        /// <summary>
        /// DefeatEnemyCount is 24, the last code. Stored conditions are positional, so new codes
        /// must go after it.
        /// </summary>
        DefeatEnemyCount, // スペシャルスキルで倒した敵の数
    }

    /// <summary>
    /// These values equal the PARAM_PERCENT and PARAM_VALUE constants numerically.
    /// </summary>
    public enum VALUE_TYPE
    {
        /// <summary>
        /// -1 keeps an invalid marker outside the range of real values.
        /// </summary>
        INVALID = -1,
        /// <summary>
        /// PERCENT is 1, equal to PARAM_PERCENT and ParamType.PARAM_TYPE_RATIO.
        /// </summary>
        PERCENT = 1,
        /// <summary>
        /// VALUE follows at 2, equal to PARAM_VALUE and ParamType.AbsoluteValue.
        /// </summary>
        VALUE,
        /// <summary>
        /// MAX is 3, one past VALUE.
        /// </summary>
        MAX,
    }

    /// <summary>
    /// These are the codes held by throughType, throughTypeSub and throughTypeExt.
    /// </summary>
    public enum ThroughType
    {
        /// <summary>
        /// HasThroughSkill and GetThroughType test each slot against 0, and a missing JSON key also
        /// yields 0.
        /// </summary>
        None = 0,
        /// <summary>
        /// SkillCounter is 1, the only code that GetThroughBreakBundleName maps to a bundle name.
        /// </summary>
        SkillCounter, //スキルカウンター貫通
    }

    /// <summary>ダメージ減衰ムーブ</summary>
    public enum TargetDamping
    {
        /// <summary>対象数に達する</summary>
        TargetCount = 0,
        /// <summary>対象数に達しない</summary>
        None,
    }

    //
    // クラスメンバ定数
    //

    public const int PARAM_PERCENT = 1;
    /// <summary>
    /// PARAM_VALUE is 2, matching ParamType.AbsoluteValue and VALUE_TYPE.VALUE.
    /// </summary>
    public const int PARAM_VALUE = 2;
    /// <summary>
    /// IsChargeSkill requires a strictly positive turn count. This negative marker therefore does
    /// not count: a chargeTurn of -1 with every other charge field at 0 returns false.
    /// </summary>
    public const int ENDLESS_TURN = -1; //永久チャージターン
    /// <summary>
    /// ENEMY_OWNER_TURN is -2, also below zero, so IsChargeSkill ignores it in the same way.
    /// </summary>
    public const int ENEMY_OWNER_TURN = -2; //敵番消費チャージターン

    //
    // 静的メンバ変数
    //

    public static readonly string KEY_ID = "id";
    /// <summary>
    /// The KEY_* strings are the full field names that json2Skill and json2SkillMini read and
    /// ToJson writes. The raid pair uses separate short names written inline.
    /// </summary>
    public static readonly string KEY_NAME = "name";
    public static readonly string KEY_TYPE = "type";
    public static readonly string KEY_TARGET = "target";
    public static readonly string KEY_ATTR_F = "attrFire";
    public static readonly string KEY_ATTR_W = "attrWater";
    public static readonly string KEY_ATTR_T = "attrThunder";
    public static readonly string KEY_ATTR_D = "attrDark";
    public static readonly string KEY_ATTR_L = "attrLight";
    public static readonly string KEY_RATIO_TYPE = "ratioType";
    public static readonly string KEY_RATIO_VALUE = "ratioValue";
    public static readonly string KEY_TIMING = "timing";
    public static readonly string KEY_INFO = "info";
    /// <summary>
    /// json2SkillMini reads minVersion but ToJson does not write it, so a record written by ToJson
    /// and parsed again comes back with minVersion 0.
    /// </summary>
    public static readonly string KEY_MIN_VER = "minVersion";
    /// <summary>
    /// The value is read as an integer and compared to 1, so only 1 marks the skill unique and any
    /// other value, 2 included, does not. ToJson writes back 1 or 0.
    /// </summary>
    public static readonly string KEY_IS_UNIQ = "isUnique";
    public static readonly string KEY_RATIO_VAL_2 = "ratioValue2";
    public static readonly string KEY_RATIO_VAL_3 = "ratioValue3";
    public static readonly string KEY_RATIO_VAL_4 = "ratioValue4";
    public static readonly string KEY_RATIO_VAL_5 = "ratioValue5";
    public static readonly string KEY_RATIO_VAL_6 = "ratioValue6";
    public static readonly string KEY_RATIO_VAL_7 = "ratioValue7";
    public static readonly string KEY_CORRECT_COUNT = "correctCount";
    public static readonly string KEY_CONDITION = "condition";
    public static readonly string KEY_CONDITION_VAL = "conditionValue";
    public static readonly string KEY_CONDITION_VAL2 = "conditionValue2";
    public static readonly string KEY_CONDITION_VAL3 = "conditionValue3";
    /// <summary>
    /// The value is a comma-separated string of breed numbers, which MakeBreedList parses.
    /// </summary>
    public static readonly string KEY_BREED = "breeds";
    public static readonly string KEY_COST = "cost";
    /// <summary>
    /// This value is also a comma-separated string. MakeTargetSkillTypeArray parses it into
    /// SkillType codes.
    /// </summary>
    public static readonly string KEY_TARGET_SKILL_TYPES = "targetSkillTypes";
    /// <summary>
    /// json2SkillMini reads this key with astVerId's current value as the default, so a missing key
    /// leaves astVerId unchanged.
    /// </summary>
    public static readonly string KEY_ASSET_VER_ID = "astVerId";
    public static readonly string KEY_ABSORP = "absorptionRatio";
    public static readonly string KEY_RATIO_VAL_SUB = "ratioValueSub";
    public static readonly string KEY_RATIO_VAL_SUB_2 = "ratioValueSub2";
    public static readonly string KEY_RATIO_VAL_SUB_3 = "ratioValueSub3";
    public static readonly string KEY_RATIO_VAL_SUB_4 = "ratioValueSub4";
    public static readonly string KEY_RATIO_VAL_SUB_5 = "ratioValueSub5";
    public static readonly string KEY_RATIO_VAL_SUB_6 = "ratioValueSub6";
    public static readonly string KEY_RATIO_VAL_SUB_7 = "ratioValueSub7";
    public static readonly string KEY_RATIO_VAL_EXT = "ratioValueExt";
    public static readonly string KEY_RATIO_VAL_EXT_2 = "ratioValueExt2";
    public static readonly string KEY_RATIO_VAL_EXT_3 = "ratioValueExt3";
    public static readonly string KEY_RATIO_VAL_EXT_4 = "ratioValueExt4";
    public static readonly string KEY_RATIO_VAL_EXT_5 = "ratioValueExt5";
    public static readonly string KEY_RATIO_VAL_EXT_6 = "ratioValueExt6";
    public static readonly string KEY_RATIO_VAL_EXT_7 = "ratioValueExt7";
    public static readonly string KEY_THROUGH_TYPE = "throughType";
    public static readonly string KEY_THROUGH_TYPE_SUB = "throughTypeSub";
    public static readonly string KEY_THROUGH_TYPE_EXT = "throughTypeExt";
    /// <summary>
    /// json2Skill reads chargeTurn for every record, but reads chargeTurnSub and chargeTurnExt only
    /// when condition is non-zero.
    /// </summary>
    public static readonly string KEY_CHARGE_TURN = "chargeTurn";
    public static readonly string KEY_CHARGE_TURN_SUB = "chargeTurnSub";
    public static readonly string KEY_CHARGE_TURN_EXT = "chargeTurnExt";
    public static readonly string KEY_CHARGE_TURN_TARGET = "chargeTurnTarget";
    /// <summary>
    /// Only json2SkillMini reads these two keys; neither writer emits them.
    /// </summary>
    public static readonly string KEY_UI_CHARGE_TURN = "chrgTrn";
    public static readonly string KEY_UI_CHARGE_TURN_TARGET = "chrgTrgt";

    public static readonly string ANSWERSKILL_JSON = "AnswerSkill";
    public static readonly string ANSWERSKILLS_JSON = "AsList";
    public static readonly string ADVANCEDANSWERSKILL_JSON = "AdvAS";
    public static readonly string SPECIALSKILL_JSON = "SpecialSkill";
    public static readonly string ADVANCEDSPECIALSKILL_JSON = "AdvSS";
    public static readonly string ADVANCEDSTATUSSKILLS_JSON = "AdvSts";
    public static readonly string AWAKESKILLS_JSON = "AwakeSkills";
    public static readonly string EXCEEDAWAKESKILLS_JSON = "eas";

    /// <summary>
    /// The value is a JSON array of numbers rather than a comma string, and its elements are
    /// appended to skillCategory one by one.
    /// </summary>
    public static readonly string SKILL_CATEGORY = "categoryIdList";

    /// <summary>SkillChainから使用分のチャージ消費Turn</summary>
    public static readonly string KEY_USE_SLOT      = "useSlot";
    /// <summary>
    /// カード覚醒スキルの装備カードのID
    /// </summary>
    public static readonly string KEY_EX_AWAKE_EQUIP_CARD_ID     = "cid";
    /// <summary>
    /// カード覚醒スキルの装備カードの名称
    /// </summary>
    public static readonly string KEY_EX_AWAKE_EQUIP_CARD_NAME   = "cName";
    /// <summary>
    /// カード覚醒スキルの発動時に置き換えの対象となるサポーター
    /// </summary>
    public static readonly string KEY_EX_AWAKE_SUPPORTER         = "extAwakeSupporter";

    /// <summary>FE用チャージターン対象の既定値</summary>
    public int DEFAULT_CHARGE_TARGET = (int)ChargeTarget.One;

    /// <summary>id</summary>
    public int id;

    /// <summary>名前</summary>
    public string name;

    /// <summary>スキル種別</summary>
    public int type;

    /// <summary>対象</summary>
    public int target;

    //攻撃色
    public int fire;
    /// <summary>
    /// Each attribute field acts as a flag. MakeAttributeBit shifts it into its own bit,
    /// IsContainsTargetAttr needs it to equal exactly 1, and SetupAttributeBySkillData accepts any
    /// non-zero value.
    /// </summary>
    public int water;
    public int thunder;
    public int dark;
    public int light;

    //発動タイミング
    public XorInt timing = new XorInt();

    //効果タイプ
    public int paramType;
    /// <summary>効果値（Param2以降の追加効果もある。今後も追加される事も有りうる。）</summary>
    public int param;
    /// <summary>
    /// AddParam sums param2 through param7. In json2RaidSkill param7 is read unconditionally at the
    /// end, while the others are gated by version.
    /// </summary>
    public int param2;
    public int param3;
    public int param4;
    public int param5;
    public int param6;
    public int param7;
    /// <summary>
    /// json2Skill loads the paramSub and paramExt groups only when condition is non-zero, and
    /// AddParam never merges them. CalcSkillHpParam weighs paramSub against param.
    /// </summary>
    public int paramSub;
    public int paramSub2;
    public int paramSub3;
    public int paramSub4;
    public int paramSub5;
    public int paramSub6;
    public int paramSub7;
    /// <summary>
    /// The Ext group shares the Sub group's condition gate in json2Skill and its version 168 gate
    /// in json2RaidSkill.
    /// </summary>
    public int paramExt;
    public int paramExt2;
    public int paramExt3;
    public int paramExt4;
    public int paramExt5;
    public int paramExt6;
    public int paramExt7;

    /// <summary>貫通タイプ</summary>
    public int resultThroughType;
    /// <summary>貫通タイプ</summary>
    public int throughType;
    /// <summary>貫通タイプサブ</summary>
    public int throughTypeSub;
    /// <summary>貫通タイプ拡張</summary>
    public int throughTypeExt;
    /// <summary>チャージターン</summary>
    public int chargeTurn;
    /// <summary>チャージターンサブ</summary>
    public int chargeTurnSub;
    /// <summary>チャージターン拡張</summary>
    public int chargeTurnExt;
    /// <summary>チャージターン対象</summary>
    public int chargeTarget;
    /// <summary>FE用チャージターン</summary>
    public int uiChargeTurn;
    /// <summary>FE用チャージターン対象</summary>
    public int uiChargeTarget;

    /// <summary>吸収率(HP回復力)</summary>
    public int absorptionRatio;

    /// <summary>連続にできる回数</summary>
    public int comboNum;

    /// <summary>スキルの発動条件</summary>
    public int condition;
    /// <summary>スキルの発動条件の補助パラメータ</summary>
    public int conditionParam;
    /// <summary>
    /// In json2RaidSkill conditionParam2 and conditionParam3 are read only from version 317 up,
    /// while conditionParam is read from 155.
    /// </summary>
    public int conditionParam2;
    public int conditionParam3;

    /// <summary>説明テキスト</summary>
    public string text;

    /// <summary>有利になる種族番号の配列</summary>
    public int[] breeds;
    /// <summary>
    /// This is the raw string behind breeds. Both writers emit this text instead of rejoining the
    /// array, and it stays empty if no breed key was ever parsed.
    /// </summary>
    public string breedsText = string.Empty;

    //MMM2-1037
    public int cost;

    // MMM2-674
    public int[] targetSkillTypes;
    /// <summary>
    /// This is the raw string behind targetSkillTypes. Neither ToJson nor ToRaidJson writes it.
    /// </summary>
    public string targetSkillTypesText = string.Empty;

    /// <summary>アセットバージョンID</summary>
    public int astVerId;

    /// <summary>必要バージョンID</summary>
    public int minVersion;

    /// <summary>
    /// json2SkillMini only appends to this list and never clears it, so parsing two records into
    /// the same instance stacks both category lists.
    /// </summary>
    public List<int> skillCategory = new List<int>();

    //MMM2-2902 スキル内容更新条件追加 Idle下準備
    public bool m_isUniqueSkill = false;

    /// <summary>スキル消費するスロット</summary>
    private int m_useSlot = 1;
    /// <summary>
    /// The slot count starts at 1 and keeps its current value when useSlot is absent from the JSON.
    /// </summary>
    public int UseSlot => m_useSlot;


    /// <summary>
    /// カード覚醒スキルの装備カードのID
    /// </summary>
    private int m_exAwakeEquipCardId;
    /// <summary>
    /// The id stays 0 until ParseExAwakeEquipCardId parses a non-empty string; an unparsable string
    /// also leaves it 0.
    /// </summary>
    public int ExAwakeEquipCardId => m_exAwakeEquipCardId;

    /// <summary>
    /// カード覚醒スキルの装備カードの名称
    /// </summary>
    private string m_exAwakeEquipCardName = string.Empty;
    /// <summary>
    /// The name stays empty when its key is missing or blank.
    /// </summary>
    public string ExAwakeEquipCardName => m_exAwakeEquipCardName;

    /// <summary>
    /// カード覚醒スキルの発動時に置き換えの対象となるサポーター
    /// </summary>
    private string m_exAwakeSupporterAssetModelName = string.Empty;
    /// <summary>
    /// The value comes from the "ma" key of the nested supporter object.
    /// </summary>
    public string ExAwakeSupporterAssetModelName => m_exAwakeSupporterAssetModelName;

    /// <summary>
    /// The value comes from "mv" in the supporter object and stays 0 if that key is absent.
    /// </summary>
    private int m_exAwakeSupporterAssetModelVersion;
    public int  ExAwakeSupporterAssetModelVersion => m_exAwakeSupporterAssetModelVersion;

    /// <summary>
    /// The value comes from "aa" in the supporter object.
    /// </summary>
    private string m_exAwakeSupporterAssetAnimName = string.Empty;
    public string ExAwakeSupporterAssetAnimName => m_exAwakeSupporterAssetAnimName;

    /// <summary>
    /// The value comes from "av" in the supporter object and stays 0 if that key is absent.
    /// </summary>
    private int m_exAwakeSupporterAssetAnimVersion;
    public int  ExAwakeSupporterAssetAnimVersion => m_exAwakeSupporterAssetAnimVersion;

    /// <summary> 自身が対象か </summary>
    public static bool IsTargetOwn(int _targetType)
    {
        // This is a plain int comparison with Own (0), with no range check, so any int is accepted
        // as input.
        return _targetType == (int) Target.Own;
    }

    /// <summary> パーティ全体 </summary>
    public static bool IsTargetParty(int _targetType)
    {
        // Returns true only for 1.
        return _targetType == (int) Target.Party;
    }

    /// <summary> 対象（個数選択可） </summary>
    public static bool IsTargetOne(int _targetType)
    {
        // Returns true only for 2. PartyMemberSingle and the other multi-member targets do not
        // count.
        return _targetType == (int) Target.One;
    }

    /// <summary> 敵全体 </summary>
    public static bool IsTargetAll(int _targetType)
    {
        // Returns true only for 3. AllEnemyAndParty is a separate code (9) and returns false.
        return _targetType == (int) Target.All;
    }

    /// <summary> 単体ランダム </summary>
    public static bool IsTargetPartyMemberSingle(int _targetType)
    {
        // Returns true only for 4.
        return _targetType == (int) Target.PartyMemberSingle;
    }

    /// <summary> 左右 </summary>
    public static bool IsTargetPartyMemberLeftRight(int _targetType)
    {
        // Returns true only for 8.
        return _targetType == (int) Target.PartyMemberLeftRight;
    }

    //                                                          
    //---------------------------------------------------------
    // JSONからデータの取得

    /// <summary>
    /// スキルデータを作成
    /// </summary>
    /// <param name="jsonObject">スキル情報のjsonobject</param>
    public void json2Skill(JSONObject jsonObject)
    {
        // json2SkillMini fills the fields shared with the mini record. The lines after it add
        // full-record fields on top and overwrite nothing it has set.
        json2SkillMini(jsonObject);

        // A missing key gives an absorptionRatio of 0.
        absorptionRatio = getJsonIntField(jsonObject, KEY_ABSORP, 0);

        // condition is read before the gate below because its value decides whether the Sub and
        // Ext block runs.
        condition = getJsonIntField(jsonObject, KEY_CONDITION, 0);       // 発動条件
        conditionParam = getJsonIntField(jsonObject, KEY_CONDITION_VAL, 0);
        conditionParam2 = getJsonIntField(jsonObject, KEY_CONDITION_VAL2, 0);
        conditionParam3 = getJsonIntField(jsonObject, KEY_CONDITION_VAL3, 0);

        // The main through type is read for every record. The Sub and Ext variants are read only
        // when a condition is set.
        throughType = getJsonIntField(jsonObject, KEY_THROUGH_TYPE, 0);

        chargeTurn = getJsonIntField(jsonObject, KEY_CHARGE_TURN, 0);
        // A missing chargeTurnTarget gives 0, which is ChargeTarget.One.
        chargeTarget = getJsonIntField(jsonObject, KEY_CHARGE_TURN_TARGET, 0);

        // With condition 0 the whole block is skipped, and the Sub, Ext, through and charge
        // variants keep whatever they held (0 on a new instance). Example: condition 0 with
        // ratioValueSub 40 in the JSON leaves paramSub at 0, so CalcSkillHpParam looks only at
        // param.
        if (condition != 0)
        {
            paramSub = getJsonIntField(jsonObject, KEY_RATIO_VAL_SUB, 0);
            paramSub2 = getJsonIntField(jsonObject, KEY_RATIO_VAL_SUB_2, 0);
            paramSub3 = getJsonIntField(jsonObject, KEY_RATIO_VAL_SUB_3, 0);
            paramSub4 = getJsonIntField(jsonObject, KEY_RATIO_VAL_SUB_4, 0);
            paramSub5 = getJsonIntField(jsonObject, KEY_RATIO_VAL_SUB_5, 0);
            paramSub6 = getJsonIntField(jsonObject, KEY_RATIO_VAL_SUB_6, 0);
            paramSub7 = getJsonIntField(jsonObject, KEY_RATIO_VAL_SUB_7, 0);
            paramExt = getJsonIntField(jsonObject, KEY_RATIO_VAL_EXT, 0);
            paramExt2 = getJsonIntField(jsonObject, KEY_RATIO_VAL_EXT_2, 0);
            paramExt3 = getJsonIntField(jsonObject, KEY_RATIO_VAL_EXT_3, 0);
            paramExt4 = getJsonIntField(jsonObject, KEY_RATIO_VAL_EXT_4, 0);
            paramExt5 = getJsonIntField(jsonObject, KEY_RATIO_VAL_EXT_5, 0);
            paramExt6 = getJsonIntField(jsonObject, KEY_RATIO_VAL_EXT_6, 0);
            paramExt7 = getJsonIntField(jsonObject, KEY_RATIO_VAL_EXT_7, 0);

            throughTypeSub = getJsonIntField(jsonObject, KEY_THROUGH_TYPE_SUB, 0);
            throughTypeExt = getJsonIntField(jsonObject, KEY_THROUGH_TYPE_EXT, 0);

            chargeTurnSub = getJsonIntField(jsonObject, KEY_CHARGE_TURN_SUB, 0);
            chargeTurnExt = getJsonIntField(jsonObject, KEY_CHARGE_TURN_EXT, 0);
        }
    }

    /// <summary>
    /// MiniSkillDataを作成
    /// </summary>
    public void json2SkillMini(JSONObject jsonObject)
    {
        // A missing id reads as 0, which validateData rejects.
        id = getJsonIntField(jsonObject, KEY_ID, 0);
        // The name passes through convertJSONUnicode2UTF8WithoutEncoding, so the stored text is
        // already decoded. ToJson reverses this with EncodeUTF8ToUnicode.
        name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_NAME), false);
        // type is kept as a raw int. It is cast to Type or AwakeType only where a helper tests it.
        type = getJsonIntField(jsonObject, KEY_TYPE, 0);
        // A missing target reads as 0, which is Target.Own.
        target = getJsonIntField(jsonObject, KEY_TARGET, 0);

        fire = getJsonIntField(jsonObject, KEY_ATTR_F, 0);
        water = getJsonIntField(jsonObject, KEY_ATTR_W, 0);
        thunder = getJsonIntField(jsonObject, KEY_ATTR_T, 0);
        dark = getJsonIntField(jsonObject, KEY_ATTR_D, 0);
        light = getJsonIntField(jsonObject, KEY_ATTR_L, 0);

        // timing is read as an int and converted through XorInt's explicit cast. Both writers cast
        // it back with (int).
        timing = (XorInt)getJsonIntField(jsonObject, KEY_TIMING, 0);
        text = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_INFO), false);
        // Every Consts.NEWLINE_JSON sequence in the decoded text is replaced with
        // Consts.NEWLINE_STR.
        text = text.Replace(Consts.NEWLINE_JSON, Consts.NEWLINE_STR);

        // minVersion defaults to 0 when the key is missing.
        minVersion = getJsonIntField(jsonObject, KEY_MIN_VER, 0);

        // This uses GetInt directly with a default of 0, so only an exact 1 sets the flag.
        m_isUniqueSkill = jsonObject.GetInt(KEY_IS_UNIQ, 0) == 1;

        // paramType defaults to 0, which matches none of the ParamType or VALUE_TYPE members.
        paramType = getJsonIntField(jsonObject, KEY_RATIO_TYPE, 0);
        // param holds the main effect value. For Dispel and BreakAttack, AddParam and
        // CanUseRaidOtherPlayerTurnDispel treat it as bit flags.
        param = getJsonIntField(jsonObject, KEY_RATIO_VALUE, 0);

        {
            // The braces only group these lines. These reads run for every record, unlike the
            // version-gated reads in json2RaidSkill.
            param2 = getJsonIntField(jsonObject, KEY_RATIO_VAL_2, 0);
            param3 = getJsonIntField(jsonObject, KEY_RATIO_VAL_3, 0);
        }
        {
            param4 = getJsonIntField(jsonObject, KEY_RATIO_VAL_4, 0);
            param5 = getJsonIntField(jsonObject, KEY_RATIO_VAL_5, 0);
            param6 = getJsonIntField(jsonObject, KEY_RATIO_VAL_6, 0);
            param7 = getJsonIntField(jsonObject, KEY_RATIO_VAL_7, 0);

            // comboNum comes from the correctCount key, and ToJson writes it back under the same
            // key.
            comboNum = getJsonIntField(jsonObject, KEY_CORRECT_COUNT, 0);
        }

        // Without this key breeds stays null, and CheckBreedContain returns false for every breed.
        if (jsonObject.HasField(KEY_BREED)) //変色5属性対応
        {
            MakeBreedList(AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_BREED), false));
        }

        // Without a cost key the current cost is kept, which is 0 on a new instance.
        if (jsonObject.HasField(KEY_COST)) //MMM2-1037
        {
            cost = getJsonIntField(jsonObject, KEY_COST, 0);
        }

        // Without this key targetSkillTypes stays null, and ContainsSkillType returns false for
        // every code.
        if (jsonObject.HasField(KEY_TARGET_SKILL_TYPES)) // MMM2-674
        {
            MakeTargetSkillTypeArray(AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, KEY_TARGET_SKILL_TYPES), false));
        }

        // MiniSkillData
        astVerId = getJsonIntField(jsonObject, KEY_ASSET_VER_ID, astVerId); // アセットバージョンID

        // Each array element's numeric value n is cast to int, which drops any fractional part,
        // and is appended after any existing entries.
        if (jsonObject.HasField(SKILL_CATEGORY))
        {
            JSONObject skillCategoryObj = jsonObject.GetField(SKILL_CATEGORY);
            for (int i = 0; i < skillCategoryObj.list.Count; i++)
            {
                skillCategory.Add((int)((JSONObject)skillCategoryObj.list[i]).n);
            }
        }

        //MMM2-11294
        uiChargeTurn = getJsonIntField(jsonObject, KEY_UI_CHARGE_TURN, 0);
        // uiChargeTarget falls back to DEFAULT_CHARGE_TARGET (One, 0) when chrgTrgt is absent,
        // while uiChargeTurn falls back to 0. A positive uiChargeTurn is enough on its own for
        // IsChargeSkill. The useSlot read below keeps m_useSlot's current value (1 on a new
        // instance) when that key is missing.
        uiChargeTarget = getJsonIntField(jsonObject, KEY_UI_CHARGE_TURN_TARGET, DEFAULT_CHARGE_TARGET);

        //スロット
        m_useSlot = getJsonIntField(jsonObject, KEY_USE_SLOT, m_useSlot);

        // カード覚醒スキルに付与されたパラメーター
        if (jsonObject.HasField(KEY_EX_AWAKE_EQUIP_CARD_ID))
        {
            // The card id arrives as a string and is parsed in a separate method.
            ParseExAwakeEquipCardId(getJsonStrField(jsonObject, KEY_EX_AWAKE_EQUIP_CARD_ID));
        }
        if (jsonObject.HasField(KEY_EX_AWAKE_EQUIP_CARD_NAME))
        {
            string tempName = getJsonStrField(jsonObject, KEY_EX_AWAKE_EQUIP_CARD_NAME);
            // A blank or missing name becomes string.Empty instead of going through the converter.
            m_exAwakeEquipCardName = !string.IsNullOrEmpty(tempName) ? AbstractData.convertJSONUnicode2UTF8WithoutEncoding(tempName, false) : string.Empty;
        }
        if (jsonObject.HasField(KEY_EX_AWAKE_SUPPORTER))
        {
            // The supporter value is a nested object with its own short keys.
            ParseExAwakeSupporterEquipAsset(jsonObject.GetField(KEY_EX_AWAKE_SUPPORTER));
        }
    }

    private void ParseExAwakeEquipCardId(string strCardId)
    {
        // Null or empty input returns early, so the previous id stays as it was.
        if (string.IsNullOrEmpty(strCardId))
        {
            return;
        }

        // int.TryParse writes 0 to its out argument when it fails, so a non-numeric string such as
        // "a1" sets the id to 0.
        int.TryParse(strCardId, out m_exAwakeEquipCardId);
    }

    private void ParseExAwakeSupporterEquipAsset(JSONObject jsonObject)
    {
        // Each key is copied only if present, so an absent key keeps the earlier value instead of
        // clearing it.
        if (jsonObject.HasField("ma"))
        {
            m_exAwakeSupporterAssetModelName = getJsonStrField(jsonObject, "ma");
        }
        if (jsonObject.HasField("mv"))
        {
            m_exAwakeSupporterAssetModelVersion = getJsonIntField(jsonObject, "mv", 0);
        }
        if (jsonObject.HasField("aa"))
        {
            m_exAwakeSupporterAssetAnimName = getJsonStrField(jsonObject, "aa");
        }
        if (jsonObject.HasField("av"))
        {
            m_exAwakeSupporterAssetAnimVersion = getJsonIntField(jsonObject, "av", 0);
        }
    }

    //
    // このインスタンス内部で使う処理群
    //

    public void MakeBreedList(string strBreeds)
    {
        // The raw text is stored first, so the writers can emit it unchanged.
        breedsText = strBreeds;

        // Null or empty input yields the one-element array {-1}. breeds is therefore never null
        // after this call, and CheckBreedContain(-1) returns true for such a record.
        breeds = new int[1]{-1};
        if (!string.IsNullOrEmpty(strBreeds))
        {
            // Split keeps empty pieces, so "3,,5" yields three entries.
            string[] breedlist = strBreeds.Split(new char[1]{','});
            int num = breedlist.Length;     // ','の数だけ配列の最大値が増える（配列外参照はしていないが、行儀良く再取得）

            // The array is reallocated to exactly the number of comma-separated pieces.
            breeds = new int[num]; // メモリ効率化のため配列サイズは可変に
            int result = 0;

            for (int counter = 0; counter < num; ++counter)
            {
                // A parsed piece keeps its number. "3,,x" becomes {3, -1, -1}, because both the
                // empty piece and the non-numeric piece fail TryParse.
                if (int.TryParse(breedlist[counter], out result))
                {
                    breeds[counter] = result;
                }
                else
                {
                    // -1 marks an entry that could not be parsed, the same value the empty-input
                    // default uses.
                    breeds[counter] = -1;
                }
            }
        }
    }

    /// <summary>
    /// This is a linear search that returns on the first match, so duplicates in the array make no
    /// difference.
    /// </summary>
    public bool CheckBreedContain(int targetBreed)
    {
        // null means MakeBreedList never ran, because no breed key was present during parsing.
        if (null == breeds)
        {
            return false;
        }

        foreach (int enableNum in breeds)
        {
            if (targetBreed == enableNum)
            {
                return true;
            }
        }

        return false;
    }

    // MMM2-122 MMM2-674
    public void MakeTargetSkillTypeArray(string strTargetSkillTypes)
    {
        // Parsing follows the same scheme as MakeBreedList. The raw text is kept, null or empty
        // input yields {-1}, each comma piece becomes one int, and a piece that TryParse rejects
        // becomes -1. Example: "1,10002" gives {1, 10002}, which are ASAtk and SSDef.
        targetSkillTypesText = strTargetSkillTypes;

        targetSkillTypes = new int[1] { -1 };

        if (!string.IsNullOrEmpty(strTargetSkillTypes))
        {
            string[] skillTypes = strTargetSkillTypes.Split(new char[1] { ',' });
            int max = skillTypes.Length;
            targetSkillTypes = new int[max];

            for (int counter = 0; counter < max; ++counter)
            {
                int skillType = 0;
                if (int.TryParse(skillTypes[counter], out skillType))
                {
                    targetSkillTypes[counter] = skillType;
                }
                else
                {
                    targetSkillTypes[counter] = -1;
                }
            }
        }
    }

    // MMM2-674
    public bool ContainsSkillType(int targetSkillType)
    {
        // targetSkillTypes is null when no targetSkillTypes key was parsed, and every query then
        // returns false.
        if (targetSkillTypes == null)
        {
            return false;
        }

        // The loop returns on the first match, so the order and repetition of codes in the array
        // do not change the result.
        foreach (int skillType in targetSkillTypes)
        {
            if (targetSkillType == skillType)
            {
                return true;
            }
        }
        return false;
    }
    //                                                          
    //---------------------------------------------------------
    // 特異処理

    public int MakeAttributeBit()
    {
        // The five attribute flags are packed into one mask, with fire in bit 0 and light in bit
        // 4. With each flag at 0 or 1, setting fire, thunder and light gives 1 | 4 | 16 = 21.
        return this.fire | (this.water << 1) | (this.thunder << 2) | (this.dark << 3) | (this.light << 4);
    }

    /// <summary>
    /// ToJson writes the full-name key set that json2Skill reads, so its output can be parsed back.
    /// Fields that json2SkillMini reads but ToJson does not write come back at their defaults.
    /// These include minVersion, the UI charge values, useSlot, skillCategory, targetSkillTypes and
    /// the card-awake data.
    /// </summary>
    public JSONObject ToJson()
    {
        JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);

        jsonObject.AddField(KEY_ID, id);
        // The name is re-encoded with EncodeUTF8ToUnicode, the counterpart of the decode done
        // during parsing.
        jsonObject.AddField(KEY_NAME, EncodeUTF8ToUnicode(name));
        jsonObject.AddField(KEY_TYPE, type);
        jsonObject.AddField(KEY_TARGET, target);
        jsonObject.AddField(KEY_ATTR_F, fire);
        jsonObject.AddField(KEY_ATTR_W, water);
        jsonObject.AddField(KEY_ATTR_T, thunder);
        jsonObject.AddField(KEY_ATTR_D, dark);
        jsonObject.AddField(KEY_ATTR_L, light);
        jsonObject.AddField(KEY_RATIO_TYPE, paramType);
        // param is written as stored, so after AddParam the merged value is what gets serialized.
        jsonObject.AddField(KEY_RATIO_VALUE, param);
        jsonObject.AddField(KEY_TIMING, (int)timing);
        jsonObject.AddField(KEY_INFO, EncodeUTF8ToUnicode(text).Replace(Consts.NEWLINE_JSON, Consts.NEWLINE_STR));
        jsonObject.AddField(KEY_RATIO_VAL_2, param2);
        jsonObject.AddField(KEY_RATIO_VAL_3, param3);
        jsonObject.AddField(KEY_RATIO_VAL_4, param4);
        jsonObject.AddField(KEY_RATIO_VAL_5, param5);
        jsonObject.AddField(KEY_RATIO_VAL_6, param6);
        jsonObject.AddField(KEY_RATIO_VAL_7, param7);
        jsonObject.AddField(KEY_CORRECT_COUNT, comboNum);
        jsonObject.AddField(KEY_CONDITION, condition);
        jsonObject.AddField(KEY_CONDITION_VAL, conditionParam);
        jsonObject.AddField(KEY_CONDITION_VAL2, conditionParam2);
        jsonObject.AddField(KEY_CONDITION_VAL3, conditionParam3);
        // Breeds are written as the raw text kept by MakeBreedList, which is empty when none was
        // parsed.
        jsonObject.AddField(KEY_BREED, breedsText);
        jsonObject.AddField(KEY_ABSORP, absorptionRatio);
        // The Sub, Ext, through and charge variants are always written. json2Skill reads them back
        // only when the written condition is non-zero.
        jsonObject.AddField(KEY_RATIO_VAL_SUB, paramSub);
        jsonObject.AddField(KEY_RATIO_VAL_SUB_2, paramSub2);
        jsonObject.AddField(KEY_RATIO_VAL_SUB_3, paramSub3);
        jsonObject.AddField(KEY_RATIO_VAL_SUB_4, paramSub4);
        jsonObject.AddField(KEY_RATIO_VAL_SUB_5, paramSub5);
        jsonObject.AddField(KEY_RATIO_VAL_SUB_6, paramSub6);
        jsonObject.AddField(KEY_RATIO_VAL_SUB_7, paramSub7);
        jsonObject.AddField(KEY_RATIO_VAL_EXT, paramExt);
        jsonObject.AddField(KEY_RATIO_VAL_EXT_2, paramExt2);
        jsonObject.AddField(KEY_RATIO_VAL_EXT_3, paramExt3);
        jsonObject.AddField(KEY_RATIO_VAL_EXT_4, paramExt4);
        jsonObject.AddField(KEY_RATIO_VAL_EXT_5, paramExt5);
        jsonObject.AddField(KEY_RATIO_VAL_EXT_6, paramExt6);
        jsonObject.AddField(KEY_RATIO_VAL_EXT_7, paramExt7);
        jsonObject.AddField(KEY_THROUGH_TYPE, throughType);
        jsonObject.AddField(KEY_THROUGH_TYPE_SUB, throughTypeSub);
        jsonObject.AddField(KEY_THROUGH_TYPE_EXT, throughTypeExt);
        jsonObject.AddField(KEY_CHARGE_TURN, chargeTurn);
        jsonObject.AddField(KEY_CHARGE_TURN_SUB, chargeTurnSub);
        jsonObject.AddField(KEY_CHARGE_TURN_EXT, chargeTurnExt);
        jsonObject.AddField(KEY_CHARGE_TURN_TARGET, chargeTarget);
        jsonObject.AddField(KEY_COST, cost);
        // The flag is written as 1 or 0, so the == 1 test in json2SkillMini restores it.
        jsonObject.AddField(KEY_IS_UNIQ, IsUniqueSkill ? 1 : 0);
        jsonObject.AddField(KEY_ASSET_VER_ID, astVerId);

        return jsonObject;
    }

    /// <summary>
    /// This is the compact counterpart of ToJson, using short keys that json2RaidSkill reads. Name,
    /// text, cost, uniqueness and astVerId are left out.
    /// </summary>
    public JSONObject ToRaidJson()
    {
        JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);

        jsonObject.AddField(KEY_ID, id);
        jsonObject.AddField(KEY_TYPE, type);
        // The short keys from here on must match the strings json2RaidSkill reads; renaming one
        // side only makes that field drop out.
        jsonObject.AddField("t", target);
        jsonObject.AddField("af", fire);
        jsonObject.AddField("aw", water);
        jsonObject.AddField("at", thunder);
        jsonObject.AddField("ard", dark);
        jsonObject.AddField("arl", light);
        jsonObject.AddField("rt", paramType);
        jsonObject.AddField("rv", param);
        jsonObject.AddField("ti", (int)timing);
        jsonObject.AddField("rv2", param2);
        jsonObject.AddField("rv3", param3);
        jsonObject.AddField("rv4", param4);
        jsonObject.AddField("rv5", param5);
        jsonObject.AddField("rv6", param6);
        jsonObject.AddField("rv7", param7);
        jsonObject.AddField("cc", comboNum);
        // cdnp2 and cdnp3 are always written, but json2RaidSkill reads them back only when
        // getVersionName2Int() is 317 or more.
        jsonObject.AddField("cdn", condition);
        jsonObject.AddField("cdnp", conditionParam);
        jsonObject.AddField("cdnp2", conditionParam2);
        jsonObject.AddField("cdnp3", conditionParam3);
        jsonObject.AddField("brd", breedsText);
        jsonObject.AddField("abr", absorptionRatio);
        jsonObject.AddField("rvs", paramSub);
        jsonObject.AddField("rvs2", paramSub2);
        jsonObject.AddField("rvs3", paramSub3);
        jsonObject.AddField("rvs4", paramSub4);
        jsonObject.AddField("rvs5", paramSub5);
        jsonObject.AddField("rvs6", paramSub6);
        jsonObject.AddField("rvs7", paramSub7);
        jsonObject.AddField("rve", paramExt);
        jsonObject.AddField("rve2", paramExt2);
        jsonObject.AddField("rve3", paramExt3);
        jsonObject.AddField("rve4", paramExt4);
        jsonObject.AddField("rve5", paramExt5);
        jsonObject.AddField("rve6", paramExt6);
        jsonObject.AddField("rve7", paramExt7);
        jsonObject.AddField("th", throughType);
        jsonObject.AddField("ths", throughTypeSub);
        jsonObject.AddField("the", throughTypeExt);
        jsonObject.AddField("ch", chargeTurn);
        jsonObject.AddField("chs", chargeTurnSub);
        jsonObject.AddField("che", chargeTurnExt);
        // cht is always written, while the reader checks HasField before taking it.
        jsonObject.AddField("cht", chargeTarget);

        return jsonObject;
    }

    /// <summary>
    /// パーティースキルデータを作成
    /// </summary>
    /// <param name="jsonObject">パーティースキル情報のjsonobject</param>
    public void json2RaidSkill(JSONObject jsonObject)
    {
        // id and type pass an explicit default of 0. The other reads use the two-argument
        // getJsonIntField overload.
        id = getJsonIntField(jsonObject, KEY_ID, 0);
        type = getJsonIntField(jsonObject, KEY_TYPE, 0);
        target = getJsonIntField(jsonObject, "t");
        fire = getJsonIntField(jsonObject, "af");
        water = getJsonIntField(jsonObject, "aw");
        thunder = getJsonIntField(jsonObject, "at");
        dark = getJsonIntField(jsonObject, "ard");
        light = getJsonIntField(jsonObject, "arl");
        paramType = getJsonIntField(jsonObject, "rt");
        param = getJsonIntField(jsonObject, "rv");
        // timing goes through the same XorInt cast as in json2SkillMini.
        timing = (XorInt)getJsonIntField(jsonObject, "ti");

        // Each block below runs only when getVersionName2Int() reaches its threshold. A skipped
        // block does not reset its fields, so they keep their previous values. Example: at version
        // 160 the blocks for 126, 145 and 155 run, while absorptionRatio, all Sub, Ext, through
        // and charge values, and conditionParam2 and conditionParam3 stay as they were.
        if (126 <= getVersionName2Int())
        {
            param2 = getJsonIntField(jsonObject, "rv2");
            param3 = getJsonIntField(jsonObject, "rv3");
        }

        // param7 is not in this block; it is read unconditionally at the end of the method.
        if (145 <= getVersionName2Int())
        {
            param4 = getJsonIntField(jsonObject, "rv4");
            param5 = getJsonIntField(jsonObject, "rv5");
            param6 = getJsonIntField(jsonObject, "rv6");
            comboNum = getJsonIntField(jsonObject, "cc");
        }

        // Only condition and conditionParam are read here. The second and third condition
        // parameters wait for version 317.
        if (155 <= getVersionName2Int())
        {
            condition = getJsonIntField(jsonObject, "cdn"); // 発動条件
            conditionParam = getJsonIntField(jsonObject, "cdnp");
        }

        // Breeds depend only on the key being present, not on the version.
        if (jsonObject.HasField("brd")) //変色5属性対応
        {
            MakeBreedList(AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "brd"), false));
        }

        // absorptionRatio is read from version 164 up, with an explicit default of 0.
        if (164 <= getVersionName2Int())
        {
            absorptionRatio = getJsonIntField(jsonObject, "abr", 0);
        }

        // From version 168 up the Sub, Ext, through and charge groups all arrive together.
        // json2Skill instead gates them on condition.
        if (168 <= getVersionName2Int())
        {
            paramSub = getJsonIntField(jsonObject, "rvs");
            paramSub2 = getJsonIntField(jsonObject, "rvs2");
            paramSub3 = getJsonIntField(jsonObject, "rvs3");
            paramSub4 = getJsonIntField(jsonObject, "rvs4");
            paramSub5 = getJsonIntField(jsonObject, "rvs5");
            paramSub6 = getJsonIntField(jsonObject, "rvs6");
            paramSub7 = getJsonIntField(jsonObject, "rvs7");
            paramExt = getJsonIntField(jsonObject, "rve");
            paramExt2 = getJsonIntField(jsonObject, "rve2");
            paramExt3 = getJsonIntField(jsonObject, "rve3");
            paramExt4 = getJsonIntField(jsonObject, "rve4");
            paramExt5 = getJsonIntField(jsonObject, "rve5");
            paramExt6 = getJsonIntField(jsonObject, "rve6");
            paramExt7 = getJsonIntField(jsonObject, "rve7");

            throughType = getJsonIntField(jsonObject, "th");
            throughTypeSub = getJsonIntField(jsonObject, "ths");
            throughTypeExt = getJsonIntField(jsonObject, "the");
            chargeTurn = getJsonIntField(jsonObject, "ch");
            chargeTurnSub = getJsonIntField(jsonObject, "chs");
            chargeTurnExt = getJsonIntField(jsonObject, "che");
            // chargeTarget is read only when cht is present, so an absent key leaves the current
            // chargeTarget as it is.
            if (jsonObject.HasField("cht")) chargeTarget = getJsonIntField(jsonObject, "cht");
        }

        // The second and third condition parameters need version 317 or later.
        if (317 <= getVersionName2Int())
        {
            conditionParam2 = getJsonIntField(jsonObject, "cdnp2"); // 発動条件２
            conditionParam3 = getJsonIntField(jsonObject, "cdnp3"); // 発動条件３
        }

        // param7 is read regardless of version, after all the gated blocks.
        param7 = getJsonIntField(jsonObject, "rv7");
    }

    // 複数回スキルのパラメータ足し算
    public void AddParam(SkillData addSkillData)
    {
        // Dispel and BreakAttack keep flags in param, so the merge is a bitwise OR. 2048 | 1 gives
        // 2049, and merging 2048 with 2048 stays 2048 instead of becoming 4096, which would be a
        // different bit. Every other type adds the numbers, so 30 + 20 = 50.
        if(this.type == (int)SkillData.Type.Dispel || this.type == (int)SkillData.Type.BreakAttack)
        {
            this.param = this.param | addSkillData.param;
        }
        else
        {
            this.param = this.param + addSkillData.param;
        }

        // param2 to param7 are always added, even for Dispel and BreakAttack. The Sub, Ext,
        // condition and charge fields keep this instance's own values.
        this.param2 = this.param2 + addSkillData.param2;
        this.param3 = this.param3 + addSkillData.param3;
        this.param4 = this.param4 + addSkillData.param4;
        this.param5 = this.param5 + addSkillData.param5;
        this.param6 = this.param6 + addSkillData.param6;
        this.param7 = this.param7 + addSkillData.param7;
    }

    //
    // インターフェースの実装
    //

    // デバッグ用関数
    public void printSkillData()
    {
    }

    /// <summary>
    /// データが適正かどうかチェック
    /// </summary>
    public override bool validateData()
    {
        // Only id is checked. 0 (which a missing id key yields) and any negative id fail, and
        // every other value passes.
        if (this.id <= 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Plain holder of a skill type, card, attribute and damage figures. Its only behaviour is
    /// deriving attr from a SkillData's attribute flags.
    /// </summary>
    public class ContructParam
    {
        /// <summary>
        /// type starts at Type.None (3), not at the enum's zero value Recover.
        /// </summary>
        public Type type = Type.None;
        public Card card;
        public int attr;
        public int damage;
        public float percentageUp;
        public int valueUp;
        /// <summary>
        /// value1 and value2 start at 0 explicitly.
        /// </summary>
        public int value1 = 0;
        public int value2 = 0;
        public bool isLast;
        /// <summary>演出スキップ等のためのフラグ</summary>
        public bool isIgnoreEffect;

        /// <summary>
        /// SkillDetailDataから属性データを引っ張ってくる。
        /// </summary>
        public void SetupAttributeBySkillData(SkillData skillData)
        {
            // attr starts at -1, so a skill with no attribute flag set leaves it at -1.
            attr = -1;
            // The flags are checked in the order fire, water, thunder, dark, light, and the first
            // non-zero one wins. With water and light both set, attr becomes WATER.
            if (skillData.fire != 0) attr = (int)CardData.Attribute.FIRE;
            else if (skillData.water != 0) attr = (int)CardData.Attribute.WATER;
            else if (skillData.thunder != 0) attr = (int)CardData.Attribute.THUNDER;
            else if (skillData.dark != 0) attr = (int)CardData.Attribute.DARK;
            else if (skillData.light != 0) attr = (int)CardData.Attribute.LIGHT;
        }
    }

    /// <summary>
    /// 突き抜けスキルを持っているかを判定する
    /// </summary>
    public static bool HasThroughSkill(SkillData skillData)
    {
        // Returns true if any of the three through slots holds a code other than 0.
        return skillData.throughType != (int)ThroughType.None
            || skillData.throughTypeSub != (int)ThroughType.None
            || skillData.throughTypeExt != (int)ThroughType.None;
    }

    /// <summary>
    /// 突き抜けスキルの種類を取得する
    /// </summary>
    public static int GetThroughType(SkillData skillData)
    {
        // The slots are tried in the order throughType, throughTypeSub, throughTypeExt, and the
        // first non-zero one is returned. With throughType 0 and throughTypeSub 1, the result is 1
        // (SkillCounter).
        if (skillData.throughType != (int)ThroughType.None)
        {
            return skillData.throughType;
        }
        else if (skillData.throughTypeSub != (int)ThroughType.None)
        {
            return skillData.throughTypeSub;
        }
        else if (skillData.throughTypeExt != (int)ThroughType.None)
        {
            return skillData.throughTypeExt;
        }
        // The method returns None (0) when all three slots are zero, so it agrees with
        // HasThroughSkill.
        return (int)ThroughType.None;
    }

    /// <summary>チャージター―ン使用時にチャージターンがかかるかが判定する。</summary>
    public static bool IsChargeSkill(SkillData skillData)
    {
        // Any strictly positive value in the four charge fields counts, but the negative markers
        // do not: chargeTurn -1 with everything else at 0 returns false. uiChargeTurn is included,
        // so a record filled only by json2SkillMini can still qualify.
        return 0 < skillData.chargeTurn || 0 < skillData.chargeTurnSub || 0 < skillData.chargeTurnExt || 0 < skillData.uiChargeTurn;
    }

    /// <summary>チャージと関するエフェクトカードを取得する</summary>
    public static List<string> GetChargeSkillBundleName()
    {
        // A new list is built on each call, so a caller can change the result without affecting
        // other callers.
        List<string> chargeSkillBundleNames = new List<string>();
        chargeSkillBundleNames.Add("EF_CH_ChargeSkill_wy4aiijm"); // チャージあふれ
        chargeSkillBundleNames.Add("EF_CH_ChargeSkill_2D_Face_Loop_dxqsec65");
        chargeSkillBundleNames.Add("EF_CH_ChargeSkill_2D_Face_Number_Loop_after237_n1t41waa"); // エクストラゼロ
        chargeSkillBundleNames.Add("EF_CH_ChargeSkill_Act_5otgd322");
        return chargeSkillBundleNames;
    }

    public static bool ContainsExAwakeSkillAllowDuplicateTypeList(SkillData.AwakeType type)
    {
        // Membership test against AllowDuplicateExAwakeWhiteList below.
        return AllowDuplicateExAwakeWhiteList.Contains(type);
    }

    public static bool ContainsExAwakeSkillUniqueGroup(SkillData.AwakeType type)
    {
        // Membership test against UniqueGroupExAwakeWhiteList below.
        return UniqueGroupExAwakeWhiteList.Contains(type);
    }

    /// <summary>指定属性がスキルの攻撃色に含まれるか</summary>
    public static bool IsContainsTargetAttr(SkillData _data, int attr)
    {
        // NONE is rejected first. Each later branch needs its flag to equal exactly 1, unlike
        // SetupAttributeBySkillData, which accepts any non-zero flag. A fire flag of 2 therefore
        // fails here for FIRE.
        if (attr == (int)CardData.Attribute.NONE)
        {
            return false;
        }
        if (attr == (int)CardData.Attribute.FIRE && _data.fire == 1)
        {
            return true;
        }
        if (attr == (int)CardData.Attribute.WATER && _data.water == 1)
        {
            return true;
        }
        if (attr == (int)CardData.Attribute.THUNDER && _data.thunder == 1)
        {
            return true;
        }
        if (attr == (int)CardData.Attribute.DARK && _data.dark == 1)
        {
            return true;
        }
        if (attr == (int)CardData.Attribute.LIGHT && _data.light == 1)
        {
            return true;
        }
        // Any attr value outside the five named attributes also ends here and returns false.
        return false;
    }

    /// <summary>
    /// Only these three awake types are listed.
    /// </summary>
    protected static List<AwakeType> AllowDuplicateExAwakeWhiteList = new List<AwakeType>()
    {
        AwakeType.ASParamUp,
        AwakeType.SSParamUp,
        AwakeType.SSTurnShorten,
    };

    /// <summary>
    /// The list holds the Legend-named types plus the five KillEnemy types. Not every type with
    /// Legend in its name appears: LegendStart and RarelyLegendMode are absent.
    /// </summary>
    protected static List<AwakeType> UniqueGroupExAwakeWhiteList = new List<AwakeType>()
    {
        // Legend系
        AwakeType.LegendDelay,
        AwakeType.LegendDamageBlock,
        AwakeType.LegendAttackUpRecover,
        AwakeType.LegendHpReduseAttackUp,
        AwakeType.LegendGringlard,
        AwakeType.LegendAcacia,
        AwakeType.LegendIgunima,
        AwakeType.LegendEclair,
        AwakeType.LegendDragonMode,
        AwakeType.LegendMusicRecoverHpAfterBattle,
        AwakeType.LegendAtkUpRecoverDamageBlock,
        AwakeType.LegendAtkUpPassiveDmgUpDmgBlck,
        AwakeType.LegendDeathWarrant,
        AwakeType.LegendSpiritRefuge,
        AwakeType.LegendCriticalUp,

        // 撃破EX系
        AwakeType.KillEnemyRecover,
        AwakeType.KillEnemyDamageEnhance,
        AwakeType.KillEnemyChainProtection,
        AwakeType.KillEnemyChainBoost,
        AwakeType.KillEnemyHPReduce,
    };

    /// <summary>クエスト開始ターンに表示されているアートを上書きするスキル</summary>
    public bool IsLegenModeActiveAwakeWithOutExpression()
    {
        // The type field is cast to AwakeType, so only its number matters. Type 67
        // (LegendSpiritRefuge) returns true, and every other value returns false.
        switch ((AwakeType)type)
        {
            //いまのところ１種のみ対応
            case AwakeType.LegendSpiritRefuge:
                return true;
        }
        return false;
    }

    public static bool IsSpSkillDownloadEffect(SkillData.Type checkType)
    {
        // Only the listed types return true. Several types that GetSpSkillAssetBundleNameList also
        // maps are not listed here and get false, such as Ultimate, WeakenAttack,
        // ActionReflection, MoraleEnhance and CountStop.
        bool isSpSkillDownload = false;
        switch (checkType)
        {
            case Type.PowerUp:
            case Type.ChainProtection:
            case Type.EffectiveAttack:
            case Type.ReboundAttack:
            case Type.DeathWarrant:
            case Type.ChainSlash:
            case Type.FLDAttack:
            case Type.Berserk:
            case Type.SpSupport:
            case Type.ReduceReboundAttack:
            case Type.AbsoluteGuard:
            case Type.TimeBom:
            case Type.GrowAttack:
            case Type.QuizAttack:
            case Type.DeckAttrAttack:
            case Type.GambleCritical:
            case Type.SingleAttrPowerUp:
            case Type.SplitAttack:
            case Type.Stock:
            case Type.ChainEnhance:
            case Type.BurstAttack:
            case Type.ChainSlashAll:
            case Type.QuizMeteor:
            case Type.MultipleQuiz:
            case Type.DeckSubAttrAttack:
            case Type.MultiAttrPowerUp:
            case Type.ASDamageEnhance:
            case Type.UnifiedAttack:
            case Type.DamageAccumulationAttack:
            case Type.RecoverAccumulationAttack:
            case Type.PredationAttack:
            case Type.SingleAttrBerserk:
            case Type.PanelBomber:
                // Every listed case falls through to this one assignment, and unlisted types keep
                // false.
                isSpSkillDownload = true;
                break;
        }
        return isSpSkillDownload;
    }

    public static bool IsAwakeOrAdvancedSkillDownloadEffect(SkillData.AwakeType checkType)
    {
        bool isAwakeSkillDownload = false;
        // Fifteen awake types return true. GetAwakeOrAdvancedBundleNameList also maps
        // LegendDragonMode, QuestStartDragonEffect, LegendMusicRecoverHpAfterBattle and
        // RewindQuiz, but those return false here.
        if (checkType == AwakeType.LegendAttackUpRecover
            || checkType == AwakeType.LegendDamageBlock
            || checkType == AwakeType.LegendDelay
            || checkType == AwakeType.LegendHpReduseAttackUp
            || checkType == AwakeType.ChainProtection
            || checkType == AwakeType.LegendGringlard
            || checkType == AwakeType.LegendAcacia
            || checkType == AwakeType.LegendIgunima
            || checkType == AwakeType.LegendEclair
            || checkType == AwakeType.LegendAtkUpRecoverDamageBlock
            || checkType == AwakeType.LegendAtkUpPassiveDmgUpDmgBlck
            || checkType == AwakeType.LegendDeathWarrant
            || checkType == AwakeType.RarelyLegendMode
            || checkType == AwakeType.GateDefenders
            || checkType == AwakeType.LegendCriticalUp
            )
        {
            isAwakeSkillDownload = true;
        }
        return isAwakeSkillDownload;
    }

    public static bool CanUseRaidOtherPlayerTurn(SkillData skillData)
    {
        // The type is cast to Type and matched against a fixed allow list. The result then passes
        // through CanUseRaidOtherPlayerTurnDispel, which can only turn true into false.
        Type skillType = (Type)skillData.type;
        bool canUse = false;

        switch(skillType)
        {
            case Type.Attack:               // 攻撃
            case Type.HPReduceAttack:       // HPリデュース攻撃
            case Type.PartyHPReduceAttack:  // パーティＨＰ減少アタック
            case Type.Resurrection:         // 復帰
            case Type.Answer:               // 解答
            case Type.Provocation:          // 挑発
            case Type.RecoverStatus:        // 状態異常回復
            case Type.None:                 // スキルなし
            // Dispel and BreakAttack are allowed here, but the defender-mode check below can still
            // refuse them.
            case Type.Dispel:               // 解除
            case Type.Meteor:               // メテオ
            case Type.FullRecover:          // 完全回復サンサン
            case Type.TwoAttrMeteor:        // 2属性メテオ
            case Type.TwoAttrAttack:        // 2属性連撃
            case Type.BreakAttack:          // 強制解除発動
            case Type.EffectiveAttack:      // 属性ダメージ追加攻撃
            case Type.ReboundAttack:        // リバウンド攻撃
            case Type.ChainSlash:           // 下降チェインスラッシュ
            case Type.SpSupport:            // 愛情
            case Type.ReduceReboundAttack:  // 軽減無視リバウンド攻撃
            case Type.TimeBom:              // タイムボム
            case Type.GrowAttack:           // ぐんぐん上昇する攻撃
            case Type.QuizAttack:           // クイズが得意
            case Type.SubAttrRecover:       // 自属性コンボ数回復
            case Type.DeckAttrAttack:       // デッキ属性連撃
            case Type.NonAttrAttack:        // 自属性以外から攻撃
            case Type.SplitAttack:          // 分裂
            case Type.BurstAttack:          // バーストアタック
            case Type.ChainSlashAll:        // オールチェインスラッシュ
            case Type.QuizMeteor:           // 特殊スキルミーティング
            case Type.DeckSubAttrAttack:    // デックサブ属性アタック
            case Type.MultiAttrPowerUp:     // マルチ属性ガンブル
            case Type.ASDamageEnhance:      // ASスキルによるダメージ強化
            case Type.UnifiedAttack:        // 統一攻撃
            case Type.DamageAccumulationAttack: // 蓄積攻撃
            case Type.RecoverAccumulationAttack: // 回復蓄積攻撃
            case Type.PredationAttack:      // 捕食攻撃
                canUse = true;
                break;
        }

        return CanUseRaidOtherPlayerTurnDispel(skillData, canUse);
    }

    private static bool CanUseRaidOtherPlayerTurnDispel(SkillData skillData, bool canUse)
    {
        // When GameManager.I.IsDefender() is false, the allow-list result is returned unchanged.
        if (false == GameManager.I.IsDefender())
        {
            //防衛隊戦でなければ、何も起さない
            return canUse;
        }
        //防衛戦限定使用機能【解除】の制限
        switch ((SkillData.Type)skillData.type)
        {
            case Type.Dispel:
            case Type.BreakAttack:
                // In defender mode, a Dispel or BreakAttack whose param has the 2048 bit set is
                // refused. For example, param 2049 is refused, while param 1 keeps the earlier
                // result.
                if ((skillData.param & 2048) != 0)
                {
                    canUse = false;
                }
                break;
        }

        return canUse;
    }

    /// <summary>
    /// レイド戦時使用回復可能スキル
    /// そのスキル単体でHP表示を変更する場合のみ抽出したものです。
    /// </summary>
    public static bool IsRaidHealPointSkill(SkillData.Type checkType)
    {
        // This is a membership switch. Any type not listed, including the BLANK codes and codes
        // above Max, returns false.
        bool result = false;
        switch (checkType)
        {
            case Type.Recover:
            case Type.RecoverStatus:
            case Type.Resurrection:
            case Type.Kerplunk:
            case Type.Regeneration:
            case Type.FullRecover:
            case Type.Reraise:
            case Type.SubAttrRecover:
                result = true;
                break;
        }
        return result;
    }

    /// <summary>
    /// レイド戦時使用回復可能スキル
    /// そのスキル単体でサポートＰ表示を変更する場合のみ抽出したものです。
    /// </summary>
    public static bool IsRaidSupportPointSkill(SkillData.Type checkType)
    {
        // This is also a membership switch with false for every unlisted code. Dispel, BreakAttack
        // and SpSupport appear here as well as in CanUseRaidOtherPlayerTurn's allow list.
        bool result = false;
        switch (checkType)
        {
            case Type.Guard:
            case Type.Slowly:
            case Type.AttackBoost:
            case Type.Haste:
            case Type.Dispel:
            case Type.PartyATFiled:
            case Type.DelayAttack:
            case Type.BreakAttack:
            case Type.Reflection:
            case Type.ChargeAndDelay:
            case Type.PowerUp:
            case Type.StatusGuard:
            case Type.DeathWarrant:
            case Type.SpSupport:
            case Type.SingleAttrPowerUp:
                result = true;
                break;
        }
        return result;
    }

    /// <summary>
    /// レイド戦時使用回復可能スキル
    /// そのスキル単体でアシスト２Ｐ表示を変更する場合のみ抽出したものです。
    /// </summary>
    public static bool IsRaidAssistPointSkill(SkillData.Type checkType)
    {
        // Membership switch. The four special-panel types here are the same four that
        // IsSpecialPanelSkill accepts.
        bool result = false;
        switch (checkType)
        {
            case Type.Answer:
            case Type.ExtendASInvokeTime:
            case Type.ShufflePanel:
            case Type.ChainProtection:
            case Type.ChangeAttribute:
            case Type.SpecialPanel:
            case Type.UnifiedSpecialPanel:
            case Type.SingleAttrSpecialPanel:
            case Type.MultiAttrSpecialPanel:
                result = true;
                break;
        }
        return result;
    }

    /// <summary>
    /// 対象が自身のスキルか
    /// </summary>
    public static bool IsSkillTargetOwn(SkillData skillData)
    {
        // Two conditions must both hold: the type is one of those listed, and target equals Own
        // (0). Example: PowerUp with target 1 (Party) returns false, while PowerUp with no target
        // key (read as 0) returns true.
        bool result = false;
        Type skillType = (Type)skillData.type;
        switch (skillType)
        {
            case Type.AttackBoost:
            case Type.Regeneration:
            case Type.PowerUp:
            case Type.Berserk:
            case Type.SubAttrAttackBoost:
            case Type.BreedAttackBoost:
            case Type.GambleCritical:
            case Type.SingleAttrPowerUp:
            case Type.ActionReflection:
            case Type.MultiAttrPowerUp:
            case Type.ASDamageEnhance:
            case Type.SingleAttrBerserk:
                {
                    if (skillData.target == (int)SkillData.Target.Own)
                    {
                        result = true;
                    }
                }
                break;
        }

        return result;
    }

    /// <summary>HP増減させるスキルか</summary>
    public static bool IsSkillOperateHp(SkillData skillData)
    {
        // Only PowerUp, SingleAttrPowerUp and MultiAttrPowerUp count. CalcSkillHpParam uses this
        // check to decide whether to compute anything.
        bool isOperateHp = false;
        Type skillType = (Type)skillData.type;
        switch (skillType)
        {
            case Type.PowerUp:
            case Type.SingleAttrPowerUp:
            case Type.MultiAttrPowerUp:
                {
                    isOperateHp = true;
                }
                break;
        }

        return isOperateHp;
    }

    /// <summary>HP増減させるスキルと仮定したValueを算出する</summary>
    public static int CalcSkillHpParam(SkillData skillData)
    {
        int calcValue = 0;
        // Types that do not change HP return 0 immediately.
        if (false == IsSkillOperateHp(skillData))
        {
            return calcValue;
        }
        Type skillType = (Type)skillData.type;
        switch (skillType)
        {
            case Type.PowerUp:
            case Type.SingleAttrPowerUp:
            case Type.MultiAttrPowerUp:
                {
                    //一応、値大きいほうをＨＰ増減見込みとする
                    int awakePlus = (skillData.paramSub > skillData.param) ? skillData.paramSub : skillData.param;
                    // awakePlus is the larger of param and paramSub, and it is added only when
                    // positive. For param 30 and paramSub 50 the result is 50; for param -10 and
                    // paramSub 0 it is 0. paramSub stays 0 unless json2Skill saw a non-zero
                    // condition or json2RaidSkill ran at version 168 or later.
                    if (0 < awakePlus)
                    {
                        calcValue += awakePlus;
                    }
                }
                break;
        }

        return calcValue;
    }

    /// <summary>SPスキルに関する演出に必要なAssetBundleNameリストを取得します。</summary>
    public static List<string> GetSpSkillAssetBundleNameList(int skillType, int attr = -1, int subAttr = -1)
    {
        // Each call builds a new list. attr and subAttr default to -1 and matter only for the
        // attribute-dependent cases, which delegate to the Make* helpers. An attribute value that
        // matches no case adds nothing, and an unlisted type returns an empty list.
        List<string> effectList = new List<string>();
        switch ((SkillData.Type)skillType)
        {
            // PowerUp adds twelve fixed names. MakeSingleAttrPowerUpBundleNameList and
            // MakeMultiAttrPowerUpBundleNameList repeat the same twelve in a different order, plus
            // one name of their own.
            case SkillData.Type.PowerUp:
                // 再ダウンロード項目追加時には provide/PreDownLoadHolder.cs の現在割り振ってるバージョン番号を更新してください

                effectList.Add("EF_PowerUp_2D_Face_ATKDown_8ynm78trp4");
                effectList.Add("EF_PowerUp_2D_Face_ATKDownLoop_pnwm2yhoxg");
                effectList.Add("EF_PowerUp_2D_Face_ATKUP_8b2m8urdow");
                effectList.Add("EF_PowerUp_2D_Face_ATKUPLoop_nryzuuih1w");
                effectList.Add("EF_PowerUp_2D_Face_HPDown_9sgychbj9a");
                effectList.Add("EF_PowerUp_2D_Face_HPDownLoop_3spxla82v0");
                effectList.Add("EF_PowerUp_2D_Face_HPUP_cqw0mv3jia");
                effectList.Add("EF_PowerUp_2D_Face_HPUPLoop_50lnv9c4h7");
                effectList.Add("EF_PowerUp_2D_Face_In_ttk0j7q2pe");
                effectList.Add("EF_PowerUp_3D_Chara_7fgt2yewiu");
                effectList.Add("EF_PowerUp_2D_HPtxt_Up_013fc15c4i");
                effectList.Add("EF_PowerUp_2D_HPtxt_Down_ume8obmv7p");
                break;
            case SkillData.Type.ChainProtection:
                effectList.Add("EF_ChainProtection_Start_fjeatumii6");
                effectList.Add("EF_ChainProtection_Loop_3r9nfv31s7");
                effectList.Add("EF_ChainProtection_Guard_iwn355sgif");
                effectList.Add("EF_ChainProtection_End_tjmweqvitp");
                break;
            case SkillData.Type.EffectiveAttack:
                // EffectiveAttack uses only the main attribute.
                effectList = MakeEffectiveAttackBundleNameList(attr);
                break;
            case SkillData.Type.ReboundAttack:
                effectList.Add("EF_ReboundAtk_p9cxi5ke");
                break;
            case SkillData.Type.DeathWarrant:
                effectList.Add("EF_DeathWarrant_zqa5yalkgh");
                break;
            case SkillData.Type.ChainSlash:
                // ChainSlash uses both the main and the sub attribute.
                effectList = MakeChainSlashBundleNameList(attr, subAttr);
                break;
            case SkillData.Type.FLDAttack:
                effectList = MakeFLDAttackBundleNameList(attr);
                break;
            // Berserk and SingleAttrBerserk share one bundle.
            case SkillData.Type.Berserk: // 狂戦士
            case Type.SingleAttrBerserk:
                effectList.Add("EF_CH_Berserker_ival8mb386");
                break;
            case SkillData.Type.SpSupport:
                effectList.Add("EF_CH_SpecialSupport_0okoswty");
                break;
            case SkillData.Type.Ultimate:
                effectList.Add("EF_CH_WizUltimate_gnwx56hj");
                break;
            case SkillData.Type.WeakenAttack:
                effectList.Add("EF_CH_WeakenAttack_6zmjyj8z");
                break;
            case SkillData.Type.ReduceReboundAttack:
                effectList.Add("EF_CH_ReduceReboundAttack_dotmp3fi");
                break;
            case SkillData.Type.AbsoluteGuard:
                effectList.Add("EF_CH_AbsoluteGuard");
                break;
            case SkillData.Type.TimeBom:
                effectList.Add("EF_CH_TimeBom_owe7g0bgyr");
                break;
            case SkillData.Type.GrowAttack:
                effectList = MakeGrowAttackBundleNameList(attr, subAttr);
                break;
            case SkillData.Type.QuizAttack:
                effectList = MakeQuizAttackBundleNameList(attr, subAttr);
                break;
            case SkillData.Type.DeckAttrAttack:
                effectList = MakeDeckAttrAttackBundleNameList(attr);
                break;
            case SkillData.Type.GambleCritical:
                effectList.Add("EF_GambleCritical_qtf6thq7");
                break;
            case SkillData.Type.SingleAttrPowerUp:
                // SingleAttrPowerUp and MultiAttrPowerUp ignore attr and subAttr.
                effectList = MakeSingleAttrPowerUpBundleNameList();
                break;
            case SkillData.Type.SplitAttack: // 分裂
                effectList = MakeSSSplitAttackBundleNameList(attr, subAttr);
                break;
            case SkillData.Type.Stock:
                effectList.Add("EF_CH_Stock_2ef5pg3wp3");
                break;
            case SkillData.Type.ChainEnhance:
                effectList.Add("EF_CH_ChainEnhance_jub57utloj");
                effectList.Add("EF_CH_ChainEnhance_Trail_hb0y3khg03");
                break;
            case SkillData.Type.BurstAttack:
                effectList = MakeSSBurstAttackBundleNameList(attr);
                break;
            case SkillData.Type.ChainSlashAll:
                effectList = MakeChainSlashAllBundleNameList(attr);
                break;
            case SkillData.Type.ActionReflection:
                effectList.Add("EF_ActionReflection_rb85kysl");
                break;
            case SkillData.Type.QuizMeteor:
                effectList = MakeQuizMeteorBundleNameList(attr, subAttr);
                break;
            case SkillData.Type.MultipleQuiz:
                effectList.Add("EF_MultipleQuiz_tw0ta5z7");
                break;
            case SkillData.Type.MoraleEnhance:
                effectList.Add("EF_MoraleEnhance_rp0shj25");
                break;
            case SkillData.Type.DeckSubAttrAttack: // デックサブ属性アタック
                effectList = MakeDeckSubAttrAttackBundleNameList(attr);
                break;
            case SkillData.Type.MultiAttrPowerUp:
                effectList = MakeMultiAttrPowerUpBundleNameList();
                break;
            case SkillData.Type.ASDamageEnhance:
                effectList = MakeASDamageEnhanceBundleNameList();
                break;
            case SkillData.Type.UnifiedAttack:
                effectList = MakeUnifiedAttackBundleNameList(attr, subAttr);
                break;
            case SkillData.Type.DamageAccumulationAttack:
                effectList.Add("EF_DamageAccumulationAttack_l081o0ho");
                effectList.Add("EF_DamageAccumulationAttackGauge_l081o0ho");
                break;
            case SkillData.Type.RecoverAccumulationAttack:
                effectList.Add("EF_RecoverAccumulationAttack_lsuzvbz4");
                effectList.Add("EF_RecoverAccumulationAttackGauge_lsuzvbz4");
                break;
            case SkillData.Type.PredationAttack:
                effectList.Add("EF_PredationAttack_sgkul9iu");
                break;
            case SkillData.Type.CountStop:
                effectList.Add("EF_CountStop_szrmj2qu");
                break;
            case Type.PanelBomber:
                effectList.Add("EF_PanelExplosion_trbzsta0");
                break;
            // Any other type, including codes outside the enum, returns the empty list.
            default:
                break;
        }
        return effectList;
    }

    /// <summary>SPスキルの子要素に対するAssetBundleNameリストを取得します。</summary>
    public static List<string> GetSpSupportSubEffects(SpSupportData _data)
    {
        List<string> effectList = new List<string>();
        // A null or empty buff list returns an empty result without iterating.
        if (_data.SpBuffDataList == null || _data.SpBuffDataList.Count < 1)
        {
            return effectList;
        }

        for (int i = 0, max = _data.SpBuffDataList.Count; i < max; i++)
        {
            SpBuffData spBuffData = _data.SpBuffDataList[i];
            // Only StatusUpHp and StatusUpAtk buffs contribute, and each one adds all twelve
            // PowerUp names. Other buff types add nothing.
            switch ((SPBUFFTYPE)spBuffData.Type)
            {
                case SPBUFFTYPE.StatusUpHp:
                case SPBUFFTYPE.StatusUpAtk:
                    effectList.AddRange(GetSpSkillAssetBundleNameList((int)SkillData.Type.PowerUp));
                    break;
            }
        }

        // With fewer than two names there is nothing to de-duplicate, so the list is returned as
        // is.
        if (effectList.Count < 2)
        {
            return effectList;
        }
        // Two StatusUp buffs give 24 names, which become 12 after the HashSet. HashSet enumeration
        // order is not guaranteed, so the returned order may differ from insertion order.
        var hash = new HashSet<string>(effectList); // 重複削除
        return hash.ToList();
    }

    public static List<string> GetAwakeOrAdvancedBundleNameList(int awakeSkillType)
    {
        List<string> effectList = new List<string>();
        // Types matched in the outer switch add their names directly. Everything else drops into
        // the default branch, whose inner switch covers six more types, and any other code returns
        // an empty list.
        switch ((AwakeType)awakeSkillType)
        {
            case AwakeType.ChainProtection:
                effectList.Add("EF_ChainProtection_Guard_iwn355sgif");
                break;
            case AwakeType.LegendGringlard:
                effectList.Add("EF_SchoolEmblem_Gringlard_9bfc360srn");
                break;
            case AwakeType.LegendAcacia:
                effectList.Add("EF_SchoolEmblem_Acacia_wdnbq8as6a");
                break;
            case AwakeType.LegendIgunima:
                effectList.Add("EF_SchoolEmblem_Igunima_ea0Ibg87kb");
                break;
            case AwakeType.LegendEclair:
                effectList.Add("EF_SchoolEmblem_Eclair_dza4nz1qam");
                break;
            case AwakeType.LegendDragonMode:
                effectList.Add("EF_ChangeMode_DragonBoost_loxmyjruux");
                break;
            case AwakeType.QuestStartDragonEffect:
                effectList.Add("EF_Fast_DragonChain_x1yc63vwjy");
                break;
            case AwakeType.LegendMusicRecoverHpAfterBattle:
                effectList.Add("EF_MusicHznMk_4d7v3lx2an");
                break;
            // The two dual Legend types share one bundle.
            case AwakeType.LegendAtkUpRecoverDamageBlock:
            case AwakeType.LegendAtkUpPassiveDmgUpDmgBlck:
                effectList.Add("EF_DominationEyes_Dual_c2u92wdk");
                break;
            // LegendDeathWarrant also adds the same DeathWarrant bundle that
            // GetSpSkillAssetBundleNameList uses for Type.DeathWarrant.
            case AwakeType.LegendDeathWarrant:
                effectList.Add("EF_DominationEyes_Gae_xcnbduyy");
                effectList.Add("EF_DeathWarrant_zqa5yalkgh");
                break;
            case AwakeType.RarelyLegendMode:
                effectList.Add("EF_rarelyLegendMode_ng8p0kx3");
                break;
            case AwakeType.GateDefenders:
                effectList.Add("EF_GateDefenders_0g4hpw5e");
                break;
            default:
                // The nested switch tests the same value again. A type reaches it only when the
                // outer switch had no case for it.
                switch ((AwakeType)awakeSkillType)
                {
                    case AwakeType.LegendAttackUpRecover:
                        effectList.Add("EF_DominationEyes_AtkUp_Heal_ui50gmykaj");
                        break;
                    case AwakeType.LegendDamageBlock:
                        effectList.Add("EF_DominationEyes_DamageBlock_7j9etd0b2k");
                        break;
                    case AwakeType.LegendDelay:
                        effectList.Add("EF_DominationEyes_Delay_2ez3bj3abo");
                        break;
                    case AwakeType.LegendHpReduseAttackUp:
                        effectList.Add("EF_DominationEyes_HpReduse_ry9d3g79qm");
                        break;
                    case AwakeType.RewindQuiz:
                        effectList.Add("EF_RedoAnswer_s558u2ay");
                        break;
                    case AwakeType.LegendCriticalUp:
                        effectList.Add("EF_Excalibur_CriticalUp_ixw5y426");
                        break;
                }

                break;
        }
        return effectList;
    }

    /// <summary>
    /// Each of the five attributes maps to exactly one name, and any other value returns an empty
    /// list.
    /// </summary>
    private static List<string> MakeEffectiveAttackBundleNameList(int cardAttr)
    {
        List<string> skillEffectNames = new List<string>();
        switch ((CardData.Attribute)cardAttr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_EffectiveAttack_Fire_5snsd649b6");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_EffectiveAttack_Water_cek22ftsx8");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_EffectiveAttack_Thunder_cbue35gjkf");
                break;
            case CardData.Attribute.DARK:
                skillEffectNames.Add("EF_EffectiveAttack_Dark_iq2or47873");
                break;
            case CardData.Attribute.LIGHT:
                skillEffectNames.Add("EF_EffectiveAttack_Light_dyfn7vtafd");
                break;
        }
        return skillEffectNames;
    }

    private static List<string> MakeChainSlashBundleNameList(int mainAttr, int subAttr)
    {
        List<string> skillEffectNames = new List<string>();
        // The main attribute adds two names, a base bundle and a slash bundle. The sub attribute
        // adds only its slash bundle.
        switch ((CardData.Attribute)mainAttr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_CH_ChainSlash_Fire_cuwnqw3j9a");
                skillEffectNames.Add("EF_CH_ChainSlash_Slash_Fire_dfo1wwolap");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_CH_ChainSlash_Water_5stp1r25bm");
                skillEffectNames.Add("EF_CH_ChainSlash_Slash_Water_zcnlc9pw5n");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_CH_ChainSlash_Thunder_dvk1uzr6ci");
                skillEffectNames.Add("EF_CH_ChainSlash_Slash_Thunder_qhfudrf05y");
                break;
            case CardData.Attribute.DARK:
                skillEffectNames.Add("EF_CH_ChainSlash_Dark_ajynls9vdi");
                skillEffectNames.Add("EF_CH_ChainSlash_Slash_Dark_xd9p2cacdd");
                break;
            case CardData.Attribute.LIGHT:
                skillEffectNames.Add("EF_CH_ChainSlash_Light_3wf4sv955x");
                skillEffectNames.Add("EF_CH_ChainSlash_Slash_Light_im73e85349");
                break;
        }
        // There is no duplicate check, so main FIRE with sub FIRE gives three names with the fire
        // slash bundle twice. A sub value that matches no attribute adds nothing.
        switch ((CardData.Attribute)subAttr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_CH_ChainSlash_Slash_Fire_dfo1wwolap");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_CH_ChainSlash_Slash_Water_zcnlc9pw5n");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_CH_ChainSlash_Slash_Thunder_qhfudrf05y");
                break;
            case CardData.Attribute.DARK:
                skillEffectNames.Add("EF_CH_ChainSlash_Slash_Dark_xd9p2cacdd");
                break;
            case CardData.Attribute.LIGHT:
                skillEffectNames.Add("EF_CH_ChainSlash_Slash_Light_im73e85349");
                break;
        }
        return skillEffectNames;
    }

    private static List<string> MakeFLDAttackBundleNameList(int attr)
    {
        List<string> skillEffectNames = new List<string>();
        // Each attribute maps to one name. The case order differs from the other helpers, but the
        // mapping is still one-to-one.
        switch ((CardData.Attribute)attr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_CH_FLDAttack_Fire_g8kmhj7i9l");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_CH_FLDAttack_Water_7kzvrp04ug");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_CH_FLDAttack_Thunder_1tbtuudacm");
                break;
            case CardData.Attribute.LIGHT:
                skillEffectNames.Add("EF_CH_FLDAttack_Light_lmpccriz7p");
                break;
            case CardData.Attribute.DARK:
                skillEffectNames.Add("EF_CH_FLDAttack_Dark_7ylk6rxomw");
                break;
        }
        return skillEffectNames;
    }

    private static List<string> MakeGrowAttackBundleNameList(int mainAttr, int subAttr)
    {
        List<string> skillEffectNames = new List<string>();
        // A shared base name comes first, then the main and sub attribute names from the same
        // per-attribute set. A sub attribute equal to the main therefore repeats that name.
        skillEffectNames.Add("EF_CH_GrowAttack_ffddq4dl");
        switch ((CardData.Attribute)mainAttr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_CH_GrowAttack_Attack_Fire_4bs4ml3i");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_CH_GrowAttack_Attack_Water_zuo9c2b4");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_CH_GrowAttack_Attack_Thunder_r3sfuhlz");
                break;
            case CardData.Attribute.DARK:
                skillEffectNames.Add("EF_CH_GrowAttack_Attack_Dark_sjlenpd0");
                break;
            case CardData.Attribute.LIGHT:
                skillEffectNames.Add("EF_CH_GrowAttack_Attack_Light_igqlh07d");
                break;
        }
        switch ((CardData.Attribute)subAttr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_CH_GrowAttack_Attack_Fire_4bs4ml3i");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_CH_GrowAttack_Attack_Water_zuo9c2b4");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_CH_GrowAttack_Attack_Thunder_r3sfuhlz");
                break;
            case CardData.Attribute.DARK:
                skillEffectNames.Add("EF_CH_GrowAttack_Attack_Dark_sjlenpd0");
                break;
            case CardData.Attribute.LIGHT:
                skillEffectNames.Add("EF_CH_GrowAttack_Attack_Light_igqlh07d");
                break;
        }
        return skillEffectNames;
    }

    private static List<string> MakeQuizAttackBundleNameList(int mainAttr, int subAttr)
    {
        List<string> skillEffectNames = new List<string>();
        // The layout matches the grow-attack list: base name, then main attribute, then sub
        // attribute.
        skillEffectNames.Add("EF_CH_QuizAttack_eln2ebwqqt");
        switch ((CardData.Attribute)mainAttr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_CH_QuizAttack_Attack_Fire_nelb1vjnw8");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_CH_QuizAttack_Attack_Water_r0yg1kawxx");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_CH_QuizAttack_Attack_Thunder_pkss9327fk");
                break;
            case CardData.Attribute.DARK:
                skillEffectNames.Add("EF_CH_QuizAttack_Attack_Dark_zoot67nv6o");
                break;
            case CardData.Attribute.LIGHT:
                skillEffectNames.Add("EF_CH_QuizAttack_Attack_Light_gf42giuohe");
                break;
        }
        switch ((CardData.Attribute)subAttr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_CH_QuizAttack_Attack_Fire_nelb1vjnw8");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_CH_QuizAttack_Attack_Water_r0yg1kawxx");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_CH_QuizAttack_Attack_Thunder_pkss9327fk");
                break;
            case CardData.Attribute.DARK:
                skillEffectNames.Add("EF_CH_QuizAttack_Attack_Dark_zoot67nv6o");
                break;
            case CardData.Attribute.LIGHT:
                skillEffectNames.Add("EF_CH_QuizAttack_Attack_Light_gf42giuohe");
                break;
        }
        return skillEffectNames;
    }

    private static List<string> MakeDeckAttrAttackBundleNameList(int mainAttr)
    {
        List<string> skillEffectNames = new List<string>();
        // Only FIRE, WATER and THUNDER have an attribute bundle, so DARK or LIGHT return just the
        // base name.
        skillEffectNames.Add("EF_DeckAttrAttack_tcnazj2q");
        switch ((CardData.Attribute)mainAttr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_DeckAttrAttack_Fire_6vnhz1zn");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_DeckAttrAttack_Water_dns0pvpw");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_DeckAttrAttack_Thunder_d8jup1sf");
                break;
        }
        return skillEffectNames;
    }

    private static List<string> MakeSingleAttrPowerUpBundleNameList()
    {
        // The list is fixed and ignores attributes. It holds the twelve PowerUp names plus one
        // name of its own, thirteen in all.
        List<string> skillEffectNames = new List<string>();
        skillEffectNames.Add("EF_PowerUp_2D_Face_ATKDown_8ynm78trp4");
        skillEffectNames.Add("EF_PowerUp_2D_Face_ATKDownLoop_pnwm2yhoxg");
        skillEffectNames.Add("EF_PowerUp_2D_Face_ATKUP_8b2m8urdow");
        skillEffectNames.Add("EF_PowerUp_2D_Face_ATKUPLoop_nryzuuih1w");
        skillEffectNames.Add("EF_PowerUp_2D_Face_HPDown_9sgychbj9a");
        skillEffectNames.Add("EF_PowerUp_2D_Face_HPDownLoop_3spxla82v0");
        skillEffectNames.Add("EF_PowerUp_2D_Face_HPUP_cqw0mv3jia");
        skillEffectNames.Add("EF_PowerUp_2D_Face_HPUPLoop_50lnv9c4h7");
        skillEffectNames.Add("EF_PowerUp_2D_Face_In_ttk0j7q2pe");
        skillEffectNames.Add("EF_PowerUp_2D_HPtxt_Up_013fc15c4i");
        skillEffectNames.Add("EF_PowerUp_2D_HPtxt_Down_ume8obmv7p");
        skillEffectNames.Add("EF_PowerUp_3D_Chara_7fgt2yewiu");
        skillEffectNames.Add("EF_SingleAttrPowerUp_1ycpqy6u");
        return skillEffectNames;
    }

    private static List<string> MakeSSSplitAttackBundleNameList(int mainAttr, int subAttr)
    {
        List<string> skillEffectNames = new List<string>();
        // The main attribute's name comes first.
        switch ((CardData.Attribute)mainAttr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_SplitAttack_Fire_77vktiw6");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_SplitAttack_Water_ff9orvwe");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_SplitAttack_Thunder_oyszsc9q");
                break;
            case CardData.Attribute.DARK:
                skillEffectNames.Add("EF_SplitAttack_Dark_amss9wqr");
                break;
            case CardData.Attribute.LIGHT:
                skillEffectNames.Add("EF_SplitAttack_Light_x653qo8y");
                break;
        }

        // A sub attribute equal to CardData.Attribute.NONE adds the single bundle and nothing
        // else. Any other sub value adds the double bundle and then, if it is one of the five
        // attributes, that attribute's name.
        if (subAttr == (int)CardData.Attribute.NONE)
        {
            // 属性指定の無いケース（強制単体攻撃）
            skillEffectNames.Add("EF_SplitAttack_Single_bn5gs5a4");
        }
        else
        {
            skillEffectNames.Add("EF_SplitAttack_Double_b69l0f21");
            switch ((CardData.Attribute)subAttr)
            {
                case CardData.Attribute.FIRE:
                    skillEffectNames.Add("EF_SplitAttack_Fire_77vktiw6");
                    break;
                case CardData.Attribute.WATER:
                    skillEffectNames.Add("EF_SplitAttack_Water_ff9orvwe");
                    break;
                case CardData.Attribute.THUNDER:
                    skillEffectNames.Add("EF_SplitAttack_Thunder_oyszsc9q");
                    break;
                case CardData.Attribute.DARK:
                    skillEffectNames.Add("EF_SplitAttack_Dark_amss9wqr");
                    break;
                case CardData.Attribute.LIGHT:
                    skillEffectNames.Add("EF_SplitAttack_Light_x653qo8y");
                    break;
            }
        }
        return skillEffectNames;
    }


    private static List<string> MakeSSBurstAttackBundleNameList(int attr)
    {
        List<string> skillEffectNames = new List<string>();
        // Two fixed names come before the attribute name.
        skillEffectNames.Add("EF_CH_BurstAttack_dby9ben2ur");
        skillEffectNames.Add("EF_CH_BurstAttack_Chain_msg582nq5p");
        switch ((CardData.Attribute)attr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_CH_BurstAttack_Fire_jrkz767jpl");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_CH_BurstAttack_Water_hzlmqdyero");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_CH_BurstAttack_Thunder_nyo8egd82q");
                break;
            case CardData.Attribute.DARK:
                skillEffectNames.Add("EF_CH_BurstAttack_Dark_nlozd6vywd");
                break;
            case CardData.Attribute.LIGHT:
                skillEffectNames.Add("EF_CH_BurstAttack_Light_n2cqd9d1yu");
                break;
        }
        return skillEffectNames;
    }


    private static List<string> MakeChainSlashAllBundleNameList(int skillMainAttr)
    {
        List<string> skillEffectNames = new List<string>();
        // The list is the base name, then one name for the main attribute.
        skillEffectNames.Add("EF_CH_ChainSlashAll_htx1d26t30");
        switch ((CardData.Attribute)skillMainAttr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_CH_ChainSlashAll_Fire_iwqrk1cuhl");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_CH_ChainSlashAll_Water_8ndfgc29z6");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_CH_ChainSlashAll_Thunder_iq79m17wba");
                break;
            case CardData.Attribute.DARK:
                skillEffectNames.Add("EF_CH_ChainSlashAll_Dark_e0as6dv12h");
                break;
            case CardData.Attribute.LIGHT:
                skillEffectNames.Add("EF_CH_ChainSlashAll_Light_5h7nvpafc7");
                break;
        }
        return skillEffectNames;
    }

    private static List<string> MakeQuizMeteorBundleNameList(int mainAttr, int subAttr)
    {
        List<string> skillEffectNames = new List<string>();
        // The list is the base name, then the main attribute, then the sub attribute unless it is
        // NONE.
        skillEffectNames.Add("EF_QuizMeteor_69x8ht5h");
        switch ((CardData.Attribute)mainAttr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_QuizMeteor_Fire_yfdwldj8");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_QuizMeteor_Water_cboc4pj4");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_QuizMeteor_Thunder_43a96ckx");
                break;
            case CardData.Attribute.DARK:
                skillEffectNames.Add("EF_QuizMeteor_Dark_yizvnn9l");
                break;
            case CardData.Attribute.LIGHT:
                skillEffectNames.Add("EF_QuizMeteor_Light_q7ztn1k1");
                break;
        }

        if (subAttr != (int)CardData.Attribute.NONE)
        {
            switch ((CardData.Attribute)subAttr)
            {
                case CardData.Attribute.FIRE:
                    skillEffectNames.Add("EF_QuizMeteor_Fire_yfdwldj8");
                    break;
                case CardData.Attribute.WATER:
                    skillEffectNames.Add("EF_QuizMeteor_Water_cboc4pj4");
                    break;
                case CardData.Attribute.THUNDER:
                    skillEffectNames.Add("EF_QuizMeteor_Thunder_43a96ckx");
                    break;
                case CardData.Attribute.DARK:
                    skillEffectNames.Add("EF_QuizMeteor_Dark_yizvnn9l");
                    break;
                case CardData.Attribute.LIGHT:
                    skillEffectNames.Add("EF_QuizMeteor_Light_q7ztn1k1");
                    break;
            }
        }
        return skillEffectNames;
    }

    private static List<string> MakeDeckSubAttrAttackBundleNameList(int mainAttr)
    {
        List<string> skillEffectNames = new List<string>();
        // Two fixed names come first. As with the deck-attribute attack list, only FIRE, WATER and
        // THUNDER add an attribute name.
        skillEffectNames.Add("EF_DeckSubAttrAttack_374i8bgr");
        skillEffectNames.Add("EF_DeckSubAttrAttack_Other_1by1xpn6");
        switch ((CardData.Attribute)mainAttr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_DeckSubAttrAttack_Fire_9umyhuy0");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_DeckSubAttrAttack_Water_g11savnu");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_DeckSubAttrAttack_Thunder_naan02gs");
                break;
        }
        return skillEffectNames;
    }

    private static List<string> MakeMultiAttrPowerUpBundleNameList()
    {
        // The list holds the same twelve PowerUp names as the single-attribute variant, then a
        // different final bundle of its own.
        List<string> skillEffectNames = new List<string>();
        skillEffectNames.Add("EF_PowerUp_2D_Face_ATKDown_8ynm78trp4");
        skillEffectNames.Add("EF_PowerUp_2D_Face_ATKDownLoop_pnwm2yhoxg");
        skillEffectNames.Add("EF_PowerUp_2D_Face_ATKUP_8b2m8urdow");
        skillEffectNames.Add("EF_PowerUp_2D_Face_ATKUPLoop_nryzuuih1w");
        skillEffectNames.Add("EF_PowerUp_2D_Face_HPDown_9sgychbj9a");
        skillEffectNames.Add("EF_PowerUp_2D_Face_HPDownLoop_3spxla82v0");
        skillEffectNames.Add("EF_PowerUp_2D_Face_HPUP_cqw0mv3jia");
        skillEffectNames.Add("EF_PowerUp_2D_Face_HPUPLoop_50lnv9c4h7");
        skillEffectNames.Add("EF_PowerUp_2D_Face_In_ttk0j7q2pe");
        skillEffectNames.Add("EF_PowerUp_2D_HPtxt_Up_013fc15c4i");
        skillEffectNames.Add("EF_PowerUp_2D_HPtxt_Down_ume8obmv7p");
        skillEffectNames.Add("EF_PowerUp_3D_Chara_7fgt2yewiu");
        skillEffectNames.Add("EF_SubAttrPowerUp_cunass4r");
        return skillEffectNames;
    }

    private static List<string> MakeASDamageEnhanceBundleNameList()
    {
        List<string> skillEffectNames = new List<string>();
        // The list holds a single fixed name, whatever the attributes.
        skillEffectNames.Add("EF_ASStrength_oap9t224");
        return skillEffectNames;
    }

    private static List<string> MakeUnifiedAttackBundleNameList(int mainAttr, int subAttr)
    {
        List<string> skillEffectNames = new List<string>();
        skillEffectNames.Add("EF_UnifiedAttack_569pqj8l");
        // The main attribute covers only FIRE, WATER and THUNDER, but the sub switch below also
        // handles DARK and LIGHT. A DARK main attribute therefore adds nothing, while a DARK sub
        // attribute adds its bundle.
        switch ((CardData.Attribute)mainAttr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_UnifiedAttack_Fire_bxpjz0ne");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_UnifiedAttack_Water_q6l06835");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_UnifiedAttack_Thunder_0716utaa");
                break;
        }

        switch ((CardData.Attribute)subAttr)
        {
            case CardData.Attribute.FIRE:
                skillEffectNames.Add("EF_UnifiedAttack_Fire_bxpjz0ne");
                break;
            case CardData.Attribute.WATER:
                skillEffectNames.Add("EF_UnifiedAttack_Water_q6l06835");
                break;
            case CardData.Attribute.THUNDER:
                skillEffectNames.Add("EF_UnifiedAttack_Thunder_0716utaa");
                break;
            case CardData.Attribute.DARK:
                skillEffectNames.Add("EF_UnifiedAttack_Dark_ffda8a0q");
                break;
            case CardData.Attribute.LIGHT:
                skillEffectNames.Add("EF_UnifiedAttack_Light_va208861");
                break;
        }
        return skillEffectNames;
    }

    public static bool IsResurrectSkill(int _skillType)
    {
        // Resurrection and FullRecover count. Reraise (47) does not.
        switch ((SkillData.Type)_skillType)
        {
            case SkillData.Type.Resurrection:
            case SkillData.Type.FullRecover:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// チャージ力が上昇するスキルか？
    /// </summary>
    public static bool IsSkillChargeSkill(int _skillType)
    {
        // This decides by type alone (Haste or ChargeAndDelay), unlike IsChargeSkill, which looks
        // at the charge-turn fields.
        switch ((SkillData.Type)_skillType)
        {
            case SkillData.Type.Haste:
            case SkillData.Type.ChargeAndDelay:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// 特殊パネルを発生する系統のスキルかどうか
    /// </summary>
    public static bool IsSpecialPanelSkill(int skillType)
    {
        // Four panel types count. ShufflePanel and AttrShufflePanel are not included.
        switch ((SkillData.Type)skillType)
        {
            case SkillData.Type.UnifiedSpecialPanel:
            case SkillData.Type.SpecialPanel:
            case SkillData.Type.SingleAttrSpecialPanel:
            case SkillData.Type.MultiAttrSpecialPanel:
                return true;
        }
        return false;
    }

    /// <summary>貫通命令発動時にエフェクトする関数に渡す引数を用意する</summary>
    public static string GetThroughBreakBundleName(int type)
    {
        // effectName starts as null and stays null for any code other than SkillCounter, so None
        // returns null.
        string effectName = null;
        switch ((ThroughType)type)
        {
            case ThroughType.SkillCounter:
                effectName = "EF_CH_ThroughSkillCounter_short_jjyd4q38zh";
                break;
        }
        return effectName;
    }

    /// <summary>
    /// Read-only view of m_isUniqueSkill, which ToJson writes as 1 or 0.
    /// </summary>
    public bool IsUniqueSkill => m_isUniqueSkill;
    public SkillData Clone()
    {
      // MemberwiseClone copies fields one by one. The breeds and targetSkillTypes arrays and the
      // skillCategory list end up shared, so adding to the clone's skillCategory also changes the
      // original's. MakeBreedList and MakeTargetSkillTypeArray assign new arrays, so calling them
      // on one copy leaves the other unchanged.
      return (SkillData)this.MemberwiseClone();
    }
}
