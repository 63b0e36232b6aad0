using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 旅の手帳 いべんとミッションのウィンドウ (Prefabs/Mission/EventMissionWindow)
/// </summary>
public class EventMissionWindow : AbstractRewardWindow
{
	public const int LIST_NUM = 20;

	protected override int ListNumPerPage { get { return LIST_NUM; } }
	protected override float ListItemSpace { get { return 100.0f; } }
	protected override int ListNum { get { return 5; } }
	protected override float ListPositionY { get { return -54.0f; } }

	protected override GameObject InstantiateRewardListItem()
	{
		return (GameObject)Instantiate(Resources.Load("Prefabs/Mission/JournalMissionListItem"));
	}

	public void Initialize(EventMissionController ctrl, Texture2D[] rewardTexList, List<AbstractRewardWindow.RewardData> compData, List<AbstractRewardWindow.RewardData> incompData)
	{
		initialize(0, rewardTexList, compData, incompData, true);

		for (int i = 0; i < m_rewardList.Count; i++)
		{
			JournalMissionListItem item = (JournalMissionListItem)m_rewardList[i];
			item.SetPressedGetButtonAction(ctrl.OnPressedGetButton);
			item.SetPressedDetailButtonAction(ctrl.OnPressedDetailButton);
		}
	}
}
