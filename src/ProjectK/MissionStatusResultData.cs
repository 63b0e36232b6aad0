/*
 * Builds a quiz result summary from the QuestManager singleton. The constructor calls Reset, which
 * sets the chain to zero and creates empty dictionaries. MakeMissionStatusResultData then takes
 * the manager's maximum combo count and its per-genre and per-quiz-type correct-answer
 * dictionaries. It does nothing if no manager instance exists.
 */
using System.Collections.Generic;

public class MissionStatusResultData : AbstractData
{
    #region Variables

    public int numChain;
    public Dictionary<int, int> genreCorrectList;
    public Dictionary<int, int> quizTypeCorrectList;

    #endregion

    #region Super methods

    public MissionStatusResultData()
    {
        // Reset.
        Reset();
    }

    public override bool validateData()
    {
        return true;
    }

    #endregion

    #region Public methods

    public void Reset()
    {
        numChain = 0;
        genreCorrectList = new Dictionary<int, int>();
        quizTypeCorrectList = new Dictionary<int, int>();
    }

    public void MakeMissionStatusResultData()
    {
        QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
        // With no manager, the values from the last Reset or the last successful call stay in
        // place.
        if (questManager == null)
        {
            return;
        }

        // 最大ストリーク数取得.
        numChain = questManager.smComboNumMax;
        // ジャンル正解数取得.
        genreCorrectList = questManager.genreCorrectList;
        // クイズタイプ別正解数取得.
        quizTypeCorrectList = questManager.quizTypeCorrectList;
    }

    #endregion
}
