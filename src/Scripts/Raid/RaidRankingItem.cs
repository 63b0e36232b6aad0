/*
 * Fills one row of the raid ranking scroll list from a ranking entry and a room member record,
 * then runs the row's later effects. SetData must run first. It builds the card icon once and
 * requests the card image asynchronously; LoadCardImgCompleted later stores that texture and
 * refreshes the icon. It also picks the rank, damage and accuracy text from the alive flag and the
 * game-wide ranking switch, and keeps the reward bits. SetMedal then spawns one badge per reward
 * on a fixed cadence and returns the total time, DisableBadgeLights reaches the badges spawned so
 * far, and OnPressedMember forwards the member's user ID to the stored callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//---------------------------------------------------------------
// ランキングのスクロールリストのメンバー情報の制御
//---------------------------------------------------------------
public class RaidRankingItem : ScrollListItem
{
	[SerializeField] private exSprite m_icon;
	[SerializeField] private exSprite m_iconArrow;
	[SerializeField] private SysFontText m_name;
	[SerializeField] private SysFontText m_lv;
	[SerializeField] private SysFontText m_damage;
	[SerializeField] private SysFontText m_accuracyRate;
	[SerializeField] private SysFontText m_ranking;
	[SerializeField] private exSprite m_rankingBG;
	[SerializeField] private GameObject m_particle;
	[SerializeField] private GameObject m_bg;
	[SerializeField] private GameObject m_myBG;
	[SerializeField] private GameObject m_star;
	[SerializeField] private exSprite m_topRankObj;
	[SerializeField] private exSpriteFont m_topRankText;
	[SerializeField] private GameObject m_medalRoot;
	[SerializeField] private GameObject m_deadCover;
	[SerializeField] private GameObject m_LeaderCard;

	/// <summary>
	/// Created on the first SetData and reused when the row is filled again, so repeated calls
	/// don't stack icons under the leader card.
	/// </summary>
	private CardIconBase m_CharaIcon = null;

	/// <summary>
	/// Null until the requested card image arrives, and GetIconTexture returns it as is.
	/// </summary>
	private Texture2D m_iconTex;

	/// <summary>
	/// Filled by ShowMedals and never cleared here, so a second SetMedal run adds to the same list.
	/// </summary>
	private List<RaidResultRankingBadge> badgeList = new List<RaidResultRankingBadge>();

	private System.Action<int> m_onPressed = null;
	private RaidRoomInfoData.RoomMemberData m_memberData = null;

	/// <summary>
	/// Delay between badges; SetMedal also multiplies it by the medal count, e.g. 3 medals give 0.6
	/// seconds.
	/// </summary>
	public const float MEDAL_DISPLAY_INTERVAL_TIME = 0.2f;
	/// <summary>
	/// Copied from the ranking entry in SetData; SetMedal and ShowMedals read it, so they give
	/// nothing useful before SetData.
	/// </summary>
	private int m_rewardBit = 0;

	// カードアイコン取得
	public Texture2D GetIconTexture()
	{
		return m_iconTex;
	}

	//---------------------------------------------------------------
	// unity標準function
	//---------------------------------------------------------------
	void Awake()
	{
		// Kept hidden until the rank animation finishes and OnCompleteRankingNumberAnimation turns
		// it on.
		m_particle.SetActive( false );
	}


	//---------------------------------------------------------------
	// 外部公開用function
	//---------------------------------------------------------------
	public void SetData( DefenceDamageRankingData.RankingData rankingData, RaidRoomInfoData.RoomMemberData data, System.Action<int> _onPressed )
	{
		m_memberData = data;

		this.m_onPressed = _onPressed;

		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();
		bool enableRanking = gameManager.IsEnableRaidRanking();

		if( m_CharaIcon == null )
		{
			m_CharaIcon = ( Instantiate( Resources.Load( "Prefabs/Card/Common/CardIcon" ) ) as GameObject ).GetComponent<CardIconBase>();
			m_CharaIcon.transform.parent = m_LeaderCard.transform;
			m_CharaIcon.transform.localPosition = new Vector3( -110.0f, 0f, -5f );
		}
		SetupInfo cardInfo = new SetupInfo();
		cardInfo.rarity = data.cardRarity;
		cardInfo.elem = data.cardAttr;
		cardInfo.subElem = data.cardSubAttr;
		Texture2D frameTex = null;
		// Passing a null frame texture leaves the frame to the icon's own setup from rarity and
		// attributes.
		m_CharaIcon.SetupCardIconParam(cardInfo, frameTex);

		if( data.cardFlashIconType == (int)CardData.FlashIconType.Present )
		{
			m_CharaIcon.SetPresentIcon();
		}

		List<string> texlist = new List<string>();
		texlist.Add(Utils.GetCardIconPath(data.cardName));

		// The row is filled without waiting; the card image lands later through
		// LoadCardImgCompleted.
		NetworkRequestManager.GetInstance().requestImagesByPath(texlist.ToArray(), LoadCardImgCompleted);

		exAtlas atlas = m_icon.atlas;
		// Sprite chosen by player number, e.g. playerNo 2 looks up "gd_icon_2".
		m_icon.SetSprite( atlas, atlas.GetIndexByName( "gd_icon_" + data.playerNo ) );
		m_icon.Commit();

		if( rankingData.isAlive )
		{
			m_deadCover.SetActive( false );
			// ランキング外のランキング情報クリア
			if( enableRanking )
			{
				// Only ranks above 3 show a plain number; any ranking of 3 or less, including 0 or
				// below, takes the medal branch and ends on the bronze sprite unless it is 1 or 2.
				if( rankingData.ranking > 3 )
				{

					m_rankingBG.gameObject.SetActive( true );
					m_topRankObj.gameObject.SetActive( false );
					m_ranking.Text = rankingData.ranking.ToString();

				}
				else
				{

					// トップ3
					string iconName = string.Empty;
					m_rankingBG.gameObject.SetActive( false );
					m_topRankObj.gameObject.SetActive( true );
					m_topRankText.text = rankingData.ranking.ToString();

					if( rankingData.ranking == 1 )
					{
						iconName = "gd_icon_gol_ranking";
						m_star.SetActive( true );
					}
					else if( rankingData.ranking == 2 )
					{
						iconName = "gd_icon_sil_ranking";
					}
					else
					{
						iconName = "gd_icon_blz_ranking";
					}

					m_topRankObj.SetSprite( m_topRankObj.atlas, m_topRankObj.atlas.GetIndexByName( iconName ) );

				}
			}
			else
			{
				m_rankingBG.gameObject.SetActive( false );
				m_topRankObj.gameObject.SetActive( false );
				m_ranking.Text = string.Empty;
			}
			// Rounded percentage clamped to 0..100, e.g. 7 correct of 9 gives 77.8, rounded to 78.
			int accuracy = Mathf.RoundToInt((float)data.correctCount / (float)data.totalQuiz * 100.0f);
			if( accuracy < 0 )
			{
				accuracy = 0;
			}
			else if( accuracy > 100 )
			{
				accuracy = 100;
			}
			if( enableRanking )
			{
				// Two decimals, e.g. 1234.5 becomes "1234.50".
				m_damage.Text = rankingData.point.ToString( "f2" );
				m_accuracyRate.Text = accuracy.ToString() + "%";
			}
			else
			{
				m_damage.Text = string.Empty;
				// The percent sign is added only when ranking is enabled.
				m_accuracyRate.Text = accuracy.ToString();
			}
		}
		else
		{
			m_deadCover.SetActive( true );
			if( enableRanking )
			{
				m_damage.Text = "--.--";
			}
			else
			{
				m_damage.Text = string.Empty;
				// The shift is relative to the current position, so each call through this branch
				// adds another 24 units.
				m_deadCover.transform.localPosition += Vector3.right*(24f);
			}
			m_accuracyRate.Text = "---%";
			m_icon.color = Color.gray;
			m_iconArrow.color = Color.gray;
		}
		m_name.Text = data.name;

		// Hidden while ranking is enabled, though its text is still set below.
		if( enableRanking )
		{
			m_lv.gameObject.SetActive( false );
		}
		m_lv.Text = ( "Lv." + data.level.ToString() );

		m_rewardBit = rankingData.rewardBits;

		if( data.isMe )
		{
		    m_bg.SetActive( false );
		    m_myBG.SetActive( true );
		}
		else
		{
			m_bg.SetActive( true );
			m_myBG.SetActive( false );
		}
	}


	/// <summary>
	/// Returns how long the caller can wait for all badges: 0 when ranking is off or no reward bit
	/// is set, otherwise count times the interval.
	/// </summary>
	public float SetMedal()
	{
		GameManager gameManager = EL_Singleton<GameManager>.GetInstance();

		if( !gameManager.IsEnableRaidRanking() )
		{
			return 0.0f;
		}

		int medalCount = DefenceDamageRankingData.GetRewardBitsCount( m_rewardBit );
		if( medalCount > 0 )
		{
			// データ作成
			StartCoroutine( "ShowMedals" );

			return medalCount * MEDAL_DISPLAY_INTERVAL_TIME;
		}

		return 0.0f;
	}


	private IEnumerator ShowMedals()
	{
		// Each entry gets a badge with its position index, a sound and a wait.
		List<DefenceDamageRankingData.RewardBit> _list = DefenceDamageRankingData.GetRewardBitsList( m_rewardBit );

		int idx = 0;
		foreach( DefenceDamageRankingData.RewardBit _data in _list )
		{
			GameObject badge = (GameObject)Instantiate( Resources.Load( "Prefabs/Battle/RaidBattle/eff_get_mvpicon2" ) );
			badge.transform.parent = m_medalRoot.transform;
			badge.transform.localPosition = Vector3.zero;
			badge.transform.localScale = Vector3.one;

			RaidResultRankingBadge rankBadge = badge.GetComponent<RaidResultRankingBadge>();
			rankBadge.Initialize( _data, idx );
			badgeList.Add( rankBadge );

			EL_Singleton<SoundManager>.GetInstance().PlaySE( SoundManager.SE.ItemGet2 );

			idx++;

			// The wait also follows the last badge, so the run length matches SetMedal's returned
			// time.
			yield return new WaitForSeconds( MEDAL_DISPLAY_INTERVAL_TIME );
		}
	}


	private void LoadCardImgCompleted(int result, Texture2D[] tex)
	{
		// Only the first texture is used; an empty array leaves the icon and m_iconTex unchanged.
		if( tex.Length > 0 )
		{
			if( m_CharaIcon != null )
			{
			    m_CharaIcon.RefreshChara( tex[0] );
			}
			m_iconTex = tex[0];
		}
	}


	public void StartRankingNumberAnimation()
	{
		m_rankingBG.gameObject.SetActive( true );

		// iTween calls the completion method by name on this object, so renaming
		// OnCompleteRankingNumberAnimation silently drops the particle.
		iTween.ScaleTo(m_rankingBG.gameObject, iTween.Hash("x", 1.0f,"y",1.0f,"time",0.5f,"oncomplete","OnCompleteRankingNumberAnimation","oncompletetarget",gameObject));
		iTween.ColorTo(m_rankingBG.gameObject, iTween.Hash("color",new Color(1.0f,1.0f,1.0f,1.0f),"time",0.5f));
	}


	private void OnCompleteRankingNumberAnimation()
	{
		m_particle.SetActive( true );
	}


	public long GetMemberId()
	{
		// m_memberData is null until SetData runs.
		return m_memberData.memberID;
	}


	private void OnPressedMember( EX2D_Button btn )
	{
		if( m_onPressed != null )
		{
			// Reports the user ID, not the member ID returned by GetMemberId.
			m_onPressed( m_memberData.userID );
		}
	}

	public void DisableBadgeLights()
	{
		int num = badgeList.Count;
		for( int i = 0; i < num; i++ )
		{
			badgeList[ i ].DisableLight();
		}
	}
}
