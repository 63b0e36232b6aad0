/*
 * DialogBase subclass for plain framed windows. Init picks a registered border style, sizes the
 * frame, places the optional header and the back button from that size, and stores a callback that
 * OnPressedBackButton runs once.
 */
using UnityEngine;

public class SimpleDialog : DialogBase {
	/// <summary>
	/// Used by SetBackButtonPosition: the button is offset from the frame's left edge by a share of
	/// its sprite width, and from the centre by a share of the frame height.
	/// </summary>
	private const float 	BACK_BUTTON_X_POS_RATIO 	= 0.4166f;
	private const float 	BACK_BUTTON_Y_POS_RATIO 	= 0.475f;

	private const float		BG_Z_POS					= -1.0f;
	private const float		BACK_BUTTON_Z_POS			= -2.0f;

	public delegate void PressBackButtonCallback();
	public enum BackGroundBorderType
	{
		DEFAULT			= 0,
		FRIEND_LIST		= 1,
		DIE_DIALOG		= 2,
        MAX             = 3,
	}

	[System.Serializable]
	public class BorderInfo
	{
		public exGUIBorder border;	
		public string textureName;
	}

	[SerializeField]
	private BorderInfo[]			m_registerBorderInfo	= null;
	[SerializeField]
	private exSpriteBorder			m_appendHeader			= null;
	[SerializeField]
	private GameObject				m_backButton			= null;

	private PressBackButtonCallback m_callback				= null;

    public void Init(float _width, float _height, BackGroundBorderType _type ,PressBackButtonCallback _onPressedBackButton, bool isRequiredAppendHeader = false)
    {
		exGUIBorder		border		= null;
		string			textName	= string.Empty;
		GetBorderInfo(_type, out border, out textName);
		SetGUIBorder(border, textName);
        // The height is set before SetBackButtonPosition reads Frame.height. An unregistered
        // border type leaves the frame's border as it was, because SetGUIBorder rejects the empty
        // texture name.
        SetHeight(_height);
        SetWidth(_width);
		InitAppendHeader(_width, _height, isRequiredAppendHeader);
		SetBackButtonPosition(_width, _height);
		m_callback				= _onPressedBackButton;
    }

	private void InitAppendHeader(float _width, float _height, bool isActive)
	{
		if(m_appendHeader == null)
		{
			return;
		}

		if(!isActive)
		{
			m_appendHeader.gameObject.SetActive(false);
			return;
		}
		
		// The header spans 70% of the width at half the height, e.g. 400x300 gives width 280 at y
		// 150.
		m_appendHeader.width		= _width * 0.7f;
		m_appendHeader.transform.localPosition	= new Vector3(0, _height / 2, 0);
	}

	private void SetBackButtonPosition(float _width, float _height)
	{
		if(m_backButton == null)
		{
			return;
		}

		exSprite sprite				= m_backButton.GetComponent<exSprite>();
		// For example, width 400, sprite width 60 and frame height 300 give x = -200 + 60 * 0.4166
		// ≈ -175.0, y = 142.5 and z = -2.
		m_backButton.transform.localPosition	= new Vector3(_width * -0.5f + sprite.width * BACK_BUTTON_X_POS_RATIO, Frame.height * BACK_BUTTON_Y_POS_RATIO, BACK_BUTTON_Z_POS);
	}

    private void OnPressedBackButton()
	{
		if(m_callback != null)
		{
			m_callback();
			// Cleared so that only the first press invokes the callback.
			m_callback			= null;
		}
    }

	private void GetBorderInfo(BackGroundBorderType _t, out exGUIBorder _border, out string _textureName)
	{
		_border					= null;
		_textureName			= string.Empty;

		// A type index past the registered array yields a null border and an empty name.
		if(m_registerBorderInfo == null ||m_registerBorderInfo.Length <= (int)_t)
		{
			return;
		}

		_border					= m_registerBorderInfo[(int)_t].border;
		_textureName			= m_registerBorderInfo[(int)_t].textureName;
		return;
	}

	public Transform GetWindowTrans()
	{
		return window.transform;
	}

}
