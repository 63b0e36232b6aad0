/// <summary>
/// オーブ付きエンドレスバトルイベントのリザルト. 獲得ポイントとランク、報酬の表示は PointResultBase のとおり.
/// </summary>
public class EndlessBattleWithOrbEventResult : PointResultBase
{
}
