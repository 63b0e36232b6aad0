using UnityEngine;

// デバッグメニューのトップ(各ウィンドウを開く)
public class DebugMenuTop : DebugMenuBase
{
	public DebugMenuTop(){
		window_title = "Debug";
		windowRect = new Rect (20,20,240,50);

		id = 0;
	}
	override protected void WindowFunction(int windowID) {

		if (GUILayout.Button("System") && GetComponent<DebugMenuSystem>() == null){
			gameObject.AddComponent<DebugMenuSystem>();
		}
		if (GUILayout.Button("Graphics") && GetComponent<DebugMenuGraphics>() == null){
			gameObject.AddComponent<DebugMenuGraphics>();
		}

		base.WindowFunction (windowID);
	}

}
