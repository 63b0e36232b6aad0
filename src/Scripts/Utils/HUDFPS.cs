/*
 * Shows the frame rate on the attached GUIText, averaged over each updateInterval and colored red,
 * yellow or green by speed. Without a GUIText the component disables itself.
 */
using System;
using UnityEngine;

/// <summary>
/// FPS簡易チェック（切れ味とかの問題もあるのでこれやるとFPSは正確じゃない）
/// </summary>
public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5F;
	
	private float accum   = 0;
	private int   frames  = 0;
	private float timeleft;
	
	void Start()
	{
		if( !guiText )
		{
			enabled = false;
			return;
		}
		timeleft = updateInterval;
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Each frame adds timeScale divided by deltaTime, so the shown value is the mean of
		// per-frame rates. Example: frames of 0.02 s at scale 1 give 50.
		accum    += Time.timeScale/Time.deltaTime;
		frames++;

		if(timeleft <= 0.0)
		{
			float fps = accum/frames;
			//SDKのLogger呼ばない方がいいとの事
			string format = System.String.Format("{0:F2} FPS", fps);
			guiText.text = format;

			if(fps < 10) 
			{
				guiText.material.color = Color.red;
			}
			else if(fps < 30) 
			{
				guiText.material.color = Color.yellow;
			}
			else 
			{
				guiText.material.color = Color.green;
			}

			timeleft = updateInterval;
			accum    = 0.0F;
			frames   = 0;
		}

	}
}
