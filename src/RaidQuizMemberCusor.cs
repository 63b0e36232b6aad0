using UnityEngine;

/// <summary>
/// レイドクイズ(複数解答) 誰のターンかを示すメンバーカーソル
/// </summary>
public class RaidQuizMemberCusor : MonoBehaviour
{
    private static readonly string[] SPRITE_NAMES = {"gd_icon_1", "gd_icon_2", "gd_icon_3", "gd_icon_4", "gd_icon_5"};

	//Inspectorに表示するもの一覧

    [SerializeField]
    private exSprite m_Icon;            // メンバーのアイコン
    [SerializeField]
    private GameObject m_TurnCursor;    // ターン中を表すカーソル
    [SerializeField]
    private GameObject m_MyMark;        // 自分を表すマーク

	//Inspectorに表示するもの一覧ここまで

    private bool m_IsActiveTurn = false;

    /// <summary>メンバーID</summary>
    public long MemberID { get; private set; }

    /// <summary>解答した選択肢の番号 (未解答は -1)</summary>
    public int AnswerIndex { get; private set; }

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="memberNumber">メンバー番号(アイコンの色).</param>
    /// <param name="memberID">メンバーID.</param>
    /// <param name="isMine">自分か.</param>
    public void Initialize(int memberNumber, long memberID, bool isMine)
    {
        MemberID = memberID;
        AnswerIndex = -1;

        // A number outside the five icons keeps the current sprite.
        if (memberNumber >= 0 && memberNumber < SPRITE_NAMES.Length)
        {
            Utils.ReplaceSpriteByName(m_Icon, SPRITE_NAMES[memberNumber], false, true);
        }
        m_MyMark.SetActive(isMine);
        // Setting the flag first lets DeactiveTurn get past its early return, so the cursor is
        // always hidden after init.
        m_IsActiveTurn = true;
        DeactiveTurn();
    }

    /// <summary>解答する</summary>
    public void Answer(int answerIndex)
    {
        AnswerIndex = answerIndex;
    }

    /// <summary>ターン表示にする (新たにターンになった時 true)</summary>
    public bool ActiveTurn()
    {
        // Returns false when the turn is already shown, so callers react only to a new turn.
        if (m_IsActiveTurn)
        {
            return false;
        }
        m_IsActiveTurn = true;
        m_TurnCursor.SetActive(true);
        return true;
    }

    /// <summary>ターン表示を消す</summary>
    public void DeactiveTurn()
    {
        if (!m_IsActiveTurn)
        {
            return;
        }
        m_IsActiveTurn = false;
        m_TurnCursor.SetActive(false);
    }
}
