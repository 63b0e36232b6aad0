/*
 * Counteracts the global time scale on every clip of the attached Animation by setting each
 * state's speed to the inverse of Time.rawTimeScale, and resets speeds to 1 on destroy.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimationUnscaledTimeScale : MonoBehaviour
{
	private float m_oldRawTimeScale;

	void Update ()
	{
		// Speeds are rewritten only when the scale differs from the last value applied; the field
		// starts at 0.
		if(animation != null && m_oldRawTimeScale != Time.rawTimeScale) 
		{
			foreach(AnimationState tempState in animation) 
			{
				tempState.speed = 1.0f / Time.rawTimeScale;
			}
			m_oldRawTimeScale = Time.rawTimeScale;
		}
	}

	/// <summary>
	/// アニメーションスピードをリセットする
	/// </summary>
	public void ResetSpeed()
	{
		if(animation != null) 
		{
			foreach(AnimationState tempState in animation) 
			{
				tempState.speed = 1.0f;
			}
		}
	}

	void OnDestroy()
	{
		ResetSpeed();
	}
}
