/*
 * On Enter, requests raid boss info for the boss, the enemy and the rematch flag selected in
 * RaidAreaDataHolder. It copies the locally known boss group's bossType onto the response, stores
 * the response in the holder and picks the next state. GetNextState returns this type until
 * GoNextState sets one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントで必要となるクエスト情報をロードし、保持する
/// </summary>
public class RaidAreaLoadQuestData : AreaState
{
	// ------------------------------------------------------------------------

	#region エラー番号定数

	// イベント終了済み
	private const int ERROR_EVENT_LIMIT_TIME = -101;

	// アプリのバージョンが必須よりも低い時に発生
	private const int ERROR_ROOM_APP_VER = -800;

	#endregion

	// ------------------------------------------------------------------------
	// 次のステート
	private Type m_NextState;

	public RaidAreaLoadQuestData()
	{
	}

	public override void Enter(RaidAreaManager manager)
	{
		base.Enter(manager);
		RequestRaidBossInfo();
	}

	public override Type GetNextState()
	{
		if (null != m_NextState)
		{
			return m_NextState;
		}
		return GetType();
	}

	private void GoNextState()
	{
		// 再戦時はデッキ選択をスキップ
		if (m_Manager.GetPrevStateType() == typeof(RaidAreaRematchStart))
		{
			m_NextState = typeof(RaidAreaSetupRematchData);
		}
		else
		{
			if (EL_Singleton<RaidAreaDataHolder>.I.IsRoomMaker)
			{
				m_NextState = typeof(RaidAreaSelectLevel);
			}
			else
			{
				m_NextState = typeof(RaidAreaJoinRoom);
			}
		}
	}

	private void FatalError()
	{
		m_Manager.GameManagerChangeScene(GameManager.SceneState.FATAL);
	}

	private void BackToWorld()
	{
		m_Manager.GameManagerChangeScene(GameManager.SceneState.WORLD);
	}

	private void RequestRaidBossInfo()
	{
		int raidBossId = EL_Singleton<RaidAreaDataHolder>.I.SelectBossId;
		int nextEnemyId = EL_Singleton<RaidAreaDataHolder>.I.SelectEnemyId;

		// 再戦フラグ判定.
		bool isRematch = EL_Singleton<RaidAreaDataHolder>.I.IsRematch;

		NetworkRequestManager.GetInstance().RequestRaidBossInfo(raidBossId, nextEnemyId, isRematch, OnRequestRaidBossInfo);
	}

	private void OnRequestRaidBossInfo(int result, RaidBossInfo bossInfo)
	{
		// Only a positive result counts as success; 0 and negative codes take the error branch.
		// Only groups[0] is stamped, and when the holder has no group with its id, the bossType
		// values stay as received.
		if (result > 0)
		{
			RaidAreaData.BossGroup bossGroup = EL_Singleton<RaidAreaDataHolder>.I.GetBossGroupByID(bossInfo.groups[0].id);
			if (bossGroup != null)
			{
				bossInfo.groups[0].bossType = (int)bossGroup.bossType;
				// questの方にもセットしないといけない
				List<QuestData> quests = bossInfo.groups[0].quests;
				for (int i = 0; i < quests.Count; i++)
				{
					quests[i].bossType = (int)bossGroup.bossType;
				}
			}

			// レイドイベントの保持情報を更新.
			EL_Singleton<RaidAreaDataHolder>.I.SetRaidBossInfo(bossInfo);
			GoNextState();
		}
		else
		{
			// The version error and the event-closed error both lead back to the world. Any other
			// code gets a dialog whose retry (1) repeats the request; any other choice switches to
			// the FATAL scene.
			if (result == ERROR_ROOM_APP_VER)
			{
				Utils.ShowInvalidVersionDialog(
					GameString.GetString("RAID_ICON_ERROR_VERSION"),
					BackToWorld);
				return;
			}
			
			if (result == ERROR_EVENT_LIMIT_TIME)
			{
				EL_Singleton<RaidAreaUIController>.I.OpenDialog(
					RaidAreaUIController.DialogType.OK,
					GameString.GetString("RAID_ERROR_QUEST_CLOSED"),
					null,
					_result => { BackToWorld(); });
				return;
			}

			// エラー画面を開く.
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(DialogManager.TYPE_YESNO, result, (Action<int>)((ret) =>
			{
				if (ret == 1)
				{
					RequestRaidBossInfo();
				}
				else
				{
					FatalError();
				}
			}), 0);
		}
	}
}
