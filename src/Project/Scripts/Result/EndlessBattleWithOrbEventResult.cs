/// <summary>
/// オーブ付きエンドレスバトルイベントのリザルト. 獲得ポイントとランク、報酬の表示は EndlessBattleEventResult のとおり.
/// </summary>
public class EndlessBattleWithOrbEventResult : EndlessBattleEventResult
{
}
