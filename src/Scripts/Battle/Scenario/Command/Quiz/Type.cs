/*
 * Lists quiz kinds; PanelQTE is pinned to 15, so 14 is skipped and Max becomes 20, while Default
 * equals Answers4 (0).
 */
namespace Quiz
{
    public enum Type
    {
        Answers4,
        MaruBatu,
        Multi,
        Sort,
        Slide,
        ChangeChara,
        QSMultiAnswers,
        QSYesNo,
        LineMatching,
        JudgeGroup,
        QTE,
        QTEMultiAnswers,
        TraceChara,
        NewMaruBatu,
        PanelQTE = 15,
        BlankPicture,
        SpotPicture,
        NewSpotPicture,
        SingleQTE,
        Max,
        Default = Answers4
    }
}
