/*
 * Tints a target marker and swaps its icon from an integer attribute code. SetColor maps codes 0
 * to 4 to a color, applies it to the rotating and targeted sprites, then calls SetIcon. SetIcon
 * gives both icon sprites the same sprite name for that code, or hides them for any other code.
 */
using UnityEngine;

public class TargetColored : MonoBehaviour
{
	[SerializeField]
	private exSprite m_RotateSprite;

	[SerializeField]
	private exSprite m_TargetedSprite;

	[SerializeField]
	private exSprite m_NotRotateIcon;

	[SerializeField]
	private exSprite m_ScaledIcon;

	/// <summary>
	/// Channels are written as 0–255 values divided by 255 because Color takes floats in the 0..1
	/// range.
	/// </summary>
	private readonly Color ICON_COLOR_RED =
		new Color (255.0f/255.0f, 88.0f/255.0f, 71.0f/255.0f);

	private readonly Color ICON_COLOR_BLUE =
		new Color (0.0f, 186.0f/255.0f, 1.0f);

	private readonly Color ICON_COLOR_YELLOW =
		new Color (255.0f/255.0f, 248.0f/255.0f, 69.0f/255.0f);

	private readonly Color ICON_COLOR_DARK =
		new Color (169.0f/255.0f, 0.0f, 206.0f/255.0f);

	private readonly Color ICON_COLOR_LIGHT =
		new Color (1.0f, 1.0f, 200.0f/255.0f);

	public void SetColor (int attr)
	{
		// If either tint sprite is unassigned, the method returns before calling SetIcon, so the
		// icons are left unchanged as well.
		if (m_RotateSprite == null || m_TargetedSprite == null) {
			return;
		}

		Color icon_color;
		switch (attr) {
		// 属性順はenemy.csを参照
		case 0:// red
			icon_color = ICON_COLOR_RED;
			break;
		case 1:// blue
			icon_color = ICON_COLOR_BLUE;
			break;
		case 2:// yellow
			icon_color = ICON_COLOR_YELLOW;
			break;
		case 3:// dark
			icon_color = ICON_COLOR_DARK;
			break;
		case 4:// light
			icon_color = ICON_COLOR_LIGHT;
			break;
		// Codes outside 0–4, such as -1 or 5, fall back to white, and SetIcon then hides both
		// icons.
		default:
			icon_color = Color.white;
			break;
		}
		m_RotateSprite.color = icon_color;
		m_TargetedSprite.color = icon_color;

		SetIcon (attr);
	}

	private void SetIcon(int attr)
	{
		// If either icon is unassigned, the tint already applied by SetColor stays and only the
		// icon update is skipped.
		if (m_NotRotateIcon == null || m_ScaledIcon == null) {
			return;
		}

		// Both icons are reactivated first, so that a marker hidden by an earlier unknown code
		// shows again when a valid code arrives.
		m_NotRotateIcon.gameObject.SetActive (true);
		m_ScaledIcon.gameObject.SetActive (true);

		switch (attr) {
		// 属性順はenemy.csを参照
		case 0:// red
			Utils.ReplaceSpriteByName (m_NotRotateIcon, "genre_Sphere3");
			Utils.ReplaceSpriteByName (m_ScaledIcon, "genre_Sphere3");
			break;
		case 1:// blue
			Utils.ReplaceSpriteByName (m_NotRotateIcon, "genre_Sphere1");
			Utils.ReplaceSpriteByName (m_ScaledIcon, "genre_Sphere1");
			break;
		case 2:// yellow
			Utils.ReplaceSpriteByName (m_NotRotateIcon, "genre_Sphere2");
			Utils.ReplaceSpriteByName (m_ScaledIcon, "genre_Sphere2");
			break;
		case 3:// dark
			Utils.ReplaceSpriteByName (m_NotRotateIcon, "genre_Sphere8");
			Utils.ReplaceSpriteByName (m_ScaledIcon, "genre_Sphere8");
			break;
		case 4:// light
			Utils.ReplaceSpriteByName (m_NotRotateIcon, "genre_Sphere16");
			Utils.ReplaceSpriteByName (m_ScaledIcon, "genre_Sphere16");
			break;
		default:
			m_NotRotateIcon.gameObject.SetActive (false);
			m_ScaledIcon.gameObject.SetActive (false);
			break;
		}
	}
}
