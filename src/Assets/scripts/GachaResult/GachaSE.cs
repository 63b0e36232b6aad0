/*
 * Forwards sound-effect requests to the SoundManager singleton, turning an int into an SE value
 * directly, as a Gacha sub-index, or by adding it to a fixed base.
 */
using UnityEngine;

public class GachaSE : MonoBehaviour 
{

	void Start ()
	{
	}
	
	void Update ()
	{
	}

	public void CallSE_Simple(int index){
		EL_Singleton<SoundManager>.GetInstance().PlaySE((SoundManager.SE)index);
	}

	public void CallSE(int sub_index){
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Gacha, sub_index);
	}

	public void CallSE_crystal(int index){
		// Index 0 plays enum value 62, and index 3 plays 65.
		EL_Singleton<SoundManager>.GetInstance().PlaySE((SoundManager.SE)(62 + index));
	}

	public void CallSE_10Len(int index){
		// Index 0 plays enum value 71.
		EL_Singleton<SoundManager>.GetInstance().PlaySE((SoundManager.SE)(71 + index));
	}
}
