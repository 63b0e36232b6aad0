/*
 * Drives a paged list of raid battle participants for one room. Initialize hides the object,
 * blocks input and asks the battle info manager for that room's list. OnGetListFinished either
 * offers a retry on failure or stores the list and builds the first page. Each page requests icon
 * textures for its slice and lays out one container per entry, reusing containers on later pages
 * and destroying any surplus. Pressing an entry opens another player's status window and hides
 * this list until that window closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MassiveRaidUserInfoController : MassiveRaidControllerBase
{
	private MassiveRaidBattleInfoManager m_massiveRaidBattleInfoManager;
	private List<MassiveRaidBattleInfoData> m_userInfoDataList = new List<MassiveRaidBattleInfoData>();
	private List<MassiveRaidUserInfoContainer> m_containerList = new List<MassiveRaidUserInfoContainer>();
	private string m_roomId = string.Empty;

	/// <summary>
	/// The battle info manager must be a component on this same GameObject; without it Close is
	/// called at once and no request is sent.
	/// </summary>
	public override void Initialize(string id, Action closeCallback)
	{
		if (EL_Singleton<DialogManager>.GetInstance() != null)
		{
			EL_Singleton<DialogManager>.GetInstance().AddExtensionDialog(base.gameObject);
		}
		this.m_roomId = id;
		this.m_closeCallBack = closeCallback;
		this.m_massiveRaidBattleInfoManager = base.gameObject.GetComponent<MassiveRaidBattleInfoManager>();
		if (this.m_massiveRaidBattleInfoManager == null)
		{
			this.Close();
			return;
		}
		this.SetInputBlock(true);
		base.gameObject.SetActive(false);
		this.m_massiveRaidBattleInfoManager.RequestBattleInfoDataList(this.m_roomId, new Action<MassiveRaidDataManagerBase.GETLIST_RESULT>(this.OnGetListFinished));
	}

	private void OnGetListFinished(MassiveRaidDataManagerBase.GETLIST_RESULT getListResult)
	{
		if (getListResult == MassiveRaidDataManagerBase.GETLIST_RESULT.FAILED)
		{
			// Any nonzero answer to the yes/no dialog sends the same request again with this
			// method as its callback, so retries repeat until a request succeeds or the player
			// answers zero, which closes.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, -50002, delegate(int _result)
			{
				if (_result != 0)
				{
					this.m_massiveRaidBattleInfoManager.RequestBattleInfoDataList(this.m_roomId, new Action<MassiveRaidDataManagerBase.GETLIST_RESULT>(this.OnGetListFinished));
				}
				else
				{
					this.Close();
				}
			}, 0);
			return;
		}
		this.m_userInfoDataList = this.m_massiveRaidBattleInfoManager.GetDataList();
		if (this.m_userInfoDataList == null)
		{
			this.Close();
			return;
		}
		this.CreatePagingController();
		this.RefreshPage();
	}

	/// <summary>
	/// The offset and scroll position are reset before SetStartIndex and SetTargetCount recompute
	/// them, and only the entries from m_startIndex up to m_targetCount get textures requested.
	/// </summary>
	protected override void RefreshPage()
	{
		this.m_startIndex = 0;
		this.m_listRoot.transform.localPosition = Vector3.zero;
		this.SetStartIndex();
		this.SetTargetCount();
		this.m_massiveRaidBattleInfoManager.DownloadTexture(new Action<MassiveRaidDataManagerBase.DOWNLOAD_RESULT>(this.OnIconTextureDownloadFinished), this.m_startIndex, this.m_targetCount);
	}

	protected override void CreateContainer()
	{
		// Page entries map to slots relative to the page start, so entry i fills slot i minus
		// m_startIndex.
		int num = this.m_startIndex + this.m_targetCount;
		for (int i = this.m_startIndex; i < num; i++)
		{
			if (this.m_userInfoDataList[i] != null)
			{
				this.InstantiateContainer(i - this.m_startIndex);
			}
		}
	}

	private void InstantiateContainer(int index)
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Event/MassiveRaid/UserInfoContainer"));
		gameObject.transform.parent = this.m_listRoot.transform;
		// Slots stack downward 105 units apart, so slot 0 sits at y 0 and slot 2 at y -210.
		gameObject.transform.localPosition = new Vector3(0f, (float)index * -105f, -1f);
		gameObject.transform.localScale = Vector3.one;
		MassiveRaidUserInfoContainer component = gameObject.GetComponent<MassiveRaidUserInfoContainer>();
		component.SetupInfo(this.m_userInfoDataList[index + this.m_startIndex], new Action<MassiveRaidBattleInfoData>(this.OnPressedListBG));
		component.UpdateListInfo();
		this.m_containerList.Add(component);
	}

	/// <summary>
	/// Existing containers are refilled with the current page's data; new ones are built only where
	/// this page has more entries than there are containers.
	/// </summary>
	protected override void UpdateContainer()
	{
		for (int i = 0; i < this.m_targetCount; i++)
		{
			if (i < this.m_containerList.Count)
			{
				this.m_containerList[i].RefreshData(this.m_userInfoDataList[i + this.m_startIndex], this.m_currentPage, i);
			}
			else
			{
				this.InstantiateContainer(i);
			}
		}
		this.RemoveUnnecessaryContainer();
	}

	/// <summary>
	/// With 10 containers and a final page of 4 entries, slots 4 to 9 are destroyed and removed, so
	/// list positions keep matching page slots.
	/// </summary>
	private void RemoveUnnecessaryContainer()
	{
		int count = this.m_containerList.Count;
		if (count > this.m_targetCount)
		{
			for (int i = this.m_targetCount; i < count; i++)
			{
				MassiveRaidUserInfoContainer massiveRaidUserInfoContainer = this.m_containerList[i];
				UnityEngine.Object.Destroy(massiveRaidUserInfoContainer.gameObject);
				massiveRaidUserInfoContainer.transform.parent = null;
			}
			this.m_containerList.RemoveRange(this.m_targetCount, count - this.m_targetCount);
		}
	}

	protected override void ReleaseResourceFromChangePage()
	{
		this.m_massiveRaidBattleInfoManager.ReleaseResourceFromChangePage();
	}

	protected override int GetDataListNum()
	{
		return this.m_userInfoDataList.Count;
	}

	protected override int GetContainerListNum()
	{
		return this.m_containerList.Count;
	}

	protected override void Reset()
	{
		this.m_roomId = string.Empty;
		this.m_userInfoDataList.Clear();
		this.m_containerList.Clear();
		base.Reset();
	}

	/// <summary>
	/// Entries without a leader card and the player's own entry do nothing; otherwise the list is
	/// hidden and input is blocked while the status window is open.
	/// </summary>
	private void OnPressedListBG(MassiveRaidBattleInfoData targetListData)
	{
		if (targetListData.leaderCardData == null)
		{
			return;
		}
		if (targetListData.userId == EL_Singleton<PlayersStatus>.I.UserId)
		{
			return;
		}
		this.m_root.SetActive(false);
		this.SetInputBlock(true);
		EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		new MemberStatus().BootStatusWindow(targetListData.userId, targetListData.leaderCardData.iconTexture, new Action(this.OnCloseUserStatusViewComplete), true);
	}

	/// <summary>
	/// Reverses the hiding and input block set in OnPressedListBG once the status window reports it
	/// has closed.
	/// </summary>
	private void OnCloseUserStatusViewComplete()
	{
		this.m_root.SetActive(true);
		this.SetInputBlock(false);
	}
}
