/*
 * Boss selection button that adds a title, a subtitle and a separate icon-press callback on top of
 * the base frame button.
 */
using UnityEngine;

public class RaidBossButton : RaidBossButtonBase
{
    [SerializeField]
    protected SysFontText m_titleText;

    [SerializeField]
    protected SysFontText m_subText;

    protected System.Action<int> m_onIcon;

    public void SetData(string _titleText, string _subText, Texture2D _bossTex, System.Action<int> _onFrame, System.Action<int> _onIcon, BUTTON_TYPE _type)
    {
        SetData(_bossTex, _onFrame, _type);

        m_titleText.Text = _titleText;
        m_subText.Text = _subText;

        m_onIcon = _onIcon;
    }

    /// <summary>
    /// Passes the index set by Initialize, and does nothing if no icon callback was given.
    /// </summary>
    private void OnPressedIcon(EX2D_Button button)
    {
        if (null != m_onIcon) {
			m_onIcon(m_index);
		}
    }
}
