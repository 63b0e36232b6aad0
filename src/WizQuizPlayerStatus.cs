/*
 * Holds one player's quiz progress as a serializable record. It tracks correct and passed counts
 * for normal and climax questions, extra time for each kind, answer time, the user ability and
 * per-question result lists. The properties only add counters: 3 correct plus 1 pass gives
 * NormalProgressCount 4, and AnswerCount adds the correct answers of both kinds.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// プレイヤーの状態
/// </summary>
[Serializable]
public class WizQuizPlayerStatus
{
	public int normalAnswerCount = 0;					// 通常問題正解数
	public int climaxAnswerCount = 0;					// クライマックス問題正解数
	public int normalPassCount = 0;						// 通常問題パス数
	public int climaxPassCount = 0;						// クライマックス問題パス数
	public float normalAdditionalTime = 0;				// 通常問題の追加時間
	public float climaxAdditionalTime = 0;				// クライマックス問題の追加時間
	public float answerTime = 0;						// 回答時間
	public WizQuizData.UserAbility userAbility = new WizQuizData.UserAbility();				// ユーザーアビリティ

	public List<WizQuizResultPost.NormalResult> normalResults = new List<WizQuizResultPost.NormalResult>();		// 通常クイズ回答結果
	public List<WizQuizResultPost.ClimaxResult> climaxResults = new List<WizQuizResultPost.ClimaxResult>();		// クライマックスクイズ回答結果
	
	public int NormalProgressCount { get { return normalAnswerCount + normalPassCount; } }
	public int ClimaxProgressCount {get {return climaxAnswerCount + climaxPassCount;}}
	public int AnswerCount { get { return normalAnswerCount + climaxAnswerCount; } }
}
