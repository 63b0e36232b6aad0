/*
 * A level button; pressing its background asks the tower dungeon manager to switch to this
 * button's level index.
 */
using UnityEngine;

public class TowerDungeonFloorLevelButton : MonoBehaviour {
	
	public GameObject bg;
	public GameObject nowbg;
	public SysFontText text;
	
	public int index;
	
	void OnPressBG()
	{
		TowerDungeonManager.GetInstance().ChangeTowerDungeonLevel(index);
	}
}
