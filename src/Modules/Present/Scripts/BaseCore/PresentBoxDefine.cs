/*
 * Holds the present box filter categories and evolution types, plus conversions between EvolType
 * values and EvolButtonIndex, the order of the evolution buttons. The two enums do not line up
 * numerically: EvolType has no 8 and puts Owl at 9 after Events, while the button order puts Owl
 * at 6 before Events at 7. That is why each conversion uses an explicit switch instead of a cast.
 */
using UnityEngine;

public static class PresentBoxDefine
{
    // フィルターカテゴリ
    public enum Category
    {
        Invalid = 0,
        All ,       // 全件
        Exp ,       // 合成可能(経験値)
        Evolve,     // 合成可能(進化)
        Awake,      // 合成可能(覚醒)
        Mana,       // マナクリスタルと交換
        Gold,       // ゴールド増加
        Crystal,    // 魔法石増加
        Mate,       // 戦友
        Chara,      // Evoキャラ
        UserUp,     // ユーザーレベルアップ
        ExAwake,    // 闇覚醒
    }

    // Evoタイプ 恣意報酬カテゴリでも利用
    public enum EvolType
    {
        /// <summary>
        /// All is -1 and has no button, so GetPresentEvolButtonIndex turns it into the Roche index.
        /// </summary>
        All = -1,
        Invalid = 0,
        Roche = 1,
        Frau = 2,
        Mushroom = 3,
        Dryad = 4,
        Raccoon = 5,
        Chameon = 6,
        Events = 7,
        /// <summary>
        /// Value 8 is skipped; casting Owl (9) to a button index would be out of range.
        /// </summary>
        Owl = 9,
    };

    // Evoタイプ用ボタンインデックス
    public enum EvolButtonIndex
    {
        Roche = 0,
        Frau,
        Mushroom,
        Dryad,
        Raccoon,
        Chameon,
        Owl,
        Events,
        /// <summary>
        /// Max equals the button count, 8.
        /// </summary>
        Max,
    };

    // 進化素材ボタンインデックスを取得
    public static EvolButtonIndex GetPresentEvolButtonIndex(EvolType evolType)
    {
        // Any EvolType without a case, such as All, Invalid or an unnamed value, returns Roche
        // (0).
        var buttonIndex = EvolButtonIndex.Roche;

        // For example, Owl (9) gives button index 6 and Events (7) gives index 7.
        switch( evolType )
        {
        case EvolType.Chameon:
            buttonIndex = EvolButtonIndex.Chameon;
            break;
        case EvolType.Dryad:
            buttonIndex = EvolButtonIndex.Dryad;
            break;
        case EvolType.Events:
            buttonIndex = EvolButtonIndex.Events;
            break;
        case EvolType.Frau:
            buttonIndex = EvolButtonIndex.Frau;
            break;
        case EvolType.Mushroom:
            buttonIndex = EvolButtonIndex.Mushroom;
            break;
        case EvolType.Owl:
            buttonIndex = EvolButtonIndex.Owl;
            break;
        case EvolType.Raccoon:
            buttonIndex = EvolButtonIndex.Raccoon;
            break;
        case EvolType.Roche:
            buttonIndex = EvolButtonIndex.Roche;
            break;
        }

        return buttonIndex;
    }

    public static EvolType GetPresentEvolType( EvolButtonIndex buttonIndex )
    {
        // Max or any unnamed index falls back to Roche.
        var evolType = EvolType.Roche;

        switch (buttonIndex)
        {
            case EvolButtonIndex.Chameon:
                evolType = EvolType.Chameon;
                break;
            case EvolButtonIndex.Dryad:
                evolType = EvolType.Dryad;
                break;
            case EvolButtonIndex.Events:
                evolType = EvolType.Events;
                break;
            case EvolButtonIndex.Frau:
                evolType = EvolType.Frau;
                break;
            case EvolButtonIndex.Mushroom:
                evolType = EvolType.Mushroom;
                break;
            case EvolButtonIndex.Owl:
                evolType = EvolType.Owl;
                break;
            case EvolButtonIndex.Raccoon:
                evolType = EvolType.Raccoon;
                break;
            case EvolButtonIndex.Roche:
                evolType = EvolType.Roche;
                break;
        }

        return evolType;
    }
};
