/*
 * Finds the descendants named "LINE" and adds a line component to each, then switches all of them
 * on or off together through SetActive. Id stays -1 until SetInfo is called, and SetActive needs
 * Initialize to have built the list first.
 */
using System.Collections.Generic;
using UnityEngine;

public class GrowUpCharacterBoardCircuit : MonoBehaviour
{
	private static readonly string NAME_LINE = "LINE";

	private List<GrowUpCharacterBoardLine> m_lineList;

	private int m_id = -1;

	public int Id
	{
		get
		{
			return m_id;
		}
	}

	public void SetInfo(int id)
	{
		m_id = id;
	}

	public void Initialize()
	{
		RegisterObjects();
	}

	private void RegisterObjects()
	{
		if (m_lineList == null)
		{
			m_lineList = InitializeAndGetLineListInChildren(base.gameObject);
		}
	}

	private static List<GrowUpCharacterBoardLine> InitializeAndGetLineListInChildren(GameObject obj)
	{
		List<GrowUpCharacterBoardLine> list = new List<GrowUpCharacterBoardLine>();
		// GetComponentsInChildren includes this object itself but skips inactive descendants. A
		// LINE object that is inactive at startup is therefore never registered.
		Transform[] componentsInChildren = obj.GetComponentsInChildren<Transform>();
		Transform[] array = componentsInChildren;
		foreach (Transform transform in array)
		{
			GameObject gameObject = transform.gameObject;
			// Names must match exactly. Any other name is skipped, even one that starts with LINE.
			if (!(gameObject.name != NAME_LINE))
			{
				GrowUpCharacterBoardLine growUpCharacterBoardLine = gameObject.AddComponent<GrowUpCharacterBoardLine>();
				growUpCharacterBoardLine.Initialize();
				list.Add(growUpCharacterBoardLine);
			}
		}
		return list;
	}

	public void SetActive(bool isActive)
	{
		// Throws if Initialize has not run, because the list is still null.
		m_lineList.ForEach(delegate(GrowUpCharacterBoardLine line)
		{
			line.SetActive(isActive);
		});
	}
}
