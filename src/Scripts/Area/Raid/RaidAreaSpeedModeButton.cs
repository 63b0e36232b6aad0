/*
 * Shows and reports the choice between normal and double speed for a raid area. Init sets the
 * sprites and stores the callback. The two click handlers pass false for normal or true for speed
 * to that callback, and do nothing while touch is disabled.
 */
using UnityEngine;

public class RaidAreaSpeedModeButton : MonoBehaviour
{
	public delegate void OnClickButton(bool isActive);
	
	[SerializeField] private exSprite m_NormalModeSprite;
	[SerializeField] private exSprite m_SpeedModeSprite;

	private OnClickButton m_OnClickCallback;

	/// <summary>
	/// Touch starts enabled, so clicks reach the callback until DisableTouch is called.
	/// </summary>
	private bool m_IsEnableTouch = true;

	// ============================================================================

	// (isActive = 0:通常速度, 1:倍速)
	public void Init(bool isActive, OnClickButton onClickCallback)
	{
		SetButtonSprite( isActive );
		m_OnClickCallback = onClickCallback;
	}

	// タッチを有効にする物
	public void EnableTouch()
	{
		m_IsEnableTouch = true;
	}

	// タッチを無効にする物
	public void DisableTouch()
	{
		m_IsEnableTouch = false;
	}

	private void OnClickSpeedButton(EX2D_Button button)
	{
		if( m_IsEnableTouch == false )
		{
			return;
		}

		if( m_OnClickCallback != null )
		{
			// Clicking does not change the sprites; they change only through Init or
			// SetButtonSprite.
			m_OnClickCallback(true);
		}
	}

	private void OnClickNormalButton(EX2D_Button button)
	{
		if( m_IsEnableTouch == false )
		{
			return;
		}
		if( m_OnClickCallback != null )
		{
			m_OnClickCallback(false);
		}
	}

	public void SetButtonSprite(bool isActive)
	{
		// True grays the normal sprite and colors the speed sprite; false does the reverse, so one
		// sprite is always highlighted.
		if( isActive == true)
		{
			Utils.ReplaceSpriteByName(this.m_NormalModeSprite,"button_baisoku_gray", false, true);
			Utils.ReplaceSpriteByName(this.m_SpeedModeSprite,"button_baisoku_color", false, true);
		}
		else
		{
			Utils.ReplaceSpriteByName(this.m_SpeedModeSprite,"button_baisoku_gray", false, true);
			Utils.ReplaceSpriteByName(this.m_NormalModeSprite,"button_baisoku_color", false, true);
		}
	}
}
