using UnityEngine;

/// <summary>
/// 投票イベント(コニー)の初回演出. 演出の流れは VoteEffectManager と同じ.
/// </summary>
public class KonyEventVoteEffectManager : VoteEffectManager
{
}
