/*
 * A tower dungeon quest scroll list that exposes its list root. Its back handler destroys the
 * list's own object, and MoveScrollList shifts the inherited swipe root vertically.
 */
using UnityEngine;

public class TowerDungeonQuestList : RaidScrollList
{	
	[SerializeField] private GameObject m_questListRoot = null;
	public SysFontText	title;
	public SysFontText	messeage;
	
	public GameObject QuestListRoot
	{
		get
		{
			return m_questListRoot;
		}
	}
	
	private void OnBuckButton()
	{
		GameObject.Destroy(this.gameObject);
	}

	public void MoveScrollList(float y)
	{
		if(m_swipeRoot != null)
		{
			// Adds y to the current local y and keeps x and z. It does nothing when the swipe root
			// is null.
			m_swipeRoot.transform.localPosition =
				new Vector3(m_swipeRoot.transform.localPosition.x, 
				            m_swipeRoot.transform.localPosition.y + y, 
				            m_swipeRoot.transform.localPosition.z);
		}
	}
}
