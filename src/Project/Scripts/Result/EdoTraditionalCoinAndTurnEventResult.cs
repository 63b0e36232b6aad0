/// <summary>
/// コイン＆ターン(江戸)イベントのリザルト. 獲得ポイントとランク、報酬の表示は PointResultBase のとおり.
/// </summary>
public class EdoTraditionalCoinAndTurnEventResult : PointResultBase
{
}
