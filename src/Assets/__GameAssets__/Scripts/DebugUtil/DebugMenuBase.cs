/*
 * Base debug window. Subclasses set id, title and rect in their constructor and override
 * WindowFunction; calling the base version adds a Close button that destroys the component, and
 * window dragging.
 */
using UnityEngine;

public class DebugParams
{
}

// デバッグメニューのウィンドウの基底
public class DebugMenuBase : MonoBehaviour
{
	protected Rect windowRect = new Rect (20,20,240,50);
	protected string window_title = string.Empty;
	protected int id;

	void OnGUI() {
		windowRect = GUILayout.Window (id, windowRect, WindowFunction, window_title);
	}

	virtual protected void WindowFunction(int windowID) {
		if (GUILayout.Button("Close")){
			Destroy (this);
		}
		GUI.DragWindow ();
	}
}
