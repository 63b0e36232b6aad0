using UnityEngine;

// 参加できるルームの一覧の1行
public class RaidRoomListItem : ScrollListItem
{
	public delegate void OnPressedDelegate( RaidRoomListData.RoomListInfo roomListInfo );

	[SerializeField] private SysFontText m_name;
	[SerializeField] private SysFontText m_level;
	[SerializeField] private SysFontText m_comment;
	[SerializeField] private SysFontText m_memberNum;
	[SerializeField] private SysFontText m_questTitle;
	[SerializeField] private GameObject m_subMissionRoot;		// サブミッションの表示
	[SerializeField] private GameObject m_questRoot;			// クエストの表示
	[SerializeField] private GameObject m_leaderCard;

	private RaidRoomListData.RoomListInfo m_data;
	private OnPressedDelegate m_onPressed;
	private OnPressedDelegate m_onPressedCard;
	private CardIconBase m_cardIcon;

	public void SetData( RaidRoomListData.RoomListInfo data, OnPressedDelegate onPressed, OnPressedDelegate onPressedCard )
	{
		m_data = data;
		m_onPressed = onPressed;
		m_onPressedCard = onPressedCard;

		m_name.Text = data.name;
		m_level.Text = "Lv." + data.level.ToString();
		m_comment.Text = data.apealComment;
		m_memberNum.Text = data.roomMemberNum.ToString() + "/" + data.roomMemberMax.ToString();

		RaidAreaData.BossGroup.SimpleQuestData quest = EL_Singleton<RaidAreaDataHolder>.I.GetSimpleQuestDataByBossIDAndEnemyID( data.bossId, data.enemyId );
		m_questTitle.Text = ( quest != null ) ? quest.title : string.Empty;

		// リーダーのカード
		if ( data.cardData != null ) {
			m_cardIcon = ( (GameObject)Instantiate( Resources.Load( "Prefabs/Card/Common/CardIcon" ) ) ).GetComponent<CardIconBase>();
			m_cardIcon.transform.parent = m_leaderCard.transform;
			m_cardIcon.transform.localPosition = Vector3.zero;

			SetupInfo info = new SetupInfo();
			info.rarity = data.cardData.rarity;
			info.elem = data.cardData.attr;
			info.subElem = data.cardData.GetSubAttribute();
			m_cardIcon.SetupCardIconParam( info, null, null );

			NetworkRequestManager.GetInstance().requestImagesByPath(
				new string[]{ Utils.GetCardIconPath( data.cardData.smallImg ) },
				( int result, Texture2D[] tex ) => {
					if ( tex.Length > 0 && m_cardIcon != null ) {
						m_cardIcon.RefreshChara( tex[0] );
					}
				},
				0,
				false );
		}

		ChangeView( false );
	}

	// サブミッションの表示とクエストの表示を切り替える
	public void ChangeView( bool isShowSubMission )
	{
		m_subMissionRoot.SetActive( isShowSubMission );
		m_questRoot.SetActive( !isShowSubMission );
	}

	public void OnPressed( EX2D_Button button )
	{
		if ( m_onPressed != null ) {
			m_onPressed( m_data );
		}
	}

	public void OnPressedCard( EX2D_Button button )
	{
		if ( m_onPressedCard != null ) {
			m_onPressedCard( m_data );
		}
	}
}
