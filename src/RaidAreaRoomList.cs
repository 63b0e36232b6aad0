/*
 * Shows the raid room list screen and forwards its buttons to listeners that the owner attaches.
 * Initialize hides the waiting dialog, gives the RoomListManager the touch toggles and fires an
 * update request at once. The request's callback feeds the held RoomListData to UpdateRoomList,
 * which reopens the list and re-enables touch. While the card status view is open, a flag set
 * through manager callbacks blocks the back, update, filter and room selection handlers.
 */
using UnityEngine;
using System;

public class RaidAreaRoomList : MonoBehaviour, RaidAreaUIInterface
{
	/// <summary>
	/// Font sizing for SetQuestTitleText: names up to 14 characters keep size 14, and each extra
	/// character takes one point off, down to a floor of 10.
	/// </summary>
	private const int DEFAULT_FONT_SIZE = 14;
	private const int MINIMUM_FONT_SIZE = 10;

	public delegate void OnSelectRoom(RaidRoomListData.RoomListInfo info);
	
	[SerializeField] private RoomListManager roomListManager;
	[SerializeField] private GameObject m_messageDialog;
	[SerializeField] private EX2D_Button m_backButton;
	[SerializeField] private SysFontText m_waitingDialogText;
	
	[SerializeField] private SysFontText m_TitleText;

	[SerializeField] private EX2D_Button		m_RaidLevelSwitchButton;
	[SerializeField] private GameObject m_RaidLevelSwitchIconNormal;
	[SerializeField] private GameObject m_RaidLevelSwitchIconSubMission;

	[SerializeField] private Camera m_ButtonCamera;

	[SerializeField] private EX2D_Button m_updateButton;
	[SerializeField] private EX2D_Button m_filterButton;

	public enum SEARCHING_TYPE
	{
		NORMAL,
		NEARING,
	}

	private RaidAreaRoomSelector.OnRequestUpdateRoomList m_OnRequestUpdateRoomList;
	private RaidAreaRoomList.OnSelectRoom m_OnSelectRoom;
	private System.Action m_OnClickBackButton;
	private System.Action m_OnClickFilterButton;

	private bool m_IsShowingSubMission = false;
	/// <summary>
	/// True while the card status view is open; every button handler checks it and does nothing
	/// while it is set.
	/// </summary>
	private bool m_IsShowingCardStatus = false;

	public void Initialize()
	{
		m_messageDialog.SetActive( false );
		roomListManager.Initialize( OnDisableTouch, OnEnableTouch );

		m_ButtonCamera.transform.position = new Vector3( 0, 2000, -600 );

		// Listeners must already be attached: with no update request delegate this call does
		// nothing and no list is requested.
		OnUpdateButton();
	}

	/// <summary>
	/// Parameters left null leave the matching delegate unchanged, so callers can attach only some
	/// handlers; repeated calls stack handlers, which all run.
	/// </summary>
	public void AddListener(
		RaidAreaRoomSelector.OnRequestUpdateRoomList	onRequestUpdateRoomList = null,
		RaidAreaRoomList.OnSelectRoom					onSelectRoom = null,
		System.Action onClickBackButton = null,
		System.Action onClickFilterButton = null )
	{
		m_OnRequestUpdateRoomList += onRequestUpdateRoomList;
		m_OnSelectRoom += onSelectRoom;
		m_OnClickBackButton += onClickBackButton;
		m_OnClickFilterButton += onClickFilterButton;
	}

	public void RemoveListener(
		RaidAreaRoomSelector.OnRequestUpdateRoomList	onRequestUpdateRoomList = null,
		RaidAreaRoomList.OnSelectRoom					onSelectRoom = null,
		System.Action onClickBackButton = null,
		System.Action onClickFilterButton = null)
	{
		m_OnRequestUpdateRoomList -= onRequestUpdateRoomList;
		m_OnSelectRoom -= onSelectRoom;
		m_OnClickBackButton -= onClickBackButton;
		m_OnClickFilterButton -= onClickFilterButton;
	}
	
	public void UpdateRoomList(RaidRoomListData data)
	{
		roomListManager.Open( data, OnSelectRaidRoom, OnOpenCardStatusView, OnClosedCardStatusView );
		roomListManager.SetActiveRoomList( true );
		m_messageDialog.SetActive( false );

		// The sub-mission switch is only useful when at least one listed room's quest carries
		// sub-mission data; the scan stops at the first such room, and an empty list leaves the
		// flag false.
		bool subMissionFlg = false;
		foreach(RaidRoomListData.RoomListInfo info in data.roomList)
		{
			RaidAreaData.BossGroup.SimpleQuestData qInfo = EL_Singleton<RaidAreaDataHolder>.I.GetSimpleQuestDataByBossIDAndEnemyID( info.bossId, info.enemyId );
			if( qInfo != null && qInfo.raidSubmissionRecvData != null )
			{
				subMissionFlg = true;
				break;
			}
		}

		if(!subMissionFlg) Utils.SetButtonEnableWithGrayScale(m_RaidLevelSwitchButton);
		else				Utils.SetButtonEnableFromGrayScale( m_RaidLevelSwitchButton );

		OnEnableTouch();
	}

	private void OnBackButton()
	{
		if( m_OnClickBackButton != null && (m_IsShowingCardStatus == false) )
		{
			m_OnClickBackButton();
		}
	}

	private void OnUpdateButton()
	{
		//  カードステータス表示中はUpdateボタンを無効にする
		if(m_OnRequestUpdateRoomList != null && (m_IsShowingCardStatus == false) )
		{
			// Touch is disabled and the list hidden while the search dialog shows, so no room can
			// be picked from old data.
			OnDisableTouch();
			roomListManager.SetActiveRoomList( false );
			ShowMessageDialog( GameString.GetString("RAID_TEAM_SEARCH") );
			m_OnRequestUpdateRoomList(
				() => {
					// If no room data is held, nothing runs here, so the search dialog stays up
					// and the buttons stay disabled.
					if( EL_Singleton<RaidAreaDataHolder>.I.RoomListData != null )
					{
						UpdateRoomList( EL_Singleton<RaidAreaDataHolder>.I.RoomListData );
					}
				});

		}
	}
	
	private void ShowMessageDialog( string text )
	{
		m_waitingDialogText.Text = text;
		m_messageDialog.SetActive( true );
	}

	private void SetQuestTitleText( string title, string text)
	{
		string questName			    = title + " " + text;
		m_TitleText.Text		        = questName;
		// Example: a 16-character name gives 14 - (16 - 14) = 12; a 22-character name gives 6,
		// raised to 10; a 9-character name gives 19, capped at 14.
		m_TitleText.FontSize            = Mathf.Max( Mathf.Min( DEFAULT_FONT_SIZE, DEFAULT_FONT_SIZE - (questName.Length - DEFAULT_FONT_SIZE) ), MINIMUM_FONT_SIZE );
	}

	private void OnSelectRaidRoom(RaidRoomListData.RoomListInfo info)
	{
		if( m_OnSelectRoom != null && (m_IsShowingCardStatus == false) )
		{
			m_OnSelectRoom( info );
		}
	}

	private void OnClickFilterButton( )
	{
		if( m_OnClickFilterButton != null && (m_IsShowingCardStatus == false) )
		{
			m_OnClickFilterButton();
		}
	}

	// ボス以外の通常/サブミ遷移ボタン
	private void OnPressSwitchButton()
	{
		if(!m_IsShowingSubMission)	m_IsShowingSubMission = true;
		else						m_IsShowingSubMission = false;

		if(m_IsShowingSubMission)
		{
			m_RaidLevelSwitchIconNormal.SetActive(false);
			m_RaidLevelSwitchIconSubMission.SetActive(true);
		}
		else
		{
			m_RaidLevelSwitchIconNormal.SetActive(true);
			m_RaidLevelSwitchIconSubMission.SetActive(false);
		}

		m_RaidLevelSwitchIconNormal.SetActive(!m_IsShowingSubMission);
		m_RaidLevelSwitchIconSubMission.SetActive(m_IsShowingSubMission);

		roomListManager.ChangeView(m_IsShowingSubMission);
	}

	private void OnOpenCardStatusView()
	{
		m_IsShowingCardStatus = true;
	}

	private void OnClosedCardStatusView()
	{
		m_IsShowingCardStatus = false;
	}

	private void cha()
	{
		if( EL_Singleton<RaidAreaDataHolder>.I.RoomListData != null )
		{
			UpdateRoomList( EL_Singleton<RaidAreaDataHolder>.I.RoomListData );
		}
	}

	public void OnChangeAreaState(System.Type currentType, System.Type prevType)
	{
		// NOP
	}

	/// <summary>
	/// The back button must be assigned, while the update and filter buttons are optional and
	/// skipped when unassigned.
	/// </summary>
	public void OnEnableTouch()
	{
		m_backButton.ButtonEnable = true;
		if(m_updateButton != null)	m_updateButton.ButtonEnable = true;

		if( m_filterButton != null )
		{
			m_filterButton.ButtonEnable = true;
		}
	}

	public void OnDisableTouch()
	{
		m_backButton.ButtonEnable = false;
		if(m_updateButton != null)	m_updateButton.ButtonEnable = false;
	
		if( m_filterButton != null )
		{
			m_filterButton.ButtonEnable = false;
		}
	}

}
