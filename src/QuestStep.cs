/*
 * Describes one quest step with its drop settings. A step is either a treasure event that carries
 * quiz data or a battle that carries enemy data, and QuestStepData builds these from JSON. The
 * enums give the integer codes that the int fields type and dropType are compared against or
 * converted from.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// クエストの1ステップ分の情報（イベント・バトル情報）
/// </summary>
[Serializable]
public class QuestStep
{
    public enum BoxType
    {
        Normal = 0,
        Rare = 1,
        Plus = 2,
        Book = 3,
        Max = 4,
    }

    public enum DROP_TYPE
    {
        NONE = 0,
        DROP_EVENT_TREASURE = 1,
        MAX = 2,
    }

    public enum ENCOUNT_EVENT_TYPE
    {
        NONE = 0,
        BATTLE = 1,
        TREASURE_CARD = 2,
        TREASURE_CRYSTAL = 3,
        TREASURE_MONEY = 4,
        TREASURE_HEAL = 5,
        TREASURE_SKILL_BOOST = 6,
        EVENT_TREASURE = 7,
        TREASURE_COLLECT_EVENT = 8,
        MAX = 9,
    }

    /// <summary>
    /// This is the raw ENCOUNT_EVENT_TYPE code from JSON, stored as an int, so unknown values are
    /// kept unchanged.
    /// </summary>
    public int type;
    public int val;
    public int dropEnemyId;
    public int boxType;
    /// <summary>
    /// This is null for battle steps. QuestStepData sets it only when at least one quiz passed
    /// validation.
    /// </summary>
    public List<QuizData> treasureQuizDataList;
    public int dropType;
    public int dropVal;
    public BattleEnemyData battleEnemyData;
    /// <summary>
    /// This stays null unless the step JSON had rpEnIds.
    /// </summary>
    public List<int> repopEnemyIdList;

    public QuestStep(int type, int val, int dropEnemyId, int boxType, List<QuizData> treasureQuizDataList, int dropType, int dropVal)
    {
        this.type = type;
        this.val = val;
        this.dropEnemyId = dropEnemyId;
        this.boxType = boxType;
        this.treasureQuizDataList = treasureQuizDataList;
        this.dropType = dropType;
        this.dropVal = dropVal;
    }

    public QuestStep()
    {
    }

    /// <summary>
    /// バトルエネミーのテクスチャを全て解放する
    /// </summary>
    public void ReleaseAllTexture()
    {
        // Steps without battle data have nothing to release, so the call is skipped instead of
        // dereferencing null.
        if (this.battleEnemyData != null)
        {
            this.battleEnemyData.ReleaseAllTexture();
        }
    }

    /// <summary>
    /// ステップ情報をログへ書き込む
    /// </summary>
    public void printData()
    {
        if (this.treasureQuizDataList != null)
        {
            for (int i = 0; i < this.treasureQuizDataList.Count; i++)
            {
                this.treasureQuizDataList[i].printQuizData();
            }
        }

        if (this.battleEnemyData != null)
        {
            this.battleEnemyData.printData();
        }

        if (this.repopEnemyIdList != null)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("repopEnemyIdList [");
            for (int i = 0; i < this.repopEnemyIdList.Count; i++)
            {
                sb.Append(" " + this.repopEnemyIdList[i]);
                if (i + 1 != this.repopEnemyIdList.Count)
                {
                    sb.Append(",");
                }
            }
            sb.Append(" ]");
        }
    }

    /// <summary>
    /// ドロップタイプをエンカウントイベントタイプの値に変換する
    /// </summary>
    public int ChangeDropTypeToEncountEventTypeInt(int dropType)
    {
        // Only DROP_EVENT_TREASURE (1) maps to EVENT_TREASURE (7). Every other value, including
        // NONE (0) and out-of-range codes, falls back to TREASURE_CARD (2).
        if ((DROP_TYPE)dropType == DROP_TYPE.DROP_EVENT_TREASURE)
        {
            return (int)ENCOUNT_EVENT_TYPE.EVENT_TREASURE;
        }
        return (int)ENCOUNT_EVENT_TYPE.TREASURE_CARD;
    }
}
