using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 大規模レイドの討伐履歴
/// </summary>
public class MassiveRaidHistoryManager : MassiveRaidDataManagerBase
{
	private List<MassiveRaidHistoryData> m_dataList = null;

	public void RequestHistoryDataList(int eventId, Action<GETLIST_RESULT> onFinished)
	{
		NetworkRequestManager.GetInstance().requestMassiveRaidHistory(eventId, (int result, List<MassiveRaidHistoryData> historyList) =>
		{
			m_dataList = historyList;
			onFinished((result < 0) ? GETLIST_RESULT.FAILED : GETLIST_RESULT.SUCCESS);
		});
	}

	public List<MassiveRaidHistoryData> GetDataList()
	{
		return m_dataList;
	}

	/// <summary>ボスのアイコン画像</summary>
	public override void DownloadTexture(Action<DOWNLOAD_RESULT> onFinished, int start, int count)
	{
		List<MassiveRaidHistoryData.BossCardData> targetList = new List<MassiveRaidHistoryData.BossCardData>();
		List<string> pathList = new List<string>();
		for (int i = start; i < start + count && i < m_dataList.Count; i++)
		{
			MassiveRaidHistoryData.BossCardData bossCard = m_dataList[i].bossCardData;
			if (bossCard != null && bossCard.iconTexture == null)
			{
				targetList.Add(bossCard);
				pathList.Add(Utils.GetCardIconPath(bossCard.img));
			}
		}
		RequestTextures(pathList, (DOWNLOAD_RESULT result, Texture2D[] textures) =>
		{
			if (result == DOWNLOAD_RESULT.SUCCESS)
			{
				for (int i = 0; i < targetList.Count && i < textures.Length; i++)
				{
					targetList[i].iconTexture = textures[i];
				}
			}
			onFinished(result);
		});
	}

	public override void ReleaseResourceFromChangePage()
	{
		if (m_dataList == null)
		{
			return;
		}
		foreach (MassiveRaidHistoryData data in m_dataList)
		{
			if (data.bossCardData != null)
			{
				data.bossCardData.iconTexture = null;
			}
		}
	}
}
