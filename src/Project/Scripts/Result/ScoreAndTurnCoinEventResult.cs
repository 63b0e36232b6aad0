using UnityEngine;

/// <summary>
/// スコア＆ターンコインイベントのリザルト. 獲得ポイントとランク、報酬の表示は EndlessBattleEventResult のとおり、クリアターン数を添える.
/// </summary>
public class ScoreAndTurnCoinEventResult : EndlessBattleEventResult
{
	[SerializeField] private exSpriteFont m_clearTurnCount;	// クリアターン数

	protected override void Prepare()
	{
		m_clearTurnCount.text = GetDisplayLimiteValue(m_actScoreQuestData.clearTurnCount, VALUE_TYPE.VALUE_TYPE_TURN_COUNT).ToString();
		m_clearTurnCount.Commit();
		base.Prepare();
	}
}
