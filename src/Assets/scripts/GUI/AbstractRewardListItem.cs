/*
 * Fills one reward row with a count, main text, achieved check mark and an icon chosen from the
 * reward data. SetData picks one of three icon modes. It builds a card icon from prefabs when the
 * reward has card data, puts a texture on a renderer when the data has an image, and otherwise
 * shows an atlas sprite looked up by reward type. SetIconType hides every icon holder before
 * showing the one for that mode. The stored card is what the press callback registered through
 * setPressedAction receives.
 */
using UnityEngine;

public class AbstractRewardListItem : MonoBehaviour {
	protected enum ITEM_ICON_TYPE{
		NORMAL,
		CARD,
		CUSTOM,
	};

	[SerializeField] protected exSpriteFont m_challengeText;
	[SerializeField] protected SysFontText m_rewardMainText;
	[SerializeField] protected SysFontText m_rewardSubText;
	[SerializeField] protected GameObject   m_iconRoot;
	[SerializeField] protected GameObject   m_iconCheck;
	[SerializeField] protected exSprite     m_itemIcon;
	[SerializeField] protected Renderer     m_ItemIconRenderer;
	

	/// <summary>
	/// Card from the last SetData call; null for non-card rewards, and handed unchanged to the
	/// press callback.
	/// </summary>
	protected CardData m_cardData;
	protected System.Action<CardData> m_onPressedAct;

	/// <summary>
	/// Created on the first card reward and reused by later SetData calls, so a reused row keeps
	/// one icon instance.
	/// </summary>
	protected CardIconBase   m_CharaIcon;
	protected CardIconAppend m_CharaIconAppend;

	public virtual void SetData( AbstractRewardWindow.RewardData data, Texture2D cardIcon ){
		m_cardData = data.m_cardData;


		if( m_challengeText != null ){
			m_challengeText.text = data.m_rewardNum.ToString();
		}
		if( m_rewardMainText != null ){
			m_rewardMainText.Text = data.m_rewardMainText;
		}
		if( m_iconCheck != null ){
			m_iconCheck.SetActive( data.m_isAchieve );
		}

		if( m_cardData != null ){
			SetIconType(ITEM_ICON_TYPE.CARD);
			
			if( m_CharaIcon == null ){
				m_CharaIcon = ((GameObject)GameObject.Instantiate( Resources.Load( "Prefabs/Card/Common/CardIcon" ) )).GetComponent<CardIconBase>();
				Transform tr = m_CharaIcon.transform;
				// Parented under m_iconRoot, so the icon is shown and hidden with the CARD mode.
				tr.parent = m_iconRoot.transform;
				tr.localPosition = Vector3.zero;
			}
			SetupInfo setupInfo = new SetupInfo( m_cardData );
			m_CharaIcon.SetupCardIconParam( setupInfo, cardIcon );

			if( m_CharaIconAppend == null ){
				m_CharaIconAppend = ((GameObject)GameObject.Instantiate ( Resources.Load( "Prefabs/Card/Common/CardIconAppend" ) )).GetComponent<CardIconAppend>();
				Transform tr = m_CharaIconAppend.transform;
				tr.parent = m_CharaIcon.transform;
				// Child of the card icon, offset one unit along negative local z from it.
				tr.localPosition = new Vector3(0, 0, -1f );
			}
			
			CardIconAppend.OptionParam param = new CardIconAppend.OptionParam ();
			param.isRarityIconEnabled = true;
			param.isManaPlusEnabled = true;
			param.manaPlus = m_cardData.plusStatus;
			param.manaPlusLimit = m_cardData.manaPlusLimit;
			m_CharaIconAppend.SetupOption( param, setupInfo.rarity, setupInfo.elem );
		}else if( data.HasImage() ){
			SetIconType(ITEM_ICON_TYPE.CUSTOM);

			// The same cardIcon parameter serves card and custom images, so the caller passes
			// whichever texture fits this reward.
			Utils.SetRendererMainTexture( m_ItemIconRenderer, cardIcon );
		}else if( data.HasShoutImage() ){
			SetIconType(ITEM_ICON_TYPE.CUSTOM);

			Utils.SetRendererMainTexture( m_ItemIconRenderer, cardIcon );
		}else{
			SetIconType(ITEM_ICON_TYPE.NORMAL);

			// The sprite name comes from the reward type, and its index is looked up in the
			// sprite's current atlas.
			int index = m_itemIcon.atlas.GetIndexByName( Utils.GetPresentIconName(data.m_type) );
			m_itemIcon.SetSprite( m_itemIcon.atlas, index );
		}
		
		if( m_iconCheck != null ){
			m_iconCheck.SetActive( data.m_isAchieve );
		}
	}

	public void setPressedAction( System.Action<CardData> _onPressed ){
		m_onPressedAct = _onPressed;
	}

	private void onPressedIcon(){
		// Pressing does nothing until setPressedAction has supplied a callback.
		if( m_onPressedAct != null ){
			m_onPressedAct( m_cardData );
		}
	}

	protected void SetIconType(ITEM_ICON_TYPE type) {
		// Hiding all three holders first leaves only the requested one active; null holders are
		// skipped, so a prefab may omit any of them.
		if( m_iconRoot != null  ) { m_iconRoot.SetActive( false ); }
		if( m_itemIcon != null  ) { m_itemIcon.gameObject.SetActive( false ); }
		if( m_ItemIconRenderer != null  ) { m_ItemIconRenderer.gameObject.SetActive( false ); }



		switch( type ) {
		case ITEM_ICON_TYPE.NORMAL:
			if( m_itemIcon != null  ) { m_itemIcon.gameObject.SetActive( true ); }
			break;
		case ITEM_ICON_TYPE.CARD:
			if( m_iconRoot != null  ) { m_iconRoot.SetActive( true ); }
			break;


		case ITEM_ICON_TYPE.CUSTOM:
			if( m_ItemIconRenderer != null  ) { m_ItemIconRenderer.gameObject.SetActive( true ); }
			break;
		}

	}
}
