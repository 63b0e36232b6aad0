/*
 * Resumes a raid from saved battle data. Enter loads the saved data into the data holder and the
 * game manager, then asks the server to reconnect. On success a new room data object is filled
 * from the saved connection fields plus the server's login time, and the state moves to
 * RaidAreaReconnectSocket. Errors, or a raid reported as finished, end in the fatal scene.
 */
using UnityEngine;

public class RaidAreaRoomReconnect : AreaState
{
	System.Type m_NextState;


	/*
	* ■ Enter
	*/
	public override void Enter(RaidAreaManager manager) 
	{
		base.Enter(manager);

		// The save data must be loaded before the reconnect call, because the success handler
		// copies its fields into RoomData.
		EL_Singleton<RaidAreaDataHolder>.I.RaidSaveData = EL_Singleton<PlayersStatus>.GetInstance().LoadRaidBattleData();
		EL_Singleton<GameManager>.GetInstance().m_RaidStepData = EL_Singleton<RaidAreaDataHolder>.I.RaidSaveData.stepData;
		EL_Singleton<GameManager>.GetInstance().raidSkillCommonAssetVerId = EL_Singleton<RaidAreaDataHolder>.I.RaidSaveData.skillCommonAssetVerId;
		NetworkRequestManager.GetInstance().RequestRaidReconnect( OnRaidReconnectComplete );
	}



	/*
	* ■ GetNextState
	*/
	public override System.Type GetNextState() 
	{
		if ( m_NextState != null )
		{
			return m_NextState;
		}

		return this.GetType();
	}


	private void GoNextState()
	{
		m_NextState = typeof ( RaidAreaReconnectSocket );
	}

	private void FatalError()
	{
		m_Manager.GameManagerChangeScene (GameManager.SceneState.FATAL);
	}

    private void OnRaidReconnectComplete(int _ret, RaidReconnectData _data )
    {
        // Checked before the general negative case, so this code gets no retry.
        if ( _ret == -14040108 )	//　深刻なエラーだけ。
        {
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.ErrorCodeType.ONE_SELECT_DIALOG, _ret, (_result)=>{ 
				FatalError(); 
			}, 0 );
			return;
		}

		if ( _ret < 0 )
		{
			EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog( DialogManager.ErrorCodeType.RETRY, _ret, (_result)=>{ 
				// Result 0 gives up and goes to the fatal scene, while any other choice resends
				// the reconnect.
				if( _result == 0 ){
					FatalError();
				}else{
					NetworkRequestManager.GetInstance().RequestRaidReconnect( OnRaidReconnectComplete );
				}
			}, 0 );
			return;
		}

		if( _data.isFinish )
		{
			EL_Singleton<RaidAreaUIController>.I.OpenDialog(DialogManager.ErrorCodeType.ONE_SELECT_DIALOG, GameString.GetString("EV_RAID_ERROR_NO_MEMBER"), null, (result) =>
			{
				FatalError();
			});
			return;
		}
		
        // RoomData is replaced rather than updated, so no field from an earlier room remains.
        // loginTime is the only value taken from the server reply.
        EL_Singleton<RaidAreaDataHolder>.I.RoomData = new RaidRoomData ();
        EL_Singleton<RaidAreaDataHolder>.I.RoomData.hostAddr = EL_Singleton<RaidAreaDataHolder>.I.RaidSaveData.url;
        EL_Singleton<RaidAreaDataHolder>.I.RoomData.port1 = EL_Singleton<RaidAreaDataHolder>.I.RaidSaveData.port1;
        EL_Singleton<RaidAreaDataHolder>.I.RoomData.port2 = EL_Singleton<RaidAreaDataHolder>.I.RaidSaveData.port2;
        EL_Singleton<RaidAreaDataHolder>.I.RoomData.endAddr = EL_Singleton<RaidAreaDataHolder>.I.RaidSaveData.endAddr;
        EL_Singleton<RaidAreaDataHolder>.I.RoomData.memberID = EL_Singleton<RaidAreaDataHolder>.I.RaidSaveData.memberID;
        EL_Singleton<RaidAreaDataHolder>.I.RoomData.loginTime = _data.loginTime;
		EL_Singleton<RaidAreaDataHolder>.I.RoomData.roomID = EL_Singleton<RaidAreaDataHolder>.I.RaidSaveData.roomID;
        EL_Singleton<RaidAreaDataHolder>.I.RoomData.dbID = EL_Singleton<RaidAreaDataHolder>.I.RaidSaveData.dbID;
		EL_Singleton<RaidAreaDataHolder>.I.RoomData.passCode = EL_Singleton<RaidAreaDataHolder>.I.RaidSaveData.passCode;

        GoNextState ();
    }
}
