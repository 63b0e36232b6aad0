/*
 * Shows the state box that matches a node status and writes the required points into its text.
 * Initialize finds the children once, and later calls skip any that were not found.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrowUpCharacterButtonPointInfo : MonoBehaviour
{
	private static readonly string NAME_POINT_TEXT = "POINT_TEXT";

	private static readonly string NAME_ACTIVE_BOX = "ACTIVE";

	private static readonly string NAME_DISABLE_BOX = "DISABLE";

	private static readonly string NAME_COMPLETE_OBJ = "COMPLETE_TEXT";

	private List<exSpriteFont> m_pointList;

	private GameObject m_active;

	private GameObject m_disable;

	private GameObject m_complete;

	public void Initialize()
	{
		RegisterObject();
	}

	private void RegisterObject()
	{
		if (m_pointList == null)
		{
			// This takes every exSpriteFont under this object, this object included, not just the
			// one named POINT_TEXT. All of them get the point text.
			m_pointList = new List<exSpriteFont>(base.gameObject.GetComponentsInChildren<exSpriteFont>());
		}
		if (m_active == null)
		{
			m_active = base.gameObject.FindChildWithAll(NAME_ACTIVE_BOX);
		}
		if (m_disable == null)
		{
			m_disable = base.gameObject.FindChildWithAll(NAME_DISABLE_BOX);
		}
		if (m_complete == null)
		{
			m_complete = base.gameObject.FindChildWithAll(NAME_COMPLETE_OBJ);
		}
	}

	public void SetStatus(GrowUpCharacterBoardData.Node.Status status)
	{
		// Everything is hidden first, so a status outside the three cases leaves all three boxes
		// hidden.
		SafeSetActive(m_active, false);
		SafeSetActive(m_disable, false);
		SafeSetActive(m_complete, false);
		switch (status)
		{
		case GrowUpCharacterBoardData.Node.Status.ACTIVE:
			SafeSetActive(m_active, true);
			break;
		case GrowUpCharacterBoardData.Node.Status.LOCK:
			SafeSetActive(m_disable, true);
			break;
		case GrowUpCharacterBoardData.Node.Status.COMPLETE:
			SafeSetActive(m_complete, true);
			break;
		}
	}

	public void SetPoint(int value)
	{
		if (m_pointList != null && m_pointList.Count != 0)
		{
			int count = m_pointList.Count;
			for (int i = 0; i < count; i++)
			{
				// "#,0" groups thousands with the current culture's separator and prints at least
				// one digit. For example, 12345 becomes "12,345" under a comma culture, and 0
				// becomes "0".
				m_pointList[i].text = string.Format("{0:#,0}", value);
			}
		}
	}

	private void SafeSetActive(GameObject gameObject, bool enable)
	{
		if (!(gameObject == null))
		{
			gameObject.SetActive(enable);
		}
	}
}
