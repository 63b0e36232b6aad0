/*
 * Popup showing a raid member's profile and deck elements. Initialize fills the texts and creates
 * the leader card icon once under m_leaderIcon. It sets the mutual icon, then scales the window in
 * from zero over 0.25 s. The deck element icons are filled by SetDeckElem, either directly or
 * through WaitDeckElem. WaitDeckElem polls RaidManager every 0.2 s until that member's deck
 * attributes are loaded, and closes the window if the member disappears. Close runs the optional
 * callback, then destroys the window.
 */
using System.Collections;
using System;
using UnityEngine;

public class RaidMemberStatus : ScrollListItem
{
	private readonly float DEFAULT_BG_HEIGHT = 200f;
	private readonly float SMALL_BG_HEIGHT = 180f;

	private readonly float LEVEL_TEXT_DEFAULT_POS_X = 177.5f;
	private readonly float LEVEL_TEXT_PROFILE_POS_X = 142f;

	[SerializeField] private GameObject m_objectRoot;
	[SerializeField] private GameObject m_CloseButton;
	[SerializeField] private SysFontText m_levelText;
	[SerializeField] private SysFontText m_nameText;
	[SerializeField] private SysFontText m_commentText;
	[SerializeField] private SysFontText m_leaderHpText;
	[SerializeField] private SysFontText m_leaderAtkText;
	[SerializeField] private SysFontText m_deckElemTitleText;
	[SerializeField] private GameObject m_leaderIcon;
	private CardIconBase m_CharaIcon;
	[SerializeField] private GameObject m_mutualIcon;
	[SerializeField] private exSpriteBorder m_BG_SpriteBorder;
	[SerializeField] private SysFontText m_deckElemLoadText;
	[SerializeField] private System.Collections.Generic.List<exSprite> m_deckElemList;

	System.Action m_OnCloseCompleted;
	private long   m_memberID = -1;

	public class InitData
	{
		public int		level;
		public string	name;
		public string	comment;
		public int		leaderHp;
		public int		leaderAtk;
		public Texture2D iconTex;
		public int		leaderElem;
		public int		leaderSubElem;
		public int		rarity;

		public int      flashIconType;

		public bool		isMutual;
	};

	public void Initialize( InitData data , System.Action onClose = null)
	{
		m_levelText.Text		= GameString.GetString( "SYS_LV" ) + data.level.ToString();
		m_nameText.Text			= data.name;
		m_commentText.Text		= data.comment;
		m_leaderHpText.Text		= string.Format( GameString.GetString( "GACHA_HP" ) , data.leaderHp );
		m_leaderAtkText.Text	= string.Format( GameString.GetString( "GACHA_ATK" ) , data.leaderAtk );
		m_deckElemTitleText.Text = GameString.GetString( "EV_RAID_MEMBER_DECK" );

		m_OnCloseCompleted = onClose;

		if( m_CharaIcon == null )
		{
			m_CharaIcon = ( ( GameObject )Instantiate ( Resources.Load ( "Prefabs/Card/Common/CardIcon" ) ) ).GetComponent<CardIconBase> ();
			m_CharaIcon.transform.parent = m_leaderIcon.transform;
			// The icon sits 9 units above its parent's origin, and its scale is reset so the
			// parent's scale alone applies.
			m_CharaIcon.transform.localPosition = new Vector3( 0f , 9f , 0f );
			m_CharaIcon.transform.localScale = Vector3.one;
		}

		SetupInfo setup = new SetupInfo ();
		setup.elem = data.leaderElem;
		setup.subElem = data.leaderSubElem;
		setup.rarity = data.rarity;
		
		// This overload takes the texture directly, so no image request is made here.
		m_CharaIcon.SetupCardIconParam ( setup , data.iconTex );

		if( data.flashIconType == 1 )
		{
			m_CharaIcon.SetPresentIcon ();
		}

		m_mutualIcon.SetActive(data.isMutual);

		OpenWindow();
	}

	void OpenWindow()
	{
		// X and Y start at zero and z stays 1, so the ScaleTo below grows the window to full size
		// in 0.25 s.
		transform.localScale = new Vector3( 0f , 0f , 1f );
		iTween.ScaleTo( gameObject , iTween.Hash( "x" , 1 , "y" , 1 , "islocal" , true , "time" , 0.25f  ) );
	}

	public void Close()
	{
		if( m_OnCloseCompleted != null )
		{
			// The callback runs before the object is destroyed.
			m_OnCloseCompleted();
		}
		Destroy( gameObject );
	}

	public void SetBgSizeSmaller()
	{
		// Only shrinks the window; nothing here restores DEFAULT_BG_HEIGHT.
		m_BG_SpriteBorder.height = SMALL_BG_HEIGHT;
	}

	public void SetLevelTextPos( bool _atProfile )
	{
		Transform transform = m_levelText.transform;
		// Only X moves; Y and Z are kept.
		transform.localPosition = new Vector3( _atProfile ? LEVEL_TEXT_PROFILE_POS_X : LEVEL_TEXT_DEFAULT_POS_X , transform.localPosition.y , transform.localPosition.z );
	}

	public void SetInactiveCloseButton()
	{
		m_CloseButton.SetActive( false );
	}

	public void SetDeckElem( int[] _list )
	{
		// Without the loading text, no element icons are set at all.
		if( m_deckElemLoadText == null )
		{
			return;
		}

		m_deckElemLoadText.gameObject.SetActive( false );

		for( int i = 0; i < m_deckElemList.Count; i++ )
		{
			m_deckElemList[ i ].gameObject.SetActive( true );

			string spriteName;

			// Slots past the end of the list get -1, which maps to the empty icon. Example: five
			// slots and three elements leave slots 3 and 4 empty.
			if( i < _list.Length )
			{
				spriteName = GetDeckElemIconName( _list[ i ] );
			}
			else
			{
				spriteName = GetDeckElemIconName( - 1 );	//不正値が来たら透明のアイコンに
			}

			m_deckElemList[ i ].SetSprite( m_deckElemList[ i ].atlas , m_deckElemList[ i ].atlas.GetIndexByName( spriteName ) , false );
		}
	}

	public void WaitDeckElem( long memberID )
	{
		m_memberID = memberID;
		// Started by name, so the string must match the iterator method below.
		StartCoroutine( "WaitDeckElement" );
	}

	IEnumerator WaitDeckElement()
	{
		while( true )
		{
			// If the manager is gone, polling stops and the window stays open.
			if( EL_Singleton<RaidManager>.GetInstance() == null )
			{
				yield break;
			}

			bool isAvailable = false;

			foreach( RaidManager.RaidMemberCtrlData _data in EL_Singleton<RaidManager>.GetInstance().MemberDataList )
			{
				if( _data.memberID == m_memberID )
				{
					if( _data.isLoadDeckAttr )
					{
						SetDeckElem( _data.deckAttr );
						yield break;
					}

					// Found but not loaded yet: leave the search and poll again after the wait.
					isAvailable = true;
					break;
				}
			}

			//みつからなかったらウィンドウを閉じる
			if( isAvailable == false )
			{
				Close();
				yield break;
			}

			yield return new WaitForSeconds( 0.2f );
		}
	}

	private void OnPressedClose()
	{
		Close();
	}

	/// <summary>
	/// Fire, water, thunder, dark and light each map to an icon; any other value gives the empty
	/// icon.
	/// </summary>
	private string GetDeckElemIconName( int elem )
	{
		string iconName = string.Empty; 
		if( elem == (int)Consts.ELEMENT.FIRE )
		{
			iconName = "ico_element_f";
		}
		else if( elem == (int)Consts.ELEMENT.WATER )
		{
			iconName = "ico_element_w";
		}
		else if( elem == (int)Consts.ELEMENT.THUNDER )
		{
			iconName = "ico_element_t";
		}
		else if( elem == (int)Consts.ELEMENT.DARK )
		{
			iconName = "ico_element_d"; //生命力の属性は闇と同じ
		}
		else if( elem == ( int )Consts.ELEMENT.LIGHT )
		{
			iconName = "ico_element_l";
		}
		else
		{
			iconName = "ico_element_none";
		}

		return iconName; 
	}
}
