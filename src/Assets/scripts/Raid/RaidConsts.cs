/// <summary>
/// Raid enums: system IDs, rematch replies, and submission categories.
/// </summary>
public enum RAIDSYSTEMID
{
    None,
    AnimCurveInfo,
}

public enum REMATCH_REPLY_TYPE
{
    None,
    Accept,
    Cancel,
}

public enum RaidSubmissionCategory
{
    Invalid = 0,
    /// <summary>
    /// Later members count up from 1000, so NumUsedSpSkill is 1008.
    /// </summary>
    ChangeStatus = 1000,
    TeamCorrectRate,
    MaxDamagePerTurn,
    NumClearTurn,
    AliveCharAll,
    NoContinue,
    NumCorrectAll,
    NumAliveChar,
    NumUsedSpSkill,
}
