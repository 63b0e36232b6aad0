/*
 * Drives one player's row in a two-player cooperative battle turn list: card icon, player-number
 * badge, HP gauge, damage time and revive countdown. SetData must run first, because every getter
 * and UpdateRecoverTimer read the stored member data and the first card in it. SetData loads the
 * card icon prefab once, requests the card image, and resets the visuals to the living state.
 * SetDie and Revive then swap between a greyed and a normal look, while SetTime, UpdateHpGauge and
 * UpdateRecoverTimer refresh single parts as battle data changes.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class Coop2PTurnListItem : ScrollListItem
{
	[SerializeField]
	private GameObject m_arrow;
	[SerializeField]
	private exSprite m_icon;
	[SerializeField]
	private GameObject m_myIcon;
	[SerializeField]
	private GameObject m_card;
	[SerializeField]
	private GameObject m_deadCover;
	[SerializeField]
	private exSprite m_hpGaugeBG;
	[SerializeField]
	private exSprite m_hpGauge;
	[SerializeField]
	private exSprite m_timeFrame;
	[SerializeField]
	private exSpriteFont m_timeText;
	[SerializeField]
	private exSprite m_bg;
	[SerializeField]
	private Transform m_shoutRoot;
	[SerializeField]
	private GameObject m_recoverTimer;
	[SerializeField]
	private exSprite	m_recoverCount;
	[SerializeField]
	private exSprite	m_recoverTimerIcon;

	/// <summary>
	/// Created on the first SetData call and reused by later calls, so calling SetData again does
	/// not stack a second icon under m_card.
	/// </summary>
	private CardIconBase m_CharaIcon;
	/// <summary>
	/// Filled by the asynchronous image callback and stays null until that request completes.
	/// </summary>
	private Texture2D m_charaTexture;

	// 1P-4P
	string[] ICON = { "1", "2", "3", "4", "5" };
	string m_iconName;

	// 今何秒かかっているか
	float m_curTime;

	// 協力プレイヤーのデータ
	private Coop2PMemberData m_memberData;

	/// <summary>
	/// Requires data.userInfo.Cards to hold at least one card, since rarity, attribute, image and
	/// the gauge frame all come from Cards[0].
	/// </summary>
	public void SetData(Coop2PMemberData data, int number)
	{
		m_memberData = data;

		if (m_CharaIcon == null)
		{
			// アイコン読み込み＆設定
			m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
			m_CharaIcon.transform.parent = m_card.transform;
			m_CharaIcon.transform.localPosition = new Vector3(0, 0, 0);
			m_CharaIcon.transform.localScale = Vector3.one;
		}

		SetupInfo setup = new SetupInfo();
		setup.rarity = data.userInfo.Cards[0].cardRare;
		setup.elem = data.userInfo.Cards[0].cardAttr;
		setup.subElem = data.userInfo.Cards[0].cardSubAttr;
		
		Texture2D tRareTex = null;
		m_CharaIcon.SetupCardIconParam(setup, tRareTex);

		// 属性の反映
		string barName = "own_frame1_hpgauge";
		// Picks the HP gauge frame from the main attribute: 0 gives frame3, 1 gives frame1, 2
		// gives frame2, and any other value keeps the frame1 default.
		switch(data.userInfo.Cards[0].cardAttr)
		{
			case 0:
				barName = "own_frame3_hpgauge";
				break;
			case 1 :
				barName = "own_frame1_hpgauge";
				break;
			case 2 :
				barName = "own_frame2_hpgauge";
				break;
		}

		// アイコンなどの読み込み
		List<string> url = new List<string> ();
		url.Add (Utils.GetCardIconPath(data.userInfo.Cards [0].cardName ));
		// The card texture arrives later through LoadCardImgCompleted, so the icon first shows
		// only rarity and attribute.
		NetworkRequestManager.GetInstance ().requestImagesByPath (url.ToArray (), LoadCardImgCompleted);

		// HPゲージ背景の反映
		m_hpGaugeBG.SetSprite (m_hpGaugeBG.atlas, m_hpGaugeBG.atlas.GetIndexByName (barName), false);

		// 1P - 4P の反映
		exAtlas atlas = m_icon.atlas;
		// For example, number 2 gives "gd_icon_3".
		m_iconName = "gd_icon_" + ICON[number];
		m_icon.SetSprite(atlas, atlas.GetIndexByName(m_iconName), false);
		m_icon.Commit();

		if( number == 0 )
		{
			m_arrow.SetActive( false );
		}

		// 死亡ふき出し隠す
		m_deadCover.SetActive( false );

		// タイマーのアイコン反映
		exAtlas atlas2 = m_recoverTimerIcon.atlas;
		// The revive timer reuses the same player-number sprite as the badge.
		m_recoverTimerIcon.SetSprite(atlas2, atlas2.GetIndexByName(m_iconName), false);
		m_recoverTimerIcon.Commit();

		// 時間の反映
		SetTime( 0, false );

		// 背景切り替え
		m_bg.SetSprite( m_bg.atlas, m_bg.atlas.GetIndexByName( "gd_player_base_small" ), false );

		m_bg.transform.localPosition = new Vector3(m_bg.transform.localPosition.x, -3, m_bg.transform.localPosition.z );
		m_bg.transform.localScale = new Vector3( 0.9f, 0.95f, 1.0f );

		// ダメタイム表示切り替え
		m_timeFrame.gameObject.SetActive( false );
		m_timeText.gameObject.SetActive( false );

	}

	// カードテクスチャ
	void LoadCardImgCompleted( int result, Texture2D[] tex)
	{
		if (tex.Length > 0)
		{
			if(m_CharaIcon != null)
			{
				m_CharaIcon.RefreshChara(tex[0]);
			}
			m_charaTexture = tex[0];
		}
	}

	public long GetMemberId()
	{
		return m_memberData.memberID;
	}

	public Texture2D GetCharaTexture()
	{
		return m_charaTexture;
	}

	public string GetIconName()
	{
		return m_iconName;
	}

	public int GetRarity()
	{
		return m_memberData.userInfo.Cards [0].cardRare;
	}

	public int GetMainAttr()
	{
		return m_memberData.userInfo.Cards [0].cardAttr;
	}

	public int GetSubAttr()
	{
		return m_memberData.userInfo.Cards [0].cardSubAttr;
	}

	/// <summary>
	/// With m_curTime at 1.50 and time 2.75, the popup receives 1.25 and the label shows "2.75".
	/// </summary>
	public void SetTime( float time, bool isShowAdd )
	{
        if (isShowAdd)
        {
            CreateTimeCount(time - m_curTime);
        }
		m_timeText.text = time.ToString( "f2") ;
		m_curTime = time;
	}

	public void SetFrame( int rank )
	{

	}

	public void SetActiveArrow(bool active)
	{
		m_arrow.SetActive(active);
	}
	
	/// <summary>
	/// Children of the card carrying an exSprite need Commit for the tint to apply; other children
	/// are tinted through their renderer material instead.
	/// </summary>
	public void SetDie()
	{
		int childNum = m_card.transform.childCount;
		for( int i=0; i<childNum; ++i )
		{
			Transform child = m_card.transform.GetChild( i );
			if( child.GetComponent<exSprite>() != null )
			{
				exSprite sprite = child.GetComponent<exSprite>();
				sprite.color = new Color(0.5f, 0.5f, 0.5f,1.0f);
				sprite.Commit();
			}
			else if( child.renderer != null && child.renderer.material != null )
			{
				child.renderer.material.color = new Color(0.5f, 0.5f, 0.5f,1.0f);
			}
		}

		m_myIcon.transform.renderer.material.color = new Color(0.5f, 0.5f, 0.5f,1.0f);
		// The dead cover gets a half-transparent white before it is shown, and Revive sets the
		// same value before hiding it.
		m_deadCover.GetComponent<exSprite>().color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
		m_deadCover.GetComponent<exSprite>().Commit();
		m_deadCover.SetActive( true );

		m_hpGauge.color = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
		m_hpGauge.Commit();

		m_hpGaugeBG.color = new Color( 0.5f, 0.5f, 0.5f, 1.0f );
		m_hpGaugeBG.Commit();
	}

	/// <summary>
	/// Mirrors SetDie step by step, setting white wherever SetDie set grey.
	/// </summary>
	public void Revive()
	{
		int childNum = m_card.transform.childCount;
		for( int i=0; i<childNum; ++i )
		{
			Transform child = m_card.transform.GetChild( i );
			if( child.GetComponent<exSprite>() != null )
			{
				exSprite sprite = child.GetComponent<exSprite>();
				sprite.color = Color.white;
				sprite.Commit();
			}
			else if( child.renderer != null && child.renderer.material != null )
			{
				child.renderer.material.color = Color.white;
			}
		}

		m_myIcon.transform.renderer.material.color = Color.white;
		m_deadCover.GetComponent<exSprite>().color = new Color( 1.0f, 1.0f, 1.0f, 0.5f );
		m_deadCover.GetComponent<exSprite>().Commit();
		m_deadCover.SetActive( false );

		m_hpGauge.color = Color.white;
		m_hpGauge.Commit();

		m_hpGaugeBG.color = Color.white;
		m_hpGaugeBG.Commit();
	}

	public void UpdateHpGauge( float ratio )
	{
		// Scales only the width: a ratio of 0.5 draws the bar at half length.
		m_hpGauge.scale = new Vector2( ratio, 1.0f );
		m_hpGauge.Commit();
	}
	
	public void ShowEffectedSkill()
	{
		GameObject fxSkill = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/CardSweep"));
		fxSkill.transform.parent = transform;
		fxSkill.transform.localPosition = new Vector3(0f, -10.2f, -180f);
		fxSkill.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		fxSkill.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
	}

	public bool IsMe()
	{
		return false;
	}

    /// <summary>
    /// The popup is parented under the time frame, so it is only visible while that frame is
    /// active.
    /// </summary>
    private void CreateTimeCount(float time)
    {
        RaidTimeCount event_RaidTimeCount = ((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Coop2PBattle/Coop2PTimeCount"))).GetComponent<RaidTimeCount>();
        event_RaidTimeCount.gameObject.transform.parent = m_timeFrame.transform;
        event_RaidTimeCount.gameObject.transform.localPosition = new Vector3(0f, 0, -5);
        event_RaidTimeCount.gameObject.transform.localScale = Vector3.one;

        event_RaidTimeCount.Initialize(time);
    }

	public Transform GetShoutRoot()
	{
		return m_shoutRoot;
	}

	/// <summary>
	/// 蘇生までの残り時間の更新
	/// </summary>
	public void UpdateRecoverTimer()
	{
		// データがとれない or 自分の場合は非表示
		if (m_memberData == null ||  m_memberData.memberID == Coop2PManager.GetInstance().MyID)
		{
			// activeSelf is checked first so SetActive is only called when the state actually
			// changes.
			if (m_recoverTimer.activeSelf)
			{
				m_recoverTimer.SetActive (false);
			}
			return;
		}

		// データがとれている場合は更新
		if (m_memberData.syncData.isDied && !m_memberData.syncData.isLogOut)
		{
			if (!m_recoverTimer.activeSelf)
			{
				m_recoverTimer.SetActive (true);
			}
			// The countdown sprite name is "q" followed by the resurrection count, so a count of 3
			// looks up "q3".
			m_recoverCount.SetSprite( m_recoverCount.atlas, m_recoverCount.atlas.GetIndexByName( "q" + m_memberData.status.resurrectionCount ), false);
		}
		else
		{
			if (m_recoverTimer.activeSelf)
			{
				m_recoverTimer.SetActive (false);
			}
		}
	}

	public void RecoverTimerSetEnable(bool enabled)
	{
		if (m_recoverTimer.activeSelf != enabled) 
		{
			m_recoverTimer.SetActive (enabled);
		}
	}
}
