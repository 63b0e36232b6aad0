/*
 * Shows one member row in a raid waiting room and tracks whether that member is ready. SetData
 * fills the row from a room member record, builds the card icon once and requests the card image,
 * which LoadCardImgCompleted applies when it arrives. Rows for other members start grayed, with a
 * connecting label animated by UpdateConnectingString. SetReady ends that loop by setting
 * m_isReady and restores white colors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RaidBattleWaitReadyItem : ScrollListItem
{
	[SerializeField]
	private GameObject m_arrow;
	
	[SerializeField]
	private SysFontText m_name;
	
	[SerializeField]
	private SysFontText m_lv;
	
	[SerializeField]
	private SysFontText m_comment;
	
	[SerializeField]
	private GameObject m_bg;
	
	[SerializeField]
	private GameObject m_myBG;
	
	[SerializeField]
	private GameObject m_ready;
	
	[SerializeField]
	private GameObject m_connectingCover;

	[SerializeField]
	private GameObject m_LeaderCard;
	
	public void SetData(RaidRoomInfoData.RoomMemberData data,int number)
	{
		m_memberData = data;
		m_turnNo = number;

		// The icon is instantiated only on the first call and parented under m_LeaderCard, and
		// later calls reuse it.
		if(m_CharaIcon == null){
			m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
			m_CharaIcon.transform.parent = m_LeaderCard.transform;
			m_CharaIcon.transform.localPosition = new Vector3(0,0,0);
		}
		
		SetupInfo info = new SetupInfo();
		info.rarity = data.cardRarity;
		info.elem = data.cardAttr;
		info.subElem = data.cardSubAttr;
		// The icon is set up with no texture at first, and the card image is applied later by
		// LoadCardImgCompleted.
		Texture2D tex = null;
		m_CharaIcon.SetupCardIconParam(info, tex, null);
		
		var dlList = new List<string>();
		dlList.Add(Utils.GetCardIconPath(data.cardName));//表画像
		
		NetworkRequestManager.GetInstance().requestImagesByPath(
			dlList.ToArray(),
			LoadCardImgCompleted,
			0,
			false);
		
		// The arrow shows only for turn numbers above zero, so a row given 0 hides it.
		if(number>0){
			m_arrow.SetActive(true);
		}else{
			m_arrow.SetActive(false);
		}
		
		m_name.Text = data.name;
		m_lv.Text = "Lv." + data.level.ToString();
		m_comment.Text = data.apealComment;
		
		// The local player's row gets its own background and never shows the connecting state.
		if(data.isMe){
			m_bg.SetActive(false);
			m_myBG.SetActive(true);
			
			m_ready.SetActive(false);
			m_connectingCover.SetActive(false);
		}else{
			m_bg.SetActive(true);
			m_myBG.SetActive(false);
			
			m_ready.SetActive(true);
			m_connectingCover.SetActive(true);
			
			m_connectingText = m_ready.GetComponent<SysFontText>();
			m_connectingText.Text = GameString.GetString("CONNECTIING_HEAD");
			
			m_bg.GetComponent<exSprite>().color = Color.gray;
			m_myBG.GetComponent<exSprite>().color = Color.gray;
			
			m_name.FontColor = Color.gray;
			m_lv.FontColor = Color.gray;
			m_comment.FontColor = Color.gray;
			
			if( m_CharaIcon != null )
			{
				m_CharaIcon.SetCardFrameColor( Color.gray );
			}
			StartCoroutine("UpdateConnectingString");
		}
	}
	
	private void LoadCardImgCompleted(int result,Texture2D[] tex){
		// Only the first returned texture is used, and an empty array leaves the icon without a
		// card image.
		if(tex.Length > 0){
			if(m_CharaIcon!=null){
				m_CharaIcon.RefreshChara(tex[0]);
			}
		}
	}
	
	private IEnumerator UpdateConnectingString()
	{
		int dotIdx = 0;

		// The flag is checked once per half-second tick, so the label can change once more after
		// SetReady before the loop ends.
		while( m_isReady == false )
		{
			yield return new WaitForSeconds(0.5f);
			
			string dotsLabel = string.Empty;
			// The dot suffix cycles: dotIdx 0 gives no dots, 1 gives ".", 2 gives "..", 3 gives
			// "...", and then it wraps back to 0.
			int dots = dotIdx % 4;
			if( dots == 1 )
				dotsLabel = ".";
			if( dots == 2 )
				dotsLabel = "..";
			if( dots == 3 )
				dotsLabel = "...";

			m_connectingText.Text = GameString.GetString("CONNECTIING_HEAD") + dotsLabel;

			dotIdx++; if( dotIdx > 3 ) dotIdx = 0;
		}
	}
	
	public void SetReady()
	{
		m_isReady = true;
		m_ready.SetActive(false);
		m_connectingCover.SetActive(false);
		
		m_bg.GetComponent<exSprite>().color = Color.white;
		m_myBG.GetComponent<exSprite>().color = Color.white;
		
		m_name.FontColor = Color.white;
		m_lv.FontColor = Color.white;
		m_comment.FontColor = Color.white;
		
		if( m_CharaIcon != null )
		{
			m_CharaIcon.SetCardFrameColor( Color.white );
		}
	}
	
	public long GetMemberId()
	{
		return m_memberData.memberID;
	}
	
	public int GetTurnNo()
	{
		return m_turnNo;
	}
	
	public void hideArrow(){
		m_arrow.SetActive(false);
	}
	
	private CardIconBase m_CharaIcon = null;					// カード
	private RaidRoomInfoData.RoomMemberData m_memberData;
	private int m_turnNo = 0;
	private bool m_isReady = false;
	private SysFontText m_connectingText;
}
