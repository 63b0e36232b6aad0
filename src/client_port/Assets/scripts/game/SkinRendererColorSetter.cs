/*
 * Every frame, copies the GameManager's additive and multiplicative background colours into this
 * skinned mesh's materials, and does nothing while no GameManager exists.
 */
using UnityEngine;

public class SkinRendererColorSetter : MonoBehaviour {

	private Material[] mats;

	// Use this for initialization
	void Start () {
		SkinnedMeshRenderer sr = GetComponent<SkinnedMeshRenderer> ();
		// Reading materials gives this renderer its own copies, so the tint reaches only this
		// object.
		mats = sr.materials;
	}
	
	// Update is called once per frame
	void Update () {
		if(!EL_Singleton<GameManager>.IsValid()){
			return;
		}
		for(int i = 0, len = mats.Length; i < len; i ++){
			var mat = mats[i];
			// Materials whose shader lacks a property are skipped.
			if(mat.HasProperty("_AddColor")){
				mat.SetColor("_AddColor", EL_Singleton<GameManager>.GetInstance().addBGColor);
			}
			if(mat.HasProperty("_MultColor")){
				mat.SetColor("_MultColor", EL_Singleton<GameManager>.GetInstance().mulBGColor);
			}
		}
	}
}
