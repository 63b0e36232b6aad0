/*
 * Fills one row of a massive raid user list from a MassiveRaidBattleInfoData record and passes
 * presses on the row back to the owner. SetupInfo only stores the record and the press callback.
 * RefreshData replaces the record and redraws through UpdateListInfo, which sets the texts, then
 * the leader icon, the background borders and the rank badge. The row whose userId equals the
 * signed-in player's UserId uses sprites from the massive raid atlas; other rows use the origin
 * and play-label atlases.
 */
using System;
using UnityEngine;

public class MassiveRaidUserInfoContainer : MonoBehaviour
{
	[SerializeField]
	private exSpriteBorder m_bg;
	[SerializeField]
	private SysFontText m_userName;
	[SerializeField]
	private SysFontText m_userLevel;
	[SerializeField]
	private SysFontText m_helpDamageRatio;
	[SerializeField]
	private SysFontText m_lastAttackDateLabel;
	[SerializeField]
	private SysFontText m_lastAttackDate;
	[SerializeField]
	private exSpriteBorder m_lastAttackDateBg;
	[SerializeField]
	private SysFontText m_entryCountLabel;
	[SerializeField]
	private SysFontText m_entryCount;
	[SerializeField]
	private exSpriteBorder m_entryCountBg;
	[SerializeField]
	private GameObject m_iconRoot;
	[SerializeField]
	private exSprite m_rank;
	[SerializeField]
	private exSprite m_rank_frame;
	[SerializeField]
	private exAtlas m_massiveRaidAtlas;
	[SerializeField]
	private exAtlas m_originBgAtlas;
	[SerializeField]
	private exAtlas m_playLabelAtlas;
	/// <summary>
	/// Record the row currently shows. SetupInfo or RefreshData must set it before UpdateListInfo
	/// or any of the image setters run.
	/// </summary>
	private MassiveRaidBattleInfoData m_currentUserInfoData;
	private Action<MassiveRaidBattleInfoData> m_onPressedListBG;
	private CardIconBase m_charaIcon;

	public void SetupInfo(MassiveRaidBattleInfoData data, Action<MassiveRaidBattleInfoData> onPressedListBG)
	{
		this.m_currentUserInfoData = data;
		this.m_onPressedListBG = onPressedListBG;
	}

	public void RefreshData(MassiveRaidBattleInfoData data, int currentPage, int index)
	{
		this.m_currentUserInfoData = data;
		this.UpdateListInfo();
	}

	public void UpdateListInfo()
	{
		this.m_userName.Text = this.m_currentUserInfoData.userName;
		this.m_userLevel.Text = GameString.GetString("CARD_LV") + this.m_currentUserInfoData.userLevel;
		this.m_helpDamageRatio.Text = this.m_currentUserInfoData.damageValue.ToString();
		this.m_lastAttackDateLabel.Text = GameString.GetString("EVENT_MASSIVERAID_LASTPLAY_LABEL");
		this.m_lastAttackDate.Text = this.m_currentUserInfoData.lastAttackDate;
		this.m_entryCountLabel.Text = GameString.GetString("EVENT_MASSIVERAID_PLAYCOUNT_LABEL");
		this.m_entryCount.Text = this.m_currentUserInfoData.entryCount + GameString.GetString("EVENT_MASSIVERAID_COUNT");
		this.SetIconTexture();
		this.SetBgBorderImage();
		this.SetLabelBgBorderImage();
		// Must stay after SetIconTexture, which hides the rank sprite and frame. SetRankFrameImage
		// then shows them again, but only for orders 1 to 3.
		this.SetRankFrameImage();
	}

	/// <summary>
	/// Hands the stored callback the current record, which may have been replaced by RefreshData
	/// since SetupInfo. Does nothing when no callback was given.
	/// </summary>
	private void OnPressedListBG()
	{
		if (this.m_onPressedListBG != null)
		{
			this.m_onPressedListBG(this.m_currentUserInfoData);
		}
	}

	private void SetIconTexture()
	{
		this.InstantiateCardIcon();
		if (this.m_currentUserInfoData.leaderCardData != null)
		{
			this.m_charaIcon.SetupCardIconParam(new SetupInfo
			{
				elem = this.m_currentUserInfoData.leaderCardData.leaderCardAttr,
				subElem = this.m_currentUserInfoData.leaderCardData.leaderCardSubAttr,
				rarity = this.m_currentUserInfoData.leaderCardData.leaderCardRarity
			}, this.m_currentUserInfoData.leaderCardData.iconTexture, null);
			this.m_charaIcon.gameObject.SetActive(true);
			// A flashIconType of 1 adds the present marking on top of the parameters just set.
			if (this.m_currentUserInfoData.leaderCardData.flashIconType == 1)
			{
				this.m_charaIcon.SetPresentIcon();
			}
			Utils.SetLayerChildren(this.m_charaIcon.gameObject, "CustomUI");
		}
		else
		{
			// Without leader card data the icon is hidden rather than destroyed, so a later
			// refresh can reuse it.
			this.m_charaIcon.gameObject.SetActive(false);
		}
		this.m_rank.gameObject.SetActive(false);
		this.m_rank_frame.gameObject.SetActive(false);
	}

	private void SetBgBorderImage()
	{
		int indexByName = -1;
		if (this.m_currentUserInfoData.userId == EL_Singleton<PlayersStatus>.I.UserId)
		{
			indexByName = this.m_massiveRaidAtlas.GetIndexByName("mr_bg_frame_TopUnder");
			// A negative index skips the change, so the border keeps its previous image.
			if (indexByName >= 0)
			{
				this.m_bg.SetBorder(this.m_bg.guiBorder, this.m_massiveRaidAtlas, indexByName);
				this.m_bg.Commit();
			}
		}
		else
		{
			indexByName = this.m_originBgAtlas.GetIndexByName("bg_frame_TopUnder");
			if (indexByName >= 0)
			{
				this.m_bg.SetBorder(this.m_bg.guiBorder, this.m_originBgAtlas, indexByName);
				this.m_bg.Commit();
			}
		}
	}

	private void SetLabelBgBorderImage()
	{
		// IsMyData picks both the atlas and the sprite name, so the two match. The player's own
		// row gets mr_bar03 from the massive raid atlas; other rows get the list frame from the
		// play-label atlas. Both label backgrounds get the same border.
		exAtlas atlas = (!this.IsMyData()) ? this.m_playLabelAtlas : this.m_massiveRaidAtlas;
		int indexByName = (!this.IsMyData()) ? this.m_playLabelAtlas.GetIndexByName("yaoyorozu4_list_frame_02") : this.m_massiveRaidAtlas.GetIndexByName("mr_bar03");
		if (indexByName >= 0)
		{
			this.m_lastAttackDateBg.SetBorder(this.m_lastAttackDateBg.guiBorder, atlas, indexByName);
			this.m_lastAttackDateBg.Commit();
			this.m_entryCountBg.SetBorder(this.m_entryCountBg.guiBorder, atlas, indexByName);
			this.m_entryCountBg.Commit();
		}
	}

	public void SetRankFrameImage()
	{
		this.m_rank.gameObject.SetActive(false);
		this.m_rank_frame.gameObject.SetActive(false);
		int order = this.m_currentUserInfoData.order;
		// Only orders 1 to 3 get a badge. Order 2, for example, looks up tournament_ranking2 and
		// rankingFrame2, each in its sprite's own atlas. Orders of 0 or below, and 4 upward, leave
		// both hidden.
		if (order > 0 && order <= 3)
		{
			this.m_rank.gameObject.SetActive(true);
			this.m_rank_frame.gameObject.SetActive(true);
			int indexByName = this.m_rank.atlas.GetIndexByName("tournament_ranking" + order);
			this.m_rank.SetSprite(this.m_rank.atlas, indexByName, false);
			this.m_rank.Commit();
			int indexByName2 = this.m_rank_frame.atlas.GetIndexByName("rankingFrame" + order);
			this.m_rank_frame.SetSprite(this.m_rank_frame.atlas, indexByName2, false);
			this.m_rank_frame.Commit();
		}
	}

	private void InstantiateCardIcon()
	{
		if (this.m_charaIcon != null)
		{
			return;
		}
		// Later calls return early, so the prefab is loaded from Resources, parented under
		// m_iconRoot and passed to Utils.InitTransform only the first time.
		this.m_charaIcon = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
		MonoBehaviour iconBehaviour = this.m_charaIcon;
		iconBehaviour.transform.parent = this.m_iconRoot.transform;
		Utils.InitTransform(iconBehaviour.transform);
	}

	private bool IsMyData()
	{
		return this.m_currentUserInfoData.userId == EL_Singleton<PlayersStatus>.I.UserId;
	}
}
