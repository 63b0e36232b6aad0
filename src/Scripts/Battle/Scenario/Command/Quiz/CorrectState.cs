/*
 * Defines quiz answer outcomes, with Max (3) after the real states; every alias below it equals
 * Unsettled (0), so comparisons cannot tell them apart.
 */
namespace Quiz
{
    /// <summary>
    /// CorrectState
    /// </summary>
    public enum CorrectState
    {
        Unsettled = 0,

        Correct   = 1,

        Incorrect = 2,

        Max       = 3,

        // 未回答(判定前)
        NoAnswer     = Unsettled,
        NotAnswered  = Unsettled,
        Wait         = Unsettled,
        NONE_        = Unsettled,
        NOT_EXECUTE  = Unsettled,
        Not_Selected = Unsettled,

        Error        = Unsettled
    };
}
