/*
 * Tracks whether this object's renderer is currently visible through Unity's visibility callbacks,
 * and starts as false.
 */
using UnityEngine;

public class RaidButtonRenderCheck : MonoBehaviour
{
	protected bool m_IsRenderingNow = false;
	public bool IsRendering { get { return m_IsRenderingNow; } }

	protected void OnBecameVisible()
	{
		m_IsRenderingNow = true;
	}
	protected void OnBecameInvisible()
	{
		m_IsRenderingNow = false;
	}
}
