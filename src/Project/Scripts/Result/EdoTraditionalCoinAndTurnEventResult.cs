/// <summary>
/// コイン＆ターン(江戸)イベントのリザルト. 獲得ポイントとランク、クリアターン数、報酬の表示は ScoreAndTurnCoinEventResult のとおり.
/// </summary>
public class EdoTraditionalCoinAndTurnEventResult : ScoreAndTurnCoinEventResult
{
}
