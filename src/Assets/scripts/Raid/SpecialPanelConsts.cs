/// <summary>
/// Special panel enums: buff types, parameter kinds, and panel types with aliases.
/// </summary>
public enum SPBUFFTYPE
{
    None,
    AtkUpBoost,
    Guard,
    Regeneration,
    Reraise,
    StatusGuard,
    StatusUpHp,
    StatusUpAtk,
}

public enum SPPANELPARAMTYPE
{
    None,
    Percent,
    Value,
}

public enum SPPANELTYPE
{
    None,
    RecoverHp,
    AtkUp,
    GuardUp,
    NumChainUp,
    SkillBoost,
    ScoreDown,
    AddRemainTime,
    /// <summary>
    /// Aliases share values with earlier members; GOLD equals GuardUp, 3.
    /// </summary>
    NONE = None,
    GOLD = GuardUp,
    TimeUp = AddRemainTime,
    NOTSET = None,
    DEATON = NumChainUp,
    HITORIDE_PANEL = ScoreDown,
}
