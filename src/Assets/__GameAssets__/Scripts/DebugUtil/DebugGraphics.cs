/*
 * Debug window (id 4) that lists every loaded Texture with its runtime memory size in bytes, and
 * previews the picked one below the list. Each GUI pass queries the textures again and rebuilds
 * the labels, so the stored selection is an index into whatever array this pass returned.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class DebugMenuGraphics : DebugMenuBase
{
	private UnityEngine.Vector2 scrollListPos = new UnityEngine.Vector2 (0,0);

	/// <summary>
	/// -1 means nothing is picked and hides the preview. SelectionGrid returns the row index of the
	/// clicked entry.
	/// </summary>
	private int select_tex_id = -1;

	public DebugMenuGraphics(){
		windowRect = new Rect (20,20,240,50);
		window_title = "Graphics";

		id = 4;
	}
	override protected void WindowFunction(int windowID) {

		GUILayout.Label ("Tex List");

		UnityEngine.Object[] texObjs = Resources.FindObjectsOfTypeAll(typeof(Texture));

		List<string> strs = new List<string>();
		int counter = 0;
		foreach (UnityEngine.Object obj in texObjs)
		{
			Texture tex = (Texture) obj;
			strs.Add(counter.ToString()+" : "+tex.name+" "+Profiler.GetRuntimeMemorySize (tex).ToString ()+" Bytes");
			counter++;
		}
		scrollListPos = GUILayout.BeginScrollView (scrollListPos,GUILayout.Width (320),GUILayout.Height (150));
		select_tex_id = GUILayout.SelectionGrid (select_tex_id,strs.ToArray(),1);
		GUILayout.EndScrollView ();

		if (select_tex_id != -1) {
			scrollListPos = GUILayout.BeginScrollView (scrollListPos,GUILayout.Width (320),GUILayout.Height (150));
			GUILayout.Box(texObjs[select_tex_id] as Texture   );
			GUILayout.EndScrollView ();
		}

		base.WindowFunction (windowID);
	}

}
