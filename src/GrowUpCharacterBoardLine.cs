/*
 * Finds the ACTIVE and DISABLE border children of a circuit line once, then shows or hides only
 * the ACTIVE border. The DISABLE border stays as the scene set it.
 */
using UnityEngine;

public class GrowUpCharacterBoardLine : MonoBehaviour
{
	private static readonly string NAME_ACTIVE_OBJECT = "ACTIVE";

	private static readonly string NAME_DISABLE_OBJECT = "DISABLE";

	private const float ANIMATE_SPEED = 0.5f;

	private bool m_isActive;

	private GameObject m_activeBorder;

	private GameObject m_disableBorder;

	public void Initialize()
	{
		RegisterObjects();
	}

	private void RegisterObjects()
	{
		if (m_activeBorder == null)
		{
			m_activeBorder = base.gameObject.FindChildWithAll(NAME_ACTIVE_OBJECT).gameObject;
		}
		if (m_disableBorder == null)
		{
			m_disableBorder = base.gameObject.FindChildWithAll(NAME_DISABLE_OBJECT).gameObject;
		}
	}

	public void SetActive(bool isActive)
	{
		// If the ACTIVE child was never found, the call does nothing.
		if (!(m_activeBorder == null))
		{
			m_activeBorder.gameObject.SetActive(isActive);
		}
	}
}
