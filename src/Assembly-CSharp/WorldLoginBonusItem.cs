/*
 * Fills one login-bonus reward cell, showing a card icon, a supplied texture or an atlas sprite.
 * It also sets the text label and grays out and stamps a reward whose receive status marks it as
 * already received. SetParam is the entry point. For card rewards it calls InitializeAsCard, which
 * creates the card icon and its append layer under m_cardIcon on first use and reuses them on
 * later calls.
 */
using UnityEngine;

public class WorldLoginBonusItem : MonoBehaviour
{

	private const int TYPE_NOW_GET_ITEM = 1;
	private const int TYPE_ALREADY_GET_ITEM = 2;

	[SerializeField] exSprite m_itemIcon = null;
	[SerializeField] GameObject m_rwdItem = null;
	[SerializeField] GameObject m_stampItem = null;
	[SerializeField] GameObject m_cardIcon = null;
	[SerializeField] exSpriteFont m_numInfo = null;
	[SerializeField] exSpriteFont m_dateInfo = null;

	CardIconBase m_charaIcon = null;
	CardIconAppend m_charaIconAppend = null;

	/// <summary>
	/// Tint applied to every renderer and sprite of the cell when the reward was already received.
	/// </summary>
	private readonly Color GRAY = new Color(0.35f, 0.35f, 0.35f);

	public void SetParam(WorldStampLoginBonusData.RewardInfo rwdInfo, int index, Texture2D rewardImg = null, bool isAllReward = false)
	{
		//アイテムorカード所持分岐
		if (rwdInfo.card != null)
		{
			this.InitializeAsCard(rwdInfo.card, rewardImg, 0, 0);
		}
		else
		{
			// A supplied texture takes priority over the atlas sprite and is set on the reward
			// item's material; m_itemIcon is left untouched.
			if (rewardImg != null)
			{
				m_cardIcon.gameObject.SetActive(false);
				m_rwdItem.gameObject.SetActive(true);
				m_rwdItem.renderer.material.mainTexture = rewardImg;
			}
			else
			{
				m_itemIcon.gameObject.SetActive(true);
				m_cardIcon.gameObject.SetActive(false);
				// The sprite name comes from the reward type cast to the submission reward enum
				// and is looked up in the sprite's own atlas.
				int imageIndex = m_itemIcon.atlas.GetIndexByName(Utils.GetSubMissionRewardIconName((Consts.SUBMISSION_REWARD_TYPE)rwdInfo.type));
				m_itemIcon.SetSprite(m_itemIcon.atlas, imageIndex);
				m_itemIcon.Commit();
			}
		}

		//表示数を決める
		if (isAllReward)
		{
			// isAllReward overrides the other label forms: an index of 3 shows "3日目".
			m_dateInfo.text = index.ToString() + "日目";
			m_dateInfo.gameObject.SetActive(true);
		}
		else if (rwdInfo.card != null || rwdInfo.type == 1)
		{
			// Cards and type 1 get a "×" prefix, so a val of 5 shows "×5"; other types show a bare
			// "5".
			m_dateInfo.text = "×" + rwdInfo.val;
			m_dateInfo.gameObject.SetActive(true);
		}
		else
		{
			m_dateInfo.text = rwdInfo.val + "";
			m_dateInfo.gameObject.SetActive(true);
		}

		// Only status 2 grays the cell; other statuses neither reset colors nor hide the stamp
		// here.
		if (rwdInfo.receiveStatus == TYPE_ALREADY_GET_ITEM)
		{
			m_rwdItem.renderer.material.color = GRAY;
			m_itemIcon.color = GRAY;
			// This includes m_cardIcon itself and the card prefabs parented under it, but skips
			// inactive children by default.
			Transform[] parts = m_cardIcon.GetComponentsInChildren<Transform>();
			foreach (Transform tr in parts)
			{
				if (tr.GetComponent<Renderer>() != null) tr.gameObject.renderer.material.color = GRAY;
				if (tr.GetComponent<exSprite>() != null) tr.GetComponent<exSprite>().color = GRAY;
			}
			this.SetStampShow(true);
		}
	}

	private void InitializeAsCard(CardData rewardCard, Texture2D tex, int manaPlus, int manaPlusLimit)
	{
		// Both prefabs are created only once per cell, so repeated SetParam calls only re-run
		// their setup.
		if (m_charaIcon == null)
		{
			m_charaIcon = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();

			//親に追加
			Transform trans1 = m_charaIcon.transform;
			// Passing false keeps the local transform values rather than the world position.
			trans1.SetParent(m_cardIcon.transform, false);
			trans1.localPosition = Vector3.zero;

			//レイヤー
			m_charaIcon.SetLayer(gameObject.layer);
		}

		SetupInfo setupInfo = new SetupInfo(rewardCard);
		m_charaIcon.SetupCardIconParam(setupInfo, tex);

		if (m_charaIconAppend == null)
		{
			//追加要素
			m_charaIconAppend = ((GameObject)Instantiate(Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();

			//親に追加
			Transform trans1 = m_charaIconAppend.transform;
			trans1.SetParent(m_cardIcon.transform, false);
			// The append layer sits at z -1, while the card icon sits at z 0.
			trans1.localPosition = new Vector3(0, 0, -1);

			//レイヤー
			m_charaIconAppend.SetLayer(gameObject.layer);
		}

		//追加要素モード
		CardIconAppend.OptionParam optionParam = new CardIconAppend.OptionParam();
		optionParam.isRarityIconEnabled = true;
		// Only the rarity icon option is enabled, using the rarity and element taken from the
		// card's setup info.
		m_charaIconAppend.SetupOption(optionParam, setupInfo.rarity, setupInfo.elem);
	}

	public void SetStampShow(bool flag)
	{
		m_stampItem.gameObject.SetActive(flag);
	}
}
