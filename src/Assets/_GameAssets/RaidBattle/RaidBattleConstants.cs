/// <summary>
/// レイドバトルの定数
/// </summary>
public static class RaidBattleConstants
{
    // モーション・AIのフレーム指定の基準FPS
    public const float BATTLE_TARGET_FPS = 30f;
}

/// <summary>
/// 協力クイズで上書きする問題のジャンル(QuizData.CoopOverrideQuizInfo.genre)
/// </summary>
public enum QUIZ_GENRE
{
    COOP_SPOT_PICTURE = 0,
}
