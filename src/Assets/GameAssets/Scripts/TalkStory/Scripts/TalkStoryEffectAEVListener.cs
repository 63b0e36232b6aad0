/*
 * Attach fills the inherited audio list with every AudioSource under an object, inactive ones
 * included.
 */
using UnityEngine;

public class TalkStoryEffectAEVListener : AEVListenerBase {
	public void Attach(GameObject obj)
	{
		m_Audios = obj.GetComponentsInChildren<AudioSource>(true);
	}
}
