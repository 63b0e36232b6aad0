using UnityEngine;

/// <summary>
/// 投票イベント(コニー)のエントリー一覧 (Prefabs/Event/Kony/KonyEventVoteInfoListManager).
/// 一覧は VoteInfoListManager と同じ. タッチ判定からはスクロールを OnScroll で受け取る.
/// </summary>
public class KonyEventVoteInfoListManager : VoteInfoListManager
{
	private void OnScroll(TouchCollision.MoveParam param)
	{
		if (m_swipeListCtrl != null && m_swipeBlock == false)
		{
			m_swipeListCtrl.speed = param.curMove.y;
			m_swipeListCtrl.state = QuestListCtrl.State.SWIPE;
		}
	}
}
