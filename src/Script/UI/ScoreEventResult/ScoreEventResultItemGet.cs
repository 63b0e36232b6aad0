/*
 * Fills one reward row directly from one of three data sources, without the slide animation the
 * other result items use. Each Initialize overload sets the count, the background texture, the
 * reward type, the card data and the line under the reward, then calls SetupInfo. SetupInfo either
 * shows a card icon and fetches its image, or shows an atlas sprite with a localized name. Destroy
 * releases the background texture reference.
 */
using UnityEngine;

using System.Collections.Generic;

public class ScoreEventResultItemGet : MonoBehaviour {

	[SerializeField] exSpriteFont m_rewardText;
	[SerializeField] exSprite m_rewardObj;
	[SerializeField] exSpriteFont m_rewardGetPointText;
	[SerializeField] SysFontText m_nameText;
	
	[SerializeField] Renderer m_bgRenderer;
	private Texture2D m_bgTex;

	[SerializeField] GameObject m_card;
	private CardIconBase m_CharaIcon;

	private int m_Type;
	private CardData m_CardData;
	private int m_NextRankPoint;
	private string m_RewardIconName = string.Empty;

	public void Initialize( ActScroreQuestRankData data, Texture2D tex ) {
		this.m_rewardText.text = data.itemCount.ToString();
		this.m_bgTex = tex;
		this.m_bgRenderer.material.mainTexture = this.m_bgTex;

		this.m_RewardIconName = Utils.GetRewardIconSpriteNameByPresentType( (Consts.PRESENT_TYPE)data.type );
		this.m_Type = data.type;
		this.m_CardData = data.cardData;
		this.m_NextRankPoint = data.nextRankPoint;
		this.m_rewardGetPointText.text = string.Format( GameString.GetString("RAID_REWARD_GET_POINT"), this.m_NextRankPoint );

		SetupInfo();
	}

	public void Initialize(int level, EVEEventResultGetItemData data , Texture2D tex ) {
		this.m_rewardText.text = data.itemCount.ToString();
		this.m_bgTex = tex;
		this.m_bgRenderer.material.mainTexture = this.m_bgTex;

		this.m_RewardIconName = Utils.GetRewardIconSpriteNameByPresentType( (Consts.PRESENT_TYPE)data.type );
		this.m_Type = data.type;
		this.m_CardData = data.cardData;
		// This overload shows the level reached in place of a point requirement.
		this.m_rewardGetPointText.text = string.Format("Lv{0}達成報酬", level );

		SetupInfo();
	}

	public void Initialize( PresentData data, Texture2D tex ) {
		this.m_rewardText.text = data.typeValue.ToString();
		this.m_bgTex = tex;
		this.m_bgRenderer.material.mainTexture = this.m_bgTex;

		this.m_RewardIconName = Utils.GetRewardIconSpriteNameByPresentType( (Consts.PRESENT_TYPE)data.type );
		this.m_Type = data.type;
		this.m_CardData = data.card;
		// Present data carries no point line, so the line is cleared; m_NextRankPoint keeps any
		// earlier value.
		this.m_rewardGetPointText.text = string.Empty;

		SetupInfo();
	}

	private void SetupInfo() {
		// With no icon name, nothing in the row changes beyond what Initialize set.
		if( !string.IsNullOrEmpty( m_RewardIconName ) ) {
			if( m_Type == 4 && m_CardData != null ) {
				// The card icon is created once and reused across repeated Initialize calls.
				if( m_CharaIcon == null ) {
					m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
					m_CharaIcon.transform.parent = m_card.transform;
					m_CharaIcon.transform.localPosition = new Vector3( 0f, 0f, -1f );
				}
				
				SetupInfo setupInfo = new SetupInfo(m_CardData);
				// The icon is first set up without a picture; the image is fetched afterwards and
				// applied in LoadCardImgCompleted.
				m_CharaIcon.SetupCardIconParam( setupInfo, null, null );

				m_rewardObj.gameObject.SetActive( false );
				m_rewardText.gameObject.SetActive( false );

				List<string> files = new List<string>();
				files.Add( Utils.GetCardIconPath(m_CardData.smallImg) );
				NetworkRequestManager.GetInstance().requestImagesByPath( files.ToArray(), LoadCardImgCompleted, 0, false );

				m_nameText.Text = m_CardData.name;

			} else {
				m_card.SetActive( false );

				m_rewardObj.SetSprite( m_rewardObj.atlas, m_rewardObj.atlas.GetIndexByName( m_RewardIconName ), false );
				// Types outside this switch keep the name text already on the row.
				switch( (Consts.PRESENT_TYPE)m_Type ) {
				case Consts.PRESENT_TYPE.MONEY: 		m_nameText.Text = GameString.GetString("SYS_MONEY"); break;
				case Consts.PRESENT_TYPE.FP: 			m_nameText.Text = GameString.GetString("SYS_FP"); break;
				case Consts.PRESENT_TYPE.CRYSTAL: 		m_nameText.Text = GameString.GetString("SYS_CRYSTAL"); break;
				case Consts.PRESENT_TYPE.EXP: 			m_nameText.Text = GameString.GetString("SYS_EXP"); break;
				case Consts.PRESENT_TYPE.COSTUP: 		m_nameText.Text = GameString.GetString("SYS_COSTUP"); break;
				case Consts.PRESENT_TYPE.CARDLIMITUP: 	m_nameText.Text = GameString.GetString("SYS_CARDLIMITUP"); break;
				case Consts.PRESENT_TYPE.EVENT_POINT: 	m_nameText.Text = GameString.GetString("SYS_RANK_POINT_UNION"); break;
				}
			}

		}
	}

	void LoadCardImgCompleted(int result, Texture2D[] tex ) {
		// The result code is not checked; only the first texture is used, and only if the icon
		// exists.
		if( tex.Length > 0 && m_CharaIcon != null ) {
			m_CharaIcon.RefreshChara( tex[0] );
		}
	}

	public void Destroy() {
		if( this.m_bgTex != null ) {
			// Only the references are dropped here; the texture object itself is not destroyed.
			this.m_bgRenderer.material.mainTexture = null;
			this.m_bgTex = null;
		}
	}

}
