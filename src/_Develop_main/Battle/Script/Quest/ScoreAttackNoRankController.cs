/// <summary>
/// ランクなしスコアアタック(聖域イベントなど)のクエスト中コントローラ. 振る舞いはスコアアタックと同じ.
/// </summary>
public class ScoreAttackNoRankController : ScoreAttackController
{
}
