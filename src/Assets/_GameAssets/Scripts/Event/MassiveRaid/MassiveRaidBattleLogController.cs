using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 大規模レイドの討伐履歴(ダンジョンのイベントで倒したボスの一覧)
/// </summary>
public class MassiveRaidBattleLogController : MassiveRaidControllerBase
{
	private MassiveRaidHistoryManager m_historyManager;
	private List<MassiveRaidHistoryData> m_historyDataList = new List<MassiveRaidHistoryData>();
	private List<MassiveRaidBattleLogContainer> m_containerList = new List<MassiveRaidBattleLogContainer>();
	private int m_eventId = 0;

	public override void Initialize(string id, Action closeCallback)
	{
		if (EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().AddExtensionDialog(gameObject);
		}
		int.TryParse(id, out m_eventId);
		m_closeCallBack = closeCallback;
		m_historyManager = gameObject.GetComponent<MassiveRaidHistoryManager>();
		if (m_historyManager == null)
		{
			Close();
			return;
		}
		SetInputBlock(true);
		gameObject.SetActive(false);
		m_historyManager.RequestHistoryDataList(m_eventId, OnGetListFinished);
	}

	private void OnGetListFinished(MassiveRaidDataManagerBase.GETLIST_RESULT getListResult)
	{
		if (getListResult == MassiveRaidDataManagerBase.GETLIST_RESULT.FAILED)
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE.RETRYABLE, -50002, (int _result) =>
			{
				if (_result != DialogManager.RESULT_NO)
				{
					m_historyManager.RequestHistoryDataList(m_eventId, OnGetListFinished);
				}
				else
				{
					Close();
				}
			});
			return;
		}
		m_historyDataList = m_historyManager.GetDataList();
		if (m_historyDataList == null)
		{
			Close();
			return;
		}
		CreatePagingController();
		RefreshPage();
	}

	protected override void RefreshPage()
	{
		m_listRoot.transform.localPosition = Vector3.zero;
		SetStartIndex();
		SetTargetCount();
		m_historyManager.DownloadTexture(OnIconTextureDownloadFinished, m_startIndex, m_targetCount);
	}

	protected override void CreateContainer()
	{
		for (int i = 0; i < m_targetCount; i++)
		{
			InstantiateContainer(i);
		}
	}

	private void InstantiateContainer(int index)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/MassiveRaid/BattleLogContainer"));
		obj.transform.parent = m_listRoot.transform;
		obj.transform.localPosition = new Vector3(0f, index * -105f, -1f);
		obj.transform.localScale = Vector3.one;
		MassiveRaidBattleLogContainer container = obj.GetComponent<MassiveRaidBattleLogContainer>();
		container.SetupInfo(m_historyDataList[index + m_startIndex]);
		m_containerList.Add(container);
	}

	protected override void UpdateContainer()
	{
		for (int i = 0; i < m_targetCount; i++)
		{
			if (i < m_containerList.Count)
			{
				m_containerList[i].SetupInfo(m_historyDataList[i + m_startIndex]);
			}
			else
			{
				InstantiateContainer(i);
			}
		}
		while (m_containerList.Count > m_targetCount)
		{
			MassiveRaidBattleLogContainer container = m_containerList[m_containerList.Count - 1];
			m_containerList.RemoveAt(m_containerList.Count - 1);
			Destroy(container.gameObject);
		}
	}

	protected override void ReleaseResourceFromChangePage()
	{
		m_historyManager.ReleaseResourceFromChangePage();
	}

	protected override int GetDataListNum()
	{
		return m_historyDataList.Count;
	}

	protected override int GetContainerListNum()
	{
		return m_containerList.Count;
	}

	protected override void Reset()
	{
		m_historyDataList.Clear();
		m_containerList.Clear();
		base.Reset();
	}
}
