/// <summary>
/// Battle camera motions; None is -1, so BattleStart is 0 and Max equals the motion count.
/// </summary>
public enum BTLCAMERA_MOTIONID
{
    None = -1,
    BattleStart,
    Default,
    QuizAnswer,
    PlayerAttack,
    EnemyAttack,
    EnemyDeath,
    PlayerSkillSS,
    EnemyMultiAttack,
    StunIn,
    AngryIn,
    Revive,
    Max
}
