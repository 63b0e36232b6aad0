/*
 * Empty component whose button handler accepts presses and does nothing.
 */
using UnityEngine;

public class GuildEventCoop2PList : MonoBehaviour {
	public void OnPressedBgEx(EX2D_Button button)
	{
	}
}
