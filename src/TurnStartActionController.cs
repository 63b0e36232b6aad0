/// <summary>
/// ターンスタートアクションイベントのクエスト中コントローラー.
/// UI(uip_)のオブジェクトに付き、イベントの表示・非表示の単位になる. アクション自体は DeckManager.PlayTurnStartAction.
/// </summary>
public class TurnStartActionController : QuestEventControllerBase
{
}
