/*
 * Scroll-list row for one raid room member. SetData fills the name, level and comment, stores the
 * press callbacks and position, and switches to the player frame for the local player's row.
 * LoadCharaIcon creates the card icon once, applies rarity and element, and requests the card
 * image by path. The completion callback shows the texture and keeps it for OnPressed. On failure
 * it clears m_IconName, so IsNeedIconLoad asks for a reload. SetMemberData remembers the old
 * status so IsChangeMemberStatus can report a change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RaidMemberListItem : ScrollListItem
{
	[SerializeField]
	private SysFontText nameText;
	[SerializeField]
	private SysFontText levelText;
	[SerializeField]
	private SysFontText commentText;
	[SerializeField]
	private exSpriteFont cardInfoText;

	[SerializeField]
	private exSprite m_bg;

	private CardIconBase m_CharaIcon;
	[SerializeField]
	private GameObject m_Icon;

	public string m_IconName = string.Empty;

	public delegate void OnPressedDelegate( RaidRoomInfoData.RoomMemberData helperData , Texture2D icon );
	public delegate void OnCardPressedDelegate( RaidRoomInfoData.RoomMemberData helperData );

	private OnPressedDelegate _del;
	private OnCardPressedDelegate _cardDel;

	private RaidRoomInfoData.RoomMemberData _memberData;

	private int m_posIndex = 0;

	private RaidRoomInfoData.RoomMemberData.STATUS prevDataStatus;

	private Texture2D m_iconTexture;

	public void SetMemberData( RaidRoomInfoData.RoomMemberData data )
	{
		// The old status must be read before _memberData is replaced, or the comparison in
		// IsChangeMemberStatus would always see equal values.
		prevDataStatus = _memberData.status;
		_memberData = data;
	}

	public bool IsNeedIconLoad( string newIconName )
	{
		// An empty name means nothing has been requested yet, or the last load failed.
		if( string.IsNullOrEmpty( m_IconName ) )
		{
			return true;
		}

		return m_IconName != newIconName;
	}

	public bool IsChangeMemberStatus()
	{
		// This parses as (prev == current) == false, so it is true only when the status changed in
		// the last SetMemberData.
		return prevDataStatus == _memberData.status == false;
	}

	public void SetData(RaidRoomInfoData.RoomMemberData memberData , bool isLeader, int posIndex, OnPressedDelegate del, OnCardPressedDelegate cardDel )
	{
		_memberData = memberData;

		_del     = del;
		_cardDel = cardDel;

		m_posIndex = posIndex;

		prevDataStatus = memberData.status;

		nameText.Text = memberData.name;
		levelText.Text = "Lv." + memberData.level;
		commentText.Text = memberData.apealComment;

		// Only the local player's row gets its background replaced here.
		if( memberData.isMe )
		{
			int spriteIndex = m_bg.atlas.GetIndexByName( "bg_frame_player" );
			m_bg.SetSprite( m_bg.atlas , spriteIndex , false );
			m_bg.Commit();
		}
	}

	public void LoadCharaIcon()
	{
		// The icon is created once and reused when the member changes.
		if( m_CharaIcon == null )
		{
			m_CharaIcon = ( ( GameObject )Instantiate ( Resources.Load ( "Prefabs/Card/Common/CardIcon" ) ) ).GetComponent<CardIconBase> ();
			m_CharaIcon.transform.parent = m_Icon.transform;
			m_CharaIcon.transform.localPosition = new Vector3 (0f, 0f, 0f);
		}

		SetupInfo setup = new SetupInfo ();

		setup.rarity = _memberData.cardRarity;
		setup.elem = _memberData.cardAttr;
		setup.subElem = _memberData.cardSubAttr;

		m_CharaIcon.SetupCardIconParam( setup );

		if( _memberData.cardFlashIconType == 1 )
		{
			m_CharaIcon.SetPresentIcon ();
		}

		// キャラアイコンロード
		List<string> iconList = new List<string> ();
		iconList.Add ( Utils.GetCardIconPath( _memberData.cardName ) );
		NetworkRequestManager.GetInstance ().requestImagesByPath ( iconList.ToArray (), LoadCardImgCompleted );

		// The name is recorded when the request is made, before the image arrives.
		// LoadCardImgCompleted clears it if no texture comes back.
		m_IconName = _memberData.cardName;
	}

	void LoadCardImgCompleted( int result , Texture2D[] tex )
	{
		// The result code is not checked; only whether any texture arrived decides success.
		if( tex.Length > 0 )
		{
			if( m_CharaIcon != null )
			{
				m_CharaIcon.RefreshChara ( tex [0] );
			}

			//それ以外の読み込み、参照用テクスチャ
			m_iconTexture = tex [0];
		}
		else
		{
			m_IconName = string.Empty;
		}
	}

	public void OnPressed()
	{
		if( _del != null )
		{
			_del( _memberData , m_iconTexture );
		}
	}

	public void OnCardPressed()
	{
		if( _cardDel != null )
		{
		}
	}

	public RaidRoomInfoData.RoomMemberData GetRoomMemberData()
	{
		return _memberData;
	}

	/// <summary>
	/// Picks the largest unit that applies, then rounds. Example: 90000 s has Days 1, giving 1 day.
	/// 5400 s has Hours 1 and TotalHours 1.5, which Math.Round makes 2. A past expireTime gives a
	/// negative dt, which falls through to minutes.
	/// </summary>
	private string GetExpireTimeText(int expireTime)
	{
		int currentTime = EL_Singleton<PlayersStatus>.GetInstance().GetServerTimeWithUnixTime();
		int dt = expireTime - currentTime;

		TimeSpan diff = new TimeSpan(0, 0, dt);
		string DAY = GameString.GetString("HELPER_FORMAT_DAY");
		string HOUR = GameString.GetString("HELPER_FORMAT_HOUR");
		string MINUTE = GameString.GetString("HELPER_FORMAT_MINUTE");
		string ret = string.Empty;
		if (diff.Days >= 1)
		{
			ret = string.Format(DAY, (int)Math.Round(diff.TotalDays));
		}
		else if (diff.Hours >= 1)
		{
			ret = string.Format(HOUR, (int)Math.Round(diff.TotalHours));
		}
		else
		{
			ret = string.Format(MINUTE, (int)Math.Round(diff.TotalMinutes));
		}
		return ret;
	}
	private string GetLevelText(int currentLv, int maxLv)
	{
		// A level at or above the maximum shows the max-level string instead of a number.
		if (currentLv >= maxLv)
		{
			return GameString.GetString("CARD_PARAM_MAXLV");
		}
		return GameString.GetString("CARD_LV") + currentLv;
	}

	public long GetMemberId()
	{
		return _memberData.memberID;
	}

	public int GetPosIndex()
	{
		return m_posIndex;
	}

	public void SetPosIndex(int val)
	{
		m_posIndex = val;
	}

	public Texture2D GetIconTexture()
	{
		return m_iconTexture;
	}

	public void OnMoveOutComplete()
	{
		Destroy(gameObject);
	}
}
