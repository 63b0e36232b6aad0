/*
 * Fills one reward icon: a header sprite for the required correct count, then either a card icon
 * or a sprite for the reward type, grayed out while the reward is not yet obtained.
 */
using UnityEngine;

/// <summary>
///クイズ報酬用アイコン
/// </summary>
public class WizQuizRewardIcon : MonoBehaviour
{
	public void Setup(WizQuizData.Reward reward, int correctCount, bool isGet)
	{
		CardData card = reward.card;
		var atlas = m_top.atlas;
		// The header sprite is chosen by name from the required count, so correctCount 3 selects
		// "reward_text_3".
		m_top.SetSprite(atlas, atlas.GetIndexByName("reward_text_" + correctCount), false);
		m_top.Commit();

		// キャラカード
		if (card != null)
		{
			m_presentIcon.gameObject.SetActive(false);
			var texDict = EL_Singleton<WizQuizManager>.GetInstance().Textures;
			Texture2D texSmall;
			// TryGetValue leaves texSmall null when the manager holds no texture for this card.
			texDict.TryGetValue(card.smallImg, out texSmall);

			UnityEngine.Object prefabIcon = Resources.Load("Prefabs/Card/Common/CardIcon");
			GameObject objIcon = (GameObject)GameObject.Instantiate(prefabIcon);
			m_CharaIcon = objIcon.GetComponent<CardIconBase>();

			m_CharaIcon.transform.parent = m_iconRoot.transform;
			m_CharaIcon.transform.localPosition = new Vector3(0, 0, -1.0f);
			m_CharaIcon.transform.localScale = Vector3.one;

			SetupInfo cardInfo = new SetupInfo(card);
			m_CharaIcon.SetupCardIconParam(cardInfo, texSmall);

			UnityEngine.Object prefabIconApp = Resources.Load("Prefabs/Card/Common/CardIconAppend");
			GameObject objIconApp = (GameObject)GameObject.Instantiate(prefabIconApp);
			m_CharaIconAppend = objIconApp.GetComponent<CardIconAppend>();

			m_CharaIconAppend.transform.parent = m_CharaIcon.transform;
			m_CharaIconAppend.transform.localPosition = new Vector3(0, 0, -1.0f);
			m_CharaIconAppend.transform.localScale = Vector3.one;

			CardIconAppend.OptionParam option = new CardIconAppend.OptionParam();
			// The overlay shows the rarity icon and the card's mana plus value together with its
			// limit.
			option.isRarityIconEnabled = true;
			option.isManaPlusEnabled = true;
			option.manaPlus = card.plusStatus;
			option.manaPlusLimit = card.manaPlusLimit;
			m_CharaIconAppend.SetupOption(option, cardInfo.rarity, cardInfo.elem);

			Utils.SetLayerChildren(m_CharaIcon.gameObject, "Dialog");
		}
		else
		{
			var iconName = Utils.GetSubMissionRewardIconName((Consts.SUBMISSION_REWARD_TYPE)reward.type);
			var idx = m_presentIcon.atlas.GetIndexByName(iconName);
			m_presentIcon.SetSprite(m_presentIcon.atlas, idx, false);
		}

		if (!isGet)
		{
			// 未取得の場合アイコンをグレーアウトする
			m_presentIcon.color = Color.gray;
			m_presentIcon.Commit();
			m_top.color = Color.gray;
			m_top.Commit();
			m_bg.color = Color.gray;
			m_bg.Commit();
			// キャラ
			if (m_CharaIcon != null)
			{
				// The card icon and its overlay are set only by the card branch, so this check
				// skips them for reward-type icons.
				m_CharaIcon.SetColor(Color.gray);
				m_CharaIconAppend.SetColor(Color.gray);
			}
		}
	}

	[SerializeField] private GameObject m_iconRoot;
	[SerializeField] private exSprite m_presentIcon;
	[SerializeField] private exSprite m_top;
	[SerializeField] private exSprite m_bg;

	private CardIconBase m_CharaIcon;
	private CardIconAppend m_CharaIconAppend;
}
