/*
 * Singleton that recovers from a lost raid battle connection. RequestReconnect ignores new
 * requests while m_isRunning is set. Each accepted request saves the current quest's two texture
 * arrays into BackupData and shuts down the quiz. It then either closes and resets the existing
 * raid websocket or creates the raid manager and a new socket. After a fade to black it shows an
 * error dialog, whose close clears the flag and either restarts the raid battle on result 1 or
 * switches to the fatal scene.
 */
using UnityEngine;

public class RaidReconnectManager : EL_Singleton<RaidReconnectManager>
{
	public class BackupData
	{
		public Texture2D[] bTexList;
		public Texture2D[] dTexList;
	}

	private BackupData m_backup = new BackupData();

	// フラグ
	private bool m_isRunning = false;

	/// <summary>
	/// Default 400; SetUIOrtho overrides it, and the value is put on the GUI camera before the
	/// dialog opens.
	/// </summary>
	private float m_uiOrtho = 400f;

	public BackupData GetBackupData()
	{
		return m_backup;
	}

	public void SetUIOrtho(float _ortho)
	{
		m_uiOrtho = _ortho;
	}

	protected override void Initialize()
	{

	}


	public void RequestReconnect( int code )
	{
		if( m_isRunning )
		{
			return;
		}

		m_isRunning = true;

		// バックアップ
		BackupRaidBattleData();

		// 再接続要求
		ReconnectRaidBattle( code );

	}

	private void BackupRaidBattleData()
	{
		// Stores the array references taken from the current quest data, not copies of the arrays.
		m_backup.bTexList = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().bTexture2dList;
		m_backup.dTexList = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestData().dTexture2dList;
	}

	private void ReconnectRaidBattle( int code )
	{
		// 全データを完全破壊する
		if( QuizManager.GetInstance() != null )
		{
			if( QuizManager.GetInstance().gameObject != null )
			{
				QuizManager.GetInstance().gameObject.SetActive( false );
			}
			QuizManager.GetInstance().ReleaseRaidData();
		}

		if( RaidManager.GetInstance().GetWebSocket() != null )
		{
			// Clearing the heartbeat handler and installing an empty close handler first means
			// closing the socket here runs none of the handlers set earlier.
			RaidManager.GetInstance().GetWebSocket().HeartbeatDisconnected = null;
			RaidManager.GetInstance().GetWebSocket().SetWSClosed( ( _code ) => { return; } );
			RaidManager.GetInstance().GetWebSocket().Close();
			RaidManager.GetInstance().GetWebSocket().ResetData();
		}
		else
		{
			// チェック
			if( WorkManager.GetInstance().transform.FindChild( "RaidManager" ) == null )
			{
				// Created only when WorkManager has no child named RaidManager, then reparented
				// under it.
				Instantiate( Resources.Load( "Prefabs/Battle/RaidBattle/RaidManager" ) );
				RaidManager.GetInstance().transform.parent = WorkManager.GetInstance().transform;
			}
			RaidManager.GetInstance().CreateWebSocket();
		}

		EL_Singleton<FaderManager>.GetInstance().Clear( FaderManager.TYPE.MASTER );
		EL_Singleton<FaderManager>.GetInstance().Clear( FaderManager.TYPE.MASKING_MENU );

		EL_Singleton<FaderManager>.GetInstance().StopFade();

		if(EL_Singleton<GameOverManager>.IsValid())
		{
			GameOverManager.I.SetFaderBackDepthRaidContinueCtrl();		
		}

		// TIPS: 消さないでね！
		EL_Singleton<FaderManager>.GetInstance().FadeOut( FaderManager.TYPE.MASTER, 0.2f, Color.black, () =>
		{
			EL_Singleton<EX2D_GUIController>.GetInstance().GUICamera.orthographicSize = m_uiOrtho;
			Instantiate( Resources.Load( "Prefabs/System/Dialog" ) );
			DialogManager.GetInstance().SetOnCloseCompleteDelegate( ( _ret ) => 
			{
				// Cleared only when the dialog closes, so requests during the fade or while the
				// dialog is open are dropped.
				m_isRunning = false;

				if( _ret == 1 )
				{
					PlayersStatus.GetInstance().SaveAllPlayerStatus();
					GameManager.GetInstance().RestartRaidBattle();

				}
				else
				{
					GameManager.GetInstance().ChangeScene( GameManager.SceneState.FATAL );

				}
			} );
			DialogManager.GetInstance().SetAutoDestroy( true );
			DialogManager.GetInstance().SetDialogInfo( (int)DialogManager.TYPE.SYMBOL_SINGLE, GameString.GetString("NETWORK_ERROR_H"), GameString.GetString("EV_RAID_NETWORK_ERROR") + "\n\n" + string.Format( GameString.GetString("SYS_ERROR_CODE"), code ) );
		} );

	}


	private void OutputFile( string str )
	{
		// Date and time numbers are joined without padding or separators; an existing file of that
		// name or an empty string means nothing is written.
		string fileName = "ReconnectLog_" + System.DateTime.Now.Year + System.DateTime.Now.Month + System.DateTime.Now.Day +
			System.DateTime.Now.Hour + System.DateTime.Now.Minute + System.DateTime.Now.Second;
		string xmlPath = Application.temporaryCachePath + "/";
		string path = xmlPath + fileName + ".txt";

		if( System.IO.File.Exists( path ) )
		{
			return;
		}

		if( !string.IsNullOrEmpty( str ) )
		{
			System.IO.File.WriteAllText( path, str );
		}
	}

}
