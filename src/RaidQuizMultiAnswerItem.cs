/*
 * A single answer choice in the raid quiz: Initialize sets its text and index, resets its covers
 * and cursor, and stores a click callback. OnClick forwards to that callback until Select runs.
 * Select shows the selection cover and a member cursor, then drops the callback. Collect swaps the
 * selection cover for the correct-answer cover, and FallOutAnimation slides the item away.
 */
using UnityEngine;

/// <summary>
/// レイドクイズ 解答項目
/// </summary>
public class RaidQuizMultiAnswerItem : MonoBehaviour
{
    /// <summary>
    /// 解答先クリック時の処理デリゲード.
    /// </summary>
    public delegate void OnClickDelegate(RaidQuizMultiAnswerItem item);

	//========================================================================================================================================

	//Inspectorに表示するもの一覧
	
	[SerializeField]
	private SysFontText m_Text;     // 表示テキスト
	[SerializeField]
	private GameObject m_SelectCover;    // 選択されたときのカバー.
	[SerializeField]
	private GameObject m_CollectCover;    // 正解された時のカバー.
	[SerializeField]
	private exSprite m_MemberCursor;	// 誰が選択したか表すカーソル

	//Inspectorに表示するもの一覧ここまで
	
	//========================================================================================================================================
	
	private OnClickDelegate m_OnClick;
	
    /// <summary>
    /// 選択肢の番号. (0 なら 1, 1 なら 2 ... のように数えます)
    /// </summary>
    public int AnswerIndex { get; private set; }

    public bool IsSelected { get; private set; }

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="text">テキスト.</param>
    /// <param name="index">番号.</param>
    /// <param name="onClick">クリックされたときの処理.</param>
    public void Initialize(string text, int index, OnClickDelegate onClick)
    {
        // Both covers and the member cursor start hidden, so a reused item shows no leftover state
        // from a previous question.
        m_Text.Text = text;
        m_SelectCover.SetActive(false);
        m_CollectCover.SetActive(false);
		m_MemberCursor.gameObject.SetActive(false);

        AnswerIndex = index;
        m_OnClick = onClick;
    }

    void OnClick()
    {
        // The null check matters because Select clears the callback, and any click after a
        // selection is silently ignored.
        if (m_OnClick != null)
        {
            m_OnClick(this);
        }
    }

    /// <summary>
    /// num picks one of five cursor sprites, so it must be 0 to 4; any other value throws an
    /// IndexOutOfRangeException on the array lookup.
    /// </summary>
    public void Select(int num)
    {
        EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.Select, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
        m_SelectCover.SetActive(true);
        IsSelected = true;
		string[] attChar = {"gd_icon_1", "gd_icon_2", "gd_icon_3", "gd_icon_4", "gd_icon_5"};
		// カーソルをゲストキャラに対応するアイコンに変更.
		Utils.ReplaceSpriteByName(m_MemberCursor, attChar[num], false, true);
		m_MemberCursor.gameObject.SetActive(true);
        // Clearing the callback locks this item so it cannot be clicked again.
        m_OnClick = null;
		// MoveFrom starts the cursor at local x 80 and eases it back to its current position over
		// 0.5 seconds.
		iTween.MoveFrom(m_MemberCursor.gameObject, iTween.Hash("x", 80f, "isLocal", true, "easeType", "easeOutExpo", "time", 0.5f));
    }

    public void Collect()
    {
        // Only a selected item turns into the correct-answer cover; an unselected item is left
        // unchanged.
        if (IsSelected)
        {
            m_SelectCover.SetActive(false);
            m_CollectCover.SetActive(true);
        }
    }

    public void FallOutAnimation()
    {
        // The move is relative: the item drops 500 units on local y over 0.6 seconds, accelerating
        // as it goes.
        iTween.MoveBy(gameObject, iTween.Hash("y", -500f, "isLocal", true, "easeType", iTween.EaseType.easeInCubic, "time", 0.6f));
    }
}
