/*
 * Base boss button that holds the boss texture, a frame-press callback and a type, and reports
 * whether it is on screen through an optional RaidButtonRenderCheck.
 */
using UnityEngine;

public class RaidBossButtonBase : MonoBehaviour
{
    [SerializeField]
    protected GameObject m_bossIcon;	// ボスの画像

    [SerializeField]
	protected RaidButtonRenderCheck m_RenderCheck = null;
	
	/// <summary>
	/// Reads false when no render check is assigned.
	/// </summary>
	public bool IsRendering { get { return ( this.m_RenderCheck == null )? false : this.m_RenderCheck.IsRendering; } }

    protected int m_index;

    protected System.Action<int> m_onFrame;
    protected BUTTON_TYPE m_type;

    public BUTTON_TYPE TYPE
    {
        get { return m_type; }
    }

    public enum BUTTON_TYPE
    {
        UNDEFINED,

        NORMAL,
        EVENT,

        MAX
    }

    /// <summary>
    /// Both press callbacks receive this index, so set it before the button can be pressed.
    /// </summary>
    public void Initialize(int _index)
    {
        m_index = _index;
    }

    public void SetData(Texture2D _bossTex, System.Action<int> _onFrame, BUTTON_TYPE _type)
    {
        m_bossIcon.renderer.material.mainTexture = _bossTex;      

        m_onFrame = _onFrame;
        m_type = _type;
    }

    private void OnPressedFrame(EX2D_Button _btn)
    {
        if (null != m_onFrame) {
			m_onFrame(m_index);
		}
    }
}
