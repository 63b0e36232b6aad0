using UnityEngine;

/// <summary>
/// 金箱迷宮のクエスト詳細に出す報酬1つ分 (Prefabs/GoldDungeon/GoldDungeonRewardItem).
/// </summary>
public class GoldDungeonRewardItem : MonoBehaviour
{
	// 報酬の種類(GoldDungeonProductInfo.Reward.Type と同じ値)
	public enum Type
	{
		Quest		= (int)GoldDungeonProductInfo.Reward.Type.Quest,
		SubQuest	= (int)GoldDungeonProductInfo.Reward.Type.SubQuest,
	}

	// MissionReward.type
	private const int REWARD_TYPE_CARD	= 2;

	[SerializeField] GameObject m_questLabel = null;
	[SerializeField] GameObject m_subQuestLabel = null;
	[SerializeField] SysFontText m_nameText = null;
	[SerializeField] exSpriteFont m_countFont = null;
	[SerializeField] GameObject m_prismIcon = null;
	[SerializeField] MeshRenderer m_cardIcon = null;
	[SerializeField] GameObject m_receivedMark = null;

	public void SetData(DifficultyMode mode, Type type, GoldDungeonProductInfo.Reward info, Texture2D iconTex)
	{
		m_questLabel.SetActive(type == Type.Quest);
		m_subQuestLabel.SetActive(type == Type.SubQuest);
		m_receivedMark.SetActive(info.r);

		GoldDungeonProductInfo.MissionReward reward = info.d;
		bool isCard = reward.type == REWARD_TYPE_CARD && reward.card != null;
		m_prismIcon.SetActive(!isCard);
		m_cardIcon.gameObject.SetActive(isCard);
		if(isCard)
		{
			m_nameText.Text = reward.card.name;
			m_countFont.text = (reward.plus > 0) ? "+" + reward.plus : string.Empty;
			if(iconTex != null)
				m_cardIcon.material.mainTexture = iconTex;
		}
		else
		{
			m_nameText.Text = string.Empty;
			m_countFont.text = "x" + reward.typeValue;
		}
		m_countFont.Commit();
	}
}
