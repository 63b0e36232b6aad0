using System;
using UnityEngine;

/// <summary>
/// 出題ジャンルの選択 (設定画面から開く Prefabs/TopMenu/SelectGenre).
/// ジャンルのボタンで選択を切り替え、閉じる時に選んだジャンルを返します.
/// </summary>
public class SelectGenre : MonoBehaviour
{
	// ジャンルのボタン (ButtonID にジャンルのビット UserStatusData.SELECT_GENRE_BIT)
	[SerializeField] private EX2D_Button[] m_genreButtons = null;
	// 選択中の印 (m_genreButtons と同じ並び)
	[SerializeField] private GameObject[] m_checkMarks = null;

	private UserStatusData.SELECT_GENRE_BIT m_selectGenre;
	private Action<UserStatusData.SELECT_GENRE_BIT> m_onClose;

	public void Initialize(UserStatusData.SELECT_GENRE_BIT selectGenre, Action<UserStatusData.SELECT_GENRE_BIT> onClose)
	{
		m_selectGenre = selectGenre;
		m_onClose = onClose;
		Refresh();
	}

	private void Refresh()
	{
		// Stops at the shorter array, so extra buttons or marks are left untouched.
		for (int i = 0; i < m_genreButtons.Length && i < m_checkMarks.Length; i++)
		{
			UserStatusData.SELECT_GENRE_BIT bit = (UserStatusData.SELECT_GENRE_BIT)m_genreButtons[i].ButtonID;
			// A ButtonID holding several bits shows as checked only when all of them are selected.
			m_checkMarks[i].SetActive((m_selectGenre & bit) == bit);
		}
	}

	// ジャンルのボタン
	void OnPressedGenre(EX2D_Button button)
	{
		// XOR toggles the bits, so a second press restores the earlier selection.
		m_selectGenre ^= (UserStatusData.SELECT_GENRE_BIT)button.ButtonID;
		Refresh();
	}

	// 閉じるボタン
	void OnPressedClose(EX2D_Button button)
	{
		// The callback gets the selection as it is at close. The object is destroyed even when no
		// callback was given.
		if (m_onClose != null)
		{
			m_onClose(m_selectGenre);
		}
		Destroy(gameObject);
	}
}
