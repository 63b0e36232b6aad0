using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 大規模レイドの出撃情報(ルームに参加したユーザーの一覧)
/// </summary>
public class MassiveRaidBattleInfoManager : MassiveRaidDataManagerBase
{
	private List<MassiveRaidBattleInfoData> m_dataList = null;

	public void RequestBattleInfoDataList(string epId, Action<GETLIST_RESULT> onFinished)
	{
		NetworkRequestManager.GetInstance().requestMassiveRaidBattleInfoList(epId, (int result, List<MassiveRaidBattleInfoData> infoList) =>
		{
			m_dataList = infoList;
			onFinished((result < 0) ? GETLIST_RESULT.FAILED : GETLIST_RESULT.SUCCESS);
		});
	}

	public List<MassiveRaidBattleInfoData> GetDataList()
	{
		return m_dataList;
	}

	/// <summary>リーダーカードのアイコン画像</summary>
	public override void DownloadTexture(Action<DOWNLOAD_RESULT> onFinished, int start, int count)
	{
		List<MassiveRaidBattleInfoData.LeaderCardData> targetList = new List<MassiveRaidBattleInfoData.LeaderCardData>();
		List<string> pathList = new List<string>();
		for (int i = start; i < start + count && i < m_dataList.Count; i++)
		{
			MassiveRaidBattleInfoData.LeaderCardData leaderCard = m_dataList[i].leaderCardData;
			if (leaderCard != null && leaderCard.iconTexture == null)
			{
				targetList.Add(leaderCard);
				pathList.Add(Utils.GetCardIconPath(leaderCard.leaderCardImg));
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
		foreach (MassiveRaidBattleInfoData data in m_dataList)
		{
			if (data.leaderCardData != null)
			{
				data.leaderCardData.iconTexture = null;
			}
		}
	}
}
