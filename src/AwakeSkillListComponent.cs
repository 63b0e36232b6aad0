/*
 * Fills the slots named "AWAKE_" plus the list index with one new ball each, loaded from the ball
 * prefab and given that entry's skill and active flag. Slots are matched by position in the list,
 * not by skill, so a null entry or a missing slot leaves that index empty and the later entries
 * keep their own indexes.
 */
using System.Collections.Generic;
using UnityEngine;

public class AwakeSkillListComponent : MonoBehaviour
{
	public class Data
	{
		public SkillData skillData;

		public bool isActive;
	}

	public void Initialize(List<AwakeSkillListComponent.Data> dataList)
	{
		if (dataList == null || dataList.Count == 0)
		{
			return;
		}
		int count = dataList.Count;
		for (int i = 0; i < count; i++)
		{
			Data data = dataList[i];
			if (data != null)
			{
				GameObject gameObject = base.gameObject.FindChildWithAll("AWAKE_" + i);
				if (!(gameObject == null))
				{
					// The prefab is loaded again on every pass. The clone's scale is reset to one
					// after parenting so it keeps the slot's size.
					GameObject gameObject2 = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Prefabs/Card/CardAwakeBall"));
					gameObject2.transform.parent = gameObject.transform;
					gameObject2.transform.localPosition = Vector3.zero;
					gameObject2.transform.localScale = Vector3.one;
					CardAwakeBall component = gameObject2.GetComponent<CardAwakeBall>();
					component.SetBall(data.skillData, data.isActive);
				}
			}
		}
	}
}
