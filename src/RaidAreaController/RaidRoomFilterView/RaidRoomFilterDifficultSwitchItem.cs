/*
 * Represents one entry of the difficulty list. Setup fills the label and stores the values and a
 * callback; a press hands the label text, stored difficulty and index to that callback.
 */
using UnityEngine;
using System;

public class RaidRoomFilterDifficultSwitchItem : MonoBehaviour {

    [SerializeField]
    private SysFontText m_RaidDifficutLabel = null;
    [SerializeField]
    private BoxCollider m_buttonCollider = null;

    int m_CurrentDifficulty;
    int m_CurrentIdx;
    Action<string, int,int> m_SwitchItemOnPressed = null;

    public void Setup(int idx, string dstr, int difficulty, int realDif, Action<string, int, int> onPressedCallback)
    {
        m_RaidDifficutLabel.Text = MakeDifficultText(dstr, difficulty);
        // realDif, not the displayed difficulty, is what GetDifficult returns and the callback
        // receives.
        m_CurrentDifficulty = realDif;
        m_CurrentIdx = idx;
        Vector3 collider = m_buttonCollider.size;
        const float boxWidth = 180;
        const float boxHeight = 25.0f;
        // The collider is forced to 180 × 25 while keeping its depth, and GetItemSize reports that
        // size.
        m_buttonCollider.size = new Vector3(boxWidth, boxHeight, collider.z);
        m_SwitchItemOnPressed = onPressedCallback;
    }
    public Vector3 GetItemSize()
    {
        return m_buttonCollider.size;
    }
    private void OnPressedButton(EX2D_Button button)
    {
        if (m_SwitchItemOnPressed != null)
        {
            m_SwitchItemOnPressed(m_RaidDifficutLabel.Text, m_CurrentDifficulty,m_CurrentIdx);
        }
    }
    private string MakeDifficultText(string dstr,int diff)
    {
        return dstr + " ★ " + diff.ToString();
    }
    public string GetLabelText()
    {
        return m_RaidDifficutLabel.Text;
    }
    public int GetDifficult()
    {
        return m_CurrentDifficulty;
    }
}
