/*
 * Hides its own GameObject on Start; GUIDebugToggleSwitch then shows or hides it through an IMGUI
 * toggle.
 */
using UnityEngine;


public class IPhoneXDebug : MonoBehaviour
{
	public IPhoneXDebug()
	{
	}

	private void Start()
	{
		gameObject.SetActive(false);
	}

	public void GUIDebugToggleSwitch(Rect rect)
	{
		var active = gameObject.activeSelf;
		active = GUI.Toggle(rect, active, "iPhoneX SafeArea");
		gameObject.SetActive(active);
	}
}
