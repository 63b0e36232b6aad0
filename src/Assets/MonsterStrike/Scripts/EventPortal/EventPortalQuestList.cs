/*
 * A scroll list that exposes its serialized quest list root through a read-only property.
 */
using UnityEngine;

public class EventPortalQuestList : RaidScrollList
{
	[SerializeField]
	private GameObject m_questListRoot;
	public GameObject questListRoot
	{
		get
		{
			return this.m_questListRoot;
		}
	}
}
