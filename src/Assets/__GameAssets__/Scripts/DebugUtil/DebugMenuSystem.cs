/*
 * Debug window (id 3) showing managed-heap figures and frame rate. It also has a toggle for
 * DebugManager's memory overlay and a scene-dump button. Each GUI pass samples the GC and updates
 * the stored fields, so the figures change only when the window redraws.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class DebugMenuSystem : DebugMenuBase
{
	private float delta 	= 0.0f;
	private float lastDeltaTime = 0.0f;
	private float lastCollect 	= 0.0f;
	private int allocRate 		= 0;
	private int lastAllocMemory = 0;
	private float lastAllocSet 	= -9999;
	private int allocMem 		= 0;
	private int collectAlloc 	= 0;
	private int peakAlloc	 	= 0;

	// Collection happened
	private float lastCollectNum 	= 0;

	public DebugMenuSystem(){
		window_title = "System";
		windowRect = new Rect (20,20,240,50);

		id = 3;
	}
	override protected void WindowFunction(int windowID) {

		EL_Singleton<DebugManager>.GetInstance().isMemoryPrint = GUILayout.Toggle(EL_Singleton<DebugManager>.GetInstance().isMemoryPrint,"Memory Disp");

		// A changed generation-0 collection count means a GC ran since the last pass. Because
		// allocMem still holds the previous sample here, collectAlloc gets the memory from just
		// before that collection.
		int collectNum = System.GC.CollectionCount(0);

		if (lastCollectNum != collectNum)
		{
			lastCollectNum 		= collectNum;
			delta 				= Time.realtimeSinceStartup- lastCollect;

			lastCollect 		= Time.realtimeSinceStartup;
			lastDeltaTime		= Time.deltaTime;
			collectAlloc 		= allocMem;
		}

		allocMem	= (int)System.GC.GetTotalMemory(false);
		peakAlloc = allocMem <= peakAlloc ? peakAlloc : allocMem;

		// Resamples the rate at most every 0.3 s. lastAllocSet starts at -9999 so the first pass
		// samples at once, and a negative difference, as after a collection, keeps the old rate.
		if (Time.realtimeSinceStartup-lastAllocSet > 0.3F)
		{
			int diff = allocMem-lastAllocMemory;
			lastAllocMemory 	= allocMem;
			lastAllocSet 		= Time.realtimeSinceStartup;

			if (diff >= 0)
			{
				allocRate = diff;
			}
		}

		// Divides by 1,000,000 and rounds with "0", so 52,400,000 bytes shows as 52mb.
		GUILayout.Label("Currently allocated\t\t\t"+(allocMem/1000000.0F).ToString("0")+"mb");
		GUILayout.Label("Peak allocated\t\t\t\t"+(peakAlloc/1000000.0F).ToString("0")+"mb (last\tcollect "+(collectAlloc/1000000.0F).ToString("0")+" mb)");
		GUILayout.Label("Allocation rate\t\t\t\t"+(allocRate/1000000.0F).ToString("0.0")+"mb");
		GUILayout.Label("Collection frequency\t\t"+delta.ToString("0.00")+"s");
		GUILayout.Label("Last collect delta\t\t\t"+lastDeltaTime.ToString("0.000")+"s ("+(1.0f / lastDeltaTime).ToString("0.0") + " fps)");
		
		// FPS
		GUILayout.Label((1.0f / Time.deltaTime).ToString("0.0") + " fps");

		if (GUILayout.Button("Dump Scene")){
			SceneDumper.DumpScene("scene.txt");
		}
		if (GUILayout.Button("Dump Textures")){
			UnityEngine.Object[] texObjs = Resources.FindObjectsOfTypeAll(typeof(Texture));
			foreach (var obj in (texObjs)){
				Texture tex = (Texture)obj;
			}

		}

		base.WindowFunction (windowID);
	}

}
