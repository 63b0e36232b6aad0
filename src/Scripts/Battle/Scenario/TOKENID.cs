/// <summary>
/// TOKENID
/// </summary>
public enum TOKENID
{
    /// <summary>
    /// Sits below every other value, so it never collides with a character code.
    /// </summary>
    Others = -1,

    /// <summary>
    /// Zero, matching the char code of '\0' and the enum's default value.
    /// </summary>
    Null = 0,

    /// <summary>
    /// Single-character tokens take their character's code as their value, so casting a char gives
    /// its token directly; for example, (TOKENID)'(' is ParenL (40). A char with no member casts to
    /// an unnamed value.
    /// </summary>
    ParenL = '(',
    ParenR = ')',
    BraceL = '{',
    BraceR = '}',
    BracketL = '[',
    BracketR = ']',

    Plus = '+',
    Minus = '-',
    Multi = '*',
    Divide = '/',
    Mod = '%',
    Not = '!',

    And = '&',
    Or = '|',
    Xor = '^',

    Colon = ':',
    Semicolon = ';',

    Assign = '=',

    Sharp = '#',
    /// <summary>
    /// Holds the backslash code, 92.
    /// </summary>
    Yen = '\\',
    Comma = ',',
    SingleQuo = '\'',
    DoubleQuo = '\"',

    /// <summary>
    /// Starts at 150, above the largest character code used here, '}' (125), so the auto-numbered
    /// tokens after it cannot collide with any single-character token.
    /// </summary>
    Equal = 150, // ==
    NotEqual, // !=

    /// <summary>
    /// Less and Great are not character-valued; Less is 152 and Great is 154.
    /// </summary>
    Less, // <
    LessEqual, // <=

    Great, // >
    GreatEqual, // >=

    AndAnd, // &&
    OrOr, // ||

    Increment, // ++
    Decrement, // --

    /// <summary>
    /// Ident is 160; IntNumber, DoubleNumber, String and Letter follow at 161 to 164.
    /// </summary>
    Ident,

    IntNumber,
    DoubleNumber,
    String,
    Letter,

    Digit,

    Void,
    Int,

    /// <summary>
    /// Keyword tokens If through Return run from 168 to 177.
    /// </summary>
    If,
    Else,

    For,
    While,

    Switch,
    Case,
    Default,

    Break,
    Continue,

    Return,

    /// <summary>
    /// Log is 178, and each member after it adds one, up to SupportPlayerResurrectionGuard at 279.
    /// </summary>
    Log,
    Random,
    Exit,
    EnemyGetHp,
    EnemyGetTurn,
    EnemyStunState,
    EnemyAngryState,
    EnemyPlayMotion,
    EnemyAttack,
    EnemyAttackAll,
    EnemyAttackMulti,
    EnemyChangeAttr,
    EnemyAngry,
    EnemySkill,
    EnemySetTurn,
    EnemyGetMaxHp,
    EnemyCheckBuff,
    EnemySetAtk,
    EnemyGetAtk,
    EnemySetStunValue,
    EnemyGetStunValue,
    EnemySetStunMagnification,
    EnemySetAnswerDamageLocatorSpecificQuiz,
    EnemyAddDamageSelf,
    EnemyGetAttr,
    EnemySummonAttack,
    EnemyGetPartsHp,
    EnemySetMotionName,
    EnemySetMaterialPropertyColor,
    EnemySetMaterialPropertyAddColor,
    EnemySetMaterialPropertyMulColor,
    EnemySetMaterialPropertyMatcap,
    EnemySetMaterialPropertyFastRim,
    EnemySetMaterialPropertyFlash,
    EnemySetRepopID,
    EnemyCheckContainsPredationEnemyID,
    EnemyClearPredationEnemyIDList,
    EnemySkillNoReturnIdleMotion,
    EnemySetSelfBuff,
    EnemyRemoveSelfBuff,
    EnemyCheckSelfBuff,
    UIShowTopInfo,
    UIShowNpcWindow,
    UIShowChangeableNpcWindow,
    EffectAngry,
    EffectDelete,
    EffectCreateUniqueEffect,
    PlayerCheckUsedSpSkill,
    PlayerCheckUsedSpSkillOneShot,
    PlayerCheckAlive,
    PlayerCheckLastSelectQuizGenre,
    PlayerCheckLastCorrectMemberNum,
    PlayerCheckMemberNumLowerHpRatio,
    PlayerCheckCardNumDead,
    MenuShowText,
    Wait,
    CameraSetMotionName,
    BgmPlay,
    BgmStop,
    BgmPlayWithIntro,
    BgmPlaySE,
    QuizChgCharaStart,
    QuizChgCharaSetParamCorrect,
    QuizChgCharaSetParamIncorrect,
    QuizChgCharaNumQuestion,
    QuizChgCharaSetupEffect,
    QuizMultiAnswerStart,
    EnableQteAfterIdleMotion,
    QteOtherEnemySetStart,
    QteOtherEnemySetParamCorrect,
    QteOtherEnemySetParamInCorrect,
    ChangeBattleMap,
    GetCurrentBattleMap,
    EnemyOtherStunState,
    EnemyGetOtherHp,
    EnemyGetOtherGlobalParam,
    EnemyOtherDeadState,
    CheckChargeSkill,
    SetDeathAnimationRate,
    GetEnemyPreemptiveAttackFlag,
    EnemyDeactivateOtherEnemy,
    EnemyAttachEnemyObject,
    EnemyPlayMotionOther,
    QuizYesNoStart,
    QuizYesNoSetup,
    QuizYesNoCorrectSetup,
    QuizBrainStart,
    QuizChgCharaSetParamIncorrectSingleTarget,
    QuizSetQteAnswerLoopAnimation,
    QuizBrainAnswerIsHtk,
    QuizMemoryStart,
    QuizMemoryAdd,
    QuizMemoryLoopMotionAdd,
    QuizMemoryCorrectConnectLoopMotion,
    QuizHideAnswerWindowResultMotion,
    QuizHideDeckAfterQte,
    QuizOverrideSpotPicturePanel,
    ChangeGameOver,
    SupportPlayerRecover,
    SupportPlayerResurrection,
    SupportPlayerAddChain,
    SupportPlayerResurrectionGuard,


    /// <summary>
    /// Eof takes 280, one above the last member, and is the largest value.
    /// </summary>
    Eof
};
