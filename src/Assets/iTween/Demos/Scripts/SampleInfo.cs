/*
 * Draws a text panel with Unity's immediate-mode GUI, plus a button that opens the documentation
 * site in the browser.
 */
using UnityEngine;

public class SampleInfo : MonoBehaviour {
	void OnGUI(){
		GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");
		
		// Keeps the label and link button on one row; each Begin needs its matching End.
		GUILayout.BeginHorizontal();
			GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:");
			// Button returns true only on the click frame, so the page opens once per click.
			if(GUILayout.Button("http://itween.pixelplacement.com")) {
				Application.OpenURL("http://itween.pixelplacement.com");
			}	
		GUILayout.EndHorizontal();
	}	
}
