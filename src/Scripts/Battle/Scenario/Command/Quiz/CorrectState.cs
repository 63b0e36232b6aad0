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

        Max       = 3
    };
}
