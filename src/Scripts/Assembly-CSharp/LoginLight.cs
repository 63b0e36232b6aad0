/*
 * Plays CatVoice1 through SoundManager.PlayPitch with 1.2 when it starts, then after 0.5 seconds
 * destroys this component and leaves its game object in place.
 */
using System;
using System.Collections;
using UnityEngine;

public class LoginLight : MonoBehaviour
{
	private void Start()
	{
		EL_Singleton<SoundManager>.GetInstance().PlayPitch(SoundManager.SE.CatVoice1, 1.2f, -1);
		StartCoroutine("AutoDestroy");
	}

	private void Update()
	{
	}

	private IEnumerator AutoDestroy()
	{
		yield return new WaitForSeconds(0.5f);
		UnityEngine.Object.Destroy(this);
	}
}
