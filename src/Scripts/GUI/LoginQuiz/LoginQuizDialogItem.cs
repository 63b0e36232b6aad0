/*
 * Draws one reward, either as a card icon or as a currency icon with an amount, plus a label and
 * optional marks. Initialize hides every mark and then branches on the reward type. Card icon
 * objects are loaded from Resources only once and reused on later calls. The dialog then calls the
 * text layout and mark methods to finish the item.
 */
using UnityEngine;

public class LoginQuizDialogItem : MonoBehaviour
{
	[SerializeField] private GameObject m_cardIconSet;
	private CardIconBase m_CharaIcon;
	private CardIconAppend m_CharaIconAppend;

	[SerializeField] private exSprite m_commonIcon;
	/// <summary>
	/// Indexed by (int)Reward.Type: 1 Crystal gives "present_crystal", 2 Money "present_money", 3
	/// FriendPoint "present_mate"; index 0 is Card, which takes the card branch instead.
	/// </summary>
	private readonly string[] m_iconName = { string.Empty, "present_crystal", "present_money", "present_mate"};

	[SerializeField] private exSpriteFont m_labelNum;
	[SerializeField] private SysFontText m_labelMain;

	[SerializeField] private exSprite m_countRewardMark;
	[SerializeField] private exSprite m_countRewardMarkRibbon;
	[SerializeField] private exSprite m_missReward;

	public void Initialize(LoginQuizRewardInfo.Reward reward)
	{
		m_countRewardMark.gameObject.SetActive (false);
		m_countRewardMarkRibbon.gameObject.SetActive (false);
		m_missReward.gameObject.SetActive (false);

		if (reward.type == LoginQuizRewardInfo.Reward.Type.Card) 
		{
			// Card rewards are expected to be RewardCard instances, because the card branch reads
			// _data.
			InitializeAsCard(reward as LoginQuizRewardInfo.RewardCard);
		} 		else {

			InitializeAsCommon(reward);
		}
	}

	void InitializeAsCard(LoginQuizRewardInfo.RewardCard rewardCard)
	{
		m_cardIconSet.SetActive(true);
		m_commonIcon.gameObject.SetActive( false );
		m_labelNum.text = string.Empty;
		m_labelNum.gameObject.SetActive( false );

		m_labelMain.Text = rewardCard.Text;

		// Created only on first use, parented under the card icon set, and given this item's layer
		// so the same camera renders it.
		if( m_CharaIcon == null )
		{
			m_CharaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
			Transform t = m_CharaIcon.transform;
			t.parent = m_cardIconSet.transform;
			t.localPosition = Vector3.zero;
			m_CharaIcon.SetLayer(this.gameObject.layer);
		}
		// The same SetupInfo also supplies rarity and element for the overlay below.
		SetupInfo info = new SetupInfo(rewardCard._data);
		m_CharaIcon.SetupCardIconParam( info, rewardCard._data.smallTexture, null );

		if( m_CharaIconAppend == null )
		{
			m_CharaIconAppend = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
			Transform t = m_CharaIconAppend.transform;
			t.parent = m_cardIconSet.transform;
			// Sits at z -1, in front of the card icon.
			t.localPosition = new Vector3(0f,0f,-1f);
			m_CharaIconAppend.SetLayer(this.gameObject.layer);
		}
		{
			CardIconAppend.OptionParam optionParam = new CardIconAppend.OptionParam();
			{
				optionParam.isRarityIconEnabled = true;
			}
			m_CharaIconAppend.SetupOption( optionParam, info.rarity, info.elem );
		}
	}

	void InitializeAsCommon(LoginQuizRewardInfo.Reward reward)
	{
		m_cardIconSet.SetActive(false );
		m_commonIcon.gameObject.SetActive( true );
		m_labelNum.text = reward.num.ToString();
		m_labelNum.gameObject.SetActive( true );

		m_labelMain.Text = reward.Text;

		// Looks up the sprite by name in the icon's current atlas, using the type as the table
		// index.
		m_commonIcon.SetSprite( m_commonIcon.atlas, m_commonIcon.atlas.GetIndexByName( m_iconName[(int)reward.type] ), false );
	}

	/// <summary>
	/// Left-aligns the label to the right of the icon, at most 210 px wide.
	/// </summary>
	public void ShowRightText()
	{
		m_labelMain.gameObject.SetActive(true);
		m_labelMain.Pivot = SysFontText.PivotAlignment.UpperLeft;
		m_labelMain.MaxWidthPixels = 210;
		m_labelMain.transform.localPosition = new Vector3(65f, 0f, -1f);
	}

	/// <summary>
	/// Centers the label 75 units below the icon, at most 300 px wide.
	/// </summary>
	public void ShowBottomText()
	{
		m_labelMain.gameObject.SetActive(true);
		m_labelMain.Pivot = SysFontText.PivotAlignment.LowerCenter;
		m_labelMain.MaxWidthPixels = 300;
		m_labelMain.transform.localPosition = new Vector3(0f, -75f, -1f);
	}

	/// <summary>
	/// Shows either the ribbon version or the plain version of the count mark, never both from one
	/// call.
	/// </summary>
	public void ShowCountRewardMark(bool withRibbon)
	{
		if (withRibbon) 
		{
			m_countRewardMarkRibbon.gameObject.SetActive (true);
		} else 
		{
			m_countRewardMark.gameObject.SetActive (true);
		}
	}

	public void ShowMissRewardMark()
	{
		m_missReward.gameObject.SetActive (true);
	}
}
